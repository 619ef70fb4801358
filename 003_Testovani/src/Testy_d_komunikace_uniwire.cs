/*
 * Runs the uniwire communication test set. Parametry opens the tester and both USB ports with 1200
 * as the second Open_Desc argument. It then sends each selected, unfilled parameter to IKL,
 * KOM_TTL_UNIWIRE or the shared identification routines, and the finally block closes the tester.
 * KOM_TTL_UNIWIRE sets BINNastav, routing, DMUXNastav, MNastav and ZNastav once, then runs one
 * transfer each way, passing 100 as a third TestKomunikace argument.
 */
using System;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using System.Data;
using FTD2XX_NET;
using FTChipID;
using Ciselniky;
using Tester;


namespace Testovani
{
    //Tester PPZ148 + adapter
    internal static partial class Testy
    {
        public static class d_komunikace_uniwire
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // Rows are filtered by TESTUJ = 1 only while that column is visible.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    Tester_Open("PPZ213");
                    // Both ports get 1200 here, unlike the RS485 sets, which pass 115200 and true
                    // to usbC1 only.
                    usbC0.Open_Desc("PPZ148C0", 1200);
                    usbC1.Open_Desc("PPZ148C1", 1200);

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // Blank names and names with a non-empty Namereno result are skipped.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // Unmatched names are highlighted and nothing more.
                        switch (param)
                        {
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
                            case "KOM_TTL_UNIWIRE":
                            case "KOM_UNIWIRE_TTL":
                                KOM_TTL_UNIWIRE();
                                break;
                        }
                    }
                }
                finally
                {
                    Testy.Tester_Close();
                }
            }
            //---------------------------------------------------------------------------------------
            private static void IKL() //m n mereni ikl
            //---------------------------------------------------------------------------------------
            {
                // IKL routing puts MUX0 at TXD and MUX1 at RST; one reading fills both IKL_MIN and
                // IKL_MAX.
                string param = "IKL_MIN";
                double vysl;

                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.X, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.R);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void KOM_TTL_UNIWIRE()
            //---------------------------------------------------------------------------------------
            {
                string param = "KOM_TTL_UNIWIRE";
                // BINNastav(18) is called before the routing and other settings; no other routine
                // in this class calls it.
                BINNastav(18);
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.X, MUX3.X, MUX4.TXD, MUX5.RST, MUX6.X, MUX7.R);                                
                // The fifth and sixth DMUXNastav values are 2 here, not the 1 used in the RS232B
                // communication routine.
                DMUXNastav(0, 0, 0, 0, 2, 2, 0, 0);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);
                // The extra 100 is passed in both directions.
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");

                param = "KOM_UNIWIRE_TTL";                
                // Reverse direction on the same settings: usbC1 sends and usbC0 receives.
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0, 100) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_uniwire
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
