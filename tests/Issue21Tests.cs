using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RWREG;
using Testovani;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// Issue 21: the modem test saves its result, a refused serial number saves nothing, the Czech texts.
    /// </summary>
    public class Issue21Tests
    {
        static readonly string dir = Application.StartupPath;

        public Issue21Tests()
        {
            RWReg.ParentKey = "Issue21Tests";
            Directory.CreateDirectory(Path.Combine(dir, "data"));
        }

        static object Volej(object o, string metoda, params object[] args)
        {
            return o.GetType().GetMethod(metoda, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        [Fact]
        public void ModemTest_TimedOutModem_ResultSavedAndPositionFreed()
        {
            string vyr_c = "1" + DateTime.Now.ToString("HHmmssfff");
            RWReg.WriteRegCurrUser("FormTestKomunikace", "GPRS_IP", "127.0.0.1", "");
            RWReg.WriteRegCurrUser("FormTestKomunikace", "GPRS_Port", 0, 13000);
            using (FormTestKomunikace f = new FormTestKomunikace())
            using (Timer t = new Timer { Interval = 200 })
            {
                f.Controls.Find("txtVyrC", true)[0].Text = vyr_c;
                Volej(f, "NewPozice");
                DataTable tab = (DataTable)f.GetType().GetField("tab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                tab.Select("PARAMETR = 'GPRS_ON'")[0]["HODNOTA"] = "0";     // the modem never registers: timed out at the first pass
                int kroku = 0;
                t.Tick += (s, e) => { if (Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt").Length > 0 || ++kroku > 25) Volej(f, "ButtonStart_Click", f, EventArgs.Empty); };
                t.Start();
                Volej(f, "ButtonStart_Click", f, EventArgs.Empty);          // Start: the listening loop, until the Stop above
                Assert.DoesNotContain("Exception", f.textBoxResult.Text);
                Assert.EndsWith(" ERR.txt", Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt")[0]);
                Assert.Null(f.Controls.Find("labelPozice1", true)[0].Tag);
            }
        }

        [Fact]
        public void RefusedSerialNumber_AfterARun_SavesNothing()
        {
            string vyr_c = "1" + DateTime.Now.ToString("HHmmssfff");
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                foreach (string soubor in Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt")) File.Delete(soubor);
                f.txtVyrC.Text = "";
                f.Testuj();
                Assert.Contains("Input string was not in a correct format.", f.textBoxResult.Text);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt"));
            }
        }
    }
}
