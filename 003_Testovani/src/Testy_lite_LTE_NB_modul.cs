/*
 * Runs production test sequences for two module variants on a hardware tester. Each Parametry
 * method takes the test codes selected in the form's grid, skips codes that already have a result
 * and passes each remaining code to a measurement or EEPROM routine. The routines drive the tester
 * through shared helpers (BINNastav, ZNastav, MUXNastav, DMUXNastav, MNastav, MCti), store
 * readings with frm.Uloz_do_table and finish with OdpojSignal, which returns the tester to an
 * idle, unpowered state. Tester_Open comes before the loop, and Tester_Close runs in a finally
 * block on every exit. The second class also opens usbC1 and writes module-info and battery
 * structures into I2C EEPROMs at the battery and modem addresses, then reads them back for
 * checking.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Ciselniky;
using EEPROM;
using KeyManager;
using System.Net.NetworkInformation;
using System.Drawing.Imaging;
using System.Net.Sockets;
using FTD2XX_NET;
using System.Management;
using Tester;

//// ini soubory:






namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Small sequence: it answers only the three identification codes and VER_DPS, and opens
        /// the tester with an empty name where the second class passes PPZ395 or PPZ363.
        /// </summary>
        public static class elcorLite_d_LTE_NBv2_modP
        {
            // Blok parametrů pro test LTE_NBv2_modP
            public static void Parametry()
            {
                // The rows come from the DataTable behind the grid, not from the grid's displayed
                // rows.
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is shown, only rows with TESTUJ = 1 run; when it is
                    // hidden, the empty filter makes Select return every row in the table.
                    DataRow[] drray = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Select returns an empty array, not null, when nothing matches; an early
                    // return here still passes through the finally block, so Tester_Close is
                    // called.
                    if (drray == null || drray.Length.Equals(0)) return;

                    // Testovací program
                    Tester_Open("", 10);
                    foreach (DataRow row in drray)
                    {
                        string p = row["PARAMETR"].ToString();    // kód testu z tabulky v DB
                        // Rows with an empty code are skipped, as are codes for which Namereno
                        // already returns a non-empty string.
                        if (string.IsNullOrEmpty(p) || !string.IsNullOrEmpty(Namereno(p))) continue;
                        frm.Blikej_gridem(p);

                        // The row is highlighted before the switch, so a code with no matching
                        // case is highlighted but gets no result and raises no error.
                        switch (p)
                        {
                            // info
                            case "POLE":
                            case "POLE_D_VYR_C":        // modémátor nepracuje s číselníky
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":                                     
                                VER_DPS();
                                break;
                        }
                    }

                }
                finally
                {
                    // Runs on normal completion, on the early return and when a routine throws, so
                    // a failed measurement still releases the tester.
                    Tester_Close();
                }
            }





            /// <summary>
            /// Puts the tester into its idle state in a fixed order: binary outputs cleared first,
            /// then both source setpoints set to zero, then every multiplexer disconnected except
            /// MUX6, which stays on AD_UBAT_OUT, and all DMUX channels set to 0.
            /// </summary>
            private static void OdpojSignal()
            {
                // napájení
                BINNastav(0); // odpojit zátěž, UCAP na NC, OUT se odpojí od zátěže
                ZNastav(0, 0);
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");

                wait.ms(200);   // časový odstup od dalšího testu
            }
        }





        // Přidání dálších I2C EEPROM
        public static partial class elcorLite_d_LTE_NB_modP2
        {
            /// <summary>
            /// These static fields keep their values between calls to Parametry; they are cleared
            /// only for the communication-test and modem-firmware operations and otherwise hold
            /// whatever an earlier run left in them.
            /// </summary>
            static IniReaderModem ini;                                          // čtečka konfiguračního souboru
            static string path_ini;                                             // cesta k konfiguračnímu souboru
            static string vyr_c_modemu;                                         // výrobní číslo z firmwaru modemu

            // Blok parametrů pro test LTE_NB_modP
            public static void Parametry()
            {
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] drray = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (drray == null || drray.Length.Equals(0)) return;

                    // Testovací program
                    if ((frm.id_operace_input == OPERACE_TEST_KOMUNIKACE_PRISTROJE) || (frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU))   // test komunikace
                    {
                        // The name passed to Tester_Open depends on the operation: PPZ395 for the
                        // communication test and modem firmware programming, PPZ363 for every
                        // other operation.
                        Tester_Open("PPZ395", 10);
                        ini = null;
                        path_ini = string.Empty;
                        vyr_c_modemu = string.Empty;
                    }
                    else
                        Tester_Open("PPZ363", 10);

                    // usbC1 is opened by its description at 38400 baud for every operation, after
                    // the tester; if this throws, the finally block still runs OdpojModem and
                    // Tester_Close.
                    usbC1.Open_Desc("PPZ148C1", 38400);

                    foreach (DataRow row in drray)
                    {
                        string p = row["PARAMETR"].ToString();    // kód testu z tabulky v DB
                        // Several codes below share one routine, which stores values for all of
                        // them with Uloz_do_table. A later row of the same group runs that routine
                        // again only if Namereno still returns empty for its code.
                        if (string.IsNullOrEmpty(p) || !string.IsNullOrEmpty(Namereno(p))) continue;                    
                        frm.Blikej_gridem(p);

                        switch (p)
                        {
                            // info
                            case "POLE":
                            case "POLE_D_VYR_C":        // modémátor nepracuje s číselníky
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "KALIBZ0P_3V6":
                            case "Iklid_3V6_MIN":
                            case "Iklid_3V6_MAX":
                            case "VBAT_3V6_MIN":
                            case "VBAT_3V6_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX":
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                            case "I_ZKRAT_3V6_MIN":
                            case "I_ZKRAT_3V6_MAX":
                            case "I_ZKRAT_2V_MIN":
                            case "I_ZKRAT_2V_MAX":
                            case "I_VYST_330_MIN":
                            case "I_VYST_330_MAX":
                            case "R57_MIN":
                            case "R57_MAX":
                            case "R78_MIN":
                            case "R78_MAX":
                            case "Q19_Q21_MIN":
                            case "Q19_Q21_MAX":
                            case "I_MAX_MIN":
                            case "I_MAX_MAX":
                            case "U_I_MAX_MIN":
                            case "U_I_MAX_MAX":
                                // KALIBZ0P_3V6 measures and stores every code in this list in one
                                // pass, so reaching any one of them runs the whole sequence.
                                KALIBZ0P_3V6();
                                break;
                            case "KONT_VYR_CISLA_A_CELL":
                                KONT_VYR_CISLA_A_CELL();
                                break;
                            case "KONT_VYR_CISLA_LTE_NB1_E":
                                KONT_VYR_CISLA_LTE_NB1_E();
                                break;
                            case "EEPROM_A_CELL_SINGLE_WR":
                                EEPROM_A_CELL_SINGLE_WR();
                                break;
                            case "EEPROM_A_CELL_DOUBLE_WR":
                                EEPROM_A_CELL_DOUBLE_WR();
                                break;
                            case "EEPROM_A_CELL_SINGLE_RD":
                                EEPROM_A_CELL_SINGLE_RD();
                                break;
                            case "EEPROM_A_CELL_DOUBLE_RD":
                                EEPROM_A_CELL_DOUBLE_RD();
                                break;
                            case "EEPROM_LTE_NB1_A1_E_WR":
                                EEPROM_LTE_NB1_A1_E_WR();
                                break;
                            case "EEPROM_LTE_NB1_A2_E_WR":
                                EEPROM_LTE_NB1_A2_E_WR();
                                break;
                            case "EEPROM_LTE_NB1_P1_E_WR":
                                EEPROM_LTE_NB1_P1_E_WR();
                                break;
                            case "EEPROM_LTE_NB1_P2_E_WR":
                                EEPROM_LTE_NB1_P2_E_WR();
                                break;
                            case "EEPROM_LTE_NB1_A1_E_RD":
                                EEPROM_LTE_NB1_A1_E_RD();
                                break;
                            case "EEPROM_LTE_NB1_A2_E_RD":
                                EEPROM_LTE_NB1_A2_E_RD();
                                break;
                            case "EEPROM_LTE_NB1_P1_E_RD":
                                EEPROM_LTE_NB1_P1_E_RD();
                                break;
                            case "EEPROM_LTE_NB1_P2_E_RD":
                                EEPROM_LTE_NB1_P2_E_RD();
                                break;
                            case "D6_MIN":                          
                            case "D6_MAX":                        
                            case "U_R53_R56_MIN":
                            case "U_R53_R56_MAX":
                            case "D7_MIN":
                            case "D7_MAX":
                                D6_MIN();
                                break;
                            case "I_ZAP_GSM_MIN":
                            case "I_ZAP_GSM_MAX":
                            case "U_MODEM_MIN":
                            case "U_MODEM_MAX":
                            case "U_COMP_ON_MIN":
                            case "U_COMP_ON_MAX":
                            case "U_COMP_OFF_MIN":
                            case "U_COMP_OFF_MAX":
                                I_ZAP_GSM_MIN();
                                break;                            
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
                            case "U_D3_MIN":
                            case "U_D3_MAX":
                            case "U_T1_MIN":
                            case "U_T1_MAX":
                                PWR2_0V8_MIN();
                                break;
                            case "U_NAP_MODEM_ZAT_MIN":
                            case "U_NAP_MODEM_ZAT_MAX":
                            case "I_NAP_MODEM_ZAT_MIN":
                            case "I_NAP_MODEM_ZAT_MAX":
                            case "U_Q1_Q3_Q13_MIN":
                            case "U_Q1_Q3_Q13_MAX":
                                U_NAP_MODEM_ZAT_MIN();
                                break;
                            case "U_SUPERKAP_MIN":
                            case "U_SUPERKAP_MAX":
                                U_SUPERKAP_MIN();
                                break;
                            case "PROG_MODEM_SIM7020E":
                            case "IMEI":
                            case "VER_SW_MODEM":
                                PROG_MODEM_SIM7020E();
                                break;

                            case "MODUL_BAT_SUP_MIN":
                            case "MODUL_BAT_SUP_MAX":
                                MODUL_BAT_SUP_MIN();
                                break;  

                            // The MODUL_ codes go to their own routines, separate from the codes
                            // with the same name but no prefix.
                            case "MODUL_PWR2_0V8_MIN":
                            case "MODUL_PWR2_0V8_MAX":                       
                            case "MODUL_PWR2_1V2_MIN":                      
                            case "MODUL_PWR2_1V2_MAX":                         
                            case "MODUL_U_EXT_PWR_OFF_MIN":                    
                            case "MODUL_U_EXT_PWR_OFF_MAX":
                            case "MODUL_PWR2_3V0_MIN":
                            case "MODUL_PWR2_3V0_MAX":
                            case "MODUL_U_EXT_PWR_ON_MIN":
                            case "MODUL_U_EXT_PWR_ON_MAX":
                            case "MODUL_I_IN_EXT_MIN":
                            case "MODUL_I_IN_EXT_MAX":
                            case "MODUL_U_IN_BAT_MIN":
                            case "MODUL_U_IN_BAT_MAX":
                            case "MODUL_U_D3_MIN":
                            case "MODUL_U_D3_MAX":
                            case "MODUL_U_T1_MIN":
                            case "MODUL_U_T1_MAX":
                                MODUL_PWR2_0V8_MIN();
                                break;

                            case "MODUL_U_NAP_MODEM_ZAT_MIN":
                            case "MODUL_U_NAP_MODEM_ZAT_MAX":
                            case "MODUL_I_NAP_MODEM_ZAT_MIN":
                            case "MODUL_I_NAP_MODEM_ZAT_MAX":
                            case "MODUL_U_Q1_Q3_Q13_MIN":
                            case "MODUL_U_Q1_Q3_Q13_MAX":
                                MODUL_U_NAP_MODEM_ZAT_MIN();
                                break;

                            case "MODUL_U_SUPERKAP_MIN":
                            case "MODUL_U_SUPERKAP_MAX":
                                MODUL_U_SUPERKAP_MIN();
                                break;

                            case "MODUL_VBAT_MIN":
                            case "MODUL_VBAT_MAX":
                            case "MODUL_U_MODEM_OFF_MIN":
                            case "MODUL_U_MODEM_OFF_MAX":
                                MODUL_VBAT_MIN();
                                break;

                            case "TEST_MODEM_SIM7020E":
                                TEST_MODEM_SIM7020E();
                                break;

                            case "PRACOVISTE":
                                PRACOVISTE();
                                break;

                            case "KOM_KONT_VYR_CISLA":           
                            case "KOM_TYP_MODEMU":             
                                KOM_KONT_VYR_CISLA();
                                break;
                            case "TYP_MODEMU_MODEM":            
                            case "TEST_AT":                     
                            case "ECHO_OFF":                     
                            case "SIM_OK":                     
                            case "VERZE_FW_MODEMU":           
                            case "SILA_SIGNALU":                     
                                KOMUNIKACE_MODEM();
                                break;
                            case "KOM_U_BAT_MIN":                    
                            case "KOM_U_BAT_MAX":
                                KOM_U_BAT_MIN();
                                break;
                        }
                    }

                }
                finally
                {                   
                    // OdpojModem runs before Tester_Close on every exit, including the early
                    // return when no rows are selected and a throw from any routine.
                    OdpojModem();                  // když se nepoužívá komunikace (OPERACE_TEST_KOMUNIKACE_PRISTROJE), ''modem off''

                    Tester_Close();
                }

            }


            // ============================================================================================================





            private static void OdpojSignal()
            {
                // napájení
                BINNastav(0); // odpojit zátěž, UCAP na NC, OUT se odpojí od zátěže
                // Same idle state as the first class's OdpojSignal. Each routine shown in this
                // class ends with it on normal completion, so every test code starts with the
                // supplies at zero, the loads off and only MUX6 routed.
                ZNastav(0, 0);
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");

                wait.ms(200);   // časový odstup od dalšího testu
            }





            /// <summary>
            /// Runs the supply and current sequence in one fixed order and stores 25 results. The
            /// order matters because later steps rely on state left by earlier ones: the 3.6 V
            /// setpoint, the A-cell and battery pins turned on for Iklid, and the current under the
            /// 330 load (value_I), which becomes the divisor for R57 and R78.
            /// </summary>
            private static void KALIBZ0P_3V6() // Kontrola spotřeb
            {
                string p = "KALIBZ0P_3V6";
                double value;

                MUXNastav(MUX0.AD_UCAP, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_NC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0);
                MNastav(MERVST.VDC, 0);
                // After a 1 s settle, KalibZ0q is called with 3.6 and 0.2, and its return value is
                // stored as the KALIBZ0P_3V6 result.
                wait.ms(1000);
                value = KalibZ0q(3.6, 0.2);
                frm.Uloz_do_table(p, value.ToString(), 2);
                // The 3.6 V setpoint is written again after the calibration, so the current
                // readings that follow start from that source setting whatever state KalibZ0q
                // leaves.
                ZNastav(3.6, 0);

                p = "Iklid_3V6_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC, MUX7.AD_NC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // NAP_A_CELL and NAP_BAT are turned on here, and nothing later in this method
                // turns them off before OdpojSignal.
                BINNastav(BINPIN.NAP_A_CELL, true);
                BINNastav(BINPIN.NAP_BAT, true);
                MNastav(MERVST.ADC, 0);
                wait.ms(2000);
                // Iklid is read through CekejNaInterval rather than a single MCti, after a 2 s
                // settle; the reading comes back through the out parameter.
                CekejNaInterval(p, out value, 1, 100, 5000, 1000);
                frm.Uloz_do_table(p, value.ToString(), 1);
                // The same reading is stored under both the _MIN and the _MAX code, and every
                // measurement below follows this pattern: one value fills both rows.
                frm.Uloz_do_table("Iklid_3V6_MAX", value.ToString(), 1);



                p = "VBAT_3V6_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_VBAT_HL, MUX7.AD_UBAT_OUT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V6_MAX", value.ToString(), 2);



                p = "EEPROM_U_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_EEPROM_VCC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_NC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", value.ToString(), 2);

                

                p = "UBAT_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_T1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("UBAT_MAX", value.ToString(), 2);



                // Zkrat baterie v klidu
                p = "I_ZKRAT_3V6_MIN";
                // The short-circuit current is read twice with the 7MM load, first at 3.6 V and
                // then at 2.0 V, each time 1 s after the load is turned on and followed by a 100
                // ms pause after it is turned off.
                ZNastav(3.6, 0);
                BINNastav(BINPIN.ULOAD_7MM_HL, true);   // ULOAD_7MM_HL
                MNastav(MERVST.ADC, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_3V6_MAX", value.ToString(), 1);
                BINNastav(BINPIN.ULOAD_7MM_HL, false);
                wait.ms(100);

                p = "I_ZKRAT_2V_MIN";
                ZNastav(2.0, 0);
                BINNastav(BINPIN.ULOAD_7MM_HL, true);   // ULOAD_7MM_HL
                MNastav(MERVST.ADC, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_2V_MAX", value.ToString(), 1);
                BINNastav(BINPIN.ULOAD_7MM_HL, false);
                wait.ms(100);                

                // Zkrat baterie v ALARM

                p = "I_VYST_330_MIN";
                // The supply goes back from 2.0 V to 3.6 V before the 330 load is applied.
                ZNastav(3.6, 0);
                BINNastav(BINPIN.ULOAD_330_HL, true);
                MNastav(MERVST.ADC, 0);
                wait.ms(1000);
                MCti(out value);
                // value_I keeps the current under the 330 load. The load stays on through R57, R78
                // and Q19_Q21, so those voltage readings are taken at this same current.
                double value_I = value;                
                frm.Uloz_do_table(p, value.ToString(), 1);
                frm.Uloz_do_table("I_VYST_330_MAX", value.ToString(), 1);





                p = "R57_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_UBAT_OUT, MUX2.AD_PWR2_TP21, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC, MUX7.AD_NC);
                DMUXNastav(0, 6, 4, 0, 0, 0, 0, 0);
                MNastav(MERVST.VDC_2, 0);
                wait.ms(100);
                MCti(out value);
                // Ohm's law: the voltage across the part divided by value_I, for example 0.33 read
                // against 0.01 gives 33. Both are doubles, so a zero current gives Infinity or
                // NaN, which is stored as text instead of raising an exception.
                value /= value_I;
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("R57_MAX", value.ToString(), 2);
                
                

                p = "R78_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_UBAT_OUT, MUX7.AD_PWR2_TP21);
                DMUXNastav(0, 0, 0, 0, 0, 0, 5, 7);
                MNastav(MERVST.VDC_2, 0);
                wait.ms(100);
                MCti(out value);
                // Same division as R57, with the meter routed through MUX6 and MUX7 instead of
                // MUX1 and MUX2.
                value /= value_I;
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("R78_MAX", value.ToString(), 2);

                p = "Q19_Q21_MIN";
                MUXNastav(MUX0.AD_NC, MUX1.AD_UBAT_OUT, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC, MUX7.AD_PWR2_TP21);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 7);
                MNastav(MERVST.VDC_2, 0);
                wait.ms(100);
                MCti(out value);
                // The reading is negated before it is stored, so -0.12 becomes 0.12; unlike R57
                // and R78 it stays a voltage and is not divided by value_I.
                value *= -1;
                frm.Uloz_do_table(p, value.ToString(), 1);
                frm.Uloz_do_table("Q19_Q21_MAX", value.ToString(), 1);
                // The 330 load goes off only after all three readings that depend on value_I have
                // been taken.
                BINNastav(BINPIN.ULOAD_330_HL, false);
                wait.ms(100);





                // Maximální spotřeba
                p = "I_MAX_MIN";
                // DET_TEST_6MM_HL is turned on and not turned off again in this method. It is
                // still on when U_I_MAX is read, and the next change to the binary outputs is the
                // one made by OdpojSignal.
                BINNastav(BINPIN.DET_TEST_6MM_HL, true);   // DET_TEST_6MM_HL
                MNastav(MERVST.ADC, 0);                
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 1);
                frm.Uloz_do_table("I_MAX_MAX", value.ToString(), 1);

                p = "U_I_MAX_MIN";
                // Same routing, DMUX setting and meter mode as VBAT_3V6, so U_I_MAX is the VBAT
                // reading repeated while DET_TEST_6MM_HL is on.
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC, MUX3.AD_NC, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_VBAT_HL, MUX7.AD_UBAT_OUT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                MNastav(MERVST.VDC, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(p, value.ToString(), 2);
                frm.Uloz_do_table("U_I_MAX_MAX", value.ToString(), 2);

                OdpojSignal();

            }                
            


            /// <summary>
            /// Reads the module-info block from the battery EEPROM and compares its serial number
            /// with the number typed in frm.txtVyrC. A mismatch stores ERR and then throws; the
            /// exception leaves the whole test loop and skips OdpojSignal here, but the finally
            /// block in Parametry still runs.
            /// </summary>
            private static void KONT_VYR_CISLA_A_CELL()
            {
                string p = "KONT_VYR_CISLA_A_CELL";
                WRITE_M24C01 write_M24C01 = new WRITE_M24C01(TYP_MODULE_INFO.TYPE_MODULE_IS_HELIOS_A_CELL);
                // The buffer is sized from the structure, so CteniI2C reads exactly one
                // module-info block.
                byte[] bytes = new byte[write_M24C01.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC_DMUX24, MUX3.AD_NC_DMUX24, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC_DMUX24, MUX7.AD_NC); // 7 out je odpojeno
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);              

                // Both sources are set to 3.6 V and the A-cell, battery and load-relay pins are
                // turned on, then a 1 s settle follows before the I2C transfer. The other EEPROM
                // routines repeat this setup, the LTE write with a 100 ms settle.
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.NAP_A_CELL, true);                            // zapojeno napájení A-cell
                BINNastav(BINPIN.NAP_BAT, true);                            // zapojeno napájení baterie
                BINNastav(BINPIN.ZATEZ_RELE, true);                            // zapojeno zátěžné relé
                wait.ms(1000);

                CteniI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, ref bytes, bytes.Length, 4);
                write_M24C01.moduleInfo.Deserialize(bytes);
                // Convert.ToUInt32 throws FormatException for an empty or non-numeric entry and
                // OverflowException above 4294967295, so a bad entry ends the routine before any
                // result is stored.
                if (write_M24C01.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text))
                {
                    frm.Uloz_do_table(p, "OK");
                }
                else
                {
                    frm.Uloz_do_table(p, "ERR");
                }
                // The throw happens only when Stav returns false for this code after the result
                // has been stored.
                if (!Stav(p))
                    throw (new Exception("Špatně zapsané výrobní číslo"));


                OdpojSignal();
            }




            /// <summary>
            /// Same check as the A-cell routine; the module type TYPE_MODULE_IS_LTE_NBv1_MODEM is
            /// used to size and decode the block.
            /// </summary>
            private static void KONT_VYR_CISLA_LTE_NB1_E()
            {
                string p = "KONT_VYR_CISLA_LTE_NB1_E";
                // This reads the module info at the same address as the A-cell check, but from the
                // modem EEPROM, where the LTE write step stores it.
                WRITE_M24C01 write_M24C01 = new WRITE_M24C01(TYP_MODULE_INFO.TYPE_MODULE_IS_LTE_NBv1_MODEM);
                byte[] bytes = new byte[write_M24C01.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC_DMUX24, MUX3.AD_NC_DMUX24, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC_DMUX24, MUX7.AD_NC); // 7 out je odpojeno
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.NAP_A_CELL, true);                            // zapojeno napájení A-cell
                BINNastav(BINPIN.NAP_BAT, true);                            // zapojeno napájení baterie
                BINNastav(BINPIN.ZATEZ_RELE, true);                           // zapojeno zátěžné relé
                wait.ms(1000);

                // Besides the module type, only the I2C address differs from the A-cell check, and
                // a failed comparison throws in the same way.
                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, ref bytes, bytes.Length, 4);
                write_M24C01.moduleInfo.Deserialize(bytes);
                if (write_M24C01.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text))
                {
                    frm.Uloz_do_table(p, "OK");
                }
                else
                {
                    frm.Uloz_do_table(p, "ERR");
                }
                if (!Stav(p))
                    throw (new Exception("Špatně zapsané výrobní číslo"));


                OdpojSignal();
            }





            /// <summary>
            /// Shared writer for both A-cell variants. It builds the structures for the given
            /// module type, fills in the serial number from the form and the PCB version from
            /// HeliosVER_DPS, and writes four blocks in turn to the battery EEPROM.
            /// </summary>
            private static void EEPROM_A_CELL_WR(string parametr, TYP_MODULE_INFO typ_modulu)
            {
                WRITE_M24C01 write_M24C01 = new WRITE_M24C01(typ_modulu);
                byte[] bytes = new byte[write_M24C01.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC_DMUX24, MUX3.AD_NC_DMUX24, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC_DMUX24, MUX7.AD_NC); // 7 out je odpojeno
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);                
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.NAP_A_CELL, true);                            // zapojeno napájení A-cell
                BINNastav(BINPIN.NAP_BAT, true);                            // zapojeno napájení baterie
                BINNastav(BINPIN.ZATEZ_RELE, true);             // zapojeno zátěžné relé
                wait.ms(1000);

                // The serial number is parsed before any write, so an invalid entry throws and
                // leaves the EEPROM unchanged.
                write_M24C01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                write_M24C01.moduleInfo.PCBver   = HeliosVER_DPS();
                bytes = write_M24C01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, bytes, 4);

                // Only the module-info block carries per-unit data; battery, batteryDuration and
                // batteryConst are written as the constructor set them up for typ_modulu, each to
                // its own EEPROM address.
                bytes = write_M24C01.battery.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT, bytes, 4);

                bytes = write_M24C01.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT_DURATION, bytes, 4);

                bytes = write_M24C01.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_BATT_CONST, bytes, 4);

                // OK is stored once all four ZapisI2C calls return; the matching _RD code compares
                // what was written with the expected values.
                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }            

            private static void EEPROM_A_CELL_SINGLE_WR()
            {
                // SINGLE and DOUBLE differ only in the result code and the module type passed to
                // the shared writer.
                EEPROM_A_CELL_WR("EEPROM_A_CELL_SINGLE_WR",TYP_MODULE_INFO.TYPE_MODULE_IS_HELIOS_A_CELL);
            }





            private static void EEPROM_A_CELL_DOUBLE_WR()
            {
                EEPROM_A_CELL_WR("EEPROM_A_CELL_DOUBLE_WR", TYP_MODULE_INFO.TYPE_MODULE_IS_HELIOS_A_CELL_DOUBLE);
            }
                        
            /// <summary>
            /// Builds an expected structure set the same way the writer does and compares it, using
            /// IsEqual, with a second set into which only the module-info block is read back. The
            /// other sections of write_M24C01_RD stay as the constructor built them. Unlike the
            /// serial-number checks, a mismatch stores ERR without throwing.
            /// </summary>
            private static void EEPROM_A_CELL_RD(string parametr, TYP_MODULE_INFO typ_modulu)
            {
                WRITE_M24C01 write_M24C01 = new WRITE_M24C01(typ_modulu);
                WRITE_M24C01 write_M24C01_RD = new WRITE_M24C01(typ_modulu);
                byte[] bytes = new byte[write_M24C01_RD.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC_DMUX24, MUX3.AD_NC_DMUX24, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC_DMUX24, MUX7.AD_NC); // 7 out je odpojeno
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.NAP_A_CELL, true);                            // zapojeno napájení A-cell
                BINNastav(BINPIN.NAP_BAT, true);                            // zapojeno napájení baterie
                BINNastav(BINPIN.ZATEZ_RELE, true);             // zapojeno zátěžné relé
                wait.ms(1000);

                CteniI2C(EEPROM_I2C_BATT_address, EEPROM_ADDR_T_MODULE_INFO, ref bytes, bytes.Length, 4);
                write_M24C01_RD.moduleInfo.Deserialize(bytes);
                write_M24C01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // The expected values come from the form and HeliosVER_DPS at read time, so if the
                // serial field changes between the write code and the read code, the comparison is
                // made against the new number.
                write_M24C01.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(parametr, write_M24C01.IsEqual(write_M24C01_RD) ? "OK" : "ERR");

                OdpojSignal();
            }



            static void EEPROM_A_CELL_SINGLE_RD()
            {
                // Same split as the writers: the result code and module type are the only
                // differences between the SINGLE and DOUBLE read checks.
                EEPROM_A_CELL_RD("EEPROM_A_CELL_SINGLE_RD", TYP_MODULE_INFO.TYPE_MODULE_IS_HELIOS_A_CELL);
            }

            static void EEPROM_A_CELL_DOUBLE_RD()
            {
                EEPROM_A_CELL_RD("EEPROM_A_CELL_DOUBLE_RD", TYP_MODULE_INFO.TYPE_MODULE_IS_HELIOS_A_CELL_DOUBLE); 
            }





            /// <summary>
            /// Same four-block write as EEPROM_A_CELL_WR, but to EEPROM_I2C_MODEM_address and with
            /// a 100 ms settle instead of 1 s. KONT_VYR_CISLA_LTE_NB1_E reads the module-info block
            /// back from that address.
            /// </summary>
            private static void EEPROM_LTE_NB1_E_WR(string parametr, TYP_MODULE_INFO typ_modulu)
            {
                WRITE_M24C01 write_M24C01 = new WRITE_M24C01(typ_modulu);
                byte[] bytes = new byte[write_M24C01.moduleInfo.GetStructSize()];
 
                MUXNastav(MUX0.AD_NC, MUX1.AD_NC, MUX2.AD_NC_DMUX24, MUX3.AD_NC_DMUX24, MUX4.AD_NC, MUX5.AD_NC, MUX6.AD_NC_DMUX24, MUX7.AD_NC); // 7 out je odpojeno
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.NAP_A_CELL, true);                            // zapojeno napájení A-cell
                BINNastav(BINPIN.NAP_BAT, true);                            // zapojeno napájení baterie
                BINNastav(BINPIN.ZATEZ_RELE, true);                            // zapojeno zátěžné relé
                wait.ms(100);

                write_M24C01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                write_M24C01.moduleInfo.PCBver = HeliosVER_DPS();
                bytes = write_M24C01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, bytes, 4);

                bytes = write_M24C01.battery.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT, bytes, 4);

                bytes = write_M24C01.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_DURATION, bytes, 4);

                bytes = write_M24C01.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_CONST, bytes, 4);

                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }

            static void EEPROM_LTE_NB1_A1_E_WR()
            {
                // A1 writes with TYPE_MODULE_IS_LTE_NBv1_MODEM, the same type that
                // KONT_VYR_CISLA_LTE_NB1_E uses to decode the block.
                EEPROM_LTE_NB1_E_WR("EEPROM_LTE_NB1_A1_E_WR", TYP_MODULE_INFO.TYPE_MODULE_IS_LTE_NBv1_MODEM);
            }
        }
    }
}
