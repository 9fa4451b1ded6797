using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements
{
    /// <summary>
    /// The report menu of a requirements folder: the templates of the "reqfolder" folders.
    /// </summary>
    public class ReportingReqFolderTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingReqFolderTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "reqfolder")
        {
        }
    }
}
