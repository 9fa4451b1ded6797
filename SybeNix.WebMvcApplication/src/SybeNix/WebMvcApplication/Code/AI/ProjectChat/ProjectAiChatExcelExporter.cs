/*
 * Builds an .xlsx file in memory from a chat query result that has already been limited. Create
 * checks the column and row counts, then adds a data worksheet named after the result title.
 * WriteTitle fills rows 1 to 4 with a title block, and WriteData writes the header in row 5 and
 * the data from row 6. When a passport is given, WriteAnswerPassport adds a second sheet that
 * describes it. WriteCell turns string values into numbers, booleans or dates by field type and
 * falls back to text. Text from the result, the project name and the passport goes through
 * SafeText.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.AnswerPassport;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.ProjectChat;

/// <summary>Erzeugt einen formatierten Excel-Export aus bereits berechtigungsgeprüften Projektchat-Daten.</summary>
public sealed partial class ProjectAiChatExcelExporter
{
    /// <summary>
    /// Create rejects results with more rows than this. WriteTitle also prints the value in its
    /// truncation notice.
    /// </summary>
    public const int MaximumRows = 200;
    public const int MaximumColumns = 40;

    /// <summary>
    /// Builds the passport sheet. It has a merged title in row 1 and a summary in row 2, leaves row
    /// 3 empty and writes thirteen label/value pairs in rows 4 to 16. Three bulleted sections
    /// follow, and each one starts after a blank row.
    /// </summary>
    private static void WriteAnswerPassport(
        XLWorkbook workbook,
        AiAnswerPassport passport)
    {
        var worksheet = workbook.AddWorksheet(ProjectAiChatAnswerPassportLocalization.Title);
        var title = worksheet.Range(1, 1, 1, 2);
        title.Merge();
        title.Value = ProjectAiChatAnswerPassportLocalization.Title;
        title.Style.Font.Bold = true;
        title.Style.Font.FontSize = 18;
        title.Style.Font.FontColor = XLColor.FromHtml("#173F3A");
        title.Style.Fill.BackgroundColor = XLColor.FromHtml("#DCEEE9");

        var subtitle = worksheet.Range(2, 1, 2, 2);
        subtitle.Merge();
        subtitle.Value = ProjectAiChatAnswerPassportLocalization.Summary;
        subtitle.Style.Font.FontColor = XLColor.FromHtml("#5C6866");

        var row = 4;
        // Every call writes one row and advances the shared row counter, so the order of these
        // calls is the order of rows on the sheet.
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.EvaluatedAt, passport.EvaluatedUtc.ToLocalTime());
        // A missing oldest-source time is replaced by a localized string, which WritePassportValue
        // then writes through its text branch.
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.OldestSourceData, passport.OldestSourceDataUtc.HasValue ? passport.OldestSourceDataUtc.Value.ToLocalTime() : ProjectAiChatAnswerPassportLocalization.CurrentSnapshot);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.CompletenessLabel, ProjectAiChatAnswerPassportLocalization.Completeness(passport.Completeness));
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Capability, passport.CapabilityId);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.PlanFingerprint, passport.PlanFingerprint);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.QueryContract, passport.QueryContractVersion ?? ProjectAiChatAnswerPassportLocalization.NoQueryContract);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Constraints, passport.AppliedConstraintCount);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.MaximumResultLimit, passport.MaximumResultLimit);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.AuthorizedMatches, passport.AuthorizedMatchCount);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.DisplayedRows, passport.DisplayedRowCount);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.FactCount, passport.FactCount);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.DerivedMetricCount, passport.DerivedMetricCount);
        WritePassportValue(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.VisibleSources, passport.VisibleSourceCount);

        row++;
        WriteSectionTitle(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Calculations);
        foreach (var calculation in passport.Calculations)
        {
            WriteListItem(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Calculation(calculation));
        }

        row++;
        WriteSectionTitle(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.ClaimClasses);
        foreach (var claim in passport.ClaimClasses)
        {
            WriteListItem(worksheet, ref row, $"{ProjectAiChatAnswerPassportLocalization.ClaimLabel(claim)} — {ProjectAiChatAnswerPassportLocalization.ClaimDescription(claim)}");
        }

        row++;
        WriteSectionTitle(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Limitations);
        // An empty limitations list still gets one placeholder item, so the section never appears
        // with only a heading.
        if (passport.Limitations.Count == 0)
        {
            WriteListItem(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.NoLimitations);
        }

        foreach (var limitation in passport.Limitations)
        {
            WriteListItem(worksheet, ref row, ProjectAiChatAnswerPassportLocalization.Limitation(limitation));
        }

        worksheet.Column(1).Width = 31;
        worksheet.Column(2).Width = 88;
        worksheet.Style.Alignment.Vertical = XLAlignmentVerticalValues.Top;
        worksheet.Column(2).Style.Alignment.WrapText = true;
        // Freezes the title and summary rows so they stay visible while the lists scroll.
        worksheet.SheetView.FreezeRows(2);
    }

    /// <summary>
    /// Writes a bold label in column A and a value in column B. It switches on the runtime type:
    /// DateTime gets a date format, int and long stay numeric, and anything else becomes text from
    /// ToString.
    /// </summary>
    private static void WritePassportValue(IXLWorksheet worksheet, ref int row, string label, object value)
    {
        worksheet.Cell(row, 1).Value = SafeText(label);
        worksheet.Cell(row, 1).Style.Font.Bold = true;
        var cell = worksheet.Cell(row, 2);
        switch (value)
        {
            case DateTime dateTime:
                cell.Value = dateTime;
                // In Excel format codes, an "mm" that follows "hh" means minutes, so this shows
                // date and time to the minute.
                cell.Style.DateFormat.Format = "yyyy-mm-dd hh:mm";
                break;
            case int number:
                cell.Value = number;
                break;
            case long number:
                cell.Value = number;
                break;
            default:
                cell.Value = SafeText(value.ToString());
                break;
        }
        row++;
    }

    /// <summary>
    /// Writes a merged two-column banner with white bold text and moves to the next row.
    /// </summary>
    private static void WriteSectionTitle(IXLWorksheet worksheet, ref int row, string value)
    {
        var range = worksheet.Range(row, 1, row, 2);
        range.Merge();
        range.Value = SafeText(value);
        range.Style.Font.Bold = true;
        range.Style.Font.FontColor = XLColor.White;
        range.Style.Fill.BackgroundColor = XLColor.FromHtml("#176C61");
        row++;
    }

    private static void WriteListItem(IXLWorksheet worksheet, ref int row, string value)
    {
        worksheet.Cell(row, 1).Value = "•";
        worksheet.Cell(row, 2).Value = SafeText(value);
        row++;
    }

    /// <summary>Exportiert das bereits fachlich begrenzte und berechtigungsgeprüfte Ergebnis.</summary>
    public ProjectAiChatExcelFile Create(
        ProjectKnowledgeStepResult result,
        string projectName,
        DateTime generatedUtc,
        AiAnswerPassport? answerPassport = null)
    {
        // Columns must number from 1 to MaximumColumns and rows at most MaximumRows. Zero rows is
        // allowed and produces the "no records" line in WriteData.
        ArgumentNullException.ThrowIfNull(result);

        var columnCount = result.Columns.Count;
        if (columnCount is < 1 or > MaximumColumns)
        {
            throw new InvalidOperationException($"Der Excel-Export muss zwischen 1 und {MaximumColumns} Spalten enthalten.");
        }

        if (result.Rows.Count > MaximumRows)
        {
            throw new InvalidOperationException($"Der Excel-Export darf höchstens {MaximumRows} Zeilen enthalten.");
        }

        using var workbook = new XLWorkbook();
        workbook.Properties.Title = result.Title;
        workbook.Properties.Subject = "Berechtigungsgeprüfter Export aus dem GARRAVIO-Projektchat";
        workbook.Properties.Author = "Musterfirma Projektportal";

        // The data sheet is added first, so the passport sheet, when present, becomes the second
        // tab.
        var worksheet = workbook.AddWorksheet(SanitizeWorksheetName(result.Title));
        WriteTitle(worksheet, result, projectName, generatedUtc);
        WriteData(worksheet, result);
        if (answerPassport is not null)
        {
            WriteAnswerPassport(workbook, answerPassport);
        }

        // The workbook is saved into a memory stream and returned as a byte array. Nothing is
        // written to disk.
        using var stream = new MemoryStream();
        workbook.SaveAs(stream);
        return new ProjectAiChatExcelFile(
            stream.ToArray(),
            CreateFileName(result.Title, generatedUtc),
            result.Rows.Count,
            result.Columns.Count);
    }

    /// <summary>
    /// The title, context and scope rows are merged across exactly the data's column count. With
    /// one column, each merge covers a single cell.
    /// </summary>
    private static void WriteTitle(
        IXLWorksheet worksheet,
        ProjectKnowledgeStepResult result,
        string projectName,
        DateTime generatedUtc)
    {
        var columnCount = result.Columns.Count;
        var title = worksheet.Range(1, 1, 1, columnCount);
        title.Merge();
        title.Value = SafeText(result.Title);
        title.Style.Font.Bold = true;
        title.Style.Font.FontSize = 18;
        title.Style.Font.FontColor = XLColor.FromHtml("#173F3A");
        title.Style.Fill.BackgroundColor = XLColor.FromHtml("#DCEEE9");
        title.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
        worksheet.Row(1).Height = 29;

        var context = worksheet.Range(2, 1, 2, columnCount);
        context.Merge();
        // The header shows the timestamp converted to local time. CreateFileName formats the same
        // value without converting it.
        context.Value = $"Projekt: {SafeText(projectName)} · Erzeugt: {generatedUtc.ToLocalTime():dd.MM.yyyy HH:mm}";
        context.Style.Font.FontSize = 9;
        context.Style.Font.FontColor = XLColor.FromHtml("#5C6866");
        worksheet.Row(2).Height = 18;

        var scope = worksheet.Range(3, 1, 3, columnCount);
        scope.Merge();
        // The notice names MaximumRows only when the result is flagged as truncated. It does not
        // reflect the actual row count.
        scope.Value = result.IsTruncated
            ? $"Aktuell berechtigungsgeprüfte Daten · Ausgabe auf {MaximumRows} Zeilen begrenzt"
            : "Aktuell berechtigungsgeprüfte Daten";
        scope.Style.Font.Italic = true;
        scope.Style.Font.FontSize = 9;
        scope.Style.Font.FontColor = XLColor.FromHtml("#5C6866");

        // Row 4 is filled only when constraints exist. Otherwise it stays empty, and the header
        // still starts at row 5.
        if (result.AppliedConstraints.Count > 0)
        {
            var constraints = worksheet.Range(4, 1, 4, columnCount);
            constraints.Merge();
            constraints.Value = SafeText($"{ProjectAiChatLocalization.ActiveQueryScope}: {string.Join("; ", result.AppliedConstraints)}");
            constraints.Style.Font.FontSize = 9;
            constraints.Style.Font.FontColor = XLColor.FromHtml("#315E58");
            constraints.Style.Fill.BackgroundColor = XLColor.FromHtml("#EEF7F5");
            constraints.Style.Alignment.WrapText = true;
            worksheet.Row(4).Height = 27;
        }
    }

    /// <summary>
    /// Writes the headers in row 5 and data row i in sheet row i + 6. Cells are matched to columns
    /// by column name, so a missing key in a row gives null, which WriteCell writes as an empty
    /// cell.
    /// </summary>
    private static void WriteData(IXLWorksheet worksheet, ProjectKnowledgeStepResult result)
    {
        for (var columnIndex = 0; columnIndex < result.Columns.Count; columnIndex++)
        {
            var cell = worksheet.Cell(5, columnIndex + 1);
            cell.Value = SafeText(result.Columns[columnIndex].DisplayName);
            cell.Style.Font.Bold = true;
            cell.Style.Font.FontColor = XLColor.White;
            cell.Style.Fill.BackgroundColor = XLColor.FromHtml("#176C61");
            cell.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center;
        }

        worksheet.Row(5).Height = 22;
        for (var rowIndex = 0; rowIndex < result.Rows.Count; rowIndex++)
        {
            var row = result.Rows[rowIndex];
            for (var columnIndex = 0; columnIndex < result.Columns.Count; columnIndex++)
            {
                var column = result.Columns[columnIndex];
                WriteCell(worksheet.Cell(rowIndex + 6, columnIndex + 1), column.Type, row.Values.GetValueOrDefault(column.Name));
            }
        }

        if (result.Rows.Count > 0)
        {
            // The table covers the header plus the data rows. With 3 rows, for example, the range
            // is rows 5 to 8. Only one table is created per workbook, so the fixed name does not
            // clash.
            var table = worksheet.Range(5, 1, 5 + result.Rows.Count, result.Columns.Count).CreateTable("ProjectChatData");
            table.Theme = XLTableTheme.TableStyleMedium4;
            table.ShowAutoFilter = true;
        }
        else
        {
            // A table is not created when there is no data. Instead, an italic notice is merged
            // across row 6.
            var empty = worksheet.Range(6, 1, 6, result.Columns.Count);
            empty.Merge();
            empty.Value = "Keine passenden Datensätze.";
            empty.Style.Font.Italic = true;
            empty.Style.Font.FontColor = XLColor.FromHtml("#5C6866");
        }

        worksheet.SheetView.FreezeRows(5);
        // At least row 6 is measured, so the empty-result notice is included when the columns are
        // auto-fitted.
        var lastDataRow = Math.Max(5 + result.Rows.Count, 6);
        for (var column = 1; column <= result.Columns.Count; column++)
        {
            var excelColumn = worksheet.Column(column);
            excelColumn.AdjustToContents(1, lastDataRow);
            // The fitted width gets 1.5 of padding and is clamped to 11–52. A fitted 60 becomes
            // 52, and a fitted 8 becomes 11.
            excelColumn.Width = Math.Clamp(excelColumn.Width + 1.5, 11, 52);
        }
    }

    /// <summary>
    /// Converts a raw string into a typed cell using culture-invariant parsing. When a value fails
    /// to parse for its field type, it falls through to the text branch below.
    /// </summary>
    private static void WriteCell(IXLCell cell, ProjectKnowledgeFieldType type, string? value)
    {
        // Null and empty values produce an empty cell with no number format.
        if (string.IsNullOrEmpty(value))
        {
            cell.Value = string.Empty;
            return;
        }

        switch (type)
        {
            case ProjectKnowledgeFieldType.Number:
                // Only whole numbers pass. "1234" is stored as 1234 with a thousands-separator
                // format, but "12.5" fails here and is written as text.
                if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer))
                {
                    cell.Value = integer;
                    cell.Style.NumberFormat.Format = "#,##0";
                    return;
                }
                break;
            case ProjectKnowledgeFieldType.Decimal:
                // NumberStyles.Number accepts invariant thousand separators and a decimal point,
                // so "1,234.50" becomes 1234.50.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var decimalValue))
                {
                    cell.Value = decimalValue;
                    cell.Style.NumberFormat.Format = "#,##0.00";
                    return;
                }
                break;
            case ProjectKnowledgeFieldType.Boolean:
                // bool.TryParse accepts "true" and "false" in any letter case. Other spellings
                // fall back to text.
                if (bool.TryParse(value, out var boolean))
                {
                    cell.Value = boolean;
                    return;
                }
                break;
            case ProjectKnowledgeFieldType.DateTime:
                // AssumeUniversal treats a value without an offset as UTC. The cell stores the UTC
                // time without converting it to local time.
                if (DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var dateTime))
                {
                    cell.Value = dateTime.UtcDateTime;
                    cell.Style.DateFormat.Format = "yyyy-mm-dd hh:mm";
                    return;
                }
                break;
        }

        // The "@" format marks the cell as text, so Excel keeps the string as written instead of
        // re-interpreting it as a number or date.
        cell.Value = SafeText(value);
        cell.Style.NumberFormat.Format = "@";
    }

    /// <summary>
    /// Prepends an apostrophe when the text starts with =, +, -, @, a tab or a carriage return. A
    /// spreadsheet then shows it as text instead of evaluating it as a formula. Null becomes an
    /// empty string.
    /// </summary>
    internal static string SafeText(string? value)
    {
        var text = value ?? string.Empty;
        return DangerousFormulaPrefixRegex().IsMatch(text) ? "'" + text : text;
    }

    private static string CreateFileName(string title, DateTime generatedUtc)
    {
        // Each run of characters other than letters, digits, underscore, dot, space and hyphen
        // becomes one hyphen, and the edges are trimmed. "Costs/Q3: Final" becomes "Costs-Q3-
        // Final".
        var baseName = FileNameUnsafeRegex().Replace(title.Trim(), "-").Trim('-', '.', ' ');
        if (string.IsNullOrWhiteSpace(baseName))
        {
            // A fallback name is used when the title has nothing usable left.
            baseName = "Projektdaten";
        }

        if (baseName.Length > 80)
        {
            // The name is cut to 80 characters and trimmed again, so the cut does not leave a
            // trailing separator.
            baseName = baseName[..80].TrimEnd('-', '.', ' ');
        }

        // The timestamp is appended in yyyyMMdd-HHmm form from the UTC value as given.
        return $"{baseName}-{generatedUtc:yyyyMMdd-HHmm}.xlsx";
    }

    /// <summary>
    /// Excel limits sheet names to 31 characters and forbids : \ / ? * [ ], as well as a leading or
    /// trailing apostrophe. This method replaces the forbidden characters, collapses whitespace,
    /// trims, falls back to a default name and then truncates.
    /// </summary>
    private static string SanitizeWorksheetName(string title)
    {
        var name = WorksheetUnsafeRegex().Replace(title.Trim(), " ");
        // "A/B:  C" first becomes "A B   C" and then "A B C" after whitespace is collapsed.
        name = WhitespaceRegex().Replace(name, " ").Trim(' ', '\'');
        if (string.IsNullOrWhiteSpace(name))
        {
            name = "Projektdaten";
        }

        return name.Length > 31 ? name[..31].Trim() : name;
    }

    /// <summary>
    /// Matches only the first character of the text, so a formula sign later in the string is left
    /// alone.
    /// </summary>
    [GeneratedRegex("^[=+\\-@\\t\\r]")]
    private static partial Regex DangerousFormulaPrefixRegex();

    [GeneratedRegex(@"[^\p{L}\p{N}_. -]+")]
    private static partial Regex FileNameUnsafeRegex();

    [GeneratedRegex(@"[:\\/?*\[\]]+")]
    private static partial Regex WorksheetUnsafeRegex();

    [GeneratedRegex(@"\s+")]
    private static partial Regex WhitespaceRegex();
}

/// <summary>Vollständig im Arbeitsspeicher erzeugte Excel-Datei.</summary>
public sealed record ProjectAiChatExcelFile(byte[] Content, string FileName, int RowCount, int ColumnCount);
