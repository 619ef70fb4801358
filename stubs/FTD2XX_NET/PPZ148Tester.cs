// Stand-in for the PPZ148 tester hardware behind its FTDI channel A ("PPZ148CA"): Modbus RTU slaves A1 (tester board)
// and A2, A3 (needle-bed boards with the DMUX and BIN outputs), each a register bank that keeps what is written.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FTD2XX_NET
{
    public class PPZ148Tester : FTDIDevice
    {
        /// <summary> Register banks by slave address. </summary>
        public readonly Dictionary<byte, ushort[]> Registry = new Dictionary<byte, ushort[]>();
        /// <summary> True while the loader runs instead of the firmware. </summary>
        public bool Loader;
        public byte VerzeHi = 1, VerzeLo = 8;
        public readonly byte[] Flash = Enumerable.Repeat((byte)0xFF, 0x10000).ToArray();

        public PPZ148Tester(string serialNumber, uint locId, uint vyrCislo, string idn) : base(serialNumber, "PPZ148CA", locId)
        {
            ushort[] a1 = new ushort[0x100], a2 = new ushort[0x100];
            ZapisIdent(a1, vyrCislo, idn);
            ZapisFloat(a1, 20, 15);                                           // ZUmax [V]
            foreach (int i in new[] { 22, 24, 26, 28, 30, 32, 34, 48, 50, 52 }) // ZKoef0, ZKoef1, ZBocnik, MKoefUM, MKoefU, MKoefI
                ZapisFloat(a1, i, 1);
            for (int i = 0x82; i < 0x8A; i++) a1[i] = 7;                      // MUX0..7 = NC
            ZapisIdent(a2, vyrCislo, "Jehlove pole PPZ148");
            a2[20] = 2;                                                       // own slave address
            ZapisFloat(a2, 0x70, 25);                                         // temperature [C]
            Registry[1] = a1;
            Registry[2] = a2;
            Registry[3] = new ushort[0x100];
            Registry[3][20] = 3;
        }

        static void ZapisIdent(ushort[] r, uint vyrCislo, string idn)
        {
            r[2] = (ushort)(vyrCislo >> 16);
            r[3] = (ushort)vyrCislo;
            idn = idn.PadRight(32);
            for (int i = 0; i < 16; i++) r[4 + i] = (ushort)(idn[2 * i] * 256 + idn[2 * i + 1]);
        }

        static void ZapisFloat(ushort[] r, int i, double x)
        {
            uint b = BitConverter.ToUInt32(BitConverter.GetBytes((float)x), 0);
            r[i] = (ushort)(b >> 16);
            r[i + 1] = (ushort)b;
        }

        static double CtiFloat(ushort[] r, int i)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(((uint)r[i] << 16) | r[i + 1]), 0);
        }

        public static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int j = 0; j < 8; j++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return crc;
        }

        /// <summary> A frame with a bad CRC or for an absent slave gets no reply; address 0 is a broadcast without reply. </summary>
        public override void Receive(byte[] frame)
        {
            if (frame.Length < 4) return;
            ushort crc = Crc(frame, frame.Length - 2);
            if (frame[frame.Length - 2] != (crc & 0xFF) || frame[frame.Length - 1] != crc >> 8) return;
            byte adr = frame[0];
            byte[] pdu = frame.Skip(1).Take(frame.Length - 3).ToArray();
            if (adr == 0)
            {
                foreach (byte a in Registry.Keys.ToList()) Proved(a, pdu);
                return;
            }
            if (!Registry.ContainsKey(adr)) return;
            List<byte> odpoved = new List<byte> { adr };
            odpoved.AddRange(Proved(adr, pdu));
            crc = Crc(odpoved.ToArray(), odpoved.Count);
            odpoved.Add((byte)crc);
            odpoved.Add((byte)(crc >> 8));
            Send(odpoved.ToArray());
        }

        static byte[] Vyjimka(byte funkce, byte kod) { return new byte[] { (byte)(funkce | 0x80), kod }; }

        byte[] Proved(byte adr, byte[] pdu)
        {
            ushort[] r = Registry[adr];
            byte f = pdu[0];
            int a = pdu.Length >= 3 ? pdu[1] * 256 + pdu[2] : 0;
            int n = pdu.Length >= 5 ? pdu[3] * 256 + pdu[4] : 0;
            switch (f)
            {
                case 0x03:  // Read Holding Registers
                    if (pdu.Length != 5 || n < 1 || n > 125) return Vyjimka(f, 3);
                    if (a + n > r.Length) return Vyjimka(f, 2);
                    if (adr == 1) Mer(r);
                    List<byte> data = new List<byte> { f, (byte)(2 * n) };
                    for (int i = a; i < a + n; i++) { data.Add((byte)(r[i] >> 8)); data.Add((byte)r[i]); }
                    return data.ToArray();
                case 0x10:  // Preset Multiple Registers
                    if (pdu.Length < 6 || n < 1 || pdu[5] != 2 * n || pdu.Length != 6 + 2 * n) return Vyjimka(f, 3);
                    if (a + n > r.Length) return Vyjimka(f, 2);
                    for (int i = 0; i < n; i++) r[a + i] = (ushort)(pdu[6 + 2 * i] * 256 + pdu[7 + 2 * i]);
                    return pdu.Take(5).ToArray();
                case 0x05:  // Force Single Coil
                    if (pdu.Length != 5 || (n != 0xFF00 && n != 0)) return Vyjimka(f, 3);
                    if (a > 0xFF) return Vyjimka(f, 2);
                    // Coil 1 stores the parameters; a board then answers at the address written to register 20.
                    if (a == 1 && n == 0xFF00 && adr != 1 && r[20] != adr && r[20] >= 1 && r[20] <= 247 && !Registry.ContainsKey((byte)r[20]))
                    {
                        Registry.Remove(adr);
                        Registry[(byte)r[20]] = r;
                    }
                    return pdu;
                case 0x11:  // Report Slave ID: address, loader flag, firmware version
                    if (pdu.Length != 1) return Vyjimka(f, 3);
                    return new byte[] { f, 4, adr, (byte)(Loader ? 1 : 0), VerzeHi, VerzeLo };
                case 100:   // start the loader
                    if (adr != 1) return Vyjimka(f, 1);
                    Loader = true;
                    return new byte[] { f };
                case 101:   // loader: write a block of flash (address 4 bytes, count, data)
                    if (adr != 1 || !Loader) return Vyjimka(f, 1);
                    if (pdu.Length < 6 || pdu[5] > 64 || pdu.Length != 6 + pdu[5]) return Vyjimka(f, 3);
                    uint blok = (uint)(pdu[1] << 24 | pdu[2] << 16 | pdu[3] << 8 | pdu[4]);
                    if (blok + pdu[5] > Flash.Length) return Vyjimka(f, 2);
                    Array.Copy(pdu, 6, Flash, blok, pdu[5]);
                    // The block with the reset vector (0xFFFE) comes last: the loader then starts the firmware.
                    if (blok + pdu[5] >= 0xFFFF) Loader = false;
                    return new byte[] { f };
                default:
                    return Vyjimka(f, 1);
            }
        }

        /// <summary>
        /// The meter (0x70..0x75: average, minimum, maximum) on input M_UM (register 0x6E = 0) sees the supplies
        /// Z0 + Z1 (0x78..0x7B); nothing else is wired to the tester, so the other inputs read 0.
        /// </summary>
        static void Mer(ushort[] r)
        {
            double u = r[0x6E] == 0 ? CtiFloat(r, 0x78) + CtiFloat(r, 0x7A) : 0;
            for (int i = 0x70; i < 0x76; i += 2) ZapisFloat(r, i, u);
        }
    }
}
