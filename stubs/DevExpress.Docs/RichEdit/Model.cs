// Stand-in for the vendor's rich-edit document model: a flat list of characters (paragraph marks are
// '\r', line breaks '\v', pictures U+FFFC) with bold/italic/underline flags, one paragraph record
// per mark, and fields kept beside the text (their code is not part of the text).
using DevExpress.Office.Utils;

namespace DevExpress.XtraRichEdit.Model
{
	[Flags]
	internal enum Fmt : byte { None = 0, Bold = 1, Italic = 2, Underline = 4 }

	internal struct Ch
	{
		public char C;
		public Fmt F;
		public OfficeImage? Image;
		public Ch(char c, Fmt f, OfficeImage? image = null) { C = c; F = f; Image = image; }
	}

	internal sealed class ParagraphData
	{
		public API.Native.ParagraphStyle? Style;
		public int OutlineLevel = -1;
		// The loaded w:p element; null for paragraphs the program added. Dirty ones are rewritten on save.
		public global::DocumentFormat.OpenXml.Wordprocessing.Paragraph? Source;
		public bool Dirty;
		public API.Native.Paragraph? Wrapper;

		public ParagraphData CloneForSplit() => new() { Style = Style, OutlineLevel = OutlineLevel, Dirty = true };
	}

	internal sealed class FieldData
	{
		public string Code = string.Empty;
		public int Start, End;
		public API.Native.Field? Wrapper;
	}

	internal sealed class DocModel
	{
		public readonly List<Ch> Chars = new() { new Ch('\r', Fmt.None) };
		public readonly List<ParagraphData> Paragraphs = new() { new ParagraphData { Dirty = true } };
		public readonly List<FieldData> Fields = new();
		public readonly List<global::DocumentFormat.OpenXml.Wordprocessing.Paragraph> RemovedSources = new();
		private int[]? _marks;

		public void Changed() => _marks = null;

		public int[] Marks
		{
			get
			{
				if (_marks != null) return _marks;
				var marks = new List<int>(Paragraphs.Count);
				for (var i = 0; i < Chars.Count; i++)
					if (Chars[i].C == '\r') marks.Add(i);
				return _marks = marks.ToArray();
			}
		}

		public int ParagraphStart(int index) => index == 0 ? 0 : Marks[index - 1] + 1;
		public int Length => Chars.Count;

		public int ParagraphIndexAt(int position)
		{
			var marks = Marks;
			var index = Array.BinarySearch(marks, position);
			if (index < 0) index = ~index;
			return Math.Min(index, marks.Length - 1);
		}

		public string Text(int start, int end)
		{
			var text = new System.Text.StringBuilder();
			for (var i = Math.Max(0, start); i < Math.Min(end, Chars.Count); i++)
			{
				var c = Chars[i].C;
				if (c == '\r') text.Append("\r\n");
				else if (c != '\uFFFC') text.Append(c);
			}
			return text.ToString();
		}

		// Inserts characters; each '\r' among them starts a new paragraph like the one split.
		public void Insert(int position, IList<Ch> chars)
		{
			if (chars.Count == 0) return;
			position = Math.Max(0, Math.Min(position, Chars.Count - 1));
			var index = ParagraphIndexAt(position);
			var split = Paragraphs[index];
			split.Dirty = true;
			Chars.InsertRange(position, chars);
			var newMarks = chars.Count(c => c.C == '\r');
			for (var i = 0; i < newMarks; i++) Paragraphs.Insert(index + 1, split.CloneForSplit());
			foreach (var field in Fields)
			{
				if (field.Start >= position) field.Start += chars.Count;
				if (field.End > position) field.End += chars.Count;
				if (field.End < field.Start) field.End = field.Start;
			}
			Changed();
		}

		// Deletes characters; a deleted paragraph mark joins the paragraph with the next one.
		public void Delete(int start, int end, FieldData? owner)
		{
			start = Math.Max(0, start);
			end = Math.Min(end, Chars.Count - 1);
			if (owner != null) Fields.Remove(owner);
			if (end <= start) return;
			Fields.RemoveAll(f => f.Start >= start && f.End <= end);
			var first = ParagraphIndexAt(start);
			var removedMarks = 0;
			for (var i = start; i < end; i++) if (Chars[i].C == '\r') removedMarks++;
			for (var i = 0; i < removedMarks; i++)
			{
				var removed = Paragraphs[first + 1];
				if (removed.Source != null) RemovedSources.Add(removed.Source);
				Paragraphs.RemoveAt(first + 1);
			}
			Paragraphs[first].Dirty = true;
			Chars.RemoveRange(start, end - start);
			foreach (var field in Fields)
			{
				field.Start = Shift(field.Start, start, end);
				field.End = Shift(field.End, start, end);
			}
			Changed();
		}

		private static int Shift(int position, int start, int end) => position <= start ? position : position >= end ? position - (end - start) : start;

		public List<FieldData> SortedFields() => Fields.OrderBy(f => f.Start).ThenBy(f => f.End).ToList();

		public void MarkDirtyAt(int position) => Paragraphs[ParagraphIndexAt(position)].Dirty = true;
	}
}
