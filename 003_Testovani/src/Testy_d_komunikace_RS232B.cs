/*
 * Drives the RS232B test set. Parametry takes the rows of the grid's DataTable that are to be
 * tested, opens the tester and both USB ports, and hands each parameter without a result to a
 * private routine. That routine sets routing and supply, then measures or runs a transfer. Each
 * routine writes its results through frm.Uloz_do_table, usually for two parameters at once, and
 * needs Parametry to have opened the devices first. The finally block closes the tester whatever
 * happens inside the loop.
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
    //Tester PPZ148
    internal static partial class Testy
    {
        public static class d_komunikace_RS232B
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                // The grid must be bound to a DataTable; a DataSource of another type makes this
                // cast throw before the try block, so Tester_Close is not reached.
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is shown, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, no filter is applied and all rows are taken.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to test, the method returns before opening any device, yet the
                    // finally block still calls Tester_Close.
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    Tester_Open("PPZ213");
                    usbC0.Open_Desc("PPZ148C0");
                    usbC1.Open_Desc("PPZ148C1");

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // Rows with an empty PARAMETR, or for which Namereno already returns a
                        // non-empty string, are skipped.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // Parameters that come in pairs share one routine that fills both rows;
                        // names with no case here get only the grid highlight.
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
                            case "U-_MIN":
                            case "U-_MAX":
                            case "U+_MIN":
                            case "U+_MAX":
                                U_minus_plus();
                                break;
                            case "KOM_TTL_232":
                            case "KOM_232_TTL":
                                KOM_TTL_232();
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
                // Takes one reading for IKL_MIN and stores the same number under IKL_MAX, so the
                // two rows always hold equal values.
                string param = "IKL_MIN";
                double vysl;

                MUXNastav(MUX0.GND, MUX1.X, MUX2.X, MUX3.X, MUX4.GND, MUX5.RE, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                // Routing, DMUXNastav, MNastav and ZNastav are set before this wait because the
                // reading is taken under them; it is called without the three extra arguments used
                // in the RS485 tests.
                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void U_minus_plus()
            //---------------------------------------------------------------------------------------
            {
                // Measures U- with one routing, then reroutes for U+ and measures again; each
                // reading is stored under both its MIN and MAX names.
                string param = "U-_MIN";
                double vysl;

                MUXNastav(MUX0.GND, MUX1.X, MUX2.X, MUX3.X, MUX4.GND, MUX5.RE, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U-_MAX";
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U+_MIN";
                // Only routing and DMUXNastav change for U+; the MNastav and ZNastav values set
                // above stay in force.
                MUXNastav(MUX0.GND, MUX1.X, MUX2.X, MUX3.X, MUX4.RE, MUX5.X, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U+_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void KOM_TTL_232()
            //---------------------------------------------------------------------------------------
            {
                string param = "KOM_TTL_232";
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.X, MUX3.X, MUX4.TXD, MUX5.RST, MUX6.X, MUX7.R); //TTL RXD - RS232 TXD                
                DMUXNastav(0, 0, 0, 0, 1, 1, 0, 0);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);
                // The first transfer sends from usbC0 to usbC1; the second swaps them without
                // changing the setup.
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_232_TTL";
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_RS232B
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
