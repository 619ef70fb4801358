using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTD2XX_NET;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WP3 (elcorLite) procedures run by FormTest from a serial number against the PPZ148 tester stand-in: Testy.xml
    /// names elcorLite_d_LTE_Cat1_modA for the serial; its plan identifies the needle bed and the tester.
    /// </summary>
    public class ElcorLiteTests : IDisposable
    {
        static readonly string dir = Application.StartupPath;
        readonly ushort[] pole = ((PPZ148Tester)FTDIDevices.List[0]).Registry[2];
        readonly ushort[] polePuvodni;
        readonly byte[] testyPuvodni;

        public ElcorLiteTests()
        {
            RWREG.RWReg.ParentKey = "NetVyrobaXML";
            polePuvodni = (ushort[])pole.Clone();
            Directory.CreateDirectory(Path.Combine(dir, "Testy"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            string testy = Path.Combine(dir, "Testy.xml");
            testyPuvodni = File.Exists(testy) ? File.ReadAllBytes(testy) : null;
            File.WriteAllText(testy, "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement><XML><VYR_C_MASK>^4\\d{9}$</VYR_C_MASK>" +
                "<XML_FILE>\\Testy\\elcorLite_d_LTE_Cat1_modA.xml</XML_FILE><TEST_PROCEDURA>elcorLite_d_LTE_Cat1_modA</TEST_PROCEDURA></XML></DocumentElement>");
            string[][] plan = { new[] { "POLE", "PPZ362" }, new[] { "POLE_D_VYR_C", "0000014801" }, new[] { "TESTER_VYR_C", "0000014801" } };
            File.WriteAllText(Path.Combine(dir, "Testy", "elcorLite_d_LTE_Cat1_modA.xml"), "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement>" +
                string.Concat(plan.Select((r, i) => "<XML><ID_PARAMETR_POR_CISLO>" + (i + 1) + "</ID_PARAMETR_POR_CISLO><POR_CISLO>" + (i + 1) +
                    "</POR_CISLO><VELICINA>ID</VELICINA><POPIS>" + r[0] + "</POPIS><PARAMETR>" + r[0] + "</PARAMETR><PODMINKA>=</PODMINKA><HODNOTA>" + r[1] +
                    "</HODNOTA><PATH></PATH><ID_OPERACE_POR_CISLO>0</ID_OPERACE_POR_CISLO></XML>")) + "</DocumentElement>");
        }

        public void Dispose()
        {
            Array.Copy(polePuvodni, pole, pole.Length);
            if (testyPuvodni != null) File.WriteAllBytes(Path.Combine(dir, "Testy.xml"), testyPuvodni);
        }

        /// <summary> Name of the needle bed as the tester reads it (registers 4..19 of slave A2, two characters each). </summary>
        void JehlovePole(string idn)
        {
            idn = idn.PadRight(32);
            for (int i = 0; i < 16; i++) pole[4 + i] = (ushort)(idn[2 * i] * 256 + idn[2 * i + 1]);
        }

        static string[] Vysledky(string vyr_c)
        {
            return Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt");
        }

        [Fact]
        public void Cat1ModA_IdentifiesFixtureAndTester_RowsJudged()
        {
            string vyr_c = "4" + DateTime.Now.ToString("HHmmssfff");
            JehlovePole("PPZ362");
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                Assert.True(f.result, f.textBoxResult.Text);
                string[] lines = File.ReadAllLines(Vysledky(vyr_c).Single());
                Assert.Equal(new[] { "1|OK|PPZ362", "2|OK|0000014801", "3|OK|0000014801" },
                    lines.Select(l => l.Split('|')).Select(c => c[0] + "|" + c[1] + "|" + c[4]));
            }
        }

        [Fact]
        public void Cat1ModA_OtherNeedleBed_StopsBeforeAnyRow()
        {
            string vyr_c = "4" + DateTime.Now.ToString("HHmmssfff");
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                Assert.False(f.result);
                Assert.Contains("(PPZ362)", f.textBoxResult.Text);
                Assert.Empty(Vysledky(vyr_c));
            }
        }
    }
}
