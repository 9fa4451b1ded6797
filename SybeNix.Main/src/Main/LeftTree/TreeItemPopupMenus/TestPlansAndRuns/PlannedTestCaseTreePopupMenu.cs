/*
 * Builds the right-click menu for a planned test case node in the left tree and sends each command
 * to the node's holder or to shared helpers. CreateMenuItems creates the items and stores them in
 * fields. UpdateUI then enables or disables them using a permissions controller built for the
 * current project and user, so it depends on CreateMenuItems having run first. The click handlers
 * act on Owner.Item or on Owner's tree node, and delete repeats a deeper check at click time
 * before it removes anything.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using SybeNix.Main.Reporting;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestCase;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Main.AppHost;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.Properties;
using SybeNix.AppVersion;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    public class PlannedTestCaseTreePopupMenu : SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TreeItemHolderBasePopupMenu
    {

        public PlannedTestCaseTreePopupMenu(BarManager manager, SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }


        /// <summary>
        /// Narrows base.Owner to the planned test case holder with a direct cast, so a menu
        /// attached to any other holder type throws InvalidCastException on first access.
        /// </summary>
        private SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseTreeItemHolder Owner
        {
            get { return (SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.PlannedTestCaseTreeItemHolder)base.Owner; }
        }

        /// <summary>
        /// Hands the Reporting submenu to the base class; the field stays null until
        /// CreateMenuItems has run.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                // Passes a factory delegate rather than an instance, so the reporting information
                // object is built only when CheckGetReportInfo invokes it.
                return CheckGetReportInfo(delegate { return new ReportingPlannedTestCaseTreeItemPopupMenusInformation(this); });
            }
        }
        /// <summary>
        /// These fields are assigned through out parameters in CreateMenuItems and read by UpdateUI
        /// and the public getters.
        /// </summary>
        private BarButtonItem _continueToolStripMenuItem;
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editPlannedTestCaseToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;
        private BarSubItem _moreToolStripMenuItem;
        private BarButtonItem _showLinkedItemToolStripMenuItem;

        /// <summary>
        /// Public getters expose the created items to outside code; each returns null before
        /// CreateMenuItems.
        /// </summary>
        public BarButtonItem editPlannedTestCaseToolStripMenuItem
        {
            get { return _editPlannedTestCaseToolStripMenuItem; }
        }

        public BarButtonItem continueToolStripMenuItem
        {
            get { return _continueToolStripMenuItem; }
        }

        public BarButtonItem cutToolStripMenuItem
        {
            get { return _cutToolStripMenuItem; }
        }

        public BarButtonItem copyToolStripMenuItem
        {
            get { return _copyToolStripMenuItem; }
        }

        public BarButtonItem deleteToolStripMenuItem
        {
            get { return _deleteToolStripMenuItem; }
        }


        public BarButtonItem moveUpToolStripMenuItem
        {
            get { return _moveUpToolStripMenuItem; }
        }

        public BarButtonItem moveDownToolStripMenuItem
        {
            get { return _moveDownToolStripMenuItem; }
        }

        protected override void CreateMenuItems()
        {
            // The order of AddItem calls is the display order, and BeginGroup on the first item of
            // a block draws a separator above it. This gives the blocks edit/continue,
            // clipboard/delete, move, reporting and refresh/more.
            AddItem(CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), this.editPlannedTestCaseToolStripMenuItem_Click, out _editPlannedTestCaseToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_ContinueTestRun, ModernActionIcons.Vector("media_step_forward"), this.continueToolStripMenuItem_Click, out _continueToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Cut, null, this.cutToolStripMenuItem_Click, out _cutToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(PopupMenuResources.SR_Copy, null, this.copyToolStripMenuItem_Click, out _copyToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Delete, null, this.deleteToolStripMenuItem_Click, out _deleteToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveUp, ModernActionIcons.Vector("arrow_up"), this.moveUpToolStripMenuItem_Click, out _moveUpToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveDown, ModernActionIcons.Vector("arrow_down"), this.moveDownToolStripMenuItem_Click, out _moveDownToolStripMenuItem));
            // The Reporting submenu has no click handler of its own; it is kept in a field so
            // ExtendedReportingMenuItem can return it.
            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;
            // Refresh-all and copy-link are discarded with out var _ because UpdateUI never
            // changes their state.
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;
            AddItem(CreateSubItem(PopupMenuResources.SR_More, null, null, out _moreToolStripMenuItem));
            // Show-linked-items sits under More, and its reference is kept so UpdateUI can enable
            // it.
            _moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ShowLinkedItems, null, showLinkedItemToolStripMenuItem_Click, out _showLinkedItemToolStripMenuItem, null));
            _moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_CopyLink, ModernActionIcons.Vector("link"), copyLinkToolStripMenuItem_Click, out var _));
        }


        internal override void UpdateUI()
        {
            base.UpdateUI();
            // A new controller on each call means enablement reflects the project and user current
            // when the menu is updated.
            PlannedTestCaseUserActionsController userActionsController = new PlannedTestCaseUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);
            _continueToolStripMenuItem.Enabled = userActionsController.CanContinueTestRun(Owner.Item);
            _editPlannedTestCaseToolStripMenuItem.Enabled = userActionsController.CanEditPlannedTestCase(Owner.Item);
            _deleteToolStripMenuItem.Enabled = userActionsController.CanDeletePlannedTestCase(Owner.Item);
            _copyToolStripMenuItem.Enabled = userActionsController.CanCopyPlannedTestCase(Owner.Item);
            _cutToolStripMenuItem.Enabled = userActionsController.CanCutPlannedTestCase(Owner.Item);
            // The move items use the inherited IsMoveUpEnabled and IsMoveDownEnabled rather than
            // the controller.
            _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
            _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;
            _showLinkedItemToolStripMenuItem.Enabled = userActionsController.CanShowLinkedItems(Owner.Item);
        }


        private void showLinkedItemToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.ShowLinkedItems(this);
        }

        private void copyLinkToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Calls the EditHelper in the TestUnitsAndCases namespace explicitly, not the one the
            // other handlers resolve.
            TreeItemPopupMenus.TestUnitsAndCases.EditHelper.CopyLinkToClipboard(Owner.Item);
        }

        /// <summary>
        /// Static because it touches no menu state; it refreshes the whole main tree, not just this
        /// node.
        /// </summary>
        private static void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        private void editPlannedTestCaseToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.EditPlannedTestCase(Owner, null);
        }

        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Shows a wait cursor on whatever control GetSomeControl returns while the clipboard
            // call runs, and restores it when the using block disposes it.
            using (WaitCursor usingVariable = new WaitCursor(GetSomeControl()))
            {
                // true marks a copy; the cut handler passes false for the same item.
                SybeNixClipboard.PutOnClipboard(Owner.Item, true);
            }
        }


        private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (WaitCursor usingVariable = new WaitCursor(GetSomeControl()))
            {
                SybeNixClipboard.PutOnClipboard(Owner.Item, false);
            }
        }

        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // UpdateUI enabled this item with the lighter CanDeletePlannedTestCase check, and the
            // deeper check runs here at click time. When that check fails, nothing is deleted and
            // an OK-only information box shows the resource text about test runs blocking
            // deletion.
            if (new PlannedTestCaseUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser).DeepCheckCanDeletePlannedTestUnit(Owner.Item))
            {
                DeleteItem();
            }
            else
            {
                MyMessageBox.Show(new MyMessageBoxInformation() {Owner = GetSomeControl(), Text = Resources.NotDeletableTestCaseBecauseOfTestRuns, Caption = AppVersionInfo.AppName, Buttons = MessageBoxButtons.OK, Icon = MessageBoxIcon.Information});
            }
        }


        private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Numbering is refreshed after the move so node numbers follow the new sibling order.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.Automatic);
        }

        private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering(VelbeLio.AsynchronousMode.Automatic);
        }

        private void continueToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Passes the whole holder rather than Owner.Item, unlike the clipboard handlers.
            EditHelper.ContinueTest(Owner);
        }
    }
}
