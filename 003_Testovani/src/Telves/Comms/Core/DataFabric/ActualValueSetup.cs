namespace Telves.Comms.Core.DataFabric
{
    /// <summary>Nastavení okamžité hodnoty veličiny v přístroji.</summary>
    public static class ActualValueSetup
    {
        /// <summary>Která hodnota veličiny se nastavuje.</summary>
        public enum TYPEVALUE
        {
            VALUE,
            MIN_VALUE,
            MAX_VALUE
        }
    }
}
