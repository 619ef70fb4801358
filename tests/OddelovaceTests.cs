using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The isolating separators B_PRO and B_DO run by FormTest from a serial number against the PPZ148 tester stand-in.
    /// </summary>
    public class OddelovaceTests : ProcedureRun
    {
        /// <summary>
        /// B_PRO measures U_Z4_Z5, then its source group calibrates at 9 V, where the stand-in's meter (on its DC input)
        /// reads 0 V and the run stops; B_DO tests the communication through its four channels on its own needle bed,
        /// and the device lines of the stand-in stay silent.
        /// </summary>
        [Theory]
        [InlineData("B_PRO_d_oddelovace", "PPZ374", "U_Z4_Z5_MIN=0 ZDROJ_KALIBZ0P_9V=0", "(qU=9(rozdilU = 9) > (dU=0.2))", "1|OK|0")]
        [InlineData("B_DO_d_oddelovace", "PPZ341", "B_DO_KOM_IN1=OK B_DO_KOM_IN4=OK", "TEST ERR 1, 2", "1|ERR|ERR 2|ERR|ERR 3|OK|PPZ341 4|OK|0000014801 5|OK|0000014801")]
        public void Oddelovac_StepsOfPlan_RowsAndVerdict(string procedura, string idn, string radky, string chyba, string vysledek)
        {
            string[] soubor = Spust(procedura, idn, idn, out bool ok, out string zprava, radky.Split(' ').Select(r => r.Split('=')).ToArray());
            Assert.False(ok);
            Assert.Contains(chyba, zprava);
            Assert.Equal(vysledek.Split(' '), soubor);
        }
    }
}
