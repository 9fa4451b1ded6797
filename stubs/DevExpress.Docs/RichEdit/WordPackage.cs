// Stand-in helper of the rich-edit document server: reads and writes .docx through
// DocumentFormat.OpenXml. The loaded package stays open; on save only the paragraphs the program
// changed are rewritten, so tables, pictures and formatting elsewhere stay as they were.
using DevExpress.Office.Utils;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using WP = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace DevExpress.XtraRichEdit.Export.OpenXml
{
	internal sealed class WordPackage : IDisposable
	{
		private readonly MemoryStream _stream;
		private readonly WordprocessingDocument _word;

		private WordPackage(MemoryStream stream, WordprocessingDocument word) { _stream = stream; _word = word; }

		private MainDocumentPart Main => _word.MainDocumentPart!;

		public static WordPackage Create()
		{
			var stream = new MemoryStream();
			var word = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
			var main = word.AddMainDocumentPart();
			main.Document = new W.Document(new W.Body());
			main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(
				new W.Style(new W.StyleName { Val = "Normal" }, new W.PrimaryStyle()) { Type = W.StyleValues.Paragraph, StyleId = "Normal", Default = true });
			return new WordPackage(stream, word);
		}

		// Reads paragraphs (table cells' too), styles, fields, pictures and the title into the document.
		public static WordPackage Load(byte[] content, Document document)
		{
			var stream = new MemoryStream();
			stream.Write(content, 0, content.Length);
			var package = new WordPackage(stream, WordprocessingDocument.Open(stream, true));
			package.Read(document);
			return package;
		}

		private void Read(Document document)
		{
			var styles = document.Styles;
			styles.Clear();
			var parents = new Dictionary<ParagraphStyle, string>();
			ParagraphStyle? defaultStyle = null;
			foreach (var element in Main.StyleDefinitionsPart?.Styles?.Elements<W.Style>() ?? [])
			{
				if (element.Type?.Value != W.StyleValues.Paragraph || element.StyleId?.Value is not { } id) continue;
				var style = new ParagraphStyle { Name = element.StyleName?.Val?.Value ?? id, StyleId = id, OutlineLevel = element.StyleParagraphProperties?.OutlineLevel?.Val?.Value ?? -1 };
				if (element.BasedOn?.Val?.Value is { } parent) parents[style] = parent;
				if (element.Default?.Value == true) defaultStyle = style;
				styles.AddLoaded(style);
			}
			foreach (var pair in parents) pair.Key.Parent = styles.All.FirstOrDefault(s => s.StyleId == pair.Value);
			defaultStyle ??= styles["Normal"];
			if (defaultStyle == null) styles.Add(defaultStyle = new ParagraphStyle { Name = "Normal", Created = true });

			var model = new DocModel();
			model.Chars.Clear();
			model.Paragraphs.Clear();
			var open = new Stack<(FieldData Field, bool InCode)>();
			// Paragraphs inside table cells are read as ordinary paragraphs, so the model holds no
			// tables, unlike the library's document with its own table collection.
			foreach (var paragraph in Main.Document.Body!.Descendants<W.Paragraph>().Where(p => !p.Ancestors<W.Paragraph>().Any()).ToList())
			{
				var properties = paragraph.ParagraphProperties;
				var styleId = properties?.ParagraphStyleId?.Val?.Value;
				model.Paragraphs.Add(new ParagraphData
				{
					Source = paragraph,
					Style = styles.All.FirstOrDefault(s => s.StyleId == styleId) ?? defaultStyle,
					OutlineLevel = properties?.OutlineLevel?.Val?.Value ?? -1,
				});
				foreach (var child in paragraph.ChildElements) ReadContent(child, Fmt.None, model, open);
				model.Chars.Add(new Ch('\r', Fmt.None));
			}
			if (model.Paragraphs.Count == 0)
			{
				model.Chars.Add(new Ch('\r', Fmt.None));
				model.Paragraphs.Add(new ParagraphData { Style = defaultStyle, Dirty = true });
			}
			model.Changed();
			document.Model = model;
			// Of the package properties only the title is read, while the library also loads the
			// author, subject and the rest.
			document.DocumentProperties = new DocumentProperties { Title = _word.PackageProperties.Title ?? string.Empty };
		}

		private void ReadContent(OpenXmlElement element, Fmt format, DocModel model, Stack<(FieldData Field, bool InCode)> open)
		{
			switch (element)
			{
				case W.Run run:
					var properties = run.RunProperties;
					format = Fmt.None;
					// Only bold, italic and underline are taken from run properties. Fonts, sizes,
					// colours and other character formatting do not enter the model, so a
					// paragraph rewritten on save keeps just these three, unlike the library,
					// which keeps all character formatting.
					if (properties?.Bold is { } bold && (bold.Val?.Value ?? true)) format |= Fmt.Bold;
					if (properties?.Italic is { } italic && (italic.Val?.Value ?? true)) format |= Fmt.Italic;
					if (properties?.Underline is { } underline && underline.Val?.Value != W.UnderlineValues.None) format |= Fmt.Underline;
					foreach (var child in run.ChildElements) ReadContent(child, format, model, open);
					break;
				case W.Text text:
					if (open.Count == 0 || !open.Peek().InCode) model.Chars.AddRange(text.Text.Select(c => new Ch(c, format)));
					break;
				case W.TabChar:
					model.Chars.Add(new Ch('\t', format));
					break;
				case W.Break or W.CarriageReturn:
					model.Chars.Add(new Ch('\v', format));
					break;
				case W.FieldChar fieldChar:
					var type = fieldChar.FieldCharType?.Value;
					if (type == W.FieldCharValues.Begin) open.Push((new FieldData { Start = model.Chars.Count }, true));
					else if (type == W.FieldCharValues.Separate && open.Count > 0) { var top = open.Pop(); top.Field.Start = model.Chars.Count; open.Push((top.Field, false)); }
					else if (type == W.FieldCharValues.End && open.Count > 0)
					{
						var field = open.Pop().Field;
						field.Code = field.Code.Trim();
						field.End = model.Chars.Count;
						if (field.Start > field.End) field.Start = field.End;
						model.Fields.Add(field);
					}
					break;
				case W.FieldCode code:
					if (open.Count > 0) open.Peek().Field.Code += code.Text;
					break;
				case W.SimpleField simple:
					var simpleField = new FieldData { Code = (simple.Instruction?.Value ?? string.Empty).Trim(), Start = model.Chars.Count };
					foreach (var child in simple.ChildElements) ReadContent(child, format, model, open);
					simpleField.End = model.Chars.Count;
					model.Fields.Add(simpleField);
					break;
				case W.Drawing drawing:
					var blip = drawing.Descendants<A.Blip>().FirstOrDefault();
					if (blip?.Embed?.Value is { } id && Main.TryGetPartById(id, out var part) && part is ImagePart imagePart)
					{
						using var data = imagePart.GetStream();
						using var copy = new MemoryStream();
						data.CopyTo(copy);
						model.Chars.Add(new Ch('\uFFFC', format, new OfficeImage(copy.ToArray(), OfficeImage.FormatOf(imagePart.ContentType)) { Source = (W.Drawing)drawing.CloneNode(true) }));
					}
					break;
				case W.ParagraphProperties or W.RunProperties or W.DeletedRun or W.DeletedText or W.Paragraph:
					break;
				default:
					// Hyperlinks, content controls and other wrapping elements are entered for
					// their text only, so a rewritten paragraph loses the wrapper, unlike the
					// library, which keeps hyperlinks as hyperlinks.
					foreach (var child in element.ChildElements) ReadContent(child, format, model, open);
					break;
			}
		}

		public void Save(Document document, Stream output)
		{
			var model = document.Model;
			WriteStyles(document);
			foreach (var removed in model.RemovedSources.Where(p => p.Parent != null))
			{
				var parent = removed.Parent!;
				removed.Remove();
				if (parent is W.TableCell cell && !cell.Elements<W.Paragraph>().Any()) cell.Append(new W.Paragraph());
			}
			model.RemovedSources.Clear();
			var body = Main.Document.Body!;
			OpenXmlElement? last = null;
			var fields = model.SortedFields();
			for (var index = 0; index < model.Paragraphs.Count; index++)
			{
				var data = model.Paragraphs[index];
				if (data.Source != null && !data.Dirty && data.Source.Parent != null) { last = data.Source; continue; }
				var paragraph = Build(model, index, data, fields);
				if (data.Source?.Parent != null) data.Source.Parent.ReplaceChild(paragraph, data.Source);
				else if (last != null) last.InsertAfterSelf(paragraph);
				else body.InsertAt(paragraph, 0);
				data.Source = paragraph;
				data.Dirty = false;
				last = paragraph;
			}
			if (document.DocumentProperties.Title.Length > 0) _word.PackageProperties.Title = document.DocumentProperties.Title;
			Main.Document.Save();
			using var copy = new MemoryStream();
			using (_word.Clone(copy)) { }
			copy.WriteTo(output);
		}

		private void WriteStyles(Document document)
		{
			var part = Main.StyleDefinitionsPart ?? Main.AddNewPart<StyleDefinitionsPart>();
			part.Styles ??= new W.Styles();
			var normal = document.Styles["Normal"];
			// Only styles the program created are written, so changes to styles loaded from the
			// package are not saved, unlike the library. Created styles carry only spacing,
			// outline level, bold, colour and font size.
			foreach (var style in document.Styles.All.Where(s => s.Created).ToList())
			{
				var paragraphProperties = new W.StyleParagraphProperties();
				if (style.SpacingBefore > 0 || style.SpacingAfter > 0)
					paragraphProperties.Append(new W.SpacingBetweenLines { Before = Twips(style.SpacingBefore), After = Twips(style.SpacingAfter) });
				if (style.OutlineLevel >= 0) paragraphProperties.Append(new W.OutlineLevel { Val = style.OutlineLevel });
				var runProperties = new W.StyleRunProperties();
				if (style.Bold) runProperties.Append(new W.Bold());
				if (!style.ForeColor.IsEmpty) runProperties.Append(new W.Color { Val = $"{style.ForeColor.R:X2}{style.ForeColor.G:X2}{style.ForeColor.B:X2}" });
				if (style.FontSize > 0) runProperties.Append(new W.FontSize { Val = ((int)Math.Round(style.FontSize * 2)).ToString() });
				var element = new W.Style(new W.StyleName { Val = style.Name }) { Type = W.StyleValues.Paragraph, StyleId = style.StyleId };
				if (normal != null && normal != style) element.Append(new W.BasedOn { Val = normal.StyleId });
				element.Append(new W.PrimaryStyle());
				if (paragraphProperties.HasChildren) element.Append(paragraphProperties);
				if (runProperties.HasChildren) element.Append(runProperties);
				part.Styles.Append(element);
				style.Created = false;
			}
			part.Styles.Save();
		}

		private static string Twips(float documents) => ((int)Math.Round(documents * 1440f / 300f)).ToString();

		private W.Paragraph Build(DocModel model, int index, ParagraphData data, List<FieldData> fields)
		{
			var paragraph = new W.Paragraph();
			var properties = (W.ParagraphProperties?)data.Source?.ParagraphProperties?.CloneNode(true) ?? new W.ParagraphProperties();
			properties.ParagraphStyleId = data.Style == null ? null : new W.ParagraphStyleId { Val = data.Style.StyleId };
			if (properties.HasChildren) paragraph.Append(properties);
			var start = model.ParagraphStart(index);
			var mark = model.Marks[index];
			for (var position = start; position <= mark; position++)
			{
				foreach (var field in fields.Where(f => f.End == position && f.Start < f.End)) paragraph.Append(FieldChar(W.FieldCharValues.End));
				foreach (var field in fields.Where(f => f.Start == position))
				{
					paragraph.Append(FieldChar(W.FieldCharValues.Begin), new W.Run(new W.FieldCode(" " + field.Code + " ") { Space = SpaceProcessingModeValues.Preserve }), FieldChar(W.FieldCharValues.Separate));
					if (field.End == field.Start) paragraph.Append(FieldChar(W.FieldCharValues.End));
				}
				if (position == mark) break;
				var ch = model.Chars[position];
				var run = new W.Run();
				if (ch.F != Fmt.None)
				{
					var runProperties = new W.RunProperties();
					if ((ch.F & Fmt.Bold) != 0) runProperties.Append(new W.Bold());
					if ((ch.F & Fmt.Italic) != 0) runProperties.Append(new W.Italic());
					if ((ch.F & Fmt.Underline) != 0) runProperties.Append(new W.Underline { Val = W.UnderlineValues.Single });
					run.Append(runProperties);
				}
				if (ch.C == '\t') run.Append(new W.TabChar());
				else if (ch.C == '\v') run.Append(new W.Break());
				else if (ch.Image != null) { if (Drawing(ch.Image) is { } drawing) run.Append(drawing); }
				else
				{
					// Runs of the same format are written as one text element.
					var text = new System.Text.StringBuilder().Append(ch.C);
					while (position + 1 < mark && model.Chars[position + 1] is { C: not ('\t' or '\v' or '\uFFFC') } next && next.F == ch.F
						&& !fields.Any(f => f.Start == position + 1 || f.End == position + 1))
						text.Append(model.Chars[++position].C);
					run.Append(new W.Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve });
				}
				paragraph.Append(run);
			}
			return paragraph;
		}

		private static W.Run FieldChar(W.FieldCharValues type) => new(new W.FieldChar { FieldCharType = type });

		// Pictures read from this package are written back as they were; new ones get an image part
		// and a plain inline drawing (at most 6 inches wide).
		private W.Drawing? Drawing(OfficeImage image)
		{
			if (image.Source != null) return (W.Drawing)image.Source.CloneNode(true);
			// Pictures in formats other than PNG, GIF, BMP and JPEG give no drawing here, so their
			// run is saved empty, unlike the library, which embeds further formats.
			var type = image.RawFormat switch { OfficeImageFormat.Png => ImagePartType.Png, OfficeImageFormat.Gif => ImagePartType.Gif, OfficeImageFormat.Bmp => ImagePartType.Bmp, OfficeImageFormat.Jpeg => ImagePartType.Jpeg, _ => (PartTypeInfo?)null };
			if (type is null) return null;
			var part = Main.AddImagePart(type.Value);
			using (var stream = new MemoryStream(image.GetImageBytes(image.RawFormat))) part.FeedData(stream);
			var (width, height) = ImageSize(image.GetImageBytes(image.RawFormat));
			const long emuPerPixel = 9525, maxWidth = 6 * 914400;
			long cx = width * emuPerPixel, cy = height * emuPerPixel;
			if (cx > maxWidth) { cy = cy * maxWidth / cx; cx = maxWidth; }
			var id = (uint)Main.Parts.Count();
			var graphic = $"<a:graphic xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:nvPicPr><pic:cNvPr id=\"0\" name=\"image{id}\"/><pic:cNvPicPr/></pic:nvPicPr><pic:blipFill><a:blip r:embed=\"{Main.GetIdOfPart(part)}\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill><pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{cx}\" cy=\"{cy}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr></pic:pic></a:graphicData></a:graphic>";
			return new W.Drawing(new WP.Inline(
				new WP.Extent { Cx = cx, Cy = cy },
				new WP.DocProperties { Id = id, Name = "Picture " + id },
				new A.Graphic(graphic)));
		}

		// Pixel size from a PNG, GIF, BMP or JPEG header; 100 x 100 when unknown.
		private static (long Width, long Height) ImageSize(byte[] b)
		{
			if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P') return ((b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19], (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23]);
			if (b.Length > 10 && b[0] == 'G' && b[1] == 'I') return (b[6] | (b[7] << 8), b[8] | (b[9] << 8));
			if (b.Length > 26 && b[0] == 'B' && b[1] == 'M') return (BitConverter.ToInt32(b, 18), Math.Abs(BitConverter.ToInt32(b, 22)));
			for (var i = 2; i + 9 < b.Length && b[0] == 0xFF;)
			{
				if (b[i] != 0xFF) break;
				var marker = b[i + 1];
				var length = (b[i + 2] << 8) | b[i + 3];
				if (marker is >= 0xC0 and <= 0xC2) return ((b[i + 7] << 8) | b[i + 8], (b[i + 5] << 8) | b[i + 6]);
				i += 2 + length;
			}
			return (100, 100);
		}

		public void Dispose()
		{
			_word.Dispose();
			_stream.Dispose();
		}
	}
}
