/*
 * Drives the modem window, the test window and the main window through their private members by
 * reflection, then checks what each leaves behind: result files in the data folder under the
 * program folder, the freed position label, the error text, and the menu and message texts in each
 * language. Serial numbers are built from the time of day, so the pattern "<serial> *.txt" finds
 * only this run's files. The constructor sets the RWReg parent key for this class and creates the
 * data folder before any test looks in it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetVyrobaXML;
using RWREG;
using Testovani;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// The modem test saves its result, a refused serial number saves nothing, the Czech texts.
    /// </summary>
    public class SavedResultsAndCzechTests
    {
        static readonly string dir = Application.StartupPath;

        public SavedResultsAndCzechTests()
        {
            // Set for every test, so the registry values written below go under this class's own
            // parent key.
            RWReg.ParentKey = "SavedResultsAndCzechTests";
            Directory.CreateDirectory(Path.Combine(dir, "data"));
        }

        /// <summary>
        /// Looks the method up on the runtime type of o; an exception thrown inside it arrives
        /// wrapped in TargetInvocationException, and a name that isn't found gives a null method
        /// and so a NullReferenceException.
        /// </summary>
        static object Volej(object o, string metoda, params object[] args)
        {
            return o.GetType().GetMethod(metoda, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        [Fact]
        public void ModemTest_TimedOutModem_ResultSavedAndPositionFreed()
        {
            // For example "3142530123" at 14:25:30.123; a new value each millisecond within a day,
            // so earlier runs' files don't match.
            string vyr_c = "3" + DateTime.Now.ToString("HHmmssfff");
            // Written before the window is created, so the values are already there when it
            // starts.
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
                // Every 200 ms the tick checks for a result file; once one exists, or after 25
                // ticks without one (about 5 s), it clicks Start again, which stops the loop, so
                // the test cannot hang. Because of ||, kroku only grows while no file exists.
                t.Tick += (s, e) => { if (Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt").Length > 0 || ++kroku > 25) Volej(f, "ButtonStart_Click", f, EventArgs.Empty); };
                t.Start();
                // A Windows Forms timer ticks only while this thread handles window messages, so
                // the Stop from the timer can get in only because the loop lets messages through.
                Volej(f, "ButtonStart_Click", f, EventArgs.Empty);          // Start: the listening loop, until the Stop above
                Assert.DoesNotContain("Exception", f.textBoxResult.Text);
                // The result file is named by serial number, a space and the verdict, so a
                // timed-out modem gives "<serial> ERR.txt".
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
                // The first run with a valid serial writes its files; they are deleted so that any
                // file found later can only come from the refused run.
                f.Testuj();
                foreach (string soubor in Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt")) File.Delete(soubor);
                f.txtVyrC.Text = "";
                f.Testuj();
                // An empty serial fails to parse as a number, and the FormatException text ends up
                // in the result box.
                Assert.Contains("Input string was not in a correct format.", f.textBoxResult.Text);
                Assert.Empty(Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt"));
            }
        }

        static string[] Menu(FormNetVyrobaXML f)
        {
            // Top-level items first, then the drop-down items of the second top-level item, in
            // menu order.
            return f.MainMenuStrip.Items.Cast<ToolStripItem>().Concat(((ToolStripMenuItem)f.MainMenuStrip.Items[1]).DropDownItems.Cast<ToolStripItem>())
                .Select(i => i.Text).ToArray();
        }

        /// <summary> The test window's message when the operator stops a test. </summary>
        static string StopTestu()
        {
            // Assert.Throws matches the exact type Exception, not a derived one; the message is
            // the text shown to the operator.
            using (FormTest t = new FormTest())
                return Assert.Throws<Exception>(() => t.DotazStopTest()).Message;
        }

        [Fact]
        public void Czech_MenusAndTestWindowMessages_EnglishAgainAfterSwitchingBack()
        {
            // Saved here and put back in finally, so later tests run with the cultures they
            // started with.
            CultureInfo kultura = Thread.CurrentThread.CurrentCulture, kulturaUI = Thread.CurrentThread.CurrentUICulture;
            RWReg.WriteRegCurrUser("Jazyk", "cs-CZ");      // Settings > Language > Čeština, then a restart
            try
            {
                using (FormNetVyrobaXML f = new FormNetVyrobaXML())
                {
                    Assert.Equal(new[] { "Test", "Nastavení", "Nápověda", "Ruční komunikace PPZ148", "Tiskárna štítků", "Komunikace modemu", "Jazyk" }, Menu(f));
                    Assert.Equal("Test ukončen obsluhou", StopTestu());
                    // The language choice is the fourth item of the second top-level menu.
                    ToolStripMenuItem jazyk = (ToolStripMenuItem)((ToolStripMenuItem)f.MainMenuStrip.Items[1]).DropDownItems[3];
                    Assert.Equal(new[] { "Angličtina", "Čeština" }, jazyk.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                    Assert.Equal(new[] { ": Restartujte prosím program" }, MainProgramTests.Hlasky(() => jazyk.DropDownItems[0].PerformClick()));
                }
                // A new window opens in English, which shows that clicking the first language item
                // stored the choice.
                using (FormNetVyrobaXML f = new FormNetVyrobaXML())
                {
                    Assert.Equal(new[] { "Test", "Settings", "Help", "Manual Communication PPZ148", "Tiskárna štítků", "Modem Communication", "Language" }, Menu(f));
                    Assert.Equal("Test stopped by the operator", StopTestu());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultura;
                Thread.CurrentThread.CurrentUICulture = kulturaUI;
            }
        }
    }
}
