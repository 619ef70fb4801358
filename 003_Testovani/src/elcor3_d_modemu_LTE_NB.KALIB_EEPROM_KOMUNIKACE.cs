/*
 * Test steps for an LTE NB modem board on a fixture, each built from the same pattern: route
 * signals with MUXNastav and DMUXNastav, set the supplies with ZNastav, switch fixture pins with
 * BINNastav, select a meter range with MNastav, read with MCti or CekejNaInterval, store each
 * value through frm.Uloz_do_table under a row name, and release the fixture with OdpojSignal. The
 * EEPROM steps write and read fixed-offset blocks over I2C and compare them with a freshly built
 * EEPROM.WRITE_M24C01 image. The programming step sends a file line by line to the modem over
 * usbC1 and then records its IMEI and firmware reply. KOM_KONT_VYR_CISLA fills the shared
 * vyr_c_modemu, path_ini and ini, so it has to run before KOMUNIKACE_MODEM and OdpojModem, which
 * read them. A second nested class holds two constants.
 */
using Telves.Comms.Core.Enums;
using System;
using System.Windows.Forms;
using GenDB;
using System.IO;
using System.Management;
using Tester;
using FT = FTD2XX_NET;
using Testovani;
using System.Data.SqlClient;
using KeyManager;

namespace Testovani
{
    partial class Testy
    { // TESTY PRO ELCOR+

        public static partial class elcor3_d_modemu_LTE_NB
        {
            /// <summary>
            /// Retry count for ModemAnswer, used only for the SIM status query right after the
            /// modem is switched on; repeatRead is the count for each file line and for the IMEI
            /// and firmware queries.
            /// </summary>
            static byte repeatWakeup = 25;
            static byte repeatRead = 7;

            /// <summary>
            /// Device address passed to every ZapisI2C and CteniI2C call here; the EEPROM_ADDR_
            /// values below are byte offsets inside that device.
            /// </summary>
            static byte EEPROM_I2C_address       = 0xAA;
            static byte EEPROM_ADDR_T_MODULE_INFO= 0x00;
            /// <summary>
            /// Module info starts at offset 0, so the battery block at 56 leaves 56 bytes for it.
            /// </summary>
            static byte EEPROM_ADDR_T_BATT       = 56 ;
            /// <summary>
            /// Worked offsets: 56 + 16 = 72 here, and 72 + 8 = 80 for the constants block, giving
            /// the battery block 16 bytes and the duration block 8. The cast is needed because byte
            /// addition yields int.
            /// </summary>
            static byte EEPROM_ADDR_T_BATT_DURATION = (byte)(EEPROM_ADDR_T_BATT + 16);
            static byte EEPROM_ADDR_T_BATT_CONST    = (byte)(EEPROM_ADDR_T_BATT_DURATION + 8);

            /// <summary>
            /// Expected reply for every line of the programming file and for the IMEI and firmware
            /// queries.
            /// </summary>
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            
            static string CPIN = "AT+CPIN?";
            /// <summary>
            /// Reply the SIM query must produce; if ModemAnswer does not report it within
            /// repeatWakeup tries, programming stops with an exception before anything is sent.
            /// </summary>
            static string CPIN_OK = "+CPIN: READY";
            struct regINA
            {
                public const byte AdrModul = 0b10000000;
                public const byte PowerDown_hi = 0b01000001;
                public const byte PowerDown_lo = 0b00100000;

                /// <summary>
                /// Register indexes derive from this base: AdrPowerDown 0, AdrUR 1, AdrUBat 2.
                /// </summary>
                public const byte AdrPowerDown = 0;
                public const byte AdrUR = AdrPowerDown + 1;
                public const byte AdrUBat = AdrPowerDown + 2;

            }
            /// <summary>
            /// Sent with a single try when the modem is switched off; its result is not checked,
            /// and the following two second wait is what lets the VDD_EXT off reading settle.
            /// </summary>
            static string POWER_DOWN = "AT+CPOWD=1";
            static string POWER_DOWN_OK = "NORMAL POWER DOWN";
            
            /// <summary>
            /// Calibrates the supply at 3.6 V, then measures modem supply voltage and current at
            /// 2.8, 3.6 and 5.5 V, each both with the modem pin released and with BIN_U3V3C3 set.
            /// Every value is stored twice, under the _MIN row and the matching _MAX row, so both
            /// limits of a row pair are checked against one reading. The third argument of
            /// Uloz_do_table is 2 for voltage rows and 1 for current rows throughout.
            /// </summary>
            static void KALIBZ0P_3V6_III()
            { //KALIBRACE ZDROJU 3V6 a napeti baterie

                string t = "KALIBZ0P_3V6_III";
                Testy.MUXNastav(MUX0.U3V6_TO_ADC__38V_TO_ADC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_AB, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);

                // The source must already be at 3.6 V with the meter on the high-voltage range and
                // the one second wait done before KalibZ0q runs, because the calibration measures
                // that state.
                Testy.ZNastav(3.6, 0);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(1000);

                // The 3.6 and 0.200 passed here match the ZNastav voltage; the result is stored
                // under the calibration row name.
                double vysl = KalibZ0q(3.6, 0.200);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                t = "Uo_MODEM_2V8_MIN";
                Testy.MUXNastav(MUX0.U3V6_TO_ADC__38V_TO_ADC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_38V_TO_CMP_1V8, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);
                Testy.ZNastav(2.8, 0);
                Testy.wait.ms(200);
                // The PWR pin is set once here and is not released before the 3.6 and 5.5 V
                // blocks, so those later readings are taken with it still set.
                Testy.BINNastav(BINPIN.PWR, true); //zapnuti modemu
                Testy.wait.ms(200);
                // MUX1 is added only after PWR is on and 200 ms have passed, so the modem supply
                // is routed to the ADC after it has come up.
                Testy.MUXNastav(MUX0.U3V6_TO_ADC__38V_TO_ADC, MUX1.Uo_MODEM_3V3_TO_U_MODEM_TO_ADC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_ALL, DMUX1.dmuxDEMUX_ON_VREF_TO_CMP1, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);
                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uo_MODEM_2V8_MAX", vysl.ToString(), 2);


                t = "Io_MODEM_2V8_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);

                // Current rows use CekejNaInterval with the row name instead of one MCti reading;
                // the second argument receives the value that is stored.
                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                frm.Uloz_do_table("Io_MODEM_2V8_MAX", vysl.ToString(), 1);


                t = "Uz_MODEM_2V8_MIN";
                // Setting BIN_U3V3C3 here and clearing it after the current reading brackets the
                // Uz and Iz readings of each voltage level; each of the three levels repeats the
                // same set and clear pair.
                Testy.BINNastav(BINPIN.BIN_U3V3C3, true); //vypnuti modemu

                Testy.MNastav(MERVST.Hi_V, 0);
                // 500 ms is waited here, longer than the 100 ms used before the other voltage
                // reads.
                Testy.wait.ms(500);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uz_MODEM_2V8_MAX", vysl.ToString(), 2);


                t = "Iz_MODEM_2V8_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                //daň zátěže
                frm.Uloz_do_table("Iz_MODEM_2V8_MAX", vysl.ToString(), 1);


                //////////////////////////
                ///////UZAVRENE///////////
                //////////////////////////
                Testy.BINNastav(BINPIN.BIN_U3V3C3, false); //vypnuti modemu


                ///////////////////////////
                t = "Uo_MODEM_3V6_MIN";
                // Only the supply level changes between blocks; the routing set up for the 2.8 V
                // block stays in place.
                Testy.ZNastav(3.6, 0);
                Testy.wait.ms(200);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uo_MODEM_3V6_MAX", vysl.ToString(), 2);


                t = "Io_MODEM_3V6_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                //daň zátěže
                frm.Uloz_do_table("Io_MODEM_3V6_MAX", vysl.ToString(), 1);


                t = "Uz_MODEM_3V6_MIN";
                Testy.BINNastav(BINPIN.BIN_U3V3C3, true); //vypnuti modemu

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(500);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uz_MODEM_3V6_MAX", vysl.ToString(), 2);


                t = "Iz_MODEM_3V6_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);

                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                //daň zátěže
                frm.Uloz_do_table("Iz_MODEM_3V6_MAX", vysl.ToString(), 1);
                Testy.BINNastav(BINPIN.BIN_U3V3C3, false); //vypnuti modemu


                ///////////////////////////
                t = "Uo_MODEM_5V5_MIN";
                Testy.ZNastav(5.5, 0);
                Testy.wait.ms(200);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uo_MODEM_5V5_MAX", vysl.ToString(), 2);


                t = "Io_MODEM_5V5_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);
                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                //daň zátěže
                frm.Uloz_do_table("Io_MODEM_5V5_MAX", vysl.ToString(), 1);

                t = "Uz_MODEM_5V5_MIN";
                Testy.BINNastav(BINPIN.BIN_U3V3C3, true); //vypnuti modemu

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(500);

                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                //daň zátěže
                frm.Uloz_do_table("Uz_MODEM_5V5_MAX", vysl.ToString(), 2);


                t = "Iz_MODEM_5V5_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);
                Testy.CekejNaInterval(t, out vysl, 1, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 1);

                //daň zátěže
                frm.Uloz_do_table("Iz_MODEM_5V5_MAX", vysl.ToString(), 1);

                Testy.BINNastav(BINPIN.BIN_U3V3C3, false); //vypnuti modemu

                /////////////////////////
                t = "U_TP15_MODEM_ON_MIN";
                // The modem ON signal is routed to the ADC on MUX4 and DMUX0 to DMUX3 are set to
                // dmuxDEMUX_NULY.
                Testy.MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.Modem_ON_TO_ADC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_NULY, DMUX1.dmuxDEMUX_NULY, DMUX2.dmuxDEMUX_NULY, DMUX3.dmuxDEMUX_NULY, DMUX4.dmuxDEMUX_AB, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);
                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP15_MODEM_ON_MAX", vysl.ToString(), 2);
                // Releases the fixture routing before the next step starts.
                OdpojSignal();


            }

            /// <summary>
            /// Calibrates the supply at 3.3 V, then reads the modem ON test point twice: first as
            /// the off value, then after setting BTNL as the on value, each stored under both its
            /// MIN and MAX row.
            /// </summary>
            static void KALIBZ0P_3V3()
            {   //KALIBRACE ZDROJU 3V3
                string t = "KALIBZ0P_3V3";

                Testy.MUXNastav(MUX0.U3V6_TO_ADC__38V_TO_ADC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_AB, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);

                Testy.ZNastav(3.3, 0);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(1000);

                double vysl = KalibZ0q(3.3, 0.200);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                // ZNastav is called again with 3.3 V after KalibZ0q, restoring the supply before
                // the test point readings.
                Testy.ZNastav(3.3, 0);
                t = "U_TP15_OFF_MIN";
                Testy.MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.Modem_ON_TO_ADC, MUX5.NIC, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_NULY, DMUX1.dmuxDEMUX_NULY, DMUX2.dmuxDEMUX_NULY, DMUX3.dmuxDEMUX_NULY, DMUX4.dmuxDEMUX_AB, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);
                // The off value uses CekejNaInterval with 2 as its third argument, whereas the on
                // value below is a single MCti after 100 ms.
                Testy.CekejNaInterval(t, out vysl, 2, 100, 5000, 100);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP15_OFF_MAX", vysl.ToString(), 2);

                t = "U_TP15_ON_MIN";
                Testy.BINNastav(BINPIN.BTNL, true);
                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);
                Testy.MCti(out vysl);
                frm.Uloz_do_table(t, vysl.ToString(), 2);

                frm.Uloz_do_table("U_TP15_ON_MAX", vysl.ToString(), 2);
                OdpojSignal();
            }


            /// <summary>
            /// Writes four blocks into the module EEPROM: module info carrying the serial number
            /// from txtVyrC and the PCB version from HeliosVER_DPS, then the battery, battery
            /// duration and battery constant blocks exactly as the WRITE_M24C01 constructor built
            /// them for LTE_NB_MODEM. The row is stored as OK without reading back;
            /// EEPROM_LTE_NB_modE_RD is the step that compares the chip with the expected image.
            /// </summary>
            static void EEPROM_LTE_NB_modE_WR()
            {
                string t = "EEPROM_LTE_NB_modE_WR";

                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.LTE_NB_MODEM);
                // This buffer is replaced by the Serialize result below, so its initial size does
                // not limit what is written.
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.V3V6_TO_ABCD, MUX3.V3V6_TO_ABCD, MUX4.NIC, MUX5.NIC, MUX6.V3V6_TO_ABCD, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_NULY, DMUX1.dmuxDEMUX_NULY, DMUX2.dmuxDEMUX_CD, DMUX3.dmuxDEMUX_AB, DMUX4.dmuxDEMUX_NULY, DMUX5.dmuxDEMUX_NULY, DMUX6.dmuxDEMUX_CD, DMUX7.NIC);

                // Both supplies at 3.6 V with PWR, BTNL and BIN_U3V3C4 set, then 100 ms to settle;
                // EEPROM_LTE_NB_modE_RD and KONT_VYR_CISLA use the same fixture state.
                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.BINNastav(BINPIN.BTNL, true);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.wait.ms(100);

                //moduleInfo
                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();
                data = eeprom.moduleInfo.Serialize();
                // The last argument, 4, is passed unchanged to every ZapisI2C and CteniI2C call in
                // this file.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, data, 4);

                var ulozit = eeprom.battery.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ulozit, 4);

                ulozit = eeprom.batteryDuration.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ulozit, 4);

                ulozit = eeprom.batteryConst.Serialize();
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ulozit, 4);

                frm.Uloz_do_table(t, "OK");
                OdpojSignal();
            }
            

            /// <summary>
            /// Builds the expected image the same way the write step does, with serial number and
            /// PCB version, reads the four blocks from their offsets into a second image, and
            /// stores OK only when IsEqual reports the two images equal. The battery blocks are
            /// compared with the constructor values, so a chip written by EEPROM_LTE_NB_modE_WR
            /// with the same serial and PCB version is expected to pass.
            /// </summary>
            static void EEPROM_LTE_NB_modE_RD()
            {
                string t = "EEPROM_LTE_NB_modE_RD";

                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.LTE_NB_MODEM);
                EEPROM.WRITE_M24C01 eepromTemp = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.LTE_NB_MODEM);
                byte[] data = new byte[eepromTemp.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.V3V6_TO_ABCD, MUX3.V3V6_TO_ABCD, MUX4.NIC, MUX5.NIC, MUX6.V3V6_TO_ABCD, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_NULY, DMUX1.dmuxDEMUX_NULY, DMUX2.dmuxDEMUX_CD, DMUX3.dmuxDEMUX_AB, DMUX4.dmuxDEMUX_NULY, DMUX5.dmuxDEMUX_NULY, DMUX6.dmuxDEMUX_CD, DMUX7.NIC);

                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.BINNastav(BINPIN.BTNL, true);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.wait.ms(100);

                eeprom.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom.moduleInfo.PCBver = HeliosVER_DPS();

                //............................moduleInfo
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, eepromTemp.moduleInfo.GetStructSize(), 4);
                eepromTemp.moduleInfo.Deserialize(data);

                //Batt
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT, ref data, eepromTemp.battery.GetStructSize(), 4);
                eepromTemp.battery.Deserialize(data);

                //batteryDuration
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_DURATION, ref data, eepromTemp.batteryDuration.GetStructSize(), 4);
                eepromTemp.batteryDuration.Deserialize(data);

                //batteryConst
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_BATT_CONST, ref data, eepromTemp.batteryConst.GetStructSize(), 4);
                eepromTemp.batteryConst.Deserialize(data);

                frm.Uloz_do_table(t, eeprom.IsEqual(eepromTemp) ? "OK" : "ERR");
                OdpojSignal();
            }


            /// <summary>
            /// Programs the modem from the file named in the grid row's PATH cell, then records
            /// IMEI, firmware reply, the external supply with the modem on and off, and the idle
            /// current in both states. The file check runs before any power is applied; a missing
            /// SIM also throws before any line is sent.
            /// </summary>
            static void PROG_MODEM_SIM7020E()
            {
                string t = "PROG_MODEM_SIM7020E";

                string file_intel_hex_Err = String.Empty;

                string imei = String.Empty;
                string ver_fw = String.Empty;

                string m_odpowie = String.Empty;

                double m;

                // The PATH cell is appended directly to the startup folder, so it has to carry its
                // own leading path separator.
                string file_intel_hex = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(file_intel_hex))
                {
                    throw new Exception("(!File.Exists(" + file_intel_hex + "))");
                }

                Testy.ZNastav(3.6, 0);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.wait.ms(100);

                // TELIT ON
                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                // The routing is applied in three stages, 500 ms then 1 s apart, adding BTNL on
                // MUX7 and then PWRKEY, RESET and the FTDI line; three seconds are then allowed
                // before the modem is queried.
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.dmuxCP_CPP2_A, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxCP_CPP_VTG_SPLIT_AB);
                Testy.wait.ms(500);

                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.BTNL);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.dmuxCP_CPP2_A, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxCP_CPP_VTG_SPLIT_AB);
                Testy.wait.ms(1000);

                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.PWRKEY_u_DPS_WEC, MUX5.RESET_DPS_WEC, MUX6.NIC, MUX7.IO_REG_FTDI_MODEM);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.dmuxCP_CPP2_A, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxCP_CPP_VTG_SPLIT_AB);
                Testy.wait.s(3);

                if (!Testy.ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                {
                    throw new Exception("Nebyla vložená SIM karta");
                }

                Testy.MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Each line is sent as one command and must answer OK within repeatRead tries; the
                // first line that fails is kept and sending stops, so later lines are never sent.
                foreach (string line in File.ReadAllLines(file_intel_hex))
                {
                    if (!Testy.ModemAnswer(usbC1, usbC1, line, OK, repeatRead))
                    {
                        // An empty failing line is recorded as two quote characters so that
                        // file_intel_hex_Err is not empty, which would otherwise read as success
                        // below.
                        file_intel_hex_Err = line.Length > 0 ? line : "\"\"";
                        break;
                    }
                }
                frm.Uloz_do_table(t, String.IsNullOrEmpty(file_intel_hex_Err) ? "OK" : "ERR(zápis ze souboru " + file_intel_hex_Err + " na 38400Bd)");

                Testy.MonitorPrint("\r\n==========\r\nčtení IMEI");
                // This overload returns the reply text through m_odpowie and takes 1000 as the
                // last argument.
                if (Testy.ModemAnswer(usbC1, usbC1, IMEI, OK, ref m_odpowie, repeatRead, 1000))
                {
                    // OnlyDigitLine reduces the reply to the IMEI; it is passed with the serial
                    // number text to DB.DeleteInsertIMEI only when the query succeeded, and the
                    // IMEI row gets an error text otherwise.
                    imei = OnlyDigitLine(m_odpowie);
                    DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text);
                    Testy.MonitorPrint("\r\n==========\r\nIMEI: " + imei + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                frm.Uloz_do_table("IMEI", !String.IsNullOrEmpty(imei) ? imei : "ERR (čtení IMEI)");


                Testy.MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (Testy.ModemAnswer(usbC1, usbC1, FW, OK, ref m_odpowie, repeatRead, 1000))
                {
                    // Line breaks and every occurrence of OK are removed from the reply, so only
                    // the version text remains in the VER_SW_MODEM row.
                    m_odpowie = m_odpowie.Replace("\r\n", ""); //nesmi tam byt whitespace
                    m_odpowie = m_odpowie.Replace("OK", ""); //nesmi tam byt whitespace
                    ver_fw = m_odpowie;
                }
                frm.Uloz_do_table("VER_SW_MODEM", !String.IsNullOrEmpty(ver_fw) ? ver_fw : "ERR (čtení VER FW)");

                // VDD_EXT is read while the modem is still on; the same routing is repeated after
                // power down for the OFF row.
                t = "VDD_EXT_ON_1V8_MIN";
                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.VDD_EXT_9_AND_0, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.dmuxZEM_AB_VDD_EXT_9_AND_0, DMUX6.NIC, DMUX7.NIC);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);
                Testy.MCti(out m);
                frm.Uloz_do_table(t, m.ToString(), 2);

                frm.Uloz_do_table("VDD_EXT_ON_1V8_MAX", m.ToString(), 2);

                // TELIT OFF
                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.PWRKEY_u_DPS_WEC, MUX5.RESET_DPS_WEC, MUX6.NIC, MUX7.IO_REG_FTDI_MODEM);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.dmuxCP_CPP2_A, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxCP_CPP_VTG_SPLIT_AB);
                // The routing is switched back to the control lines first so the power down
                // command goes to the modem.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);
                Testy.wait.s(2);

                t = "VDD_EXT_OFF_1V8_MIN";
                Testy.MUXNastav(MUX0.NIC, MUX1.USBCPP1, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.VDD_EXT_9_AND_0, MUX6.MODEMUSBplus_TO_ADC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.dmuxZEM_AB_VDD_EXT_9_AND_0, DMUX6.NIC, DMUX7.NIC);

                Testy.MNastav(MERVST.Hi_V, 0);
                Testy.wait.ms(100);
                Testy.MCti(out m);
                frm.Uloz_do_table(t, m.ToString(), 2);

                frm.Uloz_do_table("VDD_EXT_OFF_1V8_MAX", m.ToString(), 2);

                t = "I_KLID_MOD_ON_MIN";
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);
                // The idle current rows wait with 1000 as the last argument, where the supply
                // current rows earlier used 100.
                Testy.CekejNaInterval(t, out m, 1, 100, 5000, 1000);
                frm.Uloz_do_table(t, m.ToString(), 1);

                frm.Uloz_do_table("I_KLID_MOD_ON_MAX", m.ToString(), 1);

                t = "I_KLID_MOD_OFF_MIN";
                // MUX1 switches to ZemPadlo for the off state current, while the ON current above
                // kept the previous routing.
                Testy.MUXNastav(MUX0.NIC, MUX1.ZemPadlo, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.NIC, DMUX1.dmuxDEMUX_CP_CPP3_WEC, DMUX2.NIC, DMUX3.NIC, DMUX4.NIC, DMUX5.NIC, DMUX6.NIC, DMUX7.NIC);
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                Testy.wait.ms(100);
                Testy.CekejNaInterval(t, out m, 1, 100, 5000, 1000);
                frm.Uloz_do_table(t, m.ToString(), 1);

                frm.Uloz_do_table("I_KLID_MOD_OFF_MAX", m.ToString(), 1);
                OdpojSignal();
            }
            
            /// <summary>
            /// Reads module info from offset 0 and compares its serial number numerically with
            /// txtVyrC; the text 00123 therefore matches a stored 123.
            /// </summary>
            static void KONT_VYR_CISLA()
            {
                string t = "KONT_VYR_CISLA";

                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.LTE_NB_MODEM);
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.V3V6_TO_ABCD, MUX3.V3V6_TO_ABCD, MUX4.NIC, MUX5.NIC, MUX6.V3V6_TO_ABCD, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_NULY, DMUX1.dmuxDEMUX_NULY, DMUX2.dmuxDEMUX_CD, DMUX3.dmuxDEMUX_AB, DMUX4.dmuxDEMUX_NULY, DMUX5.dmuxDEMUX_NULY, DMUX6.dmuxDEMUX_CD, DMUX7.NIC);

                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.BINNastav(BINPIN.BTNL, true);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.wait.ms(100);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                eeprom.moduleInfo.Deserialize(data);
                frm.Uloz_do_table(t, eeprom.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text) ? "OK" : "ERR");

                // Stav is checked after the row is stored; if it returns false the exception stops
                // the run with a wrong serial number message.
                if (!Stav(t)) { throw new Exception("Špatně zapsané výrobní číslo"); }

                OdpojSignal();
            }

            /// <summary>
            /// Reads module info as LTE_MODEM with only the second supply at 3.6 V and two seconds
            /// of settling, then sets vyr_c_modemu, path_ini and ini for the communication steps.
            /// </summary>
            static void KOM_KONT_VYR_CISLA()
            {
                string t = "KOM_KONT_VYR_CISLA";

                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.LTE_MODEM);
                byte[] data = new byte[eeprom.moduleInfo.GetStructSize()];

                Testy.MUXNastav(MUX0.ZemPadlo, MUX1.NIC, MUX2.V3V6_TO_ABCD, MUX3.V3V6_TO_ABCD, MUX4.NIC, MUX5.NIC, MUX6.V3V6_TO_ABCD, MUX7.NIC);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_CD, DMUX1.NIC, DMUX2.dmuxDEMUX_CD, DMUX3.dmuxDEMUX_AB, DMUX4.dmuxDEMUX_NULY, DMUX5.dmuxDEMUX_NULY, DMUX6.dmuxDEMUX_CD, DMUX7.NIC);

                Testy.ZNastav(0, 3.6);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.wait.ms(2000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref data, data.Length, 4);
                eeprom.moduleInfo.Deserialize(data);
                vyr_c_modemu = eeprom.moduleInfo.serialNo.ToString();
                // Unlike KONT_VYR_CISLA this compares text: uint.ToString gives no leading zeros,
                // so 00123 entered in txtVyrC fails against a stored 123.
                frm.Uloz_do_table(t, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");

                t = "KOM_TYP_MODEMU";
                // The modem type row receives whatever NazevModemu derives from the serial number
                // just read.
                frm.Uloz_do_table(t, NazevModemu(vyr_c_modemu));

                // ini is replaced on every run, so KOMUNIKACE_MODEM and OdpojModem always use the
                // file chosen from the module info read here.
                path_ini = PathINI(eeprom.moduleInfo);
                ini = new IniReaderModem(path_ini);

                OdpojSignal();
            }

            /// <summary>
            /// Measures idle current with both supplies at 3.6 V and PWR and BIN_U3V3C4 set after
            /// one second, storing one value under both the MIN and MAX rows.
            /// </summary>
            static void KOM_I_KLID_MIN()
            {
                string t = "KOM_I_KLID_MIN";

                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.wait.ms(1000);
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                double m;
                // Third argument 3 and last argument 200 here, different from the modem current
                // rows above.
                Testy.CekejNaInterval(t, out m, 3, 100, 5000, 200);
                frm.Uloz_do_table(t, m.ToString(), 1);

                frm.Uloz_do_table("KOM_I_KLID_MAX", m.ToString(), 1);
                OdpojSignal();
            }

            /// <summary>
            /// Powers the module, pulses MUX0 from ZemPadlo_OFF to ZemPadlo for one second and back
            /// with the rest of the routing unchanged, opens usbC1 and hands control to
            /// TEST_KOMUNIKACE_MODEM with the settings loaded by KOM_KONT_VYR_CISLA.
            /// </summary>
            static void KOMUNIKACE_MODEM()
            {
                // Stops here when KOM_KONT_VYR_CISLA has not created the reader; the message
                // carries the path it last tried.
                if (ini == null) throw new Exception("Soubor neexistuje! " + path_ini);
                
                Testy.ZNastav(3.6, 3.6);
                Testy.BINNastav(BINPIN.PWR, true);
                Testy.BINNastav(BINPIN.BIN_U3V3C4, true);
                Testy.MNastav(MERVST.Io_U_MODEM_3V3_LO_DPS, 0);
                
                
                //.Porizeni zavilani TELIT...
                Testy.MUXNastav(MUX0.ZemPadlo_OFF, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.PWRKEY_u_DPS_WEC, MUX5.RESET_DPS_WEC, MUX6.NIC, MUX7.BTNL);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_ALL, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxOE_75V_5V_WEC_CPP);
                
            
                Testy.MUXNastav(MUX0.ZemPadlo, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.PWRKEY_u_DPS_WEC, MUX5.RESET_DPS_WEC, MUX6.NIC, MUX7.BTNL);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_ALL, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxOE_75V_5V_WEC_CPP);
                Testy.wait.ms(1000);
                    
                Testy.MUXNastav(MUX0.ZemPadlo_OFF, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.PWRKEY_u_DPS_WEC, MUX5.RESET_DPS_WEC, MUX6.NIC, MUX7.BTNL);
                Testy.DMUXNastav(DMUX0.dmuxDEMUX_ALL, DMUX1.NIC, DMUX2.NIC, DMUX3.NIC, DMUX4.dmuxCP_CPP_VTG_SPLIT_CPP0, DMUX5.dmuxCP_CPP1_B, DMUX6.NIC, DMUX7.dmuxOE_75V_5V_WEC_CPP);
                
                // Port speed comes from CONFIG RYCHLOST_PORT, 57600 if absent; the following wait
                // is CAS_ZAP seconds, 1 if absent, before any command is sent.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                Testy.wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));

                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }

            /// <summary>
            /// Sends the last entry of the AT_prikazy section with its own answer, retry and
            /// timeout values; it does nothing when no reader was loaded.
            /// </summary>
            static void OdpojModem()
            {
                if (ini == null) return;
                try
                {
                    var m = ini.GetDictLast("AT_prikazy");
                    // Convert.ToByte throws for a retry value above 255 or non-numeric text; that
                    // and any other exception is swallowed by the empty catch, so this step never
                    // fails the run.
                    ModemAnswer(usbC1, usbC1, m[IniReaderModem.tvalue.command], m[IniReaderModem.tvalue.answer], Convert.ToByte(m[IniReaderModem.tvalue.retry]), Convert.ToUInt32(m[IniReaderModem.tvalue.timeout]));
                }
                catch { }
            }

        }
    } //TESTY PRO ELCOR+


    partial class Testy
    { // TESTY PRO ELCOR LITE


        public static partial class elcorLite_d_OTK
        {
            private const int maxPokusu = 70; //za 7sec prodleva se zopakuje 70krat!!!

            private const double UBAT_EVC = 3.4;
        }
    } //TESTY PRO ELCOR LITE
}
