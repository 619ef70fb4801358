/*
 * Runs the selected test parameters: it takes rows from the grid's table, opens the tester and the
 * usbC0 port, and for each row not yet measured flashes the row and calls the step matching its
 * PARAMETR name. The tester is closed at the end. OdpojSignal returns the BINNastav outputs,
 * multiplexers, meter mode and both ZNastav values to zero or Z40.
 */
#region USINGS

using System;
using System.Data;
using System.Windows.Forms;
using Tester;
using EEPROM;

#endregion

namespace Testovani
{
    internal static partial class Testy
    {
        public static class elcor3_d_TMR
        {
            #region BASIC TESTS

            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;

                try
                {
                    // With the TESTUJ column hidden, the empty filter selects every row; otherwise
                    // only rows marked TESTUJ = 1 run.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible == false ? "" : "TESTUJ = 1");
                    if (rows == null || rows.Length.Equals(0)) return;

                    Tester_Open("PPZ372", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow row in rows)
                    {
                        string param = row["PARAMETR"].ToString();

                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param))) continue;
                        frm.Blikej_gridem(param);

                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                        }

                    }
                }
                finally
                {
                    // Runs on a normal end, on the early return and when a step throws, so
                    // Tester_Close is reached in each case.
                    Tester_Close();
                }
            }
            #endregion

            #region ODPOJ SIGNAL

            private static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.RESISTANCE, 0);
                ZNastav(0, 0);
            }

            #endregion
        }
    }
}
