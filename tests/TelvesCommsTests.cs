/*
 * Tests the communication layer against devices that live in the process: a loopback device added
 * to the FTDI device list, and an in-memory line that unpacks each written frame, records the
 * request and queues a reply. Odpoved builds reply frames with check bytes from ModbusPPZ's
 * routine, so the Pelmelio II protocol can be fed valid, NACK, damaged, wrong-group and truncated
 * replies. The driver test runs a PelmelioIIDevice from DeviceDriverFactory over such a line and
 * counts requests and error reports to check retries. The INI tests read temporary files and check
 * case-insensitive lookup, defaults, number parsing and key order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FTD2XX_NET;
using Telves.Comms.Core.Communication;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Devices;
using Telves.Comms.Core.Drivers;
using Telves.Comms.Core.Protocols;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The communication layer of Telves.Comms: INI readers, Usb.USB over the FTDI stand-in, the Pelmelio II frame and driver.
    /// </summary>
    public class TelvesCommsTests
    {
        /// <summary> A device on the FTDI stand-in that sends back every byte it gets. </summary>
        class Smycka : FTDIDevice
        {
            public Smycka() : base("SMYCKA1", "SMYCKA", 0x77) { }
            /// <summary>
            /// Whatever the USB side writes is sent straight back, so a read after a write returns
            /// the same bytes.
            /// </summary>
            public override void Receive(byte[] data) { Send(data); }
        }

        static string Soubor(string text)
        {
            // Each call creates a new temporary file, which the tests don't delete.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary> A reply frame of the device: type without the request bit, group, data, check bytes. </summary>
        static byte[] Odpoved(byte typ, PacketGroup group, byte[] data)
        {
            // The fourth header byte is the data length plus 15, for example 17 for two data
            // bytes; together with the leading 0x02 added below the data starts at frame index 12.
            List<byte> b = new List<byte> { 0xFE, typ, (byte)group, (byte)(data.Length + 15), 0, 0, 0, 0, 1, 0, 0 };
            b.AddRange(data);
            byte lrc, cksum, drc;
            // Code page 28591 (ISO-8859-1) maps each byte to one character of the same value, so
            // the check routine sees the bytes unchanged.
            ModbusPPZ.ModbusDevice.VypoctiKontrolniZnaky(Encoding.GetEncoding(28591).GetString(b.ToArray()), out lrc, out cksum, out drc);
            b.AddRange(new[] { lrc, cksum, drc });
            // The check bytes are computed before the 0x02 and 0x0D are added, so they cover the
            // header and data only.
            return new byte[] { 0x02 }.Concat(b).Concat(new byte[] { 0x0D }).ToArray();
        }

        [Fact]
        public void IniReader_SectionsDefaultsAndMissingKey()
        {
            // The file mixes a comment line, spaces around "=", a hex value (0x0A) and a decimal
            // comma ("1,5") to cover each parsing rule.
            string path = Soubor("; komentar\r\n[Server]\r\nIPAddress = 127.0.0.1\r\nPort=5000\r\n[PrikazyStart]\r\nNastavCas=1\r\nCekejSekundy=0x0A\r\nKontrola=0\r\nKoef=1,5\r\n");
            IniReader ini = new IniReader(path);
            Assert.True(ini.ini.ContainsKey("Server"));
            // Section and key names are matched regardless of case.
            Assert.Equal("127.0.0.1", ini.GetValue("server", "IPADDRESS"));
            Assert.Equal(5000, ini.GetInt("Server", "Port"));
            // A missing key gives an empty string, or the default passed to the typed getters.
            Assert.Equal("", ini.GetValue("Server", "Chybi"));
            Assert.Equal(7, ini.GetInt("Server", "Chybi", 7));
            Assert.False(ini.Existkey("Chybi", "Port"));
            Assert.True(ini.GetBool("PrikazyStart", "NastavCas"));
            Assert.False(ini.GetBool("PrikazyStart", "Kontrola"));
            Assert.Equal(10, ini.GetByte("PrikazyStart", "CekejSekundy"));
            Assert.Equal(1.5, ini.GetDouble("PrikazyStart", "Koef"));
            // Keys come back in file order, and RemoveKey keeps the order of the rest.
            Assert.Equal(new[] { "NastavCas", "CekejSekundy", "Kontrola", "Koef" }, ini.GetKeys("PrikazyStart"));
            ini.RemoveKey("PrikazyStart", "Kontrola");
            Assert.Equal(new[] { "NastavCas", "CekejSekundy", "Koef" }, ini.GetKeys("PrikazyStart"));
            Assert.Empty(ini.GetKeys("Chybi"));
            Assert.Equal(path, ini.ini_file);
        }

        [Fact]
        public void IniReaderModem_AtCommandLines()
        {
            // Each AT line is command|answer|retry|timeout with an optional fifth field for the
            // mapped name; CHYBNY has only the command.
            IniReaderModem ini = new IniReaderModem(Soubor("[CONFIG]\r\nCAS_ZAP=3\r\n[AT_prikazy]\r\nECHO_OFF=ATE0|OK|3|1000\r\nIMEI=AT+GSN|OK|2|500|READ_IMEI\r\nSHUTDOWN=AT+CPOWD=1|POWER DOWN|1|2000\r\nCHYBNY=AT\r\n"));
            Assert.Equal(3u, ini.GetUInt("CONFIG", "CAS_ZAP", 1));
            Assert.Equal(57600u, ini.GetUInt("CONFIG", "RYCHLOST_PORT", 57600));
            var d = ini.GetDict("AT_PRIKAZY", "ECHO_OFF");
            Assert.Equal("ATE0", d[IniReaderModem.tvalue.command]);
            Assert.Equal("OK", d[IniReaderModem.tvalue.answer]);
            Assert.Equal("3", d[IniReaderModem.tvalue.retry]);
            Assert.Equal("1000", d[IniReaderModem.tvalue.timeout]);
            // Without a fifth field the mapped name is the key itself.
            Assert.Equal("ECHO_OFF", d[IniReaderModem.tvalue.mapped]);
            Assert.Equal("READ_IMEI", ini.GetDict("AT_prikazy", "IMEI")[IniReaderModem.tvalue.mapped]);
            Assert.Throws<Exception>(() => ini.GetDictLast("AT_prikazy"));      // the last line lacks its fields
            ini.RemoveKey("AT_prikazy", "CHYBNY");
            Assert.Equal("AT+CPOWD=1", ini.GetDictLast("AT_prikazy")[IniReaderModem.tvalue.command]);
            Assert.Throws<Exception>(() => ini.GetDict("AT_prikazy", "CHYBI"));
        }

        [Fact]
        public void PelmelioIIFrame_ThroughUsbLoopback()
        {
            Smycka smycka = new Smycka();
            // FTDIDevices.List is shared by all tests, so the device is removed in finally.
            FTDIDevices.List.Add(smycka);
            Usb.USB usb = new Usb.USB();
            try
            {
                Assert.Contains("SMYCKA", usb.GetDevsDescToStrings());
                // The family search with the prefix "SMYCK" returns the full description that
                // Open_Desc needs.
                usb.Open_Desc(usb.Find_Family_Desc("SMYCK"), 38400);
                Assert.Equal("SMYCKA", usb.Desc);
                PelmelioIIRequestBase request = new PelmelioIIRequestBase(new byte[] { 0x0D, 0x1B, 0x8D, 0x42 }, PacketGroup.TOSHIBA_DEBUG);
                byte[] ramec = new PelmelioIIProtocol().PackToProtocolPacket(request, false);
                // From index 12 on, the data bytes 0x0D, 0x1B and 0x8D are each sent as 0x1B
                // followed by 0x0E, 0x1B or 0x0F, while 0x42 passes unchanged.
                Assert.Equal(new byte[] { 0x1B, 0x0E, 0x1B, 0x1B, 0x1B, 0x0F, 0x42 }, ramec.Skip(12).Take(7).ToArray());
                // The only 0x0D left is the frame's final byte, because the one in the data is
                // escaped.
                Assert.Equal(1, ramec.Count(b => b == 0x0D));

                byte[] prijem = new byte[100];
                int pocet = 0;
                usb.OutInDataUSB(ramec, ramec.Length, prijem, ref pocet, 1);
                Assert.Equal(ramec, prijem.Take(pocet).ToArray());
                // Unpacking the echoed frame undoes the escaping and gives back the original four
                // data bytes.
                Assert.Equal(request.Data, new PelmelioIIProtocol().UnpackFromProtocolPacket(prijem.Take(pocet).ToArray(), PacketGroup.TOSHIBA_DEBUG, false));
                usb.ReadBuf(prijem, ref pocet);
                // The echo was fully read by the exchange, so nothing is left in the buffer.
                Assert.Equal(0, pocet);

                // the lines to the device under test stay silent
                usb.Open_Desc("PPZ148C0", 38400);
                usb.Cekacka = 20;
                usb.OutInDataUSB(ramec, ramec.Length, prijem, ref pocet, 2);
                Assert.Equal(0, pocet);
                Assert.Throws<Exception>(() => usb.Open_Desc("NENI", 9600));
                // A failed open leaves no port open.
                Assert.False(usb.IsOpen);
            }
            finally
            {
                usb.Close();
                FTDIDevices.List.Remove(smycka);
            }
        }

        [Fact]
        public void PelmelioIIFrame_Errors()
        {
            PelmelioIIProtocol p = new PelmelioIIProtocol();
            // The stray 0xFF before the 0x02 start byte is skipped.
            Assert.Equal(new byte[] { 5, 6 }, p.UnpackFromProtocolPacket(new byte[] { 0xFF }.Concat(Odpoved(0x04, PacketGroup.CONST, new byte[] { 5, 6 })).ToArray(), PacketGroup.CONST, false));

            // A reply of type 0x05 is turned into a NackException whose code follows from the data
            // byte.
            NackException nack = Assert.Throws<NackException>(() => p.UnpackFromProtocolPacket(Odpoved(0x05, PacketGroup.CONST, new byte[] { 2 }), PacketGroup.CONST, false));
            Assert.Equal(TYPEERRORCOMMUNICATION.AkceptovaneDataPoTurboReseti, nack.Code);

            byte[] poskozeny = Odpoved(0x04, PacketGroup.CONST, new byte[] { 5, 6 });
            // Flipping one bit of the first data byte makes the check bytes disagree, so the frame
            // is refused.
            poskozeny[12] ^= 1;
            Assert.Throws<Exception>(() => p.UnpackFromProtocolPacket(poskozeny, PacketGroup.CONST, false));
            // A reply from another group than the one expected is refused.
            Assert.Throws<Exception>(() => p.UnpackFromProtocolPacket(Odpoved(0x04, PacketGroup.PARAM, new byte[] { 5 }), PacketGroup.CONST, false));
            byte[] neuplny = Odpoved(0x04, PacketGroup.CONST, new byte[] { 5 });
            // Without its final 0x0D the frame counts as incomplete.
            Assert.Throws<Exception>(() => p.UnpackFromProtocolPacket(neuplny.Take(neuplny.Length - 1).ToArray(), PacketGroup.CONST, false));
        }

        /// <summary> A device on an in-memory line: answers each request frame through Odpovez (null = silent). </summary>
        class Linka : ICommunicationInterface, ICommunicationChannel
        {
            /// <summary>
            /// Called with every unpacked request; a null reply leaves the receive queue empty.
            /// </summary>
            public Func<byte[], byte[]> Odpovez;
            public readonly List<byte[]> Zadosti = new List<byte[]>();
            readonly Queue<byte> rx = new Queue<byte>();
            public bool IsOpen { get; private set; }
            public int ReadTimeout { get { return 30; } }
            public int BytesToRead { get { return rx.Count; } }
            public ICommunicationInterface CommunicationInterface { get { return this; } }
            public void Open() { IsOpen = true; }
            public void Close() { IsOpen = false; }
            public void Connect() { Open(); }
            public void Disconnect() { Close(); }
            public void DiscardInBuffer() { rx.Clear(); }
            public void Write(byte[] data)
            {
                // Only frames of group PrikazyDoFabriky are unpacked here, so the driver must send
                // that group.
                byte[] zadost = new PelmelioIIProtocol().UnpackFromProtocolPacket(data, PacketGroup.PrikazyDoFabriky, false);
                Zadosti.Add(zadost);
                byte[] odp = Odpovez(zadost);
                if (odp != null) foreach (byte b in odp) rx.Enqueue(b);
            }
            public int Read(byte[] buf)
            {
                int n = 0;
                while (n < buf.Length && rx.Count > 0) buf[n++] = rx.Dequeue();
                return n;
            }
        }

        [Fact]
        public void PelmelioIIDriver_RequestReplyRetriesAndNack()
        {
            // The reply carries 9 and request byte 2, the first byte after command and subcommand,
            // so {READ, READ, 7} is answered with {9, 7}.
            Linka linka = new Linka { Odpovez = z => Odpoved(0x04, PacketGroup.PrikazyDoFabriky, new byte[] { 9, z[2] }) };
            var zpravy = new List<MyProgressChangedEventArgs>();
            var device = new PelmelioIIDevice { AutoConnect = true, MaxReadingErrorsCountInLine = 2 };
            // Each progress message is recorded and answered with Retry.
            var driver = (PelmelioIIDriver)new DeviceDriverFactory().Create(device, linka, null, (s, e) => { zpravy.Add(e); return EventReturn.Retry; });

            var rd = driver.VanillaExecute(COMMAND.READ, SUB_COMMAND.READ, new byte[] { 7 });
            Assert.Null(rd.error);
            Assert.Equal(new byte[] { 9, 7 }, (byte[])rd.dataObject);
            Assert.Equal(new byte[] { (byte)COMMAND.READ, (byte)SUB_COMMAND.READ, 7 }, linka.Zadosti[0]);
            Assert.True(linka.IsOpen);

            linka.Odpovez = z => null;            // silent: reported and retried MaxReadingErrorsCountInLine times
            rd = driver.VanillaExecute(COMMAND.READ, SUB_COMMAND.READ, new byte[] { 7 });
            Assert.IsType<TimeoutException>(rd.error);
            // One request came from the first call; the silent device gets three more, one try
            // plus two retries, each reported as a timeout.
            Assert.Equal(4, linka.Zadosti.Count);
            Assert.Equal(3, zpravy.Count(z => z.TypeMessage == TYPEMESSAGE.ErrorMessage && z.TypeCommError == CommErrorEvent.Timeout));

            linka.Odpovez = z => Odpoved(0x05, PacketGroup.PrikazyDoFabriky, new byte[] { 1 });   // NACK: not retried
            rd = driver.VanillaExecute(COMMAND.DIAGNOSTIC, SUB_COMMAND.WRITE, 0x0D8715U);
            Assert.Equal(TYPEERRORCOMMUNICATION.ErrorReading, Assert.IsType<NackException>(rd.error).Code);
            // The uint 0x0D8715 is sent as four bytes, lowest first: 0x15, 0x87, 0x0D, 0.
            Assert.Equal(new byte[] { (byte)COMMAND.DIAGNOSTIC, (byte)SUB_COMMAND.WRITE, 0x15, 0x87, 0x0D, 0 }, linka.Zadosti.Last());
            // One request only: a NACK ends the call without a retry.
            Assert.Equal(5, linka.Zadosti.Count);

            driver.Break_Operation(null);
            // After Break_Operation the next call fails with OperationCanceledException.
            Assert.IsType<OperationCanceledException>(driver.VanillaExecute(COMMAND.READ, SUB_COMMAND.READ, null).error);
        }
    }
}
