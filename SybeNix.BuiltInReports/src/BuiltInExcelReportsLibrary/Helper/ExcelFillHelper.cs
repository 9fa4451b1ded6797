/*
 * Writes a DataTable into a freshly saved .xlsx workbook. Row 1 holds a merged, styled title and
 * row 2 is a spacer. The table starts at row 3 with its header, gets per-type column formats and
 * clamped widths, and replaces any existing file. A table without columns is swapped for a
 * placeholder, and the sheet and table names are sanitized first.
 */
using System;
using System.Data;
using System.IO;
using ClosedXML.Excel;
using SybeNix.BuiltInExcelReportsLibrary.ExcelReports;

namespace SybeNix.BuiltInExcelReportsLibrary.Helper
{
   internal sealed class ExcelFillHelper
   {
      public void PutDataToExcel(DataTable table, string title, FileInfo filePath)
      {
         ArgumentNullException.ThrowIfNull(table);
         ArgumentNullException.ThrowIfNull(filePath);

         title = string.IsNullOrWhiteSpace(title) ? ExcelReportResources.ExcelFallbackTitle : title;
         // The caller's table is never changed; a column-less input is replaced by a copy holding
         // one information column and one "no data" row.
         var tableToWrite = EnsureTableHasColumns(table);
         var worksheetName = SanitizeWorksheetName(tableToWrite.TableName);

         using var workbook = new XLWorkbook();
         var worksheet = workbook.AddWorksheet(worksheetName);
         // Max with 1 keeps the merged title range at least one cell wide (A1).
         var columnCount = Math.Max(tableToWrite.Columns.Count, 1);
         var titleRange = worksheet.Range(1, 1, 1, columnCount);
         titleRange.Merge();
         titleRange.Value = title;
         titleRange.Style.Font.Bold = true;
         titleRange.Style.Font.FontSize = 18;
         titleRange.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
         titleRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
         titleRange.Style.Fill.BackgroundColor = XLColor.FromArgb(235, 239, 244);
         worksheet.Row(1).Height = 28;
         worksheet.Row(2).Height = 18;

         // Header lands in row 3, so data starts in row 4.
         var excelTable = worksheet.Cell(3, 1).InsertTable(tableToWrite, SanitizeTableName(tableToWrite.TableName), true);
         excelTable.Theme = XLTableTheme.TableStyleMedium9;
         excelTable.ShowAutoFilter = true;
         excelTable.HeadersRow().Style.Font.Bold = true;
         excelTable.HeadersRow().Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
         excelTable.DataRange.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;

         ApplyColumnFormatting(excelTable, tableToWrite);

         // Sheet columns 1..N line up with table columns because the table is anchored at column
         // A.
         var lastColumn = excelTable.DataRange.ColumnCount();
         for (var columnIndex = 1; columnIndex <= lastColumn; columnIndex++)
         {
            var column = worksheet.Column(columnIndex);
            column.AdjustToContents(1, worksheet.LastRowUsed()?.RowNumber() ?? 3);
            // Adds two units of padding, then clamps: a fitted width of 8 becomes 10 and then 12;
            // a width of 60 becomes 62 and then 50.
            column.Width = Math.Clamp(column.Width + 2, 12, 50);
         }

         // Rows from the header down get at least height 20; taller rows keep their height.
         var lastRow = worksheet.LastRowUsed()?.RowNumber() ?? 2;
         for (var rowIndex = 3; rowIndex <= lastRow; rowIndex++)
         {
            var row = worksheet.Row(rowIndex);
            row.Height = Math.Max(row.Height, 20);
         }

         // Freezes only the title and spacer rows; the header row scrolls with the data.
         worksheet.SheetView.FreezeRows(2);

         if (filePath.Exists)
            filePath.Delete();

         workbook.SaveAs(filePath.FullName);
         // FileInfo caches Exists and Length, so Refresh lets the caller see the new file.
         filePath.Refresh();
      }

      private static DataTable EnsureTableHasColumns(DataTable source)
      {
         if (source.Columns.Count > 0)
            return source;

         // Copy keeps the name; an unnamed table becomes "Data" before the name is sanitized.
         var clone = source.Copy();
         if (string.IsNullOrWhiteSpace(clone.TableName))
            clone.TableName = "Data";

         var column = clone.Columns.Add(ExcelReportResources.ExcelColumn_Information, typeof(string));
         var row = clone.NewRow();
         row[column] = ExcelReportResources.Excel_NoDataAvailable;
         clone.Rows.Add(row);
         return clone;
      }

      /// <summary>
      /// DataRange column i+1 matches DataTable column i. Types not listed, such as Byte or String,
      /// fall to left alignment.
      /// </summary>
      private static void ApplyColumnFormatting(IXLTable excelTable, DataTable table)
      {
         for (var i = 0; i < table.Columns.Count; i++)
         {
            var column = table.Columns[i];
            var range = excelTable.DataRange.Column(i + 1);
            switch (Type.GetTypeCode(column.DataType))
            {
               case TypeCode.DateTime:
                  // In Excel format codes, "mm" after "HH" means minutes, not months.
                  range.Style.DateFormat.Format = "yyyy-mm-dd HH:mm";
                  range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                  break;
               case TypeCode.Single:
               case TypeCode.Double:
               case TypeCode.Decimal:
                  range.Style.NumberFormat.Format = "#,##0.00";
                  range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                  break;
               case TypeCode.Int16:
               case TypeCode.UInt16:
               case TypeCode.Int32:
               case TypeCode.UInt32:
               case TypeCode.Int64:
               case TypeCode.UInt64:
                  range.Style.NumberFormat.Format = "#,##0";
                  range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right;
                  break;
               case TypeCode.Boolean:
                  range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
                  break;
               default:
                  range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                  break;
            }
         }
      }

      /// <summary>
      /// Excel limits worksheet names to 31 characters.
      /// </summary>
      private static string SanitizeWorksheetName(string name)
         => SanitizeExcelName(name, "Report", 31);

      private static string SanitizeTableName(string name)
      {
         var sanitized = SanitizeExcelName(name, "Data", 254);
         // A name starting with a digit gets an underscore prefix, e.g. "9Rows" becomes "_9Rows".
         return char.IsDigit(sanitized[0]) ? "_" + sanitized : sanitized;
      }

      private static string SanitizeExcelName(string name, string fallback, int maxLength)
      {
         // Trims the name, replaces the characters forbidden in sheet names with '_', strips outer
         // apostrophes and truncates. For example, "'a:b'" becomes "'a_b'" and then "a_b".
         var sanitized = string.IsNullOrWhiteSpace(name) ? fallback : name.Trim();
         foreach (var invalidCharacter in new[] { ':', '\\', '/', '?', '*', '[', ']' })
            sanitized = sanitized.Replace(invalidCharacter, '_');

         sanitized = sanitized.Trim('\'');
         if (sanitized.Length > maxLength)
            sanitized = sanitized[..maxLength];

         // A name made only of apostrophes trims to empty and falls back here.
         return string.IsNullOrWhiteSpace(sanitized) ? fallback : sanitized;
      }
   }
}
