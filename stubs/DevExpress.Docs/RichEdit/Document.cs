// Stand-in for the vendor's rich-edit document API (positions, ranges, paragraphs, styles, fields,
// text and HTML insertion, HTML export, mail merge) over the flat model in Model.cs.
using System.Drawing;
using DevExpress.Office.Services;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit.API.Native
{
	public enum InsertOptions { KeepSourceFormatting, KeepTextOnly }
	public enum MergeMode { NewParagraph, JoinTables }

	public sealed class DocumentPosition
	{
		private readonly int _position;
		internal DocumentPosition(int position) => _position = position;
		public int ToInt() => _position;
		public static bool operator <=(DocumentPosition a, DocumentPosition b) => a._position <= b._position;
		public static bool operator >=(DocumentPosition a, DocumentPosition b) => a._position >= b._position;
	}

	public sealed class DocumentRange
	{
		// A field's code range: it covers no text but reads as the field code.
		internal readonly FieldData? CodeOf;
		internal readonly FieldData? FieldOf;

		internal DocumentRange(int start, int end, FieldData? codeOf = null, FieldData? fieldOf = null)
		{
			Start = new DocumentPosition(start);
			End = new DocumentPosition(Math.Max(start, end));
			CodeOf = codeOf;
			FieldOf = fieldOf;
		}

		public DocumentPosition Start { get; }
		public DocumentPosition End { get; }
		public int Length => End.ToInt() - Start.ToInt();
	}

	public sealed class DocumentProperties
	{
		public string Title { get; set; } = string.Empty;
	}

	public class Document
	{
		internal DocModel Model = new();
		internal readonly ParagraphStyleCollection Styles;

		internal Document()
		{
			Styles = new ParagraphStyleCollection(this);
			Styles.AddLoaded(new ParagraphStyle { Name = "Normal", StyleId = "Normal" });
			Model.Paragraphs[0].Style = Styles["Normal"];
		}

		public DocumentProperties DocumentProperties { get; internal set; } = new();
		// The page colour; empty means the default white page.
		public Color PageBackColor { get; set; }
		public DocumentRange Range => new(0, Model.Length - 1);
		public ParagraphCollection Paragraphs => new(this);
		public ParagraphStyleCollection ParagraphStyles => Styles;
		public FieldCollection Fields => new(this);

		/// <summary>
		/// Both are empty here, so each edit takes effect at once, whereas the vendor's pair holds
		/// back updates until EndUpdate.
		/// </summary>
		public void BeginUpdate() { }
		public void EndUpdate() { }

		public DocumentRange CreateRange(DocumentPosition start, int length) => new(start.ToInt(), start.ToInt() + length);

		public string GetText(DocumentRange range)
		{
			if (range is null) return string.Empty;
			return range.CodeOf != null ? range.CodeOf.Code : Model.Text(range.Start.ToInt(), range.End.ToInt());
		}

		public DocumentRange InsertText(DocumentPosition position, string text)
		{
			var chars = (text ?? string.Empty).Replace("\r\n", "\r").Replace('\n', '\r').Select(c => new Ch(c, Fmt.None)).ToList();
			var start = Math.Min(position.ToInt(), Model.Length - 1);
			Model.Insert(start, chars);
			return new DocumentRange(start, start + chars.Count);
		}

		public DocumentRange InsertHtmlText(DocumentPosition position, string html) => InsertHtmlText(position, html, InsertOptions.KeepSourceFormatting);

		public DocumentRange InsertHtmlText(DocumentPosition position, string html, InsertOptions options)
		{
			var start = Math.Min(position.ToInt(), Model.Length - 1);
			var blocks = HtmlContent.Parse(html ?? string.Empty);
			var chars = new List<Ch>();
			var headings = new List<(int Paragraph, int Level)>();
			var firstParagraph = Model.ParagraphIndexAt(start);
			for (var i = 0; i < blocks.Count; i++)
			{
				if (i > 0) chars.Add(new Ch('\r', Fmt.None));
				chars.AddRange(options == InsertOptions.KeepTextOnly ? blocks[i].Chars.Select(c => new Ch(c.C, Fmt.None, c.Image)) : blocks[i].Chars);
				if (blocks[i].HeadingLevel > 0) headings.Add((firstParagraph + i, blocks[i].HeadingLevel));
			}
			Model.Insert(start, chars);
			foreach (var (paragraph, level) in headings)
				if (Styles["Heading " + level] is { } style) Model.Paragraphs[paragraph].Style = style;
			return new DocumentRange(start, start + chars.Count);
		}

		public void Delete(DocumentRange range) => Model.Delete(range.Start.ToInt(), range.End.ToInt(), range.FieldOf);

		public string GetHtmlText(DocumentRange range, IUriProvider provider, Export.HtmlDocumentExporterOptions options) =>
			HtmlContent.Export(this, range.Start.ToInt(), range.End.ToInt(), provider, options);

		public MailMergeOptions CreateMailMergeOptions() => new();

		// Writes the document once per record of the data member into the target; MERGEFIELD results
		// take the record's value of the named column.
		public void MailMerge(MailMergeOptions options, Document target) => Mail.MailMergeWriter.Merge(this, options, target);
	}

	public sealed class MailMergeOptions
	{
		public object? DataSource { get; set; }
		public string DataMember { get; set; } = string.Empty;
		public MergeMode MergeMode { get; set; }
	}

	public sealed class Paragraph
	{
		private readonly Document _document;
		internal readonly ParagraphData Data;
		internal Paragraph(Document document, ParagraphData data) { _document = document; Data = data; }

		public DocumentRange Range
		{
			get
			{
				var model = _document.Model;
				var index = model.Paragraphs.IndexOf(Data);
				return new DocumentRange(model.ParagraphStart(index), model.Marks[index] + 1);
			}
		}

		public ParagraphStyle? Style
		{
			get => Data.Style;
			set { Data.Style = value; Data.Dirty = true; }
		}

		// The paragraph's own outline level, else its style's, else -1; 0 is the first heading level.
		public int OutlineLevel => Data.OutlineLevel >= 0 ? Data.OutlineLevel : Data.Style?.EffectiveOutlineLevel ?? -1;
	}

	public sealed class ParagraphCollection : IEnumerable<Paragraph>
	{
		private readonly Document _document;
		internal ParagraphCollection(Document document) => _document = document;

		public int Count => _document.Model.Paragraphs.Count;
		public Paragraph this[int index] => Wrap(_document.Model.Paragraphs[index]);
		public Paragraph Get(DocumentPosition position) => Wrap(_document.Model.Paragraphs[_document.Model.ParagraphIndexAt(position.ToInt())]);

		private Paragraph Wrap(ParagraphData data) => data.Wrapper ??= new Paragraph(_document, data);

		public IEnumerator<Paragraph> GetEnumerator() => _document.Model.Paragraphs.ToList().Select(Wrap).GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class ParagraphStyle
	{
		public string Name { get; set; } = string.Empty;
		public float FontSize { get; set; }
		public bool Bold { get; set; }
		public float SpacingBefore { get; set; }
		public float SpacingAfter { get; set; }
		public int OutlineLevel { get; set; } = -1;
		public Color ForeColor { get; set; } = Color.Empty;

		internal string StyleId = string.Empty;
		internal ParagraphStyle? Parent;
		// Styles the program created; they are written into the styles part on save.
		internal bool Created;
		internal int EffectiveOutlineLevel => OutlineLevel >= 0 ? OutlineLevel : Parent?.EffectiveOutlineLevel ?? -1;
	}

	public sealed class ParagraphStyleCollection
	{
		private readonly Document _document;
		private readonly List<ParagraphStyle> _styles = new();
		internal ParagraphStyleCollection(Document document) => _document = document;

		internal IEnumerable<ParagraphStyle> All => _styles;

		public ParagraphStyle? this[string name] => _styles.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

		public ParagraphStyle CreateNew() => new() { Created = true };

		public void Add(ParagraphStyle style)
		{
			if (string.IsNullOrEmpty(style.StyleId)) style.StyleId = UniqueId(style.Name);
			_styles.Add(style);
		}

		internal void AddLoaded(ParagraphStyle style)
		{
			_styles.RemoveAll(s => string.Equals(s.Name, style.Name, StringComparison.OrdinalIgnoreCase));
			_styles.Add(style);
		}

		internal void Clear() => _styles.Clear();

		private string UniqueId(string name)
		{
			var id = new string(name.Where(char.IsLetterOrDigit).ToArray());
			if (id.Length == 0) id = "Style";
			var candidate = id;
			for (var i = 1; _styles.Any(s => s.StyleId == candidate); i++) candidate = id + i;
			return candidate;
		}
	}

	public sealed class Field
	{
		private readonly Document _document;
		internal readonly FieldData Data;
		internal Field(Document document, FieldData data) { _document = document; Data = data; }

		public DocumentRange Range => new(Data.Start, Data.End, fieldOf: Data);
		/// <summary>
		/// ResultRange is the same span as Range here, whereas in the vendor's API Range also takes
		/// in the field code and ResultRange covers only the result.
		/// </summary>
		public DocumentRange ResultRange => new(Data.Start, Data.End, fieldOf: Data);
		public DocumentRange CodeRange => new(Data.Start, Data.Start, codeOf: Data);

		// Replaces the field by its result text.
		public void Unlink()
		{
			if (_document.Model.Fields.Remove(Data)) _document.Model.MarkDirtyAt(Data.Start);
		}
	}

	public sealed class FieldCollection : IEnumerable<Field>
	{
		private readonly Document _document;
		internal FieldCollection(Document document) => _document = document;

		private List<Field> Sorted => _document.Model.SortedFields().Select(f => f.Wrapper ??= new Field(_document, f)).ToList();

		public int Count => _document.Model.Fields.Count;
		public Field this[int index] => Sorted[index];

		// A new field with the given code and an empty result at the position.
		public Field Create(DocumentPosition position, string code)
		{
			var data = new FieldData { Code = code, Start = position.ToInt(), End = position.ToInt() };
			_document.Model.Fields.Add(data);
			_document.Model.MarkDirtyAt(data.Start);
			return data.Wrapper = new Field(_document, data);
		}

		public IEnumerator<Field> GetEnumerator() => Sorted.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
