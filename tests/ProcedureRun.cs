using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTD2XX_NET;
using Testovani;

namespace Tests
{
    /// <summary>
    /// Runs a product procedure as the program does: FormTest takes a serial number, Testy.xml names the procedure and
    /// its plan, and the procedure drives the PPZ148 tester stand-in. Tests of the procedure packages derive from it;
    /// Testy.xml and the stand-in's needle bed are restored afterwards.
    /// </summary>
    public abstract class ProcedureRun : IDisposable
    {
        protected static readonly string dir = Application.StartupPath;
        static ushort[] pole => ((PPZ148Tester)FTDIDevices.List[0]).Registry[2];
        readonly ushort[] polePuvodni;
        readonly byte[] testyPuvodni;

        protected ProcedureRun()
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

        /// <summary> Testy.xml sends serials 3xxxxxxxxx to the procedure; its plan is the given rows, then the needle bed and the tester. </summary>
        static void Plan(string procedura, string planIdn, string[][] predRadky)
        {
            File.WriteAllText(Path.Combine(dir, "Testy.xml"), "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement><XML><VYR_C_MASK>^3\\d{9}$</VYR_C_MASK>" +
                "<XML_FILE>\\Testy\\" + procedura + ".xml</XML_FILE><TEST_PROCEDURA>" + procedura + "</TEST_PROCEDURA></XML></DocumentElement>");
            string[][] plan = predRadky.Concat(new[] { new[] { "POLE", planIdn }, new[] { "POLE_D_VYR_C", "0000014801" }, new[] { "TESTER_VYR_C", "0000014801" } }).ToArray();
            File.WriteAllText(Path.Combine(dir, "Testy", procedura + ".xml"), "<?xml version=\"1.0\" standalone=\"yes\"?><DocumentElement>" +
                string.Concat(plan.Select((r, i) => "<XML><ID_PARAMETR_POR_CISLO>" + (i + 1) + "</ID_PARAMETR_POR_CISLO><POR_CISLO>" + (i + 1) +
                    "</POR_CISLO><VELICINA>ID</VELICINA><POPIS>" + r[0] + "</POPIS><PARAMETR>" + r[0] + "</PARAMETR><PODMINKA>=</PODMINKA><HODNOTA>" + r[1] +
                    "</HODNOTA><PATH></PATH><ID_OPERACE_POR_CISLO>0</ID_OPERACE_POR_CISLO></XML>")) + "</DocumentElement>");
        }

        /// <summary> Name of the needle bed as the tester reads it (registers 4..19 of slave A2, two characters each). </summary>
        static void JehlovePole(string idn)
        {
            idn = idn.PadRight(32);
            for (int i = 0; i < 16; i++) pole[4 + i] = (ushort)(idn[2 * i] * 256 + idn[2 * i + 1]);
        }

        /// <summary>
        /// Runs the procedure for a new serial number with the plan naming needle bed planIdn and the stand-in's needle
        /// bed reading poleIdn. Returns the rows of the result file as "POR_CISLO|STAV|NAMERENO" (none when no file was
        /// written); ok and zprava are the verdict and text of the test window.
        /// </summary>
        protected static string[] Spust(string procedura, string planIdn, string poleIdn, out bool ok, out string zprava, params string[][] predRadky)
        {
            string vyr_c = "3" + DateTime.Now.ToString("HHmmssfff");
            Plan(procedura, planIdn, predRadky);
            JehlovePole(poleIdn);
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                ok = f.result;
                zprava = f.textBoxResult.Text;
                return Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt").SelectMany(File.ReadAllLines)
                    .Select(l => l.Split('|')).Select(c => c[0] + "|" + c[1] + "|" + c[4]).ToArray();
            }
        }

        /// <summary> Runs the procedure on the needle bed its plan names; returns the result file's rows. </summary>
        protected static string[] Spust(string procedura, string idn, params string[][] predRadky)
        {
            return Spust(procedura, idn, idn, out _, out _, predRadky);
        }

    }
}
