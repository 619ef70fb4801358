/*
 * Runs measurement steps for one board variant on a test fixture. Each step routes signals through
 * the MUX and DMUX banks, sets the two supplies with ZNastav, switches fixture pins with
 * BINNastav, waits for the circuit to settle, and takes a reading with MNastav plus MCti or
 * CekejNaInterval. Each reading is stored by frm.Uloz_do_table under both a _MIN and a _MAX row,
 * so one value is judged against both limits. Most steps end with OdpojSignal. The EEPROM steps
 * compare EEPROM contents read over I2C with an expected image. The modem step sends a command
 * file over usbC1, then reads the IMEI and the firmware version.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Myarray;
using Tester;
using Telves.Comms.Core.Enums;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_LTE_NB_modP2
        {
            static void EEPROM_LTE_NB1_A2_E_WR()
            {
                // Passes the test name and OPERACE_PARAMETRIZACE1, cast to TYP_MODULE_INFO, to
                // EEPROM_LTE_NB1_E_WR. The sibling methods differ only in the name and the value
                // they cast.
                EEPROM_LTE_NB1_E_WR("EEPROM_LTE_NB1_A2_E_WR", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE1);
            }

            static void EEPROM_LTE_NB1_P1_E_WR()
            {
                EEPROM_LTE_NB1_E_WR("EEPROM_LTE_NB1_P1_E_WR", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE2);
            }

            static void EEPROM_LTE_NB1_P2_E_WR()
            {
                EEPROM_LTE_NB1_E_WR("EEPROM_LTE_NB1_P2_E_WR", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE3);
            }

            /// <summary>
            /// Builds the expected EEPROM image and an empty one for the same module type. It fills
            /// the empty one by reading four blocks over I2C, then records OK only if IsEqual finds
            /// the two objects equal.
            /// </summary>
            static void EEPROM_LTE_NB1_E_RD(string parametr, TYP_MODULE_INFO typ_modulu)
            {
                // eeprom_wr is never written to the device here. It serves only as the expected
                // value, and beyond what the constructor sets, only serialNo and PCBver are filled
                // in below.
                EEPROM.WRITE_M24C01 eeprom_wr = new EEPROM.WRITE_M24C01(typ_modulu);
                EEPROM.WRITE_M24C01 eeprom_rd = new EEPROM.WRITE_M24C01(typ_modulu);
                // The buffer is first sized for the module-info block. It is then reused for the
                // battery blocks and passed by ref with an explicit length, so CteniI2C may resize
                // or replace it.
                byte[] data = new byte[eeprom_rd.moduleInfo.GetStructSize()];

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.Y6, MUX3.Y6, MUX4.X0, MUX5.X0, MUX6.Y6, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT6, DMUX3.OUT4, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT6, DMUX7.OUT0);
                ZNastav(3.6, 3.6);

                // The board is powered through pins 8, 9 and 10 and left for 100 ms before the I2C
                // reads.
                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);
                BINNastav(BINPIN.PIN10, true);

                wait.ms(100);

                // Convert.ToUInt32 throws FormatException for empty or non-numeric text and
                // OverflowException above 4294967295, and this happens before any EEPROM read.
                eeprom_wr.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                eeprom_wr.moduleInfo.PCBver = HeliosVER_DPS();

                // Each read uses the block's own address constant and size, and each block is
                // deserialized immediately, before the buffer is reused for the next read.
                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_MODULE_INFO, ref data, eeprom_rd.moduleInfo.GetStructSize(), 4);
                eeprom_rd.moduleInfo.Deserialize(data);

                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT, ref data, eeprom_rd.battery.GetStructSize(), 4);
                eeprom_rd.battery.Deserialize(data);

                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_DURATION, ref data, eeprom_rd.batteryDuration.GetStructSize(), 4);
                eeprom_rd.batteryDuration.Deserialize(data);

                CteniI2C(EEPROM_I2C_MODEM_address, EEPROM_ADDR_T_BATT_CONST, ref data, eeprom_rd.batteryConst.GetStructSize(), 4);
                eeprom_rd.batteryConst.Deserialize(data);

                frm.Uloz_do_table(parametr, eeprom_wr.IsEqual(eeprom_rd) ? "OK" : "ERR");
                OdpojSignal();
            }

            static void EEPROM_LTE_NB1_A1_E_RD()
            {
                // Unlike the other read variants, A1 uses the fixed ELCOR_D1 module type instead
                // of an OPERACE_PARAMETRIZACE value.
                EEPROM_LTE_NB1_E_RD("EEPROM_LTE_NB1_A1_E_RD", TYP_MODULE_INFO.ELCOR_D1);
            }

            static void EEPROM_LTE_NB1_A2_E_RD()
            {
                EEPROM_LTE_NB1_E_RD("EEPROM_LTE_NB1_A2_E_RD", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE1);
            }

            static void EEPROM_LTE_NB1_P1_E_RD()
            {
                EEPROM_LTE_NB1_E_RD("EEPROM_LTE_NB1_P1_E_RD", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE2);
            }

            static void EEPROM_LTE_NB1_P2_E_RD()
            {
                EEPROM_LTE_NB1_E_RD("EEPROM_LTE_NB1_P2_E_RD", (TYP_MODULE_INFO)OPERACE_PARAMETRIZACE3);
            }

            /// <summary>
            /// Takes three voltage readings in sequence, D6, then R53/R56, then D7. Each one reuses
            /// the meter and depends on the pin states left by the previous step.
            /// </summary>
            static void D6_MIN()
            {
                string currentTask = "D6_MIN";

                MUXNastav(MUX0.Y3, MUX1.X0, MUX2.X0, MUX3.X0, MUX4.Y2, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT0, DMUX4.OUT1, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);
                ZNastav(3.6, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN4, true);

                wait.ms(100);

                // PIN2 is switched on only after the 100 ms settle with pins 8 and 4. The meter
                // then gets 500 ms before the reading.
                BINNastav(BINPIN.PIN2, true);
                MNastav(MERVST.dc_U, 0);
                wait.ms(500);
                MCti(out double lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 1);
                frm.Uloz_do_table("D6_MAX", lMeasureValue.ToString(), 1);

                currentTask = "U_R53_R56_MIN";

                // The supply stays unchanged and only the routing moves, so this reading is taken
                // with pins 8, 4 and 2 still active.
                MUXNastav(MUX0.X0, MUX1.X0, MUX2.Y2, MUX3.X0, MUX4.Y3, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT7, DMUX3.OUT0, DMUX4.OUT1, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);
                wait.ms(100);
                MCti(out lMeasureValue);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_R53_R56_MAX", lMeasureValue.ToString(), 2);

                // Pins 4 and 2 are released so that D7 is measured with BIN6 instead of PIN4. PIN2
                // is re-applied below after BIN6 settles, in the same order used for D6.
                BINNastav(BINPIN.PIN4, false);
                BINNastav(BINPIN.PIN2, false);

                currentTask = "D7_MIN";

                // This routing matches the D6 routing except for DMUX0, which is OUT7 here instead
                // of OUT0.
                MUXNastav(MUX0.Y3, MUX1.X0, MUX2.X0, MUX3.X0, MUX4.Y2, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT7, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT0, DMUX4.OUT1, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                BINNastav(BINPIN.BIN6, true);

                wait.ms(100);

                BINNastav(BINPIN.PIN2, true);
                MNastav(MERVST.dc_U, 0);

                wait.ms(500);
                MCti(out lMeasureValue);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 1);
                frm.Uloz_do_table("D7_MAX", lMeasureValue.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Measures the supply current once the board is powered, then measures the same
            /// voltage route while the first supply is stepped to 2.8, 2.4 and 2.9. The order of
            /// the supply steps decides which state each row records.
            /// </summary>
            static void I_ZAP_GSM_MIN()
            {
                string currentTask = "I_ZAP_GSM_MIN";

                ZNastav(3.6, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);

                wait.ms(100);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_I, 0);

                wait.ms(500);
                // The current is read through CekejNaInterval under this task name rather than by
                // a single MCti, and the result comes back in lMeasureValue.
                CekejNaInterval(currentTask, out double lMeasureValue, 1, 100, 5000, 1000);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 1);
                frm.Uloz_do_table("I_ZAP_GSM_MAX", lMeasureValue.ToString(), 1);

                //--- U_MODEM_MIN
                currentTask = "U_MODEM_MIN";

                // The first supply is lowered before rerouting, so U_MODEM is read at 2.8 with
                // pins 8 and 9 still on.
                ZNastav(2.8, 0);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);
                wait.ms(100);
                MCti(out lMeasureValue);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_MODEM_MAX", lMeasureValue.ToString(), 2);

                //--- U_COMP_ON_MIN
                currentTask = "U_COMP_ON_MIN";

                // The routing is not changed for the COMP steps, so U_COMP_ON and U_COMP_OFF read
                // the same point as U_MODEM. Only the supply changes, to 2.4 and then to 2.9.
                ZNastav(2.4, 0);

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                // CekejNaInterval is used here with different numeric arguments from the current
                // step above.
                CekejNaInterval(currentTask, out lMeasureValue, 1, 100, 3000, 200);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_COMP_ON_MAX", lMeasureValue.ToString(), 2);

                //--- U_COMP_OFF_MIN
                currentTask = "U_COMP_OFF_MIN";

                ZNastav(2.9, 0);

                MNastav(MERVST.dc_U, 0);
                // The OFF reading waits 1000 ms after the supply change, which is longer than the
                // other voltage steps in this method.
                wait.ms(1000);
                MCti(out lMeasureValue);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_COMP_OFF_MAX", lMeasureValue.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Works through a chain of readings in which the second supply argument of ZNastav is
            /// set to 0.9, 1.2 and then 3.2. The rows also change the routing and the meter mode
            /// (dc_U, dc_I, dc_I1R, dc_Uinv), so each row depends on the state left by the rows
            /// before it.
            /// </summary>
            static void PWR2_0V8_MIN()
            {
                string currentTask = "PWR2_0V8_MIN";

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT2, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                ZNastav(3.6, 0.9);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);

                // Pins 8/9, then 7, then 3 are enabled with 1000 ms between them, and the first
                // reading follows after another 1000 ms.
                wait.ms(1000);

                BINNastav(BINPIN.PIN7, true);

                wait.ms(1000);

                BINNastav(BINPIN.PIN3, true);

                MNastav(MERVST.dc_U, 0);

                wait.ms(1000);

                MCti(out double lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("PWR2_0V8_MAX", lMeasureValue.ToString(), 2);


                currentTask = "PWR2_1V2_MIN";

                // The routing and pins are kept from the 0V8 row, and only the second supply
                // changes, to 1.2.
                ZNastav(3.6, 1.2);

                MNastav(MERVST.dc_U, 0);

                wait.ms(1000);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("PWR2_1V2_MAX", lMeasureValue.ToString(), 2);

                //--- U_EXT_PWR_OFF_MIN
                currentTask = "U_EXT_PWR_OFF_MIN";

                // This point is read while the second supply is still 1.2. U_EXT_PWR_ON reads the
                // same point after 3.2 is applied, so swapping these rows would pair each name
                // with the other supply level.
                MUXNastav(MUX0.Y3, MUX1.X0, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT4, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_OFF_MAX", lMeasureValue.ToString(), 2);

                //--- PWR2_3V0_MIN
                currentTask = "PWR2_3V0_MIN";

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT2, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                ZNastav(3.6, 3.2);

                MNastav(MERVST.dc_U, 0);

                wait.ms(500);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("PWR2_3V0_MAX", lMeasureValue.ToString(), 2);


                //--- U_EXT_PWR_ON_MIN
                currentTask = "U_EXT_PWR_ON_MIN";

                MUXNastav(MUX0.Y3, MUX1.X0, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT4, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_ON_MAX", lMeasureValue.ToString(), 2);

                //--- I_IN_BAT_MIN
                currentTask = "I_IN_BAT_MIN";

                // The routing from U_EXT_PWR_ON is kept, and only the meter mode changes to
                // current.
                MNastav(MERVST.dc_I, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("I_IN_BAT_MAX", lMeasureValue.ToString(), 2);



                //--- I_IN_EXT_MIN
                currentTask = "I_IN_EXT_MIN";

                // PIN9 is released before the meter moves back to the PWR2 route and switches to
                // dc_I1R. U_IN_BAT then reads voltage on that same route.
                BINNastav(BINPIN.PIN9, false);

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT0, DMUX3.OUT2, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_I1R, 0);

                wait.ms(500);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("I_IN_EXT_MAX", lMeasureValue.ToString(), 2);

                //--- U_IN_BAT_MIN
                currentTask = "U_IN_BAT_MIN";

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_IN_BAT_MAX", lMeasureValue.ToString(), 2);

                //--- U_D3_MIN
                currentTask = "U_D3_MIN";

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.Y3, MUX3.Y2, MUX4.X0, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT2, DMUX3.OUT2, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_D3_MAX", lMeasureValue.ToString(), 2);

                currentTask = "U_T1_MIN";
                MUXNastav(MUX0.X0, MUX1.X0, MUX2.Y5, MUX3.X0, MUX4.X0, MUX5.Y2, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT0, DMUX2.OUT2, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT4, DMUX6.OUT0, DMUX7.OUT0);

                // The meter is used in dc_Uinv mode, and the reading is negated before it is
                // stored. For example, a meter value of -0.65 is stored as 0.65.
                MNastav(MERVST.dc_Uinv, 0);

                wait.ms(100);

                MCti(out lMeasureValue);
                lMeasureValue *= (-1);
                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_T1_MAX", lMeasureValue.ToString(), 2);


                OdpojSignal();
            }

            /// <summary>
            /// Powers the board and then extends the routing in three stages, with 100 ms between
            /// them. The load connections (MUX1.Y1, then MUX5.Y1 and DMUX5.OUT1) are therefore
            /// added one at a time before the voltage, the current and the Q1/Q3/Q13 point are
            /// read.
            /// </summary>
            static void U_NAP_MODEM_ZAT_MIN()
            {
                string currentTask = "U_NAP_MODEM_ZAT_MIN";

                MUXNastav(MUX0.X0, MUX1.X0, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);
                ZNastav(3.6, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);

                wait.ms(100);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                wait.ms(100);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.Y3, MUX4.X0, MUX5.Y1, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT1, DMUX6.OUT0, DMUX7.OUT0);

                wait.ms(100);

                MNastav(MERVST.dc_U, 0);

                wait.ms(500);
                MCti(out double lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_NAP_MODEM_ZAT_MAX", lMeasureValue.ToString(), 2);

                //--- I_NAP_MODEM_ZAT_MIN
                currentTask = "I_NAP_MODEM_ZAT_MIN";

                // The current is read on the same route as the voltage before it, with only the
                // meter mode switched.
                MNastav(MERVST.dc_I, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 1);
                frm.Uloz_do_table("I_NAP_MODEM_ZAT_MAX", lMeasureValue.ToString(), 1);

                //--- U_Q1_Q3_Q13_MIN
                currentTask = "U_Q1_Q3_Q13_MIN";

                // Both MUX3 and MUX6 change here while the load connections stay in place, so this
                // voltage is measured under the same load.
                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.Y2, MUX4.X0, MUX5.Y1, MUX6.Y3, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT1, DMUX6.OUT4, DMUX7.OUT0);

                MNastav(MERVST.dc_U, 0);

                wait.ms(100);

                MCti(out lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 1);
                frm.Uloz_do_table("U_Q1_Q3_Q13_MAX", lMeasureValue.ToString(), 1);

                OdpojSignal();
            }

            /// <summary>
            /// Sets both supplies to 0, powers the board through pins 8 and 2, and reads one
            /// voltage after 1000 ms. OdpojSignal runs before the check below, so the fixture is
            /// disconnected before the exception is thrown.
            /// </summary>
            static void U_SUPERKAP_MIN()
            {
                string currentTask = "U_SUPERKAP_MIN";

                MUXNastav(MUX0.Y0, MUX1.X0, MUX2.Y3, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT3, DMUX1.OUT0, DMUX2.OUT7, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);

                ZNastav(0, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN2, true);

                MNastav(MERVST.dc_U, 0);

                wait.ms(1000);

                MCti(out double lMeasureValue);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("U_SUPERKAP_MAX", lMeasureValue.ToString(), 2);

                OdpojSignal();

                // Stav is queried for the two rows just written. If either row does not pass, an
                // exception propagates to the caller.
                if (!Stav("U_SUPERKAP_MIN") || !Stav("U_SUPERKAP_MAX"))
                {
                    throw new Exception("Nelze pokračovat v měření");
                }
            }

            /// <summary>
            /// Programs the modem from the command file named in the current grid row, then reads
            /// the IMEI and the firmware version. Afterwards the modem is told to power down and
            /// the fixture is de-energised. It throws an exception if the file is absent or the SIM
            /// check fails.
            /// </summary>
            static void PROG_MODEM_SIM7020E()
            {
                string currentTask = "PROG_MODEM_SIM7020E";

                string DPS_error = string.Empty;
                string iMEI = string.Empty;
                string FW_ver = string.Empty;
                string msg = string.Empty;

                ZNastav(3.6, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);

                wait.ms(100);

                // The routing is applied in stages, with MUX7 going to Y1 and then to Y0, and MUX4
                // and MUX5 joining in the last stage. A 3 s wait follows before any modem command
                // is sent.
                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.X0, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT6, DMUX5.OUT5, DMUX6.OUT0, DMUX7.OUT4);

                wait.ms(500);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.X0, MUX7.Y1);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT6, DMUX5.OUT5, DMUX6.OUT0, DMUX7.OUT4);
                wait.ms(1000);

                MUXNastav(MUX0.X0, MUX1.Y1, MUX2.X0, MUX3.X0, MUX4.Y6, MUX5.Y5, MUX6.X0, MUX7.Y0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT6, DMUX5.OUT5, DMUX6.OUT0, DMUX7.OUT4);
                wait.s(3);

                currentTask = "PROG_MODEM_SIM7020E";

                // The PATH cell value is appended directly to StartupPath, so it must supply any
                // path separator itself. A null cell adds nothing, which leaves the path equal to
                // StartupPath.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value;
                if (!File.Exists(path))
                {
                    throw new Exception("(!File.Exists(" + path + "))");
                }


                // usbC1 is passed for both port arguments. The AT_CPIN check must succeed before
                // any file line is sent.
                if (!ModemAnswer(usbC1, usbC1, AT_CPIN, (AT_CPIN_OK), 25))
                {
                    throw new Exception("Nebyla vložená SIM karta");
                }

                MonitorPrint("\r\n==========\r\nzápis ze souboru");

                // Each file line is sent in order and must be answered with OK. The first line
                // that fails is kept and the loop stops, so later lines are not sent. An empty
                // file or all-OK answers leave DPS_error empty, which records OK.
                foreach (string s in File.ReadAllLines(path))
                {
                    if (!ModemAnswer(usbC1, usbC1, s, OK, 7))
                    {
                        // An empty failing line is recorded as a pair of quotes, so the ERR text
                        // still shows which line it was.
                        DPS_error = s.Length > 0 ? s : "\"\"";
                        break;
                    }
                }
                frm.Uloz_do_table(currentTask, string.IsNullOrEmpty(DPS_error) ? "OK" : "ERR(zápis ze souboru " + DPS_error + " na 38400Bd)");


                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // This overload returns the raw response through msg. Only the digit line is kept
                // as the IMEI and stored in the database against the serial-number text. If the
                // call fails, iMEI stays empty and the row records ERR.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref msg, 7, 1000))
                {
                    iMEI = OnlyDigitLine(msg);
                    GenDB.DB.DeleteInsertIMEI(iMEI, frm.txtVyrC.Text);
                    MonitorPrint("\r\n==========\r\nIMEI: " + iMEI + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                }
                frm.Uloz_do_table("IMEI", !string.IsNullOrEmpty(iMEI) ? iMEI : "ERR (čtení IMEI)");


                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // The expected answer is an empty string here, and the version is taken from the
                // response with MyArray.StringLine using index -2. If the call fails, FW_ver stays
                // empty.
                if (ModemAnswer(usbC1, usbC1, FW, "", ref msg, 7, 1000))
                {
                    FW_ver = MyArray.StringLine(msg, -2);

                }

                // Only these two exact, untrimmed strings are written by Uloz_do_Hodnota. The
                // table row below stores any non-empty version after Trim.
                if (FW_ver == "1752B16SIM7020E" || FW_ver == "1752B02SIM7020E_V5")
                {
                    frm.Uloz_do_Hodnota("VER_SW_MODEM", FW_ver);
                }

                frm.Uloz_do_table("VER_SW_MODEM", !string.IsNullOrEmpty(FW_ver) ? FW_ver.Trim() : "ERR (čtení VER FW)");

                // The power-down answer is not checked. After 2 s, BINNastav is called with 0 and
                // both supplies are zeroed before the final routing and OdpojSignal.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, OK, 1);

                wait.s(2);

                BINNastav(0);
                ZNastav(0, 0);

                MUXNastav(MUX0.X0, MUX1.Y0, MUX2.X0, MUX3.X0, MUX4.X0, MUX5.Y1, MUX6.X0, MUX7.Y0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT0, DMUX3.OUT7, DMUX4.OUT0, DMUX5.OUT1, DMUX6.OUT0, DMUX7.OUT4);

                wait.s(1);

                OdpojSignal();
            }

            /// <summary>
            /// Applies 3.9 on the first supply with pins 8 and 9, waits 5000 ms, and then reads the
            /// voltage through CekejNaInterval. It stores that one value under both the MIN and MAX
            /// rows.
            /// </summary>
            static void MODUL_BAT_SUP_MIN()
            {
                string currentTask = "MODUL_BAT_SUP_MIN";

                MUXNastav(MUX0.X0, MUX1.Y0, MUX2.Y3, MUX3.X0, MUX4.X0, MUX5.X0, MUX6.Y2, MUX7.X0);
                DMUXNastav(DMUX0.OUT0, DMUX1.OUT3, DMUX2.OUT7, DMUX3.OUT0, DMUX4.OUT0, DMUX5.OUT0, DMUX6.OUT0, DMUX7.OUT0);
                ZNastav(3.9, 0);

                BINNastav(BINPIN.PIN8, true);
                BINNastav(BINPIN.PIN9, true);

                MNastav(MERVST.dc_U, 0);

                wait.ms(5000);

                CekejNaInterval(currentTask, out double lMeasureValue, 2, 100, 30000, 0);

                frm.Uloz_do_table(currentTask, lMeasureValue.ToString(), 2);
                frm.Uloz_do_table("MODUL_BAT_SUP_MAX", lMeasureValue.ToString(), 2);

                OdpojSignal();
            }
        }
    }
}
