using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestPlanRoot
{
    /// <summary>
    /// The report menu of the test plans root: the templates of the "testplanroot" folders.
    /// </summary>
    public class ReportingTestPlanRootTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestPlanRootTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testplanroot")
        {
        }
    }
}
