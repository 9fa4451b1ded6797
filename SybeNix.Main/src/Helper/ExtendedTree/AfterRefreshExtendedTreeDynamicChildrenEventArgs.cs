using System;

using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

/// <summary>
/// Carries the tree node whose dynamic children were refreshed. The node is stored as given,
/// without a null check.
/// </summary>
public class AfterRefreshExtendedTreeDynamicChildrenEventArgs : EventArgs
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="node">The node that has been refreshed.</param>
    public AfterRefreshExtendedTreeDynamicChildrenEventArgs(TreeListNode node)
    {
        this.Node = node;
    }

    /// <summary>
    /// The node that has been refreshed.
    /// </summary>
    public TreeListNode Node { get; }
}
