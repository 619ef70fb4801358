/*
Testovani - NetVyrobaServer.cs
Project Testovani 

DESCRIPTION:
TCP/IP client that connects to NetVyroba service and sends production commands
Automatically reconnects when connection is lost
*/

using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;

using Ciselniky;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace Testovani
{
    /// <summary>
    /// Keeps one TCP session to the NetVyroba service and runs three kinds of thread against it. A
    /// background receive thread turns incoming lines into state changes and events, or hands them
    /// over as the reply to the pending command. Callers send one command at a time and block until
    /// the reply arrives. After an unexpected loss, a background reconnect thread retries the
    /// connection. Shared state is guarded by four locks, and callers never need to take them
    /// themselves.
    /// </summary>
    public class NetVyrobaServer
    {
        private string serverAddress;
        private int serverPort;
        private TcpClient tcpClient;
        private NetworkStream stream;
        /// <summary>
        /// Set true only after a successful connect and cleared first thing on disconnect.
        /// MarkDisconnected uses it as a once-only guard, so teardown, the log entry and the events
        /// run once per lost session.
        /// </summary>
        private volatile bool connectionActive;
        private Thread receiveThread;
        private Thread reconnectThread;
        private string lastResponse;
        /// <summary>
        /// Signalled by the receive thread when a line arrives that is not a control message.
        /// SendCommand resets it before writing, so a reply that arrived earlier cannot be taken
        /// for the new one.
        /// </summary>
        private AutoResetEvent responseEvent = new AutoResetEvent(false);
        /// <summary>
        /// Signalled when the server answers IDENTIFIED. ConnectInternal and SendCommand wait on it
        /// for at most 2 s and then carry on either way.
        /// </summary>
        private AutoResetEvent identificationEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set on every SERVER_STATE line and on disconnect. It wakes
        /// WaitForResponseRespectingPause so that loop can re-check serverPaused.
        /// </summary>
        private AutoResetEvent serverStateChangedEvent = new AutoResetEvent(false);
        /// <summary>
        /// Guards lastResponse together with the resetting and setting of responseEvent.
        /// </summary>
        private object responseLock = new object();
        /// <summary>
        /// Serializes connect, disconnect and liveness checks. The reconnect thread and SendCommand
        /// both take it before calling ConnectInternal.
        /// </summary>
        private object connectionLock = new object();
        private object commandLock = new object(); // Lock pro seriovou komunikaci - jen jeden příkaz v daném čase
        /// <summary>
        /// Control messages written by the receive thread share the stream with commands written by
        /// callers. This lock keeps their bytes from interleaving.
        /// </summary>
        private object writeLock = new object();   // Lock pro zapis do streamu

        // Stav pozastaveni ze serveru
        private volatile bool serverPaused;
        /// <summary>
        /// Only holds a value while the server reports PAUSED. It is null when the server is
        /// running or the client is disconnected.
        /// </summary>
        private string serverPauseReason;

        public event Action<string> OnLog; // Log events
        public event Action OnConnected; // Connection established
        public event Action<string> OnDisconnected; // Connection lost
        public event Action<int> OnReconnecting; // Trying to reconnect
        public event Action<bool, string> OnServerStateChanged; // (isPaused, reason)

        public string InstanceId { get; private set; }
        public string SessionId { get; private set; }
        public DateTime? ConnectedAt { get; private set; }
        public DateTime? DisconnectedAt { get; private set; }
        /// <summary>
        /// Counts each transition from connected to disconnected, whether it was requested or
        /// caused by a lost connection.
        /// </summary>
        public int DisconnectCount { get; private set; }

        /// <summary>
        /// Called on the receive thread with the check id and the command text from a CHECK_CURRENT
        /// message. It must return true for the client to answer OK. When it is null or throws, the
        /// answer is NOK.
        /// </summary>
        public Func<string, string, bool> CurrentCommandValidator { get; set; }

        /// <summary>True pokud je server právě označen jako pozastavený.</summary>
        public bool IsServerPaused { get { return serverPaused; } }

        /// <summary>Aktuální důvod pozastavení (null pokud běží).</summary>
        public string ServerPauseReason { get { return serverPauseReason; } }
        
        // Default timeout for waiting command responses while server is not paused.
        private const int DEFAULT_TIMEOUT_MS = 600000; // 10 minut
        /// <summary>
        /// Sent as the third field of each CMD envelope.
        /// </summary>
        private const int DEFAULT_COMMAND_VALID_MS = 10000;

        // Reconnect settings
        public bool AutoReconnect { get; set; }
        public int ReconnectDelayMs { get; set; }
        public int MaxReconnectAttempts { get; set; }
        /// <summary>
        /// Set by each successful connect and cleared by a requested disconnect or by
        /// StopReconnect. ReconnectLoop exits once it is false.
        /// </summary>
        private bool shouldReconnect;
        private int reconnectAttempts;

        // Configured address
        public static string ConfiguredAddress { get; set; }
        public static int ConfiguredPort { get; set; }
        public static bool ConfigExists { get; set; }

        /// <summary>
        /// Konstruktor s adresou a portem
        /// </summary>
        /// <param name="address">IP adresa serveru NetVyroba</param>
        /// <param name="port">TCP port</param>
        public NetVyrobaServer(string address, int port) : this(address, port, null)
        {
        }

        /// <summary>
        /// Konstruktor s adresou, portem a instance ID
        /// </summary>
        /// <param name="address">IP adresa serveru NetVyroba</param>
        /// <param name="port">TCP port</param>
        /// <param name="instanceId">Jedinečný identifikátor testeru (výrobní číslo nebo VIN)</param>
        public NetVyrobaServer(string address, int port, string instanceId)
        {
            serverAddress = address;
            serverPort = port;
            // The id is chosen in this order: the caller's value, then the configured production
            // number if it is non-zero, then the configured serial number. Failing all of these it
            // becomes "address:port_" followed by the first 8 characters of a new GUID, so that
            // form changes on every construction.
            if (string.IsNullOrEmpty(instanceId))
            {
                // Pokud není instance ID zadáno, pokusíme se vygenerovat z VyrCislo nebo VIN z konfigurace
                if (Tester.TesterPPZ148.ConfiguredVyrCislo.HasValue && Tester.TesterPPZ148.ConfiguredVyrCislo.Value != 0)
                {
                    InstanceId = string.Format("Tester_{0}", Tester.TesterPPZ148.ConfiguredVyrCislo.Value);
                }
                else if (!string.IsNullOrEmpty(Tester.TesterPPZ148.ConfiguredSerialNumber))
                {
                    InstanceId = "Tester_" + Tester.TesterPPZ148.ConfiguredSerialNumber;
                }
                else
                {
                    // Fallback: použijeme IP:port a náhodné číslo
                    InstanceId = string.Format("{0}:{1}_{2}", address, port, Guid.NewGuid().ToString().Substring(0, 8));
                }
            }
            else
            {
                InstanceId = instanceId;
            }
            DisconnectCount = 0;
            
            // Default reconnect settings
            AutoReconnect = true;
            ReconnectDelayMs = 2000;
            // Any value of 0 or less makes ReconnectLoop retry without limit.
            MaxReconnectAttempts = 0; // 0 = infinity
            shouldReconnect = false;
            reconnectAttempts = 0;
        }

        /// <summary>
        /// Připojí se k NetVyroba serveru
        /// </summary>
        /// <param name="timeoutMs">Timeout pro připojení v ms (výchozí 5s)</param>
        public bool Connect(int timeoutMs = 5000)
        {
            lock (connectionLock)
            {
                // ReconnectLoop also reaches this method through Connect, so the shared lock stops
                // a manual connect and an automatic reconnect from building two sockets at once.
                return ConnectInternal(timeoutMs);
            }
        }

        private bool ConnectInternal(int timeoutMs)
        {
            // Pokud uz jsme pripojeni, nemusime se pripojovat
            if (IsConnectionAlive())
                return true;

            connectionActive = false;
            // Whatever half-open socket is left from a previous session is released before a new
            // one is created.
            CloseTransport();

            try
            {
                tcpClient = new TcpClient();
                var result = tcpClient.BeginConnect(serverAddress, serverPort, null, null);
                // BeginConnect with a wait handle bounds the connect time, which a plain Connect
                // call does not allow.
                var success = result.AsyncWaitHandle.WaitOne(timeoutMs);

                if (!success)
                {
                    tcpClient.Close();
                    LogConnectionEvent("Připojení selhalo - timeout", false);
                    return false;
                }

                tcpClient.EndConnect(result);
                stream = tcpClient.GetStream();
                connectionActive = true;
                SessionId = null;
                ConnectedAt = DateTime.Now;
                shouldReconnect = true;
                reconnectAttempts = 0;
                // Defaultni stav je "pozastaveno", dokud server explicitne nepotvrdi SERVER_STATE|RUNNING
                serverPaused = true;
                serverPauseReason = "Čekám na potvrzení stavu serveru…";
                // Clears any wake-up left from the previous session.
                serverStateChangedEvent.Reset();

                // Vlakno pro prijem dat
                receiveThread = new Thread(ReceiveData);
                // As a background thread it does not keep the process alive at exit.
                receiveThread.IsBackground = true;
                receiveThread.Start();

                // Identifikace instance
                SendIdentification();
                // The receive thread must already be running here, because it is the one that sets
                // identificationEvent. If no IDENTIFIED reply comes in time, the connect still
                // counts as successful and SessionId stays null until one arrives.
                identificationEvent.WaitOne(Math.Min(timeoutMs, 2000));

                LogConnectionEvent("Připojeno", true);
                OnConnected?.Invoke();
                return true;
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("Chyba připojení: " + ex.Message);
                LogConnectionEvent("Chyba připojení: " + ex.Message, false);
                return false;
            }
        }

        private void SendIdentification()
        {
            try
            {
                identificationEvent.Reset();
                // Newline-terminated like every other message in both directions, because the
                // server side splits its input on line breaks too.
                byte[] identMsg = Encoding.UTF8.GetBytes("IDENTIFY:" + InstanceId + "\n");
                lock (writeLock)
                {
                    stream.Write(identMsg, 0, identMsg.Length);
                    stream.Flush();
                }
                OnLog?.Invoke("Odeslána identifikace: " + InstanceId);
            }
            catch (Exception ex)
            {
                // A failed write is only logged here. The receive loop will then detect the dead
                // socket and trigger the disconnect path.
                OnLog?.Invoke("Chyba při odesílání identifikace: " + ex.Message);
            }
        }

        /// <summary>
        /// Odpojí se od serveru
        /// </summary>
        public void Disconnect()
        {
            // A requested disconnect also clears shouldReconnect, so no reconnect thread is
            // started.
            Disconnect(false);
        }

        private void Disconnect(bool allowReconnect)
        {
            MarkDisconnected(allowReconnect, "Odpojeno");
        }

        /// <summary>
        /// Callers other than MarkDisconnected and ReconnectLoop hold connectionLock when they call
        /// this, because the fields it reads are swapped by ConnectInternal and CloseTransport.
        /// </summary>
        private bool IsConnectionAlive()
        {
            if (!connectionActive)
                return false;

            try
            {
                if (tcpClient == null || stream == null || !tcpClient.Connected)
                    return false;

                Socket socket = tcpClient.Client;
                if (socket == null)
                    return false;

                // Poll reports readable both when data is waiting and when the peer has closed.
                // Readable with zero bytes available means the peer has closed, so this check
                // returns false. It returns true when Poll is not readable or when bytes are
                // waiting.
                bool readyForRead = socket.Poll(1000, SelectMode.SelectRead);
                bool noData = socket.Available > 0;
                return !readyForRead || noData;
            }
            catch
            {
                return false;
            }
        }

        private void MarkDisconnected(bool allowReconnect, string reason)
        {
            bool shouldStartReconnect = false;

            lock (connectionLock)
            {
                // Both the receive thread's finally block and an explicit Disconnect end up here.
                // Only the first caller in a session does the work.
                if (!connectionActive)
                    return;

                connectionActive = false;
                SessionId = null;
                DisconnectedAt = DateTime.Now;
                DisconnectCount++;
                // Pri odpojeni uz neni co cekat na SERVER_STATE – uvolni pending wait
                if (serverPaused)
                {
                    // A command waiting out a pause would otherwise block forever, because the
                    // paused branch of the wait has no timeout.
                    serverPaused = false;
                    serverPauseReason = null;
                    serverStateChangedEvent.Set();
                }

                if (!allowReconnect)
                {
                    shouldReconnect = false;
                }

                CloseTransport();

                // For example, connecting at 10:00:00.0 and losing the link at 10:00:12.5 logs
                // "Ztráta spojení (trvání spojení: 12.5s)".
                var duration = ConnectedAt.HasValue ? (DisconnectedAt.Value - ConnectedAt.Value) : (TimeSpan?)null;
                string logMessage = duration.HasValue ? string.Format("{0} (trvání spojení: {1:F1}s)", reason, duration.Value.TotalSeconds) : reason;

                LogConnectionEvent(logMessage, false);
                OnDisconnected?.Invoke(logMessage);
                shouldStartReconnect = allowReconnect && AutoReconnect && shouldReconnect;
            }

            if (shouldStartReconnect)
            {
                // Started outside connectionLock, because ReconnectLoop calls Connect, which takes
                // that lock again.
                StartReconnect();
            }
        }

        private void CloseTransport()
        {
            try
            {
                // Close can throw on a socket that is already broken. Nulling the fields in
                // finally still marks the transport as gone for IsConnectionAlive and
                // ConnectInternal.
                try { stream?.Close(); tcpClient?.Close(); } catch { }
            }
            finally
            {
                stream = null;
                tcpClient = null;
            }
        }

        private void ReceiveData()
        {
            var buffer = new byte[4096];
            var sb = new StringBuilder();

            try
            {
                // The loop polls DataAvailable with 50 ms sleeps instead of blocking in Read, so
                // the liveness check runs between reads.
                while (IsConnectionAlive())
                {
                    if (stream.DataAvailable)
                    {
                        int bytesRead = stream.Read(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            // Server closed connection gracefully
                            break;
                        }

                        string chunk = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                        sb.Append(chunk);

                        // The StringBuilder holds only the unfinished tail of the previous chunk,
                        // so each message is parsed exactly once.
                        string data = sb.ToString();
                        
                        // Zpracujeme kompletní zprávy (oddělené \n nebo \r\n)
                        var lines = data.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        
                        // Zpracujeme vše kromě posledního (může se ještě doplnit)
                        if (data.EndsWith("\n") || data.EndsWith("\r"))
                        {
                            // Všechny zprávy jsou kompletní
                            foreach (var line in lines)
                            {
                                ProcessResponse(line.Trim());
                            }
                            sb.Clear();
                        }
                        else
                        {
                            // Poslední zpráva nemusí být kompletní, ponecháme ji v bufferu
                            for (int i = 0; i < lines.Length - 1; i++)
                            {
                                ProcessResponse(lines[i].Trim());
                            }
                            sb.Clear();
                            // For example, with the buffer holding "ACK\nSERV", "ACK" is processed
                            // and "SERV" is kept until its line end arrives. Because empty entries
                            // are removed, a chunk that ends in "\r" before its "\n" still counts
                            // as complete.
                            sb.Append(lines[lines.Length - 1]);
                        }
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (IOException ioEx)
            {
                // Socket was closed or connection lost
                LogConnectionEvent("Ztráta spojení - IOException: " + ioEx.Message, false);
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("Chyba příjmu: " + ex.Message);
                LogConnectionEvent("Chyba příjmu: " + ex.Message, false);
            }
            finally
            {
                // The call passes allowReconnect true, so a dropped link starts the reconnect loop
                // when AutoReconnect is on. After a requested disconnect, connectionActive is
                // already false and this call does nothing.
                MarkDisconnected(true, "Ztráta spojení");
            }
        }

        private void StartReconnect()
        {
            // Only one reconnect thread runs at a time. A second loss during reconnection reuses
            // the running loop.
            if (reconnectThread != null && reconnectThread.IsAlive)
                return; // Reconnect thread už běží

            reconnectThread = new Thread(ReconnectLoop);
            reconnectThread.IsBackground = true;
            reconnectThread.Start();
        }

        private void ReconnectLoop()
        {
            reconnectAttempts = 0;

            while (shouldReconnect && !IsConnectionAlive())
            {
                reconnectAttempts++;

                // Check max attempts
                if (MaxReconnectAttempts > 0 && reconnectAttempts > MaxReconnectAttempts)
                {
                    OnLog?.Invoke(string.Format("[{0}] Dosažen maximální počet pokusů o reconnect ({1})", InstanceId, MaxReconnectAttempts));
                    LogConnectionEvent(string.Format("Reconnect neúspěšný - dosažen max. počet pokusů ({0})", MaxReconnectAttempts), false);
                    break;
                }

                OnLog?.Invoke(string.Format("[{0}] Pokus o znovupřipojení #{1}...", InstanceId, reconnectAttempts));
                OnReconnecting?.Invoke(reconnectAttempts);

                // Connect resets reconnectAttempts to 0 on success, so the count in the success
                // messages below is read after that reset.
                bool success = Connect(5000);

                if (success)
                {
                    OnLog?.Invoke(string.Format("[{0}] Znovupřipojení úspěšné po {1} pokusech", InstanceId, reconnectAttempts));
                    LogConnectionEvent(string.Format("Reconnect úspěšný po {0} pokusech", reconnectAttempts), true);
                    break;
                }

                // Wait before next attempt
                if (shouldReconnect && !IsConnectionAlive())
                {
                    Thread.Sleep(ReconnectDelayMs);
                }
            }
        }

        /// <summary>
        /// Runs on the receive thread. It routes each complete line either to a control handler or
        /// to the reply slot that SendCommand waits on.
        /// </summary>
        private void ProcessResponse(string response)
        {
            if (string.IsNullOrEmpty(response))
                return;

            OnLog?.Invoke("<< " + response);

            if (response.StartsWith("IDENTIFIED:", StringComparison.OrdinalIgnoreCase))
            {
                UpdateSessionFromIdentification(response);
                // Index 11 is the length of "IDENTIFIED:", so only the text after the prefix is
                // logged.
                OnLog?.Invoke("Identifikace potvrzena serverem: " + response.Substring(11).Trim());
                identificationEvent.Set();
            }
            else if (response.StartsWith("CHECK_CURRENT|", StringComparison.OrdinalIgnoreCase))
            {
                HandleCurrentCheck(response);
            }
            else if (response.StartsWith("SERVER_STATE|", StringComparison.OrdinalIgnoreCase))
            {
                HandleServerState(response);
            }
            else if (response.Equals("ACK", StringComparison.OrdinalIgnoreCase))
            {
                lock (responseLock)
                {
                    lastResponse = response;
                    responseEvent.Set();
                }
            }
            else
            {
                // Every line that is not a control message becomes the reply to the pending
                // command. When no command is waiting, the value stays until the next SendCommand
                // clears it.
                lock (responseLock)
                {
                    lastResponse = response;
                    responseEvent.Set();
                }
            }
        }

        /// <summary>
        /// For example, "IDENTIFIED:Tester_7|SESSION:abc" sets SessionId to "abc". Without a
        /// SESSION: field, SessionId keeps its previous value, and commands go out without an
        /// envelope.
        /// </summary>
        private void UpdateSessionFromIdentification(string response)
        {
            var parts = response.Split('|');
            foreach (string part in parts)
            {
                if (part.StartsWith("SESSION:", StringComparison.OrdinalIgnoreCase))
                {
                    SessionId = part.Substring("SESSION:".Length).Trim();
                    OnLog?.Invoke("Session nastavena: " + SessionId);
                    break;
                }
            }
        }

        private void HandleCurrentCheck(string response)
        {
            // The split is limited to three parts, so the command text may itself contain '|'. For
            // example, "CHECK_CURRENT|42|SET|A" gives id "42" and command "SET|A", answered with
            // "CURRENT|42|OK" or "CURRENT|42|NOK|Command is not current".
            var parts = response.Split(new[] { '|' }, 3);
            if (parts.Length < 3)
                return;

            string checkId = parts[1];
            string command = parts[2];
            bool isCurrent = false;

            try
            {
                isCurrent = CurrentCommandValidator != null && CurrentCommandValidator(checkId, command);
            }
            catch (Exception ex)
            {
                OnLog?.Invoke("Chyba kontroly aktuálnosti příkazu '" + command + "': " + ex.Message);
                isCurrent = false;
            }

            SendControlMessage(isCurrent
                ? "CURRENT|" + checkId + "|OK"
                : "CURRENT|" + checkId + "|NOK|Command is not current");
        }

        private void SendControlMessage(string message)
        {
            try
            {
                byte[] msg = Encoding.UTF8.GetBytes(message + "\n");
                lock (writeLock)
                {
                    stream.Write(msg, 0, msg.Length);
                    stream.Flush();
                }

                OnLog?.Invoke(">> " + message);
            }
            catch (Exception ex)
            {
                // When the stream is null or broken, the reply is dropped and only a log line
                // records it.
                OnLog?.Invoke("Chyba při odesílání řídicí zprávy: " + ex.Message);
            }
        }

        private void HandleServerState(string response)
        {
            // Format: "SERVER_STATE|PAUSED|<reason>" nebo "SERVER_STATE|RUNNING"
            var parts = response.Split(new[] { '|' }, 3);
            if (parts.Length < 2) return;

            // Any state word other than PAUSED counts as running. A reason is kept only for
            // PAUSED, so "SERVER_STATE|RUNNING|x" gives a null reason.
            bool isPaused = parts[1].Equals("PAUSED", StringComparison.OrdinalIgnoreCase);
            string reason = isPaused && parts.Length >= 3 ? parts[2] : null;

            bool changed = serverPaused != isPaused || !string.Equals(serverPauseReason, reason, StringComparison.Ordinal);
            serverPaused = isPaused;
            serverPauseReason = reason;

            if (isPaused) OnLog?.Invoke("[Server] POZASTAVENO: " + reason);
            else OnLog?.Invoke("[Server] BĚžÍ – pokračuje vydávání příkazů.");

            // Pro probuzeni WaitHandle pri zmene stavu
            serverStateChangedEvent.Set();

            // The event is set on every message, but handlers only hear about real changes in the
            // paused flag or the reason. A handler that throws is logged and does not break the
            // receive loop.
            if (changed)
            {
                try { OnServerStateChanged?.Invoke(isPaused, reason); }
                catch (Exception ex) { OnLog?.Invoke("Chyba v OnServerStateChanged handleru: " + ex.Message); }
            }
        }

        /// <summary>
        /// Odešle příkaz na server a počká na odpověď.
        /// Pokud server sdělí že je pozastaven, timeout se pozastaví (Wait bez time-limitu
        /// dokud server nedá vědět SERVER_STATE|RUNNING nebo se spojení neztratí).
        /// </summary>
        /// <param name="command">Příkaz</param>
        /// <param name="timeoutMs">Timeout v ms pro neparušenou část (ve výchozím 600 000 ms = 10 min)</param>
        public NetVyrobaServerRespose SendCommand(NetVyrobaServerCommands command, int timeoutMs = DEFAULT_TIMEOUT_MS)
        {
            return SendCommand(command.ToString(), timeoutMs);
        }



        /// <summary>
        /// Connects inline when needed, sends the command, and blocks until a reply, a timeout or
        /// an exception. Failures come back as an unsuccessful response object, not as exceptions.
        /// commandLock allows only one command in flight, since replies are not matched to
        /// commands.
        /// </summary>
        public NetVyrobaServerRespose SendCommand(string command, int timeoutMs = DEFAULT_TIMEOUT_MS)
        {
            lock (commandLock)
            {
                if (!IsConnectionAlive())
                {
                    OnLog?.Invoke("[" + InstanceId + "] Není připojeno – pokus o reconnect před příkazem '" + command + "'...");
                    bool reconnected;
                    // Liveness is checked again inside the lock, because the reconnect thread may
                    // have connected in the meantime.
                    lock (connectionLock) { reconnected = IsConnectionAlive() || ConnectInternal(5000); }
                    if (!reconnected)
                    {
                        return new NetVyrobaServerRespose() { Success = false, ErrorMessage = "Není připojeno (reconnect selhal)", InstanceId = InstanceId };
                    }
                    OnLog?.Invoke("[" + InstanceId + "] Reconnect před příkazem úspěšný.");
                }

                try
                {
                    lock (responseLock)
                    {
                        lastResponse = null;
                        responseEvent.Reset();
                    }

                    if (string.IsNullOrEmpty(SessionId))
                    {
                        // Posledni pokus o identifikaci pred odeslanim prikazu.
                        identificationEvent.WaitOne(2000);
                    }

                    string envelope = CreateCommandEnvelope(command);
                    byte[] data = Encoding.UTF8.GetBytes(envelope + "\n");
                    lock (writeLock)
                    {
                        // The stream may be null here if the link dropped after the check above.
                        // The resulting exception becomes an unsuccessful response.
                        stream.Write(data, 0, data.Length);
                        stream.Flush();
                    }

                    OnLog?.Invoke(">> " + envelope);

                    bool gotResponse = WaitForResponseRespectingPause(timeoutMs);

                    lock (responseLock)
                    {
                        if (gotResponse && lastResponse != null)
                        {
                            OnLog?.Invoke("<< " + lastResponse);
                            return new NetVyrobaServerRespose(lastResponse, InstanceId);
                        }
                        // The error text says whether the wait ended while the server was still
                        // marked paused.
                        return new NetVyrobaServerRespose() { Success = false, ErrorMessage = (serverPaused ? "Timeout (server pozastaven)" : "Timeout"), InstanceId = InstanceId };
                    }
                }
                catch (Exception ex)
                {
                    return new NetVyrobaServerRespose() { Success = false, ErrorMessage = ex.Message, InstanceId = InstanceId };
                }
            }
        }

        private string CreateCommandEnvelope(string command)
        {
            // Before identification the command goes out bare. After it, the command goes out as
            // "CMD|session|32-hex-digit id|10000|command", with a new id for every send.
            if (string.IsNullOrEmpty(SessionId))
                return command;

            string commandId = Guid.NewGuid().ToString("N");
            return string.Format("CMD|{0}|{1}|{2}|{3}", SessionId, commandId, DEFAULT_COMMAND_VALID_MS, command);
        }

        /// <summary>
        /// Returns true as soon as a reply is signalled and false once the unpaused time runs out.
        /// Time spent paused does not count. For example, with 600000 ms and a 30 s pause in
        /// between, the deadline moves 30 s later.
        /// </summary>
        private bool WaitForResponseRespectingPause(int timeoutMs)
        {
            // Clears state changes from before this command, so only changes that happen during
            // the wait wake the loop.
            serverStateChangedEvent.Reset();
            var handles = new WaitHandle[] { responseEvent, serverStateChangedEvent };
            var endAt = DateTime.Now.AddMilliseconds(timeoutMs);
            DateTime? pausedSince = null;

            while (true)
            {
                if (serverPaused)
                {
                    // Pozastaveno: nikdy nekončíme time-outem, dokud neobdržíme
                    // SERVER_STATE|RUNNING nebo response do responseEvent.
                    if (!pausedSince.HasValue)
                        pausedSince = DateTime.Now;
                    // No timeout is used here: a paused wait ends only on a reply, a SERVER_STATE
                    // message or a disconnect, which clears the pause and sets the event.
                    int idx = WaitHandle.WaitAny(handles);
                    if (idx == 0) return true; // response od serveru prijato (neomezeno dlouho)
                    // serverStateChanged; pokud jsme stále paused, opakujeme čekání
                    if (!serverPaused && pausedSince.HasValue)
                    {
                        // Pozastaveni skončilo – posuň deadline o délku pozastavení,
                        // aby se doba zastavení nezapočítala do celkového timeoutu prikazu
                        var pauseDuration = DateTime.Now - pausedSince.Value;
                        endAt = endAt.Add(pauseDuration);
                        pausedSince = null;
                    }
                    // jinak pokracujeme dal v cyklu (znovu kontrola serverPaused)
                    continue;
                }

                int remaining = (int)(endAt - DateTime.Now).TotalMilliseconds;
                if (remaining <= 0) return false;

                // Capped at 1 s so a missed state change is noticed within a second. For example,
                // with 2500 ms left the waits are 1000, 1000 and then about 500 ms.
                int waitMs = Math.Min(remaining, 1000); // probrani každou vteřinu, abychom zachytili změnu stavu serveru
                int idx2 = WaitHandle.WaitAny(handles, waitMs);
                if (idx2 == 0) return true; // response prijato
                // serverStateChanged; vratime se do cyklu, kde se zkontroluje serverPaused
            }
        }

        private void LogConnectionEvent(string eventDescription, bool isConnection)
        {
            try
            {
                // The log directory sits next to the application and is created on first use. Each
                // day gets its own file, and I/O errors are ignored so logging never breaks the
                // connection logic.
                string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                if (!Directory.Exists(logDir))
                    Directory.CreateDirectory(logDir);

                // Each event takes a header line with the time, instance, direction and endpoint,
                // then an indented line with the description.
                string logFile = Path.Combine(logDir, string.Format("NetVyroba_{0:yyyy-MM-dd}.log", DateTime.Now));
                string logLine = string.Format("[{0:yyyy-MM-dd HH:mm:ss.fff}] [{1}] {2} - {3}:{4}{5}", 
                    DateTime.Now, 
                    InstanceId,
                    isConnection ? "CONNECT" : "DISCONNECT", 
                    serverAddress, 
                    serverPort,
                    Environment.NewLine + "  " + eventDescription + Environment.NewLine);
                
                File.AppendAllText(logFile, logLine);
            }
            catch
            {
            }
        }

        public bool IsConnected()
        {
            lock (connectionLock)
            {
                return IsConnectionAlive();
            }
        }

        public string GetServerAddress()
        {
            return serverAddress;
        }

        public int GetServerPort()
        {
            return serverPort;
        }

        public string GetConnectionInfo()
        {
            lock (connectionLock)
            {
                var info = new StringBuilder();
                info.AppendFormat("Instance: {0}", InstanceId).AppendLine();
                info.AppendFormat("Session: {0}", SessionId ?? "-").AppendLine();
                info.AppendFormat("Adresa: {0}:{1}", serverAddress, serverPort).AppendLine();
                info.AppendFormat("Stav: {0}", IsConnectionAlive() ? "Připojeno" : "Odpojeno").AppendLine();
                if (ConnectedAt.HasValue)
                    info.AppendFormat("Připojeno v: {0:yyyy-MM-dd HH:mm:ss}", ConnectedAt.Value).AppendLine();
                if (DisconnectedAt.HasValue)
                    info.AppendFormat("Odpojeno v: {0:yyyy-MM-dd HH:mm:ss}", DisconnectedAt.Value).AppendLine();
                info.AppendFormat("Počet odpojení: {0}", DisconnectCount).AppendLine();
                info.AppendFormat("Auto-reconnect: {0}", AutoReconnect ? "Zapnuto" : "Vypnuto").AppendLine();
                // The attempts line appears only after at least one reconnect try, and it has no
                // trailing newline.
                if (reconnectAttempts > 0)
                    info.AppendFormat("Reconnect pokusy: {0}", reconnectAttempts);
                return info.ToString();
            }
        }

        public void StopReconnect()
        {
            // Clears the flag first, so a running ReconnectLoop stops after its current attempt
            // even when no connection is active.
            shouldReconnect = false;
            Disconnect(false);
        }
    }
}
