/*
 * Runs the production test for the d_baterie_LTE board, driven by the rows of the results grid.
 * Parametry picks the rows to test and opens the tester. It sends each row that has no stored
 * value yet to the routine that measures its group, and closes the tester in a finally block even
 * if a routine throws. Each measurement routine starts with a zero calibration at one supply
 * voltage. Then, for every parameter, it routes the multiplexers, selects the meter mode, waits,
 * reads and stores the value, usually under both its _MIN and _MAX names. Steps inside a routine
 * depend on state left by earlier steps, such as the supply setting and a connected load.
 */
using System;
using System.Data;
using Telves.Comms.Core.Enums;
using EEPROM;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class d_baterie_LTE
        {
            public static void Parametry()
            {
                // The grid's data source must be a DataTable; any other source makes this cast
                // throw before the try block is entered.
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // With the TESTUJ column visible, only rows marked 1 are tested; when it is
                    // hidden, an empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;

                    // The tester is opened once for all selected rows, and the finally block below
                    // closes it.
                    Tester_Open("PPZ339", 10);

                    // Rows are processed in the order Select returns them; a routine started by
                    // one row may store results under the names of rows that come later.
                    foreach (DataRow dr in rows)
                    {
                        string parametr = dr["PARAMETR"].ToString();
                        // Rows with an empty name are skipped, as are rows for which Namereno
                        // returns a non-empty string.
                        if (!string.IsNullOrEmpty(parametr) && string.IsNullOrEmpty(Namereno(parametr)))
                        {
                            frm.Blikej_gridem(parametr);
                            // Several names map to one routine, which measures all of them in a
                            // fixed order, so any one of its names starts the whole group; names
                            // not listed here match no case and nothing runs.
                            switch (parametr)
                            {
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C":
                                    Testy.Tester_identif();
                                    break;
                                case "VER_DPS":
                                    Testy.VER_DPS();
                                    break;
                                case "KALIBZ0P_6V":
                                case "I_ZKRAT_6V_MIN":
                                case "I_ZKRAT_6V_MAX":
                                case "I_ZATEZ_MIN":
                                case "I_ZATEZ_MAX":
                                case "U_Vbat_ZATEZ_MIN":
                                case "U_Vbat_ZATEZ_MAX":
                                case "R1_MIN":
                                case "R1_MAX":
                                case "F1_MIN":
                                case "F1_MAX":
                                case "U_Q1_MIN":
                                case "U_Q1_MAX":
                                case "I_ZKRAT_4V_MIN":
                                case "I_ZKRAT_4V_MAX":
                                    KALIBZ0P_6V();
                                    break;
                                case "KALIBZ0P_3V5":
                                case "U_TP13_3V5_MIN":
                                case "U_TP13_3V5_MAX":
                                case "U_TP13_2V7_MIN":
                                case "U_TP13_2V7_MAX":
                                case "U_VYST_OFF_MIN":
                                case "U_VYST_OFF_MAX":
                                case "U_TP13_3V5_II_MIN":
                                case "U_TP13_3V5_II_MAX":
                                case "U_VYST_NORM_MIN":
                                case "U_VYST_NORM_MAX":
                                    KALIBZ0P_3V5();
                                    break;
                                // EEPROM_RD is handled inside the 4 V routine, after its
                                // calibration, rather than as a separate step.
                                case "KALIBZ0P_4V":
                                case "EEPROM_RD":
                                case "Vbat_4V_MIN":
                                case "Vbat_4V_MAX":
                                case "U_TP5_4V_MIN":
                                case "U_TP5_4V_MAX":
                                    KALIBZ0P_4V();
                                    break;
                                // EEPROM_WR likewise runs inside the 6.5 V routine, after the
                                // I_KLID step.
                                case "KALIBZ0P_6V5":
                                case "I_KLID_MIN":
                                case "I_KLID_MAX":
                                case "EEPROM_WR":
                                case "Vbat_MIN":
                                case "Vbat_MAX":
                                case "Ubat_MIN":
                                case "Ubat_MAX":
                                case "U_TP5_MIN":
                                case "U_TP5_MAX":
                                    KALIBZ0P_6V5();
                                    break;
                                case "U_D1_MIN":
                                case "U_D1_MAX":
                                    U_D1_MIN();
                                    break;
                                case "BAT_LTE_Vbat_MIN":
                                case "BAT_LTE_Vbat_MAX":
                                case "BAT_LTE_Ubat_MIN":
                                case "BAT_LTE_Ubat_MAX":
                                case "BAT_LTE_I_VYST_MIN":
                                case "BAT_LTE_I_VYST_MAX":
                                case "BAT_LTE_Vbat_ZAT_MIN":
                                case "BAT_LTE_Vbat_ZAT_MAX":
                                case "BAT_LTE_EEPROM_WR":
                                case "BAT_LTE_EEPROM_RD":
                                    BAT_LTE_Vbat_MIN();
                                    break;
                                case "HB_04_Vbat_MIN":
                                case "HB_04_Vbat_MAX":
                                case "HB_04_Ubat_MIN":
                                case "HB_04_Ubat_MAX":
                                case "HB_04_Vbat_ZAT_MIN":
                                case "HB_04_Vbat_ZAT_MAX":
                                case "HB_04_EEPROM_WR":
                                case "HB_04_EEPROM_RD":
                                    HB_04_Vbat_MIN();
                                    break;
                                case "VYR_C_TEST":
                                    VYR_C_TEST();
                                    break;
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on normal completion, on the early return above and when a routine
                    // throws.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Writes four sections to the EEPROM. First comes the module info, filled with the
            /// serial number from the form and the PCB version. Then come the battery, battery
            /// duration and battery constant sections, taken as they are from the newly built
            /// PPZ339 object. Each section is serialized and written at its own start address. The
            /// caller routes the I2C lines first and records OK once this returns.
            /// </summary>
            private static void EEPROM_WR()
            {
                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.PPZ339);
                byte[] buffer = new byte[eeprom.moduleInfo.GetStructSize()];

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = Testy.HeliosVER_DPS();
                // Serialize replaces the array allocated above, so the written length is whatever
                // Serialize returns.
                buffer = eeprom.moduleInfo.Serialize();
                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, buffer, 4);

                buffer = eeprom.battery.Serialize();
                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, buffer, 4);
                buffer = eeprom.batteryDuration.Serialize();
                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, buffer, 4);
                buffer = eeprom.batteryConst.Serialize();
                Testy.ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, buffer, 4);
            }

            /// <summary>
            /// Reads back the same four sections EEPROM_WR writes and compares them with an
            /// expected object built the same way. Sections that were written from constructed
            /// values are therefore expected to match those values again. The buffer is passed by
            /// ref for each section with that section's struct size; it starts sized for the module
            /// info record.
            /// </summary>
            private static void EEPROM_RD(string parametr)
            {
                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.PPZ339);
                WRITE_M24C01 eepromC = new WRITE_M24C01(TYP_MODULE_INFO.PPZ339);
                byte[] buffer = new byte[eepromC.moduleInfo.GetStructSize()];

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = Testy.HeliosVER_DPS();
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer, eepromC.moduleInfo.GetStructSize(), 4);
                eepromC.moduleInfo.Deserialize(buffer);

                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref buffer, eepromC.battery.GetStructSize(), 4);
                eepromC.battery.Deserialize(buffer);
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref buffer, eepromC.batteryDuration.GetStructSize(), 4);
                eepromC.batteryDuration.Deserialize(buffer);
                Testy.CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref buffer, eepromC.batteryConst.GetStructSize(), 4);
                eepromC.batteryConst.Deserialize(buffer);

                // One OK or ERR covers all four sections, stored under the name passed in by the
                // caller.
                frm.Uloz_do_table(parametr, eeprom.IsEqual(eepromC) ? "OK" : "ERR");
            }

            /// <summary>
            /// Measures the 6 V group in a fixed order: zero calibration, short-circuit current at
            /// 6 V, then current through the 1k load. Voltages are then read with that load still
            /// connected, and finally the short-circuit current is measured at 4 V. KalibZ0P is
            /// reused to hold each reading in turn.
            /// </summary>
            private static void KALIBZ0P_6V()
            {
                string parametr = "KALIBZ0P_6V";

                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI, 
                    MUX2.AGND___Q7, MUX3.AGND___Q8, 
                    MUX4.AGND___FV3V3, MUX5.AGND___R47, 
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(Tester.BINPIN.BIN6, true);
                Testy.ZNastav(6.0, 0.0);
                Testy.BINNastav(Tester.BINPIN.SNIMEJ_IZD, true);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(1000);
                // KalibZ0q runs the calibration at the 6.0 setting, with BIN6 and SNIMEJ_IZD set
                // just before; its result is stored like any other reading.
                double KalibZ0P = Testy.KalibZ0q(6.0, 0.2);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);

                // I_ZKRAT_MIN
                parametr = "I_ZKRAT_6V_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI, 
                    MUX2.AGND___Q7, MUX3.AGND___Q8, 
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(6.0, 0.0);
                wait.ms(100);
                // The short is applied only after the supply has had 100 ms to settle.
                Testy.BINNastav(Tester.BINPIN.ZKRAT_6V, true);
                wait.ms(1000);
                // The meter is switched to DC current after the short has been applied for a
                // second, then read 100 ms later.
                Testy.MNastav(MERVST.PROUD_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                // The short is released right after the reading, before the value is stored.
                Testy.BINNastav(Tester.BINPIN.ZKRAT_6V, false);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                // MIN and MAX rows get the same measured value; this pattern repeats for each pair
                // below.
                frm.Uloz_do_table("I_ZKRAT_6V_MAX", KalibZ0P.ToString(), 2);

                // I_ZATEZ_MIN, I_ZATEZ_MAX
                parametr = "I_ZATEZ_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                wait.ms(1000);
                // The 1k load stays connected from here until it is released after U_Q1, so every
                // reading up to that point is taken under load.
                Testy.BINNastav(Tester.BINPIN.ZATEZ_1K, true);
                wait.ms(1000);
                Testy.MNastav(MERVST.PROUD_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                // tmp0 keeps this load current as the divisor for R1 and F1 below, which is why
                // this step has to come before them.
                double tmp0 = KalibZ0P;
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("I_ZATEZ_MAX", KalibZ0P.ToString(), 2);

                // U_Vbat_ZATEZ_MIN, U_Vbat_ZATEZ_MAX
                parametr = "U_Vbat_ZATEZ_MIN";
                // No new supply setting is made here, so Vbat under load is read at the 6.0 V
                // level set for the short-circuit step.
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_Vbat_ZATEZ_MAX", KalibZ0P.ToString(), 2);

                // R1_MIN, R1_MAX
                parametr = "R1_MIN";
                // R1 is read with MUX2 and MUX3 moved to the ExID_PB13 and Struktura_A lines while
                // the load current still flows.
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___ExID_PB13_SIGNAL, MUX3.AGND___Struktura_A,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                // The result is a voltage reading divided by the load current. For example, a
                // reading of 500 with a current of 0.005 gives 100000. A zero current reading here
                // gives infinity or NaN and not an exception.
                KalibZ0P = KalibZ0P / tmp0;
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("R1_MAX", KalibZ0P.ToString(), 2);

                // F1_MIN, F1_MAX
                parametr = "F1_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___C8,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___Struktura_B, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 7, 0, 0, 7, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                // Same divisor as R1; a reading of 0.3 with 0.005 from I_ZATEZ gives 60.
                KalibZ0P = KalibZ0P / tmp0;
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("F1_MAX", KalibZ0P.ToString(), 2);

                // U_Q1_MIN, U_Q1_MAX
                parametr = "U_Q1_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___Struktura_B,
                    MUX2.AGND___Q7, MUX3.AGND___R47,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                // U_Q1 is stored as the raw voltage, not divided by the load current.
                Testy.DMUXNastav(0, 7, 0, 7, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_Q1_MAX", KalibZ0P.ToString(), 2);

                // uvolnit externi zatez
                Testy.BINNastav(Tester.BINPIN.ZATEZ_1K, false);
                
                // I_ZKRAT_4V_MAX, I_ZKRAT_4V_MIN
                parametr = "I_ZKRAT_4V_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The supply drops to 4.0 V before the second short, and the load was already
                // released, so only the short draws current here.
                Testy.ZNastav(4.0, 0.0);
                wait.ms(1000);
                Testy.BINNastav(Tester.BINPIN.ZKRAT_6V, true);
                wait.ms(1000);
                Testy.MNastav(MERVST.PROUD_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                Testy.BINNastav(Tester.BINPIN.ZKRAT_6V, false);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_4V_MAX", KalibZ0P.ToString(), 2);

                // Called once at the end of the group, after every reading has been stored.
                OdpojSignal();
            }

            /// <summary>
            /// Measures the 3.5 V group. The supply steps from 3.5 V to 2.7 V and back to 3.5 V,
            /// and each reading with DMUX set to 0 is taken at whatever level the previous step
            /// left.
            /// </summary>
            private static void KALIBZ0P_3V5()
            {
                string parametr = "KALIBZ0P_3V5";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(Tester.BINPIN.BIN6, true);
                Testy.ZNastav(3.5, 0.0);
                Testy.BINNastav(Tester.BINPIN.SNIMEJ_IZD, true);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(1000);
                // Calibration uses the same setup as the other groups: first DMUX channel 7, with
                // BIN6 and SNIMEJ_IZD set.
                double KalibZ0P = Testy.KalibZ0q(3.5, 0.2);
                frm.Uloz_do_table("KALIBZ0P_3V5", KalibZ0P.ToString(), 2);

                parametr = "U_TP13_3V5_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                // The first DMUX channel changes from the calibration value 7 to 6 for the TP13
                // readings, and to 0 for the output readings.
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(3.5, 0.0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_TP13_3V5_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_TP13_2V7_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                Testy.ZNastav(2.7, 0.0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                // After the drop to 2.7 V the wait is 1000 ms instead of 100 ms, giving the
                // reading a longer settling time.
                wait.ms(1000);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_TP13_2V7_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_VYST_OFF_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                // There is no ZNastav here, so U_VYST_OFF is measured with the supply still at 2.7
                // V from the previous step; moving this block would change its result.
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_VYST_OFF_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_TP13_3V5_II_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                // Returns the supply to 3.5 V; U_VYST_NORM below depends on this level.
                Testy.ZNastav(3.5, 0.0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(1000);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_TP13_3V5_II_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_VYST_NORM_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_VYST_NORM_MAX", KalibZ0P.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Measures the 4 V group: calibration, the EEPROM read-back check, then Vbat and TP5
            /// at 4.0 V.
            /// </summary>
            private static void KALIBZ0P_4V()
            {
                string parametr = "KALIBZ0P_4V";

                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(Tester.BINPIN.BIN6, true);
                Testy.ZNastav(4.0, 0.0);
                Testy.BINNastav(Tester.BINPIN.SNIMEJ_IZD, true); // to je pro kalibraci Z0
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(1000);
                double KalibZ0P = Testy.KalibZ0q(4.0, 0.2);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);

                parametr = "EEPROM_RD";
                // The second supply value goes from 0.0 to 3.3 before the I2C lines are routed,
                // the same order used before EEPROM_WR, and it stays at 3.3 for the readings
                // below.
                Testy.ZNastav(4.0, 3.3);
                wait.ms(100);
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___I2C_SDA, MUX3.AGND___I2C_SCL,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___I2C_NAP, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.ms(100);
                // Stores OK or ERR under EEPROM_RD itself; this routine does not store that name
                // again.
                EEPROM_RD(parametr);

                parametr = "Vbat_4V_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("Vbat_4V_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_TP5_4V_MIN";
                // For the TP5 reading, MUX4 switches from FV3V3 to NAP_TP5 and MUX0 is reversed to
                // AGND___U_TP6_.
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___NAP_TP5, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_TP5_4V_MAX", KalibZ0P.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Measures the 6.5 V group: calibration, I_KLID current, writing the EEPROM, then the
            /// Vbat, Ubat and TP5 voltages.
            /// </summary>
            private static void KALIBZ0P_6V5()
            {
                string parametr = "KALIBZ0P_6V5";

                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                Testy.BINNastav(Tester.BINPIN.BIN6, true);
                Testy.ZNastav(6.5, 0.0);
                Testy.BINNastav(Tester.BINPIN.SNIMEJ_IZD, true); // to je pro kalibraci Z0
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(1000);
                double KalibZ0P = Testy.KalibZ0q(6.5, 0.2);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);

                parametr = "I_KLID_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R49,
                    MUX6.AGND___NAP_6, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                // The second supply value is set to 3.3 here and is not changed again in this
                // routine, so the EEPROM write and the later readings run with it.
                Testy.ZNastav(6.5,3.3);
                Testy.MNastav(MERVST.PROUD_DC, 0);
                wait.ms(1000);
                // I_KLID comes from CekejNaInterval rather than a single MCti read, so its value
                // is whatever that helper returns for this parameter name.
                Testy.CekejNaInterval(parametr, out KalibZ0P, 2, 100, 5000, 1000);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("I_KLID_MAX", KalibZ0P.ToString(), 2);

                parametr = "EEPROM_WR";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___I2C_SDA, MUX3.AGND___I2C_SCL,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.AGND___I2C_NAP, MUX7.AGND___R49);
                // Same I2C routing as the read-back in the 4 V routine.
                Testy.DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                wait.ms(100);
                EEPROM_WR();
                // OK is stored once EEPROM_WR returns; checking the written contents is left to
                // EEPROM_RD in the 4 V routine.
                frm.Uloz_do_table(parametr, "OK", 2);

                parametr = "Vbat_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("Vbat_MAX", KalibZ0P.ToString(), 2);

                parametr = "Ubat_MIN";
                Testy.MUXNastav(MUX0.U_TP6__AGND, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___FV3V3, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                // Ubat differs from Vbat only in the first DMUX value, 1 instead of 0, with the
                // same multiplexer routing.
                Testy.DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("Ubat_MAX", KalibZ0P.ToString(), 2);

                parametr = "U_TP5_MIN";
                Testy.MUXNastav(MUX0.AGND___U_TP6_, MUX1.AGND___NAPAJENI,
                    MUX2.AGND___Q7, MUX3.AGND___Q8,
                    MUX4.AGND___NAP_TP5, MUX5.AGND___R47,
                    MUX6.NAP_6__AGND, MUX7.AGND___R49);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(MERVST.NAPETI_DC, 0);
                wait.ms(100);
                Testy.MCti(out KalibZ0P);
                frm.Uloz_do_table(parametr, KalibZ0P.ToString(), 2);
                frm.Uloz_do_table("U_TP5_MAX", KalibZ0P.ToString(), 2);

                OdpojSignal();
            }
        }
    }
}
