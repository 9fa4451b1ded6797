/*
 * Turns a performed-tests dashboard model into an .xlsx file held in memory. CreateXlsx builds a
 * DevExpress workbook through CreateWorkbook, saves it to a MemoryStream and returns the bytes.
 * When complete is set, the workbook holds a summary sheet, a result distribution sheet and a
 * cumulated results sheet, in that order; otherwise it holds only the cumulated results sheet.
 * Each sheet is filled by importing a DataTable whose column names come from the labels, then
 * formatted by BeautifyWorksheet and named by CreateWorksheetName.
 */
using System.Data;
using DevExpress.Spreadsheet;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public static class PerformedTestsDashboardExcelExportHelper
{
	public static byte[] CreateXlsx(
		PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels,
		bool complete = false)
	{
		using var workbook = CreateWorkbook(model, labels, complete);
		using var memoryStream = new MemoryStream();

		workbook.SaveDocument(memoryStream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);

		return memoryStream.ToArray();
	}

	private static Workbook CreateWorkbook(
		PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels,
		bool complete)
	{ 
		var workbook = new Workbook();
		// The new workbook's existing first sheet is reused, so no blank sheet is left in front of
		// the exported ones.
		Worksheet sheet = workbook.Worksheets[0];

		if (complete)
		{
			sheet.Name = CreateWorksheetName(labels.SummaryTitle);
			var summaryTable = new DataTable();
			// DataTable rejects duplicate column names, so the labels used for any one table here
			// must all differ.
			summaryTable.Columns.Add(labels.Name);
			summaryTable.Columns.Add(labels.Value);

			foreach (PerformedTestsDashboardSummaryItemViewModel item in model.Summary)
			{
				summaryTable.Rows.Add(item.Name, item.Value);
			}
			// Passing true writes the column names as a header row at cell 0,0; BeautifyWorksheet
			// relies on that when it bolds row 0.
			sheet.Import(summaryTable, true, 0, 0);
			BeautifyWorksheet(sheet);

			sheet = workbook.Worksheets.Add(CreateWorksheetName(labels.ResultDistributionTitle));
			var resultTable = new DataTable();
			resultTable.Columns.Add(labels.Result);
			// Count and Percent are typed columns, so they land in cells as numbers; Percent goes
			// in unrounded, unlike the N2 text in the CSV export.
			resultTable.Columns.Add(labels.Count, typeof(int));
			resultTable.Columns.Add(labels.Percent, typeof(double));

			foreach (PerformedTestsDashboardResultDistributionItemViewModel item in model.ResultDistribution)
			{
				resultTable.Rows.Add(item.Result, item.Count, item.Percent);
			}
			sheet.Import(resultTable, true, 0, 0);
			BeautifyWorksheet(sheet);

			// This unnamed sheet is named and filled by the shared steps below, so both branches
			// produce the cumulated sheet the same way.
			sheet = workbook.Worksheets.Add();
		}

		var rowsTable = CreateCumulatedRowsTable(model, labels);
		sheet.Name = CreateWorksheetName(labels.CumulatedResultsTitle);
		sheet.Import(rowsTable, true, 0, 0);
		BeautifyWorksheet(sheet);
		return workbook;
	}

	private static void BeautifyWorksheet(DevExpress.Spreadsheet.Worksheet sheet)
	{
		// An empty sheet has nothing to format, so the method returns before touching any cell.
		DevExpress.Spreadsheet.CellRange? usedRange = sheet.GetUsedRange();

		if (usedRange == null
			|| usedRange.RowCount <= 0
			|| usedRange.ColumnCount <= 0)
		{
			return;
		}

		int lastColumnIndex = usedRange.RightColumnIndex;
		int lastRowIndex = usedRange.BottomRowIndex;

		// Loops start at row and column 0 because every table is imported at cell 0,0, with row 0
		// as the header.
		for (int columnIndex = 0; columnIndex <= lastColumnIndex; columnIndex++)
		{
			sheet.Cells[0, columnIndex].Font.Bold = true;
		}

		for (int rowIndex = 1; rowIndex <= lastRowIndex; rowIndex++)
		{
			for (int columnIndex = 0; columnIndex <= lastColumnIndex; columnIndex++)
			{
				DevExpress.Spreadsheet.Cell cell = sheet.Cells[rowIndex, columnIndex];
				cell.Alignment.WrapText = true;
				cell.Alignment.Horizontal = DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Left;
				cell.Alignment.Vertical = DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Top;
			}
		}

		sheet.Columns.AutoFit(0, lastColumnIndex);
		sheet.Rows.AutoFit(0, lastRowIndex);
	}

	/// <summary>
	/// Blank input falls back to Dashboard. Characters Excel forbids in sheet names and control
	/// characters become '-'. Leading and trailing spaces and dashes are then cut, and the result
	/// is capped at Excel's 31-character limit. For example, " [Summary] " is trimmed to
	/// "[Summary]", becomes "-Summary-" and ends as "Summary"; "???" trims to nothing and also
	/// becomes Dashboard.
	/// </summary>
	private static string CreateWorksheetName(string? value)
	{
		var invalidCharacters = new HashSet<char>(new[] { ':', '\\', '/', '?', '*', '[', ']' });
		var builder = new System.Text.StringBuilder(string.IsNullOrWhiteSpace(value) ? "Dashboard" : value.Trim());

		for (var i = 0; i < builder.Length; i++)
		{
			if (invalidCharacters.Contains(builder[i]) || char.IsControl(builder[i]))
			{
				builder[i] = '-';
			}
		}

		string name = builder.ToString().Trim(' ', '-');
		if (string.IsNullOrWhiteSpace(name))
		{
			name = "Dashboard";
		}

		return name.Length > 31 ? name[..31] : name;
	}

	private static DataTable CreateCumulatedRowsTable(
		PerformedTestsDashboardViewModel model,
		PerformedTestsDashboardCsvExportLabels labels)
	{
		// Every column is a string column, in the same order as the cumulated section of the CSV
		// export.
		var table = new DataTable(labels.CumulatedResultsTitle);
		table.Columns.Add(labels.Date);
		table.Columns.Add(labels.Result);
		table.Columns.Add(labels.Environment);
		table.Columns.Add(labels.Path);
		table.Columns.Add(labels.TestCase);
		table.Columns.Add(labels.Variant);
		table.Columns.Add(labels.Description);
		table.Columns.Add(labels.BugTrackerId);
		table.Columns.Add(labels.Duration);
		table.Columns.Add(labels.Tester);

		foreach (PerformedTestsDashboardCumulatedRowViewModel row in model.CumulatedRows)
		{
			table.Rows.Add(
				ToExportValue(row.Date),
				ToExportValue(row.Result),
				ToExportValue(row.Environment),
				ToExportValue(row.Path),
				ToExportValue(row.TestCase),
				ToExportValue(row.Variant),
				ToExportValue(row.Description),
				ToExportValue(row.BugTrackerId),
				ToExportValue(row.Duration),
				ToExportValue(row.Tester));
		}

		return table;
	}

	/// <summary>
	/// A null yields an empty string; dates and durations reach the sheet as text in the current
	/// culture's format.
	/// </summary>
	private static string ToExportValue(object? value)
	{
		return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
	}
}
