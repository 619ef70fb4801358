/*
 * Programs a USB device's identity and signs its user memory, using the chip driver and an
 * external command-line programmer. Prog writes the serial number into an XML template, runs the
 * tool in scan mode until a matching device appears, then programs that device from the template.
 * ScanFTDIInternal reads device data through the driver directly. ScanFTDI runs a console helper
 * that writes a log file, and ReadChipID reads the chip ID from that file. WriteUserArea
 * serializes an FT_Struct, appends an RSA hash computed with a fixed key, and writes both into the
 * EEPROM user area.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Myarray;
using MODBUS;
using Usb;
using AHoHASP;
using KeyManager;
using System.Threading;
using System.Linq;

namespace FT_PROG
{
    /// <summary>
    /// Stateless helpers; each method opens and releases its own processes, files or USB handle.
    /// </summary>
    static class FT_Prog
    {
        /// <summary>
        /// Throws on any failure: a missing file, a device not found after five scans, or
        /// programming output without the success line. On success it returns nothing.
        /// </summary>
        public static void Prog(string device, string desc, string xmlPath, string vyr_c)
        {
            Process pr;
            string FT_Prog_Cam = Application.StartupPath +@"\FT_Prog-CmdLine.exe";
            string app;
            string devNum = string.Empty;

            // xmlPath is taken relative to the startup folder, and the template on disk is
            // overwritten with vyr_c as its SerialNumber.
            xmlPath = Application.StartupPath + "\\" + xmlPath;

            XmlDocument xml = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the template are not
            // fetched while loading.
            xml.XmlResolver = null;
            xml.Load(xmlPath);
            xml.SelectSingleNode("//USB_String_Descriptors/SerialNumber").InnerText = vyr_c;
            xml.Save(xmlPath);

            // jsou zadany soubory
            if (!File.Exists(FT_Prog_Cam))
                throw new Exception(Testovani.Properties.Resources.FileNotFound + " (FT_Prog-CmdLine server " + FT_Prog_Cam + ")");
            // The XML was already loaded and saved above, so a missing template fails in Load
            // before this check is reached.
            if (!File.Exists(xmlPath))
                throw new Exception(Testovani.Properties.Resources.FileNotFound + " (" + xmlPath + ")");

            // vyhledani zarizeni na prslusnem USB portu
            for (int cnt = 0; cnt < 5; cnt++)
            {
                // Up to five scan attempts, each followed by a 2 s pause if no device matched.
                Testovani.Testy.MonitorPrint("\r\nStart Device Scan (" + cnt + ")");
                pr = new Process();
                pr.StartInfo.FileName = FT_Prog_Cam;
                pr.StartInfo.Arguments = "SCAN";
                pr.StartInfo.CreateNoWindow = true;
                pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                pr.StartInfo.UseShellExecute = false;
                pr.StartInfo.RedirectStandardOutput = true;
                pr.Start();
                app = pr.StandardOutput.ReadToEnd();
                pr.WaitForExit();
                pr.Close();

                // Vyhledani USB portu s cislem zarizeni
                devNum = string.Empty;
                // Splitting on both '\r' and '\n' leaves empty entries between them, which the
                // IsNullOrEmpty test below skips.
                string[] lines = app.Split("\r\n".ToCharArray());
                for (int i = 0; i < lines.Length; i++)
                {
                    if (!string.IsNullOrEmpty(lines[i]) && lines[i].StartsWith("Device") && lines[i].Contains(desc))
                    {
                        string[] lineSplit = lines[i].Split(',');
                        // A device line counts only if it has exactly three comma-separated fields
                        // and its first field contains the device text.
                        if (lineSplit.Length.Equals(3) && (lineSplit[0].Contains(device)))
                        {
                            // The device number is the text between the first space and the first
                            // colon: for a first field "Device 3: x", that gives "3".
                            devNum = lineSplit[0].Substring(lineSplit[0].IndexOf(' ') + 1, lineSplit[0].IndexOf(':') - lineSplit[0].IndexOf(' ') - 1);
                            Testovani.Testy.MonitorPrint("\r\nDevice Scan OK");
                            break;
                        }
                    }
                }
                // devNum is cleared at the start of each attempt, so only a match in the current
                // scan ends the loop.
                if (!string.IsNullOrEmpty(devNum))
                    break;

                Thread.Sleep(2000);
            }

            if (string.IsNullOrEmpty(devNum))
                throw new Exception(Testovani.Properties.Resources.DeviceNotFound + " (" + device + ")");


            // Aplikace xml souboru
            Testovani.Testy.MonitorPrint("\r\nStart Device Prog");
            pr = new Process();
            pr.StartInfo.FileName = FT_Prog_Cam;
            // The tool is given the scanned device number and the quoted template path, so paths
            // with spaces stay one argument.
            pr.StartInfo.Arguments = "SCAN PROG " + devNum + " \"" + xmlPath + "\"";
            pr.StartInfo.CreateNoWindow = true;
            pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            pr.StartInfo.UseShellExecute = false;
            pr.StartInfo.RedirectStandardOutput = true;
            pr.Start();
            app = pr.StandardOutput.ReadToEnd();
            pr.WaitForExit();
            pr.Close();

            // vyhodnoceni aplikace xml souboru
            string[] pole = app.Split("\r\n".ToCharArray());
            if (pole.Length.Equals(0))
                throw new Exception("FT_Prog-CmdLine " + Testovani.Properties.Resources.ServerNoResult);
            bool fOK = false;
            // Success means some output line matches "Device <devNum> programmed successfully!" as
            // tested by MyArray.CompareString from index 0.
            for (int i = 0; i < pole.Length; i++)
                if (MyArray.CompareString(pole[i], 0, ("Device " + devNum + " programmed successfully!"), 0))
                {
                    fOK = true;
                    Testovani.Testy.MonitorPrint("\r\nDevice Prog OK");
                    break;
                }

            if (!fOK)
                throw new Exception(Testovani.Properties.Resources.ZarizeniNebyloNaprog + " (" + devNum + ")");

        }

        /// <summary>
        /// Returns the chip ID of the first device whose description contains desc, or 0 if none
        /// matches or no devices are present. It also logs each description.
        /// </summary>
        public static int ScanFTDIInternal(string desc)
        {
            int numDevs = 0;
            int locID = 0;
            int chipId = 0;
            string serNum = string.Empty;
            string devDesc = string.Empty;
            Testovani.Testy.MonitorPrint("\r\nStart ScanFTDI");
            FTChipID.ChipID.GetNumDevices(ref numDevs);
            if (numDevs > 0)                                              // pokud jsou nejake devices tak zjistim jmeno disku a vypisu
            {
                for (int devIndex = 0; devIndex < numDevs; devIndex++)
                {
                 
                        // An exception on one device is swallowed and the scan moves on to the
                        // next index.
                        try
                        {
                            FTChipID.ChipID.GetDeviceDescription(devIndex, ref devDesc, 50);
                            Testovani.Testy.MonitorPrint("\r\n-" + devDesc);
                            if (devDesc.Contains(desc) == true)
                            {
                                FTChipID.ChipID.GetDeviceSerialNumber(devIndex, ref serNum, 50);
                                FTChipID.ChipID.GetDeviceDescription(devIndex, ref devDesc, 50);
                                FTChipID.ChipID.GetDeviceLocationID(devIndex, ref locID);
                                FTChipID.ChipID.GetDeviceChipID(devIndex, ref chipId);
                                Testovani.Testy.MonitorPrint(";" + serNum + ";0x" + chipId.ToString("X") + ";0x" + locID.ToString("X"));
                                break;
                            }
                        }
                        catch{}
                }
            }
            Testovani.Testy.MonitorPrint("\r\nEnd ScanFTDI");
            // chipId stays 0 unless a matching device's ID was read.
            return chipId;
        }

        /// <summary>
        /// Returns the log file path; the caller reads the results from that file.
        /// </summary>
        public static string ScanFTDI()
        {
            Testovani.Testy.MonitorPrint("\r\nStart ScanFTDI");
            // kontrola zda zarizeni v tomto pocitaci existuje
            string file = AppDomain.CurrentDomain.BaseDirectory + "FTDIConsole\\FTDIConsole.txt";
            string app = AppDomain.CurrentDomain.BaseDirectory + "FTDIConsole\\FTDIConsole.exe";
            try
            {
                // The old log is deleted first, so a failed run cannot leave stale results to be
                // read.
                if (File.Exists(file)) File.Delete(file);

                using (Process pr = new Process())
                {
                    pr.StartInfo.FileName = app;
                    pr.StartInfo.CreateNoWindow = true;
                    pr.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    pr.Start();
                    // Blocks until the helper exits, so the log is complete before it is read.
                    pr.WaitForExit();      // nenastavuje a zabrani preruseni procesu
                }
                // vypis logu z aplikace
                foreach (string line in File.ReadLines(file)) Testovani.Testy.MonitorPrint("\r\n" + line);
            }
            catch (Exception)
            {
                // Any failure, including a missing log file, is replaced by one message naming the
                // helper executable.
                throw new Exception("Nezdarilo se spustit " + app);
            }

            Testovani.Testy.MonitorPrint("\r\nEnd ScanFTDI");
            return file;
        }

        /// <summary>
        /// Clears the whole user area, then writes the 13-byte structure followed by its signature
        /// hash. Throws if the area is smaller than 13 + 21 = 34 bytes.
        /// </summary>
        public static void WriteUserArea(string desc, string vyr_c, uint chipID, byte readWrite)
        {
            uint size = 0;
            FT_Struct FTStruct = new FT_Struct(vyr_c, chipID, readWrite);

            USB ftdi = new USB();
            // otevreni spojeni
            ftdi.Open_Desc(ftdi.Find_Family_Desc(desc), 230400);
            // zjisteni velikosti uzivatelske pameti
            ftdi.EEUserAreaSize(ref size);
            if ((size == 0) || (size < (FTStruct.structSize + 21))) throw new Exception(string.Format("Velikost uzivatelske pameti = {0}B, potreba = {1}B", size , (FTStruct.structSize + 21)));
            // vymazani celeho eeprom hlavice 
            ftdi.EEWriteUserArea(new byte[size]);

            // vytvoreni bufferu dat, struktura + hash
            byte[] buffHash = new byte[64];
            ClassAppSign AppSign = new ClassAppSign();
            // The hash covers the serialized structure, including its CRC.
            buffHash = AppSign.RSAHashCompute(FTStruct.Serialize(), AHoHASP.HASP.DEF_KEY.privzZaklKlicMTR);

            // Layout: structure bytes from offset 0, hash bytes from offset structSize (13).
            byte[] buf = new byte[FTStruct.structSize + buffHash.Length];
            FTStruct.Serialize().CopyTo(buf, 0);
            buffHash.CopyTo(buf, (int)FTStruct.structSize);
            // zapis do eeprom uzivatelske pameti hlavici

            ftdi.EEWriteUserArea(buf);
            // zavreni spojeni 
            ftdi.Close();
        }

        /// <summary>
        /// Accepts only one connected device whose line contains "HIE". Returns the hex number in
        /// the third ';' field of the first line containing desc, or 0 if no line contains it.
        /// </summary>
        public static uint ReadChipID(string desc)
        {
            string file = ScanFTDI();
            if (!File.Exists(file)) throw new Exception(string.Format("Soubor {0} nenalezen.", file));
            string[] allLines = File.ReadAllLines(file);

            // Test jestli je 1 zarizeni
            if(allLines.Where(line => line.Contains("HIE")).Count() == 0) throw new Exception("Neni rozpoznana zadna HIE");
            // Zero "HIE" lines and more than one are rejected separately, so exactly one must be
            // present.
            if (allLines.Where(line => line.Contains("HIE")).Count() > 1) throw new Exception("Pripojte pouze jednu hlavici");

            foreach (string syrLine in allLines)
            {
                if (syrLine.Contains(desc))
                {
                    string[] vsLine = syrLine.Split(';');
                    // Convert.ToUInt32 with base 16 accepts an optional "0x" prefix: "a;b;0x1A"
                    // gives 26. Fewer than three fields throws.
                    return Convert.ToUInt32(vsLine[2],16);
                }
            }
            return 0;

        }

    }

    /// <summary>
    /// Fixed 13-byte record stored in EEPROM: size (2), serial (4), chip ID (4), RW (1) and CRC
    /// (2), in machine byte order.
    /// </summary>
    public struct FT_Struct
    {
        public readonly UInt16 structSize;
        public byte[] serialNumber;          //UINT
        public uint chipID;
        public byte RW;         // bod zarizeni GPIO0 - 1 jako Readable!(0) Writeable(1);  -      externi zapis do eeprom
        public UInt16 CRC;      // kontrola platnosti struktur     CRC=0 neni platna 

        public FT_Struct(string vyr_c, uint chipID, byte ReadWrite)
        {
            // 2 + 4 + 4 + 1 + 2 = 13 bytes, matching the offsets written in Serialize.
            structSize = 13; // (2 + 4 + 4 + 1 + 2);
            // vyr_c must be a decimal number that fits in UInt32, or Convert throws. The serial is
            // stored as its four bytes.
            serialNumber = BitConverter.GetBytes(Convert.ToUInt32(vyr_c,10));
            this.chipID = chipID;
            CRC = 0;
            RW = ReadWrite;
        }

        /// <summary>
        /// Builds the record and also stores the computed CRC in this instance.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] buf = new byte[structSize];

            int indx = 0;
            Array.Clear(buf, indx, structSize);

            MyArray.ArrayToBuff(buf, BitConverter.GetBytes(structSize), ref indx);
            MyArray.ArrayToBuff(buf, serialNumber, ref indx);           //BYTES(_serialNumber, 4)
            MyArray.ArrayToBuff(buf, BitConverter.GetBytes(chipID), ref indx);

            // RW goes at offset 10, after size (0–1), serial (2–5) and chip ID (6–9).
            buf[indx++] = RW;

            // kontrolni soucet
            // struktura se chova jako modbus
            CRC = Modbus.CRCModbus(buf, structSize - 2); // kontrolni soucet

            // The CRC covers the first 11 bytes and is written at offsets 11–12.
            MyArray.ArrayToBuff(buf, BitConverter.GetBytes(CRC), ref indx);

            // Guards against field sizes that don't add up to structSize.
            if (indx != structSize) throw new Exception("FT_Struct neplatna struktura");

            return buf;
        }

    }
}
