/*
 * Runs the parameter steps of a board test. Parametry picks the grid rows to run, opens the tester
 * and the usbC1 serial port, and sends each parameter name to a routine. Each routine sets the
 * tester's multiplexers, sources and binary outputs, then measures the board or talks to it, and
 * stores its results through frm.Uloz_do_table. The routines write and read back the module-info
 * record in the board's I2C EEPROM, load a modem from an AT command file, and check currents and
 * voltages. Each routine shown ends with OdpojSignal unless it throws. Parametry closes the modem
 * and the tester in a finally block.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using EEPROM;

using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_M1_modP
        {
            public static void Parametry()
            {
                // The grid's data source must be a DataTable, because the cast throws otherwise.
                // The rows are picked from the table, not from the visible grid rows.
                var dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the filter is an empty string, and
                    // DataTable.Select then returns every row. When the column is visible, only
                    // rows marked 1 are run.
                    var rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // With nothing to test, the method returns before the tester or the port is
                    // opened. The finally block still calls OdpojModem and Tester_Close.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The two listed operations use a different tester descriptor. They also clear
                    // the cached ini object, the ini path and the modem serial number, so the
                    // modem steps do not reuse values left from an earlier board.
                    if (frm.id_operace_input == OPERACE_TEST_KOMUNIKACE_PRISTROJE || frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU)
                    {
                        Tester_Open("PPZ395", 10);
                        ini = null;
                        path_ini = string.Empty;
                        vyr_c_modemu = string.Empty;
                    }
                    else 
                    {
                        Tester_Open("PPZ362", 10);
                    }
                    // The port starts at 115200 baud. PROG_MODEM may close it and reopen it at
                    // 57600 baud, and it stays at that rate for the later steps of this run.
                    usbC1.Open_Desc("PPZ148C1", 115200);

                    foreach (DataRow r in rows)
                    {
                        string parametr = r["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(parametr)) continue;
                        // Many names share one routine, and that routine stores results under the
                        // other names of its group as well. For example, KALIBZ0P_3V0 also fills
                        // I_KLID_MIN and I_KLID_MAX. If Namereno reports a value for those later
                        // rows, they are skipped, so the routine runs once per group.
                        if (!string.IsNullOrEmpty(Namereno(parametr))) continue;
                        // A name with no case in the switch is only highlighted and then does
                        // nothing.
                        frm.Blikej_gridem(parametr);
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
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;
                            case "EEPROM_LTE_M1_Lite_ModP_WR":
                                EEPROM_LTE_M1_Lite_ModP_WR();
                                break;
                            case "EEPROM_LTE_M1_Lite_ModP_RD":
                                EEPROM_LTE_M1_Lite_ModP_RD();
                                break;
                            case "EEPROM_LTE_M1_Lite_ModA_WR":
                                EEPROM_LTE_M1_Lite_ModA_WR();
                                break;
                            case "EEPROM_LTE_M1_Lite_ModA_RD":
                                EEPROM_LTE_M1_Lite_ModA_RD();
                                break;
                            case "PROG_MODEM":
                            case "U38V_KONTROLA_MIN":
                            case "U38V_KONTROLA_MAX":
                                PROG_MODEM();
                                break;
                            case "KALIBZ0P_3V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_3V0();
                                break;
                            case "IVST_3V0_ZAT_MIN":
                            case "IVST_3V0_ZAT_MAX":
                            case "UNAP38_ZAT_MIN":
                            case "UNAP38_ZAT_MAX":
                            case "I_OMEZ_MIN":
                            case "I_OMEZ_MAX":
                                IVST_3V0_ZAT_MIN();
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
                            case "U_T1_MIN":
                            case "U_T1_MAX":
                            case "U_D9_MIN":
                            case "U_D9_MAX":
                                PWR2_0V8_MIN();
                                break;
                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_28V_MIN":
                            case "VDD_EXT_28V_MAX":
                            case "TEST_MODEM":
                            case "IKL_VBAT_SLEEP_MIN":
                            case "IKL_VBAT_SLEEP_MAX":
                            case "IVST_3V_MIN":
                            case "IVST_3V_MAX":
                            case "U_NAP38_3V_MIN":
                            case "U_NAP38_3V_MAX":
                            case "U_Q4_Q8_ON_MIN":
                            case "U_Q4_Q8_ON_MAX":
                            case "INA_I_38mA_MIN":
                            case "INA_I_38mA_MAX":
                                TIME_PULZ_ON_MIN();
                                break;
                            case "U_MOD_ON_MIN":
                            case "U_MOD_ON_MAX":
                            case "U_MOD_OFF_MIN":
                            case "U_MOD_OFF_MAX":
                                U_MOD_ON_MIN();
                                break;
                            case "U_TP10_3V_MIN":
                            case "U_TP10_3V_MAX":
                            case "U_UBAT_MIN":
                            case "U_UBAT_MAX":
                            case "I_INA_MIN":
                            case "I_INA_MAX":
                            case "U_Q17_Q1_MIN":
                            case "U_Q17_Q1_MAX":
                                U_TP10_3V_MIN();
                                break;
                            case "U_TP13_OFF_MIN":
                            case "U_TP13_OFF_MAX":
                            case "U_TP13_ON_MIN":
                            case "U_TP13_ON_MAX":
                            case "U_TP15_Q6_OFF_MIN":
                            case "U_TP15_Q6_OFF_MAX":
                            case "I_D6_ON_MIN":
                            case "I_D6_ON_MAX":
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
                                U_TP14_OFF_MIN();
                                break;
                            case "PRACOVISTE":
                                PRACOVISTE();
                                break;
                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":
                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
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
                        }
                    }
                }
                finally
                {
                    // These run whether the loop finishes or a routine throws, so the modem and
                    // the tester are released after a failed step too. The exception still goes on
                    // to the caller.
                    OdpojModem();
                    Tester_Close();
                }
            }

            /// <summary>
            /// This is the common end state for the test routines. Binary outputs go to 0, both
            /// ZNastav values go to 0, every multiplexer is deactivated except MUX6, which is set
            /// to _P10V, and every demultiplexer goes to 0. The 200 ms wait gives the tester time
            /// to settle before the next routine switches anything.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0.0, 0.0);
                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._Deakt, Tester.MUX3._Deakt, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._P10V, Tester.MUX7._Deakt);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Reads the module-info record from the EEPROM and checks its serial number against
            /// the number typed in txtVyrC. A mismatch aborts the whole parameter loop.
            /// </summary>
            static void KONT_VYR_CISLA()
            {
                var nazev = "KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 m24c01 = null;
                // frm.mod must be P or A, compared without regard to case. Otherwise m24c01 stays
                // null and the next line throws a NullReferenceException.
                if (frm.mod.ToUpper() == "P")
                {
                    m24c01 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODP);
                }
                if (frm.mod.ToUpper() == "A")
                {
                    m24c01 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODA);
                }
                // The buffer is sized to the record layout chosen above, so the read fetches
                // exactly one record for Deserialize.
                Byte[] data = new Byte[m24c01.moduleInfo.GetStructSize()];

                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._120, Tester.MUX3._120, Tester.MUX4._140, Tester.MUX5._Deakt, Tester.MUX6._120, Tester.MUX7._Deakt);
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(3, 3);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                // This routine and the _RD routines wait 500 ms after powering up before reading.
                // The _WR routines wait only 100 ms before writing.
                wait.ms(500);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                m24c01.moduleInfo.Deserialize(data);
                // Convert.ToUInt32 throws on empty or non-numeric text. For example, a stored
                // serialNo of 12345 and a text of "12345" give OK, while a text of "12346" gives
                // ERR.
                frm.Uloz_do_table(nazev, (m24c01.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR");
                // The thrown exception skips OdpojSignal below and leaves Parametry through its
                // finally block, so no later parameter runs for this board.
                if (!Stav(nazev)) throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }

            /// <summary>
            /// Builds a mode-P module-info record from the typed serial number and the PCB version
            /// returned by HeliosVER_DPS, then writes it to the EEPROM. It records OK without
            /// reading anything back; the matching _RD step does the check.
            /// </summary>
            static void EEPROM_LTE_M1_Lite_ModP_WR()
            {
                var nazev = "EEPROM_LTE_M1_Lite_ModP_WR";
                EEPROM.WRITE_M24C01 m24c01 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODP);
                Byte[] data = new Byte[m24c01.moduleInfo.GetStructSize()];
                //===================INA Open=============
                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._120, Tester.MUX3._120, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._120, Tester.MUX7._Deakt);
                // Unlike the read routines, MUX4 stays deactivated here and its demultiplexer
                // channel is 0.
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3, 3);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                wait.ms(100);
                // The record is filled before Serialize, so fields not set here keep whatever
                // values the WRITE_M24C01 constructor gave them.
                m24c01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c01.moduleInfo.PCBver = HeliosVER_DPS();
                data = m24c01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);
                // The 200 ms pause after the write comes before OdpojSignal removes power, giving
                // the EEPROM time to finish the write.
                wait.ms(200);
                frm.Uloz_do_table(nazev, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Checks the EEPROM against the write step. It rebuilds the expected record from the
            /// same inputs the write used, reads the stored record into a second object of the same
            /// layout, and compares the two with IsEqual.
            /// </summary>
            static void EEPROM_LTE_M1_Lite_ModP_RD()
            {
                var nazev = "EEPROM_LTE_M1_Lite_ModP_RD";
                EEPROM.WRITE_M24C01 m24c01Write = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODP);
                EEPROM.WRITE_M24C01 m24c01Read = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODP);
                Byte[] data = new Byte[m24c01Read.moduleInfo.GetStructSize()];
                //===================INA Open=============
                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._120, Tester.MUX3._120, Tester.MUX4._140, Tester.MUX5._Deakt, Tester.MUX6._120, Tester.MUX7._Deakt);
                // This uses the same switching and 500 ms settle time as KONT_VYR_CISLA, which
                // reads the same record.
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(3, 3);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                wait.ms(500);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                m24c01Read.moduleInfo.Deserialize(data);
                // If txtVyrC or the HeliosVER_DPS result changed between the write and the read,
                // the rebuilt record differs and the result is ERR.
                m24c01Write.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c01Write.moduleInfo.PCBver = HeliosVER_DPS();
                frm.Uloz_do_table(nazev, m24c01Write.IsEqual(m24c01Read) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// This is the mode-A counterpart of EEPROM_LTE_M1_Lite_ModP_WR. The steps are the
            /// same, and only the record layout type passed to WRITE_M24C01 differs.
            /// </summary>
            static void EEPROM_LTE_M1_Lite_ModA_WR()
            {
                var nazev = "EEPROM_LTE_M1_Lite_ModA_WR";
                EEPROM.WRITE_M24C01 m24c01 = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODA);
                Byte[] data = new Byte[m24c01.moduleInfo.GetStructSize()];
                //===================INA Open=============
                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._120, Tester.MUX3._120, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._120, Tester.MUX7._Deakt);
                // These settings match the mode-P write: MUX4 is deactivated and there is a 100 ms
                // settle time before writing.
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3, 3);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                wait.ms(100);
                m24c01.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c01.moduleInfo.PCBver = HeliosVER_DPS();
                data = m24c01.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);
                wait.ms(200);
                frm.Uloz_do_table(nazev, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// This is the mode-A counterpart of EEPROM_LTE_M1_Lite_ModP_RD. It builds the expected
            /// record and the read record with the MODA layout and compares them with IsEqual.
            /// </summary>
            static void EEPROM_LTE_M1_Lite_ModA_RD()
            {
                var nazev = "EEPROM_LTE_M1_Lite_ModA_RD";
                EEPROM.WRITE_M24C01 m24c01Write = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODA);
                EEPROM.WRITE_M24C01 m24c01Read = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.TYP_MODULE_INFO_ELCOR_LITE_LTE_M1_MODA);
                Byte[] data = new Byte[m24c01Read.moduleInfo.GetStructSize()];
                //===================INA Open=============
                MUXNastav(Tester.MUX0._Deakt, Tester.MUX1._Deakt, Tester.MUX2._120, Tester.MUX3._120, Tester.MUX4._140, Tester.MUX5._Deakt, Tester.MUX6._120, Tester.MUX7._Deakt);
                // These settings match the mode-P read: MUX4 and its channel are switched in, with
                // a 500 ms wait before reading.
                DMUXNastav(0, 0, 6, 4, 2, 0, 6, 0);
                ZNastav(3, 3);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                wait.ms(500);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                m24c01Read.moduleInfo.Deserialize(data);
                m24c01Write.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m24c01Write.moduleInfo.PCBver = HeliosVER_DPS();
                frm.Uloz_do_table(nazev, m24c01Write.IsEqual(m24c01Read) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Powers the modem in stages and checks one voltage, then confirms the SIM with CPIN.
            /// It next sends each line of the command file named in the grid's PATH column, and
            /// finally reads the IMEI and the firmware revision before powering the modem down.
            /// </summary>
            static void PROG_MODEM()
            {
                double iodm1 = 0.0;
                String zapsano = string.Empty;
                String imei = string.Empty;
                String ver = string.Empty;
                String buff = string.Empty;

                MUXNastav(Tester.MUX0._1, Tester.MUX1._Deakt, Tester.MUX2._Deakt, Tester.MUX3._Deakt, Tester.MUX4._120, Tester.MUX5._100, Tester.MUX6._Deakt, Tester.MUX7._Deakt);
                DMUXNastav(3, 0, 0, 0, 6, 5, 0, 0);
                ZNastav(3.5, 0);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_OFF);
                wait.ms(100);
                // The second switching stage adds MUX1 and its demultiplexer channel one second
                // before the voltage check.
                MUXNastav(Tester.MUX0._1, Tester.MUX1._1, Tester.MUX2._Deakt, Tester.MUX3._Deakt, Tester.MUX4._120, Tester.MUX5._100, Tester.MUX6._Deakt, Tester.MUX7._Deakt);
                DMUXNastav(3, 3, 0, 0, 6, 5, 0, 0);
                wait.s(1);
                String nMin = "U38V_KONTROLA_MIN";
                MUXNastav(Tester.MUX0._1, Tester.MUX1._1, Tester.MUX2._Deakt, Tester.MUX3._500, Tester.MUX4._120, Tester.MUX5._100, Tester.MUX6._P10V, Tester.MUX7._Deakt);
                DMUXNastav(3, 3, 0, 3, 6, 5, 0, 0);  //Q16
                MNastav(Tester.MERVST._10V, 0);
                wait.ms(100);
                // One reading is stored under both the MIN and the MAX name, so each name gets its
                // own check. The routine throws if either check fails.
                MCti(out iodm1);
                frm.Uloz_do_table(nMin, iodm1.ToString(), 2);
                frm.Uloz_do_table(nMin.Replace("MIN", "MAX"), iodm1.ToString(), 2);
                if (!Stav(nMin) || !Stav(nMin.Replace("MIN", "MAX"))) throw new Exception("Chyba: Zkontroluj vývod kondenzátoru.");
                // This 4 s wait comes before any AT command is sent to the modem.
                wait.s(4); //POST PORT
                nMin = "PROG_MODEM";
                // The PATH cell is taken from the grid row at frm.idRowGrid, not from the DataRow
                // being run. It is joined to StartupPath by plain concatenation, so the stored
                // value has to begin with a path separator.
                String path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(path)) throw new Exception("(!File.Exists(" + path + "))");
                //=====SIM
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                {
                    // If there is no CPIN answer at 115200 baud, the port is reopened at 57600
                    // baud and the query is tried once more. Only a second failure aborts the
                    // routine.
                    usbC1.Close();
                    usbC1.Open_Desc("PPZ148C1", 57600);
                    if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    {
                        throw new Exception("Nebyla vložená SIM karta");
                    }
                }
                //=====Zapis ze souboru
                MonitorPrint("\r\n" + "==========" + "\r\nzápis ze souboru");
                // Sending stops at the first line that gets no OK, and that line is kept for the
                // error text. An empty line is shown as "". If every line is acknowledged, zapsano
                // stays empty and the result is OK.
                foreach (String line in File.ReadAllLines(path))
                {
                    if (!ModemAnswer(usbC1, usbC1, line, OK, repeatRead))
                    {
                        zapsano = line.Length > 0 ? line : "\"\"";
                        break;
                    }
                    // The rate change comes only after the OK to AT+IPR=57600 has been read at the
                    // old rate. Lines after it are then sent at 57600 baud, so moving this block
                    // before the ModemAnswer call would make that OK unreadable.
                    if (line == "AT+IPR=57600")
                    {
                        usbC1.Close();
                        usbC1.Open_Desc("PPZ148C1", 57600);
                    }
                }
                frm.Uloz_do_table(nMin, string.IsNullOrEmpty(zapsano) ? "OK" : "ERR(zápis ze souboru " + zapsano + " na 57600Bd)");
                MonitorPrint("\r\n" + "==========" + "\r\nčtení IMEI");
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref buff, repeatRead, 1000))
                {
                    // OnlyDigitLine takes the digit line from the reply. The IMEI is then stored
                    // in the database under the typed serial number, and only when the modem
                    // answered.
                    imei = OnlyDigitLine(buff);
                    DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    MonitorPrint("\r\n" + "==========" + "\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI" + "\r\n" + "==========");
                }
                // A failed IMEI read still records a value, the ERR text, so the IMEI column is
                // filled either way.
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");
                MonitorPrint("\r\n" + "==========" + "\r\nčtení VER FW");
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref buff, repeatRead, 1000))
                {
                    // The reply line holding REVISION is kept with that text removed and the ends
                    // trimmed. For example, REVISION followed by " ABC " gives "ABC".
                    ver = FindLine(buff, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(ver) ? ver : "ERR (čtení VER " + FW + ")");
                // The answer to the power-down command is not checked. The 3 s wait that follows
                // comes before the binary outputs are cleared.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);
                wait.s(3);
                BINNastav(0);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_ON);
                wait.s(1);
                OdpojSignal();
            }

            /// <summary>
            /// First takes a KalibZ0 value with the SPII_VSELECT output on, then switches the input
            /// sources and measures a current. That current is stored under I_KLID_MIN and
            /// I_KLID_MAX.
            /// </summary>
            static void KALIBZ0P_3V0()
            {
                var nazev = "KALIBZ0P_3V0";
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_ON);
                BINNastav((ushort)Tester.BINPIN.SPII_VSELECT);
                wait.ms(500);
                // This OdpojSignal call comes in the middle of the routine: it clears the outputs
                // set just above before the KalibZ0 measurement is set up.
                OdpojSignal();
                MUXNastav(Tester.MUX0._B1, Tester.MUX1._Deakt, Tester.MUX2._Deakt, Tester.MUX3._Deakt, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._P10V, Tester.MUX7._Deakt);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST._10V, 0);
                ZNastav(3.0, 0.0);
                wait.ms(500);
                // KalibZ0 is called with 3.0 and 0.2, and its result is stored with the value 3
                // passed to Uloz_do_table.
                double kalibz0 = KalibZ0(3.0, 0.2);
                frm.Uloz_do_table(nazev, kalibz0.ToString(), 3);
                ZNastav(0, 0);
                wait.ms(100);
                BINNastav((ushort)Tester.BINPIN.INPUT_EXT_V);
                BINNastav((ushort)Tester.BINPIN.EXT_IN_BAT);
                wait.ms(100);
                ZNastav(3.0, 3.0);
                //======
                nazev = "I_KLID_MIN"; //=============lm4600
                // kalibz0 is reused for the current reading. CekejNaInterval waits on it first,
                // and the average from CtiPrumer then replaces that value before it is stored
                // under both names.
                MNastav(Tester.MERVST._1A, 0);
                wait.ms(2000);
                CekejNaInterval(nazev, out kalibz0, 1, 100, 10000, 1000);
                CtiPrumer(out kalibz0, 100, 500);
                frm.Uloz_do_table(nazev, kalibz0.ToString(), 1);
                frm.Uloz_do_table(nazev.Replace("MIN", "MAX"), kalibz0.ToString(), 1);
                OdpojSignal();
            }

            static void IVST_3V0_ZAT_MIN()
            {
                var nazev = "IVST_3V0_ZAT_MIN";
                //=== Z5 < 1.4V, DC/DC vypnuty=====
                ZNastav(3.5, 0);
                // The current-limit steps below begin with ZNastav(3.5, 0) and the SPII_RESET
                // output, followed by a 1.5 s wait.
                BINNastav((ushort)Tester.BINPIN.SPII_RESET);
                MUXNastav(Tester.MUX0._1, Tester.MUX1._Deakt, Tester.MUX2._Deakt, Tester.MUX3._500, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._P10V, Tester.MUX7._Deakt);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);
                wait.ms(1500);
                BINNastav((ushort)Tester.BINPIN.RELE_OVERLOAD_CLEAR); //===vypnuti stab. na inicializaci
                MNastav(Tester.MERVST._1A, 0);
                // The current is read 2 s after the overload-clear relay is switched on and the
                // meter is set to the 1A range. That single reading is stored under both the MIN
                // and the MAX name.
                wait.ms(2000); //====nekonecna smycka==zapnuta ext stabilizatoru
                double iodm;
                MCti(out iodm);        //**
                frm.Uloz_do_table(nazev, iodm.ToString(), 1);
                frm.Uloz_do_table(nazev.Replace("MIN", "MAX"), iodm.ToString(), 1);
                //======
                nazev = "UNAP38_ZAT_MIN"; //=====jen kotrola ZAT
                // The routing is set again unchanged, and only the meter range changes to 10V. The
                // voltage is stored with 2, where the currents in this routine use 1.
                MUXNastav(Tester.MUX0._1, Tester.MUX1._Deakt, Tester.MUX2._Deakt, Tester.MUX3._500, Tester.MUX4._Deakt, Tester.MUX5._Deakt, Tester.MUX6._P10V, Tester.MUX7._Deakt);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);
                MNastav(Tester.MERVST._10V, 0);
                wait.ms(500);
                MCti(out iodm);
                frm.Uloz_do_table(nazev, iodm.ToString(), 2);
                frm.Uloz_do_table(nazev.Replace("MIN", "MAX"), iodm.ToString(), 2);
                //======
                nazev = "I_OMEZ_MIN";//=============lm4600
                // The overload-clear relay is released and given 1 s before EXT_PWR_ON, so the
                // last current reading is taken with the relay off.
                BINNastav(Tester.BINPIN.RELE_OVERLOAD_CLEAR, false);
                wait.ms(1000);
                BINNastav((ushort)Tester.BINPIN.EXT_PWR_ON);
                MNastav(Tester.MERVST._1A, 0);
                wait.ms(2000);
                MCti(out iodm);        //**
                // EXT_PWR_ON is turned off right after the reading and before the values are
                // stored, so the output is on only for the 2 s measurement window.
                BINNastav(Tester.BINPIN.EXT_PWR_ON, false);
                frm.Uloz_do_table(nazev, iodm.ToString(), 1);
                frm.Uloz_do_table(nazev.Replace("MIN", "MAX"), iodm.ToString(), 1);
                OdpojSignal();
            }
        }
    }
}
