/*
 * Drives a battery-module test fixture through fixed measurement steps and records each result
 * into the result grid. A measurement step routes the multiplexers and demultiplexers, sets the
 * binary outputs and the source, selects the meter mode and waits for it to settle. It then takes
 * a single, averaged or wait-for-interval reading, and most steps store that one number under both
 * the paired MIN and MAX names. The EEPROM steps serialize a module-info table and three battery
 * tables built for a given module type and move them over I2C at fixed offsets: one writes them,
 * one reads them back and compares them with freshly built tables, and one checks only the serial
 * number against the operator's text box. For the EVC variant, Parametry walks the selected grid
 * rows, opens the tester, sends each unfilled parameter name to its step, and closes the tester in
 * a finally block.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Tester;


namespace Testovani
{
    internal static partial class Testy
    {


        /// <summary>
        /// baterie 2 až 4 pro ELCOR III
        /// </summary>
        public static partial class elcor3_baterie_2G
        {
            /// <summary>
            /// Device address shared by every EEPROM write and read below; the four table offsets
            /// that follow are all relative to this one device.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA0;
            /// <summary>
            /// Module info starts at offset 0 and the battery table at 0x38, so a serialized
            /// module-info block longer than 56 bytes would run into the battery table when
            /// written.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            /// <summary>
            /// From 0x38 to the next table at 0x48 leaves 16 bytes for the serialized battery
            /// table.
            /// </summary>
            static byte EEPROM_ADDR_T_BATT = 0x38;          // adresa tabulky baterie
            /// <summary>
            /// From 0x48 to 0x50 leaves 8 bytes for the serialized duration table; the same offsets
            /// are used for writing and for reading back, so any change must keep both paths in
            /// step.
            /// </summary>
            static byte EEPROM_ADDR_T_BATT_DURATION = 0x48; // adresa tabulky "Duration"
            static byte EEPROM_ADDR_T_BATT_CONST = 0x50;    // adresa tabulky "Const"




            /// <summary>
            /// Podrutny zkratu baterie 3V
            /// </summary>
            private static void I_ZKRAT_3V_MIN()
            {
                // The parameter name also selects the limits CekejNaInterval waits for; it is
                // reassigned to the 2 V name before the second measurement.
                string par = "I_ZKRAT_3V_MIN";

                // Starts from every multiplexer off and every demultiplexer selection at zero, so
                // no routing left by a previous step affects the current path.
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.vyp, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // The first source argument follows the 3 V label here and becomes 2.2 for the
                // second measurement, while the rest of the setup stays unchanged.
                ZNastav(3.0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                BINNastav(BINPIN.A4, true);     // BIN_BAT_TEST_ZKRAT1 ZAP
                MNastav(MERVST.IBAT, 0);           // rozsah 5mA

                // The short on A10 is switched in only after this one-second settle following
                // power-up and meter range selection.
                wait.ms(1000);

                BINNastav(BINPIN.A10, true);     // BIN_BAT_TEST_ZKRAT4 - tranzistor Q1 bezi do zkratu

                // cekej a zjisti MAXIMUM < 15mA
                CekejNaInterval(par, out double I_ZKRAT_3V, 1, 100, 5000, 200);

                // One waited-for value fills both limit rows, so the grid compares that single
                // number with both the lower and the upper bound.
                frm.Uloz_do_table(par, I_ZKRAT_3V.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_3V_MAX", I_ZKRAT_3V.ToString(), 2);

                // The short stays connected; only the source is lowered, so the second reading
                // shows the short-circuit current at reduced supply.
                par = "I_ZKRAT_2V_MIN";

                ZNastav(2.2, 0);

                // cekej a zjisti MAXIMUM < 15mA
                CekejNaInterval(par, out double I_ZKRAT_2V, 1, 100, 5000, 200);

                wait.ms(500);
                frm.Uloz_do_table(par, I_ZKRAT_2V.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_2V_MAX", I_ZKRAT_2V.ToString(), 2);

                OdpojSignal();

            }


            /// <summary>
            /// R2 Celkova spotreba obvodu min, proudovy klic J16
            /// </summary>
            private static void R2_10K_MIN()
            {

                // No source is set in this method, so the resistance is read with whatever source
                // state the preceding step left behind.
                const string par = "R2_10K_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.rixIb, MUX4.vyp, MUX5.DG2B, MUX6.vyp, MUX7.vyp);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                // Writing the whole word clears every binary output, so no relay or switch stays
                // engaged during the resistance reading.
                BINNastav(0x0000);

                MNastav(MERVST.R, Zesileni: 0);

                wait.ms(100);

                // An averaged reading is used here instead of the single MCti reads found in the
                // other steps.
                CtiPrumer(out double odpor, 100, 500);

                frm.Uloz_do_table(par, odpor.ToString(), 3);
                frm.Uloz_do_table("R2_10K_MAX", odpor.ToString(), 3);

                OdpojSignal();
            }


            private static void I_VYST_280_MIN()
            {
                string par = "I_VYST_280_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.vyp, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(3.0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                BINNastav(BINPIN.A4, true);     // BIN_BAT_TEST_ZKRAT1 ZAP
                MNastav(MERVST.IBAT, 0);           // rozsah 5mA

                wait.ms(1000);

                // A9 is enabled only after the one-second settle, and it stays on through all four
                // readings of this method because no later line clears it.
                BINNastav(BINPIN.A9, true);     // BIN_BAT_TEST_BAT ZAP - tranzistor Q1 bezi zatizit baterii odporem Rx

                // The first reading is kept in U_BAT as the divisor for the three readings that
                // follow.
                MCti(out double I_OUT280);
                // If this reading is 0, each later division yields Infinity or NaN, and that text
                // is what gets stored.
                double U_BAT = I_OUT280;

                frm.Uloz_do_table(par, I_OUT280.ToString(), 3);
                frm.Uloz_do_table("I_VYST_280_MAX", I_OUT280.ToString(), 3);

                // zmerit nad 120 Ohm
                par = "R1_MIN";

                // Only the routing and meter mode change here; the binary outputs and source from
                // the first reading stay active.
                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(7, 0, 0, 3, 0, 0, 2, 0);

                MNastav(MERVST.UB, 0);

                MCti(out I_OUT280);
                // Stores the magnitude of the ratio to the first reading, e.g. a reading of -0.5
                // against a first reading of 2.0 gives 0.25.
                I_OUT280 = Math.Abs(I_OUT280 / U_BAT);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 3);
                frm.Uloz_do_table("R1_MAX", I_OUT280.ToString(), 3);

                // zmerit na F1
                par = "F1_MIN";

                // Same ratio scheme as the previous block, with the meter moved to the rixF path
                // on MUX3 and selection 3 on MUX6.
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.rixF, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(0, 0, 0, 3, 0, 0, 3, 0);

                MNastav(MERVST.UB, 0);

                MCti(out I_OUT280);
                I_OUT280 = Math.Abs(I_OUT280 / U_BAT);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 3);
                frm.Uloz_do_table("F1_MAX", I_OUT280.ToString(), 3);

                // zmerit na Q1
                par = "Q1_MIN";

                MUXNastav(MUX0.rix2, MUX1.vyp, MUX2.vyp, MUX3.rixIb, MUX4.vyp, MUX5.vyp, MUX6.vyp, MUX7.vyp);
                DMUXNastav(4, 0, 0, 3, 0, 0, 0, 0);

                // A separate meter mode is used for this point, while the value is still divided
                // by the first reading like the two before it.
                MNastav(MERVST.RQ1, 0);

                MCti(out I_OUT280);
                I_OUT280 = Math.Abs(I_OUT280 / U_BAT);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 3);
                frm.Uloz_do_table("Q1_MAX", I_OUT280.ToString(), 3);

                OdpojSignal();
            }

            /// <summary>
            /// D1 obvod, proudovy klic J1
            /// </summary>
            private static void D1_MIN()
            {
                string par = "D1_MIN";

                // D1 and D2 share this routing; the only differences between them are the MUX2
                // demultiplexer selection (0 here, 1 in D2) and the binary pin A1 versus A3.
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.rixDB, MUX3.vyp, MUX4.rix5, MUX5.vyp, MUX6.vyp, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);

                ZNastav(3.0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                BINNastav(BINPIN.A1, true);     // J1 Obvod EDT ZAP
                MNastav(MERVST.UB, 0);

                wait.ms(1000);

                // A9 is switched on after the one-second settle, and a further 500 ms passes
                // before waiting for the value to fall within its limits.
                BINNastav(BINPIN.A9, true);

                wait.ms(500);

                // cekej a zjisti MAXIMUM < mA
                CekejNaInterval(par, out double D1_MA, 1, 100, 5000, 200);

                frm.Uloz_do_table(par, D1_MA.ToString(), 1);
                frm.Uloz_do_table("D1_MAX", D1_MA.ToString(), 1);

                OdpojSignal();

            }

            /// <summary>
            /// D2 obvod, proudovy klic J11
            /// </summary>
            private static void D2_MIN()
            {
                string par = "D2_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.rixDB, MUX3.vyp, MUX4.rix5, MUX5.vyp, MUX6.vyp, MUX7.vyp);
                // Selection 1 on the third demultiplexer is what moves this reading onto the D2
                // path compared with D1.
                DMUXNastav(0, 0, 1, 0, 7, 0, 0, 0);

                ZNastav(3.0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                BINNastav(BINPIN.A3, true);     // J11 Obvod EDT inicializace ZAP
                MNastav(MERVST.UB, 0);

                wait.ms(1000);

                BINNastav(BINPIN.A9, true);

                wait.ms(500);

                // cekej a zjisti MAXIMUM < mA
                CekejNaInterval(par, out double D2_MA, 1, 100, 5000, 200);

                frm.Uloz_do_table(par, D2_MA.ToString(), 1);
                frm.Uloz_do_table("D2_MAX", D2_MA.ToString(), 1);

                OdpojSignal();

            }


            /// <summary>
            /// Baterie napětí a úbytky napětí v obvodu
            /// </summary>
            private static void BAT_VBAT_MIN()
            {
                string par = "BAT_VBAT_MIN";

                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                // Both source arguments are zero, so this voltage comes from the unit's own supply
                // and not from the fixture's source.
                ZNastav(0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                MNastav(MERVST.UB, 0);                       // U

                wait.ms(1000);

                // One variable carries all four readings; each block overwrites it before it is
                // stored.
                double U_DPS;
                MCti(out U_DPS);

                frm.Uloz_do_table(par, U_DPS.ToString(), 3);
                frm.Uloz_do_table("BAT_VBAT_MAX", U_DPS.ToString(), 3);

                // ---------1----------
                par = "BAT_IZAT_MIN";

                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(7, 0, 0, 0, 0, 0, 2, 0);

                // A9 is added while A0 stays on, so this and the later blocks in the method run
                // with both outputs active.
                BINNastav(BINPIN.A9, true);
                MNastav(MERVST.UB, 0);       // U

                wait.ms(1000);

                MCti(out U_DPS);
                // The reading is scaled by ten before storing, e.g. 0.123 is recorded as 1.23.
                U_DPS *= 10;

                frm.Uloz_do_table(par, U_DPS.ToString(), 2);
                frm.Uloz_do_table("BAT_IZAT_MAX", U_DPS.ToString(), 2);

                // ---------2----------  
                par = "BAT_UZAT_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.rix7, MUX7.DG2A);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 0);

                MNastav(MERVST.UB, 0);     // U
                // The source is set to zero again after the meter switch; the binary outputs from
                // the previous block are left unchanged.
                ZNastav(0, 0);

                wait.ms(100);

                MCti(out U_DPS);

                frm.Uloz_do_table(par, U_DPS.ToString(), 2);
                frm.Uloz_do_table("BAT_UZAT_MAX", U_DPS.ToString(), 2);

                // ---------3----------
                par = "BAT_UD2_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.rixDB, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                // Same routing as BAT_UD1_MIN except selection 1 on the third demultiplexer in
                // place of 0.
                DMUXNastav(0, 0, 1, 0, 0, 0, 4, 0);

                MNastav(MERVST.UB, 0);
                wait.ms(100);

                MCti(out U_DPS);

                frm.Uloz_do_table(par, U_DPS.ToString(), 2);
                frm.Uloz_do_table("BAT_UD2_MAX", U_DPS.ToString(), 2);

                OdpojSignal();
            }


            /// <summary>
            /// Both A0 and A9 are switched on together and read after a one-second settle; no
            /// source value is set in this method.
            /// </summary>
            private static void BAT_UD1_MIN()
            {
                string par = "BAT_UD1_MIN";

                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.rixDB, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                MNastav(MERVST.UB, 0);

                BINNastav(BINPIN.A0, true);
                BINNastav(BINPIN.A9, true);

                wait.ms(1000);

                MCti(out double U_DPS);

                frm.Uloz_do_table(par, U_DPS.ToString(), 2);
                frm.Uloz_do_table("BAT_UD1_MAX", U_DPS.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Uses the same routing, source and output setup as the first block of BAT_VBAT_MIN,
            /// but stores its value under the HB_03 names.
            /// </summary>
            private static void HB_03_VBAT_MIN()
            {
                string par = "HB_03_VBAT_MIN";

                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(0, 0);

                BINNastav(BINPIN.A0, true);                     // A0 ZAP
                MNastav(MERVST.UB, 0);                       // U

                wait.ms(1000);

                MCti(out double U_DPS);

                frm.Uloz_do_table(par, U_DPS.ToString(), 3);
                frm.Uloz_do_table("HB_03_VBAT_MAX", U_DPS.ToString(), 3);

                OdpojSignal();
            }


            /// <summary>
            /// Zapis tabulek do EPROM 
            /// </summary>
            /// <param name="typ_modulu">pro ktery typ modulu zapisujeme, protože máme společnou tabulku</param>
            private static void EEPROM(TYP_MODULE_INFO typ_modulu, string parametr)
            {
                // The table contents come from the constructor for the given module type; only the
                // serial number and PCB version are filled in below.
                var tbl = new EEPROM.WRITE_M24C01(typ_modulu);

                // This allocation is replaced by the array from Serialize before any write, so its
                // size does not limit what is written.
                byte[] dataByte = new byte[tbl.moduleInfo.GetStructSize()];

                // nastav Multimeter pro kontrolu napeti
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.DG2B, MUX3.DG2A, MUX4.vyp, MUX5.vyp, MUX6.DG2A, MUX7.vyp);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                // The whole word is written, so only bit 0x0010 stays set and all other outputs
                // are cleared before A0 may be added.
                BINNastav(0x0010);            // BIN_BAT_TEST_ZKRAT1
                // Only the HB_03 and HB_03D parameter names turn on A0 in addition.
                if (parametr == "EEPROM_HB_03" || parametr == "EEPROM_HB_03D")
                {
                    BINNastav(BINPIN.A0, true);         // A0 ZAP
                }
                MNastav(MERVST.IBAT, 0);

                // Only the EEPROM_B_03 name gets 3 as the first source argument; every other name
                // gets 0, while the second argument is 3 in all cases.
                ZNastav(parametr == "EEPROM_B_03" ? 3 : 0, 3);

                wait.ms(5);

                // Convert.ToUInt32 throws on empty, non-numeric or out-of-range text (above
                // 4294967295); this happens before any write, so the chip is left untouched and
                // the disconnect below is skipped.
                tbl.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                tbl.moduleInfo.PCBver = HeliosVER_DPS();
                dataByte = tbl.moduleInfo.Serialize();
                // Module info is written first, followed by the battery, duration and constants
                // tables, each at its own fixed offset.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, dataByte, 4);

                dataByte = tbl.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, dataByte, 4);

                dataByte = tbl.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, dataByte, 4);

                dataByte = tbl.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, dataByte, 4);

                // OK here only means the four write calls returned; the contents are compared
                // separately by EEPROM_TEST.
                frm.Uloz_do_table(parametr, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Kontrola tabulek v EPROM
            /// </summary>
            /// <param name="typ_modulu">pro ktery typ modulu kontrolujeme, protože máme společnou tabulku</param>
            private static void EEPROM_TEST(TYP_MODULE_INFO typ_modulu, string parametr)
            {
                // tbl holds the expected tables built for the module type, and tblEEPROM is
                // overwritten with what is read back from the chip.
                var tbl = new EEPROM.WRITE_M24C01(typ_modulu);
                var tblEEPROM = new EEPROM.WRITE_M24C01(typ_modulu);

                byte[] dataByte = new byte[tblEEPROM.moduleInfo.GetStructSize()];

                // nastav Multimeter pro kontrolu napeti
                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.DG2B, MUX3.DG2A, MUX4.vyp, MUX5.vyp, MUX6.DG2A, MUX7.vyp);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                // All outputs are cleared before A0 may be added for the HB_03 variants, so the
                // short-circuit bit set by the write step is not present here.
                BINNastav(0x0000);
                if (parametr == "EEPROM_HB_03_TEST" || parametr == "EEPROM_HB_03D_TEST")
                {
                    BINNastav(BINPIN.A0, true);         // A0 ZAP
                }
                MNastav(MERVST.UB, 0);                       // U

                ZNastav(0, 3);

                wait.ms(5);

                // If this check fails, the fixed name EEPROM_TEST is marked ERR, not the passed
                // parameter, and the throw skips the reads and the disconnect.
                if (!NecteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO))
                {
                    frm.Uloz_do_table("EEPROM_TEST", "ERR");
                    throw new Exception("EEPROM odpovída na více adres");
                }
                // Serial number and PCB version are set on the expected table so the comparison
                // also covers them.
                tbl.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                tbl.moduleInfo.PCBver = HeliosVER_DPS();
                // Each read requests the size of its own table from GetStructSize, while the same
                // buffer variable is passed to all four reads.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataByte, tblEEPROM.moduleInfo.GetStructSize(), 4);
                tblEEPROM.moduleInfo.Deserialize(dataByte);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref dataByte, tblEEPROM.battery.GetStructSize(), 4);
                tblEEPROM.battery.Deserialize(dataByte);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref dataByte, tblEEPROM.batteryDuration.GetStructSize(), 4);
                tblEEPROM.batteryDuration.Deserialize(dataByte);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref dataByte, tblEEPROM.batteryConst.GetStructSize(), 4);
                tblEEPROM.batteryConst.Deserialize(dataByte);

                // A mismatch only records ERR and the method then continues to disconnect, unlike
                // EEPROM_VYR_C, which throws.
                frm.Uloz_do_table(parametr, tbl.IsEqual(tblEEPROM) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Reads back only the module-info table and checks its serial number; the other three
            /// tables are not read.
            /// </summary>
            private static void EEPROM_VYR_C(TYP_MODULE_INFO typ_modulu, string parametr)
            {
                var tbl = new EEPROM.WRITE_M24C01(typ_modulu);

                byte[] dataByte = new byte[tbl.moduleInfo.GetStructSize()];

                // nastav Multimeter pro kontrolu napeti
                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.DG2B, MUX3.DG2A, MUX4.vyp, MUX5.vyp, MUX6.DG2A, MUX7.vyp);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                BINNastav(0x0000);
                if (parametr == "EEPROM_HB_03_VYR_C" || parametr == "EEPROM_HB_03D_VYR_C")
                {
                    BINNastav(BINPIN.A0, true);         // A0 ZAP
                }
                MNastav(MERVST.UB, 0);                       // U

                ZNastav(0, 3);

                // Waits 500 ms after power-up before reading, compared with 5 ms in the write and
                // compare steps.
                wait.ms(500);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataByte, tbl.moduleInfo.GetStructSize(), 4);
                tbl.moduleInfo.Deserialize(dataByte);

                string txtTmp = tbl.moduleInfo.serialNo.ToString();

                // The entered serial is parsed the same way as when it is written, so leading zeros
                // or surrounding spaces in the text box still give OK for the same number.
                frm.Uloz_do_table(parametr, txtTmp.Equals(Convert.ToUInt32(frm.txtVyrC.Text).ToString()) ? "OK" : "ERR");

                // Stav checks the result just recorded; on ERR the exception stops the test and
                // the disconnect below is skipped.
                if (!Stav(parametr)) throw new Exception("Nesouhlasí VYR_C, nelze pokračovat v testu");

                OdpojSignal();
            }

        }


        /// <summary>
        /// baterie EVC pro ELCOR simple
        /// </summary>
        public static partial class elcor3_baterie_EVC
        {
            /// <summary>
            /// Runs the selected EVC parameters in grid order; one call can fill several rows, and
            /// the rows it fills are skipped later in the loop.
            /// </summary>
            public static void Parametry()
            {
                // A DataSource that is not a DataTable throws here, before the try block, so the
                // tester is neither opened nor closed.
                var table = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken; when
                    // it is hidden, no filter is applied and every row is taken.
                    var rows = table.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");

                    // Returning inside the try still runs the finally, so Tester_Close is called
                    // even though Tester_Open was not reached.
                    if (rows == null || rows.Length.Equals(0)) return;

                    // otevři tester, pokud náhodou nebyl otevřen
                    Tester_Open("PPZ307", pokusy: 10);

                    foreach (DataRow row in rows)
                    {
                        string state_name = row["PARAMETR"].ToString();

                        // Rows with no name, or with a measured value already present, are
                        // skipped; this is what stops a shared method from running again for its
                        // partner MIN or MAX row.
                        if (string.IsNullOrEmpty(state_name) || !string.IsNullOrEmpty(Namereno(state_name))) continue;

                        // Highlights the row being worked on before its method runs.
                        frm.Blikej_gridem(state_name);

                        // Several MIN and MAX names point to one method, which records all of its
                        // values at once. After that, the check above skips the rows that
                        // are already filled.
                        switch (state_name)
                        {
                            // Names that match no case are passed over silently and their rows
                            // stay unmeasured.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif(); break;
                            case "VER_DPS":
                                VER_DPS(); break;
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA(); break;
                            case "KALIBZ0P_3V6":
                            case "IKL_MIN":
                            case "IKL_MAX":
                            case "U_BAT_MIN":
                            case "U_BAT_MAX":
                                KALIBZ0P_3V6(); break;
                            case "EEPROM_WR":
                                EEPROM_WR(); break;
                            case "KALIBZ0P_3V6_II":
                            case "I_ZKRAT_3V6_MIN":
                            case "I_ZKRAT_3V6_MAX":
                            case "I_ZKRAT_2V5_MIN":
                            case "I_ZKRAT_2V5_MAX":
                            case "I_ZKRAT_Q1_MIN":
                            case "I_ZKRAT_Q1_MAX":
                            case "I_ZKRAT_Q2_MIN":
                            case "I_ZKRAT_Q2_MAX":
                            case "I_ZKRAT_Q3_MIN":
                            case "I_ZKRAT_Q3_MAX":
                                KALIBZ0P_3V6_II(); break;
                            case "KALIBZ0P_3V6_III":
                            case "I_ZATEZ_MIN":
                            case "I_ZATEZ_MAX":
                            case "R1_R2_MIN":
                            case "R1_R2_MAX":
                            case "Q1_Q2_Q3_MIN":
                            case "Q1_Q2_Q3_MAX":
                            case "U_BAT_Z_MIN":
                            case "U_BAT_Z_MAX":
                                KALIBZ0P_3V6_III(); break;
                            case "EEPROM_RD":
                                EEPROM_RD(); break;
                            case "U_BAT2_MIN":
                            case "U_BAT2_MAX":
                            case "I_ZAT2_MIN":
                            case "I_ZAT2_MAX":
                            case "U_BAT2_Z_MIN":
                            case "U_BAT2_Z_MAX":
                            case "U_BAT2_J5_MIN":
                            case "U_BAT2_J5_MAX":
                            case "I_ZKRAT2_MIN":
                            case "I_ZKRAT2_MAX":
                                U_BAT2_MIN(); break;
                            case "B_03_U_MIN":
                            case "B_03_U_MAX":
                            case "B_03_U_ZAT_MIN":
                            case "B_03_U_ZAT_MAX":
                                B_03_U_MIN(); break;
                            case "B_03_EEPROM_WR":
                                B_03_EEPROM_WR(); break;
                            case "B_03_EEPROM_RD":
                                B_03_EPROM_RD(); break;
                            case "VYR_C_TEST":
                                VYR_C_TEST(); break;
                        }

                    }
                }
                finally
                {
                    // Runs on normal end, early return or any exception thrown by a step, so the
                    // tester is closed on every path out of the loop.
                    Tester_Close();
                }
            }

            static void OdpojSignal()
            {
                // Binary outputs are cleared first, then the source is zeroed, and only after that
                // is the routing reset.
                BINNastav((ushort)0x0000);
                ZNastav(0, 0);
                // The idle routing keeps MUX6 at DG2B instead of switching it off like the other
                // multiplexers.
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause after disconnecting keeps the next step from switching before
                // the fixture has dropped its outputs.
                wait.ms(200);
            }

            /// <summary>
            /// Kontrola výrobního čísla v EEPROM
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string par = "KONT_VYR_CISLA";

                // The module type comes from casting OPERACE_TEST_MODULU, so this check follows
                // whatever type that value currently names.
                var tbl = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);

                byte[] dataByte = new byte[tbl.moduleInfo.GetStructSize()];

                // nastav Multimeter pro kontrolu napeti
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.DG2B, MUX3.DG2A, MUX4.vyp, MUX5.vyp, MUX6.DG2A, MUX7.vyp);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                BINNastav(BINPIN.A4, true);             // BIN_BAT_TEST_ZKRAT1 ZAP
                BINNastav(BINPIN.A10, true);            // BIN_BAT_TEST_ZKRAT4 - tranzistor Q1 bezi do zkratu
                // Both source arguments are 3.6 here, while the short-circuit outputs A4 and A10
                // are on.
                ZNastav(3.6, 3.6);

                wait.ms(1000);

                // The read length is the buffer length, which was taken from the module-info size
                // above.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref dataByte, dataByte.Length, 4);
                tbl.moduleInfo.Deserialize(dataByte);
                // The serial number is compared as a number, so leading zeros in the text box
                // still match; text that cannot be parsed throws instead of recording ERR.
                frm.Uloz_do_table(par, tbl.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // Throwing here leaves through the caller's finally, which closes the tester; the
                // disconnect below does not run.
                if (!Stav(par)) throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();
            }


            /// <summary>
            /// Kalibrovani nuly a zjištění IKL a UBAT
            /// </summary>
            private static void KALIBZ0P_3V6()
            {
                string par = "KALIBZ0P_3V6";

                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.vyp, MUX7.DG2A);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(3.6, 0);

                BINNastav(BINPIN.A4, true);             // BIN_BAT_TEST_ZKRAT1 ZAP
                BINNastav(BINPIN.A10, true);            // BIN_BAT_TEST_ZKRAT4

                MNastav(MERVST.UB, 0);
                wait.ms(1000);

                // The calibration result is stored only under the calibration name, with no
                // MIN/MAX pair.
                double I_OUT280 = KalibZ0q(3.6, 0.2);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 2);

                par = "IKL_MIN";

                // The routing switches to DG2B on MUX6 to measure current, while the calibration
                // above used DG2A on MUX7.
                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.DG2B, MUX7.vyp);//Kontrola proudu
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.IBAT, Zesileni: 0);

                // The second source argument is raised to 3.6 for the current measurement, after
                // the calibration ran with 0.
                ZNastav(3.6, 3.6);

                wait.ms(1000);

                // The wait uses 3000 and 500 as its last two arguments, compared with 5000 and 200
                // in the short-circuit steps.
                CekejNaInterval(par, out I_OUT280, 1, 100, 3000, 500);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 2);
                frm.Uloz_do_table("IKL_MAX", I_OUT280.ToString(), 2);

                par = "U_BAT_MIN";
                // Returns to the calibration routing on MUX7 to read the voltage while the source
                // stays at 3.6/3.6.
                MUXNastav(MUX0.rix1, MUX1.vyp, MUX2.vyp, MUX3.vyp, MUX4.vyp, MUX5.vyp, MUX6.vyp, MUX7.DG2A);//Kontrola napeti
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MNastav(MERVST.UB, 0);

                wait.ms(100);

                MCti(out I_OUT280);

                frm.Uloz_do_table(par, I_OUT280.ToString(), 2);
                frm.Uloz_do_table("U_BAT_MAX", I_OUT280.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Aktualizuje tabulku spotreby, test EPDS102
            /// </summary>
            private static void SpotrebaUprav()
            {
                string par = "SPOTREBA";

                // The table object provides the layout for Deserialize; its own battery values are
                // replaced by the data read from the chip.
                var tbl = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_TEST_MODULU);

                byte[] dataByte = new byte[tbl.moduleInfo.GetStructSize()];

                // nastav Multimeter pro kontrolu napeti
                MUXNastav(MUX0.vyp, MUX1.vyp, MUX2.DG2B, MUX3.DG2A, MUX4.vyp, MUX5.vyp, MUX6.DG2A, MUX7.vyp);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                BINNastav(BINPIN.A10, true);            // BIN_BAT_TEST_ZKRAT4
                ZNastav(0, 3.6);

                wait.ms(200);

                // Read-modify-write: the battery table read from the chip is changed and written
                // back to the same offset.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref dataByte, tbl.battery.GetStructSize(), 4);
                tbl.battery.Deserialize(dataByte);
                // Each run subtracts 655 again from what is stored, so running this step twice
                // lowers the value by 1310 in total.
                tbl.battery.Spotreba -= 655;   // pro testy je nutné snížit spotřebu aku o 655
                dataByte = tbl.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, dataByte, 4);
                // OK is recorded once the write returns; the new value is not read back.
                frm.Uloz_do_table(par, "OK", 2);

                OdpojSignal();
            }
        }

    }
}
