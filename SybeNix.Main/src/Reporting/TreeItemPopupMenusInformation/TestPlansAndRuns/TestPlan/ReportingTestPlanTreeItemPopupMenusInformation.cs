using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestPlan
{
    /// <summary>
    /// The report menu of a test plan: the templates of the "testplan" folders.
    /// </summary>
    public class ReportingTestPlanTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestPlanTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testplan")
        {
        }
    }
}
