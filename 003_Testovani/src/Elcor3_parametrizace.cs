/*
 * Runs the Elcor3 parametrisation sequence over the test grid: it picks the rows to process,
 * connects to the device through the HIE interface, and dispatches each parameter name to a
 * handler. Every handler shares the static usbC0 link that PrilozHlavici opens, and each one
 * records its outcome in the grid through frm.Uloz_do_table. Several steps also share paramKonst.
 * It is filled by whichever step last called ReadSYSTEMDATAKONST, so steps that only read it
 * depend on an earlier step in the same run. The finally block resets the Pelmelio crypt state and
 * the board serial number, and closes the link whether the run ends normally, returns early or
 * throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Telves.Comms.Core.Drivers.PelmelioII;
using PELMELIO;
using System.Data;
using System.Windows.Forms;
using Telves.Comms.Core.DataFabric;
using KeyManager;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_parametrizace
        {
            /// <summary>
            /// Number of write attempts HWINFO and HWINFO_PARTNER make before giving up; the last
            /// attempt, index 69, is the one that rethrows.
            /// </summary>
            private const int maxPokusu = 70;
            
            public static void Parametry()
            {
                DataTable dtGrid = (DataTable)frm.grid.DataSource; try
                {
                    // When the TESTUJ column is visible, only rows marked TESTUJ = 1 are
                    // processed; otherwise the empty filter makes Select return every row.
                    DataRow[] drr = dtGrid.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // An empty selection returns before any connection is opened; the finally
                    // block still runs, resets the Pelmelio state and closes usbC0 if it is set.
                    if (drr == null || drr.Length.Equals(0)) return;
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    ClassKeyManager.SetStorage("JSON", "");
                    frm.idRowGrid = 0;

                    // The connection must be established before the loop, because every handler
                    // below talks to the device through usbC0.
                    PrilozHlavici();
                    foreach (DataRow dr in drr)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // A row is skipped when it has no parameter name or when Namereno already
                        // holds a value for it, so a rerun only fills in parameters that are still
                        // missing.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(parametr);

                        switch (parametr)
                        {
                            case "SWITCHES_ON": SWITCHES_ON(); break;
                            case "SWITCHES_OFF": SWITCHES_OFF(); break;
                            case "HWINFO": HWINFO(); break;
                            case "HWINFO_PARTNER": HWINFO_PARTNER(); break;
                            case "HWINFO_SIGN": HwInfoSign(); break;
                            // The start-download packet from StartDownloadFW_EDT1 is sent
                            // immediately before the EDT96 module value is written, and both
                            // happen under the WRITE_EDT96 row.
                            case "WRITE_EDT96": StartDownloadFW_EDT1(); WRITE_EDT96(); break;
                            case "WRITE_EDT101": WRITE_EDT101(); break;
                            case "WRITE_PARAM": WRITE_PARAM(); break;
                            case "TYP_SYSTKONST":
                            // Both row names lead to the same call, which stores TYP_SYSTKONST and
                            // OEM together from one read of the system constants.
                            case "OEM": Typ_SystKonst(); break;
                            case "CLEAR_COUNTER": CLEAR_COUNTER(); break;
                            case "CLEAR_ARCHIVES": CLEAR_ARCHIVES(); break;
                            case "CLEAR_SETUP_ARCH": CLEAR_SETUP_ARCH(); break;
                            case "TIME_SYNC": TIME_SYNC(); break;
                            case "READ_MODULES": READ_MODULES(); break;
                            case "READ_BINAR": READ_BINAR(Hodnota(parametr)); break;
                            case "S1":
                            case "S2":
                            case "S3":
                            case "S4":
                            case "S5":
                            case "S6": Klavesy(); break;
                        }

                    }

                }
                finally
                {
                    // Runs on success, early return or exception, so the next run starts with an
                    // unknown crypt state and a zero board serial.
                    Pelmelio.isCrypted = CRYPTED_ELG.Unknown;
                    Pelmelio.Elcor3_VyrobniCisloDesky = 0;
                    if (usbC0 != null) usbC0.Close();
                }
            }

            private static void PrilozHlavici()
            {
                // Each of the first ten entries is tried in turn as the HIE baud rate. The
                // trailing 0 is never used to open the port; it is only the value printed after
                // the tenth failed attempt.
                uint[] baudsArray = { 38400, 115200, 38400, 9600, 4800, 19200, 28800, 57600, 230400, 115200, 0 };
                int i = 0;
                for (i = 0; i < 10; i++)
                {
                    usbC0?.Close();
                    usbC0 = new Usb.USB();
                    // Each attempt closes any previous link and opens a new USB object on the
                    // first device whose family description matches "HIE".
                    usbC0.Open_Desc(usbC0.Find_Family_Desc("HIE"), baudsArray[i]);
                    frm.DotazStopTest();
                    try
                    {
                        // Reading the device date and time is the connection probe. If it
                        // succeeds, the loop stops and usbC0 stays open at that baud rate for all
                        // later steps.
                        Pelmelio.ReadDatCas(usbC0);
                        break;
                    }
                    catch
                    {
                        // do nothíng
                    }

                    // The operator prompt is shown only after the first failure;
                    // pictureBoxVysledek stays visible, and the check below uses it to know a
                    // prompt was shown.
                    if (i.Equals(0))
                    {
                        GenDB.DB.Zahraj(GenDB.DB.TypHlasky.LZE_Pokracovat);
                        frm.textBoxResult.Text = "Make connect HIE";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = GenDB.DB.Barva(GenDB.DB.TypHlasky.LZE_Pokracovat);
                    }

                    usbC0.Close();
                    frm.CyklujImage("BezHie.jpg", "SHie.jpg");
                    // For example, after the 38400 attempt at index 0 fails, this prints 115200,
                    // the rate tried next.
                    Testy.MonitorPrint("\r\nNow test speed = " + baudsArray[i + 1] + " baud");
                    wait.ms(500);
                }

                // i reaches 10 only when all ten probes failed, because a successful probe breaks
                // out earlier with a smaller i.
                if (i.Equals(10)) throw new Exception("HIE not connected to device (timeOut=" + 40 + "sec)");

                // Clears the operator prompt and plays the confirmation sound only if a failed
                // first attempt had shown it.
                if (frm.pictureBoxVysledek.Visible)
                {
                    GenDB.DB.Zahraj(GenDB.DB.TypHlasky.Mejdy_Pristroj_neodpojuj);
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                }
            }

            private static void Typ_SystKonst()
            {
                var parametr = "TYP_SYSTKONST"; 
                // The result also goes into the shared paramKonst, which HWINFO, HWINFO_PARTNER
                // and CLEAR_COUNTER use as well.
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                frm.Uloz_do_table(parametr, paramKonst.Typ.ToString());
                frm.Uloz_do_table("OEM", paramKonst.oem.ToString());
            }

            private static void SWITCHES_ON()
            {
                PrepON_E3(usbC0);
                frm.Uloz_do_table("SWITCHES_ON", "ON");
            }

            private static void SWITCHES_OFF()
            {
                PrepOFF_E3(usbC0);
                frm.Uloz_do_table("SWITCHES_OFF", "OFF");
            }

            private static void HwInfoSign()
            {
                var parametr = "HWINFO_SIGN";
                var dtVyrInfo = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.ReadVyrInfo);
                // Reads the whole firmware image at the device's current crypt level; this is the
                // data that gets signed.
                byte[] dataSigned = Pelmelio.ProtPelmelio(usbC0, PacketGroup.ReadAllFirmware, Pelmelio.GetCryptLevel(usbC0), null, 3500, 3);
                var asyn = new ClassAppSign();
                byte[] signedData = asyn.RSAHashCompute(dataSigned);
                // A null from RSAHashCompute is recorded as the grid result, and nothing is
                // written to the device.
                if (signedData == null)
                {
                    frm.Uloz_do_table(parametr, "Chyba HASP klíče");
                    return;
                }
                // Only the first PodpisID.Length bytes of the signature are copied into the
                // production record, so signedData must be at least that long, or BlockCopy
                // throws.
                Buffer.BlockCopy(signedData, 0, dtVyrInfo.PodpisID, 0, dtVyrInfo.PodpisID.Length);
                Pelmelio.WriteVyrInfo(usbC0, dtVyrInfo, PacketGroup.WriteVyrInfo);
                frm.Uloz_do_table("HWINFO_SIGN", "OK");
            }

            private static void HWINFO()
            {
                VyrobniInformaceFabric dtVyrInfo = new VyrobniInformaceFabric();
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                dtVyrInfo = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.ReadVyrInfo);
                // The record read from the device is used as a template; the fields set below
                // overwrite its values before it is written back.
                dtVyrInfo.IdentifikacniCislo = "";
                dtVyrInfo.VyrobniCisloDesky = paramKonst.VyrobniCisloDesky;
                // The device serial number comes from the operator's text box; Convert.ToUInt32
                // throws if the text is empty or not a number.
                dtVyrInfo.VyrobniCisloPristroje = Convert.ToUInt32(frm.txtVyrC.Text);
                dtVyrInfo.Varianta = paramKonst.VariantaPristroje;
                dtVyrInfo.DeviceID = 1;
                dtVyrInfo.Display = paramKonst.display;
                // Example: display 0 gives 0, and any other display value gives 600.
                dtVyrInfo.DispDailyChrg = paramKonst.display == 0 ? 0 : 600;
                dtVyrInfo.Periferie = paramKonst.Periferie;
                // Prefixing "0" lets an empty measurement parse as 0; a measured "4711" becomes
                // "04711", which is 4711.
                dtVyrInfo.InputBoardSN = Convert.ToUInt32("0" + Namereno("IO_BOARD_MODULE"));
                dtVyrInfo.InputBoardVersion = 6;
                dtVyrInfo.InputBoardVar = 'A';
                dtVyrInfo.InputBoardID = 1;

                // The write is retried up to maxPokusu times. A successful write reaches the break
                // after the catch, and any other failure continues to the next attempt.
                for (int i = 0; i < maxPokusu; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, dtVyrInfo, PacketGroup.WriteVyrInfo);
                    }
                    catch (Exception ex)
                    {
                        // This exact error message ends the retries as if the write had finished,
                        // so HWINFO still resets the device and records "OK".
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                        {
                            break;
                        }
                        else if (i.Equals(69)) throw new Exception(ex.Message);
                        else continue;
                    }
                    break;
                }

                // The device is reset after the write, whether it succeeded or ended on the
                // ERROR_SETUP_DATA message.
                Pelmelio.ResetToshiba(usbC0);

                frm.Uloz_do_table("HWINFO", "OK");
            }

            private static void HWINFO_PARTNER()
            {
                VyrobniInformaceFabric dtVyrInfo = new VyrobniInformaceFabric();

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                dtVyrInfo = Pelmelio.ReadVyrInfo(usbC0, PacketGroup.PartnerReadVyrInfo);
                // The partner record's signature is replaced with a zero-filled array of the same
                // length before being written back.
                dtVyrInfo.PodpisID = new byte[dtVyrInfo.PodpisID.Length];

                dtVyrInfo.IdentifikacniCislo = "";
                dtVyrInfo.VyrobniCisloDesky = paramKonst.VyrobniCisloDesky;
                dtVyrInfo.VyrobniCisloPristroje = Convert.ToUInt32(frm.txtVyrC.Text);
                dtVyrInfo.Varianta = paramKonst.VariantaPristroje;
                dtVyrInfo.DeviceID = 1;
                dtVyrInfo.Display = paramKonst.display;
                dtVyrInfo.DispDailyChrg = paramKonst.display == 0 ? 0 : 600;
                dtVyrInfo.Periferie = paramKonst.Periferie;
                dtVyrInfo.InputBoardSN = Convert.ToUInt32("0" + Namereno("IO_BOARD_MODULE"));
                dtVyrInfo.InputBoardVersion = 6;
                dtVyrInfo.InputBoardVar = 'A';
                dtVyrInfo.InputBoardID = 1;
                dtVyrInfo.InputBoardDailyChrg = 288;

                // Unlike HWINFO, every write error here is retried, and only the 70th failure is
                // rethrown.
                for (int i = 0; i < maxPokusu; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, dtVyrInfo, PacketGroup.PartnerWriteVyrInfo);
                    }
                    catch (Exception ex)
                    {
                        if (i.Equals(69)) throw new Exception(ex.Message);
                        else continue;
                    }
                    break;
                }

                Pelmelio.ResetToshiba(usbC0);

                frm.Uloz_do_table("HWINFO_PARTNER", "OK");
            }

            private static void StartDownloadFW_EDT1()
            {
                DATETIMEFabric dttm; byte[] heslo_generic = new byte[64];
                int pw_Lenn = 0;
                byte[] bbuf_start_download_fw6 = new byte[]
                {
                    6,0,6,0xf1,OPERACE_PARAMETRIZACE2,0x31,0,0x84,0x0d,0,0xa5,0xa5,
                    0xa5,0xa5,0xa5,0xa5,0xa5,0xa5,0xa5,0xa5,0x45,0x58,0x54,0x45,
                    0x4e,0x44,0x33,0x20,0x20,0x20,
                    0x20,0x20,0x20,0x20,0x20,
                    0x76,0x65,0x72,0x2e,0x31,0x2e,0x32,0x30,0x00,
                    0x8a,0x3f,0x00,0x60,
                    0,0,0,0,0,0xb2,0x01,0x01
                };

                // The device's current time is read first, because the password placed in the
                // packet is derived from it.
                Pelmelio.ReadDatCasTimer(usbC0, out dttm);

                Pelmelio.HesloPelmelio(dttm, heslo_generic, ref pw_Lenn);

                // The pw_Lenn password bytes overwrite the packet starting at offset 10; the
                // packet holds 56 bytes, so pw_Lenn must not exceed 46.
                for (int i = 0; i < pw_Lenn; i++) bbuf_start_download_fw6[10 + i] = heslo_generic[i];

                byte[] datovaCast = Pelmelio.ProtPelmelio(usbC0, PacketGroup.ProgramFW, HESLO_ELG.Uplne, bbuf_start_download_fw6, 3500, 3);

                // An empty data part in the reply counts as success and is stored as "1"; anything
                // else is stored as "ERROR".
                frm.Uloz_do_table("START_DOWNLOAD_FW", (datovaCast.Length == 0) ? "1" : "ERROR");
            }

            private static void WRITE_EDT96()
            {
                byte[] dataDownload = new byte[]
                {
                    0x06,0x00,0x06,0xf8,0x48,0x00,0x00,0x3A,0x28,0x01
                };

                // The measured EDT96 serial is parsed and converted to four bytes in
                // BitConverter's machine byte order; uint.Parse throws if the measurement is empty
                // or not a number.
                byte[] bareg = BitConverter.GetBytes(uint.Parse(Namereno("EDT96")));

                // Bytes 5 to 8 of the packet are replaced by those serial bytes; the other six
                // bytes are sent unchanged.
                dataDownload[5] = bareg[0];
                dataDownload[6] = bareg[1];
                dataDownload[7] = bareg[2];
                dataDownload[8] = bareg[3];

                var datCast = Pelmelio.ProtPelmelio(usbC0, PacketGroup.ProgramFW, HESLO_ELG.Uplne, dataDownload, 3500, 3);

                frm.Uloz_do_table("WRITE_EDT96", datCast.Length.Equals(0) ? "1" : "ERROR");
            }

            private static void WRITE_EDT101()
            {
                byte[] dataDownload = new byte[]
                {
                    0x06,0x00,0x06,0xf8,0x48,0x00,0x00,0x3A,0x28,0x02
                };

                byte[] bareg = BitConverter.GetBytes(uint.Parse(Namereno("EDT101")));
                
                dataDownload[5] = bareg[0];
                dataDownload[6] = bareg[1];
                dataDownload[7] = bareg[2];
                dataDownload[8] = bareg[3];
            
                var datCast = Pelmelio.ProtPelmelio(usbC0, PacketGroup.ProgramFW, HESLO_ELG.Uplne, dataDownload, 3500, 3);

                // Same packet as WRITE_EDT96 apart from its last byte; success is recorded as "2"
                // instead of "1".
                frm.Uloz_do_table("WRITE_EDT101", datCast.Length.Equals(0) ? "2" : "ERROR");
            }

            private static void WRITE_PARAM()
            {
                // kopie parametrizace a prejmenovani  
                string cestaPar = Application.StartupPath + "\\tmp.par";
                // The parameter file found through GetPath is copied to tmp.par in the application
                // folder, overwriting any earlier copy, so the source file is never changed.
                File.Copy(Application.StartupPath + GetPath("WRITE_PARAM"), cestaPar, true);

                // The measured EDT96 and EDT101 serial numbers are patched into the copy before it
                // is sent to the device.
                Pelmelio.ParamSetModuly(cestaPar, global::Telves.Comms.Core.Enums.TYP.TYP_EDT96, uint.Parse(Namereno("EDT96")));
                Pelmelio.ParamSetModuly(cestaPar, global::Telves.Comms.Core.Enums.TYP.TYP_EDT101, uint.Parse(Namereno("EDT101")));

                Pelmelio.WriteParam(usbC0, cestaPar);

                File.Delete(cestaPar);     // smaze par

                // After the parameters are written, the link is closed and the full baud search
                // runs again, so the steps that follow use a fresh connection.
                usbC0.Close();
                PrilozHlavici();
                frm.Uloz_do_table("WRITE_PARAM", "OK");

            }

            private static void CLEAR_COUNTER()
            {
                PrepON_E3(usbC0);
                // Uses paramKonst as left by the last ReadSYSTEMDATAKONST call in this run, so a
                // step that reads it must have run earlier.
                Pelmelio.NulujCitace(usbC0, paramKonst, param);
                frm.Uloz_do_table("CLEAR_COUNTER", "OK");
            }

            private static void CLEAR_ARCHIVES()
            {
                // Switches are turned on before the archive clear, as in the other clearing and
                // time steps.
                PrepON_E3(usbC0);
                Pelmelio.NulovaniArchivu(usbC0, 0x8715);
                frm.Uloz_do_table("CLEAR_ARCHIVES", "OK");
            }

            private static void CLEAR_SETUP_ARCH()
            {
                PrepON_E3(usbC0);

                // The five archive clears run one after another with fixed codes, and the status
                // check below only runs after all of them.
                Pelmelio.NulovaniArchivu(usbC0, 0x2000);
                Pelmelio.NulovaniArchivu(usbC0, 0x4000);
                Pelmelio.NulovaniArchivu(usbC0, 0x1000);
                Pelmelio.NulovaniArchivu(usbC0, 2);
                Pelmelio.NulovaniArchivu(usbC0, 0x800);

                // The instantaneous status is read with two fixed masks; the second one is the
                // bitwise complement of its constant.
                var zamek = (Param_NV.STATUSOKAMZITY)0x21012A00;
                var okList = (Param_NV.STATUSOKAMZITY2)(~0x03980272);
                string error = Pelmelio.ReadStatusyOkamzity(usbC0, zamek, okList);
                // An empty error string from the status read means "OK"; otherwise the returned
                // text itself is stored as the result.
                frm.Uloz_do_table("CLEAR_SETUP_ARCH", string.IsNullOrEmpty(error) ? "OK" : error);
            }

            private static void TIME_SYNC()
            {
                PrepON_E3(usbC0);
                // Writes the PC's current time, with 2 * 3600 = 7200 passed as the third argument,
                // after the switches have been turned on.
                Pelmelio.WriteDatCas(usbC0, global::Telves.Comms.Core.DataFabric.DATETIMEFabric.Now, 2 * 3600);
                frm.Uloz_do_table("TIME_SYNC", "OK");
            }
        }
    }
}
