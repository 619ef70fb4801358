/*
 * Runs the CPU input/output stage of the board test. It powers the unit, checks two switches and a
 * button, flashes firmware with a serial number and PCB version packed in, and then works through
 * a long series of pin and voltage checks. Fixture routing goes through DMUXEnable, MUXNastav,
 * DMUXNastav and BINNastav, board pins are read and driven through jlink, and analog levels come
 * from MNastav and MCti. Each result is stored with frm.Uloz_do_table under the name held in
 * testName2. Steps must run in the written order, because each block inherits pin states, supply
 * level and meter setting from the blocks before it.
 */
using System;
using System.IO;
using System.Management;
using System.Windows.Forms;
using Tester;
using GenDB;
using KeyManager;
using System.Media;
using ModbusPPZ;
using System.Security.Cryptography;
using System.IO.Ports;
using System.Data.SqlClient;
using FTD2XX_NET;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class ultraLite_d_zakladni_NB
        {
            /// <summary>
            /// Returns nothing, and all results go only to the table. The method has no try/catch,
            /// so an exception thrown by any helper ends the whole sequence at that step, and later
            /// results are never stored.
            /// </summary>
            static void Vstupy_Vystupy_CPU()
            {
                // Nothing is routed or powered until OdpojSignal and VybijKondyVCC have run.
                // OdpojSignal runs again as the last call, so the sequence opens and closes from
                // the same fixture state.
                OdpojSignal();
                VybijKondyVCC();

                // Both DMUX banks are disabled before a new route is chosen. The same pair of
                // calls opens nearly every block below, so connections from the previous block are
                // dropped before MUXNastav changes the selection.
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                // Only MUX5 leaves I0 here, and DMUXNastav puts its only nonzero value, 5, in the
                // sixth position. Throughout the method, the nonzero DMUXNastav values sit in
                // positions whose MUX is not I0 in the matching MUXNastav call.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.twc_24V, MUX6.I0, MUX7.I0);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0, ADDR.D4067_ADDR_1);
                BINNastav(BINPIN.PIN11, true, ADDR.D4067_ADDR_1);
                wait.ms(100);
                // The supplies come on only after the routing and PIN11 are set and 100 ms have
                // passed. The 3.6 given here is also the level that ZNastav restores after the
                // BAT_CMP checks.
                Zapni_zdroje(3.6, 0);

                // All MUX inputs go back to I0 once power is up. The DMUX selection and PIN11 are
                // left as they were set.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.I0);
                wait.ms(100);

                // The jlink session is set up after the supplies are on. Every later ReadPin and
                // SetValue uses it, so InitCommands and SetupCmuClk must stay ahead of the first
                // pin access.
                jlink.InitCommands();
                wait.ms(100);
                jlink.SetupCmuClk();


                // testName2 holds the result name for the current check. Each Uloz_do_table call
                // stores under whatever name it holds at that moment.
                string testName2;
                testName2 = "PREP_M_OFF";
                // value is shared by every check and overwritten by each read. What gets stored is
                // the most recent reading, even when a robot command failed partway through.
                double value;

                // The warning sound plays once, before the first manual switch prompt. In robot
                // mode, the only sound in this method is the error sound after a failed robot
                // command.
                if (!frm.RobotMode) DB.Zahraj(DB.TypHlasky.upozorneni);

                if (frm.RobotMode)
                {//RobotMode - pouziti robota pro prepinace
                    // The pin is read first, so the robot is asked to act only when the switch is
                    // not yet in the wanted state. For the OFF checks the wanted state is nonzero.
                    // A first read of 1 skips straight to storing "1"; a first read of 0 starts
                    // the retry loop.
                    value = jlink.ReadPin("PE", 5);
                    if (value == 0)
                    {
                        // Up to maxPokusu attempts are made. The loop ends early when a command
                        // fails or when the pin reaches the wanted value. If all attempts run out,
                        // value keeps the last read and is stored as it is.
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            // retry counts from zero and is printed as retry + 1, so the first
                            // attempt shows 1 and the last shows maxPokusu.
                            MonitorPrint("\r\nROBOT Testuji PREP_M_OFF - pokus " + (retry + 1).ToString("0") + "...");
                            // DotazStopTest is called before every robot command, not only once
                            // before the loop.
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_PREP_M_OFF);
                            // A failed command stops the loop at once, with no further attempts.
                            // value then keeps the reading taken before this attempt: the first
                            // read, or the read-back from the previous attempt.
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            // The 300 ms between the command and the read-back gives the switch
                            // time to move before PE5 is sampled again.
                            wait.ms(300);

                            value = jlink.ReadPin("PE", 5);
                            MonitorPrint("\r\nROBOT PREP_M_OFF pin=" + value.ToString());
                            // A nonzero read means PE5 reached the wanted OFF state. A 0 leads to
                            // the next attempt while any remain.
                            if (value > 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT PREP_M_OFF - jiz v OFF, preskakuji");
                    }
                }
                else
                {//manual mode - operator
                    // Manual mode hands the check to Prepinace with the port, pin, a flag, a
                    // picture file name and a prompt. Its return is stored exactly like the robot
                    // result.
                    value = Prepinace("PE", 5, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
                }
                // Stored on every path, so a switch that never moved still produces a PREP_M_OFF
                // entry holding its final pin state.
                frm.Uloz_do_table(testName2, value.ToString());

                testName2 = "PREP_S_OFF";

                if (frm.RobotMode)
                {
                    // PE6 follows the same rule as PE5 above: nonzero is the wanted OFF state, and
                    // the robot is called only while PE6 reads 0.
                    value = jlink.ReadPin("PE", 6);
                    if (value == 0)
                    {
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            MonitorPrint("\r\nROBOT Testuji PREP_S_OFF - pokus " + (retry + 1).ToString("0") + "...");
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_PREP_S_OFF);
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            wait.ms(300);
                            value = jlink.ReadPin("PE", 6);
                            MonitorPrint("\r\nROBOT PREP_S_OFF pin=" + value.ToString());
                            if (value > 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT PREP_S_OFF - jiz v OFF, preskakuji");
                    }
                }
                else
                {
                    // The same picture and prompt as the PE5 check are used, with pin 6 in their
                    // place.
                    value = Prepinace("PE", 6, false, "DipE3_OFF_90.bmp", "Prepni prepinace do polohy OFF");
                }
                frm.Uloz_do_table(testName2, value.ToString());

                testName2 = "PREP_M_ON";

                if (frm.RobotMode)
                {
                    // The ON checks reverse the polarity. The wanted state is 0, so the robot is
                    // used only while PE5 still reads nonzero, and the loop exits on the first 0.
                    value = jlink.ReadPin("PE", 5);
                    if (value > 0)
                    {
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            MonitorPrint("\r\nROBOT Testuji PREP_M_ON - pokus " + (retry + 1).ToString("0") + "...");
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_PREP_M_ON);
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            wait.ms(300);
                            value = jlink.ReadPin("PE", 5);
                            MonitorPrint("\r\nROBOT PREP_M_ON pin=" + value.ToString());
                            // Reaching 0 ends the attempts. Otherwise the loop retries until
                            // maxPokusu is used up.
                            if (value == 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT PREP_M_ON - jiz v ON, preskakuji");
                    }
                }
                else
                {
                    // The flag is true for both ON checks and false for both OFF checks, and the
                    // picture changes with it.
                    value = Prepinace("PE", 5, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
                }
                frm.Uloz_do_table(testName2, value.ToString());

                testName2 = "PREP_S_ON";

                if (frm.RobotMode)
                {
                    // PE6 mirrors PE5 for ON: it is skipped when already 0, and retried while
                    // nonzero.
                    value = jlink.ReadPin("PE", 6);
                    if (value > 0)
                    {
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            MonitorPrint("\r\nROBOT Testuji PREP_S_ON - pokus " + (retry + 1).ToString("0") + "...");
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_PREP_S_ON);
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            wait.ms(300);
                            value = jlink.ReadPin("PE", 6);
                            MonitorPrint("\r\nROBOT PREP_S_ON pin=" + value.ToString());
                            if (value == 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT PREP_S_ON - jiz v ON, preskakuji");
                    }
                }
                else
                {
                    value = Prepinace("PE", 6, true, "DipE3_ON_90.bmp", "Prepni prepinace do polohy ON");
                }
                frm.Uloz_do_table(testName2, value.ToString());

                testName2 = "VIKO_ON";
                if (frm.RobotMode)
                {
                    // VIKO_ON wants PB1 at 0. A nonzero first read brings in the robot, and the
                    // loop stops at the first 0 read back.
                    value = jlink.ReadPin("PB", 1);
                    if (value > 0)
                    {
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            MonitorPrint("\r\nROBOT Testuji VIKO_ON - pokus " + (retry + 1).ToString("0") + "...");
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_VIKO_ON);
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            wait.ms(300);
                            value = jlink.ReadPin("PB", 1);
                            MonitorPrint("\r\nROBOT VIKO_ON pin=" + value.ToString());
                            if (value == 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT VIKO_ON - jiz stisknuto, preskakuji");
                    }
                }
                else
                {
                    // The operator is shown a picture and prompt for button S3, and the third
                    // argument is true, as in the ON switch checks.
                    value = Prepinace("PB", 1, true, "Elcor3_TL_S3_red.jpg", "Stiskni tlacitko S3");
                }
                frm.Uloz_do_table(testName2, value.ToString());

                testName2 = "VIKO_OFF";
                if (frm.RobotMode)
                {
                    // VIKO_OFF runs directly after VIKO_ON and wants PB1 nonzero. The robot is
                    // called only while PB1 reads 0, and the loop stops on the first nonzero read.
                    value = jlink.ReadPin("PB", 1);
                    if (value == 0)
                    {
                        for (int retry = 0; retry < maxPokusu; retry++)
                        {
                            MonitorPrint("\r\nROBOT Testuji VIKO_OFF - pokus " + (retry + 1).ToString("0") + "...");
                            frm.DotazStopTest();

                            NetVyrobaServerRespose respose = frm.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_VIKO_OFF);
                            if (!respose.Success)
                            {
                                MonitorPrint("\r\nROBOT Chyba: " + respose.ErrorMessage);
                                DB.Zahraj(DB.TypHlasky.chyba);
                                break;
                            }
                            wait.ms(300);
                            value = jlink.ReadPin("PB", 1);
                            MonitorPrint("\r\nROBOT VIKO_OFF pin=" + value.ToString());
                            if (value > 0)
                                break;
                        }
                    }
                    else
                    {
                        MonitorPrint("\r\nROBOT VIKO_OFF - jiz uvolneno, preskakuji");
                    }
                }
                else
                {
                    // The same button is checked in the released state, with the flag false and a
                    // different picture.
                    value = Prepinace("PB", 1, false, "Elcor3_TL_S3.jpg", "Uvolni tlacitko S3");
                }
                frm.Uloz_do_table(testName2, value.ToString());

                // Programming routes the fixture to the programmer through BIN5
                // with both DMUX banks disabled. The routing is released again after the flash.
                testName2 = "PROG_FW_KLAV";
                // Blikej_gridem is given the PROG_FW_KLAV name before the programming step starts.
                frm.Blikej_gridem(testName2);
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                BINNastav(BINPIN.BIN5, true, ADDR.D4067_ADDR_1);


                // StartupPath and the PATH cell of row frm.idRowGrid are joined by plain string
                // concatenation, with no separator added. The cell value must therefore begin with
                // a directory separator.
                string file = System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string fileModified = file;
                // Hex file modified and saved into temporary folder
                EEPROM.WRITE_M24C01 writeInfoEEPROM = new EEPROM.WRITE_M24C01(global::Telves.Comms.Core.Enums.TYP_MODULE_INFO.KLAV);
                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException for values outside 0 to 4294967295. Either one ends the
                // sequence before anything is flashed.
                writeInfoEEPROM.moduleInfo.serialNo = Convert.ToUInt32(frm.txtVyrC.Text);
                writeInfoEEPROM.moduleInfo.PCBver = HeliosVER_DPS();
                // The serial number and PCB version set just above are serialized to bytes, so
                // they must be assigned before this call.
                byte[] ba = writeInfoEEPROM.moduleInfo.Serialize();
                // AplicCRC receives the source file path, 0x19C0 and the serialized bytes, and
                // returns the path of the file it produced. That file is then moved, so the source
                // file itself is not passed to the programmer.
                fileModified = AplicCRC(file, 0x19C0, ba);

                string modifDir = TestCfg.TmpDir;
                // CreateDirectory does nothing when TmpDir already exists, so it can run on every
                // pass.
                Directory.CreateDirectory(modifDir);
                string modifFile = Path.Combine(modifDir, Path.GetFileName(fileModified));
                // File.Move throws when the target already exists, so a file with the same name in
                // TmpDir is deleted first. After the move, fileModified refers to the copy in
                // TmpDir.
                if (File.Exists(modifFile)) File.Delete(modifFile);
                File.Move(fileModified, modifFile);
                fileModified = modifFile;

                // The programming result is printed to the monitor; a failed flash throws out of Run,
                // so PROG_FW_KLAV is recorded as OK only after a good one.
                USBFLASHPRO430.USBFlashPro430.Run(new object[] { "ProgMSP_SBW_all", fileModified, MspListIndex }); // parameters inputs
                // The programmer's report text is printed whatever it contains. Only an exception
                // from Run stops the sequence here.
                MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                // This line is reached only when Run returns, so a flash that throws leaves the
                // file in TmpDir.
                File.Delete(fileModified); // delete temporary file

                frm.Uloz_do_table(testName2, "OK");

                BINNastav(BINPIN.BIN5, false, ADDR.D4067_ADDR_1);


                testName2 = "JAZ_IN_0";

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                // JAZ_IN reads PA15 twice with only MUX7 changed, TPKLPW first and _24V second, so
                // the two entries record the input under each setting.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.TPKLPW);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5, ADDR.D4067_ADDR_1);
                wait.ms(100);
                value = jlink.ReadPin("PA", 15);
                // Pin reads pass 0 as the third argument of Uloz_do_table. Most analog readings
                // pass 2, and the oscillator reading passes 3.
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "JAZ_IN_1";

                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7._24V);
                wait.ms(100);

                value = jlink.ReadPin("PA", 15);
                frm.Uloz_do_table(testName2, value.ToString(), 0);


                testName2 = "VCC_PWDN_1_MIN";
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.mux2_fb, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 6, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // Each analog check follows the same order: route, wait 100 ms, set the meter with
                // MNastav, wait 100 ms, read with MCti. The wait after MNastav comes before the
                // read.
                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                // No new measurement is taken; the _MAX entry repeats the value just stored under
                // _MIN. Every _MIN/_MAX pair in this method stores one reading twice in this way.
                testName2 = "VCC_PWDN_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "NAP_DROP_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                // NAP_DROP routes MUX2 to twb_no3_3k as well as MUX1 to P2v_fb, switches the meter
                // to MERVST.max, and waits 200 ms instead of 100 before setting the meter.
                MUXNastav(MUX0.I0, MUX1.P2v_fb, MUX2.twb_no3_3k, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.TPKLPW);
                DMUXNastav(0, 4, 0, 0, 0, 0, 0, 6, ADDR.D4067_ADDR_1);
                wait.ms(200);
                MNastav(MERVST.max, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "NAP_DROP_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 0);
                // All MUX inputs go back to I0 after NAP_DROP, with another 200 ms before the next
                // routing.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.I0);
                wait.ms(200);


                testName2 = "LDO_3V_MIN";
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.mux2_fb, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 2, 0, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // The meter goes back to MERVST.min for LDO_3V, and that stays its setting until
                // the DO checks, apart from this call being repeated in each block up to RST_KLAV.
                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "LDO_3V_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "INT_KLAV_1_MIN";
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.PD_sub, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                // INT_KLAV uses MUX0 on PD_sub with the value 1 in the first DMUXNastav position,
                // the only check that routes through MUX0.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "INT_KLAV_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);



                testName2 = "I2C_SCL1_1";

                // Only the DMUX banks are disabled here and MUXNastav is not called. The MUX
                // selection left by INT_KLAV (PD_sub and TPTLAC) is therefore still in place when
                // PB12 and PB11 are read.
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                wait.ms(100);
                value = jlink.ReadPin("PB", 12);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "I2C_SDA1_1";

                // PB11 is read right after PB12, with no wait and no routing change in between.
                value = jlink.ReadPin("PB", 11);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "BAT_CMP_1";
                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.I0);
                // BAT_CMP moves the supply with ZNastav: 2.9 with a 500 ms wait for the _1 read,
                // then 3.3 with a 1000 ms wait for the _0 read, both on PD1.
                ZNastav(2.9, 0);
                wait.ms(500);

                value = jlink.ReadPin("PD", 1);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "BAT_CMP_0";
                ZNastav(3.3, 0);
                wait.ms(1000);
                value = jlink.ReadPin("PD", 1);
                frm.Uloz_do_table(testName2, value.ToString(), 0);
                // The supply returns to 3.6, the level set by Zapni_zdroje, so every later check
                // runs at the same supply as the checks before BAT_CMP.
                ZNastav(3.6, 0);


                testName2 = "VCC_MEM_1_MIN";

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.chv_fb, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 6, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);


                // PD3, PC9 and PE2 are driven high and PE10 and PE12 low. PD3 is then pulled low
                // after 100 ms, and the _1 reading is taken in that state.
                jlink.SetValue("PD", 3, true);
                jlink.SetValue("PC", 9, true);
                jlink.SetValue("PE", 2, true);
                jlink.SetValue("PE", 10, false);
                jlink.SetValue("PE", 12, false);
                wait.ms(100);
                jlink.SetValue("PD", 3, false);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_MEM_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);



                testName2 = "VCC_MEM_0_MIN";

                // Raising PD3 again gives the _0 reading. Routing and meter stay as they were, and
                // MNastav is not called.
                jlink.SetValue("PD", 3, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_MEM_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "RST_KLAV_1_MIN";

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.chv_fb, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                // Here MNastav runs before the routing wait, not after it as in the earlier
                // blocks, so one 100 ms wait covers both.
                MNastav(MERVST.min, 0);
                wait.ms(100);

                // The _1 reading is taken with PF6 low and the _0 reading with PF6 high. PF6 is
                // driven low again at the end of the block.
                jlink.SetValue("PF", 6, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "RST_KLAV_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "RST_KLAV_0_MIN";
                jlink.SetValue("PF", 6, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "RST_KLAV_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);
                jlink.SetValue("PF", 6, false);
                wait.ms(100);



                testName2 = "VCC_HIE_1_MIN";

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.chv_fb, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 1, 0, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);


                // MNastav is not called here or in any block through LED. The last call before
                // them is MNastav(MERVST.min, 0) in RST_KLAV, so moving blocks changes which meter
                // setting they follow. The _1 reading is taken with PC10 high, the _0 reading with
                // PC10 low.
                jlink.SetValue("PC", 10, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_HIE_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "VCC_HIE_0_MIN";
                jlink.SetValue("PC", 10, false);
                wait.ms(100);

                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_HIE_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);



                testName2 = "VCC_DISP_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // PA11 high gives VCC_DISP_1 and PA11 low gives VCC_DISP_0. BACKLIT and VLCD drive
                // PA11 again later.
                jlink.SetValue("PA", 11, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_DISP_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "VCC_DISP_0_MIN";

                jlink.SetValue("PA", 11, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VCC_DISP_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);



                testName2 = "DISP_A0_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                // DISP_A0, DISP_RES, DISP_CS, DISP_DOUT and DISP_CLK all use MUX4 on chv_fb. They
                // differ in the fifth DMUXNastav value (4, 5, 6, 2, 3) and in the pin driven (PB4,
                // PC6, PB9, PD0, PD2). Each pin is driven high for _1 and low for _0.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                DMUXNastav(0, 0, 0, 0, 4, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PB", 4, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_A0_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_A0_0_MIN";


                jlink.SetValue("PB", 4, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_A0_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_RES_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                // The fifth value 5 selects the DISP_RES route; the rest of the routing matches
                // DISP_A0.
                DMUXNastav(0, 0, 0, 0, 5, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PC", 6, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_RES_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_RES_0_MIN";


                jlink.SetValue("PC", 6, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_RES_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_CS_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                // 6 in the fifth position for DISP_CS; PB9 is the driven pin.
                DMUXNastav(0, 0, 0, 0, 6, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PB", 9, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_CS_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_CS_0_MIN";


                jlink.SetValue("PB", 9, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_CS_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_DOUT_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                // 2 in the fifth position for DISP_DOUT, with PD0 driven.
                DMUXNastav(0, 0, 0, 0, 2, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PD", 0, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_DOUT_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_DOUT_0_MIN";


                jlink.SetValue("PD", 0, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_DOUT_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_CLK_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                // 3 in the fifth position for DISP_CLK, with PD2 driven. PD2 is left low after the
                // _0 reading.
                DMUXNastav(0, 0, 0, 0, 3, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PD", 2, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_CLK_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DISP_CLK_0_MIN";


                jlink.SetValue("PD", 2, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DISP_CLK_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                // BACKLIT runs only when frm.mod equals "A". Equals is called on frm.mod, so it
                // must not be null at this point, and any other value goes straight to VLCD.
                if (frm.mod.Equals("A"))
                {
                    testName2 = "BACKLIT_1_MIN";


                    DMUXEnable(ADDR.D4067_ADDR_1, false);
                    DMUXEnable(ADDR.D4067_ADDR_0, false);
                    MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                    DMUXNastav(0, 0, 0, 4, 0, 0, 2, 0, ADDR.D4067_ADDR_1);
                    // PIN1 on bank ADDR_1 is switched in only for BACKLIT and is released at the
                    // end of the block, together with PA11.
                    BINNastav(BINPIN.PIN1, true, ADDR.D4067_ADDR_1);


                    // For _1, PA11 and PB10 are both high. Only PB10 drops for _0, while PA11
                    // stays high until after the reading.
                    jlink.SetValue("PA", 11, true);
                    jlink.SetValue("PB", 10, true);
                    wait.ms(100);
                    MCti(out value);
                    frm.Uloz_do_table(testName2, value.ToString(), 2);

                    testName2 = "BACKLIT_1_MAX";
                    frm.Uloz_do_table(testName2, value.ToString(), 2);


                    testName2 = "BACKLIT_0_MIN";


                    jlink.SetValue("PB", 10, false);
                    wait.ms(100);
                    MCti(out value);
                    frm.Uloz_do_table(testName2, value.ToString(), 2);

                    testName2 = "BACKLIT_0_MAX";
                    frm.Uloz_do_table(testName2, value.ToString(), 2);

                    jlink.SetValue("PA", 11, false);
                    BINNastav(BINPIN.PIN1, false, ADDR.D4067_ADDR_1);
                }
                testName2 = "VLCD_1_MIN";

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.chv_fb, MUX5.I0, MUX6.TPTLAC, MUX7.TPKLPW);
                // VLCD uses the fifth DMUXNastav value 7, the last of the MUX4 chv_fb routes.
                DMUXNastav(0, 0, 0, 0, 7, 0, 0, 3, ADDR.D4067_ADDR_1);
                wait.ms(100);


                jlink.SetValue("PA", 11, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "VLCD_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "VLCD_0_MIN";


                // After PA11 goes low, the wait before the _0 reading is 500 ms, five times the
                // usual 100 ms.
                jlink.SetValue("PA", 11, false);
                wait.ms(500);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);
                // VLCD_0_MAX is stored under a literal name, so testName2 still holds VLCD_0_MIN
                // until CIDLOP sets it.
                frm.Uloz_do_table("VLCD_0_MAX", value.ToString(), 2);



                testName2 = "CIDLOP_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.chv_fb, MUX6.TPTLAC, MUX7.TPKLPW);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 7, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // The CIDLOP_1 reading is taken with PA10 low and MUX7 on TPKLPW.
                jlink.SetValue("PA", 10, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "CIDLOP_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "CIDLOP_0_MIN";

                // For CIDLOP_0, MUX7 switches to _24V and PA10 goes high, with a 150 ms wait
                // instead of 100. The DMUX selection is unchanged.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.chv_fb, MUX6.TPTLAC, MUX7._24V);
                jlink.SetValue("PA", 10, true);
                wait.ms(150);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "CIDLOP_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "CIDLOT_1_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.chv_fb, MUX6.TPTLAC, MUX7.TPKLPW);
                // CIDLOT matches CIDLOP except that the sixth DMUXNastav value is 3 instead of 2.
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 7, ADDR.D4067_ADDR_1);
                wait.ms(100);

                jlink.SetValue("PA", 10, false);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "CIDLOT_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "CIDLOT_0_MIN";

                // MUX7 stays on _24V after CIDLOT_0 until the LED block's MUXNastav changes it.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.chv_fb, MUX6.TPTLAC, MUX7._24V);
                jlink.SetValue("PA", 10, true);
                wait.ms(150);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "CIDLOT_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "LED_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.chv_fb, MUX2.I0, MUX3.I0, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 3, 0, 0, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // PE7 is high only for the single LED reading and is driven low right after the
                // result is stored.
                jlink.SetValue("PE", 7, true);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "LED_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);
                jlink.SetValue("PE", 7, false);



                // The DO checks use bank ADDR_0 for both BINNastav and DMUXNastav. PIN3 stays on
                // through all four DO groups. PIN4 is off for the L groups and on for the H
                // groups, with 500 ms after each change.
                BINNastav(BINPIN.PIN3, true, ADDR.D4067_ADDR_0);
                BINNastav(BINPIN.PIN4, false, ADDR.D4067_ADDR_0);
                wait.ms(500);

                testName2 = "DO_DO1L_1_MIN";
                // Each DO group has the same two steps. First the output pin goes low, the route
                // uses MUX3 on chv_fb, and the meter is set to min, stored with 2 as _1. Then the
                // pin goes high, MUX3 moves to twb_no3_3k, and the meter is set to max, stored
                // with 0 as _0.
                jlink.SetValue("PA", 8, false);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 2, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DO_DO1L_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DO_DO1L_0_MIN";
                jlink.SetValue("PA", 8, true);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.twb_no3_3k, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 2, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                // The meter switches to max for the _0 readings. The next _1 reading sets it back
                // to min.
                MNastav(MERVST.max, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "DO_DO1L_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 0);


                BINNastav(BINPIN.PIN4, true, ADDR.D4067_ADDR_0);
                wait.ms(500);

                testName2 = "DO_DO1H_1_MIN";
                // DO1H repeats DO1L on PA8 with PIN4 now on.
                jlink.SetValue("PA", 8, false);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 2, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DO_DO1H_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DO_DO1H_0_MIN";
                jlink.SetValue("PA", 8, true);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.twb_no3_3k, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 1, 0, 0, 2, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.max, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "DO_DO1H_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                BINNastav(BINPIN.PIN4, false, ADDR.D4067_ADDR_0);
                wait.ms(500);

                testName2 = "DO_DO2L_1_MIN";
                // DO2 drives PE9 instead of PA8. Its DMUXNastav places 2 in the fourth position
                // and 1 in the seventh, where DO1 used 1 and 2.
                jlink.SetValue("PE", 9, false);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 2, 0, 0, 1, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DO_DO2L_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DO_DO2L_0_MIN";
                jlink.SetValue("PE", 9, true);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.twb_no3_3k, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 2, 0, 0, 1, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.max, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "DO_DO2L_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 0);


                // PIN4 on again for the H variant of DO2.
                BINNastav(BINPIN.PIN4, true, ADDR.D4067_ADDR_0);
                wait.ms(500);

                testName2 = "DO_DO2H_1_MIN";
                jlink.SetValue("PE", 9, false);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.chv_fb, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 2, 0, 0, 1, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.min, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 2);

                testName2 = "DO_DO2H_1_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 2);


                testName2 = "DO_DO2H_0_MIN";
                jlink.SetValue("PE", 9, true);
                wait.ms(100);

                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.twb_no3_3k, MUX4.I0, MUX5.I0, MUX6.TPTLAC, MUX7.I0);
                DMUXNastav(0, 0, 0, 2, 0, 0, 1, 0, ADDR.D4067_ADDR_0);
                wait.ms(100);

                MNastav(MERVST.max, 0);
                wait.ms(100);
                MCti(out value);
                frm.Uloz_do_table(testName2, value.ToString(), 0);

                testName2 = "DO_DO2H_0_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 0);


                // PIN4 and then PIN3 are cleared after DO2H, ending the ADDR_0 setup used by the
                // DO checks.
                BINNastav(BINPIN.PIN4, false, ADDR.D4067_ADDR_0);
                BINNastav(BINPIN.PIN3, false, ADDR.D4067_ADDR_0);



                testName2 = "OSC32_MIN";


                DMUXEnable(ADDR.D4067_ADDR_1, false);
                DMUXEnable(ADDR.D4067_ADDR_0, false);
                // OSC32 routes MUX3 to cit_C and takes its value from tester rather than the
                // meter.
                MUXNastav(MUX0.I0, MUX1.I0, MUX2.I0, MUX3.cit_C, MUX4.I0, MUX5.I0, MUX6.I0, MUX7.I0);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0, ADDR.D4067_ADDR_1);
                wait.ms(100);

                // TStart(true) is followed by 100 ms before TCti reads the result. The value is
                // stored with 3 as the third argument, the only place in this method that passes
                // 3.
                tester.TStart(true);
                wait.ms(100);
                value = tester.TCti();
                frm.Uloz_do_table(testName2, value.ToString(), 3);

                testName2 = "OSC32_MAX";
                frm.Uloz_do_table(testName2, value.ToString(), 3);

                // The closing OdpojSignal matches the one at the start. MUX and DMUX are not reset
                // here, apart from what OdpojSignal itself does.
                OdpojSignal();

            }
        }
    }
}
