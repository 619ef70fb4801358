// Stand-in for the FTDIConsole.exe listing tool that 003_Testovani FT_PROG/FT_Prog.cs (ScanFTDI, ReadChipID)
// runs from the FTDIConsole folder: it writes the FTDI devices into FTDIConsole.txt beside itself.
using System;
using System.Collections.Generic;
using System.IO;
using FTChipID;
using FTD2XX_NET;

namespace StandIn
{
    /// <summary>
    /// One line per device of the FTDI stand-in (FTD2XX_NET.FTDIDevices.List, the default list, as this is a
    /// process of its own): "description;serial number;0xCHIPID;0xLOCID". Only FT232R/FT245R chips have a chip
    /// ID (FTChipID stand-in); the others are listed with 0x0.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < FTDIDevices.List.Count; i++)
            {
                FTDIDevice d = FTDIDevices.List[i];
                int chipId;
                ChipID.ChipIDs.TryGetValue(d.SerialNumber, out chipId);
                lines.Add(string.Format("{0};{1};0x{2:X};0x{3:X}", d.Description, d.SerialNumber, chipId, d.LocId));
            }
            // Beside the program: under Mono, a program started by a path with backslashes gets the folder above as base.
            string dir = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            File.WriteAllLines(Path.Combine(dir, "FTDIConsole.txt"), lines);
            foreach (string line in lines) Console.WriteLine(line);
            return 0;
        }
    }
}
