/*
 * Cut, copy and delete over a multi-selection, each paired with a flag saying whether that action
 * is currently allowed.
 */
using DevExpress.XtraTreeList;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew
{
    // ReSharper disable once InconsistentNaming
    internal interface IMultiSelectActions
    {
        bool MultiSelectCanCut { get; }
        bool MultiSelectCanCopy { get; }
        bool MultiSelectCanDelete { get; }

        void MultiSelectDoCut();
        void MultiSelectDoCopy();
        void MultiSelectDoDelete();
    }
}
