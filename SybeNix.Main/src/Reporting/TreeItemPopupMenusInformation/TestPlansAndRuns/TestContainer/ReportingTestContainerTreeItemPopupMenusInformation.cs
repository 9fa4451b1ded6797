using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestContainer
{
    /// <summary>
    /// The report menu of a test container: the templates of the "testcontainer" folders.
    /// </summary>
    public class ReportingTestContainerTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestContainerTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testcontainer")
        {
        }
    }
}
