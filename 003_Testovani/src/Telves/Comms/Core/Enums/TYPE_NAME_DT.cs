namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Tvar jména souboru DT (ContentDT.typeNameDT).
    /// </summary>
    public enum TYPE_NAME_DT
    {
        PIECEDT,
        DELTA
    }
}
