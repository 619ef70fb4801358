using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary> elcorLite procedures run by FormTest from a serial number against the PPZ148 tester stand-in. </summary>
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

        static Type Trida(string trida) { return typeof(FormTest).Assembly.GetType("Testovani.Testy+" + trida); }
        static object Volej(string trida, string metoda, params object[] args)
        {
            return Trida(trida).GetMethod(metoda, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary> LTE Cat1 modAW: boards below version 3 drop the USIM rows; from version 4 the NOPSM current replaces the PSM one. </summary>
        [Theory]
        [InlineData(2, "I_MOD_PSM_MIN")]
        [InlineData(3, "USIM_MIN,I_MOD_PSM_MIN")]
        [InlineData(4, "USIM_MIN,I_MOD_NOPSM_MIN")]
        public void Cat1ModAW_BoardVersion_ChoosesRows(byte verDPS, string zustava)
        {
            DataTable plan = new DataTable();
            plan.Columns.Add("PARAMETR");
            foreach (string p in new[] { "USIM_MIN", "I_MOD_PSM_MIN", "I_MOD_NOPSM_MIN" }) plan.Rows.Add(p);
            Trida("elcorLite_d_LTE_Cat1_modAW").GetField("verDPS", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, verDPS);
            Volej("elcorLite_d_LTE_Cat1_modAW", "OcistiTesty", plan);
            Assert.Equal(zustava, string.Join(",", plan.Rows.Cast<DataRow>().Select(r => r["PARAMETR"])));
        }

        /// <summary> modA: a "_#G" row runs only with the graphic display, a "_#S" row with either segment display (the large one is noted); "_#" at the start is no tag. </summary>
        [Theory]
        [InlineData("radioButtonGraph", "DISP,,_#S")]
        [InlineData("radioButtonSegmentVelky", ",DISP,_#S")]
        public void ZakladniModA_DisplayTags_FilterRows(string displej, string vysledek)
        {
            using (FormTest f = new FormTest())
            {
                ((RadioButton)f.flowLayoutPanel1.Controls.Find(displej, true)[0]).Checked = true;
                Assert.Equal(vysledek, string.Join(",", new[] { "DISP_#G", "DISP_#S", "_#S" }.Select(p => Volej("elcorLite_d_zakladni_modA", "MakeVersionFilter", p))));
                Assert.Equal(displej == "radioButtonSegmentVelky", Trida("elcorLite_d_zakladni_modA").GetField("segmentovyDisplejVelky", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            }
        }
    }
}
