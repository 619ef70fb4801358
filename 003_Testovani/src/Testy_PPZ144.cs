/*
 * Runs a table-driven measurement pass over the rows of the form's grid and stores one reading per
 * parameter name back into the grid. Parametry picks the rows to test, opens the tester once and
 * sends each unmeasured PARAMETR name through a switch to a group routine. The two group routines
 * here follow the same cycle for every step: route signals with MUXNastav and DMUXNastav, set
 * supply and pin outputs with ZNastav and BINNastav, pick the measured quantity with MNastav,
 * wait, read with MCti and save with frm.Uloz_do_table. Pin outputs switched on in a routine stay
 * on between its steps until OdpojSignal resets the routing at its end. The tester stays open for
 * the whole loop and is closed in the finally block.
 */
using System;
using System.IO.Ports;
using System.Data;
using Tester;
using static Testovani.Testy;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_PRO_d_oddelovace
        {
            //-----------------------------------------------------------------------------
            public static void Parametry()
            {
                // The cast sits outside the try, so a DataSource that is not a DataTable throws
                // here, before the tester is opened and without reaching the finally block.
                DataTable DT = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter makes DataTable.Select return every row. For
                    // example, with the column hidden and 40 rows in the grid, all 40 rows are
                    // tested in table order.
                    DataRow[] rows = DT.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here is inside the try, so the finally block still calls
                    // Tester_Close even though Tester_Open was never reached on this path.
                    if (rows == null || rows.Length.Equals(0))
                        return;
                    // The tester is opened once for the whole loop, not per row; each group
                    // routine below relies on it already being open.
                    Tester_Open("PPZ374", 10);
                    foreach (DataRow row in rows)
                    {
                        // A DBNull cell gives an empty string from ToString, so rows with no
                        // parameter name fall into the skip below.
                        string test = row["PARAMETR"].ToString();
                        // A row is skipped if its name is empty or if Namereno already returns a
                        // non-empty string for that name. This check is the only guard against
                        // running a group routine more than once in a single pass.
                        if(string.IsNullOrEmpty(test) || !(string.IsNullOrEmpty(Namereno(test)))) 
                            continue;

                        // Runs for every name that passes the skip check, including names that
                        // match no case and so cause no measurement.
                        frm.Blikej_gridem(test);
                        // Each case group maps several parameter names to one routine. That
                        // routine measures and stores its whole block in one pass, so whichever
                        // name of the group comes first in the selected rows starts the whole
                        // sequence.
                        switch (test)
                        {
                            // The three identification names all go to the same call and are not
                            // measured separately.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            // These 17 names are exactly the names KALIBZ0P_5V writes: its
                            // calibration value plus a MIN and a MAX entry for each of its eight
                            // readings.
                            case "KALIBZ0P_5V":
                            case "I_klid_JB_MIN":
                            case "I_klid_JB_MAX":
                            case "U_TP43_klid_MIN":
                            case "U_TP43_klid_MAX":
                            case "U_TP45_MIN":
                            case "U_TP45_MAX":
                            case "U_TP53_MIN":
                            case "U_TP53_MAX":
                            case "U_TP46_MIN":
                            case "U_TP46_MAX":
                            case "U_TP54_MIN":
                            case "U_TP54_MAX":
                            case "U_TP47_MIN":
                            case "U_TP47_MAX":
                            case "U_TP55_MIN":
                            case "U_TP55_MAX":
                                KALIBZ0P_5V();

                                break;
                            // These 29 names are exactly the names KALIBZ0P_5V_II writes: its
                            // calibration value plus MIN and MAX entries for fourteen readings.
                            case "KALIBZ0P_5V_II":
                            case "I_VST_ON_MIN":
                            case "I_VST_ON_MAX":
                            case "U_TP46_ON_MIN":
                            case "U_TP46_ON_MAX":
                            case "U_TP54_ON_MIN":
                            case "U_TP54_ON_MAX":
                            case "U_TP47_ON_MIN":
                            case "U_TP47_ON_MAX":
                            case "U_TP55_ON_MIN":
                            case "U_TP55_ON_MAX":
                            case "I_VST_ON_NJB_MIN":
                            case "I_VST_ON_NJB_MAX":
                            case "U_TP49_ON_MIN":
                            case "U_TP49_ON_MAX":
                            case "U_TP57_ON_MIN":
                            case "U_TP57_ON_MAX":
                            case "U_TP8_ON_MIN":
                            case "U_TP8_ON_MAX":
                            case "U_TP9_ON_MIN":
                            case "U_TP9_ON_MAX":
                            case "U_TP50_ON_MIN":
                            case "U_TP50_ON_MAX":
                            case "U_TP58_ON_MIN":
                            case "U_TP58_ON_MAX":
                            case "U_TP51_ON_MIN":
                            case "U_TP51_ON_MAX":
                            case "U_TP59_ON_MIN":
                            case "U_TP59_ON_MAX":

                                KALIBZ0P_5V_II();
                                break;
                            // Like the groups above, every name in this block goes to one routine
                            // named after the block's first name.
                            case "KALIBZ1P_9V":
                            case "I_klid_NJB_MIN":
                            case "I_klid_NJB_MAX":
                            case "U_TP13_klid_MIN":
                            case "U_TP13_klid_MAX":
                            case "I_ZAT_NJB_MIN":
                            case "I_ZAT_NJB_MAX":
                            case "U_D1_L1_R2_MIN":
                            case "U_D1_L1_R2_MAX":
                            case "R_R1_MIN":
                            case "R_R1_MAX":
                            case "U_TP13_ZAT_MIN":
                            case "U_TP13_ZAT_MAX":


                                KALIBZ1P_9V();
                                break;

                            case "KALIBZ1P_12V":
                            case "I_NJB_MIN":
                            case "I_NJB_MAX":
                            case "U_TP4_MIN":
                            case "U_TP4_MAX":
                            case "U_TP12_MIN":
                            case "U_TP12_MAX":
                            case "U_TP13_MIN":
                            case "U_TP13_MAX":
                            case "U_TP49_MIN":
                            case "U_TP49_MAX":
                            case "U_TP57_MIN":
                            case "U_TP57_MAX":
                            case "U_TP9_MIN":
                            case "U_TP9_MAX":
                            case "U_TP8_MIN":
                            case "U_TP8_MAX":
                            case "U_TP50_MIN":
                            case "U_TP50_MAX":
                            case "U_TP58_MIN":
                            case "U_TP58_MAX":
                            case "U_TP51_MIN":
                            case "U_TP51_MAX":
                            case "U_TP59_MIN":
                            case "U_TP59_MAX":


                                KALIBZ1P_12V();
                                break;
                            case "KALIBZ1P_15V":
                            case "I_klid_15V_NJB_MIN":
                            case "I_klid_15V_NJB_MAX":
                            case "U_TP6_plusZ1_MIN":
                            case "U_TP6_plusZ1_MAX":
                            case "U_TP6_minusZ1_MIN":
                            case "U_TP6_minusZ1_MAX":
                            case "U_TP12_plusZ2_MIN":
                            case "U_TP12_plusZ2_MAX":



                                KALIBZ1P_15V();
                                break;
                                //======================================================
                            case "KOM_IN1":
                            case "KOM_IN2":

                                KOM_IN1();
                                break;

                                //===================================================
                            case "KOM_JB_NJB_2400_RS232":
                            // The 2400 and 115200 variants in both directions all go to one
                            // routine, so that routine handles all four RS232 names.
                            case "KOM_JB_NJB_115200_RS232":
                            case "KOM_NJB_JB_2400_RS232":
                            case "KOM_NJB_JB_115200_RS232":

                                KOM_JB_NJB_2400_RS232();
                                break;
                            // The same four-way grouping as the RS232 block, for the RS485 names.
                            case "KOM_JB_NJB_2400_RS485":
                            case "KOM_JB_NJB_115200_RS485":
                            case "KOM_NJB_JB_2400_RS485":
                            case "KOM_NJB_JB_115200_RS485":


                                KOM_JB_NJB_2400_RS485();
                                break;
                            case "RS_KALIBZ0P_5V":
                            case "U_JB_TP29_MIN":
                            case "U_JB_TP29_MAX":
                            case "U_JB_TP28_MIN":
                            case "U_JB_TP28_MAX":
                            case "U_JB_TP30_MIN":
                            case "U_JB_TP30_MAX":
                            case "U_JB_TP27_MIN":
                            case "U_JB_TP27_MAX":
                            case "U_JB_TP26_MIN":
                            case "U_JB_TP26_MAX":
                            case "U_JB_TP23_MIN":
                            case "U_JB_TP23_MAX":
                            case "U_JB_TP25_MIN":
                            case "U_JB_TP25_MAX":
                            case "U_JB_TP24_MIN":
                            case "U_JB_TP24_MAX":

                                RS_KALIBZ0P_5V();
                                break;
                            case "RS_KALIBZ1P_12V":
                            case "U_TP33_MIN":
                            case "U_TP33_MAX":
                            case "U_TP31_MIN":
                            case "U_TP31_MAX":
                            case "U_TP10_MIN":
                            case "U_TP10_MAX":
                            case "U_TP11_MIN":
                            case "U_TP11_MAX":
                            case "U_TP38_MIN":
                            case "U_TP38_MAX":
                            case "U_TP39_MIN":
                            case "U_TP39_MAX":
                            case "U_TP42_MIN":
                            case "U_TP42_MAX":
                            case "U_TP41_MIN":
                            case "U_TP41_MAX":
                                RS_KALIBZ1P_12V();
                                break;
                            // The MIN and MAX limits of one quantity share a routine, so one call
                            // serves both names.
                            case "U_Z4_Z5_MIN":
                            case "U_Z4_Z5_MAX":
                                U_Z4_Z5_MIN();
                                break;
                            case "U_Z20_Z21_MIN":
                            case "U_Z20_Z21_MAX":
                                U_Z20_Z21_MIN();
                                break;
                            // The A and B timing names and the U8 timing names all go to one
                            // routine.
                            case "U18_A_TIME_MIN":
                            case "U18_A_TIME_MAX":
                            case "U18_B_TIME_MIN":
                            case "U18_B_TIME_MAX":
                            case "U8_TIME_MIN":
                            case "U8_TIME_MAX":
                                U18_A_TIME_MIN();
                                break;
                                //======================================================
                            case "ZDROJ_KALIBZ0P_8V":
                            case "U_TP19_MIN":
                            case "U_TP19_MAX":
                            case "U_TP21_MIN":
                            case "U_TP21_MAX":
                            case "I_TP8_0_MIN":
                            case "I_TP8_0_MAX":
                            case "I_OUT_OMEZ_MIN":
                            case "I_OUT_OMEZ_MAX":
                            case "I_OUT_ZAT_MIN":
                            case "I_OUT_ZAT_MAX":
                            case "U_TP19_ZAT_MIN":
                            case "U_TP19_ZAT_MAX":
                            case "U_TP21_ZAT_MIN":
                            case "U_TP21_ZAT_MAX":
                            case "R21_R23_MIN":
                            case "R21_R23_MAX":
                            case "R24_R30_MIN":
                            case "R24_R30_MAX":
                            case "U_Q3_MIN":
                            case "U_Q3_MAX":


                                ZDROJ_KALIBZ0P_8V();
                                break;
                            case "ZDROJ_KALIBZ0P_9V":
                            case "U_TP1_D4_ON_MIN":
                            case "U_TP1_D4_ON_MAX":
                            case "U_TP1_D2_ON_MIN":
                            case "U_TP1_D2_ON_MAX":
                            case "U_TP1_D3_ON_MIN":
                            case "U_TP1_D3_ON_MAX":
                                
                                ZDROJ_KALIBZ0P_9V();
                                break;

                            // Names with no matching case do nothing, so their rows keep no result
                            // from this pass and are tried again on the next pass.
                            default:

                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on every exit from the try, including an exception thrown inside a
                    // group routine and the early return for an empty selection.
                    Tester_Close();
                }
            }
            /// <summary>
            /// Ends a measurement block: clears the pin outputs, sets the supply call to 0, 0, sets
            /// every MUX channel to its odpojit setting except MUX6, and zeroes all eight DMUX
            /// slots. Both routines below call it as their last step, so a routine that throws
            /// part-way never reaches it.
            /// </summary>
            private static void OdpojSignal()
            {
                // The single-argument form is the only call here that follows the BINNastav(pin,
                // true) calls made by the routines. No routine sets those pins back to false
                // itself.
                BINNastav(0);
                ZNastav(0, 0);
                // MUX6 keeps TP49_8V_do_AN14 here just as in every other MUXNastav call in this
                // code, so this reset leaves that channel unchanged.
                MUXNastav(
                    MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit
                    );

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause follows the reset, so the next group routine starts from the
                // settled reset state.
                wait.ms(200);
            }
            //------------------------------------------------------------------
            private static void KALIBZ0P_5V()
            {
                //1 kalibrace nuly při napájení 5V
                string test = "KALIBZ0P_5V";

                // In every routing here, the non-odpojit MUX argument (besides MUX6) lines up with
                // the non-zero DMUXNastav slot. Here MUX0 is TP43_klid_ON and slot 0 of the next
                // call is 7. Keep these pairs matched when adding a step.
                MUXNastav(MUX0.TP43_klid_ON, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                // The calibration below is taken with ZNastav(5, 0). This routine keeps that
                // supply setting for all of its later readings.
                ZNastav(5, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                // The first reading waits a full second, ten times the 100 ms used between the
                // later steps, giving the supply and routing time to settle before calibrating.
                wait.ms(1000);
                double result;
                // The value returned by KalibZ0q(5, 0.2) is what gets stored under KALIBZ0P_5V.
                // The 5 matches the first argument of the ZNastav call above.
                result = KalibZ0q(5, 0.2);
                // Sends the same supply setting again right after calibration, before any other
                // setting changes.
                ZNastav(5, 0);
                // The third argument is 2 for every store in this routine. The second routine
                // passes 0 only for its TP51 and TP59 readings.
                frm.Uloz_do_table(test, result.ToString(), 2);

                //I_klid_JB_MIN/MAX
                test = "I_klid_JB_MIN";
                // IN2 is switched on here and is not switched off again in this routine, so every
                // later voltage reading is made with IN2 on until OdpojSignal runs.
                BINNastav(BINPIN.IN2, true);
                // Switches MCti from the UBPlus5Ref voltage input to a current reading. The next
                // step switches back to UBPlus5Ref before it reads.
                MNastav(MERVST.ProudZapRelZBaterie, 0);
                wait.ms(1000);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                // A single reading is written under both the MIN and MAX names. Every step in both
                // routines follows this pattern, so the grid's limits are checked against the same
                // value.
                frm.Uloz_do_table("I_klid_JB_MAX", result.ToString(), 2);

                //5	U_TP43_klid_MIN/MAX
                test = "U_TP43_klid_MIN";
                // MUX0 goes back to odpojit and MUX1 takes TP43_klid_ON, and DMUX slot 1 becomes
                // 2, which follows the MUX-to-slot pairing.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP43_klid_ON, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP43_klid_MAX", result.ToString(), 2);

                //6	U_TP45_MIN/MAX
                test = "U_TP45_MIN";
                // U_TP45 and U_TP53 use the same MUX routing as the calibration; only the DMUX
                // slot 0 value differs (6 here, 4 next). The 7 used at calibration is a third
                // value on the same routing.
                MUXNastav(MUX0.TP43_klid_ON, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP45_MAX", result.ToString(), 2);

                //7	U_TP53_MIN/MAX
                test = "U_TP53_MIN";
                MUXNastav(MUX0.TP43_klid_ON, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP53_MAX", result.ToString(), 2);
                //8	U_TP46_MIN/MAX
                test = "U_TP46_MIN";
                // U_TP46 and U_TP54 share the MUX3.TP46 routing and differ only in DMUX slot 3: 4
                // for TP46, 1 for TP54.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP46_MAX", result.ToString(), 2);

                //9	U_TP54_MIN/MAX
                test = "U_TP54_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP54_MAX", result.ToString(), 2);
                //10 U_TP47_MIN/MAX
                test = "U_TP47_MIN";
                // U_TP47 and U_TP55 reuse the MUX1 routing of U_TP43_klid. DMUX slot 1 picks
                // between them: 2 for TP43, 1 for TP47, 3 for TP55.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP43_klid_ON, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP47_MAX", result.ToString(), 2);

                //11 U_TP55_MIN/MAX
                test = "U_TP55_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP43_klid_ON, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP55_MAX", result.ToString(), 2);
                // Resets routing, outputs and supply before control returns to the loop in
                // Parametry, so the next group starts from the reset state.
                OdpojSignal();
                return;
            }
            //------------------------------------------------------------------
            private static void KALIBZ0P_5V_II()
            {
                //2 napájení z 5V, kalibrace nuly
                string test = "KALIBZ0P_5V_II";
                // Starts from the same routing, supply and wait as KALIBZ0P_5V, so its calibration
                // is taken under the same conditions.
                MUXNastav(MUX0.TP43_klid_ON, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(5, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(1000);
                double result;
                // The zero calibration is read before OUT3 is switched and before the supply call
                // changes to 5, 12. Moving these lines above KalibZ0q would change the conditions
                // of the stored calibration value.
                result = KalibZ0q(5, 0.2);
                BINNastav(BINPIN.OUT3, true);
                // From here on, every reading in this routine is made with ZNastav(5, 12), unlike
                // the first routine, which stays at 5, 0.
                ZNastav(5, 12);

                frm.Uloz_do_table(test, result.ToString(), 2);

                //I_VST_ON_MIN/MAX
                test = "I_VST_ON_MIN";
                // IN2 and BIN5 are switched first, then 100 ms later OUT0 and OUT1. All four stay
                // on for the rest of the routine, together with OUT3.
                BINNastav(BINPIN.IN2, true);
                BINNastav(BINPIN.BIN5, true);
                wait.ms(100);
                BINNastav(BINPIN.OUT0, true);
                BINNastav(BINPIN.OUT1, true);

                MNastav(MERVST.ProudZapRelZBaterie, 0);
                // The longest wait in this code (1500 ms) precedes the first current reading after
                // the outputs change.
                wait.ms(1500);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("I_VST_ON_MAX", result.ToString(), 2);

                //12U_TP46_ON_MIN/MAX
                test = "U_TP46_ON_MIN";
                // Same routing and DMUX values as U_TP46 and U_TP54 in KALIBZ0P_5V, now read with
                // the outputs switched on and the changed supply setting.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP46_ON_MAX", result.ToString(), 2);
                //13 U_TP54_ON_MIN/MAX
                test = "U_TP54_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP54_ON_MAX", result.ToString(), 2);
                //14 U_TP47_ON_MIN/MAX
                test = "U_TP47_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP43_klid_ON, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP47_ON_MAX", result.ToString(), 2);

                //15 U_TP55_ON_MIN/MAX
                test = "U_TP55_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP43_klid_ON, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP55_ON_MAX", result.ToString(), 2);


                // I_VST_ON_NJB_MIN/MAX

                test = "I_VST_ON_NJB_MIN";
                // Only the measured quantity changes here. The MUX and DMUX routing of the
                // U_TP55_ON step stays in place during this current reading, and the next step
                // replaces it.
                MNastav(MERVST.ProudZapBatOffNJBTestNJB, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("I_VST_ON_NJB_MAX", result.ToString(), 2);

                //16  U/TP49_ON_MIN/MAX
                test = "U_TP49_ON_MIN";
                // MUX5 routes TP50, and DMUX slot 5 picks the point: 6 for TP49, 4 for TP57, 1 for
                // TP50, 3 for TP58.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP49_ON_MAX", result.ToString(), 2);
                //17    U_TP57_ON_MIN/MAX
                test = "U_TP57_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP57_ON_MAX", result.ToString(), 2);
                //18    U_TP8_ON_MIN/MAX
                test = "U_TP8_ON_MIN";
                // MUX2 routes TP8 and DMUX slot 2 picks the point: 3 for TP8, 6 for TP9.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP8, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP8_ON_MAX", result.ToString(), 2);
                //19    U_TP9_ON_MIN/MAX
                test = "U_TP9_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP8, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP48_el_do_AN1_odpojit, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP9_ON_MAX", result.ToString(), 2);
                //20    U_TP50_ON_MIN/MAX
                test = "U_TP50_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP50_ON_MAX", result.ToString(), 2);
                //21    U_TP58_ON_MIN/MAX
                test = "U_TP58_ON_MIN";
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP50_el_do_AN18_odpojit);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 2);
                frm.Uloz_do_table("U_TP58_ON_MAX", result.ToString(), 2);
                //22    U_TP51_ON_MIN/MAX
                test = "U_TP51_ON_MIN";
                // These are the only steps that route two channels at once: MUX5 with slot 5 and
                // MUX7 with slot 7. Slot 7 stays at 2 for both TP51 and TP59, and the first
                // reading waits 500 ms after the change.
                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP51);

                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 2);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(500);
                MCti(out result);
                // These stores pass 0 where every other store in this code passes 2.
                frm.Uloz_do_table(test, result.ToString(), 0);
                frm.Uloz_do_table("U_TP51_ON_MAX", result.ToString(), 0);
                //23    U_TP59_ON_MIN/MAX
                test = "U_TP59_ON_MIN";

                MUXNastav(MUX0.TP2_el_do_AN12_odpojit, MUX1.TP17_el_do_AN3_odpojit, MUX2.TP45_el_do_AN10_odpojit, MUX3.TP46_el_do_AN2_odpojit, MUX4.TP47_el_do_AN17_odpojit, MUX5.TP50, MUX6.TP49_8V_do_AN14, MUX7.TP51);

                // The routing is unchanged from the previous step; only DMUX slot 5 changes from 7
                // to 5, so the usual 100 ms wait is used.
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 2);
                MNastav(MERVST.UBPlus5Ref, 0);
                wait.ms(100);
                MCti(out result);
                frm.Uloz_do_table(test, result.ToString(), 0);
                frm.Uloz_do_table("U_TP59_ON_MAX", result.ToString(), 0);
                // The closing reset also follows the outputs switched on in this routine, since
                // none of them are cleared before this point.
                OdpojSignal();
                return;



            }
            //------------------------------------------------------------------
        }
    }
}
