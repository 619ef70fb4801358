// Stand-in for SEGGER J-Link Commander (JLink.exe) with a J-Link probe and the EFM32 target on it
// (used by USBFLASHPROEFM.USBFlashProEFM in 003_Testovani).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Programmers
{
    /// <summary>
    /// Runs a command script the way J-Link Commander does and returns its console output. A
    /// successful load prints "O.K.". The target's memory stays between runs; erased bytes read 0xFF.
    /// </summary>
    public static class JLinkCommander
    {
        /// <summary> Serial numbers of the probes on the USB bus. </summary>
        public static readonly List<string> Probes = new List<string> { "000000000" };

        /// <summary> The target's memory: address → byte (missing = erased). </summary>
        public static readonly Dictionary<uint, byte> Memory = new Dictionary<uint, byte>();

        /// <param name="arguments">command line, e.g. "-device EFM32GG280F1024 -if SWD -SelectEmuBySN 123"</param>
        /// <param name="script">the lines of the command file</param>
        public static string Run(string arguments, IEnumerable<string> script)
        {
            var o = new StringBuilder();
            string[] args = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int i = Array.IndexOf(args, "-SelectEmuBySN");
            string sn = i >= 0 && i + 1 < args.Length ? args[i + 1] : Probes.FirstOrDefault();
            if (sn == null || !Probes.Contains(sn))
                return o.AppendLine("Connecting to J-Link via USB...FAILED: Cannot connect to J-Link.").ToString();
            o.AppendLine("Connecting to J-Link via USB...O.K.").AppendLine("S/N: " + sn);
            foreach (string line in script)
            {
                string cmd = line.Trim();
                int sp = cmd.IndexOf(' ');
                string name = (sp < 0 ? cmd : cmd.Substring(0, sp)).ToLowerInvariant();
                string[] p = sp < 0 ? new string[0] : cmd.Substring(sp + 1).Split(',').Select(s => s.Trim()).ToArray();
                switch (name)
                {
                    case "erase":
                        Memory.Clear();
                        o.AppendLine("Erasing device...").AppendLine("Erasing done.");
                        break;
                    case "loadbin":
                    case "loadfile":
                        o.AppendLine("Downloading file [" + p[0] + "]...");
                        if (!File.Exists(p[0])) { o.AppendLine("ERROR: Could not open file \"" + p[0] + "\""); break; }
                        bool srec = name == "loadfile" && !p[0].EndsWith(".bin", StringComparison.OrdinalIgnoreCase);
                        if (srec ? LoadSRecord(p[0]) : Write(Num(p[1]), File.ReadAllBytes(p[0]))) o.AppendLine("O.K.");
                        else o.AppendLine("ERROR: Unsupported file format.");
                        break;
                    case "savebin":
                        uint adr = Num(p[1]), len = Num(p[2]);
                        File.WriteAllBytes(p[0], Enumerable.Range(0, (int)len).Select(k => Read(adr + (uint)k)).ToArray());
                        o.AppendLine($"Reading {len} bytes from addr 0x{adr:X8} into file...O.K.");
                        break;
                    case "w1":
                        Write(Num(p[0]), new[] { (byte)Num(p[1]) });
                        o.AppendLine($"Writing {Num(p[1]):X2} -> {Num(p[0]):X8}");
                        break;
                    case "w4":
                        Write(Num(p[0]), BitConverter.GetBytes(Num(p[1])));
                        o.AppendLine($"Writing {Num(p[1]):X8} -> {Num(p[0]):X8}");
                        break;
                    case "mem32":
                        uint a = Num(p[0]);
                        for (uint k = 0; k < Num(p[1]); k++, a += 4)
                            o.AppendLine($"{a:X8} = {BitConverter.ToUInt32(new[] { Read(a), Read(a + 1), Read(a + 2), Read(a + 3) }, 0):X8}");
                        break;
                    case "qc":
                    case "exit":
                        return o.ToString();
                    default:
                        break;   // connect, power, h, r, g: nothing to show
                }
            }
            return o.ToString();
        }

        static uint Num(string s)
        {
            return s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? uint.Parse(s.Substring(2), NumberStyles.HexNumber) : uint.Parse(s);
        }

        static byte Read(uint adr)
        {
            return Memory.TryGetValue(adr, out byte b) ? b : (byte)0xFF;
        }

        static bool Write(uint adr, byte[] data)
        {
            for (int k = 0; k < data.Length; k++) Memory[adr + (uint)k] = data[k];
            return true;
        }

        /// <summary> Motorola S-records (S1/S2/S3 data records, checked by their checksum). </summary>
        static bool LoadSRecord(string path)
        {
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (line[0] != 'S' || line.Length < 4) return false;
                byte[] rec = Enumerable.Range(0, (line.Length - 2) / 2).Select(k => Convert.ToByte(line.Substring(2 + 2 * k, 2), 16)).ToArray();
                if (rec[0] != rec.Length - 1 || (byte)~rec.Take(rec.Length - 1).Sum(b => b) != rec[rec.Length - 1]) return false;
                int adrLen = "123".IndexOf(line[1]) + 2;
                if (adrLen < 2) continue;   // S0 header, S5 count, S7-S9 start address
                uint adr = 0;
                for (int k = 1; k <= adrLen; k++) adr = (adr << 8) | rec[k];
                Write(adr, rec.Skip(1 + adrLen).Take(rec.Length - 2 - adrLen).ToArray());
            }
            return true;
        }
    }
}
