/*
 * Turns search results into XLSX files as byte arrays, for test runs, for test-case library
 * results given either as a DataTable or as search items, and for general search items. Each
 * public method builds a DataTable whose column names come from the supplied labels. It imports
 * the table into the first worksheet with a header row, formats the sheet and saves the workbook
 * to memory. The library and general search tables add dynamic columns between the fixed columns
 * and a final Link column, taken from source table columns, item attributes or test-case attribute
 * fields. Row values are added by position, so each value list must follow the order in which its
 * columns were added.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Result;
using System.Data;
using DevExpress.Spreadsheet;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Search;

using DocumentFormat = DevExpress.Spreadsheet.DocumentFormat;

public static class SearchResultsExcelExportHelper
{
  public static byte[] CreateTestRunXlsx(IReadOnlyCollection<TestCaseListViewModel> items, TestRunSearchResultsExcelExportLabels labels, Func<PlannedTestCaseVariantViewModel, string> createUrl, string noResultText)
  {
    using var workbook = new Workbook();
    var sheet = workbook.Worksheets[0];
    sheet.Name = CreateWorksheetName(labels.SheetName);
    // Passing true writes the DataTable column names as a header row at A1, and the data rows
    // start below it.
    sheet.Import(CreateTestRunTable(items, labels, createUrl, noResultText), true, 0, 0);
    BeautifyWorksheet(sheet);
    using var stream = new MemoryStream();
    workbook.SaveDocument(stream, DocumentFormat.Xlsx);
    return stream.ToArray();
  }

  public static byte[] CreateTestCasesXlsx(DataTable sourceTable, TestCaseLibrarySearchResultsExcelExportLabels labels, Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase, string> createUrl)
  {
    using var workbook = new Workbook();
    var sheet = workbook.Worksheets[0];
    sheet.Name = CreateWorksheetName(labels.SheetName);
    sheet.Import(CreateTestCasesTable(sourceTable, labels, createUrl), true, 0, 0);
    BeautifyWorksheet(sheet);
    using var stream = new MemoryStream();
    workbook.SaveDocument(stream, DocumentFormat.Xlsx);
    return stream.ToArray();
  }

  private static DataTable CreateTestCasesTable(DataTable sourceTable, TestCaseLibrarySearchResultsExcelExportLabels labels, Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase, string> createUrl)
  {
    var table = new DataTable(labels.SheetName);
    table.Columns.Add(labels.Title);
    table.Columns.Add(labels.Path);
    table.Columns.Add(labels.DateCreated);
    table.Columns.Add(labels.UserCreated);
    table.Columns.Add(labels.DateModified);
    table.Columns.Add(labels.UserModified);

    // The source columns that are not fixed fields become extra columns, in source order. With no
    // source table, the result is a header-only table.
    var dynamicColumnNames = sourceTable is null
      ? []
      : sourceTable.Columns.Cast<DataColumn>().Select(x => x.ColumnName).Where(IsTestCaseLibraryDynamicExportColumn).ToList();
    foreach (var dynamicColumnName in dynamicColumnNames)
      table.Columns.Add(dynamicColumnName);
    table.Columns.Add(labels.Link);

    if (sourceTable is null)
      return table;

    foreach (DataRow sourceRow in sourceTable.Rows)
    {
      var values = new List<object>
      {
        ToExportString(sourceRow, "Title"),
        ToExportString(sourceRow, "Path"),
        ToExportString(sourceRow, "DateCreated"),
        ToExportString(sourceRow, "UserCreated"),
        ToExportString(sourceRow, "DateModified"),
        ToExportString(sourceRow, "UserModified"),
      };

      values.AddRange(dynamicColumnNames.Select(columnName => ToExportString(sourceRow, columnName)));
      // The TestCase column holds the object that the link is built from. It never becomes a
      // visible column because the dynamic-column filter excludes it.
      var testCase = sourceRow.Table.Columns.Contains("TestCase") ? sourceRow["TestCase"] as Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase : null;
      // This is added last, so it fills the Link column.
      values.Add(testCase is null ? string.Empty : createUrl(testCase) ?? string.Empty);
      table.Rows.Add(values.ToArray());
    }

    return table;
  }

  private static DataTable CreateTestRunTable(IReadOnlyCollection<TestCaseListViewModel> items, TestRunSearchResultsExcelExportLabels labels, Func<PlannedTestCaseVariantViewModel, string> createUrl, string noResultText)
  {
    var table = new DataTable(labels.SheetName);
    table.Columns.Add(labels.TestRun);
    table.Columns.Add(labels.TestCase);
    table.Columns.Add(labels.Path);
    table.Columns.Add(labels.Result);
    table.Columns.Add(labels.Modified);
    table.Columns.Add(labels.Finished);
    table.Columns.Add(labels.Description);
    table.Columns.Add(labels.Link);

    foreach (var testRun in items)
    {
      // A run whose TestCases is null contributes no rows. A run with several cases repeats the
      // run name on each row.
      foreach (var testCase in testRun.TestCases ?? [])
      {
        // A blank cumulated result is shown as the caller's noResultText.
        var result = string.IsNullOrWhiteSpace(testCase.CumulatedResultName) ? noResultText : testCase.CumulatedResultName;
        // The arguments follow the eight columns above, from TestRun through Link.
        table.Rows.Add(
          testRun.Name ?? string.Empty,
          testCase.Title ?? string.Empty,
          testCase.HierarchyString ?? string.Empty,
          result,
          TestRuns.TestCaseListCsvExportHelper.DateOrEmpty(testCase.DateModified),
          TestRuns.TestCaseListCsvExportHelper.DateOrEmpty(testCase.DateFinished),
          TestRuns.TestCaseListCsvExportHelper.ToPlainTextForCsv(testCase.ResultDescription),
          createUrl(testCase) ?? string.Empty
        );
      }
    }

    return table;
  }

  private static void BeautifyWorksheet(Worksheet sheet)
  {
    var usedRange = sheet.GetUsedRange();
    // Row 0 is the header row from Import, so only the rows after it get wrap and top-left
    // alignment.
    if (usedRange is null || usedRange.RowCount <= 0 || usedRange.ColumnCount <= 0)
      return;

    var lastColumnIndex = usedRange.RightColumnIndex;
    var lastRowIndex = usedRange.BottomRowIndex;
    for (var columnIndex = 0; columnIndex <= lastColumnIndex; columnIndex++)
      sheet.Cells[0, columnIndex].Font.Bold = true;

    for (var rowIndex = 1; rowIndex <= lastRowIndex; rowIndex++)
    {
      for (var columnIndex = 0; columnIndex <= lastColumnIndex; columnIndex++)
      {
        var cell = sheet.Cells[rowIndex, columnIndex];
        cell.Alignment.WrapText = true;
        cell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
        cell.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
      }
    }

    // Autofit runs after wrapping is set, so row heights account for wrapped text.
    sheet.Columns.AutoFit(0, lastColumnIndex);
    sheet.Rows.AutoFit(0, lastRowIndex);
  }

  private static bool IsTestCaseLibraryDynamicExportColumn(string columnName)
  {
    // These names match the fixed fields read by name in CreateTestCasesTable, plus the TestCase
    // object column used for links.
    return !string.Equals(columnName, "Title", StringComparison.Ordinal)
      && !string.Equals(columnName, "Path", StringComparison.Ordinal)
      && !string.Equals(columnName, "DateCreated", StringComparison.Ordinal)
      && !string.Equals(columnName, "UserCreated", StringComparison.Ordinal)
      && !string.Equals(columnName, "DateModified", StringComparison.Ordinal)
      && !string.Equals(columnName, "UserModified", StringComparison.Ordinal)
      && !string.Equals(columnName, "TestCase", StringComparison.Ordinal);
  }

  private static string ToExportString(DataRow row, string columnName)
  {
    if (!row.Table.Columns.Contains(columnName))
      return string.Empty;

    var value = row[columnName];
    if (value is null || value == DBNull.Value)
      return string.Empty;

    // DateTime.MinValue is written as an empty cell. Other dates use the current culture's short
    // "g" format.
    if (value is DateTime dateTime)
      return dateTime == DateTime.MinValue ? string.Empty : dateTime.ToString("g");

    // Converting with the current culture means that numbers and other values appear the way the
    // user's locale writes them.
    return Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
  }

  private static string CreateWorksheetName(string value)
  {
    // A blank label falls back to a fixed default name.
    var name = string.IsNullOrWhiteSpace(value) ? "Suchtreffer" : value.Trim();
    var invalidCharacters = new HashSet<char>(":\\/?*[]");
    var characters = name.ToCharArray();
    for (var i = 0; i < characters.Length; i++)
    {
      // These are the characters Excel rejects in sheet names. Control characters are replaced as
      // well.
      if (invalidCharacters.Contains(characters[i]) || char.IsControl(characters[i]))
        characters[i] = '-';
    }

    // Trimming dashes removes the replacements at either end. For example, "[Draft]" becomes
    // "-Draft-" and then "Draft".
    name = new string(characters).Trim(' ', '-');
    if (string.IsNullOrWhiteSpace(name))
      name = "Suchtreffer";

    // Excel sheet names can be at most 31 characters, so longer names are cut at that length.
    return name.Length <= 31 ? name : name[..31];
  }


  /// <summary>
  /// Erstellt eine XLSX-Datei aus den Suchergebnissen.
  /// </summary>
  public static byte[] CreateXlsx(IReadOnlyCollection<SearchResultItemViewModel> items, SearchResultsExcelExportLabels labels)
  {
    using var workbook = new Workbook();
    var sheet = workbook.Worksheets[0];
    sheet.Name = CreateWorksheetName(labels.SheetName);

    var table = CreateTable(items, labels);
    sheet.Import(table, true, 0, 0);

    BeautifyWorksheet(sheet);

    using var stream = new MemoryStream();
    workbook.SaveDocument(stream, DocumentFormat.Xlsx);
    return stream.ToArray();
  }

  private static DataTable CreateTable(IReadOnlyCollection<SearchResultItemViewModel> items, SearchResultsExcelExportLabels labels)
  {
    var table = new DataTable(labels.SheetName);

    // The dynamic columns are computed before any column is added. This lets their names be made
    // unique against every fixed label, including Link, which comes last.
    var dynamicColumns = CreateDynamicSearchResultAttributeColumns(
      items,
      [
        labels.Name,
        labels.Type,
        labels.Path,
        labels.Id,
        labels.TableName,
        labels.Link,
      ]);

    table.Columns.Add(labels.Name);
    table.Columns.Add(labels.Type);
    table.Columns.Add(labels.Path);
    table.Columns.Add(labels.Id);
    table.Columns.Add(labels.TableName);
    foreach (var column in dynamicColumns)
      table.Columns.Add(column.ColumnName);
    table.Columns.Add(labels.Link);

    foreach (var item in items)
    {
      var values = new List<object>
      {
        item.Name,
        item.UserReadableType,
        item.Path,
        item.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
        item.TableName,
      };

      // Values are taken from the same list, in the same order, that created the dynamic columns,
      // so each value lands under its own header.
      values.AddRange(dynamicColumns.Select(column => GetDynamicSearchResultAttributeValue(item, column.AttributeName)));
      values.Add(item.Url ?? string.Empty);
      // Spreading into an array makes the list the row's values, not a single cell.
      table.Rows.Add([.. values]);
    }

    return table;
  }

  private static List<(string ColumnName, string AttributeName)> CreateDynamicSearchResultAttributeColumns(
    IEnumerable<SearchResultItemViewModel> items,
    IEnumerable<string> reservedColumnNames)
  {
    var columns = new List<(string ColumnName, string AttributeName)>();
    var attributeNames = new HashSet<string>(StringComparer.Ordinal);
    var columnNames = new HashSet<string>(reservedColumnNames, StringComparer.Ordinal);

    foreach (var item in items)
    {
      foreach (var attribute in item.DynamicAttributes)
      {
        var attributeName = attribute.Name.Trim();
        // The name is recorded only when the value is non-blank. An attribute that is empty on the
        // first items still gets a column from the first item where it has a value. Columns appear
        // in the order they are first seen.
        if (string.IsNullOrWhiteSpace(attributeName) || string.IsNullOrWhiteSpace(attribute.Value) || !attributeNames.Add(attributeName))
          continue;

        // The column header may carry a suffix, but the trimmed attribute name is kept for the
        // value lookup.
        columns.Add((CreateUniqueSearchResultColumnName(attributeName, columnNames), attributeName));
      }
    }

    return columns;
  }

  private static string GetDynamicSearchResultAttributeValue(SearchResultItemViewModel item, string attributeName)
  {
    foreach (var attribute in item.DynamicAttributes)
    {
      // If an item has several attributes with the same trimmed name, the first one wins.
      if (string.Equals(attribute.Name.Trim(), attributeName, StringComparison.Ordinal))
        return attribute.Value ?? string.Empty;
    }

    return string.Empty;
  }

  private static string CreateUniqueSearchResultColumnName(string baseColumnName, HashSet<string> usedColumnNames)
  {
    var sanitizedColumnName = string.IsNullOrWhiteSpace(baseColumnName) ? "Attribut" : baseColumnName.Trim();
    var columnName = sanitizedColumnName;
    var suffix = 2;
    // Add fails while the name is taken. For example, with "Priority" already used, this yields
    // "Priority (2)", then "Priority (3)" if that is also taken.
    while (!usedColumnNames.Add(columnName))
    {
      columnName = $"{sanitizedColumnName} ({suffix})";
      suffix++;
    }

    return columnName;
  }

  public static byte[] CreateTestCasesXlsx(IReadOnlyCollection<Runtime.Code.BusinessLogic.Search.ForAll.SearchForAllResultItem> items, TestCaseLibrarySearchResultsExcelExportLabels labels, Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase, string> createUrl)
  {
    using var workbook = new Workbook();
    var sheet = workbook.Worksheets[0];
    sheet.Name = CreateWorksheetName(labels.SheetName);
    sheet.Import(CreateTestCasesTable(items, labels, createUrl), true, 0, 0);
    BeautifyWorksheet(sheet);
    using var stream = new MemoryStream();
    workbook.SaveDocument(stream, DocumentFormat.Xlsx);
    return stream.ToArray();
  }

  private static DataTable CreateTestCasesTable(IReadOnlyCollection<Runtime.Code.BusinessLogic.Search.ForAll.SearchForAllResultItem> items, TestCaseLibrarySearchResultsExcelExportLabels labels, Func<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase, string> createUrl)
  {
    // Rows come from distinct test cases, not from raw search items.
    var testCases = CreateDistinctTestCases(items);
    var table = new DataTable(labels.SheetName);
    table.Columns.Add(labels.Title);
    table.Columns.Add(labels.Path);
    table.Columns.Add(labels.DateCreated);
    table.Columns.Add(labels.UserCreated);
    table.Columns.Add(labels.DateModified);
    table.Columns.Add(labels.UserModified);

    // The dynamic fields are the union, by name, of every case's list-displayable fields, in
    // first-seen order.
    var dynamicFields = CreateListDisplayableFields(testCases);
    // Link is reserved here even though it is added after the dynamic columns, so no field can
    // take its name.
    var usedColumnNames = new HashSet<string>([labels.Title, labels.Path, labels.DateCreated, labels.UserCreated, labels.DateModified, labels.UserModified, labels.Link], StringComparer.Ordinal);
    foreach (var dynamicField in dynamicFields)
      table.Columns.Add(CreateUniqueSearchResultColumnName(dynamicField.Name, usedColumnNames));
    table.Columns.Add(labels.Link);

    foreach (var testCase in testCases)
    {
      var values = new List<object>
      {
        testCase.TitleIntelligent ?? string.Empty,
        testCase.VisualParentPath,
        testCase.DateCreated.ToString("g"),
        testCase.UserCreated.NameIntelli,
        testCase.DateModified.ToString("g"),
        testCase.UserModified.NameIntelli,
      };
      // A case that lacks a field, or whose attribute is empty, gets an empty cell in that column.
      values.AddRange(dynamicFields.Select(field => ToExportString(testCase, field)));
      values.Add(createUrl(testCase) ?? string.Empty);
      table.Rows.Add(values.ToArray());
    }

    return table;
  }

  private static List<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase> CreateDistinctTestCases(IReadOnlyCollection<Runtime.Code.BusinessLogic.Search.ForAll.SearchForAllResultItem> items)
  {
    var testCases = new List<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase>();
    var addedIds = new HashSet<int>();
    foreach (var item in items)
    {
      // A variant contributes its parent test case. Any other object, or a variant without a test
      // case, yields null.
      var testCase = item.FactoredObject switch
      {
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCaseDirect => testCaseDirect,
        Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant { TestCase: { } testCaseFromVariant } => testCaseFromVariant,
        _ => null,
      };
      // Cases that DBObjectBase.IsNullOrEmpty rejects are skipped, and so are IDs already added. A
      // test case found both directly and through its variants therefore gives one row, at its
      // first position.
      if (Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(testCase) || !addedIds.Add(testCase.ID))
        continue;
      testCases.Add(testCase);
    }

    return testCases;
  }

  private static List<Runtime.Code.BusinessLogic.Attributes.AttributeStyleField> CreateListDisplayableFields(IEnumerable<Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase> testCases)
  {
    var fields = new List<Runtime.Code.BusinessLogic.Attributes.AttributeStyleField>();
    var addedNames = new HashSet<string>(StringComparer.Ordinal);
    foreach (var testCase in testCases)
    {
      foreach (var field in GetEffectiveListDisplayableFields(testCase))
      {
        // Blank names are skipped. For repeated names, the first field object found is kept.
        if (string.IsNullOrWhiteSpace(field.Name) || !addedNames.Add(field.Name))
          continue;
        fields.Add(field);
      }
    }

    return fields;
  }

  private static IEnumerable<Runtime.Code.BusinessLogic.Attributes.AttributeStyleField> GetEffectiveListDisplayableFields(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase)
  {
    var style = ((Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase).EffectiveDefaultAttributeStyleForThisElement;
    // A case with no effective style contributes no fields.
    return style?.ListDisplayableFields ?? Enumerable.Empty<Runtime.Code.BusinessLogic.Attributes.AttributeStyleField>();
  }

  private static string ToExportString(Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase, Runtime.Code.BusinessLogic.Attributes.AttributeStyleField field)
  {
    var attribute = ((Runtime.Code.BusinessLogic.Attributes.IAttributeAware)testCase).GetAttribute(field);
    return attribute is null || Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(attribute) ? string.Empty : attribute.Value ?? string.Empty;
  }
}
