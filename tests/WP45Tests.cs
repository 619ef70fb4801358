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
    /// WP4 and WP5 procedures run by FormTest from a serial number against the PPZ148 tester stand-in: Testy.xml names
    /// the procedure for the serial; its plan identifies the needle bed and the tester.
    /// </summary>
    public class WP45Tests : IDisposable
    {
        static readonly string dir = Application.StartupPath;
        readonly ushort[] pole = ((PPZ148Tester)FTDIDevices.List[0]).Registry[2];
        readonly ushort[] polePuvodni;
        readonly byte[] testyPuvodni;

        public WP45Tests()
        {
            RWREG.RWReg.ParentKey = "NetVyrobaXML";
            polePuvodni = (ushort[])pole.Clone();
            Directory.CreateDirectory(Path.Combine(dir, "Testy"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            string testy = Path.Combine(dir, "Testy.xml");
            testyPuvodni = File.Exists(testy) ? File.ReadAllBytes(testy) : null;
        }

        public void Dispose()
        {
            Array.Copy(polePuvodni, pole, pole.Length);
            if (testyPuvodni != null) File.WriteAllBytes(Path.Combine(dir, "Testy.xml"), testyPuvodni);
        }

        /// <summary> Testy.xml sends serials 3xxxxxxxxx to the procedure; its plan asks for the needle bed and the tester. </summary>
        static void Plan(string procedura, string idn, params string[][] predRadky)
        {
            File.WriteAllText(Path.Combine(dir, "Testy.xml"), "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement><XML><VYR_C_MASK>^3\\d{9}$</VYR_C_MASK>" +
                "<XML_FILE>\\Testy\\" + procedura + ".xml</XML_FILE><TEST_PROCEDURA>" + procedura + "</TEST_PROCEDURA></XML></DocumentElement>");
            string[][] plan = predRadky.Concat(new[] { new[] { "POLE", idn }, new[] { "POLE_D_VYR_C", "0000014801" }, new[] { "TESTER_VYR_C", "0000014801" } }).ToArray();
            File.WriteAllText(Path.Combine(dir, "Testy", procedura + ".xml"), "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement>" +
                string.Concat(plan.Select((r, i) => "<XML><ID_PARAMETR_POR_CISLO>" + (i + 1) + "</ID_PARAMETR_POR_CISLO><POR_CISLO>" + (i + 1) +
                    "</POR_CISLO><VELICINA>ID</VELICINA><POPIS>" + r[0] + "</POPIS><PARAMETR>" + r[0] + "</PARAMETR><PODMINKA>=</PODMINKA><HODNOTA>" + r[1] +
                    "</HODNOTA><PATH></PATH><ID_OPERACE_POR_CISLO>0</ID_OPERACE_POR_CISLO></XML>")) + "</DocumentElement>");
        }

        /// <summary> Name of the needle bed as the tester reads it (registers 4..19 of slave A2, two characters each). </summary>
        void JehlovePole(string idn)
        {
            idn = idn.PadRight(32);
            for (int i = 0; i < 16; i++) pole[4 + i] = (ushort)(idn[2 * i] * 256 + idn[2 * i + 1]);
        }

        string[] Spust(string procedura, string idn, params string[][] predRadky)
        {
            string vyr_c = "3" + DateTime.Now.ToString("HHmmssfff");
            Plan(procedura, idn, predRadky);
            JehlovePole(idn);
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                string[] soubory = Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt");
                return File.ReadAllLines(soubory.Single()).Select(l => l.Split('|')).Select(c => c[0] + "|" + c[1] + "|" + c[4]).ToArray();
            }
        }

        [Theory]
        [InlineData("PSE_DZ", "PPZ321")]                        // WP4: opens the tester only
        [InlineData("picoElcorLite_d_komunikace", "PPZ253")]    // WP5: opens the tester and both device ports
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
    }
}
