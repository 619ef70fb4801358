/*
 * Runs a grid-driven production test of a board with an LTE modem. Parametry selects rows from the
 * grid's table, opens a tester and two USB serial channels, and sends each parameter that has no
 * result yet to a handler. Each handler sets multiplexer and demultiplexer routing, sources and
 * binary outputs. It then measures through a meter channel, I2C, a tester timer or modem AT
 * commands, and writes results with frm.Uloz_do_table, often one reading into both the MIN and MAX
 * rows. Handlers end with OdpojSignal, which returns the fixture to one fixed rest routing.
 * Parametry's finally block disconnects the modem and closes the tester even when a handler
 * throws.
 */
using System;
using System.Data;
using Telves.Comms.Core.Enums;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Tester;
using static Tester.BINPIN;
using static Tester.MERVST;

namespace Testovani
{
    static partial class Testy
    {
        //--------------------------------------------------------------------------------
        public static partial class elcorLite_d_LTE_Cat1_modPW
        {
            /// <summary>
            /// Modem ini reader shared by the handlers. Here it is only read by FLASH_FW for
            /// CONFIG/CAS_ZAP, and Parametry sets it to null for the communication and
            /// modem-firmware operations, so code reading it must allow null.
            /// </summary>
            static IniReaderModem ini;
            /// <summary>
            /// Cleared to empty together with ini; nothing else in this file reads or writes
            /// path_ini or vyr_c_modemu.
            /// </summary>
            static string path_ini;
            static string vyr_c_modemu;
            const double AIN0 = 0; // zdroj Z0 se nepouziva, napaji Z1


            //--------------------------------------------------------------------------------
            public static void Parametry()
            {

                // The cast sits before the try, so a DataSource that is not a DataTable throws
                // here without running the finally block that closes the tester.
                DataTable tbl = ((DataTable)frm.grid.DataSource);
                try
                {

                    // When the TESTUJ column is visible only rows with TESTUJ = 1 are taken;
                    // otherwise the empty filter makes Select return every row of the table.
                    DataRow[] rows = tbl.Select((frm.grid.Columns["TESTUJ"].Visible) ? "TESTUJ = 1" : "");
                    // Returning here is inside the try, so the finally block still calls
                    // OdpojModem and Tester_Close even though no tester was opened yet.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // Communication and modem-firmware operations use a different tester and reset
                    // the modem ini state, so FLASH_FW reached after this branch finds ini null
                    // and waits the default CAS_ZAP.
                    if (frm.id_operace_input == OPERACE_TEST_KOMUNIKACE_PRISTROJE || frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU)
                    {
                        Tester_Open("PPZ395", 10);
                        ini = null;
                        path_ini = string.Empty;
                        vyr_c_modemu = string.Empty;
                    }
                    else
                    {
                        // Every other operation uses the PPZ362 tester and leaves ini, path_ini
                        // and vyr_c_modemu as they were from an earlier run.
                        Tester_Open("PPZ362", 10);
                    }
                    // Both channels start at 115200 Bd; TIME_PULZ_ON_MIN later reopens usbC1 at
                    // 57600, and PROG_MODEM reopens it at 115200 after a failed command.
                    usbC0.Open_Desc("PPZ148C0", 115200);
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    // Read once before the loop and kept in verDPS; the EEPROM read and write
                    // handlers still call HeliosVER_DPS again themselves.
                    verDPS = HeliosVER_DPS();

                    foreach (DataRow row in rows)
                    {

                        string param = row["PARAMETR"].ToString();
                        // Rows with no parameter name, and rows for which Namereno already returns
                        // a value, are skipped. Because most handlers fill several rows at once,
                        // the other names in a group are normally skipped after the first one
                        // runs.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Testy.Namereno(param))) continue;

                        //логика работы с таблицей тестов
                        frm.Blikej_gridem(param);

                        // Several names share one handler. For example, IVST_5V0_ZAT_MAX reaches
                        // IVST_5V0_ZAT_MIN, which stores IVST_5V0_ZAT_MIN/MAX and
                        // UNAP38_ZAT_MIN/MAX in one pass. The handler runs on whichever of those
                        // rows comes first in the selection.
                        switch (param)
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
                            case "EEPROM_LTE_Cat1_Lite_RD":
                                EEPROM_LTE_Cat1_Lite_RD();
                                break;
                            case "EEPROM_LTE_Cat1_Lite_WR":
                                EEPROM_LTE_Cat1_Lite_WR();
                                break;
                            case "IVST_5V0_ZAT_MIN":
                            case "IVST_5V0_ZAT_MAX":
                            case "UNAP38_ZAT_MIN":
                            case "UNAP38_ZAT_MAX":
                                IVST_5V0_ZAT_MIN();
                                break;
                            case "KALIBZ1P_5V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ1P_5V0();
                                break;
                            case "KALIBZ1P_4V5":
                                KALIBZ1P_4V5();
                                break;
                            case "FLASH_FW":
                                FLASH_FW();
                                break;
                            case "PROG_MODEM":
                                PROG_MODEM();
                                break;
                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_1V8_MIN":
                            case "VDD_EXT_1V8_MAX":
                            case "TEST_MODEM":
                            case "IVST_6V_MIN":
                            case "IVST_6V_MAX":
                            case "U_NAP38_6V_MIN":
                            case "U_NAP38_6V_MAX":
                            case "U_Q4_Q8_ON_MIN":
                            case "U_Q4_Q8_ON_MAX":
                            case "INA_I_38mA_MIN":
                            case "INA_I_38mA_MAX":
                                TIME_PULZ_ON_MIN();
                                break;

                            case "U_TP10_ONLY_BAT_MIN":
                            case "U_TP10_ONLY_BAT_MAX":
                            case "UBAT_MIN":
                            case "UBAT_MAX":
                                U_TP10_ONLY_BAT_MIN();
                                break;
                            case "U_OUT_4V1_MIN":
                            case "U_OUT_4V1_MAX":
                            case "U_OUT_4V5_MIN":
                            case "U_OUT_4V5_MAX":
                                U_OUT_4V1_MIN();
                                break;

                            case "U_TP10_ONLY_EXT_MIN":
                            case "U_TP10_ONLY_EXT_MAX":
                                U_TP10_ONLY_EXT_MIN();
                                break;

                            case "UNAP38_Q6_ON_MIN":
                            case "UNAP38_Q6_ON_MAX":
                            case "U_TP13_MIN":
                            case "U_TP13_MAX":
                            case "U_TP13_OV_MIN":
                            case "U_TP13_OV_MAX":
                            case "U_TP15_Q6_MIN":
                            case "U_TP15_Q6_MAX":
                            case "I_D6_MIN":
                            case "I_D6_MAX":
                            case "UNAP38_Q6_OFF_MIN":
                            case "UNAP38_Q6_OFF_MAX":
                                Prepeti_D6_U12_Q6();
                                break;

                            case "UNAP38_Q8_ON_MIN":
                            case "UNAP38_Q8_ON_MAX":
                            case "U_TP14_MIN":
                            case "U_TP14_MAX":
                            case "U_TP14_OV_MIN":
                            case "U_TP14_OV_MAX":
                            case "U_TP15_Q8_MIN":
                            case "U_TP15_Q8_MAX":
                            case "I_D7_MIN":
                            case "I_D7_MAX":
                            case "UNAP38_Q8_OFF_MIN":
                            case "UNAP38_Q8_OFF_MAX":
                                Prepeti_D7_U11_Q8();
                                break;

                            case "PRACOVISTE":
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
                            // A parameter name not listed above is ignored without an error, and
                            // its row stays without a result.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs after normal completion and after any exception from a handler: the
                    // modem is disconnected first, then the tester is closed.
                    OdpojModem();
                    Tester_Close();
                }
            }
            //--------------------------------------------------------------------------------
            static void OdpojSignal()
            {
                // Resets the fixture between measurements. All binary outputs are cleared, the Z
                // source is set to 0, 0, the multiplexers go to A except MUX6 on B, and every
                // demultiplexer is set to 0. Each handler in this file ends by calling it, so the
                // next handler starts from this state.
                BINNastav(0x0000);
                ZNastav(0, 0);
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A);
                DMUXNastav(0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause follows the reset, before any later switching.
                wait.ms(200);
            }

            /// <summary>
            /// Reads the module-info block from the board EEPROM over I2C and compares its serialNo
            /// with the serial number typed in txtVyrC. A mismatch stores ERR and then aborts the
            /// whole run with an exception.
            /// </summary>
            static void KONT_VYR_CISLA()
            {
                string param = "KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 EEPROM_data = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PRISTROJE_PO_OPRAVE);
                // The buffer is sized from GetStructSize, so one I2C read fills exactly one
                // module-info structure for Deserialize.
                byte[] rxData = new byte[EEPROM_data.moduleInfo.GetStructSize()];

                // All three EEPROM handlers use this same routing, source level and BIN5/REdtBOOT
                // outputs, followed by a 100 ms wait, before the EEPROM is accessed.
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_B, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_C, MUX7.mux_A); //4 EEPROM M24C01 I2C(RUN/STOP)*/
                DMUXNastav(0x0, 0x0, 0x6, 0x4, 0x0, 0x0, 0x6, 0x0);
                ZNastav(AIN0, 3.5);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(REdtBOOT, true);
                wait.ms(100);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rxData, rxData.Length, 4);
                EEPROM_data.moduleInfo.Deserialize(rxData);

                // Convert.ToUInt32 throws on text that is empty, not a number or outside the
                // UInt32 range, such as "-1". For example, text "12345" with a stored serialNo of
                // 12345 gives OK.
                frm.Uloz_do_table(param, ((EEPROM_data.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR"));
                // Throwing here skips OdpojSignal and stops the row loop. Parametry's finally
                // block still disconnects the modem and closes the tester.
                if (!Stav(param)) throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected module info from txtVyrC and the PCB version read now. It
            /// compares that with what the EEPROM holds using IsEqual, and records ERR on a
            /// difference without throwing, so the run continues.
            /// </summary>
            static void EEPROM_LTE_Cat1_Lite_RD()
            {
                string param = "EEPROM_LTE_Cat1_Lite_RD";
                EEPROM.WRITE_M24C01 EEPROM_in = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PRISTROJE_PO_OPRAVE);
                EEPROM.WRITE_M24C01 EEPROM_out = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PRISTROJE_PO_OPRAVE);
                byte[] rxData = new byte[EEPROM_out.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_B, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_C, MUX7.mux_A); //4 EEPROM M24C01 I2C(RUN/STOP)*/
                DMUXNastav(0x0, 0x0, 0x6, 0x4, 0x0, 0x0, 0x6, 0x0);
                ZNastav(AIN0, 3.5);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(REdtBOOT, true);
                wait.ms(100);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref rxData, rxData.Length, 4);
                EEPROM_out.moduleInfo.Deserialize(rxData);

                // Only serialNo and PCBver are set on the expected copy; every other field keeps
                // what the constructor gave it, so IsEqual also compares those defaults with the
                // EEPROM content.
                EEPROM_in.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_in.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(param, EEPROM_in.IsEqual(EEPROM_out) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Writes a new module-info block: the serial number from txtVyrC and the PCB version
            /// from HeliosVER_DPS are serialized and sent to the EEPROM over I2C.
            /// </summary>
            static void EEPROM_LTE_Cat1_Lite_WR()
            {
                string param = "EEPROM_LTE_Cat1_Lite_WR";
                EEPROM.WRITE_M24C01 EEPROM_data = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_PRISTROJE_PO_OPRAVE);
                byte[] rxData = new byte[EEPROM_data.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_B, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_C, MUX7.mux_A); //4 EEPROM M24C01 I2C(RUN/STOP)*/
                DMUXNastav(0x0, 0x0, 0x6, 0x4, 0x0, 0x0, 0x6, 0x0);
                ZNastav(AIN0, 3.5);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(REdtBOOT, true);
                wait.ms(100);
                EEPROM_data.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                EEPROM_data.moduleInfo.PCBver = HeliosVER_DPS();
                // The Serialize output replaces the buffer, and the whole array is written
                // starting at EEPROM_ADDR_T_MODULE_INFO.
                rxData = EEPROM_data.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, rxData, 4);
                // The 200 ms wait comes after the write and before OdpojSignal changes the routing
                // and power.
                wait.ms(200);

                // OK is stored without reading back. The written data is only checked if
                // EEPROM_LTE_Cat1_Lite_RD or KONT_VYR_CISLA runs later in the same selection.
                frm.Uloz_do_table(param, "OK");
                OdpojSignal();
            }
            //--------------------------------------------------------------------------------
            static void IVST_5V0_ZAT_MIN()
            {
                string param = "IVST_5V0_ZAT_MIN";

                ZNastav(5, 0);//napajení nastavené na 5V
                BINNastav(BINPIN.BIN6, true);
                wait.ms(1000);
                BINNastav(_OUT_INIC_PW, true);
                MNastav(INA3, 0);//proud při nezatížením napětí 5V

                // The INA3 reading is taken only after a 2 s wait; the later INA_NAPETI reading
                // waits 500 ms after its routing change.
                wait.ms(2000);
                double Iin;
                MCti(out Iin);
                // One reading fills both the MIN and MAX rows, so the single value is checked
                // against the lower and the upper limit.
                frm.Uloz_do_table(param, Iin.ToString(), 1);
                frm.Uloz_do_table("IVST_5V0_ZAT_MAX", Iin.ToString(), 1);

                param = "UNAP38_ZAT_MIN";
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_C, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A); //napětí napájení2/3
                DMUXNastav(0x0, 0x0, 0x0, 0x3, 0x0, 0x0, 0x0, 0x0);
                MNastav(INA_NAPETI, 0);
                wait.ms(500);
                // Iin is reused for the reading with INA_NAPETI selected; the binary outputs from
                // the first step are still set at this point.
                MCti(out Iin);
                frm.Uloz_do_table(param, Iin.ToString(), 2);
                frm.Uloz_do_table("UNAP38_ZAT_MAX", Iin.ToString(), 2);
                OdpojSignal();
            }
            //--------------------------------------------------------------------------------
            static void KALIBZ1P_5V0()
            {
                string param = "KALIBZ1P_5V0";

                BINNastav(SPINA_Q7, true); //zaplať napájení
                BINNastav(_EDTINIC, true); //spustit BOOT
                wait.ms(1000);
                // OdpojSignal here clears SPINA_Q7 and _EDTINIC, which were set just above, so
                // those outputs are on for about one second. The routing and source for the
                // calibration are then rebuilt from the rest state.
                OdpojSignal();
                MUXNastav(MUX0.mux_C, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A); //napětí 3,3V а proud 5V
                DMUXNastav(0x2, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0);
                MNastav(INA_NAPETI, 0); //napětí z přístroje
                ZNastav(AIN0, 5);
                wait.ms(500);
                // KalibZ1 is called with the same 5 that ZNastav has just set; its return value is
                // what gets stored under KALIBZ1P_5V0.
                double I = KalibZ1(5, 0.2);
                frm.Uloz_do_table(param, I.ToString(), 3);

                // The source is set to 5 again before BIN5 is switched on for the quiescent
                // measurement.
                ZNastav(AIN0, 5);
                wait.ms(200); //kalibrovat pouze při 5V
                BINNastav(BINPIN.BIN5, true);

                param = "I_KLID_MIN";
                MNastav(INA_PROUD, 0);
                wait.ms(2000);

                CekejNaInterval(param, out I, 1, 100, 5000, 0);

                frm.Uloz_do_table(param, I.ToString(), 1);
                frm.Uloz_do_table("I_KLID_MAX", I.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Same routing and INA_NAPETI channel as the 5 V step, but at 4.5 and using KalibZ1q
            /// instead of KalibZ1. No binary outputs are switched here, so it relies only on the
            /// rest state left by OdpojSignal.
            /// </summary>
            static void KALIBZ1P_4V5()
            {
                string param = "KALIBZ1P_4V5";

                MUXNastav(MUX0.mux_C, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A); //napětí 3,3V а proud 5V
                DMUXNastav(0x2, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0);
                MNastav(INA_NAPETI, 0); //napětí z přístroje
                ZNastav(AIN0, 4.5);
                wait.ms(200);
                double I = KalibZ1q(4.5, 0.2);
                frm.Uloz_do_table(param, I.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Powers the board at 6 with BIN5 on and routes MUX7/DMUX7 to the monitored serial
            /// lines. It waits CAS_ZAP seconds, shows ELS62_flash_FW.png and records OK, so no
            /// flashing result is checked here.
            /// </summary>
            static void FLASH_FW()
            {
                string param = "FLASH_FW";
                ZNastav(AIN0, 6); //napajeni 6V
                BINNastav(BINPIN.BIN5, true); //REdtMCU
                wait.ms(1000);
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_A, MUX7.mux_B); //RXD0, TXD0, MonitorPrint
                DMUXNastav(0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x4);
                // Waits the number of seconds set under CONFIG/CAS_ZAP in the modem ini, default
                // 1 (also when ini is not loaded yet), while the firmware is flashed externally.
                wait.s(ini?.GetUInt("CONFIG", "CAS_ZAP", 1) ?? 1);
                // The picture is shown only after the wait has ended, so it appears after the
                // board has been powered for the CAS_ZAP time.
                InfoObrazek("ELS62_flash_FW.png");
                frm.Uloz_do_table(param, "OK");
                OdpojSignal();
                // The extra second after OdpojSignal adds to the 200 ms inside it before the next
                // handler starts.
                wait.ms(1000);
            }

            /// <summary>
            /// Powers the modem, waits for the SIM, and sends every line of the file named in the
            /// grid's PATH cell, expecting OK. It then reads the IMEI, which is stored in the IMEI
            /// database table, and the firmware revision. Finally it powers the modem down.
            /// </summary>
            static void PROG_MODEM()
            {
                string param = "PROG_MODEM";
                string ERR = string.Empty;
                string IMEI_modemu = string.Empty;
                string FW_modemu = string.Empty;
                string MCNumber = string.Empty;

                // The PATH cell is appended to Application.StartupPath with no separator added, so
                // the cell value must carry its own leading separator. A missing file throws
                // before any hardware is switched.
                string pathF = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pathF)) throw new Exception("(!File.Exists(" + pathF + "))");

                // Power and routing are set first; after 100 ms MUX1 moves to B and DMUX1 to 0x3
                // to connect the modem line used for the AT traffic.
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_B, MUX5.mux_C, MUX6.mux_A, MUX7.mux_A); //napajení modemu
                DMUXNastav(0x0, 0x0, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);
                ZNastav(AIN0, 5); //napajeni 5V
                BINNastav(BINPIN.BIN5, true); //REdtMCU
                wait.ms(100);
                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_A, MUX4.mux_B, MUX5.mux_C, MUX6.mux_A, MUX7.mux_A); //napajení modemu
                DMUXNastav(0x0, 0x3, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);
                wait.s(20); //pockat, nez se rozsviti SIM a vybuci zabuci a nabehnou tovarni nastaveni
                // If there is no CPIN_OK reply, the baud rate is set to 115200 and the query is
                // tried once more; a second failure aborts the run as a missing SIM card.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                {
                    usbC1.SetBaud(115200);
                    if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    {
                        throw new Exception("Nebyla vložená SIM karta");
                    }
                }

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Lines are sent in file order, each expecting OK. After a failure the port is
                // reopened and the line is sent once more. A second failure records that line in
                // ERR and stops sending the rest.
                foreach (string s in File.ReadAllLines(pathF))
                {
                    if (!ModemAnswer(usbC1, usbC1, s, OK, repeatRead))
                    {
                        usbC1.Open_Desc("PPZ148C1", 115200);
                        if (!ModemAnswer(usbC1, usbC1, s, OK, repeatRead))
                        {
                            ERR = s;
                            break;
                        }
                    }
                }
                // An empty ERR means every line was acknowledged; otherwise the first failing
                // command is shown in the result text.
                frm.Uloz_do_table(param, (string.IsNullOrEmpty(ERR) ? "OK" : "ERR(zápis ze souboru " + ERR + " na 38400Bd)"));

                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // MCNumber receives the modem's reply, and OnlyDigitLine extracts the IMEI from
                // it. The database row is replaced only when the command answered OK, so a failed
                // read leaves the database unchanged and stores an ERR text instead.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref MCNumber, repeatRead, 1000))
                {
                    IMEI_modemu = OnlyDigitLine(MCNumber);
                    GenDB.DB.DeleteInsertIMEI(IMEI_modemu, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + IMEI_modemu + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                frm.Uloz_do_table("IMEI", (!string.IsNullOrEmpty(IMEI_modemu) ? IMEI_modemu : "ERR (čtení IMEI)"));

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // The reply is searched for the line containing REVISION, and what follows that
                // marker is kept as the firmware version.
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref MCNumber, repeatRead, 1000))
                {
                    FW_modemu = FindLine(MCNumber, REVISION);
                    // TrimStart with a character array removes every leading character that
                    // appears anywhere in REVISION, not the REVISION text as a unit; Trim then
                    // removes the surrounding whitespace.
                    FW_modemu = FW_modemu.TrimStart(REVISION.ToCharArray()).Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", (!string.IsNullOrEmpty(FW_modemu) ? FW_modemu : "ERR (čtení VER FW)"));

                // The power-down reply is not checked; the 1 s wait gives the modem that time
                // before the outputs are cleared.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);
                wait.s(1);//Aby to stacilo rekat ze je OFF nez prijde dalsi povel
                // All binary outputs are cleared, then only _HCI0 and SPINA_Q7 are set. The
                // OdpojSignal call after the 2 s wait clears them again.
                BINNastav(0x0000);
                BINNastav(_HCI0, true); //RELE_Q2 +5V  ELCOR_LTE_CAT1_-_osaz & EDGE ( beze поветрі)
                BINNastav(SPINA_Q7, true); //zaplať napajení
                wait.s(2); //pockat, nez se rozsviti SIM a vybuci zabuci a nabehnou tovarni nastaveni
                OdpojSignal();
            }

            /// <summary>
            /// Runs the modem power-on checks in a fixed order. It measures the tester-timed start
            /// pulse, confirms the SIM, and reads VDD_EXT. It then runs the request/answer file,
            /// powers the modem down, and measures current and voltages. Last, it reads the INA
            /// current over I2C with the board powered from HCI.
            /// </summary>
            static void TIME_PULZ_ON_MIN()
            {
                string param = "TIME_PULZ_ON_MIN";
                double napetiASN1;
                byte[] Iin = new byte[2];

                // usbC1 is reopened at 57600 Bd for this handler, replacing the 115200 setting
                // made in Parametry.
                usbC1.Open_Desc("PPZ148C1", 57600);

                ZNastav(AIN0, (double)5);
                BINNastav(BINPIN.BIN5, true); //REdtMCU

                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_D, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_A, MUX7.mux_A); //napětí на RST
                DMUXNastav(0x0, 0x0, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);
                wait.ms(200);
                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_A, MUX7.mux_A); //RST
                DMUXNastav(0x0, 0x3, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);
                wait.ms(200);

                // The tester timer is started with the RST routing in place. ChybaTester runs
                // right after the start, and the value from TCti is read after 20 s, marked [s]
                // and stored in both TIME_PULZ_ON rows.
                tester.TStart(true);
                ChybaTester();
                wait.s(20); //pockat, nez se rozsviti SIM a vybuci zabuci a nabehnou tovarni nastaveni
                napetiASN1 = tester.TCti(); //[s]
                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", napetiASN1.ToString(), 2);

                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_A, MUX4.mux_B, MUX5.mux_C, MUX6.mux_A, MUX7.mux_A); //navázat komunikaci s modemem
                DMUXNastav(0x0, 0x3, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);
                wait.s(2);
                // The ATE reply is not checked; only the CPIN answer decides whether the run
                // aborts for a missing SIM.
                ModemAnswer(usbC1, usbC1, ATE, OK, 25);
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, 25)) throw new Exception("Nebyla vložená SIM karta");

                //Проверка напряжения VDD_EXT
                param = "VDD_EXT_1V8_MIN";
                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_C); //napětí VDD_EXT
                DMUXNastav(0x0, 0x3, 0x0, 0x0, 0x0, 0x0, 0x0, 0x7);
                MNastav(INA_NAPETI, 0);
                wait.ms(100);
                MCti(out napetiASN1);
                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_1V8_MAX", napetiASN1.ToString(), 2);

                //test modemu podle souboru
                param = "TEST_MODEM";
                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_A, MUX4.mux_B, MUX5.mux_C, MUX6.mux_A, MUX7.mux_A);
                DMUXNastav(0x0, 0x3, 0x0, 0x0, 0x6, 0x5, 0x0, 0x0);

                string pathF = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pathF)) throw new Exception("(!File.Exists(" + pathF + "))");

                string AT_req, AT_ans;
                bool ready = false;

                MonitorPrint("\r\n==========\r\nkontrola podle souboru");

                StreamReader sr = new StreamReader(pathF, Encoding.Default, false);
                // The file holds pairs of lines: a request and the answer it must produce. Reading
                // stops at the end of the file or at the first empty request line. A failed pair
                // sets ready to false and stops.
                while (!string.IsNullOrEmpty(AT_req = sr.ReadLine()))
                {
                    AT_ans = sr.ReadLine();
                    if (!ModemAnswer(usbC1, usbC1, AT_req, AT_ans, 7))
                    {
                        ready = false;
                        break;
                    }
                    // ready is true only if at least one pair was sent and all sent pairs matched;
                    // an empty file or an empty first line leaves it false and records ERR.
                    ready = true;
                }

                sr.Close();
                frm.Uloz_do_table(param, (ready ? "OK" : "ERR"));

                // Power-down is sent twice, accepting either reply, and neither result is checked;
                // the 15 s wait covers the shutdown time.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, OK, 1);
                wait.s(15); //vypnutí trvá 14s +1s rezerva

                //Проверка Тока и напряжения модема
                param = "IVST_6V_MIN";
                MNastav(INA_PROUD, 0); //проверяем какой ток кушает модем
                wait.ms(100);
                // CekejNaInterval fills the value for IVST_6V_MIN with INA_PROUD selected; the
                // same value is stored for the MAX row.
                CekejNaInterval(param, out napetiASN1, 1, 100, 5000, 0);
                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("IVST_6V_MAX", napetiASN1.ToString(), 2);

                param = "U_NAP38_6V_MIN";

                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_A, MUX3.mux_C, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A);//3 V
                DMUXNastav(0x0, 0x3, 0x0, 0x3, 0x0, 0x0, 0x0, 0x0);
                MNastav(INA_NAPETI, 0); ////Проверка напряжения что идет на процессор модема
                wait.ms(100);
                MCti(out napetiASN1);

                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_6V_MAX", napetiASN1.ToString(), 2);

                param = "U_Q4_Q8_ON_MIN"; //napětí за мосфетом

                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_C, MUX3.mux_A, MUX4.mux_A, MUX5.mux_B, MUX6.mux_A, MUX7.mux_A);
                DMUXNastav(0x0, 0x3, 0x7, 0x0, 0x0, 0x3, 0x0, 0x0);

                // _OUT_INIC_PW is switched on only for this 1 s reading on INA0 and off again
                // before the result is stored.
                BINNastav(_OUT_INIC_PW, true);
                MNastav(INA0, 0);
                wait.s(1);
                MCti(out napetiASN1);
                BINNastav(_OUT_INIC_PW, false);

                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_MAX", napetiASN1.ToString(), 2);

                //Проверка Тока идущего на спящий модем
                param = "INA_I_38mA_MIN";
                MUXNastav(MUX0.mux_A, MUX1.mux_B, MUX2.mux_B, MUX3.mux_B, MUX4.mux_A, MUX5.mux_A, MUX6.mux_C, MUX7.mux_A); //na xх

                DMUXNastav(0x0, 0x3, 0x6, 0x4, 0x0, 0x0, 0x6, 0x0);
                ZNastav(AIN0, (double)4);
                BINNastav(BINPIN.BIN5, true); //REdtMCU
                BINNastav(REdtBOOT, true); //REdtBOOT
                BINNastav(_HCI1, true); //zapnutí napájení z HCI
                // The 5 s wait after switching on BIN5, REdtBOOT and _HCI1 comes before the first
                // I2C current read.
                wait.ms(5000); //FW+BOOT
                //24. 07. 2018 vrácení na 4V, protože модем не реагировал. 23:53

                int odkladanie = 3;
                // At most five reads are made, and the loop stops after three in-range readings,
                // which need not be consecutive. For example, in, out, in, in ends after the
                // fourth read. An out-of-range read sets the value to 0 and waits 1 s, so a last
                // read out of range stores 0.
                for (int testy = 0; testy < 5; testy++)
                {
                    CteniI2C(128, 1, ref Iin, Iin.Length, 4);
                    // Two bytes from register 1 at I2C address 128 are turned into a UInt16 by
                    // BuffToUInt16Otoc, multiplied by 2.5e-6 and divided by 0.068. For example,
                    // 1000 gives 0.0025 / 0.068 ≈ 0.0368.
                    napetiASN1 = (double)Myarray.MyArray.BuffToUInt16Otoc(Iin, 0) * 2.5e-6 / 0.068;
                    // The values from Hodnota for the MIN and MAX names are divided by 1000 before
                    // the comparison. For example, 30 and 45 give 0.030 and 0.045, so 0.0368
                    // counts as in range.
                    if ((Convert.ToDouble(Hodnota(param)) / 1000 < napetiASN1) && (Convert.ToDouble(Hodnota("INA_I_38mA_MAX")) / 1000 > napetiASN1))
                    {
                        odkladanie--;
                        if (odkladanie <= 0) break;
                    }
                    else
                    {
                        napetiASN1 = 0;
                        wait.ms(1000);
                    }
                }

                frm.Uloz_do_table(param, napetiASN1.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_MAX", napetiASN1.ToString(), 2);

                // Outputs are cleared and the source set to 0, then _HCI1 and SPINA_Q7 are set for
                // 1 s before OdpojSignal clears everything again.
                BINNastav(0x0000);
                ZNastav(AIN0, 0);
                BINNastav(_HCI1, true); //RELE_Q2 +5V  ELCOR_LTE_CAT1_-_osaz & EDGE ( beze поветрі)
                BINNastav(SPINA_Q7, true); //zaplať napájení
                wait.s(1); //pockat, nez se rozsviti SIM a vybuci zabuci a nabehnou tovarni nastaveni

                OdpojSignal();
            }

            /// <summary>
            /// Takes two voltage readings on INA_NAPETI with different routings. The first, with
            /// MUX3 on C and BIN5 on, goes to U_TP10_ONLY_BAT_MIN/MAX; the second, with MUX7 on C
            /// and REdtTXD1_OUT on, goes to UBAT_MIN/MAX.
            /// </summary>
            static void U_TP10_ONLY_BAT_MIN()
            {
                string param = "U_TP10_ONLY_BAT_MIN";

                //Проверка наряжения батарейки
                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_C, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_A);
                DMUXNastav(0x0, 0x0, 0x0, 0x2, 0x0, 0x0, 0x0, 0x0);
                MNastav(INA_NAPETI, 0);
                ZNastav(AIN0, 5);
                BINNastav(BINPIN.BIN5, true); //REdtMCU
                wait.ms(1000);
                double napajeciN6V;
                MCti(out napajeciN6V);
                frm.Uloz_do_table(param, napajeciN6V.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ONLY_BAT_MAX", napajeciN6V.ToString(), 2);

                param = "UBAT_MIN";

                MUXNastav(MUX0.mux_A, MUX1.mux_A, MUX2.mux_A, MUX3.mux_A, MUX4.mux_A, MUX5.mux_A, MUX6.mux_B, MUX7.mux_C);
                DMUXNastav(0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x3);
                MNastav(INA_NAPETI, 0);

                // The second reading uses ZNastav(5, 0.0) instead of ZNastav(AIN0, 5), and
                // REdtTXD1_OUT is added to the outputs left on from the first step before the 1 s
                // wait.
                ZNastav(5, 0.0);
                BINNastav(REdtTXD1_OUT, true);
                wait.ms(1000);
                MCti(out napajeciN6V);

                frm.Uloz_do_table(param, napajeciN6V.ToString(), 2);
                frm.Uloz_do_table("UBAT_MAX", napajeciN6V.ToString(), 2);
                OdpojSignal();
            }
        }
        //==============================================================================
    }
}
