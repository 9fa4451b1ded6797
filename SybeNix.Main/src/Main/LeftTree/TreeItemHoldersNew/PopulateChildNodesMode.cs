/*
 * Chooses between filling in real child nodes or only a dynamic child.
 */
namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew
{
    public enum PopulateChildNodesMode
    {
        RealChildren,
        DynamicChildOnly
    }
}
