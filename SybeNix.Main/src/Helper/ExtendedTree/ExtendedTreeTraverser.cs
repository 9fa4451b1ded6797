/*
 * Two ways to receive each traversal step, a delegate or an interface, both given an
 * ExtendedTreeTraverseInfo.
 */
namespace SybeNix.Main.Helper.ExtendedTree
{
    // ReSharper disable MemberCanBePrivate.Global
    // ReSharper disable RedundantNameQualifier

    public delegate void ExtendedTreeTraverser(ExtendedTreeTraverseInfo traverseInfo);

    public interface IExtendedTreeTraverser
    {
        void TraverseNode(ExtendedTreeTraverseInfo info);
    }
}
