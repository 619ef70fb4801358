/*
 * Runs production checks on miniElcor modules through the tester. Two routines calibrate a module
 * over Modbus: the RTC correction in register 0x06 and the internal temperature offset in register
 * 0x05. Each calibration writes registers, saves them to EEPROM, resets the module, then reads
 * back or measures. The indexer and keypad classes each have a Parametry method that takes the
 * grid rows selected for testing, opens the tester, dispatches each row by its PARAMETR name and
 * closes the tester in a finally block. Their interactive tests prompt the operator and poll a
 * multiplexed voltage until it crosses a threshold, then store OK or ERR through
 * frm.Uloz_do_table.
 */
using MODBUS;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GenDB;
using Usb;

namespace Testovani
{
    static partial class Testy
    {
        #region miniElcor_d_vstupu

        /// <summary>
        /// minielcor d vstupu
        /// CITAC
        /// Vstup I3 OC = FTDI.2 = PB2->P1MUX6->PB2DPS - 
        /// P1INTTA1->int P1INTTA2->int P1INTTA3->int
        /// da = 49. na modulu,ale v porovnavani teas na PB2
        /// </summary>
        public static partial class miniElcor_d_vstupu
        {
            /// <summary>
            /// Measures the module clock period with the tester counter, derives a correction,
            /// writes it to register 0x06 and returns it through korekceRTC. The order of steps is:
            /// clear the setup registers, save and reset, reinitialise passwords, set 0x17, wait,
            /// measure, validate, compute, write, save, reset, then check status. Each validation
            /// failure is printed to the monitor and then thrown as an exception. A Modbus failure
            /// after the first retried write propagates unchanged.
            /// </summary>
            private static void KorekceRTC(out short korekceRTC)
            {
                // The measuring loop below has no stop check and runs at least once, so both
                // extremes are always overwritten before they are tested.
                double maxC = double.MaxValue;
                double minC = double.MinValue;
                double prum = 0;
                // The value is 1 µs in seconds, the same limit that is tested again after the
                // loop.
                double tol = 0.000001;
                // Each round takes seven samples. After sorting, index 0 and index 6 are discarded
                // as outliers.
                double[] merenike = new double[7];
                // An out parameter must be assigned before the method returns; this placeholder is
                // replaced only once the correction has been computed.
                korekceRTC = short.MinValue;
                Testy.MonitorPrint("\r\nStart kalibrace RTC");
                // Makes up to five attempts at the first write. A stop request leaves the loop
                // without writing, and a success breaks out. A failure waits 300 ms, and the fifth
                // failure rethrows the original exception with its stack.
                for (int cykly = 0; cykly < 5; cykly++)
                {
                    if (frm.StopTest)
                        break;
                    try
                    {
                        #region ZapisRegModbus  VYPNOUT kompenzaci teploty

                        // Writes 0 to register 0x0018 (regMSP.konfig_di_do) in the service
                        // section, using password address 0x77.
                        Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, 0x0018, 1, SECTION.Servisni, 1);
                        #endregion
                        break;
                    }
                    catch (Exception)
                    {
                        if (cykly == 4)
                            throw;
                        Thread.Sleep(300);
                    }
                }

                frm.DotazStopTest();
                #region ZapisRegModbus Korekce casu = 0
                // The time correction is cleared first, so the period measured later reflects the
                // uncorrected clock.
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, 0x06, 1, SECTION.Tovarni, 2);
                #endregion

                #region ZapisRegModbus Open E+T

                // Writes 2 to 0x40, 0x46, 0x4C and 0x52 in turn, which are the four
                // regMSP.pocitadlo addresses. Register 0x46 is written as a literal.
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo1, 2, SECTION.Servisni, 2);
                #endregion

                Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, 0x46, 2, SECTION.Servisni, 2);

                #region ZapisRegModbus inic proces endu
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo3, 2, SECTION.Servisni, 2);
                #endregion

                #region ZapisRegModbus parametry
                Modbus.ZapisRegModbus(Testy.usbC0, 0, 0x77, AdrModul, regMSP.pocitadlo4, 2, SECTION.Servisni, 2);
                #endregion

                #region reset uložte parametry do EEPROM

                // Saves to EEPROM and then issues a reset that reloads coefficients. The 300 ms
                // pauses separate the two coils and the next step.
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.WriteEEPROM, true, 2);

                Testy.wait.ms(300);

                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                #endregion

                Testy.wait.ms(300);

                #region reinicializace HESEL MSP430

                // Passwords are reinitialised after the reset and before the next
                // password-protected write.
                Modbus.InicHeselMsp(Testy.usbC0, 0x77, AdrModul, 2);
                #endregion

                frm.DotazStopTest();
                #region ZapisRegModbus KorekceRTC
                // Sets register 0x17 (regMSP.per_probuzeni_outputs) to 1 in the factory section.
                // The 5 s wait before sampling follows.
                Modbus.ZapisRegModbus(Testy.usbC0, 1, 0x77, AdrModul, 0x17, 1, SECTION.Tovarni, 2);
                #endregion


                frm.DotazStopTest();
                Testy.wait.ms(5000);
                // Takes at most two rounds of seven counter readings, printed in seconds. It stops
                // after the first round whose trimmed spread is within tol. Example sorted round:
                // 0.9998, 1.0000001, 1.0000002, 1.0000004, 1.0000006, 1.0000008, 1.0003 gives minC
                // 1.0000001 and maxC 1.0000008, a spread of 0.7 µs, so the round passes despite
                // its outliers.
                for (int cykly = 0; cykly < 2; cykly++)
                {
                    for (int i = 0; i < merenike.Length; i++)
                    {
                        merenike[i] = Testy.Citac(2, false);
                        Testy.MonitorPrint("zmeřená hodnota=" + merenike[i].ToString() + "s");
                    }
                    // The sort is in place, so merenike keeps the sorted last round, and the
                    // average below uses that round.
                    Array.Sort(merenike);
                    minC = merenike[1];
                    maxC = merenike[merenike.Length - 2];
                    if ((maxC - minC) <= tol)
                    {
                        break;
                    }
                }

                //min=0 nebo
                if ((maxC <= 0) || (minC <= 0))
                {
                    MonitorPrint("\r\nMax=" + maxC.ToString() + "s, " + "Min=" + minC.ToString() + "s" + " ERR");
                    throw new Exception("\r\nMax=" + maxC.ToString() + "s, " + "Min=" + minC.ToString() + "s");
                }

                // This test also catches the case where the second round was still too wide. The
                // spread is reported in µs.
                if ((maxC - minC) > 0.000001)
                {
                    MonitorPrint("\r\nMax-Min=" + Convert.ToString((maxC - minC) * 1000000) + "us" + " ERR");
                    throw new Exception("\r\nMax-Min=" + Convert.ToString((maxC - minC) * 1000000) + "us a ma byt < 1 us");
                }

                MonitorPrint("\r\nMax-Min=" + Convert.ToString((maxC - minC) * 1000000) + "us" + " OK");

                // Averages indices 1 to 5, the same five middle samples whose spread was just
                // checked.
                prum = 0;
                for (int i = 1; i < merenike.Length - 1; i++)
                {
                    prum += merenike[i];
                }
                prum = prum / (merenike.Length - 2);

                Double POM;
                // Example: prum 0.9999 gives (1 - 0.9999) * 327680 = 32.768. Adding 0.5 makes
                // 33.268, and the cast writes 33. prum 1.0001 gives -32.768, then -33.268, then
                // -33. The cast truncates toward zero, so adding ±0.5 first rounds halves away
                // from zero.
                POM = (1 - prum) * 327680;
                POM += (POM < 0) ? -0.5 : +0.5;

                #region ZapisRegModbus KorekceRTC

                // Writes the correction to 0x06 (regMSP.kor_casu) in the factory section.
                Modbus.ZapisRegModbus(Testy.usbC0, (long)POM, 0x77, AdrModul, 0x06, 1, SECTION.Tovarni, 2);
                #endregion


                // The caller receives the same rounded value that was written to the register,
                // narrowed to short.
                korekceRTC = (short)POM;

                frm.DotazStopTest();
                MonitorPrint("\r\nDo reg. 0x06 zapsána hodnota=" + ((long)POM).ToString());

                #region reset uložte parametry do EEPROM
                // Saves and resets again so the new correction persists. The 2 s wait comes before
                // the status read.
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.WriteEEPROM, true, 2);
                Testy.wait.ms(300);
                Modbus.FSCoilModbus(Testy.usbC0, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                Testy.wait.ms(2000);
                #endregion

                #region CtiRegModbus Status, Bit1 musi byt 0

                long outh;
                // Reads one register at 0x003C (regMSP.status_okam). Only its low byte is tested,
                // and bit 1 set throws.
                Modbus.CtiRegModbus(Testy.usbC0, out outh, AdrModul, 0x003C, 0x0001, 2);
                if (((byte)outh & BYT.BIT1) == BYT.BIT1)
                {
                    Testy.MonitorPrint("\r\nStatus Bit1 = 1" + " ERR");
                    throw new Exception("\r\nStatus Bit1 = 1" + " ERR");
                }
                Testy.MonitorPrint("\r\nStatus Bit1 = 0" + " OK");
                #endregion

            }//KorekceRTC

            /// <summary>
            /// Calibrates the internal temperature offset (register 0x05) against the tester's
            /// reference temperature from TeplCti. The offset is first zeroed and saved, and the
            /// module is reset. The raw internal temperature is then read and compared with the raw
            /// value the reference should give, and the difference is written, saved and read back.
            /// AdrHesla is the password address passed to every write. The return value is the
            /// offset read back from the module.
            /// </summary>
            private static short OffsetInt_T(USB usb, byte AdrModul, byte AdrHesla)
            {
                long outh = long.MinValue;
                ushort intT = 0xFFFF;
                double teplotaMSP = double.NegativeInfinity;
                Testy.MonitorPrint("\r\nkalibrace interní teploty MSP430");
                double etalon;
                short pozadovano, offset;
                // Makes up to five attempts with 200 ms, 300 ms pauses between them. The fifth
                // failure is replaced by an exception naming usb.Desc. A stop request leaves the
                // loop without writing.
                for (int cykly = 0; cykly < 5; cykly++)
                {
                    if (frm.StopTest)
                        break;
                    try
                    {
                        #region ZapisRegModbus offset interni teploty = 0
                        Modbus.ZapisRegModbus(usb, 0, AdrHesla, AdrModul, regMSP.offset_int_t, 1, SECTION.Tovarni, 1);
                        #endregion
                        break;
                    }
                    catch (Exception)
                    {
                        if (cykly == 4)
                            throw new Exception("MSP na " + usb.Desc + " nekomunikuje");
                        Testy.wait.ms(300);
                    }
                }

                #region reset uložte parametry do EEPROM
                // Waits 200 ms between the save and the reset, and 2 s after the reset before the
                // temperature is read.
                Modbus.FSCoilModbus(usb, AdrModul, CA.WriteEEPROM, true, 2);
                Testy.wait.ms(200);
                Modbus.FSCoilModbus(usb, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                Testy.wait.ms(2000);
                #endregion

                Modbus.CtiRegModbus(usb, out outh, AdrModul, regMSP.int_t, 1, 2);
                intT = (ushort)outh;
                etalon = Testy.tester.TeplCti();
                // Converts the reference temperature to raw units with the inverse of the
                // conversion used further down. Math.Ceiling(x - 0.5) rounds to nearest, with
                // exact halves going down. Example: etalon 25.00 gives 302.75 / 0.012895 ≈
                // 23478.01, and ceil(23477.51) = 23478. With a raw reading of 23400 the offset is
                // 78.
                pozadovano = (short)Math.Ceiling((etalon + 277.75) / 0.012895 - 0.5);
                // The offset is the signed raw difference between the required value and the value
                // read while the offset was 0.
                offset = (short)(pozadovano - intT);
                Modbus.ZapisRegModbus(usb, offset, AdrHesla, AdrModul, regMSP.offset_int_t, 1, SECTION.Tovarni, 2);

                #region reset uložte parametry do EEPROM
                Modbus.FSCoilModbus(usb, AdrModul, CA.WriteEEPROM, true, 2);
                Testy.wait.ms(200);
                Modbus.FSCoilModbus(usb, AdrModul, CA.Reset_nacti_koef_MS, true, 2);
                Testy.wait.ms(2000);
                #endregion

                Modbus.CtiRegModbus(usb, out outh, AdrModul, regMSP.int_t, 1, 2);
                intT = (ushort)outh;
                // The second raw reading, taken after the offset was saved, is converted to °C for
                // the log. For example, 0.012895 * 23478 - 277.75 ≈ 25.00.
                teplotaMSP = 0.012895 * intT - 277.75;
                Modbus.CtiRegModbus(usb, out outh, AdrModul, regMSP.offset_int_t, 1, 2);
                Testy.MonitorPrint("\r\nvyčtena teplota etalon (" + etalon.ToString("0.00") + ") °C");
                Testy.MonitorPrint("\r\nzapsáno do reg. 0x05 MSP430 (" + offset.ToString() + ")");
                Testy.MonitorPrint("\r\nvyčteno z reg. 0x05 MSP (" + ((short)outh).ToString() + ")");
                Testy.MonitorPrint("\r\nvyčtena interní teplota MSP (" + teplotaMSP.ToString("0.00") + ") °C");
                // Returns the register contents, not the local offset, so the caller gets what the
                // module actually stored.
                return (short)outh;
            }

            /// <summary>
            /// Holds the module's register addresses used in the Modbus calls. The trailing
            /// comments mark read (r) or read-write (rw) access. The block from 0x830 upward needs
            /// ushort because those addresses exceed a byte.
            /// </summary>
            private struct regMSP
            {
                public const byte ident_modulu = 0x00;	// r			ident. místo
                public const byte c_revize = 0x01;	// r			č. revize
                public const byte vyr_c = 0x02;	// r			výrobní č.
                public const byte offset_int_t = 0x05;	// rw			korekce vnitřní teploty
                public const byte kor_casu = 0x06;	// rw			korekce času
                public const byte kor_t_pt1000 = 0x07;	// rw			pro Tvstupu
                public const byte kor_vstup_ai12 = 0x09;	// rw			pro Vstupu napětí
                public const byte kor_vstup_ai13 = 0x0B;	// rw			pro Vstupu proudu
                public const byte kor_tlak_Up = 0x0D;	// rw			pro Vstupu KTY81
                public const byte kor_tlak_Ut = 0x0F;	// rw			pro Vstupu PT1000
                public const byte kor_barom_tlak = 0x11;	// rw			pro Vstupu T2
                public const byte konst_cc_VF1 = 0x1F;	// rw
                public const byte konst_cc_VF2 = 0x22;	// rw	

                public const byte per_probuzeni_outputs = 0x17;	// rw
                public const byte konfig_di_do = 0x18;	// rw
                public const byte namur_encoder = 0x19;						// rw
                public const byte IMP_NF = 0x2b; 			// rw						// počet nulových impulsů pro detekci NF	
                public const byte konfig_anal_per = 0x2c; 	// rw						// počet nulových impulsů pro detekci NF	
                public const byte SF_imp_vstup = 0x2d; 	// rw				// Událost pro softfilter u impulsních vstupů 

                public const byte stav_bin = 0x3b;	// r
                public const byte status_okam = 0x3c;	// r

                public const byte pocitadlo1 = 0x40;	// r
                public const byte pocitadlo2 = 0x46;	// r
                public const byte pocitadlo3 = 0x4c;	// r
                public const byte pocitadlo4 = 0x52;	// r


                public const byte pocitadloTemp1 = 0x42;	// r
                public const byte pocitadloTemp2 = 0x48;	// r
                public const byte pocitadloTemp3 = 0x4e;	// r
                public const byte pocitadloTemp4 = 0x54;	// r



                public const byte int_t = 0x005C;	// r			vnitřní teplota
                public const byte tlak = 0x005E;	// r			tlak, referenční hodnota pro četnost ukládání
                public const byte t_tlak_cidla = 0x0060;	// r			teplota čidla tlaku
                public const byte t_pt1000 = 0x0062;	// r			teplota

                public const byte heslo = 0x77;	// r,w			stavový registr
                public const byte adresa = 0x79;	// rw			adresa

                // ADR	
                public const ushort barom_snimac = 0x830;	// r			barometrický snímač
                public const ushort C0 = 0x831;	// r			koeficient c0
                public const ushort C1 = 0x832;	// r			koeficient c1
                public const ushort C2 = 0x833;	// r			koeficient c2
                public const ushort C3 = 0x834;	// r			koeficient c3
                public const ushort C4 = 0x835;	// r			koeficient c4
                public const ushort C5 = 0x836;	// r			koeficient c5
                public const ushort C6 = 0x837;	// r			koeficient c6
                public const ushort CRC_BS = 0x838;	// r
            }


        }

        #endregion

        #region miniElcor_indexer

        /// <summary>
        /// Testy modulu minialcoru mini indexeru
        /// </summary>
        public static class miniElcor_indexer
        {
            /// <summary>
            /// Runs the indexer checks for the selected grid rows on tester PPZ216. S1 and S2 share
            /// S12, VZAD and VPRED share Vzad_vpred, and all three identification names call
            /// Tester_identif.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // This return is inside the try block, so Tester_Close in finally still runs
                    // even though Tester_Open was never called.
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ216", 10);
                    foreach (DataRow dr in rows)
                    {
                        string name = dr["PARAMETR"].ToString();
                        // Rows without a name, or with a value already reported by Namereno, are
                        // skipped, so a rerun only fills in missing results.
                        if (string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(Namereno(name)))
                        {
                            continue;
                        }
                        frm.Blikej_gridem(name);
                        switch (name)
                        {
                            // S12 and Vzad_vpred each store two results. The second row of each
                            // pair is skipped if Namereno then reports its value. Names not listed
                            // fall to default and are skipped.
                            case "POLE":
                                Tester_identif();
                                break;
                            case "POLE_D_VYR_C":
                                Tester_identif();
                                break;
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "VER_DPS":
                                VER_DPS();
                                break;
                            case "S1":
                                S12(); break;
                            case "S2":
                                S12(); break;
                            case "S3":
                                S3(); break;
                            case "VZAD":
                                Vzad_vpred(); break;
                            case "VPRED":
                                Vzad_vpred(); break;
                            default: continue;
                        }
                    }
                }
                finally
                {
                    // Runs even when a test throws, for example the S3 magnet check or a stop
                    // request through DotazStopTest.
                    Tester_Close();
                }
            }
            /// <summary>
            /// Asks the operator to turn the shaft and checks contacts S1 (DMUX channel 0) and S2
            /// (channel 1). Each contact must first read below 0.2 and then above 2.6. It first
            /// requires channel 2 (S3) to read low, and it stores results under S1 and then S2.
            /// </summary>
            private static void S12()
            {
                string test = "S1";
                double val = 0;
                bool pomalejOK = true;
                bool pomalejOK2 = true;
                bool magnetOFF = true;
                // The tester routing is the same as in S3 and Vzad_vpred; only the BINNastav value
                // differs.
                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX0_LP0, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.MUX6_PB2DPS, Tester.MUX7.OFF);
                MNastav(Tester.MERVST.RST_PB2_MIN, 0);
                ZNastav(3, 0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MCti(out val);
                // A reading below 0.2 on channel 2 counts as S3 closed. Otherwise the method
                // throws before any result is stored.
                magnetOFF = val < 0.2;
                if (!magnetOFF)
                    throw new Exception("Bezpečnostní kontakt S3 rozpojen(sejměte magnet)");
                //-------  test bezpecnostni var S1
                DB.Zahraj(DB.TypHlasky.OON);
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(ON magnet S1)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON); ;
                MonitorPrint("\r\nČekám na otáčení počítadla(ON magnet S1)");
                bool s1 = false;
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerOtacetDown.jpg");
                // Allows up to 100 readings. Each one pumps UI messages so the form stays
                // responsive, checks for a stop, and prints a countdown number if the threshold
                // was not met. A value between 0.2 and 2.6 satisfies neither phase.
                for (int poz = 100; poz > 0; poz--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    MCti(out val);
                    s1 = val < 0.2;
                    if (s1)
                    {
                        break;
                    }
                    MonitorPrint(poz.ToString("0") + " ");
                }
                pomalejOK = pomalejOK && s1;
                // The OFF phase runs only after the ON phase succeeded. Otherwise S1 is stored as
                // ERR without a second wait.
                if (pomalejOK)
                {
                    
                    // -------- test bezpecnostni var 2 S1
                    frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(OFF magnet S1)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                    MonitorPrint("\r\nČekám na otočení počítadla(OFF magnet S1)");
                    s1 = false;
                    for (int poz = 100; poz > 0; poz--)
                    {
                        Application.DoEvents();
                        frm.DotazStopTest();
                        MCti(out val);
                        s1 = val > 2.6;
                        if (s1)
                        {
                            break;
                        }
                        MonitorPrint(poz.ToString("0") + " ");
                    }
                    pomalejOK &= s1;
                }
                // S1 is stored before the S2 prompt, so its result survives if the S2 part throws.
                frm.Uloz_do_table(test, pomalejOK ? "OK" : "ERR");
                test = "S2";
                //-----------------    test S2
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(ON magnet S2)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                MonitorPrint("\r\nČekám na otáčení počítadla(ON magnet S2)");
                bool s2 = false;
                // Switches to channel 1 for S2. The picture from the S1 phase stays shown.
                DMUXNastav(1, 0, 0, 0, 0, 0, 0, 0);
                for (int poz = 100; poz > 0; poz--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    MCti(out val);
                    s2 = val < 0.2;
                    if (s2)
                    {
                        break;
                    }
                    MonitorPrint(poz.ToString("0") + " ");
                }
                pomalejOK2 = pomalejOK2 && s2;
                if (pomalejOK2)
                {
                    //--------  test
                    frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(OFF magnet S2)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                    MonitorPrint("\r\nČekám na otočení počítadla(OFF magnet S2)");
                    s2 = false;
                    for (int poz = 100; poz > 0; poz--)
                    {
                        Application.DoEvents();
                        frm.DotazStopTest();
                        MCti(out val);
                        s2 = val > 2.6;
                        if (s2)
                        {
                            break;
                        }
                        MonitorPrint(poz.ToString("0") + " ");
                    }
                }

                pomalejOK2 = pomalejOK2 && s2;
                // The OK sound plays only when both contacts pass. No error sound is played on
                // failure.
                if (pomalejOK2 && pomalejOK)
                    DB.Zahraj(DB.TypHlasky.Test_OK);
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                Application.DoEvents();
                frm.Uloz_do_table(test, pomalejOK2 ? "OK" : "ERR");
            }


            /// <summary>
            /// Checks the turning direction. For VPRED, channel 4 must read below 0.2 within 200
            /// readings. For VZAD, channel 3 must go above 2.6 and then back below 0.2, each within
            /// 200 readings. vpredOK starts true and the VPRED outcome never feeds into it, so the
            /// stored VZAD result reflects only the two VZAD phases.
            /// </summary>
            private static void Vzad_vpred()
            {
                string test = "VPRED";
                double val = 0;
                bool vpredOK = true;
                bool vpredMoznost = false;
                bool vzadMoznost = true;
                bool magnetOFF = true;
                // BINNastav uses 16 here, where S12 and S3 use 0.
                BINNastav(16);
                MUXNastav(Tester.MUX0.MUX0_LP0, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.MUX6_PB2DPS, Tester.MUX7.OFF);
                MNastav(Tester.MERVST.RST_PB2_MIN, 0);
                ZNastav(3, 0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);
                MCti(out val);
                magnetOFF = val < 0.2;
                if (!magnetOFF)
                    throw new Exception("Bezpečnostní kontakt S3 rozpojen(sejměte magnet)");
                DB.Zahraj(DB.TypHlasky.OON);
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(smer VPŘED)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON); ;
                MonitorPrint("\r\nČekám na otáčení počítadla(smer VPRED)");
                DMUXNastav(4, 0, 0, 0, 0, 0, 0, 0);
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerOtacetDown.jpg");
                // Waits allow 200 readings, twice as many as the S1, S2 and S3 tests.
                for (int poz = 200; poz > 0; poz--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    MCti(out val);
                    vpredMoznost = val < 0.2;
                    if (vpredMoznost)
                    {
                        DB.Zahraj(DB.TypHlasky.Test_OK);
                        break;
                    }
                    MonitorPrint(poz.ToString("0") + " ");
                }
                // VPRED is stored before the VZAD prompt, so it is kept even if VZAD later throws.
                frm.Uloz_do_table(test, vpredMoznost ? "OK" : "ERR");
                test = "VZAD";
                frm.textBoxResult.Text = "Pomalu otáčej hřídelí počítadla(smer VZAD)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                MonitorPrint("\r\nČekám na otáčení počítadla(smer VZAD)");
                vzadMoznost = false;
                DMUXNastav(3, 0, 0, 0, 0, 0, 0, 0);
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerOtacetBack.jpg");
                for (int poz = 200; poz > 0; poz--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    MCti(out val);
                    vzadMoznost = val > 2.6;
                    if (vzadMoznost)
                    {
                        break;
                    }
                    MonitorPrint(poz.ToString("0") + " ");
                }
                vpredOK = vpredOK && vzadMoznost;
                if (vpredOK)
                {
                    // The second VZAD phase watches the same channel 3 for the return to low, and
                    // only runs after the high reading was seen.
                    vzadMoznost = false;
                    for (int poz = 200; poz > 0; poz--)
                    {
                        Application.DoEvents();
                        frm.DotazStopTest();
                        MCti(out val);
                        vzadMoznost = val < 0.2;
                        if (vzadMoznost)
                        {
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                        MonitorPrint(poz.ToString("0") + " ");
                    }
                    vpredOK = vpredOK && vzadMoznost;
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                Application.DoEvents();
                frm.Uloz_do_table(test, vpredOK ? "OK" : "ERR");
            }

            /// <summary>
            /// Checks magnet contact S3 on DMUX channel 2. The reading must exceed 2.6 while the
            /// magnet is applied and drop below 0.2 after it is removed, within 100 readings each.
            /// A success sound plays after each phase.
            /// </summary>
            private static void S3()
            {
                string test = "S3";
                double val = 0;
                bool pomalejOK = true;
                BINNastav(0);
                MUXNastav(Tester.MUX0.MUX0_LP0, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.MUX6_PB2DPS, Tester.MUX7.OFF);
                MNastav(Tester.MERVST.RST_PB2_MIN, 0);
                ZNastav(3, 0);
                DMUXNastav(2, 0, 0, 0, 0, 0, 0, 0);

                //-------  test bezpecnostni S3
                DB.Zahraj(DB.TypHlasky.OON);
                frm.textBoxResult.Text = "Přilož magnet na levý bok indexeru(ON magnet S3)";
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                MonitorPrint("\r\nČekám na přiložení magnetu(ON magnet S3)");
                bool s3 = false;
                frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerMagnet.jpg");
                for (int poz = 100; poz > 0; poz--)
                {
                    Application.DoEvents();
                    frm.DotazStopTest();
                    MCti(out val);
                    s3 = val > 2.6;
                    if (s3)
                    {
                        DB.Zahraj(DB.TypHlasky.Test_OK);
                        break;
                    }
                    MonitorPrint(poz.ToString("0") + " ");
                }
                pomalejOK = pomalejOK && s3;
                // Removal is awaited only after the magnet was detected. Otherwise S3 is stored as
                // ERR straight away.
                if (pomalejOK)
                {
                    frm.textBoxResult.Text = "Sejmi magnet(OFF magnet S3)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON);
                    MonitorPrint("\r\nČekám na sejmutí magnetu(OFF magnet S3)");
                    s3 = false;
                    frm.pictureBoxVysledek.Image = Image.FromFile(Application.StartupPath + "\\Images\\IndexerNoMagnet.jpg");
                    for (int poz = 100; poz > 0; poz--)
                    {
                        Application.DoEvents();
                        frm.DotazStopTest();
                        MCti(out val);
                        s3 = val < 0.2;
                        if (s3)
                        {
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                        MonitorPrint(poz.ToString("0") + " ");
                    }
                    pomalejOK = pomalejOK && s3;
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                Application.DoEvents();
                frm.Uloz_do_table(test, pomalejOK ? "OK" : "ERR");
            }


        }

        #endregion

        #region  miniElcor_klav_KP06505

        /// <summary>
        /// ESA_USB_s OneWire dps KP06505 klavesnice	 S1..S7
        /// </summary>
        public static class miniElcor_klav_KP06505
        {
            /// <summary>
            /// Becomes true after the prompt sound has played once. Parametry clears it in finally,
            /// so each run plays the prompt once, before its first key.
            /// </summary>
            private static bool provedenZahrej;

            /// <summary>
            /// Runs the keypad checks on tester PPZ162 for the selected rows. The board is switched
            /// on once through ZapniDeska before any row is processed.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ162", 10);
                    ZapniDeska();
                    foreach (DataRow dr in rows)
                    {
                        string name = dr["PARAMETR"].ToString();
                        if ((string.IsNullOrEmpty(name)) || (!string.IsNullOrEmpty(Namereno(name))))
                            continue;
                        frm.Blikej_gridem(name);
                        switch (name)
                        {
                            case "POLE": Tester_identif(); break;
                            case "POLE_D_VYR_C": Tester_identif(); break;
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            // Each index is both the position in the klavesy array in TestKlaves
                            // and the bit in the key mask. For example, S4 maps to index 1, which
                            // is bit value 2.
                            case "S1": TestKlaves(0); break;
                            case "S4": TestKlaves(1); break;
                            case "S2": TestKlaves(2); break;
                            case "S3": TestKlaves(3); break;
                            case "S5": TestKlaves(4); break;
                            case "S6": TestKlaves(5); break;
                            default: continue;
                        }
                    }
                }
                finally
                {
                    // Runs even after an exception, so the next run starts with the prompt sound
                    // again.
                    provedenZahrej = false;
                    Tester_Close();
                }
            }

            /// <summary>
            /// Applies the same routing as the indexer tests, then pauses 100 ms before the first
            /// key test.
            /// </summary>
            private static void ZapniDeska()
            {
                MUXNastav(Tester.MUX0.MUX0_LP0, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.MUX6_PB2DPS, Tester.MUX7.OFF);
                MNastav(Tester.MERVST.RST_PB2_MIN, 0);
                ZNastav(3, 0);
                wait.ms(100);
            }

            /// <summary>
            /// Waits for the operator to hold exactly one key. klavesa is an index from 0 to 5 into
            /// klavesy and also the DMUX channel of that key. The result is stored under the key's
            /// name.
            /// </summary>
            private static void TestKlaves(int klavesa)
            {
                double val = 0;
                string[] klavesy = { "S1", "S4", "S2", "S3", "S5", "S6" };
                string test = string.Empty;
                Zahrej();
                frm.textBoxResult.Text = "Podrž jen klávesu: " + klavesy[klavesa];
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON); ;
                MonitorPrint("\r\nČekám na klávesu " + klavesy[klavesa] + ", MaxPokusu = (" + 100.ToString() + ")");
                // The expected mask has only the key's bit set. For example, klavesa 2 (S2) gives
                // 1 << 2 = 4.
                byte zakldKlav = (byte)(1 << klavesa);
                // Makes up to 100 polls, each with a 100 ms wait, so a missing key fails only
                // after at least about 10 s.
                for (int poz = 0; poz < 100; poz++)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("Klav_" + klavesa.ToString() + ".BMP", "Klav1_6.bmp");
                    wait.ms(100);
                    // test is reset on every pass, so if all polls are used up without a match,
                    // the result stays ERR.
                    test = "ERR";
                    // Selects the expected key's channel first. The other DMUX arguments are fixed
                    // at 7, 0, 0, 7, 7, 7, 7.
                    DMUXNastav((ushort)klavesa, 7, 0, 0, 7, 7, 7, 7);
                    MCti(out val);
                    // The int cast truncates, so the reading must be at least 1.0. For example,
                    // 0.9 becomes 0 and counts as not pressed.
                    if ((int)val > 0)
                    {
                        // All six keys are scanned only when the expected key is active. The test
                        // passes only on an exact mask match, so holding an extra key fails that
                        // pass and polling continues.
                        byte miraka = Klavesy();
                        if (zakldKlav == miraka)
                        {
                            test = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                        else
                        {
                            test = "ERR";
                        }
                    }
                    MonitorPrint((poz + 1).ToString("0") + " ");
                }
                // The error sound plays once, after the polling ends without a match.
                if (test == "ERR")
                    DB.Zahraj(DB.TypHlasky.Chyba);
                frm.Uloz_do_table(klavesy[klavesa], test);
            }

            private static void Zahrej()
            {
                if (provedenZahrej)
                    return;
                DB.Zahraj(DB.TypHlasky.OON);
                provedenZahrej = true;
            }

            /// <summary>
            /// Scans channels 0 to 5 with the same fixed DMUX arguments and sets a bit for each
            /// channel reading at least 1.0. Example: S1 and S2 held means channels 0 and 2, so the
            /// mask is 0b101 = 5. The scan leaves the DMUX on channel 5.
            /// </summary>
            private static byte Klavesy()
            {
                byte sk = 0;
                double nap;
                for (int poz = 0; poz <= 5; poz++)
                {
                    DMUXNastav((ushort)poz, 7, 0, 0, 7, 7, 7, 7);
                    MCti(out nap);
                    if ((int)nap > 0)
                        sk |= (byte)(1 << poz);
                }
                return sk;
            }
        }

        #endregion
        #region  miniElcor_klav_KP06511

        /// <summary>
        /// testyESA s KP06511 klavesnice	 S1..S7
        /// </summary>
        public static partial class miniElcor_klav_KP06511
        {
            /// <summary>
            /// Has the same role as the flag in the KP06505 class: it is cleared in Parametry's
            /// finally so that each run plays the prompt sound only once.
            /// </summary>
            private static bool provedenZahrej;

            /// <summary>
            /// Follows the same flow and key-to-index mapping as the KP06505 keypad, but opens
            /// tester PPZ179.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (rows == null || rows.Length.Equals(0)) return;
                    Tester_Open("PPZ179", 10);
                    ZapniDeska();
                    foreach (DataRow dr in rows)
                    {
                        string name = dr["PARAMETR"].ToString();
                        if ((string.IsNullOrEmpty(name)) || (!string.IsNullOrEmpty(Namereno(name))))
                            continue;
                        frm.Blikej_gridem(name);
                        switch (name)
                        {
                            case "POLE": Tester_identif(); break;
                            case "POLE_D_VYR_C": Tester_identif(); break;
                            case "TESTER_VYR_C": Tester_identif(); break;
                            case "VER_DPS": VER_DPS(); break;
                            case "S1": TestKlaves(0); break;
                            case "S4": TestKlaves(1); break;
                            case "S2": TestKlaves(2); break;
                            case "S3": TestKlaves(3); break;
                            case "S5": TestKlaves(4); break;
                            case "S6": TestKlaves(5); break;
                            default: continue;
                        }
                    }
                }
                finally
                {
                    provedenZahrej = false;
                    Tester_Close();
                }
            }

            /// <summary>
            /// Applies the same routing as the other boards, with a 100 ms pause before the first
            /// key test.
            /// </summary>
            private static void ZapniDeska()
            {
                MUXNastav(Tester.MUX0.MUX0_LP0, Tester.MUX1.OFF, Tester.MUX2.OFF, Tester.MUX3.OFF, Tester.MUX4.OFF, Tester.MUX5.OFF, Tester.MUX6.MUX6_PB2DPS, Tester.MUX7.OFF);
                MNastav(Tester.MERVST.RST_PB2_MIN, 0);
                ZNastav(3, 0);
                wait.ms(100);
            }

            /// <summary>
            /// Uses the same polling and exact-mask rule as the KP06505 test: up to 100 passes of
            /// 100 ms. The only difference is that it cycles the K_ image files.
            /// </summary>
            private static void TestKlaves(int klavesa)
            {
                double val = 0;
                string[] klavesy = { "S1", "S4", "S2", "S3", "S5", "S6" };
                string test = string.Empty;
                Zahrej();
                frm.textBoxResult.Text = "Podrž jen klávesu: " + klavesy[klavesa];
                frm.pictureBoxVysledek.Visible = true;
                frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.OON); ;
                MonitorPrint("\r\nČekám na klávesu " + klavesy[klavesa] + ", MaxPokusu = (" + 100.ToString() + ")");
                byte zakldKlav = (byte)(1 << klavesa);
                for (int poz = 0; poz < 100; poz++)
                {
                    frm.DotazStopTest();
                    frm.CyklujImage("K_" + klavesa.ToString() + ".bmp", "K1_6.bmp");
                    wait.ms(100);
                    test = "ERR";
                    DMUXNastav((ushort)klavesa, 7, 0, 0, 7, 7, 7, 7);
                    MCti(out val);
                    if ((int)val > 0)
                    {
                        // Passes only when the mask returned by Klavesy equals the single expected
                        // bit. Otherwise polling continues.
                        byte miraka = Klavesy();
                        if (zakldKlav == miraka)
                        {
                            test = "OK";
                            DB.Zahraj(DB.TypHlasky.Test_OK);
                            break;
                        }
                        else
                        {
                            test = "ERR";
                        }
                    }
                    MonitorPrint((poz + 1).ToString("0") + " ");
                }
                if (test == "ERR")
                    DB.Zahraj(DB.TypHlasky.Chyba);
                frm.Uloz_do_table(klavesy[klavesa], test);
            }

            /// <summary>
            /// Plays the prompt sound only on the first call after the flag was cleared.
            /// </summary>
            private static void Zahrej()
            {
                if (provedenZahrej)
                    return;
                DB.Zahraj(DB.TypHlasky.OON);
                provedenZahrej = true;
            }
        }
        #endregion
    }
}
