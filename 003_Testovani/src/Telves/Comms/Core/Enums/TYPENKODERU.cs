namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Typ enkodéru počítadla plynoměru.
    /// </summary>
    public enum TYPENKODERU
    {
        NEDEFINOVANO
    }
}
