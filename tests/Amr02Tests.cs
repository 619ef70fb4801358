using Xunit;

namespace Tests
{
    /// <summary>
    /// AMR02 run by FormTest from a serial number against the PPZ148 tester stand-in on its needle bed PPZ248.
    /// </summary>
    public class Amr02Tests : ProcedureRun
    {
        /// <summary>
        /// AMR02 opens the tester on its needle bed and both device ports, then reads the board version
        /// (DB.Get_verze_dps), which runs SQL only: the run stops there, before its first row, with the verdict ERR and
        /// no result file.
        /// </summary>
        [Fact]
        public void Amr02_BoardVersionFromDatabase_StopsBeforeRows()
        {
            string[] radky = Spust("AMR02", "PPZ248", "PPZ248", out bool ok, out string zprava);
            Assert.False(ok);
            Assert.EndsWith("SQL command failed.", zprava);
            Assert.Empty(radky);
        }
    }
}
