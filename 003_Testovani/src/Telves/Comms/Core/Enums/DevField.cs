namespace Telves.Comms.Core.Enums
{
    /// <summary>Kolik bajtů bloku parametrů se čte (PELMELIO.Pelmelio.ReadParam): ALL_DEV_FLDS celý blok.</summary>
    public static class DevField
    {
        public const int ALL_DEV_FLDS = 1024;
    }
}
