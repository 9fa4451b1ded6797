using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestUnitRoot
{
    /// <summary>
    /// The report menu of the test units root: the templates of the "testunitroot" folders.
    /// </summary>
    public class ReportingTestUnitRootTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestUnitRootTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testunitroot")
        {
        }
    }
}
