namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Obecné chyby přístroje; jméno je text chyby, se kterým testy porovnávají hlášení
    /// ("fce WriteVyrInfo6A (ERROR_SETUP_DATA)": přístroj nastavovací data odmítl).
    /// </summary>
    public enum GENERAL_ERRORS
    {
        ERROR_SETUP_DATA
    }
}
