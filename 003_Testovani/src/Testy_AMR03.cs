/*
 * Holds the test steps for an AMR03 board. They program MSP firmware and blow the fuse through
 * USBFlashPro430, read and write MSP registers over the Modbus tunnel on usbC0 at address
 * AdrModul, calibrate one voltage offset, and take tester measurements after setting the supply,
 * the multiplexers and the meter. Each step passes a row name and a value to frm.Uloz_do_table;
 * several steps store one reading under both a _MIN and a _MAX name. Most steps open their first
 * device access with the same retry loop: up to repeatCom attempts, a pause between them, an
 * exception on the last failure, and an early break when frm.StopTest is set. RTC_REG and U_MP17
 * commit register writes with the WriteEEPROM coil and then the Reset_nacti_koef_MS coil, 300 ms
 * apart, before reading back.
 */
using System;
using Telves.Comms.Core.DataFabric;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using PELMELIO;
using MODBUS;
using USBFLASHPRO430;

namespace Testovani
{
    internal static partial class Testy
    {
        public static partial class AMR03
        {
            /// <summary>
            /// Programs the MSP from the file named in the PATH cell of the current grid row. Any
            /// exception from powering, BINNastav, file preparation or programming is caught and
            /// stored as ERR instead of propagating.
            /// </summary>
            static void LOAD_MSP()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                // The cell value is appended to StartupPath by plain string concatenation, so it
                // needs its own leading backslash, as the password path below has one.
                string path = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string pathBslPassword = Application.StartupPath + "\\BSLPassword.txt";
                bool OK = true;
                try
                {
                    Napajeni();
                    BINNastav(16);
                    // The path returned here replaces the grid path, and Run programs that
                    // returned path.
                    path = Testy.Sehraj_DCO_MSP_souborFW_Tunel_GUI(usbC0, AdrModul, path);
                    USBFlashPro430.Run("ProgMSP", path, pathBslPassword, MspListIndex, true, false);
                }
                catch (Exception) { OK = false; }
                // The programmer report is printed on success and on failure alike, so its output
                // is visible even when the row gets ERR.
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(metoda, OK ? "OK" : "ERR");
            }

            /// <summary>
            /// The fuse is blown only when BlowFuseTest returns false. When it returns true,
            /// nothing is run and the row still gets OK.
            /// </summary>
            static void BlowFuse()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                bool OK = true;

                if (!USBFlashPro430.BlowFuseTest())
                {
                    try
                    {

                        // Confirmation is asked only when the TESTUJ column is visible; with it
                        // hidden the fuse is blown without any prompt.
                        if (frm.grid.Columns["TESTUJ"].Visible)
                        {
                            string s = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                            s += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                            s += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                            s += "Chcete opravdu pokračovat ?\r\n\r\n";
                            DialogResult vysledek = MessageBox.Show(s, "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            // The second dialog appears only after a Yes. Answering No to the
                            // first dialog skips it, and vysledek is still No.
                            if (vysledek == DialogResult.Yes)
                            {
                                vysledek = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                            }
                            // Either refusal ends here. For example, Yes then No leaves vysledek
                            // at No, the exception is caught below and the row gets ERR without
                            // Run being called.
                            if (vysledek == DialogResult.No)
                            {
                                throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                            }
                        }

                        USBFlashPro430.Run("BlowFuse");
                    }
                    catch (Exception) { OK = false; }
                }
                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(metoda, OK ? "OK" : "ERR");
            }

            /// <summary>
            /// Writes the serial number from txtVyrC and the configuration from ConfigRegMSP into
            /// the MSP, commits and resets it, then reads the serial number back. There is no try
            /// here, so every exception after the retry loop propagates to the caller and no row is
            /// stored.
            /// </summary>
            static void RTC_REG()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                byte[] arrInicIndell = new byte[64];
                // ConfigRegMSP sets this byte count by ref, and it is halved into a register
                // count. For example, 20 bytes are written as 10 registers starting at register
                // 10.
                int inicRozsah = 0;
                Napajeni();

                long x;
                // Register 6 is read only to confirm that the device answers before anything is
                // written. If the loop stops early on StopTest, execution continues to WriteParam.
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 6, 1);
                    }
                    catch (Exception ex)
                    {
                        // Only the last failed attempt throws, and its message includes the inner
                        // exception text; earlier failures wait 300 ms and retry.
                        if (i == repeatCom - 1) { throw new Exception("Toshiba na usbC0 nekomunikuje(" + ex.Message + ")"); }
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                Pelmelio.WriteParam(usbC0, Application.StartupPath + "\\PROG_TOSHIBA\\AMR\\AMR3_test_Portu.par");

                frm.DotazStopTest();

                Modbus.InicHeselMspTunel(usbC0, 83, AdrModul);
                frm.DotazStopTest();

                // A non-numeric txtVyrC throws here, after WriteParam and InicHeselMspTunel have
                // already run.
                Modbus.ZapisRegModbusTunel(usbC0, Convert.ToInt64(frm.txtVyrC.Text), 83, (byte)AdrModul, 2, 2, SECTION.Tovarni);

                ConfigRegMSP(arrInicIndell, ref inicRozsah, CONFIG_MSP.OUT_IN_IMP_NF);

                Modbus.ZapisRegModbusTunel(usbC0, arrInicIndell, 83, (byte)AdrModul, 10, (byte)(inicRozsah / 2), SECTION.Servisni);

                Modbus.ZapisRegModbusTunel(usbC0, 0, 83, (byte)AdrModul, 30, (byte)2, SECTION.Servisni);

                // The commit coil comes before the reset coil, and both are followed by 300 ms
                // pauses. The readback below therefore sees what the device reports after the
                // reset.
                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
                //akceptace zápisu do MSP + reset
                wait.ms(300);

                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS);
                wait.ms(300);

                //kontrola
                frm.DotazStopTest();
                Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 2, 2);

                // Convert.ToUInt32 throws if the register value is negative or above the uint
                // range. The comparison is numeric, so "0001234" in the text box matches 1234. A
                // mismatch reports the read value padded to ten digits, for example 0000001234.
                uint Vyr_c_MSP = Convert.ToUInt32(x);
                if (!Vyr_c_MSP.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) { throw new Exception("VYR_C DPS(" + Vyr_c_MSP.ToString("0000000000") + ")"); }

                Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 6, 1);
                // The cast keeps the low 16 bits as a signed value, so 0xFFFE is stored as -2.
                frm.Uloz_do_table(metoda, ((short)x).ToString());
            }

            static void RTC_STATUS()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                long x = Int64.MinValue;
                string podminka = "ERR";
                Napajeni();
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 39, 1);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("Toshiba na usbC0 nekomunikuje"); }
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                // Bit 1 of status register 39 must be clear for OK. If StopTest ends the retry loop
                // early, x is still Int64.MinValue and nothing is stored.
                if (x == Int64.MinValue) { return; }
                // Only the low byte of register 39 is tested, so register bits above bit 7 never
                // affect the result.
                if ((((byte)x&BYT.BIT1)==0) ){ podminka = "OK"; }
                frm.Uloz_do_table(metoda, podminka);
            }

            /// <summary>
            /// Reads the MSP version from register 1 as two bytes and stores it. From version 1.05
            /// on, it also decodes two flags from the high byte of register 72.
            /// </summary>
            static void VER_SW_MSP()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                byte[] resBYT = new byte[2];
                string typMSP= string.Empty;
                long res1 = Int64.MinValue;
                Napajeni();

                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out resBYT, (byte)AdrModul, 1, 1);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("MSP na usbC0 nekomunikuje"); }
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                double doubleVerMSP = Convert.ToDouble(string.Format("{0}.{1:00}", resBYT[0], resBYT[1]).Replace(".", ","));
                frm.Uloz_do_table(metoda, doubleVerMSP.ToString());

                // Versions below 1.05 stop after the version row, so TYP_ZAR_MSP and
                // TYP_DOBIJENI_MSP are not stored for them.
                if (doubleVerMSP < 1.05) { return; }

                metoda = "TYP_ZAR_MSP";
                Modbus.CtiRegModbusTunel(usbC0, out res1, (byte)AdrModul, 72, 1);
                typMSP = "TOSHIBA";
                // Both flags come from this single read of register 72, taken from bits 6 and 7 of
                // its high byte. A set bit 6 gives "BEZ TOSHIBA"; a clear bit 6 gives "TOSHIBA".
                if (((byte)(res1 >> 8) & BYT.BIT6) == BYT.BIT6) { typMSP = "BEZ TOSHIBA"; }
                frm.Uloz_do_table(metoda, typMSP);

                metoda = "TYP_DOBIJENI_MSP";
                typMSP = "SOLAR";
                // A set bit 7 gives "SIT"; a clear bit 7 gives "SOLAR".
                if (((byte)(res1 >> 8) & BYT.BIT7) == BYT.BIT7) { typMSP = "SIT"; }
                frm.Uloz_do_table(metoda, typMSP);
            }

            /// <summary>
            /// Writes 4 to register 10 in the Tovarni section with retries, waits 5 s, and returns
            /// the Citac(20, false) reading after printing it. This retry loop pauses with
            /// Thread.Sleep instead of wait.ms.
            /// </summary>
            static double Mer10s_periodu()
            {
                double T10s = double.NegativeInfinity;

                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.ZapisRegModbusTunel(usbC0, 4, 83, (byte)AdrModul, 10, 1, SECTION.Tovarni);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("MSP na " + usbC0.Desc + " nekomunikuje"); }
                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }

                frm.DotazStopTest();
                wait.ms(5000);

                frm.DotazStopTest();
                T10s = Citac(20, false);
                MonitorPrint("\r\nHodnota 10s=" + T10s.ToString() + "s");
                return T10s;
            }

            static void INT_T()
            {
                // The row name is fixed as INT_T_REG, not taken from the method name. The stored
                // value is whatever OffsetInt_T_Tunel returns.
                string metoda = "INT_T_REG";
                Napajeni();
                frm.Uloz_do_table(metoda, nanoElcor_d_zakladni.OffsetInt_T_Tunel().ToString());
            }

            /// <summary>
            /// Uses the same retry loop and Int64.MinValue sentinel as RTC_STATUS on register 39,
            /// but tests a different bit.
            /// </summary>
            static void INT_T_STATUS()
            {
                string metoda = MethodBase.GetCurrentMethod().Name;
                long x = Int64.MinValue;
                string podminka = "ERR";
                Napajeni();
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 39, 1);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("Toshiba na usbC0 nekomunikuje"); }
                        wait.ms(300);
                        continue;
                    }
                    break;
                }

                // Bit 2 of status register 39 must be clear for OK; nothing is stored when no
                // reading was made.
                if (x == Int64.MinValue) { return; }
                if (((byte)x & BYT.BIT2) == 0) { podminka = "OK"; }
                frm.Uloz_do_table(metoda, podminka);
            }

            /// <summary>
            /// Calibrates the offset in register 7. It clears the offset, compares the scaled
            /// register 73 value with the tester reading, writes the rounded difference, checks
            /// status bit 5, commits, and then stores a fresh tester reading.
            /// </summary>
            static void U_MP17()
            {
                string metoda = "U_MP17_MIN";

                //nastavení
                NapajeniKalibrovane(12);
                wait.ms(1000);

                //nulování offsetů
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        // Register 7 is cleared first, so the register 73 value read below has no
                        // earlier correction in it. The new correction is then computed from zero,
                        // not added to an old one.
                        Modbus.ZapisRegModbusTunel(usbC0, 0, 83, (byte)AdrModul, 7, 1, SECTION.Tovarni);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("MSP na " + usbC0.Desc + " nekomunikuje"); }
                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }
                // The existing note marks this pause as required between clearing the offset and
                // reading register 73.
                wait.ms(300); //nutné

                double RefVoltageReg;
                long ADCReg;
                double temp;
                Modbus.CtiRegModbusTunel(usbC0, out ADCReg, (byte)AdrModul, 73, 1);
                // temp is in the same units as the MCti reading, because the two values are
                // subtracted below.
                temp = ADCReg * k;
                MCti(out RefVoltageReg);
                //pomoci offsetu vyrovnam rozdil
                double platnost = RefVoltageReg - temp;
                // Dividing by k turns the voltage difference back into register units.
                platnost /= k;
                // Adding 0.5 away from zero, combined with the (long) truncation in the write
                // below, rounds half away from zero. For example, if k were 0.01, a difference of
                // 0.05 gives 5, then 5.5, and 5 is written; -2.3 becomes -2.8, and -2 is written.
                if (platnost < 0) { platnost -= 0.5; } else { platnost += 0.5; } //zaokrouhleni ciselne osy

                //zápis opravy do MSP
                Modbus.ZapisRegModbusTunel(usbC0, (long)platnost, 83, (byte)AdrModul, 7, 1, SECTION.Tovarni);
                wait.ms(300);

                //--------------kontrola
                long x = 0;
                Modbus.CtiRegModbusTunel(usbC0, out x, (byte)AdrModul, 39, 1);

                // A set bit 5 after the correction stops the step before the EEPROM commit. The
                // monitor then shows the scaled reading and the correction that was written.
                if (((uint)x & (uint)BYT.BIT5) == BYT.BIT5)
                {
                    MonitorPrint("\r\nNaměreno UbatReg = (" + temp.ToString("0.000") + ")\r\n" + "do MSP reg. 0x07 zapsána korekce (" + ((long)platnost).ToString() + ")");
                    throw new Exception("Při kalibraci napětí status BIT5 = 1, podrobnosti viz. monitor");
                }
                MonitorPrint("\r\nPři kalibraci napětí status BIT5 = 0 OK");

                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.WriteEEPROM);
                //akceptace zápisu do MSP + reset

                wait.ms(300);

                Modbus.FSCoilModbusTunel(usbC0, AdrModul, CA.Reset_nacti_koef_MS);

                wait.ms(300);

                // This reading is taken after the reset, so it reflects the committed correction.
                // The same value fills both the MIN and the MAX row.
                MCti(out RefVoltageReg);
                frm.Uloz_do_table(metoda, RefVoltageReg.ToString(), 3);
                frm.Uloz_do_table("U_MP17_MAX", RefVoltageReg.ToString(), 3);
            }
            /// <summary>
            /// Reads register 73 with retries, scales it by k, and stores the result under both
            /// U_AKU_MIN and U_AKU_MAX. If StopTest ends the loop before a read, RefVoltageReg
            /// stays 0 and 0 is stored.
            /// </summary>
            static void U_AKU()
            {
                string metoda = "U_AKU_MIN";

                //nastavení
                NapajeniKalibrovane(12);
                wait.ms(1000);

                long RefVoltageReg = 0;
                for (int i = 0; i < repeatCom; i++)
                {
                    if (frm.StopTest) { break; }
                    try
                    {
                        Modbus.CtiRegModbusTunel(usbC0, out RefVoltageReg, (byte)AdrModul, 73, 1);
                    }
                    catch (Exception)
                    {
                        if (i == repeatCom - 1) { throw new Exception("MSP na " + usbC0.Desc + " nekomunikuje"); }
                        Thread.Sleep(300);
                        continue;
                    }
                    break;
                }

                // The cast to uint keeps the low 32 bits of the register value before scaling.
                uint RefVoltageReg1 = (uint)RefVoltageReg;
                double temp = (RefVoltageReg1 * k) + 0;
                frm.Uloz_do_table(metoda, temp.ToString(), 3);
                frm.Uloz_do_table("U_AKU_MAX", temp.ToString(), 3);
            }

            /// <summary>
            /// Sets the meter, the supply, the multiplexer routing and VlozZalBat, then stores the
            /// averaged reading that CtiPrumer returns.
            /// </summary>
            static void UBAT()
            {
                string metoda = "UBAT";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                VlozZalBat("UBAT", 3);
                double platnost;
                CtiPrumer(metoda, out platnost, 3, 100, 2000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            /// <summary>
            /// Powers the board, applies PrepOffAMR3, routes the meter, and stores the CtiMin
            /// reading divided by 10 after a 1 s settle. For example, a reading of 12.0 is stored
            /// as 1.2.
            /// </summary>
            static void IBAT()
            {
                string metoda = "IBAT";
                Napajeni();
                PrepOffAMR3(usbC0, AdrModul);
                ZNastav(0, 0);// musí byt kvůli offsetu chybného pracovního proudu při měření bat.  proudu jako PárA
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 3, 3);
                MNastav(Tester.MERVST.UBAT_R10_N1000_V10_P2V5, 7);
                wait.ms(1000);
                double platnost;
                CtiMin(out platnost, 100, 3000);
                platnost /= 10;
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }

            static void VZAL()
            {
                string metoda = "VZAL";
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S3, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.Z);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                wait.ms(300);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }

            /// <summary>
            /// The routing is set twice. First MUX7 is S0 with DMUX output 6 for 300 ms, then MUX7
            /// is switched to Z and that DMUX value to 0 before the meter is set and read.
            /// </summary>
            static void VCC()
            {
                string metoda = "VCC_MIN";
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S3, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S0);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 6);
                wait.ms(300);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S3, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.Z);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                double platnost;
                CekejNaIntervalPrumerMin("VCC_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("VCC_MAX", platnost.ToString(), 3);
            }

            /// <summary>
            /// Unlike VCC, routing is set only once here. The meter is configured before the DMUX.
            /// </summary>
            static void UCC()
            {
                string metoda = "UCC_MIN";
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S3, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.Z);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                DMUXNastav(0, 4, 0, 0, 0, 0, 1, 0);
                double platnost;
                CekejNaIntervalPrumerMin("UCC_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("UCC_MAX", platnost.ToString(), 3);
            }

            /// <summary>
            /// Measures through MUX5 with DMUX value 3 at a 12 V supply. One waited reading fills
            /// both the MIN and the MAX row.
            /// </summary>
            static void UNAP28()
            {
                string metoda = "UNAP28_MIN";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.S3, Tester.MUX6.S4, Tester.MUX7.Z);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                double platnost;
                CekejNaIntervalPrumerMin("UNAP28_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("UNAP28_MAX", platnost.ToString(), 3);
            }
            /// <summary>
            /// Uses the same routing as UBAT, but with a 12 V supply and DMUX value 5 on the last
            /// channel.
            /// </summary>
            static void U10()
            {
                string metoda = "U10_MIN";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                double platnost;
                CekejNaIntervalPrumerMin("U10_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("U10_MAX", platnost.ToString(), 3);
            }
            /// <summary>
            /// Unlike U10, this step adds a 300 ms wait and sets the last two DMUX values to 1 and
            /// 2.
            /// </summary>
            static void V()
            {
                string metoda = "V_MIN";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 2);
                wait.ms(300);
                double platnost;
                CekejNaIntervalPrumerMin("V_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("V_MAX", platnost.ToString(), 3);
            }

            /// <summary>
            /// Uses the same setting as V, plus BINNastav(2) before the waited reading.
            /// </summary>
            static void V40()
            {
                string metoda = "V40_MIN";
                double platnost=0;
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 2);//je stejné že V
                BINNastav(2);
                CekejNaIntervalPrumerMin("V40_MIN", out platnost, 3, 200, 4000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("V40_MAX", platnost.ToString(), 3);
            }
            
            /// <summary>
            /// Differs from V40 only in the 10.7 V supply and a single MCti reading after 1 s,
            /// instead of a waited interval.
            /// </summary>
            static void V1040()
            {
                string metoda = "V1040";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(10.7, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 2);
                BINNastav(2);
                wait.ms(1000);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            
            /// <summary>
            /// When verDPS is below 3, the method does nothing and neither U_U31 row is stored.
            /// </summary>
            static void U_U31()
            {
                string metoda = "U_U31_MIN";
                if (verDPS >= 3)
                {
                    BINNastav(0);
                    MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                    ZNastav(10.6, 0);
                    MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.S3, Tester.MUX6.S4, Tester.MUX7.Z);
                    DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                    double platnost;
                    CekejNaIntervalPrumerMin("U_U31_MIN", out platnost, 3, 200, 4000, 1000);
                    frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                    frm.Uloz_do_table("U_U31_MAX", platnost.ToString(), 3);
                }
            }
            
            /// <summary>
            /// The last two DMUX values are 1 and 1 here, compared with 1 and 2 in the V family.
            /// BINNastav(0) is called before the single reading.
            /// </summary>
            static void U()
            {
                string metoda = "U";
                BINNastav(0);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            /// <summary>
            /// Same routing as U, but BINNastav(2) is set last and a 1 s pause comes before the
            /// reading.
            /// </summary>
            static void U40()
            {
                string metoda = "U40";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
                BINNastav(2);
                wait.ms(1000);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            
            /// <summary>
            /// Differs from U40 only in the 10.6 V supply.
            /// </summary>
            static void U1040()
            {
                string metoda = "U1040";
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                ZNastav(10.6, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 1, 1);
                BINNastav(2);
                wait.ms(1000);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            
            /// <summary>
            /// This is the only step here that uses MUX0.S7; it stores a single reading after 300
            /// ms.
            /// </summary>
            static void _6V_OUT()
            {
                string metoda = "6V_OUT";
                BINNastav(0);
                ZNastav(10.6, 0);
                MUXNastav(Tester.MUX0.S7, Tester.MUX1.S3, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.Z);
                DMUXNastav(0, 5, 0, 0, 0, 0, 1, 0);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                wait.ms(300);
                double platnost;
                MCti(out platnost);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
            /// <summary>
            /// Same as IZKR except for the 10.6 V supply. It uses CekejNaInterval with the row
            /// name, not the min-averaging variant.
            /// </summary>
            static void IZKR10()
            {
                string metoda = "IZKR10_MIN";
                ZNastav(10.6, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 1);
                MNastav(Tester.MERVST.UBAT_R10_N1000_V10_P2V5, 4);
                BINNastav(4);
                double platnost;
                CekejNaInterval(metoda, out platnost, 3, 500, 5000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("IZKR10_MAX", platnost.ToString(), 3);
            }
            
            static void IZKR()
            {
                string metoda = "IZKR_MIN";
                ZNastav(12, 0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.Z, Tester.MUX6.S4, Tester.MUX7.S5);
                DMUXNastav(0, 0, 0, 0, 0, 0, 2, 1);
                MNastav(Tester.MERVST.UBAT_R10_N1000_V10_P2V5, 4);
                BINNastav(4);
                double platnost;
                CekejNaInterval(metoda, out platnost, 3, 500, 5000, 1000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
                frm.Uloz_do_table("IZKR_MAX", platnost.ToString(), 3);
            }

            /// <summary>
            /// Checks the meter reading in two windows. Before each window, the device clock is set
            /// to second 57 of the current minute. The second window depends on the "MOD: " letter
            /// in the form title. Each missed window adds to chyba, and at the end the device clock
            /// is set to the PC time.
            /// </summary>
            static void VYP_SOLAR()
            {
                string metoda = "VYP_SOLAR";
                int chyba = 0;

                ZNastav(12, 5);
                BINNastav(0);
                MUXNastav(Tester.MUX0.S0, Tester.MUX1.S5, Tester.MUX2.Z, Tester.MUX3.Z, Tester.MUX4.Z, Tester.MUX5.S3, Tester.MUX6.S4, Tester.MUX7.Z);
                DMUXNastav(0, 0, 0, 0, 0, 4, 0, 0);
                MNastav(Tester.MERVST.UBAT_R100_N1_V10_P2V5, 0);
                DATETIMEFabric DTime = DATETIMEFabric.Now;
                double temp;
                // Here every attempt calls DotazStopTest instead of checking StopTest, and failed
                // attempts wait 1000 ms.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.ReadDatCas(usbC0, out DTime);
                        // The seconds are set to 57 and the rest of the time is kept; for example,
                        // 10:20:13 becomes 10:20:57.
                        DTime = DTime.AddSeconds(-DTime.Second + 57);
                        Pelmelio.WriteDatCas(usbC0, DTime);
                    }
                    catch (Exception ex)
                    {
                        if (i == repeatCom - 1) { throw new Exception("Toshiba na usbC0 nekomunikuje(" + ex.Message + ")"); }
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                ZNastav(12, 0.79);
                // The first window expects 1.5 to 1.8 within 10000 ms after the second ZNastav
                // argument is set to 0.79.
                if (!CekejNaInterval(out temp, 1.5, 1.8, 1000, 10000))
                {
                    chyba++;
                }
                ZNastav(12, 2.8);
                // The same :57 time is written again, so the second window starts from the same
                // clock position as the first.
                Pelmelio.WriteDatCas(usbC0, DTime);
                // The single character right after "MOD: " in the form title selects the window.
                // "E" expects -0.25 to -0.05; any other character expects -0.1 to 0.1.
                if (frm.Text.Substring(frm.Text.IndexOf("MOD: ") + 5, 1) == "E")
                {
                    if (!CekejNaInterval(out temp, -0.25, -0.05, 1000, 10000))
                    {
                        chyba++;
                    }
                }
                else if (!CekejNaInterval(out temp, -0.1, 0.1, 1000, 10000))
                {
                    chyba++;
                }
                // The clock is reset to PC time before the result is stored, whether or not a
                // window failed.
                Pelmelio.WriteDatCas(usbC0, DATETIMEFabric.Now);
                frm.Uloz_do_table(metoda, chyba > 0 ? "ERR" : "OK");
                
            }

            /// <summary>
            /// Sets the supply to 12 V with BIN 0 and the SPOTREBIC meter range, then stores the
            /// value returned by CtiMin.
            /// </summary>
            static void IKL12()
            {
                string metoda = "IKL12";
                BINNastav(0);
                ZNastav(12, 0);
                MNastav(Tester.MERVST.SPOTREBIC_R1_100mA_N25_V10_AV, 0);
                double platnost;
                CtiMin(metoda, out platnost, 3, 120, 6000, 2000);
                frm.Uloz_do_table(metoda, platnost.ToString(), 3);
            }
        }
    }
}
