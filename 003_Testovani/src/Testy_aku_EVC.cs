/*
 * Drives the test sequence for the d_baterie_alk_EVC board: Parametry takes the grid rows selected
 * for testing, opens the tester, and maps each parameter name to the method that measures it,
 * closing the tester in a finally block. One method fills several rows, storing most readings
 * under both a _MIN and a _MAX name. IKL_2V_MIN powers the board, measures current and writes four
 * EEPROM blocks built from a PO_LAKU template, the form's production number and HeliosVER_DPS;
 * EEPROM_B_03A_RD rebuilds the same expected blocks and compares them with what it reads back.
 * U_OUT_2V_MIN covers output voltages, load current, a derived resistance, Q1 and the TP9 and TP13
 * points at several supply settings.
 */
using Tester;
namespace Testovani {
    using System;
    using System.Data;
    using global::Telves.Comms.Core.Enums;
    using EEPROM;
    internal static partial class Testy {

        #region d_baterie_alk_EVC
        public static class d_baterie_alk_EVC {

            // interní testy
            static byte EEPROM_I2C_address = 0xA0;    //I2C adresa EEPROM paměti na módulu
            /// <summary>
            /// Offsets of the four blocks written by IKL_2V_MIN and read by EEPROM_B_03A_RD; each
            /// serialized block must fit in the gap before the next one (56, 16 and 8 bytes for the
            /// first three), or the following write overwrites its end.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            static byte EEPROM_ADDR_T_BATT = 56;
            static byte EEPROM_ADDR_T_BATT_DURATION = 72;
            static byte EEPROM_ADDR_T_BATT_CONST = 80;

            /// <summary>
        /// d_baterie_alk_EVC
        /// </summary>
        public static void Parametry() {
            // The cast requires the grid to be bound to a DataTable; any other DataSource throws
            // InvalidCastException.
            DataTable dt = (DataTable)frm.grid.DataSource;
            try {
                // With the TESTUJ column visible only rows with TESTUJ = 1 are taken; when it is
                // hidden, the empty filter makes Select return every row.
                DataRow[] dr = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                // With nothing selected the tester is never opened, yet the finally block still
                // calls Tester_Close on this path.
                if (dr == null || dr.Length.Equals(0)) return;
                Tester_Open("PPZ332", 10);
                foreach (DataRow i in dr) {
                    string beh = i["PARAMETR"].ToString();
                    // Rows without a parameter name, or for which Namereno already returns text,
                    // are skipped; since one call such as U_OUT_2V_MIN stores values for a whole
                    // group of names, this check keeps the method from running again for each
                    // later name of its group, provided Namereno reads back the stored value.
                    if (string.IsNullOrEmpty(beh) || !string.IsNullOrEmpty(Namereno(beh))) continue;
                    frm.Blikej_gridem(beh);
                    // Names not listed match no case, so such rows are only highlighted and
                    // nothing is measured for them.
                    switch (beh) {
                        case "POLE":
                        case "POLE_D_VYR_C":
                        case "TESTER_VYR_C":
                            Tester_identif();
                            break;

                        case "VER_DPS":
                            VER_DPS();
                            break;

                        case "IKL_2V_MIN":
                        case "IKL_2V_MAX":
                        // The write row maps to IKL_2V_MIN because that method performs the EEPROM
                        // write right after its current reading.
                        case "EEPROM_B_03A_WR":
                            IKL_2V_MIN();
                            break;
                        // The read check is dispatched on its own, which is why EEPROM_B_03A_RD
                        // repeats the power-up steps itself.
                        case "EEPROM_B_03A_RD":
                            EEPROM_B_03A_RD();
                            break;
                        case "U_OUT_2V_MIN":
                        case "U_OUT_2V_MAX":
                        case "U_OUT_3V_MIN":
                        case "U_OUT_3V_MAX":
                        case "U_OUT_2V_ZATEZ_MIN":
                        case "U_OUT_2V_ZATEZ_MAX":
                        case "I_2V_ZATEZ_MIN":
                        case "I_2V_ZATEZ_MAX":
                        case "R1_R4_MIN":
                        case "R1_R4_MAX":
                        case "U_Q1_MIN":
                        case "U_Q1_MAX":
                        case "U_TP9_3V_MIN":
                        case "U_TP9_3V_MAX":
                        case "U_TP13_3V_MIN":
                        case "U_TP13_3V_MAX":
                        case "U_TP9_1V_MIN":
                        case "U_TP9_1V_MAX":
                        case "U_TP13_1V_MIN":
                        case "U_TP13_1V_MAX":
                        case "U_TP9_2V_MIN":
                        case "U_TP9_2V_MAX":
                        case "U_TP13_2V_MIN":
                        case "U_TP13_2V_MAX":
                            // One call measures all 24 names above, in a fixed order.
                            U_OUT_2V_MIN();
                            break;
                    }
                }
            } finally {
                // Runs even when a test throws, so the tester connection is released.
                Tester_Close();
            }
        }


        /// <summary>
        /// Same rest state as in the LTE tests: BIN outputs off, source at zero, MUX6 on CH3 and
        /// every other MUX open, DMUX cleared, then a 200 ms pause.
        /// </summary>
        private static void OdpojSignal() {
            BINNastav(0);
            ZNastav(0, 0);
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
            wait.ms(200);
        }
        //5
        private static void IKL_2V_MIN() {
            string p = nameof(IKL_2V_MIN);
            // Starts with all routing open, applies the (2, 2) source setting with PIN0 pulsed on
            // for one second, then moves to (3, 3) and re-enables PIN0 before the current reading.
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            ZNastav(2, 2);
            wait.ms(100);
            BINNastav(BINPIN.PIN0, true); //vybuzovak
            wait.ms(1000);
            BINNastav(BINPIN.PIN0, false);
            wait.ms(100);
            ZNastav(3, 3);
            BINNastav(BINPIN.PIN0, true); //vybuzovak
            MNastav(MERVST.CTENI_PROUDU_mA, 0);
            wait.ms(1000);
            // CekejNaInterval returns the current reading through Umereno; that single value goes
            // to both IKL_2V_MIN and IKL_2V_MAX.
            CekejNaInterval(p, out double Umereno, 1, 100, 5000, 500);

            frm.Uloz_do_table(p, Umereno.ToString(), 1);
            frm.Uloz_do_table("IKL_2V_MAX", Umereno.ToString(), 1);
            // The battery, duration and constant blocks are written as the PO_LAKU template
            // constructs them; only serialNo and PCBver are set before serialization.
            WRITE_M24C01 wmem = new WRITE_M24C01(TYP_MODULE_INFO.PO_LAKU); //testovaný modul je PO_LAKU
            byte[] ppole;
            ppole = new byte[wmem.moduleInfo.GetStructSize()];
            p = "EEPROM_B_03A_WR";// eeprom zapsat
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
            //3.3V na ref,24C01
            wait.ms(500);
            // Empty or non-numeric text makes Convert.ToUInt32 throw here, before any block is
            // written.
            wmem.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
            wmem.moduleInfo.PCBver = HeliosVER_DPS();
            ppole = wmem.moduleInfo.Serialize();
            //uživatelský prostor
            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ppole, 4);
            ppole = wmem.battery.Serialize();
            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ppole, 4);
            ppole = wmem.batteryDuration.Serialize();
            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ppole, 4);
            ppole = wmem.batteryConst.Serialize();
            ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ppole, 4);
            frm.Uloz_do_table(p, "OK");
            OdpojSignal();

        }
        //6
        private static void EEPROM_B_03A_RD() {
            string p = nameof(EEPROM_B_03A_RD);
            // Repeats the power-up from IKL_2V_MIN so the read can run on its own, then adds MUX0
            // CH4 to the EEPROM routing.
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.NC, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
            ZNastav(2, 2);
            wait.ms(100);
            BINNastav(BINPIN.PIN0, true);
            wait.ms(1000);
            BINNastav(BINPIN.PIN0, false);
            wait.ms(100);
            ZNastav(3, 3);
            BINNastav(BINPIN.PIN0, true); //vybuzovak
            MNastav(MERVST.CTENI_PROUDU_mA, 0);
            wait.ms(1000);
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.CH2, MUX3.CH1, MUX4.NC, MUX5.NC, MUX6.CH2, MUX7.NC);
            DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
            wait.ms(100);
            // wmem is the expected image and rmem the one filled from the chip; both start from
            // the same PO_LAKU template, so the battery blocks match only if the chip holds the
            // template values.
            WRITE_M24C01 wmem = new WRITE_M24C01(TYP_MODULE_INFO.PO_LAKU); //testovaný modul je PO_LAKU
            WRITE_M24C01 rmem = new WRITE_M24C01(TYP_MODULE_INFO.PO_LAKU); //testovaný modul je PO_LAKU
            byte[] ppole;
            ppole = new byte[rmem.moduleInfo.GetStructSize()];
            wmem.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
            wmem.moduleInfo.PCBver = HeliosVER_DPS();
            //uživatelský prostor
            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref ppole, rmem.moduleInfo.GetStructSize(), 4);
            rmem.moduleInfo.Deserialize(ppole);
            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref ppole, rmem.battery.GetStructSize(), 4);
            rmem.battery.Deserialize(ppole);
            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref ppole, rmem.batteryDuration.GetStructSize(), 4);
            rmem.batteryDuration.Deserialize(ppole);
            CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref ppole, rmem.batteryConst.GetStructSize(), 4);
            rmem.batteryConst.Deserialize(ppole);
            //ověří EEPROM
            wmem.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
            wmem.moduleInfo.PCBver = HeliosVER_DPS();
            // The expected serial comes from the form at read time and PCBver from a fresh
            // HeliosVER_DPS call, so a changed production number or board version since the write
            // gives ERR.
            frm.Uloz_do_table(p, wmem.IsEqual(rmem) ? "OK" : "ERR");
            OdpojSignal();

        }
        //7
        private static void U_OUT_2V_MIN() {
            // Each step sets routing, source and meter range, waits to settle and stores one
            // reading; the order matters because the load current kept in Utt is reused by the
            // R1_R4 step.
            string p = nameof(U_OUT_2V_MIN);
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
            ZNastav(2, 2);
            BINNastav(BINPIN.PIN0, true);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(1000);
            MCti(out double Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_OUT_2V_MAX", Umereno.ToString(), 2);

            p = "U_OUT_3V_MIN";
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
            ZNastav(3, 3);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(1000);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_OUT_3V_MAX", Umereno.ToString(), 2);
            // Same routing and source as the first 2 V step, taken again after the 3 V reading.
            p = "U_OUT_2V_ZATEZ_MIN";
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);
            ZNastav(2, 2); // hodnoty ze zdroje musí být stejné
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(1000);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_OUT_2V_ZATEZ_MAX", Umereno.ToString(), 2);
            p = "I_2V_ZATEZ_MIN"; // zatěžovací proud
            BINNastav(BINPIN.PIN3, true);
            MNastav(MERVST.CTENI_PROUDU_mA, 0);
            wait.ms(2000);
            MCti(out Umereno);
            // Utt keeps the load current in mA for the R1_R4 division; PIN3 stays on through the
            // R1_R4 and U_Q1 steps.
            double Utt = Umereno;
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("I_2V_ZATEZ_MAX", Umereno.ToString(), 2);
            p = "R1_R4_MIN";// R1+R4 SPŘ
            MUXNastav(MUX0.NC, MUX1.CH2, MUX2.NC, MUX3.NC, MUX4.CH3, MUX5.NC, MUX6.NC, MUX7.NC);
            DMUXNastav(0, 7, 0, 0, 7, 0, 0, 0);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(100);
            MCti(out Umereno);
            // Volts over milliamps gives kilohms: 0.5 V over 5 mA stores 0.1. A zero current
            // reading yields infinity or NaN, which is written to the grid as text.
            Umereno /= Utt;
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("R1_R4_MAX", Umereno.ToString(), 2);
            p = "U_Q1_MIN";// Q1 SPŘ
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH6, MUX3.NC, MUX4.CH2, MUX5.NC, MUX6.NC, MUX7.NC);
            DMUXNastav(0, 0, 7, 0, 7, 0, 0, 0);
            // Q1 is read on the millivolt range and stored without scaling.
            MNastav(MERVST.CTENI_NAPETI_mV, 0);
            wait.ms(100);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_Q1_MAX", Umereno.ToString(), 2);
            // The load is switched off before the TP9 and TP13 readings at several supply voltages.
            BINNastav(BINPIN.PIN3, false);
            p = "U_TP9_3V_MIN";
            // TP9 is reached through MUX2 CH3 with DMUX2 at 1, TP13 through MUX0 CH4 with DMUX0 at
            // 4; MUX6 CH3 and DMUX6 at 3 stay set for all six readings.
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH3, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 1, 0, 0, 0, 3, 0);
            ZNastav(3, 3);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP9_3V_MAX", Umereno.ToString(), 2);
            p = "U_TP13_3V_MIN";
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(4, 0, 1, 0, 0, 0, 3, 0);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP13_3V_MAX", Umereno.ToString(), 2);
            // The _1V and _2V names stand for the 1.2 and 1.7 settings; each TP9 reading is
            // followed by a TP13 reading at the same setting without touching the source.
            p = "U_TP9_1V_MIN";// Napájení 1,2V
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH3, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 1, 0, 0, 0, 3, 0);
            ZNastav(1.2, 1.2);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP9_1V_MAX", Umereno.ToString(), 2);
            p = "U_TP13_1V_MIN";// Napájení 1,2V
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(4, 0, 1, 0, 0, 0, 3, 0);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP13_1V_MAX", Umereno.ToString(), 2);
            p = "U_TP9_2V_MIN";// Napájení 1,7V
            MUXNastav(MUX0.NC, MUX1.NC, MUX2.CH3, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(0, 0, 1, 0, 0, 0, 3, 0);
            ZNastav(1.7, 1.7);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP9_2V_MAX", Umereno.ToString(), 2);
            p = "U_TP13_2V_MIN";// Napájení 1,7V
            MUXNastav(MUX0.CH4, MUX1.NC, MUX2.NC, MUX3.NC, MUX4.NC, MUX5.NC, MUX6.CH3, MUX7.NC);
            DMUXNastav(4, 0, 1, 0, 0, 0, 3, 0);
            MNastav(MERVST.CTENI_NAPETI_V, 0);
            wait.ms(200);
            MCti(out Umereno);
            frm.Uloz_do_table(p, Umereno.ToString(), 2);
            frm.Uloz_do_table("U_TP13_2V_MAX", Umereno.ToString(), 2);
            // The 1.7 setting stays applied until OdpojSignal zeroes the source.
            OdpojSignal();
        }
    }
    #endregion d_baterie_alk_EVC
}
}
