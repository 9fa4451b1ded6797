/*
 * Two-way answer for a tree traversal; Continue is the default zero value.
 */
namespace SybeNix.Main.Helper.ExtendedTree
{
    public enum ExtendedTreeTraversalContinueType
    {
        Continue,
        Abort
    }
}
