using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestUnit
{
    /// <summary>
    /// The report menu of a planned test unit: the templates of the "plannedtestunit" folders.
    /// </summary>
    public class ReportingPlannedTestUnitTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingPlannedTestUnitTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "plannedtestunit")
        {
        }
    }
}
