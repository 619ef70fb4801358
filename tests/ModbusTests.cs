/*
 * Adds MODBUS tests to ProtocolTests, so each test runs against the scripted device dut through
 * the opened usb port and checks the request frames the device recorded. RTU appends a CRC to a
 * frame to build well-formed replies and expected requests.
 */
using System;
using System.Linq;
using ModbusPPZ;
using MODBUS;
using Xunit;

namespace Tests
{
    /// <summary> MODBUS.Modbus over the device under test of ProtocolTests (ProtocolTests.cs). </summary>
    public partial class ProtocolTests
    {
        static byte[] RTU(params byte[] b)
        {
            // The CRC is appended low byte first.
            ushort crc = Modbus.CRCModbus(b, b.Length);
            return b.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        [Fact]
        public void Modbus_ReadsRegistersWithCrc()
        {
            // A function 3 reply with a byte count of 4 carries registers 0x0001 and 0x0002; these
            // are read high register first, giving 0x00010002.
            dut.Odpoved = d => RTU(1, 3, 4, 0x00, 0x01, 0x00, 0x02);
            Modbus.CtiRegModbus(usb, out long hodnota, 1, 0, 2);
            // The request holds slave 1, function 3, start 0 and count 2, followed by the CRC.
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
            // The final 2 is taken as the number of tries: each bad reply is retried until both
            // are used, then the error is thrown, so exactly two requests arrive.
            Exception ex = Assert.Throws<Exception>(() => Modbus.CtiRegModbus(usb, out long h, 1, 0, 1, 2));
            Assert.StartsWith("fce CtiRegModbus(", ex.Message);
            Assert.Contains(chyba, ex.Message);
            Assert.Equal(2, dut.Prijato.Count);
        }

        [Fact]
        public void Modbus_WriteEnablesSectionThenWritesVerisFloat()
        {
            // Each request is answered by echoing its first six bytes with a new CRC, which is the
            // standard reply to a function 16 multiple-register write.
            dut.Odpoved = d => RTU(d.Take(6).ToArray());
            Modbus.ZapisRegModbusVeris(usb, 1.5, 119, 4, 7, SECTION.Tovarni);
            // A single-register write to 119 enables the section, then two registers at 7 carry
            // 1.5 in the Veris float layout.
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
    }
}
