// Stand-in for FTDI's managed D2XX driver (FTD2XX_NET.dll, class FTD2XX_NET.FTDI), which no registry serves.
// Only the members the project calls; instead of USB it drives the devices listed in FTDIDevices.List.
using System.Text;
using System.Threading;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_INVALID_PARAMETER = 3,
        }

        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0;
            public const byte FT_PARITY_ODD = 1;
            public const byte FT_PARITY_EVEN = 2;
            public const byte FT_PARITY_MARK = 3;
            public const byte FT_PARITY_SPACE = 4;
        }

        public class FT_DATA_BITS
        {
            public const byte FT_BITS_8 = 8;
        }

        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 0;
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 1;
            public const byte FT_PURGE_TX = 2;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber;
            public string Description;
            public uint LocId;
        }

        /// <summary> EEPROM image of an FT232R (003 declares it; fields come as callers use them). </summary>
        public class FT232R_EEPROM_STRUCTURE
        {
            public string Description = "";
        }

        // One character is one byte on the line.
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        FTDIDevice device;
        uint readTimeout = 0;

        public bool IsOpen { get { return device != null; } }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)FTDIDevices.List.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (devicelist.Length < FTDIDevices.List.Count) return FT_STATUS.FT_INVALID_PARAMETER;
            for (int i = 0; i < FTDIDevices.List.Count; i++)
            {
                FTDIDevice d = FTDIDevices.List[i];
                devicelist[i] = new FT_DEVICE_INFO_NODE { SerialNumber = d.SerialNumber, Description = d.Description, LocId = d.LocId };
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// In this stub several FTDI objects can open the same device at once, and opening again on
        /// an open object just switches to the new device; the real driver refuses a device that
        /// another handle already holds.
        /// </summary>
        public FT_STATUS OpenByDescription(string description)
        {
            return Open(FTDIDevices.List.Find(d => d.Description == description));
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return Open(FTDIDevices.List.Find(d => d.SerialNumber == serialnumber));
        }

        FT_STATUS Open(FTDIDevice d)
        {
            if (d == null) return FT_STATUS.FT_DEVICE_NOT_FOUND;
            device = d;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            if (device == null) return FT_STATUS.FT_INVALID_HANDLE;
            device = null;
            return FT_STATUS.FT_OK;
        }

        // Line settings: the devices take any of them, the driver only checks the handle.
        public FT_STATUS SetBaudRate(uint BaudRate) { return Stav(); }
        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity) { return Stav(); }
        public FT_STATUS SetLatency(byte Latency) { return Stav(); }
        public FT_STATUS SetDTR(bool Enable) { return Stav(); }
        public FT_STATUS SetBitMode(byte Mask, byte BitMode) { return Stav(); }
        public FT_STATUS InTransferSize(uint InTransferSize) { return Stav(); }
        public FT_STATUS SetRTS(bool Enable) { return Stav(); }

        /// <summary> Modem status of the device (CTS is bit 0x10). </summary>
        public FT_STATUS GetModemStatus(ref byte ModemStatus)
        {
            ModemStatus = device == null ? (byte)0 : device.ModemStatus;
            return Stav();
        }

        /// <summary> The EEPROM holds the description the device enumerates with. </summary>
        public FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (device != null) ee232r.Description = device.Description;
            return Stav();
        }

        /// <summary>
        /// Only Description is written, and the change takes effect at once, so OpenByDescription
        /// finds the new name straight away; a real FT232R shows a new description only after it
        /// re-enumerates.
        /// </summary>
        public FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (device != null) device.Description = ee232r.Description;
            return Stav();
        }

        public FT_STATUS EEUserAreaSize(ref uint UASize)
        {
            UASize = device == null ? 0 : (uint)device.UserArea.Length;
            return Stav();
        }

        public FT_STATUS EEWriteUserArea(byte[] UserAreaDataBuffer)
        {
            if (device == null) return FT_STATUS.FT_INVALID_HANDLE;
            if (UserAreaDataBuffer.Length > device.UserArea.Length) return FT_STATUS.FT_INVALID_PARAMETER;
            System.Array.Copy(UserAreaDataBuffer, device.UserArea, UserAreaDataBuffer.Length);
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// The write timeout is ignored here, because Write hands the bytes to the device at once
        /// and never blocks.
        /// </summary>
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            readTimeout = ReadTimeout;
            return Stav();
        }

        FT_STATUS Stav()
        {
            return device == null ? FT_STATUS.FT_INVALID_HANDLE : FT_STATUS.FT_OK;
        }

        public FT_STATUS Purge(uint purgemask)
        {
            if (device == null) return FT_STATUS.FT_INVALID_HANDLE;
            if ((purgemask & FT_PURGE.FT_PURGE_RX) != 0) device.PurgeRx();
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// The device's Receive runs before Write returns, so a PPZ148Tester's reply is already
        /// queued for Read, unlike real USB, where the reply arrives later.
        /// </summary>
        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            if (device == null) return FT_STATUS.FT_INVALID_HANDLE;
            byte[] data = new byte[numBytesToWrite];
            System.Array.Copy(dataBuffer, data, numBytesToWrite);
            device.Receive(data);
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            return Write(Latin1.GetBytes(dataBuffer), numBytesToWrite, ref numBytesWritten);
        }

        public FT_STATUS GetTxBytesWaiting(ref uint TxQueue)
        {
            TxQueue = 0;   // the devices take every byte at once
            return Stav();
        }

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            RxQueue = device == null ? 0 : (uint)device.RxCount;
            return Stav();
        }

        /// <summary> Waits up to the read timeout for numBytesToRead bytes, then takes what has come. </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (device == null) return FT_STATUS.FT_INVALID_HANDLE;
            int konec = System.Environment.TickCount + (int)readTimeout;
            while (device.RxCount < numBytesToRead && System.Environment.TickCount - konec < 0)
                Thread.Sleep(1);
            byte[] data = device.Take((int)numBytesToRead);
            data.CopyTo(dataBuffer, 0);
            numBytesRead = (uint)data.Length;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            byte[] data = new byte[numBytesToRead];
            FT_STATUS status = Read(data, numBytesToRead, ref numBytesRead);
            dataBuffer = Latin1.GetString(data, 0, (int)numBytesRead);
            return status;
        }
    }
}
