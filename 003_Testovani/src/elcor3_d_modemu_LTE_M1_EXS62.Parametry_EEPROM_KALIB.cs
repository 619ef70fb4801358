/*
 * Runs the parameter tests for one LTE modem board on a tester. It also holds a separate block of
 * constants and a modem cleanup routine. Parametry reads the rows chosen in the form grid, opens
 * the tester and the USB serial port usbC1, and hands each parameter that has no measured value
 * yet to a measuring method. Each measuring method sets the multiplexers (MUXNastav/DMUXNastav),
 * the sources (ZNastav) and the binary outputs (BINNastav), waits, then measures over I2C, the
 * serial link or the meter. It stores results with frm.Uloz_do_table and ends with OdpojSignal. A
 * finally block in Parametry always disconnects the modem and closes the tester, including after
 * an exception or an early return.
 */
using Myarray;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using FTD2XX_NET;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_modemu_2G_SIM800C
        {
            #region proměnné          
            /// <summary>
            /// Retry counts are kept as bytes, the same type that the retry argument of ModemAnswer
            /// receives in OdpojModem through Convert.ToByte.
            /// </summary>
            private static byte repeatWakeup = 25, repeatRead = 7;
            private static long waitAfterSleep = 1; //[s]            
            /// <summary>
            /// These are the device address and the start offset of the module-info block in the
            /// EEPROM, so that block begins at offset 0.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xAA;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// These are AT commands paired with the reply text that counts as success. AT+CPIN?
            /// must return +CPIN: READY, and AT+CPOWD=1 must return NORMAL POWER DOWN.
            /// </summary>
            private static string OK = "OK";
            private static string ATE0 = "ATE0";
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";
            /// <summary>
            /// This prefix is searched for in the firmware reply and then cut away, leaving only
            /// the text after it.
            /// </summary>
            private static string REVISION = "Revision:";
            private static string CPIN = "AT+CPIN?";
            private static string CPIN_OK = "+CPIN: READY";
            private static string POWER_DOWN = "AT+CPOWD=1";
            private static string POWER_DOWN_OK = "NORMAL POWER DOWN";

            /// <summary>
            /// Register map of the INA device, reached at bus address 0x80. Register 1 and register
            /// 2 are the two readable registers used here.
            /// </summary>
            private struct regINA
            {
                public const byte AdrModul = 0x80;
                public const byte AdrPowerDown = 0;
                public const byte AdrUR = 1;
                public const byte AdrUBat = 2;
                /// <summary>
                /// The two power-down bytes have bits 6 and 0 set (0x41) and bit 5 set (0x20).
                /// </summary>
                public const byte PowerDown_hi = (1 << 6) | (1 << 0);
                public const byte PowerDown_lo = (1 << 5);
            }

            /// <summary>
            /// Sends the last command from the ini section "AT_prikazy" to the modem and waits for
            /// its expected answer, using the retry and timeout values from the same entry. The
            /// empty catch keeps any failure from leaving the method, so it can run during cleanup
            /// without replacing an earlier exception.
            /// </summary>
            private static void OdpojModem()
            {
                // Without a loaded ini there is no command to send, so the method does nothing.
                if (ini == null) return;
                try
                {
                    // A missing key, or retry/timeout text that is not numeric, throws here. The
                    // empty catch below absorbs it.
                    Dictionary<IniReaderModem.tvalue, string> param = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, param[IniReaderModem.tvalue.command], param[IniReaderModem.tvalue.answer],
                                Convert.ToByte(param[IniReaderModem.tvalue.retry]), Convert.ToUInt32(param[IniReaderModem.tvalue.timeout]));
                }
                catch
                {
                }
            }

            #endregion
        }

        public static partial class elcor3_d_modemu_LTE_M1_EXS62
        {
            #region proměnné          
            /// <summary>
            /// This modem state is cleared when the test starts for operations 68 and 71. For other
            /// operations it keeps whatever it held before.
            /// </summary>
            private static IniReaderModem ini;
            private static string path_ini;
            private static string vyr_c_modemu;
            #endregion

            /// <summary>
            /// Entry point of the test run. Several grid parameters are often produced by one
            /// method, which stores every related MIN/MAX row at once. Those rows are then skipped
            /// because Namereno already returns text for them. An exception from any method ends
            /// the loop, and the finally block still powers down and closes the tester.
            /// </summary>
            public static void Parametry()
            {
                //načte data z datagridu
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    //filtrace dle podmínky
                    DataRow[] data_rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    //došly data?
                    if (data_rows == null || data_rows.Length.Equals(0)) return;
                    // Operations 68 and 71 open tester "PPZ394" and reset the modem state fields.
                    // Every other operation opens "PPZ402" and leaves those fields unchanged.
                    switch (frm.id_operace_input)
                    {
                        case 68:
                        case 71:
                            //konfigurace a otevření testeru
                            Tester_Open("PPZ394", 10);
                            ini = null;
                            path_ini = string.Empty;
                            vyr_c_modemu = string.Empty;
                            break;
                        default:
                            Tester_Open("PPZ402", 10);
                            break;
                    }
                    //otevře port
                    usbC1.Open_Desc("PPZ148C1", baud: 115200);
                    //prochází sada testů
                    foreach (DataRow row in data_rows)
                    {
                        //testovaný parametr
                        string testParam = row["PARAMETR"].ToString();
                        // Empty parameter names and rows that already hold a measured value are
                        // skipped.
                        if (string.IsNullOrEmpty(testParam) || !string.IsNullOrEmpty(Namereno(testParam))) continue;
                        frm.Blikej_gridem(testParam);
                        // Names without a case fall through and are left unmeasured.
                        switch (testParam)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            case "VER_DPS":
                                VER_DPS();
                                break;

                            case "KONT_VYR_CISLA"://kontrola výrobního čísla
                                KONT_VYR_CISLA();
                                break;

                            case "EEPROM_LTE_M1_EXS62_ELCOR_WR":
                                EEPROM_LTE_M1_EXS62_ELCOR_WR();
                                break;

                            case "EEPROM_LTE_M1_EXS62_ELCOR_RD":
                                EEPROM_LTE_M1_EXS62_ELCOR_RD();
                                break;

                            case "PROG_MODEM":
                            case "IMEI":
                            case "VER_SW_MODEM":
                                PROG_MODEM();
                                break;

                            case "I_INA230_MIN":
                            case "I_INA230_MAX":
                                I_INA230_MIN();
                                break;

                            case "KALIBZ0P_3V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_3V0();
                                break;

                            case "KALIBZ1P_4V5":
                                KALIBZ1P_4V5();
                                break;

                            case "KALIBZ0P_5V0":
                            case "U_NAP38_5V5_MIN":
                            case "U_NAP38_5V5_MAX":
                            case "IVST_55_ZAT_MIN":
                            case "IVST_55_ZAT_MAX":
                            case "U_NAP_38_3V0_MIN":
                            case "U_NAP_38_3V0_MAX":
                            case "IVST_30_ZAT_MIN":
                            case "IVST_30_ZAT_MAX":
                            case "I_OMEZ_MIN":
                            case "I_OMEZ_MAX":
                                KALIBZ0P_5V0();
                                break;

                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_1V8_MIN":
                            case "VDD_EXT_1V8_MAX":
                            case "TEST_MODEM":
                            case "I_MODEM_OFF_MIN":
                            case "I_MODEM_OFF_MAX":
                                TIME_PULZ_ON_MIN();
                                break;

                            case "U_Q2_OFF_MIN":
                            case "U_Q2_OFF_MAX":
                            case "U_Q2_ON_MIN":
                            case "U_Q2_ON_MAX":
                                U_Q2_OFF_MIN();
                                break;

                            case "U_Q8_MIN":
                            case "U_Q8_MAX":
                            case "U_Q1_Q4_MIN":
                            case "U_Q1_Q4_MAX":
                                U_Q8_MIN();
                                break;

                            case "U_TP15_VCC_ZAP_MIN":
                            case "U_TP15_VCC_ZAP_MAX":
                            case "U_TP15_MOD_ON_MIN":
                            case "U_TP15_MOD_ON_MAX":
                                U_TP15_VCC_ZAP_MIN();
                                break;

                            case "U1_ON_NAP_MIN":
                            case "U1_ON_NAP_MAX":
                            case "I_U1_ON_MIN":
                            case "I_U1_ON_MAX":
                                U1_ON_NAP_MIN();
                                break;

                            case "U2_ON_NAP_MIN":
                            case "U2_ON_NAP_MAX":
                            case "I_U2_ON_MIN":
                            case "I_U2_ON_MAX":
                                U2_ON_NAP_MIN();
                                break;

                            case "PRACOVISTE": //PRACOVISTE
                                PRACOVISTE();
                                break;

                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                                KOM_KONT_VYR_CISLA();
                                break;

                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                                KOM_I_KLID_MIN();
                                break;

                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "SILA_SIGNALU":
                                KOMUNIKACE_MODEM();
                                break;
                        }
                    }
                }
                finally
                {
                    //odpojí komunikaci s uvedeným modemem
                    OdpojModem();
                    //uzavře komunikaci s testerem
                    Tester_Close();
                }
            }

            /// <summary>
            /// Returns the tester to its idle state. It turns off all BIN outputs and source Z,
            /// resets the multiplexers with MUX6 on UI1nap, clears every DMUX, and waits 200 ms.
            /// Each measuring method in this class calls it last. A method that throws skips it, so
            /// the outputs stay as set until Tester_Close runs.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);// vypnutí všech BIN zdrojů
                ZNastav(0, 0); // vypnutí zdroje Z
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.nutne); //reset MUXů
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);    //vypnutí všech DMUXů            
                MonitorPrint("\r\n" + "=============================" + "\r\n" + "Napájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Checks the serial number stored in the board EEPROM. It routes the I2C lines, powers
            /// the module through EDT_MODUL, and reads the whole module-info block. It deserializes
            /// the block and compares serialNo with the number typed in txtVyrC. A mismatch is
            /// stored as "ERR" and aborts the run with an exception.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string param_name = "KONT_VYR_CISLA";

                EEPROM.WRITE_M24C01 module = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_HW);
                // The buffer is sized to the struct, so the read covers the whole module-info
                // block.
                byte[] buffer = new byte[module.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nejde, MUX3.nejde, MUX4.Q8, MUX5.nutne, MUX6.nejde, MUX7.nutne);
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(0, 3);
                BINNastav(Tester.BINPIN.EDT_MODUL, true);
                wait.ms(500);
                CteniI2C(EEPROM_I2C_address: EEPROM_I2C_address, address: EEPROM_ADDR_T_MODULE_INFO, buffIn: ref buffer, cistBytu: buffer.Length, krok: 4);
                module.moduleInfo.Deserialize(buffer);
                // Convert.ToUInt32 throws if txtVyrC holds text that is not numeric, or a number
                // above the uint range.
                frm.Uloz_do_table(parametr: param_name, namereno: (module.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? OK : "ERR");
                // Throwing here stops the remaining tests. Parametry's finally block still
                // disconnects the modem and closes the tester.
                if (!Stav(param_name))
                    throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }

            /// <summary>
            /// Writes the module-info block using the same routing and 500 ms power-up as the read.
            /// serialNo comes from txtVyrC and PCBver from HeliosVER_DPS. OK is stored without
            /// reading the block back. EEPROM_LTE_M1_EXS62_ELCOR_RD is the step that compares the
            /// contents.
            /// </summary>
            private static void EEPROM_LTE_M1_EXS62_ELCOR_WR()
            {
                string param_name = "EEPROM_LTE_M1_EXS62_ELCOR_WR";

                EEPROM.WRITE_M24C01 module = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_HW);
                byte[] buffer = new byte[module.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nejde, MUX3.nejde, MUX4.Q8, MUX5.nutne, MUX6.nejde, MUX7.nutne);
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(0, 3);
                BINNastav(Tester.BINPIN.EDT_MODUL, true);
                wait.ms(500);

                module.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                module.moduleInfo.PCBver = HeliosVER_DPS();
                // Serialize replaces the buffer. The earlier allocation only fixed its size for
                // the declaration.
                buffer = module.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buffer, 4);

                frm.Uloz_do_table(parametr: param_name, namereno: OK);
                OdpojSignal();
            }

            /// <summary>
            /// Checks the EEPROM contents. moduleA is built from the expected values and moduleB
            /// from the bytes read back, and the result is OK only when IsEqual finds them equal.
            /// </summary>
            private static void EEPROM_LTE_M1_EXS62_ELCOR_RD()
            {
                string param_name = "EEPROM_LTE_M1_EXS62_ELCOR_RD";

                // Both objects start from the same constructor. Fields not set below therefore
                // match as long as the EEPROM holds the constructor defaults.
                EEPROM.WRITE_M24C01 moduleA = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_HW);
                EEPROM.WRITE_M24C01 moduleB = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.HELIOS_HW);
                byte[] buffer = new byte[moduleB.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nejde, MUX3.nejde, MUX4.Q8, MUX5.nutne, MUX6.nejde, MUX7.nutne);
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(0, 3);
                BINNastav(Tester.BINPIN.EDT_MODUL, true);
                wait.ms(500);

                CteniI2C(EEPROM_I2C_address: EEPROM_I2C_address, address: EEPROM_ADDR_T_MODULE_INFO, buffIn: ref buffer, cistBytu: buffer.Length, krok: 4);
                moduleB.moduleInfo.Deserialize(buffer);

                moduleA.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                moduleA.moduleInfo.PCBver = HeliosVER_DPS();
                frm.Uloz_do_table(parametr: param_name, namereno: moduleA.IsEqual(moduleB) ? OK : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Programs the modem from a command file. It powers the modem through DPOWER_EN at 3.3
            /// V, checks that a SIM card is inserted, then sends every line of the file and expects
            /// OK for each. It reads the IMEI, stores it in the database against the serial number,
            /// reads the firmware revision, and powers the modem down.
            /// </summary>
            private static void PROG_MODEM()
            {
                string param_name = "PROG_MODEM";
                string doFwChyba = string.Empty;
                string imei = string.Empty;
                string verFw = string.Empty;
                string temp_buf = string.Empty;

                // PATH is joined to StartupPath by plain string concatenation, so the grid value
                // must begin with a path separator.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();//příprava, zda pracovní soubor existuje
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");

                //Power UP
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.Q1, MUX5.U1nap, MUX6.nutne, MUX7.nutne);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 0);
                ZNastav(3.3, 0);

                BINNastav(Tester.BINPIN.DPOWER_EN, true);
                wait.ms(100);

                // Only MUX7/DMUX7 change from the power-up routing. The 5 s wait gives the modem
                // time to start before the first AT command.
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.Q1, MUX5.U1nap, MUX6.nutne, MUX7.UQ1_Q4);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
                wait.s(5);

                //kontrola, že je vložena SIM karta
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                {
                    // If the SIM query gets no answer at 115200 Bd, the port is reopened at 57600
                    // Bd and the query retried, so a modem already set to 57600 Bd still answers.
                    // If it fails both times, the run aborts.
                    usbC1.Close();
                    usbC1.Open_Desc("PPZ148C1", 57600);
                    if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    {
                        throw new Exception("Nebyla vložená SIM karta");
                    }
                }

                MonitorPrint("\r\n" + "==========" + "\r\n" + "zápis ze souboru");
                //zápis AT příkazů ze souboru
                foreach (string temp in File.ReadAllLines(path))
                {
                    // The loop stops at the first line that does not return OK. An empty line is
                    // also sent as a command.
                    if (!ModemAnswer(usbC1, usbC1, temp, OK, repeatRead))
                    {
                        // An empty failing line is recorded as "" so the error text still shows
                        // which command failed.
                        doFwChyba = temp.Length > 0 ? temp : "\"\"";
                        break;
                    }
                    //pokud se zapisuje do modemu rychlost 57600Bd, je třeba přepnout přenosovou rychlost na PC na 57600 Bd
                    if (temp.Equals("AT+IPR=57600"))
                    {
                        usbC1.Close();
                        usbC1.Open_Desc("PPZ148C1", 57600);
                    }
                }
                // Because + binds tighter than ?:, the text is added only in the failure branch. A
                // failing line AT+X gives "ERR(zápis ze souboru AT+X na 57600Bd)".
                frm.Uloz_do_table(param_name, string.IsNullOrEmpty(doFwChyba) ? OK : "ERR" + "(zápis ze souboru " + doFwChyba + " na 57600Bd" + ")");

                //čtení IMEI
                MonitorPrint("\r\n" + "==========" + "\r\n" + "čtení IMEI");
                //čtení sériového čísla
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref temp_buf, repeatRead, 1000))
                {
                    // OnlyDigitLine picks the IMEI out of the reply in temp_buf. If the command
                    // fails, imei stays empty and the IMEI row gets an error text.
                    imei = OnlyDigitLine(temp_buf);
                    GenDB.DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    MonitorPrint("\r\n" + "==========" + "\r\n" + "IMEI: " + imei + "\r\n" + "pro VYR_C: " + frm.txtVyrC.Text + "\r\n" + "zapsán do tabulky dbo.IMEI" + "\r\n" + "==========");
                }
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");

                //čtení FW
                MonitorPrint("\r\n" + "==========" + "\r\n" + "čtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref temp_buf, repeatRead, 1000))
                    verFw = FindLine(temp_buf, REVISION).Replace(REVISION, "").Trim();
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(verFw) ? verFw : "ERR (čtení VER FW)");

                //Power DOWN
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
                // The power-down reply is not checked. After 1 s the BIN outputs are cleared and
                // ZAROVKA plus DPOWEROFF are switched on for another second.
                wait.s(1);
                BINNastav(0);
                BINNastav(Tester.BINPIN.ZAROVKA, true);
                BINNastav(Tester.BINPIN.DPOWEROFF, true);
                wait.s(1);
                OdpojSignal();
            }

            /// <summary>
            /// Measures current through the INA register over I2C. It powers the board, initialises
            /// it through EDT_INIC, then reads register AdrUR up to five times. It stops early once
            /// three readings have fallen strictly inside the MIN/MAX limits. The last value, or 0,
            /// is stored in both the MIN and the MAX row.
            /// </summary>
            private static void I_INA230_MIN()
            {
                string param_name = "I_INA230_MIN";
                double temp = 0;
                byte[] buffer = new byte[2];

                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nejde, MUX3.nejde, MUX4.Q8, MUX5.nutne, MUX6.nejde, MUX7.nutne);
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                // Both sources are set to 3 before the ONU1 and EDT_MODUL outputs switch the board
                // on.
                ZNastav(3, 3); //U1_3V3           //U2_Napajeni
                BINNastav(Tester.BINPIN.ONU1, true);
                BINNastav(Tester.BINPIN.EDT_MODUL, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.EDT_INIC, true);
                wait.ms(1000);

                int repeat = 3;
                for (int i = 0; i < 5; i++)
                {
                    //Cteni registru I_INA230                    
                    CteniI2C(regINA.AdrModul, regINA.AdrUR, ref buffer, buffer.Length, 4);
                    //test hodnoty
                    temp = MyArray.BuffToUInt16Otoc(buffer, 0) * 2.5e-6 / 0.068;
                    // The grid limits are divided by 1000 before comparing, so a limit of 30 in
                    // the grid means 0.030 here. The in-range readings need not be consecutive.
                    if (Convert.ToDouble(Hodnota(param_name)) / 1000 < temp &&
                        Convert.ToDouble(Hodnota("I_INA230_MAX")) / 1000 > temp)
                    {
                        repeat--;
                        if (repeat <= 0) break;
                    }
                    else
                    {
                        // An out-of-range reading resets temp to 0 before the 1 s pause. If the
                        // loop ends after such a reading, 0 is stored.
                        temp = 0;
                        wait.ms(1000);
                    }
                }
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("I_INA230_MAX", temp.ToString(), 2);

                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(Tester.BINPIN.DPOWEROFF, true);
                wait.s(1);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates source Z0 at 4 V through meter input I1 using KalibZ0 with a 0.2 V step.
            /// The resulting value is stored with precision argument 3. It then switches the board
            /// on with ONU1 and waits for the idle current to settle into its limits.
            /// </summary>
            private static void KALIBZ0P_3V0()
            {
                string param_name = "KALIBZ0P_3V0";
                double temp;

                //=======================================KALIBRACE_3V===========================================================
                MUXNastav(MUX0.nejde, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.nutne);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.I1, 0);
                ZNastav(4, 0);
                wait.ms(200);

                temp = KalibZ0(U: 4, dU: 0.2);
                frm.Uloz_do_table(param_name, temp.ToString(), 3);

                // Source Z stays at 4 V while the routing is cleared, so the board is still
                // supplied when ONU1 switches it on.
                ZNastav(4, 0);
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.nutne, MUX7.nutne);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(1000);

                //=======================================KALIBRACE_3V===========================================================

                BINNastav(Tester.BINPIN.ONU1, true);

                // CekejNaInterval samples every 100 ms for up to 5000 ms. It keeps measuring for
                // another 500 ms, and the single result fills both the I_KLID_MIN and I_KLID_MAX
                // rows.
                param_name = "I_KLID_MIN";
                MNastav(Tester.MERVST.IPROUDU1, 0);
                wait.ms(100);

                CekejNaInterval(param_name, out temp, 2, takt_ms: 100, timeOut_ms: 5000, jesteMer_ms: 500);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("I_KLID_MAX", temp.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates source Z0 at 5 V, then measures the board at two supply levels. At 5.5 V
            /// and then at 3 V it reads the output voltage through DMUX1 = 6 and the input current
            /// on IPROUDU1. Finally it loads the output with ZAROVKA at 4 V to measure the current
            /// limit. Each MIN/MAX pair receives one shared measurement.
            /// </summary>
            private static void KALIBZ0P_5V0()
            {
                string param_name = "KALIBZ0P_5V0";

                //=======================================KALIBRACE_5V===========================================================
                MUXNastav(MUX0.nejde, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.nutne);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.I1, 0);
                ZNastav(5, 0);
                wait.ms(200);

                double temp = KalibZ0(U: 5, dU: 0.2);
                frm.Uloz_do_table(param_name, temp.ToString(), 3);

                // BIN5 and BIN6 are switched on only after the supply has had 1 s at 5.5 V.
                ZNastav(5.5, 0);
                wait.ms(1000);
                BINNastav(Tester.BINPIN.BIN5, true);

                param_name = "U_NAP38_5V5_MIN";
                BINNastav(Tester.BINPIN.BIN6, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.ONU2, true);
                MUXNastav(MUX0.nutne, MUX1.nejde, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.nutne);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.I1, 0);
                wait.ms(500);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_5V5_MAX", temp.ToString(), 2);

                // The current is read right after the voltage at the same supply level. The meter
                // input is the only setting that changes.
                param_name = "IVST_55_ZAT_MIN";
                MNastav(Tester.MERVST.IPROUDU1, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 1);
                frm.Uloz_do_table("IVST_55_ZAT_MAX", temp.ToString(), 1);

                // The supply drops to 3 V with ONU2 still on. The 1 s wait lets the output settle
                // before the voltage is read.
                param_name = "U_NAP_38_3V0_MIN";
                ZNastav(3, 0);
                MNastav(Tester.MERVST.I1, 0);
                wait.ms(1000);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("U_NAP_38_3V0_MAX", temp.ToString(), 2);

                param_name = "IVST_30_ZAT_MIN";
                MNastav(Tester.MERVST.IPROUDU1, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 1);
                frm.Uloz_do_table("IVST_30_ZAT_MAX", temp.ToString(), 1);

                // ONU2 is switched off and the supply set to 4 V before ZAROVKA connects the load.
                // The current limit is then waited for with a 1 s timeout and no extra measuring
                // time.
                param_name = "I_OMEZ_MIN";
                BINNastav(Tester.BINPIN.ONU2, false);
                ZNastav(4, 0);
                wait.ms(500);
                BINNastav(Tester.BINPIN.ZAROVKA, true);
                MNastav(Tester.MERVST.IPROUDU1, 0);
                wait.ms(200);

                //test žárovkou
                CekejNaInterval(param_name, out temp, 1, takt_ms: 100, timeOut_ms: 1000, jesteMer_ms: 0);

                frm.Uloz_do_table(param_name, temp.ToString(), 1);
                frm.Uloz_do_table("I_OMEZ_MAX", temp.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Calibrates the second source at 4.5 V. DMUX0 = 2 routes it to meter input I1, and
            /// KalibZ1q runs with a 0.2 V step.
            /// </summary>
            private static void KALIBZ1P_4V5()
            {
                string param_name = "KALIBZ1P_4V5";

                MUXNastav(MUX0.nejde, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.nutne);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.I1, 0);
                ZNastav(0, 4.5);
                wait.ms(200);

                double temp = KalibZ1q(U: 4.5, dU: 0.2);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Runs a full power-on cycle of the modem from a 5.5 V supply. It times the power-on
            /// pulse with the tester's timer and measures VDD_EXT. It runs the command/reply pairs
            /// from the PATH file, powers the modem down, then measures the current while the modem
            /// is off. Cleanup drives PWRKEY and DPOWEROFF for 3 s before OdpojSignal.
            /// </summary>
            private static void TIME_PULZ_ON_MIN()
            {
                #region Měření a nastavení limitů času pulzu POWER ON
                // The port is reopened here at 57600 Bd, whatever rate Parametry opened it with.
                usbC1.Open_Desc("PPZ148C1", 57600);
                ZNastav(5.5, 0);
                BINNastav(Tester.BINPIN.DPOWER_EN, true);
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nejde, MUX4.Q1, MUX5.U1nap, MUX6.nutne, MUX7.nutne);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
                wait.ms(200); // stabilizace napájení
                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nejde, MUX4.Q1, MUX5.U1nap, MUX6.nutne, MUX7.UQ1_Q4);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
                wait.ms(200);

                // The timer starts before the 5 s wait, and TCti reads the pulse time afterwards.
                // That one value fills both the MIN and MAX rows.
                tester.TStart(true);
                ChybaTester();
                wait.s(5);
                double temp = tester.TCti();
                frm.Uloz_do_table("TIME_PULZ_ON_MIN", temp.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", temp.ToString(), 2);
                wait.s(3);

                #region Napětí VDD_EXT 1V8

                // The result of this command is not checked. It only gives the modem repeatWakeup
                // attempts to respond before VDD_EXT is measured.
                ModemAnswer(usbC1, usbC1, ATE, OK, repeatWakeup);

                string param_name = "VDD_EXT_1V8_MIN";
                MUXNastav(MUX0.nutne, MUX1.nejde, MUX2.nutne, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.UI1nap, MUX7.UQ1_Q4);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 4);
                MNastav(Tester.MERVST.I1, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_1V8_MAX", temp.ToString(), 2);

                #endregion

                #region Kontrola modemu podle souboru

                // The file holds pairs of lines: a command followed by its expected reply. The
                // loop ends at the first empty or missing command line.
                param_name = "TEST_MODEM";
                string path, sendString, expectedResponce;
                bool testSim800 = false;

                MUXNastav(MUX0.nutne, MUX1.nutne, MUX2.nutne, MUX3.nutne, MUX4.Q1, MUX5.U1nap, MUX6.nutne, MUX7.UQ1_Q4);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 4);
                path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();//příprava, zda pracovní soubor existuje
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");

                MonitorPrint("\r\n" + "==========" + "\r\n" + "kontrola podle souboru");
                StreamReader sr = new StreamReader(path, System.Text.Encoding.Default, false);

                // testSim800 becomes true only after at least one pair has passed, and any failing
                // pair sets it to false. An empty file therefore gives ERR.
                while (!string.IsNullOrEmpty(sendString = sr.ReadLine()))
                {
                    //očekávaný výsledek
                    expectedResponce = sr.ReadLine();

                    if (!ModemAnswer(usbC1, usbC1, sendString, expectedResponce, repeatRead))
                    {
                        testSim800 = false;
                        break;
                    }
                    testSim800 = true;
                }
                sr.Close();
                frm.Uloz_do_table(param_name, testSim800 ? OK : "ERR");

                #endregion

                #region Proudový odběr vypnutého modemu

                //power down
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
                // After the unchecked power-down command and a 1 s wait, the meter is switched to
                // IPROUDU1 to measure the current of the switched-off modem.
                wait.s(1);

                param_name = "I_MODEM_OFF_MIN";//měření spotřeby při vypnutém modemu
                MNastav(Tester.MERVST.IPROUDU1, 0);
                wait.ms(100);
                MCti(out temp);
                frm.Uloz_do_table(param_name, temp.ToString(), 2);
                frm.Uloz_do_table("I_MODEM_OFF_MAX", temp.ToString(), 2);
                #endregion

                #endregion

                #region Ukončení
                BINNastav(0);
                ZNastav(0, 0);
                // Once all BIN outputs and source Z are off, PWRKEY and DPOWEROFF are driven for 3
                // s before the final reset.
                BINNastav(Tester.BINPIN.PWRKEY, true);
                BINNastav(Tester.BINPIN.DPOWEROFF, true);
                wait.s(3);
                OdpojSignal();
                #endregion
            }

            /// <summary>
            /// Measures output Q2 twice from a 3.3 V supply after ONU1 and PWR_ON are switched on.
            /// The first reading uses MUX7.NAP with DMUX7 = 3. The second differs only in
            /// MUX7/DMUX7, which are cleared. Each reading fills its own MIN/MAX pair.
            /// </summary>
            private static void U_Q2_OFF_MIN()
            {
                #region Measure voltage on output Q2

                string param_name = "U_Q2_OFF_MIN";

                MUXNastav(MUX0.U3_3V, MUX1.nutne, MUX2.UQ2nap, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.nutne, MUX7.NAP);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 3);
                ZNastav(3.3, 0);
                BINNastav(Tester.BINPIN.ONU1, true);
                wait.ms(500);
                BINNastav(Tester.BINPIN.PWR_ON, true);
                wait.ms(500);

                MNastav(Tester.MERVST.I1, 0);
                wait.ms(100);
                double temp;
                MCti(out temp);   //cti data
                frm.Uloz_do_table(param_name, temp.ToString(), 1);
                frm.Uloz_do_table("U_Q2_OFF_MAX", temp.ToString(), 1);

                #endregion 

                #region Measure voltage on output Q2 at ON 

                // Only MUX7 and DMUX7 change from the previous routing. The supply and the PWR_ON
                // output stay as they were.
                param_name = "U_Q2_ON_MIN";

                MUXNastav(MUX0.U3_3V, MUX1.nutne, MUX2.UQ2nap, MUX3.nutne, MUX4.nutne, MUX5.nutne, MUX6.nutne, MUX7.nutne);
                DMUXNastav(6, 0, 7, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.I1, 0);
                wait.ms(100);
                MCti(out temp);   //cti data
                frm.Uloz_do_table(param_name, temp.ToString(), 1);
                frm.Uloz_do_table("U_Q2_ON_MAX", temp.ToString(), 1);

                OdpojSignal();
                #endregion
            }

        }
    }
}
