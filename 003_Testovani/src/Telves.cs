/*
 * Starts an external Telves.exe from a Telves folder beside the entry assembly, passing it the
 * production number, login credentials, order number and a Helios flag as arguments. Run drives
 * the flow: ZistiParametre first fills meno, heslo and zakazka, then Run builds the quoted command
 * line, logs it to the monitor callback with the password masked, waits for the process, prints
 * its captured output and returns its exit code. VyrC must be set before Run is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using static Testovani.Testy;


namespace Testovani
{
    class Telves
    {

        string pathExe = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Telves\Telves.exe";


        public string VyrC;
        public string meno;
        public string heslo;
        public string zakazka;
        public Monitor monitor;

        public bool helios = true;


        

        public void MonitorPrint(string txt)
        {

            if (monitor != null)
                monitor.Invoke(txt);

        }

        string ZistiZakazku()
        {
            long vyrC;
            // Parsing VyrC as a long first means only the formatted number goes into the query,
            // and a non-numeric value stops here with an exception.
            if (!long.TryParse(VyrC, out vyrC))
                throw new Exception("Neplatne VyrC = " + VyrC);

            System.Data.DataTable tab = GenDB.DB.GetDataTable("SELECT VYR_C, ZAKAZKA FROM dbo.C_VYR_C WHERE (VYR_C = " + vyrC.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")", GenDB.DB.Con);
            if (tab.Rows.Count == 0)
                throw new Exception("Neexistuje cislo ZAKAZKY pre VyrC = " + VyrC);
            return tab.Rows[0]["ZAKAZKA"].ToString();

        }

        void ZistiParametre()
        {
            string ID = "";
            // ID is empty, so both values come from the "FormLogin" key; a missing password falls
            // back to "*".
            meno = RWREG.RWReg.ReadRegCurrUser("FormLogin" + ID, "User", "").ToString();
            heslo = RWREG.RWReg.ReadRegCurrUser("FormLogin" + ID, "Password", "*").ToString();
            zakazka = ZistiZakazku();

        }

        static string QuoteArg(string arg)
        {
            // Arguments with no space, tab or quote pass through unchanged; an empty argument
            // becomes "" so it is not dropped.
            if (arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) == -1)
                return arg;

            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in arg)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled plus one to escape that quote; elsewhere
                // they stay literal. Example: a b\ becomes "a b\\", doubling the trailing
                // backslash so it cannot escape the closing quote.
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(ch);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        public int Run()
        {
            List<string> param = new List<string>();
            int ret = 0;

            ZistiParametre();

            param.Add("Parametrizace1");
            param.Add("VyrC="+ VyrC);
            param.Add("Jmeno="+ meno);
            param.Add("Heslo="+ heslo);
            param.Add("Zakazka=" + zakazka);
            param.Add("Helios=" + (helios ? "Yes" : "No"));

            if (!File.Exists(pathExe))
                throw new Exception("Neexistuje (" + pathExe + ")");

            using (Process process = new Process())
            {
                process.StartInfo.FileName = pathExe;
                process.StartInfo.Arguments = String.Join(" ", param.Select(QuoteArg));
                process.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;

                string logArguments = String.Join(" ", param.Select(p => p.StartsWith("Heslo=") ? "Heslo=*****" : QuoteArg(p)));
                MonitorPrint("\r\n" + process.StartInfo.FileName + " " + logArguments + "\n");

                process.Start();
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while this thread waits.
                string txt = process.StandardOutput.ReadToEnd();

                process.WaitForExit();

                MonitorPrint(txt);

                ret = process.ExitCode;

                process.Close();
                process.Dispose();
            }

            return ret;
        }

    }
}
