using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestCase
{
    /// <summary>
    /// The report menu of a test case: the templates of the "testcase" folders.
    /// </summary>
    public class ReportingTestCaseTreeItemPopupMenusInformation : ReportingResultTreeItemPopupMenusInformationBase
    {
        public ReportingTestCaseTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu, "testcase")
        {
        }
    }
}
