/*
 * Drives one pass over the parameter grid. Parametry filters the rows, opens the tester, reads the
 * board version into verDPS and checks that a board is fitted. It then sends each row's parameter
 * name to the test method that fills it. Many names map to one method, because each test method
 * shown here measures a whole group and writes every row of it with Uloz_do_table. The static
 * verDPS decides which methods run at all and, in U_OUT_IN_ZO, which switch words are used, so it
 * must be set before any test runs. Tester_Close sits in a finally block and runs however the pass
 * ends.
 */
using System;
using System.Linq;
using System.Data;
using Tester;

namespace Testovani
{
    partial class Testy
    {
        //#####################################################################################################
        //picoElcor_d_opt_snimac_pulsu, napeti
        //#####################################################################################################
        public static partial class picoElcor_d_opt_snimac_pulsu
        {
            /// <summary>
            /// Board version from HeliosVER_DPS, read once per Parametry call. A value of 6 or more
            /// selects one set of tests and switch words; below 6 selects the other.
            /// </summary>
            static byte verDPS;

            #region // hlavní funkce
            //#####################################################################################################
            public static void Parametry()
            {
                // The grid must be bound to a DataTable, or this cast throws before the tester is
                // opened.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    //array filtrovat podle sloupce TESTUJ (k testování), pokud je sloupec zobrazen
                    DataRow[] rowsU = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With no rows, the method returns before opening the tester, and the finally
                    // block still calls Tester_Close.
                    if (rowsU == null || rowsU.Length.Equals(0)) return;

                    Tester_Open("PPZ227", 10);
                    // verDPS is read before the board check and before any row, so every test in
                    // this pass sees the same version.
                    verDPS = HeliosVER_DPS();

                    // A failed check is logged and thrown. The throw skips the whole loop and
                    // passes through finally to Tester_Close.
                    if (!CekejDeska())
                    {
                        MonitorPrint("\r\nDPS nebo plochý vodič nezaložen");
                        throw new Exception("DPS nebo plochý vodič nezaložen");
                    }

                    foreach (DataRow drU in rowsU)
                    {
                        String par = drU["PARAMETR"].ToString();
                        // A row is skipped when its name is empty or Namereno already holds a
                        // value for it. The test methods store results for every name in their
                        // group. If those stores are what Namereno reads, only the first row of a
                        // group runs the method and the rest are skipped.
                        if (string.IsNullOrEmpty(par) || !string.IsNullOrEmpty(Namereno(par))) continue; //explicitní vyřazení parametru z testu

                        frm.Blikej_gridem(par);

                        // Names not listed fall through with no action. Cases guarded by verDPS do
                        // nothing when the version doesn't match, so those rows stay unmeasured.
                        // Version 6 or more runs IKL, U_MB1 and the 15, 22 and 20 groups; below 6
                        // runs the 16, 28 and 24 groups. Example: with verDPS = 5, row
                        // U_OUTIN2_22_ON_MIN does nothing.
                        switch (par)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "IKL_MIN":
                            case "IKL_MAX":
                                if (verDPS >= 6) IKL();
                                break;
                            case "U_MB1_MIN":
                            case "U_MB1_MAX":
                                if (verDPS >= 6) U_MB1();
                                break;
                            case "U_OUT1_EXT_OFF_MIN":
                            case "U_OUT1_EXT_OFF_MAX":
                            case "U_OUT2_EXT_OFF_MIN":
                            case "U_OUT2_EXT_OFF_MAX":
                            case "U_OUT3_EXT_OFF_MIN":
                            case "U_OUT3_EXT_OFF_MAX":
                            case "U_OUT1_EXT_ON_MIN":
                            case "U_OUT1_EXT_ON_MAX":
                            case "U_OUT2_EXT_ON_MIN":
                            case "U_OUT2_EXT_ON_MAX":
                            case "U_OUT3_EXT_ON_MIN":
                            case "U_OUT3_EXT_ON_MAX":
                                U_OUT_EXT();
                                break;
                            case "U_OUT1_IN1_ZO_MIN":
                            case "U_OUT1_IN1_ZO_MAX":
                            case "U_OUT2_IN1_ZO_MIN":
                            case "U_OUT2_IN1_ZO_MAX":
                            case "U_OUT3_IN1_ZO_MIN":
                            case "U_OUT3_IN1_ZO_MAX":
                            case "U_OUT1_IN2_ZO_MIN":
                            case "U_OUT1_IN2_ZO_MAX":
                            case "U_OUT2_IN2_ZO_MIN":
                            case "U_OUT2_IN2_ZO_MAX":
                            case "U_OUT3_IN2_ZO_MIN":
                            case "U_OUT3_IN2_ZO_MAX":
                            case "U_OUT1_IN3_ZO_MIN":
                            case "U_OUT1_IN3_ZO_MAX":
                            case "U_OUT2_IN3_ZO_MIN":
                            case "U_OUT2_IN3_ZO_MAX":
                            case "U_OUT3_IN3_ZO_MIN":
                            case "U_OUT3_IN3_ZO_MAX":
                                U_OUT_IN_ZO();
                                break;
                            case "U_OUTIN1_15_MIN":
                            case "U_OUTIN1_15_MAX":
                            case "U_OUTIN2_15_MIN":
                            case "U_OUTIN2_15_MAX":
                            case "U_OUTIN3_15_MIN":
                            case "U_OUTIN3_15_MAX":
                                if (verDPS >= 6) U_OUTIN_15();
                                break;
                            case "U_OUTIN1_16_MIN":
                            case "U_OUTIN1_16_MAX":
                            case "U_OUTIN2_16_MIN":
                            case "U_OUTIN2_16_MAX":
                            case "U_OUTIN3_16_MIN":
                            case "U_OUTIN3_16_MAX":
                                if (verDPS < 6) U_OUTIN_16();
                                break;
                            case "R11_MIN":
                            case "R11_MAX":
                                R11();
                                break;

                            case "U_OUTIN1_22_ON_MIN":
                            case "U_OUTIN1_22_ON_MAX":
                            case "U_OUTIN2_22_ON_MIN":
                            case "U_OUTIN2_22_ON_MAX":
                            case "U_OUTIN3_22_ON_MIN":
                            case "U_OUTIN3_22_ON_MAX":
                            case "U_OUTIN1_22_OFF_MIN":
                            case "U_OUTIN1_22_OFF_MAX":
                            case "U_OUTIN2_22_OFF_MIN":
                            case "U_OUTIN2_22_OFF_MAX":
                            case "U_OUTIN3_22_OFF_MIN":
                            case "U_OUTIN3_22_OFF_MAX":
                                if (verDPS >= 6) U_OUTIN_22();
                                break;

                            case "U_OUTIN1_28_ON_MIN":
                            case "U_OUTIN1_28_ON_MAX":
                            case "U_OUTIN2_28_ON_MIN":
                            case "U_OUTIN2_28_ON_MAX":
                            case "U_OUTIN3_28_ON_MIN":
                            case "U_OUTIN3_28_ON_MAX":
                            case "U_OUTIN1_28_OFF_MIN":
                            case "U_OUTIN1_28_OFF_MAX":
                            case "U_OUTIN2_28_OFF_MIN":
                            case "U_OUTIN2_28_OFF_MAX":
                            case "U_OUTIN3_28_OFF_MIN":
                            case "U_OUTIN3_28_OFF_MAX":
                                if (verDPS < 6) U_OUTIN_28();
                                break;
                            case "U_OUTIN1_20_ON_MIN":
                            case "U_OUTIN1_20_ON_MAX":
                            case "U_OUTIN2_20_ON_MIN":
                            case "U_OUTIN2_20_ON_MAX":
                            case "U_OUTIN3_20_ON_MIN":
                            case "U_OUTIN3_20_ON_MAX":
                            case "U_OUTIN1_20_OFF_MIN":
                            case "U_OUTIN1_20_OFF_MAX":
                            case "U_OUTIN2_20_OFF_MIN":
                            case "U_OUTIN2_20_OFF_MAX":
                            case "U_OUTIN3_20_OFF_MIN":
                            case "U_OUTIN3_20_OFF_MAX":
                                if (verDPS >= 6) U_OUTIN_20();
                                break;


                            case "U_OUTIN1_24_ON_MIN":
                            case "U_OUTIN1_24_ON_MAX":
                            case "U_OUTIN2_24_ON_MIN":
                            case "U_OUTIN2_24_ON_MAX":
                            case "U_OUTIN3_24_ON_MIN":
                            case "U_OUTIN3_24_ON_MAX":
                            case "U_OUTIN1_24_OFF_MIN":
                            case "U_OUTIN1_24_OFF_MAX":
                            case "U_OUTIN2_24_OFF_MIN":
                            case "U_OUTIN2_24_OFF_MAX":
                            case "U_OUTIN3_24_OFF_MIN":
                            case "U_OUTIN3_24_OFF_MAX":
                                if (verDPS < 6) U_OUTIN_24();
                                break;
                        }
                    }

                }
                finally { Tester_Close(); }
            }
            //#####################################################################################################
            private static bool CekejDeska()
            {
                // Routes the fixture, takes one reading in MNastav mode _4, and reports a fitted
                // board when the reading is below 20. There is no retry or settle wait. Example:
                // 15 gives true, while 20 gives false because the bound is strict.
                double S;
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._2, MUX5._7, MUX6._5, MUX7._7); 
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(MERVST._4, 0);

                MCti(out S);

                return S < 20;
            }
            #endregion

            #region // Testy
            //#####################################################################################################
            //IKL test
            //#####################################################################################################
            private static void IKL()
            {
                // Clears the switch word, sets every MUX selector to _7, calls ZNastav(2.8, 2.8),
                // and lets CekejNaIntervalPrumerMin produce the value. The value is stored to both
                // IKL_MIN and IKL_MAX. Parametry calls this only when verDPS is 6 or more.
                string IKLn = "IKL_MIN";
                double IKL = 0.0;

                BINNastav((ushort)0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._5, 0);

                ZNastav(2.8, 2.8);

                CekejNaIntervalPrumerMin(IKLn, out IKL, 3, 100, 5000, 500);


                frm.Uloz_do_table(IKLn, IKL.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", IKL.ToString(), 3);
            }

            //#####################################################################################################
            //UMB1
            //#####################################################################################################
            private static void U_MB1()
            {
                // Same pattern as IKL, but in MNastav mode _1, with the first DMUX selector at 6
                // and 3000 passed in place of 5000.
                string U_MB1n = "U_MB1_MIN";
                double U_MB1 = 0.0;

                BINNastav((ushort)0);
                MUXNastav(MUX0._3, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST._1, 0);

                ZNastav(2.8, 2.8);

                CekejNaIntervalPrumerMin(U_MB1n, out U_MB1, 3, 100, 3000, 500);


                frm.Uloz_do_table(U_MB1n, U_MB1.ToString(), 3);
                frm.Uloz_do_table("U_MB1_MAX", U_MB1.ToString(), 3);
            }

            //#####################################################################################################
            //UOUT EXTERNI
            //#####################################################################################################
            private static void U_OUT_EXT()
            {
                // Produces all twelve U_OUT*_EXT rows in one call. In the OFF phase, one reference
                // reading U_Of is taken first. Then, for each of the three optos (selected by the
                // first DMUXNastav argument 0, 1 or 2), a reading U_Oy is taken with MUX0 and MUX6
                // switched, and U_Of − U_Oy is stored. In the ON phase, the switch word changes
                // and the raw reading is stored without subtraction.
                string U_OEn = "U_OUT1_EXT_OFF_MIN";
                double U_Of = 0.0, U_Oy = 0.0, U_OUT = 0.0;
                // Settle time in ms before every reading in this method.
                int sp = 100;

                //OPTO A: velikost 0201
                BINNastav((ushort)0);
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST._1, 0);

                // The second argument is 0.0 here, where IKL, U_MB1 and U_OUT_IN_ZO pass 2.8.
                ZNastav(2.8, 0.0);


                wait.ms(sp); 
                // Reference reading, taken once and reused for all three OFF results.
                MCti(out U_Of);

                MUXNastav(MUX0._2, MUX1._7, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._7, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);

                wait.ms(sp);
                MCti(out U_Oy);

                // Example: U_Of = 2.80 and U_Oy = 0.15 store 2.65, and the same difference goes to
                // both the MIN and MAX rows.
                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OEn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT1_EXT_OFF_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO B: velikost 0402
                U_OEn = "U_OUT2_EXT_OFF_MIN";

                // Only the first DMUX argument changes, and the MUX routing stays as set for opto
                // A, so U_Of still serves as the reference.
                DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OEn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT2_EXT_OFF_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO C: velikost 0603
                U_OEn = "U_OUT3_EXT_OFF_MIN";

                DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OEn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT3_EXT_OFF_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //spuštìní optočlenù na svìtlo
                //OPTO A: velikost 0201
                U_OEn = "U_OUT1_EXT_ON_MIN";

                MUXNastav(MUX0._3, MUX1._7, MUX2._7, MUX3._7, MUX4._7, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // From here on, the stored value is U_Oy itself rather than a difference from
                // U_Of.
                BINNastav((ushort)112);
                wait.ms(sp);
                MCti(out U_Oy);

                frm.Uloz_do_table(U_OEn, U_Oy.ToString(), 3);
                frm.Uloz_do_table("U_OUT1_EXT_ON_MAX", U_Oy.ToString(), 3);
                //-------------------------------
                //OPTO B: velikost 0402
                U_OEn = "U_OUT2_EXT_ON_MIN";

                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                frm.Uloz_do_table(U_OEn, U_Oy.ToString(), 3);
                frm.Uloz_do_table("U_OUT2_EXT_ON_MAX", U_Oy.ToString(), 3);
                //-------------------------------
                //OPTO C: velikost 0603
                U_OEn = "U_OUT3_EXT_ON_MIN";

                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                frm.Uloz_do_table(U_OEn, U_Oy.ToString(), 3);
                frm.Uloz_do_table("U_OUT3_EXT_ON_MAX", U_Oy.ToString(), 3);
            }

            //#####################################################################################################
            //UOUT z INT optoclen s reg 3K3 hradlem
            //#####################################################################################################
            private static void U_OUT_IN_ZO()
            {
                // Produces all eighteen U_OUT*_IN*_ZO rows: three switch words, one per input,
                // times three optos. The reference U_Of is read once under the first switch word
                // and reused for all nine differences, including those taken after the word
                // changes. Each switch word depends on verDPS, so the board version must be known
                // before this runs.
                string U_OINn = "U_OUT1_IN1_ZO_MIN";
                double U_Of = 0.0, U_Oy = 0.0, U_OUT = 0.0;
                int sp = 100;

                //OPTO A: velikost 0201
                BINNastav((ushort)(verDPS >= 6 ? 258 : 3));
                MUXNastav(MUX0._7, MUX1._7, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._2, MUX7._7);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(MERVST._1, 0);

                ZNastav(2.8, 2.8);

                wait.ms(sp);
                // Reference reading for every result this method stores.
                MCti(out U_Of);

                // Unlike U_OUT_EXT, DMUXNastav is not repeated here, so the opto A selection from
                // above stays in force.
                MUXNastav(MUX0._2, MUX1._7, MUX2._7, MUX3._7, MUX4._3, MUX5._7, MUX6._7, MUX7._7);

                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT1_IN1_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO B: velikost 0402
                U_OINn = "U_OUT2_IN1_ZO_MIN";
                DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT2_IN1_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO C: velikost 0603
                U_OINn = "U_OUT3_IN1_ZO_MIN";
                DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT3_IN1_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO A: velikost 0201
                //zmìna nastaveni hradl
                U_OINn = "U_OUT1_IN2_ZO_MIN";
                // Moving to the second input changes only the switch word and sets the opto
                // selector back to A. The MUX routing from the first step remains.
                BINNastav((ushort)(verDPS >= 6 ? 260 : 5));
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT1_IN2_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO B: velikost 0402
                U_OINn = "U_OUT2_IN2_ZO_MIN";
                DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT2_IN2_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO C: velikost 0603
                U_OINn = "U_OUT3_IN2_ZO_MIN";
                DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT3_IN2_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO A: velikost 0201
                //zmìna nastaveni hradl
                U_OINn = "U_OUT1_IN3_ZO_MIN";
                // Third input, with the same steps as the second.
                BINNastav((ushort)(verDPS >= 6 ? 264 : 9));
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT1_IN3_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO B: velikost 0402
                U_OINn = "U_OUT2_IN3_ZO_MIN";
                DMUXNastav(1, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT2_IN3_ZO_MAX", U_OUT.ToString(), 3);
                //-------------------------------
                //OPTO C: velikost 0603
                U_OINn = "U_OUT3_IN3_ZO_MIN";
                DMUXNastav(2, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(sp);
                MCti(out U_Oy);

                // Last result. The method does not reset the fixture afterwards, so whatever test
                // runs next starts from this routing.
                U_OUT = U_Of - U_Oy;
                frm.Uloz_do_table(U_OINn, U_OUT.ToString(), 3);
                frm.Uloz_do_table("U_OUT3_IN3_ZO_MAX", U_OUT.ToString(), 3);
            }

            #endregion
        }
    }
}
