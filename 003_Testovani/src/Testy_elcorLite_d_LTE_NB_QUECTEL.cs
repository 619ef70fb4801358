/*
 * Measurement routines for an automated board tester. Each routine sets multiplexer routes
 * (MUXNastav, DMUXNastav), binary outputs (BINNastav), a source (ZNastav) and a meter range
 * (MNastav), then waits for settling, reads a value and stores it under one or more parameter
 * names with frm.Uloz_do_table. Parametry drives a run: it opens the tester, walks the grid's
 * parameter rows and sends each row that still needs a value to the routine that measures that
 * row's whole group. It closes the tester in a finally block, so a throwing routine still releases
 * it. The measuring routines end with OdpojSignal, which resets outputs and routes so the next
 * routine starts from the same baseline.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using FTD2XX_NET;
using KeyManager;
using System.Management;

namespace Testovani
{
    /// <summary>
    /// Class for PPZxxx
    /// </summary>
    static partial class Testy
    {
        /// <summary>
        /// Contains tests for elcorLite_d_LTE_NB_QUECTEL
        /// </summary>
        public static partial class elcorLite_d_LTE_NB_QUECTEL
        {
            #region const

            static byte EEPROM_I2C_BATT_address = 0xA0;
            static byte EEPROM_I2C_MODEM_address = 0xAA;

            static byte EEPROM_ADDR_T_MODULE_INFO = 0;
            static byte EEPROM_ADDR_T_BATT = 56;
            static byte EEPROM_ADDR_T_BATT_DURATION = 72;
            static byte EEPROM_ADDR_T_BATT_CONST = 80;

            static string OK = "OK";
            static string IMEI = "AT+CGSN=2";
            static string FW = "ATi";
            static string REVISION = "Revision:";
            static string AT_CPIN = "AT+CPIN?";
            static string AT_FUN = "AT+CFUN=1";
            static string AT_CPIN_OK = "+CPIN: READY";
            #endregion

            #region Tests

            /// <summary>
            /// Measures three quantities in one pass and writes each under both its MIN and MAX
            /// name. The routing is switched on in three steps with a 100 ms wait after each, and
            /// there is a 500 ms settle before the first reading. The later steps only change some
            /// channels and leave the rest as set before, so the order of the steps matters.
            /// </summary>
            static void MODUL_U_NAP_MODEM_ZAT_MIN()
            {
                string name = "MODUL_U_NAP_MODEM_ZAT_MIN";

                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)3, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                // Turns on binary output 256 before any measurement; the later steps rely on it
                // staying on until OdpojSignal clears it.
                BINNastav((Tester.BINPIN)256, true);
                wait.ms(100);
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)1, (Tester.MUX2)7, (Tester.MUX3)3, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 3, 0, 7, 0, 0, 0, 0);
                wait.ms(100);
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)1, (Tester.MUX2)7, (Tester.MUX3)3, (Tester.MUX4)7, (Tester.MUX5)1, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 3, 0, 7, 0, 1, 0, 0);
                wait.ms(100);
                MNastav((Tester.MERVST)1, 0);
                wait.ms(500);
                double v;
                MCti(out v);
                // The same reading goes into the MIN row and the MAX row, so one measurement fills
                // both limits' rows.
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_NAP_MODEM_ZAT_MAX", v.ToString(), 2);

                name = "MODUL_I_NAP_MODEM_ZAT_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)1, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)1, (Tester.MUX6)2, (Tester.MUX7)3);
                DMUXNastav(0, 3, 0, 0, 0, 1, 4, 7);
                // The meter range is set again after rerouting, before the 100 ms wait and the
                // read.
                MNastav((Tester.MERVST)1, 0);
                wait.ms(100);
                MCti(out v);
                // The raw reading is divided by 0.2; for example, a reading of 0.04 is stored as
                // 0.2.
                v = v / 0.2;
                frm.Uloz_do_table(name, v.ToString(), 1);
                frm.Uloz_do_table("MODUL_I_NAP_MODEM_ZAT_MAX", v.ToString(), 1);

                // This step reuses the binary output and source settings from the earlier steps
                // and only changes routing.
                name = "MODUL_U_Q1_Q3_Q13_MIN";
                MUXNastav((Tester.MUX0)2, (Tester.MUX1)1, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)1, (Tester.MUX6)3, (Tester.MUX7)7);
                DMUXNastav(6, 3, 0, 0, 0, 1, 4, 0);
                MNastav((Tester.MERVST)1, 0);
                wait.ms(100);
                MCti(out v);
                frm.Uloz_do_table(name, v.ToString(), 1);
                frm.Uloz_do_table("MODUL_U_Q1_Q3_Q13_MAX", v.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Measures one voltage after a 500 ms settle and stores it as both MIN and MAX. It
            /// throws if either stored row fails Stav, which stops the rest of the run. OdpojSignal
            /// runs before the throw, so the board is already reset when the exception reaches
            /// Parametry.
            /// </summary>
            static void MODUL_U_SUPERKAP_MIN()
            {
                string name = "MODUL_U_SUPERKAP_MIN";
                MUXNastav((Tester.MUX0)0, (Tester.MUX1)7, (Tester.MUX2)3, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(3, 0, 7, 0, 0, 0, 0, 0);
                // The source is set to 0, 0 before output 256 is turned on, so that output is
                // applied with the source at zero.
                ZNastav(0, 0);
                BINNastav((Tester.BINPIN)256, true);
                MNastav((Tester.MERVST)1, 0);
                wait.ms(500);
                double y;
                MCti(out y);
                frm.Uloz_do_table(name, y.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_SUPERKAP_MAX", y.ToString(), 2);
                OdpojSignal();
                if (!Stav("MODUL_U_SUPERKAP_MIN") || !Stav("MODUL_U_SUPERKAP_MAX")) throw new Exception("Nelze pokračovat v měření");
            }

            /// <summary>
            /// Takes two voltage readings that differ only in the fourth DMUX argument (2, then 7).
            /// Each reading is written under both its MIN and MAX name, and then the outputs are
            /// reset.
            /// </summary>
            static void MODUL_VBAT_MIN()
            {
                string name = "MODUL_VBAT_MIN";
                BINNastav((Tester.BINPIN)256, true);
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)0, (Tester.MUX2)7, (Tester.MUX3)3, (Tester.MUX4)7, (Tester.MUX5)1, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 3, 0, 2, 0, 1, 0, 0);
                MNastav((Tester.MERVST)1, 0);
                wait.ms(100);
                double y;
                MCti(out y);
                frm.Uloz_do_table(name, y.ToString(), 2);
                frm.Uloz_do_table("MODUL_VBAT_MAX", y.ToString(), 2);
                name = "MODUL_U_MODEM_OFF_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)0, (Tester.MUX2)7, (Tester.MUX3)3, (Tester.MUX4)7, (Tester.MUX5)1, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 3, 0, 7, 0, 1, 0, 0);
                MNastav((Tester.MERVST)1, 0);
                wait.ms(100);
                MCti(out y);
                frm.Uloz_do_table(name, y.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_MODEM_OFF_MAX", y.ToString(), 2);
                OdpojSignal();
            }

            #endregion
        }

        /// <summary>
        /// Dispatcher and measurement routines for one tested board. Parametry is the entry point;
        /// the other methods are called from it or from each other and share the tester session it
        /// opens.
        /// </summary>
        public static class indexer_2_module
        {
            /// <summary>
            /// Runs every selected parameter row of the grid against the tester. Each case label
            /// maps to the routine that measures that label's group, and the routine writes all
            /// rows of the group. Labels with no matching case fall to default and are ignored.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;

                try
                {
                    // If the TESTUJ column is visible, only rows with TESTUJ = 1 are taken. If it
                    // is hidden, the empty filter selects every row.
                    System.Data.DataRow[] kroky = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (kroky == null || kroky.Length.Equals(0)) return;
                    // The tester is opened only after it is known that at least one row is
                    // selected.
                    Tester_Open("PPZ391", 10);

                    foreach (System.Data.DataRow krok in kroky)
                    {
                        string param = krok["PARAMETR"].ToString();
                        // Rows with an empty parameter name are skipped, and so are rows for which
                        // Namereno returns any text. A group routine is therefore entered from the
                        // first row of its group that still needs a value.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }
                        // Highlights the grid row that is about to be measured, before the routine
                        // runs.
                        frm.Blikej_gridem(param);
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
                            case "KALIBZ0P":
                                KALIBZ0P();
                                break;
                            case "KALIBZ1P":
                                KALIBZ1P();
                                break;
                            case "TAMPER_OFF_MIN":
                            case "TAMPER_OFF_MAX":
                            case "TAMPER_ON_MIN":
                            case "TAMPER_ON_MAX":
                                // All four tamper labels go to one routine, which measures both
                                // the OFF and ON states.
                                TAMPER_OFF_MIN();
                                break;
                            case "IPR_MIN":
                            case "IPR_MAX":
                                IPR_MIN();
                                break;
                            case "ISTAT_LED1_MIN":
                            case "ISTAT_LED1_MAX":
                            case "ISTAT_LED2_MIN":
                            case "ISTAT_LED2_MAX":
                                ISTAT_LED1_MIN();
                                break;
                            case "UKL_LED1ON_MIN":
                            case "UKL_LED1ON_MAX":
                            case "UKL_LED2ON_MIN":
                            case "UKL_LED2ON_MAX":
                            case "UKL_LED1OUT_MIN":
                            case "UKL_LED1OUT_MAX":
                            case "UKL_LED2OUT_MIN":
                            case "UKL_LED2OUT_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                UKL_LED1ON_MIN();
                                break;
                            case "CHOD_1":
                            case "CHOD_1_CH1_MIN":
                            case "CHOD_1_CH1_MAX":
                            case "CHOD_1_CH2_MIN":
                            case "CHOD_1_CH2_MAX":
                            case "CHOD_1_OT_MIN":
                            case "CHOD_1_OT_MAX":
                            case "CHOD_2":
                            case "CHOD_2_CH1_MIN":
                            case "CHOD_2_CH1_MAX":
                            case "CHOD_2_CH2_MIN":
                            case "CHOD_2_CH2_MAX":
                            case "CHOD_2_OT_MIN":
                            case "CHOD_2_OT_MAX":
                            case "CHOD_3":
                            case "CHOD_3_CH1_MIN":
                            case "CHOD_3_CH1_MAX":
                            case "CHOD_3_CH2_MIN":
                            case "CHOD_3_CH2_MAX":
                            case "CHOD_3_OT_MIN":
                            case "CHOD_3_OT_MAX":
                            case "CHOD_4":
                                // Every CHOD label goes to CHOD_1, which runs the whole sequence
                                // and throws at the first failed NastavOtacky check.
                                CHOD_1();
                                break;
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on a normal end, on an early return and when a routine throws, so the
                    // tester is closed on every path out of the method.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Puts the tester back into its idle state: binary outputs cleared, source set to 0,
            /// 0, the multiplexers set to a fixed pattern and all DMUX channels set to 0. It then
            /// logs a message and waits 200 ms, so the next routine's settings start after the
            /// reset has taken effect.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav((ushort)0);
                ZNastav(0, 0);
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)2, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Calibration step for the first source output. It drives 3.6 on that output, waits
            /// 500 ms, passes 3.6 and 0.2 to KalibZ0, stores the returned value and then resets.
            /// </summary>
            static void KALIBZ0P()
            {
                string name = "KALIBZ0P";
                MUXNastav((Tester.MUX0)3, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(2, 0, 0, 1, 0, 0, 0, 0);
                BINNastav((ushort)0);
                MNastav((Tester.MERVST)1, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double v = KalibZ0(3.6, 0.2);
                frm.Uloz_do_table(name, v.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Mirror of KALIBZ0P for the second source output. The first DMUX argument is 3
            /// instead of 2, the 3.6 is applied on ZNastav's second argument, and the result comes
            /// from KalibZ1.
            /// </summary>
            static void KALIBZ1P()
            {
                string name = "KALIBZ1P";
                MUXNastav((Tester.MUX0)3, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(3, 0, 0, 1, 0, 0, 0, 0);
                BINNastav((ushort)0);
                MNastav((Tester.MERVST)1, 0);
                ZNastav(0, 3.6);
                wait.ms(500);
                double v = KalibZ1(3.6, 0.2);
                frm.Uloz_do_table(name, v.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Measures two currents on the 5 range after a 1000 ms settle, using CtiPrumer with
            /// 100 and 500 as its arguments. The second measurement only reroutes MUX6/MUX7 and
            /// DMUX, and it keeps the binary output, source and range from the first.
            /// </summary>
            static void ISTAT_LED1_MIN()
            {
                string name = "ISTAT_LED1_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)0, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);
                BINNastav(1);
                MNastav((Tester.MERVST)5, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);
                double v;
                // An averaged read is used here instead of the single MCti read used for voltages.
                CtiPrumer(out v, 100, 500);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("ISTAT_LED1_MAX", v.ToString(), 2);

                name = "ISTAT_LED2_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
                wait.ms(1000);
                CtiPrumer(out v, 100, 500);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("ISTAT_LED2_MAX", v.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Runs five measurements in sequence, each set up by changing only the routing left by
            /// the step before. The two LED ON voltages are doubled, the two OUT voltages are
            /// stored as read, and the final current is switched to the 5 range and divided by 10.
            /// </summary>
            static void UKL_LED1ON_MIN()
            {
                string name = "UKL_LED1ON_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)3, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 0, 0, 7, 0);
                BINNastav(1);
                MNastav((Tester.MERVST)1, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double v;
                CtiPrumer(out v, 100, 100);
                // For example, an averaged reading of 1.6 is stored as 3.2.
                v = v * 2;
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("UKL_LED1ON_MAX", v.ToString(), 2);

                name = "UKL_LED2ON_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)3);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 7);
                // Only 100 ms of settling follows this reroute, because the source and binary
                // output are already stable from the first step.
                wait.ms(100);
                CtiPrumer(out v, 100, 100);
                v = v * 2;
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("UKL_LED2ON_MAX", v.ToString(), 2);

                name = "UKL_LED1OUT_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 1, 0, 0, 0);
                wait.ms(100);
                CtiPrumer(out v, 100, 100);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("UKL_LED1OUT_MAX", v.ToString(), 2);

                name = "UKL_LED2OUT_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 2, 0, 0, 0);
                wait.ms(100);
                CtiPrumer(out v, 100, 100);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("UKL_LED2OUT_MAX", v.ToString(), 2);

                name = "IKL_MIN";
                // All routes are set to 7 and all DMUX channels to 0 here. Unlike OdpojSignal,
                // this leaves MUX6 at 7 and keeps the source and binary output on.
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav((Tester.MERVST)5, 0);
                wait.ms(1000);
                CtiPrumer(out v, 100, 500);
                // For example, an averaged reading of 4.5 is stored as 0.45.
                v = v / 10;
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("IKL_MAX", v.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// A single averaged current measurement with binary output value 211, the 5 range and
            /// a 1000 ms settle, stored as both IPR_MIN and IPR_MAX.
            /// </summary>
            static void IPR_MIN()
            {
                string name = "IPR_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)0, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0);
                BINNastav(211);
                MNastav((Tester.MERVST)5, 0);
                ZNastav(3.6, 0);
                wait.ms(1000);
                double v;
                CtiPrumer(out v, 100, 500);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("IPR_MAX", v.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Runs four NastavOtacky settings. After each of the first three, it reads two bytes
            /// and stores their mean. The OK or ERR result is written before the exception is
            /// thrown, so a failed step still leaves its row filled.
            /// </summary>
            static void CHOD_1()
            {
                string name = "CHOD_1";
                ZNastav(3.6, 10);
                wait.ms(100);
                double v;
                // Both calls run before either result is checked, so the second setting is applied
                // even if the first failed.
                bool test = NastavOtacky(true, true, false, false);
                bool test2 = NastavOtacky(true, false, true, false);
                // The non-short-circuit & is used on two values that are already computed; the row
                // is OK only when both checks passed.
                frm.Uloz_do_table(name, test & test2 ? "OK" : "ERR");
                if (!test || !test2) throw new Exception("Motor se zastavil!");

                name = "CHOD_1_CH1_MIN";
                wait.ms(100);
                byte b1 = PrectiByteKanal1();
                frm.Uloz_do_table(name, b1.ToString(), 0);
                frm.Uloz_do_table("CHOD_1_CH1_MAX", b1.ToString(), 0);
                wait.ms(100);

                name = "CHOD_1_CH2_MIN";
                byte b2 = PrectiByteKanal2();
                frm.Uloz_do_table(name, b2.ToString(), 0);
                frm.Uloz_do_table("CHOD_1_CH2_MAX", b2.ToString(), 0);

                name = "CHOD_1_OT_MIN";
                // The mean is computed in floating point; for example, bytes 100 and 103 give
                // 101.5.
                v = (b1 + b2) / 2.0;
                frm.Uloz_do_table(name, v.ToString(), 1);
                frm.Uloz_do_table("CHOD_1_OT_MAX", v.ToString(), 1);

                name = "CHOD_2";
                test = NastavOtacky(false, true, false, false);
                test2 = NastavOtacky(false, true, true, true);
                frm.Uloz_do_table(name, test & test2 ? "OK" : "ERR");
                if (!test || !test2) throw new Exception("Motor se zastavil!");

                name = "CHOD_2_CH1_MIN";
                wait.ms(100);
                b1 = PrectiByteKanal1();
                frm.Uloz_do_table(name, b1.ToString(), 0);
                frm.Uloz_do_table("CHOD_2_CH1_MAX", b1.ToString(), 0);
                wait.ms(100);

                name = "CHOD_2_CH2_MIN";
                b2 = PrectiByteKanal2();
                frm.Uloz_do_table(name, b2.ToString(), 0);
                frm.Uloz_do_table("CHOD_2_CH2_MAX", b2.ToString(), 0);

                name = "CHOD_2_OT_MIN";
                v = (b1 + b2) / 2.0;
                frm.Uloz_do_table(name, v.ToString(), 1);
                frm.Uloz_do_table("CHOD_2_OT_MAX", v.ToString(), 1);

                name = "CHOD_3";
                test = NastavOtacky(true, true, false, false);
                test2 = NastavOtacky(true, true, true, true);
                frm.Uloz_do_table(name, test & test2 ? "OK" : "ERR");
                if (!test || !test2) throw new Exception("Motor se zastavil!");

                name = "CHOD_3_CH1_MIN";
                wait.ms(100);
                b1 = PrectiByteKanal1();
                frm.Uloz_do_table(name, b1.ToString(), 0);
                frm.Uloz_do_table("CHOD_3_CH1_MAX", b1.ToString(), 0);
                wait.ms(100);

                name = "CHOD_3_CH2_MIN";
                b2 = PrectiByteKanal2();
                frm.Uloz_do_table(name, b2.ToString(), 0);
                frm.Uloz_do_table("CHOD_3_CH2_MAX", b2.ToString(), 0);

                name = "CHOD_3_OT_MIN";
                v = (b1 + b2) / 2.0;
                frm.Uloz_do_table(name, v.ToString(), 1);
                frm.Uloz_do_table("CHOD_3_OT_MAX", v.ToString(), 1);

                name = "CHOD_4";
                // The last setting is checked once and no bytes are read after it.
                test = NastavOtacky(false, true, true, false);
                frm.Uloz_do_table(name, test ? "OK" : "ERR");
                if (!test) throw new Exception("Motor se zastavil!");
                OdpojSignal();
            }

            /// <summary>
            /// Applies one setting and reports whether the reading stays at or below 0.1. The first
            /// argument chooses between two pairs of binary values (999 with 3047, or 2023 with
            /// 4071). Each of the other three arguments sets its channel's route to 7 when true and
            /// 1 when false. The second value of the pair is written just before CekejNaInterval,
            /// and the first is restored right after, so the outputs go back to the pre-measurement
            /// value whatever the result.
            /// </summary>
            static bool NastavOtacky(bool smer, bool dva, bool ctyri, bool osm)
            {
                if (smer) BINNastav(999);
                else BINNastav(2023);

                wait.ms(100);
                // Routing is fully cleared and given 100 ms to settle before the new routes are
                // applied.
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)7, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                double v;
                Tester.MUX2 x1;
                Tester.MUX3 x2;
                Tester.MUX4 x3;
                if (dva) x1 = (Tester.MUX2)7; else x1 = (Tester.MUX2)1;
                if (ctyri) x2 = (Tester.MUX3)7; else x2 = (Tester.MUX3)1;
                if (osm) x3 = (Tester.MUX4)7; else x3 = (Tester.MUX4)1;
                MUXNastav((Tester.MUX0)3, (Tester.MUX1)7, x1, x2, x3, (Tester.MUX5)7, (Tester.MUX6)0, (Tester.MUX7)0);
                DMUXNastav(7, 0, 7, 7, 7, 0, 6, 6);
                MNastav((Tester.MERVST)8, 0);
                wait.ms(100);
                if (smer) BINNastav(3047);
                else BINNastav(4071);
                // The outcome depends only on the final v returned here: exactly 0.1 counts as a
                // pass and anything above it as a failure.
                CekejNaInterval(out v, 0, 0.1, 100, 10000);
                if (smer) BINNastav(999);
                else BINNastav(2023);
                if (v > 0.1) return false;
                else return true;
            }

            /// <summary>
            /// Reads eight logic levels one bit at a time by stepping the sixth DMUX argument from
            /// 0 to 7, with a 50 ms settle per bit. A reading above 2 sets bit j, and a reading
            /// below 0.5 leaves it clear. For example, high levels on j = 0 and j = 3 give 1 + 8 =
            /// 9.
            /// </summary>
            static byte PrectiByteKanal1()
            {
                double v = 0;
                byte b = 0;
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)3, (Tester.MUX6)0, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 0, 0, 6, 0);
                MNastav((Tester.MERVST)1, 0);
                for (byte j = 0; j < 8; j++)
                {
                    DMUXNastav(0, 0, 0, 1, 0, j, 6, 0);
                    wait.ms(50);
                    MCti(out v);
                    if (v > 2) b = (byte)(b + (1 << j));
                    else if (v < 0.5) continue;
                    else throw new Exception("Chyba čtení logcikého bytu na P5.0-P5.7");
                }
                return b;
            }

            /// <summary>
            /// Same bit-by-bit read as PrectiByteKanal1, but routed through MUX1 and stepping the
            /// second DMUX argument, so the two readers differ only in which channel is scanned.
            /// </summary>
            static byte PrectiByteKanal2()
            {
                double v = 0;
                byte b = 0;
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)3, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)7, (Tester.MUX5)7, (Tester.MUX6)0, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 0, 0, 6, 0);
                MNastav((Tester.MERVST)1, 0);
                for (byte j = 0; j < 8; j++)
                {
                    DMUXNastav(0, j, 0, 1, 0, 0, 6, 0);
                    wait.ms(50);
                    MCti(out v);
                    if (v > 2) b = (byte)(b + (1 << j));
                    else if (v < 0.5) continue;
                    else throw new Exception("Chyba čtení logcikého bytu na P1.0-P1.7");
                }
                return b;
            }

            /// <summary>
            /// Stores the tamper OFF level, then asks the operator to act and shows two alternating
            /// images for 10 × 500 ms, about five seconds. It then waits through CekejNaInterval
            /// with a timeout argument of 10000 and stores the ON level. The prompt and image are
            /// cleared before the values are written.
            /// </summary>
            static void TAMPER_OFF_MIN()
            {
                string name = "TAMPER_OFF_MIN";
                MUXNastav((Tester.MUX0)7, (Tester.MUX1)7, (Tester.MUX2)7, (Tester.MUX3)2, (Tester.MUX4)3, (Tester.MUX5)7, (Tester.MUX6)7, (Tester.MUX7)7);
                DMUXNastav(0, 0, 0, 1, 3, 0, 0, 0);
                BINNastav(1);
                MNastav((Tester.MERVST)1, 0);
                ZNastav(3.6, 0);
                wait.ms(500);
                double v;
                // This averaged read is the OFF value and is taken before the operator is
                // prompted.
                CtiPrumer(out v, 100, 500);
                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("TAMPER_OFF_MAX", v.ToString(), 2);

                name = "TAMPER_ON_MIN";
                frm.textBoxResult.Text = "Přiložte magnet.";
                frm.pictureBoxVysledek.Visible = true;
                for (int i = 0; i < 10; i++)
                {
                    // Even iterations show one image and odd ones the other, so the display
                    // alternates five times each.
                    if ((i % 2) == 0) { frm.NastavImage("PPZ391s.jpg"); }
                    else { frm.NastavImage("PPZ391magnet.jpg"); }
                    wait.ms(500);
                }
                // This overload takes the parameter name along with its bounds and timing
                // arguments. Its v becomes the stored ON value.
                CekejNaInterval(name, out v, 0, 100, 10000, 500);
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;

                frm.Uloz_do_table(name, v.ToString(), 2);
                frm.Uloz_do_table("TAMPER_ON_MAX", v.ToString(), 2);
                OdpojSignal();
            }
        }


        public static partial class elcorLite_d_zakladni_pico
        {
            #region Const
            /// <summary>
            /// Declared as const, so this is a compile-time value of 30 shared by this class's
            /// partial parts.
            /// </summary>
            const byte repeatCom = 30;
            #endregion
        }

    }
}
