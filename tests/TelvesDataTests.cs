using System;
using System.IO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Enums;
using Xunit;

namespace Tests
{
    /// <summary> 003 Telves.Comms data layer: device byte images parsed into PARAM structures and back. </summary>
    public class TelvesDataTests
    {
        static byte[] KonstantyObraz()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(1234567u); bw.Write(7654321u); bw.Write((byte)OEM_Version.PELMELIO); bw.Write((byte)128);
            bw.Write((ushort)TYP.ELCOR_3); bw.Write(20u); bw.Write((byte)5);
            bw.Write((ushort)312); bw.Write((ushort)105); bw.Write((ushort)100);
            bw.Write((byte)0x02);                                   // jen metrologický přepínač
            bw.Write(11u); bw.Write(22u); bw.Write(87.5f); bw.Write(0xDEADBEEFu); bw.Write(0x1234u);
            bw.Write((byte)'L'); bw.Write(0x20000001UL); bw.Write((ushort)0x06); // UmiFWCRC32 a Umi_ELCOR3
            bw.Write(new byte[] { 24, 3, 15, 10, 20, 30 });          // BuildSW
            bw.Write(new byte[6]);                                  // BuildLOADER nezapsán
            bw.Write(new byte[] { 23, 12, 31, 23, 59, 59 });         // BuildMetrolog
            bw.Write((byte)3); bw.Write((byte)TEST_PRISTROJE.SIT);
            bw.Write(new byte[16]); Array.Copy(System.Text.Encoding.ASCII.GetBytes("LDR-2"), 0, ms.GetBuffer(), ms.Length - 16, 5);
            return ms.ToArray();
        }

        [Fact]
        public void SystemDataKonst_ParsesConstBlockAndWritesItBack()
        {
            byte[] obraz = KonstantyObraz();
            var k = new PARAM.SYSTEMDATAKONST(obraz);
            Assert.Equal(PARAM.SYSTEMDATAKONST.Size, obraz.Length);
            Assert.Equal(1234567u, k.VyrobniCisloPristroje);
            Assert.Equal("1234567", k.VyrobniCisloPristrojeText);
            Assert.Equal(TYP.ELCOR_3, k.Typ);
            Assert.Equal("3.12", k.VerzeSW);
            Assert.Equal("1.05", k.VerzeLoader);
            Assert.False(k.PrepinacServisni);
            Assert.True(k.PrepinacMetrologicky);
            Assert.Equal(0xDEADBEEFu, k.CRCSW);
            Assert.Equal('L', k.Modifikace);
            Assert.True(k.UmiFWCRC32 && k.Umi_ELCOR3 && !k.UmiBytPlynomer);
            Assert.True(((PARAM.OBJEKTDATA)k).Umi_ELCOR3);
            Assert.Equal(new[] { 0, 29 }, k.OkamzityStatus.errors.ConvertAll(b => b.PoradiBitu));
            Assert.Equal(new DateTime(2024, 3, 15, 10, 20, 30), k.BuildSW.GetDateTime());
            Assert.Equal(DateTime.MinValue, k.BuildLOADER.GetDateTime());
            Assert.Equal("LDR-2", k.VerzeLOADERName);
            Assert.Equal(obraz, k.Serialize());
        }

        [Fact]
        public void SystemDataKonst_ShortBlockIsRefused()
        {
            byte[] obraz = KonstantyObraz();
            Array.Resize(ref obraz, PARAM.SYSTEMDATAKONST.Size - 1);
            Assert.Throws<ArgumentException>(() => new PARAM.SYSTEMDATAKONST(obraz));
        }
    }
}
