// Stand-in for the NetVyroba production server (the program): starts Server with its robot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace NetVyrobaService
{
    static class Program
    {
        const string USAGE = "NetVyrobaServer.exe <settings.ini | port> [-move <ms>] [QR code of each device in box 1 ...]\n" +
                             "stdin: pause <reason> | run | drop | quit";

        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(USAGE);
                return 1;
            }
            string address = IPAddress.Loopback.ToString();
            int port;
            if (!int.TryParse(args[0], out port))
            {
                // The settings file of NetVyrobaXML.exe: [Server] IPAddress, Port.
                address = Settings.Read(args[0], "Server", "IPAddress") ?? address;
                if (!int.TryParse(Settings.Read(args[0], "Server", "Port"), out port))
                {
                    Console.WriteLine("V " + args[0] + " chybí [Server] Port");
                    return 1;
                }
            }
            int moveMs = 500;
            List<string> devices = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "-move" && i + 1 < args.Length && int.TryParse(args[i + 1], out moveMs)) i++;
                else devices.Add(args[i]);
            }

            Server server = new Server(address, port, new Robot(devices, moveMs));
            server.Log = text => Console.WriteLine("[{0:HH:mm:ss.fff}] {1}", DateTime.Now, text);
            server.Start();
            Console.WriteLine("NetVyroba server naslouchá na {0}:{1}, v bedně {2} zařízení", address, server.Port, devices.Count);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.StartsWith("pause")) server.Pause(line.Length > 5 ? line.Substring(6).Trim() : "Pozastaveno obsluhou");
                else if (line == "run") server.Resume();
                else if (line == "drop") server.DropAll();
                else if (line == "quit") break;
                else if (line.Length > 0) Console.WriteLine(USAGE);
            }
            // Without a console (stdin at its end) the server runs until it is stopped.
            if (line == null) Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }

    /// <summary> Reads one key of an INI file (the format NetVyrobaXML.exe reads). </summary>
    public static class Settings
    {
        public static string Read(string path, string section, string key)
        {
            string inSection = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) inSection = line.Substring(1, line.Length - 2).Trim();
                else if (inSection == section && line.Contains("=") && line.Substring(0, line.IndexOf('=')).Trim() == key)
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return null;
        }
    }
}
