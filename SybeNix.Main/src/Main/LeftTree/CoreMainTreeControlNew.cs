/*
 * Hosts the main left-hand tree of business objects and manages its filling, selection, keyboard
 * navigation, drag and drop, and result-status filtering. Fill clears the tree, rebuilds it from
 * the root through TreeRootPopulator, and restores the persisted selection path. Each node's Tag
 * is a TreeItemHolderBase, and sorting, drop rules and child loading are delegated to it. To
 * select an object, the code tries the TreeMapLocator first, then a walk down the object's
 * ancestor IDs, then a full traversal. Result-status visibility decisions are cached per object
 * and discarded at every Fill.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SybeNix.Main.AppHost;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Filtering;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeWindowsMain.Code.UI;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;
using Ralvenor.VoyagerLibrary.Core.WinForms.Common;

namespace SybeNix.Main.Main.LeftTree;
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public class CoreMainTreeControlNew : ExtendedTreeListControl
{
    /// <summary>
    /// Backing field for TreeMapLocator, created on first access and cleared at the start of every
    /// root population.
    /// </summary>
    private TreeMapLocatorNew bdr;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Built on first use by ShouldShowResultStatusObject from the current filter, and set back to
    /// null by ResetResultStatusMatcher so the next use picks up a changed filter.
    /// </summary>
    private ResultStatusTreeMatcher _resultStatusMatcher;
    private ResultStatusFilter _resultStatusFilter = new ResultStatusFilter();
    /// <summary>
    /// Cache of visibility decisions keyed by table name and ID joined with a colon, e.g. an object
    /// with ID 42 gets key "&lt;TableName&gt;:42". It is cleared on every Fill.
    /// </summary>
    private readonly Dictionary<string, bool> _resultStatusBranches = new Dictionary<string, bool>();

    public CoreMainTreeControlNew()
    {
        this.InitializeComponent();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
        // An empty string stops the control from showing placeholder text while the tree has no
        // nodes.
        base.EmptyText = string.Empty;
    }

    protected override void RaisePopupMenuShowing(PopupMenuShowingEventArgs e)
    {
        // Allow is forced to false both before and after the base call, so no popup menu appears
        // even if the base class or a handler switches it back on.
        e.Allow = false;
        base.RaisePopupMenuShowing(e);
        e.Allow = false;
    }

    /// <summary>
    /// Lazily creates the locator bound to this control; populateRoot clears it before each
    /// rebuild.
    /// </summary>
    internal TreeMapLocatorNew TreeMapLocator
    {
        [DebuggerStepThrough]
        get => this.bdr ?? (this.bdr = new TreeMapLocatorNew(this));
    }

    /// <summary>
    /// Derived from the current selection on every read; see getSelectionType for the empty and
    /// mixed cases.
    /// </summary>
    public TreeSelectionType CurrentSelectedType => getSelectionType(this.SelectedNodes);

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]
    public DBObjectBaseCollection CurrentSelectedObjects
    {
        get
        {
            // Returns null at design time, so designer code never touches project data.
            if (MainHost.IsDesignMode)
            {
                return (DBObjectBaseCollection)null;
            }
            DBObjectBaseCollection baseCollection = new DBObjectBaseCollection();
            // Every selected node must carry a TreeItemHolderBase in its Tag; the holder's Item is
            // collected, which may itself be null.
            baseCollection.AddRange(this.SelectedNodes.Cast<TreeListNode>().Select<TreeListNode, DBObjectBase>((Func<TreeListNode, DBObjectBase>)(node => ((TreeItemHolderBase)node.Tag).Item)));
            return baseCollection;
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IgnoreSelectionChanges { get; set; }

    public TreeItemHolderBaseCollection CurrentSelectedItemHolders
    {
        get
        {
            // An empty selection yields an empty collection, never null.
            if (this.SelectedNodes.Count <= 0)
            {
                return new TreeItemHolderBaseCollection();
            }
            TreeItemHolderBaseCollection holderBaseCollection = new TreeItemHolderBaseCollection();
            holderBaseCollection.AddRange(this.SelectedNodes.Cast<TreeListNode>().Select<TreeListNode, TreeItemHolderBase>((Func<TreeListNode, TreeItemHolderBase>)(selectedNode => (TreeItemHolderBase)selectedNode.Tag)));
            return holderBaseCollection;
        }
    }

    public TreeFilterInformation FilterInformation { get; private set; }

    public TreeFilterInformation FilterInformationIntelligent
    {
        // Falls back to the current project's NoFilter object, so callers never receive null while
        // a project is set.
        get => this.FilterInformation ?? MainHost.Current.CurrentProject.FilterManager.NoFilter;
    }

    public BarManager BarManager { get; private set; }

    /// <summary>
    /// The order matters: the result-status cache is reset before nodes are rebuilt, so stale
    /// visibility decisions are not reused. The selection is restored only after
    /// IgnoreSelectionChanges is back to false, because RestoreCurrentSelectedPage returns early
    /// while it is true. Focus-change listeners are notified once, after EndUpdate, with the first
    /// selected node (or null) as both the old and the new node.
    /// </summary>
    public void Fill()
    {
        this.ResetResultStatusMatcher();
        this.BeginUpdate();
        try
        {
            this.IgnoreSelectionChanges = true;
            try
            {
                this.Nodes.Clear();
                this.populateRoot();
            }
            finally
            {
                this.IgnoreSelectionChanges = false;
            }
            this.RestoreCurrentSelectedPage();
            this.ClearNavigationList();
        }
        finally
        {
            this.EndUpdate();
        }
        MyTreeListNodeList selectedNodes = this.SelectedNodes;
        TreeListNode to = selectedNodes.Count <= 0 ? (TreeListNode)null : selectedNodes[0];
        this.NotifyFocusedNodeChanged(new FocusedNodeChangedEventArgs(to, to));
    }

    /// <summary>
    /// Clears the node map before holders register nodes again. The BarManager is created once,
    /// attached to the hosting form, and handed to the holders through the context.
    /// </summary>
    private void populateRoot()
    {
        this.TreeMapLocator.Clear();
        if (!this.DesignMode && this.BarManager == null)
        {
            this.BarManager = new BarManager()
            {
                Form = (Control)this.FindForm()
            };
        }
        TreeItemHolderContext itemHolderContext = new TreeItemHolderContext(this.BarManager);
        new TreeRootPopulator(this).PopulateRoot(itemHolderContext);
    }

    private void CoreMainTreeControlNew_BeforeExpand(object sender, BeforeExpandEventArgs e)
    {
        this.protectDoubleClickOnNode(e);
    }

    private void CoreMainTreeControlNew_BeforeCollapse(object sender, BeforeCollapseEventArgs e)
    {
        this.protectDoubleClickOnNode(e);
    }

    /// <summary>
    /// Consumes the WasDoubleClick flag: the first expand after a double click is cancelled and the
    /// flag is reset, so only that one expand is blocked.
    /// </summary>
    private void protectDoubleClickOnNode(BeforeExpandEventArgs e)
    {
        if (!this.WasDoubleClick)
        {
            return;
        }
        e.CanExpand = false;
        this.WasDoubleClick = false;
    }

    /// <summary>
    /// Same as the expand overload, but cancels a single collapse after a double click.
    /// </summary>
    private void protectDoubleClickOnNode(BeforeCollapseEventArgs e)
    {
        if (!this.WasDoubleClick)
        {
            return;
        }
        e.CanCollapse = false;
        this.WasDoubleClick = false;
    }

    /// <summary>
    /// With no selection the result is Unselect when the current project is not loaded, otherwise
    /// Nothing. With a selection, the first node's NodeType is returned if all nodes share it. For
    /// example, two nodes of one type plus one of another type give DifferentTypes.
    /// </summary>
    private static TreeSelectionType getSelectionType(MyTreeListNodeList nodes)
    {
        if (nodes == null || nodes.Count <= 0)
        {
            return !MainHost.Current.CurrentProject.IsLoaded ? TreeSelectionType.Unselect : TreeSelectionType.Nothing;
        }
        TreeSelectionType selectionType = ((TreeItemHolderBase)nodes[0].Tag).NodeType;
        for (int index = 1; index < nodes.Count; ++index)
        {
            if (((TreeItemHolderBase)nodes[index].Tag).NodeType != selectionType)
            {
                return TreeSelectionType.DifferentTypes;
            }
        }
        return selectionType;
    }

    /// <summary>
    /// Persisting stores only the filter's ObjectID in the current user's project settings; a null
    /// filter stores null. When fill is true the whole tree is rebuilt with the new filter.
    /// </summary>
    public void SetFilterInformation(
      TreeFilterInformation filterInformation,
      bool fill,
      bool persist)
    {
        this.FilterInformation = filterInformation;
        if (persist)
        {
            User currentUser = MainHost.Current.CurrentUser;
            if (!SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty((DBObjectBase)currentUser) && currentUser != null)
            {
                currentUser.ProjectSettings.TreeFilterInformationObjectID = filterInformation?.ObjectID;
            }
        }
        if (!fill)
        {
            return;
        }
        this.Fill();
    }

    /// <summary>
    /// Nodes with a null Tag sort before those with a holder. Otherwise the parent node's holder
    /// decides the order of its children; for top-level nodes the first node's own holder is used
    /// as the comparer.
    /// </summary>
    private void CoreMainTreeControlNew_CompareNodeValues(
      object sender,
      CompareNodeValuesEventArgs e)
    {
        TreeItemHolderBase tag1 = (TreeItemHolderBase)e.Node1.Tag;
        TreeItemHolderBase tag2 = (TreeItemHolderBase)e.Node2.Tag;
        if (tag1 == null && tag2 == null)
        {
            e.Result = 0;
        }
        else if (tag1 == null)
        {
            e.Result = -1;
        }
        else if (tag2 == null)
        {
            e.Result = 1;
        }
        else
        {
            TreeListNode parentNode = e.Node1.ParentNode;
            if (parentNode == null)
            {
                e.Result = tag1.PerformSortComparison(tag1, tag2);
            }
            else
            {
                TreeItemHolderBase tag3 = (TreeItemHolderBase)parentNode.Tag;
                e.Result = tag3.PerformSortComparison(tag1, tag2);
            }
        }
    }

    /// <summary>
    /// Left collapses an expanded node, or else moves focus and selection to its parent. Right
    /// expands a collapsed node, or else moves to its first child. Handled is set only when a node
    /// is expanded or collapsed, so moves between nodes keep the default key handling.
    /// </summary>
    private void CoreMainTreeControlNew_KeyDown(object sender, KeyEventArgs e)
    {
        TreeListNode focusedNode = this.FocusedNode;
        if (focusedNode == null)
        {
            return;
        }
        Keys keyData1 = e.KeyData;
        Keys keys = Keys.Left;
        if (!(keyData1 == keys))
        {
            Keys keyData2 = e.KeyData;
            keys = Keys.Right;
            if (!(keyData2 == keys))
            {
                return;
            }
            if (focusedNode.Expanded)
            {
                if (!focusedNode.HasChildren)
                {
                    return;
                }
                this.FocusedNode = focusedNode.Nodes[0];
                // Clearing the selection first leaves only the newly focused node selected when
                // several nodes were selected.
                this.Selection.Clear();
                this.FocusedNode.Selected = true;
            }
            else
            {
                focusedNode.Expanded = true;
                e.Handled = true;
            }
        }
        else if (focusedNode.Expanded)
        {
            focusedNode.Expanded = false;
            e.Handled = true;
        }
        else
        {
            TreeListNode parentNode = focusedNode.ParentNode;
            if (parentNode == null)
            {
                return;
            }
            // A top-level node has no parent, so Left on a collapsed root node does nothing.
            this.FocusedNode = parentNode;
            this.Selection.Clear();
            this.FocusedNode.Selected = true;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Wires the expand, collapse, sort, drag-image and key handlers; it runs once, from the
    /// constructor.
    /// </summary>
    private void InitializeComponent()
    {
        ((ISupportInitialize)this).BeginInit();
        this.SuspendLayout();
        this.BeforeExpand += new BeforeExpandEventHandler(this.CoreMainTreeControlNew_BeforeExpand);
        this.BeforeCollapse += new BeforeCollapseEventHandler(this.CoreMainTreeControlNew_BeforeCollapse);
        this.CompareNodeValues += new CompareNodeValuesEventHandler(this.CoreMainTreeControlNew_CompareNodeValues);
        this.CalcNodeDragImageIndex += new CalcNodeDragImageIndexEventHandler(this.treeView_CalcNodeDragImageIndex);
        this.KeyDown += new KeyEventHandler(this.CoreMainTreeControlNew_KeyDown);
        ((ISupportInitialize)this).EndInit();
        this.ResumeLayout(false);
    }

    protected override void OnDragEnter(DragEventArgs e)
    {
        // The insert position is read from the DevExpress drag arguments before the base call and
        // is used to choose the drop operation.
        DXDragEventArgs dxDragEventArgs = ((TreeList)this).GetDXDragEventArgs(e);
        base.OnDragEnter(e);
        // Only drags that carry a TreeListNode can be accepted; anything else gets no effect.
        if (e.Data.GetDataPresent(typeof(TreeListNode)))
        {
            Point client = this.PointToClient(new Point(e.X, e.Y));
            TreeListHitInfo treeListHitInfo = this.CalcHitInfo(client);
            LogCentral.Current.Info($"[D&D] - OnDragEnter - Hit type = '{treeListHitInfo.HitInfoType}' ({DateTime.Now.Ticks})");
            TreeListNode node = treeListHitInfo.Node;
            if (node == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            TreeItemHolderBase tag = (TreeItemHolderBase)node.Tag;
            // Each selected node is checked on its own against the target. Any node for which
            // IsChildNodeOf holds, or that the target holder rejects, stops the loop with None.
            // Otherwise the effect left in place is the one computed for the last selected node.
            foreach (TreeListNode selectedNode in this.SelectedNodes)
            {
                if (this.IsChildNodeOf(node, selectedNode))
                {
                    e.Effect = DragDropEffects.None;
                    break;
                }
                TreeItemHolderBase holderBase = (TreeItemHolderBase)selectedNode.Tag;
                ExtendedTreeDropOperationType operationType = this.getDropOperationType(dxDragEventArgs.DragInsertPosition);
                e.Effect = tag.CanDropOntoMe(new TreeItemHolderBaseCollection()
                {
                    holderBase
                }, operationType);
                if (e.Effect == DragDropEffects.None)
                    break;
            }
        }
        else
            e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// Repeats the acceptance check of OnDragEnter on every mouse move, because the node under the
    /// cursor and the insert position change while dragging. Each outcome is logged with a tick
    /// count.
    /// </summary>
    protected override void OnDragOver(DragEventArgs e)
    {
        base.OnDragOver(e);
        DXDragEventArgs dragEventArgs = ((TreeList)this).GetDXDragEventArgs(e);
        ExtendedTreeDropOperationType operationType = this.getDropOperationType(dragEventArgs.DragInsertPosition);
        if (!e.Data.GetDataPresent(typeof(TreeListNode)))
        {
            LogCentral.Current.Info($"[D&D] - OnDragOver - Drop operation type = '{operationType}', NO TREELISTNODE data ({DateTime.Now.Ticks})");
            e.Effect = DragDropEffects.None;
        }
        else
        {
            Point client = this.PointToClient(new Point(e.X, e.Y));
            TreeListNode node = this.CalcHitInfo(client).Node;
            if (node == null)
            {
                LogCentral.Current.Info($"[D&D] - OnDragOver - Drop operation type = '{operationType}', node = NULL ({DateTime.Now.Ticks})");
                e.Effect = DragDropEffects.None;
            }
            else
            {
                LogCentral.Current.Info($"[D&D] - OnDragOver - Drop operation type = '{operationType}', node = '{node.GetDisplayText((object)0)}' ({DateTime.Now.Ticks})");
                foreach (TreeListNode selectedNode in this.SelectedNodes)
                {
                    if (this.IsChildNodeOf(node, selectedNode))
                    {
                        e.Effect = DragDropEffects.None;
                        break;
                    }
                    else
                    {
                        TreeItemHolderBase tag1 = (TreeItemHolderBase)node.Tag;
                        TreeItemHolderBase tag2 = (TreeItemHolderBase)selectedNode.Tag;
                        e.Effect = tag1.CanDropOntoMe(new TreeItemHolderBaseCollection()
                        {
                            tag2
                        }, operationType);
                        if (e.Effect == DragDropEffects.None)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the selected holders that pass the same checks as during the drag are handed to the
    /// target holder. The drop runs inside BeginSort and BeginUpdate, so the tree is re-sorted and
    /// redrawn once afterwards. The hit-tested node is used without a null check.
    /// </summary>
    protected override void OnDragDrop(DragEventArgs e)
    {
        if (e.Data.GetDataPresent(typeof(TreeListNode)))
        {
            Point client = this.PointToClient(new Point(e.X, e.Y));
            TreeListNode node = this.CalcHitInfo(client).Node;
            TreeItemHolderBase tag = (TreeItemHolderBase)node.Tag;
            TreeItemHolderBaseCollection holderBaseCollection = new TreeItemHolderBaseCollection();
            DXDragEventArgs dragEventArgs = ((TreeList)this).GetDXDragEventArgs(e);
            ExtendedTreeDropOperationType operationType = this.getDropOperationType(dragEventArgs.DragInsertPosition);
            foreach (TreeListNode selectedNode in this.SelectedNodes)
            {
                TreeItemHolderBase holderBase = (TreeItemHolderBase)selectedNode.Tag;
                if (!this.IsChildNodeOf(node, selectedNode) && tag.CanDropOntoMe(new TreeItemHolderBaseCollection()
                {
                    holderBase
                }, operationType) != DragDropEffects.None)
                    holderBaseCollection.Add(holderBase);
            }
            using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor(WaitCursorOption.ShortSleep))
            {
                this.BeginSort();
                this.BeginUpdate();
                try
                {
                    tag.HandleDropOntoMe(holderBaseCollection, operationType);
                }
                finally
                {
                    this.EndUpdate();
                    this.EndSort();
                }
            }
        }
        // The effect is reset after the drop has been handled, and also when no TreeListNode data
        // is present.
        e.Effect = DragDropEffects.None;
    }

    /// <summary>
    /// None is treated like AsChild, so a drop straight onto a node moves the items into it. Any
    /// other enum value throws.
    /// </summary>
    private ExtendedTreeDropOperationType getDropOperationType(
      DragInsertPosition direction)
    {
        LogCentral.Current.Info("[DRAGINSERTPOSITION] {0}.", (object)direction);
        switch (direction)
        {
            case DragInsertPosition.None:
            case DragInsertPosition.AsChild:
                return ExtendedTreeDropOperationType.MoveIntoAsChild;
            case DragInsertPosition.Before:
                return ExtendedTreeDropOperationType.ReorderAsSiblingBefore;
            case DragInsertPosition.After:
                return ExtendedTreeDropOperationType.ReorderAsSiblingAfter;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void treeView_CalcNodeDragImageIndex(
      object sender,
      CalcNodeDragImageIndexEventArgs e)
    {
    }

    /// <summary>
    /// The selection path is read as a string array from the user's dynamic project settings, or
    /// from the global storage when those are null. The key is the control's Name followed by
    /// ".MainTreeControl.SelectedNodePath". If anything gets selected, the first selected node is
    /// expanded and scrolled into view.
    /// </summary>
    public void RestoreCurrentSelectedPage()
    {
        if (this.IgnoreSelectionChanges)
            return;
        this.SelectNodePath(PersistanceHelper.DeserializeValue(MainHost.Current.CurrentProject.Settings.DynamicSettingsUser ?? PersistanceHelper.Storage, this.Name + ".MainTreeControl.SelectedNodePath") as string[]);
        MyTreeListNodeList selectedNodes = this.SelectedNodes;
        TreeListNode treeListNode = selectedNodes.Count > 0 ? selectedNodes[0] : (TreeListNode)null;
        if (treeListNode == null)
            return;
        treeListNode.Expanded = true;
        treeListNode.EnsureVisible(this);
    }

    /// <summary>
    /// Mirrors RestoreCurrentSelectedPage with the same key and storage choice. It saves nothing
    /// while selection changes are ignored, when nothing is selected, or when no path is available.
    /// FlushSynchron writes at once, which requires the chosen storage to be a
    /// PersistentDynamicSettings.
    /// </summary>
    public void StoreCurrentPageSelection()
    {
        if (this.IgnoreSelectionChanges || this.SelectedNodes.Count <= 0)
            return;
        string[] selectedNodePath = this.CurrentSelectedNodePath;
        if (selectedNodePath == null)
            return;
        IPersistentPairStorage dynamicSettingsUser = MainHost.Current.CurrentProject.Settings.DynamicSettingsUser;
        IPersistentPairStorage storage = dynamicSettingsUser ?? PersistanceHelper.Storage;
        PersistanceHelper.SerializeValue(storage, this.Name + ".MainTreeControl.SelectedNodePath", (object)selectedNodePath);
        ((PersistentDynamicSettings)storage).FlushSynchron();
    }

    /// <summary>
    /// After the base handling, the node's holder reloads its own dynamic children.
    /// </summary>
    protected override void OnRefreshDynamicChildren(
      RefreshExtendedTreeDynamicChildrenEventArgs args)
    {
        base.OnRefreshDynamicChildren(args);
        ((TreeItemHolderBase)args.Node.Tag).RefreshDynamicChildren();
    }

    public override TreeListNode GetTestPlansRootNode()
    {
        return this.findRootNodeWithTagType(typeof(TestPlanRootTreeItemHolder));
    }

    public override TreeListNode GetTestUnitsRootNode()
    {
        return this.findRootNodeWithTagType(typeof(SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.TestUnitsAndCases.TestUnitRootTreeItemHolder));
    }

    /// <summary>
    /// Searches only top-level nodes and needs an exact runtime type match of the Tag, so a
    /// subclass of the given type is not found. Returns null when there is no match.
    /// </summary>
    private TreeListNode findRootNodeWithTagType(Type type)
    {
        return this.Nodes.FirstOrDefault<TreeListNode>((Func<TreeListNode, bool>)(node =>
        {
            object tag = node.Tag;
            return tag != null && tag.GetType() == type;
        }));
    }

    /// <summary>
    /// Walks down from the test-plan or test-unit root along the object's ancestor IDs, loading
    /// children at each level before scanning them. Fewer than two top-level nodes gives an empty
    /// result. For example, with three ancestor IDs where the first two are found and the third is
    /// not, the result carries the second ancestor's node as FurtherStartSearchingNode.
    /// </summary>
    internal LocateResult LocateObjectInHierarchy(IHierarchy objectToLocate)
    {
        if (objectToLocate == null || this.Nodes.Count < 2)
            return new LocateResult();
        TreeListNode parentNode = objectToLocate.RootType == HierarchyRootType.TestPlan ? this.GetTestPlansRootNode() : this.GetTestUnitsRootNode();
        string str = objectToLocate.ParentHierarchyIDs;
        // When the stored ancestor ID string is empty, it is recalculated from the object.
        if (string.IsNullOrEmpty(str))
            str = HierarchyHelper.RecalculateParentHierarchyIDs(objectToLocate);
        string[] strArray = HierarchyHelper.SplitHierarchyIDs(str);
        // Becomes true once any ancestor has been matched. It decides between an empty result and
        // a partial one.
        bool flag = false;
        foreach (string hierarchyId in strArray)
        {
            (int id, string typeName) = HierarchyHelper.SplitHierarchyID(hierarchyId);
            // Marks whether this level matched, so the outer loop can tell that it must stop.
            bool abort = false;
            CheckRefreshDynamicChildren(parentNode);
            foreach (TreeListNode node in parentNode.Nodes)
            {
                TreeItemHolderBase tag = (TreeItemHolderBase)node.Tag;
                // A match needs both the holder ID and the hierarchy item type name, since items
                // of different types can share an ID.
                if (tag.ID == id)
                {
                    if (tag.Item is IHierarchy hierarchy && hierarchy.HierarchyItemTypeName == typeName)
                    {
                        parentNode = node;
                        CheckRefreshDynamicChildren(parentNode);
                        flag = true;
                        abort = true;
                        break;
                    }
                }
            }
            if (!abort)
            {
                if (!flag)
                    return new LocateResult();
                return new LocateResult() { FurtherStartSearchingNode = parentNode };
            }
        }
        // After the ancestor walk, the object itself is searched for among the children of the
        // deepest node, by runtime type and HierarchyItemID. An object without ancestors is
        // looked for among the root's children, which are loaded first as well.
        CheckRefreshDynamicChildren(parentNode);
        foreach (TreeListNode node in parentNode.Nodes)
        {
            TreeItemHolderBase tag = (TreeItemHolderBase)node.Tag;
            // Compares the holder item's ID with HierarchyItemID, and requires the runtime type to
            // be identical.
            if (tag != null && tag.Item.GetType() == objectToLocate.GetType() && tag.Item.ID == objectToLocate.HierarchyItemID)
                return new LocateResult() { ExactMatchingNode = node };
        }
        if (!flag)
            return new LocateResult();
        return new LocateResult() { FurtherStartSearchingNode = parentNode };
    }

    public ResultStatusFilter ResultStatusFilter => this._resultStatusFilter;

    /// <summary>
    /// The user's saved result-status filter is used only when a user exists and the project's
    /// permissions allow it; otherwise a new filter is used. Clearing the cache and the matcher
    /// makes the next visibility check start afresh.
    /// </summary>
    private void ResetResultStatusMatcher()
    {
        User currentUser = MainHost.Current.CurrentUser;
        this._resultStatusFilter = currentUser != null && ResultStatusFilterPermissions.CanUse(MainHost.Current.CurrentProject, currentUser) ? currentUser.ProjectSettings.ResultStatusFilter : new ResultStatusFilter();
        this._resultStatusBranches.Clear();
        this._resultStatusMatcher = (ResultStatusTreeMatcher)null;
    }

    /// <summary>
    /// When the filter is inactive, every item is shown. When it is active,
    /// TestTemplateTreeItemHolder nodes are always hidden and all other holders are decided by
    /// their Item.
    /// </summary>
    internal bool ShouldShowResultStatusItem(TreeItemHolderBase holder)
    {
        return !this.ResultStatusFilter.IsActive || !(holder is TestTemplateTreeItemHolder) && this.ShouldShowResultStatusObject(holder.Item);
    }

    /// <summary>
    /// A null item is shown. Cached decisions are returned directly; otherwise a rule chosen by the
    /// item's type is applied and its result cached. Planned items in template context are hidden.
    /// Runs must be viewable and match. Environments and plans are shown when any of their filtered
    /// runs is viewable and matches. Containers are decided recursively, and other types are shown.
    /// The first matching case wins, so the order of the cases matters.
    /// </summary>
    private bool ShouldShowResultStatusObject(DBObjectBase item)
    {
        if (item == null)
            return true;
        Project currentProject = MainHost.Current.CurrentProject;
        User currentUser = MainHost.Current.CurrentUser;
        if (this._resultStatusMatcher == null)
            this._resultStatusMatcher = new ResultStatusTreeMatcher(currentProject, currentUser, this.ResultStatusFilter);
        // Including the table name keeps objects from different tables with the same ID from
        // sharing a cache entry.
        string key = item.TableName + ":" + item.ID.ToString();
        bool flag;
        if (this._resultStatusBranches.TryGetValue(key, out flag))
            return flag;
        TestRunTreeController runs = new TestRunTreeController(currentProject, currentUser);
        switch (item)
        {
            case PlannedTestCaseVariant plannedTestCaseVariant:
                flag = !plannedTestCaseVariant.PlannedTestCase.IsTemplateContext && this._resultStatusMatcher.Matches(plannedTestCaseVariant);
                break;
            case PlannedTestCase plannedTestCase:
                flag = !plannedTestCase.IsTemplateContext && this._resultStatusMatcher.Matches(plannedTestCase);
                break;
            case PlannedTestUnit plannedTestUnit:
                flag = !plannedTestUnit.IsTemplateContext && this._resultStatusMatcher.Matches(plannedTestUnit);
                break;
            case TestRun testRun:
                flag = runs.CanViewTestRun(testRun) && this._resultStatusMatcher.Matches(testRun);
                break;
            case TestEnvironment testEnvironment:
                flag = this.FilterInformationIntelligent.GetFilteredTestRuns(testEnvironment).Any<TestRun>((Func<TestRun, bool>)(run => runs.CanViewTestRun(run) && this._resultStatusMatcher.Matches(run)));
                break;
            case TestPlan testPlan:
                flag = this.FilterInformationIntelligent.GetFilteredTestRuns(testPlan).Any<TestRun>((Func<TestRun, bool>)(run => runs.CanViewTestRun(run) && this._resultStatusMatcher.Matches(run)));
                break;
            case TestContainer testContainer:
                flag = this.MatchesResultStatusContainer(testContainer);
                break;
            default:
                flag = true;
                break;
        }
        this._resultStatusBranches[key] = flag;
        return flag;
    }

    /// <summary>
    /// A container is shown when any viewable child plan, or any viewable child container, is
    /// shown. Inactive child containers are skipped when the user hides inactive items. Both checks
    /// go through ShouldShowResultStatusObject, so each branch is cached.
    /// </summary>
    private bool MatchesResultStatusContainer(TestContainer container)
    {
        Project currentProject = MainHost.Current.CurrentProject;
        User user = MainHost.Current.CurrentUser;
        TestPlanTreeController plans = new TestPlanTreeController(currentProject, user);
        TestContainerTreeController containers = new TestContainerTreeController(currentProject, user);
        return container.ChildTestPlans.Any<TestPlan>((Func<TestPlan, bool>)(plan => plans.CanViewTestPlan(plan) && this.ShouldShowResultStatusObject((DBObjectBase)plan))) || container.ChildTestContainers.Any<TestContainer>((Func<TestContainer, bool>)(child =>
        {
            if (!user.ProjectSettings.TreeShowInactiveItems && !child.IsActive || !containers.CanViewTestContainer(child))
                return false;
            return this.ShouldShowResultStatusObject((DBObjectBase)child);
        }));
    }

    /// <summary>
    /// Tries the object, then each hierarchy parent in turn, until something can be selected. For
    /// example, if a test case is not in the tree but its parent unit is, the unit's node is
    /// returned. An object that is not an IHierarchy is tried only once. If nothing matches, an
    /// empty list is returned.
    /// </summary>
    public MyTreeListNodeList SelectOneObjectOrParentIntelligent(
      DBObjectBase obj,
      MyTreeListNodeList nodesToStartSearchingAt)
    {
        while (obj != null)
        {
            MyTreeListNodeList treeListNodeList = this.SelectOneObjectIntelligent(obj, nodesToStartSearchingAt);
            if (treeListNodeList.Count > 0)
                return treeListNodeList;
            obj = (obj as IHierarchy)?.ParentHierarchyItem as DBObjectBase;
        }
        return new MyTreeListNodeList((TreeList)this);
    }

    public override MyTreeListNodeList SelectOneObjectIntelligent(DBObjectBase obj) => SelectOneObjectIntelligent(obj, null);

    /// <summary>
    /// A null object clears the selection. Otherwise three lookups are tried in order: the
    /// TreeMapLocator, LocateObjectInHierarchy, and finally a traversal that starts from the
    /// partial hierarchy match, all root nodes, or the first given start node. It returns the
    /// selected node in a list, or an empty list.
    /// </summary>
    public MyTreeListNodeList SelectOneObjectIntelligent(
      DBObjectBase obj,
      MyTreeListNodeList nodesToStartSearchingAt)
    {
        if (obj == null)
        {
            this.SelectedNodes = (MyTreeListNodeList)null;
            return new MyTreeListNodeList((TreeList)this);
        }
        TreeListNode node = this.TreeMapLocator.Locate(obj);
        if (node == null)
        {
            LocateResult nodeResult = this.LocateObjectInHierarchy(obj as IHierarchy);
            if (nodeResult.ExactMatchingNode == null)
            {
                using (new Ralvenor.VoyagerLibrary.Core.WinForms.Common.WaitCursor((Control)this, WaitCursorOption.ShortSleep))
                {
                    MyTreeListNodeList nodesToSearch = new MyTreeListNodeList((TreeList)this);
                    if (nodeResult.FurtherStartSearchingNode != null)
                    {
                        nodesToSearch.Add(nodeResult.FurtherStartSearchingNode);
                    }
                    else
                    {
                        // Without a partial match, all root nodes are searched when no start list
                        // is given, but only the first node of a given list. An empty list leaves
                        // nothing to search.
                        if (nodesToStartSearchingAt == null && this.Nodes.Count > 0)
                        {
                            foreach (TreeListNode rootNode in this.Nodes)
                                nodesToSearch.Add(rootNode);
                        }
                        else if (nodesToStartSearchingAt != null && nodesToStartSearchingAt.Count > 0)
                        {
                            nodesToSearch.Add(nodesToStartSearchingAt[0]);
                        }
                    }
                    bool found = false;
                    foreach (TreeListNode startNode in nodesToSearch)
                    {
                        this.Traverse(startNode, (ExtendedTreeTraverser)(traverseInfo =>
                        {
                            // A match needs the same runtime type and ID. It is selected right
                            // away and the traversal is aborted. Nodes without an Item let the
                            // traversal continue.
                            TreeItemHolderBase tag = (TreeItemHolderBase)traverseInfo.Node.Tag;
                            if (tag.Item != null)
                            {
                                if (tag.Item.GetType() == obj.GetType() && tag.Item.ID == obj.ID)
                                {
                                    this.SelectOneNodeIntelligent(traverseInfo.Node);
                                    found = true;
                                    node = traverseInfo.Node;
                                    traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
                                }
                            }
                            else
                                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
                        }));
                        if (found)
                            break;
                    }
                    if (!found)
                        LogCentral.Current.Info("Selecting object '{0}' ('{1}') failed, because object was not found in tree.", (object)obj.ID, (object)obj.TableName);
                    // Here the selection already happened inside the traversal, so the list is
                    // only returned.
                    return node != null ? new MyTreeListNodeList((TreeList)this)
                    {
                        node
                    } : new MyTreeListNodeList((TreeList)this);
                }
            }
            else
            {
                MyTreeListNodeList treeListNodeList;
                // Reached only when LocateObjectInHierarchy found the exact node, which is then
                // selected.
                if (nodeResult.ExactMatchingNode != null)
                    treeListNodeList = new MyTreeListNodeList((TreeList)this)
                    {
                        nodeResult.ExactMatchingNode
                    };
                else
                    treeListNodeList = new MyTreeListNodeList((TreeList)this);
                MyTreeListNodeList nodes = treeListNodeList;
                this.SelectNodesIntelligent(nodes);
                return nodes;
            }
        }
        else
        {
            // The locator found the node directly, so no searching is done.
            MyTreeListNodeList nodes = node != null ? new MyTreeListNodeList((TreeList)this)
            {
                node
            } : new MyTreeListNodeList((TreeList)this);
            this.SelectNodesIntelligent(nodes);
            return nodes;
        }
    }

    /// <summary>
    /// Finds the node but does not select it. Without a start node, only the subtree of the first
    /// root node is searched. Each visited node is logged, indented by its level, with its item ID
    /// and type. Returns null when nothing matches.
    /// </summary>
    public TreeListNode LocateNodeIntelligent(
      DBObjectBase obj,
      TreeListNode nodeToStartSearchingAt)
    {
        if (obj == null)
            return (TreeListNode)null;
        if (nodeToStartSearchingAt == null && this.Nodes.Count > 0)
            nodeToStartSearchingAt = this.Nodes[0];
        TreeListNode result = null;
        this.Traverse(nodeToStartSearchingAt, (ExtendedTreeTraverser)(traverseInfo =>
        {
            TreeItemHolderBase tag = (TreeItemHolderBase)traverseInfo.Node.Tag;
            LogCentral.Current.Info((new StringBuilder().Append(' ', traverseInfo.Node.Level).ToString() + " " + (tag.Item?.ID.ToString((IFormatProvider)CultureInfo.InvariantCulture) ?? "(null)") + ", " + (tag.Item?.GetType().ToString() ?? "(null)")));
            if (tag.Item != null && tag.Item.GetType() == obj.GetType() && tag.Item.ID == obj.ID)
            {
                result = traverseInfo.Node;
                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
            }
            else
                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Continue;
        }));
        return result;
    }
}
