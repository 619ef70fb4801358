/*
 * Prepares production settings and writes them into a tested device. Optional steps fill a
 * parameter tree, loaded from a file, with SIM and modem data from a semicolon-separated file and
 * with gas-meter identification from an INI file. NAHRAT_PARAM then writes that tree to the device
 * and reads the parameters back. Further steps write correction tables, DSfG and DLMS security,
 * digital sensor addresses and encryption keys. All methods share static state of the enclosing
 * class (parametr, rd, param, paramKonst, klice, UserReqList, frm), so later steps rely on the
 * values that earlier ones left there.
 */
namespace Testovani
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.IO;
    using global::Telves.Comms.Core.Drivers;
    using global::Telves.Comms.Core.Drivers.PelmelioII;
    using global::Telves.Comms.Core.DataFabric;
    using static global::Telves.Comms.Core.DataFabric.PARAM;
    using global::Telves.Comms.Core.Enums;
    using KeyManager;
    using System.Reflection;

    // Spolecné funkce a definice datového úložiště testeru
    internal static partial class Testy
    {
        // Spojovací třída
        public static partial class VyrobniParametrizace
        {
            /// <summary>
            /// Doplnit údaje SIM karty a modemu ze souboru, volitelně jen pro zadané číslo SIM
            /// </summary>
            /// <param name="param"></param>
            /// <param name="VC_SIM"></param>
            public static void DoplnDoParametruSIM(TreeStructure param, string VC_SIM)
            {
                // The constant serves both as the key passed to Testy.GetPath and as the row name
                // under which the result is recorded.
                const string ident = "DoplnDoParametruSIM"; // název položky
                string file = Testy.GetPath(ident);

                // Every line is read, and no loop exit follows a match. If several lines match,
                // the values of the last matching line stay in the tree.
                foreach (string line in File.ReadAllLines(file))
                {
                    // Empty lines and lines starting with '#' (header or comment lines) are
                    // skipped before splitting.
                    if (line.Length == 0 || line[0] == '#') continue;
                    var cols = line.Split(';'); //Entity_type_F1;Entity_type;Model number_F1;Model number;Create date_F1;Create date;PIN;SIM number;GSM TTS number;ALARM GSM TTS number;Internet APN;Internet login;Internet password;Server IP address;Modem SIM card number;SMS Center;FTP login;FTP password;Server register;Server download;Server upload;SSL_Protokol;
                    // Only index 4 is compared with VC_SIM. With VC_SIM empty, as NAHRAT_PARAM
                    // passes it, every line with at least 16 columns matches, so the last such
                    // line wins. Lines with fewer columns are ignored, which keeps indexes up to
                    // 15 in range.
                    if (cols.Length >= 16 && (cols[4] == VC_SIM || VC_SIM == ""))
                    {
                        param.SystemData.PIN = cols[6]; // "PIN"
                        // The APN is wrapped into a modem init command, e.g. APN "internet" gives
                        // AT+CGDCONT=1, "IP", "internet".
                        param.SystemData.SpecialInicializace = "AT+CGDCONT=1, \"IP\", \"" + cols[10] + "\""; // Internet-APN
                        param.SystemData.UzivatelskeJmeno = cols[11]; // "Internet-login"
                        param.SystemData.Heslo = cols[12]; // "Internet-password"
                        param.SystemData.IPAdresaRegistrace = cols[13]; //Internet-server
                        param.SystemData.ModemCisloSIM = cols[14]; // "GSM number"
                        param.SystemData.CislaSMS = cols[15]; // "SMS Center"

                        // The same values are copied into the tree's MODEM object, if one exists,
                        // so system data and modem agree. Without a modem object, only SystemData
                        // changes.
                        var modem = (MODEMDATA)param.FindObjectTypCislo(TYP.MODEM);
                        if (modem != null)
                        {
                            modem.PIN = cols[6]; // "PIN"
                            modem.SpecialInicializace = "AT+CGDCONT=1, \"IP\", \"" + cols[10] + "\""; // Internet-APN
                            modem.UzivatelskeJmeno = cols[11]; // "Internet-login"
                            modem.Heslo = cols[12]; // "Internet-password"
                            modem.IPAdresaRegistrace = cols[13]; //Internet-server
                            modem.ModemCisloSIM = cols[14]; // "GSM number"
                            modem.CislaSMS = cols[15]; // "SMS Center"
                        }
                    }
                }

                // "OK" is recorded even when no line matched, so a missing SIM number does not
                // show as a failure here.
                frm.Uloz_do_table(ident, "OK");
            }

            /// <summary>
            /// Returns the path of a rewritten copy placed in the application startup folder under
            /// the original file name. The file at cesta is only read, unless both paths are the
            /// same.
            /// </summary>
            public static string INIReplaceValue(string cesta, string key, string value)
            {
                var azureName = Application.StartupPath + "\\" + Path.GetFileName(cesta);
                List<string> lines = new List<string>();
                foreach (string line in File.ReadAllLines(cesta))
                {
                    string newLine = line;
                    // Only lines containing '=' are candidates. Lines without it, such as
                    // [section] headers, are copied unchanged.
                    var values = newLine.Split('=');
                    if (values.Length >= 2)
                    {
                        // The key is compared after trimming, but the untrimmed left side is kept.
                        // For example, "Serial number = 123" with value 456 becomes "Serial number
                        // =456". Everything after the first '=' is replaced, and every line with
                        // that key is changed.
                        if (values[0].Trim() == key)
                        {
                            newLine = values[0] + "=" + value;
                        }
                    }
                    lines.Add(newLine);
                }
                File.WriteAllLines(azureName, lines);
                return azureName;
            }

            /// <summary>
            /// Doplnit sériové číslo z SFG15 souboru
            /// </summary>
            /// <param name="param"></param>
            public static void DoplnDoParametruVCaKorekci(TreeStructure param)
            {
                const string ident = "DoplnDoParametruVCaKorekci"; // název položky
                string file = Testy.GetPath(ident);

                //Doplnit sériové číslo z SFG15 souboru
                var c = (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_PRISTROJE) ??
                        (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_MODULU);
                if (c != null)
                {
                    IniReader iniReader = new IniReader(file);
                    // The serial number acts as a gate. An INI file without it leaves the counter
                    // untouched, but "OK" is still recorded.
                    if (iniReader.GetValue("Identification", "Serial number") != "")
                    {
                        c.VyrobniCisloPlynomeru = iniReader.GetValue("Identification", "Serial number");
                        // podle hodnoty Gas constant vložíme digit čítače
                        if (iniReader.GetDouble("Identification", "Gas constant") != 0)
                        {
                            // Gas constant is taken as pulses per unit, so its inverse is the
                            // volume per pulse. For example, 100 gives DigitZakladni 0.01, and
                            // VypoctiCitacDigit then raises Desetiny to at least 2.
                            c.DigitZakladni = 1 / iniReader.GetDouble("Identification", "Gas constant");
                            VypoctiCitacDigit(c);
                        }
                        // hodnotu Pulse constant to je konstanta čítače
                        else if (iniReader.GetValue("Identification", "Pulse constant") != "")
                        {
                            c.DigitZakladni = iniReader.GetDouble("Identification", "Pulse constant");
                            VypoctiCitacDigit(c);
                        }
                    }
                }

                frm.Uloz_do_table(ident, "OK");
            }
            /// <summary>
            /// Počet desetinných míst čítače musí ukázat jeden digit (DigitZakladni, objem na impuls):
            /// 0,01 potřebuje aspoň 2 místa. Větší počet zadaný dříve zůstává.
            /// </summary>
            static void VypoctiCitacDigit(CITACDATA c)
            {
                // Only digits between 0 and 1 need decimal places. For 0.025, -log10 is 1.602,
                // whose ceiling is 2. Rounding to 6 places first keeps 0.001 at 3 instead of a
                // float error pushing it to 4. Math.Max never lowers the existing Desetiny.
                if (c.DigitZakladni > 0 && c.DigitZakladni < 1)
                    c.Desetiny = (byte)Math.Max(c.Desetiny, Math.Ceiling(Math.Round(-Math.Log10(c.DigitZakladni), 6)));
            }

            /// <summary>
            /// Párové čítače k c: ostatní čítače téhož zařízení na stejném vstupu.
            /// </summary>
            static List<CITACDATA> ParoveCitace(CITACDATA c)
            {
                // The device is taken as the parent of the counter's owner node. With no owner or
                // no parent, there are no pairs and an empty list is returned.
                TreeNodeStructure zarizeni = c.OwnerTreeNodeStructure?.Parent;
                if (zarizeni == null) return new List<CITACDATA>();
                // Matches every CITACDATA under the device node except c itself that reads the
                // same input number (Vstup).
                return zarizeni.ListOfAll(o => o != c && o is CITACDATA && ((CITACDATA)o).Vstup == c.Vstup).Cast<CITACDATA>().ToList();
            }

            /// <summary>
            /// Existuje párový čítač (průtok téhož vstupu)? prepsat: převezme směr čítání (Bit_SmerWiegand) čítače c.
            /// </summary>
            static bool ExistujeParovyCitacSmerPrutok(CITACDATA c, bool prepsat)
            {
                List<CITACDATA> parove = ParoveCitace(c);
                // Copies c's direction bit onto every paired counter. The return value only
                // reports whether any pair exists, whether or not anything was copied.
                if (prepsat) parove.ForEach(p => p.Bit_SmerWiegand = c.Bit_SmerWiegand);
                return parove.Count > 0;
            }

            /// <summary>
            /// Existuje párový čítač téhož vstupu? prepsat: převezme druh vstupu (Bit_VFVstup, TypEncoderu) čítače c.
            /// </summary>
            static bool ExistujeParovyCitacSmerCitac(CITACDATA c, bool prepsat)
            {
                List<CITACDATA> parove = ParoveCitace(c);
                // The VF-input flag and the encoder type are copied together, so paired counters
                // on one input always get the same input kind.
                if (prepsat) parove.ForEach(p => { p.Bit_VFVstup = c.Bit_VFVstup; p.TypEncoderu = c.TypEncoderu; });
                return parove.Count > 0;
            }

            /// <summary>
            /// Existuje korekční čítač, který koriguje c nebo jeho párový čítač? prepsat: korekce párových
            /// čítačů se přesměrují na c (korekce průtoku patří čítači, jehož vstup se právě nastavil).
            /// </summary>
            static bool ExistujeParovyCitacKorCitacPrutok(CITACDATA c, bool prepsat)
            {
                // Pairs are found under the device, but correction counters are searched across
                // the whole tree. The loop below climbs to the root so that corrections held in
                // other devices are also found.
                List<CITACDATA> parove = ParoveCitace(c);
                TreeNodeStructure koren = c.OwnerTreeNodeStructure;
                while (koren?.Parent != null) koren = koren.Parent;
                // Reached only when c has no owner node; with no tree to search, the method
                // reports false.
                if (koren == null) return false;
                List<CITACKORDATA> korekce = koren.ListOfAll(o => o is CITACKORDATA).Cast<CITACKORDATA>()
                    .Where(k => k.AdresaDatCitace.TypCisloObjekt == c || parove.Contains(k.AdresaDatCitace.TypCisloObjekt as CITACDATA)).ToList();
                if (prepsat)
                    foreach (CITACKORDATA k in korekce)
                    {
                        // Object, type and number of the correction's counter reference are
                        // rewritten together, so all three point at c.
                        k.AdresaDatCitace.TypCisloObjekt = c;
                        k.AdresaDatCitace.Typ = c.Typ;
                        k.AdresaDatCitace.Cislo = c.Cislo;
                    }
                return korekce.Count > 0;
            }

            /// <summary>
            /// Doplnit informace z SFG15 souboru
            /// </summary>
            /// <param name="param"></param>
            public static void DoplnDoParametruInformacePlynomeru(TreeStructure param)
            {
                const string ident = "DoplnDoParametruInformacePlynomeru"; // název položky
                string file = Testy.GetPath(ident);

                //Doplnit sériové číslo z SFG15 souboru
                var c = (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_PRISTROJE) ??
                        (CITACDATA)param.FindObjectTypCislo((TYP)OPERACE_TEST_MODULU);
                if (c != null)
                {
                    IniReader iniReader = new IniReader(file);
                    if (iniReader.GetValue("Identification", "Serial number") != "")
                    {
                        c.VyrobniCisloPlynomeru = iniReader.GetValue("Identification", "Serial number");
                        // These identification values overwrite the counter's settings directly.
                        // Missing keys give whatever IniReader returns for them, which is not
                        // checked here.
                        c.TypPlynomeru = (byte)iniReader.GetInt("Identification", "Type gasmeter");
                        c.PocetCelychMist = (sbyte)iniReader.GetInt("Identification", "Number of integer digits");
                        // Desetiny is set from the file first, so the VypoctiCitacDigit calls
                        // below can only raise it to fit the counter digit, never lower it.
                        c.Desetiny = (byte)iniReader.GetInt("Identification", "Decimal place");
                        c.MaxPrutok = (float)iniReader.GetDouble("Identification", "Max. flow");
                        // podle hodnoty Gas constant vložíme digit čítače
                        if (iniReader.GetDouble("Identification", "Gas constant") != 0)
                        {
                            c.DigitZakladni = 1 / iniReader.GetDouble("Identification", "Gas constant");
                            VypoctiCitacDigit(c);
                        }
                        // hodnotu Pulse constant to je konstanta čítače
                        else if (iniReader.GetDouble("Identification", "Pulse constant") != 0)
                        {
                            c.DigitZakladni = iniReader.GetDouble("Identification", "Pulse constant");
                            VypoctiCitacDigit(c);
                        }
                        // nyní nastavit hw nastavení přístroje
                        if (iniReader.GetValue("Identification", "Pulses") != "")
                        {
                            // HF and LF differ only in Bit_VFVstup. Any other Pulses value leaves
                            // the hardware settings of the counter and its pairs unchanged.
                            if (iniReader.GetValue("Identification", "Pulses") == "HF")
                            {
                                c.Bit_VFVstup = true;
                                c.Bit_SmerWiegand = false;
                                c.TypEncoderu = TYPENKODERU.NEDEFINOVANO;
                                VypoctiCitacDigit(c);
                                // Order matters here. The counter's own bits are set first, then
                                // copied to paired counters, correction counters are repointed to
                                // c, and finally PrepisDoOdvozeneVeliciny passes c to derived
                                // quantities.
                                ExistujeParovyCitacSmerPrutok(c, true);
                                ExistujeParovyCitacSmerCitac(c, true);
                                ExistujeParovyCitacKorCitacPrutok(c, true);
                                param.PrepisDoOdvozeneVeliciny(c, true);
                            }
                            if (iniReader.GetValue("Identification", "Pulses") == "LF")
                            {
                                c.Bit_VFVstup = false;
                                c.Bit_SmerWiegand = false;
                                c.TypEncoderu = TYPENKODERU.NEDEFINOVANO;
                                VypoctiCitacDigit(c);
                                ExistujeParovyCitacSmerPrutok(c, true);
                                ExistujeParovyCitacSmerCitac(c, true);
                                ExistujeParovyCitacKorCitacPrutok(c, true);
                                param.PrepisDoOdvozeneVeliciny(c, true);
                            }
                        }
                    }
                }

                frm.Uloz_do_table(ident, "OK");
            }

            /// <summary>
            /// Provést výpočet koreční tabulky a uložit do testovaného přístroje
            /// </summary>
            public static void SouborKorekcePlynomeru()
            {
                // parametr is the current test name set by the caller. It names both the
                // correction file and the result row that Namereno checks later.
                string file = Testy.GetPath(parametr);
                bool OK = true;

                // The parameters are read back from the device because the flash tables are built
                // from the device's tree (cor.Parent) and constants, not from a file.
                rd = ExecuteOperationAsync(COMMAND.LOAD_PARAMETERS, SUB_COMMAND.ALL_PARAMS, null);

                // bez parametrizace nebudou ve Flashi potřebné informace ()
                paramKonst = rd.souborDT.constParam;
                param = rd.souborDT.treeStructure;

                // The request list is cleared so that the error check further down only sees
                // messages produced while building the tables in this run.
                UserReqList.Clear();

                foreach (var element in param.ListOfVeliciny(b => b.Typ == TYP.CITAC_KOREKCE))
                {
                    CITACKORDATA cor = (CITACKORDATA)element;
                    VELICINADATA cit = cor.AdresaDatCitace.TypCisloObjekt as VELICINADATA;
                    // Only corrections whose counter is a tested instrument or module counter on
                    // input 0 or 1 are handled. Other correction counters are skipped.
                    if (cit != null && In(cit.Typ, (TYP)OPERACE_TEST_PRISTROJE, (TYP)OPERACE_TEST_MODULU) &&
                        (cit.Vstup == 0 || cit.Vstup == 1)) // korekční čítače pro plynoměr, ke korekčnímu čtači jsou vazby na dva čítače 
                    {
                        // The table format depends on the device constant UmiBytPlynomer:
                        // FLASHKOREKCEPLYNOMERU_2 if set, otherwise FLASHKOREKCEPLYNOMERU_1. In
                        // both cases TabulkaPlatna must equal 165 for the table to be written.
                        if (paramKonst.UmiBytPlynomer)
                        {
                            param.FlashForWrite = new FLASHKOREKCEPLYNOMERU_2(file, (ZARIZENIDATA)cor.Parent, (int)cit.Vstup);
                            if (((FLASHKOREKCEPLYNOMERU_2)param.FlashForWrite).TabulkaPlatna != 165)
                                OK = false;
                        }
                        else
                        {
                            param.FlashForWrite = new FLASHKOREKCEPLYNOMERU_1(file, (ZARIZENIDATA)cor.Parent, (int)cit.Vstup);
                            if (((FLASHKOREKCEPLYNOMERU_1)param.FlashForWrite).TabulkaPlatna != 165)
                                OK = false;
                        }


                        // If building the table produced an error message, that text is recorded
                        // and the whole method returns without writing any further tables.
                        if (UserReqList.Count > 0 && UserReqList.Last().TypeMessage == TYPEMESSAGE.ErrorMessage)
                        {
                            frm.Uloz_do_table(parametr, ((MyProgressChangedEventArgs)UserReqList.Last()).StringCommError);
                            return;
                        }

                        if (OK)
                        {
                            // Input 0 is written with WRITE_INT_VWIM and input 1 with
                            // WRITE_INT_WIWI. The device object is passed as the operation
                            // argument.
                            if (cit.Vstup == 0)
                                rd = ExecuteOperationAsync(COMMAND.WRITE_FLASH, SUB_COMMAND.WRITE_INT_VWIM, new object[] { cor.Parent });
                            else
                                rd = ExecuteOperationAsync(COMMAND.WRITE_FLASH, SUB_COMMAND.WRITE_INT_WIWI, new object[] { cor.Parent });

                            frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
                        }
                        else
                            frm.Uloz_do_table(parametr, "Korecni tabulka neplatna");

                    }
                }

                // An empty result for parametr means no correction was handled in the loop. Only
                // for a HLAVICE device is a table forced for input 0, and only on the
                // UmiBytPlynomer branch.
                if (string.IsNullOrEmpty(Namereno(parametr)) && param.ZarizeniHW.Typ == TYP.HLAVICE) // korekční tabulka chybí, pro kanál Hlavice vynutím zápis tabulky
                {
                    // The file's serial number is replaced by the device's own serial number, and
                    // the table is built from that copy in the startup folder. The original file
                    // is left unchanged for the next device.
                    file = INIReplaceValue(file, "Serial number", paramKonst.VyrobniCisloPristroje.ToString());
                    OK = true;
                    if (paramKonst.UmiBytPlynomer)
                    {
                        param.FlashForWrite = new FLASHKOREKCEPLYNOMERU_2(file, param.ZarizeniHW, 0);

                        if (((FLASHKOREKCEPLYNOMERU_2)param.FlashForWrite).TabulkaPlatna != 165)
                            OK = false;

                        if (OK)
                        {
                            rd = ExecuteOperationAsync(COMMAND.WRITE_FLASH, SUB_COMMAND.WRITE_INT_VWIM, new object[] { param.ZarizeniHW });

                            frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
                        }
                        else
                            frm.Uloz_do_table(parametr, "Korecni tabulka neplatna");
                    }

                }

                // Still no recorded result, including for non-HLAVICE devices or devices without
                // UmiBytPlynomer, means the device has no matching correction counter.
                if (string.IsNullOrEmpty(Namereno(parametr))) frm.Uloz_do_table(parametr, "Nema koreční čítač");
            }

            /// <summary>
            /// Sloučit analgové tlakové členy při parametrizaci na Korekčce
            /// </summary>
            /// <param name="param_new"></param>
            /// <param name="param"></param>
            public static void MergeAnalog(TreeStructure param_new, TreeStructure param)
            {
                // For each pressure device in the new tree, the serial number of the device with
                // the same type, address and port in the current tree is kept. znew is the device
                // from the existing tree param; devices with no match keep their own serial.
                foreach (TLAKELGASDATA z in param_new.ListOfZarizeni(t => t is TLAKELGASDATA))
                {
                    var znew = param.FindZarizeni(z.Typ, z.Adresa, z.Bit_PORT) as TLAKELGASDATA;
                    if (znew != null) z.VyrobniCislo = znew.VyrobniCislo;
                }

                // On ELCOR3-capable devices, the module info read from the device is applied
                // second, so a module's serial number overrides the one taken from the old tree.
                // Devices are matched by address and by Bit_PORT equal to the module type.
                if (paramKonst.Umi_ELCOR3)
                {
                    var modulyinfo = ExecuteOperationAsync(COMMAND.GET_MODULE_INFO, SUB_COMMAND.ALL_PARAMS, null).dataObject as MODULYINFO;
                    foreach (var modul in modulyinfo.Moduly)
                    {
                        foreach (TLAKELGASDATA z in param_new.ListOfZarizeni(t => t is TLAKELGASDATA && t.Adresa == modul.Address && t.Bit_PORT == modul.Typ))
                        {
                            z.VyrobniCislo = modul.modul.serialNo;
                        }
                    }
                }
            }

            /// <summary>
            /// Vytvoření klíčů a jejich ukládnání do testovaného přístroje
            /// </summary>
            public static void GenerovatKliceDSfG()
            {
                rd = ExecuteOperationAsync(COMMAND.CREATE_DSFG_KEYS, SUB_COMMAND.ALL_PARAMS, null);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Vymazání klíčů DSfG v testovaném přístroji
            /// </summary>
            public static void VymazatKliceDSfG()
            {
                rd = ExecuteOperationAsync(COMMAND.ERASE_DSFG_KEYS, SUB_COMMAND.ALL_PARAMS, null);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Inicializace správcovských klíčů pro DLMS a spuštění bezpečněho módu
            /// </summary>
            public static void InicializovatDLMS()
            {
                rd = ExecuteOperationAsync(COMMAND.SET_DLMS_SEC, SUB_COMMAND.ALL_PARAMS, null);
                // This DLMS error is removed from the list before recording, so it does not count
                // as a failure of this step.
                RemoveError(TYPEERRORCOMMUNICATION.ErrorDlmsPasswordNotSet); // to je vlastně infomace a je chybně ukázaná.
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Vynahrání parametrizace do přístroje
            /// </summary>
            public static void NAHRAT_PARAM()
            {
                // Sets the shared test name, which later steps such as SouborKorekcePlynomeru also
                // read through parametr.
                parametr = "NAHRAT_PARAM"; // název testu v tabulce
                string file = Testy.GetPath(parametr);
                TreeStructure param_new = new TreeStructure(file);

                // Each fill step runs only when IsExist reports its name. They run in this order,
                // so the gas-meter information step, which runs last, writes the serial number
                // last.
                if (IsExist("DoplnDoParametruSIM")) DoplnDoParametruSIM(param_new, "");
                if (IsExist("DoplnDoParametruVCaKorekci")) DoplnDoParametruVCaKorekci(param_new);
                if (IsExist("DoplnDoParametruInformacePlynomeru")) DoplnDoParametruInformacePlynomeru(param_new);

                var ver = Assembly.GetEntryAssembly().GetName().Version;
                // Builds the version string "3.Build.X.Y" from the entry assembly. For example,
                // Build 5 and Revision 1203 give 3.5.12.3.
                param_new.SystemData.VerzeTelvesu = string.Format("3.{0}.{1}.{2}", ver.Build, (byte)(ver.Revision / 100), (byte)(ver.Revision % 100));
                // Cleared so that the error scan after the write only sees messages from this
                // write.
                UserReqList.Clear();

                // přerušit zápis parametrizace
                rd = VanillaExecuteAsync(COMMAND.INFORMWRITEPARAM, SUB_COMMAND.ALL_PARAMS, null);

                // zápis parametrizace
                rd = VanillaExecuteAsync(COMMAND.WRITE_PARAM, SUB_COMMAND.ALL_PARAMS, param_new);
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
                // proto, že při chyby je výjimka a zápis se nepřeruší
                List<MyProgressChangedEventArgs> errorList = UserReqList.Where(x => x.TypeMessage == TYPEMESSAGE.ErrorMessage).ToList();
                if (errorList.Count>0)
                {
                    string errorString = string.Join("; ", errorList.Select(x => x.StringCommError));
                    MessageBox.Show(errorString, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    frm.Uloz_do_table(parametr, errorList[0].StringCommError);
                    throw new Exception("Zapis param " + errorString);
                }

                // existující parametry z přístroje
                if (param_new.SystemData.Rychlost_IRHlavice != paramOld.SystemData.Rychlost_IRHlavice || param_new.SystemData.Protokol_IRHlavice != paramOld.SystemData.Protokol_IRHlavice ||
                    param_new.SystemData.Protokol != paramOld.SystemData.Protokol)
                {
                    // The running operation is broken off and the driver dropped. After a 2-second
                    // pause, the port is reinitialised with the new protocol, taken from the
                    // IR-head protocol on ELCOR3 devices and from the main protocol otherwise, and
                    // with the new baud rate.
                    driver.Break_Operation(null);
                    driver = null;
                    wait.ms(2000);
                    portInfo.Protocol = (param_new.SystemData.Umi_ELCOR3) ? param_new.SystemData.Protokol_IRHlavice : param_new.SystemData.Protokol;
                    portInfo.BaudRate = param_new.SystemData.Rychlost_IRHlaviceBaud;
                    InitSerial();
                }

                // načtení paramerů pro navazující nastavení
                souborDT = ExecuteOperationAsync(COMMAND.LOAD_PARAMETERS, SUB_COMMAND.ALL_PARAMS, null).souborDT;
                paramKonst = souborDT.constParam;
                param = souborDT.treeStructure;
            }

            /// <summary>
            /// Nastavit adresu a výrobní číslo digitalních čidel na tlakovém a teplotním členu
            /// </summary>
            public static void Adresy1DigitCidla()
            {
                // Runs only in the Parametrizace1 operation. Any other operation stops with an
                // exception before any device is touched.
                if (frm.id_operace_input != OPERACE_PARAMETRIZACE1) throw new Exception("Nastaveni adres digitalnich cidel jenom pro Parametrizace1");
                bool musiUlozit = false;
                // Entries are processed in reverse order of AnalogProInicializaci, and only those
                // whose object is a ZARIZENIDATA.
                foreach (var z in paramForm.AnalogProInicializaci.AsEnumerable().Reverse().Where(t => t.Objekt is ZARIZENIDATA))
                {
                    ZARIZENIDATA zz = (ZARIZENIDATA)z.Objekt;
                    try
                    {
                        // Each sensor first gets its new address and serial number. The init coil
                        // is then set, followed after 500 ms by the end coil. A failure in any of
                        // these calls is raised again with the device name prefixed and stops the
                        // loop.
                        driver.NewAddressTransmitter(zz, z.VyrobniCislo, z.AdresaZarizeni);
                        driver.ForceSingleCoil(zz, global::Telves.Comms.Core.Enums.MODBUS_CODE.DIGITAL_CELL_INIT);
                        wait.ms(500);
                        driver.ForceSingleCoil(zz, global::Telves.Comms.Core.Enums.MODBUS_CODE.DIGITAL_CELL_END);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(zz.Nazev + "-" + ex.Message);
                    }
                    // pokud dojde ke změně
                    if (z.VyrobniCislo != (zz as TLAKELGASDATA)?.VyrobniCislo || z.AdresaZarizeni != zz.Adresa) musiUlozit = true;
                }

                // uložit do zařízení
                if (musiUlozit) rd = VanillaExecuteAsync(COMMAND.WRITE_PARAM, SUB_COMMAND.ALL_PARAMS, param);
                // When no write happened, rd still holds the result of the previous operation, and
                // that result is what gets recorded.
                frm.Uloz_do_table(parametr, rd.error == null ? "OK" : rd.error.Message);
            }

            /// <summary>
            /// Vynahrání systémových klíču
            /// </summary>
            /// <returns></returns>
            public static List<Dictionary<string, string>> KliceHeslaZoSuboruMIDAFEN(string cesta)
            {
                List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
                Dictionary<string, string> dict = new Dictionary<string, string>();
                string[] header = null;
                string[] values = null;

                if (!File.Exists(cesta))
                    throw new Exception("Nemohu nalézt soubor s kryptovacími klíci a hesly!! " + cesta);

                // Lines are skipped until the header line containing "#Type;Version;Model Number"
                // has been seen. Its semicolon-separated fields become the dictionary keys,
                // including the leading "#Type". The header line itself starts with '#', so it is
                // skipped as data.
                foreach (var line in File.ReadLines(cesta))
                {
                    if (line.Contains("#Type;Version;Model Number"))
                        header = line.Split(new Char[] { ';' });
                    if (header == null || line.Length == 0 || line[0] == '#') continue;
                    values = line.Split(new Char[] { ';' });
                    dict = new Dictionary<string, string>();
                    // Each data line becomes one dictionary. Only as many columns are paired as
                    // both the header and the line have, so short lines give dictionaries without
                    // the later keys. A header with a repeated column name makes Dictionary.Add
                    // throw.
                    for (int i = 0; i < header.Length && i < values.Length; i++)
                        dict.Add(header[i], values[i]);
                    list.Add(dict);
                }
                return list;
            }

            /// <summary>
            /// Vytvořit třídu CryptKeysFabric z načtené list třídy Content z ini a subor 
            /// </summary>
            public static void KLICE_Z_INI()
            {
                // An empty path selects the branch that reads keys from the INI section "Klice"
                // through reader instead of from a key file.
                string file = Testy.GetPath(parametr);

                klice = new global::Telves.Comms.Core.DataFabric.CryptKeysFabric();

                if (file != "")
                {
                    bool nalezeno = false;
                    foreach (var line in KliceHeslaZoSuboruMIDAFEN(file))
                    {
                        // The file's serial number is the prefix "ELS2yA" plus the serial typed in
                        // the form. The loop does not stop at a match, so the last matching line
                        // supplies the keys. A data line without the "Serial number" column makes
                        // the indexer throw.
                        if (line["Serial number"] == "ELS2yA" + frm.txtVyrC.Text)
                        {
                            // The seven key columns map to slots 0 to 6 in this fixed order.
                            klice[0] = line["Key_00"];
                            klice[1] = line["Key_41"];
                            klice[2] = line["Key_31"];
                            klice[3] = line["Key_51"];
                            klice[4] = line["Key_61"];
                            klice[5] = line["Key_71"];
                            klice[6] = line["Key_81"];
                            nalezeno = true;
                        }
                    }
                    if (!nalezeno)
                        throw new Exception("Nemohu nalézt klíče pro výrobní číslo " + frm.txtVyrC.Text);

                }
                else
                {
                    // INI keys "1" to "7" fill slots 0 to 6. The value "generovan", in any letter
                    // case, is replaced by a freshly generated key written as uppercase two-digit
                    // hex bytes.
                    for (byte i = 1; i <= 7; i++)
                    {
                        var key = reader.GetValue("Klice", i.ToString());
                        if (key.ToLower() == "generovan")
                            key = string.Join("", ClassKeyManager.GenerateKeys(1)[0].Select(b => b.ToString("X2")));
                        klice[(byte)(i - 1)] = key;
                    }
                }
            }

            /// <summary>
            /// Načíst klíče z databáze
            /// </summary>
            public static void KLICE_Z_SQL()
            {
                // z databáze
                var sCon = new SQLAHOConnector(0, "");
                // The serial number typed in the form must parse as UInt32, otherwise Convert
                // throws before any database access.
                sCon.ParseNastaveni(Convert.ToUInt32(frm.txtVyrC.Text), ""); // to je VC pro funkci dotažení parametrizace pro parametrizaci digitálního čidla
                if (sCon.Devices.Count != 0)
                {
                    // Among the stored records for this serial number, the one with the latest
                    // Datum is used.
                    var device = sCon.Devices.OrderBy(d => d.Datum).Last();
                    device.ParseContent(true);
                    device.contentDT.Parse(PacketGroup.KEYS);
                    // klice is replaced only when the record contains keys. Otherwise it keeps
                    // whatever an earlier step left in it.
                    if (device.contentDT.keys != null)
                        klice = device.contentDT.keys;
                }
            }

            /// <summary>
            /// Vynahrání systémových klíču
            /// </summary>
            public static void NAHRAT_KLICE()
            {
                // Keys always come from KLICE_Z_INI here, and that method throws when a key file
                // has no entry for the device, so nothing is written in that case.
                KLICE_Z_INI();
                rd = VanillaExecuteAsync(COMMAND.WRITE_KEYS, SUB_COMMAND.ALL_PARAMS, klice);
                frm.Uloz_do_table(parametr, rd.error != null ? rd.error.Message : "OK");
            }

            public static byte[] dejPoleProZapis(string _id, string _heslo)
            {
                // The result is always 8 bytes. The ANSI bytes of the password fill the start and
                // the rest stay zero. A password converting to more than 8 bytes makes
                // Buffer.BlockCopy throw.
                byte[] poleProZapis = new byte[8];

                byte[] polePassA = new byte[6];
                polePassA = TreeStructure.GetAnsiStringFromUnicode(_heslo);
                Buffer.BlockCopy(polePassA, 0, poleProZapis, 0, polePassA.Length);

                return poleProZapis;
            }
        }
    }
}
