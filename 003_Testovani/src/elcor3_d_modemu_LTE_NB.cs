/*
 * Runs the selected test rows for a modem board one by one. Parametry opens the tester and both
 * usbC ports, then calls one routine per row whose name has no measured value yet. Each routine
 * covers a group of names and stores values for them itself. Every measurement routine ends with
 * OdpojSignal, so the next one starts from the same rest state. The finally block always calls
 * OdpojModem and then Tester_Close, whether the loop ends, returns early or throws.
 */
using System;
using System.Data;
using Telves.Comms.Core.Enums;
using ModbusPPZ;
using Myarray;
using Ciselniky;
using Tester;
using BIN_PIN = Tester.BINPIN;
using Merst = Tester.MERVST;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_modemu_LTE_NB
        {
            #region Promenne
            /// <summary>
            /// Set to null, with path_ini and vyr_c_modemu cleared, for operations 68 and 71. For
            /// any other operation Parametry leaves all three as they were.
            /// </summary>
            private static IniReaderModem ini; 
            private static string path_ini;
            private static string vyr_c_modemu;
            private const BINPIN SWv30_low = BINPIN.BIN1; // UPOON = low
            #endregion Promenne
            #region Funkce
            /// <summary>
            /// Picks the rows, opens the tester chosen by frm.id_operace_input, dispatches each row
            /// by its PARAMETR name, and always runs the teardown.
            /// </summary>
            public static void Parametry()
            {
                DataTable param = (DataTable)frm.grid.DataSource;

                try
                {
                    // With the TESTUJ column visible, only rows with TESTUJ = 1 run; with it
                    // hidden, the empty filter selects every row. No rows means an early return,
                    // yet the finally block still runs OdpojModem and Tester_Close.
                    DataRow[] rows = param.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                    // Operations 68 and 71 open PPZ394 and start without modem settings. Operation
                    // 55 and every other value open PPZ378.
                    switch (frm.id_operace_input)
                    {
                        case 68:    // Kontrola modem elekomu. LTE-CatNB
                        case 71:    // Kontrola a nastaveni modem vodomeru. NB-IoT
                            Tester_Open("PPZ394", 10);  // 07.2024 - ppz394 rev4
                            // Pro tyto operace nebudou Inicilizovany EEprom
                            ini = null;
                            path_ini = string.Empty;
                            vyr_c_modemu = string.Empty;
                            break;

                        case 55:    // Elko
                        default:    // Navsadit
                            Tester_Open("PPZ378", 10);
                            break;
                    }

                    // Both ports are opened at 9600 once per call, before any row runs.
                    usbC0.Open_Desc("PPZ148C0", 9600);
                    usbC1.Open_Desc("PPZ148C1", 9600);

                    foreach (DataRow row in rows)
                    {
                        string nazev_testu = row["PARAMETR"].ToString();

                        // Rows without a name are skipped, and so are names already holding a
                        // value. KALIBZ0P_3V6, for example, also stores I_KLID_MIN and I_KLID_MAX,
                        // so later rows of a group are passed over once Namereno reports a value
                        // for them.
                        if (string.IsNullOrEmpty(nazev_testu) || !string.IsNullOrEmpty(Namereno(nazev_testu))) continue;

                        frm.Blikej_gridem(nazev_testu);

                        // Names sharing a case run one routine that measures the whole group in
                        // one pass. A name not listed falls to default and is left unmeasured.
                        switch (nazev_testu)
                        {
                            //3
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            //5
                            case "VER_DPS":
                                VER_DPS();
                                break;

                            //11,12,13
                            case "KALIBZ0P_3V6":
                            case "I_KLID_MIN":          //Namereno limit pro komunikaci por
                            case "I_KLID_MAX":
                                KALIBZ0P_3V6();
                                break;

                            //21, 22, 23, 24, 25, 26, 27, 28, 49, 50
                            case "KALIBZ0P_3V6_II":
                            case "I_ZATEZ_MIN":
                            case "I_ZATEZ_MAX":
                            case "U_Q2_OFF_MIN":
                            case "U_Q2_OFF_MAX":
                            case "U_Q2_ON_MIN":
                            case "U_Q2_ON_MAX":
                            case "U_INA230_3V6_MIN": // napajeci napeti cidla
                            case "U_INA230_3V6_MAX":
                            case "I_INA_ZAT_MIN": // nat. Iout
                            case "I_INA_ZAT_MAX":
                                KALIBZ0P_3V6_II();
                                break;

                            //31, 32, 33, 34, 36, 47, 48, 52, 54, 56, 58, 60, 62, 64
                            case "KALIBZ0P_3V6_III":
                            case "Uo_MODEM_2V8_MIN":
                            case "Uo_MODEM_2V8_MAX":
                            case "Io_MODEM_2V8_MIN":
                            case "Io_MODEM_2V8_MAX":
                            case "Uz_MODEM_2V8_MIN":
                            case "Uz_MODEM_2V8_MAX":
                            case "Iz_MODEM_2V8_MIN":
                            case "Iz_MODEM_2V8_MAX":
                            case "Uo_MODEM_3V6_MIN":
                            case "Uo_MODEM_3V6_MAX":
                            case "Io_MODEM_3V6_MIN":
                            case "Io_MODEM_3V6_MAX":
                            case "Uz_MODEM_3V6_MIN":
                            case "Uz_MODEM_3V6_MAX":
                            case "Iz_MODEM_3V6_MIN":
                            case "Iz_MODEM_3V6_MAX":
                            case "Uo_MODEM_5V5_MIN":
                            case "Uo_MODEM_5V5_MAX":
                            case "Io_MODEM_5V5_MIN":
                            case "Io_MODEM_5V5_MAX":
                            case "Uz_MODEM_5V5_MIN":
                            case "Uz_MODEM_5V5_MAX":
                            case "Iz_MODEM_5V5_MIN":
                            case "Iz_MODEM_5V5_MAX":
                            case "U_TP15_MODEM_ON_MIN":
                            case "U_TP15_MODEM_ON_MAX":
                                KALIBZ0P_3V6_III();
                                break;

                            //38, 39, 40, 41, 45, 46
                            case "KALIBZ0P_3V3": //kalibrace na 3.3V
                            case "U_TP15_OFF_MIN":
                            case "U_TP15_OFF_MAX":
                            case "U_TP15_ON_MIN":
                            case "U_TP15_ON_MAX":
                                KALIBZ0P_3V3();
                                break;                            

                            //70 
                            case "KONT_VYR_CISLA": // 07.2021 - Novy parametr ("KONT_VYR_CISLA"), ktery byl dopsan v dubnu 2021 do tabulky. Testovaci program ho musi nejdrive zapsat.
                                KONT_VYR_CISLA();
                                break;

                            //68 LTE-CatNB
                            case "EEPROM_LTE_NB_modE_WR":   //69
                                EEPROM_LTE_NB_modE_WR();
                                break;

                            //68 LTE-CatNB
                            case "EEPROM_LTE_NB_modE_RD": //73
                                EEPROM_LTE_NB_modE_RD();
                                break;


                            //75, 76, 77, 78,79, 80, 81, 82,83,84      // SIMCOM 7020 
                            case "PROG_MODEM_SIM7020E":
                            case "IMEI":
                            case "VER_SW_MODEM":
                            case "VDD_EXT_ON_1V8_MIN":
                            case "VDD_EXT_ON_1V8_MAX":
                            case "VDD_EXT_OFF_1V8_MIN":
                            case "VDD_EXT_OFF_1V8_MAX":
                            case "I_KLID_MOD_ON_MIN":
                            case "I_KLID_MOD_ON_MAX":
                            case "I_KLID_MOD_OFF_MIN":
                            case "I_KLID_MOD_OFF_MAX":
                                PROG_MODEM_SIM7020E();
                                break;

                            //85
                            case "PRACOVISTE":
                                PRACOVISTE();
                                break;

                            //86, 87
                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                                KOM_KONT_VYR_CISLA();
                                break;

                            //93,94
                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                                KOM_I_KLID_MIN();
                                break;
 
                            //95, 96, 97, 98, 99, 100, 101
                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "SILA_SIGNALU":
                                KOMUNIKACE_MODEM(); 
                                break;

                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs after a normal end, an early return or an exception. The closing modem
                    // command is sent before Tester_Close.
                    OdpojModem();
                    Tester_Close();
                }
            }
            /// <summary>
            /// Rest state between routines: BINNastav(0) for the binary outputs, both ZNastav
            /// values at 0, every MUX FREE except MUX6 on U_bat, and every DMUX channel at 0. A 200
            /// ms pause follows.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);                        //vypnuti binu
                ZNastav(0, 0);
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Calibrates at 3.6 against MUX0.U_ref3_3 with KalibZ0q. It then sets both ZNastav
            /// values to 3.6, frees every MUX, switches BIN4 on and reads the idle current, whose
            /// single value fills I_KLID_MIN and I_KLID_MAX.
            /// </summary>
            private static void KALIBZ0P_3V6()
            {
                string par = "KALIBZ0P_3V6";

                MUXNastav(MUX0.U_ref3_3, 
                MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0); 
                MNastav(Merst.Udc, 0);                      
                wait.ms(1000);

                double hodnota = KalibZ0q(3.6, 0.2);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);

                //cteni I_KLID_MIN
                ZNastav(3.6, 3.6);
                par = "I_KLID_MIN";
                MUXNastav(MUX0.FREE, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.FREE, MUX7.FREE);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(BIN_PIN.BIN4, true);             //BIN4 UVEN Solar - Napájení odpojit po ukončení testu
                MNastav(Merst.Imin, 0);
                // Stays two seconds in Imin mode before CekejNaInterval is called with 1000 as its
                // last argument.
                wait.ms(2000);

                CekejNaInterval(par, out hodnota, 1, 100, 5000, 1000); // priblizne 26uA

                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", hodnota.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 3.6 on RM4, then switches BIN4, BIN6 and BIN10 on, followed by
            /// SWv30_low. It reads a chain of meter values, then takes supply voltage and current
            /// from I2C registers at regINA.AdrModul.
            /// </summary>
            private static void KALIBZ0P_3V6_II()
            {
                string par = "KALIBZ0P_3V6_II";                 

                EEPROM.WRITE_M24C01 wr = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.T_MODULE_95);
                // This buffer, sized for the T_MODULE_95 layout, serves only as the receive buffer
                // for the register 1 reads. Just its first two bytes enter the value.
                byte[] buff_MODULE_95 = new byte[wr.moduleInfo.GetStructSize()];

                byte[] registr = new byte[2];

                MUXNastav(MUX0.RM4, MUX1.FREE, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0);
                MNastav(Merst.Udc, 0);
                wait.ms(1000);

                double hodnota = KalibZ0q(3.6, 0.2);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);

                //Testování REED kontaktu v3.1 a LTE YR
                ZNastav(3.6, 3.6);

                // I_ZATEZ_MIN,MAX
                par = "I_ZATEZ_MIN";
                BINNastav(BIN_PIN.BIN4, true);             //BIN4 UVEN Solar - Napájení odpojit po ukončení testu
                BINNastav(BINPIN.BIN6, true);  // BIN11 Spust
                BINNastav(BIN_PIN.BIN10, true);            //BIN10 Zap. bateria
                wait.ms(100);

                MUXNastav(MUX0.RM4, MUX1.RM2, MUX2.FREE, MUX3.FREE, MUX4.FREE, MUX5.FREE, MUX6.U_bat, MUX7.FREE);
                DMUXNastav(5, 3, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                // SWv30_low goes on after the routing has had 100 ms. The current reading waits a
                // further 500 ms.
                BINNastav(SWv30_low, true);                        //BIN1 UPOON = low

                MNastav(Merst.Imin, 0);
                wait.ms(500);

                // % diferenciační faktory
                CekejNaInterval(par, out hodnota, 1, 100, 5000, 1000 );  //priblizne 41 mA (106 mA při zapnutém komunikačním modulu není proudový chránič s omezením a napajeni se nachazi 1~4Ohm za napetim 3,3V)

                frm.Uloz_do_table(par, hodnota.ToString(), 1);
                frm.Uloz_do_table("I_ZATEZ_MAX", hodnota.ToString(), 1);

                //odpojeni signálu při výkonném proud. klidu (ThIN)

                //U_Q2_OFF_MIN

                par = "U_Q2_OFF_MIN";
                // U_Q2_OFF and U_Q2_ON differ only in MUX2. Here it is RM3 with DMUX channel 2 at
                // 2; for ON it is FREE with channel 2 at 0. MUX0 stays on RM4 while its DMUX
                // channel is 0.
                MUXNastav(MUX0.RM4, MUX1.RM2, MUX2.RM3, MUX3.FREE, MUX4.RM6, MUX5.FREE, MUX6.FREE, MUX7.FREE);
                DMUXNastav(0, 3, 2, 0, 5, 0, 0, 0);
                MNastav(Merst.Udc, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);  // byl nulovy rozdil mezi limitem a naměřenou hodnotou a továrna měla problem s uložením

                frm.Uloz_do_table("U_Q2_OFF_MAX", hodnota.ToString(), 2); // byl nulovy rozdil mezi limitem a naměřenou hodnotou a továrna měla problem s uložením

                //U_Q2_ON_MIN
                par = "U_Q2_ON_MIN";
                MUXNastav(MUX0.RM4, MUX1.RM2, MUX2.FREE, MUX3.FREE, MUX4.RM6, MUX5.FREE, MUX6.FREE, MUX7.FREE);
                DMUXNastav(0, 3, 0, 0, 5, 0, 0, 0);
                MNastav(Merst.Udc, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_Q2_ON_MAX", hodnota.ToString(), 2);

                //U_Q8_MIN
                par = "U_Q8_MIN";
                // MUX1 stays on RM2 with DMUX channel 1 at 3 through these readings while the
                // other channels change.
                MUXNastav(MUX0.FREE, MUX1.RM2, MUX2.RM7, MUX3.RM8, MUX4.FREE, MUX5.FREE, MUX6.FREE, MUX7.FREE);
                DMUXNastav(0, 3, 5, 7, 0, 0, 0, 0);

                MNastav(Merst.Udc, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_Q8_MAX", hodnota.ToString(), 2);

                // U_Q1_Q4_MIN
                par = "U_Q1_Q4_MIN";
                MUXNastav(MUX0.FREE, MUX1.RM2, MUX2.FREE, MUX3.RM4, MUX4.FREE, MUX5.RM3, MUX6.FREE, MUX7.FREE);
                DMUXNastav(0, 3, 0, 7, 0, 6, 0, 0);
                MNastav(Merst.Udc, 0);
                wait.ms(100);
                MCti(out hodnota);
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("U_Q1_Q4_MAX", hodnota.ToString(), 2);

                // Pro cidlo INA230 odpojeni zataze, INA je nap z 3.3V
                //U_INA230_3V6_MIN 
                par = "U_INA230_3V6_MIN";
                // MUX2, MUX3 and MUX6 go to OVb. The value comes from the I2C register instead of
                // the meter, so no MNastav call precedes it.
                MUXNastav(MUX0.FREE, MUX1.RM2, MUX2.OVb, MUX3.OVb, MUX4.FREE, MUX5.FREE, MUX6.OVb, MUX7.FREE);
                DMUXNastav(0, 3, 6, 4, 0, 0, 6, 0);
                wait.ms(100);
                CteniI2C(regINA.AdrModul, 2, ref registr, 2, 4);
                // Two bytes from register 2 become a 16-bit count scaled by 1.25/1000. For
                // example, a count of 2880 gives 2880 × 1.25 / 1000 = 3.6.
                hodnota = MyArray.BuffToUInt16Otoc(registr,0) * 1.25/1000;
                frm.Uloz_do_table(par, hodnota.ToString(),1);
                frm.Uloz_do_table("U_INA230_3V6_MAX", hodnota.ToString(), 1);

                //I_INA_ZAT_MIN
                par = "I_INA_ZAT_MIN";
                // Up to five reads. Each reading inside the limits lowers opaky, and the third
                // such reading ends the loop keeping that value. A reading outside the limits sets
                // hodnota to 0 and waits 1 s, so if the final pass is outside, 0 is stored. If the
                // loop ends with fewer than three good reads but a good last one, that last value
                // is stored.
                int opaky = 3;
                for (int i = 0; i < 5; i++)
                {
                    CteniI2C(regINA.AdrModul, 1, ref buff_MODULE_95, buff_MODULE_95.Length, 4);
                    // Count × 2.5 / 0.068 / 1 000 000: a count of 1000 gives 2500 / 0.068 ≈
                    // 36764.7, then ≈ 0.0368. The I_INA_ZAT_MIN and I_INA_ZAT_MAX limits are
                    // divided by 1000 before the strict comparison, so a limit of 30 becomes
                    // 0.030.
                    hodnota = MyArray.BuffToUInt16Otoc(buff_MODULE_95, 0) * 2.5 / 0.068 / 1000000;
                    MonitorPrint(hodnota.ToString()+"\r\n");
                    if (Convert.ToDouble(Hodnota(par))/1000 < hodnota && Convert.ToDouble(Hodnota("I_INA_ZAT_MAX"))/1000 > hodnota)
                    {
                        opaky--;
                        if (opaky <= 0) break;
                    }
                    else
                    {
                        hodnota = 0;
                        wait.ms(1000);
                    }
                }
                
                // The stored value is whatever the loop left in hodnota: a reading inside the
                // limits, or 0.
                frm.Uloz_do_table(par, hodnota.ToString(), 2);
                frm.Uloz_do_table("I_INA_ZAT_MAX", hodnota.ToString(), 2);

                OdpojSignal();

                 
            }
            #endregion Funkce
        } //elcor3_d
    }
}
