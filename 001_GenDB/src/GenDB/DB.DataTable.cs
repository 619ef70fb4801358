/*
 * Holds the data helpers of the static DB class: they build SQL text, run it through
 * DB.CommandScalar, DB.GetDataTable and DB.Command on DB.Con, copy rows and columns between
 * DataTables, and judge measured test values against limits. Get_imageIndex_tabTest fills the
 * shared tabTest cache, and Get_test only reads it, so Get_test returns an empty string until the
 * cache has been loaded. The three Stav overloads compare NAMERENO with HODNOTA under the
 * condition in PODMINKA, optionally resolving HODNOTA from another parameter row or an etalon row.
 * PrevodDleJednotky and PrevodDleJednotkyZpet scale values by the unit's first-letter prefix in
 * opposite directions.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Myarray;

namespace GenDB
{
    public static partial class DB
    {
        #region Test
        /// <summary>
        /// Picks the icon for an operation: it returns imageIndexTest when the operation appears
        /// among those with a test procedure, otherwise imageIndexDefault. The cached tabTest is
        /// reloaded when it is null, has no rows, or refresh is true.
        /// </summary>
        public static int Get_imageIndex_tabTest(int id_operace_por_cislo, int id_operace
          , int imageIndexTest, int imageIndexDefault, bool refresh)
        {
            int img = imageIndexDefault;
            // The inner || stops before Rows is read on a null table; the outer | then adds the
            // refresh flag.
            if ((tabTest == null || tabTest.Rows.Count.Equals(0)) | refresh)
            {
                // Only operations whose ID_TEST_PROCEDURA is set are loaded, so any row found
                // later means the operation has a test.
                string sql = @"SELECT ID_OPERACE, ID_OPERACE_POR_CISLO FROM C_OPERACE_POR_CISLO WHERE (NOT (ID_TEST_PROCEDURA IS NULL))ORDER BY ID_SESTAVA";
                tabTest = DB.GetDataTable(sql, DB.Con);
            }
            // Checked again after the possible reload, so a null or empty result leaves the
            // default icon.
            if (tabTest != null && tabTest.Rows.Count > 0)
            {
                // A nonzero id_operace_por_cislo wins; only when it is 0 is id_operace used.
                // Example: (0, 7) gives the filter "ID_OPERACE = 7", while (12, 7) gives
                // "ID_OPERACE_POR_CISLO = 12".
                string filtr = string.Format("{0} = {1}",
                  (!id_operace_por_cislo.Equals(0) ? "ID_OPERACE_POR_CISLO" : "ID_OPERACE"),
                  (!id_operace_por_cislo.Equals(0) ? id_operace_por_cislo.ToString() : id_operace.ToString()));

                // Any matching row, however many, switches to the test icon.
                if (!tabTest.Select(filtr).Length.Equals(0)) img = imageIndexTest;

            }
            return img;
        }
        /// <summary>
        /// Returns the colName values of the cached tabTest as a numeric list such as "3, 5, 9" for
        /// an SQL IN clause. It never loads the cache, and it returns "" rather than
        /// GenWhereString's "0" when the cache is null or empty.
        /// </summary>
        public static string Get_test(string colName)
        {
            string sql = string.Empty;
            if (tabTest != null && !tabTest.Rows.Count.Equals(0))
            {
                sql = DB.GenWhereString(tabTest, colName, true);
            }
            return sql;
        }
        #endregion
        /// <summary>
        /// Doubles every apostrophe so the value can sit inside a quoted SQL or DataTable.Select
        /// literal: O'Brien becomes O''Brien. A null input returns null, which string concatenation
        /// turns into nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Looks up the serial number text for a numeric ID_VYR_C. The unsigned id is written into
        /// the SQL as a plain number.
        /// </summary>
        public static string Get_vyr_c(uint id_vyr_c)
        {
            string sql;
            sql = "SELECT VYR_C FROM C_VYR_C WHERE ID_VYR_C = " + id_vyr_c.ToString();
            object obj;
            obj = DB.CommandScalar(sql, DB.Con);

            DataTable tab;
            tab = DB.GetDataTable(sql, DB.Con);
            // Throws when no row is found or the column is NULL, so callers always get a non-empty
            // lookup or an exception.
            if (obj == null || obj is DBNull) throw new Exception("Tisková sestava zjištování VYR_C dle ID_VYR_C(obj == null || obj is DBNull)");
            return obj.ToString();
        }
        #region Tiskové sestavy IMEI, VYR_C
        /// <summary>
        /// Returns the IMEI stored for a modem's serial number, taken from the first column of the
        /// first result row.
        /// </summary>
        public static string Get_IMEI_By_Modem_VyrC(string vyr_c_modemu)
        {
            string sql;
            sql = @"SELECT i.IMEI FROM IMEI i WHERE i.VYR_C = '" + SqlText(vyr_c_modemu) + @"'";
            return DB.CommandScalar(sql, DB.Con).ToString();
        }
        /// <summary>
        /// Resolves the assembly name by joining the serial number's ID_SESTAVA to C_SESTAVA.
        /// </summary>
        public static string Get_Sestava_By_VyrC(string vyr_c)
        {
            string sql;
            sql = @"SELECT s.SESTAVA FROM C_SESTAVA s JOIN C_VYR_C v ON v.ID_SESTAVA = s.ID_SESTAVA WHERE v.VYR_C = '" + SqlText(vyr_c) + @"'";
            return DB.CommandScalar(sql, DB.Con).ToString();
        }
        /// <summary>
        /// The query selects three columns, but the scalar call keeps only the first column of the
        /// first row, so the result is ZAKAZKA. Rows with a NULL ZAKAZKA are excluded, and the N
        /// prefix makes the literal a Unicode string.
        /// </summary>
        public static string Get_Zakazka_By_VyrC(string vyr_c)
        {
            string sql;
            sql = "SELECT DISTINCT dbo.C_VYR_C.ZAKAZKA, dbo.C_OBJEDNAVKA.OBJEDNAVKA, dbo.C_VYR_C.VYR_C " +
           "FROM dbo.C_VYR_C INNER JOIN " +
                     "dbo.C_OBJEDNAVKA ON dbo.C_VYR_C.ID_OBJEDNAVKA = dbo.C_OBJEDNAVKA.ID_OBJEDNAVKA " +
           "WHERE (dbo.C_VYR_C.VYR_C = N'" + SqlText(vyr_c) + "') AND (dbo.C_VYR_C.ZAKAZKA IS NOT NULL)";
            return DB.CommandScalar(sql, DB.Con).ToString();
        }
        /// <summary>
        /// Returns the ID_VYR_C of a serial number as text, throwing when the number is unknown or
        /// its id is NULL.
        /// </summary>
        public static string Get_id_vyr_c(string vyr_c)
        {
            string sql;
            sql = "SELECT  ID_VYR_C " +
           "FROM C_VYR_C " +
           "WHERE VYR_C = '" + SqlText(vyr_c) + "'";
            object obj;
            obj = DB.CommandScalar(sql, DB.Con);

            DataTable tab;
            tab = DB.GetDataTable(sql, DB.Con);
            if (obj == null || obj is DBNull) throw new Exception("Tisková sestava zjištování ID_VYR_C dle VYR_C(obj == null || obj is DBNull)");
            return obj.ToString();
        }

        /// <summary>
        /// Only a serial number exactly 10 characters long is queried; any other length returns ""
        /// without touching the database. vyr_c must not be null, because Length is read first.
        /// </summary>
        public static string Get_verze_dps(string vyr_c)
        {
            if (vyr_c.Length.Equals(10))
            {
                string sql;
                sql = @"SELECT v.VERZE_DPS FROM C_VYR_C v WHERE v.VYR_C = '" + SqlText(vyr_c) + @"'";
                object obj = DB.CommandScalar(sql, DB.Con);
                // A missing result gives "", and a DBNull also prints as "".
                return (obj != null ? obj.ToString() : "");
            }
            return "";
        }
        #endregion

        #region GetMod
        /// <summary>
        /// Returns the MOD value of the assembly that the serial number belongs to, found through
        /// the C_VYR_C to C_SESTAVA join.
        /// </summary>
        public static string GetMod(string vyr_c)
        {
            string sql;
            sql = "SELECT C_SESTAVA.MOD " +
                      "FROM C_VYR_C INNER JOIN " +
                      "C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                       "WHERE(C_VYR_C.VYR_C = N'" + SqlText(vyr_c) + "')";
            return DB.CommandScalar(sql, DB.Con).ToString();
        }
        #endregion

        /// <summary>
        /// Only builds the SQL text for the order id; the caller runs it.
        /// </summary>
        public static string GetIdObjednavka(string objednavka)
        {
            return "SELECT ID_OBJEDNAVKA " +
                   "FROM C_OBJEDNAVKA " +
                   "WHERE OBJEDNAVKA = '" + SqlText(objednavka) + "'";
        }

        /// <summary>
        /// Změna POR_CISLA v tab. table na nový por. číslo přičtením prírustek
        /// </summary>
        /// <param name="form"></param>
        /// <param name="nameIdFiltr">Název foreign klice na master tabulku</param>
        /// <param name="grid"></param>
        /// <param name="prirustek">Hodnota z nově přiděleného POR_CISLA</param>
        /// <param name="table"></param>
        /// <param name="fce"></param>
        public static void ZmenaPOR_CISLA(Form form, string nameIdFiltr, DataGridView grid, int prirustek
          , string table, RefreshGrid fce)
        {
            // Swaps the POR_CISLO of the selected row with the row at por_cislo + prirustek that
            // shares the same master key. Example: prirustek -1 on the row ID 10 with POR_CISLO 4
            // finds the row ID 12 with POR_CISLO 3, then sets ID 10 to 3 and ID 12 to 4.
            // Afterwards it refreshes the grid and reselects ID 10. Every failure ends in the
            // error message box below.
            try
            {
                // With no current row or no master-key column the method does nothing and shows no
                // message.
                if (grid.CurrentRow == null || string.IsNullOrEmpty(nameIdFiltr)) return;
                grid.Focus();
                // Reads from SelectedRows[0], so a row must be selected. The cells must hold int
                // values for the casts to succeed.
                int por_cislo = (int)grid.SelectedRows[0].Cells["POR_CISLO"].Value;
                int newPor_cislo = por_cislo + prirustek;
                // The key column name is "ID" plus the table name with its leading 'C' characters
                // removed: C_OPERACE gives ID_OPERACE.
                int id = (int)grid.SelectedRows[0].Cells["ID" + table.TrimStart(new char[] { 'C' })].Value;
                int idfiltr = (int)grid.SelectedRows[0].Cells[nameIdFiltr].Value;
                Int32 newId = 0;
                // Finds the neighbour that holds the target position, limited to the same master
                // row. Moving the first row up or the last row down finds nothing, and the method
                // stops with an exception.
                string sql = "SELECT ID" + table.TrimStart(new char[] { 'C' }) + " FROM " + table +
                    " WHERE (" + nameIdFiltr + " = " + idfiltr.ToString() +
                    " AND POR_CISLO = " + newPor_cislo.ToString() + ")";
                object o = DB.CommandScalar(sql, DB.Con);
                if (o == null || o is DBNull) throw new Exception("Nepodařilo se získat newId v tabulce " + table);
                newId = Convert.ToInt32(o.ToString());

                // Both UPDATE statements go in one batch, and each one matches a single row by its
                // key.
                sql = "UPDATE " + table + " SET POR_CISLO = " + newPor_cislo.ToString() +
                " WHERE (ID" + table.TrimStart(new char[] { 'C' }) + " = " + id.ToString() + ");";
                sql = sql + "UPDATE " + table + " SET POR_CISLO = " + por_cislo.ToString() +
                " WHERE (ID" + table.TrimStart(new char[] { 'C' }) + " = " + newId.ToString() + ");";
                // Anything other than 2 affected rows is treated as a failed swap.
                if (DB.Command(sql, DB.Con) != 2) throw new Exception("Nepodařilo se přepsat POR_CISLO v tabulce " + table);

                // fce must reload the grid for this table and master id before the moved row can
                // be found again by its key.
                fce(table, idfiltr);
                if (!FindVDataGridView(form, grid, "ID" + table.TrimStart(new char[] { 'C' }), id))
                    throw new Exception("Nepodařilo se zobrazit řádek v DataGridView");

            }
            catch (Exception exc)
            {
                // Errors are only shown to the user and are not rethrown, so the caller cannot
                // tell success from failure.
                MessageBox.Show(exc.Message, "Chyba změny POR_CISLA řádku v tab. (" + table + ")"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Builds an empty table named tableName with an int column "ID" + tableName, plus one bool
        /// column for each name in boolCols that also appears in defCols. defCols "*" accepts every
        /// name. If either list is null or empty, only the ID column is created. Example: boolCols
        /// "A,B,C" with defCols "a,c" adds A and C.
        /// </summary>
        public static DataTable GenDataTable(string tableName, string boolCols, string defCols)
        {
            DataTable tab = new DataTable(tableName);
            // Binary remoting format makes the table serialize in binary form instead of XML.
            tab.RemotingFormat = SerializationFormat.Binary;
            tab.Columns.Add("ID" + tableName, typeof(int));
            if (boolCols == null || boolCols.Length == 0 || defCols == null || defCols.Length == 0) return tab;
            string[] seznamBool = boolCols.Split(',');
            string[] seznamDef = defCols.ToUpper().Split(',');
            foreach (string sl in seznamBool)
            {
                if (defCols != "*")
                {
                    int i;
                    // Case-insensitive linear search: i ends equal to the list length when nothing
                    // matched. Spaces are not trimmed, so in "a, b" the second name is " B" and
                    // will not match "B".
                    for (i = 0; i < seznamDef.Length && sl.ToUpper() != seznamDef[i]; i++) ;
                    if (i.Equals(seznamDef.Length)) continue;
                }
                tab.Columns.Add(sl, typeof(bool));
            }
            return tab;
        }
        /// <summary>
        /// Appends the rows of dtSrc, or only those matching the filtr expression, to dtDst.
        /// Missing columns are created first. Merging a table into itself returns at once.
        /// BeginLoadData and EndLoadData suspend notifications, index upkeep and constraint checks
        /// while the rows are added.
        /// </summary>
        public static void Merge(DataTable dtDst, DataTable dtSrc, string filtr)
        {
            if (dtDst == dtSrc) return;
            dtDst.BeginLoadData();
            int[] cols = DB.SyncDBCols(dtDst, dtSrc);
            if (filtr == null)
            {
                foreach (DataRow src in dtSrc.Rows)
                {
                    DataRow row = dtDst.NewRow();
                    // cols[i] is the destination ordinal of source column i, so values land by
                    // column name even when the two tables order their columns differently.
                    for (int i = 0; i < cols.Length; i++) row[cols[i]] = src[i];
                    dtDst.Rows.Add(row);
                }
            }
            else
            {
                DataRow[] rows = dtSrc.Select(filtr);
                foreach (DataRow src in rows)
                {
                    DataRow row = dtDst.NewRow();
                    for (int i = 0; i < cols.Length; i++) row[cols[i]] = src[i];
                    dtDst.Rows.Add(row);
                }
            }
            dtDst.EndLoadData();
        }
        /// <summary>
        /// Copies every row, with no filter.
        /// </summary>
        public static void Merge(DataTable dtDst, DataTable dtSrc)
        {
            Merge(dtDst, dtSrc, null);
        }
        /// <summary>
        /// Copies the given rows into dtDst. The column map comes from the first row's table, so
        /// all rows must share that table's layout. An empty array or a destination equal to that
        /// table returns immediately. Without BeginLoadData, each added row is checked at once.
        /// </summary>
        public static void Merge(DataTable dtDst, DataRow[] rowsSrc)
        {
            if (rowsSrc.Length == 0) return;
            if (dtDst == rowsSrc[0].Table) return;
            int[] cols = DB.SyncDBCols(dtDst, rowsSrc[0].Table);
            foreach (DataRow src in rowsSrc)
            {
                DataRow row = dtDst.NewRow();
                for (int i = 0; i < cols.Length; i++) row[cols[i]] = src[i];
                dtDst.Rows.Add(row);
            }
        }
        /// <summary>
        /// Adds to dtDst each source column it lacks, copying the type and default value, and
        /// returns the source-to-destination ordinal map. Example: source [A, B] and destination
        /// [ID, B] adds A at ordinal 2 and returns [2, 1]. Existing columns keep their own type.
        /// </summary>
        public static int[] SyncDBCols(DataTable dtDst, DataTable dtSrc)
        {
            int[] cols = new int[dtSrc.Columns.Count];
            for (int i = 0; i < dtSrc.Columns.Count; i++)
            {
                DataColumn itemCol = dtSrc.Columns[i];
                if (!dtDst.Columns.Contains(itemCol.ColumnName))
                    dtDst.Columns.Add(itemCol.ColumnName, itemCol.DataType).DefaultValue = itemCol.DefaultValue;
                cols[i] = dtDst.Columns[itemCol.ColumnName].Ordinal;
            }
            return cols;
        }
        /// <summary>
        /// Zruseni sloupcu minimální sada F0005, S0001, S0007, S0008
        /// </summary>
        /// <param name="dt"></param>
        public static void ZrusSloupce(DataTable dt, string seznam, string nechat)
        {
            // When nechat is given it overrides seznam: every column whose name, or whose
            // "Table.Column" form, is missing from nechat gets removed. Names are matched in lower
            // case with spaces removed and commas on both sides, so "id" does not match a column
            // "idx". When nechat is null, seznam must be a non-null comma list.
            if (nechat != null)
            {
                seznam = string.Empty;
                nechat = nechat.ToLower().Replace(" ", string.Empty);
                nechat = ("," + nechat + ",");
                // Names are only collected here and removed after the loop, because removing
                // columns while enumerating the collection would break the foreach.
                foreach (DataColumn r in dt.Columns)
                    if (nechat.IndexOf("," + r.ColumnName.ToLower() + ",") == -1)
                        if (nechat.IndexOf(string.Format(",{0}.{1},", dt.TableName, r.ColumnName).ToLower()) == -1)
                            seznam += r.ColumnName + ",";
                // Drops the trailing comma. An empty result leaves a single empty entry.
                seznam = seznam.Trim(',');
            }
            string[] seznamZrus = seznam.Split(',');
            // Names that match no column are skipped.
            foreach (string sl in seznamZrus) if (dt.Columns.Contains(sl)) dt.Columns.Remove(sl);
        }

        /// <summary>
        /// Joins the non-empty colName values into an IN list: numbers as "1, 2", text as "'a',
        /// 'b'". With cislo true an empty result becomes "0"; text yields "''". Example: text rows
        /// "a", "", "b" build a', 'b', ', which the trim cuts to a', 'b and the outer quotes
        /// finish.
        /// </summary>
        public static string GenWhereString(DataTable tab, string colName, bool cislo)
        {
            string sql = string.Empty;
            if (tab != null)
            {
                string oddelovac = "', '";
                if (cislo) oddelovac = ", ";
                foreach (DataRow row in tab.Rows)
                {
                    if (!string.IsNullOrEmpty(row[colName].ToString()))
                        sql = sql + row[colName] + oddelovac;
                }
                // TrimEnd removes any trailing mix of the separator's characters (comma, space,
                // apostrophe), not the exact separator string, so such characters at the end of
                // the last value are cut as well.
                sql = sql.TrimEnd(oddelovac.ToCharArray());
            }
            if (!cislo) sql = "'" + sql + "'";
            if (sql.Trim() == string.Empty && cislo) sql = "0";
            return sql;
        }
        /// <summary>
        /// Plní tabulku z gridu, včetně hlaviček z HeaderText
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="nameTab"></param>
        /// <returns></returns>
        public static DataTable GetDataTable(DataGridView grid, string nameTab)
        {
            // The grid must have at least one row, because the columns are taken from the cells of
            // Rows[0].
            if (grid == null) return null;
            DataTable tab = new DataTable(nameTab);
            foreach (DataGridViewCell c in grid.Rows[0].Cells)
            {
                if (!c.OwningColumn.Visible.Equals(false))
                {
                    // Header texts become column names, so the visible headers must be unique. The
                    // columns are string typed.
                    DataColumn dc = new DataColumn(c.OwningColumn.HeaderText);
                    tab.Columns.Add(dc);
                }
            }
            foreach (DataGridViewRow row in grid.Rows)
            {
                int i = 0;
                DataRow r = tab.NewRow();
                foreach (DataGridViewCell c in row.Cells)
                    if (!c.OwningColumn.Visible.Equals(false))
                    {
                        // Stores the displayed text. i counts only visible cells, so each value
                        // lines up with the column created from the same header.
                        r[i] = string.Format("{0}", c.FormattedValue);
                        i++;
                    }
                tab.Rows.Add(r);
            }
            return tab;
        }

        /// <summary>
        /// Tests one result row in this order. An empty PODMINKA passes any non-empty NAMERENO. "="
        /// on two non-numeric values compares the text. "in" passes when NAMERENO appears in the
        /// comma- or space-separated HODNOTA list. Otherwise, for two numeric values, the
        /// comparison operator decides. Unknown conditions and mixed numeric and text values give
        /// false. Example: NAMERENO "3.2", PODMINKA "&lt;=", HODNOTA "5" gives true.
        /// </summary>
        public static bool Stav(DataRow rowTable)
        {
            // Výsledek testu v tabulce
            bool result = false;
            object namereno = rowTable["NAMERENO"];
            object hodnota = rowTable["HODNOTA"];
            object podminka = rowTable["PODMINKA"];
            if ((podminka.ToString() == string.Empty) && (namereno.ToString() != string.Empty))
            {
                return result = true;
            }
            if ((podminka.ToString() == "=") && !IsNumeric(namereno.ToString()) && !IsNumeric(hodnota.ToString()))
                if (namereno.ToString() == hodnota.ToString()) return result = true;

            if ((podminka.ToString() == "in"))
            {
                string[] hodnotaValues = hodnota.ToString().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (hodnotaValues.Any(t => t.Trim() == namereno.ToString()))
                    return true;
            }

            if (IsNumeric(namereno.ToString()) && IsNumeric(hodnota.ToString()))
            {
                switch (podminka.ToString())
                {
                    case "<":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) < Convert.ToDouble(hodnota));
                        break;
                    case "<=":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) <= Convert.ToDouble(hodnota));
                        break;
                    case ">":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) > Convert.ToDouble(hodnota));
                        break;
                    case ">=":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) >= Convert.ToDouble(hodnota));
                        break;
                    case "=":
                        // Even in the numeric branch, "=" and "<>" compare text, so "1.0" and "1"
                        // count as different.
                        result = Convert.ToBoolean(namereno.ToString() == hodnota.ToString());
                        break;
                    case "<>":
                        result = Convert.ToBoolean(namereno.ToString() != hodnota.ToString());
                        break;
                }
            }
            return result;
        }
        public static bool Stav(DataTable tab, DataRow rowTable)
        {
            // Výsledek testu v tabulce
            bool result = false;
            string namereno = rowTable["NAMERENO"].ToString();
            string hodnota = rowTable["HODNOTA"].ToString();
            // Numeric or empty HODNOTA values are not looked up, so plain limits stay as they are.
            DataRow r = FindDataRowDlePARAMETRU(tab, hodnota);
            if (r != null)
                if (!string.IsNullOrEmpty(r["NAMERENO"].ToString())) hodnota = r["NAMERENO"].ToString();
            string podminka = rowTable["PODMINKA"].ToString();
            if ((podminka == string.Empty) && (namereno != string.Empty))
            {
                return true;
            }
            if ((podminka == "=") && !IsNumericEng(namereno) && !IsNumericEng(hodnota))
                if (namereno == hodnota) return true;

            if ((podminka == "in"))
            {
                string[] hodnotaValues = hodnota.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (hodnotaValues.Any(t => t.Trim() == namereno))
                    return true;
            }

            if (IsNumericEng(namereno) && IsNumericEng(hodnota))
            {
                switch (podminka.ToString())
                {
                    case "<":
                        result = Convert.ToBoolean(MyArray.ToDoubleEng(namereno) < MyArray.ToDoubleEng(hodnota));
                        break;
                    case "<=":
                        result = Convert.ToBoolean(MyArray.ToDoubleEng(namereno) <= MyArray.ToDoubleEng(hodnota));
                        break;
                    case ">":
                        result = Convert.ToBoolean(MyArray.ToDoubleEng(namereno) > MyArray.ToDoubleEng(hodnota));
                        break;
                    case ">=":
                        result = Convert.ToBoolean(MyArray.ToDoubleEng(namereno) >= MyArray.ToDoubleEng(hodnota));
                        break;
                    case "=":
                        // Unlike the first overload, "=" and "<>" compare the parsed numbers here,
                        // so "1.0" equals "1".
                        result = Convert.ToBoolean(MyArray.ToDoubleEng(namereno) == MyArray.ToDoubleEng(hodnota));
                        break;
                    case "<>":
                        result = Convert.ToBoolean(!(MyArray.ToDoubleEng(namereno) == MyArray.ToDoubleEng(hodnota)));
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Adds tolerance checks around an etalon measurement to the rules of the other overloads.
        /// "+-" accepts etalon ± HODNOTA, and "+-%" accepts etalon ± HODNOTA percent of the etalon.
        /// Both fail when the etalon row is null or its NAMERENO is not numeric.
        /// </summary>
        public static bool Stav(DataTable tab, DataRow row, DataRow rowEtalon)
        {
            // Výsledek testu v tabulce
            bool result = false;
            object objEtalon = null;
            object hodnota = null;
            object namereno = row["NAMERENO"];
            // objEtalon acts only as a flag that a numeric etalon value exists; the tolerance
            // cases read the value again from rowEtalon.
            if (rowEtalon != null && IsNumeric(rowEtalon["NAMERENO"].ToString()))
                objEtalon = rowEtalon["NAMERENO"];
            hodnota = row["HODNOTA"];
            DataRow r = FindDataRowDlePARAMETRU(tab, hodnota.ToString());
            // A referenced parameter's measurement can replace HODNOTA here too, and it then
            // serves as the tolerance.
            if (r != null)
                if (!string.IsNullOrEmpty(r["NAMERENO"].ToString())) hodnota = r["NAMERENO"];
            object podminka = row["PODMINKA"];
            if ((podminka.ToString() == string.Empty) && (namereno.ToString() != string.Empty))
            {
                return result = true;
            }
            if ((podminka.ToString() == "=") && !IsNumeric(namereno.ToString()) && !IsNumeric(hodnota.ToString()))
                if (namereno.ToString() == hodnota.ToString()) return result = true;

            if ((podminka.ToString() == "in"))
            {
                string[] hodnotaValues = hodnota.ToString().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (hodnotaValues.Any(t => t.Trim() == namereno.ToString()))
                    return true;
            }

            if (IsNumeric(namereno.ToString()) && IsNumeric(hodnota.ToString()))
            {
                switch (podminka.ToString())
                {
                    case "<":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) < Convert.ToDouble(hodnota));
                        break;
                    case "<=":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) <= Convert.ToDouble(hodnota));
                        break;
                    case ">":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) > Convert.ToDouble(hodnota));
                        break;
                    case ">=":
                        result = Convert.ToBoolean(Convert.ToDouble(namereno) >= Convert.ToDouble(hodnota));
                        break;
                    case "=":
                        result = Convert.ToBoolean(namereno.ToString() == hodnota.ToString());
                        break;
                    case "<>":
                        result = Convert.ToBoolean(namereno.ToString() != hodnota.ToString());
                        break;
                    case "+-":
                        if (objEtalon != null)
                        {
                            double et = Convert.ToDouble(rowEtalon["NAMERENO"].ToString());
                            double tol = Convert.ToDouble(hodnota);
                            double mv = Convert.ToDouble(namereno);
                            // Example: etalon 10 and tolerance 0.5 give the range [9.5, 10.5]; a
                            // measurement of 10.3 passes, and the bounds themselves count as
                            // inside.
                            double dod = et - tol;
                            double hor = et + tol;
                            result = Convert.ToBoolean(mv >= dod && mv <= hor);
                        }
                        break;
                    case "+-%":
                        if (objEtalon != null)
                        {
                            double et = Convert.ToDouble(rowEtalon["NAMERENO"].ToString());
                            double tol = Convert.ToDouble(hodnota);
                            double mv = Convert.ToDouble(namereno);
                            double dod;
                            double hor;
                            // Abs keeps the band valid for negative etalons. Etalon 200 with 5 %
                            // gives 10, so [190, 210]. Etalon -200 also gives 10, so [-210, -190].
                            double tolAbs = Math.Abs((et / 100) * tol);
                            dod = et - tolAbs;
                            hor = et + tolAbs;
                            result = Convert.ToBoolean(mv >= dod && mv <= hor);
                        }
                        break;
                    case "in":
                        string[] hodnotaValues = hodnota.ToString().Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        result = hodnotaValues.Any(t => t.Trim() == namereno.ToString());
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts a base-unit value to the unit's prefix and formats it with up to pocetMist
        /// decimals. Empty or non-numeric input is returned unchanged. jednotka must not be null.
        /// </summary>
        public static string PrevodDleJednotky(string namereno, string jednotka, int pocetMist)
        {
            string namerenoJednotka = namereno;
            if (namerenoJednotka != string.Empty && IsNumeric(namerenoJednotka))
            {
                string format = "0";
                if (pocetMist > 0)
                {
                    // "#" places are optional, so pocetMist 2 gives "0.##". 1.5 prints as "1.5",
                    // 1.2345 as "1.23", and 0 decimals round to a whole number.
                    format = "0.";
                    for (int i = 0; i < pocetMist; i++) format += "#";
                }
                if (jednotka == string.Empty)
                    namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno)).ToString(format);
                else
                {
                    // Only the first character is read, and it is case-sensitive: "M" is mega, "m"
                    // is milli. Example: 0.0125 with "mA" becomes 12.5, while 1234.5 with "kV" and
                    // 2 places becomes "1.23". Other first letters, such as the V in "V", only
                    // format the value.
                    switch (jednotka.Substring(0, 1))
                    {
                        case "k":
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno) / 1000).ToString(format);
                            break;
                        case "M":
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno) / (1000 * 1000)).ToString(format);
                            break;
                        case "m":
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno) * 1000).ToString(format);
                            break;
                        case "u":
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno) * (1000 * 1000)).ToString(format);
                            break;
                        case "n":
                            // 1000 * 1000 * 1000 is 1e9, which still fits in an int before the
                            // double multiply.
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno) * (1000 * 1000 * 1000)).ToString(format);
                            break;
                        default:
                            namerenoJednotka = Convert.ToDouble(Convert.ToDouble(namereno)).ToString(format);
                            break;
                    }
                }
            }
            return namerenoJednotka;
        }

        public static double PrevodDleJednotkyZpet(string namereno, string jednotka)
        {
            double namerenoJednotka = 0;
            // The appended space lets Substring(0, 1) work for an empty or null unit, which then
            // falls to the default case.
            jednotka = jednotka + " ";
            switch (jednotka.Substring(0, 1))
            {
                case "k":
                    namerenoJednotka = Convert.ToDouble(namereno) * 1000;
                    break;
                case "M":
                    namerenoJednotka = Convert.ToDouble(namereno) * (1000 * 1000);
                    break;
                case "m":
                    namerenoJednotka = Convert.ToDouble(namereno) / 1000;
                    break;
                case "u":
                    namerenoJednotka = Convert.ToDouble(namereno) / (1000 * 1000);
                    break;
                case "n":
                    namerenoJednotka = Convert.ToDouble(namereno) / (1000 * 1000 * 1000);
                    break;
                default:
                    namerenoJednotka = Convert.ToDouble(namereno);
                    break;
            }
            return namerenoJednotka;
        }

        /// <summary>
        /// Returns the first row whose PARAMETR equals the given name, or null. Empty or numeric
        /// names are never searched, so numeric limits always stay as literals in the Stav
        /// overloads.
        /// </summary>
        public static DataRow FindDataRowDlePARAMETRU(DataTable tab, string parametr)
        {
            if (!string.IsNullOrEmpty(parametr) && !IsNumeric(parametr))
            {
                // Select literals use the same doubled-apostrophe escaping that SqlText produces.
                DataRow[] result = tab.Select(string.Format("PARAMETR = '{0}'", SqlText(parametr)), string.Empty);
                if (result.Length > 0) return result[0];
            }
            return null;
        }
        public static DataRow FindDataRowDlePOR_CISLA(DataTable tab, int por_cislo)
        {
            // Sets POR_CISLO as the primary key on every call, and the key stays on the table
            // afterwards. This needs unique, non-null POR_CISLO values. Find returns null when no
            // row matches.
            tab.PrimaryKey = new DataColumn[] { tab.Columns["POR_CISLO"] };
            return tab.Rows.Find(por_cislo);
        }
        /// <summary>
        /// Hledání testu na soupisce C_OPERACE_POR_CISLO dle ID_OP_POR_CIS
        /// </summary>
        /// <param name="id_op_por_cis"></param>
        /// <returns></returns>
        public static int GetCountOpPorCis(int id_op_por_cis)
        {
            // Counts the test records with a recorded CAS_TEST for one operation position. The id
            // is written as a quoted literal, and SQL Server converts it for the comparison. COUNT
            // returns an int, which the cast relies on.
            string sqlCount = "SELECT COUNT(ID_VYR_C)\r\n                        FROM C_VYROBA_TEST\r\n                        RIGHT JOIN C_OPERACE_POR_CISLO \r\n                        ON C_VYROBA_TEST.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO\r\n                        WHERE CAS_TEST IS NOT NULL AND C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO='" + id_op_por_cis.ToString() + "'";
            return (int)DB.CommandScalar(sqlCount, DB.Con);
        }
        /// <summary>
        /// Zjištění jestli je VYR_C modem
        /// </summary>
        /// <param name="vyr_c"></param>
        /// <returns></returns>
        public static bool IsModem(string vyr_c)
        {
            // A serial number counts as a modem when at least one IMEI row carries it.
            string sqlImei = "SELECT * FROM IMEI WHERE VYR_C = '" + SqlText(vyr_c) + "'";
            DataTable tabImei = DB.GetDataTable(sqlImei, DB.Con);
            return (tabImei != null && !tabImei.Rows.Count.Equals(0)) ? true : false;
        }
        /// <summary>
        /// Navigace z Grafu ze sestavy
        /// </summary>
        /// <param name="objednavka"></param>
        /// <returns></returns>
        public static string Navigator1_Graf_Click_Sestavy(string objednavka)
        {
            // Returns, without running it, SQL listing each distinct assembly used by the order's
            // serial numbers. sqlSestava supplies the extra columns and must end with whitespace,
            // because FROM follows it directly.
            string sql = "SELECT C_SESTAVA.ID_SESTAVA, " + sqlSestava +
            "FROM (SELECT C_VYR_C.ID_SESTAVA FROM C_VYR_C INNER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA WHERE (C_OBJEDNAVKA.OBJEDNAVKA = '" + SqlText(objednavka) + "') GROUP BY C_VYR_C.ID_SESTAVA) AS SESTAVY INNER JOIN C_SESTAVA ON SESTAVY.ID_SESTAVA = C_SESTAVA.ID_SESTAVA ORDER BY C_SESTAVA.ID_SESTAVA";
            return sql;
        }
        /// <summary>
        /// Navigace z Grafu z objednávky
        /// </summary>
        /// <param name="objednavka"></param>
        /// <returns></returns>
        public static string Navigator1_Graf_Click_Objednavky(string objednavka)
        {
            // Returns, without running it, SQL for the order's progress chart. It lists one row
            // per operation position of every assembly used in the order. MAX_POCET is that
            // assembly's number of serial numbers in the order. POCET counts the C_VYROBA records
            // with STAV = 1 at that position, and the LEFT JOIN with ISNULL makes positions
            // without any such record show 0.
            string sql = "SELECT C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_POR_CISLO.POR_CISLO, " + sqlOperace +
                ", ISNULL(POCET.POCET, 0) AS POCET, SESTAVY.MAX_POCET FROM C_OPERACE_POR_CISLO INNER JOIN "
            + @"(SELECT C_VYR_C_1.ID_SESTAVA, " +
                 @"COUNT(*) AS MAX_POCET " +
                 @"FROM C_VYR_C AS C_VYR_C_1 INNER JOIN " +
                        @"C_OBJEDNAVKA ON " +
               @"C_VYR_C_1.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                 @"WHERE (C_OBJEDNAVKA.OBJEDNAVKA = '" + SqlText(objednavka) + "') " +
               @"GROUP BY C_VYR_C_1.ID_SESTAVA) AS SESTAVY " +
               @"ON C_OPERACE_POR_CISLO.ID_SESTAVA = SESTAVY.ID_SESTAVA " +
               @"INNER JOIN C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE " +
               @"LEFT OUTER JOIN (SELECT C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO, COUNT(*) AS POCET, C_VYROBA.STAV " +
                @"FROM C_VYROBA INNER JOIN " +
                        @"C_VYR_C AS C_VYR_C_1 ON C_VYROBA.ID_VYR_C = C_VYR_C_1.ID_VYR_C INNER JOIN " +
                @"C_OPERACE_POR_CISLO AS C_OPERACE_POR_CISLO_1 ON C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO INNER JOIN " +
                        @"C_OBJEDNAVKA ON C_VYR_C_1.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                @"WHERE (C_OBJEDNAVKA.OBJEDNAVKA = '" + SqlText(objednavka) + "') " +
               @"GROUP BY C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO, C_VYROBA.STAV HAVING (C_VYROBA.STAV = 1)) AS POCET " + 
               @"ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = POCET.ID_OPERACE_POR_CISLO " +
                @"ORDER BY C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_POR_CISLO.POR_CISLO";
            return sql;
        }

        public static string Navigator1_Graf_Click_Objednavky2(string objednavka)
        {
            // Builds the same query as Navigator1_Graf_Click_Objednavky with the same columns,
            // filter and order. Only the table aliases inside the subqueries and some whitespace
            // differ.
            string sql = "SELECT C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_POR_CISLO.POR_CISLO, " + sqlOperace +
                ", ISNULL(POCET.POCET, 0) AS POCET, SESTAVY.MAX_POCET FROM C_OPERACE_POR_CISLO INNER JOIN " 
+ @"(SELECT C_VYR_C.ID_SESTAVA, " +
                @"COUNT(*) AS MAX_POCET " +
                @"FROM C_VYR_C INNER JOIN " +
                        @"C_OBJEDNAVKA ON " +
               @"C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA WHERE        (C_OBJEDNAVKA.OBJEDNAVKA = '" + SqlText(objednavka) + "') " +
               @"GROUP BY C_VYR_C.ID_SESTAVA) AS SESTAVY " +
               @"ON C_OPERACE_POR_CISLO.ID_SESTAVA = SESTAVY.ID_SESTAVA " +
               @"INNER JOIN C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE " +
               @"LEFT OUTER JOIN (SELECT C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO, COUNT(*) AS POCET, C_VYROBA.STAV " +
                @"FROM C_VYROBA INNER JOIN " +
                        @"C_VYR_C AS C_VYR_C_1 ON C_VYROBA.ID_VYR_C = C_VYR_C_1.ID_VYR_C INNER JOIN " +
                @"C_OPERACE_POR_CISLO AS C_OPERACE_POR_CISLO_1 ON C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO INNER JOIN " +
                        @"C_OBJEDNAVKA AS C_OBJEDNAVKA_1 ON C_VYR_C_1.ID_OBJEDNAVKA = C_OBJEDNAVKA_1.ID_OBJEDNAVKA " +
                @"WHERE (C_OBJEDNAVKA_1.OBJEDNAVKA = '" + SqlText(objednavka) + "') " +
               @"GROUP BY C_OPERACE_POR_CISLO_1.ID_OPERACE_POR_CISLO, C_VYROBA.STAV HAVING (C_VYROBA.STAV = 1)) AS POCET " +
               @"ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = POCET.ID_OPERACE_POR_CISLO " +
               @"ORDER BY C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_POR_CISLO.POR_CISLO";
            return sql;
        }
    }


}
