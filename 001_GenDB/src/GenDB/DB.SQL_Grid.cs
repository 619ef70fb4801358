/*
 * Builds SQL Server query text as plain strings for the grids, combo boxes and tester screens;
 * nothing here opens a connection or runs a query. Grid1_SQL_Change picks a query, fragment or
 * wrapper by a code string, and its count and page codes take query text built by an earlier call
 * and passed back in sql. Several fragments form a statement only when joined in a set order. Some
 * queries embed the partial class's sqlOperace, sqlSestava and sqlPodsest text. Caller text placed
 * between quotes goes through EscapeSqlLiteral first, while numbers are written in directly.
 */
using System;
using System.Windows.Forms;

namespace GenDB {
        /// <summary>
        /// SQL
        /// </summary>

        static public partial class DB {

        /// <summary>
        /// Doubles each apostrophe so the value can sit between single quotes in a SQL literal:
        /// AB'1 becomes AB''1, which reads back as AB'1 inside the quotes. Null comes back as null,
        /// and string concatenation turns it into empty text, so the query then compares against
        /// ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Načte SQL dotaz pro DataGrid1
        /// </summary>
        /// <param name="parametr">SQL parametr</param>
        /// <param name="id_operace_por_cislo">id_operace_por_cislo</param>
        /// <param name="id_sestava">Id Sestavy</param>
        /// <param name="Od">Od záznamu</param>
        /// <param name="Do">Do záznamu</param>
        /// <param name="sql">Stávající SQL dotaz</param>
        /// <returns>Výstupem je příslušný SQL dotaz</returns>
        public static string Grid1_SQL_Change(string parametr, int id_operace_por_cislo, int id_sestava, int Od, int Do, string sql) {
            // Returns the text for the parametr code, matched exactly, case included. The FZ, FP
            // and FPV groups each offer base queries carrying a RowNumber column, plus a count
            // wrapper and a page wrapper over text passed back in sql. The FPT group instead
            // returns pieces of one CTE statement. id_operace_por_cislo, id_sestava, Od, Do and
            // sql affect only the cases that write them in; the rest ignore them.
            switch (parametr) {
                //Tab_FlashZavada
                //Načte potřebná data pro tab_FlashZávada, dataGrid1.
                case "FZ1":
                    // Lists defect rows with their serial, assembly and operation. The inner joins
                    // drop any defect whose serial, operation or assembly row is absent. The outer
                    // join to C_OBJEDNAVKA keeps defects without an order, with OBJEDNAVKA left
                    // null. RowNumber counts by ID_SESTAVA descending, then VYR_C ascending. The
                    // text ends after the last join with no WHERE and no trailing space, so
                    // appended filter text must begin with a space and its own WHERE.
                    return "SELECT C_ZAVADA.STAV, C_ZAVADA.REP, C_ZAVADA.DATCAS, C_ZAVADA.PRACOVNIK, " +
                            "C_ZAVADA.DATCAS_OPRAV, C_ZAVADA.PRACOVNIK_OPRAV, C_ZAVADA.DIL, C_ZAVADA.POPIS, " +
                            "C_ZAVADA.POPIS_ZAVADY, C_ZAVADA.POPIS_OPRAV, C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, " +
                            "C_VYR_C.VYRAZENO, C_VYR_C.PRIJEMKA, C_SESTAVA.ID_SESTAVA, C_VYR_C.ZAKAZKA, " +
                            "C_VYR_C.DODAVATEL, C_OBJEDNAVKA.OBJEDNAVKA, C_SESTAVA.SESTAVA, C_SESTAVA.KOD_PELMELIO, " +
                            "C_SESTAVA.VYKR_C, C_SESTAVA.MOD, C_SESTAVA.POZNAMKA, " +
                            "C_OPERACE.POPIS_OPERACE, C_OPERACE.PRACOVISTE, " +
                            "ROW_NUMBER() OVER(ORDER BY C_SESTAVA.ID_SESTAVA DESC, C_VYR_C.VYR_C) AS RowNumber " +
                            "FROM C_ZAVADA " +
                            "INNER JOIN C_VYR_C ON C_ZAVADA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "INNER JOIN C_OPERACE ON C_ZAVADA.ID_OPERACE = C_OPERACE.ID_OPERACE " +
                            "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                            "left outer JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA";
                case "FZ1P":
                    // Same shape and row numbering as FZ1, but read from C_ZAVADA_PRISTROJ.
                    // KATEGORIE and SERIAL_C stand where FZ1 has DIL, so the two result sets do
                    // not share an identical column list.
                    return "SELECT C_ZAVADA_PRISTROJ.STAV, C_ZAVADA_PRISTROJ.REP, C_ZAVADA_PRISTROJ.DATCAS, C_ZAVADA_PRISTROJ.PRACOVNIK, " +
                            "C_ZAVADA_PRISTROJ.DATCAS_OPRAV, C_ZAVADA_PRISTROJ.PRACOVNIK_OPRAV, C_ZAVADA_PRISTROJ.KATEGORIE,C_ZAVADA_PRISTROJ.SERIAL_C, " +
                            "C_ZAVADA_PRISTROJ.POPIS, " +
                            "C_ZAVADA_PRISTROJ.POPIS_ZAVADY, C_ZAVADA_PRISTROJ.POPIS_OPRAV, C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, " +
                            "C_VYR_C.VYRAZENO, C_VYR_C.PRIJEMKA, C_SESTAVA.ID_SESTAVA, C_VYR_C.ZAKAZKA, " +
                            "C_VYR_C.DODAVATEL, C_OBJEDNAVKA.OBJEDNAVKA, C_SESTAVA.SESTAVA, C_SESTAVA.KOD_PELMELIO, " +
                            "C_SESTAVA.VYKR_C, C_SESTAVA.MOD, C_SESTAVA.POZNAMKA, " +
                            "C_OPERACE.POPIS_OPERACE, C_OPERACE.PRACOVISTE, " +
                            "ROW_NUMBER() OVER(ORDER BY C_SESTAVA.ID_SESTAVA DESC, C_VYR_C.VYR_C) AS RowNumber " +
                            "FROM C_ZAVADA_PRISTROJ " +
                            "INNER JOIN C_VYR_C ON C_ZAVADA_PRISTROJ.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "INNER JOIN C_OPERACE ON C_ZAVADA_PRISTROJ.ID_OPERACE = C_OPERACE.ID_OPERACE " +
                            "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                            "left outer JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA";
                case "FZ2":
                    // Counts the rows of the query passed in sql by wrapping it as a derived
                    // table. SQL Server needs the tabRowsCount alias here and rejects a trailing
                    // ORDER BY inside a derived table. The base queries above order only inside
                    // ROW_NUMBER() OVER, so they fit.
                    return "SELECT COUNT(*) FROM (" + sql + ") AS tabRowsCount";
                case "FZ3":
                    // Pages the query passed in sql by making it the CTE tabRowNumber, which must
                    // expose a RowNumber column. BETWEEN includes both ends: Od = 51 and Do = 100
                    // return RowNumber 51 through 100, which is 50 rows, and Od greater than Do
                    // returns none. The closing semicolon ends the statement, so nothing can be
                    // appended after it.
                    return "WITH tabRowNumber AS ( " + sql + ") SELECT * FROM tabRowNumber WHERE RowNumber BETWEEN " + Od + " AND " + Do + ";";

                //Tab_FlashProvoz
                //Načte potřebná data pro tab_FlashProvoz, dataGrid1.
                case "FP1":
                    // Opens the production-record query and stops inside the select list right
                    // after sqlOperace, with no FROM. FP2 supplies the last column, RowNumber and
                    // all joins, so the usable statement is the FP1 text immediately followed by
                    // the FP2 text.
                    return "SELECT C_VYROBA.ID_VYROBA, C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, " +
                            "C_VYROBA.ID_VYR_C, C_VYROBA.STAV, C_VYROBA.DATCAS, C_VYROBA.PRACOVNIK, C_VYROBA.PC, " +
                            "C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, C_VYR_C.VYRAZENO, C_VYR_C.ZAKAZKA, C_VYR_C.DODAVATEL, " +
                            "C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.PRIJEMKA, " + sqlOperace;
                case "FP2":
                    // Continues the FP1 text: its leading comma follows sqlOperace, and it carries
                    // the FROM and the joins that the C_OPERACE_POR_CISLO and C_OPERACE columns
                    // need. RowNumber counts by VYR_C descending, then POR_CISLO descending, so
                    // each serial's highest step number comes first. Without FP1 before it, this
                    // text is no statement.
                    return ", C_POPIS.POPIS, " +
                            "ROW_NUMBER() OVER (ORDER BY C_VYR_C.VYR_C DESC,  C_OPERACE_POR_CISLO.POR_CISLO DESC) AS RowNumber " +
                            "FROM C_VYROBA " +
                            "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                            "INNER JOIN C_OPERACE_POR_CISLO ON C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO " +
                            "INNER JOIN C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE " +
                            "left outer JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                            "left outer JOIN C_POPIS ON C_VYROBA.ID_POPIS = C_POPIS.ID_POPIS";
                case "FP3":
                    // Complete query for one step: id_operace_por_cislo 7 gives WHERE
                    // (C_VYROBA.ID_OPERACE_POR_CISLO = 7), and the trailing space lets a caller
                    // append AND conditions. Unlike FP1 with FP2, it joins neither
                    // C_OPERACE_POR_CISLO nor C_OPERACE, takes the step id from C_VYROBA itself,
                    // and numbers rows by VYR_C descending only.
                    return "SELECT C_VYROBA.ID_VYROBA, C_VYROBA.ID_OPERACE_POR_CISLO, " +
                            "C_VYROBA.ID_VYR_C, C_VYROBA.STAV, C_VYROBA.DATCAS, C_VYROBA.PRACOVNIK, C_VYROBA.PC, " +
                            "C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, C_VYR_C.VYRAZENO, C_VYR_C.ZAKAZKA, C_VYR_C.DODAVATEL, " +
                            "C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.PRIJEMKA, C_POPIS.POPIS, " +
                            "ROW_NUMBER() OVER (ORDER BY C_VYR_C.VYR_C DESC) AS RowNumber " +
                            "FROM C_VYROBA " +
                            "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "left outer JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                            "left outer JOIN C_POPIS ON C_VYROBA.ID_POPIS = C_POPIS.ID_POPIS " +
                            "WHERE (C_VYROBA.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo + ") ";
                case "FP4":
                    // Same count wrapper text as FZ2, applied to whatever query is passed in sql.
                    return "SELECT COUNT(*) FROM (" + sql + ") AS tabRowsCount";
                case "FP5":
                    // Same page wrapper text as FZ3; the query in sql must already carry
                    // RowNumber.
                    return "WITH tabRowNumber AS ( " + sql + ") SELECT * FROM tabRowNumber WHERE RowNumber BETWEEN " + Od + " AND " + Do + ";";

                //Tab_FlashProvoz_Test
                //Načte potřebná data pro tab_FlashProvoz_Test, dataGrid1.
                case "FPT1":
                    // Opens the CTE tabRowNumber and its select list but never closes it. The full
                    // statement is the concatenation, in this order, of FPT1, FPT2, FPT2tester if
                    // wanted, FPT3, FPT3tester if wanted, FPT4Count or FPT4Range, then FPT5.
                    // Leaving out FPT2 drops RowNumber, which FPT5 filters on.
                    return "WITH tabRowNumber AS (" +
                                " SELECT" +
                                    " C_VYROBA_TEST.ID_VYROBA_TEST," +
                                    " C_VYROBA_TEST.STAV," +
                                    " C_VYROBA_TEST.DATCAS," +
                                    " C_VYROBA_TEST.PRACOVNIK," +
                                    " C_VYROBA_TEST.PC," +
                                    " C_VYR_C.VYR_C," +
                                    " C_VYR_C.VYR_C_EXP," +
                                    " C_VYR_C.VYRAZENO," +
                                    " C_VYR_C.ZAKAZKA," +
                                    " C_VYR_C.DODAVATEL," +
                                    " C_OBJEDNAVKA.OBJEDNAVKA," +
                                    " C_VYR_C.PRIJEMKA ";
                case "FPT2":
                    // Adds CAS_TEST, POR_C_ERR and RowNumber after FPT1's last column. Rows are
                    // numbered by ID_VYROBA_TEST descending, so the highest test id gets RowNumber
                    // 1.
                    return "       ,C_VYROBA_TEST.CAS_TEST," +
                                    " C_VYROBA_TEST.POR_C_ERR," +
                                    " ROW_NUMBER() OVER (ORDER BY C_VYROBA_TEST.ID_VYROBA_TEST DESC) AS RowNumber ";
                case "FPT2tester":
                    // Extra columns read from the aliases t1, t2 and t3. Those aliases exist only
                    // when FPT3tester is also in the statement, so one of the pair without the
                    // other gives an invalid query.
                    return "       ,t1.NAMERENO AS POLE," +
                                    " t2.NAMERENO AS POLE_D_VYR_C," +
                                    " t3.NAMERENO AS TESTER_VYR_C ";
                case "FPT3":
                    // FROM clause for the CTE. The inner joins require a matching serial, step,
                    // operation and assembly row; only the order join is outer.
                    return "   FROM C_VYROBA_TEST" +
                                    " INNER JOIN C_VYR_C ON C_VYROBA_TEST.ID_VYR_C = C_VYR_C.ID_VYR_C" +
                                    " INNER JOIN C_OPERACE_POR_CISLO ON C_VYROBA_TEST.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO" +
                                    " INNER JOIN C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE" +
                                    " INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA" +
                                    " LEFT OUTER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA ";
                case "FPT3tester":
                    // Joins C_TEST three times, once for each fixed PARAMETR value. The joins are
                    // left outer, so a test without one of those values keeps its row with a null
                    // column. Two C_TEST rows with the same ID_VYROBA_TEST and PARAMETR repeat the
                    // test row, and each repeat gets its own RowNumber.
                    return  "       LEFT OUTER JOIN C_TEST AS t1 ON (C_VYROBA_TEST.ID_VYROBA_TEST = t1.ID_VYROBA_TEST and t1.PARAMETR='POLE')" +
                                    " LEFT OUTER JOIN C_TEST AS t2 ON (C_VYROBA_TEST.ID_VYROBA_TEST = t2.ID_VYROBA_TEST and t2.PARAMETR='POLE_D_VYR_C')" +
                                    " LEFT OUTER JOIN C_TEST AS t3 ON (C_VYROBA_TEST.ID_VYROBA_TEST = t3.ID_VYROBA_TEST and t3.PARAMETR='TESTER_VYR_C') ";
                case "FPT4Count":
                    // Closes the CTE and opens an outer count over the derived table that FPT5
                    // supplies. The count therefore covers only the rows inside the Od..Do range
                    // that also pass the filter.
                    return " ) SELECT COUNT(*) FROM";
                case "FPT4Range":
                    // Closes the CTE and opens the outer select that returns the page rows from
                    // FPT5's derived table.
                    return " ) SELECT * FROM ";
                case "FPT5":
                    // Here sql is a filter fragment, not a query; WHERE 1=1 lets it be empty or
                    // start with AND. With sql set to AND STAV = 1, Od = 1 and Do = 50, the text
                    // reads WHERE 1=1 AND STAV = 1 AND RowNumber BETWEEN 1 AND 50. RowNumber is
                    // assigned inside the CTE before this filter runs, so a page can hold fewer
                    // than Do - Od + 1 rows.
                    return " ( SELECT * " +
                                    "FROM tabRowNumber " +
                                    "WHERE 1=1 " + string.Format("  {0} AND RowNumber BETWEEN {1} AND {2} ", sql, Od, Do) + " ) AS t1;";

                //Tab_FlashPodvyr #1.část SQL pro DataGrid1
                //Načte potřebná data pro tab_FlashPodvyr, dataGrid1.
                case "FPV1":
                    // Pairs each production record with every serial linked to it in
                    // C_VYR_C_PODSEST. That linked serial is read through alias C_VYR_C_2, with
                    // assembly C_SESTAVA_2 and order C_OBJEDNAVKA_2, next to the record's own
                    // C_VYR_C, C_SESTAVA and C_OBJEDNAVKA. A record with three linked rows yields
                    // three result rows; one with none yields none, because that join is inner.
                    // RowNumber counts by VYR_C descending, then C_SESTAVA_2.ID_SESTAVA
                    // descending.
                    return "SELECT C_VYROBA.DATCAS, C_VYROBA.PRACOVNIK, C_VYROBA.PC, " +
                            "C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, C_VYR_C.VYRAZENO, C_VYR_C.ZAKAZKA, C_VYR_C.DODAVATEL, " +
                            "C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.PRIJEMKA, " + sqlSestava + ", " +
                            "C_VYR_C_2.VYR_C AS VYR_C_PODSEST, C_VYR_C_2.ZAKAZKA AS ZAKAZKA_PODSEST, " +
                            "C_VYR_C_2.DODAVATEL AS DODAVATEL_PODSEST, C_OBJEDNAVKA_2.OBJEDNAVKA AS OBJEDNAVKA_PODSEST, C_VYR_C_2.PRIJEMKA AS PRIJEMKA_PODSEST, " +
                            sqlPodsest + ", " +
                            "ROW_NUMBER() OVER (ORDER BY C_VYR_C.VYR_C DESC, C_SESTAVA_2.ID_SESTAVA DESC) AS RowNumber " +
                            "FROM C_VYROBA " +
                            "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "INNER JOIN C_VYR_C_PODSEST ON C_VYROBA.ID_VYROBA = C_VYR_C_PODSEST.ID_VYROBA " +
                            "INNER JOIN C_VYR_C AS C_VYR_C_2 ON C_VYR_C_PODSEST.ID_VYR_C = C_VYR_C_2.ID_VYR_C " +
                            "INNER JOIN C_SESTAVA AS C_SESTAVA_2 ON C_VYR_C_2.ID_SESTAVA = C_SESTAVA_2.ID_SESTAVA " +
                            "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                            "left outer JOIN C_OBJEDNAVKA AS C_OBJEDNAVKA_2 ON C_VYR_C_2.ID_OBJEDNAVKA = C_OBJEDNAVKA_2.ID_OBJEDNAVKA " +
                            "left outer JOIN C_OBJEDNAVKA AS C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA";

                //Tab_FlashPodvyr #2.část SQL pro DataGrid1 WHERE
                case "FPV2":
                    // Same pairing as FPV1, limited to one assembly of the record's own serial:
                    // id_sestava 4 gives WHERE (C_VYR_C.ID_SESTAVA = 4). It leaves out sqlSestava
                    // and the join of C_VYR_C to C_SESTAVA but keeps sqlPodsest, so its column
                    // list is shorter than FPV1's. The trailing space lets AND conditions follow.
                    return "SELECT C_VYROBA.DATCAS, C_VYROBA.PRACOVNIK, C_VYROBA.PC, " +
                            "C_VYR_C.VYR_C, C_VYR_C.VYR_C_EXP, C_VYR_C.VYRAZENO, C_VYR_C.ZAKAZKA, C_VYR_C.DODAVATEL, C_OBJEDNAVKA.OBJEDNAVKA, C_VYR_C.PRIJEMKA, " +
                            "C_VYR_C_2.VYR_C AS VYR_C_PODSEST, C_VYR_C_2.ZAKAZKA AS ZAKAZKA_PODSEST, C_VYR_C_2.DODAVATEL AS DODAVATEL_PODSEST, " +
                            "C_OBJEDNAVKA_2.OBJEDNAVKA AS OBJEDNAVKA_PODSEST, C_VYR_C_2.PRIJEMKA AS PRIJEMKA_PODSEST, " +
                            sqlPodsest + ", " +
                            "ROW_NUMBER() OVER (ORDER BY C_VYR_C.VYR_C DESC, C_SESTAVA_2.ID_SESTAVA DESC) AS RowNumber " +
                            "FROM C_VYROBA " +
                            "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                            "INNER JOIN C_VYR_C_PODSEST ON C_VYROBA.ID_VYROBA = C_VYR_C_PODSEST.ID_VYROBA " +
                            "INNER JOIN C_VYR_C AS C_VYR_C_2 ON C_VYR_C_PODSEST.ID_VYR_C = C_VYR_C_2.ID_VYR_C " +
                            "INNER JOIN C_SESTAVA AS C_SESTAVA_2 ON C_VYR_C_2.ID_SESTAVA = C_SESTAVA_2.ID_SESTAVA " +
                            "left outer JOIN C_OBJEDNAVKA AS C_OBJEDNAVKA_2 ON C_VYR_C_2.ID_OBJEDNAVKA = C_OBJEDNAVKA_2.ID_OBJEDNAVKA " +
                            "left outer JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA " +
                            "WHERE (C_VYR_C.ID_SESTAVA = " + id_sestava + ") ";
                case "FPV3":
                    // Same count wrapper text as FZ2.
                    return "SELECT COUNT(*) FROM (" + sql + ") AS tabRowsCount";
                case "FPV4":
                    // Same page wrapper text as FZ3; the passed query must carry RowNumber.
                    return "WITH tabRowNumber AS ( " + sql + ") SELECT * FROM tabRowNumber WHERE RowNumber BETWEEN " + Od + " AND " + Do + ";";

                // Any other code returns an empty string instead of throwing, and so does null,
                // since a null string matches no case label.
                default:
                    return "";
            }

        }

        #region Combo
        /// <summary>
        /// Načte potřebný SQL dotaz pro combobox.
        /// </summary>
        /// <param name="parametr">SQL parametr</param>
        /// <returns>Výstupem je příslušný SQL dotaz</returns>
        public static string TAB_OPERACE_POR_CISLO(string parametr) {
           // Unknown codes return this empty string.
           string sqlNaplnTabulkuZobr = string.Empty;

            switch (parametr) {
                case "ID_OPERACE":
                    // Builds the OPERACE label by joining POPIS_OPERACE, the text ', PRACOVISTE: '
                    // and PRACOVISTE with +. Under SQL Server's default settings, a null in either
                    // column makes the whole label null. ORDER BY can name the alias OPERACE
                    // because SQL Server resolves select-list aliases there.
                    return sqlNaplnTabulkuZobr = "SELECT ID_OPERACE, POPIS_OPERACE + ', PRACOVISTE: '+ PRACOVISTE AS OPERACE FROM C_OPERACE " +
                                          " ORDER BY OPERACE";

                case "ID_TEST_PROCEDURA":
                    // Id first and name second, as the combo's value and text columns, sorted by
                    // name.
                    return sqlNaplnTabulkuZobr = "SELECT ID_TEST_PROCEDURA, TEST_PROCEDURA FROM C_TEST_PROCEDURA ORDER BY TEST_PROCEDURA";
                default:                     
                    return sqlNaplnTabulkuZobr;
            }
        }

        public static string NaplnComboSestava() {
            // Returns the assembly ids followed by the sqlSestava text as the remaining select
            // items, highest id first. No space is added before FROM, so sqlSestava must end with
            // whitespace for this to form a statement.
            string sqlNaplnTabulkuZobr = "SELECT C_SESTAVA.ID_SESTAVA, " + sqlSestava +
                                          "FROM C_SESTAVA ORDER BY C_SESTAVA.ID_SESTAVA DESC";
            return sqlNaplnTabulkuZobr;
        }
        #endregion

        #region Tester
        /// <summary>
        /// Načte potřebný SQL dotaz pro Tester - tab_FlashProvoz_Test.
        /// </summary>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string T_TestList(string vyr_c, int id_operace_por_cislo) {
            // Lists the test runs of one serial at one step, latest DATCAS first. vyr_c is escaped
            // before quoting, so AB'1 is written as 'AB''1'. The step number is also placed inside
            // quotes, for example '12'.
            string sql1 = "SELECT ID_VYROBA_TEST, STAV, DATCAS " +
                                   "FROM C_VYROBA_TEST INNER JOIN C_VYR_C ON C_VYROBA_TEST.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                                   string.Format("WHERE VYR_C = '{0}' AND ID_OPERACE_POR_CISLO = '{1}' ", EscapeSqlLiteral(vyr_c), id_operace_por_cislo) +
                                   "ORDER BY DATCAS DESC";
            return sql1;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro Tester - tab_FlashProvoz_Test.
        /// </summary>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string T_TestValues(string id_vyroba_test) {
            // Reads every measured row of one test run, ordered by POR_CISLO; the id arrives as
            // text and is escaped before quoting.
            string sql1 = "SELECT STAV, POR_CISLO, PARAMETR, NAMERENO FROM C_TEST WHERE ID_VYROBA_TEST = '" + EscapeSqlLiteral(id_vyroba_test) + "' ORDER BY POR_CISLO";
            return sql1;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro Tester - tab_FlashProvoz_Test.
        /// </summary>
        /// <param name="txtVyrC">Výrobní číslo</param>
        /// <param name="ID_POR_CISLO">ID pro_číslo</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string T_Tdelta(string txtVyrC, int ID_POR_CISLO) {
            // Returns STAV and DATCAS of the production records for one serial at one step
            // position. The serial is escaped and written as an N'...' Unicode literal.
            // ID_POR_CISLO is compared with the POR_CISLO column, so 3 gives POR_CISLO = 3. The
            // inner join to C_SESTAVA adds no columns but drops records whose serial has no
            // assembly row.
            string sql1 = "SELECT C_VYROBA.STAV, C_VYROBA.DATCAS, C_OPERACE_POR_CISLO.POR_CISLO " +
                    "FROM C_VYROBA " +
                    "INNER JOIN C_OPERACE_POR_CISLO ON C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO " +
                    "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                    "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                    "WHERE (C_VYR_C.VYR_C = N'" + EscapeSqlLiteral(txtVyrC) + "') AND (C_OPERACE_POR_CISLO.POR_CISLO = " + ID_POR_CISLO + ")";
            return sql1;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro Tester - tab_FlashProvoz_Test.
        /// </summary>
        /// <param name="txtVyrC">Výrobní číslo</param>
        /// <param name="ID_POR_CISLO">ID pro_číslo</param>
        /// <param name="parametr">SQL parametr</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string T_HodnotaMinula(string txtVyrC, int ID_POR_CISLO, string parametr) {
            // Finds stored values of one parameter for a serial at one step position. A C_VYROBA
            // record is tied to the C_VYROBA_TEST run of the same step with exactly the same
            // DATCAS, and C_TEST then supplies all columns of that run's rows. parametr loses its
            // first character, so #ABC looks up PARAMETR ABC and a one-character code looks up an
            // empty name. An empty string makes Substring throw ArgumentOutOfRangeException, and
            // null throws NullReferenceException.
            string sql1 = "SELECT C_VYROBA.DATCAS, C_OPERACE_POR_CISLO.POR_CISLO, C_TEST.* " +
                                "FROM C_VYROBA " +
                                    "INNER JOIN C_OPERACE_POR_CISLO ON C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO " +
                                    "INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                                    "INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA " +
                                    "INNER JOIN C_VYROBA_TEST on (C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_VYROBA_TEST.ID_OPERACE_POR_CISLO and C_VYROBA.DATCAS = C_VYROBA_TEST.DATCAS) " +
                                    "INNER JOIN C_TEST on C_VYROBA_TEST.ID_VYROBA_TEST = C_TEST.ID_VYROBA_TEST " +
                            "WHERE (C_VYR_C.VYR_C = N'" + EscapeSqlLiteral(txtVyrC) + "') AND (C_OPERACE_POR_CISLO.POR_CISLO = " + ID_POR_CISLO + ")" +
                            "and (C_TEST.PARAMETR = N'" + EscapeSqlLiteral(parametr.Substring(1, (parametr.Length - 1))) + "')";
            return sql1;
        }
        #endregion

        #region GRID2
        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid2 - tab_FlashKontrola.
        /// </summary>
        /// <param name="pozice">Pozice v řádku</param>
        /// <param name="id_operace_por_cislo">id_operace_por_cislo</param>
        /// <param name="id_vyr_c">Výrobní číslo</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FTK_TAB_PARAMETR_POR_CISLO(int pozice, int id_operace_por_cislo, uint id_vyr_c) {
            // Produces one row per parameter of a step for one serial, ordered by POR_CISLO. STAV,
            // TEST and ULOZENO start as bit 0, NAMERENO as a null nvarchar(10) and PATH as empty
            // text, and pozice becomes a constant column, so 2 gives 2 AS POZICE. The nested ON
            // clauses bind inside out: the serial is reached through C_VYROBA, C_VYR_C_PODSEST and
            // the linked serial's IMEI row, then matched to the step by ID_SESTAVA. The list
            // repeats once per such match. The outer joins keep parameters lacking a quantity or
            // condition.
            string sql2 = "SELECT dbo.C_PARAMETR_POR_CISLO.ID_PARAMETR_POR_CISLO, dbo.C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO, " +
                            "dbo.C_VYR_C.ID_VYR_C, CONVERT(bit, 0, 1) AS STAV, CONVERT(bit, 0, 1) AS TEST, CONVERT(bit, 0, 1) AS ULOZENO, " +
                            pozice + " AS POZICE, dbo.C_PARAMETR_POR_CISLO.POR_CISLO, dbo.C_VYR_C.VYR_C, dbo.IMEI.IMEI, " +
                            "dbo.C_VELICINA.VELICINA, dbo.C_PARAMETR_POR_CISLO.POPIS, dbo.C_PARAMETR_POR_CISLO.PARAMETR, " +
                            "CONVERT(nvarchar(10), NULL, 1) AS NAMERENO, dbo.C_PODMINKA.PODMINKA, " +
                            "dbo.C_PARAMETR_POR_CISLO.HODNOTA, dbo.C_JEDNOTKA.JEDNOTKA, '' AS PATH, " + sqlSestava +

                            " FROM dbo.C_VELICINA RIGHT OUTER JOIN dbo.C_PARAMETR_POR_CISLO INNER JOIN " +
                            "dbo.C_OPERACE_POR_CISLO ON dbo.C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO = dbo.C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO " +
                            "INNER JOIN dbo.C_SESTAVA ON dbo.C_OPERACE_POR_CISLO.ID_SESTAVA = dbo.C_SESTAVA.ID_SESTAVA INNER JOIN " +
                            "dbo.C_VYR_C_PODSEST INNER JOIN dbo.C_VYR_C AS C_VYR_C_PODSESTAVA ON dbo.C_VYR_C_PODSEST.ID_VYR_C = C_VYR_C_PODSESTAVA.ID_VYR_C " +
                            "INNER JOIN dbo.IMEI ON C_VYR_C_PODSESTAVA.VYR_C = dbo.IMEI.VYR_C INNER JOIN " +
                            "dbo.C_VYROBA ON dbo.C_VYR_C_PODSEST.ID_VYROBA = dbo.C_VYROBA.ID_VYROBA INNER JOIN " +
                            "dbo.C_VYR_C ON dbo.C_VYROBA.ID_VYR_C = dbo.C_VYR_C.ID_VYR_C ON dbo.C_OPERACE_POR_CISLO.ID_SESTAVA = dbo.C_VYR_C.ID_SESTAVA " +
                            "LEFT OUTER JOIN dbo.C_PODMINKA ON dbo.C_PARAMETR_POR_CISLO.ID_PODMINKA = dbo.C_PODMINKA.ID_PODMINKA ON " +
                            "dbo.C_VELICINA.ID_VELICINA = dbo.C_PARAMETR_POR_CISLO.ID_VELICINA LEFT OUTER JOIN dbo.C_JEDNOTKA " +
                            "ON dbo.C_VELICINA.ID_JEDNOTKA = dbo.C_JEDNOTKA.ID_JEDNOTKA " +

                            "WHERE (dbo.C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo + ") AND (dbo.C_VYR_C.ID_VYR_C = " + id_vyr_c + ") " +
                            "ORDER BY dbo.C_PARAMETR_POR_CISLO.POR_CISLO";
            return sql2;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid2 - tab_FlashKontrola - Požadavek na procházení vzorku - tab_FlashKontrol_Vzorek.
        /// </summary>
        /// <param name="pozice">Pozice v řádku</param>
        /// <param name="vyr_c_modem">Výrobní číslo modemu</param>
        /// <param name="id_operace_por_cislo">id_operace_por_cislo</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FTK_TAB_PARAMETR_POR_CISLO_VZOREK(int pozice, string vyr_c_modem, int id_operace_por_cislo) {
            // Uses the same column list as FTK_TAB_PARAMETR_POR_CISLO, but pairs each parameter of
            // the step with the C_VYR_C row whose VYR_C equals the escaped vyr_c_modem. That join
            // has no link to the parameter, so it acts as a filter on the serial text. C_PODMINKA
            // and C_VELICINA are inner joins here, so a parameter missing either is left out. With
            // no IMEI row for the serial, the result is empty. sqlSestava meets FROM with no
            // space.
            string sql2 = "SELECT" +
                            " C_PARAMETR_POR_CISLO.ID_PARAMETR_POR_CISLO, " +
                            " C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO," +
                            " C_VYR_C.ID_VYR_C," +
                            " CONVERT(bit, 0, 1) AS STAV," +
                            " CONVERT(bit, 0, 1) AS TEST," +
                            " CONVERT(bit, 0, 1) AS ULOZENO," + pozice + "AS POZICE, " +
                            " C_PARAMETR_POR_CISLO.POR_CISLO," +
                            " C_VYR_C.VYR_C," +
                            " IMEI.IMEI," +
                            " C_VELICINA.VELICINA," +
                            " C_PARAMETR_POR_CISLO.POPIS," +
                            " C_PARAMETR_POR_CISLO.PARAMETR," +
                            " CONVERT(nvarchar(10), NULL, 1) AS NAMERENO," +
                            " C_PODMINKA.PODMINKA, " +
                            " C_PARAMETR_POR_CISLO.HODNOTA," +
                            " C_JEDNOTKA.JEDNOTKA, " +
                            " '' AS PATH," +
                            sqlSestava + 
                            "FROM C_PARAMETR_POR_CISLO" +
                            " INNER JOIN C_PODMINKA ON C_PODMINKA.ID_PODMINKA = C_PARAMETR_POR_CISLO.ID_PODMINKA " +
                            " INNER JOIN C_VELICINA ON C_VELICINA.ID_VELICINA = C_PARAMETR_POR_CISLO.ID_VELICINA" +
                            " LEFT OUTER JOIN C_JEDNOTKA ON C_JEDNOTKA.ID_JEDNOTKA = C_VELICINA.ID_JEDNOTKA " +
                            " INNER JOIN C_OPERACE_POR_CISLO ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO " +
                            " INNER JOIN C_SESTAVA ON C_SESTAVA.ID_SESTAVA = C_OPERACE_POR_CISLO.ID_SESTAVA" +
                            " INNER JOIN C_VYR_C ON C_VYR_C.VYR_C = '" + EscapeSqlLiteral(vyr_c_modem) + "'" +
                            " INNER JOIN IMEI ON IMEI.VYR_C = C_VYR_C.VYR_C" +
                            " WHERE C_PARAMETR_POR_CISLO.ID_OPERACE_POR_CISLO = '" + id_operace_por_cislo + "'" +
                            " ORDER BY C_PARAMETR_POR_CISLO.POR_CISLO";
            return sql2;
        }
        #endregion

        #region GRID3
        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid3 - tab_FlashZavada.
        /// </summary>
        /// <param name="id_vyr_c">Výrobní číslo</param>
        /// <param name="id_operace_por_cislo">id_operace_por_cislo</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FZ_TAB_OPERACE_POR_CISLO(uint id_vyr_c, int id_operace_por_cislo) {

            // For each step at which the serial has a production record, counts its C_ZAVADA rows
            // with STAV 0 as ZAVADA and with STAV 1 as OPRAVENO. Rows are grouped by the step
            // their C_DIL part belongs to. The outer joins keep steps without such rows, and there
            // the counts come back null rather than 0. Both HAVING clauses test grouped columns
            // only, so they act as plain row filters. sqlSestava meets FROM with no space.
            string sql3 = "SELECT C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO, C_OPERACE_POR_CISLO.ID_OPERACE, C_OPERACE_POR_CISLO.ID_SESTAVA, " +
                            "ZAVADA.ID_VYR_C, ZAVADA.VYR_C, ZAVADA.ZAVADA, OPRAVENO.OPRAVENO, " + sqlOperace + ", " + sqlSestava +

                            "FROM C_SESTAVA RIGHT OUTER JOIN (SELECT C_DIL_1.ID_OPERACE_POR_CISLO, COUNT(*) AS ZAVADA, C_ZAVADA_1.ID_VYR_C, " +

                            "C_VYR_C_1.VYR_C " +
                            "FROM C_ZAVADA AS C_ZAVADA_1 INNER JOIN " +
                                "C_DIL AS C_DIL_1 ON C_ZAVADA_1.ID_DIL = C_DIL_1.ID_DIL INNER JOIN " +
                                "C_VYR_C AS C_VYR_C_1 ON C_ZAVADA_1.ID_VYR_C = C_VYR_C_1.ID_VYR_C " +
                            "GROUP BY C_ZAVADA_1.STAV, C_DIL_1.ID_OPERACE_POR_CISLO, C_ZAVADA_1.ID_VYR_C, C_VYR_C_1.VYR_C " +
                            "HAVING (C_ZAVADA_1.STAV = 0) AND (C_ZAVADA_1.ID_VYR_C = " + id_vyr_c + ")) AS ZAVADA " +
                                "RIGHT OUTER JOIN C_VYROBA INNER JOIN C_OPERACE_POR_CISLO INNER JOIN " +
                                "C_OPERACE ON C_OPERACE_POR_CISLO.ID_OPERACE = C_OPERACE.ID_OPERACE ON " +
                                "C_VYROBA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO " +

                                "LEFT OUTER JOIN (SELECT C_DIL.ID_OPERACE_POR_CISLO, COUNT(*) AS OPRAVENO, C_ZAVADA.ID_VYR_C, C_VYR_C.VYR_C " +
                                    "FROM C_ZAVADA " +
                                        "INNER JOIN C_DIL ON C_ZAVADA.ID_DIL = C_DIL.ID_DIL " +
                                        "INNER JOIN C_VYR_C ON C_ZAVADA.ID_VYR_C = C_VYR_C.ID_VYR_C " +
                                    "GROUP BY C_ZAVADA.STAV, C_DIL.ID_OPERACE_POR_CISLO, C_ZAVADA.ID_VYR_C, C_VYR_C.VYR_C " +
                                    "HAVING (C_ZAVADA.STAV = 1) AND (C_ZAVADA.ID_VYR_C = " + id_vyr_c + ")) AS OPRAVENO ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = OPRAVENO.ID_OPERACE_POR_CISLO " +
                            "ON ZAVADA.ID_OPERACE_POR_CISLO = C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO ON C_SESTAVA.ID_SESTAVA = C_OPERACE_POR_CISLO.ID_SESTAVA " +

                            "WHERE (C_VYROBA.ID_VYR_C = " + id_vyr_c + ") ";
                            // A step id of 0 means no step filter: 0 lists every step of the
                            // serial, while 12 appends AND
                            // (C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = 12).
                            if (!id_operace_por_cislo.Equals(0))
                            sql3 = sql3 + "AND (C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO = " + id_operace_por_cislo + ") ";
                            // ORDER BY is appended last so it follows any optional filter. Rows
                            // come by assembly, then highest POR_CISLO first.
                            sql3 = sql3 + "ORDER BY C_OPERACE_POR_CISLO.ID_SESTAVA, C_OPERACE_POR_CISLO.POR_CISLO DESC";
            return sql3;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid3 - tab_FlashZavada - FZ_TAB_OBRAZEK.
        /// </summary>
        /// <param name="id_vyr_c">Výrobní číslo</param>
        /// <param name="id_sestava">Id sestavy</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FZ_TAB_OBRAZEK(uint id_vyr_c, int id_sestava) {
            // Lists the pictures of one assembly whose version fits the serial. A C_VYR_C row
            // matches when its VERZE_DPS equals the picture's or is '-', and likewise for REVIZE.
            // The condition on v.ID_VYR_C keeps only rows joined to that serial, sorted by
            // OBRAZEK.
            string sql2 = "SELECT d.OBRAZEK, d.SOUBOR, d.VERZE_DPS, d.REVIZE, d.ID_OPERACE_POR_CISLO " +
                            "FROM C_OBRAZEK d LEFT JOIN C_VYR_C v ON v.VERZE_DPS in (d.VERZE_DPS, null, '-') AND v.REVIZE in (d.REVIZE, null, '-') " +
                            "WHERE d.ID_SESTAVA = " + id_sestava + " AND v.ID_VYR_C = '" + id_vyr_c + "' " +
                            "ORDER BY d.OBRAZEK";
            return sql2;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid3 - tab_FlashZavada - FZ_TAB_DIL.
        /// </summary>
        /// <param name="id_vyr_c">Výrobní číslo</param>
        /// <param name="id_sestava">Id sestavy</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FZ_TAB_DIL(uint id_vyr_c, int id_sestava) {
            // Lists the parts with AKTIVNI = 1 of one assembly whose VERZE_DPS and REVIZE equal
            // the serial's exactly. Unlike FZ_TAB_OBRAZEK, a '-' value gets no special match.
            // There is no ORDER BY, so row order is left to the server.
            string sql3 = "SELECT d.ID_DIL, d.DIL, d.POPIS, d.VERZE_DPS, d.REVIZE, d.ID_OPERACE_POR_CISLO " +
                                "FROM C_DIL d LEFT JOIN C_VYR_C v ON v.VERZE_DPS = d.VERZE_DPS AND v.REVIZE = d.REVIZE " +
                                "WHERE d.AKTIVNI = 1 AND d.ID_SESTAVA = " + id_sestava + " AND v.ID_VYR_C = '" + id_vyr_c + "' " ;
            return sql3;
        }

        /// <summary>
        /// Načte potřebný SQL dotaz pro DataGrid3 - tab_FlashZavada - FZ_TAB_ZAVADA.
        /// </summary>
        /// <param name="id_vyr_c">Výrobní číslo</param>
        /// <returns>Vrací potřebný SQL dotaz</returns>
        public static string FZ_TAB_ZAVADA(uint id_vyr_c) {
            // Returns every C_ZAVADA row of one serial, earliest DATCAS first and by POPIS within
            // the same time. The uint id is written as plain digits, so 1050 gives ID_VYR_C =
            // 1050.
            string sql4 = "SELECT C_ZAVADA.ID_ZAVADA, C_ZAVADA.STAV, C_ZAVADA.REP, C_ZAVADA.DATCAS, " +
                            "C_ZAVADA.PRACOVNIK, C_ZAVADA.DATCAS_OPRAV, C_ZAVADA.PRACOVNIK_OPRAV, C_ZAVADA.ID_OPERACE, C_ZAVADA.POPIS_ZAVADY, C_ZAVADA.ID_DIL, " +
                            "C_ZAVADA.DIL, C_ZAVADA.POPIS, C_ZAVADA.POPIS_OPRAV, C_ZAVADA.ID_VYR_C " +
                            "FROM C_ZAVADA WHERE (C_ZAVADA.ID_VYR_C = " + id_vyr_c + ") ORDER BY C_ZAVADA.DATCAS, C_ZAVADA.POPIS";
            return sql4;
        }
        #endregion
    }
}
