/*
 * Builds a localized table of the attachments of visible test cases in the library, with counts
 * and per-file-type totals. CreateForRoot takes the root units in sort order, expands them through
 * VisibleUnits and filters each unit's cases through the case tree controller. Each attachment
 * adds a table row and a matching (type, missing, size) tuple, and the tuples are grouped by type
 * for the summaries. The table and all figures come back together in one result record.
 */
using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The attachments of the library's visible test cases, a row each, with the totals by file type; an attachment whose
/// file is not in the project's attachment folder counts as missing.
/// </summary>
public sealed class TestLibraryAttachmentReportBuilder(Project project, User user)
{
    /// <summary>
    /// Both controllers are built once for this project and user and reused for every visibility
    /// check.
    /// </summary>
    private readonly TestUnitTreeController _unitTreeController = new(project, user);
    private readonly TestCaseTreeController _caseTreeController = new(project, user);

    public TestLibraryAttachmentReportResult CreateForRoot(bool includeChildUnits)
    {
        var table = new DataTable(WebUiRes.UiAttachments_2C7A4201) { Locale = CultureInfo.CurrentCulture };
        table.Columns.Add(WebUiRes.UiTestUnitPath_95E4240A);
        table.Columns.Add(WebUiRes.UiTestCaseId_7B4A3C25, typeof(int));
        table.Columns.Add(WebUiRes.UiTestCase_926CE325);
        table.Columns.Add(WebUiRes.UiFileName_E2AF9D48);
        table.Columns.Add(WebUiRes.UiFileType_29CA23D7);
        table.Columns.Add(WebUiRes.UiFileSize_C841032F, typeof(long));
        table.Columns.Add(WebUiRes.UiMissing_61E8B65D, typeof(bool));
        table.Columns.Add(WebUiRes.UiRemarks_Manual);
        // Units are expanded depth-first, each before its children, so this list order is the row
        // order.
        var units = project.TestUnitManager.GetRootTestUnits().OrderBy(x => x).SelectMany(unit => VisibleUnits(unit, includeChildUnits)).ToList();
        var rows = new List<(string Type, bool Missing, long Size)>();
        int testCaseCount = 0, withAttachmentCount = 0;
        foreach (var unit in units)
            foreach (var testCase in unit.ChildTestCases.OrderBy(x => x).Where(_caseTreeController.CanViewTestCase))
            {
                var attachments = testCase.Attachments.ToList();
                testCaseCount++;
                // Every visible case is counted; a case with two attachments adds 1 here and two
                // rows.
                withAttachmentCount += attachments.Count > 0 ? 1 : 0;
                foreach (var attachment in attachments)
                {
                    var file = attachment.FilePath;
                    bool missing = file == null || !file.Exists;
                    // A missing file reports the stored size, an existing one its size on disk.
                    long size = missing ? attachment.FileSize : file!.Length;
                    // Leading dots are stripped and the case is lowered, so ".PDF" groups as
                    // "pdf"; no extension gives an empty type.
                    string type = (attachment.FileExtension ?? "").TrimStart('.').ToLowerInvariant();
                    rows.Add((type, missing, size));
                    table.Rows.Add(unit.FullVisualPath, testCase.ID, testCase.TitleIntelligent, attachment.UserReadableName ?? attachment.FileName, type, size, missing, attachment.Remarks);
                }
            }
        // Example: pdf 100 missing, pdf 200 and png 50 give pdf with 2 files, 1 missing, 300 in
        // size, and png with 1, 0, 50.
        var types = rows.GroupBy(row => row.Type).OrderBy(group => group.Key)
            .Select(group => new TestLibraryAttachmentReportFileTypeSummary(group.Key, group.Count(), group.Count(row => row.Missing), group.Sum(row => row.Size))).ToList();
        return new TestLibraryAttachmentReportResult(table, WebUiRes.UiAttachments_2C7A4201, units.Count, testCaseCount, withAttachmentCount,
            rows.Count, rows.Count(row => row.Missing), rows.Sum(row => row.Size), types);
    }

    /// <summary>
    /// A hidden unit hides its subtree.
    /// </summary>
    private IEnumerable<TestUnit> VisibleUnits(TestUnit unit, bool includeChildUnits) =>
        !_unitTreeController.CanViewTestUnit(unit) ? []
            : includeChildUnits ? unit.ChildTestUnits.OrderBy(x => x).SelectMany(child => VisibleUnits(child, true)).Prepend(unit) : [unit];
}
