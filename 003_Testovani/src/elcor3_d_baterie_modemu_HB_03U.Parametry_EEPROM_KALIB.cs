/*
 * Runs a sequence of hardware measurements and EEPROM checks on a board under test, driven by the
 * rows of the form's grid table. Parametry opens the tester and two USB devices, walks the
 * selected rows and sends each parameter name to a routine. Each routine sets up the connections
 * and Z levels with MUXNastav, DMUXNastav, ZNastav and BINNastav, then reads with MNastav and
 * MCti, CekejNaInterval or the I2C calls. It stores results through frm.Uloz_do_table and ends
 * with OdpojSignal, so the next routine starts from a reset state. The serial number used in the
 * EEPROM routines comes from frm.txtVyrC, and the tester is always closed in the finally block.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using FTD2XX_NET;
using EEPROM;
using Ciselniky;
using Tester;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_d_baterie_modemu_HB_03U
        {
            /// <summary>
            /// Dispatch loop. Several parameter names map to one routine, and that routine stores
            /// values for every name in its group, not just the one that triggered it. Any
            /// exception thrown by a routine, such as a bad serial number, ends the whole run, and
            /// the finally block then closes the tester.
            /// </summary>
            public static void Parametry()
            {
                DataTable dataTable = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is hidden, the filter is an empty string, and
                    // DataTable.Select then returns every row. When the column is shown, only rows
                    // flagged 1 are tested.
                    DataRow[] rows = dataTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return is inside the try block, so the finally block still runs
                    // Tester_Close even though nothing has been opened yet.
                    if (rows == null || rows.Length.Equals(0))
                        return;	
                    // The tester and both USB devices must be open before any routine runs,
                    // because every routine drives them through the shared helpers.
                    Tester_Open("PPZ377", 10); // otevřeme komunikaci s testerem
                    usbC0.Open_Desc("PPZ148C0", 9600); 
				    usbC1.Open_Desc("PPZ148C1", 9600); 
                    foreach (DataRow row in rows)
                    {
                        string PARAMETR = row["PARAMETR"].ToString();
                        // A row is skipped when it has no name or when Namereno already reports a
                        // value for it. A group routine that has already filled this name
                        // therefore is not run a second time.
                        if (string.IsNullOrEmpty(PARAMETR) || !string.IsNullOrEmpty(Testy.Namereno(PARAMETR)))
                        {
                            continue;
                        }
                        // Blikej_gridem is called before the measurement starts, so it applies to
                        // the row that is about to be measured.
                        frm.Blikej_gridem(PARAMETR);
                        switch (PARAMETR)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "D1_MIN":
                            case "D1_MAX":
                            case "U_R15_R18_MIN":
                            case "U_R15_R18_MAX":
                                D1_MIN();
                                break;
                            case "D2_MIN":
                            case "D2_MAX":
                                D2_MIN();
                                break;
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;
                            case "EEPROM_HB_03U_3_6Ah_RD":
                            case "EEPROM_HB_03U_7_2Ah_RD":
                            case "EEPROM_HB_03U_17Ah_RD":
                                // The parameter name is passed through because EEPROM_RD picks the
                                // capacity variant from it and stores the result under that exact
                                // name.
                                EEPROM_RD(PARAMETR);
                                break;
                            case "EEPROM_HB_03U_3_6Ah_WR":
                            case "EEPROM_HB_03U_7_2Ah_WR":
                            case "EEPROM_HB_03U_17Ah_WR":
                                EEPROM_WR(PARAMETR);
                                break;
                            case "I_VYST_330_MIN":
                            case "I_VYST_330_MAX":
                            case "R3_MIN":
                            case "R3_MAX":
                            case "F1_MIN":
                            case "F1_MAX":
                            case "Q1_MIN":
                            case "Q1_MAX":
                            case "Q3_MIN":
                            case "Q3_MAX":
                            case "I_MAX_MIN":
                            case "I_MAX_MAX":
                            case "U_I_MAX_MIN":
                            case "U_I_MAX_MAX":
                            case "Ubat_MIN":
                            case "Ubat_MAX":
                                I_VYST_330_MIN();
                                break;
                            case "Iklid_3V_MIN":
                            case "Iklid_3V_MAX":
                                Iklid_3V_MIN();
                                break;
                            case "KALIBZ0P_3V6":
                            case "VBAT_3V6_MIN":
                            case "VBAT_3V6_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX":
                            case "I_ZKRAT_3V7_MIN":
                            case "I_ZKRAT_3V7_MAX":
                                KALIBZ0P_3V6();
                                break;
                            case "U_COMP_OFF_MIN":
                            case "U_COMP_OFF_MAX":
                            case "U_TP3_COMP_OFF_MIN":
                            case "U_TP3_COMP_OFF_MAX":
                            case "U_COMP_ON_MIN":
                            case "U_COMP_ON_MAX":
                            case "U_TP3_COMP_ON_MIN":
                            case "U_TP3_COMP_ON_MAX":
                            case "U_COMP_OFF2_MIN":
                            case "U_COMP_OFF2_MAX":
                            case "U_TP3_COMP_OFF2_MIN":
                            case "U_TP3_COMP_OFF2_MAX":
                                U_COMP_OFF_MIN();
                                break;
                            case "BAT_KONTROLA_MIN":
                            case "BAT_KONTROLA_MAX":
                            case "BAT_I_MIN":
                            case "BAT_I_MAX":
                                BAT_KONTROLA_MIN();
                                break;
                            case "BAT_SUP_MIN":
                            case "BAT_SUP_MAX":
                                BAT_SUP_MIN();
                                break;
                            case "BAT_U_BAT_MIN":
                            case "BAT_U_BAT_MAX":
                                BAT_U_BAT_MIN();
                                break;
                            case "BAT_U_ZAT_MIN":
                            case "BAT_U_ZAT_MAX":
                            case "BAT_Ubat_MIN":
                            case "BAT_Ubat_MAX":
                                BAT_U_ZAT_MIN();
                                break;
                            // Names with no matching case are skipped without touching the
                            // hardware or the table.
                            default:
                                continue;
                        }
                    }
                }
                finally 
                {
                    Tester_Close(); // uzavřeme komunikaci s TS
                }
            }

            /// <summary>
            /// Returns the station to a neutral state: BIN cleared, both Z levels at 0, every MUX
            /// at NIC except MUX6 on GND, and all DMUX channels at 0. The 200 ms wait lets the
            /// outputs settle before the next routine applies its own settings. Every routine calls
            /// this as its last step. A routine that throws before that point leaves its own
            /// settings in place.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Measures two voltages and stores each under both its MIN and MAX name, so the table
            /// compares a single reading against both limits.
            /// </summary>
            private static void D1_MIN()
            {
                string parametr = "D1_MIN";
                MUXNastav(MUX0.R7, MUX1.NIC, MUX2.NIC, MUX3.R15, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0.0);
                // MRESET and OPERACE_TEST_PRISTROJE are set, then after a 500 ms pause
                // OPERACE_SW_RESET is added. The measurement that follows is taken with all three
                // active.
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.OPERACE_TEST_PRISTROJE, true);
                wait.ms(500);
                BINNastav(BINPIN.OPERACE_SW_RESET, true);

                double odpor;
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                // The one-second wait after choosing the measurement mode comes before the first
                // reading. The second reading below gets only 100 ms, because the Z levels and BIN
                // pins stay unchanged.
                wait.ms(1000);
                MCti(out odpor);
                frm.Uloz_do_table(parametr, odpor.ToString(), 2);
                frm.Uloz_do_table("D1_MAX", odpor.ToString(), 2);

                // The variable named odpor is reused here for a UDC2P reading between the R15 and
                // R18 connections. Only MUX and DMUX change for this step.
                parametr = "U_R15_R18_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.R15, MUX3.R18, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(100);
                MCti(out odpor);
                frm.Uloz_do_table(parametr, odpor.ToString(), 2);
                frm.Uloz_do_table("U_R15_R18_MAX", odpor.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Same structure as D1_MIN, but with DMUX channel 0 at 5 and MIN333 in place of
            /// OPERACE_TEST_PRISTROJE. It stores one reading under D2_MIN and D2_MAX.
            /// </summary>
            private static void D2_MIN()
            {
                string parametr = "D2_MIN";
                MUXNastav(MUX0.R7, MUX1.NIC, MUX2.NIC, MUX3.R15, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0.0);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.MIN333, true);
                wait.ms(500);

                BINNastav(BINPIN.OPERACE_SW_RESET, true);

                double odpor;
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                MCti(out odpor);
                frm.Uloz_do_table(parametr, odpor.ToString(), 2);
                frm.Uloz_do_table("D2_MAX", odpor.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info block back from the EEPROM and checks that its serialNo
            /// matches the number typed in frm.txtVyrC. The 3_6Ah layout is used only to size and
            /// decode the block, whatever capacity is fitted.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string parametr = "KONT_VYR_CISLA";

                WRITE_M24C01 memWrite = new WRITE_M24C01(TYP_MODULE_INFO.elcor3_d_baterie_modemu_HB_03U_3_6Ah);
                // The buffer holds exactly one module-info structure, which is the size requested
                // from CteniI2C below.
                byte[] data = new byte[memWrite.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.GND, MUX3.GND, MUX4.NIC, MUX5.NIC, MUX6.GND2, MUX7.NIC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
	            ZNastav(3.6, 3.6);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                wait.ms(1000);

                // The last argument, 4, is the same value used by every I2C read and write in this
                // class.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, memWrite.moduleInfo.GetStructSize(), 4);
                memWrite.moduleInfo.Deserialize(data);

                // Convert.ToUInt32 throws on text that is empty, non-numeric, negative or above
                // 4294967295. For example, a stored serialNo of 12345 and the text "12345" store
                // "OK", while "12346" stores "ERR".
                frm.Uloz_do_table(parametr, memWrite.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // Unlike the other routines, this one halts the whole run by throwing when Stav
                // reports the stored result as failed. In that case OdpojSignal below is not
                // reached.
                if (!Stav(parametr))
                    throw new Exception("Špatně zapsané výrobní číslo");
                    
                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected EEPROM image for the capacity named in parametr and reads the
            /// actual image into a second object of the same type. It then stores "OK" or "ERR"
            /// depending on WRITE_M24C01.IsEqual. Only serialNo and PCBver are set on the expected
            /// side. The battery, duration and constant blocks keep whatever the WRITE_M24C01
            /// constructor gives for that capacity.
            /// </summary>
            private static void EEPROM_RD(string parametr)
            {
                WRITE_M24C01 memWrite, memRead;
                switch (parametr)
                {
                    case "EEPROM_HB_03U_3_6Ah_RD":
                        // Enum.Parse with a literal member name gives the same value as naming the
                        // TYP_MODULE_INFO member directly. Both objects must use the same type so
                        // their layouts and defaults match.
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_3_6Ah"));
                        memRead = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_3_6Ah"));
                        break;
                    case "EEPROM_HB_03U_17Ah_RD":
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_17Ah"));
                        memRead = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_17Ah"));
                        break;
                    case "EEPROM_HB_03U_7_2Ah_RD":
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_7_2Ah"));
                        memRead = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_7_2Ah"));
                        break;
                    default:
                        memWrite = null;
                        memRead = null;
                        break;
                }

                // One buffer is passed by ref to every read, so CteniI2C may hand back a different
                // array. Each read asks for the size of its own block.
                byte[] data = new byte[memRead.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.GND, MUX3.GND, MUX4.NIC, MUX5.NIC, MUX6.GND2, MUX7.NIC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                wait.ms(1000);

                // The expected serial and PCB version are built the same way as in EEPROM_WR. A
                // write followed by a read of the same capacity therefore compares against
                // identical expected content, as long as the text box and HeliosVER_DPS return the
                // same values.
                memWrite.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                memWrite.moduleInfo.PCBver = HeliosVER_DPS();

                // The four blocks are read in the same order and from the same addresses that
                // EEPROM_WR writes them to. Each block is deserialized into its own field before
                // the buffer is reused.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, memRead.moduleInfo.GetStructSize(), 4);
                memRead.moduleInfo.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref data, memRead.battery.GetStructSize(), 4);
                memRead.battery.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref data, memRead.batteryDuration.GetStructSize(), 4);
                memRead.batteryDuration.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref data, memRead.batteryConst.GetStructSize(), 4);
                memRead.batteryConst.Deserialize(data);

                if (memWrite.IsEqual(memRead))
                    frm.Uloz_do_table(parametr, "OK");
                else
                    frm.Uloz_do_table(parametr, "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Writes the four EEPROM blocks for the capacity named in parametr, with the serial
            /// number from frm.txtVyrC and the PCB version from HeliosVER_DPS. Nothing is read back
            /// here. Checking the contents is left to the matching _RD parameter.
            /// </summary>
            private static void EEPROM_WR(string parametr)
            {
                WRITE_M24C01 memWrite;
                switch (parametr)
                {
                    case "EEPROM_HB_03U_3_6Ah_WR":
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_3_6Ah"));
                        break;
                    case "EEPROM_HB_03U_17Ah_WR":
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_17Ah"));
                        break;
                    case "EEPROM_HB_03U_7_2Ah_WR":
                        memWrite = new WRITE_M24C01((TYP_MODULE_INFO)Enum.Parse(typeof(TYP_MODULE_INFO), "elcor3_d_baterie_modemu_HB_03U_7_2Ah"));
                        break;
                    default:
                        memWrite = null;
                        break;
                }

                // This allocation is replaced by the result of each Serialize call below. Each
                // write sends exactly the bytes its block serializes to.
                byte[] data = new byte[memWrite.moduleInfo.GetStructSize()];


                // The connection setup is identical to KONT_VYR_CISLA and EEPROM_RD, so all EEPROM
                // access happens under the same MUX, DMUX, Z and BIN state.
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.GND, MUX3.GND, MUX4.NIC, MUX5.NIC, MUX6.GND2, MUX7.NIC);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                wait.ms(1000);

                memWrite.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                memWrite.moduleInfo.PCBver = HeliosVER_DPS();

                data = memWrite.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);
                data = memWrite.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, data, 4);
                data = memWrite.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, data, 4);
                data = memWrite.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, data, 4);

                // "OK" is stored only when all four ZapisI2C calls return without throwing. An
                // exception skips both this line and OdpojSignal.
                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Runs one chain of measurements that fills sixteen table entries. The first current
            /// reading becomes proud_ref, and the R3 and F1 readings are divided by it. The order
            /// matters: UVOD is on for the first four steps, then it is turned off, the Z level
            /// drops from 3.9 to 3.6 and LINKWATCH2 is switched on for the last three.
            /// </summary>
            private static void I_VYST_330_MIN()
            {
                string parametr = "I_VYST_330_MIN";
                ZNastav(3.9, 0.0);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);

                //I výstup 3.3V
                MNastav(MERVST.I_DC, 0);
                wait.ms(1000);

                BINNastav(BINPIN.UVOD, true);

                double proud;
                // CekejNaInterval fills proud through the out parameter. The value is kept as
                // proud_ref for the two ratios below.
                CekejNaInterval(parametr, out proud, 1, 100, 5000, 200);
                double proud_ref = proud;
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("I_VYST_330_MAX", proud.ToString(), 2);

                //R3
                parametr = "R3_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.R3, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.MODBUS_332_335);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 3);
                MNastav(MERVST.RDC2P_BAT, 0);
                wait.ms(100);
                MCti(out proud);
                // This is floating-point division, so a zero proud_ref gives Infinity or NaN
                // rather than an exception. For example, a reading of 0.66 with proud_ref 0.02
                // stores 33.
                proud /= proud_ref;
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("R3_MAX", proud.ToString(), 2);

                //F1
                parametr = "F1_MIN";
                MUXNastav(MUX0.NIC, MUX1.R10, MUX2.R11, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 6, 1, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0);
                wait.ms(100);
                MCti(out proud);
                proud /= proud_ref;
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("F1_MAX", proud.ToString(), 2);

                //Q1
                parametr = "Q1_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.R12, MUX3.R15, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                MNastav(MERVST.RDC2P_BAT, 0);
                wait.ms(100);
                // The Q1 and Q3 readings are stored as read, without dividing by proud_ref.
                MCti(out proud);
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("Q1_MAX", proud.ToString(), 2);

                //Q3
                parametr = "Q3_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.R15, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.MODBUS_TX);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 3);
                MNastav(MERVST.RDC2P_BAT, 0);
                wait.ms(100);
                MCti(out proud);
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("Q3_MAX", proud.ToString(), 2);

                // UVOD is switched off before the Z level changes, so I_MAX and the readings after
                // it are taken without it.
                BINNastav(BINPIN.UVOD, false);

                //I_MAX
                parametr = "I_MAX_MIN";
                ZNastav(3.6, 0.0);
                wait.ms(500);
                // LINKWATCH2 stays on through I_MAX, U_I_MAX and Ubat, and is turned off only
                // after the Ubat reading.
                BINNastav(BINPIN.LINKWATCH2, true);
                MNastav(MERVST.I_DC, 0);
                wait.ms(100);
                MCti(out proud);
                // The current is stored with the third argument 1, while the voltages around it
                // use 2.
                frm.Uloz_do_table(parametr, proud.ToString(), 1);
                frm.Uloz_do_table("I_MAX_MAX", proud.ToString(), 1);

                //U_I_MAX
                parametr = "U_I_MAX_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0);
                wait.ms(100);
                MCti(out proud);
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("U_I_MAX_MAX", proud.ToString(), 2);

                //Ubat
                parametr = "Ubat_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.VBAT, MUX4.R17, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 6, 7, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0);
                wait.ms(100);
                MCti(out proud);
                // This extra 100 ms wait comes after the reading and does not affect the stored
                // value.
                wait.ms(100);
                frm.Uloz_do_table(parametr, proud.ToString(), 2);
                frm.Uloz_do_table("Ubat_MAX", proud.ToString(), 2);

                BINNastav(BINPIN.LINKWATCH2, false);

                OdpojSignal();
            }


            /// <summary>
            /// Takes one current reading with every MUX at NIC, every DMUX channel at 0 and both Z
            /// levels at 3.6. CekejNaInterval supplies the value, which is stored under both Iklid
            /// names.
            /// </summary>
            private static void Iklid_3V_MIN()
            {
                string parametr = "Iklid_3V_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                MNastav(MERVST.I_DC, 0);
                wait.ms(500);

                double proud;
                CekejNaInterval(parametr, out proud, 1, 100, 5000, 1000);
                frm.Uloz_do_table(parametr, proud.ToString(), 1);
                frm.Uloz_do_table("Iklid_3V_MAX", proud.ToString(), 1);

                OdpojSignal();
           }

            /// <summary>
            /// Runs KalibZ0q first and stores its result. It then takes two voltage readings at 3.6
            /// V on Z0 and finally a current reading with Z0 raised to 3.8 V and OPERACE_EDT_INIC
            /// set. All seven table names of this group are filled here.
            /// </summary>
            private static void KALIBZ0P_3V6() 
            {
                string parametr = "KALIBZ0P_3V6";
                // kalibrace 3,6V nuly
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.R11, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                ZNastav(3.6, 0.0);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
	            wait.ms(1000);

                // KalibZ0q receives 3.6 and 0.2, and its return value is stored as the
                // KALIBZ0P_3V6 result.
                double napeti = KalibZ0q(3.6, 0.2);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);

                // test baterie bez zatížení
                ZNastav(3.6, 0.0);			// nastav na Z0 3,6V a Z1 0V
                parametr = "VBAT_3V6_MIN";
                MUXNastav(MUX0.R7, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                // This reading, and the EEPROM_U one below, are taken right after MNastav with no
                // wait in between, unlike most other steps in this class.
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V6_MAX", napeti.ToString(), 2);

                parametr = "EEPROM_U_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.R18, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", napeti.ToString(), 2);

                // test baterie se zatížením
                parametr = "I_ZKRAT_3V7_MIN";
                ZNastav(3.8, 0.0);
                BINNastav(BINPIN.OPERACE_EDT_INIC, true);
                MNastav(MERVST.I_DC, 0);
                wait.ms(100);
                double proud;
                // The current is stored with the third argument 3, which differs from the voltage
                // entries.
                CekejNaInterval(parametr, out proud, 1, 100, 5000, 200);
                frm.Uloz_do_table(parametr, proud.ToString(), 3);
                frm.Uloz_do_table("I_ZKRAT_3V7_MAX", proud.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// Takes readings at three Z0 levels in turn: 2.4 V, then 3.0 V, then 2.4 V again. At
            /// each level it reads twice, once with DMUX channel 1 at 1 and once at 6, and stores
            /// each reading under both its MIN and MAX names. The steps must stay in this order,
            /// because the OFF2 pair is measured after the board has been at 3.0 V.
            /// </summary>
            private static void U_COMP_OFF_MIN() 
            {
                string parametr = "U_COMP_OFF_MIN";
                // napětí v okamžiku odpojení spinací pumpy
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                ZNastav(2.4, 0.0);
                BINNastav(BINPIN.MRESET, true);
                BINNastav(BINPIN.NASTAVENI_D_VYR_CISLO, true);
                // UVOD stays on for every step in this routine. It is cleared only by OdpojSignal.
                BINNastav(BINPIN.UVOD, true);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                double napeti;
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", napeti.ToString(), 2);

                parametr = "U_TP3_COMP_OFF_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 1);
                frm.Uloz_do_table("U_TP3_COMP_OFF_MAX", napeti.ToString(), 1);

                parametr = "U_COMP_ON_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                // The 2000 ms wait after this step is the longest in this routine and gives the
                // board time to settle after Z0 rises from 2.4 V to 3.0 V.
                ZNastav(3.0, 0.0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(2000);
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 1);
                frm.Uloz_do_table("U_COMP_ON_MAX", napeti.ToString(), 1);

                parametr = "U_TP3_COMP_ON_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                // The TP3 reading at 3.0 V waits only 100 ms, because Z is not changed before it.
                wait.ms(100);
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 1);
                frm.Uloz_do_table("U_TP3_COMP_ON_MAX", napeti.ToString(), 1);

                // napětí v okamžiku následného odpojení spinací pumpy
                parametr = "U_COMP_OFF2_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0);
                ZNastav(2.4, 0.0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF2_MAX", napeti.ToString(), 2);

                parametr = "U_TP3_COMP_OFF2_MIN";
                MUXNastav(MUX0.NIC, MUX1.R9, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 1);
                frm.Uloz_do_table("U_TP3_COMP_OFF2_MAX", napeti.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Sets only MRESET and calls no ZNastav. The Z levels are therefore whatever is
            /// already in place, which is 0 and 0 after an earlier routine's OdpojSignal. The one
            /// reading is stored under both BAT_KONTROLA names.
            /// </summary>
            private static void BAT_KONTROLA_MIN()
            {
                string parametr = "BAT_KONTROLA_MIN";
                MUXNastav(MUX0.R7, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.GND, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(BINPIN.MRESET, true);
                MNastav(MERVST.UDC2P, 0); // nastavení měření
                wait.ms(1000);
                double napeti;
                MCti(out napeti);
                frm.Uloz_do_table(parametr, napeti.ToString(), 2);
                frm.Uloz_do_table("BAT_KONTROLA_MAX", napeti.ToString(), 2);

                // The final reset leaves the station neutral for the next parameter in Parametry's
                // loop.
                OdpojSignal();
            }
        }
    }
}
