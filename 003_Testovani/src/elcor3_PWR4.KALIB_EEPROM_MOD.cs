/*
 * Each method runs a fixed sequence of tester calls for the elcor3_PWR4 module at one supply
 * setting and stores every result through frm.Uloz_do_table. Every measurement follows the same
 * pattern: MUXNastav and DMUXNastav, then MNastav, then a wait, then a read with MCti (or
 * CtiPrumer). Each reading is then stored twice, once under a _MIN name and once under the
 * matching _MAX name. The EEPROM methods build a module-info record from the serial number in
 * frm.txtVyrC.Text and the PCB version from HeliosVER_DPS. The write method serializes that record
 * over I2C, and the read methods read the same address back and report OK or ERR depending on
 * IsEqual. Every method ends with OdpojSignal, and the EEPROM methods share the two static address
 * fields at the end of elcor3_PWR4.
 */
using System;
using Tester;
using Telves.Comms.Core.Enums;
using Ciselniky;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcor3_PWR4
        {
            /// <summary>
            /// Calibrates at the 20 V level, then records the TP7, TP10, TP12 and TP13 voltages,
            /// the loaded TP14, TP11 and TP12 voltages with microA3 on, and finally the I_10
            /// current with microD5 on. The single local value is overwritten by each read, so a
            /// reading must be stored before the next MCti call.
            /// </summary>
            static void KALIBZ0P_20V() {
                string testName = "KALIBZ0P_20V";
                
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.BIT2, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                ZNastav(5, 0);
                MNastav(MERVST.NORM, 0); wait.ms(2000);
                // The result of tester.KalibZ0q is scaled by 16 below, and the first argument
                // scaled the same way gives the level in the test name: 1.25 × 16 = 20.
                double value = tester.KalibZ0q(1.25, 5.0, 0.02);            

                // tester.Z0qKalib lives on the shared tester object, so this multiplication
                // changes the value later code sees. Calling the method twice without
                // recalibrating in between would multiply it by 16 again.
                tester.Z0qKalib *= 16;
                value *= 16;

                // Applies the same ZNastav(5, 0) setting used before the calibration before any
                // reading is taken.
                ZNastav(5, 0);
                BINNastav(BINPIN.microD11, true);
                frm.Uloz_do_table(testName, value.ToString(), 2);

                // From here on each reading is written under the _MIN name and again under the
                // _MAX name with the identical value string.
                testName = "U_TP7_20V_MIN"; 
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_20V_MAX", value.ToString(), 2);

                testName = "U_TP10_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.BIT0, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP10_20V_MAX", value.ToString(), 2);

                testName = "U_TP12_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP12_20V_MAX", value.ToString(), 2);

                testName = "U_TP13_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.BIT0, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP13_20V_MAX", value.ToString(), 2);

                // microA3 is switched on here and stays on for the TP14, TP11 and TP12 ZATEZ
                // readings that follow.
                testName = "U_TP14_ZATEZ_20V_MIN";                
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                BINNastav(BINPIN.microA3, true);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP14_ZATEZ_20V_MAX", value.ToString(), 2);

                testName = "U_TP11_ZATEZ_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP11_ZATEZ_20V_MAX", value.ToString(), 2);

                testName = "U_TP12_ZATEZ_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP12_ZATEZ_20V_MAX", value.ToString(), 2);

                // microA3 is switched off and all multiplexer channels are set to NoConn before
                // the current reading, so none of the earlier connections remain during it.
                BINNastav(BINPIN.microA3, false); wait.ms(100);
                testName = "I_ZKRAT_20V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.NoConn, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0); wait.ms(100);
                // microD5 is not switched back off inside this method; only OdpojSignal follows
                // the reading.
                BINNastav(BINPIN.microD5, true);
                MNastav(MERVST.I_10, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_20V_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Same calibration pattern as KALIBZ0P_20V at the 22 V level, followed by a current
            /// reading with microA1 on and two loaded voltage readings. tester.Z0qKalib is again
            /// multiplied by 16.
            /// </summary>
            static void KALIBZ0P_22V() {
                string testName = "KALIBZ0P_22V";

                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.BIT2, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 1, 0, 0, 0, 0);
                ZNastav(7, 0);
                MNastav(MERVST.NORM, 0); wait.ms(2000);
                // 1.375 × 16 = 22, matching the level in the test name once value is scaled below.
                double value = tester.KalibZ0q(1.375, 7.0, 0.02);

                tester.Z0qKalib *= 16;
                value *= 16;

                ZNastav(7, 0);
                BINNastav(BINPIN.microD11, true);
                frm.Uloz_do_table(testName, value.ToString(), 3);

                testName = "I_ZATEZ_22V_MIN";                
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.NoConn, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);                
                // microA1 is switched on for the current reading and is not turned off before the
                // TP7 and TP4 readings that follow.
                BINNastav(BINPIN.microA1, true);
                MNastav(MERVST.I_10, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("I_ZATEZ_22V_MAX", value.ToString(), 2);



                testName = "U_TP7_ZATEZ_22V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_ZATEZ_22V_MAX", value.ToString(), 2);


                testName = "U_TP4_ZATEZ_22V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT2);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                // Unlike the other readings in this method, TP4 is read in NORM mode, and that raw
                // reading is multiplied by 16, the same factor applied to the calibration result.
                MNastav(MERVST.NORM, 0);  wait.ms(100);
                MCti(out value);
                value *= 16;
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP4_ZATEZ_22V_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module-info record back from the EEPROM and compares it with an expected
            /// record built from the serial number field and HeliosVER_DPS. It stores OK only when
            /// IsEqual reports a match. Both records are created with TYP_AMI_I421_REV_Y, so the
            /// comparison is between records of the same type.
            /// </summary>
            static void EEPROM_MOD_A_RD() {
                string testName = "EEPROM_MOD_A_RD";
                EEPROM.WRITE_M24C01 eepromVar = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_AMI_I421_REV_Y);
                EEPROM.WRITE_M24C01 eepromRead = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_AMI_I421_REV_Y);
                // The read buffer is sized from GetStructSize of the same record type that
                // Deserialize fills, so the byte count passed to CteniI2C and the buffer length
                // agree.
                byte[] eepromData = new byte[(int)eepromRead.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.BIT1, MUX3.BIT1, MUX4.NoConn, MUX5.NoConn, MUX6.BIT1, MUX7.NoConn);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(3.3, 3.3);
                BINNastav(BINPIN.microB3, true); wait.ms(1000);

                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException for values above uint.MaxValue. Such an exception leaves the
                // method after the ZNastav and BINNastav settings have been applied and before
                // OdpojSignal runs.
                uint serialNumber = System.Convert.ToUInt32(frm.txtVyrC.Text);
                ushort PCBverReal = HeliosVER_DPS();
                eepromVar.moduleInfo.serialNo = serialNumber;
                eepromVar.moduleInfo.PCBver = PCBverReal;

                // Reads from the fixed EEPROM_ADDR_T_MODULE_INFO offset at the EEPROM_I2C_address
                // device held in the static fields of this class.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref eepromData, eepromRead.moduleInfo.GetStructSize(), 4);
                eepromRead.moduleInfo.Deserialize(eepromData);

                // The result is the text OK or ERR, not a numeric value, and is stored without the
                // extra argument the measurement results use.
                frm.Uloz_do_table(testName, eepromVar.IsEqual(eepromRead)?"OK":"ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Measures the averaged I_10 current with BIN5 on after switching every multiplexer
            /// channel to NoConn. It then records the TP7 and TP14 voltages, storing each value
            /// under both its _MIN and _MAX names.
            /// </summary>
            static void Iklid_16V_MIN() {

                string testName = "Iklid_16V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.NoConn, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(15, 0);
                wait.ms(100);
                BINNastav(BINPIN.BIN5, true);
                MNastav(MERVST.I_10, 0);  wait.ms(1000);

                double value;
                // CtiPrumer fills value, replacing the single MCti read used elsewhere, and it
                // runs only after the 1000 ms wait that follows MNastav.
                CtiPrumer(out value, 100, 500);

                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("Iklid_16V_MAX", value.ToString(), 2);

                testName = "U_TP7_16V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_16V_MAX", value.ToString(), 2);

                testName = "U_TP14_16V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP14_16V_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Writes the module-info record for TYP_ZOBRAZENI_DEVICE, filled with the serial
            /// number and PCB version, to the EEPROM. EEPROM_MOD_B_RD builds its expected record
            /// from the same inputs and the same type, and reads from the same address fields.
            /// </summary>
            static void EEPROM_MOD_B_WR() {
                string testName = "EEPROM_MOD_B_WR";
                EEPROM.WRITE_M24C01 eepromVar = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_ZOBRAZENI_DEVICE);
                byte[] eepromData = new byte[(int)eepromVar.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.BIT1, MUX3.BIT1, MUX4.NoConn, MUX5.NoConn, MUX6.BIT1, MUX7.NoConn);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(12, 3.3);
                BINNastav(BINPIN.BIN5, true); wait.ms(1000);

                uint serialNumber = System.Convert.ToUInt32(frm.txtVyrC.Text);
                ushort PCBverReal = HeliosVER_DPS();
                eepromVar.moduleInfo.serialNo = serialNumber;
                eepromVar.moduleInfo.PCBver = PCBverReal;

                // Serialize returns the byte array that is written, replacing the buffer allocated
                // at the start of the method.
                eepromData = eepromVar.moduleInfo.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, eepromData, 4);
                // OK is recorded whenever ZapisI2C returns without throwing; nothing is read back
                // here.
                frm.Uloz_do_table(testName, "OK");

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 10 V with the class's own KalibZ0q(10, 0.2) in V mode rather than
            /// tester.KalibZ0q. No factor of 16 is applied and tester.Z0qKalib is not touched. The
            /// rest of the method repeats the KALIBZ0P_20V reading sequence, ending with microA3
            /// off and microD5 on.
            /// </summary>
            static void KALIBZ0P_10V() {
                string testName = "KALIBZ0P_10V";

                MUXNastav(MUX0.BIT0, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(10, 0);
                MNastav(MERVST.V, 0);  wait.ms(2000);
                // The result is stored unscaled, unlike the NORM-mode calibrations at 20 V and 22
                // V.
                double value = KalibZ0q(10, 0.2);
                
                ZNastav(10, 0);
                BINNastav(BINPIN.BIN5, true);
                frm.Uloz_do_table(testName, value.ToString(), 2);

                testName = "U_TP7_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_10V_MAX", value.ToString(), 2);

                testName = "U_TP10_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.BIT0, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP10_10V_MAX", value.ToString(), 2);

                testName = "U_TP12_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP12_10V_MAX", value.ToString(), 2);

                testName = "U_TP13_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.BIT0, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP13_10V_MAX", value.ToString(), 2);

                testName = "U_TP14_ZATEZ_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);
                BINNastav(BINPIN.microA3, true);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP14_ZATEZ_10V_MAX", value.ToString(), 2);

                testName = "U_TP11_ZATEZ_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP11_ZATEZ_10V_MAX", value.ToString(), 2);

                testName = "U_TP12_ZATEZ_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP12_ZATEZ_10V_MAX", value.ToString(), 2);

                BINNastav(BINPIN.microA3, false); wait.ms(100);
                testName = "I_ZKRAT_10V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.NoConn, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);  wait.ms(100);
                BINNastav(BINPIN.microD5, true); 
                MNastav(MERVST.I_10, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("I_ZKRAT_10V_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Calibrates at 12 V the same way as KALIBZ0P_10V, then records the current with
            /// microA1 on and the loaded TP7 and TP4 voltages. Here TP4 is read in V mode through
            /// MUX5, with microB3 switched on just before that reading.
            /// </summary>
            static void KALIBZ0P_12V() {
                string testName = "KALIBZ0P_12V";

                MUXNastav(MUX0.BIT0, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(7, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(12, 0);
                MNastav(MERVST.V, 0);  wait.ms(2000);
                double value = KalibZ0q(12, 0.2);

                ZNastav(12, 0);
                BINNastav(BINPIN.BIN5, true);
                frm.Uloz_do_table(testName, value.ToString(), 2);

                testName = "I_ZATEZ_12V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.NoConn, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                BINNastav(BINPIN.microA1, true);
                MNastav(MERVST.I_10, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("I_ZATEZ_12V_MAX", value.ToString(), 2);

                testName = "U_TP7_ZATEZ_12V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.NoConn, MUX6.BIT4, MUX7.BIT0);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP7_ZATEZ_12V_MAX", value.ToString(), 2);

                testName = "U_TP4_ZATEZ_12V_MIN";
                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.NoConn, MUX3.NoConn, MUX4.NoConn, MUX5.BIT0, MUX6.BIT4, MUX7.NoConn);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 0);
                // microB3 is switched on only for this last reading, and microA1 is still on from
                // the current measurement.
                BINNastav(BINPIN.microB3, true);
                MNastav(MERVST.V, 0);  wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName, value.ToString(), 2);
                frm.Uloz_do_table("U_TP4_ZATEZ_12V_MAX", value.ToString(), 2);


                OdpojSignal();
            }

            /// <summary>
            /// Same check as EEPROM_MOD_A_RD but for TYP_ZOBRAZENI_DEVICE, with the power and BIN
            /// settings used by EEPROM_MOD_B_WR. It reports OK only if the stored record equals one
            /// built from the current serial number and PCB version.
            /// </summary>
            static void EEPROM_MOD_B_RD() {
                string testName = "EEPROM_MOD_B_RD";
                EEPROM.WRITE_M24C01 eepromVar = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_ZOBRAZENI_DEVICE);
                EEPROM.WRITE_M24C01 eepromRead = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.TYP_ZOBRAZENI_DEVICE);
                byte[] eepromData = new byte[(int)eepromRead.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.NoConn, MUX1.NoConn, MUX2.BIT1, MUX3.BIT1, MUX4.NoConn, MUX5.NoConn, MUX6.BIT1, MUX7.NoConn);
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);
                ZNastav(12, 3.3);
                BINNastav(BINPIN.BIN5, true); wait.ms(1000);

                uint serialNumber = System.Convert.ToUInt32(frm.txtVyrC.Text);
                ushort PCBverReal = HeliosVER_DPS();
                eepromVar.moduleInfo.serialNo = serialNumber;
                eepromVar.moduleInfo.PCBver = PCBverReal;

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref eepromData, eepromRead.moduleInfo.GetStructSize(), 4);
                eepromRead.moduleInfo.Deserialize(eepromData);

                frm.Uloz_do_table(testName, eepromVar.IsEqual(eepromRead) ? "OK" : "ERR");
                OdpojSignal();
            }

            /// <summary>
            /// These two static fields are read by all three EEPROM methods of elcor3_PWR4.
            /// elcor3_SCR_interface declares its own constants with the same names and a different
            /// device value, so the two classes do not share them.
            /// </summary>
            static private byte EEPROM_I2C_address = 0xa2;
            static private byte EEPROM_ADDR_T_MODULE_INFO = 0;

        }
        public static partial class elcor3_SCR_interface
        {
            /// <summary>
            /// These constants are private to elcor3_SCR_interface; the EEPROM constants here are
            /// separate from the elcor3_PWR4 fields of the same name.
            /// </summary>
            const int AdrModul = 249;
            const int AdrBroadcast = 0;

            const byte EEPROM_I2C_address = 0xa8;
            const byte EEPROM_ADDR_T_MODULE_INFO = 0;


            const int repeatCom = 20;

        }





    }
}
