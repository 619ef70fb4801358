namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Typ displeje přístroje (VyrobniInformaceFabric.Display).
    /// </summary>
    public enum DisplayTyp
    {
        ŽÁDNÝ
    }
}
