/*
 * Serves as a shared static toolkit for recording test results. It resolves the machine's host
 * name and IPv4 address, holds the shared SQL connections and image list, maps TypHlasky values to
 * colours and beep sequences, and turns strings into SQL literal fragments. The XML path starts in
 * GetXMLSetup, which reads Testy.xml into rows of mask, file and procedure. TestVyr_c picks a row
 * index by regex, and GetParametrTable, GetTestProcedura and NastavTextForm_OperSest use that
 * index to find the row again. UlozTest writes tested rows to a timestamped text file and then
 * appends a line to helios_sql.txt. The SQL helpers run plain SQL text with a 120-second timeout
 * on a connection the caller supplies.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace GenDB
{
    public static partial class DB
    {
        /// <summary>
        /// Win32 message and scroll code. Passed to SendMessage, they ask a window to move its
        /// horizontal scroll bar to the left end.
        /// </summary>
        private const int WM_HSCROLL = 0x114;
        private const int SB_LEFT = 6;

        /// <summary>
        /// Cache filled by GetHostName_IP. Each property read overwrites it, so it only reflects
        /// the latest lookup.
        /// </summary>
        private static string _HostName;
        private static string _IP;

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, int wMsg, IntPtr wParam, IntPtr lParam);


        /// <summary>
        /// Every read does a fresh, blocking DNS lookup through GetHostName_IP. A lookup failure
        /// surfaces here as the exception from Dns.GetHostEntry.
        /// </summary>
        public static string HostName
        {
            get
            {
                GetHostName_IP();

                return _HostName;
            }
        }
        public static string IP
        {
            get
            {
                GetHostName_IP();

                return _IP;
            }
        }
        private static void GetHostName_IP()
        {
            _IP = "";
            _HostName = "";
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    _IP = ip.ToString();
                    _HostName = host.HostName;
                }
            }
        }

        /// <summary>
        /// Shared connections with no locking. Callers usually fill them with connections opened by
        /// SetSqlConnection, and they stay open until a caller closes them.
        /// </summary>
        private static SqlConnection _con;
        private static SqlConnection _conHelios;
        private static SqlConnection _conSQLHOLKUP;
        private static SqlConnection _conCIDLA;
        private static ImageList _imageList;

        public static SqlConnection Con { get => _con; set => _con = value; }
        public static SqlConnection ConHelios { get => _conHelios; set => _conHelios = value; }
        public static SqlConnection ConSQLHOLKUP { get => _conSQLHOLKUP; set => _conSQLHOLKUP = value; }
        public static SqlConnection ConCIDLA { get => _conCIDLA; set => _conCIDLA = value; }

        public static string Pracovnik { get => pracovnik; set => pracovnik = value; }
        public static ImageList ImageList { get => _imageList; set => _imageList = value; }
        /// <summary>
        /// Reads through _imageList, so ImageList must be assigned first, or this throws
        /// NullReferenceException.
        /// </summary>
        public static ImageList.ImageCollection Images { get => _imageList.Images; }
        /// <summary>
        /// Starts from LemonChiffon, so any value not listed, such as komunikaceOK, falls back to
        /// it. Only err turns red, and ok and oper_ok both give LightGreen.
        /// </summary>
        public static System.Drawing.Color Barva(TypHlasky typ)
        {
            System.Drawing.Color retval = System.Drawing.Color.LemonChiffon;
            switch (typ)
            {
                case TypHlasky.zlata_ok: retval = System.Drawing.Color.LemonChiffon; break;
                case TypHlasky.ok: retval = System.Drawing.Color.LightGreen; break;
                case TypHlasky.err: retval = System.Drawing.Color.IndianRed; break;
                case TypHlasky.oper_ok: retval = System.Drawing.Color.LightGreen; break;
                case TypHlasky.zlata: retval = System.Drawing.Color.LemonChiffon; break;
                case TypHlasky.pokyn: retval = System.Drawing.Color.LemonChiffon; break;
            }

            return retval;
        }
        /// <summary>
        /// Expects a dotted text of at least three parts whose second part is exactly "TypHlasky".
        /// The third part must match an enum member name, case-sensitively; for example,
        /// "X.TypHlasky.err" gives err. "A.TypHlasky" has no third part and fails with
        /// IndexOutOfRangeException. Parts after the third are ignored.
        /// </summary>
        public static TypHlasky getTypHlasky(string TypHlasky_string)
        {
            string[] S = TypHlasky_string.Split('.');
            if (S[1] != "TypHlasky") throw new Exception("Očekávám TypHlasky ne " + S[1]);

            foreach (TypHlasky i in Enum.GetValues(typeof(TypHlasky)))
            {
                if (i.ToString() == S[2]) return i;
            }
            throw new Exception("Neznámý TypHlasky." + S[2]);
        }

        /// <summary>
        /// Console.Beep blocks for each tone, so err and pokyn each take about 300 ms. err falls
        /// 2000→1500→1000 Hz and pokyn rises through the same tones. zlata and any unlisted value
        /// play nothing.
        /// </summary>
        public static void Zahraj(TypHlasky typ)
        {
            int delka = 100;
            switch (typ)
            {
                case TypHlasky.zlata_ok: Console.Beep(1000, 150); break;
                case TypHlasky.ok: Console.Beep(1000, 150); break;
                case TypHlasky.err: Console.Beep(2000, delka); Console.Beep(1500, delka); Console.Beep(1000, delka); break;
                case TypHlasky.oper_ok: Console.Beep(2000, delka * 3); break;
                case TypHlasky.pokyn: Console.Beep(1000, delka); Console.Beep(1500, delka); Console.Beep(2000, delka); break;
                case TypHlasky.komunikaceOK: Console.Beep(1000, delka); Console.Beep(1000, delka); break;

                default: break;
            }
        }

        /// <summary>
        /// Parses with the current culture and the default Float|AllowThousands style. Surrounding
        /// whitespace is accepted, but a whitespace-only string fails the parse and returns false.
        /// </summary>
        public static bool IsNumeric(string text)
        {

            if (!String.IsNullOrEmpty(text))
            {
                double result;
                return double.TryParse(text, out result);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tries the current culture first, then en-US with NumberStyles.Number. In a culture whose
        /// decimal separator is a comma, "1.5" can fail the first parse and pass the second.
        /// NumberStyles.Number has no exponent, so exponent forms pass only through the first
        /// attempt. A null argument throws at ToString.
        /// </summary>
        public static bool IsNumericEng(object textObj)
        {

            string text = textObj.ToString();

            if (!String.IsNullOrEmpty(text))
            {
                double result;
                bool converted = double.TryParse(text, out result);
                if (converted == false)
                {
                    return double.TryParse(
                    text
                    , System.Globalization.NumberStyles.Number
                    , System.Globalization.CultureInfo.GetCultureInfo("en-US")
                    , out result);
                }
                else
                {
                    return converted;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the static object.Equals, so null values compare without throwing, and value types
        /// are boxed. An empty argument list returns false; 3.In(1, 2, 3) returns true.
        /// </summary>
        public static bool In<T>(this T value, params T[] input)
        {
            return input.Any(n => Equals(n, value));
        }

        /// <summary>
        /// Goes through LINQ, so out-of-range arguments clip rather than throw. An offset past the
        /// end gives an empty array, and a length past the end gives the rest of the array.
        /// </summary>
        public static T[] SubArray<T>(this T[] array, int offset, int length)
        {
            return array.Skip(offset).Take(length).ToArray();
        }
        /// <summary>
        /// Returns the unquoted keyword NULL for null or empty input. Otherwise it trims the text,
        /// doubles single quotes and wraps it in quotes: "  O'Neil " becomes 'O''Neil'.
        /// Whitespace-only input is not empty, so it becomes ''.
        /// </summary>
        public static string DoplnNULL(string text)

        {
            return String.IsNullOrEmpty(text) ? "NULL" : "'" + text.Trim().Replace("'", "''") + "'";
        }

        /// <summary>
        /// With cislo true, the trimmed text is returned as is, without quoting or quote doubling.
        /// The caller must pass something already valid as a numeric literal.
        /// </summary>
        public static string DoplnNULL(string text, bool cislo)
        {
            if (string.IsNullOrEmpty(text)) return "NULL";
            text = text.Trim();
            return cislo ? text : "'" + text.Replace("'", "''") + "'";
        }
        /// <summary>
        /// Returns a C# null, not the text "NULL". It suits parameter values rather than SQL text.
        /// </summary>
        public static string DoplnNull(string text)
        {
            return String.IsNullOrEmpty(text) ? null : text.Trim();
        }
        /// <summary>
        /// Builds the tail of a WHERE comparison: "abc" gives "= 'abc'", and null or empty gives
        /// "IS NULL". The text is escaped the same way as in DoplnNULL.
        /// </summary>
        public static string DoplnIsNULL(string text)
        {
            return string.IsNullOrEmpty(text) ? "IS NULL" : "= '" + text.Trim().Replace("'", "''") + "'";
        }
        /// <summary>
        /// Treats 0 as "no value": 0 gives "IS NULL" and 5 gives "= 5".
        /// </summary>
        public static string DoplnIsNULL(int cislo)
        {
            return cislo == 0 ? "IS NULL" : "= " + cislo.ToString();
        }
        /// <summary>
        /// Left-pads with zeros up to pocet characters: ("42", 5) gives "00042". Text already that
        /// long or longer is returned unchanged, not cut. A null text throws at ToString.
        /// </summary>
        public static string DoplnNuly(string text, int pocet)
        {

            string textt = text.ToString();

            if (textt.Length < pocet)
            {
                for (int i = 1, chybi = pocet - textt.Length; i <= chybi; i++)
                {
                    textt = "0" + textt;
                }
            }
             return textt;

        }
        /// <summary>
        /// Returns Result_heslo.ok for every argument.
        /// </summary>
        public static Result_heslo Heslo(Typ_heslo compare_heslo)
        {
            return Result_heslo.ok;
        }
        /// <summary>
        /// Only when compare_heslo is SQL does it take the Key of an entry in Heslo_text whose
        /// Value equals it, and the last such entry wins. A non-empty inputHeslo overrides that
        /// result. A null inputHeslo throws at Equals.
        /// </summary>
        public static string GetHeslo(Typ_heslo compare_heslo, string inputHeslo)
        {
            string instHeslo = "";
            foreach (var heslo in Heslo_text)
            {
                if (heslo.Value == compare_heslo && compare_heslo == Typ_heslo.SQL) instHeslo = heslo.Key;
            }

            if (!inputHeslo.Equals(string.Empty)) instHeslo = inputHeslo;
            return instHeslo;
        }


        public static bool IsXML()
        {
            return true;
        }

        /// <summary>
        /// Returns true for every pair of serial numbers.
        /// </summary>
        public static bool PovolenePodsestava(string vyr_c, string vyr_c_podsestava)
        {
            return true;
        }

        public static List<string> SeznamModuluHelios(string vyr_c)
        {
            return new List<string>();
        }
        public static string IMEIHelios(string vyr_c)
        {
            return "";
        }

        public static void MakeKompletaceAsHelios(string vyr_c, uint id_vyr_c)
        {
        }

        public static int PovolenyTestHelios(string vyr_c, int id_operace, Hlaska hlaska)
        {
            return 0;
        }

        public static void UlozTestHelios(bool result, string vyr_c, int id_operace, Hlaska hlaska)
        {
        }

        public static bool TechBaterky(string vyr_c, ref bool NG, ref bool VP, ref Int16 TB)
        {
            return false;
        }

        /// <summary>
        /// Returns the same fixed string for every serial number.
        /// </summary>
        public static string Helios_OEM(string vyr_c)
        {
            return "PELMELIO";
        }
        /// <summary>
        /// Appends one semicolon-separated line holding both serial numbers to data\helios_sql.txt.
        /// AppendAllText creates the file but not the folder. Any exception, such as a missing
        /// folder or a locked file, is turned into false.
        /// </summary>
        public static bool StoredTxtVyr_c_cidlo(uint vyr_c, string vyr_c_cidlo)
        {
            string path = Application.StartupPath + "\\data\\helios_sql.txt";

            try
            {
                File.AppendAllText(path, @"@Ident = '" + ParameterDirection.Output + @"'; @VCPlechPelmelio = '" + vyr_c + @"'; @VCKombPrev = '" + vyr_c_cidlo + @"';" + "\n");

                return true;

            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Returns NAMERENO from the first row whose PARAMETR is exactly "VYR_C_CIDLO", or "" when
        /// there is none. A row table without those columns throws.
        /// </summary>
        public static string ZjistiVyrCCidlo(System.Data.DataRow[] Rows)
        {
            foreach (DataRow oRow in Rows)
            {
                if (oRow["PARAMETR"].ToString().Equals("VYR_C_CIDLO")) return oRow["NAMERENO"].ToString();
            }
            return "";
        }
        public static void UlozEtalon(string VyrC)
        {

        }
        /// <summary>
        /// Writes one text file per call. Its name is "&lt;vyr_c&gt; &lt;yyyy.MM.dd HH_mm_ss&gt;
        /// OK|ERR.txt" in the data folder beside the executable. Two calls for the same serial
        /// number in the same second with the same result share one file, and the second call
        /// appends to it.
        /// </summary>
        public static void UlozTest(bool result, System.Data.DataRow[] Rows, DateTime cas_test, int id_operace_por_cislo, uint vyr_c
            , string labelPor_cisla, ref int id_vyroba)
        {
            DateTime dt = DateTime.Now;


            // A zero serial number, a null row array or an empty row array is rejected before any
            // file work.
            if (vyr_c == 0 || Rows == null || Rows.Length.Equals(0)) throw new Exception(Ciselniky.Properties.Resources.UlozTest1);
            string directoryName = System.Windows.Forms.Application.StartupPath + @"\data\";

            // The data folder is not created here; it must already exist next to the executable.
            if (String.IsNullOrEmpty(directoryName) || !Directory.Exists(directoryName))
                throw new Exception(Ciselniky.Properties.Resources.UlozTest2 + @" (" + directoryName + @")");
            string path = String.Format(@"{0}{1} {2} {3}.txt", directoryName,
            vyr_c, dt.ToString("yyyy.MM.dd HH_mm_ss"), (result == true) ? "OK" : "ERR");
            if (!File.Exists(path))
            {
                // Create a file to write to. 
                FileStream fs = null;

                try
                {
                    fs = File.Create(path);
                    fs.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            StreamWriter sw = null;

            // Opens in append mode with Encoding.Default, which is the system ANSI code page on
            // .NET Framework.
            sw = new StreamWriter(path, true, System.Text.Encoding.Default);
            try
            {

                try
                {
                    foreach (DataRow oRow in Rows)
                    {
                        // Only rows whose TEST column is true are written, one line each, with ten
                        // fields separated by "|". A DBNull in TEST or STAV fails the bool cast
                        // and ends the loop.
                        if (!(bool)oRow["TEST"]) continue;
                        sw.WriteLine(oRow["POR_CISLO"].ToString()
                            + "|" + ((bool)oRow["STAV"] == true ? "OK" : "ERR")
                            + "|" + oRow["VELICINA"].ToString()
                            + "|" + oRow["PARAMETR"].ToString()
                            + "|" + oRow["NAMERENO"].ToString()
                            + "|" + oRow["PODMINKA"].ToString()
                            + "|" + oRow["HODNOTA"].ToString()
                            + "|" + oRow["JEDNOTKA"].ToString()
                            + "|" + oRow["PATH"].ToString()
                            + "|" + oRow["POPIS"].ToString());
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
            }
            finally
            {
                // Runs even when a row throws, so lines written before the failure stay in the
                // file.
                sw.Flush();
                sw.Close();
            }
            // Reached only after all rows are written. On an exception, the caller's id_vyroba
            // keeps its value.
            id_vyroba = 0;
            // The bool result of StoredTxtVyr_c_cidlo is not checked, so a failed append does not
            // stop this method.
            StoredTxtVyr_c_cidlo(vyr_c, ZjistiVyrCCidlo(Rows));

        }
        public static void UlozCidla(bool result, uint vyr_c, string operace, string Data)
        {
        }
        public static void UlozCidla(string result, uint vyr_c, string operace, string Data)
        {
        }

        public static void ZapisPrijemku(uint vyr_c, string textPrijemka)
        {
        }
        public static string GetDodavatel(uint vyr_c)
        {
            return "";
        }
        public static DataTable GetEtalonKalib(uint vyr_c, int id_sestava)
        {
            return null;
        }
        public static DataTable GetEtalon(int id_sestava)
        {
            return null;
        }

        public static bool JeEtalon(string vyr_c)
        { return false; }
        public static string GetVyrCCidlo(string vyr_c)
        {
            return "";
        }

        #region XML
        /// <summary>
        /// Reads Testy.xml from disk on every call. The row order in that file defines the index
        /// that TestVyr_c returns and that the other XML helpers use to look a row up. A missing
        /// file gives a 0×3 array. A missing element becomes "", because DBNull.ToString() returns
        /// "".
        /// </summary>
        public static string[,] GetXMLSetup()
        {
            string xmlSetup = Application.StartupPath + @"\Testy.xml";
            System.Data.DataTable xml = new DataTable(@"XML");
            xml.Columns.Add("VYR_C_MASK", typeof(string));
            xml.Columns.Add("XML_FILE", typeof(string));
            xml.Columns.Add("TEST_PROCEDURA", typeof(string));


            if (System.IO.File.Exists(xmlSetup)) xml.ReadXml(xmlSetup);

            string[,] setup = new string[xml.Rows.Count, 3];
            int i = 0;
            foreach (DataRow xmlRow in xml.Rows)
            {
                setup[i, 0] = xmlRow["VYR_C_MASK"].ToString();
                setup[i, 1] = xmlRow["XML_FILE"].ToString();
                setup[i, 2] = xmlRow["TEST_PROCEDURA"].ToString();
                i++;
            }
            return setup;
        }
        /// <summary>
        /// Builds a fixed-schema table from Komunikace.xml, then stamps POZICE, ID_VYR_C and VYR_C
        /// on every row from the arguments. A missing file gives an empty table that still has all
        /// columns.
        /// </summary>
        public static DataTable GetXMLKomunikace(uint vyr_c, int pozice)
        {
            string xmlTest = Application.StartupPath + @"\Komunikace.xml";
            System.Data.DataTable xml = new DataTable(@"XML");

            xml.Columns.Add("ID_PARAMETR_POR_CISLO", typeof(int));
            xml.Columns.Add("STAV", typeof(bool));
            xml.Columns.Add("TEST", typeof(bool));
            xml.Columns.Add("TESTUJ", typeof(bool));
            xml.Columns.Add("POZICE", typeof(int));
            xml.Columns.Add("POR_CISLO", typeof(int));
            xml.Columns.Add("ID_VYR_C", typeof(uint));
            xml.Columns.Add("VYR_C", typeof(string));
            xml.Columns.Add("IMEI", typeof(string));
            xml.Columns.Add("VELICINA", typeof(string));
            xml.Columns.Add("POPIS", typeof(string));
            xml.Columns.Add("PARAMETR", typeof(string));
            xml.Columns.Add("NAMERENO", typeof(string));
            xml.Columns.Add("PODMINKA", typeof(string));
            xml.Columns.Add("HODNOTA", typeof(string));
            xml.Columns.Add("JEDNOTKA", typeof(string));
            xml.Columns.Add("SESTAV", typeof(string));
            xml.Columns.Add("ULOZENO", typeof(bool));
            xml.Columns.Add("ID_OPERACE_POR_CISLO", typeof(int));
            xml.Columns.Add("PATH", typeof(string));

            if (System.IO.File.Exists(xmlTest)) xml.ReadXml(xmlTest);

            for (int i = 0; i < xml.Rows.Count; i++)
            {
                xml.Rows[i]["POZICE"] = pozice;
                xml.Rows[i]["ID_VYR_C"] = vyr_c;
                xml.Rows[i]["VYR_C"] = vyr_c.ToString();
            }

            return xml;
        }
        /// <summary>
        /// Uses id_operace_por_cislo as a row of the Testy.xml setup. An index at or past the row
        /// count throws IndexOutOfRangeException.
        /// </summary>
        public static string GetTestProcedura(int id_operace_por_cislo)
        {
            string[,] setup = GetXMLSetup();
            return setup[id_operace_por_cislo, 2];
        }

        public static void ZapisVyrazeno(uint vyr_c, bool stav)
        {
        }
        #endregion
        #region TEST
        /// <summary>
        /// Convert.ToInt64 throws FormatException for text that is not a number. id_sestava starts
        /// at the last setup row, which is -1 when Testy.xml is empty. The first mask that
        /// Regex.IsMatch accepts replaces it. A mask that is not anchored can match anywhere in the
        /// serial number. The result is true for every input that gets through the conversion.
        /// </summary>
        public static bool TestVyr_c(string vyr_c_str, out uint vyr_c, out int id_sestava, Hlaska hlaska)
        {
            string[,] setup = GetXMLSetup();
            vyr_c = (uint)Convert.ToInt64(vyr_c_str);
            id_sestava = setup.GetLength(0) - 1;
            #region TEST VYROBNI CISLO noveho modelu ID_SESTAVA
            for (int i = 0; i < setup.GetLength(0); i++)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(vyr_c_str, setup[i, 0]))
                {
                    id_sestava = i;
                    break;
                }
            }
            #endregion

            return true;
        }
        /// <summary>
        /// Returns true for every input.
        /// </summary>
        public static bool TestSestavy(string vyr_c, uint vyr_c_ui32, object id_operace, int id_sestava, Hlaska hlaska, bool TestZavad)
        {
            return true;
        }
        public static bool TestZavady(string vyr_c, uint vyr_c_ui32, Hlaska hlaska)
        {
            return false;
        }
        public static List<string> Vyr_c_DB(List<string> vyr_c)
        {
            return vyr_c;
        }
        public static string Get_TypPristroje_By_VyrC(string vyr_c)
        {
            return vyr_c;
        }
        /// <summary>
        /// Returns id_sestava unchanged, so the sestava index doubles as the operation index in the
        /// XML helpers.
        /// </summary>
        public static int Get_id_operace_por_cislo(int id_sestava
            , int id_operace)
        {
            return id_sestava;
        }
        #endregion

        /// <summary>
        /// Concatenates XML_FILE straight onto StartupPath, so that value must begin with a
        /// backslash. If the file named in the setup row is missing, the result is an empty table
        /// with the fixed parameter columns.
        /// </summary>
        public static DataTable GetParametrTable(int id_operace_por_cislo)
        {
            #region XML setup
            string[,] setup = GetXMLSetup();
            string xmlTest = Application.StartupPath + setup[id_operace_por_cislo, 1];

            System.Data.DataTable xml = new DataTable(@"XML");

            xml.Columns.Add("ID_PARAMETR_POR_CISLO", typeof(int));
            xml.Columns.Add("STAV", typeof(bool));
            xml.Columns.Add("TEST", typeof(bool));
            xml.Columns.Add("TESTUJ", typeof(bool));
            xml.Columns.Add("POR_CISLO", typeof(int));
            xml.Columns.Add("VELICINA", typeof(string));
            xml.Columns.Add("POPIS", typeof(string));
            xml.Columns.Add("PARAMETR", typeof(string));
            xml.Columns.Add("NAMERENO", typeof(string));
            xml.Columns.Add("PODMINKA", typeof(string));
            xml.Columns.Add("HODNOTA", typeof(string));
            xml.Columns.Add("JEDNOTKA", typeof(string));
            xml.Columns.Add("PATH", typeof(string));
            xml.Columns.Add("ID_OPERACE_POR_CISLO", typeof(int));

            if (System.IO.File.Exists(xmlTest)) xml.ReadXml(xmlTest);
            #endregion

            return xml;
        }

        /// <summary>
        /// Returns the same path GetParametrTable reads, built from column 1 of the chosen setup
        /// row; prohod is not used.
        /// </summary>
        public static string NastavTextForm_OperSest(int id_operace_por_cislo, bool prohod)
        {
            #region XML setup
            string[,] setup = GetXMLSetup();
            return Application.StartupPath + setup[id_operace_por_cislo, 1];
            #endregion
        }
        public static void OpenCisParametr(int id_operace_por_cislo)
        {
        }
        public static void DeleteInsertIMEI(string imei, string vyr_c)
        {
        }
        public static void InsertUpdateHWEUI(string hweui, uint vyr_c_input)
        {
        }
        /// <summary>
        /// Sets all three outputs to "" whatever hweui is.
        /// </summary>
        public static void GetParamHWEUI(string hweui, out string devaddr, out string nwkskey, out string appskey)
        {
            devaddr = "";
            nwkskey = "";
            appskey = "";
        }
        /// <summary>
        /// Returns the local clock; Conn is not queried.
        /// </summary>
        public static DateTime GetServerDateTime(SqlConnection Conn)
        {
            return DateTime.Now;
        }

        /// <summary>
        /// SqlDataSourceEnumerator searches the network for SQL Server instances, which can take
        /// seconds; the finally block restores the cursor. Each row gives server and instance.
        /// TrimEnd drops the trailing backslash for a default instance, so ("SRV", "") gives "SRV"
        /// and ("SRV", "SQLEXPRESS") gives "SRV\SQLEXPRESS". The typed text is put back after the
        /// list is rebuilt.
        /// </summary>
        public static void SQLServersComboADD(ComboBox combo, Form form)
        {
            try
            {
                if (form != null) form.Cursor = Cursors.WaitCursor;

                combo.BeginUpdate();

                string tipText = combo.Text;
                combo.DataSource = null;
                combo.Items.Clear();

                SqlDataSourceEnumerator instance = SqlDataSourceEnumerator.Instance;
                System.Data.DataTable dt = instance.GetDataSources();
                foreach (DataRow Row in dt.Rows) combo.Items.Add((Row[0].ToString() + "\\" + Row[1].ToString()).TrimEnd("\\".ToCharArray()));

                combo.Text = tipText;
                combo.EndUpdate();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (form != null) form.Cursor = Cursors.Default;
            }
        }
        /// <summary>
        /// GetSchema needs an open connection. With DropDownList style, restoring the previous text
        /// only selects an item whose display text matches it. WinForms allows MaxDropDownItems
        /// only from 1 to 100, so a server with more than 100 databases makes that assignment
        /// throw.
        /// </summary>
        public static void SQLDatabasesComboADD(ComboBox combo, SqlConnection con)
        {
            DataTable myDataTable = con.GetSchema("Databases");
            if (myDataTable.Rows.Count == 0)
                throw new Exception(Ciselniky.Properties.Resources.SQLDatabasesComboADD);

            combo.BeginUpdate();

            string tipText = combo.Text;
            combo.DataSource = null;
            combo.Items.Clear();

            combo.ValueMember = "DBID";
            combo.DisplayMember = "DATABASE_NAME";
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.MaxDropDownItems = myDataTable.Rows.Count;
            combo.DataSource = myDataTable;

            combo.Text = tipText;
            combo.EndUpdate();
        }

        /// <summary>
        /// Returns a newly opened connection that the caller owns and must close. Any Open failure
        /// is replaced by an exception carrying only the resource message. The unrestricted
        /// SqlClientPermission is asserted before CanRequestNotifications demands it on the same
        /// call chain.
        /// </summary>
        public static SqlConnection SetSqlConnection(string ConStr)
        {
            SqlClientPermission myPerm = new SqlClientPermission(PermissionState.Unrestricted);
            myPerm.Assert();

            SqlConnection tempConnection = new SqlConnection(ConStr);

            if (!CanRequestNotifications()) throw new Exception(Ciselniky.Properties.Resources.SetSqlConnection1);

            try
            {
                tempConnection.Open();

                return tempConnection;
            }
            catch { throw new Exception(Ciselniky.Properties.Resources.SetSqlConnection2); }
        }

        /// <summary>
        /// Demands unrestricted SqlClient permission and reports a thrown security exception as
        /// false instead of passing it on.
        /// </summary>
        private static bool CanRequestNotifications()
        {
            try
            {
                SqlClientPermission perm = new SqlClientPermission(
                   PermissionState.Unrestricted);

                perm.Demand();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The restrictions are catalog, owner, table name and table type; only the name is set.
        /// The Tables schema of SqlClient also lists views, so this check passes for a view name
        /// too.
        /// </summary>
        public static void FindTableDB(string Table, SqlConnection con)
        {
            if (con.ConnectionString == null) throw new Exception(@"fce FindTableDB (ConnectionString == null)");

            String[] TeblaRestrictions = { null, null, Table, null };
            DataTable TableDT = con.GetSchema("TABLES", TeblaRestrictions);
            if (TableDT == null || TableDT.Rows.Count.Equals(0)) throw new Exception(Ciselniky.Properties.Resources.FindTableDB + " (" + Table.ToString() + ")");
        }
        /// <summary>
        /// The restrictions are catalog, owner, table and column. The column must exist in that
        /// table on the connected database.
        /// </summary>
        public static bool FindTableColumnDBBool(string Table, string Column, System.Data.SqlClient.SqlConnection con)
        {
            if (con.ConnectionString == null) return false;

            string[] ColumnsRestrictions = { null, null, Table, Column };
            DataTable ColumnsDT = con.GetSchema("COLUMNS", ColumnsRestrictions);
            if (ColumnsDT != null && ColumnsDT.Rows.Count > 0) return true;
            return false;
        }
        /// <summary>
        /// Column names are compared with ==, so the match is ordinal and case-sensitive.
        /// </summary>
        public static bool FindTableColumnDBBool(DataTable table, string NameColumn)
        {
            if (table == null) return false;

            foreach (DataColumn col in table.Columns)
            {
                if (col.ColumnName == NameColumn) return true;
            }
            return false;
        }
        public static bool FindTableColumnDBBool(DataGridView grid, string NameColumn)
        {
            if (grid != null)
            {
                foreach (DataGridViewColumn col in grid.Columns)
                    if (col.Name == NameColumn) return true;
            }
            return false;
        }

        /// <summary>
        /// Also returns true for views, because the Tables schema includes them. ViewCreate and
        /// ViewDelete rely on this to test whether a view exists.
        /// </summary>
        public static bool FindTableDBBool(string Table, SqlConnection con)
        {
            if (con.ConnectionString == null) return false;

            String[] TeblaRestrictions = { null, null, Table, null };
            DataTable TableDT = con.GetSchema("TABLES", TeblaRestrictions);
            if (TableDT != null && TableDT.Rows.Count > 0) return true;
            return false;
        }

        /// <summary>
        /// Entries are added as "schema.view".
        /// </summary>
        public static void ViewsToCombo(System.Windows.Forms.ComboBox combo, string predpona, System.Data.SqlClient.SqlConnection con)
        {
            combo.Items.Clear();
            if (con.ConnectionString == null) throw new Exception(@"fce ViewsToCombo(ConnectionString == null)");
            DataTable DT_Views = con.GetSchema("VIEWS");
            foreach (DataRow row in DT_Views.Rows)
            {
                string nameT = row["TABLE_NAME"].ToString();
                string schemaName = row["TABLE_SCHEMA"].ToString();
                // An empty predpona adds every view. With a prefix, only views whose names start
                // with it are added.
                if (predpona != string.Empty)
                {
                    // IndexOf limited to the first predpona.Length characters works as a
                    // starts-with test: with "v_", "v_abc" is added and "xv_abc" is not.
                    if (nameT.Length >= predpona.Length && nameT.IndexOf(predpona, 0, predpona.Length) >= 0)
                        combo.Items.Add(schemaName + "." + nameT);
                }
                else
                    combo.Items.Add(schemaName + "." + nameT);
            }
        }
        /// <summary>
        /// Lists views from sysobjects ordered by name. Names whose first three characters are
        /// "sys", in any case, are skipped. Entries carry no schema prefix, unlike the other
        /// overload.
        /// </summary>
        public static void ViewsToCombo(System.Windows.Forms.ComboBox combo, System.Data.SqlClient.SqlConnection con)
        {
            combo.Items.Clear();
            if (con.ConnectionString == null) throw new Exception(@"fce ViewsToCombo(ConnectionString == null)");
            DataTable DT_Views = GetDataTable(@"SELECT * FROM sysobjects WHERE type = 'V' ORDER BY name", con);
            foreach (DataRow row in DT_Views.Rows)
            {
                string nameT = row["name"].ToString();
                if (nameT.Substring(0, 3).ToLower() == "sys")
                {
                }
                else
                    combo.Items.Add(nameT);
            }
        }



        /// <summary>
        /// Because the Tables schema includes views, view names appear in the result too. An empty
        /// database throws instead of returning an empty array.
        /// </summary>
        public static string[] GetTableNamesDB(SqlConnection con)
        {
            DataTable myDataTable = con.GetSchema("Tables");
            if (myDataTable.Rows.Count == 0) throw new Exception(Ciselniky.Properties.Resources.GetTableNamesDB);

            string[] arrayNames = new string[myDataTable.Rows.Count];
            int int1 = 0;
            foreach (DataRow myDataRow in myDataTable.Rows)
                arrayNames[int1++] = myDataRow["TABLE_NAME"].ToString();

            return arrayNames;
        }
        public static string[] GetColumnNameTableDB(DataTable table)
        {
            if (table.Columns.Count == 0) throw new Exception(table.TableName.ToString() + " neobsahuje žádné sloupce");

            string[] arrayNames = new string[table.Columns.Count];
            int int1 = 0;
            foreach (DataColumn column in table.Columns)
                arrayNames[int1++] = column.ColumnName.ToString();

            return arrayNames;
        }

        /// <summary>
        /// Clearing dt keeps its columns, and Fill adds the new rows to it. DbDataAdapter.Fill
        /// opens a closed connection and closes it again, so con need not be open. A null
        /// connection gives null instead of an exception.
        /// </summary>
        public static DataTable GetDataTable(string sql, DataTable dt
            , SqlDataAdapter ad, SqlConnection con)
        {
            if (con == null) return null;
            if (dt != null) dt.Clear();
            ad.SelectCommand = new SqlCommand(sql, con);
            ad.SelectCommand.CommandTimeout = 120;
            ad.Fill(dt);
            return dt;
        }
        public static DataTable GetDataTable(string sql, DataTable dt
            , SqlConnection con)
        {
            if (con == null) return null;
            if (dt != null) dt.Clear();
            SqlDataAdapter ad = new SqlDataAdapter();
            ad.SelectCommand = new SqlCommand(sql, con);
            ad.SelectCommand.CommandTimeout = 120;
            ad.Fill(dt);
            return dt;
        }

        public static DataTable GetDataTable(string sql, SqlConnection con)
        {
            if (con == null) return null;
            SqlDataAdapter ad = new SqlDataAdapter();
            ad.SelectCommand = new SqlCommand(sql, con);
            ad.SelectCommand.CommandTimeout = 120;
            DataTable dt = new DataTable();
            ad.Fill(dt);
            return dt;
        }

        public static DataTable GetDataTable(string sql, string nameTable, SqlConnection con)
        {
            if (con == null) return null;
            SqlDataAdapter ad = new SqlDataAdapter();
            ad.SelectCommand = new SqlCommand(sql, con);
            ad.SelectCommand.CommandTimeout = 120;
            DataTable dt = new DataTable(nameTable);
            ad.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Needs an already open connection and returns null otherwise. The caller must close the
        /// reader, and the connection stays busy until then.
        /// </summary>
        public static SqlDataReader GetDataReader(string sql, SqlConnection con)
        {
            if (con == null || !con.State.Equals(ConnectionState.Open)) return null;
            SqlCommand command = new SqlCommand(sql, con);
            return command.ExecuteReader();
        }
        /// <summary>
        /// Clears only the named table; Fill creates it in ds if it is not there yet.
        /// </summary>
        public static DataSet GetDataSet(string sql, DataSet ds, SqlDataAdapter ad
            , SqlConnection con, string TableName)
        {
            if (con == null) return null;
            if (ds.Tables[TableName] != null) ds.Tables[TableName].Clear();
            ad.SelectCommand = new SqlCommand(sql, con);
            ad.SelectCommand.CommandTimeout = 120;
            ad.Fill(ds, TableName);
            return ds;
        }

        /// <summary>
        /// Returns the first column of the first row: null when no rows come back, and DBNull for a
        /// NULL value. Every failure, including SQL errors, turns into the same resource-message
        /// exception.
        /// </summary>
        public static object CommandScalar(string sql, SqlConnection con)
        {
            try
            {
                if (con == null) throw new Exception(Ciselniky.Properties.Resources.CommandScalar);

                SqlCommand command = new SqlCommand(sql, con);
                command.CommandTimeout = 120;
                return command.ExecuteScalar();
            }
            catch (Exception)
            { throw new Exception(Ciselniky.Properties.Resources.CommandScalar); }
        }

        /// <summary>
        /// ExecuteNonQuery returns the number of affected rows for INSERT, UPDATE and DELETE, and
        /// -1 for other statements such as CREATE or DROP VIEW. Every failure, including a null
        /// connection, returns 0, so 0 also covers "error". The connection must be open.
        /// </summary>
        public static int Command(string sql, SqlConnection con)
        {
            try
            {
                if (con == null) throw new Exception();
                SqlCommand command = new SqlCommand(sql, con);
                command.CommandTimeout = 120;
                return command.ExecuteNonQuery();
            }
            catch (Exception)
            { return 0; }
        }

        /// <summary>
        /// Tries NameView0 to NameView100, skips names that already exist, and stops at the first
        /// CREATE VIEW that returns -1. For example, if vT0 exists and vT1 is free, "vT1" is
        /// returned. If all 101 tries fail, "NameView100" is returned whether or not it exists.
        /// </summary>
        public static string ViewCreate(string NameView, string sql, SqlConnection con)
        {
            string NameViewNew = "";
            string SQL = "";
            for (int i = 0; i <= 100; i ++)
            {
                NameViewNew = NameView + i.ToString();
                if (!FindTableDBBool(NameViewNew, con))
                {

                    SQL = "CREATE VIEW " + NameViewNew + " " + sql;
                    if (Command(SQL, con).Equals(-1))
                    {
                        break;
                    }
                }
            }
            return NameViewNew;
        }

        /// <summary>
        /// Dropping a name that is not found does nothing. A DROP that returns 0 from Command,
        /// which means it failed, throws the resource message.
        /// </summary>
        public static void ViewDelete(string NameView, SqlConnection con)
        {
            if (NameView == string.Empty) throw new Exception(@"Chyba fce ViewDelete"); 
            if (FindTableDBBool(NameView, con))
                if (Command(@"DROP VIEW " + NameView, con).Equals(0))
                    throw new Exception(Ciselniky.Properties.Resources.ViewDelete);
        }

        public static bool TestVyr_cStoredProc(string vyr_c, int id_operace, out string nameOperace, out string hlaska, SqlConnection con)
        {
            #region
            // ExecuteNonQuery does not open the connection itself, so it must already be open.
            if (con == null || !con.State.Equals(ConnectionState.Open)) throw new Exception(Ciselniky.Properties.Resources.SetSqlConnection2);
            #endregion

            SqlCommand Command = new SqlCommand("TestVyr_c", con);
            Command.CommandType = System.Data.CommandType.StoredProcedure;
            // Size 10 limits the serial number sent to the procedure to ten characters.
            Command.Parameters.Add("@vyr_c", SqlDbType.VarChar, 10).Value = vyr_c;
            Command.Parameters.Add("@id_operace", SqlDbType.Int).Value = id_operace;
            Command.Parameters.Add("@id_operace_por_cislo", SqlDbType.Int).Direction = ParameterDirection.Output;
            Command.Parameters.Add("@id_vyr_c", SqlDbType.Int).Direction = ParameterDirection.Output;
            Command.Parameters.Add("@nameOperace", SqlDbType.VarChar, 1000).Direction = ParameterDirection.Output;
            Command.Parameters.Add("@hlaska", SqlDbType.VarChar, 2000).Direction = ParameterDirection.Output;
            Command.Parameters.Add("@result", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
            Command.ExecuteNonQuery();
            // A NULL output becomes "", because DBNull.ToString() returns "".
            nameOperace = Command.Parameters["@nameOperace"].Value.ToString();
            hlaska = Command.Parameters["@hlaska"].Value.ToString();

            // The procedure's return value decides the result: 0 gives false and any other integer
            // gives true.
            return Convert.ToBoolean(Command.Parameters["@result"].Value);
        }



    }
}
