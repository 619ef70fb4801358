/*
 * Runs a production test station. It opens, resets and closes a PPZ148 tester and its USB
 * channels, turns tester status codes into exceptions, reads a counter, and polls measurements
 * until they fall within limits taken from the form's grid. The modem part sends AT commands
 * listed in an ini file over usbC1, parses each reply according to the parameter it maps to,
 * writes the result to the form table and throws when a parameter fails its check. All methods
 * share the static tester, usbC0 and usbC1 fields: Tester_ClosePorty nulls them, and a Tester_Open
 * variant must run before measuring or before OpenUsbC1Ppz148. The waiting methods call MCti on
 * each tick and write NAMERENO and STAV into the matching grid rows.
 */
using PELMELIO;
using FTD2XX_NET;
using GenDB;
using Myarray;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using Tester;
using static Telves.Comms.Core.DataFabric.PARAM;
using System.Runtime.CompilerServices;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        /// Progress sink for MonitorPrint; while it is null, all progress text is dropped.
        /// </summary>
        public static Monitor monitor;
        public delegate void Monitor(string txt);
        #region CisloOPERACE
        /// <summary>
        /// Operation ids compared against frm.id_operace_input; here only the modem configuration
        /// and modem FW ids change behaviour, by selecting the CONFIG_PRIKAZY ini section instead
        /// of AT_PRIKAZY.
        /// </summary>
        public const int
            OPERACE_PARAMETRIZACE1 = 82,
            OPERACE_PARAMETRIZACE2 = 83,
            OPERACE_PARAMETRIZACE2a = 46,
            OPERACE_PARAMETRIZACE3 = 84,
            OPERACE_READ_SQL = 87,
            OPERACE_TEST_PRISTROJE = 32,
            OPERACE_TEST_PRISTROJE2 = 9,
            OPERACE_TEST_MODULU = 53,
            OPERACE_PO_LAKU = 52,
            OPERACE_EDT_INIC = 64,
            OPERACE_DEGRADACE = 66,
            OPERACE_TEST_KOMUNIKACE_PRISTROJE = 68,
            OPERACE_KONFIGURACE_MODEMU = 71,
            OPERACE_PREHRAVANI_FW_MODEMU = 73,
            OPERACE_TEST_PARAM_MODULU = 74,
            OPERACE_OZIVENI_PRISTROJE = 77,
            OPERACE_TEST_PRISTROJE_PO_OPRAVE = 76
        ;
        #endregion

        #region Globální proměné a objekty
        /// <summary>
        /// A null value means no tester is open; EnsureTesterAndUsbC1Ppz148 relies on this to
        /// decide whether to open the whole tester or only the port.
        /// </summary>
        public static Tester.TesterParent tester = null;
        public static JLink jlink;
        private static Usb.USB usbC0;
        /// <summary>
        /// Modem channel, passed as both arguments to every ModemAnswer call in this file.
        /// </summary>
        private static Usb.USB usbC1;
        #endregion

        #region Testy Modem
        /// <summary>
        /// For each key of the chosen ini section, sends the AT command with its retry count and
        /// timeout, then parses the reply only if the mapped parameter exists in the table. A
        /// failed parameter check throws before the communication result is examined, so that
        /// message wins when both fail.
        /// </summary>
        private static void TEST_KOMUNIKACE_MODEM(IniReaderModem ini, string vyr_c_modemu)
        {
            // editované parametry v ini souboru
            frm.Uloz_do_Hodnota("TYP_MODEMU_MODEM", ini.GetValue("CONFIG", "TYP_MODEMU"));
            // The starting signal threshold is the SIGNAL ini key named by the measured PRACOVISTE
            // value; Sila_Signalu_Uprav later overwrites it once a cell id has been read.
            frm.Uloz_do_Hodnota("SILA_SIGNALU", ini.GetValue("SIGNAL", Namereno("PRACOVISTE")));

            //Definice AT_PRIKAZY, CONFIG_PRIKAZY
            string RADKA_INI = (frm.id_operace_input == OPERACE_KONFIGURACE_MODEMU || frm.id_operace_input == OPERACE_PREHRAVANI_FW_MODEMU) ? "CONFIG_PRIKAZY" : "AT_PRIKAZY";

            //Cyklus ini souboru
            foreach (var klic in ini.GetKeys(RADKA_INI))
            {
                // Reset for every key; only SIGNAL_AVG fills it.
                double max = 0;

                // načteni z ini do systemového slovníku
                var ATC = ini.GetDict(RADKA_INI, klic);

                // klic, mapování na ico
                var mapped = ATC[IniReaderModem.tvalue.mapped];
                // A SHUTDOWN entry is skipped entirely, so its command is never sent.
                if (mapped == "SHUTDOWN") continue;

                // dotaz a odpověď na AT příkaz modem 
                var returnStr = string.Empty;
                // Retry and timeout come from ini strings; a retry value above 255 or a
                // non-numeric value makes Convert throw before anything is sent.
                bool IsOK = ModemAnswer(usbC1, usbC1, ATC[IniReaderModem.tvalue.command], ATC[IniReaderModem.tvalue.answer], ref returnStr, Convert.ToByte(ATC[IniReaderModem.tvalue.retry]), Convert.ToUInt32(ATC[IniReaderModem.tvalue.timeout]));
                // Parameters missing from the table are still sent and counted in the IsOK check,
                // but their reply is not parsed or stored.
                if (IsExist(mapped))
                {
                    // výběr radku s odpovědí
                    var readedLine = FindLine(returnStr, ATC[IniReaderModem.tvalue.answer]);

                    // FindLine picks the reply line that contains the expected answer; most cases
                    // use that line, while ECHO_OFF and IMEI read the whole reply.
                    switch (mapped)
                    {
                        case "ECHO_OFF":
                            // Compares the entire trimmed reply with the expected answer, so any
                            // extra text in the reply gives ERR.
                            frm.Uloz_do_table(mapped, returnStr.Trim() == ATC[IniReaderModem.tvalue.answer] ? "OK" : "ERR");
                            break;
                        case "TYP_MODEMU_MODEM":
                            // Stores the model line with the SIMCOM_ prefix removed.
                            frm.Uloz_do_table(mapped, readedLine.Replace("SIMCOM_", ""));
                            break;
                        case "VERZE_FW_MODEMU":
                            frm.Uloz_do_table(mapped, CompareFW_VER(ini, mapped, readedLine));
                            break;
                        case "IMEI":
                            // Every digit of the whole reply is used as the IMEI.
                            frm.Uloz_do_table(mapped, CompareIMEI(OnlyDigitLine(returnStr), vyr_c_modemu));
                            break;
                        case "READ_APN":
                            frm.Uloz_do_table(mapped, APN_mapped(readedLine));
                            break;
                        case "SILA_SIGNALU":
                            // SIGNAL_AVG polls repeatedly and reports the strongest single reading
                            // through max. This is the only parameter whose failed Stav check does
                            // not throw.
                            frm.Uloz_do_table(mapped, SIGNAL_AVG(ini, ATC, ref max));
                            if (IsExist("SILA_SIGNALU_MAX")) frm.Uloz_do_table("SILA_SIGNALU_MAX", max.ToString());
                            break;
                        case "CELL_ID_1":
                        case "CELL_ID_2":
                            // The cell id is used first to pick that cell's signal threshold, then
                            // it is stored.
                            Sila_Signalu_Uprav(ini, OutputClear_CELL_ID(readedLine));
                            frm.Uloz_do_table(mapped, OutputClear_CELL_ID(readedLine));
                            break;
                        default:
                            // Any other parameter passes when its selected reply line contains the
                            // expected answer text.
                            frm.Uloz_do_table(mapped, readedLine.Contains(ATC[IniReaderModem.tvalue.answer]) ? "OK" : "ERR");
                            break;
                    }

                    // kontrola stavu parametru
                    if (!Stav(mapped) && mapped != "SILA_SIGNALU")
                        throw new Exception("Chyba " + mapped + ". AT příkaz: " + ATC[IniReaderModem.tvalue.command]);
                }

                // vyhodnocení IsOK
                if (!IsOK) throw new Exception("Chyba komunikace! AT příkaz: " + ATC[IniReaderModem.tvalue.command]);
            }
        }

        /// <summary>
        /// Removes both known revision prefixes, then requires an exact match with one of the keys
        /// of the VERZE_FW_MODEMU ini section. For example, "Revision:ABC" becomes "ABC" and passes
        /// only if ABC is a key.
        /// </summary>
        static string CompareFW_VER(IniReaderModem ini, string parameter, string vycteny_fw)
        {
            vycteny_fw = vycteny_fw.Replace("Revision:", "");
            // Second prefix form, written with a space instead of a colon.
            vycteny_fw = vycteny_fw.Replace("REVISION ", ""); // Sim800
            foreach (var inivalue in ini.GetKeys("VERZE_FW_MODEMU"))
            {
                if (vycteny_fw == inivalue) return vycteny_fw;
            }

            // The rejected version is written to the table before throwing, so the operator sees
            // it.
            frm.Uloz_do_table(parameter, vycteny_fw + " - nepovolená verze FW)");
            throw new System.Exception("ERR (" + vycteny_fw + " - nepovolená verze FW)");

        }
        /// <summary>
        /// Records the read IMEI against the modem serial in the DB, then compares it with the IMEI
        /// stored for that serial. Any exception in the block, from the DB or elsewhere, is
        /// replaced by one SIM or IMEI message.
        /// </summary>
        static string CompareIMEI(string imei, string vyr_c_modemu)
        {
            try
            {
                DB.DeleteInsertIMEI(imei, vyr_c_modemu);
                // For serials where IsIgnoredSN is true, the IMEI is compared with itself, so the
                // check always matches.
                string CODELABEL = IsIgnoredSN(vyr_c_modemu) ? imei : DB.Get_IMEI_By_Modem_VyrC(vyr_c_modemu);

                while (CODELABEL.Length > imei.Length && CODELABEL[0] == '0') CODELABEL = CODELABEL.Remove(0, 1);
                // A mismatch returns an ERR text instead of throwing; the caller's Stav check then
                // decides. Leading zeros are removed first while the label is longer, so "0123"
                // matches "123".
                return imei == CODELABEL ? imei : "ERR (" + CODELABEL + " != " + imei + ")";
            }
            catch
            {
                throw new Exception("Není vložena SIM karta! Nebo chyba pri zpracovani IMEI.");
            }
        }

        /// <summary>
        /// Runs at most 60 rounds. Each round checks the serving cell, then reads one signal
        /// sample. Once more than five samples exist, the oldest is dropped, keeping a five-sample
        /// window, and the loop stops early when the window average exceeds the current threshold.
        /// For example, after the sixth sample the window holds samples 2 to 6. max holds the
        /// highest single sample across all rounds, including those before a cell change.
        /// </summary>
        static string SIGNAL_AVG(IniReaderModem ini, Dictionary<IniReaderModem.tvalue, string> ATC, ref double max)
        {
            List<double> list = new List<double>();
            // Column index for Sila_Signalu, 1 when the ini has no INDEX entry.
            uint index = ini.GetUInt("SIGNAL", "INDEX", 1);
            string value = string.Empty;

            string BTS = string.Empty;
            max = 0;

            for (int i = 0; i < 60; i++)
            {
                // A cell change empties the window so that samples from different cells are never
                // averaged. The first round sees the empty starting BTS, so it normally counts as
                // a change.
                if (BTS_change(ini, ref BTS)) list.Clear(); // změna BTS -> reset

                // The result of ModemAnswer is ignored here; whatever text came back is parsed.
                ModemAnswer(usbC1, usbC1, ATC[IniReaderModem.tvalue.command], ATC[IniReaderModem.tvalue.answer], ref value, Convert.ToByte(ATC[IniReaderModem.tvalue.retry]), Convert.ToUInt32(ATC[IniReaderModem.tvalue.timeout]));

                // Keeps only the value part after removing the expected answer prefix from the
                // matching line.
                value = FindLine(value, ATC[IniReaderModem.tvalue.answer]).Replace(ATC[IniReaderModem.tvalue.answer], "");
                list.Add(Sila_Signalu(value.Trim(), index, ATC[IniReaderModem.tvalue.answer]));
                if (list.Last() > max) max = list.Last();

                if (list.Count > 5)
                {
                    list.RemoveAt(0);
                    // The threshold is read again in every round because BTS_change may have
                    // replaced it for a new cell.
                    if (list.Average() > HodnotaDouble("SILA_SIGNALU"))
                    {
                        break;
                    }
                }
            }

            // If 60 rounds pass without exceeding the threshold, the average of the current window
            // is returned. The list always holds at least the sample added in the last round, so
            // Average does not fail.
            return list.Average().ToString();
        }

        /// <summary>
        /// Always uses the CELL_ID_1 entry from AT_PRIKAZY, whichever section the caller is
        /// walking. On each call it refreshes the signal threshold and the CELL_ID_1 table row, and
        /// it updates BTS when the cell differs.
        /// </summary>
        static bool BTS_change(IniReaderModem ini, ref string BTS)
        {
            // načteni z ini do systemového slovníku
            var ATC = ini.GetDict("AT_PRIKAZY", "CELL_ID_1");

            // dotaz a odpověď na AT příkaz modem 
            string value = string.Empty;
            ModemAnswer(usbC1, usbC1, ATC[IniReaderModem.tvalue.command], ATC[IniReaderModem.tvalue.answer], ref value, Convert.ToByte(ATC[IniReaderModem.tvalue.retry]), Convert.ToUInt32(ATC[IniReaderModem.tvalue.timeout]));
            string cell_id_readed = OutputClear_CELL_ID(FindLine(value, ATC[IniReaderModem.tvalue.answer]));

            Sila_Signalu_Uprav(ini, cell_id_readed);
            frm.Uloz_do_table("CELL_ID_1", cell_id_readed);

            if (BTS != cell_id_readed) { BTS = cell_id_readed; return true; }; // Cell se změnila
            return false; // Cell se nezměnila
        }

        /// <summary>
        /// Looks up the signal threshold under the cell id in the SIGNAL section. An unknown cell
        /// falls back to DEFAULT and is recorded in CELL_ID_DEFAULT; a known cell clears that
        /// record.
        /// </summary>
        static void Sila_Signalu_Uprav(IniReaderModem ini, string BTS)
        {
            // 2. načte se síla signálu
            string SILA_SIGNALU = ini.GetValue("SIGNAL", BTS);

            // pokud BTS neni vyplnené tak se vloží default BTS s ref_BTS_definovaný
            if (string.IsNullOrEmpty(SILA_SIGNALU))
            {
                SILA_SIGNALU = ini.GetValue("SIGNAL", "DEFAULT");
                frm.UlozNamereno("CELL_ID_DEFAULT", BTS, 0);
            }
            else
            {
                // Clears with a single space, and only if the record is not already blank after
                // trimming, so repeated calls do not rewrite it.
                if (Namereno("CELL_ID_DEFAULT").Trim() != "") frm.UlozNamereno("CELL_ID_DEFAULT", " ", 0);
            }

            frm.Uloz_do_Hodnota("SILA_SIGNALU", SILA_SIGNALU);
        }

        /// <summary>
        /// Removes the +CREG: tag and the quotes, then returns the fourth comma field. For example,
        /// +CREG: 2,1,"0A","0B" gives 0B. The appended commas ensure at least four fields, so a
        /// short reply returns an empty string instead of an index error.
        /// </summary>
        static string OutputClear_CELL_ID(string param)
        {
            param = param.Replace("+CREG:", "");
            param = param.Replace("\"", "");
            string[] casti = (param + ",,,").Split(',');
            return casti[3];
        }
        #endregion

        /// <summary>
        /// Safe to call before any listener is attached; the text is simply dropped.
        /// </summary>
        public static void MonitorPrint(string txt)
        {
            if (monitor != null)
                monitor(txt);
        }
        /// <summary>
        /// Extension that returns true when the value equals any argument. object.Equals handles
        /// nulls, and an empty argument list gives false.
        /// </summary>
        public static bool In<T>(this T value, params T[] input)
        {
            return input.Any(n => object.Equals(n, value));
        }

        /// <summary>
        /// Closes each channel that exists, then nulls every shared reference, including the other
        /// shared objects, so the next open starts from fresh instances and a null tester again
        /// means closed.
        /// </summary>
        public static void Tester_ClosePorty()
        {
            if (usbC0 != null) usbC0.Close();
            if (usbC1 != null) usbC1.Close();
            if (channelHIE != null) channelHIE.Disconnect();
            if (tester != null) tester.Close();

            usbC0 = null; usbC1 = null; channelHIE = null; tester = null;
            paramKonst = null; param = null; okam = null;
        }

        /// <summary>
        /// Zeroes the calibrated sources, waits, switches every MUX off, clears the binary and DMUX
        /// outputs on both output addresses, and disables the DMUX on output 3. Exceptions are
        /// swallowed, so a failing call ends the sequence silently and leaves the later outputs
        /// unchanged.
        /// </summary>
        static void NulujTester(int nulujZdroje_ms)
        {
            try
            {
                PELMELIO.Pelmelio.ClearDatCasGlobal();
                tester.KalibZ0(0, 0, 0.1);
                tester.KalibZ1(0, 0, 0.1);
                tester.ZNastav(0, 0);

                // The delay between zeroing the sources and opening the multiplexers; Tester_Open
                // passes 0.
                wait.ms(nulujZdroje_ms);

                tester.MUXNastav(Tester.MUX0.MUX_VYPNUTO,
                                    Tester.MUX1.MUX_VYPNUTO,
                                    Tester.MUX2.MUX_VYPNUTO,
                                    Tester.MUX3.MUX_VYPNUTO,
                                    Tester.MUX4.MUX_VYPNUTO,
                                    Tester.MUX5.MUX_VYPNUTO,
                                    Tester.MUX6.MUX_VYPNUTO,
                                    MUX7.MUX_VYPNUTO);
                // Output addresses 2 and 3 are cleared the same way; only address 3 is also
                // disabled afterwards.
                tester.BINNastav(0, ModbusPPZ.ADDR.ADDR_OUTPUT_2);
                tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR_OUTPUT_2);
                tester.BINNastav(0, ModbusPPZ.ADDR.ADDR_OUTPUT_3);
                tester.DMUXNastav(0, 0, 0, 0, 0, 0, 0, 0, ModbusPPZ.ADDR.ADDR_OUTPUT_3);
                tester.DMUXEnable(ModbusPPZ.ADDR.ADDR_OUTPUT_3, false);
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Replaces any open hardware with the emulator. The USB objects are created but not
        /// opened.
        /// </summary>
        private static void Tester_Open_Emulator()
        {
            Tester_ClosePorty();
            tester = new TesterEmulator();
            usbC0 = new Usb.USB();
            usbC1 = new Usb.USB();
            ((TesterEmulator)tester).PoleIdnSet("Emulator");
        }

        /// <summary>
        /// Same retry loop as Tester_Open, fixed at 10 attempts, but without the NulujTester reset
        /// and pause afterwards.
        /// </summary>
        private static void Tester_Open_only()
        {
            //Otvírání testeru a nastavení
            frm.parametr = string.Empty;
            Tester_ClosePorty();
            tester = new TesterPPZ148();
            usbC0 = new Usb.USB();
            usbC1 = new Usb.USB();

            // Pokusim se otevřit port 10sec
            MonitorPrint("\r\nOtevíram komunikaci s testerem PPZ148CA, repeatCom = (" + 10.ToString() + ")");
            // Declared outside the loop so that, after the loop, i >= 10 shows that no attempt
            // reached break.
            int i = 0;
            for (; i < 10; i++)
            {
                frm.DotazStopTest();
                try
                {
                    tester.Open();
                    // ChybaTester throws on a negative status, so an open that reports an error
                    // counts as a failed attempt and is retried after one second.
                    ChybaTester();
                    MonitorPrint("\r\nTesterOpenPort");
                    break;
                }
                catch (Exception)
                {
                    wait.ms(1000);
                    MonitorPrint((i + 1).ToString("0") + "s ");
                }
            }
            if (i >= 10)
            {
                MonitorPrint("\r\nTester se nepovedlo otevřít");
                throw new Exception(Properties.Resources.TesterOtevritErr);
            }
        }

        /// <summary>
        /// Tries to open the real tester up to repeatComOpen times, one second apart, then resets
        /// all outputs and waits 500 ms before returning.
        /// </summary>
        private static void Tester_Open(int repeatComOpen = 10)
        {
            // otevirani emulatoru pokud je uz otevren odpojit
            var tmp = (tester is TesterEmulator) ? tester.PoleIdn() : "";

            //Otvírání testeru a nastavení
            frm.parametr = string.Empty;
            Tester_ClosePorty();
            tester = new TesterPPZ148();
            usbC0 = new Usb.USB();
            usbC1 = new Usb.USB();

            // Pokusim se otevřit port 10sec
            MonitorPrint("\r\nOtevíram komunikaci s testerem PPZ148CA, repeatCom = (" + repeatComOpen.ToString() + ")");
            int i = 0;
            // A repeatComOpen of 0 or less skips the loop, and the check below throws immediately.
            for (; i < repeatComOpen; i++)
            {
                frm.DotazStopTest();
                try
                {
                    tester.Open();
                    ChybaTester();
                    MonitorPrint("\r\nTesterOpenPort");
                    break;
                }
                catch (Exception)
                {
                    wait.ms(1000);
                    MonitorPrint((i + 1).ToString("0") + "s ");
                }
            }
            if (i >= repeatComOpen)
            {
                MonitorPrint("\r\nTester se nepovedlo otevřít");
                throw new Exception(Properties.Resources.TesterOtevritErr);
            }

            // Zero delay: the sources are zeroed and the multiplexers switched off right away.
            NulujTester(0);
            wait.ms(500);
        }

        /// <summary>
        /// Opens the tester, then requires its reported needle-bed identification to match the
        /// expected name. On a mismatch it throws while the tester stays open.
        /// </summary>
        private static void Tester_Open(string jmenoJehlPole, int pokusy = 10)
        {
            Tester_Open(pokusy);

            string idnKontrola = tester.PoleIdn().Trim();

            if (!MyArray.CompareString(idnKontrola, jmenoJehlPole))
            {
                MonitorPrint("\r\n\r\nJehlové pole (" + jmenoJehlPole + ") nenalezeno\r\n\r\n");
                throw new Exception(Properties.Resources.JehlovePoleNenalezeno + " (" + jmenoJehlPole + ")");
            }
            MonitorPrint("\r\nTest existence jehlového pole (" + jmenoJehlPole + ")");
        }

        /// <summary>
        /// Requires an already opened tester; reuses the existing usbC1 object and opens it by the
        /// device description at the given baud rate.
        /// </summary>
        private static void OpenUsbC1Ppz148(uint baud)
        {
            if (tester == null) throw new Exception("Tester PPZ148 není otevřen.");
            if (usbC1 == null) usbC1 = new Usb.USB();
            usbC1.Open_Desc("PPZ148C1", baud);
            // The serial number is added to the log only when it is non-empty.
            var sn = Tester.TesterPPZ148.ActiveSerialNumber;
            MonitorPrint("\r\nUSB C1 otevřen" + (string.IsNullOrEmpty(sn) ? "" : " pro tester SN " + sn) + ", baud=" + baud.ToString());
        }

        /// <summary>
        /// Otevře tester s kontrolou jehlového pole a port USB C1.
        /// </summary>
        private static void Tester_Open_Ppz148C1(string jmenoJehlPole, uint baud, int pokusy = 10)
        {
            Tester_Open(jmenoJehlPole, pokusy);
            OpenUsbC1Ppz148(baud);
        }

        /// <summary>
        /// Pokud tester není otevřen, otevře tester i port USB C1, jinak otevře pouze port USB C1.
        /// </summary>
        private static void EnsureTesterAndUsbC1Ppz148(string jmenoJehlPole, uint baud)
        {
            // Needle-bed identity is checked only when the tester is opened here; with an open
            // tester, only the port is reopened.
            if (tester == null)
            {
                Tester_Open_Ppz148C1(jmenoJehlPole, baud, 10);
                return;
            }
            OpenUsbC1Ppz148(baud);
        }

        /// <summary>
        /// Resets the outputs only when a tester exists, releases every channel and hides the
        /// result picture. All exceptions are swallowed, so closing never throws.
        /// </summary>
        public static void Tester_Close(int nulujZdroje_ms)
        {
            try
            {
                if (tester != null) NulujTester(nulujZdroje_ms);
                Tester_ClosePorty();
                frm.pictureBoxVysledek.Visible = false;
                frm.pictureBoxVysledek.Image = null;
            }
            catch (Exception) { }
        }

        private static void Tester_Close()
        {
            Tester_Close(0);
        }

        /// <summary>
        /// Maps the tester's last status to a message and throws. Negative codes without a message
        /// get a generic text, and a status of zero or above returns normally. Code -5 also throws,
        /// even though its text reports a confirmation.
        /// </summary>
        public static void ChybaTester()
        {
            frm.DotazStopTest();

            string szReport = string.Empty;
            switch (tester.Status)
            {
                case -1: szReport = "Exception response 01 - neznama funkce"; break;
                case -2: szReport = "Exception response 02 - neplatna adresa"; break;
                case -3: szReport = "Exception response 03 - neplatna data"; break;
                case -4: szReport = "Exception response 04 - prikaz nelze provest"; break;
                case -5: szReport = "Exception response 05 - potvrzeno"; break;
                case -6: szReport = "Exception response 06 - zarizeni zaneprazdneno"; break;
                case -11: szReport = "Komunikace s 1Wire/I2C se nezdarila"; break;
                case -18: szReport = "Dotaz je delší než 256 znaků"; break;
                case -19: szReport = "Interní chyba ve funkci SendRec"; break;
                case -20: szReport = "Port nelze otevřít (neexistuje nebo jsou chybně zadané parametry)"; break;
                case -21: szReport = "Zprávu nelze odeslat (port nelze otevřít, není možné vysílat, apod.)"; break;
                case -22: szReport = "Jehlové pole neodpovídá"; break;
                case -23: szReport = "Odpoveď je delší než 265 znaku"; break;
                case -24: szReport = "Odpoveď je kratší než 3 znaky"; break;
                case -25: szReport = "Chybný CRC odpovědi"; break;
                case -26: szReport = "Chybné kontrolní znaky protokolu PELMELIO 2"; break;
                case -27: szReport = "Nepřišla odpověď protokolu PELMELIO 2"; break;
                case -28: szReport = "Málo znaků v protokolu PELMELIO 2"; break;
                case -29: szReport = "Odpoveď z tunelu je kratší než 3 znaky"; break;
                case -30: szReport = "Neočekávaná délka dat"; break;
                case -31: szReport = "Udaná a skutečna délka dat v odpovědi jsou různé"; break;
                case -32: szReport = "Nepřišla odpověd z tunelu"; break;
                case -33: szReport = "Příliš mnoho dat pro zápis"; break;
                case -40: szReport = "USB zařízení nelze otevřít (neexistuje, nebo jsou chybně zadané parametry)"; break;
                case -41: szReport = "FT232R neprovedl příkaz a hlásí chybu"; break;
            }
            // Catches every negative code missing from the switch.
            if (tester.Status < 0 && szReport == string.Empty) szReport = "Neznámý kód chyby (" + tester.Status.ToString() + ")";
            if (szReport != string.Empty)
                throw new Exception("Tester PPZ148(" + szReport + ")");
        }

        /// <summary>
        /// Starts the counter on the chosen edge, then reads it every 100 ms until it returns
        /// non-zero or the budget runs out. The budget is timeOutSec times ten reads, for example 3
        /// s gives 30 reads. The do-while always reads at least once, and 0 is returned when
        /// nothing was counted.
        /// </summary>
        private static double Citac(int timeOutSec, bool hrana)
        {
            MonitorPrint("\r\nStart Čítač");
            double namereno = 0;
            int j = (int)(timeOutSec / 0.1);
            double i = 0;
            tester.TStart(hrana);
            ChybaTester();
            do
            {
                wait.ms(100);
                namereno = tester.TCti();
                ChybaTester();
                i += 0.1;
                MonitorPrint(i.ToString("0.#") + "s ");
                j--;
            } while ((namereno.Equals(0.0) && j > 0));
            MonitorPrint("\r\nEnd Čítač");
            return namereno;
        }

        /// <summary>
        /// Same polling but without TStart, so the counter must already have been started.
        /// </summary>
        private static double Citac(int timeOutSec)
        {
            MonitorPrint("\r\nStart Čítač");
            double namereno = 0;
            int j = (int)(timeOutSec / 0.1);
            double i = 0;
            do
            {
                wait.ms(100);
                namereno = tester.TCti();
                ChybaTester();
                i += 0.1;
                MonitorPrint(i.ToString("0.#") + "s ");
                j--;
            } while ((namereno.Equals(0.0) && j > 0));
            MonitorPrint("\r\nEnd Čítač");
            return namereno;
        }

        /// <summary>
        /// Cekaci funkce ceka na test a vraci bool.
        /// </summary>
        private static bool CekejNaInterval(out double namereno, double min, double max, long takt_ms = 100, long timeOut_ms = 2000)
        {
            // Reads MCti once per tick, at most timeOut_ms / takt_ms times, and returns true on
            // the first reading within min..max, inclusive. With the defaults that is 20 reads. A
            // NaN reading fails both comparisons. namereno receives the last reading.
            MonitorPrint("\r\nStart CekejNaInterval min = (" + min.ToString() + "), max = (" + max.ToString() + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + ")");

            double camera = double.NaN;
            long i = 0;
            bool ok = false;

            // If takt_ms exceeds timeOut_ms, the loop never runs, false is returned and namereno
            // stays NaN; a takt_ms of zero throws DivideByZeroException.
            for (i = 0; i < timeOut_ms / takt_ms; i++)
            {
                MCti(out camera);
                ok = (min <= camera) && (camera <= max);
                if (ok) { break; } else { wait.ms(takt_ms); MonitorPrint(((i + 1) * takt_ms / 1000.0).ToString("0.#") + "s "); }
            }

            namereno = camera; MonitorPrint("\r\nEnd CekejNaInterval hodnota = (" + namereno.ToString() + ")");
            return ok;
        }

        /// <summary>
        /// Cekaci funkce ceka na test a vraci bool.
        /// </summary>
        private static bool CekejNaInterval(string parametr, out double namereno, double min, int pocetMist, long takt_ms, long timeOut_ms, long jesteMer_ms)
        {

            // The upper limit and unit come from the grid row of the named parameter, and min is
            // passed in. Each tick writes the unit-converted reading and its DB.Stav verdict into
            // that row. A tick is OK when STAV is true and the converted value is at least min.
            double camera = double.NaN;
            long i = 0;

            bool ok = false;

            //find parametr 
            System.Data.DataTable t = (System.Data.DataTable)frm.grid.DataSource;
            System.Data.DataRow row = DB.FindDataRowDlePARAMETRU(t, parametr);
            if (row == null) throw new Exception("Parametr (" + parametr + ") nenalezen");

            double max = Convert.ToDouble(row["HODNOTA"]);
            string jednotka = row["JEDNOTKA"].ToString();

            MonitorPrint("\r\nStart CekejNaInterval param = (" + max.ToString() + jednotka + "), min = (" + min.ToString() + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            long pocetCyklu = timeOut_ms / takt_ms;
            bool jeste_mer = (jesteMer_ms > 0);

            for (i = 0; i < pocetCyklu; i++)
            {
                MCti(out camera);

                // The reading is rounded to pocetMist places before both the stored value and the
                // min comparison, so the rounded value decides.
                row["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka, pocetMist);
                row["STAV"] = DB.Stav(t, row);

                ok = (bool)row["STAV"] && min <= Convert.ToDouble(row["NAMERENO"]);
                if (ok)
                    if (jeste_mer)
                    {
                        // The first OK reading replaces the budget with jesteMer_ms / takt_ms,
                        // resets i and zeroes jesteMer_ms, so this happens only once. Later OK
                        // readings do not break, because jeste_mer stays true. With takt 100 and
                        // jesteMer 300, the budget becomes 3, i goes from 0 to 1, and two more
                        // readings follow. The result is whatever the last reading gave.
                        if (jesteMer_ms > 0) { pocetCyklu = jesteMer_ms / takt_ms; jesteMer_ms = i = 0; }
                    }
                    else
                    {
                        // nalezen hledany interval
                        break;
                    }
                wait.ms(takt_ms);
                MonitorPrint(((i + 1) * takt_ms / 1000.0).ToString("0.#") + "s ");
            }

            namereno = camera; MonitorPrint("\r\nEnd CekejNaInterval (" + parametr + " = " + row["NAMERENO"].ToString() + jednotka + ")");
            return ok;
        }

        /// <summary>
        /// Cekaci funkce ceka na test, průměr se nulují od pozice prvního správného impulsu. Vraci bool.
        /// </summary>
        private static bool CekejNaIntervalPrumer(string parametr, out double namereno, double min, int pocetMist = 3, long takt_ms = 200, long timeOut_ms = 5000, long merPrumer_ms = 1000)
        {

            // Waits for the parameter to become OK, then averages the readings that follow it.
            // When the average of pocetCykluPrumer readings is still OK, the loop stops. With the
            // defaults, 1000 / 200 = 5 readings are averaged. If the average fails, averaging
            // stops and restarts at the next OK raw reading. On timeout, the last verdict is
            // returned, which can be true while a window is still filling.
            double camera = double.NaN;
            double prumer = 0;
            long i = 0;
            long j = 0;
            bool ok = false;
            bool can_prumer = false;
            bool if_prumer_reset = true;

            //find parametr 
            System.Data.DataTable t = (System.Data.DataTable)frm.grid.DataSource;
            System.Data.DataRow row = DB.FindDataRowDlePARAMETRU(t, parametr);
            if (row == null) throw new Exception("Parametr (" + parametr + ") nenalezen");

            double max = Convert.ToDouble(row["HODNOTA"]);
            string jednotka = row["JEDNOTKA"].ToString();

            MonitorPrint("\r\nStart CekejNaIntervalPrumer param = (" + max.ToString() + jednotka + "), min = (" + min.ToString() + jednotka + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), merPrumer_ms = (" + merPrumer_ms.ToString() + ")");

            long pocetCyklu = timeOut_ms / takt_ms;
            long pocetCykluPrumer = merPrumer_ms / takt_ms;

            for (i = 0; i < pocetCyklu; i++, j++)
            {
                MCti(out camera);

                prumer = prumer + camera;

                // j counts the readings added since the last reset, so this is the running mean.
                // It is used only while averaging is active.
                if (can_prumer) camera = prumer / j;

                row["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka, pocetMist);
                row["STAV"] = DB.Stav(t, row);

                ok = (bool)row["STAV"] && min <= Convert.ToDouble(row["NAMERENO"]);

                // Averaging continues only while the current verdict is OK; otherwise the next OK
                // reading must start a new window.
                if (!(can_prumer = can_prumer && ok))
                    if_prumer_reset = true;

                // The non-short-circuit | keeps averaging active, or starts it on a fresh OK
                // reading.
                if (can_prumer = can_prumer | ok)
                {
                    if (if_prumer_reset)
                    {
                        // The reset happens on the OK reading itself, so that reading is left out.
                        // The j++ of the loop then makes j = 1 for the first averaged reading.
                        prumer = j = 0;
                        if_prumer_reset = false;
                    }
                    // j equals the number of readings in the current average, so the loop breaks
                    // after exactly pocetCykluPrumer averaged readings.
                    if (j >= pocetCykluPrumer)
                    {
                        break;
                    }
                }

                wait.ms(takt_ms);
                MonitorPrint(((i + 1) * takt_ms / 1000.0).ToString("0.#") + "s ");
            }

            namereno = camera; MonitorPrint("\r\nEnd CekejNaIntervalPrumer (" + parametr + " = " + row["NAMERENO"].ToString() + jednotka + ")");
            return ok;
        }

        /// <summary>
        /// Cekaci funkce ceka na test, průměr se nulují od pozice prvního správného impulsu. Vraci bool.
        /// </summary>
        private static bool CekejNaIntervalPrumerMin(string parametrMIN, out double namereno, int pocetMist = 3, long takt_ms = 100, long timeOut_ms = 3000, long merPrumer_ms = 300)
        {

            // Same averaging as CekejNaIntervalPrumer, but the limits come from a pair of rows.
            // The MAX row name is the given name with its last three characters replaced by MAX,
            // for example PROUD_MIN becomes PROUD_MAX. With the defaults, 300 / 100 = 3 readings
            // are averaged.
            double camera = double.NaN;
            double prumer = 0;
            long i = 0;
            long j = 0;
            bool ok = false;
            bool can_prumer = false;
            bool if_prumer_reset = true;

            //find parametr 
            System.Data.DataTable t = (System.Data.DataTable)frm.grid.DataSource;

            System.Data.DataRow row = DB.FindDataRowDlePARAMETRU(t, parametrMIN);
            if (row == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            // A name shorter than three characters makes Substring throw
            // ArgumentOutOfRangeException.
            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            System.Data.DataRow MAXrow = DB.FindDataRowDlePARAMETRU(t, parametrMAX);
            if (MAXrow == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            double min = Convert.ToDouble(row["HODNOTA"]);
            double max = Convert.ToDouble(MAXrow["HODNOTA"]);


            string jednotka_min = row["JEDNOTKA"].ToString();
            string jednotka_max = MAXrow["JEDNOTKA"].ToString();

            MonitorPrint("\r\nStart CekejNaIntervalPrumerMin min = (" + min.ToString() + jednotka_min + "), max = (" + max.ToString() + jednotka_max + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), merPrumer_ms = (" + merPrumer_ms.ToString() + ")");

            long pocetCyklu = timeOut_ms / takt_ms;
            long pocetCykluPrumer = merPrumer_ms / takt_ms;

            for (i = 0; i < pocetCyklu; i++, j++)
            {
                MCti(out camera);

                prumer = prumer + camera;
                if (can_prumer) camera = prumer / j;

                // Each row converts the same reading with its own unit, and a tick is OK only when
                // both rows report STAV true.
                row["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka_min, pocetMist);
                row["STAV"] = DB.Stav(t, row);

                MAXrow["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka_max, pocetMist);
                MAXrow["STAV"] = DB.Stav(t, MAXrow);

                ok = (bool)row["STAV"] && (bool)MAXrow["STAV"];

                if (!(can_prumer = can_prumer && ok))
                    if_prumer_reset = true;

                if (can_prumer = can_prumer | ok)
                {
                    if (if_prumer_reset)
                    {
                        prumer = j = 0;
                        if_prumer_reset = false;
                    }
                    if (j >= pocetCykluPrumer)
                    {
                        break;
                    }
                }

                wait.ms(takt_ms);
                MonitorPrint(((i + 1) * takt_ms / 1000.0).ToString("0.#") + "s ");
            }

            namereno = camera; MonitorPrint("\r\nEnd CekejNaIntervalPrumerMin (" + parametrMIN + " = " + row["NAMERENO"].ToString() + jednotka_min + ")");
            return ok;
        }

        /// <summary>
        /// Cekaci funkce ceka na test a vraci bool.
        /// </summary>
        private static bool CekejNaInterval(string parametrMIN, out double namereno, int pocetMist = 3, long takt_ms = 100, long timeOut_ms = 2000, long jesteMer_ms = 300)
        {

            // Combines the MIN/MAX row pair with the one-time extension of the second
            // CekejNaInterval overload. With the defaults, there are 20 ticks before the first OK
            // reading, then two more readings, and the last reading decides the result.
            double camera = double.NaN;
            long i = 0;

            bool ok = false;

            //find parametr 
            System.Data.DataTable t = (System.Data.DataTable)frm.grid.DataSource;

            System.Data.DataRow row = DB.FindDataRowDlePARAMETRU(t, parametrMIN);
            if (row == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMIN + ")");

            string parametrMAX = parametrMIN.Substring(0, parametrMIN.Length - 3).ToString() + "MAX";
            System.Data.DataRow MAXrow = DB.FindDataRowDlePARAMETRU(t, parametrMAX);
            if (MAXrow == null) throw new Exception(Properties.Resources.ParametrNenalezen + " (" + parametrMAX + ")");

            double min = Convert.ToDouble(row["HODNOTA"]);
            double max = Convert.ToDouble(MAXrow["HODNOTA"]);


            string jednotka_min = row["JEDNOTKA"].ToString();
            string jednotka_max = MAXrow["JEDNOTKA"].ToString();

            MonitorPrint("\r\nStart CekejNaInterval min = (" + min.ToString() + jednotka_min + "), max = (" + max.ToString() + jednotka_max + "), takt_ms = (" + takt_ms.ToString() + "), timeOut_ms = (" + timeOut_ms.ToString() + "), jesteMer_ms = (" + jesteMer_ms.ToString() + ")");

            long pocetCyklu = timeOut_ms / takt_ms;
            bool jeste_mer = (jesteMer_ms > 0);

            for (i = 0; i < pocetCyklu; i++)
            {
                MCti(out camera);

                row["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka_min, pocetMist);
                row["STAV"] = DB.Stav(t, row);

                MAXrow["NAMERENO"] = DB.PrevodDleJednotky(camera.ToString(), jednotka_max, pocetMist);
                MAXrow["STAV"] = DB.Stav(t, MAXrow);

                // Both rows must pass their DB.Stav check; min and max are used here only for the
                // log line.
                ok = (bool)row["STAV"] && (bool)MAXrow["STAV"];
                if (ok)
                    if (jeste_mer)
                    {
                        // Budget reset as in the second CekejNaInterval overload; zeroing
                        // jesteMer_ms stops the reset from happening again.
                        if (jesteMer_ms > 0) { pocetCyklu = jesteMer_ms / takt_ms; jesteMer_ms = i = 0; }
                    }
                    else
                    {
                        // nalezen hledany interval
                        break;
                    }
                wait.ms(takt_ms);
                MonitorPrint(((i + 1) * takt_ms / 1000.0).ToString("0.#") + "s ");
            }

            namereno = camera; MonitorPrint("\r\nEnd CekejNaInterval (" + parametrMIN + " = " + row["NAMERENO"].ToString() + jednotka_min + ")");
            return ok;
        }
    }
}
