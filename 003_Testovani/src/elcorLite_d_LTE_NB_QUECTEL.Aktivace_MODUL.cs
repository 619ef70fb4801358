/*
 * Runs the test list in the form grid for this board. It opens the tester and the PPZ148C1 port,
 * walks the selected rows, and sends each parameter name through a switch to the routine that
 * measures it. Many names share one routine, and the Namereno check skips a row whose value is
 * already present. The tester is closed in a finally block whatever happens. OdpojSignal returns
 * supply, outputs and routing to a rest state between steps.
 */
using System;
using System.Data;

using EEPROM;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_NB_QUECTEL
        {
            #region--- výběr test   O_IN_BAT ------ O_IN_EXT ---- pro elcorLite_d_LTE_NB 
            /// <summary>
            /// Rows are filtered by TESTUJ only when that grid column is visible; with the column
            /// hidden, every row is run. An exception from any step ends the loop, so later rows
            /// are not processed, but Tester_Close still runs.
            /// </summary>
            public static void Parametry()   // min. PPZ148C 
            {

                DataTable tabulka = (DataTable)frm.grid.DataSource;
                try
                {
                    // DataTable.Select with an empty filter string returns all rows.
                    DataRow[] poleTestu = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // The return is inside the try block, so Tester_Close runs even though
                    // Tester_Open has not been called yet.
                    if (poleTestu == null || poleTestu.Length.Equals(0)) return;
                    // The tester and the port are opened once for the whole list, not per step.
                    Tester_Open("PPZ363", 10);
                    usbC1.Open_Desc("PPZ148C1", 9600);
                    foreach (DataRow row in poleTestu)
                    {
                        string sPARAMETR = row["PARAMETR"].ToString();
                        // Rows without a parameter name are skipped with no message.
                        if (string.IsNullOrEmpty(sPARAMETR)) continue;
                        // A non-empty result from Namereno skips the row. For a grouped case, this
                        // keeps the routine from running once for each of its names, provided the
                        // routine stored values under them.
                        if (!string.IsNullOrEmpty(Namereno(sPARAMETR))) continue;
                        // Called with the name before dispatch, including names the switch has no
                        // case for.
                        frm.Blikej_gridem(sPARAMETR);
                        // There is no default case, so a name matching no case passes through
                        // without any action and is not measured.
                        switch (sPARAMETR)
                        {
                            #region--- hlavní MENU "POLE" na formu
                            case "POLE":
                            case "TESTER_VYR_C":
                            case "POLE_D_VYR_C":
                            Tester_identif();
                            break;


                            #region--- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ------- KONTROLA ---
                            case "VER_DPS":
                                VER_DPS();
                                break;

                            #endregion

                            #region--- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu ------- VÝŘEZ A KALIBRACE 0 bodu --- 
                            case "KONT_VYR_CISLA":
                            KONT_VYR_CISLA();
                            break;

                            // Every name from here down to U_I_MAX_MAX runs KALIBZ0P_3V6; the
                            // first one in the grid that Namereno reports as empty triggers it.
                            case "KALIBZ0P_3V6":   // nastavení na 3V6 dle dokumentace
                            case "Iklid_3V6_MIN":
                            case "Iklid_3V6_MAX":
                            case "VBAT_3V6_MIN":
                            case "VBAT_3V6_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX":
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "I_ZKRAT_3V6_MIN":
                            case "I_ZKRAT_3V6_MAX":
                            case "I_ZKRAT_2V_MIN":
                            case "I_ZKRAT_2V_MAX":
                            case "I_VYST_330_MIN":
                            case "I_VYST_330_MAX":

                            case "R57_MIN":
                            case "R57_MAX":
                            case "R78_MIN":
                            case "R78_MAX":
                            case "Q19_Q21_MIN":       // load_switch
                            case "Q19_Q21_MAX":
                            case "I_MAX_MIN":
                            case "I_MAX_MAX":
                            case "U_I_MAX_MIN":
                            case "U_I_MAX_MAX":
                            KALIBZ0P_3V6();
                            break;

                            #endregion

                            #region--- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- Q3 --- 
                            // PROG_MODEM_BC95_G is also the routine for the IMEI and VER_SW_MODEM
                            // names.
                            case "PROG_MODEM_BC95_G":
                            case "IMEI":
                            case "VER_SW_MODEM":
                                PROG_MODEM_BC95_G();
                                break;
                                #endregion

                            #region--- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- EEPROM --- 
                            // Write and read are separate cases, so the grid order decides whether
                            // a read comes after its write.
                            case "EEPROM_A_CELL_DOUBLE_WR":
                                EEPROM_A_CELL_DOUBLE_WR();
                                break;

                            case "EEPROM_A_CELL_DOUBLE_RD":
                                EEPROM_A_CELL_DOUBLE_RD();
                                break;

                            case "EEPROM_LTE_NB1_BC95_WR":
                                EEPROM_LTE_NB1_BC95_WR();
                                break;

                            case "EEPROM_LTE_NB1_BC95_RD":
                                EEPROM_LTE_NB1_BC95_RD();
                                break;

                            case "EEPROM_RD":
                                EEPROM_RD();
                                break;
                            #endregion


                            #region--- UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem - UBAT modem -----
                            case "TEST_MODEM_BC95_G":
                                TEST_MODEM_BC95_G();
                                break;

                            // All twenty names in this group run PWR2_0V8_MIN.
                            case "PWR2_0V8_MIN":
                            case "PWR2_0V8_MAX":
                            case "PWR2_1V2_MIN":
                            case "PWR2_1V2_MAX":
                            case "U_EXT_PWR_OFF_MIN":     // napájení vypnuto
                            case "U_EXT_PWR_OFF_MAX":
                            case "PWR2_3V0_MIN":
                            case "PWR2_3V0_MAX":
                            case "U_EXT_PWR_ON_MIN":      // napájení zapnuto
                            case "U_EXT_PWR_ON_MAX":
                            case "I_IN_BAT_MIN":
                            case "I_IN_BAT_MAX":
                            case "I_IN_EXT_MIN":
                            case "I_IN_EXT_MAX":
                            case "U_IN_BAT_MIN":
                            case "U_IN_BAT_MAX":
                            case "U_D3_MIN":
                            case "U_D3_MAX":
                            case "U_T1_MIN":
                            case "U_T1_MAX":
                            PWR2_0V8_MIN();
                            break;

                            case "U_MODEM_MIN":
                            case "U_MODEM_MAX":
                            case "U_TP18_MIN":
                            case "U_TP18_MAX":
                            case "U_COMP_ON_MIN":
                            case "U_COMP_ON_MAX":
                            case "U_COMP_OFF_MIN":
                            case "U_COMP_OFF_MAX":
                            U_MODEM_MIN();
                            break;

                            case "U_SUPERKAP_MIN":
                            case "U_SUPERKAP_MAX":
                            U_SUPERKAP_MIN();
                            break;

                            case "D6_MIN":
                            case "D6_MAX":
                            case "U_R53_R56_MIN":
                            case "U_R53_R56_MAX":
                            case "D7_MIN":
                            case "D7_MAX":
                            D6_MIN();
                            break;

                            case "U_NAP_MODEM_MIN":    // kontrola napájení před připojením modemu
                            case "U_NAP_MODEM_MAX":
                            case "U_NAP_MODEM_ZAT_MIN":
                            case "U_NAP_MODEM_ZAT_MAX":
                            case "I_MODEM_ZAT_MIN":
                            case "I_MODEM_ZAT_MAX":
                            case "U_TRANZISTORY_MIN":
                            case "U_TRANZISTORY_MAX":
                            case "I_MODEM_ZKRAT_MIN":    // zkrat
                            case "I_MODEM_ZKRAT_MAX":
                            U_NAP_MODEM_MIN();
                            break;

                            // The _1 and _2 TP100 groups have separate routines, U_TP100_ON_1_MIN
                            // and U_TP100_ON_2_MIN.
                            case "U_TP100_ON_1_MIN":
                            case "U_TP100_ON_1_MAX":
                            case "U_TP100_OFF_1_MIN":
                            case "U_TP100_OFF_1_MAX":
                            case "I_OMEZ_1_MIN":
                            case "I_OMEZ_1_MAX":
                            U_TP100_ON_1_MIN();
                            break;

                            case "U_TP100_ON_2_MIN":
                            case "U_TP100_ON_2_MAX":
                            case "U_TP100_OFF_2_MIN":
                            case "U_TP100_OFF_2_MAX":
                            case "I_OMEZ_2_MIN":
                            case "I_OMEZ_2_MAX":
                            U_TP100_ON_2_MIN();
                            break;
                            #endregion

                            #region Aktivace měřících bodů - pouze s kontaktními sondami (bez UV EDT_signálů)

                            #region MODUL_U_NAP_MODEM_ZAT - MODUL_U_NAP_MODEM_ZAT - MODUL_U_NAP_MODEM_ZAT - MODUL_U_NAP_MODEM_ZAT - MODUL_U_NAP_MODEM_ZAT - MODUL_U_NAP_MODEM_ZAT
                            // Names with the MODUL_ prefix go to their own routines, separate from
                            // the unprefixed groups above with similar names.
                            case "MODUL_BAT_SUP_MIN":
                            case "MODUL_BAT_SUP_MAX":
                            MODUL_BAT_SUP_MIN();
                            break;



                            // These eighteen names run MODUL_PWR2_0V8_MIN. Unlike the PWR2_0V8_MIN
                            // group, this list has no I_IN_BAT names.
                            case "MODUL_PWR2_0V8_MIN":
                            case "MODUL_PWR2_0V8_MAX":
                            case "MODUL_PWR2_1V2_MIN":
                            case "MODUL_PWR2_1V2_MAX":
                            case "MODUL_U_EXT_PWR_OFF_MIN":   //  napájení vypnuto
                            case "MODUL_U_EXT_PWR_OFF_MAX":
                            case "MODUL_PWR2_3V0_MIN":
                            case "MODUL_PWR2_3V0_MAX":
                            case "MODUL_U_EXT_PWR_ON_MIN":    // napájení zapnuto
                            case "MODUL_U_EXT_PWR_ON_MAX":
                            case "MODUL_I_IN_EXT_MIN":
                            case "MODUL_I_IN_EXT_MAX":
                            case "MODUL_U_IN_BAT_MIN":
                            case "MODUL_U_IN_BAT_MAX":
                            case "MODUL_U_D3_MIN":
                            case "MODUL_U_D3_MAX":
                            case "MODUL_U_T1_MIN":
                            case "MODUL_U_T1_MAX":
                            MODUL_PWR2_0V8_MIN();
                            break;


                            case "MODUL_U_NAP_MODEM_ZAT_MIN":
                            case "MODUL_U_NAP_MODEM_ZAT_MAX":
                            case "MODUL_I_NAP_MODEM_ZAT_MIN":
                            case "MODUL_I_NAP_MODEM_ZAT_MAX":
                            case "MODUL_U_Q1_Q3_Q13_MIN":
                            case "MODUL_U_Q1_Q3_Q13_MAX":
                            MODUL_U_NAP_MODEM_ZAT_MIN();
                            break;
                            #endregion

                            // MODUL_U_SUPERKAP
                            #region MODUL_U_SUPERKAP  - MODUL_U_SUPERKAP  - MODUL_U_SUPERKAP  - MODUL_U_SUPERKAP  - MODUL_U_SUPERKAP  - MODUL_U_SUPERKAP 
                            case "MODUL_U_SUPERKAP_MIN":
                            case "MODUL_U_SUPERKAP_MAX":
                            MODUL_U_SUPERKAP_MIN();
                            break;
                            #endregion

                            // MODUL_U_MODEM_OFF a MODUL_VBAT
                            #region MODUL_U_MODEM_OFF  - MODUL_U_MODEM_OFF  - MODUL_U_MODEM_OFF  - MODUL_U_MODEM_OFF  - MODUL_U_MODEM_OFF 
                            case "MODUL_VBAT_MIN":
                            case "MODUL_VBAT_MAX":
                            case "MODUL_U_MODEM_OFF_MIN":
                            case "MODUL_U_MODEM_OFF_MAX":
                            MODUL_VBAT_MIN();
                            break;
                                #endregion
                            #endregion

                            #endregion hlavní MENU "POLE" na formu
                        } // switch
                    } //foreach
                }
                finally
                {
                    // Runs on normal completion, on the early return and when a step throws.
                    Tester_Close();
                }
            } // Parametry

            /// <summary>
            /// Resets the fixture: all BIN outputs go to 0 in one call and both ZNastav values to
            /// 0.0. Every MUX is set to Open except MUX6, which goes back to U_H1, and all DMUX
            /// values are set to 0. U_H1 on MUX6 is the setting most step routings use, so that one
            /// path stays in place between steps. Each reset ends with a 200 ms wait after the
            /// message.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav((UInt16)0);
                ZNastav(0.0, 0.0);
                MUXNastav(MUX0.Open, MUX1.Open, MUX2.Open, MUX3.Open, MUX4.Open, MUX5.Open , MUX6.U_H1, MUX7.Open );
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            #endregion
        }
    }
}
