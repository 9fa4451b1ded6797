/*
 * Serves one test case as a CSV or XLSX download and holds the helpers behind importing test cases
 * from Excel or XML files. Both export actions run the same checks in the same order: project,
 * user, test case, view right, then export right. Each failed check returns its own early result.
 * Import reads a worksheet, a named range or an XML data table into a list of column names and
 * case-insensitive row dictionaries. Each mapped destination then takes its value from a column, a
 * literal "text:" source or a "macro:" source. Uploaded files live in a shared temp folder under a
 * token name, next to a side file that holds the original file name, and files older than one day
 * are removed.
 */
using System.Data;

using System.Collections.Concurrent;
using System.Globalization;
using System.Text;

/* ****** using framework specific stuff ******** */
using Ralvenor.VoyagerLibrary.Core;
using Ralvenor.VoyagerLibrary.Core.Tools;

/* ****** using project specific stuff ******** */
using BugTrackerApi;

using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Notifications;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ExperimentalWebAreas;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
using SybeNix.WebMvcApplication.Localization;

/* ****** using special project specific stuff ************ */

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using PicklistEntry = System.Collections.Generic.KeyValuePair<long, string>;
using UserInfo = System.Collections.Generic.KeyValuePair<long, string>;
using SeverityInfo = System.Collections.Generic.KeyValuePair<long, string>;
using TestCaseInfo = System.Collections.Generic.KeyValuePair<long, string>;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers
{
	public sealed partial class TestLibraryController : ProjectMvcBaseController
	{
		/// <summary>
		/// Passes no unit ID, so the local function hands a null unit on and only this test case's
		/// rows are built. The columns array goes through unchanged.
		/// </summary>
		[HttpGet("case/{id:int}/export")]
		[Produces("text/csv")]
		public IActionResult CaseExport([FromRoute] int id, [FromQuery] string[] columns = null)
		{
			return DoCallExceptionWrapped(() =>
			{
				var project = this.GetCurrentProject();
    			if (project == null)
    				return ProjectNotFound();

    			var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (currentUser == null)
					return UserNotFound();

				var testCase = project.TestCaseManager.GetTestCaseByID(id);
    			if (testCase == null)
    				return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);

				// The view right is checked before the export right, so a user who may not see the
				// case gets Forbidden before the export right is looked at.
				var treeController = new TestCaseTreeController(project, currentUser);
				if (!treeController.CanViewTestCase(testCase))
					return HttpForbiddenResult();

				var exportController = new TestCaseUserActionsController(project, currentUser);
				if (!exportController.CanExportTestCasesToExcel(testCase))
					return HttpForbiddenResult();

				var rows = GenerateTestLibraryExportDataTable(
					project,
					selectedTestUnitId: null,
					testCase,
					selectedColumns: columns,
					TestLibraryUniversalExportMode.Csv);

				// The second part is the localized "test case" label, lowercased with the current
				// UI culture and with spaces turned into hyphens. For example, "Test Case" becomes
				// "test-case".
				var fileName = MakeLocalizedDownloadFileName(
					testCase.TitleIntelligent,
					WebUiRes.UiTestCase_926CE325.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"),
					extension: "csv");

				var csvBytes = CreateTestLibraryExportCsv(rows);
				// The content type declares UTF-8, which is the charset the client uses to read
				// the bytes from CreateTestLibraryExportCsv.
				return File(csvBytes, "text/csv; charset=utf-8", fileName);
			});

			// The export rows of the unit with the selected ID (none: of the test case alone), in the selected columns.
			static DataTable GenerateTestLibraryExportDataTable(Runtime.Code.BusinessLogic.Projects.Project project, int? selectedTestUnitId,
				TestCase testCase, string[] selectedColumns, TestLibraryUniversalExportMode mode) =>
				TestLibraryController.GenerateTestLibraryExportDataTable(project,
					selectedTestUnitId is int unitId ? project.TestUnitManager.GetTestUnitByID(unitId) : null, testCase, selectedColumns, mode);
		}

		/// <summary>
		/// Follows the same steps and checks as CaseExport. Only the export mode (Xlsx), the file
		/// extension, the byte builder and the content type constant differ.
		/// </summary>
		[HttpGet("case/{id:int}/export/xlsx")]
		public IActionResult CaseExportExcel([FromRoute] int id, [FromQuery] string[] columns = null)
		{
			return DoCallExceptionWrapped(() =>
			{
				var project = this.GetCurrentProject();
    			if (project == null)
    				return ProjectNotFound();

    			var currentUser = project.UserManager.GetUserByID(this.GetCurrentUserId());
				if (currentUser == null)
					return UserNotFound();

				var testCase = project.TestCaseManager.GetTestCaseByID(id);
    			if (testCase == null)
    				return JsonError(WebUiRes.UiTheTestCaseWasNotFound_003D5394);

				var treeController = new TestCaseTreeController(project, currentUser);
				if (!treeController.CanViewTestCase(testCase))
					return HttpForbiddenResult();

				var exportController = new TestCaseUserActionsController(project, currentUser);
				if (!exportController.CanExportTestCasesToExcel(testCase))
					return HttpForbiddenResult();

				var rows = GenerateTestLibraryExportDataTable(
					project,
					selectedTestUnitId: null,
					testCase,
					selectedColumns: columns,
					TestLibraryUniversalExportMode.Xlsx);

				var fileName = MakeLocalizedDownloadFileName(
					testCase.TitleIntelligent,
					WebUiRes.UiTestCase_926CE325.ToLower(CultureInfo.CurrentUICulture).Replace(" ", "-"),
					extension: "xlsx");

				var xlsxBytes = CreateTestLibraryExportExcel(rows);
				return File(xlsxBytes, TestLibraryExcelExportContentType, fileName);
			});

			// The export rows of the unit with the selected ID (none: of the test case alone), in the selected columns.
			static DataTable GenerateTestLibraryExportDataTable(Runtime.Code.BusinessLogic.Projects.Project project, int? selectedTestUnitId,
				TestCase testCase, string[] selectedColumns, TestLibraryUniversalExportMode mode) =>
				TestLibraryController.GenerateTestLibraryExportDataTable(project,
					selectedTestUnitId is int unitId ? project.TestUnitManager.GetTestUnitByID(unitId) : null, testCase, selectedColumns, mode);

		}

		#region --- Excel Import ---

		/// <summary>
		/// Lists the file's columns first and the macros after them, each in its own display group.
		/// A macro entry's value carries the "macro:" prefix, which ReadExcelImportSourceValue
		/// later recognises.
		/// </summary>
		private static List<TestLibraryExcelImportSourceFieldViewModel> CreateExcelImportSourceFields(Runtime.Code.BusinessLogic.Projects.Project project, ExcelImportTable table)
		{
			var sourceFields = table.Columns
				.Select(column => new TestLibraryExcelImportSourceFieldViewModel
				{
					Value = column,
					Text = column,
					Group = WebUiRes.UiColumns_CD4D0A85,
				});

			var macroSourceFields = CreateExcelImportSourceMacroNames(project)
				.Select(macroName => new TestLibraryExcelImportSourceFieldViewModel
				{
					Value = "macro:" + macroName,
					Text = $"{WebUiRes.UiMacro_65D25FAB}: $({macroName})",
					Group = WebUiRes.UiMacros_3A1E24D7,
				});

			return sourceFields
				.Concat(macroSourceFields)
				.ToList();
		}

		/// <summary>
		/// Resolves one destination's value in a fixed order. A missing mapping or a blank source
		/// gives an empty string. A known "macro:" source comes next, then a non-blank "text:"
		/// source, and otherwise a column lookup. Because macros are tested first, a column whose
		/// header is "macro:" plus a known macro name is read as that macro. Every non-empty path
		/// ends in FormatExcelImportSourceValue with the mapping.
		/// </summary>
		private static string ReadExcelImportSourceValue(
			Runtime.Code.BusinessLogic.Projects.Project project,
			FileInfo sourceFile,
			ExcelImportTable table,
			IReadOnlyDictionary<string, string> row,
			IReadOnlyDictionary<string, ExcelImportMapping> mappingByDestination,
			string destination,
			int rowIndex)
		{
			if (!mappingByDestination.TryGetValue(destination, out var mapping) || string.IsNullOrWhiteSpace(mapping.SourceColumn))
				return string.Empty;

			if (TryGetExcelImportSourceMacroName(project, mapping.SourceColumn, out var macroName))
			{
				var columnIndex = GetExcelImportMappingIndex(mappingByDestination, destination);
				return FormatExcelImportSourceValue(
					ExpandExcelImportSourceMacros(project, sourceFile, GetExcelImportOriginalFileName(sourceFile), GetExcelImportWorkbookOrRangeName(table), "$(" + macroName + ")", rowIndex, columnIndex),
					mapping);
			}

			// Literal text can embed macros. For example, "text:From
			// $(ExcelImporter.SourceFileName)" for a file named book.xlsx expands to "From
			// book.xlsx".
			if (TryGetExcelImportSourceText(mapping.SourceColumn, out var sourceText))
			{
				var columnIndex = GetExcelImportMappingIndex(mappingByDestination, destination);
				return FormatExcelImportSourceValue(
					ExpandExcelImportSourceMacros(project, sourceFile, GetExcelImportOriginalFileName(sourceFile), GetExcelImportWorkbookOrRangeName(table), sourceText, rowIndex, columnIndex),
					mapping);
			}

			// Row dictionaries are built with OrdinalIgnoreCase keys, so the mapped column name
			// need not match the header's case. A column missing from the row gives an empty
			// string.
			var rawValue = row.TryGetValue(mapping.SourceColumn, out var value) ? value : string.Empty;
			return FormatExcelImportSourceValue(rawValue, mapping);
		}

		/// <summary>
		/// Both the "macro:" prefix and the name are compared without regard to case, and the name
		/// is trimmed. On success the name comes back in the casing of the available list, which
		/// ExpandExcelImportSourceMacros needs because it replaces with ordinal comparison. An
		/// unknown name returns false, so the source falls through to the text and column checks.
		/// </summary>
		private static bool TryGetExcelImportSourceMacroName(Runtime.Code.BusinessLogic.Projects.Project project, string sourceField, out string macroName)
		{
			macroName = string.Empty;
			if (string.IsNullOrWhiteSpace(sourceField) ||
			    !sourceField.StartsWith("macro:", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			var candidate = sourceField.Substring("macro:".Length).Trim();
			var availableMacroNames = CreateExcelImportSourceMacroNames(project);
			if (!availableMacroNames.Contains(candidate, StringComparer.OrdinalIgnoreCase))
				return false;

			macroName = availableMacroNames.First(x => string.Equals(x, candidate, StringComparison.OrdinalIgnoreCase));
			return true;
		}

		/// <summary>
		/// Host macro names come first, then the importer's own names. Distinct drops later
		/// case-insensitive duplicates and keeps the first. The list is rebuilt on every call.
		/// </summary>
		private static IReadOnlyList<string> CreateExcelImportSourceMacroNames(Runtime.Code.BusinessLogic.Projects.Project project)
		{
			return project.Context.Host.FilePathMacroNames
				.Concat(ExcelImportSourceMacroNames)
				.Distinct(StringComparer.OrdinalIgnoreCase)
				.ToList();
		}

		/// <summary>
		/// Only leading whitespace is removed before the prefix test, and the text after "text:" is
		/// kept exactly, spaces included. For example, " text: abc" yields " abc". "text:   "
		/// returns false even though sourceText is set.
		/// </summary>
		private static bool TryGetExcelImportSourceText(string sourceField, out string sourceText)
		{
			sourceText = string.Empty;
			if (string.IsNullOrWhiteSpace(sourceField))
				return false;

			var trimmedSource = sourceField.TrimStart();
			if (!trimmedSource.StartsWith("text:", StringComparison.OrdinalIgnoreCase))
				return false;

			sourceText = trimmedSource.Substring("text:".Length);
			return !string.IsNullOrWhiteSpace(sourceText);
		}

		/// <summary>
		/// Text sources keep their inner text but get a lowercase prefix, and other sources are
		/// trimmed; null becomes empty. For example, "TEXT:Hi " becomes "text:Hi ", and " Title "
		/// becomes "Title".
		/// </summary>
		private static string NormalizeExcelImportMappingSource(string sourceField)
		{
			if (TryGetExcelImportSourceText(sourceField, out var sourceText))
				return "text:" + sourceText;

			return sourceField?.Trim() ?? string.Empty;
		}

		/// <summary>
		/// The result is the zero-based position of the destination in the key enumeration order,
		/// compared without regard to case. A destination that is not found also yields 0, the same
		/// as the first key.
		/// </summary>
		private static int GetExcelImportMappingIndex(IReadOnlyDictionary<string, ExcelImportMapping> mappingByDestination, string destination)
		{
			var index = 0;
			foreach (var key in mappingByDestination.Keys)
			{
				if (string.Equals(key, destination, StringComparison.OrdinalIgnoreCase))
					return index;
				index++;
			}

			return 0;
		}

		/// <summary>
		/// Replaces each importer macro written exactly as "$(Name)", with case-sensitive ordinal
		/// matching. It then hands the rest to the host's placeholder expander. A null expander
		/// result falls back to the partly expanded text.
		/// </summary>
		private static string ExpandExcelImportSourceMacros(
			Runtime.Code.BusinessLogic.Projects.Project project,
			FileInfo sourceFile,
			string originalFileName,
			string workbookOrRangeName,
			string value,
			int rowIndex,
			int columnIndex)
		{
			var expandedValue = value ?? string.Empty;
			foreach (var macroName in ExcelImportSourceMacroNames)
			{
				expandedValue = expandedValue.Replace("$(" + macroName + ")", CreateExcelImportSourceMacroRawValue(sourceFile, originalFileName, workbookOrRangeName, macroName, rowIndex, columnIndex), StringComparison.Ordinal);
			}

			return ((IPlaceholdersExpander)project.Context.Host)?.ExpandPlaceHolders(expandedValue) ?? expandedValue;
		}

		/// <summary>
		/// The original name wins, and the temp file's name is used only when the normalized
		/// original is blank. Both the file-name and file-path macros yield that bare name, while
		/// the folder-path macro and any unknown macro yield an empty string. Indexes use the
		/// invariant culture, so 12 is always "12".
		/// </summary>
		private static string CreateExcelImportSourceMacroRawValue(
			FileInfo sourceFile,
			string originalFileName,
			string workbookOrRangeName,
			string macroName,
			int rowIndex,
			int columnIndex)
		{
			var sourceFileName = NormalizeExcelImportOriginalFileName(originalFileName);
			if (string.IsNullOrWhiteSpace(sourceFileName))
				sourceFileName = sourceFile.Name;

			return macroName switch
			{
				"ExcelImporter.SourceFileName" => sourceFileName,
				"ExcelImporter.SourceFilePath" => sourceFileName,
				"ExcelImporter.SourceFolderPath" => string.Empty,
				"ExcelImporter.WorkbookOrRangeName" => workbookOrRangeName,
				"ExcelImporter.RunningRowIndex" => rowIndex.ToString(CultureInfo.InvariantCulture),
				"ExcelImporter.RunningColumnIndex" => columnIndex.ToString(CultureInfo.InvariantCulture),
				_ => string.Empty,
			};
		}

		/// <summary>
		/// A selected named range takes precedence over the worksheet name.
		/// </summary>
		private static string GetExcelImportWorkbookOrRangeName(ExcelImportTable table)
		{
			return string.IsNullOrWhiteSpace(table.NamedRangeName)
				? table.WorksheetName
				: table.NamedRangeName;
		}

		/// <summary>
		/// Files ending in .xml bypass the spreadsheet reader, and the sheet, range, header and
		/// position arguments are then ignored. A named range is used whole, so the row and column
		/// limits apply only to the worksheet path. Each failure throws InvalidOperationException
		/// with a localized message. A null previewRowCount reads every row.
		/// </summary>
		private static ExcelImportTable ReadExcelImportTable(
			FileInfo sourceFile,
			string worksheetName,
			string namedRangeName,
			bool firstRowContainsHeader,
			int firstRowNumber,
			int firstColumnNumber,
			int rowCount,
			int columnCount,
			int? previewRowCount)
		{
			if (string.Equals(sourceFile.Extension, ".xml", StringComparison.OrdinalIgnoreCase))
				return ReadNativeXmlExcelImportTable(sourceFile, previewRowCount);

			using var workbook = new DevExpress.Spreadsheet.Workbook();
			workbook.LoadDocument(sourceFile.FullName);

			var worksheetNames = workbook.Worksheets.Select(x => x.Name).ToList();
			var namedRangeNames = CreateExcelImportNamedRangeNames(workbook);
			// This check must come before the first worksheet is taken by index below.
			if (worksheetNames.Count <= 0)
				throw new InvalidOperationException(WebUiRes.UiTheExcelDocumentDoesNotContainWorksheets_F71B13B5);

			DevExpress.Spreadsheet.Worksheet worksheet;
			DevExpress.Spreadsheet.CellRange range;
			var selectedNamedRangeName = string.Empty;
			if (!string.IsNullOrWhiteSpace(namedRangeName))
			{
				// Lookup ignores case, and the range's own spelling from the workbook is stored
				// for the table.
				var definedName = workbook.DefinedNames.FirstOrDefault(x =>
					string.Equals(x.Name, namedRangeName, StringComparison.OrdinalIgnoreCase));
				if (definedName == null || definedName.Range == null)
					throw new InvalidOperationException(WebUiRes.UiTheSelectedNamedRangeWasNotFound_786EE14A);

				range = definedName.Range;
				worksheet = range.Worksheet;
				selectedNamedRangeName = definedName.Name;
			}
			else
			{
				// A blank worksheet name selects the first sheet, and any other name must match a
				// sheet while ignoring case.
				worksheet = string.IsNullOrWhiteSpace(worksheetName)
					? workbook.Worksheets[0]
					: workbook.Worksheets.FirstOrDefault(x => string.Equals(x.Name, worksheetName, StringComparison.OrdinalIgnoreCase));
				if (worksheet == null)
					throw new InvalidOperationException(WebUiRes.UiTheSelectedWorksheetWasNotFound_899ED873);

				range = worksheet.GetUsedRange();
				if (range == null || range.RowCount <= 0 || range.ColumnCount <= 0)
					throw new InvalidOperationException(WebUiRes.UiTheSelectedWorksheetIsEmpty_0FB7E53E);

				// The used range is trimmed to the requested start and counts, and a start past
				// its end throws.
				range = CreateExcelImportWorksheetRange(worksheet, range, firstRowNumber, firstColumnNumber, rowCount, columnCount);
			}

			// On the worksheet path the trimmed range always keeps at least one row and column, so
			// in practice this check fires for an empty named range.
			if (range.RowCount <= 0 || range.ColumnCount <= 0)
				throw new InvalidOperationException(WebUiRes.UiTheSelectedNamedRangeIsEmpty_EDF38673);

			var columns = CreateExcelImportColumnNames(range, firstRowContainsHeader);
			var rows = CreateExcelImportRows(range, columns, firstRowContainsHeader, previewRowCount);

			return new ExcelImportTable
			{
				WorksheetName = worksheet.Name,
				NamedRangeName = selectedNamedRangeName,
				WorksheetNames = worksheetNames,
				NamedRangeNames = namedRangeNames,
				Columns = columns,
				Rows = rows,
			};
		}

		/// <summary>
		/// The XML table reports a fixed sheet name "XML" and no named ranges. Unlike the
		/// spreadsheet path, rows with only blank values are kept. DBNull values print as an empty
		/// string.
		/// </summary>
		private static ExcelImportTable ReadNativeXmlExcelImportTable(FileInfo sourceFile, int? previewRowCount)
		{
			var dataTable = DataTableXmlExporterImporter.ImportDataTableFromXmlFile(sourceFile.FullName);
			var columns = dataTable.Columns.Cast<DataColumn>()
				.Select(column => column.ColumnName)
				.ToList();
			var rows = dataTable.Rows.Cast<DataRow>()
				.Take(previewRowCount ?? int.MaxValue)
				.Select(row =>
				{
					var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var columnName in columns)
						result[columnName] = row[columnName]?.ToString() ?? string.Empty;
					return result;
				})
				.ToList();

			return new ExcelImportTable
			{
				WorksheetName = "XML",
				WorksheetNames = new List<string>
				{
					"XML",
				},
				NamedRangeNames = new List<string>(),
				Columns = columns,
				Rows = rows,
			};
		}

		/// <summary>
		/// Only names that resolve to a range and are not blank are listed, deduplicated and sorted
		/// ignoring case in the current culture.
		/// </summary>
		private static List<string> CreateExcelImportNamedRangeNames(DevExpress.Spreadsheet.Workbook workbook)
		{
			return workbook.DefinedNames
				.Where(x => x.Range != null && !string.IsNullOrWhiteSpace(x.Name))
				.Select(x => x.Name)
				.Distinct(StringComparer.CurrentCultureIgnoreCase)
				.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)
				.ToList();
		}

		/// <summary>
		/// A name comes from the header cell when there is one, or is "ColumnN" with a one-based N
		/// when it is blank or headers are off. A clash that ignores case gets _1, _2 and so on.
		/// For example, headers "Name", "name", "Name" become "Name", "name_1", "Name_2".
		/// </summary>
		private static List<string> CreateExcelImportColumnNames(DevExpress.Spreadsheet.CellRange range, bool firstRowContainsHeader)
		{
			var result = new List<string>();
			for (var columnIndex = 0; columnIndex < range.ColumnCount; columnIndex++)
			{
				var rawName = firstRowContainsHeader
					? range[0, columnIndex].DisplayText
					: string.Empty;

				if (string.IsNullOrWhiteSpace(rawName))
					rawName = string.Format(CultureInfo.InvariantCulture, "Column{0}", columnIndex + 1);

				var candidate = rawName.Trim();
				var suffix = 1;
				while (result.Contains(candidate, StringComparer.OrdinalIgnoreCase))
				{
					candidate = $"{rawName.Trim()}_{suffix++}";
				}

				result.Add(candidate);
			}

			return result;
		}

		/// <summary>
		/// Row and column numbers are one-based, and anything below 1 is clamped to 1.
		/// </summary>
		private static int NormalizeExcelImportFirstRowNumber(int value)
		{
			return Math.Max(1, value);
		}

		private static int NormalizeExcelImportFirstColumnNumber(int value)
		{
			return Math.Max(1, value);
		}

		/// <summary>
		/// Negative counts become 0, and CreateExcelImportWorksheetRange reads 0 as "to the end of
		/// the used range".
		/// </summary>
		private static int NormalizeExcelImportRangeCount(int value)
		{
			return Math.Max(0, value);
		}

		/// <summary>
		/// Converts one-based user numbers to zero-based indexes that stay inside the used range.
		/// For example, with used rows 0..99, a first row of 5 and a row count of 10 give top =
		/// max(4, 0) = 4 and bottom = min(99, 4 + 10 - 1) = 13, which is ten rows. A start before
		/// the used range is moved up to its first row.
		/// </summary>
		private static DevExpress.Spreadsheet.CellRange CreateExcelImportWorksheetRange(
			DevExpress.Spreadsheet.Worksheet worksheet,
			DevExpress.Spreadsheet.CellRange usedRange,
			int firstRowNumber,
			int firstColumnNumber,
			int rowCount,
			int columnCount)
		{
			var topRowIndex = Math.Max(NormalizeExcelImportFirstRowNumber(firstRowNumber) - 1, usedRange.TopRowIndex);
			if (topRowIndex > usedRange.BottomRowIndex)
				throw new InvalidOperationException(WebUiRes.UiTheSelectedWorksheetDoesNotContainRowsAt_659CF34C);

			var leftColumnIndex = Math.Max(NormalizeExcelImportFirstColumnNumber(firstColumnNumber) - 1, usedRange.LeftColumnIndex);
			if (leftColumnIndex > usedRange.RightColumnIndex)
				throw new InvalidOperationException(WebUiRes.UiTheSelectedWorksheetDoesNotContainColumnsAt_Manual);

			var normalizedRowCount = NormalizeExcelImportRangeCount(rowCount);
			var normalizedColumnCount = NormalizeExcelImportRangeCount(columnCount);
			var bottomRowIndex = normalizedRowCount <= 0
				? usedRange.BottomRowIndex
				: Math.Min(usedRange.BottomRowIndex, topRowIndex + normalizedRowCount - 1);
			var rightColumnIndex = normalizedColumnCount <= 0
				? usedRange.RightColumnIndex
				: Math.Min(usedRange.RightColumnIndex, leftColumnIndex + normalizedColumnCount - 1);

			// FromLTRB takes left, top, right, bottom, so the column index goes before the row
			// index.
			return worksheet.Range.FromLTRB(leftColumnIndex, topRowIndex, rightColumnIndex, bottomRowIndex);
		}

		/// <summary>
		/// The header row is skipped when flagged, and rows whose cells are all blank are dropped.
		/// The preview limit counts kept rows only, so blank rows do not use it up. Values are the
		/// cells' display text, as formatted in the sheet.
		/// </summary>
		private static List<Dictionary<string, string>> CreateExcelImportRows(
			DevExpress.Spreadsheet.CellRange range,
			IReadOnlyList<string> columns,
			bool firstRowContainsHeader,
			int? previewRowCount)
		{
			var rows = new List<Dictionary<string, string>>();
			var firstDataRowIndex = firstRowContainsHeader ? 1 : 0;
			for (var rowIndex = firstDataRowIndex; rowIndex < range.RowCount; rowIndex++)
			{
				if (previewRowCount != null && rows.Count >= previewRowCount.Value)
					break;

				var row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				var hasValue = false;
				for (var columnIndex = 0; columnIndex < columns.Count; columnIndex++)
				{
					var value = range[rowIndex, columnIndex].DisplayText ?? string.Empty;
					row[columns[columnIndex]] = value;
					hasValue = hasValue || !string.IsNullOrWhiteSpace(value);
				}

				if (hasValue)
					rows.Add(row);
			}

			return rows;
		}

		/// <summary>
		/// Lists the accepted upload extensions, compared without regard to case. The same test
		/// also picks out import files in the temp folder.
		/// </summary>
		private static bool IsExcelImportExtensionSupported(string extension)
		{
			return string.Equals(extension, ".xls", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(extension, ".xlsx", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(extension, ".xml", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The token is not checked here. The extension is lowercased, so a lookup by token.* finds
		/// the file whatever case was uploaded.
		/// </summary>
		private static FileInfo GetExcelImportTempFileForNewToken(string token, string extension)
		{
			var directory = GetExcelImportTempFolder();
			return new FileInfo(Path.Combine(directory.FullName, token + extension.ToLowerInvariant()));
		}

		/// <summary>
		/// Only a 32-digit GUID in "N" format is accepted, which stops path characters from
		/// reaching the file pattern. The first matching file with a supported extension is
		/// returned, or null if there is none.
		/// </summary>
		private static FileInfo TryGetExcelImportTempFile(string token)
		{
			if (!Guid.TryParseExact(token, "N", out _))
				return null;

			var directory = GetExcelImportTempFolder();
			return directory
				.EnumerateFiles(token + ".*")
				.FirstOrDefault(IsExcelImportTempFile);
		}

		/// <summary>
		/// Stores only the bare file name. A blank name writes nothing, so reads later fall back to
		/// the temp file's own name.
		/// </summary>
		private static void SaveExcelImportOriginalFileName(FileInfo sourceFile, string originalFileName)
		{
			var fileName = NormalizeExcelImportOriginalFileName(originalFileName);
			if (string.IsNullOrWhiteSpace(fileName))
				return;

			var nameFile = GetExcelImportOriginalFileNameFile(sourceFile);
			System.IO.File.WriteAllText(nameFile.FullName, fileName, Encoding.UTF8);
		}

		/// <summary>
		/// Falls back to the temp file's name when the side file is missing, blank or unreadable.
		/// </summary>
		private static string GetExcelImportOriginalFileName(FileInfo sourceFile)
		{
			var nameFile = GetExcelImportOriginalFileNameFile(sourceFile);
			if (!nameFile.Exists)
				return sourceFile.Name;

			try
			{
				var fileName = NormalizeExcelImportOriginalFileName(System.IO.File.ReadAllText(nameFile.FullName, Encoding.UTF8));
				return string.IsNullOrWhiteSpace(fileName) ? sourceFile.Name : fileName;
			}
			catch (IOException)
			{
				return sourceFile.Name;
			}
			catch (UnauthorizedAccessException)
			{
				return sourceFile.Name;
			}
		}

		/// <summary>
		/// The side file shares the upload's folder and base name (the token) but uses its own
		/// extension.
		/// </summary>
		private static FileInfo GetExcelImportOriginalFileNameFile(FileInfo sourceFile)
		{
			return new FileInfo(Path.Combine(
				sourceFile.DirectoryName ?? GetExcelImportTempFolder().FullName,
				Path.GetFileNameWithoutExtension(sourceFile.Name) + ExcelImportTempFileOriginalNameExtension));
		}

		/// <summary>
		/// Path.GetFileName strips folder parts, so "folder/plan.xlsx" becomes "plan.xlsx", and
		/// null becomes empty.
		/// </summary>
		private static string NormalizeExcelImportOriginalFileName(string fileName)
		{
			return Path.GetFileName(fileName ?? string.Empty).Trim();
		}

		/// <summary>
		/// The folder sits under the system temp path and is created on demand whenever it is asked
		/// for.
		/// </summary>
		private static DirectoryInfo GetExcelImportTempFolder()
		{
			var directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "SybeNixWebExcelImports"));
			if (!directory.Exists)
				directory.Create();

			return directory;
		}

		private static bool IsExcelImportTempFile(FileInfo file)
		{
			return IsExcelImportExtensionSupported(file.Extension);
		}

		/// <summary>
		/// Two passes run by creation time with a cutoff of one day. The first deletes old import
		/// files and their side files, and the second deletes old side files left without an import
		/// file. Errors on one file are ignored so the rest are still tried.
		/// </summary>
		private static void CleanupExcelImportTempFiles()
		{
			var cutOff = DateTime.UtcNow.AddDays(-1);
			var directory = GetExcelImportTempFolder();
			foreach (var file in directory
				.EnumerateFiles()
				.Where(IsExcelImportTempFile))
			{
				try
				{
					if (file.CreationTimeUtc < cutOff)
					{
						file.Delete();
						var nameFile = GetExcelImportOriginalFileNameFile(file);
						if (nameFile.Exists)
							nameFile.Delete();
					}
				}
				catch (IOException)
				{
					/* Best-effort cleanup */
				}
				catch (UnauthorizedAccessException)
				{
					/* Best-effort cleanup */
				}
			}

			foreach (var nameFile in directory.EnumerateFiles("*" + ExcelImportTempFileOriginalNameExtension))
			{
				try
				{
					if (nameFile.CreationTimeUtc < cutOff)
						nameFile.Delete();
				}
				catch (IOException)
				{
					/* Best-effort cleanup */
				}
				catch (UnauthorizedAccessException)
				{
					/* Best-effort cleanup */
				}
			}
		}

		/// <summary>
		/// If deleting the import file throws, the side file is not tried, and the error is
		/// ignored.
		/// </summary>
		private static void DeleteExcelImportTempFile(FileInfo file)
		{
			try
			{
				file.Delete();
				var nameFile = GetExcelImportOriginalFileNameFile(file);
				if (nameFile.Exists)
					nameFile.Delete();
			}
			catch (IOException)
			{
				/* Best-effort cleanup */
			}
			catch (UnauthorizedAccessException)
			{
				/* Best-effort cleanup */
			}
		}

		#endregion
	}
}
