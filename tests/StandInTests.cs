/*
 * Starts a NetVyroba server on the sample INI's [Server] address with port 0, so the system picks
 * a free port that server.Port then reports, and connects a NetVyrobaServer client named
 * "Tester_1"; Dispose stops the client's reconnecting and then the server. xUnit makes a new
 * instance for every test, so each test gets its own server and client. The tests check command
 * replies, a pause that doesn't count toward the timeout, reconnecting after a dropped connection,
 * and JLink pin access judged by the register reads and writes in the GDB log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetVyrobaService;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Robot mode: 003's NetVyrobaServer client with the NetVyroba server stand-in, at the sample settings'
    /// [Server] IPAddress on a free port. The programs that jobs start from the program folder (J-Link GDB server and
    /// GDB) lie there (Application.StartupPath, the tests' output folder), as 002's build puts them.
    /// </summary>
    public class StandInTests : IDisposable
    {
        /// <summary> The sample settings' server address. </summary>
        static readonly string adresa = new IniReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetVyrobaXML.ini")).GetValue("Server", "IPAddress");
        readonly Server server;
        readonly NetVyrobaServer robot;

        public StandInTests()
        {
            server = new Server(adresa, 0, new Robot(new string[0], 20));
            server.Start();
            robot = new NetVyrobaServer(adresa, server.Port, "Tester_1");
            // A failed connection fails the test already in the constructor.
            Assert.True(robot.Connect());
        }

        public void Dispose()
        {
            robot.StopReconnect();
            server.Stop();
        }

        [Fact]
        public void Command_AnsweredInSession_RefusedCommandFails()
        {
            Assert.NotNull(robot.SessionId);
            // The reply echoes the switch setting in Set, and the server's robot holds the new
            // state.
            NetVyrobaServerRespose r = robot.SendCommand(NetVyrobaServerCommands.SwitchTest_PREP_M_OFF);
            Assert.True(r.Success);
            Assert.Equal("PREP_M=OFF", r.Set);
            Assert.Equal("OFF", server.Robot.Switches["PREP_M"]);

            r = robot.SendCommand(NetVyrobaServerCommands.UnloadFromTester_OK);   // nothing in the tester
            Assert.False(r.Success);
            Assert.Equal(NetVyrobaMessageType.Error, r.MessageType);
            Assert.Equal("UNLOAD", r.ErrorPhase);
        }

        [Fact]
        public void ServerPaused_WaitDoesNotCountTowardTimeout()
        {
            server.Pause("Doplňování beden");
            // Polls for at most 50 × 20 ms = 1 s until the client has seen the pause and its
            // reason.
            for (int i = 0; i < 50 && robot.ServerPauseReason != "Doplňování beden"; i++) Thread.Sleep(20);
            // The server resumes after 400 ms, longer than the 200 ms timeout given below, so the
            // command can succeed only if paused time is not counted.
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(400); server.Resume(); });
            NetVyrobaServerRespose r = robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S1, 200);
            Assert.True(r.Success, r.ErrorMessage);
            Assert.False(robot.IsServerPaused);
        }

        [Fact]
        public void ConnectionDropped_ReconnectsAndGetsPendingResult()
        {
            string session = robot.SessionId;
            // Each move now takes 600 ms, so dropping every connection at 200 ms hits while the
            // command is still running.
            server.Robot.MoveMs = 600;
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(200); server.DropAll(); });
            NetVyrobaServerRespose r = robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S2, 5000);
            Assert.True(r.Success, r.ErrorMessage);
            // The result finished during the drop comes back as a pending result after the
            // reconnect, under a new session and with one disconnect counted.
            Assert.Equal(NetVyrobaMessageType.PendingResult, r.MessageType);
            Assert.Equal("S2", r.Set);
            Assert.Equal(1, robot.DisconnectCount);
            Assert.NotEqual(session, robot.SessionId);
            Assert.True(robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S3).Success);
        }

        [Fact]
        public void JLink_SetValue_ReadModifyWriteThroughGdbServerAtConfiguredPorts()
        {
            string cpu = Testy.elcorLite_d_zakladni_modA.cpuType;   // its headers (GPIO\<cpu>) are shipped with the program
            // Every public static property whose name starts with "Config" on these five types;
            // their values are saved here and written back in finally, so settings loaded from the
            // temporary INI don't reach other tests.
            PropertyInfo[] nastaveni = new[] { typeof(NetVyrobaServer), typeof(Tester.TesterPPZ148), typeof(JLink), typeof(USBFLASHPROEFM.USBFlashProEFM),
                typeof(USBFLASHPRO430.USBFlashPro430) }.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static)).Where(p => p.Name.StartsWith("Config")).ToArray();
            object[] puvodni = nastaveni.Select(p => p.GetValue(null)).ToArray();
            string tmp = TestCfg.TmpDir, ini = Path.Combine(Path.GetTempPath(), "StandInTests_jlink.ini");
            // Binding port 0 makes the system choose a free port; it is read and released, then
            // used with the next two ports for the GDB server.
            TcpListener volny = new TcpListener(IPAddress.Parse(adresa), 0);
            volny.Start();
            int port = ((IPEndPoint)volny.LocalEndpoint).Port;
            volny.Stop();
            try
            {
                TestCfg.TmpDir = Path.GetTempPath();
                // For example port 50000 gives SWOPort 50001 and TelnetPort 50002, which must
                // appear in the command line checked below.
                File.WriteAllText(ini, "[JLink]\nSerialNumber=000000000\nPort=" + port + "\nSWOPort=" + (port + 1) + "\nTelnetPort=" + (port + 2) + "\n");
                // LoadConfig is private and static in the program class, so it is called by
                // reflection with the INI path.
                typeof(NetVyrobaXML.FormNetVyrobaXML).Assembly.GetType("NetVyrobaXML.Program").GetMethod("LoadConfig", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { ini });
                JLink jlink = new JLink(cpu, ELCORTYP.ELCOR_ALFA2_0);
                jlink.SetValue("PC", 9, true);
                jlink.SetValue("PC", 3, true);      // DOUT of PC (0x40088000 + 2 * 8 words + 0xC) read back and kept
                jlink.SetValue("PC", 9, false);
                // ReadPin reads the input register, which stays 0 because no input is driven.
                Assert.Equal(0u, jlink.ReadPin("PC", 3));   // DIN: no input driven
                string log = File.ReadAllText(Path.Combine(TestCfg.TmpDir, "GDB_Log_" + port + ".txt"));
                Assert.Contains("-select USB=000000000 -device " + cpu + " -endian little -if SWD -speed 1000 -noir -LocalhostOnly -port " + port +
                    " -SWOPort " + (port + 1) + " -TelnetPort " + (port + 2), log);
                // 2 × 8 words is 64 bytes (0x40), so 0x40088000 + 0x40 + 0xC = 0x4008804C; setting
                // pin 9 left 0x200 there, setting pin 3 ORs in 0x8 to give 0x208, and clearing pin
                // 9 leaves 0x008.
                Assert.Contains("Reading from address 0x4008804C (Data = 0x00000200)", log);
                Assert.Contains("Writing 0x00000208 @ address 0x4008804C", log);
                Assert.Contains("Writing 0x00000008 @ address 0x4008804C", log);
            }
            finally
            {
                TestCfg.TmpDir = tmp;
                for (int i = 0; i < nastaveni.Length; i++) nastaveni[i].SetValue(null, puvodni[i]);
            }
        }

        [Fact]
        public void JLink_SetMode_KeepsTheOtherPinsOfTheModeRegister()
        {
            string tmp = TestCfg.TmpDir;
            TcpListener volny = new TcpListener(IPAddress.Parse(adresa), 0);
            volny.Start();
            int port = ((IPEndPoint)volny.LocalEndpoint).Port;
            volny.Stop();
            try
            {
                TestCfg.TmpDir = Path.GetTempPath();
                // This constructor takes the serial number and port directly, so no INI is loaded
                // and no settings need restoring.
                JLink jlink = new JLink(Testy.elcorLite_d_zakladni_modA.cpuType, ELCORTYP.ELCOR_ALFA2_0, "000000000", port);
                jlink.SetMode("PC", 3, "Input_PUP");
                jlink.SetMode("PC", 5, "PushPull");     // MODEL of PC (0x40088000 + 2 * 8 words + 4): pin 3 keeps Input_PUP
                // 0x40088000 + 0x40 + 4 = 0x40088044; the written word has 3 in bits 12–15 from
                // pin 3 and 4 in bits 20–23 from pin 5, so the second SetMode kept the first pin's
                // field.
                Assert.Contains("Writing 0x00403000 @ address 0x40088044", File.ReadAllText(Path.Combine(TestCfg.TmpDir, "GDB_Log_" + port + ".txt")));
            }
            finally
            {
                TestCfg.TmpDir = tmp;
            }
        }
    }
}
