/*
 * Drives the PSE_DZ test run from the rows of frm.grid and holds the measurement methods it
 * dispatches to. Parametry picks the rows, opens the tester, and for each row highlights it with
 * Blikej_gridem and calls the matching method. A finally block closes the tester however the loop
 * ends. The measurement methods configure the fixture, read with MCti or MCtiZ1Nastav, and write
 * each reading under both the _MIN and _MAX names. They finish with OdpojSignal, which zeroes the
 * settings before the next method runs.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Data;
using Ciselniky;

using Tester;
using FTD2XX_NET;
using System.Data.SqlClient;
using KeyManager;

namespace Testovani
{
    static partial class Testy
    {
        static public partial class PSE_DZ
        {
            #region Parametry
            public static void Parametry()
            {
                // The cast happens before the try block, so a DataSource that is not a DataTable
                // throws without reaching Tester_Close.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // With TESTUJ visible, only rows where TESTUJ = 1 are taken; with it hidden,
                    // the filter expression is empty and Select does not narrow the rows by
                    // TESTUJ.
                    DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so Tester_Close is reached even
                    // though Tester_Open has not been called yet.
                    if (dr == null || dr.Length.Equals(0) == true)
                        return;

                    Tester_Open("PPZ321", 10);
                    foreach (DataRow r in dr)
                    {
                        string param = r["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(param))
                        {
                            //Nevyplnil vyrobce jedou co udelat
                            continue;
                        }
                        // A row is skipped when Namereno returns a non-empty string for its
                        // parameter.
                        if (!string.IsNullOrEmpty(Namereno(param)))
                        {
                            continue;
                        }

                        frm.Blikej_gridem(param);
                        // Several names map to one method. U_TP6_4_MIN, U_TP12_O9_ON_MIN and
                        // U_TP15_MIN each record every name in their group in one run. For
                        // example, a row with I_TP1_MAX runs U_TP6_4_MIN, which also stores
                        // U_TP6_4 and U_TP1_6. A name with no case does nothing beyond the
                        // Blikej_gridem call.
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
                            case "KALIBZ":
                                KalibZNastav();
                                break;
                            case "U_TP6_4_MIN":
                            case "U_TP6_4_MAX":
                            case "U_TP1_6_MIN":
                            case "U_TP1_6_MAX":
                            case "I_TP1_MIN":
                            case "I_TP1_MAX":
                                U_TP6_4_MIN();
                                break;
                            case "U_TP12_Z1_3_MIN":
                            case "U_TP12_Z1_3_MAX":
                                U_TP12_Z1_3_MIN();
                                break;
                            case "U_TP12_O9_ON_MIN":
                            case "U_TP12_O9_ON_MAX":
                            case "U_TP12_O9_OFF_MIN":
                            case "U_TP12_O9_OFF_MAX":
                            case "U_TP12_O10_ON_MIN":
                            case "U_TP12_O10_ON_MAX":
                            case "U_TP12_O10_OFF_MIN":
                            case "U_TP12_O10_OFF_MAX":
                            case "U_TP12_O11_ON_MIN":
                            case "U_TP12_O11_ON_MAX":
                            case "U_TP12_O11_OFF_MIN":
                            case "U_TP12_O11_OFF_MAX":
                                U_TP12_O9_ON_MIN();
                                break;
                            case "U_TP15_MIN":
                            case "U_TP15_MAX":
                            case "U_TP17_MIN":
                            case "U_TP17_MAX":
                            case "I_TP8_0_MIN":
                            case "I_TP8_0_MAX":
                                U_TP15_MIN();
                                break;
                            case "U_TP12_L_MIN":
                            case "U_TP12_L_MAX":
                            case "U_TP12_13_L_MIN":
                            case "U_TP12_13_L_MAX":
                            case "U_TP14_15_L_MIN":
                            case "U_TP14_15_L_MAX":
                            case "U_TP15_L_MIN":
                            case "U_TP15_L_MAX":
                            case "U_TP17_L_MIN":
                            case "U_TP17_L_MAX":
                                U_TP12_L_MIN();
                                break;
                            case "U_TP17_19_MIN":
                            case "U_TP17_19_MAX":
                                U_TP17_19_MIN();
                                break;
                        }
                    }
                }
                finally
                {
                    // Tester_Close runs whether the loop finishes, returns early or throws.
                    Tester_Close();
                }
            }
            /// <summary>
            /// Odpojeni signalu
            /// </summary>
            private static void OdpojSignal()
            {
                // Zeroes BINNastav, ZNastav and all DMUX selections, then holds MUX2 on GND with
                // MUX6 on PS_OUT through the wait.ms(2000) call. Only after that does it release
                // MUX2 back to _X. MUX6 is left on PS_OUT, so the next method starts from that
                // selection unless it sets its own.
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0._X, MUX1._X, MUX2.GND, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(2000);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
            }
            /// <summary>
            /// Ohrabula systemu
            /// </summary>
            private static void KalibZNastav()
            {
                // Runs two calibration calls under one ZNastav(12, 8.5) setting: KalibZ0 gets 12,
                // the first ZNastav value, and KalibZ1 gets 8.5, the second. Between them only the
                // third and seventh DMUX arguments change (4 to 5, 3 to 1). Only the KalibZ1
                // result is stored, under KALIBZ.
                string testName = "KALIBZ";

                ZNastav(12, 8.5);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 4, 0, 0, 0, 3, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                BINNastav(3);
                wait.ms(200);
                KalibZ0(12, 0.5);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
                wait.ms(200);
                double Z1Odpor = KalibZ1(8.5, 0.5);
                frm.Uloz_do_table(testName, Z1Odpor.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Records three parameters in two setups. The first reads Z1 on MUX3 at ZNastav(12,
            /// 10), after BINNastav steps from 16 to 48, and sets BIN back to 16 afterwards. The
            /// second uses ZNastav(6, 0) and BINNastav(1); its voltage and current readings share
            /// one routing and differ only in MNastav mode.
            /// </summary>
            private static void U_TP6_4_MIN()
            {
                string testName = "U_TP6_4_MIN";
                double vysl = 0;

                ZNastav(12, 10);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.Z1, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
                BINNastav(16);
                wait.ms(100);
                BINNastav(48);
                wait.ms(200);
                // MNastav is set after the BIN change and the wait, directly before the read.
                MNastav(MERVST.AV_dc, 0);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP6_4_MAX", vysl.ToString(), 3);
                BINNastav(16);

                testName = "U_TP1_6_MIN";
                ZNastav(6, 0);
                BINNastav(1);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3.Z2, MUX4._X, MUX5._X, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP1_6_MAX", vysl.ToString(), 3);

                testName = "I_TP1_MIN";
                MNastav(MERVST.ADC_15MA, 0);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("I_TP1_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Starts from ZNastav(0, 0) and takes one DC reading on MUX_Y15 and PS_OUT with
            /// BINNastav(1920).
            /// </summary>
            private static void U_TP12_Z1_3_MIN()
            {
                string testName = "U_TP12_Z1_3_MIN";
                double vysl = 0;

                ZNastav(0, 0);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                BINNastav(1920);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_Z1_3_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Runs three rounds on one routing set at the start, changing only BINNastav (1600,
            /// 1344, then 832) and ZNastav. Each round sets BIN, waits, sets ZNastav(0, 9.3),
            /// waits, and lets MCtiZ1Nastav produce the ON value, passing it the same 9.3.
            /// ZNastav(0, 0) returns the source to zero before the next BIN value; the last round
            /// ends with OdpojSignal instead.
            /// </summary>
            private static void U_TP12_O9_ON_MIN()
            {
                string testName = "U_TP12_O9_ON_MIN";
                double vysl = 0;

                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                BINNastav(1600);
                wait.ms(200);
                ZNastav(0, 9.3);
                wait.ms(200);
                MCtiZ1Nastav(testName, out vysl, 9.3, 10.1, 4.65, 3, 200);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O9_ON_MAX", vysl.ToString(), 3);
                // The OFF value is read right after MCtiZ1Nastav with no setting changed in
                // between, so it reflects the state that call leaves.
                MCti(out vysl);
                frm.Uloz_do_table("U_TP12_O9_OFF_MIN", vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O9_OFF_MAX", vysl.ToString(), 3);
                ZNastav(0, 0);

                testName = "U_TP12_O10_ON_MIN";
                BINNastav(1344);
                wait.ms(200);
                ZNastav(0, 9.3);
                wait.ms(200);
                MCtiZ1Nastav(testName, out vysl, 9.3, 10.1, 4.65, 3, 200);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O10_ON_MAX", vysl.ToString(), 3);
                MCti(out vysl);
                frm.Uloz_do_table("U_TP12_O10_OFF_MIN", vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O10_OFF_MAX", vysl.ToString(), 3);
                ZNastav(0, 0);

                testName = "U_TP12_O11_ON_MIN";
                BINNastav(832);
                wait.ms(200);
                ZNastav(0, 9.3);
                wait.ms(200);
                MCtiZ1Nastav(testName, out vysl, 9.3, 10.1, 4.65, 3, 200);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O11_ON_MAX", vysl.ToString(), 3);
                MCti(out vysl);
                frm.Uloz_do_table("U_TP12_O11_OFF_MIN", vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_O11_OFF_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Three readings at ZNastav(0, 8.5) and BINNastav(64). TP15 and TP17 differ only in
            /// the fourth DMUX argument (2, then 3). The TP8 current keeps the TP17 routing and
            /// switches MNastav to ADC_150MA, a different mode from the ADC_15MA used for I_TP1.
            /// </summary>
            private static void U_TP15_MIN()
            {
                //ZTP1 
                string testName = "U_TP15_MIN";
                double vysl = 0;

                ZNastav(0, 8.5);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.Z1, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 0, 2, 0, 0, 2, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                BINNastav(64);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP15_MAX", vysl.ToString(), 3);

                testName = "U_TP17_MIN";
                DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP17_MAX", vysl.ToString(), 3);

                testName = "I_TP8_0_MIN";
                MNastav(MERVST.ADC_150MA, 0);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("I_TP8_0_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            #endregion
        }
    }
}
