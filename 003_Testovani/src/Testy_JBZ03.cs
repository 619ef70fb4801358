/*
 * Runs the automatic JBZ03 test sequence against the results grid. Parametry opens the tester,
 * checks the protective cover, and checks the detected transformer against the selected assembly
 * ID. It then walks the rows to be tested and dispatches each parameter name to a measuring
 * routine. Each measuring routine sets the BIN word, the MUX and DMUX routing, the measuring mode
 * and the source, waits for the board to settle, reads through CtiPrumer and writes the result
 * under both its _MIN and _MAX names. A finally block in Parametry returns every output to a rest
 * state and closes the tester after success, after an early return and after any exception from
 * the checks or routines.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class JBZ03
        {
            #region ----------Testy----------

            /// <summary>
            /// Projde tabulku a testuje jen zadané parametry podle zadaného specifického čísla sestavy
            /// </summary>
            public static void Parametry()
            {
                // The grid's DataSource must be a DataTable, or the cast throws. The cast sits
                // before the try, so a failure here skips the finally block and Tester_Close.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    //Automaticky testuj jen zaškrtnuté zkoušky, proveď pro ně i měření
                    DataRow[] ZkouskyKTestovani = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block below, so the outputs are reset
                    // and Tester_Close is called on this path too.
                    if (ZkouskyKTestovani == null || ZkouskyKTestovani.Length.Equals(0)) return;

                    // From here on, any exception leaves through the finally block, which
                    // de-energises the board before closing the tester.
                    Tester_Open("PPZ207", 10);

                    // Test_krytu throws when the cover is missing, which ends the run before the
                    // transformer check and before any parameter is measured.
                    Test_krytu();

                    //Vyber trafo na desce podle zvolené sestavy
                    trafo230 = JeTrafo230();
                    MonitorPrint("\r\nRozpoznáno trafo " + (trafo230 ? "230" : "120") + "V");
                    int sestava = frm.id_sestava; //Při každé změně sestavy upravit i podmínku zde
                    // Each transformer accepts exactly one assembly ID: 230 V needs 592 and 120 V
                    // needs 596. A mismatch throws, so the loop never runs for the wrong
                    // combination.
                    if (trafo230)
                    {
                        if (!sestava.Equals(592)) throw new Exception("S 230V trafem lze otestovat jen ID_SESTAVA=592");
                    }
                    else
                    {
                        if (!sestava.Equals(596)) throw new Exception("Se 120V trafem lze otestovat jen ID_SESTAVA=596");
                    }


                    // Rows are visited in the order Select returned them. A single routine may
                    // fill several rows, not only the one being visited.
                    foreach (DataRow pZkouska in ZkouskyKTestovani)
                    {
                        String parametr = pZkouska["PARAMETR"].ToString();

                        // prázdné nebo je vyplněn NAMERENO z importu neboz grafu
                        if (String.IsNullOrEmpty(parametr) || !String.IsNullOrEmpty(Namereno(parametr)))
                        {
                            continue;
                        }

                        // SPOJKA DÁLE POKUD ZKOUŠKA NENÍ BLOKOVÁNA A NENÍ VYPLNĚNA NAMÁŘENO

                        frm.Blikej_gridem(parametr);

                        // Names are matched exactly and case-sensitively. Several names map to one
                        // routine, and any name not listed falls to default and stays unmeasured.
                        switch (parametr)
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
                            // These four names share one case because IZ_MB22_UZ_MB11 takes both
                            // readings in one powered session and writes all four rows.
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
                            case "dUZ_MB7-13_MIN":
                            case "dUZ_MB7-13_MAX":
                                dUZ_MB7_13();
                                break;
                            case "dUZ_MB13-14_MIN":
                            case "dUZ_MB13-14_MAX":
                                dUZ_MB13_14();
                                break;
                            case "dUZ_MB24-14_MIN":
                            case "dUZ_MB24-14_MAX":
                                dUZ_MB24_14();
                                break;
                            case "IZKR_MB24_MIN":
                            case "IZKR_MB24_MAX":
                                IZKR_MB24();
                                break;
                            case "U_MB7_7,3_MIN":
                            case "U_MB7_7,3_MAX":
                            case "U_MB7_7,7_MIN":
                            case "U_MB7_7,7_MAX":
                                U_MB7_73_77();
                                break;
                            case "U_MB5_MIN":
                            case "U_MB5_MAX":
                            case "UZ_MB5_MIN":
                            case "UZ_MB5_MAX":
                                U_MB5();
                                break;
                            case "U_MB8_MIN":
                            case "U_MB8_MAX":
                            case "UT_MB8_MIN":
                            case "UT_MB8_MAX":
                                U_MB8();
                                break;
                            case "UTR_MB6_MIN":
                            case "UTR_MB6_MAX":
                                UTR_MB6_230_120();
                                break;
                            default:
                                break;
                        }//switch
                    }
                }//try
                finally
                {
                    // The reset order is: source to 0, BIN to 0, MUX to a fixed rest routing,
                    // every DMUX value to 0, then a one-second pause before Tester_Close.
                    ZNastav(0, 0);
                    BINNastav(0);
                    MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.BCP55_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    wait.ms(1000);
                    Tester_Close();
                }
            }

            /// <summary>
            /// Zjištění, zda je DPS zakrytá
            /// </summary>
            private static void Test_krytu()
            {
                // The cover check routes BCP55_2 to MUX3 with DMUX3 set to 4.
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.BCP55_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0);      //Zdroj ON
                // Only a 300 ms wait separates the routing from the single reading. No source
                // value is set in this method.
                wait.ms(300);
                double voltage;
                MCti(out voltage);
                // Only a reading strictly between 2.5 and 2.9 counts as an uncovered board: 2.7
                // throws, while 2.4 or 3.0 passes and is logged as OK.
                if (voltage > 2.5 && voltage < 2.9) throw new Exception("DPS není zakrytá ochranným krytem");
                MonitorPrint("\r\nTest zakrytí ochranným krytem OK");
            }

            /// <summary>
            /// Je na desce osazeno 230V trafo?
            /// </summary>
            /// <returns></returns>
            private static bool JeTrafo230()
            {
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0);      //Zdroj ON
                // Here the 12 goes into the second ZNastav argument, while the measuring routines
                // put their value into the first.
                ZNastav(0, 12);
                BINNastav(0x300); //Síťový přepínač ON
                // A three-second settle follows the 0x300 BIN word before the single MCti reading
                // is taken.
                wait.ms(3000);
                double voltage;
                MCti(out voltage);
                // BIN is cleared before the reading is judged, so the 0x300 word is removed
                // whether the method returns or throws.
                BINNastav(0);
                // Below 3 throws. From 3 up to 4, and from 6 upward, the result is false and means
                // 120 V. Only readings strictly between 4 and 6 give true: 5.1 returns true, while
                // 3.5 or 6.0 returns false.
                if (voltage < 3) throw new Exception("Síťový přepínač není ON");
                return (voltage > 4 && voltage < 6);
            }

            /// <summary>
            /// Svítí D11?
            /// </summary>
            private static void IKL_MB6()
            {
                string parametr = "IKL_MB6_MIN";
                double meznamereno = 0;
                // Every MUX is set to Z57_2 and every DMUX value to 0, with the bat_RG_V mode
                // instead of the zdroj_RG_V used by the later routines.
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.Z57_2, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.bat_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                // BIN 0x10 is written without first being cleared to 0, unlike the routines that
                // follow.
                BINNastav(0x10);
                wait.ms(3000);
                // This routine waits 3000 ms and passes a fixed 1000 to CtiPrumer, where the later
                // routines wait 1000 ms and pass the shared timeOut.
                CtiPrumer(out meznamereno, takt_ms, 1000);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("IKL_MB6_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Change regulator voltage output
            /// </summary>
            private static void U_MB22()
            {
                string parametr = "U_MB22_MIN";
                double meznamereno = 0;
                // BIN is cleared first and set again only after the routing, mode and source are
                // in place. Every routine from here down keeps this order.
                BINNastav(0);
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                // U_MB22 and UZ_MB22 use identical MUX and DMUX routing, with DMUX0 at 3 and DMUX6
                // at 2.
                DMUXNastav(3, 0, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("U_MB22_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Change zenner output
            /// </summary>
            private static void UZ_MB22()
            {
                string parametr = "UZ_MB22_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(3, 0, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                // Only this BIN word, 0x11 instead of the 0x10 in U_MB22, makes this routine
                // measure something different from U_MB22.
                BINNastav(0x11);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB22_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Napětí na sběrači
            /// </summary>
            private static void U_MB11()
            {
                string parametr = "U_MB11_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                // U_MB11 differs from U_MB22 only in the first DMUX value, 1 instead of 3.
                DMUXNastav(1, 0, 0, 0, 0, 0, 2, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("U_MB11_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Proud kolektorem jednoho z Q5-Q10 vyjádřený jako úbytek napětí na D11
            /// </summary>
            private static void IZKR_MB22()
            {
                string parametr = "IZKR_MB22_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // IZKR_MB22, IZKR15_16_MB22 and IZKR16_20_MB22 share this routing, with BCP54_2 on
                // MUX5 and MP425_S on MUX7, and the same division by 10. Only their BIN word
                // differs.
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.BCP54_2, Tester.MUX6.Z57_2, Tester.MUX7.MP425_S);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x12);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                // The reading is divided by 10 before storing, so a read value of 0.35 is stored
                // as 0.035.
                double ic = meznamereno / 10;
                frm.Uloz_do_table(parametr, ic.ToString(), 3);
                frm.Uloz_do_table("IZKR_MB22_MAX", ic.ToString(), 3);
            }

            /// <summary>
            /// Proud kolektorem C1 nebo C2 vyjádřený jako úbytek napětí na D6 nebo D7
            /// </summary>
            private static void IZKR15_16_MB22()
            {
                string parametr = "IZKR15-16_MB22_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.BCP54_2, Tester.MUX6.Z57_2, Tester.MUX7.MP425_S);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                // Apart from this BIN word, the routine is identical to IZKR_MB22, including the
                // scaling below.
                BINNastav(82);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                double ic = meznamereno / 10;
                frm.Uloz_do_table(parametr, ic.ToString(), 3);
                frm.Uloz_do_table("IZKR15-16_MB22_MAX", ic.ToString(), 3);
            }

            /// <summary>
            /// Proud kolektorem Q15 vyjádřený jako úbytek napětí na D11
            /// </summary>
            private static void IZKR16_20_MB22()
            {
                string parametr = "IZKR16-20_MB22_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.BCP54_2, Tester.MUX6.Z57_2, Tester.MUX7.MP425_S);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                // Again only the BIN word separates this routine from the other two IZKR routines.
                BINNastav(0x92);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                double ic = meznamereno / 10;
                frm.Uloz_do_table(parametr, ic.ToString(), 3);
                frm.Uloz_do_table("IZKR16-20_MB22_MAX", ic.ToString(), 3);
            }

            /// <summary>
            /// Proud protekajici Zenner MB22, napeti na sberaci MB11 (reference diody_MB22_12-20)
            /// </summary>
            private static void IZ_MB22_UZ_MB11()
            {
                string parametr = "IZ_MB22_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.BCP54_2, Tester.MUX6.Z57_2, Tester.MUX7.MP425_S);
                // The first reading uses the IZKR routing plus a 2 on the last DMUX channel.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x11);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                // The first reading is divided by 165 before storing, so 1.65 becomes 0.01.
                double izmb22 = meznamereno / 165;
                frm.Uloz_do_table(parametr, izmb22.ToString(), 3);
                frm.Uloz_do_table("IZ_MB22_MAX", izmb22.ToString(), 3);

                // The second part keeps the source at 9 and BIN at 0x11 from above. It changes
                // only the MUX and DMUX routing and then waits 300 ms instead of 1000 ms.
                parametr = "UZ_MB11_MIN";
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(1, 0, 0, 0, 0, 0, 3, 0);
                wait.ms(300);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                // The UZ_MB11 value is stored as read, without the division applied to IZ_MB22.
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB11_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Rozdíl UZ(MB22) a napětí na C1A ... v zenneru může být iZ=90mA!!!
            /// </summary>
            private static void dU_MB11_15()
            {
                string parametr = "dU_MB11-15_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // The three dU routines all use BIN 0x11 and keep MUX6 at Z57_2. They differ only
                // in which of MUX0 and MUX1 carries LED_K or BCP557C, and in the first two DMUX
                // values.
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.BCP557C, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.Z57_2, Tester.MUX7.Z57_2);
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x11);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("dU_MB11-15_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Rozdíl napetí na C1A... a C2A... , zde nic nepozakrývat, je to při nesvítícíc LED, tj solar je "noční"
            /// </summary>
            private static void dU_MB15_16()
            {
                string parametr = "dU_MB15-16_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // MUX0 and MUX1 are swapped here compared with dU_MB11_15 and dU_MB16_20, and
                // DMUX0 is 2.
                MUXNastav(Tester.MUX0.BCP557C, Tester.MUX1.LED_K, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.Z57_2, Tester.MUX7.Z57_2);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x11);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("dU_MB15-16_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Rozdíl napetí na C1A... a C2A... , zde se nic nepřikrývá, je to nesvítící LED
            /// </summary>
            private static void dU_MB16_20()
            {
                string parametr = "dU_MB16-20_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.BCP557C, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.Z57_2, Tester.MUX7.Z57_2);
                // Same MUX routing as dU_MB11_15, with DMUX values 2 and 1 on the first two
                // channels.
                DMUXNastav(2, 1, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x11);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("dU_MB16-20_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// U1
            /// </summary>
            private static void U_MB2()
            {
                string parametr = "U_MB2_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // LED_K sits on MUX2 here rather than MUX0, with all DMUX values 0 and BIN 0x10.
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.LED_K, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("U_MB2_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Napětí na 1kOhm v bázi Q17, proud Zenneru je proud Q17
            /// </summary>
            private static void UZ_MB2()
            {
                string parametr = "UZ_MB2_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // The first routing puts BCP594 on MUX4 with DMUX4 at 1 while the source and BIN
                // 0x10 are applied.
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.BCP594, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                // MUX4 switches to BCP55_2 immediately after BIN is set, with no wait in between.
                // The DMUX setting from above is kept.
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.BCP55_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                wait.ms(300);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                // This first reading checks the supply. Outside the window from 8.95 to 9.05, the
                // source is reset to KalibraceU(9, reading, 0.2). For example, 9.02 leaves the
                // source unchanged, while 8.90 triggers the correction.
                if (meznamereno < 8.95 || meznamereno > 9.05) ZNastav(KalibraceU(9, meznamereno, 0.2), 0);
                // LED_K then moves to MUX2 for the value that is actually stored. The supply
                // reading above is never saved.
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.LED_K, Tester.MUX3.Z57_2, Tester.MUX4.BCP55_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB2_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Napetí na Kolektoru Q20
            /// </summary>
            private static void U_MB25()
            {
                string parametr = "U_MB25_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.LED_K, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                // U_MB25 is U_MB2 with the third DMUX value set to 1.
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("U_MB25_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Napetí v bazi Q20 (zdroj na GP4 lze odpojit, pokud stoupne Uce(sat), nebo kdyz iC<5mA Uce(sat)=0
            /// </summary>
            private static void UZ_MB25()
            {
                string parametr = "UZ_MB25_MIN";
                double meznamereno = 0;
                BINNastav(0);
                // UZ_MB25 follows the UZ_MB2 sequence step for step, including the 8.95 to 9.05
                // supply check and correction.
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.BCP594, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                MUXNastav(Tester.MUX0.LED_K, Tester.MUX1.Z57_2, Tester.MUX2.Z57_2, Tester.MUX3.Z57_2, Tester.MUX4.BCP55_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                wait.ms(300);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                if (meznamereno < 8.95 || meznamereno > 9.05) ZNastav(KalibraceU(9, meznamereno, 0.2), 0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.LED_K, Tester.MUX3.Z57_2, Tester.MUX4.BCP55_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                // This final routing is the only difference from UZ_MB2: DMUX2 is 1 as well as
                // DMUX4.
                DMUXNastav(0, 0, 1, 0, 1, 0, 0, 0);
                wait.ms(300);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("UZ_MB25_MAX", meznamereno.ToString(), 3);
            }

            /// <summary>
            /// Napětí na Emitoru T4
            /// </summary>
            private static void U_MB7()
            {
                string parametr = "U_MB7_MIN";
                double meznamereno = 0;
                BINNastav(0);
                MUXNastav(Tester.MUX0.Z57_2, Tester.MUX1.Z57_2, Tester.MUX2.LED_K, Tester.MUX3.Z57_2, Tester.MUX4.Z57_2, Tester.MUX5.Z57_2, Tester.MUX6.MP425_S, Tester.MUX7.Z57_2);
                // U_MB7 is U_MB25 with the third DMUX value raised from 1 to 2.
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.zdroj_RG_V, 0); //DMM, načti 9V (aktuální baterie)
                ZNastav(9, 0);
                BINNastav(0x10);
                wait.ms(1000);
                CtiPrumer(out meznamereno, takt_ms, timeOut);
                frm.Uloz_do_table(parametr, meznamereno.ToString(), 3);
                frm.Uloz_do_table("U_MB7_MAX", meznamereno.ToString(), 3);
            }
            #endregion
        }
    }
}
