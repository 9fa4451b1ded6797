/*
 * Converts a single test data set to and from a one-sheet xlsx workbook. Export writes a "_RowId"
 * header, the data column names, and one row per data row with its Guid first. Import checks the
 * raw zip package before DevExpress loads it, then checks the sheet's shape and reads every cell
 * as a string through Read. The result keeps the target's identity, name and revision, takes its
 * columns and rows from the sheet, and must pass TestDataSetService.Validate. Each rejection
 * throws TestDataWorkbookException with a short code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Spreadsheet;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

/// <summary>One-sheet DevExpress Excel exchange for a single test data set.</summary>
public static class TestDataWorkbook
{
    /// <summary>
    /// ValidatePackage compares this cap on the raw upload against the byte length before anything
    /// is unzipped.
    /// </summary>
    public const int MaximumUploadBytes = 4 * 1024 * 1024;
    public const string RowIdColumn = "_RowId";

    public static byte[] Export(TestDataSet data)
    {
        using Workbook workbook = new();
        Worksheet sheet = workbook.Worksheets[0];
        sheet.Name = "Data";
        sheet.Cells[0, 0].Value = RowIdColumn;
        for (int column = 0; column < data.Columns.Length; column++)
            sheet.Cells[0, column + 1].Value = data.Columns[column];
        for (int row = 0; row < data.Rows.Length; row++)
        {
            sheet.Cells[row + 1, 0].Value = data.Rows[row].Id.ToString("D");
            for (int column = 0; column < data.Columns.Length; column++)
                sheet.Cells[row + 1, column + 1].Value = data.Rows[row].Values[column];
        }
        sheet.Rows[0].Font.Bold = true;
        sheet.GetUsedRange().Alignment.WrapText = true;
        // The loop runs Columns.Length + 1 times to include the id column, which is 38 characters
        // wide to fit a 36-character "D" Guid.
        for (int column = 0; column <= data.Columns.Length; column++)
            sheet.Columns[column].WidthInCharacters = column == 0 ? 38 : 24;
        using MemoryStream output = new();
        workbook.SaveDocument(output, DocumentFormat.Xlsx);
        return output.ToArray();
    }

    /// <summary>
    /// The workbook replaces all columns and rows, and the target supplies only Id, TestUnitId,
    /// Name and Revision.
    /// </summary>
    public static TestDataSet Import(byte[] bytes, TestDataSet target)
    {
        ValidatePackage(bytes);
        using Workbook workbook = new();
        workbook.LoadDocument(bytes, DocumentFormat.Xlsx);
        if (workbook.Worksheets.Count != 1) throw new TestDataWorkbookException("OneSheet");
        Worksheet sheet = workbook.Worksheets[0];
        CellRange used = sheet.GetUsedRange();
        // The used range must start at A1. RowCount ≤ 1001 allows the header plus 1000 data rows,
        // and 2–31 columns allow the id column plus 1–30 data columns; for example, 5 data columns
        // and 200 rows give 6 and 201.
        if (used.TopRowIndex != 0 || used.LeftColumnIndex != 0 || used.RowCount > 1001 || used.ColumnCount is < 2 or > 31)
            throw new TestDataWorkbookException("Dimensions");
        if (Read(sheet.Cells[0, 0]) != RowIdColumn) throw new TestDataWorkbookException("RowIdHeader");
        // Header cells 1..ColumnCount-1 become the column names, and rows are read over the same
        // indices, so each Values array lines up with Columns.
        string[] columns = Enumerable.Range(1, used.ColumnCount - 1).Select(column => Read(sheet.Cells[0, column])).ToArray();
        List<TestDataRow> rows = [];
        HashSet<Guid> identities = [];
        for (int row = 1; row < used.RowCount; row++)
        {
            string rawId = Read(sheet.Cells[row, 0]);
            // A blank id gets a new Guid so rows added in Excel are accepted. An unparseable id
            // maps to Guid.Empty, and the next line rejects it along with any duplicate that
            // HashSet.Add refuses.
            Guid id = rawId.Length == 0 ? Guid.NewGuid() : Guid.TryParse(rawId, out Guid parsed) ? parsed : Guid.Empty;
            if (id == Guid.Empty || !identities.Add(id)) throw new TestDataWorkbookException("RowId");
            rows.Add(new TestDataRow { Id = id, Values = Enumerable.Range(1, columns.Length).Select(column => Read(sheet.Cells[row, column])).ToArray() });
        }
        TestDataSet imported = new()
        {
            Id = target.Id,
            TestUnitId = target.TestUnitId,
            Name = target.Name,
            Revision = target.Revision,
            Columns = columns,
            Rows = [.. rows]
        };
        TestDataSetService.Validate(imported);
        return imported;
    }

    /// <summary>
    /// Formula cells are rejected even when they hold a cached value. Dates drop fractional
    /// seconds, numbers use G17, so 0.1 becomes "0.10000000000000001", and booleans are lowercase.
    /// Any other value kind throws "Cell".
    /// </summary>
    private static string Read(Cell cell)
    {
        if (!string.IsNullOrEmpty(cell.Formula)) throw new TestDataWorkbookException("Formula");
        CellValue value = cell.Value;
        if (value.IsEmpty) return "";
        if (value.IsText) return value.TextValue;
        if (value.IsDateTime) return value.DateTimeValue.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        if (value.IsNumeric) return value.NumericValue.ToString("G17", CultureInfo.InvariantCulture);
        if (value.IsBoolean) return value.BooleanValue ? "true" : "false";
        throw new TestDataWorkbookException("Cell");
    }

    /// <summary>
    /// A payload that is not a zip fails in the ZipArchive constructor with that class's own
    /// exception, not TestDataWorkbookException.
    /// </summary>
    private static void ValidatePackage(byte[] bytes)
    {
        if (bytes.Length > MaximumUploadBytes || bytes.Length == 0) throw new TestDataWorkbookException("Size");
        using MemoryStream stream = new(bytes, false);
        using ZipArchive archive = new(stream, ZipArchiveMode.Read);
        // These limits apply to entry count and total uncompressed length, not to the compressed
        // upload.
        if (archive.Entries.Count > 4096 || archive.Entries.Sum(entry => entry.Length) > 16 * 1024 * 1024)
            throw new TestDataWorkbookException("Size");
        if (archive.Entries.Any(entry => entry.FullName.Contains("externalLinks/", StringComparison.OrdinalIgnoreCase) || entry.FullName.EndsWith(".bin", StringComparison.OrdinalIgnoreCase)))
            throw new TestDataWorkbookException("External");
        // Only .xml and .rels parts are parsed, with DTDs prohibited, no resolver and a character
        // cap.
        foreach (ZipArchiveEntry entry in archive.Entries.Where(entry => entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || entry.FullName.EndsWith(".rels", StringComparison.OrdinalIgnoreCase)))
        {
            using Stream input = entry.Open();
            XmlReaderSettings settings = new()
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                MaxCharactersInDocument = 16 * 1024 * 1024
            };
            using XmlReader reader = XmlReader.Create(input, settings);
            XDocument document = XDocument.Load(reader);
            // The match is on local name alone, so an "f" element in any namespace is rejected.
            if (document.Descendants().Any(element => element.Name.LocalName == "f")) throw new TestDataWorkbookException("Formula");
            if (document.Descendants().Any(element => string.Equals((string?)element.Attribute("TargetMode"), "External", StringComparison.OrdinalIgnoreCase)))
                throw new TestDataWorkbookException("External");
        }
    }
}

/// <summary>
/// The code serves as both the exception message and the Code property.
/// </summary>
public sealed class TestDataWorkbookException(string code) : Exception(code)
{
    public string Code { get; } = code;
}
