/*
 * Runs the production tester steps for a modem board, each as a static method that works the same
 * way: it routes signals with MUXNastav and DMUXNastav, sets sources with ZNastav and BINNastav,
 * picks a meter mode with MNastav, waits for the readings to settle, reads with MCti or
 * CekejNaInterval, and stores the reading with frm.Uloz_do_table. Most readings are stored twice,
 * under a _MIN and a _MAX test name, so the table checks one value against both limits. Most
 * methods end with OdpojSignal. KOM_KONT_VYR_CISLA fills the shared vyr_c_modemu, path_ini and
 * ini, which KOMUNIKACE_MODEM needs and OdpojModem uses if they are set. AT traffic goes through
 * ModemAnswer on the usbC1 port, which TIME_PULZ_ON_MIN and KOMUNIKACE_MODEM open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Telves.Comms.Core.Enums;
using Tester;
using Myarray;
using KeyManager;
using System.IO;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_LTE_Cat1_modAW
        {
            /// <summary>
            /// AT commands and the replies expected from them, passed to ModemAnswer as command and
            /// answer pairs. ATE0 turns command echo off, and AT+CPIN? asks for the SIM state,
            /// which reads +CPIN: READY when the SIM needs no PIN.
            /// </summary>
            private static string OK = "OK";
            private static string IMEI = "AT+CGSN";
            private static string FW = "AT+CGMR";
            private static string ATE = "ATE0";
            private static string REVISION = "REVISION";
            private static string CPIN = "AT+CPIN?";
            private static string CPIN_OK = "+CPIN: READY";
            private static string POWER_DOWN_LTE = "AT^SMSO";
            private static string POWER_DOWN_OK = "NORMAL POWER DOWN";

            /// <summary>
            /// Selects between two fixture variants: below 4 the power-down current uses the PSM
            /// test names and overvoltage is triggered by a BIN11 pulse, otherwise the NOPSM names
            /// and the MUX7 VIO_S routing are used.
            /// </summary>
            private static byte verDPS = 0; //(0=HW v1.1; 4=HW v1.2)

            /// <summary>
            /// Repeat counts passed to ModemAnswer: the larger one gives a modem that is still
            /// waking up enough tries, the smaller one is used for each line of the AT script file.
            /// </summary>
            static byte repeatWakeup = 25;
            static byte repeatRead = 7;

            /// <summary>
            /// I2C address of the EEPROM and the offset of the module info record that
            /// KOM_KONT_VYR_CISLA reads from it.
            /// </summary>
            private static byte EEPROM_I2C_address = 0xAA;
            private static byte EEPROM_ADDR_T_MODULE_INFO = 0;

            /// <summary>
            /// Bus address and register numbers of the INA current sensor; TIME_PULZ_ON_MIN reads
            /// two bytes from register AdrUR at address AdrModul.
            /// </summary>
            private struct regINA
            {
                public const byte AdrModul = 0x80;
                public const byte AdrPowerDown = 0x00;
                public const byte AdrUR = 0x01;
                public const byte AdrUBat = 0x02;

                //WRITE config
                public const byte PowerDown_hi = 0x41;
                public const byte PowerDown_lo = 0x20;
            }

            /// <summary>
            /// Runs as one long sequence in which each stage depends on the one before. It starts
            /// the modem and reads the pulse result, checks the SIM and VDD_EXT, then plays the AT
            /// script file. The modem is powered down before its power-down current is measured.
            /// Supply voltages, the Q4/Q8 path and the INA current come next, and finally the
            /// outputs are reset.
            /// </summary>
            private static void TIME_PULZ_ON_MIN()
            {
                string test = "TIME_PULZ_ON_MIN";
                double value;

                byte[] buf = new byte[2] { 0, 0 };

                //vypnuti provozu modemu
                usbC1.Open_Desc("PPZ148C1", 57600);
                // The port opened above stays in use for every ModemAnswer call in this method;
                // the modem supply is set first with ZNastav(6, 0) and BIN4, and only then is the
                // working routing applied.
                ZNastav(6, 0);
                BINNastav((ushort)BINPIN.BIN4); //Q7-off
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.PMOD, MUX3.Imod, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 0, 0, 0, 6, 5, 0, 0);
                wait.ms(200);

                //spusteni provozu modemu
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.NIC, MUX3.Imod, MUX4.NIC, MUX5.NIC, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0); // pracovní = BAT + DC_in
                wait.ms(200);
                tester.TStart(true);
        

                //rezim merici vystup frekvence
                ChybaTester();
                // TStart runs before this 20 s wait and TCti after it; whatever TCti returns is
                // stored unchanged under both pulse test names.
                wait.s(20);
                value = tester.TCti();
                //testovane meritko: hrany za 1s / 5 od 9 do 10 pulzu za sekundu
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", value.ToString(), 2);
                
                //nastaveni I2C a test SIM
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.NIC, MUX3.NIC, MUX4.PMOD, MUX5.Isim, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);    // pracovní = BAT + DC_in
                // Gives the modem 2 s on the new routing before the first AT command.
                wait.s(2);

                //overeni vlozeni SIM karty
                ModemAnswer(usbC1, usbC1, ATE, OK, repeatWakeup);// repeat pro probuzení modemu
                // The ATE0 result above is ignored and serves only to wake the modem with up to 25
                // tries. If CPIN does not report READY, the exception ends the whole method, so
                // none of the later measurements, the power-down or the output reset run.
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatWakeup))
                    throw new Exception("Nebyla vložená SIM karta");

                //test napajeni modemu VDD_EXT_VCC
                test = "VDD_EXT_1V8_MIN";
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.TP17);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 7);
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_1V8_MAX", value.ToString(), 2);

                //------------------------------------------------------------------
                //overeni verze HW a FW
                test = "TEST_MODEM";
                string answer, attach;
                // Starts as false, so an AT script file whose first line is empty is stored as
                // ERR.
                bool result = false;

                //nastaveni MUX pro UART
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.NIC, MUX3.NIC, MUX4.PMOD, MUX5.Isim, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 3, 0, 0, 6, 5, 0, 0);    // pracovní = BAT + DC_in

                //nacteni souboru
                string path = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(path))
                    throw new Exception("(!File.Exists("+path+"))");
                MonitorPrint("\r\n==========\r\n" + "kontrola podle souboru");
                // Reads the file with the system default encoding and with byte order mark
                // detection turned off.
                StreamReader inputData = new StreamReader(path, Encoding.Default, false);
                // The file is read as pairs of lines: a command, then its expected answer. The
                // loop stops at end of file or at the first empty command line. The first failed
                // pair sets result to false and stops the loop; for example, with three pairs
                // where the second fails, the third is never sent and ERR is stored.
                while (!string.IsNullOrEmpty(answer = inputData.ReadLine()))
                {
                    attach = inputData.ReadLine();
                    if (!ModemAnswer(usbC1, usbC1, answer, attach, repeatRead))
                    {
                        result = false;
                        break;
                    }
                    result = true;
                }
                inputData.Close();
                frm.Uloz_do_table(test, result ? "OK" : "ERR");


                //------------------------------------------------------------------
                //vypnuti modemu
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, OK, 1);
                // The 15 s wait lets the modem finish shutting down before the power-down current
                // is read.
                wait.s(15);

                //------------------------------------------------------------------
                //proud celkovej Power Down spotřeba
                if (verDPS < 4)
                {
                    // Both branches take the reading the same way, with MERVST.Iprog and
                    // CekejNaInterval using the same arguments; verDPS only decides which pair of
                    // test names receives the value.
                    test = "I_MOD_PSM_MIN";
                    MNastav(MERVST.Iprog);
                    wait.ms(100);
                    CekejNaInterval(test, out value, 1, 100, 5000);
                    frm.Uloz_do_table(test, value.ToString(), 2);
                    frm.Uloz_do_table("I_MOD_PSM_MAX", value.ToString(), 2);
                }
                else
                {
                 test = "I_MOD_NOPSM_MIN";
                    MNastav(MERVST.Iprog);
                    wait.ms(100);
                    CekejNaInterval(test, out value, 1, 100, 5000);
                    frm.Uloz_do_table(test, value.ToString(), 2);
                    frm.Uloz_do_table("I_MOD_NOPSM_MAX", value.ToString(), 2);
                }

                //test napajeni VCC_3V8_6V
                test = "U_NAP38_6V_MIN";
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(0, 3, 0, 3, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_6V_MAX", value.ToString(), 2);

                //test napajeni  Q4 & Q8 - Power path
                test = "U_Q4_Q8_ON_MIN";
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.QX, MUX3.NIC, MUX4.NIC, MUX5.TP12_14, MUX6.NIC, MUX7.NIC);
                DMUXNastav(0, 3, 7, 0, 0, 3, 0, 0);    // pracovní = BAT + DC_in
                // BIN7 is switched on only for this reading: after a 1 s settle and the MCti read
                // it is switched off again, before the value is stored, so later steps run without
                // it.
                BINNastav((ushort)BINPIN.BIN7);  //Q6-on
                MNastav(MERVST.Uq4q8);
                wait.ms(1000);
                MCti(out value);
                BINNastav(BINPIN.BIN7, false);  //Q6-off
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_MAX", value.ToString(), 2);

                //------------------------------------------------------------------
                //proud MODEM - čidlo INA IMOD_mA
                test = "INA_I_38mA_MIN";
                MUXNastav(MUX0.NIC, MUX1.TPulz, MUX2.Imod, MUX3.Imod, MUX4.NIC, MUX5.NIC, MUX6.Imod, MUX7.NIC);
                DMUXNastav(0, 3, 6, 4, 0, 0, 6, 0);    // pracovní = BAT + DC_in

                // Sets up the supply for the INA reading with BIN4, BIN10 and BIN1; the 5 s wait
                // lets the current settle before the first I2C read.
                ZNastav(6, 3.3); 
                BINNastav((ushort)BINPIN.BIN4); //Q7-off
                BINNastav((ushort)BINPIN.BIN10);// Osc_off
                BINNastav((ushort)BINPIN.BIN1); //Q3-off - V5
                wait.ms(5000);

                // Needs three in-range readings, not necessarily in a row, within five reads. Each
                // out-of-range read sets value to 0 and waits 1 s, while in-range reads follow
                // each other with no wait. For reads in, out, in, in, the counter goes 3, 2, 1, 0
                // and the loop breaks, storing the last reading. If the fifth read is out of
                // range, 0 is stored.
                int rep = 3;
                for (int i = 0; i < 5; i++)
                {
                    //charging Read
                    CteniI2C(regINA.AdrModul, regINA.AdrUR, ref buf, buf.Length, krok: 4);
                    // The two bytes become a count through MyArray.BuffToUInt16Otoc; the count is
                    // multiplied by 2.5e-6 and divided by 0.068. For example, a count of 1000
                    // gives 0.0025 / 0.068 ≈ 0.0368.
                    value = (MyArray.BuffToUInt16Otoc(buf, 0) * 2.5e-6) / 0.068;
                    // Both limits are divided by 1000 before the strict comparison, so the reading
                    // is checked in the table's units divided by 1000; a value equal to a limit
                    // counts as out of range.
                    if (Convert.ToDouble(Hodnota(test))/1000 < value &&
                        Convert.ToDouble(Hodnota("INA_I_38mA_MAX"))/1000 > value)
                    {
                        --rep;
                        if(rep <= 0)
                            break;
                    }
                    else
                    {
                        value = 0;
                        wait.ms(1000);
                    }
                }
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_MAX", value.ToString(), 2);

                // Resets the binary outputs and both sources, then switches BIN1 and BIN9 back on
                // as the state for the steps that follow.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav((ushort)BINPIN.BIN1);  //Q3-on - V5
                BINNastav((ushort)BINPIN.BIN9);  //Q5-on

                wait.s(1);
                OdpojSignal();
            }//TIME_PULZ_ON_MIN

            /// <summary>
            /// Reads TP4 with BIN1 on and the two ZNastav values set to 0 and 5, then with BIN5 on.
            /// U_TP10_ONLY_EXT_MIN is its counterpart with the values swapped to 5 and 0 and BIN4
            /// used in place of BIN5.
            /// </summary>
            private static void U_TP10_ONLY_BAT_MIN()
            {
                string test = "U_TP10_ONLY_BAT_MIN";
                BINNastav((ushort)BINPIN.BIN1);  //Q3-on
                wait.ms(1000);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                ZNastav(0, 5);

                BINNastav((ushort)BINPIN.BIN5); // test pristroje on
                wait.ms(1000);

                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ONLY_BAT_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads TP21 twice with the same routing, once with the source at 4.1 and once at 4.5;
            /// only ZNastav changes between the two readings.
            /// </summary>
            private static void U_OUT_4V1_MIN()
            {
                string test = "U_OUT_4V1_MIN";
                //volty z comb.testu
                MUXNastav(MUX0.TP21, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                ZNastav(0, 4.1);
                BINNastav((ushort)BINPIN.BIN5); // test pristroje on
                wait.ms(500);

                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_OUT_4V1_MAX", value.ToString(), 2);

                test = "U_OUT_4V5_MIN";
                // The second setting gets a 1 s settle, twice the 500 ms used for the first.
                ZNastav(0, 4.5);
                wait.ms(1000);

                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_OUT_4V5_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            private static void U_TP10_ONLY_EXT_MIN()
            {
                string test = "U_TP10_ONLY_EXT_MIN";
                BINNastav((ushort)BINPIN.BIN1);  //Q3-on
                wait.ms(1000);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                ZNastav(5, 0);
                BINNastav((ushort)BINPIN.BIN4); //Q7-off
                wait.ms(1000);

                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_TP10_ONLY_EXT_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Checks the Q6 path in a fixed order: the Q6 voltage with the path on, TP13 at rest,
            /// TP13 after the overvoltage trigger, TP15, the current through D6, and finally the Q6
            /// voltage with VQX disconnected. The source and BIN6 are set once at the start and
            /// kept for all six readings.
            /// </summary>
            private static void Prepeti_D6_U12_Q6()
            {
                ZNastav(5, 4.5);
                BINNastav(BINPIN.BIN6, true);
                wait.ms(1000);

                //napětí na Q6 - test prepeti D6
                string test = "UNAP38_Q6_ON_MIN";
                // Enables the DMUX board before the first routing in this method; the step that
                // checks Q6 off enables it again.
                DMUXEnable(ModbusPPZ.ADDR.TDMUX);
                MUXNastav(MUX0.VQX, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q6_ON_MAX", value.ToString(), 2);

                //napeti na TP13
                test = "U_TP13_MIN";
                MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 7, 0, 0, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("U_TP13_MAX", value.ToString(), 1);

                //napeti na TP13 - Prepeti q6 - overeni aktivace D6
                test = "U_TP13_OV_MIN";
                MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.NIC,  MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 7, 0, 0, 7, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                // Below 4 the trigger is a 10 ms pulse on BIN11 that ends before the reading. From
                // 4 up, MUX7 is switched to VIO_S with DMUX value 1 and stays connected while the
                // reading is taken.
                if (verDPS < 4)
                {
                    wait.ms(200);
                    BINNastav(BINPIN.BIN11, true);
                    wait.ms(10);
                    BINNastav(BINPIN.BIN11, false);
                }
                else
                {
                    wait.ms(200);
                    MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.NIC, MUX6.Vext, MUX7.VIO_S);
                    DMUXNastav(3, 7, 0, 0, 7, 0, 0, 1);    // pracovní = BAT + DC_in
                }
                // Waits 150 ms after the trigger before reading TP13, so the reading reflects the
                // state after the trigger.
                wait.ms(150);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_TP13_OV_MAX", value.ToString(), 2);

                //napeti na TP15
                test = "U_TP15_Q6_MIN";
                MUXNastav(MUX0.VQX, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.TP12_14, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 0, 7, 3, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                CekejNaInterval(test, out value, 1, 100, 5000);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q6_MAX", value.ToString(), 1);

                //I_D6
                test = "I_D6_MIN";
                // The current is read with the TP15 routing from the previous step still in place;
                // only the meter mode changes.
                MNastav(MERVST.Iz);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("I_D6_MAX", value.ToString(), 1);

                //napětí na Q6 - test OFF
                test = "UNAP38_Q6_OFF_MIN";
                DMUXEnable(ModbusPPZ.ADDR.TDMUX);
                // MUX0 goes back to NIC, which disconnects VQX, so this reading shows the Q6
                // voltage with the path off; CekejNaInterval is given 3000 here, compared with
                // 5000 for TP15.
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                CekejNaInterval(test, out value, 1, 100, 3000);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q6_OFF_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Follows the same steps as Prepeti_D6_U12_Q6 for Q8, TP14 and D7, under its own test
            /// names and with its own DMUX values for several channels.
            /// </summary>
            private static void Prepeti_D7_U11_Q8()
            {
                ZNastav(5, 4.5);
                BINNastav(BINPIN.BIN6, true);
                wait.ms(1000);

                //napětí na Q8 - test prepeti D7
                string test = "UNAP38_Q8_ON_MIN";
                DMUXEnable(ModbusPPZ.ADDR.TDMUX);
                MUXNastav(MUX0.VQX, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 3, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q8_ON_MAX", value.ToString(), 2);

                //napeti na TP14
                test = "U_TP14_MIN";
                MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("U_TP14_MAX", value.ToString(), 1);

                //napeti na TP14 - Prepeti q8 - overeni aktivace D7
                test = "U_TP14_OV_MIN";
                MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                if (verDPS < 4)
                {
                    wait.ms(200);
                    BINNastav(BINPIN.BIN11, true);
                    wait.ms(10);
                    BINNastav(BINPIN.BIN11, false);
                }
                else
                {
                    wait.ms(200);
                    MUXNastav(MUX0.VQX, MUX1.TP13_15, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.NIC, MUX6.Vext, MUX7.VIO_S);
                    DMUXNastav(3, 0, 0, 0, 0, 0, 0, 1);    // pracovní = BAT + DC_in
                }
                wait.ms(150);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_TP14_OV_MAX", value.ToString(), 2);

                //napeti na TP15
                test = "U_TP15_Q8_MIN";
                MUXNastav(MUX0.VQX, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.QX, MUX5.TP12_14, MUX6.Vext, MUX7.NIC);
                DMUXNastav(3, 0, 0, 0, 0, 3, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                CekejNaInterval(test, out value, 1, 100, 5000);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("U_TP15_Q8_MAX", value.ToString(), 1);

                //I_D7
                test = "I_D7_MIN";
                MNastav(MERVST.Iz);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("I_D7_MAX", value.ToString(), 1);

                //napětí na Q8 - test OFF
                test = "UNAP38_Q8_OFF_MIN";
                DMUXEnable(ModbusPPZ.ADDR.TDMUX);
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.TP4, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);    // pracovní = BAT + DC_in
                MNastav(MERVST.Napeti);
                wait.ms(100);
                CekejNaInterval(test, out value, 1, 100, 3000);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("UNAP38_Q8_OFF_MAX", value.ToString(), 2);

                OdpojSignal();
            }


            /// <summary>
            /// Reads TP17 through MUX7 with ZNastav(6, 0) and BIN4 set, after a 1 s settle.
            /// </summary>
            private static void U_TP32_MIN()
            {
                string test = "U_TP32_MIN";
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.TP17);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                MNastav(MERVST.Napeti);
                ZNastav(6, 0);  //nastaveni DC_in

                BINNastav((ushort)BINPIN.BIN4); //Q7-off

                wait.ms(1000);

                MCti(out double value);
                frm.Uloz_do_table(test, value.ToString(), 2);
                frm.Uloz_do_table("U_TP32_MAX", value.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Reads the module info record from the EEPROM in a single I2C read and deserializes
            /// it. It compares the serial number with the serial typed on the form and stores the
            /// modem type. It then sets path_ini and ini from the record. KOMUNIKACE_MODEM throws
            /// if ini is still null, so this method has to run before it.
            /// </summary>
            private static void KOM_KONT_VYR_CISLA()
            {
                string test = "KOM_KONT_VYR_CISLA";
                EEPROM.WRITE_M24C01 mi_e = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.ALP_elcor_Lite_d_LTE_Cat1_modAW);
                // The buffer is sized from the module info structure, so one read starting at
                // offset 0 covers the whole record.
                byte[] buff = new byte[mi_e.moduleInfo.GetStructSize()];

                //nastaveni MUX pro komunikaci s EEPROM
                MUXNastav(MUX0.NIC, MUX1.NIC, MUX2.CAN, MUX3.PMODEN, MUX4.NIC, MUX5.NIC, MUX6.I2C, MUX7.NIC);       // pracovní = BAT + DC_in I2C
                DMUXNastav(0, 0, 6, 4, 0, 0, 6, 0);

                //5V z HW prevodnice
                ZNastav(7, 3.6);
                //5V nastaveni napajeni modemu
                BINNastav((ushort)BINPIN.BIN4);   //Q7-off
                BINNastav((ushort)BINPIN.BIN10);   //OSC-off
                wait.ms(2000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref buff, buff.Length, krok: 4);
                mi_e.moduleInfo.Deserialize(buff);
                vyr_c_modemu = mi_e.moduleInfo.serialNo.ToString();

                // An exact, case-sensitive string comparison: a serial that differs only in
                // whitespace is stored as ERR.
                frm.Uloz_do_table(test, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");

                test = "KOM_TYP_MODEMU";
                frm.Uloz_do_table(test, NazevModemu(vyr_c_modemu)); //nahrani vyrobniho cisla do tabulky

                // The INI path is chosen from the deserialized record, and the reader built from
                // it is what KOMUNIKACE_MODEM and OdpojModem use.
                path_ini = PathINI(mi_e.moduleInfo);
                ini = new IniReaderModem(path_ini);

                OdpojSignal();
            }


            /// <summary>
            /// Uses the same supply setup and 2 s wait as the EEPROM read, then takes the idle
            /// current with MERVST.Iz through CekejNaInterval.
            /// </summary>
            private static void KOM_I_KLID_MIN()
            {
                string test = "KOM_I_KLID_MIN";
                //5V z HW prevodnice
                ZNastav(7, 3.6);
                //5V nastaveni napajeni modemu
                BINNastav((ushort)BINPIN.BIN4);   //Q7-off
                BINNastav((ushort)BINPIN.BIN10);   //OSC-off

                wait.ms(2000);
                MNastav(MERVST.Iz);
                
                CekejNaInterval(test, out double value, 3, 100, 5000, 200);
                frm.Uloz_do_table(test, value.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", value.ToString(), 1);
                OdpojSignal();
            }
                

            /// <summary>
            /// Routes TP21 to the meter with the source at 5, then stores whatever KalibZ1(5, 0.2)
            /// returns; KALIBZ1P_4V5 does the same with 4.5, KalibZ1q and a 200 ms settle.
            /// </summary>
            private static void KALIBZ1P_5V0()
            {
                string test = "KALIBZ1P_5V0";
                MUXNastav(MUX0.TP21, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Napeti);
                ZNastav(0, 5);
                wait.ms(500);

                double value = KalibZ1(5, 0.2);
                frm.Uloz_do_table(test, value.ToString(), 3);
                OdpojSignal();
            }
            

            /// <summary>
            /// Stores the value with 2 as the last argument, where KALIBZ1P_5V0 passes 3.
            /// </summary>
            private static void KALIBZ1P_4V5()
            {
                string test = "KALIBZ1P_4V5";
                MUXNastav(MUX0.TP21, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.NIC, MUX5.NIC, MUX6.Vext, MUX7.NIC);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Napeti);
                ZNastav(0, 4.5);
                wait.ms(200);

                double value = KalibZ1q(4.5, 0.2);
                frm.Uloz_do_table(test, value.ToString(), 2);
                OdpojSignal();
            }
            

            /// <summary>
            /// Needs the ini set by KOM_KONT_VYR_CISLA. It powers the modem, waits 2 s and routes
            /// the COMM lines, then opens usbC1 at the baud rate from CONFIG/RYCHLOST_PORT (default
            /// 57600). It waits CAS_ZAP seconds (default 1) before TEST_KOMUNIKACE_MODEM runs with
            /// the serial number read earlier.
            /// </summary>
            private static void KOMUNIKACE_MODEM()
            {
                if (ini == null)
                    throw new Exception("Soubor neexistuje! " + path_ini);

                //nastaveni zdroju
                ZNastav(7, 3.6);    //5V z HW prevodnice + NC

                //5V nastaveni napajeni modemu
                BINNastav((ushort)BINPIN.BIN4); //Q7-off
                BINNastav((ushort)BINPIN.BIN10); // Osc_off
                wait.ms(2000);
                MUXNastav(MUX0.COMM, MUX1.NIC, MUX2.NIC, MUX3.NIC, MUX4.COMM, MUX5.COMM, MUX6.NIC, MUX7.COMM);    // pracovní = BAT + DC_in COMM
                DMUXNastav(7, 0, 0, 0, 6, 5, 0, 4);

                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));

                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);         //spuštění testu
            }

            /// <summary>
            /// Does nothing when ini is null; otherwise it sends the last entry of the AT_prikazy
            /// section with that entry's own answer, retry count and timeout.
            /// </summary>
            private static void OdpojModem()
            {
                if (ini == null)
                    return;

                // Any exception in the block is discarded, so this method does not throw. For
                // example, a retry value of 300 makes Convert.ToByte overflow, the command is not
                // sent, and the method returns quietly.
                try
                {
                    Dictionary<IniReaderModem.tvalue, string> last_line = ini.GetDictLast("AT_prikazy");

                    ModemAnswer(usbC1, usbC1,
                    last_line[IniReaderModem.tvalue.command],
                    last_line[IniReaderModem.tvalue.answer],
                    Convert.ToByte(last_line[IniReaderModem.tvalue.retry]),
                    Convert.ToUInt32(last_line[IniReaderModem.tvalue.timeout]));
                }
                catch { }

            }
        }
    }
}
