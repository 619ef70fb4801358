/*
 * Runs two fixed measurement sequences on a tester and records each reading as a row in a results
 * table. Most steps follow one pattern: set the MUX0–MUX7 selections with MUXNastav, set eight
 * channel indices with DMUXNastav, choose a measuring mode with MNastav, wait, read one double
 * through MCti into vysledek, then pass its text to frm.Uloz_do_table. Both methods start with
 * KalibZ0q(5.0, 0.2) and store its result as the first row. Each step relies only on the routing,
 * mode and binary outputs left by earlier calls, plus the local vysledek. The resistance step also
 * reuses a current read earlier in the same method.
 */
using System;


namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_DO_d_oddelovace
        {
            ///////////////////////////////////////////////////////////////////////////////////////////
            /// <summary>
            /// BEGIN TEST Kalibrace-vystupnihoNapajeni
            /// </summary>
            private static void KALIBZ0P_5V()
            {
                // nazev holds the row name for the current step and is reassigned before each
                // step; the paired _MAX name is passed as a literal instead.
                string nazev = "KALIBZ0P_5V";
                double vysledek;

                // The MUX selections and DMUXNastav(7, …) here are the same as in the
                // U_TP17…U_TP39 steps below, except that the first DMUX slot is 7 rather than 6,
                // 4, 1 or 3.
                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(5.0);   //nastavim Z5.0V - eventualni proud do 30mA!!! vcetne +/- veskerych pripadnych zabudovanych obvodu z desky oddelovacu
                // The voltage mode is chosen before the 1000 ms wait and the calibration call, so
                // KalibZ0q runs with this routing and mode already in place.
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(1000);
                // KalibZ0q gets 5.0, the same value just passed to ZNastav, and 0.2; its return
                // value becomes the first stored row.
                vysledek = KalibZ0q(5.0, 0.2);

                // ZNastav(5.0) is applied again after the calibration call, so the measurements
                // that follow run with 5.0 set, whatever state KalibZ0q left.
                ZNastav(5.0);
                // ToString uses the current culture, so the decimal separator in the stored text
                // depends on the machine's regional settings; the same holds for every row below.
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);

                nazev = "I_klid_JB_MIN";

                BINNastav(Tester.BINPIN.BI12_TI9, true); //TI9 pripojit k zemi
                // Only the measuring mode changes here; the MUX and DMUX settings from the
                // calibration step stay in effect for this current reading.
                MNastav(Tester.MERVST.Ipicmaxm30mA_p_30mA_220uA_t_22mA, 0);
                // Current readings in this method get 1000 ms to settle after the mode change,
                // while most voltage-point reads below wait only 100 ms.
                wait.ms(1000);
                MCti(out vysledek);


                // One reading fills both the _MIN and the _MAX row. This pattern repeats for every
                // pair below, so a change to one name must keep its partner in step.
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_klid_JB_MAX", vysledek.ToString(), 2);

                nazev = "U_TP8_klid_MIN";

                // MUX0 is set to not connected and MUX2 to TP8; DMUXNastav then picks index 5 in
                // the third slot. Index 2 in the same slot is used later for U_TP19.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_TP8, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);
                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP8_klid_MAX", vysledek.ToString(), 2);

                nazev = "I_ZAT_JB_MIN";

                // MUX1 and MUX6 switch to their ZATEZ selections, and the seventh DMUX slot
                // becomes 3. The R_R3 and U_TP8_ZAT steps keep the ZATEZ selection on MUX6 and the
                // 3 in the seventh slot.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_ZATEZ, Tester.MUX2.AI02_TP8, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_ZATEZ, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 5, 0, 0, 0, 3, 0);

                MNastav(Tester.MERVST.Ipicmaxm30mA_p_30mA_220uA_t_22mA, 0);
                wait.ms(1000);

                MCti(out vysledek);
                // vysledek is overwritten by the next MCti, so the load current is copied into
                // i_zat for the R_R3 division. This step must therefore run before R_R3.
                double i_zat = vysledek;

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_ZAT_JB_MAX", vysledek.ToString(), 2);

                nazev = "R_R3_MIN";

                // MUX0 and MUX2 both select R3. MUX6 stays on ZATEZ and the seventh DMUX slot
                // stays 3, matching the routing under which i_zat was read.
                MUXNastav(Tester.MUX0.AI00_R3, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_R3, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_ZATEZ, Tester.MUX7.AI07_TI15);
                DMUXNastav(2, 0, 5, 0, 0, 0, 3, 0);
                // This step uses the higher-range voltage mode; the neighbouring voltage steps use
                // the lower one.
                MNastav(Tester.MERVST.Ucmax30V_prh1Mohm_p_30mA_220uA_t_22mA, 0);

                wait.ms(100);
                MCti(out vysledek);

                // The resistance is Ohm's law, the voltage just read divided by the earlier load
                // current. Example: 0.55 / -0.005 gives -110, and Math.Abs turns that into 110. If
                // i_zat is 0, double division yields ±Infinity, or NaN when the voltage is also 0,
                // and that text is stored as is.
                vysledek = vysledek / i_zat;
                // Math.Abs makes the stored value independent of the sign of either reading, so a
                // reversed current or voltage polarity still gives a positive resistance.
                vysledek = Math.Abs(vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("R_R3_MAX", vysledek.ToString(), 2);

                nazev = "U_TP8_ZAT_MIN";

                // Same routing and DMUX indices as I_ZAT, with the load selections kept, but read
                // in voltage mode. U_TP8 is therefore measured under load here, for comparison
                // with the U_TP8_klid reading taken earlier without load.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_ZATEZ, Tester.MUX2.AI02_TP8, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_ZATEZ, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 5, 0, 0, 0, 3, 0);

                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);
                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP8_ZAT_MAX", vysledek.ToString(), 2);

                nazev = "U_TP17_MIN";

                // These four steps share the calibration routing and differ only in the first DMUX
                // slot: 6 → TP17, 4 → TP25, 1 → TP32, 3 → TP39. Seven is used only for the
                // calibration itself.
                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                // Only the first DMUX slot is nonzero; the zeros elsewhere are also passed as real
                // indices, not skipped.
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);

                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP17_MAX", vysledek.ToString(), 2);

                nazev = "U_TP25_MIN";

                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP25_MAX", vysledek.ToString(), 2);

                nazev = "U_TP32_MIN";

                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP32_MAX", vysledek.ToString(), 2);

                nazev = "U_TP39_MIN";

                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP39_MAX", vysledek.ToString(), 2);

                nazev = "U_TP18_MIN";

                // MUX4 switches to TI13 for a group that changes only the fifth DMUX slot: 6 →
                // TP18, 4 → TP26, 1 → TP33, 3 → TP40, 5 → TP27, 0 → TP34, 2 → TP41. The group is
                // split by the U_TP19 step, which uses different routing.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);

                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);

                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP18_MAX", vysledek.ToString(), 2);

                nazev = "U_TP26_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);

                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP26_MAX", vysledek.ToString(), 2);

                nazev = "U_TP33_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP33_MAX", vysledek.ToString(), 2);

                nazev = "U_TP40_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP40_MAX", vysledek.ToString(), 2);

                nazev = "U_TP19_MIN";

                // U_TP19 briefly returns to the TP8 routing on MUX2 and uses index 2 in the third
                // slot. The next step must therefore restore MUX4 to TI13 before TP27 is read.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_TP8, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);

                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);

                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP19_MAX", vysledek.ToString(), 2);

                nazev = "U_TP27_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP27_MAX", vysledek.ToString(), 2);

                nazev = "U_TP34_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                // All eight indices are 0 here. Index 0 in the fifth slot still selects TP34, so
                // an all-zero call is a real selection that depends on the MUX4 setting above it.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP34_MAX", vysledek.ToString(), 2);

                nazev = "U_TP41_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP41_MAX", vysledek.ToString(), 2);

                // Called once after the last row of the sequence is stored. Any step added after
                // this call would run with whatever state OdpojSignal leaves.
                OdpojSignal();

                /*** END TEST Kalibrace-vystupnihoNapajeni
           * ***********************************************************************/

            }

            /// <summary>
            /// Calibrates supply 0 at 5 V as KALIBZ0P_5V does, then switches the board on with
            /// supply 1 at 12 V and reads the input currents and the test points of both sides.
            /// </summary>
            private static void KALIBZ0P_5V_II()
            {
                // The first row is stored under the method's own name, so results from this
                // sequence are kept apart from the KALIBZ0P_5V row.
                string nazev = "KALIBZ0P_5V_II";
                double vysledek;

                MUXNastav(Tester.MUX0.AI00_TI7, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(5.0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(1000);
                // Same setup and calibration call as the first method. The 5.0 passed to ZNastav
                // and to KalibZ0q must stay equal if either is changed.
                vysledek = KalibZ0q(5.0, 0.2);

                // OUT3 is set before the two-argument ZNastav call and the storage of the
                // calibration result. This sequence does not repeat the single-argument
                // ZNastav(5.0) that the first method uses after calibration.
                BINNastav(Tester.BINPIN.OUT3, true);
                // ZNastav receives a second value, 12, here; the first method only ever passes one
                // value.
                ZNastav(5.0, 12);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);

                nazev = "I_VST_ON_MIN";

                // BI12_TI9 is set as in the first method's quiescent-current step. BIN5 follows,
                // then a 100 ms pause before OUT0 and OUT1 are set, so these outputs change in two
                // stages.
                BINNastav(Tester.BINPIN.BI12_TI9, true);
                BINNastav(Tester.BINPIN.BIN5, true);
                wait.ms(100);
                BINNastav(Tester.BINPIN.OUT0, true);
                BINNastav(Tester.BINPIN.OUT1, true);
                MNastav(Tester.MERVST.Ipicmaxm30mA_p_30mA_220uA_t_22mA, 0);
                // This current read waits 1500 ms, longer than any other wait in the file, after
                // the outputs and the mode have all changed.
                wait.ms(1500);
                // The MUX and DMUX settings are still those of the calibration step, so this
                // reading uses that routing.
                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_VST_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP18_ON_MIN";

                // This block repeats the first method's TI13 point group on MUX4 with the same
                // fifth-slot mapping: 6 → TP18, 4 → TP26, 1 → TP33, 3 → TP40, then TP19 via TP8,
                // then 5 → TP27, 0 → TP34, 2 → TP41. The readings are stored under _ON names.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP18_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP26_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP26_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP33_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP33_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP40_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP40_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP19_ON_MIN";

                // As in the first method, TP19 is read with MUX2 on TP8 and index 2 in the third
                // slot. The following step restores the TI13 routing.
                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_TP8, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_Z22_PIN3, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP19_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP27_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP27_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP34_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                // All indices are zero here too; the fifth-slot index 0 selects TP34 under the
                // TI13 routing.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP34_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP41_ON_MIN";

                MUXNastav(Tester.MUX0.AI00_NEPRIPOJENO, Tester.MUX1.AI01_NASTAVENIE, Tester.MUX2.AI02_Z8_PIN13_CIP, Tester.MUX3.AI03_Z23_PIN1_NASTAVENIE, Tester.MUX4.AI04_TI13, Tester.MUX5.AI05_Z21_PIN3, Tester.MUX6.AI06_TI13, Tester.MUX7.AI07_TI15);
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                MNastav(Tester.MERVST.Ucmax3V0_prh100kohm_p_30mA_220uA_t_22mA, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP41_ON_MAX", vysledek.ToString(), 2);

                nazev = "I_VST_ON_NJB_MIN";

                // The mode changes to _PROUDNJB without rerouting, so this current is read while
                // the U_TP41 routing (fifth DMUX slot 2) is still in place.
                MNastav(Tester.MERVST._PROUDNJB, 0);
                wait.ms(100);
                // With 100 ms instead of the 1500 ms used for I_VST_ON, this read relies on the
                // supply state settled since that earlier step.
                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_VST_ON_NJB_MAX", vysledek.ToString(), 2);

                nazev = "U_TP20_ON_MIN";

                // From here on the MUX selections switch to the _KOMUTACE, _prazdny and _U…
                // members, and every read uses the _MAXICCIN mode. Each group enables one MUX line
                // and steps one DMUX slot through its indices.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U1_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // The MUX3 _U1_nS group uses the fourth slot: 4 → TP20 here and 2 → TP28 in the
                // next step.
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP20_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP28_ON_MIN";

                // Same routing as TP20; only the fourth DMUX index differs.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U1_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP28_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP35_ON_MIN";

                // Here MUX5 carries _U1_nS instead of MUX3, and the sixth DMUX slot selects the
                // point: 5 → TP35, 2 → TP42. The fourth slot goes back to 0.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U1_nS, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP35_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP42_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U1_nS, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // Same routing as TP35, with index 2 in the sixth slot.
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP42_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP21_ON_MIN";

                // The MUX1 _U2_3n_4S group steps the second DMUX slot: 6 → TP21, 4 → TP29, 1 →
                // TP36, 3 → TP43. The same 6, 4, 1, 3 order is used by the next three groups.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP21_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP29_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // Index 4 in the second slot selects TP29 under the same routing.
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP29_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP36_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP36_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP43_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP43_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP9_ON_MIN";

                // MUX2 now carries _U1_nS, and the third DMUX slot selects TP9, TP10, TP11 and
                // TP12 with indices 6, 4, 1 and 3.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP9_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP10_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // Index 4 in the third slot selects TP10 under the same routing as TP9.
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP11_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP11_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP12_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP12_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP22_ON_MIN";

                // MUX3 switches to _U2_n_nS, and the fourth DMUX slot selects TP22, TP30, TP37 and
                // TP44 with indices 6, 4, 1 and 3.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP22_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP30_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // Index 4 in the fourth slot selects TP30 under the same routing as TP22.
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP30_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP37_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP37_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP44_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP44_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP23_ON_MIN";

                // This group differs in three places: MUX1 selects _K, MUX6 selects _KOMUTACE
                // rather than _KOMUTACE_PODSTAVCE, and MUX5 carries _U2_J_3n_4S.
                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                // The sixth slot picks the point (6 → TP23, 4 → TP31, 1 → TP38, 3 → TP45). The
                // seventh slot stays 1 for all four reads of this group.
                DMUXNastav(0, 0, 0, 0, 0, 6, 1, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP23_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP31_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                // Index 4 in the sixth slot selects TP31; the seventh slot keeps its value of 1.
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP31_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP38_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP38_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP45_ON_MIN";

                MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                DMUXNastav(0, 0, 0, 0, 0, 3, 1, 0);
                MNastav(Tester.MERVST._MAXICCIN, 0);
                wait.ms(100);

                MCti(out vysledek);

                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP45_ON_MAX", vysledek.ToString(), 2);

                // Called once after U_TP45 is stored. The binary outputs set at the start of this
                // method are not changed in between, so every _ON reading is taken with them set.
                OdpojSignal();
            }
        }
    }
}
