/*
 * Runs a batch of factory test steps on one unit. Parametry takes rows from the grid's table,
 * skips names that are empty or already have a value from Namereno, and passes each remaining
 * PARAMETR name through a switch to a step method. Several names share one method, which stores
 * all of them. Each step sets up the tester with MUXNastav, DMUXNastav, MNastav, ZNastav and
 * BINNastav, exchanges commands with the unit over usbC0 through Pelmelio, and writes its results
 * with frm.Uloz_do_table. NastavKomunikaci is the common way into a state where the unit answers,
 * and Vyp_nap is the common reset between retries. The tester and usbC0 are opened once before the
 * loop, and Tester_Close runs in a finally block.
 */
using System;
using System.Linq;
using System.Threading;
using System.Data;
using System.Windows.Forms;
using GenDB;
using PELMELIO;
using Telves.Comms.Core.Enums;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoDatcomR_d_zakladni
        {
            public static void Parametry()
            {
                // The grid is bound to a DataTable. ReplaceFW receives it by ref, so the rows
                // below are selected from whatever table it leaves in dt.
                DataTable dt = (DataTable)frm.grid.DataSource;
                ReplaceFW(ref dt);
                try
                {
                    // With the TESTUJ column visible, only rows whose TESTUJ equals 1 run. When
                    // the column is hidden, the filter is an empty string, which makes
                    // DataTable.Select return every row.
                    DataRow[] drs = dt.Select(frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    if (drs == null || drs.Length.Equals(0)) return;

                    // The tester and the usbC0 port are opened only after the row check, so an
                    // empty selection opens neither. Every step method below expects both to be
                    // open for the rest of the batch.
                    Tester_Open("PPZ254", 10);
                    usbC0.Open_Desc("PPZ148C0", 38400);

                    foreach (DataRow dr in drs)
                    {
                        // A row runs its step only while Namereno(Param) returns an empty string.
                        // Rows with an empty PARAMETR are skipped as well.
                        string Param = dr["PARAMETR"].ToString();
                        if (string.IsNullOrEmpty(Param) || !string.IsNullOrEmpty(Namereno(Param)))
                        {
                            continue;
                        }

                        // The grid marker is set for the name that started the step. Steps that
                        // store several names call Blikej_gridem again for each following name.
                        frm.Blikej_gridem(Param);
                        // Names are grouped because one step method measures and stores every name
                        // in its group. Whichever of them comes first among the selected rows
                        // starts that method.
                        switch (Param)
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
                            case "U_BAT_00_BEZ_FW":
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
                            case "U_J50_ON_MIN":
                            case "U_J50_ON_MAX":
                            case "U_J55_ON_MIN":
                            case "U_J55_ON_MAX":
                            case "U_J50_OFF_MIN":
                            case "U_J50_OFF_MAX":
                            case "U_J55_OFF_MIN":
                            case "U_J55_OFF_MAX":
                                U_J50_J55_ON_OFF();
                                break;
                            case "U_J51_ON_MIN":
                            case "U_J51_ON_MAX":
                            case "U_J56_ON_MIN":
                            case "U_J56_ON_MAX":
                            case "U_J51_OFF_MIN":
                            case "U_J51_OFF_MAX":
                            case "U_J56_OFF_MIN":
                            case "U_J56_OFF_MAX":
                                U_J51_J56_ON_OFF();
                                break;
                            case "RXD_1":
                            case "RXD_0":
                                RXD_1_0();
                                break;
                            case "DI1":
                                DI1();
                                break;
                            case "I_J48_MIN":
                            case "I_J48_MAX":
                                I_J48();
                                break;
                            case "U_J5_MIN":
                            case "U_J5_MAX":
                                U_J5();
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
                            // A name with no case leaves its row unchanged, and the loop goes on
                            // to the next row.
                            default:
                                break;
                        }
                    }
                }
                finally
                {
                    // Runs after a normal end, after the early return and when any step throws.
                    // The exception still leaves Parametry, so one failing step ends the rest of
                    // the batch.
                    Tester_Close();
                }
            }

            /// <summary>
            /// Switching the supply off also clears the cached date and time in Pelmelio, so the next
            /// connection does not reuse stale device time.
            /// </summary>
            private static void Vyp_nap()
            {
                // Both ZNastav arguments go to 0, unlike the ZNastav(3.6, 0) set by
                // NastavKomunikaci. Any step that talks to the unit after Vyp_nap must therefore
                // call NastavKomunikaci again, as the retry loops below do.
                ZNastav(0, 0);
                MonitorPrint("\r\n=============================\r\nNapájení vypnuto");
                wait.ms(500);
                Pelmelio.ClearDatCasGlobal();
            }

            /// <summary>
            /// Status query 2 returns a byte whose two lowest bits must both be 0. A byte of 0x04
            /// passes, while 0x01, 0x02 or 0x03 throws, ending the calling step and with it the
            /// batch.
            /// </summary>
            private static void TEST_PREP_ON()
            {
                byte stav = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 2u);
                if (!(stav & 3).Equals(0))
                    throw new Exception("Přepínače nejsou v ON");
            }

            /// <summary>
            /// Puts the tester into one fixed routing, measuring mode, output and binary word, then
            /// polls the unit until it answers. Every step that calls it therefore starts from the
            /// same state, whatever the previous step left. Passing true also requires the switch
            /// bits checked by TEST_PREP_ON.
            /// </summary>
            private static void NastavKomunikaci(bool testPrepON)
            {
                MUXNastav(MUX0.U_5OUT, MUX1.U_mikro_opt_2, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.U_BAT_Z_AD);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MNastav(MERVST.DC, (ushort)0);
                ZNastav(3.6, 0);
                // The word 0x00C00 is the base state for communicating steps. OPTO_VIKO writes the
                // same value as 1024 + 2048.
                BINNastav((ushort)0x00C00);

                // zjisteni komunikace
                for (int i = 0; i < repeatCom; i++)
                {
                    // A stop request leaves the loop without an exception, so the method continues
                    // as if the unit had answered. With repeatCom at zero or below, no query is
                    // sent and no error is raised.
                    if (frm.StopTest) break;
                    try
                    {
                        // The reply is discarded; a call that returns without throwing is what
                        // counts as an answer. Earlier failures are retried at once with no pause,
                        // and the last one throws with the original message appended.
                        byte[] ret = Pelmelio.ProtPelmelio(usbC0, PacketGroup.SSP_s_kodovanim_pro_SECS, HESLO_ELG.Prazdne, null, 1000, 1);
                        break;
                    }
                    catch (Exception ex) { if (i.Equals(repeatCom - 1)) throw new Exception("CPU na usbC0 nekomunikuje (" + ex.Message + ")"); }
                }
                // Reached after an answer or after a stop request. A stop therefore still runs the
                // switch check when testPrepON is true.
                if (testPrepON) TEST_PREP_ON();
            }

            /// <summary>
            /// Takes seven readings, drops the lowest and highest, and needs the middle five within
            /// 1e-6 of each other. If the first round misses, it repowers, reconnects and tries
            /// once more. It then clears the time cache, sends SMAZ_P_TYKY, validates the readings,
            /// averages the middle five and sends the ppm correction. korekceRTC stays
            /// short.MinValue if any check throws.
            /// </summary>
            private static void KorekceRTC(out short korekceRTC)
            {
                #region musi ok, nez bude pokracovat, ale kdyz nebude ok, tak se odmeri, i kdyz je prvni nebo druhy odmer nenajde P+/P-
                double min = double.MaxValue;
                double max = double.MinValue;
                double prumer = 0.0;
                double limit = 1e-6;
                double pomoc;
                double[] odmery = new double[7];
                korekceRTC = short.MinValue;
                MonitorPrint("\r\nStart kalibrace RTC");
                // At most two rounds. A round that meets the spread limit breaks out. Otherwise
                // the unit is repowered and the next round starts again with a new reset command
                // and seven new readings. After a failed second round the same repower runs before
                // the checks below throw.
                for (int opak = 0; opak < 2; opak++)
                {
                    // vynulovani 1.sekundy a realna komunikace - nastartuj bezeni RTC v CPU
                    for (int repeat = 0; repeat < repeatCom; repeat++)
                    {
                        frm.DotazStopTest();
                        try
                        {
                            // Each reset is followed by 3 s before the readings start. A failed
                            // send is retried after 300 ms, and the last failure is rethrown
                            // unchanged.
                            Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.VYNUL_P_SEKUNDU);
                            wait.ms(3000);
                        }
                        catch (Exception) { if (repeat.Equals(repeatCom - 1)) throw; Thread.Sleep(300); continue; }
                        break;
                    }


                    // ziskej odmery
                    for (int i = 0; i < odmery.Length; i++)
                    {
                        frm.DotazStopTest();
                        // Each Citac reading is halved before use and printed as seconds. The
                        // second round overwrites the same array.
                        odmery[i] = Citac(4, false) / 2;
                        MonitorPrint("\r\n" + (i + 1).ToString() + ". změřená hodnota=" + odmery[i].ToString() + "s");
                    }
                    // After an ascending sort, indexes 1 and 5 hold the second smallest and second
                    // largest values, so one outlier at each end is ignored. Example: sorted
                    // readings 0.9999860, 0.9999871, 0.9999872, 0.9999873, 0.9999874, 0.9999875,
                    // 0.9999900 give min 0.9999871 and max 0.9999875. That is a spread of 0.4e-6,
                    // which passes.
                    Array.Sort(odmery);

                    min = odmery[1];
                    max = odmery[odmery.Length - 2];

                    if (max - min <= limit)
                    {
                        break;
                    }
                    else
                    {
                        Vyp_nap();
                        NastavKomunikaci(false);
                    }

                }

                {
                    // These two calls run after either round outcome and before any check. The
                    // cache and SMAZ_P_TYKY are therefore handled even when a check below throws.
                    Pelmelio.ClearDatCasGlobal();
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SMAZ_P_TYKY);
                    // An exact 0.0 at index 1 after sorting means at least two of the seven
                    // readings were 0.
                    if (min.Equals(0.0))
                    {
                        MonitorPrint("\r\nNezískáno 5 úspěšných odměrů");
                        throw new Exception("\r\nNezískáno 5 úspěšných odměrů");
                    }
                    // A zero or negative bound is rejected here, before the spread is tested
                    // again.
                    if (max <= 0.0 || min <= 0.0)
                    {
                        MonitorPrint("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s" + " ERR");
                        throw new Exception("\r\nMax=" + max.ToString() + "s, Min=" + min.ToString() + "s");
                    }
                    // Same limit as inside the loop, so reaching this with a larger spread means
                    // both rounds missed. The message shows the spread in microseconds.
                    if (max - min > limit)
                    {
                        MonitorPrint("\r\nMax-Min=" + Convert.ToString((max - min) * 1e6) + "us ERR");
                        throw new Exception("\r\nMax-Min=" + Convert.ToString((max - min) * 1e6) + "us a ma byt < 1 us");
                    }

                    #region vypocet a nastaveni 'korekceRTC'
                    prumer = 0.0;
                    // Mean of indexes 1 through 5 only, divided by 5. These are the same readings
                    // that passed the spread test.
                    for (int i = 1; i < (odmery.Length - 1); i++)
                    {
                        prumer += odmery[i];
                    }
                    prumer /= (odmery.Length - 2);

                    // The correction is the deviation from 1 s in ppm, rounded half away from
                    // zero. Example: mean 0.9999873 s gives 12.7, plus 0.5 gives 13.2, and
                    // truncation toward zero gives 13. A mean of 1.0000126 s gives -12.6, minus 0.5
                    // gives -13.1, then -13.
                    pomoc = (1d - prumer) * 1e6;
                    pomoc += ((pomoc < 0) ? (-0.5) : 0.5);
                    korekceRTC = Convert.ToInt16(Math.Truncate(pomoc));
                    // The signed correction is cast to ushort for the command, so a negative value
                    // is sent as its two's complement; for example, -13 becomes 65523.
                    // Convert.ToInt16 above throws OverflowException if the rounded deviation
                    // falls outside the short range.
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SUMMER_TIME, (ushort)korekceRTC);
                    #endregion
                }
                #endregion
            }

            /// <summary>
            /// Takes one averaged reading with both ZNastav arguments at 0 and stores it under
            /// U_BAT_Z. It then checks REED_KONTAKT by driving the binary word to 0x00800, 0x00801
            /// and 0x00800 again, expecting readings above 3.55, below 0.01 and above 3.55 again.
            /// REED_KONTAKT is OK only when all three phases pass.
            /// </summary>
            private static void U_BAT_Z_Reed_kontakt()
            {
                string par = "U_BAT_Z";
                double d = 0;
                bool testorOK = true;
                bool cekat = false;
                int pocetPokusu = 10;

                frm.Blikej_gridem(par);
                BINNastav((ushort)0x00);
                ZNastav(0, 0);
                MUXNastav(MUX0.Vyp, MUX1.U_BAT_Z, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)5, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                wait.ms(500);
                CtiPrumer(out d, 200, 600);

                // Stored with 3 as the third argument, as for most numeric results in this file.
                frm.Uloz_do_table(par, d.ToString(), 3);
                #region reed kontakt
                par = "REED_KONTAKT";
                frm.Blikej_gridem(par);
                BINNastav((ushort)0x00);
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Magnet, MUX6.S4, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)6, (ushort)0, (ushort)0);
                MNastav(MERVST.DC, (ushort)0);
                ZNastav(3.6, 0);
                BINNastav((ushort)0x00800);
                wait.ms(300);
                // Each phase polls up to 10 times, 500 ms apart, so one phase takes at most about
                // 5 s. cekat keeps the last comparison, which is false when all ten readings miss
                // the threshold.
                for (int repeat = 0; repeat < pocetPokusu; repeat++)
                {
                    MCti(out d);
                    if (cekat = d > 3.55) break;
                    wait.ms(500);
                }
                testorOK &= cekat;

                // Once a phase fails, the remaining phases are skipped and the result stays ERR.
                if (testorOK)
                {
                    BINNastav((ushort)0x00801);
                    wait.ms(300);
                    for (int repeat = 0; repeat < pocetPokusu; repeat++)
                    {
                        MCti(out d);
                        if (cekat = d < 0.01) break;
                        wait.ms(500);
                    }
                    testorOK &= cekat;
                }

                if (testorOK)
                {
                    BINNastav((ushort)0x00800);
                    wait.ms(300);
                    for (int repeat = 0; repeat < pocetPokusu; repeat++)
                    {
                        MCti(out d);
                        if (cekat = d > 3.55) break;
                        wait.ms(500);
                    }
                    testorOK &= cekat;
                }
                #endregion
                frm.Uloz_do_table(par, testorOK ? "OK" : "ERR");
            }

            /// <summary>
            /// Writes four image files after a page erase, starts the target, and after 500 ms runs
            /// Vyp_nap. The four PROG rows are each filled from an OK() call on the programmer.
            /// </summary>
            private static void PROG()
            {
                string par = "U_BAT_00_BEZ_FW";
                BINNastav((ushort)0x0900);
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.Vyp, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MNastav(MERVST.DC, (ushort)0);
                ZNastav(3.6, 0);
                wait.ms(500);
                par = "PROG_LOADER";
                frm.Blikej_gridem(par);
                BINNastav((ushort)0x0900);
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.Vyp, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                ZNastav(3.6, 0);
                wait.ms(500);

                // Initialisation and erase run before the four writes. An exception from any
                // programmer call ends the step with nothing stored.
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32GG280F1024", true);
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();
                // The PATH cells of rows frm.idRowGrid through frm.idRowGrid + 3 are appended
                // directly to Application.StartupPath. Each PATH must therefore start with a path
                // separator, and the four rows must stay in this order in the grid. Fewer than
                // three rows after idRowGrid makes the row indexer throw.
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 2].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 3].Cells["PATH"].Value.ToString(), 0xF7000);
                USBFLASHPROEFM.USBFlashProEFM.Run();
                wait.ms(500);
                Vyp_nap();
                frm.Uloz_do_table(par, USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_METROLOG", USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_PARAM", USBFLASHPROEFM.USBFlashProEFM.OK());
            }

            /// <summary>
            /// Reads the system constant block into the shared paramKonst, replacing any earlier
            /// read, and stores its software and loader version strings. No switch check is made on
            /// the way in.
            /// </summary>
            private static void VerSwLoadToshiba()
            {
                string par_VER_SW = "VER_SW";
                NastavKomunikaci(false);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                frm.Uloz_do_table(par_VER_SW, paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD", paramKonst.VerzeLoader);
            }

            /// <summary>
            /// Connects without the switch check and lets TestPrep_pElcor judge both switches
            /// against three reference image names. Each switch result is stored as OK or ERR.
            /// </summary>
            private static void PREP()
            {
                string par = "PREP_S1";
                NastavKomunikaci(false);
                bool prep1OK, prep2OK;
                TestPrep_pElcor(usbC0, out prep1OK, out prep2OK, "Dip_free_90.bmp", "Dip_OFF_90.bmp", "Dip_ON_90.bmp");
                frm.Uloz_do_table(par, prep1OK ? "OK" : "ERR");
                frm.Uloz_do_table("PREP_S2", prep2OK ? "OK" : "ERR");
            }

            /// <summary>
            /// Checks three buttons one after another. A first status read with argument 1 fails
            /// any button whose bit is already in the state its prompt waits for. Each button that
            /// passes is then prompted and polled. A change counts only if a second read 700 ms
            /// later still shows it.
            /// </summary>
            private static void Tlacitka_S3_S4_S5()
            {
                string par = "TL_S4";
                bool tlS4OK = true;
                bool tlS3OK = true;
                bool tlS5OK = true;
                int repeat = 0;

                NastavKomunikaci(true);

                byte rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1u);
                // S4 starts OK unless every bit of OPERACE_EDT_INIC is set, and S3 checks mask 128
                // the same way. S5 must start with mask 8 set, the reverse sense, and its loop
                // waits for that bit to clear.
                tlS4OK &= !(rez_DispInic & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC);
                tlS3OK &= !(rez_DispInic & 128).Equals(128);
                tlS5OK &= (rez_DispInic & 8).Equals(8);

                DB.Zahraj(DB.TypHlasky.Podrz_S4_ENTER);
                if (tlS4OK)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S4 (ESC)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Podrz_S4_ENTER);

                    // Up to 70 polls, each with a 200 ms pause plus the query, so the operator has
                    // at least about 14 s. The countdown drops only after a poll that did not
                    // confirm.
                    repeat = 70;
                    while (repeat > 0)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg", "TL_S4_red.jpg");
                        wait.ms(200);
                        // The loop polls with argument 10, while the first read used 1.
                        rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                        if ((rez_DispInic & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC))
                        {
                            wait.ms(700);
                            rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                            if ((rez_DispInic & OPERACE_EDT_INIC).Equals(OPERACE_EDT_INIC))
                            {
                                DB.Zahraj(DB.TypHlasky.testOK);
                                break;
                            }
                        }
                        repeat--;
                    }
                    // A confirmed press breaks before repeat is decremented, so success on the
                    // last poll leaves repeat at 1. Only a countdown that reaches 0 fails the
                    // button.
                    tlS4OK &= !(repeat.Equals(0));
                }
                frm.Uloz_do_table(par, tlS4OK ? "OK" : "ERR");
                #region S3
                par = "TL_S3";
                frm.Blikej_gridem(par);
                if (tlS3OK)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S3 (ENTER)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Podrz_S4_ENTER);

                    repeat = 70;
                    while (repeat > 0)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S3_4.jpg", "TL_S3_red.jpg");
                        wait.ms(200);
                        rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                        if ((rez_DispInic & 128).Equals(128))
                        {
                            wait.ms(700);
                            rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                            if ((rez_DispInic & 128).Equals(128))
                            {
                                DB.Zahraj(DB.TypHlasky.testOK);
                                break;
                            }
                        }
                        repeat--;
                    }
                    tlS3OK &= !(repeat.Equals(0));
                }
                frm.Uloz_do_table(par, tlS3OK ? "OK" : "ERR");
                #endregion

                #region S5
                par = "TL_S5";
                frm.Blikej_gridem(par);
                if (tlS5OK)
                {
                    frm.textBoxResult.Text = "Podrž stlačené tlačítko S5 (SABOTAZ)";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Podrz_S4_ENTER);

                    repeat = 70;
                    while (repeat > 0)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("TL_S5.jpg", "TL_S5_red.jpg");
                        wait.ms(200);
                        rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                        // The reverse of the S3 and S4 loops: S5 is confirmed when mask 8 reads
                        // clear twice.
                        if (!(rez_DispInic & 8).Equals(8))
                        {
                            wait.ms(700);
                            rez_DispInic = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 10u);
                            if (!(rez_DispInic & 8).Equals(8))
                            {
                                DB.Zahraj(DB.TypHlasky.testOK);
                                break;
                            }
                        }
                        repeat--;
                    }
                    tlS5OK &= !(repeat.Equals(0));
                }
                frm.Uloz_do_table(par, tlS5OK ? "OK" : "ERR");
                #endregion
                // The prompt picture and text are cleared only after all three buttons. An
                // exception during a poll leaves them shown.
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
            }

            /// <summary>
            /// Reads the memory test reply and builds a comma-separated list of failed areas from
            /// bytes 0, 5 and 10, plus byte 15 if the reply has more than 15 bytes. Any nonzero
            /// byte marks its area. Example: byte 5 = 1 and byte 10 = 2 store ERR(SPI
            /// FLASH,INTERNAL FLASH). A reply shorter than 11 bytes throws
            /// IndexOutOfRangeException.
            /// </summary>
            private static void FLASH()
            {
                string par = "FLASH";
                string error = string.Empty;
                NastavKomunikaci(true);
                byte[] ret = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.TEST_PAMETI);
                if (!ret[0].Equals((byte)0x00)) error = "FRAM";
                if (!ret[5].Equals((byte)0x00)) error += (!string.IsNullOrEmpty(error) ? "," : string.Empty) + "SPI FLASH";
                if (!ret[10].Equals((byte)0x00)) error += (!string.IsNullOrEmpty(error) ? "," : string.Empty) + "INTERNAL FLASH";
                if (ret.Length > 15) if (!ret[15].Equals((byte)0x00)) error += (!string.IsNullOrEmpty(error) ? "," : string.Empty) + "RAM";
                frm.Uloz_do_table(par, string.IsNullOrEmpty(error) ? "OK" : "ERR(" + error + ")");
            }

            /// <summary>
            /// Runs Vyp_nap first, so calibration starts from a fresh connection with the switch
            /// check. OK is stored only if KorekceRTC returns. A failed check leaves both rows
            /// unwritten and ends the batch.
            /// </summary>
            private static void RTC()
            {
                string par = "RTC";
                short korekceRTC = short.MinValue;
                Vyp_nap();
                NastavKomunikaci(true);
                KorekceRTC(out korekceRTC);
                frm.Uloz_do_table(par, "OK");
                frm.Uloz_do_table("RTC_KOR", korekceRTC.ToString());
            }

            /// <summary>
            /// Sends START_P_SEKUNDA, waits 6 s, then takes one Citac reading rounded to five
            /// decimals; for example, 10.0000237 becomes 10.00002. If Namereno rejects it against
            /// either limit row, the unit is repowered and measured once more. That second value is
            /// stored without another check.
            /// </summary>
            private static void RTC_10s()
            {
                string par = "RTC_10s_MIN";
                bool testOK = true;
                double odmer = double.NegativeInfinity;
                Vyp_nap();
                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.START_P_SEKUNDA);
                wait.ms(6000);
                odmer = Math.Round(Citac(20, false), 5);
                // SMAZ_P_TYKY follows each reading, as at the end of KorekceRTC.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SMAZ_P_TYKY);
                MonitorPrint("\r\nHodnota 10s=" + odmer.ToString() + "s");
                // Both limit rows are checked with the same value. testOK becomes false when
                // either call returns false.
                testOK &= Namereno(par, odmer, 10);
                testOK &= Namereno("RTC_10s_MAX", odmer, 10);
                if (!testOK)
                {
                    MonitorPrint("\r\nHodnota ERR, měřím znovu");
                    Vyp_nap();
                    NastavKomunikaci(true);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.START_P_SEKUNDA);
                    wait.ms(6000);
                    odmer = Math.Round(Citac(20, false), 5);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.SMAZ_P_TYKY);
                    MonitorPrint("\r\nHodnota 10s=" + odmer.ToString() + "s");
                }

                frm.Uloz_do_table(par, odmer.ToString(), 10);
                frm.Uloz_do_table("RTC_10s_MAX", odmer.ToString(), 10);
            }

            /// <summary>
            /// Fills the manufacturing block with these fields: the board serial from frm.txtVyrC,
            /// the hardware version from HeliosVER_DPS, zero device serial and display, OEM_none,
            /// and periphery value 6. After the write it repowers, reconnects and reads the
            /// constants back. It throws on the first field that differs, so the read-back decides
            /// success.
            /// </summary>
            private static void VyrInfoToshiba()
            {
                VyrobniInformaceFabric vif = new VyrobniInformaceFabric(TYP.HeliosII);

                string par_VER_DPS = "VER_DPS";
                NastavKomunikaci(true);

                vif.VyrobniCisloPristroje = 0;
                vif.Display = 0;
                vif.oem = OEM_Version.OEM_none;
                // Convert.ToUInt32 throws FormatException for text that is not a number and
                // OverflowException for values beyond uint, before anything is sent.
                vif.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                vif.VerzeHW = HeliosVER_DPS();
                vif.Periferie = 6;

                for (int repeat = 0; repeat < repeatCom; repeat++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        Pelmelio.WriteVyrInfo(usbC0, vif, PacketGroup.SSP_s_kodovanim);
                    }
                    catch (Exception ex)
                    {
                        // This one error message stops the retries without throwing, and the
                        // read-back below then decides. Any other error is retried after 1 s, and
                        // the last one is rethrown with its message.
                        if (ex.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)")) break;
                        if (repeat.Equals(repeatCom - 1)) throw new Exception("Toshiba na usbC0 (" + ex.Message + ")");
                        wait.ms(1000);
                        continue;
                    }
                    break;
                }

                // The 1 s pause and power cycle make the read-back come from a fresh connection.
                // paramKonst is overwritten with the values read.
                wait.ms(1000);
                Vyp_nap();
                NastavKomunikaci(false);
                paramKonst = Pelmelio.ReadSYSTEMDATAKONST(usbC0);

                if (!paramKonst.VyrobniCisloPristroje.Equals(vif.VyrobniCisloPristroje))
                    throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(vif.VyrobniCisloDesky))
                    throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky.ToString() + ")");
                if (!paramKonst.VerzeHW.Equals(vif.VerzeHW))
                    throw new Exception("VER_DPS(" + paramKonst.VerzeHW.ToString() + ")");
                if (!paramKonst.display.Equals(vif.Display))
                    throw new Exception("Display(" + paramKonst.display.ToString() + ")");
                if (!paramKonst.oem.Equals(vif.oem))
                    throw new Exception("OEM(" + paramKonst.oem.ToString() + ")");
                if (!paramKonst.Periferie.Equals(vif.Periferie))
                    throw new Exception("Periférie(" + paramKonst.Periferie.ToString() + ")");

                frm.Uloz_do_table(par_VER_DPS, vif.VerzeHW.ToString());
            }

            /// <summary>
            /// Runs four measurements in a row, each reusing the tester state the previous one
            /// left, so the order of the regions matters. U_BAT_Z_00 uses ZNastav(0, 0) and the
            /// IKL_BAT_Z_36 current uses ZNastav(3.6, 0). The IKL_BAT_Z_00 current returns to
            /// ZNastav(0, 0), and U_J11_00 is read with the supply still at zero.
            /// </summary>
            private static void U_BAT_IKL_Z_U_J11()
            {
                #region U_BAT_Z_00=U_BAT_Z_00_MIN=U_BAT_Z_00_MAX
                string par = "U_BAT_Z_00";
                double d = 0;
                BINNastav((ushort)0x00);
                ZNastav(0, 0);
                MUXNastav(MUX0.Vyp, MUX1.U_BAT_Z, MUX2.Vyp, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)5, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MNastav(MERVST.DC, (ushort)0);
                CtiPrumer(out d, 200, 600);
                frm.Uloz_do_table(par, d.ToString(), 3);
                #endregion
                #region IKL_BAT_Z_36_MIN=36_MAX=0_MIN=0_MAX
                par = "IKL_BAT_Z_36_MIN";
                frm.Blikej_gridem(par);
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.I_patek, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)0, (ushort)4, (ushort)0, (ushort)0, (ushort)0, (ushort)1, (ushort)0);
                MNastav(MERVST.U, (ushort)0);
                ZNastav(3.6, 0);
                BINNastav((ushort)0x00800);
                //  nutne cekat na -36°C, do te doby anomalie z -25°C
                wait.ms(3000);
                CtiPrumer(out d, 200, 600);
                // The absolute value of the averaged reading is divided by 470; for example, -0.94
                // becomes 0.002. The same value is stored for the MIN and MAX rows.
                d = (Math.Abs(d) / 470);
                frm.Uloz_do_table(par, d.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_Z_36_MAX", d.ToString(), 3);

                par = "IKL_BAT_Z_00_MIN";
                frm.Blikej_gridem(par);
                BINNastav((ushort)0x00);
                ZNastav(0, 0);
                wait.ms(10 * 1000);                 // cekat na 0°C
                CtiPrumer(out d, 100, 1000);
                // No absolute value is taken here, so a negative reading gives a negative result.
                // The measuring mode from the step above is still in force.
                d /= 470;
                frm.Uloz_do_table(par, d.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_Z_00_MAX", d.ToString(), 3);
                #endregion
                #region U_J11_00 =U_J11_00_MIN =U_J11_00_MAX
                par = "U_J11_00";
                frm.Blikej_gridem(par);
                // Only the routing and measuring mode change. ZNastav is still 0, 0 from the
                // previous region.
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.Vbat, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.Vyp);
                DMUXNastav((ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MNastav(MERVST.DC, (ushort)0);
                CtiPrumer(out d, 200, 600);
                frm.Uloz_do_table(par, d.ToString(), 3);
                #endregion
            }

            /// <summary>
            /// Connects with the switch check, sets binary word 0x0801 and measuring mode U_proud,
            /// and sends the READ_SQL operation up to three times. It then takes the averaged
            /// reading and runs Vyp_nap before storing the value under both limit rows.
            /// </summary>
            private static void IKL_BAT()
            {
                string par = "IKL_BAT_MIN";
                double d = 0;
                NastavKomunikaci(true);
                BINNastav((ushort)0x0801);
                MNastav(MERVST.U_proud, (ushort)0);
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        // OPERACE_READ_SQL is cast to VYROBNI_PRIKAZ. A failed send is not an
                        // error here; it only ends the loop early.
                        Pelmelio.Protokol5Toshiba(usbC0, (VYROBNI_PRIKAZ)OPERACE_READ_SQL);
                    }
                    catch (Exception) { break; }
                }
                // Because Vyp_nap follows, the next step has to reconnect before talking to the
                // unit.
                CtiMinPocetOkIntervalPrumer(par, out d, 3, 100, 10 * 1000, 5);
                Vyp_nap();
                frm.Uloz_do_table(par, d.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_MAX", d.ToString(), 3);
            }

            /// <summary>
            /// One attempt: connects without the switch check, routes the tester and stores
            /// whatever value CekejNaInterval leaves in d under both limit rows.
            /// </summary>
            private static void U_J11()
            {
                string par = "U_J11_MIN";
                double d = 0;
                NastavKomunikaci(false);
                BINNastav((ushort)0x00800);
                DMUXNastav((ushort)0, (ushort)0, (ushort)2, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MUXNastav(MUX0.Vyp, MUX1.Vyp, MUX2.Vbat, MUX3.Vyp, MUX4.Vyp, MUX5.Vyp, MUX6.S4, MUX7.Vyp);
                CekejNaInterval(par, out d, 3, 100, 2000, 300);
                frm.Uloz_do_table(par, d.ToString(), 3);
                frm.Uloz_do_table("U_J11_MAX", d.ToString(), 3);
            }
            //U_J9
            private static void U_J9()
            {
                // Sends the Plombovani command with 0x2800 before routing, then sets binary word
                // 0x0800 and routes with the named constants. One CekejNaInterval reading is
                // stored under both limit rows.
                string min = "U_J9_MIN";
                double hod = 0;
                
                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                BINNastav(0x0800);
                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_U_J11, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J9_MAX", hod.ToString(), 3);
            }
            //U_J17
            private static void U_J17()
            {
                // Up to three attempts, each reconnecting, resending 0x2800 and routing. A true
                // result from CekejNaInterval ends the loop; otherwise the unit is repowered and 1
                // s passes. After three failed attempts the last hod is still stored. No BINNastav
                // call is made, so the word 0x00C00 from NastavKomunikaci stays set.
                string min = "U_J17_MIN";
                double hod = 0;

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_U_J11, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                    if (CekejNaInterval(min, out hod, 3, 100, 4000, 200))
                        break;

                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J17_MAX", hod.ToString(), 3);
            }           

            //U_J81 a U_J80
            private static void U_J81()
            {
                // Unlike U_J80, no Plombovani command is sent before the reading. Otherwise the
                // two steps differ only in the second DMUX value, 7 here and 6 there.
                string min = "U_J81_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_U_J80_J81, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J81_MAX", hod.ToString(), 3);
            }
            private static void U_J80()
            {
                string min = "U_J80_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_U_J80_J81, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J80_MAX", hod.ToString(), 3);
            }

            //Displej
            private static void Displej()
            {
                // Sends STOP, then handles SDA and SCLK in turn by setting the last DMUX value to
                // 5 or 6. Each gets up to two tester period readings, started before KONTROLA_MEZ
                // and read 100 ms later. A period from 3.5 to 4.5 microseconds inclusive is OK.
                // Otherwise the text shows the period; for example, 5.2e-6 stores ERR(perioda=5.2
                // us).
                string param = "SDA";
                double hod = 0.0;
                string vys = "ERR";

                NastavKomunikaci(true);

                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.STOP);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);
                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KONTROLA_MEZ, 00);
                    wait.ms(100);
                    hod = tester.TCti();
                    // vys is reset on each try, so only the last try's text is stored. A pass on
                    // the first try skips the 300 ms wait.
                    vys = "ERR";
                    if (hod >= 3.5E-6 && hod <= 4.5E-6) vys = "OK"; else vys += "(perioda=" + (hod * 1000000.0).ToString("0.##") + " us)";
                    if (vys.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, vys);

                param = "SCLK";
                frm.Blikej_gridem(param);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.KONTROLA_MEZ, 00);
                    wait.ms(100);
                    hod = tester.TCti();
                    vys = "ERR";
                    if (hod >= 3.5E-6 && hod <= 4.5E-6) vys = "OK"; else vys += "(perioda=" + (hod * 1000000.0).ToString("0.##") + " us)";
                    if (vys.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(param, vys);
            }

            //J50 a J55
            private static void U_J50_J55_ON_OFF()
            {
                // Measures four states in a fixed order: J50 ON, J55 ON, J55 OFF, J50 OFF. The
                // Plombovani command is sent once for ON and once for OFF. The J55 OFF reading
                // keeps the J55 routing, and the J50 OFF reading restores the J50 routing.
                // Swapping these blocks would measure with the wrong command or routing.
                string min = "U_J50_ON_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J50_J55, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                // Command value 0x2800 switches the outputs ON, 0 later switches them OFF, as for
                // J51 and J56.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J50_ON_MAX", hod.ToString(), 3);

                min = "U_J55_ON_MIN";
                frm.Blikej_gridem(min);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J50_J55, ID_MUX2_VYP, ID_MUX3_DWN_U_J55, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                // MUX3 switches to its J55 entry and the fourth DMUX value goes to 3. MUX7 also
                // changes here and keeps that setting through the J55 OFF reading.
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J55_ON_MAX", hod.ToString(), 3);

                min = "U_J55_OFF_MIN";
                frm.Blikej_gridem(min);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J55_OFF_MAX", hod.ToString(), 3);

                min = "U_J50_OFF_MIN";
                frm.Blikej_gridem(min);
                // Routing returns to the settings used for the J50 ON reading, including MUX7 and
                // all DMUX values at 0.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J50_J55, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J50_OFF_MAX", hod.ToString(), 3);
            }
            //J51 a J56
            private static void U_J51_J56_ON_OFF()
            {
                // Same four-state order as U_J50_J55_ON_OFF, with the J51 and J56 routing entries:
                // J51 ON, J56 ON, J56 OFF, J51 OFF.
                string min = "U_J51_ON_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                // Command value 0x2800 switches the outputs ON for the two ON readings. 0 later
                // switches them OFF.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x2800);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J51_ON_MAX", hod.ToString(), 3);

                min = "U_J56_ON_MIN";
                frm.Blikej_gridem(min);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_DWN_U_J56, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                // The fourth DMUX value goes to 3 for the J56 path and back to 0 when the J51
                // routing is restored.
                DMUXNastav(0, 0, 0, 3, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J56_ON_MAX", hod.ToString(), 3);

                min = "U_J56_OFF_MIN";
                frm.Blikej_gridem(min);
                // Only the command changes here. The J56 routing from the ON step is kept for the
                // OFF measurement.
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J56_OFF_MAX", hod.ToString(), 3);

                min = "U_J51_OFF_MIN";
                frm.Blikej_gridem(min);
                // Routing is restored to the J51 path used for the first ON measurement.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J51_OFF_MAX", hod.ToString(), 3);
            }
            //RXD
            private static void RXD_1_0()
            {
                // Connects, sets binary word 0x0803 and then ZNastav(3.3, 3.3) after routing. It
                // reads status byte 1 once with MUX4 on its RXD_1 entry and once on RXD_0. No
                // delay separates a routing change from its read.
                string param = "RXD_1";
                int vys;

                NastavKomunikaci(true);
                BINNastav(0x0803);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_RXD_1, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                ZNastav(3.3, 3.3);
                byte data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                // The RXD bit of the status byte is recorded as 1 when set and 0 when clear.
                vys = Convert.ToInt32(!((data & STAV1_RXD).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());

                param = "RXD_0";
                frm.Blikej_gridem(param);
                // Only MUX4 changes between the two reads.
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_RXD_0, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                vys = Convert.ToInt32(!((data & STAV1_RXD).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());
            }
            //DI1
            private static void DI1()
            {
                // Up to three rounds. Each reads the DI1 counter, pulses MUX7 between its gnd and
                // free entries five times for 100 ms each, then reads the counter again. The
                // difference is compared with the grid value from Hodnota. A match stops the
                // rounds; otherwise the unit is repowered and 1 s passes. The last difference is
                // stored either way.
                string parametr = "DI1";
                long sepnuto_ms = 100; //100ms
                long rozepnuto_ms = 100; //100ms
                int test_cnt = 3;
                byte pocet = 0;
                byte getPoints = 0;
                for (int test = 0; test < 3; test++)
                {
                    NastavKomunikaci(true);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);

                    //novy inkrement
                    byte nastavcitac = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ModelCardDI1InputDataParamsOption)[0];

                    for (int i = 0; i < 5; i++)
                    {//forcenuti DI

                        // A stop request breaks only the pulse loop; the counter is still read and
                        // compared.
                        if (frm.StopTest) break;
                        MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.gnd);
                        wait.ms(sepnuto_ms);
                        MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.free);
                        wait.ms(rozepnuto_ms);

                    }


                    for (int i = 0; i < test_cnt; i++)
                    { //vycist pocet inkrementu

                        if (frm.StopTest) break;
                        try
                        {
                            // Up to test_cnt reads, 1 s apart. If every read fails, getPoints
                            // keeps its value from the previous round, or 0 in the first round.
                            getPoints = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.ModelCardDI1InputDataParamsOption)[0];
                            break;
                        }
                        catch (Exception)
                        {
                            if (i.Equals(test_cnt - 1)) break;
                        }
                        wait.ms(1 * 1000);
                    }
                    // The counter is a byte, so the subtraction wraps modulo 256. The expected
                    // number of pulses comes from the grid value for DI1; on a mismatch the unit
                    // is powered off and the sequence repeats, up to 3 times.
                    pocet = (byte)(getPoints - nastavcitac);
                    // Example: a start value of 254 and an end value of 3 give (byte)(3 - 254) =
                    // 5, so five pulses still match an expected 5 across the wrap. Convert.ToByte
                    // throws if the expected value lies outside 0 to 255.
                    if (pocet.Equals(System.Convert.ToByte(Hodnota(parametr)))) break;
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(parametr, pocet.ToString());
            }
            //I_J48
            private static void I_J48()
            {
                // Unlike most steps, this one does not call NastavKomunikaci. Routing, output,
                // binary word and measuring mode are set directly. The averaged minimum reading
                // goes to both limit rows.
                string min = "I_J48_MIN";
                double hod = 0;

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_I_J48, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                // Supply is set and 1 s allowed to settle before the averaged current reading, as
                // for I_J66.
                ZNastav(3.6, 2.8);
                BINNastav(0x0802);
                MNastav(MERVST.TDS5V, 0);
                wait.ms(1000);
                CekejNaIntervalPrumerMin(min, out hod, 3, 100, 4000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("I_J48_MAX", hod.ToString(), 3);
            }
            //U_J5
            private static void U_J5()
            {
                // Routing and measuring mode are given as raw numbers cast to the Tester enums.
                // ZNastav(3.8, 5.0) is set just before one CekejNaIntervalPrumerMin reading, with
                // no NastavKomunikaci and no settle wait.
                string v = "U_J5_MIN";
                double namereno = 0;
                MUXNastav((Tester.MUX0)0x07, (Tester.MUX1)0x07, (Tester.MUX2)0x03, (Tester.MUX3)0x07, (Tester.MUX4)0x07, (Tester.MUX5)0x07, (Tester.MUX6)0x02, (Tester.MUX7)0x07);
                DMUXNastav((ushort)0, (ushort)0, (ushort)1, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0);
                MNastav((Tester.MERVST)1, 0);
                ZNastav(3.8, 5.0);
                CekejNaIntervalPrumerMin(v, out namereno, 3, 2100, 5000, 300);
                frm.Uloz_do_table(v, namereno.ToString(), 3);//U_J5_MIN
                frm.Uloz_do_table("U_J5_MAX", namereno.ToString(), 3);//U_J5_MAX
            }
            //J66
            private static void I_J66()
            {
                // Same sequence as I_J48, with ID_MUX0_PROUD_POWER_DWN1_DUNSPWR in place of
                // ID_MUX0_PROUD_I_J48.
                string min = "I_J66_MIN";
                double hod = 0;

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                ZNastav(3.6, 2.8);
                BINNastav(0x0802);
                MNastav(MERVST.TDS5V, 0);
                wait.ms(1000);
                CekejNaIntervalPrumerMin(min, out hod, 3, 100, 4000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("I_J66_MAX", hod.ToString(), 3);
            }
            //U_J67, U_J69 a U_J70
            private static void U_J67_70_OFF_ON()
            {
                // Measures J67, J69 and J70 first with the Plombovani command at 0, then at
                // 0x4000. Each is selected by setting the sixth DMUX value to 3, 5 or 7. The
                // command is set back to 0 right after the last reading, so the next step does not
                // start with 0x4000 set.
                string min = "U_J67_OFF_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                BINNastav(0x0803);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_DWN_U_J67_69_J70_J71, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                ZNastav(3.6, 2.8);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J67_OFF_MAX", hod.ToString(), 3);

                min = "U_J69_OFF_MIN";
                frm.Blikej_gridem(min);
                // Only the sixth DMUX value changes between J67, J69 and J70. The command and
                // routing stay as set above.
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J69_OFF_MAX", hod.ToString(), 3);

                min = "U_J70_OFF_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J70_OFF_MAX", hod.ToString(), 3);

                min = "U_J67_ON_MIN";
                frm.Blikej_gridem(min);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_DWN_U_J67_69_J70_J71, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 0, 3, 0, 0);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x4000);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J67_ON_MAX", hod.ToString(), 3);

                min = "U_J69_ON_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 5, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J69_ON_MAX", hod.ToString(), 3);

                min = "U_J70_ON_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 7, 0, 0);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, (ushort)0);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J70_ON_MAX", hod.ToString(), 3);
            }

            //J68 a J71
            private static void J68_71_0_1()
            {
                // One status read per routing serves two rows, each stored as 0 or 1: mask 0x10
                // for J68 and the OPERACE_TEST_PRISTROJE bit for J71. The first read uses the _0
                // entries of MUX4 and MUX5, the second their _1 entries.
                string param = "J68_0";
                int vys;

                NastavKomunikaci(true);
                BINNastav(0x0803);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_J68_J71_0, ID_MUX5_J68_J71_0, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                DMUXNastav(0, 0, 0, 0, 7, 4, 0, 0);
                ZNastav(3.3, 3.3);
                byte data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                vys = Convert.ToInt32(!((data & 0x10).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());

                param = "J71_0";
                frm.Blikej_gridem(param);
                // No new read: J71_0 uses the byte read for J68_0.
                vys = Convert.ToInt32(!((data & OPERACE_TEST_PRISTROJE).Equals(0)));
                frm.Uloz_do_table("J71_0", vys.ToString());

                param = "J68_1";
                frm.Blikej_gridem(param);
                MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_J68_J71_1, ID_MUX5_J68_J71_1, ID_MUX6_U_J7, ID_MUX7_U_J81_U_J80);
                data = (byte)Pelmelio.Protokol5Toshiba1(usbC0, 1);
                vys = Convert.ToInt32(!((data & 0x10).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());

                param = "J71_1";
                frm.Blikej_gridem(param);
                vys = Convert.ToInt32(!((data & OPERACE_TEST_PRISTROJE).Equals(0)));
                frm.Uloz_do_table(param, vys.ToString());
            }
            //Teplomer U_J83 a U_J84
            private static void U_J83_J84()
            {
                // Sends the Plombovani command with 0x0800 and routes MUX7 to its J83 and J84
                // entry. It reads J83 with the last DMUX value at 2 and J84 with it at 3, storing
                // each under both limit rows.
                string min = "U_J83_MIN";
                double hod = 0;

                NastavKomunikaci(true);
                Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Plombovani, 0x0800);
                MUXNastav(ID_MUX0_PROUD_U_J9_I_J66, ID_MUX1_UI_JI_J59, ID_MUX2_VYP, ID_MUX3_U_J17, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_U_J83_J84);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);

                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J83_MAX", hod.ToString(), 3);

                min = "U_J84_MIN";
                frm.Blikej_gridem(min);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                CekejNaInterval(min, out hod, 3, 100, 2000, 300);
                frm.Uloz_do_table(min, hod.ToString(), 3);
                frm.Uloz_do_table("U_J84_MAX", hod.ToString(), 3);
            }
            
            //BAT_MODEM_STATUS
            private static void BAT_MODEM_STATUS()
            {
                // Up to three rounds of reconnect, routing and the BATERY command. A first reply
                // byte of 0x01 is OK and ends the rounds; anything else repowers and retries after
                // 1 s. An exception from the command is not caught and ends the batch.
                string param = "BAT_MODEM_STATUS";
                string vys = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    MUXNastav(ID_MUX0_PROUD_POWER_DWN1_DUNSPWR, ID_MUX1_UJ_J51_J56_J69_J70, ID_MUX2_VYP, ID_MUX3_UI_J74_J75_U_J83_BAT_MODEM, ID_MUX4_U_J59, ID_MUX5_UI_J62_J68_U_J51_J56, ID_MUX6_U_J7, ID_MUX7_BAT_BTWR);
                    DMUXNastav(0, 0, 0, 4, 0, 0, 0, 0);

                    byte[] data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.BATERY);
                    if(data[0].Equals(0x01))
                    {
                        vys = "OK";
                        break;
                    }
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, vys);
            }

            //KOMB_PREV_STATUS
            private static void KOMB_PREV_STATUS()
            {
                // Same three-round pattern as BAT_MODEM_STATUS, but with no routing after
                // NastavKomunikaci and the Vyp_VA command. Only a first reply byte of 0x01 stores
                // OK.
                string param = "KOMB_PREV_STATUS";
                string vys = "ERR";

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);

                    byte[] data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Vyp_VA);
                    if (data[0].Equals(0x01))
                    {
                        vys = "OK";
                        break;
                    }
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, vys);
            }
            //OPT_SNIMAC
            private static void OPT_SNIMAC()
            {
                // Up to three rounds. Each reads a counter byte with Misto_pro_kalibraci, sends an
                // eQuery, steps the binary word through a pattern and reads the counter again. The
                // byte difference is compared with the grid value from Hodnota. A mismatch
                // repowers and retries after 1 s, and the last difference is stored.
                string param = "OPT_SNIMAC";
                long wait_time = 400;
                int pokus = 3;
                byte dif = 0;
                byte data = 0;

                for (int i = 0; i < 3; i++)
                {
                    NastavKomunikaci(true);
                    byte tst1 = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Misto_pro_kalibraci)[0];
                    try
                    {
                        // Any exception from this query is swallowed; only the counter difference
                        // decides the result.
                        Pelmelio.ProtPelmelio(usbC0, PacketGroup.eQuery, PELMELIO.HESLO_ELG.Uplne, null, 400, 1);
                    }
                    catch
                    {
                    }
                    // Each word is held for 400 ms. The sequence starts at 0x801, adds BIT6, BIT5
                    // and BIT4 in turn, then removes BIT6 and BIT5, leaving 0x801 with BIT4 set.
                    ushort igbt = 0x801;
                    BINNastav(igbt);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT6);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT5);
                    wait.ms(wait_time);
                    BINNastav(igbt |= BYT.BIT4);
                    wait.ms(wait_time);

                    BINNastav(igbt &= (ushort)~BYT.BIT6);
                    wait.ms(wait_time);
                    BINNastav(igbt &= (ushort)~BYT.BIT5);
                    wait.ms(wait_time);

                    for (int j = 0; j < pokus; j++)
                    {
                        if (frm.StopTest) break;
                        try
                        {
                            // Up to three reads, 1 s apart. If all fail, data keeps its value from
                            // the previous round, or 0 in the first.
                            data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.Misto_pro_kalibraci)[0];
                        }
                        catch (System.Exception)
                        {
                            if (j.Equals(pokus - 1)) break;
                            wait.ms(1000);
                            continue;
                        }
                        break;
                    }
                    // The difference wraps modulo 256; for example, a start of 250 and an end of 2
                    // give 8.
                    dif = (byte)(data - tst1);
                    if (dif.Equals(System.Convert.ToByte(Hodnota(param)))) break;
                    Vyp_nap();
                    wait.ms(1000);
                }
                frm.Uloz_do_table(param, dif.ToString());
            }
        }

        public static partial class picoDatcomR_d_zakladni
        {
            /// <summary>
            /// Up to three rounds. With word 1024 + 2048 (0x0C00, as in NastavKomunikaci), mask 4
            /// of status byte 2 must be clear. With 128 added (0x0C80) it must be set. Each miss
            /// adds to chyba. A round with no misses ends the loop; otherwise the unit is repowered
            /// and 100 ms pass.
            /// </summary>
            private static void OPTO_VIKO()
            {
                string parametr = "OPTO_VIKO";
                int chyba = 0;
                for (int testCount = 0; testCount < 3; testCount++)
                {
                    chyba = 0;
                    NastavKomunikaci(true);
                    MUXNastav(MUX0.la, MUX1.HR_MINUS, MUX2.free, MUX3.free, MUX4.free, MUX5.free, MUX6.cana, MUX7.free);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                    ZNastav(3.6, 0);
                    BINNastav(1024 + 2048);
                    wait.ms(400);
                    byte datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC0, 2);
                    if (!(datovyByte & 4).Equals(0)) chyba++;
                    BINNastav(1024 + 2048 + 128);
                    wait.ms(400);
                    datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC0, 2);
                    if ((datovyByte & 4).Equals(0)) chyba++;
                    if (chyba.Equals(0)) break;
                    Vyp_nap();
                    wait.ms(100);
                }
                // Only the last round's count decides between OK and ERR.
                Testy.frm.Uloz_do_table(parametr, chyba.Equals(0) ? "OK" : "ERR");
            }
        }
    }
}
