/*
 * Builds popup menu information for project items in the tree. On construction it asks the base
 * class to fetch and add template files for the "project" kind.
 */
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;

namespace SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Projects
{
    /// <summary>
    /// Summary description for ReportingProjectTreeItemPopupMenusInformation.
    /// </summary>
    public class ReportingProjectTreeItemPopupMenusInformation : ReportingTreeItemPopupMenusInformationBase
    {

        public ReportingProjectTreeItemPopupMenusInformation(TreeItemHolderBasePopupMenu popupMenu) : base(popupMenu)
        {
			FetchAndAddAllTemplateFiles("project");
		}

		protected override System.Data.DataTable GetMailMergeExecuteTable()
		{
			// Null means a project item supplies no data table for plain mail-merge execution.
			return null;
		}

		protected override System.Data.DataTable GetMailMergeExecuteWithRegionsTable()
		{
			// Null here too, so a project item gives no table for mail merge with regions.
			return null;
		}
    }
}
