namespace Testovani
{
    /// <summary>
    /// Počty desetinných míst pro Uloz_do_table a CekejNaIntervalPrumerMin (Program.cs, Program.3.cs):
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
