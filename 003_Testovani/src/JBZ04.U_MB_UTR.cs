/*
 * Measures board outputs on the tester for the JBZ04 parameters. Each routine clears the binary
 * outputs, routes the multiplexers and demultiplexer, selects a measuring range, sets the source,
 * switches bits on, waits and reads an averaged value. The static takt_ms and timeOut values are
 * handed to the averaged reads, and trafo230 picks which output bits drive the transformer test.
 * Each reading is written to the result table under both its _MIN and _MAX row names, so one
 * measurement fills both limit rows. Two routines correct the source setpoint from a first reading
 * before taking the stored ones.
 */
using System.IO.Ports;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class JBZ04
        {
            /// <summary>
            /// Read only by UTR_MB6_230_120. True sets bit 9 alone (value 512); false sets bits 8
            /// and 9 (value 768).
            /// </summary>
            static bool trafo230 = true;//230V nebo 120V transformátor


            /// <summary>
            /// takt_ms and timeOut are shared by all routines as the last two arguments of
            /// CtiPrumer and CekejNaHodnotu. The one exception is the calibration read in
            /// I_MB8_U_MB8, which passes 400 instead of timeOut.
            /// </summary>
            static long takt_ms = 100;
            static long timeOut = 300;
            /// <summary>
            /// Sets the source to 3.7 and reads it back. If the reading falls outside 3.695 to
            /// 3.705, the setpoint is replaced with KalibraceU's result before the OFF reading is
            /// stored. The ON reading is then taken with that setpoint raised by 0.16.
            /// </summary>
            static void U_MB7_12()
            {
                const string nazev = "U_MB7_12_OFF_MIN";
                double U = 0;
                double Uz = 3.7;

                // Clearing all bits first means no bit from an earlier routine stays set while the
                // multiplexers are rerouted.
                Testy.BINNastav(0);//stav in/out z rozhraní
                Testy.MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.SER_SB, MUX3.FREE, MUX4.SER_SA, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);

                Testy.DMUXNastav(0, 0, 2, 0, 3, 0, 0, 0);
                Testy.MNastav(MERVST.U_1k, 0);

                Testy.ZNastav(Uz, 0);
                // Value 32 is bit 5. It is set only after the source has its setpoint, and the
                // 1000 ms wait follows before the first average.
                Testy.BINNastav(32);

                wait.ms(1000);

                Testy.CtiPrumer(out U, takt_ms, timeOut);
                // Kalibrace U_1k bylo by potřeba hodnoty nastavovat na DAC1
                if ((U >= (3.695)) && (U <= (3.705)))
                {
                    // OK
                }
                else
                {
                    // Uz keeps the corrected value so the ON step below builds on it; a reading
                    // already inside the window leaves Uz at 3.7.
                    Uz = KalibraceU(Uz, U, 0.2);
                    Testy.ZNastav(Uz, 0);
                }

                wait.ms(300);

                Testy.CtiPrumer(out U, takt_ms, timeOut);
                // The same single reading fills both OFF limit rows.
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("U_MB7_12_OFF_MAX", U.ToString(), 3);

                // 1000 * 0.16 * 0.001 equals 0.16, so with an uncorrected setpoint the source goes
                // from 3.7 to 3.86 for the ON reading.
                Testy.ZNastav(Uz + (1000) * 0.16 * 0.001, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table("U_MB7_12_ON_MIN", U.ToString(), 3);
                frm.Uloz_do_table("U_MB7_12_ON_MAX", U.ToString(), 3);
            }

            /// <summary>
            /// Same sequence, window and 0.16 step as U_MB7_12, writing the U_MB7_10 rows instead.
            /// </summary>
            static void U_MB7_10()
            {
                const string nazev = "U_MB7_10_OFF_MIN";
                double U = 0;
                double Uz = 3.7;

                Testy.BINNastav(0);//stav in/out z rozhraní
                Testy.MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.SER_SB, MUX3.FREE, MUX4.SER_SA, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);

                Testy.DMUXNastav(0, 0, 2, 0, 3, 0, 0, 0);
                Testy.MNastav(MERVST.U_1k, 0);

                Testy.ZNastav(Uz, 0);
                Testy.BINNastav(32);

                wait.ms(1000);

                Testy.CtiPrumer(out U, takt_ms, timeOut);
                // Kalibrace U_1k bylo by potřeba hodnoty nastavovat na DAC1
                if ((U >= (3.695)) && (U <= (3.705)))
                {
                    // OK
                }
                else
                {
                    Uz = KalibraceU(Uz, U, 0.2);
                    Testy.ZNastav(Uz, 0);
                }

                wait.ms(300);

                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("U_MB7_10_OFF_MAX", U.ToString(), 3);

                Testy.ZNastav(Uz + (1000) * 0.16 * 0.001, 0);
                Testy.wait.ms(300);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table("U_MB7_10_ON_MIN", U.ToString(), 3);
                frm.Uloz_do_table("U_MB7_10_ON_MAX", U.ToString(), 3);
            }

            /// <summary>
            /// Takes two readings at a fixed source of 9 without any calibration. The first uses
            /// bit 4 (value 16), the second bits 3 and 4 (value 24). They are stored as the U_MB5
            /// and UZ_MB5 limit pairs.
            /// </summary>
            static void U_MB5()
            {
                string nazev = "U_MB5_MIN";
                double U = 0;

                Testy.BINNastav(0);//stav in/out z rozhraní
                Testy.MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);

                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                Testy.MNastav(MERVST.U_1k, 0);

                Testy.ZNastav(9, 0);

                Testy.BINNastav(1 << 4);//index 4 : bA
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("U_MB5_MAX", U.ToString(), 3);

                // Only the row name and the bits change; routing and range stay as set above for
                // the second reading.
                nazev = "UZ_MB5_MIN";
                Testy.BINNastav(1 << 3 | 1 << 4);//index 3 : bE + bword4 = reset
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("UZ_MB5_MAX", U.ToString(), 3);
            }

            /// <summary>
            /// First measures I_MB8 on the Ip_2 range. It then switches to the U_1k range, checks
            /// the source against 8.95 to 9.05 and corrects it through KalibraceU if needed.
            /// Finally it reroutes to read U_MB8.
            /// </summary>
            static void I_MB8_U_MB8()
            {
                string nazev = "I_MB8_MIN";
                double U = 0;

                Testy.BINNastav(0);//stav in/out z rozhraní
                Testy.MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SA, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);

                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                Testy.MNastav(MERVST.Ip_2, 0);

                Testy.ZNastav(9, 0);

                Testy.BINNastav(1 << 4);//index 4 : bA
                Testy.wait.ms(1000);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("I_MB8_MAX", U.ToString(), 3);

                nazev = "U_MB8_MIN";
                Testy.MUXNastav(MUX0.SER_SA, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.VSS, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                Testy.DMUXNastav(0, 0, 0, 0, 4, 0, 0, 0);
                Testy.MNastav(MERVST.U_1k, 0);

                Testy.MUXNastav(MUX0.SER_SA, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.SER_SB, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);

                wait.ms(300);
                Testy.CtiPrumer(out U, takt_ms, 400);
                if (U >= 8.95 & U <= 9.05) { /* OK */ }
                else
                {
                    // The corrected setpoint goes straight to ZNastav and is not kept in a
                    // variable; nothing later in this routine sets the source again.
                    Testy.ZNastav(KalibraceU(9, U, 0.2), 0);
                }

                // Rerouting happens after the correction, so the stored U_MB8 reading is taken
                // with the corrected source after a 1000 ms wait.
                Testy.MUXNastav(MUX0.VSS, MUX1.FREE, MUX2.FREE, MUX3.SER_SB, MUX4.SER_SA, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                Testy.DMUXNastav(0, 0, 0, 3, 4, 0, 0, 0);

                Testy.wait.ms(1000);
                Testy.CtiPrumer(out U, takt_ms, timeOut);
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("U_MB8_MAX", U.ToString(), 3);
            }

            /// <summary>
            /// Runs Test_krytu first, then sets the source to (0, 12) and turns on the transformer
            /// bits chosen by trafo230. CekejNaHodnotu then supplies the UTR_MB6 reading, which is
            /// stored under both limit rows.
            /// </summary>
            static void UTR_MB6_230_120()
            {
                const string nazev = "UTR_MB6_MIN";
                double U = 0;


                Testy.BINNastav(0);//stav in/out z rozhraní
                Test_krytu();

                Testy.MUXNastav(MUX0.SER_SA, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.ANA_UDC, MUX7.FREE);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.U_1k, 0);
                // Unlike the other routines, the first source value is 0 and the second is 12.
                Testy.ZNastav(0, 12);

                if (trafo230)
                    BINNastav(1 << 9);//index 6 : bG
                else
                    BINNastav(1 << 8 | 1 << 9);//index 6 : bG bI
                Testy.CekejNaHodnotu(nazev, out U, 3, takt_ms, 5000, timeOut);// 3s zastavu a kouknu jesetli sedí max
                frm.Uloz_do_table(nazev, U.ToString(), 3);
                frm.Uloz_do_table("UTR_MB6_MAX", U.ToString(), 3);
            }
        }
    }
}
