/*
 * Turns a production ini file into a list of steps for Pelmelio devices and carries out the steps
 * that rewrite device settings. INI_PARAM stores the ini in the shared static reader and adds one
 * grid row per enabled step. INI_PARAM_AFTER and ZmenaRychlostiPred then read that reader together
 * with param and paramOld, send SET_DATA to the device, record each outcome with
 * frm.Uloz_do_table, and reconnect through portInfo and InitSerial. INI_PARAM therefore has to run
 * before either of them. MonitorLog sends log text to a Monitor and to a size-limited file; BYT
 * holds bit masks and AMR02 holds module constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.IO.Compression;
using System.Data;
using System.Security.Cryptography;
using Telves.Comms.Core.Enums;
using Testovani;
using Telves.Comms.Core.DataFabric;
using static Telves.Comms.Core.DataFabric.PARAM;
using Telves.Comms.Core.Drivers;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Logs;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Management;
using System.Xml.Serialization;

/// <summary>
/// Rozne spustacie testy pre pristroje Pelmelio s komunikaciou na ELCOM protokole
/// </summary>
namespace Testovani
{
  static partial class Testy
  {
    /// <summary>
    /// Statické metódy spúštané v *.ini súboroch
    /// </summary>
    public static partial class VyrobniParametrizace
    {
      /// <summary> Načíta negenerické vlastnosti portu spojeného s pristrojem </summary>
      public class PortInfo
      {
        /// <summary>
        /// Defaults are zero and an empty name until a reconnect fills them from the written
        /// parameters. ToString joins the three values with spaces, for example "COM3 DLMS 9600".
        /// </summary>
        public int BaudRate = 0;
        public string PortName = "";
        public PROTOCOLS Protocol;
        public override string ToString()
        {
          return PortName + " " + Protocol.ToString() + " " + BaudRate.ToString();
        }
      }

      /// <summary>
      /// Three switch choices with fixed values 0, 1 and 2, so conversions to and from int do not
      /// depend on the member order.
      /// </summary>
      public enum TYP_PREPINAC
      {
        Metrologicky = 0,
        Servisny = 1,
        OBA = 2,
      }

      /// <summary> Načíta informace z *.ini souboru pre Výrobu pro pristroje Pelmelio </summary>
      /// <param name="ini_subor">url adresa souboru *.ini</param>
      public static void INI_PARAM(string ini_subor)
      {
        // The ini is decoded as windows-1250 so that Czech characters in values and descriptions
        // survive. The reader is kept in a static field because the later step methods read it
        // again.
        reader = new IniReader(ini_subor, System.Text.Encoding.GetEncoding("windows-1250"));
        OdstranModif(reader);
        #region//-- Naplneni tabulky pri prvním testu --
        // VERZE and COM_PORT are added before the NetVyroba check, so they are already in the
        // table when the method throws.
        AppendRow("VERZE", "Verze NetVyroba", "", "", "");
        AppendRow("COM_PORT", "Seriovy port", "", "", "");
        // A missing or false NetVyroba flag stops the whole setup here, before any device step row
        // is added.
        if (!reader.GetBool("Parametry", "NetVyroba"))
          throw new Exception("Zakazka neni povolena pro NetVyrobu");
        // The row for reading the serial number by scanner, or the row for checking against it,
        // depends on which production operation the form was opened for.
        if (frm.id_operace_input == OPERACE_PARAMETRIZACE1) AppendRow("UZIVATEL_VYRC", "Nacist VC cteckou", "OK", "", "=");
        if(In(frm.id_operace_input, OPERACE_PARAMETRIZACE2, OPERACE_PARAMETRIZACE2a, OPERACE_PARAMETRIZACE3))
          AppendRow("KontrolovatVC", "Kontrola VC s nactenym", "OK", "", "=");
        if (reader.GetValue("Parametry", "CestaPt1000") != "")
          AppendRow("CestaPt1000", "Nastav cidlo PT1000", reader.GetValue("Parametry", "CestaPt1000"), "", "=");
        if (reader.GetBool("Parametry", "InicializovatModemu")) AppendRow("InicializovatModemu", "Inicializovat modem", "OK", "", "=");

        // These rows appear only when the key exists, and the expected value is OFF when the flag
        // is true and ON otherwise.
        if (reader.Existkey("PrikazyStart", "ServisniPrepinacOFF"))
          AppendRow("SERV_PREP", "Servisny prepinac",
            reader.GetBool("PrikazyStart", "ServisniPrepinacOFF") ? "OFF" : "ON", "", "=");

        if (reader.Existkey("PrikazyStart", "MetrologickyPrepinacOFF"))
          AppendRow("MTRL_PREP", "Metrologicky prepinac",
            reader.GetBool("PrikazyStart", "MetrologickyPrepinacOFF") ? "OFF" : "ON", "", "=");

        if (reader.Existkey("PrikazyStart", "ZmenaRychlostiPred"))
          AppendRow("ZmenaRychlostiPred", "Zmena rychlosti na zaciatku", reader.GetValue("PrikazyStart", "ZmenaRychlostiPred"), "", "=");

        //Cekej tajmer nalevo od radku ktery cekame
        foreach (string s in reader.GetKeys("PrikazyStart"))
        {//cekej musi byt pred 
          // CekejSekundy is checked before the enabled-flag test so that its wait row lands at the
          // key's position in the section. It therefore sits before the rows of the keys that
          // follow it, and it is added only for a positive number of seconds.
          if (s == "CekejSekundy")
          {
            if (reader.GetInt("PrikazyStart", "CekejSekundy") > 0) 
              AppendRow("CEKEJ_SEKUNDY", "Cekej sekund", reader.GetValue("PrikazyStart", "CekejSekundy"), "", "=");
          }
          // Only keys whose value reads as true become rows, and they are added in the order
          // GetKeys returns them, which is the order the steps run in.
          if (!reader.GetBool("PrikazyStart", s)) continue;
          switch (s)
          {
            case "NastavCas": AppendRow("WRITE_TIME", "Nastav cas pristroje", "OK", "", "="); break;
            case "KontrolaCasu": AppendRow("READ_TIME", "Kontrola cas pristroje", "OK", "", "="); break;
            case "VycteniVsehoDoSQL": AppendRow("VYCTENI_VSEHO_DO_SQL", "Vycteni vseho do SQL", "OK", "", "="); break;
            // The firmware file key is SouborFW followed by the suffix from ZjistiModifikaci, so
            // each device variant can name its own file in Parametry.
            case "NahratFW": AppendRow("NAHRAT_FW", "Nahrat FW do pristroje", "OK", reader.GetValue("Parametry", "SouborFW" + ZjistiModifikaci(reader)), "="); break;
            case "NahratDocasnyFW": AppendRow("NAHRAT_DOCASNY_FW", "Nahrat docasny FW do pristroje", "OK", reader.GetValue("Parametry", "SouborDocasnyFW" + ZjistiModifikaci(reader)), "="); break;
            case "NahratMSP": AppendRow("NAHRAT_MSP", "Nahrat FW do MSP pristroje", "OK", reader.GetValue("Parametry", "SouborMSP"), "="); break;
            case "NahratKlavesnici": AppendRow("NAHRAT_KLAVESNICI", "Nahrat FW do klavesnice", "OK", reader.GetValue("Parametry", "SouborKlavesnice"), "="); break;
            case "UkladatZeSouboruSIM": AppendRow("DoplnDoParametruSIM", "Dopln do parametru SIM", "OK", NajdiSIMSubor(reader.GetValue("Parametry", "SouborSIM")), "="); break;
            case "NahratKorekcePlynomeru":
              // The correction-table row needs a non-empty file name; the break runs either way,
              // so an empty name adds nothing.
              if (reader.GetValue("Parametry", "SouborKorekcePlynomeru") != "")
                AppendRow("SouborKorekcePlynomeru", "Nahrání tabulky korekce", "OK", reader.GetValue("Parametry", "SouborKorekcePlynomeru"), "="); break;
            case "ZapisParametru_PT1000_Adresy1DigitCidla":
              // Three different commands request the same NAHRAT_PARAM row, and each one adds it
              // through AppendRowUnique rather than AppendRow.
              AppendRowUnique("NAHRAT_PARAM", "Nahrat parametry pristroje", "OK", NajdiParametry(reader.GetValue("Parametry", "SouborParametru")), "=");//potrebuje odstranit riadok hned pote
              AppendRow("Adresy1DigitCidla", "Parametry a adresy digit. cidel", "OK", "", "="); break;
            case "ZapisJenParametru":
              AppendRowUnique("NAHRAT_PARAM", "Nahrat parametry pristroje", "OK", NajdiParametry(reader.GetValue("Parametry", "SouborParametru")), "=");//potrebuje odstranit riadok hned pote
              // Optional follow-up rows for the correction table and the meter information are
              // added only when their file names are filled in.
              if (reader.GetValue("Parametry", "SouborKorekcePlynomeru") != "")
                AppendRow("DoplnDoParametruVCaKorekci", "Dopln do parametru VC a korekci", "OK", reader.GetValue("Parametry", "SouborKorekcePlynomeru"), "=");
              if (reader.GetValue("Parametry", "SouborInformacePlynomeru") != "")
                AppendRow("DoplnDoParametruInformacePlynomeru", "Dopln do parametru informace plynomeru", "OK", reader.GetValue("Parametry", "SouborInformacePlynomeru"), "=");
              break;
            case "UlozitInformacePlynomeru":
              // Any DoplnDoParametruInformacePlynomeru row added earlier by ZapisJenParametru is
              // dropped first, so the row built here, with the file path from NajdiInfoPlynomeru,
              // takes its place.
              RemoveRow("DoplnDoParametruInformacePlynomeru");//kdyz to jde nove tak to musi byt vzdycky jako druha možnost pokud už existuje
              AppendRow("DoplnDoParametruInformacePlynomeru", "Nastaveni hodnot plynoměru", "OK", NajdiInfoPlynomeru(reader.GetValue("Parametry", "SouborInformacePlynomeru")), "="); break;
            case "ZapisParametruBezKorekciSIM": AppendRowUnique("NAHRAT_PARAM", "Nahrat parametry pristroje", "OK", NajdiParametry(reader.GetValue("Parametry", "SouborParametru")), "="); break;
            case "GenerovatKliceDSfG": AppendRow("GenerovatKliceDSfG", "Generuje klice DSfG", "OK", "", "="); break;
            case "VymazatKliceDSfG": AppendRow("VymazatKliceDSfG", "Vymazat klice DSfG", "OK", "", "="); break;
            case "InicializovatDLMS": AppendRow("InicializovatDLMS", "Inicializovat DLMS", "OK", "", "="); break;
            case "NulovatDatoveArchivy": AppendRow("NULOVAT_DATOVE_ARCHIVY", "Nulovat datove archivy", "OK", "", "="); break;
            case "NulovatSouctovyStatus": AppendRow("NULOVAT_SOUCTOVY_STATUS", "Nulovat souctovy status", "OK", "", "="); break;
            case "NulovatTovarniDiagnostiku": AppendRow("NULOVAT_TOVARNI", "Nulovat tovarni diagnostiku", "OK", "", "="); break;
            case "NulovatArchivStatusuNastaveni": AppendRow("NULOVAT_STATUS_NASTAVENI", "Nulovat archiv statusovy, nastaveni", "OK", "", "="); break;
            case "NulovatArchivNastaveni": AppendRow("NULOVAT_ARCHIV_NASTAVENI", "Nulovat archiv nastaveni", "OK", "", "="); break;
            // For module firmware the expected value is the module name, such as HF or AI, rather
            // than OK. The detail column carries that module's file from Parametry.
            case "NahratModulHF": AppendRow("NAHRAT_MODUL_HF", "Nahrat FW do HF modulu", "HF", reader.GetValue("Parametry", "SouborModulHF"), "="); break;
            case "NahratIndexer": AppendRow("NAHRAT_MODUL_INDEXER", "Nahrat FW do Indexeru", "INDEXER", reader.GetValue("Parametry", "SouborIndexer"), "="); break;
            case "NahratEnkoderSCR3": AppendRow("NAHRAT_MODUL_SCR3", "Nahrat FW do SCR3 modulu", "SCR3", reader.GetValue("Parametry", "SouborEnkoderSCR3"), "="); break;
            case "NahratEnkoderNAMUR3": AppendRow("NAHRAT_MODUL_NAMUR3", "Nahrat FW do NAMUR3 modulu", "NAMUR3", reader.GetValue("Parametry", "SouborEnkoderNAMUR3"), "="); break;
            case "NahratEXT1": AppendRow("NAHRAT_MODUL_EXT1", "Nahrat FW do EXT1 modulu", "EXT1", reader.GetValue("Parametry", "SouborEXT1"), "="); break;
            case "NahratEXT2": AppendRow("NAHRAT_MODUL_EXT2", "Nahrat FW do EXT2 modulu", "EXT2", reader.GetValue("Parametry", "SouborEXT2"), "="); break;
            case "NahratAI": AppendRow("NAHRAT_MODUL_AI", "Nahrat FW do AI modulu", "AI", reader.GetValue("Parametry", "SouborAI"), "="); break;
            case "NahratAO": AppendRow("NAHRAT_MODUL_AO", "Nahrat FW do AO modulu", "AO", reader.GetValue("Parametry", "SouborAO"), "="); break;
            case "NahratSELNEZO": AppendRow("NAHRAT_MODUL_SELNEZO", "Nahrat FW do SELNEZO modulu", "SELNEZO", reader.GetValue("Parametry", "SouborSELNEZO"), "="); break;
            case "NahratTMR": AppendRow("NAHRAT_MODUL_TMR", "Nahrat FW do TMR modulu", "TMR", reader.GetValue("Parametry", "SouborTMR"), "="); break;
            // The password file path is used only when HeslaZeSouboru is exactly "1"; any other
            // value leaves the detail empty. Keys follow the same rule on the next line.
            case "NastavHesla": AppendRow("NAHRAT_HESLA", "Nahrat hesla", "OK", reader.GetValue("Parametry", "HeslaZeSouboru") == "1" ? reader.GetValue("Parametry", "SouborHesel") : "", "="); break;
            case "NastavKlice": AppendRow("NAHRAT_KLICE", "Nahrat kryptovacie kluce", "OK", reader.GetValue("Parametry", "KliceZeSouboru") == "1" ? reader.GetValue("Parametry", "SouborKlicu") : "", "="); break;
            // A battery swap row needs a battery type number above zero; zero or a missing key
            // skips it even when NovaBaterie is enabled.
            case "NovaBaterie": if (reader.GetInt("Parametry", "TypBaterie") > 0) AppendRow("VYMENA_BATERIE", "Vymena baterie", "OK", reader.GetValue("Parametry", "TypBaterie"), "="); break;
            case "NovaBatModemu": if (reader.GetInt("Parametry", "TypBatModemu") > 0) AppendRow("VYMENA_BAT_MODEMU", "Vymena baterie modemu", "OK", reader.GetValue("Parametry", "TypBatModemu"), "="); break;
            case "NulovatZakladniObjemy": AppendRow("NULOVAT_OBJEMY_ZAKLADNI", "Nulovat objemy zakladni", "OK", "", "="); break;
            case "NulovatZakladniObjemyNeIndexer": AppendRow("NULOVAT_OBJEMY_ZAKLADNI2", "Nulovat objemy zakladni ne indexer", "OK", "", "="); break;
            case "NulovatNahradniObjemy": AppendRow("NULOVAT_OBJEMY_NAHRADNI", "Nulovat nahradni objemy", "OK", "", "="); break;
            case "NulovatTarifniObjemy": AppendRow("NULOVAT_OBJEMY_TARIFNI", "Nulovat tarifni objemy", "OK", "", "="); break;
            case "PovolitKeyT": AppendRow("POVOLIT_KEYT", "Povolit KeyT", "OK", reader.GetValue("PrikazyStart", "PovolitKeyT"), "="); break;
            case "SmazIdentifikacniCislo": AppendRow("ZMAZ_VYR_CISLO", "Zmaz identifikacni cislo", "OK", "", "="); break;
            case "NastavIdentifikacniCislo": AppendRow("NASTAV_VYR_CISLO", "Nastav identifikacni cislo", reader.GetValue("Parametry", "IdentifikacniCislo"), "", "="); break;
            case "ZapsatRestrikceModemu": AppendRow("ZAPIS_REST_MODEMU", "Zapis restrikce modemu", "OK", "", "="); break;
            case "ZapisVcInfoHW": AppendRow("ZAPIS_HWINFO", "Zapis vyrobneho cisla HW", "OK", "", "="); break;
            case "ZapisVcPartner": AppendRow("ZAPIS_HWPARTNER", "Zapis hw info partner", "OK", "", "="); break;
            case "ZamknoutFlashVc": AppendRow("FLASH_LOCK", "Uzamknut FLASH pamet", "OK", "", "="); break;
            case "ResetPristroje": AppendRow("DEVICE_RESET", "Reset pristroje", "OK", "", "="); break;
            case "TvrdyResetPristroje": AppendRow("HARD_DEVICE_RESET", "Tvrdy reset pristroje", "OK", "", "="); break;
          }
        }
        #endregion
        #region//Kontrola

        // Every non-empty key in Kontrola except Status adds one check row whose expected value is
        // the ini value. A single Kontrola header row is placed ahead of them through
        // AppendRowUnique.
        foreach (String k in reader.GetKeys("Kontrola"))
        {
          if (Vyplnene(reader.GetValue("Kontrola", k)) && k != "Status")
          {
            AppendRowUnique("Kontrola", "", "OK", "", "=");
            AppendRow(k, "Kontrola", reader.GetValue("Kontrola", k), "", "=");
          }
        }
        #endregion
        if (!reader.GetBool("Parametry", "NekontrolovatPodsestavy"))
          AppendRow("Podsestava", "Zoznam vyrobnych cisel", "OK", "", "=");

        // The path is built from the order id and the serial number typed in the form. For
        // example, order 123 and serial 456 give \parameter\123\456.xml.
        if (reader.GetBool("Parametry", "ZapsatParametryDoTXT"))
          AppendRow("PARAM_XML", "Zapsat parametry do txt", "OK", "\\parameter\\" + id_zakazka + "\\" + frm.txtVyrC.Text + ".xml", "=");

        // The INI_PARAM_AFTER row is added only when at least one listed option is set. Together
        // with ZmenaRychlosti and ZmenaProtokolu, the list covers the options that INI_PARAM_AFTER
        // reads.
        if (JeTrue(reader, "ZapisPuvodnichParametru") || JeTrue(reader, "ZapisPuvodnichHeselKlicu") ||
          JeTrue(reader, "PuvodniKomunikaceIR") || JeTrue(reader, "PuvodniKomunikaceCOM0") || JeTrue(reader, "KryptovatKomunikaci") ||
          reader.GetValue("PrikazyStart", "RychlostRS232Pristroje") != "" || reader.GetValue("PrikazyStart", "RychlostIrHlavicePristroje") != "" ||
          reader.GetValue("PrikazyStart", "ZmenaRychlosti") != "" || reader.GetValue("PrikazyStart", "ZmenaProtokolu") != "" ||
          reader.GetValue("PrikazyStart", "ZmenaAdresy1") != "" || reader.GetValue("PrikazyStart", "ZmenaAdresy2") != "" || reader.GetBool("Parametry", "PrepnoutNaDLMS"))
        {
          AppendRow("INI_PARAM_AFTER", "Uprav parametre", "OK", "", "=");
        }
        
        if (reader.GetBool("PrikazyStart", "ZapisDoSQL_Valdabex"))
          AppendRow("ZapisDoSQL_Valdabex", "Zapis precitanych dat do SQL", "OK", "", "=");

        // Status and Exception are appended after all step rows, so they always sit at the end of
        // the table.
        AppendRow("Status", "Status přístroje", "OK", "", "=");
        AppendRow("Exception", "Chybova hlaska", "", "", "");

        // When the table has an INI_PARAM row, this call marks it as done.
        if (IsExist("INI_PARAM"))
          frm.Uloz_do_table("INI_PARAM", "OK");
      }
      /// <summary> Dokončí načítání parametrů z *.ini souboru, po načtení z pristroje </summary>
      public static void INI_PARAM_AFTER()
      {
        // This assignment makes param and paramOld refer to the same object. Every edit below then
        // also changes paramOld, and the copies from paramOld in the next two blocks change
        // nothing.
        if (reader.GetBool("PrikazyStart", "ZapisPuvodnichParametru")) param = paramOld;
        if (reader.GetBool("PrikazyStart", "PuvodniKomunikaceIR"))
        {
          param.SystemData.Protokol_IRHlavice = paramOld.SystemData.Protokol_IRHlavice;
          param.SystemData.Rychlost_IRHlavice = paramOld.SystemData.Rychlost_IRHlavice;
        }
        if (reader.GetBool("PrikazyStart", "PuvodniKomunikaceCOM0"))
        {
          param.SystemData.Protokol_0 = paramOld.SystemData.Protokol_0;
          param.SystemData.Rychlost_0 = paramOld.SystemData.Rychlost_0;
        }
        if (reader.GetBool("PrikazyStart", "KryptovatKomunikaci")) param.SystemData.BitIR_Kryptovat = true;
        // A missing value or one of zero or less leaves the device's current value alone. For
        // example, RychlostRS232Pristroje=9600 sets Rychlost_0Baud to 9600.
        if (reader.GetInt("PrikazyStart", "RychlostRS232Pristroje") > 0) param.SystemData.Rychlost_0Baud = reader.GetInt("PrikazyStart", "RychlostRS232Pristroje");
        if (reader.GetInt("PrikazyStart", "RychlostIrHlavicePristroje") > 0) param.SystemData.Rychlost_IRHlaviceBaud = reader.GetInt("PrikazyStart", "RychlostIrHlavicePristroje");
        if (reader.GetInt("PrikazyStart", "ZmenaAdresy1") > 0) param.SystemData.Adresa1 = (ushort)reader.GetInt("PrikazyStart", "ZmenaAdresy1");
        // The address is cast to byte, so values above 255 wrap; 300 becomes 44. Adresa1 on the
        // line above wraps above 65535 in the same way.
        if (reader.GetInt("PrikazyStart", "ZmenaAdresy2") > 0) param.SystemData.Adresa2 = (byte)reader.GetInt("PrikazyStart", "ZmenaAdresy2");
        // The DLMS switch only changes the IR head protocol; the reconnect below picks that
        // protocol for ELCOR3 devices.
        if (reader.GetBool("Parametry", "PrepnoutNaDLMS")) param.SystemData.Protokol_IRHlavice = global::Telves.Comms.Core.Enums.PROTOCOLS.DLMS;
        #region//Nastav hesla a kluce
        //Zapis puvodnich hesiel a klucov (Pouzit puvodni heslá a kluče)
        string chybaHesel = null;
        // With ZapisPuvodnichHeselKlicu, the passwords and keys saved from the device's earlier
        // state are written back before the parameters are sent.
        if (reader.GetBool("PrikazyStart", "ZapisPuvodnichHeselKlicu"))
        {
          var SQLAHO = new SQLAHOConnector(0, "");
          // The serial number comes from the form text box, and Convert.ToUInt32 throws when the
          // text is not a number.
          SQLAHO.ParseNastaveni(Convert.ToUInt32(frm.txtVyrC.Text), "");          
          // Takes the last stored record whose Zakazka is "Puvodni stav". When there is none, no
          // passwords or keys are sent and chybaHesel stays null.
          var dev = SQLAHO.Devices.FindAll(t => t.nastaveni["Zakazka"].ToString() == "Puvodni stav").LastOrDefault();
          if (dev != null)
          {
            var cfg = new PasswordsFabric();
            var data = dev.ParseContent(true);
            data.Parse(DT_Type.PARAMETER);
            if (data.constParam.Umi_ELCOR3) //35 hesel zapisuje jenom v ELCOR3
            {
              // The loop stops at the shorter of the two password lists, and each entry gets id
              // 801 plus its index. For example, index 0 gets 801 and index 34 gets 835.
              for (int i = 0; i < data.passwords.Password.Count && i < cfg.Password.Count; i++)
                cfg.Password[i] = new Password_ID(data.passwords[i], (ushort)(801 + i));
              rd = VanillaExecuteAsync(COMMAND.SetConfig, SUB_COMMAND.NO_DATA, cfg);
              // The ?? keeps the first error message; later commands still run, but their errors
              // cannot overwrite it.
              chybaHesel = chybaHesel ?? rd.error?.Message;
            }
            else
            {
              heslaOld[0] = data.passwords.Password_read;
              heslaOld[1] = data.passwords.Password_write;
              // Older devices take only a read and a read/write password, sent as two separate
              // commands; the first error of either is kept in chybaHesel.
              rd = VanillaExecuteAsync(COMMAND.SET_DEFAULT_PASSWORD, SUB_COMMAND.NO_DATA, heslaOld[0]);
              chybaHesel = chybaHesel ?? rd.error?.Message;
              rd = VanillaExecuteAsync(COMMAND.SET_DEFAULT_PASSWORD_RW, SUB_COMMAND.NO_DATA, heslaOld[1]);
              chybaHesel = chybaHesel ?? rd.error?.Message;
            }
            // The crypto keys are sent in both branches, after the passwords.
            rd = VanillaExecuteAsync(COMMAND.SET_CRYPTO_KEY, SUB_COMMAND.NO_DATA, data.keys.Serialize().ToArray());
            chybaHesel = chybaHesel ?? rd.error?.Message;
          }
        }
        #endregion
        #region//parametre pristroja
        // The parameters are written even when the password or key commands failed.
        rd = VanillaExecuteAsync(COMMAND.SET_DATA, SUB_COMMAND.NO_DATA, param);
        // The reported result is the first password or key error if any, otherwise the SET_DATA
        // error, otherwise OK.
        frm.Uloz_do_table(parametr, chybaHesel ?? rd.error?.Message ?? "OK");
        // The current driver is stopped and dropped, and after a 2-second pause portInfo receives
        // the protocol and IR baud just written before InitSerial is called, so the next step
        // talks to the device with its new settings.
        driver.Break_Operation(null);
        driver = null;
        wait.ms(2000);
        // ELCOR3 devices communicate through the IR head protocol; other devices use the general
        // Protokol value.
        portInfo.Protocol = param.SystemData.Umi_ELCOR3 ? param.SystemData.Protokol_IRHlavice : param.SystemData.Protokol;
        portInfo.BaudRate = param.SystemData.Rychlost_IRHlaviceBaud; InitSerial();
        #endregion
      }
      /*upravit se musí v ini jako předposlední	[PrikazyStart] ZapisParametru = 1        		a jako poslední
        [PrikazyStart] ZmenaRychlostiPred = ?	 Znamení přístroji, že jsi již propojen
        */
      public static void ZmenaRychlostiPred()
      {
        // When the key is missing, the default is the current IR baud, so nothing is written and
        // only the current speed is recorded.
        int rychlost = reader.GetInt("PrikazyStart", "ZmenaRychlostiPred", param.SystemData.Rychlost_IRHlaviceBaud); //Default by měl být chápán současná rychlost z předešlého načtení param.
        // A different speed is written to the device and the link is rebuilt at that speed. For
        // example, going from 9600 to 38400 sends SET_DATA and reconnects at 38400.
        if (param.SystemData.Rychlost_IRHlaviceBaud != rychlost)
        {
          param.SystemData.Rychlost_IRHlaviceBaud = rychlost;
          rd = VanillaExecuteAsync(COMMAND.SET_DATA, SUB_COMMAND.NO_DATA, param);
          // The table gets the error message or, on success, the new baud rate.
          frm.Uloz_do_table(parametr, rd.error?.Message ?? param.SystemData.Rychlost_IRHlaviceBaud.ToString());
          driver.Break_Operation(null);
          driver = null;
          wait.ms(2000);
          portInfo.Protocol = param.SystemData.Umi_ELCOR3 ? param.SystemData.Protokol_IRHlavice : param.SystemData.Protokol;
          portInfo.BaudRate = param.SystemData.Rychlost_IRHlaviceBaud; InitSerial();
        }
        else frm.Uloz_do_table(parametr, param.SystemData.Rychlost_IRHlaviceBaud.ToString());//Pokud jen potvrdím UserRequest
      }
      public static void NEIMPLEMENTOVANE()
      {
        // Each enabled option in this list throws with its own name, and the check stops at the
        // first one found.
        if (reader.GetBool("Parametry", "NahradniDil"))
          throw new Exception("*.ini subor obsahuje neimplementované 'NahradniDil'");
        if (reader.GetBool("Parametry", "PovolitZadaniZakazky"))
          throw new Exception("*.ini subor obsahuje neimplementované 'PovolitZadaniZakazky'");
        //PrikazyStart
        if (reader.GetBool("PrikazyStart", "NastavObjemInformacePlynomeru"))
          throw new Exception("*.ini subor obsahuje neimplementované 'NastavObjemInformacePlynomeru'");
      }
            
      /// <summary>
      /// Shared state for the step methods; reader is set by INI_PARAM and read by INI_PARAM_AFTER
      /// and ZmenaRychlostiPred.
      /// </summary>
      static IniReader reader = null;             
      /// <summary>
      /// Both reconnect paths stop this driver and set it to null before calling InitSerial.
      /// </summary>
      static PelmelioIIDriver driver = null;

      static ContentDT souborDT = null;//souboru dt pozere se nastavení

      /// <summary>
      /// The same instance is updated by both reconnect paths with the protocol and baud rate taken
      /// from param.
      /// </summary>
      static PortInfo portInfo = new PortInfo();       
             
      static PasswordsFabric hesla = new PasswordsFabric();
      /// <summary>
      /// Holds the old read password at index 0 and the write password at index 1 for the
      /// non-ELCOR3 path.
      /// </summary>
      static Password_ID[] heslaOld = new Password_ID[2];      
      static CryptKeysFabric klice = new CryptKeysFabric();
      /// <summary>
      /// Used as the row key when INI_PARAM_AFTER and ZmenaRychlostiPred record their results.
      /// </summary>
      static String parametr = "";
      static String id_zakazka = "";
      static String nazev_pristroje = "";
      /// <summary>
      /// Holds the result of the last device command; each call replaces it.
      /// </summary>
      static structReadData rd = new structReadData();
      /// <summary>
      /// Used by INI_PARAM_AFTER as the source of the device's earlier settings.
      /// </summary>
      static PARAM.TreeStructure paramOld = null;
      static FormParametrizace1 paramForm = null;
      /// <summary>
      /// The grid's data source is cast to DataTable once, when the class is first used, so a data
      /// source set later is not picked up here.
      /// </summary>
      static DataTable table = (DataTable)frm.grid.DataSource;
            
      /// <summary> fronta zadosti o UserReq </summary>
      static List<MyProgressChangedEventArgs> UserReqList = new List<MyProgressChangedEventArgs>();
    }
    /// <summary>
    /// Sends each log line to the monitor, when one is given, and to a log file that restarts once
    /// it grows past MaxFileSize.
    /// </summary>
    private class MonitorLog : ILogger
    {
      Monitor monitor;
      string fullFileName;
      string fileName;
      static long MaxFileSize = 5000000; //5MB
      public event UserLogWritten LogWritten;
      public MonitorLog(Monitor _monitor) { monitor = _monitor; }

      public void SetLogFile(string newFullFileName)
      {
        fullFileName = newFullFileName;
        // The base name without extension is kept separately, so UniqueFileName always builds from
        // the first name and not from a previous unique name.
        fileName = Path.GetFileNameWithoutExtension(fullFileName);
        string dir = Path.GetDirectoryName(fullFileName);
        DirectoryInfo dinfo = new DirectoryInfo(dir);
        if (!dinfo.Exists) Directory.CreateDirectory(dir);
      }

      /// <summary>
      /// Renames the log by adding the id, for example C:\log\run.txt with id 42 becomes
      /// C:\log\run_42.txt. Lines already in the old file are appended to the new one and the old
      /// file is deleted.
      /// </summary>
      public void UniqueFileName(uint uniqueID)
      {
        if (String.IsNullOrEmpty(fullFileName)) return;
        string newFullFileName = Path.GetDirectoryName(fullFileName) + "\\" + fileName + "_" + uniqueID + Path.GetExtension(fullFileName);
        try
        {
          if (File.Exists(fullFileName) && fullFileName != newFullFileName)//Merge old and new file
          {
            File.AppendAllLines(newFullFileName, File.ReadAllLines(fullFileName));
            File.Delete(fullFileName);
          }
        }
        catch { return; }//Cancel operation and keep running with already open file.
        fullFileName = newFullFileName;
      }

      public void WriteLog(string message)
      {
        // The monitor receives the message even when no log file is set or the file write fails.
        if (monitor != null) monitor.Invoke(Environment.NewLine + message);
        try
        {
          if (String.IsNullOrEmpty(fullFileName)) return;
          // A file larger than 5,000,000 bytes is deleted, so the next write starts a new file
          // that contains only this line.
          if (File.Exists(fullFileName) && new FileInfo(fullFileName).Length > MaxFileSize)
          {
            File.Delete(fullFileName);
          }
          // Each call opens the file in append mode and closes it again, and every line is
          // prefixed with a timestamp down to milliseconds.
          using (FileStream fs = new FileStream(fullFileName, FileMode.Append, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs))
              sw.Write(String.Format("{0:dd.MM.yyyy HH:mm:ss.fff}  > {1}\r\n", DateTime.Now, message));
        }
        catch { }
      }

      public void WriteLog(byte[] data, string prefix)
      {
        // Byte dumps are logged only when a monitor is present, and in that case they also reach
        // the file through WriteLog(string).
        if (monitor != null)
        {
          // Frames with more than three bytes that start with 2 and 254 get a header line naming
          // the PacketGroup from byte 3. For example, 02 FE 00 05 names group 5, and then a line
          // with the prefix and 02-FE-00-05 follows.
          if (data.Length > 3 && data[0] == 2 && data[1] == 254) WriteLog("Pelmelio (" + ((PacketGroup)data[3]).ToString() + ")");
          WriteLog(prefix + ' ' + BitConverter.ToString(data));
        }
      }
    }

    #region Asistencne struktury
    struct BYT
    {
      /// <summary>
      /// One mask per bit, for example BIT3 is 0x08, or 8. The fields are static and not const, so
      /// code can still assign new values to them.
      /// </summary>
      public static byte
        BIT0 = 0x01,
      BIT1 = 0x02,
      BIT2 = 0x04,
      BIT3 = 0x08,
      BIT4 = 0x10,
      BIT5 = 0x20,
      BIT6 = 0x40,
      BIT7 = 0x80;
    }
    #endregion

    public static partial class AMR02
    {
      const int repeatCom = 10;
      const int AdrModul = 0xF0;
      const double k = 0.0005488134;//Fine tuning
      const double ofset = 0;
      static byte verDPS = 0;
      /// <summary>
      /// Both flags share one declaration and start false; because they are static, they keep their
      /// values for as long as the process runs.
      /// </summary>
      static bool blowFuse = false, provedenTestBlowFuse = false;
      const int MspListIndex = 22;//Display list place.
    }
  }
}
