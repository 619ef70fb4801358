// Stand-in for SEGGER's J-Link GDB server (JLinkGDBServerCL.exe) with a J-Link probe and the target behind it,
// as 003_Testovani JLink.cs (GdbServer) and GPIO.cs start it and read its console output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIn
{
    /// <summary>
    /// Takes the command line "-select USB[=sn] -device cpu -endian little -if SWD -speed n -noir -LocalhostOnly
    /// [-port p -SWOPort s -TelnetPort t]", serves GDB (remote protocol) on the port and runs its monitor
    /// commands on the target: "halt", "memu32 0xADDR" and "memu32 0xADDR = 0xVALUE". The target is a word
    /// memory that keeps what is written (unwritten words read 0) for as long as the server runs. Every access
    /// is echoed on the console: "Reading from address 0xADDR (Data = 0xVALUE)" or "Writing 0xVALUE @ address
    /// 0xADDR", with "Failed" for an unaligned address.
    /// </summary>
    static class Program
    {
        static readonly Dictionary<uint, uint> memory = new Dictionary<uint, uint>();

        static int Main(string[] args)
        {
            Dictionary<string, string> opt = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
                if (args[i].StartsWith("-"))
                    opt[args[i]] = i + 1 < args.Length && !args[i + 1].StartsWith("-") ? args[++i] : string.Empty;

            Print("J-Link GDB Server (stand-in) " + string.Join(" ", args));
            string select = Opt(opt, "-select", "USB");
            if (!select.StartsWith("USB", StringComparison.OrdinalIgnoreCase))
            {
                Print("ERROR: Unknown host interface " + select);
                return 1;
            }
            int port, swoPort, telnetPort;
            if (!int.TryParse(Opt(opt, "-port", "2331"), out port) || !int.TryParse(Opt(opt, "-SWOPort", "2332"), out swoPort) ||
                !int.TryParse(Opt(opt, "-TelnetPort", "2333"), out telnetPort))
            {
                Print("ERROR: Invalid port number");
                return 1;
            }
            Print("GDB port: " + port + ", SWO port: " + swoPort + ", Telnet port: " + telnetPort);

            TcpListener listener = new TcpListener(opt.ContainsKey("-LocalhostOnly") ? IPAddress.Loopback : IPAddress.Any, port);
            try { listener.Start(); }
            catch (SocketException)
            {
                Print("ERROR: Failed to open remote socket. GDBServer will be closed.");
                return 1;
            }

            string sn = select.Contains("=") ? select.Substring(select.IndexOf('=') + 1) : string.Empty;
            Print("Connecting to J-Link via USB...O.K." + (sn.Length > 0 ? " S/N: " + sn : string.Empty));
            string device = Opt(opt, "-device", string.Empty), iface = Opt(opt, "-if", "JTAG");
            if (device.Length == 0 || !(iface.Equals("SWD", StringComparison.OrdinalIgnoreCase) || iface.Equals("JTAG", StringComparison.OrdinalIgnoreCase)))
            {
                Print("Connecting to target failed.");
                return 1;
            }
            Print("Target device: " + device + ", interface: " + iface + ", speed: " + Opt(opt, "-speed", "4000") + " kHz, endian: " + Opt(opt, "-endian", "little"));

            new Thread(WatchParent) { IsBackground = true }.Start();
            while (true)
            {
                Print("Waiting for GDB connection...");
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    string remote = client.Client.RemoteEndPoint.ToString();
                    Print("Connected to " + remote);
                    try { Serve(client.GetStream()); }
                    catch (IOException) { }
                    Print("GDB closed TCP/IP connection (" + remote + ")");
                }
            }
        }

        static string Opt(Dictionary<string, string> opt, string name, string def)
        {
            return opt.TryGetValue(name, out string v) && v.Length > 0 ? v : def;
        }

        static void Serve(Stream s)
        {
            string packet;
            while ((packet = Rsp.Receive(s)) != null)
            {
                if (packet.StartsWith("qRcmd,"))
                {
                    string output;
                    bool ok = Monitor(Rsp.FromHex(packet.Substring("qRcmd,".Length)), out output);
                    Print(output);
                    Rsp.Send(s, "O" + Rsp.ToHex(output + "\n"));
                    Rsp.Send(s, ok ? "OK" : "E01");
                }
                else if (packet == "D")
                {
                    Rsp.Send(s, "OK");
                    return;
                }
                else if (packet == "?") Rsp.Send(s, "S05");
                else Rsp.Send(s, string.Empty);   // not supported
            }
        }

        static bool Monitor(string command, out string output)
        {
            string[] p = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 1 && p[0] == "halt")
            {
                output = "Target halted";
                return true;
            }
            uint address, value = 0;
            if (p.Length >= 2 && p[0] == "memu32" && Number(p[1], out address) && (p.Length == 2 || p.Length == 4 && p[2] == "=" && Number(p[3], out value)))
            {
                bool aligned = address % 4 == 0;
                if (p.Length == 2)
                {
                    uint data;
                    memory.TryGetValue(address, out data);
                    output = aligned ? string.Format("Reading from address 0x{0:X8} (Data = 0x{1:X8})", address, data)
                                     : string.Format("Reading from address 0x{0:X8} Failed (address not aligned)", address);
                }
                else
                {
                    if (aligned) memory[address] = value;
                    output = string.Format("Writing 0x{0:X8} @ address 0x{1:X8}", value, address) + (aligned ? string.Empty : " Failed (address not aligned)");
                }
                return aligned;
            }
            output = "ERROR: Unknown monitor command: " + command;
            return false;
        }

        static bool Number(string text, out uint value)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)
                : uint.TryParse(text, out value);
        }

        /// <summary> The console is the caller's pipe: when it is gone, so is the caller. </summary>
        static void Print(string line)
        {
            try { Console.WriteLine(line); }
            catch (IOException) { Environment.Exit(1); }
        }

        /// <summary> The server ends with the program that started it (Linux: its parent in /proc changes). </summary>
        static void WatchParent()
        {
            int parent = ParentId();
            while (parent > 0)
            {
                Thread.Sleep(1000);
                if (ParentId() != parent) Environment.Exit(0);
            }
        }

        static int ParentId()
        {
            try
            {
                string stat = File.ReadAllText("/proc/self/stat");
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }
            catch (Exception) { return -1; }
        }
    }
}
