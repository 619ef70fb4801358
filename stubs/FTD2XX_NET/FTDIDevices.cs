// Stand-in for the FTDI USB devices on the test station (read by the FTD2XX_NET.FTDI stand-in and by other stand-ins).
using System.Collections.Generic;

namespace FTD2XX_NET
{
    /// <summary>
    /// The devices on the USB bus, in the order the driver lists them. By default one PPZ148 tester:
    /// channel A ("PPZ148CA") carries its Modbus, C0 and C1 are the lines to the device under test.
    /// Tests may add or remove devices.
    /// </summary>
    public static class FTDIDevices
    {
        public static readonly List<FTDIDevice> List = new List<FTDIDevice>
        {
            new PPZ148Tester("PPZ14801A", 0x1011, 14801, "Tester PPZ148"),
            new FTDIDevice("PPZ14801B", "PPZ148C0", 0x1012),
            new FTDIDevice("PPZ14801C", "PPZ148C1", 0x1013),
        };
    }

    /// <summary>
    /// One FTDI device: its identity and the bytes it has sent to the host. A plain device stays silent.
    /// </summary>
    public class FTDIDevice
    {
        public string SerialNumber;
        public string Description;
        public uint LocId;
        /// <summary> Modem status lines (CTS = 0x10); none asserted by default. </summary>
        public byte ModemStatus;
        /// <summary> User area of the EEPROM. </summary>
        public byte[] UserArea = new byte[64];
        readonly Queue<byte> rx = new Queue<byte>();

        public FTDIDevice(string serialNumber, string description, uint locId)
        {
            SerialNumber = serialNumber;
            Description = description;
            LocId = locId;
        }

        /// <summary> Bytes written by the host. </summary>
        public virtual void Receive(byte[] data) { }

        /// <summary> Bytes the device sends to the host. </summary>
        protected void Send(byte[] data)
        {
            lock (rx) foreach (byte b in data) rx.Enqueue(b);
        }

        public int RxCount { get { lock (rx) return rx.Count; } }

        public byte[] Take(int count)
        {
            lock (rx)
            {
                var data = new List<byte>();
                while (data.Count < count && rx.Count > 0) data.Add(rx.Dequeue());
                return data.ToArray();
            }
        }

        public void PurgeRx()
        {
            lock (rx) rx.Clear();
        }
    }
}
