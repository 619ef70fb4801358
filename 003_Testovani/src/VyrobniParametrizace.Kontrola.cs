/*
 * Reads a connected device's identification, firmware and configuration data and compares it with
 * the expected values in a check table. Kontrola first refreshes the shared souborDT, paramKonst
 * and param from device operations and initializes every device listed in the tree. It then walks
 * each table row whose POPIS is 'Kontrola', sets the shared parametr field to that row's name and
 * writes the value read from the device with frm.Uloz_do_table. After each row Stav gives that
 * row's verdict, and any false verdict turns the summary row to "ERR".
 */
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.DataFabric;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using Telves.Comms.Core.Enums;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Testovani
{
    static partial class Testy
    {
        public static partial class VyrobniParametrizace
        {
            /// <summary>
            /// A bad CRC in the password or key check throws out of this method, so the summary row
            /// is then never written.
            /// </summary>
            public static void Kontrola()
            {
                VyrobniInformaceFabric vyrobniInformace;
                // The caller's parametr names the summary row, so it is saved here before the loop
                // overwrites the shared field with each row's name.
                string celkovyParametr = parametr;
                bool stav = true;
                souborDT.Clear();
                // The result of the device query replaces the cleared souborDT; the constant
                // parameters and device tree below are taken from it.
                souborDT = ExecuteOperationAsync(COMMAND.ZarizeniExists, SUB_COMMAND.None).souborDT;
                // The as cast gives null if the operation returns another type, and the next line
                // would then throw.
                vyrobniInformace = ExecuteOperationAsync(COMMAND.FIND_DEVICES, SUB_COMMAND.None).dataObject as VyrobniInformaceFabric;
                vyrobniInformace.SetTypPristroje(((OBJEKTDATA)souborDT.constParam).Typ);
                paramKonst = souborDT.constParam;

                // param is the device tree that the module firmware and CRC cases search with
                // FindZarizeni.
                param = souborDT.treeStructure;
                // Each device's exception is swallowed, so a device that fails to initialize does
                // not stop the ones after it.
                foreach (ZARIZENIDATA dataZarizeni in param.ListOfZarizeni(null))
                    try { ExecuteOperationAsync(COMMAND.INI_DEVICES, SUB_COMMAND.None, new object[] { dataZarizeni, false }); }
                    catch { }

                // Each row's PARAMETR names the row that receives the read value, and Hodnota
                // fetches that row's expected value.
                foreach (DataRow radek in table.Select("POPIS = 'Kontrola'"))
                {
                    parametr = radek["PARAMETR"].ToString();
                    frm.Blikej_gridem(parametr);

                    switch (parametr)
                    {
                        // vyrobniInformace.oem is the lookup key into the OEM device name table.
                        case "NazevPristroje": frm.Uloz_do_table(parametr, PELMELIO.Pelmelio.nazvyOEM_pristroj[vyrobniInformace.oem]); break;
                        case "TypDispleje": frm.Uloz_do_table(parametr, vyrobniInformace.Display.ToString()); break;
                        case "VariantaPristroje": frm.Uloz_do_table(parametr, vyrobniInformace.Varianta.ToString()); break;
                        case "Modifikace": frm.Uloz_do_table(parametr, vyrobniInformace.Modifikace.ToString()); break;
                        // The check runs only when the expected value is not "0". It then sets the
                        // expected value to "OK" and writes "OK" or "ERR" from the daily charge,
                        // so a charge of 0 gives "ERR". With an expected "0" nothing is written.
                        case "KontrolaNenuloveDenniSpotreby": if (Hodnota(parametr) != "0") { ZapisHodnotu(parametr, "OK"); frm.Uloz_do_table(parametr, vyrobniInformace.MainBoardDailyChrg > 0 ? "OK" : "ERR"); }; break;
                        // The hex width follows the expected text, e.g. an expected "00A3" gives
                        // format X4, so a value of 0x3 is written as "0003" and matches in length.
                        case "Periferie": frm.Uloz_do_table(parametr, vyrobniInformace.Periferie.ToString("X" + Hodnota("Periferie").Length)); break;
                        // With a decimal-comma culture, 1.5 formats as "1,50" and the Replace
                        // makes it "1.50", so the text does not depend on the culture.
                        case "VerzeFW": case "VerzeFW1": case "VerzeFW2": frm.Uloz_do_table(parametr, paramKonst.iVerzeSW.ToString("0.00").Replace(',', '.')); break;
                        // Devices reporting 32-bit firmware CRCs show 8 hex digits, the others 4.
                        case "CRC_FW": case "CRC_FW1": case "CRC_FW2": frm.Uloz_do_table(parametr, paramKonst.UmiFWCRC32 ? paramKonst.CRCSW.ToString("X8") : paramKonst.CRCSW.ToString("X4")); break;
                        case "VerzeMetrolog": frm.Uloz_do_table(parametr, paramKonst.iVerzeMetrolog.ToString("0.00").Replace(',', '.')); break;
                        case "VerzeLoader": case "VerzeLoader1": case "VerzeLoader2": frm.Uloz_do_table(parametr, paramKonst.iVerzeLOADER.ToString("0.00").Replace(',', '.')); break;
                        case "CRC_Loader": case "CRC_Loader1": case "CRC_Loader2": frm.Uloz_do_table(parametr, paramKonst.UmiFWCRC32 ? paramKonst.CRCLOADER.ToString("X8") : paramKonst.CRCLOADER.ToString("X4")); break;
                        // Build stamps are written as day.month.year without leading zeros, e.g.
                        // "5.3.2021".
                        case "BuildFW_Aplikacni": case "BuildFW_Aplikacni1": case "BuildFW_Aplikacni2": frm.Uloz_do_table(parametr, paramKonst.BuildSW.GetDateTime().ToString("d.M.yyyy")); break;
                        case "BuildFW_Metrolog": case "BuildFW_Metrolog1": case "BuildFW_Metrolog2": frm.Uloz_do_table(parametr, paramKonst.BuildMetrolog.GetDateTime().ToString("d.M.yyyy")); break;
                        case "BuildFW_Loader": case "BuildFW_Loader1": case "BuildFW_Loader2": frm.Uloz_do_table(parametr, paramKonst.BuildLOADER.GetDateTime().ToString("d.M.yyyy")); break;
                        case "FW_MSP": frm.Uloz_do_table(parametr, paramKonst.iVerzeSW.ToString("0.00").Replace(',', '.')); break;
                        case "CRC_MSP": frm.Uloz_do_table(parametr, paramKonst.UmiFWCRC32 ? paramKonst.CRCSW.ToString("X8") : paramKonst.CRCSW.ToString("X4")); break;
                        case "FW_Klavesnice": frm.Uloz_do_table(parametr, param.ZarizeniHW.Klavesnice != null ? param.ZarizeniHW.Klavesnice.FW : "???"); break;
                        case "CRC_Klavesnice": frm.Uloz_do_table(parametr, param.ZarizeniHW.Klavesnice != null ? param.ZarizeniHW.Klavesnice.CRC.ToString("X4") : "???"); break;
                        // If no device of the first type is found, the second type is tried. "???"
                        // is written when neither has module info.
                        case "FW_Ro": var ro = param.FindZarizeni(TYP.RPV_301_312_321) ?? param.FindZarizeni(TYP.RPV_301_312_321_400pct); frm.Uloz_do_table(parametr, ro?.ModulInfo != null ? ((PARAMMAXIELCOR)ro?.ModulInfo).VerzeSW.Replace(',', '.') : "???"); break;
                        case "CRC_Ro": ro = param.FindZarizeni(TYP.RPV_301_312_321) ?? param.FindZarizeni(TYP.RPV_301_312_321_400pct); frm.Uloz_do_table(parametr, ro?.ModulInfo != null ? ((PARAMMAXIELCOR)ro?.ModulInfo).CRCProgramu.ToString("X4") : "???"); break;
                        case "FW_Indexer": case "FW_Enkoder_SCR": case "FW_Enkoder_NAMUR": case "FW_Enkoder_HF": case "FW_TMR":
                            // Each case label is a key in both maps. The second map gives the
                            // fallback type, which for some entries is the same type, so the
                            // second lookup repeats the first.
                            Dictionary<string, TYP> seznamVerze = new Dictionary<string, TYP>() { { "FW_Indexer", TYP.TLAC_INDEX_309 }, { "FW_Enkoder_SCR", TYP.TcpCetrHw_enkoder }, { "FW_Enkoder_NAMUR", TYP.TcpCetrHw_PTS_Enkoder }, { "FW_Enkoder_HF", TYP.INDEX_Enkoder_HF }, { "FW_TMR", TYP.TcpCetrHw_TMR } };
                            Dictionary<string, TYP> seznamVerze2 = new Dictionary<string, TYP>() { { "FW_Indexer", TYP.TLAC_INDEX_309 }, { "FW_Enkoder_SCR", TYP.TcpCetrHw_enkoder_63_42_17 }, { "FW_Enkoder_NAMUR", TYP.TcpCetrHw_enkoder_63_42 }, { "FW_Enkoder_HF", TYP.INDEX_Enkoder_HF }, { "FW_TMR", TYP.TcpCetrHw_TMR } };
                            var indexer = param.FindZarizeni(seznamVerze[parametr]) ?? param.FindZarizeni(seznamVerze2[parametr]);
                            frm.Uloz_do_table(parametr, indexer?.ModulInfo != null ? ((PARAMSCRNAMUR3)indexer?.ModulInfo).VerzeSW.Replace(',', '.') : "???");
                            break;
                        case "CRC_Indexer": case "CRC_Enkoder_SCR": case "CRC_Enkoder_NAMUR": case "CRC_Enkoder_HF": case "CRC_TMR":
                            Dictionary<string, TYP> seznamCRC = new Dictionary<string, TYP>() { { "CRC_Indexer", TYP.TLAC_INDEX_309 }, { "CRC_Enkoder_SCR", TYP.TcpCetrHw_enkoder }, { "CRC_Enkoder_NAMUR", TYP.TcpCetrHw_PTS_Enkoder }, { "CRC_Enkoder_HF", TYP.INDEX_Enkoder_HF }, { "CRC_TMR", TYP.TcpCetrHw_TMR } };
                            Dictionary<string, TYP> seznamCRC2 = new Dictionary<string, TYP>() { { "CRC_Indexer", TYP.TLAC_INDEX_309 }, { "CRC_Enkoder_SCR", TYP.TcpCetrHw_enkoder_63_42_17 }, { "CRC_Enkoder_NAMUR", TYP.TcpCetrHw_enkoder_63_42 }, { "CRC_Enkoder_HF", TYP.INDEX_Enkoder_HF }, { "CRC_TMR", TYP.TcpCetrHw_TMR } };
                            var indexer2 = param.FindZarizeni(seznamCRC[parametr]) ?? param.FindZarizeni(seznamCRC2[parametr]);
                            frm.Uloz_do_table(parametr, indexer2?.ModulInfo != null ? ((PARAMSCRNAMUR3)indexer2?.ModulInfo).CRC_APP_Vypoctene.ToString("X4") : "???");
                            break;
                        case "FW_EXT1": case "FW_EXT2": case "FW_AI": case "FW_AO": case "FW_SELNEZO":
                            Dictionary<string, TYP> seznamEXT = new Dictionary<string, TYP>() { { "FW_EXT1", TYP.RPXX_PTV_200 }, { "FW_EXT2", TYP.BG4_IF }, { "FW_AI", TYP.BG4_AI }, { "FW_AO", TYP.BG4_AO }, { "FW_SELNEZO", TYP.BG4_SELNEZO } };
                            // These modules have a single type each, so there is no fallback
                            // lookup.
                            var modulEXT = param.FindZarizeni(seznamEXT[parametr]);
                            frm.Uloz_do_table(parametr, modulEXT?.ModulInfo != null ? ((PARAM_EXT1)modulEXT.ModulInfo).VerzeSW.Replace(',', '.') : "???");
                            break;
                        case "CRC_EXT1": case "CRC_EXT2": case "CRC_AI": case "CRC_AO": case "CRC_SELNEZO":
                            var seznamEXT2 = new Dictionary<string, TYP>() { { "CRC_EXT1", TYP.RPXX_PTV_200 }, { "CRC_EXT2", TYP.BG4_IF }, { "CRC_AI", TYP.BG4_AI }, { "CRC_AO", TYP.BG4_AO }, { "CRC_SELNEZO", TYP.BG4_SELNEZO } };
                            var modulEXT2 = param.FindZarizeni(seznamEXT2[parametr]);
                            frm.Uloz_do_table(parametr, modulEXT2?.ModulInfo != null ? ((PARAM_EXT1)modulEXT2.ModulInfo).CRC_APP_Vypoctene.ToString("X4") : "???");
                            break;
                        case "FW_Digitalni_Cidlo_Tlaku":
                            // The pressure value comes from the pressure-temperature module if
                            // present, otherwise from the depth pressure device, whose module info
                            // is cast to a different type.
                            ZARIZENIDATA modul = param.FindZarizeni(TYP.MODUL_TLAKU_TEPLOTY);
                            EntityModul tlakTeploty = (modul != null) ? modul.ModulInfo : null;
                            if (tlakTeploty != null) frm.Uloz_do_table(parametr, ((PARAMTLAKTEPLOTA)modul.ModulInfo).VerzeSW.Replace(',', '.'));
                            else
                            {
                                modul = param.FindZarizeni(TYP.TLAK_DIGITAL_HLUBKA);
                                if (modul?.ModulInfo != null) frm.Uloz_do_table(parametr, ((PARAMEDT129)modul.ModulInfo).VerzeSW.Replace(',', '.'));
                                else frm.Uloz_do_table(parametr, "???");
                            }
                            break;
                        case "FW_Digitalni_Cidlo_Teploty":
                            // Same scheme as the pressure sensor, but the first lookup is the
                            // temperature module.
                            modul = param.FindZarizeni(TYP.MODUL_TEPLOTY);
                            tlakTeploty = (modul != null) ? modul.ModulInfo : null;
                            if (tlakTeploty != null) frm.Uloz_do_table(parametr, ((PARAMTLAKTEPLOTA)modul.ModulInfo).VerzeSW.Replace(',', '.'));
                            else
                            {
                                modul = param.FindZarizeni(TYP.TLAK_DIGITAL_HLUBKA);
                                if (modul?.ModulInfo != null) frm.Uloz_do_table(parametr, ((PARAMEDT129)modul.ModulInfo).VerzeSW.Replace(',', '.'));
                                else frm.Uloz_do_table(parametr, "???");
                            }
                            break;
                        // No value is written for these rows, so their verdict depends only on
                        // what Stav finds already in the table.
                        case "CRC_Digitalni_Cidlo_Tlaku": case "CRC_Digitalni_Cidlo_Teploty": break;
                        case "ServisniPrepinacOFF": frm.Uloz_do_table(parametr, paramKonst.PrepinacServisni ? "1" : "0"); break;
                        case "MetrologickyPrepinacOFF": frm.Uloz_do_table(parametr, paramKonst.PrepinacMetrologicky ? "1" : "0"); break;
                        case "Hesla":
                            bool stavHesla = true;
                            // Each raw-memory check restarts the driver before reading.
                            driver.Restart();
                            TabulkyKompresibility tabulky;

                            // Only devices with the Umi_ELCOR3 flag store passwords in a
                            // CRC-protected configuration table. The others are checked by reading
                            // a single password.
                            if (((OBJEKTDATA)paramKonst).Umi_ELCOR3)
                            {
                                // The first call returns the table layout, and GetAddressAndLength
                                // gives the address and length bytes for the password block, which
                                // READ_SHA1 then reads.
                                tabulky = VanillaExecuteAsync((COMMAND)OPERACE_DEGRADACE, SUB_COMMAND.None).dataObject as TabulkyKompresibility;
                                byte[] offsetLength = tabulky.GetAddressAndLength(TabulkyKompresibility.eTABULKY.PASSWORDCONFIG);
                                byte[] data = (byte[])VanillaExecuteAsync(COMMAND.READ_SHA1, SUB_COMMAND.None, offsetLength).dataObject;

                                tabulky.DeserializeTab(TabulkyKompresibility.eTABULKY.PASSWORDCONFIG, new MemoryStream(data));
                                if (!tabulky.ehesloConfig.IsOK_CRC) throw new Exception("Chybný CRC (hesla)");
                            }
                            else
                            {
                                // Only the first old password is compared. The break leaves the
                                // switch, so the reference loading and block writing below are
                                // skipped.
                                Password_ID heslo = (Password_ID)VanillaExecuteAsync((COMMAND)OPERACE_PARAMETRIZACE2a, SUB_COMMAND.None).dataObject;
                                stavHesla = heslo.Password == heslaOld[0].Password;
                                frm.Uloz_do_table(parametr, stavHesla ? "1" : "0");
                                break;
                            }

                            // Reference passwords come from SQL unless NAHRAT_HESLA exists. If
                            // every entry is still an empty password with ID 0, they are loaded
                            // from INI instead.
                            if (!IsExist("NAHRAT_HESLA")) HESLA_Z_SQL();
                            if (hesla.Password.All(he => he.Password == "" && he.ID == 0)) HESLA_Z_INI();

                            // Entries are compared by index, for as many entries as the device
                            // table holds.
                            for (int i = 0; i < tabulky.ehesloConfig.Password.Count; i++)
                                if (tabulky.ehesloConfig[i] != hesla[i]) stavHesla = false;

                            souborDT.passwords = tabulky.ehesloConfig;
                            souborDT.keys = souborDT.keys ?? new CryptKeysFabric();
                            // The block written holds the passwords just read and the existing
                            // keys, or new empty keys if there were none.
                            souborDT.zapisBlok(PacketGroup.KEYS_AND_PASSWORDS, GetPasswordKeyArray(souborDT));

                            // == binds tighter than &, so the result is "1" only when every entry
                            // matched and both lists have the same count.
                            frm.Uloz_do_table(parametr, stavHesla & tabulky.ehesloConfig.Password.Count == hesla.Password.Count ? "1" : "0");
                            break;
                        case "Klice":
                            bool stavKlice = true;
                            driver.Restart();

                            // Same read sequence as the password check, but for the crypto key
                            // block.
                            TabulkyKompresibility tabulky3 = VanillaExecuteAsync((COMMAND)OPERACE_DEGRADACE, SUB_COMMAND.None).dataObject as TabulkyKompresibility;
                            byte[] offsetLength2 = tabulky3.GetAddressAndLength(TabulkyKompresibility.eTABULKY.CRYPTKEY);
                            byte[] data2 = (byte[])VanillaExecuteAsync(COMMAND.READ_SHA1, SUB_COMMAND.None, offsetLength2).dataObject;

                            tabulky3.DeserializeTab(TabulkyKompresibility.eTABULKY.CRYPTKEY, new MemoryStream(data2));

                            if (!tabulky3.ekeyCrypt.IsOK_CRC)
                                throw new Exception("Chybný CRC (klíče)");

                            if (!IsExist("NAHRAT_KLICE")) KLICE_Z_SQL();
                            // Reference keys come from SQL unless NAHRAT_KLICE exists, and from
                            // INI if every loaded key is all zero bytes.
                            if (klice.CryptKeysRaw.All(t => t.All(zn => zn == 0))) KLICE_Z_INI();

                            // Seven keys are compared. The device's hyphenated text is stripped
                            // and uppercased to match the reference form.
                            for (int i = 0; i < 7; i++)
                                if (tabulky3.ekeyCrypt[i].Replace("-", "").ToUpper() != klice[i])
                                    stavKlice = false;

                            // Existing passwords are kept, or replaced by a new empty set, so the
                            // combined block always has both parts.
                            souborDT.passwords = souborDT.passwords ?? new PasswordsFabric();
                            souborDT.keys = tabulky3.ekeyCrypt;
                            souborDT.zapisBlok(PacketGroup.KEYS_AND_PASSWORDS, GetPasswordKeyArray(souborDT));

                            frm.Uloz_do_table(parametr, stavKlice ? "1" : "0");
                            break;
                        case "KontrolaPametiAdresa": case "KontrolaPametiAdresa1": case "KontrolaPametiAdresa2":
                            Dictionary<string, string> SEZNAM_PAMETI = new Dictionary<string, string>() { { "KontrolaPametiAdresa", "KontrolaPametiData" }, { "KontrolaPametiAdresa1", "KontrolaPametiData1" }, { "KontrolaPametiAdresa2", "KontrolaPametiData2" } };
                            // The first two characters of the expected address are dropped before
                            // hex parsing, e.g. "0x00001000" gives 4096.
                            UInt32 adresa = Convert.ToUInt32(Hodnota(parametr).Remove(0, 2), 16);
                            // The byte count comes from the expected data text of two hex digits
                            // per byte separated by spaces, e.g. "AA BB CC" has length 8, so (8 +
                            // 1) / 3 = 3 bytes.
                            UInt16 delka = (UInt16)((Hodnota(SEZNAM_PAMETI[parametr]).Length + 1) / 3);
                            List<byte> poleAdresaDelka = new List<byte>();
                            // The request is the 4-byte address followed by the 2-byte length,
                            // both in the machine's byte order from BitConverter.
                            poleAdresaDelka.AddRange(BitConverter.GetBytes((adresa)));
                            poleAdresaDelka.AddRange(BitConverter.GetBytes(delka));
                            driver.Restart();
                            // A null read is turned into an empty array, so an empty string is
                            // written and the data row cannot match a non-empty expectation.
                            byte[] pamet = (byte[])VanillaExecuteAsync(COMMAND.READ_SHA1, SUB_COMMAND.None, poleAdresaDelka.ToArray()).dataObject ?? new byte[0];
                            // Bytes are written as space-separated hex, the same form as the
                            // expected data. The address row then echoes its expected value only
                            // if the data row passed.
                            frm.Uloz_do_table(SEZNAM_PAMETI[parametr], BitConverter.ToString(pamet).Replace('-', ' '));
                            frm.Uloz_do_table(parametr, Stav(SEZNAM_PAMETI[parametr]) ? Hodnota(parametr) : "Error");
                            break;
                        // An unknown parameter gets "???", which Stav then judges against the
                        // row's expected value.
                        default: frm.Uloz_do_table(parametr, "???"); break;
                    }
                    // One failed row makes the whole check fail, but the loop still goes on
                    // through the remaining rows.
                    if (!Stav(parametr)) stav = false;
                }
                // Written under the row name saved at entry, because parametr now holds the last
                // checked row's name.
                frm.Uloz_do_table(celkovyParametr, stav ? "OK" : "ERR");
            }
        }
    }
}
