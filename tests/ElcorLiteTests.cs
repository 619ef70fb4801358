using Xunit;

namespace Tests
{
    /// <summary> WP3 (elcorLite) procedures run by FormTest from a serial number against the PPZ148 tester stand-in. </summary>
    public class ElcorLiteTests : ProcedureRun
    {
        [Fact]
        public void Cat1ModA_IdentifiesFixtureAndTester_RowsJudged()
        {
            Assert.Equal(new[] { "1|OK|PPZ362", "2|OK|0000014801", "3|OK|0000014801" },
                Spust("elcorLite_d_LTE_Cat1_modA", "PPZ362", "PPZ362", out bool ok, out string zprava));
            Assert.True(ok, zprava);
        }

        [Fact]
        public void Cat1ModA_OtherNeedleBed_StopsBeforeAnyRow()
        {
            Assert.Empty(Spust("elcorLite_d_LTE_Cat1_modA", "PPZ362", "PPZ999", out bool ok, out string zprava));
            Assert.False(ok);
            Assert.Contains("(PPZ362)", zprava);
        }
    }
}
