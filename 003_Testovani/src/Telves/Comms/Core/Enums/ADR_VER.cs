namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Adresy (offsety) hodnot v odpovědi na výrobní příkaz CTI_VER_KONFIG.
    /// </summary>
    public static class ADR_VER
    {
        /// <summary>Napětí baterie BAT+ (float, 4 B) na začátku odpovědi.</summary>
        public const int BAT_PLUS = 0;
    }
}
