using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestEnvironment
{
    /// <summary>
    /// The report menu of a test environment: the templates of the "testenvironment" folders.
    /// </summary>
    public class ReportingTestEnvironmentTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestEnvironmentTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testenvironment")
        {
        }
    }
}
