using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Programmers;

namespace USBFLASHPRO430
{
    /// <summary>
    /// Programování MSP430 programátorem USB FlashPro430. Run(režim, ...) nahraje FW ze souboru
    /// TI-TXT, ověří ho zpětným čtením a při chybě vyhodí výjimku; průběh je v report.
    /// Režimy: "ProgMSP" (fw, soubor s heslem BSL, index MSP, zachovat INFO A, mazat INFO),
    /// "ProgMSP_JTAG_BSL" (fw, soubor BSL, index MSP, pálit pojistku), "ProgMSP_SBW" a
    /// "ProgMSP_SBW_all" (fw, index MSP; _all maže i INFO), "BlowFuse".
    /// </summary>
    public static class USBFlashPro430
    {
        /// <summary> Načtena z konfigurace [MSP430] </summary>
        public static string ConfiguredSerialNumber { get; set; } = null;
        /// <summary> Pokud konfigurace [MSP430] existuje, tak je nutné, aby byl vyplněn SerialNumber </summary>
        public static bool ConfigExists { get; set; } = false;

        /// <summary> Průběh posledního Run. </summary>
        public static string report = "";

        /// <summary>
        /// INFO memory spans 0x1000-0x10FF and segment A starts at 0x10C0. Main memory spans
        /// 0x1100-0xFFFF. Erasing INFO with segment A kept ends at INFO_A_OD - 1 = 0x10BF.
        /// </summary>
        const uint INFO_OD = 0x1000, INFO_A_OD = 0x10C0, INFO_DO = 0x10FF, MAIN_OD = 0x1100, MAIN_DO = 0xFFFF;

        /// <summary>
        /// Arguments are read by position and cast directly, so a missing or mistyped argument
        /// throws. Every failure is appended to report as "ERR: ..." and rethrown. report is always
        /// set in the finally block, even when Run throws.
        /// </summary>
        public static void Run(params object[] p)
        {
            StringBuilder r = new StringBuilder();
            try
            {
                string rezim = (string)p[0];
                r.AppendLine(rezim);
                // A configured section without a serial number stops the run before any connection
                // is tried.
                if (ConfigExists && string.IsNullOrEmpty(ConfiguredSerialNumber))
                    throw new InvalidOperationException("Konfigurace [MSP430] existuje, ale SerialNumber není zadáno.");
                switch (rezim)
                {
                    case "BlowFuse":
                        Pripoj(r, 0, null);
                        if (!FlashPro430.BlowFuse()) throw new Exception("Pojistku se nepodařilo spálit");
                        r.AppendLine("Pojistka spálena");
                        break;
                    case "ProgMSP":
                        {
                            byte[] heslo = null;
                            // BlowFuseTest always probes list index 0, whatever index is passed in
                            // p[3]. It also overwrites report, but the finally block below
                            // replaces it again.
                            if (BlowFuseTest())   // JTAG je zamčený: přes BSL s heslem (vektory přerušení)
                            {
                                Dictionary<uint, byte> h = CtiTiTxt((string)p[2]);
                                // The password is the 32 bytes at 0xFFE0-0xFFFF from the password
                                // file. Any address the file does not contain becomes 0xFF. For
                                // example, a file lacking 0xFFE4 gives 0xFF at position 4.
                                heslo = Enumerable.Range(0, 32).Select(i => h.TryGetValue(0xFFE0 + (uint)i, out byte b) ? b : (byte)0xFF).ToArray();
                            }
                            Pripoj(r, (int)p[3], heslo);
                            bool zachovatInfoA = (bool)p[4], mazatInfo = (bool)p[5];
                            Smaz(r, MAIN_OD, MAIN_DO);
                            // INFO is erased only when mazatInfo is true. With mazatInfo false,
                            // zachovatInfoA has no effect.
                            if (mazatInfo) Smaz(r, INFO_OD, zachovatInfoA ? INFO_A_OD - 1 : INFO_DO);
                            Nahraj(r, (string)p[1]);
                        }
                        break;
                    case "ProgMSP_JTAG_BSL":
                        Pripoj(r, (int)p[3], null);
                        Smaz(r, MAIN_OD, MAIN_DO);
                        Nahraj(r, (string)p[1]);
                        // Both files are written into the one erased main area. The fuse is blown
                        // only after both files have been written and verified.
                        Nahraj(r, (string)p[2]);
                        if ((bool)p[4])
                        {
                            if (!FlashPro430.BlowFuse()) throw new Exception("Pojistku se nepodařilo spálit");
                            r.AppendLine("Pojistka spálena");
                        }
                        break;
                    case "ProgMSP_SBW":
                    case "ProgMSP_SBW_all":
                        Pripoj(r, (int)p[2], null);
                        // The _all variant starts the erase at 0x1000, so INFO memory is cleared
                        // together with main memory.
                        Smaz(r, rezim == "ProgMSP_SBW_all" ? INFO_OD : MAIN_OD, MAIN_DO);
                        Nahraj(r, (string)p[1]);
                        break;
                    default:
                        throw new ArgumentException("Neznámý režim " + rezim);
                }
                r.AppendLine("OK");
            }
            catch (Exception ex)
            {
                r.AppendLine("ERR: " + ex.Message);
                throw;
            }
            finally
            {
                report = r.ToString();
            }
        }

        /// <summary> Je JTAG pojistka spálena? (CPU neodpovídá přes JTAG) </summary>
        public static bool BlowFuseTest()
        {
            // Only the FUSE_BLOWN result counts as a blown fuse. Any other connection error
            // returns false. report receives the error text, or "JTAG OK" on success.
            string chyba = FlashPro430.Connect(ConfiguredSerialNumber, 0);
            report = chyba ?? "JTAG OK";
            return chyba == FlashPro430.FUSE_BLOWN;
        }

        static void Pripoj(StringBuilder r, int mspListIndex, byte[] hesloBSL)
        {
            string chyba = FlashPro430.Connect(ConfiguredSerialNumber, mspListIndex, hesloBSL);
            if (chyba != null) throw new Exception(chyba);
            // The report names BSL when a password was passed and JTAG otherwise.
            r.AppendLine("Připojeno (MSP " + mspListIndex + (hesloBSL == null ? ", JTAG)" : ", BSL)"));
        }

        static void Smaz(StringBuilder r, uint od, uint po)
        {
            if (!FlashPro430.Erase(od, po)) throw new Exception("Mazání se nezdařilo");
            r.AppendLine($"Smazáno 0x{od:X4}-0x{po:X4}");
        }

        static void Nahraj(StringBuilder r, string soubor)
        {
            Dictionary<uint, byte> data = CtiTiTxt(soubor);
            // Bytes are written one per call. Every byte is read back only after all writes
            // finish, so a failing write throws before any verification happens.
            foreach (uint adr in data.Keys)
                if (!FlashPro430.Write(adr, new[] { data[adr] })) throw new Exception("Zápis se nezdařil");
            if (data.Any(d => FlashPro430.Read(d.Key, 1)[0] != d.Value)) throw new Exception("Ověření se nezdařilo: " + soubor);
            r.AppendLine($"Nahráno a ověřeno {data.Count} B ({Path.GetFileName(soubor)})");
        }

        /// <summary> Soubor TI-TXT: "@adresa", řádky hex bajtů, "q". </summary>
        static Dictionary<uint, byte> CtiTiTxt(string soubor)
        {
            if (!File.Exists(soubor)) throw new FileNotFoundException("Soubor nenalezen", soubor);
            Dictionary<uint, byte> data = new Dictionary<uint, byte>();
            uint adr = 0;
            foreach (string radek in File.ReadAllLines(soubor).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                // A line starting with "q" ends the parse and ignores the rest of the file. Bytes
                // placed before any "@" line start at address 0. A later byte at the same address
                // replaces the earlier one. Non-hex text throws FormatException.
                if (radek.StartsWith("q", StringComparison.OrdinalIgnoreCase)) break;
                if (radek.StartsWith("@")) { adr = uint.Parse(radek.Substring(1), NumberStyles.HexNumber); continue; }
                foreach (string b in radek.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    data[adr++] = byte.Parse(b, NumberStyles.HexNumber);
            }
            return data;
        }
    }
}
