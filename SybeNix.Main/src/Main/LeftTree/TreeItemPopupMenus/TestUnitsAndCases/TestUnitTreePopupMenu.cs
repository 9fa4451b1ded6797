/*
 * Builds and drives the right-click menu for a test-unit node in the left tree, acting on the test
 * unit held by the owning tree item holder. CreateMenuItems builds the items once and keeps most
 * of them in fields. UpdateUI then enables or disables those items, asking a
 * TestUnitUserActionsController and checking the clipboard each time it runs. Click handlers hand
 * the real work to EditHelper, the clipboard classes, wizard forms or the tree view. After a
 * wizard that adds children, a handler rebuilds the node's children and calls UpdateUI again so
 * the enabled states match the new tree.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.AppVersion;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper;
using ExtendedControl = SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Main;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestUnitsAndCases.TestUnit;
using SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Excel;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Project;
using SybeNix.Main.TestUnitsAndCases.ExportImport.Universal;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Main.AppHost;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases
{
    /// <summary>
    /// Context menu bound to one TestUnitTreeItemHolder; every handler reads the unit through
    /// Owner.Item or Owner.ConnectedNode.
    /// </summary>
    public class TestUnitTreePopupMenu
        :
            TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// Menu item fields stay null until CreateMenuItems assigns them through the out parameters
        /// of the Create* helpers.
        /// </summary>
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editTestUnitToolStripMenuItem;
        /// <summary>
        /// Submenu for the Excel, bug tracker and other-project import/export actions; the whole
        /// submenu is enabled or disabled as one in UpdateUI.
        /// </summary>
        private BarSubItem _importExportToolStripMenuItem;
        /// <summary>
        /// Shown or hidden each time the import/export submenu opens, not in UpdateUI.
        /// </summary>
        private BarButtonItem _importTestCasesFromBugTrackerToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        /// <summary>
        /// Assigned only when a project is loaded and its quick-styles settings allow quick test
        /// cases; otherwise it stays null.
        /// </summary>
        private BarButtonItem _newTestCaseQuickToolStripMenuItem;
        /// <summary>
        /// Assigned only when a project is loaded and requirements are enabled; otherwise it stays
        /// null.
        /// </summary>
        private BarButtonItem _createTestCasesToolStripMenuItem;
        private BarButtonItem _newTestCaseToolStripMenuItem;
        private BarButtonItem _newTestSuitToolStripMenuItem;
        private BarButtonItem _pasteToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;
        /// <summary>
        /// Like the bug tracker import item, its visibility is recomputed in the submenu's
        /// DropDownOpening handler.
        /// </summary>
        private BarButtonItem _syncIssuesWithBugTrackerToolStripMenuItem;

        public TestUnitTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
            :
            base(manager, owner)
        {
        }

        /// <summary>
        /// Narrows base.Owner to the test-unit holder; the cast throws InvalidCastException if the
        /// menu was built with any other holder type.
        /// </summary>
        private TestUnitTreeItemHolder Owner
        {
            get
            {
                return (TestUnitTreeItemHolder)base.Owner;
            }
        }

        /// <summary>
        /// Hands the base class the Reporting submenu that CreateMenuItems created, so the base
        /// class can fill it.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem
        {
            get
            {
                return this._reportingToolStripMenuItem;
            }
        }

        /// <summary>
        /// Passes CheckGetReportInfo a factory for the test-unit reporting information, built with
        /// this menu as its argument.
        /// </summary>
        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                return CheckGetReportInfo(() => new ReportingTestUnitTreeItemPopupMenusInformation(this));
            }
        }

        /// <summary>
        /// Read-only access to items built in CreateMenuItems; each returns null if read before
        /// that method has run.
        /// </summary>
        public BarButtonItem editTestUnitToolStripMenuItem
        {
            get
            {
                return this._editTestUnitToolStripMenuItem;
            }
        }

        public BarButtonItem cutToolStripMenuItem
        {
            get
            {
                return this._cutToolStripMenuItem;
            }
        }

        public BarButtonItem copyToolStripMenuItem
        {
            get
            {
                return this._copyToolStripMenuItem;
            }
        }

        public BarButtonItem pasteToolStripMenuItem
        {
            get
            {
                return this._pasteToolStripMenuItem;
            }
        }

        public BarButtonItem deleteToolStripMenuItem
        {
            get
            {
                return this._deleteToolStripMenuItem;
            }
        }

        public BarButtonItem moveUpToolStripMenuItem
        {
            get
            {
                return this._moveUpToolStripMenuItem;
            }
        }

        public BarButtonItem moveDownToolStripMenuItem
        {
            get
            {
                return this._moveDownToolStripMenuItem;
            }
        }

        /// <summary>
        /// Adds the items in display order. BeginGroup = true starts a separator group before an
        /// item, giving groups for edit, creation, import/export, clipboard and delete, moving,
        /// reporting and refresh.
        /// </summary>
        protected override void CreateMenuItems()
        {
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_Edit,
                ModernActionIcons.Vector("edit"),
                this.editTestUnitToolStripMenuItem_Click,
                out this._editTestUnitToolStripMenuItem));

            // Starts the creation group; its field name differs from the handler it wires, which
            // creates a new test unit.
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_NewTestUnit,
                    ModernActionIcons.Vector("folder_document"),
                    this.newTestUnitToolStripMenuItem_Click,
                    out this._newTestSuitToolStripMenuItem)).BeginGroup = true;

            AddItem(CreateVectorButton(
                PopupMenuResources.SR_NewTestCase,
                    ModernActionIcons.Vector("test_card"),
                    this.newTestCaseToolStripMenuItem_Click,
                    out this._newTestCaseToolStripMenuItem));

            // quickItemAdded and requirementsItemAdded record whether either optional creation item was added, so the
            // import/export submenu starts a new group only when something sits between it and the
            // plain creation items.
            bool quickItemAdded = false;
            // Both conditions are checked only after IsLoaded, so Settings is never read when no
            // project is loaded.
            if (MainHost.Current.CurrentProject.IsLoaded)
                if (MainHost.Current.CurrentProject.Settings.SettingsQuickStyles.AllowQuickTestCases)
                {
                    AddItem(CreateVectorButton(
                        PopupMenuResources.SR_NewTestCaseQuick,
                            ModernActionIcons.Vector("rocket"),
                            this.newTestCaseQuickToolStripMenuItem_Click,
                            out this._newTestCaseQuickToolStripMenuItem));
                    quickItemAdded = true;
                }

            bool requirementsItemAdded = false;
            if (MainHost.Current.CurrentProject.IsLoaded)
                if (MainHost.Current.CurrentProject.Settings.RequirementsEnabled)
                {
                    AddItem(CreateButton(
                        PopupMenuResources.SR_CreateTestCasesFromRequirements,
                            null,
                            this.createTestCasesToolStripMenuItem_Click,
                            out this._createTestCasesToolStripMenuItem));
                    requirementsItemAdded = true;
                }

            // With neither optional item present, the submenu follows the plain New test case item
            // with no separator; with either present, a separator is drawn above it.
            AddItem(CreateSubItem(
                PopupMenuResources.SR_ImportExport,
                    null,
                    this.importExportToolStripMenuItem_DropDownOpening,
                    out this._importExportToolStripMenuItem)).BeginGroup = quickItemAdded ||
                requirementsItemAdded;
            // Shared out target for items that need no field; each call overwrites it, so those
            // items can be reached only through the menu.
            DevExpress.XtraBars.BarButtonItem lOut;
            // The submenu's own items: Excel import and export first, then a bug tracker group,
            // then import from another project in its own group.
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_ImportTestCasesFromExcel,
                    ModernActionIcons.Vector("import"),
                    this.importTestCasesFromExcelToolStripMenuItem_Click,
                    out lOut));
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_ExportTestCasesToExcel,
                    ModernActionIcons.Vector("spreadsheet"),
                    this.exportTestCasesToExcelToolStripMenuItem_Click,
                    out lOut));
            _importExportToolStripMenuItem.AddItem(CreateVectorButton(
                PopupMenuResources.SR_ImportTestCasesFromBugTracker,
                    ModernActionIcons.Vector("bug"),
                    this.importTestCasesFromBugTrackerToolStripMenuItem_Click,
                    out this._importTestCasesFromBugTrackerToolStripMenuItem)).BeginGroup = true;
            _importExportToolStripMenuItem.AddItem(CreateButton(
                PopupMenuResources.SR_SyncTestCasesWithBugTracker,
                    null,
                    this.syncIssuesWithBugTrackerToolStripMenuItem_Click,
                    out this._syncIssuesWithBugTrackerToolStripMenuItem));
            _importExportToolStripMenuItem.AddItem(CreateButton(
                PopupMenuResources.SR_ImportTestCasesFromOtherProject,
                    null,
                    this.importTestCasesFromOtherProjectToolStripMenuItem_Click,
                    out lOut)).BeginGroup = true;
            // Cut, copy, paste and delete share one group, and UpdateUI sets each one's Enabled
            // state separately.
            AddItem(CreateButton(
                PopupMenuResources.SR_Cut,
                null,
                this.cutToolStripMenuItem_Click,
                out this._cutToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(
                PopupMenuResources.SR_Copy,
                null,
                this.copyToolStripMenuItem_Click,
                out this._copyToolStripMenuItem));

            AddItem(CreateButton(
                PopupMenuResources.SR_Paste,
                null,
                this.pasteToolStripMenuItem_Click,
                out this._pasteToolStripMenuItem));

            AddItem(CreateButton(
                PopupMenuResources.SR_Delete,
                null,
                this.deleteToolStripMenuItem_Click,
                out this._deleteToolStripMenuItem));

            AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveUp,
                    ModernActionIcons.Vector("arrow_up"),
                    this.moveUpToolStripMenuItem_Click,
                    out this._moveUpToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveDown,
                    ModernActionIcons.Vector("arrow_down"),
                    this.moveDownToolStripMenuItem_Click,
                    out this._moveDownToolStripMenuItem));

            // No handler is passed for the Reporting submenu; its content comes through
            // ExtendedReportingMenuItem and ReportInfo.
            AddItem(CreateVectorSubItem(
                PopupMenuResources.SR_Reporting,
                ModernActionIcons.Vector("chart_column"),
                    null,
                    out this._reportingToolStripMenuItem)).BeginGroup = true;

            // Refresh acts on the whole main tree, not just this node, and has no field because
            // UpdateUI never changes it.
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_RefreshAll,
                    ModernActionIcons.Vector("refresh"),
                    refreshAllToolStripMenuItem_Click,
                    out lOut)).BeginGroup = true;
        }

        /// <summary>
        /// Runs the base update first, then builds one controller from the current project and user
        /// and uses it for every permission check below.
        /// </summary>
        internal override void UpdateUI()
        {
            base.UpdateUI();

            TestUnitUserActionsController lUserActionsController
                =
                new TestUnitUserActionsController(MainHost.Current.CurrentProject,
                    MainHost.Current.CurrentUser);
            // Paste needs both a TestUnit or TestCase on the clipboard and the controller's
            // consent. For example, a copied test case with CanPasteToTestUnit returning false
            // leaves Paste disabled.
            this._pasteToolStripMenuItem.Enabled
                =
                (SybeNixClipboardBase.IsOnClipboard<TestUnit>()
                    || SybeNixClipboardBase.IsOnClipboard<TestCase>())
                && lUserActionsController.CanPasteToTestUnit(Owner.Item);
            this._copyToolStripMenuItem.Enabled = lUserActionsController.CanCopyTestUnit(Owner.Item);
            this._cutToolStripMenuItem.Enabled = lUserActionsController.CanCutTestUnit(Owner.Item);
            this._deleteToolStripMenuItem.Enabled = lUserActionsController.CanDeleteTestUnit(Owner.Item);
            this._editTestUnitToolStripMenuItem.Enabled = lUserActionsController.CanEditTestUnit(Owner.Item);
            // Move states come from IsMoveUpEnabled and IsMoveDownEnabled rather than the
            // controller.
            this._moveUpToolStripMenuItem.Enabled = this.IsMoveUpEnabled;
            this._moveDownToolStripMenuItem.Enabled = this.IsMoveDownEnabled;
            this._importExportToolStripMenuItem.Enabled = lUserActionsController.CanImportExport(Owner.Item);

            // One flag drives both New test case and Create test cases from requirements; the
            // quick item has its own check.
            bool lCanNewTestCase = lUserActionsController.CanAddTestCase(Owner.Item);
            bool lCanNewTestCaseQuick = lUserActionsController.CanAddQuickTestCase(Owner.Item);

            // These two fields are null whenever CreateMenuItems skipped their items, unlike the
            // fields assigned through Enabled around them.
            this._newTestCaseQuickToolStripMenuItem.SetEnable(lCanNewTestCaseQuick);
            this._createTestCasesToolStripMenuItem.SetEnable(lCanNewTestCase);
            this._newTestCaseToolStripMenuItem.SetEnable(lCanNewTestCase);
            this._newTestSuitToolStripMenuItem.Enabled = lUserActionsController.CanAddTestUnit(Owner.Item);
        }

        /// <summary>
        /// Copy and cut differ only in the bool given to PutOnClipboard: true for copy, false for
        /// cut.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl()))
            {
                SybeNixClipboard.PutOnClipboard(Owner.Item, true);
            }
        }

        private void cutToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl()))
            {
                SybeNixClipboard.PutOnClipboard(Owner.Item, false);
            }
        }

        /// <summary>
        /// Three outcomes. With no test plan references on the unit or its children, DeleteItem
        /// runs with its default argument. With references and a project setting that permits it,
        /// the user must confirm first. With references and no permission, only an information box
        /// is shown.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (MainHost.Current.CurrentProject.TestUnitManager.HasElementOrChildrenTestPlanReferences(Owner.Item))
            {
                if (MainHost.Current.CurrentProject.Settings.CanDeletePoolElementsThatHaveTestPlanReferences)
                {
                    // The No button is the default and is relabelled Cancel, so pressing Enter
                    // does not delete.
                    MyMessageBoxInformation lMBIDelVariant
                        =
                        new MyMessageBoxInformation
                        {
                            Owner = GetSomeControl(),
                            Text = Resources.ConfirmDeleteVariant,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.YesNo,
                            Icon = MessageBoxIcon.Question,
                            DefaultButton = MessageBoxDefaultButton.Button2
                        }
                        .SetButtonText(DialogResult.Yes, Resources.SR_Delete)
                        .SetButtonText(DialogResult.No, Resources.SR_Cancel);

                    if (MyMessageBox.Show(lMBIDelVariant) == DialogResult.Yes)
                    {
                        // Called with false here, not with the default used when there are no
                        // references.
                        DeleteItem(false);
                    }
                }
                else
                {
                    // Nothing is deleted on this path; the message only tells the user why.
                    MyMessageBox.Show(
                        new MyMessageBoxInformation
                        {
                            Owner = GetSomeControl(),
                            Text = Resources.SR_TestUnitTreeContextMenuStrip_deleteToolStripMenuItemClick_Cannot,
                            Caption = AppVersionInfo.AppName,
                            Buttons = MessageBoxButtons.OK,
                            Icon = MessageBoxIcon.Information
                        }
                    );
                }
            }
            else
            {
                DeleteItem();
            }
        }

        /// <summary>
        /// Edits the unit under a project lock that covers the whole dialog, so it is released
        /// whether the user confirms or cancels.
        /// </summary>
        private void editTestUnitToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The holder is read back from the node's Tag; this assumes the Tag holds a
            // TestUnitTreeItemHolder, otherwise the cast throws.
            DevExpress.XtraTreeList.Nodes.TreeListNode lNode = Owner.ConnectedNode;
            TestUnitTreeItemHolder lItemHolder
                =
                (TestUnitTreeItemHolder)lNode.Tag;

            using (MainHost.Current.CurrentProject.LockManager.Lock(lItemHolder.Item))
            {
                using (TestUnitEditForm lForm
                    =
                    new TestUnitEditForm {TestUnit = lItemHolder.Item})
                {
                    // The title is captured before the dialog so a rename can be detected
                    // afterward.
                    string lOldText = lItemHolder.Item.Title;
                    if (lForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                    {
                        // Stored only on OK. The node text is refreshed only when the title
                        // changed, then the node is reselected and selection listeners are
                        // notified.
                        lItemHolder.Item.Store();
                        if (lItemHolder.Item.Title != lOldText)
                        {
                            lItemHolder.UpdateToNode();
                        }
                        Owner.TreeView.SelectOneNodeIntelligent(lNode);
                        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                    else
                    {
                        // Any result other than OK reloads the item instead of storing it, since
                        // the form was given lItemHolder.Item itself.
                        lItemHolder.Item.Reload();
                    }
                }
            }
        }

        /// <summary>
        /// After the tree view moves the node, the numbering is updated, because the position of
        /// the moved node and its neighbour has changed.
        /// </summary>
        private void moveDownToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl()))
            {
                Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Down);
                Owner.IntelligentUpdateNodeNumbering();
            }
        }

        private void moveUpToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl()))
            {
                Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Up);
                Owner.IntelligentUpdateNodeNumbering();
            }
        }

        /// <summary>
        /// Normal and quick creation share AddNewTestCase and differ only in the bool: false here,
        /// true for the quick item.
        /// </summary>
        private void newTestCaseToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.AddNewTestCase(false, Owner);
        }

        private void createTestCasesToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.CreateTestCasesFromReqChapters(Owner);
        }

        private void newTestCaseQuickToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.AddNewTestCase(true, Owner);
        }

        /// <summary>
        /// Passes the whole menu to EditHelper, not just Owner, unlike the test case creation
        /// handlers.
        /// </summary>
        private void newTestUnitToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.AddNewTestUnit(this);
        }

        private void pasteToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Pasting may add children under this unit, so numbering is updated after the paste.
            using (new WaitCursor(GetSomeControl()))
            {
                ClipboardHelper.PasteTestCaseOrTestUnitToTestUnit(this);
                Owner.IntelligentUpdateNodeNumbering();
            }
        }

        /// <summary>
        /// Static because it uses only MainHost, not this menu or its owner.
        /// </summary>
        private static void refreshAllToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        /// <summary>
        /// The wizard is initialized with this unit as its target. On OK the children are rebuilt,
        /// the node is collapsed and expanded again to redisplay them, and UpdateUI runs again.
        /// Cancel changes nothing.
        /// </summary>
        private void importTestCasesFromOtherProjectToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (NewImportTestCasesFromOtherProjectWizardForm lForm
                =
                new NewImportTestCasesFromOtherProjectWizardForm())
            {
                lForm.Initialize(Owner.Item);
                if (lForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Same flow after OK as the other-project import: rebuild the dynamic children, collapse
        /// and expand the node, then run UpdateUI again.
        /// </summary>
        private void importTestCasesFromExcelToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (ImportTestCasesFromExcelWizardForm lForm
                =
                new ImportTestCasesFromExcelWizardForm())
            {
                lForm.Initialize(Owner.Item);
                if (lForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Exporting adds no children, so on OK only UpdateUI runs and the tree is left as it is.
        /// </summary>
        private void exportTestCasesToExcelToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (ExportTestCasesWizardForm lForm
                =
                new ExportTestCasesWizardForm())
            {
                lForm.Initialize(Owner.Item);
                if (lForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Runs each time the submenu opens, so bug tracker visibility follows the current project
        /// and user, not the state when UpdateUI last ran.
        /// </summary>
        private void importExportToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
        {
            TestUnitUserActionsController lUserActionsController
                =
                new TestUnitUserActionsController(
                    MainHost.Current.CurrentProject,
                    MainHost.Current.CurrentUser);
            this._importTestCasesFromBugTrackerToolStripMenuItem.SetVisible(
                lUserActionsController.CanImportTestCasesFromBugTracker(Owner.Item));
            this._syncIssuesWithBugTrackerToolStripMenuItem.SetVisible(
                lUserActionsController.CanUpdateTestCasesFromBugTracker(Owner.Item));
        }

        /// <summary>
        /// Passes the whole menu to EditHelper, which picks the unit and the tree context from it.
        /// </summary>
        private void syncIssuesWithBugTrackerToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.DoSyncWorkItemsWithBugTracker(this);
        }

        /// <summary>
        /// Bug tracker issues imported as test cases land under this unit; the refresh after OK
        /// matches the Excel import.
        /// </summary>
        private void importTestCasesFromBugTrackerToolStripMenuItem_Click(object sender,
            DevExpress.XtraBars.ItemClickEventArgs e)
        {
            using (var lForm
                =
                new ImportIssuesAsTestCasesFromBugTrackerWizardForm())
            {
                lForm.Initialize(Owner.Item);
                if (lForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    Owner.PopulateChildNodesWithDynamicPlaceholder();
                    Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);
                    Owner.ConnectedNode.Expanded = false;
                    Owner.ConnectedNode.Expanded = true;
                    UpdateUI();
                }
            }
        }
    }
}
