/*
 * Writes the headers in bold into row 1 of a single worksheet, freezes that row, and writes each
 * input array as the next row. It then fits the column widths and returns the workbook saved as
 * xlsx bytes.
 */
using System.Globalization;
using ClosedXML.Excel;

namespace SybeNix.WebMvcApplication.Code.Reporting;

/// <summary>Maps a table to one worksheet.</summary>
public static class ReportTableWorkbook {
  public const string ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

  public static byte[] Create( string[] headers, IEnumerable<object?[]> rows ) {
    using XLWorkbook workbook = new();
    IXLWorksheet sheet = workbook.Worksheets.Add( SybeNix.WebMvcApplication.Localization.DesktopViewsRes.Report );
    for ( int i = 0; i < headers.Length; i++ )
      sheet.Cell( 1, i + 1 ).Value = headers[i];
    sheet.Row( 1 ).Style.Font.Bold = true;
    sheet.SheetView.FreezeRows( 1 );
    // Count holds the last written row, starting at the header row.
    int count = 1;
    foreach ( object?[] row in rows ) {
      count++;
      for ( int i = 0; i < row.Length; i++ )
        if ( row[i] is { } value ) sheet.Cell( count, i + 1 ).Value = XLCellValue.FromObject( value, CultureInfo.InvariantCulture );
    }
    for ( int i = 1; i <= headers.Length; i++ )
      sheet.Column( i ).AdjustToContents( 1, Math.Min( count, 100 ), 8, 64 );
    using MemoryStream memory = new();
    workbook.SaveAs( memory );
    return memory.ToArray();
  }
}
