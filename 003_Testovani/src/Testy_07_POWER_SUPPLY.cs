/*
 * Test steps for two board types on a shared tester. Each step sets the MUX/DMUX routing, the
 * binary outputs, a measuring mode and source levels, waits for them to settle, then reads one or
 * more values and stores them in the result table by parameter name. Many steps copy a single
 * reading into both the _MIN and _MAX rows, and some throw when Testy.Stav reports a failed row,
 * which stops the run. LTE_CAT1.Parametry runs its steps from the grid rows and closes the tester
 * when it finishes, including when a step throws. One call can fill a whole group of rows, so
 * later rows of that group are already measured and get skipped.
 */
using System;
using System.Data;
using System.IO.Ports;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class PSM_d_omezovace
        {            
            /// <summary>
            /// Takes one oscilloscope reading with binary pattern 0x0070 and source 0 at 12,
            /// multiplies it by 16 and writes the result to both the MIN and MAX rows, so one value
            /// is checked against both limits.
            /// </summary>
            private static void UZ1_TP9_11_TP6Z_TP7Z_MIN()
            {
                string name = "UZ1_TP9_11_TP6Z_TP7Z_MIN";

                BINNastav(0x0070);
                MUXNastav(MUX0._8, MUX1._8, MUX2._6, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_DC_osciloskop, 0);
                ZNastav(12, 0);
                // The 200 ms pause lets the newly applied routing, mode and source settle before
                // MCti reads.
                wait.ms(200);

              

                double Vyst;
                MCti(out Vyst);
                // Worked: a raw reading of 0.75 is stored as 12. KALIBZ_16V8 applies the same
                // factor 16 to its coefficient.
                Vyst *= 16;
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("UZ1_TP9_11_TP6Z_TP7Z_MAX", Vyst.ToString(), 3);

                
                
                // OdpojSignal runs before the Testy.Stav check, so the outputs are already idle if
                // the method then throws to stop the measurement.
                OdpojSignal();
                if (!Testy.Stav(name) || !Testy.Stav("UZ1_TP9_11_TP6Z_TP7Z_MAX")) throw new Exception("Nelze pokračovat v měření");
            }

            /// <summary>
            /// Calibrates source 0 at 7.8 on the oscilloscope input with the binary outputs
            /// cleared, calling tester.KalibZ0q(1.05, 7.8, 0.012). The returned coefficient and
            /// tester.Z0qKalib are both multiplied by 16 only after KalibZ0q returns, so the stored
            /// value and the tester field carry the same factor.
            /// </summary>
            private static void KALIBZ_16V8()
            {
                string name = "KALIBZ_16V8";
                
                BINNastav(0x0000);
                MUXNastav(MUX0._8, MUX1._8, MUX2._6, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_DC_osciloskop, 0);
                ZNastav(7.8, 0);
                wait.ms(400);
                double Koef = tester.KalibZ0q(1.05, 7.8, 0.012);
                tester.Z0qKalib *= 16;
                Koef *= 16;
                frm.Uloz_do_table(name, Koef.ToString(), 3);
                OdpojSignal();
            }


            /// <summary>
            /// Takes two readings on one setup with binary pattern 0x0060. MCtiZ0Nastav, called
            /// with the arguments shown, gives the ON rows, and a plain MCti right after it gives
            /// the OFF rows. Nothing is switched between the two readings, so the OFF value
            /// reflects whatever state MCtiZ0Nastav leaves. Each reading is multiplied by 16 and
            /// copied into its MIN and MAX rows.
            /// </summary>
            private static void UD1_TP9_11_TP7Z_ON_MIN()
            {
                string name = "UD1_TP9_11_TP7Z_ON_MIN";

                BINNastav(0x0060);
                MUXNastav(MUX0._8, MUX1._8, MUX2._6, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_DC_osciloskop, 0);
                // Routing and measuring mode are in place, with a 100 ms pause, before source 0 is
                // raised to 7.8.
                wait.ms(100);
                ZNastav(7.8, 0);
                wait.ms(200);



                double Vyst;
                MCtiZ0Nastav(name, out Vyst, 7.8, 10, 0.25, 3, 200);
                Vyst *= 16;
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("UD1_TP9_11_TP7Z_ON_MAX", Vyst.ToString(), 3);

                // This second reading has no setup of its own. It depends on the state left by the
                // MCtiZ0Nastav call above.
                MCti(out Vyst);
                Vyst *= 16;
                frm.Uloz_do_table("UD1_TP9_11_TP7Z_OFF_MIN", Vyst.ToString(), 3);
                frm.Uloz_do_table("UD1_TP9_11_TP7Z_OFF_MAX", Vyst.ToString(), 3);
                // Source 0 goes back to 0 before OdpojSignal resets the rest.
                ZNastav(0, 0);


                OdpojSignal();
            }


            /// <summary>
            /// Runs the same sequence as UD1_TP9_11_TP7Z_ON_MIN. Only the binary pattern (0x0050)
            /// and the row names it fills are different.
            /// </summary>
            private static void UD2_TP9_11_TP6Z_ON_MIN()
            {
                string name = "UD2_TP9_11_TP6Z_ON_MIN";

                BINNastav(0x0050);
                MUXNastav(MUX0._8, MUX1._8, MUX2._6, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_DC_osciloskop, 0);
                wait.ms(100);
                ZNastav(7.8, 0);
                wait.ms(200);


                double Vyst;
                MCtiZ0Nastav(name, out Vyst, 7.8, 10, 0.25, 3, 200);
                Vyst *= 16;
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("UD2_TP9_11_TP6Z_ON_MAX", Vyst.ToString(), 3);

                MCti(out Vyst);
                Vyst *= 16;
                frm.Uloz_do_table("UD2_TP9_11_TP6Z_OFF_MIN", Vyst.ToString(), 3);
                frm.Uloz_do_table("UD2_TP9_11_TP6Z_OFF_MAX", Vyst.ToString(), 3);
                ZNastav(0, 0);



                OdpojSignal();
            }


            /// <summary>
            /// Calibrates on the multimeter with binary pattern 0x0180 and source 0 at 1, calling
            /// tester.KalibZ0q(10, 1, 0.2). Unlike KALIBZ_16V8, it rescales neither the coefficient
            /// nor tester.Z0qKalib.
            /// </summary>
            private static void KALIBZ_10V()
            {
                string name = "KALIBZ_10V";

                BINNastav(0x0180);
                MUXNastav(MUX0._8, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 7, 0, 0, 0, 2, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                ZNastav(1, 0);
                wait.ms(400);
                double Koef = tester.KalibZ0q(10, 1, 0.2);
                frm.Uloz_do_table(name, Koef.ToString(), 3);
                OdpojSignal();
            }


            /// <summary>
            /// Takes three readings under one binary pattern (0x0180) with source 0 at 1. The first
            /// uses the zatez_160mA mode with every MUX on _8 and DMUX cleared. The other two are
            /// oscilloscope voltages on different routes. Only the first reading has a 400 ms
            /// settle, and the later two are read straight after rerouting. name is reused for each
            /// pair of rows.
            /// </summary>
            private static void IVST_TP8Z_MIN()
            {
                string name = "IVST_TP8Z_MIN";

                BINNastav(0x0180);
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._8, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.zatez_160mA, 0);
                ZNastav(1, 0);
                wait.ms(400);
                double Vyst;
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("IVST_TP8Z_MAX", Vyst.ToString(), 3);

                name = "U_TP1_4_TP8Z_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._6, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 6, 0, 0, 0, 4, 0);
                MNastav(MERVST.U_DC_osciloskop, 0);
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("U_TP1_4_TP8Z_MAX", Vyst.ToString(), 3);
              
                // MNastav is not called again here, so this reading keeps the oscilloscope mode
                // set for the previous row.
                name = "U_TP4_9_TP8Z_MIN";
                MUXNastav(MUX0._3, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._6, MUX7._8);
                DMUXNastav(3, 0, 0, 0, 0, 0, 4, 0);
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("U_TP4_9_TP8Z_MAX", Vyst.ToString(), 3);
                OdpojSignal();
            }


            /// <summary>
            /// Calibrates source 1 at 3.8 on the multimeter via tester.KalibZ1q(5.2, 3.8, 0.2),
            /// then negates tester.Z1qKalib. The table gets the coefficient as returned, before
            /// that negation, so the stored value and tester.Z1qKalib have opposite signs. Routing
            /// is set here before the binary outputs are cleared.
            /// </summary>
            private static void KALIBZ_5V2()
            {
                string name = "KALIBZ_5V2";

                MUXNastav(MUX0._8, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 5, 0, 0, 0, 2, 0);
                BINNastav(0x0000);
                MNastav(MERVST.U_DC_multimetr, 0);
                ZNastav(0, 3.8);
                wait.ms(400);
                double Koef = tester.KalibZ1q(5.2, 3.8, 0.2);
                tester.Z1qKalib *= (-1);
                frm.Uloz_do_table(name, Koef.ToString(), 3);
                OdpojSignal();
            }

          
            /// <summary>
            /// Applies source 1 at 3.8, the same level KALIBZ_5V2 uses, before any routing. It then
            /// sets binary pattern 0x0200 and reads the multimeter once into both the MIN and MAX
            /// rows.
            /// </summary>
            private static void U_TP12_11_MIN()
            {
                string name = "U_TP12_11_MIN";
                ZNastav(0, 3.8);
                MUXNastav(MUX0._8, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 1, 0, 0, 0, 3, 0);
                BINNastav(0x0200);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(200);
                double Vyst;
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 3);
                frm.Uloz_do_table("U_TP12_11_MAX", Vyst.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates source 1 at 12 through KalibZ1(12, 0.2) after a 1 s settle. Four
            /// measurements follow on that supply: a current reading with two binary pins set and a
            /// 2 s wait, then three multimeter voltages, each taken after rerouting and a 100 ms
            /// wait. These four results are stored with 2 as the third argument, while the
            /// calibration is stored with 3.
            /// </summary>
            private static void PS_M_A_KALIBZ1P_12V()
            {
                string name = "PS_M_A_KALIBZ1P_12V";
          
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._4, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0x0000);
                ZNastav(0, 12);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(1000);
                double Koef = KalibZ1(12, 0.2);
                // Applies 12 on source 1 again after KalibZ1 returns, so the following readings
                // run at that level whatever the calibration left set.
                ZNastav(0, 12);
                frm.Uloz_do_table(name, Koef.ToString(), 3);

                name = "PS_M_A_Iklid_MIN";
                // Both pins are set one at a time without clearing the rest of the pattern, and
                // they stay set through every later reading until OdpojSignal.
                BINNastav(BINPIN.U_Q22pinB6, true);
                BINNastav(BINPIN.U_Q24pinB9, true);
                MNastav(MERVST.I_DC_multimetr, 0);
                wait.ms(2000);

                double Vyst;
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 2);
                frm.Uloz_do_table("PS_M_A_Iklid_MAX", Vyst.ToString(), 2);

                name = "PS_M_A_U_TP7_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._4);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 3);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(100);
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 2);
                frm.Uloz_do_table("PS_M_A_U_TP7_MAX", Vyst.ToString(), 2);

                name = "PS_M_A_U_LED_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._4, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 0, 3, 6, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(100);
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 2);
                frm.Uloz_do_table("PS_M_A_U_LED_MAX", Vyst.ToString(), 2);

                name = "PS_M_A_U_OUT_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._4, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 2, 0, 6, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(100);
                MCti(out Vyst);
                frm.Uloz_do_table(name, Vyst.ToString(), 2);
                frm.Uloz_do_table("PS_M_A_U_OUT_MAX", Vyst.ToString(), 2);

                OdpojSignal();
            }
        }

        public static partial class LTE_CAT1
        {
            /// <summary>
            /// Runs the selected test rows in the order Select returns them. It first opens the
            /// tester and the USB device, then dispatches each unmeasured parameter name to the
            /// step that produces it. An exception from a step leaves the loop, and the finally
            /// block still closes the tester.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataTable = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are run.
                    // Otherwise the empty filter makes Select return every row.
                    DataRow[] dataTableRow = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return sits inside the try, so Tester_Close still runs even though
                    // Tester_Open was never reached.
                    if (dataTableRow == null || dataTableRow.Length.Equals(0)) return;

                    Testy.Tester_Open("PPZ338", 10);

                    // The baud rate depends on the assembly: 115200 when frm.id_sestava is 2083,
                    // 38400 for every other value.
                    usbC1.Open_Desc("PPZ148C1", (UInt32)(frm.id_sestava.Equals(2083) ? 115200 : 38400));

                    foreach (DataRow row in dataTableRow)
                    {
                        string name = row["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or Namereno already returns a
                        // value. This is how the grouped cases below run once: the first row of a
                        // group fills all the others, and those are then skipped. For example,
                        // reaching IKL_OFF_MIN after KALIBZ0P_6V5 has run finds it already
                        // measured.
                        if (String.IsNullOrEmpty(name) || !String.IsNullOrEmpty(Namereno(name)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(name);
                        // Several names map to one step because that step writes all of those
                        // rows. A name that matches no case is highlighted by Blikej_gridem and
                        // then left unmeasured.
                        switch (name)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                CheckVerDps();
                                break;
                            case "KALIBZ0P_6V5":
                            case "IKL_OFF_MIN":
                            case "IKL_OFF_MAX":
                            case "U_TP39_6V5_MIN":
                            case "U_TP39_6V5_MAX":
                            case "EEPROM_WR":
                            case "EEPROM_WR_MOD_U":
                            case "IKL_INA_SLEEP_MAX":
                            case "INA_RD_U_MIN":
                            case "INA_RD_U_MAX":
                            case "INA_RD_I_MIN":
                            case "INA_RD_I_MAX":
                            case "U_Q2_ON_MIN":
                            case "U_Q2_ON_MAX":
                            case "U_Q2_OFF_MIN":
                            case "U_Q2_OFF_MAX":
                                KALIBZ0P_6V5();                          
                                break;
                            case "IKL_INA_SLEEP_MIN":
                                IKL_INA_SLEEP_MIN();
                                break;
                            case "KALIBZ0P_6V5_II":
                            case "U_TP24_MIN":
                            case "U_TP24_MAX":
                            case "U_TP28_MIN":
                            case "U_TP28_MAX":
                            case "U_TP47_MIN":
                            case "U_TP47_MAX":
                            case "U_SIM_MIN":
                            case "U_SIM_MAX":
                            case "U_TP29_MIN":
                            case "U_TP29_MAX":
                            case "ELS61_WR_PARAM":
                            case "ELS61_RD_IMEI":
                            case "ELS61_RD_FW":
                            case "U_TP14_ON_MIN":
                            case "U_TP14_ON_MAX":
                            case "U_TP14_OFF_MIN":
                            case "U_TP14_OFF_MAX":
                            case "I_MODEM_OFF_MIN":
                            case "I_MODEM_OFF_MAX":
                                KALIBZ0P_6V5_II();                     
                                break;
                            case "KALIBZ0P_3V3":
                            case "TIME_ON_PULZ_MIN":
                            case "TIME_ON_PULZ_MAX":
                            case "ELS61_RD_PARAM":
                            case "U_MODEM_6V5_MIN":
                            case "U_MODEM_6V5_MAX":
                            case "I_VST_zatez_6V5_MIN":
                            case "I_VST_zatez_6V5_MAX":
                            case "Ucinost_6V5_MIN":
                            case "Ucinost_6V5_MAX":
                            case "U_MODEM_3V3_MIN":
                            case "U_MODEM_3V3_MAX":
                            case "I_VST_zatez_3V3_MIN":
                            case "I_VST_zatez_3V3_MAX":
                            case "Ucinost_3V3_MIN":
                            case "Ucinost_3V3_MAX":
                            case "U_Q8_MIN":
                            case "U_Q8_MAX":
                            case "U_Q1+Q4_MIN":
                            case "U_Q1+Q4_MAX":
                                KALIBZ0P_3V3();                               
                                break;
                            case "KALIBZ0P_5V":
                            case "U_TP44_normal_MIN":
                            case "U_TP44_normal_MAX":
                            case "I_VST_ACTIVE_MIN":
                            case "I_VST_ACTIVE_MAX":
                            case "U_TP21_ACTIVE_1_MIN":
                            case "U_TP21_ACTIVE_1_MAX":
                            case "U_TP44_ACTIVE_MIN":
                            case "U_TP44_ACTIVE_MAX":
                                KALIBZ0P_5V();
                                break;
                            case "KALIBZ0P_5V_II":
                            case "U_TP42_normal_MIN":
                            case "U_TP42_normal_MAX":
                            case "I_VST_ACTIVE_2_MIN":
                            case "I_VST_ACTIVE_2_MAX":
                            case "U_TP21_ACTIVE_2_MIN":
                            case "U_TP21_ACTIVE_2_MAX":
                            case "U_TP42_ACTIVE_MIN":
                            case "U_TP42_ACTIVE_MAX":
                                KALIBZ0P_5V_II();
                                break;
                            case "R9_MIN":
                            case "R9_MAX":
                                R9_MIN();
                                break;
                            case "EEPROM_RD":
                                EEPROM_RD();
                                break;
                            case "EEPROM_RD_MOD_U":
                                EEPROM_RD_MOD_U();
                                break;
                            case "EEPROM_WR_MOD_A":
                                EEPROM_WR_MOD_A();
                                break;
                            case "EEPROM_RD_MOD_A":
                                EEPROM_RD_MOD_A();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and on any exception thrown
                    // by a step.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Turns the outputs off in two phases. The first zeroes both sources, sets BIN5 and
            /// RESET, applies a fixed MUX/DMUX route and holds it for 1 s. The second clears the
            /// binary outputs and returns every MUX to _8 and every DMUX to 0. A text line is then
            /// printed to the monitor.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0x0000);
                ZNastav(0, 0);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(BINPIN.RESET, true);
                MUXNastav(MUX0._1, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._1);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 4);
                wait.ms(1000);

                // This is the idle state every step leaves behind once it calls this method.
                BINNastav(0x0000);
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._8, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
            }


            /// <summary>
            /// Builds a module-info record of type HELIOS_I_VOLBA_TP8 and writes its serialized
            /// bytes over I2C to EEPROM_ADDR_T_MODULE_INFO. The serial number comes from
            /// frm.txtVyrC.Text through Convert.ToUInt32, which throws FormatException on empty or
            /// non-numeric text and OverflowException above the uint range. The caller has to power
            /// and route the board first, as KALIBZ0P_6V5 does before calling it.
            /// </summary>
            private static void EEPROM_WR()
            {
                EEPROM.WRITE_M24C01 moduleF = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_I_VOLBA_TP8);
                byte[] buff = new byte[moduleF.moduleInfo.GetStructSize()];

                moduleF.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleF.moduleInfo.PCBver = HeliosVER_DPS();

                buff = moduleF.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);
            }

            /// <summary>
            /// Same write as EEPROM_WR, with record type HELIOS_I_ZAKLADNI_TP8_UMTS.
            /// </summary>
            private static void EEPROM_WR_MOD_U()
            {
                EEPROM.WRITE_M24C01 moduleF = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_I_ZAKLADNI_TP8_UMTS);
                byte[] buff = new byte[moduleF.moduleInfo.GetStructSize()];

                moduleF.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleF.moduleInfo.PCBver = HeliosVER_DPS();

                buff = moduleF.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);
            }

            /// <summary>
            /// Same write as EEPROM_WR, with record type HELIOS_I_ZAKLADNI_TP8_AUREL. It is reached
            /// through KALIBZ0P_6V5 and also directly from the EEPROM_WR_MOD_A case in Parametry.
            /// </summary>
            private static void EEPROM_WR_MOD_A()
            {
                EEPROM.WRITE_M24C01 moduleF = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_I_ZAKLADNI_TP8_AUREL);
                byte[] buff = new byte[moduleF.moduleInfo.GetStructSize()];

                moduleF.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleF.moduleInfo.PCBver = HeliosVER_DPS();

                buff = moduleF.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buff, 4);
            }

            /// <summary>
            /// Checks the stored record. It builds the expected AUREL record from the current
            /// serial text and PCB version, reads the same number of bytes back from
            /// EEPROM_ADDR_T_MODULE_INFO, deserializes them into a second record and writes OK when
            /// IsEqual matches and ERR otherwise.
            /// </summary>
            private static void EEPROM_RD_MOD_A()
            {
                string name = "EEPROM_RD_MOD_A";

                
                EEPROM.WRITE_M24C01 module = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_I_ZAKLADNI_TP8_AUREL);
                EEPROM.WRITE_M24C01 moduleEeprom = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_I_ZAKLADNI_TP8_AUREL);
                byte[] buff = new byte[moduleEeprom.moduleInfo.GetStructSize()];

                // Uses the same routing and 6.5/3.3 supply that KALIBZ0P_6V5 applies before its
                // EEPROM write.
                MUXNastav(MUX0._8, MUX1._8, MUX2._7, MUX3._7, MUX4._8, MUX5._8, MUX6._7, MUX7._8);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                BINNastav(0x0010);
                ZNastav(6.5, 3.3);

                module.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                module.moduleInfo.PCBver = HeliosVER_DPS();

                // The read length is GetStructSize, the same size the write used for this record
                // type.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO,ref buff, moduleEeprom.moduleInfo.GetStructSize(), 4);
                moduleEeprom.moduleInfo.Deserialize(buff);                
                frm.Uloz_do_table(name, module.IsEqual(moduleEeprom) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Runs VER_DPS and throws when its row fails. The exception leaves the loop in
            /// Parametry, so no later row is measured.
            /// </summary>
            private static void CheckVerDps()
            {                
                VER_DPS();
                if (!Testy.Stav("VER_DPS"))
                {
                    throw new Exception("Nelze pokračovat v měření");
                }
            }

            /// <summary>
            /// Runs the first block of board checks in one fixed sequence. It calibrates source 0
            /// at 6.5, waits for the off-state current to land in range, reads a voltage, writes
            /// the EEPROM record, reads voltage and current from an I2C device at address 0x80, and
            /// reads the Q2 voltages with two routings. readBytes is a 2-byte buffer reused by both
            /// I2C reads.
            /// </summary>
            private static void KALIBZ0P_6V5()
            {
                double Naměřeno = 0;
                byte[] readBytes = new byte[2];
                string testName = "KALIBZ0P_6V5";               

                MUXNastav(MUX0._4, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(6.5, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(1000);
                // The 1 s wait above comes before this calibration.
                Naměřeno = KalibZ0q(6.5, 0.2);
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 3);

                testName = "IKL_OFF_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._8, MUX3._8, MUX4._8, MUX5._8, MUX6._8, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(6.5, 0);
                BINNastav(BINPIN.U_Q22pinB6, true);
                MNastav(MERVST.zatez_160mA, 0);
                wait.ms(100);
                // CekejNaInterval fills Naměřeno using the arguments shown. The same value is then
                // stored into both IKL_OFF rows.
                CekejNaInterval(testName, out Naměřeno, 1, 100, 7000, 1000);
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 1);
                frm.Uloz_do_table("IKL_OFF_MAX", Naměřeno.ToString(), 1);
                // On this failure path the outputs are switched off here before the throw. On
                // success the sequence goes on without resetting anything.
                if (!Testy.Stav(testName) || !Testy.Stav("IKL_OFF_MAX"))
                {
                    OdpojSignal();
                    throw new Exception("Nelze pokračovat v měření");
                }

                testName = "U_TP39_6V5_MIN";
                MUXNastav(MUX0._8, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._3, MUX7._8);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(100);
                MCti(out Naměřeno);
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 2);
                frm.Uloz_do_table("U_TP39_6V5_MAX", Naměřeno.ToString(), 2);

                // Sets the routing and enables the second source at 3.3 before the EEPROM write
                // and the I2C reads that follow.
                MUXNastav(MUX0._8, MUX1._8, MUX2._7, MUX3._7, MUX4._8, MUX5._8, MUX6._7, MUX7._8);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(6.5, 3.3);
                // Only the first of these rows that exists in the table is written, in the order
                // EEPROM_WR, EEPROM_WR_MOD_U, EEPROM_WR_MOD_A. At most one EEPROM write happens
                // per run.
                if (IsExist("EEPROM_WR"))
                {
                    testName = "EEPROM_WR";
                    EEPROM_WR();
                }
                else if (IsExist("EEPROM_WR_MOD_U"))
                {
                    testName = "EEPROM_WR_MOD_U";
                    EEPROM_WR_MOD_U();
                }
                else if (IsExist("EEPROM_WR_MOD_A"))
                {
                    testName = "EEPROM_WR_MOD_A";
                    EEPROM_WR_MOD_A();
                }

                // testName keeps the name of whichever EEPROM write branch ran. If none of the
                // three rows exists, no "OK" is written.
                if (testName != "U_TP39_6V5_MIN") frm.Uloz_do_table(testName, "OK", 2);

                testName = "INA_RD_U_MIN";
                // Writes two bytes to register 0xff of the device at 0x80, then waits 1 s before
                // reading register 0x02.
                ZapisI2C(0x80, 0xff, new byte[2] { 0x41, 0x20 }, 4);
                wait.s(1);
                CteniI2C(0x80, 0x02, ref readBytes, readBytes.Length, 4);
                // The two bytes become a UInt16 through Myarray.MyArray.BuffToUInt16Otoc and are
                // scaled by 1.25 and then by 0.001. Worked: a raw value of 5200 gives 6.5.
                Naměřeno = Myarray.MyArray.BuffToUInt16Otoc(readBytes, 0);
                Naměřeno *= 1.25;
                Naměřeno *= 0.001;
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 2);
                frm.Uloz_do_table("INA_RD_U_MAX", Naměřeno.ToString(), 2);

                testName = "INA_RD_I_MIN";
                // BIN5 stays set from here through both U_Q2 readings and is cleared only by
                // OdpojSignal.
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);
                CteniI2C(0x80, 0x01, ref readBytes, readBytes.Length, 4);
                // Worked: a raw value of 2720 gives 6800 µV, which is 0.0068 V, and divided by
                // 0.068 Ω that is 0.1 A.
                Naměřeno = Myarray.MyArray.BuffToUInt16Otoc(readBytes, 0);
                Naměřeno *= 2.5;//uV
                Naměřeno *= 0.000001;//uV
                Naměřeno /= 0.068;//Ohm
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 2);
                frm.Uloz_do_table("INA_RD_I_MAX", Naměřeno.ToString(), 2);

                testName = "U_Q2_ON_MIN";
                MUXNastav(MUX0._3, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._8, MUX7._8);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 0);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(100);
                MCti(out Naměřeno);
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 2);
                frm.Uloz_do_table("U_Q2_ON_MAX", Naměřeno.ToString(), 2);

                testName = "U_Q2_OFF_MIN";
                // Differs from the ON routing only on MUX7/DMUX7. The wait is 1000 ms instead of
                // 100 ms.
                MUXNastav(MUX0._3, MUX1._8, MUX2._4, MUX3._8, MUX4._8, MUX5._8, MUX6._8, MUX7._1);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 3);
                MNastav(MERVST.U_DC_multimetr, 0);
                wait.ms(1000);
                MCti(out Naměřeno);
                frm.Uloz_do_table(testName, Naměřeno.ToString(), 2);
                frm.Uloz_do_table("U_Q2_OFF_MAX", Naměřeno.ToString(), 2);


                // This is the only reset on the success path. Every earlier step in the method
                // runs on the powered board.
                OdpojSignal();
            }
        }
    }
}
