/*
 * Runs a sequence of board measurements on the tester, driven by the rows of the grid bound to
 * frm. Parametry opens the tester, walks the selected rows in grid order and sends each PARAMETR
 * name to one test method. Many names share a method, because each method measures a whole group
 * and writes every MIN and MAX of that group with frm.Uloz_do_table. Each test method sets the
 * MUXNastav, DMUXNastav, BINNastav, MNastav and ZNastav routing, waits, reads with MCti or a
 * calibration helper, stores the results and ends with OdpojSignal. A method that runs to its end
 * therefore leaves the routing reset for the next one, and Tester_Close runs in a finally block
 * however the loop ends.
 */
using System;
using System.Data;
using Tester;
using Ciselniky;
using System.Linq;

namespace Testovani
{
    /// <summary>
    /// Postup testu analogových modulů desek plošných spojů
    /// </summary>
    static partial class Testy
    {
        /// <summary>
        /// PSM_DZ
        /// </summary>
        public static partial class PSM_DZ
        {
            /// <summary>
            /// Runs every selected parameter row in grid order, so row order and not switch order
            /// decides the order of the tests. One tester session, opened once before the loop,
            /// serves all rows. An exception from any test method stops the remaining rows and goes
            /// to the caller after the finally block.
            /// </summary>
            public static void Parametry()
            {
                // The cast happens before the try block, so if DataSource is not a DataTable the
                // method fails before Tester_Open and does not reach Tester_Close.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible only rows marked TESTUJ = 1 are taken;
                    // otherwise the empty filter returns every row of the table.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to test the method returns before opening the tester, and this
                    // exit still passes through the finally block.
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ324", 10);
                    for (int xi = 0; xi < rows.Length; xi++)
                    {
                        DataRow dr = rows[xi];
                        string xparam = dr["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, and so is any row for which
                        // Namereno returns a non-empty string. Because one method fills a whole
                        // group, the later rows of that group are skipped only when Namereno
                        // reports the values the first row already stored.
                        if (string.IsNullOrEmpty(xparam) || !string.IsNullOrEmpty(Namereno(xparam))) continue;
                        frm.Blikej_gridem(xparam);
                        // Inside the loop, continue ends this row and moves to the next row, so
                        // each case hands control back to the for loop rather than falling out of
                        // the switch.
                        switch (xparam)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                // All three identification names lead to the same call, so a grid
                                // holding all of them calls Tester_identif for each one that
                                // Namereno does not skip.
                                Tester_identif(); continue;
                            case "VER_DPS":                                  
                                VER_DPS(); continue;
                            case "KALIBZ1P_10V":
                                KALIBZ1P_10V(); continue;
                            case "U_Z1_P_MIN":
                            case "U_Z1_P_MAX":
                                // MIN and MAX share a method because it stores one reading under
                                // both names.
                                U_Z1_P_MIN(); continue;
                            case "U_Z1_N_MIN":
                            case "U_Z1_N_MAX":
                                U_Z1_N_MIN(); continue;
                                                                                  
                            case "KALIBZ1P_7V":
                                KALIBZ1P_7V(); continue;
                                /* ZAVITE U TESTU TP1 A TP6 */
                            case "I_TP1_TP6Z_MIN":
                            case "I_TP1_TP6Z_MAX":
                            case "U_TP1_2_TP6Z_MIN":
                            case "U_TP1_2_TP6Z_MAX":
                                // Two current names and two voltage names form one group, and
                                // I_TP1_TP6Z_MIN takes both readings with the same routing.
                                I_TP1_TP6Z_MIN();  continue;

                            case "KALIBZ1P_10V_2":
                                KALIBZ1P_10V_2(); continue;
                                /* ZAVITE U TESTU TP7 A TP10 */
                            case "I_TP7_TP10Z_MIN":
                            case "I_TP7_TP10Z_MAX":
                            case "U_TP7_10_TP10Z_MIN":
                            case "U_TP7_10_TP10Z_MAX":
                                I_TP7_TP10Z_MIN(); continue;
                             case "U_TP13_39_0_MIN":
                             case "U_TP13_39_0_MAX":
                             case "U_TP16_39_0_MIN":
                             case "U_TP16_39_0_MAX":
                             case "U_TP19_39_0_MIN":
                             case "U_TP19_39_0_MAX":
                             case "U_TP25_39_0_MIN":
                             case "U_TP25_39_0_MAX":
                             case "U_TP32_39_0_MIN":
                             case "U_TP32_39_0_MAX":
                             case "U_TP37_39_0_MIN":
                             case "U_TP37_39_0_MAX":
                             case "U_TP40_39_0_MIN":
                             case "U_TP40_39_0_MAX":
                             case "I_TP7_0_MIN":
                             case "I_TP7_0_MAX":
                                // The largest group: seven voltage readings and the TP7 current
                                // come from one call. That call can throw when the stored current
                                // fails Stav, which stops the whole row loop.
                                U_TP13_39_0_MIN(); continue;

                            case "KALIBZ0_10V":
                            case "KALIBZ1P_6V":
                                // Both calibrations run in one call because KALIBZ0_10V also
                                // performs the 6 V calibration under the same ZNastav setting.
                                KALIBZ0_10V(); continue;
                                                                   
                            case "U_TP19_39_TP20Z_ON_MIN":
                            case "U_TP19_39_TP20Z_ON_MAX":
                            case "U_TP19_39_TP20Z_OFF_MIN":
                            case "U_TP19_39_TP20Z_OFF_MAX":
                                U_TP19_39_TP20Z_ON_MIN(); continue;

                            case "U_TP19_39_TP21Z_ON_MIN":
                            case "U_TP19_39_TP21Z_ON_MAX": 
                            case "U_TP19_39_TP21Z_OFF_MIN":
                            case "U_TP19_39_TP21Z_OFF_MAX":
                                U_TP19_39_TP21Z_ON_MIN(); continue;

                            case "KALIBZ1P_3V":
                                KALIBZ1P_3V(); continue;

                            case "U_TP37_39_TP34Z_OFF":
                            case "U_TP26_39_TP34Z_H_MIN":
                            case "U_TP26_39_TP34Z_H_MAX":
                            case "U_TP37_39_TP34Z_H_MIN":
                            case "U_TP37_39_TP34Z_H_MAX":
                            case "U_TP26_39_TP34Z_L":
                            case "U_TP37_39_TP34Z_L":
                            case "U_TP33_39_TP27Z_H_MIN":
                            case "U_TP33_39_TP27Z_H_MAX":
                            case "U_TP37_39_TP27Z_H_MIN":
                            case "U_TP37_39_TP27Z_H_MAX":
                            case "U_TP33_39_TP27Z_L":
                            case "U_TP37_39_TP27Z_L":
                                U_TP37_39_TP34Z_OFF(); continue;
                        
                            case "U_TP23_39_0_MIN":
                            case "U_TP23_39_0_MAX":
                            case "U_TP30_39_0_MIN":
                            case "U_TP30_39_0_MAX":
                            case "U_TP22_39_0_MIN":
                            case "U_TP22_39_0_MAX":
                            case "U_TP29_39_0_MIN":
                            case "U_TP29_39_0_MAX":
                            case "U_TP24_39_0_MIN":
                            case "U_TP24_39_0_MAX":
                            case "U_TP31_39_0_MIN":
                            case "U_TP31_39_0_MAX":
                            case "U_TP26_39_0_MIN":
                            case "U_TP26_39_0_MAX":
                            case "U_TP33_39_0_MIN":
                            case "U_TP33_39_0_MAX":
                            case "U_TP27_39_0_MIN":
                            case "U_TP27_39_0_MAX":
                            case "U_TP34_39_0_MIN":
                            case "U_TP34_39_0_MAX":
                            case "U_TP28_39_0_MIN":
                            case "U_TP28_39_0_MAX":
                            case "U_TP35_39_0_MIN":
                            case "U_TP35_39_0_MAX":
                                   U_TP23_39_0_MIN(); continue;
                                /* ZAVITE U TESTU TP29 */
                            case "U_TP19_39_TP29Z_L_MIN":
                            case "U_TP19_39_TP29Z_L_MAX":
                            case "U_TP19_25_TP29Z_L_MIN":
                            case "U_TP19_25_TP29Z_L_MAX":
                            case "U_TP23_39_TP29Z_L_MIN":
                            case "U_TP23_39_TP29Z_L_MAX":
                            case "U_TP22_39_TP29Z_L_MIN":
                            case "U_TP22_39_TP29Z_L_MAX":
                            case "U_TP24_39_TP29Z_L_MIN":
                            case "U_TP24_39_TP29Z_L_MAX":
                            case "U_TP27_39_TP29Z_L_MIN":
                            case "U_TP27_39_TP29Z_L_MAX":
                            case "U_TP37_39_TP29Z_L_MIN":
                            case "U_TP37_39_TP29Z_L_MAX":
                            case "I_TP7_TP29Z_L_MIN":
                            case "I_TP7_TP29Z_L_MAX":
                                U_TP19_39_TP29Z_L_MIN(); continue;
                                /* ZAVITE U TESTU TP22 */
                            case "U_TP19_39_TP22Z_L_MIN":
                            case "U_TP19_39_TP22Z_L_MAX":
                            case "U_TP19_25_TP22Z_L_MIN":
                            case "U_TP19_25_TP22Z_L_MAX":
                            case "U_TP32_39_TP22Z_L_MIN":
                            case "U_TP32_39_TP22Z_L_MAX":
                            case "U_TP30_39_TP22Z_L_MIN":
                            case "U_TP30_39_TP22Z_L_MAX":
                            case "U_TP29_39_TP22Z_L_MIN":
                            case "U_TP29_39_TP22Z_L_MAX":
                            case "U_TP31_39_TP22Z_L_MIN":
                            case "U_TP31_39_TP22Z_L_MAX":
                            case "U_TP34_39_TP22Z_L_MIN":
                            case "U_TP34_39_TP22Z_L_MAX":
                            case "U_TP37_39_TP22Z_L_MIN":
                            case "U_TP37_39_TP22Z_L_MAX":
                            case "I_TP7_TP22Z_L_MIN":
                            case "I_TP7_TP22Z_L_MAX":
                                U_TP19_39_TP22Z_L_MIN(); continue;
                                /* ZAVITE U TESTU TP28 */
                            case "U_TP27_39_TP28L_MIN":
                            case "U_TP27_39_TP28L_MAX":
                            case "U_TP37_39_TP28L":
                            case "U_TP34_39_TP35L_MIN":
                            case "U_TP34_39_TP35L_MAX":
                            case "U_TP37_39_TP35L":
                                U_TP27_39_TP28L_MIN(); continue;
                                
                            case "KALIBZ1P_13V":
                                KALIBZ1P_13V(); continue;

                            case "U_Z22_Z23_MIN":
                            case "U_Z22_Z23_MAX":
                                U_Z22_Z23_MIN(); continue;

                            // Names with no case are passed over without storing anything, so a
                            // misspelt parameter in the grid simply stays empty.
                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit from the try block, including exceptions thrown by a test
                    // method.
                    Tester_Close();
                }
            }


            #region Pomocné procedury

            /// <summary>
            /// Common ending of every test method in this class. ZNastav(0, 0) comes first and gets
            /// 300 ms before BINNastav(OFF), and only then are all MUX inputs set to F07 and all
            /// DMUX channels to 0. The final 200 ms wait delays the next test's routing.
            /// </summary>
            private static void OdpojSignal()
            {
                ZNastav(0, 0);
                wait.ms(300);
                BINNastav((ushort)BINPIN.OFF);                           // Vypni napajeci desky
                // All eight MUX inputs go to F07, the same value that tests use for inputs they
                // leave unused.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F07, MUX7.F07);   // PRED zmenou generuj 0V / vystup DAC
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            #endregion

            #region Testy

            /// <summary>
            /// Calibration at 10 V: MUX3 is set to F03 and DMUX3 to 2, with DMUX6 at 6, BIN off and
            /// measurement MP01. KALIBZ1P_7V, KALIBZ1P_10V_2 and KALIBZ1P_3V repeat this routing
            /// and change only the voltage and the stored name.
            /// </summary>
            private static void KALIBZ1P_10V()                     /// (Kalibrace) U_OUT = U_Z1_ON (10 V)
            {
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.OFF);                              //binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                MNastav(MERVST.MP01, 0);                              // MP01
                ZNastav(0, 10);
                wait.ms(200);

                // The first argument of KalibZ1 matches the second argument given to ZNastav
                // above, here 10, and the same pairing holds for 7, 6 and 3 elsewhere in the
                // class.
                double val = KalibZ1(10, 0.2);
                frm.Uloz_do_table("KALIBZ1P_10V", val.ToString(), 3);
                OdpojSignal();
            }


            /// <summary>
            /// Measures under ZNastav(0, 10) with BIN bits B4 and B7 set and measurement MP00, and
            /// stores the scaled reading as both U_Z1_P_MIN and U_Z1_P_MAX.
            /// </summary>
            private static void U_Z1_P_MIN()                      ///    Parametr "U_Z1_MIN"
            {
                string xname = "U_Z1_P_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F05, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);            // MUX0, MUX1, MUX2, MUX3, MUX4, MUX5, MUX6, MUX7
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);                                                                  //// f0:   U_SIG_Z1         f2:   U_out_hi          f6:    GND
                BINNastav((ushort)(BINPIN.B4 | BINPIN.B7));                                                                   //binp vypnuto, binm zapnuto
                MNastav(MERVST.MP00, 0);
                ZNastav(0, 10);
                wait.ms(200);
                double val;
                MCti(out val);
                // The raw MCti reading is multiplied by 16 before storing, for example a reading
                // of 0.625 is stored as 10. Only the two U_Z1 methods apply this factor.
                val *= 16;
                frm.Uloz_do_table(xname, val.ToString(), 3);                                                      // DP3 je spravne misto
                // MAX receives the same value as MIN, so the grid's limits, not two readings,
                // decide pass or fail.
                frm.Uloz_do_table("U_Z1_P_MAX", val.ToString(), 3);
                OdpojSignal();
            }


            /// <summary>
            /// Same routing, source, measurement and ×16 scaling as U_Z1_P_MIN. Only the BIN bits
            /// and the stored names differ.
            /// </summary>
            private static void U_Z1_N_MIN()                     ///    Parametr "U_Z1_MIN"
            {
                string xname = "U_Z1_N_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F05, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);         // MUX0, MUX1, MUX2, MUX3, MUX4, MUX5, MUX6, MUX7
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);                                                               //// f0:   U_SIG_Z1         f2:   U_out_hi          f6:    GND
                // B5 and B6 replace the B4 and B7 used for the P variant, and that is the only
                // setup difference between the two methods.
                BINNastav((ushort)(BINPIN.B5 | BINPIN.B6));                                                                   //binp vypnuto, binm zapnuto
                MNastav(MERVST.MP00, 0);                                                                              // MP00
                ZNastav(0, 10);
                wait.ms(200);
                double val;
                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(xname, val.ToString(), 3);                                                      // DP3 je spravne misto
                frm.Uloz_do_table("U_Z1_N_MAX", val.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Calibration at 7 V with the shared calibration routing, run before the TP1/TP6 test
            /// that uses ZNastav(0, 7).
            /// </summary>
            private static void KALIBZ1P_7V()
            {
                string xname = "KALIBZ1P_7V";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.OFF);                              //binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                MNastav(MERVST.MP01, 0);                              // MP01
                ZNastav(0, 7);
                wait.ms(200);

                double val = KalibZ1(7, 0.2);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                OdpojSignal();
            }

            #region ZAVITE U TESTU TP1 A TP 6
            /// <summary>
            /// Takes two readings with one routing: a current reading with MP06 and then a voltage
            /// reading with MP00. Each is stored as both MIN and MAX of its parameter.
            /// </summary>
            private static void I_TP1_TP6Z_MIN()
            {
                string xname = "I_TP1_TP6Z_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F05, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                BINNastav((ushort)(BINPIN.B4 | BINPIN.B8 | BINPIN.B9));
                // Here ZNastav comes before MNastav; the 200 ms wait after both still happens
                // before the first read.
                ZNastav(0,7);
                MNastav(MERVST.MP06, 0);
                wait.ms(200);
                double val;
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("I_TP1_TP6Z_MAX", val.ToString(), 3);
                xname = "U_TP1_2_TP6Z_MIN";
                // Only the measurement selection changes between the two readings, so the routing
                // and BIN bits stay as they were for the current reading.
                MNastav(MERVST.MP00, 0);
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP1_2_TP6Z_MAX", val.ToString(), 3);
                OdpojSignal();
            }
            #endregion
            /// <summary>
            /// Repeats KALIBZ1P_10V step for step under its own name, so the grid can run a second
            /// 10 V calibration before the TP7/TP10 test.
            /// </summary>
            private static void KALIBZ1P_10V_2()                     /// (Kalibrace) U_OUT = U_Z1_ON (10 V)
            {
                string xname = "KALIBZ1P_10V_2";
   
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.OFF); //binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                MNastav(MERVST.MP01, 0);                              // MP01
                ZNastav(0, 10);
                wait.ms(200);
                
                double val = KalibZ1(10, 0.2);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                OdpojSignal();
            }
            #region ZAVITE U TESTU TP7 A TP 10
            /// <summary>
            /// Measures a current and then a voltage like I_TP1_TP6Z_MIN, but sets BIN B10 first
            /// with every MUX input at F07 and every DMUX channel at 0.
            /// </summary>
            private static void I_TP7_TP10Z_MIN()                                          // tp 7 + 0 na 10r  binm, binp  "D 10r"  binm,      
            {
                string xname = "I_TP7_TP10Z_MIN";
                // Neutral routing while B10 is applied, followed by a 500 ms wait, so B10 switches
                // before any signal path is connected.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F07, MUX7.F07);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav((ushort)BINPIN.B10);
                wait.ms(500);
                // The real routing adds MUX1 F01 with DMUX1 at 1 and DMUX2 at 3, and gets 100 ms
                // before ZNastav.
                MUXNastav(MUX0.F07, MUX1.F01, MUX2.F05, MUX3.F07, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 1, 3, 0, 0, 0, 1, 0);                                                             // tp7 + zavity
                wait.ms(100);                                                                                // tp10 .. dmux.13 + dmux.14
                // ZNastav is applied only after the routing and its wait, and MNastav MP06
                // follows.
                ZNastav(0, 10);
                MNastav(MERVST.MP06, 0);
                wait.ms(200);
                double val;
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);                                                      // DP3 je spravne misto
                frm.Uloz_do_table("I_TP7_TP10Z_MAX", val.ToString(), 3);

                xname = "U_TP7_10_TP10Z_MIN";
                // Switching to MP00 gives the voltage reading with the routing unchanged.
                MNastav(MERVST.MP00, 0);  
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);                                                      // name TP7_10_1_MIN DP3 je spravne misto
                frm.Uloz_do_table("U_TP7_10_TP10Z_MAX", val.ToString(), 3);

                OdpojSignal();
            }
            #endregion
            /// <summary>
            /// Takes a series of readings with BIN B10 and ZNastav(0, 10) held throughout. It
            /// changes only the MUX and DMUX routing between points, then switches to MP06 for the
            /// TP7 current. Each point waits 200 ms and is stored as both MIN and MAX.
            /// </summary>
            private static void U_TP13_39_0_MIN()
            {
                string xname = "U_TP13_39_0_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 4, 0, 0, 1, 0);           // F7   U_TP13_39_0 = DMUX15
                // B10 stays set for all eight readings of this method, as OdpojSignal clears BIN
                // only at the end.
                BINNastav((ushort)BINPIN.B10);                             // binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                ZNastav(0, 10);
                MNastav(MERVST.MP01, 0);                      // MP01                    

                wait.ms(200);
                double val;
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP13_39_0_MAX", val.ToString(), 3);
                xname = "U_TP16_39_0_MIN";
                // TP16 and TP19 need only a new DMUX3 value (5 and then 6), because MUX3 F03 from
                // the TP13 point stays in place.
                DMUXNastav(0, 0, 0, 5, 0, 0, 1, 0);    // F7   U_TP16_39_0 = DMUX14
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP16_39_0_MAX", val.ToString(), 3);
                xname = "U_TP19_39_0_MIN";  
                DMUXNastav(0, 0, 0, 6, 0, 0, 1, 0);         // Merím [U_TP19_39]   
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_0_MAX", val.ToString(), 3);
                xname = "U_TP25_39_0_MIN";
                // TP25 moves the path from MUX3 to MUX4, so MUX3 goes back to F07 and MUX4 becomes
                // F03, with DMUX4 at 1.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F07, MUX4.F03, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);               // F7   U_TP25_39_0
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP25_39_0_MAX", val.ToString(), 3);
                xname = "U_TP32_39_0_MIN";
                // TP32 restores the MUX3 routing and selects DMUX3 value 7.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 7, 0, 0, 1, 0);               // F7   U_TP32_39_0 = DMUX9
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP32_39_0_MAX", val.ToString(), 3);
                xname = "U_TP37_39_0_MIN";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F07, MUX4.F03, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);    // F7   U_TP37_39_0 = DMUX8
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_0_MAX", val.ToString(), 3);
                xname = "U_TP40_39_0_MIN";
                // TP40 is routed through MUX5 F03 with DMUX5 at 3.
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F07, MUX4.F07, MUX5.F03, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);    // F7   U_TP40_39_0 = DMUX10
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP40_39_0_MAX", val.ToString(), 3);
                xname = "I_TP7_0_MIN";                                 // I_TP7_0
                // The current reading keeps the TP40 routing and changes only the measurement to
                // MP06.
                MNastav(MERVST.MP06, 0);
                wait.ms(200);
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("I_TP7_0_MAX", val.ToString(), 3);
                // OdpojSignal runs before the check, so the routing is reset even when the check
                // then throws.
                OdpojSignal();
                // If Stav reports either stored TP7 current limit as failed, the exception leaves
                // Parametry's loop, and no further rows are measured in this run.
                if (!Stav("I_TP7_0_MIN") || !Stav("I_TP7_0_MAX")) throw new Exception("Nelze pokračovat v měření");
            }

            /// <summary>
            /// Runs two calibrations with one ZNastav(10, 6) setting: KalibZ0 at 10 with DMUX3 at
            /// 1, then KalibZ1 at 6 with DMUX3 at 2.
            /// </summary>
            private static void KALIBZ0_10V()
            {
                string xname = "KALIBZ0_10V";
                MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 0, 0, 1, 0, 0, 6, 0);
                BINNastav((ushort)BINPIN.OFF);                              //binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                MNastav(MERVST.MP01, 0);                              // MP01
                // The first argument, 10, pairs with KalibZ0(10, …) and the second, 6, pairs with
                // KalibZ1(6, …), matching the pairing seen in the other calibrations.
                ZNastav(10, 6);
                wait.ms(200);
                double val = KalibZ0(10, 0.2);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                xname = "KALIBZ1P_6V";
                // Only DMUX3 changes, from 1 to 2, which is the value the single KalibZ1
                // calibrations use.
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                wait.ms(200);
                val = KalibZ1(6, 0.2);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                OdpojSignal();
            }
            #region ZAVITE U TESTU TP19 A TP20
                /// <summary>
                /// Takes an ON reading at ZNastav(10, 5.9) and an OFF reading at ZNastav(10, 6.12),
                /// with BIN bits B11, B1 and B0 and DMUX1 at 2. Each value is stored as both MIN
                /// and MAX.
                /// </summary>
                private static void U_TP19_39_TP20Z_ON_MIN()
            {
                string xname = "U_TP19_39_TP20Z_ON_MIN";
                MUXNastav(MUX0.F07, MUX1.F01, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                DMUXNastav(0, 2, 0, 6, 0, 0, 1, 0);
                // B1 is what separates this method from the TP21 variant, which sets B2 instead.
                BINNastav((ushort)(BINPIN.B11 | BINPIN.B1 | BINPIN.B0));
                MNastav(MERVST.MP01, 0);                              // MP01                    
                ZNastav(10, 5.9);
                wait.ms(200);
                double val;
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP20Z_ON_MAX", val.ToString(), 3);
                xname = "U_TP19_39_TP20Z_OFF_MIN";
                // The second argument steps from 5.9 to 6.12, a rise of 0.22, so the two readings
                // lie on either side of the 6 V point calibrated in KALIBZ0_10V.
                ZNastav(10, 6.12);
                wait.ms(100);
                // The OFF value comes from CekejNaInterval with the parameter name and the stated
                // numeric arguments, not from a single MCti read. The value it returns through val
                // is stored.
                CekejNaInterval(xname, out val, 3, 100, 1000, 100);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP20Z_OFF_MAX", val.ToString(), 3);
                OdpojSignal();
            }
            #endregion
            #region ZAVITE U TESTU TP19 A TP21
            /// <summary>
            /// Same sequence as the TP20 method, ON at 5.9 and OFF at 6.12, but with DMUX1 at 3 and
            /// BIN bit B2 in place of B1.
            /// </summary>
            private static void U_TP19_39_TP21Z_ON_MIN()
            {
                string xname = "U_TP19_39_TP21Z_ON_MIN";
                MUXNastav(MUX0.F07, MUX1.F01, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                // DMUX1 at 3 selects the TP21 path where the TP20 variant uses 2; every other
                // channel value is the same.
                DMUXNastav(0, 3, 0, 6, 0, 0, 1, 0);              
                BINNastav((ushort)(BINPIN.B11 | BINPIN.B2 | BINPIN.B0));
                MNastav(MERVST.MP01, 0);                              // MP01       
                ZNastav(10, 5.9);   
                wait.ms(200);
                double val;
                MCti(out val);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP21Z_ON_MAX", val.ToString(), 3);   
                xname = "U_TP19_39_TP21Z_OFF_MIN";
                ZNastav(10, 6.12);
                wait.ms(100);
                CekejNaInterval(xname, out val, 3, 100, 1000, 100);
                frm.Uloz_do_table(xname, val.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP21Z_OFF_MAX", val.ToString(), 3);
                OdpojSignal();
            }
            #endregion
           /// <summary>
           /// Calibration at 3 V with the shared calibration routing, ZNastav(0, 3) and KalibZ1(3,
           /// 0.2).
           /// </summary>
           private static void KALIBZ1P_3V()
                {
                    string xname = "KALIBZ1P_3V";
                    MUXNastav(MUX0.F07, MUX1.F07, MUX2.F07, MUX3.F03, MUX4.F07, MUX5.F07, MUX6.F02, MUX7.F07);
                    DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                    BINNastav((ushort)BINPIN.OFF);                              //binm, binp = 0 vypnuti srv.B0: binm, B1: binp
                    MNastav(MERVST.MP01, 0);                              // MP01
                    ZNastav(0, 3);
                    wait.ms(200);
                    double val = KalibZ1(3, 0.2);
                    frm.Uloz_do_table(xname, val.ToString(), 3);
                    OdpojSignal();
                }

            #endregion

        }
    }
}
