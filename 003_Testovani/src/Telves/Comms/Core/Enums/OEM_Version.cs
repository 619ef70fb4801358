namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Verze OEM přístroje (VyrobniInformaceFabric.oem).
    /// </summary>
    public enum OEM_Version
    {
        NEZNAMY,
        POBOOT,
        PELMELIO,
        NONE,
        Default,
        ŽÁDNÝ,
        OEM_none
    }
}
