namespace AHoHASP
{
    /// <summary>
    /// Obal hardwarového klíče HASP (licence výrobního SW). Klíč nese variantu SW a podpisové
    /// klíče. Na této stanici žádný HASP klíč není: přihlášení vždy hlásí chybějící klíč, variantu
    /// SW nezjistí a žádný podpisový klíč nevydá.
    /// </summary>
    public static class HASP
    {
        /// <summary> Podpisové klíče uložené v HASP klíči. </summary>
        public enum DEF_KEY
        {
            SIGNATURES,
            TelvesKolArmHallMagnet,
            TelvesKolServisAndTest,
            _0x0008B914,
            privzZaklKlicMTR,
        }

        /// <summary> Údaje přečtené z HASP klíče. </summary>
        public class HASP_Info
        {
            public enum VARIANT_SW { None, Factory }

            public VARIANT_SW VariantaSW = VARIANT_SW.None;
        }

        /// <summary> Null, dokud se nikdo nepřihlásil ke klíči (Login). </summary>
        public static HASP_Info HaspInfo { get; private set; }

        /// <summary>
        /// Přihlásí se ke klíči a přečte jeho údaje do HaspInfo. Bez klíče zůstane varianta None.
        /// </summary>
        /// <returns>true, když je klíč připojen</returns>
        public static bool Login()
        {
            HaspInfo = new HASP_Info();
            return false;
        }

        /// <summary> Podpisový klíč (RSA, XML) z HASP klíče; null, když klíč není připojen. </summary>
        public static string ReadKey(DEF_KEY key)
        {
            // Klíče jsou jen v paměti HASP klíče; bez připojeného klíče není co číst.
            Login();
            return null;
        }
    }
}
