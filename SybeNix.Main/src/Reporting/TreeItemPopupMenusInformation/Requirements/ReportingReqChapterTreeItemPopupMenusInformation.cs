using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements
{
    /// <summary>
    /// The report menu of a requirement chapter: the templates of the "reqchapter" folders.
    /// </summary>
    public class ReportingReqChapterTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingReqChapterTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "reqchapter")
        {
        }
    }
}
