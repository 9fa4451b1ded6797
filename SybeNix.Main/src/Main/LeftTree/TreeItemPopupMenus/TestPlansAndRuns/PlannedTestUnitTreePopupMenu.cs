/*
 * Builds the right-click menu for a planned test unit node in the left tree and carries out its
 * commands. These are edit under a lock, continue the test run, add test units and cases in a
 * background worker, cut, copy, paste, delete, move up or down, reporting and refresh all.
 * CreateMenuItems creates the buttons and keeps them in fields. UpdateUI then enables each one
 * through a PlannedTestUnitUserActionsController built for the current project and user, and
 * narrows paste by what is on the clipboard. Every handler works through Owner, which gives the
 * tree holder, its Item and its ConnectedNode. A separate static SortHelper sorts test containers
 * or test plans by name and stores new consecutive OrderPosition values.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using SybeNix.Main.Helper;
using SybeNix.Main.AppHost;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Main.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic;
using DevExpress.XtraTreeList.Nodes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using System.Windows.Forms;

using VelbeLio;

using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedControl;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Helper.Progress;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation.TestPlansAndRuns.PlannedTestUnit;
using SybeNix.Main.Reporting.TreeItemPopupMenusInformation;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Main.TestUnitsAndCases.TestUnits;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Menu for one planned test unit node; every handler assumes the owner passed to the
    /// constructor is a PlannedTestUnitTreeItemHolder.
    /// </summary>
    public class PlannedTestUnitTreePopupMenu : TreeItemHolderBasePopupMenu
    {
        #region Event Handler

        #region eventTreeItemMenu

        /// <summary>
        /// Refreshes the whole main tree, not only this node or its children.
        /// </summary>
        private void refreshAllToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            AppHost.MainHost.Current.MainForm.MainTree.RefreshAll();
        }

        /// <summary>
        /// Remembers the connected node before the dialog opens, so the same node can be selected
        /// again after the item is stored and redrawn.
        /// </summary>
        private void editPlannedTestUnitToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            TreeListNode previousNode = Owner.ConnectedNode;
            var ti = Owner;

            // The lock on the item is held for the whole dialog, including Store or Reload, and is
            // released when this using block is disposed.
            using (AppHost.MainHost.Current.CurrentProject.LockManager.Lock(ti.Item))
            {
                var f = new PlannedTestUnitEditForm
                {
                    PlannedTestUnit = ti.Item
                };

                // The form opens read-only unless the item is in a template context and its test
                // plan has no test runs. For example, a unit in a plan that already has one test
                // run can only be viewed, even though the menu item is enabled.
                f.IsReadOnly = !Owner.Item.IsTemplateContext || Owner.Item.TestPlan.HasTestRuns;

                using (f)
                {
                    if (f.ShowDialog(AppHost.MainHost.Current.MainForm) == DialogResult.OK)
                    {
                        // OK stores the edited item, then copies the changed data into the tree
                        // node before the node is selected again.
                        ti.Item.Store();

                        ti.UpdateToNode();

                        // knoten wieder anzeigen
                        Owner.TreeView.SelectOneNodeIntelligent(previousNode);
                        // Raises selection-changed so that views bound to the selected node show
                        // the stored values.
                        AppHost.MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                    else
                    {
                        // On cancel the item is reloaded, because the form was given the same
                        // object that the tree holds.
                        ti.Item.Reload();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses test units and cases in a modal dialog, fills the planned unit with them in a
        /// background worker, reports the outcome, then rebuilds this node's children.
        /// </summary>
        private void addTestUnitsAndCasesToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            PlannedTestUnit plannedTestUnit = Owner.Item;

            ITree<TestUnitOrCaseOrVariantHolder> selectedItems;
            TestCaseVariantValueCollectionCollection selectedVariantValues;
            DialogResult r;
            // The selection and variant values are copied into locals before the form is disposed,
            // because the worker uses them after the dialog has closed.
            using (var f = new TestUnitSelectionForm())
            {
                // ReSharper disable once RedundantPropertyDefaultValue
                f.DisplayTestCases = true;
                // Test case variants are not shown as tree entries, but the variant tab is shown,
                // and its choices are read separately from SelectedVariantValues.
                f.DisplayTestCaseVariants = false;
                f.DisplayTestCaseVariantsTab = true;

                r = f.ShowDialog(AppHost.MainHost.Current.MainForm);
                if (r == DialogResult.OK)
                {
                    selectedItems = f.SelectedItems;
                    selectedVariantValues = f.SelectedVariantValues;
                }
                else
                {
                    selectedItems = null;
                    selectedVariantValues = null;
                }
            }
            if (r == DialogResult.OK)
            {
                // The worker sets result through the closure. If the worker never assigns it,
                // result stays null and ShowLibraryAddResult shows nothing.
                FillTestRunWithTestUnitsAndTestCasesResult result = null;
                var bwp = new BackgroundWorkerLongProgressGuiParameters
                {
                    Worker = (_, _) =>
                    {
                        result = PlannedTestUnitCloneController.FillWithTestUnitsAndTestCases(
                            plannedTestUnit, selectedItems, selectedVariantValues);
                    },
                    Text = SybeNix.Main.Properties.Resources.SR_TestTemplateTreeContextMenuStrip_addTestUnitsAndTestCasesToolStripMenuItemClick_Cases,
                    CancellationMode = ProgressCancellationMode.NotCancelable
                };

                // The empty using block only creates and disposes the progress window. The lines
                // after it read result, so they depend on the worker having finished by the time
                // the block ends.
                using (new BackgroundWorkerLongProgressGui(bwp))
                {
                }
                ShowLibraryAddResult(result);

                // The child nodes are rebuilt with a dynamic placeholder and refreshed. The node
                // is then collapsed and expanded so that the tree shows the newly added children.
                Owner.PopulateChildNodesWithDynamicPlaceholder();
                Owner.CheckRefreshDynamicChildren(Owner.ConnectedNode);

                Owner.ConnectedNode.Expanded = false;
                Owner.ConnectedNode.Expanded = true;

                // The unit's children have changed, so the enabled state of the menu items is
                // computed again.
                UpdateUI();
            }
        }

        /// <summary>
        /// Shows at most one warning. A null result shows nothing. If nothing was copied, the first
        /// warning is shown and the method returns, so the second check is skipped. Otherwise a
        /// warning appears only if some empty entries were deleted.
        /// </summary>
        private static void ShowLibraryAddResult(FillTestRunWithTestUnitsAndTestCasesResult result)
        {
            if (result == null)
            {
                return;
            }
            if (result.SomeWereCopied == false)
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = AppHost.MainHost.Current.MainForm,
                    Text = SybeNix.Main.Properties.Resources.NotCopiedAllDueToFilter,
                    Caption = AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning,
                });
                return;
            }

            if (result.SomeEmptyWereDeleted)
            {
                MyMessageBox.Show(new MyMessageBoxInformation
                {
                    Owner = AppHost.MainHost.Current.MainForm,
                    Text = SybeNix.Main.Properties.Resources.NotCopiedSomeDueToFilter,
                    Caption = AppVersion.AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Warning,
                });
            }
        }

        /// <summary>
        /// Copy passes true to PutOnClipboard and cut passes false; that flag is the only
        /// difference between the two handlers.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl(), WaitCursorOption.ShortSleep))
            {
                Clipboard.SybeNixClipboard.PutOnClipboard(Owner.Item, true);
            }
        }

        private void cutToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            using (new WaitCursor(GetSomeControl(), WaitCursorOption.ShortSleep))
            {
                Clipboard.SybeNixClipboard.PutOnClipboard(Owner.Item, false);
            }
        }

        /// <summary>
        /// The click runs DeepCheckCanDeletePlannedTestUnit, while UpdateUI enables this item with
        /// CanDeletePlannedTestUnit. An enabled Delete can therefore still refuse and show the
        /// information box instead.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            if (new PlannedTestUnitUserActionsController(AppHost.MainHost.Current.CurrentProject, AppHost.MainHost.Current.CurrentUser).DeepCheckCanDeletePlannedTestUnit(Owner.Item))
            {
                DeleteItem();
                return;
            }

            MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = GetSomeControl(),
                Text = SybeNix.Main.Properties.Resources.SR_PlannedTestUnitTreeContextMenuStrip_deleteToolStripMenuItem_Click_You_cannot_delete_the_test_unit_because_the_test_unit_or_child_elements_are_being_used_by_test_runs_,
                Caption = AppVersion.AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.OK,
                Icon = MessageBoxIcon.Information
            });
        }

        private void pasteToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Paste is checked in a fixed order: test unit or test case first, then planned test
            // unit, then planned test case. The first match is pasted and the method returns. If
            // none of these is on the clipboard, nothing happens.
            using (new WaitCursor(Owner.TreeView))
            {
                if (Clipboard.SybeNixClipboard.IsOnClipboard<TestUnit>() ||
                    Clipboard.SybeNixClipboard.IsOnClipboard<TestCase>())
                {
                    // Test units pasted from the library are pasted with
                    // cleanPropertiesOfTestUnits set to true.
                    ClipboardHelper.PasteTestCaseOrTestUnitToPlannedTestUnitOrTestRunOrTestPlan(
                        this,
                        cleanPropertiesOfTestUnits: true);
                    return;
                }

                if (Clipboard.SybeNixClipboard.IsOnClipboard<PlannedTestUnit>())
                {
                    ClipboardHelper.PastePlannedTestUnitToPlannedTestUnitOrTestTemplate(this);
                    return;
                }

                if (Clipboard.SybeNixClipboard.IsOnClipboard<PlannedTestCase>())
                {
                    ClipboardHelper.PastePlannedTestCaseToPlannedTestUnit(this);
                }
            }
        }

        private void moveUpToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            // Numbering is updated after the move, so that the node numbers follow the new order.
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Up);
            Owner.IntelligentUpdateNodeNumbering();
        }

        //Schaltfläche: Element im Baum verschieben: Runter
        private void moveDownToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            Owner.TreeView.DoMoveElement(Owner.ConnectedNode, MoveDirection.Down);
            Owner.IntelligentUpdateNodeNumbering();
        }

        /// <summary>
        /// Expects at least one child planned test case, because it takes element [0]. The run
        /// starts from that case's primary variant.
        /// </summary>
        private void continueToolStripMenuItem_Click(object sender, ItemClickEventArgs e)
        {
            PlannedTestUnit plannedTestUnit = Owner.Item;
            TestRun testRun = plannedTestUnit.TestRun;
            PlannedTestCase plannedTestCase = plannedTestUnit.GetChildPlannedTestCases(false)[0];

            var input = new DefaultNonModalShowInput();

            // The test run is locked before the window opens, and the lock is released only in
            // FormClosing, because the window is non-modal and this method returns at once.
            var lg = AppHost.MainHost.Current.CurrentProject.LockManager.Lock(testRun);
            input.FormClosing += (_, _) =>
            {
                // The tree is refreshed only when Unlock returns zero or less.
                if (lg.Unlock() <= 0)
                {
                    //Die Baumeinträge zu den Planned TestCases aktualisieren
                    AppHost.MainHost.Current.MainForm.MainTree.RefreshNodeAndChildren(Owner.ConnectedNode);

                    // Wenn der aktuelle Knoten selektiert war
                    // dann muss auch der Wert neu angezeigt werden, d.h. es findet eine 
                    // De-Selektion und danach wieder eine Selektion statt
                    MyTreeListNodeList tmpSelectedNodes = Owner.TreeView.SelectedNodes;

                    // Remembers the first selected node before the connected node is selected. If
                    // that node is still selected afterwards, selection-changed is raised so its
                    // values are shown again.
                    var someSelectedNodes = tmpSelectedNodes.Count > 0 ? tmpSelectedNodes[0] : null;

                    Owner.TreeView.SelectOneNodeIntelligent(Owner.ConnectedNode);

                    if (someSelectedNodes != null && someSelectedNodes.Selected)
                    {
                        AppHost.MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                }
            };

            // Starts the test run with the non-modal input whose FormClosing handler releases the
            // lock.
            TestRunHelper.PerformTests(input, testRun, Owner.TestRunHolder, plannedTestCase.PrimaryVariant);
        }
        #endregion

        #endregion

        #region Construction

        public PlannedTestUnitTreePopupMenu(DevExpress.XtraBars.BarManager manager, TreeItemHolderBase owner)
            : base(manager, owner)
        {
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// Casts the base owner; any other holder type would throw InvalidCastException here.
        /// </summary>
        private PlannedTestUnitTreeItemHolder Owner => (PlannedTestUnitTreeItemHolder)base.Owner;



        #endregion

        private BarButtonItem _addTestUnitsAndCasesToolStripMenuItem;
        private BarButtonItem _continueToolStripMenuItem;
        private BarButtonItem _copyToolStripMenuItem;
        private BarButtonItem _cutToolStripMenuItem;
        private BarButtonItem _deleteToolStripMenuItem;
        private BarButtonItem _editPlannedTestUnitToolStripMenuItem;
        private BarButtonItem _moveDownToolStripMenuItem;
        private BarButtonItem _moveUpToolStripMenuItem;
        private BarButtonItem _pasteToolStripMenuItem;
        private BarSubItem _reportingToolStripMenuItem;

        /// <summary>
        /// Hands the reporting submenu created in CreateMenuItems to the base class.
        /// </summary>
        protected override BarSubItem ExtendedReportingMenuItem => _reportingToolStripMenuItem;

        /// <summary>
        /// The factory passed to CheckGetReportInfo creates the reporting information for this
        /// menu.
        /// </summary>
        protected override ReportingTreeItemPopupMenusInformationBase ReportInfo => CheckGetReportInfo(() =>
        {
            return new ReportingPlannedTestUnitTreeItemPopupMenusInformation(this);
        });


        // ReSharper disable InconsistentNaming

        public BarButtonItem continueToolStripMenuItem => _continueToolStripMenuItem;
        /// <summary>
        /// Public getters give other code, such as the reporting information that receives this
        /// menu, access to the buttons.
        /// </summary>
        public BarButtonItem editPlannedTestUnitToolStripMenuItem => _editPlannedTestUnitToolStripMenuItem;
        public BarButtonItem cutToolStripMenuItem => _cutToolStripMenuItem;
        public BarButtonItem copyToolStripMenuItem => _copyToolStripMenuItem;
        public BarButtonItem pasteToolStripMenuItem => _pasteToolStripMenuItem;
        public BarButtonItem deleteToolStripMenuItem => _deleteToolStripMenuItem;
        public BarButtonItem moveUpToolStripMenuItem => _moveUpToolStripMenuItem;
        public BarButtonItem moveDownToolStripMenuItem => _moveDownToolStripMenuItem;

        /// <summary>
        /// The order of the AddItem calls sets the order of the menu. BeginGroup starts a new group
        /// at add, cut, move up, reporting and refresh all. The refresh button is not kept in a
        /// field because UpdateUI never changes it.
        /// </summary>
        protected override void CreateMenuItems()
        {
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_Edit,
                ModernActionIcons.Vector("edit"), 
                editPlannedTestUnitToolStripMenuItem_Click, 
                out _editPlannedTestUnitToolStripMenuItem));
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_ContinueTestRun,
                ModernActionIcons.Vector("media_step_forward"), 
                continueToolStripMenuItem_Click, 
                out _continueToolStripMenuItem));
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_AddTestCases,
                ModernActionIcons.Vector("add"), 
                addTestUnitsAndCasesToolStripMenuItem_Click, 
                out _addTestUnitsAndCasesToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(
                PopupMenuResources.SR_Cut,
                null, 
                cutToolStripMenuItem_Click, 
                out _cutToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateButton(
                PopupMenuResources.SR_Copy,
                null, 
                copyToolStripMenuItem_Click, 
                out _copyToolStripMenuItem));
            AddItem(CreateButton(
                PopupMenuResources.SR_Paste,
                null, 
                pasteToolStripMenuItem_Click, 
                out _pasteToolStripMenuItem));
            AddItem(CreateButton(
                PopupMenuResources.SR_Delete,
                null, 
                deleteToolStripMenuItem_Click, 
                out _deleteToolStripMenuItem));
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveUp,
                ModernActionIcons.Vector("arrow_up"), 
                moveUpToolStripMenuItem_Click, 
                out _moveUpToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_MoveDown,
                ModernActionIcons.Vector("arrow_down"), 
                moveDownToolStripMenuItem_Click, 
                out _moveDownToolStripMenuItem));
            AddItem(CreateVectorSubItem(
                PopupMenuResources.SR_Reporting,
                ModernActionIcons.Vector("chart_column"), 
                null, 
                out _reportingToolStripMenuItem)).BeginGroup = true;
            AddItem(CreateVectorButton(
                PopupMenuResources.SR_RefreshAll,
                ModernActionIcons.Vector("refresh"),
                refreshAllToolStripMenuItem_Click,
                out _)).BeginGroup = true;
        }

        /// <summary>
        /// Calls the base first, then sets each item from the controller. Continue also requires
        /// the owner's context to allow popup menus, and move up or down comes from the base class
        /// flags.
        /// </summary>
        internal override void UpdateUI()
        {
            base.UpdateUI();

            var controller = new PlannedTestUnitUserActionsController(AppHost.MainHost.Current.CurrentProject, AppHost.MainHost.Current.CurrentUser);
            _continueToolStripMenuItem.Enabled = Owner.Context.AllowPopupMenus && controller.CanContinueTestRun(Owner.Item);
            _deleteToolStripMenuItem.Enabled = controller.CanDeletePlannedTestUnit(Owner.Item);

            _copyToolStripMenuItem.Enabled = controller.CanCopyPlannedTestUnit(Owner.Item);
            _cutToolStripMenuItem.Enabled = controller.CanCutPlannedTestUnit(Owner.Item);
            _pasteToolStripMenuItem.Enabled = controller.CanPastePlannedTestUnit(Owner.Item);
            _addTestUnitsAndCasesToolStripMenuItem.Enabled = controller.CanAddTestUnitsAndTestCasesToTestPlan(Owner.Item);
            _editPlannedTestUnitToolStripMenuItem.Enabled = controller.CanEditPlannedTestUnit(Owner.Item);

            _moveUpToolStripMenuItem.Enabled = IsMoveUpEnabled;
            _moveDownToolStripMenuItem.Enabled = IsMoveDownEnabled;

            // Paste is narrowed only if the controller allowed it. A test unit or test case counts
            // only with ForWhat.CopyOnly, while planned units and cases count in any mode. The
            // paste handler itself checks without ForWhat.
            if (_pasteToolStripMenuItem.Enabled)
            {
                _pasteToolStripMenuItem.Enabled = Clipboard.SybeNixClipboardBase.IsOnClipboard<TestUnit>(Clipboard.SybeNixClipboardBase.ForWhat.CopyOnly)
                                         || Clipboard.SybeNixClipboardBase.IsOnClipboard<PlannedTestUnit>()
                                         || Clipboard.SybeNixClipboardBase.IsOnClipboard<TestCase>(Clipboard.SybeNixClipboardBase.ForWhat.CopyOnly)
                                         || Clipboard.SybeNixClipboardBase.IsOnClipboard<PlannedTestCase>();
            }
        }
    }

    /// <summary>
    /// Sorts the test containers or test plans at one level by name and writes their positions;
    /// each public method returns true if any position changed.
    /// </summary>
    internal static class SortHelper
    {
        /// <summary>
        /// Ordnet die Sortierung alphabetisch nach NAME
        /// </summary>
        public static bool SortChildTestContainersAlphabetically(Project project)
        {
            // Root level: lists come from the project's managers. The container overloads below
            // use the container's own child lists instead.
            List<TestContainer> rootTestContainers = project.TestContainerManager.GetRootTestContainers();
            return doSortChildTestContainer(rootTestContainers);
        }

        public static bool SortChildTestPlansAlphabetically(Project project)
        {
            List<TestPlan> rootTestPlans = project.TestPlanManager.GetAllRootTestPlans();
            return doSortChildTestPlans(rootTestPlans);
        }

        public static bool SortChildTestContainersAlphabetically(TestContainer parenTestContainer)
        {
            List<TestContainer> childTestContainers = parenTestContainer.ChildTestContainers;
            return doSortChildTestContainer(childTestContainers);
        }

        public static bool SortChildTestPlansAlphabetically(TestContainer parenTestContainer)
        {
            List<TestPlan> childTestPlans = parenTestContainer.ChildTestPlans;
            return doSortChildTestPlans(childTestPlans);
        }

        /// <summary>
        /// Ordnet die Sortierung alphabetisch nach NAME
        /// </summary>
        private static bool doSortChildTestContainer(List<TestContainer> childTestContainers)
        {
            // Sorts the passed list in place by name, ignoring case, with the invariant culture.
            // Example: beta(0), Alpha(1), gamma(2) becomes Alpha, beta, gamma. Alpha gets 0 and
            // beta gets 1, and both are stored, while gamma keeps 2 and is not stored. The method
            // returns true.
            childTestContainers.Sort(
                (x, y) => string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase));

            // List.Sort is not stable, so two containers whose names differ only by case may end
            // up in either order.
            bool changed = false;
            int index = 0;
            foreach (TestContainer t in childTestContainers)
            {
                // Only entries whose position differs from their new index are stored, so a list
                // that is already sorted and numbered writes nothing and returns false.
                if (t.OrderPosition != index)
                {
                    t.OrderPosition = index;
                    t.Store();
                    changed = true;
                }
                index++;
            }
            return changed;
        }

        /// <summary>
        /// Ordnet die Sortierung alphabetisch nach NAME
        /// </summary>
        private static bool doSortChildTestPlans(List<TestPlan> childTestPlans)
        {
            // Same sort for test plans: in place, by name, ignoring case, with the invariant
            // culture.
            childTestPlans.Sort(
                (x, y) => string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase));

            bool changed = false;
            int index = 0;
            foreach (TestPlan t in childTestPlans)
            {
                // As for containers, only plans whose position changes are stored. An empty list
                // returns false.
                if (t.OrderPosition != index)
                {
                    t.OrderPosition = index;
                    t.Store();
                    changed = true;
                }
                index++;
            }
            return changed;
        }
    }
}
