/*
 * Runs a selected set of measurements on a board held in a test fixture and writes each result
 * into the parameter table behind the form's grid. Parametry opens the tester and checks that a
 * board is present with CekejDeska. It then walks the selected rows and passes each parameter name
 * to a routine that sets the BIN, MUX, DMUX, meter and ZNastav outputs, takes readings with MCti
 * or CekejNaIntervalPrumerMin, and stores them with Uloz_do_table. Each measurement routine writes
 * both the MIN and the MAX name of every value it measures, often for several values at once, and
 * the dispatcher skips rows whose Namereno result is already non-empty. Tester settings are shared
 * static state: each measurement routine sets them at its start, and its later steps rely on what
 * the earlier steps left switched.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using System.Management;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {
        #region picoElcor3_d_opt_snimac_pulsu

        /// <summary>
        /// Holds no fields: all the state it uses lives in Testy, meaning the form reference frm
        /// and the tester calls. The private routines here are reached only through Parametry.
        /// </summary>
        public static class picoElcor3_d_opt_snimac_pulsu
        {
            /// <summary>
            /// Returns nothing; its results are the values the called routines write into the grid
            /// table. A group of parameters is measured when the first of its names is reached in
            /// table order.
            /// </summary>
            public static void Parametry()
            {
                // The cast sits outside the try, so a DataSource that is not a DataTable throws
                // InvalidCastException before the tester is touched.
                DataTable parametry = (DataTable)Testy.frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows with TESTUJ = 1 are taken; when it
                    // is hidden, the empty filter string makes DataTable.Select return every row.
                    DataRow[] rows = parametry.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // When nothing is selected, no measurement is made; the return still passes
                    // through the finally block.
                    if (rows == null || rows.Length.Equals(0)) return;
                    // Must come before any tester call below. Its counterpart Tester_Close is in
                    // the finally block, so any exception thrown from here on still reaches it.
                    Testy.Tester_Open("PPZ264", 10);
                    // A failed board check throws instead of returning, so no row is measured. The
                    // finally block then calls Tester_Close, and the caller receives the exception
                    // after the message has been printed to the monitor.
                    if (!CekejDeska())
                    {
                        Testy.MonitorPrint("\r\nDPS nebo plochý vodič nezaložen");
                        throw new Exception("DPS nebo plochý vodič nezaložen");
                    }
                    foreach (DataRow row in rows)
                    {
                        String parametr = row["PARAMETR"].ToString();
                        // Empty names are skipped, and so is any name whose Namereno result is
                        // non-empty. As long as Namereno reports what Uloz_do_table stored, this
                        // stops a group from being measured twice. For example, U_OUT_EXT writes
                        // all twelve U_OUT*_EXT_* names for whichever of them comes first, so the
                        // rows for the other eleven are then skipped.
                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr))) { continue; }
                        // Called before the switch, so it also runs for names that fall to the
                        // default branch.
                        Testy.frm.Blikej_gridem(parametr);
                        // Any MIN or MAX name of a group calls the same routine, which measures
                        // and stores the whole group regardless of which name triggered it.
                        switch (parametr)
                        {
                            // The three identification names share one Testy call. They and
                            // VER_DPS are handled in Testy, not by the routines of this class.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                break;
                            case "VER_DPS":
                                Testy.VER_DPS();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                            case "U_MB1_MIN":
                            case "U_MB1_MAX":
                                U_MB1();
                                break;
                            case "U_OUT1_EXT_OFF_MIN":
                            case "U_OUT1_EXT_OFF_MAX":
                            case "U_OUT2_EXT_OFF_MIN":
                            case "U_OUT2_EXT_OFF_MAX":
                            case "U_OUT3_EXT_OFF_MIN":
                            case "U_OUT3_EXT_OFF_MAX":
                            case "U_OUT1_EXT_ON_MIN":
                            case "U_OUT1_EXT_ON_MAX":
                            case "U_OUT2_EXT_ON_MIN":
                            case "U_OUT2_EXT_ON_MAX":
                            case "U_OUT3_EXT_ON_MIN":
                            case "U_OUT3_EXT_ON_MAX":
                                U_OUT_EXT();
                                break;
                            case "U_OUT1_IN1_ZO_MIN":
                            case "U_OUT1_IN1_ZO_MAX":
                            case "U_OUT2_IN1_ZO_MIN":
                            case "U_OUT2_IN1_ZO_MAX":
                            case "U_OUT3_IN1_ZO_MIN":
                            case "U_OUT3_IN1_ZO_MAX":
                            case "U_OUT1_IN2_ZO_MIN":
                            case "U_OUT1_IN2_ZO_MAX":
                            case "U_OUT2_IN2_ZO_MIN":
                            case "U_OUT2_IN2_ZO_MAX":
                            case "U_OUT3_IN2_ZO_MIN":
                            case "U_OUT3_IN2_ZO_MAX":
                            case "U_OUT1_IN3_ZO_MIN":
                            case "U_OUT1_IN3_ZO_MAX":
                            case "U_OUT2_IN3_ZO_MIN":
                            case "U_OUT2_IN3_ZO_MAX":
                            case "U_OUT3_IN3_ZO_MIN":
                            case "U_OUT3_IN3_ZO_MAX":
                                U_OUT_IN_ZO();
                                break;
                            case "U_OUTIN1_15_MIN":
                            case "U_OUTIN1_15_MAX":
                            case "U_OUTIN2_15_MIN":
                            case "U_OUTIN2_15_MAX":
                            case "U_OUTIN3_15_MIN":
                            case "U_OUTIN3_15_MAX":
                                U_OUTIN_15();
                                break;
                            case "U_OUTIN1_16_MIN":
                            case "U_OUTIN1_16_MAX":
                            case "U_OUTIN2_16_MIN":
                            case "U_OUTIN2_16_MAX":
                            case "U_OUTIN3_16_MIN":
                            case "U_OUTIN3_16_MAX":
                                U_OUTIN_16();
                                break;
                            case "R11_MIN":
                            case "R11_MAX":
                                R11();
                                break;
                            case "U_OUTIN1_22_ON_MIN":
                            case "U_OUTIN1_22_ON_MAX":
                            case "U_OUTIN2_22_ON_MIN":
                            case "U_OUTIN2_22_ON_MAX":
                            case "U_OUTIN3_22_ON_MIN":
                            case "U_OUTIN3_22_ON_MAX":
                            case "U_OUTIN1_22_OFF_MIN":
                            case "U_OUTIN1_22_OFF_MAX":
                            case "U_OUTIN2_22_OFF_MIN":
                            case "U_OUTIN2_22_OFF_MAX":
                            case "U_OUTIN3_22_OFF_MIN":
                            case "U_OUTIN3_22_OFF_MAX":
                                U_OUTIN_22();
                                break;
                            case "U_OUTIN1_20_ON_MIN":
                            case "U_OUTIN1_20_ON_MAX":
                            case "U_OUTIN2_20_ON_MIN":
                            case "U_OUTIN2_20_ON_MAX":
                            case "U_OUTIN3_20_ON_MIN":
                            case "U_OUTIN3_20_ON_MAX":
                            case "U_OUTIN1_20_OFF_MIN":
                            case "U_OUTIN1_20_OFF_MAX":
                            case "U_OUTIN2_20_OFF_MIN":
                            case "U_OUTIN2_20_OFF_MAX":
                            case "U_OUTIN3_20_OFF_MIN":
                            case "U_OUTIN3_20_OFF_MAX":
                                U_OUTIN_20();
                                break;
                            // Names not listed here are skipped without any tester access, and
                            // this method stores nothing for them.
                            default:
                                continue;
                        };
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return and when an exception
                    // escapes, so Tester_Close is called in every case.
                    Testy.Tester_Close();
                }
                return;
            }

            /// <summary>
            /// Checks for a board with a single MCti reading over a dedicated routing. It leaves
            /// BIN and ZNastav as they are, and takes the reading directly after the setup calls
            /// with no wait.
            /// </summary>
            private static bool CekejDeska()
            {
                Double MERVSTvst = 0;
                // The path uses MUX4 on svod6V and MUX6 on V1_SVOD_DOWN, with the seventh DMUX
                // channel set to 1; the meter is then put on svod_vstup_Up.
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.svod6V, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.V1_SVOD_DOWN, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                Testy.MNastav(Tester.MERVST.svod_vstup_Up, 0);
                Testy.MCti(out MERVSTvst);
                // Only a reading strictly below 20 counts as a board being present; 20 or more
                // makes Parametry throw.
                return MERVSTvst < 20;
            }

            /// <summary>
            /// Measures one value with every MUX disconnected, all DMUX channels at 0 and BIN
            /// cleared, the meter on Napajeni and ZNastav at 2.8, 2.8.
            /// </summary>
            private static void IKL()
            {
                String parametr = "IKL_MIN";
                Double MERVSTvst = 0;
                Testy.BINNastav(0x00);
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.MUX4_ODPOJ, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.Napajeni, 0);

                Testy.ZNastav(2.8, 2.8);
                // The value comes from CekejNaIntervalPrumerMin rather than a single MCti. U_MB1
                // calls it with the same arguments except 3000 in place of 20000.
                Testy.CekejNaIntervalPrumerMin(parametr, out MERVSTvst, 3, 100, 20000, 500);
                // Both the MIN and the MAX row get the identical number, and the same holds in
                // every routine below.
                Testy.frm.Uloz_do_table(parametr, MERVSTvst.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_MAX", MERVSTvst.ToString(), 3);
            }


            /// <summary>
            /// Same sequence as IKL, but the reading is routed through MB1_BUFF_OUT_1VST on MUX0
            /// and svod6V on MUX6. The first DMUX channel is at 6 and the meter is on
            /// svod_napajeni_meric.
            /// </summary>
            private static void U_MB1()
            {
                String parametr = "U_MB1_MIN";
                Double MERVSTvst = 0;
                Testy.BINNastav(0x00);
                Testy.MUXNastav(Tester.MUX0.MB1_BUFF_OUT_1VST, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.MUX4_ODPOJ, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                Testy.ZNastav(2.8, 2.8);
                Testy.CekejNaIntervalPrumerMin(parametr, out MERVSTvst, 3, 100, 3000, 500);
                Testy.frm.Uloz_do_table(parametr, MERVSTvst.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB1_MAX", MERVSTvst.ToString(), 3);
            }

            /// <summary>
            /// Measures the three outputs in two states. In the OFF half the supply is read once
            /// through svod6V, each output is then read through V2_SVOD_UP, and supply minus output
            /// is stored. In the ON half the outputs are read through MB1_BUFF_OUT_1VST after
            /// ZNastav is dropped to 0, 0 and raised again with BIN at 0x70. The first DMUXNastav
            /// argument is stepped 0, 1, 2 for OUT1, OUT2 and OUT3 in both halves.
            /// </summary>
            private static void U_OUT_EXT()
            {
                //U_OUT1_EXT_OFF
                String parametr = "U_OUT1_EXT_OFF_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                // The 200 passed to wait.ms after each switch is twice the 100 used by the other
                // difference routines.
                int cekani = 200;
                Testy.BINNastav(0x00); //testerovy vstupy do log "0"
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                // Only the first ZNastav argument is 2.8 here, while U_OUT_IN_ZO uses 2.8, 2.8 for
                // the same kind of reading.
                Testy.ZNastav(2.8, 0);
                Testy.wait.ms(cekani);
                // This single supply reading is reused for all three OFF differences, so OUT2 and
                // OUT3 are compared against the value read before OUT1.
                Testy.MCti(out napajeni);

                // MUX6 returns to disconnected and MUX0 moves to V2_SVOD_UP. MUX4 stays on
                // pripOUT3 and the meter keeps svod_napajeni_meric.
                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                // Example: napajeni 2.80 and an output reading of 2.75 give 0.05, written to both
                // OFF_MIN and OFF_MAX of that output. A reading above the supply gives a negative
                // value.
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_EXT_OFF_MAX", rozdil.ToString(), 3);

                //U_OUT2_EXT_OFF
                parametr = "U_OUT2_EXT_OFF_MIN";
                // Only the first DMUX channel changes, to 1; all MUX settings from the OUT1 step
                // are kept.
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_EXT_OFF_MAX", rozdil.ToString(), 3);

                //U_OUT3_EXT_OFF
                parametr = "U_OUT3_EXT_OFF_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_EXT_OFF_MAX", rozdil.ToString(), 3);

                //U_OUT1_EXT_ON
                parametr = "U_OUT1_EXT_ON_MIN";
                // The ON half reroutes to MB1_BUFF_OUT_1VST and svod6V and clears the fifth DMUX
                // channel that the OFF half held at 1. MNastav is not called again, so the meter
                // stays on svod_napajeni_meric.
                Testy.MUXNastav(Tester.MUX0.MB1_BUFF_OUT_1VST, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.MUX4_ODPOJ, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // BIN is changed before the ZNastav cycle below, so the drop to 0, 0 and the
                // return to 2.8, 0 both happen with 0x70 applied.
                Testy.BINNastav(0x70);

                Testy.ZNastav(0, 0);
                Testy.wait.ms(cekani);
                Testy.ZNastav(2.8, 0);
                Testy.wait.ms(cekani);

                Testy.MCti(out MERVSTvst);
                // ON values are the raw MCti reading, not a difference from a supply reading as in
                // the OFF half, so the OFF and ON limits in the table refer to different
                // quantities.
                Testy.frm.Uloz_do_table(parametr, MERVSTvst.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_EXT_ON_MAX", MERVSTvst.ToString(), 3);

                //U_OUT2_EXT_ON
                parametr = "U_OUT2_EXT_ON_MIN";
                // The ON steps for OUT2 and OUT3 only move the first DMUX channel; ZNastav is not
                // cycled again.
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                Testy.frm.Uloz_do_table(parametr, MERVSTvst.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_EXT_ON_MAX", MERVSTvst.ToString(), 3);

                //U_OUT3_EXT_ON
                parametr = "U_OUT3_EXT_ON_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                Testy.frm.Uloz_do_table(parametr, MERVSTvst.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_EXT_ON_MAX", MERVSTvst.ToString(), 3);
            }

            /// <summary>
            /// For each of three BIN patterns (0x102, 0x104, 0x108), reads outputs 1 to 3 by
            /// stepping the first DMUX channel 0, 1, 2, and stores supply minus output under the
            /// matching OUTn_INm name. The supply is read once at the start, with BIN already at
            /// 0x102, and reused for all nine differences.
            /// </summary>
            private static void U_OUT_IN_ZO()
            {
                //U_OUT1_IN1_ZO
                String parametr = "U_OUT1_IN1_ZO_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                int cekani = 100;
                // The three patterns share 0x100 and differ in one low bit: 0x02, 0x04 or 0x08,
                // which the code pairs with IN1, IN2 and IN3 respectively.
                Testy.BINNastav(0x102);
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(cekani);
                Testy.MCti(out napajeni);

                // No DMUXNastav follows this switch, so the DMUX settings made before the supply
                // reading (first channel 0, fifth channel 1) also select OUT1 for the first
                // difference.
                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                // Example: a supply of 2.81 and an output of 0.12 give 2.69 for U_OUT1_IN1_ZO_MIN
                // and _MAX.
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN1_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT2_IN1_ZO
                parametr = "U_OUT2_IN1_ZO_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN1_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT3_IN1_ZO
                parametr = "U_OUT3_IN1_ZO_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN1_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT1_IN2_ZO
                parametr = "U_OUT1_IN2_ZO_MIN";
                // After the BIN change, the first DMUX channel has to be set back to 0, because
                // the OUT3 step of the previous pattern left it at 2.
                Testy.BINNastav(0x104);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN2_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT2_IN2_ZO
                parametr = "U_OUT2_IN2_ZO_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN2_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT3_IN2_ZO
                parametr = "U_OUT3_IN2_ZO_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN2_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT1_IN3_ZO
                parametr = "U_OUT1_IN3_ZO_MIN";
                // Same step as for IN2, with the next bit of the pattern.
                Testy.BINNastav(0x108);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT1_IN3_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT2_IN3_ZO
                parametr = "U_OUT2_IN3_ZO_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT2_IN3_ZO_MAX", rozdil.ToString(), 3);

                //U_OUT3_IN3_ZO
                parametr = "U_OUT3_IN3_ZO_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUT3_IN3_ZO_MAX", rozdil.ToString(), 3);
            }

            /// <summary>
            /// Uses one setup with BIN 0x0F and ZNastav 2.8, 1.5 and takes one supply reading. It
            /// then stores three differences for OUTIN1 to OUTIN3, selected by the first DMUX
            /// channel 0, 1, 2.
            /// </summary>
            private static void U_OUTIN_15()  //nerozlisuje to mezi in a out, takze staci jednou
            {
                //U_OUTIN1
                String parametr = "U_OUTIN1_15_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                int cekani = 100;
                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                Testy.ZNastav(2.8, 1.5);
                Testy.wait.ms(cekani);
                Testy.MCti(out napajeni);

                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_15_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_15_MIN";
                // OUTIN2 and OUTIN3 reuse the OUTIN1 supply reading; only the first DMUX channel
                // changes between them.
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_15_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_15_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_15_MAX", rozdil.ToString(), 3);
            }

            /// <summary>
            /// Follows the same sequence as U_OUTIN_15 and writes the _16 names.
            /// </summary>
            private static void U_OUTIN_16()  //nerozlisuje to mezi in a out, takze staci jednou
            {
                //U_OUTIN1
                String parametr = "U_OUTIN1_16_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                int cekani = 100;
                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                // The second ZNastav argument, 1.6 instead of 1.5, is the only setting that
                // differs from U_OUTIN_15.
                Testy.ZNastav(2.8, 1.6);
                Testy.wait.ms(cekani);
                Testy.MCti(out napajeni);

                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_16_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_16_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_16_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_16_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_16_MAX", rozdil.ToString(), 3);
            }

            /// <summary>
            /// Derives a ratio from two readings over one routing: MB1_BUFF_OUT_1VST, Rdelt and
            /// R180, with the first DMUX channel at 6. The first reading uses the meter on
            /// svod_napajeni_meric and the second uses it on svod_napajeni_vst_out.
            /// </summary>
            private static void R11()
            {
                string parametr = "R11_MIN";
                Double napRdelt = 0;
                Double napR180 = 0;
                int cekani = 100;
                Testy.BINNastav(0x00);
                Testy.MUXNastav(Tester.MUX0.MB1_BUFF_OUT_1VST, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.Rdelt, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.MUX4_ODPOJ, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.R180, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(cekani);
                Testy.MCti(out napRdelt);

                // The routing and ZNastav stay as set; only the meter selection changes between
                // the two readings.
                Testy.MNastav(Tester.MERVST.svod_napajeni_vst_out, 0);
                Testy.MCti(out napR180);
                // Example: napRdelt 1.2 and napR180 -0.4 give 1.2 / 0.4 = 3. The absolute value
                // makes the sign of napR180 irrelevant, so the result takes the sign of napRdelt.
                // A zero napR180 gives an infinity, or NaN when both are zero, and that is what
                // ToString stores.
                double odpor = napRdelt / Math.Abs(napR180);
                // The third Uloz_do_table argument is 0 here, while every voltage routine passes
                // 3.
                Testy.frm.Uloz_do_table(parametr, odpor.ToString(), 0);
                Testy.frm.Uloz_do_table("R11_MAX", odpor.ToString(), 0);
            }

            /// <summary>
            /// Uses BIN 0x10E for the ON half and BIN 0x00 for the OFF half, with outputs stepped
            /// by the first DMUX channel. One supply reading under ZNastav 2.8, 2.8 serves all six
            /// differences.
            /// </summary>
            private static void U_OUTIN_22()
            {
                //U_OUTIN1 ON
                String parametr = "U_OUTIN1_22_ON_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                int cekani = 100;
                // The supply reading below is taken with 0x10E already applied.
                Testy.BINNastav(0x10E);
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(cekani);
                Testy.MCti(out napajeni);

                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_22_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_22_ON_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_22_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_22_ON_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_22_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN1 OFF
                parametr = "U_OUTIN1_22_OFF_MIN";
                // The OFF half only clears BIN and steps the DMUX channel again. No new supply
                // reading is taken, so the value read during the ON setup is still used.
                Testy.BINNastav(0x00); //testerovy vstupy do log "0"
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_22_OFF_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_22_OFF_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_22_OFF_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_22_OFF_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);

                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_22_OFF_MAX", rozdil.ToString(), 3);
            }

            /// <summary>
            /// Unlike the other difference routines, the supply is read with BIN at 0x00 and
            /// ZNastav 2.8, 2, and BIN is set to 0x0F only afterwards for the ON readings. OUTIN3
            /// ON uses 0x09, and the OFF readings use 0x00 again.
            /// </summary>
            private static void U_OUTIN_20() //nerozlisuje to mezi in a out, takze staci jednou
            {
                //U_OUTIN1 ON
                String parametr = "U_OUTIN1_20_ON_MIN";
                Double MERVSTvst = 0;
                Double napajeni = 0;
                Double rozdil = 0;
                int cekani = 100;
                Testy.BINNastav(0x00); //testerovy vstupy do log "0"
                Testy.MUXNastav(Tester.MUX0.MUX0_ODPOJ, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.svod6V, Tester.MUX7.MUX7_ODPOJ);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.svod_napajeni_meric, 0);

                Testy.ZNastav(2.8, 2);
                Testy.wait.ms(cekani);
                Testy.MCti(out napajeni);

                // Because BIN changes after the supply reading, napajeni is taken with the tester
                // inputs at 0, while the ON readings are taken with 0x0F applied.
                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.V2_SVOD_UP, Tester.MUX1.MUX1_ODPOJ, Tester.MUX2.MUX2_ODPOJ, Tester.MUX3.MUX3_ODPOJ, Tester.MUX4.pripOUT3, Tester.MUX5.MUX5_ODPOJ, Tester.MUX6.MUX6_ODPOJ, Tester.MUX7.MUX7_ODPOJ);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_20_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_20_ON_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_20_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_20_ON_MIN";
                // 0x09 keeps bits 0x01 and 0x08 of the 0x0F pattern and clears 0x02 and 0x04. It
                // applies only to the OUTIN3 ON reading.
                Testy.BINNastav(0x09);
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_20_ON_MAX", rozdil.ToString(), 3);

                //U_OUTIN1 OFF
                parametr = "U_OUTIN1_20_OFF_MIN";
                // Back to BIN 0x00 with the same supply value, as in the OFF half of U_OUTIN_22.
                Testy.BINNastav(0x00); //testerovy vstupy do log "0"
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN1_20_OFF_MAX", rozdil.ToString(), 3);

                //U_OUTIN2
                parametr = "U_OUTIN2_20_OFF_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN2_20_OFF_MAX", rozdil.ToString(), 3);

                //U_OUTIN3
                parametr = "U_OUTIN3_20_OFF_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(cekani);
                Testy.MCti(out MERVSTvst);
                rozdil = napajeni - MERVSTvst;
                Testy.frm.Uloz_do_table(parametr, rozdil.ToString(), 3);
                Testy.frm.Uloz_do_table("U_OUTIN3_20_OFF_MAX", rozdil.ToString(), 3);
            }
        }
        #endregion
    }
}
