/*
 * Runs the production test for this board: each grid row chosen for testing is passed to a routine
 * that sets the tester's multiplexers, demultiplexers, source, meter and binary outputs, takes a
 * reading or talks to the unit, and writes the result into the form's table. Parametry opens the
 * tester and both serial ports, sends each row to its routine, and closes everything in a finally
 * block, so a routine that throws ends the whole pass. Every routine ends with OdpojSignal, so the
 * next one starts from the same neutral setup. The routines share the static form frm, the ports
 * usbC0 and usbC1, and the modem ini fields.
 */
using System;
using System.Linq;
using System.Data;
using System.IO;
using System.Windows.Forms;
using GenDB;

using HANDLE = System.UInt32;
using PPZ_ID_HANDLE = System.UInt32;
using Telves.Comms.Core.Enums;
using Tester;
using Enums = Telves.Comms.Core.Enums;





namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// definice funkci pro plosny spoj elcorLite_d_2G_modP
        /// </summary>
        public static partial class elcorLite_d_2G_modP
        {
            #region Promenné a Definice

                    #region Ini Modem
                        /// <summary>
                        /// These fields are static, so their values stay set between calls to
                        /// Parametry. They are cleared only when the operation is the device
                        /// communication test or the modem firmware load.
                        /// </summary>
                        static IniReaderModem ini;
                        static string path_ini;
                        static string vyr_c_modemu;
                    #endregion


                    #region Def
                        /// <summary>
                        /// This is the entry point for one test pass. It filters the rows, opens
                        /// the tester and the ports, sends each row's PARAMETR to a test routine,
                        /// and closes everything at the end.
                        /// </summary>
                        public static void Parametry()
                        {
                            // The grid's DataSource must be a DataTable. Otherwise this cast
                            // throws before the try block, so the finally cleanup does not run.
                            DataTable dt = (DataTable) frm.grid.DataSource;
                            try
                            {
                                // OTESTUJ list DataRows
                                DataRow[] rows_otestuj = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                                // When the TESTUJ column is visible, only rows with TESTUJ = 1 are
                                // taken. When it is hidden, the empty filter makes Select return
                                // every row. Returning here with no rows still runs the finally
                                // block, which calls OdpojModem and Tester_Close.
                                if (rows_otestuj == null || rows_otestuj.Length.Equals(0)) return;

                                //Otevření Konfiguračních Portů
                                if (frm.id_operace_input == OPERACE_TEST_KOMUNIKACE_PRISTROJE || frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU)
                                {
                                    // The tester is opened by a different description depending on
                                    // the operation. The communication and firmware-load
                                    // operations also clear the static modem fields, so values
                                    // from an earlier run do not carry over.
                                    Tester_Open("PPZ395", 10);
                                    ini = null;
                                    path_ini = string.Empty;
                                    vyr_c_modemu = string.Empty;
                                }
                                else
                                {
                                    // Every other operation opens the tester under this
                                    // description. The static modem fields are left as they are.
                                    Tester_Open("PPZ362", 10);
                                }
                                
                                //Otevření Portů Modemu - USBC0 = PPZ148C0 - RS232/UART = COM 32
                                                      //- USBC1 = PPZ148C1 - RS232 = COM 5
                                usbC0.Open_Desc("PPZ148C0", 9600); 
                                // Both ports are opened at 9600 by device description before any
                                // row runs. Every modem routine below sends through usbC1.
                                usbC1.Open_Desc("PPZ148C1", 9600); 

                                // Parametry
                                foreach (DataRow row in rows_otestuj)
                                {
                                    //Obarví na žluto parametr, který se testuje.
                                    string parametr = row["PARAMETR"].ToString();

                                     // Pokud název parametru není definován a nelze je použít -> opustit iteraci a jdi na další Row
                                    if (string.IsNullOrEmpty(parametr) || !string.IsNullOrEmpty(Namereno(parametr))) continue;

                                       // Obarví BackColor 
                                     frm.Blikej_gridem(parametr);
 
                                     // Switch parametry
                                     switch (parametr)
                                     {
                                            //základní parametry:
                                           
                                            //Metoda pro kontrolu/identifikaci produktu
                                            case "POLE":
                                            // A row is skipped when its name is empty or when
                                            // Namereno already returns a value for it. Several
                                            // labels lead to the same routine, and that routine
                                            // fills all of their rows. So the first such row runs
                                            // it, and the rows after it are passed over.
                                            case "POLE_D_VYR_C":
                                            case "TESTER_VYR_C":
                                                // One identification routine serves all three
                                                // identification parameters.
                                                Tester_identif();
                                                break;
                                            //Metoda pro kontrolu/identifikaci verze DPS
                                            case "VER_DPS":
                                                // The board version check has its own routine.
                                                VER_DPS();
                                                break;
                                            //první měření se vypíná VBAT_3V 
                                            case "KALIBZ0P_3V0":
                                            case "I_KLID_MIN":
                                            case "I_KLID_MAX":
                                                // KALIBZ0P_3V0 stores its own row plus I_KLID_MIN
                                                // and I_KLID_MAX in one run. Their two labels only
                                                // need to start it when its own row has not run
                                                // first.
                                                KALIBZ0P_3V0();                                            
                                                break;
                                            //I co jde promenne nastavit, je fixni v soubory ini
                                            case "U38V_KONTROLA_MIN":
                                            case "U38V_KONTROLA_MAX":
                                            case "PROG_MODEM":
                                                // PROG_MODEM stores U38V_KONTROLA_MIN and _MAX,
                                                // PROG_MODEM, IMEI and VER_SW_MODEM. It throws if
                                                // the 38 V check or the SIM check fails, which ends
                                                // the whole pass.
                                                PROG_MODEM();                                            
                                                break;

                                            //KONT_VYR_CISLA
                                            case "KONT_VYR_CISLA":
                                                // If the serial number in the EEPROM does not match
                                                // the form's serial number, this throws and stops
                                                // the pass.
                                                KONT_VYR_CISLA();                                            
                                                break;

                                            //zapis do EEPROM
                                            case "EEPROM_RD":
                                                // This reads back and compares the module info
                                                // written by EEPROM_WR for this board type.
                                                EEPROM_RD();
                                                break;

                                        //Řízení 2G/LTE modulu
                                            //KP126150 - 2G 
                                            case "EEPROM_RD_KP126041":
                                                // This is the same read-back as EEPROM_RD, but it
                                                // uses the module-info type of the other board
                                                // variant.
                                                EEPROM_RD_KP126041();
                                                break;


                                            //zapis do EEPROM
                                            case "EEPROM_WR":
                                                // This writes the module info for this board type.
                                                EEPROM_WR();
                                                break;

                                        //Řízení 2G/LTE modulu
                                             //KP126150 - 2G
                                            case "EEPROM_WR_KP126041":
                                                // This is the write for the other board variant,
                                                // matching EEPROM_RD_KP126041.
                                                EEPROM_WR_KP126041();
                                                break;


                                            //CELL
                                            case "TIME_PULZ_ON_MIN":
                                            case "TIME_PULZ_ON_MAX":
                                            case "VDD_EXT_28V_MIN":
                                            case "VDD_EXT_28V_MAX":
                                            case "TEST_MODEM":  
                                            case "IKL_VBAT_SLEEP_MIN":  //PWR
                                            case "IKL_VBAT_SLEEP_MAX":  //PWR
                                            case "IVST_3V_MIN":
                                            case "IVST_3V_MAX":
                                            case "U_NAP38_3V_MIN":
                                            case "U_NAP38_3V_MAX":
                                            case "U_Q4_Q8_ON_MIN":
                                            case "U_Q4_Q8_ON_MAX":
                                            case "INA_I_38mA_MIN":
                                            case "INA_I_38mA_MAX":
                                                // Every label in this group goes to the one routine.
                                                // The MIN/MAX pairs are expected to be filled
                                                // together by that routine.
                                                TIME_PULZ_ON_MIN();                                            
                                                break;
                                            case "IVST_3V0_ZAT_MIN":
                                            case "IVST_3V0_ZAT_MAX":
                                            case "UNAP38_ZAT_MIN":
                                            case "UNAP38_ZAT_MAX":
                                            case "I_OMEZ_MIN":
                                            case "I_OMEZ_MAX":
                                                // This group of loaded-supply and current-limit
                                                // parameters is handled by a single routine.
                                                IVST_3V0_ZAT_MIN();                                            
                                                break;
                                            case "U_TP10_3V_MIN":
                                            case "U_TP10_3V_MAX":
                                            case "U_UBAT_MIN":
                                            case "U_UBAT_MAX":
                                            case "I_INA_MIN":
                                            case "I_INA_MAX":
                                            case "U_Q17_Q1_MIN":
                                            case "U_Q17_Q1_MAX":
                                                // A single routine handles these TP10, battery,
                                                // current and transistor readings.
                                                U_TP10_3V_MIN();
                                                break;
                                            //PWR
                                            case "PWR2_0V8_MIN":
                                            case "PWR2_0V8_MAX":
                                            case "PWR2_1V2_MIN":
                                            case "PWR2_1V2_MAX":
                                            case "U_EXT_PWR_OFF_MIN":
                                            case "U_EXT_PWR_OFF_MAX":
                                            case "PWR2_3V0_MIN":
                                            case "PWR2_3V0_MAX":
                                            case "U_EXT_PWR_ON_MIN":
                                            case "U_EXT_PWR_ON_MAX":
                                            case "I_IN_BAT_MIN":
                                            case "I_IN_BAT_MAX":      
                                            case "I_IN_EXT_MIN":   
                                            case "I_IN_EXT_MAX":  
                                            case "U_IN_BAT_MIN": 
                                            case "U_IN_BAT_MAX":  
                                            case "U_T1_MIN":    
                                            case "U_T1_MAX":  
                                            case "U_D9_MIN": 
                                            case "U_D9_MAX":  
                                                // The PWR block goes to PWR2_0V8_MIN, which is
                                                // expected to store every row listed above it.
                                                PWR2_0V8_MIN();
                                                break;
                                            //CELL LTE
                                            case "PROG_MODEM_LTE":
                                                // This is the LTE modem load, run as its own
                                                // parameter.
                                                PROG_MODEM_LTE();
                                                break;
                                            case "TIME_PULZ_ON_LTE_MIN":
                                            case "TIME_PULZ_ON_LTE_MAX":
                                            case "VDD_EXT_28V_LTE_MIN":
                                            case "VDD_EXT_28V_LTE_MAX":
                                            case "TEST_MODEM_LTE":
                                            case "IVST_3V_LTE_MIN":
                                            case "IVST_3V_LTE_MAX":
                                            case "U_NAP38_3V_LTE_MIN":
                                            case "U_NAP38_3V_LTE_MAX":
                                            case "U_Q4_Q8_ON_LTE_MIN":
                                            case "U_Q4_Q8_ON_LTE_MAX":
                                            case "INA_I_38mA_LTE_MIN":
                                            case "INA_I_38mA_LTE_MAX":
                                                // These are the LTE counterparts of the CELL group
                                                // above, handled by one routine.
                                                TIME_PULZ_ON_LTE_MIN();
                                                break;
                        
                                            
                                            //CELL TEST LTE
                                            //CELL TEST
                                            //EEPROM_RD_LTE
                                            //KP126110
                                            case "EEPROM_LTE_WR":
                                                // These are the EEPROM write and read for the LTE
                                                // variant.
                                                EEPROM_LTE_WR();
                                                break;
                                            case "EEPROM_LTE_RD":
                                                EEPROM_LTE_RD();
                                                break;

                                            //KP126150 - 2G
                                            case "U_MOD_ON_MIN":
                                            case "U_MOD_ON_MAX":
                                            case "U_MOD_OFF_MIN":
                                            case "U_MOD_OFF_MAX":
                                                // The modem on/off voltage pairs are measured in one
                                                // routine.
                                                U_MOD_ON_MIN();
                                                break;
                                            case "U_TP13_OFF_MIN":
                                            case "U_TP13_OFF_MAX":
                                            case "U_TP13_ON_MIN":
                                            case "U_TP13_ON_MAX":
                                            case "U_TP15_Q6_OFF_MIN":
                                            case "U_TP15_Q6_OFF_MAX":
                                            case "I_D6_ON_MIN":
                                            case "I_D6_ON_MAX":
                                                // The TP13, TP15/Q6 and D6 readings are measured
                                                // together.
                                                U_TP13_OFF_MIN();
                                                break;
                                            case "U_TP14_OFF_MIN":
                                            case "U_TP14_OFF_MAX":
                                            case "U_TP14_ON_MIN":
                                            case "U_TP14_ON_MAX":
                                            case "U_TP15_Q8_OFF_MIN":
                                            case "U_TP15_Q8_OFF_MAX":
                                            case "I_D7_ON_MIN":
                                            case "I_D7_ON_MAX":
                                                // The TP14, TP15/Q8 and D7 readings are measured
                                                // together. This mirrors the TP13 group above.
                                                U_TP14_OFF_MIN();
                                                break;
                                            //KP126041 - 2Glite/Modpartner
                                            case "EEPROM_2Glite_ModA_WR":
                                                // These are the EEPROM write and read for the
                                                // 2Glite/ModA variant.
                                                EEPROM_2Glite_ModA_WR();
                                                break;
                                            case "EEPROM_2Glite_ModA_RD":
                                                EEPROM_2Glite_ModA_RD();
                                                break;
                                            case "PRACOVISTE":
                                                // PRACOVISTE is called through the outer Testy
                                                // class, not this nested one.
                                                Testy.PRACOVISTE();
                                                break;
                                            //Metody testující komunikaci s modemem:
                                            //Metoda pro testování komunikace s Modemem
                                            case "KOM_KONT_VYR_CISLA":
                                            case "KOM_TYP_MODEMU":
                                            case "KOM_I_KLID_MIN":
                                            case "KOM_I_KLID_MAX":
                                                // These are the communication-test parameters,
                                                // filled by one routine.
                                                KOM_KONT_VYR_CISLA();
                                                break;
                                            case "TYP_MODEMU_MODEM":
                                            case "TEST_AT":
                                            case "ECHO_OFF":
                                            case "SIM_OK":
                                            case "VERZE_FW_MODEMU":
                                            case "SILA_SIGNALU":
                                                // These are the modem AT-level checks, filled by one
                                                // routine.
                                                KOMUNIKACE_MODEM();
                                                break;
                                            default:
                                                // Inside the switch, continue moves the foreach on
                                                // to the next row, so unknown parameter names are
                                                // ignored without error.
                                                continue;
                                    }
                                }
                            }
                            finally
                            {
                               // This cleanup runs after every completed pass, early return or
                               // thrown test failure. The modem is disconnected before the tester
                               // is closed, and any exception still reaches the caller.
                               OdpojModem(); 
                               Tester_Close();
                            }
                        }
                    #endregion
            #endregion

            #region Metody

            #region Metody Využívané
            //Z důvodu opakování v metodách "definice funkcí pro plošný spoj"
            private static void OdpojSignal()
            {
                //Odpoj na prvky od měření
                BINNastav(0);
                // The binary outputs are cleared first, then the source is set to zero. After that
                // the multiplexers go back to the neutral set, which keeps only MUX6 on KVP. Every
                // test routine ends with this call.
                ZNastav(0, 0);
                // This is the neutral multiplexer set. A routine that needs anything else must
                // call MUXNastav again after OdpojSignal.
                MUXNastav(MUX0.H, MUX1.H, MUX2.H, MUX3.H,
                            MUX4.H, MUX5.H, MUX6.KVP, MUX7.H);
                //Konec
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                //odpojeni na signalu
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // This short pause lets the relays and the source settle before the next routine
                // starts switching.
                wait.ms(200);
            }
            #endregion           
                        #region KALIBZ0P_3V0_e

                        ///Metoda první
                        //KALIBZ0P_3V0
                        //Měření '"U_1RS"' - Měřím Pin8 .__.Vybrat "SPI_CLK" & "~PDM_SDAT" ...Zapojit DPS first -> tester
                        
                        //3, 4, 5
                        private static void KALIBZ0P_3V0()
                        {
                            {
                                // The one name variable is reused later for the current test, so
                                // each stored row takes the name that is current at that moment.
                                string nazevTestu = "KALIBZ0P_3V0";

                                //nejdriv připojit na tester modul, pote zapojit baterie (5vade/uber cas)
                                BINNastav(BINPIN.VBAT_ON, true);                            //zapni VBAT_ON                                       
                                // VBAT_ON and VCC_ON are set first. The pause and OdpojSignal
                                // follow, and only then does the calibration routing begin.
                                BINNastav(BINPIN.VCC_ON, true);                            // zapnutí VCC - 3V
                                wait.ms(500);
                                OdpojSignal();  //odpojeni prvků a nastavení "neutrálního" stavu
                                // MUX0.A selects the input for the calibration reading. The other
                                // channels stay in the neutral OdpojSignal state.
                                MUXNastav(MUX0.A, MUX1.H, MUX2.H, MUX3.H, MUX4.H, MUX5.H, MUX6.KVP, MUX7.H);   

                                //měřím kalibrační napětí, 1 (Krok 3, 4, 5 )
                                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                                // The meter is switched to voltage mode (USS) before the source is
                                // set and the reading is taken.
                                MNastav(MERVST.USS, 0);
                                // The source is raised to 3 with the second value at 0 for
                                // calibration. After the reading it goes to 0, 0, then to 3, 3 for
                                // the quiescent-current step.
                                ZNastav(3, 0);                                                 
                                wait.ms(500);
                                // KalibZ0 gives the calibration value that goes into this test's
                                // own row.
                                double KalibracniNapeti = KalibZ0(3, 0.2);                                                       
                                // Ukládej to do tabulky pro RGB-0P              
                                frm.Uloz_do_table(nazevTestu, KalibracniNapeti.ToString(), 3);
                                
                                 //Krok 6
                                 ZNastav(0, 0);
                                 // Setting the source to zero and pausing comes before the
                                 // test-enable and relay outputs are switched on.
                                 wait.ms(100);

                                // EN_TEST_PLD and AD_RELE_ON are set next. Per the code's own
                                // comments, AD_RELE_ON presses the button on the board.
                                BINNastav(BINPIN.EN_TEST_PLD, true);                            // EN_TEST_PLD
                                BINNastav(BINPIN.AD_RELE_ON, true);                            // stlačení tlačítka
                                wait.ms(100);

                                //Krok 7
                                ZNastav(3, 3);
                                // From here on the name refers to the quiescent-current row.
                                nazevTestu = "I_KLID_MIN";
                                // The meter is switched to current mode, then given two seconds to
                                // settle before any reading.
                                MNastav(MERVST.I, 0);
                                // This is the two-second settle time after the meter switches to
                                // current mode.
                                wait.ms(2000);

                                //Krok 8
                                CekejNaInterval(nazevTestu, out KalibracniNapeti, 1, 100, 10000, 1000);
                                // CtiPrumer overwrites the value CekejNaInterval left in
                                // KalibracniNapeti. So only the averaged reading reaches the
                                // table, and the variable now holds a current despite its name.
                                CtiPrumer(out KalibracniNapeti, 100, 500); 

                                // The same value goes into the MIN row and the MAX row. Each is
                                // then judged against its own limit in the table.
                                frm.Uloz_do_table(nazevTestu, KalibracniNapeti.ToString(), 1);   
                                frm.Uloz_do_table("I_KLID_MAX", KalibracniNapeti.ToString(), 1);   

                                  // This returns the tester to the neutral state. It also clears
                                  // the enable and button outputs set above.
                                  OdpojSignal();           
                            } 
                        
                        }
                        #endregion
                        #region PROG_MODEM

                        //Priprava pro  6-10 !!!
                                        ///Metoda pátá
                                        //PROG_MODEM
                                        //Měřím '"U_1RS"' - Měřím Pin8 .__.Vybrat "SPI_CLK" & "~PDM_SDAT" ...Zapojit DPS first -> tester
                                        
                                        //2, 3, 4, 5
                                        private static void PROG_MODEM()
                                        {
                                                //~~~ OK/PLATNO ~~~//
                                                double napetiNaMeridle;
                                                // These start empty on purpose. After the steps
                                                // below, an empty line means every file command got
                                                // OK, and an empty imei or revision means that read
                                                // failed.
                                                string line = string.Empty;
                                                string imei = string.Empty;
                                                string revision = string.Empty;
                                                string odpovedModemu = string.Empty;

                                                //KROK1   ..  Zapíná +38V.. + 9: - nastaveno '2.5FIX'
                                                MUXNastav(MUX0.B, MUX1.H, MUX2.H, MUX3.H, MUX4.G, MUX5.F, MUX6.H, MUX7.H);   // nastavení muxu na napěťové zvětšení -- MUX0.B to AD_Q_F38V_Q7
                                                // The demultiplexer is set to match MUX0.B, so the
                                                // +38V/+3V signal is scaled down for the meter.
                                                DMUXNastav(3, 0, 0, 0, 6, 5, 0, 0);                                          // nastavení demuxu na napěťové zmenšení -- 3: AD_+38V+3V
                                                                                                                             //          U36 IN1_1   IN1_2   SW1     SW0       
                                                                                                                             //          0   0     0       0       0       zap
                                                                                                                             //          0   0     0       0       1       zap
                                                                                                                             //          0   0     0       1       0       zap
                                                                                                                             //          0   0     0       1       1       zap 
                                                                                                                             //          0   0     1       0       0       zap
                                                                                                                             //          0   0     1       0       1       zap
                                                                                                                             //          0   0     1       1       0       zap
                                                                                                                             //          0   0     1       1       1       vyp - nic nesvítí

                                                ZNastav(3.5, 0);                                                 // Metoda nastavení otevření/zavření potřebných relé dle představ na začátku

                                                // EEPROM/test open-drain enable is switched on after
                                                // the source, before the switch to AD_EVB.
                                                BINNastav(BINPIN.EN_TEST_OD, true);                            // EN_TEST_OD
                                                wait.ms(100);

                                                //KROK 2  prepnout AD_+38V+3V na AD_EVB //
                                                MUXNastav(MUX0.B, MUX1.A, MUX2.H, MUX3.H, MUX4.G, MUX5.F, MUX6.H, MUX7.H);   // nastavení muxu na napěťové zvětšení -- MUX1.A to AD_EVB
                                                // The second demultiplexer channel (3) is added to
                                                // match MUX1.A, which moves the measured signal to
                                                // AD_EVB.
                                                DMUXNastav(3, 3, 0, 0, 6, 5, 0, 0);
                                                                                                                            //          SW2  SW1
                                                                                                                            //          0    0   vyp - nic nesvítí
                                                                                                                            //          0    1   zap
                                                                                                                            //          1    0   vyp - nic nesvítí
                                                                                                                            //          1    1   vyp - nic nesvítí
                                                             
                                                wait.s(1);     //watchdog!!

                                                //--- Krok 3 - Pin8.PDM_SDAT - C00yyy --//   
                                                string nazevTestu = "U38V_KONTROLA_MIN";
                                                // MUX3.ALFA and MUX6.KVP are added here to route the
                                                // capacitor voltage to the meter for the U38V check.
                                                MUXNastav(MUX0.B, MUX1.A, MUX2.H, MUX3.ALFA, MUX4.G, MUX5.F, MUX6.KVP, MUX7.H);
                                                // The fourth demultiplexer channel is set to 3 to go
                                                // with MUX3.ALFA. The other channels are unchanged
                                                // from the previous step.
                                                DMUXNastav(3, 3, 0, 3, 6, 5, 0, 0);
                                                // The meter goes to voltage mode for a single
                                                // reading, with no waiting loop.
                                                MNastav(MERVST.USS, 0);                                          // nastavení měření (U) & rozsah + max - toto je upřesněno na Metodě MNastav
                                                wait.ms(100);
                                                // MCti takes one reading. No averaging and no
                                                // CekejNaInterval wait is used here.
                                                MCti(out napetiNaMeridle);
                                                // The one reading fills both U38V_KONTROLA rows,
                                                // which are checked against their limits just below.
                                                frm.Uloz_do_table(nazevTestu, napetiNaMeridle.ToString(), 2);                                                                           
                                                frm.Uloz_do_table("U38V_KONTROLA_MAX", napetiNaMeridle.ToString(), 2); 
                                                // The pass stops here if either limit fails, so the
                                                // modem is never programmed when the capacitor
                                                // voltage is out of range.
                                                if (!Stav(nazevTestu) || !Stav("U38V_KONTROLA_MAX")) throw new Exception("Chyba: Zkontroluj vývod kondenzátoru.");
                                                // This four-second wait comes after the voltage
                                                // check and before the SIM query.
                                                wait.s(4);                              //watchdog!!

                                                //----- KROK 4 - NAHRÁVÁNÍ MODEMU - odeslání parametrů ---------//
                                                nazevTestu = "PROG_MODEM";
                                                //cesta popis
                                                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                                                // The path is StartupPath joined with the current
                                                // grid row's PATH cell by plain string
                                                // concatenation. So PATH must begin with a directory
                                                // separator. A missing file throws and ends the
                                                // pass.
                                                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");



                                                // The SIM must be present before any file command is
                                                // sent. If the expected answer never arrives, the
                                                // routine throws.
                                                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, 25)) throw new Exception("Nebyla vložená SIM karta"); // Musí být přítomná

                                                // This marks the start of the command-file transfer
                                                // in the monitor output.
                                                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                                                //pokud najde v souboru nepovolený znak, ukončí zápis na modemu FLIR F318
                                                foreach (string s in File.ReadAllLines(path))
                                                {
                                                    // Each file line, empty ones included, is sent as a
                                                    // command and must be answered with OK. The first
                                                    // line that fails is kept, and the rest of the file
                                                    // is not sent.
                                                    if (!ModemAnswer(usbC1, usbC1, s, OK, 7))
                                                    {
                                                        // Only the failing command is kept. It ends up in
                                                        // the error text stored for PROG_MODEM.
                                                        line = s;
                                                        break;
                                                    }
                                                }
                                                // OK is stored when every line was accepted.
                                                // Otherwise the stored text names the failing line.
                                                frm.Uloz_do_table(nazevTestu, string.IsNullOrEmpty(line) ? "OK" : "ERR(zápis ze souboru " + line + " na 38400Bd)");

                                                // This marks the start of the IMEI read in the
                                                // monitor output.
                                                MonitorPrint("\r\n==========\r\nčtení IMEI");
                                                // The IMEI query must end with OK. Its full answer
                                                // lands in odpovedModemu, which the firmware query
                                                // later overwrites.
                                                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref odpovedModemu, 7, 1000))
                                                {
                                                    // OnlyDigitLine takes the all-digit line from the
                                                    // answer as the IMEI. The next line stores it in the
                                                    // database against the serial number typed in the
                                                    // form.
                                                    imei = OnlyDigitLine(odpovedModemu);

                                                    //Zapiš do Databáze
                                                    DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                                                    // This logs the IMEI and serial number just written
                                                    // to the database.
                                                    MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                                                }
                                                // The IMEI row gets the digits, or an error text
                                                // when the query failed.
                                                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

                                                // This marks the start of the modem firmware-version
                                                // read in the monitor output.
                                                MonitorPrint("\r\n==========\r\nčtení VER FW");
                                                // This answer is accepted when it contains the
                                                // REVISION marker, not OK.
                                                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref odpovedModemu, 7, 1000))
                                                {
                                                    // The line holding the marker is found, then the
                                                    // marker is cut out and spaces are trimmed. So a
                                                    // line with the marker followed by " 1.2" becomes
                                                    // "1.2".
                                                    revision = FindLine(odpovedModemu, REVISION).Replace(REVISION, "").Trim();
                                                }
                                                // If no version was read, the error text includes
                                                // the query that was sent.
                                                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(revision) ? revision : "ERR (čtení VER " + FW + ")");

                                                //Uspávání
                                                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1); //Modem je typo - F318............................................ 
                                                // The power-down answer is not checked. The wait
                                                // gives the modem time to shut down before the
                                                // outputs are reset.
                                                wait.s(3); //watchdog!!

                                                // velke zmeny:
                                                BINNastav(0);                                                                               //vypne vse (reset)                                               
                                                // After BINNastav(0) switches everything off, only
                                                // VBAT_ON is turned back on. Then OdpojSignal clears
                                                // the rest.
                                                BINNastav(BINPIN.VBAT_ON, true);                                                               // VBAT_ON                                                            
                                                // This one-second wait follows the reset before the
                                                // final OdpojSignal.
                                                wait.s(1); //watchdog!!!                     

                                                // This returns the tester to neutral after
                                                // programming.
                                                OdpojSignal();
                                        }
                        #endregion
                        #region KONT_VYR_CISLA
                        /// <summary>
                        /// This reads the module-info block from the EEPROM over I2C and compares
                        /// only its serial number with the one typed in the form. A mismatch
                        /// throws, so OdpojSignal is skipped and cleanup is left to Parametry's
                        /// finally block.
                        /// </summary>
                        private static void KONT_VYR_CISLA()
                        {
                            // The name is used both for the stored row and for the Stav check that
                            // decides whether to throw.
                            string nazevTestu = "KONT_VYR_CISLA";
                            //var 
                            //vzor struktury
                            EEPROM.WRITE_M24C01 eeStruct = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_ELCOR_LITE_d_2G_MODEM_P);
                            //prázdná struktura pro čtení
                            Byte[] eeByte = new Byte[eeStruct.moduleInfo.GetStructSize()];

                            //Krok 1 - Nastavení MUXu pro požadované napětí + akční člen + nastavení relé pro dané měření
                            MUXNastav(MUX0.H, MUX1.H, MUX2.MIN_V, MUX3.MIN_V, MUX4.H, MUX5.H, MUX6.MIN_V, MUX7.H);
                            // This is the routing used by all the EEPROM routines in this file:
                            // MIN_V on MUX2, MUX3 and MUX6, with matching demultiplexer channels.
                            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                            //Krok 2 - Zdroj napětí
                            ZNastav(3, 3);
                            // Both test-enable outputs must be on, with the source at 3, 3, before
                            // the I2C access.
                            BINNastav(BINPIN.EN_TEST_OD, true);                            
                            BINNastav(BINPIN.EN_TEST_PLD, true);                            
                            wait.ms(100);
                            
                            //Krok 3, 4 - Čtení registru z EEPROM
                            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref eeByte, eeByte.Length, 4);
                            //předání načtených hodnot do struktury
                            eeStruct.moduleInfo.Deserialize(eeByte);

                            //Výsledek
                            frm.Uloz_do_table(nazevTestu, eeStruct.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");

                            //Krok 7
                            if (!Stav(nazevTestu)) throw new Exception("Špatně zapsané výrobní číslo");
                            // This is reached only when the serial number matched.
                            OdpojSignal();
                        }

                        #endregion
                        #region EEPROM 24AA02 
                        /// <summary>
                        /// This rebuilds the expected module info from the form's serial number and
                        /// the board version from HeliosVER_DPS, then compares it with what the
                        /// EEPROM holds. Fields not set here keep the values the constructor gives
                        /// for this module type.
                        /// </summary>
                        private static void EEPROM_RD()
                        {
                            // The result row is OK only when IsEqual finds the expected structure
                            // and the one read back equal. There is no exception, so the pass goes
                            // on either way.
                            string nazevTestu = "EEPROM_RD";
                            //var 
                            //vzor struktury
                            EEPROM.WRITE_M24C01 eeStructWR = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_ELCOR_LITE_d_2G_MODEM_P);
                            //prazdna struktura pro cteni
                            EEPROM.WRITE_M24C01 eeStructRD = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_ELCOR_LITE_d_2G_MODEM_P);
                            //prázdná struktura na převod do bajtu
                            Byte[] eeByte = new Byte[eeStructRD.moduleInfo.GetStructSize()];

                            //OVení
                            MUXNastav(MUX0.H, MUX1.H, MUX2.MIN_V, MUX3.MIN_V, MUX4.H, MUX5.H, MUX6.MIN_V, MUX7.H);
                            // This is the same routing and supply as in the write routine, so
                            // reading happens under the conditions the block was written in.
                            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                            //Krok 2 - Zdroj napětí
                            ZNastav(3, 3);
                            BINNastav(BINPIN.EN_TEST_OD, true);                            
                            BINNastav(BINPIN.EN_TEST_PLD, true);
                            // This short pause before the I2C read lets the enables and the supply
                            // settle.
                            wait.ms(100);
                            
                            //Krok 3, 4 - Čtení registru z EEPROM
                            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref eeByte, eeByte.Length, 4);

                            //předání načtených hodnot do struktury
                            eeStructRD.moduleInfo.Deserialize(eeByte);
                            // Convert.ToUInt32 throws if the serial text in the form is not a
                            // valid unsigned number, and this ends the pass.
                            eeStructWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                            // The board version is taken from HeliosVER_DPS, as in the write
                            // routines, so both sides are built the same way.
                            eeStructWR.moduleInfo.PCBver = HeliosVER_DPS();

                            //Výsledek
                            frm.Uloz_do_table(nazevTestu, eeStructWR.IsEqual(eeStructRD) ? "OK" : "ERR");

                            //Vypnutí                        
                            OdpojSignal();
                        }

                        //KP126041 - 2Glite_ModA/ModemP
                        private static void EEPROM_RD_KP126041()
                        {
                            // This works like EEPROM_RD, but both structures use the module-info
                            // type of the other board variant. So it only matches a block written
                            // by EEPROM_WR_KP126041.
                            string nazevTestu = "EEPROM_RD_KP126041";
                            //var 
                            //vzor struktury
                            EEPROM.WRITE_M24C01 eeStructWR = new EEPROM.WRITE_M24C01(Enums.TYP_MODULE_INFO.MI_ELCOR_LITE_2G_MODPARTNER_MODEM_A);
                            //prazdna struktura pro cteni
                            EEPROM.WRITE_M24C01 eeStructRD = new EEPROM.WRITE_M24C01(Enums.TYP_MODULE_INFO.MI_ELCOR_LITE_2G_MODPARTNER_MODEM_A);
                            //prázdná struktura na převod do bajtu
                            Byte[] eeByte = new Byte[eeStructRD.moduleInfo.GetStructSize()];

                            //OVení
                            MUXNastav(MUX0.H, MUX1.H, MUX2.MIN_V, MUX3.MIN_V, MUX4.H, MUX5.H, MUX6.MIN_V, MUX7.H);
                            // The routing and supply are the same as in EEPROM_RD.
                            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                            //Krok 2 - Zdroj napětí
                            ZNastav(3, 3);
                            BINNastav(BINPIN.EN_TEST_OD, true);
                            BINNastav(BINPIN.EN_TEST_PLD, true);
                            // This short pause before the I2C read lets the enables and the supply
                            // settle.
                            wait.ms(100);

                            //Krok 3, 4 - Čtení registru z EEPROM
                            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref eeByte, eeByte.Length, 4);

                            //předání načtených hodnot do struktury
                            eeStructRD.moduleInfo.Deserialize(eeByte);
                            // The expected serial number and board version are built exactly as in
                            // EEPROM_WR_KP126041.
                            eeStructWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                            eeStructWR.moduleInfo.PCBver = HeliosVER_DPS();

                            //Výsledek
                            frm.Uloz_do_table(nazevTestu, eeStructWR.IsEqual(eeStructRD) ? "OK" : "ERR");

                            //Vypnutí                        
                            OdpojSignal();
                        }
                        /// <summary>
                        /// This fills the module info with the form's serial number and the board
                        /// version, serializes it, and writes it over I2C. The row is set to OK
                        /// once ZapisI2C returns. Checking the contents is left to EEPROM_RD, which
                        /// rebuilds the same structure.
                        /// </summary>
                        private static void EEPROM_WR()
                        {
                            // The name is only used for the stored result row.
                            string nazevTestu = "EEPROM_WR";
                            //var 
                            //vzor struktury
                            EEPROM.WRITE_M24C01 eeStructWR = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MI_ELCOR_LITE_d_2G_MODEM_P);
                            //prázdná struktura na převod do bajtu
                            Byte[] eeByte = new Byte[eeStructWR.moduleInfo.GetStructSize()];

                            //Krok 1 - Nastavení MUXu pro požadované napětí + akční člen + nastavení relé pro dané měření
                            MUXNastav(MUX0.H, MUX1.H, MUX2.MIN_V, MUX3.MIN_V, MUX4.H, MUX5.H, MUX6.MIN_V, MUX7.H);
                            // The I2C routing is the same one EEPROM_RD uses for the read-back.
                            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                            //Krok 2 - Zdroj napětí                        
                            ZNastav(3, 3);
                            BINNastav(BINPIN.EN_TEST_OD, true);
                            BINNastav(BINPIN.EN_TEST_PLD, true);
                            // This short pause before the write lets the enables and the supply
                            // settle.
                            wait.ms(100);

                            //Krok 3
                            eeStructWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                            // The same two fields that EEPROM_RD puts into its expected structure
                            // are set here.
                            eeStructWR.moduleInfo.PCBver = HeliosVER_DPS();
                            // Serialize replaces the zeroed buffer allocated above. So the byte
                            // count written is whatever Serialize returns.
                            eeByte = eeStructWR.moduleInfo.Serialize();

                            //Krok 4 - Zápis struktury do EEPROM
                            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, eeByte, 4);
                            // This gives the EEPROM time to finish its internal write before
                            // OdpojSignal switches the setup off.
                            wait.ms(200);

                            //Krok 7
                            frm.Uloz_do_table(nazevTestu, "OK");

                            //Vypnutí                           
                            OdpojSignal();                      
                        }

                        //KP126041 - 2Glite_ModA/ModemP
                        private static void EEPROM_WR_KP126041()
                        {
                            // This is the counterpart of EEPROM_WR for the other board variant.
                            // The only difference is the module-info type passed to the
                            // constructor.
                            string nazevTestu = "EEPROM_WR_KP126041";
                            //var 
                            //vzor struktury
                            EEPROM.WRITE_M24C01 eeStructWR = new EEPROM.WRITE_M24C01(Enums.TYP_MODULE_INFO.MI_ELCOR_LITE_2G_MODPARTNER_MODEM_A);
                            //prázdná struktura na převod do bajtu
                            Byte[] eeByte = new Byte[eeStructWR.moduleInfo.GetStructSize()];

                            //Krok 1 - Nastavení MUXu pro požadované napětí + akční člen + nastavení relé pro dané měření
                            MUXNastav(MUX0.H, MUX1.H, MUX2.MIN_V, MUX3.MIN_V, MUX4.H, MUX5.H, MUX6.MIN_V, MUX7.H);
                            // The routing is the same as in EEPROM_WR.
                            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                            //Krok 2 - Zdroj napětí
                            ZNastav(3, 3);
                            BINNastav(BINPIN.EN_TEST_OD, true);
                            BINNastav(BINPIN.EN_TEST_PLD, true);
                            // This short pause before the write lets the enables and the supply
                            // settle.
                            wait.ms(100);

                            //Krok 3
                            eeStructWR.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                            // The serial number and board version are set the same way
                            // EEPROM_RD_KP126041 expects them.
                            eeStructWR.moduleInfo.PCBver = HeliosVER_DPS();
                            // The serialized bytes replace the preallocated buffer before the
                            // write.
                            eeByte = eeStructWR.moduleInfo.Serialize();

                            //Krok 4 - Zápis struktury do EEPROM
                            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, eeByte, 4);
                            // This gives the EEPROM time to finish the write before the final
                            // disconnect.
                            wait.ms(200);

                            //Krok 7
                            frm.Uloz_do_table(nazevTestu, "OK");

                            //Vypnutí                           
                            OdpojSignal();
                        }
                        #endregion            
            #endregion
        }
    }    
}
