using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestCase
{
    /// <summary>
    /// The report menu of a test case variant: the templates of the "testcasevariant" folders.
    /// </summary>
    public class ReportingTestCaseVariantTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestCaseVariantTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testcasevariant")
        {
        }
    }
}
