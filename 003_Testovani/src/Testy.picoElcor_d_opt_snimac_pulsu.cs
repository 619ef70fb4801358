#region

using System;

#endregion

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class picoElcor_d_opt_snimac_pulsu
        {
            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 15
            /// </summary>
            private static void U_OUTIN_15()
            {
                // Each result is written twice, under the _MIN and the _MAX row with the same
                // value, so the table can check it against both limits. Keep the two row names in
                // step if a name changes.
                string cislo = "U_OUTIN1_15_MIN";
                double U3 = 0;
                double U6 = 0;
                double U = 0;
                const int wmax = 100;

                // The BINNastav mask is set before the multiplexers and the supply. Every later
                // reading in this method depends on this mask until it is changed again.
                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, +4…20mA, max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                // This selects voltage measurement. MCti returns a value in the units chosen here,
                // so it has to come before the first reading.
                Testy.MNastav(Tester.MERVST.U, 0);
                // The second supply value is what separates test 15 from tests 16, 20, 24 and 28.
                // The first value stays 2.8 in every one of them.
                Testy.ZNastav(2.8, 1.5);
                // Every switch of a multiplexer or supply is followed by a wmax (100 ms) wait
                // before a reading. Shortening it risks reading before the circuit has settled.
                Testy.wait.ms(wmax);

                // U6 is read once and serves as the reference for all three outputs. U3 must be
                // read only after the multiplexer is switched, or the difference is zero.
                Testy.MCti(out U6);

                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                // U is the difference of the two readings. For example, U6 = 2.80 and U3 = 0.35
                // store 2.45. The reference is not re-read, so the outputs are compared with one
                // and the same U6.
                U = U6 - U3;
                // The last argument is passed as 3 for all U_OUTIN voltages and as 0 for R11.
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_15_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_15_MIN";
                // Only the first DMUXNastav argument changes from out1 to out2 to out3. The
                // multiplexer set on the R1 path stays in place.
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_15_MAX", U.ToString(), 3);

                //-----------------------------U.3-----------------------------------
                cislo = "U_OUTIN3_15_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_15_MAX", U.ToString(), 3);
            }

            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 16
            /// </summary>
            private static void U_OUTIN_16()
            {
                string cislo = "U_OUTIN1_16_MIN";
                double U3 = 0;
                double U6 = 0;
                double U = 0;
                const int wmax = 100;

                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, +4…20mA, max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.U, 0);
                // This is identical to U_OUTIN_15 except for the supply value of 1.6 and the row
                // names.
                Testy.ZNastav(2.8, 1.6);
                Testy.wait.ms(wmax);

                Testy.MCti(out U6);

                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_16_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_16_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_16_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_16_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, +4…20mA, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_16_MAX", U.ToString(), 3);
            }

            ///  <summary>
            ///    KOMB_PREV_STATUS TEST R11
            ///  </summary>
            private static void R11()
            {
                string cislo = "R11_MIN";
                double U_INV = 0;
                double U_NOR = 0;
                const int wmax = 100;

                Testy.BINNastav(0x00);
                // On boards from version 6 (verDPS is read in Parametry) the measurement goes
                // through MUX0.MUX3 and MUX2.MUX2. Older boards use other multiplexer positions
                // and an extra BINNastav.
                if (verDPS >= 6)
                {
                    Testy.MUXNastav(Tester.MUX0.MUX3, Tester.MUX1.MUX7, Tester.MUX2.MUX2, Tester.MUX3.MUX7, Tester.MUX4.MUX7,
                                    Tester.MUX5.MUX7, Tester.MUX6.MUX4, Tester.MUX7.MUX7);
                            // normal., out1, terminace, max na mereni, jen meri
                }
                else
                {
                    // This mask replaces the 0x00 set just above, so on older boards the 0x00 is
                    // only transient.
                    Testy.BINNastav(0x81);
                    Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX3, Tester.MUX3.MUX7, Tester.MUX4.MUX7,
                                    Tester.MUX5.MUX7, Tester.MUX6.MUX4, Tester.MUX7.MUX7);
                            // normal., out2, terminace, max na mereni, jen meri
                }
                // DMUXNastav value 6 selects the pulse source, per the inline note, rather than
                // one of the outputs 0 to 2.
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0); // oba, jen merici, pulsy (54,125Hz), ber?, nic
                Testy.MNastav(Tester.MERVST.U, 0);
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wmax);

                Testy.MCti(out U_NOR);

                // The same path is read again after the meter is switched to current mode. No wait
                // separates the two readings.
                Testy.MNastav(Tester.MERVST.I, 0);

                Testy.MCti(out U_INV);

                // R11 is a ratio of the two readings. The absolute value keeps it positive
                // whatever the sign of the current. A current reading of 0 gives infinity or NaN
                // rather than an exception.
                double R11 = U_NOR/Math.Abs(U_INV);

                // The last argument is 0 here, where the voltage results pass 3.
                frm.Uloz_do_table(cislo, R11.ToString(), 0);
                frm.Uloz_do_table("R11_MAX", R11.ToString(), 0);
            }


            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 22 ON/OFF
            /// </summary>
            private static void U_OUTIN_22()
            {
                string cislo = "U_OUTIN1_22_ON_MIN";
                double U3 = 0;
                double U6 = 0;
                double U = 0;
                const int wmax = 100;


                // The ON half runs with this mask. BINNastav(0x00) later switches to the OFF state
                // without re-reading U6.
                Testy.BINNastav(0x010E);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, out-check, max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.U, 0);
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wmax);

                Testy.MCti(out U6);

                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_22_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_22_ON_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_22_ON_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_22_ON_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_22_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN1_22_OFF_MIN";

                // OFF readings reuse U6 taken in the ON state, so OFF values are the difference
                // against the ON-state reference.
                Testy.BINNastav(0x00);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); // sep., out1, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_22_OFF_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_22_OFF_MIN";

                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_22_OFF_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_22_OFF_MIN";

                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-check, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_22_OFF_MAX", U.ToString(), 3);
            }

            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 20 ON/OFF
            /// </summary>
            private static void U_OUTIN_20()
            {
                string cislo = "U_OUTIN1_20_ON_MIN";
                double U3 = 0;
                // Here U6 is taken with mask 0x00, before the out-invert mask is applied.
                double U6 = 0; // Pico v klidu
                double U = 0;
                const int wmax = 100;


                Testy.BINNastav(0x00);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, out-invert., max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.U, 0);
                Testy.ZNastav(2.8, 2);
                Testy.wait.ms(wmax);

                Testy.MCti(out U6);
                // The mask is changed only after U6 has been read. Moving this line earlier would
                // change the reference.
                Testy.BINNastav(0x0F); // out-invert.


                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_20_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_20_ON_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_20_ON_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_20_ON_MIN";
                // Out3 is measured with mask 0x09 rather than the 0x0F used for out1 and out2.
                Testy.BINNastav(0x09); // out-invert.
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_20_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN1_20_OFF_MIN";

                // All outputs return to mask 0x00 for the OFF half. The multiplexer and U6 are
                // kept from the ON half.
                Testy.BINNastav(0x00);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); // sep., out1, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_20_OFF_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_20_OFF_MIN";

                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_20_OFF_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_20_OFF_MIN";

                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_20_OFF_MAX", U.ToString(), 3);
            }

            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 28 ON/OFF
            /// </summary>
            private static void U_OUTIN_28()
            {
                string cislo = "U_OUTIN1_28_ON_MIN";
                double U3 = 0;
                double U6 = 0;
                double U = 0;
                const int wmax = 100;


                // This is the same sequence as U_OUTIN_22 with mask 0x0F instead of 0x010E.
                Testy.BINNastav(0x0F);
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, out-invert., max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.U, 0);
                Testy.ZNastav(2.8, 2.8);
                Testy.wait.ms(wmax);

                Testy.MCti(out U6);

                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_28_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_28_ON_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_28_ON_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_28_ON_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_28_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN1_28_OFF_MIN";

                Testy.BINNastav(0x00);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); // sep., out1, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_28_OFF_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_28_OFF_MIN";

                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_28_OFF_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_28_OFF_MIN";

                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-invert., max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_28_OFF_MAX", U.ToString(), 3);
            }

            /// <summary>
            ///     Test KOMB_PREV_STATUS  U_OUTIN 24 ON/OFF
            /// </summary>
            private static void U_OUTIN_24()
            {
                string cislo = "U_OUTIN1_24_ON_MIN";
                double U3 = 0;
                double U6 = 0;
                double U = 0;
                const int wmax = 100;

                // Each output in the ON half gets its own mask: 0x03 for out1, 0x05 for out2 and
                // 0x09 for out3. The mask must be set before DMUXNastav selects the output.
                Testy.BINNastav(0x03); // dolů
                Testy.MUXNastav(Tester.MUX0.MUX7, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX2, Tester.MUX7.MUX7);
                // sep., out1, Out–down, max na mereni, jen meri
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.U, 0);
                Testy.ZNastav(2.8, 2.4);
                Testy.wait.ms(wmax);

                Testy.MCti(out U6);

                Testy.MUXNastav(Tester.MUX0.MUX2, Tester.MUX1.MUX7, Tester.MUX2.MUX7, Tester.MUX3.MUX7, Tester.MUX4.MUX3,
                                Tester.MUX5.MUX7, Tester.MUX6.MUX7, Tester.MUX7.MUX7);
                        // R1, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);
                Testy.MCti(out U3);

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_24_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_24_ON_MIN";
                Testy.BINNastav(0x05);
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_24_ON_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_24_ON_MIN";
                Testy.BINNastav(0x09);
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3); //vs

                U = U6 - U3;
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_24_ON_MAX", U.ToString(), 3);


                cislo = "U_OUTIN1_24_OFF_MIN";
                // One 0x00 mask covers all three OFF readings.
                Testy.BINNastav(0x00); // nahoru
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0); // sep., out1, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN1_24_OFF_MAX", U.ToString(), 3);


                cislo = "U_OUTIN2_24_OFF_MIN";
                Testy.DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0); // sep., out2, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN2_24_OFF_MAX", U.ToString(), 3);

                cislo = "U_OUTIN3_24_OFF_MIN";
                Testy.DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0); // sep., out3, out-down, max na mereni, jen meri
                Testy.wait.ms(wmax);

                Testy.MCti(out U3);

                U = U6 - U3; //vs
                frm.Uloz_do_table(cislo, U.ToString(), 3);
                frm.Uloz_do_table("U_OUTIN3_24_OFF_MAX", U.ToString(), 3);
            }
        }
    }
}
