/*
 * A list of tree list nodes that can remember an owning TreeList. FirstNode returns null when the
 * list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Helper.ExtendedTree;

public sealed class MyTreeListNodeList : List<TreeListNode>
{
    public DevExpress.XtraTreeList.TreeList? Tree { get; set; }

    public TreeListNode? FirstNode => this.FirstOrDefault();

    /// <summary>
    /// A null sequence yields an empty list, and Tree stays null.
    /// </summary>
    public MyTreeListNodeList(IEnumerable<TreeListNode>? nodes)
    {
        if (nodes != null)
            AddRange(nodes);
    }

    public MyTreeListNodeList(DevExpress.XtraTreeList.TreeList? tree = null)
    {
        Tree = tree;
    }
}
