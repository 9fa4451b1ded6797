/*
 * Builds the context menu for the workbook node: a Reporting submenu and a Refresh All command.
 * The base class fills the submenu on the first popup from ReportInfo, which combines the
 * workbook's report entries with the project's, sorted by menu text.
 */
using DevExpress.XtraBars;
using SybeNix.Main.AppHost;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Projects;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.Requirements;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.Workbook
{
    public class WorkbookTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        #region FieldsAndProperties

        /// <summary>
        /// The cast throws if the owner is a different holder type; a null owner stays null.
        /// </summary>
        internal new WorkbookTreeItemHolder Owner => (WorkbookTreeItemHolder)base.Owner;

        /// <summary>
        /// Gives the base the submenu to fill on the first popup.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem => _reportingToolStripMenuItem;

        /// <summary>
        /// Built lazily through the base cache, so the workbook report info is created once per
        /// menu. The workbook is the project's node: its menu also lists the project's reports.
        /// </summary>
        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
            => CheckGetReportInfo(() => withProjectReports(new ReportingWorkbookTreeItemPopupMenusInformation(this)));

        #endregion

        #region Members

        private BarButtonItem _refreshAllToolStripMenuItem;

        private BarSubItem _reportingToolStripMenuItem;

        #endregion

        #region Construction

        public WorkbookTreePopupMenu(BarManager manager) : base(manager)
        {
        }

        /// <summary>
        /// ctor
        /// </summary>
        public WorkbookTreePopupMenu(BarManager manager, TreeItemHolderBase owner) : base(manager, owner)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The submenu has no click handler; its entries are added later by the base class.
        /// </summary>
        protected override void CreateMenuItems()
        {
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;

            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out _refreshAllToolStripMenuItem)).BeginGroup = true;
        }

        /// <summary>The templates of kind "project" beside the workbook's, in one list ordered by menu text.</summary>
        private ReportingTreeItemPopupMenusInformationBase withProjectReports(ReportingTreeItemPopupMenusInformationBase info)
        {
            // Appends the project's report entries to the workbook's own entries.
            info.MenuEntries.AddRange(new ReportingProjectTreeItemPopupMenusInformation(this).MenuEntries);
            // Sorts by menu text using CompareNoCase. The entries the base adds in
            // CheckGetReportInfo come after this sort and are not part of it.
            info.MenuEntries.Sort((x, y) => ZetaShortPaths.ZspExtensions.CompareNoCase(x.MenuText, y.MenuText));
            return info;
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Refreshes the whole main tree, not just this node.
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        #endregion
    }
}
