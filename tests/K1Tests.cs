using Xunit;

namespace Tests
{
    /// <summary> K1_d_procesoru (the K1 CPU board on needle bed PPZ272) run by FormTest against the PPZ148 tester stand-in. </summary>
    public class K1Tests : ProcedureRun
    {
        /// <summary>
        /// The quiescent current and the P3 CTS level read the stand-in's 0 and pass; the P3 RS-232 link to the CPU gets
        /// no echo from the silent line, so its row and the verdict are ERR; the needle bed and tester rows follow.
        /// </summary>
        [Fact]
        public void K1Procesoru_CurrentAndLinkP3_RowsJudged()
        {
            string[] radky = Spust("K1_d_procesoru", "PPZ272", "PPZ272", out bool ok, out string zprava,
                new[] { "IKL_MIN", "0" }, new[] { "IKL_MAX", "0" }, new[] { "COM_RS232_P3-CPU", "OK" }, new[] { "U_CTS_P3", "0" });
            Assert.False(ok);
            Assert.Equal(new[] { "1|OK|0", "2|OK|0", "3|ERR|ERR", "4|OK|0", "5|OK|PPZ272", "6|OK|0000014801", "7|OK|0000014801" }, radky);
        }
    }
}
