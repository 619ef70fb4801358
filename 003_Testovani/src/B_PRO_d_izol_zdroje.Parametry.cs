/*
 * Runs the selected parameter tests for this product. It takes the parameter rows bound to the
 * main form's grid, opens the tester, dispatches each parameter name to the method that measures
 * it, and closes the tester in a finally block. Several names map to one method, so one call can
 * cover a whole group of MIN/MAX entries. OdpojSignal switches the binary outputs and the source
 * off and sets the routing back to a fixed rest state.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using FTD2XX_NET;
using System.Data;
using Ciselniky;
using System.Management;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_PRO_d_izol_zdroje
        {
            public static void Parametry()
            {
                // The cast is outside the try block, so if DataSource is not a DataTable it throws
                // InvalidCastException before any tester call.
                DataTable tabulkaDataSource = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter makes Select return every row.
                    DataRow[] testujSRC = tabulkaDataSource.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows to test the method returns before Tester_Open is reached.
                    if (testujSRC == null || testujSRC.Length.Equals(0)) return;
                    // Tester_Open runs once before the loop. The finally block calls Tester_Close
                    // even when a measuring method throws part way through.
                    Tester_Open("PPZ375", 10);
                    foreach (DataRow row in testujSRC)
                    {
                        string paramName = row["PARAMETR"].ToString();                  // zobrazit v kolonce test...
                        // Rows with an empty name, or whose parameter already gives non-empty text
                        // from Namereno, are skipped. Because one case method can record several
                        // names, later rows of the same group are passed over as long as Namereno
                        // sees the values that method stored.
                        if (string.IsNullOrEmpty(paramName) || !string.IsNullOrEmpty(Namereno(paramName))) continue;
                        frm.Blikej_gridem(paramName);
                        // A name with no matching case label falls through the switch with no
                        // action and no error.
                        switch (paramName)
                        {
                            // montáž
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            // RUZNE
                            case "KALIBZ0P_9V":
                            case "I_ZAT_PSE_MIN":
                            case "I_ZAT_PSE_MAX":
                            case "U_TP3_ZAT_MIN":
                            case "U_TP3_ZAT_MAX":
                            case "I_OMEZ_BRS_MIN":
                            case "I_OMEZ_BRS_MAX":
                            case "U_TP17_ZKRAT_MIN":
                            case "U_TP17_ZKRAT_MAX":
                            case "U_TP14_ZKRAT_MIN":
                            case "U_TP14_ZKRAT_MAX":
                                // 9V přivedu na výstup!
                                KALIBZ0P_9V();
                                break;
                            case "KALIBZ0P_12V":
                            case "I_VSTUP_ZATEZ_MIN":
                            case "I_VSTUP_ZATEZ_MAX":
                            case "R9_R10_R11_MIN":
                            case "R9_R10_R11_MAX":
                            case "R_F3_MIN":
                            case "R_F3_MAX":
                                // 12V přivedu na výstup!
                                KALIBZ0P_12V();
                                break;
                            case "KALIBZ0P_14V":
                            case "I_klid_MIN":
                            case "I_klid_MAX":
                            case "U0_TP13_MIN":
                            case "U0_TP13_MAX":
                            case "U0_TP1_MIN":
                            case "U0_TP1_MAX":
                            case "U0_TP2_MIN":
                            case "U0_TP2_MAX":
                            case "U0_TP3_MIN":
                            case "U0_TP3_MAX":
                            case "U0_TP16_MIN":
                            case "U0_TP16_MAX":
                            case "U0_TP17_MIN":
                            case "U0_TP17_MAX":
                            case "U0_TP4_MIN":
                            case "U0_TP4_MAX":
                                // 14V přivedu na výstup!
                                KALIBZ0P_14V();
                                break;
                            case "KALIBZ0P_19_5V":
                            case "U_Z5_MIN":
                            case "U_Z5_MAX":
                                // 19.5V přivedu na výstup!
                                KALIBZ0P_19_5V();
                                break;
                            case "LED_D4_MIN":
                            case "LED_D4_MAX":
                            case "LED_D5_MIN":
                            case "LED_D5_MAX":
                            case "LED_D6_MIN":
                            case "LED_D6_MAX":
                            case "LED_D7_MIN":
                            case "LED_D7_MAX":
                                LED_D4_MIN();
                                break;
                            case "U_TP10_ON_MIN":
                            case "U_TP10_ON_MAX":
                            case "U_TP13_OFF_MIN":
                            case "U_TP13_OFF_MAX":
                            case "I_OMEZ_MIN":
                            case "I_OMEZ_MAX":
                                U_TP10_ON_MIN();
                                break;
                            case "U_Z2_Z4_MIN":
                            case "U_Z2_Z4_MAX":
                                U_Z2_Z4_MIN();
                                break;
                            case "U_Z7_Z8_MIN":
                            case "U_Z7_Z8_MAX":
                                U_Z7_Z8_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            // metody ##################################################################################
            // ##########################################################################################
            private static void OdpojSignal()
            {
                // vypnu napajeni + BINARY
                BINNastav();
                // The binary outputs are reset first, then the source is set to 0.0 / 0.0, and
                // only then is the routing changed.
                ZNastav(0.0, 0.0);
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms wait is the final step, so the caller continues only after the rest
                // state has been applied for that long.
                wait.ms(200);
            }
        }
    }
}
