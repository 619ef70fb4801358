/*
 * Runs individual production-test steps for one board type, each of which sets the tester's
 * switching and supply (BINNastav, MUXNastav, DMUXNastav, MNastav, ZNastav), drives the device
 * over usbC0 with factory commands through Protokol5Toshiba, takes a measurement and records the
 * result with frm.Uloz_do_table. The steps share state held elsewhere in the partial class: frm,
 * usbC0, repeatCom and paramKonst. KorekceRTC measures the RTC, derives a signed correction in
 * microseconds from a trimmed mean and writes it to the device; RTC is its only caller here. Most
 * measuring steps store one value under both a _MIN and a _MAX row name. Loops call
 * frm.DotazStopTest on each pass.
 */
using System;
using System.Windows.Forms;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_d_zakladni
        {

            /// <summary>
            /// v naměřených sekundach pro RTC
            /// </summary>
            static void KorekceRTC(out short korekceRTC)
            {
                // Min and Max are overwritten on every pass of the outer loop, so afterwards they
                // hold the second-smallest and second-largest readings of the last pass.
                double Min = double.MaxValue;
                double Max = double.MinValue;
                double prumer = 0;
                // The spread between those trimmed extremes must stay within this 1 µs.
                double tolerance = 0.000001;//1us
                double gainCorr;
                // Seven readings per pass; once sorted, the lowest and highest are dropped and
                // five remain.
                double[] citani = new double[7];

                // Gives the out parameter a value up front; it is replaced only after every check
                // below passes.
                korekceRTC = short.MinValue;

                Testy.MonitorPrint("\r\nStart kalibrace RTC");

                // At most two measuring passes. If the first pass's trimmed spread is within
                // tolerance the loop breaks; otherwise a second pass runs, and its readings are
                // used whatever their spread.
                for (int j = 0; j < 2; j++)
                {
                    // Sends STAV_PRECALIB with up to repeatCom attempts, 300 ms apart. A
                    // successful send is followed by a 3 s wait before counting.
                    for (int i = 0; i < repeatCom; i++)
                    {
                        frm.DotazStopTest();
                        try
                        {
                            PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.STAV_PRECALIB);
                            wait.ms(3000);
                        }
                        catch (Exception)
                        {
                            // On the last attempt the exception propagates and the whole
                            // calibration fails.
                            if (i == (repeatCom - 1)) throw;
                            System.Threading.Thread.Sleep(300);
                            continue;
                        }
                        break;
                    }

                    for (int i = 0; i < citani.Length; i++)
                    {
                        frm.DotazStopTest();
                        // Each reading is half of what Citac(4, false) returns and is printed in
                        // seconds.
                        citani[i] = Citac(4, false) / 2;
                        MonitorPrint("\r\n" + (i + 1) + ". změřená hodnota=" + citani[i] + "s");
                    }
                    // Ascending order makes indices 1 and Length-2 the trimmed minimum and
                    // maximum, discarding one outlier at each end.
                    Array.Sort(citani);

                    Min = citani[1];
                    Max = citani[citani.Length - 2];
                    // Example: sorted readings whose index 5 minus index 1 is 0.8e-6 pass and end
                    // the loop; a difference of 1.5e-6 leads to a second pass.
                    if ((Max - Min) <= tolerance) break;

                    // Runs after a failed spread on either pass. Only after the first pass is it
                    // followed by another STAV_PRECALIB and a new set of readings.
                    Vyp_nap();
                    ZNastav(3.6);//RTC borceni prepetim
                }

                // POST_CALIB is sent before the checks below, so it is also sent when one of them
                // throws.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.POST_CALIB);//dam do normalu

                // A zero trimmed minimum is reported as failing to get five successful readings.
                if (Min == 0)
                {
                    MonitorPrint("\r\nNezískano 5 úspěšných odměrů");
                    throw new Exception("\r\nNezískano 5 úspěšných odměrů");
                }

                // Any non-positive trimmed extreme is treated as an invalid measurement.
                if ((Max <= 0) || (Min <= 0))
                {
                    MonitorPrint("\r\nMax=" + Max + "s, Min=" + Min + "s ERR");
                    throw new Exception("\r\nMax=" + Max + "s, Min=" + Min + "s");
                }

                // The spread is checked again because the loop can end after the second pass
                // without it being in tolerance.
                if ((Max - Min) > (tolerance))
                {
                    MonitorPrint("\r\nMax-Min=" + Convert.ToString((Max - Min) * 1000000) + "us ERR");
                    throw new Exception("\r\nMax-Min=" + Convert.ToString((Max - Min) * 1000000) + "us a ma byt < 1 us");
                }

                prumer = 0;
                // Trimmed mean of the five middle readings, indices 1 to 5.
                for (int i = 1; i < (citani.Length - 1); i++)
                {
                    prumer = prumer + citani[i];
                }
                prumer = prumer / (citani.Length - 2);

                // The deviation of the mean from 1 s, expressed in microseconds.
                gainCorr = ((1 - prumer) * 1000000);
                // Adds or subtracts 0.5 depending on sign and truncates, rounding half away from
                // zero before conversion.
                gainCorr = Math.Truncate(gainCorr + ((gainCorr < 0) ? -0.5 : 0.5));

                // Example: mean 0.9999873 gives 12.7, then 13.2 after +0.5, then 13 after
                // truncation. Mean 1.0000042 gives -4.2, then -4.7, then -4. Convert.ToInt16
                // throws OverflowException if the result is outside the short range.
                korekceRTC = Convert.ToInt16(gainCorr);
                // A negative correction is sent as its two's-complement ushort, so -4 goes out as
                // 65532.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.KALIBRACE_RTC_LSB, (ushort)korekceRTC);
                MonitorPrint("\r\nZapsáná korekce " + korekceRTC + " us");
            }

            static void Reed_kontakt()
            {

                // Checks that the measured frequency follows the BIN output: above 1 Hz at 0,
                // below 0.01 Hz at 1, and above 1 Hz again at 0. Each reading is taken 100 ms
                // after switching. OK is the AND of all three, so any miss gives ERR.
                string testName = "REED_KONTAKT";

                double Hz = 0;
                bool OK = true;

                BINNastav(0);//OUT0-1
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.FLOAT, MUX3.FLOAT, MUX4.FLOAT, MUX5.KOMUNIKACE_TX1, MUX6.OUT0, MUX7.FLOAT);
                DMUXNastav(0, 0, 0, 0, 0, 6, 0, 0);
                MNastav(MERVST.Z1_OD_P, 0);

                ZNastav(3.6);
                wait.ms(100);
                MCti(out Hz);
                OK &= Hz > 1;

                BINNastav(1);//OUT0-1
                wait.ms(100);
                MCti(out Hz);
                OK &= Hz < 0.01;

                BINNastav(0);//OUT0-1
                wait.ms(100);
                MCti(out Hz);
                OK &= Hz > 1;

                frm.Uloz_do_table(testName, OK ? "OK" : "ERR");
            }

            static void PROG()
            {

                string testName = "PROG_LOADER";

                // The BIN pattern is set before ZNastav(3.6), so it is already in place when the
                // supply is applied.
                BINNastav((1 << 8));//BOOT0
                ZNastav(3.6);

                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.FLOAT, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.FLOAT, MUX7.FLOAT);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.Z1_OD_P, 0);


                // Initialises the programmer for the named part and erases it. It then writes four
                // files taken from consecutive grid rows starting at frm.idRowGrid: three with
                // Prog_file_s32 and the fourth with Prog_file at the fixed address 0xF8800.
                USBFLASHPROEFM.USBFlashProEFM.Inic("EFM32GG280F1024", true);
                USBFLASHPROEFM.USBFlashProEFM.ErasePages();

                // Each path is Application.StartupPath joined directly to the PATH cell with no
                // separator added. Rows idRowGrid to idRowGrid+3 must exist.
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 1].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file_s32(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 2].Cells["PATH"].Value.ToString());
                USBFLASHPROEFM.USBFlashProEFM.Prog_file(Application.StartupPath + frm.grid.Rows[frm.idRowGrid + 3].Cells["PATH"].Value.ToString(), 0xF8800);

                USBFLASHPROEFM.USBFlashProEFM.Run();

                // One OK() result after Run is stored under all four programming rows.
                frm.Uloz_do_table(testName, USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_METROLOG", USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_SW", USBFLASHPROEFM.USBFlashProEFM.OK());
                frm.Uloz_do_table("PROG_PARAM", USBFLASHPROEFM.USBFlashProEFM.OK());
            }

            static void VerSwLoadToshiba()
            {
                string testName = "VER_SW";

                NastavKomunikaci(false);

                // Fills the shared paramKonst, which VyrInfoToshiba also overwrites and reads.
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                frm.Uloz_do_table(testName, paramKonst.VerzeSW);
                frm.Uloz_do_table("VER_LOAD", paramKonst.VerzeLoader);
            }

            static void PREP()
            {
                string testName = "PREP_S1";

                NastavKomunikaci(false);

                bool S1, S2;

                // Returns one pass/fail flag per row for S1 and S2, using the three bitmap names
                // given.
                TestPrep_pElcor(usbC0, out S1, out S2, "Dip_free_90.bmp", "Dip_OFF_90.bmp", "Dip_ON_90.bmp");

                frm.Uloz_do_table(testName, S1 ? "OK" : "ERR");
                frm.Uloz_do_table("PREP_S2", S2 ? "OK" : "ERR");

            }

            static void FLASH()
            {
                string testName = "FLASH";

                string flashErr = string.Empty;

                NastavKomunikaci(true);

                // The SELF_CHECK reply must have at least 11 bytes. A nonzero byte at offset 0, 5
                // or 10 names a failing memory, and offset 15 is examined only when the reply is
                // longer than 15 bytes.
                byte[] bufferControlCheck = PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SELF_CHECK);

                // Failing names are joined with commas. For example, bytes 0 and 10 nonzero give
                // "ERR(FRAM,INTERNAL FLASH)".
                if (!bufferControlCheck[0].Equals(0)) flashErr = "FRAM";

                if (!bufferControlCheck[5].Equals(0))
                    flashErr += ((!string.IsNullOrEmpty(flashErr)) ? "," : string.Empty) + "SPI FLASH";

                if (!bufferControlCheck[10].Equals(0))
                    flashErr += ((!string.IsNullOrEmpty(flashErr)) ? "," : string.Empty) + "INTERNAL FLASH";

                if (bufferControlCheck.Length > 15)
                    if (!bufferControlCheck[15].Equals(0))
                        flashErr += ((!string.IsNullOrEmpty(flashErr)) ? "," : string.Empty) + "RAM";

                frm.Uloz_do_table(testName, (string.IsNullOrEmpty(flashErr)) ? "OK" : "ERR(" + flashErr + ")");
            }

            static void RTC()
            {

                string testName = "RTC";

                short korekce = short.MinValue;

                NastavKomunikaci(true);

                // KorekceRTC throws on every failed check, so "OK" is stored only after the
                // correction has been written. RTC_KOR holds the signed value in µs.
                KorekceRTC(out korekce);
                frm.Uloz_do_table(testName, "OK");

                frm.Uloz_do_table("RTC_KOR", korekce.ToString());
            }

            static void RTC_10s()
            {
                string testName = "RTC_10s_MIN";

                bool OK = true;

                double data = double.NegativeInfinity;

                // Power is cycled before STAV_10S_CAL. After 6 s the counter result is rounded to
                // 5 decimals, and POST_CALIB then returns the device to its normal state.
                Vyp_nap();
                NastavKomunikaci(true);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.STAV_10S_CAL);
                wait.ms(6000);
                data = Math.Round(Citac(repeatCom, false), 5);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.POST_CALIB);

                MonitorPrint("\r\nHodnota 10s=" + data + "s");

                // The value is checked against both limit rows. If either check fails, one more
                // measurement is taken, and the repeated value is stored with no further Namereno
                // call.
                OK &= Namereno(testName, data, 10);
                OK &= Namereno("RTC_10s_MAX", data, 10);

                if (!OK)
                {
                    MonitorPrint("\r\nHodnota ERR, měřím znovu");
                    Vyp_nap();
                    NastavKomunikaci(true);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.STAV_10S_CAL);
                    wait.ms(6000);
                    data = Math.Round(Citac(repeatCom, false), 5);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.POST_CALIB);

                    MonitorPrint("\r\nHodnota 10s=" + data + "s");
                }

                frm.Uloz_do_table(testName, data.ToString(), 10);
                frm.Uloz_do_table("RTC_10s_MAX", data.ToString(), 10);
            }

            static void VyrInfoToshiba()
            {

                // Data written to the device: device serial 0, display 0, OEM POBOOT, the board
                // serial parsed from frm.txtVyrC.Text and the HW version verDPS. Convert.ToUInt32
                // throws on text that is not numeric.
                global::Telves.Comms.Core.DataFabric.VyrobniInformaceFabric vyrInfo = new global::Telves.Comms.Core.DataFabric.VyrobniInformaceFabric(global::Telves.Comms.Core.Enums.TYP.P12CP_ELCOR_D);

                string testName = "VER_DPS";

                NastavKomunikaci(true);

                vyrInfo.VyrobniCisloPristroje = 0;
                vyrInfo.Display = 0;
                vyrInfo.oem = global::Telves.Comms.Core.Enums.OEM_Version.POBOOT;
                vyrInfo.VyrobniCisloDesky = Convert.ToUInt32(frm.txtVyrC.Text);
                vyrInfo.VerzeHW = verDPS;

                // Up to repeatCom write attempts, 1 s apart. An exception carrying exactly the
                // ERROR_SETUP_DATA message ends the retries without an error, and the readback
                // below still runs. Any other exception on the last attempt is rethrown wrapped.
                for (int i = 0; i < repeatCom; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.WriteVyrInfo(usbC0, vyrInfo, global::Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.Group6A);
                        break;
                    }
                    catch (Exception exx)
                    {
                        if (exx.Message.Equals("fce WriteVyrInfo6A (ERROR_SETUP_DATA)"))
                        {
                            break;
                        }
                        if (i.Equals((repeatCom - 1))) throw new Exception("Toshiba na usbC0 (" + exx.Message + ")");
                    }

                    wait.ms(1000);
                }

                // Power is switched off and communication reopened before the readback, so the
                // comparison uses values read fresh from the device.
                wait.ms(1000);//cekam na rst
                Vyp_nap();

                NastavKomunikaci(false);

                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC0);
                // Each field is compared with what was written, and a mismatch throws with the
                // device's value for that field.
                if (!paramKonst.VyrobniCisloPristroje.Equals(vyrInfo.VyrobniCisloPristroje)) throw new Exception("VYR_C přístroje(" + paramKonst.VyrobniCisloPristroje + ")");
                if (!paramKonst.VyrobniCisloDesky.Equals(vyrInfo.VyrobniCisloDesky)) throw new Exception("VYR_C DPS(" + paramKonst.VyrobniCisloDesky + ")");
                if (!paramKonst.VerzeHW.Equals(vyrInfo.VerzeHW)) throw new Exception("VER_DPS(" + paramKonst.VerzeHW + ")");
                if (!paramKonst.display.Equals(vyrInfo.Display)) throw new Exception("Display(" + paramKonst.display + ")");
                if (!paramKonst.oem.Equals(vyrInfo.oem)) throw new Exception("OEM(" + paramKonst.oem + ")");
                frm.Uloz_do_table(testName, vyrInfo.VerzeHW.ToString());// uloz byte
            }

            static void IKL_BAT()
            {

                string testName = "IKL_BAT_MIN";

                double data = 0;

                NastavKomunikaci(true);

                MNastav(MERVST.I3_OD_P, 0);

                // Sends the OPERACE_READ_SQL value cast to a command up to three times. A
                // successful send does not leave the loop, so three sends happen unless one
                // throws, and the first exception ends the loop.
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ)OPERACE_READ_SQL);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                // Stores the resulting current under both the IKL_BAT_MIN and IKL_BAT_MAX rows.
                CtiMinPocetOkIntervalPrumer(testName, out data, 3, 100, 5000, 5);

                Vyp_nap();

                frm.Uloz_do_table(testName, data.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT_MAX", data.ToString(), 3);
            }

            static void IKL_BAT1_I_J14_13()
            {
                string testNamebat = "I_BAT_MIN";
                double proudBat = 0;
                double proudJ14_13 = 0;
                double proudBat1Min = 0;

                Vyp_nap();
                NastavKomunikaci(true);

                MNastav(MERVST.I3_OD_P, 0);
                // A 10 s wait after selecting the current range and before the commands are sent.
                wait.s(10);
                for (int i = 0; i < 3; i++)
                {
                    frm.DotazStopTest();
                    try
                    {
                        PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, (global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ)OPERACE_READ_SQL);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT_PX, MUX2.FLOAT, MUX3.KOMUNIKACE_TO_DISPLEJ, MUX4.FLOAT, MUX5.FLOAT, MUX6.FLOAT, MUX7.FLOAT);
                DMUXNastav(0, 5, 0, 7, 0, 0, 0, 0);

                // Same reading helper as IKL_BAT, but called with 60000 in place of 5000.
                CtiMinPocetOkIntervalPrumer(testNamebat, out  proudBat, 3, 100, 60000, 5);

                frm.Uloz_do_table(testNamebat, proudBat.ToString(), 3);
                frm.Uloz_do_table("I_BAT_MAX", proudBat.ToString(), 3);

                wait.ms(1);
                frm.DotazStopTest();

                testNamebat = "I_J14-13_MIN";
                frm.Blikej_gridem(testNamebat);

                //vypoctu prouBat i J14-13
                MNastav(MERVST.AKTIVNI, 0);
                // The reading in AKTIVNI mode divided by 470 gives the J14-13 value. For example,
                // 0.47 gives 0.001.
                MCti(out proudJ14_13);
                proudJ14_13 /= 470;

                frm.Uloz_do_table(testNamebat, proudJ14_13.ToString(), 3);
                frm.Uloz_do_table("I_J14-13_MAX", proudJ14_13.ToString(), 3);

                testNamebat = "IKL_BAT1_MIN";
                frm.Blikej_gridem(testNamebat);

                // IKL_BAT1 is the battery value minus the J14-13 value. For example, 0.0052 -
                // 0.001 gives 0.0042.
                proudBat1Min = proudBat - proudJ14_13;
                Vyp_nap();

                frm.Uloz_do_table(testNamebat, proudBat1Min.ToString(), 3);
                frm.Uloz_do_table("IKL_BAT1_MAX", proudBat1Min.ToString(), 3);
            }


            static void U_J11()
            {
                string testName = "U_J11_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);

                BINNastav(0);//vsechny pullup z PD0 a BOOT0 hi z duvodu junumu +9V...

                // Only the DMUX channel differs between this step and U_J31, U_J17 and the related
                // steps; the mux, BIN and supply settings are the same.
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                MNastav(MERVST.Z1_OD_P, 0);
                ZNastav(3.6);

                // The value obtained is stored under both the _MIN and _MAX rows.
                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J11_MAX", Napeti.ToString(), 3);
            }

            static void U_J31()
            {
                string testName = "U_J31_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);
                BINNastav(0);//vsechny pullup z PD0 a BOOT0 hi z duvodu junumu +9V...

                DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                MNastav(MERVST.Z1_OD_P, 0);
                ZNastav(3.6);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J31_MAX", Napeti.ToString(), 3);
            }

            static void IZ_5()
            {

                string testName = "IZ_5_ETAL";
                string testName2 = "IZ_5";

                double Napeti1 = 0;
                double Napeti15V = 0;

                NastavKomunikaci(true);
                // Sets BIN bits 9 and 10, giving the value 1536.
                BINNastav((1 << 9) + (1 << 10));//LED_BAT2 a LED_SIG POWER wake zapnout se zapne svetlo...

                DMUXNastav(0, 0, 7, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.KOMUNIKACE_TO_DISPLEJ, MUX1.KOMUNIKACE_RX, MUX2.KOMUNIKACE_TX, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.KOMUNIKACE_TA);
                MNastav(MERVST.Z2_OD_P, 0);

                // Uses CekejNaHodnotu instead of the CekejNaInterval used by the U_J steps.
                CekejNaHodnotu(testName, out Napeti1, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti1.ToString(), 3);

                frm.Blikej_gridem(testName2);
                // SET_CAOM_MODE with 4000 and 1. The first two reply bytes are read as an Int16 in
                // machine byte order and divided by 1e6, so 15000 becomes 0.015.
                Napeti15V = BitConverter.ToInt16(PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_CAOM_MODE, 4000u, 1u), 0) / 1000000.0;

                // This Uloz_do_table overload also receives the IZ_5_ETAL row name.
                frm.Uloz_do_table(testName2, testName, Napeti15V.ToString(), 3);
            }

            static void U_J17()
            {
                string testName = "U_J17_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);
                BINNastav(0);//vsechny pullup z PD0 a BOOT0 hi z duvodu junumu +9V...

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                MNastav(MERVST.Z1_OD_P, 0);
                ZNastav(3.6);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J17_MAX", Napeti.ToString(), 3);

            }
            /// <summary>
            /// Same setup and measurement as U_J17, stored under the U_J17_1 rows.
            /// </summary>
            static void U_J17_1()
            {
                string testName = "U_J17_1_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);
                BINNastav(0);//vsechny pullup z PD0 a BOOT0 hi z duvodu junumu +9V...

                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);
                MNastav(MERVST.Z1_OD_P, 0);

                ZNastav(3.6);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J17_1_MAX", Napeti.ToString(), 3);

            }

            static void U_J18()
            {
                string testName = "U_J18_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);

                // Sets neither BIN, meter mode nor supply, so it relies on what the preceding step
                // left configured.
                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J18_MAX", Napeti.ToString(), 3);
            }
            static void U_J18_1()
            {
                string testName = "U_J18_1_MIN";

                double Napeti = 0;

                NastavKomunikaci(false);
                BINNastav(0);//vsechny pullup z PD0 a BOOT0 hi z duvodu junumu +9V...

                DMUXNastav(0, 0, 1, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.FLOAT, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                // Like U_J18, this step sets neither meter mode nor supply and depends on earlier
                // steps for them.
                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J18_1_MAX", Napeti.ToString(), 3);
            }

            static void U_J81()
            {
                string testName = "U_J81_MIN";

                double Napeti = 0;

                NastavKomunikaci(true);

                // Sets no meter mode, BIN or supply. Only comms, DMUX and mux are changed.
                DMUXNastav(0, 7, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.KOMUNIKACE_TO_LCD, MUX2.FLOAT, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J81_MAX", Napeti.ToString(), 3);
            }

            static void U_J80()
            {
                string testName = "U_J80_MIN";

                double Napeti = 0;

                NastavKomunikaci(true);
                // Sends port bits 13 and 11 (value 10240). U_J9 sends bit 11 alone (2048).
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_PORTD0, (ushort)((1 << 13) + (1 << 11)));//PD0 = 1

                DMUXNastav(0, 6, 0, 0, 0, 0, 0, 0);
                MUXNastav(MUX0.FLOAT, MUX1.KOMUNIKACE_TO_LCD, MUX2.FLOAT, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J80_MAX", Napeti.ToString(), 3);
            }

            static void Displej()
            {

                string testName = "/CS1";
                double Ns = 0;
                string OK = "ERR";

                //testy zobraz jde pouze pozitivni PWM
                NastavKomunikaci(true);
                // For each of the five display signals, a DMUX channel-7 value from 2 to 6 is
                // selected and the tester timer is started. SET_DISPLEJ_ZOBRAZ_BLIK is then
                // triggered, and the period is read after 100 ms.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_BN);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 2);

                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_ZOBRAZ_BLIK, (byte)0);
                    wait.ms(100);
                    Ns = tester.TCti();
                    OK = "ERR";
                    // A period from 2 µs to 3 µs passes. Otherwise the period is appended in µs,
                    // so 4.5e-6 gives "ERR(perioda=4.5 us)".
                    if (Ns >= 0.000002 && Ns <= 0.000003) OK = "OK"; else OK += "(perioda=" + (Ns * 1E6).ToString("0.##") + " us)";

                    // Two tries at most, 300 ms apart. Only the last try's result is stored.
                    if (OK.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(testName, OK);

                // Same check as above, on DMUX channel-7 value 3.
                testName = "/RES";
                frm.Blikej_gridem(testName);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);

                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_ZOBRAZ_BLIK, (byte)0);
                    wait.ms(100);
                    Ns = tester.TCti();
                    OK = "ERR";
                    if (Ns >= 0.000002 && Ns <= 0.000003) OK = "OK"; else OK += "(perioda=" + (Ns * 1E6).ToString("0.##") + " us)";

                    if (OK.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(testName, OK);

                // Same check, on value 4.
                testName = "A0";
                frm.Blikej_gridem(testName);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_ZOBRAZ_BLIK, (byte)0);
                    wait.ms(100);
                    Ns = tester.TCti();
                    OK = "ERR";
                    if (Ns >= 0.000002 && Ns <= 0.000003) OK = "OK"; else OK += "(perioda=" + (Ns * 1E6).ToString("0.##") + " us)";

                    if (OK.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(testName, OK);

                // Same check, on value 5.
                testName = "SCLK";
                frm.Blikej_gridem(testName);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 5);

                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_ZOBRAZ_BLIK, (byte)0);
                    wait.ms(100);
                    Ns = tester.TCti();
                    OK = "ERR";
                    if (Ns >= 0.000002 && Ns <= 0.000003) OK = "OK"; else OK += "(perioda=" + (Ns * 1E6).ToString("0.##") + " us)";

                    if (OK.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(testName, OK);

                // Same check, on value 6.
                testName = "SDATA";
                frm.Blikej_gridem(testName);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);

                for (int i = 0; i < 2; i++)
                {
                    tester.TStart(false);
                    PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_DISPLEJ_ZOBRAZ_BLIK, (byte)0);
                    wait.ms(100);
                    Ns = tester.TCti();
                    OK = "ERR";
                    if (Ns >= 0.000002 && Ns <= 0.000003) OK = "OK"; else OK += "(perioda=" + (Ns * 1E6).ToString("0.##") + " us)";

                    if (OK.Equals("OK")) break;
                    wait.ms(300);
                }
                frm.Uloz_do_table(testName, OK);
            }

            static void U_J9()
            {
                string testName = "U_J9_MIN";

                double Napeti = 0;

                NastavKomunikaci(true);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_PORTD0, (ushort)(1 << 11));//PD0 = 1

                // Runs with a 2.9 V supply, while the other U_J steps use 3.6 V.
                ZNastav(2.9);
                MUXNastav(MUX0.KOMUNIKACE_TO_DISPLEJ, MUX1.KOMUNIKACE_RX, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);
                DMUXNastav(0, 0, 4, 0, 0, 0, 0, 0);

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J9_MAX", Napeti.ToString(), 3);


            }

            static void U_J47_ON_OFF()
            {
                string testName = "U_J47_ON_MIN";

                double Napeti = 0;

                NastavKomunikaci(true);

                ZNastav(2.9);
                MUXNastav(MUX0.KOMUNIKACE_TO_DISPLEJ, MUX1.KOMUNIKACE_RX, MUX2.KOMUNIKACE_TA, MUX3.FLOAT, MUX4.FLOAT, MUX5.FLOAT, MUX6.KOMUNIKACE_RX1, MUX7.FLOAT);
                DMUXNastav(0, 0, 5, 0, 0, 0, 0, 0);
                // Sends port bits 11 and 8 (value 2304) after the switching is set, then measures
                // the ON level.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_PORTD0, (ushort)((1 << 11) + (1 << 8)));//PD0 = 1

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J47_ON_MAX", Napeti.ToString(), 3);

                //OFF command 
                testName = "U_J47_OFF_MIN";
                frm.Blikej_gridem(testName);

                // (short)~(1 << 8) is -257, which has every bit set except bit 8. The OFF level is
                // measured after this command.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC0, global::Telves.Comms.Core.Enums.VYROBNI_PRIKAZ.SET_PORTD0, (short)~(1 << 8));//PD0 = 0

                CekejNaInterval(testName, out Napeti, 3, 100, 2000, 300);

                frm.Uloz_do_table(testName, Napeti.ToString(), 3);
                frm.Uloz_do_table("U_J47_OFF_MAX", Napeti.ToString(), 3);

            }


        }
    }

}
