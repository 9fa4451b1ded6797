/*
 * Carries data for tree item holder events and aggregates: a tree node after an update, a popup
 * menu filled in by a handler, and a bag of extra column data tied to a test case holder.
 */
using System;
using DevExpress.XtraTreeList.Nodes;

namespace SybeNix.Main.Main.LeftTree.TreeItemHoldersNew
{
    public class AfterUpdateToNodeEventArgs : EventArgs
    {
        public AfterUpdateToNodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }

    public class AggregateAdditionalColumnDataModel
    {
        public AggregateAdditionalColumnDataModel()
        {
            Data = new System.Collections.Generic.Dictionary<string, object>();
        }

        public TestUnitsAndCases.TestCaseTreeItemHolder TestCaseTreeItemHolder { get; set; }
        public System.Collections.Generic.Dictionary<string, object> Data { get; set; }
        /// <summary>
        /// Left unset by the constructor, so it stays null until a caller assigns a handle.
        /// </summary>
        public IntPtr? FormHandle { get; set; }
    }

    public class NeedPopupMenuEventArgs : EventArgs
    {
        public TreeItemPopupMenus.TreeItemHolderBasePopupMenu PopupMenu { get; set; }
    }
}
