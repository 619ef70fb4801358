/*
 * Test routines for one board run on a test fixture. Each measurement selects routing with
 * MUXNastav and DMUXNastav, sets ZNastav and BINNastav outputs, sets the meter with MNastav,
 * waits, reads with MCti and passes the value to frm.Uloz_do_table. TEST_MODEM_SIM7020E exchanges
 * AT commands over usbC1. KOM_KONT_VYR_CISLA reads module info from EEPROM over I2C and sets the
 * shared vyr_c_modemu, path_ini and ini. KOMUNIKACE_MODEM and OdpojModem depend on ini, so
 * KOM_KONT_VYR_CISLA must run before them. Most routines end with OdpojSignal.
 */
using System;
using System.Collections.Generic;
using Telves.Comms.Core.Enums;
using Myarray;
using Tester;



namespace Testovani
{
    partial class Testy
    {
        public static partial class elcorLite_d_LTE_NB_modP2
        {
            private static byte EEPROM_I2C_BATT_address = 0xA0;
            /// <summary>
            /// Device address passed to CteniI2C when the module info is read in
            /// KOM_KONT_VYR_CISLA.
            /// </summary>
            private static byte EEPROM_I2C_MODEM_address = 0xAA;

            /// <remarks>modul info na adrese 0</remarks>
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;
            /// <remarks>baterie info na adrese 56</remarks>
            private static byte EEPROM_ADDR_T_BATT = 56;
            /// <remarks>doba použití baterie na adrese 72</remarks>
            private static byte EEPROM_ADDR_T_BATT_DURATION = 72;
            private static byte EEPROM_ADDR_T_BATT_CONST = 80;

            /// <summary>
            /// Result text written to the table when the SIM check in TEST_MODEM_SIM7020E passes.
            /// </summary>
            private static string OK = "OK";

            #region AT prikazy

            /// <summary>
            /// AT commands sent by ModemAnswer. Each *_OK string is the reply that ModemAnswer is
            /// given to expect for the command above it.
            /// </summary>
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";

            private static string POWER_DOWN = "AT+CPOWD=1";
            private static string POWER_DOWN_OK = "NORMAL POWER DOWN";

            private static string AT_CPIN = "AT+CPIN?";
            private static string AT_CPIN_OK = "+CPIN: READY";

            #endregion

            /// <summary>
            /// Runs eight measurements in a row. Several steps keep the routing and outputs left by
            /// the step before, so reordering the steps changes what is measured.
            /// </summary>
            private static void MODUL_PWR2_0V8_MIN()
            {

                #region MODUL_PWR2_0V8_MIN
                //napajeni 3,6V
                //MODUL_PWR2_0V8_MIN
                //MODUL_PWR2_0V8_MAX
                //ZKRAT IN+ IN- (R158)
                //I2C SUPEROUT

                string nazev = "MODUL_PWR2_0V8_MIN";
                // Each MUXNastav and DMUXNastav call gives all eight channels, so every channel
                // not named stays at E or NULL.
                MUXNastav(MUX0.E, MUX1.E, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.NULL, DMUX3.U_MEAS, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                // The first argument stays 0. Only the second changes between steps: 0.9 here,
                // then 1.2 and 3.2.
                ZNastav(0, 0.9);
                // BIN2, BIN1 and BIN4 are switched on one at a time, with 500 ms and 1000 ms
                // pauses. Nothing in this method switches them off, so they stay on for all later
                // steps.
                BINNastav(BINPIN.BIN2, true);
                wait.ms(500);
                BINNastav(BINPIN.BIN1, true);
                wait.ms(1000);
                BINNastav(BINPIN.BIN4, true);
                // The meter mode is set before the wait, so the 1000 ms pause lies between
                // configuring the meter and reading it.
                MNastav(MERVST.DCVolts, 0);
                wait.ms(1000);
                double value;
                MCti(out value);
                // There is one reading, and it is written under both the _MIN and _MAX names with
                // argument 2. No limit is compared in this method.
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_0V8_MAX", value.ToString(), 2);
                //
                // MODUL_PWR2_1V2_MIN
                //
                nazev = "MODUL_PWR2_1V2_MIN";
                // Only the ZNastav value changes here. The routing and BIN outputs from the first
                // step are kept.
                ZNastav(0, 1.2);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(1000);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_1V2_MAX", value.ToString(), 2);
                //
                // MODUL_U_EXT_PWR_OFF_MIN
                //
                nazev = "MODUL_U_EXT_PWR_OFF_MIN";
                //napajeni 3,6V
                //MC
                //SUPER_OUT
                //I2C_EXT_ON=1
                //?ZKRAT IN+ IN- (R158)
                MUXNastav(MUX0.ON_EXT_I2C, MUX1.E, MUX2.E, MUX3.E, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.ON_EXT_MCU, DMUX1.NULL, DMUX2.NULL, DMUX3.NULL, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                // The wait here is only 100 ms, against 1000 ms in the first two steps.
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_EXT_PWR_OFF_MAX", value.ToString(), 2);
                //
                // MODUL_PWR2_3V0_MIN
                //
                nazev = "MODUL_PWR2_3V0_MIN";
                //napajeni 3,6V
                //MODUL_PWR2_3V0_MIN
                //MODUL_PWR2_3V0_MAX
                //ZKRAT IN+ IN- (R158)
                //I2C SUPEROUT
                //SUPER_OUT1 =3,2
                MUXNastav(MUX0.E, MUX1.E, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.NULL, DMUX3.U_MEAS, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                // Same routing as the first step, with the ZNastav value raised to 3.2.
                ZNastav(0, 3.2);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_PWR2_3V0_MAX", value.ToString(), 2);
                //
                // MODUL_U_EXT_PWR_ON_MIN
                //
                nazev = "MODUL_U_EXT_PWR_ON_MIN";
                //napajeni 3,6V
                //MC
                //SUPER_OUT
                //ON_EXT_I2C
                //?ZKRAT IN+ IN- (R158)
                MUXNastav(MUX0.ON_EXT_I2C, MUX1.E, MUX2.E, MUX3.E, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.ON_EXT_MCU, DMUX1.NULL, DMUX2.NULL, DMUX3.NULL, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_EXT_PWR_ON_MAX", value.ToString(), 2);
                //
                // MODUL_I_IN_EXT_MIN
                //
                nazev = "MODUL_I_IN_EXT_MIN";
                //napajeni 3,6V
                //ZKRAT IN+ IN- (R158)
                //I2C SUPEROUT
                MUXNastav(MUX0.E, MUX1.E, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.NULL, DMUX3.U_MEAS, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                // The meter switches to DCMilliA to take a current reading through the same
                // routing as the 3.2 step.
                MNastav(MERVST.DCMilliA, 0);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_I_IN_EXT_MAX", value.ToString(), 2);
                //
                // MODUL_U_IN_BAT_MIN
                //
                nazev = "MODUL_U_IN_BAT_MIN";
                // No routing change. This voltage reading goes through the routing of the current
                // step above, with only the meter mode set back to DCVolts.
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_IN_BAT_MAX", value.ToString(), 2);
                //
                // MODUL_U_D3_MIN
                //
                nazev = "MODUL_U_D3_MIN";
                MUXNastav(MUX0.E, MUX1.E, MUX2.TXD_RXD, MUX3.LINE, MUX4.E, MUX5.E, MUX6.E, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.RXD, DMUX3.LINE, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_D3_MAX", value.ToString(), 2);
                //
                // MODUL_U_T1_MIN
                //
                nazev = "MODUL_U_T1_MIN";
                MUXNastav(MUX0.E, MUX1.E, MUX2.LINE, MUX3.E, MUX4.E, MUX5.RXD, MUX6.E, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.RXD, DMUX3.NULL, DMUX4.NULL, DMUX5.LINE, DMUX6.NULL, DMUX7.NULL);
                // The meter reads in DCMicroA.
                MNastav(MERVST.DCMicroA, 0);
                wait.ms(100);
                MCti(out value);
                // The sign is flipped before storing. For example, a reading of -12.5 is stored as
                // 12.5.
                value = value * -1;
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_T1_MAX", value.ToString(), 2);

                OdpojSignal();

                #endregion
            }
            /// <summary>
            /// Builds the routing in three stages 100 ms apart. It starts from the base routing
            /// with BIN2 on, then adds ON_MODEM on MUX1, then U_ZAT on MUX5. After that it takes a
            /// voltage, a derived current and one more voltage.
            /// </summary>
            private static void MODUL_U_NAP_MODEM_ZAT_MIN()
            {
                #region MODUL_U_NAP_MODEM_ZAT_MIN
                //napajeni 3,6V
                //ON_MODEM
                //MC
                //?ZKRAT IN+ IN- (R158)
                //MODUL_U_NAP_MODEM_ZAT_MIN        V
                //MODUL_U_NAP_MODEM_ZAT_MAX        V
                //MODUL_I_NAP_MODEM_ZAT_MIN        A
                //MODUL_I_NAP_MODEM_ZAT_MAX        A
                string nazev = "MODUL_U_NAP_MODEM_ZAT_MIN";
                MUXNastav(MUX0.E, MUX1.E, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                BINNastav(BINPIN.BIN2, true);
                wait.ms(100);
                // Each call repeats the earlier selections, so the routing grows without dropping
                // the channels already set.
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                wait.ms(100);
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.U_ZAT, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.NULL, DMUX7.NULL);
                wait.ms(100);
                // The meter gets a 500 ms wait, longer than the 100 ms used for the next two
                // readings.
                MNastav(MERVST.DCVolts, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_NAP_MODEM_ZAT_MAX", value.ToString(), 2);

                nazev = "MODUL_I_NAP_MODEM_ZAT_MIN";
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.E, MUX4.E, MUX5.U_ZAT, MUX6.IN_N_IN_P, MUX7.I_ZAT);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.NULL, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.I_ZAV, DMUX7.I_ZAT);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                // The voltage reading is divided by 0.2 to get the stored value. For example, 0.05
                // becomes 0.25. This value and the Q1_Q3_Q13 reading are written with argument 1
                // instead of 2.
                value = value / 0.2;
                frm.Uloz_do_table(nazev, value.ToString(), 1);
                frm.Uloz_do_table("MODUL_I_NAP_MODEM_ZAT_MAX", value.ToString(), 1);
                //
                // MODUL_U_Q1_Q3_Q13_MIN
                //
                nazev = "MODUL_U_Q1_Q3_Q13_MIN";
                // MUX3 moves to SBIAS and MUX6 moves from IN_N_IN_P to ON_MODEM, with DMUX6 on
                // Q13.
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.SBIAS, MUX4.E, MUX5.U_ZAT, MUX6.ON_MODEM, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.Q13, DMUX7.NULL);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 1);
                frm.Uloz_do_table("MODUL_U_Q1_Q3_Q13_MAX", value.ToString(), 1);

                OdpojSignal();
                #endregion
            }
            /// <summary>
            /// Measures one voltage with the ZNastav value at 0 and BIN2 on. It then gates the rest
            /// of the run on the result.
            /// </summary>
            private static void MODUL_U_SUPERKAP_MIN()
            {
                #region MODUL_U_SUPERKAP_MIN



                string nazev = "MODUL_U_SUPERKAP_MIN";
                //napajeni 3,6V
                //MODUL_U_SUPERKAP_MIN
                //MODUL_U_SUPERKAP_MAX
                //?ZKRAT IN+ IN- (R158)
                //I2C SUPEROUT
                //SUPER_OUT1 =0
                MUXNastav(MUX0.SBIAS, MUX1.E, MUX2.SUPEROUT, MUX3.E, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.SBIAS, DMUX1.NULL, DMUX2.U_MEAS, DMUX3.NULL, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);
                ZNastav(0, 0);
                
                BINNastav(BINPIN.BIN2, true);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(500);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_SUPERKAP_MAX", value.ToString(), 2);

                OdpojSignal();
                // OdpojSignal runs first, so the routing is released before a possible throw. If
                // Stav returns false for either stored name, the exception stops any caller that
                // does not catch it.
                if (!Stav("MODUL_U_SUPERKAP_MIN") || !Stav("MODUL_U_SUPERKAP_MAX"))
                    throw new Exception("Nelze pokračovat v měření");

                #endregion
            }
            /// <summary>
            /// Takes two readings. They differ only in DMUX3, which is U_MEAS for VBAT and SUPEROUT
            /// for MODEM_OFF.
            /// </summary>
            private static void MODUL_VBAT_MIN()
            {
                BINNastav(BINPIN.BIN2, true);
                MUXNastav(MUX0.E, MUX1.I2C_MCU, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.U_ZAT, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.U_MEAS, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.NULL, DMUX7.NULL);
                string nazev = "MODUL_VBAT_MIN";
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_VBAT_MAX", value.ToString(), 2);


                nazev = "MODUL_U_MODEM_OFF_MIN";


                MUXNastav(MUX0.E, MUX1.I2C_MCU, MUX2.E, MUX3.SUPEROUT, MUX4.E, MUX5.U_ZAT, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.NULL, DMUX7.NULL);
                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("MODUL_U_MODEM_OFF_MAX", value.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Takes a single voltage reading with MUX1 on I2C_BAT and DMUX1 on NULL_6.
            /// </summary>
            private static void KOM_U_BAT_MIN()
            {
                string nazev = "KOM_U_BAT_MIN";
                MUXNastav(MUX0.E, MUX1.I2C_BAT, MUX2.E, MUX3.E, MUX4.E, MUX5.E, MUX6.IN_N_IN_P, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_6, DMUX2.NULL, DMUX3.NULL, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL, DMUX7.NULL);

                MNastav(MERVST.DCVolts, 0);
                wait.ms(100);
                double value;
                MCti(out value);
                frm.Uloz_do_table(nazev, value.ToString(), 2);
                frm.Uloz_do_table("KOM_U_BAT_MAX", value.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Powers the modem through three routing stages (500 ms, 1 s and 3 s waits), checks
            /// the SIM reply and reads the firmware line. It then sends the power-down command and
            /// returns the outputs to a resting state.
            /// </summary>
            private static void TEST_MODEM_SIM7020E()
            {
                //    AT 
                //    OK
                //    AT+CGSN 
                //    OK
                //    AT+CGMR
                //    OK
                //    AT+CPOWD=1
                //    NORMAL POWER DOWN

                string nazev = "TEST_MODEM_SIM7020E";
                string swPart = string.Empty;
                string recive_string = string.Empty;
                ZNastav(0, 0);
                BINNastav(BINPIN.BIN2, true);
                wait.ms(100);
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.E, MUX4.E, MUX5.E, MUX6.E, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);
                wait.ms(500);
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.E, MUX4.E, MUX5.E, MUX6.E, MUX7.SIGN);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);
                wait.ms(1000);
                MUXNastav(MUX0.E, MUX1.ON_MODEM, MUX2.E, MUX3.E, MUX4.DTR, MUX5.RTS, MUX6.E, MUX7.RXD);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);
                wait.s(3);

                // The last argument to ModemAnswer is 25. A false result throws, and the rest of
                // this method is skipped.
                if (!ModemAnswer(usbC1, usbC1, AT_CPIN, AT_CPIN_OK, 25))
                    throw new System.Exception("Nebyla vložená SIM karta");

                frm.Uloz_do_table(nazev, (OK));

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                
                // This overload also fills recive_string. If it returns false, swPart stays empty.
                if (ModemAnswer(usbC1, usbC1, FW, string.Empty, ref recive_string, 7, 1000))
                {
                    // swPart is taken from the reply with MyArray.StringLine at index -2.
                    swPart = MyArray.StringLine(recive_string, -2);
                }
                
                // Only these two exact, untrimmed strings are also passed to frm.Uloz_do_Hodnota.
                if (swPart == "1752B16SIM7020E" || swPart == "1752B02SIM7020E_V5")
                    frm.Uloz_do_Hodnota("VER_SW_MODEM", swPart);

                // Any non-empty swPart goes to the table trimmed. An empty one is written as the
                // error text.
                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(swPart) ? swPart.Trim() : "ERR (čtení VER FW)");

                // The result of the power-down command is ignored, so a missing reply does not
                // fail the test.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1);

                wait.s(2);
                // BINNastav is called with 0x0000 and ZNastav is set back to 0,0 before the final
                // routing.
                BINNastav(0x0000);
                ZNastav(0, 0);
                MUXNastav(MUX0.E, MUX1.I2C_MCU, MUX2.E, MUX3.E, MUX4.E, MUX5.U_ZAT, MUX6.E, MUX7.RXD);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL_3, DMUX2.NULL, DMUX3.SUPEROUT, DMUX4.NULL, DMUX5.U_ZAT, DMUX6.NULL, DMUX7.TXD);
                wait.s(1);
                OdpojSignal();
            }
            /// <summary>
            /// Reads the module info from EEPROM and checks its serial number against the form. It
            /// then sets the shared ini used by KOMUNIKACE_MODEM and OdpojModem.
            /// </summary>
            private static void KOM_KONT_VYR_CISLA()
            {
                #region KOM_KONT_VYR_CISLA
                //Propojeni PC – Modem pres SSIO

                //
                //MODUL_KONT_VYR_CISLA
                //
                string nazev = "KOM_KONT_VYR_CISLA";

                // OPERACE_PARAMETRIZACE3 is cast to TYP_MODULE_INFO to choose the module info
                // layout.
                EEPROM.WRITE_M24C01 eeprom = new EEPROM.WRITE_M24C01((TYP_MODULE_INFO)OPERACE_PARAMETRIZACE3);
                // The buffer is sized from that layout, so the I2C read fetches exactly one
                // struct.
                byte[] buffer = new byte[eeprom.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.E, MUX1.E, MUX2.BATT, MUX3.BATT, MUX4.E, MUX5.E, MUX6.BATT, MUX7.E);
                DMUXNastav(DMUX0.NULL, DMUX1.NULL, DMUX2.NULL_6, DMUX3.NULL_4, DMUX4.NULL, DMUX5.NULL, DMUX6.NULL_6, DMUX7.NULL);
                ZNastav(3.6, 3.6);
                // BIN5 and BIN3 are switched on, followed by a 2 s wait before the EEPROM is read.
                BINNastav(BINPIN.BIN5, true);
                
                BINNastav(BINPIN.BIN3, true);
                wait.ms(2000);

                // Reads buffer.Length bytes from device EEPROM_I2C_MODEM_address, starting at
                // EEPROM_ADDR_T_MODULE_INFO (0), with last argument 4. The buffer is then
                // deserialized into moduleInfo.
                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, ref buffer, buffer.Length, 4);
                eeprom.moduleInfo.Deserialize(buffer);

                vyr_c_modemu = eeprom.moduleInfo.serialNo.ToString();

                // Plain string equality with frm.txtVyrC.Text, so any difference in formatting or
                // whitespace gives ERR.
                frm.Uloz_do_table(nazev, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");

                nazev = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(nazev, NazevModemu(vyr_c_modemu));
                // path_ini and ini are set even when the serial number check fails.
                path_ini = PathINI(eeprom.moduleInfo);
                ini = new IniReaderModem(path_ini);


                OdpojSignal();


                #endregion
            }
            /// <summary>
            /// Needs ini from KOM_KONT_VYR_CISLA. It powers the board, pulses MUX0 and opens usbC1,
            /// then calls TEST_KOMUNIKACE_MODEM.
            /// </summary>
            private static void KOMUNIKACE_MODEM()
            {
                if (ini == null)
                    throw new Exception("Soubor neexistuje! " + path_ini);

                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.BIN5, true);               

                BINNastav(BINPIN.BIN3, true);
                wait.ms(1000);


                // MUX0 goes SBIAS, then I2C_BUSY for 1 s, then back to SBIAS. The DMUX side keeps
                // I2C_BUSY throughout.
                MUXNastav(MUX0.SBIAS, MUX1.E, MUX2.E, MUX3.E, MUX4.DTR, MUX5.RTS, MUX6.E, MUX7.SIGN);
                DMUXNastav(DMUX0.I2C_BUSY, DMUX1.NULL, DMUX2.NULL, DMUX3.NULL, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);

                MUXNastav(MUX0.I2C_BUSY, MUX1.E, MUX2.E, MUX3.E, MUX4.DTR, MUX5.RTS, MUX6.E, MUX7.SIGN);
                DMUXNastav(DMUX0.I2C_BUSY, DMUX1.NULL, DMUX2.NULL, DMUX3.NULL, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);
                wait.ms(1000);


                MUXNastav(MUX0.SBIAS, MUX1.E, MUX2.E, MUX3.E, MUX4.DTR, MUX5.RTS, MUX6.E, MUX7.SIGN);
                DMUXNastav(DMUX0.I2C_BUSY, DMUX1.NULL, DMUX2.NULL, DMUX3.NULL, DMUX4.DTR, DMUX5.RTS, DMUX6.NULL, DMUX7.TXD);


                // The port speed comes from the CONFIG section of ini and defaults to 57600.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                // The wait before testing is CAS_ZAP seconds from ini, defaulting to 1.
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));

                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);

            }
            /// <summary>
            /// Sends the last AT_prikazy entry from ini to the modem. It returns at once if ini is
            /// null.
            /// </summary>
            private static void OdpojModem()
            {
                if (ini == null)
                    return;
                try
                {
                    Dictionary<IniReaderModem.tvalue, string> d = ini.GetDictLast("AT_prikazy");
                    // A retry value above 255 or not numeric makes Convert.ToByte throw. A missing
                    // key throws KeyNotFoundException.
                    ModemAnswer(usbC1, usbC1, d[IniReaderModem.tvalue.command], d[IniReaderModem.tvalue.answer],
                       Convert.ToByte(d[IniReaderModem.tvalue.retry]), Convert.ToUInt32(d[IniReaderModem.tvalue.timeout]));
                }
                catch
                {
                }
            }
        }
    }
}
