/*
 * Converts the device's constant system block between its fixed little-endian byte image and typed
 * fields. The byte-array constructor decodes the fields strictly in layout order, and Serialize
 * writes them back in the same order with the same widths. Versions are stored as hundredths in
 * u16, the two switches and three capability flags are packed into single bit fields, and the
 * loader name is a zero-padded 16-byte ASCII field. A block decoded here and then serialized comes
 * out in the same layout.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    public static partial class PARAM
    {
        /// <summary>
        /// Konstantní systémová data přístroje (blok PacketGroup.CONST). Obraz v bajtech, little endian:
        /// <code>
        ///  0 VyrobniCisloPristroje u32     4 VyrobniCisloDesky u32     8 oem u8      9 display u8
        /// 10 Typ u16                      12 Periferie u32            16 VerzeHW u8
        /// 17 iVerzeSW u16, 19 iVerzeLOADER u16, 21 iVerzeMetrolog u16 (verze × 100)
        /// 23 přepínače u8 (bit 0 servisní, bit 1 metrologický)
        /// 24 VyrobniCisloBaterie u32      28 VyrobniCisloBaterieModemu u32   32 ZbyvaKapacitaBaterie f32
        /// 36 CRCSW u32                    40 CRCLOADER u32            44 Modifikace u8 (znak)
        /// 45 OkamzityStatus u64           53 schopnosti u16 (bit 0 UmiBytPlynomer, 1 UmiFWCRC32, 2 Umi_ELCOR3)
        /// 55 BuildSW, 61 BuildLOADER, 67 BuildMetrolog (DATETIMEFabric, 6 B)
        /// 73 VariantaPristroje u8         74 PristupNaData u8         75 VerzeLOADERName 16 B ASCII
        /// </code>
        /// </summary>
        public class SYSTEMDATAKONST : OBJEKTDATA
        {
            /// <summary>
            /// The layout fields sum to 75 bytes up to the loader name, plus 16 for the name,
            /// giving 91; bytes beyond 91 are never read.
            /// </summary>
            public const int Size = 91;
            const int DelkaJmenaLoaderu = 16;

            public UInt32 VyrobniCisloPristroje;
            public UInt32 VyrobniCisloDesky;
            public OEM_Version oem;
            public byte display;
            public UInt32 Periferie;
            public byte VerzeHW;
            public double iVerzeSW;
            public double iVerzeLOADER;
            public double iVerzeMetrolog;
            public bool PrepinacServisni;
            public bool PrepinacMetrologicky;
            public UInt32 VyrobniCisloBaterie;
            public UInt32 VyrobniCisloBaterieModemu;
            public float ZbyvaKapacitaBaterie;
            public UInt32 CRCSW;
            public UInt32 CRCLOADER;
            public char Modifikace;
            public StatusWord OkamzityStatus = new StatusWord(0);
            public bool UmiBytPlynomer;
            public bool UmiFWCRC32;
            public DATETIMEFabric BuildSW;
            public DATETIMEFabric BuildLOADER;
            public DATETIMEFabric BuildMetrolog;
            public byte VariantaPristroje;
            public TEST_PRISTROJE PristupNaData;
            public string VerzeLOADERName = "";

            /// <summary>Sestaví konstanty z bloku CONST; kratší blok než Size vyvolá výjimku.</summary>
            public SYSTEMDATAKONST(byte[] data)
            {
                // A null array is reported as 0 bytes in the message instead of failing inside the
                // reader.
                if (data == null || data.Length < Size)
                    throw new ArgumentException("Krátký blok systémových konstant (" + (data == null ? 0 : data.Length) + " B, potřeba " + Size + " B).");
                BinaryReader br = new BinaryReader(new MemoryStream(data));
                VyrobniCisloPristroje = br.ReadUInt32();
                VyrobniCisloDesky = br.ReadUInt32();
                oem = (OEM_Version)br.ReadByte();
                display = br.ReadByte();
                // Typ and Umi_ELCOR3 are inherited from OBJEKTDATA, so the constant block fills
                // base-class fields as well as its own.
                Typ = (TYP)br.ReadUInt16();
                Periferie = br.ReadUInt32();
                VerzeHW = br.ReadByte();
                // The raw value is hundredths of a version; for example, 123 becomes 1.23.
                iVerzeSW = br.ReadUInt16() / 100.0;
                iVerzeLOADER = br.ReadUInt16() / 100.0;
                iVerzeMetrolog = br.ReadUInt16() / 100.0;
                // Only bits 0 and 1 are kept; any other bits in this byte are lost and Serialize
                // writes them as zero.
                byte prepinace = br.ReadByte();
                PrepinacServisni = (prepinace & 0x01) != 0;
                PrepinacMetrologicky = (prepinace & 0x02) != 0;
                VyrobniCisloBaterie = br.ReadUInt32();
                VyrobniCisloBaterieModemu = br.ReadUInt32();
                ZbyvaKapacitaBaterie = br.ReadSingle();
                CRCSW = br.ReadUInt32();
                CRCLOADER = br.ReadUInt32();
                // The single byte is taken as a character code as-is, and Serialize casts it back
                // to one byte, keeping only the low 8 bits.
                Modifikace = (char)br.ReadByte();
                // The StatusWord constructor expands the 64-bit value into per-bit states and a
                // list of the bits that are set.
                OkamzityStatus = new StatusWord(br.ReadUInt64());
                // Only bits 0 to 2 of this u16 are decoded; the rest are dropped and written back
                // as zero.
                ushort umi = br.ReadUInt16();
                UmiBytPlynomer = (umi & 0x01) != 0;
                UmiFWCRC32 = (umi & 0x02) != 0;
                Umi_ELCOR3 = (umi & 0x04) != 0;
                BuildSW = new DATETIMEFabric(br.ReadBytes(DATETIMEFabric.Size), 0);
                BuildLOADER = new DATETIMEFabric(br.ReadBytes(DATETIMEFabric.Size), 0);
                BuildMetrolog = new DATETIMEFabric(br.ReadBytes(DATETIMEFabric.Size), 0);
                VariantaPristroje = br.ReadByte();
                PristupNaData = (TEST_PRISTROJE)br.ReadByte();
                // TrimEnd removes only trailing zero padding, so a 16-character name with no
                // padding is kept whole.
                VerzeLOADERName = Encoding.ASCII.GetString(br.ReadBytes(DelkaJmenaLoaderu)).TrimEnd('\0');
            }

            public string VyrobniCisloPristrojeText
            {
                get { return VyrobniCisloPristroje.ToString(); }
            }

            public string VerzeSW
            {
                // The invariant culture always gives a dot and two decimals; for example, 1.2
                // becomes "1.20" whatever the system locale.
                get { return iVerzeSW.ToString("0.00", CultureInfo.InvariantCulture); }
            }

            public string VerzeLoader
            {
                get { return iVerzeLOADER.ToString("0.00", CultureInfo.InvariantCulture); }
            }

            public byte[] Serialize()
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(VyrobniCisloPristroje);
                bw.Write(VyrobniCisloDesky);
                bw.Write((byte)oem);
                bw.Write(display);
                bw.Write((UInt16)Typ);
                bw.Write(Periferie);
                bw.Write(VerzeHW);
                // Rounding is needed because the double is not exact: 1.23 * 100 gives 122.99999…,
                // which a plain cast would truncate to 122 instead of 123.
                bw.Write((UInt16)Math.Round(iVerzeSW * 100));
                bw.Write((UInt16)Math.Round(iVerzeLOADER * 100));
                bw.Write((UInt16)Math.Round(iVerzeMetrolog * 100));
                // The switch byte is rebuilt from the two flags, mirroring the masks used when
                // reading.
                bw.Write((byte)((PrepinacServisni ? 0x01 : 0) | (PrepinacMetrologicky ? 0x02 : 0)));
                bw.Write(VyrobniCisloBaterie);
                bw.Write(VyrobniCisloBaterieModemu);
                bw.Write(ZbyvaKapacitaBaterie);
                bw.Write(CRCSW);
                bw.Write(CRCLOADER);
                bw.Write((byte)Modifikace);
                bw.Write(OkamzityStatus.w64);
                bw.Write((UInt16)((UmiBytPlynomer ? 0x01 : 0) | (UmiFWCRC32 ? 0x02 : 0) | (Umi_ELCOR3 ? 0x04 : 0)));
                // One buffer is reused for all three build times; GetBytes refills it just before
                // each write, keeping the SW, LOADER, Metrolog order of the layout.
                byte[] datum = new byte[DATETIMEFabric.Size];
                foreach (DATETIMEFabric build in new[] { BuildSW, BuildLOADER, BuildMetrolog })
                {
                    build.GetBytes(datum, 0);
                    bw.Write(datum);
                }
                bw.Write(VariantaPristroje);
                bw.Write((byte)PristupNaData);
                // TextNaBajty cuts a longer name to 16 bytes and pads a shorter one with zeros, so
                // the image size never depends on the name length.
                bw.Write(Battery_Info.TextNaBajty(VerzeLOADERName, DelkaJmenaLoaderu));
                return ms.ToArray();
            }
        }
    }
}
