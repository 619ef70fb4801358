/*
 * Builds the text of SQL Server queries for tree views, combo boxes, grids and print and label
 * output; each public method only returns a string and never opens a connection, so the caller
 * runs it. Values reach the SQL along four paths: int and uint parameters are formatted straight
 * in, numeric ids given as strings go through SqlInt or SqlIntList, free text goes through
 * EscapeSql inside single quotes, and table or view names go through SqlName. Select lists reuse
 * the static fragments DB.sqlSestava, DB.sqlOperace and DB.sqlSestava1, and one query reads
 * DB.id_sestava2, so those must be set before the builders run. Methods that switch on a selector
 * string return an empty string for any selector they do not handle.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace GenDB
{
    public static partial class DB
    {
        /// <summary>
        /// Doubles each single quote so the text stays inside one T-SQL string literal, e.g. O'Neil
        /// becomes O''Neil. A null input returns null, which concatenates as nothing. The % and _
        /// characters pass through unchanged, so inside a LIKE they still act as wildcards.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// Parses with NumberStyles.Integer, which allows surrounding whitespace and a leading
        /// sign, then reformats invariantly, so only digits and an optional minus reach the SQL: "
        /// +042 " becomes "42". Non-numeric text throws FormatException, a value outside the long
        /// range throws OverflowException, and null throws ArgumentNullException. The query is
        /// never built in those cases.
        /// </summary>
        private static string SqlInt(string value)
        {
            return long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Validates a comma-separated id list item by item for use inside IN (...). "3, 7,12"
        /// becomes "3,7,12". An empty string, or a trailing comma as in "1,2,", produces an empty
        /// part, and SqlInt throws on it.
        /// </summary>
        private static string SqlIntList(string values)
        {
            string[] parts = values.Split(',');
            for (int i = 0; i < parts.Length; i++)
                parts[i] = SqlInt(parts[i]);
            return string.Join(",", parts);
        }
        /// <summary>
        /// Quotes every dot-separated part of a possibly qualified object name. A part already in
        /// brackets is unwrapped first, and its doubled ]] is undone, so it is not quoted twice.
        /// Then any ] is doubled and the part is rewrapped: "dbo.[A]]B]" gives "[dbo].[A]]B]", and
        /// "x]y" gives "[x]]y]".
        /// </summary>
        private static string SqlName(string name)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string p = parts[i].Trim();
                if (p.Length >= 2 && p.StartsWith("[") && p.EndsWith("]"))
                    p = p.Substring(1, p.Length - 2).Replace("]]", "]");
                parts[i] = "[" + p.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }
        /// <summary>
        /// The order id arrives as text and must parse as an integer. SQL Server accepts ORDER BY
        /// inside a derived table only together with TOP, which is why the subquery carries TOP 100
        /// PERCENT. The outer ORDER BY alone fixes the row order, grouping rows by order and
        /// assembly and listing operations by POR_CISLO from highest to lowest.
        /// </summary>
        public static string FP_NactiStromOS(string aktual_node_name)
        {
            {
                string s = "SELECT OBJEDNAVKY.OBJEDNAVKA, C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava + ", " + 
                    DB.sqlOperace +", C_OPERACE_PODSEST.ID_PODSEST," + 
                    " C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE.ID_OPERACE FROM C_OPERACE " +
                    "INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE.ID_OPERACE = C_OPERACE_POR_CISLO.ID_OPERACE RIGHT OUTER JOIN C_SESTAVA ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA INNER JOIN (SELECT DISTINCT TOP 100 PERCENT" +
                    " C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.ID_SESTAVA FROM C_VYR_C INNER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA WHERE (C_OBJEDNAVKA.ID_OBJEDNAVKA = " +
                    SqlInt(aktual_node_name) + ") ORDER BY C_VYR_C.ID_SESTAVA DESC) AS OBJEDNAVKY" +
                    " ON C_OPERACE_POR_CISLO.ID_SESTAVA = OBJEDNAVKY.ID_SESTAVA" +
                    " LEFT OUTER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO" +
                    " ORDER BY OBJEDNAVKY.OBJEDNAVKA, C_SESTAVA.ID_SESTAVA, C_SESTAVA.SESTAVA, C_SESTAVA.KOD_PELMELIO, C_SESTAVA.VYKR_C, C_SESTAVA.MOD, C_OPERACE_POR_CISLO.POR_CISLO DESC";
                return s;
            }
            
        }
        /// <summary>
        /// An id_podsest of 0 drops the WHERE and returns every assembly; any other value filters
        /// on C_SESTAVA.ID_SESTAVA, e.g. 15 adds "WHERE (C_SESTAVA.ID_SESTAVA = 15) ". The trailing
        /// space in that piece keeps it apart from ORDER BY. The RIGHT OUTER JOIN keeps assemblies
        /// that have no operation rows.
        /// </summary>
        public static string FP_NewNodOS(int id_podsest)
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava  + ", " +
                        DB.sqlOperace + ", C_OPERACE_PODSEST.ID_PODSEST," +
                        " C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE.ID_OPERACE" +
                        " FROM  C_OPERACE INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE.ID_OPERACE = C_OPERACE_POR_CISLO.ID_OPERACE RIGHT OUTER JOIN C_SESTAVA" +
                        " ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                        " LEFT OUTER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO " +
                        (id_podsest == 0 ? "" : "WHERE (C_SESTAVA.ID_SESTAVA = " + id_podsest.ToString() + ") ") +
                        "ORDER BY C_SESTAVA.ID_SESTAVA, C_SESTAVA.SESTAVA, C_SESTAVA.VYKR_C, C_OPERACE_POR_CISLO.POR_CISLO DESC";
                return s;
            }
            
        }
        /// <summary>
        /// The inner join lists only assemblies with at least one C_OPERACE_POR_CISLO row, and
        /// DISTINCT collapses the repeats that each extra operation would cause. There is no ORDER
        /// BY, so row order is up to the server.
        /// </summary>
        public static string FP_NactiStromS()
        {
            {
                string s = "SELECT DISTINCT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava + 
                        " FROM C_SESTAVA INNER JOIN C_OPERACE_POR_CISLO ON C_SESTAVA.ID_SESTAVA = C_OPERACE_POR_CISLO.ID_SESTAVA ";
                return s;
            }
            
        }
        /// <summary>
        /// Same joins and columns as FP_NewNodSS, but with no filter and no ORDER BY. The text ends
        /// in a space, so a caller can append a clause directly.
        /// </summary>
        public static string FP_NactiStromSS()
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA,  " +  DB.sqlSestava + ", " +
                        DB.sqlOperace + ", C_OPERACE_PODSEST.ID_PODSEST," + 
                        " C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE.ID_OPERACE FROM  C_OPERACE INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE.ID_OPERACE = C_OPERACE_POR_CISLO.ID_OPERACE RIGHT OUTER JOIN C_SESTAVA" +
                        " ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                        " LEFT OUTER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO ";
                return s;
            }
        }
        /// <summary>
        /// Produces exactly the same text as FP_NewNodOS for the same id, including the rule that 0
        /// means no filter.
        /// </summary>
        public static string FP_NewNodSS(int id_podsest)
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava + ", " +
                        DB.sqlOperace + ", C_OPERACE_PODSEST.ID_PODSEST," +
                        " C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE.ID_OPERACE" +
                        " FROM  C_OPERACE INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE.ID_OPERACE = C_OPERACE_POR_CISLO.ID_OPERACE RIGHT OUTER JOIN C_SESTAVA" +
                        " ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                        " LEFT OUTER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO " +
                        (id_podsest == 0 ? "" : "WHERE (C_SESTAVA.ID_SESTAVA = " + id_podsest.ToString() + ") ") +
                        "ORDER BY C_SESTAVA.ID_SESTAVA, C_SESTAVA.SESTAVA, C_SESTAVA.VYKR_C, C_OPERACE_POR_CISLO.POR_CISLO DESC";
                return s;
            }
        }
        /// <summary>
        /// getest must be a comma-separated list of integer operation ids, or SqlIntList throws. A
        /// null or empty filter omits the condition. Otherwise the text is used as a LIKE pattern
        /// with only its quotes escaped, so the caller supplies any % wildcards; a filter with none
        /// matches POPIS_OPERACE exactly.
        /// </summary>
        public static string FP_NactiStromOperT(string getest, string textBoxFiltr_Text)
        {
            {
                string s = "SELECT ID_OPERACE, POPIS_OPERACE, PRACOVISTE" +
                        " FROM C_OPERACE" +
                        " WHERE C_OPERACE.ID_OPERACE IN (" + SqlIntList(getest) + ") " +
                        (string.IsNullOrEmpty(textBoxFiltr_Text) ? string.Empty : "AND POPIS_OPERACE LIKE '" + EscapeSql(textBoxFiltr_Text) + "' ") +
                        "ORDER BY C_OPERACE.POPIS_OPERACE";
                return s;
            }
        }
        /// <summary>
        /// The parent node's Name is taken as the operation id and must parse as an integer. getest
        /// lists the allowed ID_OPERACE_POR_CISLO values. No space separates DB.sqlSestava from
        /// FROM here, so the text parses only while that fragment ends in whitespace.
        /// </summary>
        public static string FP_NactiStromOperT( TreeNode parent, string getest)
        {
            {
                string s = "SELECT  C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, " + DB.sqlSestava +
                        "FROM  C_OPERACE_POR_CISLO" +
                        " INNER JOIN C_SESTAVA ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                        " INNER JOIN C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE" +
                        " WHERE C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO IN (" + SqlIntList(getest) + ") AND C_OPERACE.ID_OPERACE = " + SqlInt(parent.Name.ToString()) +
                        " ORDER BY C_SESTAVA.ID_SESTAVA DESC";
                return s;
            }
        }
        /// <summary>
        /// The optional filter is appended after the last ON clause with AND, so it becomes part of
        /// that inner join's condition. For an inner join this filters rows exactly as a WHERE
        /// would. DB.sqlSestava1 is the expression compared with LIKE, and the filter text keeps
        /// its wildcards.
        /// </summary>
        public static string FP_NactiStromV(string textBoxFiltr_Text)
        {
            {
                string s = "SELECT DISTINCT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava +
                        " FROM C_SESTAVA INNER JOIN C_OPERACE_POR_CISLO ON C_SESTAVA.ID_SESTAVA = C_OPERACE_POR_CISLO.ID_SESTAVA" +
                        " INNER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO " +
                        (string.IsNullOrEmpty(textBoxFiltr_Text) ? string.Empty : "AND " + DB.sqlSestava1 + " LIKE '" + EscapeSql(textBoxFiltr_Text) + "' ") +
                        "ORDER BY C_SESTAVA.ID_SESTAVA DESC";
                return s;
            }
        }
        /// <summary>
        /// Both joins are inner, so an assembly with no C_OPERACE_PODSEST rows returns no rows at
        /// all. FP_NewNodVS is the variant that keeps such an assembly.
        /// </summary>
        public static string FP_NactiStromVS(int id_sestava)
        {
            {
                string s = "SELECT C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, " + DB.sqlSestava + ", " +
                        "C_SESTAVA.ID_SESTAVA, C_OPERACE_PODSEST.ID_PODSEST FROM " +
                        " C_OPERACE_PODSEST INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO" +
                        " INNER JOIN C_SESTAVA ON C_OPERACE_POR_CISLO.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                        " WHERE  (C_SESTAVA.ID_SESTAVA = " + id_sestava.ToString() + ") ORDER BY C_SESTAVA.ID_SESTAVA";
                return s;
            }
        }
        /// <summary>
        /// Left joins keep an assembly even with no operations or sub-assemblies, which then come
        /// back as NULL columns. An id of 0 returns all assemblies. Unlike the other NewNod
        /// builders, operations are sorted by POR_CISLO ascending.
        /// </summary>
        public static string FP_NewNodVS(int id_podsest)
        {
            {
                string s = "SELECT C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, " + DB.sqlSestava + ", " +
                        "C_SESTAVA.ID_SESTAVA, C_OPERACE_PODSEST.ID_PODSEST FROM" +
                        "  C_SESTAVA LEFT OUTER JOIN C_OPERACE_POR_CISLO ON C_SESTAVA.ID_SESTAVA = C_OPERACE_POR_CISLO.ID_SESTAVA" +
                        " LEFT OUTER JOIN C_OPERACE_PODSEST ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_OPERACE_PODSEST.ID_OPERACE_POR_CISLO " +
                        (id_podsest == 0 ? "" : "WHERE (C_SESTAVA.ID_SESTAVA = " + id_podsest.ToString() + ") ") +
                        "ORDER BY C_SESTAVA.SESTAVA, C_SESTAVA.KOD_PELMELIO, C_SESTAVA.VYKR_C, C_SESTAVA.MOD, C_OPERACE_POR_CISLO.POR_CISLO";
                return s;
            }
        }
        /// <summary>
        /// The view name goes through SqlName, so both "dbo.X" and "[dbo].[X]" become "[dbo].[X]".
        /// </summary>
        public static string FV_TAB_VIEW(string view)
        {
            {
                string s = "SELECT * FROM " + SqlName(view);
                return s;
            }
        }
        /// <summary>
        /// Lists database principals from sysusers, leaving out names that match the prefixes
        /// below. The final condition has no wildcard, so it excludes only the exact name sys.
        /// </summary>
        public static string NV_ComboBoxUser_DropDown()
        {
            {
                string s = "SELECT CONVERT(int, uid, 1) AS ID_User, name FROM" +
                        "  sysusers WHERE (NOT (name LIKE N'db%')) AND (NOT (name LIKE N'NTester%')) AND (NOT (name LIKE N'public%')) AND (NOT (name LIKE N'guest%')) AND" +
                        "  (NOT (name LIKE N'reader%')) AND (NOT (name LIKE N'TELVES%')) AND (NOT (name LIKE N'sys'))" +
                        " ORDER BY name";
                return s;
            }
        }
        /// <summary>
        /// No space precedes FROM, so this relies on DB.sqlSestava ending in whitespace.
        /// </summary>
        public static string FCOP_TAB_OPERACE_PODSEST()
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava +
                        "FROM  C_SESTAVA " +
                        "ORDER BY C_SESTAVA.ID_SESTAVA DESC";
                return s;
            }
        }
        public static string FCPI_NaplnComboObjednavka()
        {
            {
                string s = "SELECT ID_OBJEDNAVKA, OBJEDNAVKA FROM" +
                        " C_OBJEDNAVKA ORDER BY OBJEDNAVKA DESC";
                return s;
            }
        }
        /// <summary>
        /// SQL Server accepts a non-aggregated expression in the select list only if it matches a
        /// grouped expression. The label written out in GROUP BY therefore has to stay identical to
        /// what DB.sqlSestava selects. With ID 123 and all texts NULL, that label reads "123 ?,
        /// KOD_PELMELIO: ???, VYKR_C: KP ???, MOD: --, POZNAMKA: --, KOD_TP: --".
        /// </summary>
        public static string FCPI_NaplnComboSestava(int id_objednavka)
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava +
                        "FROM C_SESTAVA INNER JOIN C_VYR_C ON C_SESTAVA.ID_SESTAVA = C_VYR_C.ID_SESTAVA " +
                        "WHERE (C_VYR_C.ID_OBJEDNAVKA = " + id_objednavka.ToString() + ") " +
                        "GROUP BY C_SESTAVA.ID_SESTAVA, CONVERT(nvarchar(5), C_SESTAVA.ID_SESTAVA) + ' ' + ISNULL(C_SESTAVA.SESTAVA, '?') + ', KOD_PELMELIO: '" +
                        " + ISNULL(C_SESTAVA.KOD_PELMELIO, '???') + ', VYKR_C: ' + ISNULL(C_SESTAVA.VYKR_C, 'KP ???') " +
                        "+ ', MOD: ' + ISNULL(C_SESTAVA.MOD, '--') + ', POZNAMKA: ' + ISNULL(C_SESTAVA.POZNAMKA, '--') + ', KOD_TP: ' + ISNULL(C_SESTAVA.KOD_TP, '--') " +
                        "ORDER BY C_SESTAVA.ID_SESTAVA DESC";
                return s;
            }
        }
        /// <summary>
        /// table1 is quoted by SqlName, and both ids are ints, so only the table name comes from
        /// text.
        /// </summary>
        public static string FCPI_TAB_PARAM_INI(int id_objednavka, string table1, int id_operace_por_cislo)
        {
            {
                string s = "SELECT * FROM " + SqlName(table1) + " WHERE ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + 
                        " AND ID_OBJEDNAVKA = " + id_objednavka.ToString();
                return s;
            }
        }
        /// <summary>
        /// No ORDER BY, so the rows come back in the server's order.
        /// </summary>
        public static string FCP_NaplnComboSestava()
        {
            {
                string s = "SELECT C_SESTAVA.ID_SESTAVA, " + DB.sqlSestava +
                        "FROM  C_SESTAVA ";
                return s;
            }
        }
        /// <summary>
        /// The first case filters by the static DB.id_sestava2, which must already hold the target
        /// assembly. newId_operace_por_cislo is read only by the COUNT case, and an unknown
        /// parametr yields an empty string.
        /// </summary>
        public static string FCP_ButtonKopieDoSetav_Click(string parametr, int id_operace, int por_cislo, int newId_operace_por_cislo)
        {
            string s= string.Empty;
            switch (parametr)
            {
                case "ID_OPERACE_POR_CISLO":
                        s = "SELECT ID_OPERACE_POR_CISLO, TESTUJ, POR_CISLO, ID_OPERACE, ID_SESTAVA, ID_TEST_PROCEDURA FROM C_OPERACE_POR_CISLO" +
                                   " WHERE ID_SESTAVA = " + DB.id_sestava2.ToString() + " AND ID_OPERACE = " + id_operace.ToString() + " AND POR_CISLO = " + por_cislo.ToString();
                        return s;
                case "COUNT(POR_CISLO)":
                        s = "SELECT COUNT(POR_CISLO) AS POCET FROM C_PARAMETR_POR_CISLO WHERE (ID_OPERACE_POR_CISLO = " + newId_operace_por_cislo.ToString() + ")";
                        return s;
            }
            return s;
        }
        public static string FCP_TAB_PARAMETR_POR_CISLO(string parametr)
        {
            string s = string.Empty;
            switch (parametr)
            {
                // Both cases return fixed texts, and any other parametr yields an empty string.
                case "ID_PODMINKA":
                        s = "SELECT ID_PODMINKA, PODMINKA FROM  C_PODMINKA ORDER BY PODMINKA";
                        return s;
                case "ID_VELICINA":
                        // The RIGHT OUTER JOIN keeps quantities that have no unit, and ISNULL
                        // turns their missing unit into "--".
                        s = "SELECT C_VELICINA.ID_VELICINA, C_VELICINA.VELICINA + ', JEDNOTKA: ' + ISNULL(C_JEDNOTKA.JEDNOTKA,'--') AS VELICINA " +
                                "FROM  C_JEDNOTKA RIGHT OUTER JOIN C_VELICINA ON C_JEDNOTKA.ID_JEDNOTKA = C_VELICINA.ID_JEDNOTKA " +
                                "ORDER BY C_VELICINA.VELICINA, C_JEDNOTKA.JEDNOTKA";
                        return s;
            }
            return s;
        }
        /// <summary>
        /// comboBoxSestava_SelectedValue is parsed only in the ID_OBJEDNAVKA case, so other
        /// selectors accept any text there, including non-numeric text.
        /// </summary>
        public static string FCT_TAB_OPERACE_POR_CISLO_TISK(string parametr, string comboBoxSestava_SelectedValue)
        {
            string s= string.Empty;
            switch (parametr)
            {
                case "ID_OBJEDNAVKA":
                        // The HAVING filters on ID_SESTAVA, which is a grouping column. It
                        // therefore acts like a WHERE, yielding each order that contains the
                        // chosen assembly once.
                        s = "SELECT C_VYR_C.ID_OBJEDNAVKA, C_OBJEDNAVKA.OBJEDNAVKA FROM C_OBJEDNAVKA INNER JOIN " +
                        "C_VYR_C ON C_OBJEDNAVKA.ID_OBJEDNAVKA = C_VYR_C.ID_OBJEDNAVKA " +
                        "GROUP BY C_VYR_C.ID_OBJEDNAVKA, C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.ID_SESTAVA " +
                        "HAVING (C_VYR_C.ID_SESTAVA = " + SqlInt(comboBoxSestava_SelectedValue) + ")";
                        break;
                case "ID_TISK_TYP":
                        s = "SELECT ID_TISK_TYP, TYP FROM C_TISK_TYP  ORDER BY TYP";
                        break;
            }
            return s;
        }
        public static string FCT_Grid1_CellClick(int id_tisk_typ)
        {
            {
                string s = "SELECT TYP, PRIPONA FROM C_TISK_TYP WHERE ID_TISK_TYP=" + id_tisk_typ.ToString();
                return s;
            }
        }
        /// <summary>
        /// TOP (1) without ORDER BY returns one arbitrary matching ID_VYR_C, or no row if none
        /// exists.
        /// </summary>
        public static string FCT_TiskNahled(int id_operace_por_cislo, int id_objednavka)
        {
            {
                string s = "SELECT TOP (1) C_VYROBA.ID_VYR_C FROM C_VYROBA " +
                        "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C WHERE (C_VYROBA.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + ")" +
                        " AND (C_VYR_C.ID_OBJEDNAVKA = " + id_objednavka.ToString() + ")";
                return s;
            }
        }
        /// <summary>
        /// id_sestava is an int, so the implicit string conversion can only add digits and a sign.
        /// </summary>
        public static string FCV_ButtonNewVYR_C_Click(string parametr, int id_sestava, string VYR_C_Od,string VYR_C_Do)
        {
            string s= string.Empty;
            switch (parametr)
            {
                case "ID_SESTAVA":
                        s = "SELECT C_SESTAVA.ID_SESTAVA, C_SESTAVA.KOD_PELMELIO" +
                            " FROM  C_SESTAVA" +
                            " WHERE (C_SESTAVA.ID_SESTAVA = " + id_sestava + ")";
                         break;
                case "VYR_C":
                        // BETWEEN on VYR_C compares strings under the column's collation, not as
                        // numbers, so "9" sorts after "10". The bounds are quote-escaped but keep
                        // their wildcard characters, which BETWEEN treats literally.
                        s = "SELECT C_VYR_C.VYR_C, C_VYR_C.VYR_C + '  ' + " + DB.sqlSestava +
                            "FROM  C_VYR_C INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                            " WHERE (C_VYR_C.VYR_C BETWEEN '" + EscapeSql(VYR_C_Od) + "' AND '" + EscapeSql(VYR_C_Do) + "') ORDER BY C_VYR_C.VYR_C";
                        break;
            }
            return s;
        }
        public static string FCV_TAB_VYR_C(string parametr, int id_sestava, string rok)
        {
            string s =string.Empty;
            switch (parametr)
            {
                case "SQL":
                    // rok is a prefix: a % is appended, so "24" matches every VYR_C that starts
                    // with 24.
                    s = "SELECT * FROM C_VYR_C WHERE (C_VYR_C.ID_SESTAVA = " + id_sestava.ToString() + " AND C_VYR_C.VYR_C LIKE '" + EscapeSql(rok) + "%') ORDER BY C_VYR_C.VYR_C DESC";
                    break;
                case "OBJEDNAVKA":
                    s = "SELECT ID_OBJEDNAVKA, OBJEDNAVKA FROM C_OBJEDNAVKA ORDER BY OBJEDNAVKA";
                    break;
                case "C_ETALON":
                    s = "SELECT ID_ETALON, ID_VYR_C, VYR_C, DOBA, VYRAZENO, DATCAS, ID_SESTAVA FROM C_ETALON" +
                            " WHERE(C_ETALON.ID_SESTAVA = " + id_sestava.ToString() + ")";
                    break;
            }
            return s;
        }
        public static string FCV_Grid_SelectionChanged(string id_popis)
        {
            {
                // The description id arrives as text and must parse as an integer.
                string s = "SELECT POPIS FROM C_POPIS WHERE (ID_POPIS = " + SqlInt(id_popis) + ")";
                return s;
            }
        }
        public static string FCV_NaplnComboObjednavka()
        {
            {
                string s = "SELECT C_OBJEDNAVKA.ID_OBJEDNAVKA, OBJEDNAVKA" +
                        " FROM  C_OBJEDNAVKA ORDER BY C_OBJEDNAVKA.OBJEDNAVKA DESC";
                return s;
            }
        }
        /// <summary>
        /// Any other parametr returns an empty string.
        /// </summary>
        public static string FCV_AktualizujPoleVyr_c(string parametr, int id_sestava, string rok_kod_pelmelio)
        {
            string s=string.Empty;
            switch (parametr)
            {
                case "KOD_PELMELIO":
                    s = "SELECT C_SESTAVA.KOD_PELMELIO, C_SESTAVA.VYKR_C FROM  C_SESTAVA WHERE C_SESTAVA.ID_SESTAVA = " + id_sestava.ToString();
                    return s;
                case "MAX(VYR_C)":
                    // MAX on the text column VYR_C picks the largest value by string comparison
                    // among those starting with the given prefix. It returns one NULL row when
                    // nothing matches.
                    s = "SELECT MAX(VYR_C) AS MAX_VYR_C" +
                        " FROM  C_VYR_C WHERE (VYR_C LIKE '" + EscapeSql(rok_kod_pelmelio) + "%')";
                    return s;
            }
            return s;
        }
        public static string FCZ_TAB_OPERACE_POR_CISLO(string parametr, int id_sestava)
        {
            var s = string.Empty;
            switch (parametr)
            {
                case "SQL":
                    // The two derived tables count C_DIL and C_OBRAZEK rows for each
                    // ID_OPERACE_POR_CISLO. The outer joins leave DIL or OBRAZEK NULL rather than
                    // 0 where there are none. The unqualified ID_SESTAVA in WHERE is unambiguous
                    // because the derived tables expose only ID_OPERACE_POR_CISLO and a count. The
                    // GROUP BY lists every selected column, so it only removes duplicate rows.
                    s = "SELECT C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE_POR_CISLO.POR_CISLO, C_OPERACE_POR_CISLO.ID_OPERACE, C_OPERACE_POR_CISLO.ID_SESTAVA, " +
                                "POCET_DILU.DIL, POCET_OBRAZKU.OBRAZEK, C_OPERACE_POR_CISLO.TESTUJ, C_OPERACE_POR_CISLO.ID_TEST_PROCEDURA" +
                                " FROM (SELECT ID_OPERACE_POR_CISLO, COUNT(*) AS DIL FROM C_DIL GROUP BY ID_OPERACE_POR_CISLO) AS POCET_DILU " +
                                "RIGHT OUTER JOIN C_OPERACE_POR_CISLO ON POCET_DILU.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO" +
                                " LEFT OUTER JOIN (SELECT ID_OPERACE_POR_CISLO, COUNT(*) AS OBRAZEK FROM C_OBRAZEK" +
                                " GROUP BY ID_OPERACE_POR_CISLO) AS POCET_OBRAZKU ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = POCET_OBRAZKU.ID_OPERACE_POR_CISLO" +
                                " WHERE (ID_SESTAVA = " + id_sestava.ToString() + ") GROUP BY POCET_DILU.DIL, C_OPERACE_POR_CISLO.POR_CISLO, C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, " +
                                "POCET_OBRAZKU.OBRAZEK, C_OPERACE_POR_CISLO.ID_OPERACE, C_OPERACE_POR_CISLO.ID_SESTAVA, " +
                                "C_OPERACE_POR_CISLO.TESTUJ, C_OPERACE_POR_CISLO.ID_TEST_PROCEDURA" +
                                " ORDER BY C_OPERACE_POR_CISLO.POR_CISLO";
                    break;
                case "ID_OPERACE":
                    s = "SELECT ID_OPERACE, POPIS_OPERACE + ', PRACOVISTE: '+ PRACOVISTE AS OPERACE FROM C_OPERACE  ORDER BY OPERACE";
                    break;
                case "ID_TEST_PROCEDURA":
                    s = "SELECT ID_TEST_PROCEDURA, TEST_PROCEDURA FROM C_TEST_PROCEDURA ORDER BY TEST_PROCEDURA";
                    break;
            }
            return s;
        }
        public static string FCZ_TAB_DIL(string table1, string id_operace_por_cislo)
        {
            // The table name is bracket-quoted, and the id string must parse as an integer.
            var s = "SELECT * FROM " + SqlName(table1) + " WHERE ID_OPERACE_POR_CISLO = " + SqlInt(id_operace_por_cislo) + " ORDER BY ID_DIL";
            return s;
        }
      
        public static string FCZ_TAB_OBRAZEK (string table2, string id_operace_por_cislo)
        {
            // Same pattern as FCZ_TAB_DIL, sorted by OBRAZEK instead of ID_DIL.
            var s = "SELECT * FROM " + SqlName(table2) + " WHERE ID_OPERACE_POR_CISLO = " + SqlInt(id_operace_por_cislo) + " ORDER BY OBRAZEK";
            return s;
        }
        
        public static string T_NaplnGrid(int id_operace_por_cislo, uint id_vyr_c)
        {
            {
                // Every row carries the constant bit AKTIVNI = 1. In the nested join, the inner ON
                // pairs C_OPERACE_POR_CISLO_TISK with C_TISK_TYP first, and the outer ON then
                // joins that pair to C_VYR_C by order. DISTINCT collapses duplicates produced by
                // several C_VYR_C rows of the same order.
                string s = "SELECT DISTINCT CONVERT(bit, 1) AS AKTIVNI, C_OBJEDNAVKA.OBJEDNAVKA, C_TISK_TYP.TYP, C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO," +
                        " C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP, C_OPERACE_POR_CISLO_TISK.ID_OBJEDNAVKA" +
                        " FROM C_VYR_C INNER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA" +
                        " INNER JOIN C_OPERACE_POR_CISLO_TISK INNER JOIN C_TISK_TYP ON C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = C_TISK_TYP.ID_TISK_TYP ON" +
                        " C_VYR_C.ID_OBJEDNAVKA = C_OPERACE_POR_CISLO_TISK.ID_OBJEDNAVKA" +
                        " WHERE (C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + ") AND (C_VYR_C.ID_VYR_C = " + id_vyr_c.ToString() + ")";
                return s;
            }
            
        }
        public static string T_NaplnGridCykl(int id_operace_por_cislo, int id_objednavka, int id_tisk_typ)
        {
            {
                // Returns the TISK_SESTAVA entries for one operation, order and print type, sorted
                // by TISK_SESTAVA.
                string s = "SELECT ID_TISK_TYP, TISK_SESTAVA FROM C_OPERACE_POR_CISLO_TISK" +
                        " WHERE (ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + ") AND (ID_OBJEDNAVKA = " + id_objednavka.ToString() + ") AND" +
                        " (ID_TISK_TYP = " + id_tisk_typ.ToString() + ") ORDER BY TISK_SESTAVA";
                return s;
            }
        }
        public static string T_Vytiskni(int id_operace_por_cislo, int id_tisk_typ, string tisk_sestava, uint id_vyr_c)
        {
            {
                // tisk_sestava is compared as an exact quoted string after quote escaping. The
                // join to C_VYR_C restricts the result to print definitions of the order that
                // serial id belongs to.
                string s = "SELECT C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO_TISK, C_TISK_TYP.TYP" +
                        " FROM C_OPERACE_POR_CISLO_TISK INNER JOIN C_TISK_TYP ON C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = C_TISK_TYP.ID_TISK_TYP" +
                        " INNER JOIN C_VYR_C ON C_OPERACE_POR_CISLO_TISK.ID_OBJEDNAVKA = C_VYR_C.ID_OBJEDNAVKA" +
                        " WHERE (C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo.ToString() + ") AND" +
                        " (C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = " + id_tisk_typ.ToString() + ") AND (C_OPERACE_POR_CISLO_TISK.TISK_SESTAVA = '" +
                        EscapeSql(tisk_sestava) + "') AND (C_VYR_C.ID_VYR_C = " + id_vyr_c.ToString() + ")";
                return s;
            }
        }
        public static string T_Edit(int id_operace_por_cislo_tisk)
        {
            {
                // Looks up the print type name of one C_OPERACE_POR_CISLO_TISK row by its key.
                string s = "SELECT C_TISK_TYP.TYP FROM C_OPERACE_POR_CISLO_TISK INNER JOIN " +
                        "C_TISK_TYP ON C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = C_TISK_TYP.ID_TISK_TYP WHERE (C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO_TISK = " +
                        id_operace_por_cislo_tisk.ToString() + ")";
                return s;
            }
        }
        public static string T_Path(int id_operace_por_cislo_tisk)
        {
            {
                // The unqualified ID_OPERACE_POR_CISLO_TISK is unambiguous, since only
                // C_OPERACE_POR_CISLO_TISK has that column. R_Path returns the same columns plus
                // ULOZ_PDF.
                string s = "SELECT C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO_TISK, C_OPERACE_POR_CISLO_TISK.TISK_SESTAVA, C_OPERACE_POR_CISLO_TISK.SOUBOR," +
                           " C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO, C_TISK_TYP.ID_TISK_TYP, C_TISK_TYP.TYP, C_TISK_TYP.PRIPONA" +
                            " FROM C_OPERACE_POR_CISLO_TISK INNER JOIN C_TISK_TYP ON C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = C_TISK_TYP.ID_TISK_TYP" +
                            " WHERE ID_OPERACE_POR_CISLO_TISK = " + id_operace_por_cislo_tisk.ToString();
                return s;
            }
        }
        public static string T_DataStitek(uint id_vyr_c, int id_operace_por_cislo_tisk)
        {
            {
                // The LEFT OUTER JOIN wraps an inner join of C_VYR_C_1 with C_VYR_C_PODSEST. A
                // production row with no sub-assembly serials therefore still gives one row, with
                // NULL VYR_C_PODSEST and ID_PODSEST. Rows are ordered by the sub-assembly link id.
                string s = "SELECT C_VYR_C.VYR_C, C_VYR_C.ID_SESTAVA, C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C_1.VYR_C AS VYR_C_PODSEST, C_VYR_C_1.ID_SESTAVA AS ID_PODSEST" +
                            " FROM C_OPERACE_POR_CISLO_TISK INNER JOIN C_VYROBA ON C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO = C_VYROBA.ID_OPERACE_POR_CISLO" +
                            " INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C LEFT OUTER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                            "LEFT OUTER JOIN C_VYR_C AS C_VYR_C_1 INNER JOIN C_VYR_C_PODSEST ON C_VYR_C_1.ID_VYR_C = C_VYR_C_PODSEST.ID_VYR_C " +
                            "ON C_VYROBA.ID_VYROBA = C_VYR_C_PODSEST.ID_VYROBA" +
                            " WHERE (C_VYR_C.ID_VYR_C = " + id_vyr_c.ToString() + ") AND (C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO_TISK = " +
                            id_operace_por_cislo_tisk.ToString() + ") ORDER BY C_VYR_C_PODSEST.ID_VYR_C_PODSEST";
                return s;
            }
        }
        public static string T_DataStitek_Rozsah(uint id_vyr_c)
        {
            {
                // Selects the serial text of one C_VYR_C row by its id.
                string s = "SELECT VYR_C FROM C_VYR_C WHERE ID_VYR_C = " + id_vyr_c.ToString();
                return s;
            }
        }
        public static string T_DataStitek_Rozsah_P1(Object obj)
        {
            {
                // Reads from the SQLARCHIV database by three-part name. For the given VYR_C, only
                // the row with the highest ID is selected, so one setting row at most. obj is
                // turned into text with ToString and quote-escaped, so a null obj throws before
                // any SQL is built.
                string s = "SELECT Rozsah_P1 AS ROZSAH, VC_SIM AS SIM FROM SQLARCHIV.dbo.NastaveniNANOELCOR WHERE (ID IN (SELECT MAX(ID) AS ID FROM SQLARCHIV.dbo.NastaveniNANOELCOR AS NastaveniNANOELCOR_1 WHERE (VYR_C = '" +
                            EscapeSql(obj.ToString()) + "')))";
                return s;
            }
        }
        public static string R_Path(int id_operace_por_cislo_tisk)
        {
            {
                // Like T_Path, with ULOZ_PDF added.
                string s = "SELECT C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO_TISK, C_OPERACE_POR_CISLO_TISK.TISK_SESTAVA, " +
                            "C_OPERACE_POR_CISLO_TISK.SOUBOR,C_OPERACE_POR_CISLO_TISK.ULOZ_PDF, C_OPERACE_POR_CISLO_TISK.ID_OPERACE_POR_CISLO, C_TISK_TYP.ID_TISK_TYP, C_TISK_TYP.TYP, C_TISK_TYP.PRIPONA" +
                            " FROM C_OPERACE_POR_CISLO_TISK INNER JOIN C_TISK_TYP ON C_OPERACE_POR_CISLO_TISK.ID_TISK_TYP = C_TISK_TYP.ID_TISK_TYP" +
                            " WHERE ID_OPERACE_POR_CISLO_TISK = " + id_operace_por_cislo_tisk.ToString();
                return s;
            }
        }
    }
}
