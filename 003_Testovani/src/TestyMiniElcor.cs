/*
 * Runs tester checks for several miniElcor board and device variants, one nested class per
 * variant. Each class's Parametry takes rows from the grid's data table, opens the tester and
 * walks every parameter name that has no measured value yet. It sends each name to a test method,
 * and that method records its result through frm.Uloz_do_table. The keypad tests pick a
 * multiplexer channel per key, read a level and compare the resulting bitmask with the single bit
 * expected, retrying up to 100 times. The full check class powers the device with a calibrated
 * supply, waits for the communication head and talks to it over usbC1. Static flags such as
 * provedenZahrej and zkalibrovaneNapajeni live for one run and are cleared in each Parametry's
 * finally block.
 */
using System;
using System.Collections.Generic;
using PELMELIO;
using GenDB;
using Myarray;
using Tester;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using System.Linq;
using Ciselniky;
namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// TEST KLAVESNICE miniElcor2 KP06511
        /// </summary>
        public static partial class miniElcor_klav_KP06511
        {
            /// <summary>
            /// Builds a bitmask of active inputs: for channels 0 to 5 it selects channel i through
            /// DMUXNastav, reads the average level and sets bit i when the level counts as active.
            /// For example, active levels on channels 1 and 4 give 2 + 16 = 18, so the result
            /// ranges from 0 to 63.
            /// </summary>
            static byte Klavesy()
            {
                // Starts at 0 so that a pass with no active channel returns 0.
                byte key = 0;
                double Averlevel;

                for (int i = 0; i <= 5; i++)
                {
                    DMUXNastav((ushort)i, 7, 0, 0, 7, 7, 7, 7);
                    MCti(out Averlevel);
                    // The cast truncates toward zero, so a reading of 0.9 gives 0 and is not
                    // counted, while 1.2 gives 1 and sets the bit.
                    if ((int)Averlevel > 0)
                    {
                        key |= (byte)(1 << i);
                    }
                }
                return key;
            }
        } //miniElcor_klav_KP06511
        
        /// <summary>
        /// TEST KLAVESNICE miniElcor2 vendmtek HT3652
        /// </summary>
        public static class miniElcor_klav_vemmtec_HT3652
        {
            /// <summary>
            /// Set by Zahrej after the first prompt sound and cleared in Parametry's finally block,
            /// so the prompt plays once per run and again on the next run.
            /// </summary>
            static bool provedenZahrej;

            /// <summary>
            /// Selects the rows to test, opens the tester, prepares the board once through
            /// ZapniDeska and then sends each pending parameter to a keypad test. Tester_Close in
            /// finally runs even when a test throws or the operator stops the run.
            /// </summary>
            public static void Parametry()
            {
                // The cast requires the grid's DataSource to be a DataTable; any other object type
                // makes it throw InvalidCastException.
                System.Data.DataTable tabulka = (System.Data.DataTable)frm.grid.DataSource;
                try
                {    
                    //Testovane parametry 
                    #region Testovane parametry 
                    System.Data.DataRow[] testovaneparam = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // When the TESTUJ column is hidden, the empty filter selects every row;
                    // otherwise only rows with TESTUJ = 1 are taken. Returning here still runs the
                    // finally block.
                    if ((testovaneparam == null) || testovaneparam.Length.Equals(0)) return;
                    #endregion

                    //Otevřit  tester podle IDOperace a počtu testovaných param
                    Tester_Open("PPZ214", 10);
                    // Must run after Tester_Open and before any key test, because the key tests
                    // rely on the multiplexer and supply set up here.
                    ZapniDeska();

                    foreach (System.Data.DataRow parametr in testovaneparam)
                    {
                        string param = parametr["PARAMETR"].ToString();
                        // Names with an empty value or with a stored measurement are skipped, so a
                        // repeated run only tests what is still missing.
                        if (!string.IsNullOrEmpty(param) && string.IsNullOrEmpty(Namereno(param)))
                        {                          
                            frm.Blikej_gridem(param);  //blikne GRIDEM pro zobrazeni prubehu cteni param
                            // The index passed to each test picks both the label and the expected
                            // bit. F1 to F4 go to the four-key group and the arrows, ENTER and ESC
                            // to the six-key group. Unknown names fall to default and stay
                            // unmeasured.
                            switch (param)
                            {  
                                //  ################################################################################
                                // ###  PŘÍSTROJOVÉ PARAMETRY
                                //  ################################################################################
                                #region PŘÍSTROJOVÉ PARAMETRY
                                case "POLE":
                                // All three identification names share one call.
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;

                                case "VER_DPS":
                                    VER_DPS();
                                    break;

                                case "F1":
                                    // F1 is index 0, so the expected mask is 1; F4 is index 3 with
                                    // mask 8.
                                    TestKlavesnice2(0);
                                    break;
                                case "F2":
                                    TestKlavesnice2(1);
                                    break;
                                case "F3":
                                    TestKlavesnice2(2);
                                    break;
                                case "F4":
                                    TestKlavesnice2(3);
                                    break;
                                case "RIGHT":
                                    // RIGHT is index 0 of the six-key group, expected mask 1.
                                    TestKlavesnice1(0);
                                    break;
                                case "DOWN":
                                    TestKlavesnice1(1);
                                    break;
                                case "LEFT":
                                    TestKlavesnice1(2);
                                    break;
                                case "UP":
                                    TestKlavesnice1(3);
                                    break;
                                case "ENTER":
                                    TestKlavesnice1(4);
                                    break;
                                case "ESC":
                                    // ESC is index 5, expected mask 32.
                                    TestKlavesnice1(5);
                                    break;
                                #endregion
                                default: break;
                            }
                        }
                    }
                }
                finally
                {
                    // Clearing the flag here means the next Parametry call plays the prompt again.
                    provedenZahrej = false;
                    Tester_Close();
                }
            }

            //nastaveni pinu MUX DMUX, vypnuti vstupu MERVST stejnosm. napeti,
            //zapnuti kalibracniho rele, korekce napajeciho napeti
            static void ZapniDeska()
            {
                // Routes MUX0 to O3 and MUX6 to O2 and disables every other MUX. The 100 ms wait
                // lets the input, supply and relay settings take effect before the first key read.
                MUXNastav(MUX0.MUX0O3, MUX1.MUX1Ne, MUX2.MUX2Ne, MUX3.MUX3Ne, MUX4.MUX4Ne, MUX5.MUX5Ne, MUX6.MUX6O2, MUX7.MUX7Ne);    //pin 6
                MNastav(MERVST.OFF, 0);
                ZNastav(3, 0);
                wait.ms(100);
            }

            /// <summary>
            /// Tests one of the four keys F1 to F4, so klavesa must be 0 to 3 or the Label lookup
            /// throws. Each of up to 100 attempts waits 100 ms, reads the key's own channel and,
            /// when it is above 2.5, rescans all four keys. Only an exact single-key match counts,
            /// so holding two keys never passes. The final OK or ERR is stored under the key's
            /// label.
            /// </summary>
            static void TestKlavesnice2(int klavesa)
            {
                double Averlevel = 0;
                string[] Label = new string[] { "F1", "F2", "F3", "F4" };
                // The loop always runs at least once, so Result is OK or ERR by the time it is
                // stored.
                string Result = string.Empty;

                //zahraj hlasku pouze jednou
                Zahrej();

                //DIO piny nastaveny jako INPUT
                BINNastav(2);

                // The prompt names the key by the same label the grid uses.
                frm.textBoxResult.Text = "Podrž jen klávesu: " + Label[klavesa];   //vypise Label vytvoreny pro grid
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);

                const int maxPokusu = 100;   
                MonitorPrint("\r\nČekám na klávesu " + Label[klavesa] + ", MaxPokusu = (" + maxPokusu.ToString() + ")");
                // For example, klavesa 2 (F3) expects 1 << 2 = 4.
                byte binValue = (byte)(1 << klavesa);  //hodnota klavesy kterou ocekavame                    

                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {                  
                    // Checked on every attempt so the operator can stop the test during the
                    // roughly 10 s wait.
                    frm.DotazStopTest();
                    // Alternates the key's own picture with the common keypad picture to show
                    // which key to hold.
                    frm.CyklujImage("KL2_" + klavesa.ToString() + ".jpg", "KL12.jpg");
                    wait.ms(100);

                    // Reset on every attempt so that the stored result reflects the last attempt.
                    Result = "ERR";

                    // The expected key's channel is selected with all other arguments 0, the same
                    // setting Klavesy2 uses when it scans.
                    DMUXNastav((ushort)klavesa, 0, 0, 0, 0, 0, 0, 0);
                    MCti(out Averlevel);
                    // The comparison is strict, so a level of exactly 2.5 does not count as
                    // pressed.
                    if (Averlevel > 2.5)
                    {
                        // The rescan catches extra keys. For example, with F1 and F3 both held
                        // while F1 is expected, the mask is 5, not 1, so the attempt fails and the
                        // loop tries again.
                        byte binKlav = Klavesy2(); //<-------- CHCI 1 KLAVESU, DEFAULT = 15
                        if (binValue == binKlav)
                        {
                            Result = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            // Leaves the attempt loop at once with Result still OK, so the error
                            // sound below is skipped.
                            break;
                        } 
                        else 
                        {
                            Result = "ERR";
                        }
                    }

                    // Prints the attempt number as progress; it is not reached on the attempt that
                    // passes.
                    MonitorPrint((pokus + 1).ToString("0") + " ");

                } // for pokus

                // The error sound plays only after all 100 attempts fail; the OK sound has already
                // played on success.
                if (Result == "ERR") DB.Zahraj(DB.TypHlasky.Test_Chyba_vseobecna);
                
                frm.Uloz_do_table(Label[klavesa], Result);

            } //TestKlavesnice2()


            /// <summary>
            /// Same flow as TestKlavesnice2 but for the six keys RIGHT to ESC. It uses
            /// BINNastav(1), alternates the KL1_ pictures and rescans channels 0 to 5 through
            /// Klavesy1, so klavesa must be 0 to 5.
            /// </summary>
            static void TestKlavesnice1(int klavesa)
            {
                double Averlevel = 0;
                string[] Label = new string[] { "RIGHT", "DOWN", "LEFT", "UP", "ENTER", "ESC" };
                string Result = string.Empty;

                //zahraj hlasku pouze jednou
                Zahrej();

                //nastavi vstup
                BINNastav(1);

                frm.textBoxResult.Text = "Podrž jen klávesu: " + Label[klavesa];   //vypise Label vytvoreny pro grid
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);

                const int maxPokusu = 100;   
                MonitorPrint("\r\nČekám na klávesu " + Label[klavesa] + ", MaxPokusu = (" + maxPokusu.ToString() + ")");
                // For example, ENTER is index 4, so the expected value is 16.
                byte binValue = (byte)(1 << klavesa);  //hodnota klavesy kterou ocekavame                    
               
                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {                  
                    frm.DotazStopTest();
                    frm.CyklujImage("KL1_"+ klavesa.ToString() + ".jpg", "KL12.jpg");
                    wait.ms(100);

                    Result = "ERR";

                    DMUXNastav((ushort)klavesa, 0, 0, 0, 0, 0, 0, 0);
                    MCti(out Averlevel);
                    if (Averlevel > 2.5)
                    {
                        // With only ENTER held, Klavesy1 returns 16 and matches; ENTER plus ESC
                        // gives 48 and fails.
                        byte binKlav = Klavesy1(); //<-------- CHCI 1 KLAVESU, DEFAULT = 63
                        if (binValue == binKlav)
                        {
                            Result = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        } 
                        else 
                        {
                            Result = "ERR";
                        }
                    }
                  
                    MonitorPrint((pokus + 1).ToString("0") + " ");
                } // for pokus

                // Played only when all attempts ended in ERR.
                if (Result == "ERR") DB.Zahraj(DB.TypHlasky.Test_Chyba_vseobecna);
                
                frm.Uloz_do_table(Label[klavesa], Result);

            } //TestKlavesnice1()

            /// <summary>
            /// Plays the prompt only on the first call of a run. TestKlavesnice1 and
            /// TestKlavesnice2 both call it, so a run over several keys prompts once.
            /// </summary>
            static void Zahrej()
            {
                if (provedenZahrej) return;
                DB.Zahraj(DB.TypHlasky.Zadej_sestavu_v_TA);
                provedenZahrej = true;
            }

            /// <summary>
            /// Funkce pro předání zmáčknuté klávesy
            /// </summary>
            /// <returns></returns>
            static byte Klavesy2()
            {
                // Stays 0 when no channel is above 2.5, and 0 never equals a single-bit expected
                // value.
                byte key = 0;
                double Averlevel;

                // Channels 0 to 3 give a mask from 0 to 15; for example, channels 0 and 2 active
                // give 5.
                for (int i = 0; i <= 3; i++)
                {
                    DMUXNastav((ushort)i, 0, 0, 0, 0, 0, 0, 0);
                    MCti(out Averlevel);
                    // Uses the same strict 2.5 threshold as TestKlavesnice2, so the key that
                    // triggered the rescan shows up in the mask.
                    if (Averlevel > 2.5)
                    {
                        key |= (byte)(1 << i);
                    }
                }
                return key;
            }

            /// <summary>
            /// Six-channel version of Klavesy2, with a mask range of 0 to 63.
            /// </summary>
            static byte Klavesy1()
            {
                byte key = 0;
                double Averlevel;

                // Channels 0 to 5 map to bits 0 to 5 in the order of TestKlavesnice1's labels.
                for (int i = 0; i <= 5; i++)
                {
                    DMUXNastav((ushort)i, 0, 0, 0, 0, 0, 0, 0);
                    MCti(out Averlevel);
                    if (Averlevel > 2.5)
                    {
                        key |= (byte)(1 << i);
                    }
                }
                return key;
            }
        } //miniElcor_klav_vemmtec_HT3652

        //protokol 10
        public static class miniElcor_OTK_plna
        {
            /// <summary>
            /// Signature of the keypad routine chosen for a run; testTlacitek holds the chosen one.
            /// </summary>
            private delegate void TestTl();

            #region STRUCT multiple
            /// <summary>
            /// Groups named byte constants under one type. Because they are const, they are
            /// compile-time values and no instance of the struct is needed.
            /// </summary>
            struct regMSP
            {
                public const byte ident_modulu = 0;
                public const byte c_revize = 1;
                public const byte vyr_c = 2;
                public const byte offset_int_t = 5;
                public const byte kor_casu = 6;
                public const byte kor_t_pt1000 = 7;
                public const byte kor_tlak_Up = 13;
                public const byte kor_tlak_Ut = 15;
                public const byte per_probuzeni_outputs = 23;
                public const byte konfig_di_do = 24;
                public const byte namur_encoder = 25;
                public const byte konfig_anal_per = 44;
                public const byte stav_bin = 59;
                public const byte status_okam = 60;
                public const byte pocitadlo1 = 64;
                public const byte int_t = 92;
                public const byte tlak = 94;
                public const byte t_tlak_cidla = 96;
                public const byte t_pt1000 = 98;
                public const byte heslo = 119;
                public const byte adresa = 121;
            }
            #endregion

            /// <summary>
            /// Assigned in Parametry to either Klavesy or KlavesyNano before any parameter is
            /// tested, and run by every S1 to S6 case.
            /// </summary>
            static TestTl testTlacitek;

            /// <summary>
            /// Set in Parametry to whether the input operation id equals OPERACE_TEST_PRISTROJE.
            /// </summary>
            static bool Test_HJ;

            /// <summary>
            /// True when Hodnota("S6") is not empty; this picks the six-key test instead of the
            /// two-key one.
            /// </summary>
            static bool tlacitek6;

            const int AdrModul = 240;

            /// <summary>
            /// Set once NapajeniKalibrovane finishes. Every method that sets the supply directly
            /// through ZNastav clears it, so the next Komunikace calibrates again; the finally
            /// block clears it as well.
            /// </summary>
            static bool zkalibrovaneNapajeni = false;

            /// <summary>
            /// Gates the one-time prompt in Zahrej; cleared in Parametry's finally block.
            /// </summary>
            static bool provedenZahrej = false;

            /// <summary>
            /// Opens the tester and the usbC1 port, chooses the keypad routine and then sends each
            /// pending parameter to its test. Any exception, such as a head timeout, a serial
            /// mismatch or a battery failure, ends the loop, and finally still clears the flags and
            /// closes the tester.
            /// </summary>
            public static void Parametry()
            {
                // Read before the try block and used only to set Test_HJ.
                int testOp = frm.id_operace_input;
                System.Data.DataTable tabulka = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    //Testovane parametry 
                    #region Testovane parametry 
                    System.Data.DataRow[] testovaneparam = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((testovaneparam == null) || testovaneparam.Length.Equals(0)) return;
                    #endregion

                    //Otevřit  tester podle IDOperace a počtu testovaných param
                    Tester_Open("PPZ175", 10);
                    // Every device call in this class goes through usbC1, so it must be open
                    // before any test runs.
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    
                    Test_HJ = testOp.Equals(OPERACE_TEST_PRISTROJE);
                    // Klavesy is the default; it is replaced below when S6 has no value.
                    testTlacitek = Klavesy;
                    tlacitek6 = !string.IsNullOrEmpty(Hodnota("S6"));
                    if (!tlacitek6)
                        testTlacitek = KlavesyNano;

                    foreach (System.Data.DataRow parametr in testovaneparam)
                    {
                        string param = parametr["PARAMETR"].ToString();
                        if (!string.IsNullOrEmpty(param) && string.IsNullOrEmpty(Namereno(param)))
                        {
                            frm.Blikej_gridem(param);  //blikne GRIDEM pro zobrazeni prubehu cteni param
                            // A MIN/MAX pair shares one method, and that method stores values for
                            // both names. When the second name comes up, it is skipped if Namereno
                            // then reports a value for it.
                            switch (param)
                            {  
                                //  ################################################################################
                                // ###  PŘÍSTROJOVÉ PARAMETRY
                                //  ################################################################################
                                #region PŘÍSTROJOVÉ PARAMETRY
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;
                               
                                case "Iactiv_MIN":
                                case "Iactiv_MAX":
                                    Iactiv();
                                    break;

                                case "IKL_BAT_MIN":
                                case "IKL_BAT_MAX":
                                    IKL_BAT();
                                    break;

                                case "IKL_BAT1_MIN":
                                case "IKL_BAT1_MAX":
                                        IKL_BAT1();
                                    break;

                                case "IKL_EXT_MIN":
                                case "IKL_EXT_MAX":
                                        IKL_EXT();
                                    break;

                                case "Ubz_MIN":
                                case "Ubz_MAX":
                                        Ubz();
                                    break;

                                case "Rtlak":
                                    Rtlak();
                                    break;

                                case "Ub_MIN":
                                case "Ub_MAX":
                                    Ub();
                                    break;

                                case "INIC":
                                    INIC();
                                    break;

                                case "TYP_SYSTKONST":
                                    Typ_SystKonst();
                                    break;

                                case "OEM":
                                    Oem();
                                    break;

                                case "S1":
                                    // All six key names run the same delegate, which stores
                                    // results for several keys in one call. The names that follow
                                    // are then skipped if Namereno reports a value for them.
                                    testTlacitek();
                                    break;
                                case "S4":
                                    testTlacitek();
                                    break;
                                case "S2":
                                    testTlacitek();
                                    break;
                                case "S3":
                                    testTlacitek();
                                    break;
                                case "S5":
                                    testTlacitek();
                                    break;
                                case "S6":
                                    testTlacitek();
                                    break;
                                #endregion

                                default: break;
                            }
                        }
                    }
                }
                finally
                {
                    // Clearing both flags makes the next run calibrate the supply and play the
                    // prompt again.
                    zkalibrovaneNapajeni = false;
                    provedenZahrej = false;
                    Tester_Close();
                }
            } //Parametry()

 
            #region Efektory
            //#####################################################################################
            //####### NAPAJE FUNKCI PILA V BODĚ 14 T-TESTER #######################################

            /// <summary>
            /// NASTAVÍ NAPLÁNOVANOU HODNOTU NAPÁJENÍ (SM S KALIBRACÍ)
            /// </summary>
            /// <param name="U">Velikost napájecího napětí</param>
            static void NapajeniKalibrovane(double U)
            {
                // Returns without any change once calibrated, even when U differs from the earlier
                // call. Since every Komunikace calls this, the supply is calibrated once per run
                // unless a test clears the flag.
                if (zkalibrovaneNapajeni) return;

                //nastaveni param bez rizika ke spusteni modulu převzato z 05-29-jen test klavesnice stavby5_3_2_0_25...
                //ADC0 (pin5), DAC1 (pin6), EXT_IO2(pin7).
                #region Nastavovani MUX, DMUX
                MUXNastav(MUX0.MUX0Ne, MUX1.MUX1Ne, MUX2.MUX2Ne, MUX3.MUX3Ne, MUX4.MUX4Ne, MUX5.MUX5O3, MUX6.MUX6O2, MUX7.MUX7Ne);   //pin 5(na J2 pin 17)
                // Only the sixth DMUX argument is 1.
                DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);  //pin 5(na J2 pin 6)

                //nastaveni mereni napajeciho napeti
                MNastav(MERVST.OFF, 0);
                #endregion

                //pripojeni akumulatoru                
                ZNastav(U, 0);   
                // Waits 1 s for the supply to settle before it is measured.
                wait.ms(1000);
                double pomocna;
                // Reads the measured level into pomocna, which the next line uses as the
                // correction input.
                MCti(out pomocna);  //pomocnaVel
                // KalibraceU takes the requested U, the measured pomocna and 1, and its result
                // becomes the new supply setpoint.
                ZNastav(KalibraceU(U, pomocna, 1), 0);   //UBat v DPS
                
                //vystup IO2 na hi
                BINNastav(1);
                // Set before the 4 s wait, so a stop during the wait still counts the supply as
                // calibrated until finally clears the flag.
                zkalibrovaneNapajeni = true;
                wait.ms(4000);
            }

            /// <summary>
            /// Puts the device into the state for talking to it: a calibrated 3.5 supply, MUX4 to
            /// O5, MUX5 to O6, MUX6 to O2, all DMUX outputs 0 and the PT1000_U_Komp measurement
            /// mode. Each device test except Rtlak calls it first.
            /// </summary>
            static void Komunikace()
            {
                NapajeniKalibrovane(3.5);

                //nastaveni param nezbytne k ovladani param 5 bez rizika ke spusteni modulu prevzato z OP_STACE44_TESTER_5_4_2_1_180312_autotest
                #region Nastavovani MUX, DMUX
                MUXNastav(MUX0.MUX0Ne, MUX1.MUX1Ne, MUX2.MUX2Ne, MUX3.MUX3Ne, MUX4.MUX4O5, MUX5.MUX5O6, MUX6.MUX6O2, MUX7.MUX7Ne);   //pin 4(na J2 pin 14),5(na J2 pin 17),6(na J2 pin 23)
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.PT1000_U_Komp, 0);
                #endregion
            }

            /// <summary>
            /// Plays the prompt once per run; only Klavesy and KlavesyNano call it, and
            /// PrilozHlavici plays the same prompt itself.
            /// </summary>
            static void Zahrej()
            {
                if (provedenZahrej) return;
                DB.Zahraj(DB.TypHlasky.Zadej_sestavu_v_TA);
                provedenZahrej = true;
            }

            //#####################################################################################
            //####### OPERACE NAVIC ###############################################################

            static void Iactiv()
            {      
                // Brings up communication, waits 5 s, waits for the head and calls PrepOFF. It
                // then measures with CekejNaIntervalPrumerMin and stores the one average under
                // both Iactiv_MIN and Iactiv_MAX.
                string param = "Iactiv_MIN";
                double Average = 0;

                Komunikace();
                // The extra 5 s wait happens only in this test; the other current tests go
                // straight to the head prompt.
                wait.ms(5000);

                PrilozHlavici();
                PrepOFF(usbC1);

                // Called with 10000 and 1000 here, where IKL_EXT calls it with 25000 and 2000.
                CekejNaIntervalPrumerMin(param, out Average, 3, 200, 10000, 1000);

                frm.Uloz_do_table(param, Average.ToString(), 3);
                frm.Uloz_do_table("Iactiv_MAX", Average.ToString(), 3);
            }

            static void IKL_BAT()
            {
                // Same setup as Iactiv without the 5 s wait; it measures with
                // CtiMinPocetOkIntervalPrumer and stores one average under both names.
                string param = "IKL_BAT_MIN";
                double Average = 0;

                Komunikace();
                PrilozHlavici();
                PrepOFF(usbC1);

                CtiMinPocetOkIntervalPrumer(param, out Average, 3, 200, 25000, 10);

                frm.Uloz_do_table(param, Average.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_MAX", Average.ToString(), 3);
            }

            /// <summary>
            /// PARAMETR IKL_BAT1 závisí na testu přijímací jednotky - je to při komunikaci přístroje s J
            /// </summary>
            static void IKL_BAT1()
            {
                // Same as IKL_BAT, except that the head must be removed after PrepOFF and the
                // limit passed is 40000 instead of 25000.
                string param = "IKL_BAT1_MIN";
                double Average = 0;

                Komunikace();
                PrilozHlavici();
                PrepOFF(usbC1);
                // Blocks until the device stops answering, so the measurement starts only with the
                // head removed.
                SejmiHlavici();

                CtiMinPocetOkIntervalPrumer(param, out Average, 3, 200, 40000, 10);

                frm.Uloz_do_table(param, Average.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT1_MAX", Average.ToString(), 3);
            }

            static void IKL_EXT()
            {
                // After the head and PrepOFF, the supply is set to 3.5 directly with a second
                // argument of 10 and the measurement switches to PROUD_EXT_OUT. The average is
                // stored under both names.
                string param = "IKL_EXT_MIN";
                double Average = 0;

                Komunikace();

                PrilozHlavici();
                PrepOFF(usbC1);

                ZNastav(3.5, 10);
                // The supply no longer holds the calibrated setpoint, so the flag is cleared and
                // the next Komunikace calibrates again.
                zkalibrovaneNapajeni = false;
                MNastav(MERVST.PROUD_EXT_OUT, 0);

                CekejNaIntervalPrumerMin(param, out Average, 3, 200, 25000, 2000);

                frm.Uloz_do_table(param, Average.ToString(), 3);
                frm.Uloz_do_table("IKL_EXT_MAX", Average.ToString(), 3);
            }

            static void Ubz()
            {
                // Turns the supply to 0 and clears the flag, so the following Komunikace performs
                // a full calibration. It then takes ten EEPROM readings with PrepON and stores
                // their mean under both Ubz names.
                string param = "Ubz_MIN";
                double Average = 0;

                ZNastav(0, 0);
                zkalibrovaneNapajeni = false;
                Komunikace();   
                PrilozHlavici();
                PrepON(usbC1);

                //cteni param 165
                for (int i = 0; i < 10; i++)
                {
                    // Only a placeholder, because the out argument of ReadEEPROM replaces it.
                    byte[] bufcombus = new byte[0];
                    Pelmelio.ReadEEPROM(usbC1, out bufcombus, (ushort)165, 0, 3, 11);
                    // Adds the 16-bit value at buffer offset 7, scaled by 0.00488, to a running
                    // sum.
                    Average = Average + (MyArray.BuffToUInt16(bufcombus, 7) * 0.00488);
                    // Shows the running mean while the loop runs; for example, a sum of 9.0 after
                    // the third reading shows 3.0.
                    frm.UlozNamereno(param, Convert.ToString(Average / (i + 1)), 3);
                    wait.ms(200);
                    frm.DotazStopTest();
                }

                // Dividing by 10 is correct because the loop always completes exactly ten readings
                // unless it throws.
                frm.Uloz_do_table(param, Convert.ToString(Average / 10), 3);
                frm.Uloz_do_table("Ubz_MAX", Convert.ToString(Average / 10), 3);
            }

            static void Rtlak()
            {
                // Measures with the supply at 0 and never calls Komunikace, so the device is not
                // powered or calibrated here. It routes MUX2, MUX4, MUX5 and MUX6, switches to
                // R_Tlaku and stores a single value.
                string param = "Rtlak";
                double Average = 0;

                ZNastav(0, 0);
                // The next communicating test has to calibrate again after the supply was set to
                // 0.
                zkalibrovaneNapajeni = false;

                //nastaveni param pro az 
                MUXNastav(MUX0.MUX0Ne, MUX1.MUX1Ne, MUX2.MUX2O5, MUX3.MUX3Ne, MUX4.MUX4O5, MUX5.MUX5O6, MUX6.MUX6O2, MUX7.MUX7Ne);   //pin 2(na J2 pin 11), 4(na J2 pin 14),5(na J2 pin 17),6(na J2 pin 23)
                // Only the seventh DMUX argument is 1.
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(MERVST.R_Tlaku, 0);

                CekejNaHodnotu(param, out Average, 1, 200, 3000, 2000);

                frm.Uloz_do_table(param, Average.ToString(), 1);
            }

            static void Ub()
            {     
                // Connects with a calibrated supply, waits for the head and calls PrepON, then
                // sets the supply to 0 and prompts the operator to insert the battery through
                // VlozBat. It takes the same ten EEPROM readings as Ubz and stores the mean under
                // both Ub names.
                string param = "Ub_MIN";
                double Average = 0;

                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);

                ZNastav(0, 0);
                // Cleared because the supply was changed directly, so a later Komunikace
                // calibrates again.
                zkalibrovaneNapajeni = false;

                //vlozeni baterie 
                VlozBat(param, 3, "BezBat.jpg", "SBat.jpg");

                //cteni param 165
                for (int i = 0; i < 10; i++)
                {
                    byte[] bufcombus = new byte[0];
                    Pelmelio.ReadEEPROM(usbC1, out bufcombus, (ushort)165, 0, 3, 11);
                    Average = Average + (MyArray.BuffToUInt16(bufcombus, 7) * 0.00488);
                    frm.UlozNamereno(param, Convert.ToString(Average / (i + 1)), 3);
                    wait.ms(200);
                    frm.DotazStopTest();
                }

                frm.Uloz_do_table(param, Convert.ToString(Average / 10), 3);
                frm.Uloz_do_table("Ub_MAX", Convert.ToString(Average / 10), 3);
            }

            static void INIC()
            {
                // Writes the current date and time, writes zero passwords, clears several areas
                // and counters, then checks the result. The check reads the status text, checks
                // battery capacity and serial number, and compares sub-assembly numbers for the
                // current assembly. A battery or serial failure throws and ends the whole run.
                string param = "INIC";
               
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);

                Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now, 0);

                //zapis hesla 0000
                byte novinoveHeslo = 0x00;

                // A new byte array is already all zeros, so the assignments below keep the eight
                // bytes at 0.
                byte[] _bufHeslo = new byte[8];

                _bufHeslo[0] = novinoveHeslo;
                _bufHeslo[1] = novinoveHeslo;
                _bufHeslo[2] = novinoveHeslo;
                _bufHeslo[3] = novinoveHeslo;
                _bufHeslo[4] = novinoveHeslo;
                _bufHeslo[5] = novinoveHeslo;
                _bufHeslo[6] = novinoveHeslo;
                _bufHeslo[7] = novinoveHeslo;

                // The same zero buffer is written with the flag false and then with the flag true.
                Pelmelio.WriteHeslo(usbC1, false, _bufHeslo);
                Pelmelio.WriteHeslo(usbC1, true, _bufHeslo);

                // smazat uzivatelske heslo // ProtPelmelio(ZapisDat 801)
                byte[] bufPassword = new byte[80];
                // Writes an 80-byte buffer of zeros.
                Pelmelio.WritePassword(usbC1, 801, bufPassword);

                // nulování archívu ProtPelmelio(Nul_archivu 34581)
                Pelmelio.NulovaniArchivu(usbC1, 34581);

                //nulování param konstant
                Pelmelio.NulujCitace(usbC1, paramKonst, Testy.param);

                //nulování param Probuzeni od
                Pelmelio.NulovaniArchivu(usbC1, 8192);

                //nulování param Probuzeni do
                Pelmelio.NulovaniArchivu(usbC1, 16384);

                //nulování param Restart
                Pelmelio.NulovaniArchivu(usbC1, 4096);

                //nulování param OkamzitéStavy
                Pelmelio.NulovaniArchivu(usbC1, 2048);

                //nulování param Status
                Pelmelio.NulovaniArchivu(usbC1, 2);

                #region Kontorla ZAVAD PO INICIALIZACI
                // These two start values are passed to ReadStatusyOkamzity, which returns text; an
                // empty result is stored as OK at the end.
                Param_NV.STATUSOKAMZITY _statStart = Param_NV.STATUSOKAMZITY.W7_TAMPER1;
                Param_NV.STATUSOKAMZITY2 _statStart2 = (Param_NV.STATUSOKAMZITY2)2087189901;
                string neneulovanyParam = Pelmelio.ReadStatusyOkamzity(usbC1, _statStart, _statStart2);

                //KONTROLA BATERIE
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                //CHYBA_BAT
                if (IsExist("BAT_CAP_EVC"))
                {
                    // The capacity is stored before the check, so the table keeps the value even
                    // when the next line throws.
                    frm.Uloz_do_table("BAT_CAP_EVC", paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    // Throwing here skips the sub-assembly check and the INIC result, and
                    // Parametry's finally closes the tester.
                    if (!Stav("BAT_CAP_EVC"))
                        throw new Exception("Chyba bapacity baterie");
                }
                // Convert.ToUInt32 throws FormatException when the serial-number text box is not
                // numeric, and also ends the run.
                if (!paramKonst.VyrobniCisloPristroje.Equals(Convert.ToUInt32(frm.txtVyrC.Text)))
                    throw new Exception("VYR_C vyčtené z přístroje je (" + paramKonst.VyrobniCisloPristroje.ToString() + ")");

                
                // Reads the device's item numbers over usbC1 for the comparison below.
                List<string> HEItemNums = Vyr_c_zarizeni(usbC1);

                int[] mustBe;
                // Chooses, by assembly id, which values TestPodsestavBoth must find; unlisted
                // assemblies pass null.
                switch (frm.id_sestava)
                {
                    case 617:
                    case 618:
                    case 764:
                    case 902:
                    case 934:
                    case 1017:
                    case 1030:
                    case 1041:
                    case 1095:
                    case 1457:
                    case 1465:
                    case 1506:
                    case 1599:
                    case 1805:
                        mustBe = new int[] { 94, 9 };
                        break;

                    case 1706:
                        mustBe = new int[] { 94, 105 };
                        break;

                    case 1835:
                        mustBe = new int[] { 499 };
                        break;

                    case 1853:
                    case 2027:
                        mustBe = new int[] { OPERACE_TEST_PARAM_MODULU };
                        break;

                    case 1854:
                        mustBe = new int[] { 1144 };
                        break;

                    case 1872:
                        mustBe = new int[] { OPERACE_OZIVENI_PRISTROJE, 417 };
                        break;

                    default:
                        mustBe = null;
                        break;
                }

                TestPodsestavBoth(HEItemNums, mustBe, null, frm.txtVyrC.Text);
               
                #endregion


                // An empty status text stores OK; otherwise the text itself is stored as the INIC
                // result.
                frm.Uloz_do_table(param, string.IsNullOrEmpty(neneulovanyParam) ? "OK" : neneulovanyParam);
            }

            static void Typ_SystKonst()
            {
                // Reads the constant data and stores its Typ after a cast to OBJEKTDATA. It also
                // refreshes the shared paramKonst that INIC and Oem use.
                const string param = "TYP_SYSTKONST";

                Komunikace();

                PrilozHlavici();

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);

                frm.Uloz_do_table(param, ((global::Telves.Comms.Core.DataFabric.PARAM.OBJEKTDATA)paramKonst).Typ.ToString());
            }

            static void Oem()
            {
                // Reads the constant data again, so the stored OEM value always comes from a fresh
                // read.
                const string param = "OEM";

                Komunikace();

                PrilozHlavici();

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC1);

                frm.Uloz_do_table(param, paramKonst.oem.ToString());
            }

            static void PrilozHlavici()
            {
                // Polls for the head up to 70 times. Each try waits for an answer with a limit of
                // 400, and a failed try is followed by a 500 ms pause. A reply breaks the loop;
                // after all 70 tries fail, cekej ends at 71.
                int cekej = 0;
                for (cekej = 1; cekej <= 70; cekej++)
                {
                    frm.DotazStopTest();
                    // Any exception from the request counts as no connection yet and the loop goes
                    // on; only a successful reply reaches the break.
                    try
                    {
                        //ptam se jestli je přístroj navázaný ?
                        byte[] rx = Pelmelio.ProtPelmelio(usbC1, PacketGroup.ZioP16, HESLO_ELG.Prazdne, null, 400, 2);  

                        //pokud bude zpráva přijata, modul je navázán a mohu skočit z cyklu
                        break;
                    }
                    catch
                    {
                        //modul nebyl navázán
                    }

                    // The prompt appears only after the first failed try, so a head that answers
                    // at once gives no prompt.
                    if (cekej.Equals(1))
                    {
                        DB.Zahraj(DB.TypHlasky.Zadej_sestavu_v_TA);
                        frm.textBoxResult.Text = "Priloz hlavici";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);
                    }
                    // Alternates the two pictures on each try.
                    frm.CyklujImage("BezHie.jpg", "SHie.jpg"); //obrazek na pozadi
                    MonitorPrint("\r\nPřilož hlavičku " + cekej.ToString() + " sec");
                    wait.ms(500);
                }
                if (cekej.Equals(OPERACE_KONFIGURACE_MODEMU))
                    throw new Exception("hlavička nepřiložena(timeOut=" + 70.ToString() + "sec)");

                // Visible may also have been left on by an earlier prompt, such as a key test, so
                // the OK sound can play even when this method showed no prompt.
                if (frm.pictureBoxVysledek.Visible)
                {
                    DB.Zahraj(DB.TypHlasky.Test_OK);
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                }
            }

            internal static void SejmiHlavici()
            {
                // The reverse of PrilozHlavici: it keeps polling while the device answers and
                // stops at the first exception, which counts as the head having been removed.
                int cekej = 0;
                for (cekej = 1; cekej <= 70; cekej++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        //ptam se jestli je pristroj navazany ?
                        byte[] rx = Pelmelio.ProtPelmelio(usbC1, PacketGroup.ZioP16, HESLO_ELG.Prazdne, null, 500, 2);
                    }
                    catch
                    {
                        //modul je odpojen
                        if (frm.pictureBoxVysledek.Visible)
                        {
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            frm.pictureBoxVysledek.Visible = false;
                            frm.pictureBoxVysledek.Refresh();
                            frm.textBoxResult.Text = string.Empty;
                        }
                        // The only way out of the loop before 70 tries; a successful reply keeps
                        // it waiting.
                        break;
                    }

                    // The prompt appears when the device still answers on the first try.
                    if (cekej.Equals(1))
                    {
                        DB.Zahraj(DB.TypHlasky.Zadej_sestavu_v_TA);
                        frm.textBoxResult.Text = "Sejmi hlavici";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);
                    }

                    frm.CyklujImage("BezHie.jpg", "NoHie.jpg");

                    MonitorPrint("\r\nSejmi hlavičku " + cekej.ToString() + " sec");
                    wait.ms(500);
                }

                if (cekej.Equals(OPERACE_KONFIGURACE_MODEMU))
                    throw new Exception("hlavička nebyla sejmuta(timeOut=" + 70.ToString() + "sec)");
            }

            internal static void Klavesy()
            {
                // Tests all six keys in one call, in the order S1, S4, S2, S3, S5, S6 mapped to
                // bits 0 to 5. A key passes when the low six keyboard bits show it alone at 0,
                // read twice 100 ms apart, within 100 attempts. Each of the six results is stored
                // under the key's name.
                Komunikace();
                PrilozHlavici();

                TEST_PROT5 rx = new TEST_PROT5();
                string[] Label = new string[] { "S1", "S4", "S2", "S3", "S5", "S6" };
                string Result = "ERR";

                for (int i = 0; i <= 5; i++)
                {
                    string Tlacitko = Label[i];
                    Result = "ERR";
                    frm.Blikej_gridem(Tlacitko);

                    //zahraj hlasku pouze jednou
                    Zahrej();

                    frm.textBoxResult.Text = "Podrz jen klavesu: " + Tlacitko;   //vypise Label vytvoreny pro grid
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);

                    const int maxPokusu = 100;
                    MonitorPrint("\r\nČekám na klávesu " + Tlacitko + ", MaxPokusu = (" + maxPokusu.ToString() + ")");

                    // For example, i = 2 is S2 and gives 4.
                    byte binValue = (byte)(1 << i);  //hodnota klavesy kterou ocekavame                    

                    for (int pokus = 0; pokus < maxPokusu; pokus++)
                    {                  
                        frm.DotazStopTest();
                        frm.CyklujImage("Klav_" + i.ToString() + ".BMP", "Klav1_6.bmp");
                        wait.ms(100);   //po uvolneni je casove omezeni reakce

                        rx.flags = 0;
                        rx.keyboard = 0x00;

                        // Replaces rx with the keyboard state read from the device over usbC1.
                        rx = Pelmelio.Protokol5Toshiba(usbC1, 10);

                        // Keys read as 0 when pressed, so exactly one pressed key leaves only its
                        // own bit clear. For example, S2 expects ~4 & 0x3F = 0x3B; an extra key
                        // held clears another bit and fails.
                        if ((rx.keyboard & 0x3F) == (~binValue & 0x3F))
                        {
                            wait.ms(100);   //po uvolneni je casove omezeni reakce

                            rx.flags = 0;
                            rx.keyboard = 0x00;

                            rx = Pelmelio.Protokol5Toshiba(usbC1, 10);
                            // A second matching read 100 ms later is required before the key is
                            // accepted.
                            if ((rx.keyboard & 0x3F) == (~binValue & 0x3F))
                            {
                                Result = "OK";
                                DB.Zahraj(DB.TypHlasky.Test_OK);
                                break;
                            }
                        }
                        MonitorPrint((pokus + 1).ToString("0") + " ");
                    } //for pokus 

                    // An error sound plays for each key that fails, and the loop then moves on to
                    // the next key.
                    if (Result == "ERR") DB.Zahraj(DB.TypHlasky.Test_Chyba_vseobecna);
                    
                    frm.Uloz_do_table(Tlacitko, Result);
                } //for i klavesnice 1-6               
            } //Klavesy()

            /// <summary>
            /// testuje klavesnici bez displeje
            /// </summary>
            static void KlavesyNano()
            {
                // Tests only S1 and S3, each for up to 100 attempts. A key passes when its own bit
                // reads 0 twice, 100 ms apart. Other bits are not checked, so extra held keys do
                // not fail it, and no error sound plays on ERR.
                Komunikace();
                PrilozHlavici();

                TEST_PROT5 rx;
                // Bit masks for the two keys in the keyboard byte; a cleared bit means pressed.
                byte b_S1 = BYT.BIT4;
                byte b_S3 = BYT.BIT5;
                const int maxPokusu = 100; 
                string Result = "ERR";
                string Tlacitko = "S1";
                frm.Blikej_gridem(Tlacitko);

                //zahraj hlasku pouze jednou
                Zahrej();

                frm.textBoxResult.Text = "Podrž jen klávesu: " + Tlacitko;   //vypise Label vytvoreny pro grid
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Konec);

                MonitorPrint("\r\nČekám na klávesu " + Tlacitko + ", MaxPokusu = (" + maxPokusu.ToString() + ")");
                               
                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {                  
                    frm.DotazStopTest();
                    frm.CyklujImage("TLS1red_disp.JPG", "TLS13black_disp.JPG");
                    wait.ms(100);   //po uvolneni je casove omezeni reakce

                    rx = Pelmelio.Protokol5Toshiba(usbC1, 10);

                    // Only the masked bit is tested, unlike the full six-bit comparison in
                    // Klavesy.
                    if ((rx.keyboard & b_S1).Equals(0))
                    {
                        wait.ms(100);   //po uvolneni je casove omezeni reakce

                        rx = Pelmelio.Protokol5Toshiba(usbC1, 10);
                        if ((rx.keyboard & b_S1).Equals(0))
                        {
                            Result = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                    }
                    MonitorPrint((pokus + 1).ToString("0") + " ");
                } //for pokus 
                frm.Uloz_do_table(Tlacitko, Result);


                // The prompt box and the played prompt stay from S1, so only the label and text
                // change here.
                Tlacitko = "S3";
                frm.Blikej_gridem(Tlacitko);
                frm.textBoxResult.Text = "Podrž jen klávesu: " + Tlacitko;   //vypise Label vytvoreny pro grid

                MonitorPrint("\r\nČekám na klávesu " + Tlacitko + ", MaxPokusu = (" + maxPokusu.ToString() + ")");

                // Reset so that an OK for S1 cannot carry over to S3.
                Result = "ERR";
                for (int pokus = 0; pokus < maxPokusu; pokus++)
                {                  
                    frm.DotazStopTest();
                    frm.CyklujImage("TLS3red_disp.JPG", "TLS13black_disp.JPG");
                    wait.ms(100);   //po uvolneni je casove omezeni reakce

                    rx = Pelmelio.Protokol5Toshiba(usbC1, 10);

                    // Same double-read rule as S1, using S3's bit.
                    if ((rx.keyboard & b_S3).Equals(0))
                    {
                        wait.ms(100);   //po uvolneni je casove omezeni reakce

                        rx = Pelmelio.Protokol5Toshiba(usbC1, 10);
                        if ((rx.keyboard & b_S3).Equals(0))
                        {
                            Result = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                    }
                    MonitorPrint((pokus + 1).ToString("0") + " ");
                } //for pokus 
                frm.Uloz_do_table(Tlacitko, Result);
            } //test neplne OTK nano bez displeje
            #endregion
        }//miniElcor_OTK_plna

        //komunikace protokol 5
        public static partial class miniElcor_RS485
        {
            public const int maxPokusuCekej = 40; //40*500ms = 20s

            /// <summary>
            /// Opens the tester, requires the board to be seated before both USB ports are opened
            /// and then sends each pending parameter to its test. Finally closes only the tester.
            /// </summary>
            public static void Parametry()
            {
                System.Data.DataTable tabulka = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    #region Testovane parametry 
                    System.Data.DataRow[] testovaneparam = tabulka.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if ((testovaneparam == null) || testovaneparam.Length.Equals(0)) return;
                    #endregion

                    //Otevřit  tester podle IDOperace a počtu testovaných param
                    Tester_Open("PPZ166", 10);

                    //neni deska zalozena do testeru
                    if (!CekejDeska())
                    {
                        // When CekejDeska returns false, the run aborts before any port opens, and
                        // finally still closes the tester.
                        MonitorPrint("\r\nDPS nezaložena do jehlového pole");
                        throw new Exception("DPS nezaložena do jehlového pole");
                    }

                    // The third argument is used only for usbC0.
                    usbC0.Open_Desc("PPZ148C0", 57600, true);    //do direct
                    usbC1.Open_Desc("PPZ148C1", 57600);   //do modulu


                    foreach (System.Data.DataRow parametr in testovaneparam)
                    {
                        string param = parametr["PARAMETR"].ToString();
                        if (!string.IsNullOrEmpty(param) && string.IsNullOrEmpty(Namereno(param)))
                        {
                            frm.Blikej_gridem(param);  //blikne GRIDEM pro zobrazeni prubehu cteni param
                            switch (param)
                            {
                                #region HARDWAROVE PARAMETRY
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Tester_identif();
                                    break;

                                case "VER_DPS":
                                    VER_DPS();
                                    break;

                                case "U+_0":
                                    U_plus_0();
                                    break;

                                case "U+_3":
                                    U_plus_3();
                                    break;

                                case "IKL1":        //kontrola odberu    
                                    IKL1();
                                    break;

                                case "IKL2":
                                    IKL2();     //kontrola odberu
                                    break;

                                case "TTL_485":
                                    TTL_485();
                                    break;

                                case "485_TTL":
                                    _485_TTL();
                                    break;
                                #endregion

                                default: break;
                            }
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            } //Parametry()

            /// <summary>
            /// Unlike the other Zahrej methods, this one has no flag, so it plays the prompt on
            /// every call.
            /// </summary>
            static void Zahrej()
            {
                DB.Zahraj(DB.TypHlasky.Zadej_sestavu_v_TA);
            }
        }//miniElcor_RS485
    }
}
