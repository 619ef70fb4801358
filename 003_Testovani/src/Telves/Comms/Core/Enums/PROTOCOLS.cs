namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Komunikační protokol přístroje.
    /// </summary>
    public enum PROTOCOLS
    {
        DLMS,
        PRIMARY,
        BIDIRECTIONAL,
        SERIAL
    }
}
