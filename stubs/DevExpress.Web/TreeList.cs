// Stand-in for the vendor's tree list (DevExpress.Web.ASPxTreeList) in virtual mode: the page's handlers create each
// node's children (VirtualModeCreateChildren) and configure each node (VirtualModeNodeCreating); the expanded and
// focused nodes are posted with the form, and expanding a node asks the server through a callback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxTreeList
{
    public enum TreeListRowKind { Data, Header, Footer, GroupFooter, Preview, EditForm, Error }

    public class TreeListColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public int VisibleIndex { get; set; }
        public bool Visible { get; set; } = true;
        /// <summary>
        /// This stub never applies Width to the rendered cells, unlike the library.
        /// </summary>
        public Unit Width { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TreeListDataCellTemplateContainer))]
        public ITemplate DataCellTemplate { get; set; }

        internal virtual string Key => Name ?? Caption;
    }

    public class TreeListDataColumn : TreeListColumn
    {
        public string FieldName { get; set; }
        internal override string Key => Name ?? FieldName ?? Caption;
    }

    public class TreeListTextColumn : TreeListDataColumn { }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn this[string name] => this.FirstOrDefault(c => c.Key == name || (c as TreeListDataColumn)?.FieldName == name);
    }

    public class TreeListDataCellTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal TreeListDataCellTemplateContainer(TreeListNode node, TreeListColumn column)
        {
            Node = node;
            Column = column;
        }

        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public string NodeKey => Node.Key;
        private object _dataItem;

        /// <summary>The node's values as a row, so that Eval("Field") in the template reads them.</summary>
        public object DataItem
        {
            get
            {
                if (_dataItem == null)
                {
                    var table = new System.Data.DataTable();
                    foreach (var value in Node.Values)
                        table.Columns.Add(value.Key, typeof(object));
                    table.Rows.Add(Node.Values.Values.ToArray());
                    _dataItem = table.DefaultView[0];
                }

                return _dataItem;
            }
        }
        public int DataItemIndex => Node.Index;
        public int DisplayIndex => Node.Index;
        public string Text => Convert.ToString(Node.GetValue((Column as TreeListDataColumn)?.FieldName ?? string.Empty), CultureInfo.CurrentCulture);

        public object GetValue(string fieldName) => Node.GetValue(fieldName);

        public object Eval(string fieldName) => Node.GetValue(fieldName);
    }

    /// <summary>A node: its key, its values, its node object and its children once created.</summary>
    public class TreeListNode
    {
        private readonly ASPxTreeList _owner;
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal List<TreeListNode> Children;

        internal TreeListNode(ASPxTreeList owner, TreeListNode parent, object dataItem)
        {
            _owner = owner;
            ParentNode = parent;
            DataItem = dataItem;
            Level = parent == null ? 0 : parent.Level + 1;
        }

        public string Key { get; internal set; }
        public object DataItem { get; }
        public TreeListNode ParentNode { get; }
        public int Level { get; }
        public bool IsLeaf { get; internal set; }
        internal int Index { get; set; }

        public bool Expanded
        {
            get => _owner.ExpandedKeys.Contains(Key);
            set
            {
                if (value)
                    _owner.ExpandedKeys.Add(Key);
                else
                    _owner.ExpandedKeys.Remove(Key);
            }
        }

        public bool Focused => _owner.FocusedKey == Key;

        public IList<TreeListNode> ChildNodes => _owner.GetChildren(this);

        public object GetValue(string fieldName) => fieldName != null && Values.TryGetValue(fieldName, out var value) ? value : null;

        public object this[string fieldName] => GetValue(fieldName);

        public void SetValue(string fieldName, object value) => Values[fieldName] = value;

        public void Focus() => _owner.FocusedKey = Key;
    }

    public class TreeListVirtualModeCreateChildrenEventArgs : EventArgs
    {
        internal TreeListVirtualModeCreateChildrenEventArgs(object nodeObject) => NodeObject = nodeObject;
        public object NodeObject { get; }
        public IList Children { get; set; }
    }

    public class TreeListVirtualModeNodeCreatingEventArgs : EventArgs
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        internal TreeListVirtualModeNodeCreatingEventArgs(object nodeObject) => NodeObject = nodeObject;
        public object NodeObject { get; }
        public object NodeKeyValue { get; set; }
        public bool IsLeaf { get; set; }

        public void SetNodeValue(string fieldName, object value) => Values[fieldName] = value;
    }

    public class TreeListHtmlRowEventArgs : EventArgs
    {
        private readonly TreeListNode _node;

        internal TreeListHtmlRowEventArgs(TreeListNode node, HtmlTableRow row)
        {
            _node = node;
            Row = row;
        }

        /// <summary>
        /// RowKind is fixed to Data because this stub raises HtmlRowPrepared only for node rows.
        /// The library also raises it for header, footer and other rows.
        /// </summary>
        public TreeListRowKind RowKind => TreeListRowKind.Data;
        public string NodeKey => _node.Key;
        public HtmlTableRow Row { get; }
        public int Level => _node.Level;

        public object GetValue(string fieldName) => _node.GetValue(fieldName);
    }

    public class TreeListHtmlDataCellEventArgs : EventArgs
    {
        private readonly TreeListNode _node;

        internal TreeListHtmlDataCellEventArgs(TreeListNode node, TreeListColumn column, HtmlTableCell cell)
        {
            _node = node;
            Column = column;
            Cell = cell;
        }

        public string NodeKey => _node.Key;
        public TreeListColumn Column { get; }
        public HtmlTableCell Cell { get; }
        public int Level => _node.Level;

        public object GetValue(string fieldName) => _node.GetValue(fieldName);
    }

    public class TreeListCustomCallbackEventArgs : EventArgs
    {
        public TreeListCustomCallbackEventArgs(string argument) => Argument = argument;
        public string Argument { get; }
    }

    public delegate void TreeListVirtualModeCreateChildrenEventHandler(object sender, TreeListVirtualModeCreateChildrenEventArgs e);
    public delegate void TreeListVirtualModeNodeCreatingEventHandler(object sender, TreeListVirtualModeNodeCreatingEventArgs e);
    public delegate void TreeListHtmlRowEventHandler(object sender, TreeListHtmlRowEventArgs e);
    public delegate void TreeListHtmlDataCellEventHandler(object sender, TreeListHtmlDataCellEventArgs e);
    public delegate void TreeListCustomCallbackEventHandler(object sender, TreeListCustomCallbackEventArgs e);

    public class TreeListSettingsBehavior
    {
        /// <summary>
        /// AllowFocusedNode is not read here: focus is tracked, posted and rendered whatever its
        /// value. In the library, the focused node is shown only when this is true.
        /// </summary>
        public bool AllowFocusedNode { get; set; } = true;
        /// <summary>
        /// AutoExpandAllNodes is ignored by this stub, unlike the library, which expands every node
        /// when it is true.
        /// </summary>
        public bool AutoExpandAllNodes { get; set; }
        public bool ExpandCollapseAction { get; set; }
    }

    public class TreeListSettings
    {
        /// <summary>
        /// ShowColumnHeaders and ShowTreeLines are ignored, so this stub renders no header row and
        /// no tree lines. The library shows column headers by default.
        /// </summary>
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowTreeLines { get; set; }
    }

    /// <summary>
    /// The tree. Callbacks from the client object: "EXPAND|key", "COLLAPSE|key", "CUSTOM|argument"; each answers
    /// with the tree rendered again.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxTreeList : ASPxCallbackControl, IPostBackDataHandler
    {
        private List<TreeListNode> _roots;
        private readonly Dictionary<(string, TreeListColumn), TreeListDataCellTemplateContainer> _cells = new Dictionary<(string, TreeListColumn), TreeListDataCellTemplateContainer>();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        public TreeListSettingsBehavior SettingsBehavior { get; } = new TreeListSettingsBehavior();
        public TreeListSettings Settings { get; } = new TreeListSettings();
        /// <summary>
        /// KeyFieldName and ParentFieldName are not used here: this stub builds nodes only in
        /// virtual mode, through the two VirtualMode events. The library uses them to build the
        /// tree from a bound data source.
        /// </summary>
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }

        internal HashSet<string> ExpandedKeys { get; private set; } = new HashSet<string>();
        internal string FocusedKey { get; set; }

        public event TreeListVirtualModeCreateChildrenEventHandler VirtualModeCreateChildren;
        public event TreeListVirtualModeNodeCreatingEventHandler VirtualModeNodeCreating;
        public event TreeListHtmlRowEventHandler HtmlRowPrepared;
        public event TreeListHtmlDataCellEventHandler HtmlDataCellPrepared;
        public event TreeListCustomCallbackEventHandler CustomCallback;
        public event EventHandler FocusedNodeChanged;

        protected override string ClientType => "TreeList";

        public TreeListNode FocusedNode => FocusedKey == null ? null : FindNodeByKeyValue(FocusedKey);

        public IList<TreeListNode> Nodes => ensureRoots();

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            var values = allNodes().Where(n => n.Values.Count > 0).ToDictionary(n => n.Key, n => n.Values);
            _roots = null;
            ensureRoots();
            foreach (var node in allNodes())
            {
                if (values.TryGetValue(node.Key, out var kept))
                    foreach (var value in kept)
                        node.Values[value.Key] = value.Value;
            }
        }

        /// <summary>The node of the key among the nodes created so far (the roots and the children of expanded nodes).</summary>
        public TreeListNode FindNodeByKeyValue(string key) => allNodes().FirstOrDefault(n => n.Key == key);

        public object GetVirtualNodeObject(TreeListNode node) => node?.DataItem;

        /// <summary>Expands every node down to the level (0: the roots).</summary>
        public void ExpandToLevel(int level)
        {
            foreach (var node in allNodes().Where(n => n.Level <= level && !n.IsLeaf).ToList())
                node.Expanded = true;
        }

        public void ExpandAll() => ExpandToLevel(int.MaxValue);

        public void CollapseAll() => ExpandedKeys.Clear();

        public Control FindDataCellTemplateControl(string nodeKey, TreeListDataColumn column, string id)
        {
            var node = FindNodeByKeyValue(nodeKey);
            if (node == null || column == null)
                return null;
            return templateContainer(node, column)?.FindControl(id);
        }

        private TreeListDataCellTemplateContainer templateContainer(TreeListNode node, TreeListColumn column)
        {
            if (column.DataCellTemplate == null)
                return null;
            if (!_cells.TryGetValue((node.Key, column), out var container))
            {
                container = new TreeListDataCellTemplateContainer(node, column) { ID = "c" + _cells.Count };
                column.DataCellTemplate.InstantiateIn(container);
                Controls.Add(container);
                container.DataBind();
                _cells[(node.Key, column)] = container;
            }

            return container;
        }

        internal IList<TreeListNode> GetChildren(TreeListNode node)
        {
            if (node.Children == null)
                node.Children = node.IsLeaf ? new List<TreeListNode>() : createChildren(node);
            return node.Children;
        }

        private List<TreeListNode> ensureRoots() => _roots ??= createChildren(null);

        private List<TreeListNode> createChildren(TreeListNode parent)
        {
            var args = new TreeListVirtualModeCreateChildrenEventArgs(parent?.DataItem);
            VirtualModeCreateChildren?.Invoke(this, args);
            var result = new List<TreeListNode>();
            foreach (var child in args.Children ?? new List<object>())
            {
                var creating = new TreeListVirtualModeNodeCreatingEventArgs(child);
                VirtualModeNodeCreating?.Invoke(this, creating);
                var node = new TreeListNode(this, parent, child)
                {
                    Key = Convert.ToString(creating.NodeKeyValue, CultureInfo.InvariantCulture),
                    IsLeaf = creating.IsLeaf,
                    Index = result.Count,
                };
                foreach (var value in creating.Values)
                    node.Values[value.Key] = value.Value;
                result.Add(node);
            }

            return result;
        }

        /// <summary>The roots and, below each expanded node, its children.</summary>
        private IEnumerable<TreeListNode> allNodes()
        {
            if (_roots == null && VirtualModeCreateChildren == null)
                yield break;
            var stack = new Stack<TreeListNode>(ensureRoots().AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                if (node.Expanded && !node.IsLeaf)
                    foreach (var child in GetChildren(node).Reverse())
                        stack.Push(child);
            }
        }

        protected override object SaveViewState() => new Triplet(base.SaveViewState(), ExpandedKeys.ToArray(), FocusedKey);

        protected override void LoadViewState(object savedState)
        {
            var state = (Triplet)savedState;
            base.LoadViewState(state.First);
            ExpandedKeys = new HashSet<string>((string[])state.Second);
            FocusedKey = (string)state.Third;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            var expanded = postCollection[postDataKey + "$E"];
            if (expanded != null)
                ExpandedKeys = new HashSet<string>(expanded.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            var focused = postCollection[postDataKey + "$F"];
            if (focused != null && focused != FocusedKey)
            {
                FocusedKey = focused.Length == 0 ? null : focused;
                return true;
            }

            return false;
        }

        public void RaisePostDataChangedEvent() => FocusedNodeChanged?.Invoke(this, EventArgs.Empty);

        protected override object HandleCallback(string argument)
        {
            var index = argument.IndexOf('|');
            var name = index < 0 ? argument : argument.Substring(0, index);
            var value = index < 0 ? string.Empty : argument.Substring(index + 1);
            switch (name)
            {
                case "EXPAND":
                    ExpandedKeys.Add(value);
                    break;
                case "COLLAPSE":
                    ExpandedKeys.Remove(value);
                    break;
                case "CUSTOM":
                    CustomCallback?.Invoke(this, new TreeListCustomCallbackEventArgs(value));
                    break;
            }

            return RenderToString(RenderContents);
        }

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["focusedKey"] = FocusedKey;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_E");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$E");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Join("\n", ExpandedKeys));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_F");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$F");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, FocusedKey ?? string.Empty);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            var columns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var table = new HtmlTable { CellPadding = 1, CellSpacing = 0 };
            table.Attributes["class"] = "dx-tree";
            foreach (var node in allNodes().ToList())
            {
                var row = new HtmlTableRow { ID = "R" + table.Rows.Count };
                row.Attributes["data-key"] = node.Key;
                if (node.Focused)
                    row.Attributes["class"] = "dx-focused";
                for (var c = 0; c < columns.Count; c++)
                {
                    var cell = new HtmlTableCell();
                    row.Cells.Add(cell);
                    templateContainer(node, columns[c]);
                    HtmlDataCellPrepared?.Invoke(this, new TreeListHtmlDataCellEventArgs(node, columns[c], cell));
                }

                table.Rows.Add(row);
                HtmlRowPrepared?.Invoke(this, new TreeListHtmlRowEventArgs(node, row));
                for (var c = 0; c < columns.Count; c++)
                {
                    var html = new System.Text.StringBuilder();
                    if (c == 0)
                    {
                        html.Append("<span class=\"dx-indent\" style=\"padding-left:").Append(node.Level * 16).Append("px\"></span>");
                        html.Append(node.IsLeaf ? "<span class=\"dx-expander\"></span>" : "<button type=\"button\" class=\"dx-expander\" data-expand=\"" + (node.Expanded ? "0" : "1") + "\">" + (node.Expanded ? "&#9662;" : "&#9656;") + "</button>");
                    }

                    var container = templateContainer(node, columns[c]);
                    if (container != null)
                        html.Append(RenderToString(container.RenderControl));
                    else if (columns[c] is TreeListDataColumn data)
                        html.Append(System.Web.HttpUtility.HtmlEncode(Convert.ToString(node.GetValue(data.FieldName), CultureInfo.CurrentCulture)));
                    row.Cells[c].InnerHtml = html.ToString();
                }
            }

            table.RenderControl(writer);
        }
    }
}
