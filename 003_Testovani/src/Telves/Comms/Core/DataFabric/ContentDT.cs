using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telves.Comms.Core.Drivers;
using Telves.Comms.Core.Drivers.PelmelioII;
using Telves.Comms.Core.Enums;
using static Telves.Comms.Core.DataFabric.PARAM;

namespace Telves.Comms.Core.DataFabric
{
    public static partial class PARAM
    {
        /// <summary>Dotaz ovladače na obsluhu (chyba, průběh, fronta); obsluha odpoví opakovat, nebo vzdát.</summary>
        public delegate EventReturn UserRequest(object sender, MyProgressChangedEventArgs Argumenty);

        static System.Windows.Forms.Control registrovanyForm;
        static UserRequest registrovanyUserRequest;
        static EventReturn vychoziOdpoved = EventReturn.Fail;

        /// <summary>Zaregistruje obsluhu dotazů ovladačů: volá se ve vlákně formuláře, bez obsluhy platí vychozi.</summary>
        public static void RegisterUserReq(System.Windows.Forms.Control form, UserRequest userRequest, EventReturn vychozi)
        {
            registrovanyForm = form;
            registrovanyUserRequest = userRequest;
            vychoziOdpoved = vychozi;
        }

        /// <summary>Dotaz na zaregistrovanou obsluhu (RegisterUserReq).</summary>
        public static EventReturn ZaregistrovanyUserRequest(object sender, MyProgressChangedEventArgs argumenty)
        {
            if (registrovanyUserRequest == null) return vychoziOdpoved;
            if (registrovanyForm != null && registrovanyForm.InvokeRequired && !registrovanyForm.IsDisposed)
                return (EventReturn)registrovanyForm.Invoke(registrovanyUserRequest, sender, argumenty);
            return registrovanyUserRequest(sender, argumenty);
        }

        /// <summary>Adresa přístroje, kterou protokol používá, dokud přístroj nemá jinou: 1 (u DLMS logické zařízení 1).</summary>
        public static ushort DefaultAdresaProtokolu(PROTOCOLS protokol)
        {
            return 1;
        }

        /// <summary>
        /// Zda a jak lze nastavit hodnotu veličiny (PACKET_OPERATION_SET_ACTUAL_VALUE): číslo veličiny v přístroji,
        /// nebo -1, když veličina chybí nebo hodnotu typ nastavit nelze (minimum a maximum mají jen analogové veličiny,
        /// hodnotu a maximum čítače).
        /// </summary>
        public static int TypeEditActualValue(ActualNodeStructure asn, ActualValueSetup.TYPEVALUE typ)
        {
            if (asn == null || asn.Velicina == null) return -1;
            bool lze = asn.Velicina is ANALOGDATA ? typ != ActualValueSetup.TYPEVALUE.VALUE : typ != ActualValueSetup.TYPEVALUE.MIN_VALUE;
            return lze ? asn.Velicina.Cislo : -1;
        }
    }

    /// <summary>Výsledek operace ovladače: chyba (null = OK), přečtený objekt, obsah DT a konstanty.</summary>
    public class structReadData
    {
        public Exception error;
        public object dataObject;
        public ContentDT souborDT;
        public SYSTEMDATAKONST constParam;
    }

    /// <summary>
    /// Obsah souboru DT přístroje: bloky dat podle PacketGroup a z nich rozebrané konstanty, strom parametrů,
    /// klíče a hesla. Soubor (a GetLastStream) je za sebou: skupina u16, délka u32, data. Bloky klíčů a hesel
    /// (ATTRIBUTE, KEYS_AND_PASSWORDS ...) jsou ve tvaru KeyManager.ContentDTExchange.
    /// Při zadaném destinationDT se soubor po každém zapisBlok uloží: PIECEDT jako "výrobní číslo.dt"
    /// (přepisuje se), DELTA jako "výrobní číslo_rrrrMMdd_HHmmss.dt" (výrobní číslo z bloku CONST, bez něj 0).
    /// </summary>
    public class ContentDT
    {
        public CryptKeysFabric keys;
        public PasswordsFabric passwords;
        public SYSTEMDATAKONST constParam;
        public TreeStructure treeStructure;
        public string destinationDT = "";
        public TYPE_NAME_DT typeNameDT;

        readonly Dictionary<PacketGroup, byte[]> bloky = new Dictionary<PacketGroup, byte[]>();
        MemoryStream posledni = new MemoryStream();

        public static ContentDT Load(string file)
        {
            using (FileStream fs = File.OpenRead(file)) return Load(fs);
        }

        public static ContentDT Load(Stream stream)
        {
            ContentDT dt = new ContentDT();
            BinaryReader br = new BinaryReader(stream);
            try
            {
                while (stream.Position < stream.Length)
                {
                    PacketGroup skupina = (PacketGroup)br.ReadUInt16();
                    int delka = br.ReadInt32();
                    byte[] data = br.ReadBytes(delka);
                    if (data.Length < delka) throw new EndOfStreamException();
                    dt.bloky[skupina] = data;
                }
            }
            catch (EndOfStreamException)
            {
                throw new ArgumentException("Soubor DT je useknutý.");
            }
            return dt;
        }

        public bool IsGroup(PacketGroup skupina)
        {
            return bloky.ContainsKey(skupina);
        }

        public byte[] Get(PacketGroup skupina)
        {
            byte[] data;
            if (!bloky.TryGetValue(skupina, out data)) throw new KeyNotFoundException("DT nemá blok " + skupina + ".");
            return data;
        }

        public void zapisBlok(PacketGroup skupina, byte[] data)
        {
            bloky[skupina] = data;
            posledni = Serialize();
            if (string.IsNullOrEmpty(destinationDT)) return;
            byte[] konst;
            string vc = bloky.TryGetValue(PacketGroup.CONST, out konst) && konst.Length >= 4 ? BitConverter.ToUInt32(konst, 0).ToString() : "0";
            string jmeno = typeNameDT == TYPE_NAME_DT.DELTA ? vc + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".dt" : vc + ".dt";
            File.WriteAllBytes(Path.Combine(destinationDT, jmeno), posledni.ToArray());
        }

        /// <summary>Obsah DT po posledním zapisBlok.</summary>
        public MemoryStream GetLastStream()
        {
            return posledni;
        }

        MemoryStream Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            foreach (KeyValuePair<PacketGroup, byte[]> blok in bloky)
            {
                bw.Write((UInt16)blok.Key);
                bw.Write(blok.Value.Length);
                bw.Write(blok.Value);
            }
            return ms;
        }

        public void Clear()
        {
            bloky.Clear();
            posledni = new MemoryStream();
            keys = null;
            passwords = null;
            constParam = null;
            treeStructure = null;
        }

        /// <summary>Rozebere blok skupiny, pokud ho DT má: CONST, PARAM, ostatní jako klíče a hesla.</summary>
        public void Parse(PacketGroup skupina)
        {
            if (!IsGroup(skupina)) return;
            if (skupina == PacketGroup.CONST) constParam = new SYSTEMDATAKONST(Get(skupina));
            else if (skupina == PacketGroup.PARAM) treeStructure = new TreeStructure(Get(skupina), constParam);
            else CtiKliceHesla(Get(skupina));
        }

        /// <summary>PARAMETER: konstanty a strom parametrů; EXTERNAL_DT navíc klíče a hesla.</summary>
        public void Parse(DT_Type typ)
        {
            Parse(PacketGroup.CONST);
            Parse(PacketGroup.PARAM);
            if (typ != DT_Type.EXTERNAL_DT) return;
            Parse(PacketGroup.ATTRIBUTE);
            Parse(PacketGroup.KEYS_AND_PASSWORDS);
        }

        /// <summary>Obrácení KeyManager.ContentDTExchange.Serialize: první klíč a heslo jsou hlavní.</summary>
        void CtiKliceHesla(byte[] data)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(data));
            try
            {
                byte[][] klice = new byte[br.ReadInt32()][];
                for (int i = 0; i < klice.Length; i++) klice[i] = br.ReadBytes(br.ReadInt32());
                string[] hesla = new string[br.ReadInt32()];
                for (int i = 0; i < hesla.Length; i++) hesla[i] = br.ReadString();

                keys = new CryptKeysFabric();
                if (klice.Length > 0) keys.CryptKeysMainRaw = klice[0];
                keys.CryptKeysRaw = klice.Skip(1).ToList();
                passwords = new PasswordsFabric();
                if (hesla.Length > 0) passwords.PasswordMain = hesla[0];
                passwords.Password = hesla.Skip(1).Select((h, i) => new Password_ID(h, (ushort)(PasswordsFabric.PrvniID + i))).ToList();
            }
            catch (EndOfStreamException)
            {
                throw new ArgumentException("Krátký blok klíčů a hesel.");
            }
        }
    }

    public static partial class PARAM
    {
        /// <summary>Okamžitá hodnota veličiny přístroje.</summary>
        public class ActualNodeStructure
        {
            public double Value;
            public VELICINADATA Velicina;
            public SYSTEMDATA SystemTag;
        }

        /// <summary>
        /// Okamžité hodnoty přístroje (blok okamžitých hodnot): za sebou f32 pro každou veličinu stromu parametrů
        /// v pořadí TreeStructure.ListOfVeliciny(); kratší blok vyvolá výjimku.
        /// </summary>
        public class ActualStructure
        {
            public List<ActualNodeStructure> Nodes = new List<ActualNodeStructure>();

            public ActualStructure(byte[] data, TreeStructure param)
            {
                List<VELICINADATA> veliciny = param.ListOfVeliciny();
                if (data == null || data.Length < 4 * veliciny.Count)
                    throw new ArgumentException("Krátký blok okamžitých hodnot (" + (data == null ? 0 : data.Length) + " B, potřeba " + 4 * veliciny.Count + " B).");
                for (int i = 0; i < veliciny.Count; i++)
                    Nodes.Add(new ActualNodeStructure { Value = BitConverter.ToSingle(data, 4 * i), Velicina = veliciny[i], SystemTag = param.SystemData });
            }
        }

        /// <summary>
        /// Diagnostika z továrního archivu: text ASCII, řádky "název=hodnota" (oddělené CR/LF); hodnota může mít
        /// další části za středníkem (jednotka ...).
        /// </summary>
        public class DiagnosticsStructure
        {
            public List<KeyValuePair<string, string>> Diagnostics = new List<KeyValuePair<string, string>>();

            public DiagnosticsStructure(byte[] data)
            {
                foreach (string radek in System.Text.Encoding.ASCII.GetString(data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int i = radek.IndexOf('=');
                    Diagnostics.Add(i < 0 ? new KeyValuePair<string, string>(radek, "") : new KeyValuePair<string, string>(radek.Substring(0, i), radek.Substring(i + 1)));
                }
            }
        }
    }
}
