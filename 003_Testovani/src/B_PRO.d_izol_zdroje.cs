/*
 * Each method runs a fixed chain of measurement steps against test hardware. A step routes test
 * points with MUXNastav and DMUXNastav, sets the source with ZNastav, switches outputs with
 * BINNastav, picks a meter input with MNastav, waits, reads with MCti and writes the value through
 * frm.Uloz_do_table. Each KALIBZ0P_ method opens with a KalibZ0q calibration whose result is
 * stored first. Steps inside a method share the local hodnota and whatever switches earlier steps
 * left on, so they must run in the written order. Each method ends with OdpojSignal.
 */
using System;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        // doinspekční test izolovaných zdrojů
        public static partial class B_PRO_d_izol_zdroje
        {
            #region Nastavení kalibrace Z0
            /// <summary>
            /// Calibrates with the source at 10, then takes four readings whose switch state builds
            /// up. TestPre and BINOCHR1 are on for the current and TP3 readings. BINOCHR1 is
            /// released before BINDOCHR1 is set. TestPre and BINDOCHR1 then stay on through the
            /// TP17 and TP14 readings until OdpojSignal.
            /// </summary>
            static void KALIBZ0P_9V()
            {
                String nazev_testu = "KALIBZ0P_9V";

                // START: Inicializace testu
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                // The DMUX0 position takes the bare integer 6 instead of a named member; the 12 V
                // and 14 V calibrations open with the same call.
                DMUXNastav(6, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                // The source value matches the first KalibZ0q argument below (10 here, 12 and 14
                // in the sibling methods).
                ZNastav(10, 0);
                MNastav(MERVST.MV2, 0);
                // A 1000 ms pause separates the routing and source setup from the calibration;
                // later steps in the method mostly use 100 ms.
                wait.ms(1000);
                double hodnota = KalibZ0q(10, 0.2);
                // Re-applies the source setting from before calibration, so the following steps
                // start from source value 10.
                ZNastav(10, 0);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "I_ZAT_PSE_MIN";
                // TestPre is never switched off inside this method; every later reading here is
                // taken with it on.
                BINNastav(BINPIN.TestPre, true);
                // Readings stored under I_ names are taken after selecting MA2, and those under U_
                // names after MV2; swapping these changes what the stored value is.
                MNastav(MERVST.MA2, 0);
                wait.ms(1000);
                // BINOCHR1 stays on for this current reading and the TP3 voltage below, and is
                // released at the end of the TP3 step.
                BINNastav(BINPIN.BINOCHR1, true);
                wait.ms(500);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                // The same reading is stored under the _MAX name too, so each _MIN/_MAX pair in
                // this file carries an identical value.
                frm.Uloz_do_table("I_ZAT_PSE_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U_TP3_ZAT_MIN";
                // Every DMUX position is disconnected for the TP3 reading, unlike the TP17 and
                // TP14 steps below, which route DMUX1.TP17.
                MUXNastav(MUX0.OdpojenoD, MUX1.ZTP3, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_TP3_ZAT_MAX", Convert.ToString(hodnota), 2);
                // Releasing BINOCHR1 here, before BINDOCHR1 is set, keeps the current-limit
                // reading from being taken with both switches on.
                BINNastav(BINPIN.BINOCHR1, false);

                // START: Inicializace testu
                nazev_testu = "I_OMEZ_BRS_MIN";
                // BINDOCHR1 is not released again, so the TP17 and TP14 readings are also taken
                // with it on.
                BINNastav(BINPIN.BINDOCHR1, true);
                MNastav(MERVST.MA2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("I_OMEZ_BRS_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U_TP17_ZKRAT_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.ZTP17, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.TP17, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_TP17_ZKRAT_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U_TP14_ZKRAT_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.ZTP14);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.TP17, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, 2);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_TP14_ZKRAT_MAX", Convert.ToString(hodnota), 2);
                // TestPre and BINDOCHR1 are still on at this point; this call ends the method.
                OdpojSignal();
            }
            #endregion

            #region Doinspekční test
            /// <summary>
            /// Calibrates at 12, then measures one input current with TestPre, S1UCONSW, gate2_ena
            /// and BIN_Z5_ena all on. It then turns two voltage readings into ratios by dividing
            /// each by that current.
            /// </summary>
            static void KALIBZ0P_12V()
            {
                String nazev_testu = "KALIBZ0P_12V";

                // START: Inicializace testu
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(6, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                ZNastav(12, 0);
                MNastav(MERVST.MV2, 0);
                wait.ms(1000);
                double hodnota = KalibZ0q(12, 0.2);
                ZNastav(12, 0);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "I_VSTUP_ZATEZ_MIN";
                // The three switches are set back to back. The 500 ms pause that follows comes
                // before BIN_Z5_ena is added.
                BINNastav(BINPIN.TestPre, true);
                BINNastav(BINPIN.S1UCONSW, true);
                BINNastav(BINPIN.gate2_ena, true);

                wait.ms(500);
                // BIN_Z5_ena/gate2_ena zárezistorem R6
                BINNastav(BINPIN.BIN_Z5_ena, true);
                wait.ms(500);
                // MA2 is selected only after all four switches and both 500 ms pauses. A 100 ms
                // pause then precedes the reading.
                MNastav(MERVST.MA2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);
                // Keeps the current reading because hodnota is overwritten by the next MCti. Both
                // ratio steps below divide by this copy, so this step must run before them.
                double IzatBRS = hodnota;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("I_VSTUP_ZATEZ_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "R9_R10_R11_MIN";

                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.ZTP12, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoD, MUX7.OdpojenoMERRST);
                // DMUX3 and DMUX7 take the bare integer 6; MV1 is selected here, unlike the MV2
                // used for most voltage steps.
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, 6, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, 6);
                MNastav(MERVST.MV1, 0);

                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);
                // Example: a reading of 1.2 with IzatBRS 0.05 gives 24. If IzatBRS is 0, double
                // division yields infinity or NaN, not an exception, and that value is stored.
                hodnota = hodnota / IzatBRS;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("R9_R10_R11_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "R_F3_MIN";

                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.ZTP1, MUX6.OdpojenoD, MUX7.ZTP16);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, 5, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.TP1, DMUX6.OdpojenoDMUX, 6);
                MNastav(MERVST.MV1, 0);

                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);
                // Reuses the current from the I_VSTUP_ZATEZ step rather than taking a fresh one,
                // so both ratios share one divisor.
                hodnota = hodnota / IzatBRS;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("R_F3_MAX", Convert.ToString(hodnota), 2);

                OdpojSignal();
            }
            #endregion

            #region Výsledný test
            /// <summary>
            /// Calibrates at 14, reads a current with TestPre on, then reads voltages at TP13, TP1,
            /// TP2, TP3, TP16, TP17 and TP4 in turn. TestPre stays on for all of them.
            /// </summary>
            static void KALIBZ0P_14V()
            {
                String nazev_testu = "KALIBZ0P_14V";

                // START: Inicializace testu
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(6, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                ZNastav(14, 0);
                MNastav(MERVST.MV2, 0);
                wait.ms(1000);
                double hodnota = KalibZ0q(14, 0.2);
                ZNastav(14, 0);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "I_klid_MIN";
                BINNastav(BINPIN.TestPre, true);
                MNastav(MERVST.MA2, 0);
                // The current is read 1000 ms after TestPre is switched on; the voltage steps
                // below wait 100 ms each.
                wait.ms(1000);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("I_klid_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP13_MIN";
                // Each following step passes all eight MUX and all eight DMUX selections, so one
                // test point is chosen per step.
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.ZTP13, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, 1, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP13_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP1_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.ZTP1, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, 5, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP1_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP2_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.ZTP2, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, 2, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP2_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP3_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.ZTP3, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                // The TP3 step disconnects every DMUX position, while the other points route a
                // DMUX position as well.
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP3_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP16_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.ZTP16, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.TP16, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP16_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP17_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.ZTP17, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.TP17, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP17_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "U0_TP4_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.ZTP4, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.TP4, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(100);

                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U0_TP4_MAX", Convert.ToString(hodnota), 2);

                OdpojSignal();
            }
            #endregion

            #region Test zmrazení
            /// <summary>
            /// Clears all switches, sets the source to 10.5 and waits 2000 ms before calibrating.
            /// It then measures the voltage at TP12 with BINZD1 and BINO1 on and scales it by 16.
            /// </summary>
            static void KALIBZ0P_19_5V()
            {
                String nazev_testu = "KALIBZ0P_19_5V";

                // START: Inicializace testu
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.ZTP16);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, 1);
                // Clears every switch before the calibration; the other calibration methods do not
                // do this.
                BINNastav(0);

                ZNastav(10.5, 0);
                MNastav(MERVST.MV1, 0);
                wait.ms(2000);
                // The return value of this call is discarded; only the result of the
                // tester.KalibZ0q call on the next line is stored.
                KalibZ0q(0, 0);
                // This uses the three-argument KalibZ0q on the tester object. The 10.5 argument
                // matches the ZNastav setting above and below, and the result is stored with
                // trailing argument 3 rather than 2.
                double hodnota = tester.KalibZ0q(1.21875, 10.5, 0.02);
                ZNastav(10.5, 0);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 3);

                // START: Inicializace testu
                nazev_testu = "U_Z5_MIN";

                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.ZTP12, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.TP12, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, 1);
                // BINZD1 goes on 100 ms before BINO1, and the reading waits a further 1000 ms
                // after MV1 is selected.
                BINNastav(BINPIN.BINZD1, true);
                wait.ms(100);
                BINNastav(BINPIN.BINO1, true);
                MNastav(MERVST.MV1, 0);
                wait.ms(1000);
                // MĚŘENÍ
                MCti(out hodnota);
                // Scales the reading by 16 before storing: a reading of 0.75 is stored as 12 under
                // both names.
                hodnota *= 16;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_Z5_MAX", Convert.ToString(hodnota), 2);
                OdpojSignal();
            }

            #region Svit LED
            /// <summary>
            /// Sets the source to 5 once and switches BINS1 on, then takes four MV2 readings with
            /// different routing. BINS1 and the source stay as set across all four steps.
            /// </summary>
            static void LED_D4_MIN()
            {
                String nazev_testu = "LED_D4_MIN";

                // START: Inicializace testu
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.ZTP12, MUX3.OdpojenoD, MUX4.ZTP10, MUX5.OdpojenoD, MUX6.OdpojenoD, MUX7.OdpojenoD);
                // DMUX0 and DMUX4 take bare integers (7 and 6); DMUX0 stays at 7 in every step of
                // this method.
                DMUXNastav(7, DMUX1.OdpojenoDMUX, DMUX2.TP12, DMUX3.OdpojenoDMUX, 6, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                ZNastav(5, 0);

                wait.ms(100);
                // BINS1 is switched on only after the source has been set and given 100 ms.
                BINNastav(BINPIN.BINS1, true);
                wait.ms(100);
                MNastav(MERVST.MV2, 0);

                wait.ms(500);
                // hodnota starts unassigned; MCti's out parameter is what gives it a value.
                double hodnota;
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("LED_D4_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "LED_D5_MIN";
                // Compared with the D4 step, ZTP12 and ZTP10 swap between MUX2 and MUX4.
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.ZTP10, MUX3.OdpojenoD, MUX4.ZTP12, MUX5.OdpojenoD, MUX6.OdpojenoD, MUX7.OdpojenoD);
                DMUXNastav(7, DMUX1.OdpojenoDMUX, 1, DMUX3.OdpojenoDMUX, 4, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                MNastav(MERVST.MV2, 0);

                wait.ms(500);
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("LED_D5_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "LED_D6_MIN";

                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.ZTP12, MUX5.OdpojenoD, MUX6.ZTP16, MUX7.OdpojenoD);
                DMUXNastav(7, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, 3, DMUX5.OdpojenoDMUX, 6, DMUX7.OdpojenoDMUX);

                MNastav(MERVST.MV2, 0);

                wait.ms(500);
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("LED_D6_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "LED_D7_MIN";

                // Unlike the three steps before it, this step routes MUX6 to OdpojenoMERRST.
                MUXNastav(MUX0.ZTP4, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.ZTP10, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(7, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, 1, DMUX5.OdpojenoDMUX, 4, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);

                wait.ms(500);
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("LED_D7_MAX", Convert.ToString(hodnota), 2);
                OdpojSignal();
            }
            #endregion
            #endregion

            #region Test ss kontaktem
            /// <summary>
            /// Sets the source to 7.7 with BINO1 on. MCtiZ0Nastav produces the ON reading, then a
            /// plain MCti with no change in between produces the OFF reading; both are scaled by
            /// 16. A TP13 voltage and a current then follow on the same routing.
            /// </summary>
            static void U_TP10_ON_MIN()
            {
                String nazev_testu = "U_TP10_ON_MIN";

                // START: Inicializace testu
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.ZTP12, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, DMUX3.TP12, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                ZNastav(7.7, 0);
                BINNastav(BINPIN.BINO1, true);
                MNastav(MERVST.MV1, 0);
                wait.ms(500);
                double hodnota;
                // 7.7 matches the ZNastav value above; the test name is passed along with the out
                // variable that receives the reading.
                MCtiZ0Nastav(nazev_testu, out hodnota, 7.7, 10, 0.24, 3, 200);
                // The ON value is scaled by 16 (0.5 becomes 8) and stored with trailing argument
                // 3.
                hodnota *= 16;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 3);
                frm.Uloz_do_table("U_TP10_ON_MAX", Convert.ToString(hodnota), 3);

                // START: Inicializace testu
                MCti(out hodnota);
                hodnota *= 16;

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table("U_TP10_OFF_MIN", Convert.ToString(hodnota), 3);
                frm.Uloz_do_table("U_TP10_OFF_MAX", Convert.ToString(hodnota), 3);

                // START: Inicializace testu
                nazev_testu = "U_TP13_OFF_MIN";
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.OdpojenoD, MUX3.ZTP13, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.OdpojenoDMUX, 1, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);
                MNastav(MERVST.MV2, 0);
                wait.ms(1000);
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_TP13_OFF_MAX", Convert.ToString(hodnota), 2);

                // START: Inicializace testu
                nazev_testu = "I_OMEZ_MIN";
                // The current-limit reading keeps the TP13 routing; only the meter input changes
                // to MA2.
                MNastav(MERVST.MA2, 0);
                wait.ms(100);
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("I_OMEZ_MAX", Convert.ToString(hodnota), 2);
                OdpojSignal();
            }
            #endregion

            #region Valid chyb
            /// <summary>
            /// Sets the source with two nonzero arguments (12, 12), then turns on TestPre, waits
            /// 500 ms and adds BIND2 before reading TP4.
            /// </summary>
            static void U_Z2_Z4_MIN()
            {
                String nazev_testu = "U_Z2_Z4_MIN";

                // START: Inicializace testu
                MUXNastav(MUX0.OdpojenoD, MUX1.OdpojenoD, MUX2.ZTP4, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.OdpojenoDMUX, DMUX2.TP4, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                ZNastav(12, 12);
                wait.ms(100);
                BINNastav(BINPIN.TestPre, true);
                wait.ms(500);
                BINNastav(BINPIN.BIND2, true);
                MNastav(MERVST.MV2, 0);
                wait.ms(1000);
                double hodnota;
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_Z2_Z4_MAX", Convert.ToString(hodnota), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Follows the same sequence as U_Z2_Z4_MIN, but sets the source to (12, 8), switches
            /// BIND3 and reads through MUX1.ZTP3 with DMUX1.TP17.
            /// </summary>
            static void U_Z7_Z8_MIN()
            {
                String nazev_testu = "U_Z7_Z8_MIN";

                // START: Inicializace testu
                MUXNastav(MUX0.OdpojenoD, MUX1.ZTP3, MUX2.OdpojenoD, MUX3.OdpojenoD, MUX4.OdpojenoD, MUX5.OdpojenoD, MUX6.OdpojenoMERRST, MUX7.OdpojenoD);
                DMUXNastav(DMUX0.OdpojenoDMUX, DMUX1.TP17, DMUX2.OdpojenoDMUX, DMUX3.OdpojenoDMUX, DMUX4.OdpojenoDMUX, DMUX5.OdpojenoDMUX, DMUX6.OdpojenoDMUX, DMUX7.OdpojenoDMUX);

                ZNastav(12, 8);
                wait.ms(100);
                BINNastav(BINPIN.TestPre, true);
                wait.ms(500);
                BINNastav(BINPIN.BIND3, true);
                MNastav(MERVST.MV2, 0);
                wait.ms(1000);
                double hodnota;
                // MĚŘENÍ
                MCti(out hodnota);

                // ULOŽENÍ VÝSLEDKU
                frm.Uloz_do_table(nazev_testu, Convert.ToString(hodnota), 2);
                frm.Uloz_do_table("U_Z7_Z8_MAX", Convert.ToString(hodnota), 2);
                OdpojSignal();
            }
            #endregion

        }
    }
}
