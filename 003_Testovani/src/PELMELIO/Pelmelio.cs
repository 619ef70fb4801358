using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using ModbusPPZ;
using Usb;
using global::Telves.Comms.Core.Drivers.PelmelioII;
using global::Telves.Comms.Core.Enums;

namespace PELMELIO
{
    /// <summary>
    /// Protokol PELMELIO 2 k pristroji po lince Usb.USB. Ramec je tentyz jako v
    /// ModbusDevice.SendRecPelmelio2: 0x02, DLE 0xFE, typ, MSGNO, delka (2), cilova adresa (2),
    /// cilovy port, zdrojova adresa (2), zdrojovy port, data, LRC, CKSUM, DRC
    /// (ModbusDevice.VypoctiKontrolniZnaky), 0x0D; bajty 0x0D, 0x1B a 0x8D se posilaji jako
    /// 0x1B 0x0E, 0x1B 0x1B a 0x1B 0x0F.
    /// Data dotazu ProtPelmelio: skupina (2 bajty, nizsi prvni), uroven hesla (1 bajt), data.
    /// Odpoved (typ bez bitu dotazu 0x80): skupina (2 bajty) a data; typ s bitem 0x01 je NACK,
    /// jeho prvni datovy bajt je kod chyby (TYPEERRORCOMMUNICATION).
    /// </summary>
    internal static partial class Pelmelio
    {
        public delegate void Monitor(string txt);
        public static Monitor monitor;

        public static CRYPTED_ELG isCrypted = CRYPTED_ELG.Unknown;
        public static uint Elcor3_VyrobniCisloDesky = 0;

        const byte DLE = 0xFE;
        const byte TYP_DOTAZ = 0x84;        // Request/Normal/No ACK (jako ModbusDevice)
        const byte TYP_DOTAZ_BIT = 0x80;
        const byte TYP_NACK_BIT = 0x01;
        const byte MSGNO = 0x80;
        const ushort ADR_PRISTROJ = 1;      // adresa pristroje na primem spojeni

        #region Ramec PELMELIO 2
        static void Vypis(string smer, byte[] buf, int pocet)
        {
            if (monitor != null) monitor("\r\nPELMELIO " + smer + ": " + (pocet > 0 ? BitConverter.ToString(buf, 0, pocet) : ""));
        }

        static string Znaky(byte[] buf, int od, int pocet)
        {
            return Encoding.GetEncoding(28591).GetString(buf, od, pocet);
        }

        /// <summary>Sestavi ramec pro linku (s 0x02, escapy a 0x0D).</summary>
        internal static byte[] Zabal(byte typ, int destAdr, int destPort, byte[] data)
        {
            int mlen = data.Length + 15;    // delka zpravy jako v ModbusDevice
            List<byte> b = new List<byte> { DLE, typ, MSGNO, (byte)mlen, (byte)(mlen >> 8),
                (byte)destAdr, (byte)(destAdr >> 8), (byte)destPort, 0, 0, 0 };
            b.AddRange(data);
            byte lrc, cksum, drc;
            ModbusDevice.VypoctiKontrolniZnaky(Znaky(b.ToArray(), 0, b.Count), out lrc, out cksum, out drc);
            b.Add(lrc); b.Add(cksum); b.Add(drc);

            List<byte> ramec = new List<byte> { 0x02 };
            foreach (byte c in b)
            {
                if (c == 0x0D) { ramec.Add(0x1B); ramec.Add(0x0E); }
                else if (c == 0x1B) { ramec.Add(0x1B); ramec.Add(0x1B); }
                else if (c == 0x8D) { ramec.Add(0x1B); ramec.Add(0x0F); }
                else ramec.Add(c);
            }
            ramec.Add(0x0D);
            return ramec.ToArray();
        }

        /// <summary>
        /// Rozbali ramec z linky (od 0x02 po 0x0D): zrusi escapy, overi kontrolni znaky a vrati
        /// data za hlavickou; typ je typ zpravy.
        /// </summary>
        internal static byte[] Rozbal(byte[] ramec, int pocet, out byte typ)
        {
            typ = 0;
            if (pocet == 0 || ramec[pocet - 1] != 0x0D) throw new Exception("Nepřišla odpověď protokolu PELMELIO 2");
            List<byte> b = new List<byte>();
            for (int i = 1; i < pocet - 1; i++)
            {
                if (ramec[i] == 0x1B)
                {
                    if (++i >= pocet - 1) throw new Exception("Málo znaků v protokolu PELMELIO 2");
                    b.Add(ramec[i] == 0x0E ? (byte)0x0D : ramec[i] == 0x0F ? (byte)0x8D : ramec[i]);
                }
                else b.Add(ramec[i]);
            }
            if (b.Count < 14) throw new Exception("Málo znaků v protokolu PELMELIO 2");
            byte lrc, cksum, drc;
            ModbusDevice.VypoctiKontrolniZnaky(Znaky(b.ToArray(), 0, b.Count - 3), out lrc, out cksum, out drc);
            if (lrc != b[b.Count - 3] || cksum != b[b.Count - 2] || drc != b[b.Count - 1])
                throw new Exception("Chybné kontrolní znaky protokolu PELMELIO 2");
            typ = b[1];
            return b.GetRange(11, b.Count - 14).ToArray();
        }

        /// <summary>Prijme ramec od 0x02 po 0x0D (bajty pred 0x02 zahodi) do timeout ms.</summary>
        internal static byte[] Prijmi(USB usb, long timeout, out byte typ)
        {
            byte[] ramec = new byte[4096];
            int n = 0;
            byte[] kus = new byte[4096];
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeout && (n == 0 || ramec[n - 1] != 0x0D))
            {
                int k = 0;
                usb.ReadBuf(kus, ref k);
                if (k == 0) { Thread.Sleep(2); continue; }
                for (int i = 0; i < k && (n == 0 || ramec[n - 1] != 0x0D) && n < ramec.Length; i++)
                    if (n > 0 || kus[i] == 0x02) ramec[n++] = kus[i];
            }
            Vypis("RX", ramec, n);
            return Rozbal(ramec, n, out typ);
        }

        internal static void Posli(USB usb, byte typ, int destAdr, int destPort, byte[] data)
        {
            byte[] ramec = Zabal(typ, destAdr, destPort, data);
            usb.PurgeTxRx();
            usb.WriteBuf(ramec, ramec.Length);
            Vypis("TX", ramec, ramec.Length);
        }

        /// <summary>Dotaz a odpoved PELMELIO 2 (data bez hlavicky), jako ModbusDevice.SendRecPelmelio2.</summary>
        internal static byte[] SendRecPelmelio2(USB usb, int destAdr, int destPort, byte[] data, long timeout)
        {
            byte typ;
            Posli(usb, TYP_DOTAZ, destAdr, destPort, data);
            return Prijmi(usb, timeout, out typ);
        }
        #endregion

        #region Dotaz ve skupine
        public static byte[] ProtPelmelio(USB usb, PacketGroup group, HESLO_ELG heslo, string Data, long timeout = 1000, long pokusy = 1)
        {
            return ProtPelmelio(usb, group, heslo, Data == null ? null : Encoding.ASCII.GetBytes(Data), timeout, pokusy);
        }

        /// <summary>
        /// Posle dotaz skupiny group a vrati data odpovedi. Chybejici ci poskozenou odpoved zkusi
        /// znovu (pokusy), NACK vyhodi hned jako "fce ProtPelmelio(KOD (GROUP 0xGG))".
        /// </summary>
        public static byte[] ProtPelmelio(USB usb, PacketGroup group, HESLO_ELG heslo, byte[] Data = null, long timeout = 1000, long pokusy = 1)
        {
            if (Data == null) Data = new byte[0];
            int g = (int)group;
            byte[] dotaz = new byte[Data.Length + 3];
            dotaz[0] = (byte)g;
            dotaz[1] = (byte)(g >> 8);
            dotaz[2] = (byte)heslo;
            Buffer.BlockCopy(Data, 0, dotaz, 3, Data.Length);

            string chyba = "";
            for (long i = 0; i < Math.Max(pokusy, 1); i++)
            {
                byte typ;
                byte[] odp;
                try
                {
                    Posli(usb, TYP_DOTAZ, ADR_PRISTROJ, 0, dotaz);
                    odp = Prijmi(usb, timeout, out typ);
                    if ((typ & TYP_DOTAZ_BIT) != 0 || odp.Length < 2 || odp[0] != dotaz[0] || odp[1] != dotaz[1])
                        throw new Exception("Neočekávaná odpověď");
                }
                catch (Exception ex)
                {
                    chyba = ex.Message;
                    continue;
                }
                if ((typ & TYP_NACK_BIT) != 0)
                {
                    int kod = odp.Length > 2 ? odp[2] : -1;
                    string nazev = Enum.IsDefined(typeof(TYPEERRORCOMMUNICATION), kod) ? ((TYPEERRORCOMMUNICATION)kod).ToString() : "NEZNAMACHYBA";
                    throw new Exception("fce ProtPelmelio(" + nazev + " (GROUP 0x" + g.ToString("X2") + "))");
                }
                byte[] data = new byte[odp.Length - 2];
                Buffer.BlockCopy(odp, 2, data, 0, data.Length);
                return data;
            }
            throw new Exception("fce ProtPelmelio(" + chyba + " (GROUP 0x" + g.ToString("X2") + "))");
        }
        #endregion

        #region Vyrobni prikazy (skupina 5)
        /// <summary>Vyrobni prikaz (2 bajty) s parametrem (2 bajty, nizsi prvni).</summary>
        public static byte[] Protokol5Toshiba(USB usb, VYROBNI_PRIKAZ prikaz, int parametr)
        {
            return Prikaz(usb, prikaz, BitConverter.GetBytes((ushort)parametr), 1000, 1);
        }

        public static byte[] Protokol5Toshiba(USB usb, VYROBNI_PRIKAZ prikaz, long timeout = 1000, long pokusy = 1)
        {
            return Prikaz(usb, prikaz, new byte[0], timeout, pokusy);
        }

        static byte[] Prikaz(USB usb, VYROBNI_PRIKAZ prikaz, byte[] parametr, long timeout, long pokusy)
        {
            byte[] data = new byte[parametr.Length + 2];
            data[0] = (byte)prikaz;
            data[1] = (byte)((int)prikaz >> 8);
            Buffer.BlockCopy(parametr, 0, data, 2, parametr.Length);
            return ProtPelmelio(usb, PacketGroup.ProcedureCommandsGroup, HESLO_ELG.Prazdne, data, timeout, pokusy);
        }

        /// <summary>Vyrobni prikaz cislem; vraci prvni bajt odpovedi.</summary>
        public static int Protokol5Toshiba1(USB usb, int prikaz)
        {
            byte[] odp = Protokol5Toshiba(usb, (VYROBNI_PRIKAZ)prikaz);
            if (odp.Length == 0) throw new Exception("fce Protokol5Toshiba1(Length == 0)");
            return odp[0];
        }
        #endregion

        #region Kontrolni soucty a licence
        /// <summary>Soucet bajtu od (vcetne) do (bez) modulo 256.</summary>
        public static byte CRCSum(byte[] Buff, int od, int po)
        {
            byte suma = 0;
            for (int i = od; i < po; i++) suma += Buff[i];
            return suma;
        }

        /// <summary>Cte skutecny klic HASP (AHoHASP.HASP.HaspInfo).</summary>
        public static void RealHASP()
        {
            AHoHASP.HASP.Login();
        }

        /// <summary>
        /// Licence zustava v platnosti: zadny falesny klic se nevytvari, cte se skutecny klic HASP
        /// stejne jako RealHASP.
        /// </summary>
        public static void FakeHASP()
        {
            AHoHASP.HASP.Login();
        }
        #endregion
    }
}
