/*
 * Tests GenDB's file-mode database layer, the RWReg registry helpers, the MyArray byte and string
 * codecs and the Excel grid export. The DB tests share Testy.xml and the plan file in the output
 * folder. Each test instance copies Testy.xml when it is created, and Dispose puts it back,
 * because xUnit builds and disposes one instance per test. ZapisTesty or ZapisPlan must run before
 * any DB call that reads those files. The Excel tests answer the export's save dialog from a
 * WinForms timer, whose ticks keep firing while the dialog's modal loop runs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GenDB;
using Microsoft.Win32;
using Myarray;
using RWREG;
using Xunit;
using Control = System.Windows.Forms.Control;

namespace Tests
{
    /// <summary>
    /// 001 GenDB in XML/file mode: the test plan files are written where DB reads them (Application.StartupPath,
    /// the tests' output folder); the shipped Testy.xml comes back afterwards.
    /// </summary>
    public class GenDBTests : IDisposable
    {
        static readonly string dir = Application.StartupPath;
        static readonly string testy = Path.Combine(dir, "Testy.xml");
        /// <summary>
        /// The first row ZapisPlan writes names this file in XML_FILE (with a leading backslash),
        /// so row 0 of Testy.xml loads this plan.
        /// </summary>
        static readonly string plan = Path.Combine(dir, "GenDBTestsPlan.xml");

        /// <summary>
        /// Each argument is split on '|' into mask, plan file and procedure. The rows keep their
        /// order, and that order gives the row index that TestVyr_c returns and that
        /// GetTestProcedura and GetParametrTable take.
        /// </summary>
        static void ZapisTesty(params string[] radky)
        {
            // A row: VYR_C_MASK|XML_FILE|TEST_PROCEDURA
            File.WriteAllText(testy, "<Testy>" + string.Concat(radky.Select(r => r.Split('|')).Select(r =>
                "<XML><VYR_C_MASK>" + r[0] + "</VYR_C_MASK><XML_FILE>" + r[1] + "</XML_FILE><TEST_PROCEDURA>" + r[2]
                + "</TEST_PROCEDURA></XML>")) + "</Testy>");
        }

        /// <summary>
        /// This is read when the test instance is built, before the test writes anything. Null
        /// means no Testy.xml existed, so Dispose deletes the file instead of restoring it.
        /// </summary>
        readonly byte[] testyPuvodni = File.Exists(testy) ? File.ReadAllBytes(testy) : null;

        public void Dispose()
        {
            // Restoring after every test keeps one test's masks out of the next test and out of
            // the shipped file.
            if (testyPuvodni != null) File.WriteAllBytes(testy, testyPuvodni); else File.Delete(testy);
            // File.Delete does nothing when the file is missing, so this also works for tests that
            // never wrote the plan.
            File.Delete(plan);
        }

        static void ZapisPlan()
        {
            // There are three masks in order: five digits starting 12 (row 0), anything starting 9
            // (row 1) and anything starting 1 (row 2). The plan's first row fills most columns;
            // the second has only POR_CISLO and PARAMETR.
            ZapisTesty(@"^12\d{3}$|\GenDBTestsPlan.xml|Proc12", @"^9|\jiny.xml|Proc9", @"^1|\vychozi.xml|ProcDefault");
            File.WriteAllText(plan, "<Plan>"
                + "<XML><ID_PARAMETR_POR_CISLO>1</ID_PARAMETR_POR_CISLO><STAV>false</STAV><TEST>true</TEST><TESTUJ>true</TESTUJ>"
                + "<POR_CISLO>10</POR_CISLO><PARAMETR>U_NAP</PARAMETR><PODMINKA>&lt;=</PODMINKA><HODNOTA>3.6</HODNOTA></XML>"
                + "<XML><POR_CISLO>20</POR_CISLO><PARAMETR>VYR_C_CIDLO</PARAMETR></XML></Plan>");
        }

        [Fact]
        public void XmlPlan_SerialPicksRowPlanAndProcedure()
        {
            ZapisPlan();
            // "12345" matches the first mask, so the row is 0 and the serial comes back parsed as
            // a number.
            Assert.True(DB.TestVyr_c("12345", out uint vyr_c, out int radek, null));
            Assert.Equal(12345u, vyr_c);
            Assert.Equal(0, radek);
            // "99" fails the 12xxx mask and matches "^9", giving row 1.
            DB.TestVyr_c("99", out vyr_c, out radek, null);
            Assert.Equal(1, radek);
            DB.TestVyr_c("123456", out vyr_c, out radek, null);   // first mask wants 5 digits: the third row
            Assert.Equal(2, radek);
            DB.TestVyr_c("555", out vyr_c, out radek, null);      // no mask: the last row is the default
            Assert.Equal(2, radek);

            // Row 0's TEST_PROCEDURA is returned.
            Assert.Equal("Proc12", DB.GetTestProcedura(0));
            DataTable t = DB.GetParametrTable(0);
            Assert.Equal(2, t.Rows.Count);
            // The plan holds 8 elements, yet the table has 14 columns. Columns the XML lacks, such
            // as NAMERENO, VELICINA and JEDNOTKA, therefore exist for the measuring code and for
            // UlozTest.
            Assert.Equal(14, t.Columns.Count);
            // The values come back typed: POR_CISLO as an int and TESTUJ as a bool, not as the XML
            // text.
            Assert.Equal(10, t.Rows[0]["POR_CISLO"]);
            Assert.Equal(true, t.Rows[0]["TESTUJ"]);
            Assert.Equal("<=", t.Rows[0]["PODMINKA"]);
            Assert.Equal("VYR_C_CIDLO", t.Rows[1]["PARAMETR"]);
        }

        [Fact]
        public void XmlPlan_MissingFiles()
        {
            File.Delete(testy);
            DB.TestVyr_c("12345", out uint vyr_c, out int radek, null);
            // Without Testy.xml no row matches, and -1 is returned. A caller has to check the row
            // before using it, as the next line shows that GetTestProcedura(0) then throws.
            Assert.Equal(-1, radek);
            Assert.Throws<IndexOutOfRangeException>(() => DB.GetTestProcedura(0));

            // The mask matches any serial, but its plan file does not exist.
            ZapisTesty(@".*|\GenDBTestsChybi.xml|P");
            DataTable t = DB.GetParametrTable(0);
            // A missing plan still gives an empty table with its typed columns, here STAV as a
            // bool.
            Assert.Equal(0, t.Rows.Count);
            Assert.Equal(typeof(bool), t.Columns["STAV"].DataType);
        }

        [Theory]
        [InlineData("2", "<", "2", false)]
        [InlineData("2", "<=", "2", true)]
        [InlineData("2.5", ">", "2", true)]
        [InlineData("2", ">=", "2.5", false)]
        [InlineData("1.0", "=", "1", true)]              // numeric "=" compares the numbers
        [InlineData("1", "<>", "1.0", false)]
        [InlineData("OK", "=", "OK", true)]              // text "=" compares the text
        [InlineData("B", "in", "A, B C", true)]
        [InlineData("x", "", "", true)]                  // no condition: anything measured passes
        [InlineData("", "", "", false)]
        [InlineData("1", "?", "1", false)]               // unknown condition
        [InlineData("3", "<", "LIMIT", true)]            // a limit naming another row takes its measured value
        public void Stav_JudgesMeasuredValueByCondition(string namereno, string podminka, string hodnota, bool vysledek)
        {
            DataTable t = new DataTable();
            foreach (string c in new[] { "PARAMETR", "NAMERENO", "PODMINKA", "HODNOTA" }) t.Columns.Add(c, typeof(string));
            // The LIMIT row comes before U so that the last case can name it. "3" < "LIMIT"
            // resolves to 3 < 4 and passes.
            t.Rows.Add("LIMIT", "4", "", "");
            DataRow r = t.Rows.Add("U", namereno, podminka, hodnota);
            // Stav receives the whole table so that it can look up a limit naming another row.
            Assert.Equal(vysledek, DB.Stav(t, r));
        }

        [Fact]
        public void UlozTest_WritesResultFileOfTestedRows()
        {
            // UlozTest writes the result file and helios_sql.txt into this folder under the output
            // folder.
            string data = Path.Combine(dir, "data");
            Directory.CreateDirectory(data);
            ZapisPlan();
            DataTable t = DB.GetParametrTable(0);
            // Row 0 passed with 3.3 V. Row 1 is marked not tested, so it is missing from the
            // result file, yet its measured A77 still ends up in the Helios line as @VCKombPrev.
            t.Rows[0]["STAV"] = true; t.Rows[0]["NAMERENO"] = "3.3"; t.Rows[0]["VELICINA"] = "U"; t.Rows[0]["JEDNOTKA"] = "V";
            t.Rows[1]["TEST"] = false; t.Rows[1]["STAV"] = false; t.Rows[1]["NAMERENO"] = "A77";
            int id_vyroba = -1;
            try
            {
                // The serial 900123 names the result file, and the first argument true gives the
                // file its " OK" suffix. In file mode id_vyroba comes back as 0.
                DB.UlozTest(true, t.Select(), DateTime.Now, 0, 900123, "", ref id_vyroba);
                string soubor = Directory.GetFiles(data, "900123 *.txt").Single();
                Assert.EndsWith(" OK.txt", soubor);
                Assert.Equal(new[] { "10|OK|U|U_NAP|3.3|<=|3.6|V||" }, File.ReadAllLines(soubor));
                Assert.EndsWith("@VCPlechPelmelio = '900123'; @VCKombPrev = 'A77';", File.ReadAllLines(Path.Combine(data, "helios_sql.txt")).Last());
                Assert.Equal(0, id_vyroba);

                // With serial 0, UlozTest refuses to save and throws.
                Exception e = Assert.Throws<Exception>(() => DB.UlozTest(false, t.Select(), DateTime.Now, 0, 0, "", ref id_vyroba));
                Assert.Equal("No serial number or test results to save.", e.Message);
            }
            finally
            {
                foreach (string f in Directory.GetFiles(data, "900123 *.txt")) File.Delete(f);
            }
        }

        [Fact]
        public void RWReg_ValuesRoundTripWithDefaults()
        {
            // Writes are moved under a test subkey of HKCU. The finally block restores ParentKey
            // and deletes the subkey.
            string parentKey = RWReg.ParentKey;
            RWReg.ParentKey = "GenDBTests";
            try
            {
                // WriteRegCurrUser returns the value it stored.
                Assert.Equal("cs-CZ", RWReg.WriteRegCurrUser("Jazyk", "cs-CZ"));
                Assert.Equal("cs-CZ", RWReg.ReadRegCurrUser("Jazyk", "en-US"));
                Assert.Equal(13000, RWReg.WriteRegCurrUser("FormX", "GPRS_Port", "", 13000));   // empty value: the default is stored
                Assert.Equal(13000, RWReg.ReadRegCurrUser("FormX", "GPRS_Port", 1));
                Assert.Equal(9, RWReg.ReadRegCurrUser("FormX", "maxPozic", 9));                   // missing value
                Assert.Equal("x", RWReg.ReadRegCurrUser("FormY", "maxPozic", "x"));               // missing key

                // The bounds are written, overwritten with 0,0,100,100 and then read back. The
                // read must restore 40,50,300,200.
                using (Form f = new Form { Name = "FormZ", StartPosition = FormStartPosition.Manual, Bounds = new System.Drawing.Rectangle(40, 50, 300, 200) })
                {
                    RWReg.WriteRegCurrUserForm(f);
                    f.Bounds = new System.Drawing.Rectangle(0, 0, 100, 100);
                    RWReg.ReadRegCurrUserForm(f);
                    Assert.Equal(new System.Drawing.Rectangle(40, 50, 300, 200), f.Bounds);
                }
            }
            finally
            {
                // Passing false means no exception if a failed test never created the key.
                Registry.CurrentUser.DeleteSubKeyTree("GenDBTests", false);
                RWReg.ParentKey = parentKey;
            }
        }

        [Fact]
        public void MyArray_IntegerAndHexCodecs()
        {
            byte[] b = new byte[8];
            int offset = 1;
            // Three bytes are copied to b[1..3], and offset moves past them to 4.
            MyArray.ArrayToBuff(b, new byte[] { 0x12, 0x34, 0xAB }, ref offset);
            Assert.Equal(4, offset);
            Assert.Equal(0x3412, MyArray.BuffToUInt16(b, 1));       // little-endian
            Assert.Equal(0x1234, MyArray.BuffToUInt16Otoc(b, 1));   // big-endian
            // FE and DC are stored high byte first at b[4] and b[5], so b[1..5] reads 12 34 AB FE
            // DC.
            MyArray.UInt16ToBuffOtoc(b, 4, 0xFEDC);
            Assert.Equal(0xFEDCu, MyArray.BuffToUInt32(new byte[] { 0xDC, 0xFE, 0, 0 }, 0));
            // The five bytes from index 1 are read high byte first, giving 0x1234ABFEDC.
            Assert.Equal(0x1234ABFEDCL, MyArray.BuffToLong(b, 1, 5));
            Assert.Equal("12 34 AB FE DC", MyArray.BytesToStrHeh(b, 1, 5));
            byte[] z = null;
            MyArray.StrHehToBytes(ref z, "ABC");                      // odd length gets a leading zero
            Assert.Equal(new byte[] { 0x0A, 0xBC }, z);
            // The empty line between A and B is not counted, so index 1 is "B". An index of -1
            // takes the last line, and an index past the end gives "".
            Assert.Equal("B", MyArray.StringLine("A\r\n\r\nB\nC", 1));
            Assert.Equal("C", MyArray.StringLine("A\r\n\r\nB\nC", -1));
            Assert.Equal("", MyArray.StringLine("A", 3));
            // The match ignores case and finds "OK" inside a longer modem reply.
            Assert.True(MyArray.CompareString("+CREG: 0,1\r\nOK", "ok"));
            Assert.False(MyArray.CompareString("ERROR", "OK"));
            Assert.False(MyArray.CompareString("Device 0 failed", 2, "programmed", 0)); // searched from offset 2 to the end
        }

        [Theory]
        [InlineData(1234.5)]
        [InlineData(0.75)]
        [InlineData(-0.5)]
        public void MyArray_VerisAndIeeeFloatRoundTrip(double x)
        {
            // Positive, fractional and negative values each survive both 4-byte encodings within
            // six decimal places.
            byte[] b = new byte[4];
            MyArray.FloatToBuffVeris(b, 0, x);
            Assert.Equal(x, MyArray.BuffToFloatVeris(b, 0), 6);
            MyArray.FloatToBuff(b, 0, x);                            // IEEE single, high byte first
            Assert.Equal(x, MyArray.BuffToFloat(b, 0), 6);
        }

        [Fact]
        public void MyArray_AppendAndCopyHelpers()
        {
            // The array is passed by ref because the method replaces it with a longer one.
            System.Array a = new byte[] { 1 };
            MyArray.StringPlusStringToBytes(ref a, " AB ");           // outer spaces are trimmed off
            Assert.Equal(new byte[] { 1, (byte)'A', (byte)'B' }, a);
            object[,] src = { { 1, 2 }, { 3, 4 }, { 5, 6 } };
            object[,] dst = new object[3, 2];
            MyArray.Copy2DArrTo2DArr(src, 1, dst, 0, 2, 2);           // rows 1 and 2 into rows 0 and 1
            // Cast walks the 2D array row by row, so the untouched last row of dst shows as two
            // nulls.
            Assert.Equal(new object[] { 3, 4, 5, 6, null, null }, dst.Cast<object>().ToArray());
        }

        [Fact]
        public void MyArray_SearchReceivedBuffer()
        {
            byte[] ok = { 0xAA, 0x55 };
            byte[] rx = { 1, 0xAA, 0x55, 0, 0, 0, 0, 0 };
            int pocet = 3;
            // Of the 3 received bytes, the pattern starts at index 1. It is moved to the front,
            // and the count becomes 2, the bytes from the pattern on.
            Assert.True(MyArray.CompareBuffPosuv(rx, ref pocet, ok, 2, 2));   // found and shifted to the start
            Assert.Equal(2, pocet);
            Assert.Equal(ok, rx.Take(2).ToArray());
            rx = new byte[] { 1, 0xAA, 0x55, 0, 0, 0, 0, 0 };
            pocet = 2;                                                          // 0x55 is stale, not received
            Assert.False(MyArray.CompareBuffPosuv(rx, ref pocet, ok, 2, 2));
            rx = new byte[] { 1, 2, 3, 4, 5, 6, 7, 0xAA };
            pocet = 8;                                                          // a full buffer, the pattern cut off at its end
            Assert.False(MyArray.CompareBuffPosuv(rx, ref pocet, ok, 2, 2));
            // CompareBuffIndex returns -1 when the pattern is not found within the first 8 bytes.
            Assert.Equal(-1, MyArray.CompareBuffIndex(rx, 8, ok, 2));
            Assert.Equal(0, MyArray.CompareBuffIndex(ok, 2, ok, 2));           // the reply is exactly the pattern
        }

        [Fact]
        public void Excel_ExportsGridToNewAndExistingWorkbook()
        {
            // The file is deleted first, so the first export creates a new workbook and the second
            // adds a sheet to it.
            string soubor = Path.Combine(Path.GetTempPath(), "GenDBTests.xlsx");
            File.Delete(soubor);
            DataTable t = new DataTable();
            t.Columns.Add("VYR_C", typeof(uint));
            t.Columns.Add("POPIS", typeof(string));
            t.Rows.Add(12345u, "0042");
            // This is the WinForms timer. Its Tick runs on the UI thread inside the save dialog's
            // modal loop, which is what lets it press the dialog's button.
            using (Form f = new Form())
            using (Timer dialogy = new Timer { Interval = 100 })
            {
                DataGridView grid = new DataGridView { AllowUserToAddRows = false, DataSource = t };
                f.Controls.Add(grid);
                f.Show();
                // The save dialog gets the file name and Save; the message box that follows (no program here opens
                // .xlsx files) is closed.
                dialogy.Tick += (s, e) =>
                {
                    foreach (Form d in Application.OpenForms.Cast<Form>().Where(o => o != f).ToList())
                    {
                        Control[] vse = Vsechny(d).ToArray();
                        // The button is found by its text with the '&' accelerator removed, so
                        // this depends on an English file dialog.
                        Button ulozit = vse.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == "Save");
                        if (ulozit != null)
                        {
                            // The editable combo box is the file-name box; the drop-down list is
                            // the file-type box.
                            vse.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = soubor;
                            ulozit.PerformClick();
                        }
                        else d.Close();
                    }
                };
                dialogy.Start();
                // Exporting with the title "Nadpis" puts it in A1 and the header in row 2.
                // Exporting again with "" writes the header in row 1 of a second sheet.
                EXCEL.Excel.ExcelInit(grid, "Nadpis");
                EXCEL.Excel.ExcelInit(grid, "");
                f.Close();
            }

            try
            {
                using (SpreadsheetDocument x = SpreadsheetDocument.Open(soubor, false))
                {
                    WorkbookPart wb = x.WorkbookPart;
                    Sheet[] listy = wb.Workbook.Descendants<Sheet>().ToArray();
                    Assert.Equal(new[] { "NetVyroba1", "NetVyroba2" }, listy.Select(l => l.Name.Value));
                    // Each row is rendered as "ref=value" pairs joined by ';', for comparison.
                    string[] Radky(Sheet l) => ((WorksheetPart)wb.GetPartById(l.Id)).Worksheet.Descendants<Row>()
                        .Select(r => string.Join(";", r.Elements<Cell>().Select(c => c.CellReference + "=" + c.CellValue.Text))).ToArray();
                    // VYR_C columns keep 10 digits, other text stays as it is
                    Assert.Equal(new[] { "A1=Nadpis", "A2=VYR_C;B2=POPIS", "A3=0000012345;B3=0042" }, Radky(listy[0]));
                    Assert.Equal(new[] { "A1=VYR_C;B1=POPIS", "A2=0000012345;B2=0042" }, Radky(listy[1]));
                }
            }
            finally
            {
                File.Delete(soubor);
            }
        }

        [Fact]
        public void Excel_ExportsIntoWorkbookWithItsOwnStylesAndSheetIdGap()
        {
            // A workbook saved by another program: its own stylesheet with one cell format, and sheet id 2 alone
            // (sheet 1 was deleted).
            string soubor = Path.Combine(Path.GetTempPath(), "GenDBTestsCizi.xlsx");
            File.Delete(soubor);
            using (SpreadsheetDocument x = SpreadsheetDocument.Create(soubor, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart wb = x.AddWorkbookPart();
                wb.Workbook = new Workbook();
                wb.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(new Fonts(new DocumentFormat.OpenXml.Spreadsheet.Font()),
                    new Fills(new Fill()), new Borders(new Border()), new CellFormats(new CellFormat()));
                WorksheetPart ws = wb.AddNewPart<WorksheetPart>();
                ws.Worksheet = new Worksheet(new SheetData());
                // The only sheet has SheetId 2, and the stylesheet has no NumberingFormats
                // element.
                wb.Workbook.AppendChild(new Sheets(new Sheet { Id = wb.GetIdOfPart(ws), SheetId = 2, Name = "Data" }));
            }
            DataTable t = new DataTable();
            t.Columns.Add("VYR_C", typeof(uint));
            t.Rows.Add(12345u);
            using (Form f = new Form())
            using (Timer dialogy = new Timer { Interval = 100 })
            {
                DataGridView grid = new DataGridView { AllowUserToAddRows = false, DataSource = t };
                f.Controls.Add(grid);
                f.Show();
                dialogy.Tick += (s, e) =>
                {
                    foreach (Form d in Application.OpenForms.Cast<Form>().Where(o => o != f).ToList())
                    {
                        Control[] vse = Vsechny(d).ToArray();
                        Button ulozit = vse.OfType<Button>().FirstOrDefault(c => c.Text.Replace("&", "") == "Save");
                        if (ulozit != null)
                        {
                            vse.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = soubor;
                            ulozit.PerformClick();
                        }
                        else d.Close();
                    }
                };
                dialogy.Start();
                EXCEL.Excel.ExcelInit(grid, "");
                f.Close();
            }

            try
            {
                using (SpreadsheetDocument x = SpreadsheetDocument.Open(soubor, false))
                {
                    WorkbookPart wb = x.WorkbookPart;
                    Sheet[] listy = wb.Workbook.Descendants<Sheet>().ToArray();
                    // The added sheet gets id 3, one above the highest existing id, rather than
                    // reusing the free id 1.
                    Assert.Equal(new uint[] { 2, 3 }, listy.Select(l => l.SheetId.Value));
                    Stylesheet styly = wb.WorkbookStylesPart.Stylesheet;
                    Cell[] bunky = ((WorksheetPart)wb.GetPartById(listy[1].Id)).Worksheet.Descendants<Cell>().ToArray();
                    // StyleIndex is a position in CellFormats, which leads to the font and number
                    // format the cell uses.
                    CellFormat Format(Cell c) => styly.CellFormats.Elements<CellFormat>().ElementAt((int)c.StyleIndex.Value);
                    // the header is bold, the VYR_C value has the 10-digit format
                    Assert.NotNull(styly.Fonts.Elements<DocumentFormat.OpenXml.Spreadsheet.Font>().ElementAt((int)Format(bunky[0]).FontId.Value).Bold);
                    // The workbook had no NumberingFormats before, so the exporter added the
                    // 10-digit custom format to the existing stylesheet.
                    Assert.Equal("0000000000", styly.NumberingFormats.Elements<NumberingFormat>()
                        .Single(n => n.NumberFormatId.Value == Format(bunky[1]).NumberFormatId.Value).FormatCode.Value);
                }
            }
            finally
            {
                File.Delete(soubor);
            }
        }

        /// <summary>
        /// This walks depth-first, yielding each control before its children, so controls nested
        /// inside a dialog's panels are found.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> Vsechny(Control c)
        {
            foreach (Control d in c.Controls)
            {
                yield return d;
                foreach (Control e in Vsechny(d)) yield return e;
            }
        }
    }
}
