/*
 * Runs production test routines for several module boards on a test fixture, driven by parameter
 * names in the results grid. Each nested class maps those names to routines. A routine sets the
 * fixture with MUXNastav, DMUXNastav, ZNastav, BINNastav and MNastav, waits, then takes a reading,
 * does I2C EEPROM access or a serial link check, and stores the result through frm.Uloz_do_table.
 * Parametry selects the rows, opens the fixture with Tester_Open, runs the routine for each row
 * not yet measured, and calls Tester_Close in a finally block. Every routine ends by calling
 * OdpojSignal, so the next one starts from an idle setting. The grid order of the rows decides the
 * order in which routines run.
 */
using System;
using System.Windows.Forms;
using FTD2XX_NET;
using System.IO.Ports;
using System.Data;

using Telves.Comms.Core.Enums;
using Tester;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace Testovani
{
    static partial class Testy
    {
        #region elcor3_d_baterie_modemu_HB_03U
        public static partial class elcor3_d_baterie_modemu_HB_03U
        {
            static byte EEPROM_I2C_address = 0xA0;//EEPROM: M24C04-WMN6E 4Kb 512B
            /// <summary>
            /// Offsets inside the EEPROM at EEPROM_I2C_address; the trailing comments give block
            /// sizes. With those sizes the blocks do not overlap: T_BATT at 0x38 (56) plus 14 B
            /// ends at 0x46, below T_BATT_DURATION at 0x48; that 4 B block ends at 0x4C, below
            /// T_BATT_CONST at 0x50, which ends at 0x60.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;//10 B
            static byte EEPROM_ADDR_T_BATT = 0x38;//14 B
            static byte EEPROM_ADDR_T_BATT_DURATION = 0x48;//4 B
            static byte EEPROM_ADDR_T_BATT_CONST = 0x50;//16 B

            /// <summary>
            /// Reads a DC_V value with ZNastav(3.9, 0) and inputs IN10 and IN4 on, after a 10000 ms
            /// wait. CekejNaInterval then runs with takt_ms 100 and timeOut_ms 30000, far longer
            /// than the other routines here. One reading fills both BAT_SUP_MIN and BAT_SUP_MAX at
            /// precision 2.
            /// </summary>
            static void BAT_SUP_MIN()
            {
                string test = "BAT_SUP_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X3, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(3.9, 0);
                Testy.BINNastav(BINPIN.IN10, true);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(10000);


                double value;
                Testy.CekejNaInterval(test, out value,
                                        pocetMist: 2,
                                        takt_ms: 100,
                                        timeOut_ms: 30000,
                                        jesteMer_ms: 0);
                Testy.frm.Uloz_do_table(test, value.ToString(), precision: 2);
                Testy.frm.Uloz_do_table("BAT_SUP_MAX", value.ToString(), precision: 2);

                OdpojSignal();
            }

            /// <summary>
            /// Takes one immediate reading with MCti after 1000 ms, with no CekejNaInterval
            /// polling, and stores it under both names of the pair. ZNastav is not called, so that
            /// setting is whatever was left before this routine.
            /// </summary>
            static void BAT_U_BAT_MIN()
            {
                string test = "BAT_U_BAT_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(BINPIN.IN10, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(1000);

                double value;
                Testy.MCti(out value);
                Testy.frm.Uloz_do_table(test, value.ToString(), precision: 2);
                Testy.frm.Uloz_do_table("BAT_U_BAT_MAX", value.ToString(), precision: 2);

                OdpojSignal();
            }

            /// <summary>
            /// Takes two readings in one call. The first goes through MUX0.X3 with IN10 and IN8 on;
            /// the second goes through MUX4.X3 with DMUX4 at 7, after only 100 ms. Each reading
            /// fills its own MIN/MAX pair.
            /// </summary>
            static void BAT_U_ZAT_MIN()
            {
                string test = "BAT_U_ZAT_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(BINPIN.IN10, true);
                Testy.BINNastav(BINPIN.IN8, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(1000);

                double value;
                Testy.MCti(out value);
                Testy.frm.Uloz_do_table(test, value.ToString(), precision: 2);
                Testy.frm.Uloz_do_table("BAT_U_ZAT_MAX", value.ToString(), precision: 2);

                // Only MUX and DMUX change here, while IN10 and IN8 stay on from the step above.
                // BAT_Ubat is therefore read under the same BIN state as BAT_U_ZAT.
                test = "BAT_Ubat_MIN";
                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X3, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                Testy.frm.Uloz_do_table(test, value.ToString(), precision: 2);
                Testy.frm.Uloz_do_table("BAT_Ubat_MAX", value.ToString(), precision: 2);

                Testy.BINNastav(BINPIN.IN8, false);

                OdpojSignal();
            }
        }
        #endregion elcor3_d_baterie_modemu_HB_03U
        #region elcor3_d_COM0
        /// <summary>
        /// Routines for the COM0 board on fixture PPZ348. They also use two serial connections,
        /// usbC0 and usbC1, which are opened with Open_Desc using PPZ148C0 and PPZ148C1.
        /// </summary>
        public static class elcor3_d_COM0
        {
            static byte EEPROM_I2C_address = 0xA2;//EEPROM: M24C01-WMN6E 1Kb 128B
            /// <summary>
            /// Both EEPROM routines start at offset 0x00 of the device at 0xA2. The byte count
            /// comes from GetStructSize at run time.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;//10 B

            /// <summary>
            /// Runs the selected COM0 rows in grid order. Before the loop, both serial connections
            /// are opened at 38400 with DTR false. An exception from any routine ends the loop, so
            /// the later rows stay unmeasured. Tester_Close in finally still runs on that path.
            /// </summary>
            public static void Parametry()
            {
                // This cast comes before the try block. If DataSource is not a DataTable, the
                // InvalidCastException leaves the method before the fixture is opened.
                DataTable dataTable = (DataTable)frm.grid.DataSource;

                try
                {
                    // When the TESTUJ column is visible, the filter is "TESTUJ = 1". Otherwise it
                    // is empty, and DataTable.Select with an empty filter returns every row.
                    DataRow[] rows = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Select returns an empty array when nothing matches. In that case the method
                    // returns before Tester_Open and opens no connections.
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ348", 10);    //Zavolá Vector a nahraje definice MUX, DMUX, BIN a procedury pro obsluhu přípravku
                    // These connections stay at 38400 until JBZ_RS232_9600Bd reopens them at 9600
                    // and then 115200. After that routine they remain at 115200 for any later
                    // rows.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    usbC0.SetDtr(false);
                    usbC1.SetDtr(false);
                    foreach (DataRow row in rows)
                    {
                        string test = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;  //pokud test nemá název nebo test již jednou proběhl končí


                        frm.Blikej_gridem(test);
                        // Several names lead to one routine, and that routine stores results under
                        // every name of its group. For example, if the I_JBZ_MAX row comes first,
                        // it still runs I_JBZ_MIN, which fills both I_JBZ_MIN and I_JBZ_MAX.
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "EEPROM_COM0_RD":
                                EEPROM_COM0_RD();
                                break;
                            case "EEPROM_COM0_WR":
                                EEPROM_COM0_WR();
                                break;
                            case "I_JBZ_MIN":
                            case "I_JBZ_MAX":
                                I_JBZ_MIN();
                                break;
                            case "JBZ_RS232_9600Bd":
                            case "JBZ_RS232_115200Bd":
                            case "RS232_JBZ_9600Bd":
                            case "RS232_JBZ_115200Bd":
                                JBZ_RS232_9600Bd();
                                break;
                            case "KALIBZ1P_3V6":
                            case "I_NJZ_3V6_MIN":
                            case "I_NJZ_3V6_MAX":
                            case "U_TP2_ZAT_3V6_MIN":
                            case "U_TP2_ZAT_3V6_MAX":
                            case "U_TP1_ZAT_3V6_MIN":
                            case "U_TP1_ZAT_3V6_MAX":
                                KALIBZ1P_3V6();
                                break;
                            case "KALIBZ1P_15V":
                            case "I_NJZ_15V_MIN":
                            case "I_NJZ_15V_MAX":
                            case "U_TP2_ZAT_15V_MIN":
                            case "U_TP2_ZAT_15V_MAX":
                            case "U_TP1_ZAT_15V_MIN":
                            case "U_TP1_ZAT_15V_MAX":
                            case "U_TP5_MIN":
                            case "U_TP5_MAX":
                            case "U_TP7_OFF_MIN":
                            case "U_TP7_OFF_MAX":
                            case "U_Z10_Z11_MIN":
                            case "U_Z10_Z11_MAX":
                                KALIBZ1P_15V();
                                break;
                            // Names not listed here are skipped silently, and their rows stay
                            // without a value.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();    //Uzavře komunikaci s Vectorem.
                }

            }

            /// <summary>
            /// Puts the fixture back to an idle setting. It passes 0x0000 to BINNastav in one call,
            /// sets every MUX to X7 and every DMUX channel to 0, sets MNastav to MERVST.DC_V with
            /// 0, and calls ZNastav(0, 0). Routines call it last, so leftover routing from one test
            /// does not carry into the next.
            /// </summary>
            static void OdpojSignal()
            {
                Testy.BINNastav(0x0000);
                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.ZNastav(0, 0);
            }

            /// <summary>
            /// Checks the module-info block. It builds the expected struct from the serial number
            /// in txtVyrC and from HeliosVER_DPS(). It then reads GetStructSize bytes from offset
            /// 0x00 of the EEPROM at 0xA2 with krok: 4 and deserializes them into a second struct.
            /// The row gets OK only when IsEqual holds, so it passes only if the EEPROM already
            /// holds the same values, such as from an earlier EEPROM_COM0_WR row.
            /// </summary>
            static void EEPROM_COM0_RD()
            {
                string test = "EEPROM_COM0_RD";
                EEPROM.WRITE_M24C01 writeModuleInfo = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO._18);
                EEPROM.WRITE_M24C01 readModuleInfo = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO._18);
                byte[] data = new byte[readModuleInfo.moduleInfo.GetStructSize()];

                // These routing, ZNastav, BIN5 and wait settings are the same as in
                // EEPROM_COM0_WR, so read and write reach the EEPROM under the same conditions.
                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X6, MUX3.X6, MUX4.X7, MUX5.X7, MUX6.X6, MUX7.X7);
                Testy.DMUXNastav(6, 0, 6, 4, 0, 0, 6, 0);
                Testy.ZNastav(3.3, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.wait.ms(1000);

                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException above 4294967295. Either exception ends Parametry's loop
                // before any I2C access.
                writeModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();

                // data is passed by ref so that CteniI2C can hand the read bytes back through it;
                // the length argument equals the array's size.
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, readModuleInfo.moduleInfo.GetStructSize(), krok: 4);
                readModuleInfo.moduleInfo.Deserialize(data);

                frm.Uloz_do_table(test, (writeModuleInfo.IsEqual(readModuleInfo)) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Serializes the module info, with the serial number from txtVyrC and the PCB version
            /// from HeliosVER_DPS, and writes it to offset 0x00 of the EEPROM at 0xA2. The row gets
            /// OK whenever ZapisI2C returns without throwing. Only EEPROM_COM0_RD compares the
            /// contents.
            /// </summary>
            static void EEPROM_COM0_WR()
            {
                string test = "EEPROM_COM0_WR";
                EEPROM.WRITE_M24C01 writeModuleInfo = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO._18);
                byte[] data = new byte[writeModuleInfo.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X6, MUX3.X6, MUX4.X7, MUX5.X7, MUX6.X6, MUX7.X7);
                Testy.DMUXNastav(6, 0, 6, 4, 0, 0, 6, 0);
                Testy.ZNastav(3.3, 0);
                Testy.BINNastav(BINPIN.BIN5, true);
                Testy.wait.ms(1000);

                writeModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                data = writeModuleInfo.moduleInfo.Serialize();

                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, krok: 4);

                frm.Uloz_do_table(test, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Reads in DC_mA mode through MUX0.X0 with DMUX0 at 6, ZNastav(3.3, 0) and BIN5 on.
            /// After the 2000 ms wait, CekejNaInterval runs with takt_ms 100, timeOut_ms 3000 and
            /// jesteMer_ms 500. The value fills both I_JBZ_MIN and I_JBZ_MAX at precision 1.
            /// </summary>
            static void I_JBZ_MIN()
            {
                string test = "I_JBZ_MIN";

                Testy.MUXNastav(MUX0.X0, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_mA, 0);
                Testy.ZNastav(3.3, 0);
                Testy.BINNastav(BINPIN.BIN5, true);

                Testy.wait.ms(2000);    //pokud chceme přemostit kondenzátory ve VP, pak stačí 1s. Pokud nikoli, pak troufnu si tvrdit, že je nutná doba nápětí cca 20s.

                double value;
                Testy.CekejNaInterval(test, out value,
                                        pocetMist: 1,
                                        takt_ms: 100,
                                        timeOut_ms: 3000,
                                        jesteMer_ms: 500);
                frm.Uloz_do_table(test, value.ToString(), precision: 1);
                frm.Uloz_do_table("I_JBZ_MAX", value.ToString(), precision: 1);


                OdpojSignal();
            }

            /// <summary>
            /// Runs four link checks with TestKomunikace, taking 50 as its third argument, at 9600
            /// and 115200 in both directions. Before each speed both connections are reopened with
            /// Open_Desc and DTR is set false again. The first two checks pass (usbC0, usbC1); the
            /// last two pass (usbC1, usbC0) after the routing change, which reverses the two roles.
            /// Each check records OK or ERR.
            /// </summary>
            static void JBZ_RS232_9600Bd()
            {
                string test = "JBZ_RS232_9600Bd";

                Testy.MUXNastav(MUX0.X6, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X6, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 2, 0, 0);
                Testy.ZNastav(3.3, 5);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.BINNastav(BINPIN.BIN5, true);

                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);

                Testy.wait.ms(1000);

                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                test = "JBZ_RS232_115200Bd";
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                Testy.wait.ms(1000);

                frm.Uloz_do_table(test, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                test = "RS232_JBZ_9600Bd";
                // IN4 and BIN5 stay on from above; only MUX and DMUX change for the reverse
                // direction, with MUX1 and MUX4 at X6 and DMUX at 6, 6, 0, 0, 1, 5.
                Testy.MUXNastav(MUX0.X7, MUX1.X6, MUX2.X7, MUX3.X7, MUX4.X6, MUX5.X7, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(6, 6, 0, 0, 1, 5, 0, 0);
                Testy.wait.ms(1000);
                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                Testy.wait.ms(1000);

                frm.Uloz_do_table(test, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
                test = "RS232_JBZ_115200Bd";
                Testy.wait.ms(1000);
                usbC0.Open_Desc("PPZ148C0", 115200);
                usbC1.Open_Desc("PPZ148C1", 115200);
                usbC0.SetDtr(false);
                usbC1.SetDtr(false);
                Testy.wait.ms(1000);

                frm.Uloz_do_table(test, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                OdpojSignal();

            }

            /// <summary>
            /// Calls KalibZ1q(4, 0.2) and records its return value under KALIBZ1P_3V6. Then, in
            /// order, it reads I_NJZ_3V6 in DC_uA mode and U_TP2_ZAT_3V6 and U_TP1_ZAT_3V6 in DC_V
            /// mode, each filling a MIN/MAX pair. The order matters because each step keeps the BIN
            /// state of the one before: IN4 stays on throughout, and IN0, set for U_TP2, is still
            /// on for U_TP1.
            /// </summary>
            static void KALIBZ1P_3V6()
            {
                string test = "KALIBZ1P_3V6";
                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(0, 4);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(1000);

                double value = Testy.KalibZ1q(4, 0.2);
                // Applies ZNastav(0, 4) again after KalibZ1q, so the measurements below run with
                // the same setting as before calibration, whatever KalibZ1q left set.
                Testy.ZNastav(0, 4);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);


                test = "I_NJZ_3V6_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                // Compared with the calibration setup, only DMUX0 (7 to 0) and MNastav (to DC_uA)
                // change.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_uA, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(test, out value,
                                        pocetMist: 0,
                                        takt_ms: 100,
                                        timeOut_ms: 3000,
                                        jesteMer_ms: 500);
                frm.Uloz_do_table(test, value.ToString(), precision: 0);
                frm.Uloz_do_table("I_NJZ_3V6_MAX", value.ToString(), precision: 0);



                test = "U_TP2_ZAT_3V6_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X3, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                // IN0 is switched on here and stays on until OdpojSignal. U_TP1_ZAT_3V6 below is
                // therefore also read with it on.
                Testy.BINNastav(BINPIN.IN0, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP2_ZAT_3V6_MAX", value.ToString(), precision: 2);


                test = "U_TP1_ZAT_3V6_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP1_ZAT_3V6_MAX", value.ToString(), precision: 2);

                OdpojSignal();
            }

            /// <summary>
            /// Follows the same steps as KALIBZ1P_3V6, using KalibZ1q(15, 0.2) and ZNastav(0, 15),
            /// and then adds U_TP5, U_TP7_OFF and U_Z10_Z11 readings. This one call fills all
            /// thirteen names that Parametry routes to it.
            /// </summary>
            static void KALIBZ1P_15V()
            {
                string test = "KALIBZ1P_15V";
                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(0, 15);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(1000);

                double value = Testy.KalibZ1q(15, 0.2);
                Testy.ZNastav(0, 15);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);



                test = "I_NJZ_15V_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_uA, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(test, out value,
                                        pocetMist: 1,
                                        takt_ms: 100,
                                        timeOut_ms: 3000,
                                        jesteMer_ms: 500);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("I_NJZ_15V_MAX", value.ToString(), precision: 2);



                test = "U_TP2_ZAT_15V_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X3, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 2, 0, 0, 0);
                Testy.BINNastav(BINPIN.IN0, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP2_ZAT_15V_MAX", value.ToString(), precision: 2);



                test = "U_TP1_ZAT_15V_MIN";

                Testy.MUXNastav(MUX0.X3, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP1_ZAT_15V_MAX", value.ToString(), precision: 2);
                // Unlike KALIBZ1P_3V6, this routine clears IN0 here. U_TP5 and U_TP7_OFF are then
                // read with IN0 off and IN4 still on.
                Testy.BINNastav(BINPIN.IN0, false);

                test = "U_TP5_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X3, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP5_MAX", value.ToString(), precision: 2);



                test = "U_TP7_OFF_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X3, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_TP7_OFF_MAX", value.ToString(), precision: 2);
                // This mid-method OdpojSignal resets everything, including IN4 and ZNastav(0, 15).
                // U_Z10_Z11 therefore starts from the idle setting and applies its own ZNastav(10,
                // 0) and IN10.
                OdpojSignal();



                test = "U_Z10_Z11_MIN";

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X3, MUX5.X7, MUX6.X2, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 1, 0, 0, 0);
                Testy.ZNastav(10, 0);
                Testy.BINNastav(BINPIN.IN10, true);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), precision: 2);
                frm.Uloz_do_table("U_Z10_Z11_MAX", value.ToString(), precision: 2);

                OdpojSignal();

            }
        }
        #endregion elcor3_d_COM0

        #region elcor3_d_EDT
        public static partial class elcor3_d_EDT
        {
            /// <summary>
            /// Compile-time constants; EEPROM_EDT_WR passes the same values, 0xA8 and 0x00, as
            /// literals.
            /// </summary>
            const byte EEPROM_I2C_address = 0xA8;//EEPROM: M24C02-WMN6E 2Kb 256B
            const byte EEPROM_ADDR_T_MODULE_INFO = 0x00;//10 B

            const int AdrModul = 245;
            const int AdrBroadcast = 0;

            /// <summary>
            /// Uses the same row selection, skip check and finally logic as the COM0 Parametry. It
            /// opens fixture PPZ371 and does not open usbC0 or usbC1 itself. Groups of names again
            /// lead to one routine each; for example, all nineteen names from KALIBZ0P_3V6 to
            /// U_TP7_R1_MAX call KALIBZ0P_3V6.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataTable = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ371", 10);    //Zavolá Vector a nahraje definice MUX, DMUX, BIN a procedury pro obsluhu přípravku
                    foreach (DataRow row in rows)
                    {
                        string test = row["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(test) || !string.IsNullOrEmpty(Namereno(test))) continue;  //pokud test nemá název nebo test již jednou proběhl končí


                        frm.Blikej_gridem(test);
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                I_KLID_MIN();
                                break;//I_KLID
                            case "EEPROM_EDT_WR":
                                EEPROM_EDT_WR();
                                break;

                            case "KALIBZ0P_3V6":
                            case "U_TP4_OFF_MIN":
                            case "U_TP4_OFF_MAX":
                            case "U_TP4_ON_MIN":
                            case "U_TP4_ON_MAX":
                            case "U_TP4_R2_MIN":
                            case "U_TP4_R2_MAX":
                            case "U_TP5_OFF_MIN":
                            case "U_TP5_OFF_MAX":
                            case "U_TP5_ON_MIN":
                            case "U_TP5_ON_MAX":
                            case "U_TP5_R13_MIN":
                            case "U_TP5_R13_MAX":
                            case "U_TP7_OFF_MIN":
                            case "U_TP7_OFF_MAX":
                            case "U_TP7_ON_MIN":
                            case "U_TP7_ON_MAX":
                            case "U_TP7_R1_MIN":
                            case "U_TP7_R1_MAX":
                                KALIBZ0P_3V6();
                                break;//KALIBZ0P_3V6

                            case "TIME_TP9_MIN":
                            case "TIME_TP9_MAX":
                                TIME_TP9_MIN();
                                break;//TIME_TP9_MIN

                            // The switch lists EEPROM_EDT_RD after EEPROM_EDT_WR, but which runs
                            // first depends only on the order of the rows in the grid.
                            case "EEPROM_EDT_RD":
                                EEPROM_EDT_RD();
                                break;

                            case "KOM_EDT_CPU_9600":
                            case "KOM_EDT_CPU_115200":
                            case "KOM_CPU_EDT_9600":
                            case "KOM_CPU_EDT_115200":
                                KOM_EDT_CPU_9600();
                                break;//KOM_EDT_CPU_9600



                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    Tester_Close();    //Uzavře komunikaci s Vectorem.
                }
            }

            /// <summary>
            /// Applies the same idle setting as the COM0 OdpojSignal. The two are separate private
            /// methods, so changing one does not change the other.
            /// </summary>
            static void OdpojSignal()
            {
                Testy.BINNastav(0x0000);
                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X7, MUX5.X7, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.DC_V, 0);
                Testy.ZNastav(0, 0);
            }

            /// <summary>
            /// Reads in DC_mA mode through MUX4.X0 with DMUX4 at 6, ZNastav(3.6, 3.6) and IN4 on.
            /// After a 1000 ms wait, CekejNaInterval runs with timeOut_ms 5000 and jesteMer_ms
            /// 1000, longer than the 3000 and 500 in I_JBZ_MIN. The value fills I_KLID_MIN and
            /// I_KLID_MAX at precision 1.
            /// </summary>
            static void I_KLID_MIN()
            {
                string test = "I_KLID_MIN";


                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X7, MUX3.X7, MUX4.X0, MUX5.X7, MUX6.X7, MUX7.X7);
                Testy.DMUXNastav(0, 0, 0, 0, 6, 0, 0, 0);
                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.MNastav(MERVST.DC_mA, 0);
                Testy.wait.ms(1000);

                double value;
                Testy.CekejNaInterval(test, out value,
                                        pocetMist: 1,
                                        takt_ms: 100,
                                        timeOut_ms: 5000,
                                        jesteMer_ms: 1000);
                frm.Uloz_do_table(test, value.ToString(), precision: 1);
                frm.Uloz_do_table("I_KLID_MAX", value.ToString(), precision: 1);
                OdpojSignal();
            }

            /// <summary>
            /// Works like EEPROM_COM0_WR but uses TYP_MODULE_INFO._5, sets DMUX0 to 0 instead of 6,
            /// calls ZNastav(3.0, 3.0), turns on IN4 instead of BIN5, and waits only 100 ms before
            /// the write.
            /// </summary>
            static void EEPROM_EDT_WR()
            {
                string test = "EEPROM_EDT_WR";
                EEPROM.WRITE_M24C01 writeModuleInfo = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO._5);
                byte[] data = new byte[writeModuleInfo.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.X7, MUX1.X7, MUX2.X6, MUX3.X6, MUX4.X7, MUX5.X7, MUX6.X6, MUX7.X7);
                Testy.DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                Testy.ZNastav(3.0, 3.0);
                Testy.BINNastav(BINPIN.IN4, true);
                Testy.wait.ms(100);

                // Non-numeric text in txtVyrC throws here, before any I2C write, so the EEPROM is
                // not written.
                writeModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                data = writeModuleInfo.moduleInfo.Serialize();

                Testy.ZapisI2C(0xA8, 0x00, data, 4);        //0xA8 - EDT

                frm.Uloz_do_table(test, "OK");

                OdpojSignal();
            }
        }
        #endregion elcor3_d_EDT
    }
}
