/*
 * Gathers the device's production serial numbers for the subassembly checks, waits for the
 * operator to set the switches and lid, reads the whole device and saves it, with its keys and
 * passwords, to the key store and the SQL database, and also checks status bits and trims firmware
 * keys in an INI reader. All methods work through shared static state: the form frm, the driver,
 * param, paramKonst, souborDT, rd and the current parametr. Results are written per parameter with
 * frm.Uloz_do_table. In both saving methods the device is restarted and VYCTI_HESLA_KLICE runs
 * before SaveKeyManager, which then writes the keys held in souborDT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using DB = GenDB.DB;
using GenDB;

namespace Testovani
{
    static partial class Testy
    {
        /// <summary>
        ///  Tovární parametrizace
        /// </summary>
        public static partial class VyrobniParametrizace
        {
            /// <summary>
            /// Jednotlivé výrobní parametrizace
            /// </summary>
            /// <returns>Pole výrobních parametrizací zařízení</returns>
            public static List<string> Vyr_c_zarizeni()
            {
                // The device, board, battery and modem-battery serials come first, then the
                // serials of the attached devices, each padded to ten digits, so 123 becomes
                // "0000000123".
                List<string> seznamVyrC = new List<string>();

                seznamVyrC.Add(paramKonst.VyrobniCisloPristroje.ToString("0000000000"));
                seznamVyrC.Add(paramKonst.VyrobniCisloDesky.ToString("0000000000"));
                seznamVyrC.Add(paramKonst.VyrobniCisloBaterie.ToString("0000000000"));
                seznamVyrC.Add(paramKonst.VyrobniCisloBaterieModemu.ToString("0000000000"));

                // Only TLAKELGASDATA and HWMELCOR2DATA devices add numbers; an HWMELCOR2DATA adds
                // two, its temperature and pressure serials.
                foreach (ZARIZENIDATA zariz in param.ListOfZarizeni(null))
                {
                    if (zariz is TLAKELGASDATA)
                        seznamVyrC.Add(((TLAKELGASDATA)zariz).VyrobniCislo.ToString("0000000000"));
                    if (zariz is HWMELCOR2DATA)
                    {
                        seznamVyrC.Add(((HWMELCOR2DATA)zariz).VyrobniCisloTeploty.ToString("0000000000"));
                        seznamVyrC.Add(((HWMELCOR2DATA)zariz).VyrobniCisloTlaku.ToString("0000000000"));
                    }
                }

                // A zero serial pads to ten zeros, so this drops every unset number, including any
                // of the four leading ones.
                seznamVyrC.RemoveAll(t => t == "0000000000");

                return seznamVyrC;
            }

            /// <summary>
            /// Porovnání všech výrobních čísel na pod skupině větší než 6
            /// </summary>
            public static void Podsestava()
            {
                // The "as" cast gives null when the response is not a MODULYINFO, and that selects
                // the fallback branch; this read is outside the try, so an exception here is not
                // recorded as "Chyba".
                MODULYINFO sub2 = ExecuteOperationAsync(COMMAND.READ_SUBASSEMBLY, SUB_COMMAND.DEFAULT, null).dataObject as MODULYINFO;
                try
                {
                    if (sub2 != null)
                    {
                        // Module serials are used as plain numbers without padding; the device
                        // serial is put at index 0 so it leads the list.
                        List<string> seznamVyrC = sub2.Moduly.Select(x => x.modul.serialNo.ToString()).ToList();
                        seznamVyrC.Insert(0, paramKonst.VyrobniCisloPristroje.ToString("0000000000"));
                        TestPodsestavHelios(seznamVyrC, null, null);
                    }
                    else
                    {
                        // The fallback builds the list from the locally held parameters instead of
                        // the module list.
                        driver.Restart();
                        List<string> seznamVyrC = Testy.VyrobniParametrizace.Vyr_c_zarizeni();
                        TestPodsestav(seznamVyrC, null, null);
                    }
                    // "OK" is recorded only if the chosen test returns without throwing; any
                    // exception from either branch records "Chyba".
                    frm.Uloz_do_table(parametr, "OK");
                }
                catch
                {
                    frm.Uloz_do_table(parametr, "Chyba");
                }
            }

            /// <summary>
            /// Pokud přepínač je zapnuty isOff true, jinak false. 
            /// </summary>
            /// <param name="isOn">Stav</param>
            private static bool Prepinace(bool isOn, TYP_PREPINAC typ, string obrazek, string text)
            {
                // 250 attempts with a 200 ms wait each give the operator about 50 seconds plus
                // read time.
                int pocetOpakovani = 250;
                // Starts as the opposite of the wanted state, so a switch type matched by no case
                // never counts as reached.
                bool prepinac = !isOn;
                driver.Restart();
                VanillaExecuteAsync(COMMAND.READ_EVENTS, SUB_COMMAND.DEFAULT, null);
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                // Smart reading is off while polling and is turned back on before the method
                // returns.
                driver.requestFactory.pelmelioIIDevice.smartRead = false;
                while (pocetOpakovani > 0)
                {
                    paramKonst = VanillaExecuteAsync(COMMAND.READ_CONSTANTPARAM, SUB_COMMAND.DEFAULT, null).constParam;
                    switch (typ)
                    {
                        case VyrobniParametrizace.TYP_PREPINAC.Metrologicky: prepinac = paramKonst.PrepinacMetrologicky; break;
                        case VyrobniParametrizace.TYP_PREPINAC.Servisny: prepinac = paramKonst.PrepinacServisni; break;
                        // For OBA, waiting for on needs both switches on; waiting for off keeps
                        // looping while either is on. With isOn false, service on and metrological
                        // off, the result is true, so the prompt repeats.
                        case VyrobniParametrizace.TYP_PREPINAC.OBA:
                            if (isOn)
                                prepinac = paramKonst.PrepinacServisni && paramKonst.PrepinacMetrologicky;
                            else
                                prepinac = paramKonst.PrepinacServisni || paramKonst.PrepinacMetrologicky;
                            break;
                    }
                    // On success the result equals isOn; after the last attempt it is the last
                    // value read, which differs from isOn.
                    if (prepinac == isOn)
                        break;
                    frm.NastavImage(obrazek);
                    frm.textBoxResult.Text = text;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Text_BlikaNapoziceNajedinko);
                    frm.pictureBoxVysledek.Visible = true;
                    // The prompt is shown on every pass, and the operator is asked here whether to
                    // stop the test.
                    frm.DotazStopTest();
                    wait.ms(200);
                    pocetOpakovani--;
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                driver.requestFactory.pelmelioIIDevice.smartRead = true;
                return prepinac;
            }

            /// <summary>
            /// Pokud je víko přístroje otevřeno je OnOff true, jinak false. 
            /// </summary>
            /// <param name="OnOff">Stav</param>
            private static bool Viko(bool OnOff, string obrazek, string text)
            {
                int pocetOpakovani = 250;
                bool viko = !OnOff;
                driver.Restart();
                VanillaExecuteAsync(COMMAND.READ_EVENTS, SUB_COMMAND.DEFAULT, null);
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                driver.requestFactory.pelmelioIIDevice.smartRead = false;
                // viko starts as the opposite of OnOff, so the loop always reads at least once.
                while (viko != OnOff && pocetOpakovani > 0)
                {
                    paramKonst = VanillaExecuteAsync(COMMAND.READ_CONSTANTPARAM, SUB_COMMAND.DEFAULT, null).constParam;
                    // Bit 29 of the instantaneous status word is taken as the lid state.
                    viko = paramKonst.OkamzityStatus.states.FirstOrDefault(t => t.PoradiBitu == 29).Stav;
                    if (viko == OnOff)
                        break;
                    frm.NastavImage(obrazek);
                    frm.textBoxResult.Text = text;
                    frm.textBoxResult.BackColor = DB.Barva(DB.TypHlasky.Text_BlikaNapoziceNajedinko);
                    frm.pictureBoxVysledek.Visible = true;
                    frm.DotazStopTest();
                    wait.ms(200);
                    pocetOpakovani--;
                }
                frm.pictureBoxVysledek.Visible = false;
                frm.textBoxResult.Text = string.Empty;
                driver.requestFactory.pelmelioIIDevice.smartRead = true;
                return viko;
            }

            /// <summary>
            /// Uloží konfigurační klíč do databáze 
            /// </summary>
            /// <returns>Výsledek operace </returns>
            public static bool SaveKeyManager()
            {
                Byte[][] crypt1 = null;
                string[] passwords1 = null;
                // Loads the stored keys and passwords for the board serial; only element 0 of each
                // is put into souborDT as the main key and password.
                KeyManager.ClassKeyManager.Load(KeyManager.EnumKey.ECR, param.ConstParam.VyrobniCisloDesky, ref crypt1, ref passwords1);
                souborDT.keys.CryptKeysMainRaw = crypt1[0];
                souborDT.passwords.PasswordMain = passwords1[0];
                // The arrays are rebuilt from all keys and passwords in souborDT, so the save
                // writes the full set, not just the main entries.
                crypt1 = souborDT.keys.SerializeArray();
                passwords1 = souborDT.passwords.SerializeArray();

                // The save is keyed by the board serial and the device serial; on failure the
                // error is recorded and false is returned.
                bool result = KeyManager.ClassKeyManager.Save(KeyManager.EnumKey.ECR, param.ConstParam.VyrobniCisloDesky, param.ConstParam.VyrobniCisloPristroje, ref crypt1, ref passwords1);
                if (!result) frm.Uloz_do_table(parametr, "Chyba pri ukladaní do KeyManager");
                return result;
            }

            /// <summary>
            /// Vnitř konfigurace
            /// </summary>
            public static void VYCTENI_VSEHO_DO_SQL()
            {
                // Each read overwrites rd, so only the last response remains in it.
                rd = ExecuteOperationAsync(COMMAND.READ_PARAM, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_SUBASSEMBLY, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_DEVICE_ARRAY, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_MEMORY, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_PHYSVAR, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_CONFIGURATION, SUB_COMMAND.DEFAULT, null);
                rd = ExecuteOperationAsync(COMMAND.READ_EXTENDED_PARAM, SUB_COMMAND.DEFAULT, null);
                bool result;
                // Each attached device is read in turn; an exception is swallowed so one failing
                // device does not stop the rest.
                foreach (ZARIZENIDATA zariz in param.ListOfZarizeni(null))
                {
                    try
                    {
                        rd = ExecuteOperationAsync(COMMAND.READ_DEVICE_DT, SUB_COMMAND.DEFAULT, new object[] { zariz, false });
                    }
                    catch { }
                }
                // The message comes from the last rd: the last device read that returned, or
                // READ_EXTENDED_PARAM if there are no devices or every device read threw.
                frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");
                driver.Restart();
                VYCTI_HESLA_KLICE();
                SaveKeyManager();
                // The last stream of souborDT is saved as binary under the device serial and the
                // board serial; the result of SaveKeyManager above is not used here.
                result = KeyManager.ClassKeyManager.SaveParamBIN(KeyManager.EnumKey.ECR, paramKonst.VyrobniCisloPristroje, paramKonst.VyrobniCisloDesky, souborDT.GetLastStream().ToArray());
                if (!result) frm.Uloz_do_table(parametr, "Chyba pri ukladaní do DB");
            }

            /// <summary>
            /// Krok nelze dokončit: uloží do tabulky chybu právě testovaného parametru.
            /// </summary>
            private static void ulozAZapisVysledek()
            {
                // Records "Chyba" before the caller throws, so the table shows the failure even
                // though the step ends with an exception.
                frm.Uloz_do_table(parametr, "Chyba");
            }

            /// <summary>
            /// Vnitř konfigurace
            /// </summary>
            public static void ZapisDoSQL_Valdabex()
            {
                // With the repair checkbox ticked, nothing is saved unless the operation is
                // READ_SQL.
                if (frm.checkBoxOpravar.Checked && frm.id_operace_input != OPERACE_READ_SQL)
                {
                    frm.Uloz_do_table(parametr, "Servis neuklada");
                    return;
                }
                // Only PARAMETRIZACE3 requires switches off and lid closed; each failure records
                // "Chyba" and throws, so nothing is saved.
                if (frm.id_operace_input == OPERACE_PARAMETRIZACE3)
                {
                    frm.VypniModemPosilani();
                    // Prepinace returns true here only if a switch was still on after all
                    // attempts.
                    if (Prepinace(false, VyrobniParametrizace.TYP_PREPINAC.OBA, "DipE3_OFF_90.bmp", "!!! Zavřete víko přístroje, přepněte přepínače do polohy off, zalepte metrologický přepínač !!!"))
                    {
                        ulozAZapisVysledek();
                        throw new System.Exception("Přepínače nepřepnuté do OFF");
                    }
                    // Viko returns true here only if the lid was still open after all attempts.
                    if (Viko(false, "Elcor3_TL_S3.jpg", "!!! Zavřete víko přístroje !!!"))
                    {
                        ulozAZapisVysledek();
                        throw new System.Exception("!!! Víko je stále otevřené, pošlete přístroj na opravu !!!");
                    }
                }

                // Dictionary values are ready SQL literals: strings are quoted with single quotes
                // doubled, so O'Neil becomes 'O''Neil', while numbers stay unquoted; VC_SIM is an
                // empty quoted string.
                SQLAHOConnector Sqlcon = new SQLAHOConnector(0, "");
                Dictionary<string, string> palarams = new Dictionary<string, string>();
                palarams["PRACOVNIK"] = "'" + (DB.Pracovnik ?? "").Replace("'", "''") + "'";
                palarams["Zakazka"] = "'" + (DB.Get_Zakazka_By_VyrC(frm.txtVyrC.Text) ?? "").Replace("'", "''") + "'";
                palarams["VC_SIM"] = "''";
                palarams["IdOperace"] = frm.id_operace_input.ToString() ?? "";
                palarams["VC_Pr"] = param.ConstParam.VyrobniCisloDesky.ToString() ?? "";
                // VC_Vs is added only when paramForm is set.
                if (paramForm != null)
                    palarams["VC_Vs"] = paramForm.VyrC_VstupniDeska.ToString() ?? "";

                // READ_PARAM goes through ExecuteOperationAsync and only for PARAMETRIZACE3 and
                // READ_SQL; the remaining reads use VanillaExecuteAsync for every operation.
                if (In(frm.id_operace_input, new int[] { OPERACE_PARAMETRIZACE3, OPERACE_READ_SQL })) rd = ExecuteOperationAsync(COMMAND.READ_PARAM, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_EVENTS, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_CONSTANTPARAM, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.EXTENDED_WAKEUP, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_SUBASSEMBLY, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_DEVICE_ARRAY, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_MEMORY, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_PHYSVAR, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_CONFIGURATION, SUB_COMMAND.DEFAULT, null);
                rd = VanillaExecuteAsync(COMMAND.READ_EXTENDED_PARAM, SUB_COMMAND.DEFAULT, null);
                foreach (var zariz in param.ListOfZarizeni(null))
                {
                    try
                    {
                        rd = ExecuteOperationAsync(COMMAND.READ_DEVICE_DT, SUB_COMMAND.DEFAULT, new object[] { zariz, false });
                    }
                    catch { }
                }
                // Same restart, key read and key save order as in VYCTENI_VSEHO_DO_SQL.
                driver.Restart();
                VYCTI_HESLA_KLICE();
                SaveKeyManager();
                frm.Uloz_do_table(parametr, rd.error?.Message ?? "OK");

                // If souborDT lacks a PERMANENT group, the raw bytes of the INI file are written
                // as that block before saving.
                if (!souborDT.IsGroup(PacketGroup.PERMANENT))
                    souborDT.zapisBlok(PacketGroup.PERMANENT, System.IO.File.ReadAllBytes(reader.ini_file));

                // Convert.ToUInt32 throws FormatException for non-numeric text and
                // OverflowException above 4294967295.
                bool result = Sqlcon.SaveContent(Convert.ToUInt32(frm.txtVyrC.Text), palarams, souborDT);
                if (!result) frm.Uloz_do_table(parametr, "Chyba pri ukladaní do DB");
                // The saved content is shown in a modal dialog even when the save failed.
                ShowSQL(frm.txtVyrC.Text);
            }

            /// <summary>
            /// Zobrazí vnitrní konfiguraci v SQL
            /// </summary>
            /// <param name="VYR_C">Výrobní číslo dps</param>
            public static void ShowSQL(string VYR_C)
            {
                FormSQLValdabex shrnuti = new FormSQLValdabex();
                // The dialog is set to view only and blocks until closed.
                shrnuti.ViewOnly();
                shrnuti.ShowSQL(VYR_C);
                shrnuti.ShowDialog();
            }

            /// <summary>
            /// Hromadně nastaví informace bitů statusu 
            /// </summary>
            public static void Status()
            {
                // Works on a clone so the masking below leaves the status in souborDT unchanged.
                StatusWord sw = (StatusWord)souborDT.constParam.OkamzityStatus.Clone();
                var sl = new List<string>();
                // If Kontrola/Status exists, its 64-bit value is a mask of bits to clear, so 0x5
                // clears bits 0 and 2; otherwise errors at bit OPERACE_TEST_PRISTROJE, 34, 48 and
                // 50 are removed from the list.
                if (reader.Existkey("Kontrola", "Status"))
                    sw.w64 &= ~reader.GetUInt64("Kontrola", "Status", 0);
                else
                    sw.errors.RemoveAll(t => t.PoradiBitu == OPERACE_TEST_PRISTROJE
                        || t.PoradiBitu == 34
                        || t.PoradiBitu == 48
                        || t.PoradiBitu == 50);
                sl.AddRange(sw.errors.Select(t => t.NazevLng).ToList());
                // Records "OK" when no error names remain, else the names joined by commas; the
                // hex status shows at least 8 digits, up to 16 for a 64-bit value.
                if (sl.Count == 0)
                    sl.Add("OK");
                else
                    frm.textBoxResult.Text += "\r\nChybny status=0x" + sw.w64.ToString("X8");
                frm.Uloz_do_table(parametr, String.Join(", ", sl));
            }

            /// <summary>
            /// The default comes from PoradiFW_PodleModifikace by modification number; any
            /// PoradiFW_PodleLoadru key found in the loader name overrides it, and when several
            /// match, the last in key order wins.
            /// </summary>
            public static string ZjistiModifikaci(IniReader reader)
            {
                string modif = reader.GetValue("PoradiFW_PodleModifikace", paramKonst.Modifikace.ToString());
                if (reader.GetKeys("PoradiFW_PodleLoadru").Length > 0)
                {
                    foreach (string klic in reader.GetKeys("PoradiFW_PodleLoadru"))
                    {
                        if (paramKonst.VerzeLOADERName.Contains(klic))
                            modif = reader.GetValue("PoradiFW_PodleLoadru", klic);
                    }
                }
                return modif;
            }

            /// <summary>
            /// For each of the 8 base keys and the suffixes "", "1", "2" and "3", all variants
            /// except the one whose suffix equals the modification are removed from Parametry and
            /// Kontrola; with "2", VerzeFW2 stays while VerzeFW, VerzeFW1 and VerzeFW3 go. A
            /// modification matching no suffix removes all 32 variants from both sections.
            /// </summary>
            public static void OdstranModif(IniReader reader)
            {
                string modif = ZjistiModifikaci(reader);
                string[] klice = new string[] { "SouborFW", "VerzeFW", "CRC_FW", "VerzeLoader", "CRC_Loader", "BuildFW_Aplikacni", "BuildFW_Metrolog", "BuildFW_Loader" };
                foreach (string klic1 in klice)
                {
                    foreach (string posfix in new string[] { "", "1", "2", "3" })
                    {
                        if (posfix != modif)
                        {
                            reader.RemoveKey("Parametry", klic1 + posfix);
                            reader.RemoveKey("Kontrola", klic1 + posfix);
                        }
                    }
                }
            }
        }
    }
}
