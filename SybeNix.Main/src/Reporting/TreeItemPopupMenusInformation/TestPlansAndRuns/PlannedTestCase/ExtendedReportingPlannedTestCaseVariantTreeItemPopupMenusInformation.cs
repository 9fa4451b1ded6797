using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestCase
{
    /// <summary>
    /// The report menu of a planned test case variant: the templates of the "plannedtestcasevariant" folders.
    /// </summary>
    public class ExtendedReportingPlannedTestCaseVariantTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ExtendedReportingPlannedTestCaseVariantTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "plannedtestcasevariant")
        {
        }
    }
}
