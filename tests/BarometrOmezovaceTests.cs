using System.Reflection;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary> elcor3 barometer and limiter (LP03, LP04S, LP05) procedures run by FormTest against the PPZ148 tester stand-in. </summary>
    public class BarometrOmezovaceTests : ProcedureRun
    {
        [Fact]
        public void Barometr_IdentifiesFixtureAndTester_RowsJudged()
        {
            Assert.Equal(new[] { "1|OK|PPZ316", "2|OK|0000014801", "3|OK|0000014801" }, Spust("elcor3_barometr", "PPZ316"));
        }

        /// <summary>
        /// The limiters judge a battery from the tester's meter (the stand-in's reads 0 V there): a bare board must carry
        /// the fixture's serial number, any other is refused before the first row.
        /// </summary>
        [Theory]
        [InlineData("d_omezovace_LP03_MSP", "PPZ262")]
        [InlineData("d_omezovace_LP05", "PPZ265")]
        public void Limiter_NoBattery_RefusesOtherSerialNumber(string procedura, string idn)
        {
            Assert.Empty(Spust(procedura, idn, idn, out bool ok, out string zprava));
            Assert.False(ok);
            Assert.Contains("Sejměte", zprava);
        }

        /// <summary> LP04S_OTK (needle bed PPZ281): IZ200 and U+UBATZ read the stand-in's 0 into their own rows and pass. </summary>
        [Fact]
        public void Lp04sOtk_IZ200AndUplusUBATZ_RowsJudged()
        {
            string[] radky = Spust("LP04S_OTK", "PPZ281", "PPZ281", out bool ok, out string zprava,
                new[] { "IZ200_MIN", "0" }, new[] { "IZ200_MAX", "0" }, new[] { "U+UBATZ_MIN", "0" }, new[] { "U+UBATZ_MAX", "0" });
            Assert.True(ok, zprava);
            Assert.Equal(new[] { "1|OK|0", "2|OK|0", "3|OK|0", "4|OK|0", "5|OK|PPZ281", "6|OK|0000014801", "7|OK|0000014801" }, radky);
        }

        /// <summary> Barometer: MS5607 compensation of the raw readings with the PROM words C1..C6 (datasheet example: 1100.02 mbar). </summary>
        [Fact]
        public void Barometr_RawReadings_PressureInMbar()
        {
            MethodInfo vypocti = typeof(Testy.elcor3_barometr).GetMethod("VypoctiBarom", BindingFlags.NonPublic | BindingFlags.Static);
            ushort[] koef = { 0, 46372, 43981, 29059, 27842, 31553, 28165, 0 };
            Assert.Equal(1100.02, (double)vypocti.Invoke(null, new object[] { 6465444L, 8077636L, koef }), 1);
        }
    }
}
