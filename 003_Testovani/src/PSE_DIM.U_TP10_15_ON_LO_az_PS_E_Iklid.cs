/*
 * Performs the PSE_DIM measurement and calibration steps and records each result by parameter name
 * through frm.Uloz_do_table. Each method sets the fixture with BINNastav, MUXNastav, DMUXNastav,
 * MNastav and ZNastav and calls wait.ms. It then reads a value with MCti or takes a calibration
 * result from tester.KalibZ0q or tester.KalibZ1q. Methods with several readings change only
 * routing or mode between reads, so each later read depends on settings left by earlier steps.
 * Every method ends with OdpojSignal.
 */
using System.Management;
using System.Windows.Forms;
using System.Drawing;
using Ciselniky;

using Tester;
using FTD2XX_NET;
using System.Data.SqlClient;
using KeyManager;

namespace Testovani
{
    static internal partial class Testy
    {
        public static partial class PSE_DIM
        {
            #region Testy
            /// <summary>
            /// Routes AN15 on MUX3 and AN10 on MUX7, with DMUX value 1 on both, then reads a DC
            /// value at ZNastav(0, 0.54). U_TP10_15_OFF_HI_MIN and U_TP10_15_ON_HI_MIN repeat this
            /// setup exactly and differ only in the second ZNastav argument (7.7 and 6.54).
            /// </summary>
            private static void U_TP10_15_ON_LO_MIN()
            {
                string testName = "U_TP10_15_ON_LO_MIN";
                BINNastav(256);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(0, 0.54);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                // The single reading is recorded under both the MIN and MAX names of the
                // parameter.
                frm.Uloz_do_table("U_TP10_15_ON_LO_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// No MCti read is taken here; the value stored under KALIBZ1_16V7 is what
            /// tester.KalibZ1q returns, with MUX_Y15 and MUX_X15 routed and DMUX value 7 on both.
            /// </summary>
            private static void KALIBZ1_16V7()
            {
                //ZTP1
                string testName = "KALIBZ1_16V7";
                BINNastav(0);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.MUX_X15, MUX7._X);
                DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(0, 7.7);
                wait.ms(200);
                // The second argument, 7.7, matches the ZNastav value set above and the one
                // U_TP10_15_OFF_HI_MIN uses. The first argument is 9 higher (16.7 - 7.7), and
                // KALIBZ1_15V54 keeps the same gap (15.54 - 6.54 = 9).
                double Z1Odpor = tester.KalibZ1q(16.7, 7.7, 0.2);
                frm.Uloz_do_table(testName, Z1Odpor.ToString(), 3);
                OdpojSignal();
            }
            private static void U_TP10_15_OFF_HI_MIN()
            {
                string testName = "U_TP10_15_OFF_HI_MIN";
                BINNastav(256);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(0, 7.7);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP10_15_OFF_HI_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Same routing and call pattern as KALIBZ1_16V7, with 6.54 in place of 7.7, the value
            /// U_TP10_15_ON_HI_MIN passes to ZNastav.
            /// </summary>
            private static void KALIBZ1_15V54()
            {
                //ZTP1
                string testName = "KALIBZ1_15V54";
                BINNastav(0);
                MUXNastav(MUX0._X, MUX1._X, MUX2.MUX_Y15, MUX3._X, MUX4._X, MUX5._X, MUX6.MUX_X15, MUX7._X);
                DMUXNastav(0, 0, 7, 0, 0, 0, 7, 0);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(0, 6.54);
                wait.ms(200);
                double Z1Odpor = tester.KalibZ1q(15.54, 6.54, 0.2);
                frm.Uloz_do_table(testName, Z1Odpor.ToString(), 3);
                OdpojSignal();
            }
            private static void U_TP10_15_ON_HI_MIN()
            {
                string testName = "U_TP10_15_ON_HI_MIN";
                BINNastav(256);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(0, 6.54);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP10_15_ON_HI_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Takes five readings under one source setting, ZNastav(14, 0) with BINNastav(0),
            /// changing only routing and measurement mode between them. The first read waits 500
            /// after the source is set; each later one waits 200 after its routing change.
            /// </summary>
            private static void U_TP8_15_0_MIN()
            {
                //ZTP1
                string testName = "U_TP8_15_0_MIN";
                BINNastav(0);
                MUXNastav(MUX0.AN15, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 1);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(14, 0);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP8_15_0_MAX", vysl.ToString(), 3);

                testName = "U_TP10_15_0_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP10_15_0_MAX", vysl.ToString(), 3);

                testName = "U_TP12_15_0_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                // The MUXNastav call above repeats the previous selection; only the fourth DMUX
                // argument changes, from 1 to 2.
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 1);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP12_15_0_MAX", vysl.ToString(), 3);

                testName = "U_TP14_15_0_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5.AN15, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 1);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP14_15_0_MAX", vysl.ToString(), 3);

                testName = "IVST_14V_0_MIN";
                // All MUX and DMUX selections are cleared and MNastav switches to ADC_15MA for the
                // IVST reading, while ZNastav(14, 0) stays in place.
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5._X, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ADC_15MA, 0);   //Rozsah prevodu
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("IVST_14V_0_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Stores what tester.KalibZ0q(11, 11, 0.2) returns, taken with BINNastav(512) and
            /// ZNastav(11, 0). This is the same source setup U_TP8_15_L_MIN uses for its readings.
            /// </summary>
            private static void KALIBZ0_11V()
            {
                //ZTP1
                string testName = "KALIBZ0_11V";
                BINNastav(512);
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4.MUX_Y11, MUX5._X, MUX6.MUX_X11, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 2, 0, 5, 0);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(11, 0);
                wait.ms(500);
                double Z0Odpor = tester.KalibZ0q(11, 11, 0.2);
                frm.Uloz_do_table(testName, Z0Odpor.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Five readings at BINNastav(512) and ZNastav(11, 0), with only routing and MNastav
            /// mode changing between them.
            /// </summary>
            private static void U_TP8_15_L_MIN()
            {
                ///ZTP1 Z1 Z0
                string testName = "U_TP8_15_L_MIN";
                BINNastav(512);
                MUXNastav(MUX0.AN15, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 1);
                MNastav(MERVST.AV_dc, 0);
                ZNastav(11, 0);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP8_15_L_MAX", vysl.ToString(), 3);

                testName = "U_TP10_15_L_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN15, MUX4._X, MUX5._X, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 1);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP10_15_L_MAX", vysl.ToString(), 3);

                testName = "U_TP10_14_L_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3.AN14, MUX4._X, MUX5.AN10, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 0, 1, 0, 1, 0, 0);
                // The TP10_14 reading uses AV_ac mode with AN14 on MUX3 and AN10 on MUX5, unlike
                // the DC readings around it.
                MNastav(MERVST.AV_ac, 0);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP10_14_L_MAX", vysl.ToString(), 3);

                testName = "U_TP14_15_L_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5.AN15, MUX6._X, MUX7.AN10);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 1);
                // MNastav goes back to AV_dc here because the previous step left it at AV_ac.
                MNastav(MERVST.AV_dc, 0);
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("U_TP14_15_L_MAX", vysl.ToString(), 3);

                testName = "IVST_11V_L_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2._X, MUX3._X, MUX4._X, MUX5._X, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.ADC_15MA, 0);   //Rozsah prevodu
                wait.ms(200);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 3);
                frm.Uloz_do_table("IVST_11V_L_MAX", vysl.ToString(), 3);
                OdpojSignal();
            }
            /// <summary>
            /// Records six results in sequence. The first reading sets only ZNastav(12, 0) and
            /// ADC_15MA, so it is taken with whatever BIN, MUX and DMUX settings are present on
            /// entry. The third Uloz_do_table argument is 2 for the first three results and 1 for
            /// the next two; the LED result is stored with no third argument.
            /// </summary>
            private static void PS_E_Iklid_MIN()
            {
                string testName = "PS_E_Iklid_MIN";
                double vysl;

                ZNastav(12, 0);
                MNastav(MERVST.ADC_15MA, 0);   //Rozsah prevodu
                wait.ms(1000);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 2);
                frm.Uloz_do_table("PS_E_Iklid_MAX", vysl.ToString(), 2);


                testName = "PS_E_U_OUT_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2.PS_IN5, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 2);
                frm.Uloz_do_table("PS_E_U_OUT_MAX", vysl.ToString(), 2);

                testName = "PS_E_I_ZAT_MIN";
                // This BINNastav overload takes a BINPIN value and a bool instead of one number.
                // BIN4 is set true here and stays true through the next reading.
                BINNastav(BINPIN.BIN4, true);
                MUXNastav(MUX0._X, MUX1._X, MUX2.PS_IN5, MUX3._X, MUX4.PS_ISHUNT, MUX5._X, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 7, 0, 0, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                wait.ms(1000);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 2);
                frm.Uloz_do_table("PS_E_I_ZAT_MAX", vysl.ToString(), 2);

                // BIN4 is still true, so this output voltage is read with that setting, routed the
                // same way as PS_E_U_OUT.
                testName = "PS_E_ZAT_U_OUT_MIN";
                MUXNastav(MUX0._X, MUX1._X, MUX2.PS_IN5, MUX3._X, MUX4._X, MUX5._X, MUX6.PS_OUT, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 1);
                frm.Uloz_do_table("PS_E_ZAT_U_OUT_MAX", vysl.ToString(), 1);

                testName = "PS_E_I_ZKRAT_MIN";
                // BIN4 is set false, and the 500 wait completes before BIN1 is set true, so the
                // two are not true together in this sequence.
                BINNastav(BINPIN.BIN4, false);
                wait.ms(500);
                BINNastav(BINPIN.BIN1, true);
                MUXNastav(MUX0._X, MUX1._X, MUX2.PS_IN5, MUX3._X, MUX4.PS_ISHUNT, MUX5._X, MUX6._X, MUX7._X);
                DMUXNastav(0, 0, 1, 0, 7, 0, 0, 0);
                MNastav(MERVST.AV_dc, 0);   //Rozsah prevodu
                wait.ms(1000);
                MCti(out vysl);
                frm.Uloz_do_table(testName, vysl.ToString(), 1);
                frm.Uloz_do_table("PS_E_I_ZKRAT_MAX", vysl.ToString(), 1);

                testName = "PS_E_TEST_LED";
                formTestObrazek = new FormTestObrazek();
                // If the image file is not found under Application.StartupPath, Image.FromFile
                // throws. The rest of the method, including OdpojSignal, then does not run.
                formTestObrazek.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\PS-E-LED.png");
                // ShowDialog blocks until the form closes. Its stav field then decides the stored
                // text: true is recorded as OK and false as ERR.
                formTestObrazek.ShowDialog();
                frm.Uloz_do_table(testName, formTestObrazek.stav ? "OK" : "ERR");
                OdpojSignal();
            }
            #endregion
        }
    }
}
