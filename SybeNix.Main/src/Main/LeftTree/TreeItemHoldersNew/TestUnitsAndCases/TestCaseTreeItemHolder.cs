/*
 * Backs a test-case node in the left tree by wrapping a TestCase item. It gathers extra column
 * values from the items chained forward from the test case, either inline or on a thread-pool
 * thread whose result goes into the project's in-memory queue, and it writes those values into the
 * node on the UI thread. It routes keyboard shortcuts, UI commands and double-clicks to clicks on
 * its popup menu's items. It forwards the hierarchy and order-position interfaces to the wrapped
 * item. It also decides drag-and-drop rules and builds one child node per variant when variant
 * display is turned on.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;
using VelbeLio;
using SybeNix.Main.AppHost;
using SybeNix.Main.CommandRouting;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.RuntimeWindowsMain.Code.UI;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class TestCaseTreeItemHolder : TreeItemHolderBase, IOrderPositionExtended, IOrderPosition, IHierarchy
{
    /// <summary>
    /// Each holder has its own lock, so it only serializes writes to this holder's node and never
    /// blocks writes from other holders.
    /// </summary>
    private readonly object _updateNodeWithAdditionalColumnInfoLock = new object();

    #region ctor

    public TestCaseTreeItemHolder(TreeItemHolderContext context)
        : base(context)
    { }

    #endregion


    #region Additional column handling

    /// <summary>
    /// Builds the column values for this test case from every item chained forward from it,
    /// including the item itself. Planned test cases mark the case as used in a test run. Results
    /// supply the success flag and the data of the newest run. This method can run on a thread-pool
    /// thread, so it only reads data and never touches the tree.
    /// </summary>
    public override AggregateAdditionalColumnDataModel AggregateAdditionalColumnData()
    {
        AggregateAdditionalColumnDataModel ret = new AggregateAdditionalColumnDataModel();

        var chainedElements = ChainingManager.GetChainedItems(
            Item,
            forward: true,
            includeSourceElementItself: true
        );

        var testCasesResults = chainedElements.OfType<PlannedTestCaseResultItem>().ToList();
        var testCases = chainedElements.OfType<PlannedTestCase>().ToList();
        // Sorting newest-first and taking the first item picks the latest start time. For example,
        // with results started at 10:00 and 11:00, the 11:00 result is chosen. With no results the
        // value is null.
        var newestTestCaseResult = testCasesResults.OrderByDescending(x => x.DateStarted).FirstOrDefault();
        ret.TestCaseTreeItemHolder = this;
        // The form handle is read through the thread-safe call because this may run off the UI
        // thread. It is null when there is no tree view.
        ret.FormHandle = TreeView?.GetFormHandleThreadSafe();

        // The two check-mark keys are left out instead of being set to empty. Because the update
        // step writes only the keys that are present, a missing key leaves the cell's earlier
        // value in place.
        if (testCases.Any())
            ret.Data.Add("UsedInTestRun", "✓");

        if (testCasesResults.Any(x => x.TestResult.Mode == TestResultMode.Success))
            ret.Data.Add("TestRunSuccess", "✓");

        // These three keys are added every time. With no result, the values are DateTime.MinValue
        // and "–" rather than blanks.
        ret.Data.Add("LastTest", newestTestCaseResult?.DateStarted ?? DateTime.MinValue);
        ret.Data.Add("LastTester", newestTestCaseResult?.UserCreated.ToString() ?? "–");
        ret.Data.Add("LastTestRun", newestTestCaseResult?.VisualParentPath ?? "–");

        return ret;
    }

    /// <summary>
    /// Both AlwaysAsynchronous and AutoDetect take the thread-pool path. Any other mode computes
    /// the data and applies it on the calling thread.
    /// </summary>
    protected override void AggregateAdditionalColumnData(
            object threadPoolManager,
            DevExpress.XtraTreeList.Nodes.TreeListNode node,
            AsynchronousMode asynchronous
        )
    {
        if (asynchronous == AsynchronousMode.AlwaysAsynchronous ||
                asynchronous == AsynchronousMode.AutoDetect)
        {
            ThreadPoolManager.Instance.QueueWorkItem(
                    $"Aggregate column data for '{GetType().Name}' ID {ID}.",
                        x =>
                        {
                            var ret = AggregateAdditionalColumnData();
                            LogCentral.Current.Info($"[Queue] Enqueueing 'AdditionalColumn' queue item '{Item.TitleIntelligent}'.");
                            // The pool thread hands the finished model to the project's
                            // NodeLeftTree queue, tagged "AdditionalColumn", instead of writing to
                            // the tree itself.
                            MainHost.Current.CurrentProject.InMemoryQueueManager.Enqueue(
                                type: InMemoryQueueType.NodeLeftTree,
                                new InMemoryQueueItem(ret,
                                    purpose: "AdditionalColumn"),
                                    waitingForGuiStillReactsBeforeEnqueing: true
                                    );
                        }
                    );
        }
        else // Synchronous, ...
        {
            // The synchronous path can call the update directly, because the update marshals its
            // own work onto the UI thread.
            var queueItem = AggregateAdditionalColumnData();
            UpdateNodeWithAdditionalColumnInfo(queueItem);
        }
    }

    /// <summary>
    /// Writes the model's values into the tree node. The node comes from the holder stored in the
    /// model, not from this instance. Models built by AggregateAdditionalColumnData always carry at
    /// least three keys, so the empty-data guard only stops other, empty models.
    /// </summary>
    public override void UpdateNodeWithAdditionalColumnInfo(AggregateAdditionalColumnDataModel queueItem)
    {
        if (!queueItem.Data.Any())
        {
            LogCentral.Current.Info($"[Queue] NOT updating 'AdditionalColumn' queue item '{Item.TitleIntelligent}', because no data.");
            return;
        }

        var node = queueItem.TestCaseTreeItemHolder.ConnectedNode;

        // A null node means the holder is not connected to a tree node, so there is nothing to
        // update.
        if (node == null)
        {
            LogCentral.Current.Info($"[Queue] NOT updating 'AdditionalColumn' queue item '{Item.TitleIntelligent}', because not found in tree.");
            return;
        }

        // The write runs synchronously on the tree's UI thread, so the caller waits until the
        // cells are set.
        node.TreeList.InvokeOnUiThread(InvokeMode.Synchronous, () =>
        {
            lock (_updateNodeWithAdditionalColumnInfoLock)
            {
                LogCentral.Current.Info($"[Queue] Updating 'AdditionalColumn' queue item '{Item.TitleIntelligent}', found in tree.");
                try
                {
                    // BeginUpdate batches all the cell writes into one repaint. EndUpdate runs in
                    // the finally block so the tree is released even when a write throws. The
                    // exception is logged and then rethrown to the caller.
                    node.TreeList.BeginUpdate();

                    foreach (var keyValuePair in queueItem.Data)
                    {
                        // The indexer takes a column field name, so every key in the model must
                        // match a column in the tree.
                        node[keyValuePair.Key] = keyValuePair.Value;
                    }
                }
                catch (Exception ex)
                {
                    LogCentral.Current.LogError(ex);
                    throw;
                }
                finally
                {
                    node.TreeList.EndUpdate();
                }
            }
        }
       );
    }
    #endregion


    #region Object specific overrides

    /// <summary>
    /// Maps Delete, Ctrl+C and Ctrl+X to the matching popup-menu items. Ctrl+V returns true without
    /// doing anything, so the shortcut is used up here. A false return leaves the key for other
    /// handlers.
    /// </summary>
    public override bool HandleKeyboardShortcut(Keys keys)
    {
        switch (keys)
        {
            case Keys.Delete:
                MyPopupMenu.deleteToolStripMenuItem.PerformClick();
                return true;
            case Keys.Control | Keys.C:
                MyPopupMenu.copyToolStripMenuItem.PerformClick();
                return true;
            case Keys.Control | Keys.X:
                MyPopupMenu.cutToolStripMenuItem.PerformClick();
                return true;
            case Keys.Control | Keys.V:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Refreshes the menu's state first, so each command's enabled flag copies the current Enabled
    /// value of the matching menu item. Properties also needs popup menus to be allowed by the
    /// context. Commands not handled here fall through to the base class.
    /// </summary>
    public override UICommandResultInformation CheckCommandEnabled(ref bool isEnabled, UICommand command, UICommandEventArgs args)
    {
        var popupMenu = MyPopupMenu;
        popupMenu.UpdateUI();

        if (command == AppCommandTypes.Properties)
        {
            isEnabled = Context.AllowPopupMenus && popupMenu.editTestCaseToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Cut)
        {
            isEnabled = popupMenu.cutToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Copy)
        {
            isEnabled = popupMenu.copyToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Delete)
        {
            isEnabled = popupMenu.deleteToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.MoveUp)
        {
            isEnabled = popupMenu.moveUpToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.MoveDown)
        {
            isEnabled = popupMenu.moveDownToolStripMenuItem.Enabled;
            return UICommandResultInformation.WasProcessed;
        }

        return base.CheckCommandEnabled(ref isEnabled, command, args);
    }

    /// <summary>
    /// Handles the same commands as CheckCommandEnabled by clicking the matching popup-menu item.
    /// Any other command goes to the base class.
    /// </summary>
    public override UICommandResultInformation ExecuteCommand(UICommand command, UICommandEventArgs args)
    {
        if (command == AppCommandTypes.Properties)
        {
            this.MyPopupMenu.editTestCaseToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Cut)
        {
            MyPopupMenu.cutToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Copy)
        {
            MyPopupMenu.copyToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.Delete)
        {
            MyPopupMenu.deleteToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.MoveUp)
        {
            MyPopupMenu.moveUpToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }
        else if (command == AppCommandTypes.MoveDown)
        {
            MyPopupMenu.moveDownToolStripMenuItem.PerformClick();
            return UICommandResultInformation.WasProcessed;
        }

        return base.ExecuteCommand(command, args);
    }
       
    /// <summary>
    /// The base class handles the double-click first. Because AllowDoubleClick is always true here,
    /// whether the edit item opens depends only on the context allowing popup menus.
    /// </summary>
    public override void HandleDoubleClick()
    {
        base.HandleDoubleClick();

        if (Context.AllowPopupMenus && AllowDoubleClick)
            this.MyPopupMenu.editTestCaseToolStripMenuItem.PerformClick();
    }

    public override string HtmlSummaryTemplateRelativeFilePath => @"testcase\main-summary.html";
    public override string HtmlDetailsTemplateRelativeFilePath => @"testcase\main-details.html";

    public override TreeItemPopupMenus.TreeItemHolderBasePopupMenu PopupMenu
    {
        get
        {
            // The factory passed to CheckGetPopupMenu builds a test-case menu bound to the
            // context's bar manager and to this holder.
            return CheckGetPopupMenu(() => new TreeItemPopupMenus.TestUnitsAndCases.TestCaseTreePopupMenu(Context.BarManager, this));
        }
    }

    public TreeItemPopupMenus.TestUnitsAndCases.TestCaseTreePopupMenu MyPopupMenu
    {
        // A direct cast, so it throws if PopupMenu ever returns a different menu type.
        get { return (TreeItemPopupMenus.TestUnitsAndCases.TestCaseTreePopupMenu)this.PopupMenu; }
    }

    public override bool AllowDoubleClick
    {
        get { return true; }
    }

    public override TreeSelectionType NodeType
    {
        get { return TreeSelectionType.TestCase; }
    }

    public override int ImageIndex
    {
        // Shows the variant icon only when the test case has more than one variant.
        get { return TreeImages.TreeImageResourceHelper.MapImageKeyToImageIndex(Item.HasMoreThanOneVariant ? "testcase-with-variant" : "testcase"); }
    }

    public TestCase Item
    {
        // The as-cast yields null if the base item is not a TestCase.
        get { return base.Item as TestCase; }
        set { base.Item = value; }
    }

    public override bool CanDragMe
    {
        // A new controller is built on each read, so the answer reflects the current user and
        // project at that moment.
        get { return new TestCaseUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanDragTestCase(Item); }
    }

    public override bool MultiSelectCanCopy
    {
        get { return new TestCaseUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanCutTestCase(Item); }
    }

    public override bool MultiSelectCanCut
    {
        get { return new TestCaseUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanCutTestCase(Item); }
    }

    public override bool MultiSelectCanDelete
    {
        // Deletion needs two things. First, either the project allows deleting elements with
        // test-plan references, or neither this item nor its children has such a reference.
        // Second, the current user must be allowed to delete. For example, with the setting off
        // and one referenced child, the result is false whatever the user's rights.
        get { return (Item.Project.Settings.CanDeletePoolElementsThatHaveTestPlanReferences || (!Item.Project.TestCaseManager.HasElementOrChildrenTestPlanReferences(Item))) && new TestCaseUserActionsController(Item.Project, MainHost.Current.CurrentUser).CanDeleteTestCase(Item); }
    }

    #endregion


    #region IHierarchy

    /// <summary>
    /// Each hierarchy member forwards to the wrapped TestCase except two.
    /// DoParticipateInResultCumulation is fixed to true and RootType is fixed to a non-root
    /// element.
    /// </summary>
    int IHierarchy.HierarchyItemID { get { return ((IHierarchy)Item).HierarchyItemID; } }
    string IHierarchy.HierarchyItemTypeName { get { return ((IHierarchy)Item).HierarchyItemTypeName; } }
    IHierarchy IHierarchy.ParentHierarchyItem { get { return ((IHierarchy)Item).ParentHierarchyItem; } }
    IHierarchy[] IHierarchy.ChildHierarchyItems { get { return ((IHierarchy)Item).ChildHierarchyItems; } }
    string IHierarchy.ParentHierarchyIDs { get { return ((IHierarchy)Item).ParentHierarchyIDs; } }
    int IHierarchy.ParentHierarchyItemID { get { return ((IHierarchy)Item).ParentHierarchyItemID; } }
    bool IHierarchy.DoParticipateInResultCumulation { get { return true; } }
    void IHierarchy.RecalculateParentHierarchyIDs() { ((IHierarchy)Item).RecalculateParentHierarchyIDs(); }
    void IHierarchy.SetAndStoreNewParent(IHierarchy parent, AsynchronousMode asynchronousMode) { ((IHierarchy)Item).SetAndStoreNewParent(parent, asynchronousMode); }

    HierarchyRootType IHierarchy.RootType
    {
        get { return HierarchyRootType.NonRootElement; }
    }
    #endregion


    #region IOrderPosition

    /// <summary>
    /// Order-position reads and writes go straight to the wrapped item, so this holder keeps no
    /// position of its own.
    /// </summary>
    void IOrderPosition.StoreOrderPosition(OrderPositionStoreInformation storeInformation)
    {
        ((IOrderPosition)Item).StoreOrderPosition(storeInformation);
    }


    int IOrderPosition.OrderPosition
    {
        get
        {
            return this.Item.OrderPosition;
        }
        set
        {
            this.Item.OrderPosition = value;
        }
    }
    #endregion


    #region IOrderPositionExtended

    int IOrderPositionExtended.OrderPositionExtendedItemID { get { return ((IOrderPositionExtended)Item).OrderPositionExtendedItemID; } }
    string IOrderPositionExtended.OrderPositionExtendedItemTypeName { get { return ((IOrderPositionExtended)Item).OrderPositionExtendedItemTypeName; } }
    /// <summary>
    /// The table name is read from the item's own property, not through the interface.
    /// </summary>
    string IOrderPositionExtended.OrderPositionExtendedItemTableName { get { return Item.TableName; } }

    IOrderPositionExtended IOrderPositionExtended.ParentOrderPositionItem { get { return ((IOrderPositionExtended)Item).ParentOrderPositionItem; } }
    IOrderPositionExtended[] IOrderPositionExtended.ChildOrderPositionItems { get { return ((IOrderPositionExtended)Item).ChildOrderPositionItems; } }
    /// <summary>
    /// This member is public rather than an explicit interface member, so callers can reach it
    /// without casting.
    /// </summary>
    public IOrderPositionExtended[] SiblingOrderPositionItems { get { return ((IOrderPositionExtended)Item).SiblingOrderPositionItems; } }

    string IOrderPositionExtended.ParentHierarchyOrderPositions { get { return ((IOrderPositionExtended)this.Item).ParentHierarchyOrderPositions; } set { ((IOrderPositionExtended)this.Item).ParentHierarchyOrderPositions = value; } }
    string IOrderPositionExtended.FullOwnHierarchyOrderPositions { get { return ((IOrderPositionExtended)this.Item).FullOwnHierarchyOrderPositions; } }
    string IOrderPositionExtended.HeadingNumber { get { return ((IOrderPositionExtended)this.Item).HeadingNumber; } set { ((IOrderPositionExtended)this.Item).HeadingNumber = value; } }
    int IOrderPositionExtended.SiblingIndex { get { return ((IOrderPositionExtended)Item).SiblingIndex; } }

    void IOrderPositionExtended.RecalculateParentHierarchyOrderPositions(AsynchronousMode asynchronousMode) { ((IOrderPositionExtended)Item).RecalculateParentHierarchyOrderPositions(asynchronousMode); }
    void IOrderPositionExtended.RecalculateChildHierarchyOrderPositions(AsynchronousMode asynchronousMode) { ((IOrderPositionExtended)Item).RecalculateChildHierarchyOrderPositions(asynchronousMode); }

    void IOrderPositionExtended.RecalculateHeadingNumbers(AsynchronousMode asynchronousMode, Action successfullyFinished) { ((IOrderPositionExtended)Item).RecalculateHeadingNumbers(asynchronousMode, successfullyFinished); }

    Project IOrderPositionExtended.Project { get { return this.Item.Project; } }

    void IOrderPositionExtended.StoreParentHierarchyOrderPositionsAndHeadingNumbers(AsynchronousMode asynchronousMode)
    {
        ((IOrderPositionExtended)Item).StoreParentHierarchyOrderPositionsAndHeadingNumbers(asynchronousMode);
    }

    #endregion


    #region Drag&Drop

    /// <summary>
    /// A drop is valid only when every dragged holder is a test-case holder and the operation is
    /// Append or ShiftItems. In that case the answer depends on this target's own CanDragMe: Move
    /// if it is true, None if it is false. Any other combination goes to the base class.
    /// </summary>
    public override DragDropEffects CanDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
        bool isValid = sourceTih.ContainsOnlyTypesOf(typeof(TestCaseTreeItemHolder)) &&
          ((dropOperation == ExtendedTreeDropOperationType.Append) ||
           (dropOperation == ExtendedTreeDropOperationType.ShiftItems));

        if (isValid)
        {
            if (!CanDragMe)
                return DragDropEffects.None;
            return DragDropEffects.Move;
        }
        return base.CanDropOntoMe(sourceTih, dropOperation);
    }

    /// <summary>
    /// The nodes are moved in the tree first. Only then are the dragged items renumbered and their
    /// parent hierarchy IDs recalculated, so both steps see the new placement.
    /// </summary>
    public override void HandleDropOntoMe(TreeItemHolderBaseCollection sourceTih, ExtendedTreeDropOperationType dropOperation)
    {
        TreeView.DoDropElement(sourceTih.GetConnectedNodes(), ConnectedNode, dropOperation);

        IntelligentUpdateNodeNumbering(sourceTih.ToArray(), AsynchronousMode.AutoDetect);
        RecalculateParentHierarchyIds(sourceTih);
    }
    #endregion


    #region Multiselect

    /// <summary>
    /// The base class's multi-select delete runs before this item is removed and deleted.
    /// </summary>
    public override void MultiSelectDoDelete()
    {
        base.MultiSelectDoDelete();
        this.RemoveAndDelete();
    }

    #endregion


    #region TestCaseVariant handling

    /// <summary>
    /// Called with the variant hash taken before an edit, to bring the variant child nodes up to
    /// date. Nothing happens unless the project uses variants and the user shows them in the tree.
    /// If the hash is unchanged, the existing variant items are only reloaded. If it changed, the
    /// children are rebuilt.
    /// </summary>
    public void CheckRefillVariantChildNodes(string variantsHashBefore)
    {
        if (MainHost.Current.CurrentProject.Settings.UseTestVariants && MainHost.Current.CurrentUser.ProjectSettings.TreeShowVariants)
        {
            string hashNow = Item.Variants.CalculateHash();
            if (variantsHashBefore == hashNow)
            {
                // Variants are still the same. Only reload (esp. the name and the like), but do not readd the children.
                var testCaseNode = this.ConnectedNode;
                // When the only child is the dynamic placeholder, the variants have not been
                // loaded yet, so there is nothing to reload.
                if (testCaseNode.Nodes.Count > 0 &&
                        !TreeView.IsDynamicChildPlaceholderNode(testCaseNode.Nodes[0]))
                {
                    // The cast assumes that every real child of a test-case node is a variant
                    // holder.
                    foreach (TreeListNode variantNode in testCaseNode.Nodes)
                    {
                        ((TestCaseVariantTreeItemHolder)variantNode.Tag).Item.Reload();
                    }
                }
            }
            else
            {
                var driveNode = this.ConnectedNode;

                bool driveNodeExpanded = driveNode.Expanded;

                // A node that is collapsed and still shows only a placeholder is skipped, because
                // it will load fresh variants when it is expanded. A collapsed node with real
                // children is cleared back to a placeholder. An expanded node is also rebuilt at
                // once and then expanded again.
                if (driveNodeExpanded ||
                        (driveNode.Nodes.Count <= 0 ||
                                !TreeView.IsDynamicChildPlaceholderNode(driveNode.Nodes[0])))
                {
                    // The node is collapsed before clearing, so that clearing and adding the
                    // placeholder happen while the children are hidden.
                    driveNode.Expanded = false;
                    driveNode.Nodes.Clear();

                    ExtendedTreeListControl.AddDynamicChildDummyNode(driveNode);

                    if (driveNodeExpanded)
                    {
                        this.CheckRefreshDynamicChildren();
                        driveNode.Expanded = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds variant children only when the project and the user both enable variants, the context
    /// displays them, and the test case has more than one variant. A single variant never gets a
    /// child node. RealChildren adds one holder per variant, while DynamicChildOnly adds just the
    /// placeholder that loads them on expand.
    /// </summary>
    protected override void DoPopulateOrRefreshChildNodes(PopulateChildNodesMode childNodesMode)
    {
        if (MainHost.Current.CurrentProject.Settings.UseTestVariants && MainHost.Current.CurrentUser.ProjectSettings.TreeShowVariants)
        {
            switch (childNodesMode)
            {
                case PopulateChildNodesMode.RealChildren:
                    if (Context.DisplayTestCaseVariants && Item.HasMoreThanOneVariant)
                    {
                        foreach (TestCaseVariant variant in Item.Variants)
                        {
                            var childTih = new TestCaseVariantTreeItemHolder(Context);
                            childTih.Item = variant;
                            childTih.AddToParentNode(this.ConnectedNode);
                        }
                    }
                    break;
                case PopulateChildNodesMode.DynamicChildOnly:
                    if (Context.DisplayTestCaseVariants && Item.HasMoreThanOneVariant)
                    {
                        AddDynamicChildDummyNode();
                    }
                    break;
                default:
                    // Any mode other than the two handled here is rejected with
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(childNodesMode));
            }
        }
    }
    #endregion

}
