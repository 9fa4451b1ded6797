using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestTemplate
{
    /// <summary>
    /// The report menu of a test plan's template: the templates of the "testtemplate" folders.
    /// </summary>
    public class ReportingTestTemplateTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestTemplateTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testtemplate")
        {
        }
    }
}
