// Stand-in for FTDI's FT_Prog command line (FT_Prog-CmdLine.exe) as 003_Testovani FT_PROG/FT_Prog.cs runs it:
// "SCAN" lists the devices, "SCAN PROG <device> <template.xml>" programs one from an FT_Prog template.
using System;
using System.Xml;
using FTChipID;
using FTD2XX_NET;

namespace StandIn
{
    /// <summary>
    /// The devices are those of the FTDI stand-in (FTD2XX_NET.FTDIDevices.List) as this program starts: a
    /// separate process, it sees the default list. One line each: "Device n: &lt;chip&gt;, Serial Number:
    /// &lt;sn&gt;, Description: &lt;desc&gt;". The FTDI stand-in gives no chip type: the devices with a chip
    /// ID (FTChipID stand-in) are FT232R, the others are listed as FT X Series. PROG takes the template's
    /// USB_String_Descriptors and reports "Device n programmed successfully!"; the devices keep no EEPROM
    /// between runs.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0 || !args[0].Equals("SCAN", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("Usage: FT_Prog-CmdLine SCAN [PROG <device number> <template.xml>]");
                return 1;
            }
            Console.WriteLine("Scanning for devices...");
            Console.WriteLine();
            for (int i = 0; i < FTDIDevices.List.Count; i++)
            {
                FTDIDevice d = FTDIDevices.List[i];
                Console.WriteLine("Device {0}: {1}, Serial Number: {2}, Description: {3}",
                    i, ChipID.ChipIDs.ContainsKey(d.SerialNumber) ? "FT232R" : "FT X Series", d.SerialNumber, d.Description);
            }
            Console.WriteLine();
            if (args.Length == 1) return 0;

            int device;
            if (args.Length != 4 || !args[1].Equals("PROG", StringComparison.OrdinalIgnoreCase) || !int.TryParse(args[2], out device))
            {
                Console.WriteLine("Usage: FT_Prog-CmdLine SCAN [PROG <device number> <template.xml>]");
                return 1;
            }
            if (device < 0 || device >= FTDIDevices.List.Count)
            {
                Console.WriteLine("Device " + device + " not found!");
                return 1;
            }
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            try { xml.Load(args[3]); }
            catch (Exception e)
            {
                Console.WriteLine("Failed to load template " + args[3] + ": " + e.Message);
                return 1;
            }
            XmlNode strings = xml.SelectSingleNode("//USB_String_Descriptors");
            if (strings == null)
            {
                Console.WriteLine("Template " + args[3] + " has no USB_String_Descriptors");
                return 1;
            }
            Console.WriteLine("Programming device " + device + "...");
            foreach (XmlNode n in strings.ChildNodes)
                if (n.NodeType == XmlNodeType.Element) Console.WriteLine("  " + n.Name + " = " + n.InnerText);
            Console.WriteLine("Device " + device + " programmed successfully!");
            return 0;
        }
    }
}
