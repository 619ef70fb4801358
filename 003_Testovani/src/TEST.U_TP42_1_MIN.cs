/*
 * Takes one voltage reading per named test point while board port lines are driven through the
 * jlink object, and writes each reading into the result table under both its _MIN and _MAX name.
 * Control runs straight from top to bottom. After OdpojSignal, ZapniJtag and jlink.InitCommands,
 * each block disables both addressed demultiplexers, writes a new routing with MUXNastav and
 * DMUXNastav, sets one line false, waits and reads with MCti, then sets the line true and reads
 * again. Between blocks the shared state is the level left on each port line and the current
 * routing, so the order of SetValue calls decides what every later reading sees. The method ends
 * with OdpojSignal, as it began.
 */
using System;
using System.Windows.Forms;


using System.IO.Ports;

using ModbusPPZ;
using Tester;
using FTD2XX_NET;
using System.Xml.Serialization;


using System.Windows;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class TEST
        {
            /// <summary>
            /// Takes 57 MCti readings and stores 114 table rows, because each reading goes to a
            /// _MIN name and a _MAX name. The wait.ms arguments along the way add up to 6800.
            /// </summary>
            static void U_TP42_1_MIN()
            {
                // OdpojSignal is also the last statement, so the whole sequence starts and ends
                // with the same call.
                OdpojSignal();
                // ZapniJtag comes before jlink.InitCommands, and no jlink.SetValue call is made
                // until both have run and the following 100 wait has passed.
                ZapniJtag();
                {
                    jlink.InitCommands();
                }
                wait.ms(100);
                // test holds the name of the current result. It is reassigned before each reading,
                // and its _MAX partner is derived from it by string replacement rather than kept
                // separately.
                string test = "U_TP42_1_MIN";
                // The 0 is never read: MCti takes value as an out argument, so every reading
                // overwrites it before ToString is called.
                double value = 0;


                // Both addressed demultiplexers get DMUXEnable(false) before any routing is
                // written, and every later block repeats this pair before its own MUXNastav and
                // DMUXNastav calls.
                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);


                // In every block, a non-zero DMUXNastav argument sits in the position of a MUX
                // given S_D or an S_SIG selector. Here MUX2 is S_D and the third DMUXNastav
                // argument is 5, and ADDR.DMUX17 picks the unit.
                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_D, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ADDR.DMUX17);




                // Starting levels are PD3, PC9 and PC10 true, and PE10 and PE12 false. PC9 and
                // PC10 are not set again in this method, so they stay true through every later
                // reading.
                jlink.SetValue("PD", 3, true);
                jlink.SetValue("PC", 9, true);
                jlink.SetValue("PC", 10, true);
                jlink.SetValue("PE", 10, false);
                jlink.SetValue("PE", 12, false);


                // PE7 is set true before PD3 is toggled and stays true for both U_TP42 readings.
                // It goes false only after them.
                jlink.SetValue("PE", 7, true);
                wait.ms(100);
                // In this block the _1 name is read with PD3 false and the _0 name with PD3 true.
                // The later blocks pair them the other way round: _0 follows a false on the
                // toggled line and _1 follows a true.
                jlink.SetValue("PD", 3, false);
                wait.ms(100);

                // Every MCti call in the method comes after at least one wait.ms since the last
                // SetValue. Here the wait is 100 after PD3 went false.
                MCti(out value);
                // The third argument, 2, is the same in every call. double.ToString() formats with
                // the current culture, so the decimal separator in the stored text follows the
                // machine's regional settings.
                frm.Uloz_do_table(test, value.ToString(), 2);
                // Replace swaps each "_MIN" occurrence, so "U_TP42_1_MIN" becomes "U_TP42_1_MAX"
                // and both rows of the pair get the same reading string.
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                // PD3 stays true from here on, because no later statement in the method changes
                // it.
                jlink.SetValue("PD", 3, true);
                wait.ms(100);
                test = "U_TP42_0_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);




                // PE7 goes false here and stays false. The SDA and SCL blocks set it false again,
                // which leaves the level unchanged.
                jlink.SetValue("PE", 7, false);
                test = "U_TP25_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_D);
                // This routing matches the first block except that MUX2 goes back to S_Z and MUX7
                // becomes S_D, matched by the eighth DMUXNastav argument, 2.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2, ADDR.DMUX17);

                // U_TP25 is read only once, with PF4 true. PF4 goes back to false right after, so
                // this point has no _0/_1 pair.
                jlink.SetValue("PF", 4, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PF", 4, false);

                test = "U_TP21_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_D);
                // The routing differs from the U_TP25 block only in the eighth argument, which is
                // 1 instead of 2.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1, ADDR.DMUX17);
                // PC11 is set false before the first reading, so U_TP21_0 is taken at a level this
                // method has set.
                jlink.SetValue("PC", 11, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                // Only PC11 changes between the two U_TP21 readings, so they differ just in that
                // line's level under the same routing.
                jlink.SetValue("PC", 11, true);
                wait.ms(100);

                test = "U_TP21_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                // Each block ends by setting its toggled line false again. The line is then left
                // at the same level it had for the _0 reading.
                jlink.SetValue("PC", 11, false);
                test = "A0_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // The A0, RES, CS, SDA and SCL blocks share this MUX setting and differ only in
                // the fourth DMUXNastav argument: 2, 3, 4, 5 and 6. U_TP32 and U_TP36 later use
                // the same setting with 1 and 0.
                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0, ADDR.DMUX17);

                jlink.SetValue("PA", 13, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 13, true);
                wait.ms(100);

                test = "A0_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 13, false);
                test = "RES_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ADDR.DMUX17);

                // RES toggles PD4 in the same order as the A0 block: false, read, true, read,
                // false.
                jlink.SetValue("PD", 4, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PD", 4, true);
                wait.ms(100);

                test = "RES_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PD", 4, false);
                test = "CS_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ADDR.DMUX17);

                // CS follows the same pattern on PB9.
                jlink.SetValue("PB", 9, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 9, true);
                wait.ms(100);

                test = "CS_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 9, false);
                test = "SDA_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 5, 0, 0, 0, 0, ADDR.DMUX17);

                // Two lines are set false before the first SDA reading. PE7 has been false since
                // the U_TP25 point, and PE10 is the line then toggled.
                jlink.SetValue("PE", 7, false);
                jlink.SetValue("PE", 10, false);

                wait.ms(100);

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PE", 10, true);

                wait.ms(100);

                test = "SDA_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PE", 10, false);
                test = "SCL_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ADDR.DMUX17);

                // As in the SDA block, PE7 is set false again, and the toggled line is PE12.
                jlink.SetValue("PE", 7, false);
                jlink.SetValue("PE", 12, false);

                wait.ms(100);

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PE", 12, true);

                wait.ms(100);

                test = "SCL_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PE", 12, false);
                test = "BCKLT_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // This is the one block where MUX6 is S_Z instead of S_MUX2b12. MUX2 is S_SIG0,
                // and the non-zero DMUXNastav argument, 7, is in the MUX2 position even though
                // MUX3 is also S_D.
                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_SIG0, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_Z, MUX7.S_Z);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0, ADDR.DMUX17);

                // PA14 is held true for both BCKLT readings while PB10 is toggled between them.
                // Both are set false after the second reading.
                jlink.SetValue("PA", 14, true);
                jlink.SetValue("PB", 10, false); //RST_EXT_MEM
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PB", 10, true);
                wait.ms(100);

                test = "BCKLT_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 14, false);
                jlink.SetValue("PB", 10, false);

                test = "U_TP32_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                // This uses the same MUX setting as the A0 to SCL blocks, with 1 as the fourth
                // DMUXNastav argument.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0, ADDR.DMUX17);

                // PA14 is already false after the backlight block. The wait before this first
                // reading is 1000 instead of the 100 used everywhere else.
                jlink.SetValue("PA", 14, false);
                wait.ms(1000);

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 14, true);

                wait.ms(100);

                test = "U_TP32_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 14, false);
                test = "U_TP36_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                // All eight DMUXNastav arguments are 0 here, so this point differs from U_TP32
                // only in the fourth argument (1 there, 0 here). PA14 is again the toggled line.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX17);

                jlink.SetValue("PA", 14, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PA", 14, true);
                wait.ms(100);

                test = "U_TP36_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 14, false);
                test = "U_TP74_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_D);
                // MUX7 is S_D and the eighth argument is 6, the same routing family as U_TP25 and
                // U_TP21. PA8 is toggled.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6, ADDR.DMUX17);

                jlink.SetValue("PA", 8, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 8, true);
                wait.ms(100);

                test = "U_TP74_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 8, false);
                test = "U_TP75_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_D, MUX6.S_MUX2b12, MUX7.S_Z);
                // MUX5 is S_D with 7 as the sixth argument, and PB1 is toggled.
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0, ADDR.DMUX17);

                jlink.SetValue("PB", 1, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 1, true);
                wait.ms(100);

                test = "U_TP75_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 1, false);
                test = "U_TP86_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                // From this point on, DMUXNastav addresses ADDR.DMUX20 instead of ADDR.DMUX17. The
                // DMUXEnable(false) pair at the start of each block still covers both units.
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PB", 2, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PB", 2, true);
                wait.ms(100);

                test = "U_TP86_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 2, false);
                test = "U_TP87_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_MUX11b4, MUX1.S_Z, MUX2.S_Z, MUX3.S_D, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                // This matches the U_TP86 routing except that the fourth argument is 4 instead of
                // 3. PB6 is toggled.
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PB", 6, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PB", 6, true);
                wait.ms(100);

                test = "U_TP87_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 6, false);
                test = "U_TP12_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // MUX0 changes from S_MUX11b4 to S_SIG3, and the non-zero value moves to the first
                // DMUXNastav argument: 3 here, then 1, 5 and 6 for U_TP4, U_TP13 and U_TP7.
                MUXNastav(MUX0.S_SIG3, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                // PF9 is toggled. The U_TP4, U_TP13 and U_TP7 blocks use PA10, PE0 and PD9 in the
                // same way.
                jlink.SetValue("PF", 9, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PF", 9, true);
                wait.ms(100);

                test = "U_TP12_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PF", 9, false);
                test = "U_TP4_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_SIG3, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PA", 10, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PA", 10, true);
                wait.ms(100);

                test = "U_TP4_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 10, false);
                test = "U_TP13_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_SIG3, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PE", 0, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PE", 0, true);
                wait.ms(100);

                test = "U_TP13_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PE", 0, false);
                test = "U_TP7_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_SIG3, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);

                jlink.SetValue("PD", 9, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PD", 9, true);
                wait.ms(100);

                test = "U_TP7_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PD", 9, false);
                test = "U_TP58_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // From U_TP58 on, MUX0 is S_Z and MUX1 is S_SIG1. Its DMUXNastav position holds 0
                // here, then 1, 2, 3 and 4 for U_TP59, U_TP60, U_TP61 and U_TP62.
                MUXNastav(MUX0.S_Z, MUX1.S_SIG1, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PD", 7, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PD", 7, true);
                wait.ms(100);

                test = "U_TP58_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PD", 7, false);
                test = "U_TP59_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_Z, MUX1.S_SIG1, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PA", 3, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PA", 3, true);
                wait.ms(100);

                test = "U_TP59_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 3, false);
                test = "U_TP89_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // U_TP89 sits between the MUX1 points and uses MUX3 as S_SIG1 with 6 as the fourth
                // argument. PA15 is toggled.
                MUXNastav(MUX0.S_Z, MUX1.S_Z, MUX2.S_Z, MUX3.S_SIG1, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 6, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PA", 15, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PA", 15, true);
                wait.ms(100);

                test = "U_TP89_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 15, false);
                test = "U_TP60_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_Z, MUX1.S_SIG1, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PA", 4, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PA", 4, true);
                wait.ms(100);

                test = "U_TP60_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PA", 4, false);
                test = "U_TP61_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_Z, MUX1.S_SIG1, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PC", 2, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PC", 2, true);
                wait.ms(100);

                test = "U_TP61_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PC", 2, false);
                test = "U_TP62_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_Z, MUX1.S_SIG1, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PC", 3, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PC", 3, true);
                wait.ms(100);

                test = "U_TP62_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PC", 3, false);
                test = "U_TP2_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // MUX2 is S_SIG1 with 4 as the third argument, and PD2 is toggled.
                MUXNastav(MUX0.S_Z, MUX1.S_Z, MUX2.S_SIG1, MUX3.S_Z, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PD", 2, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PD", 2, true);
                wait.ms(100);

                test = "U_TP2_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PD", 2, false);
                test = "U_TP81_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // MUX3 is S_SIG1. All DMUXNastav arguments are 0 for U_TP81, and the fourth is 2
                // for U_TP83, which toggles PB5 instead of PF8.
                MUXNastav(MUX0.S_Z, MUX1.S_Z, MUX2.S_Z, MUX3.S_SIG1, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PF", 8, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PF", 8, true);
                wait.ms(100);

                test = "U_TP81_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PF", 8, false);
                test = "U_TP83_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                MUXNastav(MUX0.S_Z, MUX1.S_Z, MUX2.S_Z, MUX3.S_SIG1, MUX4.S_Z, MUX5.S_Z, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PB", 5, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PB", 5, true);
                wait.ms(100);

                test = "U_TP83_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PB", 5, false);
                test = "U_TP34_0_MIN";

                DMUXEnable(ADDR.DMUX17, false);
                DMUXEnable(ADDR.DMUX20, false);

                // MUX5 is S_SIG1 with 6 as the sixth argument. PF6 is the last toggled line and is
                // set false before the closing OdpojSignal.
                MUXNastav(MUX0.S_Z, MUX1.S_Z, MUX2.S_Z, MUX3.S_Z, MUX4.S_Z, MUX5.S_SIG1, MUX6.S_MUX2b12, MUX7.S_Z);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0, ADDR.DMUX20);
                jlink.SetValue("PF", 6, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);
                jlink.SetValue("PF", 6, true);
                wait.ms(100);

                test = "U_TP34_1_MIN";

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table(test.Replace("_MIN", "_MAX"), value.ToString(), 2);

                jlink.SetValue("PF", 6, false);



                // No SetValue call resets PC9, PC10 or PD3 before this, so they are still true
                // when it runs.
                OdpojSignal();
            }

        }
    }
}
