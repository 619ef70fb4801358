/*
 * These routines drive measurements through the Testy helpers, and each one runs the same fixed
 * sequence. It clears the outputs with BINNastav(0), routes signals with MUXNastav and DMUXNastav,
 * puts MNastav in its DC_V mode and calls ZNastav(9, 0). It then applies a BINNastav pattern,
 * waits, takes an averaged reading with CtiPrumer using the shared takt_ms and timeOut values, and
 * stores the result through frm.Uloz_do_table. Several routines first read back the level set by
 * ZNastav and pass it to KalibraceU when it falls outside 8.95–9.05; some scale their reading by a
 * constant or store the difference of two readings. Every routine writes the same value under both
 * its _MIN and _MAX keys, with 3 as the last argument.
 */
using System.Windows.Forms;
using System.IO.Ports;


namespace Testovani
{
    static partial class Testy
    {

        public static partial class JBZ04
        {

            /// <summary>
            /// Reads one DC_V value with MUX0 on MUX3 and MUX6 on MUX2, and with DMUX slots 0 and 6
            /// at 1 and 2. Every other MUX position is left at MUX7, the same as in the other
            /// routines.
            /// </summary>
            static void U_MB11()
            {
                string nazev = "U_MB11_MIN";
                double OUT = 0;

                // Because BINNastav(0) comes first, the MUX and DMUX changes below are made while
                // no pattern is applied; every routine in this file starts this way.
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);


                // Pattern 16 is applied only after routing, meter mode and ZNastav are set. The
                // 1000 ms wait then separates switching from the read, and CtiPrumer averages over
                // the shared takt_ms period within the timeOut limit.
                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                // CtiPrumer delivers its averaged value through the out parameter, so the 0 given
                // to OUT above is always overwritten here.
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // OUT.ToString() formats with the current culture, so the decimal separator
                // written to the table follows the machine's regional settings. The identical
                // string goes under both the MIN and MAX keys.
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB11_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Reads with MUX5 on MUX3, MUX7 on MUX2 and every DMUX slot at 0, under pattern 18.
            /// The averaged reading is divided by 10 before it is stored.
            /// </summary>
            static void IZKR_MB22()
            {
                string nazev = "IZKR_MB22_MIN";
                double OUT = 0;
                
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                // 18 is 16 plus bit value 2, so this pattern keeps the bit that pattern 16 sets in
                // other routines and adds one more.
                Testy.BINNastav(18);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // Worked example: an averaged reading of 0.47 is stored as 0.047, and both keys
                // receive the scaled value.
                OUT = OUT / 10;

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZKR_MB22_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Routing, DMUX settings and scaling are the same as in IZKR_MB22; only the BINNastav
            /// pattern and the table keys differ.
            /// </summary>
            static void IZKR15_16_MB22()
            {
                string nazev = "IZKR15-16_MB22_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                // 82 = 64 + 16 + 2, which is pattern 18 with bit value 64 added.
                Testy.BINNastav(82);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // The same divide-by-10 as in IZKR_MB22 keeps the IZKR..._MB22 results on one
                // scale; for example, a reading of 1.2 is stored as 0.12.
                OUT = OUT / 10;
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZKR15-16_MB22_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// This is a third variant of the IZKR_MB22 reading, identical to it except for pattern
            /// 146 and its keys.
            /// </summary>
            static void IZKR16_20_MB22()
            {
                string nazev = "IZKR16-20_MB22_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                // 146 = 128 + 16 + 2, so it differs from pattern 82 only by using bit value 128
                // instead of 64.
                Testy.BINNastav(146);  
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                OUT = OUT / 10;
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZKR16-20_MB22_MAX", OUT.ToString(), 3);

            }
            
            /// <summary>
            /// Takes two readings in one call. First comes IZ_MB22, using the IZKR_MB22 routing
            /// plus DMUX slot 7 at 2 under pattern 17, scaled by 1/142; then comes UZ_MB11 after
            /// re-routing only. The second phase does not call BINNastav, MNastav or ZNastav again,
            /// so it inherits pattern 17 and the DC_V mode from the first.
            /// </summary>
            static void IZ_MB22_UZ_MB11()
            {
                string nazev = "IZ_MB22_MIN";
                double OUT = 0;
                
                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                // 17 = 16 + 1, so this is pattern 16 with bit value 1 added.
                Testy.BINNastav(17);  
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // Worked example: an averaged 2.84 becomes 2.84 / 142 = 0.02.
                OUT = OUT / 142;

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZ_MB22_MAX", OUT.ToString(), 3);

                // UZ_MB11

                nazev = "UZ_MB11_MIN";

                // Switches to the U_MB11 routing (MUX0 on MUX3, MUX6 on MUX2), but with DMUX slot
                // 6 at 3 instead of 2. The nazev variable is reused for this second result, so the
                // first result has to be stored before this point.
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 3, 0);
                // The wait is 300 ms rather than the 1000 ms used after a pattern is applied,
                // since only the routing has changed since the previous read.
                Testy.wait.ms(300);
                // OUT is reused here: the scaled IZ_MB22 value has already been written, and this
                // second reading is stored unscaled.
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_MB11_MAX", OUT.ToString(), 3);

            }
            
            /// <summary>
            /// Reads with MUX0 on MUX3, MUX1 on MUX2 and DMUX slot 0 at 1, under pattern 17; the
            /// value is stored unscaled.
            /// </summary>
            static void dU_MB11_15()
            {
                string nazev = "dU_MB11-15_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX2, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(17);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("dU_MB11-15_MAX", OUT.ToString(), 3);

            }
            
            /// <summary>
            /// Mirrors dU_MB11_15: MUX0 and MUX1 swap their MUX2/MUX3 selections, and DMUX slot 0
            /// goes to 2.
            /// </summary>
            static void dU_MB15_16()
            {
                string nazev = "dU_MB15-16_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX3, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(17);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("dU_MB15-16_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the MUX selections of dU_MB11_15, but with DMUX slots 0 and 1 at 2 and 1, under
            /// the same pattern 17.
            /// </summary>
            static void dU_MB16_20()
            {
                string nazev = "dU_MB16-20_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX2, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.DMUXNastav(2, 1, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(17);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("dU_MB16-20_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Reads with MUX2 on MUX3, MUX6 on MUX2 and every DMUX slot at 0, under pattern 16.
            /// U_MB25, U_MB7 and U_MB14 share this MUX set and differ only in DMUX slot 2, which
            /// they set to 1, 2 and 3.
            /// </summary>
            static void U_MB2()
            {

                string nazev = "U_MB2_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB2_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Reads back the level set by ZNastav, corrects it through KalibraceU when needed, and
            /// then takes the UZ_MB2 reading. The check read uses MUX0 on MUX3, MUX6 on MUX2 and
            /// DMUX slot 4 at 1; the final read moves the MUX3 selection to MUX2, while MUX4 stays
            /// on MUX1.
            /// </summary>
            static void UZ_MB2()
            {

                string nazev = "UZ_MB2_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                // MUX4 starts on MUX0 and moves to MUX1 only after pattern 16 is applied, so the
                // pattern is already set when that selection changes.
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                // Compared with the MUXNastav call above, only MUX4 changes, from MUX0 to MUX1.
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                // The band 8.95–9.05 is inclusive, ±0.05 around the 9 given to ZNastav. For
                // example, 9.03 takes the empty branch and leaves ZNastav at 9, while 8.80 goes to
                // KalibraceU.
                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    // KalibraceU receives the target 9, the measured value and 0.2. Its return
                    // value replaces 9 as the first ZNastav argument, while the second argument
                    // stays 0. The correction is applied once, and the code then goes on to the
                    // final reading.
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                // Keeps MUX4 on MUX1 and DMUX slot 4 at 1 from the check step, while the MUX3
                // selection moves from MUX0 to MUX2.
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_MB2_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Same as U_MB2, except that DMUX slot 2 is 1.
            /// </summary>
            static void U_MB25()
            {

                string nazev = "U_MB25_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB25_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Repeats the check-and-correct sequence of UZ_MB2 unchanged; only the final DMUX call
            /// adds slot 2 at 1 alongside slot 4.
            /// </summary>
            static void UZ_MB25()
            {

                string nazev = "UZ_MB25_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 1, 0, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_MB25_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Reads with MUX3 on MUX3, MUX6 on MUX2 and DMUX slot 3 at 5, under pattern 16.
            /// </summary>
            static void U_MB26()
            {

                string nazev = "U_MB26_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX3, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB26_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the same check-and-correct steps as UZ_MB2. The final read uses MUX3 on MUX3
            /// with DMUX slots 3 and 4 at 5 and 1, which is the U_MB26 routing plus the MUX4
            /// selection.
            /// </summary>
            static void UZ_MB26()
            {

                string nazev = "UZ_MB26_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX3, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 5, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_MB26_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the U_MB2 routing with DMUX slot 2 at 2.
            /// </summary>
            static void U_MB7()
            {

                string nazev = "U_MB7_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB7_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Follows the UZ_MB2 sequence, with DMUX slot 2 at 2 in the final read, the same slot
            /// value that U_MB7 uses.
            /// </summary>
            static void UZ_MB7()
            {

                string nazev = "UZ_MB7_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 2, 0, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("UZ_MB7_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the MUX selections of U_MB26 but leaves every DMUX slot at 0.
            /// </summary>
            static void U_MB13()
            {

                string nazev = "U_MB13_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX3, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);    
                Testy.frm.Uloz_do_table("U_MB13_MAX", OUT.ToString(), 3);
            }

            /// <summary>
            /// Uses the U_MB2 routing with DMUX slot 2 at 3.
            /// </summary>
            static void U_MB14()          
            {

                string nazev = "U_MB14_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB14_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the U_MB13 routing with DMUX slots 3 and 6 at 1.
            /// </summary>
            static void U_MB24()          
            {

                string nazev = "U_MB24_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX3, Tester.MUX4.MUX7, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 1, 0, 0, 1, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("U_MB24_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// After the same level check as UZ_MB2, reads through MUX5 on MUX3 and MUX7 on MUX2,
            /// the selections IZKR_MB22 uses. MUX4 stays on MUX1 and DMUX slots 4, 5 and 7 are at
            /// 1, 2 and 3, and the reading is then divided by 8.11.
            /// </summary>
            static void IZ_MB24()
            {

                string nazev = "IZ_MB24_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }


                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 2, 0, 3);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // Worked example: 4.055 becomes 0.5; the divisor is applied once, and both keys
                // get the scaled value.
                OUT = OUT / 8.11;

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZ_MB24_MAX", OUT.ToString(), 3);

            }              

            /// <summary>
            /// Stores the difference of two readings taken after the level check: UZ_MB26 with MUX4
            /// on MUX1, then UZ_MB7 with MUX4 moved back to MUX0 and nothing else changed.
            /// </summary>
            static void dUZ_MB26_7()          
            {

                string nazev = "dUZ_MB26-7_MIN";
                double UZ_MB26 = 0;
                double UZ_MB7 = 0;
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                // With MUX2 on MUX2, MUX3 on MUX3 and DMUX slots 2, 3 and 4 at 2, 5 and 1, this
                // combines the DMUX values that U_MB7 and U_MB26 use separately.
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX2, Tester.MUX3.MUX3, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 2, 5, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out UZ_MB26, takt_ms, timeOut);
                
                // Only MUX4 changes, from MUX1 to MUX0, and DMUX is left as set above, so the two
                // readings differ in that one selection.
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX2, Tester.MUX3.MUX3, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out UZ_MB7, takt_ms, timeOut);

                // Example: readings of 5.20 and 4.90 give 0.30. The result is negative whenever
                // the second reading is larger, and it is stored as it is.
                OUT = UZ_MB26 - UZ_MB7;

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("dUZ_MB26-7_MAX", OUT.ToString(), 3);

            }


            /// <summary>
            /// Performs the level check as in UZ_MB2, then takes one reading with MUX2 on MUX3,
            /// MUX3 on MUX2 and DMUX slots 2, 3 and 4 at 2, 1 and 1; the value is stored unscaled.
            /// </summary>
            static void dUZ_MB7_24()
            {

                string nazev = "dUZ_MB7-24_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX2, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 2, 1, 1, 0, 0, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("dUZ_MB7-24_MAX", OUT.ToString(), 3);

            }

            /// <summary>
            /// Uses the check-and-correct step of UZ_MB2, except that every DMUX slot starts at 0.
            /// The final read uses the IZ_MB24 MUX set with only DMUX slots 5 and 7 at 1 (slot 4 is
            /// 0 here), and the result is divided by 0.2.
            /// </summary>
            static void IZKR_MB24()
            {

                string nazev = "IZKR_MB24_MIN";
                double OUT = 0;

                Testy.BINNastav(0);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX0, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.DC_V, 0);
                Testy.ZNastav(9, 0);

                Testy.BINNastav(16);
                Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                Testy.wait.ms(300);
                // The third argument here is 400, where every other CtiPrumer call in these
                // routines passes the shared timeOut.
                Testy.CtiPrumer(out OUT, takt_ms, 400);

                if (OUT >= 8.95 && OUT <= 9.05)
                { }
                else
                {
                    Testy.ZNastav(Testy.KalibraceU(9, OUT, 0.2), 0);
                }

                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX1, Tester.MUX5.MUX3, Tester.MUX6.MUX7, Tester.MUX7.MUX2);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 1);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out OUT, takt_ms, timeOut);
                // Dividing by 0.2 is the same as multiplying by 5, so a reading of 0.13 is stored
                // as 0.65.
                OUT = OUT / 0.2;

                Testy.frm.Uloz_do_table(nazev, OUT.ToString(), 3);
                Testy.frm.Uloz_do_table("IZKR_MB24_MAX", OUT.ToString(), 3);

            }

        }

    }
}
