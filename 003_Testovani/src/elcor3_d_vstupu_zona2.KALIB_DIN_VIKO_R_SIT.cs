/*
 * Runs one block of production-test steps on the board. Each step routes signals through the MUX
 * and DMUX settings, sets the source and meter, waits, reads one value and writes it to the
 * results table. Every reading is written twice, under a _MIN name and a _MAX name, so one
 * measurement fills both rows. Timing steps start the tester timer on MUX7.CH0 and read it after
 * switching to MUX7.CH1. Every method ends with OdpojSignal, and the ones that use ADDR.ADD3 also
 * call OdpojSignal_ADDR_A3, so the next method starts from a disconnected state.
 */
using ModbusPPZ;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {

        public static partial class elcor3_d_vstupu_zona2
        {

            /// <summary>
            /// Calibrates with the source at 15 and then takes two readings at that level. It
            /// enables the ADDR.ADD3 DMUX bank and disables ADD2 before any routing, and it
            /// disconnects both the signal and the ADD3 bank at the end.
            /// </summary>
            private static void KALIBZ0P_A3_15V()
            {
                string JmenoTestu = "KALIBZ0P_A3_15V";
                MUXNastav(MUX0.CH3, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7, MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXEnable(ADDR.ADD2, false); DMUXEnable(ADDR.ADD3, true);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0, ADDR.ADD3);
                ZNastav(15, 0);
                // The 1000 ms wait comes before the calibration, which is longer than the 100 to
                // 500 ms settle time used elsewhere in this file.
                MNastav(MERVST.U250mV, 0); wait.ms(1000);
                // KalibZ0q(15, 0.2) returns the calibration result, which is stored under the test
                // name itself and not as a MIN/MAX pair.
                double vysl = KalibZ0q(15, 0.2);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                // The source is set to 15 again after the calibration, so the idle-current step
                // below starts from the same source setting the calibration used.
                ZNastav(15, 0);
                JmenoTestu = "I_VYSTUP_KLID_15V_MIN";
                frm.Blikej_gridem(JmenoTestu);
                // The meter is switched to the U25V range and BINNastav(16, ADDR.ADD3) is applied
                // before the wait loop below takes its value.
                MNastav(MERVST.U25V, 0); BINNastav(16, ADDR.ADD3); wait.ms(100);
                // The value comes from CekejNaInterval and not from a single MCti call. The same
                // result then fills both the MIN and the MAX idle-current rows.
                CekejNaInterval(JmenoTestu, out vysl, 2, 100, 5000, 0);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("I_VYSTUP_KLID_15V_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP47_15V_MIN";
                // Routes MUX2.CH3 with DMUX code 5 for TP47 and puts the meter back on U250mV. The
                // BIN value 16 from the step above is still applied.
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH3, MUX3.CH7, MUX4.CH7, MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.U250mV, 0); wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP47_15V_MAX", vysl.ToString(), 2);
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }

            /// <summary>
            /// Measures four digital inputs in turn, DIN1 to DIN4, taking an OFF voltage and then a
            /// timing for each. The same DMUX code selects the input in both parts: 7 for DIN1, 5
            /// for DIN2, 0 for DIN3 and 2 for DIN4. That code goes in slot 6 for the voltage and in
            /// slots 4 and 8 for the timing.
            /// </summary>
            private static void U_DIN1_OFF_MIN()
            {
                string JmenoTestu = "U_DIN1_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7, MUX5.CH3, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 0, 7, 3, 0);
                // The source of 3.3 and the BIN pin states are set only here. Nothing later in the
                // method changes them, so all four inputs are measured under the same conditions.
                ZNastav(3.3, 0);
                BINNastav(BINPIN.Pin5, true); BINNastav(BINPIN.Pin6, false); BINNastav(BINPIN.Pin7, true); BINNastav(BINPIN.Pin8, true); BINNastav(BINPIN.Pin8, true);
                MNastav(MERVST.U250mV, 0); wait.ms(500);
                double vysl;
                MCti(out vysl);
                // The meter reading is doubled before it is stored. For example, a reading of 1.65
                // is saved as 3.3.
                vysl *= 2;
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_DIN1_OFF_MAX", vysl.ToString(), 2);

                JmenoTestu = "DIN1_TIME_MIN";
                // Timing routing uses MUX3.CH6 with MUX7.CH0. TStart(true) and ChybaTester are
                // called while MUX7 is still on CH0.
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH0);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 7);
                wait.ms(100); tester.TStart(true); ChybaTester();
                // Only MUX7 changes here, from CH0 to CH1. That switch falls between TStart and
                // TCti, and the timer is read 500 ms later.
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH1);
                wait.ms(500); vysl = tester.TCti();
                // Timing results are stored with 1 as the last argument, while the voltage results
                // in this file use 2.
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 1);
                frm.Uloz_do_table("DIN1_TIME_MAX", vysl.ToString(), 1);
                JmenoTestu = "U_DIN2_OFF_MIN";
                // Goes back to the voltage routing, MUX5.CH3 and MUX6.CH2, for DIN2. MNastav is
                // sent again after the timing step, before the reading.
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7, MUX5.CH3, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 0, 5, 3, 0);
                MNastav(MERVST.U250mV, 0); wait.ms(100);
                MCti(out vysl);
                vysl *= 2;
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_DIN2_OFF_MAX", vysl.ToString(), 2);

                JmenoTestu = "DIN2_TIME_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH0);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 5); wait.ms(100);
                tester.TStart(true);
                ChybaTester();
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH1);
                wait.ms(500);
                vysl = tester.TCti();
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 1);
                frm.Uloz_do_table("DIN2_TIME_MAX", vysl.ToString(), 1);
                JmenoTestu = "U_DIN3_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7, MUX5.CH3, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0); MNastav(MERVST.U250mV, 0); wait.ms(100);
                MCti(out vysl);
                vysl *= 2;
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_DIN3_OFF_MAX", vysl.ToString(), 2);

                JmenoTestu = "DIN3_TIME_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH0);
                // For DIN3 the input code is 0, so every DMUX slot is 0 in this timing step.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(100);
                tester.TStart(true);
                ChybaTester();
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH1);
                wait.ms(500);
                vysl = tester.TCti();
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 1);
                frm.Uloz_do_table("DIN3_TIME_MAX", vysl.ToString(), 1);
                JmenoTestu = "U_DIN4_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7, MUX5.CH3, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 0, 2, 3, 0);
                MNastav(MERVST.U250mV, 0); wait.ms(100); MCti(out vysl);
                vysl *= 2;
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_DIN4_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "DIN4_TIME_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH0);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 2);
                wait.ms(100); tester.TStart(true); ChybaTester();
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH6, MUX4.CH7, MUX5.CH7, MUX6.CH7, MUX7.CH1);
                wait.ms(500); vysl = tester.TCti();
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 1);
                frm.Uloz_do_table("DIN4_TIME_MAX", vysl.ToString(), 1);
                // Only OdpojSignal is called at the end, because this method never selects
                // ADDR.ADD3.
                OdpojSignal();
            }
            /// <summary>
            /// Reads test points in OFF/ON pairs. Each ON reading follows setting one BIN pin true:
            /// Pin8 for TP1, Pin6 for TP16, Pin9 for TP27 and Pin7 for TP34. Pins that are set true
            /// are never cleared, so each later OFF reading sees the earlier pins still on. For
            /// example, U_TP16_PWDN_OFF is read with Pin8 true and Pin6 false. Reordering the pairs
            /// therefore changes what is measured.
            /// </summary>
            private static void U_TP1_ZAP_IB_OFF_MIN()
            {
                string JmenoTestu = "U_TP1_ZAP_IB_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH2, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH3, MUX7.CH7);
                DMUXNastav(0, 7, 0, 0, 0, 0, 1, 0);
                // The run starts with Pin5 true and Pins 6 to 9 false, so the first OFF reading
                // has every switched pin off.
                ZNastav(3.3, 0); BINNastav(BINPIN.Pin5, true);
                BINNastav(BINPIN.Pin6, false); BINNastav(BINPIN.Pin7, false);
                BINNastav(BINPIN.Pin8, false); BINNastav(BINPIN.Pin9, false);
                MNastav(MERVST.U250mV, 0); wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP1_ZAP_IB_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP1_ZAP_IB_ON_MIN";
                // Only Pin8 changes between the TP1 OFF and ON readings. The routing and meter
                // range stay the same.
                BINNastav(BINPIN.Pin8, true);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP1_ZAP_IB_ON_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP16_PWDN_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH2, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH3, MUX6.CH7, MUX7.CH7);
                // Re-routes to TP16 with DMUX slot 6 set to code 1. Pin8 is still true from the
                // TP1 ON step.
                DMUXNastav(0, 7, 0, 0, 0, 1, 0, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP16_PWDN_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP16_PWDN_ON_MIN";
                BINNastav(BINPIN.Pin6, true);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP16_PWDN_ON_MAX", vysl.ToString(),
                2);
                JmenoTestu = "U_TP27_DIS_EXTB_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH2, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH3, MUX6.CH7, MUX7.CH7);
                // TP27 uses the same MUX settings as TP16 and differs only in the DMUX slot 6
                // code, 3 instead of 1.
                DMUXNastav(0, 7, 0, 0, 0, 3, 0, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP27_DIS_EXTB_OFF_MAX", vysl.ToString(),
                2);
                JmenoTestu = "U_TP27_DIS_EXTB_ON_MIN";
                BINNastav(BINPIN.Pin9, true);
                wait.ms(100);

                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP27_DIS_EXTB_ON_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP34_ZAP_CIDLA_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH2, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH7, MUX7.CH3);
                // TP34 moves from MUX5 to MUX7.CH3 with DMUX slot 8 set to code 6.
                DMUXNastav(0, 7, 0, 0, 0, 3, 0, 6);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP34_ZAP_CIDLA_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP34_ZAP_CIDLA_ON_MIN";
                BINNastav(BINPIN.Pin7, true);
                wait.ms(100);
                MCti(out vysl); frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP34_ZAP_CIDLA_ON_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP55_RXD_IB3_OFF_MIN";
                MUXNastav(MUX0.CH3, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                // TP55 gets only an OFF value. No BIN pin is changed for it.
                DMUXNastav(4, 0, 0, 0, 0, 0, 3, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP55_RXD_IB3_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP3_TXD_IB_OFF_MIN";
                MUXNastav(MUX0.CH0, MUX1.CH3, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(6, 4, 0, 0, 0, 0, 3, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP3_TXD_IB_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_TP3_TXD_IB_ON_MIN";
                // The TP3 ON reading differs from the OFF reading only by MUX0 moving from CH0 to
                // CH1. The DMUX codes and pins are unchanged.
                MUXNastav(MUX0.CH1, MUX1.CH3, MUX2.CH7, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(6, 4, 0, 0, 0, 0, 3, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_TP3_TXD_IB_ON_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Reads one test point with BIN Pins 5 to 8 all true and the source at 3.3. OFF and ON
            /// differ only in routing: the ON step puts MUX0 on CH0 and DMUX slot 1 on code 1.
            /// </summary>
            private static void U_VIKO_OFF_MIN()
            {
                string JmenoTestu = "U_VIKO_OFF_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH3, MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 3, 0);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.Pin5, true);
                BINNastav(BINPIN.Pin6, true);
                BINNastav(BINPIN.Pin7, true);
                BINNastav(BINPIN.Pin8, true);
                BINNastav(BINPIN.Pin8, true);
                MNastav(MERVST.U250mV, 0);
                wait.ms(500);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);

                frm.Uloz_do_table("U_VIKO_OFF_MAX", vysl.ToString(), 2);
                JmenoTestu = "U_VIKO_ON_MIN";
                // The pins set above stay as they are. Only the MUX0 route and the first DMUX code
                // change for the ON reading.
                MUXNastav(MUX0.CH0, MUX1.CH7, MUX2.CH7, MUX3.CH7, MUX4.CH3, MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(1, 0, 0, 0, 1, 0, 3, 0);
                wait.ms(100);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("U_VIKO_ON_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Takes one resistance reading with the meter in RezKontinuita mode. It first
            /// disconnects the ADD3 bank and sets the source to 0. It then enables ADD2, disables
            /// ADD3 and applies BIN value 2048 on ADDR.ADD3.
            /// </summary>
            private static void R_SIT1_MIN()
            {
                string JmenoTestu = "R_SIT1_MIN";
                OdpojSignal_ADDR_A3();
                ZNastav(0, 0);
                DMUXEnable(ADDR.ADD2, true); DMUXEnable(ADDR.ADD3, false);
                BINNastav(2048, ADDR.ADD3);
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH5, MUX3.CH7, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 6, 0, 0, 0, 3, 0);

                // Here the 500 ms wait comes before the meter mode is selected, while the voltage
                // steps set the range first and wait afterwards.
                wait.ms(500);
                MNastav(MERVST.RezKontinuita, 0);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);


                frm.Uloz_do_table("R_SIT1_MAX", vysl.ToString(), 2);
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }
            /// <summary>
            /// Takes seven resistance readings, R_SIT2 to R_SIT8, on the ADD3 bank after clearing
            /// its BIN value to 0. R_SIT2 to R_SIT7 differ only in the DMUX slot 4 code: 7, 5, 6,
            /// 4, 1 and 0. There are no waits between readings, but MNastav is sent again before
            /// each MCti.
            /// </summary>
            private static void R_SIT2_MIN()
            {
                string JmenoTestu = "R_SIT2_MIN";
                OdpojSignal_ADDR_A3();
                ZNastav(0, 0);
                BINNastav(0, ADDR.ADD3);
                DMUXEnable(ADDR.ADD2, false); DMUXEnable(ADDR.ADD3, true);
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                double vysl;
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT2_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT3_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT3_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT4_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT4_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT5_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT5_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT6_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT6_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT7_MIN";
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                 MUX5.CH7, MUX6.CH2, MUX7.CH7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT7_MAX", vysl.ToString(), 2);
                JmenoTestu = "R_SIT8_MIN";
                // R_SIT8 switches from MUX6.CH2 to MUX5.CH2 and uses DMUX code 3 in slot 4 and
                // code 6 in slot 6.
                MUXNastav(MUX0.CH7, MUX1.CH7, MUX2.CH7, MUX3.CH5, MUX4.CH7,
                 MUX5.CH2, MUX6.CH7, MUX7.CH7);
                DMUXNastav(0, 0, 0, 3, 0, 6, 0, 0, ADDR.ADD3);
                MNastav(MERVST.RezKontinuita, 0);
                MCti(out vysl);
                frm.Uloz_do_table(JmenoTestu, vysl.ToString(), 2);
                frm.Uloz_do_table("R_SIT8_MAX", vysl.ToString(), 2);
                OdpojSignal();
                OdpojSignal_ADDR_A3();
            }
        }


        public static partial class elcor3_NAMUR_interface
        {
            /// <summary>
            /// Static byte field that holds 0 until code assigns it. Its value is shared by every
            /// caller in this class.
            /// </summary>
            private static byte verDPS;
            /// <summary>
            /// These are compile-time constants, so their values are copied into every place that
            /// uses them, and changing one needs those callers rebuilt.
            /// </summary>
            private const int AdrModul = 240;
            private const int AdrBroadcast = 0;
            private const byte EEPROM_I2C_address = 168;
            private const byte EEPROM_ADDR_T_MODULE_INFO = 0;
            private const int repeatCom = 20;
            /// <summary>
            /// DI1 is public, so code outside this class compiles the value 203 directly into
            /// itself.
            /// </summary>
            public const ushort DI1 = 203;
        }
    }
}
