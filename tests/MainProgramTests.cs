/*
 * Drives the application's entry point and main window in-process. The non-public Program class is
 * reached by reflection, its Main and LoadConfig are invoked directly, and menu entries are
 * clicked with PerformClick. Main and LoadConfig write static Config properties on five classes,
 * and the language menu changes the thread cultures. So each test instance snapshots all of these
 * and Dispose writes them back. Hlasky runs a job while a WinForms timer closes every form the job
 * opens and records its caption and text, so modal message boxes can be checked without blocking.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetVyrobaXML;
using RWREG;
using Tester;
using Testovani;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace Tests
{
    /// <summary>
    /// 002 NetVyrobaXML: Program.Main (settings file, one instance per profile) and the menu of the main window.
    /// The settings Main reads are static: each test puts them back.
    /// </summary>
    public class MainProgramTests : IDisposable
    {
        /// <summary>
        /// Program is not public, so it is looked up by name in the assembly that holds
        /// FormNetVyrobaXML.
        /// </summary>
        static readonly Type program = typeof(FormNetVyrobaXML).Assembly.GetType("NetVyrobaXML.Program");
        /// <summary>
        /// Every public static property whose name starts with Config on these five types, so both
        /// the Configured values and ConfigExists are covered.
        /// </summary>
        static readonly PropertyInfo[] nastaveni = new[] { typeof(NetVyrobaServer), typeof(TesterPPZ148), typeof(JLink),
            typeof(USBFLASHPROEFM.USBFlashProEFM), typeof(USBFLASHPRO430.USBFlashPro430) }
            .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Static)).Where(p => p.Name.StartsWith("Config")).ToArray();
        /// <summary>
        /// This is an instance field, and xUnit creates a new instance for each test, so the
        /// snapshot is taken just before each test runs.
        /// </summary>
        readonly object[] puvodni = nastaveni.Select(p => p.GetValue(null)).ToArray();
        readonly CultureInfo kultura = Thread.CurrentThread.CurrentCulture, kulturaUI = Thread.CurrentThread.CurrentUICulture;

        public MainProgramTests()
        {
            // Registry reads and writes go under a test parent key, so the language and printer
            // choices made here stay apart from the key that ProcedureRun uses.
            RWReg.ParentKey = "MainProgramTests";
            // Each test starts in English, so captions are predictable and language item 0 is the
            // checked one.
            RWReg.WriteRegCurrUser("Jazyk", "en-US");
        }

        public void Dispose()
        {
            for (int i = 0; i < nastaveni.Length; i++) nastaveni[i].SetValue(null, puvodni[i]);
            Thread.CurrentThread.CurrentCulture = kultura;
            Thread.CurrentThread.CurrentUICulture = kulturaUI;
        }

        static string Ini(string jmeno, string text)
        {
            string ini = Path.Combine(Path.GetTempPath(), jmeno + ".ini");
            File.WriteAllText(ini, text);
            return ini;
        }

        static void Main(string ini)
        {
            // Main receives the ini path as its only command-line argument; any exception it
            // throws comes back wrapped in TargetInvocationException.
            program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { ini } });
        }

        /// <summary> Runs the job; each dialog or message box it shows is closed and given back as "caption: text". </summary>
        internal static List<string> Hlasky(Action job)
        {
            List<string> hlasky = new List<string>();
            // Forms open before the job starts are excluded, so only the dialogs the job opens get
            // recorded and closed.
            List<Form> pred = Application.OpenForms.Cast<Form>().ToList();
            // A WinForms timer ticks through this thread's message loop, which keeps running
            // inside a modal dialog, so ticks still fire while job() is blocked in ShowDialog.
            using (Timer t = new Timer { Interval = 100 })
            {
                t.Tick += (s, e) =>
                {
                    foreach (Form d in Application.OpenForms.Cast<Form>().Except(pred).ToList())
                    {
                        // msgbox_text is a private field read by reflection; on a form without it,
                        // ?. leaves the text empty, which gives "caption: ", as in "Print: ".
                        hlasky.Add(d.Text + ": " + d.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(d));
                        // Closing the dialog ends its modal loop, so job() can continue.
                        d.Close();
                    }
                };
                t.Start();
                job();
            }
            return hlasky;
        }

        static ToolStripMenuItem Nastaveni(Form f, int i)
        {
            // Items[1] of the main menu holds the entries the tests click: 0 opens manual control,
            // 1 the label printer dialog, 2 modem communication, and 3 is the language submenu.
            return (ToolStripMenuItem)((ToolStripMenuItem)f.MainMenuStrip.Items[1]).DropDownItems[i];
        }

        [Fact]
        public void SettingsFile_FillsServerTesterJLinkMsp430_IgnoresInvalidPorts()
        {
            // Non-zero starting values let the asserts show that an invalid setting leaves the
            // previous value in place.
            NetVyrobaServer.ConfiguredPort = 5000;
            JLink.ConfiguredSWOPort = JLink.ConfiguredTelnetPort = 0;
            MethodInfo loadConfig = program.GetMethod("LoadConfig", BindingFlags.NonPublic | BindingFlags.Static);
            // Port=0, SWOPort=x and TelnetPort=-5 are invalid and must be skipped; the JLink
            // values must also appear on the EFM programmer.
            loadConfig.Invoke(null, new object[] { Ini("MainProgramTests_nastaveni", "[Server]\nIPAddress=127.0.0.1\nPort=0\n[Tester]\n" +
                "SerialNumber=PPZ14801A\nVyrCislo=14801\n[JLink]\nSerialNumber=000000000\nPort=2431\nSWOPort=x\nTelnetPort=-5\n[MSP430]\nSerialNumber=000000001\n") });
            Assert.Equal("127.0.0.1", NetVyrobaServer.ConfiguredAddress);
            Assert.Equal(5000, NetVyrobaServer.ConfiguredPort);                 // port 0: the previous value stays
            Assert.Equal("PPZ14801A", TesterPPZ148.ConfiguredSerialNumber);
            Assert.Equal(14801u, TesterPPZ148.ConfiguredVyrCislo);
            object[] jlink = { "000000000", 2431, 0, 0 };                        // SWOPort x, TelnetPort -5: ignored
            Assert.Equal(jlink, new object[] { JLink.ConfiguredSerialNumber, JLink.ConfiguredPort, JLink.ConfiguredSWOPort, JLink.ConfiguredTelnetPort });
            Assert.Equal(jlink, new object[] { USBFLASHPROEFM.USBFlashProEFM.ConfiguredSerialNumber, USBFLASHPROEFM.USBFlashProEFM.ConfiguredPort,
                USBFLASHPROEFM.USBFlashProEFM.ConfiguredSWOPort, USBFLASHPROEFM.USBFlashProEFM.ConfiguredTelnetPort });   // the EFM programmer copies JLink
            Assert.Equal("000000001", USBFLASHPRO430.USBFlashPro430.ConfiguredSerialNumber);
            Assert.True(NetVyrobaServer.ConfigExists && TesterPPZ148.ConfigExists && JLink.ConfigExists && USBFLASHPROEFM.USBFlashProEFM.ConfigExists
                && USBFLASHPRO430.USBFlashPro430.ConfigExists);

            // A section that is present counts as configured even when empty; one that is missing does not.
            loadConfig.Invoke(null, new object[] { Ini("MainProgramTests_nastaveni", "[Tester]\n") });
            Assert.Equal(new[] { false, true, false, false, false }, new[] { NetVyrobaServer.ConfigExists, TesterPPZ148.ConfigExists, JLink.ConfigExists,
                USBFLASHPROEFM.USBFlashProEFM.ConfigExists, USBFLASHPRO430.USBFlashPro430.ConfigExists });
        }

        [Fact]
        public void Start_MissingSettingsFile_IsRefused()
        {
            string ini = Path.Combine(Path.GetTempPath(), "MainProgramTests_chybi.ini");
            // The file is deleted first so Main is sure to find it missing; Main then shows a
            // single error box and returns.
            File.Delete(ini);
            Assert.Equal(new[] { "Chyba: Konfigurační soubor nenalezen:\n" + ini }, Hlasky(() => Main(ini)));
        }

        [Fact]
        public void Start_SameProfileInAnotherProcess_IsRefused()
        {
            string ini = Ini("MainProgramTests_dvakrat", "");
            string zamek = Path.Combine(Path.GetTempPath(), "NetVyrobaXML_MainProgramTests_dvakrat.lock");
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetVyrobaXML.exe");
            // A second copy of the program runs under mono as a separate process with the same
            // ini, so the profile lock is held by another process.
            using (Process prvni = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + ini + "\"") { UseShellExecute = false }))
            {
                try
                {
                    // Waits until the first start holds its lock (a lock taken here for a moment is given back at once).
                    bool zamceno = false;
                    // Polls up to 150 times at 100 ms (about 15 s). An IOException from Lock means
                    // another process already holds that byte range.
                    for (int i = 0; i < 150 && !zamceno; i++)
                    {
                        Thread.Sleep(100);
                        using (FileStream z = new FileStream(zamek, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                        {
                            try { z.Lock(0, 1); z.Unlock(0, 1); }
                            catch (IOException) { zamceno = true; }
                        }
                    }
                    Assert.True(zamceno);
                    // While the child holds the lock, the in-process Main must refuse with one
                    // info box that names the ini file.
                    Assert.Equal(new[] { "Info: Aplikace NetVyrobaXML s konfigurací MainProgramTests_dvakrat.ini je již otevřena" }, Hlasky(() => Main(ini)));
                }
                finally
                {
                    // The child is killed in finally, so a failing assertion never leaves it
                    // running.
                    prvni.Kill();
                }
            }
        }

        [Fact]
        public void Start_WithSettingsFile_OpensMainWindowWithTestWindow()
        {
            // A copy of the shipped ini under a test-specific name, so the lock named after it
            // does not clash with the other start tests.
            string ini = Ini("MainProgramTests_start", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetVyrobaXML.ini")));
            string okno = null;
            // Main blocks in its message loop until the window closes, so a timer started
            // beforehand on this thread has to read the window and close it.
            using (Timer t = new Timer { Interval = 200 })
            {
                t.Tick += (s, e) =>
                {
                    FormNetVyrobaXML f = Application.OpenForms.OfType<FormNetVyrobaXML>().FirstOrDefault();
                    // Ticks that come before Main has created the window find nothing and wait for
                    // the next tick.
                    if (f == null) return;
                    okno = f.Text + " | " + string.Join(",", f.MdiChildren.Select(c => c.GetType().Name));
                    f.Close();
                };
                t.Start();
                Main(ini);
            }
            Application.DoEvents();     // takes the quit message that closing the window (Application.Exit) left
            Assert.Equal("NetVyrobaXML (ver. 1.0.0.0) | FormTest", okno);
            Assert.Equal("PPZ14801A", TesterPPZ148.ConfiguredSerialNumber);    // the sample settings name the tester stand-in
        }

        [Fact]
        public void Language_ChoiceIsSavedAndTakesEffectAtNextStart()
        {
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
            {
                // Entry 3 is the language submenu; item 0 is checked because the constructor
                // stored en-US.
                ToolStripMenuItem jazyk = Nastaveni(f, 3);
                Assert.True(((ToolStripMenuItem)jazyk.DropDownItems[0]).Checked);
                // Choosing item 1 only asks for a restart, in a box with no caption, and leaves
                // the running UI culture unchanged.
                Assert.Equal(new[] { ": Please restart program" }, Hlasky(() => jazyk.DropDownItems[1].PerformClick()));
                Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);
            }
            Assert.Equal("cs-CZ", RWReg.ReadRegCurrUser("Jazyk", ""));
            // A new main window reads the saved language when it is constructed, then sets the UI
            // culture and the check mark from it.
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
            {
                Assert.Equal("cs-CZ", Thread.CurrentThread.CurrentUICulture.Name);
                Assert.True(((ToolStripMenuItem)Nastaveni(f, 3).DropDownItems[1]).Checked);
            }
        }

        [Fact]
        public void ManualCommunication_OpensManualControlWindow()
        {
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
            {
                // No message box appears; the manual-control window opens as a separate form,
                // which is found and closed here.
                Assert.Empty(Hlasky(() => Nastaveni(f, 0).PerformClick()));
                FormRucniOvladani r = Application.OpenForms.OfType<FormRucniOvladani>().Single();
                r.Close();
            }
        }

        [Fact]
        public void ModemCommunication_ReplacesTestWindow()
        {
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
            {
                // The window is shown so the click acts on a displayed MDI parent.
                f.Show();
                Assert.Empty(Hlasky(() => Nastaveni(f, 2).PerformClick()));
                // Children that are already disposed are left out, so only the live
                // FormTestKomunikace counts and the replaced test window does not.
                Assert.Equal(new[] { "FormTestKomunikace" }, f.MdiChildren.Where(c => !c.IsDisposed).Select(c => c.GetType().Name));
            }
        }

        [Fact]
        public void LabelPrinter_OpensPrintDialog_CancelKeepsSavedPrinter()
        {
            // A saved printer is seeded so the test can show that cancelling the print dialog
            // leaves it unchanged.
            RWReg.WriteRegCurrUser("Stitek", "Tiskarna stitku");
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
                Assert.Equal(new[] { "Print: " }, Hlasky(() => Nastaveni(f, 1).PerformClick()));
            Assert.Equal("Tiskarna stitku", RWReg.ReadRegCurrUser("Stitek", ""));
        }

        [Fact]
        public void Help_WithoutPdf_SaysSo()
        {
            using (FormNetVyrobaXML f = new FormNetVyrobaXML())
            {
                // Items[2] of the main menu is help; the expected path is built with a backslash
                // exactly as the message writes it.
                string pdf = Application.StartupPath + @"\NetVyroba.pdf";
                Assert.Equal(new[] { "Chyba (NetVyroba.pdf): Soubor s nápovědou nenalezen ( " + pdf + ")" },
                    Hlasky(() => f.MainMenuStrip.Items[2].PerformClick()));
            }
        }
    }
}
