namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Jaký obsah souboru DT zpracovává ContentDT.Parse.
    /// </summary>
    public enum DT_Type
    {
        PARAMETER,
        EXTERNAL_DT
    }
}
