using System;
using System.IO.Ports;
using System.Data;

using Tester;
using Ciselniky;

namespace Testovani
{
    //************************ část společné do testovací aplikace  *****************
    // !!!pokud se cokoliv ukládá do databáze musí být '# W dwu radcich'

    static partial class Testy
    {
        #region ---------------ELCOR_LiTe------------------
        /// <summary>
        /// Runs the test steps of the optical pulse sensor module. Every step sets its own fixture
        /// routing and supply, then ends with OdpojSignal, so no step depends on what the previous
        /// one left behind.
        /// </summary>
        public static class elcorLite_d_opt_snimac_pulsu
        {
            #region Parametry
            /// <summary>
            /// #Parametry
            /// </summary>
            public static void Parametry()
            {
                // The grid must be bound to a DataTable; the cast throws before the tester is
                // opened if it is not.
                DataTable t = (DataTable)frm.grid.DataSource;
                try
                {
                    #region testy_na_provedeni
                    // When the TESTUJ column is hidden, the empty filter selects every row, so all
                    // parameters are tested.
                    DataRow[] testy_na_provedeni = t.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to test, this returns before Tester_Open, so the finally block
                    // and Tester_Close are never reached.
                    if ((testy_na_provedeni == null) || (testy_na_provedeni.Length.Equals(0))) return;

                    //otevřít i tester
                    Tester_Open("PPZ383", 10);

                    // Rows run in grid order. One method can store several parameters, and later
                    // rows it already filled are skipped by the Namereno check.
                    foreach (DataRow dr in testy_na_provedeni)
                    {
                        //test provedl?
                        string parametr = dr["PARAMETR"].ToString();
                        // A parameter that already has a measured value is not measured again, so
                        // a rerun only covers what is still empty.
                        if (string.IsNullOrEmpty(parametr) || (!string.IsNullOrEmpty(Namereno(parametr))))
                        {
                            continue;
                        }


                        //zablikání řádku v tabulce
                        frm.Blikej_gridem(parametr);

                        // Parameter names with no case here are skipped silently after the row
                        // blinks.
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


                            case "KALIBZ0P":
                                KALIBZ0P();
                                break;


                            case "KALIBZ1P":
                                KALIBZ1P();
                                break;

                            // Both limits come from one measurement, because IPR_MIN also writes
                            // IPR_MAX.
                            case "IPR_MIN":
                            case "IPR_MAX":
                                IPR_MIN();
                                break;


                            // A single call measures both LEDs and stores all four values, so the
                            // LED2 rows are already filled when they are reached.
                            case "ISTAT_LED1_MIN":
                            case "ISTAT_LED1_MAX":
                            case "ISTAT_LED2_MIN":
                            case "ISTAT_LED2_MAX":
                                ISTAT_LED1_MIN();
                                break;



                            // All ten names are written by one pass. A change to the step order
                            // inside UKL_LED1ON_MIN affects every one of them.
                            case "UKL_LED1ON_MIN":
                            case "UKL_LED1ON_MAX":
                            case "UKL_LED2ON_MIN":
                            case "UKL_LED2ON_MAX":
                            case "UKL_LED1OUT_MIN":
                            case "UKL_LED1OUT_MAX":
                            case "UKL_LED2OUT_MIN":
                            case "UKL_LED2OUT_MAX":
                            case "IKL_MIN":
                            case "IKL_MAX":
                                UKL_LED1ON_MIN();
                                break;


                            case "PULZ_DL_L1CH1":
                                PULZ_DL_L1CH1();
                                break;

                            case "PULZ_DL_L1CH2":
                                PULZ_DL_L1CH2();
                                break;

                            case "PULZ_DL_L1L2CH1":
                                PULZ_DL_L1L2CH1();
                                break;

                            case "PULZ_DL_L2CH1":
                                PULZ_DL_L2CH1();
                                break;

                            case "PULZ_DL_L2CH2":
                                PULZ_DL_L2CH2();
                                break;

                            case "PULZ_KR_L1CH1":
                                PULZ_KR_L1CH1();
                                break;

                            case "PULZ_KR_L2CH2":
                                PULZ_KR_L2CH2();
                                break;

                            // Both the OFF and the ON states are measured in one call, because
                            // TAMPER_ON reuses the routing set for TAMPER_OFF.
                            case "TAMPER_OFF_MIN":
                            case "TAMPER_OFF_MAX":
                            case "TAMPER_ON_MIN":
                            case "TAMPER_ON_MAX":
                                TAMPER_OFF_MIN();
                                break;

                                #endregion

                        }
                    }


                }
                finally
                {
                    // The tester is closed even when a step throws, for example on an undefined
                    // logic level in PrectiByte.
                    Tester_Close();
                }
            }
            #endregion

            #region OdpojSignal
            /// <summary>
            /// Returns the fixture to its rest state. Binary outputs and the supply go off before
            /// the multiplexers change, and the 200 ms pause lets the board discharge before the
            /// next step switches it.
            /// </summary>
            private static void OdpojSignal()
            {

                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.IN1, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }
            #endregion

            #region kalibrace 0
            /// <summary>
            /// Zero-point supply calibration at 3.6 V. The result is stored with 3 decimals, unlike
            /// the measurements, which use 2.
            /// </summary>
            private static void KALIBZ0P()
            {

                const string sMereny = "KALIBZ0P";
                //nastav napajeni
                //MUX

                //n8=1(BIT1),n4=1(BIT2) KULIČKA, 50V
                //n60=1(BIT0) PULS
                //SWLJD=1(BIT3) Svícení LED

                MUXNastav(MUX0.napajeniOkruhu, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                // This differs from KALIBZ1P only in the first DMUX value, 2 here and 3 there.
                DMUXNastav(2, 0, 0, 1, 0, 0, 0, 0 ); //sepnutá deska
                BINNastav(0); //gen v klidové poloze

                //nastavit zdroj, zde je uživatelské nastavení nesmyslné, protože okruh hlídá napětí
                MNastav(MERVST.Z, 0);
                // The supply is set to voltage 3.6 with zero current here. KALIBZ1P uses the
                // swapped pair (0, 3.6).
                ZNastav(3.6, 0);

                //počkat ustálení 
                wait.ms(500);

                // The 3.6 passed here must match the voltage set above. 0.2 is passed as the
                // second argument.
                double mereno = KalibZ0(3.6, 0.2);


                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 3);

                // The supply is switched off after calibration, so every following step sets its
                // own supply again.
                OdpojSignal();
            }

            #endregion

            #region kalibrace 1
            /// <summary>
            /// Second supply calibration point, mirroring KALIBZ0P with DMUX 3 and the supply
            /// arguments swapped.
            /// </summary>
            private static void KALIBZ1P()
            {

                const string sMereny = "KALIBZ1P";
                //nastav napajeni
                //MUX

                //n8=1(BIT1),n4=1(BIT2) KULIČKA, 50V
                //n60=1(BIT0) PULS
                //SWLJD=1(BIT3) Svícení LED

                MUXNastav(MUX0.napajeniOkruhu, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(3, 0, 0, 1, 0, 0, 0, 0); //sepnutá deska
                BINNastav(0); //gen v klidové poloze

                //nastavit zdroj, zde je uživatelské nastavení nesmyslné, protože okruh hlídá napětí
                MNastav(MERVST.Z, 0);
                // The 3.6 is moved to the second supply argument. KalibZ1 below is given 3.6 to
                // match.
                ZNastav(0, 3.6);

                //počkat ustálení 
                wait.ms(500);

                double mereno = KalibZ1(3.6, 0.2);


                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 3);

                OdpojSignal();
            }

            #endregion

            #region IPR_MIN
            /// <summary>
            /// Measures the module current on the microammeter path. One averaged reading fills
            /// both IPR_MIN and IPR_MAX.
            /// </summary>
            private static void IPR_MIN()
            {
                const string sMereny = "IPR_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                BINNastav(211);

                double napeti = 3.6, proud = 3.6;

                // The meter is switched to the microammeter range before the supply rises, so it
                // is already on the right range when current first flows.
                MNastav(MERVST.uAmet, 0);
                ZNastav(napeti, proud);

                //počkat ustálení 
                wait.ms(1000);

                double mereno;

                // The averaged reading waits the full 1 s settle above first. Shortening that wait
                // would shift the stored current.
                CtiPrumer(out mereno, 100, 500);


                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 2);
                // MIN and MAX get the same value. Checking it against the limits is left to the
                // table.
                frm.Uloz_do_table("IPR_MAX", mereno.ToString(), 2);

                OdpojSignal();
            }
            #endregion

            #region ISTAT_LED1_MIN					//ISTAT_LED1_MAX
            /// <summary>
            /// Measures the static current with LED1 lit, then LED2. The second reading relies on
            /// the supply, meter and BIN state left by the first.
            /// </summary>
            private static void ISTAT_LED1_MIN()
            {
                string sMereny = "ISTAT_LED1_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                // LED1 current is routed through MUX6 with DMUX channel 6 set to 7. LED2 uses the
                // same setting on MUX7 and channel 7.
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0); //sepnutá deska
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                BINNastav(1); //LED1 svití, ostatní klid

                // The supply is set with zero as the second argument, unlike IPR_MIN, which sets
                // 3.6, 3.6.
                double napeti = 3.6, proud = 0;

                MNastav(MERVST.uAmet, 0);
                ZNastav(napeti, proud);

                //počkat ustálení 
                wait.ms(1000);

                double mereno;

                CtiPrumer(out mereno, 100, 500);


                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 2);
                frm.Uloz_do_table("ISTAT_LED1_MAX", mereno.ToString(),2);

                //----------ISTAT_LED2

                sMereny = "ISTAT_LED2_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.mIPR_modul);
                // Only the multiplexers change for LED2. If anything else moved between the two
                // readings, LED2 would need the supply and BIN set again.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 7); //sepnutá deska
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                //BIN stejný jako při LED1

                //napajeni stejné BIN stejný jako při LED1


                wait.ms(1000);
     

                // A fresh settle time is given after switching the routing, before the LED2
                // reading.
                CtiPrumer(out mereno, 100, 500);


                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 2);
                frm.Uloz_do_table("ISTAT_LED2_MAX", mereno.ToString(), 2);


                OdpojSignal();
            }
            #endregion

            #region UKL_LED1ON_MIN					//UKL_LED1ON_MAX
            /// <summary>
            /// Measures LED voltages, output voltages and the resting current in a single pass.
            /// Only the first block sets the supply and BIN, and each later block inherits them.
            /// </summary>
            private static void UKL_LED1ON_MIN()
            {
                string sMereny = "UKL_LED1ON_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.e, MUX6.mLED, MUX7.e);
                DMUXNastav(0, 0, 0, 1, 0, 0, 7, 0); //sepnutá deska		//LED1ON vybrána
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                
                BINNastav(1); //LED1 svití, ostatní klid

                double napeti = 3.6, proud = 0;

                MNastav(MERVST.Z, 0);
                ZNastav(napeti, proud);

                //počkat ustálení 
                wait.ms(500);

                double mereno;

                // The LED voltage readings use a 100 ms averaging argument, while the current
                // readings use 500.
                CtiPrumer(out mereno, 100, 100);
                // The input is read across a 100 ohm divider, so only half the voltage reaches the
                // meter. For example, a reading of 1.6 is stored as 3.2.
                mereno *=2; //vstupní odpor 100ohm, tady se musí násoubit 2
                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(),2);
                frm.Uloz_do_table("UKL_LED1ON_MAX", mereno.ToString(), 2);

                //----------UKL_LED2ON
                sMereny = "UKL_LED2ON_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.e, MUX6.e, MUX7.mLED);
                // After only the routing changes, 100 ms is enough to settle, compared with 500 ms
                // after the supply is switched on.
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 7); //sepnutá deska		//LED2ON vybrána
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo


                //nastav napájení stejné jako předchozí

                //napajeni stejné BIN stejný jako při LED1
                wait.ms(100);

                CtiPrumer(out mereno, 100, 100);
                // The same doubling applies to LED2. The OUT readings below go through MUX4.r100
                // instead and are stored without doubling.
                mereno *= 2; //vstupní odpor 100ohm, tady se musí násoubit 2

                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(),2);
                frm.Uloz_do_table("UKL_LED2ON_MAX", mereno.ToString(), 2);


                //----------UKL_LED1OUT
                sMereny = "UKL_LED1OUT_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.r100, MUX5.e, MUX6.e, MUX7.e);
                // The DMUX channel 4 value picks the output: 1 for LED1OUT and 2 for LED2OUT.
                DMUXNastav(0, 0, 0, 1, 1, 0, 0, 0); //sepnutá deska		//LED1OUT vybrána
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo


                //BIN stejný jako předchozí

                //napajeni stejné BIN stejný jako při LED1
                wait.ms(100);

                CtiPrumer(out mereno, 100, 100);
                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(),2);
                frm.Uloz_do_table("UKL_LED1OUT_MAX", mereno.ToString(), 2);

                //----------UKL_LED2OUT
                sMereny = "UKL_LED2OUT_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.r100, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 1, 2, 0, 0, 0); //sepnutá deska		//LED2OUT vybrána				
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo


                //BIN stejný jako předchozí

                //napajeni stejné BIN stejný jako při LED1

                wait.ms(100);

                CtiPrumer(out mereno, 100, 100);
                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(),2);
                frm.Uloz_do_table("UKL_LED2OUT_MAX", mereno.ToString(), 2);


                //----------IKL
                sMereny = "IKL_MIN";
                //nastav napajeni

                //generátor nenastaven
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                // All routing is released to measure current, but the supply and BIN stay as they
                // were before.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                //BIN stejný jako předchozí

                MNastav(MERVST.uAmet, 0);

                // The meter was just switched to the microammeter range, so the longer 1 s wait
                // applies here.
                wait.ms(1000);

                CtiPrumer(out mereno, 100, 500);

                frm.Uloz_do_table(sMereny, mereno.ToString(),2);
                frm.Uloz_do_table("IKL_MAX", mereno.ToString(), 2);

                OdpojSignal();
            }


            #endregion

            #region převést Byte na hodnotu a nastavit DMUX

            // tato funkce obdrží proměnné hodnoty které převede na byte podle potřeby(pro dané testy specific)
            // y0-y7
            private static byte PrectiByte()
            {
                // The meter writes into U. The initial 0 only satisfies the out argument.
                double U = 0;
                byte Byte = 0;

                // Bit i is read from DMUX channel 5 set to i. Bit 0 is the least significant. For
                // example, high levels on channels 0 and 2 give 5.
                for (int i = 0; i < 8; i++)
                {
                    //nastavit mux y5.0 až y5.7
                    DMUXNastav(0, 0, 0, 1, 0, (byte)i, 6, 0); //sepnutá deska

                    // A 50 ms wait after each switch, before the meter is read. It runs eight
                    // times per byte, so one byte takes at least 400 ms.
                    wait.ms(50);

                    MCti(out U);

                    // Above 2 V reads as 1 and below 0.5 V as 0. Any level in between throws,
                    // which aborts the whole run.
                    if (U > 2)
                    {
                        Byte = (byte)(Byte + (1 << i));
                    }
                    else if (U < 0.5)
                    {
                        //nic
                    }
                    else
                        throw new Exception("Chyba čtení logcikého bytu na P5.0-P5.7");
                }

                // The byte is built only from levels that read clearly, since an undefined level
                // throws before this point.
                return Byte;
            }
            #endregion
            #region PULZ_DL_L1CH1
            /// <summary>
            /// A pulse test: drive the BIN pattern with the supply on, let the module count through
            /// the IPR route, then read the resulting byte over MUX5.Byte. The other PULZ methods
            /// differ only in the BIN value and the parameter name.
            /// </summary>
            private static void PULZ_DL_L1CH1()
            {
                const string sMereny = "PULZ_DL_L1CH1";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                // The BIN pattern sets which pulses are generated for this test. The six PULZ
                // tests each use their own value.
                BINNastav(1363);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                // This wait gives the module time to process the pulses before the byte is read.
                // Shortening it may change the byte.
                wait.ms(1500);

                // No DMUX is set here, because PrectiByte sets DMUX itself for each bit.
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                // An undefined logic level throws here, and in that case nothing is stored for
                // this parameter.
                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_DL_L1CH2
            private static void PULZ_DL_L1CH2()
            {
                const string sMereny = "PULZ_DL_L1CH2";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1619);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_DL_L1L2CH1
            private static void PULZ_DL_L1L2CH1()
            {
                const string sMereny = "PULZ_DL_L1L2CH1";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1491);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_DL_L2CH1
            private static void PULZ_DL_L2CH1()
            {
                const string sMereny = "PULZ_DL_L2CH1";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1427);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_DL_L2CH2
            private static void PULZ_DL_L2CH2()
            {
                const string sMereny = "PULZ_DL_L2CH2";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1683);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_KR_L1CH1
            private static void PULZ_KR_L1CH1()
            {
                const string sMereny = "PULZ_KR_L1CH1";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1379);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion

            #region PULZ_KR_L2CH2
            private static void PULZ_KR_L2CH2()
            {
                const string sMereny = "PULZ_KR_L2CH2";

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.e, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); //sepnutá deska

                BINNastav(1699);

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 3.6);

                wait.ms(500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.e, MUX4.e, MUX5.e, MUX6.mIPR_modul, MUX7.e);
                DMUXNastav(0, 0, 0, 0, 0, 0, 6, 0); //sepnutá deska

                wait.ms(1500);

                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.e, MUX5.Byte, MUX6.mIPR_modul, MUX7.e);


                byte Byte = PrectiByte();


                //save to table        
                frm.Uloz_do_table(sMereny, Byte.ToString(), 2);
                OdpojSignal();
            }
            #endregion



            #region TAMPER_OFF_MIN					//TAMPER_OFF_MAX
            /// <summary>
            /// Measures the output with the tamper off (BIN 1), then on (BIN 9 with the second
            /// supply argument at 12), and stores each reading as both MIN and MAX.
            /// </summary>
            private static void TAMPER_OFF_MIN()
            {
                string sMereny = "TAMPER_OFF_MIN";
                //nastav napajeni

                
                MUXNastav(MUX0.e, MUX1.e, MUX2.e, MUX3.kulicka50V, MUX4.r100, MUX5.e, MUX6.e, MUX7.e);
                // The DMUX channel 4 value 3 selects the tamper output on the same r100 path that
                // the LED OUT readings use.
                DMUXNastav(0, 0, 0, 1, 3, 0, 0, 0); //sepnutá deska		//TAMPER_OFF vybrána				
                //ukljid=1(bit0), merení kanálu v klidové poloze, stav foukání a hondování mimo

                BINNastav(1); //LED1 svití, ostatní klid

                MNastav(MERVST.Z, 0);
                ZNastav(3.6, 0);

                wait.ms(500);

                double mereno;
                CtiPrumer(out mereno, 100, 500);
                //save to table        
                frm.Uloz_do_table(sMereny, mereno.ToString(), 2);
                frm.Uloz_do_table("TAMPER_OFF_MAX", mereno.ToString(), 2);

                //TAMOER_ON do MAX

                sMereny = "TAMPER_ON_MIN";

                // The supply changes before BIN, and both settle together during the next wait.
                ZNastav(3.6, 12);
                BINNastav(9);
                wait.ms(500);

                CtiPrumer(out mereno, 100, 500);

                frm.Uloz_do_table(sMereny, mereno.ToString(), 2);
                frm.Uloz_do_table("TAMPER_ON_MAX", mereno.ToString(), 2);

                //--------TENHLE MÁ VYŠŠÍ VYHODNOTU----------
                BINNastav(1);
                // The tamper state and the second supply argument are put back before OdpojSignal
                // switches everything off.
                ZNastav(3.6, 0);

                OdpojSignal();
            }
            #endregion

        }

        #endregion




    }




}
