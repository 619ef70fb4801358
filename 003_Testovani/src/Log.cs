namespace Testovani
{
    /// <summary>
    /// Počty desetinných míst pro Uloz_do_table a CekejNaIntervalPrumerMin (elcor3_d_OTK.LITE_EXT_PWR.cs, elcor3_d_baterie_modemu_HB_04U.Parametry_EEPROM.cs):
    /// PROG hrubě, INF běžně, JEMENZ jemně.
    /// </summary>
    static class Log
    {
        public const int
            PROG = 1,
            INF = 2,
            JEMENZ = 3;
    }
}
