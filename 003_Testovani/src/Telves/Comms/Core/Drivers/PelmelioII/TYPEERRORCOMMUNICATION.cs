namespace Telves.Comms.Core.Drivers.PelmelioII
{
    /// <summary>
    /// Kód chyby v odpovědi NACK (první byte dat za skupinou).
    /// </summary>
    public enum TYPEERRORCOMMUNICATION
    {
        ErrorReading = 1,
        AkceptovaneDataPoTurboReseti = 2,
        ErrorDlmsPasswordNotSet = 3,
    }
}
