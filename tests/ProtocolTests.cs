using System;
using System.Collections.Generic;
using System.Linq;
using FTD2XX_NET;
using ModbusPPZ;
using PELMELIO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Usb;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MODBUS.Modbus and PELMELIO.Pelmelio over Usb.USB against a device under test on the FTDI
    /// stand-in ("DUT") that records each request and answers from a script.
    /// </summary>
    [Collection("FTDI")]
    public partial class ProtocolTests : IDisposable
    {
        class Pristroj : FTDIDevice
        {
            public readonly List<byte[]> Prijato = new List<byte[]>();
            /// <summary>
            /// Null means the device sends nothing, so the caller gets no reply.
            /// </summary>
            public Func<byte[], byte[]> Odpoved = d => null;
            public Pristroj() : base("DUT1", "DUT", 0x2000) { }
            public override void Receive(byte[] data) { Prijato.Add(data); byte[] o = Odpoved(data); if (o != null) Send(o); }
        }

        readonly Pristroj dut = new Pristroj();
        readonly USB usb = new USB();

        public ProtocolTests()
        {
            FTDIDevices.List.Add(dut);
            // The device is added before the port is opened, so Open_Desc can find it by the
            // description "DUT".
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
            // An 11-byte header: 0xFE, type, group, a length byte equal to the data length plus
            // 15, then fixed bytes. For example, 2 data bytes give 17, the value
            // Pelmelio_ReturnsReplyDataOfItsGroup expects.
            List<byte> b = new List<byte> { 0xFE, typ, skupina, (byte)(data.Length + 15), 0, 0, 0, 0, 1, 0, 0 };
            b.AddRange(data);
            // The three check characters are computed over the header and data before any
            // escaping.
            ModbusDevice.VypoctiKontrolniZnaky(new string(b.Select(x => (char)x).ToArray()), out byte lrc, out byte cksum, out byte drc);
            b.AddRange(new[] { lrc, cksum, drc });
            List<byte> r = new List<byte> { 0x02 };
            // Inside the frame, 0x0D, 0x1B and 0x8D are escaped as 1B 0E, 1B 1B and 1B 0F, so a
            // bare 0x0D can only end the frame; data 0x0D 0x42 goes out as 1B 0E 42.
            foreach (byte x in b)
                r.AddRange(x == 0x0D ? new byte[] { 0x1B, 0x0E } : x == 0x1B ? new byte[] { 0x1B, 0x1B } : x == 0x8D ? new byte[] { 0x1B, 0x0F } : new[] { x });
            r.Add(0x0D);
            return r.ToArray();
        }

        [Fact]
        public void Pelmelio_ReturnsReplyDataOfItsGroup()
        {
            // The reply data starts with 0x0D to show that the parser removes the escape.
            dut.Odpoved = d => Ramec(0x04, (byte)PacketGroup.Echo, 0x0D, 0x42);
            byte[] data = Pelmelio.ProtPelmelio(usb, PacketGroup.Echo, HESLO_ELG.Prazdne, new byte[] { 7 });
            // The request type is 0x84, which is 0x04 with the request bit set; 17 is one password
            // byte plus one data byte plus 15.
            Assert.Equal(new byte[] { 0x02, 0xFE, 0x84, (byte)PacketGroup.Echo, 17, 0, 1, 0, 0, 0, 0, 0, (byte)HESLO_ELG.Prazdne, 7 }, dut.Prijato.Single().Take(14).ToArray());
            Assert.Equal(new byte[] { 0x0D, 0x42 }, data);
        }

        [Fact]
        public void Pelmelio_NackThrowsAtOnceWithGroup()
        {
            dut.Odpoved = d => Ramec(0x05, (byte)PacketGroup.ProcedureCommandsGroup, 0xEE);
            // A NACK is not retried: only one request is sent, even though a retry count is
            // passed.
            Exception ex = Assert.Throws<Exception>(() => Pelmelio.Protokol5Toshiba(usb, default(VYROBNI_PRIKAZ), 1000, 3));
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
                // The first reply has a bit flipped in its next-to-last byte, which breaks its
                // check characters; later replies keep only their last six bytes, too few to form
                // a frame.
                if (n++ == 0) r[r.Length - 2] ^= 0x01;
                else r = r.Skip(r.Length - 6).ToArray();
                return r;
            };
            // 300 and 2 are taken as the timeout and the number of tries: two requests arrive,
            // then the error is thrown.
            Exception ex = Assert.Throws<Exception>(() => Pelmelio.ProtPelmelio(usb, PacketGroup.Echo, HESLO_ELG.Prazdne, null, 300, 2));
            Assert.Equal(2, dut.Prijato.Count);
            Assert.StartsWith("fce ProtPelmelio(", ex.Message);
        }

        [Fact]
        public void Pelmelio_StatusyOkamzityNameSetBitsWithinMasks()
        {
            // OkamzityStatus at byte 45 of CONST: W7_TAMPER1 and E9_BATLOW (alias VBAT_LOW) low, bit 0 high
            byte[] konst = new byte[PARAM.SYSTEMDATAKONST.Size];
            BitConverter.GetBytes(0x0000000101000200UL).CopyTo(konst, 45);
            dut.Odpoved = d => Ramec(0x04, (byte)PacketGroup.CONST, konst);
            // VBAT_LOW is masked out, so its set bit is not named even though it is in the data.
            string text = Pelmelio.ReadStatusyOkamzity(usb, Param_NV.STATUSOKAMZITY.All & ~Param_NV.STATUSOKAMZITY.VBAT_LOW, Param_NV.STATUSOKAMZITY2.All);
            Assert.Equal("W7_TAMPER1, E14_Pressure1Min", text);
            Assert.Equal((byte)PacketGroup.CONST, dut.Prijato.Single()[3]);
        }

        /// <summary> PARAM block: root, one device and the quantities "p1" (ANALOG 1, input 1) and "t1" (ANALOG 2, input 2). </summary>
        static byte[] Strom()
        {
            var ms = new System.IO.MemoryStream();
            var bw = new System.IO.BinaryWriter(ms);
            // Each record is a ushort type, two bytes, a ushort length and then that many bytes;
            // for a quantity, 12 is 3 (length-prefixed name) + 1 (input) + 4 + 4 (two floats).
            bw.Write((ushort)0); bw.Write((byte)0); bw.Write((byte)1); bw.Write((ushort)19); bw.Write(new byte[19]);
            bw.Write((ushort)TYP.HLAVICE); bw.Write((byte)0); bw.Write((byte)2); bw.Write((ushort)3); bw.Write(new byte[3]);
            foreach (byte c in new byte[] { 1, 2 })
            {
                bw.Write((ushort)TYP.ANALOG); bw.Write(c); bw.Write((byte)0); bw.Write((ushort)12);
                bw.Write(c == 1 ? "p1" : "t1"); bw.Write(c); bw.Write(1f); bw.Write(0f);
            }
            return ms.ToArray();
        }

        [Fact]
        public void Pelmelio_ActualValuesAndWritesFindQuantityInParamTree()
        {
            var konst = new PARAM.SYSTEMDATAKONST(new byte[PARAM.SYSTEMDATAKONST.Size]);
            byte[] hodnoty = BitConverter.GetBytes(2.5f).Concat(BitConverter.GetBytes(-7f)).ToArray();
            // d[3] is the group byte of the request; the PARAM group gets the tree and every other
            // group gets the two floats 2.5 and -7.
            dut.Odpoved = d => Ramec(0x04, d[3], d[3] == (byte)PacketGroup.PARAM ? Strom() : hodnoty);
            PARAM.TreeStructure param = Pelmelio.ReadParam(usb, DevField.ALL_DEV_FLDS, konst);
            PARAM.ActualStructure okam = Pelmelio.ReadOkamHodnoty(usb, param, 3);
            Assert.Equal(-7, Pelmelio.ActualValueByOznaceni(okam, "t1"));
            Assert.Equal(2.5, Pelmelio.ActualValueByVstup(okam, TYP.ANALOG, 1));
            // An unknown name gives null from NajdiOznaceni but an exception from
            // ActualValueByOznaceni.
            Assert.Null(Pelmelio.NajdiOznaceni(param, "p2"));
            Assert.Throws<Exception>(() => Pelmelio.ActualValueByOznaceni(okam, "p2"));

            Pelmelio.WriteValueByOznaceni(usb, param, "t1", 1.5);
            // The expected write data: password, command, subcommand, type ANALOG, 0 and t1's
            // input 2, then 1.5 as an 8-byte double, found 12 bytes into the request.
            byte[] zapis = new byte[] { (byte)HESLO_ELG.Uplne, (byte)COMMAND.PACKET_OPERATION_SET_ACTUAL_VALUE, (byte)SUB_COMMAND.NONE, (byte)TYP.ANALOG, 0, 2 }
                .Concat(BitConverter.GetBytes(1.5)).ToArray();
            Assert.Equal(zapis, dut.Prijato.Last().Skip(12).Take(zapis.Length).ToArray());
        }
    }
}
