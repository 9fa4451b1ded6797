// Stand-in for the vendor's spreadsheet document API: reads and writes real .xlsx through ClosedXML,
// legacy .xls through NPOI's HSSF. Only what the program calls.
using System.Collections;
using System.Net;
using System.Text;
using ClosedXML.Excel;
using DevExpress.Pdf.Native;
using DevExpress.XtraPrinting;
using DevExpress.XtraSpreadsheet.Layout;

namespace DevExpress.Spreadsheet
{
	public enum DocumentFormat { Undefined, Xlsx, Xls, Csv }
	public enum WorkbookCalculationMode { Automatic, AutomaticExceptTables, Manual }
	public enum WorksheetVisibilityType { Visible, Hidden, VeryHidden }
	public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Fill, Justify, CenterContinuous, Distributed }
	public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }
	public enum PageOrientation { Portrait, Landscape }

	public class Workbook : IDisposable
	{
		internal XLWorkbook Book = NewBook();
		private WorksheetCollection? _worksheets;

		public WorkbookOptions Options { get; } = new();
		public WorksheetCollection Worksheets => _worksheets ??= new WorksheetCollection(this);
		public IEnumerable<DefinedName> DefinedNames =>
			Book.DefinedNames.Select(n => new DefinedName(n.Name, n.Ranges.Count == 1 ? new CellRange(new Worksheet(this, n.Ranges.First().Worksheet), n.Ranges.First().RangeAddress) : null)).ToList();

		public event EventHandler? SecurityLoadingOptionsViolation;
		public event EventHandler? SecurityLoadingLimitExceeded;

		// The stand-in never fetches external content, so a replaced URI service has nothing to refuse.
		public void ReplaceService<T>(T service) where T : class { }

		public bool LoadDocument(string fileName) => LoadDocument(File.ReadAllBytes(fileName), FormatOf(fileName));
		public bool LoadDocument(Stream stream, DocumentFormat format)
		{
			using var copy = new MemoryStream();
			stream.CopyTo(copy);
			return LoadDocument(copy.ToArray(), format);
		}
		public Task<bool> LoadDocumentAsync(Stream stream, DocumentFormat format, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			return Task.FromResult(LoadDocument(stream, format));
		}

		public bool LoadDocument(byte[] content, DocumentFormat format)
		{
			if (content.Length > Options.SecurityLoadingLimits.MaxFileSize) { SecurityLoadingLimitExceeded?.Invoke(this, EventArgs.Empty); return false; }
			XLWorkbook book;
			try { book = format == DocumentFormat.Xls ? XtraSpreadsheet.Import.Xls.XlsFormat.Read(content) : new XLWorkbook(new MemoryStream(content, false)); }
			catch (Exception) { return false; }
			var limits = Options.SecurityLoadingLimits;
			if (book.Worksheets.Count > limits.MaxWorksheetCount
				|| book.Worksheets.Any(s => s.LastRowUsed()?.RowNumber() > limits.MaxSheetRowCount || s.LastColumnUsed()?.ColumnNumber() > limits.MaxSheetColumnCount))
			{
				book.Dispose();
				SecurityLoadingLimitExceeded?.Invoke(this, EventArgs.Empty);
				return false;
			}
			Book.Dispose();
			Book = book;
			_worksheets = null;
			return true;
		}

		public void SaveDocument(string fileName)
		{
			using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			SaveDocument(stream, FormatOf(fileName));
		}
		public void SaveDocument(string fileName, DocumentFormat format)
		{
			using var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			SaveDocument(stream, format);
		}
		public void SaveDocument(Stream stream, DocumentFormat format) => XtraSpreadsheet.Export.OpenXml.WorkbookWriter.Save(this, stream, format);

		public void ExportToHtml(string fileName, XtraSpreadsheet.Export.HtmlDocumentExporterOptions options)
		{
			var html = new StringBuilder();
			var root = options.ExportRootTag == XtraSpreadsheet.Export.Html.ExportRootTag.Html;
			if (root) html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>");
			var border = options.ExportGridlines ? " border=\"1\" style=\"border-collapse:collapse\"" : "";
			// Every visible sheet with content goes into the one file as a bare table of shown
			// text, with no cell formatting or pictures. Of the options only the root tag,
			// gridlines and encoding are used, unlike the library, which keeps cell formatting and
			// honours the others.
			foreach (var sheet in Worksheets.Where(s => s.VisibilityType == WorksheetVisibilityType.Visible && SheetText.Rows(s).Any()))
			{
				html.Append("<table").Append(border).Append('>');
				foreach (var row in SheetText.Rows(sheet))
					html.Append("<tr>").Append(string.Concat(row.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>"))).Append("</tr>");
				html.Append("</table>");
			}
			if (root) html.Append("</body></html>");
			File.WriteAllText(fileName, html.ToString(), options.Encoding ?? Encoding.UTF8);
		}

		/// <summary>
		/// Sheets become plain text, with cells joined by four spaces and sheets parted by a
		/// form-feed line. Only the page range of the options is used, unlike the library, which
		/// prints the laid-out, formatted pages.
		/// </summary>
		public Task ExportToPdfAsync(Stream stream, PdfExportOptions options, IEnumerable<string> sheetNames, CancellationToken cancellationToken)
		{
			var names = sheetNames.ToList();
			var lines = new List<string>();
			foreach (var sheet in Worksheets.Where(s => names.Contains(s.Name)))
			{
				cancellationToken.ThrowIfCancellationRequested();
				if (lines.Count > 0) lines.Add("\f");
				lines.AddRange(SheetText.Rows(sheet).Select(r => string.Join("    ", r)));
			}
			PdfText.Write(stream, lines, options?.PageRange);
			return Task.CompletedTask;
		}

		public void Dispose() => Book.Dispose();

		private static DocumentFormat FormatOf(string fileName) =>
			Path.GetExtension(fileName).Equals(".xls", StringComparison.OrdinalIgnoreCase) ? DocumentFormat.Xls : DocumentFormat.Xlsx;

		// A new workbook has one empty sheet, like the vendor's.
		private static XLWorkbook NewBook()
		{
			var book = new XLWorkbook();
			book.Worksheets.Add("Sheet1");
			return book;
		}
	}

	public sealed class DefinedName
	{
		internal DefinedName(string name, CellRange? range) { Name = name; Range = range; }
		public string Name { get; }
		public CellRange? Range { get; }
	}

	public sealed class WorksheetCollection : IEnumerable<Worksheet>
	{
		private readonly Workbook _book;
		internal WorksheetCollection(Workbook book) => _book = book;

		public int Count => _book.Book.Worksheets.Count;
		public Worksheet this[int index] => new(_book, _book.Book.Worksheet(index + 1));

		public Worksheet Add()
		{
			var number = Count + 1;
			while (_book.Book.Worksheets.Contains("Sheet" + number)) number++;
			return Add("Sheet" + number);
		}
		public Worksheet Add(string name) => new(_book, _book.Book.Worksheets.Add(name));

		public IEnumerator<Worksheet> GetEnumerator() => _book.Book.Worksheets.Select(s => new Worksheet(_book, s)).ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class WorkbookOptions
	{
		public WorkbookCalculationMode CalculationMode { get; set; }
		public WorkbookImportOptions Import { get; } = new();
		public WorkbookExportOptions Export { get; } = new();
		public WorkbookSecurityLoadingOptions SecurityLoadingOptions { get; } = new();
		public WorkbookSecurityLoadingLimits SecurityLoadingLimits { get; } = new();
	}

	public sealed class WorkbookExportOptions
	{
		public CsvExportOptions Csv { get; } = new();
	}

	/// <summary>How the first sheet is written as CSV: the separator between values, the text's encoding.</summary>
	public sealed class CsvExportOptions
	{
		public char ValueSeparator { get; set; } = ',';
		public Encoding Encoding { get; set; } = Encoding.UTF8;
	}

	public sealed class WorkbookImportOptions
	{
		public XtraSpreadsheet.Import.ImportFormatOptions Xls { get; } = new();
		public XtraSpreadsheet.Import.ImportFormatOptions OpenXml { get; } = new();
	}

	// The stand-in loads no macros, OLE objects, ActiveX, external links, connections, custom XML or
	// pivot caches in the first place, so these switches have nothing left to remove.
	public sealed class WorkbookSecurityLoadingOptions
	{
		public bool RemoveMacros { get; set; }
		public bool RemoveOleObjects { get; set; }
		public bool RemoveActiveXContent { get; set; }
		public bool RemoveExternalWorkbooks { get; set; }
		public bool RemoveExternalConnections { get; set; }
		public bool RemoveCustomXMLParts { get; set; }
		public bool RemovePivotCaches { get; set; }
		public bool RemoveRestrictedFormulas { get; set; }
	}

	public sealed class WorkbookSecurityLoadingLimits
	{
		public long MaxFileSize { get; set; } = long.MaxValue;
		public int MaxWorksheetCount { get; set; } = int.MaxValue;
		public int MaxSheetRowCount { get; set; } = int.MaxValue;
		public int MaxSheetColumnCount { get; set; } = int.MaxValue;
	}
}

namespace DevExpress.XtraSpreadsheet.Import
{
	public enum CalculationModeOverride { None, Automatic, AutomaticExceptTables, Manual }

	public sealed class ImportFormatOptions
	{
		public CalculationModeOverride OverrideCalculationMode { get; set; }
	}
}

namespace DevExpress.XtraSpreadsheet.Export
{
	public sealed class HtmlDocumentExporterOptions
	{
		public Html.CssPropertiesExportType CssPropertiesExportType { get; set; }
		public bool EmbedImages { get; set; }
		public Encoding Encoding { get; set; } = Encoding.UTF8;
		public bool ExportGridlines { get; set; }
		public bool ExportImages { get; set; }
		public Html.ExportRootTag ExportRootTag { get; set; }
		public Html.UriExportType UriExportType { get; set; }
	}
}

namespace DevExpress.XtraSpreadsheet.Export.OpenXml
{
	using DevExpress.Spreadsheet;

	internal static class WorkbookWriter
	{
		public static void Save(Workbook workbook, Stream stream, DocumentFormat format)
		{
			if (format == DocumentFormat.Xls) Import.Xls.XlsFormat.Write(workbook.Book, stream);
			else if (format == DocumentFormat.Csv) WriteCsv(workbook, stream);
			else workbook.Book.SaveAs(stream);
		}

		/// <summary>The first sheet's used cells from A1 on, as shown, one line a row; values holding the separator, a quote or a
		/// line break are quoted.</summary>
		static void WriteCsv(Workbook workbook, Stream stream)
		{
			var options = workbook.Options.Export.Csv;
			var sheet = workbook.Book.Worksheet(1);
			int rows = sheet.LastRowUsed()?.RowNumber() ?? 0, columns = sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
			var writer = new StreamWriter(stream, options.Encoding);
			for (int row = 1; row <= rows; row++)
			{
				var values = Enumerable.Range(1, columns).Select(column => sheet.Cell(row, column).GetFormattedString())
					.Select(value => value.IndexOfAny(new[] { options.ValueSeparator, '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value);
				writer.Write(string.Join(options.ValueSeparator.ToString(), values));
				writer.Write("\r\n");
			}
			writer.Flush();
		}
	}
}

namespace DevExpress.XtraSpreadsheet.Export.Html
{
	public enum CssPropertiesExportType { Style, Link, Inline }
	public enum ExportRootTag { Html, Body }
	public enum UriExportType { Relative, Absolute }
}
