/*
 * Exports a flat list of performed-test tree items as an XLSX workbook or a CSV file under six
 * caller-supplied header labels. Both formats share the same header and row builders. Each row's
 * first column is a breadcrumb path rebuilt by following ParentId links through an id lookup.
 */
using System.Text;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Code.Reporting;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

public sealed record PerformedTestsTreeCsvExportLabels(
    string Path,
    string Designation,
    string Type,
    string Status,
    string Progress,
    string Details);

public static class PerformedTestsTreeCsvExportHelper
{
    /// <summary>
    /// Each cell goes through NormalizeCell before it reaches the workbook; the CSV path passes
    /// rows to AppendRow as they are.
    /// </summary>
    public static byte[] CreateXlsx(IReadOnlyCollection<PerformedTestsTreeItemViewModel> items, PerformedTestsTreeCsvExportLabels labels) =>
        ReportTableWorkbook.Create(Headers(labels), Rows(items).Select(row => row.Select(CsvExportHelper.NormalizeCell).ToArray()));

    public static byte[] CreateCsv(IReadOnlyCollection<PerformedTestsTreeItemViewModel> items, PerformedTestsTreeCsvExportLabels labels)
    {
        StringBuilder csv = new();
        CsvExportHelper.AppendRow(csv, Headers(labels));
        foreach (string[] row in Rows(items))
            CsvExportHelper.AppendRow(csv, row);
        return CsvExportHelper.ToUtf8WithBom(csv.ToString());
    }

    private static string[] Headers(PerformedTestsTreeCsvExportLabels labels) => [labels.Path, labels.Designation, labels.Type, labels.Status, labels.Progress, labels.Details];

    private static IEnumerable<string[]> Rows(IReadOnlyCollection<PerformedTestsTreeItemViewModel> items)
    {
        // The lookup ignores case in ids; ToDictionary throws if two items share an id.
        Dictionary<string, PerformedTestsTreeItemViewModel> itemById = items.ToDictionary(item => item.Id, StringComparer.OrdinalIgnoreCase);
        return items.Select(item => new[] { CreatePath(item, itemById), item.Title, item.TypeCaption, item.StatusCaption, item.ProgressCaption, item.DetailCaption });
    }

    private static string CreatePath(PerformedTestsTreeItemViewModel item, IReadOnlyDictionary<string, PerformedTestsTreeItemViewModel> itemById)
    {
        Stack<string> names = new();
        PerformedTestsTreeItemViewModel current = item;
        // Runs at most Count + 1 times, so a cycle in parent links ends instead of looping
        // forever. With 2 items it runs 3 times, for index 0, 1 and 2.
        for (int index = 0; index++ < itemById.Count + 1;)
        {
            // An untitled item adds no segment, but the walk still goes on to its parent.
            if (!string.IsNullOrWhiteSpace(current.Title))
                names.Push(current.Title);
            // Stops at a root, or at a parent id missing from the list, so the path can start
            // below the real root.
            if (string.IsNullOrWhiteSpace(current.ParentId) || !itemById.TryGetValue(current.ParentId, out PerformedTestsTreeItemViewModel? parent))
                break;
            current = parent;
        }
        // The stack yields the root-most title first, giving for example "Suite > Case > Step".
        return string.Join(" > ", names);
    }
}
