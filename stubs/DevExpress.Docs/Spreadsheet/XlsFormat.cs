// Stand-in for the vendor's spreadsheet document API: the legacy .xls (BIFF8) format, written and read through
// NPOI's HSSF. It carries what the stand-in's workbook keeps: values, formulas, bold, wrapped text, alignment,
// column widths and hidden sheets.
using ClosedXML.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace DevExpress.XtraSpreadsheet.Import.Xls
{
	internal static class XlsFormat
	{
		public static XLWorkbook Read(byte[] content)
		{
			using var xls = new HSSFWorkbook(new MemoryStream(content, false));
			var book = new XLWorkbook();
			for (var index = 0; index < xls.NumberOfSheets; index++)
			{
				var source = xls.GetSheetAt(index);
				var sheet = book.Worksheets.Add(source.SheetName);
				if (xls.IsSheetVeryHidden(index)) sheet.Visibility = XLWorksheetVisibility.VeryHidden;
				else if (xls.IsSheetHidden(index)) sheet.Visibility = XLWorksheetVisibility.Hidden;
				var lastColumn = 0;
				foreach (IRow row in source)
					foreach (var cell in row.Cells)
					{
						var target = sheet.Cell(cell.RowIndex + 1, cell.ColumnIndex + 1);
						target.Value = ValueOf(cell, cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType);
						if (cell.CellType == CellType.Formula) target.FormulaA1 = cell.CellFormula;
						var style = cell.CellStyle;
						target.Style.Font.Bold = style.GetFont(xls).IsBold;
						target.Style.Alignment.WrapText = style.WrapText;
						target.Style.Alignment.Horizontal = style.Alignment == HorizontalAlignment.CenterSelection
							? XLAlignmentHorizontalValues.CenterContinuous
							: (XLAlignmentHorizontalValues)Enum.Parse(typeof(XLAlignmentHorizontalValues), style.Alignment.ToString());
						if (Enum.TryParse(style.VerticalAlignment.ToString(), out XLAlignmentVerticalValues vertical)) target.Style.Alignment.Vertical = vertical;
						lastColumn = Math.Max(lastColumn, cell.ColumnIndex);
					}
				for (var column = 0; column <= lastColumn; column++)
					if (source.GetColumnWidth(column) != source.DefaultColumnWidth * 256) sheet.Column(column + 1).Width = source.GetColumnWidth(column) / 256.0;
			}
			return book;
		}

		private static XLCellValue ValueOf(ICell cell, CellType type) => type switch
		{
			CellType.Numeric when DateUtil.IsCellDateFormatted(cell) => cell.DateCellValue ?? default,
			CellType.Numeric => cell.NumericCellValue,
			CellType.String => cell.StringCellValue,
			CellType.Boolean => cell.BooleanCellValue,
			_ => Blank.Value,
		};

		public static void Write(XLWorkbook book, Stream stream)
		{
			using var xls = new HSSFWorkbook();
			var bold = xls.CreateFont();
			bold.IsBold = true;
			var styles = new Dictionary<(bool Bold, bool Wrap, XLAlignmentHorizontalValues Horizontal, XLAlignmentVerticalValues Vertical, bool Date), ICellStyle>();
			ICellStyle StyleOf(IXLStyle style, bool date)
			{
				var key = (style.Font.Bold, style.Alignment.WrapText, style.Alignment.Horizontal, style.Alignment.Vertical, date);
				if (styles.TryGetValue(key, out var found)) return found;
				var created = xls.CreateCellStyle();
				if (key.Bold) created.SetFont(bold);
				created.WrapText = key.WrapText;
				created.Alignment = key.Horizontal == XLAlignmentHorizontalValues.CenterContinuous
					? HorizontalAlignment.CenterSelection
					: (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), key.Horizontal.ToString());
				created.VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), key.Vertical.ToString());
				// Every date cell is written with this one built-in date and time format, whatever
				// format the sheet gave it. Time spans go out as plain day counts with no time
				// format. The library's own xls export keeps each cell's number format.
				if (date) created.DataFormat = HSSFDataFormat.GetBuiltinFormat("m/d/yy h:mm");
				return styles[key] = created;
			}

			foreach (var sheet in book.Worksheets)
			{
				var target = xls.CreateSheet(sheet.Name);
				if (sheet.Visibility != XLWorksheetVisibility.Visible)
					xls.SetSheetHidden(xls.GetSheetIndex(target), sheet.Visibility == XLWorksheetVisibility.Hidden ? SheetState.Hidden : SheetState.VeryHidden);
				foreach (var cell in sheet.CellsUsed(XLCellsUsedOptions.All))
				{
					var row = target.GetRow(cell.Address.RowNumber - 1) ?? target.CreateRow(cell.Address.RowNumber - 1);
					var written = row.CreateCell(cell.Address.ColumnNumber - 1);
					if (cell.HasFormula) written.SetCellFormula(cell.FormulaA1);
					var value = cell.Value;
					if (value.IsNumber) written.SetCellValue(value.GetNumber());
					else if (value.IsText) written.SetCellValue(value.GetText());
					else if (value.IsBoolean) written.SetCellValue(value.GetBoolean());
					else if (value.IsDateTime) written.SetCellValue(value.GetDateTime());
					else if (value.IsTimeSpan) written.SetCellValue(value.GetTimeSpan().TotalDays);
					written.CellStyle = StyleOf(cell.Style, value.IsDateTime);
				}
				foreach (var column in sheet.ColumnsUsed(XLCellsUsedOptions.All))
					target.SetColumnWidth(column.ColumnNumber() - 1, (int)Math.Min(255 * 256, column.Width * 256));
			}
			xls.Write(stream, true);
		}
	}
}
