/*
 * Static helpers on the partial DB class that connect SQL Server data to WinForms controls and
 * store production test results. ADO.NET helpers call a stored procedure, build adapter commands
 * and save one DataSet table at a time. UI helpers add DataGridView columns, fill ComboBoxes from
 * queries or DataTables, bind grids and navigators, and locate rows or items by the integer id in
 * column 0 or a named column. Production helpers write a test-result text file and link a sensor
 * subassembly to a production record. Other helpers read the last passing firmware path from the
 * database or from result files in the application's data folder. Shared static members such as
 * Con, Pracovnik and IP are read here but not set.
 */
namespace GenDB
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Windows.Forms;
    using Ciselniky;
    using RWREG;

    public static partial class DB
    {
        #region metody

        #region NewOperaceStoredProc
        /// <summary>
        /// Runs the stored procedure NewOperace2 on an already open connection and reads back two
        /// output strings. It returns the procedure's integer RETURN value as a bool: 0 gives false
        /// and any other value gives true.
        /// </summary>
        public static bool NewOperaceStoredProc(bool stav, string vyr_c, string vyr_c_exp, string pracovnik, string pc, int id_operace, out string nameOperace, out string hlaska, SqlConnection con)
        {
            // The connection must already be open. A null or closed connection throws before any
            // command is built.
            if (con == null || !con.State.Equals(ConnectionState.Open))
                throw new Exception("Nelze spojit s DB");

            SqlCommand Cmd = new SqlCommand("NewOperace2", con);
            Cmd.CommandType = CommandType.StoredProcedure;

            Cmd.Parameters.Add("@stav", SqlDbType.Bit).Value = stav;
            Cmd.Parameters.Add("@vyr_c", SqlDbType.VarChar, 10).Value = vyr_c;
            Cmd.Parameters.Add("@vyr_c_exp", SqlDbType.VarChar, 16).Value = vyr_c_exp;
            Cmd.Parameters.Add("@pracovnik", SqlDbType.VarChar, 50).Value = pracovnik;
            Cmd.Parameters.Add("@pc", SqlDbType.VarChar, 15).Value = pc;
            Cmd.Parameters.Add("@id_operace", SqlDbType.Int).Value = id_operace;
            // The two output parameters send no input value. Their values can only be read after
            // ExecuteNonQuery has run.
            Cmd.Parameters.Add("@nameOperace", SqlDbType.VarChar, 1000).Direction = ParameterDirection.Output;
            Cmd.Parameters.Add("@hlaska", SqlDbType.VarChar, 2000).Direction = ParameterDirection.Output;
            Cmd.Parameters.Add("@result", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

            Cmd.ExecuteNonQuery();

            // If the procedure leaves an output NULL, its DBNull value turns into an empty string
            // through ToString.
            nameOperace = Cmd.Parameters["@nameOperace"].Value.ToString();
            hlaska = Cmd.Parameters["@hlaska"].Value.ToString();

            return Convert.ToBoolean(Cmd.Parameters["@result"].Value);
        }
        #endregion

        #region LoadAdapterCommands
        /// <summary>
        /// Generates insert, update and delete commands from the adapter's SelectCommand with a
        /// SqlCommandBuilder; the three flags choose which ones to generate. The adapter must
        /// already have a SelectCommand with a connection. Update and delete generation also needs
        /// a key or unique column in the select's result, or the builder throws.
        /// </summary>
        public static void LoadAdapterCommands(SqlDataAdapter ad, bool insert, bool update, bool delete)
        {
            // SqlCommand.CommandTimeout is in seconds, so each generated command may run for up to
            // one minute.
            int commandTimeout = 60;

            SqlCommandBuilder cb = new SqlCommandBuilder(ad);

            if (insert)
            {
                // Storing the generated command on the adapter fixes this instance, with its
                // timeout, for later Update calls such as the one in UpdateDataSet.
                ad.InsertCommand = cb.GetInsertCommand();
                ad.InsertCommand.CommandTimeout = commandTimeout;
            }

            if (update)
            {
                ad.UpdateCommand = cb.GetUpdateCommand();
                ad.UpdateCommand.CommandTimeout = commandTimeout;
            }

            if (delete)
            {
                ad.DeleteCommand = cb.GetDeleteCommand();
                ad.DeleteCommand.CommandTimeout = commandTimeout;
            }

            
        }
        #endregion
        #region AdapterCommandsToStrings
        /// <summary>
        /// Returns the select text and the generated insert, update and delete texts as four
        /// labelled strings, without assigning anything to the adapter. All three generators run,
        /// so a select that lacks key information throws here.
        /// </summary>
        public static string[] AdapterCommandsToStrings(SqlDataAdapter ad)
        {
            SqlCommandBuilder cb = new SqlCommandBuilder(ad);
            return new string[] {
                "Select: " + ad.SelectCommand.CommandText,
                "Insert: " + cb.GetInsertCommand().CommandText,
                "Update: " + cb.GetUpdateCommand().CommandText,
                "Delete: " + cb.GetDeleteCommand().CommandText
            };
        }
        #endregion

        /// <summary>
        /// Walks the grid rows in display order and returns the largest integer in column colID. It
        /// stops at the first row whose cell text is empty, such as the new-row placeholder.
        /// Example: cells 3, 7, 5 followed by an empty row return 7. An empty grid returns 0.
        /// </summary>
        public static int DataGridViewMaxID(DataGridView dgr, string colID)
        {
            int max = 0;
            int index = 0;

            foreach (DataGridViewRow r in dgr.Rows)
            {
                index = 0;
                // The empty test uses the cell's edited formatted text, but the number is parsed
                // from the underlying Value. A non-integer value makes int.Parse throw.
                if (String.IsNullOrEmpty(r.Cells[colID].EditedFormattedValue.ToString()))
                    break;
                index = int.Parse(r.Cells[colID].Value.ToString());
                if (index > max) max = index;
            }

            return max;
        }

        /// <summary>
        /// Sorts the table's current rows descending by colID and takes the first one. Example: IDs
        /// 4, 9 and 2 return 9, and an empty table returns 0. The cast requires the column to hold
        /// int values.
        /// </summary>
        public static int DataTableMaxID(DataTable tab, string colID)
        {
            int maxId = 0;
            DataRow[] rows = tab.Select(String.Empty, colID + " DESC");
            if (rows.Length > 0)
                maxId = (int)rows[0][colID];

            return maxId;
        }

        /// <summary>
        /// Renames only the first column whose header text exactly equals HeaderText, using
        /// case-sensitive comparison. If no header matches, the grid is left unchanged.
        /// </summary>
        public static void GridNazevRename(DataGridView dgr, string HeaderText, string DisplayHeaderText)
        {
            for (int f = 0; f < dgr.Columns.Count; f++)
            {
                if (dgr.Columns[f].HeaderText == HeaderText)
                {
                    dgr.Columns[f].HeaderText = DisplayHeaderText;
                    return;
                }
            }
        }

        /// <summary>
        /// Přidá sloupec CheckBox
        /// </summary>
        /// <param name="dgr"></param>
        /// <param name="DataPropertyName"></param>
        /// <param name="HeaderText"></param>
        public static void DataGridViewCheckBoxColADD(DataGridView dgr, string DataPropertyName, string HeaderText)
        {
            DataGridViewCheckBoxColumn col = new DataGridViewCheckBoxColumn();
            col.DataPropertyName = DataPropertyName;
            // Name is set to the same string as DataPropertyName, so the column can later be found
            // by the field name it is bound to.
            col.Name = DataPropertyName;
            col.HeaderText = HeaderText;

            col.SortMode = DataGridViewColumnSortMode.Automatic;
            col.ReadOnly = false;

            dgr.Columns.Add(col);
        }

        /// <summary>
        /// Přidání sloupce s tlačítkem. Název tlačítka
        /// </summary>
        /// <param name="dgr"></param>
        /// <param name="text"></param>
        public static void DataGridViewButtonColADD(DataGridView dgr, string text)
        {
            // UseColumnTextForButtonValue makes every cell in the column show Text instead of its
            // own value. The column Name is the caption, and the header is left blank.
            DataGridViewButtonColumn buttonColumn = new DataGridViewButtonColumn();
            buttonColumn.UseColumnTextForButtonValue = true;
            buttonColumn.Name = text;
            buttonColumn.HeaderText = string.Empty;
            buttonColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            buttonColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            buttonColumn.ReadOnly = false;

            buttonColumn.Text = text;

            dgr.Columns.Add(buttonColumn);
        }
        /// <summary>
        /// Uses HeaderText as both name and header. Unlike the other overload, it leaves
        /// UseColumnTextForButtonValue at its default, so the cells display their own bound values
        /// rather than Text.
        /// </summary>
        public static void DataGridViewButtonColADD(DataGridView dgr, string HeaderText, string text)
        {
            DataGridViewButtonColumn buttonColumn = new DataGridViewButtonColumn();
            buttonColumn.Name = HeaderText;
            buttonColumn.HeaderText = HeaderText;
            buttonColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            buttonColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            buttonColumn.ReadOnly = false;

            buttonColumn.Text = text;

            dgr.Columns.Add(buttonColumn);
        }

        /// <summary>
        /// Přidá sloupec ComboBox
        /// </summary>
        /// <param name="dgr"></param>
        /// <param name="text"></param>
        /// <param name="DataPropertyName"></param>
        /// <param name="HeaderText"></param>
        /// <param name="Sorted"></param>
        /// <param name="replace"></param>
        public static void DataGridViewComboColADD(DataGridView dgr, string[] text, string DataPropertyName, string HeaderText, bool Sorted, bool replace)
        {
            // Builds a combo column whose items are the given strings. A bound value has to match
            // one of these strings for the cell to display it.
            DataGridViewComboBoxColumn cboxColumn = new DataGridViewComboBoxColumn();
            cboxColumn.DataPropertyName = DataPropertyName;
            cboxColumn.Name = DataPropertyName;
            cboxColumn.HeaderText = HeaderText;
            cboxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            // With this setting, the column's display style applies only to the current cell; the
            // other cells draw without a drop-down button.
            cboxColumn.DisplayStyleForCurrentCellOnly = true;
            cboxColumn.Items.AddRange(text);
            cboxColumn.Sorted = Sorted;
            cboxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            cboxColumn.ReadOnly = false;

            // In replace mode the new column takes the index of the existing column bound to the
            // same field, so column order is kept. If no column matches, the new column is not
            // added at all.
            if (replace)
            {
                for (int f = 0; f < dgr.Columns.Count; f++)
                {
                    if (dgr.Columns[f].DataPropertyName == DataPropertyName)
                    {
                        dgr.Columns.RemoveAt(f);
                        dgr.Columns.Insert(f, cboxColumn);
                    }
                }
            }
            else dgr.Columns.Add(cboxColumn);
        }
        /// <summary>
        /// Builds a combo column whose item list comes from a query. ValueMember is the value
        /// written to the bound field and DisplayMember is the text shown. If con is null or sql is
        /// empty, the column gets no item source.
        /// </summary>
        public static void DataGridViewComboColADD(DataGridView dgr, SqlConnection con, string sql, string ValueMember, string DataPropertyName, string DisplayMember, string HeaderText, bool replace = false)
        {
            DataSet dstest = null;
            DataGridViewComboBoxColumn cboxColumn;

            if (con != null && !String.IsNullOrEmpty(sql))
            {
                SqlDataAdapter ad = new SqlDataAdapter(sql, con);
                dstest = new DataSet();
                // With an invariant locale, string comparisons inside the filled DataSet do not
                // depend on the machine's culture.
                dstest.Locale = CultureInfo.InvariantCulture;
                ad.Fill(dstest);
            }

            cboxColumn = new DataGridViewComboBoxColumn();
            cboxColumn.ValueMember = ValueMember;
            cboxColumn.DataPropertyName = DataPropertyName;
            cboxColumn.Name = DataPropertyName;
            cboxColumn.DisplayMember = DisplayMember;
            cboxColumn.HeaderText = HeaderText;
            cboxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            cboxColumn.DisplayStyleForCurrentCellOnly = true;
            cboxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            cboxColumn.ReadOnly = false;
            // Combined with DisplayStyleForCurrentCellOnly, no drop-down button is drawn in any
            // cell; the list only appears when a cell enters edit mode.
            cboxColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;

            // Only the first result set of the query becomes the item list.
            if (dstest != null)
                cboxColumn.DataSource = dstest.Tables[0];

            if (replace)
            {
                for (int f = 0; f < dgr.Columns.Count; f++)
                {
                    if (dgr.Columns[f].DataPropertyName == DataPropertyName)
                    {
                        dgr.Columns.RemoveAt(f);
                        dgr.Columns.Insert(f, cboxColumn);
                    }
                }
            }
            else dgr.Columns.Add(cboxColumn);
        }
         
        /// <summary>
        /// Přidá hodnoty do comboBox.
        /// </summary>
        /// <param name="combo"></param>
        /// <param name="con"></param>
        /// <param name="sql"></param>
        /// <param name="ValueMember"></param>
        /// <param name="DisplayMember"></param>
        public static void ComboADD(ComboBox combo, SqlConnection con, string sql, string ValueMember, string DisplayMember)
        {
            // Fills the combo from a query and binds the first result table. BeginUpdate and
            // EndUpdate suspend repainting while the binding is replaced.
            combo.BeginUpdate();

            SqlDataAdapter adtest = new SqlDataAdapter(sql, con);
            DataSet dstest = new DataSet();
            dstest.Locale = CultureInfo.InvariantCulture;
            adtest.Fill(dstest);
            // The current text is captured before rebinding and written back afterwards, so an
            // item with the same display text can be selected again. Empty text is not restored.
            string allt = combo.Text;
            combo.ValueMember = ValueMember;
            combo.DisplayMember = DisplayMember;
            // In DropDownList mode the user can only pick existing items and cannot type free
            // text.
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.MaxDropDownItems = 40;
            combo.DataSource = dstest.Tables[0];
            if (!String.IsNullOrEmpty(allt)) combo.Text = allt;

            combo.EndUpdate();
        }
        /// <summary>
        /// Same as the previous overload, but the caller chooses the drop-down style.
        /// </summary>
        public static void ComboADD(ComboBox combo, SqlConnection con, string sql, string ValueMember, string DisplayMember, ComboBoxStyle styl)
        {
            combo.BeginUpdate();

            SqlDataAdapter adtest = new SqlDataAdapter(sql, con);
            DataSet dstest = new DataSet();
            dstest.Locale = CultureInfo.InvariantCulture;
            adtest.Fill(dstest);
            string allt = combo.Text;
            combo.ValueMember = ValueMember;
            combo.DisplayMember = DisplayMember;
            combo.DropDownStyle = styl;
            combo.MaxDropDownItems = 40;
            combo.DataSource = dstest.Tables[0];
            if (!String.IsNullOrEmpty(allt)) combo.Text = allt;

            combo.EndUpdate();
        }
        /// <summary>
        /// Binds an existing DataTable to the combo. Items cannot be cleared while a DataSource is
        /// set, so the binding is removed first and then the items are cleared.
        /// </summary>
        public static void ComboADD(ComboBox combo, DataTable table, string ValueMember, string DisplayMember)
        {
            combo.BeginUpdate();

            string allt = combo.Text;
            combo.DataSource = null;
            combo.Items.Clear();
            combo.ValueMember = ValueMember;
            combo.DisplayMember = DisplayMember;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.MaxDropDownItems = 40;
            combo.DataSource = table;
            // Unlike the query overloads, the previous text is written back even when it is empty.
            combo.Text = allt;

            combo.EndUpdate();
        }


        /// <summary>
        /// Přidá sloupec Textbox do DataGridView
        /// </summary>
        /// <param name="dgr"></param>
        /// <param name="DataPropertyName"></param>
        /// <param name="HeaderText"></param>
        public static void DataGridViewTextColADD(DataGridView dgr, string DataPropertyName, string HeaderText)
        {
            // Adds an editable text column. Its Name equals the bound field name, as in the other
            // column helpers.
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.DataPropertyName = DataPropertyName;
            col.Name = DataPropertyName;
            col.HeaderText = HeaderText;
            col.SortMode = DataGridViewColumnSortMode.Automatic;
            col.ReadOnly = false;
            dgr.Columns.Add(col);
        }


        public static void InicDBGridW(DataGridView grid, DataTable table)
        {
            grid.DataSource = null;
            if (grid != null && grid.Columns.Count > 0)
                grid.Columns.Clear();

            // AllCells sizes every column by measuring all rows, which gets slower as the table
            // grows.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.AllowUserToOrderColumns = true;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // The header style wraps long header texts onto several lines and uses the system
            // highlight colours for selection.
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.NullValue = null;
            style.SelectionBackColor = SystemColors.Highlight;
            style.SelectionForeColor = SystemColors.HighlightText;
            style.WrapMode = DataGridViewTriState.True;
            grid.ColumnHeadersDefaultCellStyle = style;
            // Format "G" is stored on the row template, so rows created from the template show
            // general-format values.
            grid.RowTemplate.DefaultCellStyle.Format = "G";
            grid.DataSource = table;
        }

        /// <summary>
        /// Pouze pro indikaci dat v table.
        ///  BindingSource je v Navigatoru!
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="table"></param>
        /// <param name="navig"></param>
        public static void InicDBGridW(DataGridView grid, DataTable table, BindingNavigator navig)
        {
            // The grid is cleared and left without a DataSource. Only the navigator receives a new
            // BindingSource over the table.
            grid.DataSource = null;
            navig.BindingSource = null;
            if (grid != null && grid.Columns.Count > 0)
                grid.Columns.Clear();

            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.AllowUserToOrderColumns = true;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.NullValue = null;
            style.SelectionBackColor = SystemColors.Highlight;
            style.SelectionForeColor = SystemColors.HighlightText;
            style.WrapMode = DataGridViewTriState.True;
            grid.ColumnHeadersDefaultCellStyle = style;
            grid.RowTemplate.DefaultCellStyle.Format = "G";

            // After styling, the method stops if there is no table to bind, leaving the navigator
            // unbound.
            if (navig == null || table == null) return;
            BindingSource bind = new BindingSource();
            bind.DataSource = table;
            navig.BindingSource = bind;
        }

        /// <summary>
        /// Vyplní DBGrid na DataTable. Vyvolaná událost po Add nebo Modify tabulky
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="table"></param>
        /// <param name="navig"></param>
        /// <param name="gridBindingSource"></param>
        public static void InicDBGridW(DataGridView grid, DataTable table, BindingNavigator navig, bool gridBindingSource)
        {
            // Unlike the other overloads, this one does not clear the grid's columns. Columns
            // added by the ColADD helpers therefore survive the rebind.
            grid.DataSource = null;
            navig.BindingSource = null;

            // DisplayedCells measures only the visible rows, so sizing cost does not grow with the
            // table size.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
            grid.AllowUserToOrderColumns = true;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            DataGridViewCellStyle style = new DataGridViewCellStyle();
            style.NullValue = null;
            style.SelectionBackColor = SystemColors.Highlight;
            style.SelectionForeColor = SystemColors.HighlightText;
            style.WrapMode = DataGridViewTriState.True;
            grid.ColumnHeadersDefaultCellStyle = style;
            grid.RowTemplate.DefaultCellStyle.Format = "G";

            if (navig == null || table == null) return;
            BindingSource bind = new BindingSource();
            bind.DataSource = table;
            navig.BindingSource = bind;
            // When gridBindingSource is true, the grid and navigator share one BindingSource.
            // Navigator buttons and grid selection then move the same current row.
            if (gridBindingSource) grid.DataSource = navig.BindingSource;
        }

        /// <summary>
        /// id tabulky v ComboBox
        /// </summary>
        /// <param name="combo"></param>
        /// <returns></returns>
        public static int GetIdTabCombo(ComboBox combo)
        {
            // Reads column 0 of the DataTable row at the combo's SelectedIndex, which assumes
            // items are in the same order as the bound table's rows. Example: SelectedIndex 2 with
            // row 2 holding 15 returns 15.
            try
            {
                int idxRows = combo.SelectedIndex;
                DataTable table = (DataTable)combo.DataSource;
                return Convert.ToInt32(table.Rows[idxRows][0]);
            }
            catch (Exception)
            {
                // Any failure is replaced by an exception with a resource message, and the
                // original exception is discarded. Failures include no selection (index -1), a
                // DataSource that is not a DataTable, or a non-numeric value.
                throw new Exception(Ciselniky.Properties.Resources.GetIdTabCombo);
            }
        }
        public static string GetIdTabComboStr(ComboBox combo)
        {
            try
            {
                int idxRows = combo.SelectedIndex;
                DataTable table = (DataTable)combo.DataSource;
                // Same lookup as GetIdTabCombo but returns text, so a DBNull value comes back as
                // an empty string.
                return table.Rows[idxRows][0].ToString();
            }
            catch (Exception)
            {
                throw new Exception(Ciselniky.Properties.Resources.GetIdTabCombo);
            }
        }

        /// <summary>
        /// najde hodnotu v comboBox a vybere ji.
        /// </summary>
        /// <param name="combo"></param>
        /// <param name="indexTab"></param>
        public static void FindVComboDleIDTab(ComboBox combo, int indexTab)
        {
            // Scans column 0 of the bound table and selects the first row whose numeric value
            // equals indexTab. Example: values x, 7, 15 with indexTab 15 select index 2.
            // Non-numeric values are skipped, and if nothing matches the selection stays as it
            // was.
            try
            {
                DataTable table = (DataTable)combo.DataSource;
                for (int rows = 0; rows < table.Rows.Count; rows++)
                {
                    if (IsNumeric(table.Rows[rows][0].ToString()))
                    {
                        if (indexTab == Convert.ToInt32(table.Rows[rows][0]))
                        {
                            combo.SelectedIndex = rows;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception(Ciselniky.Properties.Resources.FindVComboDleIDTab);
            }
        }

        /// <summary>
        /// Finds the first grid row whose nameId cell equals valueId, makes it the binding's
        /// current row and scrolls to it. A valueId of 0 returns false without scanning. Any
        /// exception is rethrown with a resource message.
        /// </summary>
        public static bool FindVDataGridView(Form form, DataGridView grid, string nameId, int valueId)
        {
            try
            {
                if (!valueId.Equals(0))
                {
                    CurrencyManager cm;

                    // Taking the CurrencyManager for the same DataSource and DataMember pair that
                    // the grid uses means setting Position moves the grid's current row.
                    cm = (CurrencyManager)form.BindingContext[grid.DataSource, grid.DataMember];
                    foreach (DataGridViewRow r in grid.Rows)
                    {
                        if (Convert.ToInt32(r.Cells[nameId].Value) == valueId)
                        {
                            cm.Position = r.Index;
                            // The row above the match is kept visible at the top. Example: a match
                            // at index 10 makes 9 the first displayed row; a match at 0 stays at
                            // 0.
                            if (r.Index > 0) grid.FirstDisplayedScrollingRowIndex = r.Index - 1;
                            else grid.FirstDisplayedScrollingRowIndex = r.Index;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                throw new Exception(Ciselniky.Properties.Resources.FindVDataGridView);
            }

        }

        /// <summary>
        /// Reports whether the DataSet has any added, deleted or modified rows. A null DataSet
        /// gives false, and an exception is passed to ERR().ERROR_Exception and also gives false.
        /// </summary>
        public static bool GetChangesDataSet(DataSet ds)
        {
            try
            {
                if (ds != null && ds.HasChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                new ERR().ERROR_Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Saves pending changes of one named table through the adapter and returns the number of
        /// rows it affected; with no changes it returns 0. On any exception it shows the error in a
        /// message box and returns 1. The adapter needs its commands already set, for example by
        /// LoadAdapterCommands.
        /// </summary>
        public static int UpdateDataSet(SqlDataAdapter ad, DataSet ds, string table)
        {
            try
            {
                int count = 0;
                if (!ds.HasChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified))
                    return 0;

                // GetChanges returns a separate copy of the changed rows. The copy is used only to
                // check for row errors and for changes in the named table.
                DataSet changes = ds.GetChanges(DataRowState.Added | DataRowState.Deleted | DataRowState.Modified);
                if (changes.HasErrors)
                    throw new Exception(Ciselniky.Properties.Resources.UpdateDataSet1);

                // Changes that exist only in other tables do not trigger an update of this table.
                if (changes != null && changes.Tables[table].Rows.Count > 0)
                {
                    // Update runs against the original DataSet, not the copy, so values written
                    // back by the adapter reach the rows that are bound to the UI.
                    count = ad.Update(ds, table);
                    // AcceptChanges runs only on the saved table, so pending changes in other
                    // tables stay pending.
                    ds.Tables[table].AcceptChanges();
                    // The copy is no longer needed once the save has finished.
                    changes.Dispose();
                }
                return count;
            }
            catch (Exception ex)
            {
                string msg = Ciselniky.Properties.Resources.UpdateDataSet2 + " (" + table + ").";
                MessageBox.Show(msg + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
        }

        /// <summary>
        /// Commits the edit in progress on the current row to the data source. Call it before
        /// GetChangesDataSet or UpdateDataSet so that the edited row counts as modified. A grid
        /// without a DataSource has nothing to commit.
        /// </summary>
        public static void DataGridViewEndEdit(Form form, DataGridView grid)
        {
            if (grid.DataSource == null) return;
            CurrencyManager cm = (CurrencyManager)form.BindingContext[grid.DataSource, grid.DataMember];
            cm.EndCurrentEdit();
        }

        /// <summary>
        /// Applies one sort mode to every column, for example NotSortable to turn sorting off for
        /// the whole grid.
        /// </summary>
        public static void SortColumnDataGridView(DataGridView grid, DataGridViewColumnSortMode sortMode)
        {
            foreach (DataGridViewColumn col in grid.Columns)
                col.SortMode = sortMode;
        }
        #endregion

        #region gallatix
        /// <summary>
        /// Appends one test run to a text file in the folder read through RWReg.ReadRegCurrUser
        /// under the name pathGallatix. Nothing is written when vyr_c is empty, the table is null
        /// or empty, or the folder is missing. The file holds the serial number, the worker, the
        /// time and OK or ERR; on failure it adds one pipe-separated line per failed test.
        /// </summary>
        public static void SouborGallatix(bool result, string vyr_c, DateTime datcas, DataTable tabTest)
        {
            if (String.IsNullOrEmpty(vyr_c) || tabTest == null || tabTest.Rows.Count.Equals(0)) return;

            string sit_path = RWReg.ReadRegCurrUser("pathGallatix", String.Empty).ToString();
            if (String.IsNullOrEmpty(sit_path) || !Directory.Exists(sit_path)) return;

            // Gives the time between 1970-01-01 and datcas, taken as it stands with no time-zone
            // conversion.
            TimeSpan ts = (TimeSpan.FromTicks(datcas.Ticks) - TimeSpan.FromTicks(new DateTime(1970, 1, 1).Ticks));
            // Seconds are truncated to a whole number for the file name. Example: datcas 100.9 s
            // after 1970-01-01 00:00:00 gives "100.txt", so two runs in the same second append to
            // the same file.
            sit_path += "\\" + ((long)ts.TotalSeconds).ToString() + ".txt";
            // If the file cannot be created, the method returns silently and writes nothing.
            if (!File.Exists(sit_path))
            {
                FileStream f = null;
                try
                {
                    f = File.Create(sit_path);
                    f.Close();
                }
                catch (Exception)
                {
                    return;
                }
            }
            // The writer opens in append mode, so an existing file keeps its earlier content.
            StreamWriter sw = new StreamWriter(sit_path, true, System.Text.Encoding.Default);
            try
            {
                sw.WriteLine(vyr_c);
                sw.WriteLine(Pracovnik);
                sw.WriteLine(datcas.ToString("yyyy-MM-dd HH:mm:ss"));
                sw.WriteLine(result ? "OK" : "ERR");
                // Detail lines are written only for a failed run; an OK run writes the four header
                // lines only.
                if (!result)
                {
                    foreach (DataRow r in tabTest.Rows)
                    {
                        // Rows that passed (STAV true) or were not tested (TEST false) are
                        // skipped. Every printed row therefore has ERR in its second field.
                        if ((bool)r["STAV"] || !(bool)r["TEST"]) continue;
                        // The ten fields use the same positions that T_TestValuesXML reads:
                        // POR_CISLO at 0, state at 1, PARAMETR at 3, NAMERENO at 4 and PATH at 8.
                        sw.WriteLine(
                            r["POR_CISLO"].ToString() + "|" +
                            ((bool)r["STAV"] ? "OK" : "ERR") + "|" +
                            r["VELICINA"].ToString() + "|" +
                            r["PARAMETR"].ToString() + "|" +
                            r["NAMERENO"].ToString() + "|" +
                            r["PODMINKA"].ToString() + "|" +
                            r["HODNOTA"].ToString() + "|" +
                            r["JEDNOTKA"].ToString() + "|" +
                            r["PATH"].ToString() + "|" +
                            r["POPIS"].ToString());
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Exceptions while writing are swallowed, but the finally block still flushes and
                // closes the file, so lines already written are kept.
                sw.Flush();
                sw.Close();
            }
        }
        #endregion

        /// <summary>
        /// Links the sensor with serial vyr_c_cidlo as a subassembly of production record
        /// id_vyroba. Each failure is reported through hlaska and returns false. If the sensor's
        /// subassembly is held by other active records, they are deactivated and unlinked only
        /// after user confirmation and a Power password. True is returned only when the new link
        /// row has been inserted.
        /// </summary>
        public static bool UlozPodsestavuCidlo(int id_vyroba, int id_sestava, uint id_vyr_c, string vyr_c_cidlo, Hlaska hlaska)
        {
            DialogResult d = DialogResult.No;
            uint id_vyr_c_podsestavy;
            int id_sestava_cidlo;
            // TestVyr_c supplies the sensor's own id and its assembly type, which are used by
            // every query below.
            if (!TestVyr_c(vyr_c_cidlo, out id_vyr_c_podsestavy, out id_sestava_cidlo, hlaska)) return false;
            string sql = "SELECT C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_PODSEST.ID_PODSEST" +
                " FROM C_OPERACE_PODSEST INNER JOIN" +
                " C_OPERACE_POR_CISLO ON C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO" +
                " WHERE (C_OPERACE_POR_CISLO.ID_SESTAVA = " + id_sestava.ToString() + ") AND (C_OPERACE_PODSEST.ID_PODSEST = " + id_sestava_cidlo.ToString() + ")";
            // Any non-null scalar means the sensor's assembly type is configured as a subassembly
            // of id_sestava; its value is not used.
            object o = CommandScalar(sql, Con);
            if (o == null || o is DBNull)
            {
                hlaska("Cidlo s ID (" + id_sestava_cidlo.ToString() + ") neni soucasti sestavy ID (" + id_sestava.ToString() + ")", TypHlasky.err, false);
                return false;
            }

            // Finds other active records (STAV = 1, different ID_VYR_C) that already hold this
            // subassembly. The rows are read through r["SESTAV"], so the sqlSestava fragment must
            // yield a column with that name.
            sql = "SELECT C_VYROBA.ID_VYROBA, C_VYR_C.VYR_C + '  ' + " + sqlSestava + "FROM C_VYROBA INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA INNER JOIN C_VYR_C_PODSEST ON C_VYROBA.ID_VYROBA = C_VYR_C_PODSEST.ID_VYROBA WHERE (C_VYROBA.STAV = 1) AND (C_VYROBA.ID_VYR_C <> " + id_vyr_c.ToString() + ") AND (C_VYR_C_PODSEST.ID_VYR_C = " + id_vyr_c_podsestavy.ToString() + ") ORDER BY C_VYR_C.VYR_C DESC";
            DataTable tab = GetDataTable(sql, Con);
            if (tab.Rows.Count > 0)
            {
                string s = String.Empty;
                foreach (DataRow r in tab.Rows)
                    s += "\r\n" + r["SESTAV"].ToString();
                hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo3 + "(SN: " + vyr_c_cidlo + ", " + s + ")", TypHlasky.err, false);

                string question = Ciselniky.Properties.Resources.UlozPodsestavuCidlo4;
                // Answering No stops the method before any data is changed.
                d = MessageBox.Show(question, Ciselniky.Properties.Resources.UlozPodsestavuCidlo5, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (d == DialogResult.No)
                {
                    hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo6, TypHlasky.err, false);
                    return false;
                }

                // Only Result_heslo.ok continues. err shows a message box and nic reports through
                // hlaska, and both return false.
                Result_heslo r_h = Heslo(Typ_heslo.Power);
                switch (r_h)
                {
                    case Result_heslo.err: MessageBox.Show(Ciselniky.Properties.Resources.UlozPodsestavuCidlo7, Ciselniky.Properties.Resources.UlozPodsestavuCidlo8, MessageBoxButtons.OK, MessageBoxIcon.Error); return false;
                    case Result_heslo.nic: hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo8, TypHlasky.err, false); return false;
                    case Result_heslo.ok: break;
                }
                string wh = GenWhereString(tab, "ID_VYROBA", true);
                // Deactivates the conflicting records and stamps them with the current worker and
                // IP. The result of GenWhereString is used as the IN list.
                sql = "UPDATE C_VYROBA SET STAV = 0, DATCAS = NULL, PRACOVNIK = '" + SqlText(Pracovnik) + "', PC = '" + SqlText(IP) + "', ID_POPIS = NULL WHERE (ID_VYROBA IN (" + wh + "))";

                int xx;
                xx = Command(sql, Con);

                // If no record was updated, the method stops before any links are deleted.
                if (xx < 1)
                {
                    hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo9 + " (" + id_vyr_c_podsestavy.ToString() + ")", TypHlasky.err, false);
                    return false;
                }

                if (!String.IsNullOrEmpty(wh))
                {
                    // Removes the subassembly links of the deactivated records. Deleting zero rows
                    // is reported as an error.
                    sql = "DELETE FROM C_VYR_C_PODSEST WHERE (ID_VYR_C_PODSEST IN (SELECT ID_VYR_C_PODSEST FROM C_VYR_C_PODSEST AS C_VYR_C_PODSEST_1 WHERE (ID_VYROBA IN (" + wh + "))))";
                    if (Command(sql, Con) < 1)
                    {
                        hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo10, TypHlasky.err, false);
                        return false;
                    }
                }
            }

            //delete predchozi zaznam
            if (TestSestavy(vyr_c_cidlo, id_vyr_c_podsestavy, null, id_sestava_cidlo, hlaska, true))
            {
                string wh = String.Empty;
                // Collects the links that production record id_vyroba already has, so they can be
                // replaced by the new one.
                sql = "SELECT ID_VYR_C_PODSEST FROM C_VYR_C_PODSEST WHERE ID_VYROBA = " + id_vyroba.ToString();
                DataTable table = GetDataTable(sql, Con);
                if (table != null && table.Rows.Count != 0)
                    wh = GenWhereString(table, "ID_VYR_C_PODSEST", true);

                if (!String.IsNullOrEmpty(wh))
                {
                    sql = "DELETE FROM C_VYR_C_PODSEST WHERE (ID_VYR_C_PODSEST IN (" + wh + "))";

                    int r = Command(sql, Con);

                    // The delete must remove exactly as many rows as were found. Otherwise the
                    // method stops before inserting the new link.
                    if (!table.Rows.Count.Equals(r))
                    {
                        hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo10, TypHlasky.err, false);
                        return false;
                    }
                }

                // The new link must affect exactly one row to count as saved.
                sql = "INSERT INTO C_VYR_C_PODSEST (ID_VYR_C, ID_VYROBA) VALUES(" + id_vyr_c_podsestavy.ToString() + ", " + id_vyroba.ToString() + ")";
                if (Command(sql, Con) != 1)
                {
                    hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo1, TypHlasky.err, false);
                    return false;
                }
                hlaska(Ciselniky.Properties.Resources.UlozPodsestavuCidlo2 + " (" + vyr_c_cidlo + ")", TypHlasky.ok, true);
                return true;
            }
            else
                return false;
        }    

        #region CloseFormsChildren
        /// <summary>
        /// Zavře form.Child zadaných názvu.
        /// </summary>
        /// <param name="parent">Možné zadat this</param>
        /// <param name="formsNameClose">Pole zadaných název formu.</param>
        public static void CloseFormsChildren(Form parent, params string[] formsNameClose)
        {
            // For each requested name, every MDI child of parent whose Name equals it exactly is
            // closed. Names that match no form are ignored.
            foreach (string l in formsNameClose)
            {
                foreach (Form f in parent.MdiChildren)
                    if (f.Name.Equals(l)) f.Close();
            }
        }
        #endregion

        #region EnsureVisibleWithoutRightScrolling
        /// <summary>
        /// Odscroluje neviditelné prvky stromu vlevo.
        /// </summary>
        /// <param name="tree"></param>
        /// <param name="node"></param>
        public static void EnsureVisibleWithoutRightScrolling(TreeView tree, TreeNode node)
        {
            // EnsureVisible runs first, and the horizontal scroll message sent to the tree's
            // handle then acts on the position EnsureVisible left.
            node.EnsureVisible();
            SendMessage(tree.Handle, WM_HSCROLL, new IntPtr(6), IntPtr.Zero);
        }
        #endregion

        #region object

        #region Get_id_sestava
        /// <summary>
        /// Returns ID_SESTAVA for the given C_OPERACE_POR_CISLO row. Ids of 0 or less return 0
        /// without a query. A missing row or NULL value throws, and the cast requires an int
        /// column.
        /// </summary>
        public static int Get_id_sestava(int id_operace_por_cislo)
        {
            if (id_operace_por_cislo <= 0) return 0;

            string sql = "SELECT ID_SESTAVA FROM  C_OPERACE_POR_CISLO WHERE (C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + ")";
            object o = CommandScalar(sql, Con);
            if (o == null || o is DBNull)
                throw new Exception("fce Get_id_sestava (DB.CommandScalar(sql, DB.Con) == null || DB.CommandScalar(sql, DB.Con) is DBNull)");

            return (int)o;
        }

        #endregion

        #region Get_LastFW

        /// <summary>
        /// Returns the PATH of the newest passing test of parametr for serial vyr_c and writes that
        /// test's time into datum. With no match it returns an empty string and leaves datum
        /// unchanged. In XML mode the result files are read; otherwise the database is queried.
        /// </summary>
        public static string Get_LastFW(string vyr_c, string parametr, ref DateTime datum)
        {
            if (IsXML())
            {
                // T_TestListXML lists tests newest first, so the first passing row found belongs
                // to the latest test. ID_VYROBA_TEST holds the result file's path.
                foreach (DataRow test in T_TestListXML(vyr_c).Rows)
                    foreach (DataRow r in T_TestValuesXML(test["ID_VYROBA_TEST"].ToString()).Rows)
                        if ((string)r["PARAMETR"] == parametr && (bool)r["STAV"])
                        {
                            datum = (DateTime)test["DATCAS"];
                            return (string)r["PATH"];
                        }
                return "";
            }
            // TOP(1) with DATCAS DESC keeps only the newest passing row for this serial and
            // parameter.
            string sql =
                "SELECT TOP(1) C_TEST.PATH, C_VYROBA_TEST.DATCAS " +
                "FROM C_TEST INNER JOIN " +
                "C_VYROBA_TEST ON C_TEST.ID_VYROBA_TEST = C_VYROBA_TEST.ID_VYROBA_TEST INNER JOIN " +
                "C_VYR_C ON C_VYROBA_TEST.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                "WHERE (C_VYR_C.VYR_C = N'" + SqlText(vyr_c) + "') AND (C_TEST.PARAMETR = '" + SqlText(parametr) + "') AND (C_TEST.STAV = 1) " +
                "ORDER BY C_VYROBA_TEST.DATCAS DESC";
            DataTable table = GetDataTable(sql, Con);
            if (table.Rows.Count > 0)
                datum = (DateTime)table.Rows[0]["DATCAS"];
            return table.Rows.Count > 0 ? (string)table.Rows[0]["PATH"] : "";
        }
        #endregion

        #region Vysledky XML
        /// <summary>
        /// XML režim (jako T_TestList): testy výrobního čísla ze souborů UlozTest
        /// data\&lt;vyr_c&gt; &lt;yyyy.MM.dd HH_mm_ss&gt; OK|ERR.txt, nejnovější první. ID_VYROBA_TEST je cesta souboru.
        /// </summary>
        public static DataTable T_TestListXML(string vyr_c)
        {
            // Lists the result files of serial vyr_c in the data folder under the startup path.
            // Each file name must split on spaces into exactly four parts: serial, date, time and
            // result. Files with a different part count or an unparsable stamp are skipped. A
            // missing folder gives an empty table that still has the three columns.
            DataTable tab = new DataTable();
            tab.Columns.Add("ID_VYROBA_TEST", typeof(string));
            tab.Columns.Add("STAV", typeof(bool));
            tab.Columns.Add("DATCAS", typeof(DateTime));
            string dir = Application.StartupPath + @"\data\";
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, vyr_c + " *.txt"))
                {
                    string[] s = Path.GetFileNameWithoutExtension(file).Split(' ');
                    DateTime datcas;
                    if (s.Length == 4 && DateTime.TryParseExact(s[1] + " " + s[2], "yyyy.MM.dd HH_mm_ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out datcas))
                        tab.Rows.Add(file, s[3] == "OK", datcas);
                }
            // ToTable copies the sorted view into a new table, so callers can walk Rows newest
            // first.
            tab.DefaultView.Sort = "DATCAS DESC";
            return tab.DefaultView.ToTable();
        }

        /// <summary>
        /// XML režim (jako T_TestValues): řádky souboru výsledku (POR_CISLO|OK|VELICINA|PARAMETR|NAMERENO|...|PATH|POPIS) podle POR_CISLO.
        /// </summary>
        public static DataTable T_TestValuesXML(string id_vyroba_test)
        {
            // Reads every line of the file at the given path and keeps lines with at least nine
            // pipe-separated fields and an integer first field. Example:
            // "3|ERR|U|Vout|4.98|c|h|V|p|x" gives POR_CISLO 3, STAV false, PARAMETR Vout, NAMERENO
            // 4.98 and PATH p. Single-value lines such as a header are skipped.
            DataTable tab = new DataTable();
            tab.Columns.Add("STAV", typeof(bool));
            tab.Columns.Add("POR_CISLO", typeof(int));
            tab.Columns.Add("PARAMETR", typeof(string));
            tab.Columns.Add("NAMERENO", typeof(string));
            tab.Columns.Add("PATH", typeof(string));
            foreach (string line in File.ReadAllLines(id_vyroba_test, Encoding.Default))
            {
                string[] s = line.Split('|');
                int por_cislo;
                if (s.Length >= 9 && int.TryParse(s[0], out por_cislo))
                    tab.Rows.Add(s[1] == "OK", por_cislo, s[3], s[4], s[8]);
            }
            // POR_CISLO is an int column, so the sort is numeric: 2 comes before 10.
            tab.DefaultView.Sort = "POR_CISLO";
            return tab.DefaultView.ToTable();
        }
        #endregion

        #endregion
    }
}
