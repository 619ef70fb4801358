/*
 * Builds byte images of a device's constant block and parameter tree with BinaryWriter, which
 * writes numbers little-endian and strings with a length prefix, and checks that the PARAM types
 * read each field and that Serialize returns the same bytes. Images that are too short or cut off
 * must be refused with ArgumentException. The tree is parsed together with parsed constants, whose
 * capability flags reach its system data, and its devices, quantities and parent links are looked
 * up several ways. ContentDT stores a parameter block and a key block in one stream, which is
 * reloaded and parsed.
 */
using System;
using System.IO;
using Telves.Comms.Core.DataFabric;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using Xunit;

namespace Tests
{
    /// <summary> 003 Telves.Comms data layer: device byte images parsed into PARAM structures and back. </summary>
    public class TelvesDataTests
    {
        /// <summary>
        /// The writes follow the constant block's field order; the test checks the total length
        /// against SYSTEMDATAKONST.Size, so any added or missing field shows up there.
        /// </summary>
        static byte[] KonstantyObraz()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(1234567u); bw.Write(7654321u); bw.Write((byte)OEM_Version.PELMELIO); bw.Write((byte)128);
            bw.Write((ushort)TYP.ELCOR_3); bw.Write(20u); bw.Write((byte)5);
            // The versions are stored in hundredths: 312 reads as "3.12" and 105 as "1.05".
            bw.Write((ushort)312); bw.Write((ushort)105); bw.Write((ushort)100);
            bw.Write((byte)0x02);                                   // jen metrologický přepínač
            bw.Write(11u); bw.Write(22u); bw.Write(87.5f); bw.Write(0xDEADBEEFu); bw.Write(0x1234u);
            bw.Write((byte)'L'); bw.Write(0x20000001UL); bw.Write((ushort)0x06); // UmiFWCRC32 a Umi_ELCOR3
            bw.Write(new byte[] { 24, 3, 15, 10, 20, 30 });          // BuildSW
            bw.Write(new byte[6]);                                  // BuildLOADER nezapsán
            bw.Write(new byte[] { 23, 12, 31, 23, 59, 59 });         // BuildMetrolog
            bw.Write((byte)3); bw.Write((byte)TEST_PRISTROJE.SIT);
            // A 16-byte zero field is written and "LDR-2" copied into its first five bytes through
            // the stream's buffer; the remaining bytes stay zero.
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
            // The unwritten, all-zero build date reads as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, k.BuildLOADER.GetDateTime());
            Assert.Equal("LDR-2", k.VerzeLOADERName);
            // The serialized constants equal the original image byte for byte.
            Assert.Equal(obraz, k.Serialize());
        }

        [Fact]
        public void SystemDataKonst_ShortBlockIsRefused()
        {
            byte[] obraz = KonstantyObraz();
            // One byte short of Size is enough to refuse the block.
            Array.Resize(ref obraz, PARAM.SYSTEMDATAKONST.Size - 1);
            Assert.Throws<ArgumentException>(() => new PARAM.SYSTEMDATAKONST(obraz));
        }

        /// <summary> Záznam stromu parametrů: Typ u16, Cislo u8, PocetPotomku u8, DelkaDat u16, data. </summary>
        static void Zaznam(BinaryWriter bw, TYP typ, byte cislo, byte potomku, Action<BinaryWriter> data)
        {
            // The data go to a separate stream first so their length is known for the u16 length
            // field written ahead of them.
            MemoryStream d = new MemoryStream();
            data(new BinaryWriter(d));
            bw.Write((ushort)typ); bw.Write(cislo); bw.Write(potomku); bw.Write((ushort)d.Length); bw.Write(d.ToArray());
        }

        static byte[] ParametryObraz()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            // Records are written depth first, each followed by its children: the root has HLAVICE
            // and ZARIZENI_TLAKELGAS, HLAVICE holds both counters, and the pressure device holds
            // the analog quantity.
            Zaznam(bw, TYP.ELCOR_3, 0, 2, d =>
            {
                d.Write((byte)PROTOCOLS.DLMS); d.Write((byte)0); d.Write((byte)PROTOCOLS.SERIAL); d.Write((byte)5); d.Write((byte)7);
                d.Write((ushort)300); d.Write((byte)2); d.Write((byte)1); d.Write((byte)0);
                foreach (string t in new[] { "ELCOR", "1234", "", "", "", "", "", "", "" }) d.Write(t);
            });
            Zaznam(bw, TYP.HLAVICE, 0, 2, d => { d.Write((byte)1); d.Write((byte)0); d.Write("HW"); });
            Zaznam(bw, TYP.CITAC_PULZU, 0, 0, d =>
            {
                d.Write("V1"); d.Write((byte)0); d.Write(0.01); d.Write("G-42"); d.Write((byte)1); d.Write((sbyte)8); d.Write((byte)3);
                d.Write(25f); d.Write((byte)0x01); d.Write((byte)TYPENKODERU.NEDEFINOVANO);
            });
            // The correction counter points to the pulse counter by type CITAC_PULZU and number 0.
            Zaznam(bw, TYP.CITAC_KOREKCE, 1, 0, d => { d.Write("Vn"); d.Write((byte)0); d.Write((ushort)TYP.CITAC_PULZU); d.Write((byte)0); });
            Zaznam(bw, TYP.ZARIZENI_TLAKELGAS, 0, 1, d => { d.Write((byte)3); d.Write((byte)ZARIZENIPORT.PORT_1); d.Write("Tlak"); d.Write(777u); });
            Zaznam(bw, TYP.ANALOG, 1, 0, d => { d.Write("P_BAR"); d.Write((byte)0); d.Write(0.1f); d.Write(800f); });
            return ms.ToArray();
        }

        [Fact]
        public void TreeStructure_ParsesParamBlockIntoDevicesAndQuantitiesAndWritesItBack()
        {
            byte[] obraz = ParametryObraz();
            var konst = new PARAM.SYSTEMDATAKONST(KonstantyObraz());
            var tree = new PARAM.TreeStructure(obraz, konst);

            Assert.Same(konst, tree.ConstParam);
            Assert.Equal("ELCOR", tree.SystemData.Nazev);
            Assert.True(tree.SystemData.Umi_ELCOR3);                       // z konstant
            Assert.Equal(38400, tree.SystemData.Rychlost_IRHlaviceBaud);
            Assert.Equal(TYP.HLAVICE, tree.ZarizeniHW.Typ);
            Assert.Equal(2, tree.ListOfZarizeni().Count);

            var tlak = (PARAM.TLAKELGASDATA)tree.FindZarizeni(TYP.ZARIZENI_TLAKELGAS, 3, ZARIZENIPORT.PORT_1);
            Assert.Equal(777u, tlak.VyrobniCislo);
            // The same type and number on another port gives null, so the port is part of the
            // match.
            Assert.Null(tree.FindZarizeni(TYP.ZARIZENI_TLAKELGAS, 3, ZARIZENIPORT.PORT_0));
            Assert.Single(tlak.OwnerTreeNodeStructure.Nodes);
            var baro = (PARAM.ANALOGDATA)tree.ListOfVeliciny(v => v.Oznaceni == "P_BAR")[0];
            Assert.Same(tlak, baro.Parent);
            Assert.Same(baro, tlak.OwnerTreeNodeStructure.FindObjectCislo(TYP.ANALOG, 1));
            Assert.Equal(0.1f, baro.Digit);

            var citac = (PARAM.CITACDATA)tree.FindObjectTypCislo(TYP.CITAC_PULZU, 0);
            Assert.Equal("G-42", citac.VyrobniCisloPlynomeru);
            Assert.True(citac.Bit_VFVstup);
            var kor = (PARAM.CITACKORDATA)tree.ListOfVeliciny(v => v.Typ == TYP.CITAC_KOREKCE)[0];
            // The reference written as type and number is resolved to the parsed pulse counter
            // object itself.
            Assert.Same(citac, kor.AdresaDatCitace.TypCisloObjekt);

            // The serialized tree equals the original image byte for byte.
            Assert.Equal(obraz, tree.Serialize());
        }

        [Fact]
        public void TreeStructure_ShortOrTruncatedBlockIsRefused()
        {
            byte[] obraz = ParametryObraz();
            // Three bytes are fewer than one record header of 6 bytes (u16, u8, u8, u16).
            Assert.Throws<ArgumentException>(() => new PARAM.TreeStructure(new byte[3], null));
            Array.Resize(ref obraz, obraz.Length - 1);                     // poslední záznam bez bajtu dat
            Assert.Throws<ArgumentException>(() => new PARAM.TreeStructure(obraz, null));
        }

        [Fact]
        public void ContentDT_StreamReloadsBlocksAndParsesKeysAndPasswords()
        {
            byte[][] klice = { new byte[16], new byte[] { 0xAB, 0x01 } };
            string[] hesla = { "hlavni", "h801" };
            var dt = new ContentDT();
            dt.zapisBlok(PacketGroup.PARAM, ParametryObraz());
            dt.zapisBlok(PacketGroup.ATTRIBUTE, new KeyManager.ContentDTExchange().Serialize(ref klice, ref hesla));

            // The reload reads from a new MemoryStream over a copy, so nothing is shared with dt.
            var nacteny = ContentDT.Load(new MemoryStream(dt.GetLastStream().ToArray()));
            nacteny.Parse(DT_Type.EXTERNAL_DT);
            Assert.Equal("ELCOR", nacteny.treeStructure.SystemData.Nazev);
            // The second key comes back as upper-case hex, "AB01" for the bytes 0xAB, 0x01.
            Assert.Equal("AB01", nacteny.keys[0]);
            Assert.Equal("hlavni", nacteny.passwords.PasswordMain);
            Assert.Equal(801, nacteny.passwords.Password[0].ID);
            Assert.Equal("h801", nacteny.passwords[0]);
        }
    }
}
