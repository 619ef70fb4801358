/*
 * Runs the production test steps for a nanoElcor board. Each step routes the tester's
 * multiplexers, supply and binary outputs, then talks to the device CPU on usbC0 over the Pelmelio
 * protocol, or to the module at Modbus address AdrModul through a tunnel over that same port. Each
 * step stores its outcome with Testy.frm.Uloz_do_table under a named key. Most steps start with
 * NastavKomunikaci, which leaves the fixture in a known routing and confirms that the CPU answers.
 * Steps that change module configuration write registers, then pulse the WriteEEPROM coil and then
 * the Reset_nacti_koef_MS coil, with a wait after each, before reading anything back.
 * VyrInfoToshiba and VerSwLoadToshiba share their readback through the paramKonst field.
 */
using System;
using System.Windows.Forms;

using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.Drivers.PelmelioII;

using GenDB;
using Tester;
using PELMELIO;
using MODBUS;


namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class nanoElcor_d_zakladni
        {
            /// <summary>
            /// Number of handshake attempts in NastavKomunikaci and DO12_1; only a failure on the
            /// last attempt (index 14) is rethrown.
            /// </summary>
            private const int repeatCom = 15;
            /// <summary>
            /// Modbus address of the module reached through the usbC0 tunnel; it is cast to byte
            /// for reads, and 240 fits.
            /// </summary>
            private const int AdrModul = 240;
            /// <summary>
            /// Passed unchanged to USBFlashPro430.Run by both programming steps, RTC and LOAD_MSP.
            /// </summary>
            const int MspListIndex = 98;

            /// <summary>
            /// Sets a fixed routing, supply 3.6 and binary output 1, then sends ELSTER_INFO until
            /// one call returns without throwing. If StopTest is set it returns quietly, so the
            /// caller carries on without the handshake having succeeded.
            /// </summary>
            private static void NastavKomunikaci()
            {
                Testy.MUXNastav(MUX0.VST2, MUX1.VST3, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.VST6);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 7);
                Testy.MNastav(MERVST.R1, 0);

                Testy.ZNastav(3.6, 0.0);
                Testy.BINNastav(1);

                // Exceptions from attempts 0 to 13 are swallowed and the next attempt starts at
                // once, with no delay; the last attempt throws with the message of its own
                // failure.
                for (int i = 0; i < repeatCom; i++) //15
                {
                    if (Testy.frm.StopTest) return;
                    try
                    {
                        //COM do CPU s rychlosti 1200Bd
                        byte[] RxData;
                        RxData = Pelmelio.ProtPelmelio(usbC0, PacketGroup.ELSTER_INFO, HESLO_ELG.Prazdne);
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje (" + ex.Message + ")");
                    }
                }
            }
            /// <summary>
            /// Gives the device 1.5 s after setting the supply, then performs the handshake.
            /// TestPrep_mElcor returns two flags, and each is stored as OK or ERR under its own
            /// key.
            /// </summary>
            private static void PREP()
            {
                string nameKONST = "PREP_U";

                Testy.ZNastav(3.6, 0.0);
                Testy.wait.ms(1500);
                NastavKomunikaci();

                bool prepU, prepV;
                Testy.TestPrep_mElcor(usbC0, out prepU, out prepV);

                Testy.frm.Uloz_do_table(nameKONST, prepU ? "OK" : "ERR");
                Testy.frm.Uloz_do_table("PREP_V", prepV ? "OK" : "ERR");
            }
            /// <summary>
            /// Writes production data (board serial from the form, HW version, zeroed device
            /// serial, display and OEM) to the CPU, resets it and reads the constants back into
            /// paramKonst. Any mismatch throws and carries the value that was read. VER_DPS is
            /// stored only after all four checks pass.
            /// </summary>
            private static void VyrInfoToshiba()
            {
                VyrobniInformaceFabric dataVyr = new VyrobniInformaceFabric(TYP.NANOELCOR);
                string nameKONST = "VER_DPS";
                
                NastavKomunikaci();

                Testy.PrepON(usbC0);

                // Zero for the device serial and display is written and then expected back by
                // the checks after the reset below.
                dataVyr.VyrobniCisloPristroje = 0; //jen pomoci CE200
                dataVyr.Display = 0;
                dataVyr.oem = default(OEM_Version);
                // A non-numeric or out-of-range board serial throws here, before anything is
                // written to the device.
                dataVyr.VyrobniCisloDesky = Convert.ToUInt32(Testy.frm.txtVyrC.Text);
                dataVyr.VerzeHW = Testy.HeliosVER_DPS();
                Pelmelio.WriteVyrInfo(usbC0, dataVyr);
                // The readback comes after the reset, so the checks compare what the device
                // reports after restarting, not what was just sent.
                Pelmelio.ResetToshiba(usbC0);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                if (!paramKonst.VyrobniCisloPristroje.Equals(dataVyr.VyrobniCisloPristroje)) throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(dataVyr.VyrobniCisloDesky)) throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.display.Equals(dataVyr.Display)) throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(dataVyr.oem)) throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                // VerzeHW itself is never compared against the readback; it is only recorded.
                Testy.frm.Uloz_do_table(nameKONST, dataVyr.VerzeHW.ToString());
            }
            /// <summary>
            /// Reads the system constants once and stores the software and loader versions as
            /// reported. It then turns the device type into a table label.
            /// </summary>
            private static void VerSwLoadToshiba()
            {
                string nameKONST = "VER_SW_TOSH";

                NastavKomunikaci();

                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                Testy.frm.Uloz_do_table(nameKONST, paramKonst.VerzeSW);
                Testy.frm.Uloz_do_table("VER_LOAD_TOSH", paramKonst.VerzeLoader);

                string txtType = paramKonst.Typ.ToString();
                // TYP.ELCOR is labelled "miniELCOR2", unlike its enum name. Any type not listed
                // keeps its ToString() text from the line above.
                if (paramKonst.Typ.Equals(TYP.AMR3)) txtType = "AMR3";
                else if (paramKonst.Typ.Equals(TYP.AMR2)) txtType = "AMR2";
                else if (paramKonst.Typ.Equals(TYP.NANOELCOR)) txtType = "NANOELCOR";
                else if (paramKonst.Typ.Equals(TYP.ELCOR)) txtType = "miniELCOR2";
                Testy.frm.Uloz_do_table("TYP_ZAR_TOSH", txtType);
            }
            /// <summary>
            /// The two zeroed fields are replaced by the result of Protokol5Toshiba (called with
            /// 10). Only bit 3 of flags decides the outcome: set gives ERR, clear gives OK.
            /// </summary>
            private static void FLASH()
            {
                string nameKONST = "FLASH";
                TEST_PROT5 SystemStatusByteB = new TEST_PROT5();
                SystemStatusByteB.flags = 0;
                SystemStatusByteB.keyboard = 0;

                NastavKomunikaci();

                SystemStatusByteB = Pelmelio.Protokol5Toshiba(usbC0, 10);

                Testy.frm.Uloz_do_table(nameKONST, (SystemStatusByteB.flags & BYT.BIT3).Equals(BYT.BIT3) ? "ERR" : "OK");
            }
            /// <summary>
            /// Loads a test firmware into the MSP430 through the tunnel, then runs the RTC
            /// correction. OK is stored whenever no call threw; the correction value is not stored.
            /// </summary>
            private static void RTC()
            {
                string nameKONST = "RTC";

                // The PATH cell text is appended directly to the startup directory, which has no
                // trailing separator, so the cell needs its own leading backslash, as the password
                // path has.
                string filePathProg = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string filePathPassw = Application.StartupPath + "\\BSLPassword.txt";
                short deltaRTC = -32768;

                NastavKomunikaci();
                Testy.PrepON(usbC0);
                
                /////////////////////////////
                //      PROGRAMOVANI       //                

                Testy.BINNastav(65);
                Testy.wait.ms(1000);

                Testy.MonitorPrint("\r\nNahrání testovacího programu do MSP430");
                // The returned path replaces filePathProg, and the flasher programs that returned
                // file rather than the one from the grid.
                filePathProg = Testy.Sehraj_DCO_MSP_souborFW_Tunel_GUI(Testy.usbC0, AdrModul, filePathProg);
                // Run's outcome is not checked here; its report is only printed on the next line.
                USBFLASHPRO430.USBFlashPro430.Run("ProgMSP", filePathProg, filePathPassw, MspListIndex, true, false);
                Testy.MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                // Gives the operator a chance to stop between programming and the RTC correction.
                Testy.frm.DotazStopTest();
                KorekceRTC_Tunel(out deltaRTC);

                //////////////////////////
                //      PROGRAMOVANI    //
                Testy.frm.Uloz_do_table(nameKONST, "OK");
            }
            /// <summary>
            /// Writes 0x04 into register 0x0017 of the factory section, waits 5 s and then reads
            /// the fixture counter (Citac with 20, false).
            /// </summary>
            private static void RTC_10s()
            {
                string nameKONST = "RTC_10s_MIN";
                string nameBuffer = Testy.Namereno("RTC_10s_MIN");
                double rtcTest = double.NegativeInfinity;
                
                NastavKomunikaci();
                Testy.PrepON(usbC0);

                /////////////////////////////
                //      INICIALIZACE       //   
                //INIC REGISTRU pro test ms
                Modbus.ZapisRegModbusTunel(usbC0, 0x04, 0x0077, AdrModul, 0x0017, 1, SECTION.Tovarni);
                /////////////////////////////
                //      INICIALIZACE       //   
                Testy.frm.DotazStopTest();
                Testy.wait.ms(5*1000);//5s
                Testy.frm.DotazStopTest();
                // Rounded to 5 decimal places, so a count of 10.0000123 s becomes 10.00001.
                rtcTest = Math.Round(Testy.Citac(20, false), 5);
                Testy.MonitorPrint("\r\nHodnota 10s=" + rtcTest.ToString() + "s");
                // The one reading is stored under both the MIN and the MAX key, with 10 as the
                // extra argument.
                Testy.frm.Uloz_do_table(nameKONST, rtcTest.ToString(), 10);
                Testy.frm.Uloz_do_table("RTC_10s_MAX", rtcTest.ToString(), 10);
            }
            /// <summary>
            /// Performs the same programming sequence as RTC, but without the monitor message, the
            /// stop query or the RTC correction.
            /// </summary>
            private static void LOAD_MSP()
            {
                string nameKONST = "LOAD_MSP";
                string filePathProg = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string filePathPassw = Application.StartupPath + "\\BSLPassword.txt";

                NastavKomunikaci();
                Testy.PrepON(usbC0);

                /////////////////////////////
                //      PROGRAMOVANI       //                

                Testy.BINNastav(65);
                Testy.wait.ms(1000);
                filePathProg = Testy.Sehraj_DCO_MSP_souborFW_Tunel_GUI(Testy.usbC0, AdrModul, filePathProg);
                USBFLASHPRO430.USBFlashPro430.Run("ProgMSP", filePathProg, filePathPassw, MspListIndex, true, false);
                Testy.MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);

                //////////////////////////
                //      PROGRAMOVANI    //
                Testy.frm.Uloz_do_table(nameKONST, "OK");
            }
            /// <summary>
            /// Runs only when BlowFuseTest returns false; otherwise the report is printed and OK is
            /// stored. Any exception, including the operator's refusal, is caught and turned into
            /// ERR.
            /// </summary>
            private static void BlowFuse()
            {
                string nameKONST = "BlowFuse";
                bool resultOk = true;

                Testy.BINNastav(65);

                if (!USBFLASHPRO430.USBFlashPro430.BlowFuseTest())
                {
                    try
                    {
                        // The two confirmation dialogs are shown only while the grid's TESTUJ
                        // column is visible. Without it, the fuse is blown with no prompt.
                        if (Testy.frm.grid.Columns["TESTUJ"].Visible)
                        {
                            string txt = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                            txt += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                            txt += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                            txt += "Chcete opravdu pokračovat ?\r\n\r\n";
                            DialogResult odpoved = MessageBox.Show(txt, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            if (odpoved == DialogResult.Yes)
                            {
                                odpoved = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                            }
                            // Trace: No at the first dialog skips the second and throws; Yes then
                            // No also throws; only Yes followed by Yes reaches Run.
                            if (odpoved == DialogResult.No) throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                        }
                        USBFLASHPRO430.USBFlashPro430.Run("BlowFuse");
                    }
                    catch (Exception)
                    {
                        resultOk = false;
                    }
                }
                Testy.MonitorPrint(USBFLASHPRO430.USBFlashPro430.report);
                Testy.frm.Uloz_do_table(nameKONST, !resultOk ? "ERR" : "OK");
            }
            /// <summary>
            /// Loads a parameter file into the CPU and initialises the MSP passwords. It writes the
            /// serial number, type and version, the CONFIG block and two zero offsets, commits
            /// them, then reads the serial and type back.
            /// </summary>
            private static void RTC_REG()
            {
                string nameKONST = "RTC_REG";

                byte[] CONFIG = new byte[64];
                int iConfig = 0;

                NastavKomunikaci();
                Testy.PrepON(usbC0);

                //PARAMETRY
                Pelmelio.WriteParam(usbC0, Application.StartupPath + "\\PROG_TOSHIBA\\nanoELCOR\\nanoElcor_test_portu.par");
                Testy.frm.DotazStopTest();
                /////////////////////////////
                //      INICIALIZACE       //      
                Modbus.InicHeselMspTunel(usbC0, 0x0077, AdrModul);
                Testy.frm.DotazStopTest();
                //VYR_C
                Modbus.ZapisRegModbusTunel(usbC0, Convert.ToInt64(Testy.frm.txtVyrC.Text), 0x0077, AdrModul, 0x0002, 2, SECTION.Tovarni);
                long regValue;

                //TYP_MODULU
                string Typ = Testy.Hodnota("TYP_MODULU");
                // The numeric check comes before the conversion, but a numeric value above 255
                // still throws OverflowException in Convert.ToByte.
                if (!DB.IsNumeric(Typ)) throw new Exception("Parametr TYP_MODULU nenalezen");
                byte Typ2 = Convert.ToByte(Typ);
                // The module type goes in the high byte and the board HW version in the low byte.
                // For example, type 3 and version 2 give 0x0302 = 770. The read-back below takes the type
                // back from the high byte.
                ushort value = (ushort)((Typ2 << 8) + Testy.HeliosVER_DPS()); //typ+verze_hw_dps_cislo
                Modbus.ZapisRegModbusTunel(usbC0, value, 0x0077, AdrModul, 0x0000, 1, SECTION.Tovarni);

                // PARAMETRY v registru CONFIG
                Testy.ConfigRegMSP(CONFIG, ref iConfig, CONFIG_MSP.OUT_IN_IMP_NF);
                // ConfigRegMSP fills CONFIG and advances iConfig. Halving it gives the register
                // count, so an iConfig of 6 writes 3 registers from 0x0017.
                Modbus.ZapisRegModbusTunel(usbC0, CONFIG, 0x0077, AdrModul, 0x0017, (byte)(iConfig / 2), SECTION.Servisni);//TS
                //OFFSET
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x0077, AdrModul, 0x002B, 1, SECTION.Servisni);//TS
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x0077, AdrModul, 0x002d, 1, SECTION.Servisni);//TS

                //WriteEEPROM
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                Testy.wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                Testy.wait.ms(300);
                /////////////////////////////
                //      INICIALIZACE       //
                Modbus.CtiRegModbusTunel(usbC0, out regValue, (byte)AdrModul, 0x0002, 0x0002, false);
                uint vyrCislo = Convert.ToUInt32(regValue);
                // Zero-padded to ten digits for the message only; for example, 1234 becomes
                // "0000001234".
                string vyrCislostr = vyrCislo.ToString("0000000000");
                if (!vyrCislo.Equals(Convert.ToUInt32(Testy.frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + vyrCislostr + ")");

                Modbus.CtiRegModbusTunel(usbC0, out regValue, (byte)AdrModul, 0x0006, 0x0001, false);
                // The cast to Int16 stores register 0x0006 as a signed value, so a raw 0xFFFE is
                // stored as -2.
                Testy.frm.Uloz_do_table(nameKONST, ((Int16)regValue).ToString());
                nameKONST = "TYP_MODULU";
                Testy.frm.Blikej_gridem(nameKONST);
                Modbus.CtiRegModbusTunel(usbC0, out regValue, (byte)AdrModul, 0x0000, 0x0001, false);
                // Only the high byte, the type written above, is compared. The HW version in
                // the low byte is not checked.
                byte verDPS = (byte)(regValue >> 8);
                if (!verDPS.Equals(Typ2)) throw new Exception("Vyčtená hodnota TYP_MODULU=" + verDPS + ", se neshoduje s požadovanou");
                Testy.frm.Uloz_do_table(nameKONST, verDPS.ToString());
            }
            /// <summary>
            /// Reads status register 0x003c: bit 1 clear gives OK. A value of 0x0002 gives ERR,
            /// while 0x0004 gives OK here but ERR in INT_T_STATUS.
            /// </summary>
            private static void RTC_STATUS()
            {
                string nameKONST = "RTC_STATUS";
                long vstup = long.MinValue;
                string result = "ERR";

                NastavKomunikaci();

                Modbus.CtiRegModbusTunel(usbC0, out vstup, (byte)AdrModul, 0x003c, 0x01);
                if ((vstup & BYT.BIT1) == 0) result = "OK";

                Testy.frm.Uloz_do_table(nameKONST, result);
            }
            /// <summary>
            /// Reads register 0x0001 as two bytes: the first is the major version, the second is
            /// the minor, padded to two digits.
            /// </summary>
            private static void VER_SW_MSP()
            {
                string nameKONST = "VER_SW_MSP";
                byte[] verze = new byte[2];
                string slucena = string.Empty;

                NastavKomunikaci();

                Modbus.CtiRegModbusTunel(usbC0, out verze, (byte)AdrModul, 0x0001, 0x0001);

                // The dot is swapped for a comma before parsing with the current culture, so the
                // step expects a comma decimal separator. Under that culture, bytes 2 and 5 give
                // "2,05", which parses as 2.05.
                double value = Convert.ToDouble(string.Format("{0}.{1:00}", verze[0], verze[1]).Replace(".",","));
                Testy.frm.Uloz_do_table(nameKONST, value.ToString());
            }
            /// <summary>
            /// Stores the result of OffsetInt_T_Tunel, with the relay switched on first.
            /// </summary>
            private static void INT_T()
            {
                string nameKONST = "INT_T_REG";

                NastavKomunikaci();
                Testy.PrepON(usbC0);

                Testy.frm.Uloz_do_table(nameKONST, OffsetInt_T_Tunel().ToString());
            }
            /// <summary>
            /// Reads the same status register as RTC_STATUS but tests bit 2: clear gives OK.
            /// </summary>
            private static void INT_T_STATUS()
            {
                string nameKONST = "INT_T_STATUS";
                long vstup = long.MinValue;
                string result = "ERR";

                NastavKomunikaci();

                Modbus.CtiRegModbusTunel(usbC0, out vstup, (byte)AdrModul, 0x003c, 0x01);
                if ((vstup & BYT.BIT2) == 0) result = "OK";

                Testy.frm.Uloz_do_table(nameKONST, result);
            }
            /// <summary>
            /// Runs a chain of checks in which the first failing one sets a label and every later
            /// check is skipped. The result is OK, or ERR followed by that label in parentheses.
            /// </summary>
            private static void BAROM_SNIMAC()
            {
                string nameKONST = "BAROM_SNIMAC";
                long value;


                ushort[] DataReg = new ushort[8];
                string erCRCstr = string.Empty;

                NastavKomunikaci();


                //KOREKCNI KONSTANTA NA 0 - INIC REGISTRU
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x0077, AdrModul, 0x0011, 2, SECTION.Tovarni);

                //HODNOTA PRO TEST CRC4-6 - INIC HESLA
                Modbus.ZapisRegModbusTunel(usbC0, 288, 0x0077, AdrModul, 0x002c, 0x01, SECTION.Servisni);


                //WriteEEPROM
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                Testy.wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                // 500 ms here, longer than the 300 ms used after the reset coil in the other
                // steps.
                Testy.wait.ms(500);

                //cteni registru 0x0011
                Modbus.CtiRegModbusTunel(usbC0, out value, (byte)AdrModul, 0x0011, 0x0002);
                // The two registers at 0x0011 must read back as the zero written above.
                if (!value.Equals(0)) erCRCstr = "reg!=0";
                //cteni readteplomeru
                if (string.IsNullOrEmpty(erCRCstr))
                {
                    Modbus.CtiRegModbusTunel(usbC0, out value, (byte)AdrModul, 0x0830, 0x0001);
                    // A single read of register 0x0830 must equal 0x132 before the block read.
                    if (!value.Equals(0x132)) erCRCstr = "reg!=0x132";
                }
                //cteni 0x0830
                byte[] Buffer;
                if (string.IsNullOrEmpty(erCRCstr))
                {
                    bool nulovePole = true;
                    Modbus.CtiRegModbusTunel(usbC0, out Buffer, (byte)AdrModul, 0x0830, 0x0009);
                    // i runs 2, 4, up to 16 while a runs 0 to 7, so DataReg gets eight 16-bit
                    // words from bytes 2 to 17; the first two bytes of Buffer are not used.
                    for (int i = 2, a = 0; i < 18; i += 2, a++)
                    {
                        DataReg[a] = (ushort)Myarray.MyArray.BuffToLong(Buffer, i, 0x02);
                        if (!DataReg[a].Equals(0)) nulovePole = false;
                    }
                    // An all-zero block fails with its own label before CRC4 is tried.
                    erCRCstr = nulovePole ? "nulovePoleCrc4" : string.Empty;
                }
                //test crc4
                if (string.IsNullOrEmpty(erCRCstr)) erCRCstr = CRC4(DataReg) ? string.Empty : "crc4";

                Testy.frm.Uloz_do_table(nameKONST, string.IsNullOrEmpty(erCRCstr) ? "OK" : "ERR(" + erCRCstr + ")");
            }
            /// <summary>
            /// The supply is switched off first, but NastavKomunikaci then sets it back to 3.6. It
            /// writes 7 to register 0x17 and commits, then measures VCC with the display on, the
            /// battery current, and VCC with the display off.
            /// </summary>
            private static void IKL_NAP_BAT()
            {
                string nameKONSTmax = "VCC_DISP_ON";
                double regresult = double.NaN;

                Testy.ZNastav(0, 0);
                Testy.wait.ms(500);
                NastavKomunikaci();

                Modbus.ZapisRegModbusTunel(usbC0, 7, 0x0077, AdrModul, 0x17, 1, SECTION.Tovarni);


                //WriteEEPROM
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                Testy.wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                Testy.wait.ms(300);



                //display
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.VST6, MUX6.CNT3, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 4, 0);
                // The display-off measurement at the end reuses this same routing, so both VCC
                // readings are taken on the same channel.
                Testy.CtiPrumer(nameKONSTmax, out regresult, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(nameKONSTmax, regresult.ToString(), 3);

                nameKONSTmax = "IKL_NAP_BAT_MIN";
                Testy.frm.Blikej_gridem(nameKONSTmax);
                Testy.BINNastav(0);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.Isted, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.MNastav(MERVST.VST5, 0);

                // The current reading runs with binary output 0 and all multiplexers open, with
                // 30000 passed as the interval.
                Testy.CtiMinPocetOkIntervalPrumer(nameKONSTmax, out regresult, 3, 200, 30000, 10);
                Testy.frm.Uloz_do_table(nameKONSTmax, regresult.ToString(), 3);

                // The same current value is stored under both the MIN and the MAX key.
                Testy.frm.Uloz_do_table("IKL_NAP_BAT_MAX", regresult.ToString(), 3);

                nameKONSTmax = "VCC_DISP_OFF";

                Testy.frm.Blikej_gridem(nameKONSTmax);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.VST6, MUX6.CNT3, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 3, 4, 0);
                Testy.CtiPrumer(nameKONSTmax, out regresult, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(nameKONSTmax, regresult.ToString(), 3);
            }
            /// <summary>
            /// Inserts the backup battery through VlozZalBat and averages its voltage. It then
            /// switches to the R3100 range and derives the current from a further average.
            /// </summary>
            private static void U_I_ZAL_BAT()
            {
                string nameKONST = "U_ZAL_BAT";
                double regresult = 0.0;

                Testy.BINNastav(0);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.VST4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                Testy.MNastav(MERVST.R1, 0);
                
                Testy.ZNastav(0.0, 0.0);
                Testy.VlozZalBat(nameKONST, 3);
                Testy.CtiPrumer(nameKONST, out regresult, 3, 100, 2000, 1000);
                Testy.frm.Uloz_do_table(nameKONST, regresult.ToString(), 3);

                nameKONST = "IKL_ZAL_BAT_MIN";
                Testy.frm.Blikej_gridem(nameKONST);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.VST5);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                Testy.MNastav(MERVST.R3100, 0);

                Testy.wait.ms(1000);
                Testy.CtiPrumer(out regresult, 100, 1000);
                // The average is divided by 44; for example, 2.2 gives 0.05. That quotient is
                // stored under both current keys.
                double regResultMax = regresult / 44;
                Testy.frm.Uloz_do_table(nameKONST, regResultMax.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_ZAL_BAT_MAX", regResultMax.ToString(), 3);
            }
            /// <summary>
            /// Uses the same routing as U_ZAL_BAT except that the last DMUX channel is 1, and
            /// measures with the supply off.
            /// </summary>
            private static void VZAL()
            {
                string nameKONST = "VZAL";
                double regresult = 0.0;

                Testy.BINNastav(0);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.VST4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 1);
                Testy.MNastav(MERVST.R1, 0);
                
                Testy.ZNastav(0.0, 0.0);

                Testy.CtiPrumer(nameKONST, out regresult, 3, 100, 2000, 1000);
                Testy.frm.Uloz_do_table(nameKONST, regresult.ToString(), 3);
            }
            /// <summary>
            /// Supply 3.6 and DMUX channel 2 on the last multiplexer. The single result of
            /// CekejNaIntervalPrumerMin is stored as both VCC_MIN and VCC_MAX.
            /// </summary>
            private static void VCC()
            {
                string nameKONSTmin = "VCC_MIN";
                string nameKONSTmax = "VCC_MAX";
                double regresult = 0.0;

                Testy.BINNastav(0);
                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.VST4);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 4, 2);
                Testy.MNastav(MERVST.R1, 0);
                
                Testy.ZNastav(3.6, 0.0);

                Testy.CekejNaIntervalPrumerMin(nameKONSTmin, out regresult, 3, 100, 3000, 1500);//3sec
                Testy.frm.Uloz_do_table(nameKONSTmin, regresult.ToString(), 3);

                Testy.frm.Uloz_do_table(nameKONSTmax, regresult.ToString(), 3);
            }
            /// <summary>
            /// Writes 0x01 and then the IN_BIN CONFIG block to register 0x0017, zeroes the offsets
            /// and commits. It then reads the input register 0x003b once.
            /// </summary>
            static private void DI13_1()
            {
                string nameKONST = "DI13_1";
                byte[] CONFIG = new byte[64];
                int iConfig = 0;
                long DIvysledek = 0;
                string result = string.Empty;

                NastavKomunikaci();
                Testy.PrepON(usbC0);

                Modbus.ZapisRegModbusTunel(usbC0, 0x01, 0x0077, AdrModul, 0x0017, 0x01, SECTION.Tovarni);

                Testy.ConfigRegMSP(CONFIG, ref iConfig, CONFIG_MSP.IN_BIN);
                Modbus.ZapisRegModbusTunel(usbC0, CONFIG, 0x0077, AdrModul, 0x0017, (byte)(iConfig / 2), SECTION.Servisni);//TS
                //OFFSET
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x0077, AdrModul, 0x002B, 1, SECTION.Servisni);//TS
                Modbus.ZapisRegModbusTunel(usbC0, 0, 0x0077, AdrModul, 0x002d, 1, SECTION.Servisni);//TS

                //WriteEEPROM
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                Testy.wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                Testy.wait.ms(300);

                //NESCH
                Testy.frm.DotazStopTest();
                Testy.wait.ms(500);
                Modbus.CtiRegModbusTunel(usbC0, out DIvysledek, (byte)AdrModul, 0x003b, 0x0001);
                
                // Bits 0, 1 and 2 are appended in that order, so a register value of 6 (binary
                // 110) gives "011".
                for (int i = 0; i < 3; i++) result += Convert.ToString((DIvysledek >> i) & 0x01);

                Testy.frm.Uloz_do_table(nameKONST, result);
            }
            /// <summary>
            /// Routes each input in turn and reads register 0x003b after each change, keeping bit
            /// 0, then bit 1, then bit 2. It restores the idle routing only if no read throws.
            /// </summary>
            static private void DI13_0()
            {
                string nameKONST = "DI13_0";
                long DIvysledek = 0;
                string result = string.Empty;

                NastavKomunikaci();

                Testy.MUXNastav(MUX0.VST2, MUX1.VST3, MUX2.VST4, MUX3.VST6, MUX4.Isted, MUX5.Isted, MUX6.Isted, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.wait.ms(500);

                //VST2->BIN01->IS01
                Modbus.CtiRegModbusTunel(usbC0, out DIvysledek, (byte)AdrModul, 0x003b, 0x01);
                result += Convert.ToString(DIvysledek & 0x01);

                // DMUX channels 2 and 3 move together for each input; each switch is followed by
                // 500 ms before the read.
                Testy.DMUXNastav(0, 0, 1, 1, 0, 0, 0, 0);
                Testy.wait.ms(500);

                //VST3->BIN01->IS01
                Modbus.CtiRegModbusTunel(usbC0, out DIvysledek, (byte)AdrModul, 0x003b, 0x01);
                result += Convert.ToString((DIvysledek >> 1) & 0x01);

                Testy.DMUXNastav(0, 0, 2, 2, 0, 0, 0, 0);
                Testy.wait.ms(500);

                //VST4->BIN01->IS01
                Modbus.CtiRegModbusTunel(usbC0, out DIvysledek, (byte)AdrModul, 0x003b, 0x01);
                result += Convert.ToString((DIvysledek >> 2) & 0x01);

                Testy.MUXNastav(MUX0.Isted, MUX1.Isted, MUX2.Isted, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.Isted, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);

                Testy.frm.Uloz_do_table(nameKONST, result);
            }
            /// <summary>
            /// The first key is DO1_1, not the method name. Sets supply 3.6 and 12 with binary
            /// output 1 and performs the handshake, then waits for the first output's value.
            /// </summary>
            static private void DO12_1()
            {
                string nameKONST = "DO1_1";
                double result;
                Testy.MUXNastav(MUX0.VST2, MUX1.VST3, MUX2.VST5, MUX3.Isted, MUX4.Isted, MUX5.Isted, MUX6.CNT3, MUX7.Isted);
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 4, 0);
                Testy.MNastav(MERVST.R1, 0);

                Testy.ZNastav(3.6, 12);
                Testy.BINNastav(1);
                //display
                ////////////////////
                //	1200Bd ACK	  //
                for (int i = 0; i < repeatCom; i++) //15
                {
                    // Unlike NastavKomunikaci, a stop breaks out of the loop and measurement still
                    // follows. A failed attempt also waits 300 ms before the next one.
                    if (Testy.frm.StopTest)
                        break;
                    try
                    {
                        Pelmelio.ProtPelmelio(usbC0, PacketGroup.ELSTER_INFO, HESLO_ELG.Prazdne);
                        break;
                    }
                    catch (Exception ex)
                    {
                        if (i == repeatCom - 1) throw new Exception("CPU na usbC0 nekomunikuje (" + ex.Message + ")");
                        Testy.wait.ms(300);
                    }
                    
                }
                Testy.CekejNaHodnotu(nameKONST, out result, 2, 500, 5000);
                Testy.frm.Uloz_do_table(nameKONST, result.ToString(), 2);

                nameKONST = "DO2_1";

                Testy.frm.Blikej_gridem(nameKONST);

                // Only DMUX channel 2 changes, from 3 to 4, to move the measurement to the second
                // output.
                Testy.DMUXNastav(0, 0, 4, 0, 0, 0, 4, 0);
                Testy.CekejNaHodnotu(nameKONST, out result, 2, 500, 5000);
                Testy.frm.Uloz_do_table(nameKONST, result.ToString(), 2);
            }
        }
    }
}
