/*
 * Programs and checks a device on a test fixture: it flashes firmware and factory data over a
 * debug probe, writes production and partner information and keys over a serial link, then reads
 * versions, memory test results and clock timing back. Each step records its outcome in the form's
 * result table with Uloz_do_table, under a row name such as "PROG_SW" or "RTC_10s_MIN". Grid rows,
 * the serial number text box and frm.mod come from the shared form and choose the files and the
 * variant. PROG and READ_USER_DATA share the user data file named by the "PROG_USER_DATA" row,
 * which ModifyStruct edits in place.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Text;

using ModbusPPZ;
using Pelmelio = PELMELIO.Pelmelio;
using PELMELIO;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Drivers.PelmelioII;
using System.IO;
using USBFLASHPROEFM;
using System.Windows.Forms;
using System.Management;

using AHoHASP;
using KeyManager;
using System.ComponentModel.Design;
using Telves.Comms.Core.Enums;
using Param_NV;
using FTD2XX_NET;
using ELCOR3MODULY;
using static Testovani.Testy.TEST;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_zakladni
        {
            internal static void READ_USER_DATA()
            {
                // The probe is switched on before the flash tool is initialised, and Run ends the
                // session. The 800 bytes read here are the input that ModifyStruct edits next.
                ZapniJtag();
                USBFlashProEFM.Inic(cpuType, true);
                USBFlashProEFM.Read_memory(Application.StartupPath + Testy.GetPath("PROG_USER_DATA"), 0x0FE00000, 800);
                USBFlashProEFM.Run();

                // The read image is patched before the result is stored, so a serial number
                // mismatch in ModifyStruct throws before anything is recorded in the table.
                ModifyStruct();

                Testy.frm.Uloz_do_table("READ_USER_DATA", USBFlashProEFM.ReadOK());
            }
            static void ModifyStruct()
            {
                // The backup ".zal" file sits next to the read file and gets a copy of every image
                // written here. A later read whose serial number is wrong can then fall back to
                // it.
                string User_data_read_file = Application.StartupPath + Testy.GetPath("PROG_USER_DATA");
                string Zal_user_struct = User_data_read_file + ".zal";

                // The hardware record begins 4 bytes into the image. The bytes before it and after
                // it are kept as read and written back unchanged.
                byte[] data = File.ReadAllBytes(User_data_read_file);
                PARAM_NV.T_PARAM_HW_FACTORY hwinfo = new PARAM_NV.T_PARAM_HW_FACTORY();
                int i = 4;
                hwinfo.Deserialize(data, ref i);

                // The backup is used only when the board's serial number differs from the one
                // typed on the form. If there is no backup, the board's own record is kept even
                // when it mismatches. Convert.ToUInt32 throws if the text box is not a number.
                if (File.Exists(Zal_user_struct) && hwinfo.mainBoardSN != Convert.ToUInt32(frm.txtVyrC.Text))
                {
                    PARAM_NV.T_PARAM_HW_FACTORY hwinfo_z = new PARAM_NV.T_PARAM_HW_FACTORY();
                    int j = 4;
                    hwinfo_z.Deserialize(File.ReadAllBytes(Zal_user_struct), ref j);
                    if (hwinfo_z.mainBoardSN == Convert.ToUInt32(frm.txtVyrC.Text))
                        hwinfo = hwinfo_z;
                    else
                        throw new Exception("Špatné VYR_INFO v desce, nutné opakovat 'Oživení přístroje'");
                }

                // display
                hwinfo.deviceParam.display = (byte)0;
                hwinfo.deviceParam.dispDailyChrg = 0.0f;
                if (segmentovyDisplej)
                {
                    hwinfo.deviceParam.display = (byte)0x80;
                    hwinfo.deviceParam.dispDailyChrg = 600.0f;
                }
                if (segmentovyDisplejVelky)
                {
                    hwinfo.deviceParam.display = (byte)0x81;
                    hwinfo.deviceParam.dispDailyChrg = 600.0f;
                }

                {
                    byte[] dataout;
                    // The buffer is sized to the serialized record's lengthB, so only that many
                    // bytes at offset 4 of the image are overwritten.
                    dataout = new byte[hwinfo.lengthB];
                    i = 0;
                    hwinfo.Serialize(dataout, ref i);

                    Buffer.BlockCopy(dataout, 0, data, 4, (int)hwinfo.lengthB);
                }


                // The same patched image goes to both the working file and the backup, so the next
                // run can restore the current serial number.
                File.WriteAllBytes(User_data_read_file, data);
                File.WriteAllBytes(Zal_user_struct, data);
            }
            internal static void PROG()
            {
                string NAME = "PROG_LOADER";
                string keystmp = Application.StartupPath + @"\module_flash.bin";
                string User_data_read_file = Application.StartupPath + @"\user_data_read.bin";

                uint AdrLoader = 0;
                uint AdrUserData = 0x0FE00000;

                // The three firmware images come from this test's grid row and the two rows after
                // it, so those rows must exist and have a PATH value.
                string path_file_bin = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string path_file_2 = Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString();
                string path_file_3 = Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 2].Cells["PATH"].Value.ToString();

                if (cpuType == "EFM32GG11B320F2048")
                {
                    // The paths are passed by ref, so for this CPU the later programming calls and
                    // the cleanup at the end use whatever file DecryptFW points them to.
                    USBFlashProEFM.DecryptFW(ref path_file_2);
                    USBFlashProEFM.DecryptFW(ref path_file_3);
                }

                ZapniJtag();

                // When keys are generated but no user data file is supplied, the board's current
                // 256 bytes of user data are saved to a local file before the erase. They are
                // written back at AdrUserData further down.
                if (Testy.IsExist("PROG_KEYS") && !Testy.IsExist("PROG_USER_DATA"))
                {
                    USBFlashProEFM.Inic(cpuType, true);
                    USBFlashProEFM.Read_memory(User_data_read_file, AdrUserData, 256);
                    USBFlashProEFM.Run();
                }

                // The order matters: erase, then the three images, then the optional parameter,
                // user data and key blocks. Data written before ErasePages would be wiped.
                USBFlashProEFM.Inic(cpuType, true);
                USBFlashProEFM.ErasePages();
                USBFlashProEFM.Prog_file_s32(path_file_bin);
                USBFlashProEFM.Prog_file_s32(path_file_2);
                USBFlashProEFM.Prog_file_s32(path_file_3);
                if (Testy.IsExist("PROG_PARAM"))
                    USBFlashProEFM.Prog_file(Application.StartupPath + Testy.GetPath("PROG_PARAM"), adrPROG_PARAM);
                if (Testy.IsExist("PROG_USER_DATA"))
                    USBFlashProEFM.Prog_file(Application.StartupPath + Testy.GetPath("PROG_USER_DATA"), AdrUserData);
                if (Testy.IsExist("PROG_KEYS"))
                {
                    // The key block goes to the address PROG_KEYS returns through AdrLoader. A
                    // "PROG_KEYS" path of "OLD" sets the safe_device flag to 0, and any other
                    // value sets it to 1.
                    PROG_KEYS(keystmp, ref AdrLoader, Testy.GetPath("PROG_KEYS") == "OLD" ? 0 : 1);

                    //User_data_read_file - pokud není PROG_USER_DATA, byla načtena data, uložena do souboru, klíče nasekrány a načítá se z PC
                    //lokální soubor User_data_read_file, pro je z disku
                    //jinak se použije PROG_USER_DATA
                    if (!Testy.IsExist("PROG_USER_DATA"))
                        USBFlashProEFM.Prog_file(User_data_read_file, AdrUserData);
                    USBFlashProEFM.Prog_file(keystmp, AdrLoader);
                }
                if (Testy.IsExist("VER_DPS"))
                    USBFlashProEFM.VerDps_WR(verDPS);

                USBFlashProEFM.Run();

                // All of these rows get the same single status from this one flash session.
                // Optional rows are filled only when their step ran.
                Testy.frm.Uloz_do_table(NAME, USBFlashProEFM.OK());
                Testy.frm.Uloz_do_table("PROG_METROLOG", USBFlashProEFM.OK());
                Testy.frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
                if (Testy.IsExist("PROG_PARAM"))
                    Testy.frm.Uloz_do_table("PROG_PARAM", USBFlashProEFM.OK());
                if (Testy.IsExist("PROG_USER_DATA"))
                    Testy.frm.Uloz_do_table("PROG_USER_DATA", USBFlashProEFM.OK());
                if (Testy.IsExist("PROG_KEYS"))
                    Testy.frm.Uloz_do_table("PROG_KEYS", USBFlashProEFM.OK());

                if (USBFlashProEFM.OK() == "OK")
                    throw new Exception("Falesny pocet jLink OK");

                // Variants B, S and BP get an extra GPIO step after programming.
                if (frm.mod.Equals("B") || frm.mod.Equals("S") || frm.mod.Equals("BP"))
                    GPIO.BrokenBootloader(cpuType);
                // Temporary key and user data files are deleted so that a later board never picks
                // up this board's keys or data.
                if (System.IO.File.Exists(keystmp)) System.IO.File.Delete(keystmp);
                if (System.IO.File.Exists(User_data_read_file)) System.IO.File.Delete(User_data_read_file);

                if (cpuType == "EFM32GG11B320F2048")
                {
                    if (System.IO.File.Exists(path_file_2)) System.IO.File.Delete(path_file_2);
                    if (System.IO.File.Exists(path_file_3)) System.IO.File.Delete(path_file_3);
                }

                OdpojSignal();
            }
            static void PROG_KEYS(string file_bin, ref uint adr, int safe_device)
            {
                // The module object collects the factory key, password and safe_device flag, and
                // then serialises them to the flash image file.
                Modul modul = new Modul(Modul.TYP_MODULE_INFO.ELCOR3_Base);

                byte[][] keys = new byte[0][];
                string[] passwords = new string[0];

                //fake HASP kvuli generovani pres PELMELIO neni nutny
                Pelmelio.FakeHASP();
                ClassKeyManager.SetExpire(1440); //uz vyzadovano, ale aktualne nepouzito
                ClassKeyManager.SetStorage("SQL", "");
                // The serial number typed on the form picks the factory key record. If it is not a
                // valid uint, parsing throws.
                ClassKeyManager.LoadOrGenerate(EnumKey.FACTORY, uint.Parse(frm.txtVyrC.Text), ref keys, ref passwords);
                // An all-zero first key counts as missing and is replaced with a freshly generated
                // one. A null or empty password is handled the same way.
                if (keys[0].All(t => t == 0))
                    keys = ClassKeyManager.GenerateKeys(1);
                if (passwords == null)
                    passwords = ClassKeyManager.GeneratePasswords(1, modul.ELCOR3Const.heslo_PASS_LENGTH);
                if (string.IsNullOrEmpty(passwords[0]))
                    passwords[0] = ClassKeyManager.GeneratePasswords(1, modul.ELCOR3Const.heslo_PASS_LENGTH)[0];


                // Only the first key and password are kept. The save below and the module fields
                // use exactly one of each.
                keys = new byte[][] { keys[0] };
                passwords = new string[] { passwords[0] };

                Buffer.BlockCopy(keys[0], 0, modul.ELCOR3Const.factory_KEY, 0, modul.ELCOR3Const.factory_KEY.Length);
                // BlockCopy copies factory_PASS.Length bytes, so the ASCII password must be at
                // least that long, or BlockCopy throws ArgumentException.
                Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(passwords[0]), 0, modul.ELCOR3Const.factory_PASS, 0, modul.ELCOR3Const.factory_PASS.Length);

                ClassKeyManager.SetStorage("SQL", "");
                // The chosen key and password are saved under the serial number before the flash
                // file is built, so that what is stored matches what the device gets.
                ClassKeyManager.Save(EnumKey.FACTORY, uint.Parse(frm.txtVyrC.Text), 0, ref keys, ref passwords, null);
                ClassKeyManager.ForceKeysAndPasswords(Convert.ToUInt64(uint.Parse(frm.txtVyrC.Text)));

                modul.ELCOR3Const.safe_device = (byte)safe_device;

                modul.SaveToFile(file_bin);
                // The flash address returned to PROG through ref is where it later programs the
                // file written here.
                adr = modul.GetFlashAddr();
            }


            static void Partner_param()
            {
                string NAME = "PARTNER_PARAM_INI";

                VyrobniInformaceFabric vyrInfo = new VyrobniInformaceFabric();
                VyrobniInformaceFabric vyrInfop = new VyrobniInformaceFabric();

                // A PATH that does not exist as given is retried relative to the application
                // folder.
                string inifile = frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();

                if (!File.Exists(inifile)) inifile = Application.StartupPath + "\\" + inifile;

                IniReaderModem iniRead = new IniReaderModem(inifile);

                // The CPU is powered, the SHUT pin is set and the link is opened before any serial
                // call.
                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();

                Pelmelio.WriteDatCas(usbC0, DATETIMEFabric.Now, 7200);

                vyrInfop = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.Block7F);
                vyrInfo = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.Block92);

                if (iniRead.GetValue("Parametry", "SouborParametru") != "")
                    Pelmelio.WriteParam(usbC0, iniRead.GetValue("Parametry", "SouborParametru"));

                // Each ini key falls back to the value just read from the device, so a missing key
                // leaves that field as it is. Convert throws if a value is present but not
                // numeric.
                vyrInfo.VyrobniCisloPristroje = Convert.ToUInt32(iniRead.GetValue("Parametry", "VyrobniCisloPristroje", vyrInfo.VyrobniCisloPristroje.ToString()));
                vyrInfo.DeviceID = Convert.ToByte(iniRead.GetValue("Parametry", "IdPristroje", vyrInfo.DeviceID.ToString()));
                vyrInfo.Varianta = Convert.ToByte(iniRead.GetValue("Parametry", "VariantaPristroje", vyrInfo.Varianta.ToString()));
                vyrInfo.Display = Convert.ToByte(iniRead.GetValue("Parametry", "TypDispleje", vyrInfo.Display.ToString()));
                vyrInfo.DispDailyChrg = Convert.ToSingle(iniRead.GetValue("Parametry", "DenniSpotrebaDispleje", vyrInfo.DispDailyChrg.ToString()));
                vyrInfo.Periferie = Convert.ToByte(iniRead.GetValue("Parametry", "Periferie", vyrInfo.Periferie.ToString()));
                vyrInfo.OutOfFactoryAssembly = Convert.ToByte(iniRead.GetValue("Parametry", "PovolenoSestaveniPartnerem", vyrInfo.OutOfFactoryAssembly.ToString()));
                vyrInfo.VerzeHW = Convert.ToByte(iniRead.GetValue("Parametry", "VerzeZakladniDesky", vyrInfo.VerzeHW.ToString()));
                vyrInfo.MainBoardDailyChrg = Convert.ToSingle(iniRead.GetValue("Parametry", "DenniSpotrebaZakladniDesky", vyrInfo.MainBoardDailyChrg.ToString()));
                // The restriction list must have at least four comma-separated numbers. For
                // example, "0,1,2" throws IndexOutOfRangeException at index 3. The default
                // "0,0,0,0" gives four zeros.
                vyrInfo.MCCRestriction[0] = Convert.ToByte(((iniRead.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(','))[0]));
                vyrInfo.MCCRestriction[1] = Convert.ToByte(((iniRead.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(','))[1]));
                vyrInfo.MCCRestriction[2] = Convert.ToByte(((iniRead.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(','))[2]));
                vyrInfo.MCCRestriction[3] = Convert.ToByte(((iniRead.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(','))[3]));

                vyrInfo.oem = Pelmelio.getOEM(iniRead.GetValue("Parametry", "NazevPristroje", "Pelmelio").ToUpper());
                vyrInfo.Modifikace = Convert.ToChar(iniRead.GetValue("Parametry", "VariantaZakladniDesky", "A")[0]);
                vyrInfo.IdentifikacniCislo = iniRead.GetValue("Parametry", "IdentifikacniCislo");

                // The partner record is cloned after the main fields are set. Each partner key
                // left out of the ini file therefore keeps the main record's value.
                vyrInfop = (VyrobniInformaceFabric)vyrInfo.Clone();
                vyrInfop.VyrobniCisloPristroje = Convert.ToUInt32(iniRead.GetValue("Parametry", "VyrobniCisloPristrojePartner", vyrInfop.VyrobniCisloPristroje.ToString()));
                vyrInfop.Varianta = (byte)iniRead.GetUInt("Parametry", "VariantaPristrojePartner", vyrInfop.Varianta);
                vyrInfop.DeviceID = Convert.ToByte(iniRead.GetValue("Parametry", "IdPristrojePartner", vyrInfop.DeviceID.ToString()));
                vyrInfop.Display = Convert.ToByte(iniRead.GetValue("Parametry", "TypDisplejePartner", vyrInfop.Display.ToString()));
                vyrInfop.DispDailyChrg = Convert.ToSingle(iniRead.GetValue("Parametry", "DenniSpotrebaDisplejePartner", vyrInfop.DispDailyChrg.ToString()));
                vyrInfop.IdentifikacniCislo = iniRead.GetValue("Parametry", "IdentifikacniCisloPartner");


                // The pair of writes is tried up to 30 times, and the user can stop the test
                // before each try. One specific error message is taken as the end of the attempt
                // rather than as a failure. Any other error is retried, and on try 29 it is
                // rethrown with the port named.
                for (int i = 0; i < 30; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, vyrInfop, PacketGroup.Block8F);
                        Pelmelio.WriteVyrInfo(usbC0, vyrInfo, PacketGroup.Block6A);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                            break;
                        else if (i.Equals(29))
                            throw new Exception("Elcor na usbC0 (" + ex.Message + ")");
                        else
                            continue;
                    }
                    break;
                }


                // The password and encryption keys are built from the same ini file and written
                // after the production information.
                Byte[] heslo = CollectHesla(iniRead);
                Pelmelio.WritePassword(usbC0, 0x0321, heslo);

                Byte[] klice = CollectKeys(iniRead);
                Pelmelio.WriteEncryptionKeys(usbC0, klice);

                Testy.frm.Uloz_do_table(NAME, "OK");

                // Each start command runs only when its ini key equals 1, and both default to "0".
                // The two differ only in the single data byte sent, 0 or 19.
                if (Convert.ToByte(iniRead.GetValue("PrikazyStart", "NovaBaterie", "0")) == 1)
                    Pelmelio.ProtPelmelio(usbC0, PacketGroup.Block72, HESLO_ELG.Uplne, new Byte[1], 3500, 3);

                if (Convert.ToByte(iniRead.GetValue("PrikazyStart", "NovaBatModemu", "0")) == 1)
                    Pelmelio.ProtPelmelio(usbC0, PacketGroup.Block72, HESLO_ELG.Uplne, new Byte[1] { 19 }, 3500, 3);
            }
            static void Partner_HwInfoSign()
            {
                string NAME = "PARTNER_HWINFO_SIGN";

                // The record read from block 92 is signed, and block 6A is written back with only
                // PodpisID changed.
                VyrobniInformaceFabric vyrInfo = new VyrobniInformaceFabric();

                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();

                Pelmelio.WriteDatCas(usbC0, DATETIMEFabric.Now, 7200);

                vyrInfo = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.Block92);

                // The signed data is read at the link's current crypt level. A null hash result is
                // recorded as a key error, and the method returns after disconnecting.
                byte[] data = Pelmelio.ProtPelmelio(usbC0, PacketGroup.Block08, Pelmelio.GetCryptLevel(usbC0));
                ClassAppSign clSize = new ClassAppSign();
                byte[] dataOut = clSize.RSAHashCompute(data, HASP.DEF_KEY._0x0008B914);
                if (dataOut == null)
                {
                    Testy.frm.Uloz_do_table(NAME, "Chyba HASP klíče");
                    OdpojSignal();
                    return;
                }

                // PodpisID.Length bytes are copied, so the hash must be at least that long.
                Buffer.BlockCopy(dataOut, 0, vyrInfo.PodpisID, 0, vyrInfo.PodpisID.Length);
                Pelmelio.WriteVyrInfo(usbC0, vyrInfo, PacketGroup.Block6A);
                Pelmelio.ProtPelmelio(usbC0, PacketGroup.Block09, Pelmelio.GetCryptLevel(usbC0));

                Testy.frm.Uloz_do_table(NAME, "OK");
                OdpojSignal();
            }
            static void TEST_CRC_FW()
            {
                string NAME = "TEST_CRC_FW";
                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();

                // The device is put into its test status before the system constants are read. The
                // result is "Err" when any reported error has bit order 0.
                Pelmelio.WriteStatusToshiba(usbC0, STATUSPARAM.run_test_pristroje);

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                bool err = paramKonst.OkamzityStatus.errors.Any(st => st.PoradiBitu == 0);
                Testy.frm.Uloz_do_table(NAME, err ? "Err" : "OK");
            }
            internal static void VerSwLoad()
            {
                string NAME = "VER_SW";
                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();
                // The 3-second wait comes before the read of the system constants.
                wait.s(3);

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                Testy.frm.Uloz_do_table(NAME, paramKonst.VerzeSW);
                Testy.frm.Uloz_do_table("VER_LOAD", paramKonst.VerzeLoader);

                NAME = "FLASH";
                string err = string.Empty;

                if (frm.mod.Equals("B") || frm.mod.Equals("S") || frm.mod.Equals("BP"))
                {
                    // For variants B, S and BP, a memory read over block 03 is compared with a
                    // fixed hex string. Any difference adds "LOCKBIT" to the error list.
                    byte[] data = Pelmelio.ProtPelmelio(usbC0, PacketGroup.Block03, HESLO_ELG.Uplne, new byte[] { 0xE8, 0x41, 0xE0, 0x0F, 0x18, 0x00 }, 500, 2);
                    if (BitConverter.ToString(data) != "FD-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-00-00-00-00")
                        err += (!string.IsNullOrEmpty(err) ? "," : string.Empty) + "LOCKBIT";
                }

                // The external memory test reply has one status every 5 bytes. Bytes 0, 5, 10 and
                // 15 stand for FRAM, SPI flash, internal flash and RAM, and 0 means pass. Failures
                // are joined with commas, so an SPI flash and a RAM failure give "ERR(SPI
                // FLASH,RAM)".
                byte[] blok8F = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.External_memory_test, 3000);

                if (!blok8F[0].Equals((byte)0))
                    err = "FRAM";
                if (!blok8F[5].Equals((byte)0))
                    err += (!string.IsNullOrEmpty(err) ? "," : string.Empty) + "SPI FLASH";
                if (!blok8F[10].Equals((byte)0))
                    err += (!string.IsNullOrEmpty(err) ? "," : string.Empty) + "INTERNAL FLASH";
                if (!blok8F[15].Equals((byte)0))
                    err += (!string.IsNullOrEmpty(err) ? "," : string.Empty) + "RAM";

                Testy.frm.Uloz_do_table(NAME, string.IsNullOrEmpty(err) ? "OK" : "ERR(" + err + ")");
            }
            internal static void VyrInfoElcor3()
            {
                string NAME = "VER_DPS";

                VyrobniInformaceFabric vyrInfo = new VyrobniInformaceFabric(TYP.DEFINITION_183);

                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();

                Pelmelio.WriteDatCas(usbC0, DATETIMEFabric.Now, 7200);

                // The "0" prefix makes an empty or null PATH cell parse as 0. For example, "5"
                // becomes "05" and then 5.
                vyrInfo.Display = Convert.ToByte("0" + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value?.ToString());
                vyrInfo.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                vyrInfo.VerzeHW = verDPS;

                // The mode from the form sets the peripherals, main board daily charge and
                // modification letter. A and P use 410, B uses 650, and S and BP both use 650 with
                // letter 'S'. Any other mode leaves the constructor's defaults.
                switch (frm.mod)
                {
                    case "A":
                        vyrInfo.Periferie = (uint)Peripheries.ET + (uint)Peripheries.RS485;
                        vyrInfo.MainBoardDailyChrg = 410;
                        vyrInfo.Modifikace = 'A';
                        break;
                    case "P":
                        vyrInfo.Periferie = (uint)Peripheries.ET + (uint)Peripheries.RS485;
                        vyrInfo.MainBoardDailyChrg = 410;
                        vyrInfo.Modifikace = 'P';
                        break;
                    case "B":
                        vyrInfo.Periferie = (uint)Peripheries.ET + (uint)Peripheries.RS485;
                        vyrInfo.MainBoardDailyChrg = 650;
                        vyrInfo.Modifikace = 'B';
                        break;
                    case "S":
                    case "BP":
                        vyrInfo.Periferie = (uint)Peripheries.ET + (uint)Peripheries.RS485;
                        vyrInfo.MainBoardDailyChrg = 650;
                        vyrInfo.Modifikace = 'S';
                        break;
                    default:
                        break;
                }

                // This retry loop works like the one in Partner_param: the same record is written
                // to both blocks, with up to 30 tries.
                for (int i = 0; i < 30; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, vyrInfo, PacketGroup.Block8F);
                        Pelmelio.WriteVyrInfo(usbC0, vyrInfo, PacketGroup.Block6A);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                            break;
                        else if (i.Equals(29))
                            throw new Exception("Toshiba na usbC0 (" + ex.Message + ")");
                        else
                            continue;
                    }
                    break;
                }

                // The device is restarted, and each written field is read back. A mismatch throws
                // with the value the device reports, and no result row is filled.
                Restart_device();

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                if (!paramKonst.VyrobniCisloPristroje.Equals(vyrInfo.VyrobniCisloPristroje))
                    throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(vyrInfo.VyrobniCisloDesky))
                    throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.VerzeHW.Equals(vyrInfo.VerzeHW))
                    throw new Exception("VER_DPS(" + paramKonst.VerzeHW.ToString() + ")");
                if (!paramKonst.display.Equals(vyrInfo.Display))
                    throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(vyrInfo.oem))
                    throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                if (!paramKonst.Periferie.Equals(vyrInfo.Periferie))
                    throw new Exception("Periférie(" + paramKonst.Periferie.ToString() + ")");

                Testy.frm.Uloz_do_table(NAME, vyrInfo.VerzeHW.ToString());

                OdpojSignal();
            }

            internal static void RTC()
            {
                string NAME = "RTC";
                short chod = short.MinValue;
                // KorekceRTC returns the correction through out, replacing the short.MinValue
                // start value. Its number goes to the "RTC_KOR" row.
                KorekceRTC(out chod);
                Testy.frm.Uloz_do_table(NAME, "OK");
                Testy.frm.Uloz_do_table("RTC_KOR", chod.ToString());
                OdpojSignal();
            }
            internal static void RTC_10s()
            {
                string NAME = "RTC_10s_MIN";
                bool OK = false;

                double val = double.NegativeInfinity;
                ZapniCpu();
                BINNastav(Tester.BINPIN.SHUT, true, ADDR.P2);
                NastavKomunikaciHIE();

                // The multiplexers route the clock signal to the counter, and the DMUX mode
                // selects 10-second detection before the device starts its clock test.
                Testy.MUXNastav(
                    Tester.MUX0.CAS,
                    Tester.MUX1.KROKOVANI_PESI,
                    Tester.MUX2.INDIKACE_K1,
                    Tester.MUX3.INDIKACE_K1,
                    Tester.MUX4.INDIKACE_K1,
                    Tester.MUX5.INDIKACE_K1,
                    Tester.MUX6.I2C_ENERGOMETRY_K1,
                    Tester.MUX7.INVERTOR);

                Testy.DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)CZRC_REZIM.DETEKCE_10s);

                // Up to two rounds run, each with up to two measurements, so at most four readings
                // are taken. Between rounds the device is restarted.
                for (int i = 0; i < 2; i++)//test muze selhat na I2C, znovu
                {
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.START_RTC_TEST);

                    for (int j = 0; j < 2; j++) // 10s test muze selhat na nestabilní rezonátoru na otevřeném napájení, znovu
                    {
                        // Citac is called with 20 and false, and its reading is rounded to 5
                        // decimals.
                        val = Math.Round(Citac(20, false), 5);
                        MonitorPrint("\r\nHodnota 10s=" + val + "s");

                        // The non-short-circuit & checks both limits on every reading, even when
                        // the first one fails.
                        OK = Namereno("RTC_10s_MIN", val, 10) & Namereno("RTC_10s_MAX", val, 10);
                        if (OK)
                            break;
                    }

                    // The clock test is stopped after every round, whether it passed or failed,
                    // before the retry or the exit.
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.STOP_RTC_TEST);

                    if (OK)
                        break;

                    MonitorPrint("\r\nHodnota ERR, měřím znovu");
                    Restart_device();
                }

                // Both limit rows get the last value measured. When every attempt fails, that is
                // the fourth reading.
                Testy.frm.Uloz_do_table(NAME, val.ToString(), 10);
                Testy.frm.Uloz_do_table("RTC_10s_MAX", val.ToString(), 10);
            }
        }
    }
}
