/*
 * Runs a TCP server on a background thread that receives registration packets from devices and
 * records them. Each accepted client is read once: raw bytes if data arrives within a second,
 * otherwise through a protocol exchange. Payloads over 95 bytes are parsed as a registration and
 * stored in a ten-slot ring. If the table flags the device's IMEI, a logoff request is sent to it.
 * The loop stops when a registration matches _vyr_c, when ServerStartSyn(false) is called, or
 * after repeated consecutive errors.
 */
using System;
using System.IO;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Data;

namespace GPRS
{
    
    /// <summary>
    /// Instance state is written by the listener thread and read by the caller without locking.
    /// </summary>
    class Gprs
    {
        /// <summary>
        /// Static, so one log callback serves every instance; null disables logging.
        /// </summary>
        public static Monitor _monitor;
        /// <summary>
        /// Used as the ring size, the consecutive-error limit and a pause in milliseconds.
        /// </summary>
        private const int _maxException = 10;

        private static void MonitorPrint(string txt)
        {
            if (_monitor != null)           // pokud je dodan ladici monitor
                _monitor(txt);
        }

        #region deleg

        public delegate void Monitor(string txt);
        #endregion
        #region vars
        /// <summary>
        /// Set by the listener thread when a registration's serial matches _vyr_c. It also ends the
        /// listen loop.
        /// </summary>
        public bool _ShodaVyr_c = false;

        public string _vyr_c; // zadane vyros cislo v testeru
        /// <summary>
        /// Run flag: cleared to stop the loop, and also cleared by the thread itself when it exits.
        /// </summary>
        private bool _fContinue = false;
        /// <summary>
        /// Optional table of rows with VYR_C, IMEI and PARAMETR columns. Rows whose PARAMETR is
        /// GPRS_KOMUNIK mark IMEIs to be logged off.
        /// </summary>
        public DataTable _tabGPRS_KOMUNIK = null;

        public Telves.Comms.Core.DataFabric.REGISTRACEGPRSDATA _registrace = null;

        /// <summary>
        /// Ring of the last ten registrations, indexed by _pocetRegistraci.
        /// </summary>
        public Telves.Comms.Core.DataFabric.REGISTRACEGPRSDATA[] _poleRegistraci = new Telves.Comms.Core.DataFabric.REGISTRACEGPRSDATA[_maxException];
        /// <summary>
        /// Logoff result for each slot: empty, "OK" or "ERR(...)".
        /// </summary>
        public string[] _komunikace = new string[_maxException];

        /// <summary>
        /// Next slot to write. It wraps to 0 when it reaches 10.
        /// </summary>
        public int _pocetRegistraci = 0;
        private TcpListener _listener = null;
        /// <summary>
        /// Static, so a second instance's start replaces the thread reference used for stopping.
        /// </summary>
        private static System.Threading.Thread _listenerThread;
        int _port;
        string _ip;

        #endregion
        #region constructor
        public Gprs(int port, string ip, string vyr_c)
        {
            _port = port;
            _ip = ip;
            _vyr_c = vyr_c;
            _pocetRegistraci = 0;

        }
        #endregion
        /// <summary>
        /// Returns the last IPv4 address of the host, or null if it has none.
        /// </summary>
        public static IPAddress GetLocalIPAddress()
        {
            IPAddress localIP = null;
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    localIP = ip;
                }
            }
            return localIP;
        }
        #region methods
        /// <summary>
        /// Stopping the listener makes the blocked accept throw. With _fContinue already false, the
        /// loop then exits without logging.
        /// </summary>
        public void ServerStartSyn(bool Start)
        {
            _fContinue = Start;
            if (Start)
            {
                _ShodaVyr_c = false;
                _listenerThread = new Thread(ServerSyn);
                _listenerThread.IsBackground = true;
                _listenerThread.Start();
            }
            else
            {
                _listener?.Stop();
                _listenerThread?.Abort();
            }
        }
        // pripoji se a pocka na zprcu protokolu
        private void ServerSyn()
        {
            // Count of consecutive errors; reset after each successful read.
            int cnt = 0;
            try
            {
                // A non-empty _ip overrides the detected address.
                IPAddress locIP = GetLocalIPAddress();
                if (!string.IsNullOrEmpty(_ip))
                    locIP = IPAddress.Parse(_ip);

                _listener = new TcpListener(locIP, _port);
                _listener.Start();

                do
                {
                    string ip = string.Empty;
                    TcpClient cl = null;
                    NetworkStream stream = null;
                    try
                    {
                        byte[] inBuff = new byte[1024];
                        string resp = string.Empty;

                        // Blocks until a client connects; clients are served one at a time.
                        cl = _listener.AcceptTcpClient();
                        ip = ((IPEndPoint)cl.Client.RemoteEndPoint).Address.ToString();
                        stream = cl.GetStream();
                        stream.ReadTimeout = 5;

                        if (stream.CanRead)
                        {
                            // Waits 1 s so that a client which sends on its own has its data
                            // ready.
                            System.Threading.Thread.Sleep(1000);
                            if (stream.DataAvailable)
                            {
                                int length = stream.Read(inBuff, 0, inBuff.Length);
                                // Trims the 1024-byte buffer to the bytes actually read.
                                Array.Resize(ref inBuff, Math.Min(inBuff.Length, length));

                                // A payload starting with 0x02, 0xFE is unpacked as a
                                // communication-group packet. Other bytes are kept as received.
                                if ((inBuff[0] == 0x02) && (inBuff[1] == 0xFE))
                                {
                                    inBuff = new Telves.Comms.Core.Protocols.PelmelioIIProtocol().UnpackFromProtocolPacket(inBuff, Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.PA_KOMUNIKACE, false);
                                }
                            }
                            else
                                inBuff = PELMELIO.Pelmelio.ProtPelmelio(stream, Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.PA_KOMUNIKACE, PELMELIO.HESLO_ELG.Neni, null, 1000, 5);
                        }
                        // kontrola prijatych dat
                        if (inBuff.Length.Equals(0))
                            MonitorPrint("InBuff.Length.Equals(0)");

                        cnt = 0;
                        if (inBuff.Length != 0)
                            MonitorPrint("\r\n=============================\r\n" + "GPRS serverem zachyceno " +
                                          "prichozich (" + inBuff.Length + ") bytu, IP(" + ip + ")" + "\r\n" +
                                          BitConverter.ToString(inBuff) + "\r\n");

                        // Shorter payloads are not parsed as a registration; the client is closed
                        // in the else branch.
                        if (inBuff.Length > 95)
                        {
                            string tmp = string.Empty;
                            // When all ten slots are full, writing restarts at slot 0 and
                            // overwrites the oldest entries.
                            if (_pocetRegistraci.Equals(_poleRegistraci.Length))
                                _pocetRegistraci = 0;

                            _registrace = new Telves.Comms.Core.DataFabric.REGISTRACEGPRSDATA(new MemoryStream(inBuff), 0);
                            MonitorPrint("Rozpoznana GPRS registrace (" + _pocetRegistraci.ToString() +
                                         ") Vyr_c(" + _registrace.VyrobniCisloPristroje.ToString() +
                                         "), IMEI(" + _registrace.ID_Modem + ")");

                            // doplneni nul do cisla IMEI
                            if (_registrace.ID_Modem.Length != 16)
                            {
                                // An IMEI whose length isn't 16 gets a leading '0' and loses the
                                // character at index 15.
                                _registrace.ID_Modem = string.Format("0{0}", _registrace.ID_Modem.Remove(15, 1));
                                MonitorPrint("\r\nIMEI doplnen na 16 znaku(IMEI(" + _registrace.ID_Modem + ")");
                            }

                            // test jestli je treba uposlechnout prikaz k odpojeni
                            if (_tabGPRS_KOMUNIK != null)
                            {
                                DataRow[] rows;
                                // doplneni IMEI k vyrobnimu cislu v XML databazi
                                if (GenDB.DB.IsXML())
                                {
                                    // In XML database mode, rows with a matching VYR_C and an IMEI
                                    // that parses to 0 take the received IMEI.
                                    for (int row = 0; row < _tabGPRS_KOMUNIK.Rows.Count; row++)
                                    {
                                        if (_tabGPRS_KOMUNIK.Rows[row]["VYR_C"].ToString() == _registrace.VyrobniCisloPristroje.ToString() &&
                                            ulong.Parse(_tabGPRS_KOMUNIK.Rows[row]["IMEI"].ToString()) == 0)
                                            _tabGPRS_KOMUNIK.Rows[row]["IMEI"] = _registrace.ID_Modem;
                                    }
                                }

                                // Quotes are doubled so that an IMEI containing ' stays a valid
                                // Select filter literal.
                                rows = _tabGPRS_KOMUNIK.Select("IMEI = '" + _registrace.ID_Modem.Replace("'", "''") + "' AND PARAMETR = 'GPRS_KOMUNIK'");
                                // je treba odpojit
                                if (rows != null && !rows.Length.Equals(0))
                                {
                                    try
                                    {
                                        tmp = string.Empty;
                                        // The logoff request is sent on the same stream, before
                                        // the client is closed below.
                                        byte[] DataIn = PELMELIO.Pelmelio.ProtPelmelio(stream, Telves.Comms.Core.Drivers.PelmelioII.PacketGroup.PA_ODHLAS, PELMELIO.HESLO_ELG.Prazdne, null, 1000, 5);

                                        if (DataIn.Length.Equals(0))
                                        {
                                            throw new Exception("DataIn.Length.Equals(0)");
                                        }
                                        // Any failure or an empty reply records "ERR(message)"
                                        // instead.
                                        tmp = "OK";
                                    }
                                    catch (Exception e1)
                                    {
                                        tmp = "ERR(" + e1.Message + ")";
                                        cnt = 0;
                                    }

                                }
                            }

                            // odpojeni
                            stream?.Close();
                            // The client is closed before the registration is stored, so a logoff
                            // must happen above.
                            cl?.Close();

                            _poleRegistraci[_pocetRegistraci] = _registrace;
                            _komunikace[_pocetRegistraci] = tmp;            // vysledek odpojeni
                            // The serial is formatted without leading zeros: 1234 gives "1234",
                            // and must equal _vyr_c exactly.
                            if (!string.IsNullOrEmpty(_vyr_c))              // pokud je zadano vyrobni cislo
                                if (_poleRegistraci[_pocetRegistraci].VyrobniCisloPristroje.ToString("##########").Equals(_vyr_c))  // shoded ANO
                                    _ShodaVyr_c = true;

                            _pocetRegistraci++;

                            // ulehci procesoru
                            System.Threading.Thread.Sleep(_maxException);
                        }
                        else
                        {
                            stream?.Close();
                            cl?.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        stream?.Close();
                        cl?.Close();
                        // After a stop request, the exception caused by closing the listener ends
                        // the loop quietly.
                        if (!_fContinue) // bylo zadáno ukončení a výjimku nehlásím
                            break;
                        // do monitoru ukázat co a kamyk 
                        MonitorPrint("\r\n" + DateTime.Now.ToString() + ", RemoteIP: " + ip + " (" + e.Message + ")" + "\r\n");
                        // The eleventh consecutive error (cnt having reached 10) is rethrown to
                        // the outer handler, which ends the server.
                        if (cnt.Equals(_maxException))
                        {
                            MonitorPrint("\r\nServer exception(" + e.Message + ")" + "\r\n");
                            throw;
                        }
                        System.Threading.Thread.Sleep(_maxException);
                        cnt++;
                    }
                } while (!_ShodaVyr_c && _fContinue); // pokračuj v poslouchání
            }
            catch (Exception e)
            {
                if (_fContinue) // bylo zadáno ukončení a výjimku nehlásím
                    MonitorPrint("\r\n" + "Server zastaven exception(" + e.Message + ")" + "\r\n");
            }
            finally
            {
                // Marks the server as stopped and releases the port whatever the reason for
                // exiting.
                _fContinue = false;
                _listener?.Stop();
            }
        }
        #endregion
    }
}
