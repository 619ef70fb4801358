/*
 * Tests one board by working through the rows of the form's parameter grid. Parametry opens the
 * tester and both USB ports, walks the selected rows and sends each row's name to the method that
 * measures that name's group. Its finally block closes the tester however the loop ends.
 * KALIBZ1P_10V runs a calibration and then a series of voltage readings. KOM_IN1 checks serial
 * traffic between the two ports through four input routes at 1200 Bd. Both methods store results
 * through frm.Uloz_do_table and call OdpojSignal to return the tester to a base setup.
 */
using System;
using System.Linq;
using GenDB;
using System.Data;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class B_DO_d_oddelovace 
        {
            private const int repeatCom = 20;
            public static FormTestObrazek formTestObrazek;

            /// <summary>
            /// Measures every selected row that is not yet measured, with one dispatch per row and
            /// the tester kept open for the whole run.
            /// </summary>
            public static void Parametry()
            {
                // The cast throws if the grid's DataSource is not a DataTable.
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // With the TESTUJ column visible, only rows with TESTUJ = 1 are taken. When
                    // the column is hidden, the empty filter string makes DataTable.Select return
                    // every row.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0))
                        return;

                    // The tester that is opened depends on whether the current operation is
                    // OPERACE_TEST_PRISTROJE.
                    if (frm.id_operace_input == OPERACE_TEST_PRISTROJE)
                        Tester_Open("PPZ403", 10);
                    else
                        Tester_Open("PPZ341", 10);

                    // Both ports are opened by device description at 1200 Bd before any
                    // measurement. KOM_IN1 opens them again for each of its routes.
                    usbC0.Open_Desc("PPZ148C0", 1200);
                    usbC1.Open_Desc("PPZ148C1", 1200);

                    foreach (DataRow r in dr)
                    {
                        string parametr = r["PARAMETR"].ToString();

                        // Rows with no name are skipped, as are rows for which Namereno returns
                        // non-empty text.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                            continue;
                        frm.Blikej_gridem(parametr);
                        // Each group of case labels maps every name one method stores to that
                        // method, so any row of the group can start it. KALIBZ1P_10V and KOM_IN1,
                        // for example, store every name in their groups. A name that matches no
                        // label passes through the switch without action, since there is no
                        // default.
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
                            // In the KALIBZ1P_10V group, one call stores the calibration value
                            // plus a MIN and a MAX row for each of seven voltage points.
                            case "KALIBZ1P_10V":
                            case "U_TP6_plusZ1_MIN":
                            case "U_TP6_plusZ1_MAX":
                            case "U_TP6_minusZ1_MIN":
                            case "U_TP6_minusZ1_MAX":
                            case "U_TP13_plusZ4_MIN":
                            case "U_TP13_plusZ4_MAX":
                            case "U_TP23_Z9_MIN":
                            case "U_TP23_Z9_MAX":
                            case "U_TP31_Z10_MIN":
                            case "U_TP31_Z10_MAX":
                            case "U_TP38_Z11_MIN":
                            case "U_TP38_Z11_MAX":
                            case "U_TP45_Z12_MIN":
                            case "U_TP45_Z12_MAX":
                                KALIBZ1P_10V();
                                break;
                            case "KALIBZ1P_9V":
                            case "I_klid_NJB_MIN":
                            case "I_klid_NJB_MAX":
                            case "U_TP14_klid_MIN":
                            case "U_TP14_klid_MAX":
                            case "I_ZAT_NJB_MIN":
                            case "I_ZAT_NJB_MAX":
                            case "U_D1_L1_R2_MIN":
                            case "U_D1_L1_R2_MAX":
                            case "R_R1_MIN":
                            case "R_R1_MAX":
                            case "U_TP14_ZAT_MIN":
                            case "U_TP14_ZAT_MAX":
                                KALIBZ1P_9V();
                                break;
                            case "KALIBZ1P_12V":
                            case "I_NJB_MIN":
                            case "I_NJB_MAX":
                            case "U_TP3_MIN":
                            case "U_TP3_MAX":
                            case "U_TP13_MIN":
                            case "U_TP13_MAX":
                            case "U_TP14_MIN":
                            case "U_TP14_MAX":
                            case "U_TP20_MIN":
                            case "U_TP20_MAX":
                            case "U_TP28_MIN":
                            case "U_TP28_MAX":
                            case "U_TP35_MIN":
                            case "U_TP35_MAX":
                            case "U_TP42_MIN":
                            case "U_TP42_MAX":
                            case "U_TP21_MIN":
                            case "U_TP21_MAX":
                            case "U_TP29_MIN":
                            case "U_TP29_MAX":
                            case "U_TP36_MIN":
                            case "U_TP36_MAX":
                            case "U_TP43_MIN":
                            case "U_TP43_MAX":
                            case "U_TP9_MIN":
                            case "U_TP9_MAX":
                            case "U_TP10_MIN":
                            case "U_TP10_MAX":
                            case "U_TP11_MIN":
                            case "U_TP11_MAX":
                            case "U_TP12_MIN":
                            case "U_TP12_MAX":
                            case "U_TP22_MIN":
                            case "U_TP22_MAX":
                            case "U_TP30_MIN":
                            case "U_TP30_MAX":
                            case "U_TP37_MIN":
                            case "U_TP37_MAX":
                            case "U_TP44_MIN":
                            case "U_TP44_MAX":
                            case "U_TP23_MIN":
                            case "U_TP23_MAX":
                            case "U_TP31_MIN":
                            case "U_TP31_MAX":
                            case "U_TP38_MIN":
                            case "U_TP38_MAX":
                            case "U_TP45_MIN":
                            case "U_TP45_MAX":
                                KALIBZ1P_12V();
                                break;
                            case "KALIBZ0P_5V":
                            case "I_klid_JB_MIN":
                            case "I_klid_JB_MAX":
                            case "U_TP8_klid_MIN":
                            case "U_TP8_klid_MAX":
                            case "I_ZAT_JB_MIN":
                            case "I_ZAT_JB_MAX":
                            case "R_R3_MIN":
                            case "R_R3_MAX":
                            case "U_TP8_ZAT_MIN":
                            case "U_TP8_ZAT_MAX":
                            case "U_TP17_MIN":
                            case "U_TP17_MAX":
                            case "U_TP25_MIN":
                            case "U_TP25_MAX":
                            case "U_TP32_MIN":
                            case "U_TP32_MAX":
                            case "U_TP39_MIN":
                            case "U_TP39_MAX":
                            case "U_TP18_MIN":
                            case "U_TP18_MAX":
                            case "U_TP26_MIN":
                            case "U_TP26_MAX":
                            case "U_TP33_MIN":
                            case "U_TP33_MAX":
                            case "U_TP40_MIN":
                            case "U_TP40_MAX":
                            case "U_TP19_MIN":
                            case "U_TP19_MAX":
                            case "U_TP27_MIN":
                            case "U_TP27_MAX":
                            case "U_TP34_MIN":
                            case "U_TP34_MAX":
                            case "U_TP41_MIN":
                            case "U_TP41_MAX":
                                KALIBZ0P_5V();
                                break;
                            case "KALIBZ0P_5V_II":
                            case "I_VST_ON_MIN":
                            case "I_VST_ON_MAX":
                            case "U_TP18_ON_MIN":
                            case "U_TP18_ON_MAX":
                            case "U_TP26_ON_MIN":
                            case "U_TP26_ON_MAX":
                            case "U_TP33_ON_MIN":
                            case "U_TP33_ON_MAX":
                            case "U_TP40_ON_MIN":
                            case "U_TP40_ON_MAX":
                            case "U_TP19_ON_MIN":
                            case "U_TP19_ON_MAX":
                            case "U_TP27_ON_MIN":
                            case "U_TP27_ON_MAX":
                            case "U_TP34_ON_MIN":
                            case "U_TP34_ON_MAX":
                            case "U_TP41_ON_MIN":
                            case "U_TP41_ON_MAX":
                            case "I_VST_ON_NJB_MIN":
                            case "I_VST_ON_NJB_MAX":
                            case "U_TP20_ON_MIN":
                            case "U_TP20_ON_MAX":
                            case "U_TP28_ON_MIN":
                            case "U_TP28_ON_MAX":
                            case "U_TP35_ON_MIN":
                            case "U_TP35_ON_MAX":
                            case "U_TP42_ON_MIN":
                            case "U_TP42_ON_MAX":
                            case "U_TP21_ON_MIN":
                            case "U_TP21_ON_MAX":
                            case "U_TP29_ON_MIN":
                            case "U_TP29_ON_MAX":
                            case "U_TP36_ON_MIN":
                            case "U_TP36_ON_MAX":
                            case "U_TP43_ON_MIN":
                            case "U_TP43_ON_MAX":
                            case "U_TP9_ON_MIN":
                            case "U_TP9_ON_MAX":
                            case "U_TP10_ON_MIN":
                            case "U_TP10_ON_MAX":
                            case "U_TP11_ON_MIN":
                            case "U_TP11_ON_MAX":
                            case "U_TP12_ON_MIN":
                            case "U_TP12_ON_MAX":
                            case "U_TP22_ON_MIN":
                            case "U_TP22_ON_MAX":
                            case "U_TP30_ON_MIN":
                            case "U_TP30_ON_MAX":
                            case "U_TP37_ON_MIN":
                            case "U_TP37_ON_MAX":
                            case "U_TP44_ON_MIN":
                            case "U_TP44_ON_MAX":
                            case "U_TP23_ON_MIN":
                            case "U_TP23_ON_MAX":
                            case "U_TP31_ON_MIN":
                            case "U_TP31_ON_MAX":
                            case "U_TP38_ON_MIN":
                            case "U_TP38_ON_MAX":
                            case "U_TP45_ON_MIN":
                            case "U_TP45_ON_MAX":
                                KALIBZ0P_5V_II();
                                break;
                            // One KOM_IN1 call stores all four KOM_IN rows.
                            case "KOM_IN1":
                            case "KOM_IN2":
                            case "KOM_IN3":
                            case "KOM_IN4":
                                KOM_IN1();
                                break;
                            case "B_DO_KOM_IN1":
                            case "B_DO_KOM_IN2":
                            case "B_DO_KOM_IN3":
                            case "B_DO_KOM_IN4":
                                B_DO_KOM_IN1();
                                break;
                            case "B_DO_I_KLID_MIN":
                            case "B_DO_I_KLID_MAX":
                            case "B_DO_U_OUT_MIN":
                            case "B_DO_U_OUT_MAX":
                            case "B_DO_OUT1_OFF_MIN":
                            case "B_DO_OUT1_OFF_MAX":
                            case "B_DO_OUT2_OFF_MIN":
                            case "B_DO_OUT2_OFF_MAX":
                            case "B_DO_OUT3_OFF_MIN":
                            case "B_DO_OUT3_OFF_MAX":
                            case "B_DO_OUT4_OFF_MIN":
                            case "B_DO_OUT4_OFF_MAX":
                            case "B_DO_OUT1_ON_MIN":
                            case "B_DO_OUT1_ON_MAX":
                            case "B_DO_OUT2_ON_MIN":
                            case "B_DO_OUT2_ON_MAX":
                            case "B_DO_OUT3_ON_MIN":
                            case "B_DO_OUT3_ON_MAX":
                            case "B_DO_OUT4_ON_MIN":
                            case "B_DO_OUT4_ON_MAX":
                            case "B_DO_TEST_LED":
                                B_DO_I_KLID_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    // This runs on every exit from the try block. That includes the early return
                    // when no rows are selected, which happens before either Tester_Open call.
                    Tester_Close();
                }
            }

            #region B_DO_R9B
               
            /// <summary>
            /// Returns the tester to a base setup between measurements. It sets BINNastav(0) and
            /// ZNastav(0, 0), turns every multiplexer OFF except MUX6 (which stays on ZDROJ_9V),
            /// and sets every demux selection to 0. A 200 ms pause follows before the next setup.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");

                wait.ms(200);
            }

            /// <summary>
            /// Runs a calibration and then seven voltage points, storing each point as both its MIN
            /// and its MAX row with the same reading. The order matters, because pins set for one
            /// point are cleared only by a later step or by OdpojSignal.
            /// </summary>
            private static void KALIBZ1P_10V()
            {
                string parametr = "KALIBZ1P_10V";

                // Calibration setup: MUX0 on ZDROJ_10V, the KALIB pin on, ZNastav(0, 10) and the
                // meter on NAPETI_32V.
                MUXNastav(Tester.MUX0.ZDROJ_10V, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(Tester.BINPIN.KALIB, true);
                ZNastav(0, 10);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                // KalibZ1q(9, 0.2) returns the value stored as KALIBZ1P_10V. KALIB is released and
                // ZNastav(0, 10) is set again before storing.
                double val = KalibZ1q(9, 0.2);
                BINNastav(Tester.BINPIN.KALIB, false);
                ZNastav(0, 10);
                frm.Uloz_do_table(parametr, val.ToString(), 2);

                parametr = "U_TP6_plusZ1_MIN";
                // Points read through DELIC_16 on MUX7 are multiplied by 16 after MCti, so a meter
                // reading of 0.75 is stored as 12.
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 7);
                BINNastav(Tester.BINPIN.KALIB, false);
                BINNastav(Tester.BINPIN.Z1, true);
                BINNastav(Tester.BINPIN.MER_PLUS, true);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                // The single reading fills both the MIN and the MAX row of this point.
                frm.Uloz_do_table("U_TP6_plusZ1_MAX", val.ToString(), 2);
                // Z1 and MER_PLUS are released here, before the minus point is set up.
                BINNastav(Tester.BINPIN.Z1, false);
                BINNastav(Tester.BINPIN.MER_PLUS, false);

                parametr = "U_TP6_minusZ1_MIN";
                // The minus point uses MUX7 OFF instead of DELIC_16, so its reading is stored
                // unscaled. ZNastav(0, 14.8) and EDT_INIC are set for this point only, and
                // OdpojSignal follows right after the reading.
                MUXNastav(Tester.MUX0.ZDROJ_10V, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_9V, Tester.MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 14.8);
                BINNastav(Tester.BINPIN.KALIB, false);
                BINNastav(Tester.BINPIN.EDT_INIC, true);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP6_minusZ1_MAX", val.ToString(), 2);
                OdpojSignal();

                parametr = "U_TP13_plusZ4_MIN";
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.OFF, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 2, 5);
                ZNastav(0, 10);
                BINNastav(Tester.BINPIN.KALIB, false);
                // The Z4 point is read through the divider like Z1, with demux selections 2 and 5
                // on the last two positions.
                BINNastav(Tester.BINPIN.Z4, true);
                BINNastav(Tester.BINPIN.MER_PLUS, true);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP13_plusZ4_MAX", val.ToString(), 2);
                BINNastav(Tester.BINPIN.Z4, false);
                BINNastav(Tester.BINPIN.MER_PLUS, false);
                OdpojSignal();

                parametr = "U_TP23_Z9_MIN";
                // Z9 to Z12 share one setup, MUX6 on ZDROJ_5V plus the divider, and differ only in
                // the last demux selection (0, 2, 6, 4). MER_PLUS stays set across all four
                // points, and OdpojSignal runs only after Z12.
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_5V, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 1, 0);
                ZNastav(0, 10);
                BINNastav(Tester.BINPIN.KALIB, false);
                BINNastav(Tester.BINPIN.MER_PLUS, true);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP23_Z9_MAX", val.ToString(), 2);

                parametr = "U_TP31_Z10_MIN";
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_5V, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 1, 2);
                ZNastav(0, 10);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP31_Z10_MAX", val.ToString(), 2);

                parametr = "U_TP38_Z11_MIN";
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_5V, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 1, 6);
                ZNastav(0, 10);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP38_Z11_MAX", val.ToString(), 2);

                parametr = "U_TP45_Z12_MIN";
                MUXNastav(Tester.MUX0.OFF, Tester.MUX1.MERENI, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.ZDROJ_5V, Tester.MUX7.DELIC_16);
                DMUXNastav(0, 7, 0, 0, 0, 0, 1, 4);
                ZNastav(0, 10);
                MNastav(Tester.MERVST.NAPETI_32V, 0);

                wait.ms(1000);

                MCti(out val);
                val *= 16;
                frm.Uloz_do_table(parametr, val.ToString(), 2);
                frm.Uloz_do_table("U_TP45_Z12_MAX", val.ToString(), 2);
                // Leaves the tester in the base setup for the next dispatched method.
                OdpojSignal();
            }

            /// <summary>
            /// Tests communication between the two USB ports at 1200 Bd through the four inputs,
            /// one demux route each. Both ports are opened again for every route.
            /// </summary>
            static void KOM_IN1()
            {
                // inic names the table row for the route under test and is changed before each of
                // the four tests.
                var inic = "KOM_IN1";
                // nastaveni vstupu
                MUXNastav(Tester.MUX0.TCP, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC, Tester.MUX4.NC, Tester.MUX5.TCP_TEST2, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(6, 0, 0, 0, 0, 1, 0, 0);
                //   Napoj JA
                ZNastav(4.5, 12);
                BINNastav(Tester.BINPIN.KALIBZ1P_9V, true);
                BINNastav(Tester.BINPIN.BIN9, true);
                BINNastav(Tester.BINPIN.BIN5, true);
                // The first route waits 1000 ms after the supply and pins are set, while later
                // routes wait 100 ms after only the demux changes.
                wait.ms(1000);
                // Each route reopens both ports with the same descriptions and 1200 Bd rate used
                // in Parametry, and drops DTR on both, before the exchange.
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                // TestKomunikace runs over usbC0 and usbC1 with 100 as its last argument. A true
                // result stores OK and false stores ERR, and a false result does not stop the
                // later routes.
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                //Test 2
                inic = "KOM_IN2";
                MUXNastav(Tester.MUX0.TCP, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC, Tester.MUX4.NC, Tester.MUX5.TCP_TEST2, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(4, 0, 0, 0, 0, 3, 0, 0);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                //Test 3
                inic = "KOM_IN3";
                MUXNastav(Tester.MUX0.TCP, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC, Tester.MUX4.NC, Tester.MUX5.TCP_TEST2, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(2, 0, 0, 0, 0, 5, 0, 0);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                //Test 4
                inic = "KOM_IN4";
                MUXNastav(Tester.MUX0.TCP, Tester.MUX1.NC, Tester.MUX2.NC, Tester.MUX3.NC, Tester.MUX4.NC, Tester.MUX5.TCP_TEST2, Tester.MUX6.NC, Tester.MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                OdpojSignal();
            }
            #endregion
        }
    }
}
