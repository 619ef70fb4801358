namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Výrobce článků baterie v řádcích EEPROM.ConstantsNV (zapisuje se do batConstReg).
    /// </summary>
    public enum BATT_TYPE
    {
        NONE,
        SAFT,
        EVE,
        EVE_UDP,
        VITZ
    }
}
