using Xunit;

namespace Tests
{
    /// <summary> elcor3 power board PWR2, LTE Cat1 modem board, analog output module and EXT1_T terminal board procedures run by FormTest against the PPZ148 tester stand-in. </summary>
    public class Elcor3Tests : ProcedureRun
    {
        /// <summary>
        /// Each procedure runs a row group of a step that was missing a name (PWR2's EVC operation, AO's 28 V loop step) or
        /// whose MAX row was never stored (EXT1_T's input-to-ground resistances)
        /// and judges it with the stand-in's meter at 0; the ELS62 modem board reads the board version first, which in
        /// file mode stops with the SQL error before any row.
        /// </summary>
        [Theory]
        [InlineData("elcor3_PWR2", "PPZ319", "EVC_IKLID_ZAP_GSM", null)]
        [InlineData("elcor3_d_AO", "PPZ350", "I_KLID_L1_28V", null)]
        [InlineData("elcor3_d_svorek_EXT1_T", "PPZ351", "RDI3_GND", null)]
        [InlineData("elcor3_d_modemu_LTE_Cat1_ELS62", "PPZ390", "IVST_55_ZAT", "SQL command failed")]
        public void Procedure_RowsOfItsSteps_Judged(string procedura, string idn, string radek, string chyba)
        {
            string[] radky = Spust(procedura, idn, idn, out bool ok, out string zprava, new[] { radek + "_MIN", "0" }, new[] { radek + "_MAX", "0" });
            if (chyba == null)
            {
                Assert.True(ok, zprava);
                Assert.Equal(new[] { "1|OK|0", "2|OK|0", "3|OK|" + idn, "4|OK|0000014801", "5|OK|0000014801" }, radky);
            }
            else
            {
                Assert.False(ok);
                Assert.Contains(chyba, zprava);
                Assert.Empty(radky);
            }
        }
    }
}
