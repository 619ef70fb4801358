/*
 * Runs the basic nanoElcor_d test pass. Parametry opens the tester and both USB ports, walks the
 * grid's selected rows and, for each row not yet measured, calls the handler that the row's
 * PARAMETR name selects. It follows the same pattern as the RS232 runner, but it opens tester
 * PPZ205 and runs the ports at 38400 baud. The handlers do the measuring and storing. This method
 * only chooses a handler, marks the row with Blikej_gridem, and ensures that Tester_Close runs
 * through its finally block.
 */
namespace Testovani
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Ciselniky;
    internal static partial class Testy
    {
        /// <summary>
        /// Testy modulu nanoElcor_d
        /// </summary>
        public static partial class nanoElcor_d_zakladni
        {
            //1W RTC
            /// <summary>
            /// These constants have no use in this runner itself.
            /// </summary>

            //Smer: Pnet -> MSP
            const double k = 0.0005488134;
            const double ofset = 0.0f;

            //Smer: MSP -> Pnet

            public static void Parametry()
            {
                // A DataSource that is not a DataTable throws here, before the try block, so
                // Tester_Close is not called in that case.
                System.Data.DataTable dataTable = (System.Data.DataTable)Testy.frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are selected.
                    // When it is hidden, the empty filter returns every row.
                    System.Data.DataRow[] selection = dataTable.Select((Testy.frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");
                    if ((selection == null) || (selection.Length.Equals(0)))
                        return;

                    // The tester and both ports are opened once before the loop and stay open for
                    // the whole pass. Only the tester is closed, in the finally block.
                    Testy.Tester_Open("PPZ205", 10);
                    Testy.usbC0.Open_Desc("PPZ148C0", 38400);
                    Testy.usbC1.Open_Desc("PPZ148C1", 38400);

                    foreach (System.Data.DataRow drow in selection)
                    {
                        string parametr = drow["PARAMETR"].ToString();
                        // Rows with no name, or with a value that Namereno already reports, are
                        // skipped. This is what stops a handler that fills several rows from
                        // running again for its other rows.
                        if (string.IsNullOrEmpty(parametr) || (!string.IsNullOrEmpty(Testy.Namereno(parametr))))
                            continue;//datum do řádku už bylo naměřeno

                        Testy.frm.Blikej_gridem(parametr);
                        // A name with no matching case is passed over and nothing is stored. Many
                        // handlers answer to several names; for example, KOR_PT1000_PTLAK serves
                        // twelve names and IKL_NAP_BAT serves four. The order of rows therefore
                        // decides which name triggers a shared handler.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif(); break;

                            #region Zakladni testy
                            case "PREP_U":
                            case "PREP_V":
                                PREP(); break;

                            case "VER_DPS":
                                // VER_DPS here calls VyrInfoToshiba, not Testy.VER_DPS as the
                                // RS232 runner does.
                                VyrInfoToshiba(); break;

                            case "VER_SW_TOSH":
                            case "VER_LOAD_TOSH":
                            case "TYP_ZAR_TOSH":
                                VerSwLoadToshiba(); break;

                            case "FLASH":
                                FLASH(); break;

                            case "RTC":
                                RTC(); break;
                            case "RTC_10s_MIN":
                            case "RTC_10s_MAX":
                                RTC_10s(); break;
                            case "LOAD_MSP":
                                LOAD_MSP(); break;


                            case "BlowFuse":
                                BlowFuse(); break;
                            // RTC_REG and TYP_MODULU both run RTC_REG.
                            case "RTC_REG":
                            case "TYP_MODULU":
                                RTC_REG(); break;
                            case "RTC_STATUS":
                                RTC_STATUS(); break;
                            case "VER_SW_MSP":
                                VER_SW_MSP(); break;
                            case "INT_T_REG":
                                INT_T(); break;
                            case "INT_T_STATUS":
                                INT_T_STATUS(); break;
                            case "BAROM_SNIMAC":
                                BAROM_SNIMAC(); break;
                            case "VCC_DISP_ON":
                            case "IKL_NAP_BAT_MIN":
                            case "IKL_NAP_BAT_MAX":
                            case "VCC_DISP_OFF":
                                IKL_NAP_BAT(); break;
                            case "U_ZAL_BAT":
                            case "IKL_ZAL_BAT_MIN":
                            case "IKL_ZAL_BAT_MAX":
                                U_I_ZAL_BAT(); break;
                            case "VZAL":
                                VZAL(); break;

                            case "VCC_MIN":
                            case "VCC_MAX":
                                VCC(); break;

                            case "DI13_1":
                                DI13_1(); break;
                            case "DI13_0":
                                DI13_0(); break;
                            case "DO1_1":
                            case "DO2_1":
                                DO12_1(); break;
                            case "DO1_0":
                            case "DO2_0":
                                DO12_0(); break;
                            case "AVCC_J27_MIN":
                            case "AVCC_J27_MAX":
                            case "AVCC_J13_MIN":
                            case "AVCC_J13_MAX":
                            case "1W_DATA1":
                                AVCC_1W_DATA1(); break;
                            case "PT1000_KOR_MIN":
                            case "PT1000_KOR_MAX":
                            case "PTLAK_KOR_UP_MIN":
                            case "PTLAK_KOR_UP_MAX":
                            case "PTLAK_KOR_UT_MIN":
                            case "PTLAK_KOR_UT_MAX":
                            case "PT1000_MIN":
                            case "PT1000_MAX":
                            case "PTLAK_MIN":
                            case "PTLAK_MAX":
                            case "PTLAK_TEPL_MIN":
                            case "PTLAK_TEPL_MAX":
                                KOR_PT1000_PTLAK(); break;
                            case "U_1W_DATA0_MIN":
                            case "U_1W_DATA0_MAX":
                                U_I_1W_DATA0(); break;
                            // Iz_10_ETAL and Iz_1W_DATA0 go to the same U_I_1W_DATA0 handler as
                            // the two U_1W_DATA0 limits above, so four names share one method.
                            case "Iz_10_ETAL":
                            case "Iz_1W_DATA0":
                                U_I_1W_DATA0(); break;
                            case "KL_ENTER":
                            case "KL_ESCAPE":
                                Test_klaves(); break;
                            case "U_BCKLIGHT_OFF":
                            case "U_BCKLIGHT_ON":
                                Test_disp_signalu(); break;
                            // These five names and the two backlight names above all run
                            // Test_disp_signalu.
                            case "U_DISP_LED_OFF":
                            case "U_DISP_LED_ON":
                            case "VCC_HIE_OFF":
                            case "VCC_HIE_ON":
                            case "COM_DISP":
                                Test_disp_signalu(); break;
                            case "IKL_MP7_MIN":
                            case "IKL_MP7_MAX":
                                IKL_U_MP7_10_11(); break;
                            // These four names and the two IKL_MP7 limits above all run
                            // IKL_U_MP7_10_11.
                            case "IKL_MP10_MIN":
                            case "IKL_MP10_MAX":
                            case "U_MP11_MIN":
                            case "U_MP11_MAX":
                                IKL_U_MP7_10_11(); break;
                            case "IZ_MP7_ON_MIN":
                            case "IZ_MP7_ON_MAX":
                            case "I_MP16_ON":
                            case "IZ_MP7_OFF_MIN":
                            case "IZ_MP7_OFF_MAX":
                            case "I_MP16_OFF_MIN":
                            case "I_MP16_OFF_MAX":
                            case "U_MP13_ON":
                            case "U_MP13_OFF_MIN":
                            case "U_MP13_OFF_MAX":
                                // Ten names, covering the ON and OFF states of MP7, MP13 and MP16,
                                // share this one handler.
                                IZ_I_U_MP7_13_16(); break;

                            case "1W_DATA2":
                                _1W_DATA2(); break;


                            case "KOM_MP20_14":
                            case "KOM_MP6_19":
                            case "KOM_MOD_TOSH":
                                // KOM_MP20_14, KOM_MP6_19 and KOM_MOD_TOSH all run KOM_GSM.
                                KOM_GSM(); break;
                            case "WDT_MIN":
                            case "WDT_MAX":
                                WDT(); break;
                            #endregion Zakladni testy

                        }
                    }
                }
                finally
                {
                     // Runs on the early return for an empty selection and when any handler
                     // throws, as well as after the loop finishes.
                     Testy.Tester_Close();
                }
            }

        }
    }
}
