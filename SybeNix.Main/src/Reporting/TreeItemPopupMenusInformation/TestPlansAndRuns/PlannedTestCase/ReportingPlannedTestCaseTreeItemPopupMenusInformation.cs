using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestCase
{
    /// <summary>
    /// The report menu of a planned test case: the templates of the "plannedtestcase" folders.
    /// </summary>
    public class ReportingPlannedTestCaseTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingPlannedTestCaseTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "plannedtestcase")
        {
        }
    }
}
