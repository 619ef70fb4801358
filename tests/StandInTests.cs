using System;
using System.IO;
using System.Threading;
using NetVyrobaService;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Robot mode: 003's NetVyrobaServer client with the NetVyroba server stand-in, at the sample settings'
    /// [Server] IPAddress on a free port.
    /// </summary>
    public class StandInTests : IDisposable
    {
        readonly Server server;
        readonly NetVyrobaServer robot;

        public StandInTests()
        {
            string adresa = Settings.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetVyrobaXML.ini"), "Server", "IPAddress");
            server = new Server(adresa, 0, new Robot(new string[0], 20));
            server.Start();
            robot = new NetVyrobaServer(adresa, server.Port, "Tester_1");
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
            for (int i = 0; i < 50 && robot.ServerPauseReason != "Doplňování beden"; i++) Thread.Sleep(20);
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(400); server.Resume(); });
            NetVyrobaServerRespose r = robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S1, 200);
            Assert.True(r.Success, r.ErrorMessage);
            Assert.False(robot.IsServerPaused);
        }

        [Fact]
        public void ConnectionDropped_ReconnectsAndGetsPendingResult()
        {
            string session = robot.SessionId;
            server.Robot.MoveMs = 600;
            ThreadPool.QueueUserWorkItem(_ => { Thread.Sleep(200); server.DropAll(); });
            NetVyrobaServerRespose r = robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S2, 5000);
            Assert.True(r.Success, r.ErrorMessage);
            Assert.Equal(NetVyrobaMessageType.PendingResult, r.MessageType);
            Assert.Equal("S2", r.Set);
            Assert.Equal(1, robot.DisconnectCount);
            Assert.NotEqual(session, robot.SessionId);
            Assert.True(robot.SendCommand(NetVyrobaServerCommands.ButtonTest_S3).Success);
        }
    }
}
