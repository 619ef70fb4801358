using System.Linq;
using System.Reflection;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary> CLO, converter and elcor3 board procedures run by FormTest against the PPZ148 tester stand-in, and their rules. </summary>
    public class CloPrevodnikyElcor3Tests : ProcedureRun
    {
        [Fact]
        public void Clo_IdentifiesFixtureAndTester_RowsJudged()
        {
            string[] radky = Spust("CLO_d_proud_vystupu", "PPZ342", "PPZ342", out bool ok, out string zprava);
            Assert.True(ok, zprava);
            Assert.Equal(new[] { "1|OK|PPZ342", "2|OK|0000014801", "3|OK|0000014801" }, radky);
        }

        /// <summary> CLO checks the board version first: without the version entered it measures nothing on the board. </summary>
        [Fact]
        public void Clo_BoardVersionNotGiven_StopsBeforeMeasuring()
        {
            string[] radky = Spust("CLO_d_proud_vystupu", "PPZ342", "PPZ342", out bool ok, out string zprava, new[] { "VER_DPS", "3" });
            Assert.False(ok);
            Assert.Contains("Nelze pokračovat v měření", zprava);
            Assert.Equal(new[] { "1|ERR|" }, radky);
        }

        /// <summary>
        /// The EDT124/TSYS03 converters accept a sensor reply only with its CRC-8 (polynomial 0x131, start 0) and turn the
        /// 16-bit reading into degrees as 175.72 * code / 65536 - 46.85.
        /// </summary>
        [Fact]
        public void TeplotniCidlo_CrcOfReply_AndTemperature()
        {
            Assert.True(Testy.d_prevodniku_EDT124.CRC(new byte[] { 0x6A, 0x3C }, 0x03));
            Assert.False(Testy.d_prevodniku_EDT124.CRC(new byte[] { 0x6A, 0x3C }, 0x02));
            Assert.Equal(26.07, Testy.d_prevodniku_EDT124.CalcTemp(0x6A3C), 2);
            Assert.Equal(-46.85, Testy.d_prevodniku_EDT124.CalcTemp(0), 2);
        }

        /// <summary> The degradation writes the accuracy class number and records it in the database as its letter (1..4 = A+..C), and back. </summary>
        [Fact]
        public void Prevodnik_TridaPresnosti_BothWays()
        {
            MethodInfo prevod = typeof(Testy.d_prevodniku).GetMethod("PrevodTridaPresnosti", BindingFlags.NonPublic | BindingFlags.Static);
            string P(string s) => (string)prevod.Invoke(null, new object[] { s });
            Assert.Equal(new[] { "A+", "C", "1", "4", "-" }, new[] { P("1"), P("4"), P("A+"), P("C"), P("5") });
        }

        /// <summary>
        /// elcor3_d_vstupu_plus opens its needle bed (PPZ298) and calibrates the tester's source at 3.3 V against the
        /// meter before any row: the stand-in's meter reads 0 V, so the run stops with the calibration error, unmeasured.
        /// </summary>
        [Fact]
        public void Elcor3VstupuPlus_SourceCalibrationOff_StopsBeforeRows()
        {
            Assert.Empty(Spust("elcor3_d_vstupu_plus", "PPZ298", "PPZ298", out bool ok, out string zprava));
            Assert.False(ok);
            Assert.Contains("(U=3.3(rozdilU = 3.3) > (dU=0.1))", zprava);
        }

        /// <summary>
        /// elcor3_d_zakladni keeps a plan row NAME_#tag_#tag only when every tag matches the display and knob chosen in
        /// the window (G graphic, S either segment display, S1/S2 one of them, 1 knob, 2 cylinder) and drops the row's
        /// tags; TEST's filter takes S for the small segment display only.
        /// </summary>
        [Fact]
        public void Elcor3Zakladni_VersionFilter_KeepsRowsOfChosenVariant()
        {
            using (FormTest f = new FormTest())
            {
                MethodInfo z = typeof(Testy.elcor3_d_zakladni).GetMethod("MakeVersionFilter", BindingFlags.NonPublic | BindingFlags.Static);
                MethodInfo t = typeof(Testy.TEST).GetMethod("MakeVersionFilter", BindingFlags.NonPublic | BindingFlags.Static);
                string Z(string s) => (string)z.Invoke(null, new object[] { s });
                Assert.Equal(new[] { "U_MIN", "", "", "_#S" }, new[] { Z("U_MIN_#G_#1"), Z("U_MIN_#S"), Z("U_MIN_#G_#2"), Z("_#S") });
                ((System.Windows.Forms.RadioButton)f.flowLayoutPanel1.Controls.Find("radioButtonSegmentVelky", true)[0]).Checked = true;
                Assert.Equal(new[] { "U_MIN", "U_MIN", "", "" }, new[] { Z("U_MIN_#S"), Z("U_MIN_#S2"), Z("U_MIN_#S1"), (string)t.Invoke(null, new object[] { "U_MIN_#S" }) });
            }
        }

        /// <summary>
        /// elcor3_d_zakladni writes the passwords of the settings file (IDs 801..850) to the device as 50 slots of 8 bytes:
        /// the ID, then the password cut to 6 bytes, so an 8-character password neither overwrites the next ID nor overruns
        /// the last slot.
        /// </summary>
        [Fact]
        public void Elcor3Zakladni_LongPasswords_StayInTheirSlots()
        {
            string ini = System.IO.Path.Combine(dir, "hesla_test.ini");
            System.IO.File.WriteAllLines(ini, new[] { "[Hesla]" }.Concat(Enumerable.Range(801, 50).Select(id => id + "=ABCDEFGH")));
            MethodInfo hesla = typeof(Testy).GetMethod("CollectHesla", BindingFlags.NonPublic | BindingFlags.Static);
            byte[] data = (byte[])hesla.Invoke(null, new object[] { new IniReaderModem(ini) });
            System.IO.File.Delete(ini);
            Assert.Equal(400, data.Length);
            for (int i = 0; i < 50; i++)
            {
                Assert.Equal(801 + i, System.BitConverter.ToUInt16(data, 8 * i));
                Assert.Equal("ABCDEF", System.Text.Encoding.ASCII.GetString(data, 8 * i + 2, 6));
            }
        }
    }
}
