namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Cívky Modbus (funkce 0x05) digitálního čidla, PelmelioIIDriver.ForceSingleCoil. Čísla jsou kódy akcí
    /// modulů (MODBUS.CA) pro krok po zápisu registrů: INIT zapíše registry (novou adresu) do EEPROM,
    /// END čidlo restartuje a registry načte.
    /// </summary>
    public enum MODBUS_CODE : ushort
    {
        DIGITAL_CELL_INIT = 1,
        DIGITAL_CELL_END = 6
    }
}
