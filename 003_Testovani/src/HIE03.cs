/*
 * Runs the selected test rows for one board type: it opens the tester and two USB serial channels,
 * then sends each row's parameter name to a routine that sets the tester's routing and supply and
 * stores a result through frm.Uloz_do_table. Every COM routine first calls PrilozHlavici, which
 * uses the provedenPrilozHlavici flag so the routing and the operator check run only once per
 * Parametry call. The finally block clears the flag and closes the tester, even if a routine
 * throws.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static class HIE03
        {

            /// <summary>
            /// Set by PrilozHlavici once the check has passed. Parametry clears it in its finally
            /// block, so each new run repeats the check.
            /// </summary>
            static bool provedenPrilozHlavici;

            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // If the TESTUJ column is hidden, the empty filter makes DataTable.Select
                    // return every row. Otherwise only rows with TESTUJ = 1 are tested.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0))
                        return;
                    //----------------------------Otevreni tester---------------------
                    Tester_Open("PPZ154",10);
                    // Both channels use the same baud rate. TestKomunikace is called with them in
                    // both argument orders.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    foreach (DataRow dRow in dr)
                    {

                        string parametr = dRow["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, as are rows for which Namereno
                        // already returns a non-empty value.
                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);
                        // The TxD and RxD rows of a line go to one routine, which stores results
                        // for both names. Names not listed here are ignored.
                        switch (parametr)
                        {
                            // nejprve kontrolní rutiny
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "COM428 TxD":
                            case "COM428 RxD":
                                COM428();
                                break;
                            case "COM45 TxD":
                            case "COM45 RxD":
                                COM45();
                                break;
                            case "COM413 TxD":
                            case "COM413 RxD":
                                COM413();
                                break;
                            case "COM928 TxD":
                            case "COM928 RxD":
                                COM928();
                                break;
                            case "COM95 TxD":
                            case "COM95 RxD":
                                COM95();
                                break;
                            case "COM913 TxD":
                            case "COM913 RxD":
                                COM913();
                                break;
                            case "IKL+":
                                IKL_plus();
                                break;
                            case "IKL-":
                                IKL_minus();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs even when PrilozHlavici throws, so the next run starts without a stale
                    // flag.
                    provedenPrilozHlavici = false;
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns at once after the first success in a run. The MUX, DMUX and meter settings
            /// below are applied only on that first call, and later routines rely on them.
            /// </summary>
            static void PrilozHlavici()
            {
                if (provedenPrilozHlavici) return;

                MUXNastav(MUX0.M_MUX0_COM413_COM91, MUX1.M_MUX1_COM92, MUX2.M_MUX2_COM42, MUX3.M_MUX3_UREFR1, MUX4.M_MUX4_COM42, MUX5.M_MUX5_COM413_COM91, MUX6.M_MUX6_TAUXEXT0, MUX7.M_MUX7_TAUXEXT1);
                DMUXNastav(DMUX_RLY_7, DMUX_RLY_7, DMUX_RLY_0, DMUX_RLY_0, DMUX_RLY_7, DMUX_RLY_7, DMUX_RLY_0, DMUX_RLY_0);
                MNastav(MERVST.M_ST_DUTRE, 0);
                ZNastav(0, 13);
                wait.ms(500);

                double val = 0;
                MCti(out val);
                int i = 0;
                // A reading of 0.1 or less skips the prompts, i stays 0, and the check passes.
                // Above 0.1, the operator is asked up to two times, with a new reading after each
                // dialog.
                if (val > 0.1)
                {
                    for (i = 0; i < 2; i++)
                    {
                        // varovani uzivatele
                        MessageBox.Show("Přiložte hlavici pro otestování (pokus: " + Convert.ToString(i + 1) + ")",
                            "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        MCti(out val);
                        // A reading of exactly 0.1 does not end the loop here.
                        if (val < 0.1)
                        {
                            break;
                        }
                    }
                }


                // i reaches 2 only when both readings after the prompts stayed at or above 0.1.
                // For example, readings of 0.5, then 0.3, then 0.2 throw, while 0.5 then 0.05
                // breaks with i = 0.
                if (i.Equals(2)) throw new Exception("Hlavička nebyla přiložena, test predčasně ukončen.");
                // Setting the flag only after a pass means a thrown exception leaves it false, so
                // the next call repeats the check.
                provedenPrilozHlavici = true;
            }

            static void COM428()
            {
                string parametr = "COM428 TxD";
                //Napajení HIE 4.2
                PrilozHlavici();

                // BINNastav(0) here and BINNastav(1) in COM928 are the only difference between the
                // 428 and 928 routines.
                BINNastav(0);
                ZNastav(0.0, 2.8);

                // TxD calls TestKomunikace(usbC0, usbC1) and RxD swaps the arguments. Each result
                // is stored as OK or ERR.
                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                parametr = "COM428 RxD";
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            static void COM45()
            {
                string parametr = "COM45 TxD";

                PrilozHlavici();

                // This routine does not call BINNastav, so the binary line keeps whatever an
                // earlier routine last set.
                ZNastav(0.0, 5.0);

                string rpl = TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);

                parametr = "COM45 RxD";
                rpl = TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);
            }

            static void COM413()
            {
                string parametr = "COM413 TxD";

                PrilozHlavici();
                ZNastav(0.0, 13.0);

                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                parametr = "COM413 RxD";
                frm.Uloz_do_table(parametr, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            static void COM928()
            {
                string parametr = "COM928 TxD";

                PrilozHlavici();

                BINNastav(1);
                ZNastav(0.0, 2.8);

                frm.Uloz_do_table(parametr, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                parametr = "COM928 RxD";
                string rpl = TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);
            }

            static void COM95()
            {
                string parametr = "COM95 TxD";

                PrilozHlavici();

                ZNastav(0.0, 5.0);
                string rpl = TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);

                parametr = "COM95 RxD";
                rpl = TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);
            }

            static void COM913()
            {
                string parametr = "COM913 TxD";

                PrilozHlavici();
                ZNastav(0.0, 13.0);

                string rpl = TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);

                parametr = "COM913 RxD";
                rpl = TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR";
                frm.Uloz_do_table(parametr, rpl);
            }

            /// <summary>
            /// This routine does not call PrilozHlavici, so the routing is whatever an earlier
            /// routine left. Only the supply and the meter state are set here.
            /// </summary>
            static void IKL_plus()
            {
                string parametr = "IKL+";
                double val = 0;

                ZNastav(0.0, 13.0);
                // IKL- differs only in reading M_ST_UGENEXT1 instead of M_ST_UGENEXT0.
                MNastav(MERVST.M_ST_UGENEXT0, 0);
                wait.ms(100);
                MCti(out val);

                frm.Uloz_do_table(parametr, val.ToString(), 3);
            }

            static void IKL_minus()
            {
                string parametr = "IKL-";
                double val = 0;

                ZNastav(0.0, 13.0);
                MNastav(MERVST.M_ST_UGENEXT1, 0);
                wait.ms(100);
                MCti(out val);

                frm.Uloz_do_table(parametr, val.ToString(), 3);
            }
        }
    }
}
