using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestRun
{
    /// <summary>
    /// The report menu of a test run: the templates of the "testrun" folders.
    /// </summary>
    public class ReportingTestRunTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestRunTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testrun")
        {
        }
    }
}
