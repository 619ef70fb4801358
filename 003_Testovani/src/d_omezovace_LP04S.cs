/*
 * Runs a test pass for d_omezovace_LP04S. Parametry picks the grid rows to test, opens the tester,
 * checks for a board, zeroes the tester and sends each row's parameter name to a measurement
 * method. CekejDeska treats a meter reading below 20 as a present board and polls for a limited
 * time when it is higher. Each measurement method sets up the fixture with the Nastav calls, reads
 * through CekejNaIntervalPrumerMin and stores the value under both the _MIN and _MAX names.
 * Tester_Close sits in a finally block, so it runs on every exit from Parametry.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using GenDB;
using Tester;

namespace Testovani
{
    partial class Testy
    {
        public static partial class d_omezovace_LP04S
        {
            /// <summary>
            /// Number of polls CekejDeska makes. Each poll waits 300 ms, so the waits total 40 x
            /// 300 ms = 12 s, plus reading time.
            /// </summary>
            private const int maxPokusuCekej = 40;

            public static void Parametry()
            {
                System.Data.DataTable protokol = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are selected;
                    // otherwise the empty filter returns every row.
                    DataRow[] rows = protokol.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1": "");
                    // This return is inside the try block, so the finally block still calls
                    // Tester_Close.
                    if ((rows == null) || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ280", 10);

                    // přítomnost desky v jehlovém poli
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nezaložená do jehlového pole");
                        // The exception ends the pass; the finally block still closes the tester.
                        throw new Exception("DPS nezaložená do jehlového pole");
                    }

                    // nulování testeru
                    NulujTester(0);
                    // prochází vše co je označeno pro testování
                    foreach (DataRow data in rows)
                    {
                        // Rows with an empty PARAMETR, and rows for which Namereno returns a
                        // non-empty string, are skipped before any hardware call.
                        string DB_par = data["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(DB_par))
                            continue;
                        if (!string.IsNullOrEmpty(Namereno(DB_par)))
                            continue;
                        frm.Blikej_gridem(DB_par);

                        // Several names map to one method, which stores results for all of them in
                        // one call. Names not listed fall to default and are skipped.
                        switch (DB_par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "IKL_MIN":
                            case "IKL_MAX":
                                IKL();
                                break;
                            case "UTP8_MIN":
                            case "UTP8_MAX":
                            case "UTP9_MIN":
                            case "UTP9_MAX":
                            case "UTP10_MIN":
                            case "UTP10_MAX":
                            case "UTP12_MIN":
                            case "UTP12_MAX":
                                UTP8_9_10_12();
                                break;
                            case "UTP8-11_MIN":
                            case "UTP8-11_MAX":
                                UTP8_11();
                                break;
                            case "R1_MIN":
                            case "R1_MAX":
                                R1();
                                break;
                            case "IZKRAT_MIN":
                            case "IZKRAT_MAX":
                            case "IZKRAT_Q1_MIN":
                            case "IZKRAT_Q1_MAX":
                            case "IZKRAT_Q2_MIN":
                            case "IZKRAT_Q2_MAX":
                            case "IZKRAT_Q3_MIN":
                            case "IZKRAT_Q3_MAX":
                                IZKRAT_Q1_3();
                                break;
                            case "UTP9D_MIN":
                            case "UTP9D_MAX":
                            case "UTP5_MIN":
                            case "UTP5_MAX":
                            case "UTP9_OFF_MIN":
                            case "UTP9_OFF_MAX":
                            case "UTP5_OFF_MIN":
                            case "UTP5_OFF_MAX":
                            case "UTP9_ON_MIN":
                            case "UTP9_ON_MAX":
                            case "UTP5_ON_MIN":
                            case "UTP5_ON_MAX":
                                UTP9_5_OFF_ON();
                                break;

                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }


            #region pomocné funkce
            private static void Zahrej()
            {
                DB.Zahraj(DB.TypHlasky.Zalozit_DPS_do_pole);
            }
            /// <summary>
            /// Sets the meter to MERVST.V150 and treats a reading below 20 as a present board. If
            /// the board is absent, it plays the prompt and shows a message. It then polls up to
            /// maxPokusuCekej times; each round calls frm.DotazStopTest, waits 300 ms, reads again,
            /// prints the remaining count (40, 39, ...) and calls Application.DoEvents. The message
            /// text is cleared in both cases, and the method returns the last presence check.
            /// </summary>
            private static bool CekejDeska()
            {
                double napeti = 0.0;
                bool desky_je_v_testeru = true;
                MUXNastav(MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V150, 0);
                wait.ms(300);

                MCti(out napeti);
                desky_je_v_testeru = napeti < 20;

                if (!desky_je_v_testeru)
                {
                    Zahrej();
                    frm.textBoxResult.Text = "Založte DPS do jehlového pole";
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Zalozit_DPS_do_pole);
                    MonitorPrint("\r\nČekám na založení DPS do jehlového pole");
                    for (int i = maxPokusuCekej; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        wait.ms(300);
                        MCti(out napeti);
                        desky_je_v_testeru = napeti < 20;
                        if (desky_je_v_testeru)
                        {
                            DB.Zahraj(DB.TypHlasky.Desku_zalozena);
                            break;
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        // DoEvents lets the form handle pending messages while this loop runs on
                        // the UI thread.
                        Application.DoEvents();
                    }
                }
                frm.textBoxResult.Text = string.Empty;

                return desky_je_v_testeru;
            }
            #endregion

            /// <summary>
            /// Sets BINNastav(16) and ZNastav(7.2, 0) and waits a full second before reading. It
            /// stores the value from CekejNaIntervalPrumerMin as both IKL_MIN and IKL_MAX.
            /// </summary>
            private static void IKL()
            {
                string strPar = "IKL_MIN";
                double d;
                BINNastav(16);
                ZNastav(7.2, 0);
                MUXNastav(MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._5);
                DMUXNastav(   0,    0,    7,    7,    0,    0,    0,    0);
                MNastav(MERVST.V20, 0);

                wait.ms(1000);
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", d.ToString(), 3);
            }
            /// <summary>
            /// Sets BINNastav, ZNastav and the meter range once; the three later steps change only
            /// MUX and DMUX and keep the rest. Each of the four readings is stored under both its
            /// MIN and MAX names.
            /// </summary>
            private static void UTP8_9_10_12()
            {
                string strPar = "UTP8_MIN";
                double d;
                BINNastav(16);
                ZNastav(7.2, 0);
                MUXNastav(MUX._7, MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    0,    1,    0,    0,    0,    0,    0);
                MNastav(MERVST.V10, 0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("UTP8_MAX", d.ToString(), 3);

                strPar = "UTP9_MIN";
                MUXNastav(MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    1,    0,    0,    0,    0,    0,    0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("UTP9_MAX", d.ToString(), 3);

                strPar = "UTP10_MIN";
                MUXNastav(MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   2,    0,    0,    0,    0,    0,    0,    0);
                wait.ms(100);
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("UTP10_MAX", d.ToString(), 3);

                strPar = "UTP12_MIN";
                MUXNastav(MUX._7, MUX._3, MUX._7, MUX._7, MUX._7, MUX._7, MUX._2, MUX._7);
                DMUXNastav(   0,    2,    0,    0,    0,    0,    0,    0);
                // In this step the reading comes before the 100 ms wait, so it is taken right
                // after the switch change.
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                wait.ms(100);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("UTP12_MAX", d.ToString(), 3);
            }
            private static void UTP8_11()
            {
                string strPar = "UTP8-11_MIN";
                double d;
                BINNastav(17);
                ZNastav(7.2, 0);
                MUXNastav(MUX._7, MUX._7, MUX._5, MUX._2, MUX._7, MUX._7, MUX._7, MUX._7);
                DMUXNastav(   0,    0,    1,    1,    0,    0,    0,    0);
                MNastav(MERVST.V0, 0x07);
                wait.ms(100);
                CekejNaIntervalPrumerMin(strPar, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(strPar, d.ToString(), 3);
                frm.Uloz_do_table("UTP8-11_MAX", d.ToString(), 3);
            }
        }
    }
}
