/*
 * Runs three test sequences, one per nested class, each driven by the rows of the form's grid. In
 * each sequence a Parametry method selects rows, skips rows with an empty name or an existing
 * measurement, and dispatches by the PARAMETR text to a private step; the step sets fixture state
 * through shared helpers, measures, and writes results back with frm.Uloz_do_table. JBZ02 and
 * RENTEVO_CQ11210 open the tester before their loop and call Tester_Close in a finally block.
 * el_bezpecnost_GPT715A instead opens the shared usb field to a fixture, checks and configures the
 * GPT-715A source, runs timed instrument tests, and closes and clears usb in finally. Steps rely
 * on fixture state left by earlier calls, and every GPT step needs usb opened first.
 */
namespace Testovani
{
    using GenDB;
    using System;
    using System.Windows.Forms;
    using Usb;
    using Myarray;
    using Tester;

    internal static partial class Testy
    {
        public static partial class JBZ02
        {
            /// <summary>
            /// Runs the JBZ02 sequence: takes the grid's bound DataTable, picks the rows to test,
            /// opens the tester once, and calls the step matching each row's PARAMETR. Each _MIN
            /// and _MAX name of a pair maps to the same step, and that step writes one reading into
            /// both rows. When the loop later reaches the partner row, the Namereno check at the
            /// top of the loop is what decides whether the measurement runs a second time.
            /// </summary>
            public static void Parametry()
            {
                // The cast requires the grid to be bound directly to a DataTable; any other
                // DataSource throws here, before the try block and before Tester_Open.
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows with TESTUJ = 1 are taken; with it
                    // hidden, the empty filter makes DataTable.Select return every row.
                    var parametry = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows selected the method returns before Tester_Open, but the finally
                    // block still runs, so Tester_Close is called without a matching open.
                    if (parametry == null || parametry.Length.Equals(0)) return;

                    #region - tester -
                    // The tester stays open for the whole loop; every step below relies on it
                    // until the finally block closes it.
                    Tester_Open("PPZ224", 10);   // 9600
                    #endregion - tester -

                    foreach (var param in parametry)
                    {
                        string parametr = param["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        // A row whose measurement already has a value is skipped, so a rerun only
                        // fills rows that are still empty.
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        // ===============================================================
                        switch (parametr)
                        {
                            #region - tester nebo identifikace -
                            // All three identification names share the single step Tester_identif.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            #endregion - tester ne bo identifikace -

                            #region case "VER_DPS":
                            case "VER_DPS":
                                Testy.VER_DPS();
                                break;
                            #endregion case "VER_DPS":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL(); 
                                break;
                            case "U8_10_MIN":
                            case "U8_10_MAX":
                                U8_10();
                                break;
                            case "U8_15_MIN":
                            case "U8_15_MAX":
                                U8_15();
                                break;
                            case "U8Z10_MIN":
                            case "U8Z10_MAX":
                                U8Z10();
                                break;
                            case "U8Z15_MIN":
                            case "U8Z15_MAX":
                                U8Z15();
                                break;
                            #region - UP1 -
                            case "UP1_MIN":
                            case "UP1_MAX":
                                UP1();
                                break;
                            #endregion - UP1 -
                            case "U8N20_MIN":
                            case "U8N20_MAX":
                                U8N20();
                                break;
                            case "U8N10_MIN":
                            case "U8N10_MAX":
                                U8N10();
                                break;
                            #region - IL14P01 -
                            case "IL14P01_MIN":
                            case "IL14P01_MAX":
                                IL14P01();
                                break;
                            #endregion - IL14P01 -
                            #region - IL14P02 -
                            case "IL14P02_MIN":
                            case "IL14P02_MAX":
                                IL14P02();
                                break;
                            #endregion - IL14P02 -
                            #region - IL14 -
                            case "IL14_MIN":
                            case "IL14_MAX":
                                IL14();
                                break;
                            #endregion - IL14 -
                            #region - IL10 -
                            case "IL10_MIN":
                            case "IL10_MAX":
                                IL10();
                                break;
                            #endregion - IL10 -

                            #region - LED -
                            case "LED":
                                LED(); 
                                break;
                            #endregion - LED -
                            // Names not listed above are passed over without error and stay
                            // unmeasured.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    #region - tester -
                    // Reached on normal completion, on the early return and on any exception
                    // thrown by a step, so the tester is released even when a measurement fails.
                    Tester_Close();
                    #endregion - tester -
                }
            }

            /// <summary>
            /// Measures one value and stores it in both IKL_MIN and IKL_MAX. BIN is set to 0 and
            /// every MUX and DMUX channel to OTHER before MNastav and ZNastav, so the routing does
            /// not depend on what an earlier step left. The fixed 2000 ms pause comes after all
            /// settings and before the measurement.
            /// </summary>
            private static void IKL()
            {
                #region - definice -
                string param = "IKL_MIN";
                double Iskut = 0;

                // ciste plus
                BINNastav(0);
                MUXNastav(
                    MUX0.OTHER,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.OTHER,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.OTHER,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                // This step uses ST_UD_U8, while every voltage step in this class uses
                // START_UD_U9.
                MNastav(MERVST.ST_UD_U8, 0);
                ZNastav(14, 0);

                wait.ms(2000);
                #endregion - definice -
                #region - test -
                // The boolean result is ignored here, so Iskut is stored whatever the call
                // returns.
                CekejNaIntervalPrumerMin(param, out Iskut, 3, 100, 3000, 300);
                // Both rows get the same text from double.ToString, which follows the current
                // culture; for example 1.5 becomes "1,5" under a Czech culture.
                frm.Uloz_do_table(param, Iskut.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", Iskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// U8_10 and U8_15 share this routing: MUX0 to EXTER4, MUX4 to EXTER1, DMUX4 to EXTER4,
            /// all other channels OTHER, BIN 0. They differ only in the first ZNastav argument, 10
            /// here and 15 in U8_15. One reading fills both rows of the pair.
            /// </summary>
            private static void U8_10()
            {
                #region - definice -
                string param = "U8_10_MIN";
                double Uskut = 0;

                BINNastav(0);
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(10, 0);
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8_10_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Identical to U8_10 except that ZNastav receives 15 and the results go to the U8_15
            /// rows.
            /// </summary>
            private static void U8_15()
            {
                #region - definice -
                string param = "U8_15_MIN";
                double Uskut = 0;

                BINNastav(0);
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(15, 0);
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8_15_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Sets the same routing as U8_10 but never calls BINNastav before the loop, so BIN
            /// starts from whatever the previous step left. The loop then repeats up to 20 passes
            /// of BIN 1, measure, BIN 0 and a 300 ms pause. It ends at the first pass whose call
            /// returns false, or after the twentieth pass; in both cases the last Uskut is stored
            /// in both rows.
            /// </summary>
            private static void U8Z10()
            {
                #region - definice -
                string param = "U8Z10_MIN";
                double Uskut = 0;

                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(10, 0);
                #endregion - definice -
                #region - test -
                // Example: if the call returns true three times and false on the fourth pass, four
                // readings are taken, BIN stays at 1 after the break, and the fourth Uskut is
                // stored.
                for (int ii = 0; ii < 20; ii++)
                {
                    BINNastav(1);
                    // A false result skips the BINNastav(0) and the pause below, so BIN is left at
                    // 1 when the loop stops.
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    BINNastav(0);
                    wait.ms(300);
                }
                // If the call never returns false, the stored value is the one from the twentieth
                // pass.
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z10_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same as U8Z10, with ZNastav 15 and the U8Z15 rows.
            /// </summary>
            private static void U8Z15()
            {
                #region - definice -
                string param = "U8Z15_MIN";
                double Uskut = 0;

                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(15, 0);
                #endregion - definice -
                #region - test -
                for (int ii = 0; ii < 20; ii++)
                {
                    BINNastav(1);
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    BINNastav(0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z15_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Uses the same MUX routing as U8_10, with ZNastav 14. DMUX4 stays at OTHER, and the
            /// first DMUX argument is the integer 1 instead of a DMUX0 member.
            /// </summary>
            private static void UP1()
            {
                #region - definice -
                string param = "UP1_MIN";
                double Uskut = 0;

                BINNastav(0);
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                // This first argument is a plain int, not a DMUX0 member, so the parameter in this
                // position has to accept an int value.
                DMUXNastav(
                    1,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.OTHER,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(14, 0);
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("UP1_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// U8N20 and U8N10 both route MUX2 to N15V and use ZNastav 14. They differ only in the
            /// integer passed in DMUXNastav's third position, 2 here and 3 in U8N10.
            /// </summary>
            private static void U8N20()
            {
                #region - definice -
                string param = "U8N20_MIN";
                double Uskut = 0;

                BINNastav(0);
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.N15V,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                // The third argument is a plain int in place of a DMUX2 member.
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    2,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(14, 0);
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8N20_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same as U8N20 apart from the integer 3 for the third DMUX argument and the U8N10
            /// rows.
            /// </summary>
            private static void U8N10()
            {
                #region - definice -
                string param = "U8N10_MIN";
                double Uskut = 0;

                BINNastav(0);
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.N15V,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    3,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.START_UD_U9, 0);
                ZNastav(14, 0);
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 3000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8N10_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }
        }

        /// <summary>
        /// Repeats the JBZ02 pattern with its own step list. It has no VER_DPS, UP1, U8N, IL or LED
        /// steps, but adds U8Z10C and U8Z15C. Its IKL uses ZNastav 12 instead of 14. Its
        /// steady-state steps pass 2000 instead of 3000 as the fifth argument of
        /// CekejNaIntervalPrumerMin.
        /// </summary>
        public static class RENTEVO_CQ11210
        {
            /// <summary>
            /// Uses the same row selection, skip rules, tester open and finally-block close as
            /// JBZ02.Parametry.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // The visible TESTUJ column chooses between the filtered row set and all rows,
                    // as in JBZ02.
                    var parametry = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (parametry == null || parametry.Length.Equals(0)) return;

                    #region - tester -
                    Tester_Open("PPZ224", 10);   // 9600
                    #endregion - tester -

                    foreach (var param in parametry)
                    {
                        string parametr = param["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        // ===============================================================
                        switch (parametr)
                        {
                            #region - tester nebo identifikace -
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            #endregion - tester ne bo identifikace -

                            #region - IKL_MIN - IKL_MAX -
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                            #endregion - IKL_MIN - IKL_MAX -
                            #region - U8_10_MIN - U8_10_MAX -
                            case "U8_10_MIN":
                            case "U8_10_MAX":
                                U8_10();
                                break;
                            #endregion - U8_10_MIN - U8_10_MAX -
                            #region - U8_15_MIN - U8_15_MAX -
                            case "U8_15_MIN":
                            case "U8_15_MAX":
                                U8_15();
                                break;
                            #endregion - U8_15_MIN - U8_15_MAX -
                            #region - U8Z10_MIN - U8Z10_MAX -
                            case "U8Z10_MIN":
                            case "U8Z10_MAX":
                                U8Z10();
                                break;
                            #endregion - U8Z10_MIN - U8Z10_MAX -
                            #region - U8Z15_MIN - U8Z15_MAX -
                            case "U8Z15_MIN":
                            case "U8Z15_MAX":
                                U8Z15();
                                break;
                            #endregion - U8Z15_MIN - U8Z15_MAX -
                            #region - U8Z10C_MIN - U8Z10C_MAX -
                            // The C variants loop differently from U8Z10 and U8Z15: BIN is pulsed
                            // and the load is applied and removed inside every pass.
                            case "U8Z10C_MIN":
                            case "U8Z10C_MAX":
                                U8Z10C();
                                break;
                            #endregion - U8Z10C_MIN - U8Z10C_MAX -
                            #region - U8Z15C_MIN - U8Z15C_MAX -
                            case "U8Z15C_MIN":
                            case "U8Z15C_MAX":
                                U8Z15C();
                                break;
                            #endregion - U8Z15C_MIN - U8Z15C_MAX -

                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    #region - tester -
                    Tester_Close();
                    #endregion - tester -
                }
            }

            /// <summary>
            /// Same as JBZ02.IKL except for ZNastav(12, 0) and 2000 as the fifth wait argument.
            /// </summary>
            private static void IKL()
            {
                #region - definice -
                string param = "IKL_MIN";
                double Iskut = 0;

                // ciste plus
                BINNastav(0);
                MUXNastav(
                    MUX0.OTHER,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.OTHER,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.OTHER,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                MNastav(MERVST.ST_UD_U8, 0);
                ZNastav(12, 0);

                wait.ms(2000);
                #endregion - definice -
                #region - test -
                // As in the other steady-state steps, the boolean result is not checked before the
                // value is stored.
                CekejNaIntervalPrumerMin(param, out Iskut, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Iskut.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", Iskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same routing as JBZ02.U8_10, with ZNastav 10 and 2000 as the fifth wait argument;
            /// the nested regions only group the settings.
            /// </summary>
            private static void U8_10()
            {
                #region - definice -
                string param = "U8_10_MIN";

                // podle pouziti
                double Uskut = 0;

                #region - BIN -
                BINNastav(0);
                #endregion - BIN -
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #region - ZATEZ -
                ZNastav(10, 0);
                #endregion - ZATEZ -
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8_10_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same as U8_10 in this class, with ZNastav 15 and the U8_15 rows.
            /// </summary>
            private static void U8_15()
            {
                #region - definice -
                string param = "U8_15_MIN";

                // podle pouziti
                double Uskut = 0;

                #region - BIN -
                BINNastav(0);
                #endregion - BIN -
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #region - ZATEZ -
                ZNastav(15, 0);
                #endregion - ZATEZ -
                #endregion - definice -
                #region - test -
                CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 300);
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8_15_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same sequence as JBZ02.U8Z10: no BINNastav before the loop, up to 20 passes, and a
            /// stop at the first false result.
            /// </summary>
            private static void U8Z10()
            {
                #region - definice -
                string param = "U8Z10_MIN";
                double Uskut = 0;
                // nic není zapnuto
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #region - ZATEZ -
                ZNastav(10, 0);
                #endregion - ZATEZ -
                #endregion - definice -
                #region - test -
                // The loop body matches JBZ02.U8Z10; a false result leaves BIN at 1.
                for (int ii = 0; ii < 20; ii++)
                {
                    BINNastav(1);
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    BINNastav(0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z10_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same as U8Z10 in this class, with ZNastav 15 and the U8Z15 rows.
            /// </summary>
            private static void U8Z15()
            {
                #region - definice -
                string param = "U8Z15_MIN";
                double Uskut = 0;
                // nic není zapnuto
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #region - ZATEZ -
                ZNastav(15, 0);
                #endregion - ZATEZ -
                #endregion - definice -
                #region - test -
                // Up to 20 passes; the last Uskut is stored whether the loop broke or ran out.
                for (int ii = 0; ii < 20; ii++)
                {
                    BINNastav(1);
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    BINNastav(0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z15_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Routing matches U8Z10, but ZNastav is not set during setup, only inside the loop.
            /// Each pass sets BIN to 4 for 300 ms, returns it to 0, then sets BIN 1 and ZNastav(10,
            /// 0) before measuring. After a true result, BIN and ZNastav both return to 0 and 300
            /// ms pass before the next pass. There are up to 20 passes, and the loop stops at the
            /// first false result.
            /// </summary>
            private static void U8Z10C()
            {
                #region - definice -
                string param = "U8Z10C_MIN";
                double Uskut = 0;
                // stisknu extern DIN8 vystup (cvak)
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #endregion - definice -
                #region - test -
                for (int ii = 0; ii < 20; ii++)
                {
                    // cvak
                    BINNastav(4);
                    // BIN is held at 4 for this 300 ms before it is returned to 0 and the load
                    // settings are applied.
                    wait.ms(300);
                    BINNastav(0);
                    // daj zatez
                    BINNastav(1);
                    ZNastav(10, 0);
                    // A false result exits with BIN 1 and ZNastav(10, 0) still applied, because
                    // the lines below are skipped.
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    // sundej zatez
                    BINNastav(0);
                    // Reached only after a true result, so each following pass starts with the
                    // load setting back at 0.
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z10C_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }

            /// <summary>
            /// Same as U8Z10C, with ZNastav 15 and the U8Z15C rows.
            /// </summary>
            private static void U8Z15C()
            {
                #region - definice -
                string param = "U8Z15C_MIN";
                double Uskut = 0;
                // stisknu extern DIN8 vystup (cvak)
                #region - MUX -
                MUXNastav(
                    MUX0.EXTER4,
                    MUX1.OTHER,
                    MUX2.OTHER,
                    MUX3.OTHER,
                    MUX4.EXTER1,
                    MUX5.OTHER,
                    MUX6.OTHER,
                    MUX7.OTHER);
                #endregion - MUX -
                #region - DMUX -
                DMUXNastav(
                    DMUX0.OTHER,
                    DMUX1.OTHER,
                    DMUX2.OTHER,
                    DMUX3.OTHER,
                    DMUX4.EXTER4,
                    DMUX5.OTHER,
                    DMUX6.OTHER,
                    DMUX7.OTHER);
                #endregion - DMUX -
                #region - MERVST -
                MNastav(MERVST.START_UD_U9, 0);
                #endregion - MERVST -
                #endregion - definice -
                #region - test -
                for (int ii = 0; ii < 20; ii++)
                {
                    // cvak
                    BINNastav(4);
                    wait.ms(300);
                    BINNastav(0);
                    // daj zatez
                    BINNastav(1);
                    // Only this first ZNastav argument, 15 instead of 10, distinguishes the loop
                    // from U8Z10C.
                    ZNastav(15, 0);
                    if (!CekejNaIntervalPrumerMin(param, out Uskut, 3, 100, 2000, 200)) break;
                    // sundej zatez
                    BINNastav(0);
                    ZNastav(0, 0);
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, Uskut.ToString(), 3);
                frm.Uloz_do_table("U8Z15C_MAX", Uskut.ToString(), 3);
                #endregion - test -
            }
        }

        public static partial class el_bezpecnost_GPT715A
        {
            #region - BaseTest -
            /// <summary>
            /// Runs the GPT-715A sequence: selects rows as the other sequences do, opens and checks
            /// the fixture and source with GPT715A_Open, then dispatches each row. The five setting
            /// names all call Inicializace. Each U_ name and its plain partner call one step, which
            /// fills both rows. There is no default case, so unknown names do nothing.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // Same row selection as the tester sequences: TESTUJ = 1 when that column is
                    // visible, every row otherwise.
                    var parametry = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (parametry == null || parametry.Length.Equals(0)) return;

                    #region - define -
                    // Called only when rows were found, so nothing is searched for on an empty
                    // selection. An exception here skips the loop but still reaches the finally
                    // block.
                    GPT715A_Open();
                    #endregion - define -

                    foreach (var param in parametry)
                    {
                        string parametr = param["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;

                        frm.Blikej_gridem(parametr);
                        // ===============================================================
                        switch (parametr)
                        {
                            #region - Inicializace -
                            // All five names call Inicializace, which returns at once when
                            // Namereno already reports a value for VOLTage. So once that value is
                            // present, the remaining setting rows trigger no further commands.
                            case "VOLTage":
                            case "CMINimum":
                            case "CMAXimum":
                            case "RTIMe":
                            case "TTIMe":
                                Inicializace(); 
                                break;
                            #endregion - Inicializace -

                            #region case "U_TLAK":
                            // The U_ row receives the voltage set for this test, and the plain row
                            // receives the status string returned by Test.
                            case "U_TLAK":
                            case "TLAK":
                                TLAK();
                                break;
                            #endregion case "U_TLAK":
                            #region case "U_TEPLOTA":
                            case "U_TEPLOTA":
                            case "TEPLOTA":
                                TEPLOTA();
                                break;
                            #endregion case "U_TEPLOTA":
                            #region case "U_RS_PWR":
                            case "U_RS_PWR":
                            case "RS_PWR":
                                RS_PWR();
                                break;
                            #endregion case "U_RS_PWR":
                            #region case "U_DOUT":
                            case "U_DOUT":
                            case "DOUT":
                                DOUT();
                                break;
                            #endregion case "U_DOUT":
                            #region case "U_PWR":
                            case "U_PWR":
                            case "PWR":
                                PWR();
                                break;
                            #endregion case "U_PWR":
                            #region case "U_OUT12_IN_RS":
                            case "U_OUT12_IN_RS":
                            case "OUT12_IN_RS":
                                OUT12_IN_RS();
                                break;
                            #endregion case "U_OUT12_IN_RS":
                            #region case "U_OUT1_IN_RS_S":
                            case "U_OUT1_IN_RS_S":
                            case "OUT1_IN_RS_S":
                                OUT1_IN_RS_S();
                                break;
                            #endregion case "U_OUT1_IN_RS_S":
                        }
                    }
                }
                finally
                {
                    #region - USB slozit -
                    // Closes and clears the shared usb field even after an exception, so a later
                    // GPT715A_Open starts without an old connection.
                    if (usb != null) usb.Close();
                    usb = null;
                    #endregion - USB slozit -
                }
            }
            #endregion - BaseTest -

            #region - define -
            /// <summary>
            /// Closes any previous connection, lists devices by description and requires an exact
            /// "PPZ186" entry, then opens it. It then checks the source's identity reply, sets the
            /// test state to 0 and sends RST. Only after that are GROup, TEST.MODe and FREQuency
            /// set, so these settings follow the reset.
            /// </summary>
            private static void GPT715A_Open()
            {
                Testy.MonitorPrint("\r\nTest existence přípravku (PPZ186)");
                // The old object is closed but replaced at once, so the field never holds a closed
                // connection past the next line.
                if (usb != null) usb.Close();
                usb = new Usb.USB();
                var devs = usb.GetDevsDescToStrings();

                // List.Find uses exact equality and returns null when nothing matches, so a
                // description with extra spaces or different case counts as not found.
                string dev = devs.Find(t => t == "PPZ186");
                if (dev == null) throw new Exception("Přípravek (PPZ186) nenalezen");

                usb.Open_Desc("PPZ186", 9600);

                Testy.MonitorPrint("\r\ntest komunikace se zdrojem GPT715A");
                try
                {
                    // Any failure in this block becomes one exception with a fixed message below,
                    // and the original exception is not attached as its inner exception. That
                    // covers an empty or non-matching reply, which throws a bare Exception, as
                    // well as any error from the commands.
                    string str = GPT715A.WRCommand(usb, GPT715A.IDNQ);
                    if (string.IsNullOrEmpty(str) || !MyArray.CompareString(str, "GPT-715A")) throw new Exception();
                    GPT715A.NastavKontroluj(usb, GPT715A.FUNCtion.TEST.STATe, "0");
                    GPT715A.WCommand(usb, GPT715A.RST);
                }
                catch (Exception)
                {
                    // Replaces whatever went wrong in the identity check, state reset or RST with
                    // a single message.
                    throw new Exception("nelze navázat komunikaci se zdrojem (GPT-715A)");
                }

                // The same SetBit(240, …) call ends every Test run in its finally block.
                usb.SetBit(240, OPERACE_TEST_PRISTROJE);

                // These three settings are applied after the RST sent above.
                GPT715A.NastavKontroluj(usb, GPT715A.GROup, "10");
                GPT715A.NastavKontroluj(usb, GPT715A.FUNCtion.TEST.MODe, "1");
                GPT715A.NastavKontroluj(usb, GPT715A.UTILity.FREQuency, "50");
            }
            #endregion - define -

            #region - private static void Inicializace() -
            private static void Inicializace()
            {
                string parametr = "VOLTage";
                // Only VOLTage is checked. If it already has a value, none of the five settings is
                // sent, even when the other four rows are still empty.
                if (!string.IsNullOrEmpty(Namereno(parametr))) return;
                frm.Uloz_do_table(parametr, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(parametr))).ToString());
                if (!Stav(parametr)) throw new Exception("Nepodařilo se nastavit parametr");
                // Called after each successful setting, so a full run consults it five times,
                // between steps.
                frm.DotazStopTest();
                parametr = "CMINimum";
                frm.Uloz_do_table(parametr, GPT715A.Nastav(usb, GPT715A.ACWStanding.CMINimum, Convert.ToDouble(Hodnota(parametr))).ToString());
                if (!Stav(parametr)) throw new Exception("Nepodařilo se nastavit parametr");
                frm.DotazStopTest();
                parametr = "CMAXimum";
                frm.Uloz_do_table(parametr, GPT715A.Nastav(usb, GPT715A.ACWStanding.CMAXimum, Convert.ToDouble(Hodnota(parametr))).ToString());
                if (!Stav(parametr)) throw new Exception("Nepodařilo se nastavit parametr");
                frm.DotazStopTest();
                parametr = "RTIMe";
                frm.Uloz_do_table(parametr, GPT715A.Nastav(usb, GPT715A.ACWStanding.RTIMe, Convert.ToDouble(Hodnota(parametr))).ToString());
                if (!Stav(parametr)) throw new Exception("Nepodařilo se nastavit parametr");
                frm.DotazStopTest();
                parametr = "TTIMe";
                frm.Uloz_do_table(parametr, GPT715A.Nastav(usb, GPT715A.ACWStanding.TTIMe, Convert.ToDouble(Hodnota(parametr))).ToString());
                if (!Stav(parametr)) throw new Exception("Nepodařilo se nastavit parametr");
                frm.DotazStopTest();
            }
            #endregion - private static void Inicializace() -

            #region - test -
            /// <summary>
            /// Runs one instrument test and returns the status name. It first calls Inicializace,
            /// waits through CekejNaSuplik, then starts the test with TEST.STATe 1. It polls once
            /// per second, up to repeatCom times, until the state query answers "0", then reads
            /// MEASureQ. The first comma-separated field is cast to MEAS_STATUS. The parameter usb
            /// shadows the static field, but every caller passes that field.
            /// </summary>
            private static string Test(Usb.USB usb, int repeatCom)
            {
                // If Inicializace runs fully, it resends VOLTage from the VOLTage row, replacing
                // the voltage the caller has just set from its U_ row. It skips all of this
                // whenever Namereno already reports a VOLTage value.
                Inicializace();
                // The running seconds counter is written into the NAMERENO cell of the row at
                // frm.idRowGrid.
                DataGridViewCell cell = frm.grid.Rows[frm.idRowGrid].Cells["NAMERENO"];
                GPT715A.MEAS_STATUS status = GPT715A.MEAS_STATUS.Empty;
                try
                {
                    // Inside the try block, so a timeout while waiting still runs the finally
                    // block that resets the test state.
                    CekejNaSuplik(usb, 100);
                    // The test is started only after GetCts has reported true in CekejNaSuplik.
                    GPT715A.NastavKontroluj(usb, GPT715A.FUNCtion.TEST.STATe, "1");
                    string res = string.Empty;
                    int ii = 0;
                    // ii is declared outside the loop so its final value shows whether a break
                    // happened. With repeatCom 100, a break in pass 7 leaves ii at 7; no break
                    // leaves it at 101.
                    for (ii = 1; ii <= repeatCom; ii++)
                    {
                        Testy.MonitorPrint("\r\n" + "===== " + ii.ToString() + " sec =====");
                        cell.Value = ii.ToString() + " sec";
                        // Checked on every pass: GetCts turning false mid-test aborts with an
                        // exception, and finally turns the test state off.
                        if (!usb.GetCts())
                            throw new Exception("test ukončen, vysunutý šuplík");
                        // The reply must equal "0" exactly under string.Equals; any other reply
                        // counts as still running.
                        if (GPT715A.WRCommand(usb, GPT715A.FUNCtion.TEST.STATeQ).Equals("0"))
                        {
                            wait.ms(1000); // pockam na zjisteni vysledku
                            res = GPT715A.WRCommand(usb, GPT715A.MEASureQ);
                            break;
                        }

                        wait.ms(1000);
                        frm.DotazStopTest();
                    }
                    // ii can reach repeatCom + 1 only when no pass broke out, which means the test
                    // did not finish within repeatCom passes.
                    if (ii.Equals(repeatCom + 1))
                        throw new Exception("GPT715A.Test(timeout(test=" + repeatCom + "sec))");
                    // Catches the case where the test finished but the MEASureQ reply came back
                    // empty.
                    if (string.IsNullOrEmpty(res))
                        throw new Exception("GPT715A.Test(result=Empty)");
                    // Example: a reply whose first field is "1" gives the MEAS_STATUS member with
                    // value 1. A non-numeric first field makes Convert.ToInt32 throw
                    // FormatException.
                    string[] mass = res.Split(new char[] { ',' });
                    // An integer with no defined member still casts, and ToString then returns its
                    // digits instead of a name.
                    status = (GPT715A.MEAS_STATUS)Convert.ToInt32(mass[0]);
                }
                finally
                {
                    // Runs on success, timeout, GetCts loss and parse errors alike. If this call
                    // throws, the SetBit below is skipped and the new exception replaces the
                    // original one.
                    GPT715A.NastavKontroluj(usb, GPT715A.FUNCtion.TEST.STATe, "0");
                    // oznamim soupravě konec testu
                    usb.SetBit(240, OPERACE_TEST_PRISTROJE);
                }
                // Status can still be Empty only if no exception occurred and no assignment
                // happened, which the code above rules out, so the name of the parsed status is
                // returned.
                return status.ToString();
            }
            #endregion - test -

            // ============================================================================
            #region TASK -
            #region - private static void CekejNaSuplik(Usb.USB usb, int repeatCom)
            private static void CekejNaSuplik(Usb.USB usb, int repeatCom)
            {
                // pokud neni zaneseny pristroj
                if (!usb.GetCts())
                {
                    // This whole block runs only when GetCts is false on entry; when it is already
                    // true, the method returns without any prompt or wait.
                    DB.Zahraj(DB.TypHlasky.CekejNaKrabici);
                    Testy.frm.textBoxResult.Text = "Zasuň šuplík s měřeným přístrojem";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.CekejNaKrabici);
                    Testy.MonitorPrint("\r\n" + "Čekám na zasunutí šuplíku s přístrojem");
                    int ii;
                    // Each pass calls DotazStopTest, checks GetCts, prints, cycles two images and
                    // waits 500 ms. With repeatCom 100 the limit is therefore about 50 seconds of
                    // waiting, not 100.
                    for (ii = 1; ii <= repeatCom; ii++)
                    {
                        frm.DotazStopTest();
                        // A true result breaks out before the 500 ms wait, so the test can start
                        // right away.
                        if (usb.GetCts())
                        {
                            DB.Zahraj(DB.TypHlasky.Testuju);
                            break;
                        }
                        Testy.MonitorPrint("\r\nZasuň šuplík " + ii.ToString() + " sec");
                        frm.CyklujImage("El_Revize1.jpg", "El_Revize2.jpg");
                        wait.ms(500);  // na VISTA staci i 500
                    }
                    // The prompt and picture are cleared both on success and on timeout, before
                    // the timeout exception is thrown.
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                    // ii equals repeatCom + 1 only when GetCts never turned true; for example, 101
                    // when repeatCom is 100.
                    if (ii.Equals(repeatCom + 1))
                        throw new Exception("zasunutí šuplíku (timeout(test=" + repeatCom + "sec))");
                }
            }
            #endregion - private static void CekejNaSuplik(Usb.USB usb, int repeatCom) -
            #region - private static void TLAK() -
            /// <summary>
            /// Runs Inicializace, then overrides VOLTage with the U_TLAK row's Hodnota, stores the
            /// returned value in U_TLAK and requires Stav. It then sets fixture bit 243 and stores
            /// Test's status string in the TLAK row. The five steps below follow the same pattern
            /// and differ only in row names and the SetBit number.
            /// </summary>
            private static void TLAK()
            {
                #region - definice -
                string param = "U_TLAK";
                // Called before the U_ voltage is set, so its own VOLTage setting, when it runs,
                // does not overwrite this step's voltage at this point.
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                // The same variable is reused to name the row that receives the test result.
                param = "TLAK";
                // kontrola tester externího konektoru
                usb.SetBit(243, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                // 100 is the polling limit for Test, at about one second per pass.
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void TLAK() -
            #region - private static void TEPLOTA() -
            /// <summary>
            /// Same pattern as TLAK, with the U_TEPLOTA and TEPLOTA rows and SetBit 244.
            /// </summary>
            private static void TEPLOTA()
            {
                #region - definice -
                string param = "U_TEPLOTA";

                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "TEPLOTA";
                // kontrola tester externího konektoru
                usb.SetBit(244, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void TEPLOTA() -
            #region - private static void RS_PWR() -
            /// <summary>
            /// Same pattern as TLAK, with the U_RS_PWR and RS_PWR rows and SetBit 242.
            /// </summary>
            private static void RS_PWR()
            {
                #region - definice -
                string param = "U_RS_PWR";
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "RS_PWR";
                // kontrola tester externího konektoru
                usb.SetBit(242, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void RS_PWR() -
            #region - private static void DOUT() -
            /// <summary>
            /// Same pattern as TLAK, with the U_DOUT and DOUT rows and SetBit 245.
            /// </summary>
            private static void DOUT()
            {
                #region - definice -
                string param = "U_DOUT";
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "DOUT";
                // kontrola tester externího konektoru
                usb.SetBit(245, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void DOUT() -
            #region - private static void PWR() -
            /// <summary>
            /// Same pattern as TLAK, with the U_PWR and PWR rows and SetBit 246.
            /// </summary>
            private static void PWR()
            {
                #region - definice -
                string param = "U_PWR";
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "PWR";
                // kontrola tester externího konektoru
                usb.SetBit(246, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void PWR() -
            #region - private static void OUT12_IN_RS() -
            /// <summary>
            /// Same pattern as TLAK, with the U_OUT12_IN_RS and OUT12_IN_RS rows and SetBit 241.
            /// </summary>
            private static void OUT12_IN_RS()
            {
                #region - definice -
                string param = "U_OUT12_IN_RS";
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "OUT12_IN_RS";
                // kontrola tester externího konektoru
                usb.SetBit(241, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void OUT12_IN_RS() -
            #region - private static void OUT1_IN_RS_S() -
            /// <summary>
            /// Same pattern as TLAK, with the U_OUT1_IN_RS_S and OUT1_IN_RS_S rows and the same
            /// SetBit number, 243, that TLAK uses.
            /// </summary>
            private static void OUT1_IN_RS_S()
            {
                #region - definice -
                string param = "U_OUT1_IN_RS_S";
                Inicializace();
                frm.Uloz_do_table(param, GPT715A.Nastav(usb, GPT715A.ACWStanding.VOLTage, Convert.ToDouble(Hodnota(param))).ToString());
                if (!Stav(param)) throw new Exception("Nepodařilo se nastavit parametr");

                param = "OUT1_IN_RS_S";
                // kontrola tester externího konektoru
                usb.SetBit(243, OPERACE_TEST_PRISTROJE);
                #endregion - definice -
                #region - test -
                frm.Uloz_do_table(param, Test(usb, 100));
                #endregion - test -
            }
            #endregion - private static void OUT1_IN_RS_S() -
            #endregion TASK -
            // ============================================================================
        }
    }
}
