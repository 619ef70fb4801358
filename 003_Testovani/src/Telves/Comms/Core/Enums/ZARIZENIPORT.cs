namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Port (sběrnice) přístroje, na kterém je připojené zařízení; číslo portu v bajtu.
    /// </summary>
    public enum ZARIZENIPORT : byte
    {
        PORT_0,
        PORT_1,
        PORT_2,
        PORT_3
    }
}
