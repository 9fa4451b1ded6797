// Stand-in for the HTML-to-PDF converter: no HTML renderer is rebuilt. It writes a valid PDF
// (through PdfPig) holding the page's text, wrapped to the page, with the header and footer text.
using System.Drawing;
using System.Net.Http;
using System.Text;
using HtmlAgilityPack;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace HiQPdf
{
	public enum PdfPageOrientation
	{
		Portrait,
		Landscape,
	}

	public enum PdfTextHAlign
	{
		Left,
		Center,
		Right,
	}

	public sealed class PdfPageSize(float width, float height)
	{
		public float Width { get; } = width;
		public float Height { get; } = height;
	}

	public sealed class PdfMargins(float left, float right, float top, float bottom)
	{
		public float Left { get; } = left;
		public float Right { get; } = right;
		public float Top { get; } = top;
		public float Bottom { get; } = bottom;
	}

	public sealed class PdfText(float x, float y, float width, float height, string text, Font font)
	{
		public float X { get; } = x;
		public float Y { get; } = y;
		public float Width { get; } = width;
		public float Height { get; } = height;
		public string Text { get; } = text;
		public Font Font { get; } = font;
		public PdfTextHAlign HorizontalAlign { get; set; }
		public bool EmbedSystemFont { get; set; }
	}

	public sealed class PdfHeaderFooter
	{
		public bool Enabled { get; set; }
		public float Height { get; set; }
		internal PdfText Text { get; private set; }
		public void Layout(PdfText text) => Text = text;
	}

	public sealed class PdfDocumentControl
	{
		public PdfPageOrientation PageOrientation { get; set; }
		public PdfPageSize PageSize { get; set; } = new(595f, 842f);
		public PdfMargins Margins { get; set; } = new(0f, 0f, 0f, 0f);
		public PdfHeaderFooter Header { get; } = new();
		public PdfHeaderFooter Footer { get; } = new();
	}

	public sealed class HtmlToPdf
	{
		const double FontSize = 10, LineHeight = 13;

		public string SerialNumber { get; set; }
		public PdfDocumentControl Document { get; } = new();
		public int BrowserWidth { get; set; }
		public string MediaType { get; set; }

		public void ConvertHtmlToFile(string html, string baseUrl, string pdfFilePath) => File.WriteAllBytes(pdfFilePath, Write(Text(html)));

		public void ConvertUrlToFile(string url, string pdfFilePath)
		{
			var uri = new Uri(url, UriKind.RelativeOrAbsolute);
			string html;
			if (!uri.IsAbsoluteUri || uri.IsFile) html = File.ReadAllText(uri.IsAbsoluteUri ? uri.LocalPath : url, Encoding.UTF8);
			else
				using (var client = new HttpClient())
					html = client.GetStringAsync(uri).GetAwaiter().GetResult();
			ConvertHtmlToFile(html, url, pdfFilePath);
		}

		static readonly HashSet<string> Blocks = new(StringComparer.OrdinalIgnoreCase) { "p", "div", "br", "tr", "li", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol", "pre", "hr", "section", "article", "header", "footer" };

		/// <summary>The page's text: one line per block element, cells of a row side by side.</summary>
		static List<string> Text(string html)
		{
			var document = new HtmlDocument();
			document.LoadHtml(html ?? "");
			var sb = new StringBuilder();
			void Walk(HtmlNode node)
			{
				if (node.Name is "script" or "style" or "head") return;
				if (node.NodeType == HtmlNodeType.Text) { sb.Append(HtmlEntity.DeEntitize(((HtmlTextNode)node).Text)); return; }
				bool block = Blocks.Contains(node.Name);
				if (block) sb.Append('\n');
				foreach (var child in node.ChildNodes) Walk(child);
				if (block) sb.Append('\n');
				else if (node.Name is "td" or "th") sb.Append("  ");
			}
			Walk(document.DocumentNode);
			return sb.ToString().Split('\n')
				.Select(line => string.Join(" ", line.Split(new[] { ' ', '\t', '\r', '\u00a0' }, StringSplitOptions.RemoveEmptyEntries)))
				.Where(line => line.Length > 0).ToList();
		}

		byte[] Write(List<string> lines)
		{
			var d = Document;
			bool landscape = d.PageOrientation == PdfPageOrientation.Landscape;
			double width = landscape ? d.PageSize.Height : d.PageSize.Width, height = landscape ? d.PageSize.Width : d.PageSize.Height;
			double top = d.Margins.Top + (d.Header.Enabled ? d.Header.Height : 0), bottom = d.Margins.Bottom + (d.Footer.Enabled ? d.Footer.Height : 0);
			// Helvetica averages about half the font size per character.
			int perLine = Math.Max(10, (int)((width - d.Margins.Left - d.Margins.Right) / (FontSize * 0.5)));
			int perPage = Math.Max(1, (int)((height - top - bottom) / LineHeight));
			var wrapped = lines.SelectMany(line => Wrap(line, perLine)).ToList();
			var builder = new PdfDocumentBuilder();
			var font = builder.AddStandard14Font(Standard14Font.Helvetica);
			int pages = Math.Max(1, (wrapped.Count + perPage - 1) / perPage);
			for (int start = 0; start == 0 || start < wrapped.Count; start += perPage)
			{
				var page = builder.AddPage(width, height);
				double y = height - top - LineHeight;
				foreach (var line in wrapped.Skip(start).Take(perPage))
				{
					page.AddText(Latin1(line), FontSize, new PdfPoint(d.Margins.Left, y), font);
					y -= LineHeight;
				}
				if (d.Header.Enabled && d.Header.Text != null) Band(page, font, d.Header.Text, d.Margins.Left, height - d.Margins.Top - d.Header.Height, start / perPage + 1, pages);
				if (d.Footer.Enabled && d.Footer.Text != null) Band(page, font, d.Footer.Text, d.Margins.Left, d.Footer.Height - d.Footer.Text.Y, start / perPage + 1, pages);
			}
			return builder.Build();
		}

		// A band's text may hold the placeholders {page_number} and {total_pages}.
		static void Band(PdfPageBuilder page, PdfDocumentBuilder.AddedFont font, PdfText text, double left, double baseline, int number, int pages)
		{
			string s = Latin1((text.Text ?? "").Replace("{page_number}", number.ToString()).Replace("{total_pages}", pages.ToString()));
			double size = text.Font?.SizeInPoints ?? FontSize, used = s.Length * size * 0.5;
			double x = left + text.X + text.HorizontalAlign switch
			{
				PdfTextHAlign.Center => Math.Max(0, (text.Width - used) / 2),
				PdfTextHAlign.Right => Math.Max(0, text.Width - used),
				_ => 0,
			};
			page.AddText(s, size, new PdfPoint(x, baseline), font);
		}

		static IEnumerable<string> Wrap(string line, int perLine)
		{
			while (line.Length > perLine)
			{
				int cut = line.LastIndexOf(' ', perLine);
				if (cut <= 0) cut = perLine;
				yield return line.Substring(0, cut);
				line = line.Substring(cut).TrimStart();
			}
			yield return line;
		}

		// The standard font writes Latin-1 only; other characters become '?'.
		static string Latin1(string s) => new(s.Select(c => (c >= ' ' && c < '\u007f') || (c >= '\u00a0' && c <= '\u00ff') ? c : '?').ToArray());
	}
}
