/*
 * Event data carrying one tree list node, set at construction and read-only afterwards.
 */
using System;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

public class RefreshExtendedTreeDynamicChildrenEventArgs : EventArgs
{
    public RefreshExtendedTreeDynamicChildrenEventArgs(TreeListNode node)
    {
        Node = node;
    }

    public TreeListNode Node { get; }
}
