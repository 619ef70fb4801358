using System;
using System.Collections.Generic;
using System.Text;
using ModbusPPZ;
using Telves.Comms.Core.Communication;
using Telves.Comms.Core.Drivers.PelmelioII;

namespace Telves.Comms.Core.Protocols
{
    /// <summary>
    /// Rámec Pelmelio II na lince, tentýž jako ModbusDevice.SendRecPelmelio2 (tam skupina 0x80): 0x02, DLE 0xFE,
    /// typ, skupina, délka (2), cílová adresa (2), cílový port, zdrojová adresa (2), zdrojový port, data,
    /// LRC, CKSUM, DRC (ModbusDevice.VypoctiKontrolniZnaky), 0x0D; byty 0x0D, 0x1B a 0x8D jdou jako
    /// 0x1B 0x0E, 0x1B 0x1B a 0x1B 0x0F. Typ žádosti je 0x84, odpověď je bez bitu 0x80,
    /// NACK má bit 0x01 a v prvním bytu dat kód chyby.
    /// </summary>
    public class PelmelioIIProtocol
    {
        public const byte TYP_DOTAZ = 0x84;
        const byte DLE = 0xFE, TYP_DOTAZ_BIT = 0x80, TYP_NACK_BIT = 0x01;
        static readonly Encoding Znaky = Encoding.GetEncoding(28591);

        public byte[] PackToProtocolPacket(PelmelioIIRequestBase request, bool kryptovat)
        {
            if (kryptovat) throw new NotSupportedException("Kryptovaná komunikace Pelmelio II");
            int mlen = request.Data.Length + 15;   // délka zprávy jako v ModbusDevice
            List<byte> b = new List<byte> { DLE, TYP_DOTAZ, (byte)request.Group, (byte)mlen, (byte)(mlen >> 8),
                request.DestinationAddress[0], request.DestinationAddress[1], request.DestinationPort,
                request.SourceAddress[0], request.SourceAddress[1], request.SourcePort };
            b.AddRange(request.Data);
            byte lrc, cksum, drc;
            ModbusDevice.VypoctiKontrolniZnaky(Znaky.GetString(b.ToArray()), out lrc, out cksum, out drc);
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
        /// Rozbalí rámec z linky (od 0x02 po 0x0D) a vrátí jeho data; rámec jiné skupiny,
        /// poškozený nebo neúplný vyhodí výjimku, NACK vyhodí NackException.
        /// </summary>
        public byte[] UnpackFromProtocolPacket(byte[] packet, PacketGroup group, bool kryptovat)
        {
            if (kryptovat) throw new NotSupportedException("Kryptovaná komunikace Pelmelio II");
            int start = Array.IndexOf(packet, (byte)0x02);
            int konec = start < 0 ? -1 : Array.IndexOf(packet, (byte)0x0D, start);
            if (konec < 0) throw new Exception("Neúplný rámec Pelmelio II");
            List<byte> b = new List<byte>();
            for (int i = start + 1; i < konec; i++)
            {
                if (packet[i] == 0x1B)
                {
                    if (++i >= konec) throw new Exception("Neúplný rámec Pelmelio II");
                    b.Add(packet[i] == 0x0E ? (byte)0x0D : packet[i] == 0x0F ? (byte)0x8D : packet[i]);
                }
                else b.Add(packet[i]);
            }
            if (b.Count < 14 || b[0] != DLE) throw new Exception("Málo znaků v rámci Pelmelio II");
            byte lrc, cksum, drc;
            ModbusDevice.VypoctiKontrolniZnaky(Znaky.GetString(b.ToArray(), 0, b.Count - 3), out lrc, out cksum, out drc);
            if (lrc != b[b.Count - 3] || cksum != b[b.Count - 2] || drc != b[b.Count - 1])
                throw new Exception("Chybné kontrolní znaky rámce Pelmelio II");
            if (b[2] != (byte)group) throw new Exception("Rámec Pelmelio II skupiny " + b[2] + " místo " + group);
            byte[] data = b.GetRange(11, b.Count - 14).ToArray();
            if ((b[1] & TYP_DOTAZ_BIT) == 0 && (b[1] & TYP_NACK_BIT) != 0)
                throw new NackException((TYPEERRORCOMMUNICATION)(data.Length > 0 ? data[0] : 0));
            return data;
        }
    }
}
