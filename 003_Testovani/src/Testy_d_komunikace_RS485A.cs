/*
 * Runs the RS485A test set. Parametry opens the tester, usbC0 with its default settings and usbC1
 * with 115200 and true, then sends each pending grid parameter to IKL1_2, U_plus or KOM_TTL_485,
 * or to the shared identification and board routines. IKL1_2 and KOM_TTL_485 each change routing
 * partway through, so one call fills four or two rows. Tester_Close in the finally block ends
 * every run.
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
        public static class d_komunikace_RS485A
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    Tester_Open("PPZ213");
                    usbC0.Open_Desc("PPZ148C0");
                    // Only usbC1 gets the extra 115200 and true arguments; the other RS485 test
                    // sets make the same call.
                    usbC1.Open_Desc("PPZ148C1", 115200, true);

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // A parameter is skipped when its name is blank or Namereno returns
                        // something for it.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // The four IKL names map to one routine, as do the two U+ names and the
                        // two communication directions.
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
                            case "IKL2_MIN":
                            case "IKL2_MAX":
                                IKL1_2();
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
            private static void IKL1_2() //m n mereni ikl
            //---------------------------------------------------------------------------------------
            {
                // Measures twice: IKL1 with MUX2 at GND and MUX4 at RE2, then IKL2 after rerouting
                // MUX2 to RE1. Each value goes to its MIN and MAX rows.
                string param = "IKL1_MIN";
                double vysl;

                MUXNastav(MUX0.GND, MUX1.X, MUX2.GND, MUX3.X, MUX4.RE2, MUX5.X, MUX6.X, MUX7.R);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                // The extra arguments 3, 100, 3000 differ from the IKL2 call only in the last
                // value, which is 2000 there.
                CekejNaIntervalPrumerMin(param, out vysl, 3, 100, 3000);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL1_MAX";
                frm.Uloz_do_table(param, vysl.ToString());


                param = "IKL2_MIN";
                // MNastav and ZNastav are not repeated, so the CYKL mode and supply values set
                // above still hold for IKL2.
                MUXNastav(MUX0.X, MUX1.X, MUX2.RE1, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.R);

                CekejNaIntervalPrumerMin(param, out vysl, 3, 100, 2000);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL2_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void U_plus()
            //---------------------------------------------------------------------------------------
            {
                // U+ is read once with MNastav NAHODNE and stored under both U+_MIN and U+_MAX.
                string param = "U+_MIN";
                double vysl;

                MUXNastav(MUX0.X, MUX1.X, MUX2.GND, MUX3.X, MUX4.X, MUX5.RE, MUX6.X, MUX7.R);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);

                // Called with its default arguments, unlike the IKL calls above.
                CekejNaIntervalPrumerMin(param, out vysl);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "U+_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------
            private static void KOM_TTL_485()
            //---------------------------------------------------------------------------------------
            {
                // The two directions use different routing: MUX2 is RE1 while usbC0 sends and GND
                // while usbC1 sends. The other selectors and DMUXNastav stay as set.
                string param = "KOM_TTL_485";
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.RE1, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_485_TTL";
                // Only this MUXNastav call runs between the two transfers; DMUXNastav, MNastav and
                // ZNastav keep their values.
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.GND, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_RS485A
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
