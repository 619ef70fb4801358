/*
 * Runs the electrical and EEPROM test steps for one board on the tester. Each step routes the
 * multiplexers, sets the two source voltages (ZNastav), the binary pins and the meter mode, waits,
 * then reads a value. It stores the value in the form's table under one or more parameter names
 * and ends with OdpojSignal. The EEPROM steps serialize module-info and battery structures and
 * send them over I2C at fixed offsets, or read them back for comparison. The steps share the
 * hardware state that earlier calls leave behind, so several of them depend on the order in which
 * they run.
 */
using System;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_baterie_HBL_03U
        {
            #region Definice testu

            /// <summary>
            /// Device address used by every I2C read and write below. The field is static and not
            /// readonly, so assigning it changes all later transfers.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xA0; // 0b1010 000 0
            /// <summary>
            /// The region offsets are 0x00, 0x38, 0x48 and 0x50. That leaves 56 bytes for module
            /// info, 16 for battery and 8 for battery duration. A serialized struct longer than its
            /// gap would run into the next region when written.
            /// </summary>
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            private static byte EEPROM_ADDR_T_BATT = 0x38;
            private static byte EEPROM_ADDR_T_BATT_DURATION = 0x48;
            private static byte EEPROM_ADDR_T_BATT_CONST = 0x50;

            #endregion Definice testu
            #region Definice testu

            /// <summary>
            /// Returns the fixture to a neutral state: binary outputs cleared, both sources at
            /// zero, and every channel high-impedance except MUX6 on DIRO3. Most steps end with it,
            /// so any pin a step needs must be set again after calling it.
            /// </summary>
            private static void OdpojSignal()
            {
                BINNastav(0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                // The 200 ms pause comes after the supplies drop and before the next step powers
                // up.
                wait.ms(200);
            }

            /// <summary>
            /// Reads the current on the EXTZ1Z2 meter path with both sources at 3.6 V and stores
            /// the one reading under both the MIN and MAX names.
            /// </summary>
            private static void Iklid_3V_MIN()
            {
                string nazev = "Iklid_3V_MIN";

                //odpojení zařízení
                ZNastav(0, 0);
                // These pins are set while both sources are at zero. OdpojSignal then clears them
                // through BINNastav(0), which is why they are set again once power is on.
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(500);

                OdpojSignal();
                // Both sources are raised only after the disconnect, so the board powers up from a
                // known zero state.
                ZNastav(3.6, 3.6);
                wait.ms(100);

                // Needed because OdpojSignal just cleared the binary outputs.
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);

                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(100);
                double MITEM;
                // The reading arrives through the out parameter. The last argument here is 500;
                // the short-circuit steps pass 200, and I_MAX_BATERIE_MIN passes 10000 and 1000.
                CekejNaInterval(nazev, out MITEM, 1, 100, 5000, 500);
                // The same value goes under two row names; the third argument differs between
                // steps (1, 2 or 3).
                frm.Uloz_do_table(nazev, MITEM.ToString(), 1);
                frm.Uloz_do_table("Iklid_3V_MAX", MITEM.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info block from offset 0x00 and compares its serial number with the
            /// number typed on the form. A mismatch stops the run with an exception.
            /// </summary>
            private static void KONT_VYR_CISLA()
            {
                string nazev = "KONT_VYR_CISLA";

                // Uses the HBL_03 layout, and its struct size decides how many bytes are read.
                // This must match the layout EEPROM_HBL_03_WR writes.
                EEPROM.WRITE_M24C01 A = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.HBL_03);
                byte[] data = new byte[A.moduleInfo.GetStructSize()];

                //signál
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.DIRO3, Tester.MUX3.I2C, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.I2C, Tester.MUX7.HIGH_Z);
                // The same routing as the EEPROM write and read steps: MUX3 and MUX6 on I2C, DMUX3
                // on OSC.
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.DIRO3, Tester.DMUX3.OSC, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.DIRO3, Tester.DMUX7.HIGH_Z);

                ZNastav(3.6, 3.6);

                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                // Gives the board 1000 ms with power on before the first I2C transfer.
                wait.ms(1000);

                // Reads data.Length bytes starting at offset 0x00. Every I2C call in this file
                // passes 4 as its last argument.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                A.moduleInfo.Deserialize(data);

                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException for negative values or values above 4294967295, so a bad form
                // entry aborts before anything is stored. Example: form text "12345" and a stored
                // 12345 give OK.
                frm.Uloz_do_table(nazev, A.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");
                // The result is stored before the throw, so the table keeps ERR when the exception
                // propagates.
                if (!Stav(nazev)) throw new Exception("Špatně zapsané výrobní číslo");

                OdpojSignal();

            }

            /// <summary>
            /// Builds the module-info block from the form's serial number and HeliosVER_DPS, then
            /// writes it and three battery blocks to their offsets. The battery blocks keep
            /// whatever values the constructor gave them.
            /// </summary>
            private static void EEPROM_HBL_03U_WR()
            {
                string nazev = "EEPROM_HBL_03U_WR";

                // Uses the elcor_lite layout, the same one EEPROM_HBL_03U_RD builds for its
                // comparison, so the two steps must change together.
                EEPROM.WRITE_M24C01 A = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.elcor_lite);
                byte[] data = new byte[A.moduleInfo.GetStructSize()];

                //signál
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.DIRO3, Tester.MUX3.I2C, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.I2C, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.DIRO3, Tester.DMUX3.OSC, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.DIRO3, Tester.DMUX7.HIGH_Z);

                ZNastav(3.6, 3.6);

                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(1000);

                // Follows the same parsing rules as KONT_VYR_CISLA; an unparsable serial throws
                // before any write.
                A.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                A.moduleInfo.PCBver = HeliosVER_DPS();
                // data is replaced by the serialized array, so the write length follows that array
                // rather than the buffer allocated above.
                data = A.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                // The battery structures are not modified here and are written as constructed.
                data = A.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, data, 4);
                data = A.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, data, 4);
                data = A.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, data, 4);

                // OK is recorded once all four writes return. The contents are checked only by the
                // matching _RD step.
                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Chains four results in one call: a calibration at 3.6 V, then, after a power cycle,
            /// VBAT, the voltage on the SDA line and a short-circuit current. Each is stored under
            /// both MIN and MAX names. The later readings reuse the power and pins set after the
            /// cycle, so reordering them changes what is measured.
            /// </summary>
            private static void KALIBZ0P_3V6()
            {
                string nazev = "KALIBZ0P_3V6";

                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.Z0_Q2_CONN, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.P1, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);

                // During calibration only the first source is on; the second stays at 0.
                ZNastav(3.6, 0);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(1000);

                // KalibZ0q receives 3.6 and 0.200. The same 0.200 divides the reading in
                // EEPROM2_U_MIN.
                double MITEM = KalibZ0q(3.6, 0.200);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);

                // Power cycle: both sources at zero for 500 ms, then both at 3.6 V.
                ZNastav(0, 0);
                wait.ms(500);
                ZNastav(3.6, 3.6);
                wait.ms(100);


                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);

                // nazev and MITEM are reused; each reading is stored before the next one
                // overwrites it.
                nazev = "VBAT_3V6_MIN";

                MUXNastav(Tester.MUX0.D2_ZNA, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);

                MNastav(Tester.MERVST.SHORT, 0);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("VBAT_3V6_MAX", MITEM.ToString(), 2);



                nazev = "EEPROM_U_MIN";

                // DMUX3 switches to SDA_RX, so the meter reads that line with the board still
                // powered from the previous step.
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.DIRO3, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.SDA_RX, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                MNastav(Tester.MERVST.SHORT, 0);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("EEPROM_U_MAX", MITEM.ToString(), 2);


                nazev = "I_ZKRAT_3V7_MIN";
                // The first source goes to 3.8 V while the second drops to 0. Pins B0 and B6 stay
                // on from before, and B1 is added.
                ZNastav(3.8, 0);
                tester.BINNastav(Tester.BINPIN.B1, true);//1V

                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(100);
                // Same arguments as I_ZKRAT_2V_MIN.
                CekejNaInterval(nazev, out MITEM, 1, 100, 5000, 200);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 1);
                frm.Uloz_do_table("I_ZKRAT_3V7_MAX", MITEM.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// With every channel high-impedance and only the first source at 2.0 V, waits 1000 ms,
            /// adds pin B1, then reads the EXTZ1Z2 current.
            /// </summary>
            private static void I_ZKRAT_2V_MIN()
            {
                string nazev = "I_ZKRAT_2V_MIN";

                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);

                ZNastav(2.000, 0);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(1000);
                // B1 is switched only after the 1 s settle; in KALIBZ0P_3V6 it follows the voltage
                // change directly.
                tester.BINNastav(Tester.BINPIN.B1, true);


                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(100);
                double MITEM;
                CekejNaInterval(nazev, out MITEM, 1, 100, 5000, 200);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 3);
                frm.Uloz_do_table("I_ZKRAT_2V_MAX", MITEM.ToString(), 3);

                OdpojSignal();
            }
            /// <summary>
            /// First reads a reference current, Ibase. R9 and R30 are meter readings divided by
            /// Ibase; Q2_Q4, I_MAX and U_I_MAX are stored raw. The step doesn't disconnect at its
            /// start and relies on the state the previous step left.
            /// </summary>
            private static void I_VYST_330_MIN()
            {
                string nazev = "I_VYST_330_MIN";

                ZNastav(3.9, 0);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B2, true);

                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(1000);
                // B7 is set 1000 ms after the first source and meter are configured.
                tester.BINNastav(Tester.BINPIN.B7, true);

                double MITEM;
                // Ibase keeps this current for the two divisions below, because MITEM is
                // overwritten by each later reading.
                CekejNaInterval(nazev, out MITEM, 1, 100, 5000, 200); double Ibase = MITEM;
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("I_VYST_330_MAX", MITEM.ToString(), 2);


                nazev = "R9_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.Z0_P2_CONN, Tester.MUX3.Z1_P1_CONN, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.P1, Tester.DMUX3.P1, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                MNastav(Tester.MERVST.EXT, 0);
                wait.ms(100);
                MCti(out MITEM);
                // A voltage-over-current ratio; for example 0.066 / 0.2 = 0.33. This is double
                // division, so an Ibase of 0 gives infinity or NaN instead of throwing.
                MITEM /= Ibase;
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("R9_MAX", MITEM.ToString(), 2);

                nazev = "R30_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.Z1_P1_CONN, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.Z0_P2_CONN);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.Z0_P2_CONN, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.P1);
                MNastav(Tester.MERVST.EXT, 0);
                wait.ms(100);
                MCti(out MITEM);
                MITEM /= Ibase;
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("R30_MAX", MITEM.ToString(), 2);

                // This reading is not divided by Ibase.
                nazev = "Q2_Q4_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.Z0_Q2_CONN, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.Z1_Q4_CONN);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.P1, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.P1);
                MNastav(Tester.MERVST.EXT, 0);
                MCti(out MITEM);
                wait.ms(100);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("Q2_Q4_MAX", MITEM.ToString(), 2);

                // B7 is cleared before the maximum-current part.
                tester.BINNastav(Tester.BINPIN.B7, false);

                nazev = "I_MAX_MIN";

                // B2 is dropped and the first source lowered to 3.6 V before B3 is driven.
                tester.BINNastav(Tester.BINPIN.B2, false);
                ZNastav(3.6, 0);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(500);
                tester.BINNastav(Tester.BINPIN.B3, true);//vybuzeni MAX
                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(100);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("I_MAX_MAX", MITEM.ToString(), 2);

                nazev = "U_I_MAX_MIN";
                // Keeps the board powered and excited from the I_MAX part and only reroutes the
                // meter to DIRO3/Z0_P2_CONN in SHORT mode.
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.DIRO3, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.Z0_P2_CONN, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.P1);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(100);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("U_I_MAX_MAX", MITEM.ToString(), 2);

                tester.BINNastav(Tester.BINPIN.B7, false);
                OdpojSignal();
            }

            /// <summary>
            /// A single reading with MUX0 on D2_ZNA and MUX2 on Z0_D1_CONN, the first source at 3.6
            /// V and pins B0, B2 and B7 on, stored under both names.
            /// </summary>
            private static void D1_MIN()
            {
                string nazev = "D1_MIN";

                MUXNastav(Tester.MUX0.D2_ZNA, Tester.MUX1.HIGH_Z, Tester.MUX2.Z0_D1_CONN, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.P1, Tester.DMUX1.HIGH_Z, Tester.DMUX2.P1, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                ZNastav(3.6, 0);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B2, true);
                tester.BINNastav(Tester.BINPIN.B7, true);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(1000);
                double MITEM;
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("D1_MAX", MITEM.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// A holds the expected contents and B what was read back. A gets only the serial
            /// number and PCB version, and its battery blocks keep their constructor values.
            /// EEPROM_HBL_03U_WR writes those same values unchanged, so a freshly written board
            /// compares equal.
            /// </summary>
            private static void EEPROM_HBL_03U_RD()
            {
                string nazev = "EEPROM_HBL_03U_RD";

                EEPROM.WRITE_M24C01 A = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.elcor_lite);
                EEPROM.WRITE_M24C01 B = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.elcor_lite);
                // The buffer is first sized for module info. Each read then passes its own struct
                // size and the buffer by ref.
                byte[] data = new byte[B.moduleInfo.GetStructSize()];

                //signál
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.DIRO3, Tester.MUX3.I2C, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.I2C, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.DIRO3, Tester.DMUX3.OSC, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.DIRO3, Tester.DMUX7.HIGH_Z);

                ZNastav(3.6, 3.6);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(1000);

                // The same two fields the _WR step sets, taken from the same sources.
                A.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                A.moduleInfo.PCBver = HeliosVER_DPS();

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, B.moduleInfo.GetStructSize(), 4);
                B.moduleInfo.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref data, B.battery.GetStructSize(), 4);
                B.battery.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref data, B.batteryDuration.GetStructSize(), 4);
                B.batteryDuration.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref data, B.batteryConst.GetStructSize(), 4);
                B.batteryConst.Deserialize(data);

                // Produces one combined OK or ERR without saying which field differs. Unlike
                // KONT_VYR_CISLA, it throws nothing on a mismatch.
                frm.Uloz_do_table(nazev, A.IsEqual(B) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Reads the comparator line (DMUX4 on COMP) at 2.9 V and then at 2.3 V, with no
            /// disconnect in between. Pins and meter mode carry over from the first reading to the
            /// second.
            /// </summary>
            private static void U_COMP_OFF_MIN()
            {
                string nazev = "U_COMP_OFF_MIN";

                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.DIRO3, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.COMP, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                ZNastav(2.9, 0.000);

                double MITEM;
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(1000);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", MITEM.ToString(), 2);


                nazev = "U_COMP_ON_MIN";

                // The routing is set again unchanged; only the first source's voltage differs for
                // the second reading.
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.DIRO3, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.COMP, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                ZNastav(2.3, 0.000);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(1000);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("U_COMP_ON_MAX", MITEM.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Runs the same write sequence as EEPROM_HBL_03U_WR with the HBL_03 layout, the layout
            /// that EEPROM_HBL_03_RD and KONT_VYR_CISLA read with.
            /// </summary>
            private static void EEPROM_HBL_03_WR()
            {
                string nazev = "EEPROM_HBL_03_WR";

                EEPROM.WRITE_M24C01 A = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.HBL_03);
                byte[] data = new byte[A.moduleInfo.GetStructSize()];

                //signál
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.DIRO3, Tester.MUX3.I2C, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.I2C, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.DIRO3, Tester.DMUX3.OSC, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.DIRO3, Tester.DMUX7.HIGH_Z);

                ZNastav(3.6, 3.6);

                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(1000);

                A.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                A.moduleInfo.PCBver = HeliosVER_DPS();
                data = A.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                data = A.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, data, 4);
                data = A.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, data, 4);
                data = A.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, data, 4);

                frm.Uloz_do_table(nazev, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Runs the same expected-versus-read comparison as EEPROM_HBL_03U_RD with the HBL_03
            /// layout.
            /// </summary>
            private static void EEPROM_HBL_03_RD()
            {
                string nazev = "EEPROM_HBL_03_RD";

                EEPROM.WRITE_M24C01 A = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.HBL_03);
                EEPROM.WRITE_M24C01 B = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.HBL_03);
                byte[] data = new byte[B.moduleInfo.GetStructSize()];

                //signál
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.DIRO3, Tester.MUX3.I2C, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.I2C, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.DIRO3, Tester.DMUX3.OSC, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.DIRO3, Tester.DMUX7.HIGH_Z);

                ZNastav(3.6, 3.6);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B6, true);
                wait.ms(1000);

                A.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                A.moduleInfo.PCBver = HeliosVER_DPS();

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, B.moduleInfo.GetStructSize(), 4);
                B.moduleInfo.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref data, B.battery.GetStructSize(), 4);
                B.battery.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref data, B.batteryDuration.GetStructSize(), 4);
                B.batteryDuration.Deserialize(data);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref data, B.batteryConst.GetStructSize(), 4);
                B.batteryConst.Deserialize(data);

                frm.Uloz_do_table(nazev, A.IsEqual(B) ? "OK" : "ERR");

                OdpojSignal();
            }


            /// <summary>
            /// Doesn't call ZNastav, so it reads with whatever source voltages the previous step
            /// left. After OdpojSignal those are zero.
            /// </summary>
            private static void VBAT_MIN()
            {
                string nazev = "VBAT_MIN";

                MUXNastav(Tester.MUX0.D2_ZNA, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);

                tester.BINNastav(Tester.BINPIN.B0, true);
                MNastav(Tester.MERVST.SHORT, 0);
                double MITEM;
                wait.ms(100);
                MCti(out MITEM);

                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("VBAT_MAX", MITEM.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Only the second source is on here (the first is at 0). Three readings follow in
            /// sequence without a disconnect between them.
            /// </summary>
            private static void EEPROM2_U_MIN()
            {
                string nazev = "EEPROM2_U_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.DIRO3, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.SDA_RX, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                ZNastav(0, 3.6);
                tester.BINNastav(Tester.BINPIN.B0, true);
                MNastav(Tester.MERVST.SHORT, 0);
                wait.ms(1000);
                double MITEM;
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("EEPROM2_U_MAX", MITEM.ToString(), 2);



                // MNastav is not called again, so this reading uses the SHORT mode set above.
                nazev = "U_COMP_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.HIGH_Z, Tester.MUX3.HIGH_Z, Tester.MUX4.DIRO3, Tester.MUX5.HIGH_Z, Tester.MUX6.DIRO3, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.HIGH_Z, Tester.DMUX3.HIGH_Z, Tester.DMUX4.COMP, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                wait.ms(1000);
                MCti(out MITEM);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("U_COMP_MAX", MITEM.ToString(), 2);


                nazev = "I_ZKRAT_MIN";
                MUXNastav(Tester.MUX0.HIGH_Z, Tester.MUX1.HIGH_Z, Tester.MUX2.Z0_P2_CONN, Tester.MUX3.Z1_P1_CONN, Tester.MUX4.HIGH_Z, Tester.MUX5.HIGH_Z, Tester.MUX6.HIGH_Z, Tester.MUX7.HIGH_Z);
                DMUXNastav(Tester.DMUX0.HIGH_Z, Tester.DMUX1.HIGH_Z, Tester.DMUX2.P1, Tester.DMUX3.P1, Tester.DMUX4.HIGH_Z, Tester.DMUX5.HIGH_Z, Tester.DMUX6.HIGH_Z, Tester.DMUX7.HIGH_Z);
                // B1 is added while B0 stays on.
                tester.BINNastav(Tester.BINPIN.B1, true);//1V

                MNastav(Tester.MERVST.EXT, 0);
                wait.ms(1000);
                MCti(out MITEM);
                // Scaling by 1/0.200 multiplies the reading by 5; for example 0.05 becomes 0.25.
                MITEM /= 0.200;
                frm.Uloz_do_table(nazev, MITEM.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_MAX", MITEM.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Powers the first source to 3.7 V with B0 and B2 on and settles for 3000 ms. It then
            /// passes 10000 and 1000 to CekejNaInterval, where the other steps pass 5000 and 200 or
            /// 500.
            /// </summary>
            private static void I_MAX_BATERIE_MIN()
            {
                string nazev = "I_MAX_BATERIE_MIN";

                ZNastav(3.7, 0);
                tester.BINNastav(Tester.BINPIN.B0, true);
                tester.BINNastav(Tester.BINPIN.B2, true);

                MNastav(Tester.MERVST.EXTZ1Z2, 0);
                wait.ms(3000);

                double MITEM;
                CekejNaInterval(nazev, out MITEM, 1, 100, 10000, 1000);
                frm.Uloz_do_table(nazev, MITEM.ToString(), 3);
                frm.Uloz_do_table("I_MAX_BATERIE_MAX", MITEM.ToString(), 3);

                OdpojSignal();
            }
            #endregion
        }
    }
}
