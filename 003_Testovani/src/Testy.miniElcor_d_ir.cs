/*
 * Runs the production test for a second board type. Parametry picks the grid rows, opens tester
 * PPZ174 and two USB channels, and calls one routine per parameter name. Each routine sets supply,
 * multiplexers and meter on the shared Testy instrument and stores a value or OK/ERR in the grid.
 * The tester is closed in a finally block even when a routine throws.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using Tester;
using GenDB;
using ModbusPPZ;
using MODBUS;

namespace Testovani
{
    static partial class Testy
    {
        public static class miniElcor_d_ir
        {
            /// <summary>
            /// Same row selection and skip rules as the other board's Parametry, but there is no
            /// board-detection wait before measuring.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0))
                        return;

                    //je potřebný tester
                    Tester_Open("PPZ174", 10);
                    // Both channels run at 57600, the same rate on each end, because Komhie passes
                    // data between them.
                    Testy.usbC0.Open_Desc("PPZ148C0", 57600, true);
                    Testy.usbC1.Open_Desc("PPZ148C1", 57600);
                    foreach (DataRow row in rows)
                    {
                        string paramDesc = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(paramDesc) || !string.IsNullOrEmpty(Namereno(paramDesc)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(paramDesc);
                        switch (paramDesc)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); continue;
                            case "VER_DPS": VER_DPS(); continue;
                            case "IKL": IKL(); continue;
                            case "JAZ_IN": Jaz_in(); continue;
                            case "LED": Led(); continue;
                            case "DIS_HIE": Dis_hie(); continue;
                            case "KOMHIE_TXD":
                            // Both names go to Komhie, which tests and stores both directions in
                            // one call.
                            case "KOMHIE_RXD": Komhie(); continue;
                            default: continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }
            /// <summary>
            /// Powers the board at 2.8 and stores the averaged current that CekejNaIntervalPrumer
            /// returns for IKL.
            /// </summary>
            private static void IKL()
            {
                double itest = 0;

                Testy.ZNastav(2.8, 0);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1._, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6._, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav( Tester.MERVST.RMS_200_I, 0);
                Testy.CekejNaIntervalPrumer("IKL", out itest, 3.0, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table("IKL", itest.ToString(), 3);
            }
            /// <summary>
            /// Takes one reading with relay word 0 and one with relay word 1. The result counts
            /// failed checks, so OK needs both to pass: below 1500.0 first, at most 20.0 second.
            /// </summary>
            private static void Jaz_in()
            {
                string paramDesc;
                double dtest = 0;

                int result = 0;
                paramDesc = "JAZ_IN";
                Testy.ZNastav(2.8, 0);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2.t400R1, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6.DC, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.RMS_6V_I, 0);
                //nejprve je skokem připojen rezistor 400R (testovaný optočlen se sepne) a měří se proud
                Testy.BINNastav(0);
                Testy.MCti(out dtest);
                if (dtest < 1500.0) result++;
                //nejprve je skokem odpojen rezistor 400R (testovaný optočlen se rozepne) a měří se proud
                Testy.BINNastav(1);
                Testy.MCti(out dtest);
                if (dtest > 20.0) result++;

                Testy.frm.Uloz_do_table(paramDesc, result.Equals(0) ? "OK" : "ERR");
                // Relay word 0 is restored after the check.
                Testy.BINNastav(0);
            }
            private static void Led()
            {
                string paramDesc;
                double dtest = 0;
                Testy.ZNastav(2.8, 3);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2._, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6.DC, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.RMS_20_I, 0);
                Testy.MCti(out dtest);
                paramDesc = "LED";
                // OK only for a reading strictly between 0.001 and 0.0015; for example, 0.0012
                // passes and 0.0015 fails.
                Testy.frm.Uloz_do_table(paramDesc, dtest > 0.001 && dtest < 0.0015 ? "OK" : "ERR");
            }
            private static void Dis_hie()
            {
                double dtest = 0;
                string paramDesc;
                Testy.ZNastav(2.8, 0);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2.peti, Tester.MUX3._, Tester.MUX4._, Tester.MUX5._, Tester.MUX6.DC, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.RMS_2V_I, 0);
                Testy.MCti(out dtest);
                paramDesc = "DIS_HIE";
                // OK only for a reading strictly between 0.004188 and 0.004364.
                Testy.frm.Uloz_do_table(paramDesc, dtest > 0.004188 && dtest < 0.004364 ? "OK" : "ERR");
            }
            /// <summary>
            /// Routes the RX and TX test lines between usbC0 and usbC1 and runs TestKomunikace in
            /// each direction. It stores TXD for usbC0 to usbC1 and RXD for the reverse, each as OK
            /// or ERR.
            /// </summary>
            private static void Komhie()
            {
                string paramDesc;
                paramDesc = "KOMHIE_TXD";

                Testy.ZNastav(2.8, 0);
                Testy.MUXNastav(Tester.MUX0.AD5, Tester.MUX1.t400R1, Tester.MUX2._, Tester.MUX3._, Tester.MUX4.RXD_TEST_USBC0, Tester.MUX5.TXD_TEST_USBC0, Tester.MUX6.DC, Tester.MUX7._);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.frm.Uloz_do_table(paramDesc, Testy.TestKomunikace(Testy.usbC0, Testy.usbC1, 50) ? "OK" : "ERR");
                paramDesc = "KOMHIE_RXD";
                Testy.frm.Uloz_do_table(paramDesc, Testy.TestKomunikace(Testy.usbC1, Testy.usbC0, 50) ? "OK" : "ERR");
            }
        }
    }
}
