// Stand-in for the spreadsheet library's template designer, handing on to ClosedXML: a template's
// smart markers (&=Table.Column) are filled with the rows of the data source.
using System.Data;
using ClosedXML.Excel;

namespace Aspose.Cells
{
	public sealed class WorkbookDesigner
	{
		readonly List<DataTable> sources = new();

		public Workbook Workbook { get; private set; }

		public void Open(string fileName) => Workbook = new Workbook(new XLWorkbook(fileName));

		public void SetDataSource(DataView view) => sources.Add(view.ToTable(view.Table?.TableName ?? ""));

		public void SetDataSource(DataTable table) => sources.Add(table);

		public void SetDataSource(DataSet set) => sources.AddRange(set.Tables.Cast<DataTable>());

		/// <summary>
		/// Each row holding markers gets one row per data row (rows are inserted below it); markers
		/// naming no known table or column stay as they are when preserved, else are cleared.
		/// </summary>
		public void Process(bool isPreserved)
		{
			foreach (var sheet in Workbook.Book.Worksheets)
			{
				var rows = sheet.CellsUsed(c => c.GetString().StartsWith("&=", StringComparison.Ordinal))
					.GroupBy(c => c.Address.RowNumber).OrderByDescending(g => g.Key).ToList();
				foreach (var row in rows)
				{
					var markers = row.Select(c => (Cell: c, Data: Find(c.GetString()))).ToList();
					int count = markers.Where(m => m.Data.Table != null).Select(m => m.Data.Table.Rows.Count).DefaultIfEmpty(0).Max();
					if (count > 1) sheet.Row(row.Key).InsertRowsBelow(count - 1);
					foreach (var (cell, (table, column)) in markers)
					{
						if (table == null)
						{
							if (!isPreserved) cell.Clear(XLClearOptions.Contents);
							continue;
						}
						for (int i = 0; i < Math.Max(count, 1); i++)
							sheet.Cell(row.Key + i, cell.Address.ColumnNumber).Value = i < table.Rows.Count ? Value(table.Rows[i][column]) : Blank.Value;
					}
				}
			}
		}

		(DataTable Table, int Column) Find(string marker)
		{
			string text = marker.Substring(2);
			int args = text.IndexOf('(');
			// Parameters in parentheses, such as (skip:1) or (horizontal), are cut off and ignored
			// here, whereas Aspose.Cells applies them to how the rows are filled.
			if (args >= 0) text = text.Substring(0, args);
			var parts = text.Split('.').Select(p => p.Trim().Trim('[', ']')).ToArray();
			var table = parts.Length > 1 ? sources.FirstOrDefault(t => string.Equals(t.TableName, parts[0], StringComparison.OrdinalIgnoreCase)) : null;
			// A marker that names no table takes the only data source. &=$ markers are never
			// filled here. Aspose.Cells fills &=$ variable markers from SetDataSource(name,
			// value), which this stub does not offer.
			table ??= sources.Count == 1 && !text.StartsWith("$", StringComparison.Ordinal) ? sources[0] : null;
			int column = table?.Columns.IndexOf(parts[parts.Length - 1]) ?? -1;
			return column < 0 ? (null, -1) : (table, column);
		}

		static XLCellValue Value(object value) => value switch
		{
			null or DBNull => Blank.Value,
			string s => s,
			DateTime d => d,
			bool b => b,
			TimeSpan t => t,
			sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal => Convert.ToDouble(value),
			_ => Convert.ToString(value),
		};

		public void Save(string fileName) => Workbook.Book.SaveAs(fileName);
	}

	public sealed class Workbook
	{
		internal readonly XLWorkbook Book;

		internal Workbook(XLWorkbook book)
		{
			Book = book;
		}

		public WorksheetCollection Worksheets => new(Book);
	}

	public sealed class WorksheetCollection
	{
		readonly XLWorkbook book;

		internal WorksheetCollection(XLWorkbook book)
		{
			this.book = book;
		}

		public int Count => book.Worksheets.Count;

		public Worksheet this[int index] => new(book.Worksheet(index + 1));
	}

	public sealed class Worksheet
	{
		internal Worksheet(IXLWorksheet sheet)
		{
			Cells = new Cells(sheet);
		}

		public Cells Cells { get; }
	}

	public sealed class Cells
	{
		readonly IXLWorksheet sheet;

		internal Cells(IXLWorksheet sheet)
		{
			this.sheet = sheet;
		}

		/// <summary>The next cell after previousCell (row by row) whose text contains the string, or null.</summary>
		public Cell FindStringContains(string inputString, Cell previousCell)
		{
			var after = previousCell?.Inner.Address;
			var found = sheet.CellsUsed(c => c.GetString().Contains(inputString))
				.OrderBy(c => c.Address.RowNumber).ThenBy(c => c.Address.ColumnNumber)
				.FirstOrDefault(c => after == null || c.Address.RowNumber > after.RowNumber || (c.Address.RowNumber == after.RowNumber && c.Address.ColumnNumber > after.ColumnNumber));
			return found == null ? null : new Cell(found);
		}
	}

	public sealed class Cell
	{
		internal readonly IXLCell Inner;

		internal Cell(IXLCell inner)
		{
			Inner = inner;
		}

		public string StringValue => Inner.GetFormattedString();

		public void PutValue(string stringValue) => Inner.Value = stringValue;
	}
}
