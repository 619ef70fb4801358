/*
 * Runs the grid's pending parameter rows against the tester and provides a helper that returns the
 * hardware to idle. Parametry filters the grid's DataTable, opens the tester, dispatches each
 * unmeasured row by name and closes the tester in finally, even after an exception.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        // doinspekční test neizolovaných zdrojů
        public static class B_PRO_d_neizol_zdroje
        {
            #region DPS B_PRO.d_neizol_zdroje
            /// <summary>
            /// Testy desky B_PRO.d_neizol_zdroje.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows where TESTUJ = 1 run; otherwise
                    // the empty filter makes Select return every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ375", 10);

                    foreach (DataRow row in rows)
                    {
                        String polozka = row["PARAMETR"].ToString();
                        // Rows whose parameter already has a measured value are skipped, so a
                        // rerun fills only the gaps.
                        if (String.IsNullOrEmpty(polozka) || !String.IsNullOrEmpty(Namereno(polozka))) continue; // !!! jsou povoleny pouze prazdne nebo nove zaloz. parametry

                        frm.Blikej_gridem(polozka);

                        // Names not listed here fall through and do nothing beyond the grid blink.
                        switch (polozka)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }
            #endregion
            #region Funkce

            /// <summary>
            /// Odpoji signal
            /// </summary>
            private static void OdpojSignal()
            {
                // provede reset prisrojov 
                BINNastav(0);

                // nastavi typ a napeti zdroje
                ZNastav(0, 0);

                // Switches and source are cleared before both multiplexer banks are disconnected;
                // a 200 ms pause follows the message.
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            #endregion
        }
    }
}
