using Xunit;

namespace Tests
{
    /// <summary>
    /// pico procedures run by FormTest from a serial number against the PPZ148 tester
    /// stand-in: Testy.xml names the procedure for the serial; its plan identifies the needle bed and the tester.
    /// </summary>
    public class PicoTests : ProcedureRun
    {
        /// <summary> chyba: the run's error text when it ends in ERR (picoElcor_OTK_plna resets the device at its end, and the stand-in's device line is silent). </summary>
        [Theory]
        [InlineData("picoDatcomR_d_zakladni", "PPZ254", null)]
        [InlineData("picoElcor_OTK_plna", "PPZ236", "fce ProtPelmelio(")]
        [InlineData("picoElcor_kombinovany_prevodnik_OTK_I2C", "PPZ244", null)]
        public void Procedure_IdentifiesFixtureAndTester_RowsJudged(string procedura, string idn, string chyba)
        {
            Assert.Equal(new[] { "1|OK|" + idn, "2|OK|0000014801", "3|OK|0000014801" }, Spust(procedura, idn, idn, out bool ok, out string zprava));
            Assert.Equal(chyba == null, ok);
            if (chyba != null) Assert.Contains(chyba, zprava);
        }
    }
}
