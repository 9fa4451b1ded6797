/*
 * Static helpers behind the test unit and test case popup menus of the left tree. They open
 * dialogs or editors, store what was edited and then bring the tree nodes and the selection back
 * in line. Test case editing goes through one private EditTestCase. It reuses an open editor for
 * the same case and read-only mode, or opens a new non-modal one. Callers lock the case first and
 * attach a FormClosing handler to a DefaultNonModalShowInput; that handler unlocks and stores,
 * deletes or reloads the case only when Unlock returns zero or less. Other helpers add test units,
 * sync with the bug tracker, copy links and link cases to requirement chapters.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Specialized.MessageBox;
using VelbeLio;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.Base;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Linking;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using SybeNix.Main.Properties;
using SybeNix.Main.Requirements.Chapter.Select;
using SybeNix.Main.Requirements.TestCaseCreation.StartAtTestUnit;
using SybeNix.Main.TestUnitsAndCases.ExportImport.BugTracker;
using SybeNix.Main.TestUnitsAndCases.TestCases;
using SybeNix.Main.TestUnitsAndCases.TestCases.Base;
using SybeNix.Main.TestUnitsAndCases.TestCasesQuick;
using SybeNix.Main.TestUnitsAndCases.TestUnits;
using SybeNix.Main.Tools;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;

#nullable enable

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestUnitsAndCases;
// The program's Clipboard namespace would hide the system clipboard here.
using Clipboard = System.Windows.Forms.Clipboard;

internal static class EditHelper
{
    /// <summary>
    /// Asks for confirmation, with No as the default button, then runs the bug tracker
    /// synchronization for the owner's item behind a cancelable progress window. On success it
    /// refreshes the tree and reports the number of synchronized test cases.
    /// </summary>
    internal static void DoSyncWorkItemsWithBugTracker(TreeItemHolderBasePopupMenu tihcms)
    {
        if (MyMessageBox.Show(new MyMessageBoxInformation
            {
                Owner = SybeNix.Main.AppHost.MainHost.Current.MainForm,
                Text = Resources.SR_SyncBugTracker_Confirm,
                Caption = AppVersionInfo.AppName,
                Buttons = MessageBoxButtons.YesNo,
                Icon = MessageBoxIcon.Question,
                DefaultButton = MessageBoxDefaultButton.Button2
            }
            .SetButtonText(DialogResult.Yes, Resources.SR_Synchronize)
            .SetButtonText(DialogResult.No, Resources.SR_Cancel)) == DialogResult.Yes)
        {
            var error = false;
            var syncCount = 0;
            // The worker writes the captured locals error and syncCount, and the code after this
            // block reads them; the block's body is empty.
            using (new Helper.Progress.BackgroundWorkerLongProgressGui(new()
            {
                Worker = (s, _) =>
                {
                    try
                    {
                        var bw = (Helper.Progress.BackgroundWorkerLongProgress)s!;
                        var import = new BugTrackerImportIntoTestCasesImportController(MainHost.Current.CurrentProject);
                        syncCount = import.SynchronizeTestCases(bw.ToCancelable(), tihcms.Owner.Item);
                    }
                    catch (Exception e)
                    {
                        // A cancellation is swallowed, so error stays false and the success
                        // message still appears. syncCount is assigned only when
                        // SynchronizeTestCases returns, so cancelling before that reports 0.
                        if (e is not OperationCanceledException)
                        {
                            // Any other exception marks the run as failed and is rethrown to the
                            // progress helper; error being true skips both the tree refresh and
                            // the message.
                            error = true;
                            throw;
                        }
                    }
                },
                Text = Resources.SR_SyncBugTracker_Progress,
                CancellationMode = Helper.Progress.ProgressCancellationMode.Cancelable
            }))
            {
            }


            if (!error)
            {
                // The tree is refreshed only if something was synchronized. A test case node just
                // redraws itself, while any other item reloads its children and is collapsed and
                // re-expanded so they load.
                if (syncCount > 0)
                {
                    if (tihcms.Owner.Item is TestCase)
                    {
                        tihcms.Owner.UpdateToNode(AsynchronousMode.Asynchronous_NoExpandState);
                    }
                    else
                    {
                        tihcms.Owner.PopulateChildNodesWithDynamicPlaceholder();
                        tihcms.Owner.CheckRefreshDynamicChildren(tihcms.Owner.ConnectedNode);
                        tihcms.Owner.ConnectedNode.Expanded = false;
                        tihcms.Owner.ConnectedNode.Expanded = true;
                        tihcms.UpdateUI(); //Sicherheitshalber
                    }
                }

                // This message is shown even when syncCount is 0.
                MyMessageBox.Show(new MyMessageBoxInformation()
                {
                    Owner = SybeNix.Main.AppHost.MainHost.Current.MainForm,
                    Text = string.Format(Resources.SR_SyncBugTracker_Success, syncCount),
                    Caption = AppVersionInfo.AppName,
                    Buttons = MessageBoxButtons.OK,
                    Icon = MessageBoxIcon.Information,
                });
            }
        }
    }

    /// <summary>
    /// Creates a test unit under the owner's item and lets the user name or edit it. A signed-in
    /// user with UseSimpleDialogsWhereApplicable gets only a name prompt; everyone else gets the
    /// full edit form. After OK, both paths run the same steps: order position, Store, root
    /// permission check, and a new selected node.
    /// </summary>
    internal static void AddNewTestUnit(TreeItemHolderBasePopupMenu cms)
    {
        var tihs = cms.Owner;
        var testUnit = MainHost.Current.CurrentProject.TestUnitManager.CreateNewTestUnit();

        // The as-cast gives null when the owner's item is not a TestUnit, which makes the new unit
        // a root unit and lets checkAddPermissionsForNewRootTestUnit act.
        testUnit.Parent = tihs.Item as TestUnit;

        if (MainHost.Current.CurrentUser != null && MainHost.Current.CurrentUser.ProjectSettings.UseSimpleDialogsWhereApplicable)
        {
            using var form = new QueryNameForm {Value = testUnit.Title, Text = Resources.SR_CreateNewTestUnitText, Label = Resources.SR_CreateNewTestUnitLabel };

            if (form.ShowDialog(SybeNix.Main.AppHost.MainHost.Current.MainForm) == DialogResult.OK)
            {
                testUnit.Title = form.Value;

                //Einmal Ã¶ffnen und schlieÃŸen, damit Childnodes on demand get loaded.
                cms.Owner.ConnectedNode.Expanded = false;
                cms.Owner.ConnectedNode.Expanded = true;

                // The order position is set before Store, so the unit is persisted with its place
                // among the siblings.
                testUnit.OrderPosition = cms.Owner.GetOrderPositionForNewItem(typeof(TestUnit));

                testUnit.Store();

                // Runs after Store, so the permission entry points at the unit as stored.
                checkAddPermissionsForNewRootTestUnit(testUnit);

                // The node is added under the owner's node, and SortChildren then moves it to its
                // place by order position.
                var tiholder = new TestUnitTreeItemHolder(cms.Owner.Context) { Item = testUnit };
                var node = tiholder.AddToParentNode(cms.Owner.ConnectedNode);
                tihs.SortChildren();

                // Selects the new node and tells the main tree that the selection changed.
                tiholder.TreeView.SelectOneNodeIntelligent(node);
                MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
            }
        }
        else
        {
            // The form is created outside the using statement and disposed by it once
            // TestUnitEditForm.TestUnit has been set.
            var form = new TestUnitEditForm();
            form.TestUnit = testUnit;

            using (form)
            {
                if (form.ShowDialog(SybeNix.Main.AppHost.MainHost.Current.MainForm) == DialogResult.OK)
                {
                    //Einmal Ã¶ffnen und schlieÃŸen, damit Childnodes on demand get loaded.
                    cms.Owner.ConnectedNode.Expanded = false;
                    cms.Owner.ConnectedNode.Expanded = true;

                    testUnit.OrderPosition = cms.Owner.GetOrderPositionForNewItem(typeof(TestUnit));

                    testUnit.Store();

                    checkAddPermissionsForNewRootTestUnit(testUnit);

                    var tiholder = new TestUnitTreeItemHolder(cms.Owner.Context) { Item = testUnit };
                    var node = tiholder.AddToParentNode(cms.Owner.ConnectedNode);
                    tihs.SortChildren();

                    tiholder.TreeView.SelectOneNodeIntelligent(node);
                    MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                }
            }
        }
    }

    /// <summary>
    /// Only acts for a root unit (Parent null), with user management enabled, and when the
    /// controller reports IsOnlyProjectManager. It then stores a Use_Write, entailing permission on
    /// the unit for the first of the current user's ProjectManager groups.
    /// </summary>
    private static void checkAddPermissionsForNewRootTestUnit(TestUnit testUnit)
    {
        if (testUnit.Parent == null)
        {
            //für Projektmanager den Root Testunit Permissioneintrag erstellen (wenn kein Eintrag existiert):
            var project = MainHost.Current.CurrentProject;
            if (!project.Settings.IsUserManagementDisabled)
            {
                var currentUser = MainHost.Current.CurrentUser;
                var rootTestUnitController = new RootTestUnitTreeItemController(project, currentUser);
                if (rootTestUnitController.IsOnlyProjectManager())
                {
                    //Machen wir nur in diesem einen, nicht geplanten 'Sonderfall'.
                    //User Root Testunit Permission erstellen für ersten Projektmanager-UserGroup (die meisten verwenden ein User Group, da macht ein Knopf Sinn):
                    var userGroup = currentUser?.Groups.Where(x => x.Role == UserRole.ProjectManager).ToArray();
                    // A null current user gives a null userGroup, and a user without a
                    // ProjectManager group gives an empty array; in both cases no permission is
                    // created.
                    if (userGroup != null && userGroup.Any())
                    {
                        var op = project.ObjectPermissionManager.CreateNewObjectPermission();
                        op.AllowedPermissions = AllowedObjectPermissions.Use_Write; //Read sowieso auf alle zU, das bringt daher nichts.
                        op.Entail = true;
                        op.UserGroup = userGroup.First();
                        op.Object = testUnit;
                        op.Store();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Generates a link for the element and puts it on the system clipboard as text.
    /// </summary>
    public static void CopyLinkToClipboard(DBObjectBase element)
    {
        // The using declaration keeps the wait cursor until the method returns; the braces that
        // follow only form a scope.
        using var waitCursor = new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(Form.ActiveForm, Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursorOption.CreateAsActiveForm); //für Link dauert es immer zu lange.
        {
            var link = LinkingController.GenerateLink(element);
            Clipboard.SetText(link);
        }
    }

    /// <summary>
    /// Runs the wizard that creates test cases under this unit from requirement chapters. After OK
    /// it reloads the unit's children and status display, then selects the first created case or
    /// just re-announces the selection.
    /// </summary>
    internal static void CreateTestCasesFromReqChapters(TestUnitTreeItemHolder cms)
    {
        var tu = cms.Item;
        using var frm = new CreateTestCasesAtTestUnitFromRequirementsWizardForm();
        frm.Initialize(tu);

        if (frm.ShowDialog() == DialogResult.OK)
        {
            //Testunits aktualisieren:
            cms.PopulateChildNodesWithDynamicPlaceholder();
            cms.CheckRefreshDynamicChildren(cms.ConnectedNode);
            cms.ConnectedNode.Expanded = false;
            cms.ConnectedNode.Expanded = true;
            cms.UpdateUI(); //Statusanzeige Tree Nodes (tw. kÃ¶nnen ja auch TestCases hinzugekommen sein, die vorher nichts hatten, daher die statusanzeige machen!)

            if (frm.FirstTestCase == null) //should never happen
            {
                MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
            }
            else
            {
                MainHost.Current.MainForm.MainTree.TreeView
                    .SelectOneObjectIntelligent(frm.FirstTestCase);
            }
        }
    }

    /// <summary>
    /// The lock is a using declaration, so it is held for the whole selection dialog and released
    /// when the method returns. The chain link is created only after OK, with both trailing
    /// arguments passed as null.
    /// </summary>
    public static void LinkTestCaseToReqChapter(TestCase testCase)
    {
        using var guard = MainHost.Current.CurrentProject.LockManager.Lock(testCase);

        using var form = new ReqChapterSelectionForm();
        if (form.ShowDialog(SybeNix.Main.AppHost.MainHost.Current.MainForm) == DialogResult.OK)
        {
            var cm = new ChainingManager(MainHost.Current.CurrentProject);

            cm.LinkChainElementToOtherChainElement(
                testCase, form.SelectedItem.ReqChapter, null, null);

            //Tree aktualisieren
            MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
        }
    }

    /// <summary>
    /// Opens the editor for an existing case without touching the tree. The case is stored only on
    /// OK and only when Unlock returns zero or less; readOnly is passed through to the editor
    /// lookup.
    /// </summary>
    internal static void EditTestCaseSimple(TestCase testCase, bool readOnly)
    {
        var showInput = new DefaultNonModalShowInput();
        // The lock is not scoped here; it is released inside the FormClosing handler, and Unlock's
        // result above zero skips the store.
        var lg = MainHost.Current.CurrentProject.LockManager.Lock(testCase);
        showInput.FormClosing += (s, _) =>
        {
            if (lg.Unlock() <= 0)
            {
                if (((Form)s!).DialogResult == DialogResult.OK)
                {
                    testCase.Store();
                }
            }
        };
        EditTestCase(testCase.IsQuick, showInput, testCase, null, readOnly);
    }


    /// <summary>
    /// Creates a new test case in the unit, pre-filled with the unit's quick style (for quick
    /// cases) and default variant preset, and opens the editor. On OK the case is positioned,
    /// stored and given a selected node; any other close deletes it. If Unlock returns a value
    /// above zero, neither happens.
    /// </summary>
    internal static void AddNewTestCase(bool isQuickTestCase, TestUnitTreeItemHolder testUnitTreeItemHolder)
    {
        var tihParent = testUnitTreeItemHolder;
        var testCase = MainHost.Current.CurrentProject.TestCaseManager.CreateNewTestCase();

        testCase.TestUnit = tihParent.Item;

        if (isQuickTestCase)
        {
            testCase.IsQuick = true;
            testCase.QuickStyle = testUnitTreeItemHolder.Item.EffectiveDefaultQuickStyleForNewTestCases;
        }

        //kind of hack: --> wird dann Ã¼berschrieben, wenn man in der Liste ein Item selektiert! und ist sonst optional!
        TestCaseController.CreateDefaultVariants(testCase, tihParent.Item.EffectiveDefaultTestVariantPreset);


        var showInput = new DefaultNonModalShowInput();
        var lg = MainHost.Current.CurrentProject.LockManager.Lock(testCase);
        showInput.FormClosing += (s, _) =>
        {
            if (lg.Unlock() <= 0)
            {
                if (((Form)s!).DialogResult == DialogResult.OK)
                {
                    testUnitTreeItemHolder.ConnectedNode.Expanded = false;
                    testUnitTreeItemHolder.ConnectedNode.Expanded = true;

                    // The order position is taken after the re-expand and before Store, so the
                    // stored case keeps its place.
                    testCase.OrderPosition = testUnitTreeItemHolder.GetOrderPositionForNewItem(typeof(TestCase));

                    testCase.Store();

                    var newTch = new TestCaseTreeItemHolder(testUnitTreeItemHolder.Context) { Item = testCase };
                    // The editor has already stored the case, so the re-expand may have loaded a node for it, which holds
                    // the case as it was then (before its order position): that node gives way to the new one.
                    ((CoreMainTreeControlNew)testUnitTreeItemHolder.TreeView).LocateNodeIntelligent(testCase, testUnitTreeItemHolder.ConnectedNode)?.RemoveNode(testUnitTreeItemHolder.TreeView);
                    var node = newTch.AddToParentNode(testUnitTreeItemHolder.ConnectedNode);
                    tihParent.SortChildren();

                    // The previously selected node is captured before the new node is selected;
                    // the selection is re-announced only if that old node is still selected
                    // afterwards.
                    var selectedNodes = testUnitTreeItemHolder.TreeView.SelectedNodes;
                    var selectedNode = selectedNodes.Count <= 0 ? null : selectedNodes[0];

                    testUnitTreeItemHolder.TreeView.SelectOneNodeIntelligent(node);

                    if (selectedNode != null && selectedNode.Selected)
                    {
                        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                }
                else //Abgebrochen oder Löschen gewählt:
                {
                    // The case came from CreateNewTestCase, so closing without OK discards it
                    // rather than leaving an empty case.
                    testCase.Delete();
                }
            }
        };
        EditTestCase(isQuickTestCase, showInput, testCase, null, false);
    }

    /// <summary>
    /// Edits the case of a tree node. initialNode can carry a different holder, such as a variant
    /// node, whose item is then reloaded as well. The title and a hash of the variants are recorded
    /// first, so that changes can be handled after the editor closes.
    /// </summary>
    internal static void EditTestCase(TreeListNode initialNode, TestCaseTreeItemHolder testCaseExtendedTreeItemHolder, TestCaseVariantTreeItemHolder? variantToSelect = null)
    {
        var node = initialNode;
        var initialTih = (TreeItemHolderBase)initialNode.Tag;
        var tih = testCaseExtendedTreeItemHolder;

        var nameBefore = tih.Item.Title;
        // The hash is passed to CheckRefillVariantChildNodes after closing, on both the OK and the
        // cancel path.
        var variantsHashBefore = tih.Item.Variants.CalculateHash();

        var showInput = new DefaultNonModalShowInput();
        var lg = MainHost.Current.CurrentProject.LockManager.Lock(tih.Item);

        showInput.FormClosing += (s, _) =>
        {
            if (lg.Unlock() <= 0)
            {
                if (((Form)s!).DialogResult == DialogResult.OK)
                {
                    tih.Item.Store();

                    var selectedNodes = testCaseExtendedTreeItemHolder.TreeView.SelectedNodes;
                    var selectedNode = selectedNodes.Count <= 0 ? null : selectedNodes[0];

                    // Only a changed title redraws the node and reselects it.
                    if (nameBefore != tih.Item.Title)
                    {
                        tih.UpdateToNode(AsynchronousMode.Asynchronous_NoExpandState);
                        testCaseExtendedTreeItemHolder.TreeView.SelectOneNodeIntelligent(node);
                    }

                    if (initialNode.Tag != tih)
                    {
                        // The initial node's item is a separate object from the edited case, so it
                        // is reloaded to pick up the stored changes.
                        initialTih.Item.Reload();
                    }

                    // The selection is re-announced only if the edited node was the first selected
                    // node before the redraw.
                    if (node == selectedNode)
                    {
                        MainHost.Current.MainForm.MainTree.NotifySelectionChanged();
                    }
                }
                else //Abgebrochen oder Löschen gewählt:
                {
                    // Reloading drops any edits the form made to the in-memory case.
                    tih.Item.Reload();

                    if (initialNode.Tag != tih)
                    {
                        initialTih.Item.Reload();
                    }
                }

                tih.CheckRefillVariantChildNodes(variantsHashBefore);
            }
        };

        EditTestCase(tih.Item.IsQuick, showInput, tih.Item, variantToSelect?.Item, false);
    }

    /// <summary>
    /// Looks for an open BaseTestCaseEditForm with the same case ID and the same read-only mode.
    /// For example, a case open read-only does not match a request to edit it, so a second form
    /// opens.
    /// </summary>
    private static INonModalShowResult? EditTestCase(
        bool isQuickTestCase,
        INonModalShowInput nmsi,
        TestCase testCase,
        TestCaseVariant? variantToSelect,
        bool readOnly)
    {
        INonModalShowResult? result = null;
        //is form already opened for this testcase?
        foreach (var form in Application.OpenForms)
        {
            if (form is BaseTestCaseEditForm tceform)
            {
                if (tceform.TestCase.ID == testCase.ID && tceform.IsReadOnly == readOnly)
                {
                    // Brings the matching form to the front and restores it if minimized, then
                    // registers the caller's closing input on it.
                    tceform.BringToFront();
                    tceform.Select();
                    if (tceform.WindowState == FormWindowState.Minimized)
                    {
                        tceform.WindowState = FormWindowState.Normal;
                    }
                    result = tceform.RegisterNonModalShowInput(nmsi);
                    break;
                }
            }
        }

        // result stays null when no form matched or when the match's RegisterNonModalShowInput
        // returned null; either way a new editor is created.
        if (result == null)
        {
            BaseTestCaseEditForm form;
            if (!isQuickTestCase)
            {
                form = new TestCaseEditForm();
            }
            else
            {
                form = new TestCaseQuickEditForm();
            }

            // The input is registered before the case is assigned and the form is shown, so the
            // caller's FormClosing handler is attached ahead of any user action.
            result = form.RegisterNonModalShowInput(nmsi);
            form.IsReadOnly = readOnly;
            form.TestCase = testCase;
            form.VariantToSelect = variantToSelect;
            form.Show();
        }

        return result;
    }
}
