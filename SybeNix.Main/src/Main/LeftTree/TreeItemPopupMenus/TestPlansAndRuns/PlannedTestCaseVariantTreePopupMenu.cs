/*
 * Builds the shorter right-click menu for a variant node under a planned test case, with edit,
 * continue test run, a Reporting submenu and refresh all. UpdateUI enables edit and continue using
 * a controller bound to the variant item. Both of those handlers work through the parent planned
 * test case holder instead of the variant alone.
 */
using DevExpress.XtraBars;
using SybeNix.Main.Reporting;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestCase;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    public class PlannedTestCaseVariantTreePopupMenu : SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TreeItemHolderBasePopupMenu
    {

        public PlannedTestCaseVariantTreePopupMenu(BarManager manager, SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }


        /// <summary>
        /// Uses the same direct cast as the test case menu, so a holder of any other type throws
        /// InvalidCastException.
        /// </summary>
        private SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseVariantTreeItemHolder Owner
        {
            get { return (SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseVariantTreeItemHolder)base.Owner; }
        }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                // Uses the extended variant reporting information class, and its construction is
                // deferred to CheckGetReportInfo through the delegate.
                return CheckGetReportInfo(delegate { return new ExtendedReportingPlannedTestCaseVariantTreeItemPopupMenusInformation(this); });
            }
        }

        private BarButtonItem _continueToolStripMenuItem;
        private BarButtonItem _editPlannedTestCaseToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;

        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        public BarButtonItem editPlannedTestCaseToolStripMenuItem
        {
            get { return _editPlannedTestCaseToolStripMenuItem; }
        }

        public BarButtonItem continueToolStripMenuItem
        {
            get { return _continueToolStripMenuItem; }
        }

        protected override void CreateMenuItems()
        {
            // This menu has no clipboard, delete or move items. Only edit and continue are kept in
            // fields, because only they change state in UpdateUI.
            AddItem(CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), this.editPlannedTestCaseToolStripMenuItem_Click, out _editPlannedTestCaseToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_ContinueTestRun, ModernActionIcons.Vector("media_step_forward"), this.continueToolStripMenuItem_Click, out _continueToolStripMenuItem));
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;
        }

        internal override void UpdateUI()
        {
            base.UpdateUI();
            // The controller receives the variant item in its constructor, so its checks take no
            // arguments. It is rebuilt on every call, so the current project and user are used.
            PlannedTestCaseVariantUserActionsController userActionsController = new PlannedTestCaseVariantUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser, Owner.Item);
            _continueToolStripMenuItem.Enabled = userActionsController.CanContinueTestRun();
            _editPlannedTestCaseToolStripMenuItem.Enabled = userActionsController.CanEditPlannedTestCase();
        }


        private void editPlannedTestCaseToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Passes the parent holder as the case to edit and this variant holder as the second
            // argument, where the test case menu passes null.
            EditHelper.EditPlannedTestCase(Owner.PlannedTestCaseHolder, Owner);
        }

        private void continueToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Continue acts on the parent planned test case holder; the variant itself is not
            // passed.
            EditHelper.ContinueTest(Owner.PlannedTestCaseHolder);
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }
    }
}
