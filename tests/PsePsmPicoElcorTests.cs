using System;
using System.Linq;
using System.Reflection;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PSE, PSM and picoElcor procedures run by FormTest from a serial number against the PPZ148 tester stand-in: Testy.xml names
    /// the procedure for the serial; its plan identifies the needle bed and the tester.
    /// </summary>
    public class PsePsmPicoElcorTests : ProcedureRun
    {
        [Theory]
        [InlineData("PSE_DZ", "PPZ321")]                        // opens the tester only
        [InlineData("picoElcorLite_d_komunikace", "PPZ253")]    // opens the tester and both device ports
        public void Procedure_IdentifiesFixtureAndTester_RowsJudged(string procedura, string idn)
        {
            Assert.Equal(new[] { "1|OK|" + idn, "2|OK|0000014801", "3|OK|0000014801" }, Spust(procedura, idn));
        }

        /// <summary> PSM_TALNELIO opens the needle bed that the plan's PPZ row names (else PPZ325 outside the device test). </summary>
        [Fact]
        public void PsmTalnelio_PpzRowOfPlan_ChoosesNeedleBed()
        {
            Assert.Equal(new[] { "2|OK|PPZ405", "3|OK|0000014801", "4|OK|0000014801" },
                Spust("PSM_TALNELIO", "PPZ405", new[] { "PPZ", "PPZ405" }));
            Assert.Equal(new[] { "1|OK|PPZ325", "2|OK|0000014801", "3|OK|0000014801" }, Spust("PSM_TALNELIO", "PPZ325"));
        }

        /// <summary> picoElcor 132: the display the device reports keeps "_#S" rows for a segment display and "_#G" rows otherwise. </summary>
        [Theory]
        [InlineData(false, "Ub,")]
        [InlineData(true, ",Ub")]
        public void PicoElcor132_DisplayOfDevice_FiltersRows(bool segmentovyDisplej, string vysledek)
        {
            Type trida = typeof(FormTest).Assembly.GetType("Testovani.Testy+picoElcor_132");
            trida.GetField("segmentovyDisplej", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, segmentovyDisplej);
            MethodInfo filtr = trida.GetMethod("MakeVersionFilter", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(vysledek, string.Join(",", new[] { "Ub_#G", "Ub_#S" }.Select(p => filtr.Invoke(null, new object[] { p }))));
        }
    }
}
