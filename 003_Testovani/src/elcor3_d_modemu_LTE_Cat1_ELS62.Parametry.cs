/*
 * Runs the selected parameter tests for one modem board and stores each result in the grid's
 * DataTable. Parametry first drops rows that do not apply to the board's PCB version. It then
 * selects the rows to run, opens the fixture chosen by the operation code and a serial port, and
 * sends each row's PARAMETR to a measurement routine. Several names share one routine, and that
 * routine stores all of them, so the other rows of the group are skipped once they hold a value.
 * The static fields ini, path_ini and vyr_c_modemu carry modem settings from the serial-number
 * check to the later modem steps. The finally block sends the modem power-down and closes the
 * tester even when a test throws.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Tester;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_d_modemu_LTE_Cat1_ELS62
        {
            /// <summary>
            /// Modem settings loaded from an ini file. It stays null until KOM_KONT_VYR_CISLA
            /// builds it. While it is null, OdpojModem does nothing and FLASH_FW waits the default
            /// 1 s.
            /// </summary>
            static IniReaderModem ini;
            /// <summary>
            /// Path the ini was built from; it is shown in the exception KOMUNIKACE_MODEM throws
            /// when ini is null.
            /// </summary>
            static string path_ini;
            /// <summary>
            /// Serial number read from the module's EEPROM, kept as text and handed to the modem
            /// communication test.
            /// </summary>
            static string vyr_c_modemu;

            public static void Parametry()
            {
                // This cast sits outside the try, so if the grid is not bound to a DataTable it
                // throws before anything is opened and before the finally block is set up.
                var table = (DataTable)frm.grid.DataSource;
                try
                {
                    // verDPS must be read before OcistiTesty, because OcistiTesty uses it to
                    // choose which current rows to remove.
                    verDPS = HeliosVER_DPS();
                    OcistiTesty(table as DataTable); // zavisi na detekci modemu


                    DataRow[] foundRows;
                    // When the TESTUJ column is hidden the filter is empty and Select returns
                    // every row. When the column is visible, only rows marked 1 run.
                    string filtr = frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "";
                    foundRows = (table as DataTable).Select(filtr);

                    // With no rows to run it returns here; the finally block still runs OdpojModem
                    // and Tester_Close.
                    if ((foundRows == null) || foundRows.Length.Equals(0)) return;

                    //inicializační funkce
                    switch (frm.id_operace_input)
                    {
                        // Communication and configuration runs use fixture PPZ394 and clear the
                        // modem state. Without that, ini and the serial number from the previous
                        // board would carry over. Other operations leave these fields as they are.
                        case OPERACE_TEST_KOMUNIKACE_PRISTROJE:
                        case OPERACE_KONFIGURACE_MODEMU:
                            Tester_Open("PPZ394");
                            ini = null; path_ini = string.Empty;
                            vyr_c_modemu = string.Empty;
                            break;
                        default:
                            Tester_Open("PPZ390");
                            break;
                    }
                    // Opens the port at 115200 baud. KOMUNIKACE_MODEM later reopens it at the
                    // speed read from ini.
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (var testRow in foundRows)
                    {

                        var testName = testRow["PARAMETR"].ToString();
                        // Skips empty names and rows that already hold a result. A grouped routine
                        // stores both its MIN and MAX rows, so for example U_Q8_MIN also fills
                        // U_Q8_MAX, and the routine runs only once per group.
                        if (string.IsNullOrEmpty(testName) || (!string.IsNullOrEmpty(Namereno(testName)))) continue;
                        frm.Blikej_gridem(testName);

                        // A name that matches no case does nothing, and its row is left without a
                        // result.
                        switch (testName)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;

                            case "FLASH_FW":
                                FLASH_FW();
                                break;

                            case "UNAP38_MIN":
                            case "UNAP38_MAX":
                            case "USIM_MIN":
                            case "USIM_MAX":
                            case "USIM_LOAD_MIN":
                            case "USIM_LOAD_MAX":
                            case "PROG_MODEM":
                                PROG_MODEM(); break;

                            case "EEPROM_LTE_Cat1_ELS62_ModW_WR":
                                EEPROM_LTE_Cat1_ELS62_ModW_WR();
                                break;

                            case "EEPROM_LTE_Cat1_ELS62_ModW_RD":
                                EEPROM_LTE_Cat1_ELS62_ModW_RD();
                                break;

                            case "KALIBZ0P_7V2":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_7V2(); break;

                            case "KALIBZ1P_4V5":
                                KALIBZ1P_4V5(); break;

                            case "I_INA230_MIN":
                            case "I_INA230_MAX":
                                I_INA230_MIN(); break;

                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_1V8_MIN":
                            case "VDD_EXT_1V8_MAX":
                            case "TEST_MODEM":
                            case "IKL_VBAT_SLEEP_MIN":
                            case "IKL_VBAT_SLEEP_MAX":
                            case "I_MOD_PSM_MIN":
                            case "I_MOD_PSM_MAX":
                            case "I_MOD_NOPSM_MIN":
                            case "I_MOD_NOPSM_MAX":
                                TIME_PULZ_ON_MIN(); break;

                            case "U_Q2_OFF_MIN":
                            case "U_Q2_OFF_MAX":
                            case "U_Q2_ON_MIN":
                            case "U_Q2_ON_MAX":
                                U_Q2_OFF_MIN(); break;

                            case "U_Q8_MIN":
                            case "U_Q8_MAX":
                            case "U_Q1_Q4_MIN":
                            case "U_Q1_Q4_MAX":
                                U_Q8_MIN(); break;

                            case "U_TP15_VCC_ZAP_MIN":
                            case "U_TP15_VCC_ZAP_MAX":
                            case "U_TP15_MOD_ON_MIN":
                            case "U_TP15_MOD_ON_MAX":
                                U_TP15_VCC_ZAP_MIN(); break;

                            case "UNAP38_Q1_ON_MIN":
                            case "UNAP38_Q1_ON_MAX":
                            case "U_TP23_MIN":
                            case "U_TP23_MAX":
                            case "U_TP23_OV_MIN":
                            case "U_TP23_OV_MAX":
                            case "U_TP27_Q1_MIN":
                            case "U_TP27_Q1_MAX":
                            case "I_D9_MIN":
                            case "I_D9_MAX":
                            case "UNAP38_Q1_OFF_MIN":
                            case "UNAP38_Q1_OFF_MAX":
                                Prepeti_D9_U2_Q1(); break;

                            case "UNAP38_Q4_ON_MIN":
                            case "UNAP38_Q4_ON_MAX":
                            case "U_TP26_MIN":
                            case "U_TP26_MAX":
                            case "U_TP26_OV_MIN":
                            case "U_TP26_OV_MAX":
                            case "U_TP27_Q4_MIN":
                            case "U_TP27_Q4_MAX":
                            case "I_D8_MIN":
                            case "I_D8_MAX":
                            case "UNAP38_Q4_OFF_MIN":
                            case "UNAP38_Q4_OFF_MAX":
                                Prepeti_D8_U1_Q4(); break;

                            case "KALIBZ0P_5V0":
                            case "U_NAP38_5V5_MIN":
                            case "U_NAP38_5V5_MAX":
                            case "IVST_55_ZAT_MIN":
                            case "IVST_55_ZAT_MAX":

                                KALIBZ0P_5V0(); break;

                            case "PRACOVISTE":
                                PRACOVISTE(); break;

                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                                KOM_KONT_VYR_CISLA(); break;

                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                                KOM_I_KLID_MIN(); break;

                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "IMEI":
                                KOMUNIKACE_MODEM();
                                break;
                        }
                    }

                }
                finally
                {
                    // Sends the modem power-down before the tester is closed. OdpojModem returns
                    // at once when ini is null and swallows its own errors, so Tester_Close is
                    // always reached.
                    OdpojModem();
                    Tester_Close();
                }
            }


            /// <summary>
            /// Returns the fixture to rest: binary outputs off, both sources at zero, multiplexers
            /// back to their default routing, then a 200 ms wait. Every measurement routine here
            /// ends by calling it.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.General0, MUX4.General0, MUX5.General0, MUX6.AIN2, MUX7.General0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            private static void OcistiTesty(DataTable table)
            {
                // PCB versions below 3 lose the no-PSM current rows, and version 3 and up lose the
                // PSM rows. For example, verDPS 2 keeps I_MOD_PSM_MIN/MAX and removes
                // I_MOD_NOPSM_MIN/MAX.
                if (verDPS < 3)
                {
                    TableRemoveByName(table, "I_MOD_NOPSM_MIN");
                    TableRemoveByName(table, "I_MOD_NOPSM_MAX");
                }
                else
                {
                    TableRemoveByName(table, "I_MOD_PSM_MIN");
                    TableRemoveByName(table, "I_MOD_PSM_MAX");
                }

            }


            #region EEPROM
            /// <summary>
            /// Reads the module-info record from EEPROM and checks that its serial number equals
            /// the number typed in txtVyrC. On a mismatch it stores ERR and then throws, which ends
            /// the whole run through the finally block.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                const string TEST_NAME = nameof(KONT_VYR_CISLA);
                EEPROM.WRITE_M24C01 ee = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_FM3_LTE);    //tady se naplni podle aktualniho firmwaru tester, ale jenom plnou strukturu a pak se podle velikosti precte odpovidajici velikost
                // The buffer takes the full structure size, so the read pulls in the whole record.
                byte[] rawData = new byte[ee.moduleInfo.GetStructSize()];

                // Same routing, source settings and S10 switch as the write and read-back tests,
                // followed by a 500 ms settle before I2C access.
                MUXNastav(MUX0.General0, MUX1.AIN1, MUX2.D0_, MUX3.D0_, MUX4.General0, MUX5.General0, MUX6.D0_, MUX7.General0);

                DMUXNastav(0, 0b100, 0b110, 0b100, 0, 0, 0b110, 0);
                ZNastav(0, 3);
                BINNastav(BINPIN.S10, true);
                wait.ms(500);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawData, rawData.Length, 4); //podle velkosti rawData se natahne jenom prislusna cast informaci ve strukture, u ostatnich je to cely nahrany blok
                ee.moduleInfo.Deserialize(rawData);
                // The comparison is numeric. Convert.ToUInt32 throws if txtVyrC is empty or not a
                // number.
                frm.Uloz_do_table(TEST_NAME, (ee.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR");
                // Stav checks the result just stored under TEST_NAME, so the exception is raised
                // only after ERR is in the table.
                if (!Stav(TEST_NAME)) throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();
            }

            /// <summary>
            /// Fills module info with the typed serial number and the PCB version read now, then
            /// writes it to EEPROM. The row is stored as OK once ZapisI2C returns, without a
            /// read-back; the _RD test does the checking.
            /// </summary>
            private static void EEPROM_LTE_Cat1_ELS62_ModW_WR()
            {
                const string TEST_NAME = nameof(EEPROM_LTE_Cat1_ELS62_ModW_WR);
                EEPROM.WRITE_M24C01 ee = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_FM3_LTE);    //tady se naplni podle aktualniho firmwaru tester, ale jenom plnou strukturu a pak se podle velikosti precte odpovidajici velikost
                byte[] rawData = new byte[ee.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.General0, MUX1.AIN1, MUX2.D0_, MUX3.D0_, MUX4.General0, MUX5.General0, MUX6.D0_, MUX7.General0);
                DMUXNastav(0, 0b100, 0b110, 0b100, 0, 0, 0b110, 0);
                ZNastav(0, 3);
                BINNastav(BINPIN.S10, true);
                wait.ms(500);

                // Throws if txtVyrC is not a valid unsigned number, before anything is written.
                ee.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ee.moduleInfo.PCBver = HeliosVER_DPS();
                rawData = ee.moduleInfo.Serialize();

                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, rawData, 4);
                frm.Uloz_do_table(TEST_NAME, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected record from the typed serial number and the current PCB version,
            /// reads the stored record, and compares them with IsEqual. Unlike KONT_VYR_CISLA, a
            /// mismatch only stores ERR and the run continues.
            /// </summary>
            private static void EEPROM_LTE_Cat1_ELS62_ModW_RD()
            {

                const string TEST_NAME = nameof(EEPROM_LTE_Cat1_ELS62_ModW_RD);
                EEPROM.WRITE_M24C01 ee_ref = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_FM3_LTE);    //tady se naplni podle aktualniho firmwaru tester, ale jenom plnou strukturu a pak se podle velikosti precte odpovidajici velikost  
                EEPROM.WRITE_M24C01 ee_read = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.MODULE_INFO_FM3_LTE);    //tady se naplni podle aktualniho firmwaru tester, ale jenom plnou strukturu a pak se podle velikosti precte odpovidajici velikost  
                byte[] rawData = new byte[ee_read.moduleInfo.GetStructSize()];


                MUXNastav(MUX0.General0, MUX1.AIN1, MUX2.D0_, MUX3.D0_, MUX4.General0, MUX5.General0, MUX6.D0_, MUX7.General0);
                DMUXNastav(0, 0b100, 0b110, 0b100, 0, 0, 0b110, 0);
                ZNastav(0, 3);
                BINNastav(BINPIN.S10, true);
                wait.ms(500);


                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rawData, rawData.Length, 4);
                ee_read.moduleInfo.Deserialize(rawData);

                // The expected record gets only these two fields set, so every other field keeps
                // the value given by the WRITE_M24C01 constructor.
                ee_ref.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                ee_ref.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(TEST_NAME, ee_ref.IsEqual(ee_read) ? "OK" : "ERR");
                OdpojSignal();
            }
            #endregion

            /// <summary>
            /// Powers the module through source 1 and S4 and routes MUX7 to AIN1. It then waits
            /// CAS_ZAP seconds and shows an instruction picture for the operator. The result is
            /// stored as OK with no measured check.
            /// </summary>
            static void FLASH_FW()
            {
                const string TEST_NAME = nameof(FLASH_FW);
                ZNastav(7, 0);
                BINNastav(BINPIN.S4, true);
                wait.ms(1000);
                MUXNastav(MUX0.General0, MUX1.General0, MUX2.General0, MUX3.General0, MUX4.General0, MUX5.General0, MUX6.General0, MUX7.AIN1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0b100);

                // When ini is not loaded yet, the default CAS_ZAP value is used.
                wait.s(ini?.GetUInt("CONFIG", "CAS_ZAP", 1) ?? 1);
                InfoObrazek("ELS62_flash_FW.png");
                
                frm.Uloz_do_table(TEST_NAME, "OK");
                OdpojSignal();
                // An extra 1 s pause after the fixture is released, before the next test starts.
                wait.ms(1000);
            }



        }
    }
}
