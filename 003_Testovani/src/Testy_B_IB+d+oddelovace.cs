/*
 * Runs the B-IB measurements selected in the grid. Parametry takes rows from the DataTable behind
 * frm.grid and calls Tester_Open. For each row whose PARAMETR key is not empty and has no value
 * from Namereno, it dispatches to a group method chosen by that key. The group methods shown set
 * ZNastav, BINNastav, MUXNastav/DMUXNastav and MNastav, wait, read with MCti and write most
 * readings under both a _MIN and a _MAX key through frm.Uloz_do_table. Each of them ends with
 * OdpojSignal, which zeroes BINNastav and ZNastav and disconnects every route except MUX6.Zem, so
 * the next group starts from that state. Tester_Close sits in a finally block, so it runs however
 * the loop ends.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Linq;

using Tester;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_IB_d_oddelovace
        {
            const int repeatCom = 20;

            /// <summary>
            /// Rows are processed in table order. A key with no case label falls to default and is
            /// skipped. A later key of a group that has already run starts the whole group again
            /// unless Namereno returns a non-empty string for that key.
            /// </summary>
            public static void Parametry()
            {
                // dt is obtained with as, so a DataSource that is not a DataTable gives null, and
                // dt.Select then throws inside the try. The finally block still calls
                // Tester_Close.
                DataTable dt = (Testy.frm.grid.DataSource as DataTable);
                try
                {
                    DataRow[] rows;
                    // The TESTUJ = 1 filter applies only while the TESTUJ column is visible. When
                    // the column is hidden, an empty filter expression is passed in place of that
                    // condition.
                    rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block and its Tester_Close call.
                    if ((rows == null) || (rows.Length.Equals(0))) return;
                    // frm.id_operace_input selects the name given to Tester_Open: PPZ407 when it
                    // equals OPERACE_TEST_PRISTROJE and PPZ330 for any other value. Both branches
                    // pass 10.
                    if (frm.id_operace_input == OPERACE_TEST_PRISTROJE)
                        Tester_Open("PPZ407", 10);
                    else
                        Tester_Open("PPZ330", 10);



                    foreach (DataRow dr in rows)
                    {
                        string cislo_testu = dr["PARAMETR"].ToString();
                        // Empty keys are skipped, and so is any key for which Namereno returns a
                        // non-empty string. A group method below can store up to 31 keys in one
                        // run, so this check decides whether later rows of the same group run the
                        // whole group again.
                        if (string.IsNullOrEmpty(cislo_testu) || !string.IsNullOrEmpty(Namereno(cislo_testu))) continue;

                        Testy.frm.Blikej_gridem(cislo_testu);
                        // Case labels group keys by the method that produces them. For example,
                        // any of the 31 keys from KALIBZ0P_10V to U_TP7_15V_MAX runs
                        // Iklid_NJB_10V_MIN, which writes every one of those 31 keys.
                        switch (cislo_testu)
                        {

                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS": VER_DPS(); break;
                            case "KALIBZ0P_10V":
                            case "Iklid_NJB_10V_MIN":
                            case "Iklid_NJB_10V_MAX":
                            case "U_TP6_10V_MIN":
                            case "U_TP6_10V_MAX":
                            case "U_TP7_10V_MIN":
                            case "U_TP7_10V_MAX":
                            case "U_TP13_10V_MIN":
                            case "U_TP13_10V_MAX":
                            case "U_TP14_10V_MIN":
                            case "U_TP14_10V_MAX":
                            case "U_TP24_10V_MIN":
                            case "U_TP24_10V_MAX":
                            case "U_TP15_10V_MIN":
                            case "U_TP15_10V_MAX":
                            case "U_TP26_10V_MIN":
                            case "U_TP26_10V_MAX":
                            case "U_TP18_10V_MIN":
                            case "U_TP18_10V_MAX":
                            case "U_TP17_10V_MIN":
                            case "U_TP17_10V_MAX":
                            case "U_TP16_10V_MIN":
                            case "U_TP16_10V_MAX":
                            case "U_TP28_10V_MIN":
                            case "U_TP28_10V_MAX":
                            case "U_TP27_10V_MIN":
                            case "U_TP27_10V_MAX":
                            case "Iklid_NJB_15V_MIN":
                            case "Iklid_NJB_15V_MAX":
                            case "U_TP7_15V_MIN":
                            case "U_TP7_15V_MAX":
                                Iklid_NJB_10V_MIN();
                                break;
                            case "U_Z1_24V_MIN":
                            case "U_Z1_24V_MAX":
                                U_Z1_24V_MIN();
                                break;
                            case "U_Z1_m15V_MIN":
                            case "U_Z1_m15V_MAX":
                                U_Z1_m15V_MIN();
                                break;
                            case "U_Z2_24V_MIN":
                            case "U_Z2_24V_MAX":
                                U_Z2_24V_MIN();
                                break;

                            case "KALIBZ1N_m3V":
                            case "U_TP19_m3V_MIN":
                            case "U_TP19_m3V_MAX":
                            case "U_TP12_m3V_MIN":
                            case "U_TP12_m3V_MAX":
                                U_TP19_m3V_MIN();
                                break;

                            case "KALIBZ1P_2_7V":
                            case "Iklid_JB_2_7V_MIN":
                            case "Iklid_JB_2_7V_MAX":
                            case "U_TP10_2_7V_MIN":
                            case "U_TP10_2_7V_MAX":
                            case "U_TP9_2_7V_MIN":
                            case "U_TP9_2_7V_MAX":
                            case "U_TP21_2_7V_MIN":
                            case "U_TP21_2_7V_MAX":
                            case "U_TP23_2_7V_MIN":
                            case "U_TP23_2_7V_MAX":
                            case "U_TP11_2_7V_MIN":
                            case "U_TP11_2_7V_MAX":
                            case "U_TP12_2_7V_MIN":
                            case "U_TP12_2_7V_MAX":
                            case "Iklid_JB_3_6V_MIN":
                            case "Iklid_JB_3_6V_MAX":
                            case "U_TP10_3_6V_MIN":
                            case "U_TP10_3_6V_MAX":
                            case "U_TP12_3_6V_MIN":
                            case "U_TP12_3_6V_MAX":
                                Iklid_JB_2_7V_MIN();
                                break;

                            case "U6_TIME_MIN":
                            case "U6_TIME_MAX":
                            case "U9_A_TIME_MIN":
                            case "U9_A_TIME_MAX":
                            case "U9_B_TIME_MIN":
                            case "U9_B_TIME_MAX":
                                U6_TIME_MIN();
                                break;

                            case "KOM_JB_NJB_38400":
                            case "KOM_NJB_JB_38400":
                                KOM_JB_NJB_38400();
                                break;

                            case "I_ZAT_NJB_MIN":
                            case "I_ZAT_NJB_MAX":
                            case "U_D1_L1_R2_MIN":
                            case "U_D1_L1_R2_MAX":
                            case "ODPOR_R1_MIN":
                            case "ODPOR_R1_MAX":
                                I_ZAT_NJB_MIN();
                                break;

                            case "B_IB_IKLID_MIN":
                            case "B_IB_IKLID_MAX":
                            case "B_IB_IKLID_JB_MIN":
                            case "B_IB_IKLID_JB_MAX":
                            case "B_IB_KOM1_2400":
                            case "B_IB_KOM2_2400":
                            case "B_IB_KOM3_57600":
                            case "B_IB_KOM4_57600":
                            case "B_IB_KONTROLA_LED":
                                B_IB_IKLID_MIN();
                                break;

                            // Inside the switch, continue goes straight to the next row. Since
                            // nothing follows the switch in the loop body, it has the same effect
                            // as break.
                            default: continue;
                        }
                    }
                }
                finally
                {
                    // Tester_Close runs on normal completion, on the early return above and when
                    // any dispatched test method throws.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Brings the fixture to one fixed state before the next group runs. BINNastav(0) and
            /// ZNastav(0, 0) come first, then every route is set to Odpojit except MUX6.Zem, then a
            /// message goes to MonitorPrint, and the 200 ms wait comes last.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);

                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);

                MonitorPrint("\r\n=============================" + "\r\n" + "Napájení vypnuto");
                wait.ms(200); // aby se stačily vypnout kondenzátory
            }


            /// <summary>
            /// Produces all 31 keys of its case group in a fixed order: the KalibZ0q step, the 10 V
            /// quiescent reading, twelve test-point readings, then the quiescent reading and TP7
            /// again at 15 V. BIN6 is set once at the start and stays on for every step until
            /// OdpojSignal calls BINNastav(0). actualI holds each reading in turn, not only the
            /// first one.
            /// </summary>
            private static void Iklid_NJB_10V_MIN()
            {
                string cislo_testu;
                // Provedou se oba testy, pokud je alespon jeden volan                

                cislo_testu = "KALIBZ0P_10V";
                MUXNastav(MUX0.Z2, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP2, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                ZNastav(10, 0); //Nastaveni Zdroje Z1
                BINNastav(BINPIN.BIN6, true); //Inicializuje napajení systému
                MNastav(MERVST.Um50_20, 0);
                wait.ms(1000);
                // KalibZ0q(10, 0.200) returns the value stored under KALIBZ0P_10V. It is the only
                // value in this method written under a single key with no _MAX pair.
                double actualI = KalibZ0q(10, 0.200);
                frm.Uloz_do_table("KALIBZ0P_10V", actualI.ToString(), 3);

                cislo_testu = "Iklid_NJB_10V_MIN";
                // The 10 V quiescent reading is taken with every MUX and DMUX channel at Odpojit,
                // including MUX6, and waits 500 ms after the range change.
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);

                ZNastav(10, 0);
                MNastav(MERVST.Um50_200_STEJ, 0);
                wait.ms(500);
                MCti(out actualI);

                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 2);  //       Iklid - všechny jednotky. Pouze informativní info, že je v pořádku.
                frm.Uloz_do_table("Iklid_NJB_10V_MAX", actualI.ToString(), 2);
                cislo_testu = "U_TP6_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TP6, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TP6, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                // TLOAC0 is switched on only around the TP6 reading and switched off again right
                // after it, so no other reading in this method runs with it set.
                BINNastav(BINPIN.TLOAC0, true);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP6_10V_MAX", actualI.ToString(), 3);
                BINNastav(BINPIN.TLOAC0, false);

                ///TP7
                cislo_testu = "U_TP7_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.TP7, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP7_10V_MAX", actualI.ToString(), 3);
                ///TP13
                cislo_testu = "U_TP13_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.TP13, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.TP1, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP13_10V_MAX", actualI.ToString(), 3);
                ///TP14
                cislo_testu = "U_TP14_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.TP14, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP14_10V_MAX", actualI.ToString(), 3);
                ///TP24
                cislo_testu = "U_TP24_10V_MIN";
                // The U_TP24 step, and the U_TP26 step further down, keep MUX2.TP14 from the
                // U_TP14 step and add only DMUX2.TP24 or DMUX2.TP26.
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.TP14, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.TP24, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP24_10V_MAX", actualI.ToString(), 3);

                ///TP15
                cislo_testu = "U_TP15_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.TP15);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.TP24);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP15_10V_MAX", actualI.ToString(), 3);
                ///TP26
                cislo_testu = "U_TP26_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.TP14, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.TP26, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP26_10V_MAX", actualI.ToString(), 3);

                ///TP18 logická zátěž na nejag, zatížení dle spotřeby vážicího zařízení (~100mA`K Vcc.)
                cislo_testu = "U_TP18_10V_MIN";
                // This step waits 1000 ms instead of 100 ms. It is the first to route MUX0.Z2,
                // here together with MUX4.TP19 and DMUX4.TPW12. The TP17, TP16 and TP27 steps keep
                // MUX0.Z2 and vary only DMUX0.
                MUXNastav(MUX0.Z2, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.TP19, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP1, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.TPW12, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(1000);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP18_10V_MAX", actualI.ToString(), 3);
                ///TP17
                cislo_testu = "U_TP17_10V_MIN";
                MUXNastav(MUX0.Z2, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP4, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP17_10V_MAX", actualI.ToString(), 3);
                ///TP16
                cislo_testu = "U_TP16_10V_MIN";
                MUXNastav(MUX0.Z2, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP6, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP16_10V_MAX", actualI.ToString(), 3);
                ///TP28
                cislo_testu = "U_TP28_10V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.TP7, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.TP2, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP28_10V_MAX", actualI.ToString(), 3);
                ///TP27
                cislo_testu = "U_TP27_10V_MIN";
                MUXNastav(MUX0.Z2, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP3, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP27_10V_MAX", actualI.ToString(), 3);

                //NAPĚTÍ 15V
                cislo_testu = "Iklid_NJB_15V_MIN";
                // The 15 V part must stay after all the 10 V readings. ZNastav(15, 0) is not set
                // back to 10 before OdpojSignal, so any step moved below this line would run with
                // ZNastav(15, 0) in effect. This step waits 1000 ms, against 500 ms for the 10 V
                // quiescent reading.
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Odpojit, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                ZNastav(15, 0);
                MNastav(MERVST.Um50_200_STEJ, 0);
                wait.ms(1000);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 2);
                frm.Uloz_do_table("Iklid_NJB_15V_MAX", actualI.ToString(), 2);
                ///TP7
                cislo_testu = "U_TP7_15V_MIN";
                MUXNastav(MUX0.Odpojit, MUX1.TP7, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(100);
                MCti(out actualI);
                frm.Uloz_do_table(cislo_testu, actualI.ToString(), 3);
                frm.Uloz_do_table("U_TP7_15V_MAX", actualI.ToString(), 3);


                //Vypinam

                OdpojSignal();
            }


            /// <summary>
            /// Takes one reading on the MUX7.TP9 / DMUX7.TP7 route and stores it multiplied by 16
            /// under both the MIN and MAX keys, so a raw 1.5 from MCti is stored as 24. ZNastav(0,
            /// 0) and TLOAC0 false come first. TP21 is set before the range change and the 1000 ms
            /// wait.
            /// </summary>
            private static void U_Z1_24V_MIN()
            {
                string cislo_testu = "U_Z1_24V_MIN";
                ZNastav(0, 0);
                BINNastav(BINPIN.TLOAC0, false); //V stavu vypnost Z2 se vlastně vypíná TLOAC0
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.TP9);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.TP7);
                BINNastav(BINPIN.TP21, true);
                MNastav(MERVST.Vm200_16, 0);
                wait.ms(1000);

                double actualVolt;
                MCti(out actualVolt);
                actualVolt = actualVolt * 16; //Nastaveni měřícího rozsahu na 16V ale musí se naměřenou hodnotu násobit 16 kvuli prispusobeni odporového děliče
                frm.Uloz_do_table(cislo_testu, actualVolt.ToString(), 3);
                frm.Uloz_do_table("U_Z1_24V_MAX", actualVolt.ToString(), 3);

                OdpojSignal();
            }


            /// <summary>
            /// Unlike the two 24 V methods, it passes 15 as the second ZNastav argument, routes
            /// MUX0.Z3 with DMUX0.TP20 while BIN5 is on, and uses the Um50_1_STEJ range. The MCti
            /// value is stored unscaled under both keys, so a raw -15.02 is stored as -15.02.
            /// </summary>
            private static void U_Z1_m15V_MIN()
            {
                string cislo_testu = "U_Z1_m15V_MIN";
                ZNastav(0, 15);
                MUXNastav(MUX0.Z3, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.Odpojit);
                DMUXNastav(DMUX0.TP20, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                BINNastav(BINPIN.BIN5, true);
                MNastav(MERVST.Um50_1_STEJ, 0);
                wait.ms(1000);

                double actualVolt;
                MCti(out actualVolt);
                frm.Uloz_do_table(cislo_testu, actualVolt.ToString(), 3);
                frm.Uloz_do_table("U_Z1_m15V_MAX", actualVolt.ToString(), 3);

                OdpojSignal();

            }


            /// <summary>
            /// Uses the same Vm200_16 range and multiply-by-16 step as U_Z1_24V_MIN, but routes
            /// MUX7.TP9 with every DMUX channel at Odpojit. It sets BIN through the integer
            /// overload BINNastav(128) instead of BINNastav(pin, true). A raw 1.5 is again stored
            /// as 24.
            /// </summary>
            private static void U_Z2_24V_MIN()
            {                // Testy jdou nad sebou navazuji na X,cislo testu proste navazuje.. mam to nad sebou

                string cislo_testu = "U_Z2_24V_MIN";
                BINNastav(BINPIN.TLOAC0, false);
                ZNastav(0, 0); //Nastaveni  zdroje Z a TLOAC0 na nulu, dojde k odpojeni Z2 a Z1
                MUXNastav(MUX0.Odpojit, MUX1.Odpojit, MUX2.Odpojit, MUX3.Odpojit, MUX4.Odpojit, MUX5.Odpojit, MUX6.Zem, MUX7.TP9);
                DMUXNastav(DMUX0.Odpojit, DMUX1.Odpojit, DMUX2.Odpojit, DMUX3.Odpojit, DMUX4.Odpojit, DMUX5.Odpojit, DMUX6.Odpojit, DMUX7.Odpojit);
                BINNastav(128);
                MNastav(MERVST.Vm200_16, 0);
                wait.ms(1000);
                double actualVolt;
                MCti(out actualVolt);
                // Scaling happens once, before both stores, so the MIN and MAX rows get the same
                // scaled value.
                actualVolt = actualVolt * 16;
                frm.Uloz_do_table(cislo_testu, actualVolt.ToString(), 3);
                frm.Uloz_do_table("U_Z2_24V_MAX", actualVolt.ToString(), 3);

                OdpojSignal();

            }

        }
    }
}
