// Stand-in helper of the rich-edit document: mail merge of a document with the rows of a table.
using System.Data;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Model;

namespace DevExpress.XtraRichEdit.Mail
{
	internal static class MailMergeWriter
	{
		public static void Merge(Document source, MailMergeOptions options, Document target)
		{
			// Sources other than a DataSet, DataTable or DataView give no records, unlike the
			// library, which also merges object lists.
			var table = options.DataSource switch
			{
				DataSet set => string.IsNullOrEmpty(options.DataMember) ? set.Tables[0] : set.Tables[options.DataMember],
				DataTable dataTable => dataTable,
				DataView view => view.ToTable(),
				_ => null,
			};
			var merged = new DocModel();
			merged.Chars.Clear();
			merged.Paragraphs.Clear();
			foreach (var style in source.Styles.All.Where(s => target.Styles[s.Name] == null)) target.Styles.AddLoaded(style);
			foreach (DataRow row in table?.Rows ?? (System.Collections.IEnumerable)Array.Empty<DataRow>())
				AppendMerged(source.Model, merged, row);
			if (merged.Chars.Count == 0)
			{
				merged.Chars.Add(new Ch('\r', Fmt.None));
				merged.Paragraphs.Add(new ParagraphData { Dirty = true });
			}
			merged.Changed();
			target.Model = merged;
		}

		private static void AppendMerged(DocModel model, DocModel target, DataRow row)
		{
			var offset = target.Chars.Count;
			var fields = model.SortedFields();
			var values = new Dictionary<FieldData, string?>();
			foreach (var field in fields)
			{
				var code = field.Code.Trim();
				// Only MERGEFIELD fields are filled, from the column named by their second word;
				// switches after the name are ignored, unlike the library, which applies them.
				if (!code.StartsWith("MERGEFIELD", StringComparison.OrdinalIgnoreCase)) continue;
				var parts = code.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				var name = parts.Length > 1 ? parts[1].Trim('"') : string.Empty;
				values[field] = row.Table.Columns.Contains(name) ? Convert.ToString(row[name]) : null;
			}
			var position = 0;
			var shifts = new List<(int End, int Delta)>();
			var delta = offset;
			foreach (var field in fields.Where(f => values.ContainsKey(f) && values[f] != null))
			{
				if (field.Start < position) continue;
				target.Chars.AddRange(model.Chars.GetRange(position, field.Start - position));
				var format = model.Chars[field.Start].F;
				var value = values[field]!.Replace("\r\n", "\v").Replace('\n', '\v');
				target.Chars.AddRange(value.Select(c => new Ch(c, format)));
				delta += value.Length - (field.End - field.Start);
				shifts.Add((field.End, delta));
				position = field.End;
			}
			target.Chars.AddRange(model.Chars.GetRange(position, model.Chars.Count - position));
			int Map(int p) => p + shifts.Where(s => s.End <= p).Select(s => s.Delta - offset).LastOrDefault() + offset;
			foreach (var field in fields.Where(f => !values.ContainsKey(f) || values[f] == null))
				target.Fields.Add(new FieldData { Code = field.Code, Start = Map(field.Start), End = Map(field.End) });
			target.Paragraphs.AddRange(model.Paragraphs.Select(p => new ParagraphData { Style = p.Style, OutlineLevel = p.OutlineLevel, Dirty = true }));
			target.Changed();
		}
	}
}
