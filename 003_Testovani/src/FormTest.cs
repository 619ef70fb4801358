/*
 * Runs one production test per serial number: Testuj checks the number through DB, binds the
 * operation's parameter plan to the grid, calls Parametry on the nested Testy class named by the
 * plan's procedure, and hands the rows to Vysledek, which judges and saves them. Procedures reach
 * the form through the static Testy.frm and report steps with the Uloz_do_table overloads, which
 * set NAMERENO, STAV and the TEST mark that makes a row count. Testuj runs the procedure on the UI
 * thread, so Stop acts only when a procedure calls DotazStopTest. Repair mode keeps TESTUJ marks
 * in the user's registry, one key per plan.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GenDB;
using RWREG;

namespace Testovani
{
    /// <summary>
    /// Testovací okno: výrobní číslo → plán z Testy.xml do gridu → Testy.&lt;TEST_PROCEDURA&gt;.Parametry()
    /// → výsledek do textBoxResult/pictureBoxVysledek → DB.UlozTest. Procedury ho ovládají přes Testy.frm.
    /// </summary>
    public class FormTest : Form
    {
        /// <summary>
        /// Created on the first run with Monitor checked and reused by later runs; it is closed
        /// together with this form.
        /// </summary>
        public FormMonitor frmMon;
        public DataGridView grid;
        public TextBox txtVyrC, txtVyrC_cidlo, textBoxResult;
        public PictureBox pictureBoxVysledek;
        public CheckBox checkBoxOpravar, checkBoxProgModem, checkBoxStineni, checkBoxMonitor;
        public ComboBox comboBoxRozsahy;
        public FlowLayoutPanel flowLayoutPanel1;
        public ProgressBar progressBar;
        public Label progressBarLabel;
        private Button buttonStart;
        private FlowLayoutPanel panelVstupy;

        /// <summary>
        /// idRowGrid is the grid row last selected by Blikej_gridem; id_operace_por_cislo is the
        /// plan currently bound to the grid, the other ids identify the serial number and its
        /// assembly.
        /// </summary>
        public int idRowGrid, id_operace_input, id_operace_por_cislo, id_sestava;
        public uint id_vyr_c_input;
        public string mod = string.Empty, vyr_c_cidlo = string.Empty, parametr = string.Empty;
        /// <summary>
        /// result holds the last verdict from Vysledek; StopTest is true while idle and is also
        /// raised by the Stop button to ask a running procedure to quit.
        /// </summary>
        public bool result, StopTest = true;
        /// <summary>
        /// Flip-flop used by CyklujImage.
        /// </summary>
        private bool cyklus;
        /// <summary>
        /// Opened lazily by SendRobotCommand and reused for later commands.
        /// </summary>
        private NetVyrobaServer robot;
        private DB.Hlaska hlaska;

        /// <summary>
        /// Robot (NetVyrobaServer) obsluhuje tlačítka a přepínače, když nastavení jmenuje server.
        /// </summary>
        public bool RobotMode { get { return NetVyrobaServer.ConfigExists; } }

        public FormTest()
        {
            Text = "Test";
            Size = new Size(1000, 700);
            // Delegate handed to DB calls so their messages land in textBoxResult and the monitor.
            hlaska = new DB.Hlaska(Hlaska);

            txtVyrC = new TextBox { Name = "txtVyrC", Font = new Font(FontFamily.GenericSansSerif, 20F), Width = 200, MaxLength = 10 };
            // Enter starts a test only while none is running; during a test the key is ignored.
            txtVyrC.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return && StopTest) Testuj(); };
            txtVyrC_cidlo = new TextBox { Name = "txtVyrC_cidlo", Width = 120 };
            buttonStart = new Button { Name = "buttonStart", Text = "Start", Height = 40 };
            // One button: Start when idle, otherwise it only raises StopTest, which the running
            // procedure notices at its next DotazStopTest.
            buttonStart.Click += (s, e) => { if (StopTest) Testuj(); else StopTest = true; };
            checkBoxOpravar = new CheckBox { Name = "checkBoxOpravar", Text = "Opravář", AutoSize = true };
            checkBoxOpravar.CheckedChanged += CheckBoxOpravar_CheckedChanged;
            checkBoxMonitor = new CheckBox { Name = "checkBoxMonitor", Text = "Monitor", AutoSize = true };
            checkBoxProgModem = new CheckBox { Name = "checkBoxProgModem", Text = "Prog. modem", AutoSize = true };
            checkBoxStineni = new CheckBox { Name = "checkBoxStineni", Text = "Stínění", AutoSize = true, Visible = false };
            comboBoxRozsahy = new ComboBox { Name = "comboBoxRozsahy", DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
            progressBar = new ProgressBar { Name = "progressBar", Width = 200, Visible = false };
            progressBarLabel = new Label { Name = "progressBarLabel", AutoSize = true, Visible = false };

            // Displej: graficky / segmentovy / velky segmentovy; tlačítko: gombík / válec; propojka DOUT.
            flowLayoutPanel1 = new FlowLayoutPanel { Name = "flowLayoutPanel1", AutoSize = true };
            FlowLayoutPanel panelTlacitko = new FlowLayoutPanel { AutoSize = true };
            flowLayoutPanel1.Controls.AddRange(new Control[] {
                new RadioButton { Name = "radioButtonGraph", Text = "Graph", AutoSize = true, Checked = true },
                new RadioButton { Name = "radioButtonSegment", Text = "Segment", AutoSize = true },
                new RadioButton { Name = "radioButtonSegmentVelky", Text = "Segment velký", AutoSize = true },
                panelTlacitko,
                new CheckBox { Name = "checkBoxJumperDout", Text = "Jumper DOUT", AutoSize = true } });
            panelTlacitko.Controls.AddRange(new Control[] {
                new RadioButton { Name = "radioButtonGombik", Text = "Gombík", AutoSize = true, Checked = true },
                new RadioButton { Name = "radioButtonValec", Text = "Válec", AutoSize = true } });

            panelVstupy = new FlowLayoutPanel { Name = "panelVstupy", AutoSize = true };
            FlowLayoutPanel panelHorni = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            panelHorni.Controls.AddRange(new Control[] { txtVyrC, buttonStart, checkBoxOpravar, checkBoxMonitor, checkBoxProgModem,
                checkBoxStineni, comboBoxRozsahy, txtVyrC_cidlo, flowLayoutPanel1, panelVstupy, progressBar, progressBarLabel });

            textBoxResult = new TextBox { Name = "textBoxResult", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 14F) };
            pictureBoxVysledek = new PictureBox { Name = "pictureBoxVysledek", Dock = DockStyle.Right, Width = 200, SizeMode = PictureBoxSizeMode.Zoom };
            Panel panelVysledek = new Panel { Dock = DockStyle.Bottom, Height = 120 };
            panelVysledek.Controls.AddRange(new Control[] { textBoxResult, pictureBoxVysledek });

            grid = new DataGridView { Name = "grid", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells };
            grid.CellValueChanged += Grid_CellValueChanged;
            // Check box cells otherwise commit only when the cell is left; committing at once
            // makes each TESTUJ click raise CellValueChanged and reach the registry immediately.
            grid.CurrentCellDirtyStateChanged += (s, e) => { if (grid.IsCurrentCellDirty) grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };

            Controls.AddRange(new Control[] { grid, panelVysledek, panelHorni });
            // Test procedures reach the form through this static; the most recently created
            // FormTest is the one they see.
            Testy.frm = this;
            // Clears Testy.frm only if it still points here, so a newer FormTest keeps its link;
            // the monitor window and Testy.monitor go with this form.
            FormClosed += (s, e) => { StopTest = true; if (Testy.frm == this) Testy.frm = null; frmMon?.Close(); Testy.monitor = null; };
            Disposed += (s, e) => robot?.StopReconnect();
        }

        /// <summary>
        /// With plusText the message is added on a new line under the current text, otherwise it
        /// replaces it; the background takes the colour of the message type and the text is
        /// returned unchanged.
        /// </summary>
        private string Hlaska(string text, DB.TypHlasky typ, bool plusText)
        {
            Testy.MonitorPrint("\r\n" + text);
            textBoxResult.Text = plusText && textBoxResult.Text.Length > 0 ? textBoxResult.Text + "\r\n" + text : text;
            textBoxResult.BackColor = DB.Barva(typ);
            // Forces a repaint now, because the test holds the UI thread and the box would
            // otherwise update only at the next message pump.
            textBoxResult.Refresh();
            return text;
        }

        #region Test
        /// <summary>
        /// Jeden běh testu pro výrobní číslo v txtVyrC.
        /// </summary>
        public void Testuj()
        {
            // Start time for the duration passed to Vysledek.
            DateTime start = DateTime.Now;
            StopTest = false;
            result = false;
            buttonStart.Text = "Stop";
            pictureBoxVysledek.Image = null;
            // Dropping the old plan first means a failure before the new plan loads leaves
            // Vysledek with no rows, so nothing is saved.
            grid.DataSource = null;
            textBoxResult.Text = string.Empty;
            textBoxResult.BackColor = SystemColors.Window;
            // The monitor window is created only once; later runs reuse it and the delegate routes
            // Testy output into it.
            if (checkBoxMonitor.Checked && frmMon == null)
            {
                frmMon = new FormMonitor();
                frmMon.MdiParent = MdiParent;
                frmMon.Dock = DockStyle.Right;
                frmMon.Show();
                Testy.monitor = new Testy.Monitor(frmMon.Monitor);
            }
            string chyba = null;
            try
            {
                // An unknown serial number returns here: finally still resets StopTest and the
                // button, but Vysledek is skipped, so no verdict is shown or saved.
                if (!DB.TestVyr_c(txtVyrC.Text, out id_vyr_c_input, out id_sestava, hlaska))
                    return;
                // Picks the plan for this assembly and id_operace_input and binds it before the
                // procedure runs, because procedures write into the grid rows.
                id_operace_por_cislo = DB.Get_id_operace_por_cislo(id_sestava, id_operace_input);
                TAB_PARAMETR_POR_CISLO(id_operace_por_cislo);
                string procedura = DB.GetTestProcedura(id_operace_por_cislo);
                Text = procedura + " - " + DB.NastavTextForm_OperSest(id_operace_por_cislo, false);
                // The procedure name from the plan must match a nested class of Testy holding a
                // public static parameterless Parametry; for example a procedure X calls
                // Testy.X.Parametry(). No such method becomes the NoTest error.
                MethodInfo parametry = typeof(Testy).GetNestedType(procedura, BindingFlags.Public | BindingFlags.NonPublic)?.GetMethod("Parametry", BindingFlags.Public | BindingFlags.Static);
                if (parametry == null)
                    throw new Exception(Properties.Resources.NoTest + " (" + procedura + ")");
                try
                {
                    parametry.Invoke(null, null);
                }
                catch (TargetInvocationException ex)
                {
                    // Reflection wraps the procedure's exception; rethrowing the inner one makes
                    // its own message, such as the DotazStopTest text, the reported error.
                    throw ex.InnerException;
                }
            }
            catch (Exception ex)
            {
                // Any error, including a stop request, becomes text for the verdict rather than
                // leaving the event handler.
                chyba = ex.Message;
            }
            finally
            {
                StopTest = true;
                buttonStart.Text = "Start";
            }
            // The elapsed time is stored as a DateTime counted from year 1: a 90 s run becomes
            // 00:01:30 on 1 January 0001.
            Vysledek(chyba, new DateTime((DateTime.Now - start).Ticks));
            txtVyrC.Focus();
            txtVyrC.SelectAll();
        }

        /// <summary>
        /// Verdikt: bez chyby, aspoň jeden otestovaný řádek a všechny otestované v pořádku; pak uložení
        /// výsledku (vzor FormTestKomunikace.Uloz_test). Servisní režim neukládá.
        /// </summary>
        private void Vysledek(string chyba, DateTime cas_test)
        {
            // The grid was cleared at the start, so an early failure gives an empty row set.
            DataTable tab = grid.DataSource as DataTable;
            DataRow[] rows = tab == null ? new DataRow[0] : tab.Select();
            DataRow[] testovane = rows.Where(r => (bool)r["TEST"]).ToArray();
            // Pass needs no error, at least one row with TEST set, and STAV true on each of those;
            // rows the procedure never reached count neither way. Example: tested rows POR_CISLO 3
            // and 7 with 7 failing give TestErr followed by 7.
            result = chyba == null && testovane.Length > 0 && testovane.All(r => (bool)r["STAV"]);
            string por_cisla = string.Join(", ", testovane.Where(r => !(bool)r["STAV"]).Select(r => r["POR_CISLO"].ToString()));
            hlaska((result ? Properties.Resources.TestOK : Properties.Resources.TestErr + " " + por_cisla) + (chyba == null ? "" : "\r\n" + chyba),
                result ? DB.TypHlasky.ok : DB.TypHlasky.err, false);
            pictureBoxVysledek.BackColor = DB.Barva(result ? DB.TypHlasky.ok : DB.TypHlasky.err);
            pictureBoxVysledek.Visible = true;
            // Without any tested row the verdict is only shown, nothing is saved.
            if (testovane.Length == 0)
                return;
            // Repair mode adds a note under the verdict and skips the database.
            if (checkBoxOpravar.Checked)
            {
                hlaska(Properties.Resources.checkBoxOpravar + ", " + Properties.Resources.NeukladaDB, result ? DB.TypHlasky.ok : DB.TypHlasky.err, true);
                return;
            }
            try
            {
                int id = 0;
                // All rows go to the database, tested or not; the id returned by reference is not
                // used here.
                DB.UlozTest(result, rows, cas_test, id_operace_por_cislo, id_vyr_c_input, por_cisla, ref id);
            }
            catch (Exception ex)
            {
                // A failed save is appended under the verdict in the error colour, so the verdict
                // text stays visible.
                hlaska(ex.Message, DB.TypHlasky.err, true);
            }
        }

        /// <summary>
        /// Mezi kroky procedury: obslouží okno a při požadavku obsluhy test ukončí výjimkou.
        /// </summary>
        public void DotazStopTest()
        {
            // Lets the Stop click and painting run; the thrown message ends the procedure through
            // the catch in Testuj.
            Application.DoEvents();
            if (StopTest)
                throw new Exception(Properties.Resources.DotazStopTest);
        }
        #endregion

        #region Grid
        /// <summary>
        /// Načte plán operace do gridu; TEST/STAV začínají false, TESTUJ je vidět jen v režimu opravář.
        /// </summary>
        public void TAB_PARAMETR_POR_CISLO(int id_operace_por_cislo)
        {
            // Stored here too because KlicTestuj and the registry writes depend on it when this is
            // called outside Testuj.
            this.id_operace_por_cislo = id_operace_por_cislo;
            DataTable tab = DB.GetParametrTable(id_operace_por_cislo);
            // A plan without rows cannot be tested and ends the run with an error.
            if (tab == null || tab.Rows.Count == 0)
                throw new Exception(Properties.Resources.EmptyTestDataTable);
            foreach (DataRow row in tab.Rows)
            {
                // Clears any result values that came with the table so only this run's steps
                // count; a null TESTUJ becomes false so the check box column and the registry
                // default have a boolean.
                row["TEST"] = false;
                row["STAV"] = false;
                if (row["TESTUJ"] == DBNull.Value) row["TESTUJ"] = false;
            }
            // Repair mode restores the user's saved TESTUJ marks before binding.
            if (checkBoxOpravar.Checked)
                OznacTestujRegistry(tab);
            UpdateDataGrid(tab);
        }

        public void UpdateDataGrid(DataTable table)
        {
            grid.DataSource = table;
            // Internal ids and the file path stay in the table but are hidden.
            foreach (string col in new[] { "ID_PARAMETR_POR_CISLO", "ID_OPERACE_POR_CISLO", "PATH" })
                if (grid.Columns.Contains(col)) grid.Columns[col].Visible = false;
            foreach (DataGridViewColumn col in grid.Columns)
            {
                // Sorting is disabled so grid row order stays the table order and the index kept
                // in idRowGrid stays meaningful.
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                // Only TESTUJ is editable by the operator; results are written by code.
                col.ReadOnly = col.Name != "TESTUJ";
            }
            // The TESTUJ column is shown only in repair mode.
            grid.Columns["TESTUJ"].Visible = checkBoxOpravar.Checked;
            idRowGrid = 0;
            Vstupy(table);
        }

        /// <summary>
        /// Vstupy obsluhy, které procedury hledají jménem: řádek plánu VER_DPS, VER_DPS_ONLY, BAR_ACTUAL nebo
        /// IO_BOARD_MODULE má textBox_&lt;PARAMETR&gt;, ETALON_TRIM checkBox_ETALON_TRIM, Repase CheckBox Repase.
        /// Vstup i se zadanou hodnotou zůstává, dokud jeho řádek v plánu je.
        /// </summary>
        private void Vstupy(DataTable table)
        {
            // Inputs are chosen by which parameter names appear in the plan; an existing control
            // of the same name is reused so its typed value survives a new test. Example: a plan
            // with VER_DPS and Repase yields label_VER_DPS, textBox_VER_DPS and a Repase check
            // box.
            string[] parametry = table.Rows.Cast<DataRow>().Select(r => r["PARAMETR"].ToString()).ToArray();
            Control[] vstupy = new[] { "VER_DPS", "VER_DPS_ONLY", "BAR_ACTUAL", "IO_BOARD_MODULE" }.Where(parametry.Contains)
                .SelectMany(p => new[] { FindControl("label_" + p) ?? new Label { Name = "label_" + p, Text = p, AutoSize = true },
                    FindControl("textBox_" + p) ?? new TextBox { Name = "textBox_" + p, Width = 100 } })
                .Concat(new[] { "checkBox_ETALON_TRIM", "Repase" }.Where(n => parametry.Contains(n.Replace("checkBox_", "")))
                    .Select(n => FindControl(n) ?? new CheckBox { Name = n, Text = n.Replace("checkBox_", ""), AutoSize = true }))
                .ToArray();
            // Controls no longer needed are disposed, which also takes them out of the panel;
            // reused ones stay and AddRange keeps them.
            foreach (Control c in panelVstupy.Controls.Cast<Control>().Except(vstupy).ToArray())
                c.Dispose();
            panelVstupy.Controls.AddRange(vstupy);
        }

        /// <summary>
        /// Registry key per plan, for example plan 42 gives Testuj42, so marks of different
        /// operations do not mix.
        /// </summary>
        private string KlicTestuj { get { return "Testuj" + id_operace_por_cislo; } }

        /// <summary>
        /// Režim opravář: značky TESTUJ uložené v registru (podle PARAMETR) se vrátí do tabulky.
        /// </summary>
        public void OznacTestujRegistry(DataTable table)
        {
            // Reads the mark stored under the row's PARAMETR, falling back to the current TESTUJ
            // value when none is stored.
            foreach (DataRow row in table.Rows)
                row["TESTUJ"] = Convert.ToBoolean(RWReg.ReadRegCurrUser(KlicTestuj, row["PARAMETR"].ToString(), row["TESTUJ"]));
        }

        /// <summary>
        /// Jako OznacTestujRegistry, klíčem je POR_CISLO (tabulky, kde se PARAMETR opakuje).
        /// </summary>
        public void OznacTestujRegistryPorCislo(DataTable table)
        {
            // Same with the key POR_CISLO_ plus the row number, for example POR_CISLO_5.
            foreach (DataRow row in table.Rows)
                row["TESTUJ"] = Convert.ToBoolean(RWReg.ReadRegCurrUser(KlicTestuj, "POR_CISLO_" + row["POR_CISLO"], row["TESTUJ"]));
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Reacts only to TESTUJ edits in data rows; header events have row index -1.
            if (e.RowIndex < 0 || grid.Columns[e.ColumnIndex].Name != "TESTUJ")
                return;
            DataRow row = ((DataRowView)grid.Rows[e.RowIndex].DataBoundItem).Row;
            // Both key forms are written so either OznacTestujRegistry variant can restore the
            // mark later.
            RWReg.WriteRegCurrUser(KlicTestuj, row["PARAMETR"].ToString(), row["TESTUJ"], false);
            RWReg.WriteRegCurrUser(KlicTestuj, "POR_CISLO_" + row["POR_CISLO"], row["TESTUJ"], false);
        }

        private void CheckBoxOpravar_CheckedChanged(object sender, EventArgs e)
        {
            // Nothing to do before a plan is bound.
            if (!(grid.DataSource is DataTable tab))
                return;
            // Turning repair mode on reloads the saved marks; turning it off only hides the column
            // and leaves the marks in the table.
            if (checkBoxOpravar.Checked)
                OznacTestujRegistry(tab);
            grid.Columns["TESTUJ"].Visible = checkBoxOpravar.Checked;
        }

        /// <summary>
        /// Vybere a zviditelní řádek parametru; idRowGrid je pak řádek, který procedura právě měří.
        /// </summary>
        public void Blikej_gridem(string parametr)
        {
            // Takes the first row with a matching PARAMETR; with no match idRowGrid and the
            // selection stay as they were.
            foreach (DataGridViewRow r in grid.Rows)
                if (r.Cells["PARAMETR"].Value.ToString() == parametr)
                {
                    idRowGrid = r.Index;
                    r.Selected = true;
                    // Scrolls only when the row is off screen and the grid has room to show rows.
                    if (!r.Displayed && grid.DisplayedRowCount(false) > 0) grid.FirstDisplayedScrollingRowIndex = r.Index;
                    grid.Refresh();
                    break;
                }
        }

        private DataRow Radek(string parametr)
        {
            return DB.FindDataRowDlePARAMETRU((DataTable)grid.DataSource, parametr);
        }

        /// <summary>
        /// Zapíše naměřenou hodnotu a posoudí STAV (bez označení TEST); chybějící řádek se přeskočí.
        /// </summary>
        public void UlozNamereno(string parametr, string namereno, int pocetMist = -1)
        {
            // Unknown parameter names are ignored, so a procedure can write values its plan does
            // not list.
            DataRow row = Radek(parametr);
            if (row == null) return;
            // A negative pocetMist keeps the text as given; otherwise DB.PrevodDleJednotky formats
            // it for the row's unit with that many decimals.
            row["NAMERENO"] = pocetMist < 0 ? namereno : DB.PrevodDleJednotky(namereno, row["JEDNOTKA"].ToString(), pocetMist);
            // STAV is judged but TEST is left untouched, so the row does not yet count in the
            // verdict.
            row["STAV"] = DB.Stav((DataTable)grid.DataSource, row);
        }

        /// <summary>
        /// Výsledek kroku: NAMERENO, STAV dle DB.Stav, TEST = true a barva buňky STAV.
        /// </summary>
        public void Uloz_do_table(string parametr, string namereno, int precision = -1)
        {
            UlozNamereno(parametr, namereno, precision);
            DataRow row = Radek(parametr);
            // The row is marked tested only if it exists.
            if (row != null) Otestovano(row);
        }

        /// <summary>
        /// Měření proti etalonu: HODNOTA řádku se porovná kolem NAMERENO řádku etalonu (DB.Stav s etalonem).
        /// </summary>
        public void Uloz_do_table(string parametr, string etalon, string namereno, int pocetMist)
        {
            DataTable tab = (DataTable)grid.DataSource;
            DataRow row = Radek(parametr);
            if (row == null) return;
            row["NAMERENO"] = DB.PrevodDleJednotky(namereno, row["JEDNOTKA"].ToString(), pocetMist);
            // Judged against the etalon row, which is looked up by name in the same table.
            row["STAV"] = DB.Stav(tab, row, Radek(etalon));
            Otestovano(row);
        }

        /// <summary>
        /// Zápis podle POR_CISLO (řádek CHECKPOINT, SaveCheckpoint).
        /// </summary>
        public void Uloz_do_table(int por_cislo, string namereno, int pocetMist)
        {
            DataTable tab = (DataTable)grid.DataSource;
            // The filter text is built from the number, for example POR_CISLO = 5; the first
            // matching row is used.
            DataRow row = tab.Select("POR_CISLO = " + por_cislo).FirstOrDefault();
            if (row == null) return;
            row["NAMERENO"] = DB.PrevodDleJednotky(namereno, row["JEDNOTKA"].ToString(), pocetMist);
            row["STAV"] = DB.Stav(tab, row);
            Otestovano(row);
        }

        private void Otestovano(DataRow row)
        {
            // Setting TEST is what makes the row count in Vysledek.
            row["TEST"] = true;
            // Finds the grid row bound to this data row by a scan and paints its STAV cell in the
            // ok or err colour.
            foreach (DataGridViewRow r in grid.Rows)
                if (((DataRowView)r.DataBoundItem).Row == row)
                    r.Cells["STAV"].Style.BackColor = DB.Barva((bool)row["STAV"] ? DB.TypHlasky.ok : DB.TypHlasky.err);
            grid.Refresh();
        }

        public void Uloz_do_Hodnota(string parametr, string hodnota)
        {
            DataRow row = Radek(parametr);
            // Changes the expected value in place; parameters not in the plan are skipped.
            if (row != null) row["HODNOTA"] = hodnota;
        }

        public void UlozPath(string parametr, string path)
        {
            DataRow row = Radek(parametr);
            // PATH is a hidden column, so the path travels with the rows passed to DB.UlozTest
            // without being shown.
            if (row != null) row["PATH"] = path;
        }

        /// <summary>
        /// Meze &lt;parametr&gt;_MIN/_MAX zadané v procentech (HODNOTA "p%") přepočte na p % z HODNOTA řádku &lt;parametr&gt;.
        /// </summary>
        public void SpocitajPercentoSum(string parametr)
        {
            DataRow zaklad = Radek(parametr);
            // Only a numeric HODNOTA on the base row can serve as the 100 % figure.
            if (zaklad == null || !DB.IsNumericEng(zaklad["HODNOTA"])) return;
            double suma = Myarray.MyArray.ToDoubleEng(zaklad["HODNOTA"].ToString());
            foreach (DataRow row in new[] { Radek(parametr + "_MIN"), Radek(parametr + "_MAX") })
            {
                string h = row?["HODNOTA"].ToString() ?? "";
                // Example: base 200, a limit of 95% becomes 190 and 105% becomes 210. A limit
                // without % or a missing row is left alone, and after conversion a second call
                // changes nothing.
                if (h.EndsWith("%") && DB.IsNumericEng(h.TrimEnd('%')))
                    row["HODNOTA"] = (suma * Myarray.MyArray.ToDoubleEng(h.TrimEnd('%')) / 100).ToString();
            }
        }
        #endregion

        #region Ovladani
        public Control FindControl(string name)
        {
            // Searches all nested controls, not only direct children; the first match wins and
            // null means none.
            Control[] c = Controls.Find(name, true);
            return c.Length == 0 ? null : c[0];
        }

        public TextBox FindControlTextBox(string name)
        {
            // Null both when the name is missing and when the control is of another type.
            return FindControl(name) as TextBox;
        }

        public CheckBox FindControlCheckBox(string name)
        {
            return FindControl(name) as CheckBox;
        }

        /// <summary>
        /// Obrázek z Images\ do pictureBoxVysledek.
        /// </summary>
        public void NastavImage(string obrazek)
        {
            // Images are looked up in the Images folder beside the executable.
            string path = Path.Combine(Application.StartupPath, "Images", obrazek);
            pictureBoxVysledek.Visible = true;
            // Bytes are read first so the image does not hold the file open; a missing file clears
            // the picture.
            pictureBoxVysledek.Image = File.Exists(path) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(path))) : null;
            pictureBoxVysledek.Refresh();
        }

        /// <summary>
        /// Střídá dva obrázky při každém volání (čekání na obsluhu).
        /// </summary>
        public void CyklujImage(string obrazek1, string obrazek2)
        {
            // The first call shows obrazek1, the next obrazek2, and so on; the flag is shared by
            // all callers.
            cyklus = !cyklus;
            NastavImage(cyklus ? obrazek1 : obrazek2);
        }

        /// <summary>
        /// Příkaz robotu (NetVyrobaServer z nastavení); spojení se otevře při prvním příkazu.
        /// </summary>
        public NetVyrobaServerRespose SendRobotCommand(NetVyrobaServerCommands command)
        {
            // The configured address and port are read only when the first command opens the
            // connection.
            if (robot == null)
                robot = new NetVyrobaServer(NetVyrobaServer.ConfiguredAddress, NetVyrobaServer.ConfiguredPort);
            return robot.SendCommand(command);
        }

        /// <summary>
        /// Parametrizace 3: vypne posílání dat modemem (volba Prog. modem).
        /// </summary>
        public void VypniModemPosilani()
        {
            checkBoxProgModem.Checked = false;
        }
        #endregion
    }
}
