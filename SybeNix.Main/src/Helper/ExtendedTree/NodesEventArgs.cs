/*
 * Event data carrying an array of tree list nodes, which may be null.
 */
using System;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

public class NodesEventArgs : EventArgs
{
    public NodesEventArgs(TreeListNode[]? nodes)
    {
        Nodes = nodes;
    }

    public TreeListNode[]? Nodes { get; }
}
