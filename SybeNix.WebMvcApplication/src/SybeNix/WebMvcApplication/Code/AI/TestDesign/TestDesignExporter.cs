/*
 * Turns a reviewed test design into a downloadable file, either an Excel workbook or a CSV. Create
 * checks that there are 1 to 24 data sets and then picks the format. The Excel path adds three
 * worksheets in a fixed order: data sets, variables with their classes, and metadata. It then
 * saves the workbook to bytes. Every text value written to a cell or CSV field first passes
 * through SafeText. Both formats share the same column layout for data sets and the same file
 * naming from CreateFileName.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using RuntimeWebMain.AI.TestDesign;
using SybeNix.WebMvcApplication.Code.AI.TestDesign.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign;

public sealed partial class TestDesignExporter
{
    public const string ExcelContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
    public const string CsvContentType = "text/csv; charset=utf-8";

    /// <summary>
    /// Throws ArgumentNullException for a null selection. A data set count of 0 or 25 throws
    /// TestDesignResponseException before any format work starts, so both formats share the limit.
    /// An undefined format value throws ArgumentOutOfRangeException.
    /// </summary>
    public TestDesignExportFile Create(TestDesignReviewedSelection reviewed, TestDesignExportFormat format, DateTime generatedUtc)
    {
        ArgumentNullException.ThrowIfNull(reviewed);
        if (reviewed.Design.Result.DataSets.Count is < 1 or > 24)
            throw new TestDesignResponseException(TestDesignLocalization.GenericError, null);

        return format switch
        {
            TestDesignExportFormat.Excel => CreateExcel(reviewed, generatedUtc),
            TestDesignExportFormat.Csv => CreateCsv(reviewed, generatedUtc),
            _ => throw new ArgumentOutOfRangeException(nameof(format))
        };
    }

    private static TestDesignExportFile CreateExcel(TestDesignReviewedSelection reviewed, DateTime generatedUtc)
    {
        // The workbook is disposed when the method ends. Worksheets appear as tabs in the order
        // the three writers add them.
        using var workbook = new XLWorkbook();
        workbook.Properties.Title = TestDesignLocalization.ExportTitle;
        workbook.Properties.Subject = TestDesignLocalization.ExportSubject;
        workbook.Properties.Author = "SybeNix Management";
        WriteDataSetSheet(workbook, reviewed);
        WriteDefinitionSheet(workbook, reviewed);
        WriteMetadataSheet(workbook, reviewed, generatedUtc);
        using var stream = new MemoryStream();
        workbook.SaveAs(stream);
        // The last argument is the number of data sets exported, taken from the same list the
        // sheets were written from.
        return new TestDesignExportFile(stream.ToArray(), ExcelContentType,
            CreateFileName(reviewed.Binding.TestCaseTitle, generatedUtc, "xlsx"), reviewed.Design.Result.DataSets.Count);
    }

    private static TestDesignExportFile CreateCsv(TestDesignReviewedSelection reviewed, DateTime generatedUtc)
    {
        var result = reviewed.Design.Result;
        var builder = new StringBuilder();
        // The header has four fixed columns followed by one column per variable, in Variables
        // order. The same layout is used by WriteDataSetSheet.
        AppendCsvRow(builder, new[] { TestDesignLocalization.DataSet, TestDesignLocalization.ExpectedValidity, TestDesignLocalization.Rationale, TestDesignLocalization.Techniques }.Concat(result.Variables.Select(item => item.Name)), ',');
        var index = 0;
        foreach (var dataSet in result.DataSets)
        {
            index++;
            // Values are looked up by VariableId so columns follow Variables order rather than
            // Values order. A duplicate VariableId throws in ToDictionary. A variable missing from
            // a data set throws KeyNotFoundException at the lookup below.
            var values = dataSet.Values.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
            AppendCsvRow(builder, new[]
            {
                index.ToString(CultureInfo.InvariantCulture), TestDesignLocalization.Validity(dataSet.ExpectedValidity),
                dataSet.Rationale, string.Join(" · ", dataSet.Techniques.Select(TestDesignLocalization.Technique))
            }.Concat(result.Variables.Select(variable => values[variable.VariableId].Value)), ',');
        }
        // The UTF-8 preamble is prepended so spreadsheet readers detect the encoding declared in
        // CsvContentType.
        var encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: true);
        var content = encoding.GetPreamble().Concat(encoding.GetBytes(builder.ToString())).ToArray();
        return new TestDesignExportFile(content, CsvContentType, CreateFileName(reviewed.Binding.TestCaseTitle, generatedUtc, "csv"), result.DataSets.Count);
    }

    /// <summary>
    /// Every field is quoted and inner quotes are doubled, so He said "hi" becomes "He said
    /// ""hi""". Rows end in CRLF, including the last one.
    /// </summary>
    private static void AppendCsvRow(StringBuilder builder, IEnumerable<string> values, char delimiter)
    {
        var first = true;
        foreach (var value in values)
        {
            if (!first)
                builder.Append(delimiter);
            first = false;
            // SafeText runs before quoting, so =SUM(A1) is written as "'=SUM(A1)".
            builder.Append('"').Append(SafeText(value).Replace("\"", "\"\"", StringComparison.Ordinal)).Append('"');
        }
        builder.Append("\r\n");
    }

    /// <summary>
    /// A null value becomes empty. Text whose first character is =, +, -, @, tab or carriage return
    /// gets a leading apostrophe so spreadsheet programs show it as text instead of evaluating it.
    /// For example, -5 becomes '-5 while 5- stays unchanged.
    /// </summary>
    internal static string SafeText(string? value)
    {
        var text = value ?? string.Empty;
        return DangerousFormulaPrefixRegex().IsMatch(text) ? "'" + text : text;
    }

    /// <summary>
    /// Each run of characters outside letters, digits, underscore, dot, space and hyphen collapses
    /// to one hyphen. For example, "Login: a/b" becomes "Login- a-b". An empty result falls back to
    /// the export prefix. Longer names are cut to 70 characters and trailing separators are trimmed
    /// again. The timestamp uses generatedUtc as passed, without local conversion.
    /// </summary>
    private static string CreateFileName(string title, DateTime generatedUtc, string extension)
    {
        var safe = FileNameUnsafeRegex().Replace(title.Trim(), "-").Trim('-', '.', ' ');
        if (string.IsNullOrWhiteSpace(safe))
            safe = TestDesignLocalization.ExportFilePrefix;
        if (safe.Length > 70)
            safe = safe[..70].TrimEnd('-', '.', ' ');
        return $"{TestDesignLocalization.ExportFilePrefix}-{safe}-{generatedUtc:yyyyMMdd-HHmm}.{extension}";
    }
    /// <summary>
    /// Anchored with ^, so only the first character is tested.
    /// </summary>
    [GeneratedRegex("^[=+\\-@\\t\\r]")]
    private static partial Regex DangerousFormulaPrefixRegex();
    /// <summary>
    /// The trailing hyphen inside the class is literal, and the + makes a whole run map to a single
    /// replacement.
    /// </summary>
    [GeneratedRegex("[^\\p{L}\\p{N}_. -]+")]
    private static partial Regex FileNameUnsafeRegex();

    /// <summary>
    /// Layout: title in row 1, subtitle in row 2, row 3 empty, headers in row 4, data from row 5.
    /// With 3 variables and 2 data sets there are 7 columns, data fills rows 5–6, and the table
    /// spans A4:G6.
    /// </summary>
    private static void WriteDataSetSheet(XLWorkbook workbook, TestDesignReviewedSelection reviewed)
    {
        var result = reviewed.Design.Result;
        var sheet = workbook.AddWorksheet(TestDesignLocalization.DataSets);
        var columns = 4 + result.Variables.Count;
        WriteTitle(sheet, TestDesignLocalization.ExportTitle, result.Summary, columns);
        var headers = new[] { TestDesignLocalization.DataSet, TestDesignLocalization.ExpectedValidity, TestDesignLocalization.Rationale, TestDesignLocalization.Techniques }
            .Concat(result.Variables.Select(item => item.Name)).ToArray();
        WriteHeaders(sheet, 4, headers);
        for (var rowIndex = 0; rowIndex < result.DataSets.Count; rowIndex++)
        {
            var row = 5 + rowIndex;
            var dataSet = result.DataSets[rowIndex];
            var values = dataSet.Values.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
            // Data set numbers are 1-based, matching the CSV numbering.
            WriteText(sheet.Cell(row, 1), (rowIndex + 1).ToString(CultureInfo.InvariantCulture));
            WriteText(sheet.Cell(row, 2), TestDesignLocalization.Validity(dataSet.ExpectedValidity));
            WriteText(sheet.Cell(row, 3), dataSet.Rationale);
            WriteText(sheet.Cell(row, 4), string.Join(" · ", dataSet.Techniques.Select(TestDesignLocalization.Technique)));
            for (var column = 0; column < result.Variables.Count; column++)
            {
                var variable = result.Variables[column];
                WriteText(sheet.Cell(row, 5 + column), values[variable.VariableId].Value);
            }
        }
        CompleteTable(sheet, "TestDesignDataSets", 4, result.DataSets.Count, columns);
    }

    /// <summary>
    /// Writes one row per equivalence class, not per variable, so a variable's name, type and
    /// constraints repeat on each of its classes. A class that refers to an unknown VariableId
    /// throws at the lookup.
    /// </summary>
    private static void WriteDefinitionSheet(XLWorkbook workbook, TestDesignReviewedSelection reviewed)
    {
        var result = reviewed.Design.Result;
        var sheet = workbook.AddWorksheet(TestDesignLocalization.VariablesAndClasses);
        WriteTitle(sheet, TestDesignLocalization.VariablesAndClasses, reviewed.Binding.TestCaseTitle, 8);
        string[] headers = [TestDesignLocalization.Variable, TestDesignLocalization.DataType, TestDesignLocalization.Constraints, TestDesignLocalization.Class,
            TestDesignLocalization.ClassKindLabel, TestDesignLocalization.RepresentativeValues, TestDesignLocalization.Rationale, TestDesignLocalization.Sources];
        WriteHeaders(sheet, 4, headers);
        var variables = result.Variables.ToDictionary(item => item.VariableId, StringComparer.Ordinal);
        var row = 5;
        foreach (var item in result.EquivalenceClasses)
        {
            var variable = variables[item.VariableId];
            WriteText(sheet.Cell(row, 1), variable.Name);
            WriteText(sheet.Cell(row, 2), TestDesignLocalization.DataTypeCaption(variable.DataType));
            WriteText(sheet.Cell(row, 3), FormatConstraints(variable.Constraints));
            WriteText(sheet.Cell(row, 4), item.Label);
            WriteText(sheet.Cell(row, 5), TestDesignLocalization.ClassKind(item.Kind));
            WriteText(sheet.Cell(row, 6), string.Join(" · ", item.RepresentativeValues));
            WriteText(sheet.Cell(row, 7), item.Rationale);
            WriteText(sheet.Cell(row, 8), SourceNames(item.SourceIds, reviewed));
            row++;
        }
        // row - 5 is the number of class rows written. With no classes, CompleteTable creates no
        // table.
        CompleteTable(sheet, "TestDesignDefinitions", 4, row - 5, 8);
    }

    /// <summary>
    /// Label/value pairs start at row 4 without a table. The generation time shown here is
    /// converted to server local time, unlike the file name, which keeps the passed UTC value.
    /// </summary>
    private static void WriteMetadataSheet(XLWorkbook workbook, TestDesignReviewedSelection reviewed, DateTime generatedUtc)
    {
        var result = reviewed.Design.Result;
        var sheet = workbook.AddWorksheet(TestDesignLocalization.Metadata);
        WriteTitle(sheet, TestDesignLocalization.Metadata, TestDesignLocalization.CurrentData, 2);
        var rows = new[]
        {
            (TestDesignLocalization.TestCase, reviewed.Binding.TestCaseTitle),
            (TestDesignLocalization.GeneratedAt, generatedUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm")),
            (TestDesignLocalization.ContractVersion, result.ContractVersion),
            (TestDesignLocalization.Techniques, string.Join(" · ", result.Techniques.Select(TestDesignLocalization.Technique))),
            (TestDesignLocalization.Sources, string.Join(" · ", reviewed.Binding.Sources.Select(item => item.DisplayName))),
            (TestDesignLocalization.Warnings, string.Join(" · ", reviewed.Design.Warnings.Select(item => TestDesignLocalization.Warning(item.Code))))
        };
        for (var index = 0; index < rows.Length; index++)
        {
            var row = index + 4;
            WriteText(sheet.Cell(row, 1), rows[index].Item1);
            sheet.Cell(row, 1).Style.Font.Bold = true;
            WriteText(sheet.Cell(row, 2), rows[index].Item2);
        }
        sheet.Column(1).Width = 24;
        sheet.Column(2).Width = 80;
        sheet.Column(2).Style.Alignment.WrapText = true;
    }

    /// <summary>
    /// Rows 1 and 2 are each merged across columns 1..lastColumn, so lastColumn must match the
    /// sheet's column count for the banner to span the table.
    /// </summary>
    private static void WriteTitle(IXLWorksheet sheet, string title, string subtitle, int lastColumn)
    {
        var titleRange = sheet.Range(1, 1, 1, lastColumn);
        titleRange.Merge();
        titleRange.Value = SafeText(title);
        titleRange.Style.Font.Bold = true;
        titleRange.Style.Font.FontSize = 18;
        titleRange.Style.Font.FontColor = XLColor.FromHtml("#173F3A");
        titleRange.Style.Fill.BackgroundColor = XLColor.FromHtml("#DCEEE9");
        sheet.Row(1).Height = 29;
        var subtitleRange = sheet.Range(2, 1, 2, lastColumn);
        subtitleRange.Merge();
        subtitleRange.Value = SafeText(subtitle);
        subtitleRange.Style.Font.FontColor = XLColor.FromHtml("#5C6866");
        subtitleRange.Style.Alignment.WrapText = true;
        sheet.Row(2).Height = 30;
    }

    private static void WriteHeaders(IXLWorksheet sheet, int row, IReadOnlyList<string> headers)
    {
        for (var index = 0; index < headers.Count; index++)
        {
            var cell = sheet.Cell(row, index + 1);
            cell.Value = SafeText(headers[index]);
            cell.Style.Font.Bold = true;
            cell.Style.Font.FontColor = XLColor.White;
            cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#176C61");
        }
    }

    /// <summary>
    /// A table is created only when there are data rows. Header rows stay frozen. Column widths are
    /// fitted over rows 1 through headerRow + max(1, dataRows), then widened by 1.5 and clamped to
    /// 12–48, so a fitted width of 60 becomes 48 and one of 5 becomes 12.
    /// </summary>
    private static void CompleteTable(IXLWorksheet sheet, string name, int headerRow, int dataRows, int columns)
    {
        if (dataRows > 0)
        {
            var table = sheet.Range(headerRow, 1, headerRow + dataRows, columns).CreateTable(name);
            table.Theme = XLTableTheme.TableStyleMedium4;
        }
        sheet.SheetView.FreezeRows(headerRow);
        for (var column = 1; column <= columns; column++)
        {
            var current = sheet.Column(column);
            current.AdjustToContents(1, headerRow + Math.Max(1, dataRows));
            current.Width = Math.Clamp(current.Width + 1.5, 12, 48);
            current.Style.Alignment.WrapText = true;
        }
    }

    /// <summary>
    /// The "@" number format marks the cell as text in the spreadsheet, so values such as 007 keep
    /// their characters.
    /// </summary>
    private static void WriteText(IXLCell cell, string value)
    {
        cell.Value = SafeText(value);
        cell.Style.NumberFormat.Format = "@";
    }

    /// <summary>
    /// Only constraints that are set are included, in a fixed order and joined with " · ". With
    /// Minimum 1 and MaximumLength 10 the result is "Minimum: 1 · Maximum length: 10" in localized
    /// labels. It returns an empty string when none are set.
    /// </summary>
    private static string FormatConstraints(TestDesignConstraints constraints)
    {
        var parts = new List<string>();
        if (constraints.Minimum is not null)
            parts.Add($"{TestDesignLocalization.Minimum}: {constraints.Minimum}");
        if (constraints.Maximum is not null)
            parts.Add($"{TestDesignLocalization.Maximum}: {constraints.Maximum}");
        if (constraints.MinimumLength is not null)
            parts.Add($"{TestDesignLocalization.MinimumLength}: {constraints.MinimumLength}");
        if (constraints.MaximumLength is not null)
            parts.Add($"{TestDesignLocalization.MaximumLength}: {constraints.MaximumLength}");
        if (constraints.AllowedValues.Count > 0)
            parts.Add($"{TestDesignLocalization.AllowedValues}: {string.Join(" · ", constraints.AllowedValues)}");
        return string.Join(" · ", parts);
    }

    /// <summary>
    /// The lookup is rebuilt on every call, once per class row. A duplicate SourceId throws, and an
    /// id not among the bound sources throws KeyNotFoundException. Names keep the order of
    /// sourceIds.
    /// </summary>
    private static string SourceNames(IReadOnlyList<string> sourceIds, TestDesignReviewedSelection reviewed)
    {
        var sources = reviewed.Binding.Sources.ToDictionary(item => item.SourceId, item => item.DisplayName, StringComparer.Ordinal);
        return string.Join(" · ", sourceIds.Select(id => sources[id]));
    }
}
