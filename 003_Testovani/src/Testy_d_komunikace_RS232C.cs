/*
 * Runs the RS232C test set. Parametry opens the tester and both USB ports, walks the selected grid
 * rows and passes each parameter not yet filled to a routine. That routine sets routing and
 * supply, then measures or transfers data and records the outcome. Unlike the RS232B routines,
 * these set MUX6 to GND and MUX7 to X and make no DMUXNastav calls. Tester_Close runs in the
 * finally block on every exit from the try.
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
        public static class d_komunikace_RS232C
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                // This line runs before the try: a DataSource of another type throws here, and no
                // close is attempted.
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // The filter depends on whether the TESTUJ column is visible: visible gives
                    // the rows with TESTUJ = 1, hidden gives every row.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    // Devices are opened only after at least one row is found, in this order:
                    // tester, then usbC0, then usbC1.
                    Tester_Open("PPZ213");
                    usbC0.Open_Desc("PPZ148C0");
                    usbC1.Open_Desc("PPZ148C1");

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // Skips blank parameter names and names for which Namereno returns a
                        // non-empty string, so the partner of a pair already filled by its routine
                        // is passed over if Namereno reads back the stored value.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // Each pair of MIN/MAX or direction names calls the same routine; unknown
                        // names are highlighted and left empty.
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
                // One reading from CekejNaIntervalPrumerMin is written to both IKL_MIN and
                // IKL_MAX.
                string param = "IKL_MIN";
                double vysl;

                // U_minus_plus starts from this same routing; MNastav here uses CYKL, while the U
                // and communication routines use NAHODNE.
                MUXNastav(MUX0.GND, MUX1.X, MUX2.X, MUX3.X, MUX4.GND, MUX5.RE, MUX6.GND, MUX7.X);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void U_minus_plus()
            //---------------------------------------------------------------------------------------
            {
                string param = "U-_MIN";
                double vysl;

                MUXNastav(MUX0.GND, MUX1.X, MUX2.X, MUX3.X, MUX4.GND, MUX5.RE, MUX6.GND, MUX7.X);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);

                // vysl is the out value and is written as text using double.ToString, which
                // formats with the current culture.
                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U-_MAX";
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U+_MIN";
                // For U+ only MUX0 changes, from GND to RST; the mode and ZNastav values carry
                // over from the U- step.
                MUXNastav(MUX0.RST, MUX1.X, MUX2.X, MUX3.X, MUX4.GND, MUX5.RE, MUX6.GND, MUX7.X);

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
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.X, MUX3.X, MUX4.TXD, MUX5.RST, MUX6.GND, MUX7.X); //TTL RXD - RS232 TXD
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);
                // TestKomunikace(sender, receiver) runs twice on one unchanged setup, usbC0 to
                // usbC1 and then the reverse; each bool becomes OK or ERR.
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_232_TTL";
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_RS232C
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
