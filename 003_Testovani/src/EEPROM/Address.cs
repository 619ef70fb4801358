namespace EEPROM
{
    /// <summary>
    /// Čísla zařízení pro Pelmelio.ReadEEPROM (skupina Registers); 0xA5 vrací napětí baterie
    /// (16 bitů od bajtu 7, 4,88 mV na dílek), jak je čtou i ostatní testy.
    /// </summary>
    public static class Address
    {
        public const int EK_Vbat_rego = 0xA5;
    }
}
