// Stand-in for the GNU debugger of Atollic TrueSTUDIO (arm-atollic-eabi-gdb.exe) as 003_Testovani JLink.cs
// (GdbClient) and GPIO.cs run it: a command batch on stdin, ended by closing stdin.
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;

namespace StandIn
{
    /// <summary>
    /// Runs "target remote host:port" (connects to the GDB server) and "monitor &lt;command&gt;" (hands the
    /// command to the server and prints its answer); at the end of stdin (or "quit") it detaches and ends.
    /// </summary>
    static class Program
    {
        static int Main()
        {
            TcpClient client = null;
            Stream s = null;
            int errors = 0;
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                try
                {
                    if (line.StartsWith("target remote "))
                    {
                        string target = line.Substring("target remote ".Length).Trim();
                        int colon = target.LastIndexOf(':');
                        int port;
                        if (colon < 0 || !int.TryParse(target.Substring(colon + 1), out port))
                            throw new Exception(target + ": Invalid argument.");
                        Console.WriteLine("Remote debugging using " + target);
                        // As GDB does (tcp auto-retry, connect-timeout 15 s), a refused connection is retried: the
                        // server may still be starting.
                        DateTime until = DateTime.Now.AddSeconds(15);
                        while (client == null)
                            try { client = new TcpClient(target.Substring(0, colon), port); }
                            catch (SocketException)
                            {
                                if (DateTime.Now > until) throw new Exception(target + ": Connection refused.");
                                Thread.Sleep(100);
                            }
                        s = client.GetStream();
                    }
                    else if (line.StartsWith("monitor "))
                    {
                        if (s == null) throw new Exception("\"monitor\" command not supported by this target.");
                        Rsp.Send(s, "qRcmd," + Rsp.ToHex(line.Substring("monitor ".Length)));
                        string reply;
                        while ((reply = Rsp.Receive(s)) != null && reply.StartsWith("O") && reply != "OK")
                            Console.Write(Rsp.FromHex(reply.Substring(1)));
                        if (reply == null) throw new Exception("Remote connection closed");
                        if (reply != "OK") throw new Exception("Protocol error with Rcmd");
                    }
                    else throw new Exception("Undefined command: \"" + line + "\".");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    errors++;
                }
            }
            if (s != null)
            {
                try { Rsp.Send(s, "D"); Rsp.Receive(s); } catch (IOException) { }
                client.Close();
            }
            return errors == 0 ? 0 : 1;
        }
    }
}
