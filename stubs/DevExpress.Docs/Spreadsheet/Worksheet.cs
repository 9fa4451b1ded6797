// Stand-in for the vendor's spreadsheet document API: worksheets, ranges and cells over ClosedXML.
// Indexes are zero-based as the callers use them; ClosedXML's are one-based.
using System.Data;
using System.Globalization;
using ClosedXML.Excel;

namespace DevExpress.Spreadsheet
{
	public sealed class Worksheet
	{
		internal readonly Workbook Book;
		internal readonly IXLWorksheet Sheet;

		internal Worksheet(Workbook book, IXLWorksheet sheet) { Book = book; Sheet = sheet; }

		public string Name { get => Sheet.Name; set => Sheet.Name = value; }
		public CellCollection Cells => new(this);
		public ColumnCollection Columns => new(this);
		public RowCollection Rows => new(this);
		public RangeProvider Range => new(this);
		public WorksheetView ActiveView => new(Sheet);

		public WorksheetVisibilityType VisibilityType
		{
			get => Sheet.Visibility switch { XLWorksheetVisibility.Hidden => WorksheetVisibilityType.Hidden, XLWorksheetVisibility.VeryHidden => WorksheetVisibilityType.VeryHidden, _ => WorksheetVisibilityType.Visible };
			set => Sheet.Visibility = value switch { WorksheetVisibilityType.Hidden => XLWorksheetVisibility.Hidden, WorksheetVisibilityType.VeryHidden => XLWorksheetVisibility.VeryHidden, _ => XLWorksheetVisibility.Visible };
		}

		// An empty sheet reports A1 as its used range.
		public CellRange GetUsedRange()
		{
			var used = Sheet.RangeUsed(XLCellsUsedOptions.Contents);
			return used is null ? new CellRange(this, 0, 0, 0, 0) : new CellRange(this, used.RangeAddress);
		}

		public PageBreakCollection HorizontalPageBreaks => new(Sheet.PageSetup.RowBreaks);
		public PageBreakCollection VerticalPageBreaks => new(Sheet.PageSetup.ColumnBreaks);
		public WorksheetPrintOptions PrintOptions => new(Sheet.PageSetup);

		// The range with content or formatting.
		public CellRange GetPrintableRange(bool includeFormattedCells = false)
		{
			var used = Sheet.RangeUsed(includeFormattedCells ? XLCellsUsedOptions.All : XLCellsUsedOptions.Contents);
			return used is null ? new CellRange(this, 0, 0, 0, 0) : new CellRange(this, used.RangeAddress);
		}

		public void SetPrintRange(CellRange range)
		{
			Sheet.PageSetup.PrintAreas.Clear();
			Sheet.PageSetup.PrintAreas.Add(range.TopRowIndex + 1, range.LeftColumnIndex + 1, range.BottomRowIndex + 1, range.RightColumnIndex + 1);
		}

		// Writes the table at the given cell, the column names first when asked.
		public void Import(DataTable table, bool addHeader, int firstRowIndex, int firstColumnIndex)
		{
			var row = firstRowIndex + 1;
			if (addHeader)
			{
				for (var c = 0; c < table.Columns.Count; c++)
					Sheet.Cell(row, firstColumnIndex + c + 1).Value = table.Columns[c].Caption;
				row++;
			}
			foreach (DataRow dataRow in table.Rows)
			{
				for (var c = 0; c < table.Columns.Count; c++)
					Sheet.Cell(row, firstColumnIndex + c + 1).Value = ToCellValue(dataRow[c]);
				row++;
			}
		}

		// Cells whose shown text contains the text, ignoring case.
		public IEnumerable<Cell> Search(string text) =>
			Sheet.CellsUsed(XLCellsUsedOptions.Contents)
				.Where(c => c.GetFormattedString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
				.Select(c => new Cell(this, c.Address.RowNumber - 1, c.Address.ColumnNumber - 1))
				.ToList();

		internal static XLCellValue ToCellValue(object? value) => value switch
		{
			null or DBNull => Blank.Value,
			string s => s,
			bool b => b,
			DateTime d => d,
			TimeSpan t => t,
			double d => d,
			float or decimal or int or long or short or byte or sbyte or uint or ulong or ushort => Convert.ToDouble(value, CultureInfo.InvariantCulture),
			CellValue v => v.Value,
			_ => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty,
		};
	}

	public sealed class WorksheetView
	{
		private readonly IXLWorksheet _sheet;
		internal WorksheetView(IXLWorksheet sheet) => _sheet = sheet;

		public DevExpress.Drawing.Printing.DXPaperKind PaperKind
		{
			// Only A4 is told apart here. Any other paper size on the sheet reads back as Letter,
			// and any other kind that is set is stored as Letter paper, whereas the library keeps
			// each paper kind it supports.
			get => _sheet.PageSetup.PaperSize == XLPaperSize.A4Paper ? DevExpress.Drawing.Printing.DXPaperKind.A4 : DevExpress.Drawing.Printing.DXPaperKind.Letter;
			set => _sheet.PageSetup.PaperSize = value == DevExpress.Drawing.Printing.DXPaperKind.A4 ? XLPaperSize.A4Paper : XLPaperSize.LetterPaper;
		}

		public PageOrientation Orientation
		{
			get => _sheet.PageSetup.PageOrientation == XLPageOrientation.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
			set => _sheet.PageSetup.PageOrientation = value == PageOrientation.Landscape ? XLPageOrientation.Landscape : XLPageOrientation.Portrait;
		}
	}

	public sealed class PageBreakCollection
	{
		private readonly List<int> _breaks;
		internal PageBreakCollection(List<int> breaks) => _breaks = breaks;
		public void Clear() => _breaks.Clear();
	}

	public sealed class WorksheetPrintOptions
	{
		private readonly IXLPageSetup _setup;
		internal WorksheetPrintOptions(IXLPageSetup setup) => _setup = setup;
		/// <summary>
		/// Setting true changes nothing in this stub, and setting false zeroes both page counts.
		/// The getter reports true whenever either count is above zero. In the library, FitToPage
		/// is its own switch, and FitToWidth and FitToHeight apply only while it is on.
		/// </summary>
		public bool FitToPage { get => _setup.PagesWide > 0 || _setup.PagesTall > 0; set { if (!value) _setup.PagesWide = _setup.PagesTall = 0; } }
		public int FitToWidth { get => _setup.PagesWide; set => _setup.PagesWide = value; }
		public int FitToHeight { get => _setup.PagesTall; set => _setup.PagesTall = value; }
	}

	public sealed class CellCollection
	{
		private readonly Worksheet _sheet;
		internal CellCollection(Worksheet sheet) => _sheet = sheet;
		public Cell this[int rowIndex, int columnIndex] => new(_sheet, rowIndex, columnIndex);
	}

	public sealed class RangeProvider
	{
		private readonly Worksheet _sheet;
		internal RangeProvider(Worksheet sheet) => _sheet = sheet;
		public CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex) =>
			new(_sheet, topRowIndex, leftColumnIndex, bottomRowIndex, rightColumnIndex);
	}

	public class CellRange
	{
		internal readonly Worksheet Owner;

		internal CellRange(Worksheet sheet, int top, int left, int bottom, int right)
		{
			Owner = sheet;
			TopRowIndex = top;
			LeftColumnIndex = left;
			BottomRowIndex = bottom;
			RightColumnIndex = right;
		}
		internal CellRange(Worksheet sheet, IXLRangeAddress address)
			: this(sheet, address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1) { }

		public int TopRowIndex { get; }
		public int LeftColumnIndex { get; }
		public int BottomRowIndex { get; }
		public int RightColumnIndex { get; }
		public int RowCount => BottomRowIndex - TopRowIndex + 1;
		public int ColumnCount => RightColumnIndex - LeftColumnIndex + 1;
		public Worksheet Worksheet => Owner;

		// Cells relative to the range's top left cell.
		public Cell this[int rowOffset, int columnOffset] => new(Owner, TopRowIndex + rowOffset, LeftColumnIndex + columnOffset);

		internal virtual IXLStyle Style => XLRange.Style;
		private IXLRange XLRange => Owner.Sheet.Range(TopRowIndex + 1, LeftColumnIndex + 1, BottomRowIndex + 1, RightColumnIndex + 1);

		public SpreadsheetFont Font => new(() => Style.Font);
		public Alignment Alignment => new(() => Style.Alignment);

		public void ClearContents() => XLRange.Clear(XLClearOptions.Contents);
		public void ClearFormats() => XLRange.Clear(XLClearOptions.AllFormats);
	}

	public sealed class Cell : CellRange
	{
		internal Cell(Worksheet sheet, int rowIndex, int columnIndex) : base(sheet, rowIndex, columnIndex, rowIndex, columnIndex) { }

		private IXLCell XL => Owner.Sheet.Cell(TopRowIndex + 1, LeftColumnIndex + 1);
		internal override IXLStyle Style => XL.Style;

		public CellValue Value { get => new(XL.Value); set => XL.Value = value?.Value ?? Blank.Value; }
		public string DisplayText => XL.GetFormattedString();
		public bool HasFormula => XL.HasFormula;
		public string Formula { get => XL.HasFormula ? "=" + XL.FormulaA1 : string.Empty; set => XL.FormulaA1 = value; }
	}

	public sealed class Column
	{
		private readonly IXLColumn _column;
		internal Column(IXLColumn column) => _column = column;
		public double WidthInCharacters { get => _column.Width; set => _column.Width = value; }
	}

	public sealed class ColumnCollection
	{
		private readonly Worksheet _sheet;
		internal ColumnCollection(Worksheet sheet) => _sheet = sheet;
		public Column this[int index] => new(_sheet.Sheet.Column(index + 1));
		public void AutoFit(int firstColumnIndex, int lastColumnIndex) => _sheet.Sheet.Columns(firstColumnIndex + 1, lastColumnIndex + 1).AdjustToContents();
	}

	public sealed class Row : CellRange
	{
		internal Row(Worksheet sheet, int index) : base(sheet, index, 0, index, XLHelper.MaxColumnNumber - 1) { }
		internal override IXLStyle Style => Owner.Sheet.Row(TopRowIndex + 1).Style;
	}

	public sealed class RowCollection
	{
		private readonly Worksheet _sheet;
		internal RowCollection(Worksheet sheet) => _sheet = sheet;
		public Row this[int index] => new(_sheet, index);
		public void AutoFit(int firstRowIndex, int lastRowIndex) => _sheet.Sheet.Rows(firstRowIndex + 1, lastRowIndex + 1).AdjustToContents();
	}

	public sealed class SpreadsheetFont
	{
		private readonly Func<IXLFont> _font;
		internal SpreadsheetFont(Func<IXLFont> font) => _font = font;
		public bool Bold { get => _font().Bold; set => _font().Bold = value; }
	}

	public sealed class Alignment
	{
		private readonly Func<IXLAlignment> _alignment;
		internal Alignment(Func<IXLAlignment> alignment) => _alignment = alignment;
		public bool WrapText { get => _alignment().WrapText; set => _alignment().WrapText = value; }
		public SpreadsheetHorizontalAlignment Horizontal
		{
			get => (SpreadsheetHorizontalAlignment)Enum.Parse(typeof(SpreadsheetHorizontalAlignment), _alignment().Horizontal.ToString());
			set => _alignment().Horizontal = (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), value.ToString());
		}
		public SpreadsheetVerticalAlignment Vertical
		{
			get => (SpreadsheetVerticalAlignment)Enum.Parse(typeof(SpreadsheetVerticalAlignment), _alignment().Vertical.ToString());
			set => _alignment().Vertical = (XLAlignmentVerticalValues)Enum.Parse(typeof(XLAlignmentVerticalValues), value.ToString());
		}
	}

	public sealed class CellValue
	{
		internal readonly XLCellValue Value;
		internal CellValue(XLCellValue value) => Value = value;

		public static CellValue Empty { get; } = new(Blank.Value);
		public bool IsEmpty => Value.IsBlank || (Value.IsText && Value.GetText().Length == 0);
		public bool IsText => Value.IsText;
		public bool IsNumeric => Value.IsNumber;
		public bool IsBoolean => Value.IsBoolean;
		public bool IsDateTime => Value.IsDateTime;
		public bool IsError => Value.IsError;
		public string TextValue => Value.IsText ? Value.GetText() : null;
		public double NumericValue => Value.IsNumber ? Value.GetNumber() : Value.IsDateTime ? Value.GetDateTime().ToOADate() : 0;
		public bool BooleanValue => Value.IsBoolean && Value.GetBoolean();
		public DateTime DateTimeValue => Value.IsDateTime ? Value.GetDateTime() : Value.IsNumber ? DateTime.FromOADate(Value.GetNumber()) : default;

		public override string ToString() => Value.ToString(CultureInfo.CurrentCulture);

		public static implicit operator CellValue(string value) => new(value is null ? Blank.Value : value);
		public static implicit operator CellValue(double value) => new(value);
		public static implicit operator CellValue(int value) => new(value);
		public static implicit operator CellValue(long value) => new(value);
		public static implicit operator CellValue(bool value) => new(value);
		public static implicit operator CellValue(DateTime value) => new(value);
	}
}

namespace DevExpress.XtraSpreadsheet.Layout
{
	// The shown texts of a sheet's used cells, row by row, for the HTML, PDF and text exports.
	internal static class SheetText
	{
		public static IEnumerable<string[]> Rows(DevExpress.Spreadsheet.Worksheet sheet)
		{
			var used = sheet.Sheet.RangeUsed(XLCellsUsedOptions.Contents);
			if (used is null) yield break;
			foreach (var row in used.Rows())
				yield return row.Cells().Select(c => c.GetFormattedString()).ToArray();
		}
	}
}

namespace DevExpress.Drawing.Printing
{
	/// <summary>
	/// This enum has only three members, numbered 0 to 2. The library's enum lists many paper kinds
	/// and gives A4 the value 9, so code that stores or casts the number gets other values here.
	/// </summary>
	public enum DXPaperKind { Custom, Letter, A4 }
}
