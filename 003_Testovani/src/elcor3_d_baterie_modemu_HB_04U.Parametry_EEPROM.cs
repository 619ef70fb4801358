/*
 * Holds the tests for elcor3_d_baterie_modemu_HB_04U. Parametry selects rows from the grid, opens
 * the tester and usbC0, and dispatches each unmeasured PARAMETR name to a step; the tester is
 * closed in a finally block. The EEPROM steps share one power-up sequence, then read or write the
 * EEPROM over I2C through WRITE_M24C01 objects. The other steps take meter readings with MCti.
 * Most steps store one reading under both a MIN and a MAX name, and on their normal path the steps
 * end with OdpojSignal. EEPROM_HB_04U_WR writes four blocks that EEPROM_HB_04U_RD reads back from
 * the same offsets and compares.
 */
#region USINGS

using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EEPROM;
using Tester;
using static Tester.BINPIN;
using Telves.Comms.Core.Enums;



#endregion

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcor3_d_baterie_modemu_HB_04U
        {
            #region CONSTANTS

            private const int AdrModul = 240;
            private const int AdrBroadcast = 0;
            /// <summary>
            /// I2C address passed to the CteniI2C and ZapisI2C calls below.
            /// </summary>
            private const byte EEPROM_I2C_address = 0xA0;
            /// <summary>
            /// Start offsets of the four EEPROM blocks at 0, 56, 72 and 80. This leaves the module
            /// info block 56 bytes before the battery block, the battery block 16 and the duration
            /// block 8. A larger serialized block would reach into the next one.
            /// </summary>
            private const byte EEPROM_ADDR_T_MODULE_INFO = 0;
            private const byte EEPROM_BATTERY_MODULE = 56;
            private const byte EEPROM_BATTERY_DURATION = 72;
            private const byte EEPROM_BATTERY_CONST = 80;
            private const int repeatCom = 20;

            #endregion CONSTANTS

            public const UInt16 DI1 = 203;
            #region BASIC TESTS

            /// <summary>
            /// ReplaceFW gets the table by reference, so it can change or replace the table before
            /// the rows are selected.
            /// </summary>
            public static void Parametry()
            {
                var dt = (DataTable)frm.grid.DataSource;
                ReplaceFW(ref dt);

                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible == false ? "" : "TESTUJ = 1");
                    
                    if (rows == null || rows.Length.Equals(0)) return;


                    Tester_Open("PPZ400", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    foreach (DataRow row in rows)
                    {
                        string param = row["PARAMETR"].ToString();

                        // Empty names, and rows for which Namereno returns text, are skipped.
                        // Since one step stores values for several names, the switch below maps
                        // all of those names to that step.
                        if (string.IsNullOrEmpty(param) || !string.IsNullOrEmpty(Namereno(param))) continue;
                        frm.Blikej_gridem(param);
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
                            case "EEPROM_HB_04U_RD":
                                EEPROM_HB_04U_RD();
                                break;
                            case "EEPROM_HB_04U_WR":
                                EEPROM_HB_04U_WR();
                                break;
                            case "D1_R_MIN":
                            case "D1_R_MAX":
                                D1_R_MIN();
                                break;
                            case "D2_R_MIN":
                            case "D2_R_MAX":
                                D2_R_MIN();
                                break;
                            case "I_VYST_MAX_MIN":
                            case "I_VYST_MAX_MAX":
                            case "R1_MIN":
                            case "R1_MAX":
                            case "R15_MIN":
                            case "R15_MAX":
                            case "F1_MIN":
                            case "F1_MAX":
                            case "Q2_MIN":
                            case "Q2_MAX":
                            case "Q3_MIN":
                            case "Q3_MAX":
                            case "U_I_MAX_MIN":
                            case "U_I_MAX_MAX":
                            case "Ubat_MIN":
                            case "Ubat_MAX":
                                // Sixteen names share this step, which stores values for all of
                                // them in one pass.
                                I_VYST_MAX_MIN();
                                break;
                            case "Iklid_7V2_MIN":
                            case "Iklid_7V2_MAX":
                                Iklid_7V2_MIN();
                                break;

                            case "KALIBZ0P_6V5":
                            case "VBAT_6V5_MIN":
                            case "VBAT_6V5_MAX":
                            case "EEPROM_U_MIN":
                            case "EEPROM_U_MAX":
                            case "I_ZKRAT_6V0_MIN":
                            case "I_ZKRAT_6V0_MAX":
                                KALIBZ0P_6V5();
                                break;

                            case "U_COMP_OFF_MIN":
                            case "U_COMP_OFF_MAX":
                            case "U_TP7_OFF_MIN":
                            case "U_TP7_OFF_MAX":
                            case "U_COMP_ON_MIN":
                            case "U_COMP_ON_MAX":
                            case "U_TP7_ON_MIN":
                            case "U_TP7_ON_MAX":
                            case "U_COMP_OFF2_MIN":
                            case "U_COMP_OFF2_MAX":
                            case "U_TP7_OFF2_MIN":
                            case "U_TP7_OFF2_MAX":
                                U_COMP_OFF_MIN();
                                break;

                            case "BAT_U_BAT_MIN":
                            case "BAT_U_BAT_MAX":
                            case "BAT_U_ZAT_MIN":
                            case "BAT_U_ZAT_MAX":
                            case "BAT_Ubat_MIN":
                            case "BAT_Ubat_MAX":
                                BAT_U_BAT_MIN();
                                break;

                        }

                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            #endregion

            #region ODPOJ SIGNAL

            /// <summary>
            /// Switches the BINNastav outputs and both ZNastav values off before parking the
            /// multiplexers, leaving MUX6 on UF_REZISTOR rather than Z40. It then prints a note to
            /// the monitor and waits 200 ms before the next step starts.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.UF_REZISTOR, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            #endregion

            #region Testy sondy HB_10

            /// <summary>
            /// Powers the module, reads the module info block from EEPROM offset 0 and compares its
            /// serialNo with the number typed in txtVyrC. A mismatch throws, which ends the whole
            /// Parametry loop.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string param = "KONT_VYR_CISLA";
                var m = new WRITE_M24C01(TYP_MODULE_INFO.HB_04U);
                byte[] I2Cbuf = new byte[m.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.DC_16V, MUX3.DC_SIGNAL_DPS, MUX4.Z40, MUX5.Z40, MUX6.SIGNAL_I2C_EEPROM, MUX7.Z40);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                // Power-up order shared with the other EEPROM steps: ZNastav(7.2, 0), OPERACE_X6,
                // 50 ms, OPERACE_TEST_MODULE, 200 ms, then ZNastav(7.2, 3.3) and 1 s before the
                // first I2C access.
                ZNastav(7.2, 0);
                BINNastav(OPERACE_X6, true);
                wait.ms(50);
                BINNastav(OPERACE_TEST_MODULE, true);
                wait.ms(200);
                ZNastav(7.2, 3.3);
                wait.ms(1000);
                // Reads GetStructSize() bytes, starting at offset 0, into a buffer of that same
                // length.
                CteniI2C(EEPROM_I2C_address, 0, ref I2Cbuf, m.moduleInfo.GetStructSize(), 4);

                m.moduleInfo.Deserialize(I2Cbuf);

                // Convert.ToUInt32 throws on empty, non-numeric or out-of-range text (above
                // 4294967295), so a bad entry ends the step before anything is stored.
                frm.Uloz_do_table(param, m.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // When Stav(param) returns false, the exception leaves Parametry through its
                // finally block, so Tester_Close runs but OdpojSignal here does not.
                if (!Stav(param))
                    throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }

            /// <summary>
            /// Builds the expected record mY from the HB_04U defaults plus the typed serial number
            /// and HeliosVER_DPS. It fills mX from the four EEPROM blocks and stores OK or ERR
            /// according to mY.IsEqual(mX).
            /// </summary>
            private static void EEPROM_HB_04U_RD()
            {
                const string param = "EEPROM_HB_04U_RD";
                var mY = new WRITE_M24C01(TYP_MODULE_INFO.HB_04U);
                var mX = new WRITE_M24C01(TYP_MODULE_INFO.HB_04U);
                // One 128-byte buffer is reused for all four reads; each read requests only the
                // size of the block about to be deserialized.
                var I2Cbuf = new byte[128];
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.DC_16V, MUX3.DC_SIGNAL_DPS, MUX4.Z40, MUX5.Z40, MUX6.SIGNAL_I2C_EEPROM, MUX7.Z40);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(7.2, 0);
                BINNastav(OPERACE_X6, true);
                wait.ms(50);
                BINNastav(OPERACE_TEST_MODULE, true);
                wait.ms(200);
                ZNastav(7.2, 3.3);
                wait.ms(1000);
                // Only serialNo and PCBver are set on mY, the same two fields EEPROM_HB_04U_WR
                // sets before writing; its other blocks keep what WRITE_M24C01 gives for HB_04U.
                mY.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                mY.moduleInfo.PCBver = HeliosVER_DPS();
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref I2Cbuf, mX.moduleInfo.GetStructSize(), 4);
                mX.moduleInfo.Deserialize(I2Cbuf);
                CteniI2C(EEPROM_I2C_address, EEPROM_BATTERY_MODULE, ref I2Cbuf, mX.battery.GetStructSize(), 4);
                mX.battery.Deserialize(I2Cbuf);
                CteniI2C(EEPROM_I2C_address, EEPROM_BATTERY_DURATION, ref I2Cbuf, mX.batteryDuration.GetStructSize(), 4);
                mX.batteryDuration.Deserialize(I2Cbuf);
                CteniI2C(EEPROM_I2C_address, EEPROM_BATTERY_CONST, ref I2Cbuf, mX.batteryConst.GetStructSize(), 4);
                mX.batteryConst.Deserialize(I2Cbuf);

                frm.Uloz_do_table(param, mY.IsEqual(mX) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// Writes the module info, battery, duration and const blocks to their offsets. Each
            /// block comes from a fresh HB_04U record carrying the typed serial number and
            /// HeliosVER_DPS as PCB version.
            /// </summary>
            private static void EEPROM_HB_04U_WR()
            {
                const string param = "EEPROM_HB_04U_WR";
                var m = new WRITE_M24C01(TYP_MODULE_INFO.HB_04U);
                // This buffer is replaced by the Serialize result before the first write, so its
                // initial size does not limit what is written.
                byte[] I2Cbuf = new byte[m.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.DC_16V, MUX3.DC_SIGNAL_DPS, MUX4.Z40, MUX5.Z40, MUX6.SIGNAL_I2C_EEPROM, MUX7.Z40);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(7.2, 0);
                BINNastav(OPERACE_X6, true);
                wait.ms(50);
                BINNastav(OPERACE_TEST_MODULE, true);
                wait.ms(200);
                ZNastav(7.2, 3.3);
                wait.ms(1000);
                m.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                m.moduleInfo.PCBver = HeliosVER_DPS();
                I2Cbuf = m.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, I2Cbuf, 4);
                I2Cbuf = m.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_BATTERY_MODULE, I2Cbuf, 4);
                I2Cbuf = m.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_BATTERY_DURATION, I2Cbuf, 4);
                I2Cbuf = m.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_BATTERY_CONST, I2Cbuf, 4);
                // OK is stored once the four ZapisI2C calls return; the written content is
                // compared by EEPROM_HB_04U_RD.
                frm.Uloz_do_table(param, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Sets MUX0 to DC_UF, MUX2 to UF_REZISTOR, both DMUX values to 7 and ZNastav(5, 0),
            /// with OPERACE_X6, BIN5 and OPERACE_CAP_MODUL on. After 1 s it takes one resistance
            /// reading, which goes to both D1_R_MIN and D1_R_MAX.
            /// </summary>
            private static void D1_R_MIN()
            {
                const string param = "D1_R_MIN";
                MUXNastav(MUX0.DC_UF, MUX1.Z40, MUX2.UF_REZISTOR, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);
                ZNastav(5, 0);
                BINNastav(OPERACE_X6, true);
                BINNastav(BINPIN.BIN5, true);
                BINNastav(OPERACE_CAP_MODUL, true);
                MNastav(MERVST.RESISTANCE, 0);

                wait.ms(1000);
                double actVal;
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("D1_R_MAX", actVal.ToString(), Log.INF);
                OdpojSignal();



            }
            /// <summary>
            /// Uses the same routing as D1_R_MIN, but with DMUX values 2 and 5, and with
            /// OPERACE_CLOCK and OPERACE_RELE_Q3 switched on in place of BIN5 and
            /// OPERACE_CAP_MODUL.
            /// </summary>
            private static void D2_R_MIN()
            {
                const string param = "D2_R_MIN";
                MUXNastav(MUX0.DC_UF, MUX1.Z40, MUX2.UF_REZISTOR, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(2, 0, 5, 0, 0, 0, 0, 0);
                ZNastav(5, 0);
                BINNastav(OPERACE_X6, true);
                BINNastav(OPERACE_CLOCK, true);
                BINNastav(OPERACE_RELE_Q3, true);
                MNastav(MERVST.RESISTANCE, 0);

                wait.ms(1000);
                double actVal;
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("D2_R_MAX", actVal.ToString(), Log.INF);
                OdpojSignal();
            }
            /// <summary>
            /// Measures the output current first and keeps it in I_VYST. It then reroutes for each
            /// further quantity while OPERACE_BAT_ZAT stays on, so R1, R15 and F1 can be divided by
            /// that current.
            /// </summary>
            private static void I_VYST_MAX_MIN()
            {
                string param = "I_VYST_MAX_MIN";
                ZNastav(7, 0);
                BINNastav(OPERACE_X6, true);
                BINNastav(OPERACE_BAT_ZAT, true); //zatížení na výstupu
                MNastav(MERVST.DC_mA_11A8, 0);

                // Waits two seconds with the load on before OPERACE_TLAK is switched on;
                // CekejNaInterval then gets 100, 5000 and 200 as its arguments.
                wait.ms(2000);
                BINNastav(OPERACE_TLAK, true); //probuzeni modulu
                double actVal;
                CekejNaInterval(param, out actVal, Log.PROG, 100, 5000, 200);
                var I_VYST = actVal;
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("I_VYST_MAX_MAX", actVal.ToString(), Log.PROG);

                //R1
                param = "R1_MIN";
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.UF_REZISTOR, MUX3.DC_SIGNAL_ADC_UP, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                MNastav(MERVST.DC_V, 0);
                wait.ms(100);
                MCti(out actVal);
                // The DC_V reading is divided by the current from the first stage; for example,
                // 0.05 over an I_VYST of 0.5 gives 0.1. With I_VYST at zero, the double division
                // gives Infinity or NaN instead of throwing, and that text is stored.
                actVal /= I_VYST;
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("R1_MAX", actVal.ToString(), Log.PROG);

                //R15
                param = "R15_MIN";
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.DC_SIGNAL_ADC_UP, MUX4.Z40, MUX5.UF_REZISTOR, MUX6.Z40, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(MERVST.DC_V, 0);
                wait.ms(100);
                MCti(out actVal);
                actVal /= I_VYST;
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("R15_MAX", actVal.ToString(), Log.PROG);

                //F1
                param = "F1_MIN";
                MUXNastav(MUX0.DC_UF, MUX1.Z40, MUX2.Z40, MUX3.UF_REZISTOR, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.RESISTANCE, 0);
                wait.ms(100);
                MCti(out actVal);
                // This reading is taken in RESISTANCE mode and is divided by I_VYST as well.
                actVal /= I_VYST;
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("F1_MAX", actVal.ToString(), Log.PROG);

                //Q2
                param = "Q2_MIN";
                // Q2 and Q3 use the same routing, DMUX values and DC_V mode, and store the reading
                // without division.
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.DC_UF, MUX3.UF_REZISTOR, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(0, 0, 1, 7, 0, 0, 0, 3);
                MNastav(MERVST.DC_V, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("Q2_MAX", actVal.ToString(), Log.PROG);

                //Q3
                param = "Q3_MIN";
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.DC_UF, MUX3.UF_REZISTOR, MUX4.Z40, MUX5.Z40, MUX6.Z40, MUX7.Z40);
                DMUXNastav(0, 0, 1, 7, 0, 0, 0, 3);
                MNastav(MERVST.DC_V, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.PROG);
                frm.Uloz_do_table("Q3_MAX", actVal.ToString(), Log.PROG);

                //U_I_MAX
                param = "U_I_MAX_MIN";
                MUXNastav(MUX0.DC_UF, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.Z40, MUX5.Z40, MUX6.UF_REZISTOR, MUX7.Z40);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.RESISTANCE, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("U_I_MAX_MAX", actVal.ToString(), Log.INF);

                //Ubat
                param = "Ubat_MIN";
                // The divider output is switched on before the routing for Ubat and off again
                // after the value is stored.
                BINNastav(OPERACE_BATTERY_DIV, true); //BAT_EXT_deleni
                wait.ms(100);
                MUXNastav(MUX0.Z40, MUX1.Z40, MUX2.Z40, MUX3.Z40, MUX4.UFperX_4, MUX5.Z40, MUX6.UF_REZISTOR, MUX7.Z40); //BAT_EXT
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                MNastav(MERVST.RESISTANCE, 0);
                wait.ms(100);
                MCti(out actVal);
                frm.Uloz_do_table(param, actVal.ToString(), Log.INF);
                frm.Uloz_do_table("Ubat_MAX", actVal.ToString(), Log.INF);
                BINNastav(OPERACE_BATTERY_DIV, false); //BAT_EXT_deleni
                BINNastav(OPERACE_LPC_MODUL, false);
                OdpojSignal();
            }

            #endregion
        }
    }
}
