/*
 * Exercises FormTest in XML mode: each test makes a fresh form and drives it through its public
 * members: the serial number box, Testuj, plan loading by assembly number and the repair checkbox.
 * It then checks the grid's DataTable, the result files under data, and Testy's checkpoint methods
 * reached by reflection. Tests that save a result file build a serial number from the clock,
 * because the files are found by their serial-number prefix. The robot test starts a
 * NetVyrobaService server and points NetVyrobaServer's static configuration at it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Testovani;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FormTest in XML mode: the data files of 002 (Testy.xml, Testy\BezTesteru.xml) lie where DB reads them
    /// (Application.StartupPath, the tests' output folder, where the runner runs from).
    /// </summary>
    public class FormTestTests
    {
        static readonly string dir = Application.StartupPath;

        /// <summary>
        /// xUnit builds a new instance for each test, so the registry key and both folders are in
        /// place before any form is created.
        /// </summary>
        public FormTestTests()
        {
            RWREG.RWReg.ParentKey = "NetVyrobaXML";     // as Program.Main sets it
            Directory.CreateDirectory(Path.Combine(dir, "Testy"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
        }

        static string[] Vysledky(string vyr_c)
        {
            // A result file name is the serial number, a space, then the date and verdict, as the
            // file written below shows; the pattern picks every saved run of one serial.
            return Directory.GetFiles(Path.Combine(dir, "data"), vyr_c + " *.txt");
        }

        [Fact]
        public void Run_WritesResultFileWithRowVerdicts()
        {
            // A leading digit plus the time to the millisecond gives a ten-digit serial, for
            // example 1142305123, that no older file in data matches.
            string vyr_c = "1" + DateTime.Now.ToString("HHmmssfff");
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                Assert.Equal(0, f.id_sestava);
                string[] files = Vysledky(vyr_c);
                Assert.Single(files);
                // No firmware was ever recorded for this serial: both FW rows stay unmeasured, so the run fails.
                Assert.False(f.result);
                Assert.EndsWith(" ERR.txt", files[0]);
                string[] lines = File.ReadAllLines(files[0]);
                // Keeps only the first two fields of each line, the row number and its verdict.
                Assert.Equal(new[] { "1|ERR", "2|ERR" }, lines.Select(l => string.Join("|", l.Split('|').Take(2))));
                // The fourth field holds the row's parameter name.
                Assert.Equal("PROG_SW", lines[1].Split('|')[3]);
            }
        }

        [Fact]
        public void SerialNumberNoMaskMatches_TakesLastRowOfTestyXml()
        {
            using (FormTest f = new FormTest())
            {
                f.txtVyrC.Text = "3000000001";
                f.Testuj();
                // With no mask matching, the last row of Testy.xml is used: assembly 1, whose plan
                // has two rows.
                Assert.Equal(1, f.id_sestava);
                Assert.Equal(2, ((DataTable)f.grid.DataSource).Rows.Count);
            }
        }

        [Fact]
        public void RepairMode_TestujMarksComeBackAndFilterTheRun()
        {
            string vyr_c = "2" + DateTime.Now.ToString("HHmmssfff");
            using (FormTest f = new FormTest())
            {
                f.checkBoxOpravar.Checked = true;
                f.TAB_PARAMETR_POR_CISLO(1);
                Assert.True(f.grid.Columns["TESTUJ"].Visible);
                DataTable tab = (DataTable)f.grid.DataSource;
                // Ticks made in grid cells and committed by EndEdit are remembered when the plan
                // is loaded again.
                f.grid.Rows[0].Cells["TESTUJ"].Value = false;
                f.grid.Rows[1].Cells["TESTUJ"].Value = true;
                f.grid.EndEdit();
                tab.Rows[0]["TESTUJ"] = true;          // not through the grid: not remembered
                f.TAB_PARAMETR_POR_CISLO(1);
                tab = (DataTable)f.grid.DataSource;
                // After the reload only PROG_SW is ticked: the grid edit survived, the direct
                // table edit did not.
                Assert.Equal(new[] { "PROG_SW" }, tab.Select("TESTUJ = 1").Select(r => r["PARAMETR"].ToString()));

                f.txtVyrC.Text = vyr_c;
                f.Testuj();
                tab = (DataTable)f.grid.DataSource;
                // The run marks for testing only the rows ticked in repair mode.
                Assert.False((bool)tab.Rows[0]["TEST"]);
                Assert.True((bool)tab.Rows[1]["TEST"]);
                Assert.Empty(Vysledky(vyr_c));          // repair mode does not save
            }
        }

        [Fact]
        public void Checkpoint_SavedOnItsRowAndNoResumeInRepairMode()
        {
            using (FormTest f = new FormTest())
            {
                f.TAB_PARAMETR_POR_CISLO(0);
                // Once the PROG_SW row is marked as the current one, SaveCheckpoint stores "0" in
                // its NAMERENO and sets its TEST flag.
                f.Blikej_gridem("PROG_SW");
                Type testy = typeof(FormTest).Assembly.GetType("Testovani.Testy");
                testy.GetMethod("SaveCheckpoint", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);
                DataRow row = ((DataTable)f.grid.DataSource).Rows[1];
                Assert.Equal("0", row["NAMERENO"]);
                Assert.True((bool)row["TEST"]);

                f.checkBoxOpravar.Checked = true;
                MethodInfo load = testy.GetMethod("LoadCheckpoint", BindingFlags.Public | BindingFlags.Static);
                // In repair mode LoadCheckpoint gives an empty filter, so no run resumes.
                Assert.Equal("", load.Invoke(null, new object[] { "1000000001", 0 }));
            }
        }

        [Fact]
        public void Checkpoint_ResumeFromTheLastFailedResultFile()
        {
            string vyr_c = "1" + DateTime.Now.ToString("HHmmssfff");
            // A hand-made failed result: a passed loader row, a checkpoint at row 2, then a failed
            // application row.
            File.WriteAllLines(Path.Combine(dir, "data", vyr_c + " " + DateTime.Now.ToString("yyyy.MM.dd HH_mm_ss") + " ERR.txt"), new[] {
                "1|OK|FW|PROG_LOADER|x|=|OK||\\FW\\loader.hex|Loader", "2|OK||CHECKPOINT|0|||||", "3|ERR|FW|PROG_SW||=|OK||\\FW\\sw.hex|Application" });
            using (FormTest f = new FormTest())
            {
                f.TAB_PARAMETR_POR_CISLO(0);
                MethodInfo load = typeof(FormTest).Assembly.GetType("Testovani.Testy").GetMethod("LoadCheckpoint", BindingFlags.Public | BindingFlags.Static);
                // The filter restarts the run at the checkpoint's row, and the earlier row gets
                // its measured value "x" back from the file.
                Assert.Equal("POR_CISLO >= 2", load.Invoke(null, new object[] { vyr_c, 0 }));
                Assert.Equal("x", ((DataTable)f.grid.DataSource).Rows[0]["NAMERENO"]);
            }
        }

        [Fact]
        public void OperatorInput_ExistsForItsPlanRow_KeepsValue_ReachesRow()
        {
            using (FormTest f = new FormTest())
            {
                f.TAB_PARAMETR_POR_CISLO(0);
                Assert.Null(f.FindControlTextBox("textBox_VER_DPS"));
                DataTable tab = (DataTable)f.grid.DataSource;
                // Appends a row with a new row's default values and PARAMETR set to VER_DPS.
                tab.Rows.Add(tab.NewRow().ItemArray.Select((v, i) => tab.Columns[i].ColumnName == "PARAMETR" ? "VER_DPS" : v).ToArray());
                f.UpdateDataGrid(tab);
                f.FindControlTextBox("textBox_VER_DPS").Text = "007";
                f.UpdateDataGrid(tab);                  // same plan: the entry stays
                // The parameterless VER_DPS reads the box; "007" arrives as "7", so the entry is
                // taken as a number.
                typeof(FormTest).Assembly.GetType("Testovani.Testy").GetMethod("VER_DPS", BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null).Invoke(null, null);
                Assert.Equal("7", tab.Select("PARAMETR = 'VER_DPS'")[0]["NAMERENO"]);
                // Plan 0 has no VER_DPS row, so reloading it removes the box.
                f.TAB_PARAMETR_POR_CISLO(0);
                Assert.Null(f.FindControlTextBox("textBox_VER_DPS"));
            }
        }

        [Fact]
        public void RobotMode_CommandGoesToTheConfiguredServer()
        {
            string adresa = new IniReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetVyrobaXML.ini")).GetValue("Server", "IPAddress");
            // The port passed is 0, and the one actually in use is read back from server.Port
            // after Start.
            NetVyrobaService.Server server = new NetVyrobaService.Server(adresa, 0, new NetVyrobaService.Robot(new string[0], 20));
            server.Start();
            // With this static configuration the new form starts in robot mode against the test
            // server; ConfigExists is cleared in finally so later forms do not.
            NetVyrobaServer.ConfigExists = true;
            NetVyrobaServer.ConfiguredAddress = adresa;
            NetVyrobaServer.ConfiguredPort = server.Port;
            try
            {
                using (FormTest f = new FormTest())
                {
                    Assert.True(f.RobotMode);
                    Assert.True(f.SendRobotCommand(NetVyrobaServerCommands.SwitchTest_VIKO_ON).Success);
                    Assert.Equal("ON", server.Robot.Switches["VIKO"]);
                }
            }
            finally
            {
                NetVyrobaServer.ConfigExists = false;
                server.Stop();
            }
        }
    }
}
