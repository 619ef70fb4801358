/*
 * Runs two fixed measurement sequences as straight-line code with no branches or loops: one calls
 * ZNastav and KalibZ1q with 9, the other with 12. Each sequence first applies a routing, pin and
 * measurement setup, then calls KalibZ1q and stores its result. It then walks through regions that
 * each reselect the MUX and DMUX routing, choose a measurement kind with MNastav, wait, read one
 * value with MCti and store it through Testy.frm.Uloz_do_table. Every reading is written twice,
 * under a _MIN name and a _MAX name, so both entries get the identical number. Both sequences
 * finish by calling OdpojSignal.
 */
namespace Testovani
{
    static partial class Testy
    {
        public static partial class B_DO_d_oddelovace
        {
            /// <summary>
            /// Reuses one local double for every reading, so each MCti call replaces the previous
            /// value. The one reading needed later is copied aside before it is overwritten. The
            /// steps must stay in this order, because pins switched on by earlier regions remain on
            /// for the regions after them.
            /// </summary>
            static void KALIBZ1P_9V()
            {
                // del_name holds the key for the _MIN store of the current step and is reassigned
                // at the start of each region, while the matching _MAX keys are passed as string
                // literals.
                string del_name = "KALIBZ1P_9V";
                // Every MUXNastav call in this file lists all eight slots explicitly and passes
                // _prazdny for the unused ones, so no step depends on the slot selections of the
                // step before it.
                Testy.MUXNastav(Tester.MUX0._KeithlyPodstavec, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                // The eight DMUXNastav arguments line up with the eight MUX slots. In most steps
                // the nonzero numbers sit at the same positions as the MUX slots that carry a
                // selection, here the first.
                Testy.DMUXNastav(0x5, 0, 0, 0, 0, 0, 0, 0);
                // Nothing in this method calls BINNastav with false, so this pin stays set through
                // every later step until OdpojSignal runs.
                Testy.BINNastav(Tester.BINPIN.KALIBZ1P_9V, true);
                // The 9 passed here matches the first argument of the KalibZ1q call below.
                Testy.ZNastav(0, 9);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                // Waits a full second before calibration; the current readings also wait 1000 ms,
                // while the plain voltage steps wait only 100 ms.
                Testy.wait.ms(1000);

                // Only this line gives the variable a value that does not come from MCti. The
                // value is stored under the method's own name before the first MCti call
                // overwrites it.
                double KALIBZ1P_9V_hodnota = Testy.KalibZ1q(9, 0.2);
                // Repeats the ZNastav(0, 9) call made before KalibZ1q, so the readings that follow
                // start from that setting again.
                Testy.ZNastav(0, 9);
                // Every store in this file passes 2 as the third argument. double.ToString()
                // formats with the current culture, so the decimal separator in the stored text
                // follows the machine's regional settings.
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);

                #region I_klid_NJB_MIN
                del_name = "I_klid_NJB_MIN";
                // Switches BIN5 on in addition to the calibration pin. It is never cleared here,
                // so all later steps, including the loaded ones, run with BIN5 still set.
                Testy.BINNastav(Tester.BINPIN.BIN5, true);
                // _PROUDNJB is used only for the two current readings in this method; the voltage
                // steps use _MAXICCIN and the R1 step uses _MAXICCAD.
                Testy.MNastav(Tester.MERVST._PROUDNJB, 0);
                Testy.wait.ms(1000);
                // From here on the variable holds a measured value, and the calibration result
                // survives only in the stored table entry.
                Testy.MCti(out KALIBZ1P_9V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                // Storing the same value under the MAX name makes the lower and upper entries
                // equal for this quantity.
                Testy.frm.Uloz_do_table("I_klid_NJB_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                #region U_TP14_klid_MIN
                del_name = "U_TP14_klid_MIN";
                // Leaves the first MUX slot and routes through MUX2 with _U1_S, while DMUX is all
                // zeros, the one routing in this method where no DMUX position is set.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_S, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                // Voltage readings settle for 100 ms, a tenth of the wait used after switching
                // pins for the current readings.
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_9V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP14_klid_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                #region I_ZAT_NJB_MIN
                del_name = "I_ZAT_NJB_MIN";
                // Adds TEST_ZATIZEM on top of BIN5 and the calibration pin. The remaining steps in
                // this method are taken with all three set.
                Testy.BINNastav(Tester.BINPIN.TEST_ZATIZEM, true);
                Testy.MNastav(Tester.MERVST._PROUDNJB, 0);
                Testy.wait.ms(1000);
                // This reading is the divisor for the R1 step further down, so it has to be taken
                // before that region runs.
                Testy.MCti(out KALIBZ1P_9V_hodnota);

                // The copy is needed because the shared variable is overwritten by the next two
                // MCti calls before the division. Without it, R1 would be computed from a voltage
                // divided by itself.
                double I_ZAT_NJB_MIN_MAX = KALIBZ1P_9V_hodnota;

                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("I_ZAT_NJB_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                #region U_D1_L1_R2_MIN
                del_name = "U_D1_L1_R2_MIN";
                // Returns MUX0 to _KeithlyPodstavec and is the only routing in this method with
                // MUX6 left _prazdny. The nonzero DMUX value sits in the third position, matching
                // MUX2.
                Testy.MUXNastav(Tester.MUX0._KeithlyPodstavec, Tester.MUX1._prazdny, Tester.MUX2._U2_nn_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._prazdny, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x7, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_9V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_D1_L1_R2_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                #region R_R1_MIN
                del_name = "R_R1_MIN";
                // Routes through two slots at once, MUX2 with _U4_n_nS and MUX4 with _KOMUTACE,
                // and gives both matching DMUX positions the same value.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U4_n_nS, Tester.MUX3._prazdny, Tester.MUX4._KOMUTACE, Tester.MUX5._prazdny, Tester.MUX6._prazdny, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x7, 0, 0x7, 0, 0, 0);
                // _MAXICCAD is selected only in this step; every other voltage step in the file
                // uses _MAXICCIN.
                Testy.MNastav(Tester.MERVST._MAXICCAD, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_9V_hodnota);
                // Ohm's-law style quotient of the fresh reading over the saved loaded current: a
                // reading of 4.5 over a saved 0.015 gives 300. Because this is double division, a
                // saved current of 0 yields infinity, or NaN when the reading is also 0, instead
                // of throwing, and that value is stored as text.
                KALIBZ1P_9V_hodnota = KALIBZ1P_9V_hodnota / I_ZAT_NJB_MIN_MAX; // výpočet odporu R1
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                // Both R1 limits receive the computed quotient, not the raw reading.
                Testy.frm.Uloz_do_table("R_R1_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                #region U_TP14_ZAT_MIN
                del_name = "U_TP14_ZAT_MIN";
                // Uses the same MUX, DMUX and MNastav settings as the U_TP14_klid step. The only
                // difference is that TEST_ZATIZEM is now set, so the two stored pairs differ only
                // by that pin state.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_S, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_9V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_9V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP14_ZAT_MAX", KALIBZ1P_9V_hodnota.ToString(), 2);
                #endregion

                // Called once, after the last store, so every reading in the method is taken
                // before it runs.
                OdpojSignal();
            }

            /// <summary>
            /// Follows the same opening pattern as the 9 V sequence with 12 in place of 9. It then
            /// reads only BIN5 current and plain voltages, with no TEST_ZATIZEM step and no
            /// computed value.
            /// </summary>
            static void KALIBZ1P_12V()
            {
                string del_name = "KALIBZ1P_12V";
                Testy.MUXNastav(Tester.MUX0._KeithlyPodstavec, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0x5, 0, 0, 0, 0, 0, 0, 0);
                // Sets the same KALIBZ1P_9V pin that the 9 V sequence uses; there is no separate
                // 12 V pin call here.
                Testy.BINNastav(Tester.BINPIN.KALIBZ1P_9V, true);
                // The 12 matches the first argument passed to KalibZ1q two calls later.
                Testy.ZNastav(0, 12);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(1000);
                // The calibration result is stored under "KALIBZ1P_12V" before the variable is
                // reused for readings.
                double KALIBZ1P_12V_hodnota = Testy.KalibZ1q(12, 0.2);
                // Reapplies ZNastav(0, 12) after KalibZ1q returns, mirroring the 9 V sequence.
                Testy.ZNastav(0, 12);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);

                #region I_NJB_MIN
                del_name = "I_NJB_MIN";
                // BIN5 is switched on here and stays set for the rest of the method, since no
                // later call clears it.
                Testy.BINNastav(Tester.BINPIN.BIN5, true);
                Testy.MNastav(Tester.MERVST._PROUDNJB, 0);
                Testy.wait.ms(1000);
                // Overwrites the calibration result. Only the stored table entry keeps it from
                // this point.
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("I_NJB_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP3_MIN
                del_name = "U_TP3_MIN";
                // Routes MUX2 with _U1_nS and puts 0x7 in the third DMUX position; the later U_TP9
                // to U_TP12 steps use the same MUX2 selection with other third-position values.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x7, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP3_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP13_MIN
                del_name = "U_TP13_MIN";
                // Routes through MUX4 instead of MUX2, and the nonzero DMUX value moves to the
                // fifth position to match.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._U4_n_nS, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0x7, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP13_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP14_MIN
                del_name = "U_TP14_MIN";
                // Repeats the U_TP14 routing of the 9 V sequence with its all-zero DMUX.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_S, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP14_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP20_MIN
                del_name = "U_TP20_MIN";
                // U_TP20 and U_TP28 share this MUX3 _U1_nS routing and differ only in the fourth
                // DMUX value, 0x4 here and 0x2 in the next step.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U1_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x4, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP20_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP28_MIN
                del_name = "U_TP28_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U1_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP28_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP35_MIN
                del_name = "U_TP35_MIN";
                // U_TP35 and U_TP42 both route MUX5 with _U1_nS and differ only in the sixth DMUX
                // value, 0x5 versus 0x2.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U1_nS, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x5, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP35_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP42_MIN
                del_name = "U_TP42_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U1_nS, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x2, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP42_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP21_MIN
                del_name = "U_TP21_MIN";
                // Starts four steps, U_TP21, U_TP29, U_TP36 and U_TP43, that keep MUX1 on
                // _U2_3n_4S and change only the second DMUX value, through 0x6, 0x4, 0x1 and 0x3.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0x6, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP21_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP29_MIN
                del_name = "U_TP29_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0x4, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP29_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP36_MIN
                del_name = "U_TP36_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0x1, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP36_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP43_MIN
                del_name = "U_TP43_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._U2_3n_4S, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0x3, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP43_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP9_MIN
                del_name = "U_TP9_MIN";
                // Starts a second group of four, U_TP9 to U_TP12, that keeps MUX2 on _U1_nS and
                // steps the third DMUX value through the same 0x6, 0x4, 0x1, 0x3 order.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x6, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP9_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP10_MIN
                del_name = "U_TP10_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x4, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP10_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP11_MIN
                del_name = "U_TP11_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x1, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP11_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP12_MIN
                del_name = "U_TP12_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._U1_nS, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0x3, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP12_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP22_MIN
                del_name = "U_TP22_MIN";
                // Third group of four, U_TP22, U_TP30, U_TP37 and U_TP44, on MUX3 with _U2_n_nS,
                // again using 0x6, 0x4, 0x1, 0x3 in the fourth DMUX position.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x6, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP22_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP30_MIN
                del_name = "U_TP30_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x4, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP30_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP37_MIN
                del_name = "U_TP37_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x1, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP37_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP44_MIN
                del_name = "U_TP44_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._prazdny, Tester.MUX2._prazdny, Tester.MUX3._U2_n_nS, Tester.MUX4._prazdny, Tester.MUX5._prazdny, Tester.MUX6._KOMUTACE_PODSTAVCE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0x3, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP44_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP23_MIN
                del_name = "U_TP23_MIN";
                // The last group sets three slots at once: MUX1 _K, MUX5 _U2_J_3n_4S and MUX6
                // _KOMUTACE instead of _KOMUTACE_PODSTAVCE. The seventh DMUX value stays 0x1 while
                // the sixth steps through 0x6, 0x4, 0x1, 0x3.
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x6, 0x1, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP23_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP31_MIN
                del_name = "U_TP31_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x4, 0x1, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP31_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP38_MIN
                del_name = "U_TP38_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                // Same routing as U_TP23 and U_TP31; only the sixth DMUX value changes, here to
                // 0x1.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x1, 0x1, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP38_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                #endregion

                #region U_TP45_MIN
                del_name = "U_TP45_MIN";
                Testy.MUXNastav(Tester.MUX0._KOMUTACE, Tester.MUX1._K, Tester.MUX2._prazdny, Tester.MUX3._prazdny, Tester.MUX4._prazdny, Tester.MUX5._U2_J_3n_4S, Tester.MUX6._KOMUTACE, Tester.MUX7._prazdny);
                // Final reading of the sequence, taken with the same three-slot routing and 0x3 in
                // the sixth DMUX position.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0x3, 0x1, 0);
                Testy.MNastav(Tester.MERVST._MAXICCIN, 0);
                Testy.wait.ms(100);
                Testy.MCti(out KALIBZ1P_12V_hodnota);
                Testy.frm.Uloz_do_table(del_name, KALIBZ1P_12V_hodnota.ToString(), 2);
                Testy.frm.Uloz_do_table("U_TP45_MAX", KALIBZ1P_12V_hodnota.ToString(), 2);
                // Runs after the final store. Its place inside the #region has no effect on
                // execution, because region directives only group lines for the editor.
                OdpojSignal();
                #endregion
            }
        }
    }
}
