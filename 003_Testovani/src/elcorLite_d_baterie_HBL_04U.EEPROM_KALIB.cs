/*
 * Runs production test steps for a battery module and for part of an LTE module, driving the
 * tester and recording results into the grid behind frm. Each HBL_04U step follows the same
 * pattern. It routes signals with MUXNastav and DMUXNastav, sets the supply with ZNastav and
 * switches outputs with BINNastav. It then waits for the circuit to settle, reads the meter or the
 * module's EEPROM over I2C, stores the value with frm.Uloz_do_table and ends with OdpojSignal. The
 * EEPROM steps share fixed block offsets and build a WRITE_M24C01 image from the serial number in
 * frm.txtVyrC and the PCB version, so the read and serial-number checks can only pass after the
 * write step has run. The LTE class's Parametry walks the selected grid rows, dispatches each to
 * its test method and closes the tester in a finally block.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Ciselniky;

using System.Data;
using EEPROM;

namespace Testovani
{
    internal static partial class Testy
    {

        #region HBL_04U

        /// <summary>
        /// elcorLite_d_baterie_HBL_04U
        /// </summary>
        public static partial class elcorLite_d_baterie_HBL_04U
        {
            /// <summary>
            /// I2C device address passed to every CteniI2C and ZapisI2C call here; the offsets
            /// below are addresses inside that device.
            /// </summary>
            static byte EEPROM_I2C_address = 0xA0;
            /// <summary>
            /// Start offsets of the four EEPROM blocks. The gaps between them are 56 bytes (0x00 to
            /// 0x38), 16 bytes (0x38 to 0x48) and 8 bytes (0x48 to 0x50), so the serialized module
            /// info, battery and battery-duration blocks each have to fit their gap or a write
            /// would run into the following block.
            /// </summary>
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            static byte EEPROM_ADDR_T_BATT = 0x38;
            static byte EEPROM_ADDR_T_BATT_DURATION = 0x48;
            static byte EEPROM_ADDR_T_BATT_CONST = 0x50;

            /// <summary>
            /// Closes every HBL_04U step. It clears the binary outputs, sets both ZNastav values to
            /// zero, parks all multiplexers except MUX6 on Z1_UBAT and all DMUX selectors at 0,
            /// then logs the power-off and pauses 200 ms so the next step starts from a known
            /// state.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Checks that the serial number stored in the module-info block equals the one typed
            /// by the operator. The module is powered in the same order as in the EEPROM steps, the
            /// block is read from offset 0x00 and deserialized, and the row gets OK or ERR.
            /// Convert.ToUInt32 throws for empty or non-numeric text and for values above
            /// 4294967295, so such input aborts the step before a verdict is stored.
            /// </summary>
            static void KONT_VYR_CISLA()
            {
                string strNazevMereni = "KONT_VYR_CISLA";

                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Degradace);
                // Buffer sized from the module-info struct so the read below fetches exactly that
                // block.
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                // Routes the I2C clock and data lines to the tester; every EEPROM step in this
                // file uses this same MUX/DMUX setup.
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.I2C_SCL, Tester.MUX3.I2C_SDA, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.I2C_DATA, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(7.2, 0);

                // Power-up order shared by the EEPROM steps and Iklid_7V2_MIN: Power_ON, 50 ms,
                // Edit_povoleny, 200 ms, then the second ZNastav value raised to 3.3. The EEPROM
                // steps then wait 1 s before the first I2C transfer.
                BINNastav(Tester.BINPIN.Power_ON, true);
                wait.ms(50);

                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                wait.ms(200);

                ZNastav(7.2, 3.3);
                wait.ms(1000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                eeprom.moduleInfo.Deserialize(data);

                // kontrola
                frm.Uloz_do_table(strNazevMereni, eeprom.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // If Stav returns false for this row, the step throws instead of returning
                // normally, so a wrong serial number does not pass silently.
                if (!Stav(strNazevMereni)) throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();
            }

            /// <summary>
            /// Measures the voltage on VBAT_OUT twice: first with only Power_ON, then again after
            /// Zat_ON is switched on. Each reading is written to both the _MIN and _MAX row of its
            /// pair, so for example a reading of 3.6 fills BAT_U_BAT_MIN and BAT_U_BAT_MAX alike.
            /// </summary>
            static void BAT_U_BAT_MIN()
            {
                string strNazevMereni = "BAT_U_BAT_MIN";

                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                BINNastav(Tester.BINPIN.Power_ON, true);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(500);

                double d;
                MCti(out d);

                frm.Uloz_do_table(strNazevMereni, d.ToString(), 2);
                frm.Uloz_do_table("BAT_U_BAT_MAX", d.ToString(), 2);

                // Routing stays the same; only the Zat_ON output changes before the meter is
                // re-armed and read again.
                strNazevMereni = "BAT_U_ZAT_MIN";
                BINNastav(Tester.BINPIN.Zat_ON, true);  // pinem zapneme oddelovac baterie
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(500);

                MCti(out d);
                frm.Uloz_do_table(strNazevMereni, d.ToString(), 2);
                frm.Uloz_do_table("BAT_U_ZAT_MAX", d.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the voltage on VBAT_OUT with the 5 V supply and the Depin and Test_tester
            /// outputs on, recording it under D1_R_MIN and D1_R_MAX.
            /// </summary>
            static void D1_R_MIN()
            {
                string strNazevMereni = "D1_R_MIN";

                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.CHYBA_SIG_ZAR_BAT, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(7, 0, 7, 0, 0, 0, 0, 0);

                ZNastav(5, 0);    // nastaveni na 5V

                BINNastav(Tester.BINPIN.Power_ON, true);
                BINNastav(Tester.BINPIN.Depin, true);
                BINNastav(Tester.BINPIN.Test_tester, true);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(1000);

                double d;
                MCti(out d);

                frm.Uloz_do_table(strNazevMereni, d.ToString(), 2);
                frm.Uloz_do_table("D1_R_MAX", d.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Same measurement as D1_R_MIN but with DMUX selectors 2 and 5 and the Zat_baterie and
            /// Test_baterie outputs, giving the D2 pair.
            /// </summary>
            static void D2_R_MIN()
            {
                string strNazevMereni = "D2_R_MIN";

                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.CHYBA_SIG_ZAR_BAT, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(2, 0, 5, 0, 0, 0, 0, 0);

                ZNastav(5, 0);    // nastaveni na 5V

                BINNastav(Tester.BINPIN.Power_ON, true);
                BINNastav(Tester.BINPIN.Zat_baterie, true);
                BINNastav(Tester.BINPIN.Test_baterie, true);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(1000);

                double d;
                MCti(out d);

                frm.Uloz_do_table(strNazevMereni, d.ToString(), 2);
                frm.Uloz_do_table("D2_R_MAX", d.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Verifies the EEPROM by reading all four blocks and comparing them with an expected
            /// image assembled the same way as in EEPROM_HBL_04U_WR. zapis_eeprom holds the
            /// expected values and ctena_eeprom what the module returned. IsEqual decides between
            /// OK and ERR, and a mismatch is only recorded, not thrown.
            /// </summary>
            static void EEPROM_HBL_04U_RD()
            {
                string strNazevMereni = "EEPROM_HBL_04U_RD";

                WRITE_M24C01 zapis_eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Degradace);
                WRITE_M24C01 ctena_eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Degradace);
                // One buffer serves all four reads; each CteniI2C call is given the size of the
                // block it fetches rather than the buffer length.
                byte[] data = new byte[ctena_eeprom.moduleInfo.GetStructSize()];

                // uplne pro jistotu - připojení napájení
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.I2C_SCL, Tester.MUX3.I2C_SDA, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.I2C_DATA, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(7.2, 0);

                BINNastav(Tester.BINPIN.Power_ON, true);
                wait.ms(50);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                wait.ms(200);

                ZNastav(7.2, 3.3);
                wait.ms(1000);

                // načteme data
                zapis_eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // The expected image carries the operator's serial number and the PCB version from
                // HeliosVER_DPS, the same two values the write step sets.
                zapis_eeprom.moduleInfo.PCBver = HeliosVER_DPS();
                
                // Each block is read at its own offset and deserialized into its part of
                // ctena_eeprom before the next read reuses data.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, ctena_eeprom.moduleInfo.GetStructSize(), 4);
                ctena_eeprom.moduleInfo.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref data, ctena_eeprom.battery.GetStructSize(), 4);
                ctena_eeprom.battery.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref data, ctena_eeprom.batteryDuration.GetStructSize(), 4);
                ctena_eeprom.batteryDuration.Deserialize(data);
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref data, ctena_eeprom.batteryConst.GetStructSize(), 4);
                ctena_eeprom.batteryConst.Deserialize(data);

                frm.Uloz_do_table(strNazevMereni, zapis_eeprom.IsEqual(ctena_eeprom) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Programs the EEPROM. The module is powered in the usual order and the module-info
            /// serial number and PCB version are filled in. Module info, battery, battery duration
            /// and battery constants are then serialized and written to their offsets. The other
            /// three blocks are written with whatever values the object holds after construction
            /// for TYP_MODULE_INFO.Degradace. The row is marked OK once the writes return; the
            /// stored data are checked by EEPROM_HBL_04U_RD and KONT_VYR_CISLA.
            /// </summary>
            static void EEPROM_HBL_04U_WR()
            {
                string strNazevMereni = "EEPROM_HBL_04U_WR";

                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Degradace);
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                // uplne pro jistotu - připojení napájení
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.I2C_SCL, Tester.MUX3.I2C_SDA, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.I2C_DATA, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(7.2, 0);

                BINNastav(Tester.BINPIN.Power_ON, true);
                wait.ms(50);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                wait.ms(200);

                ZNastav(7.2, 3.3);
                wait.ms(1000);
                
                // priproavovani dat
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();

                // zapsani dat
                data = eeprom.moduleInfo.Serialize();
                // Writes go in offset order, each with the same device address and trailing
                // argument as the matching reads.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);
                
                data = eeprom.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, data, 4);

                data = eeprom.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, data, 4);

                data = eeprom.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, data, 4);

                frm.Uloz_do_table(strNazevMereni, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Measures the output current under load and several values derived from it. After 2 s
            /// at 7 V with the meter on current, Test_zat is switched on and CekejNaInterval yields
            /// the reading kept as I_VYST. The R1 and R9 resistance readings and the F1 voltage
            /// reading are divided by I_VYST, while Q1 and U_I_MAX are stored as read.
            /// </summary>
            static void I_VYST_MAX_MIN()
            {
                string strNazevMereni = "I_VYST_MAX_MIN";

                ZNastav(7, 0);
                BINNastav(Tester.BINPIN.Power_ON, true);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                MNastav(Tester.MERVST.CURENT, 0);   // nastaveni amperometru na mereni proudu pri 7V
                wait.ms(2000);  // cekani na nabiti kondenzatoru

                BINNastav(Tester.BINPIN.Test_zat, true);

                double output;
                CekejNaInterval(strNazevMereni, out output, 1, 100, 5000, 200);

                frm.Uloz_do_table(strNazevMereni, output.ToString(), 1);
                frm.Uloz_do_table("I_VYST_MAX_MAX", output.ToString(), 1);

                // Divisor for the R1, R9 and F1 results below; for example a raw reading of 0.6
                // with I_VYST = 0.3 is stored as 2.
                double I_VYST = output;

                // From here on the supply and outputs stay as set; only routing and meter mode
                // change between readings, each followed by a 100 ms settle.
                strNazevMereni = "R1_MIN";
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.CHYBA_SIG_ZAR_BAT, Tester.MUX3.Na_vstupu_D3, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_RESISTN, 0);
                double merSig;
                wait.ms(100);
                MCti(out merSig);
                merSig = merSig / I_VYST;
                frm.Uloz_do_table(strNazevMereni, merSig.ToString(), 1);
                frm.Uloz_do_table("R1_MAX", merSig.ToString(), 1);

                strNazevMereni = "R9_MIN";
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Na_vstupu_D3, Tester.MUX4.Nema, Tester.MUX5.P_D5, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(Tester.MERVST.DC_RESISTN, 0);
                wait.ms(100);
                MCti(out merSig);
                merSig = merSig / I_VYST;
                frm.Uloz_do_table(strNazevMereni, merSig.ToString(), 1);
                frm.Uloz_do_table("R9_MAX", merSig.ToString(), 1);

                strNazevMereni = "F1_MIN";
                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.P_D1, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(6, 0, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(100);
                MCti(out merSig);
                merSig = merSig / I_VYST;
                frm.Uloz_do_table(strNazevMereni, merSig.ToString(), 1);
                frm.Uloz_do_table("F1_MAX", merSig.ToString(), 1);

                strNazevMereni = "Q1_MIN";
                MUXNastav(Tester.MUX0.P_STAV_BAT, Tester.MUX1.Nema, Tester.MUX2.P_D6, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(6, 0, 0, 7, 0, 0, 0, 0);     // 7 je na BATname640
                MNastav(Tester.MERVST.DC_RESISTN, 0);
                wait.ms(100);
                MCti(out merSig);
                frm.Uloz_do_table(strNazevMereni, merSig.ToString(), 1);
                frm.Uloz_do_table("Q1_MAX", merSig.ToString(), 1);

                // namerme vystupni proud
                strNazevMereni = "U_I_MAX_MIN";
                // Voltage at P_IZAT with the load still applied, stored under the U_I_MAX pair.
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.P_IZAT, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(100);
                MCti(out merSig);

                frm.Uloz_do_table(strNazevMereni, merSig.ToString(), 2);
                frm.Uloz_do_table("U_I_MAX_MAX", merSig.ToString(), 2);

                BINNastav(Tester.BINPIN.Zat_ON, false);
                OdpojSignal();
            }

            /// <summary>
            /// Measures quiescent current. All multiplexers are parked, the supply is brought up in
            /// the EEPROM-step order, the meter is set to current, and CekejNaInterval produces the
            /// value stored under both Iklid_7V2 rows.
            /// </summary>
            static void Iklid_7V2_MIN()
            {
                string strNazevMereni = "Iklid_7V2_MIN";

                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Nema, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                ZNastav(7.2, 0);

                BINNastav(Tester.BINPIN.Power_ON, true);
                wait.ms(50);

                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                wait.ms(200);

                ZNastav(7.2, 3.3);
                MNastav(Tester.MERVST.CURENT, 0);
                wait.ms(100);

                double output;
                CekejNaInterval(strNazevMereni, out output, 1, 100, 5000, 1000);

                frm.Uloz_do_table(strNazevMereni, output.ToString(), 2);
                frm.Uloz_do_table("Iklid_7V2_MAX", output.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Runs four measurements in sequence. First, with no BIN outputs set and DMUX0 at 5,
            /// KalibZ0q(6.5, 0.2) returns the value stored under KALIBZ0P_6V5. Next comes VBAT at
            /// 6.5 V with Power_ON and Edit_povoleny, then the voltage on P_I2C_DATA for the
            /// EEPROM_U pair, and finally the current at 6 V after Edit_inic for the I_ZKRAT pair.
            /// </summary>
            static void KALIBZ0P_6V5()
            {
                string strNazevMereni = "KALIBZ0P_6V5";

                // odpojime zátěž a vypneme baterii
                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(5, 0, 0, 0, 0, 0, 0, 0);     // 5 je na D1_ZATname636d0
                // nastavime tester na 6,5V
                ZNastav(6.5, 0);                    // nastaveni na 6,5V
                                                    // namerime hodnotu
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(1000);

                // Unlike the other readings in this class, this result is stored under its _MIN
                // name only.
                double a_min = KalibZ0q(6.5, 0.2);

                // vypis prvni hodno mereni z Z2 ku zaznam
                frm.Uloz_do_table(strNazevMereni, a_min.ToString(), 2);

                // nyni namerime cinnost ochrany - nastavime spravne BIN a nastavime tester na 6,5V
                strNazevMereni = "VBAT_6V5_MIN";

                // Routing returns to VBAT_OUT with DMUX0 cleared and the two outputs switched on,
                // followed by a 2 s settle before the reading.
                MUXNastav(Tester.MUX0.VBAT_OUT, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(6.5, 0);                    // nastaveni na 6,5V
                BINNastav(Tester.BINPIN.Power_ON, true);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(2000);

                MCti(out a_min);

                frm.Uloz_do_table(strNazevMereni, a_min.ToString(), 2);
                frm.Uloz_do_table("VBAT_6V5_MAX", a_min.ToString(), 2);

                // Odpoved pak namerime EEPROM na modulu
                strNazevMereni = "EEPROM_U_MIN";
                // Only the MUX routing and meter mode change here; the supply and outputs from the
                // VBAT reading stay as they were.
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.P_I2C_DATA, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);

                MCti(out a_min);

                frm.Uloz_do_table(strNazevMereni, a_min.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", a_min.ToString(), 2);

                // namerime kratkodobe zkratovy proud - klidove parametry
                strNazevMereni = "I_ZKRAT_6V0_MIN";
                // The supply is lowered to 6 V before Edit_inic is raised; the step then waits 500
                // ms and lets CekejNaInterval settle the current reading.
                ZNastav(6, 0);
                wait.ms(100);
                BINNastav(Tester.BINPIN.Edit_inic, true);
                MNastav(Tester.MERVST.CURENT, 0);
                wait.ms(500);   // cekame na nabití daného kondenzátoru
                CekejNaInterval(strNazevMereni, out a_min, 1, 100, 1000, 100);

                frm.Uloz_do_table(strNazevMereni, a_min.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_6V0_MAX", a_min.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the comparator output P_Z3_COMPARE at 5.3 V, then at 4.7 V, then at 5.3 V
            /// again, so the three pairs record the output before, during and after the supply dip.
            /// The readings at 5.3 V get 2 s to settle and the one at 4.7 V gets 1 s.
            /// </summary>
            static void U_COMP_OFF_MIN()
            {
                string strNazevMereni = "U_COMP_OFF_MIN";

                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.P_Z3_COMPARE, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                
                ZNastav(5.3, 0);
                BINNastav(Tester.BINPIN.Power_ON, true);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);   // nastaveni na mereni
                wait.ms(2000);

                double output;
                MCti(out output);

                frm.Uloz_do_table(strNazevMereni, output.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", output.ToString(), 2);

                strNazevMereni = "U_COMP_ON_MIN";

                // MUX and DMUX are set again with identical values; only the supply level differs
                // between the three phases.
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.P_Z3_COMPARE, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                ZNastav(4.7, 0);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);   // nastaveni na mereni
                wait.ms(1000);

                MCti(out output);

                frm.Uloz_do_table(strNazevMereni, output.ToString(), 2);
                frm.Uloz_do_table("U_COMP_ON_MAX", output.ToString(), 2);

                strNazevMereni = "U_COMP_OFF2_MIN";

                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.P_Z3_COMPARE, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 0);
                ZNastav(5.3, 0);
                MNastav(Tester.MERVST.DC_VOLTAG, 0);
                wait.ms(2000);

                MCti(out output);

                frm.Uloz_do_table(strNazevMereni, output.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF2_MAX", output.ToString(), 2);

                OdpojSignal();
            }
        }
        #endregion HBL_04U

#region d_LTE_Cat1_modA
        public static partial class elcorLite_d_LTE_Cat1_modA
        {
            /// <summary>
            /// Runs the LTE module tests for the rows chosen in the grid. When the TESTUJ column is
            /// visible, only rows with TESTUJ = 1 are taken; otherwise the empty filter returns
            /// every row. An empty selection returns before Tester_Open. Once the tester is open,
            /// the finally block closes it even if a test throws.
            /// </summary>
            public static void Parametry()
            {
                DataTable TestTable = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] drVybraneRadky = TestTable.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (drVybraneRadky == null || drVybraneRadky.Length.Equals(0)) return;
                    Tester_Open("PPZ362", 10);

                    foreach (DataRow row in drVybraneRadky)
                    {
                        string strText = row["PARAMETR"].ToString();

                        // Rows with an empty name, or whose Namereno already returns a value, are
                        // skipped. Several names below map to one method, so if that method stores
                        // results for the other rows of its group, those rows are passed over on
                        // their turn rather than measured again.
                        if (string.IsNullOrEmpty(strText) || !string.IsNullOrEmpty(Namereno(strText)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(strText);
                        // Names matching no case reach default and are ignored; its continue acts
                        // like break because nothing follows the switch inside the loop.
                        switch (strText)
                        {
                            // All three identification rows are handled by a single Tester_identif
                            // call.
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "EEPROM_LTE_modA_WR":
                                EEPROM_LTE_modA_WR();
                                break;
                            case "EEPROM_LTE_modA_RD":
                                EEPROM_LTE_modA_RD();
                                break;
                            case "KALIBZ0P_7V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_7V0();
                                break;
                            case "PROG_MODEM_LTE":
                                PROG_MODEM_LTE();
                                break;
                            case "TIME_PULZ_ON_LTE_MIN":
                            case "TIME_PULZ_ON_LTE_MAX":
                            case "VDD_EXT_1V8_LTE_MIN":
                            case "VDD_EXT_1V8_LTE_MAX":
                            case "TEST_MODEM_LTE":
                            case "IVST_3V_LTE_MIN":
                            case "IVST_3V_LTE_MAX":
                            case "U_NAP38_3V_LTE_MIN":
                            case "U_NAP38_3V_LTE_MAX":
                            case "U_Q4_Q8_ON_LTE_MIN":
                            case "U_Q4_Q8_ON_LTE_MAX":
                            case "INA_I_38mA_LTE_MIN":
                            case "INA_I_38mA_LTE_MAX":
                                TIME_PULZ_ON_LTE_MIN();
                                break;
                            case "IVST_4V0_ZAT_MIN":
                            case "IVST_4V0_ZAT_MAX":
                            case "UNAP38_4V_ZAT_MIN":
                            case "UNAP38_4V_ZAT_MAX":
                            case "IVST_7V0_ZAT_MIN":
                            case "IVST_7V0_ZAT_MAX":
                            case "UNAP38_7V_ZAT_MIN":
                            case "UNAP38_7V_ZAT_MAX":
                                IVST_4V0_ZAT_MIN();
                                break;
                            case "U_TP10_7V_MIN":
                            case "U_TP10_7V_MAX":
                            case "U_UBAT_MIN":
                            case "U_UBAT_MAX":
                            case "U_TP10_EXT_PWR_MIN":
                            case "U_TP10_EXT_PWR_MAX":
                                U_TP10_7V_MIN();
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
                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    Tester_Close();
                }
            }

            /// <summary>
            /// Same power-off sequence as the HBL_04U class's OdpojSignal; each nested class has
            /// its own private copy.
            /// </summary>
            static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.Nema, Tester.MUX3.Nema, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.Z1_UBAT, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            /// <summary>
            /// Writes only the module-info block, for the Zapis_FW_mod type. Unlike the HBL_04U
            /// steps, both supply values are set in one ZNastav call, Edit_povoleny is switched
            /// before Power_ON, and a single 500 ms wait precedes the transfer. The row is marked
            /// OK after the write and a 200 ms pause.
            /// </summary>
            static void EEPROM_LTE_modA_WR()
            {
                string strNazevMereni = "EEPROM_LTE_modA_WR";

                WRITE_M24C01 eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Zapis_FW_mod);
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                // uplne pro jistotu - připojení napájení
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.I2C_SCL, Tester.MUX3.I2C_SDA, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.I2C_DATA, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(5, 3.3);

                // zapne se napájení
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                BINNastav(Tester.BINPIN.Power_ON, true);

                wait.ms(500);

                //load data into struct
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                // Serial number from the operator field and PCB version from HeliosVER_DPS, the
                // same two values EEPROM_LTE_modA_RD expects to find.
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();

                data = eeprom.moduleInfo.Serialize();

                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                wait.ms(200);

                frm.Uloz_do_table(strNazevMereni, "OK");
                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info block back and compares it with an image built as in
            /// EEPROM_LTE_modA_WR, storing OK or ERR. Here the block is read before the expected
            /// values are filled in; the order does not matter because the two objects are
            /// independent.
            /// </summary>
            static void EEPROM_LTE_modA_RD()
            {
                string strNazevMereni = "EEPROM_LTE_modA_RD";

                WRITE_M24C01 zapis_eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Zapis_FW_mod);
                WRITE_M24C01 ctena_eeprom = new WRITE_M24C01(TYP_MODULE_INFO.Zapis_FW_mod);
                byte[] data = new byte[ctena_eeprom.moduleInfo.GetStructSize()];

                // uplne pro jistotu - připojení napájení
                MUXNastav(Tester.MUX0.Nema, Tester.MUX1.Nema, Tester.MUX2.I2C_SCL, Tester.MUX3.I2C_SDA, Tester.MUX4.Nema, Tester.MUX5.Nema, Tester.MUX6.I2C_DATA, Tester.MUX7.Nema);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                ZNastav(5, 3.3);
                BINNastav(Tester.BINPIN.Edit_povoleny, true);
                BINNastav(Tester.BINPIN.Power_ON, true);
                wait.ms(500);

                // move data
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                ctena_eeprom.moduleInfo.Deserialize(data);

                zapis_eeprom.moduleInfo.serialNo =  Convert.ToUInt32(frm.txtVyrC.Text);
                zapis_eeprom.moduleInfo.PCBver = HeliosVER_DPS();

                frm.Uloz_do_table(strNazevMereni, zapis_eeprom.IsEqual(ctena_eeprom) ? "OK" : "ERR");
                OdpojSignal();
            }

        }
#endregion d_LTE_Cat1_modA

    }
}
