/*
 * Runs a fixed sequence of measurements on fixture B and stores each result in the results table
 * through frm.Uloz_do_table. Each step follows the same order. It selects the routing with
 * MUXNastav and DMUXNastav (eight positions each), sets levels with ZNastav or inputs with
 * BINNastav, and chooses the meter mode with MNastav. It then waits to settle and reads the value
 * with MCti or with the tester timer. Three methods start with a KalibZ0q calibration, one starts
 * with a KalibZ1q calibration, and all seven end with OdpojSignal. Every reading except the
 * calibration results is stored twice, under a _MIN and a _MAX name, with the same value.
 */
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Prubeh automatickeho testu pro fixturu B
        /// </summary>
        static public partial class B_PRO_d_oddelovace
        {
            /// <summary>
            /// Calibrates with KalibZ0q at 5 after ZNastav(5, 0), then switches LP2 and BKA on and
            /// reads eight DC voltages at TP29, TP28, TP30, TP27, TP26, TP23, TP25 and TP24.
            /// </summary>
            private static void RS_KALIBZ0P_5V()
            {
                // Holds the current row name; it is reassigned before each block, while the paired
                // _MAX names are passed as literals.
                string polozka;

                polozka = "RS_KALIBZ0P_5V";

                // Calibration routing: multiplexer 0 on sela_20_sv with channel 7 and multiplexer
                // 6 on sela_2_sv; the 8 and 9 calibrations below use the same routing.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(5, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                // The calibration gets a 1000 ms settling wait; later readings in this method wait
                // 100 ms, except the first one after an input changes.
                Testy.wait.ms(1000);
                // The 5d must match the first ZNastav argument, which is the one KalibZ0q
                // calibrates; its returned value, not a meter reading, is what gets stored under
                // the method's own name.
                double hodnota = Testy.KalibZ0q(5d, 0.2);
                // LP2 goes on only after calibration here, so the calibration runs without it,
                // unlike RS_KALIBZ1P_12V, which switches LP2 on before calibrating.
                Testy.BINNastav(BINPIN.LP2, true);
                // ZNastav is repeated with the same arguments after the calibration and the LP2
                // change, so the readings below are taken at these two settings.
                Testy.ZNastav(5, 0);
                // Plain ToString formats with the current culture, so the decimal separator in the
                // stored text follows the machine's regional settings.
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                
                //U_JB_TP29
                polozka = "U_JB_TP29_MIN";
                // Each block replaces the whole routing: all eight selections and all eight
                // channel numbers are passed, so any multiplexer not used in a block is set to
                // nulxx and 0.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selu_2_sv, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                // BKA goes on here and stays on for the rest of this method's readings; this first
                // reading after the change waits 500 ms, and the later ones wait 100 ms.
                Testy.BINNastav(BINPIN.BKA, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(500);
                // MCti fills hodnota through an out parameter, overwriting the calibration result
                // that was already stored above.
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                // The single reading is written as both the minimum and the maximum entry.
                Testy.frm.Uloz_do_table("U_JB_TP29_MAX", hodnota.ToString(), 2);

                //U_JB_TP28
                polozka = "U_JB_TP28_MIN";
                // TP28 moves the selection from multiplexer 2 to multiplexer 4 with channel 6.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_2_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota); 
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP28_MAX", hodnota.ToString(), 2);
                
                //U_JB_TP30
                polozka = "U_JB_TP30_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selu_2_sv, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP30_MAX", hodnota.ToString(), 2);

                //U_JB_TP27
                polozka = "U_JB_TP27_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_2_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP27_MAX", hodnota.ToString(), 2);

                //U_JB_TP26
                polozka = "U_JB_TP26_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.selu_2_sv, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP26_MAX", hodnota.ToString(), 2);

                //U_JB_TP23
                polozka = "U_JB_TP23_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_2_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP23_MAX", hodnota.ToString(), 2);

                //U_JB_TP25
                polozka = "U_JB_TP25_MIN";
                // TP25 is the only reading in this method routed through multiplexer 5, which uses
                // selub_20_sv with channel 0.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.selub_20_sv, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP25_MAX", hodnota.ToString(), 2);
                
                //U_JB_TP24
                polozka = "U_JB_TP24_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_2_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_JB_TP24_MAX", hodnota.ToString(), 2);

                // LP2 and BKA are not switched off before this call.
                OdpojSignal();
            }
            /// <summary>
            /// Switches LP2 on, calibrates with KalibZ1q at 12 after ZNastav(0, 12), then switches
            /// BIN5 on and reads eight DC voltages at TP33, TP31, TP10, TP11, TP38, TP39, TP42 and
            /// TP41.
            /// </summary>
            private static void RS_KALIBZ1P_12V()
            {
                string polozka;

                polozka = "RS_KALIBZ1P_12V";
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                // Channel 5 on multiplexer 0 is the routing for this calibration, while the
                // KalibZ0q calibrations use channel 7.
                Testy.DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(BINPIN.LP2, true);
                Testy.ZNastav(0, 12);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                // The 12d must match the second ZNastav argument, the one KalibZ1q calibrates; the
                // 0.2 is the same as in the KalibZ0q calls.
                double hodnota = Testy.KalibZ1q(12d, 0.2);
                Testy.ZNastav(0, 12);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);

                //U_TP33
                polozka = "U_TP33_MIN";
                // TP33 and TP31 are read with multiplexer 6 on sela_20_sv, unlike the sela_2_sv
                // used for the calibration and for the later TP readings.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_20_sv, MUX5.nulxx, MUX6.sela_20_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 7, 0);
                // BIN5 is switched on just before the first TP reading, so this reading waits 500
                // ms instead of 100 ms.
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(500);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP33_MAX", hodnota.ToString(), 2);

                //U_TP31
                polozka = "U_TP31_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selu_20_sv, MUX5.nulxx, MUX6.sela_20_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 5, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP31_MAX", hodnota.ToString(), 2);

                //U_TP10
                polozka = "U_TP10_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selu_2_sv, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 4, 0, 1, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP10_MAX", hodnota.ToString(), 2);

                //U_TP11
                polozka = "U_TP11_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selu_2_sv, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP11_MAX", hodnota.ToString(), 2);

                //U_TP38
                polozka = "U_TP38_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP38_MAX", hodnota.ToString(), 2);

                //U_TP39
                polozka = "U_TP39_MIN";
                // TP39 and TP41 go back to multiplexer 0 on sela_20_sv, the multiplexer used for
                // calibration, with channels 1 and 3 instead of 5.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP39_MAX", hodnota.ToString(), 2);

                //U_TP42
                polozka = "U_TP42_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 5, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP42_MAX", hodnota.ToString(), 2);
                
                //U_TP41
                polozka = "U_TP41_MIN";
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP41_MAX", hodnota.ToString(), 2);

                // BIN5 and LP2 are not switched off before this call.
                OdpojSignal();
            }
            /// <summary>
            /// Sets both ZNastav arguments to 8 and switches BKB_BINV on while only multiplexer 1
            /// is connected. After a wait it adds multiplexer 4 and takes one DC reading, which is
            /// stored as both U_Z4_Z5 limits.
            /// </summary>
            private static void U_Z4_Z5_MIN()
            {
                string polozka;

                polozka = "U_Z4_Z5_MIN";
                // Multiplexer 1 with channel 6 is kept unchanged in the second routing, which only
                // adds multiplexer 4 on selub_20_sv with channel 3.
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(8, 8);
                Testy.BINNastav(BINPIN.BKB_BINV, true);
                // Waits 500 ms with the supply and BKB_BINV on before multiplexer 4 is connected.
                Testy.wait.ms(500);
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.selub_20_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 6, 0, 0, 3, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                // A 1000 ms settling wait after the second routing and the meter mode, before the
                // single reading.
                Testy.wait.ms(1000);
                double hodnota;
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_Z4_Z5_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Connects multiplexers 0, 3, 4 and 7 and switches BKB on, then waits. Only after the
            /// wait does it apply ZNastav(9, 0), add multiplexer 6 and read one DC voltage.
            /// </summary>
            private static void U_Z20_Z21_MIN()
            {
                string polozka;

                polozka = "U_Z20_Z21_MIN";
                // This routing is already in place when BKB goes on, so the charging wait below
                // happens with it connected.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.selub_20_sv, MUX4.selu_20_sv, MUX5.nulxx, MUX6.nulxx, MUX7.selub_20_sv);
                Testy.DMUXNastav(2, 0, 0, 3, 1, 0, 0, 5);
                Testy.BINNastav(BINPIN.BKB, true);
                Testy.wait.ms(500);  //prodleva pro ceka nez se nabije KP na spravnou uroven
                // The supply is set only after the wait, the reverse of U_Z4_Z5_MIN, where ZNastav
                // comes before the input and the wait.
                Testy.ZNastav(9, 0);
                // The selections are the same as above, plus multiplexer 6 on selu_2_sv with
                // channel 6.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.selub_20_sv, MUX4.selu_20_sv, MUX5.nulxx, MUX6.selu_2_sv, MUX7.selub_20_sv);
                Testy.DMUXNastav(2, 0, 0, 3, 1, 0, 6, 5);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                double hodnota;
                Testy.MCti(out hodnota);                
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_Z20_Z21_MAX", hodnota.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Takes three timer readings, U18_A, U18_B and U8, with ZNastav(5, 12) and LP2, BKA
            /// and BIN5 all on. For each one it starts the tester timer on a first routing,
            /// switches to a second routing, waits 1000 ms and reads the timer.
            /// </summary>
            private static void U18_A_TIME_MIN()
            {
                string polozka;

                polozka = "U18_A_TIME_MIN";
                // Both supply arguments are set at once, to the same values that RS_KALIBZ0P_5V
                // and RS_KALIBZ1P_12V calibrate.
                Testy.ZNastav(5, 12);
                Testy.BINNastav(BINPIN.LP2, true);
                Testy.BINNastav(BINPIN.BKA, true);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selub_20_sv, MUX3.selc_20_sv, MUX4.nulxx, MUX5.nulxx, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);
                // A 1000 ms settling wait with supplies, inputs and the first routing in place
                // before the first timer start.
                Testy.wait.ms(1000);
                // TStart is issued before the second routing is applied, and ChybaTester is called
                // right after each TStart.
                Testy.tester.TStart(true);
                ChybaTester();
                // The second routing keeps multiplexers 2 and 3 and adds multiplexer 4 on
                // sela_2_sv.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.selub_20_sv, MUX3.selc_20_sv, MUX4.sela_2_sv, MUX5.nulxx, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 5, 6, 0, 0, 0);
                Testy.wait.ms(1000);
                // TCti returns the timer value directly rather than through an out parameter like
                // MCti; it is read only after the routing change and the 1000 ms wait.
                double hodnota = Testy.tester.TCti();
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U18_A_TIME_MAX", hodnota.ToString(), 2);

                polozka = "U18_B_TIME_MIN";
                // The U18_B reading starts from its own first routing, multiplexer 7 on
                // selc_20_sv; only 100 ms pass before TStart because the supplies and inputs are
                // already on.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.nulxx, MUX7.selc_20_sv);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(100);
                Testy.tester.TStart(true);
                ChybaTester();
                // Multiplexer 7 stays on selc_20_sv, and multiplexer 0 joins it with channel 1.
                Testy.MUXNastav(MUX0.selc_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.nulxx, MUX7.selc_20_sv);
                Testy.DMUXNastav(1, 0, 0, 0, 6, 0, 0, 0);
                Testy.wait.ms(1000);
                hodnota = Testy.tester.TCti();
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U18_B_TIME_MAX", hodnota.ToString(), 2);

                polozka = "U8_TIME_MIN";
                // U8 starts from multiplexer 3 on selc_20_sv with channel 7, then adds
                // multiplexers 0 and 6 before the timer is read.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.selc_20_sv, MUX4.nulxx, MUX5.nulxx, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                Testy.wait.ms(100);
                Testy.tester.TStart(true);
                ChybaTester();
                Testy.MUXNastav(MUX0.selc_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.selc_20_sv, MUX4.nulxx, MUX5.nulxx, MUX6.selu_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 7, 0, 0, 5, 0);
                Testy.wait.ms(1000);
                hodnota = Testy.tester.TCti();
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U8_TIME_MAX", hodnota.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Calibrates with KalibZ0q at 8, then reads TP19, TP21 and three currents. It repeats
            /// TP19 and TP21 under the I_OUT_ZAT routing and derives R21_R23 and R24_R30 by
            /// dividing voltages by the I_OUT_ZAT current. It ends with one AC reading.
            /// </summary>
            private static void ZDROJ_KALIBZ0P_8V()
            {
                string polozka;

                polozka = "ZDROJ_KALIBZ0P_8V";
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(8, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                // The 8d must match the first ZNastav argument; the result is stored before
                // ZNastav is reapplied, which is the reverse of the order in RS_KALIBZ0P_5V.
                double hodnota = Testy.KalibZ0q(8d, 0.2);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.ZNastav(8, 0);
                
                polozka = "U_TP19_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0);
                // BKB_BINV goes on here, so the first reading after it waits 1000 ms.
                Testy.BINNastav(BINPIN.BKB_BINV, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP19_MAX", hodnota.ToString(), 2);

                polozka = "U_TP21_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP21_MAX", hodnota.ToString(), 2);

                polozka = "I_TP8_0_MIN";
                // Only the meter mode changes, so this current is read through the routing left by
                // U_TP21, multiplexer 1 with channel 6.
                Testy.MNastav(MERVST.I_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("I_TP8_0_MAX", hodnota.ToString(), 2);

                polozka = "I_OUT_OMEZ_MIN";
                // I_OUT_OMEZ uses multiplexer 7 on selub_20_sv with channel 6, and clears every
                // other multiplexer, including the one used for TP19 and TP21.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.nulxx, MUX7.selub_20_sv);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                Testy.MNastav(MERVST.I_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("I_OUT_OMEZ_MAX", hodnota.ToString(), 2);

                polozka = "I_OUT_ZAT_MIN";
                // Multiplexer 4 on selub_20_sv with channel 2 stays selected in every remaining
                // step of this method, so the later readings share the connection under which
                // i_out is measured.
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.selub_20_sv, MUX5.nulxx, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                Testy.MNastav(MERVST.I_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                // A separate variable is needed because hodnota is overwritten by each later MCti
                // call, and R21_R23 and R24_R30 both divide by this current.
                double i_out;  //pomocna promenna pro I_OUT_ZAT
                i_out = hodnota;
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("I_OUT_ZAT_MAX", hodnota.ToString(), 2);

                polozka = "U_TP19_ZAT_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.selub_20_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 4, 0, 0, 2, 0, 0, 0);
                // BKB_BINV was already switched on earlier in this method; the call sets it again.
                Testy.BINNastav(BINPIN.BKB_BINV, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP19_ZAT_MAX", hodnota.ToString(), 2);

                polozka = "U_TP21_ZAT_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.selub_20_sv, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 6, 0, 0, 2, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP21_ZAT_MAX", hodnota.ToString(), 2);

                polozka = "R21_R23_MIN";
                // Multiplexer 3 is on sela_2_sv and multiplexer 0 on sela_20_sv with channel 2, on
                // top of the kept multiplexer 4 connection.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.sela_2_sv, MUX4.selub_20_sv, MUX5.nulxx, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(2, 0, 0, 6, 2, 0, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                // The voltage is divided by the stored current, for example 0.5 / 0.01 gives 50.
                // Since both are doubles, an i_out of zero gives infinity, or NaN for 0 / 0,
                // instead of an exception, and that result is stored as text like any other value.
                hodnota = hodnota / i_out;  //odvozena hodnota vypocitana z merenych
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("R21_R23_MAX", hodnota.ToString(), 2);

                polozka = "R24_R30_MIN";
                // Multiplexers 1, 4 and 5 are all on selub_20_sv, each with channel 4, 2 and 2
                // respectively.
                Testy.MUXNastav(MUX0.nulxx, MUX1.selub_20_sv, MUX2.nulxx, MUX3.nulxx, MUX4.selub_20_sv, MUX5.selub_20_sv, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 4, 0, 0, 2, 2, 0, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                hodnota = hodnota / i_out;  //odvozena hodnota vypocitana z merenych
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("R24_R30_MAX", hodnota.ToString(), 2);

                polozka = "U_Q3_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.nulxx, MUX2.nulxx, MUX3.sele_20_sv, MUX4.selub_20_sv, MUX5.selu_2_sv, MUX6.nulxx, MUX7.nulxx);
                Testy.DMUXNastav(0, 0, 0, 6, 2, 2, 0, 0);
                // The only AC voltage mode in this class, still taken with multiplexer 4 on
                // channel 2 from the I_OUT_ZAT step.
                Testy.MNastav(MERVST.U_AC, 0);
                Testy.wait.ms(100);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_Q3_MAX", hodnota.ToString(), 2);

                // BKB_BINV is not switched off before this call.
                OdpojSignal();
            }
            /// <summary>
            /// Calibrates supply 0 at 9 V, then reads TP1 with each of the diodes D4, D2 and D3
            /// switched on in turn.
            /// </summary>
            private static void ZDROJ_KALIBZ0P_9V()
            {
                string polozka;

                polozka = "ZDROJ_KALIBZ0P_9V";
                // Same calibration routing as the 5 and 8 calibrations: multiplexer 0 with channel
                // 7 and multiplexer 6 on sela_2_sv.
                Testy.MUXNastav(MUX0.sela_20_sv, MUX1.nulxx, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(9, 0);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                // The 9d pairs with the first argument of ZNastav(9, 0), and the result is stored
                // before ZNastav is reapplied.
                double hodnota = Testy.KalibZ0q(9d, 0.2);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.ZNastav(9, 0);

                polozka = "U_TP1_D4_ON_MIN";
                Testy.MUXNastav(MUX0.nulxx, MUX1.selu_2_sv, MUX2.nulxx, MUX3.nulxx, MUX4.nulxx, MUX5.nulxx, MUX6.sela_2_sv, MUX7.nulxx);
                Testy.DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0);
                // The routing set in this block stays for all three TP1 readings, which differ
                // only in which input is on.
                Testy.BINNastav(BINPIN.BKB_BINV, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP1_D4_ON_MAX", hodnota.ToString(), 2);

                polozka = "U_TP1_D2_ON_MIN";
                // BKB_BINV goes off before BKA goes on, and BKA goes off before BKB, so among
                // these three inputs only one is on for each TP1 reading.
                Testy.BINNastav(BINPIN.BKB_BINV, false);
                Testy.BINNastav(BINPIN.BKA, true);
                Testy.MNastav(MERVST.U_DC, 0);
                // Each input change gets a full 1000 ms wait before its reading.
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP1_D2_ON_MAX", hodnota.ToString(), 2);

                polozka = "U_TP1_D3_ON_MIN";
                Testy.BINNastav(BINPIN.BKA, false);
                Testy.BINNastav(BINPIN.BKB, true);
                Testy.MNastav(MERVST.U_DC, 0);
                Testy.wait.ms(1000);
                Testy.MCti(out hodnota);
                Testy.frm.Uloz_do_table(polozka, hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP1_D3_ON_MAX", hodnota.ToString(), 2);

                // BKB is left on when this call is made.
                OdpojSignal();
            }

        }  //B_PRO_doddelovace
    }  //Testy
}  //Namespace
