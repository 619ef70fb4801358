/*
 * Runs the AMR02 board tests on the PPZ248 fixture. Parametry walks the selected rows of the test
 * grid and calls one measuring or programming routine for each parameter name; each routine stores
 * its own result through frm.Uloz_do_table. The routines depend on state that Parametry sets up
 * before the loop: the fixture, the usbC0 and usbC1 channels, and verDPS, the board revision read
 * once. Each routine first sets the fixture outputs, multiplexers, meter input and supply, then
 * either talks to the board's Toshiba or MSP430 over usbC0 (through the Modbus tunnel) or takes an
 * analogue reading. The paramKonst field is shared by the Toshiba routines, which fill it before
 * they check or store it.
 */
using System;
using System.Windows.Forms;
using Tester;
using PELMELIO;
using Telves.Comms.Core.Enums;
using MODBUS;
using System.Data;
using Telves.Comms.Core.DataFabric;
using USBFLASHPRO430;

namespace Testovani
{
    static partial class Testy
    {

        public static partial class AMR02
        {
            /// <summary>
            /// Binární výstupy přípravku PPZ248 (BINNastav); jedno jméno = jeden bit. nulovani je bit 0x10,
            /// který AMR03 přidává k napájení při nahrávání MSP a kalibraci RTC (Testy_AMR03.cs, AMR03.Parametry.cs).
            /// </summary>
            internal static class BIN
            {
                /// <summary>
                /// Each name is a single bit, so the names can be OR-ed into one BINNastav word;
                /// for example nadr_male | nadr_vel gives 0x03, and adding nulovani gives 0x13.
                /// </summary>
                public const int nadr_male = 0x01, nadr_vel = 0x02, nadr_velVYP = 0x04, nadr_male_novyAMR2 = 0x08, nulovani = 0x10, nadr_qmal = 0x20, nadr_maly = 0x40;
            }

            /// <summary>
            /// Napětí zdroje Z0 pro měření na vstupu WD; deska se napájí 7.2 V jako v Komunikace.
            /// </summary>
            internal static class VOLTW
            {
                public const double WD = 7.2;
            }

            /// <summary>
            /// Registry MSP v tunelu: výrobní číslo desky (2 registry) a začátek konfigurace portů
            /// (jako AMR03 v RTC_REG, Testy_AMR03.cs; regMSP.vyr_c, regMSP.per_probuzeni_outputs).
            /// </summary>
            internal static class Verze_programu
            {
                /// <summary>
                /// RTC_REG uses this value as the start register for the board serial number,
                /// writing two registers and then reading the same two back.
                /// </summary>
                public const int Cislo_desky_plosneho_spoje_m = 2;
            }

            /// <summary>
            /// RTC_REG uses ZNC as the first register for the port configuration block written from
            /// ConfigRegMSP.
            /// </summary>
            internal static class Port
            {
                /// <summary>
                /// The configuration is written from register 10 onward, as length / 2 registers,
                /// so 20 configuration bytes fill registers 10 to 19.
                /// </summary>
                public const int ZNC = 10;
            }

            #region Parametry

            /// <summary>
            /// Runs every selected grid row whose parameter has no measured value yet, then always
            /// resets the BlowFuse flag and closes the fixture in finally. Finally also runs on the
            /// early return and when a test throws.
            /// </summary>
            public static void Parametry()
            {
                var tableTest = (System.Data.DataTable)frm.grid.DataSource;  //sekvence vsech testu

                try
                {
                    var opt = frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : ""; // testuju jen to co je treba otestovat
                    var radky = tableTest.Select(opt);                            // u prvni revize testuju vse
                    // With nothing to test the method returns before any device is opened, but the
                    // finally block still runs.
                    if (radky == null || radky.Length.Equals(0)) return;


                    // The fixture and both USB channels are opened once, here, and stay open for
                    // every test in the loop. usbC0 runs at 57600 Bd and usbC1 at 38400 Bd.
                    Tester_Open("PPZ248", repeatCom);
                    usbC0.Open_Desc("PPZ148C0", 57600);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    // Several routines check verDPS to choose the fixture wiring (below 4) or to
                    // allow the BlowFuse skip (below 3), so it must be read before any test runs.
                    verDPS = HeliosVER_DPS();

                    foreach (DataRow dr in radky)
                    {
                        var name = dr["PARAMETR"].ToString();
                        // A row is handled only when its name is non-empty and Namereno returns
                        // nothing for it. Names that don't match a case below fall through the
                        // switch without any action.
                        if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(Namereno(name)))
                        {
                            frm.Blikej_gridem(name);
                            // Several names share one routine, and that routine stores values for
                            // the whole group. For example, IKL_MIN and IKL_MAX both call IKL,
                            // which writes both rows.
                            switch (name)
                            {
                                case "POLE":
                                case "POLE_D_VYR_C":
                                case "TESTER_VYR_C": Tester_identif(); break;
                                case "VER_DPS":
                                case "OEM": VyrInfoToshiba(); break;
                                case "VER_SW_TOSH":
                                case "VER_LOAD_TOSH": VerSwLoadToshiba(); break;
                                case "RTC": RTC(); break;
                                case "RTC_10s_MIN":
                                case "RTC_10s_MAX": RTC_10s(); break;
                                case "LOAD_MSP": LOAD_MSP(); break;
                                case "BlowFuse": BlowFuse(); break;
                                case "RTC_REG": RTC_REG(); break;
                                case "RTC_STATUS": RTC_STATUS(); break;
                                case "VER_SW_MSP": VER_SW_MSP(); break;
                                case "INT_T_REG": INT_T(); break;
                                case "INT_T_STATUS": INT_T_STATUS(); break;
                                case "IKL_MIN":
                                case "IKL_MAX": IKL(); break;
                                case "U_MP4": U_MP4(); break;
                                case "I_MP4-5_MIN":
                                case "I_MP4-5_MAX": I_MP4_5(); break;
                                case "VZAL": VZAL(); break;
                                case "VCC_MIN":
                                case "VCC_MAX": VCC(); break;
                                case "ISC3_MIN":
                                case "ISC3_MAX": ISC3(); break;
                                case "ISC2_MIN":
                                case "ISC2_MAX": ISC2(); break;
                                case "DI16_1": DI16_1(); break;
                                case "DI16_0": DI16_0(); break;
                                case "DO1_1": DO1_1(); break;
                                case "DO1_0": DO1_0(); break;
                                case "BAT_1W": BAT_1W(); break;
                                case "UNAP_28_MIN":
                                case "UNAP_28_MAX":
                                case "COM_MODEM": UNAP_28_COM_MODEM(); break;
                                case "UNAP":
                                case "COM_485": UNAP_COM_485(); break;
                                case "PREP": PREP(); break;
                                case "WDT_MIN": case "WDT_MAX": WDT(); break;
                            }
                        }
                    }

                }
                finally
                {
                    // Clearing provedenTestBlowFuse here means the next Parametry run starts
                    // without a remembered BlowFuse result.
                    provedenTestBlowFuse = false;
                    Tester_Close();
                }
            }
            #endregion Parametry

            #region Komunikace

            /// <summary>
            /// Sets the fixture wiring for talking to the board over usbC0 with the supply at 7.2
            /// V. Boards with verDPS below 4 get outputs 0x03, and newer boards get 0x08.
            /// </summary>
            static void Komunikace()
            {
                if (verDPS < 4)
                    BINNastav((ushort)BIN.nadr_male | (ushort)BIN.nadr_vel);
                else
                    BINNastav((ushort)BIN.nadr_male_novyAMR2);
                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.WD, 0);
                ZNastav(7.2, 0);
            }

            /// <summary>
            /// Uses the same wiring as Komunikace but also sets nulovani, and routes slot 3
            /// (MUX3.K6, DMUX channel 7) for MSP programming. With verDPS 3 the word is 0x13; with
            /// verDPS 4 it is 0x18.
            /// </summary>
            static void KomunikaceRTC()
            {
                if (verDPS < 4)
                    BINNastav((ushort)BIN.nadr_male | (ushort)BIN.nadr_vel | (ushort)BIN.nulovani);
                else
                    BINNastav((ushort)BIN.nadr_male_novyAMR2  | (ushort)BIN.nulovani);

                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K6, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 0, 7, 0, 0, 0, 0);
                MNastav(MERVST.WD, 0);
                ZNastav(7.2, 0);
            }
            #endregion Komunikace

            #region VYR_INFO / VER / OEM

            // zapis out info do toshiby
            static void VyrInfoToshiba()
            {
                // Builds the production record written to the Toshiba: device serial 0, display 0,
                // the OEM code from the grid, the board serial from txtVyrC and verDPS as the
                // hardware version.
                VyrobniInformaceFabric viFabric = new VyrobniInformaceFabric(TYP.VODOMER);
                string testname = "VER_DPS";
                Komunikace();

                viFabric.VyrobniCisloPristroje = 0;
                viFabric.Display = 0;
                byte oemByte;
                // The OEM value must parse as a byte (0 to 255); an empty or out-of-range value
                // stops the test here, before anything is written.
                if (byte.TryParse(Hodnota("OEM"), out oemByte))
                    viFabric.oem = (OEM_Version)oemByte;
                else
                    throw new Exception("Hodnota parametru OEM nenalezena");

                // Convert.ToUInt32 throws if txtVyrC does not hold a number that fits 32 bits.
                viFabric.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                viFabric.VerzeHW = verDPS;
                // Each attempt writes the record and then resets the Toshiba. On an exception it
                // retries, and it throws only when the failing attempt is index 9. A successful
                // write leaves the loop at break.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try { Pelmelio.WriteVyrInfo(usbC0, viFabric); Pelmelio.ResetToshiba(usbC0); }
                    catch (Exception ex)
                    {
                        if (i == 9) throw new Exception("Toshiba na usbC0 nekomunikuje(" + ex.Message + ")");
                        continue;
                    }
                    break;
                }
                // The record is read back after the reset, and the test fails on the first field
                // that differs from what was written.
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                if (!paramKonst.VyrobniCisloPristroje.Equals(viFabric.VyrobniCisloPristroje)) throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(viFabric.VyrobniCisloDesky)) throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.display.Equals(viFabric.Display)) throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                // VER_DPS and OEM are both stored by this one call, so the OEM row is satisfied
                // together with VER_DPS.
                frm.Uloz_do_table(testname, verDPS.ToString());
                // OEM is stored as "0" when the enum name is PELMELIO. Otherwise the enum name
                // itself is stored.
                frm.Uloz_do_table("OEM", paramKonst.oem.ToString().Equals("PELMELIO") ? "0" : paramKonst.oem.ToString());
            }

            /// <summary>
            /// Reads the Toshiba constants with the usual retry and stores both the software and
            /// the loader version. This one read answers both the VER_SW_TOSH and VER_LOAD_TOSH
            /// rows.
            /// </summary>
            static void VerSwLoadToshiba()
            {
                string testname = "VER_SW_TOSH";
                Komunikace();

                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw new Exception("Toshiba na usbC0 nekomunikuje");
                        continue;
                    }
                    break;
                }
                frm.Uloz_do_table(testname, paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD_TOSH", paramKonst.VerzeLoader);
            }
            #endregion VER

            #region RTC / RTC_10s

            /// <summary>
            /// Programs the MSP430 with the test firmware named in the current grid row, then runs
            /// the RTC correction through the tunnel and stores OK. Any exception along the way
            /// leaves the row empty.
            /// </summary>
            static void RTC()
            {
                // On boards with verDPS below 3, the method returns without storing anything when
                // TestBlowFuse returns true.
                if (verDPS < 3 && TestBlowFuse()) return;
                string testname = "RTC";
                // PATH is appended directly to the startup folder with no separator added, so it
                // must carry its own leading backslash, as the password path does.
                string fw = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();// cesta k firmware
                string pass = Application.StartupPath + @"\BSLPassword.txt";  // cesta k heslu

                Int16 le16val = Int16.MinValue;
                KomunikaceRTC();

                MonitorPrint("\r\nNahrání testovacího programu do MSP430");
                // The firmware path is replaced by whatever Sehraj_DCO_MSP_souborFW_Tunel_GUI
                // returns, and that file is the one passed to the programmer.
                fw = Sehraj_DCO_MSP_souborFW_Tunel_GUI(usbC0, AdrModul, fw);
                USBFlashPro430.Run("ProgMSP", fw, pass, MspListIndex, true, false);
                MonitorPrint(USBFlashPro430.report);

                frm.DotazStopTest();
                // This runs after programming because the correction talks to the firmware just
                // loaded.
                KorekceRTC_Tunel(out le16val);

                frm.Uloz_do_table(testname, "OK");

            }

            // Min Max stejne - vcetne ulozeni do BD
            static void RTC_10s()
            {
                string testname = "RTC_10s_MIN";
                if (verDPS < 3 && TestBlowFuse()) return;
                KomunikaceRTC();
                // The measured value is rounded to 5 decimal places before it is stored under both
                // names.
                double frequency = Math.Round(Mer10s_periodu(), 5);
                frm.Uloz_do_table(testname, frequency.ToString(), 10);
                frm.Uloz_do_table("RTC_10s_MAX", frequency.ToString(), 10); // Max = Min
            }

            // pali MSP430 
            static void LOAD_MSP()
            {
                string testname = "LOAD_MSP";
                string fw = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();// cesta k firmware
                string pass = Application.StartupPath + @"\BSLPassword.txt";  // cesta k heslu
                if (verDPS < 3 && TestBlowFuse()) return;
                KomunikaceRTC();
                fw = Sehraj_DCO_MSP_souborFW_Tunel_GUI(usbC0, AdrModul, fw);
                USBFlashPro430.Run("ProgMSP", fw, pass, MspListIndex, true, false);
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(testname, "OK");
            }
            #endregion  RTC / RTC_10s

            #region BlowFuse

            /// <summary>
            /// Blows the MSP430 protection fuse only when BlowFuseTest returns false; otherwise it
            /// stores OK without blowing it. Any exception, including the operator declining, is
            /// caught and stored as ERR.
            /// </summary>
            static void BlowFuse()
            {
                string testname = "BlowFuse";
                bool ok = true;
                KomunikaceRTC();
                if (!USBFlashPro430.BlowFuseTest())
                {
                    try
                    {
                        // The two confirmation dialogs appear only when the TESTUJ column is
                        // visible. Otherwise the fuse is blown without asking.
                        if (frm.grid.Columns["TESTUJ"].Visible)
                        {
                            string msg = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                            msg += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                            msg += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                            msg += "Chcete opravdu pokračovat ?\r\n\r\n";

                            DialogResult result = MessageBox.Show(msg, "Upozornění",
                                                                  MessageBoxButtons.YesNo,
                                                                  MessageBoxIcon.Exclamation);
                            if (result == DialogResult.Yes) result = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění",
                                                       MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            // A No on the first dialog skips the second one and lands here. A Yes
                            // followed by a No also lands here. Only two Yes answers reach the
                            // fuse blow.
                            if (result == DialogResult.No)
                            {
                                throw (new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)"));
                            }
                        }

                        USBFlashPro430.Run("BlowFuse");
                    }
                    catch (Exception)
                    {
                        ok = false;
                    }
                }
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(testname, !ok ? "ERR" : "OK");
            }

            #endregion BlowFuse

            #region RTC_REG

            /// <summary>
            /// Configures the MSP through the tunnel: loads a parameter file into the Toshiba,
            /// writes the board serial and the port configuration, saves them to EEPROM, resets,
            /// checks the serial, and stores the time correction register as a signed number.
            /// </summary>
            static void RTC_REG()
            {
                string testname = "RTC_REG";
                byte[] configuration = new byte[64];
                int length = 0;
                Komunikace();
                Int64 reg;
                // This first read of kor_casu only checks that the tunnel answers. Its value is
                // overwritten before it is used.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out reg, AdrModul, regMSP.kor_casu, 1, false);
                    }
                    catch (Exception ee)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje(" + ee.Message + ")"));
                        wait.ms(300);
                        continue;
                    }
                    break;
                }
                Pelmelio.WriteParam(usbC0, Application.StartupPath + @"\PROG_TOSHIBA\AMR\AMR2_test_Portu.par");
                frm.DotazStopTest();

                // The passwords are set up before the factory and service section writes that
                // follow.
                Modbus.InicHeselMspTunel(usbC0, regMSP.heslo, AdrModul);
                frm.DotazStopTest();

                // The board serial from txtVyrC goes into two registers starting at register 2 in
                // the factory section. The serial check below reads those same two registers back.
                Modbus.ZapisRegModbusTunel(usbC0, Convert.ToInt64(frm.txtVyrC.Text), regMSP.heslo, AdrModul, Verze_programu.Cislo_desky_plosneho_spoje_m, 2, SECTION.Tovarni);
                ConfigRegMSP(configuration, ref length, CONFIG_MSP.AMR2_TEST);
                // length counts bytes, so it is halved to get the number of registers; for
                // example, 20 bytes become 10 registers starting at register 10.
                Modbus.ZapisRegModbusTunel(usbC0, configuration, regMSP.heslo, AdrModul, Port.ZNC, (byte)(length / 2), SECTION.Servisni);
                Modbus.ZapisRegModbusTunel(usbC0, 0x0000, regMSP.heslo, AdrModul, 30, 2, SECTION.Servisni);
                // The WriteEEPROM coil comes before the reset coil, so the values written above
                // are saved before the MSP reloads its coefficients. Each coil is followed by a
                // 300 ms pause.
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM, true);
                wait.ms(300);
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS, true);
                wait.ms(300);


                frm.DotazStopTest();
                Modbus.CtiRegModbusTunel(usbC0, out reg, AdrModul, Verze_programu.Cislo_desky_plosneho_spoje_m, 2, false);

                UInt32 rez = Convert.ToUInt32(reg);
                // A mismatch throws with the read value padded to ten digits; for example 1234 is
                // reported as 0000001234.
                if (!rez.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + rez.ToString("0000000000") + ")");

                Modbus.CtiRegModbusTunel(usbC0, out reg, AdrModul, regMSP.kor_casu, 1, false);
                // The register is cast to Int16, so a raw 0xFFFE is stored as -2.
                frm.Uloz_do_table(testname, ((Int16)reg).ToString());
            }

            /// <summary>
            /// Reads RTC_STAT with the usual retry and stores OK or ERR from BIT1.
            /// </summary>
            static void RTC_STATUS()
            {
                string testname = "RTC_STATUS";
                Int64 status = Int64.MinValue;
                string rez = "ERR";
                Komunikace();
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out status, AdrModul, Modbus.COM_REG_MSP.RTC_STAT, 1, false);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje"));
                        wait.ms(300);
                        continue;
                    }
                    break;
                }
                // A clear BIT1 means OK. If the loop ends on StopTest, status stays Int64.MinValue,
                // whose low byte is 0.
                if ((((byte)status) & BYT.BIT1) == 0) rez = "OK";
                frm.Uloz_do_table(testname, rez);
            }

            #endregion

            #region VER_SW / INT_T

            /// <summary>
            /// Reads the user firmware version register as two bytes and stores it as a number,
            /// with the first byte before the decimal point and the second after it.
            /// </summary>
            static void VER_SW_MSP()
            {
                string testname = "VER_SW_MSP";
                byte[] version = new byte[2];
                Komunikace();
                double db;
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out version, AdrModul, Modbus.COM_REG_MSP.UzivVerzeFW, 1, false);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("MSP na usbC0 nekomunikuje"));
                        wait.ms(300);
                        continue;
                    }
                    break;
                }
                // Bytes {1, 5} format as "1.05"; the point is then swapped for a comma, so the
                // parse depends on the current culture using a comma as its decimal separator.
                db = Convert.ToDouble(String.Format("{0}.{1:00}", version[0], version[1]).Replace(".", ","));
                frm.Uloz_do_table(testname, db.ToString());
            }

            /// <summary>
            /// Stores whatever OffsetInt_T_Tunel returns, after setting the communication wiring.
            /// </summary>
            static void INT_T()
            {
                string testname = "INT_T_REG";
                Komunikace();
                frm.Uloz_do_table(testname, OffsetInt_T_Tunel().ToString());
            }

            /// <summary>
            /// Reads RTC_STAT with the usual retry and stores OK or ERR from BIT2.
            /// </summary>
            static void INT_T_STATUS()
            {
                string testname = "INT_T_STATUS";
                Int64 status = Int64.MinValue;
                string rez = "ERR";
                Komunikace();
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest)
                    {
                        break;
                    }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out status, AdrModul, Modbus.COM_REG_MSP.RTC_STAT, 1, false);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje"));
                        wait.ms(300);
                        continue;
                    }
                    break;
                }
                // This reads the same RTC_STAT register as RTC_STATUS but checks BIT2, and a clear
                // bit means OK. If StopTest ends the loop early, nothing is stored.
                if (status == Int64.MinValue) return;
                if ((((byte)status) & BYT.BIT2) == 0) rez = "OK";
                frm.Uloz_do_table(testname, rez);
            }

            #endregion VER_SW_MSP,INT_T

            #region IKL / U_MP4

            /// <summary>
            /// Measures current on the B3_LOW input at 7.2 V with every multiplexer on K1. The one
            /// averaged result is stored as both IKL_MIN and IKL_MAX with 3 decimals.
            /// </summary>
            static void IKL()
            {
                string testname = "IKL_MIN";
                double db = 0;
                BINNastav(BIN.nadr_velVYP);
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K1, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K1, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.B3_LOW, 0);
                ZNastav(7.2, 0);
                CtiMinPocetOkIntervalPrumer(testname, out db, 3, 100, 15000, 5);
                frm.Uloz_do_table(testname, db.ToString(), 3);
                frm.Uloz_do_table("IKL_MAX", db.ToString(), 3);
            }

            /// <summary>
            /// Measures voltage with the Z0 supply at 0 V, after VlozZalBat180 runs for this
            /// parameter.
            /// </summary>
            static void U_MP4()
            {
                string testname = "U_MP4";
                double db = 0;
                BINNastav(BIN.nadr_velVYP);
                MNastav(MERVST.WD, 0);
                ZNastav(0, 0);
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K3, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 4, 0);
                VlozZalBat180(testname, 3);
                CtiPrumer(testname, out db, 3, 100, 2000, 300);
                frm.Uloz_do_table(testname, db.ToString(), 3);
            }
            #endregion // IKL / U_MP4

            #region  I_MP4-5 / VZAL /VCC
            /// <summary>
            /// The board is first set to the communication wiring so that PrepOffAMR3 can be sent
            /// over usbC0. Only then does the fixture switch to nadr_velVYP with the supply at 0 V
            /// and the meter off.
            /// </summary>
            static void I_MP4_5()
            {
                string testname = "I_MP4-5_MIN";
                double db = 0d;
                Komunikace();
                PrepOffAMR3(usbC0, AdrModul);
                BINNastav(BIN.nadr_velVYP);
                ZNastav(0, 0);
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K6, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 0);
                MNastav(MERVST.VYP, 0);
                // Waits 1 s before taking the minimum over the reading window.
                wait.ms(1000);
                CtiMin(out db, 100, 3000);
                // The minimum is divided by 44 before it is stored; for example, a minimum of 88
                // is stored as 2 under both names.
                db = db / 44;

                frm.Uloz_do_table(testname, db.ToString(), 3);
                frm.Uloz_do_table("I_MP4-5_MAX", db.ToString(), 3);

            }

            /// <summary>
            /// Reads WD with the supply at 0 V and DMUX channels 1 and 2 selected, waiting 1 s
            /// before averaging.
            /// </summary>
            static void VZAL()
            {
                string testname = "VZAL";
                double db = 0;
                BINNastav(BIN.nadr_velVYP);
                MNastav(MERVST.WD, 0);
                ZNastav(0, 0);
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K3, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 1, 0, 0, 0, 2, 0);
                wait.ms(1000);
                CtiPrumer(testname, out db, 3, 100, 2000, 300);
                frm.Uloz_do_table(testname, db.ToString(), 3);
            }

            /// <summary>
            /// Reads WD with the supply at 7.2 V and stores the same value under both names. It
            /// uses the same routing as VZAL except for DMUX2 channel 2.
            /// </summary>
            static void VCC()
            {
                string testname = "VCC_MIN";
                double db = 0;
                BINNastav(BIN.nadr_velVYP);
                ZNastav(VOLTW.WD, 0);
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K3, MUX3.K1, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 2, 0, 0, 0, 2, 0);
                MNastav(MERVST.WD, 0);

                wait.ms(1000);
                CekejNaIntervalPrumerMin(testname, out db, 3, 100, 2000, 300);
                frm.Uloz_do_table(testname, db.ToString(), 3);
                frm.Uloz_do_table("VCC_MAX", db.ToString(), 3);
            }
            #endregion  I_MP4-5 / VZAL /VCC

            #region ISC

            /// <summary>
            /// Works in two steps. It first reads WD at 7.2 V, then resets the supply to the value
            /// KalibraceU derives from 7.2 V and that reading, and then measures B3_LOW. ISC2
            /// repeats these steps with nadr_maly in place of nadr_qmal.
            /// </summary>
            static void ISC3()
            {
                string testname = "ISC3_MIN";
                double db = 0;
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K1, MUX3.K3, MUX4.K1, MUX5.K1, MUX6.K1, MUX7.K2);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(MERVST.WD, 0);
                ZNastav(VOLTW.WD, 0);
                BINNastav(BIN.nadr_qmal);
                wait.ms(300);
                CtiPrumer(out db, 100, 300);
                // The 300 ms average taken just above feeds KalibraceU, so the supply is re-set
                // before the meter moves to B3_LOW.
                ZNastav(KalibraceU(VOLTW.WD, db, 1), 0);
                MNastav(MERVST.B3_LOW, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(testname, out db, 3, 100, 2000, 300);
                frm.Uloz_do_table(testname, db.ToString(), 3);
                frm.Uloz_do_table("ISC3_MAX", db.ToString(), 3);
            }

            /// <summary>
            /// Same steps as ISC3, but with BIN output nadr_maly (0x40) instead of nadr_qmal
            /// (0x20).
            /// </summary>
            static void ISC2()
            {
                string testname = "ISC2_MIN";
                double db = 0;
                MUXNastav(MUX0.K1, MUX1.K1, MUX2.K1, MUX3.K3, MUX4.K1, MUX5.K1, MUX6.K1, MUX7.K2);
                DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);
                MNastav(MERVST.WD, 0);
                ZNastav(VOLTW.WD, 0);
                BINNastav(BIN.nadr_maly);
                wait.ms(300);
                CtiPrumer(out db, 100, 300);
                ZNastav(KalibraceU(VOLTW.WD, db, 1), 0);
                MNastav(MERVST.B3_LOW, 0);
                wait.ms(300);
                CekejNaIntervalPrumerMin(testname, out db, 3, 100, 2000, 300);
                frm.Uloz_do_table(testname, db.ToString(), 3);
                frm.Uloz_do_table("ISC2_MAX", db.ToString(), 3);
            }

            #endregion ISC

            #region DI/DO

            /// <summary>
            /// Reads the digital input register over the tunnel, using the communication wiring and
            /// the usual retry.
            /// </summary>
            static void DI16_1()
            {
                string testname = "DI16_1";
                long inputs = 0; string out_s = string.Empty;
                Komunikace();
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje"));
                        continue;
                    }
                    break;
                }
                // Bits 0 to 5 are written lowest first, so inputs = 0b000101 becomes "101000".
                for (int j = 0; j < 6; j++) out_s += Convert.ToString((inputs >> j) & 1);
                frm.Uloz_do_table(testname, out_s);
            }

            /// <summary>
            /// Builds a six-bit result by rerouting the fixture for each input and keeping only the
            /// bit that belongs to that routing. Bit n of rez comes from bit n of the read made
            /// under the n-th wiring.
            /// </summary>
            static void DI16_0()
            {
                string testname = "DI16_0";
                long inputs = 0;
                byte rez = 0;
                string out_s = String.Empty;
                BINNastav((ushort)BIN.nadr_male | (ushort)BIN.nadr_vel);
                ZNastav(VOLTW.WD, 0);
                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K7, MUX3.K5, MUX4.K1, MUX5.K1, MUX6.K1, MUX7.K1);
                DMUXNastav(0, 0, 6, 2, 0, 0, 0, 0);
                // Only this first read has a retry loop; the five reads after it are single
                // attempts and throw straight through on any error.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje"));
                        continue;
                    }
                    break;
                }
                // Only bit 0 is kept from this read. The next five routings each add one more bit
                // in the same way, so a read of 0b111111 under the second routing adds only
                // 0b000010.
                rez |= (byte)(inputs & 1);

                DMUXNastav(0, 0, 7, 3, 0, 0, 0, 0);
                Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                rez |= (byte)((((inputs >> 1) & 1) << 1));

                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K1, MUX4.K3, MUX5.K1, MUX6.K5, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 2, 0, 6, 0);
                Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                rez |= (byte)((((inputs >> 2) & 1) << 2));

                DMUXNastav(0, 0, 0, 0, 3, 0, 7, 0);
                Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                rez |= (byte)((((inputs >> 3) & 1) << 3));

                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K1, MUX4.K1, MUX5.K3, MUX6.K1, MUX7.K2);
                DMUXNastav(0, 0, 0, 0, 0, 2, 0, 1);
                Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                rez |= (byte)((((inputs >> 4) & 1) << 4));

                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 2);
                Modbus.CtiRegModbusTunel(usbC0, out inputs, AdrModul, Modbus.COM_REG_MSP.Digital_IN, 1, false);
                rez |= (byte)((((inputs >> 5) & 1) << 5));
                // The bits are written lowest first, as in DI16_1, so rez 0b000011 is stored as
                // "110000".
                for (int j = 0; j < 6; j++) out_s += Convert.ToString((rez >> j) & 1);
                frm.Uloz_do_table(testname, out_s);
            }

            /// <summary>
            /// Powers the board with Z0 at 7.2 V and a second supply setting of 12, then waits on
            /// WD for a value and stores it with 2 decimals. This is the same wiring that DO1_0
            /// uses.
            /// </summary>
            static void DO1_1()
            {
                string testname = "DO1_1";
                double hod = 0;
                BINNastav((ushort)BIN.nadr_male | (ushort)BIN.nadr_vel);
                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K3, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0, 0, 0, 0, 0, 0, 5, 0);
                MNastav(MERVST.WD, 0);
                ZNastav(VOLTW.WD, 12);
                CekejNaHodnotu(testname, out hod, 2, 500, 5000, 0);
                frm.Uloz_do_table(testname, hod.ToString(), 2);
            }

            /// <summary>
            /// Sets Toshiba output 0 to true with the usual retry, waits for the WD value, then
            /// sets output 0 back to false before storing. That last write has no retry.
            /// </summary>
            static void DO1_0()
            {
                string testname = "DO1_0";
                double hod = 0;
                BINNastav((ushort)BIN.nadr_male | (ushort)BIN.nadr_vel);
                MUXNastav(MUX0.K6, MUX1.K6, MUX2.K1, MUX3.K3, MUX4.K1, MUX5.K1, MUX6.K2, MUX7.K1);
                DMUXNastav(0,0,0,0,0,0,5,0);
                MNastav(MERVST.WD, 0);
                ZNastav(VOLTW.WD, 12);
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.ZapisStavOutToshiba(usbC0, 0, true);
                    }
                    catch (Exception)
                    {
                        if (i == 9) throw (new Exception("Toshiba na usbC0 nekomunikuje"));
                        continue;
                    }
                    break;
                }
                CekejNaHodnotu(testname, out hod, 2, 500, 5000, 0);
                Pelmelio.ZapisStavOutToshiba(usbC0, 0, false);
                frm.Uloz_do_table(testname, hod.ToString(), 2);
            }
            #endregion DI/DO

        }

    }
}
