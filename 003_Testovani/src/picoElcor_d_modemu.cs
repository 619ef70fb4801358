/*
 * Test steps for a modem board, run on a tester: MUXNastav and DMUXNastav route signals, MNastav
 * picks the meter range and MCti reads it, ZNastav sets the supply voltage and BINNastav drives a
 * binary output. Most steps route, set a voltage, wait, then measure with CekejNaIntervalPrumerMin
 * or CekejNaHodnotu, and store the result with frm.Uloz_do_table, often under both a _MIN and a
 * _MAX key. Modem traffic goes through PrepModemBd, which finds a baud rate the modem answers on
 * and switches it to the wanted rate; WriteATprikaz builds on it. The shared flag Syshalt records
 * that SYSHALT has been sent: several steps send it only when the flag is false, IVST1 and
 * UNAP_38_2 always send it, and U_I_LIM, UNAP_38_1 and UNAP_38_2 clear it at the end. Failures
 * either throw an exception or are stored as "ERR" text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class picoElcor_d_modemu
        {
            /// <summary>
            /// Checks SIM contact by reading a resistance on range MVST2, where a reading below 20
            /// counts as contact. With contact on the first reading it returns at once. Otherwise
            /// it prompts the operator and polls up to 25 times, about once a second. It throws
            /// only when exception is true and the last reading still showed no contact.
            /// </summary>
            static void VlozSIM(bool exception)
            {
                double
               Rkont;
                bool vys;

                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V5, Tester.MUX3.V7, Tester.MUX4.V7, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V0);
                Testy.DMUXNastav(0, 0, 3, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST2, 0);
                Testy.MCti(out Rkont);
                vys = (Rkont < 20);

                if (!vys)
                {
                    DB.Zahraj(DB.TypHlasky.SIM);
                    frm.textBoxResult.Text = "Vložte SIM kartu do jehlového pole";
                    frm.pictureBoxVysledek.Visible = true;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.SIM);
                    MonitorPrint("\r\nČekám na vložení SIM karty");
                    // Counts down from 25 to 1 and prints the remaining count on each pass, so the
                    // operator gets about 25 seconds in total.
                    for (int i = 25; i > 0; i--)
                    {
                        frm.DotazStopTest();
                        frm.CyklujImage("SIM1.jpg", "SIM2.jpg");
                        Testy.MCti(out Rkont);
                        vys = (Rkont < 20);
                        if (vys)
                        {
                            // A reading below 20 is accepted only if a second reading 500 ms later
                            // is also below 20. If the second reading fails, vys is false again
                            // and polling goes on.
                            wait.ms(500);
                            Testy.MCti(out Rkont);
                            vys = (Rkont < 20);
                            if (vys)
                            {
                                DB.Zahraj(DB.TypHlasky.Hotovo);
                                break;
                            }
                        }
                        MonitorPrint(i.ToString("0") + " ");
                        wait.ms(1000);
                    }
                    // Runs only on the prompt path, so the prompt text is cleared whether or not
                    // the SIM was found.
                    frm.textBoxResult.Text = string.Empty;
                }
                // Hidden on both paths, including when contact was present from the start.
                frm.pictureBoxVysledek.Visible = false;
                if (!vys && exception)
                    throw new Exception("Nebyla vložena SIM karta(Rkont>20Ohm");
            }

            /// <summary>
            /// Sets the supply to U, measures what actually arrives, then corrects by the error
            /// once. Example: with U = 3.6 and a reading of 3.5, the supply is set to 3.6 + 0.1 =
            /// 3.7. zatez picks MUX2.V1 instead of MUX2.V7 for the routing.
            /// </summary>
            static void NapajeniKalibrovane(double U, bool zatez)
            {
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, zatez ? Tester.MUX2.V1 : Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                DMUXNastav(0, 0, 0, 3, 0, 6, 2, 0);
                MNastav(Tester.MERVST.MVST1, 0);

                ZNastav(U);
                wait.ms(1000);
                double u;
                MCti(out u);
                u = U + (U - u);
                ZNastav(u);
            }

            /// <summary>
            /// Powers the modem at 3.6 V, routes its port, and tries each rate in rychlostiBd in
            /// turn as the host port rate. At each rate it sends ATBAUD with the requested rate
            /// appended. Example: (38400, 38400, 115200, 4800) tries 38400 first; if the modem
            /// answers there it returns true. If it only answers at 115200, the host moves to 38400
            /// and ATW must be confirmed. A failed ATW falls through to the next candidate rate. An
            /// empty list, or no confirmed rate, returns false.
            /// </summary>
            static bool PrepModemBd(Usb.USB usb, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                ZNastav(3.6);
                Testy.MUXNastav(Tester.MUX0.V6, Tester.MUX1.V5, Tester.MUX2.V1, Tester.MUX3.V7, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V0);
                DMUXNastav(0, 0, 2, 0, 0, 0, 0, 0);

                BINNastav(2);
                for (int i = 0; i < rychlostiBd.Length; i++)
                {
                    usb.SetBaud(rychlostiBd[i]);
                    MonitorPrint("\r\n==========\r\npřepínám na " + pozadovaneBd);
                    if (ModemAnswer(usb, usb, ATBAUD + pozadovaneBd, OK, repeatWakeup))
                    {
                        // When the modem already runs at the requested rate, nothing changes, so
                        // ATW is not sent.
                        if (rychlostiBd[i].Equals(pozadovaneBd))
                        {
                            return true;
                        }
                        else
                        {
                            // The host port must follow the modem to the new rate before ATW,
                            // because the modem answers at that rate after it accepts ATBAUD.
                            usb.SetBaud(pozadovaneBd);
                            MonitorPrint("\r\n==========\r\nuložení konfigurace");
                            if (ModemAnswer(usb, usb, ATW, OK, repeatRead))
                                return true;
                        }
                    }
                }
                return false;
            }

            /// <summary>
            /// Throws if the rate switch fails or if the command is not confirmed with OK. The
            /// caller's voltage and routing are left as PrepModemBd set them, so callers set their
            /// own afterwards.
            /// </summary>
            static void WriteATprikaz(Usb.USB usb, string prikazAT, uint pozadovaneBd, params uint[] rychlostiBd)
            {
                if (!PrepModemBd(usb, pozadovaneBd, rychlostiBd))
                    throw new Exception("Nepodařilo se přepnout modem na " + pozadovaneBd + "Bd");

                MonitorPrint("\r\n==========\r\nzápis AT příkazu");
                if (!ModemAnswer(usb, usb, prikazAT, OK, repeatWakeup))
                    throw new Exception("AT příkaz nepotvrzen OK");
            }

            /// <summary>
            /// Sets 3.7 V on range MVST3 and waits 4 s before averaging. It stores the absolute
            /// value of the reading under both IKL_OFF_MIN and IKL_OFF_MAX.
            /// </summary>
            static void IKL_OFF()
            {
                string key = "IKL_OFF_MIN";
                double IKL_3_7;
                ZNastav(3.7);
                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V7, Tester.MUX4.V0, Tester.MUX5.V7, Tester.MUX6.V7, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);
                BINNastav(2);
                wait.ms(4000);
                CekejNaIntervalPrumerMin(key, out IKL_3_7, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, Math.Abs(IKL_3_7).ToString(), 3);
                frm.Uloz_do_table("IKL_OFF_MAX", Math.Abs(IKL_3_7).ToString(), 3);
            }

            /// <summary>
            /// Needs a SIM (throws without one), sends every line of the configuration file to the
            /// modem at 38400 Bd, then reads the IMEI. The supply is switched off at the end only
            /// if no exception was thrown before that point.
            /// </summary>
            static void PROG_MODEM()
            {
                string key = "PROG_MODEM", data, imeiHex, response;
                data = imeiHex = response = string.Empty;

                VlozSIM(true);
                // The file path is the startup path joined by plain string concatenation with the
                // PATH cell of the current grid row, so that cell must supply any leading
                // separator.
                string cesta = Application.StartupPath + frm.grid.Rows[frm.idRowGrid].Cells["PATH"].Value.ToString();
                if (!File.Exists(cesta)) throw new Exception("(!File.Exists(" + cesta + "))");

                if (!PrepModemBd(usbC0, 38400, 38400, 115200, 4800))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\nzápis ze souboru");
                // Stops at the first line that is not confirmed with OK and records it in data. An
                // empty file sends nothing and counts as success.
                foreach (string line in File.ReadAllLines(cesta))
                {
                    if (!ModemAnswer(usbC0, usbC0, line, OK, repeatRead))
                    {
                        data = "(zápis ze souboru " + line + " na 38400Bd)";
                        break;
                    }
                }
                // data stays empty only when every line was confirmed, and that is stored as "OK".
                frm.Uloz_do_table(key, string.IsNullOrEmpty(data) ? "OK" : "ERR" + data);

                // The IMEI is read only after a complete file write.
                if (string.IsNullOrEmpty(data))
                {
                    MonitorPrint("\r\n==========\r\nčtení IMEI");
                    if (ModemAnswer(usbC0, usbC0, IMEI, OK, ref response, repeatRead, 1000))
                    {
                        // OnlyDigitLine extracts the IMEI from the response. It is written to the
                        // database together with the serial number from txtVyrC and also stored
                        // under its own key.
                        imeiHex = OnlyDigitLine(response);
                        GenDB.DB.DeleteInsertIMEI(imeiHex, frm.txtVyrC.Text);
                        MonitorPrint("\r\n==========\r\nIMEI: " + imeiHex + "\r\npro VYR_C: " + frm.txtVyrC.Text + "\r\nzapsán do tabulky dbo.IMEI\r\n==========");
                        frm.Uloz_do_table("IMEI", imeiHex);
                    }
                    // Writes the PROG_MODEM key a second time, now with the IMEI or an ERR text in
                    // place of "OK".
                    frm.Uloz_do_table(key, !string.IsNullOrEmpty(imeiHex) ? imeiHex : "ERR (čtení IMEI na 38400Bd)");
                }
                ZNastav(0);
                wait.ms(300);
            }

            /// <summary>
            /// Reads the firmware version at 38400 Bd. The value is the response line FindLine
            /// returns for FWVER, with the FWVER text removed and trimmed. If there is no answer or
            /// the result is empty, "ERR" is stored instead.
            /// </summary>
            static void VER_SW_MODEM()
            {
                string key = "VER_SW_MODEM", response, Text;
                response = Text = string.Empty;
                if (!PrepModemBd(usbC0, 38400, 38400, 115200, 4800))
                    throw new Exception("Nepodařilo se přepnout modem na 38400Bd");

                MonitorPrint("\r\n==========\r\nčtení VER FW");
                if (ModemAnswer(usbC0, usbC0, FW, OK, ref response, repeatWakeup, 1000))
                {
                    Text = FindLine(response, FWVER).Replace(FWVER, "").Trim();
                }
                frm.Uloz_do_table(key, !string.IsNullOrEmpty(Text) ? Text : "ERR (čtení VER FW na 38400Bd)");
            }

            /// <summary>
            /// Measures input current on range MVST3 at 1.8 V and then at 3.7 V. Each value is
            /// stored under both its MIN and MAX key.
            /// </summary>
            static void IVST()
            {
                string key = "IVST_1.8_MIN";
                double IVST;
                // SYSHALT is sent only once until a later step clears Syshalt. It is sent before
                // the routing because PrepModemBd sets its own voltage and routing.
                if (!Syshalt)
                {
                    WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                    Syshalt = true;
                }
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V7, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V7, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);
                BINNastav(2);
                ZNastav(1.8);
                Testy.CekejNaIntervalPrumerMin(key, out IVST, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, IVST.ToString(), 3);
                frm.Uloz_do_table("IVST_1.8_MAX", IVST.ToString(), 3);

                key = "IVST_3.7_MIN";
                ZNastav(3.7);
                Testy.CekejNaIntervalPrumerMin(key, out IVST, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, IVST.ToString(), 3);
                frm.Uloz_do_table("IVST_3.7_MAX", IVST.ToString(), 3);
            }

            /// <summary>
            /// Measures voltage on range MVST1 with DMUX channel 4 at 2, first at 1.8 V and then at
            /// 3.7 V. SYSHALT is sent first if needed, for the same reason as in IVST.
            /// </summary>
            static void UNAP38()
            {
                string key = "UNAP38_1.8_MIN";
                double UNAP38;
                if (!Syshalt)
                {
                    WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                    Syshalt = true;
                }
                ZNastav(1.8);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);
                frm.Uloz_do_table("UNAP38_1.8_MAX", UNAP38.ToString(), 3);

                key = "UNAP38_3.7_MIN";
                ZNastav(3.7);
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);
                frm.Uloz_do_table("UNAP38_3.7_MAX", UNAP38.ToString(), 3);
            }

            /// <summary>
            /// Measures voltage at 3.6 V with MUX4 on V1 (ON), then with MUX4 on V0 (OFF).
            /// Everything else stays the same between the two readings.
            /// </summary>
            static void UNAP38_ON_OFF()
            {
                string key = "UNAP38_3.6_ON_MIN";
                double UNAP38_on_off;
                if (!Syshalt)
                {
                    WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                    Syshalt = true;
                }
                ZNastav(3.6);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38_on_off, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, UNAP38_on_off.ToString(), 3);
                frm.Uloz_do_table("UNAP38_3.6_ON_MAX", UNAP38_on_off.ToString(), 3);

                key = "UNAP38_3.6_OFF";
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V0, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                // The OFF reading uses CekejNaHodnotu and has one key, with no MIN/MAX pair.
                Testy.CekejNaHodnotu(key, out UNAP38_on_off, 3, 100, 15000, 300);
                frm.Uloz_do_table(key, UNAP38_on_off.ToString(), 3);
            }

            /// <summary>
            /// Calibrates the supply with KalibraceU from a reading taken at 2.5 V. On that supply
            /// it measures UMP1 (voltage), I_LIM (current on the same routing), and three more
            /// voltages on changed routing.
            /// </summary>
            static void U_I_LIM()
            {
                string key = "UMP1_MIN";
                double UMP1, ILIM, UMP28_ILIM;
                double U25, U30;
                UMP1 = ILIM = UMP28_ILIM = 0;
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                ZNastav(2.5);
                wait.ms(200);
                MCti(out U25);
                // U30 is the KalibraceU result and becomes the supply setting for every reading
                // that follows.
                U30 = KalibraceU(2.5, U25, 1);
                ZNastav(U30);


                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out UMP1, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UMP1.ToString(), 3);
                frm.Uloz_do_table("UMP1_MAX", UMP1.ToString(), 3);

                key = "I_LIM_MIN";
                Testy.MNastav(Tester.MERVST.MVST3, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out ILIM, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, ILIM.ToString(), 3);
                frm.Uloz_do_table("I_LIM_MAX", ILIM.ToString(), 3);

                key = "UMP28_ILIM_MIN";
                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V7, Tester.MUX4.V1, Tester.MUX5.V3, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 1, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out UMP28_ILIM, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UMP28_ILIM.ToString(), 3);
                frm.Uloz_do_table("UMP28_ILIM_MAX", UMP28_ILIM.ToString(), 3);


                key = "UMP3_ILIM_MIN";
                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V7, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V3);
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 3);
                wait.ms(200);
                // UMP28_ILIM is reused for the UMP3 and UMP4 readings, so after them it holds the
                // UMP4 value.
                Testy.CekejNaIntervalPrumerMin(key, out UMP28_ILIM, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UMP28_ILIM.ToString(), 3);
                frm.Uloz_do_table("UMP3_ILIM_MAX", UMP28_ILIM.ToString(), 3);

                key = "UMP4_ILIM_MIN";
                Testy.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out UMP28_ILIM, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UMP28_ILIM.ToString(), 3);
                frm.Uloz_do_table("UMP4_ILIM_MAX", UMP28_ILIM.ToString(), 3);

                // dUMP1_MP4 is UMP1 minus the last value held in UMP28_ILIM, which is the UMP4
                // reading.
                frm.Uloz_do_table("dUMP1_MP4", (UMP1 - UMP28_ILIM).ToString(), 3);
                // Clearing the flag makes the next step that checks Syshalt send SYSHALT again.
                Syshalt = false;
            }

            /// <summary>
            /// Measures current and voltage at 2 V and at 3.6 V, each time on a supply calibrated
            /// in two passes. SYSHALT is always sent here, whatever Syshalt holds.
            /// </summary>
            static void IVST1()
            {
                string key = "IVST_2_MIN";
                double
                IVST_2, UNAP38_2 = 0,
                U25 = 0, kali = 0;
                ZNastav(2);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V0);
                Testy.DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                wait.ms(200);
                MCti(out U25);
                // First pass: KalibraceU gives a setting from the reading at 2 V.
                kali = KalibraceU(2, U25, 1);
                ZNastav(kali);
                wait.ms(200);
                MCti(out U25);
                // Second pass adds the remaining error. Example: setting 2.05 with a reading of
                // 1.98 gives 2 - 1.98 + 2.05 = 2.07.
                kali = 2 - U25 + kali;
                ZNastav(kali);
                BINNastav(0);
                // PrepModemBd inside this call sets 3.6 V and its own routing. That is why the
                // calibrated voltage, the routing and the meter range are set again right after
                // it.
                WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                Syshalt = true;
                ZNastav(kali);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V0);
                Testy.DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out IVST_2, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, IVST_2.ToString(), 3);
                frm.Uloz_do_table("IVST_2_MAX", IVST_2.ToString(), 3);

                key = "UNAP38_2_MIN";
                // Switching DMUX channel 4 to 2 and the range to MVST1 moves from the current
                // reading to the supply-voltage reading.
                Testy.DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38_2, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38_2.ToString(), 3);
                frm.Uloz_do_table("UNAP38_2_MAX", UNAP38_2.ToString(), 3);

                key = "IVST_3.6_MIN";
                ZNastav(3.6);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);
                wait.ms(200);
                // Same two-pass calibration, now for 3.6 V, with MUX7 on V7 instead of V0.
                MCti(out U25);
                kali = KalibraceU(3.6, U25, 1);
                ZNastav(kali);
                wait.ms(200);
                MCti(out U25);
                kali = 3.6 - U25 + kali;
                ZNastav(kali);
                BINNastav(0);
                WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                Syshalt = true;
                ZNastav(kali);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V7, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 7, 3, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out IVST_2, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, IVST_2.ToString(), 3);
                frm.Uloz_do_table("IVST_3.6_MAX", IVST_2.ToString(), 3);

                key = "UNAP38_3.6_MIN";
                Testy.DMUXNastav(0, 0, 7, 2, 0, 0, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38_2, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38_2.ToString(), 3);
                frm.Uloz_do_table("UNAP38_3.6_MAX", UNAP38_2.ToString(), 3);
            }

            

            /// <summary>
            /// At 3 V it takes three voltage readings with CekejNaHodnotu: first with BINNastav(2),
            /// then BINNastav(18), then BINNastav(34) together with MUX2 and DMUX channel 3
            /// rerouted. After that it measures current on MVST3 as IVST_K1.
            /// </summary>
            static void UNAP_38_1()
            {
                string key = "UNAP38_3";
                double UNAP38;
                if (!Syshalt)
                {
                    WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                    Syshalt = true;
                }
                ZNastav(3);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 3, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                wait.ms(200);
                // The first reading uses different CekejNaHodnotu arguments from the later ones.
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 200, 5000, 1000);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);

                key = "UNAP38_4";
                BINNastav(18);
                wait.ms(200);
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);

                key = "UNAP38_01";
                BINNastav(34);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 7, 2, 0, 3, 0, 0);

                wait.ms(200);
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);

                key = "IVST_K1_MIN";
                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 3, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);

                wait.ms(200);
                // The UNAP38 variable is reused here to hold the current reading for IVST_K1.
                Testy.CekejNaIntervalPrumerMin(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);
                frm.Uloz_do_table("IVST_K1_MAX", UNAP38.ToString(), 3);
                // Clears the flag so the next step that checks Syshalt sends SYSHALT again.
                Syshalt = false;
            }
            /// <summary>
            /// Same sequence as UNAP_38_1 with keys ending in _2 and DMUX channels 6 and 7 at 2
            /// instead of 3. Here SYSHALT is always sent after BINNastav(0), and the flag is
            /// cleared at the end.
            /// </summary>
            static void UNAP_38_2()
            {
                string key = "UNAP38_3_2";
                double UNAP38, IVST;
                BINNastav(0);
                WriteATprikaz(usbC0, SYSHALT, 38400, 38400, 115200, 4800);
                Syshalt = true;
                // The 3 V supply and routing are set after SYSHALT, replacing the 3.6 V and
                // routing that PrepModemBd left behind.
                ZNastav(3);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 2, 0, 0);
                Testy.MNastav(Tester.MERVST.MVST1, 0);
                BINNastav(2);
                wait.ms(200);
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);

                key = "UNAP38_4_2";
                BINNastav(18);
                wait.ms(200);
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);

                key = "UNAP38_01_2";
                BINNastav(34);
                MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V1, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 7, 2, 0, 2, 0, 0);

                wait.ms(200);
                Testy.CekejNaHodnotu(key, out UNAP38, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, UNAP38.ToString(), 3);


                key = "IVST_K2_MIN";
                Testy.MUXNastav(Tester.MUX0.V7, Tester.MUX1.V7, Tester.MUX2.V7, Tester.MUX3.V3, Tester.MUX4.V1, Tester.MUX5.V1, Tester.MUX6.V2, Tester.MUX7.V7);
                Testy.DMUXNastav(0, 0, 0, 2, 0, 0, 2, 0);
                Testy.MNastav(Tester.MERVST.MVST3, 0);

                wait.ms(200);
                Testy.CekejNaIntervalPrumerMin(key, out IVST, 3, 100, 5000, 300);
                frm.Uloz_do_table(key, IVST.ToString(), 3);
                frm.Uloz_do_table("IVST_K2_MAX", IVST.ToString(), 3);
                Syshalt = false;
            }

        }
    }
}
