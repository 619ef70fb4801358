/*
 * Checks the firmware paths recorded in the parameter grid against the latest ones held in the
 * database, without using the tester hardware. Parametry first passes the table through ReplaceFW.
 * It then dispatches the PROG_LOADER, PROG_SW and PROG_APP rows to ZistiPoslednyFW and skips every
 * other row.
 */
using System;
using System.Linq;
using GenDB;
using System.Data;
using System.Windows.Forms;

namespace Testovani
{
    internal static partial class Testy
    {
        public static class BezTesteru
        {
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;

                // ReplaceFW takes the table by ref and runs before the rows are selected, so the
                // selection below works on whatever table it leaves in dt.
                ReplaceFW(ref dt);

                try
                {
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (dr == null || dr.Length.Equals(0))
                        return;

                    foreach (DataRow r in dr)
                    {
                        #region task parametry
                        string parametr = r["PARAMETR"].ToString();

                        if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr)))
                            continue;

                        frm.Blikej_gridem(parametr);
                        switch (parametr)
                        {
                            case "PROG_LOADER":
                            case "PROG_SW":
                            case "PROG_APP":
                                ZistiPoslednyFW(parametr);
                                break;
                            // Any other name is skipped without anything being stored.
                            default:
                                continue;
                        }

                        #endregion
                    }
                }
                finally
                {
                }
            }

            /// <summary>
            /// 16.5.2016 zjišťujeme poslední FW v DB
            /// </summary>
            private static void ZistiPoslednyFW(string parametr)
            {
                DateTime ddad = DateTime.Now;
                // The grid row for parametr supplies the stored PATH that is compared below.
                DataRow row = GenDB.DB.FindDataRowDlePARAMETRU((DataTable)frm.grid.DataSource, parametr);

                // Get_LastFW receives the serial number from txtVyrC, the parameter name and ddad
                // by ref. ddad starts as the current time, and it is printed after the call
                // together with the returned path.
                string path = GenDB.DB.Get_LastFW(frm.txtVyrC.Text, parametr, ref ddad);
                MonitorPrint("\r\n" + ddad.ToString());
                MonitorPrint("\r\n" + path);

                // OK is stored only when the row's PATH equals the returned path exactly, case
                // included. Otherwise the returned path itself is stored as the result.
                frm.Uloz_do_table(parametr, row["PATH"].ToString() == path ? "OK" : path);

            }
        }
    }
}
