using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>Společný předek výrobních dat přístroje, která se kopírují (Clone).</summary>
    public abstract class EntityFabric : ICloneable
    {
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Informace, kterou modul zařízení vrací o svém firmwaru: verze u16 (× 100) a CRC programu u16, little endian.
    /// Ovladač ji ukládá do ZARIZENIDATA.ModulInfo.
    /// </summary>
    public abstract class EntityModul
    {
        public const int Size = 4;

        public double iVerzeSW;
        public ushort CRC;

        protected EntityModul(byte[] data)
        {
            if (data == null || data.Length < Size) throw new ArgumentException("Krátká informace modulu (" + (data == null ? 0 : data.Length) + " B).");
            iVerzeSW = BitConverter.ToUInt16(data, 0) / 100.0;
            CRC = BitConverter.ToUInt16(data, 2);
        }

        /// <summary>Verze s dvěma desetinnými místy v místním formátu (volající mění čárku na tečku).</summary>
        public string VerzeSW
        {
            get { return iVerzeSW.ToString("0.00"); }
        }
    }

    public static partial class PARAM
    {
        /// <summary>Informace rozšiřujícího modulu (EXT1, BG4 ...).</summary>
        public class PARAM_EXT1 : EntityModul
        {
            public PARAM_EXT1(byte[] data) : base(data) { }
            public ushort CRC_APP_Vypoctene { get { return CRC; } }
        }

        /// <summary>Informace modulu indexeru / enkodéru (SCR, NAMUR, HF, TMR).</summary>
        public class PARAMSCRNAMUR3 : EntityModul
        {
            public PARAMSCRNAMUR3(byte[] data) : base(data) { }
            public ushort CRC_APP_Vypoctene { get { return CRC; } }
        }

        /// <summary>Informace modulu převodníku RPV (MaxiElcor).</summary>
        public class PARAMMAXIELCOR : EntityModul
        {
            public PARAMMAXIELCOR(byte[] data) : base(data) { }
            public ushort CRCProgramu { get { return CRC; } }
        }

        /// <summary>Informace digitálního čidla tlaku / teploty.</summary>
        public class PARAMTLAKTEPLOTA : EntityModul
        {
            public PARAMTLAKTEPLOTA(byte[] data) : base(data) { }
        }

        /// <summary>Informace čidla tlaku s hloubkou (EDT 129).</summary>
        public class PARAMEDT129 : EntityModul
        {
            public PARAMEDT129(byte[] data) : base(data) { }
        }

        /// <summary>Informace o modulu (spotřebiči) přístroje, jako řádek tabulky VLASTNOSTIBATERII.</summary>
        public class MODULEINFODATA
        {
            public TYP_MODULE_INFO moduleTyp;
            public ushort moduleID;
            public UInt32 serialNo;
            public string moduleName = "";
            public string customersMod = "";
        }

        /// <summary>Modul na adrese a portu přístroje.</summary>
        public class T_Module_Info
        {
            public byte Address;
            public ZARIZENIPORT Typ;
            public MODULEINFODATA modul = new MODULEINFODATA();
        }

        /// <summary>
        /// Seznam modulů přístroje (blok SpotrebicInfo, odpověď GET_MODULE_INFO / READ_SUBASSEMBLY): počet u8 a pro
        /// každý modul Address u8, port u8, moduleTyp u16, moduleID u16, serialNo u32, moduleName 16 B ASCII,
        /// customersMod 16 B ASCII (little endian, texty doplněné nulami).
        /// </summary>
        public class MODULYINFO
        {
            public const int DelkaModulu = 1 + 1 + 2 + 2 + 4 + 2 * VLASTNOSTIBATERII.DelkaJmena;

            public List<T_Module_Info> Moduly = new List<T_Module_Info>();

            public MODULYINFO(byte[] data)
            {
                if (data == null || data.Length < 1 || data.Length < 1 + data[0] * DelkaModulu)
                    throw new ArgumentException("Krátký seznam modulů (" + (data == null ? 0 : data.Length) + " B).");
                BinaryReader br = new BinaryReader(new MemoryStream(data));
                int pocet = br.ReadByte();
                for (int i = 0; i < pocet; i++)
                {
                    T_Module_Info m = new T_Module_Info { Address = br.ReadByte(), Typ = (ZARIZENIPORT)br.ReadByte() };
                    m.modul.moduleTyp = (TYP_MODULE_INFO)br.ReadUInt16();
                    m.modul.moduleID = br.ReadUInt16();
                    m.modul.serialNo = br.ReadUInt32();
                    m.modul.moduleName = Encoding.ASCII.GetString(br.ReadBytes(VLASTNOSTIBATERII.DelkaJmena)).TrimEnd('\0');
                    m.modul.customersMod = Encoding.ASCII.GetString(br.ReadBytes(VLASTNOSTIBATERII.DelkaJmena)).TrimEnd('\0');
                    Moduly.Add(m);
                }
            }
        }

        /// <summary>
        /// Kalibrace barometrického čidla v jeho EEPROM. Záznam začíná na adrese 5: kalibrace čidla 15 B
        /// (adresy 5-19, přenáší se beze změny), Digit f32 (adresa 20), Offset f32 (24, v digitech), rezerva 2 B (28).
        /// Data je po Serialize obraz bloku EEPROM od adresy 0 (30 B; adresy 0-4 nuly), index = adresa.
        /// </summary>
        public class FLASHBAROM
        {
            public const int Adresa = 5;
            public const int Size = 25;

            public byte[] Kalibrace = new byte[15];
            public float Digit = 1f;
            public float Offset;
            public byte[] Rezerva = new byte[2];
            public byte[] Data = new byte[Adresa + Size];

            public void Deserialize(Stream stream)
            {
                BinaryReader br = new BinaryReader(stream);
                if (stream.Length - stream.Position < Size) throw new ArgumentException("Krátký záznam barometrického čidla.");
                Kalibrace = br.ReadBytes(15);
                Digit = br.ReadSingle();
                Offset = br.ReadSingle();
                Rezerva = br.ReadBytes(2);
            }

            public void Serialize(Stream stream)
            {
                BinaryWriter bw = new BinaryWriter(stream);
                bw.Write(Kalibrace, 0, 15);
                bw.Write(Digit);
                bw.Write(Offset);
                bw.Write(Rezerva, 0, 2);
                Data = new byte[Adresa + Size];
                Buffer.BlockCopy(Kalibrace, 0, Data, Adresa, 15);
                Buffer.BlockCopy(BitConverter.GetBytes(Digit), 0, Data, 20, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(Offset), 0, Data, 24, 4);
                Buffer.BlockCopy(Rezerva, 0, Data, 28, 2);
            }
        }

        /// <summary>
        /// Korekční tabulka plynoměru ze souboru SFG15 (INI): [Identification] "Serial number", [Correction]
        /// body "Q1".."Qn" (průtok m3/h) a "E1".."En" (chyba %). Tabulka je platná (TabulkaPlatna = 165), má-li
        /// soubor výrobní číslo a 2 až MaxBodu bodů se vzestupným průtokem; jinak je TabulkaPlatna 0.
        /// Zápis (Serialize): adresa zařízení u8, port u8, vstup u8, TabulkaPlatna u8, počet bodů u8, body (Q f32, E f32).
        /// </summary>
        public class FLASHKOREKCEPLYNOMERU_1
        {
            public const byte Platna = 165;

            public byte TabulkaPlatna;
            public string VyrobniCislo = "";
            public List<float> Prutoky = new List<float>();
            public List<float> Chyby = new List<float>();
            public ZARIZENIDATA Zarizeni;
            public int Vstup;

            protected virtual int MaxBodu { get { return 10; } }

            public FLASHKOREKCEPLYNOMERU_1(string file, ZARIZENIDATA zarizeni, int vstup)
            {
                Zarizeni = zarizeni;
                Vstup = vstup;
                IniReader ini = new IniReader(file);
                VyrobniCislo = ini.GetValue("Identification", "Serial number");
                for (int i = 1; ini.Existkey("Correction", "Q" + i); i++)
                {
                    Prutoky.Add((float)ini.GetDouble("Correction", "Q" + i));
                    Chyby.Add((float)ini.GetDouble("Correction", "E" + i));
                }
                bool vzestupne = Prutoky.Zip(Prutoky.Skip(1), (a, b) => a < b).All(x => x);
                TabulkaPlatna = VyrobniCislo != "" && Prutoky.Count >= 2 && Prutoky.Count <= MaxBodu && vzestupne ? Platna : (byte)0;
            }

            public virtual byte[] Serialize()
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Zarizeni.Adresa);
                bw.Write((byte)Zarizeni.Bit_PORT);
                bw.Write((byte)Vstup);
                bw.Write(TabulkaPlatna);
                bw.Write((byte)Prutoky.Count);
                for (int i = 0; i < Prutoky.Count; i++)
                {
                    bw.Write(Prutoky[i]);
                    bw.Write(Chyby[i]);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Korekční tabulka pro přístroje, které umí být plynoměrem: až 16 bodů a za tabulkou výrobní číslo
        /// plynoměru (16 B ASCII).
        /// </summary>
        public class FLASHKOREKCEPLYNOMERU_2 : FLASHKOREKCEPLYNOMERU_1
        {
            public FLASHKOREKCEPLYNOMERU_2(string file, ZARIZENIDATA zarizeni, int vstup)
                : base(file, zarizeni, vstup)
            {
            }

            protected override int MaxBodu { get { return 16; } }

            public override byte[] Serialize()
            {
                return base.Serialize().Concat(Battery_Info.TextNaBajty(VyrobniCislo, 16)).ToArray();
            }
        }

        /// <summary>
        /// Kalibrace čtyřvodičového čidla PT1000 ze souboru čidla (INI, DB.Cidlo_INI): [Parametry] "VyrobniCislo",
        /// "R0", "A", "B" (Callendar-Van Dusen). Zápis (Serialize): blok u8, VyrobniCisloCidla1 u32, R0 f32, A f32,
        /// B f32, referenční odpor RN f32.
        /// </summary>
        public class PARAMTEPLOTA_4W
        {
            public byte Blok;
            public UInt32 VyrobniCisloCidla1;
            public float R0;
            public float A;
            public float B;
            public float RN;

            public PARAMTEPLOTA_4W(string file, byte blok, double rN)
            {
                IniReader ini = new IniReader(file);
                Blok = blok;
                RN = (float)rN;
                VyrobniCisloCidla1 = Convert.ToUInt32(ini.GetValue("Parametry", "VyrobniCislo", "0"));
                R0 = (float)ini.GetDouble("Parametry", "R0");
                A = (float)ini.GetDouble("Parametry", "A");
                B = (float)ini.GetDouble("Parametry", "B");
            }

            public byte[] Serialize()
            {
                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(Blok);
                bw.Write(VyrobniCisloCidla1);
                bw.Write(R0);
                bw.Write(A);
                bw.Write(B);
                bw.Write(RN);
                return ms.ToArray();
            }
        }

        /// <summary>Strom parametrů jako XML: element uzlu se jménem třídy objektu a veřejnými poli jako atributy.</summary>
        public class TreeStructureXML
        {
            public string ParamAsXML(TreeStructure param)
            {
                return new XDocument(Uzel(param.Root)).ToString();
            }

            static XElement Uzel(TreeNodeStructure uzel)
            {
                XElement e = new XElement(uzel.Objekt.GetType().Name);
                foreach (FieldInfo f in uzel.Objekt.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object hodnota = f.GetValue(uzel.Objekt);
                    if (hodnota != null && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || hodnota is string))
                        e.SetAttributeValue(f.Name, Convert.ToString(hodnota, System.Globalization.CultureInfo.InvariantCulture));
                }
                foreach (TreeNodeStructure potomek in uzel.Nodes) e.Add(Uzel(potomek));
                return e;
            }
        }
    }

    /// <summary>
    /// Tabulky v paměti přístroje (odpověď OPERACE_DEGRADACE): pro každou tabulku eTABULKY adresa u32 a délka u16
    /// v pořadí výčtu. Tabulka hesel: hlavní heslo 8 B a 50 × (ID u16, heslo 8 B), tabulka klíčů: hlavní klíč 16 B
    /// a 7 klíčů po 16 B; obě končí CRC-16 (Modbus) u16 předchozích bajtů.
    /// </summary>
    public class TabulkyKompresibility
    {
        public enum eTABULKY
        {
            PASSWORDCONFIG,
            CRYPTKEY,
            ALGORITMY = PASSWORDCONFIG,
            KLICE = CRYPTKEY
        }

        const int DelkaHesla = 8;
        readonly byte[][] adresy = new byte[2][];

        public PasswordsFabric ehesloConfig;
        public CryptKeysFabric ekeyCrypt;

        public TabulkyKompresibility(byte[] data)
        {
            if (data == null || data.Length < 12) throw new ArgumentException("Krátký seznam tabulek (" + (data == null ? 0 : data.Length) + " B).");
            for (int i = 0; i < adresy.Length; i++) adresy[i] = data.Skip(6 * i).Take(6).ToArray();
        }

        /// <summary>Adresa u32 a délka u16 tabulky pro čtení (COMMAND.READ / READ_SHA1).</summary>
        public byte[] GetAddressAndLength(eTABULKY tabulka)
        {
            return (byte[])adresy[(int)tabulka].Clone();
        }

        public void DeserializeTab(eTABULKY tabulka, Stream stream, object volba = null)
        {
            byte[] data = new BinaryReader(stream).ReadBytes((int)(stream.Length - stream.Position));
            int delka = tabulka == eTABULKY.PASSWORDCONFIG
                ? DelkaHesla + PasswordsFabric.PocetHesel * (2 + DelkaHesla)
                : CryptKeysFabric.DelkaKlice * (1 + CryptKeysFabric.PocetKlicu);
            if (data.Length < delka + 2) throw new ArgumentException("Krátká tabulka " + tabulka + " (" + data.Length + " B).");
            bool crcOK = BitConverter.ToUInt16(data, delka) == MODBUS.Modbus.CRCModbus(data, delka);
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            if (tabulka == eTABULKY.PASSWORDCONFIG)
            {
                ehesloConfig = new PasswordsFabric { IsOK_CRC = crcOK };
                ehesloConfig.PasswordMain = Text(br.ReadBytes(DelkaHesla));
                for (int i = 0; i < PasswordsFabric.PocetHesel; i++)
                {
                    ushort id = br.ReadUInt16();
                    ehesloConfig.Password[i] = new Password_ID(Text(br.ReadBytes(DelkaHesla)), id);
                }
            }
            else
            {
                ekeyCrypt = new CryptKeysFabric { IsOK_CRC = crcOK };
                ekeyCrypt.CryptKeysMainRaw = br.ReadBytes(CryptKeysFabric.DelkaKlice);
                for (int i = 0; i < CryptKeysFabric.PocetKlicu; i++) ekeyCrypt.CryptKeysRaw[i] = br.ReadBytes(CryptKeysFabric.DelkaKlice);
            }
        }

        static string Text(byte[] b)
        {
            return Encoding.ASCII.GetString(b).TrimEnd('\0');
        }
    }
}
