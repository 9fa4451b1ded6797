/*
 * Builds a localized table that pairs each visible test case of the library with the requirement
 * chapters chained to it, with counts. CreateForRoot takes the root units in sort order, expands
 * them through VisibleUnits and filters cases through the case tree controller. For each case it
 * asks the chaining manager for chained items, keeps the chapters and splits them by the chapter
 * tree controller into visible ones, which get rows, and hidden ones. The counters are summed
 * during the walk and returned with the table in one result record.
 */
using System.Data;
using System.Globalization;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// The library's visible test cases with the requirement chapters they are linked to (the chaining's links): a row per
/// link, and one without a chapter for a case without links. Links to chapters the user may not see are only counted.
/// </summary>
public sealed class TestLibraryRequirementLinkReportBuilder(Project project, User user)
{
    private readonly TestUnitTreeController _unitTreeController = new(project, user);
    private readonly TestCaseTreeController _caseTreeController = new(project, user);
    private readonly ReqChapterTreeController _chapterTreeController = new(project, user);

    public TestLibraryRequirementLinkReportResult CreateForRoot(bool includeChildUnits)
    {
        var table = new DataTable(WebUiRes.UiRequirementLinks_AF28D98F) { Locale = CultureInfo.CurrentCulture };
        table.Columns.Add(WebUiRes.UiTestUnitPath_95E4240A);
        table.Columns.Add(WebUiRes.UiTestCaseId_7B4A3C25, typeof(int));
        table.Columns.Add(WebUiRes.UiTestCase_926CE325);
        table.Columns.Add(WebUiRes.UiRequirementChapter_78341250);
        table.Columns.Add(WebUiRes.UiPath_040A3F7E);
        // Units are expanded depth-first, each before its children, which fixes the row order of
        // units.
        var units = project.TestUnitManager.GetRootTestUnits().OrderBy(x => x).SelectMany(unit => VisibleUnits(unit, includeChildUnits)).ToList();
        int testCaseCount = 0, linkedCount = 0, linkCount = 0, hiddenCount = 0;
        foreach (var unit in units)
            foreach (var testCase in unit.ChildTestCases.OrderBy(x => x).Where(_caseTreeController.CanViewTestCase))
            {
                // Only requirement chapters are kept from the chained items.
                var chapters = ChainingManager.GetChainedItems(testCase, true, false).OfType<ReqChapter>().ToList();
                var visible = chapters.Where(_chapterTreeController.CanViewChapter).ToList();
                testCaseCount++;
                // Example: three linked chapters with one hidden add 1, 2 and 1 to the next three
                // counters; a case whose links are all hidden counts as unlinked.
                linkedCount += visible.Count > 0 ? 1 : 0;
                linkCount += visible.Count;
                hiddenCount += chapters.Count - visible.Count;
                // With no visible chapter, DefaultIfEmpty yields one null, so the case still gets
                // one row with empty chapter cells.
                foreach (var chapter in visible.DefaultIfEmpty())
                    table.Rows.Add(unit.FullVisualPath, testCase.ID, testCase.TitleIntelligent, chapter?.TitleIntelligent, chapter?.FullVisualPath);
            }
        // The unlinked count is derived as cases minus linked cases.
        return new TestLibraryRequirementLinkReportResult(table, WebUiRes.UiRequirementLinks_AF28D98F, units.Count, testCaseCount, linkedCount, linkCount, testCaseCount - linkedCount, hiddenCount);
    }

    /// <summary>
    /// A hidden unit hides its subtree.
    /// </summary>
    private IEnumerable<TestUnit> VisibleUnits(TestUnit unit, bool includeChildUnits) =>
        !_unitTreeController.CanViewTestUnit(unit) ? []
            : includeChildUnits ? unit.ChildTestUnits.OrderBy(x => x).SelectMany(child => VisibleUnits(child, true)).Prepend(unit) : [unit];
}
