/*
 * Finds the first tree node that holds a workbook, redraws it synchronously so its review count is
 * current, and stops the traversal there.
 */
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using VelbeLio;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Main.Main.LeftTree.TreeItemHoldersNew.Workbook;

namespace SybeNix.Main.Main.LeftTree;

internal static class TreeReviewHelper
{
    public static void SetReviewCountToWorkbookTreeNode()
    {
        // The main form is recovered from its window handle and cast to MainForm to reach the main
        // tree.
        var mainForm = (MainForm)Control.FromHandle(AppHost.MainHost.Current.MainFormHandle);
        mainForm.MainTree.TreeView.Traverse(traverseInfo =>
        {
            if (traverseInfo.Node.Tag is WorkbookTreeItemHolder wbHolder)
            {
                wbHolder.UpdateToNode(AsynchronousMode.Synchronous);
                // Aborting after the first match means only one workbook node is updated.
                traverseInfo.TreeTraversalContinueType = ExtendedTreeTraversalContinueType.Abort;
            }
        });
    }
}
