/*
 * Runs the selected test parameters for the board. Parametry takes the grid's DataTable, picks the
 * rows to test and opens the tester. It then dispatches each parameter name to the method that
 * measures it, closing the tester in a finally block. Parameters for which Namereno already
 * returns a non-empty string are skipped, and many names share one method, so a single call can
 * fill a whole group. OdpojSignal returns the fixture to an idle state.
 */
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        // ###### KONFIGURACE ###### ----------------------------------------------------------------

        public static partial class syrerexLite_d_LTE_Cat1_modP
        {
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are run.
                    // Otherwise the empty filter selects every row.
                    System.Data.DataRow[] foundRows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (foundRows == null || foundRows.Length.Equals(0)) return;
                    // The tester is opened only after rows are found. Because Tester_Close sits in
                    // finally, it runs even when a measurement throws, and that exception also
                    // stops the remaining rows.
                    Tester_Open("PPZ362", 10);
                    foreach (var row in foundRows)
                    {
                        var param = row["PARAMETR"].ToString();
                        // Rows with no parameter name, and parameters that already have a Namereno
                        // result, are skipped. This avoids rerunning a group method once an
                        // earlier row has triggered it.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(param);
                        // Names not listed here match no label and do nothing. Grouped labels send
                        // every parameter of a group to the one method that records them all. For
                        // example, INA_I_38mA_LTE_MAX triggers the full TIME_PULZ_ON_LTE_MIN
                        // sequence.
                        switch (param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "EEPROM_LTE_modP_WR":
                                EEPROM_LTE_modP_WR();
                                break;
                            case "EEPROM_LTE_modP_RD":
                                EEPROM_LTE_modP_RD();
                                break;

                            case "KALIBZ0P_5V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_5V0();
                                break;

                            case "PROG_MODEM_LTE":
                                PROG_MODEM_LTE();
                                break;

                            case "TIME_PULZ_ON_LTE_MIN":
                            case "TIME_PULZ_ON_LTE_MAX":
                            case "VDD_EXT_1V8_LTE_MIN":
                            case "VDD_EXT_1V8_LTE_MAX":
                            case "TEST_MODEM_LTE":
                            case "IVST_3V_LTE_MIN":
                            case "IVST_3V_LTE_MAX":
                            case "U_NAP38_3V_LTE_MIN":
                            case "U_NAP38_3V_LTE_MAX":

                            case "U_Q4_Q8_ON_LTE_MIN":
                            case "U_Q4_Q8_ON_LTE_MAX":

                            case "INA_I_38mA_LTE_MIN":
                            case "INA_I_38mA_LTE_MAX":
                                TIME_PULZ_ON_LTE_MIN();
                                break;

                            case "IVST_4V0_ZAT_MIN":
                            case "IVST_4V0_ZAT_MAX":
                            case "UNAP38_4V_ZAT_MIN":
                            case "UNAP38_4V_ZAT_MAX":
                            case "IVST_7V0_ZAT_MIN":
                            case "IVST_7V0_ZAT_MAX":
                            case "UNAP38_7V_ZAT_MIN":
                            case "UNAP38_7V_ZAT_MAX":
                                IVST_4V0_ZAT_MIN();
                                break;

                            case "U_TP10_5V_MIN":
                            case "U_TP10_5V_MAX":
                            case "U_UBAT_MIN":
                            case "U_UBAT_MAX":
                            case "U_TP20_EXT_PWR_MIN":
                            case "U_TP20_EXT_PWR_MAX":
                            case "U_EXT_PWR_OFF_MIN":
                            case "U_EXT_PWR_OFF_MAX":
                            case "U_EXT_PWR_ON_MIN":
                            case "U_EXT_PWR_ON_MAX":
                                U_TP10_5V_MIN();
                                break;

                            case "U_TP13_OFF_MIN":
                            case "U_TP13_OFF_MAX":
                            case "U_TP13_ON_MIN":
                            case "U_TP13_ON_MAX":
                            case "U_TP15_Q6_OFF_MIN":
                            case "U_TP15_Q6_OFF_MAX":
                            case "I_D6_ON_MIN":
                            case "I_D6_ON_MAX":
                                U_TP13_OFF_MIN();
                                break;
                            case "U_TP14_OFF_MIN":
                            case "U_TP14_OFF_MAX":
                            case "U_TP14_ON_MIN":
                            case "U_TP14_ON_MAX":
                            case "U_TP15_Q8_OFF_MIN":
                            case "U_TP15_Q8_OFF_MAX":
                            case "I_D7_ON_MIN":
                            case "I_D7_ON_MAX":
                                U_TP14_OFF_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Clears the BIN outputs and the source before moving the multiplexers. It parks every
            /// multiplexer on uhit except MUX6 on U19, zeroes all DMUX selections, logs the
            /// power-off, and waits 200 ms so the next step starts from a settled, unpowered
            /// fixture.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.uhit, MUX1.uhit, MUX2.uhit, MUX3.uhit, MUX4.uhit, MUX5.uhit, MUX6.U19, MUX7.uhit);
                DMUXNastav(0x00, 0x00, 0x00, 0x00, 0x00, 0, 0, 0x00);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

        }
    }
}
