using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>Heslo přístroje s jeho ID (801-850 uživatelská hesla, 999 čtení, 1000 zápis).</summary>
    public class Password_ID
    {
        public string Password;
        public ushort ID;

        public Password_ID(string password, ushort id)
        {
            Password = password ?? "";
            ID = id;
        }
    }

    /// <summary>
    /// Tabulka hesel přístroje: hlavní heslo, hesla pro čtení a zápis a 50 hesel s ID 801-850.
    /// </summary>
    public class PasswordsFabric
    {
        public const int PocetHesel = 50;
        public const ushort PrvniID = 801;

        public string PasswordMain = "";
        public Password_ID Password_read = new Password_ID("", 999);
        public Password_ID Password_write = new Password_ID("", 1000);
        public List<Password_ID> Password = new List<Password_ID>();
        /// <summary>Kontrolní součet tabulky přečtené z přístroje souhlasil.</summary>
        public bool IsOK_CRC;

        public PasswordsFabric()
        {
            for (int i = 0; i < PocetHesel; i++) Password.Add(new Password_ID("", (ushort)(PrvniID + i)));
        }

        /// <summary>Text hesla na pozici index tabulky Password.</summary>
        public string this[int index]
        {
            get { return Password[index].Password; }
        }

        /// <summary>Hlavní heslo a za ním hesla tabulky Password.</summary>
        public string[] SerializeArray()
        {
            return new[] { PasswordMain }.Concat(Password.Select(p => p.Password)).ToArray();
        }
    }

    /// <summary>
    /// Šifrovací klíče přístroje: hlavní klíč a 7 klíčů s ID 1-7, každý 16 bajtů.
    /// </summary>
    public class CryptKeysFabric
    {
        public const int PocetKlicu = 7;
        public const int DelkaKlice = 16;

        public byte[] CryptKeysMainRaw = new byte[DelkaKlice];
        public List<byte[]> CryptKeysRaw = new List<byte[]>();
        /// <summary>Kontrolní součet tabulky přečtené z přístroje souhlasil.</summary>
        public bool IsOK_CRC;

        public CryptKeysFabric()
        {
            for (int i = 0; i < PocetKlicu; i++) CryptKeysRaw.Add(new byte[DelkaKlice]);
        }

        /// <summary>Klíč na pozici index tabulky CryptKeysRaw jako hex text velkými písmeny bez pomlček (dva znaky na bajt).</summary>
        public string this[int index]
        {
            get { return BitConverter.ToString(CryptKeysRaw[index]).Replace("-", ""); }
            set
            {
                byte[] klic = new byte[value.Length / 2];
                for (int i = 0; i < klic.Length; i++) klic[i] = Convert.ToByte(value.Substring(2 * i, 2), 16);
                CryptKeysRaw[index] = klic;
            }
        }

        /// <summary>Hlavní klíč a za ním klíče CryptKeysRaw.</summary>
        public byte[][] SerializeArray()
        {
            return new[] { CryptKeysMainRaw }.Concat(CryptKeysRaw).ToArray();
        }

        /// <summary>Klíče pro zápis do přístroje: za sebou záznamy ID (1 B) a klíč (16 B).</summary>
        public MemoryStream Serialize()
        {
            MemoryStream ms = new MemoryStream();
            for (int i = 0; i < CryptKeysRaw.Count; i++)
            {
                byte[] klic = new byte[DelkaKlice];
                Buffer.BlockCopy(CryptKeysRaw[i], 0, klic, 0, Math.Min(CryptKeysRaw[i].Length, DelkaKlice));
                ms.WriteByte((byte)(i + 1));
                ms.Write(klic, 0, DelkaKlice);
            }
            return ms;
        }
    }
}
