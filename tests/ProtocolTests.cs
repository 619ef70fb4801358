using System;
using System.Collections.Generic;
using System.Linq;
using FTD2XX_NET;
using ModbusPPZ;
using MODBUS;
using PELMELIO;
using Telves.Comms.Core.Drivers.PelmelioII;
using Usb;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MODBUS.Modbus and PELMELIO.Pelmelio over Usb.USB against a device under test on the FTDI
    /// stand-in ("DUT") that records each request and answers from a script.
    /// </summary>
    [Collection("FTDI")]
    public class ProtocolTests : IDisposable
    {
        class Pristroj : FTDIDevice
        {
            public readonly List<byte[]> Prijato = new List<byte[]>();
            public Func<byte[], byte[]> Odpoved = d => null;
            public Pristroj() : base("DUT1", "DUT", 0x2000) { }
            public override void Receive(byte[] data) { Prijato.Add(data); byte[] o = Odpoved(data); if (o != null) Send(o); }
        }

        readonly Pristroj dut = new Pristroj();
        readonly USB usb = new USB();

        public ProtocolTests()
        {
            FTDIDevices.List.Add(dut);
            usb.Open_Desc("DUT", 38400);
        }

        public void Dispose()
        {
            usb.Close();
            FTDIDevices.List.Remove(dut);
        }

        /// <summary> Reply frame as the device sends it: type without the request bit (0x05 = NACK). </summary>
        static byte[] Ramec(byte typ, byte skupina, params byte[] data)
        {
            List<byte> b = new List<byte> { 0xFE, typ, skupina, (byte)(data.Length + 15), 0, 0, 0, 0, 1, 0, 0 };
            b.AddRange(data);
            ModbusDevice.VypoctiKontrolniZnaky(new string(b.Select(x => (char)x).ToArray()), out byte lrc, out byte cksum, out byte drc);
            b.AddRange(new[] { lrc, cksum, drc });
            List<byte> r = new List<byte> { 0x02 };
            foreach (byte x in b)
                r.AddRange(x == 0x0D ? new byte[] { 0x1B, 0x0E } : x == 0x1B ? new byte[] { 0x1B, 0x1B } : x == 0x8D ? new byte[] { 0x1B, 0x0F } : new[] { x });
            r.Add(0x0D);
            return r.ToArray();
        }

        static byte[] RTU(params byte[] b)
        {
            ushort crc = Modbus.CRCModbus(b, b.Length);
            return b.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        [Fact]
        public void Modbus_ReadsRegistersWithCrc()
        {
            dut.Odpoved = d => RTU(1, 3, 4, 0x00, 0x01, 0x00, 0x02);
            Modbus.CtiRegModbus(usb, out long hodnota, 1, 0, 2);
            Assert.Equal(new byte[] { 1, 3, 0, 0, 0, 2, 0xC4, 0x0B }, dut.Prijato.Single());
            Assert.Equal(0x00010002L, hodnota);
        }

        [Theory]
        [InlineData(new byte[] { 1, 0x83, 2, 0xC0, 0xF1 }, "Exception response 02")]
        [InlineData(new byte[] { 1, 3, 2, 0x12, 0x34, 0x00, 0x00 }, "Chybný CRC")]
        [InlineData(new byte[] { 1, 3 }, "kratší")]
        [InlineData(new byte[0], "Nepřišla odpověď")]
        public void Modbus_BadReplyThrowsAfterEveryTry(byte[] odpoved, string chyba)
        {
            dut.Odpoved = d => odpoved;
            Exception ex = Assert.Throws<Exception>(() => Modbus.CtiRegModbus(usb, out long h, 1, 0, 1, 2));
            Assert.StartsWith("fce CtiRegModbus(", ex.Message);
            Assert.Contains(chyba, ex.Message);
            Assert.Equal(2, dut.Prijato.Count);
        }

        [Fact]
        public void Modbus_WriteEnablesSectionThenWritesVerisFloat()
        {
            dut.Odpoved = d => RTU(d.Take(6).ToArray());
            Modbus.ZapisRegModbusVeris(usb, 1.5, 119, 4, 7, SECTION.Tovarni);
            Assert.Equal(RTU(4, 16, 0, 119, 0, 1, 2, 0, 0x12), dut.Prijato[0]);
            Assert.Equal(RTU(4, 16, 0, 7, 0, 2, 4, 129, 0x40, 0, 0), dut.Prijato[1]);
        }

        [Fact]
        public void ModbusTunnel_EscapesFrameAndUnpacksReply()
        {
            // register 0x0D goes out escaped as 1B 0E; the reply value 0x8D1B comes back escaped
            dut.Odpoved = d => Ramec(0x04, 0x80, 5, 3, 2, 0x8D, 0x1B);
            Modbus.CtiRegModbusTunel(usb, out long hodnota, 5, 0x0D, 1);
            byte[] dotaz = dut.Prijato.Single();
            Assert.Equal(new byte[] { 0x02, 0xFE, 0x84, 0x80, 21, 0, 1, 0, 0, 0, 0, 0, 5, 3, 0, 0x1B, 0x0E, 0, 1 }, dotaz.Take(19).ToArray());
            Assert.Equal(0x0D, dotaz.Last());
            Assert.Equal(0x8D1BL, hodnota);
        }

        [Fact]
        public void Pelmelio_ReturnsReplyDataOfItsGroup()
        {
            dut.Odpoved = d => Ramec(0x04, (byte)PacketGroup.Echo, 0x0D, 0x42);
            byte[] data = Pelmelio.ProtPelmelio(usb, PacketGroup.Echo, HESLO_ELG.Prazdne, new byte[] { 7 });
            Assert.Equal(new byte[] { 0x02, 0xFE, 0x84, (byte)PacketGroup.Echo, 17, 0, 1, 0, 0, 0, 0, 0, (byte)HESLO_ELG.Prazdne, 7 }, dut.Prijato.Single().Take(14).ToArray());
            Assert.Equal(new byte[] { 0x0D, 0x42 }, data);
        }

        [Fact]
        public void Pelmelio_NackThrowsAtOnceWithGroup()
        {
            dut.Odpoved = d => Ramec(0x05, (byte)PacketGroup.ProcedureCommandsGroup, 0xEE);
            Exception ex = Assert.Throws<Exception>(() => Pelmelio.Protokol5Toshiba(usb, default(Telves.Comms.Core.Enums.VYROBNI_PRIKAZ), 1000, 3));
            Assert.Equal("fce ProtPelmelio(NEZNAMACHYBA (GROUP 0x" + ((int)PacketGroup.ProcedureCommandsGroup).ToString("X2") + "))", ex.Message);
            Assert.Single(dut.Prijato);
        }

        [Fact]
        public void Pelmelio_CorruptOrShortReplyIsRetriedThenThrown()
        {
            int n = 0;
            dut.Odpoved = d =>
            {
                byte[] r = Ramec(0x04, (byte)PacketGroup.Echo, 1);
                if (n++ == 0) r[r.Length - 2] ^= 0x01;
                else r = r.Skip(r.Length - 6).ToArray();
                return r;
            };
            Exception ex = Assert.Throws<Exception>(() => Pelmelio.ProtPelmelio(usb, PacketGroup.Echo, HESLO_ELG.Prazdne, null, 300, 2));
            Assert.Equal(2, dut.Prijato.Count);
            Assert.StartsWith("fce ProtPelmelio(", ex.Message);
        }
    }
}
