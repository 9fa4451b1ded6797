/*
 * Builds a six-column export of planned test case variants, either as an XLSX workbook or as CSV
 * bytes, with the same caller-supplied header labels and the same cell values in both formats.
 * Each row holds the title, hierarchy string, cumulated result name, two date strings passed
 * through DateOrEmpty, and the result description reduced to plain text by ToPlainTextForCsv.
 * DateOrEmpty blanks any date string that parses to DateTime.MinValue, so placeholder dates come
 * out as empty cells.
 */
using System.Globalization;
using System.Text;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PlannedTestCase;
using SybeNix.WebMvcApplication.Code.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;

public static class TestCaseListCsvExportHelper
{
    public static byte[] CreateXlsx(IEnumerable<PlannedTestCaseVariantViewModel> items, TestCaseListCsvExportLabels labels)
    {
        // The header array and each row array must keep the same column order, since the labels
        // and the values are passed separately.
        return ReportTableWorkbook.Create(
            [labels.Name, labels.Path, labels.Result, labels.Modified, labels.Finished, labels.Description],
            items.Select(item => (object[])
            [
                item.Title,
                item.HierarchyString,
                item.CumulatedResultName,
                DateOrEmpty(item.DateModified),
                DateOrEmpty(item.DateFinished),
                ToPlainTextForCsv(item.ResultDescription)
            ]));
    }

    public static byte[] CreateCsv(IEnumerable<PlannedTestCaseVariantViewModel> items, TestCaseListCsvExportLabels labels)
    {
        // The whole CSV text is built in memory and only converted to bytes at the end.
        var sb = new StringBuilder();
        CsvExportHelper.AppendRow(sb, labels.Name, labels.Path, labels.Result, labels.Modified, labels.Finished, labels.Description);

        foreach (var item in items)
        {
            CsvExportHelper.AppendRow(sb,
                item.Title,
                item.HierarchyString,
                item.CumulatedResultName,
                DateOrEmpty(item.DateModified),
                DateOrEmpty(item.DateFinished),
                ToPlainTextForCsv(item.ResultDescription));
        }

        return CsvExportHelper.ToUtf8WithBom(sb.ToString());
    }

    public static string EscapeCell(string value) => CsvExportHelper.EscapeCell(value);

    public static string ToPlainTextForCsv(string html)
    {
        // Null, empty or whitespace-only descriptions become an empty cell without calling the
        // HTML helpers.
        if (string.IsNullOrWhiteSpace(html))
        {
            return string.Empty;
        }

        // Only text that the helper detects as HTML is converted; plain text goes to NormalizeCell
        // unchanged.
        var value = SybeNixHtmlHelper.DoesContainHtml(html)
            ? SybeNixHtmlHelper.ConvertHtmlToPlainText(html)
            : html;

        return NormalizeCell(value);
    }

    public static string DateOrEmpty(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Cultures are tried in order, and a successful parse to a real date does not stop the
        // loop, because a later culture may still read the string as MinValue. Example:
        // "01.01.0001 00:00:00" parses to MinValue at least under de-DE and yields an empty cell.
        // A value that never parses, or only parses to real dates, is returned exactly as given.
        foreach (var culture in GetDateCultures())
        {
            if (DateTime.TryParse(value, culture, DateTimeStyles.None, out var parsed)
                && parsed == DateTime.MinValue)
            {
                return string.Empty;
            }
        }

        return value;
    }

    /// <summary>
    /// The blank check repeats here because HTML conversion can leave only whitespace behind.
    /// </summary>
    private static string NormalizeCell(string value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : CsvExportHelper.NormalizeCell(value);
    }

    /// <summary>
    /// The current culture is tried first, and de-DE and en-US are fixed so that dates in either
    /// format are recognised whatever the current culture is.
    /// </summary>
    private static IEnumerable<CultureInfo> GetDateCultures()
    {
        yield return CultureInfo.CurrentCulture;
        yield return CultureInfo.InvariantCulture;
        yield return CultureInfo.GetCultureInfo("de-DE");
        yield return CultureInfo.GetCultureInfo("en-US");
    }
}

public sealed record TestCaseListCsvExportLabels(
    string Name,
    string Path,
    string Result,
    string Modified,
    string Finished,
    string Description);
