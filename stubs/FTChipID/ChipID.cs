// Stand-in for FTDI's FTChipID library (FTChipIDNet.dll, class FTChipID.ChipID), which no registry serves.
// It lists the devices of the FTD2XX_NET stand-in (FTD2XX_NET.FTDIDevices.List).
using System;
using System.Collections.Generic;
using FTD2XX_NET;

namespace FTChipID
{
    /// <summary>
    /// Reads the identity of the FTDI devices on the bus. Only FT232R/FT245R chips carry a chip ID:
    /// those are the devices whose serial number is in ChipIDs.
    /// </summary>
    public static class ChipID
    {
        /// <summary> Chip ID of each R-series device, by serial number. </summary>
        public static readonly Dictionary<string, int> ChipIDs = new Dictionary<string, int>();

        public static void GetNumDevices(ref int numDevices)
        {
            numDevices = FTDIDevices.List.Count;
        }

        public static void GetDeviceSerialNumber(int index, ref string serialNumber, int bufferSize)
        {
            serialNumber = Truncate(Device(index).SerialNumber, bufferSize);
        }

        public static void GetDeviceDescription(int index, ref string description, int bufferSize)
        {
            description = Truncate(Device(index).Description, bufferSize);
        }

        public static void GetDeviceLocationID(int index, ref int locationID)
        {
            locationID = (int)Device(index).LocId;
        }

        public static void GetDeviceChipID(int index, ref int chipID)
        {
            if (!ChipIDs.TryGetValue(Device(index).SerialNumber, out chipID))
                throw new InvalidOperationException("FTChipID: device " + index + " is not an FT232R/FT245R");
        }

        static FTDIDevice Device(int index)
        {
            if (index < 0 || index >= FTDIDevices.List.Count) throw new ArgumentOutOfRangeException(nameof(index), "FTChipID: no device " + index);
            return FTDIDevices.List[index];
        }

        static string Truncate(string s, int bufferSize)
        {
            return s.Length < bufferSize ? s : s.Substring(0, bufferSize - 1);
        }
    }
}
