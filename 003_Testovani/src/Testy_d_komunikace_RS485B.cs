/*
 * Runs the RS485B test set, which has IKL1, IKL2 and the two communication directions but no U
 * measurements. Parametry opens the tester and both USB ports, usbC1 with 115200 and true, and
 * sends each pending selected parameter to IKL1_2, KOM_TTL_485 or the shared identification
 * routines; the finally block closes the tester. IKL1_2 measures under two routings and
 * KOM_TTL_485 transfers under two, and each step writes two rows.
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
        public static class d_komunikace_RS485B
        {
            //---------------------------------------------------------------------------------------
            public static void Parametry()
            //---------------------------------------------------------------------------------------
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // TESTUJ filtering applies only while that grid column is visible.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((dr == null) || (dr.Length.Equals(0))) return;
                    Tester_Open("PPZ213");
                    usbC0.Open_Desc("PPZ148C0");
                    // Both ports must be open before the loop, because KOM_TTL_485 uses them
                    // without opening them itself.
                    usbC1.Open_Desc("PPZ148C1", 115200, true);

                    foreach (DataRow row in dr)
                    {
                        string param = row["PARAMETR"].ToString();
                        // Parameters with a blank name or a non-empty Namereno result are skipped.
                        if (string.IsNullOrEmpty(param) || (!string.IsNullOrEmpty(Namereno(param)))) continue;

                        frm.Blikej_gridem(param);
                        // U+ names have no case here, so such rows are highlighted and left
                        // unfilled.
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
                // For IKL1, every selector except MUX2 (GND) and MUX7 (R) is X, unlike RS485A,
                // where MUX0 and MUX4 are also routed.
                string param = "IKL1_MIN";
                double vysl;

                MUXNastav(MUX0.X, MUX1.X, MUX2.GND, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.R);
                MNastav(MERVST.CYKL, 0);
                ZNastav(7.2, 3.3);

                // IKL1 uses 3, 100, 3000 and IKL2 uses 3, 100, 2000; only the last value differs.
                CekejNaIntervalPrumerMin(param, out vysl, 3, 100, 3000);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL1_MAX";
                frm.Uloz_do_table(param, vysl.ToString());


                param = "IKL2_MIN";
                // Switching MUX2 from GND to RE1 is the only routing change between the two IKL
                // readings.
                MUXNastav(MUX0.X, MUX1.X, MUX2.RE1, MUX3.X, MUX4.X, MUX5.X, MUX6.X, MUX7.R);

                CekejNaIntervalPrumerMin(param, out vysl, 3, 100, 2000);
                frm.Uloz_do_table(param, vysl.ToString());

                param = "IKL2_MAX";
                frm.Uloz_do_table(param, vysl.ToString());
            }
            //---------------------------------------------------------------------------------------        
            private static void KOM_TTL_485()
            //---------------------------------------------------------------------------------------
            {
                string param = "KOM_TTL_485";
                // Each direction's result is written right after its transfer, so if the first
                // transfer fails, ERR is already stored for KOM_TTL_485 before the second runs.
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.RE1, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.NAHODNE, 0);
                ZNastav(7.2, 3.3);
                frm.Uloz_do_table(param, TestKomunikace(usbC0, usbC1) ? "OK" : "ERR");

                param = "KOM_485_TTL";
                // Reverse direction: MUX2 goes to GND, usbC1 sends and usbC0 receives.
                MUXNastav(MUX0.TXD, MUX1.RST, MUX2.GND, MUX3.X, MUX4.RE2, MUX5.RST, MUX6.X, MUX7.R);
                frm.Uloz_do_table(param, TestKomunikace(usbC1, usbC0) ? "OK" : "ERR");
            }
            //---------------------------------------------------------------------------------------
        } //public static class d_komunikace_RS485B
        //---------------------------------------------------------------------------------------
    } //internal static partial class Testy
    //--------------------
}
