/*
 * Runs production-test and programming steps for the board on the tester. Each routine first
 * routes the tester's multiplexers and binary pins, pulses BIN3 and switches the sources on. It
 * then works with the board in one of two ways: through the USBFlashProEFM programmer to read or
 * write flash, or through the Pelmelio protocol on usbC1 for manufacturing info, parameters, keys
 * and versions. Results go into the form's table through frm.Uloz_do_table, and failures end a
 * step with an exception. READ_USER_DATA reads the PROG_USER_DATA file and ModifyStruct patches
 * it; PROG writes that same file back to 0xFE00000 when a PROG_USER_DATA test exists. PROG_KEYS
 * builds the key image that PROG programs, and VerSwLoad and VyrInfoElcorLite store the constants
 * they read in the shared paramKonst.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;
using USBFLASHPROEFM;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_zakladni_modA
        {
            /// <summary>
            /// Reads the user-data block into the PROG_USER_DATA file and patches it through
            /// ModifyStruct before recording the read result, so the file must exist by the time
            /// ModifyStruct runs, because File.ReadAllBytes throws when the file is missing.
            /// </summary>
            private static void READ_USER_DATA()
            {
                OdpojSignal();
                // MUX5 on bms103 and DMUX channel 5 on pins 11-14 are set before the BIN3 pulse;
                // Partner_param, PROG and VerSwLoad repeat this same start-up order.
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.bms103, Tester.MUX6.OFF, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.Piny11_14);
                // BIN3 is held true for 1000 ms and then released, which makes it a timed pulse
                // rather than a steady level.
                BINNastav(Tester.BINPIN.BIN3, true, ModbusPPZ.ADDR.Piny8_3);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN3, false, ModbusPPZ.ADDR.Piny8_3);
                // BIN11 is set and left on here and in PROG, the two routines that use the
                // USBFlashProEFM programmer; Partner_param and VerSwLoad leave it unset.
                BINNastav(Tester.BINPIN.BIN11, true, ModbusPPZ.ADDR.Piny11_14);
                wait.ms(100);
                Zapni_zdroje(3.6, 0);
                // All multiplexers are switched off only after the sources are on, so the routing
                // is used during the power-up pulse alone.
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.OFF);
                wait.ms(100);
                // The CPU type depends on lite2; PROG and GPIO.BrokenBootloader pick it the same
                // way.
                USBFlashProEFM.Inic(lite2 ? cpuType2 : cpuType, true);
                // Reads 800 bytes from 0xFE00000, while the backup read in PROG takes only 0x100
                // bytes from the same address.
                USBFlashProEFM.Read_memory(System.Windows.Forms.Application.StartupPath + GetPath("PROG_USER_DATA"), 0xFE00000, 800);// PROG_USER_DATA
                USBFlashProEFM.Run();
                ModifyStruct();
                frm.Uloz_do_table("READ_USER_DATA", USBFlashProEFM.ReadOK());
            }

            /// <summary>
            /// Loads the user-data file, deserializes the hardware factory struct from byte 4 on,
            /// checks its serial number against txtVyrC, sets the display fields, and writes the
            /// struct back over the same bytes. Example: with lengthB = 100, bytes 4 to 103 are
            /// replaced, while bytes 0 to 3 and everything from byte 104 on keep their read values.
            /// </summary>
            internal static void ModifyStruct()
            {
                string file_path = System.Windows.Forms.Application.StartupPath + GetPath("PROG_USER_DATA");
                // The .zal copy is rewritten at the end of every run that reaches it, so it holds
                // the last patched image.
                string file_zal_path = file_path + ".zal";
                byte[] data = File.ReadAllBytes(file_path);
                Param_NV.PARAM_NV.T_PARAM_HW_FACTORY param_hw = new Param_NV.PARAM_NV.T_PARAM_HW_FACTORY();
                int des_offset = 4; //jmp code
                int des_place = des_offset;
                // Deserialize advances des_place; des_offset stays 4 so that the write-back lands
                // at the same position.
                param_hw.Deserialize(data, ref des_place);

                // The backup is consulted only when it exists and the serial in the board differs
                // from the entered one; without a .zal file, a differing serial number goes on
                // unchanged. Convert.ToUInt32 throws FormatException if txtVyrC does not hold a
                // number.
                if (File.Exists(file_zal_path) && param_hw.mainBoardSN != Convert.ToUInt32(frm.txtVyrC.Text))
                {
                    Param_NV.PARAM_NV.T_PARAM_HW_FACTORY param_hw_new = new Param_NV.PARAM_NV.T_PARAM_HW_FACTORY();
                    int des_place_new = des_offset;
                    param_hw_new.Deserialize(File.ReadAllBytes(file_zal_path), ref des_place_new);
                    // The backup replaces the read struct only if its serial matches the entered
                    // one; otherwise the step aborts with an exception.
                    if (param_hw_new.mainBoardSN == Convert.ToUInt32(frm.txtVyrC.Text))
                        param_hw = param_hw_new;
                    else
                        throw new Exception("Špatné VYR_INFO v desce, nutné opakovat 'Oživení přístroje'");
                }

                // segmentovyDisplej is tested first, so if both flags are true the value 0x80
                // wins. Both segment variants use 480 for dispDailyChrg; with neither flag set,
                // both fields become 0.
                if (segmentovyDisplej)
                {
                    param_hw.deviceParam.display = 0x80;
                    param_hw.deviceParam.dispDailyChrg = 480f;
                }
                else if (segmentovyDisplejVelky)
                {
                    param_hw.deviceParam.display = 0x81;
                    param_hw.deviceParam.dispDailyChrg = 480f;
                }
                else
                {
                    param_hw.deviceParam.display = 0;
                    param_hw.deviceParam.dispDailyChrg = 0;
                }

                // The struct is serialized into its own buffer of exactly lengthB bytes from
                // position 0, and only then copied to offset 4. Buffer.BlockCopy throws
                // ArgumentException if the file is shorter than 4 + lengthB.
                byte[] param_hw_short = new byte[param_hw.lengthB];
                des_place = 0;
                param_hw.Serialize(param_hw_short, ref des_place);
                Buffer.BlockCopy(param_hw_short, 0, data, des_offset, (int)param_hw.lengthB);
                // The file and its .zal copy receive identical content.
                File.WriteAllBytes(file_path, data);
                File.WriteAllBytes(file_zal_path, data);
            }

            /// <summary>
            /// Reads an ini file named by the PATH cell of the current grid row, powers the board
            /// and opens HIE communication. It then merges the device's current manufacturing info
            /// with the ini's [Parametry] values and writes main and partner info, passwords and
            /// encryption keys. Optional start commands follow at the end.
            /// </summary>
            private static void Partner_param()
            {
                string nameTest = "PARTNER_PARAM_INI";
                VyrobniInformaceFabric vyrInfo = new VyrobniInformaceFabric();
                VyrobniInformaceFabric vyrInfoPartner = new VyrobniInformaceFabric();

                // If the path does not exist as given, the startup directory and a backslash are
                // put in front of it; the prefixed path is not checked again.
                string pathPartnerParam = frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pathPartnerParam))
                    pathPartnerParam = System.Windows.Forms.Application.StartupPath + "\\" + pathPartnerParam;
                IniReaderModem w_ini1 = new IniReaderModem(pathPartnerParam);

                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.bms103, Tester.MUX6.OFF, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.Piny11_14);
                BINNastav(Tester.BINPIN.BIN3, true, ModbusPPZ.ADDR.Piny8_3);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN3, false, ModbusPPZ.ADDR.Piny8_3);
                Zapni_zdroje(3.6, 0);
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.OFF);
                wait.ms(1000);

                NastavKomunikaciHIE();

                PELMELIO.Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now);
                vyrInfoPartner = PELMELIO.Pelmelio.ReadVyrInfo(usbC1, PacketGroup.B1);
                // The ID-group read supplies the default for each ini key in the assignments
                // below.
                vyrInfo = PELMELIO.Pelmelio.ReadVyrInfo(usbC1, PacketGroup.ID);

                // The parameters file is sent only when the ini value is not an empty string.
                if (w_ini1.GetValue("Parametry", "SouborParametru") != string.Empty)
                    PELMELIO.Pelmelio.WriteParam(usbC1, w_ini1.GetValue("Parametry", "SouborParametru"));

                // Each key gets the device's current value, turned to a string, as its default;
                // the float fields are formatted and parsed with the current culture both ways.
                vyrInfo.VyrobniCisloPristroje = Convert.ToUInt32(w_ini1.GetValue("Parametry", "VyrobniCisloPristroje", vyrInfo.VyrobniCisloPristroje.ToString()));
                vyrInfo.DeviceID = Convert.ToByte(w_ini1.GetValue("Parametry", "IdPristroje", vyrInfo.DeviceID.ToString()));
                vyrInfo.Varianta = Convert.ToByte(w_ini1.GetValue("Parametry", "VariantaPristroje", vyrInfo.Varianta .ToString()));
                vyrInfo.Display = Convert.ToByte(w_ini1.GetValue("Parametry", "TypDispleje", vyrInfo.Display.ToString()));
                vyrInfo.DispDailyChrg = Convert.ToSingle(w_ini1.GetValue("Parametry", "DenniSpotrebaDispleje", vyrInfo.DispDailyChrg.ToString()));
                vyrInfo.Periferie= Convert.ToByte(w_ini1.GetValue("Parametry", "Periferie", vyrInfo.Periferie.ToString()));
                vyrInfo.OutOfFactoryAssembly = Convert.ToByte(w_ini1.GetValue("Parametry", "PovolenoSestaveniPartnerem", vyrInfo.OutOfFactoryAssembly.ToString()));
                vyrInfo.VerzeHW = Convert.ToByte(w_ini1.GetValue("Parametry", "VerzeZakladniDesky", vyrInfo.VerzeHW.ToString()));
                vyrInfo.MainBoardDailyChrg = Convert.ToSingle(w_ini1.GetValue("Parametry", "DenniSpotrebaZakladniDesky", vyrInfo.MainBoardDailyChrg.ToString()));

                // RestrikceZemiModemu is a comma-separated list of four bytes: "1,2,0,0" gives 1,
                // 2, 0, 0, and the default "0,0,0,0" gives all zeros. A list with fewer than four
                // items throws IndexOutOfRangeException.
                vyrInfo.MCCRestriction[0] = Convert.ToByte(w_ini1.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(',')[0]);
                vyrInfo.MCCRestriction[1] = Convert.ToByte(w_ini1.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(',')[1]);
                vyrInfo.MCCRestriction[2] = Convert.ToByte(w_ini1.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(',')[2]);
                vyrInfo.MCCRestriction[3] = Convert.ToByte(w_ini1.GetValue("Parametry", "RestrikceZemiModemu", "0,0,0,0").Split(',')[3]);

                // NazevPristroje is upper-cased before getOEM maps it, and its default is
                // "Pelmelio".
                vyrInfo.oem = PELMELIO.Pelmelio.getOEM(w_ini1.GetValue("Parametry", "NazevPristroje", "Pelmelio").ToUpper());
                // Only the first character of VariantaZakladniDesky is used; an empty value throws
                // IndexOutOfRangeException.
                vyrInfo.Modifikace = w_ini1.GetValue("Parametry", "VariantaZakladniDesky", "A")[0];
                vyrInfo.IdentifikacniCislo = w_ini1.GetValue("Parametry", "IdentifikacniCislo");

                // parametry partnerského komunikačního modulu
                vyrInfoPartner = (VyrobniInformaceFabric)((EntityFabric)vyrInfo).Clone();
                // The partner info starts as a clone of the merged main info, so only the six
                // Partner keys below can make it differ.
                vyrInfoPartner.VyrobniCisloPristroje = Convert.ToUInt32(w_ini1.GetValue("Parametry", "VyrobniCisloPristrojePartner", vyrInfoPartner.VyrobniCisloPristroje.ToString()));
                vyrInfoPartner.Varianta = (byte)w_ini1.GetUInt("Parametry", "VariantaPristrojePartner", vyrInfoPartner.Varianta );
                vyrInfoPartner.DeviceID = Convert.ToByte(w_ini1.GetValue("Parametry", "IdPristrojePartner", vyrInfoPartner.DeviceID.ToString()));
                vyrInfoPartner.Display = Convert.ToByte(w_ini1.GetValue("Parametry", "TypDisplejePartner", vyrInfoPartner.Display.ToString()));
                vyrInfoPartner.DispDailyChrg = Convert.ToSingle(w_ini1.GetValue("Parametry", "DenniSpotrebaDisplejePartner", vyrInfoPartner.DispDailyChrg.ToString()));
                vyrInfoPartner.IdentifikacniCislo = w_ini1.GetValue("Parametry", "IdentifikacniCisloPartner");

                // Makes up to 30 attempts, and each one first checks for a stop request. A
                // successful pair of writes reaches the break below. If the B8 write throws, the
                // B6 write is skipped for that attempt. The ERROR_SETUP_DATA message ends the loop
                // without an error, and any other error retries at once until the thirtieth
                // attempt (i = 29) rethrows it wrapped.
                for (int i = 0; i < 30; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.WriteVyrInfo(usbC1, vyrInfoPartner, PacketGroup.B8);
                        PELMELIO.Pelmelio.WriteVyrInfo(usbC1, vyrInfo, PacketGroup.B6);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                        {
                            // USBC ma jiny FW nez MODEM
                            break; // ocekavana chyba => partner modem
                        }
                        else
                        {
                            if (i.Equals(29))
                                throw new Exception("Elcor na usbC1 (" + ex.Message + ")");
                            else
                                continue;
                        }
                    }
                    break;
                }

                // Passwords and encryption keys are built from the same ini file and written only
                // after the info blocks.
                byte[] heslaP2 = CollectHesla(w_ini1);
                PELMELIO.Pelmelio.WritePassword(usbC1, 801, heslaP2);

                byte[] key = CollectKeys(w_ini1);
                PELMELIO.Pelmelio.WriteEncryptionKeys(usbC1, key);

                // OK is recorded before the optional start commands, so an exception in those
                // comes after the table already shows OK.
                frm.Uloz_do_table(nameTest, "OK");

                // Each PrikazyStart flag sends a one-byte D2 command only when its value is
                // exactly 1 (0x00 for NovaBaterie, 0x13 for NovaBatModemu); Convert.ToByte throws
                // on text that is not a number or is above 255.
                if (Convert.ToByte(w_ini1.GetValue("PrikazyStart", "NovaBaterie", "0")) == 1)
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.D2, PELMELIO.HESLO_ELG.Uplne, new byte[1] { 0x00 }, 3500, 3);
                if (Convert.ToByte(w_ini1.GetValue("PrikazyStart", "NovaBatModemu", "0")) == 1)
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.D2, PELMELIO.HESLO_ELG.Uplne, new byte[1] { 0x13 }, 3500, 3);
            }

            /// <summary>
            /// Signs the data read with H_CTENI at the device's crypt level through RSAHashCompute
            /// and the default HASP key. A null signature is recorded as a HASP key error and
            /// nothing is written. Otherwise the signature fills PodpisID, is written as B6 and
            /// stored with H_ULOZ. The shutdown sequence that follows runs in both cases, but not
            /// after an exception.
            /// </summary>
            private static void Partner_HwInfoSign()
            {
                string nameTest = "PARTNER_HWINFO_SIGN";
                VyrobniInformaceFabric mi = new VyrobniInformaceFabric();

                PELMELIO.Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now);
                mi = PELMELIO.Pelmelio.ReadVyrInfo(usbC1, PacketGroup.ID);

                byte[] readFun = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.H_CTENI, PELMELIO.Pelmelio.GetCryptLevel(usbC1), null);

                byte[] signPartner = new KeyManager.ClassAppSign().RSAHashCompute(readFun, default(AHoHASP.HASP.DEF_KEY));
                if (signPartner == null)
                {
                    frm.Uloz_do_table(nameTest, "Chyba HASP klíče");
                }
                else
                {
                    // PodpisID.Length bytes are copied, so the signature must be at least that
                    // long or BlockCopy throws ArgumentException.
                    Buffer.BlockCopy(signPartner, 0, mi.PodpisID, 0, mi.PodpisID.Length);
                    PELMELIO.Pelmelio.WriteVyrInfo(usbC1, mi, PacketGroup.B6);
                    PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.H_ULOZ, PELMELIO.Pelmelio.GetCryptLevel(usbC1), null);
                    frm.Uloz_do_table(nameTest, "OK");
                }
                // Both DMUX groups are disabled before pins 11-14 are routed again, so the reset
                // lines set below are driven through the new routing.
                DMUXEnable(ModbusPPZ.ADDR.Piny11_14, false);
                DMUXEnable(ModbusPPZ.ADDR.Piny8_3, false);

                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.bms103, Tester.MUX6.OFF, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.Piny11_14);
                BINNastav(Tester.BINPIN.BIN4, false, ModbusPPZ.ADDR.Piny11_14);    // DISPLEJ_RST ALWAYS FALSE
                BINNastav(Tester.BINPIN.BIN0, false, ModbusPPZ.ADDR.Piny11_14);    // Reset procesoru modulu RST

                VybijKondyVCC();

                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.OFF);
                OdpojSignal();
            }

            /// <summary>
            /// Programs the three firmware files named by the PATH cells of the current grid row
            /// and the next two rows, plus the optional parameter, user-data and key images, then
            /// records the programmer result under several test names. The startup path is joined
            /// without a separator, so these cells must begin with one.
            /// </summary>
            internal static void PROG()
            {
                string nameTest = "PROG_LOADER";
                string file_bin = System.Windows.Forms.Application.StartupPath + "\\module_flash.bin";
                string file_backup = System.Windows.Forms.Application.StartupPath + "\\user_data_read.bin";

                uint adrKeys = 0;
                // The parameter image goes to 0xF6000 on lite2 boards and to 0x1F6000 otherwise.
                uint adrParam = lite2 ? (uint)(0xF6000) : (uint)(0x1F6000);
                uint adrUserData = 0xFE00000;

                string file1 = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string file2 = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString();
                string file3 = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 2].Cells["PATH"].Value.ToString();
                
                // DecryptFW takes the paths by ref, so file2 and file3 may point to other files
                // afterwards; those are the files deleted at the end.
                if (!lite2) // lite2 nešifrujeme
                {
                    USBFlashProEFM.DecryptFW(ref file2);
                    USBFlashProEFM.DecryptFW(ref file3);
                }
                wait.s(4); //L07 - zpomalení zavádění spousti
                OdpojSignal();
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.bms103, Tester.MUX6.OFF, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.Piny11_14);
                BINNastav(Tester.BINPIN.BIN3, true, ModbusPPZ.ADDR.Piny8_3);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN3, false, ModbusPPZ.ADDR.Piny8_3);
                BINNastav(Tester.BINPIN.BIN11, true, ModbusPPZ.ADDR.Piny11_14);
                wait.ms(100);
                Zapni_zdroje(3.6, 0);
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.OFF);
                wait.ms(2000);
                
                // When keys are programmed without a user-data file, the first 0x100 bytes of user
                // data are saved before ErasePages, and written back further on.
                if (Testy.IsExist("PROG_KEYS") && !Testy.IsExist("PROG_USER_DATA"))
                {
                    USBFlashProEFM.Inic(lite2 ? cpuType2 : cpuType, true);
                    USBFlashProEFM.Read_memory(file_backup, adrUserData, 0x100);// PROG_USER_DATA
                    USBFlashProEFM.Run();
                }

                USBFlashProEFM.Inic(lite2 ? cpuType2 : cpuType, true);
                USBFlashProEFM.ErasePages();
                USBFlashProEFM.Prog_file_s32(file1);
                USBFlashProEFM.Prog_file_s32(file2);
                USBFlashProEFM.Prog_file_s32(file3);

                // Each optional image is programmed only when Testy.IsExist reports its test name.
                if (Testy.IsExist("PROG_PARAM"))
                    USBFlashProEFM.Prog_file(System.Windows.Forms.Application.StartupPath + GetPath("PROG_PARAM"), adrParam);

                if (Testy.IsExist("PROG_USER_DATA"))
                    USBFlashProEFM.Prog_file(System.Windows.Forms.Application.StartupPath + GetPath("PROG_USER_DATA"), adrUserData);

                if (Testy.IsExist("PROG_KEYS"))
                {
                    // A PROG_KEYS path of "OLD" gives safe_device 0, and any other value gives 1;
                    // adrKeys is filled through ref from the image's flash address.
                    PROG_KEYS(file_bin, ref adrKeys, GetPath("PROG_KEYS") == "OLD" ? 0 : 1);
                    
                    if (!Testy.IsExist("PROG_USER_DATA"))
                        USBFlashProEFM.Prog_file(file_backup, adrUserData);

                    USBFlashProEFM.Prog_file(file_bin, adrKeys);
                }

                // The same OK() result is recorded for PROG_LOADER, PROG_METROLOG, PROG_SW and
                // each optional image that was programmed.
                USBFlashProEFM.Run();
                frm.Uloz_do_table(nameTest, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_METROLOG", USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
                if (Testy.IsExist("PROG_PARAM"))
                    frm.Uloz_do_table("PROG_PARAM", USBFlashProEFM.OK());

                if (Testy.IsExist("PROG_USER_DATA"))
                    frm.Uloz_do_table("PROG_USER_DATA", USBFlashProEFM.OK());

                if (Testy.IsExist("PROG_KEYS"))
                    frm.Uloz_do_table("PROG_KEYS", USBFlashProEFM.OK());

                if (USBFlashProEFM.OK() == "OK")
                    throw new Exception("Falesny pocet jLink OK");
                
                GPIO.BrokenBootloader(lite2 ? cpuType2 : cpuType);
                
                // The temporary key image and backup are deleted only on this path; an exception
                // earlier leaves them on disk.
                if (File.Exists(file_bin))
                    File.Delete(file_bin);

                if (File.Exists(file_backup))
                    File.Delete(file_backup);
                
                // Decrypted copies exist only for non-lite2 boards, so only those are deleted.
                if (!lite2)
                {
                    if (File.Exists(file2))
                        File.Delete(file2);
                    if (File.Exists(file3))
                        File.Delete(file3);
                }
                
                OdpojSignal();
            }

            /// <summary>
            /// Builds the base module image holding the factory key, password and safe_device flag,
            /// saves it to file_bin and returns its flash address through adr. Key and password are
            /// loaded or generated for the serial number in txtVyrC, repaired if empty, cut to one
            /// entry each, and saved back to SQL storage before the image is built.
            /// </summary>
            private static void PROG_KEYS(string file_bin, ref uint adr, int safe_device)
            {
                ELCOR3MODULY.Modul file = new ELCOR3MODULY.Modul(ELCOR3MODULY.Modul.TYP_MODULE_INFO.ELCOR3_Base);
                byte[][] key = new byte[0][];
                string[] pas = new string[0];
                PELMELIO.Pelmelio.FakeHASP();
                // 24 * 60 passes 1440 as the expiry value.
                KeyManager.ClassKeyManager.SetExpire(24 * 60);
                KeyManager.ClassKeyManager.SetStorage(KeyManager.ClassKeyManager.TYP_STORAGE.SQL.ToString(), "");
                KeyManager.ClassKeyManager.LoadOrGenerate(KeyManager.EnumKey.FACTORY, (uint)UInt32.Parse(frm.txtVyrC.Text), ref key, ref pas);
                // key[0] is read without a length check, so an empty array left by LoadOrGenerate
                // throws IndexOutOfRangeException. An all-zero first key is replaced by a single
                // generated key.
                if (key[0].All(t => t == 0))
                    key = KeyManager.ClassKeyManager.GenerateKeys(1);
                if (pas == null)
                    pas = KeyManager.ClassKeyManager.GeneratePasswords(1, 6);
                if (string.IsNullOrEmpty(pas[0]))
                    pas[0] = KeyManager.ClassKeyManager.GeneratePasswords(1, 6)[0];
                // Any extra keys or passwords are dropped, so that Save stores exactly one of
                // each.
                key = new byte[1][] { key[0] };
                pas = new string[1] { pas[0] };

                // The copy length is the destination length, so the key and the ASCII password
                // must each be at least as long as their fields, or BlockCopy throws.
                Buffer.BlockCopy(key[0],                                      0, file.ELCOR3Const.factory_KEY,  0, file.ELCOR3Const.factory_KEY.Length);
                Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(pas[0]), 0, file.ELCOR3Const.factory_PASS, 0, file.ELCOR3Const.factory_PASS.Length);
                
                KeyManager.ClassKeyManager.SetStorage(KeyManager.ClassKeyManager.TYP_STORAGE.SQL.ToString(), "");
                KeyManager.ClassKeyManager.Save(KeyManager.EnumKey.FACTORY, UInt32.Parse(frm.txtVyrC.Text), 0, ref key, ref pas, null);
                KeyManager.ClassKeyManager.ForceKeysAndPasswords((ulong)(uint)UInt32.Parse(frm.txtVyrC.Text));

                file.ELCOR3Const.safe_device = (byte)safe_device;
                file.SaveToFile(file_bin);
                adr = file.GetFlashAddr();
            }

            /// <summary>
            /// Powers the board without BIN11, opens HIE communication and stores the system
            /// constants in the shared paramKonst before recording the SW and loader versions. It
            /// then builds a FLASH verdict from a lock-bit read and a memory self-test, for example
            /// "ERR(SPI FLASH,RAM)" when only status bytes 5 and 15 are nonzero.
            /// </summary>
            internal static void VerSwLoad()
            {
                string nameTest = "VER_SW";
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.bms103, Tester.MUX6.OFF, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ModbusPPZ.ADDR.Piny11_14);
                BINNastav(Tester.BINPIN.BIN3, true, ModbusPPZ.ADDR.Piny8_3);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN3, false, ModbusPPZ.ADDR.Piny8_3);
                Zapni_zdroje(3.6, 0);
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.OFF);
                wait.ms(1000);

                NastavKomunikaciHIE();

                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                frm.Uloz_do_table(nameTest, paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD", paramKonst.VerzeLoader);

                nameTest = "FLASH";
                string stav = string.Empty;
                byte[] resp;
                if (!lite2)
                {
                    resp = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.CC, PELMELIO.HESLO_ELG.Uplne, new byte[] { 0xE8, 0x41, 0xE0, 0x0F, 0x18, 0x00 }, 500, 2);
                    // BitConverter.ToString gives upper-case hex pairs joined by dashes, so the
                    // response must match the pattern byte for byte, including its length.
                    if (BitConverter.ToString(resp) != "FD-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-FF-00-00-00-00")
                        stav = stav + (!string.IsNullOrEmpty(stav) ? "," : string.Empty) + "LOCKBIT";
                }
                else
                {
                    resp = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.CC, PELMELIO.HESLO_ELG.Uplne, new byte[] { 0xF4, 0x41, 0xE0, 0x0F, 0x0C, 0x00 }, 500, 2);
                    if (BitConverter.ToString(resp) != "FF-FF-FF-FF-FF-FF-FF-FF-00-00-00-00")
                        stav = stav + (!string.IsNullOrEmpty(stav) ? "," : string.Empty) + "LOCKBIT";
                }
                // Status bytes 0, 5, 10 and 15 of the self-test response each name one memory, and
                // a nonzero value marks it as failed.
                resp = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.COM_TOSH);
                if (!resp[0].Equals(0x00)) stav = "FRAM";
                if (!resp[5].Equals(0x00)) stav = stav + (!string.IsNullOrEmpty(stav) ? "," : string.Empty) + "SPI FLASH";
                if (!resp[10].Equals(0x00)) stav = stav + (!string.IsNullOrEmpty(stav) ? "," : string.Empty) + "INTERNAL FLASH";
                if (!resp[15].Equals(0x00)) stav = stav + (!string.IsNullOrEmpty(stav) ? "," : string.Empty) + "RAM";
                frm.Uloz_do_table(nameTest, string.IsNullOrEmpty(stav) ? "OK" : "ERR(" + stav + ")");
            }

            /// <summary>
            /// Writes board-level manufacturing info (serial from txtVyrC, verDPS, and per-mod
            /// peripherals, daily charge and variant letter) and battery constants. It then
            /// restarts the device, reads the constants back into paramKonst and compares six
            /// fields; the first mismatch throws with the device's value. A mod other than A, KZ, B
            /// or L leaves those three fields at their defaults.
            /// </summary>
            internal static void VyrInfoElcorLite()
            {
                string nameTest = "VER_DPS";
                VyrobniInformaceFabric mi = new VyrobniInformaceFabric(global::Telves.Comms.Core.Enums.TYP.DPS);
                PELMELIO.Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now);
                mi.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                mi.VerzeHW = verDPS;

                switch (frm.mod)
                {
                    case "A":
                    case "KZ":
                        mi.Periferie = 4;
                        mi.MainBoardDailyChrg = 1000f;
                        mi.Modifikace = 'A';
                        break;
                    case "B":
                        mi.Periferie = 4;
                        mi.MainBoardDailyChrg = 1000f;
                        mi.Modifikace = 'B';
                        break;
                    case "L":
                        mi.Periferie = 20;
                        mi.MainBoardDailyChrg = 800f;
                        mi.Modifikace = 'L';
                        break;
                }

                // Uses the same 30-attempt retry as Partner_param, but writes the same info object
                // to both B8 and B6.
                for (int i = 0; i < 30; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.WriteVyrInfo(usbC1, mi, PacketGroup.B8);
                        PELMELIO.Pelmelio.WriteVyrInfo(usbC1, mi, PacketGroup.B6);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                        {
                            // USBC ma jiny FW nez MODEM
                            break; // ocekavana chyba => partner modem
                        }
                        else
                        {
                            if (i.Equals(29))
                                throw new Exception("Elcor3 na usbC1 (" + ex.Message + ")");
                            else
                                continue;
                        }
                    }
                    break;
                }

                //zápis konstant do baterie
                EEPROM.WRITE_M24C01 data2 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.LiTIO_RSCOM_SENSUS);
                data2.moduleInfo.serialNo = 1;
                // The buffer holds a leading 0xC4 byte, then the module info, then the battery
                // constants. Example: sizes of 20 and 30 give 51 bytes, with the module info at 1
                // to 20 and the battery constants at 21 to 50.
                byte[] all_data_write = new byte[data2.moduleInfo.GetStructSize() + data2.batteryConst.GetStructSize() + 1];
                byte[] moduleInfo = data2.moduleInfo.Serialize();
                byte[] batteryInfo = data2.batteryConst.Serialize();
                all_data_write[0] = 0xC4;
                Array.Copy(moduleInfo, 0, all_data_write, 1, moduleInfo.Length);
                Array.Copy(batteryInfo, 0, all_data_write, moduleInfo.Length + 1, batteryInfo.Length);
                byte[] vysledek = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.B5, PELMELIO.HESLO_ELG.Uplne, all_data_write, 500, 3);
                // The non-short-circuit | reads both result bytes; either one not equal to 1
                // throws, and a response shorter than two bytes throws IndexOutOfRangeException.
                if (!vysledek[0].Equals(1) | !vysledek[1].Equals(1))
                {
                    throw new Exception("Zápis konstant do počítané baterie se nezdařil");
                } 

                // The device is restarted and the link reopened so that the constants read back
                // come from the stored values.
                Restart_device();
                NastavKomunikaciHIE();

                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                if (!paramKonst.VyrobniCisloPristroje.Equals(mi.VyrobniCisloPristroje))
                    throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(mi.VyrobniCisloDesky))
                    throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.VerzeHW.Equals(mi.VerzeHW))
                    throw new Exception("VER_DPS(" + paramKonst.VerzeHW.ToString() + ")");
                if (!paramKonst.display.Equals(mi.Display))
                    throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(mi.oem))
                    throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                if (!paramKonst.Periferie.Equals(mi.Periferie))
                    throw new Exception("Periférie(" + paramKonst.Periferie.ToString() + ")");

                frm.Uloz_do_table(nameTest, mi.VerzeHW.ToString());

                OdpojSignal();
            }
        }
    }
}
