// Stand-in helper: the document and report exports write their text as a plain PDF through PdfPig
// (no layout engine is rebuilt); public so that the report stand-in uses it too. "\f" in the lines
// starts a new page.
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace DevExpress.Pdf.Native
{
	public static class PdfText
	{
		private const int LinesPerPage = 64, CharsPerLine = 95;

		// pageRange "1-101" keeps the pages up to 101, as the callers use it.
		public static void Write(Stream output, IEnumerable<string> lines, string? pageRange = null, Action<int>? pageFormatted = null)
		{
			var maxPages = int.MaxValue;
			if (!string.IsNullOrEmpty(pageRange) && int.TryParse(pageRange.Split('-').Last(), out var last)) maxPages = last;
			var pages = new List<List<string>> { new() };
			foreach (var line in lines)
			{
				if (line == "\f") { pages.Add(new()); continue; }
				foreach (var part in Wrap(Clean(line)))
				{
					if (pages[pages.Count - 1].Count == LinesPerPage) pages.Add(new());
					pages[pages.Count - 1].Add(part);
				}
			}
			var builder = new PdfDocumentBuilder();
			var font = builder.AddStandard14Font(Standard14Font.Helvetica);
			foreach (var page in pages.Take(maxPages))
			{
				pageFormatted?.Invoke(builder.Pages.Count);
				var pdfPage = builder.AddPage(PageSize.A4);
				for (var i = 0; i < page.Count; i++)
					if (page[i].Length > 0) pdfPage.AddText(page[i], 10, new PdfPoint(40, 800 - i * 12), font);
			}
			var bytes = builder.Build();
			output.Write(bytes, 0, bytes.Length);
		}

		private static IEnumerable<string> Wrap(string line)
		{
			if (line.Length == 0) yield return line;
			for (var i = 0; i < line.Length; i += CharsPerLine)
				yield return line.Substring(i, Math.Min(CharsPerLine, line.Length - i));
		}

		// The standard font has only Latin-1 glyphs.
		private static string Clean(string line) =>
			new(line.Select(c => c == '\t' ? ' ' : c is >= ' ' and < '\u007f' or >= '\u00a0' and <= '\u00ff' ? c : '?').ToArray());

		internal static int CountPages(Stream input)
		{
			using var copy = new MemoryStream();
			input.CopyTo(copy);
			using var document = UglyToad.PdfPig.PdfDocument.Open(copy.ToArray());
			return document.NumberOfPages;
		}
	}
}

namespace DevExpress.Pdf
{
	using DevExpress.Pdf.Native;

	public sealed class PdfDocumentProcessor : IDisposable
	{
		public PdfDocument Document { get; private set; } = new(0);
		public void LoadDocument(Stream stream) => Document = new PdfDocument(PdfText.CountPages(stream));
		public void Dispose() { }
	}

	public sealed class PdfDocument
	{
		internal PdfDocument(int pageCount) => Pages = new PdfPageCollection(pageCount);
		public PdfPageCollection Pages { get; }
	}

	public sealed class PdfPageCollection
	{
		internal PdfPageCollection(int count) => Count = count;
		public int Count { get; }
	}
}

namespace DevExpress.XtraPrinting
{
	public class PdfExportOptions
	{
		public string PageRange { get; set; } = string.Empty;
	}
}
