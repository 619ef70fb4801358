/*
 * Holds one device's serial number, description and numeric location id, all settable.
 */
namespace ModbusPPZ
{
    public class FTDIDeviceInfo
    {
        public string SerialNumber { get; set; }
        public string Description { get; set; }
        public uint LocationId { get; set; }
    }
}
