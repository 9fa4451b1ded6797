/*
 * Maps business objects to the tree list nodes that show them, so a node can be found from an
 * object without walking the tree. Node holders report additions and removals, and Locate looks
 * the node up by a key built from the object's ID and runtime type name. Null or empty objects are
 * ignored on every public path.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using SybeNix.RuntimeBase.Code.Collections;
using SybeNix.Main.Helper.ExtendedTree;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Main.Main.LeftTree
{
    #region TreeMapLocatorNew

    public class TreeMapLocatorNew
    {
        /// <summary>
        /// Key is the formatted ID plus type name; the value keeps both the node and the object,
        /// though lookups return only the node.
        /// </summary>
        private readonly Dictionary<string, MyTuple<TreeListNode, DBObjectBase>> _map;

        public TreeMapLocatorNew(ExtendedTreeListControl treeView)
        {
            _map = new Dictionary<string, MyTuple<TreeListNode, DBObjectBase>>();
            TreeView = treeView;
        }

        public ExtendedTreeListControl TreeView { get; }

        public void NotifyAdded(TreeListNode node, DBObjectBase obj)
        {
            if (DBObjectBase.IsNullOrEmpty(obj))
                return;

            var key = generateKey(obj);
            // An indexer assignment, so registering the same object again replaces the earlier
            // node instead of throwing.
            _map[key] = new MyTuple<TreeListNode, DBObjectBase>(node, obj);
        }

        public void NotifyRemoved(DBObjectBase obj)
        {
            if (DBObjectBase.IsNullOrEmpty(obj))
                return;

            var key = generateKey(obj);
            _map.Remove(key);
        }

        /// <summary>
        /// Objects with no registered node are skipped, so the result can be shorter than the
        /// input; a null collection gives an empty list.
        /// </summary>
        public MyTreeListNodeList Locate(DBObjectBaseCollection objs)
        {
            var res = new MyTreeListNodeList(TreeView);

            if (objs != null)
                foreach (DBObjectBase obj in objs)
                {
                    TreeListNode node = Locate(obj);
                    if (node != null)
                        res.Add(node);
                }
            return res;
        }

        public TreeListNode Locate(DBObjectBase obj)
        {
            if (DBObjectBase.IsNullOrEmpty(obj))
                return null;

            var key = generateKey(obj);
            if (!_map.TryGetValue(key, out MyTuple<TreeListNode, DBObjectBase> tuple))
                return null;

            return tuple.Item1;
        }

        private static string generateKey(DBObjectBase obj)
        {
            if (DBObjectBase.IsNullOrEmpty(obj))
                throw new ArgumentNullException(nameof(obj));

            // For example, ID 7 on an object of type Folder gives "0007-Folder"; IDs longer than
            // four digits are written in full. Two objects with the same ID and type name share
            // one key.
            return $"{obj.ID:0000}-{obj.GetType().Name}";
        }

        public void Clear()
        {
            _map.Clear();
        }
    }

    #endregion
}
