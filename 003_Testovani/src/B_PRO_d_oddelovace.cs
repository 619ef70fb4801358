using FTD2XX_NET;
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Security.AccessControl;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_PRO_d_oddelovace
        {
            /// <summary>
            /// Calibrates at 9 V, then measures idle current, TP13 voltage, loaded current, the
            /// drop on D1/L1/R2 and the derived L1+R2 resistance. The steps depend on the order:
            /// ignition before the current readings, and the load on BIN0 before every loaded
            /// reading.
            /// </summary>
            static void KALIBZ1P_9V()
            {
                var inic = "KALIBZ1P_9V";
                //   Napoj UI a kalibruj
                //// Nastavení električkového muxu
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                // Zapnout NJB + Up (U p-součettu pinu 7)
                BINNastav(BINPIN.BIN4, true);
                // Kalibrovat na 9[V]
                ZNastav(0, 9);
                // Setting the meter mode comes before the 1 s settle and the calibration, so that
                // the calibration reads the UI input.
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                // The value returned by KalibZ1q is what gets stored as the calibration result.
                // ZNastav is called again afterwards, so the supply is set back to the nominal
                // voltage after calibration.
                double akt = KalibZ1q(9, 0.2);
                // Nastavit zátěž na 9[V]
                ZNastav(0, 9);
                // Uložit Kalibraci UI na 9[V]
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);

                // změřit odebíraný proud ze vstupního PS v klidu
                inic = "I_klid_NJB_MIN";
                // Zapnout ignici
                BINNastav(BINPIN.NJB, true);
                // The meter is switched to input-current mode and given 1 s after ignition before
                // it is read.
                MNastav(MERVST.IVST, 0);
                wait.ms(1000);
                MCti(out akt);
                // Uložit proud v klidu
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                // The same single reading is stored under both the _MIN and _MAX rows, so one
                // measurement fills both limit rows of the table.
                frm.Uloz_do_table("I_klid_NJB_MAX", Convert.ToString(akt), 2);
                // změřit Up na Pinu 13 - Musí být aktivní
                inic = "U_TP13_klid_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                // A 100 ms settle is enough after a mux change when the supply is already stable.
                // The steps that change the supply or a binary output wait 1000 ms instead.
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP13_klid_MAX", Convert.ToString(akt), 2);


                //--Zatížit pinem 3, tím se simulují pulsy v zapalování
                // změřit odebíraný proud ze vstupního PS v zátěži
                inic = "I_ZAT_NJB_MIN";
                BINNastav(BINPIN.BIN0, true);
                MNastav(MERVST.IVST, 0);
                wait.ms(1000);
                MCti(out akt);
                // The load current is kept here because the R_R1 step later divides by it. Keep
                // this measurement before the resistance step and keep the load on BIN0 until
                // then.
                double I_zat_NJB = akt;
                // Uložit proud, který odebírá v zátěži
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("I_ZAT_NJB_MAX", Convert.ToString(akt), 2);
                //nátavení Multimetru
                inic = "U_D1_L1_R2_MIN";
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.PIN1, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                // This row is stored with precision 0 and the neighbouring rows with 2; changing
                // the last argument changes how the value is written to the table.
                frm.Uloz_do_table(inic, Convert.ToString(akt), 0);
                frm.Uloz_do_table("U_D1_L1_R2_MAX", Convert.ToString(akt), 0);
                //--Zatížit pinem 3, s úbytkem na L1 a R2 p-součettu pinu 7
                // zjistit odpor L1+R2
                inic = "R_R1_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN2, MUX3.NC, MUX4.PIN1, MUX5.NC, MUX6.NC, MUX7.NC);
                DMUXNastav(0, 0, 7, 0, 7, 0, 0, 0);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.R1, 0);
                wait.ms(100);
                MCti(out akt);
                // Resistance is derived from the voltage read in R1 mode divided by the load
                // current measured earlier, e.g. 0.45 V / 0.15 A = 3 Ω. I_zat_NJB must stay the
                // load-current reading; a zero reading gives an infinite or NaN result instead of
                // an exception, because this is double division.
                akt /= I_zat_NJB;
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("R_R1_MAX", Convert.ToString(akt), 2);
                // Uup při zátěži pin 13
                inic = "U_TP13_ZAT_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP13_ZAT_MAX", Convert.ToString(akt), 2);
                // Disconnects the jig so that the next test starts from a known state.
                OdpojSignal();
            }
            /// <summary>
            /// Calibrates at 12 V and then walks the test points. Each point sets the mux and
            /// demux, selects UI, waits and reads, and stores the same value as both MIN and MAX.
            /// </summary>
            static void KALIBZ1P_12V()
            {
                var inic = "KALIBZ1P_12V";
                //   Napoj UI a kalibruj
                //// Nastavení električkového muxu
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                // Zapnout NJB + Up (U p-součettu pinu 7)
                BINNastav(BINPIN.BIN4, true);
                // Kalibrovat na 12[V]
                ZNastav(0, 12);
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                double akt = KalibZ1q(12, 0.2);
                // Nastavit zátěž na 12[V]
                ZNastav(0, 12);
                // Uložit Kalibraci UI na 12[V]
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);

                // změřit odebíraný proud ze vstupního PS
                inic = "I_NJB_MIN";
                // Zapnout ignici
                BINNastav(BINPIN.NJB, true);
                MNastav(MERVST.IVST, 0);
                wait.ms(1000);
                MCti(out akt);
                // Uložit Kalibraci / proud na 12[V]
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("I_NJB_MAX", Convert.ToString(akt), 2);
                inic = "U_TP4_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                // This test point is stored with precision 1.
                frm.Uloz_do_table(inic, Convert.ToString(akt), 1);
                frm.Uloz_do_table("U_TP4_MAX", Convert.ToString(akt), 1);

                inic = "U_TP12_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.PIN0, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP12_MAX", Convert.ToString(akt), 2);
                // změřit Up na Pinu 13 - Musí být aktivní
                inic = "U_TP13_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP13_MAX", Convert.ToString(akt), 2);

                inic = "U_TP49_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP49_MAX", Convert.ToString(akt), 2);

                inic = "U_TP57_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP57_MAX", Convert.ToString(akt), 2);

                inic = "U_TP9_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 3, 0, 0, 5, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP9_MAX", Convert.ToString(akt), 2);

                inic = "U_TP8_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.PIN0, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 6, 0, 0, 2, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP8_MAX", Convert.ToString(akt), 2);

                inic = "U_TP50_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP50_MAX", Convert.ToString(akt), 2);

                inic = "U_TP58_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP58_MAX", Convert.ToString(akt), 2);

                inic = "U_TP51_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.PIN0);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 2);
                MNastav(MERVST.UI, 0);
                // TP51 is the first point routed through MUX7, and it waits 500 ms instead of 100
                // ms; shortening this wait may give an unsettled reading.
                wait.ms(500);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP51_MAX", Convert.ToString(akt), 2);

                inic = "U_TP59_MIN";
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.PIN2, MUX4.NC, MUX5.PIN0, MUX6.PIN1, MUX7.PIN0);
                DMUXNastav(0, 0, 0, 2, 0, 7, 0, 2);
                MNastav(MERVST.UI, 0);
                wait.ms(100);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP59_MAX", Convert.ToString(akt), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Calibrates at 14 V but measures at 14.8 V, so the stored calibration and the later
            /// readings are taken at different supply voltages.
            /// </summary>
            static void KALIBZ1P_15V()
            {
                var inic = "KALIBZ1P_15V";
                //   Napoj UI a kalibruj
                //// Nastavení električkového muxu
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                // Zapnout NJB + Up (U p-součettu pinu 7)
                BINNastav(BINPIN.BIN4, true);
                // Kalibrovat na 14[V]
                ZNastav(0, 14);
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                // The calibration target 14 must match the ZNastav value set just above.
                double akt = KalibZ1q(14, 0.2);
                // Nastavit zátěž na 14.8[V]
                ZNastav(0, 14.8);
                // Uložit Kalibraci UI na 14[V]
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);

                // změřit odebíraný proud ze vstupního PS
                // měření odběrů na 14.8[V] v klidu
                inic = "I_klid_15V_NJB_MIN";
                // Zapnout ignici
                BINNastav(BINPIN.NJB, true);
                MNastav(MERVST.IVST, 0);
                wait.ms(1000);
                MCti(out akt);
                // Uložit Kalibraci / proud na 14[V]
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("I_klid_15V_NJB_MAX", Convert.ToString(akt), 2);
                // měření UP na 14.8[V] na výjimky s IGN2 (konektor)
                // změřit Up na Pinu 6 v klidu, aktivní v Z1
                inic = "U_TP6_plusZ1_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP6_plusZ1_MAX", Convert.ToString(akt), 2);
                // měření UP na 14.8[V] na výjimky s IGN2 (konektor)
                // změřit Up na Pinu 6 v klidu, aktivní v Z1//Výpnout v Z2
                BINNastav(BINPIN.NJB, false);
                inic = "U_TP6_minusZ1_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.PIN0, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(0, 14.8);
                BINNastav(BINPIN.BIN1, true);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP6_minusZ1_MAX", Convert.ToString(akt), 2);
                // The jig is disconnected between the two TP readings, so the next step sets the
                // supply, BIN4 and BIN11 again from scratch.
                OdpojSignal();
                // měření UP na 14.8[V] na výjimky s Wake(konektor)
                inic = "U_TP12_plusZ2_MIN";
                // nátavení Multimetru
                MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.PIN0, MUX5.NC, MUX6.PIN1, MUX7.NC);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                ZNastav(0, 14.8);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN11, true);
                //  Nastavení Ventilového/měřícího systému
                MNastav(MERVST.UI, 0);
                wait.ms(1000);
                MCti(out akt);
                frm.Uloz_do_table(inic, Convert.ToString(akt), 2);
                frm.Uloz_do_table("U_TP12_plusZ2_MAX", Convert.ToString(akt), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Tests communication between the two USB ports at 1200 Bd over two demux routes. Both
            /// ports are opened again for the second route, after the routing has changed.
            /// </summary>
            static void KOM_IN1()
            {
                var inic = "KOM_IN1";
                // nastaveni vstupu
                MUXNastav(MUX0.TCP, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.TCP_TEST2, MUX6.NC, MUX7.NC);
                DMUXNastav(6, 0, 0, 0, 0, 1, 0, 0);
                //   Napoj JA
                ZNastav(4.5, 12);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN9, true);
                BINNastav(BINPIN.NJB, true);
                wait.ms(1000);
                // The ports are opened by device description, so both devices must be present
                // under these names. DTR is held low on both ports for this test.
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                // TestKomunikace is called with the sender first and the receiver second. The
                // result is stored as OK or ERR.
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                //Test 2
                inic = "KOM_IN2";
                // nastaveni vstupu
                MUXNastav(MUX0.TCP, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.TCP_TEST2, MUX6.NC, MUX7.NC);
                DMUXNastav(4, 0, 0, 0, 0, 3, 0, 0);
                //   Nastavení Ventilového/měřícího systému
                wait.ms(100);
                usbC0.Open_Desc("PPZ148C0", 1200);
                usbC1.Open_Desc("PPZ148C1", 1200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 100) ? "OK" : "ERR");
                OdpojSignal();
            }
            /// <summary>
            /// RS232 link in both directions at 2400 and 115200 Bd. DTR is low on C0 and high on C1
            /// in all four cases, so only the argument order sets the direction.
            /// </summary>
            static void KOM_JB_NJB_2400_RS232()
            {
                var inic = "KOM_JB_NJB_2400_RS232";
                //   Napoj JA
                ZNastav(5, 12);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN9, true);

                BINNastav(BINPIN.NJB, true);
                // nastaveni vstupu
                // SB -> VST
                // MUX1 - PG0 nic
                // MUX2 - PG1 nic
                // MUX3 - PG2 nic
                // MUX4 - PG3 Tester2 TCP (přes RS232 850k//REF)
                // MUX5 - PG4 nic
                // MUX6 - PG5 nic
                // MUX7 - PG6 nic
                // MUX8 - PG7 Tester1 TCP (přes RS232)
                // DMUX1 - PH0 (výstup MUX) 1
                MUXNastav(MUX0.PIN2, MUX1.TCP, MUX2.NC, MUX3.NC, MUX4.TCP_TEST2, MUX5.TCP_TEST2, MUX6.NC, MUX7.NC);
                DMUXNastav(1, 0, 0, 0, 5, 0, 0, 0);
                //   Nastavení Ventilového/měřícího systému
                wait.ms(1000);
                usbC0.Open_Desc("PPZ148C0", 2400);
                usbC1.Open_Desc("PPZ148C1", 2400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                // C1 sends here and C0 receives, which matches the JB to NJB name.
                frm.Uloz_do_table(inic, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                //Test 2 NJB -> JB
                inic = "KOM_JB_NJB_115200_RS232";
                // Reopening at a new baud rate replaces the previous port setting. The jig routing
                // is left unchanged between the speeds.
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //Test 2 NJB -> JB
                inic = "KOM_NJB_JB_2400_RS232";
                //   Napoj JA
                usbC0.Open_Desc("PPZ148C0", 2400);
                usbC1.Open_Desc("PPZ148C1", 2400);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                // The arguments are swapped to test the opposite direction.
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                //Test 2 NJB -> JB
                inic = "KOM_NJB_JB_115200_RS232";
                //   Napoj JA
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                OdpojSignal();
            }
            /// <summary>
            /// RS485 version of the link test. Here DTR is high on both ports in every case, unlike
            /// the RS232 test.
            /// </summary>
            static void KOM_JB_NJB_2400_RS485()
            {
                var inic = "KOM_JB_NJB_2400_RS485";
                //   Napoj JA
                ZNastav(5, 12);
                BINNastav(BINPIN.BIN4, true);
                BINNastav(BINPIN.BIN9, true);

                BINNastav(BINPIN.NJB, true);
                // nastaveni vstupu
                // SB -> VST
                // MUX1 - PG0 nic
                // MUX2 - PG1 nic
                // MUX3 - PG2 Tester2 
                // MUX4 - PG3 Tester2 TCP (přes RS485)
                // MUX5 - PG4 Tester1 TCP (přes RS485)
                // MUX6 - PG5 nic
                // MUX7 - PG6 nic
                // MUX8 - PG7 Tester1 RS232
                // DMUX1 - PH0 (výstup MUX) 3
                // DMUX2 - PH1 (výstup MUX) 5
                MUXNastav(MUX0.TCP_TEST2, MUX1.TCP, MUX2.NC, MUX3.NC, MUX4.TCP_TEST2, MUX5.TCP_TEST2, MUX6.NC, MUX7.NC);
                // This demux setting routes two channels, matching the two-wire RS485 wiring in
                // the comment above.
                DMUXNastav(3, 5, 0, 0, 5, 0, 0, 0);
                //   Nastavení Ventilového/měřícího systému
                wait.ms(1000);
                usbC0.Open_Desc("PPZ148C0", 2400);
                usbC1.Open_Desc("PPZ148C1", 2400);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                //Test 2 NJB -> JB
                inic = "KOM_JB_NJB_115200_RS485";
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                //Test 2 NJB -> JB
                inic = "KOM_NJB_JB_2400_RS485";
                //   Napoj JA
                usbC0.Open_Desc("PPZ148C0", 2400);
                usbC1.Open_Desc("PPZ148C1", 2400);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                //Test 2 NJB -> JB
                inic = "KOM_NJB_JB_115200_RS485";
                //   Napoj JA
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(true);
                usbC1.SetDtr(true);
                frm.Uloz_do_table(inic, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");
                // Releases the jig after the last direction.
                OdpojSignal();
            }


        }
    }

}
