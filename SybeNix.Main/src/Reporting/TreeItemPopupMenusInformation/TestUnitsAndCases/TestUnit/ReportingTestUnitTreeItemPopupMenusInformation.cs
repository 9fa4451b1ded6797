using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestUnit
{
    /// <summary>
    /// The report menu of a test unit: the templates of the "testunit" folders.
    /// </summary>
    public class ReportingTestUnitTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestUnitTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testunit")
        {
        }
    }
}
