using System;

namespace Telves.Comms.Core.Enums
{
    /// <summary>Přístup přístroje k datům (SYSTEMDATAKONST.PristupNaData), bitové příznaky.</summary>
    [Flags]
    public enum TEST_PRISTROJE : byte
    {
        ZADNY = 0,
        SIT = 0x01
    }
}
