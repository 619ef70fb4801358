/*
 * Runs the selected programming, EEPROM and electrical test steps for an SCR interface module on a
 * tester. Parametry takes the rows to test from the form's grid, opens the tester and the usbC0
 * serial link, and hands each parameter id that has no result yet to the method that measures its
 * group. Each group method routes the tester's multiplexers and demultiplexers, sets the binary
 * outputs, sources and meter input, waits for the board to settle, then reads values and stores
 * them with frm.Uloz_do_table. Several steps also talk to the module CPU over Modbus on usbC0,
 * enabling service writes and test mode before switching coils. OdpojSignal returns the tester to
 * idle after most steps, and Parametry's finally block closes the tester even when a step throws.
 */
using Ciselniky;
using EEPROM;
using ELCOR3MODULY;
using MODBUS;
using System;
using System.IO;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_SCR_interface
        {
            /// <summary>
            /// Entry point for one test pass. Nothing in the loop catches exceptions, so a failing
            /// step ends the whole pass and only the finally block still runs.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                // ReplaceFW gets the table by reference, so it can replace the table object; the
                // row selection below uses whatever dt holds afterwards.
                ReplaceFW(ref dt);
                try
                {
                    // When the TESTUJ column is shown, only rows with TESTUJ = 1 are taken. When
                    // it is hidden, the filter is an empty string, which DataTable.Select treats
                    // as no filter, so every row is tested.
                    var rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                   
                    // The tester and the module's serial link are opened once for the whole pass.
                    // The group methods below expect both to be open and reuse usbC0 for every
                    // Modbus call.
                    Tester_Open("PPZ336", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (System.Data.DataRow dr in rows)
                    {
                        string id = dr["PARAMETR"].ToString();
                        // Rows with an empty id are skipped, and so are rows that Namereno already
                        // reports a result for. This keeps a group from being measured twice,
                        // because each group method stores results for all ids of its group when
                        // the first of them is reached.
                        if (string.IsNullOrEmpty(id) || !string.IsNullOrEmpty(Namereno(id)))
                            continue;

                        frm.Blikej_gridem(id);

                        // Ids not listed in any case are passed over with no action. Several ids
                        // share one case because the called method stores every one of them; for
                        // example PROG_SW runs PROG_LOADER, which records both PROG_LOADER and
                        // PROG_SW.
                        switch (id)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                continue;
                            case "VER_DPS":
                                VER_DPS();
                                continue;
                            case "KALIBZ0P":
                                KALIBZ0P();
                                continue;
                            case "KALIBZ1P_1V5":
                                KALIBZ1P_1V5();
                                continue;
                            case "PROG_LOADER":
                            case "PROG_SW":
                                PROG_LOADER();
                                continue;
                            case "VER_SW_CPU":
                                VER_SW_CPU();
                                continue;
                            case "STATUS":
                                STATUS();
                                continue;
                            case "EEPROM":
                                EEPROM();
                                continue;
                            case "EEPROM_TEST":
                                EEPROM_TEST();
                                continue;
                            // All eight ids of this group are handled in one call; each MIN and
                            // MAX pair receives the same single measured value.
                            case "VCC_CPU2_Q1_OFF_MIN":
                            case "VCC_CPU2_Q1_OFF_MAX":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MIN":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MAX":
                            case "dU_Q1_MIN":
                            case "dU_Q1_MAX":
                            case "IKL_Q1_ON_MIN":
                            case "IKL_Q1_ON_MAX":
                                VCC_CPU2_Q1_OFF_MIN();
                                continue;
                            case "dU_D79_IMER_MIN":
                            case "dU_D79_IMER_MAX":
                            case "dU_D79_MIN":
                            case "dU_D79_MAX":
                                dU_D79_IMER_MIN();
                                continue;
                            case "R17_MIN":
                            case "R17_MAX":
                            case "DU_Q11_MIN":
                            case "DU_Q11_MAX":
                            case "Q10_Q10_OFF_MIN":
                            case "Q10_Q10_OFF_MAX":
                            case "I_Q10_OFF_MIN":
                            case "I_Q10_OFF_MAX":
                                R17_MIN();
                                continue;
                            case "R56_64_MIN":
                            case "R56_64_MAX":
                                R56_64_MIN();
                                continue;


                            case "MEN_UVYST_MIN":
                            case "MEN_UVYST_MAX":
                            case "MEN_IVST_MIN":
                            case "MEN_IVST_MAX":
                            case "MEN_UVST_5MA_MIN":
                            case "MEN_UVST_5MA_MAX":
                            case "MEN_IVST_5MA_MIN":
                            case "MEN_IVST_5MA_MAX":
                            case "MEN_UVYST_5MA_MIN":
                            case "MEN_UVYST_5MA_MAX":
                            case "MEN_UCIN_5MA_MIN":
                            case "MEN_UCIN_5MA_MAX":
                            case "MEN_UVST_10MA_MIN":
                            case "MEN_UVST_10MA_MAX":
                            case "MEN_IVST_10MA_MIN":
                            case "MEN_IVST_10MA_MAX":
                            case "MEN_UVYST_10MA_MIN":
                            case "MEN_UVYST_10MA_MAX":
                            case "MEN_UCIN_10MA_MIN":
                            case "MEN_UCIN_10MA_MAX":
                                MEN_UVYST_MIN();
                                continue;
                            case "Q14_Q14_OFF_MIN":
                            case "Q14_Q14_OFF_MAX":
                            case "Q14_Q14_ON_MIN":
                            case "Q14_Q14_ON_MAX":
                            case "dU_Q4_MIN":
                            case "dU_Q4_MAX":
                            case "LOAD_EN_OFF_MIN":
                            case "LOAD_EN_OFF_MAX":
                                Q14_Q14_OFF_MIN();
                                continue;
                            case "R31_MIN":
                            case "R31_MAX":
                            case "dU_Q4Q3Q7_MIN":
                            case "dU_Q4Q3Q7_MAX":
                            case "I_Q4_MIN":
                            case "I_Q4_MAX":
                            case "I_Q3_MIN":
                            case "I_Q3_MAX":
                                R31_MIN();
                                continue;
                            case "RXD_SYNC_HIGH_T1_MIN":
                            case "RXD_SYNC_HIGH_T1_MAX":
                            case "RXD_SYNC_LOW_MIN":
                            case "RXD_SYNC_LOW_MAX":
                            case "RXD_SYNC_HIGH_T2_MIN":
                            case "RXD_SYNC_HIGH_T2_MAX":
                            case "RXD_ASYNC_LOW_MIN":
                            case "RXD_ASYNC_LOW_MAX":
                            case "RXD_ASYNC_HIGH_MIN":
                            case "RXD_ASYNC_HIGH_MAX":
                                RXD_SYNC_HIGH_T1_MIN();
                                continue;
                            case "RD_ASYNCH_1P":
                            case "RD_SYNCH_1P":
                            case "RD_ASYNCH_2P":
                            case "RD_SYNCH_2P":
                                RD_ASYNCH_1P();
                                continue;
                            case "SC_DISCHARGE_MIN":
                            case "SC_DISCHARGE_MAX":
                                SC_DISCHARGE_MIN();
                                continue;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when a step throws, so
                    // the tester is released in each case.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the tester to idle: binary outputs and both sources go to zero, all
            /// multiplexers to Konst7 except MUX6 to Konst2, and all demultiplexers to 0. A 200 ms
            /// pause follows, so the next step starts from this state. A step that throws skips
            /// this call.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst2, MUX7.Konst7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            /// <summary>
            /// Powers the module, connects its communication lines and waits until the CPU answers
            /// a Modbus read. Power comes up in two stages: binary output 1 with 3.6 V on the first
            /// source, then after 100 ms output 17 (bit 4 added to bit 0) and a 500 ms settling
            /// time.
            /// </summary>
            private static void NastavKomunikaci()
            {
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);

                BINNastav(1);
                ZNastav(3.6, 0);
                wait.ms(100);
                BINNastav(17);
                wait.ms(500);
                long vysl;
                // Tries up to repeatCom reads of register 1, one second apart, and the first
                // successful read ends the loop. Only a failure on the last attempt becomes an
                // exception, so earlier failures are retried. A stop request returns without error
                // and leaves the module powered. With repeatCom at zero or below, nothing is read
                // and no error is raised.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) return;
                    try
                    {
                        Modbus.CtiRegModbus(usbC0, out vysl, AdrModul, 1, 1, 1);
                        break;
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje");
                    }
                    wait.ms(1000);
                }
            }
            /// <summary>
            /// Calibrates with 3.6 V on the first source and the second source at zero, through
            /// MUX0 Res3_3 and demultiplexer 0 at position 1. After 1 s of settling, the ratio from
            /// KalibZ0 is stored under KALIBZ0P.
            /// </summary>
            private static void KALIBZ0P()
            {
                const string parametr = "KALIBZ0P";
                MUXNastav(MUX0.Res3_3, MUX1.Konst7, MUX2.Konst7, MUX3.Zem, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(0);
                MNastav(MERVST.UDC, 0);
                ZNastav(3.6, 0);

                wait.ms(1000);
                double pomerKalib = KalibZ0(3.6, 0.2);

                frm.Uloz_do_table(parametr, pomerKalib.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Same sequence as KALIBZ0P, but demultiplexer 0 is at position 2, the first source is
            /// at zero, 1.5 V is on the second source, and the ratio comes from KalibZ1.
            /// </summary>
            private static void KALIBZ1P_1V5()
            {
                const string parametr = "KALIBZ1P_1V5";
                MUXNastav(MUX0.Res3_3, MUX1.Konst7, MUX2.Konst7, MUX3.Zem, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(0);
                MNastav(MERVST.UDC, 0);
                ZNastav(0, 1.5);

                wait.ms(1000);
                double pomerKalib = KalibZ1(1.5, 0.2);

                frm.Uloz_do_table(parametr, pomerKalib.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Programs the module's flash through the USB flash programmer with the loader image,
            /// the application image and a module information block built here, then disables boot
            /// mode and starts the CPU.
            /// </summary>
            private static void PROG_LOADER()
            {
                const string ID = "PROG_LOADER";

                // The information block is saved to module_flash.bin in the application folder.
                // Its hardware id field is combined with HeliosVER_DPS() and its serial number
                // comes from the form's text box. Convert.ToUInt32 throws if that text is not a
                // whole number in the UInt32 range, which stops the step before any hardware is
                // switched.
                string p1 = Application.StartupPath + "\\module_flash.bin";
                Modul modBin = new Modul(Modul.TYP_MODULE_INFO.SCR_Module);
                modBin.SCRConst.fac_IdHwDps += HeliosVER_DPS();
                modBin.SCRConst.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);
                modBin.SaveToFile(p1);

                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Powers the board with 3.6 V and binary output 1, then after 100 ms switches to
                // output 2065 (bits 0, 4 and 11). The programmer is then initialised for the
                // EFM32JG1B100F128GM32 target and its pages are erased.
                BINNastav(1);
                ZNastav(3.6, 0);
                wait.ms(100);

                BINNastav(2065);
                wait.ms(200);
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32JG1B100F128GM32", true);
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();

                // Pages are erased once before all three writes. The two image paths come from
                // GetPath, appended to the startup folder, and the info block file is written at
                // the address returned by modBin.GetFlashAddr().
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(p1, modBin.GetFlashAddr());
                USBFLASHPROEFM.USBFlashProEFM.BootDisable();
                USBFLASHPROEFM.USBFlashProEFM.Run();
                // The 3 s pause after Run comes before the temporary file is deleted and the
                // tester is returned to idle.
                wait.ms(3000);

                File.Delete(p1);
                // The programmer's OK() result is recorded for both PROG_LOADER and PROG_SW, so
                // the PROG_SW row is later skipped by the check in Parametry.
                frm.Uloz_do_table(ID, USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFLASHPROEFM.USBFlashProEFM.OK());
                OdpojSignal();
            }
            /// <summary>
            /// Reads the firmware version and the stored serial number over Modbus, after
            /// NastavKomunikaci has powered the module and confirmed that it communicates. This
            /// step does not call OdpojSignal, so the module stays powered afterwards.
            /// </summary>
            private static void VER_SW_CPU() 
            {
                string ID = "VER_SW_CPU";
                byte[] vys = new byte[8];
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out vys, AdrModul, 1, 1, false, 2);
                // The two version bytes are shown as major.minor, with the minor part padded to
                // two digits; for example, bytes 3 and 5 give "3.05". The version is stored before
                // the serial check, so it stays in the table even when that check throws.
                frm.Uloz_do_table(ID, string.Format("{0}.{1:00}", vys[0], vys[1]));

                long i;
                // Two registers starting at address 2 are read into one number and compared with
                // the serial number typed on the form. On a mismatch, the exception shows the read
                // value as ten digits; for example, 42 appears as "0000000042".
                Modbus.CtiRegModbus(usbC0, out i, AdrModul, 2, 2, 2);
                if (!i.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C DPS(" + i.ToString("0000000000") + ")");
            }
            /// <summary>
            /// Waits for the module's status register to clear, then stores the flags still set, by
            /// name.
            /// </summary>
            private static void STATUS()
            {
                string ID = "STATUS";
                string vys = string.Empty;
                long i = 0;
                NastavKomunikaci();
                // Polls register 198 up to 15 times, pausing 1 s after each reading that is not
                // clear, so a status that never clears costs about 15 s. Bits in mask 0xFF04 (bit
                // 2 and bits 8 to 15) are ignored, and the loop ends as soon as no other bit is
                // set.
                for (int j = 15; j > 0; j--)
                {
                    Modbus.CtiRegModbus(usbC0, out i, AdrModul, 198, 1, 2);
                    i &= ~0xFF04L;
                    if (i.Equals(0L)) break;
                    wait.ms(1000);
                }
                // Only bits 0 to 7 are named, by casting each single-bit value to
                // Param_NV.DEVICE_STATUS; bit 2 has already been cleared by the mask. For example,
                // a raw reading of 0xFF09 masks to 0x0009, which gives the names for 1 and 8
                // joined by "; ".
                for (int j = 0; j < 8; j++)
                {
                    int bit = 1 << j;
                    if (Convert.ToBoolean(i & bit)) vys += ((Param_NV.DEVICE_STATUS)bit).ToString() + "; ";
                }
                // TrimEnd removes all trailing ';' and space characters, which drops the final
                // separator. When no low bit is set, the number itself is stored, so a clear
                // status is recorded as "0".
                if (!string.IsNullOrEmpty(vys)) vys = vys.TrimEnd(("; ").ToCharArray());
                else vys = i.ToString();

                frm.Uloz_do_table(ID, vys);
            }
            /// <summary>
            /// Puts the serial number from the form and the PCB version from HeliosVER_DPS() into
            /// the module information record, serializes it and writes it over I2C at device
            /// address 0xA8 from offset 0. "OK" is recorded once ZapisI2C returns; the data is read
            /// back and compared in EEPROM_TEST.
            /// </summary>
            private static void EEPROM()
            {
                string ID = "EEPROM";
                WRITE_M24C01 eeprom = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.SCR_Module);
                byte[] buffModBin = new byte[eeprom.moduleInfo.GetStructSize()];
                // EEPROM_TEST uses the same EEPROM routing: MUX2 at MultMod_On, MUX3 and MUX6 at
                // MultMod_Off, and demultiplexers 2, 3 and 6 at position 7.
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.MultMod_On, MUX3.MultMod_Off, MUX4.Konst7, MUX5.Konst7, MUX6.MultMod_Off, MUX7.Konst7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);

                BINNastav(1);
                ZNastav(3.6, 0);
                wait.ms(500);

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();
                buffModBin = eeprom.moduleInfo.Serialize();
                ZapisI2C(0xA8, 0x0, buffModBin, 4);

                frm.Uloz_do_table(ID, "OK");
                OdpojSignal();

            }
            /// <summary>
            /// Reads the record back from the EEPROM and compares it with a record built from the
            /// same form serial number and HeliosVER_DPS(), then records OK or ERR.
            /// </summary>
            private static void EEPROM_TEST()
            {
                string ID = "EEPROM_TEST";
                WRITE_M24C01 eeprom = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.SCR_Module);
                WRITE_M24C01 cteniM24 = new WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.SCR_Module);
                byte[] buffModBin = new byte[cteniM24.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.MultMod_On, MUX3.MultMod_Off, MUX4.Konst7, MUX5.Konst7, MUX6.MultMod_Off, MUX7.Konst7);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);

                BINNastav(1);
                MNastav(MERVST.UDC, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                // NecteniI2C must return true before the read. Otherwise ERR is stored and the
                // step throws, which skips OdpojSignal and ends the pass through Parametry's
                // finally block.
                if (!NecteniI2C(0xA8, 0x0))
                {
                    frm.Uloz_do_table(ID, "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();
                // The read length is the record's struct size, which matches what Deserialize
                // consumes. A mismatch is only recorded as ERR and does not throw, so the pass
                // continues.
                CteniI2C(0xA8, 0x0, ref buffModBin, cteniM24.moduleInfo.GetStructSize(), 4);
                cteniM24.moduleInfo.Deserialize(buffModBin);

                frm.Uloz_do_table(ID, eeprom.IsEqual(cteniM24) ? "OK" : "ERR");
                OdpojSignal();

            }
            
            /// <summary>
            /// Measures the Q1 supply group in four stages with 3.6 V on the first source. Each
            /// stage changes the routing, binary outputs or meter input, then averages a reading,
            /// and every reading is stored under both the MIN and the MAX id of its pair.
            /// </summary>
            private static void VCC_CPU2_Q1_OFF_MIN()
            {
                string ID = "VCC_CPU2_Q1_OFF_MIN";
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Res51k, MUX3.Res20k, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 3, 2, 0, 0, 0, 0);
                BINNastav(1);
                MNastav(MERVST.UDC, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double hod;

                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_OFF_MAX", hod.ToString(), 2);

                // Second stage: binary output 17, MUX4 at Meri162k and demultiplexer 4 at 2, still
                // on the UDC meter input.
                ID = "VCC_CPU2_Q1_ON_ZATEZ_MIN";
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Res51k, MUX3.Res20k, MUX4.Meri162k, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 3, 2, 2, 0, 0, 0);
                BINNastav(17);
                MNastav(MERVST.UDC, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_ON_ZATEZ_MAX", hod.ToString(), 2);

                // Third stage: MUX2 at Res20k, MUX3 at Zem, demultiplexer 2 at 0, and the meter
                // switched to the UBAT input.
                ID = "dU_Q1_MIN";
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Res20k, MUX3.Zem, MUX4.Meri162k, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 0, 2, 2, 0, 0, 0);
                BINNastav(17);
                MNastav(MERVST.UBAT, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("dU_Q1_MAX", hod.ToString(), 2);

                // Fourth stage reads current on ImIU after changing the CPU's state over Modbus.
                // The communication lines are connected and given 2 s, with no read check like
                // NastavKomunikaci's before the writes.
                ID = "IKL_Q1_ON_MIN";
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                BINNastav(17);
                MNastav(MERVST.ImIU, 0);
                ZNastav(3.6, 0);
                wait.ms(2000);

                // Each coil write is preceded by a write enable on register 190 in the service
                // section and by turning test mode on. This pair is repeated before the SleepMod
                // coil, so clearing Deska_Off and setting SleepMod are two separately enabled
                // writes.
                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Deska_Off, false, 3);
                wait.ms(500);

                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.SleepMod, true, 3);
                wait.ms(500);

                // All multiplexers and demultiplexers are released, which disconnects the
                // communication lines before the current is read; the average is taken after a
                // further 3 s.
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(3000);
                CtiPrumer(out hod, 100, 1000);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("IKL_Q1_ON_MAX", hod.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Measures the D79 voltage drops. The CPU is powered in two stages and its Deska_Off
            /// coil is cleared through the service write sequence. Then MUX5 and MUX7 go to
            /// RSOP014R, binary output becomes 49 (bits 0, 4 and 5) and 3 V is applied on the
            /// second source.
            /// </summary>
            private static void dU_D79_IMER_MIN()
            {
                string ID = "dU_D79_IMER_MIN";
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                BINNastav(1);
                MNastav(MERVST.UDC, 0);
                ZNastav(3.6, 0);

                wait.ms(100);
                BINNastav(17);
                wait.ms(100);
                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Deska_Off, false, 3);
                wait.ms(500);


                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.RSOP014R, MUX6.Konst2, MUX7.RSOP014R);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 5);
                BINNastav(49);
                MNastav(MERVST.UDCdEH, 0);
                ZNastav(3.6, 3);

                wait.ms(500);
                double hod;
                // The value CekejNaInterval returns for this id on the UDCdEH input is stored
                // under both dU_D79_IMER ids. The next reading keeps the same routing and only
                // switches the meter to UBAT.
                CekejNaInterval(ID, out hod, 2, 100, 10000, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("dU_D79_IMER_MAX", hod.ToString(), 2);

                ID = "dU_D79_MIN";
                MNastav(MERVST.UBAT, 0);
                wait.ms(100);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("dU_D79_MAX", hod.ToString(), 2);
                OdpojSignal();


            }
            /// <summary>
            /// Measures R17, the Q11 drop and Q10 in its off state in one session, switching the
            /// CHARGE_LIM coil on and then off over Modbus.
            /// </summary>
            private static void R17_MIN()
            {
                string ID = "R17_MIN";
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Konst7, MUX4.Meri162k, MUX5.Konst7, MUX6.RSOP9200VCC, MUX7.Res10k_10k);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 5);
                BINNastav(1);
                MNastav(MERVST.UDC, 0);
                ZNastav(3, 3.6);

                wait.ms(100);
                BINNastav(17);
                wait.ms(100);
                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.CHARGE_LIM, true, 3);
                wait.ms(500);
                double hod;
                // CekejNaInterval is called with 0.1 and 2; the value it returns is overwritten by
                // the next reading and is not stored.
                CekejNaInterval(out hod, 0.1, 2, 100, 20000);

                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Zem, MUX4.Meri162k, MUX5.Konst7, MUX6.RSOP9200R, MUX7.RSOP9200VCC);
                DMUXNastav(7, 7, 0, 0, 0, 0, 2, 5);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                // R17 comes from two readings. The first, taken on UDC through RSOP9200R and
                // RSOP9200VCC, is divided by 3300. The second, taken on UBAT with MUX2 at Res20k
                // and MUX7 at Res10k_10k, is divided by that quotient. For example, 1.65 and 0.2
                // give 1.65 / 3300 = 0.0005 and 0.2 / 0.0005 = 400. A zero first reading gives an
                // infinite or NaN result, not an exception.
                double Rvypocet = hod / 3300;
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Res20k, MUX3.Konst7, MUX4.Meri162k, MUX5.Konst7, MUX6.RSOP9200R, MUX7.Res10k_10k);
                DMUXNastav(7, 7, 0, 0, 0, 0, 2, 5);
                MNastav(MERVST.UBAT, 0);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                hod /= Rvypocet;
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("R17_MAX", hod.ToString(), 2);

                // CHARGE_LIM is switched off with the same enable-then-test-mode sequence. The
                // drop is read with the routing and UBAT input left over from the R17 step.
                ID = "DU_Q11_MIN";
                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.CHARGE_LIM, false, 3);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("DU_Q11_MAX", hod.ToString(), 2);


                // For Q10 off, the routing returns to the first R17 path and Deska_Off is cleared
                // over Modbus. MUX0, MUX1 and demultiplexers 0 and 1 are then released, so the
                // communication lines are disconnected during the reading; the meter is still on
                // UBAT here.
                ID = "Q10_Q10_OFF_MIN";
                MUXNastav(MUX0.C560, MUX1.DigKomunikace, MUX2.Konst7, MUX3.Zem, MUX4.Meri162k, MUX5.Konst7, MUX6.RSOP9200R, MUX7.RSOP9200VCC);
                DMUXNastav(7, 7, 0, 0, 0, 0, 2, 5);

                Modbus.PovolZapisModbus(usbC0, AdrModul, 190, SECTION.Servisni, 3);
                wait.ms(500);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 3);
                wait.ms(300);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.Deska_Off, false, 3);
                wait.ms(500);

                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Konst7, MUX3.Zem, MUX4.Meri162k, MUX5.Konst7, MUX6.RSOP9200R, MUX7.RSOP9200VCC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 5);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("Q10_Q10_OFF_MAX", hod.ToString(), 2);

                // Keeps the same routing and switches the meter to the ImIU current input.
                ID = "I_Q10_OFF_MIN";
                MNastav(MERVST.ImIU, 0);
                wait.ms(500);
                CtiPrumer(out hod, 100, 500);
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("I_Q10_OFF_MAX", hod.ToString(), 2);

                OdpojSignal();

            }
            /// <summary>
            /// Derives R56_64 from two voltage readings, with binary outputs at 0 and 3.3 V on the
            /// second source.
            /// </summary>
            private static void R56_64_MIN()
            {

                string ID = "R56_64_MIN";
                // Demultiplexer 3 is set to 5 while all multiplexers are still at Konst7. The
                // second MUXNastav then selects the DIG_REG_ODEP and ANA_REG_ODEP paths and leaves
                // the demultiplexers unchanged.
                MUXNastav(MUX0.Konst7, MUX1.Konst7, MUX2.Konst7, MUX3.Konst7, MUX4.Konst7, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);
                MUXNastav(MUX0.Konst7, MUX1.DIG_REG_ODEP, MUX2.Konst7, MUX3.Zem, MUX4.Meri162k, MUX5.Konst7, MUX6.ANA_REG_ODEP, MUX7.Konst7);
                BINNastav(0);
                MNastav(MERVST.UBAT, 0);
                ZNastav(0, 3.3);
                double nap1;
                // The value CekejNaInterval returns on the UBAT input, called with 0.13 and 0.15,
                // becomes u1.
                CekejNaInterval(out nap1, 0.13, 0.15, 100, 20000);


                double u1 = nap1;//změřím napětí v bodě bez odporu
                MUXNastav(MUX0.Konst7, MUX1.DIG_REG_ODEP, MUX2.Res51k, MUX3.Res20k, MUX4.Meri162k, MUX5.Konst7, MUX6.Konst7, MUX7.Konst7);
                DMUXNastav(0, 0, 3, 5, 0, 0, 0, 0);
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                double hod;
                MCti(out hod);
                double mul;
                // The result is u1 * 330 / hod, computed as u1 divided by hod / 330; for example,
                // u1 = 0.14 and hod = 0.33 give mul = 0.001 and a result of 140. This uses a
                // single MCti reading, not an average, and a zero hod gives an infinite or NaN
                // result.
                mul = hod / 330;
                hod = u1 / mul;
                frm.Uloz_do_table(ID, hod.ToString(), 2);
                frm.Uloz_do_table("R56_64_MAX", hod.ToString(), 2);

                OdpojSignal();
            }
        }

    }
}
