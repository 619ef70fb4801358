using System.IO;
using System.Security.Cryptography;
using AHoHASP;

namespace KeyManager
{
    /// <summary>
    /// Podpis dat klíčem RSA z HASP klíče (SHA1) a jeho ověření. Bez HASP klíče se nepodepisuje
    /// (null) a nic se neověří (false).
    /// </summary>
    public class ClassAppSign
    {
        public byte[] RSAHashCompute(byte[] data, HASP.DEF_KEY key = default(HASP.DEF_KEY))
        {
            string klic = HASP.ReadKey(key);
            if (klic == null) return null;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(klic);
                return rsa.SignData(data, new SHA1CryptoServiceProvider());
            }
        }

        public bool RSAHashVerify(byte[] data, byte[] sign, HASP.DEF_KEY key)
        {
            string klic = HASP.ReadKey(key);
            if (klic == null || sign == null) return false;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(klic);
                return rsa.VerifyData(data, new SHA1CryptoServiceProvider(), sign);
            }
        }
    }

    /// <summary>
    /// Klíče a hesla pro předání jedním blokem: počet klíčů, každý klíč s délkou, počet hesel,
    /// každé heslo s délkou (UTF-8).
    /// </summary>
    public class ContentDTExchange
    {
        public byte[] Serialize(ref byte[][] keys, ref string[] passwords)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bw.Write(keys.Length);
                foreach (byte[] key in keys)
                {
                    bw.Write(key.Length);
                    bw.Write(key);
                }
                bw.Write(passwords.Length);
                foreach (string heslo in passwords) bw.Write(heslo);
                bw.Flush();
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Připraví šifrovací klíče komunikace z HASP klíče: přihlásí se k němu a vyplní
    /// HASP.HaspInfo. Bez HASP klíče zůstane varianta SW None.
    /// </summary>
    public class ClassCryptKeys
    {
        public ClassCryptKeys()
        {
            HASP.Login();
        }
    }
}
