/*
 * Runs the production test sequence for one module. Parametry takes the grid's rows, keeps those
 * selected for testing, opens the tester and the usbC0 serial channel, and hands each parameter
 * name to a measuring routine. Several names share one routine, which stores a value for each of
 * its names in one pass. The routines set up the supply, multiplexers and meter through shared
 * helpers, and talk to the module over Modbus once NastavKomunikaci has had a reply. Results go
 * back to the grid through frm.Uloz_do_table, and Tester_Close runs in a finally block even when a
 * step throws.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ciselniky;
using GenDB;
using MODBUS;
using USBFLASHPROEFM;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class miniElcor_d_HF
        {
            /// <summary>
            /// Modbus slave address used by every register and coil call in this class.
            /// </summary>
            const int AdrModul = 251;
            /// <summary>
            /// Number of read attempts in NastavKomunikaci; with a 1 s pause after each failed
            /// attempt but the last, the module gets about 19 s to start answering before the test
            /// fails.
            /// </summary>
            const int repeatCom = 20;

            public static void Parametry()
            {
                DataTable data = (DataTable)frm.grid.DataSource;
                // The table is passed by ref, so ReplaceFW may swap it for another instance; the
                // later Select uses whatever instance it leaves.
                ReplaceFW(ref data);

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter returns every row.
                    DataRow[] row = data.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return is inside the try, so the finally still calls Tester_Close even
                    // though nothing was opened yet.
                    if (row == null || row.Length.Equals(0)) return;

                    // The tester and usbC0 (opened at 38400 baud) stay open for the whole loop and
                    // are shared by every routine called below.
                    Tester_Open("PPZ260", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow par in row)
                    {
                        string parName = par["PARAMETR"].ToString();
                        // Rows with no name are skipped, as are rows for which Namereno returns a
                        // non-empty string.
                        if (string.IsNullOrEmpty(parName) || !string.IsNullOrEmpty(Namereno(parName))) continue;

                        frm.Blikej_gridem(parName);

                        // Names not listed here match no case and are passed over without any
                        // action or error.
                        switch (parName)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "PROG_LOADER":
                            case "PROG_SW":
                                PROG();
                                break;
                            case "INIC_CPU":
                            case "TYP_MODULU":
                                INIC_CPU();
                                break;
                            case "VER_SW_CPU":
                                VER_SW_CPU();
                                break;
                            case "STATUS":
                                STATUS();
                                break;
                            case "IKL_VCC_MIN":
                            case "IKL_VCC_MAX":
                                IKL_VCC();
                                break;
                            case "U_J13_OFF_MIN":
                            case "U_J13_OFF_MAX":
                            case "U_J13_ON_MIN":
                            case "U_J13_ON_MAX":
                                U_J13_OFF_ON();
                                break;
                            case "U_J12_ON_MIN":
                            case "U_J12_ON_MAX":
                            case "U_J12_OFF_MIN":
                            case "U_J12_OFF_MAX":
                                U_J12_ON_OFF();
                                break;
                            case "U_J8_ON_MIN":
                            case "U_J8_ON_MAX":
                            case "U_J8_OFF_MIN":
                            case "U_J8_OFF_MAX":
                                U_J8_ON_OFF();
                                break;
                            case "IZKR_J8_MIN":
                            case "IZKR_J8_MAX":
                                IZKR_J8();
                                break;
                            case "U_J10_OFF_MIN":
                            case "U_J10_OFF_MAX":
                            case "U_J10_ON_MIN":
                            case "U_J10_ON_MAX":
                                U_J10_OFF_ON();
                                break;
                            case "P_IN":
                                P_IN();
                                break;
                            case "F_Y1_MIN":
                            case "F_Y1_MAX":
                            case "F_Y2_MIN":
                            case "F_Y2_MAX":
                                F_Y1_2();
                                break;
                            case "T_HF_OUT_J15_MIN":
                            case "T_HF_OUT_J15_MAX":
                                T_HF_OUT_J15();
                                break;
                            case "T_HF_OUT_MIN":
                            case "T_HF_OUT_MAX":
                            case "T_HF_IN_MIN":
                            case "T_HF_IN_MAX":
                                T_HF_OUT_IN();
                                break;
                            case "DREN_IB":
                                DREN_IB();
                                break;
                            case "PWR_IB":
                                PWR_IB();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Routes the tester to the communication lines, powers the module at 3.3 V and polls
            /// register 0x1 until a read succeeds. It throws on the last failed attempt. If
            /// StopTest is set it returns quietly, and the caller carries on without a confirmed
            /// link.
            /// </summary>
            static void NastavKomunikaci()
            {
                BINNastav(0x0);
                MUXNastav(MUX0._6, MUX1._5, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._1);
                ZNastav(3.3, 0);

                long data;
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) return;

                    try
                    {
                        // The value read is thrown away; only whether the read throws matters.
                        Modbus.CtiRegModbus(usbC0, out data, AdrModul, 0x1, 0x1, 1);
                    }
                    catch (Exception ex)
                    {
                        if (i == (repeatCom - 1)) throw new Exception("CPU na usbC0 nekomunikuje");
                        wait.ms(1000);
                        continue;
                    }
                    // The first successful read ends the wait at once.
                    return;
                }
            }

            /// <summary>
            /// Switches the supply off, logs it and waits 500 ms before the next step runs.
            /// </summary>
            static void Vyp_nap()
            {
                ZNastav(0, 0);
                MonitorPrint("\r\n" + "=============================" + "\r\n" + "Napájení vypnuto");

                wait.ms(500);
            }

            /// <summary>
            /// Erases the EFM32 and writes two images. The loader and application paths are taken
            /// from the grid rows PROG_LOADER and PROG_SW.
            /// </summary>
            static void PROG()
            {
                string parName = "PROG_LOADER";

                // Uses binary output 0x100, not the 0x0 set in NastavKomunikaci, with every
                // multiplexer on position 7.
                BINNastav(0x100);

                ZNastav(3.3, 0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._1);

                USBFlashProEFM.Inic("EFM32LG230F128", true);
                // The pages are erased once, and then both images are written one after the other
                // before Run starts the target.
                USBFlashProEFM.ErasePages();
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + CestaParametru("PROG_LOADER"));
                USBFlashProEFM.Prog_file_s32(Application.StartupPath + CestaParametru("PROG_SW"));
                USBFlashProEFM.Run();

                // Both rows get the same OK() result, so a failure in either image shows on both
                // rows.
                frm.Uloz_do_table(parName, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
            }

            /// <summary>
            /// Searches the visible grid for a row whose PARAMETR cell equals the name and returns
            /// its PATH cell; it throws if there is no such row. The caller adds the result to
            /// Application.StartupPath by plain string joining, with no separator inserted.
            /// </summary>
            static string CestaParametru(string parametr)
            {
                foreach (DataGridViewRow r in frm.grid.Rows)
                    if (parametr.Equals(Convert.ToString(r.Cells["PARAMETR"].Value))) return r.Cells["PATH"].Value.ToString();
                throw new Exception("Parametr " + parametr + " nenalezen");
            }

            static void INIC_CPU()
            {
                string parName = "INIC_CPU";
                // The serial-number write, the configuration writes and the EEPROM store all need
                // the link confirmed here first.
                NastavKomunikaci();

                frm.DotazStopTest();

                //Nastavení výrobního čísla

                Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), 0x5A, AdrModul, 2, 2, SECTION.Tovarni, 2);

                // Konfigurace

                long data;
                string sTypModulu = Hodnota("TYP_MODULU");
                // A missing or non-numeric value stops the test here; Convert.ToByte below still
                // throws for numbers outside 0–255.
                if (!DB.IsNumeric(sTypModulu)) throw new Exception("Parametr TYP_MODULU nenalezen");
                byte TypModulu = Convert.ToByte(sTypModulu);

                // The high byte is the module type and the low byte is HeliosVER_DPS(); for type 3
                // and board version 5 the word is 0x0305 = 773.
                ushort configVer = (ushort)((TypModulu << 8) + HeliosVER_DPS());

                Modbus.ZapisRegModbus(usbC0, configVer, 0x5A, AdrModul, 0, 1, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, 1, 0x5A, AdrModul, (ushort)0xB, SECTION.Tovarni, 2);              

                // Stores the factory registers in EEPROM and then powers off, so the read-back
                // below checks what survives a restart.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.WriteEEPROM, true, 1);

                Vyp_nap();

                frm.Uloz_do_table(parName, "OK");

                parName = "TYP_MODULU";
                frm.Blikej_gridem(parName);

                // Powers the module up again; the type is then taken from the high byte of
                // register 0, so 0x0305 >> 8 gives 3.
                NastavKomunikaci();
                Modbus.CtiRegModbus(usbC0, out data, AdrModul, 0, 1, 2);
                byte typModulu = (byte)(data >> 8);
                if (!typModulu.Equals(TypModulu)) throw new Exception("Vyčtená hodnota TYP_MODULU=" + typModulu.ToString() + ", se neshoduje s požadovanou");

                frm.Uloz_do_table(parName, typModulu.ToString());
            }

            static void VER_SW_CPU()
            {
                string parName = "VER_SW_CPU";
                byte[] data = new byte[8];

                NastavKomunikaci();
                // Register 1 is read as raw bytes; bytes 2 and 5 are shown as "2.05".
                Modbus.CtiRegModbus(usbC0, out data, AdrModul, 1, 1, false, 2);
                frm.Uloz_do_table(parName, String.Format("{0}.{1:00}", data[0], data[1]));

                long outData;
                Modbus.CtiRegModbus(usbC0, out outData, AdrModul, 2, 2, 2);
                // Registers 2–3 hold the serial number written by INIC_CPU; a value that differs
                // from the text box throws, showing the number padded to 10 digits.
                if (!outData.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + outData.ToString("0000000000") + ")");
            }

            static void STATUS()
            {
                string parName = "STATUS";
                NastavKomunikaci();

                // Registers 0x61 and 0x65 are set to zero before status register 0x60 is read;
                // only its low 16 bits are stored.
                Modbus.ZapisRegModbus(usbC0, 0, 0x5A, AdrModul, 0x61, SECTION.Tovarni, 2);
                Modbus.ZapisRegModbus(usbC0, 0, 0x5A, AdrModul, 0x65, SECTION.Tovarni, 2);

                long data;
                Modbus.CtiRegModbus(usbC0, out data, AdrModul, 0x60, 1, 2);
                frm.Uloz_do_table(parName, ((ushort)data).ToString());
            }

            static void IKL_VCC()
            {
                string parName = "IKL_VCC_MIN";
                double namereno;

                NastavKomunikaci();
                // The meter range and binary output are changed after NastavKomunikaci has set its
                // own, and test mode and sleep mode are switched on before the multiplexers route
                // the current path.
                BINNastav(0x80);
                
                MNastav(MERVST._5);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 2);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.SleepMod, true, 2);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._0, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);

                wait.ms(1000);
                CekejNaIntervalPrumerMin(parName, out namereno, 3, 100, 4000, 300);
                Vyp_nap();

                // One reading fills both the MIN and the MAX rows, so both limits are checked
                // against the same value.
                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                frm.Uloz_do_table("IKL_VCC_MAX", namereno.ToString(), 3);
            }

            static void U_J13_OFF_ON()
            {
                string parName = "U_J13_ON_MIN";
                double namereno;

                NastavKomunikaci();

                MUXNastav(MUX0._6, MUX1._5, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                // Test mode must be on before the LED coil is switched; the ON reading is taken
                // first, then the LED is switched off for the OFF reading.
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypTestMod, true, 2);
                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypLED, true, 2);
                wait.ms(300);
                CekejNaIntervalPrumerMin(parName, out namereno, 3, 100, 4000, 300);
                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                frm.Uloz_do_table("U_J13_ON_MAX", namereno.ToString(), 3);

                parName = "U_J13_OFF_MIN";
                frm.Blikej_gridem(parName);

                Modbus.FSCoilModbus(usbC0, AdrModul, CA.ZapVypLED, false, 2);
                wait.ms(300);
                CekejNaIntervalPrumerMin(parName, out namereno, 3, 100, 4000, 300);

                Vyp_nap();
                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                frm.Uloz_do_table("U_J13_OFF_MAX", namereno.ToString(), 3);
            }

            static void U_J12_ON_OFF()
            {
                string parName = "U_J12_ON_MIN";
                double namereno;

                NastavKomunikaci();

                MUXNastav(MUX0._7, MUX1._7, MUX2._3, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                wait.ms(300);
                CekejNaIntervalPrumerMin(parName, out namereno, 3, 100, 4000, 300);
                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                frm.Uloz_do_table("U_J12_ON_MAX", namereno.ToString(), 3);

                parName = "U_J12_OFF_MIN";
                frm.Blikej_gridem(parName);

                // Binary output 0x10 gives the OFF state for the second reading. This routine does
                // not call Vyp_nap, so the supply stays on when it returns.
                BINNastav(0x10);

                wait.ms(300);
                CekejNaIntervalPrumerMin(parName, out namereno, 3, 100, 4000, 300);

                frm.Uloz_do_table(parName, namereno.ToString(), 3);
                frm.Uloz_do_table("U_J12_OFF_MAX", namereno.ToString(), 3);
            }
        }
    }
}
