namespace Telves.Comms.Core
{
    public static class CommsConsts
    {
        /// <summary>Délka bufferu konfiguračních registrů MSP (B), stejné číslo jako Testy.OPERACE_EDT_INIC.</summary>
        public const int OPERACE_EDT_INIC = 64;
    }
}
