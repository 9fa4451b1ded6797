using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DevExpress.Spreadsheet;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;

/// <summary>
/// Reads the source workbook of an Excel import: its sheets, its named ranges and a table of text values.
/// </summary>
internal static class ExcelImportHelper
{
    /// <summary>
    /// The macros a mapping can take its value from: the file path macros and the import's own (see the controller's
    /// raw values).
    /// </summary>
    public static List<string> GetSourceMacroNames()
    {
        var list = new List<string>(MainHost.Current.FilePathMacroNames);
        list.Add("ExcelImporter.SourceFileName");
        list.Add("ExcelImporter.SourceFilePath");
        list.Add("ExcelImporter.SourceFolderPath");
        list.Add("ExcelImporter.WorkbookOrRangeName");
        list.Add("ExcelImporter.RunningRowIndex");
        list.Add("ExcelImporter.RunningColumnIndex");
        return list;
    }

    public static string[] GetWorkbookWorksheetNames(string filePath)
    {
        using var workbook = load(filePath);
        return workbook?.Worksheets.Select(sheet => sheet.Name).ToArray() ?? [];
    }

    public static string[] GetWorkbookNamedRangesNames(string filePath)
    {
        using var workbook = load(filePath);
        return workbook?.DefinedNames.Where(name => name.Range != null).Select(name => name.Name).ToArray() ?? [];
    }

    /// <summary>
    /// The values (as shown) of the named range or of the sheet's used cells, from the start row and column on (counted from
    /// 0 within them) for the given numbers of rows and columns (0: all). With a headline, the first of these rows names
    /// the columns; else, and for blank headings, the sheet's column letters do. An unreadable file or unknown name gives
    /// an empty table.
    /// </summary>
    public static DataTable GetTable(string sheetRangeName, bool isRange, bool firstRowContainsHeader, int startRowIndex, int startColumnIndex,
        int rowCount, int columnCount, FileInfo filePath)
    {
        var table = new DataTable("ExcelImport");
        using var workbook = load(filePath?.FullName);
        var range = workbook == null || string.IsNullOrEmpty(sheetRangeName) ? null
            : isRange ? workbook.DefinedNames.FirstOrDefault(name => name.Name == sheetRangeName)?.Range
            : workbook.Worksheets.FirstOrDefault(sheet => sheet.Name == sheetRangeName)?.GetUsedRange();
        if (range == null) return table;

        int top = range.TopRowIndex + startRowIndex, left = range.LeftColumnIndex + startColumnIndex;
        int bottom = rowCount > 0 ? Math.Min(range.BottomRowIndex, top + rowCount - 1) : range.BottomRowIndex;
        int right = columnCount > 0 ? Math.Min(range.RightColumnIndex, left + columnCount - 1) : range.RightColumnIndex;
        var sheet = range.Worksheet;
        for (int column = left; column <= right; column++)
        {
            var heading = firstRowContainsHeader ? sheet.Cells[top, column].DisplayText.Trim() : string.Empty;
            var name = heading.Length > 0 ? heading : columnLetters(column);
            for (int number = 2; table.Columns.Contains(name); number++) name = $"{(heading.Length > 0 ? heading : columnLetters(column))} ({number})";
            table.Columns.Add(name, typeof(string));
        }
        for (int row = firstRowContainsHeader ? top + 1 : top; row <= bottom; row++)
            table.Rows.Add(Enumerable.Range(left, Math.Max(0, right - left + 1)).Select(column => (object)sheet.Cells[row, column].DisplayText).ToArray());
        return table;
    }

    private static Workbook load(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return null;
        var workbook = new Workbook();
        if (workbook.LoadDocument(filePath)) return workbook;
        workbook.Dispose();
        return null;
    }

    /// <summary>A, B, …, Z, AA, … for the column index counted from 0.</summary>
    private static string columnLetters(int column)
    {
        var letters = string.Empty;
        for (column++; column > 0; column = (column - 1) / 26) letters = (char)('A' + (column - 1) % 26) + letters;
        return letters;
    }
}
