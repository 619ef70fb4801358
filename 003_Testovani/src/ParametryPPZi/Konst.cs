namespace ParametryPPZi
{
    /// <summary>
    /// Konstanty pro nastavení desek PPZ.
    /// </summary>
    public static class Konst
    {
        /// <summary>
        /// Kanál DMUX zablokován (INHIBIT): kód nad osmi cestami 0..7, kanál nepřipojí nic.
        /// </summary>
        public const ushort INHIBIT = 8;
    }
}
