/*
 * Runs one test step per method on the device under test, mostly over the usbC0 link, and writes
 * each result into the form's result table with frm.Uloz_do_table, usually the same reading under
 * both a _MIN and a _MAX row name. Most steps take a fresh instantaneous-value snapshot into the
 * shared okam field and pick one quantity out of it by its designation. Other steps set the
 * tester's MUX, DMUX, Z, BIN and meter settings and read the meter with MCti. TLAK_ETALON reads a
 * reference pressure sensor over usbC1 by Modbus. It must run before the pressure error steps and
 * BAROMETR_CALIB, because they read its recorded value back through Namereno. Conditions that must
 * stop the run are raised as exceptions, while other outcomes are only recorded in the table.
 */
using System;
using System.Linq;
using Telves.Comms.Core.Enums;
using static Telves.Comms.Core.DataFabric.PARAM;
using GenDB;
using Ciselniky;
using MODBUS;
using PELMELIO;
using Tester;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class elcorLite_d_OTK
        {
            /// <summary>
            /// Polls the device with a date/time read until one succeeds, for up to maxPokusu
            /// passes about 500 ms apart; the operator prompt appears only after the first failed
            /// read.
            /// </summary>
            private static void PrilozHlavici()
            {
                int i;

                for (i = 1; i <= maxPokusu; i++)
                {
                    frm.DotazStopTest();

                    try
                    {
                        Pelmelio.ReadDatCas(usbC0);
                        // A successful read leaves the loop with i at most maxPokusu, which the
                        // timeout check after the loop relies on.
                        break;
                    }
                    catch (Exception)
                    {
                    }

                    // Prompt, sound and colour are set once, on the first failure, and stay up for
                    // the remaining passes.
                    if (i.Equals(1))
                    {
                        DB.Zahraj(DB.TypHlasky.VLOZ_KLAVESU);
                        frm.textBoxResult.Text = "Priloz hlavici";
                        frm.pictureBoxVysledek.Visible = true;
                        frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.VLOZ_KLAVESU);
                    }

                    frm.CyklujImage(@"BezHie.jpg", @"SHie.jpg");

                    MonitorPrint("\r\nPřilož hlavičku " + i.ToString() + " sec");
                    wait.ms(500);
                }

                // The loop only ends with i == maxPokusu + 1 when every read threw; with maxPokusu
                // = 10, ten failed reads lead to this exception.
                if (i.Equals(maxPokusu + 1)) throw new Exception("hlavička nepřiložena(timeOut=" + maxPokusu.ToString() + "sec)");

                // The picture is visible only if at least one read failed, so a head that was
                // present from the start gets no OK sound and nothing to clear.
                if (frm.pictureBoxVysledek.Visible)
                {
                    DB.Zahraj(DB.TypHlasky.OK);
                    frm.textBoxResult.Text = string.Empty;
                    frm.pictureBoxVysledek.Visible = false;
                }
            }

            /// <summary>
            /// Prompts the operator for each key in turn and polls the keyboard-state command until
            /// the expected code appears or maxPokusu polls are used up, then records OK or ERR
            /// under the key's row name.
            /// </summary>
            private static void Klavesy()
            {
                // Each entry pairs a result-table row name with the code expected in the first
                // reply byte; SMECH1 and SMECH2 reuse the codes of S1 and S2, so the check below
                // cannot tell those pairs apart.
                var keys = new[]
                {
                    new {parametr = "S1", Popis = "enter",   Keyboard = 0x01, img = @"Elcor3_Klav1.png"},
                    new {parametr = "S4", Popis = "nahoru",  Keyboard = 0x08, img = @"Elcor3_Klav4.png"},
                    new {parametr = "S3", Popis = "vpravo",  Keyboard = 0x10, img = @"Elcor3_Klav3.png"},
                    new {parametr = "S6", Popis = "dolu",    Keyboard = 0x20, img = @"Elcor3_Klav6.png"},
                    new {parametr = "S5", Popis = "vlevo",   Keyboard = 0x04, img = @"Elcor3_Klav5.png"},
                    new {parametr = "S2", Popis = "ESC",     Keyboard = 0x02, img = @"Elcor3_Klav2.png"},
                    new {parametr = "SMECH1", Popis = "enter",   Keyboard = 0x01, img = @"MECH_1.png"},
                    new {parametr = "SMECH2", Popis = "ESC",     Keyboard = 0x02, img = @"MECH_2.png"},
                };

                string namerene = string.Empty;
                byte[] data = new byte[] { };

                DB.Zahraj(DB.TypHlasky.VLOZ_KLAVESU);
                // The device is reset once, before the first key is prompted.
                Pelmelio.ResetToshiba(usbC0);

                for (int i = 0; i < keys.Length; i++)
                {
                    // Rows that are not in the test table are skipped, so only the keys defined
                    // for this product are prompted and recorded.
                    if (!IsExist(keys[i].parametr)) continue;

                    frm.pictureBoxVysledek.Visible = true;
                    frm.NastavImage(keys[i].img);
                    frm.Blikej_gridem(keys[i].parametr);
                    frm.textBoxResult.Text = "Podrž jen klávesu: " + keys[i].parametr;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.VLOZ_KLAVESU);

                    MonitorPrint("\r\n\r\nČekám na klávesu " + keys[i].parametr + " (" + keys[i].Popis + ", 0x" + keys[i].Keyboard.ToString("X2") + ")");

                    // Up to maxPokusu polls per key, 300 ms apart, each preceded by a stop-request
                    // check.
                    for (int j = 0; j < maxPokusu; j++)
                    {
                        frm.DotazStopTest();
                        wait.ms(300);

                        try
                        {
                            data = Pelmelio.Protokol5Toshiba(usbC0, VYROBNI_PRIKAZ.CTI_STAVU_KLAVESNICE);
                        }
                        catch
                        {
                            // A failed read is handled like an empty answer: the attempt is logged
                            // without a code and polling goes on.
                            data = null;
                        }

                        // Reset to ERR on every attempt, so OK is left only by the attempt that
                        // sees the expected code.
                        namerene = "ERR";
                        MonitorPrint("\r\nPokus c." + (j+1).ToString("0") + ": ");

                        if(data != null)
                        {
                            MonitorPrint("0x" + data[0].ToString("X2"));
                            // For logging only. FirstOrDefault returns the first entry with that
                            // code, so 0x01 is shown as S1 even while SMECH1 is being tested.
                            var klavesa = keys.FirstOrDefault(x => x.Keyboard == data[0]);
                            if (klavesa != null)
                                MonitorPrint(" - " + klavesa.parametr + " (" + klavesa.Popis + ")");

                            // Only the first byte of the reply is compared, and it must equal the
                            // expected code exactly.
                            if (data[0] == keys[i].Keyboard)
                            {
                                namerene = "OK";
                                DB.Zahraj(DB.TypHlasky.OK);
                                break;
                            }
                        }

                    }
                    // The error sound plays once per failed key, after all of its attempts are
                    // used.
                    if (namerene.Equals("ERR")) DB.Zahraj(DB.TypHlasky.ERR);

                    frm.Uloz_do_table(keys[i].parametr, namerene);
                }
                frm.pictureBoxVysledek.Visible = false;
            }

            /// <summary>
            /// Reads BV once a second until it lies strictly between the Ubat_EVC_MIN and
            /// Ubat_EVC_MAX limits or seven reads have been made. It then records the last reading
            /// under both row names, whether or not that reading came into range.
            /// </summary>
            private static void Ubat_EVC_MIN()
            {
                string tisk = "Ubat_EVC_MIN";
                double H = 0;
                long pocitadlo = 0;

                double Hmin = Convert.ToDouble(Hodnota("Ubat_EVC_MIN"));
                double Hmax = Convert.ToDouble(Hodnota("Ubat_EVC_MAX"));

                MonitorPrint("\r\nStart CekejNaInterval min = (" + Hmin.ToString() + "), max = (" + Hmax.ToString() + ")");

                // The counter is only incremented while the value is out of range, because &&
                // short-circuits. With Hmin 3.0, Hmax 3.8 and readings stuck at 2.9, the counter
                // goes from 1 to 7 and the loop stops after the seventh read.
                do
                {
                    // okam is shared state that every snapshot step overwrites, so a step only
                    // uses values from its own read.
                    okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                    H = Pelmelio.ActualValueByOznaceni(okam, "BV");
                    ZapisNamereno(tisk, H, 3);
                    wait.s(1);

                } while ((!(Hmin < H) || !(H < Hmax)) && ((pocitadlo = pocitadlo + 1) < 7));

                frm.Uloz_do_table(tisk, H.ToString(), 2);
                frm.Uloz_do_table("Ubat_EVC_MAX", H.ToString(), 2);
            }

            /// <summary>
            /// Takes a single snapshot of BC and writes it under both the _MIN and the _MAX row
            /// name, the pattern most steps below follow.
            /// </summary>
            private static void CAP_BAT_EVC_MIN()
            {
                string tisk = "CAP_BAT_EVC_MIN";
                double H = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                H = Pelmelio.ActualValueByOznaceni(okam, "BC");

                frm.Uloz_do_table(tisk, H.ToString(), 2);
                frm.Uloz_do_table("CAP_BAT_EVC_MAX", H.ToString(), 2);
            }

            /// <summary>
            /// Applies the Z, BIN and averaged-current meter settings and waits one second before a
            /// single meter read. The reading goes to both rows and OdpojSignal runs afterwards.
            /// </summary>
            private static void I_STINENI_GND_MIN()
            {
                string tisk = "I_STINENI_GND_MIN";
                double l_iLevy = 0;

                ZNastav(0, 15);
                BINNastav(BINPIN.DO_24V, true);
                MNastav(MERVST.Iavg, 0);
                wait.ms(1000);
                MCti(out l_iLevy);

                frm.Uloz_do_table(tisk, l_iLevy.ToString(), 2);
                frm.Uloz_do_table("I_STINENI_GND_MAX", l_iLevy.ToString(), 2);
                OdpojSignal();
            }

            /// <summary>
            /// Single snapshot of BV_MOD, recorded under the MODEM row names.
            /// </summary>
            private static void Ubat_MODEM_MIN()
            {
                string tisk = "Ubat_MODEM_MIN";
                double H = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                H = Pelmelio.ActualValueByOznaceni(okam, "BV_MOD");

                frm.Uloz_do_table(tisk, H.ToString(), 2);
                frm.Uloz_do_table("Ubat_MODEM_MAX", H.ToString(), 2);
            }

            /// <summary>
            /// The archive is cleared before the factory diagnostic value UBATMOD_UL is read, and
            /// that value goes to both rows.
            /// </summary>
            private static void Ubat_MODEM_ULTRALITE_MIN()
            {
                string tisk = "Ubat_MODEM_ULTRALITE_MIN";

                Pelmelio.NulovaniArchivu(usbC0, 4096);
                var hodnota = TovarniDiagHodnota("UBATMOD_UL");

                frm.Uloz_do_table(tisk, hodnota.ToString(), 2);
                frm.Uloz_do_table("Ubat_MODEM_ULTRALITE_MAX", hodnota.ToString(), 2);
            }

            /// <summary>
            /// Reads the same BV_MOD designation as Ubat_MODEM_MIN and records it under the
            /// ULTRALITE row names.
            /// </summary>
            private static void Usc_MODEM_ULTRALITE_MIN()
            {
                string tisk = "Usc_MODEM_ULTRALITE_MIN";
                double H = 0;                

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                H = Pelmelio.ActualValueByOznaceni(okam, "BV_MOD");

                frm.Uloz_do_table(tisk, H.ToString(), 2);
                frm.Uloz_do_table("Usc_MODEM_ULTRALITE_MAX", H.ToString(), 2);
            }

            /// <summary>
            /// Same pattern as CAP_BAT_EVC_MIN for BC_MOD, but it passes 1 instead of 2 as the last
            /// argument of Uloz_do_table.
            /// </summary>
            private static void CAP_BAT_MODEM_MIN()
            {
                string tisk = "CAP_BAT_MODEM_MIN";
                double H = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                H = Pelmelio.ActualValueByOznaceni(okam, "BC_MOD");

                frm.Uloz_do_table(tisk, H.ToString(), 1);
                frm.Uloz_do_table("CAP_BAT_MODEM_MAX", H.ToString(), 1);
            }

            /// <summary>
            /// Reads the reference pressure over usbC1 by Modbus from device 248 and records it as
            /// TLAK_ETALON. It then records the age of that sensor's calibration as
            /// TLAK_ETALON_TRIM_TIME and aborts the run if Stav rejects it.
            /// </summary>
            private static void TLAK_ETALON()
            {
                string tisk = "TLAK_ETALON";
                double minimum;
                double maximum;
                double namereno;
                long sn;

                MUXNastav(MUX0.COMM_IS_LINK_1, MUX1.TERMISTOR, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.sberinze3, MUX7.sberinze3);
                DMUXNastav(6, 6, 0, 0, 0, 0, 0, 0);
                wait.ms(100);

                usbC1.Open_Desc("PPZ148C0", 38400);
                usbC1.SetDtr(true);
                // Continuous measurement is started before the range registers and the raw value
                // are read.
                Modbus.FSCoilModbus(usbC1, 248, CA.StartKontinMer, true, 3);
                Modbus.CtiRegModbusVeris(usbC1, out minimum, 248, 7, 2);
                Modbus.CtiRegModbusVeris(usbC1, out maximum, 248, 9, 2);
                Modbus.CtiRegModbus(usbC1, out sn, 248, 81, 1, 2);

                // Linear scaling of the 16-bit raw value into the range read from registers 7 and
                // 9; with min 0, max 1100 and raw 13107, 13107 / 65535 = 0.2 and 0.2 * 1100 + 0 =
                // 220.
                namereno = (sn / 65535.0) * (maximum - minimum) + minimum; 

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);

                tisk = "TLAK_ETALON_TRIM_TIME";
                // sn is reused here: the raw pressure value is replaced by the value printed and
                // looked up as the sensor serial number.
                Modbus.CtiRegModbus(usbC1, out sn, 248, 2, 2, 2);
              
                // The lookup pairs the serial number with the fixed value 2884, and a missing row
                // is a hard failure.
                var table = DB.GetEtalonKalib((uint)sn, 2884);
                if (table == null || table.Rows.Count == 0) throw new Exception("Chybí záznam o kalibraci čidla SN:" + sn.ToString());

                var datum = DateTime.Parse(table.Rows[0]["DATCAS"].ToString());

                // Age of the calibration in hours, so a DATCAS 36 hours ago gives 36. When STAV is
                // false the age is replaced by 9999, and Stav then judges that value against the
                // row's limits.
                namereno = (DateTime.Now - datum).TotalHours;
                if (!(bool)table.Rows[0]["STAV"]) namereno = 9999;

                MonitorPrint("\r\nSN etalonu " + sn.ToString());
                MonitorPrint("\r\nDatum kalibrace " + table.Rows[0]["DATCAS"]?.ToString());
                MonitorPrint("\r\nStav " + table.Rows[0]["STAV"]?.ToString());

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                // A rejected trim time aborts the run by exception, before OdpojSignal is reached.
                if (!Stav(tisk)) throw new Exception("Prošlá kalibrace barometrického etalonu");
                OdpojSignal();
            }

            /// <summary>
            /// Single snapshot of p1, recorded under both TLAK1 row names.
            /// </summary>
            private static void TLAK1_MIN()
            {
                string tisk = "TLAK1_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "p1");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TLAK1_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// The error is the etalon reading minus the TLAK1 reading, both taken back from the
            /// table, so TLAK_ETALON and TLAK1_MIN must already be recorded. The error limits are
            /// held as fractions of the sensor's MinMericiRozsah and are scaled here; a limit of
            /// 0.003 with a range of 200 becomes 0.6.
            /// </summary>
            private static void MERR_TLAK1_MIN()
            {
                string tisk = "MERR_TLAK1_MIN";
                double namereno = 0;

                namereno = Convert.ToDouble(Namereno("TLAK_ETALON")) - Convert.ToDouble(Namereno("TLAK1_MIN"));

                ANALOGDATA sensor = (ANALOGDATA)Pelmelio.NajdiOznaceni(param, "p1");
                
                double max = HodnotaDouble("MERR_TLAK1_MAX") * sensor.MinMericiRozsah;
                double min = HodnotaDouble("MERR_TLAK1_MIN") * sensor.MinMericiRozsah;

                // The scaled limits are written back under the same names, so the stored limits
                // must still be the unscaled fractions when this step runs.
                ZapisHodnotu("MERR_TLAK1_MAX", max, 2);
                ZapisHodnotu("MERR_TLAK1_MIN", min, 2);

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK1_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Single snapshot of p2, recorded under both TLAK2 row names.
            /// </summary>
            private static void TLAK2_MIN()
            {
                string tisk = "TLAK2_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "p2");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TLAK2_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Same steps as MERR_TLAK1_MIN, applied to p2 and TLAK2_MIN.
            /// </summary>
            private static void MERR_TLAK2_MIN()
            {
                string tisk = "MERR_TLAK2_MIN";
                double namereno = 0;

                namereno = Convert.ToDouble(Namereno("TLAK_ETALON")) - Convert.ToDouble(Namereno("TLAK2_MIN"));

                ANALOGDATA sensor = (ANALOGDATA)Pelmelio.NajdiOznaceni(param, "p2");

                double max = HodnotaDouble("MERR_TLAK2_MAX") * sensor.MinMericiRozsah;
                double min = HodnotaDouble("MERR_TLAK2_MIN") * sensor.MinMericiRozsah;

                ZapisHodnotu("MERR_TLAK2_MAX", max, 2);
                ZapisHodnotu("MERR_TLAK2_MIN", min, 2);

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK2_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Records the p3 reading and, in the same step, its error against TLAK_ETALON. Unlike
            /// p1 and p2, its error limits are used as stored, without scaling by the range.
            /// </summary>
            private static void TLAK3_MIN()
            {
                string tisk = "TLAK3_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "p3");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TLAK3_MAX", namereno.ToString(), 2);

                tisk = "MERR_TLAK3_MIN";
                // Uses the local reading rather than the table value; an etalon of 1000.4 and a p3
                // of 1000.1 give about 0.3.
                namereno = Convert.ToDouble(Namereno("TLAK_ETALON")) - namereno;

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK3_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Same steps as TLAK3_MIN, applied to p4.
            /// </summary>
            private static void TLAK4_MIN()
            {
                string tisk = "TLAK4_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "p4");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TLAK4_MAX", namereno.ToString(), 2);

                tisk = "MERR_TLAK4_MIN";
                namereno = Convert.ToDouble(Namereno("TLAK_ETALON")) - namereno;

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("MERR_TLAK4_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Same steps as TLAK3_MIN for P_BAR, with the error recorded under the MERR_BAROMETR
            /// rows.
            /// </summary>
            private static void TLAK_BAROMETR_MIN()
            {
                string tisk = "TLAK_BAROMETR_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "P_BAR");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TLAK_BAROMETR_MAX", namereno.ToString(), 2);

                tisk = "MERR_BAROMETR_MIN";
                namereno = Convert.ToDouble(Namereno("TLAK_ETALON")) - namereno;

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("MERR_BAROMETR_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Corrects the barometer offset stored in the device EEPROM so that P_BAR matches
            /// TLAK_ETALON. It checks the resulting total offset against the table limits before
            /// writing anything, then resets the device.
            /// </summary>
            private static void BAROMETR_CALIB()
            {
                string tisk = "BAROMETR_ABS_ERROR";
                byte[] novy = new byte[10];
                byte[] read = new byte[30];
                byte[] res;
                float namereno, etalon;

                // Reads 30 bytes, and the FLASHBAROM record is deserialized from byte 5 of that
                // buffer onward.
                PELMELIO.Pelmelio.ReadEEPROM(usbC0, out read, 0x08, 0, 3, 30);

                // An empty buffer stops the step before anything on the device is changed.
                if (read.Length == 0) throw new Exception("Nelze prečíst EEPROM barometrického čidla");

                FLASHBAROM offset = new FLASHBAROM();
                System.IO.MemoryStream stream = new System.IO.MemoryStream(read);

                stream.Position = 5;
                offset.Deserialize(stream);

                // The first P_BAR quantity in the parameter list; its Digit converts between
                // pressure units and stored offset steps.
                var detail = (ANALOGDATA)param.ListOfVeliciny(t => t.Oznaceni == "P_BAR")[0];

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = (float)Pelmelio.ActualValueByOznaceni(okam, "P_BAR");

                etalon = (float)Convert.ToDouble(Namereno("TLAK_ETALON"));

                offset.Digit = 1f;
                // The correction is added to the existing offset in digit steps; an etalon of
                // 1013.25, a reading of 1012.75 and a Digit of 0.01 give +50.
                offset.Offset += (etalon - namereno) / detail.Digit;

                // The total offset is converted back to pressure units for the limit check. If
                // Stav rejects it, the exception is raised before any EEPROM write.
                double offsets = offset.Offset * detail.Digit;
                frm.Uloz_do_table(tisk, offsets.ToString(), 2);
                if (!Stav(tisk)) throw new Exception("Barometricky snimac nelze dostavit (prilis velka odchylka)");

                offset.Serialize(new System.IO.MemoryStream());

                // Only 10 bytes of the serialized record, taken from index 20, are written back,
                // to offset 20 of the EEPROM.
                Buffer.BlockCopy(offset.Data, 20, novy, 0, 10);
                res = Pelmelio.WriteEEPROM(usbC0, novy, 0x08, 20, 3, (byte)novy.Length);

                // The device is reset after the write and given 2 s before the next step talks to
                // it.
                Pelmelio.ResetToshiba(usbC0);
                wait.ms(2000);

                tisk = "BAROMETR_CALIB";
                // OK is recorded only when the write reply is exactly 7 bytes long; the reply
                // bytes are not checked further.
                frm.Uloz_do_table(tisk, res.Length == 7 ? "OK" : "ERR");
            }

            /// <summary>
            /// Same single-snapshot pattern as the pressure steps, applied to t1.
            /// </summary>
            private static void TEMP1_MIN()
            {
                string tisk = "TEMP1_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "t1");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TEMP1_MAX", namereno.ToString(), 2);
            }

            private static void TEMP2_MIN()
            {
                string tisk = "TEMP2_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "t2");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TEMP2_MAX", namereno.ToString(), 2);
            }

            private static void TEMP3_MIN()
            {
                string tisk = "TEMP3_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "t3");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TEMP3_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Same single-snapshot pattern, applied to t4.
            /// </summary>
            private static void TEMP4_MIN()
            {
                string tisk = "TEMP4_MIN";
                double namereno = 0;

                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                namereno = Pelmelio.ActualValueByOznaceni(okam, "t4");

                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("TEMP4_MAX", namereno.ToString(), 2);
            }

            /// <summary>
            /// Zeroes up to three pulse counters, switches the routing, waits, and records each
            /// counter's value multiplied by its DigitZakladni.
            /// </summary>
            private static void PULZY_DIN1()
            {
                string tisk = "PULZY_DIN1";
                double namereno = 0;

                // Counters are looked up by index 0 to 2. A missing counter is null, and its Vm
                // value is neither zeroed nor recorded.
                CITACDATA citac = (CITACDATA)param.FindObjectTypCislo(TYP.CITAC_PULZU, 0);
                CITACDATA citac2 = (CITACDATA)param.FindObjectTypCislo(TYP.CITAC_PULZU, 1);
                CITACDATA citac3 = (CITACDATA)param.FindObjectTypCislo(TYP.CITAC_PULZU, 2);
                
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

                if (citac != null) Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm1", 0);
                if (citac2 != null) Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm2", 0);
                if (citac3 != null) Pelmelio.WriteValueByOznaceni(usbC0, param, "Vm3", 0);

                // The routing is changed only after the counters are zeroed, and the counts read
                // below accumulate during the 3 s and 1.2 s waits.
                MUXNastav(MUX0.sberinze3, MUX1.sberinze3, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.TERMISTOR, MUX7.sberinze3);
                DMUXNastav(0, 0, 0, 0, 0, 0, 7, 0);

                wait.s(3);
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);
                wait.ms(1200);
                // Only this second snapshot is used; the earlier ones are overwritten.
                okam = Pelmelio.ReadOkamHodnoty(usbC0, param, 3);

                if (citac != null)
                {
                    // Raw count times DigitZakladni, so 150 pulses with a DigitZakladni of 0.1
                    // give 15.
                    namereno = Pelmelio.ActualValueByOznaceni(okam, "Vm1") * citac.DigitZakladni;
                    frm.Uloz_do_table(tisk, namereno.ToString(), 0);
                }
                if (citac2 != null)
                {
                    namereno = Pelmelio.ActualValueByOznaceni(okam, "Vm2") * citac2.DigitZakladni;
                    frm.Uloz_do_table("PULZY_DIN2", namereno.ToString(), 0);
                }
                if (citac3 != null)
                {
                    namereno = Pelmelio.ActualValueByOznaceni(okam, "Vm3") * citac3.DigitZakladni;
                    frm.Uloz_do_table("PULZY_DIN3", namereno.ToString(), 0);
                }

                OdpojSignal();
            }

            /// <summary>
            /// Measures the averaged voltage on one output, first with DO1 written to 0 and then to
            /// 1, under the same routing. Each state is recorded under its own _MIN/_MAX pair.
            /// </summary>
            private static void U_OUT1_OFF_MIN()
            {
                string tisk = "U_OUT1_OFF_MIN";
                double namereno = 0;

                ZNastav(5 , 0);
                BINNastav(BINPIN.DO_10V, true);


                // DO1 is written twice with a 1 s gap, and 2 s more pass before the routing is set
                // and the meter is read.
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0);
                wait.s(2);

                MUXNastav(MUX0.sberinze3, MUX1.sberinze3, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.COMM_IS_LINK_2, MUX7.DEBUG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.Uvg, 0);

                wait.s(1);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1_OFF_MAX", namereno.ToString(), 2);

                tisk = "U_OUT1_ON_MIN";

                // The routing and measurement mode are set again before the ON reading, exactly as
                // for OFF.
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1);
                wait.s(2);

                MUXNastav(MUX0.sberinze3, MUX1.sberinze3, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.COMM_IS_LINK_2, MUX7.DEBUG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.Uvg, 0);             

                wait.s(1);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1_ON_MAX", namereno.ToString(), 2);

                OdpojSignal();
            }

            /// <summary>
            /// Same steps as U_OUT1_OFF_MIN. In each DO1 state it also measures a second point by
            /// switching DMUX channel 7 from 6 to 4, without writing DO1 again.
            /// </summary>
            private static void U_OUT1A_OFF_MIN()
            {
                string tisk = "U_OUT1A_OFF_MIN";
                double namereno = 0;

                ZNastav(5, 0);
                BINNastav(BINPIN.DO_10V, true);


                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 0);
                wait.s(2);

                MUXNastav(MUX0.sberinze3, MUX1.sberinze3, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.COMM_IS_LINK_2, MUX7.DEBUG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.Uvg, 0);

                wait.s(1);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1A_OFF_MAX", namereno.ToString(), 2);

                tisk = "U_OUT1B_OFF_MIN";     
                // Only DMUX channel 7 changes here, and the wait is 500 ms instead of the 1 s used
                // after a full setup.
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                wait.ms(500);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1B_OFF_MAX", namereno.ToString(), 2);

                tisk = "U_OUT1A_ON_MIN";

                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1);
                wait.s(1);
                Pelmelio.WriteValueByOznaceni(usbC0, param, "DO1", 1);
                wait.s(2);

                // The full routing is applied again, which puts channel 7 back to 6 after the B
                // measurement left it at 4.
                MUXNastav(MUX0.sberinze3, MUX1.sberinze3, MUX2.sberinze3, MUX3.sberinze3, MUX4.sberinze3, MUX5.sberinze3, MUX6.COMM_IS_LINK_2, MUX7.DEBUG);
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 6);
                MNastav(MERVST.Uvg, 0);

                wait.s(1);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1A_ON_MAX", namereno.ToString(), 2);

                tisk = "U_OUT1B_ON_MIN";
                DMUXNastav(0, 0, 0, 0, 0, 0, 0, 4);

                wait.ms(500);
                MCti(out namereno);
                frm.Uloz_do_table(tisk, namereno.ToString(), 2);
                frm.Uloz_do_table("U_OUT1B_ON_MAX", namereno.ToString(), 2);

                OdpojSignal();
            }
        }
    }
}
