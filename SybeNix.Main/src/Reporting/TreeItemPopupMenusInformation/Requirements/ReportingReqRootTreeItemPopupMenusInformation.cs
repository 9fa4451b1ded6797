using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements
{
    /// <summary>
    /// The report menu of the requirements root: the templates of the "reqroot" folders.
    /// </summary>
    public class ReportingReqRootTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingReqRootTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "reqroot")
        {
        }
    }
}
