/*
 * Holds a device's production information and converts it to and from a fixed little-endian byte
 * image of Size bytes. The byte-array constructor reads the fields in layout order, and Serialize
 * writes them in that same order. The other two constructors start from default values, optionally
 * with a device type. Clone gives a copy that owns its own arrays, so changing the copy's MCC
 * codes or signature leaves the source unchanged.
 */
using System;
using System.IO;
using System.Text;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Výrobní informace přístroje (zapisují se při výrobě, čtou se k porovnání se SYSTEMDATAKONST).
    /// Obraz v bajtech (little endian, v pořadí položek): VyrobniCisloPristroje u32, VyrobniCisloDesky u32,
    /// Display u8, VerzeHW u8, oem u8, Periferie u32, Modifikace u8, Varianta u8, DeviceID u8, TypPristroje u16,
    /// MainBoardDailyChrg f32, DispDailyChrg f32, MCCRestriction 4 × i16 (kódy zemí MCC), InputBoardID u16, InputBoardSN u32,
    /// InputBoardVar u8, InputBoardVersion u8, InputBoardDailyChrg f32, OutOfFactoryAssembly u8,
    /// IdentifikacniCislo 16 B ASCII, PodpisID 64 B.
    /// </summary>
    public class VyrobniInformaceFabric : EntityFabric
    {
        public const int DelkaIdentifikacnihoCisla = 16;
        /// <summary>
        /// The terms follow the field order, with 8 for the four i16 MCC codes and 64 for the
        /// signature, for a total of 129 bytes.
        /// </summary>
        public const int Size = 4 + 4 + 1 + 1 + 1 + 4 + 1 + 1 + 1 + 2 + 4 + 4 + 8 + 2 + 4 + 1 + 1 + 4 + 1 + DelkaIdentifikacnihoCisla + 64;

        public UInt32 VyrobniCisloPristroje;
        public UInt32 VyrobniCisloDesky;
        public byte Display;
        public byte VerzeHW;
        public OEM_Version oem;
        public UInt32 Periferie;
        /// <summary>
        /// When built without an image, Modifikace and InputBoardVar default to 'A'; the byte
        /// constructor overwrites both.
        /// </summary>
        public char Modifikace = 'A';
        public byte Varianta;
        public byte DeviceID;
        public TYP TypPristroje;
        public float MainBoardDailyChrg;
        public float DispDailyChrg;
        public short[] MCCRestriction = new short[4];
        public UInt16 InputBoardID;
        public UInt32 InputBoardSN;
        public char InputBoardVar = 'A';
        public byte InputBoardVersion;
        public float InputBoardDailyChrg;
        public byte OutOfFactoryAssembly;
        public string IdentifikacniCislo = "";
        public byte[] PodpisID = new byte[64];

        public VyrobniInformaceFabric()
        {
        }

        public VyrobniInformaceFabric(TYP typPristroje)
        {
            TypPristroje = typPristroje;
        }

        /// <summary>Sestaví výrobní informace z obrazu v bajtech; krátký obraz vyvolá výjimku.</summary>
        public VyrobniInformaceFabric(byte[] data)
        {
            // Only a minimum length is checked; anything past the first 129 bytes is ignored.
            if (data == null || data.Length < Size) throw new ArgumentException("Krátká data výrobních informací (" + (data == null ? 0 : data.Length) + " B, potřeba " + Size + " B).");
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            VyrobniCisloPristroje = br.ReadUInt32();
            VyrobniCisloDesky = br.ReadUInt32();
            Display = br.ReadByte();
            VerzeHW = br.ReadByte();
            oem = (OEM_Version)br.ReadByte();
            Periferie = br.ReadUInt32();
            Modifikace = (char)br.ReadByte();
            Varianta = br.ReadByte();
            DeviceID = br.ReadByte();
            TypPristroje = (TYP)br.ReadUInt16();
            MainBoardDailyChrg = br.ReadSingle();
            DispDailyChrg = br.ReadSingle();
            // The loop length comes from the field initializer, so exactly four codes (8 bytes)
            // are read.
            for (int i = 0; i < MCCRestriction.Length; i++) MCCRestriction[i] = br.ReadInt16();
            InputBoardID = br.ReadUInt16();
            InputBoardSN = br.ReadUInt32();
            InputBoardVar = (char)br.ReadByte();
            InputBoardVersion = br.ReadByte();
            InputBoardDailyChrg = br.ReadSingle();
            OutOfFactoryAssembly = br.ReadByte();
            // Trailing zero padding is removed here; Serialize pads the text back to 16 bytes.
            IdentifikacniCislo = Encoding.ASCII.GetString(br.ReadBytes(DelkaIdentifikacnihoCisla)).TrimEnd('\0');
            // PodpisID is already a 64-byte array when this runs, so its length sets how many
            // signature bytes are read.
            PodpisID = br.ReadBytes(PodpisID.Length);
        }

        public void SetTypPristroje(TYP typ)
        {
            TypPristroje = typ;
        }

        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            bw.Write(VyrobniCisloPristroje);
            bw.Write(VyrobniCisloDesky);
            bw.Write(Display);
            bw.Write(VerzeHW);
            bw.Write((byte)oem);
            bw.Write(Periferie);
            bw.Write((byte)Modifikace);
            bw.Write(Varianta);
            bw.Write(DeviceID);
            bw.Write((UInt16)TypPristroje);
            bw.Write(MainBoardDailyChrg);
            bw.Write(DispDailyChrg);
            // The image stays Size bytes only while MCCRestriction has four elements, because
            // every element is written.
            foreach (short mcc in MCCRestriction) bw.Write(mcc);
            bw.Write(InputBoardID);
            bw.Write(InputBoardSN);
            // Only the low byte of each character is stored, matching the single-byte read in the
            // constructor.
            bw.Write((byte)InputBoardVar);
            bw.Write(InputBoardVersion);
            bw.Write(InputBoardDailyChrg);
            bw.Write(OutOfFactoryAssembly);
            // An identification number longer than 16 ASCII bytes is cut off, and a null value
            // becomes 16 zero bytes.
            bw.Write(Battery_Info.TextNaBajty(IdentifikacniCislo, DelkaIdentifikacnihoCisla));
            // This writes a fixed 64 bytes, so PodpisID must hold at least 64; extra bytes are not
            // written.
            bw.Write(PodpisID, 0, 64);
            return ms.ToArray();
        }

        public override object Clone()
        {
            // MemberwiseClone copies value fields and strings directly; the two arrays are cloned
            // next so the copy does not share them with the source.
            VyrobniInformaceFabric kopie = (VyrobniInformaceFabric)MemberwiseClone();
            kopie.MCCRestriction = (short[])MCCRestriction.Clone();
            kopie.PodpisID = (byte[])PodpisID.Clone();
            return kopie;
        }
    }
}
