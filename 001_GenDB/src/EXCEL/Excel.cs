/*
 * Exports the visible columns of a DataGridView into an .xlsx workbook with the Open XML SDK and
 * then opens the saved file through the shell. ExcelInit asks for a path, measures column widths
 * from header and displayed cell text, and either opens the chosen workbook to add sheets or
 * creates a new one. It then makes sure the cell formats exist, through CreateStylesheet for a
 * workbook without styles or AppendStyles otherwise. Next it writes one or more sheets, each with
 * an optional title row, a bold header row and data rows. The format indices 0 to 5 built by
 * CreateStylesheet are shared by GetStyleIndexForCell, the row-writing loop and AppendStyles, so
 * all four must change together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Diagnostics;
using System.Globalization;

namespace EXCEL
{
    public static class Excel
    {
        /// <summary>
        /// Holds the path chosen in the last save dialog; ExcelInit overwrites it before any file
        /// access and later passes it to the shell to open the saved file.
        /// </summary>
        private static string _filepath = String.Empty;

        /// <summary>
        /// Writes every row of the grid, but only its visible columns, to new sheets named by
        /// GenerateNewSheetName; nadpis, when not null or empty, becomes a title cell above the
        /// header on every sheet. Errors are shown in message boxes and not thrown to the caller.
        /// </summary>
        public static void ExcelInit(DataGridView grid, string nadpis)
        {
            // An empty grid stops here with a message, before the save dialog is shown.
            if (grid.Rows.Count == 0)
            {
                MessageBox.Show("Nejsou data pro export", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // OverwritePrompt is off because an existing file is not replaced: new sheets are
            // added to it further down.
            var saveFileDialog = new SaveFileDialog
            {
                OverwritePrompt = false,
                Filter = "Excel soubor (*.xlsx)|*.xlsx",
                DefaultExt = "xlsx",
                AddExtension = true,
                FileName = "NetVyrobaExport"
            };

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            _filepath = saveFileDialog.FileName;

            try
            {
                var visibleColumns = grid.Columns.Cast<DataGridViewColumn>().Where(col => col.Visible).ToList();

                // Widths are keyed by the grid column index and start from the header length, so a
                // column whose cells are all shorter than its header keeps the header width.
                var columnWidths = new Dictionary<int, double>();
                foreach (var col in visibleColumns)
                    columnWidths[col.Index] = col.HeaderText.Length;

                for (int rowIndex = 0; rowIndex < grid.Rows.Count; rowIndex++)
                {
                    foreach (var col in visibleColumns)
                    {
                        // FormattedValue is measured so the width follows the text as displayed in
                        // the grid, which is also the text written for most cells.
                        var cellValue = grid.Rows[rowIndex].Cells[col.Index].FormattedValue?.ToString() ?? "";
                        if (cellValue.Length > columnWidths[col.Index])
                            columnWidths[col.Index] = cellValue.Length;
                    }
                }

                bool fileExists = File.Exists(_filepath);
                using (SpreadsheetDocument spreadsheetDocument = fileExists ?
                    SpreadsheetDocument.Open(_filepath, true) :
                    SpreadsheetDocument.Create(_filepath, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbookPart;
                    uint styleOffset = 0;
                    // An existing file keeps its workbook and sheets, and only its stylesheet is
                    // extended; a new file gets a workbook and the full stylesheet from
                    // CreateStylesheet.
                    if (fileExists)
                    {
                        workbookPart = spreadsheetDocument.WorkbookPart;
                        // The stylesheet is added when the workbook has none; otherwise the formats
                        // from CreateStylesheet are appended and the indices below shift by styleOffset.
                        if (workbookPart.GetPartsOfType<WorkbookStylesPart>().Count() == 0)
                        {
                            var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                            stylesPart.Stylesheet = CreateStylesheet();
                            stylesPart.Stylesheet.Save();
                        }
                        else
                        {
                            var existingStyles = workbookPart.GetPartsOfType<WorkbookStylesPart>().First().Stylesheet;
                            // AppendStyles returns the shift for indices 1 to 5; it stays 0 in the
                            // other two branches, where the formats sit at their own indices.
                            styleOffset = AppendStyles(existingStyles);
                            existingStyles.Save();
                        }
                    }
                    else
                    {
                        workbookPart = spreadsheetDocument.AddWorkbookPart();
                        workbookPart.Workbook = new Workbook();
                        var stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                        stylesPart.Stylesheet = CreateStylesheet();
                        stylesPart.Stylesheet.Save();
                    }

                    var sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
                    if (sheets == null)
                    {
                        sheets = workbookPart.Workbook.AppendChild(new Sheets());
                    }
                    // Sheet ids continue after the highest id already present, for example a highest
                    // id of 3 gives 4, and the id is incremented for every sheet added.
                    uint sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId?.Value ?? 0u).DefaultIfEmpty(0u).Max() + 1;

                    int columnCount = visibleColumns.Count;
                    bool hasHeader = !string.IsNullOrEmpty(nadpis);

                    int rowIndex2 = 0;
                    int totalRows = grid.Rows.Count;

                    while (rowIndex2 < totalRows)
                    {
                        // Each pass of this loop makes one sheet holding at most
                        // maxRowsPerSheetPart data rows, so 2,500,000 grid rows give sheets of
                        // 1,000,000, 1,000,000 and 500,000 rows, each with its own title and
                        // header.
                        var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                        
                        var worksheet = new Worksheet();
                        worksheetPart.Worksheet = worksheet;
                        var columns = new Columns();
                        
                        var sheetData = worksheet.AppendChild(new SheetData());

                        for (int i = 0; i < visibleColumns.Count; i++)
                        {
                            var col = visibleColumns[i];
                            double width = columnWidths[col.Index];
                            // Character count plus 2, capped at 100: a longest text of 30
                            // characters gives 32, and one of 150 gives 100.
                            double adjustedWidth = Math.Min((width * 1.0) + 2, 100);
                            // Min and Max are the position among visible columns, not the grid
                            // index, so hidden columns leave no gaps in the sheet.
                            columns.Append(new Column()
                            {
                                Min = (uint)(i + 1),
                                Max = (uint)(i + 1),
                                Width = adjustedWidth,
                                CustomWidth = true
                            });
                        }

                        // The schema needs Columns to come before SheetData, which is why it is
                        // inserted in front of the already appended SheetData; with no visible
                        // columns it is left out.
                        if (columns.Any())
                        {
                            worksheet.InsertBefore(columns, sheetData);
                        }

                        // The relationship id ties the Sheet entry in the workbook to the
                        // worksheet part created above.
                        string relationshipId = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart);
                        // The name is checked against every Sheet in the workbook, including the
                        // ones this loop has already appended, so sheets made in one export get
                        // distinct numbers.
                        string sheetName = GenerateNewSheetName(workbookPart.Workbook);

                        var sheet = new Sheet()
                        {
                            Id = relationshipId,
                            SheetId = sheetId++,
                            Name = sheetName
                        };
                        sheets.Append(sheet);

                        uint currentRowIndex = 1;

                        if (hasHeader)
                        {
                            var nadpisRow = new Row { RowIndex = currentRowIndex };
                            // The title cell uses style 0, the workbook default, and has no shift
                            // applied.
                            var cell = ConstructCell(nadpis, CellValues.String, 0, GetCellReference(1, currentRowIndex));
                            nadpisRow.Append(cell);
                            sheetData.Append(nadpisRow);
                            currentRowIndex++;
                        }

                        var headerRow = new Row { RowIndex = currentRowIndex };
                        for (int colIndex = 0; colIndex < columnCount; colIndex++)
                        {
                            var col = visibleColumns[colIndex];
                            // Index 5 is the bold header format, shifted by styleOffset when the
                            // formats were appended to an existing stylesheet.
                            var headerCell = ConstructCell(col.HeaderText, CellValues.String, 5 + styleOffset, GetCellReference(colIndex + 1, currentRowIndex));
                            headerRow.Append(headerCell);
                        }
                        sheetData.Append(headerRow);
                        currentRowIndex++;

                        int batchCount = 0;
                        // Keeps each sheet below the Excel limit of 1,048,576 rows, leaving room
                        // for the title and header rows.
                        int maxRowsPerSheetPart = 1000000;

                        while (rowIndex2 < totalRows && batchCount < maxRowsPerSheetPart)
                        {
                            var dataRow = new Row { RowIndex = currentRowIndex };
                            var gridRow = grid.Rows[rowIndex2];

                            for (int colIndex = 0; colIndex < columnCount; colIndex++)
                            {
                                var col = visibleColumns[colIndex];
                                var cell = gridRow.Cells[col.Index];
                                string cellValue = cell.FormattedValue?.ToString() ?? "";

                                // Cells are written as text unless a date value is converted to a
                                // number below.
                                CellValues cellDataType = CellValues.String;

                                // The style depends on the column header and on the cell's value
                                // type, and picks the branch taken below.
                                uint styleIndex = GetStyleIndexForCell(col.HeaderText, cell.ValueType);

                                // A DateTime column always yields style 4, so this branch covers
                                // every date column: the value is stored as an OLE Automation
                                // serial number in invariant form, so the 164 date format displays
                                // it; noon of a day gives a fraction of .5.
                                if (cell.ValueType == typeof(DateTime) && styleIndex == 4)
                                {
                                    if (cell.Value != null && cell.Value is DateTime dt)
                                    {
                                        cellValue = dt.ToOADate().ToString(CultureInfo.InvariantCulture);
                                        cellDataType = CellValues.Number;
                                    }
                                    else if (cell.Value != null && DateTime.TryParse(cell.Value.ToString(), out DateTime parsedDate))
                                    {
                                        cellValue = parsedDate.ToOADate().ToString(CultureInfo.InvariantCulture);
                                        cellDataType = CellValues.Number;
                                    }
                                    else
                                    {
                                        // A value that is neither a DateTime nor parseable as one
                                        // falls back to the text format and keeps its displayed
                                        // string.
                                        styleIndex = 3;
                                    }
                                }
                                else if ((styleIndex == 1 || styleIndex == 2) && decimal.TryParse(cellValue, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal wideNum))
                                {
                                    if (styleIndex == 1)
                                    {
                                        cellValue = wideNum.ToString("0000000000", CultureInfo.InvariantCulture);
                                    }
                                    else if (styleIndex == 2)
                                    {
                                        cellValue = wideNum.ToString("000000000000000", CultureInfo.InvariantCulture);
                                    }
                                    cellDataType = CellValues.String;
                                }

                                var cellRef = GetCellReference(colIndex + 1, currentRowIndex);
                                dataRow.Append(ConstructCell(
                                    cellValue,
                                    cellDataType,
                                    styleIndex == 0 ? 0u : styleIndex + styleOffset,
                                    cellRef
                                ));
                            }

                            sheetData.Append(dataRow);
                            currentRowIndex++;

                            batchCount++;
                            rowIndex2++;
                        }
                    }

                    // The workbook is saved inside the using block, so the document is disposed
                    // and the file closed before the shell opens it below.
                    workbookPart.Workbook.Save();
                }

                try
                {
                    // UseShellExecute lets the shell open the .xlsx with whatever application is
                    // registered for it.
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(_filepath);
                    processStartInfo.UseShellExecute = true;
                    Process.Start(processStartInfo);
                }
                catch (Exception)
                {
                    // Any failure to start the file is rethrown as a general Exception, which the
                    // final catch below shows in a message box.
                    throw new Exception("Sešit do kterého chcete ukládat je otevřen, zavřete jej a zkuste znovu");
                }
            }
            catch (IOException ioex)
            {
                MessageBox.Show("Chyba při ukládání souboru: " + ioex.Message + ".\nSoubor je možná používán jinou aplikací.", "Chyba souboru", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Chyba při načítání dat do Excelu", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the stylesheet whose format order is relied on elsewhere: 0 default, 1 ten-digit
        /// padding, 2 fifteen-digit padding, 3 text, 4 date and time, 5 bold header. The child
        /// elements go in the order the schema expects, and each Count is set from the actual child
        /// count.
        /// </summary>
        private static Stylesheet CreateStylesheet()
        {
            var fonts = new Fonts(
                new DocumentFormat.OpenXml.Spreadsheet.Font(),
                new DocumentFormat.OpenXml.Spreadsheet.Font(new Bold())
            );
            fonts.Count = (uint)fonts.ChildElements.Count;

            var fills = new Fills(
                new Fill(new PatternFill { PatternType = PatternValues.None })
            );
            fills.Count = (uint)fills.ChildElements.Count;

            var borders = new Borders(
                new Border()
            );
            borders.Count = (uint)borders.ChildElements.Count;

            // Custom number format ids start at 164 because lower ids are reserved for built-in
            // formats.
            var numberingFormats = new NumberingFormats(
                new NumberingFormat { NumberFormatId = 164, FormatCode = StringValue.FromString("dd.mm.yyyy hh:mm:ss") },
                new NumberingFormat { NumberFormatId = 165, FormatCode = StringValue.FromString("@") },
                new NumberingFormat { NumberFormatId = 166, FormatCode = StringValue.FromString("0000000000") },
                new NumberingFormat { NumberFormatId = 167, FormatCode = StringValue.FromString("000000000000000") }
            );
            numberingFormats.Count = (uint)numberingFormats.ChildElements.Count;

            var cellFormats = new CellFormats(
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 0 }, // výchozí
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 166, ApplyNumberFormat = true }, // např. VYR_C
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 167, ApplyNumberFormat = true }, // IMEI
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 165, ApplyNumberFormat = true }, // ZAKAZKA
                new CellFormat { FontId = 0, FillId = 0, BorderId = 0, NumberFormatId = 164, ApplyNumberFormat = true }, // DATUM
                new CellFormat { FontId = 1, FillId = 0, BorderId = 0, NumberFormatId = 0, ApplyFont = true } // bold header
            );
            cellFormats.Count = (uint)cellFormats.ChildElements.Count;

            var stylesheet = new Stylesheet(
                numberingFormats,
                fonts,
                fills,
                borders,
                cellFormats
            );

            return stylesheet;
        }

        /// <summary>
        /// Adds copies of formats 1 to 5 from CreateStylesheet to an existing stylesheet and
        /// returns the number to add to those indices. The number formats get fresh ids, and the
        /// bold font is appended and its new id used.
        /// </summary>
        private static uint AppendStyles(Stylesheet stylesheet)
        {
            var source = CreateStylesheet();
            if (stylesheet.NumberingFormats == null)
                stylesheet.NumberingFormats = new NumberingFormats();
            var numberingFormats = stylesheet.NumberingFormats;
            // New ids start above both 163 and the highest existing id: with an existing highest
            // of 170, the four formats become 171 to 174, and idMap records 164 to 171 and so on.
            uint numFmtId = Math.Max(163u, numberingFormats.Elements<NumberingFormat>().Select(n => n.NumberFormatId?.Value ?? 0u).DefaultIfEmpty(0u).Max()) + 1;
            var idMap = new Dictionary<uint, uint>();
            foreach (var format in source.NumberingFormats.Elements<NumberingFormat>())
            {
                idMap[format.NumberFormatId.Value] = numFmtId;
                numberingFormats.Append(new NumberingFormat { NumberFormatId = numFmtId++, FormatCode = StringValue.FromString(format.FormatCode.Value) });
            }
            numberingFormats.Count = (uint)numberingFormats.ChildElements.Count;

            // The appended bold font's id is the font count before appending, for example 2 when
            // the stylesheet already has two fonts.
            uint boldFontId = (uint)stylesheet.Fonts.ChildElements.Count;
            stylesheet.Fonts.Append(new DocumentFormat.OpenXml.Spreadsheet.Font(new Bold()));
            stylesheet.Fonts.Count = (uint)stylesheet.Fonts.ChildElements.Count;

            if (stylesheet.CellFormats == null)
                stylesheet.CellFormats = new CellFormats(new CellFormat());
            var cellFormats = stylesheet.CellFormats;
            // Format k of the source (k from 1 to 5) lands at existing count plus k minus 1, so
            // the offset is count minus 1: with 3 existing formats the offset is 2 and the header
            // format moves from 5 to 7.
            uint offset = (uint)cellFormats.ChildElements.Count - 1;
            foreach (var format in source.CellFormats.Elements<CellFormat>().Skip(1))
            {
                var copy = (CellFormat)format.CloneNode(true);
                if (idMap.TryGetValue(copy.NumberFormatId.Value, out uint newId))
                    copy.NumberFormatId = newId;
                // Font id 1 in the source is the bold font, mapped to the font appended above.
                if (copy.FontId.Value == 1)
                    copy.FontId = boldFontId;
                cellFormats.Append(copy);
            }
            cellFormats.Count = (uint)cellFormats.ChildElements.Count;
            return offset;
        }

        /// <summary>
        /// Returns an index from 0 to 5 of CreateStylesheet, checked in order so the first match
        /// wins: DateTime values get 4 whatever the header; a header starting with VYR_C gets 1;
        /// IMEI gets 2; ZAKAZKA, OBJEDNAVKA and any other string column get 3; everything else gets
        /// 0.
        /// </summary>
        private static uint GetStyleIndexForCell(string headerText, Type valueType)
        {
            if (valueType == typeof(DateTime))
                return 4;

            // This search is limited to the first five characters, so it only matches a header
            // that begins with VYR_C; IMEI, ZAKAZKA and OBJEDNAVKA below ignore case.
            if (headerText.Length >= "VYR_C".Length && headerText.IndexOf("VYR_C", 0, "VYR_C".Length) >= 0)
                return 1;

            if (string.Equals(headerText, "IMEI", StringComparison.OrdinalIgnoreCase))
                return 2;

            if (string.Equals(headerText, "ZAKAZKA", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(headerText, "OBJEDNAVKA", StringComparison.OrdinalIgnoreCase))
                return 3;

            if (valueType == typeof(string))
                return 3;

            return 0;
        }

        /// <summary>
        /// DataType is always set, while a null style or an empty reference leaves that attribute
        /// off the cell.
        /// </summary>
        private static Cell ConstructCell(string value, CellValues dataType, uint? styleIndex = null, string cellReference = null)
        {
            var cell = new Cell
            {
                CellValue = new CellValue(value),
                DataType = new EnumValue<CellValues>(dataType)
            };
            if (styleIndex.HasValue)
            {
                cell.StyleIndex = styleIndex.Value;
            }
            if (!string.IsNullOrEmpty(cellReference))
            {
                cell.CellReference = cellReference;
            }
            return cell;
        }

        private static string GetCellReference(int columnIndex, uint rowIndex)
        {
            return GetExcelColumnName(columnIndex) + rowIndex.ToString();
        }

        /// <summary>
        /// Converts a 1-based column number to letters in bijective base 26: 28 becomes 27, 27 % 26
        /// = 1 gives "B", 27 / 26 = 1 becomes 0 and gives "A", so the result is "AB". Zero or a
        /// negative number gives an empty string.
        /// </summary>
        private static string GetExcelColumnName(int columnIndex)
        {
            string columnName = "";
            while (columnIndex > 0)
            {
                columnIndex--;
                columnName = (char)('A' + columnIndex % 26) + columnName;
                columnIndex /= 26;
            }
            return columnName;
        }

        /// <summary>
        /// Picks the lowest free name made of the base name and a number from 1 to 200, comparing
        /// without case against every sheet in the workbook. When all 200 are taken it throws, and
        /// ExcelInit shows that message.
        /// </summary>
        private static string GenerateNewSheetName(Workbook workbook)
        {
            string baseName = "NetVyroba";
            int counter = 1;
            string newName;

            HashSet<string> existingNames = new HashSet<string>(
                workbook.Descendants<Sheet>().Select(s => s.Name?.Value ?? ""),
                StringComparer.OrdinalIgnoreCase
            );

            while (counter <= 200)
            {
                newName = baseName + counter.ToString();
                if (!existingNames.Contains(newName))
                    return newName;
                counter++;
            }

            throw new Exception("Počet listů(200) pro vytvoření je vyčerpán, některé listy smažte a potom zkuste export znovu");
        }
    }
}
