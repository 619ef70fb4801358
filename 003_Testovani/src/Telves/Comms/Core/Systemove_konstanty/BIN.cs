namespace Telves.Comms.Core.Systemove_konstanty
{
    /// <summary>
    /// Bity binárních výstupů testeru; jméno udává masku bitu (hexadecimálně nebo binárně).
    /// </summary>
    public enum BIN : ushort
    {
        B0x0001 = 0x0001,
        B0x0010 = 0x0010,
        B0x0100 = 0x0100,
        B10000000000 = 0x0400
    }
}
