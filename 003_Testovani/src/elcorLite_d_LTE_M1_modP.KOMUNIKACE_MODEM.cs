/*
 * Drives a board under test through a fixed series of fixture steps. Each method sets signal
 * routing with MUXNastav and DMUXNastav and powers the board with ZNastav and BINNastav. It then
 * waits, takes a reading and writes it to the result table, usually under both a _MIN name and its
 * matching _MAX name, so one value fills both rows. TIME_PULZ_ON_MIN talks to the modem over usbC1
 * with AT commands and a command/answer file. KOM_KONT_VYR_CISLA reads module info from an I2C
 * EEPROM and sets the shared vyr_c_modemu, path_ini and ini, which KOMUNIKACE_MODEM and OdpojModem
 * then depend on. The methods that take readings end with OdpojSignal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Telves.Comms.Core.Enums;
using Tester;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class elcorLite_d_LTE_M1_modP
        {
            /// <summary>
            /// AT command strings and the replies expected for them; a command is passed to
            /// ModemAnswer together with its reply constant, e.g. CPIN with CPIN_OK and
            /// POWER_DOWN_LTE with POWER_DOWN_OK.
            /// </summary>
            static string OK = "OK";
            static string IMEI = "AT+CGSN";
            static string FW = "AT+CGMR";
            static string ATE = "ATE0";
            static string REVISION = "REVISION";
            static string CPIN = "AT+CPIN?";
            static string CPIN_OK = "+CPIN: READY";
            static string POWER_DOWN_LTE = "AT^SMSO";
            static string POWER_DOWN_OK = "NORMAL POWER DOWN";
            /// <summary>
            /// Retry counts handed to ModemAnswer: repeatWakeup for the ATE0 echo-off command,
            /// repeatRead for the SIM check.
            /// </summary>
            static byte repeatWakeup = 5;
            static byte repeatRead = 5;
            /// <summary>
            /// I2C device address and start offset from which KOM_KONT_VYR_CISLA reads the module
            /// info block.
            /// </summary>
            static byte EEPROM_I2C_address = 0xAA;
            static byte EEPROM_ADDR_T_MODULE_INFO = 0x00;

            /// <summary>
            /// Takes supply voltages, external-power sense voltages and input currents in one
            /// powered session. Several steps keep the routing of the step before and only change
            /// ZNastav or the meter mode, so the order of the steps is part of each step's setup.
            /// </summary>
            private static void PWR2_0V8_MIN()
            {
                string nazev = "PWR2_0V8_MIN";
                // This routing is used for the 0.8 V, 1.2 V and 3.0 V steps, where only the second
                // ZNastav argument changes (0.9, then 1.2, then 3.2) while the first stays 3.8.
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);

                ZNastav(3.8, 0.9);
                BINNastav(BINPIN.PIN4, true);
                wait.ms(1000);
                // BIN5 is turned on after PIN4. Each is
                // followed by a 1 s wait before any measurement.
                BINNastav(BINPIN.BIN5, true);
                wait.ms(1000);

                // PIN0 stays on until the U_D9 step switches it off.
                BINNastav(BINPIN.PIN0, true);

                // Meter is set to voltage mode before the settle wait; MCti then returns the
                // reading through its out parameter.
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                double vysledek;
                MCti(out vysledek);
                // The one reading is written under both the MIN and the MAX name, so both rows of
                // the pair receive the same value.
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("PWR2_0V8_MAX", vysledek.ToString(), 2);


                nazev = "PWR2_1V2_MIN";
                // Routing is unchanged from the previous step, so only the ZNastav value and a new
                // settle wait are needed.
                ZNastav(3.8, 1.2);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("PWR2_1V2_MAX", vysledek.ToString(), 2);


                nazev = "U_EXT_PWR_OFF_MIN";
                // Only D0 is routed here; no supply setting changes, and the settle wait is 100
                // ms.
                MUXNastav(MUX0.MUX3_9, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX3_5, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_OFF_MAX", vysledek.ToString(), 2);


                nazev = "PWR2_3V0_MIN";
                // Restores the routing of the first two steps before the second ZNastav value is
                // raised to 3.2.
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
               

                ZNastav(3.8, 3.2);
                MNastav(MERVST.U, 0);
                wait.ms(500);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("PWR2_3V0_MAX", vysledek.ToString(), 2);


                nazev = "U_EXT_PWR_ON_MIN";
                // Same routing as the U_EXT_PWR_OFF step, now read after ZNastav changed from
                // (3.8, 1.2) to (3.8, 3.2), so the two readings differ only by that setting.
                MUXNastav(MUX0.MUX3_9, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX3_5, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_EXT_PWR_ON_MAX", vysledek.ToString(), 2);


                nazev = "I_IN_BAT_MIN";
                // Current is read on the same routing as the previous voltage step; only the meter
                // mode changes.
                MNastav(MERVST.I, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_IN_BAT_MAX", vysledek.ToString(), 2);


                nazev = "I_IN_EXT_MIN";
                // PIN4 is switched off before the external-input current is read, and the meter
                // uses the I_EXT mode instead of I.
                BINNastav(BINPIN.PIN4, false);
                MUXNastav(MUX0.MUX3_0, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.I_EXT, 0);
                wait.ms(500);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_IN_EXT_MAX", vysledek.ToString(), 2);
               

                nazev = "U_IN_BAT_MIN";
                // U_IN_BAT reuses the routing and the PIN4-off state of the I_IN_EXT step.
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_IN_BAT_MAX", vysledek.ToString(), 2);
                

                nazev = "U_T1_MIN";
                // E1 is routed here and kept for the U_D9 step.
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_3, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_2, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.disable, DMUX0.DMUX3_8, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_T1_MAX", vysledek.ToString(), 2);


                nazev = "U_D9_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_2, MUX3.MUX3_3, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.DMUX3_8, DMUX0.disable, DMUX0.disable);
                // PIN0 is switched off and PIN1 on only for the U_D9 reading.
                BINNastav(BINPIN.PIN0, false);
                BINNastav(BINPIN.PIN1, true);


                MNastav(MERVST.U, 0);
                wait.ms(500);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_D9_MAX", vysledek.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Opens the modem port, times a pulse with the tester, checks the modem by AT commands
            /// and by a command/answer file, powers the modem down, then measures currents and
            /// voltages and finally a current read over I2C, before clearing the supply.
            /// </summary>
            private static void TIME_PULZ_ON_MIN()
            {
                string nazev = "TIME_PULZ_ON_MIN";
                double vysledek;
                // Two-byte buffer for the I2C current reads at the end; CteniI2C fills it through
                // ref.
                byte[] bufW = new byte[2];
                // usbC1 is opened here at 57600 and used by every ModemAnswer call below; this
                // method does not close it.
                usbC1.Open_Desc("PPZ148C1", 57600);

                ZNastav(3, 0);

                BINNastav(BINPIN.PIN4, true);
                MUXNastav(MUX0.COMM1, MUX1.MUX3_8, MUX2.COMM1, MUX3.COMM2, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_5, DMUX0.disable, DMUX0.disable);
                wait.ms(200);
                // The second setting differs from the first by adding D1 and moving MUX2 off
                // COMM1; each setting is held 200 ms before the tester starts.
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_8, MUX3.COMM2, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_5, DMUX0.disable, DMUX0.disable);
                wait.ms(200);
                
                // The tester runs for a fixed 5 s after ChybaTester; TCti then returns the
                // measured time, stored under both TIME_PULZ names.
                tester.TStart(true);
                ChybaTester();
                wait.s(5);
                vysledek = tester.TCti();
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("TIME_PULZ_ON_MAX", vysledek.ToString(), 2);

                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.COMM2, MUX5.COMM3, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_5, DMUX0.disable, DMUX0.disable);
                
                wait.s(2);
                // The echo-off result is ignored, so a failure here does not stop the test. The
                // SIM check below throws if no +CPIN: READY reply arrives within repeatRead
                // attempts.
                ModemAnswer(usbC1, usbC1, ATE, OK, repeatWakeup);
                if (!ModemAnswer(usbC1, usbC1, CPIN, CPIN_OK, repeatRead))
                    throw new Exception(String.Format("Nebyla vložená SIM karta"));

                nazev = "VDD_EXT_28V_MIN";
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_2, MUX7.MUX3_0);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX3_0);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("VDD_EXT_28V_MAX", vysledek.ToString(), 2);
                // Routing returns to the modem communication setting used before the VDD step.
                nazev = "TEST_MODEM";
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.COMM2, MUX5.COMM3, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_5, DMUX0.disable, DMUX0.disable);
                StreamReader reader;
                string predaniSTR, odpovediSTR;
                bool souborOK = false;
                // The grid's PATH cell for the current row is appended to StartupPath as is; no
                // separator is inserted, so the PATH value has to begin with one.
                string pathSW = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(pathSW))
                    throw new Exception((String.Format("(!File.Exists({0}))", pathSW)));
                MonitorPrint("\r\n==========\r\nkontrola podle souboru");
                reader = new StreamReader(pathSW, Encoding.Default, false);
                // The file is read in pairs: a command line, then the next line as its expected
                // reply. Reading stops at the first empty line or at end of file. souborOK becomes
                // true only after a pair succeeds and false on the first failing pair. An empty
                // file, or one whose first line is empty, yields ERR. Example: with three pairs
                // and the second failing, the result is ERR and the third pair is never sent.
                while (!String.IsNullOrEmpty(predaniSTR = reader.ReadLine()))
                {
                    // If the file ends right after a command line, ReadLine returns null here for
                    // that pair.
                    odpovediSTR = reader.ReadLine();
                    // Each pair gets 7 attempts.
                    if (!ModemAnswer(usbC1, usbC1, predaniSTR, odpovediSTR, 7))
                    {
                        souborOK = false;
                        break;
                    }
                    souborOK = true;
                }
                reader.Close();
                // This row holds only OK or ERR, with no numeric value.
                frm.Uloz_do_table(nazev, souborOK ? "OK" : "ERR");

                // Powers the modem down with one attempt; the reply is not checked, and 3 s pass
                // before the current is read.
                ModemAnswer(usbC1, usbC1, POWER_DOWN_LTE, POWER_DOWN_OK, 1);
                wait.s(3);

                nazev = "IVST_3V_MIN";
                MNastav(MERVST.I, 0);
                wait.ms(100);
                // CekejNaInterval receives the row name with its numeric arguments and returns the
                // value through vysledek, which is then written to both rows.
                CekejNaInterval(nazev, out vysledek, 1, 100, 5000, 0);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("IVST_3V_MAX", vysledek.ToString(), 2);
                

                nazev = "U_NAP38_3V_MIN";
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX2_3, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.disable, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_NAP38_3V_MAX", vysledek.ToString(), 2);
                

                nazev = "U_Q4_Q8_ON_MIN";
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_5, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_3, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.DMUX2_7, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable);
                // PIN7 is on only for the 1 s differential reading and is switched off before the
                // result is stored.
                BINNastav(BINPIN.PIN7, true);
                MNastav(MERVST.U_DIFF, 0);
                wait.ms(1000);
                MCti(out vysledek);
                BINNastav(BINPIN.PIN7, false);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_Q4_Q8_ON_MAX", vysledek.ToString(), 2);
                

                nazev = "INA_I_38mA_MIN";
                // Sets up the I2C current read: the board is powered with ZNastav(3, 3) and PIN4,
                // PIN10 and PIN1, then given 5 s before the first read.
                MUXNastav(MUX0.COMM1, MUX1.COMM1, MUX2.MUX3_6, MUX3.MUX3_6, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_6, MUX7.MUX3_8);
                DMUXNastav(DMUX0.DMUX1_1, DMUX0.DMUX1_2, DMUX0.DMUX2_6, DMUX0.DMUX2_4, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.disable);
                ZNastav(3, 3);
                BINNastav(BINPIN.PIN4, true);
                BINNastav(BINPIN.PIN10, true);
                BINNastav(BINPIN.PIN1, true);
                wait.ms(5000);
                // Up to five reads; three in-range reads end the loop early. An in-range read
                // keeps its value; an out-of-range read sets vysledek to 0 and waits 1 s. The
                // stored value is whatever the last read left, so a final out-of-range read stores
                // 0 even if earlier reads passed.
                int PocetOpakovani = 3;
                for (int i = 0; i < 5; i++)
                {
                    // Reads two bytes from register 0x01 of I2C device 0x80 into bufW.
                    CteniI2C(0x80, 0x01, ref bufW, bufW.Length, 4);
                    // Conversion: raw value × 2.5e-6 ÷ 0.068. Example: a raw 1000 gives 0.0025 ÷
                    // 0.068 ≈ 0.0368.
                    vysledek = (Myarray.MyArray.BuffToUInt16Otoc(bufW,0) * 2.5e-6) / 68e-3;
                    // Table limits are divided by 1000 before being compared with the converted
                    // value. Both bounds are strict, so a read equal to a limit counts as out of
                    // range. Example: limits 30 and 45 become 0.030 and 0.045, so 0.0368 passes.
                    if (Convert.ToDouble(Hodnota(nazev)) / 1000d < vysledek && Convert.ToDouble(Hodnota("INA_I_38mA_MAX")) / 1000d > vysledek)
                    {
                        PocetOpakovani--;
                        if (PocetOpakovani <= 0)
                            break;
                    }
                    else
                    {
                        vysledek = 0;
                        wait.ms(1000);
                    }
                }
                // Both rows get the value left by the loop: the last in-range read, or 0.
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("INA_I_38mA_MAX", vysledek.ToString(), 2);
                
                // BINNastav(0) and ZNastav(0, 0) come first; PIN9 is then set and held 1 s before
                // signals are released.
                BINNastav(0);
                ZNastav(0, 0);
                BINNastav(BINPIN.PIN9, true);
                wait.s(1);
                OdpojSignal();
            }
            /// <summary>
            /// Measures one signal in two states. The ON reading is taken once D1 is added to the
            /// routing; the OFF reading is taken after D4 is also routed. The OFF value comes from
            /// CekejNaInterval rather than a single MCti.
            /// </summary>
            private static void U_MOD_ON_MIN()
            {
                string nazev = "U_MOD_ON_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                ZNastav(3.5, 0);
                BINNastav(BINPIN.PIN4, true);
                wait.ms(500);
                // D1 is added 500 ms after PIN4 is switched on; D3 stays on the same path.
                MUXNastav(MUX0.MUX3_8, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.DMUX1_1, DMUX0.disable, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                double vysledek;
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_MOD_ON_MAX", vysledek.ToString(), 2);


                nazev = "U_MOD_OFF_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.COMM1, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.COMM1, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.DMUX1_1, DMUX0.disable, DMUX0.DMUX2_3, DMUX0.DMUX2_1, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                // This OFF reading passes 2 as the third CekejNaInterval argument, where the other
                // CekejNaInterval calls in this part pass 1 or 3.
                CekejNaInterval(nazev, out vysledek, 2, 100, 5000, 0);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_MOD_OFF_MAX", vysledek.ToString(), 2);
                OdpojSignal();
            }
            /// <summary>
            /// Four readings on one powered setup: a voltage with D3 routed, a voltage on E4, a
            /// current after PIN1 is switched on with all routing disabled, and a differential
            /// voltage.
            /// </summary>
            private static void U_TP10_3V_MIN()
            {
                string nazev = "U_TP10_3V_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX2_1, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                ZNastav(3.3, 0);
                BINNastav(BINPIN.PIN4, true);
                MNastav(MERVST.U, 0);
                double vysledek;
                wait.ms(500);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP10_3V_MAX", vysledek.ToString(), 2);

                nazev = "U_UBAT_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_0);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_3);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_UBAT_MAX", vysledek.ToString(), 2);

                nazev = "I_INA_MIN";
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                wait.ms(200);
                // Routing is fully disabled and given 200 ms before PIN1 is switched on for the
                // current reading.
                BINNastav(BINPIN.PIN1, true);
                MNastav(MERVST.I, 0);
                wait.ms(200);
                CekejNaInterval(nazev, out vysledek, 1, 100, 5000, 0);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("I_INA_MAX", vysledek.ToString(), 2);

                nazev = "U_Q17_Q1_MIN";
                MUXNastav(MUX0.MUX3_7, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_5, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX3_8, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                // Meter switches to U_DIFF mode for this last reading only; OdpojSignal follows.
                MNastav(MERVST.U_DIFF, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_Q17_Q1_MAX", vysledek.ToString(), 2);

                OdpojSignal();
            }
            /// <summary>
            /// Reads a test point with BIN6 on (OFF) and again after PIN8 is switched on (ON). It
            /// then reads a second point with D4 and E1 routed, and a current on that same routing.
            /// The OFF and current rows pass 1 as the third Uloz_do_table argument, where the
            /// others pass 2.
            /// </summary>
            private static void U_TP13_OFF_MIN()
            {
                string nazev = "U_TP13_OFF_MIN";
                MUXNastav(MUX0.COMM1, MUX1.MUX3_7, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.DMUX3_7, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                ZNastav(3.5, 0);
                // This method switches BIN6, not PIN4, after ZNastav(3.5, 0).
                BINNastav(BINPIN.BIN6, true);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                double vysledek;
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 1);
                frm.Uloz_do_table("U_TP13_OFF_MAX", vysledek.ToString(), 1);

                nazev = "U_TP13_ON_MIN";
                MUXNastav(MUX0.COMM1, MUX1.MUX3_7, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_0, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                // D4 is routed and held 200 ms before PIN8 goes on, so the meter is already
                // connected when PIN8 switches.
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.DMUX3_7, DMUX0.disable, DMUX0.disable, DMUX0.DMUX3_7, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                wait.ms(200);
                BINNastav(BINPIN.PIN8, true);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP13_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP15_Q6_OFF_MIN";
                // D1 is released here; D0, D4 and E1 remain for both this reading and the current
                // reading below.
                MUXNastav(MUX0.COMM1, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_0, MUX5.MUX3_2, MUX6.MUX2_2, MUX7.MUX3_8);
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX3_7, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                CekejNaInterval(nazev, out vysledek, 1, 100, 5000, 0);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP15_Q6_OFF_MAX", vysledek.ToString(), 2);

                nazev = "I_D6_ON_MIN";
                // Current uses the same routing as the voltage just read; only the meter mode
                // changes.
                MNastav(MERVST.I, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 1);
                frm.Uloz_do_table("I_D6_ON_MAX", vysledek.ToString(), 1);
                OdpojSignal();
            }
            /// <summary>
            /// Follows the same sequence as the TP13 method for another test point. Here D1 stays
            /// disabled in the OFF and ON steps, and the ON step sets MUX4 while the D4 DMUX stays
            /// disabled.
            /// </summary>
            private static void U_TP14_OFF_MIN()
            {
                string nazev = "U_TP14_OFF_MIN";
                MUXNastav(MUX0.COMM1, MUX1.MUX3_7, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                ZNastav(3.5, 0);
                BINNastav(BINPIN.BIN6, true);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                double vysledek;
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 1);
                frm.Uloz_do_table("U_TP14_OFF_MAX", vysledek.ToString(), 1);

                nazev = "U_TP14_ON_MIN";
                MUXNastav(MUX0.COMM1, MUX1.MUX3_7, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_0, MUX5.MUX3_8, MUX6.MUX2_2, MUX7.MUX3_8);
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.disable);
                wait.ms(200);
                BINNastav(BINPIN.PIN8, true);
                MNastav(MERVST.U, 0);
                wait.ms(1000);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP14_ON_MAX", vysledek.ToString(), 2);

                nazev = "U_TP15_Q8_OFF_MIN";
                MUXNastav(MUX0.COMM1, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.MUX3_0, MUX5.MUX3_2, MUX6.MUX2_2, MUX7.MUX3_8);
                DMUXNastav(DMUX0.DMUX1_2, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX3_7, DMUX0.DMUX2_3, DMUX0.disable, DMUX0.disable);
                MNastav(MERVST.U, 0);
                wait.ms(100);
                CekejNaInterval(nazev, out vysledek, 1, 100, 5000, 0);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 2);
                frm.Uloz_do_table("U_TP15_Q8_OFF_MAX", vysledek.ToString(), 2);

                nazev = "I_D7_ON_MIN";
                MNastav(MERVST.I, 0);
                wait.ms(100);
                MCti(out vysledek);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 1);
                frm.Uloz_do_table("I_D7_ON_MAX", vysledek.ToString(), 1);
                OdpojSignal();
            }
            /// <summary>
            /// Reads the module info block from the EEPROM and checks its serial number against the
            /// one typed on the form. It then records the modem type, loads the modem ini chosen
            /// from that info, and measures the idle current. KOMUNIKACE_MODEM and OdpojModem use
            /// the vyr_c_modemu, path_ini and ini set here, so this method has to run before them.
            /// </summary>
            private static void KOM_KONT_VYR_CISLA()
            {
                string nazev = "KOM_KONT_VYR_CISLA";
                double vysledek;
                // Module info layout is selected by TYP_MODULE_INFO.M1_LTE_P.
                EEPROM.WRITE_M24C01 epp = new EEPROM.WRITE_M24C01(TYP_MODULE_INFO.M1_LTE_P);
                // Buffer size follows the serialized struct size of that module info type, so
                // CteniI2C reads exactly one block from the start offset.
                byte[] DataBuf = new byte[epp.moduleInfo.GetStructSize()];
                MUXNastav(MUX0.MUX3_8, MUX1.MUX3_8, MUX2.COMM3, MUX3.COMM3, MUX4.MUX3_8, MUX5.MUX3_8, MUX6.COMM3, MUX7.MUX3_8);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_4, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.disable);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.PIN4, true);
                BINNastav(BINPIN.PIN10, true);
                wait.ms(2000);

                CteniI2C(EEPROM_I2C_address, EEPROM_ADDR_T_MODULE_INFO, ref DataBuf, DataBuf.Length, 4);
                epp.moduleInfo.Deserialize(DataBuf);
                vyr_c_modemu = epp.moduleInfo.serialNo.ToString();
                // String comparison is exact: case, spaces and leading zeros must match the form's
                // text field.
                frm.Uloz_do_table(nazev, vyr_c_modemu == frm.txtVyrC.Text ? "OK" : "ERR");

                nazev = "KOM_TYP_MODEMU";
                // NazevModemu receives the serial number just read, and its result is stored in
                // the type row.
                frm.Uloz_do_table(nazev, NazevModemu(vyr_c_modemu));


                // ini is replaced on each call; PathINI derives the file path from the
                // deserialized module info.
                path_ini = PathINI(epp.moduleInfo);
                ini = new IniReaderModem(path_ini);
                nazev = String.Format("KOM_I_KLID_MIN");
                wait.ms(2000);
                MNastav(MERVST.I, 0);
                // CekejNaInterval runs first, but CtiPrumer then overwrites vysledek, so the
                // stored idle current is the CtiPrumer result.
                CekejNaInterval(nazev, out vysledek, 3, 100, 5000, 200);
                CtiPrumer(out vysledek, 100, 1000);
                frm.Uloz_do_table(nazev, vysledek.ToString(), 1);
                frm.Uloz_do_table("KOM_I_KLID_MAX", vysledek.ToString(), 1);
                OdpojSignal();
            }
            /// <summary>
            /// Requires the ini loaded by KOM_KONT_VYR_CISLA and throws with the path if it is
            /// null. Otherwise it powers the board, routes the modem lines, reopens usbC1 at the
            /// ini's port speed and waits the ini's switch-on time. TEST_KOMUNIKACE_MODEM then runs
            /// with the ini and the serial number read from the EEPROM.
            /// </summary>
            private static void KOMUNIKACE_MODEM()
            {
                if (ini == null)
                    throw new Exception("Soubor neexistuje! " + path_ini);
                ZNastav(3.6, 3.6);
                BINNastav(BINPIN.PIN4, true);
                BINNastav(BINPIN.PIN10, true);

                // cteni parametru z ini
                wait.ms(2000);
                MUXNastav(MUX0.MUX3_0, MUX1.MUX3_8, MUX2.MUX3_8, MUX3.MUX3_8, MUX4.COMM2, MUX5.COMM3, MUX6.MUX3_8, MUX7.MUX3_1);
                //         D0		                D1	                    D2			          D3	                D4	                E1	                E2	                E3	                E4
                DMUXNastav(DMUX0.DMUX2_7, DMUX0.disable, DMUX0.disable, DMUX0.disable, DMUX0.DMUX2_6, DMUX0.DMUX2_5, DMUX0.disable, DMUX0.DMUX2_4);

                // RYCHLOST_PORT and CAS_ZAP from section CONFIG fall back to 57600 and 1 when
                // absent; CAS_ZAP is passed to wait.s, so it is in seconds.
                usbC1.Open_Desc("PPZ148C1", ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
                wait.s(ini.GetUInt("CONFIG", "CAS_ZAP", 1));

                TEST_KOMUNIKACE_MODEM(ini, vyr_c_modemu);
            }
            /// <summary>
            /// Sends the last command of the AT_prikazy section, with the reply, retry count and
            /// timeout taken from the same entry. Does nothing when no ini is loaded. Any failure
            /// inside the try, such as a missing dictionary key or a retry value outside 0–255 for
            /// Convert.ToByte, is swallowed, so no exception leaves the method.
            /// </summary>
            private static void OdpojModem()
            {
                if (ini == null)
                    return;
                try
                {
                    Dictionary<IniReaderModem.tvalue, string> str_res = ini.GetDictLast("AT_prikazy");
                    ModemAnswer(usbC1, usbC1, str_res[IniReaderModem.tvalue.command], str_res[IniReaderModem.tvalue.answer], Convert.ToByte(str_res[IniReaderModem.tvalue.retry]), Convert.ToUInt32(str_res[IniReaderModem.tvalue.timeout]));
                }
                catch { }
            }
        }
    }
}
