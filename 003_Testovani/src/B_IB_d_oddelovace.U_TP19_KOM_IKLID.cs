/*
 * Runs a series of hardware measurements on a unit under test and writes each result into the main
 * form's parameter table by name. Each method follows the same order. It routes signals with
 * MUXNastav and DMUXNastav, sets the source with ZNastav and loads with BINNastav, and picks a
 * meter mode with MNastav. It then waits to settle, reads with MCti (or the tester timer with
 * TCti), and finally calls OdpojSignal. Later steps inside a method rely on state left by earlier
 * ones, such as the source voltage, the meter mode, an active load or an open USB port, so their
 * order matters. Most numeric readings are stored twice, under the _MIN and the _MAX name, while
 * communication and LED checks store "OK" or "ERR".
 */
using System.Drawing;
using System.Windows.Forms;
using FTD2XX_NET;
using Ciselniky;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_IB_d_oddelovace
        {
            // ############# Kalibrační metody ##############
            private static void U_TP19_m3V_MIN()
            {
                // kalibrace
                string paramName = "KALIBZ1N_m3V";
                // This first routing is held only for the 2000 ms wait below and is then replaced
                // at the next MUXNastav, so it must stay before the calibration routing.
                MUXNastav(MUX0.B_10, MUX1.B_0, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_10, MUX7.B_0);
                DMUXNastav(0, 7, 0, 0, 5, 0, 0, 2);
                // chvilku počkám - co si zapamatoval to si zapamatoval...
                wait.ms(2000);
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_2, MUX5.B_10, MUX6.B_3, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
                // The source is set before the meter mode and the 1000 ms settling wait, so
                // KalibZ1q runs with the source already at 3.0.
                ZNastav(0.0, 3.0);               // unipolární zdroj
                MNastav(MERVST.UDC, 0);
                wait.ms(1000);

                // KalibZ1q gets the same 3.0 that ZNastav set as its second argument. Its result
                // is stored as the calibration parameter, and the same variable then serves as the
                // out target for every later MCti in this method, so from there on it no longer
                // holds the calibration value.
                var U_TP19_m3V_MIN = KalibZ1q(3.0, 0.200);
                frm.Uloz_do_table(paramName, U_TP19_m3V_MIN.ToString(), 3);
                // ZNastav is applied again with the same 0.0 / 3.0 after calibration, before the
                // load routing below.
                ZNastav(0.0, 3.0);               // unipolární zdroj

                // Test U_TP19_m3V_MIN
                paramName = "U_TP19_m3V_MIN";
                // zatížení výstupu na zátěž cca 9,2mA (min. proud z předchozího testu)
                MUXNastav(MUX0.B_3, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0.0, 3.0);               // unipolární zdroj
                // Nothing in this method switches B9 off again, so both readings below are taken
                // with this load active.
                BINNastav(BINPIN.B9, true);   // aktivace zátěže 20omF
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                // MCti overwrites the variable through out, so each reading replaces the previous
                // one and must be stored right after it is taken, as done here.
                MCti(out U_TP19_m3V_MIN);
                frm.Uloz_do_table(paramName, U_TP19_m3V_MIN.ToString(), 3);
                // The single reading is written under both the _MIN and the _MAX name, so both
                // table entries carry the same value.
                frm.Uloz_do_table("U_TP19_m3V_MAX", U_TP19_m3V_MIN.ToString(), 3);

                // Test U_TP12_m3V_MIN
                paramName = "U_TP12_m3V_MIN";
                // Only the routing changes for this test point; the 3.0 source and the B9 load
                // from the previous reading stay in place.
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out U_TP19_m3V_MIN);
                frm.Uloz_do_table(paramName, U_TP19_m3V_MIN.ToString(), 3);
                frm.Uloz_do_table("U_TP12_m3V_MAX", U_TP19_m3V_MIN.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 2.7 V, then takes the current and several test-point voltages at 2.7
            /// V. It then raises the source to 3.6 V and repeats the current and two of the
            /// voltages. Every reading after the calibration goes through one reused variable.
            /// </summary>
            private static void Iklid_JB_2_7V_MIN()
            {
                // kalibrace
                string paramName = "KALIBZ1P_2_7V";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_3, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                ZNastav(0.0, 2.7);               // unipolární zdroj
                // B8 is set here and nothing in this method clears it, so it stays active for
                // every reading below, including those at 3.6 V.
                BINNastav(BINPIN.B8, true);     // aktivace Rzat pokud I_ZAT <120mA
                MNastav(MERVST.UDC, 0);
                wait.ms(1000);

                var KalibZ1P_2_7V = KalibZ1q(2.7, 0.2);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);

                // Test Iklid_JB_2_7V_MIN
                paramName = "Iklid_JB_2_7V_MIN";
                // With every MUX on B_10 and every DMUX at 0, the meter is switched to IPOS for a
                // current reading, stored with 1 as the third argument where this method's voltage
                // readings pass 3.
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_10, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0.0, 2.7);                // unipolární zdroj
                // měření
                MNastav(MERVST.IPOS, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 1);
                frm.Uloz_do_table("Iklid_JB_2_7V_MAX", KalibZ1P_2_7V.ToString(), 1);

                // Test U_TP10_2_7V_MIN
                paramName = "U_TP10_2_7V_MIN";
                // From here each test point changes only the routing and switches the meter back
                // to UDC; the 2.7 V source set above stays, so these readings all belong to the
                // 2.7 V set.
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_3, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP10_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP9_2_7V_MIN
                paramName = "U_TP9_2_7V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_3, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP9_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP21_2_7V_MIN
                paramName = "U_TP21_2_7V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_3, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP21_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP23_2_7V_MIN
                paramName = "U_TP23_2_7V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_3, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP23_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP11_2_7V_MIN
                paramName = "U_TP11_2_7V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_3, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP11_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP12_2_7V_MIN
                paramName = "U_TP12_2_7V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP12_2_7V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test Iklid_JB_3_6V_MIN
                paramName = "Iklid_JB_3_6V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_10, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The source is raised to 3.6 V only here. The U_TP10 and U_TP12 readings that
                // follow reuse it without another ZNastav, so moving this block would change the
                // voltage they are taken at.
                ZNastav(0.0, 3.6);                // unipolární zdroj
                // měření
                MNastav(MERVST.IPOS, 0);
                // After the source change the wait is 1000 ms, against 100 ms where only routing
                // changes.
                wait.ms(1000);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 1);
                frm.Uloz_do_table("Iklid_JB_3_6V_MAX", KalibZ1P_2_7V.ToString(), 1);

                // Test U_TP10_3_6V_MIN
                paramName = "U_TP10_3_6V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_3, MUX6.B_2, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP10_3_6V_MAX", KalibZ1P_2_7V.ToString(), 3);

                // Test U_TP12_3_6V_MIN
                paramName = "U_TP12_3_6V_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_2, MUX7.B_3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                // měření
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out KalibZ1P_2_7V);
                frm.Uloz_do_table(paramName, KalibZ1P_2_7V.ToString(), 3);
                frm.Uloz_do_table("U_TP12_3_6V_MAX", KalibZ1P_2_7V.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Measures three timing values over the two USB serial ports at 9600 baud. For each,
            /// it sets the routing, starts the tester timer with TStart, sends the one-byte buffer
            /// on one port, waits 100 ms and reads the timer with TCti. The direction goes C0 → C1,
            /// then C1 → C0, then C0 → C1 again, and the supply, loads and data buffer are shared
            /// by all three.
            /// </summary>
            private static void U6_TIME_MIN()
            {
                // Test U6_TIME_MIN
                string paramName = "U6_TIME_MIN";
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_10, MUX3.B_7, MUX4.B_5, MUX5.B_7, MUX6.B_2, MUX7.B_10);
                DMUXNastav(5, 6, 0, 0, 6, 6, 0, 0);
                ZNastav(12.0, 3.3);             // unipolární zdroj
                BINNastav(BINPIN.B6, true);   // aktivace zátěže 22ohm → odpojuje zpoždění hlášení z JB do NJB
                BINNastav(BINPIN.B8, true);   // aktivace Rzat pokud I_ZAT <120mA
                // This 1000 ms settling wait follows the source and load changes; the later timing
                // tests change only routing and do not wait again before sending.
                wait.ms(1000);
                // The port is opened by device description and DTR is raised before TStart. TStart
                // runs before WriteBuf, so the timer is already running when the byte is sent.
                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC0.SetDtr(true);
                tester.TStart(true);          // délka impulsu - 100Hz
                byte[] data = { 0x55 };
                usbC0.WriteBuf(data, 1);  // C0 → C1
                wait.ms(100);
                // TCti is read after a fixed 100 ms. The same variable is reused for the two later
                // timing readings.
                double U6_TIME_MIN = tester.TCti();
                frm.Uloz_do_table(paramName, U6_TIME_MIN.ToString(), 3);
                frm.Uloz_do_table("U6_TIME_MAX", U6_TIME_MIN.ToString(), 3);

                // Test U9_A_TIME_MIN
                paramName = "U9_A_TIME_MIN";
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_10, MUX3.B_7, MUX4.B_5, MUX5.B_7, MUX6.B_2, MUX7.B_10);
                // Compared with the first timing test, only the fourth DMUX value changes (4
                // instead of 0); MUX routing, supply and loads stay as they were.
                DMUXNastav(5, 6, 0, 4, 6, 6, 0, 0);
                // usbC1 is opened for the first time in this method, with the same 9600 baud as
                // usbC0.
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC1.SetDtr(true);
                tester.TStart(true);          // délka impulsu - 100Hz
                usbC1.WriteBuf(data, 1);  // C1 → C0
                wait.ms(100);
                U6_TIME_MIN = tester.TCti();
                frm.Uloz_do_table(paramName, U6_TIME_MIN.ToString(), 3);
                frm.Uloz_do_table("U9_A_TIME_MAX", U6_TIME_MIN.ToString(), 3);

                // Test U9_B_TIME_MIN
                paramName = "U9_B_TIME_MIN";
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_10, MUX3.B_7, MUX4.B_5, MUX5.B_7, MUX6.B_2, MUX7.B_10);
                DMUXNastav(5, 6, 0, 1, 6, 6, 0, 0);
                // usbC0 is opened again with the same description and baud rate before the third
                // test, which uses 1 as the fourth DMUX value.
                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC0.SetDtr(true);
                tester.TStart(true);          // délka impulsu - 100Hz
                usbC0.WriteBuf(data, 1);  // C0 → C1
                wait.ms(100);
                U6_TIME_MIN = tester.TCti();
                frm.Uloz_do_table(paramName, U6_TIME_MIN.ToString(), 3);
                frm.Uloz_do_table("U9_B_TIME_MAX", U6_TIME_MIN.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Checks communication in both directions at 38400 baud. It uses the same supply,
            /// loads and DMUX values as the timing tests, but MUX3 is on B_10 instead of B_7.
            /// </summary>
            private static void KOM_JB_NJB_38400()
            {
                // Test KOM_JB_NJB_38400
                string paramName = "KOM_JB_NJB_38400";
                // kvuli migu prohodime C0 a C1 aby to bylo rovnoměrné!
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_10, MUX3.B_10, MUX4.B_5, MUX5.B_7, MUX6.B_2, MUX7.B_10);
                DMUXNastav(5, 6, 0, 0, 6, 6, 0, 0);
                ZNastav(12.0, 3.3);               // unipolární zdroj
                BINNastav(BINPIN.B6, true);     // aktivace zátěže 22ohm → odpojuje zpoždění hlášení z JB (do NJB)
                BINNastav(BINPIN.B8, true);     // aktivace Rzat pokud I_ZAT <120mA
                wait.ms(1000);
                // nastavim porty ... 38400
                usbC0.Open_Desc("PPZ148C0", 38400);
                // Both ports are opened and DTR raised on both before either TestKomunikace call,
                // since each call uses both ports.
                usbC1.Open_Desc("PPZ148C1", 38400);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                // test
                frm.Uloz_do_table(paramName, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                paramName = "KOM_NJB_JB_38400";
                frm.Uloz_do_table(paramName, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Measures a current with the B10 load on, then a voltage, then divides a second
            /// voltage reading by that first current to get the ODPOR_R1 value.
            /// </summary>
            private static void I_ZAT_NJB_MIN()
            {
                // Test I_ZAT_NJB_MIN - zatížení 1mA
                string paramName = "I_ZAT_NJB_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_10, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_10, MUX7.B_10);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // Unlike the other methods in this file, ZNastav gets 0.0 as its second argument
                // here.
                ZNastav(12.0, 0.0);              // unipolární zdroj
                BINNastav(BINPIN.B10, true);  // aktivace 1mA
                BINNastav(BINPIN.B6, true);   // aktivace zátěže 22ohm → odpojuje zpoždění hlášení z JB do NJB
                wait.ms(1000);
                // napeju tranzistorovy zdroj
                BINNastav(BINPIN.B11, true);  // NAPETI_ZDROJE
                MNastav(MERVST.ISTAT, 0);
                wait.ms(1000);
                // postupne resim...
                double Iklid;
                MCti(out Iklid);
                // Iklid is overwritten by the later readings, so this copy keeps the first current
                // for the division in the ODPOR_R1 step.
                double Iklid_JB_MAX = Iklid;
                frm.Uloz_do_table(paramName, Iklid.ToString(), 1);
                frm.Uloz_do_table("I_ZAT_NJB_MAX", Iklid.ToString(), 1);

                // Test U_D1_L1_R2_MIN
                paramName = "U_D1_L1_R2_MIN";
                MUXNastav(MUX0.B_3, MUX1.B_10, MUX2.B_2, MUX3.B_10, MUX4.B_10, MUX5.B_10, MUX6.B_10, MUX7.B_10);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);
                // The meter changes from ISTAT to UDC here and is not changed again in this
                // method, so the ODPOR_R1 reading below is also taken in UDC.
                MNastav(MERVST.UDC, 0);
                wait.ms(100);
                MCti(out Iklid);
                frm.Uloz_do_table(paramName, Iklid.ToString(), 2);
                frm.Uloz_do_table("U_D1_L1_R2_MAX", Iklid.ToString(), 2);

                // Test 3 ODPOR_R1_MIN — zatížení 1mA
                paramName = "ODPOR_R1_MIN";
                MUXNastav(MUX0.B_10, MUX1.B_10, MUX2.B_3, MUX3.B_10, MUX4.B_2, MUX5.B_10, MUX6.B_10, MUX7.B_10);
                DMUXNastav(0, 0, 7, 0, 7, 0, 0, 0);
                wait.ms(100);
                MCti(out Iklid);
                // The voltage is divided by the current stored from the first test. For example, a
                // reading of 1.2 with a stored 0.6 gives 2.0. Both are double, so a stored 0 gives
                // Infinity or NaN rather than an exception, and that text is what gets saved.
                Iklid /= Iklid_JB_MAX; // vypočtu si podle I_ZAT_MIN - u kterého si to změřím v předchozím testu I_ZAT_MIN
                frm.Uloz_do_table(paramName, Iklid.ToString(), 2);
                frm.Uloz_do_table("ODPOR_R1_MAX", Iklid.ToString(), 2);

                // odpojim 1mA vyvest z modu...
                BINNastav(BINPIN.B10, false);
                // B10 is switched off explicitly just before OdpojSignal.
                OdpojSignal();
            }

            /// <summary>
            /// Takes two current readings at a 12.00 / 3.6 source, then four communication checks
            /// at 2400 and 57600 baud. It ends with a LED check in which the operator confirms the
            /// result on a picture form while the two ports send in turn.
            /// </summary>
            private static void B_IB_IKLID_MIN()
            {
                // Test B_IB_IKLID_MIN
                string paramName = "B_IB_IKLID_MIN";
                // No MUX or DMUX routing is set before the two current readings, so they are taken
                // with whatever routing was in place when this method was entered.
                ZNastav(12.00, 3.6);       // zdroj
                MNastav(MERVST.ISTAT, 0);
                wait.ms(1000);
                double Iklid;
                MCti(out Iklid);
                frm.Uloz_do_table(paramName, Iklid.ToString(), 2);
                frm.Uloz_do_table("B_IB_IKLID_MAX", Iklid.ToString(), 2);
                // Test B_IB_IKLID_JB_MIN
                paramName = "B_IB_IKLID_JB_MIN";
                // Between the two current readings only the meter mode changes, from ISTAT to
                // IPOS; the source stays as set above.
                MNastav(MERVST.IPOS, 0);
                wait.ms(1000);
                MCti(out Iklid);
                frm.Uloz_do_table(paramName, Iklid.ToString(), 2);
                frm.Uloz_do_table("B_IB_IKLID_JB_MAX", Iklid.ToString(), 2);

                // Test B_IB_KOM1_2400
                paramName = "B_IB_KOM1_2400";
                // MUX6 is on B_10 here, while the routing used by the communication checks in the
                // other methods has MUX6 on B_2.
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_10, MUX3.B_10, MUX4.B_5, MUX5.B_7, MUX6.B_10, MUX7.B_10);
                DMUXNastav(5, 6, 0, 0, 6, 6, 0, 0);
                // spoj komunikacni kanaly 2-3 a 5-6 + zkrat dps misto BIN, zatizeni
                wait.ms(100);
                // nastavim porty ... 2400
                usbC0.Open_Desc("PPZ148C0", 2400);
                usbC1.Open_Desc("PPZ148C1", 2400);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                // test
                TestKomunikace(usbC1, usbC0, 50);
                // TestKomunikace runs twice for each entry. The first call's result is discarded
                // and only the second call decides OK or ERR; the same holds for all four entries.
                frm.Uloz_do_table(paramName, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                // Test B_IB_KOM2_2400
                paramName = "B_IB_KOM2_2400";
                TestKomunikace(usbC0, usbC1, 50);
                frm.Uloz_do_table(paramName, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                // Test B_IB_KOM3_57600
                paramName = "B_IB_KOM3_57600";
                // nastavim porty ... 57600
                usbC0.Open_Desc("PPZ148C0", 57600);
                // Both ports are reopened at 57600 with DTR raised again; the routing from the
                // 2400 baud checks is kept.
                usbC1.Open_Desc("PPZ148C1", 57600);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                // test
                TestKomunikace(usbC1, usbC0, 50);
                frm.Uloz_do_table(paramName, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                // Test B_IB_KOM4_57600
                paramName = "B_IB_KOM4_57600";
                TestKomunikace(usbC0, usbC1, 50);
                frm.Uloz_do_table(paramName, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                // Test B_IB_KONTROLA_LED
                paramName = "B_IB_KONTROLA_LED";
                // For the LED check MUX2 moves to B_1 and the third DMUX value to 1, and both
                // ports are reopened at 1200 baud.
                MUXNastav(MUX0.B_5, MUX1.B_7, MUX2.B_1, MUX3.B_10, MUX4.B_5, MUX5.B_7, MUX6.B_10, MUX7.B_10); // prohozeny C0/C1
                DMUXNastav(5, 6, 1, 0, 6, 6, 0, 0);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                // The buffer holds one repeated byte value and is sent whole, using leds.Length,
                // on each loop pass.
                byte[] leds = {0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5,
                               0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5,
                               0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5, 0xA5 };
                // count runs from 15 down to 0, giving 16 passes of at least 1000 ms each. Odd
                // values (15, 13, … 1) show B-IB-LED2.png and send on usbC1, and even values (14,
                // … 0) show B-IB-LED.png and send on usbC0, so the first pass uses usbC1 and the
                // last uses usbC0.
                double count = 15;
                FormTestObrazek frm_tst = new FormTestObrazek();
                frm_tst.btnOK.Focus();
                while (count >= 0)
                {
                    if (count % 2 == 0)
                    {
                        // Image.FromFile throws if the file is missing from the Images folder
                        // under the application's start path, which leaves this method before the
                        // table entry and OdpojSignal.
                        frm_tst.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\B-IB-LED.png");
                        usbC0.WriteBuf(leds, leds.Length);
                        wait.ms(1000);
                    }
                    else
                    {
                        frm_tst.pictureBox2.Image = Image.FromFile(Application.StartupPath + "\\Images\\B-IB-LED2.png");
                        usbC1.WriteBuf(leds, leds.Length);
                        wait.ms(1000);
                    }
                    // Show is called on every pass, after the image is set and the buffer has been
                    // sent.
                    frm_tst.Show();
                    count--;
                    frm_tst.pictureBox2.Refresh();
                    // hide and StopTest are checked only after the 1000 ms wait and the refresh,
                    // so a stop takes effect at the end of the current pass.
                    if (frm_tst.hide || frm.StopTest)
                    {
                        frm_tst.Hide();
                        break;
                    }
                }
                // On the break path Hide has already run, so it is called a second time here.
                frm_tst.Hide();
                // The stored result comes from the form's stav flag, not from the ports. When the
                // loop ends through StopTest, whatever stav holds at that point is recorded.
                frm.Uloz_do_table(paramName, frm_tst.stav ? "OK" : "ERR");
                OdpojSignal();
            }
        }
    }
}
