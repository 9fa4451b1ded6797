/*
 * Builds popup menu information for workbook items in the tree. The constructor asks the base
 * class to fetch and add every template file for the "workbook" kind.
 */
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements
{
    /// <summary>
    /// Summary description for ReportingWorkbookTreeItemPopupMenusInformation.
    /// </summary>
    public class ReportingWorkbookTreeItemPopupMenusInformation : ReportingTreeItemPopupMenusInformationBase
    {

        public ReportingWorkbookTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu)
        {
			FetchAndAddAllTemplateFiles("workbook");
		}

		protected override System.Data.DataTable GetMailMergeExecuteTable()
		{
			// Null means a workbook item supplies no data table for plain mail-merge execution.
			return null;
		}

		protected override System.Data.DataTable GetMailMergeExecuteWithRegionsTable()
		{
			// Null here too, so a workbook item gives no table for mail merge with regions.
			return null;
		}
    }
}
