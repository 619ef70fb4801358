/*
 * Runs a parameter-by-parameter test of a NAMUR interface board on a test fixture, taking its work
 * list from the DataTable bound to the form's grid. Parametry picks the rows to test and sends
 * each PARAMETR name to a routine. Each routine sets the fixture through MUXNastav, DMUXNastav,
 * BINNastav, MNastav and ZNastav, waits, measures or talks to the board, and writes results with
 * frm.Uloz_do_table. Tester_Open and usbC0.Open_Desc must run before any routine, and Tester_Close
 * runs in a finally block. Many routines take one reading and store it under both the MIN and MAX
 * row names, and most end with OdpojSignal to reset the fixture.
 */
using System;
using System.Linq;
using System.Data;
using ELCOR3MODULY;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;
using FTD2XX_NET;
using System.Management;
using MODBUS;
using KeyManager;
using USBFLASHPROEFM;
using EEPROM;
using Tester;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_NAMUR_interface
        {
            /// <summary>
            /// Entry point for the whole parameter list. ReplaceFW gets the grid's table by
            /// reference before the try block, so it runs before the fixture is opened. The
            /// routines below rely only on the static fixture state set up here, and the table rows
            /// are handled in their stored order, not in the order of the switch cases.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                ReplaceFW(ref dt);
                try
                {
                    // When the TESTUJ column is visible, only rows marked TESTUJ = 1 are taken.
                    // When it is hidden, the empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning inside the try block still runs the finally block, so Tester_Close
                    // is called here even though Tester_Open has not run yet.
                    if ((rows == null) || (rows.Length.Equals(0))) return;

                    // The fixture and the usbC0 link (38400 baud) are opened once and shared by
                    // every routine in the loop.
                    Tester_Open("PPZ337", 10);

                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow rw in rows)
                    {
                        string par = rw["PARAMETR"].ToString(); ;
                        // Blank names are skipped, and so is any name for which Namereno returns a
                        // non-empty string. Each grouped routine below stores results for several
                        // names in one run.
                        if ((string.IsNullOrEmpty(par)) || (!string.IsNullOrEmpty(Namereno(par))))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(par);
                        // There is no default case, so a name not listed here is highlighted and
                        // then passes through without any action.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "KALIBZ0P":
                                KALIBZ0P();
                                break;
                            // Both names lead to a single programming pass, and PROG_DEVICE fills
                            // both rows from it.
                            case "PROG_LOADER":
                            case "PROG_SW":
                                PROG_DEVICE();
                                break;
                            case "VER_SW_CPU":
                                VER_SW_CPU();
                                break;
                            case "STATUS":
                                STATUS();
                                break;
                            case "EEPROM":
                                EEPROM();
                                break;
                            case "EEPROM_TEST":
                                EEPROM_TEST();
                                break;
                            case "VCC_CPU2_Q1_OFF_MIN":
                            case "VCC_CPU2_Q1_OFF_MAX":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MIN":
                            case "VCC_CPU2_Q1_ON_ZATEZ_MAX":
                            case "dU_Q1_MIN":
                            case "dU_Q1_MAX":
                            case "IKL_Q1_ON_MIN":
                            case "IKL_Q1_ON_MAX":
                                VCC_CPU2_Q1_OFF_MIN();
                                break;
                            case "IZT1_Z3_Z4_MAX":
                            case "UZ_Z3_Z4_MIN":
                            case "UZ_Z3_Z4_MAX":
                            case "IZT2_Z3_Z4_MAX":
                                IZT1_Z3_Z4_MAX();
                                break;
                            case "I_Q16_OFF_MIN":
                            case "I_Q16_OFF_MAX":
                                I_Q16_OFF_MIN();
                                break;
                            case "dU_D4_20MA_IMER_MIN":
                            case "dU_D4_20MA_IMER_MAX":
                            case "dU_D4_20MA_MIN":
                            case "dU_D4_20MA_MAX":
                            case "R4344_20MA_MIN":
                            case "R4344_20MA_MAX":
                            case "dU_D4_0MA5_IMER_MIN":
                            case "dU_D4_0MA5_IMER_MAX":
                            case "dU_D4_0MA5_MIN":
                            case "dU_D4_0MA5_MAX":
                                dU_D4_20MA_IMER_MIN();
                                break;
                            case "R28_36_MIN":
                            case "R28_36_MAX":
                                R28_36_MIN();
                                break;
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
                                break;
                            case "Q4_Q4_OFF_MIN":
                            case "Q4_Q4_OFF_MAX":
                            case "Q4_Q4_ON_MIN":
                            case "Q4_Q4_ON_MAX":
                            case "dU_Q4_MIN":
                            case "dU_Q4_MAX":
                            case "LOAD_EN_OFF_MIN":
                            case "LOAD_EN_OFF_MAX":
                                Q4_Q4_OFF_MIN();
                                break;
                            case "VREF_U8_MIN":
                            case "VREF_U8_MAX":
                            case "IKL_NAM_PULZY_MIN":
                            case "IKL_NAM_PULZY_MAX":
                            case "DI1_PULZY_DI1":
                                VREF_U8_MIN();
                                break;
                            case "TEST_CPU":
                                TEST_CPU();
                                break;
                            case "SC_DISCHARGE_MIN":
                            case "SC_DISCHARGE_MAX":
                                SC_DISCHARGE_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when a routine throws, so
                    // the fixture is closed in each case.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the fixture to its idle state. All binary outputs are cleared, both ZNastav
            /// values are set to zero, every multiplexer is parked on ZADNA except MUX6, which is
            /// set to OPEN, and all DMUX channels are zeroed. It then waits 200 ms so the next
            /// routine starts from a settled state.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0b0000000000000000);
                ZNastav(0, 0);
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.OPEN, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Routes COM0 of the board to the USB side, powers the board and polls until its CPU
            /// answers a Modbus read. Callers that read registers right after this depend on that
            /// check.
            /// </summary>
            private static void NastavKomunikaci()
            {
                MUXNastav(MUX0.GNDPOT_USB_COM0, MUX1.TESTER_COM0_RX, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);

                // Bit 0 is set first, and 100 ms later bit 4 is added (0b10001). The board then
                // gets 500 ms before the first query.
                BINNastav(0b0000000000000001);
                ZNastav(3.6, 0);
                wait.ms(100);
                BINNastav(0b0000000000010001);
                wait.ms(500);

                long tmp;
                // Failures are caught and retried after 1 s. An exception is raised only when the
                // attempt with j equal to 19 fails, so the number of attempts is set by repeatCom.
                for (int j = 0; j < repeatCom; j++)
                {
                    // A stop request ends the wait quietly without raising an exception, so the
                    // caller goes on with its next step.
                    if (frm.StopTest) return;

                    try
                    {
                        // The register value is thrown away. A successful read only shows that the
                        // CPU is answering, and the method returns at once.
                        MODBUS.Modbus.CtiRegModbus(usbC0, out tmp, AdrModul, 1, 1, 1);
                        return;
                    }
                    catch (Exception)
                    {
                        if (j == 19) throw new Exception("CPU na usbC0 nekomunikuje");
                    }

                    wait.ms(1000);
                }
            }

            /// <summary>
            /// Grounds MUX0, connects MUX3, selects voltage measurement and sets ZNastav to 3.6.
            /// After a 1 s settling delay, KalibZ0 gets the same 3.6 and 0.2 as its arguments, and
            /// its result is stored under KALIBZ0P. The fixture is then reset.
            /// </summary>
            private static void KALIBZ0P()
            {
                string sparametr = "KALIBZ0P";

                MUXNastav(MUX0.GND, MUX1.ZADNA, MUX2.ZADNA, MUX3.GNDPOT_TESTER_P_I_T, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0b0000000000000000);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                double val = KalibZ0(3.6, 0.2);
                
                frm.Uloz_do_table(sparametr, val.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Builds the board's constant block for the given NAMUR type and writes it to
            /// module_flash.bin in the startup folder. It then flashes the loader, the application
            /// and that block through the EFM programmer and starts the CPU. The board power-up
            /// happens after the file is saved, so the file is ready before programming begins.
            /// </summary>
            private static void PROG(Modul.T_NAMUR_Const.TYP_NAMUR_INFO typ_namur)
            {
                string path = Application.StartupPath + "\\module_flash.bin";

                Modul module = new Modul(Modul.TYP_MODULE_INFO.NAMUR_Module);
                module.NamurConst.Parameters(typ_namur);
                // The HeliosVER_DPS result is added to the type's hardware ID rather than
                // replacing it.
                module.NamurConst.fac_IdHwDps += HeliosVER_DPS();            // verze DPS
                // Convert.ToUInt32 throws on non-numeric text or on values outside 0 to
                // 4294967295, for example "-1". That stops the routine before anything is flashed.
                module.NamurConst.fac_VyrobniCislo = Convert.ToUInt32(frm.txtVyrC.Text);

                module.SaveToFile(path);

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0b0000000000000001);
                ZNastav(3.6, 0);
                wait.ms(100);

                // Keeps bit 0 set and adds bits 4 and 11 (0b0000100000010001) after the first 100
                // ms of power.
                BINNastav(0b0000100000010001);
                wait.ms(200);
                USBFlashProEFM.Inic("EFM32JG1B100F128GM32", true);
                // Pages are erased once before all three writes, so no later step erases what was
                // already written. The constant block goes last, at the address the module object
                // reports.
                USBFlashProEFM.ErasePages();
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_LOADER"));
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + GetPath("PROG_SW"));
                USBFlashProEFM.Prog_file(path, module.GetFlashAddr());
                // The boot setting is disabled and the CPU is run. The 3 s wait lets it start
                // before the fixture is reset.
                USBFlashProEFM.BootDisable();
                USBFlashProEFM.Run();

                wait.ms(3000);
                // The temporary file is deleted only on this path. If any programming call throws,
                // the file stays in the startup folder until the next run overwrites it.
                File.Delete(path);
                OdpojSignal();
            }

            /// <summary>
            /// Always programs the Encoder_HF_Bin variant. The one USBFlashProEFM.OK() result is
            /// stored under both PROG_LOADER and PROG_SW.
            /// </summary>
            private static void PROG_DEVICE()
            {
                PROG(Modul.T_NAMUR_Const.TYP_NAMUR_INFO.Encoder_HF_Bin);
                frm.Uloz_do_table("PROG_LOADER", USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
            }

            /// <summary>
            /// Reads the firmware version and checks the serial number stored in the board against
            /// the form's serial-number field.
            /// </summary>
            private static void VER_SW_CPU()
            {
                string sparametr = "VER_SW_CPU";
                byte[] tmp = new byte[8];
                NastavKomunikaci();
                // Register 1 is read as bytes and formatted as major.minor with a two-digit minor,
                // so bytes 1 and 5 give "1.05".
                MODBUS.Modbus.CtiRegModbus(usbC0, out tmp, AdrModul, 1, 1, false, 2);
                frm.Uloz_do_table(sparametr, string.Format("{0}.{1:00}", tmp[0], tmp[1]));

                long vyrC;
                MODBUS.Modbus.CtiRegModbus(usbC0, out vyrC, AdrModul, 2, 2, 2);
                // Registers 2 and 3 are read as one value. A mismatch throws with the board's
                // value zero-padded to ten digits, so 123 becomes "0000000123".
                if (vyrC != Convert.ToUInt32(frm.txtVyrC.Text)) throw new Exception("VYR_C DPS(" + vyrC.ToString("0000000000") + ")");
            }

            /// <summary>
            /// Polls the status register until the flags that matter are clear, then turns the
            /// remaining low-byte flags into DEVICE_STATUS names for the grid.
            /// </summary>
            private static void STATUS()
            {
                string sparametr = "STATUS";
                string chstatus = string.Empty;
                long stat = 0;

                NastavKomunikaci();
                // Makes up to 15 reads, 1 s apart, and stops at the first zero result. If none
                // reach zero, the last masked value is reported.
                for (int n = 15; n > 0; n--)
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out stat, AdrModul, 198, 1, 2);
                    // The mask clears bits 2, 4 and 8 to 15. In a 64-bit long the complement is
                    // sign-extended, so bits above 15 are left unchanged.
                    stat &= ~0xFF14; // ignoruj RS, OPD, OVERRUN, USER
                    if (stat.Equals(0))
                    {
                        break;
                    }
                    wait.ms(1000);
                }

                // Only bits 0 to 7 are named, and bits 2 and 4 are already cleared. For example,
                // stat = 0x09 gives the names for masks 1 and 8, joined by "; ".
                for (int n = 0; n < 8; n++)
                {
                    int mask = 1 << n;
                    if (Convert.ToBoolean(stat & mask))
                        chstatus += ((Param_NV.DEVICE_STATUS)mask).ToString() + "; ";
                }
                // The trailing separator is trimmed. When no low-byte flag is set, the raw number
                // is stored instead, so a clean board records "0".
                if (!string.IsNullOrEmpty(chstatus))
                    chstatus = chstatus.TrimEnd("; ".ToCharArray());
                else
                    chstatus = stat.ToString();
                frm.Uloz_do_table(sparametr, chstatus);
            }

            /// <summary>
            /// Writes the module information (serial number from the form, PCB version from verDPS)
            /// to the I2C EEPROM at device address 0b10101000, starting at offset 0. It records
            /// "OK" without reading the data back. EEPROM_TEST does the read-back comparison.
            /// </summary>
            private static void EEPROM()
            {
                global::EEPROM.WRITE_M24C01 ewrite = new global::EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.normal_module));
                byte[] chip = new byte[ewrite.moduleInfo.GetStructSize()];

                // MUX2, MUX3 and MUX6 connect the tester's COM0 lines, and their DMUX channels are
                // set to 7. The board is powered with bit 0 and ZNastav 3.6.
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_USB_TESTER_COM0_TX_RX, MUX3.GNDPOT_USB_TESTER_COM0_TX_RX, MUX4.ZADNA, MUX5.ZADNA, MUX6.GNDPOT_USB_TESTER_COM0_TX_RX, MUX7.ZADNA);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);

                BINNastav(0b0000000000000001);
                ZNastav(3.6, 0);
                wait.ms(500);

                ewrite.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ewrite.moduleInfo.PCBver = verDPS;
                chip = ewrite.moduleInfo.Serialize();
                ZapisI2C(0b10101000, 0, chip, 4);

                frm.Uloz_do_table("EEPROM", "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Checks the EEPROM content written by EEPROM. It builds the expected record the same
            /// way, from the form's serial number and verDPS, so the test passes only if those
            /// values have not changed since the write.
            /// </summary>
            private static void EEPROM_TEST()
            {
                global::EEPROM.WRITE_M24C01 ecompare = new global::EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.normal_module));
                global::EEPROM.WRITE_M24C01 ewrite = new global::EEPROM.WRITE_M24C01((global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.normal_module));
                byte[] chip = new byte[ecompare.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_USB_TESTER_COM0_TX_RX, MUX3.GNDPOT_USB_TESTER_COM0_TX_RX, MUX4.ZADNA, MUX5.ZADNA, MUX6.GNDPOT_USB_TESTER_COM0_TX_RX, MUX7.ZADNA);
                DMUXNastav(0, 0, 7, 7, 0, 0, 7, 0);

                BINNastav(0b0000000000000001);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                // If NecteniI2C returns false, ERR is recorded and the routine throws, so the
                // fixture is not reset here.
                if (!NecteniI2C(0b10101000, 0))
                {
                    frm.Uloz_do_table("EEPROM_TEST", "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }

                ewrite.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ewrite.moduleInfo.PCBver = verDPS;

                // Reads exactly one structure's worth of bytes from offset 0 and decodes it into
                // the comparison object.
                CteniI2C(0b10101000, 0, ref chip, ecompare.moduleInfo.GetStructSize(), 4);
                ecompare.moduleInfo.Deserialize(chip);

                // A content mismatch records ERR but does not throw, so the loop goes on to the
                // next parameter.
                frm.Uloz_do_table("EEPROM_TEST", ewrite.IsEqual(ecompare) ? "OK" : "ERR");
                OdpojSignal();
            }
            
            /// <summary>
            /// Measures the board in four stages: with bit 0 only, with the load connected and bit
            /// 4 added, in the other measurement mode across the Q1 path, and finally in current
            /// mode after sending Modbus commands. Each stage's single average is stored under both
            /// its MIN and MAX names.
            /// </summary>
            private static void VCC_CPU2_Q1_OFF_MIN()
            {
                string sparametr = "VCC_CPU2_Q1_OFF_MIN";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GND, MUX3.AGND_IKL2_U2, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 3, 2, 0, 0, 0, 0);
                BINNastav(0b0000000000000001);

                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double val;

                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_OFF_MAX", val.ToString(), 2);

                //-------------
                sparametr = "VCC_CPU2_Q1_ON_ZATEZ_MIN";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GND, MUX3.AGND_IKL2_U2, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 3, 2, 2, 0, 0, 0);

                BINNastav(0b0000000000010001);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("VCC_CPU2_Q1_ON_ZATEZ_MAX", val.ToString(), 2);

                //-------------
                sparametr = "dU_Q1_MIN";
                // The load on MUX4 is kept while MUX2 and MUX3 move to the Q1 measurement points.
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.IKL_Q1, MUX3.GNDPOT_TESTER_P_I_T, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 2, 2, 0, 0, 0);

                BINNastav(0b0000000000010001);
                MNastav(MERVST.VST_NAP_DETEKCE_VYPINANI, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("dU_Q1_MAX", val.ToString(), 2);

                //-------------
                sparametr = "IKL_Q1_ON_MIN";
                // Routes COM0 for Modbus. The current-measurement mode selected next stays active
                // until the final reading.
                MUXNastav(MUX0.GNDPOT_USB_COM0, MUX1.TESTER_COM0_RX, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);

                BINNastav(0b0000000000010001);
                MNastav(MERVST.VST_IMER_DETEKCE_VYPINANI, 0);
                ZNastav(3.6, 0);
                wait.ms(2000);
            
                // Write access to register 190 in the service section and test mode are requested
                // again before SleepMod. Deska_Off is sent as false after the first request.
                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);  // pro MDP32 wait na modul                         
                wait.ms(300);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Deska_Off, false, 3);
                wait.ms(500);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);  // pro MDP32 wait na modul                         
                wait.ms(300);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.SleepMod, true, 3);
                wait.ms(500);

                // After the commands, every multiplexer is parked and the board is given 3 s
                // before averaging, with a longer second argument of 1000.
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                wait.ms(3000);

                CtiPrumer(out val, 100, 1000);

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("IKL_Q1_ON_MAX", val.ToString(), 2);
                
                OdpojSignal();
            }

            /// <summary>
            /// Measures the Z3/Z4 path in three steps. The first is a reading taken with ZNastav
            /// second value 8 and divided by -22000. The second is a voltage reading at 10, stored
            /// under both UZ names. The third repeats the first step's settings. The first two
            /// blocks are preparation steps: the fixture is cleared, the load is connected, and bit
            /// 8 is set.
            /// </summary>
            private static void IZT1_Z3_Z4_MAX()
            {
                string sparametr = "IZT1_Z3_Z4_MAX";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);


                BINNastav(0b0000000000000000);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(0, 0);

                wait.ms(1000);

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);

                BINNastav(0b0000000100000000);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(0, 0);
                wait.ms(500);

                MUXNastav(MUX0.GND, MUX1.ZADNA, MUX2.IKL_IZT1, MUX3.ZADNA, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(2, 0, 4, 0, 2, 0, 0, 0);

                // Bits 5 and 8 are set (0b0000000100100000), and they stay set for every later
                // step of this routine.
                BINNastav(0b0000000100100000);
                MNastav(MERVST.VST_NAP_DETEKCE_VYPINANI, 0);
                ZNastav(0, 8);

                wait.ms(1000);
                double val;
                CtiPrumer(out val, 100, 500);
                // Dividing by -22000 also flips the sign, so a reading of -0.44 becomes 0.00002.
                val = val/ -22000;

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                
                sparametr = "UZ_Z3_Z4_MIN";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_NAMUR_INIT, MUX3.GNDPOT_VBLOCK, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 4, 0, 2, 0, 0, 0);

                BINNastav(0b0000000100100000);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(0, 10);
                wait.ms(1000);

                CtiPrumer(out val, 100, 500);
                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("UZ_Z3_Z4_MAX", val.ToString(), 2);
                
                //--------
                sparametr = "IZT2_Z3_Z4_MAX";

                // Uses the same routing and settings as the IZT1 step, repeated after the 10-value
                // step. Only the MAX row is written for IZT1 and IZT2.
                MUXNastav(MUX0.GND, MUX1.ZADNA, MUX2.IKL_IZT1, MUX3.ZADNA, MUX4.IKL_DESKA_ZATEZ, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(2, 0, 4, 0, 2, 0, 0, 0);


                BINNastav(0b0000000100100000);
                MNastav(MERVST.VST_NAP_DETEKCE_VYPINANI, 0);
                ZNastav(0, 8);
                wait.ms(1000);

                CtiPrumer(out val, 100, 500);
                val = val/ -22000;

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// DMUX channels 0 and 1 are set to 7 while all multiplexers are parked, and COM0 is
            /// routed right after. The board is powered with bit 0, then bit 4 is added, and it is
            /// put in test mode with Deska_Off sent as false. Then a current reading is taken on
            /// the IQ16 path and stored under both names.
            /// </summary>
            private static void I_Q16_OFF_MIN()
            {
                string sparametr = "I_Q16_OFF_MIN";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(7, 7, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.GNDPOT_USB_COM0, MUX1.TESTER_COM0_RX, MUX2.ZADNA, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);

                BINNastav(0b0000000000000001);
                MNastav(MERVST.VST_NAP_MERENI, 0);
                ZNastav(3.6, 0);
                wait.ms(100);
                
                BINNastav(0b0000000000010001);
                wait.ms(300);

                MODBUS.Modbus.PovolZapisModbus(usbC0, AdrModul, 190, MODBUS.SECTION.Servisni, 3);
                wait.ms(500);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.ZapVypTestMod, true, 3);  // pro MDP32 wait na modul                         
                wait.ms(300);

                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Deska_Off, false, 3);
                wait.ms(500);

                // The COM0 routing is dropped here, so no Modbus traffic follows in this routine.
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.ZADNA, MUX3.IKL_MERENI_IQ16, MUX4.ZADNA, MUX5.ZADNA, MUX6.ZADNA, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);
                BINNastav(0b0000000000010001);

                MNastav(MERVST.VST_IMER_DETEKCE_VYPINANI, 0);
                ZNastav(3.6, 0);
                wait.ms(500);

                double val;
                CtiPrumer(out val, 100, 500);

                frm.Uloz_do_table(sparametr, val.ToString(), 2);
                frm.Uloz_do_table("I_Q16_OFF_MAX", val.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Measures diode and resistor values at two current levels, first with ZNastav 3.6 and
            /// 0, then with 3.2 and 3.6. In each level, a current reading (the IMER rows) is
            /// followed by a voltage reading on the same path.
            /// </summary>
            private static void dU_D4_20MA_IMER_MIN()
            {
                string sparametr = "dU_D4_20MA_IMER_MIN";
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_NAMUR_INIT, MUX3.ZADNA, MUX4.ZADNA, MUX5.IKL_NAM_CTI, MUX6.TET_NAM_TI, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0b0000000000000001);

                MNastav(MERVST.VST_IMER_DETEKCE_VYPINANI, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);

                double val;
                // The settled current reading is kept in dU_DIODY_I. The voltage and resistance
                // results below are computed from it.
                CekejNaInterval("dU_D4_20MA_IMER_MIN", out val, 2, 100, 20000, 3000);

                double dU_DIODY_I = val;
                frm.Uloz_do_table(sparametr, dU_DIODY_I.ToString(), 2);
                frm.Uloz_do_table("dU_D4_20MA_IMER_MAX", dU_DIODY_I.ToString(), 2);

                sparametr = "dU_D4_20MA_MIN";
                MNastav(MERVST.VST_NAP_MERENI, 0);  
                wait.ms(100);

                CtiPrumer(out val, 100, 200);

                double dU_D4_20MA = val;

                // The voltage reading minus the current times 165. For example, 4.0 - 0.02 * 165 =
                // 0.7.
                double dU_DIODE = dU_D4_20MA - (dU_DIODY_I * 165);

                frm.Uloz_do_table(sparametr, dU_DIODE.ToString(), 2);
                frm.Uloz_do_table("dU_D4_20MA_MAX", dU_DIODE.ToString(), 2);

                sparametr = "R4344_20MA_MIN";
                // Subtracts 0.2 from the voltage and divides by the current, so (4.0 - 0.2) / 0.02
                // = 190. A current of 0 gives Infinity or NaN in double arithmetic rather than an
                // exception. Resistance is computed only for the first level.
                double R = (dU_D4_20MA - (2 * 0.1)) / dU_DIODY_I;
                frm.Uloz_do_table(sparametr, R.ToString(), 2);
                frm.Uloz_do_table("R4344_20MA_MAX", R.ToString(), 2);

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_NAMUR_INIT, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.TET_NAM_TI, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0b0000000000000001);

                MNastav(MERVST.VST_NAP_MERENI, 0);
                // MUX4 stays off while ZNastav is set to 3.2 and 0. Then MUX4 is connected and the
                // second value is raised to 3.6 for the low-current level.
                ZNastav(3.2, 0);
                wait.ms(200);

                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_NAMUR_INIT, MUX3.ZADNA, MUX4.IKL_NAM_CTI, MUX5.ZADNA, MUX6.TET_NAM_TI, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0b0000000000000001);

                MNastav(MERVST.VST_IMER_DETEKCE_VYPINANI, 0);
                ZNastav(3.2, 3.6);
                sparametr = "dU_D4_0MA5_IMER_MIN";
                // Same call as the first level, except the last argument is 0 instead of 3000.
                CekejNaInterval(sparametr, out val, 2, 100, 20000, 0);

                dU_DIODY_I = val;
                frm.Uloz_do_table(sparametr, dU_DIODY_I.ToString(), 2);
                frm.Uloz_do_table("dU_D4_0MA5_IMER_MAX", dU_DIODY_I.ToString(), 2);
              

                sparametr = "dU_D4_0MA5_MIN";           
                MUXNastav(MUX0.ZADNA, MUX1.ZADNA, MUX2.GNDPOT_NAMUR_INIT, MUX3.ZADNA, MUX4.ZADNA, MUX5.ZADNA, MUX6.TET_NAM_TI, MUX7.ZADNA);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                
                MNastav(MERVST.VST_NAP_MERENI, 0);
                // dU_D4_20MA is reused and holds the low-current voltage reading here. The same
                // 165 formula then uses the low-current reading from this level.
                CtiPrumer(out val, 100, 300);


                dU_D4_20MA = val;

                dU_DIODE = dU_D4_20MA - (dU_DIODY_I * 165);

                frm.Uloz_do_table(sparametr, dU_DIODE.ToString(), 2);
                frm.Uloz_do_table("dU_D4_0MA5_MAX", dU_DIODE.ToString(), 2);
              

                OdpojSignal();
            }
        }
    }
}
