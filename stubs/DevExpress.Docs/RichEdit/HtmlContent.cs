// Stand-in helper of the rich-edit document: HTML to paragraphs (HtmlAgilityPack) and paragraphs to
// HTML. Keeps paragraphs, headings, line breaks, bold/italic/underline and embedded images.
using System.Net;
using System.Text;
using DevExpress.Office.Services;
using DevExpress.Office.Utils;
using DevExpress.XtraRichEdit.API.Native;
using HtmlAgilityPack;

namespace DevExpress.XtraRichEdit.Model
{
	internal sealed class HtmlBlock
	{
		public readonly List<Ch> Chars = new();
		public int HeadingLevel;
	}

	internal static class HtmlContent
	{
		private static readonly HashSet<string> BlockTags = new(StringComparer.OrdinalIgnoreCase)
			{ "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "ul", "ol", "tr", "table", "blockquote", "pre", "section", "article", "header", "footer", "dl", "dt", "dd" };

		public static List<HtmlBlock> Parse(string html)
		{
			var document = new HtmlDocument();
			document.LoadHtml(html);
			var blocks = new List<HtmlBlock> { new() };
			Walk(document.DocumentNode, Fmt.None, false, blocks);
			foreach (var block in blocks)
			{
				while (block.Chars.Count > 0 && block.Chars[block.Chars.Count - 1].C == ' ') block.Chars.RemoveAt(block.Chars.Count - 1);
			}
			var result = blocks.Where(b => b.Chars.Count > 0).ToList();
			return result.Count > 0 ? result : new List<HtmlBlock> { new() };
		}

		private static void Walk(HtmlNode node, Fmt format, bool pre, List<HtmlBlock> blocks)
		{
			foreach (var child in node.ChildNodes)
			{
				var name = child.Name.ToLowerInvariant();
				if (child.NodeType == HtmlNodeType.Text)
				{
					var text = WebUtility.HtmlDecode(((HtmlTextNode)child).Text);
					var block = blocks[blocks.Count - 1];
					foreach (var c in text)
					{
						if (pre) { block.Chars.Add(new Ch(c == '\n' ? '\v' : c, format)); continue; }
						var white = char.IsWhiteSpace(c) && c != '\u00a0';
						if (white && (block.Chars.Count == 0 || block.Chars[block.Chars.Count - 1].C is ' ' or '\v' or '\t')) continue;
						block.Chars.Add(new Ch(white ? ' ' : c, format));
					}
					continue;
				}
				if (child.NodeType != HtmlNodeType.Element || name is "script" or "style" or "head" or "title") continue;
				if (name == "br") { blocks[blocks.Count - 1].Chars.Add(new Ch('\v', format)); continue; }
				if (name == "img") { AddImage(child, format, blocks[blocks.Count - 1]); continue; }
				// Table cells become tab-separated text, one paragraph per row, and list items
				// become plain paragraphs that start with a bullet character, whereas the vendor's
				// importer builds real tables and lists.
				if (name is "td" or "th" && blocks[blocks.Count - 1].Chars.Count > 0) blocks[blocks.Count - 1].Chars.Add(new Ch('\t', format));
				var isBlock = BlockTags.Contains(name);
				if (isBlock) NewBlock(blocks);
				if (name.Length == 2 && name[0] == 'h' && char.IsDigit(name[1])) blocks[blocks.Count - 1].HeadingLevel = name[1] - '0';
				if (name == "li") blocks[blocks.Count - 1].Chars.AddRange("• ".Select(c => new Ch(c, format)));
				var childFormat = format | name switch { "b" or "strong" => Fmt.Bold, "i" or "em" => Fmt.Italic, "u" => Fmt.Underline, _ => Fmt.None };
				Walk(child, childFormat, pre || name == "pre", blocks);
				if (isBlock) NewBlock(blocks);
			}
		}

		private static void NewBlock(List<HtmlBlock> blocks)
		{
			if (blocks[blocks.Count - 1].Chars.Count > 0 || blocks[blocks.Count - 1].HeadingLevel > 0) blocks.Add(new HtmlBlock());
		}

		// Only embedded (data:) images are taken; the stand-in fetches nothing from outside.
		private static void AddImage(HtmlNode node, Fmt format, HtmlBlock block)
		{
			var source = node.GetAttributeValue("src", string.Empty);
			var comma = source.IndexOf(',');
			if (!source.StartsWith("data:image/", StringComparison.OrdinalIgnoreCase) || comma < 0 || !source.Substring(0, comma).EndsWith(";base64", StringComparison.OrdinalIgnoreCase)) return;
			try { block.Chars.Add(new Ch('\uFFFC', format, new OfficeImage(Convert.FromBase64String(source.Substring(comma + 1)), OfficeImage.FormatOf(source.Substring(0, comma))))); }
			catch (FormatException) { }
		}

		/// <summary>
		/// Only ExportRootTag and EmbedImages of the options are read here, so Encoding,
		/// CssPropertiesExportType and DefaultCharacterPropertiesExportToCss change nothing.
		/// Formatting comes out only as b, i and u tags, whereas the vendor's exporter writes CSS
		/// styles as CssPropertiesExportType selects.
		/// </summary>
		public static string Export(Document document, int start, int end, IUriProvider? provider, Export.HtmlDocumentExporterOptions options)
		{
			var model = document.Model;
			var html = new StringBuilder();
			var first = model.ParagraphIndexAt(start);
			var last = model.ParagraphIndexAt(Math.Max(start, end - 1));
			for (var index = first; index <= last; index++)
			{
				var from = Math.Max(start, model.ParagraphStart(index));
				var to = Math.Min(end, model.Marks[index]);
				var level = new Paragraph(document, model.Paragraphs[index]).OutlineLevel;
				var tag = level is >= 0 and < 6 && IsHeading(model.Paragraphs[index]) ? "h" + (level + 1) : "p";
				html.Append('<').Append(tag).Append('>');
				for (var i = from; i < to;)
				{
					var format = model.Chars[i].F;
					var run = new StringBuilder();
					for (; i < to && model.Chars[i].F == format; i++)
					{
						var ch = model.Chars[i];
						if (ch.C == '\v') run.Append("<br>");
						else if (ch.C == '\t') run.Append("&emsp;");
						else if (ch.Image != null) run.Append("<img src=\"").Append(WebUtility.HtmlEncode(ImageUri(ch.Image, provider, options))).Append("\">");
						else run.Append(WebUtility.HtmlEncode(ch.C.ToString()));
					}
					html.Append(Wrap(run.ToString(), format));
				}
				if (to <= from) html.Append("&nbsp;");
				html.Append("</").Append(tag).Append('>').Append(Environment.NewLine);
			}
			return options.ExportRootTag == XtraRichEdit.Export.Html.ExportRootTag.Html
				? "<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body>" + html + "</body></html>"
				: "<body>" + html + "</body>";
		}

		private static bool IsHeading(ParagraphData paragraph) =>
			paragraph.Style?.Name is { } name && (name.IndexOf("Heading", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("Überschrift", StringComparison.OrdinalIgnoreCase) >= 0);

		private static string ImageUri(OfficeImage image, IUriProvider? provider, Export.HtmlDocumentExporterOptions options) =>
			options.EmbedImages || provider == null
				? "data:" + image.ContentType + ";base64," + Convert.ToBase64String(image.GetImageBytes(image.RawFormat))
				: provider.CreateImageUri(string.Empty, image, string.Empty);

		private static string Wrap(string text, Fmt format)
		{
			if ((format & Fmt.Underline) != 0) text = "<u>" + text + "</u>";
			if ((format & Fmt.Italic) != 0) text = "<i>" + text + "</i>";
			if ((format & Fmt.Bold) != 0) text = "<b>" + text + "</b>";
			return text;
		}

		// Paragraph texts for the plain PDF and text exports.
		public static IEnumerable<string> Lines(DocModel model)
		{
			for (var index = 0; index < model.Paragraphs.Count; index++)
			{
				var text = model.Text(model.ParagraphStart(index), model.Marks[index]);
				foreach (var line in text.Split('\v')) yield return line;
			}
		}
	}
}

namespace DevExpress.XtraRichEdit.Export
{
	public sealed class HtmlDocumentExporterOptions
	{
		public System.Text.Encoding Encoding { get; set; } = System.Text.Encoding.UTF8;
		public bool EmbedImages { get; set; }
		public Html.ExportRootTag ExportRootTag { get; set; }
		public Html.CssPropertiesExportType CssPropertiesExportType { get; set; }
		public bool DefaultCharacterPropertiesExportToCss { get; set; }
	}
}

namespace DevExpress.XtraRichEdit.Export.Html
{
	public enum ExportRootTag { Html, Body }
	public enum CssPropertiesExportType { Style, Link, Inline }
}
