using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements
{
    /// <summary>
    /// The report menu of a requirements document: the templates of the "reqdocument" folders.
    /// </summary>
    public class ReportingReqDocumentTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingReqDocumentTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "reqdocument")
        {
        }
    }
}
