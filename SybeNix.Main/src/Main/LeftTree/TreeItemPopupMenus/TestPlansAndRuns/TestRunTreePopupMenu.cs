/*
 * Builds and maintains the right-click menu for a test run node in the left tree. CreateMenuItems
 * creates the buttons and submenus and keeps each one in a field through an out parameter.
 * UpdateUI then enables, disables or hides those fields for the current test run, using
 * user-action controllers built for the current project and user. CreateMenuItems must therefore
 * have run before UpdateUI, which uses the fields without null checks except for the reopen item.
 * Click handlers act on the test run behind Owner; edit, finish and reopen hold a lock from the
 * project's lock manager while they change and store it, then refresh the node.
 */
namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    public class TestRunTreePopupMenu
        : TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// Created in AddAutomationImportAction rather than directly in CreateMenuItems; UpdateUI
        /// shows it only when the project's ShowWindowsWebLinks setting is on.
        /// </summary>
        private DevExpress.XtraBars.BarButtonItem _automationImportMenuItem;
        private DevExpress.XtraBars.BarButtonItem _cloneToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _retestToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _continueToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _deleteToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _editTestRunToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _finishToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _reopenToolStripMenuItem;
        /// <summary>
        /// Submenu that holds the copy, bug-tracker comment sync, last sync result and attachment
        /// export items.
        /// </summary>
        private DevExpress.XtraBars.BarSubItem _moreToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _syncCommentsFromBugTrackerToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _showLastCommentSyncResultFromBugTrackerToolStripMenuItem;
        private DevExpress.XtraBars.BarButtonItem _exportAttachmentsToolStripMenuItem;
        /// <summary>
        /// Created without a click handler; it is handed to the base class through
        /// ExtendedReportingMenuItem.
        /// </summary>
        private DevExpress.XtraBars.BarSubItem _reportingToolStripMenuItem;

        /// <summary>
        /// The selected node is captured before the dialog opens so the same node can be selected
        /// again afterwards. The lock is held for the whole time the dialog is open.
        /// </summary>
        private void editTestRunToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            DevExpress.XtraTreeList.Nodes.TreeListNode selected = Owner.ConnectedNode;
            var thref = Owner;
            var testRun = thref.Item;
            using (SybeNix.Main.AppHost.MainHost.Current.CurrentProject.LockManager.Lock(testRun))
            {
                // The form is given the same object the tree item holds, so its edits land on that
                // object directly; the cancel path below reloads it instead of storing it.
                using var form = new SybeNix.Main.TestPlansAndRuns.TestRuns.TestRunEditForm
                {
                    TestRun = thref.Item
                };
                // The title is captured so that, after OK, the node text and the sibling order are
                // only refreshed when the title actually changed.
                var originalTitle = thref.Item.TitleIntelligent;
                if (form.ShowDialog(SybeNix.Main.AppHost.MainHost.Current.MainForm) == System.Windows.Forms.DialogResult.OK)
                {
                    thref.Item.Store();
                    if (thref.Item.TitleIntelligent != originalTitle)
                    {
                        thref.UpdateToNode();
                        // Re-sorting the parent's children keeps the renamed run at the position
                        // its new title calls for.
                        thref.Parent.SortChildren();
                    }
                    Owner.TreeView.SelectOneNodeIntelligent(selected);
                    // Selection is restored first and then announced, so views that listen for
                    // selection changes read the edited run.
                    SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                }
                else
                {
                    thref.Item.Reload();
                }
            }
        }

        private void refreshAllToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        private void syncCommentsFromBugTrackerToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns.BugTrackerEditHelper.SyncCommentsFromBugTracker(Owner.TreeView, Owner.Item);
            // UpdateUI runs again after the action, so the enabled and visible state of the items
            // reflects the test run as it is now.
            this.UpdateUI();
        }
        private void showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns.BugTrackerEditHelper.ShowLastCommentSyncResultFromBugTracker(Owner.TreeView, Owner.Item);
            this.UpdateUI();
        }
        private void exportAttachmentsToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            SybeNix.Main.TestPlansAndRuns.TestRuns.AttachmentsExport.TestRunAttachmentsExportUIController.ExportTestRunTestResultAttachments(Owner.TreeView, Owner.Item);
            this.UpdateUI();
        }

        private void deleteToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // The parent holder is taken before DeleteItem, because it is still needed afterwards
            // to decide whether it should also leave the tree.
            var owner = Owner.Parent;
            DeleteItem();

            // remove from tree if there are no more children
            if (owner.ConnectedNode.Nodes.Count <= 0)
                owner.RemoveOnly();
        }

        private void continueToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            var testRun = Owner.Item;
            // A run with zero planned test cases is rejected with a warning box raised as a
            // MessageBoxException, and no form is opened.
            if (testRun.GetAllPlannedTestCases().Count <= 0)
            {
                throw new SybeNix.Main.ErrorHandling.MessageBoxException(GetSomeControl(),
                    SybeNix.Main.Properties.Resources.PerformTestsWizardForm_PerformTests_The_test_run_contains_no_test_cases_,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }

            // When no variant has been performed yet, the first planned variant is used; otherwise
            // the one after the last performed variant is used, through GetNextWithWrap.
            var toBePtc = testRun.LastPerformedPlannedTestCaseVariant;
            if (SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(toBePtc))
                toBePtc = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunManager.GetFirstPlannedTestCaseVariant(testRun);
            else
                toBePtc = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCaseVariantController.GetNextWithWrap(toBePtc);

            // If no variant could be found by either route, a warning is raised and testing does
            // not start.
            if (toBePtc == null)
            {
                throw new SybeNix.Main.ErrorHandling.MessageBoxException(GetSomeControl(), SybeNix.Main.Properties.Resources.TestRunTreeContextMenuStrip_continueToolStripMenuItem_Click_No_test_case_to_test_can_be_determined_, System.Windows.Forms.MessageBoxIcon.Warning);
            }

            var nonModalForm = new SybeNix.Main.Helper.Base.DefaultNonModalShowInput();
            // The closing handler refreshes the run's node and its children, then selects that
            // node again. A selection change is only announced when the node that was first
            // selected before reselecting still reports Selected.
            nonModalForm.FormClosing += (_, _) =>
            {
                SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.RefreshNodeAndChildren(Owner.ConnectedNode);
                var selected = Owner.TreeView.SelectedNodes;
                var firstOrDefault = selected.Count <= 0 ? null : selected[0];
                Owner.TreeView.SelectOneNodeIntelligent(Owner.ConnectedNode);
                if (firstOrDefault != null && firstOrDefault.Selected)
                    SybeNix.Main.AppHost.MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
            };

            // The closing handler is attached before the form is handed over, so it is already in
            // place whenever the form closes.
            SybeNix.Main.TestPlansAndRuns.TestRuns.TestRunHelper.PerformTests(nonModalForm, testRun, Owner.TestRunHolder);
        }

        private void finishToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Confirmation dialog: the second button (No, relabelled Cancel) is the default, so
            // pressing Enter does not finish the run; Yes is relabelled Finish.
            if (ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
            {
                Owner = System.Windows.Forms.Form.ActiveForm,
                Text = SybeNix.Main.Properties.Resources.SR_TestRunTreeContextMenuStrip_finishToolStripMenuItemClick_SelectedTestRun,
                Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
                Icon = System.Windows.Forms.MessageBoxIcon.Question,
                DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button2,
            }.SetButtonText(System.Windows.Forms.DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Finish).SetButtonText(System.Windows.Forms.DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel)) == System.Windows.Forms.DialogResult.Yes)
            {
                var thref = Owner;
                var testRun = thref.Item;
                using (SybeNix.Main.AppHost.MainHost.Current.CurrentProject.LockManager.Lock(testRun))
                {
                    // State, finish time in local clock time, storing and the node update all
                    // happen while the lock is held.
                    testRun.State = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunState.Finished;
                    testRun.DateFinished = System.DateTime.Now;
                    testRun.Store();
                    thref.UpdateToNode();
                }
            }
        }

        private void reopenToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Same confirmation pattern as finishing, with Yes relabelled Reopen and No as the
            // default.
            if (ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBox.Show(new ExtendedControlsLibrary.Specialized.MessageBox.MyMessageBoxInformation
            {
                Owner = System.Windows.Forms.Form.ActiveForm,
                Text = SybeNix.Main.Properties.Resources.SR_TestRunTreeContextMenuStrip_reopenToolStripMenuItemClick_SelectedTestRun,
                Caption = SybeNix.AppVersion.AppVersionInfo.AppName,
                Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
                Icon = System.Windows.Forms.MessageBoxIcon.Question,
                DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button2,
            }.SetButtonText(System.Windows.Forms.DialogResult.Yes, SybeNix.Main.Properties.Resources.SR_Reopen).SetButtonText(System.Windows.Forms.DialogResult.No, SybeNix.Main.Properties.Resources.SR_Cancel)) == System.Windows.Forms.DialogResult.Yes)
            {
                var thref = Owner;
                var testRun = thref.Item;
                using (SybeNix.Main.AppHost.MainHost.Current.CurrentProject.LockManager.Lock(testRun))
                {
                    // Only the state is set back to Open; DateFinished is left at its previous
                    // value.
                    testRun.State = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunState.Open;
                    testRun.Store();
                    thref.UpdateToNode();
                }
            }
        }

        private void cloneToolStripMenuItem_Click(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            EditHelper.DoCloneTestRun(Owner);
        }

        /// <summary>
        /// Adds the button that opens the automation imports web page for this run. Its text comes
        /// from the AutomationTexts resources. The run ID is formatted with the invariant culture,
        /// so an ID of 42 gives the path project/automation-imports?testRunId=42 whatever the
        /// user's locale is.
        /// </summary>
        private void AddAutomationImportAction()
        {
            this.AddItem(this.CreateVectorButton(
                AutomationTexts.GetString("Open"),
                ModernActionIcons.Vector("link"),
                (_, _) => SybeNix.Main.WebAccess.WebAccessOpenFromWindowsUiController.CheckOpen("project/automation-imports?testRunId=" + Owner.Item.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                out _automationImportMenuItem));
        }

        public TestRunTreePopupMenu(DevExpress.XtraBars.BarManager manager, SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        /// <summary>
        /// Hides the base Owner and casts it to the test-run holder type; the explicit cast throws
        /// InvalidCastException if the base owner is any other holder type.
        /// </summary>
        private SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.TestRunTreeItemHolder Owner
        {
            get { return (SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns.TestRunTreeItemHolder)base.Owner; }
        }

        protected override DevExpress.XtraBars.BarSubItem ExtendedReportingMenuItem
        {
            get { return _reportingToolStripMenuItem; }
        }

        /// <summary>
        /// Passes CheckGetReportInfo a factory that builds the test-run reporting information for
        /// this menu.
        /// </summary>
        protected override SybeNix.Main.Reporting.TreeItemPopupMenusInformation.ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                return CheckGetReportInfo(() => new SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestRun.ReportingTestRunTreeItemPopupMenusInformation(this));
            }
        }

        /// <summary>
        /// Public accessors for the menu items; each returns null until CreateMenuItems has
        /// assigned its field.
        /// </summary>
        public DevExpress.XtraBars.BarButtonItem editTestRunToolStripMenuItem
        {
            get { return _editTestRunToolStripMenuItem; }
        }
        public DevExpress.XtraBars.BarButtonItem deleteToolStripMenuItem
        {
            get { return _deleteToolStripMenuItem; }
        }
        public DevExpress.XtraBars.BarButtonItem finishToolStripMenuItem
        {
            get { return _finishToolStripMenuItem; }
        }
        public DevExpress.XtraBars.BarButtonItem reopenToolStripMenuItem
        {
            get { return _reopenToolStripMenuItem; }
        }

        public DevExpress.XtraBars.BarButtonItem continueToolStripMenuItem
        {
            get { return _continueToolStripMenuItem; }
        }

        /// <summary>
        /// The order of the AddItem calls is the order of the menu. BeginGroup draws a separator
        /// before an item: before continue, delete, reporting and refresh, and inside More before
        /// sync and export.
        /// </summary>
        protected override void CreateMenuItems()
        {
            this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), editTestRunToolStripMenuItem_Click, out _editTestRunToolStripMenuItem));
            this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_ContinueTestRun, ModernActionIcons.Vector("media_step_forward"), continueToolStripMenuItem_Click, out _continueToolStripMenuItem)).BeginGroup = true;
            // Retest has no named handler; its lambda passes Owner to EditHelper.DoRetest.
            // UpdateUI enables it based on the test plan rather than on the run itself.
            this.AddItem(this.CreateVectorButton(SybeNix.Main.TestPlansAndRuns.TestRuns.RetestSelectionForm.TextFor("Title"), ModernActionIcons.Vector("refresh"), (_, _) => EditHelper.DoRetest(Owner), out _retestToolStripMenuItem));
            AddAutomationImportAction();
            this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_FinishTestRun, ModernActionIcons.Vector("navigate_check"), finishToolStripMenuItem_Click, out _finishToolStripMenuItem));
            this.AddItem(this.CreateButton(PopupMenuResources.SR_ReopenTestRun, null, reopenToolStripMenuItem_Click, out _reopenToolStripMenuItem));
            this.AddItem(this.CreateButton(PopupMenuResources.SR_Delete, null, deleteToolStripMenuItem_Click, out _deleteToolStripMenuItem)).BeginGroup = true;

            // Reporting
            this.AddItem(this.CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;

            // Refresh
            this.AddItem(this.CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;

            // The More submenu is added first and then filled with items, each of which is also
            // stored in its own field.
            this.AddItem(this.CreateSubItem(PopupMenuResources.SR_More, null, null, out _moreToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(this.CreateButton(PopupMenuResources.SR_CopyAsNewTestRun, null, cloneToolStripMenuItem_Click, out _cloneToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(this.CreateVectorButton(PopupMenuResources.SR_SyncCommentsFromBugTracker, ModernActionIcons.Vector("mail_bug"), syncCommentsFromBugTrackerToolStripMenuItem_Click, out _syncCommentsFromBugTrackerToolStripMenuItem)).BeginGroup = true;
            _moreToolStripMenuItem.AddItem(this.CreateButton(PopupMenuResources.SR_ShowLastCommentSyncResultFromBugTracker, null, showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click, out _showLastCommentSyncResultFromBugTrackerToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(this.CreateVectorButton(PopupMenuResources.SR_ExportAttachments, ModernActionIcons.Vector("document_attachment"), exportAttachmentsToolStripMenuItem_Click, out _exportAttachmentsToolStripMenuItem)).BeginGroup = true;
        }

        /// <summary>
        /// The base state is applied first. A single TestRunUserActionsController then answers most
        /// of the per-item checks for the current project and user.
        /// </summary>
        internal override void UpdateUI()
        {
            base.UpdateUI();
            var manager = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunUserActionsController(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, SybeNix.Main.AppHost.MainHost.Current.CurrentUser);

            _continueToolStripMenuItem.Enabled = manager.CanContinueTestRun(Owner.Item);
            // Visibility depends on a project setting, while the enabled state depends on whether
            // the user may view this run. Both are checked on every update.
            _automationImportMenuItem.Visibility = Owner.Item.Project.Settings.ShowWindowsWebLinks ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
            _automationImportMenuItem.Enabled = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers.TestRunTreeController(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, SybeNix.Main.AppHost.MainHost.Current.CurrentUser).CanViewTestRun(Owner.Item);
            _finishToolStripMenuItem.Enabled = manager.CanFinishTestRun(Owner.Item);
            // The reopen item is enabled and visible only together; when a run cannot be reopened,
            // the item is hidden rather than greyed out.
            if (_reopenToolStripMenuItem != null)
            {
                bool visible = manager.CanReopenTestRun(Owner.Item);
                _reopenToolStripMenuItem.Enabled = visible;
                _reopenToolStripMenuItem.SetVisible(visible);
            }
            _deleteToolStripMenuItem.Enabled = manager.CanDeleteTestRun(Owner.Item);
            _editTestRunToolStripMenuItem.Enabled = manager.CanEditTestRun(Owner.Item);
            _cloneToolStripMenuItem.Enabled = manager.CanCloneTestRun(Owner.Item);
            // Retest uses the test plan controller and asks whether a new run may be started on
            // this run's test plan.
            _retestToolStripMenuItem.Enabled = new SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlanUserActionsController(SybeNix.Main.AppHost.MainHost.Current.CurrentProject, SybeNix.Main.AppHost.MainHost.Current.CurrentUser).CanStartNewTestRunOnTestPlan(Owner.Item.TestPlan);
            // These three items under More are hidden rather than disabled when the action is not
            // allowed.
            _showLastCommentSyncResultFromBugTrackerToolStripMenuItem.SetVisible(manager.CanShowLastCommentImportResultsFromBugTracker(Owner.Item));
            _exportAttachmentsToolStripMenuItem.SetVisible(manager.CanExportAttachments(Owner.Item));
            _syncCommentsFromBugTrackerToolStripMenuItem.SetVisible(manager.CanImportCommentsFromBugTracker(Owner.Item));
        }

        /// <summary>
        /// One static ResourceManager is shared by all instances. It reads the automation import
        /// strings from this class's assembly under the given base name.
        /// </summary>
        private static readonly System.Resources.ResourceManager AutomationTexts = new("SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns.AutomationImportResources", typeof(TestRunTreePopupMenu).Assembly);
    }
}
