/*
 * Runs the parameter measurements selected in the form's grid against a board in a tester fixture.
 * Parametry reads the rows to test, opens the tester and a second connection, and maps each
 * parameter name to a measurement routine; the tester is closed in a finally block however the
 * loop ends. Each routine connects signals with MUXNastav and DMUXNastav, sets a BIN word, a meter
 * mode with MNastav and source values with ZNastav, waits for readings to settle, then reads with
 * MCti or a calibration helper and writes results into the grid table through frm.Uloz_do_table.
 * Every routine here ends with OdpojSignal, which zeroes and disconnects everything, so the next
 * routine starts from an idle fixture.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class PS_M1_d_zakladni
        {
            /// <summary>
            /// Walks the grid rows and runs each row's routine. Many rows share one routine, and
            /// that routine writes results for all of them in one pass. An exception from a routine
            /// leaves the loop, skips the rows still pending, and reaches the caller once the
            /// finally block has run.
            /// </summary>
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable. If the cast fails, the exception is
                // thrown before the try block, so Tester_Close is not called.
                DataTable Tabule = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are chosen.
                    // Otherwise the filter is an empty string, and DataTable.Select returns every
                    // row.
                    DataRow[] Data = Tabule.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows chosen, the method returns before any connection is opened, but
                    // the finally block still calls Tester_Close.
                    if (Data == null || Data.Length.Equals(0)) return;

                    // Both connections are opened once, before the loop, and every routine called
                    // below uses them.
                    Tester_Open("PPZ324", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow S in Data)
                    {
                        // The PARAMETR cell gives the parameter name, and the switch below matches
                        // it case-sensitively.
                        string test = S["PARAMETR"].ToString();

                        // Rows with an empty name are skipped. Rows for which Namereno returns a
                        // non-empty string are skipped too, so a row filled by an earlier grouped
                        // routine is not measured again.
                        if (string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;
                        frm.Blikej_gridem(test);

                        // A name that matches no case does nothing, and the loop goes on. Cases
                        // that call a routine named after another parameter depend on that routine
                        // storing a value under their own name as well.
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                // The three identification names share one call to Tester_identif.
                                Tester_identif();
                                break;
                            case "VER_DPS": VER_DPS(); break;
                            case "KALIBZ1P_10V": KALIBZ1P_10V(); break;
                            case "U_Z1_P_MIN": U_Z1_P_MIN(); break;
                            // Example: a U_Z1_P_MAX row reaches U_Z1_P_MIN, which stores the same
                            // reading under U_Z1_P_MIN and U_Z1_P_MAX.
                            case "U_Z1_P_MAX": U_Z1_P_MIN(); break;
                            case "U_Z1_N_MIN": U_Z1_N_MIN(); break;
                            case "U_Z1_N_MAX": U_Z1_N_MIN(); break;
                            case "KALIBZ1P_7V": KALIBZ1P_7V(); break;
                            case "I_TP1_TP6Z_MIN": I_TP1_TP6Z_MIN(); break;
                            case "I_TP1_TP6Z_MAX": I_TP1_TP6Z_MIN(); break;
                            // The U_TP1_2_TP6Z rows also go to I_TP1_TP6Z_MIN, which reads current
                            // first and then voltage on the same wiring.
                            case "U_TP1_2_TP6Z_MIN": I_TP1_TP6Z_MIN(); break;
                            case "U_TP1_2_TP6Z_MAX": I_TP1_TP6Z_MIN(); break;
                            case "KALIBZ1P_10V_2": KALIBZ1P_10V_2(); break;
                            case "I_TP7_TP10Z_MIN": I_TP7_TP10Z_MIN(); break;
                            case "I_TP7_TP10Z_MAX": I_TP7_TP10Z_MIN(); break;
                            case "U_TP7_10_TP10Z_MIN": I_TP7_TP10Z_MIN(); break;
                            case "U_TP7_10_TP10Z_MAX": I_TP7_TP10Z_MIN(); break;
                            case "U_TP13_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP13_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP16_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP16_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP19_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP19_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP25_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP25_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP32_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP32_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP37_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP37_39_0_MAX": U_TP13_39_0_MIN(); break;
                            case "U_TP40_39_0_MIN": U_TP13_39_0_MIN(); break;
                            case "U_TP40_39_0_MAX": U_TP13_39_0_MIN(); break;
                            // The I_TP7_0 rows go to U_TP13_39_0_MIN. Its run ends with a check
                            // that can throw and end the whole loop.
                            case "I_TP7_0_MIN": U_TP13_39_0_MIN(); break;
                            case "I_TP7_0_MAX": U_TP13_39_0_MIN(); break;
                            case "KALIBZ0_10V": KALIBZ0_10V(); break;
                            // KALIBZ1P_6V has no routine of its own. KALIBZ0_10V produces it as
                            // its second step.
                            case "KALIBZ1P_6V": KALIBZ0_10V(); break;
                            case "U_TP19_39_TP20Z_ON_MIN": U_TP19_39_TP20Z_ON_MIN(); break;
                            case "U_TP19_39_TP20Z_ON_MAX": U_TP19_39_TP20Z_ON_MIN(); break;
                            case "U_TP19_39_TP20Z_OFF_MIN": U_TP19_39_TP20Z_ON_MIN(); break;
                            case "U_TP19_39_TP20Z_OFF_MAX": U_TP19_39_TP20Z_ON_MIN(); break;
                            case "U_TP19_39_TP21Z_ON_MIN": U_TP19_39_TP21Z_ON_MIN(); break;
                            case "U_TP19_39_TP21Z_ON_MAX": U_TP19_39_TP21Z_ON_MIN(); break;
                            case "U_TP19_39_TP21Z_OFF_MIN": U_TP19_39_TP21Z_ON_MIN(); break;
                            case "U_TP19_39_TP21Z_OFF_MAX": U_TP19_39_TP21Z_ON_MIN(); break;
                            case "KALIBZ1P_3V": KALIBZ1P_3V(); break;
                            case "U_TP37_39_TP34Z_OFF": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP26_39_TP34Z_H_MIN": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP26_39_TP34Z_H_MAX": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP34Z_H_MIN": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP34Z_H_MAX": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP26_39_TP34Z_L": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP34Z_L": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP33_39_TP27Z_H_MIN": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP33_39_TP27Z_H_MAX": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP27Z_H_MIN": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP27Z_H_MAX": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP33_39_TP27Z_L": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP37_39_TP27Z_L": U_TP37_39_TP34Z_OFF(); break;
                            case "U_TP23_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP23_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP30_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP30_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP22_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP22_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP29_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP29_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP24_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP24_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP31_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP31_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP26_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP26_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP33_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP33_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP27_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP27_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP34_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP34_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP28_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP28_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP35_39_0_MIN": U_TP23_39_0_MIN(); break;
                            case "U_TP35_39_0_MAX": U_TP23_39_0_MIN(); break;
                            case "U_TP19_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP19_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP19_25_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP19_25_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP23_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP23_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP22_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP22_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP24_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP24_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP27_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP27_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP37_39_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP37_39_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "I_TP7_TP29Z_L_MIN": U_TP19_39_TP29Z_L_MIN(); break;
                            case "I_TP7_TP29Z_L_MAX": U_TP19_39_TP29Z_L_MIN(); break;
                            case "U_TP19_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP19_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP19_25_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP19_25_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP32_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP32_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP30_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP30_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP29_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP29_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP31_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP31_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP34_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP34_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP37_39_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "U_TP37_39_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "I_TP7_TP22Z_L_MIN": U_TP19_39_TP22Z_L_MIN(); break;
                            case "I_TP7_TP22Z_L_MAX": U_TP19_39_TP22Z_L_MIN(); break;
                            case "KALIBZ1P_13V": KALIBZ1P_13V(); break;
                            case "U_Z22_Z23_MIN": U_Z22_Z23_MIN(); break;
                            case "U_Z22_Z23_MAX": U_Z22_Z23_MIN(); break;
                        }
                    }

                }
                finally
                {
                    // Runs on the early return, on normal completion and when a routine throws.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Brings the fixture back to idle between routines: zero sources, BIN word 0, every
            /// MUX at NC and every DMUX at 0, then a message on the monitor.
            /// </summary>
            static void OdpojSignal()
            {
                // The sources are set to zero first, and the fixture waits 300 ms before the BIN
                // word and the routing are released.
                ZNastav(0, 0);
                wait.ms(300);
                BINNastav(0);
                
                // Every multiplexer is set to NC, so nothing stays connected for the next routine.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Logs a separator and the message "Napájení vypnuto" to the monitor output.
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause is the last step, so the next routine starts after it.
                wait.ms(200);
            }

            /// <summary>
            /// Calibrates at 10 V. The second ZNastav value is 10, and KalibZ1 gets the same 10
            /// with 0.2. The value it returns is stored under KALIBZ1P_10V.
            /// </summary>
            static void KALIBZ1P_10V()
            {
                string test = "KALIBZ1P_10V";
                // In this file, each multiplexer that is not NC has a non-zero DMUX entry at the
                // same index. Here MUX3 goes with DMUX entry 3 = 2, and MUX6 with entry 6 = 6.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);

                // Meter mode AKTIVNIUZEMNENI is set before the source is switched on, and the
                // fixture waits 200 ms before KalibZ1 runs.
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                ZNastav(0, 10);
                wait.ms(200);
                double out_PV = KalibZ1(10, 0.2);

                frm.Uloz_do_table(test, out_PV.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Reads one voltage with BIN word 0x90 and direct-input mode. The reading is scaled by
            /// 16, then the same scaled value is stored under both U_Z1_P_MIN and U_Z1_P_MAX.
            /// </summary>
            static void U_Z1_P_MIN()
            {
                string test = "U_Z1_P_MIN";
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.VA7F_1, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                BINNastav(0x90);
                MNastav(Tester.MERVST.PRIAMYVSTUP, 0);
                ZNastav(0, 10);
                wait.ms(200);
                double mez;
                MCti(out mez);
                // Only this pair and the U_Z1_N pair multiply the raw reading by 16. For example,
                // a raw 0.5 is stored as 8.
                mez *= 16;

                frm.Uloz_do_table(test, mez.ToString(), 3);
                frm.Uloz_do_table("U_Z1_P_MAX", mez.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Same wiring, mode and scaling as U_Z1_P_MIN. Only the BIN word differs, 0x60 instead
            /// of 0x90. The result goes to U_Z1_N_MIN and U_Z1_N_MAX.
            /// </summary>
            static void U_Z1_N_MIN()
            {
                string test = "U_Z1_N_MIN";
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.VA7F_1, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                BINNastav(0x60);
                MNastav(Tester.MERVST.PRIAMYVSTUP, 0);
                ZNastav(0, 10);
                wait.ms(200);
                double mez;
                MCti(out mez);
                mez *= 16;

                frm.Uloz_do_table(test, mez.ToString(), 3);
                frm.Uloz_do_table("U_Z1_N_MAX", mez.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Same calibration steps as KALIBZ1P_10V, at 7: ZNastav(0, 7) and KalibZ1(7, 0.2). The
            /// result goes under KALIBZ1P_7V.
            /// </summary>
            static void KALIBZ1P_7V()
            {
                string test = "KALIBZ1P_7V";
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                ZNastav(0, 7);
                wait.ms(200);
                double out_PV = KalibZ1(7, 0.2);
                frm.Uloz_do_table(test, out_PV.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Measures current, then voltage, with one wiring and BIN word 0x310. Each reading is
            /// stored under its _MIN and _MAX names. ZNastav(0, 7) sets the same value that
            /// KALIBZ1P_7V calibrates.
            /// </summary>
            static void I_TP1_TP6Z_MIN()
            {
                string test = "I_TP1_TP6Z_MIN";
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.VA7F_1, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                BINNastav(0x310);

                // Here the source is set before the meter mode. Each mode change gets its own 200
                // ms wait before MCti.
                ZNastav(0, 7);
                MNastav(Tester.MERVST.PROUD, 0);
                wait.ms(200);
                double mez;
                MCti(out mez);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("I_TP1_TP6Z_MAX", mez.ToString(), 3);

                test = "U_TP1_2_TP6Z_MIN";
                // Only the meter mode changes to direct input, and the wiring and sources stay as
                // they are. The second reading therefore shows the same setup as the current
                // reading, in volts.
                MNastav(Tester.MERVST.PRIAMYVSTUP, 0);

                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP1_2_TP6Z_MAX", mez.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Repeats KALIBZ1P_10V step for step but stores under KALIBZ1P_10V_2. In the switch
            /// order it comes just before I_TP7_TP10Z_MIN, which uses 10 on the same ZNastav input.
            /// </summary>
            static void KALIBZ1P_10V_2()
            {
                string test = "KALIBZ1P_10V_2";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                ZNastav(0, 10);
                wait.ms(200);
                double out_PV = KalibZ1(10, 0.2);
                frm.Uloz_do_table(test, out_PV.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Current and then voltage readings for the TP7/TP10 pair. Unlike the other routines,
            /// it first sets the BIN word with all routing disconnected.
            /// </summary>
            static void I_TP7_TP10Z_MIN()
            {
                string test = "I_TP7_TP10Z_MIN";

                // Everything is disconnected and BIN word 0x400 is applied, with 500 ms to settle,
                // before any signal is routed. Routing follows, then another 100 ms, and only then
                // are the sources turned on.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(0x400);
                wait.ms(500);
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.VA7F_1, Tester.MUX2.VA7F_1, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 1, 3, 0, 0, 0, 1, 0);
                wait.ms(100);
                ZNastav(0, 10);
                // Meter mode is set after the source, and MCti runs only after the 200 ms wait.
                MNastav(Tester.MERVST.PROUD, 0);
                wait.ms(200);
                double mez;
                MCti(out mez);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("I_TP7_TP10Z_MAX", mez.ToString(), 3);

                test = "U_TP7_10_TP10Z_MIN";
                // Switching to direct input with everything else unchanged gives the voltage pair
                // stored below.
                MNastav(Tester.MERVST.PRIAMYVSTUP, 0);

                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);
                frm.Uloz_do_table("U_TP7_10_TP10Z_MAX", mez.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Keeps BIN word 0x400 and ZNastav(0, 10) for the whole run. It takes one voltage
            /// reading per test point, rerouting only the multiplexers between readings, and
            /// finishes with a current reading. Each value is stored under its _MIN and _MAX names.
            /// If either I_TP7_0 result fails Stav, it throws, which stops Parametry.
            /// </summary>
            static void U_TP13_39_0_MIN()
            {
                string test = "U_TP13_39_0_MIN";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 4, 0, 0, 1, 0);
                BINNastav(0x400);
                ZNastav(0, 10);
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                wait.ms(200);
                double mez;
                MCti(out mez);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP13_39_0_MAX", mez.ToString(), 3);

                test = "U_TP16_39_0_MIN";
                // Only DMUX entry 3 changes, from 4 to 5, so MUX3 stays on VA7F_3 and a new point
                // is selected. Each switch is followed by a 200 ms settle before MCti.
                DMUXNastav(0, 0, 0, 5, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP16_39_0_MAX", mez.ToString(), 3);

                test = "U_TP19_39_0_MIN";
                DMUXNastav(0, 0, 0, 6, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP19_39_0_MAX", mez.ToString(), 3);

                test = "U_TP25_39_0_MIN";

                // TP25 goes through MUX4, so MUX3 returns to NC and DMUX entry 4 = 1 selects the
                // point.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.VA7F_3, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 1, 0, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP25_39_0_MAX", mez.ToString(), 3);

                test = "U_TP32_39_0_MIN";
                // TP32 goes back to MUX3, with DMUX entry 3 = 7.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 7, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP32_39_0_MAX", mez.ToString(), 3);

                test = "U_TP37_39_0_MIN";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.VA7F_3, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP37_39_0_MAX", mez.ToString(), 3);

                test = "U_TP40_39_0_MIN";


                // TP40 goes through MUX5 with DMUX entry 5 = 3. The current reading that follows
                // keeps this routing.
                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC,
                    Tester.MUX4.NC, Tester.MUX5.VA7F_3, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP40_39_0_MAX", mez.ToString(), 3);

                test = "I_TP7_0_MIN";

                // Only the meter mode changes to current. The result is stored as I_TP7_0_MIN and
                // I_TP7_0_MAX.
                MNastav(Tester.MERVST.PROUD, 0);
                wait.ms(200);
                MCti(out mez);
                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("I_TP7_0_MAX", mez.ToString(), 3);


                // The fixture is disconnected before the check, so it is already idle if the
                // exception is thrown.
                OdpojSignal();
                // Stav is asked about the two values just stored. If either returns false, the
                // exception "Nelze pokračovat v měření" ends Parametry's loop, and Tester_Close
                // still runs.
                if (!Stav("I_TP7_0_MIN") || !Stav("I_TP7_0_MAX"))
                    throw new Exception("Nelze pokračovat v měření");

            }
            /// <summary>
            /// Two calibrations in one run. ZNastav(10, 6) sets 10 on the first input for
            /// KalibZ0(10, 0.2), stored under KALIBZ0_10V. DMUX entry 3 then moves from 1 to 2 for
            /// KalibZ1(6, 0.2), stored under KALIBZ1P_6V.
            /// </summary>
            static void KALIBZ0_10V()
            {
                string test = "KALIBZ0_10V";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 1, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);

                // The pairing shows the order of ZNastav's inputs: the first value, 10, goes with
                // KalibZ0's target, and the second, 6, goes with KalibZ1's target.
                ZNastav(10, 6);
                wait.ms(200);
                double out_V = KalibZ0(10, 0.2);

                frm.Uloz_do_table(test, out_V.ToString(), 3);

                test = "KALIBZ1P_6V";

                // Only DMUX entry 3 changes, and the sources stay as set. After the 200 ms wait
                // the second calibration runs on the new selection.
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                wait.ms(200);
                out_V = KalibZ1(6, 0.2);

                frm.Uloz_do_table(test, out_V.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Measures TP19 to 39 with BIN word 0x803 at two settings of the second source. At 4.3
            /// the reading is stored under the ON names. After the source is raised to 4.7,
            /// CekejNaInterval fills the reading stored under the OFF names.
            /// </summary>
            static void U_TP19_39_TP20Z_ON_MIN()
            {
                string test = "U_TP19_39_TP20Z_ON_MIN";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.VA7F_1, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 2, 0, 6, 0, 0, 1, 0);
                BINNastav(0x803);

                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                // The first source stays at 10 in both steps. Only the second input moves, from
                // 4.3 to 4.7.
                ZNastav(10, 4.3);
                wait.ms(200);
                double mez;
                MCti(out mez);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP19_39_TP20Z_ON_MAX", mez.ToString(), 3);

                test = "U_TP19_39_TP20Z_OFF_MIN";
                ZNastav(10, 4.7);


                wait.ms(100);
                // This step uses CekejNaInterval instead of a single MCti. It runs after a shorter
                // 100 ms wait and receives the OFF test name, the reading variable, 3, 100, 1000
                // and 100.
                CekejNaInterval(test, out mez, 3, 100, 1000, 100);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP19_39_TP20Z_OFF_MAX", mez.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Same steps as U_TP19_39_TP20Z_ON_MIN. Only DMUX entry 1 (3 instead of 2) and the BIN
            /// word (0x805 instead of 0x803) differ, and results go under the TP21Z ON and OFF
            /// names.
            /// </summary>
            static void U_TP19_39_TP21Z_ON_MIN()
            {
                string test = "U_TP19_39_TP21Z_ON_MIN";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.VA7F_1, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 3, 0, 6, 0, 0, 1, 0);
                BINNastav(0x805);

                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                ZNastav(10, 4.3);
                wait.ms(200);
                double mez;
                MCti(out mez);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP19_39_TP21Z_ON_MAX", mez.ToString(), 3);

                test = "U_TP19_39_TP21Z_OFF_MIN";
                // As in the TP20 routine, only the second source input changes, to 4.7, before the
                // OFF reading.
                ZNastav(10, 4.7);

                wait.ms(100);
                CekejNaInterval(test, out mez, 3, 100, 1000, 100);

                frm.Uloz_do_table(test, mez.ToString(), 3);

                frm.Uloz_do_table("U_TP19_39_TP21Z_OFF_MAX", mez.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// Same calibration steps as KALIBZ1P_10V at 3: ZNastav(0, 3) and KalibZ1(3, 0.2). The
            /// result goes under KALIBZ1P_3V, and the fixture is disconnected afterwards.
            /// </summary>
            static void KALIBZ1P_3V()
            {
                string test = "KALIBZ1P_3V";

                MUXNastav(Tester.MUX0.NC, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.VA7F_3,
                    Tester.MUX4.NC, Tester.MUX5.NC, Tester.MUX6.VJ10F_8, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(Tester.MERVST.AKTIVNIUZEMNENI, 0);
                ZNastav(0, 3);
                wait.ms(200);
                double out_PV = KalibZ1(3, 0.2);
                frm.Uloz_do_table(test, out_PV.ToString(), 3);
                OdpojSignal();
            }
        }
      
        
    }
}
