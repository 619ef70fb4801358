// Stand-in for the NetVyroba production server that commands the robot (its client is
// 003_Testovani/src/NetVyrobaServer.cs, the replies are parsed by NetVyrobaServerRespose.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NetVyrobaService
{
    /// <summary>
    /// TCP server, one text line per message. A tester sends "IDENTIFY:&lt;instance&gt;" and gets
    /// "IDENTIFIED:&lt;instance&gt;|SESSION:&lt;id&gt;" and the server state; then it sends commands, either bare or as
    /// "CMD|&lt;session&gt;|&lt;command id&gt;|&lt;valid ms&gt;|&lt;command&gt;", and gets one reply line each from the robot.
    /// While the server is paused, commands wait; one that outlived its validity is checked with the tester
    /// (CHECK_CURRENT) before it runs. A reply that could not be delivered because the link dropped goes to the
    /// tester's next connection as PENDING_RESULT.
    /// </summary>
    public class Server
    {
        readonly TcpListener listener;
        readonly object sync = new object();
        readonly List<Connection> connections = new List<Connection>();
        readonly Dictionary<string, Connection> current = new Dictionary<string, Connection>();
        readonly Dictionary<string, string> pending = new Dictionary<string, string>();
        readonly ManualResetEvent running = new ManualResetEvent(true);
        string pauseReason;

        public Robot Robot { get; private set; }
        public Action<string> Log { get; set; }
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public Server(string address, int port, Robot robot)
        {
            listener = new TcpListener(IPAddress.Parse(address), port);
            Robot = robot;
        }

        public void Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            DropAll();
        }

        /// <summary> Pauses the issuing of commands and tells every tester. </summary>
        public void Pause(string reason)
        {
            lock (sync)
            {
                pauseReason = reason;
                running.Reset();
                foreach (Connection c in connections) if (c.Session != null) c.Send(State());
            }
        }

        public void Resume()
        {
            lock (sync)
            {
                pauseReason = null;
                running.Set();
                foreach (Connection c in connections) if (c.Session != null) c.Send(State());
            }
        }

        /// <summary> Closes every connection, as a lost network would. </summary>
        public void DropAll()
        {
            lock (sync)
            {
                foreach (Connection c in connections.ToArray()) c.Close();
            }
        }

        string State()
        {
            return pauseReason == null ? "SERVER_STATE|RUNNING" : "SERVER_STATE|PAUSED|" + pauseReason;
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }   // listener stopped
                Connection c = new Connection(client, this);
                lock (sync) connections.Add(c);
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }

        void Serve(Connection c)
        {
            Log?.Invoke("Připojen " + c.Remote);
            try
            {
                string line;
                while ((line = c.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0) continue;
                    Log?.Invoke(c.Remote + " << " + line);
                    if (line.StartsWith("IDENTIFY:", StringComparison.OrdinalIgnoreCase))
                        Identify(c, line.Substring("IDENTIFY:".Length).Trim());
                    else if (line.StartsWith("CURRENT|", StringComparison.OrdinalIgnoreCase))
                        continue;   // answer to a check that is no longer awaited
                    else
                        Command(c, line);
                }
            }
            catch (Exception) { }
            finally
            {
                c.Close();
                lock (sync)
                {
                    connections.Remove(c);
                    if (c.Instance != null && current.TryGetValue(c.Instance, out Connection now) && now == c)
                        current.Remove(c.Instance);
                }
                Log?.Invoke("Odpojen " + c.Remote);
            }
        }

        void Identify(Connection c, string instance)
        {
            lock (sync)
            {
                c.Instance = instance;
                c.Session = Guid.NewGuid().ToString("N");
                current[instance] = c;
                c.Send("IDENTIFIED:" + instance + "|SESSION:" + c.Session);
                c.Send(State());
                if (pending.TryGetValue(instance, out string result) && c.Send("PENDING_RESULT|" + result))
                    pending.Remove(instance);
            }
        }

        void Command(Connection c, string line)
        {
            if (c.Session == null)
            {
                c.Send("ERROR|IDENTIFY|Tester není identifikován (IDENTIFY)");
                return;
            }
            string command = line, commandId = null;
            int validMs = 0;
            DateTime received = DateTime.Now;
            if (line.StartsWith("CMD|", StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = line.Split(new[] { '|' }, 5);
                if (parts.Length < 5 || parts[2].Length == 0 || parts[4].Length == 0)
                {
                    c.Send("ERROR|CMD|Neplatná obálka příkazu: " + line);
                    return;
                }
                if (parts[1] != c.Session)
                {
                    c.Send("ERROR|SESSION|Neplatná session " + parts[1]);
                    return;
                }
                if (!int.TryParse(parts[3], out validMs) || validMs <= 0)
                {
                    c.Send("ERROR|CMD|Neplatná doba platnosti " + parts[3]);
                    return;
                }
                commandId = parts[2];
                command = parts[4];
            }

            // Commands wait while the server is paused; the link may drop meanwhile.
            while (!running.WaitOne(200))
                if (c.Closed) return;

            if (commandId != null && (DateTime.Now - received).TotalMilliseconds > validMs)
            {
                c.Send("CHECK_CURRENT|" + commandId + "|" + command);
                string answer;
                do answer = c.ReadLine();
                while (answer != null && !answer.StartsWith("CURRENT|" + commandId + "|", StringComparison.OrdinalIgnoreCase));
                if (answer == null) return;
                Log?.Invoke(c.Remote + " << " + answer);
                if (!answer.Split('|')[2].Trim().Equals("OK", StringComparison.OrdinalIgnoreCase))
                {
                    c.Send("ERROR|CHECK|Příkaz " + command + " už není aktuální");
                    return;
                }
            }

            string result;
            lock (Robot) result = Robot.Execute(command);
            Deliver(c, result);
        }

        /// <summary> A reply the dropped link could not carry goes to the tester's newer connection or waits for it. </summary>
        void Deliver(Connection c, string result)
        {
            lock (sync)
            {
                if (c.Send(result)) return;
                if (current.TryGetValue(c.Instance, out Connection now) && now != c && now.Send("PENDING_RESULT|" + result)) return;
                pending[c.Instance] = result;
                Log?.Invoke("Odpověď pro " + c.Instance + " čeká na jeho další připojení: " + result);
            }
        }

        class Connection
        {
            readonly TcpClient client;
            readonly StreamReader reader;
            readonly Stream stream;
            readonly Server server;
            public string Instance, Session, Remote;
            public volatile bool Closed;

            public Connection(TcpClient client, Server server)
            {
                this.client = client;
                this.server = server;
                stream = client.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                Remote = client.Client.RemoteEndPoint.ToString();
            }

            public string ReadLine()
            {
                try { return Closed ? null : reader.ReadLine(); }
                catch (Exception) { return null; }
            }

            public bool Send(string line)
            {
                if (Closed) return false;
                try
                {
                    byte[] data = Encoding.UTF8.GetBytes(line + "\n");
                    lock (this) stream.Write(data, 0, data.Length);
                    server.Log?.Invoke(Remote + " >> " + line);
                    return true;
                }
                catch (Exception)
                {
                    Close();
                    return false;
                }
            }

            public void Close()
            {
                Closed = true;
                try { client.Close(); } catch (Exception) { }
            }
        }
    }
}
