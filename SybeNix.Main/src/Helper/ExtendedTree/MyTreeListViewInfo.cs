/*
 * Tree list view info that leaves out the base select-image and state-image bound calculations for
 * a node whose matching image index is -1 while that image size is set.
 */
using System.Drawing;
using DevExpress.XtraTreeList.ViewInfo;

namespace SybeNix.Main.Helper.ExtendedTree;

public sealed class MyTreeListViewInfo : TreeListViewInfo
{
    public MyTreeListViewInfo(DevExpress.XtraTreeList.TreeList treeList) : base(treeList)
    {
    }

    protected override void CalcSelectImageBounds(RowInfo rInfo, Rectangle indentBounds)
    {
        // When the image size is empty, the base calculation runs regardless of the node's index.
        if (Size.Empty != RC.SelectImageSize && -1 == rInfo.Node.SelectImageIndex)
            return;

        base.CalcSelectImageBounds(rInfo, indentBounds);
    }

    protected override void CalcStateImageBounds(RowInfo rInfo, Rectangle indentBounds)
    {
        if (Size.Empty != RC.StateImageSize && -1 == rInfo.Node.StateImageIndex)
            return;

        base.CalcStateImageBounds(rInfo, indentBounds);
    }
}
