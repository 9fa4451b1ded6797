using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using SybeNix.Main.Helper.ExtendedControl;
using VelbeLio;

namespace SybeNix.Main.Helper.ExtendedTree;

/// <summary>
/// The program's tree list: the selection as a node list, back and forward navigation through the
/// nodes selected, child nodes loaded on first expand (a placeholder child until then), moving and
/// dropping nodes with their order positions stored, and bold nodes.
/// </summary>
public class ExtendedTreeListControl : TreeList
{
    /// <summary>Marks the placeholder child that makes a not yet loaded node expandable.</summary>

    private readonly List<TreeListNode> _navigationList = new List<TreeListNode>();
    private readonly HashSet<TreeListNode> _boldNodes = new HashSet<TreeListNode>();
    private int _navigationIndex = -1;
    private bool _navigating;
    private int _sortSuspensions;
    private bool _loaded;
    private FocusedNodeChangedEventHandler _focusedNodeChanged;

    public ExtendedTreeListControl()
    {
        base.FocusedNodeChanged += (sender, e) =>
        {
            addToNavigationList(e.Node);
            _focusedNodeChanged?.Invoke(this, e);
            NeedUpdateUI?.Invoke(this, EventArgs.Empty);
        };
        BeforeExpand += (sender, e) => CheckRefreshDynamicChildren(e.Node);
    }

    /// <summary>Raised when the selection changed, so that the commands are enabled anew.</summary>
    public event EventHandler NeedUpdateUI;

    public event EventHandler<RefreshExtendedTreeDynamicChildrenEventArgs> RefreshDynamicChildren;

    public new event FocusedNodeChangedEventHandler FocusedNodeChanged
    {
        add => _focusedNodeChanged += value;
        remove => _focusedNodeChanged -= value;
    }

    /// <summary>Raises FocusedNodeChanged for a selection that was set without a focus change.</summary>
    public void NotifyFocusedNodeChanged(FocusedNodeChangedEventArgs e) => _focusedNodeChanged?.Invoke(this, e);

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool WasDoubleClick { get; set; }

    public string EmptyText { get; set; } = string.Empty;

    public BorderStyles BorderStyle { get; set; }

    protected override void OnDoubleClick(EventArgs e)
    {
        WasDoubleClick = true;
        base.OnDoubleClick(e);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        if (!_loaded)
        {
            _loaded = true;
            OnLoaded();
        }
    }

    /// <summary>Called once, when the control is first created on screen.</summary>
    protected virtual void OnLoaded()
    {
    }

    /// <summary>Selects the node of the given object; a tree that holds no objects finds none.</summary>
    public virtual MyTreeListNodeList SelectOneObjectIntelligent(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase obj) => new MyTreeListNodeList(this);

    public virtual TreeListNode GetTestPlansRootNode() => null;

    public virtual TreeListNode GetTestUnitsRootNode() => null;

    #region Selection

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public MyTreeListNodeList SelectedNodes
    {
        get
        {
            var nodes = new MyTreeListNodeList(this);
            nodes.AddRange(Selection.Cast<TreeListNode>().Where(node => node.TreeList == this));
            return nodes;
        }
        set => SelectNodesIntelligent(value);
    }

    public void SelectOneNode(TreeListNode node)
    {
        FocusedNode = node;
    }

    /// <summary>Expands the node's parents, selects the node alone and scrolls it into view.</summary>
    public void SelectOneNodeIntelligent(TreeListNode node)
    {
        if (node == null)
        {
            SelectNodesIntelligent(null);
            return;
        }
        for (TreeListNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
        {
            parent.Expanded = true;
        }
        FocusedNode = node;
        MakeNodeVisible(node);
    }

    /// <summary>Selects the given nodes (none for null), the first of them focused and in view.</summary>
    public void SelectNodesIntelligent(MyTreeListNodeList nodes)
    {
        if (nodes == null || nodes.Count <= 0)
        {
            FocusedNode = null;
            Selection.Clear();
            return;
        }
        SelectOneNodeIntelligent(nodes[0]);
        foreach (TreeListNode node in nodes.Skip(1))
        {
            SelectNode(node);
        }
    }

    /// <summary>The texts of the focused node and its parents, from the root down.</summary>
    public string[] CurrentSelectedNodePath
    {
        get
        {
            TreeListNode node = FocusedNode ?? SelectedNodes.FirstNode;
            if (node == null)
            {
                return null;
            }
            var path = new List<string>();
            for (; node != null; node = node.ParentNode)
            {
                path.Insert(0, node.GetNodeText());
            }
            return path.ToArray();
        }
    }

    /// <summary>Follows a path of node texts from the roots down and selects the deepest node found.</summary>
    public void SelectNodePath(string[] path)
    {
        if (path == null || path.Length <= 0)
        {
            return;
        }
        TreeListNode found = null;
        IEnumerable<TreeListNode> level = Nodes;
        foreach (string text in path)
        {
            TreeListNode match = level.FirstOrDefault(node => node.GetNodeText() == text);
            if (match == null)
            {
                break;
            }
            found = match;
            CheckRefreshDynamicChildren(found);
            level = found.Nodes;
        }
        if (found != null)
        {
            SelectOneNodeIntelligent(found);
        }
    }

    #endregion

    #region Navigation

    private void addToNavigationList(TreeListNode node)
    {
        if (_navigating || node == null)
        {
            return;
        }
        if (_navigationIndex >= 0 && _navigationIndex < _navigationList.Count && _navigationList[_navigationIndex] == node)
        {
            return;
        }
        _navigationList.RemoveRange(_navigationIndex + 1, _navigationList.Count - _navigationIndex - 1);
        _navigationList.Add(node);
        _navigationIndex = _navigationList.Count - 1;
    }

    public bool CanNavigateBackward => _navigationIndex > 0;

    public bool CanNavigateForward => _navigationIndex >= 0 && _navigationIndex < _navigationList.Count - 1;

    public void NavigateBackward()
    {
        if (CanNavigateBackward)
        {
            navigateTo(_navigationIndex - 1);
        }
    }

    public void NavigateForward()
    {
        if (CanNavigateForward)
        {
            navigateTo(_navigationIndex + 1);
        }
    }

    private void navigateTo(int index)
    {
        _navigationIndex = index;
        _navigating = true;
        try
        {
            SelectOneNodeIntelligent(_navigationList[index]);
        }
        finally
        {
            _navigating = false;
        }
    }

    public void ClearNavigationList()
    {
        _navigationList.Clear();
        _navigationIndex = -1;
    }

    /// <summary>Removes the entries that match, e.g. the nodes of a deleted item.</summary>
    public void ClearNavigationList(Func<TreeListNode, bool> predicate)
    {
        TreeListNode current = _navigationIndex >= 0 ? _navigationList[_navigationIndex] : null;
        _navigationList.RemoveAll(node => predicate(node));
        _navigationIndex = current != null && _navigationList.Contains(current) ? _navigationList.IndexOf(current) : _navigationList.Count - 1;
    }

    #endregion

    #region Dynamic children

    /// <summary>Adds the placeholder child that shows the node as expandable before its children are loaded: the one
    /// child without a tag (the tree's walkers skip a child whose tag is null).</summary>
    public static void AddDynamicChildDummyNode(TreeListNode node)
    {
        if (node == null || node.Nodes.Cast<TreeListNode>().Any(child => child.Tag == null))
        {
            return;
        }
        node.TreeList.AppendNode(new object[] { string.Empty }, node, null);
    }

    public bool IsDynamicChildPlaceholderNode(TreeListNode node) => node != null && node.Tag == null;

    /// <summary>Gives a node without children the placeholder, so that it can be expanded.</summary>
    public void CheckAddDummyNode(TreeListNode node)
    {
        if (node != null && !node.HasChildren)
        {
            AddDynamicChildDummyNode(node);
        }
    }

    /// <summary>Loads the node's children now if it still holds the placeholder.</summary>
    public void CheckRefreshDynamicChildren(TreeListNode node)
    {
        // The placeholder is appended, so it need not be the first child.
        var placeholder = node?.Nodes.Cast<TreeListNode>().FirstOrDefault(IsDynamicChildPlaceholderNode);
        if (placeholder == null)
        {
            return;
        }
        BeginUpdate();
        try
        {
            node.Nodes.Remove(placeholder);
            OnRefreshDynamicChildren(new RefreshExtendedTreeDynamicChildrenEventArgs(node));
        }
        finally
        {
            EndUpdate();
        }
    }

    protected virtual void OnRefreshDynamicChildren(RefreshExtendedTreeDynamicChildrenEventArgs args)
    {
        RefreshDynamicChildren?.Invoke(this, args);
    }

    #endregion

    #region Traversal

    public void Traverse(ExtendedTreeTraverser traverser)
    {
        foreach (TreeListNode node in Nodes.Cast<TreeListNode>().ToList())
        {
            if (!traverse(node, traverser))
            {
                return;
            }
        }
    }

    public void Traverse(TreeListNode startNode, ExtendedTreeTraverser traverser)
    {
        if (startNode == null)
        {
            Traverse(traverser);
        }
        else
        {
            traverse(startNode, traverser);
        }
    }

    /// <summary>Visits the node, then its children, depth first; false once a visit aborted.</summary>
    private bool traverse(TreeListNode node, ExtendedTreeTraverser traverser)
    {
        if (IsDynamicChildPlaceholderNode(node))
        {
            return true;
        }
        var info = new ExtendedTreeTraverseInfo(node, node.Tag);
        traverser(info);
        if (info.TreeTraversalContinueType == ExtendedTreeTraversalContinueType.Abort)
        {
            return false;
        }
        foreach (TreeListNode child in node.Nodes.Cast<TreeListNode>().ToList())
        {
            if (!traverse(child, traverser))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>True if the node is the possible parent itself or lies below it.</summary>
    public bool IsChildNodeOf(TreeListNode node, TreeListNode possibleParent)
    {
        return node != null && possibleParent != null && (node == possibleParent || node.HasAsParent(possibleParent));
    }

    #endregion

    #region Moving and dropping

    public void BeginSort() => _sortSuspensions++;

    /// <summary>Sorts the tree once the last BeginSort ended.</summary>
    public void EndSort()
    {
        if (--_sortSuspensions <= 0)
        {
            _sortSuspensions = 0;
            Sort(Columns.FirstOrDefault());
        }
    }

    /// <summary>Moves the node one place up or down among its siblings and stores the new order.</summary>
    public void DoMoveElement(TreeListNode node, MoveDirection direction)
    {
        if (node == null)
        {
            return;
        }
        int index = GetNodeIndex(node);
        int newIndex = direction == MoveDirection.Up ? index - 1 : index + 1;
        TreeListNodes siblings = node.ParentNode?.Nodes ?? Nodes;
        if (newIndex < 0 || newIndex >= siblings.Count)
        {
            return;
        }
        SetNodeIndex(node, newIndex);
        storeOrderPositions(siblings);
        SelectOneNodeIntelligent(node);
    }

    /// <summary>
    /// Puts the dropped nodes into the target node as children, or before or after it as siblings,
    /// and stores the order of the siblings that received them.
    /// </summary>
    public void DoDropElement(TreeListNode[] sourceNodes, TreeListNode targetNode, ExtendedTreeDropOperationType operation)
    {
        if (sourceNodes == null || targetNode == null)
        {
            return;
        }
        BeginUpdate();
        try
        {
            foreach (TreeListNode source in sourceNodes.Where(source => source != null && !IsChildNodeOf(targetNode, source)))
            {
                if (operation == ExtendedTreeDropOperationType.MoveIntoAsChild)
                {
                    CheckRefreshDynamicChildren(targetNode);
                    MoveNode(source, targetNode, true);
                }
                else
                {
                    MoveNode(source, targetNode.ParentNode, true);
                    int targetIndex = GetNodeIndex(targetNode);
                    SetNodeIndex(source, operation == ExtendedTreeDropOperationType.ReorderAsSiblingBefore ? targetIndex : targetIndex + 1);
                }
            }
            TreeListNodes receivers = operation == ExtendedTreeDropOperationType.MoveIntoAsChild ? targetNode.Nodes : targetNode.ParentNode?.Nodes ?? Nodes;
            storeOrderPositions(receivers);
        }
        finally
        {
            EndUpdate();
        }
    }

    /// <summary>Numbers the siblings' order positions in their tree order and stores the ones that changed.</summary>
    private static void storeOrderPositions(TreeListNodes siblings)
    {
        int position = 0;
        foreach (TreeListNode sibling in siblings)
        {
            if (sibling.Tag is IOrderPosition orderPosition)
            {
                position++;
                if (orderPosition.OrderPosition != position)
                {
                    orderPosition.OrderPosition = position;
                    orderPosition.StoreOrderPosition(new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.Synchronous });
                }
            }
        }
    }

    #endregion

    /// <summary>Marks the node bold (e.g. the test run in progress); one bold node per tree.</summary>
    public void SetNodeBold(TreeListNode node)
    {
        _boldNodes.RemoveWhere(bold => bold.TreeList != this);
        if (node != null)
        {
            _boldNodes.Add(node);
        }
    }

    /// <summary>Takes the bold mark off the node again.</summary>
    public void SetNodeNonBold(TreeListNode node)
    {
        if (node != null)
        {
            _boldNodes.Remove(node);
        }
    }

    /// <summary>The checked nodes at every level, in tree order.</summary>
    public List<TreeListNode> CheckedNodes
    {
        get
        {
            var result = new List<TreeListNode>();
            void Collect(TreeListNodes nodes)
            {
                foreach (TreeListNode node in nodes)
                {
                    if (node.Checked)
                    {
                        result.Add(node);
                    }
                    Collect(node.Nodes);
                }
            }
            Collect(Nodes);
            return result;
        }
    }

    public int CheckedNodeCount => CheckedNodes.Count;

    /// <summary>The handle of the form the tree sits on, read on the UI thread.</summary>
    public IntPtr? GetFormHandleThreadSafe()
    {
        if (InvokeRequired)
        {
            return (IntPtr?)Invoke(new Func<IntPtr?>(GetFormHandleThreadSafe));
        }
        Form form = FindForm();
        return form != null && form.IsHandleCreated ? form.Handle : (IntPtr?)null;
    }

    /// <summary>
    /// Makes the order positions of each node's children (items that are IOrderPosition) strictly increasing top-down,
    /// storing each one it changes: 1, 1, 1, 5 becomes 1, 2, 3, 5. Then adjacent nodes hold adjacent positions.
    /// </summary>
    public void EnsureItemsOrderPositionsSet(object threadPoolManager)
    {
        void Ensure(TreeListNodes nodes)
        {
            var previous = -1;
            foreach (TreeListNode node in nodes)
            {
                if (node.Tag is IOrderPosition item)
                {
                    if (item.OrderPosition <= previous)
                    {
                        item.OrderPosition = previous + 1;
                        item.StoreOrderPosition(new OrderPositionStoreInformation { ThreadPoolManager = threadPoolManager, AsynchronousMode = AsynchronousMode.Synchronous });
                    }
                    previous = item.OrderPosition;
                }
                Ensure(node.Nodes);
            }
        }
        Ensure(Nodes);
    }

    /// <summary>Swaps the node's order position with the sibling above and moves it there.</summary>
    public void MoveItemUpByOne(TreeListNode node) => MoveItemBy(node, -1);

    /// <summary>Swaps the node's order position with the sibling below and moves it there.</summary>
    public void MoveItemDownByOne(TreeListNode node) => MoveItemBy(node, 1);

    private void MoveItemBy(TreeListNode node, int step)
    {
        var siblings = node.ParentNode?.Nodes ?? Nodes;
        var index = siblings.IndexOf(node);
        if (index + step < 0 || index + step >= siblings.Count) return;
        var other = siblings[index + step];
        if (node.Tag is IOrderPosition a && other.Tag is IOrderPosition b)
        {
            (a.OrderPosition, b.OrderPosition) = (b.OrderPosition, a.OrderPosition);
            var store = new OrderPositionStoreInformation { AsynchronousMode = AsynchronousMode.Synchronous };
            a.StoreOrderPosition(store);
            b.StoreOrderPosition(store);
        }
        SetNodeIndex(node, index + step);
    }
}
