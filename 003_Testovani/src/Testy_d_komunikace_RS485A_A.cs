/*
 * Runs the RS485A test set on the tester with its adapter. Parametry opens the tester and both USB
 * ports, usbC1 with 115200 and true, walks the selected grid rows and hands each unfilled
 * parameter to IKL1, U_plus, KOM_TTL_485 or the shared identification routines. Each routine sets
 * routing, MNastav and ZNastav, takes one reading or runs a transfer in each direction, and writes
 * its rows through frm.Uloz_do_table. There is a single IKL pair here, so this class never fills
 * IKL2 rows.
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
        public static class d_komunikace_RS485A_A
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // With the TESTUJ column visible, only rows marked TESTUJ = 1 run; otherwise
                    // the whole table runs.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here skips all opening calls but still passes through the finally
                    // block.
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    Tester_Open("PPZ213");
                    usbC0.Open_Desc("PPZ148C0");
                    usbC1.Open_Desc("PPZ148C1", 115200, true);

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // Blank names and names with a non-empty Namereno result are not run
                        // again.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // There is no default case: any other parameter name is highlighted and
                        // then ignored.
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
                            case "IKL1_MIN":
                            case "IKL1_MAX":
                                IKL1();
                                break;
                            case "U+_MIN":
                            case "U+_MAX":
                                U_plus();
                                break;
                            case "KOM_TTL_485":
                            case "KOM_485_TTL":
                                KOM_TTL_485();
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
            private static void IKL1() //m n mereni ikl
            //---------------------------------------------------------------------------------------
            {
                // A single reading fills both IKL1_MIN and IKL1_MAX.
                string param = "IKL1_MIN";
                double vysl;

                MUXNastav(MUX0.GND, MUX1.X, MUX2.GND, MUX3.X, MUX4.RE2, MUX5.X, MUX6.X, MUX7.R);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                // Uses the same extra arguments, 3, 100, 3000, as the IKL1 reading of the RS485A
                // set.
                CekejNaIntervalPrumerMin(param, out vysl, 3, 100, 3000);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL1_MAX";
                frm.Uloz_do_table(param, vysl.ToString());

            }
            //---------------------------------------------------------------------------------------
            private static void U_plus()
            //---------------------------------------------------------------------------------------
            {
                string param = "U+_MIN";
                double vysl;

                // Routing for U+ leaves MUX0 and MUX4 at X and puts MUX2 at GND and MUX5 at RE.
                MUXNastav(MUX0.X, MUX1.X, MUX2.GND, MUX3.X, MUX4.X, MUX5.RE, MUX6.X, MUX7.R);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U+_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void KOM_TTL_485()
            //---------------------------------------------------------------------------------------
            {
                // The forward transfer uses MUX2 at RE1. The reverse one switches MUX2 to GND and
                // changes nothing else, so the sixth DMUXNastav value, set to 1, stays in effect
                // for both.
                string param = "KOM_TTL_485";
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.RE1, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);
                // usbC0 sends first; both results are stored as the text OK or ERR.
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_485_TTL";
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.GND, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_RS485A_A
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
