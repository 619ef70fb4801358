// Stand-in for the USB FlashPro430 programmer (Elprotronic) and the MSP430 target on it
// (used by USBFLASHPRO430.USBFlashPro430 in 003_Testovani).
using System.Collections.Generic;
using System.Linq;

namespace Programmers
{
    /// <summary>
    /// One programmer with one MSP430 on it. Reached over JTAG or Spy-Bi-Wire until its JTAG fuse
    /// is blown; after that only the bootstrap loader (BSL) answers, and only to the right password
    /// (the interrupt vectors 0xFFE0-0xFFFF); a wrong password erases the main memory.
    /// </summary>
    public static class FlashPro430
    {
        /// <summary> Serial numbers of the programmers on the USB bus. </summary>
        public static readonly List<string> Programmers = new List<string> { "000000000" };

        /// <summary> The target's flash: address → byte (missing = erased, 0xFF). </summary>
        public static readonly Dictionary<uint, byte> Memory = new Dictionary<uint, byte>();

        public static bool FuseBlown = false;

        /// <summary> Connect's answer over JTAG/SBW once the fuse is blown. </summary>
        public const string FUSE_BLOWN = "JTAG fuse blown - access denied";

        static bool connected = false;

        /// <summary> Connects over JTAG/SBW, or over BSL with a password. Returns an error text or null. </summary>
        public static string Connect(string serialNumber, int mcuListIndex, byte[] bslPassword = null)
        {
            connected = false;
            if (!Programmers.Contains(serialNumber ?? Programmers.FirstOrDefault())) return "Programmer not found";
            if (bslPassword == null)
            {
                if (FuseBlown) return FUSE_BLOWN;
            }
            else if (!bslPassword.SequenceEqual(Read(0xFFE0, 32)))
            {
                foreach (uint a in Memory.Keys.Where(k => k >= 0x1100).ToList()) Memory.Remove(a);
                return "BSL password wrong - main memory erased";
            }
            connected = true;
            return null;
        }

        public static bool Erase(uint from, uint to)
        {
            if (!connected) return false;
            foreach (uint a in Memory.Keys.Where(k => k >= from && k <= to).ToList()) Memory.Remove(a);
            return true;
        }

        public static bool Write(uint adr, byte[] data)
        {
            if (!connected) return false;
            for (int i = 0; i < data.Length; i++) Memory[adr + (uint)i] = data[i];
            return true;
        }

        public static byte[] Read(uint adr, int len)
        {
            return Enumerable.Range(0, len).Select(i => Memory.TryGetValue(adr + (uint)i, out byte b) ? b : (byte)0xFF).ToArray();
        }

        public static bool BlowFuse()
        {
            if (!connected) return false;
            FuseBlown = true;
            return true;
        }
    }
}
