/*
 * Two routines take readings from the unit under test and write each one into the results grid
 * through frm.Uloz_do_table. Each routine sets up the tester first with ZNastav, MUXNastav,
 * DMUXNastav, MNastav and BINNastav. It then waits and reads with MCti. Every reading is stored
 * twice, under a _MIN name and the matching _MAX name, with the same value. Both routines finish
 * with OdpojSignal.
 */
namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class PSE_DZ
        {
            /// <summary>
            /// Takes five readings in a row. ZNastav, MNastav and BINNastav are set once here and
            /// stay in force for all five, so only the MUX and DMUX routing changes between
            /// readings.
            /// </summary>
            private static void U_TP12_L_MIN()
            {
                string meritko = "U_TP12_L_MIN";
                double value = 0;

                ZNastav(0, 9.26);
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.DISCONNECT, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);
                BINNastav(68);
                // Each routing change is followed by a 100 ms pause, which puts that delay between
                // the switch and the MCti read.
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP12_L_MAX", value.ToString(), 3);

                meritko = "U_TP12_13_L_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.VE_4_3, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.DISCONNECT, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP12_13_L_MAX", value.ToString(), 3);

                meritko = "U_TP14_15_L_MIN";
                // The MUX selection is the same as in the previous block. Only the third and
                // fourth DMUX arguments change, from 1,1 to 2,2.
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.VE, Tester.MUX3.VE_4_3, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.DISCONNECT, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 2, 2, 0, 0, 0, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP14_15_L_MAX", value.ToString(), 3);

                meritko = "U_TP15_L_MIN";
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.DISCONNECT, Tester.MUX3.VE, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 0, 2, 0, 0, 2, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP15_L_MAX", value.ToString(), 3);

                meritko = "U_TP17_L_MIN";
                // MUXNastav is not called again, so the MUX selection from the TP15 block stays.
                // Only the fourth DMUX argument moves, from 2 to 3.
                DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP17_L_MAX", value.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Takes one reading after BINNastav steps from 80 to 82, with a 200 ms pause at each
            /// step. The value goes to both U_TP17_19_MIN and U_TP17_19_MAX.
            /// </summary>
            private static void U_TP17_19_MIN()
            {
                string meritko = "U_TP17_19_MIN";
                double value = 0;

                ZNastav(7.5, 8.5);
                MUXNastav(Tester.MUX0.DISCONNECT, Tester.MUX1.DISCONNECT, Tester.MUX2.DISCONNECT, Tester.MUX3.VE, Tester.MUX4.DISCONNECT, Tester.MUX5.DISCONNECT, Tester.MUX6.V_1_4, Tester.MUX7.DISCONNECT);
                DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                MNastav(Tester.MERVST.SNIMACE_NAPETI, 0);

                BINNastav(80);
                wait.ms(200);
                BINNastav(82);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(meritko, value.ToString(), 3);
                frm.Uloz_do_table("U_TP17_19_MAX", value.ToString(), 3);

                // BINNastav goes back to 80 before OdpojSignal, which retraces the step taken to
                // reach 82.
                BINNastav(80);
                wait.ms(200);
                OdpojSignal();
            }
        }
    }
}
