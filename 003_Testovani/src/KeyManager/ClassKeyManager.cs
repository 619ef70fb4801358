using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace KeyManager
{
    /// <summary> Druh sady klíčů a hesel. </summary>
    public enum EnumKey
    {
        FACTORY,
        PPZ148,
        HARDKEY,
        ECR,
        PlnaInstalaceSW,
        STANDARDNI,
        KEY_SIGN,
    }

    /// <summary>
    /// Úložiště šifrovacích klíčů a hesel přístrojů podle výrobního čísla desky. Záznam se uloží
    /// k desce (Save) a spojí s výrobním číslem přístroje. Program běží v režimu XML, proto je
    /// úložiště "SQL" tabulka v souboru data\KeyManager.xml a "JSON" soubor KeyManager.json
    /// (ve složce data\ nebo ve složce zadané v SetStorage).
    /// </summary>
    public static class ClassKeyManager
    {
        public enum TYP_STORAGE { SQL, JSON }

        [DataContract]
        public class Zaznam
        {
            [DataMember] public EnumKey Klic;
            [DataMember] public uint VyrCDesky;
            [DataMember] public uint VyrCPristroje;
            [DataMember] public byte[][] Keys;
            [DataMember] public string[] Passwords;
            [DataMember] public byte[] ParamBIN;
            [DataMember] public DateTime Vytvoreno;
            [DataMember] public bool Vynuceno;
        }

        const int DELKA_KLICE = 16;
        const int DELKA_HESLA = 6;
        const string ZNAKY_HESLA = "0123456789";

        static TYP_STORAGE storage = TYP_STORAGE.SQL;
        static string storagePath = "";
        static int expireMinut = 0;

        /// <param name="typ">"SQL" nebo "JSON"</param>
        /// <param name="path">složka úložiště; prázdná = data\ programu</param>
        public static void SetStorage(string typ, string path = "")
        {
            storage = (TYP_STORAGE)Enum.Parse(typeof(TYP_STORAGE), typ, true);
            storagePath = path;
        }

        /// <summary>
        /// Doba platnosti uložených, dosud nepotvrzených (ForceKeysAndPasswords) klíčů v minutách;
        /// po ní je LoadOrGenerate nahradí novými. 0 = bez omezení.
        /// </summary>
        public static void SetExpire(int minuty)
        {
            expireMinut = minuty;
        }

        /// <summary> Načte klíče a hesla desky; když záznam není, vrátí null v obou polích. </summary>
        public static bool Load(EnumKey id, uint vyrC, ref byte[][] keys, ref string[] passwords)
        {
            Zaznam z = Nacti().FirstOrDefault(t => t.Klic == id && t.VyrCDesky == vyrC);
            keys = z?.Keys;
            passwords = z?.Passwords;
            return z != null;
        }

        /// <summary>
        /// Načte klíče a hesla desky. Když nejsou, nebo jde o nepotvrzené klíče starší než
        /// SetExpire, vygeneruje jeden nový klíč a jedno heslo (neukládá je).
        /// </summary>
        public static bool LoadOrGenerate(EnumKey id, uint vyrC, ref byte[][] keys, ref string[] passwords)
        {
            Zaznam z = Nacti().FirstOrDefault(t => t.Klic == id && t.VyrCDesky == vyrC);
            if (z != null && (z.Vynuceno || expireMinut <= 0 || z.Vytvoreno.AddMinutes(expireMinut) > DateTime.Now))
            {
                keys = z.Keys;
                passwords = z.Passwords;
                return true;
            }
            keys = GenerateKeys(1);
            passwords = GeneratePasswords(1, DELKA_HESLA);
            return false;
        }

        /// <summary> Uloží klíče a hesla desky a spojí je s výrobním číslem přístroje. </summary>
        public static bool Save(EnumKey id, uint vyrCDesky, uint vyrCPristroje, ref byte[][] keys, ref string[] passwords, byte[] paramBIN = null)
        {
            List<Zaznam> seznam = Nacti();
            Zaznam z = Zaznam_(seznam, id, vyrCDesky);
            z.VyrCPristroje = vyrCPristroje;
            z.Keys = keys;
            z.Passwords = passwords;
            if (paramBIN != null) z.ParamBIN = paramBIN;
            return Uloz(seznam);
        }

        /// <summary> Uloží binární obraz parametrů přístroje k záznamu desky. </summary>
        public static bool SaveParamBIN(EnumKey id, uint vyrCPristroje, uint vyrCDesky, byte[] paramBIN)
        {
            List<Zaznam> seznam = Nacti();
            Zaznam z = Zaznam_(seznam, id, vyrCDesky);
            z.VyrCPristroje = vyrCPristroje;
            z.ParamBIN = paramBIN;
            return Uloz(seznam);
        }

        /// <summary> Potvrdí uložené klíče a hesla desky: už nevyprší (SetExpire). </summary>
        public static void ForceKeysAndPasswords(ulong vyrC)
        {
            List<Zaznam> seznam = Nacti();
            foreach (Zaznam z in seznam.Where(t => t.VyrCDesky == vyrC)) z.Vynuceno = true;
            Uloz(seznam);
        }

        /// <summary> Náhodné klíče po 16 bajtech. </summary>
        public static byte[][] GenerateKeys(int pocet)
        {
            byte[][] keys = new byte[pocet][];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                for (int i = 0; i < pocet; i++)
                {
                    keys[i] = new byte[DELKA_KLICE];
                    rng.GetBytes(keys[i]);
                }
            return keys;
        }

        /// <summary> Náhodná číselná hesla dané délky. </summary>
        public static string[] GeneratePasswords(int pocet, int delka)
        {
            string[] hesla = new string[pocet];
            byte[] nahoda = new byte[delka];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                for (int i = 0; i < pocet; i++)
                {
                    rng.GetBytes(nahoda);
                    hesla[i] = new string(nahoda.Select(b => ZNAKY_HESLA[b % ZNAKY_HESLA.Length]).ToArray());
                }
            return hesla;
        }

        static Zaznam Zaznam_(List<Zaznam> seznam, EnumKey id, uint vyrCDesky)
        {
            Zaznam z = seznam.FirstOrDefault(t => t.Klic == id && t.VyrCDesky == vyrCDesky);
            if (z == null)
            {
                z = new Zaznam { Klic = id, VyrCDesky = vyrCDesky, Vytvoreno = DateTime.Now };
                seznam.Add(z);
            }
            return z;
        }

        static string Soubor()
        {
            string slozka = string.IsNullOrEmpty(storagePath) ? Application.StartupPath + @"\data" : storagePath;
            return Path.Combine(slozka, storage == TYP_STORAGE.JSON ? "KeyManager.json" : "KeyManager.xml");
        }

        static XmlObjectSerializer Serializer()
        {
            if (storage == TYP_STORAGE.JSON) return new DataContractJsonSerializer(typeof(List<Zaznam>));
            return new DataContractSerializer(typeof(List<Zaznam>));
        }

        static List<Zaznam> Nacti()
        {
            string soubor = Soubor();
            if (!File.Exists(soubor)) return new List<Zaznam>();
            using (FileStream fs = File.OpenRead(soubor))
                return (List<Zaznam>)Serializer().ReadObject(fs);
        }

        static bool Uloz(List<Zaznam> seznam)
        {
            string soubor = Soubor();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(soubor));
                using (FileStream fs = File.Create(soubor))
                    Serializer().WriteObject(fs, seznam);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
