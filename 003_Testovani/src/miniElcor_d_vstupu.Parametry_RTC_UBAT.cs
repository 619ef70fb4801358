/*
 * Runs the board's production test list. Parametry picks the grid rows to run, opens the tester
 * and the two USB serial adapters usbC0 and usbC1, and hands each row's PARAMETR name to a
 * routine. That routine sets the multiplexers, supply and meter, then measures or exchanges Modbus
 * frames with the module at AdrModul, and stores results through frm.Uloz_do_table. The Modbus
 * routines here call NastavKomunikaci first, while UBAT, IBAT and VZAL start from reset_0. The
 * finally block of Parametry sets the supply to 3.6/0, waits, runs reset_0 and closes the tester,
 * even when a routine throws.
 */
namespace Testovani
{
    using System;
    using System.Data;
    using System.Windows.Forms;
    using USBFLASHPRO430;

    internal static partial class Testy
    {
        public static partial class miniElcor_d_vstupu
        {
            #region  Konstanty

            private const Int32 repeatCom = 5;

            /// <summary>
            /// Definice konstanty
            /// </summary>
            private const int AdrModul = 240;

            /// <summary>
            /// Passed as the fourth element of the "ProgMSP" argument array to USBFlashPro430.Run
            /// in RTC and LOAD_MSP.
            /// </summary>
            private const int MspListIndex = 98;

            #endregion Konstanty

            /// <summary>
            /// Entry point of the sequence; it depends on the grid's DataSource being a DataTable
            /// with TESTUJ and PARAMETR columns. Any exception from a test routine leaves the loop,
            /// passes through the finally cleanup and then reaches the caller.
            /// </summary>
            public static void Parametry()
            {
                DataTable dt = (DataTable)frm.grid.DataSource;
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 run. When it is
                    // hidden, the empty filter selects every row.
                    DataRow[] rows = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, so reset_0 and Tester_Close
                    // execute even though no test ran.
                    if (rows == null || rows.Length.Equals(0)) return;

                    //1.inicalizace pruchodu testera
                    Tester_Open("PPZ163", 10/*kolikatak by mel cviceni byt test v poradi*/);

                    // Both adapters are opened by description at 38400 Bd with DTR cleared before
                    // any test routine uses them. NastavKomunikaci later sets the baud rate again.
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    usbC0.SetDtr(false);
                    usbC1.Open_Desc("PPZ148C1", 38400);
                    usbC1.SetDtr(false);


                    foreach (DataRow r in rows)
                    {
                        string test = r["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(test)) continue;

                        // Rows that already hold a measured value are skipped. Routines that store
                        // several names at once (for example a _MIN and a _MAX) therefore run
                        // once, provided Namereno then returns the stored value for the second
                        // name.
                        if (!string.IsNullOrEmpty(Namereno(test))) continue;

                        frm.Blikej_gridem(test);

                        // Names not listed fall through with no action and no stored result.
                        // Several names map to one routine, which fills all of its rows itself.
                        switch (test)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;

                            #region  Proudy a napeti

                            case "VER_DPS":
                                Testy.VER_DPS();
                                break;

                            case "RTC":
                                RTC();
                                break;

                            case "RTC_10s_MIN":
                            case "RTC_10s_MAX":
                                RTC_10s();
                                break;

                            case "LOAD_MSP":
                                LOAD_MSP();
                                break;

                            case "BlowFuse":
                                BlowFuse();
                                break;

                            case "RTC_REG":
                            case "TYP_MODULU":
                                RTC_REG();
                                break;

                            case "RTC_STATUS":
                                RTC_STATUS();
                                break;

                            case "VER_SW_MSP":
                                VER_SW_MSP();
                                break;

                            case "INT_T_REG":
                                INT_T();
                                break;

                            case "INT_T_STATUS":
                                INT_T_STATUS();
                                break;

                            case "BAROM_SNIMAC":
                                BAROM_SNIMAC();
                                break;

                            case "UBAT":
                                UBAT();
                                break;

                            case "IBAT":
                                IBAT();
                                break;

                            case "VZAL":
                                VZAL();
                                break;

                            case "IKL":
                                IKL();
                                break;

                            case "IKL_EXT":
                                IKL_EXT();
                                break;

                            case "VCC":
                                VCC();
                                break;

                            case "E33_MIN":
                            case "E33_MAX":
                                E33();
                                break;

                            case "UCC_CTS_MIN":
                            case "UCC_CTS_MAX":
                                UCC_CTS();
                                break;

                            case "I_CTS0":
                                I_CTS0();
                                break;

                            case "I_CTS1":
                                I_CTS1();
                                break;

                            case "UCC_U+_MIN":
                            case "UCC_U+_MAX":
                                UCC_U_plus();
                                break;

                            case "I_U+0":
                                I_U_plus_0();
                                break;

                            case "I_U+1":
                                I_U_plus_1();
                                break;

                            case "EXT_PWR":
                                EXT_PWR();
                                break;

                            case "DO1_1":
                            case "DO2_1":
                            case "DO3_1":
                            case "DO4_1":
                                DO14_1();
                                break;

                            case "DO1_0":
                            case "DO2_0":
                            case "DO3_0":
                            case "DO4_0":
                                DO14_0();
                                break;

                            case "DI14_1":
                                DI14_1();
                                break;

                            case "DI14_0":
                                DI14_0();
                                break;

                            case "DI1_VF":
                            case "DI2_VF":
                                DI12_VF();
                                break;

                            case "DI1_NF":
                            case "DI2_NF":
                                DI12_NF();
                                break;

                            case "Iz_10":
                            case "Iz_1Wire_MIN":
                            case "Iz_1Wire_MAX":
                                Iz_10_1Wire();
                                break;

                            case "U_1Wire_MIN":
                            case "U_1Wire_MAX":
                                U_1Wire();
                                break;

                            case "KOM1_RK1_9600":
                                KOM1_RK1();
                                break;

                            // Both KOM1 baud-rate names call the same routine with no argument, so
                            // the routine itself decides what it stores.
                            case "KOM1_RK1_115200":
                                KOM1_RK1();
                                break;

                            case "KOM2_RK2_9600":
                            case "KOM2_RK2_115200":
                                KOM2_RK2();
                                break;

                            case "KOM0_RS232_9600":
                            case "KOM0_RS232_115200":
                                KOM0_RS232();
                                break;

                            case "KOM0_RS232_9600_OPTO":
                                KOM0_RS232_9600_OPTO();
                                break;

                            case "KOM0_RS485_2400":
                                // Only the RS485 tests get the row name and baud rate as
                                // arguments, so one routine serves all three speeds.
                                KOM0_485(test, 2400);
                                break;

                            case "KOM0_RS485_9600":
                                KOM0_485(test, 9600);
                                break;

                            case "KOM0_RS485_57600":
                                KOM0_485(test, 57600);
                                break;

                            case "KOM_TxD0_M_9600":
                            case "KOM_TxD0_M_115200":
                            case "KOM_RxD0_M_9600":
                            case "KOM_RxD0_M_115200":
                                KOM_TxRxD0_M();
                                break;

                            case "ON_MODEM":
                            case "ZAP_MENIC":
                                ON_MODEM_ZAP_MENIC();
                                break;

                            case "/ZAP_IB":
                                ZAP_IB();
                                break;

                            case "U_/ZAP_IB":
                                U_ZAP_IB();
                                break;

                            case "PT1000_KOR_MIN":
                            case "PT1000_KOR_MAX":
                            case "PTLAK_KOR_UP_MIN":
                            case "PTLAK_KOR_UP_MAX":
                            case "PTLAK_KOR_UT_MIN":
                            case "PTLAK_KOR_UT_MAX":
                            case "PT1000_MIN":
                            case "PT1000_MAX":
                            case "PTLAK_MIN":
                            case "PTLAK_MAX":
                            case "PTLAK_TEPL_MIN":
                            case "PTLAK_TEPL_MAX":
                                KOR_PT1000_PTLAK();
                                break;

                            case "DEFAULT_PT1000_PTLAK":
                                DEFAULT_PT1000_PTLAK();
                                break;

                            case "AVCC_MIN":
                            case "AVCC_MAX":
                            case "1W_DATA1":
                                AVCC_1W_DATA1();
                                break;

                                #endregion Proudy a napeti
                        }
                    }
                }
                finally
                {
                    // Prikaz pro bezpecne uvolneni pinu MSP
                    ZNastav(3.6, 0); wait.ms(1200); reset_0();
                    Tester_Close(2000);
                }
            }

            #region Testovaci programy

            /// <summary>
            /// Brings the tester to a defined idle state. It sets the DMUX pattern and disconnects
            /// every MUX, waits 100 ms, then connects only MUX5 to VYDAC3 and waits 2 s. It is used
            /// by the cleanup in Parametry and at the start of UBAT, IBAT and VZAL.
            /// </summary>
            private static void reset_0()
            {
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)7, (ushort)4, (ushort)0, (ushort)1);
                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                           Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.OdpojVse, Tester.MUX7.OdpojVse);


                wait.ms(100);

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                       Tester.MUX4.OdpojVse, Tester.MUX5.VYDAC3, Tester.MUX6.OdpojVse, Tester.MUX7.OdpojVse);
                wait.ms(2000);
            }

            /// <summary>
            /// Prepares a Modbus exchange. Both adapters go to 38400 Bd, the supply to 3.6/0, and
            /// the lines are routed for communication. It does not wait, so callers rely on their
            /// own retry loops or delays before the first frame.
            /// </summary>
            private static void NastavKomunikaci()
            {
                usbC0.SetBaud(38400);
                usbC1.SetBaud(38400);
                ZNastav(3.6, 0);

                MUXNastav(Tester.MUX0.ProudovaSmycka5, Tester.MUX1.Mer_UKL, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                                                      Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA3V, Tester.MUX7.ProudovaSmycka5);

                DMUXNastav((ushort)0, (ushort)0,
                           (ushort)7, (ushort)7,
                           (ushort)7, (ushort)4,
                           (ushort)0, (ushort)0);
            }

            /// <summary>
            /// Flashes the test firmware into the MSP430 and then runs the RTC correction. Only
            /// "OK" is stored; a failure shows up as an exception from the called routines.
            /// </summary>
            private static void RTC()
            {
                string name = "RTC";

                // The firmware path is the PATH cell of the current grid row (frm.idRowGrid)
                // appended to the application folder. The BSL password file is expected in the
                // same folder.
                string nf = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string inf = Application.StartupPath + "\\BSLPassword.txt";
                Int16 MispCorrection = short.MinValue;
                NastavKomunikaci();


                MonitorPrint("\r\nNahrání testovacího programu do MSP430");

                // The returned path, not the one built above, is the file handed to the
                // programmer.
                nf = Sehraj_DCO_MSP_souborFW_GUI(usbC0, AdrModul, nf);
                USBFlashPro430.Run(new object[] { "ProgMSP", nf, inf, MspListIndex, true, false });

                // The programmer's report is printed before the stop query, so the operator sees
                // the flashing result before deciding whether to continue.
                MonitorPrint(USBFlashPro430.report);
                //---------  DOTAZ STOP TEST -------------
                frm.DotazStopTest();
                //---------------------
                KorekceRTC(out MispCorrection);
                frm.Uloz_do_table(name, "OK");
            }

            private static void RTC_10s()
            {
                string name = "RTC_10s_MIN";

                NastavKomunikaci();
                // The period is rounded to 5 decimals, e.g. 10.0000374 becomes 10.00004, and
                // stored under both limit names.
                double rtc10s = Math.Round(Mer10s_periodu(), 5);

                frm.Uloz_do_table(name, rtc10s.ToString(), 10);
                frm.Uloz_do_table("RTC_10s_MAX", rtc10s.ToString(), 10);
            }

            private static void LOAD_MSP()
            {
                string name = "LOAD_MSP";

                string nf = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                string inf = Application.StartupPath + "\\BSLPassword.txt";

                NastavKomunikaci();

                nf = Sehraj_DCO_MSP_souborFW_GUI(usbC0, AdrModul, nf);
                USBFlashPro430.Run(new object[] { "ProgMSP", nf, inf, MspListIndex, true, false });

                MonitorPrint(USBFlashPro430.report);
                frm.Uloz_do_table(name, "OK");
            }

            /// <summary>
            /// Burns the MSP430 protection fuse only when USBFlashPro430.BlowFuseTest returns
            /// false. Otherwise it just stores "OK".
            /// </summary>
            private static void BlowFuse()
            {
                string name = "BlowFuse";

                if (!USBFlashPro430.BlowFuseTest())
                {
                    // Confirmation is asked only when the TESTUJ column is visible. With it
                    // hidden, the fuse is burned without a prompt.
                    if (frm.grid.Columns["TESTUJ"].Visible)
                    {
                        string text = "Je odstartována procedura 'Spálení ochranné pojistky' (pojistku již nelze obnovit)!!!\r\n";
                        text += "Po vypálení pojistky, nelze do mikroprocesoru rady MSP430\r\n";
                        text += "přistupovat přes rozhraní (JTAG).\r\n\r\n";
                        text += "Chcete opravdu pokračovat ?\r\n\r\n";

                        DialogResult dr = MessageBox.Show(text, "Upozornění", MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);
                        if (dr == DialogResult.Yes)
                            dr = MessageBox.Show("Jste si opravdu jisti ? ", "Upozornění", MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Warning);

                        // Only Yes followed by Yes continues. A No at the first prompt skips the
                        // second and reaches this throw, and a No at the second prompt does too.
                        if (dr == DialogResult.No)
                            throw new Exception("fce USBFlashPro430.AutoProgMSP(Volba užívatele pojistku nepálit)");
                    }

                    USBFlashPro430.Run("BlowFuse");
                    MonitorPrint(USBFlashPro430.report);
                }

                frm.Uloz_do_table(name, "OK");
            }

            private static void RTC_REG()
            {
                string name = "RTC_REG";
                long reg;

                NastavKomunikaci();

                // Up to five read attempts of register 6, 300 ms apart. The fifth failure throws.
                // StopTest ends the loop without a read, and the rest of the method still runs.
                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 6, 1, 1); break; }
                    catch (Exception) { if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); }
                }

                // Password initialisation comes before the factory-section writes that follow.
                MODBUS.Modbus.InicHeselMsp(usbC0, 119, AdrModul, 2);

                //---------  DOTAZ STOP TEST -------------
                frm.DotazStopTest();
                //---------------------

                MODBUS.Modbus.ZapisRegModbus(usbC0, Convert.ToInt64(frm.txtVyrC.Text), 119, AdrModul, 2, 2, MODBUS.SECTION.Tovarni, 2);

                string s = Hodnota("TYP_MODULU");
                if(!GenDB.DB.IsNumeric(s)) throw new Exception("Parametr TYP_MODULU nenalezen");
                byte TypMod = Convert.ToByte(s);
                // The module type goes into the high byte and HeliosVER_DPS() into the low byte.
                // For example, type 5 and board version 3 give 0x0503 = 1283.
                ushort val = (ushort)((TypMod << 8) + HeliosVER_DPS()); //zapis typu modulu
                MODBUS.Modbus.ZapisRegModbus(usbC0, val, 119, AdrModul, 0, 1, MODBUS.SECTION.Tovarni, 2);
                // The EEPROM write coil is followed by the reset coil. Both delays must stay in
                // place before the read-back below.
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 2);

                wait.ms(300); //nutne po zapisu VYR_C do EEPROM, protoze dale je zapis do EEPROM RAM (MSP kompletni reset)
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);

                wait.ms(300); //po resetu cekame 300ms, jinak priklad MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 2096, 9, false, 2);

                MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 2, 2, 2);
                uint vyrC_dps = Convert.ToUInt32(reg);
                // Reads back two registers from address 2 and compares them with the production
                // number in txtVyrC. A mismatch throws, with the value shown as 10 digits.
                if (!vyrC_dps.Equals(Convert.ToUInt32(frm.txtVyrC.Text))) throw new Exception("VYR_C DPS(" + vyrC_dps.ToString("0000000000") + ")");

                MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 6, 1, 2);
                // Register 6 is stored as a signed 16-bit value, so a raw 0xFFFF is shown as -1.
                frm.Uloz_do_table(name, ((short)reg).ToString());

                name = "TYP_MODULU";
                MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 0, 1, 2);
                // Only the high byte of register 0 is compared with the requested type. The low
                // byte written above is not checked.
                byte TypModCtenyZDPS = (byte)(reg >> 8);
                if (!TypModCtenyZDPS.Equals(TypMod)) throw new Exception("Vyčtená hodnota TYP_MODULU=" + TypModCtenyZDPS.ToString() + ", se neshoduje s požadovanou");
                frm.Uloz_do_table(name, TypModCtenyZDPS.ToString());
            }

            private static void RTC_STATUS()
            {
                string name = "RTC_STATUS";
                string err_n = "ERR";
                long reg = Int64.MinValue;

                NastavKomunikaci();

                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 60, 1, 1); break; }
                    catch (Exception) { if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); }
                }


                // Only bit 1 of the low byte of register 60 is checked. If StopTest ends the retry
                // loop early, reg is still Int64.MinValue and nothing is stored.
                if (reg == Int64.MinValue) return;
                if ((((byte)reg) & 2) == 0) err_n = "OK";

                frm.Uloz_do_table(name, err_n);
            }

            private static void VER_SW_MSP()
            {
                string name = "VER_SW_MSP";
                byte[] reg = new byte[2];

                NastavKomunikaci();

                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 1, 1, false, 1); break; }
                    catch (Exception) { if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); }
                }

                // The two bytes become major.minor with a two-digit minor, e.g. {3, 7} gives
                // "3.07". If StopTest stops the loop before any read, the zero-filled array yields
                // "0.00".
                frm.Uloz_do_table(name, string.Format("{0}.{1:00}", reg[0], reg[1]));
            }

            /// <summary>
            /// Stores the number returned by OffsetInt_T for the module, with 119 passed as in the
            /// other calls here.
            /// </summary>
            private static void INT_T()
            {
                string name = "INT_T_REG";

                NastavKomunikaci();
                frm.Uloz_do_table(name, OffsetInt_T(usbC0, AdrModul, 119).ToString());
            }

            private static void INT_T_STATUS()
            {
                string name = "INT_T_STATUS";
                string err_n = "ERR";
                long reg = Int64.MinValue;

                NastavKomunikaci();

                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 60, 1, 1); break; }
                    catch (Exception) { if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); }
                }

                if (reg == Int64.MinValue) return;
                // Same retry and early-return rule as RTC_STATUS, but the result tests the
                // BYT.BIT2 mask of the low byte instead of value 2.
                if ((((byte)reg) & BYT.BIT2) == 0) err_n = "OK";

                frm.Uloz_do_table(name, err_n);
            }

            /// <summary>
            /// Checks the barometric sensor through the module. The first failing step fixes the
            /// text inside "ERR(...)", and later steps run only while no problem is recorded.
            /// </summary>
            private static void BAROM_SNIMAC()
            {
                string name = "BAROM_SNIMAC";
                long reg;
                ushort[] RomNumber = new ushort[8];
                string problem = string.Empty;

                NastavKomunikaci();

                for (int i = 0; i < 5; i++)
                {
                    if (frm.StopTest) break;
                    try
                    { MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 6, 1, 1); break; }
                    catch (Exception) { if (i == 4) throw new Exception("MSP na usbC0 nekomunikuje"); wait.ms(300); }
                }

                // Writes 0 to two factory registers at 17 and 288 to service register 44. They are
                // then committed to EEPROM, and the module is reset so the values take effect.
                MODBUS.Modbus.ZapisRegModbus(usbC0, 0, 119, AdrModul, 17, 2, MODBUS.SECTION.Tovarni, 2);
                MODBUS.Modbus.ZapisRegModbus(usbC0, 288, 119, AdrModul, 44, 1, MODBUS.SECTION.Servisni, 1);
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.WriteEEPROM, true, 2);

                wait.ms(300); //nutne po zapisu VYR_C do EEPROM, protoze dale je zapis do EEPROM RAM (MSP kompletni reset)
                MODBUS.Modbus.FSCoilModbus(usbC0, AdrModul, MODBUS.CA.Reset_nacti_koef_MS, true, 2);
                wait.ms(500); //po resetu cekame 500ms, jinak priklad MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 2096, 9, false, 2);

                MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 17, 2, 2);
                // Register 17 must read back as the 0 written above, and register 2096 must equal
                // 0x0132.
                if (!reg.Equals(0L)) problem = "reg!=0";
                if (string.IsNullOrEmpty(problem))
                {
                    MODBUS.Modbus.CtiRegModbus(usbC0, out reg, AdrModul, 2096, 1, 2);
                    if (!reg.Equals(0x0132L)) problem = "reg!=0x132";
                }
                if (string.IsNullOrEmpty(problem))
                {
                    //35 48 52 48 00 0192 144 128 3 71 2 0 98
                    bool AroreAbyly_pole = true;

                    byte[] fsvalues;
                    // Nine registers from 2096 are read as raw bytes. The first register (bytes
                    // 0-1) is the one already checked against 0x0132.
                    MODBUS.Modbus.CtiRegModbus(usbC0, out fsvalues, AdrModul, 2096, 9, false, 2);

                    // Bytes 2..17 become eight 16-bit words: i runs 2, 4, ..., 16 while j runs
                    // 0..7.
                    for (Int32 i = 2, j = 0; i < 18; i += 2, j++)
                    {
                        RomNumber[j] = (ushort)Myarray.MyArray.BuffToLong(fsvalues, i, 2);
                        if (!RomNumber[j].Equals((ushort)0)) AroreAbyly_pole = false;
                    }

                    // An all-zero block is reported separately, before the CRC4 check runs.
                    problem = AroreAbyly_pole ? "nulovePoleCrc4" : string.Empty;
                }
                // CRC4 runs only when no earlier step failed, so the result is "OK" or a single
                // reason such as "ERR(crc4)".
                if (string.IsNullOrEmpty(problem)) problem = Testy.CRC4(RomNumber) ? string.Empty : "crc4";

                frm.Uloz_do_table(name, string.IsNullOrEmpty(problem) ? "OK" : "ERR(" + problem + ")");
            }

            private static void UBAT()
            {
                string name = "UBAT";

                reset_0();
                ZNastav(0, 0);

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                           Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA3V, Tester.MUX7.VZALOHA7V);
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)7, (ushort)7, (ushort)0, (ushort)1);
                // VlozZalBat is called with the row name and 3 right after the meter is set to
                // voltage. The averaged reading then comes from CtiPrumer with the parameters
                // shown.
                MNastav(Tester.MERVST.MereniNap, 0); VlozZalBat("UBAT", 3); //vlozena zalozka bat kvuli kontrole napajeciho udaje - popiska UBAT

                double Realne = 0;
                CtiPrumer(name, out Realne, 3, 100, 2000, 1000);
                frm.Uloz_do_table(name, Realne.ToString(), 3);
            }

            private static void IBAT()
            {
                string name = "IBAT";

                reset_0();
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                           Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA3V, Tester.MUX7.KanalBAT);
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)7, (ushort)7, (ushort)1, (ushort)1);
                MNastav(Tester.MERVST.MereniMiliA, 7);
                wait.ms(2000);

                double Realne = 0;
                CtiMin(out Realne, 100, 3000);
                // The minimum reading is divided by 44 before storing; e.g. 88 is stored as 2.
                Realne = (Realne / 44);
                frm.Uloz_do_table(name, Realne.ToString(), 3);
            }

            private static void VZAL()
            {
                string name = "VZAL";

                reset_0();
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.VZALOHA3V, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                            Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA3V, Tester.MUX7.OdpojVse);
                DMUXNastav((ushort)7, (ushort)2, (ushort)7, (ushort)7,
                           (ushort)7, (ushort)7, (ushort)0, (ushort)7);
                MNastav(Tester.MERVST.MereniNap, 0);

                double Realne = 0;
                // Unlike UBAT and IBAT, the value comes from CekejNaHodnotu rather than an average
                // or a minimum.
                CekejNaHodnotu(name, out Realne, 3, 200, 2000, 1000);
                frm.Uloz_do_table(name, Realne.ToString(), 3);
            }

            /// <summary>
            /// proudovy odber VSEHO ZOVU
            /// </summary>
            private static void IKL()
            {
                string name = "IKL";

                ZNastav(3.6, 0);

                MNastav(Tester.MERVST.MereniMaleI, 0);
                // The DS2756 preparation and NastavKomunikaci each re-route the MUXes. The final
                // MUXNastav below therefore sets the routing that is in effect during the
                // measurement.
                Uspor_mod_DS2756();
                OdblokujDeskuDS2756();
                NastavKomunikaci();

                // The analog configuration is sent after NastavKomunikaci has routed the lines and
                // set the baud rate.
                KonfigAnalog(true);

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                       Tester.MUX4.MasterUMEZER1234, Tester.MUX5.OdpojVse, Tester.MUX6.OdpojVse, Tester.MUX7.OdpojVse);
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)4, (ushort)4, (ushort)7, (ushort)7);
                wait.ms(200);

                double Realne = 0;
                // The smallest reading found by CtiMin is stored, with the timing values passed as
                // shown.
                CtiMin(name, out Realne, 3, 120, 3000, 2000);

                frm.Uloz_do_table(name, Realne.ToString(), 3);
            }

            /// <summary>
            /// Does not call reset_0 or NastavKomunikaci. It relies only on its own routing, with
            /// BIN output 1, supply 3.6/10 and a 1 s settle, before taking the minimum reading.
            /// </summary>
            private static void IKL_EXT()
            {
                string name = "IKL_EXT";

                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.OdpojVse, Tester.MUX3.OdpojVse,
                          Tester.MUX4.OdpojVse, Tester.MUX5.OdpojVse, Tester.MUX6.VZALOHA3V, Tester.MUX7.VZALOHA7V);
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)7, (ushort)7, (ushort)0, (ushort)3);
                MNastav(Tester.MERVST.MereniVysokeR, 0);
                BINNastav((ushort)1);
                ZNastav(3.6, 10);
                wait.ms(1000);

                double Realne = 0;
                CtiMin(name, out Realne, 3, 120, 3000, 2000);

                frm.Uloz_do_table(name, Realne.ToString(), 3);
            }

            /// <summary>
            /// Sends six fixed telegrams through SProved in order. Only two replies are checked:
            /// the second and the sixth. Either check throws if its bit is not set, which stops IKL
            /// before any current is measured.
            /// </summary>
            private static void Uspor_mod_DS2756()
            {
                MUXNastav(Tester.MUX0.OdpojVse, Tester.MUX1.OdpojVse, Tester.MUX2.MasterMasterUKLZdroj, Tester.MUX3.MasterMasterUKLZdroj,
                      Tester.MUX4.VYDAC3, Tester.MUX5.VYDAC3, Tester.MUX6.VZALOHA3V, Tester.MUX7.MasterZdrojI);
                DMUXNastav((ushort)7, (ushort)7, (ushort)7, (ushort)7,
                           (ushort)4, (ushort)4, (ushort)0, (ushort)4);

                ushort[] tela_in = { 3, 0x400, 0xCC6C, 0x077C };
                ushort[] p_tela;
                SProved(tela_in, out p_tela);

                ushort[] tela_in1 = { 3, 0x302, 0xCC69, 0x0700 };
                ushort[] p_tela1;
                SProved(tela_in1, out p_tela1);
                // Bit 14 of the third word of the second reply must be 1.
                if (((p_tela1[2] >> 14) & 1) != 1) throw new Exception("fce Uspor_mod_DS2756(LOCK!=1)");

                ushort[] tela_in2 = { 3, 0x400, 0xCC6C, 0x3120 };
                ushort[] p_tela2;
                SProved(tela_in2, out p_tela2);

                ushort[] tela_in3 = { 3, 0x300, 0xCC48, 0x2000 };
                ushort[] p_tela3;
                SProved(tela_in3, out p_tela3);

                ushort[] tela_in4 = { 3, 0x300, 0xCCB8, 0x2000 };
                ushort[] p_tela4;
                SProved(tela_in4, out p_tela4);


                ushort[] tela_in5 = { 3, 0x302, 0xCC69, 0x3100 };
                ushort[] p_tela5;
                SProved(tela_in5, out p_tela5);
                // Bit 13 of the third word of the last reply must be 1.
                if (((p_tela5[2] >> 13) & 1) != 1) throw new Exception("fce Uspor_mod_DS2756(PMOD!=1)");
            }

            #endregion
        }
    }
}
