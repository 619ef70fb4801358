/*
 * Measures single voltages and currents of the board, one method per parameter group. Each method
 * stores one reading under both its _MIN and _MAX name through frm.Uloz_do_table. Most methods
 * first clear the outputs with BINNastav(0), route the signal with MUXNastav and DMUXNastav, pick
 * the meter range with MNastav and set the source with ZNastav. They then switch on a nonzero BIN
 * word, wait for the signal to settle, and average with CtiPrumer. Several methods first read the
 * 9 V source on its own route, correct the setpoint through KalibraceU when it lies outside
 * 8.95–9.05, and only then re-route to the measured point. The static fields are shared with the
 * rest of the partial class; Parametry overwrites trafo230 from JeTrafo230 before it dispatches
 * any measurement.
 */
using Tester;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class JBZ03
        {
			/// <summary>
			/// Defaults to true until Parametry assigns the result of JeTrafo230. UTR_MB6_230_120
			/// reads it to choose between BIN words 512 and 768.
			/// </summary>
			static bool trafo230 = true;
            /// <summary>
            /// takt_ms and timeOut are the sampling arguments passed to the CtiPrumer calls in this
            /// class and to CekejNaHodnotu. A few calls pass a literal (400, 1000) in place of
            /// timeOut.
            /// </summary>
            static long takt_ms = 100;
            static long timeOut = 300;
             
            /// <summary>
            /// Works in two phases on one source setting. First it reads the source over the
            /// MUX4.M1 route and corrects the setpoint if needed. Then it moves the meter to the
            /// MUX2.M3 route with DMUX 2 on the third channel and stores that reading.
            /// </summary>
            static void UZ_MB7()
            {
                string nazev1 = "UZ_MB7_MIN";
                double namereno = 0;
                // Clearing the BIN word first means the source is switched off while the
                // multiplexers and the setpoint change, since the nonzero word below is what
                // switches it on.
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                // Only MUX4 changes, from M0 to M1, and only after the source is on; this is the
                // route on which the calibration reading is taken.
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                // Worked example: a reading of 8.90 is below 8.95, so the source is reset to
                // KalibraceU(9.00, 8.90, 0.2). A reading of 9.02 is inside the window and leaves
                // the 9 V setpoint unchanged.
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                // The corrected setpoint stays in force; only the routing changes before the
                // stored reading.
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 2, 0, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                
                // One measurement fills both limit rows; no separate minimum and maximum are
                // taken.
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB7_MAX", namereno.ToString(), 3);

            }

            /// <summary>
            /// Single-phase variant with no source check. The route is set before the source is
            /// switched on, and a 1000 ms wait comes before the only reading.
            /// </summary>
            static void U_MB13()
            {
                string nazev1 = "U_MB13_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB13_MAX", namereno.ToString(), 3);

            }

            /// <summary>
            /// Same sequence as U_MB13, but with the MUX2.M3 route and DMUX 3 on the third channel.
            /// </summary>
            static void U_MB14()
            {
                string nazev1 = "U_MB14_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB14_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Same MUX route as U_MB13; the DMUX word instead sets 1 on the fourth and seventh
            /// channels.
            /// </summary>
            static void U_MB24()
            {
                string nazev1 = "U_MB24_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 1, 0, 0, 1, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB24_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Checks and calibrates the 9 V source as UZ_MB7 does. It then reads over MUX5.M3 and
            /// MUX7.M2 with DMUX 2 and 3 on those channels, and scales the reading before storing
            /// it.
            /// </summary>
            static void IZ_MB24()
            {
                string nazev1 = "IZ_MB24_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M3, MUX6.M7, MUX7.M2);
                DMUXNastav(0, 0, 0, 0, 1, 2, 0, 3);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);

                // Worked example: a reading of 0.90 gives 0.90 / 18 = 0.05, and that value goes
                // into both rows; the raw reading itself is not stored.
                double result = namereno / 18;
                frm.Uloz_do_table(nazev1, result.ToString(), 3);
                frm.Uloz_do_table("IZ_MB24_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// Calibrates at 9 V like UZ_MB7, then reads with MUX2.M3 and MUX3.M2 active together.
            /// The stored value is the reading exactly as returned, with no scaling applied.
            /// </summary>
            static void dUZ_MB7_13()
            {
                string nazev1 = "dUZ_MB7-13_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M2, MUX4.M1, MUX5.M7, MUX6.M7, MUX7.M7);
                DMUXNastav(0, 0, 2, 0, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("dUZ_MB7-13_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Mirror of dUZ_MB7_13 with the MUX2 and MUX3 positions swapped (M2 and M3), and DMUX
            /// 3 instead of 2 on the third channel.
            /// </summary>
            static void dUZ_MB13_14()
            {
                string nazev1 = "dUZ_MB13-14_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M2, MUX3.M3, MUX4.M1, MUX5.M7, MUX6.M7, MUX7.M7);
                DMUXNastav(0, 0, 3, 0, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("dUZ_MB13-14_MAX", namereno.ToString(), 3);
            }


			/// <summary>
			/// Same MUX route as dUZ_MB7_13, but DMUX 3 on the third channel and 1 on the fourth.
			/// </summary>
			static void dUZ_MB24_14()
            {
                string nazev1 = "dUZ_MB24-14_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M2, MUX4.M1, MUX5.M7, MUX6.M7, MUX7.M7);
                DMUXNastav(0, 0, 3, 1, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("dUZ_MB24-14_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Calibrates at 9 V, then reads over MUX5.M3 and MUX7.M2 with DMUX 1 on both. Unlike
            /// IZ_MB24, DMUX4 is 0 here, and the stored value is the reading divided by 0.2.
            /// </summary>
            static void IZKR_MB24()
            {
                string nazev1 = "IZKR_MB24_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M0, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj

                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                wait.ms(300);
                // This calibration reading passes 400 where the other calls pass timeOut (300);
                // the stored reading below goes back to timeOut.
                CtiPrumer(out namereno, takt_ms, 400);
                if ((namereno < 8.95) || (namereno > 9.05)) ZNastav(KalibraceU(9.00, namereno, 0.2), 0);

                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M3, MUX6.M7, MUX7.M2);
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 1);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);

                // Worked example: a reading of 0.05 becomes 0.05 / 0.2 = 0.25; a reading of 0
                // stores 0.
                double result = namereno / 0.2;
                frm.Uloz_do_table(nazev1, result.ToString(), 3);
                frm.Uloz_do_table("IZKR_MB24_MAX", result.ToString(), 3);
            }

            /// <summary>
            /// The tolerance here is ±0.005 V around 7.3 V, tighter than the 9 V tests. The second
            /// point uses the calibrated setpoint plus 0.4, so the calibration offset carries over
            /// to it.
            /// </summary>
            static void U_MB7_73_77()
            {
                // No 9 V check comes first here. The source is set straight to UBe7, and the
                // tolerance is checked on the same route that supplies the stored reading.
                string nazev1 = "U_MB7_7,3_MIN";
                double namereno = 0;
                double UBe7 = 7.3;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M3, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7); //bez záteže
                DMUXNastav(0, 0, 2, 0, 3, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(UBe7, 0);
                // BIN word 32 here, not the 16 used by the 9 V tests.
                BINNastav(32); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                if ((namereno < (UBe7 - 0.005)) || (namereno > (UBe7 + 0.005)))
                {
                    // UBe7 itself is overwritten, so the second setpoint below is built on the
                    // corrected value rather than on 7.3.
                    UBe7 = KalibraceU(UBe7, namereno, 0.2);
                    ZNastav(UBe7, 0);
                }
                // The value stored is a fresh reading taken after the correction; when no
                // correction was needed, the unchanged source is simply read a second time.
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB7_7,3_MAX", namereno.ToString(), 3);

                nazev1 = "U_MB7_7,7_MIN";
                // Worked example: if calibration moved UBe7 to 7.32, this point is set to 7.72,
                // not 7.7.
                ZNastav(UBe7 + 0.4, 0);
                wait.ms(300);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB7_7,7_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Takes two readings on one route: the first with BIN word 16, the second after
            /// switching to 24 (16 plus 8). Neither the multiplexers nor the source setpoint change
            /// between the two.
            /// </summary>
            static void U_MB5()
            {
                string nazev1 = "U_MB5_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //U_MB5_MIN
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB5_MAX", namereno.ToString(), 3);

                // Only the BIN word changes for this pair, so its value depends on the routing and
                // the 9 V source left in place by the first pair.
                nazev1 = "UZ_MB5_MIN";
                BINNastav(24); //UZ_MB5_MIN
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB5_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Same pattern as U_MB5 with DMUX 3 on the fourth channel; the second reading uses BIN
            /// word 20 (16 plus 4).
            /// </summary>
            static void U_MB8()
            {
                string nazev1 = "U_MB8_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //U_MB8_MIN
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB8_MAX", namereno.ToString(), 3);

                nazev1 = "UT_MB8_MIN";
                BINNastav(20); //UT_MB8_MIN
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("UT_MB8_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// The cover test runs first, so an uncovered board throws before the source is set.
            /// The source then gets 0 with 12.0 as the second argument, as in JeTrafo230. The BIN
            /// word depends on trafo230: 512 when it is true, 768 (512 plus 256) when it is false.
            /// </summary>
            static void UTR_MB6_230_120()
            {
                string nazev1 = "UTR_MB6_MIN";
                double namereno = 0;
                BINNastav(0);
                Test_krytu();
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(0d, 12.0);
                if (trafo230)
                    BINNastav(512);
                else
                    BINNastav(768);
                // Unlike the other measurements, the value comes from CekejNaHodnotu rather than a
                // single CtiPrumer average. It is given the parameter name, the 3 also passed to
                // Uloz_do_table, takt_ms, an argument of 5000 and timeOut.
                CekejNaHodnotu(nazev1, out namereno, 3, takt_ms, 5000, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("UTR_MB6_MAX", namereno.ToString(), 3);
            }
        }
    }
}
