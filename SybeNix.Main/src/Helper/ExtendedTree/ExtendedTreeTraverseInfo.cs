/*
 * Holds per-node data for a tree list traversal: the node, an optional tag and a settable
 * TreeTraversalContinueType. ExtendedTreeTraverserDelegateWrapper adapts an ExtendedTreeTraverser
 * delegate to IExtendedTreeTraverser by passing each TraverseNode call straight to the delegate.
 */
namespace SybeNix.Main.Helper.ExtendedTree;

public class ExtendedTreeTraverseInfo
{
    public ExtendedTreeTraverseInfo(DevExpress.XtraTreeList.Nodes.TreeListNode node, object tag)
    {
        Node = node;
        Tag = tag;
    }

    /// <summary>
    /// Tag is null when an instance is built with this constructor.
    /// </summary>
    public ExtendedTreeTraverseInfo(DevExpress.XtraTreeList.Nodes.TreeListNode node) : this(node, null)
    {
    }

    public DevExpress.XtraTreeList.Nodes.TreeListNode Node { get; }

    public ExtendedTreeTraversalContinueType TreeTraversalContinueType { get; set; }

    public object Tag { get; }
}

public sealed class ExtendedTreeTraverserDelegateWrapper : IExtendedTreeTraverser
{
    private ExtendedTreeTraverser traverser;

    public ExtendedTreeTraverserDelegateWrapper(ExtendedTreeTraverser traverser)
    {
        this.traverser = traverser;
    }

    public void TraverseNode(ExtendedTreeTraverseInfo traverseInfo)
    {
        traverser(traverseInfo);
    }
}
