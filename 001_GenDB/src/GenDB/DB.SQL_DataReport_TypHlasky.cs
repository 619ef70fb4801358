/*
 * Builds SQL text for report, sensor-check and test lookups, and holds shared static state for the
 * rest of the program. The R_ builders and VYR_C_TAB only return a command string for the caller
 * to run, while KontrolaCidla_Info, HodnotyTestu, DatumPosledniTest and Cidlo_INI run their query
 * on Con and either return one value as text or write the rows to a file. Free-text arguments
 * placed inside quoted SQL literals pass through Esc first, while numeric ids are concatenated
 * directly. Alongside sit reusable column expressions, the TypHlasky message kinds with two
 * delegates, a text-to-Typ_heslo map with the current heslo value, and an ERR class that reports
 * exceptions in message boxes.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Data;

namespace GenDB
{
    public static partial class DB
    {
        //////////////////////////////////////////////SQL////////////////////////////////////////////////////////
        // GenPrint_DataReport().....................................
        //sestava - operace
        public static string R_DataReport_Zarucak(uint id_vyr_c)
        {
            // Each C_VYROBA record of the item with STAV = 1 is joined through C_VYR_C_PODSEST to
            // its sub-assembly serial numbers, and then to their C_SESTAVA under the alias
            // C_SESTAVA_2. The unaliased C_SESTAVA describes the parent item. The inner joins drop
            // production records that have no sub-assembly rows. The left join keeps items with no
            // order, so OBJEDNAVKA is null for them. Rows come sorted by sub-assembly name,
            // descending.
            string komanda = @"SELECT C_VYROBA.DATCAS, C_VYROBA.PRACOVNIK, C_VYROBA.PC, C_VYR_C.ID_VYR_C, C_SESTAVA.SESTAVA, C_VYR_C.VYR_C, C_VYR_C.ZAKAZKA, C_OBJEDNAVKA.OBJEDNAVKA, C_SESTAVA_2.ID_SESTAVA AS ID_PODSEST, C_VYR_C_2.ID_VYR_C AS ID_VYR_C_PODSEST, C_VYR_C_2.VYR_C AS VYR_C_PODSEST, C_SESTAVA_2.SESTAVA AS PODSESTAVA, C_SESTAVA_2.KOD_PELMELIO, C_SESTAVA_2.VYKR_C FROM C_VYROBA INNER JOIN C_VYR_C ON C_VYROBA.ID_VYR_C = C_VYR_C.ID_VYR_C INNER JOIN C_VYR_C_PODSEST ON C_VYROBA.ID_VYROBA = C_VYR_C_PODSEST.ID_VYROBA INNER JOIN C_VYR_C AS C_VYR_C_2 ON C_VYR_C_PODSEST.ID_VYR_C = C_VYR_C_2.ID_VYR_C INNER JOIN C_SESTAVA AS C_SESTAVA_2 ON C_SESTAVA_2.ID_SESTAVA = C_VYR_C_2.ID_SESTAVA INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA LEFT OUTER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA WHERE (C_VYROBA.ID_VYR_C = " + id_vyr_c + ") AND (C_VYROBA.STAV = 1) ORDER BY C_SESTAVA_2.SESTAVA DESC";
            // The command is only built here; whoever calls this runs it.
            return komanda;
        }

        // GenPrint_DataReport().....................................
        //sestava - skupina
        public static string R_DataReport_Paletak_Skupina(uint id_vyr_c)
        {
            // Returns every pallet row of the item; its SKUPINA and CISLO columns have the same
            // shape as the two parameters of R_DataReport_Paletak_Paleta.
            string komanda = @"SELECT  C_PALETA.SKUPINA, C_PALETA.CISLO, C_PALETA.MAX_CISLO FROM C_PALETA WHERE C_PALETA.ID_VYR_C = " + id_vyr_c;
            return komanda;
        }

        // GenPrint_DataReport().....................................
        //sestava - paleta cislo, skupina
        public static string R_DataReport_Paletak_Paleta(string skupina, string cislo)
        {
            // Lists all items on one pallet, chosen by group and number, in POR_CISLO order. Esc
            // keeps a value such as O'Neil inside its quotes as 'O''Neil'.
            string komanda = @"SELECT C_PALETA.SKUPINA, C_PALETA.CISLO, C_PALETA.POR_CISLO, C_PALETA.MAX_CISLO, C_VYR_C.VYR_C, C_VYR_C.ZAKAZKA, C_OBJEDNAVKA.OBJEDNAVKA, C_SESTAVA.SESTAVA FROM C_PALETA INNER JOIN C_VYR_C ON C_PALETA.ID_VYR_C = C_VYR_C.ID_VYR_C INNER JOIN C_SESTAVA ON C_VYR_C.ID_SESTAVA = C_SESTAVA.ID_SESTAVA LEFT OUTER JOIN C_OBJEDNAVKA ON C_VYR_C.ID_OBJEDNAVKA = C_OBJEDNAVKA.ID_OBJEDNAVKA WHERE (C_PALETA.SKUPINA = '" + Esc(skupina) + "') AND (C_PALETA.CISLO = '" + Esc(cislo) + "') ORDER BY C_PALETA.POR_CISLO";
            return komanda;
        }

        // GenPrint_DataReport().....................................
        public static string R_DataReport_Paletak_Databook(string vyr_c)
        {
            // Convert.ToInt32 throws FormatException on text that is not an integer and turns null
            // into 0, so only a number reaches the WHERE clause. ID DESC puts the row with the
            // highest ID first.
            string komanda = @"SELECT Rozsah_P1 FROM SQLSRV01.dbo.NastaveniNANOELCOR WHERE (VYR_C = " + Convert.ToInt32(vyr_c) + ") ORDER BY ID DESC";              
            return komanda;
        }

        //....................KONTROLA CIDLA1.........formCidla_1.....checkCidlo.....Result.................
        public static string KontrolaCidla_Dilec(uint vyr_c)
        {
            // The serial number goes into an NVARCHAR variable that is passed to the table-valued
            // function PrikazDilec, all in one batch; for example, 1234 gives SET
            // @VyrobniCislo=N'1234'.
            string komanda = "DECLARE @VyrobniCislo NVARCHAR(100);" +
                            "SET @VyrobniCislo=N'" + vyr_c + "';" +
                            "SELECT * FROM [dbo].PrikazDilec(@VyrobniCislo)";
            return komanda;
        }

        //....................KONTROLA CIDLA1 ........formCidla_1.....checkCidlo.....Result.................
        public static string KontrolaCidla_Info(uint vyr_c, string parametr, params string[] podminkaOperace)
        {
            // parametr is placed right after TOP 1 and must name the column to read. The closing
            // quote of the VyrCislo literal is added in the branch below, not here.
            string komanda =
                        @"SELECT TOP 1" + parametr + @"
                        FROM Cidla.VERIS.TabulkaPrevodniku
                        WHERE VyrCislo = '" + vyr_c;

            // With a condition, the quote is closed and the first element is appended after
            // "Operace", so that element must be a whole comparison such as
            // podminkaOperace.rovnaSeNastaveni. This gives ...VyrCislo = '1234'AND Operace =
            // 'Nastaveni'. Any further elements are ignored.
            if (podminkaOperace != null && podminkaOperace.Length > 0) komanda += @"'AND Operace " + podminkaOperace[0];
            else komanda += @"'";

            // With the newest Cas first, TOP 1 picks the most recent matching row.
            komanda += @" ORDER BY Cas DESC";

            // Unlike the R_ builders, this runs the query on Con itself. A null from CommandScalar
            // is passed on as null, and any other value is returned as text.
            object objekt = CommandScalar(komanda, Con);
            if (objekt == null) return null;
            else return objekt.ToString();
        }

        //....................KONTROLA CIDLA1 ........formCidla_1.....btActualize_Click.....btLoadMasisSpecData_Click.....ini file.................
        public static void Cidlo_INI(uint vyr_c, string ini_file)
        {
            // Reads every Data line stored for the serial number, oldest Cas first, so the file
            // receives the lines in the order they were recorded.
            string komanda = @"SELECT Data FROM Cidla.VERIS.TabulkaPrevodniku WHERE (NOT (VyrCislo IS NULL)) AND (VyrCislo = N'" + vyr_c + "') ORDER BY Cas";

            DataTable tab = GetDataTable(komanda, Con);

            // Throwing before the file is touched means an existing ini file survives a lookup
            // that finds nothing.
            if (tab == null || tab.Rows.Count == 0) throw new Exception("Chyba pri Cidlo_INI()");
            // The old file is removed so the loop rebuilds it from scratch instead of adding to
            // old content.
            if (File.Exists(ini_file)) File.Delete(ini_file); // smaze cely soubor !!!

            for (int i = 0; i < tab.Rows.Count; i++)
            {
                // Each row becomes one line. The first AppendAllText call creates the file, and a
                // database NULL in Data (DBNull) writes an empty line.
                File.AppendAllText(ini_file, tab.Rows[i]["Data"].ToString() + Environment.NewLine);
            }
        }

        //....................TEST1 ........formTest.....Button02_Click.....txtNameSource.................
        public static string HodnotyTestu(string test_procedura, string popis_operace, uint vyr_c, string parametr)
        {
            // Goes from the test procedure and the operation description through
            // C_OPERACE_POR_CISLO to the recorded test runs of the item, and reads NAMERENO for
            // one parameter. The query has no ORDER BY, so when several runs match, which row
            // comes back first is not fixed.
            string komanda = @"SELECT C_TEST.NAMERENO
                        FROM C_OPERACE_POR_CISLO

                        --C_TEST_PROCEDURA
                        INNER JOIN C_TEST_PROCEDURA
                        ON C_OPERACE_POR_CISLO.ID_TEST_PROCEDURA = C_TEST_PROCEDURA.ID_TEST_PROCEDURA 

                        --C_OPERACE
                        INNER JOIN C_OPERACE
                        ON C_OPERACE_POR_CISLO.ID_OPERACE= C_OPERACE.ID_OPERACE

                        --C_VYROBA_TEST
                        INNER JOIN C_VYROBA_TEST
                        ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO= C_VYROBA_TEST.ID_OPERACE_POR_CISLO

                        --C_VYR_C
                        INNER JOIN C_VYR_C
                        ON C_VYROBA_TEST.ID_VYR_C= C_VYR_C.ID_VYR_C

                        --C_TEST
                        INNER JOIN C_TEST
                        ON C_VYROBA_TEST.ID_VYROBA_TEST= C_TEST.ID_VYROBA_TEST

                        --PARAMETRY:
                        WHERE C_TEST_PROCEDURA.TEST_PROCEDURA= '" + Esc(test_procedura) + @"'
                            AND C_OPERACE.POPIS_OPERACE = '" + Esc(popis_operace) + @"'  
                            AND C_VYR_C.VYR_C = '" + vyr_c + @"'
                            AND C_TEST.PARAMETR = '" + Esc(parametr) + @"'";

            // A null scalar is returned as null; anything else is returned as its string form.
            object objekt = CommandScalar(komanda, Con);
            if (objekt == null) return null;
            else return objekt.ToString();
        }

        //....................TEST1 ........formTest.....Button02_Click.....txtNameSource.................
        public static string DatumPosledniTest(string test_procedura, string popis_operace, uint vyr_c)
        {
            // Uses the same joins as HodnotyTestu without C_TEST, so it looks at runs rather than
            // measured values. Because MAX is an aggregate, the query yields one row even when no
            // run matches, and that row holds a database NULL.
            string komanda = @"SELECT MAX(DATCAS)
                        FROM C_OPERACE_POR_CISLO

                        --C_TEST_PROCEDURA
                        INNER JOIN C_TEST_PROCEDURA
                        ON C_OPERACE_POR_CISLO.ID_TEST_PROCEDURA = C_TEST_PROCEDURA.ID_TEST_PROCEDURA 

                        --C_OPERACE
                        INNER JOIN C_OPERACE
                        ON C_OPERACE_POR_CISLO.ID_OPERACE= C_OPERACE.ID_OPERACE

                        --C_VYROBA_TEST
                        INNER JOIN C_VYROBA_TEST
                        ON C_OPERACE_POR_CISLO.ID_OPERACE_POR_CISLO= C_VYROBA_TEST.ID_OPERACE_POR_CISLO

                        --C_VYR_C
                        INNER JOIN C_VYR_C
                        ON C_VYROBA_TEST.ID_VYR_C= C_VYR_C.ID_VYR_C

                        --PARAMETRY:
                        WHERE C_TEST_PROCEDURA.TEST_PROCEDURA= '" + Esc(test_procedura) + @"'
                            AND C_OPERACE.POPIS_OPERACE = '" + Esc(popis_operace) + @"'  
                            AND C_VYR_C.VYR_C = '" + vyr_c + @"'";

            // As in HodnotyTestu, the scalar is converted to text, and a null result stays null.
            object objekt = CommandScalar(komanda, Con);
            if (objekt == null) return null;
            else return objekt.ToString();
        }

        // zdvojeni apostrofu v textovych hodnotach SQL
        private static string Esc(string text)
        {
            // Null passes through; concatenated into SQL, a null string adds nothing, so the
            // literal ends up as ''.
            if (text == null) return null;
            // Doubling an apostrophe is how SQL writes a quote inside a string literal: It's
            // becomes It''s, and the value can't end the literal early.
            return text.Replace("'", "''");
        }

        /////////////////////////// DALSI  /////////////////////

        //....................vlozeni vyroby  fromLista.......Button01_Click.....txtNameSource.................
        public static string VYR_C_TAB(uint id_vyr_c)
        {
            // Builds the query for the whole C_VYR_C row of one id; it is returned without being
            // run.
            string komanda = @"SELECT * FROM C_VYR_C WHERE ID_VYR_C = (" + id_vyr_c + ")";
            return komanda;
        }



        //////////////////////////////  DELEGATE  /////////////////////////////////////////////////////////////
        public delegate string Hlaska(string text, TypHlasky typ, bool plusText);
            
        public delegate void RefreshGrid(string table, int id);


        //////////////////////////  ENUM  ////////////////////////////////
        //hlasky na statusstrip/////////////////////////////////////
        public enum TypHlasky
        {
            /// <summary>
            /// Values are numbered from 0 in declaration order, so inserting a member shifts every
            /// later value, which matters wherever a value is stored or compared as a number. Names
            /// that differ only in case, such as err, Err and ERR, are separate values.
            /// </summary>
            err,
            ok,
            oper_ok,
            zlata,
            zlata_ok,
            pokyn,
            komunikaceOK,
            AkceUzivatele,
            Alert,
            CEKAM_HLACKA,
            CEKANI,
            Cekani,
            CekejNaKrabici,
            Chyba,
            chyba,
            ChybaVElKlavesa,
            Chyba_měření,
            Desku_zalozena,
            Displej,
            Done,
            eINPUT,
            ERR,
            Err,
            Error,
            ERROR_HLACKA,
            Error_povtor_posledni_operaci,
            HheeeOOoo_PFFUEEE,
            HLASKA,
            Hlaska,
            HlaskaChyba,
            HlaskaKlavesnice,
            HlaskaOK,
            HlaskaPripojSondu,
            HlaskaUspesneTestovani,
            HLAVICKA_VSTUP,
            Hotovo,
            Hotovo_muzete_pokrocit,
            Hr,
            Info,
            Info5,
            Konec,
            KONTROLA_LCD_ZACINA,
            LZE_Pokracovat,
            Mejdy_Pristroj_neodpojuj,
            NactiHlavicku,
            NasazenaRadiova,
            nechybel,
            Nespravne,
            NES_DISP_OK,
            NUL,
            OK,
            Ok,
            OK_HLACKA,
            OON,
            OperatorLinka,
            OVERUJI,
            Podrz_S4_ENTER,
            PonechatStisknuto,
            povedlose,
            pozor,
            PREPINACE_NEJSOU_OFF,
            prepnidipmos,
            Prepni_prepinace_do_polohy,
            PRILOZHLAV,
            PripojResitko,
            ProsimPouzeTlacitko,
            resetSMS15s,
            retez,
            SIM,
            Spoluprace,
            Stisknuto,
            Stop,
            stop,
            Success,
            Superduper,
            Test,
            testOK,
            Testujte_tlacitko,
            Testuju,
            Test_Chyba_vseobecna,
            TEST_ERR,
            Test_nok,
            Test_OK,
            Test_ok,
            Text_BlikaNapoziceNajedinko,
            TL_SW1a3,
            TL_SW1a3_Stop,
            upozorneni,
            V,
            VlozenoSIM,
            VlozSIM,
            Vloz_DPS,
            VLOZ_KLAVESU,
            Vloz_prepinace_DIP,
            Vsevishnij_gotov_EEE,
            vyborny,
            Warning,
            Zacni_Akci,
            Zadej_sestavu_v_TA,
            ZALOZ,
            Zalozit_DPS_do_pole,
            ZalozteDPS,
            zaloz_dps,
            ZavestiHlavicku,
            ZmackniSpravne,
            zmackni_S1,
            Zrus_Akci,
            VLOZ_BATERII,
            Výstraha
        }

        //////////////////////////////////////////////////////////////////////////
        //    HESLA
        //////////////////////////////////////////////////////////////////////////

        private static Dictionary<string, Typ_heslo> Heslo_text = new Dictionary<string, Typ_heslo>
          {
            {"<ADMIN_PASSWORD>", Typ_heslo.Admin},   //admin
            {"<POWER_PASSWORD>", Typ_heslo.Power},      //power user
            {"<HELIOS_HR_PASSWORD>", Typ_heslo.Helios},     //helios hr
            {"<HELIOS_FINANCE_PASSWORD>", Typ_heslo.Helios},     //helios finance          
            {"<SQL_PASSWORD>", Typ_heslo.SQL},    // sql login
            {"",Typ_heslo.None}  // defaut
          };

        public static bool tiskBarTender = false;

        //// vytvoreni sqlcommandu pro operace
        public static string sqlOperace = @"CONVERT(nvarchar(5), C_OPERACE_POR_CISLO.POR_CISLO) + ', ' + C_OPERACE.POPIS_OPERACE + ', PRACOVISTE: ' + C_OPERACE.PRACOVISTE AS OPERACE ";

        //// vytvoreni sqlcommandu pro sestavy
        public static string sqlSestava = @"CONVERT(nvarchar(5), C_SESTAVA.ID_SESTAVA) + ' ' +  ISNULL(C_SESTAVA.SESTAVA, '?') + ', KOD_PELMELIO: ' +  ISNULL(C_SESTAVA.KOD_PELMELIO, '???') + ', VYKR_C: ' + ISNULL(C_SESTAVA.VYKR_C, 'KP ???') + ', MOD: ' + ISNULL(C_SESTAVA.MOD, '--') + ', POZNAMKA: ' + ISNULL(C_SESTAVA.POZNAMKA, '--') + ', KOD_TP: ' + ISNULL(C_SESTAVA.KOD_TP, '--') AS SESTAV ";
        /// <summary>
        /// Gives the same expression as sqlSestava without the AS SESTAV alias, for clauses such as
        /// WHERE or GROUP BY where an alias cannot follow. Each nullable column is wrapped in
        /// ISNULL because one NULL would make the whole concatenation NULL. For example, a null MOD
        /// shows as "MOD: --" instead of blanking the text.
        /// </summary>
        public static string sqlSestava1 = @"CONVERT(nvarchar(5), C_SESTAVA.ID_SESTAVA) + ' ' +  ISNULL(C_SESTAVA.SESTAVA, '?') + ', KOD_PELMELIO: ' +  ISNULL(C_SESTAVA.KOD_PELMELIO, '???') + ', VYKR_C: ' + ISNULL(C_SESTAVA.VYKR_C, 'KP ???') + ', MOD: ' + ISNULL(C_SESTAVA.MOD, '--') + ', POZNAMKA: ' + ISNULL(C_SESTAVA.POZNAMKA, '--') + ', KOD_TP: ' + ISNULL(C_SESTAVA.KOD_TP, '--') ";


        //    //// vytvoreni sqlcommandu pro vyr_c podsestavy
        public static string sqlPodsestVyr_c = "C_VYR_C_2.VYR_C + ' ' +  CONVERT(nvarchar(5), C_SESTAVA_2.ID_SESTAVA) + ' ' + ISNULL(C_SESTAVA_2.SESTAVA, '?') + ', KOD_PELMELIO: ' + ISNULL(C_SESTAVA_2.KOD_PELMELIO, '???') + ', VYKR_C: ' + ISNULL(C_SESTAVA_2.VYKR_C, 'KP ???') + ', MOD: ' + ISNULL(C_SESTAVA_2.MOD, '--') + ', POZNAMKA: ' + ISNULL(C_SESTAVA_2.POZNAMKA, '--')  + ', KOD_TP: ' + ISNULL(C_SESTAVA_2.KOD_TP, '--') AS PODSESTAVA ";

        /// <summary>
        /// Gives the same expression as sqlPodsestVyr_c without the leading serial number. It
        /// refers to the alias C_SESTAVA_2, so it only fits queries that join C_SESTAVA under that
        /// alias, as R_DataReport_Zarucak does.
        /// </summary>
        public static string sqlPodsest = "CONVERT(nvarchar(5), C_SESTAVA_2.ID_SESTAVA) + ' ' + ISNULL(C_SESTAVA_2.SESTAVA, '?') + ', KOD_PELMELIO: ' + ISNULL(C_SESTAVA_2.KOD_PELMELIO, '???') + ', VYKR_C: ' + ISNULL(C_SESTAVA_2.VYKR_C, 'KP ???') + ', MOD: ' + ISNULL(C_SESTAVA_2.MOD, '--') + ', POZNAMKA: ' + ISNULL(C_SESTAVA_2.POZNAMKA, '--') + ', KOD_TP: ' + ISNULL(C_SESTAVA_2.KOD_TP, '--') AS PODSESTAVA ";

        //// vytvoreni sqlcommandu pro vyr_c
        public static string sqlVyr_c = "C_VYR_C.VYR_C + ', VYR_C_EXP: ' + ISNULL(C_VYR_C.VYR_C_EXP, '--') + ', ZAKAZKA: ' + ISNULL(C_VYR_C.ZAKAZKA, '--') + ', DODAVATEL: ' + ISNULL(C_VYR_C.DODAVATEL, '--') + ', OBJEDNAVKA: ' + ISNULL(C_OBJEDNAVKA.OBJEDNAVKA, '--') + ', PRIJEMKA: ' + ISNULL(C_VYR_C.PRIJEMKA, '--') AS VYR_C ";

        //// vytvoreni sqlcommandu pro zavady
        public static string sqlZavada = "'DIL: ' + C_ZAVADA.DIL + ', POPIS: ' + ISNULL(C_ZAVADA.POPIS, '--') + ', POPIS_ZAVADY: ' + ISNULL(C_ZAVADA.POPIS_ZAVADY, '--') AS ZAVADA ";


        /// <summary>
        /// Shared static value that starts at 0 until some code assigns it.
        /// </summary>
        public static int id_sestava2 = 0;
        /// <summary>
        /// Starts null, so readers must expect null until a table has been assigned.
        /// </summary>
        public static DataTable tabTest = null;


        //////////////////////////// OPERACE  /////////////////////////////////
        //zlate operace
        public struct podminkaOperace
        {
            /// <summary>
            /// Each fragment completes "Operace " in KontrolaCidla_Info and therefore starts with
            /// its own comparison operator. The struct only groups these static constants.
            /// </summary>
            public static readonly string rovnaSeNastaveni = "= 'Nastaveni'";
            /// <summary>
            /// With &lt;&gt; the query skips rows for that operation instead of selecting them.
            /// </summary>
            public static readonly string neobsahujeKontrolaTesteru = "<> 'Kontrola na testeru'";
            
        }


        /// <summary>
        /// Static, so the current Typ_heslo is shared by all callers; it starts at None.
        /// </summary>
        public static Typ_heslo heslo = Typ_heslo.None;
        private static string pracovnik = "";

        // Zobrazovani chyb
        public class ERR
        {
            //SQL EXCEPTION
            public void ERROR_Exception(Exception e)
            {
                // The whole dispatch sits in try, so if building or showing a message fails, the
                // generic box below is still shown.
                try
                {
                    // Only SqlException carries a Number to tell error kinds apart; any other
                    // exception shows its own message.
                    if (e is SqlException)
                    {
                        SqlException sqlex = (SqlException)e;
                        // SQL Server error 547 is a constraint conflict, such as deleting a row
                        // that is still referenced, and 2627 is a unique or primary key violation.
                        // Both show the same resource text as a warning, while any other SQL error
                        // shows its own message as an error.
                        if (sqlex.Number == 547)
                            MessageBox.Show(Ciselniky.Properties.Resources.ERROR_Exception,
                                "Exclamation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        else if (sqlex.Number == 2627)
                            MessageBox.Show(Ciselniky.Properties.Resources.ERROR_Exception,
                                "Exclamation", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        else
                            MessageBox.Show(sqlex.Message.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                        MessageBox.Show("System Error: " + e.Message.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    // Fallback when showing the detailed message itself threw.
                    MessageBox.Show("System Error: Výstup do logu", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
