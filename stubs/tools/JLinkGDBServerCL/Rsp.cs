// Stand-in for the GDB remote serial protocol as the J-Link GDB server and GDB speak it over TCP
// (shared by the JLinkGDBServerCL and arm-atollic-eabi-gdb stand-ins): packets "$data#checksum", acked with '+'.
using System;
using System.IO;
using System.Text;

namespace StandIn
{
    static class Rsp
    {
        /// <summary> Sends one packet and waits for its '+'. </summary>
        public static void Send(Stream s, string data)
        {
            byte sum = 0;
            foreach (char ch in data) sum += (byte)ch;
            byte[] packet = Encoding.ASCII.GetBytes("$" + data + "#" + sum.ToString("x2"));
            s.Write(packet, 0, packet.Length);
            s.Flush();
            int ack = s.ReadByte();
            if (ack != '+') throw new IOException("RSP: packet not acknowledged");
        }

        /// <summary> Receives one packet (acks it), or null when the connection ends. </summary>
        public static string Receive(Stream s)
        {
            while (true)
            {
                int b;
                while ((b = s.ReadByte()) != '$')
                    if (b < 0) return null;
                StringBuilder data = new StringBuilder();
                byte sum = 0;
                while ((b = s.ReadByte()) != '#')
                {
                    if (b < 0) return null;
                    data.Append((char)b);
                    sum += (byte)b;
                }
                int h = s.ReadByte(), l = s.ReadByte();
                if (h < 0 || l < 0) return null;
                bool ok = string.Concat((char)h, (char)l).Equals(sum.ToString("x2"), StringComparison.OrdinalIgnoreCase);
                s.WriteByte((byte)(ok ? '+' : '-'));
                s.Flush();
                if (ok) return data.ToString();
            }
        }

        public static string ToHex(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.ASCII.GetBytes(text)) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        public static string FromHex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
