/*
 * Sender-plus-arguments event signature that carries
 * AfterRefreshExtendedTreeDynamicChildrenEventArgs.
 */
using DevExpress.XtraTreeList;

namespace SybeNix.Main.Helper.ExtendedTree
{
    public delegate void AfterRefreshExtendedTreeDynamicChildsEventHandler(object sender, AfterRefreshExtendedTreeDynamicChildrenEventArgs e);
}
