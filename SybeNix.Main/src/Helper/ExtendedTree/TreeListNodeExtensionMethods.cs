/*
 * Extension helpers for tree list nodes. They make a node visible, read its first-column text,
 * select it alone, remove it from its parent or root collection, append nodes to a
 * MyTreeListNodeList, find its index among siblings and move it under a new parent. RemoveNode
 * returns quietly on a null node; every other helper throws ArgumentNullException on a null node,
 * list or tree argument.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

internal static class TreeListNodeExtensionMethods
{
    public static void EnsureVisible(this TreeListNode node, TreeList treeList)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node));

        if (treeList == null)
            throw new ArgumentNullException(nameof(treeList));

        // A NullReferenceException raised while showing the node is swallowed, so that exception
        // never reaches the caller.
        try
        {
            node.Visible = true;
            treeList.MakeNodeVisible(node);
        }
        catch (NullReferenceException)
        {
        }
    }

    public static string? GetNodeText(this TreeListNode node)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node));
        // A node that is not attached to a TreeList yields null. Otherwise the first column's
        // value is returned, or null if that value is not a string.
        return node.TreeList == null
            ? null
            : node[0] as string;
    }

    public static void SelectNode(this TreeListNode node, TreeList treeList)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node));

        if (treeList == null)
            throw new ArgumentNullException(nameof(treeList));

        // Clearing first leaves the node as the only selected one. AddRemove toggles, so without
        // the clear an already-selected node would be deselected.
        treeList.Selection.Clear();
        treeList.Selection.AddRemove(node);
        treeList.FocusedNode = node;
    }

    public static void RemoveNode(this TreeListNode node, TreeList? treeList)
    {
        if (node == null)
            return;

        // A root node has no parent and is removed from treeList.Nodes. If treeList is null, a
        // root node stays in place.
        if (node.ParentNode == null)
            treeList?.Nodes.Remove(node);
        else
            node.ParentNode.Nodes.Remove(node);
    }

    public static void AddNodeRange(this MyTreeListNodeList nodes, IEnumerable<TreeListNode> nodesToAdd)
    {
        if (nodes == null)
            throw new ArgumentNullException(nameof(nodes));

        if (nodesToAdd == null)
            throw new ArgumentNullException(nameof(nodesToAdd));

        foreach (TreeListNode node in nodesToAdd)
        {
            nodes.Add(node);
        }
    }

    public static int GetIndex(this TreeListNode node, TreeList treeList)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node));

        if (treeList == null)
            throw new ArgumentNullException(nameof(treeList));

        // Example: the second child of its parent yields 1. A node not found among the siblings
        // with == yields -1.
        TreeListNodes nodes = node.ParentNode == null
            ? treeList.Nodes
            : node.ParentNode.Nodes;

        int index = 0;
        foreach (TreeListNode sibling in nodes)
        {
            if (sibling == node)
                return index;
            index++;
        }

        return -1;
    }

    public static void MoveNodeToNewParent(this TreeListNode nodeToMove, TreeListNode newParentNode,
                                           TreeList sourceTreeList)
    {
        if (nodeToMove == null)
            throw new ArgumentNullException(nameof(nodeToMove));

        if (newParentNode == null)
            throw new ArgumentNullException(nameof(newParentNode));

        if (sourceTreeList == null)
            throw new ArgumentNullException(nameof(sourceTreeList));

        // The move is done by sourceTreeList.MoveNode. Whether a node from another tree can be
        // moved depends on that call.
        sourceTreeList.MoveNode(nodeToMove, newParentNode);
    }
}
