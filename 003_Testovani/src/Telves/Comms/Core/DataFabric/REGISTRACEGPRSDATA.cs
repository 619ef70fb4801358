using System;
using System.IO;
using System.Text;

namespace Telves.Comms.Core.DataFabric
{
    /// <summary>
    /// Registrace přístroje u GPRS serveru, jak ji přístroj posílá po připojení: výrobní číslo
    /// přístroje (u32), IMEI modemu (16 znaků ASCII, nevyužité znaky jsou nuly) a síla signálu (u8).
    /// </summary>
    public class REGISTRACEGPRSDATA
    {
        public const int Size = 4 + 16 + 1;

        public UInt32 VyrobniCisloPristroje;
        public string ID_Modem;
        public byte SilaSignalu;

        /// <summary>Čte registraci z proudu od pozice offset.</summary>
        public REGISTRACEGPRSDATA(Stream stream, long offset)
        {
            if (stream.Length - offset < Size) throw new ArgumentException("Krátká data GPRS registrace.");
            stream.Position = offset;
            BinaryReader br = new BinaryReader(stream);
            VyrobniCisloPristroje = br.ReadUInt32();
            ID_Modem = Encoding.ASCII.GetString(br.ReadBytes(16)).TrimEnd('\0');
            SilaSignalu = br.ReadByte();
        }
    }
}
