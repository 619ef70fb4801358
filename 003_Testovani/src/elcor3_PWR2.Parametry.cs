/*
 * Runs the parameter checks for one board from a grid of named rows. Parametry picks the rows to
 * test, opens the tester and a USB port, and calls the routine that handles each row's name. Most
 * routines set routing with MUXNastav and DMUXNastav, then apply ZNastav, BINNastav and MNastav.
 * They wait to settle, read with MCti, CtiPrumer or CekejNaInterval, and store values through
 * frm.Uloz_do_table, usually under both a _MIN and a _MAX name. Each routine ends with
 * OdpojSignal, and Tester_Close runs in a finally block whatever happens.
 */
using Telves.Comms.Core.Enums;

using System;
using System.Data;

using Tester;

namespace Testovani
{
    static partial class Testy {
        public static partial class elcor3_PWR2 {
            /// <summary>
            /// Rows are processed in the order Select returns them. An exception from any routine
            /// stops the loop and reaches the caller after Tester_Close has run.
            /// </summary>
            public static void Parametry() {                                                   
                DataTable tabParametry = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are selected.
                    // Otherwise the empty filter string selects every row.
                    DataRow[] parametry = tabParametry.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to test it returns before opening the tester or the USB port,
                    // but the finally block still calls Tester_Close.
                    if(parametry == null || parametry.Length.Equals(0))
                        return;

                    Tester_Open("PPZ319", 10);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow parametr in parametry)
                    {
                        string PARAM = parametr["PARAMETR"].ToString();
                        // Empty names are skipped, as are rows for which Namereno returns a
                        // non-empty string. The grouped routines shown here store a value under
                        // every name in their case list, so this check lets one call serve the
                        // whole group instead of running once per name.
                        if(string.IsNullOrEmpty(PARAM) || !string.IsNullOrEmpty(Namereno(PARAM)))
                        {
                            continue; 
                        }

                        // Called before the switch, so it also runs for names that fall through to
                        // default and are then skipped.
                        frm.Blikej_gridem(PARAM);
                        switch (PARAM)
                        {
                            // ID výrobního čísla (pouze do tabulky), nastavení id výrobního čísla
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            // *******************
                            // KALIBRACE OKRUHŮ
                            // *******************
                            case "KALIBZ_Z0P":
                                KALIBZ_Z0P();
                                break;
                            case "KALIBZ_Z1P":
                                KALIBZ_Z1P();
                                break;


                            case "EEPROM_WR":
                                EEPROM_WR();
                                break;
                            case "EEPROM_RD":
                                EEPROM_RD();
                                break;

                            // Eight names map to one routine: a single pass measures the current
                            // and the TP51, TP52 and TP53 voltages and fills all eight rows.
                            case "BAT_IKLID_2V_MIN":
                            case "BAT_IKLID_2V_MAX":
                            case "BAT_U_TP51_2V_MIN":
                            case "BAT_U_TP51_2V_MAX":
                            case "BAT_U_TP52_2V_MIN":
                            case "BAT_U_TP52_2V_MAX":
                            case "BAT_U_TP53_2V_MIN":
                            case "BAT_U_TP53_2V_MAX":
                                BAT_IKLID_2V_MIN();
                                break;

                            case "BAT_IKLID_6V_MIN":
                            case "BAT_IKLID_6V_MAX":
                            case "BAT_U_TP51_6V_MIN":
                            case "BAT_U_TP51_6V_MAX":
                            case "BAT_U_TP52_6V_MIN":
                            case "BAT_U_TP52_6V_MAX":
                            case "BAT_U_TP53_6V_MIN":
                            case "BAT_U_TP53_6V_MAX":
                                BAT_IKLID_6V_MIN();
                                break;

                            // All fourteen names are filled by one pass of BAT_IZAT_MIN, in the
                            // same order as listed here.
                            case "BAT_IZAT_MIN":
                            case "BAT_IZAT_MAX":
                            case "BAT_U_TP53_ZAT_MIN":
                            case "BAT_U_TP53_ZAT_MAX":
                            case "BAT_U_R1R2D6_MIN":
                            case "BAT_U_R1R2D6_MAX":
                            case "BAT_I_300mA_MIN":
                            case "BAT_I_300mA_MAX":
                            case "BAT_R_TRANZ_MIN":
                            case "BAT_R_TRANZ_MAX":
                            case "BAT_U_D1D2_MIN":
                            case "BAT_U_D1D2_MAX":
                            case "BAT_U_D1D2_DISCON_MIN":
                            case "BAT_U_D1D2_DISCON_MAX":
                                BAT_IZAT_MIN();
                                break;           


                            case "PS_IKLID_BAT_MIN":
                            case "PS_IKLID_BAT_MAX":
                            case "PS_IKLID_PS_MIN":
                            case "PS_IKLID_PS_MAX":
                            case "PS_U_TP14_MIN":
                            case "PS_U_TP14_MAX":
                            case "PS_U_TP53_MIN":
                            case "PS_U_TP53_MAX":
                            case "PS_IKLID_BAT_ZAT_MIN":
                            case "PS_IKLID_BAT_ZAT_MAX":
                            case "PS_I_PS_ZAT_MIN":
                            case "PS_I_PS_ZAT_MAX":
                            case "PS_U_T1D5_MIN":
                            case "PS_U_T1D5_MAX":
                            case "PS_R_TRANZ_MIN":
                            case "PS_R_TRANZ_MAX":
                            case "PS_U_TP20_MIN":
                            case "PS_U_TP20_MAX":
                            case "PS_U_TP43_MIN":
                            case "PS_U_TP43_MAX":
                                PS_IKLID_BAT_MIN();
                                break;


                            case "EVC_IKLID_ZAP_GSM_MIN":
                            case "EVC_IKLID_ZAP_GSM_MAX":
                                EVC_IKLID_ZAP_GSM_MIN();
                                break;

                            case "EVC_IKLID_VCC_GSM_MIN":
                            case "EVC_IKLID_VCC_GSM_MAX":
                                EVC_IKLID_VCC_GSM_MIN();
                                break;

                            case "U_VCC_GSM_ON_LOG0":
                            case "U_VCC_GSM_ON_MIN":
                            case "U_VCC_GSM_ON_MAX":
                            case "U_ZAP_GSM_ON_LOG0":
                            case "U_ZAP_GSM_ON_MIN":
                            case "U_ZAP_GSM_ON_MAX":
                                U_VCC_GSM_ON_LOG0();
                                break;

                            case "EXT_PWR_LOG0":
                            case "EXT_PWR_LOG1":
                                EXT_PWR_LOG0();
                                break;

                            case "LOGOUT_LOG0":
                            case "LOGOUT_LOG1":
                            case "SLEEP_LOG0":
                            case "SLEEP_LOG1":
                            case "ZAP_GSM_LOG1":
                            case "VCC_GSM_LOG1":
                                LOGOUT_LOG0();
                                break;

                            case "TEST_RXD_GSM":
                            case "TEST_TXD_GSM":
                                TEST_RXD_GSM();
                                break;

                            // Unknown names store nothing and go straight to the next row.
                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }        
            }

            
         

            /// <summary>
            /// Puts the fixture back into the setup each routine starts from: BINNastav(0), every
            /// MUX channel at 0b111, DMUX all zero, the DC20 range and ZNastav(0, 0). Routines set
            /// only the channels they use, so without this call one routine's settings would carry
            /// into the next.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                MUXNastav(0b111, 0b111, 0b111, 0b111, 0b111, 0b111, 0b111, 0b111);
                DMUXNastav(0, 0, 0, 0, 0, 0,      0, 0);
                MNastav(MERVST.DC20, 0); 
                ZNastav(0, 0); 
            }
        


            //**********************
            // KALIBRACE OKRUHŮ
            //**********************

            static void KALIBZ_Z0P()
            {
                const string pinname = "KALIBZ_Z0P";

                // 1) Nakrátko jako zátěž VCC_GSM

                MUXNastav(0b111, 0b111, 0b000, 0b111, 0b111, 0b111, 0b111, 0b000);
                // This first routing is held for 2000 ms and is then replaced by the measurement
                // routing below.
                DMUXNastav(0, 0, 7, 0, 0, 0, 0,       6);
                wait.ms(2000);
                MUXNastav(0b111, 0b111, 0b011, 0b111, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 1, 0, 0, 0,      0, 0);



                // 2) Změř kalibrační konstantu 3A vůči 200mA
                BINNastav(64);               // kalibrační algoritmus
                MNastav(MERVST.DC20, 0);                   // přesné měření
                ZNastav(3, 0);                             // INFO: kalibrace 3 ampéry!!!
                wait.ms(100);
                // The 3 here matches ZNastav(3, 0), just as KALIBZ_Z1P passes 5 to KalibZ1 after
                // ZNastav(0, 5). The first ZNastav argument pairs with KalibZ0 and the second with
                // KalibZ1. The result is stored with 3 as the last Uloz_do_table argument rather
                // than the 2 used by measurements.
                double k_CELKOVA_KALIB = KalibZ0(3, 0.2);
                frm.Uloz_do_table(pinname, k_CELKOVA_KALIB.ToString(), 3);
                OdpojSignal();
            }


            static void KALIBZ_Z1P()
            {
                const string pinname = "KALIBZ_Z1P";

                MUXNastav(0b111, 0b111, 0b111, 0b011, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 0, 7, 0, 0,      0, 0);

                BINNastav(0x80);
                MNastav(MERVST.DC20, 0);                 
                
                ZNastav(0, 5);              // nižší proud = větší přesnost měření 
                wait.ms(100);
                // The current passed here matches the second argument of ZNastav(0, 5) above, and
                // the 0.5 parallels the 0.2 passed to KalibZ0.
                double k_Z1_KALIB = KalibZ1(5, 0.5);
                frm.Uloz_do_table(pinname, k_Z1_KALIB.ToString(), 3);
                
                OdpojSignal();
            }


            static void EEPROM_WR()
            {
                const string pinname = "EEPROM_WR";

                // Builds a module record typed ELCOR3_PPLUS. dataBuf is first sized from that
                // struct, but is later replaced by the array Serialize returns.
                EEPROM.WRITE_M24C01 eeprom_dat = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_PPLUS);
                byte [] dataBuf = new byte[eeprom_dat.moduleInfo.GetStructSize()];


                MUXNastav(0b111, 0b111, 0b110, 0b110, 0b111, 0b111, 0b110, 0b111);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                // Same power-up sequence as EEPROM_RD: ZNastav(4.5, 0) and BINNastav(64), 200 ms,
                // then BINNastav(0x70) and 1000 ms before any I2C traffic. This keeps the write
                // and the later read-back under the same setup.
                ZNastav(4.5, 0);
                BINNastav(64);                
                wait.ms(200);

                BINNastav(0x70);
                wait.ms(1000);
                // Convert.ToUInt32 throws FormatException for empty or non-numeric serial text and
                // OverflowException above 4294967295. In that case nothing is written or stored,
                // OdpojSignal is not reached, and the Parametry run ends after Tester_Close.
                eeprom_dat.moduleInfo.serialNo= Convert.ToUInt32(frm.txtVyrC.Text);    
                eeprom_dat.moduleInfo.PCBver = HeliosVER_DPS();                          

                dataBuf = eeprom_dat.moduleInfo.Serialize();
                // Writes the serialized record to device EEPROM_I2C_address at offset
                // EEPROM_ADDR_T_MODULE_INFO. OK is stored once ZapisI2C returns without throwing.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, dataBuf, 4);

                frm.Uloz_do_table(pinname, "OK");
                OdpojSignal();
            }


            static void EEPROM_RD()
            {
                const string pinname = "EEPROM_RD";

                // eeprom_dat becomes the expected record, filled below from the same serial text
                // and HeliosVER_DPS source that EEPROM_WR uses. eepromDeser receives what the
                // device returns.
                EEPROM.WRITE_M24C01 eeprom_dat = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_PPLUS);
                byte [] dataBuf = new byte[eeprom_dat.moduleInfo.GetStructSize()];


                MUXNastav(0b111, 0b111, 0b110, 0b110, 0b111, 0b111, 0b110, 0b111);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(4.5, 0);
                BINNastav(64);                
                wait.ms(200);

                BINNastav(0x70);
                wait.ms(1000);

                EEPROM.WRITE_M24C01 eepromDeser = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ELCOR3_PPLUS);
            
                eeprom_dat.moduleInfo.serialNo= Convert.ToUInt32(frm.txtVyrC.Text);    
                eeprom_dat.moduleInfo.PCBver = HeliosVER_DPS();                          

                // Reads one struct size of bytes into dataBuf through ref, from the same device
                // and offset that EEPROM_WR writes to.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataBuf, eepromDeser.moduleInfo.GetStructSize(), 4);                
                eepromDeser.moduleInfo.Deserialize(dataBuf);

                // IsEqual decides between OK and ERR. The expected serial is read from
                // frm.txtVyrC.Text at this moment, so editing that text between EEPROM_WR and
                // EEPROM_RD changes what the read-back is compared with.
                frm.Uloz_do_table(pinname, eeprom_dat.IsEqual(eepromDeser) ? "OK" : "ERR");    

                OdpojSignal();
            }



            //*********************
            // 2V ZATIZENI
            //*********************

            static void BAT_IKLID_2V_MIN()
            {
                string[] nameMinMax = { "BAT_IKLID_2V_MIN", "BAT_IKLID_2V_MAX" }; 
                MUXNastav(0b111, 0b111, 0b111, 0b000, 0b111, 0b111, 0b111, 0b111);
                DMUXNastav(0, 0, 0, 0, 0, 0,      0, 0);

                // The current reading uses the R50 range with ZNastav(2.2, 0), followed by a 5000
                // ms wait before CekejNaInterval starts.
                BINNastav(64);
                MNastav(MERVST.R50, 0); //DC0.3
                ZNastav(2.2, 0);             

                wait.ms(5000);

                double ret;                                                        // int {0..16380}/1023*5V  /2kOhm  /120uV  => AD7/120/2kOhm => pro I=2A => 8190uA => AD=1,4mV
                CekejNaInterval(nameMinMax[0], out ret, 3, 200, 10000, 5000);      // pull down odpor 2kOhm
                frm.Uloz_do_table(nameMinMax[0], ret.ToString(), 2);    
                frm.Uloz_do_table(nameMinMax[1], ret.ToString(), 2);   
                
                string  nameMin = "BAT_U_TP51_2V_MIN"; 
                MUXNastav(0b111, 0b011, 0b111, 0b000, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 6, 0, 0, 0, 0,      0, 0);
                // The voltage readings switch to DC20. Each one is an averaged CtiPrumer(out ret,
                // 100, 300) taken after a 500 ms wait.
                MNastav(MERVST.DC20, 0);
                wait.ms(500);          
 
                CtiPrumer(out ret, 100, 300);  
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);   
                frm.Uloz_do_table("BAT_U_TP51_2V_MAX", ret.ToString(),   2);     
             
                nameMin ="BAT_U_TP52_2V_MIN"; 
                // Only the second DMUX value changes, from 6 to 4; the MUX routing from the TP51
                // step stays in place.
                DMUXNastav(0, 4, 0, 0, 0, 0,      0, 0);
                wait.ms(500);             
              
                CtiPrumer(out ret, 100, 300);     
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);   
                frm.Uloz_do_table("BAT_U_TP52_2V_MAX", ret.ToString(),   2);   
            
                nameMin = "BAT_U_TP53_2V_MIN"; 
                // For TP53 the route moves to the third MUX and DMUX channel (0b011 and 7), and
                // the second MUX channel goes back to 0b111.
                MUXNastav(0b111, 0b111, 0b011, 0b000, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 7, 0, 0, 0,      0, 0);
                wait.ms(500);            
                CtiPrumer(out ret, 100, 300);     
                frm.Uloz_do_table(nameMin, ret.ToString(),        2);   
                frm.Uloz_do_table("BAT_U_TP53_2V_MAX", ret.ToString(),   2);    
           
               
                OdpojSignal();
            }



            /// <summary>
            /// Same sequence as BAT_IKLID_2V_MIN, but with ZNastav(6, 0), a 6000 ms wait, and
            /// CekejNaInterval limits of 20000 and 0 in place of 10000 and 5000. The three voltage
            /// steps are identical.
            /// </summary>
            static void BAT_IKLID_6V_MIN()
            {
                string[] nameMinMax = { "BAT_IKLID_6V_MIN", "BAT_IKLID_6V_MAX" }; 
                MUXNastav(0b111, 0b111, 0b111, 0b000, 0b111, 0b111, 0b111, 0b111);
                DMUXNastav(0, 0, 0, 0, 0, 0,      0, 0);

                BINNastav(64);             
                MNastav(MERVST.R50, 0); //DC0.3
                ZNastav(6, 0);             

                wait.ms(6000);

                double ret;                                                    // 1mA = 0,263V  (150ohm bat-tp53 + 100ohm napěťový dělič)

                CekejNaInterval(nameMinMax[0], out ret, 3, 200, 20000, 0);    // pull down odopor 2kOhm
                
                frm.Uloz_do_table(nameMinMax[0], ret.ToString(), 2);    
                frm.Uloz_do_table(nameMinMax[1], ret.ToString(), 2);   
                
                string  nameMin = "BAT_U_TP51_6V_MIN"; 
                MUXNastav(0b111, 0b011, 0b111, 0b000, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 6, 0, 0, 0, 0,      0, 0);
                MNastav(MERVST.DC20, 0);
                wait.ms(500);          
 
                CtiPrumer(out ret, 100, 300);  
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);   
                frm.Uloz_do_table("BAT_U_TP51_6V_MAX", ret.ToString(),   2);     
             
                nameMin ="BAT_U_TP52_6V_MIN"; 
                DMUXNastav(0, 4, 0, 0, 0, 0,      0, 0);
                wait.ms(500);             
              
                CtiPrumer(out ret, 100, 300);     
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);   
                frm.Uloz_do_table("BAT_U_TP52_6V_MAX", ret.ToString(),   2);   
            
                nameMin = "BAT_U_TP53_6V_MIN"; 
                MUXNastav(0b111, 0b111, 0b011, 0b000, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 0, 7, 0, 0, 0,      0, 0);
                wait.ms(500);            
                CtiPrumer(out ret, 100, 300);     
                frm.Uloz_do_table(nameMin, ret.ToString(),        2);   
                frm.Uloz_do_table("BAT_U_TP53_6V_MAX", ret.ToString(),   2);    
           
               
                OdpojSignal();
            }
            
           
           
            /// <summary>
            /// One pass fills fourteen rows in a fixed order, and each step changes only part of
            /// the previous step's routing. Steps therefore depend on the setup they inherit and
            /// cannot be reordered or run alone. BAT_R_TRANZ also uses the current kept in i_300mA.
            /// </summary>
            static void BAT_IZAT_MIN()
            {
                string[] nameMinMax = { "BAT_IZAT_MIN", "BAT_IZAT_MAX" }; 
                MUXNastav(0b111, 0b011, 0b111, 0b000, 0b111, 0b111, 0b010, 0b111);
                DMUXNastav(0, 6, 7, 0, 0, 0,      0, 1);
                BINNastav(64);
                MNastav(MERVST.R50, 0);  
                ZNastav(4, 0);   
                wait.ms(200);                       


                // BAT_NON_IKLID is switched on only after the initial setup has settled for 200
                // ms. Another 200 ms pass before the averaged current reading.
                BINNastav(BINPIN.BAT_NON_IKLID, true);      
                wait.ms(200);
                
                double ret;

                CtiPrumer(out ret, 100, 300);   
                frm.Uloz_do_table(nameMinMax[0], ret.ToString(), 2);    
                frm.Uloz_do_table(nameMinMax[1], ret.ToString(), 2);   
                
                string  nameMin = "BAT_U_TP53_ZAT_MIN"; 
                // Keeps the DMUX setting and changes only the MUX (third channel to 0b011, last to
                // 0b001), with DC20 for the voltage reading.
                MUXNastav(0b111, 0b111, 0b011, 0b000, 0b111, 0b111, 0b010, 0b001);
                MNastav(MERVST.DC20, 0);  
                wait.ms(100);                       

                MCti(out ret);   
                frm.Uloz_do_table(nameMin, ret.ToString(),   2);   
                frm.Uloz_do_table("BAT_U_TP53_ZAT_MAX", ret.ToString(),   2);    

                nameMin = "BAT_U_R1R2D6_MIN"; 
                MUXNastav(0b011, 0b010, 0b111, 0b000,   0b111, 0b111, 0b111 ,0b001);
                DMUXNastav(2, 6,0,     0, 0, 0,     0,  1);
                MNastav(MERVST.DC20, 0);
             
                wait.ms(100);                       

                MCti(out ret);   
                frm.Uloz_do_table(nameMin, ret.ToString(),     2);   
                frm.Uloz_do_table("BAT_U_R1R2D6_MAX", ret.ToString(),     2);    

                nameMin = "BAT_I_300mA_MIN";
                // The last DMUX value goes to 3, and the switches change from Z2_100R to Z1_1R.
                // The reading returns to the R50 range, and its value is kept in i_300mA for the
                // next step.
                DMUXNastav(0,6,7, 0, 0, 0, 0, 3);
                BINNastav(BINPIN.Z2_100R, false); 
                BINNastav(BINPIN.Z1_1R, true);    
                MNastav(MERVST.R50, 0);  
                wait.ms(200);
           
                CtiPrumer(out ret, 100, 300);  
                double i_300mA=ret;
                frm.Uloz_do_table(nameMin, ret.ToString(),     2);    
                frm.Uloz_do_table("BAT_I_300mA_MAX", ret.ToString(),     2);        

                nameMin = "BAT_R_TRANZ_MIN";
                MUXNastav(0b010, 0b111,0b101,0b000,    0b111,0b111,0b111 ,0b001);
                DMUXNastav(2, 6, 1,  0, 0, 0, 0, 3);
                
                MNastav(MERVST.DC2, 0);
                wait.ms(100); 
                
                MCti(out ret); 
                // Divides the DC2 reading by the current from the BAT_I_300mA step; for example,
                // 0.06 / 0.3 gives 0.2. A zero current gives Infinity or NaN as a double rather
                // than an exception.
                ret/=i_300mA;

                frm.Uloz_do_table(nameMin, ret.ToString(),      2);  
                frm.Uloz_do_table("BAT_R_TRANZ_MAX", ret.ToString(),      2);  

                nameMin = "BAT_U_D1D2_MIN";
                // Only the first DMUX value changes, from 2 to 0. The MUX routing and DC2 range
                // from the BAT_R_TRANZ step stay.
                DMUXNastav(0, 6, 1, 0, 0, 0, 0, 3);  
                wait.ms(100); 
                
                MCti(out ret); 
                frm.Uloz_do_table(nameMin, ret.ToString(),      2);  
                frm.Uloz_do_table("BAT_U_D1D2_MAX", ret.ToString(),      2);  

                nameMin = "BAT_U_D1D2_DISCON_MIN";
                // Same as the D1D2 step except that the fourth MUX channel goes from 0b000 to
                // 0b111. DMUX and range are unchanged.
                MUXNastav(0b010, 0b111,0b101,0b111,    0b111,0b111,0b111 ,0b001);
                
                wait.ms(100); 
                
                MCti(out ret); 

                frm.Uloz_do_table(nameMin, ret.ToString(),      2);  
                frm.Uloz_do_table("BAT_U_D1D2_DISCON_MAX", ret.ToString(),      2);  
              

                OdpojSignal();
            }
        }
    }
}
