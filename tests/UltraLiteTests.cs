using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using NetVyrobaService;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary> ultraLite_d_zakladni_NB (robot mode) and elcorLite_d_OTK run by FormTest from a serial number against the stand-ins. </summary>
    public class UltraLiteTests : ProcedureRun
    {
        /// <summary>
        /// The sample settings' [Server] (at the stand-in's port) and a [JLink] go through Program's LoadConfig; the switch
        /// steps send the robot their moves, and the J-Link target's pins follow each move the robot answers (PREP_M on
        /// PE5, PREP_S on PE6, 1 = OFF; the lid VIKO on PB1, 0 = pressed). The run goes on to the keypad programming,
        /// which stops at the board version (SQL only).
        /// </summary>
        [Fact]
        public void ZakladniNB_RobotMode_SwitchesMovedByRobot()
        {
            string adresa = new IniReader(Path.Combine(dir, "NetVyrobaXML.ini")).GetValue("Server", "IPAddress");
            TcpListener volny = new TcpListener(IPAddress.Parse(adresa), 0);
            volny.Start();
            int port = ((IPEndPoint)volny.LocalEndpoint).Port;
            volny.Stop();
            // DIN of PB (0x4008803C) and PE (0x4008809C) after each move, written through the GDB server as a debugger does.
            Dictionary<string, (uint adr, uint bit)> piny = new Dictionary<string, (uint, uint)>
                { { "PREP_M", (0x4008809C, 1 << 5) }, { "PREP_S", (0x4008809C, 1 << 6) }, { "VIKO", (0x4008803C, 1 << 1) } };
            Dictionary<uint, uint> din = new Dictionary<uint, uint> { { 0x4008803C, 0 }, { 0x4008809C, 0 } };
            List<string> prikazy = new List<string>();
            Server server = new Server(adresa, 0, new Robot(new string[0], 20));
            server.Log = t =>
            {
                if (!t.Contains("|SwitchTest_")) return;
                string prikaz = t.Substring(t.IndexOf("|SwitchTest_") + 12);
                prikazy.Add(prikaz);
                var pin = piny[prikaz.Substring(0, prikaz.LastIndexOf('_'))];
                din[pin.adr] = prikaz.EndsWith("_OFF") ? din[pin.adr] | pin.bit : din[pin.adr] & ~pin.bit;
                using (Process gdb = Process.Start(new ProcessStartInfo(Path.Combine(dir, "arm-atollic-eabi-gdb.exe")) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
                {
                    gdb.StandardInput.WriteLine("target remote localhost:" + port + "\nmonitor memu32 0x" + pin.adr.ToString("X") + " = 0x" + din[pin.adr].ToString("X"));
                    gdb.StandardInput.Close();
                    gdb.WaitForExit();
                }
            };
            server.Start();
            string tmp = TestCfg.TmpDir, ini = Path.Combine(Path.GetTempPath(), "UltraLiteTests.ini");
            File.WriteAllText(ini, "[Server]\nIPAddress=" + adresa + "\nPort=" + server.Port + "\n[JLink]\nSerialNumber=000000000\nPort=" + port + "\nSWOPort=" + (port + 1) + "\nTelnetPort=" + (port + 2) + "\n");
            try
            {
                TestCfg.TmpDir = Path.GetTempPath();
                typeof(NetVyrobaXML.FormNetVyrobaXML).Assembly.GetType("NetVyrobaXML.Program").GetMethod("LoadConfig", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { ini });
                Assert.Equal(new[] { "1|OK|1", "2|OK|1", "3|OK|0", "4|OK|0", "5|OK|0", "6|OK|1" },
                    Spust("ultraLite_d_zakladni_NB", "PPZ413", "PPZ413", out bool ok, out string zprava, new[] { "PREP_M_OFF", "1" }, new[] { "PREP_S_OFF", "1" },
                        new[] { "PREP_M_ON", "0" }, new[] { "PREP_S_ON", "0" }, new[] { "VIKO_ON", "0" }, new[] { "VIKO_OFF", "1" }));
                Assert.False(ok);
                Assert.Contains("SQL", zprava);
                Assert.Equal(new[] { "PREP_M_OFF", "PREP_S_OFF", "PREP_M_ON", "PREP_S_ON", "VIKO_OFF" }, prikazy);
                Assert.Equal("ON", server.Robot.Switches["PREP_M"]);
                Assert.Equal("OFF", server.Robot.Switches["VIKO"]);
            }
            finally
            {
                NetVyrobaServer.ConfigExists = false;
                JLink.ConfigExists = false;
                TestCfg.TmpDir = tmp;
                server.Stop();
            }
        }

        /// <summary> The OTK finds its needle bed on the tester, then stops at the HIE adapter of the device, which is not stood in: no row runs. </summary>
        [Fact]
        public void ElcorLiteOtk_StopsAtHieAdapter()
        {
            Assert.Empty(Spust("elcorLite_d_OTK", "PPZ393", "PPZ393", out bool ok, out string zprava, new[] { "INIC", "OK" }));
            Assert.False(ok);
            Assert.Contains("FT_DEVICE_NOT_FOUND", zprava);
        }
    }
}
