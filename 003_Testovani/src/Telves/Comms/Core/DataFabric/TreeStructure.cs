/*
 * Parses the device parameter block into a tree of parameter objects, lets callers query and edit
 * that tree, and writes it back in the same byte layout. TreeStructure reads records recursively
 * in pre-order. NovyObjekt picks each object's class from the record type and the tree depth, and
 * the object's CtiData reads its own data. Serialize walks the tree in the same order and calls
 * ZapisData. For each class, the field order in CtiData must match the order in ZapisData, or a
 * read-write round trip shifts every later field. After parsing, the constructor links each
 * correction counter to the counter it references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;

namespace Telves.Comms.Core.DataFabric
{
    public static partial class PARAM
    {
        /// <summary>
        /// Strom parametrů přístroje (blok PacketGroup.PARAM). Obraz v bajtech, little endian, je záznam kořene
        /// (SystemData) a za ním záznamy potomků do hloubky (pre-order). Záznam:
        /// <code>
        /// Typ u16, Cislo u8, PocetPotomku u8, DelkaDat u16, data (DelkaDat B, viz CtiData/ZapisData tříd)
        /// </code>
        /// Potomci kořene jsou zařízení (ZARIZENIDATA a odvozené), hlubší uzly objekty a veličiny
        /// (OBJEKTCISLODATA a odvozené); třídu určuje Typ (NovyObjekt). Řetězce v datech jsou délka (7bit) + UTF-8.
        /// </summary>
        public class TreeStructure
        {
            /// <summary>
            /// Header size is Typ u16 + Cislo u8 + PocetPotomku u8 + DelkaDat u16 = 2 + 1 + 1 + 2 =
            /// 6 bytes.
            /// </summary>
            const int DelkaHlavicky = 6;

            public SYSTEMDATAKONST ConstParam;
            /// <summary>
            /// Same object as Root.Objekt; the constructor casts the root object to SYSTEMDATA.
            /// </summary>
            public SYSTEMDATA SystemData;
            /// <summary>Kořen stromu; jeho Objekt je SystemData.</summary>
            public TreeNodeStructure Root;
            /// <summary>Data pro příští zápis do flash přístroje (korekční tabulky, kalibrace čidel).</summary>
            public object FlashForWrite;

            /// <summary>Sestaví strom z bloku PARAM; krátký nebo useknutý blok vyvolá výjimku.</summary>
            public TreeStructure(byte[] data, SYSTEMDATAKONST constParam)
            {
                ConstParam = constParam;
                // At least one full record header must be present before the root can be read.
                if (data == null || data.Length < DelkaHlavicky)
                    throw new ArgumentException("Krátký blok parametrů (" + (data == null ? 0 : data.Length) + " B).");
                BinaryReader br = new BinaryReader(new MemoryStream(data));
                // The root is read at depth 0, where NovyObjekt always creates a SYSTEMDATA
                // whatever the type, so the cast on the next line cannot fail.
                Root = CtiUzel(br, null, 0);
                SystemData = (SYSTEMDATA)Root.Objekt;
                // Umi_ELCOR3 is not part of the SYSTEMDATA record data, so it comes only from the
                // constants block and stays false when there is none.
                if (constParam != null) SystemData.Umi_ELCOR3 = constParam.Umi_ELCOR3;
                // References are resolved only after the whole tree exists, because the referenced
                // counter may come later in pre-order. A reference with no matching object stays
                // null.
                foreach (CITACKORDATA kor in ListOfVeliciny(v => v is CITACKORDATA))
                    kor.AdresaDatCitace.TypCisloObjekt = FindObjectTypCislo(kor.AdresaDatCitace.Typ, kor.AdresaDatCitace.Cislo);
            }

            /// <summary>Strom ze souboru DT (ContentDT): bloky PARAM a CONST.</summary>
            public TreeStructure(string file)
                : this(ContentDT.Load(file))
            {
            }

            /// <summary>
            /// The CONST block is optional; without it ConstParam is null and SystemData.Umi_ELCOR3
            /// keeps its default.
            /// </summary>
            TreeStructure(ContentDT dt)
                : this(dt.Get(PacketGroup.PARAM), dt.IsGroup(PacketGroup.CONST) ? new SYSTEMDATAKONST(dt.Get(PacketGroup.CONST)) : null)
            {
            }

            /// <summary>
            /// Reads one record and then its children. hloubka is 0 for the root, 1 for devices and
            /// higher for objects and quantities.
            /// </summary>
            TreeNodeStructure CtiUzel(BinaryReader br, TreeNodeStructure rodic, int hloubka)
            {
                // The header length is checked first, so a truncated block gives an
                // ArgumentException with the position instead of an EndOfStreamException.
                if (br.BaseStream.Length - br.BaseStream.Position < DelkaHlavicky)
                    throw new ArgumentException("Blok parametrů je useknutý (pozice " + br.BaseStream.Position + ").");
                TYP typ = (TYP)br.ReadUInt16();
                byte cislo = br.ReadByte();
                int pocet = br.ReadByte();
                int delka = br.ReadUInt16();
                // The declared data length must still fit in the stream; otherwise the block is
                // cut short inside this object.
                if (br.BaseStream.Length - br.BaseStream.Position < delka)
                    throw new ArgumentException("Blok parametrů je useknutý (data objektu " + typ + ").");
                // Typ is assigned after creation, so the root keeps its header type even though
                // NovyObjekt ignores the type at depth 0.
                OBJEKTDATA objekt = NovyObjekt(typ, hloubka);
                objekt.Typ = typ;
                // Only numbered objects keep the header number. For other objects the byte is
                // dropped, and Serialize writes 0 in its place.
                if (objekt is OBJEKTCISLODATA) ((OBJEKTCISLODATA)objekt).Cislo = cislo;
                try
                {
                    // The object reads from a private stream of exactly delka bytes, so a CtiData
                    // that reads fewer bytes does not shift the main stream. The unread bytes are
                    // skipped and are not written back by Serialize. Reading past delka raises
                    // EndOfStreamException, which is turned into an ArgumentException.
                    objekt.CtiData(new BinaryReader(new MemoryStream(br.ReadBytes(delka))));
                }
                catch (EndOfStreamException)
                {
                    throw new ArgumentException("Krátká data objektu " + typ + " (" + delka + " B).");
                }
                // Parent links are set before the children are read, so each child record is
                // attached to a fully built parent node.
                TreeNodeStructure uzel = new TreeNodeStructure { Objekt = objekt, Parent = rodic };
                objekt.OwnerTreeNodeStructure = uzel;
                objekt.Parent = rodic == null ? null : rodic.Objekt;
                // Children follow straight after the parent's data, which is what makes the layout
                // pre-order. pocet comes from a byte, so there are at most 255 children.
                for (int i = 0; i < pocet; i++) uzel.Nodes.Add(CtiUzel(br, uzel, hloubka + 1));
                return uzel;
            }

            /// <summary>Objekt podle typu: v hloubce 0 SystemData, v hloubce 1 zařízení, hlouběji objekty.</summary>
            static OBJEKTDATA NovyObjekt(TYP typ, int hloubka)
            {
                // Depth 0 always gives SystemData; the switch below is used only for deeper
                // records.
                if (hloubka == 0) return new SYSTEMDATA();
                // The switch does not check depth. For example, TYP.ANALOG at depth 1 becomes
                // ANALOGDATA, not a device.
                switch (typ)
                {
                    case TYP.ZARIZENI_AJ_A4_A20: case TYP.ZARIZENI_TLAKELGAS: return new TLAKELGASDATA();
                    case TYP.HWMEL_COR: case TYP.HWMEL_COR2: case TYP.HWM_EVC04: return new HWMELCOR2DATA();
                    case TYP.M_PC_COM: case TYP.P_M_PC_COM: return new DISPLAYDATA();
                    case TYP.T4W_PT1000: return new TEPLOTA_4WDATA();
                    case TYP.MODEM: return new MODEMDATA();
                    case TYP.ANALOG: case TYP.POCITANE: return new ANALOGDATA();
                    case TYP.CITAC_KOREKCE: return new CITACKORDATA();
                    case TYP.CITAC_PULZU: return new CITACDATA();
                }
                // Two numeric types with no named case also map to a pulse counter.
                if (typ == (TYP)CitacTestuPristroje || typ == (TYP)CitacTestuModulu) return new CITACDATA();
                // Unknown types fall back to a generic device at depth 1 and to a plain quantity
                // deeper, so unknown records still round-trip their raw fields.
                return hloubka == 1 ? new ZARIZENIDATA() : new VELICINADATA();
            }

            /// <summary>Typy počítadel, jak je čtou testy (Testy.OPERACE_TEST_PRISTROJE, OPERACE_TEST_MODULU).</summary>
            const int CitacTestuPristroje = 32, CitacTestuModulu = 53;

            /// <summary>Obraz stromu v bajtech pro zápis parametrů (WRITE_PARAM).</summary>
            public byte[] Serialize()
            {
                MemoryStream ms = new MemoryStream();
                ZapisUzel(new BinaryWriter(ms), Root);
                return ms.ToArray();
            }

            /// <summary>
            /// The data is written to a separate stream first, because the header needs its length
            /// before the data itself. The format holds at most 255 children and 65535 data bytes
            /// per record.
            /// </summary>
            static void ZapisUzel(BinaryWriter bw, TreeNodeStructure uzel)
            {
                MemoryStream data = new MemoryStream();
                uzel.Objekt.ZapisData(new BinaryWriter(data));
                bw.Write((UInt16)uzel.Objekt.Typ);
                // Objects without a number write 0, the same value CtiUzel ignores for them.
                bw.Write(uzel.Objekt is OBJEKTCISLODATA ? ((OBJEKTCISLODATA)uzel.Objekt).Cislo : (byte)0);
                bw.Write((byte)uzel.Nodes.Count);
                bw.Write((UInt16)data.Length);
                bw.Write(data.ToArray());
                // Children are written after their parent in list order, mirroring CtiUzel.
                foreach (TreeNodeStructure potomek in uzel.Nodes) ZapisUzel(bw, potomek);
            }

            /// <summary>Hlavní hardware přístroje: první zařízení stromu.</summary>
            public ZARIZENIDATA ZarizeniHW
            {
                // First device in Root.Nodes order, or null when the root has no device children.
                get { return ListOfZarizeni().FirstOrDefault(); }
            }

            public List<ZARIZENIDATA> ListOfZarizeni(Func<ZARIZENIDATA, bool> podminka = null)
            {
                // Looks only at direct children of the root; OfType skips any child that is not a
                // device.
                return Root.Nodes.Select(n => n.Objekt).OfType<ZARIZENIDATA>().Where(z => podminka == null || podminka(z)).ToList();
            }

            public ZARIZENIDATA FindZarizeni(TYP typ)
            {
                return ListOfZarizeni(z => z.Typ == typ).FirstOrDefault();
            }

            public ZARIZENIDATA FindZarizeni(TYP typ, byte adresa, ZARIZENIPORT port)
            {
                // Type, address and port must all match; the first match in tree order wins.
                return ListOfZarizeni(z => z.Typ == typ && z.Adresa == adresa && z.Bit_PORT == port).FirstOrDefault();
            }

            /// <summary>Veličiny všech zařízení v pořadí stromu.</summary>
            public List<VELICINADATA> ListOfVeliciny(Func<VELICINADATA, bool> podminka = null)
            {
                // ListOfAll walks the root's descendants depth-first without the root itself, so
                // quantities come in pre-order across all devices.
                return Root.ListOfAll(o => o is VELICINADATA).Cast<VELICINADATA>().Where(v => podminka == null || podminka(v)).ToList();
            }

            /// <summary>První objekt daného typu (s libovolným číslem).</summary>
            public OBJEKTDATA FindObjectTypCislo(TYP typ)
            {
                // Matches any number and returns the first in pre-order, or null when there is
                // none.
                return Root.ListOfAll(o => o is OBJEKTCISLODATA && o.Typ == typ).FirstOrDefault();
            }

            public OBJEKTDATA FindObjectTypCislo(TYP typ, int cislo)
            {
                return Root.FindObjectCislo(typ, cislo);
            }

            /// <summary>
            /// Přenese nastavení vstupu čítače (VF vstup, směr Wiegand, enkodér, digit) na čítače odvozené z téhož
            /// vstupu téhož zařízení; s vcetneKorekce také na korekční čítače, které na čítač odkazují.
            /// </summary>
            public void PrepisDoOdvozeneVeliciny(CITACDATA citac, bool vcetneKorekce)
            {
                // Targets are other counters on the same device object with the same input. For
                // example, a counter on input 2 copies its settings to every other counter on
                // input 2 of that device, but not to counters on input 3.
                foreach (CITACDATA c in ListOfVeliciny(v => v is CITACDATA && v != citac && v.Parent == citac.Parent && v.Vstup == citac.Vstup))
                {
                    c.Bit_VFVstup = citac.Bit_VFVstup;
                    c.Bit_SmerWiegand = citac.Bit_SmerWiegand;
                    c.TypEncoderu = citac.TypEncoderu;
                    c.DigitZakladni = citac.DigitZakladni;
                }
                // Without vcetneKorekce only the counters are updated and correction counters keep
                // their input.
                if (!vcetneKorekce) return;
                // Matching uses the object reference resolved in the constructor. A correction
                // counter whose reference stayed null, or points to another counter, is not
                // changed.
                foreach (CITACKORDATA kor in ListOfVeliciny(v => v is CITACKORDATA && ((CITACKORDATA)v).AdresaDatCitace.TypCisloObjekt == citac))
                    kor.Vstup = citac.Vstup;
            }

            /// <summary>Text v ANSI (Windows-1250), jak ho přístroj ukládá.</summary>
            public static byte[] GetAnsiStringFromUnicode(string text)
            {
                // A null text gives an empty byte array rather than an exception.
                return Encoding.GetEncoding(1250).GetBytes(text ?? "");
            }
        }

        /// <summary>Uzel stromu parametrů: objekt a jeho potomci.</summary>
        public class TreeNodeStructure
        {
            public OBJEKTDATA Objekt;
            public TreeNodeStructure Parent;
            public List<TreeNodeStructure> Nodes = new List<TreeNodeStructure>();

            /// <summary>
            /// Yields descendants lazily in pre-order, each node before its children; the node
            /// itself is not included.
            /// </summary>
            IEnumerable<TreeNodeStructure> Potomci()
            {
                foreach (TreeNodeStructure n in Nodes)
                {
                    yield return n;
                    foreach (TreeNodeStructure p in n.Potomci()) yield return p;
                }
            }

            /// <summary>Objekty všech potomků (do hloubky), které splní podmínku.</summary>
            public List<OBJEKTDATA> ListOfAll(Func<OBJEKTDATA, bool> podminka = null)
            {
                return Potomci().Select(n => n.Objekt).Where(o => podminka == null || podminka(o)).ToList();
            }

            public OBJEKTCISLODATA FindObjectCislo(TYP typ, int cislo)
            {
                // The cast cannot fail because the filter admits only numbered objects; the result
                // is null when nothing matches.
                return (OBJEKTCISLODATA)ListOfAll(o => o is OBJEKTCISLODATA && o.Typ == typ && ((OBJEKTCISLODATA)o).Cislo == cislo).FirstOrDefault();
            }
        }

        /// <summary>
        /// Systémová data přístroje (kořen stromu parametrů). Data: Protokol, Protokol_0, Protokol_IRHlavice,
        /// Rychlost_0, Rychlost_IRHlavice (u8 každý), Adresa1 u16, Adresa2 u8, bity u8 (bit 0 BitIR_Kryptovat),
        /// JazykPristroje u8, řetězce Nazev, PIN, SpecialInicializace, UzivatelskeJmeno, Heslo, IPAdresaRegistrace,
        /// ModemCisloSIM, CislaSMS, VerzeTelvesu.
        /// </summary>
        public class SYSTEMDATA : OBJEKTDATA
        {
            /// <summary>Kódy rychlostí (Rychlost_0, Rychlost_IRHlavice) jsou indexy do této tabulky [Bd].</summary>
            public static readonly int[] Rychlosti = { 300, 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

            public PROTOCOLS Protokol;
            public PROTOCOLS Protokol_0;
            public PROTOCOLS Protokol_IRHlavice;
            public byte Rychlost_0;
            public byte Rychlost_IRHlavice;
            public ushort Adresa1;
            public byte Adresa2;
            public bool BitIR_Kryptovat;
            public byte JazykPristroje;
            /// <summary>Název přístroje.</summary>
            public string Nazev = "";
            public string PIN = "";
            public string SpecialInicializace = "";
            public string UzivatelskeJmeno = "";
            public string Heslo = "";
            public string IPAdresaRegistrace = "";
            public string ModemCisloSIM = "";
            public string CislaSMS = "";
            public string VerzeTelvesu = "";

            public int Rychlost_0Baud
            {
                // The stored code is an index, so code 5 gives 9600 Bd; a code of 10 or more
                // throws IndexOutOfRangeException.
                get { return Rychlosti[Rychlost_0]; }
                set { Rychlost_0 = KodRychlosti(value); }
            }

            public int Rychlost_IRHlaviceBaud
            {
                get { return Rychlosti[Rychlost_IRHlavice]; }
                set { Rychlost_IRHlavice = KodRychlosti(value); }
            }

            static byte KodRychlosti(int baud)
            {
                // Only exact table values are accepted. For example, 9600 gives code 5, while
                // 14400 is not in the table and throws.
                int kod = Array.IndexOf(Rychlosti, baud);
                if (kod < 0) throw new ArgumentException("Nepodporovaná rychlost " + baud + " Bd.");
                return (byte)kod;
            }

            public override void CtiData(BinaryReader br)
            {
                Protokol = (PROTOCOLS)br.ReadByte();
                Protokol_0 = (PROTOCOLS)br.ReadByte();
                Protokol_IRHlavice = (PROTOCOLS)br.ReadByte();
                Rychlost_0 = br.ReadByte();
                Rychlost_IRHlavice = br.ReadByte();
                Adresa1 = br.ReadUInt16();
                Adresa2 = br.ReadByte();
                // Only bit 0 is kept; the other bits of this byte are written back as 0.
                BitIR_Kryptovat = (br.ReadByte() & 0x01) != 0;
                JazykPristroje = br.ReadByte();
                // BinaryReader.ReadString reads a 7-bit encoded length and then UTF-8 bytes, which
                // matches BinaryWriter.Write(string) in ZapisData.
                Nazev = br.ReadString();
                PIN = br.ReadString();
                SpecialInicializace = br.ReadString();
                UzivatelskeJmeno = br.ReadString();
                Heslo = br.ReadString();
                IPAdresaRegistrace = br.ReadString();
                ModemCisloSIM = br.ReadString();
                CislaSMS = br.ReadString();
                VerzeTelvesu = br.ReadString();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                bw.Write((byte)Protokol);
                bw.Write((byte)Protokol_0);
                bw.Write((byte)Protokol_IRHlavice);
                bw.Write(Rychlost_0);
                bw.Write(Rychlost_IRHlavice);
                bw.Write(Adresa1);
                bw.Write(Adresa2);
                bw.Write((byte)(BitIR_Kryptovat ? 0x01 : 0));
                bw.Write(JazykPristroje);
                // A null string is written as empty, so after a round trip it reads back as "",
                // not null.
                foreach (string s in new[] { Nazev, PIN, SpecialInicializace, UzivatelskeJmeno, Heslo, IPAdresaRegistrace, ModemCisloSIM, CislaSMS, VerzeTelvesu })
                    bw.Write(s ?? "");
            }
        }

        /// <summary>
        /// Zařízení přístroje (modul na portu). Data: Adresa u8, Bit_PORT u8, Nazev. ModulInfo a Klavesnice
        /// nejsou v parametrech, vyplní je ovladač z informací modulu (INI_DEVICES).
        /// </summary>
        public class ZARIZENIDATA : OBJEKTDATA
        {
            public byte Adresa;
            public ZARIZENIPORT Bit_PORT;
            public string Nazev = "";
            /// <summary>
            /// ModulInfo and Klavesnice are not in the record data, so they are lost whenever the
            /// tree is rebuilt from bytes.
            /// </summary>
            public EntityModul ModulInfo;
            public KLAVESNICEDATA Klavesnice;

            public override void CtiData(BinaryReader br)
            {
                Adresa = br.ReadByte();
                Bit_PORT = (ZARIZENIPORT)br.ReadByte();
                Nazev = br.ReadString();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                bw.Write(Adresa);
                bw.Write((byte)Bit_PORT);
                bw.Write(Nazev ?? "");
            }
        }

        /// <summary>Firmware klávesnice zařízení.</summary>
        public class KLAVESNICEDATA
        {
            public string FW = "";
            public ushort CRC;
        }

        /// <summary>Čidlo tlaku (ELGAS); data zařízení + VyrobniCislo u32.</summary>
        public class TLAKELGASDATA : ZARIZENIDATA
        {
            public UInt32 VyrobniCislo;

            public override void CtiData(BinaryReader br)
            {
                // The base device fields come first and the serial number follows; ZapisData keeps
                // the same order.
                base.CtiData(br);
                VyrobniCislo = br.ReadUInt32();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write(VyrobniCislo);
            }
        }

        /// <summary>Modul HW Melcor/Helios; data zařízení + VyrobniCisloTlaku u32, VyrobniCisloTeploty u32.</summary>
        public class HWMELCOR2DATA : ZARIZENIDATA
        {
            public UInt32 VyrobniCisloTlaku;
            public UInt32 VyrobniCisloTeploty;

            public override void CtiData(BinaryReader br)
            {
                // Pressure serial number before temperature serial number, in both read and write.
                base.CtiData(br);
                VyrobniCisloTlaku = br.ReadUInt32();
                VyrobniCisloTeploty = br.ReadUInt32();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write(VyrobniCisloTlaku);
                bw.Write(VyrobniCisloTeploty);
            }
        }

        /// <summary>Čtyřvodičové čidlo teploty PT1000; data zařízení + VyrobniCisloPT1 u32.</summary>
        public class TEPLOTA_4WDATA : ZARIZENIDATA
        {
            public UInt32 VyrobniCisloPT1;

            public override void CtiData(BinaryReader br)
            {
                base.CtiData(br);
                VyrobniCisloPT1 = br.ReadUInt32();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write(VyrobniCisloPT1);
            }
        }

        /// <summary>Displej (panel) přístroje; data zařízení.</summary>
        public class DISPLAYDATA : ZARIZENIDATA
        {
        }

        /// <summary>Objekt zařízení s číslem (Cislo je v hlavičce záznamu stromu).</summary>
        public class OBJEKTCISLODATA : OBJEKTDATA
        {
            /// <summary>
            /// Stored in the record header, not in the object data; CtiUzel sets it and ZapisUzel
            /// writes it.
            /// </summary>
            public byte Cislo;
        }

        /// <summary>Modem; data: řetězce PIN, SpecialInicializace, UzivatelskeJmeno, Heslo, IPAdresaRegistrace, ModemCisloSIM, CislaSMS.</summary>
        public class MODEMDATA : OBJEKTCISLODATA
        {
            public string PIN = "";
            public string SpecialInicializace = "";
            public string UzivatelskeJmeno = "";
            public string Heslo = "";
            public string IPAdresaRegistrace = "";
            public string ModemCisloSIM = "";
            public string CislaSMS = "";

            public override void CtiData(BinaryReader br)
            {
                PIN = br.ReadString();
                SpecialInicializace = br.ReadString();
                UzivatelskeJmeno = br.ReadString();
                Heslo = br.ReadString();
                IPAdresaRegistrace = br.ReadString();
                ModemCisloSIM = br.ReadString();
                CislaSMS = br.ReadString();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                // Same order as CtiData; null strings are written as empty.
                foreach (string s in new[] { PIN, SpecialInicializace, UzivatelskeJmeno, Heslo, IPAdresaRegistrace, ModemCisloSIM, CislaSMS })
                    bw.Write(s ?? "");
            }
        }

        /// <summary>Veličina; data: Oznaceni, Vstup u8 (vstup zařízení, ze kterého se měří).</summary>
        public class VELICINADATA : OBJEKTCISLODATA
        {
            public string Oznaceni = "";
            public byte Vstup;

            public override void CtiData(BinaryReader br)
            {
                Oznaceni = br.ReadString();
                // The input byte follows the label string, and derived quantities append their own
                // data after it.
                Vstup = br.ReadByte();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                bw.Write(Oznaceni ?? "");
                bw.Write(Vstup);
            }
        }

        /// <summary>Analogová veličina; data veličiny + Digit f32 (hodnota jednoho digitu), MinMericiRozsah f32.</summary>
        public class ANALOGDATA : VELICINADATA
        {
            /// <summary>
            /// The default of 1 applies only to objects built in code; CtiData overwrites it.
            /// </summary>
            public float Digit = 1f;
            public float MinMericiRozsah;

            public override void CtiData(BinaryReader br)
            {
                base.CtiData(br);
                Digit = br.ReadSingle();
                MinMericiRozsah = br.ReadSingle();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write(Digit);
                bw.Write(MinMericiRozsah);
            }
        }

        /// <summary>
        /// Čítač pulzů (plynoměr); data veličiny + DigitZakladni f64, VyrobniCisloPlynomeru, TypPlynomeru u8,
        /// PocetCelychMist i8, Desetiny u8, MaxPrutok f32, bity u8 (bit 0 VF vstup, bit 1 směr Wiegand), TypEncoderu u8.
        /// </summary>
        public class CITACDATA : VELICINADATA
        {
            public double DigitZakladni = 1;
            public string VyrobniCisloPlynomeru = "";
            public byte TypPlynomeru;
            public sbyte PocetCelychMist;
            public byte Desetiny;
            public float MaxPrutok;
            public bool Bit_VFVstup;
            public bool Bit_SmerWiegand;
            public TYPENKODERU TypEncoderu;

            public override void CtiData(BinaryReader br)
            {
                base.CtiData(br);
                DigitZakladni = br.ReadDouble();
                VyrobniCisloPlynomeru = br.ReadString();
                TypPlynomeru = br.ReadByte();
                PocetCelychMist = br.ReadSByte();
                Desetiny = br.ReadByte();
                MaxPrutok = br.ReadSingle();
                // Bit 0 is the VF input and bit 1 is the Wiegand direction; the other bits are not
                // kept.
                byte bity = br.ReadByte();
                Bit_VFVstup = (bity & 0x01) != 0;
                Bit_SmerWiegand = (bity & 0x02) != 0;
                // The byte is cast to the enum without a range check, so unknown codes pass
                // through unchanged.
                TypEncoderu = (TYPENKODERU)br.ReadByte();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write(DigitZakladni);
                bw.Write(VyrobniCisloPlynomeru ?? "");
                bw.Write(TypPlynomeru);
                bw.Write(PocetCelychMist);
                bw.Write(Desetiny);
                bw.Write(MaxPrutok);
                // For example, VF on with Wiegand off gives 0x01, and both on give 0x03.
                bw.Write((byte)((Bit_VFVstup ? 0x01 : 0) | (Bit_SmerWiegand ? 0x02 : 0)));
                bw.Write((byte)TypEncoderu);
            }
        }

        /// <summary>Odkaz na objekt stromu typem a číslem; TypCisloObjekt je nalezený objekt (null, pokud ve stromu není).</summary>
        public class ADRESADATA
        {
            public TYP Typ;
            public byte Cislo;
            /// <summary>
            /// Not serialized. TreeStructure's constructor fills it from Typ and Cislo after
            /// parsing.
            /// </summary>
            public OBJEKTDATA TypCisloObjekt;
        }

        /// <summary>Korekční čítač; data veličiny + AdresaDatCitace (Typ u16, Cislo u8) čítače, který koriguje.</summary>
        public class CITACKORDATA : VELICINADATA
        {
            public ADRESADATA AdresaDatCitace = new ADRESADATA();

            public override void CtiData(BinaryReader br)
            {
                base.CtiData(br);
                // The three reference bytes come after the quantity data. Only Typ and Cislo are
                // read here; the object is looked up later.
                AdresaDatCitace.Typ = (TYP)br.ReadUInt16();
                AdresaDatCitace.Cislo = br.ReadByte();
            }

            public override void ZapisData(BinaryWriter bw)
            {
                base.ZapisData(bw);
                bw.Write((UInt16)AdresaDatCitace.Typ);
                bw.Write(AdresaDatCitace.Cislo);
            }
        }
    }
}
