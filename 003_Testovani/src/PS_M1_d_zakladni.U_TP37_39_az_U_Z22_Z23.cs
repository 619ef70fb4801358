/*
 * Each method here runs one measurement sequence on the board under test and writes the readings
 * into the form's table by key. A step sets the routing with MUXNastav and DMUXNastav, then the
 * BINNastav word, the MNastav range and the ZNastav setting. It then waits a fixed number of
 * milliseconds, reads with MCti and stores through frm.Uloz_do_table. Any setting that is not
 * re-sent stays from the previous step, so the order of steps matters when one is moved or
 * deleted. Most readings are stored twice, once under a _MIN key and once under a _MAX key, and
 * each method ends with OdpojSignal.
 */
using System;
using System.Windows.Forms;
using Ciselniky;
using FTD2XX_NET;
using Tester;

namespace Testovani
{
    partial class Testy
    {
        public static partial class PS_M1_d_zakladni
        {            
            /// <summary>
            /// Measures the TP34Z readings, then the TP27Z readings, each at ZNastav(10, 3.3) and
            /// again at (10, 2.9). Every level is read with two routings: MUX4.Odpojeno/MUX5.Uref
            /// with a DMUX sixth argument of 1 or 2, and MUX4.U_Main_4/MUX5.U_Main_12 with a DMUX
            /// fifth argument of 2.
            /// </summary>
            private static void U_TP37_39_TP34Z_OFF()
            {
                // The one variable name is reassigned before each reading and used as its first
                // table key.
                string name = "U_TP37_39_TP34Z_OFF";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(1,2,0,0,2,0,1,0);
                // The word is 2056 here, while the other methods in this file use 2048 or 0.
                BINNastav(2056);
                MNastav(MERVST.V50, 0);
                ZNastav(10, 4);
                wait.ms(1000);
                ZNastav(10, 5.5);
                wait.ms(1500);
                double value;
                MCti(out value);
                // Every store in this file passes 3 as the third argument, and value.ToString()
                // formats the double with the current culture.
                frm.Uloz_do_table(name, value.ToString(), 3);
                if (!Stav(name))
                    throw new Exception("Nelze pokračovat v měření");

                name = "U_TP26_39_TP34Z_H_MIN";
                DMUXNastav(1, 0, 0, 0, 2, 0, 1, 0);
                ZNastav(10, 3.3);
                wait.ms(200);
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(1, 4, 0, 0, 0, 1, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                // One reading fills both the H_MIN and H_MAX keys, so the two always hold the same
                // value.
                frm.Uloz_do_table("U_TP26_39_TP34Z_H_MAX", value.ToString(), 3);
                // The same 3.3 setting is read again through the U_Main_4/U_Main_12 routing, with
                // DMUX fifth argument 2 and sixth argument 0.
                name = "U_TP37_39_TP34Z_H_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(1, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP34Z_H_MAX", value.ToString(), 3);

                // The L readings use level 2.9 and are stored under one key only, with no
                // _MIN/_MAX pair.
                name = "U_TP26_39_TP34Z_L";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(1, 4, 0, 0, 0, 1, 1, 0);
                // The level is changed after the routing, so the 200 ms wait covers both the
                // switch and the new level.
                ZNastav(10, 2.9);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                name = "U_TP37_39_TP34Z_L";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(1, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);

                name = "U_TP33_39_TP27Z_H_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(2, 4, 0, 0, 0, 2, 1, 0);
                ZNastav(10, 3.3);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP33_39_TP27Z_H_MAX", value.ToString(), 3);
                name = "U_TP37_39_TP27Z_H_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(2, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP27Z_H_MAX", value.ToString(), 3);
                name = "U_TP33_39_TP27Z_L";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(2, 4, 0, 0, 0, 2, 1, 0);
                ZNastav(10, 2.9);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                name = "U_TP37_39_TP27Z_L";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(2, 4, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                // This runs only if the method gets past the Stav check.
                OdpojSignal();
            }

            /// <summary>
            /// Takes twelve readings at ZNastav(10, 0) with MUX0 and MUX1 disconnected throughout,
            /// each stored under both its _MIN and _MAX key. The nonzero DMUX argument sits at the
            /// position whose MUX is routed to Uref or U_Main_4. The range is MERVST.V9 whenever
            /// MUX2 is Uref and V50 otherwise.
            /// </summary>
            private static void U_TP23_39_0_MIN()
            {
                string name = "U_TP23_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                // The DMUX sixth argument 4 pairs with MUX5.Uref here. Later steps choose 1 or 2
                // for that position, and 5, 6, 7, 3 or 4 for the fifth position with
                // MUX4.U_Main_4.
                DMUXNastav(0, 0, 0, 0, 0, 4, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.V50, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double value;
                MCti(out value);

                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP23_39_0_MAX", value.ToString(), 3);
                name = "U_TP30_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 0, 0, 5, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP30_39_0_MAX", value.ToString(), 3);
                name = "U_TP22_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Uref, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 4, 0, 0, 0, 1, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP22_39_0_MAX", value.ToString(), 3);
                name = "U_TP29_39_0_MIN";
                DMUXNastav(0, 0, 5, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP29_39_0_MAX", value.ToString(), 3);
                name = "U_TP24_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 0, 0, 6, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP24_39_0_MAX", value.ToString(), 3);
                name = "U_TP31_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 7, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP31_39_0_MAX", value.ToString(), 3);
                name = "U_TP26_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 0, 0, 0, 1, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP26_39_0_MAX", value.ToString(), 3);
                name = "U_TP33_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 2, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP33_39_0_MAX", value.ToString(), 3);
                name = "U_TP27_39_0_MIN";
                // The TP27 and TP34 readings use MUX2.Uref again, with DMUX third arguments 6 and
                // 7, so the range is put back to V9.
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Uref, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 6, 0, 0, 0, 1, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP27_39_0_MAX", value.ToString(), 3);
                name = "U_TP34_39_0_MIN";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Uref, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 7, 0, 0, 0, 1, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP34_39_0_MAX", value.ToString(), 3);
                name = "U_TP28_39_0_MIN";
                // The routing returns to Z_Gnd/U_Main_4 with range V50 for the last two readings,
                // which use DMUX fifth arguments 3 and 4.
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 0, 0, 3, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP28_39_0_MAX", value.ToString(), 3);
                name = "U_TP35_39_0_MIN";
                DMUXNastav(0, 0, 0, 0, 4, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP35_39_0_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            private static void U_TP19_39_TP29Z_L_MIN()
            {
                string name = "U_TP19_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.Uref, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 0, 6, 0, 0, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.V50, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP19_25_TP29Z_L_MIN";
                // This is the only routing in the method with MUX6 disconnected and DMUX seventh
                // argument 0. MUX3 and MUX4 take Uref_HalfBatt and TP25, and the range is V9.
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.Uref_HalfBatt, MUX4.TP25, MUX5.U_Main_12, MUX6.Odpojeno, MUX7.U_Main_11);
                DMUXNastav(3, 5, 0, 6, 1, 0, 0, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP19_25_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP23_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.Uref, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 0, 0, 0, 4, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP23_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP22_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Uref, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 4, 0, 0, 0, 1, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP22_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP24_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 0, 0, 6, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP24_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP27_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Zprg, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 6, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP27_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "U_TP37_39_TP29Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(3, 5, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP29Z_L_MAX", value.ToString(), 3);
                name = "I_TP7_TP29Z_L_MIN";
                MNastav(MERVST.V125, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("I_TP7_TP29Z_L_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Follows the same sequence as U_TP19_39_TP29Z_L_MIN with DMUX first argument 4
            /// instead of 3. It adds a TP32 reading (MUX3.Uref, DMUX fourth argument 7) and
            /// readings of TP30, TP29, TP31 and TP34 in place of TP23, TP22, TP24 and TP27.
            /// </summary>
            private static void U_TP19_39_TP22Z_L_MIN()
            {
                string name = "U_TP19_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.Uref, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 6, 0, 0, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.V50, 0);
                ZNastav(10, 0);
                wait.ms(200);
                double value;
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP19_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP19_25_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.Uref_HalfBatt, MUX4.TP25, MUX5.U_Main_12, MUX6.Odpojeno, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 6, 1, 0, 0, 0);
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP19_25_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP32_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.Uref, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 7, 0, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP32_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP30_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 0, 5, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP30_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP29_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Uref, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 5, 0, 0, 0, 1, 0);
                // MUX2 is routed to Uref for this reading, so the range drops to V9.
                MNastav(MERVST.V9, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP29_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP31_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 0, 7, 0, 1, 0);
                MNastav(MERVST.V50, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP31_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP34_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Zprg, MUX3.U_Main_5, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 7, 0, 0, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP34_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "U_TP37_39_TP22Z_L_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(4, 5, 0, 0, 2, 0, 1, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_TP37_39_TP22Z_L_MAX", value.ToString(), 3);
                name = "I_TP7_TP22Z_L_MIN";
                MNastav(MERVST.V125, 0);
                wait.ms(200);
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("I_TP7_TP22Z_L_MAX", value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// A calibration step that takes its result from KalibZ1 instead of MCti and stores it
            /// under a single key.
            /// </summary>
            private static void KALIBZ1P_13V()
            {
                string name = "KALIBZ1P_13V";
                MUXNastav(MUX0.Odpojeno, MUX1.Odpojeno, MUX2.Z_Gnd, MUX3.Uref, MUX4.Odpojeno, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(0, 0, 0, 2, 0, 0, 6, 0);
                BINNastav(0);
                MNastav(MERVST.V50, 0);
                // ZNastav takes 0 as its first argument here instead of 10, with second argument
                // 13.
                ZNastav(0, 13);
                wait.ms(200);
                // KalibZ1 receives 13, the same figure passed to ZNastav above, and 0.2. Its
                // return value is what gets stored.
                double value = KalibZ1(13, 0.2);
                frm.Uloz_do_table(name, value.ToString(), 3);
                OdpojSignal();
            }

            /// <summary>
            /// Takes a single reading at ZNastav(10, 13) with DMUX first and second arguments 6 and
            /// 6. The value is stored under both U_Z22_Z23_MIN and U_Z22_Z23_MAX.
            /// </summary>
            private static void U_Z22_Z23_MIN()
            {
                string name = "U_Z22_Z23_MIN";
                MUXNastav(MUX0.Canbi_Gnd, MUX1.P_SD, MUX2.Z_Gnd, MUX3.U_Main_5, MUX4.U_Main_4, MUX5.U_Main_12, MUX6.Uref_HalfBatt, MUX7.U_Main_11);
                DMUXNastav(6, 6, 0, 0, 2, 0, 1, 0);
                BINNastav(2048);
                MNastav(MERVST.V50, 0);
                ZNastav(10, 13);
                wait.ms(200);
                double value;
                MCti(out value);
                frm.Uloz_do_table(name, value.ToString(), 3);
                frm.Uloz_do_table("U_Z22_Z23_MAX", value.ToString(), 3);
                OdpojSignal();
            }
        }
    }
}
