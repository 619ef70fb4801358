/*
 * Runs the production test sequence for one device. Parametry takes the parameter rows selected in
 * the grid and opens the tester and the usbC1 link. It then sends each parameter that has no value
 * yet to a routine, which drives the tester outputs, talks to the device over usbC1 and stores a
 * result with Uloz_do_table. Most routines start with Komunikace to power the unit, PrilozHlavici
 * to wait until it answers and PrepON to have the operator set the DIP switches. The DIP-switch
 * and button prompts share one pattern: poll a status byte every 200 ms for up to 70 rounds,
 * confirm after 700 ms, then play a sound. In its finally block Parametry closes the tester, and
 * first powers the unit down and resets the controller if any rows were selected.
 */
using PELMELIO;
using FTD2XX_NET;
using GenDB;
using Myarray;
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows.Forms;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Tester;
using Usb;

#region testy

namespace Testovani
{
    static partial class Testy
    {


        public static partial class picoDatcom_OTK
        {
            /// <summary>
            /// Used as the repeat count passed to Tester_Open and as the number of samples averaged
            /// in Ub.
            /// </summary>
            private const int repeatCom = 10;
            /// <summary>
            /// Set by Zahrej once the prompt sound has played, and cleared in the finally block of
            /// Parametry.
            /// </summary>
            private static bool provedenZahrej = false;

            public static void Parametry()
            {
                // The grid's DataSource is cast directly to DataTable. While the TESTUJ column is
                // visible only rows with TESTUJ = 1 are chosen; otherwise the empty filter returns
                // every row.
                DataTable dtGrid = (DataTable)(Testy.frm.grid.DataSource);
                DataRow[] radky = null;
                try
                {
                    radky = dtGrid.Select(Testy.frm.grid.Columns["TESTUJ"].Visible ? "TESTUJ = 1" : "");
                    // Returning here still runs the finally block, which then only closes the
                    // tester because no rows were chosen.
                    if (radky == null || radky.Length.Equals(0)) return;
                    Testy.Tester_Open("PPZ236", repeatCom);
                    Testy.usbC1.Open_Desc("PPZ148C1", 38400);

                    //**** cyklus testu
                    foreach (DataRow r in radky)
                    {
                        string parametr = r["PARAMETR"].ToString();

                        if (string.IsNullOrEmpty(parametr)) continue;
                        // Several routines store more than one name at once (Ub stores Ub_MIN and
                        // Ub_MAX). If Namereno returns the value just stored, the later rows of
                        // that group are passed over here instead of being measured again.
                        if (!String.IsNullOrEmpty(Testy.Namereno(parametr))) continue; //existuje už naměrená hodnota
                        Testy.frm.Blikej_gridem(parametr);
                        // A name not listed below matches no case and gets no result.
                        switch (parametr)
                        {
                            case "POLE":
                            case "POLE_D_VYR_C":
                            case "TESTER_VYR_C":
                                Testy.Tester_identif();
                                break;


                            case "MODEM_LORA":
                                Modem_LoRa();
                                break;
                            case "Iactiv_B02_MIN":
                            case "Iactiv_B02_MAX":
                            case "IKL_B02_MIN":
                            case "IKL_B02_MAX":
                                Iactiv_IKL_B02();
                                break;
                            case "Iactiv_HB02_MIN":
                            case "Iactiv_HB02_MAX":
                            case "IKL_HB02_MIN":
                            case "IKL_HB02_MAX":
                                Iactiv_IKL_HB02();
                                break;
                            case "DI1":
                                DI1();
                                break;
                            case "DO1":
                                DO1();
                                break;
                            case "Ub_MIN":
                            case "Ub_MAX":
                                Ub();
                                break;
                            case "VYR_C_CIDLO":
                                Vyr_c_cidlo();
                                break;
                            case "INIC":
                                INIC();
                                break;
                            case "TYP_SYSTKONST":
                                Typ_SystKonst();
                                break;
                            case "OEM":
                                Oem();
                                break;
                            // One routine stores all three button results, in the order S4, S3,
                            // S5.
                            case "TL_S3":
                            case "TL_S4":
                            case "TL_S5":
                                Tlacitka_S3_S4_S5();
                                break;

                        }
                    }
                }
                finally
                {
                    // Shutdown runs only if rows were selected. It clears the sound flag, resets
                    // the controller on usbC1 and powers the unit off. If any of these throws,
                    // Tester_Close below is not reached.
                    if (radky != null && !radky.Length.Equals(0))
                    {
                        provedenZahrej = false;
                        PELMELIO.Pelmelio.ResetToshiba(Testy.usbC1);
                        Vyp_nap();
                    }
                    Testy.Tester_Close();
                }
            }

            /// <summary>
            /// Powers the unit down in steps 300 ms apart: output word 17 (bits 4 and 0), then
            /// output word 1, then both sources set to 0.
            /// </summary>
            private static void Vyp_nap()
            {
                ZNastav(3.3, 0);
                // reset NAPAJENI, CIN0, CTRL_NAP
                BINNastav((1 << 4) + (1 << 0));
                wait.ms(300);
                // reset CTRL_NAP
                BINNastav((1 << 0));
                wait.ms(300);
                ZNastav(0, 0);
            }

            /// <summary>
            /// Brings the unit up for communication. It sets output word 1, sets the multiplexers
            /// with channels 5 and 6 on cana, the meter at range x1 and the source at 3.3 V, and
            /// clears the global date-time in PELMELIO. After 300 ms it sets output word 17.
            /// Callers then use PrilozHlavici to wait until the unit answers.
            /// </summary>
            private static void Komunikace()
            {
                BINNastav((1 << 0));
                wait.ms(300);
                MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.free);
                /* MNastav
                 * 1     Eopto 
                 * 2   -1 IEopto > 500uA
                 * 3   -3 IEopto = 500uA
                 * 4   -2 IEopto < 500uA
                 * 5    4 IEopto = 500uA OTK
                */
                MNastav(MERVST.x1, 0);
                ZNastav(3.3, 0);
                PELMELIO.Pelmelio.ClearDatCasGlobal();
                wait.ms(300);
                // set NAPAJENI, CIN0, CTRL_NAP
                BINNastav((1 << 4) + (1 << 0));
            }

            private static void Zahrej()
            {
                // Makes the DIP prompt sound play at most once per Parametry run.
                if (provedenZahrej) return;
                DB.Zahraj(DB.TypHlasky.prepnidipmos);
                provedenZahrej = true;
            }



            /// <summary>
            /// Requires the DIP switches in OFF, which this code takes to be reported by at least
            /// one of the two low bits of the status byte. If either bit is already set, no prompt
            /// is shown.
            /// </summary>
            private static void PrepOFF(Usb.USB usb)
            {
                bool hlavicka = true;
                bool obe_hlavicky = true;
                byte datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                // The mask 1+2 selects bits 0 and 1; the prompt starts only when both are clear.
                if ((datovyByte & (1 + 2)).Equals(0)) // není žádná hlavice
                {
                    // info o provedení DIP
                    DB.Zahraj(DB.TypHlasky.prepnidipmos);
                    Testy.frm.textBoxResult.Text = "Přepni všechny přepínače do OFF";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.prepnidipmos);
                    // 70 rounds of 200 ms plus the read time give the operator roughly 14 s or
                    // more.
                    for (int i = 70; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Dip_OFF_90.bmp", "Dip_free_90.bmp");
                        wait.ms(200);
                        datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                        if (!(datovyByte & (1 + 2)).Equals(0))
                        {
                            // The state is read again after 700 ms, so a brief change of the bits
                            // does not end the prompt.
                            wait.ms(700);
                            datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                            hlavicka = (datovyByte & 2).Equals(2);
                            obe_hlavicky = (datovyByte & 1).Equals(1);
                            if (!(datovyByte & (1 + 2)).Equals(0)) // je hlavice
                            {
                                DB.Zahraj(DB.TypHlasky.povedlose);
                                Testy.frm.textBoxResult.Text = String.Empty;
                                break;
                            }
                        }
                    }
                }
                Testy.frm.pictureBoxVysledek.Visible = false;
                // Whether the prompt ran or not, a byte with both bits still clear makes the step
                // fail.
                if ((datovyByte & (1 + 2)).Equals(0)) throw new Exception("Všechny přepínače nejsou přepnuty do OFF");
            }

            /// <summary>
            /// Mirror of PrepOFF. The switches count as ON only when bits 0 and 1 of the status
            /// byte are both clear, and the prompt runs only if either bit is set at the start.
            /// </summary>
            private static void PrepON(Usb.USB usb)
            {
                byte datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                if (!(datovyByte & (1 + 2)).Equals(0)) // je hlavice
                {
                    // info o provedení DIP
                    DB.Zahraj(DB.TypHlasky.prepnidipmos);
                    Testy.frm.textBoxResult.Text = "Přepni všechny přepínače do ON";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.prepnidipmos);
                    for (int i = 70; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("Dip_ON_90.bmp", "Dip_free_90.bmp");
                        wait.ms(200);
                        datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                        // Both bits must read clear twice, 700 ms apart, before the prompt ends.
                        if ((datovyByte & (1 + 2)).Equals(0)) // není žádná hlavice
                        {
                            wait.ms(700);
                            datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usb, 10);
                            if ((datovyByte & (1 + 2)).Equals(0)) // není žádná hlavice
                            {
                                DB.Zahraj(DB.TypHlasky.povedlose);
                                Testy.frm.textBoxResult.Text = String.Empty;
                                break;
                            }
                        }
                    }
                }
                Testy.frm.pictureBoxVysledek.Visible = false;
                // Throws if either bit is still set after the prompt or its timeout.
                if (!(datovyByte & (1 + 2)).Equals(0)) throw new Exception("Všechny přepínače nejsou přepnuty do ON");
            }


            /// <summary>
            /// Waits up to 70 attempts for the device to answer a ProcedureCommandsGroup request.
            /// Each failed attempt waits 500 ms, and the operator prompt appears only after the
            /// third failure.
            /// </summary>
            private static void PrilozHlavici()
            {
                int cas = 0;
                for (cas = 1; cas <= 70; cas++)
                {
                    Testy.frm.DotazStopTest();
                    try
                    {
                        // Any reply that does not throw counts as an answer and ends the wait.
                        byte[] test = PELMELIO.Pelmelio.ProtPelmelio(usbC1, PacketGroup.ProcedureCommandsGroup, HESLO_ELG.Prazdne, null, 400, 2);
                        break;
                    }
                    catch (Exception)
                    {
                    }
                    // Showing the prompt only from the third failed attempt means a unit that
                    // answers quickly needs no operator action.
                    if (cas.Equals(3))
                    {
                        DB.Zahraj(DB.TypHlasky.prepnidipmos);
                        Testy.frm.textBoxResult.Text = "Přilož hlavici";
                        Testy.frm.pictureBoxVysledek.Visible = true;
                        Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.prepnidipmos);
                    }
                    Testy.frm.CyklujImage("BezHie.jpg", "SHie.jpg");
                    // The printed seconds are the attempt counter, not measured time.
                    Testy.MonitorPrint("\r\nPřilož hlavici " + cas.ToString() + " sec");
                    wait.ms(500);
                }
                // A break leaves cas between 1 and 70, so 71 means every attempt failed.
                if (cas.Equals(71)) throw new Exception("hlavička nepřiložena(timeOut=" + (70).ToString() + "sec)");
                // The visible picture box shows that a prompt was raised here, so it is cleared
                // with the success sound.
                if (Testy.frm.pictureBoxVysledek.Visible)
                {
                    DB.Zahraj(DB.TypHlasky.povedlose);
                    Testy.frm.textBoxResult.Text = String.Empty;
                    Testy.frm.pictureBoxVysledek.Visible = false;
                }
            }

            /// <summary>
            /// Reads the LoRa modem status after a reset. It sends the reset command once, then
            /// polls up to 6 times, 5 s apart. It stores either the numeric status or ERR with an
            /// error text.
            /// </summary>
            private static void Modem_LoRa()
            {
                string parametr = "MODEM_LORA";
                string chybaStatus = String.Empty;
                int retry = 0;
                int retryTot = 6;
                int status = -1;
                byte[] res = null;
                Komunikace();
                ZNastav(3.3, 2.5);
                wait.ms(1000);
                // Output word 19, bits 0, 1 and 4.
                BINNastav((1 << 0) + (1 << 1) + (1 << 4));//1+2+ 16
                PrilozHlavici();

                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.LORAPacketResetTester);
                for (retry = 0; retry < retryTot; retry++)
                {
                    if (Testy.frm.StopTest) break;
                    // The wait comes before each read, so round n reports n × 5 s.
                    wait.ms(5 * 1000);
                    Testy.MonitorPrint("\r\n==============================" +
                                           "\r\nVyčítám status modemu LoRa po " + ((retry + 1) * 5).ToString() + " sec" +
                                           "\r\n==============================");
                    try
                    {
                        chybaStatus = String.Empty;
                        status = -1;
                        res = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.LoRaPacketReadValue);
                        // A null reply leaves the loop running for another round.
                        if (res != null)
                        {
                            string rStr = System.Text.Encoding.ASCII.GetString(res).Trim(new char[] { '\0' });
                            Testy.MonitorPrint("\r\n\r\nStatus LoRa:\r\n" + rStr);
                            // The length check uses the raw bytes before trimming. A 3-byte reply
                            // "0" plus two nulls parses as status 0, while a 5-byte reply "12"
                            // plus three nulls is stored as error text "12".
                            if (res.Length > 4)
                                chybaStatus = rStr;
                            else
                                status = int.Parse(rStr);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only this exact message counts as no data and allows another round. Any
                        // other exception is rethrown, including a FormatException from int.Parse.
                        if (ex.Message.Equals("fce ProtPelmelio(NEZNAMACHYBA (GROUP 0x05))"))
                        {
                            chybaStatus = "žádná data";
                            Testy.MonitorPrint("\r\n\r\n" + chybaStatus);
                            continue;
                        }
                        throw;
                    }
                }

                // retry reaches 6 only when every round ran out. A stop request breaks out earlier
                // and keeps the last round's values, which can be -1 or ERR(žádná data).
                if (retry.Equals(retryTot)) chybaStatus = "timeOut=" + (retryTot * 5).ToString() + "s";

                Testy.frm.Uloz_do_table(parametr, String.IsNullOrEmpty(chybaStatus) ? status.ToString() : "ERR(" + chybaStatus + ")");
            }




            /// <summary>
            /// Measures the active current and then the idle current with the B02 settings. Each
            /// result is written to both its MIN and its MAX row.
            /// </summary>
            private static void Iactiv_IKL_B02()
            {
                string parametr = "Iactiv_B02_MIN";
                double namereno = 0;
                MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.power);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.x1, 0);
                ZNastav(3.3, 0);
                // Output word 17; the voltage under load is read after 1 s.
                BINNastav(1 + 16);
                wait.ms(1000);
                MCti(out namereno);
                // Raises the source by the measured drop. A reading of 3.1 V gives 3.3 + 0.2 = 3.5
                // V.
                namereno = 3.3 + (3.3 - namereno);
                ZNastav(namereno, 0);
                // The meter is switched to current only after the source has been corrected.
                MNastav(MERVST.proud, 0);
                PrilozHlavici();
                PrepON(usbC1);
                CekejNaIntervalPrumerMin(parametr, out namereno, 3, 200, 5000, 1000);
                Testy.frm.Uloz_do_table(parametr, namereno.ToString(), 3);
                Testy.frm.Uloz_do_table("Iactiv_B02_MAX", namereno.ToString(), 3);
                parametr = "IKL_B02_MIN";
                Testy.frm.Blikej_gridem(parametr);
                // The idle current gets up to 60 s to settle, compared with the 5 s window for the
                // active current.
                CtiMinPocetOkIntervalPrumer(parametr, out namereno, 3, 200, 60 * 1000, 5);
                Testy.frm.Uloz_do_table(parametr, namereno.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_B02_MAX", namereno.ToString(), 3);
            }

            /// <summary>
            /// Same two current measurements for HB02, made with the meter at range x20 and an
            /// option word written to the card. The option word is 0x6800 for the active current
            /// and 0 for the idle current.
            /// </summary>
            private static void Iactiv_IKL_HB02()
            {
                string parametr = "Iactiv_HB02_MIN";
                double namereno = 0;
                // Output word 3 before the multiplexer and source are set; it becomes 19 after 1
                // s.
                BINNastav(1 + 2);
                MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.free);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                MNastav(MERVST.x20, 0);
                ZNastav(3.3, 3);
                wait.ms(1000);
                BINNastav(1 + 2 + 16);
                PrilozHlavici();
                PrepON(usbC1);
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.SetOptionsCardB002, 0x6800);
                // The device gets 6 s after the option write before sampling starts.
                wait.ms(6000);
                CtiMinPocetOkIntervalPrumer(parametr, out namereno, 3, 200, 40000, 10);
                Testy.frm.Uloz_do_table(parametr, namereno.ToString(), 3);
                Testy.frm.Uloz_do_table("Iactiv_HB02_MAX", namereno.ToString(), 3);
                parametr = "IKL_HB02_MIN";
                Testy.frm.Blikej_gridem(parametr);
                // Clearing the option word before the idle reading switches the card out of the
                // state used for the active current.
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.SetOptionsCardB002, 0);
                wait.ms(300);
                CtiMinPocetOkIntervalPrumer(parametr, out namereno, 3, 200, 30000, 5);
                Testy.frm.Uloz_do_table(parametr, namereno.ToString(), 3);
                Testy.frm.Uloz_do_table("IKL_HB02_MAX", namereno.ToString(), 3);
            }


            /// <summary>
            /// Checks the DI1 input counter. Each of up to 3 attempts powers the unit up, reads the
            /// counter, pulses the input to ground 5 times and reads it again. The first attempt
            /// whose increase equals the value from Hodnota wins; otherwise the unit is powered off
            /// and the next attempt starts.
            /// </summary>
            private static void DI1()
            {
                string parametr = "DI1";
                long sepnuto_ms = 100; //100ms
                long rozepnuto_ms = 100; //100ms
                int test_cnt = 3;
                byte pocet = 0;
                byte getPoints = 0;
                for (int test = 0; test < 3; test++)
                {
                    Komunikace();
                    PrilozHlavici();
                    PrepON(usbC1);
                    ZNastav(3.3, 3.3);
                    DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                    BINNastav((1 << 0) + (1 << 1) + (1 << 4));

                    //novy inkrement
                    byte nastavcitac = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.ModelCardDI1InputDataParamsOption)[0];

                    // Each pulse is 100 ms to ground followed by 100 ms free. A stop request cuts
                    // the pulses short, but the counter is still read.
                    for (int i = 0; i < 5; i++)
                    {//forcenuti DI

                        if (Testy.frm.StopTest) break;
                        MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.gnd);
                        wait.ms(sepnuto_ms);
                        MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.free);
                        wait.ms(rozepnuto_ms);

                    }


                    // Up to 3 reads, 1 s apart. If all fail, getPoints keeps its previous value,
                    // which is 0 on the first attempt.
                    for (int i = 0; i < test_cnt; i++)
                    { //vycist pocet inkrementu

                        if (Testy.frm.StopTest) break;
                        try
                        {
                            getPoints = PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.ModelCardDI1InputDataParamsOption)[0];
                            break;
                        }
                        catch (Exception)
                        {
                            if (i.Equals(test_cnt - 1)) break;
                        }
                        wait.ms(1 * 1000);
                    }
                    // Byte arithmetic wraps around: a baseline of 254 and a reading of 3 give
                    // (byte)(3 - 254) = 5.
                    pocet = (byte)(getPoints - nastavcitac);

                    if (pocet.Equals(System.Convert.ToByte(Hodnota(parametr)))) break;
                    Vyp_nap();
                    wait.ms(1000);
                }
                // The last attempt's count is stored even when no attempt matched.
                Testy.frm.Uloz_do_table(parametr, pocet.ToString());
            }

            /// <summary>
            /// Checks output DO1 on channel 7. The line must read above 4.9 before the option word
            /// 0x2800 is written to the card, and below 0.1 after it. Both must hold for OK.
            /// </summary>
            private static void DO1()
            {
                string parametr = "DO1";
                double namereno = 0;
                bool OK = true;

                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                MUXNastav(MUX0.free, MUX1.free, MUX2.free, MUX3.free, MUX4.actual, MUX5.cana, MUX6.cana, MUX7.power);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 1);
                wait.ms(300);
                MCti(out namereno);
                OK &= namereno > 4.9;
                PELMELIO.Pelmelio.Protokol5Toshiba(usbC1, VYROBNI_PRIKAZ.SetOptionsCardDO1, 0x2800);

                wait.ms(300);
                MCti(out namereno);
                OK &= namereno < 0.1;
                Testy.frm.Uloz_do_table(parametr, OK ? "OK" : "ERR");
            }


            /// <summary>
            /// Measures the battery voltage from the device's own readings. Checks and power-up
            /// happen first, then the unit is switched off and VlozBatPico runs before ten EEPROM
            /// samples are averaged.
            /// </summary>
            private static void Ub()
            {
                string parametr = "Ub_MIN";

                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                Vyp_nap();
                VlozBatPico(parametr, 3);
                byte[] dataBuff = new byte[0];
                double namereno = 0;
                int i = 0;
                for (i = 0; i < repeatCom; i++)
                {
                    PELMELIO.Pelmelio.ReadEEPROM(usbC1, out dataBuff, 165, 0, 3, 11);
                    // The raw 16-bit value at offset 7 is scaled by 0.00488; a raw value of 700
                    // gives 3.416.
                    namereno += (MyArray.BuffToUInt16(dataBuff, 7) * 0.00488);
                    // The running average is shown after each sample; the stop check runs after
                    // each sample too.
                    Testy.frm.UlozNamereno(parametr, (namereno / (i + 1)).ToString(), 3);
                    wait.ms(200);
                    Testy.frm.DotazStopTest();
                }
                // After the loop i equals repeatCom, so the sum is divided by 10.
                Testy.frm.Uloz_do_table(parametr, (namereno / (i)).ToString(), 3);
                Testy.frm.Uloz_do_table("Ub_MAX", (namereno / (i)).ToString(), 3);
            }

            /// <summary>
            /// Reads the sensor serial number from the 1-Wire data. The serial is stored in the
            /// form and in the grid as ten digits with leading zeros.
            /// </summary>
            private static void Vyr_c_cidlo()
            {
                string parametr = "VYR_C_CIDLO";
                long vyr_c_cidlo = 0;
                byte[] dataBuff = new byte[0];
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                try
                {
                    PELMELIO.Pelmelio.ReadEEPROM_1W_DATA(usbC1, out dataBuff, 11, 0, sizeof(UInt64), 10);
                    // Only an 8-byte buffer is used; its 4 bytes from offset 4 become the number.
                    if (dataBuff.Length == sizeof(UInt64))
                        vyr_c_cidlo = MyArray.BuffToLong(dataBuff, 4, sizeof(UInt32));
                }
                catch (Exception)
                {
                    // Any read error is replaced by this message, so the original exception text
                    // is lost.
                    throw new Exception("Nelze vyčíst VYR_C čidla z přístroje");
                }
                // Also reached when the buffer had the wrong length, since the value then stays 0.
                if (vyr_c_cidlo.Equals(0)) throw new Exception("Vyčtené VYR_C čidla z přístroje je 0");
                // Ten digits with leading zeros: 12345 becomes "0000012345".
                Testy.frm.vyr_c_cidlo = vyr_c_cidlo.ToString("0000000000");
                Testy.frm.Uloz_do_table(parametr, Testy.frm.vyr_c_cidlo);
            }

            /// <summary>
            /// Initializes the device. It sets the clock, writes the password buffers, clears the
            /// archives and counters, and reads the current statuses. It then checks battery
            /// capacity and the serial number, and stores OK or the status text. NulujCitace
            /// receives paramKonst before this method reads it again, so it gets whatever an
            /// earlier call such as Typ_SystKonst or Oem loaded.
            /// </summary>
            private static void INIC()
            {
                string parametr = "INIC";

                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // nastav datum-cas
                PELMELIO.Pelmelio.WriteDatCas(usbC1, DATETIMEFabric.Now, 0);
                // nastav hesla
                byte[] hesla = new byte[8];
                // Both variants of WriteHeslo get the same newly allocated 8-byte array.
                PELMELIO.Pelmelio.WriteHeslo(usbC1, false, hesla);
                PELMELIO.Pelmelio.WriteHeslo(usbC1, true, hesla);
                byte[] passwd = new byte[80];
                PELMELIO.Pelmelio.WritePassword(usbC1, 801, passwd);
                // vynuluj archivy
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 34581);
                // nuluj citace
                PELMELIO.Pelmelio.NulujCitace(usbC1, paramKonst, param);
                // Further archive-clear calls, each with its own code value.
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 8192);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 16384);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 4096);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 2048);
                PELMELIO.Pelmelio.NulovaniArchivu(usbC1, 2);

                // Reads the current statuses in the range from W7_TAMPER1 to
                // W3_KOMUNIKACE_HLAVICE_KARTA as text; an empty result is stored as OK.
                Param_NV.STATUSOKAMZITY PrvniStatus = Param_NV.STATUSOKAMZITY.W7_TAMPER1;
                Param_NV.STATUSOKAMZITY2 PosledniStatus = Param_NV.STATUSOKAMZITY2.W3_KOMUNIKACE_HLAVICE_KARTA;
                string statusOkamzity = PELMELIO.Pelmelio.ReadStatusyOkamzity(usbC1, PrvniStatus, PosledniStatus);

                // proces testu bat
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                // The battery capacity is stored and checked only when the grid has a BAT_CAP_EVC
                // row; a failed Stav check stops the test.
                if (IsExist("BAT_CAP_EVC"))
                {
                    Testy.frm.Uloz_do_table("BAT_CAP_EVC", paramKonst.ZbyvaKapacitaBaterie.ToString(), 1);
                    if (!Stav("BAT_CAP_EVC")) throw new Exception("Chyba bapacity baterie");
                }
                // Convert.ToUInt32 throws if the serial number text in the form is empty or not a
                // number.
                if (!paramKonst.VyrobniCisloPristroje.Equals(System.Convert.ToUInt32(Testy.frm.txtVyrC.Text))) throw new Exception("VYR_C vyčtené z přístroje je (" + paramKonst.VyrobniCisloPristroje.ToString() + ")");
                TestPodsestavBoth(Vyr_c_zarizeni(usbC1), null, new int[] { 350, 351, 352 }, Testy.frm.txtVyrC.Text);
                Testy.frm.Uloz_do_table(parametr, String.IsNullOrEmpty(statusOkamzity) ? "OK" : statusOkamzity);
            }


            private static void Typ_SystKonst()
            {
                string parametr = "TYP_SYSTKONST";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // The constants are kept in the shared paramKonst field, which INIC also uses.
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                Testy.frm.Uloz_do_table(parametr, ((OBJEKTDATA)paramKonst).Typ.ToString());
            }
            private static void Oem()
            {
                string parametr = "OEM";
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // Same shared read as Typ_SystKonst, storing the oem value instead of the type.
                paramKonst = PELMELIO.Pelmelio.ReadSYSTEMDATAKONST(usbC1);
                Testy.frm.Uloz_do_table(parametr, paramKonst.oem.ToString());
            }

            /// <summary>
            /// Tests buttons S4 and S3 by asking the operator to hold each one, and S5 only from
            /// the first status read. Each result is stored before the next is handled.
            /// </summary>
            private static void Tlacitka_S3_S4_S5()
            {
                string parametr = "TL_S4";
                bool OK = true;
                bool OK2 = true;
                bool OK3 = true;
                int i = 0;
                Komunikace();
                PrilozHlavici();
                PrepON(usbC1);
                // The first read passes 1 as its second argument, where the later polls pass 10.
                byte datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC1, 1);
                // A flag starts true only if its bit is clear at the start. A button already
                // reported as pressed is stored as ERR without a prompt.
                OK &= !(datovyByte & 0x40).Equals(0x40); //S4 ESC
                OK2 &= !(datovyByte & 0x80).Equals(0x80); //S3 ENTER
                OK3 &= !(datovyByte & 0x08).Equals(0x08); //S5 UP

                // The prompt sound plays once, before both prompts, even if neither prompt is
                // shown.
                DB.Zahraj(DB.TypHlasky.prepnidipmos);
                if (OK)
                {
                    Testy.frm.textBoxResult.Text = "Podrž stlačené tlačítko S4 (ESC)";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.prepnidipmos);
                    // The loop counts down and a break leaves i at 1 or more, so i is 0 only after
                    // all 70 rounds passed without a confirmed press.
                    for (i = 70; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("TL_S3_4.jpg", "TL_S4_red.jpg");


                        wait.ms(200);
                        datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC1, 10);
                        if ((datovyByte & 0x40).Equals(0x40)) // ESC
                        {
                            wait.ms(700);
                            datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC1, 10);
                            // The bit must still be set after 700 ms, so the operator has to hold
                            // the button rather than tap it.
                            if ((datovyByte & 0x40).Equals(0x40)) // ESC
                            {
                                DB.Zahraj(DB.TypHlasky.povedlose);
                                break;
                            }
                        }
                    }
                    OK &= !i.Equals(0);
                }
                Testy.frm.Uloz_do_table(parametr, OK ? "OK" : "ERR");

                parametr = "TL_S3";
                Testy.frm.Blikej_gridem(parametr);
                if (OK2)
                {
                    Testy.frm.textBoxResult.Text = "Podrž stlačené tlačítko S3 (ENTER)";
                    Testy.frm.pictureBoxVysledek.Visible = true;
                    Testy.frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.prepnidipmos);
                    for (i = 70; i > 0; i--)
                    {
                        Testy.frm.DotazStopTest();
                        Testy.frm.CyklujImage("TL_S3_4.jpg", "TL_S3_red.jpg");
                        wait.ms(200);
                        datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC1, 10);
                        if ((datovyByte & 0x80).Equals(0x80)) // ENTER
                        {
                            wait.ms(700);
                            datovyByte = (byte)PELMELIO.Pelmelio.Protokol5Toshiba1(usbC1, 10);
                            if ((datovyByte & 0x80).Equals(0x80)) // ENTER
                            {
                                DB.Zahraj(DB.TypHlasky.povedlose);
                                break;
                            }
                        }
                    }
                    // As with S4, a timeout leaves i at 0 and turns the result into ERR.
                    OK2 &= !i.Equals(0);
                }
                Testy.frm.Uloz_do_table(parametr, OK2 ? "OK" : "ERR");

                parametr = "TL_S5";
                Testy.frm.Blikej_gridem(parametr);
                // S5 gets no prompt; only the first status read decides it.
                Testy.frm.Uloz_do_table(parametr, OK3 ? "OK" : "ERR");
                // The prompt picture and text are cleared only here, after all three results are
                // stored.
                Testy.frm.pictureBoxVysledek.Visible = false;
                Testy.frm.textBoxResult.Text = String.Empty;
            }
        }
    }
}
#endregion
