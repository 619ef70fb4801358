using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Programmers;

namespace USBFLASHPROEFM
{
    /// <summary>
    /// Programování EFM32 přes J-Link Commander. Inic začne nový skript, další volání do něj
    /// přidávají příkazy a Run ho provede. Každý nahraný soubor J-Link potvrdí řádkem "O.K.";
    /// OK() vrací "OK" tolikrát, kolik potvrzení přišlo, potom text chyby.
    /// </summary>
    public static class USBFlashProEFM
    {
        /// <summary> Načtena z konfigurace [JLink] </summary>
        public static string ConfiguredSerialNumber { get; set; } = null;
        /// <summary> Načtena z konfigurace [JLink] </summary>
        public static int ConfiguredPort { get; set; } = 0;
        /// <summary> Načtena z konfigurace [JLink] </summary>
        public static int ConfiguredSWOPort { get; set; } = 0;
        /// <summary> Načtena z konfigurace [JLink] </summary>
        public static int ConfiguredTelnetPort { get; set; } = 0;
        /// <summary> Pokud konfigurační soubor existuje, tak je nutné, aby byl vyplněn SerialNumber </summary>
        public static bool ConfigExists { get; set; } = false;

        // Config Lock Word 0 (lock bits page, slovo 122); bit 1 = zapnutý bootloader
        const uint ADR_CLW0 = 0x0FE041E8;
        // první bajty uživatelské stránky (struktura T_PARAM_HW_FACTORY začíná až na offsetu 4)
        const uint ADR_VER_DPS = 0x0FE00000;

        static string cpu;
        static List<string> skript = new List<string>();
        static string vystup = "";
        static int pocetOK = 0;
        static string cteniSoubor = null;
        static int cteniDelka = 0;

        /// <param name="napajeni">napájet CPU z programátoru</param>
        public static void Inic(string cpuType, bool napajeni)
        {
            cpu = cpuType;
            skript = new List<string>();
            vystup = "";
            pocetOK = 0;
            cteniSoubor = null;
            if (napajeni) skript.Add("power on");
            skript.Add("connect");
            skript.Add("h");
        }

        public static void ErasePages()
        {
            skript.Add("erase");
        }

        public static void Prog_file(string path, uint adr)
        {
            skript.Add($"loadbin {path}, 0x{adr:X}");
        }

        public static void Prog_file_s32(string path)
        {
            skript.Add($"loadfile {path}");
        }

        public static void Read_memory(string path, uint adr, int delka)
        {
            skript.Add($"savebin {path}, 0x{adr:X}, 0x{delka:X}");
            cteniSoubor = path;
            cteniDelka = delka;
        }

        /// <summary> Vypne bootloader CPU, po resetu se spustí program. </summary>
        public static void BootDisable()
        {
            skript.Add($"w4 0x{ADR_CLW0:X8}, 0xFFFFFFFD");
        }

        public static void VerDps_WR(byte verDPS)
        {
            skript.Add($"w1 0x{ADR_VER_DPS:X8}, 0x{verDPS:X2}");
        }

        /// <summary> Provede skript: reset, spuštění CPU a konec. </summary>
        public static void Run()
        {
            skript.Add("r");
            skript.Add("g");
            skript.Add("qc");
            string arg = $"-device {cpu} -if SWD -speed 4000 -autoconnect 1";
            if (ConfigExists && string.IsNullOrEmpty(ConfiguredSerialNumber))
                throw new InvalidOperationException("Konfigurační soubor existuje, ale JLink SerialNumber není zadáno nebo je prázdné.");
            if (!string.IsNullOrEmpty(ConfiguredSerialNumber)) arg += " -SelectEmuBySN " + ConfiguredSerialNumber;
            vystup = JLinkCommander.Run(arg, skript);
            pocetOK = vystup.Split('\n').Count(l => l.Trim() == "O.K.");
        }

        public static string OK()
        {
            if (pocetOK <= 0) return Chyba();
            pocetOK--;
            return "OK";
        }

        /// <summary> Výsledek čtení paměti (Read_memory): "OK", když soubor má čtenou délku. </summary>
        public static string ReadOK()
        {
            if (cteniSoubor != null && File.Exists(cteniSoubor) && new FileInfo(cteniSoubor).Length == cteniDelka) return "OK";
            return Chyba();
        }

        /// <summary> Je v CPU program? (první slovo flash není smazané) </summary>
        public static bool Test_FW(string cpuType)
        {
            Inic(cpuType, true);
            skript.Add("mem32 0x0, 1");
            Run();
            string radek = vystup.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("00000000 = "));
            if (radek == null) throw new Exception("JLink: " + Chyba());
            return radek.Substring(11) != "FFFFFFFF";
        }

        /// <summary> Nahraje soubor (srec) do CPU v jednom sezení. </summary>
        public static void LoadFile(string cpuType, string path, uint adr)
        {
            Inic(cpuType, true);
            skript.Add($"loadfile {path}, 0x{adr:X}");
            Run();
            if (OK() != "OK") throw new Exception("JLink: " + Chyba());
        }

        /// <summary>
        /// Zašifrovaný FW nahrazuje dešifrovanou kopií. Dešifrování patří výrobci a zde není.
        /// </summary>
        public static void DecryptFW(ref string path)
        {
            throw new NotSupportedException("Dešifrování FW není k dispozici (" + path + ")");
        }

        static string Chyba()
        {
            return vystup.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Contains("ERROR") || l.Contains("FAILED")) ?? "ERR";
        }
    }
}
