namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Periferie přístroje, bity položky Periferie výrobních informací (sčítají se).
    /// </summary>
    public enum Peripheries : uint
    {
        ET = 0x01,
        RS485 = 0x02
    }
}
