/*
 * Runs the parameter measurements for the rows of the results grid. Parametry opens the tester,
 * walks the selected rows and hands each parameter name to the routine that measures it, and its
 * finally block closes the tester. Each routine sets the tester's routing and mode, reads or
 * calibrates, stores results with frm.Uloz_do_table, and calls OdpojSignal to set every output
 * back to zero or DISCONNECT. Some routines check their stored values with Stav and throw on
 * failure, which ends the whole run.
 */
using System;
using System.Data;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class PSM_TALNELIO
        {
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable. This cast happens before the try
                // block, so Tester_Close is only reached once the table has been obtained.
                DataTable table = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter selects every row. Measurements run in the
                    // order Select returns the rows, not in the order of the case labels below.
                    DataRow[] rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to measure, the method returns before Tester_Open. The return
                    // is inside the try block, so the finally block still calls Tester_Close.
                    if (rows == null || rows.Length == 0)
                        return;
                    // The operation type picks the fallback name handed to GetPPZ along with the
                    // rows whose PARAMETR is 'PPZ'. It is PPZ405 when id_operace_input equals
                    // OPERACE_TEST_PRISTROJE and PPZ325 otherwise. Tester_Open receives the result
                    // of GetPPZ and 10.
                    if (frm.id_operace_input == OPERACE_TEST_PRISTROJE)
                        Tester_Open(GetPPZ(table.Select("PARAMETR = 'PPZ'"), "PPZ405"), 10);
                    else
                        Tester_Open(GetPPZ(table.Select("PARAMETR = 'PPZ'"), "PPZ325"), 10);
                    // An exception from any routine, including the Stav checks below, leaves this
                    // loop. The finally block then closes the tester, and the remaining rows stay
                    // unmeasured.
                    foreach (DataRow row in rows)
                    {
                        string parametr = row["PARAMETR"].ToString();
                        // Rows with an empty name are skipped. So are rows for which Namereno
                        // returns a non-empty string, so such rows are not measured again in this
                        // loop.
                        if (string.IsNullOrEmpty(parametr))
                            continue;
                        else if (!string.IsNullOrEmpty(Namereno(parametr)))
                            continue;
                        frm.Blikej_gridem(parametr);
                        // Several labels share one routine because that routine writes every
                        // parameter of its group itself. A group is therefore measured when the
                        // loop reaches any of its rows that Namereno does not report. Names
                        // without a label, such as the PPZ row, fall to default and are skipped.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "KALIBZ_21V":
                                KALIBZ_21V();
                                break;
                            case "U_TP10_11_MIN":
                            case "U_TP10_11_MAX":
                                U_TP10_11_MIN();
                                break;
                            case "KALIBZ0_10V":
                                KALIBZ0_10V();
                                break;
                            case "I_TP1_TP7Z_MIN":
                            case "I_TP1_TP7Z_MAX":
                            case "U_TP1_4_TP7Z_MIN":
                            case "U_TP1_4_TP7Z_MAX":
                            case "U_TP4_5_TP7Z_MIN":
                            case "U_TP4_5_TP7Z_MAX":
                            case "U_TP5_7_TP7Z_MIN":
                            case "U_TP5_7_TP7Z_MAX":
                                I_TP1_TP7Z_MIN();
                                break;
                            case "KALIBZ_21V_2":
                                KALIBZ_21V_2();
                                break;
                            case "U_TP7_3_TP6Z_MIN":
                            case "U_TP7_3_TP6Z_MAX":
                                U_TP7_3_TP6Z_MIN();
                                break;
                            case "KALIBZ_17V4":
                                KALIBZ_17V4();
                                break;
                            case "U_TP7_3_ON_MIN":
                            case "U_TP7_3_ON_MAX":
                            case "U_TP7_3_OFF_MIN":
                            case "U_TP7_3_OFF_MAX":
                                U_TP7_3_ON_MIN();
                                break;
                            case "KALIBZ0_14V6":
                                KALIBZ0_14V6();
                                break;
                            case "U_TP10_11_UH_0_MIN":
                            case "U_TP10_11_UH_0_MAX":
                            case "IVST_UH_0_MIN":
                            case "IVST_UH_0_MAX":
                                U_TP10_11_UH_0_MIN();
                                break;
                            case "KALIBZ0_10V1":
                                KALIBZ0_10V1();
                                break;
                            case "U_TP10_11_UL_0_MIN":
                            case "U_TP10_11_UL_0_MAX":
                            case "IVST_UL_0_MIN":
                            case "IVST_UL_0_MAX":
                                U_TP10_11_UL_0_MIN();
                                break;
                            case "U_TP10_11_UL_L_MIN":
                            case "U_TP10_11_UL_L_MAX":
                            case "IVST_UL_L_MIN":
                            case "IVST_UL_L_MAX":
                                U_TP10_11_UL_L_MIN();
                                break;
                            case "KALIBZ_5V2":
                                KALIBZ_5V2();
                                break;
                            case "U_TP12_11_MIN":
                            case "U_TP12_11_MAX":
                                U_TP12_11_MIN();
                                break;
                            case "PS_M_Iklid_MIN":
                            case "PS_M_Iklid_MAX":
                            case "PS_M_U_OUT_MIN":
                            case "PS_M_U_OUT_MAX":
                            case "PS_M_I_ZAT_MIN":
                            case "PS_M_I_ZAT_MAX":
                            case "PS_M_ZAT_U_OUT_MIN":
                            case "PS_M_ZAT_U_OUT_MAX":
                            case "PS_M_I_ZKRAT_MIN":
                            case "PS_M_I_ZKRAT_MAX":
                            case "PS_M_TEST_LED":
                                PS_M_Iklid_MIN();
                                break;
                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Sets BINNastav and ZNastav to zero, every MUX to DISCONNECT and every DMUX argument
            /// to 0. It then prints to the monitor and pauses 100 ms. Each routine below calls it
            /// before returning normally, so the next routine does not inherit that routine's
            /// routing.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.DISCONNECT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.DISCONNECT, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(100);
            }

            /// <summary>
            /// Applies the routing and ZNastav(12, 0) first, then BINNastav(0) and the ZATEZ_NAPETI
            /// mode, with a 100 ms pause after each group. Only then does KalibZ0q run with 1.3125,
            /// 12 and 0.012.
            /// </summary>
            private static void KALIBZ_21V()
            {
                string meritko = "KALIBZ_21V";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                ZNastav(12, 0);
                wait.ms(100);
                BINNastav(0);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(100);
                // The value returned by KalibZ0q is ignored. What gets stored is tester.Z0qKalib
                // after it is multiplied by 16 in place, and the scaled value stays on the tester
                // for any later reader. For example, a Z0qKalib of 1.3125 is stored as 21.
                tester.KalibZ0q(1.3125, 12, 0.012);
                tester.Z0qKalib *= 16;
                frm.Uloz_do_table(meritko, tester.Z0qKalib.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Takes one reading in ZATEZ_NAPETI mode and stores it multiplied by 16, the same
            /// factor the ZATEZ_NAPETI calibrations apply. For example, a raw reading of 0.75 is
            /// stored as 12.
            /// </summary>
            private static void U_TP10_11_MIN()
            {
                string meritko = "U_TP10_11_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
                BINNastav(16);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                ZNastav(12, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP10_11_MAX", value.ToString(), 3);
                OdpojSignal();
                // Stav is checked for both stored names after OdpojSignal, so the tester is
                // already reset when the exception is thrown. The exception stops Parametry's
                // loop, so no further parameter is measured.
                if (!Stav(meritko) || !Stav("U_TP10_11_MAX"))
                    throw new Exception("Nelze pokračovat v měření");
            }

            /// <summary>
            /// Calibrates at ZNastav(10, 0) in SNIMACE_NAPETI mode, with MUX2 on VE. Unlike the
            /// ZATEZ_NAPETI calibrations, the value KalibZ0q returns is what gets stored, and it is
            /// not multiplied by 16.
            /// </summary>
            private static void KALIBZ0_10V()
            {
                string meritko = "KALIBZ0_10V";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double kalibrovanaHodnota;
                kalibrovanaHodnota = tester.KalibZ0q(10, 10, 0.2);
                frm.Uloz_do_table(meritko, kalibrovanaHodnota.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Takes four readings under one ZNastav and BINNastav(224) setup. The first is in
            /// PROUD_OBVODY_ZAPORY mode; the other three are in ZATEZ_NAPETI mode while the third
            /// and seventh DMUX arguments step from 5/4 to 6/5 to 7/6. None of these readings is
            /// multiplied by 16, and there is no Stav check.
            /// </summary>
            private static void I_TP1_TP7Z_MIN()
            {
                string meritko = "I_TP1_TP7Z_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 5, 0, 0, 0, 4, 0);
                BINNastav(224);
                ZNastav(10, 0);
                MNastav(Tester.MERVST.PROUD_OBVODY_ZAPORY, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("I_TP1_TP7Z_MAX", value.ToString(), 3);

                meritko = "U_TP1_4_TP7Z_MIN";
                // Only the mode changes for this reading. The routing stays the same as for the
                // current reading.
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP1_4_TP7Z_MAX", value.ToString(), 3);

                meritko = "U_TP4_5_TP7Z_MIN";
                DMUXNastav(0, 0, 6, 0, 0, 0, 5, 0);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP4_5_TP7Z_MAX", value.ToString(), 3);

                meritko = "U_TP5_7_TP7Z_MIN";
                DMUXNastav(0, 0, 7, 0, 0, 0, 6, 0);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP5_7_TP7Z_MAX", value.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Repeats KALIBZ_21V step for step, with the same arguments, and stores the result
            /// under KALIBZ_21V_2. tester.Z0qKalib is again multiplied by 16 in place after
            /// KalibZ0q.
            /// </summary>
            private static void KALIBZ_21V_2()
            {
                string meritko = "KALIBZ_21V_2";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                ZNastav(12, 0);
                wait.ms(100);
                BINNastav(0);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(100);
                tester.KalibZ0q(1.3125, 12, 0.012);
                tester.Z0qKalib *= 16;
                frm.Uloz_do_table(meritko, tester.Z0qKalib.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Routes through MUX3 on V_CT rather than MUX2 and sets BINNastav(1792). It takes one
            /// reading in ZATEZ_NAPETI mode and stores it, multiplied by 16, under both names. As
            /// in U_TP10_11_MIN, a failed Stav check after OdpojSignal throws and ends the run.
            /// </summary>
            private static void U_TP7_3_TP6Z_MIN()
            {
                string meritko = "U_TP7_3_TP6Z_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.DISCONNECT, Tester.MUX3.V_CT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 0, 1, 0, 0, 7, 0);
                BINNastav(1792);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                ZNastav(12, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_TP6Z_MAX", value.ToString(), 3);
                OdpojSignal();
                if (!Stav(meritko) || !Stav("U_TP7_3_TP6Z_MAX"))
                    throw new Exception("Nelze pokračovat v měření");
            }

            /// <summary>
            /// Follows the same sequence as KALIBZ_21V, but with ZNastav(8.4, 0) and
            /// KalibZ0q(1.0875, 8.4, 0.012). A Z0qKalib of 1.0875 multiplied by 16 is stored as
            /// 17.4.
            /// </summary>
            private static void KALIBZ_17V4()
            {
                string meritko = "KALIBZ_17V4";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 3, 0, 0, 0, 2, 0);
                ZNastav(8.4, 0);
                wait.ms(100);
                BINNastav(0);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(100);
                tester.KalibZ0q(1.0875, 8.4, 0.012);
                tester.Z0qKalib *= 16;
                frm.Uloz_do_table(meritko, tester.Z0qKalib.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Takes two readings from one setup. The ON value comes from MCtiZ0Nastav with the
            /// name and its numeric arguments. The OFF value comes from a plain MCti afterwards,
            /// with no setup call in between, so it reads whatever state MCtiZ0Nastav leaves. Both
            /// values are multiplied by 16.
            /// </summary>
            private static void U_TP7_3_ON_MIN()
            {
                string meritko = "U_TP7_3_ON_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.DISCONNECT, Tester.MUX3.V_CT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 0, 1, 0, 0, 7, 0);
                BINNastav(1536);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                wait.ms(100);
                // ZNastav is applied only after the routing, BIN setting and mode are in place,
                // with 100 ms before it and 200 ms after.
                ZNastav(7.8, 0);
                wait.ms(200);
                double value;
                MCtiZ0Nastav(meritko, out value, 7.8, 10, 0.25, 3, 200);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_ON_MAX", value.ToString(), 3);
                // This check runs before the OFF reading and before OdpojSignal. On failure the
                // OFF rows stay unwritten, and the tester keeps the settings made here until
                // Tester_Close runs in Parametry's finally block.
                if (!Stav(meritko) || !Stav("U_TP7_3_ON_MAX"))
                    throw new Exception("Nelze pokračovat v měření");
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table("U_TP7_3_OFF_MIN", value.ToString(), 3);
                frm.Uloz_do_table("U_TP7_3_OFF_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates in the same form as KALIBZ0_10V, at 14.6, and stores the returned value
            /// unscaled. U_TP10_11_UH_0_MIN also runs at ZNastav(14.6, 0).
            /// </summary>
            private static void KALIBZ0_14V6()
            {
                string meritko = "KALIBZ0_14V6";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                ZNastav(14.6, 0);
                wait.ms(200);
                double kalibrovanaHodnota;
                kalibrovanaHodnota = tester.KalibZ0q(14.6, 14.6, 0.2);
                frm.Uloz_do_table(meritko, kalibrovanaHodnota.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// First stores a voltage reading multiplied by 16, taken in ZATEZ_NAPETI mode. Then,
            /// with the routing unchanged, it stores a current reading taken in PROUD_OBVODY_ZAPORY
            /// mode, unscaled. There is no Stav check, so a failing result here does not stop the
            /// run.
            /// </summary>
            private static void U_TP10_11_UH_0_MIN()
            {
                string meritko = "U_TP10_11_UH_0_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
                BINNastav(2176);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                ZNastav(14.6, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP10_11_UH_0_MAX", value.ToString(), 3);

                meritko = "IVST_UH_0_MIN";
                MNastav(Tester.MERVST.PROUD_OBVODY_ZAPORY, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("IVST_UH_0_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 10.1 in the same form as KALIBZ0_10V and stores the returned value
            /// unscaled. Both U_TP10_11_UL_0_MIN and U_TP10_11_UL_L_MIN run at ZNastav(10.1, 0).
            /// </summary>
            private static void KALIBZ0_10V1()
            {
                string meritko = "KALIBZ0_10V1";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 1, 0, 0, 0, 1, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                ZNastav(10.1, 0);
                wait.ms(200);
                double namerenaHodnota;
                namerenaHodnota = tester.KalibZ0q(10.1, 10.1, 0.2);
                frm.Uloz_do_table(meritko, namerenaHodnota.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Takes the same two readings as U_TP10_11_UH_0_MIN, including BINNastav(2176), but
            /// with ZNastav(10.1, 0) in place of 14.6.
            /// </summary>
            private static void U_TP10_11_UL_0_MIN()
            {
                string meritko = "U_TP10_11_UL_0_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
                BINNastav(2176);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                ZNastav(10.1, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP10_11_UL_0_MAX", value.ToString(), 3);

                meritko = "IVST_UL_0_MIN";
                MNastav(Tester.MERVST.PROUD_OBVODY_ZAPORY, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("IVST_UL_0_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Identical to U_TP10_11_UL_0_MIN except that MUX1 is also set to V_1_4 and the second
            /// DMUX argument is 1 instead of 0.
            /// </summary>
            private static void U_TP10_11_UL_L_MIN()
            {
                string meritko = "U_TP10_11_UL_L_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.V_1_4, Tester.MUX2.V_CT, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 1, 4, 0, 0, 0, 3, 0);
                BINNastav(2176);
                MNastav(Tester.MERVST.ZATEZ_NAPETI, 0);
                ZNastav(10.1, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP10_11_UL_L_MAX", value.ToString(), 3);

                meritko = "IVST_UL_L_MIN";
                MNastav(Tester.MERVST.PROUD_OBVODY_ZAPORY, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("IVST_UL_L_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates with KalibZ1q rather than KalibZ0q, under ZNastav(0, 3.8), passing 5.2,
            /// 3.8 and 0.2. The returned value is stored unscaled.
            /// </summary>
            private static void KALIBZ_5V2()
            {
                string meritko = "KALIBZ_5V2";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                ZNastav(0, 3.8);
                wait.ms(100);
                double kalibrovanaHodnota;
                kalibrovanaHodnota = tester.KalibZ1q(5.2, 3.8, 0.2);

                frm.Uloz_do_table(meritko, kalibrovanaHodnota.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Reads once at ZNastav(0, 3.8), the setting KALIBZ_5V2 calibrates at. Here ZNastav is
            /// applied before the routing, and the SNIMACE_NAPETI reading is stored unscaled under
            /// both names.
            /// </summary>
            private static void U_TP12_11_MIN()
            {
                string meritko = "U_TP12_11_MIN";
                ZNastav(0, 3.8);
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.V_1_4, Tester.MUX2.DISCONNECT, Tester.MUX3.VE, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 2, 0, 3, 0, 0, 3, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP12_11_MAX", value.ToString(), 3);
                OdpojSignal();
            }
        }
    }
}
