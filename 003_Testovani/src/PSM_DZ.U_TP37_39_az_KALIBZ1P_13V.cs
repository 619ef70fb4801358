/*
 * Runs fixed sequences of measurement steps. Each step sets the routing with MUXNastav and
 * DMUXNastav, applies settings through BINNastav, MNastav and ZNastav, waits 200 ms, reads one
 * value with MCti and stores it as text through frm.Uloz_do_table under the step name held in
 * jmeno. Settings carry over from one step to the next, so a later step calls only the setters
 * whose values change and relies on the rest as the previous step left them. Many readings are
 * written twice, under a _MIN name and the matching _MAX name, so both keys hold the same measured
 * value. Every method ends with OdpojSignal, and the only explicit throw is in the first method.
 */
using System;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class PSM_DZ
        {
            /// <summary>
            /// Measures the TP34Z series, first with ZNastav at 6.2, then the H pairs at 3.3 and
            /// the L pairs at 2.9, and then repeats the pattern with the first DMUXNastav value
            /// changed from 1 to 2 for the TP27Z names.
            /// </summary>
            static void U_TP37_39_TP34Z_OFF()
            {
                string jmeno = "U_TP37_39_TP34Z_OFF";

                // Opens the method's routing from scratch, because no earlier state in this method
                // can be assumed. MUX4 takes TP39 here and MUX5 stays NIC; the TP26 and TP33 steps
                // below swap those two.
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);

                DMUXNastav(1, 2, 0, 0, 2, 0, 1, 0);
                // The same value 2056 is used by U_TP27_39_TP28L_MIN. The U_TP23, U_TP19 and
                // U_TP22 methods use 2048 instead.
                BINNastav(2056);
                MNastav(MERVST.R163k, 0);
                ZNastav(10,6.2);
                // Gives the new settings 200 ms before MCti takes the reading. Every step in the
                // file follows the same order of setting, waiting and then reading.
                wait.ms(200);
                double V;
                // MCti fills V through the out parameter. V is reused by every later step, so each
                // value stored is the one read just before it.
                MCti(out V);
                // double.ToString() formats with the current culture, so the decimal separator in
                // the stored text depends on the machine settings. Every store in the file passes
                // 3 as the third argument.
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                
                // Acts as a gate on the first reading only. When Stav returns false for this name,
                // the exception stops the method before any later step runs. It also skips
                // OdpojSignal at the end.
                if (!Stav(jmeno))
                    throw new Exception("Nelze pokračovat v měření");

                jmeno = "U_TP26_39_TP34Z_H_MIN";

                // Changes the DMUX setting and lowers ZNastav to 3.3 before the routing for the
                // TP26 reading is set. The reading waits for both of the 200 ms pauses.
                DMUXNastav(1, 0, 0, 0, 2, 0, 1, 0);
                ZNastav(10, 3.3);
                wait.ms(200);

                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                // The second value moves from 2 to 4 here and stays 4 for the rest of the method.
                // The fifth and sixth values alternate between 0,1 for TP26 and 2,0 for TP37.
                DMUXNastav(1, 4, 0, 0, 0, 1, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                // Stores the same V under the _MAX name, so the MIN and MAX entries for this point
                // cannot differ.
                frm.Uloz_do_table("U_TP26_39_TP34Z_H_MAX", V.ToString(), 3);

                jmeno = "U_TP37_39_TP34Z_H_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(1, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                // This point also gets one reading written under both its H_MIN and H_MAX names.
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP34Z_H_MAX", V.ToString(), 3);

                jmeno = "U_TP26_39_TP34Z_L";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                DMUXNastav(1, 4, 0, 0, 0, 1, 1, 0);
                // ZNastav drops to 2.9 for the L readings. The TP37 step that follows does not set
                // it again and reads at the same 2.9.
                ZNastav(10, 2.9);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);

                jmeno = "U_TP37_39_TP34Z_L";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(1, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                // The name is set before the routing calls. The next block repeats the TP26 and
                // TP37 pattern with the first DMUX value at 2 and the sixth value at 2 in place of
                // 1.
                jmeno = "U_TP33_39_TP27Z_H_MIN";

                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                DMUXNastav(2, 4, 0, 0, 0, 2, 1, 0);
                // Returns ZNastav to 3.3 after the L steps left it at 2.9. Without this call the H
                // readings would be taken at 2.9.
                ZNastav(10, 3.3);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP33_39_TP27Z_H_MAX", V.ToString(), 3);

                jmeno = "U_TP37_39_TP27Z_H_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(2, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP27Z_H_MAX", V.ToString(), 3);

                jmeno = "U_TP33_39_TP27Z_L";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                DMUXNastav(2, 4, 0, 0, 0, 2, 1, 0);
                // Drops ZNastav back to 2.9 for the last pair of L readings.
                ZNastav(10, 2.9);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);

                jmeno = "U_TP37_39_TP27Z_L";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(2, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);

                // Runs only when the method reaches its end. The exception path above leaves the
                // method without this call.
                OdpojSignal();
            }

            /// <summary>
            /// Takes one zero-level reading per test point, with MUX0 and MUX1 at NIC, ZNastav(10,
            /// 0) and BINNastav(2048). Every reading is written under both its _MIN and _MAX names.
            /// </summary>
            static void U_TP23_39_0_MIN()
            {
                string jmeno = "U_TP23_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                // The sixth DMUX value selects among the MUX5 points. Here it is 4, and later
                // steps use 1 and 2 for TP26 and TP33.
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                BINNastav(2048);

                MNastav(MERVST.R163k, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double V;
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP23_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP30_39_0_MIN";
                
                // Switches from the MUX5 path to MUX4.TP39. The DMUX value for MUX4 (5 here) picks
                // the point, while the sixth value goes back to 0.
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP30_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP22_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.TP37, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(0, 0, 4, 0, 0, 0, 1, 0);
                // In this method the steps routed through MUX2.TP37 switch MNastav to MERVST.R30k,
                // and the others use R163k.
                MNastav(MERVST.R30k, 0);

                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP22_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP29_39_0_MIN";
                // Changes only the third DMUX value from 4 to 5. The MUX routing and the R30k
                // setting are kept from the TP22 step.
                DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP29_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP24_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 6, 0, 1, 0);
                // Returns to R163k because the routing leaves the MUX2.TP37 path. The TP31 step
                // after it keeps MUX4.TP39 and changes only the DMUX value to 7.
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP24_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP31_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP31_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP26_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                // Returns to the MUX5 path for TP26 (value 1) and TP33 (value 2). These are the
                // same MUX5 values the first method uses for the same points.
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP26_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP33_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 2, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP33_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP27_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.TP37, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // The third DMUX values 6 and 7 on MUX2.TP37 give the TP27 and TP34 readings, both
                // at R30k.
                DMUXNastav(0, 0, 6, 0, 0, 0, 1, 0);
                MNastav(MERVST.R30k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP27_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP34_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.TP37, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 1, 0);
                MNastav(MERVST.R30k, 0);

                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP34_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP28_39_0_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // MUX4 values 3 and 4 give TP28 and TP35. Together with 5, 6 and 7 used above,
                // this covers the MUX4 points read in this method.
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP28_39_0_MAX", V.ToString(), 3);

                jmeno = "U_TP35_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP35_39_0_MAX", V.ToString(), 3);
                // Releases the signal after the last pair of stores.
                OdpojSignal();

            }
                
            /// <summary>
            /// Holds the first two DMUX values at 3 and 5 through every step while the other values
            /// pick the measured point. Then it reads one current-mode value on the last routing.
            /// </summary>
            static void U_TP19_39_TP29Z_L_MIN()
            {
                string jmeno = "U_TP19_39_TP29Z_L_MIN";
                // MUX3.TP39 with the fourth DMUX value at 6 gives the TP19 reading against TP39.
                // The next step moves to TP42 and TP38.
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.TP39, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(3, 5, 0, 6, 0, 0, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.R163k, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double V;
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP19_25_TP29Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.TP42, MUX4.TP38, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                // MUX6 is NIC and the seventh DMUX value is 0 only in this step, because the
                // reference moves from MUX6.TP34 to MUX4.TP38. MNastav switches to R30k for it.
                DMUXNastav(3, 5, 0, 6, 1, 0, 0, 0);
                MNastav(MERVST.R30k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP19_25_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP23_39_TP29Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.TP34, MUX6.TP34, MUX7.NIC);
                DMUXNastav(3, 5, 0, 0, 0, 4, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP23_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP22_39_TP29Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.TP37, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // The MUX2.TP37 step sets R30k itself, so it does not depend on the previous
                // step's mode.
                DMUXNastav(3, 5, 4, 0, 0, 0, 1, 0);
                MNastav(MERVST.R30k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP22_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP24_39_TP29Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(3, 5, 0, 0, 6, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP24_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP27_39_TP29Z_L_MIN";
                // No MNastav call here, so this MUX2.TP38 reading uses R163k, which was set by the
                // TP24 step just before it.
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.TP38, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(3, 5, 6, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP27_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP37_39_TP29Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // The routing used for TP37 stays in place for the current reading that follows.
                DMUXNastav(3, 5, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP29Z_L_MAX", V.ToString(), 3);

                jmeno = "I_TP7_TP29Z_L_MIN";
                // Only the MNastav mode changes, to MERVST.I_BIN37p7. The routing and ZNastav from
                // the TP37 step are kept, and the result is stored under I_ names.
                MNastav(MERVST.I_BIN37p7, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("I_TP7_TP29Z_L_MAX", V.ToString(), 3);

                OdpojSignal();                
                
            }

            /// <summary>
            /// Follows the same layout as U_TP19_39_TP29Z_L_MIN, but with the first DMUX value at 4
            /// in place of 3. It adds TP32 and TP30 readings and drops TP23, TP24 and TP27.
            /// </summary>
            static void U_TP19_39_TP22Z_L_MIN()
            {
                string jmeno = "U_TP19_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.TP39, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(4, 5, 0, 6, 0, 0, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.R163k, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double V;
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP19_25_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.TP42, MUX4.TP38, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(4, 5, 0, 6, 1, 0, 0, 0);
                MNastav(MERVST.R30k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP19_25_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP32_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.TP39, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // Keeps MUX3.TP39 as in the first step but sets the fourth DMUX value to 7 instead
                // of 6, which gives the TP32 name.
                DMUXNastav(4, 5, 0, 7, 0, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP32_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP30_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // No MNastav call. This reading keeps R163k from the TP32 step.
                DMUXNastav(4, 5, 0, 0, 5, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP30_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP29_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.TP37, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(4, 5, 5, 0, 0, 0, 1, 0);
                MNastav(MERVST.R30k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP29_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP31_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(4, 5, 0, 0, 7, 0, 1, 0);
                MNastav(MERVST.R163k, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP31_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP34_39_TP22Z_L_MIN";
                // The MUX2.TP38 step reads at R163k, which was set by the TP31 step before it. The
                // MUX2.TP37 step at TP29 uses R30k.
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.TP38, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(4, 5, 7, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP34_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "U_TP37_39_TP22Z_L_MIN";
                MUXNastav(MUX0.b820K, MUX1.b900K, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(4, 5, 0, 0, 2, 0, 1, 0);
                                
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP22Z_L_MAX", V.ToString(), 3);

                jmeno = "I_TP7_TP22Z_L_MIN";
                // As in the TP29Z method, this switches the mode to MERVST.I_BIN37p7 on the TP37
                // routing and stores the result under both I_ names.
                MNastav(MERVST.I_BIN37p7, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("I_TP7_TP22Z_L_MAX", V.ToString(), 3);
                OdpojSignal();

            }

            /// <summary>
            /// Reads two pairs with MUX1 at NIC and the second DMUX value at 0. The first DMUX
            /// value is 5 for the TP28L names and 6 for the TP35L names.
            /// </summary>
            static void U_TP27_39_TP28L_MIN()
            {
                string jmeno = "U_TP27_39_TP28L_MIN";

                MUXNastav(MUX0.b820K, MUX1.NIC, MUX2.TP38, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(5, 0, 6, 0, 0, 0, 1, 0);
                BINNastav(2056);
                MNastav(MERVST.R163k, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double V;
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                // Only the MUX2 readings get a MIN and MAX pair. The TP37 readings in this method
                // are stored once, without a _MAX copy.
                frm.Uloz_do_table("U_TP27_39_TP28L_MAX", V.ToString(), 3);


                jmeno = "U_TP37_39_TP28L";
                MUXNastav(MUX0.b820K, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(5, 0, 0, 0, 2, 0, 1, 0);

                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);

                jmeno = "U_TP34_39_TP35L_MIN";
                MUXNastav(MUX0.b820K, MUX1.NIC, MUX2.TP38, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // Switches the first DMUX value to 6 and the MUX2 point to 7. The MNastav and
                // ZNastav settings from the first step are kept.
                DMUXNastav(6, 0, 7, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                frm.Uloz_do_table("U_TP34_39_TP35L_MAX", V.ToString(), 3);

                jmeno = "U_TP37_39_TP35L";
                MUXNastav(MUX0.b820K, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.TP39, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                DMUXNastav(6, 0, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out V);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                // Releases the signal after the last TP37 reading.
                OdpojSignal();                
                             
            }

            /// <summary>
            /// Produces a single calibration value at a 13 V setting. It keeps the whole sequence
            /// in one step with BINNastav(0) and ZNastav(0, 13).
            /// </summary>
            static void KALIBZ1P_13V()
            {
                string jmeno = "KALIBZ1P_13V";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.TP39, MUX4.NIC, MUX5.NIC, MUX6.TP34, MUX7.NIC);
                // The seventh DMUX value is 6 here, while every other step in the file uses 1 or 0
                // for it.
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(MERVST.R163k, 0);
                ZNastav(0, 13);
                wait.ms(200);
                // The stored value comes from KalibZ1(13, 0.2) and not from MCti. Its first
                // argument equals the 13 passed as the second argument of ZNastav above.
                double V = KalibZ1(13, 0.2);
                frm.Uloz_do_table(jmeno, V.ToString(), 3);
                OdpojSignal();                
            }
        }
    }
}
