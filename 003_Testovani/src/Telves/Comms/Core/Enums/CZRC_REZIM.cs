namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Režim měření CZRC (hodnota se nastavuje přímo na výstup DMUX testeru).
    /// </summary>
    public enum CZRC_REZIM
    {
        DETEKCE_10s
    }
}
