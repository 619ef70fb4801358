/*
 * Runs the supercap refurbishment tests for the rows chosen in frm.grid. It opens the tester as
 * PPZ190, walks the rows, skips those already measured, and passes each parameter name to a
 * measuring method. Each measuring method takes two readings and stores both names of its pair, so
 * either name of a pair starts the same method. Tester_Close runs in finally on every exit path,
 * including exceptions.
 */
using System;
using System.Data;
using System.Linq;
using Tester;


namespace Testovani
{
    static partial class Testy
    {
        public static class d_omezovace_LP04_supercap_repase
        {
            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the empty filter makes Select return every
                    // row of the table.
                    var rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");//vyberu pouze ty radky, které se budou testovat
                    if (rows == null || rows.Length.Equals(0)) return;

			        Tester_Open("PPZ190", 10);

                    //** Testování - procházení jednotlivých parametrů ze seznamu v gridu **
                    foreach (DataRow r in rows)
                    {
                        var row = r["PARAMETR"].ToString();
                        // Rows with an empty name, or for which Namereno returns a value, are
                        // skipped. Names not listed in the switch fall to default and are left
                        // untouched.
                        if (string.IsNullOrEmpty(row) || !string.IsNullOrEmpty(Namereno(row))) continue;

                        frm.Blikej_gridem(row);

                        switch (row)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;

                            case "U_J4-3":
                            case "U_J2-4": U_J4_3_J2_4(); break;
                                
                            case "U_J3-5":
                            case "U_J1-3": U_J3_5_J1_3(); break;

                            default: break;
                        }
                    }
                }
                finally { Tester_Close(); }
            }




            //*************************************** TESTOVACI FUNKCE ********************************************

            private static void U_J4_3_J2_4()
            {
                String param = "U_J4-3"; Double U;

                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB1_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 3, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);

                // CekejNaHodnotu fills U for U_J4-3. The second reading uses 2000 and 500 instead
                // of 1000 and 300, and switches MNastav to Ubat, 7 first.
                CekejNaHodnotu(param, out U, 3, 100, 1000, 300);
                frm.Uloz_do_table(param, U.ToString(), 3);


                param = "U_J2-4"; MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB2_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.Ubat, 7);

                CekejNaHodnotu(param, out U, 3, 100, 2000, 500);
                frm.Uloz_do_table(param, U.ToString(), 3);
            }

            private static void U_J3_5_J1_3()
            {
                String param = "U_J3-5"; Double U;

                // This follows the same two-step sequence as U_J4_3_J2_4, with the same MUX
                // settings. Only the third and seventh DMUX values differ.
                MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB1_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.OUT_UBAT, 0);

                CekejNaHodnotu(param, out U, 3, 100, 1000, 300);
                frm.Uloz_do_table(param, U.ToString(), 3);


                param = "U_J1-3"; MUXNastav(MUX0.vupl, MUX1.vupl, MUX2.GB2_C, MUX3.vupl, MUX4.vupl, MUX5.vupl, MUX6.GB2_12, MUX7.vupl); DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.Ubat, 7);

                CekejNaHodnotu(param, out U, 3, 100, 2000, 500);
                frm.Uloz_do_table(param, U.ToString(), 3);
            }
        }
    }
}
