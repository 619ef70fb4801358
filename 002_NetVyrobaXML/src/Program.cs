/*
 * Starts the application. An optional first argument names an INI profile whose sections fill the
 * static connection settings of the classes in LoadConfig before any form exists. A named mutex
 * plus a locked temp file, both named after the profile, allow one running instance per profile.
 * Starting from a network share is refused. The registry parent key is then set to the product
 * name, and the main form runs until it closes, with the mutex and lock held for that whole time.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NetVyrobaXML
{
    static class Program
    {
        /// <summary>
        /// Full path from the first argument; it stays null without arguments, which keeps the
        /// plain mutex name.
        /// </summary>
        public static string CustomConfigPath { get; private set; }

        [STAThread]
        static void Main(string[] args)
        {
            // A given path that does not exist ends the program before any lock is taken.
            if (args.Length > 0 && !string.IsNullOrEmpty(args[0]))
            {
                string configPath = args[0];
                if (!File.Exists(configPath))
                {
                    MessageBox.Show("Konfigurační soubor nenalezen:\n" + configPath, "Chyba",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                CustomConfigPath = configPath;
                LoadConfig(configPath);
            }

            bool createNew;
            string mutexName = @"NetVyrobaXML";
            if (!string.IsNullOrEmpty(CustomConfigPath))
            {
                // Different profiles get different names and can run side by side; for example,
                // profile station2.ini gives NetVyrobaXML_station2.
                string profile = Path.GetFileNameWithoutExtension(CustomConfigPath);
                mutexName += "_" + profile;
            }
            // The mutex is requested as initially owned; createNew comes back false when the name
            // already exists, meaning another instance has it.
            var mutex = new System.Threading.Mutex(true, mutexName, out createNew);
            // Under Mono a named mutex is seen only inside its own process: a lock on a file of the same
            // name in the temp folder refuses a second process with the same profile as well.
            FileStream zamek = new FileStream(Path.Combine(Path.GetTempPath(), mutexName + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // Locking the first byte throws IOException while another process holds it, which
            // counts as an existing instance. The stream stays open, so the lock lasts as long as
            // the process.
            try { zamek.Lock(0, 1); }
            catch (IOException) { createNew = false; }
            if (!createNew)
            {
                string configInfo = !string.IsNullOrEmpty(CustomConfigPath)
                    ? " s konfigurací " + Path.GetFileName(CustomConfigPath) : "";
                MessageBox.Show(@"Aplikace NetVyrobaXML" + configInfo + " je již otevřena", "Info");
                return;
            }

            // A startup path beginning with two backslashes is a UNC network path; the program
            // exits instead of running from there.
            if (Application.StartupPath.StartsWith(@"\\"))
            {
                MessageBox.Show("Nelze spoustet primo z dataserveru!");
                Environment.Exit(0);
            }

            // Must come before the form constructor, which reads the Jazyk value from the registry
            // through RWReg.
            RWREG.RWReg.ParentKey = Application.ProductName;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new FormNetVyrobaXML());
            // Keeps the mutex and the lock stream reachable until Run returns. Otherwise garbage
            // collection could reclaim them during the run and release the name and lock for a
            // second instance.
            GC.KeepAlive(mutex);
            GC.KeepAlive(zamek);
        }

        /// <summary>
        /// The presence of each section sets that class's ConfigExists flag. A key only overwrites
        /// the class's current value when it is present, non-empty and parses, and ports must also
        /// be above zero; Port=0 or Port=abc leaves the existing value.
        /// </summary>
        static void LoadConfig(string configPath)
        {
            IniReader ini = new IniReader(configPath);

            Testovani.NetVyrobaServer.ConfigExists = ini.ini.ContainsKey("Server");
            if (Testovani.NetVyrobaServer.ConfigExists)
            {
                string ip = ini.GetValue("Server", "IPAddress");
                if (!string.IsNullOrEmpty(ip))
                    Testovani.NetVyrobaServer.ConfiguredAddress = ip;

                string portStr = ini.GetValue("Server", "Port");
                int port;
                if (!string.IsNullOrEmpty(portStr) && int.TryParse(portStr, out port) && port > 0)
                    Testovani.NetVyrobaServer.ConfiguredPort = port;
            }

            Tester.TesterPPZ148.ConfigExists = ini.ini.ContainsKey("Tester");
            if (Tester.TesterPPZ148.ConfigExists)
            {
                string serNo = ini.GetValue("Tester", "SerialNumber");
                if (!string.IsNullOrEmpty(serNo))
                    Tester.TesterPPZ148.ConfiguredSerialNumber = serNo;

                string vyrCislo = ini.GetValue("Tester", "VyrCislo");
                uint vyr;
                // VyrCislo has no bound beyond uint parsing, so 0 is accepted, while a negative
                // number fails to parse and is ignored.
                if (!string.IsNullOrEmpty(vyrCislo) && uint.TryParse(vyrCislo, out vyr))
                    Tester.TesterPPZ148.ConfiguredVyrCislo = vyr;
            }

            Testovani.JLink.ConfigExists = ini.ini.ContainsKey("JLink");
            if (Testovani.JLink.ConfigExists)
            {
                string jlinkSer = ini.GetValue("JLink", "SerialNumber");
                if (!string.IsNullOrEmpty(jlinkSer))
                    Testovani.JLink.ConfiguredSerialNumber = jlinkSer;

                string jlinkPortStr = ini.GetValue("JLink", "Port");
                int jlinkPort;
                if (!string.IsNullOrEmpty(jlinkPortStr) && int.TryParse(jlinkPortStr, out jlinkPort) && jlinkPort > 0)
                    Testovani.JLink.ConfiguredPort = jlinkPort;

                string jlinkSwoStr = ini.GetValue("JLink", "SWOPort");
                int jlinkSwo;
                if (!string.IsNullOrEmpty(jlinkSwoStr) && int.TryParse(jlinkSwoStr, out jlinkSwo) && jlinkSwo > 0)
                    Testovani.JLink.ConfiguredSWOPort = jlinkSwo;

                string jlinkTelnetStr = ini.GetValue("JLink", "TelnetPort");
                int jlinkTelnet;
                if (!string.IsNullOrEmpty(jlinkTelnetStr) && int.TryParse(jlinkTelnetStr, out jlinkTelnet) && jlinkTelnet > 0)
                    Testovani.JLink.ConfiguredTelnetPort = jlinkTelnet;
            }

            // The EFM programmer has no section of its own. It follows the JLink section and
            // copies the J-Link values as they stand after the parsing above, including any the
            // file did not override.
            USBFLASHPROEFM.USBFlashProEFM.ConfigExists = Testovani.JLink.ConfigExists;
            if (Testovani.JLink.ConfigExists)
            {
                USBFLASHPROEFM.USBFlashProEFM.ConfiguredSerialNumber = Testovani.JLink.ConfiguredSerialNumber;
                USBFLASHPROEFM.USBFlashProEFM.ConfiguredPort = Testovani.JLink.ConfiguredPort;
                USBFLASHPROEFM.USBFlashProEFM.ConfiguredSWOPort = Testovani.JLink.ConfiguredSWOPort;
                USBFLASHPROEFM.USBFlashProEFM.ConfiguredTelnetPort = Testovani.JLink.ConfiguredTelnetPort;
            }

            // Only the serial number is read from the MSP430 section.
            USBFLASHPRO430.USBFlashPro430.ConfigExists = ini.ini.ContainsKey("MSP430");
            if (USBFLASHPRO430.USBFlashPro430.ConfigExists)
            {
                string mspSer = ini.GetValue("MSP430", "SerialNumber");
                if (!string.IsNullOrEmpty(mspSer))
                    USBFLASHPRO430.USBFlashPro430.ConfiguredSerialNumber = mspSer;
            }
        }
    }
}
