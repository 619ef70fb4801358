namespace Telves.Comms.Core.Enums
{
    /// <summary>
    /// Masky bloků archivu pro nulování (Pelmelio.NulovaniArchivu, 2 bajty). Archivy měření dávají dohromady 0x8715,
    /// archivy událostí 0x2000, 0x4000, 0x1000 a 0x0800, události 0x0002 (jako surové masky ostatních OTK).
    /// </summary>
    public enum BLOCK_ID : uint
    {
        ARCHIV_15m = 0x0001,
        underPDResetStatus = 0x0004,
        SPOT_MERENI = 0x0010,
        EXT_ARCH = 0x8700,
        ALL_ARCHEVENT = 0x7800,
        EVENT = 0x0002,
        /// <summary>Blok, který se nuluje před čtením tovární diagnostiky (jako 4096 v Ubat_MODEM_ULTRALITE_MIN).</summary>
        VN_20 = 0x1000
    }
}
