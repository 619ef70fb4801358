namespace Testovani
{
    /// <summary>
    /// Konstanty přístrojů (Testy.Podsestavy_SehrajFW.cs: identifikace DCO modulu ve slotu A_Slot0 podle "nazev").
    /// </summary>
    public static class Konstant
    {
        /// <summary>
        /// ID DCO modulu PELMELIO LITE (DCO4 / DCO5).
        /// </summary>
        public enum PELMELIO_LITE_DCO_ID
        {
            DID_DCO4 = 4,
            DID_DCO5 = 5
        }
    }
}
