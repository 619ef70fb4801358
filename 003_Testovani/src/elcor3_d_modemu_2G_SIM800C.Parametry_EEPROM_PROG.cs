/*
 * Runs hardware test steps for two boards on a shared tester and stores each result in the form's
 * results table. The tester uses signal routing (MUXNastav/DMUXNastav), supplies (ZNastav), binary
 * pins (BINNastav), a measuring range (MNastav) and readers (MCti, CteniI2C, ModemAnswer,
 * TestKomunikace). Every step follows the same order: route the signals, power the board, wait for
 * it to settle, read, store the value with frm.Uloz_do_table, and then mostly call OdpojSignal to
 * return to an idle state. In the second class, Parametry opens the tester and both USB converters
 * and calls the step for each selected grid row. It closes the modem and tester in a finally
 * block. Both classes share the static state of the enclosing partial class Testy: frm, usbC0,
 * usbC1 and tester.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    /// <summary>
    /// funkce pro testy jsou rozdělené do hlavních tříd
    /// společné funkce jsou zde v této třídě
    /// 
    /// STRUKTURA TESTERU
    /// USB konektor č. 0 (P9)
    /// USBC0 --> CP2103 P9 --> USART1 --> MODBUS
    /// USB konektor č. 1 (P10)
    /// USBC1 --> CP2103 P10 --> USART2
    /// 
    /// </summary>
    internal static partial class Testy
    {
        public static partial class elcor3_d_EDT
        {
            /// <summary>
            /// Measures in this order at a 3.6 V supply: a calibration value, then the TP4, TP5 and
            /// TP7 voltages with BIN6 off, with BIN6 on, and with a relay switched in (REL_1, REL_2
            /// and REL_3 in turn). Each single reading is written under both the _MIN and _MAX
            /// parameter names, so both limit rows hold the same measured value.
            /// </summary>
            private static void KALIBZ0P_3V6()
            {
                // Starts from the idle routing and all-off pins, so nothing left from a previous
                // step changes the calibration.
                OdpojSignal();
                ZNastav(3.6, 3.6);
                wait.ms(100);

                string parametr = "KALIBZ0P_3V6";

                // For calibration, only MUX2 (_3) and MUX6 (_2) leave the idle position _7, and
                // DMUX channel 2 is set to CHTEST_U.
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._3,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHTEST_U,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                ZNastav(3.6, 0);
                // DPS_4 is switched on here and never switched off in this method. The later DPS_4
                // calls re-send the same state.
                BINNastav(Tester.BINPIN.DPS_4, true);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                // Waits a full second before calibrating, longer than the 500 ms used for the
                // later readings.
                wait.ms(1000);
                // d_V is reused as the output variable for every later MCti reading, so each
                // reading overwrites it.
                double d_V = KalibZ0q(3.6, 0.2);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);

                ZNastav(3.6, 0);

                // For TP4, MUX1 moves to _3 and DMUX channel 1 to CHIN_U7_NAP_3p6, while MUX2
                // returns to _7, which drops the calibration path.
                parametr = "U_TP4_OFF_MIN";
                MUXNastav(MUX0._7,
                    MUX1._3,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CHIN_U7_NAP_3p6,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                // This BIN6 state is the only difference between the TP4 OFF reading and the TP4
                // ON reading below.
                BINNastav(Tester.BINPIN.BIN6, false);//OFF/ON
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                // The same number is written under the MAX row as under the MIN row.
                frm.Uloz_do_table("U_TP4_OFF_MAX", d_V.ToString(), 2);

                // The routing and measuring range are sent again, identical to the OFF reading.
                // Only BIN6 is switched on.
                parametr = "U_TP4_ON_MIN";
                MUXNastav(MUX0._7,
                    MUX1._3,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CHIN_U7_NAP_3p6,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                BINNastav(Tester.BINPIN.BIN6, true);//OFF/ON
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP4_ON_MAX", d_V.ToString(), 2);

                // Moves MUX1 to _2 and MUX6 to _7 and puts CHTEST_R on DMUX channel 2. BIN6 is
                // still on from the previous reading, and REL_1 is added on top of it.
                parametr = "U_TP4_R2_MIN";
                MUXNastav(MUX0._7,
                    MUX1._2,
                    MUX2._3,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CHIN_U7_NAP_3p6,
                    DMUX.CHTEST_R,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                BINNastav(Tester.BINPIN.DPS_4, true);
                // Nothing in this method switches REL_1 back off, so it stays on during the TP5
                // and TP7 readings until the final OdpojSignal.
                BINNastav(Tester.BINPIN.REL_1, true);
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP4_R2_MAX", d_V.ToString(), 2);

                // TP5 is read through MUX7._3 and DMUX channel 7 (CHIN_U5), with DMUX channels 1
                // and 2 disabled again.
                parametr = "U_TP5_OFF_MIN";
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._3);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U5);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                // BIN6 is switched off explicitly, because it was still on from the TP4 relay
                // reading.
                BINNastav(Tester.BINPIN.BIN6, false);//OFF/ON
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP5_OFF_MAX", d_V.ToString(), 2);

                parametr = "U_TP5_ON_MIN";
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._3);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U5);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                BINNastav(Tester.BINPIN.BIN6, true);//OFF/ON
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP5_ON_MAX", d_V.ToString(), 2);

                // The relay variant for TP5 routes MUX7._2 and CHTEST_R on DMUX channel 2, and
                // adds REL_2 to the relays already on.
                parametr = "U_TP5_R13_MIN";
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._3,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._7,
                    MUX7._2);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHTEST_R,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U5);
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                BINNastav(Tester.BINPIN.DPS_4, true);
                BINNastav(Tester.BINPIN.REL_2, true);
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP5_R13_MAX", d_V.ToString(), 2);

                // The TP7 readings disable the DMUX through DMUXEnable before routing. Only the
                // TP7 steps make this call.
                parametr = "U_TP7_OFF_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX, false);
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._3,
                    MUX6._2,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U7_U5,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                BINNastav(Tester.BINPIN.BIN6, false);//OFF/ON
                wait.ms(500);
                // Here the measuring range is set after BIN6 and the 500 ms wait, and is followed
                // by its own 100 ms wait. The other readings use the opposite order.
                MNastav(Tester.MERVST.U7_NAP_3p6, 0);
                wait.ms(100);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP7_OFF_MAX", d_V.ToString(), 2);

                // Reuses the TP7 routing and range unchanged. Only BIN6 is toggled on before the
                // 500 ms wait.
                parametr = "U_TP7_ON_MIN";
                BINNastav(Tester.BINPIN.BIN6, true);//OFF/ON
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP7_ON_MAX", d_V.ToString(), 2);


                // Calls DMUXEnable again, moves MUX5 to _2, and adds CHTEST_R on DMUX channel 2,
                // keeping CHIN_U7_U5 on channel 5.
                parametr = "U_TP7_R1_MIN";
                DMUXEnable(ModbusPPZ.ADDR.DMUX, false);
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._3,
                    MUX3._7,
                    MUX4._7,
                    MUX5._2,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHTEST_R,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U7_U5,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                BINNastav(Tester.BINPIN.REL_3, true);
                wait.ms(500);
                MCti(out d_V);
                frm.Uloz_do_table(parametr, d_V.ToString(), 2);
                frm.Uloz_do_table("U_TP7_R1_MAX", d_V.ToString(), 2);
                // REL_3 is the only relay this method switches back off itself. OdpojSignal below
                // clears every pin anyway.
                BINNastav(Tester.BINPIN.REL_3, false);

                // Leaves the board unpowered, with the idle routing, for the next step.
                OdpojSignal();
            }

            /// <summary>
            /// Measures a time interval with the tester timer and stores it as both TIME_TP9_MIN
            /// and TIME_TP9_MAX. The board is powered with DMUX channels 3 and 4 on CHIN_U7_R6 and
            /// the timer is started. The routing is then switched, and the timer is read with TCti.
            /// </summary>
            private static void TIME_TP9_MIN()
            {
                string parametr = "TIME_TP9_MIN";
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._6,
                    MUX4._1,
                    MUX5._7,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U7_R6,
                    DMUX.CHIN_U7_R6,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                // Only the first supply argument is set, to 3.6 V, and DPS_4 powers the board.
                ZNastav(3.6, 0);
                BINNastav(Tester.BINPIN.DPS_4, true);

                // Waits 200 ms after power-up. The timer is then started before ChybaTester and
                // the rerouting.
                wait.ms(200);
                // USER_I2C_sda_up (VA26 - PP13) direct mode input sampling accuracy 1 x HCLK
                // USER_I2C_scl_up (VA27 - PP13) direct mode input sampling accuracy 8 x HCLK
                tester.TStart(true);

                // Runs between starting the timer and changing the routing, so whatever it does
                // happens inside the timed window.
                ChybaTester();

                // The second routing changes only MUX4 (_1 to _0) and DMUX channel 3 (disabled),
                // leaving channel 4 on CHIN_U7_R6. This switch happens while the timer is running.
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._6,
                    MUX4._0,
                    MUX5._7,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U7_R6,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);

                // The value from TCti is stored unchanged as text under both limit names.
                double d_us = tester.TCti();
                frm.Uloz_do_table(parametr, d_us.ToString(), 2);
                frm.Uloz_do_table("TIME_TP9_MAX", d_us.ToString(), 2);

                // OdpojSignal is reached only if TCti and the storing calls return normally.
                OdpojSignal();
            }

            //// TEST TP12: EEPROM_EDT_RD
            private static void EEPROM_EDT_RD()
            {
                // Checks the module-info block of the KP005_029 panel. An expected instance is
                // built from the serial number typed in the form and the PCB version from
                // HeliosVER_DPS. The stored struct is read over I2C and deserialized into a second
                // instance, and the two are compared with IsEqual. Any mismatching field gives
                // ERR.
                string id_param = "EEPROM_EDT_RD";

                // RespModuleInfo holds the expected values and ModuleInfo receives the data read
                // from the EEPROM. Both are created for the same module type, so their struct
                // layouts and sizes match.
                EEPROM.WRITE_M24C01 RespModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP005_029_syrerex3_d_panel);
                EEPROM.WRITE_M24C01 ModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP005_029_syrerex3_d_panel);
                // The buffer has exactly the serialized struct size, which is also the length
                // passed to CteniI2C.
                Byte[] m_info = new Byte[ModuleInfo.moduleInfo.GetStructSize()];

                // PP1, PP2, PP4, PP5
                MUXNastav(MUX0._7,
                    MUX1._7,
                    MUX2._6,
                    MUX3._6,
                    MUX4._7,
                    MUX5._7,
                    MUX6._6,
                    MUX7._7);
                // => I2C0 -> PP4, PP5
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U7_R4,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS);
                // Unlike the other EDT steps, both supply arguments are set to 3 here.
                ZNastav(3, 3);
                BINNastav(Tester.BINPIN.DPS_4, true);
                wait.ms(100);
                // Convert.ToUInt32 throws FormatException for empty or non-numeric text and
                // OverflowException above UInt32.MaxValue. Either exception leaves the method
                // before OdpojSignal.
                RespModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text.ToString());
                RespModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                // Reads the block starting at offset 0 of I2C device 168 into m_info.
                CteniI2C(168, 0, ref m_info, ModuleInfo.moduleInfo.GetStructSize(), 4);
                ModuleInfo.moduleInfo.Deserialize(m_info);

                // Only the OK or ERR verdict is stored. The read values themselves are not written
                // to the table.
                frm.Uloz_do_table(id_param, RespModuleInfo.IsEqual(ModuleInfo) ? "OK" : "ERR");

                OdpojSignal();
            }


            /// <summary>
            /// Tests the UART link between the two USB converters through the board in both
            /// directions. The first direction is tested at 9600 Bd and then 115200 Bd with usbC0
            /// DTR high and the first routing. usbC0 DTR is then dropped, MUX4 and DMUX channel 4
            /// are rerouted, and the reverse direction is tested at the same two rates. Each run
            /// passes 50 to TestKomunikace and stores OK or ERR under its own parameter name.
            /// </summary>
            private static void KOM_EDT_CPU_9600()
            {
                usbC0.Open_Desc("PPZ148C0", 9600);
                usbC1.Open_Desc("PPZ148C1", 9600);
                usbC0.SetDtr(true);
                usbC1.SetDtr(false);

                string id_param = "KOM_EDT_CPU_9600";

                MUXNastav(MUX0._4,
                    MUX1._6,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._5,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                // Only the first supply argument is set, to 3.6 V. Every DMUX channel stays
                // disabled for the first direction.
                ZNastav(3.6, 0);
                BINNastav(Tester.BINPIN.DPS_4, true);
                wait.ms(100);
                frm.Uloz_do_table(id_param, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                id_param = "KOM_EDT_CPU_115200";
                // The baud rate is changed on both open ports without reopening them or changing
                // the routing. The ports must keep the same rate, or the 115200 test compares
                // mismatched framing.
                usbC0.SetBaud(115200);
                usbC1.SetBaud(115200);
                frm.Uloz_do_table(id_param, TestKomunikace(usbC0, usbC1, 50) ? "OK" : "ERR");

                id_param = "KOM_CPU_EDT_9600";
                usbC0.SetDtr(false);
                usbC0.SetBaud(9600);
                usbC1.SetBaud(9600);
                // Only MUX4 (_7 to _6) and DMUX channel 4 (CHIN_U6_OUT) differ from the first
                // routing.
                MUXNastav(MUX0._4,
                    MUX1._6,
                    MUX2._7,
                    MUX3._7,
                    MUX4._6,
                    MUX5._5,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                wait.ms(100);
                frm.Uloz_do_table(id_param, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");

                id_param = "KOM_CPU_EDT_115200";
                usbC0.SetBaud(115200);
                usbC1.SetBaud(115200);
                frm.Uloz_do_table(id_param, TestKomunikace(usbC1, usbC0, 50) ? "OK" : "ERR");
            }

            #region CONSTANTS

            /// <summary>
            /// Holds register numbers as compile-time constants. heslo (374) and status (382) are
            /// ushort because they exceed the byte range used by the first three.
            /// </summary>
            private struct regCPU
            {
                public const byte ver_sw = 1;
                public const byte ver_hw = 0;
                public const byte vyr_c = 2;
                public const ushort heslo = 374;
                public const ushort status = 382;
            }
            #endregion CONSTANTS
        }

        public static partial class elcor3_d_modemu_2G_SIM800C
        {
            /// <summary>
            /// Static state shared by this class's steps. Parametry clears all three fields only
            /// for the communication-test and modem-configuration operations. For other operations
            /// they keep whatever an earlier call left in them.
            /// </summary>
            private static IniReaderModem ini;
            private static string path_ini;
            private static string vyr_c_modemu;

            /// <summary>
            /// Runs the selected test steps for the 2G SIM800C modem board. Rows are taken from the
            /// grid's DataTable, and the tester and both USB converters are opened. For each row
            /// still without a result, the step for its PARAMETR is called. The modem and tester
            /// are shut down in finally, even when a step throws, for example the serial-number
            /// check.
            /// </summary>
            public static void Parametry()
            {
                // The cast is outside the try, so a DataSource that is not a DataTable throws
                // InvalidCastException before the tester is opened or the finally block is
                // entered.
                System.Data.DataTable dt = (System.Data.DataTable)frm.grid.DataSource;
                try
                {
                    // pokud je zaškrtlý checkbox "test"
                    System.Data.DataRow[] r = dt.Select((frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""));
                    // Returning here still runs the finally block, so OdpojModem and Tester_Close
                    // are called without a prior Tester_Open.
                    if (r == null || r.Length.Equals(0)) return;

                    // The operation chosen in the form picks the tester descriptor. PPZ394 is used
                    // for the communication test and modem configuration, and PPZ386 for all other
                    // operations.
                    switch (frm.id_operace_input)
                    {
                        case OPERACE_TEST_KOMUNIKACE_PRISTROJE:
                        case OPERACE_KONFIGURACE_MODEMU:
                            Tester_Open("PPZ394", 10);
                            ini = null;
                            path_ini = string.Empty;
                            vyr_c_modemu = string.Empty;
                            break;

                        default:
                            Tester_Open("PPZ386", 10);
                            break;
                    }
                    // USB konv. USBC0 --> CP2103 P9 --> USART1 DEBUG 
                    usbC0.Open_Desc("PPZ148C0", 9600); // P9
                    // USB konv. USBC1 --> CP2103 P10 --> USART2 MODEM
                    usbC1.Open_Desc("PPZ148C1", 9600); // P10

                    // The rows are selected once before the loop, but Namereno is checked on every
                    // pass. A step that fills several rows in one call (for example KALIBZ0P_5V0
                    // for the U_NAP and IVST rows) therefore makes the later rows skip, provided
                    // their values were stored.
                    foreach (System.Data.DataRow row in r)
                    {
                        // získám id z datagridu a najdu pro něj odpovídající řádek v db
                        string id_param = row["PARAMETR"].ToString();
                        // pokud v db existují speciální operace pro dané PK, tak je provedu --> switch
                        if (string.IsNullOrEmpty(id_param) || !string.IsNullOrEmpty(Namereno(id_param))) continue;
                        frm.Blikej_gridem(id_param);

                        // Several parameter names map to one method that measures them together.
                        // Names not listed fall to default and are skipped without any result.
                        switch (id_param)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            #region ZÁKLADNÍ TESTOVÁNÍ
                            case "KONT_VYR_CISLA":
                                KONT_VYR_CISLA();
                                break;
                            case "EEPROM_2G_SIM800C_SYREREX_WR":
                                EEPROM_2G_SIM800C_SYREREX_WR();
                                break;
                            case "PROG_MODEM":
                                PROG_MODEM();
                                break;
                            case "EEPROM_2G_SIM800C_SYREREX_RD":
                                EEPROM_2G_SIM800C_SYREREX_RD();
                                break;
                            case "EEPROM_KP100_049_RD":
                                EEPROM_KP100_049_RD();
                                break;                                
                            case "EEPROM_KP100_049_WR":
                                EEPROM_KP100_049_WR();
                                break;
                            case "KALIBZ0P_3V0":
                            case "I_KLID_MIN":
                            case "I_KLID_MAX":
                                KALIBZ0P_3V0();
                                break;
                            case "KALIBZ1P_4V5":
                                KALIBZ1P_4V5();
                                break;
                            case "TIME_PULZ_ON_MIN":
                            case "TIME_PULZ_ON_MAX":
                            case "VDD_EXT_28V_MIN":
                            case "VDD_EXT_28V_MAX":
                            case "U_TP8_LOGOUT_ON_MIN":
                            case "U_TP8_LOGOUT_ON_MAX":
                            case "TEST_MODEM":
                            case "IKL_VBAT_SLEEP_MIN":
                            case "IKL_VBAT_SLEEP_MAX":
                            case "U_TP8_LOGOUT_OFF_MIN":
                            case "U_TP8_LOGOUT_OFF_MAX":
                            case "I_MODEM_OFF_MIN":
                            case "I_MODEM_OFF_MAX":
                                TIME_PULZ_ON_MIN();
                                break;
                            case "KALIBZ0P_5V0":
                            case "U_NAP38_5V5_MIN":
                            case "U_NAP38_5V5_MAX":                            
                            case "IVST_55_ZAT_MIN":
                            case "IVST_55_ZAT_MAX":
                            case "U_NAP_38_3V0_MIN":
                            case "U_NAP_38_3V0_MAX":
                            case "IVST_30_ZAT_MIN":
                            case "IVST_30_ZAT_MAX":
                            case "I_OMEZ_MIN":
                            case "I_OMEZ_MAX":
                                KALIBZ0P_5V0();
                                break;
                            #endregion

                            case "I_INA230_MIN":
                            case "I_INA230_MAX":
                                I_INA230_MIN();
                                break;
                            case "U_Q2_OFF_MIN":
                            case "U_Q2_OFF_MAX":
                            case "U_Q2_ON_MIN":
                            case "U_Q2_ON_MAX":
                                U_Q2_OFF_MIN();
                                break;
                            case "U_Q8_MIN":
                            case "U_Q8_MAX":
                            case "U_Q1_Q4_MIN":
                            case "U_Q1_Q4_MAX":
                                U_Q8_MIN();
                                break;
                            case "U_TP15_VCC_ZAP_MIN":
                            case "U_TP15_VCC_ZAP_MAX":
                            case "U_TP15_MOD_ON_MIN":
                            case "U_TP15_MOD_ON_MAX":
                                U_TP15_VCC_ZAP_MIN();
                                break;
                            case "U1_ON_NAP_MIN":
                            case "U1_ON_NAP_MAX":
                            case "I_U1_ON_MIN":
                            case "I_U1_ON_MAX":
                                U1_ON_NAP_MIN();
                                break;
                            case "U2_ON_NAP_MIN":
                            case "U2_ON_NAP_MAX":
                            case "I_U2_ON_MIN":
                            case "I_U2_ON_MAX":
                                U2_ON_NAP_MIN();
                                break;
                            case "PRACOVISTE":
                                PRACOVISTE();
                                break;
                            #region KOMUNIKACE
                            case "KOM_KONT_VYR_CISLA":
                            case "KOM_TYP_MODEMU":                            
                                KOM_KONT_VYR_CISLA();
                                break;
                            case "KOM_I_KLID_MIN":
                            case "KOM_I_KLID_MAX":
                                KOM_I_KLID_MIN();
                                break;
                            case "TYP_MODEMU_MODEM":
                            case "TEST_AT":
                            case "ECHO_OFF":
                            case "SIM_OK":
                            case "VERZE_FW_MODEMU":
                            case "IMEI":
                            case "SILA_SIGNALU":
                                KOMUNIKACE_MODEM();
                                break;
                            #endregion

                            // continue has the same effect as break here, because nothing follows
                            // the switch in the loop body.
                            default:
                                continue;
                        }
                    }
                }
                finally
                {
                    // Runs after success, after an early return and after an exception alike. The
                    // USB converters opened above are not closed here.
                    OdpojModem();
                    Tester_Close();
                }
            }

            // vypnutí napájení 3V + 5V
            private static void OdpojSignal()
            {
                // Returns to the idle state used between steps: all binary pins off, both supplies
                // 0, every MUX at _7 except MUX6 at _2, and every DMUX channel disabled. The 200
                // ms pause lets the supplies discharge before the next step powers the board
                // again.
                BINNastav(0x0000);
                ZNastav(0, 0);
                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._7,
                    MUX5._7,
                    MUX6._2,
                    MUX7._7);

                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(200);
            }

            #region ZÁKLADNÍ TESTOVÁNÍ ZAŘÍZENÍ
            // celkem je 16 bajtů
            // modul typu KP100_040 má instanci třídy EEPROM.WRITE_M24C6 načtenou v bloku asi od 0080. adresy
            private static void KONT_VYR_CISLA()
            {
                // Reads the module-info block from the EEPROM and compares only serialNo with the
                // number typed in the form. A mismatch is stored as ERR and then raises an
                // exception, which stops the rest of the run through Parametry's finally.
                string id_param = "KONT_VYR_CISLA";

                // načítám do instance moduleInfo třídy EEPROM.WRITE_M24C6 z 0080. adresy
                EEPROM.WRITE_M24C01 RespModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_040_SYREREX_2G_SIM800C);
                Byte[] m_info = new Byte[RespModuleInfo.moduleInfo.GetStructSize()];

                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._6,
                    MUX3._6,
                    MUX4._1,
                    MUX5._7,
                    MUX6._6,
                    MUX7._7);
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U7_R4,
                    DMUX.CHIN_U7_R2,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS);
                // Only the second supply argument is set, to 3. The _5V_S5 pin is switched on
                // together with it.
                ZNastav(0, 3);// od KP100_C17_R00
                /*U8 stab 12V až 5V*/BINNastav(Tester.BINPIN._5V_S5, true);

                // Selects the U7_NAP_5p0 measuring range. The two EEPROM read steps below skip
                // this call.
                MNastav(Tester.MERVST.U7_NAP_5p0, 0);
                wait.ms(100);

                // načítám m_info ze vstupní instance ModuleInfo třídy EEPROM.WRITE_M24C6
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref m_info, m_info.Length, 4);
                RespModuleInfo.moduleInfo.Deserialize(m_info);

                // Unlike the _RD steps, only the serial number is compared. Other fields, such as
                // PCBver, may differ and the result is still OK.
                frm.Uloz_do_table(id_param, (RespModuleInfo.moduleInfo.serialNo == Convert.ToUInt32(frm.txtVyrC.Text)) ? "OK" : "ERR");
                // Stav reads back the verdict just stored. On ERR, the throw skips OdpojSignal
                // here, but Parametry's finally still shuts down the modem and tester.
                if (!Stav(id_param))
                    throw new Exception("Špatně zapsané výrobní číslo");
                OdpojSignal();
            }

            // TEST EEPROM ZÁPIS; !! DO TABULÉK SE KVŮLI KONZISTENCI NEZAPISUJÍ VÝROB ČÍSLA !!
            // celkem je 16 bajtů, vyrobní číslo je na adrese 5
            private static void EEPROM_2G_SIM800C_SYREREX_WR()
            {
                // Builds the module-info struct from the form's serial number and the PCB version
                // from HeliosVER_DPS, serializes it and writes it over I2C at the module-info
                // address. OK is stored whenever ZapisI2C returns, because no readback happens
                // here. The written content is compared in EEPROM_2G_SIM800C_SYREREX_RD.
                string id_param = "EEPROM_2G_SIM800C_SYREREX_WR";
                // v instanci RespModuleInfo se nachází zdrojová data, která se postupně zapisují do m_info
                EEPROM.WRITE_M24C01 RespModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_040_SYREREX_2G_SIM800C);
                Byte[] m_info = new Byte[RespModuleInfo.moduleInfo.GetStructSize()];

                // PP2, PP3, PP4, PP5
                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._6,
                    MUX3._6,
                    MUX4._1,
                    MUX5._7,
                    MUX6._6,
                    MUX7._7);
                // => I2C0 -> PP4, PP5
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U7_R4,
                    DMUX.CHIN_U7_R2,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS);
                ZNastav(0, 3);
                /*U8 stab 12V až 5V*/BINNastav(Tester.BINPIN._5V_S5, true);

                // Waits 500 ms after power-up before writing, the same wait the read step uses.
                wait.ms(500);

                RespModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text.ToString());
                RespModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                // m_info is replaced by the serialized bytes, so the write length is whatever
                // Serialize returns.
                m_info = RespModuleInfo.moduleInfo.Serialize();
                // Uses the same device address and block address as the read steps, which lets the
                // RD step deserialize exactly what was written here.
                ZapisI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, m_info, 4);
                
                frm.Uloz_do_table(id_param, "OK");

                OdpojSignal();
            }

            // TEST PROG (KP, SW načítaný ze .txt, IMEI, VERZE_FW)
            // PP2, PP3, PP5
            private static void PROG_MODEM()
            {
                // Programs the SIM800C modem from a text file of commands, then reads its IMEI and
                // firmware revision. The IMEI is saved to the database against the serial number.
                // A line the modem rejects is recorded as ERR but does not stop the IMEI and
                // firmware reads. A missing file or a failed SIM check throws.
                string id_param = "PROG_MODEM";
                string errorID = string.Empty;
                string imei = string.Empty;
                string fw = string.Empty;
                string title = string.Empty;

                // The grid's PATH cell is appended to the startup folder by plain string
                // concatenation, so the cell must supply the path separator itself.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                // The missing-file check runs before any routing or power, so a bad path never
                // powers the board.
                if (!File.Exists(path))
                    throw new Exception("(!File.Exists(" + path + "))");

                // P5: BIN1 - BIN2, BIN3, BIN4, BIN5, BIN6, BIN7, AIN5(MUX), DMUX (default 8 = off)
                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._6,
                    MUX5._5,
                    MUX6._7,
                    MUX7._7);
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U5_BIN5MUX,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS);
                // Only the first supply argument is set, to 3.3 V, and DPS_4 powers the board.
                ZNastav(3.3, 0);
                BINNastav(Tester.BINPIN.DPS_4, true);

                wait.ms(100);

                // P5: UART TX SIM800C -> BIN7 (PA9) SIM800C-SYREREX3
                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._7,
                    MUX3._7,
                    MUX4._6,
                    MUX5._5,
                    MUX6._7,
                    MUX7._1);
                // The second routing keeps the first one and adds MUX7._1 with DMUX channel 7 on
                // CHIN_U7_R4. A 5 s wait follows before any AT command is sent.
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U5_BIN5MUX,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U7_R4);
                wait.s(5);

                // The same port is passed as both arguments, with repeatWakeup retries. Throwing
                // here skips the rest of the method, including OdpojSignal.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))// multiple nespolehlivé, tty nastavij načasování
                    throw new Exception("Nebyla vložená SIM karta");

                #region ZÁPIS ZE SOUBORU
                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Each line is sent as it stands, blank lines included, and must be answered with
                // OK. The first failing line is kept in errorID and the loop stops. An empty file
                // stores OK.
                string[] lines = File.ReadAllLines(path);
                foreach (string line in lines)
                {
                    if (!ModemAnswer(usbC1, usbC1, line, OK, repeatRead))
                    {
                        errorID = line;
                        break;
                    }
                }
                frm.Uloz_do_table(id_param, (!string.IsNullOrEmpty(errorID)) ? "ERR(zápis ze souboru " + errorID + " na 38400Bd)" : "OK");
                #endregion ZÁPIS ZE SOUBORU

                #region ČTENÍ IMEI
                MonitorPrint("\r\n==========\r\nčtení IMEI");
                // This overload returns the modem's reply in title. OnlyDigitLine extracts the
                // IMEI, which is written to the database only when the query succeeded.
                if (ModemAnswer(usbC1, usbC1, IMEI, OK, ref title, repeatRead, 1000))
                {
                    imei = OnlyDigitLine(title);
                    GenDB.DB.DeleteInsertIMEI(imei, frm.txtVyrC.Text.ToString());
                    MonitorPrint("\r\n==========\r\n" +
                        "IMEI: " + imei +
                        "\r\npro VYR_C: " + frm.txtVyrC.Text.ToString() +
                        "\r\nzapsán do tabulky dbo.IMEI\r\n==========");

                }
                // The result goes to the IMEI row, not to PROG_MODEM. An empty extraction stores
                // the ERR text in place of a number.
                frm.Uloz_do_table("IMEI", (!string.IsNullOrEmpty(imei)) ? imei : "ERR (čtení IMEI)");
                #endregion ČTENÍ IMEI

                #region ČTENÍ VER FW
                MonitorPrint("\r\n==========\r\nčtení VER FW");
                // FindLine picks the reply line containing REVISION. The marker is then removed
                // and the rest trimmed, so only the version text is stored under VER_SW_MODEM.
                if (ModemAnswer(usbC1, usbC1, FW, REVISION, ref title, repeatRead, 1000))
                {
                    fw = FindLine(title, REVISION).Replace(REVISION, "").Trim();
                }
                frm.Uloz_do_table("VER_SW_MODEM", (!string.IsNullOrEmpty(fw)) ? fw : "ERR (čtení VER FW)");
                #endregion ČTENÍ VER FW

                // The power-down reply is not checked, and only one attempt is made.
                ModemAnswer(usbC1, usbC1, POWER_DOWN, POWER_DOWN_OK, 1/*"NORMAL POWER DOWN"*/);
                wait.s(waitAfterSleep);

                // After the power-down wait, all binary pins are cleared and only REL_4 and REL_2
                // are switched on for a second waitAfterSleep. OdpojSignal then clears them again.
                BINNastav(0x0000);
                BINNastav(Tester.BINPIN.REL_4, true);
                BINNastav(Tester.BINPIN.REL_2, true);

                wait.s(waitAfterSleep);

                OdpojSignal();
            }

            // TEST EEPROM ČTENÍ
            // celkem je 16 bajtů
            // modul typu KP100_040 má instanci třídy EEPROM.WRITE_M24C12 načtenou v bloku asi od 0080. adresy (nevím kvůli PCB000 a PCB001)
            private static void EEPROM_2G_SIM800C_SYREREX_RD()
            {
                // Reads the module-info block written by the WR step and compares the whole struct
                // with an expected instance. The expected instance takes its serial number and PCB
                // version from the same sources the WR step uses, so an unchanged EEPROM after a
                // successful write gives OK.
                string id_param = "EEPROM_2G_SIM800C_SYREREX_RD";
                EEPROM.WRITE_M24C01 RespModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_040_SYREREX_2G_SIM800C); // vyrobní číslo se načítá do této instance
                EEPROM.WRITE_M24C01 ModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_040_SYREREX_2G_SIM800C);
                // ModuleInfo receives the EEPROM data and RespModuleInfo holds the expected
                // values. Both use the same module type, so their sizes match the buffer.
                Byte[] m_info = new Byte[ModuleInfo.moduleInfo.GetStructSize()];

                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._6,
                    MUX3._6,
                    MUX4._1,
                    MUX5._7,
                    MUX6._6,
                    MUX7._7);
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U7_R4,
                    DMUX.CHIN_U7_R2,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS);
                ZNastav(0, 3);
                /*U8 stab 12V až 5V*/BINNastav(Tester.BINPIN._5V_S5, true);

                // Waits 500 ms after power-up, longer than the 100 ms used by KONT_VYR_CISLA.
                wait.ms(500);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref m_info, m_info.Length, 4);

                // načtu ze čtení a do ModuleInfo a porovnám se vstupní instancí ze třídy EEPROM.WRITE_M24C6
                ModuleInfo.moduleInfo.Deserialize(m_info);
                RespModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text.ToString());
                RespModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                // IsEqual compares the two instances, so any differing field, not only the serial
                // number, gives ERR.
                frm.Uloz_do_table(id_param, RespModuleInfo.IsEqual(ModuleInfo) ? "OK" : "ERR");

                OdpojSignal();
            }

            /// <summary>
            /// Same read-and-compare as EEPROM_2G_SIM800C_SYREREX_RD, but for module type
            /// KP100_049_SYREREX_2G_SW1_1. The struct size and the fields compared therefore follow
            /// that type.
            /// </summary>
            private static void EEPROM_KP100_049_RD()
            {
                string id_param = "EEPROM_KP100_049_RD";
                EEPROM.WRITE_M24C01 RespModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_049_SYREREX_2G_SW1_1);
                EEPROM.WRITE_M24C01 ModuleInfo = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KP100_049_SYREREX_2G_SW1_1);
                Byte[] m_info = new Byte[ModuleInfo.moduleInfo.GetStructSize()];

                MUXNastav(
                    MUX0._7,
                    MUX1._7,
                    MUX2._6,
                    MUX3._6,
                    MUX4._1,
                    MUX5._7,
                    MUX6._6,
                    MUX7._7);
                DMUXNastav(
                    DMUX.CH0DIS,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CHIN_U7_R4,
                    DMUX.CHIN_U7_R2,
                    DMUX.CH0DIS,
                    DMUX.CHIN_U6_OUT,
                    DMUX.CH0DIS);
                ZNastav(0, 3);// od KP100_C17_R00
                /*U8 stab 12V až 5V*/BINNastav(Tester.BINPIN._5V_S5, true);
                
                wait.ms(500);

                // The address and block are the same as in the other EEPROM steps of this class.
                // Only the buffer length differs, set by this module type's struct size.
                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref m_info, m_info.Length, 4);

                // načtu ze čtení a do ModuleInfo a porovnám se vstupní instancí ze třídy EEPROM.WRITE_M24C6
                ModuleInfo.moduleInfo.Deserialize(m_info);
                RespModuleInfo.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text.ToString());
                RespModuleInfo.moduleInfo.PCBver = HeliosVER_DPS();
                // Convert.ToUInt32 on the form text can throw before this comparison. In that case
                // neither a result nor OdpojSignal is reached.
                frm.Uloz_do_table(id_param, RespModuleInfo.IsEqual(ModuleInfo) ? "OK" : "ERR");

                OdpojSignal();
            }
            #endregion
        }
    }
}
