/*
Testovani - SickCamera.cs
DESCRIPTION: TCP/IP klient pro průmyslovou kameru Sick.
Zahrnuje TCP protokol (STX/ETX rámce) a čtení dat výsledku mezi <START> a <END>.
*/

using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Diagnostics;
using System.Linq;
using Ciselniky;

namespace Testovani
{
    #region --- Main Camera Class ---
    /// <summary>
    /// TCP/IP Klient pro Sick průmyslovou kameru.
    /// </summary>
    internal class SickCamera : IDisposable
    {
        /// <summary>
        /// Maximum number of trigger attempts in ExecuteWithRetry.
        /// </summary>
        private const int MAX_RETRIES = 3;
        /// <summary>
        /// Pause before each implicit reconnect in EnsureConnected.
        /// </summary>
        private const int RECONNECT_DELAY_MS = 500;
        
        private string cameraIP;
        private int port;
        private TcpClient _client;
        private NetworkStream _stream;
        private SickMessageProtocol _protocol;

        public bool IsConnected
        {
            get
            {
                try
                {
                    if (_client == null || !_client.Connected) return false;
                    // Poll with a zero timeout reports readable both for waiting data and for a
                    // closed peer. Peeking zero bytes tells the two apart without consuming any
                    // data.
                    if (_client.Client.Poll(0, SelectMode.SelectRead))
                    {
                        byte[] buff = new byte[1];
                        if (_client.Client.Receive(buff, SocketFlags.Peek) == 0) return false;
                    }
                    return true;
                }
                catch { return false; }
            }
        }

        public SickCamera(string ip, int serverPort)
        {
            this.cameraIP = ip; this.port = serverPort; this._protocol = new SickMessageProtocol();
        }

        public bool Connect()
        {
            // Any earlier socket is closed first, so repeated calls never leak connections. TCP
            // keep-alive is turned on so a silently dropped link can be detected.
            try { Disconnect(); _client = new TcpClient(); _client.Connect(cameraIP, port); _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true); _stream = _client.GetStream(); return true; } catch { return false; }
        }

        public void Disconnect() { try { _stream?.Close(); _client?.Close(); } catch { } finally { _stream = null; _client = null; } }

        /// <summary>
        /// Every public operation calls this first. It waits 500 ms and makes one reconnect
        /// attempt, and failure is reported by the caller's return value.
        /// </summary>
        private bool EnsureConnected() { if (IsConnected) return true; System.Threading.Thread.Sleep(RECONNECT_DELAY_MS); return Connect(); }

        /// <summary>
        /// Throws away unread bytes so leftovers from an earlier reply cannot be parsed as the next
        /// trigger result. All errors are swallowed.
        /// </summary>
        private void DrainInputBuffer()
        {
            try
            {
                if (_client == null || _stream == null) return;
                var ns = _stream;
                // This short timeout stays on the stream, but the read methods below set their own
                // timeout before reading.
                ns.ReadTimeout = 10;
                byte[] tmp = new byte[8192];
                while (_client.Available > 0)
                {
                    int toRead = Math.Min(_client.Available, tmp.Length);
                    int r = ns.Read(tmp, 0, toRead);
                    if (r <= 0) break;
                }
            }
            catch { }
        }

        public bool SetJob(int jobId, int timeoutMs = 5000)
        {
            if (!EnsureConnected()) return false;
            try
            {
                byte[] cmd = SickMessageProtocol.EncodeCommand($"set job {jobId}");
                _stream.Write(cmd, 0, cmd.Length); _stream.Flush();
                // The reply frame must arrive within timeoutMs, and only a reply starting with
                // "OK" counts as success.
                if (!_protocol.ReadResponse(_stream, timeoutMs, out string response, out _)) return false;
                return response != null && response.StartsWith("OK");
            }
            catch (System.IO.IOException) { Disconnect(); return false; } catch (System.Net.Sockets.SocketException) { Disconnect(); return false; } catch { return false; }
        }

        public int? GetJob(int timeoutMs = 5000)
        {
            if (!EnsureConnected()) return null;
            try
            {
                byte[] cmd = SickMessageProtocol.EncodeCommand("get job");
                _stream.Write(cmd, 0, cmd.Length); _stream.Flush();
                if (!_protocol.ReadResponse(_stream, timeoutMs, out string response, out _)) return null;
                if (response != null && response.StartsWith("OK"))
                {
                    var parts = response.Split(' ');
                    // Two reply forms are accepted: "OK 3" and a bare "3" both give 3. Anything
                    // else gives null.
                    if (parts.Length > 1 && int.TryParse(parts[1], out int id)) return id;
                }
                else if (response != null && int.TryParse(response, out int directId)) return directId;
                return null;
            }
            catch (System.IO.IOException) { Disconnect(); return null; } catch (System.Net.Sockets.SocketException) { Disconnect(); return null; } catch { return null; }
        }

        public SickTriggerResult Trigger(int timeoutMs = 5000)
        {
            return ExecuteWithRetry(() => ExecuteTrigger(timeoutMs));
        }

        /// <summary>
        /// Runs the action up to three times, 100 ms apart. It stops early only when a result has a
        /// payload and its Pass value is missing or true. After the last attempt the result is
        /// always marked failed, with a generic message if none was set.
        /// </summary>
        private SickTriggerResult ExecuteWithRetry(Func<SickTriggerResult> action)
        {
            SickTriggerResult lastResult = null;
            for (int attempt = 1; attempt <= MAX_RETRIES; attempt++)
            {
                lastResult = action();
                // Records which attempt produced the result that is returned.
                lastResult.AttemptNumber = attempt;
                // Uspěch pouze pokud je kompletní payload
                if (lastResult.Success && lastResult.Data != null && lastResult.Data.Length > 0)
                {
                    if (!lastResult.Pass.HasValue || lastResult.Pass.Value == true)
                    {
                        return lastResult;
                    }
                }
                if (attempt < MAX_RETRIES) System.Threading.Thread.Sleep(100);
            }
            if (lastResult != null) 
            {
                lastResult.Success = false;
                if (string.IsNullOrEmpty(lastResult.ErrorMessage))
                    lastResult.ErrorMessage = $"Failed after {MAX_RETRIES} attempts";
            }
            return lastResult;
        }

        private SickTriggerResult ExecuteTrigger(int timeoutMs)
        {
            var result = new SickTriggerResult();
            if (!EnsureConnected()) { result.Success = false; result.ErrorMessage = "Not connected"; return result; }
            try
            {
                // Must come before the write, otherwise a late reply to an earlier trigger could
                // be read as this one's answer.
                DrainInputBuffer(); // Vyprázdnit zbytky z minulé odpovědi před spuštěním Triggeru
                byte[] cmd = SickMessageProtocol.EncodeCommand("trigger");
                _stream.Write(cmd, 0, cmd.Length);
                _stream.Flush();
                
                // Čekáme na odpověď "OK" s následným payloadem
                if (!_protocol.ReadTriggerResponse(_stream, timeoutMs, out string response, out byte[] data)) 
                { 
                    result.Success = false; 
                    result.ErrorMessage = "Timeout"; 
                    return result; 
                }
                result.Response = response; 
                result.Data = data;
                
                if (response != null && response.StartsWith("OK"))
                {
                    // Ověření: má data startovací a ukončovací tag správně rámované
                    string dataStr = result.DataAsString ?? string.Empty;
                    int s = dataStr.IndexOf("<START>", StringComparison.Ordinal);
                    int e = dataStr.IndexOf("<END>", StringComparison.Ordinal);
                    // For example, "<START>…<END>" passes, while data with only "<START>" is
                    // reported as "Incomplete payload" and retried by ExecuteWithRetry.
                    if (s >= 0 && e > s)
                    {
                        result.Success = true;
                        // ParseData is only called on payloads already checked to contain both
                        // markers in order.
                        result.ParseData();
                    }
                    else
                    {
                        result.Success = false;
                        result.ErrorMessage = "Incomplete payload";
                    }
                }
                else if (response != null && response.StartsWith("Error")) 
                { 
                    result.Success = false; 
                    result.ErrorMessage = response; 
                }
                else 
                { 
                    result.Success = false; 
                    result.ErrorMessage = "Unexpected: " + response; 
                }
            }
            catch (System.IO.IOException ioEx) { Disconnect(); result.Success = false; result.ErrorMessage = "Connection lost: " + ioEx.Message; }
            catch (System.Net.Sockets.SocketException sockEx) { Disconnect(); result.Success = false; result.ErrorMessage = "Network error: " + sockEx.Message; }
            catch (Exception ex) { result.Success = false; result.ErrorMessage = ex.Message; }
            return result;
        }

        /// <summary>
        /// Sends without waiting for a reply, so any answer stays in the socket buffer until a
        /// later DrainInputBuffer or read consumes it.
        /// </summary>
        public bool SendCommand(string command) { if (!EnsureConnected()) return false; try { byte[] cmd = SickMessageProtocol.EncodeCommand(command); _stream.Write(cmd, 0, cmd.Length); _stream.Flush(); return true; } catch (System.IO.IOException) { Disconnect(); return false; } catch (System.Net.Sockets.SocketException) { Disconnect(); return false; } catch { return false; } }

        public void Dispose() { Disconnect(); }
    }
    #endregion

    #region --- Message Protocol ---
    /// <summary>
    /// Frames outgoing commands and splits incoming bytes into the STX…ETX reply frame and the raw
    /// bytes around it.
    /// </summary>
    internal class SickMessageProtocol
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;

        /// <summary>
        /// Čte odpověď na příkazy (set job, get job), které mají STX ... ETX strukturu.
        /// </summary>
        public bool ReadResponse(System.IO.Stream stream, int timeoutMs, out string response, out byte[] data)
        {
            response = null; data = null;
            var responseBuffer = new List<byte>(); 
            var dataBuffer = new List<byte>(); 
            bool inResponse = false; 
            bool responseComplete = false;
            
            // A Read that outlasts this timeout throws, and the catch below turns that into a
            // false return.
            stream.ReadTimeout = timeoutMs; 
            byte[] buffer = new byte[4096];

            try
            {
                while (!responseComplete)
                {
                    int read = stream.Read(buffer, 0, buffer.Length);
                    if (read <= 0) return false;

                    for (int i = 0; i < read; i++)
                    {
                        byte b = buffer[i];
                        if (b == STX) 
                        { 
                            // Bytes seen outside a frame before this STX are kept as data, and the
                            // frame buffer restarts.
                            if (dataBuffer.Count > 0) { data = dataBuffer.ToArray(); dataBuffer.Clear(); } 
                            responseBuffer.Clear(); 
                            inResponse = true; 
                        }
                        else if (b == ETX && inResponse) 
                        { 
                            // An empty STX ETX pair does not complete the reply, and reading
                            // continues.
                            if (responseBuffer.Count > 0) 
                            { 
                                response = Encoding.UTF8.GetString(responseBuffer.ToArray()); 
                                responseComplete = true; 
                            } 
                            responseBuffer.Clear(); 
                            inResponse = false; 
                        }
                        else if (inResponse) 
                        {
                            responseBuffer.Add(b);
                        }
                        else 
                        { 
                            dataBuffer.Add(b); 
                        }
                    }

                    if (responseComplete && dataBuffer.Count > 0) 
                    { 
                        // For example, receiving "abc" STX "OK" ETX "xyz" in one read gives the
                        // response "OK" and data "abcxyz". Bytes that arrive in later reads are
                        // not collected.
                        data = dataBuffer.ToArray(); 
                    }
                }
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Čte odpověď na prikaz TRIGGER, která je "OK" následovaný přímo daty.
        /// Extrahuje kompletní kontejner dat &lt;START&gt; ... &lt;END&gt;.
        /// </summary>
        public bool ReadTriggerResponse(System.IO.Stream stream, int timeoutMs, out string response, out byte[] data)
        {
            response = null; data = null;
            var respBytes = new List<byte>();
            var dataBytes = new List<byte>();
            bool collectingResp = false;
            bool responseComplete = false;
            var timer = Stopwatch.StartNew();
            byte[] chunk = new byte[4096];

            // The per-read timeout is clamped between 50 and 200 ms. For example, timeoutMs 5000
            // gives 200 and timeoutMs 20 gives 50. The overall limit is enforced by the stopwatch
            // instead.
            stream.ReadTimeout = Math.Min(200, Math.Max(50, timeoutMs));

            try
            {
                // Returns false unless a non-OK reply, or an OK reply with a complete
                // <START>...<END> block, arrives within timeoutMs of starting.
                while (timer.ElapsedMilliseconds < timeoutMs)
                {
                    // Pokud nejsou data k dispozici, počkáme, abychom neblokovali v stream.Read()
                    if (stream is NetworkStream ns && !ns.DataAvailable)
                    {
                        System.Threading.Thread.Sleep(5);
                        continue;
                    }

                    int read = stream.Read(chunk, 0, chunk.Length);
                    if (read <= 0)
                    {
                        System.Threading.Thread.Sleep(5);
                        continue;
                    }
                    
                    for (int i = 0; i < read; i++)
                    {
                        byte b = chunk[i];
                        if (!responseComplete)
                        {
                            if (!collectingResp)
                            {
                                // Bytes before the first STX are dropped and never become part of
                                // the payload.
                                if (b == STX) { collectingResp = true; respBytes.Clear(); }
                            }
                            else
                            {
                                if (b == ETX) 
                                { 
                                    response = Encoding.UTF8.GetString(respBytes.ToArray()); 
                                    responseComplete = true; 
                                    collectingResp = false; 
                                }
                                else 
                                {
                                    respBytes.Add(b);
                                }
                            }
                        }
                        else
                        {
                            // Everything after the closing ETX is payload, including bytes from
                            // the same read as the frame.
                            dataBytes.Add(b);
                        }
                    }
                    
                    // A reply frame other than OK carries no payload and is returned at once.
                    if (responseComplete && !response.StartsWith("OK")) return true;

                    // Pokud jsme již dosáhli konce odpovědi (STX...ETX) a data jsou v bufferu
                    // a rámec obsahuje validní tag <START>...<END>
                    if (responseComplete && dataBytes.Count > 0)
                    {
                        string collectedData = Encoding.UTF8.GetString(dataBytes.ToArray());
                        int s = collectedData.IndexOf("<START>", StringComparison.Ordinal);
                        int e = collectedData.IndexOf("<END>", StringComparison.Ordinal);
                        // The payload is decoded again after each read until both markers appear
                        // in order. Bytes received after <END> within that read stay in the
                        // returned data.
                        if (s >= 0 && e > s)
                        {
                            data = Encoding.UTF8.GetBytes(collectedData);
                            return true;
                        }
                    }
                }
                
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// For example, "get job" becomes 9 bytes: STX, the 7 UTF-8 bytes and ETX.
        /// </summary>
        public static byte[] EncodeCommand(string command) 
        { 
            var commandBytes = Encoding.UTF8.GetBytes(command); 
            var result = new byte[commandBytes.Length + 2]; 
            result[0] = STX; 
            Buffer.BlockCopy(commandBytes, 0, result, 1, commandBytes.Length); 
            result[result.Length - 1] = ETX; 
            return result; 
        }
    }
    #endregion
}
