/*
 * Runs individual LP03 measurements on the tester and stores each result in the grid table through
 * frm.Uloz_do_table under the parameter name. Every method first sets the supply with ZNastav and
 * the multiplexers with MUXNastav and DMUXNastav. The analog tests then pick a meter channel with
 * MNastav and wait for a reading through CekejNaHodnotu or CekejNaInterval. The 1-Wire tests
 * instead exchange commands with the device through RW_1Wire and decode the raw reply.
 */
using Myarray;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        /// <summary>
        /// Testy pro omezovace LP03
        /// </summary>
        public static partial class d_omezovace_LP03
        {
            /// <summary>
            /// Waits for a single settled IMER2 reading, with MUX4 on KLIKL and MUX2 and MUX3 on
            /// _RESET, and stores it with 3 as the last argument, as the other numeric results here
            /// do.
            /// </summary>
            private static void IKL()
            {
                string param = "IKL";
                double nameno = 0;

                ZNastav(3.6, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.IMER2, 0);

                CekejNaHodnotu(param, out nameno, 3, 200, 2000, 1000);
                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            /// <summary>
            /// Takes one interval reading on KANAL1 and writes it to both UB_MIN and UB_MAX, so the
            /// two rows always hold the same number.
            /// </summary>
            private static void UB()
            {
                string param = "UB_MIN";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL1, 0);

                CekejNaInterval(param, out nameno, 3, 200, 2000, 400);

                frm.Uloz_do_table(param, nameno.ToString(), 3);

                param = "UB_MAX";
                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            /// <summary>
            /// Differs from UB only in MUX7, which is NO instead of OFF; the single reading again
            /// fills both the UBz_MIN and UBz_MAX rows.
            /// </summary>
            private static void UBz()
            {
                string param = "UBz_MIN";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.NO);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL1, 0);

                CekejNaInterval(param, out nameno, 3, 200, 2000, 400);

                frm.Uloz_do_table(param, nameno.ToString(), 3);

                param = "UBz_MAX";
                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            /// <summary>
            /// Uses the UBz multiplexer setup but reads KANAL2, and waits for one value with the
            /// same arguments as IKL.
            /// </summary>
            private static void Iz()
            {
                string param = "Iz";
                double nameno = 0;

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2.OFF, MUX3.OFF, MUX4.PB, MUX5.IBATREG, MUX6._TYP_DS2756, MUX7.NO);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.KANAL2, 0);

                CekejNaHodnotu(param, out nameno, 3, 200, 2000, 1000);
                frm.Uloz_do_table(param, nameno.ToString(), 3);
            }

            private static void T_1Wire()
            {
                string param = "Tt";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Tt comes from the tester's own TeplCti reading, and Tb comes from the 1-Wire
                // device under the same supply and multiplexer setup.
                double nameno = tester.TeplCti();

                frm.Uloz_do_table(param, nameno.ToString());

                param = "Tb";

                RW_1Wire(0xD2);
                RW_1Wire(0xD2);
                StatusDS2436(EEPROM.STATUS_DS2436.TB);
                // BuffToUInt16 combines the reply bytes from offset 0 into the raw value that
                // Temp_decodeDS2436 converts; Tb is then stored with "Tt" as an extra argument.
                ushort nameno2 = MyArray.BuffToUInt16(RW_1Wire(0xB2, 96, 97), 0);

                double nameno3 = Temp_decodeDS2436(nameno2);

                frm.Uloz_do_table(param, "Tt", nameno3.ToString(), 1);
            }

            private static void C_1Wire()
            {
                string param = "C1";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                RW_1Wire(0xB8);
                // The loop bound is parsed from Hodnota("C1") on every test of the condition. A
                // non-numeric value throws FormatException before any 0xB5 is sent, and a count of
                // 0 sends none.
                for (int i = 0; i < int.Parse(Hodnota(param)); i++)
                    RW_1Wire(0xB5);
                ushort nameno = MyArray.BuffToUInt16(RW_1Wire(0xB2, 130, 131), 0);
                frm.Uloz_do_table(param, nameno.ToString());

                param = "C0";
                // C0 is read from the same two positions as C1, after another 0xB8 but without the
                // repeated 0xB5 commands.
                RW_1Wire(0xB8);
                ushort nameno2 = MyArray.BuffToUInt16(RW_1Wire(0xB2, 130, 131), 0);
                frm.Uloz_do_table(param, nameno2.ToString());
            }

            private static void UB1_1Wire()
            {
                string param = "UB1";

                ZNastav(3.65, 0);
                MUXNastav(MUX0.OFF, MUX1.OFF, MUX2._RESET, MUX3._RESET, MUX4.KLIKL, MUX5.OFF, MUX6._TYP_DS2756, MUX7.OFF);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                RW_1Wire(0xB4);
                StatusDS2436(EEPROM.STATUS_DS2436.ADB);
                // Reads positions 119 and 120 after StatusDS2436 with ADB, converts the raw value
                // with Volts_decodeDS2436 and stores it with 3 as the last argument.
                ushort nameno = MyArray.BuffToUInt16(RW_1Wire(0xB2, 119, 120), 0);

                double nameno2 = Volts_decodeDS2436(nameno);
                frm.Uloz_do_table(param, nameno2.ToString(), 3);
            }
        }
    }
}
