/*
 * Runs one test session for the board. Parametry opens the tester, checks the protective cover,
 * detects the transformer variant and matches it against the selected assembly id. It then walks
 * the grid rows chosen for testing and dispatches each parameter name to the method that measures
 * and stores it. The measurement methods share the static fields and the hardware routing with the
 * rest of the partial class. They do not reset the hardware afterwards; the finally block in
 * Parametry brings the source, BIN word and multiplexers back to a rest state and closes the
 * tester. Test_krytu and JeTrafo230 act as preconditions and throw to abort the session.
 */
using System;
using System.Data;
using System.Linq;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class JBZ04
        {
            /// <summary>
            /// Aborts by exception when the cover test, the mains-switch check in JeTrafo230 or the
            /// assembly check fails. Those exceptions, and any thrown by a measurement, still pass
            /// through the finally block on their way out.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, the empty filter string selects every row.
                    DataRow[] k = dt.Select((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");

                    // With no selected rows, no tester session is started and no parameter is
                    // measured.
                    if ((k == null) || k.Length.Equals(0)) return;

                    Tester_Open("PPZ208", 10);
                    
                    Test_krytu();

                    // trafo230 must be set before the loop, because UTR_MB6_230_120 chooses its
                    // BIN word from it.
                    trafo230 = JeTrafo230();
                    MonitorPrint("\r\nRozpoznáno trafo " + ((trafo230) ? "230" : "120") + "V");
                    int sestava = frm.id_sestava;
                    // The detected transformer must match the assembly id: 598 for 230 V and 621
                    // for 120 V. For example, a 230 V detection with id 621 throws, and no
                    // parameter is measured.
                    if (trafo230)
                    { if (!sestava.Equals(598)) throw new Exception("S 230V trafem lze otestovat jen ID_SESTAVA=598"); }
                    else
                    { if (!sestava.Equals(621)) throw new Exception("Se 120V trafem lze otestovat jen ID_SESTAVA=621"); }

                    foreach (DataRow r in k)
                    {
                        string par = r["PARAMETR"].ToString();
                        // Empty names are skipped, and so are names for which Namereno already
                        // returns a value. Each measurement stores several names at once (a
                        // _MIN/_MAX pair, or two pairs for U_MB5), so this check stops a method
                        // from running again for the other names in its group, provided Namereno
                        // reflects what Uloz_do_table stored.
                        if (string.IsNullOrEmpty(par) || !string.IsNullOrEmpty(Namereno(par)))
                    	{
                    		continue;
                    	}

                        frm.Blikej_gridem(par);
                        // A name matching no case is left unmeasured without an error. Several
                        // case groups share one method because that method stores all of those
                        // names, for example U_MB5 covering both the U_MB5 and the UZ_MB5 limits.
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
                            case "IKL_MB6_MIN":
                            case "IKL_MB6_MAX":
                                IKL_MB6();
                                break;
                            case "U_MB22_MIN":
                            case "U_MB22_MAX":
                                U_MB22();
                                break;
                            case "UZ_MB22_MIN":
                            case "UZ_MB22_MAX":
                                UZ_MB22();
                                break;
                            case "U_MB11_MIN":
                            case "U_MB11_MAX":
                                U_MB11();
                                break;
                            case "IZKR_MB22_MIN":
                            case "IZKR_MB22_MAX":
                                IZKR_MB22();
                                break;
                            case "IZKR15-16_MB22_MIN":
                            case "IZKR15-16_MB22_MAX":
                                IZKR15_16_MB22();
                                break;
                            case "IZKR16-20_MB22_MIN":
                            case "IZKR16-20_MB22_MAX":
                                IZKR16_20_MB22();
                                break;
                            case "IZ_MB22_MIN":
                            case "IZ_MB22_MAX":
                            case "UZ_MB11_MIN":
                            case "UZ_MB11_MAX":
                                IZ_MB22_UZ_MB11();
                                break;
                            case "dU_MB11-15_MIN":
                            case "dU_MB11-15_MAX":
                                dU_MB11_15();
                                break;
                            case "dU_MB15-16_MIN":
                            case "dU_MB15-16_MAX":
                                dU_MB15_16();
                                break;
                            case "dU_MB16-20_MIN":
                            case "dU_MB16-20_MAX":
                                dU_MB16_20();
                                break;
                            case "U_MB2_MIN":
                            case "U_MB2_MAX":
                                U_MB2();
                                break;
                            case "UZ_MB2_MIN":
                            case "UZ_MB2_MAX":
                                UZ_MB2();
                                break;
                            case "U_MB25_MIN":
                            case "U_MB25_MAX":
                                U_MB25();
                                break;
                            case "UZ_MB25_MIN":
                            case "UZ_MB25_MAX":
                                UZ_MB25();
                                break;
                            case "U_MB26_MIN":
                            case "U_MB26_MAX":
                                U_MB26();
                                break;
                            case "UZ_MB26_MIN":
                            case "UZ_MB26_MAX":
                                UZ_MB26();
                                break;
                            case "U_MB7_MIN":
                            case "U_MB7_MAX":
                                U_MB7();
                                break;
                            case "UZ_MB7_MIN":
                            case "UZ_MB7_MAX":
                                UZ_MB7();
                                break;
                            case "U_MB13_MIN":
                            case "U_MB13_MAX":
                                U_MB13();
                                break;
                            case "U_MB14_MIN":
                            case "U_MB14_MAX":
                                U_MB14();
                                break;
                            case "U_MB24_MIN":
                            case "U_MB24_MAX":
                                U_MB24();
                                break;
                            case "IZ_MB24_MIN":
                            case "IZ_MB24_MAX":
                                IZ_MB24();
                                break;
                            case "dUZ_MB26-7_MIN":
                            case "dUZ_MB26-7_MAX":
                                dUZ_MB26_7();
                                break;
                            case "dUZ_MB7-24_MIN":
                            case "dUZ_MB7-24_MAX":
                                dUZ_MB7_24();
                                break;
                            case "IZKR_MB24_MIN":
                            case "IZKR_MB24_MAX":
                                IZKR_MB24();
                                break;
                            case "U_MB7_12_OFF_MIN":
                            case "U_MB7_12_OFF_MAX":
                            case "U_MB7_12_ON_MIN":
                            case "U_MB7_12_ON_MAX":
                                U_MB7_12();
                                break;
                            case "U_MB7_10_OFF_MIN":
                            case "U_MB7_10_OFF_MAX":
                            case "U_MB7_10_ON_MIN":
                            case "U_MB7_10_ON_MAX":
                                U_MB7_10();
                                break;
                            case "U_MB5_MIN":
                            case "U_MB5_MAX":
                            case "UZ_MB5_MIN":
                            case "UZ_MB5_MAX":
                                U_MB5();
                                break;
                            case "I_MB8_MIN":
                            case "I_MB8_MAX":
                            case "U_MB8_MIN":
                            case "U_MB8_MAX":
                                I_MB8_U_MB8();
                                break;
                            case "UTR_MB6_MIN":
                            case "UTR_MB6_MAX":
                                UTR_MB6_230_120();
                                break;
                        }

                    }

                }
                finally
                {
                    
                    // This runs after normal completion, an early return or an exception. In each
                    // of these cases the source goes to zero before the BIN word is cleared and
                    // the routing is parked, and a 1000 ms wait precedes Tester_Close.
                    ZNastav(0d, 0d);
                    BINNastav(0);
                    MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M1, MUX5.M7, MUX6.M2, MUX7.M7);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    
                    wait.ms(1000);
                    Tester_Close();
                }

            }

            #region pomocné funkce

            /// <summary>
            /// Reads the cover contact over the MUX3.M3 route with DMUX 4 on the fourth channel. It
            /// throws only when the reading lies strictly between 2.5 and 2.9: for example, 2.7
            /// aborts, while 0.2 or 3.1 pass and print the OK message.
            /// </summary>
            static void Test_krytu()
            { //Test kontaktů zakrytí (kryt zakrytý spojuje GND s A1DO)
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M3, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                // The 300 ms wait lets the routing settle before a single MCti reading; no
                // averaging is done here.
                wait.ms(300);
                double U1;
                MCti(out U1);
                if ((U1 > 2.5) && (U1 < 2.9)) throw new Exception("DPS není zakrytá ochranným krytem");
                else MonitorPrint("\r\nTest zakrytí ochranným krytem OK");
            }

            /// <summary>
            /// Detects the transformer from one reading taken 3000 ms after setting the source to 0
            /// with 12.0 as the second argument and BIN word 768. A reading below 3 throws. A
            /// reading strictly between 4.0 and 6.0 returns true. Anything else, such as 3.5 or
            /// 7.0, returns false and selects the 120 V path.
            /// </summary>
            static bool JeTrafo230()
            {
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R, 0);
                ZNastav(0d, 12.0);
                BINNastav(768); //přepneme GND na SM a SM do OFF
                wait.ms(3000);
                double U1;
                MCti(out U1);
                BINNastav(0); //Závadu zastavíme poté co se něco naměří
                // The BIN word is already cleared at this point, so the exception leaves the
                // outputs at 0.
                if (U1 < 3) throw new Exception("Síťový přepínač není ON");
                return ((U1 > 4.0) && (U1 < 6.0));   //Napětí na D5 (U1) je dost nízké pro indikaci 230V trafa
            }



            /// <summary>
            /// Set up differently from the other measurements. All multiplexers are at M7, the
            /// meter range is MERVST.R_MB7, no BINNastav(0) comes before the setup, the wait is
            /// 3000 ms, and CtiPrumer gets 1000 in place of timeOut.
            /// </summary>
            static void IKL_MB6()
            {
                string nazev1 = "IKL_MB6_MIN";
                double namereno = 0;
                //MB5 zapojen do MB7
                MUXNastav(MUX0.M7, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M7, MUX7.M7);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.R_MB7, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16);  //zapneme zdroj
                wait.ms(3000);
                CtiPrumer(out namereno, takt_ms, 1000);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("IKL_MB6_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Routes MUX0.M3 with DMUX 3 on the first channel and 2 on the seventh. It then reads
            /// once, 1000 ms after switching on the 9 V source.
            /// </summary>
            static void U_MB22()
            {
                string nazev1 = "U_MB22_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(3, 0, 0, 0, 0, 0, 2, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(16); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("U_MB22_MAX", namereno.ToString(), 3);

            }

            /// <summary>
            /// Identical to U_MB22 except for BIN word 17 (16 plus 1) instead of 16. That single
            /// bit is the only difference in code between the two measurements.
            /// </summary>
            static void UZ_MB22()
            {
                string nazev1 = "UZ_MB22_MIN";
                double namereno = 0;
                BINNastav(0);
                MUXNastav(MUX0.M3, MUX1.M7, MUX2.M7, MUX3.M7, MUX4.M7, MUX5.M7, MUX6.M2, MUX7.M7);
                DMUXNastav(3, 0, 0, 0, 0, 0, 2, 0);
                MNastav(MERVST.R, 0); //nastavení rozsahu param PEL
                ZNastav(9d, 0); //nastavíme 9V a bez proudu
                BINNastav(17); //zapneme zdroj
                wait.ms(1000);
                CtiPrumer(out namereno, takt_ms, timeOut);
                frm.Uloz_do_table(nazev1, namereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB22_MAX", namereno.ToString(), 3);
            }

            #endregion
        }
    }
}
