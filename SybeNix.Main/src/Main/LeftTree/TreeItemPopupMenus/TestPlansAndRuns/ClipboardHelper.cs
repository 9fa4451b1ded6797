/*
 * Pastes the application clipboard's contents into the left tree and writes the result to storage.
 * Library test cases and test units become new planned items under a planned test unit, test run
 * or test plan. Planned test units, planned test cases, test plans and test containers are
 * deep-cloned when the clipboard marks them as a copy, and moved otherwise. Each paste reads the
 * clipboard by type, warns and stops on an empty result, expands the target node, then creates or
 * moves the business object and its tree node. It finishes by sorting the parent's children,
 * refreshing the node's state image without blocking, and selecting the node. A move finds the
 * existing node by a hierarchy lookup first, falls back to a full traversal matched by ID, then
 * reassigns the object's parent fields and stores it.
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ExtendedControlsLibrary.Specialized.MessageBox;
using SybeNix.AppVersion;
using SybeNix.Main.AppHost;
using SybeNix.Main.Clipboard;
using SybeNix.Main.ErrorHandling;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Main.Main.LeftTree.TreeItemPopupMenus;
using SybeNix.Main.Properties;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Main.Main.LeftTree.TreeItemPopupMenus.TestPlansAndRuns
{
    using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
    /// <summary>
    /// Holds no state of its own. Every method works on the popup menu or tree item holder passed
    /// in, on the clipboard, and on the current project and user from MainHost.Current.
    /// </summary>
    internal static class ClipboardHelper
    {
        #region methods

        /// <summary>
        /// Pastes whatever test cases or test units are on the clipboard below the node the popup
        /// menu belongs to. With <paramref name="cleanPropertiesOfTestUnits"/> the planned test units keep the library
        /// units' titles clean, without the copy mark.
        /// </summary>
        internal static void PasteTestCaseOrTestUnitToPlannedTestUnitOrTestRunOrTestPlan(TreeItemHolderBasePopupMenu cms, bool addCopyName = false, bool cleanPropertiesOfTestUnits = false)
        {
            // Test cases are tried first, then test units. Each call reads its own type from the
            // clipboard and does nothing when GetFromClipboard returns false, so normally only one
            // of the two acts.
            pasteTestCaseToPlannedTestUnit(cms);
            // The copy mark is dropped when clean properties are requested: addCopyName true with
            // cleanPropertiesOfTestUnits true passes false, so the pasted titles stay unchanged.
            PasteTestUnitToPlannedTestUnitOrTestRunOrTestPlan(cms, addCopyName && !cleanPropertiesOfTestUnits);
        }

        /// <summary>
        /// Each library test unit on the clipboard is turned into a planned test unit tree. The
        /// clone controller is chosen by the target item's type: planned test unit, test run, or
        /// otherwise test plan. A target of any other type fails the TestPlan cast.
        /// </summary>
        public static void PasteTestUnitToPlannedTestUnitOrTestRunOrTestPlan(TreeItemHolderBasePopupMenu cms, bool addCopyName)
        {
            if (SybeNixClipboard.GetFromClipboard(out TestUnitCollection testUnitCollection, out bool isCopy))
            {
                // An empty collection shows a warning and returns before the tree or storage is
                // touched, and UpdateUI is not called.
                if (testUnitCollection.Count <= 0)
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return;
                }

                // Setting Expanded off and then on leaves the target node expanded whatever its
                // earlier state was, before the new children are added below it.
                cms.Owner.ConnectedNode.Expanded = false;
                cms.Owner.ConnectedNode.Expanded = true;

                // Stays null only when the loop body never runs. After the loop it holds the node
                // of the last pasted unit, which is the one that gets selected.
                TreeListNode newNode = null;
                foreach (TestUnit testUnit in testUnitCollection)
                {
                    PlannedTestUnit newPlannedTestUnit;
                    // The controller fills the target with the unit's tree. The RootItem of its
                    // result, cast to PlannedTestUnit, becomes the item of the new tree node.
                    if (cms.Owner.Item is PlannedTestUnit)
                        newPlannedTestUnit = (PlannedTestUnit)PlannedTestUnitCloneController.FillWithTestUnitsAndTestCases((PlannedTestUnit)cms.Owner.Item, testUnit.AsTree(), null).RootItem;
                    else if (cms.Owner.Item is TestRun)
                        newPlannedTestUnit = (PlannedTestUnit)TestRunCloneController.FillTestRunWithTestUnitsAndTestCases((TestRun)cms.Owner.Item, testUnit.AsTree(), null).RootItem;
                    else
                        newPlannedTestUnit = (PlannedTestUnit)TestPlanCloneController.FillTestPlanWithTestUnitsAndTestCases((TestPlan)cms.Owner.Item, testUnit.AsTree(), null).RootItem;
                    // The title gets the copy mark only when the caller asked for it; the caller
                    // already cleared that flag when clean properties were requested.
                    if (addCopyName)
                        DBObjectBase.MakeCopyOfTitle(newPlannedTestUnit);
                    // Every pasted unit gets its own holder that shares the owner's Context.
                    // AddToParentNode returns the created node, which overwrites newNode on each
                    // pass.
                    newNode = new PlannedTestUnitTreeItemHolder(cms.Owner.Context) { Item = newPlannedTestUnit }.AddToParentNode(cms.Owner.ConnectedNode);
                }
                // Sorting, selection and the state image refresh run once after the whole batch
                // rather than once per unit. The refresh is queued on the thread pool in
                // non-blocking mode.
                if (newNode != null)
                {
                    cms.Owner.SortChildren();
                    cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);
                    ((TreeItemHolderBase)(object)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
                }
                // Runs after every non-empty paste so the menu's state reflects the new children.
                cms.UpdateUI();
            }
        }

        /// <summary>
        /// Builds one planned test case per library test case and places each under the planned
        /// test unit the menu belongs to. The target item is cast to PlannedTestUnit.
        /// </summary>
        private static void pasteTestCaseToPlannedTestUnit(TreeItemHolderBasePopupMenu cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out TestCaseCollection testCaseCollection, out bool isCopy))
            {
                if (testCaseCollection.Count <= 0)
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return;
                }

                cms.Owner.ConnectedNode.Expanded = false;
                cms.Owner.ConnectedNode.Expanded = true;

                TreeListNode newNode = null;
                foreach (TestCase testCase in testCaseCollection)
                {
                    // The new case is created through the TestRunManager of the source test case's
                    // own project, not through MainHost's current project.
                    PlannedTestCase newPlannedTestCase = testCase.Project.TestRunManager.CreateNewPlannedTestCase();

                    // The test plan is read from the target unit, so the case joins the same plan
                    // as its new parent. Unit, plan and run are set before the clone controller
                    // first stores the case.
                    TestPlan testPlan = ((PlannedTestUnit)cms.Owner.Item).TestPlan;
                    newPlannedTestCase.PlannedTestUnit = (PlannedTestUnit)cms.Owner.Item;
                    newPlannedTestCase.TestPlan = testPlan;
                    // The test run is also taken from the target unit, so unit, plan and run all
                    // match the new parent.
                    newPlannedTestCase.TestRun = newPlannedTestCase.PlannedTestUnit.TestRun;
                    // The library case's content is copied into the prepared planned case, and
                    // only then is the case stored.
                    PlannedTestCaseFromLibraryCloneController.CopyFromTestCaseToPlannedTestCase(testCase, newPlannedTestCase, null);
                    newPlannedTestCase.Store();

                    // Runs on the stored copy. The second argument is passed as false.
                    ChainingManager.ResetUniqueIDs(newPlannedTestCase, false);

                    // Unlike the test unit paste, the copy mark is applied here unconditionally;
                    // no flag controls it.
                    DBObjectBase.MakeCopyOfTitle(newPlannedTestCase);

                    // Each case gets its own holder under the target node. newNode ends as the
                    // last one added, which is the node selected below.
                    TreeListNode newTreeNode = new PlannedTestCaseTreeItemHolder(cms.Owner.Context) { Item = newPlannedTestCase }.AddToParentNode(cms.Owner.ConnectedNode);
                    newNode = newTreeNode;
                }
                if (newNode != null)
                {
                    cms.Owner.SortChildren();
                    cms.Owner.TreeView.SelectOneNodeIntelligent(newNode);
                    ((TreeItemHolderBase)(object)newNode.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
                }
                cms.UpdateUI();
            }
        }

        #endregion

        /// <summary>
        /// Copies or moves one planned test unit. A copy pasted onto a test plan is cloned with no
        /// test run and gets the copy mark; a copy pasted elsewhere is cloned below the target
        /// planned test unit and keeps its title. A move reattaches the existing unit to a planned
        /// test unit or, otherwise, a test run.
        /// </summary>
        internal static void PastePlannedTestUnitToPlannedTestUnitOrTestTemplate(TreeItemHolderBasePopupMenu cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out PlannedTestUnit plannedTestUnit, out bool isCopy))
            {
                // A null or empty clipboard object shows the "not found" warning and stops before
                // the tree is touched.
                if (DBObjectBase.IsNullOrEmpty(plannedTestUnit))
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return;
                }

                cms.Owner.ConnectedNode.Expanded = false;
                cms.Owner.ConnectedNode.Expanded = true;

                TreeListNode node;
                ExtendedTreeListControl treeControl = cms.Owner.TreeView;
                // isCopy comes from the clipboard and separates a copy, which produces a new
                // object, from a cut, which moves the existing one.
                if (isCopy)
                {
                    PlannedTestUnit newPlannedTestUnit;
                    if (cms.Owner.Item is TestPlan)
                    {
                        // Both clone branches copy test case result items and bug tracker items
                        // and use the current project and user. This overload also takes the
                        // target plan and a null test run.
                        newPlannedTestUnit = PlannedTestUnitCloneController.DeepClone(
                                                                plannedTestUnit,
                                                                MainHost.Current.CurrentProject,
                                                                (TestPlan)(cms.Owner.Item),
                                                                (TestRun)null,
                                                                new PlannedTestUnitCopyOptions { CopyTestCaseResultItems = true, CopyBugTrackerItems = true },
                                                                null,
                                                                MainHost.Current.CurrentUser,
                                                                null);

                        DBObjectBase.MakeCopyOfTitle(newPlannedTestUnit);
                    }
                    else
                    {
                        // Here the target item is cast to PlannedTestUnit and becomes the clone's
                        // parent. No copy mark is added to the title in this branch.
                        newPlannedTestUnit = PlannedTestUnitCloneController.DeepClone(
                                                                plannedTestUnit,
                                                                MainHost.Current.CurrentProject,
                                                                (PlannedTestUnit)(cms.Owner.Item),
                                                                new PlannedTestUnitCopyOptions { CopyTestCaseResultItems = true, CopyBugTrackerItems = true },
                                                                MainHost.Current.CurrentUser,
                                                                null);
                    }

                    // The clone gets a fresh holder and node under the target; the source node
                    // stays where it is.
                    node = new PlannedTestUnitTreeItemHolder(cms.Owner.Context) { Item = newPlannedTestUnit }.AddToParentNode(cms.Owner.ConnectedNode);
                }
                else
                {
                    // The fast path asks the tree control for the node that exactly matches the
                    // clipboard object. It can return no node.
                    TreeListNode nodeToMove = ((CoreMainTreeControlNew)treeControl).LocateObjectInHierarchy(plannedTestUnit).ExactMatchingNode;
                    if (nodeToMove == null)
                    {
                        // Fallback: walk the whole tree and stop at the first planned test unit
                        // holder whose item ID equals the clipboard object's ID.
                        treeControl.Traverse(new ExtendedTreeTraverser(traverseInfo =>
                        {
                            PlannedTestUnitTreeItemHolder holder = traverseInfo.Node.Tag as PlannedTestUnitTreeItemHolder;
                            if (holder != null && holder.Item.ID == plannedTestUnit.ID)
                            {
                                nodeToMove = traverseInfo.Node;
                                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                            }
                            else
                                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                        }));
                    }
                    // The object is replaced by the instance held in the tree node, so the parent
                    // fields set below and the Store call act on the instance the tree shows
                    // rather than on the clipboard's instance.
                    plannedTestUnit = ((PlannedTestUnitTreeItemHolder)nodeToMove.Tag).Item;

                    TreeListNode newParentNode = cms.Owner.ConnectedNode;
                    // Moving a node below one of its own descendants is rejected. The exception is
                    // thrown before the tree or the stored object has changed.
                    if (treeControl.IsChildNodeOf(newParentNode, nodeToMove))
                        throw new MessageBoxException(cms.GetSomeControl(), Resources.SR_CannotMoveAnElementBelowItsOwnChild, System.Windows.Forms.MessageBoxIcon.Warning);

                    // The tree node moves first and the business object is updated afterwards. If
                    // Store throws, the tree already shows the new position.
                    nodeToMove.MoveNodeToNewParent(newParentNode, treeControl);

                    // Under a planned test unit, the moved unit becomes its child and takes over
                    // the parent's test run and test plan.
                    if (cms.Owner.Item is PlannedTestUnit)
                    {
                        PlannedTestUnit newParent = (PlannedTestUnit)cms.Owner.Item;
                        plannedTestUnit.Parent = newParent;
                        plannedTestUnit.TestRun = newParent.TestRun;
                        plannedTestUnit.TestPlan = newParent.TestPlan;
                    }
                    else
                    {
                        // Any other target is treated as a test run. The unit becomes top level
                        // (Parent null) and takes its plan from the run.
                        TestRun testRun = (TestRun)(cms.Owner.Item);
                        plannedTestUnit.Parent = null;
                        plannedTestUnit.TestRun = testRun;
                        plannedTestUnit.TestPlan = testRun.TestPlan;
                    }
                    plannedTestUnit.Store();

                    node = nodeToMove;
                }
                ((TreeItemHolderBase)(object)node.ParentNode.Tag).SortChildren();
                ((TreeItemHolderBase)(object)node.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
                // Sorting and the state image refresh happen just before this for both the copy
                // and the move path, on the node's new parent.
                treeControl.SelectOneNodeIntelligent(node);
            }
        }

        /// <summary>
        /// Copies or moves one planned test case under the planned test unit the menu belongs to. A
        /// copy is built field by field and then given the source's attachments, permissions,
        /// attributes and tags. A move only changes the case's unit.
        /// </summary>
        internal static void PastePlannedTestCaseToPlannedTestUnit(TreeItemHolderBasePopupMenu cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out PlannedTestCase plannedTestCase, out bool isCopy))
            {
                if (DBObjectBase.IsNullOrEmpty(plannedTestCase))
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return;
                }

                cms.Owner.ConnectedNode.Expanded = false;
                cms.Owner.ConnectedNode.Expanded = true;

                TreeListNode node;
                ExtendedTreeListControl treeControl = cms.Owner.TreeView;
                if (isCopy)
                {
                    // The copy is created in MainHost's current project, which is also the project
                    // passed to the clone controllers below.
                    Project project = MainHost.Current.CurrentProject;
                    PlannedTestCase newPlannedTestCase = project.TestRunManager.CreateNewPlannedTestCase();
                    newPlannedTestCase.CopyFrom(plannedTestCase);
                    // The ID is reset after CopyFrom and before Store, and the copy is then placed
                    // under the target unit.
                    newPlannedTestCase.ResetID();
                    newPlannedTestCase.PlannedTestUnit = (PlannedTestUnit)(cms.Owner.Item);
                    newPlannedTestCase.Store();

                    // Attachments, permissions, attributes and tags are copied from the clipboard
                    // case to the new one only after the new case has been stored.
                    AttachmentCloneController.CopyAttachmentsFrom(newPlannedTestCase, project, plannedTestCase);
                    PermissionCloneController.CopyPermissionsFrom(newPlannedTestCase, project, plannedTestCase);
                    AttributeCloneController.CopyAttributesFrom(newPlannedTestCase, project, plannedTestCase);
                    TagCloneController.CopyTagsFrom(newPlannedTestCase, plannedTestCase);

                    ChainingManager.ResetUniqueIDs(newPlannedTestCase, false);

                    // The copy mark is applied after the unique IDs are reset and before the tree
                    // node is created.
                    DBObjectBase.MakeCopyOfTitle(newPlannedTestCase);
                    node = new PlannedTestCaseTreeItemHolder(cms.Owner.Context) { Item = newPlannedTestCase }.AddToParentNode(cms.Owner.ConnectedNode);
                }
                else
                {
                    // Same lookup as for planned test units: an exact match first, then a
                    // traversal that compares the IDs of planned test case holders.
                    TreeListNode nodeToMove = ((CoreMainTreeControlNew)treeControl).LocateObjectInHierarchy(plannedTestCase).ExactMatchingNode;
                    if (nodeToMove == null)
                    {
                        treeControl.Traverse(new ExtendedTreeTraverser(traverseInfo =>
                        {
                            PlannedTestCaseTreeItemHolder holder = traverseInfo.Node.Tag as PlannedTestCaseTreeItemHolder;
                            if (holder != null && holder.Item.ID == plannedTestCase.ID)
                            {
                                nodeToMove = traverseInfo.Node;
                                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                            }
                            else
                                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                        }));
                    }
                    // From here on, the instance held by the tree node is the one reassigned and
                    // stored.
                    plannedTestCase = ((PlannedTestCaseTreeItemHolder)nodeToMove.Tag).Item;

                    TreeListNode newParentNode = cms.Owner.ConnectedNode;
                    nodeToMove.MoveNodeToNewParent(newParentNode, treeControl);

                    // Only the owning planned test unit is set on the moved case before it is
                    // stored.
                    plannedTestCase.PlannedTestUnit = (PlannedTestUnit)(cms.Owner.Item);
                    plannedTestCase.Store();

                    node = nodeToMove;
                }
                ((TreeItemHolderBase)(object)node.ParentNode.Tag).SortChildren();
                ((TreeItemHolderBase)(object)node.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
                treeControl.SelectOneNodeIntelligent(node);
            }
        }

        /// <summary>
        /// Takes a tree item holder rather than a popup menu. It returns the pasted or moved node,
        /// or null when the clipboard has no test container or an empty one. The new parent is the
        /// holder's item when that item is a test container, and null otherwise.
        /// </summary>
        internal static TreeListNode PasteTestContainer(TreeItemHolderBase cms)
        {
            if (SybeNixClipboard.GetFromClipboard(out TestContainer copiedTestContainer, out bool isCopy))
            {
                if (DBObjectBase.IsNullOrEmpty(copiedTestContainer))
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.PopupMenu.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return null;
                }
                return DoPasteTestContainer(cms, cms.Item as TestContainer, copiedTestContainer, isCopy);
            }
            return null;
        }

        /// <summary>
        /// newParent is passed on as the clone's parent in the copy path. The move path reads its
        /// parent from cms.Item instead.
        /// </summary>
        internal static TreeListNode PasteTestPlan(TreeItemHolderBase cms, TestContainer newParent)
        {
            if (SybeNixClipboard.GetFromClipboard(out TestPlan copiedTestPlan, out bool isCopy))
            {
                if (DBObjectBase.IsNullOrEmpty(copiedTestPlan))
                {
                    MyMessageBox.Show(new MyMessageBoxInformation
                    {
                        Owner = cms.PopupMenu.GetSomeControl(),
                        Text = Resources.SR_TestUnitTreeContextMenuStrip_pasteElement_NotFound,
                        Caption = AppVersionInfo.AppName,
                        Buttons = System.Windows.Forms.MessageBoxButtons.OK,
                        Icon = System.Windows.Forms.MessageBoxIcon.Warning,
                    });
                    return null;
                }
                return DoPasteTestPlan(cms, newParent, copiedTestPlan, isCopy);
            }
            return null;
        }

        /// <summary>
        /// Shared worker for test plan pastes. It returns the resulting node so the caller can use
        /// it further.
        /// </summary>
        private static TreeListNode DoPasteTestPlan(TreeItemHolderBase cms, TestContainer parent, TestPlan testPlan, bool isCopy)
        {
            // Unlike the popup menu methods, the node is only expanded here, with no collapse
            // first.
            cms.ConnectedNode.Expanded = true;

            TreeListNode node;
            ExtendedTreeListControl treeControl = cms.TreeView;
            if (isCopy)
            {
                // Cloned with default TestPlanCopyOptions into the given container and the current
                // project, as the current user.
                TestPlan newTestPlan = TestPlanCloneController.DeepClone(
                                                        testPlan,
                                                        MainHost.Current.CurrentProject,
                                                        parent,
                                                        new TestPlanCopyOptions(),
                                                        MainHost.Current.CurrentUser);

                DBObjectBase.MakeCopyOfTitle(newTestPlan);

                node = new TestPlanTreeItemHolder(cms.Context) { Item = newTestPlan }.AddToParentNode(cms.ConnectedNode);
            }
            else
            {
                // The move path locates the existing plan node exactly as the planned item pastes
                // do: a hierarchy lookup first, then an ID-matching traversal.
                TreeListNode nodeToMove = ((CoreMainTreeControlNew)treeControl).LocateObjectInHierarchy(testPlan).ExactMatchingNode;
                if (nodeToMove == null)
                {
                    treeControl.Traverse(new ExtendedTreeTraverser(traverseInfo =>
                    {
                        TestPlanTreeItemHolder holder = traverseInfo.Node.Tag as TestPlanTreeItemHolder;
                        if (holder != null && holder.Item.ID == testPlan.ID)
                        {
                            nodeToMove = traverseInfo.Node;
                            traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                        }
                        else
                            traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                    }));
                }
                testPlan = ((TestPlanTreeItemHolder)nodeToMove.Tag).Item;

                TreeListNode newParentNode = cms.ConnectedNode;
                // The tree control, not a popup menu, owns the warning shown for a move below the
                // node's own descendant.
                if (treeControl.IsChildNodeOf(newParentNode, nodeToMove))
                    throw new MessageBoxException(treeControl, Resources.SR_CannotMoveAnElementBelowItsOwnChild, System.Windows.Forms.MessageBoxIcon.Warning);

                nodeToMove.MoveNodeToNewParent(newParentNode, treeControl);

                // A holder whose item is not a test container puts the moved plan at the top
                // level: TestContainer is set to null.
                TestContainer newParent = cms.Item as TestContainer;
                if (newParent != null)
                {
                    TestContainer newTestContainer = newParent;
                    testPlan.TestContainer = newTestContainer;
                }
                else
                {
                    testPlan.TestContainer = null;
                }
                // Stored after the tree node has moved, as in the other move paths.
                testPlan.Store();

                node = nodeToMove;
            }
            ((TreeItemHolderBase)(object)node.ParentNode.Tag).SortChildren();
            ((TreeItemHolderBase)(object)node.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
            treeControl.SelectOneNodeIntelligent(node);
            // Both the copy and the move path return the node that ends up selected.
            return node;
        }

        /// <summary>
        /// Same flow as DoPasteTestPlan, but for containers, whose parent is another container or
        /// null.
        /// </summary>
        private static TreeListNode DoPasteTestContainer(TreeItemHolderBase cms, TestContainer newParent, TestContainer testContainer, bool isCopy)
        {
            cms.ConnectedNode.Expanded = true;

            TreeListNode node;
            ExtendedTreeListControl treeControl = cms.TreeView;
            if (isCopy)
            {
                // The clone is placed under newParent with default copy options.
                TestContainer newTestContainer = TestContainerCloneController.DeepClone(
                                                                    testContainer,
                                                                    MainHost.Current.CurrentProject,
                                                                    newParent,
                                                                    new TestContainerCopyOptions(),
                                                                    MainHost.Current.CurrentUser);

                DBObjectBase.MakeCopyOfTitle(newTestContainer);

                node = new TestContainerTreeItemHolder(cms.Context) { Item = newTestContainer }.AddToParentNode(cms.ConnectedNode);
            }
            else
            {
                TreeListNode nodeToMove = ((CoreMainTreeControlNew)treeControl).LocateObjectInHierarchy(testContainer).ExactMatchingNode;
                if (nodeToMove == null)
                {
                    treeControl.Traverse(new ExtendedTreeTraverser(traverseInfo =>
                    {
                        TestContainerTreeItemHolder holder = traverseInfo.Node.Tag as TestContainerTreeItemHolder;
                        if (holder != null && holder.Item.ID == testContainer.ID)
                        {
                            nodeToMove = traverseInfo.Node;
                            traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                        }
                        else
                            traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                    }));
                }
                testContainer = ((TestContainerTreeItemHolder)nodeToMove.Tag).Item;

                TreeListNode newParentNode = cms.ConnectedNode;
                if (treeControl.IsChildNodeOf(newParentNode, nodeToMove))
                    throw new MessageBoxException(treeControl, Resources.SR_CannotMoveAnElementBelowItsOwnChild, System.Windows.Forms.MessageBoxIcon.Warning);

                nodeToMove.MoveNodeToNewParent(newParentNode, treeControl);

                // The newParent argument is overwritten here with the holder's item as
                // TestContainer, so a move ignores the value passed in.
                newParent = cms.Item as TestContainer;
                if (newParent != null)
                {
                    TestContainer newTestContainer = newParent;
                    testContainer.Parent = newTestContainer;
                }
                else
                {
                    testContainer.Parent = null;
                }
                // The moved container is stored with its new Parent, which is null when the target
                // holder's item is not a container.
                testContainer.Store();

                node = nodeToMove;
            }
            ((TreeItemHolderBase)(object)node.ParentNode.Tag).SortChildren();
            ((TreeItemHolderBase)(object)node.Tag).UpdateNodeStateImage(ThreadPoolManager.Instance, VelbeLio.AsynchronousMode.NonBlocking);
            treeControl.SelectOneNodeIntelligent(node);
            // Returns the new or moved node, which has already been selected and sorted under its
            // parent.
            return node;
        }
    }
}
