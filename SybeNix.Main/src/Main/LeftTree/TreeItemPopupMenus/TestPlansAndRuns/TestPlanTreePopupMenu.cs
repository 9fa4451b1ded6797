/*
 * Builds the right-click menu for a test plan node in the left tree and carries out its actions.
 * CreateMenuItems creates the DevExpress bar items and stores most of them in private fields
 * through out parameters, each click handler works on Owner (the test plan holder) and its
 * connected tree node, and UpdateUI enables, disables or hides items according to
 * TestPlanUserActionsController. Handlers that reshape the tree call UpdateUI afterwards so the
 * menu reflects the new state. UpdateUI reads the item fields, so it relies on CreateMenuItems
 * having filled them first.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
using ExtendedControlsLibrary.Specialized.MessageBox;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using VelbeLio;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.BugTracker.ImportOfCommentsIntoTestRuns;
using SybeNix.Main.Clipboard;
using SybeNix.Main.Helper;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Properties;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.TestPlan;
using SybeNix.Main.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;
using ExtendedControl = SybeNix.Main.Helper.ExtendedControl;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    /// <summary>
    /// Owned by <see cref="TestPlanTreeItemHolder"/>.
    /// </summary>
    public class TestPlanTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        /// <summary>
        /// Menu items assigned through the out parameters in CreateMenuItems; they stay null until
        /// that method has run.
        /// </summary>
        private BarButtonItem _addTestUnitsAndTestCasesToolStripMenuItem;
        private BarButtonItem _archiveToolStripMenuItem;
        private BarButtonItem _copyAsNewToolStripMenuItem;
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editTestPlanToolStripMenuItem;
        private BarSubItem _moreToolStripMenuItem;
        private BarButtonItem _syncCommentsFromBugTrackerToolStripMenuItem;
        private BarButtonItem _showLastCommentSyncResultFromBugTrackerToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;
        private BarButtonItem _startNewTestRunToolStripMenuItem;
        private BarButtonItem _retestToolStripMenuItem;

        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            DeleteItem();
        }

        /// <summary>
        /// Edits the test plan in a modal form while holding the project lock on the item, which is
        /// released when the using block ends, after the dialog closes.
        /// </summary>
        private void editTestPlanToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            var node = Owner.ConnectedNode;
            var treeControl = Owner.TreeView;
            // The holder is read from the node's Tag rather than from the Owner property.
            var owner = (TestPlanTreeItemHolder)node.Tag;

            using (MainHost.Current.CurrentProject.LockManager.Lock(owner.Item))
            {
                using (var aForm = new TestPlanEditForm() { TestPlan = owner.Item })
                {
                    // The name is captured before the dialog so a rename can be detected once the
                    // form has changed the item.
                    var NameBefore = owner.Item.Name;

                    // The form edits owner.Item directly, so OK persists the changes with Store
                    // and any other result reloads the item to drop them.
                    if (aForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                    {
                        owner.Item.Store();

                        // The node text is refreshed and the parent's children are re-sorted only
                        // when the name changed; other edits leave the node's place alone.
                        if (owner.Item.Name != NameBefore)
                        {
                            owner.UpdateToNode(AsynchronousMode.AsyncForEverybody);
                            owner.Parent.SortChildren();
                        }

                        // The node is reselected and the main tree is told of the selection change
                        // so views that depend on the selection pick up the edited plan.
                        treeControl.SelectOneNodeIntelligent(node);
                        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                    else
                    {
                        owner.Item.Reload();
                    }
                }
            }
        }

        private void startNewTestRunToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.DoStartNewTestRun(Owner);
        }

        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Copy calls PutOnClipboard with its default argument, while Cut passes false; that
            // flag is the only difference between the two handlers.
            Owner.Item.PutOnClipboard();
        }

        private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // The node is moved first and the numbering is refreshed afterwards, so the numbers
            // follow the new order; the same holds for moving up.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.AsyncForEverybody);
        }

        private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, ExtendedControl.MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering(AsynchronousMode.AsyncForEverybody);
        }

        private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.Item.PutOnClipboard(false);
        }

        private void addTestUnitsAndTestCasesToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            EditHelper.AddTestCasesToTestPlan(Owner);
        }

        private void archiveToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // A plan that is already in the archive is refused with a warning and the wizard is
            // never shown.
            if (new TestPlanController(Owner.Item.Project).IsInArchive(Owner.Item))
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = GetSomeControl(),
                    Text = Resources.SR_CannotArchiveAgain,
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning,
                });
                return;
            }

            using (var aForm = new ArchiveTestContainerOrTestPlanWizardForm())
            {
                // The wizard is initialized with the plan before it is shown.
                aForm.Initialize(Owner.Item);

                if (aForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    using (new WaitCursor(GetSomeControl()))
                    {
                        // The parent node is selected before the plan's node is removed, so the
                        // selection never points at a node that is gone.
                        var currentNode = Owner.ConnectedNode;
                        var root = currentNode.ParentNode;

                        root.TreeList.Selection.Clear();
                        root.Selected = true;


                        // Remove from its current folders
                        currentNode.RemoveNode(root.TreeList);

                        // The chosen archive is located in the tree and the first node of the
                        // returned list is taken.
                        var select = ((CoreMainTreeControlNew)root.TreeList).SelectOneObjectIntelligent(aForm.Archive)[0];
                        select.Expanded = false; // collapse to get rid of the child nodes
                        // Collapsing and clearing the archive node, then adding a dummy child,
                        // makes its children load again on the next expand, so the moved plan
                        // shows up there.
                        select.Nodes.Clear();

                        // Reload only if we expand
                        ((CoreMainTreeControlNew)select.TreeList).CheckAddDummyNode(select);
                        var selectHolder = (TreeItemHolderBase)select.Tag;

                        // Expanding the node triggers that reload; the plan is then selected,
                        // searching only below the archive node passed in the list.
                        selectHolder.ConnectedNode.Expanded = true;

                        ((CoreMainTreeControlNew)root.TreeList).SelectOneObjectIntelligent(Owner.Item, new MyTreeListNodeList(root.TreeList) { selectHolder.ConnectedNode });

                        UpdateUI();
                    }
                }
            }
        }

        private void copyAsNewToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (var aForm = new CopyNewTestContainerOrTestPlanWizardForm() { ElementToCopy = Owner.Item })
            {
                if (aForm.ShowDialog(MainHost.Current.MainForm) == DialogResult.OK)
                {
                    using (new WaitCursor(GetSomeControl()))
                    {
                        // When the copy's parent cannot be found in the tree (null or empty list),
                        // the first root node is used as the target.
                        var list = ((CoreMainTreeControlNew)Owner.TreeView).SelectOneObjectIntelligent(aForm.ParentItem);
                        var targetHolder = (TreeItemHolderBase)(list == null || list.Count == 0
                                                                    ? Owner.TreeView.Nodes[0]
                                                                    :
                                                                        list[0]).Tag;

                        // Placeholders are set up and the node is collapsed and then expanded, so
                        // the expansion reloads its children and the new copy appears.
                        targetHolder.PopulateChildNodesWithDynamicPlaceholder();
                        targetHolder.ConnectedNode.Expanded = false;
                        targetHolder.ConnectedNode.Expanded = true;

                        UpdateUI();
                    }
                }
            }
        }

        private void syncCommentsFromBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // After the comment sync the menu is refreshed, since the plan's bug tracker state may
            // have changed.
            BugTrackerEditHelper.SyncCommentsFromBugTracker(Owner.TreeView, Owner.Item);
            UpdateUI();
        }

        private void showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            BugTrackerEditHelper.ShowLastCommentSyncResultFromBugTracker(Owner.TreeView, Owner.Item);
            UpdateUI();
        }

        public TestPlanTreePopupMenu(BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        /// <summary>
        /// Narrows the base Owner to the test plan holder; the cast throws if the constructor
        /// received a different holder type.
        /// </summary>
        private TestPlanTreeItemHolder Owner
        {
            get { return (TestPlanTreeItemHolder)base.Owner; }
        }

        /// <summary>
        /// Hands the reporting submenu created in CreateMenuItems to the base class.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem { get { return _reportingToolStripMenuItem; } }

        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo
        {
            get
            {
                // Passes the base a factory that builds the test plan reporting information for
                // this menu.
                return CheckGetReportInfo(() => new ReportingTestPlanTreeItemPopupMenusInformation(this));
            }
        }


        /// <summary>
        /// Public access to selected items; each returns null until CreateMenuItems has run.
        /// </summary>
        public BarButtonItem editTestPlanToolStripMenuItem { get { return _editTestPlanToolStripMenuItem; } }
        public BarButtonItem startNewTestRunToolStripMenuItem { get { return _startNewTestRunToolStripMenuItem; } }
        public BarButtonItem copyToolStripMenuItem { get { return _copyToolStripMenuItem; } }
        public BarButtonItem cutToolStripMenuItem { get { return _cutToolStripMenuItem; } }
        public BarButtonItem deleteToolStripMenuItem { get { return _deleteToolStripMenuItem; } }

        /// <summary>
        /// Items appear in the order they are added, and BeginGroup = true starts a new separated
        /// group before that item.
        /// </summary>
        protected override void CreateMenuItems()
        {
            AddItem(CreateVectorButton(PopupMenuResources.SR_Edit, ModernActionIcons.Vector("edit"), editTestPlanToolStripMenuItem_Click, out _editTestPlanToolStripMenuItem));
            AddItem(CreateVectorButton(PopupMenuResources.SR_AddTestCases, ModernActionIcons.Vector("add"), addTestUnitsAndTestCasesToolStripMenuItem_Click, out _addTestUnitsAndTestCasesToolStripMenuItem)).BeginGroup = true;

            AddItem(CreateVectorButton(PopupMenuResources.SR_StartTestRun, ModernActionIcons.Vector("media_play"), startNewTestRunToolStripMenuItem_Click, out _startNewTestRunToolStripMenuItem));
            // Retest borrows its caption from RetestSelectionForm and calls DoRetest with a null
            // TestRun, cast so the intended overload is chosen.
            AddItem(CreateVectorButton(SybeNix.Main.TestPlansAndRuns.TestRuns.RetestSelectionForm.TextFor("Title"), ModernActionIcons.Vector("refresh"), ((_, _) => EditHelper.DoRetest(Owner, (TestRun)null)), out _retestToolStripMenuItem));

            AddItem(CreateButton(PopupMenuResources.SR_Cut, null, cutToolStripMenuItem_Click, out _cutToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(PopupMenuResources.SR_Copy, null, copyToolStripMenuItem_Click, out _copyToolStripMenuItem));
            AddItem(CreateButton(PopupMenuResources.SR_Delete, null, deleteToolStripMenuItem_Click, out _deleteToolStripMenuItem));

            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveUp, ModernActionIcons.Vector("arrow_up"), moveUpToolStripMenuItem_Click, out _moveUpToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(PopupMenuResources.SR_MoveDown, ModernActionIcons.Vector("arrow_down"), moveDownToolStripMenuItem_Click, out _moveDownToolStripMenuItem));

            AddItem(CreateVectorSubItem(PopupMenuResources.SR_Reporting, ModernActionIcons.Vector("chart_column"), null, out _reportingToolStripMenuItem)).BeginGroup = true;
            // Refresh All is not kept in a field (discard), so UpdateUI never changes it and it
            // stays enabled.
            AddItem(CreateVectorButton(PopupMenuResources.SR_RefreshAll, ModernActionIcons.Vector("refresh"), refreshAllToolStripMenuItem_Click, out var _)).BeginGroup = true;

            // Copy as new, Archive and the two bug tracker commands go into the More submenu
            // instead of the top level.
            AddItem(CreateSubItem(PopupMenuResources.SR_More, null, null, out _moreToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_CopyAsNewTestPlan, null, copyAsNewToolStripMenuItem_Click, out _copyAsNewToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_Archive, ModernActionIcons.Vector("cabinet"), archiveToolStripMenuItem_Click, out _archiveToolStripMenuItem));
            _moreToolStripMenuItem.AddItem(CreateVectorButton(PopupMenuResources.SR_SyncCommentsFromBugTracker, ModernActionIcons.Vector("mail_bug"), syncCommentsFromBugTrackerToolStripMenuItem_Click, out _syncCommentsFromBugTrackerToolStripMenuItem)).BeginGroup = true;
            _moreToolStripMenuItem.AddItem(CreateButton(PopupMenuResources.SR_ShowLastCommentSyncResultFromBugTracker, null, showLastCommentSyncResultFromBugTrackerToolStripMenuItem_Click, out _showLastCommentSyncResultFromBugTrackerToolStripMenuItem));
        }


        /// <summary>
        /// Runs after the base update and recomputes each permission-driven item from a fresh
        /// controller for the current project and user.
        /// </summary>
        internal override void UpdateUI()
        {
            base.UpdateUI();

            var userActions = new TestPlanUserActionsController(MainHost.Current.CurrentProject, MainHost.Current.CurrentUser);

            _startNewTestRunToolStripMenuItem.Enabled = userActions.CanStartNewTestRunOnTestPlan(Owner.Item);
            // Retest has no check of its own; it is enabled exactly when starting a new test run
            // is allowed.
            _retestToolStripMenuItem.Enabled = _startNewTestRunToolStripMenuItem.Enabled;
            _addTestUnitsAndTestCasesToolStripMenuItem.Enabled = userActions.CanAddTestUnitsAndTestCasesToTestPlan(Owner.Item);
            _deleteToolStripMenuItem.Enabled = userActions.CanDeleteTestPlan(Owner.Item);
            _copyToolStripMenuItem.Enabled = userActions.CanCopyTestPlan(Owner.Item);
            _cutToolStripMenuItem.Enabled = userActions.CanCutTestPlan(Owner.Item);
            _editTestPlanToolStripMenuItem.Enabled = userActions.CanEditTestPlan(Owner.Item);

            _archiveToolStripMenuItem.Enabled = userActions.CanArchiveTestPlan(Owner.Item);
            _copyAsNewToolStripMenuItem.Enabled = userActions.CanCopyAsNewTestPlan(Owner.Item);

            // Move up and down take their state from the base class properties rather than from
            // the user action controller.
            _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
            _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;

            // The bug tracker items are hidden instead of disabled when the action is not allowed.
            _showLastCommentSyncResultFromBugTrackerToolStripMenuItem.SetVisible(userActions.CanShowLastCommentImportResultsFromBugTracker(Owner.Item));
            _syncCommentsFromBugTrackerToolStripMenuItem.SetVisible(userActions.CanImportCommentsFromBugTracker(Owner.Item));
        }
    }
}
