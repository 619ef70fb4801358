/*
 * Runs a production test of a board on a tester fixture, driven by the rows of the form's grid.
 * Parametry filters the selected rows, opens the tester and the usbC0 serial link, reads the board
 * version once into verDPS, and sends each parameter name to a routine. Each routine sets the
 * multiplexers, supply and BIN outputs, measures or sends commands to the CPU, and stores its
 * results through frm.Uloz_do_table. NastavKomunikaci powers the board and checks that it answers.
 * Vyp_nap powers it down between steps. verDPS, paramKonst and repeatCom are shared by all
 * routines, and the tester is closed in a finally block whatever happens.
 */
using System;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.DataFabric;
using USBFLASHPROEFM;
using GenDB;
using Telves.Comms.Core.Drivers.PelmelioII;
using PELMELIO;
using Tester;
using Ciselniky;
using OPERACE_TYP = Telves.Comms.Core.Enums.VYROBNI_PRIKAZ;
namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcorLite_d_zakladni
        {
            /// <summary>Bity stavového bajtu přístroje (odpověď Protokol5Toshiba1 na READ_STATUS a PLOMBOVANI).</summary>
            static class STATUSBITS
            {
                /// <summary>
                /// Single-bit masks that are tested against the status byte. The button test
                /// expects OPERACE_EDT_INIC and INVENTURNI to be clear and SABOTAZ to be set at
                /// rest; TEST_PREP_ON requires ERR_MPD and CTR_AND_LED_OFF to be clear.
                /// </summary>
                public const uint ERR_MPD = 0x01, CTR_AND_LED_OFF = 0x02, OPERACE_EDT_INIC = 0x04, INVENTURNI = 0x08, SABOTAZ = 0x10;
            }

            /// <summary>
            /// Entry point that walks the grid's parameter rows in order and runs the routine for
            /// each one. A routine that covers several parameter names stores results for all of
            /// them in one pass.
            /// </summary>
            public static void Parametry()
            {
                // The grid's DataSource is cast straight to DataTable, so the grid must be bound
                // to a DataTable.
                System.Data.DataTable dttest = (System.Data.DataTable)frm.grid.DataSource;
                ReplaceFW(ref dttest);
                try
                {
                    // When the TESTUJ column is visible, only rows with TESTUJ = 1 are taken.
                    // Otherwise the empty filter makes DataTable.Select return every row.
                    System.Data.DataRow[] selRows = dttest.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Nothing selected means nothing to do. Because this return is inside the try,
                    // the finally block still calls Tester_Close.
                    if (selRows == null || selRows.Length.Equals(0)) return;
                    Tester_Open("PPZ254", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);
                    // The board version is read once per run. NastavKomunikaci, PROG,
                    // VyrInfoToshiba and U_BAT_IKL_Z_U_J11 branch on it, with 4 as the dividing
                    // value.
                    verDPS = HeliosVER_DPS();
                    foreach (System.Data.DataRow dr in selRows)
                    {
                        string nametest = dr["PARAMETR"].ToString();
                        // Skips rows with no name and rows for which Namereno returns non-empty
                        // text.
                        if (string.IsNullOrEmpty(nametest) || !string.IsNullOrEmpty(Namereno(nametest))) continue;
                        frm.Blikej_gridem(nametest);
                        // Several names map to one routine because that routine stores each name
                        // of its group. Names with no case here are ignored.
                        switch (nametest)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Tester_identif();
                                break;
                            case "U_BAT_Z":
                            case "REED_KONTAKT":
                                U_BAT_Z_Reed_kontakt();
                                break;
                            case "U_BAT_00_4_BEZ_FW":
                            case "PROG_LOADER":
                            case "PROG_METROLOG":
                            case "PROG_SW":
                            case "PROG_PARAM":
                                PROG();
                                break;
                            case "VER_SW":
                            case "VER_LOAD":
                                VerSwLoadToshiba();
                                break;
                            case "PREP_S1":
                            case "PREP_S2":
                                PREP();
                                break;
                            case "TL_S3":
                            case "TL_S4":
                            case "TL_S5":
                                Tlacitka_S3_S4_S5();
                                break;
                            case "FLASH":
                                FLASH();
                                break;
                            case "RTC":
                            case "RTC_KOR":
                                RTC();
                                break;
                            case "RTC_10s_MIN":
                            case "RTC_10s_MAX":
                                RTC_10s();
                                break;
                            case "VER_DPS":
                                VyrInfoToshiba();
                                break;
                            case "U_BAT_Z_00":
                            case "IKL_BAT_Z_36_MIN":
                            case "IKL_BAT_Z_36_MAX":
                            case "IKL_BAT_Z_00_MIN":
                            case "IKL_BAT_Z_00_MAX":
                            case "U_J11_00":
                            case "U_J11_00_4":
                                U_BAT_IKL_Z_U_J11();
                                break;
                            case "IKL_BAT_MIN":
                            case "IKL_BAT_MAX":
                                IKL_BAT();
                                break;
                            case "U_J11_MIN":
                            case "U_J11_MAX":
                                U_J11();
                                break;
                            case "U_J9_MIN":
                            case "U_J9_MAX":
                                U_J9();
                                break;
                            case "U_J17_MIN":
                            case "U_J17_MAX":
                                U_J17();
                                break;
                            case "U_J81_MIN":
                            case "U_J81_MAX":
                                U_J81();
                                break;
                            case "U_J80_MIN":
                            case "U_J80_MAX":
                                U_J80();
                                break;
                            case "U_J83_MIN":
                            case "U_J83_MAX":
                            case "U_J84_MIN":
                            case "U_J84_MAX":
                                U_J83_J84();
                                break;
                            case "SDA":
                            case "SCLK":
                                Displej();
                                break;
                            case "U_J51_OFF_MIN":
                            case "U_J51_OFF_MAX":
                            case "U_J56_OFF_MIN":
                            case "U_J56_OFF_MAX":
                            case "U_J56_ON_MIN":
                            case "U_J56_ON_MAX":
                            case "U_J51_ON_MIN":
                            case "U_J51_ON_MAX":
                                U_J51_J56_OFF_ON();
                                break;
                            case "I_J66_MIN":
                            case "I_J66_MAX":
                                I_J66();
                                break;
                            case "U_J67_OFF_MIN":
                            case "U_J67_OFF_MAX":
                            case "U_J69_OFF_MIN":
                            case "U_J69_OFF_MAX":
                            case "U_J70_OFF_MIN":
                            case "U_J70_OFF_MAX":
                            case "U_J67_ON_MIN":
                            case "U_J67_ON_MAX":
                            case "U_J68_ON_MIN":
                            case "U_J68_ON_MAX":
                            case "U_J69_ON_MIN":
                            case "U_J69_ON_MAX":
                            case "U_J70_ON_MIN":
                            case "U_J70_ON_MAX":
                                U_J67_70_OFF_ON();
                                break;
                            case "J68_0":
                            case "J71_0":
                            case "J68_1":
                            case "J71_1":
                                J68_71_0_1();
                                break;
                            case "BAT_MODEM_STATUS":
                                BAT_MODEM_STATUS();
                                break;
                            case "KOMB_PREV_STATUS":
                                KOMB_PREV_STATUS();
                                break;
                            case "OPT_SNIMAC":
                                OPT_SNIMAC();
                                break;
                            case "OPTO_VIKO":
                                OPTO_VIKO();
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs on success, on an exception from any routine and on the early return
                    // above, so the tester is released in every case.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Cuts the supply and waits 500 ms so the board fully discharges before the next
            /// power-up, then clears the global date and time held by Pelmelio.
            /// </summary>
            static void Vyp_nap()
            {
                ZNastav(0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(500);
                Pelmelio.ClearDatCasGlobal();
            }
            /// <summary>
            /// Sends command 2 and keeps only the low byte of the reply. The mask ERR_MPD +
            /// CTR_AND_LED_OFF is 0x03, so a reply of 0x02 gives 0x02 &amp; 0x03 = 2, which is not
            /// zero, and the method throws.
            /// </summary>
            static void TEST_PREP_ON()
            {
                byte stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 2u);
                if (!((stav & (STATUSBITS.ERR_MPD + STATUSBITS.CTR_AND_LED_OFF)).Equals(0))) throw new Exception("Přepínače nejsou v ON");
            }
            /// <summary>
            /// Powers the board at 3.6 V and waits until the CPU on usbC0 answers. If testPrepON is
            /// true, it also requires the switches to be ON. Callers use it before any command sent
            /// to the CPU.
            /// </summary>
            static void NastavKomunikaci(bool testPrepON)
            {
                MUXNastav(MUX0.BAT, MUX1.VSTUP, MUX2.OD, MUX3.OD, MUX4.OD, MUX5.OD, MUX6.VSTUP, MUX7.VSTUP);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.OSCILOSKOP, 0);
                ZNastav(3.6, 0);
                // The BIN wiring depends on the board version. Below version 4, BIN0 and BIN2 are
                // switched on. From version 4 on, BIN0 is off and BIN2 and BIN3 are on.
                if(verDPS < 4) BINNastav((ushort)(BIN0.ON + BIN2.ON));
                else BINNastav((ushort)(BIN0.OFF + BIN2.ON + BIN3.ON));
                // Polls up to repeatCom times. The first reply that does not throw ends the loop,
                // and the reply data itself is not used.
                for (int i = 0; i < repeatCom; i++)
                {
                    // A user stop leaves the loop without an exception, so the method goes on as
                    // if the CPU had answered.
                    if (frm.StopTest) { break; }
                    try
                    {
                        byte[] ret = Pelmelio.ProtPelmelio(usbC0, PacketGroup.Cyklicka_data, HESLO_ELG.Prazdne, null, 1000, 1);
                        break;
                    }
                    catch(Exception e)
                    {
                        // Only the last failed attempt throws, with the driver's message wrapped.
                        // Earlier failures are swallowed and retried at once.
                        if (i.Equals(repeatCom - 1)) throw new Exception("CPU na usbC0 nekomunikuje (" + e.Message + ")");
                    }
                }
                if (testPrepON) TEST_PREP_ON();
            }
            /// <summary>
            /// Measures the RTC period while the device is in calibration mode and turns it into a
            /// signed correction in microseconds. The correction is written back to the device and
            /// returned. The method throws if the readings are missing or their spread is over 1
            /// µs.
            /// </summary>
            static void KorekceRTC(out short korekceRTC)
            {
                // dif is 1e-6 s, the largest spread allowed between the trimmed minimum and
                // maximum. min and max start at the extreme double values until they are filled
                // from pole.
                double min = Double.MaxValue, max = Double.MinValue, prumer = 0, dif = 0.000001, Rozdil;
                const int pocet = 7;
                double[] pole = new double[pocet];
                // Stays at Int16.MinValue if the method throws before computing a value.
                korekceRTC = Int16.MinValue;
                MonitorPrint("\r\nStart kalibrace RTC");
                // At most two measuring rounds. A first round with too large a spread power-cycles
                // the board and measures again. The second round's values are used even if its
                // spread is too large too, and the checks below then throw.
                for (int j = 0; j < 2; j++)
                {
                    // The RTC_KALIBRACE command is retried up to repeatCom times with 300 ms
                    // between tries. The last failure is rethrown unchanged. After a success, a 3
                    // s wait lets calibration mode start before counting.
                    for (int i = 0; i < repeatCom; i++)
                    {
                        frm.DotazStopTest();
                        try
                        {
                            Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_KALIBRACE);       //zapnu kalibraci RTC
                            wait.ms(3000);
                        }
                        catch (Exception)
                        {
                            if (i.Equals(repeatCom - 1)) throw;
                            System.Threading.Thread.Sleep(300);
                            continue;
                        }
                        break;
                    }
                    for (int k = 0; k < pole.Length; k++)
                    {
                        frm.DotazStopTest();
                        // Seven samples per round. Each one is half of the Citac(4, false) result.
                        pole[k] = Citac(4, false) / 2;
                        MonitorPrint("\r\n" + (k + 1).ToString() + ". změřená hodnota=" + pole[k].ToString() + "s");
                    }
                    // After sorting, index 1 and index 5 are the second-lowest and second-highest
                    // values. This drops one outlier at each end and keeps five values for the
                    // spread check and the mean.
                    Array.Sort(pole);
                    min = pole[1];
                    max = pole[pole.Length - 2];
                    if (max - min <= dif)
                    {
                        break;
                    }
                    else
                    {
                        // Spread too large: power off and restart communication, without the
                        // switch check, before the second round.
                        Vyp_nap();
                        NastavKomunikaci(false);
                    }
                }
                // Calibration is ended even after two bad rounds, before the checks below can
                // throw.
                Pelmelio.ClearDatCasGlobal();
                Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_UKONCI_KAL);          //vypnu kalibraci RTC
                // A trimmed minimum of exactly 0 means the five kept samples did not all give a
                // value, and the method throws.
                if (min.Equals(0)) { MonitorPrint("\r\nNezískáno 5 úspěšných odměrů"); throw new Exception("\r\nNezískáno 5 úspěšných odměrů"); }
                if ((max <= 0) || (min <= 0)) { MonitorPrint("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s ERR"); throw new Exception("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s"); }
                if (max - min > dif) { MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1000000) + "us ERR"); throw new Exception("\r\nMax-Min=" + Convert.ToString((max - min) * 1000000) + "us a má být < 1 us"); }
                prumer = 0;
                // The mean uses only the five middle samples, indices 1 to 5.
                for (int i = 1; i < pole.Length - 1; i++)
                {
                    prumer += pole[i];
                }
                prumer = prumer / (pole.Length - 2);
                // The deviation from 1 s is scaled to microseconds, then rounded half away from
                // zero by adding or subtracting 0.5 and truncating. A mean of 0.999998 s gives
                // 2.0, then 2.5, stored as 2. A mean of 1.0000034 s gives -3.4, then -3.9, stored
                // as -3.
                Rozdil = (1 - prumer) * 1000000;
                Rozdil = Rozdil < 0 ? Rozdil - 0.5 : Rozdil + 0.5;
                korekceRTC = Convert.ToInt16(Math.Truncate(Rozdil));
                // The signed correction is sent as its 16-bit pattern, so -3 goes out as 0xFFFD.
                Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_ZAPIS_KOREKCE, (UInt16)korekceRTC);
            }
            /// <summary>
            /// First measures U_BAT_Z with the supply at 0 V. Then it checks REED_KONTAKT through
            /// three switch states in a row.
            /// </summary>
            static void U_BAT_Z_Reed_kontakt()
            {
                string testname = "U_BAT_Z";
                double hodnota = 0;
                bool neuspech = true;
                bool ok = false;
                // Each switch state is read up to 10 times, 500 ms apart, so a slow contact has
                // about 5 s to settle.
                int pocetPokusuPrepinace = 10;

                frm.Blikej_gridem(testname);
                //nastavim multiplexor pro cteni
                BINNastav(BIN0.OFF);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OD, MUX1.ZD3, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.VYSTUP_2_8kHz, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                wait.ms(500);
                //cteni
                CtiPrumer(out hodnota, 200, 600);
                // The third argument is passed the same way (3) by every voltage and current
                // reading in this file.
                frm.Uloz_do_table(testname, hodnota.ToString(), 3);

                //Reed kontakt - pro spravnou funkci testu na CPU je nutne HW chyby zametat
                // - pokud CPU nerozpozna sepnuti Reed kontaktu provede random inicializaci CPU
                // - aby se test nezhroutil nechavam mustek SW1 trvale ON
                // - mustek SW1 OFF je trheba propojit samostatnym prepinacem

                testname = "REED_KONTAKT";
                frm.Blikej_gridem(testname);
                BINNastav(BIN0.OFF);
                //nastavim multiplexor pro cteni
                MUXNastav(Tester.MUX0.OD, Tester.MUX1.OD, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.ZD4, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.OD, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.VYSTUP_2_8kHz, DMUX6.OD, DMUX7.OD);
                MNastav(MERVST.OSCILOSKOP, 0);
                ZNastav(3.6, 0.0);
                BINNastav(BIN2.ON);
                wait.ms(300);
                //prvni cteni
                for (int i = 0; i < pocetPokusuPrepinace; i++)
                {
                    MCti(out hodnota);
                    // Phase 1: with BIN2 on, the reading must rise above 3.55.
                    if (ok = (hodnota > 3.55)) break;
                    wait.ms(500);
                }
                // neuspech starts true and stays true only while every phase passes. A phase runs
                // only if all earlier phases passed, and "OK" is stored when it is still true.
                if (neuspech = neuspech && ok)
                {
                    // Phase 2: switching BIN0 on as well must pull the reading below 0.01.
                    BINNastav((ushort)(BIN0.ON + BIN2.ON));
                    wait.ms(300);
                    for (int i = 0; i < pocetPokusuPrepinace; i++)
                    {
                        MCti(out hodnota);
                        if (ok = (hodnota < 0.01)) break;
                        wait.ms(500);
                    }
                    neuspech = neuspech && ok;
                }
                if (neuspech)
                {
                    // Phase 3: going back to BIN2 only must bring the reading above 3.55 again.
                    BINNastav(BIN2.ON);
                    wait.ms(300);
                    for (int i = 0; i < pocetPokusuPrepinace; i++)
                    {
                        MCti(out hodnota);
                        if ((ok = hodnota > 3.55)) break;
                        wait.ms(500);
                    }
                    neuspech = neuspech && ok;
                }
                frm.Uloz_do_table(testname, neuspech ? "OK" : "ERR");
            }

            /// <summary>
            /// Programs the EFM32 CPU through the USB programmer. Four images are written in turn,
            /// and the same pass/fail result is stored for the loader, metrology, software and
            /// parameter rows.
            /// </summary>
            static void PROG()
            {
                //pokud to CPU umi
                string testname = "U_BAT_00_4_BEZ_FW";
                // From board version 4 on, the board is powered first and Test_FW is asked about
                // firmware on the chip. When it returns false, the backup battery voltage is
                // measured before programming.
                if (verDPS >= 4)
                {
                    BINNastav((ushort)(BIN1.ON + BIN2.ON));
                    //nastavim multiplexor pro cteni
                    MUXNastav(Tester.MUX0.OD, Tester.MUX1.OD, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.OD, Tester.MUX7.OD);
                    DMUXNastav(DMUX0.OD, DMUX1.OD, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                    MNastav(MERVST.OSCILOSKOP, 0);
                    ZNastav(3.6, 0);
                    wait.ms(500);

                    if (!USBFlashProEFM.Test_FW("EFM32GG280F1024"))
                    {
                        frm.Blikej_gridem(testname);
                        double hodnota = 0;
                        BINNastav((ushort)(BIN0.OFF));
                        ZNastav(0, 0);
                        MUXNastav(Tester.MUX0.OD, MUX1.ZD3, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                        DMUXNastav(DMUX0.OD, DMUX1.VYSTUP_2_8kHz, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                        //cteni
                        CtiPrumer(out hodnota, 200, 600);
                        frm.Uloz_do_table(testname, hodnota.ToString(), 3);
                        // If Stav rejects the stored battery voltage, the operator is told to
                        // replace the backup battery and programming is not done.
                        if (!Stav(testname)) throw new Exception("Vyměňte záložní baterii");
                    }
                }
                testname = "PROG_LOADER";
                frm.Blikej_gridem(testname);
                BINNastav((ushort)(BIN1.ON + BIN2.ON));
                //nastavim multiplexor pro cteni
                MUXNastav(Tester.MUX0.OD, Tester.MUX1.OD, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.OD, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.OD, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                ZNastav(3.6, 0);
                wait.ms(500);
                //napajeni pres prog adapter
                USBFlashProEFM.Inic("EFM32GG280F1024", true);
                //vymazani vsech stranek
                USBFlashProEFM.ErasePages();
                //programovani: CRC status 
                USBFlashProEFM.Prog_file_s32(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                //programovani: CRC loader 
                USBFlashProEFM.Prog_file_s32(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString());
                //programovani: CRC program 
                USBFlashProEFM.Prog_file_s32(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 2].Cells["PATH"].Value.ToString());
                //programovani: CRC param 
                USBFlashProEFM.Prog_file(System.Windows.Forms.Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 3].Cells["PATH"].Value.ToString(), 0xF7000);
                //zapnuti CPU
                USBFlashProEFM.Run();
                wait.ms(500);
                // The board is started, given 500 ms to run, then powered off. After that, one
                // OK() result fills all four programming rows.
                Vyp_nap();
                frm.Uloz_do_table(testname, USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_METROLOG", USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_PARAM", USBFlashProEFM.OK());
            }

            /// <summary>
            /// One SYSTEMDATAKONST read fills both the software and loader version rows. It also
            /// leaves the data in the shared paramKonst.
            /// </summary>
            static void VerSwLoadToshiba()
            {
                string testname = "VER_SW";
                NastavKomunikaci(false);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                frm.Uloz_do_table(testname, paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD", paramKonst.VerzeLoader);
            }
            /// <summary>
            /// Powers the board without the switch check, because TestPrep_pElcor tests the
            /// switches itself with the three given images. The OFF result goes to PREP_S1 and the
            /// ON result to PREP_S2.
            /// </summary>
            static void PREP()
            {
                string testname = "PREP_S1";
                NastavKomunikaci(false);
                bool PrepOff, PrepOn;
                TestPrep_pElcor(usbC0, out PrepOff, out PrepOn, "Dip_free_90.bmp", "Dip_OFF_90.bmp", "Dip_ON_90.bmp");
                frm.Uloz_do_table(testname, PrepOff ? "OK" : "ERR");
                frm.Uloz_do_table("PREP_S2", PrepOn ? "OK" : "ERR");
            }

            /// <summary>
            /// Checks buttons S4, S3 and S5. The rest state comes from one READ_STATUS reply. The
            /// operator is then asked to hold each button while the PLOMBOVANI status is polled.
            /// </summary>
            static void Tlacitka_S3_S4_S5()
            {
                string testname = "TL_S4";
                bool ok_S3, ok_S4, ok_S5;
                ok_S3 = ok_S4 = ok_S5 = true;
                int pocet = 0;
                // Passing true makes this throw if the switches are not ON, before any button is
                // tested.
                NastavKomunikaci(true);
                byte stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.READ_STATUS);
                // A button whose bit is already in the pressed state at rest is marked ERR and is
                // never prompted. S4 and S3 must read clear at rest. S5 (tamper) must read set.
                ok_S4 = !((stav & STATUSBITS.OPERACE_EDT_INIC).Equals(STATUSBITS.OPERACE_EDT_INIC));
                ok_S3 = !((stav & STATUSBITS.INVENTURNI).Equals(STATUSBITS.INVENTURNI));
                ok_S5 = (stav & STATUSBITS.SABOTAZ).Equals(STATUSBITS.SABOTAZ);
                DB.Zahraj(DB.TypHlasky.Alert);
                if (ok_S4)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S4 (ESC)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Alert);
                    // Up to 70 polls, each with at least 200 ms of wait plus the command time. A
                    // change is accepted only if it is still there 700 ms later. break leaves
                    // pocet at 1 or more, and only running out of polls brings it to 0. For
                    // example, a press confirmed on the first poll leaves pocet at 70, which is
                    // OK.
                    for (pocet = 70; pocet > 0; pocet--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg", "TL_S4_red.jpg");
                        wait.ms(200);
                        stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                        if ((stav & STATUSBITS.OPERACE_EDT_INIC).Equals(STATUSBITS.OPERACE_EDT_INIC))
                        {
                            wait.ms(700);
                            stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                            if ((stav & STATUSBITS.OPERACE_EDT_INIC).Equals(STATUSBITS.OPERACE_EDT_INIC))
                            {
                                DB.Zahraj(DB.TypHlasky.OK);
                                break;
                            }
                        }
                    }
                    // A non-zero pocet means the press was confirmed before the polls ran out.
                    ok_S4 = !pocet.Equals(0);
                }
                frm.Uloz_do_table(testname, ok_S4 ? "OK" : "ERR");

                testname = "TL_S3";
                frm.Blikej_gridem(testname);
                if (ok_S3)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S3 (ENTER)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Alert);
                    // Same polling scheme as S4, but it waits for the INVENTURNI bit to become
                    // set.
                    for (pocet = 70; pocet > 0; pocet--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg", "TL_S3_red.jpg");
                        wait.ms(200);
                        stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                        if ((stav & STATUSBITS.INVENTURNI).Equals(STATUSBITS.INVENTURNI))
                        {
                            wait.ms(700);
                            stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                            if ((stav & STATUSBITS.INVENTURNI).Equals(STATUSBITS.INVENTURNI))
                            {
                                DB.Zahraj(DB.TypHlasky.OK);
                                break;
                            }
                        }
                    }
                    ok_S3 = !pocet.Equals(0);
                }
                frm.Uloz_do_table(testname, ok_S3 ? "OK" : "ERR");

                testname = "TL_S5";
                frm.Blikej_gridem(testname);
                // Same polling scheme, but the wait is reversed: S5 passes when the SABOTAZ bit
                // becomes clear while the button is held.
                if (ok_S5)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S5 (SABOTAZ)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Alert);
                    for (pocet = 70; pocet > 0; pocet--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S5.jpg", "TL_S5_red.jpg");
                        wait.ms(200);
                        stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                        if (!(stav & STATUSBITS.SABOTAZ).Equals(STATUSBITS.SABOTAZ))
                        {
                            wait.ms(700);
                            stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, (UInt16)OPERACE_TYP.PLOMBOVANI);
                            if (!(stav & STATUSBITS.SABOTAZ).Equals(STATUSBITS.SABOTAZ))
                            {
                                DB.Zahraj(DB.TypHlasky.OK);
                                break;
                            }
                        }
                    }
                    ok_S5 = !pocet.Equals(0);
                }
                frm.Uloz_do_table(testname, ok_S5 ? "OK" : "ERR");
                // Clears the prompt so the next test starts with an empty result box.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
            }

            /// <summary>
            /// Runs the device's memory self-test and lists every failed memory in one ERR text.
            /// For example, non-zero bytes at index 0 and at the SPI_FLASH index give "ERR(FRAM,SPI
            /// FLASH)".
            /// </summary>
            static void FLASH()
            {
                string testname = "FLASH";
                string stav = string.Empty;
                NastavKomunikaci(true);
                byte[] ret = Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.TEST_PAMETI);
                if (!ret[0].Equals(0)) stav = "FRAM";
                // Each name after the first gets a comma in front, chosen by whether stav is still
                // empty.
                if (!ret[(int)FLASH_BIT.SPI_FLASH].Equals(0)) stav += Convert.ToString(String.IsNullOrEmpty(stav) ? "" : ",") + "SPI FLASH";
                if (!ret[(int)FLASH_BIT.INT_FLASH].Equals(0)) stav += Convert.ToString(String.IsNullOrEmpty(stav) ? "" : ",") + "INTERNAL FLASH";
                // The RAM byte is read only when the reply is longer than 15 bytes. Shorter
                // replies skip the RAM check.
                if (ret.Length > 15) if (!ret[(int)FLASH_BIT.RAM].Equals(0)) stav += Convert.ToString(String.IsNullOrEmpty(stav) ? "" : ",") + "RAM";
                frm.Uloz_do_table(testname, string.IsNullOrEmpty(stav) ? "OK" : "ERR(" + stav + ")");
            }

            /// <summary>
            /// The board is power-cycled first so calibration starts from a fresh power-up.
            /// KorekceRTC throws on any failure, so "OK" is stored only when a correction was
            /// computed and written.
            /// </summary>
            static void RTC()
            {
                string testname = "RTC";
                short korekceRTC = Int16.MinValue;
                Vyp_nap();
                NastavKomunikaci(true);
                KorekceRTC(out korekceRTC);
                frm.Uloz_do_table(testname, "OK");
                frm.Uloz_do_table("RTC_KOR", korekceRTC.ToString());
            }
            /// <summary>
            /// Starts a 10 s RTC run, waits 6 s, then reads Citac(20, false) rounded to 5 decimals.
            /// If either limit check fails, the whole run is repeated once after a power-cycle. The
            /// repeat's value is stored without checking it again.
            /// </summary>
            static void RTC_10s()
            {
                string testname = "RTC_10s_MIN";
                bool ret2 = true;
                double hodnota = double.NegativeInfinity;
                Vyp_nap();
                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_SPUST_10s);
                wait.ms(6000);
                hodnota = Math.Round(Citac(20, false), 5);
                Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_UKONCI_KAL);          //vypnu kalibraci RTC
                MonitorPrint("\r\nHodnota 10s=" + hodnota.ToString() + "s");
                // &= evaluates both checks, so MIN and MAX are both checked against the same value
                // even after the first one fails.
                ret2 &= Namereno(testname, hodnota, 10);
                ret2 &= Namereno("RTC_10s_MAX", hodnota, 10);
                if (!ret2)
                {
                    MonitorPrint("\r\nHodnota ERR, měřím znovu");
                    Vyp_nap();
                    NastavKomunikaci(true);
                    Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_SPUST_10s);
                    wait.ms(6000);
                    hodnota = Math.Round(Citac(20, false), 5);
                    Pelmelio.Protokol5Toshiba(usbC0, OPERACE_TYP.RTC_UKONCI_KAL);      //vypnu kalibraci RTC
                    MonitorPrint("\r\nHodnota 10s=" + hodnota.ToString() + "s");
                }
                // The same value is stored under both the MIN and MAX names.
                frm.Uloz_do_table(testname, hodnota.ToString(), 10);
                frm.Uloz_do_table("RTC_10s_MAX", hodnota.ToString(), 10);
            }

            /// <summary>
            /// Writes production data to the device, power-cycles it, reads SYSTEMDATAKONST back,
            /// and compares each written field. A mismatch throws, naming the field and the value
            /// read back.
            /// </summary>
            static void VyrInfoToshiba()
            {
                VyrobniInformaceFabric vyr = new VyrobniInformaceFabric(TYP.PROTOCOL_5_NEV);
                string testname = "VER_DPS";
                NastavKomunikaci(true);
                vyr.VyrobniCisloPristroje = 0;
                vyr.Display = (int)DisplayTyp.ŽÁDNÝ;
                vyr.oem = OEM_Version.ŽÁDNÝ;
                // Convert.ToUInt32 throws on a board serial number that is empty or not a number,
                // before anything is sent.
                vyr.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                vyr.VerzeHW = verDPS;
                vyr.Periferie = 6;
                vyr.MainBoardDailyChrg = 408.0f;
                // The write is retried up to repeatCom times, 1 s apart. A failure whose message
                // exactly matches the WriteVyrInfo6A ERROR_SETUP_DATA text ends the retries
                // without an exception. Any other failure throws after the last attempt.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, vyr, PacketGroup.Uprav_stav_displeje);
                        break;
                    }
                    catch (Exception e)
                    {
                        if (e.Message.Equals("fce WriteVyrInfo6A (" + GENERAL_ERRORS.ERROR_SETUP_DATA.ToString() + ")")) { break; }
                        if (i.Equals(repeatCom - 1)) throw new Exception("Toshiba na usbC0 (" + e.Message + ")");
                    }
                    wait.ms(1000);
                }
                wait.ms(1000);
                // The read-back happens after a power-cycle, so the comparison uses the values the
                // device loads at start-up.
                Vyp_nap();
                //ctu data
                NastavKomunikaci(false);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                if (!paramKonst.VyrobniCisloPristroje.Equals(vyr.VyrobniCisloPristroje)) throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(vyr.VyrobniCisloDesky)) throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.VerzeHW.Equals(vyr.VerzeHW)) throw new Exception("VER_DPS(" + paramKonst.VerzeHW.ToString() + ")");
                if (!paramKonst.display.Equals(vyr.Display)) throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(vyr.oem)) throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                if (!paramKonst.Periferie.Equals(vyr.Periferie)) throw new Exception("Periférie(" + paramKonst.Periferie.ToString() + ")");
                // The version stored is verDPS, the value written, which has just matched the
                // read-back.
                frm.Uloz_do_table(testname, vyr.VerzeHW.ToString());
            }

            /// <summary>
            /// Measures, in this order: battery voltage with no supply, supply current at 3.6 V,
            /// supply current at 0 V, and the J11 voltage. Each step depends on the supply and BIN
            /// state left by the step before.
            /// </summary>
            static void U_BAT_IKL_Z_U_J11()
            {
                string testname = "U_BAT_Z_00";
                double hodnota = 0;
                BINNastav(BIN0.OFF);
                ZNastav(0, 0);
                MUXNastav(Tester.MUX0.OD, MUX1.ZD3, Tester.MUX2.OD, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.VYSTUP_2_8kHz, DMUX2.OD, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                MNastav(MERVST.OSCILOSKOP, 0);
                CtiPrumer(out hodnota, 200, 600);
                frm.Uloz_do_table(testname, hodnota.ToString(), 3);

                testname = "IKL_BAT_Z_36_MIN";
                frm.Blikej_gridem(testname);
                //nastavim multiplexor pro cteni z IKL_BAT N
                MUXNastav(Tester.MUX0.OD, Tester.MUX1.OD, Tester.MUX2.ZD4, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.OD, DMUX2.ZESILOVAC_1__X20, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.VYSTUP_ZDROJ_IKL, DMUX7.OD);
                MNastav(MERVST.PRUDOMER, 0);
                ZNastav(3.6, 0);
                BINNastav(BIN2.ON);

                wait.ms(3000);
                CtiPrumer(out hodnota, 200, 600);
                // The current meter reading is made positive and divided by 470. For example,
                // -0.94 gives 0.002.
                hodnota = Math.Abs(hodnota) / 470;
                frm.Uloz_do_table(testname, hodnota.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_Z_36_MAX", hodnota.ToString(), 3);

                testname = "IKL_BAT_Z_00_MIN";
                frm.Blikej_gridem(testname);
                BINNastav(BIN0.OFF);
                ZNastav(0, 0);
                // After the supply is cut there is a 10 s settling wait. This reading uses
                // different CtiPrumer arguments and has no Math.Abs, so a negative reading stays
                // negative after dividing by 470.
                wait.ms(10000);
                CtiPrumer(out hodnota, 100, 1000);
                hodnota = hodnota / 470;
                frm.Uloz_do_table(testname, hodnota.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_Z_00_MAX", hodnota.ToString(), 3);

                // The J11 result goes under U_J11_00 below board version 4 and under U_J11_00_4
                // from version 4 on. The other name gets no value from this method.
                testname = verDPS < 4 ? "U_J11_00" : "U_J11_00_4";
                frm.Blikej_gridem(testname);
                //nastavim multiplexor pro cteni z VSTUP_U_J11
                MUXNastav(Tester.MUX0.OD, Tester.MUX1.OD, Tester.MUX2.ZD3, Tester.MUX3.OD, Tester.MUX4.OD, Tester.MUX5.OD, Tester.MUX6.VSTUP, Tester.MUX7.OD);
                DMUXNastav(DMUX0.OD, DMUX1.OD, DMUX2.VYSTUP_U_J11__RADIC, DMUX3.OD, DMUX4.OD, DMUX5.OD, DMUX6.OD, DMUX7.OD);
                MNastav(MERVST.OSCILOSKOP, 0);
                //cteni
                CtiPrumer(out hodnota, 200, 600);
                frm.Uloz_do_table(testname, hodnota.ToString(), 3);
            }

            /// <summary>
            /// Powers the board, sends the OPERACE_READ_SQL command, then reads through the IKL
            /// current meter with CtiMinPocetOkIntervalPrumer. The board is powered off before the
            /// result is stored under both MIN and MAX.
            /// </summary>
            static void IKL_BAT()
            {
                string testname = "IKL_BAT_MIN";
                double Ires = 0;
                NastavKomunikaci(true);
                //fce pro zapnuti funkce izolovaneho rozhrani
                BINNastav((ushort)(BIN0.ON + BIN2.ON));

                MNastav(MERVST.PRUDOMER_IKL, 0);
                //IKL_BAT
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)OPERACE_READ_SQL);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                CtiMinPocetOkIntervalPrumer(testname, out Ires, 3, 100, 10000, 5);
                Vyp_nap();
                frm.Uloz_do_table(testname, Ires.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_MAX", Ires.ToString(), 3);
            }
        }

    }
}
