using Xunit;

namespace Tests
{
    /// <summary> elcor3 module boards EXT1 and SELNEZO, run by FormTest against the PPZ148 tester stand-in. </summary>
    public class Elcor3ModulyTests : ProcedureRun
    {
        /// <summary>
        /// Each opens its needle bed and runs its plan's rows: EXT1 records the variant the plan names (VARIANT), SELNEZO
        /// reads its module's flash through the J-Link stand-in and writes the default parameters back (PARAM_DEFAULT).
        /// TEST_CPU then needs the board version, which only the database gives (none in XML mode): the run stops there.
        /// </summary>
        [Theory]
        [InlineData("elcor3_d_EXT1", "PPZ331", "VARIANT", "HF")]
        [InlineData("elcor3_d_SELNEZO", "PPZ335", "PARAM_DEFAULT", "OK")]
        public void Modul_RowRuns_TestCpuStopsWithoutBoardVersion(string procedura, string idn, string radek, string hodnota)
        {
            string[] radky = Spust(procedura, idn, idn, out bool ok, out string zprava, new[] { radek, hodnota }, new[] { "TEST_CPU", "OK" });
            Assert.False(ok);
            Assert.Contains("SQL command failed.", zprava);
            Assert.Equal(new[] { "1|OK|" + hodnota }, radky);
        }
    }
}
