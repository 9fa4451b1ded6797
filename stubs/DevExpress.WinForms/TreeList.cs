// Stand-in for the vendor's tree list: a TreeView shows the nodes (the visible column values side by side);
// the nodes, columns, focus, multi-selection and check states live here and raise the events.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
	public enum LineStyle { None, Percent50, Dark, Solid, Light, Wide, Large }
	public enum TreeListState { Regular, Editing, NodePressed, ColumnDragging, Design }
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
	public enum DragNodesMode { None, Single, Multiple }
	public enum TreeListEditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused, DoubleClick }
	public enum HitInfoType { None, Empty, Cell, Row, RowIndent, RowPreview, RowFooter, Button, Column, ColumnPanel, StateImage, SelectImage, CheckBox, PreviewCell }
	public enum DragInsertPosition { None, AsChild, Before, After }
	public enum DefaultNodeCheckBoxStyle { Default, Check, Radio }

	public class DXDragEventArgs : DragEventArgs
	{
		public DXDragEventArgs(DragEventArgs e, TreeListNode node, DragInsertPosition position) : base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect) { Node = node; DragInsertPosition = position; }
		public TreeListNode Node { get; }
		public DragInsertPosition DragInsertPosition { get; }
	}
	public enum AppearanceName { Row, SelectedRow, FocusedRow, HideSelectionRow, HeaderPanel }

	public class FocusedNodeChangedEventArgs : EventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) { OldNode = oldNode; Node = node; }
		public TreeListNode OldNode { get; }
		public TreeListNode Node { get; }
	}
	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

	public class NodeEventArgs : EventArgs
	{
		public NodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
	}
	public delegate void NodeEventHandler(object sender, NodeEventArgs e);

	public class CheckNodeEventArgs : NodeEventArgs
	{
		public CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; }
		public CheckState PrevState { get; }
		public CheckState State { get; set; }
		public bool CanCheck { get; set; } = true;
	}
	public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

	public class BeforeExpandEventArgs : NodeEventArgs
	{
		public BeforeExpandEventArgs(TreeListNode node) : base(node) { }
		public bool CanExpand { get; set; } = true;
	}
	public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
	public class BeforeCollapseEventArgs : NodeEventArgs
	{
		public BeforeCollapseEventArgs(TreeListNode node) : base(node) { }
		public bool CanCollapse { get; set; } = true;
	}
	public delegate void BeforeCollapseEventHandler(object sender, BeforeCollapseEventArgs e);

	public class CompareNodeValuesEventArgs : EventArgs
	{
		public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object value1, object value2, TreeListColumn column, SortOrder order)
		{ Node1 = node1; Node2 = node2; NodeValue1 = value1; NodeValue2 = value2; Column = column; SortOrder = order; }
		public TreeListNode Node1 { get; }
		public TreeListNode Node2 { get; }
		public object NodeValue1 { get; }
		public object NodeValue2 { get; }
		public TreeListColumn Column { get; }
		public SortOrder SortOrder { get; }
		public int Result { get; set; }
	}
	public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);

	public class GetNodeDisplayValueEventArgs : EventArgs
	{
		public GetNodeDisplayValueEventArgs(TreeListNode node, TreeListColumn column, object value) { Node = node; Column = column; Value = value; }
		public TreeListNode Node { get; }
		public TreeListColumn Column { get; }
		public object Value { get; set; }
	}
	public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

	public class CalcNodeDragImageIndexEventArgs : NodeEventArgs
	{
		public CalcNodeDragImageIndexEventArgs(TreeListNode node, Point point) : base(node) { PtClient = point; }
		public Point PtClient { get; }
		public int ImageIndex { get; set; } = -1;
	}
	public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);

	public class CellValueChangedEventArgs : NodeEventArgs
	{
		public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value) : base(node) { Column = column; Value = value; }
		public TreeListColumn Column { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class TreeListHitInfo
	{
		public TreeListNode Node { get; internal set; }
		public TreeListColumn Column { get; internal set; }
		public HitInfoType HitInfoType { get; internal set; }
		public bool InRow => Node != null;
		public bool InRowCell => HitInfoType == HitInfoType.Cell;
	}

	public class PopupMenuShowingEventArgs : EventArgs
	{
		public PopupMenuShowingEventArgs(TreeListHitInfo hitInfo, Point point) { HitInfo = hitInfo; Point = point; }
		public TreeListHitInfo HitInfo { get; }
		public Point Point { get; }
		public Utils.Menu.DXPopupMenu Menu { get; set; }
		public bool Allow { get; set; } = true;
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	public class TreeListAppearanceCollection
	{
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
	}

	public class TreeListOptionsView
	{
		/// <summary>
		/// These view options are only stored in this stub, apart from ShowRoot, ShowButtons,
		/// ShowCheckBoxes and CheckBoxStyle, which EndInit copies to the TreeView; indicator, grid
		/// lines and row styles are never drawn.
		/// </summary>
		public bool ShowIndicator { get; set; } = true;
		public DrawFocusRectStyle FocusRectStyle { get; set; }
		public bool ShowVertLines { get; set; } = true;
		public bool ShowHorzLines { get; set; } = true;
		public bool ShowColumns { get; set; } = true;
		public bool ShowRoot { get; set; } = true;
		public bool ShowCheckBoxes { get; set; }
		public bool ShowIndentAsRowStyle { get; set; }
		public bool AutoWidth { get; set; } = true;
		public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
		public bool ShowButtons { get; set; } = true;
		public DefaultNodeCheckBoxStyle CheckBoxStyle { get; set; }
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
	}

	public class TreeListOptionsBehavior
	{
		/// <summary>
		/// No cell editor ever opens in this stub, so Editable, ImmediateEditor, EditorShowMode and
		/// a column's ColumnEdit change nothing, whereas the DevExpress tree list edits cells in
		/// place by these settings.
		/// </summary>
		public bool Editable { get; set; } = true;
		public bool ResizeNodes { get; set; } = true;
		public bool AutoNodeHeight { get; set; } = true;
		public bool AllowExpandOnDblClick { get; set; } = true;
		public bool ImmediateEditor { get; set; } = true;
		public bool AllowIncrementalSearch { get; set; }
		public TreeListEditorShowMode EditorShowMode { get; set; }
		public bool EnableFiltering { get; set; }
		public bool KeepSelectedOnClick { get; set; }
		public bool ShowToolTips { get; set; } = true;
	}

	public class TreeListOptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool MultiSelect { get; set; }
	}

	public class TreeListOptionsMenu { public bool EnableFooterMenu { get; set; } = true; public bool EnableColumnMenu { get; set; } = true; public bool ShowExpandCollapseItems { get; set; } = true; }
	public class TreeListOptionsNavigation { public bool UseTabKey { get; set; } = true; }
	/// <summary>With incremental search, typed characters focus the next shown node whose text starts with them.</summary>
	public class TreeListOptionsFind { public bool AllowIncrementalSearch { get; set; } }
	public class TreeListOptionsLayout { public bool AddNewColumns { get; set; } = true; }
	public class TreeListOptionsDragAndDrop { public DragNodesMode DragNodesMode { get; set; } }

	/// <summary>The tree list control.</summary>
	public class TreeList : XtraEditors.Container.EditorContainer
	{
		internal readonly TreeView View = new TreeView { Dock = DockStyle.Fill, HideSelection = false, BorderStyle = System.Windows.Forms.BorderStyle.None, FullRowSelect = true };
		readonly List<TreeListNode> selection = new List<TreeListNode>();
		TreeListNode focusedNode;
		int updates, nextId;
		bool syncing;
		object dataSource;

		public TreeList()
		{
			Nodes = new TreeListNodes(this, null, View.Nodes);
			Columns = new TreeListColumnCollection(this);
			Selection = new TreeListMultiSelection(this);
			NodesIterator = new TreeListNodesIterator(this);
			Controls.Add(View);
			View.AfterSelect += (_, e) => { if (!syncing && e.Node?.Tag is TreeListNode node) ClickSelect(node, ModifierKeys); };
			View.BeforeExpand += (_, e) =>
			{
				if (syncing || e.Node.Tag is not TreeListNode node) return;
				var args = new BeforeExpandEventArgs(node);
				BeforeExpand?.Invoke(this, args);
				e.Cancel = !args.CanExpand;
			};
			View.AfterExpand += (_, e) => { if (!syncing && e.Node.Tag is TreeListNode node) AfterExpand?.Invoke(this, new NodeEventArgs(node)); };
			View.BeforeCollapse += (_, e) =>
			{
				if (syncing || e.Node.Tag is not TreeListNode node) return;
				var args = new BeforeCollapseEventArgs(node);
				BeforeCollapse?.Invoke(this, args);
				e.Cancel = !args.CanCollapse;
			};
			View.AfterCollapse += (_, e) => { if (!syncing && e.Node.Tag is TreeListNode node) AfterCollapse?.Invoke(this, new NodeEventArgs(node)); };
			View.BeforeCheck += (_, e) =>
			{
				if (syncing || e.Node.Tag is not TreeListNode node) return;
				// The proposed State only toggles between Checked and Unchecked. A State the
				// handler writes back is ignored here, because AfterCheck takes the TreeView's own
				// toggled value, whereas the DevExpress tree list applies the handler's State to
				// the node.
				var args = new CheckNodeEventArgs(node, node.CheckState, node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
				BeforeCheckNode?.Invoke(this, args);
				e.Cancel = !args.CanCheck;
			};
			View.AfterCheck += (_, e) => { if (!syncing && e.Node.Tag is TreeListNode node) { node.SetCheckState(e.Node.Checked ? CheckState.Checked : CheckState.Unchecked); AfterCheckNode?.Invoke(this, new NodeEventArgs(node)); } };
			View.NodeMouseClick += (_, e) => { if (e.Button == MouseButtons.Right && e.Node.Tag is TreeListNode node && !node.Selected) FocusedNode = node; };
			View.MouseUp += (_, e) =>
			{
				if (e.Button != MouseButtons.Right) return;
				var args = new PopupMenuShowingEventArgs(CalcHitInfo(e.Location), e.Location);
				RaisePopupMenuShowing(args);
				if (args.Allow && args.Menu != null) args.Menu.ShowPopup(View, e.Location);
			};
			View.MouseClick += (_, e) => OnMouseClick(e);
			View.MouseDown += (_, e) => OnMouseDown(e);
			View.MouseUp += (_, e) => OnMouseUp(e);
			View.MouseMove += (_, e) => OnMouseMove(e);
			View.DoubleClick += (_, e) => OnDoubleClick(e);
			View.Click += (_, e) => OnClick(e);
			View.KeyDown += (_, e) => OnKeyDown(e);
			View.KeyUp += (_, e) => OnKeyUp(e);
			View.KeyPress += (_, e) => { OnKeyPress(e); if (!e.Handled && OptionsFind.AllowIncrementalSearch) e.Handled = SearchIncrementally(e.KeyChar); };
			View.GotFocus += (_, e) => OnGotFocus(e);
			View.LostFocus += (_, e) => OnLostFocus(e);
			View.ItemDrag += (_, e) => OnItemDrag(e);
			View.DragEnter += (_, e) => OnDragEnter(e);
			View.DragOver += (_, e) => OnDragOver(e);
			View.DragDrop += (_, e) => OnDragDrop(e);
			View.DragLeave += (_, e) => OnDragLeave(e);
		}
		protected virtual void OnItemDrag(ItemDragEventArgs e) { }
		public override bool AllowDrop { get => View.AllowDrop; set => View.AllowDrop = value; }

		public TreeListNodes Nodes { get; }
		public TreeListColumnCollection Columns { get; }
		public TreeListMultiSelection Selection { get; }
		public TreeListNodesIterator NodesIterator { get; }
		public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
		public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
		public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
		public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
		public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
		public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
		public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();
		public TreeListOptionsLayout OptionsLayout { get; } = new TreeListOptionsLayout();
		public TreeListOptionsDragAndDrop OptionsDragAndDrop { get; } = new TreeListOptionsDragAndDrop();
		/// <summary>
		/// State always reports Regular in this stub, unlike DevExpress, which reports editing,
		/// node pressing, column dragging and so on as they happen.
		/// </summary>
		public TreeListState State => TreeListState.Regular;
		public ShowButtonModeEnum ShowButtonMode { get; set; }
		public LineStyle TreeLineStyle { get; set; }
		public int TreeLevelWidth { get => View.Indent; set => View.Indent = Math.Max(1, value); }
		public int RowHeight { get => View.ItemHeight; set { if (value > 0) View.ItemHeight = value; } }
		public int ColumnPanelRowHeight { get; set; } = -1;
		public string KeyFieldName { get; set; } = "ID";
		public string ParentFieldName { get; set; } = "ParentID";
		public object StateImageList { get => View.StateImageList; set => View.StateImageList = ToImageList(value); }
		public object SelectImageList { get => View.ImageList; set => View.ImageList = ToImageList(value); }
		static ImageList ToImageList(object value) => value as ImageList ?? (value as ImageCollection)?.List;
		public int TotalNodeCount => AllNodes().Count();
		public TreeListViewInfo ViewInfo => viewInfo ??= CreateViewInfo();
		TreeListViewInfo viewInfo;
		protected virtual TreeListViewInfo CreateViewInfo() => new TreeListViewInfo(this);

		public event FocusedNodeChangedEventHandler FocusedNodeChanged;
		public event EventHandler SelectionChanged;
		public event NodeEventHandler AfterCheckNode;
		public event CheckNodeEventHandler BeforeCheckNode;
		public event NodeEventHandler AfterExpand;
		public event NodeEventHandler AfterCollapse;
		public event BeforeExpandEventHandler BeforeExpand;
		public event BeforeCollapseEventHandler BeforeCollapse;
		public event CompareNodeValuesEventHandler CompareNodeValues;
		public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;
		public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;
		public event CellValueChangedEventHandler CellValueChanged;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		protected virtual void RaisePopupMenuShowing(PopupMenuShowingEventArgs e) => PopupMenuShowing?.Invoke(this, e);

		public object DataSource
		{
			get => dataSource;
			set { dataSource = value; LoadDataSource(); }
		}

		/// <summary>Builds the nodes from a flat list with key and parent key fields.</summary>
		void LoadDataSource()
		{
			ClearNodes();
			if (ListBindingHelper.GetList(dataSource) is not IList list) return;
			PropertyDescriptorCollection properties = ListBindingHelper.GetListItemProperties(list);
			PropertyDescriptor key = properties.Find(KeyFieldName ?? "", true), parent = properties.Find(ParentFieldName ?? "", true);
			var byKey = new Dictionary<object, TreeListNode>();
			BeginUpdate();
			var pending = new List<(object Item, object ParentKey)>();
			foreach (object item in list) pending.Add((item, parent?.GetValue(item)));
			bool added = true;
			while (pending.Count > 0 && added)
			{
				added = false;
				foreach (var entry in pending.ToList())
				{
					TreeListNode parentNode = entry.ParentKey != null && byKey.TryGetValue(entry.ParentKey, out TreeListNode found) ? found : null;
					if (parentNode == null && entry.ParentKey != null && pending.Any(p => Equals(key?.GetValue(p.Item), entry.ParentKey))) continue;
					object[] values = Columns.Select(c => properties.Find(c.FieldName ?? "", true)?.GetValue(entry.Item)).ToArray();
					TreeListNode node = AppendNode(values, parentNode, entry.Item);
					if (key != null && key.GetValue(entry.Item) is object id) byKey[id] = node;
					pending.Remove(entry);
					added = true;
				}
			}
			EndUpdate();
		}
		public void RefreshDataSource() => LoadDataSource();

		internal int NewId() => nextId++;
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);
		public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
		{
			object[] values = nodeData as object[] ?? (nodeData == null ? new object[0] : new[] { nodeData });
			TreeListNodes target = parentNode?.Nodes ?? Nodes;
			var node = new TreeListNode(this, values) { Tag = tag };
			// The first node of an empty list takes the focus.
			bool first = target == Nodes && Nodes.Count == 0;
			target.AddNode(node);
			if (first) FocusedNode = node;
			return node;
		}
		public TreeListNode AppendNode(object nodeData, int parentNodeId) => AppendNode(nodeData, FindNodeByID(parentNodeId));
		public void ClearNodes() { Nodes.Clear(); selection.Clear(); focusedNode = null; }
		public void MoveNode(TreeListNode node, TreeListNode newParent) => MoveNode(node, newParent, false);
		public void MoveNode(TreeListNode node, TreeListNode newParent, bool moveChildren)
		{
			(node.ParentNode?.Nodes ?? Nodes).Remove(node, false);
			(newParent?.Nodes ?? Nodes).AddNode(node);
		}
		public void SetNodeIndex(TreeListNode node, int index) => (node.ParentNode?.Nodes ?? Nodes).Move(node, index);
		public void ClearSelection() => Selection.Clear();
		public int GetNodeIndex(TreeListNode node) => (node.ParentNode?.Nodes ?? Nodes).IndexOf(node);
		public TreeListNode FindNodeByID(int id) => AllNodes().FirstOrDefault(n => n.Id == id);
		public TreeListNode GetNodeByVisibleIndex(int index) => VisibleNodes().ElementAtOrDefault(index);
		public int TopVisibleNodeIndex => View.TopNode == null ? 0 : VisibleNodes().TakeWhile(n => n.ViewNode != View.TopNode).Count();
		internal IEnumerable<TreeListNode> AllNodes() => Nodes.SelectMany(n => n.SelfAndDescendants());
		IEnumerable<TreeListNode> VisibleNodes()
		{
			IEnumerable<TreeListNode> Walk(TreeListNodes nodes) => nodes.Where(n => n.Visible).SelectMany(n => new[] { n }.Concat(n.Expanded ? Walk(n.Nodes) : Enumerable.Empty<TreeListNode>()));
			return Walk(Nodes);
		}

		string searchText = "";
		DateTime lastSearchKey;

		/// <summary>Adds the character to the search text (started anew after a pause) and focuses the next match from the focused node on.</summary>
		bool SearchIncrementally(char c)
		{
			if (char.IsControl(c)) return false;
			searchText = (DateTime.Now - lastSearchKey).TotalSeconds > 1 ? c.ToString() : searchText + c;
			lastSearchKey = DateTime.Now;
			var shown = new List<TreeNode>();
			void Collect(TreeNodeCollection nodes) { foreach (TreeNode node in nodes) { shown.Add(node); if (node.IsExpanded) Collect(node.Nodes); } }
			Collect(View.Nodes);
			int start = Math.Max(0, shown.IndexOf(View.SelectedNode));
			for (int i = 0; i < shown.Count; i++)
			{
				TreeNode node = shown[(start + i) % shown.Count];
				if (node.Text.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase) && node.Tag is TreeListNode match) { FocusedNode = match; return true; }
			}
			return false;
		}

		public TreeListNode FocusedNode
		{
			get => focusedNode;
			set
			{
				if (value == focusedNode) return;
				ClickSelect(value, Keys.None);
			}
		}
		public TreeListColumn FocusedColumn { get; set; }

		/// <summary>Focuses a node; with Ctrl it adds to or removes from the selection, else the selection is that node.</summary>
		void ClickSelect(TreeListNode node, Keys modifiers)
		{
			TreeListNode old = focusedNode;
			focusedNode = node;
			if (OptionsSelection.MultiSelect && (modifiers & Keys.Control) != 0 && node != null)
			{
				if (selection.Contains(node)) selection.Remove(node); else selection.Add(node);
			}
			else if (OptionsSelection.MultiSelect && (modifiers & Keys.Shift) != 0 && node != null && old != null)
			{
				List<TreeListNode> visible = VisibleNodes().ToList();
				int from = visible.IndexOf(old), to = visible.IndexOf(node);
				if (from >= 0 && to >= 0) { selection.Clear(); selection.AddRange(visible.GetRange(Math.Min(from, to), Math.Abs(to - from) + 1)); }
			}
			else { selection.Clear(); if (node != null) selection.Add(node); }
			ShowSelection();
			if (old != node) FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}
		internal void SelectionEdited() { ShowSelection(); SelectionChanged?.Invoke(this, EventArgs.Empty); }
		void ShowSelection()
		{
			syncing = true;
			foreach (TreeListNode node in AllNodes())
			{
				bool selected = selection.Contains(node);
				node.ViewNode.BackColor = selected && node != focusedNode ? SystemColors.Highlight : Color.Empty;
				node.ViewNode.ForeColor = selected && node != focusedNode ? SystemColors.HighlightText : Color.Empty;
			}
			View.SelectedNode = focusedNode?.ViewNode;
			syncing = false;
		}
		internal List<TreeListNode> SelectionList => selection;
		public void SelectNode(TreeListNode node) { if (!selection.Contains(node)) selection.Add(node); SelectionEdited(); }
		public void UnselectNode(TreeListNode node) { selection.Remove(node); SelectionEdited(); }
		public void SelectNodes(TreeListNode start, TreeListNode end) { ClickSelect(start, Keys.None); ClickSelect(end, Keys.Shift); }

		public void BeginUpdate() { if (updates++ == 0) View.BeginUpdate(); }
		public void EndUpdate() { if (--updates <= 0) { updates = 0; View.EndUpdate(); } }
		public void BeginUnboundLoad() => BeginUpdate();
		public void EndUnboundLoad() => EndUpdate();
		public void ExpandAll() { syncing = true; View.ExpandAll(); syncing = false; }
		public void CollapseAll() { syncing = true; View.CollapseAll(); syncing = false; }
		public void MakeNodeVisible(TreeListNode node) => node?.ViewNode.EnsureVisible();
		/// <summary>
		/// BestFitColumns does nothing in this stub, whereas DevExpress resizes the columns to fit
		/// their content.
		/// </summary>
		public void BestFitColumns() { }
		public void BestFitColumns(bool applyAutoWidth) => BestFitColumns();
		/// <summary>
		/// PostEditor always returns true and saves nothing in this stub, since no editor is ever
		/// open; DevExpress posts the active editor's value and reports whether the value was
		/// accepted.
		/// </summary>
		public bool PostEditor() => true;
		/// <summary>
		/// CloseEditor does nothing here, since this stub never opens an in-place editor.
		/// </summary>
		public void CloseEditor() { }
		public new void Refresh() { foreach (TreeListNode node in AllNodes()) node.Refresh(); base.Refresh(); }
		public void LayoutChanged() => Refresh();
		/// <summary>
		/// ForceInitialize does nothing in this stub; data and nodes are loaded as soon as
		/// DataSource is set.
		/// </summary>
		public void ForceInitialize() { }
		public void Sort(TreeListColumn column)
		{
			// Without a CompareNodeValues handler the order stays as it is. Each comparison passes
			// SortOrder.Ascending and starts from Result 0, so a handler that leaves Result unset
			// makes every pair count as equal; DevExpress compares the column values itself before
			// the event.
			if (CompareNodeValues == null) return;
			void SortNodes(TreeListNodes nodes)
			{
				nodes.SortBy((a, b) =>
				{
					var e = new CompareNodeValuesEventArgs(a, b, a.GetValue(column), b.GetValue(column), column, SortOrder.Ascending);
					CompareNodeValues(this, e);
					return e.Result;
				});
				foreach (TreeListNode node in nodes) SortNodes(node.Nodes);
			}
			SortNodes(Nodes);
		}

		/// <summary>The node under a drag and where a drop would put the dragged node: the upper quarter before it, the lower quarter after it, else as its child.</summary>
		public DXDragEventArgs GetDXDragEventArgs(DragEventArgs e)
		{
			Point point = View.PointToClient(new Point(e.X, e.Y));
			TreeNode target = View.GetNodeAt(point);
			DragInsertPosition position = DragInsertPosition.None;
			if (target != null)
			{
				int offset = point.Y - target.Bounds.Top;
				position = offset < target.Bounds.Height / 4 ? DragInsertPosition.Before : offset > target.Bounds.Height * 3 / 4 ? DragInsertPosition.After : DragInsertPosition.AsChild;
			}
			return new DXDragEventArgs(e, target?.Tag as TreeListNode, position);
		}

		public TreeListHitInfo CalcHitInfo(Point point)
		{
			var info = new TreeListHitInfo();
			TreeViewHitTestInfo hit = View.HitTest(point);
			info.Node = hit.Node?.Tag as TreeListNode;
			// Column is always the first visible column in the list, whatever the point, unlike
			// DevExpress, which reports the column under the point.
			info.Column = Columns.FirstOrDefault(c => c.Visible);
			info.HitInfoType = hit.Location switch
			{
				TreeViewHitTestLocations.Label => HitInfoType.Cell,
				TreeViewHitTestLocations.Image => HitInfoType.SelectImage,
				TreeViewHitTestLocations.StateImage => HitInfoType.StateImage,
				TreeViewHitTestLocations.PlusMinus => HitInfoType.Button,
				TreeViewHitTestLocations.Indent => HitInfoType.RowIndent,
				TreeViewHitTestLocations.RightOfLabel => HitInfoType.Row,
				_ => info.Node != null ? HitInfoType.Row : HitInfoType.Empty,
			};
			return info;
		}

		/// <summary>The text the tree shows for a node: its visible column values side by side.</summary>
		internal string DisplayText(TreeListNode node)
		{
			var shown = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
			if (shown.Count == 0) return node.Values.Length > 0 ? Convert.ToString(node.Values[0]) : "";
			return string.Join("    ", shown.Select(column =>
			{
				object value = node.GetValue(column);
				if (GetNodeDisplayValue != null) { var e = new GetNodeDisplayValueEventArgs(node, column, value); GetNodeDisplayValue(this, e); value = e.Value; }
				return column.Format.GetDisplayText(value);
			}));
		}
		internal void RaiseCellValueChanged(TreeListNode node, TreeListColumn column, object value) => CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(node, column, value));
		internal bool Syncing { get => syncing; set => syncing = value; }
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); View.Font = Font; }
		/// <summary>
		/// The view and appearance options reach the TreeView only here, so changing them after
		/// EndInit shows nothing until EndInit runs again, whereas the DevExpress tree list applies
		/// option changes at once.
		/// </summary>
		public override void EndInit() { View.CheckBoxes = OptionsView.ShowCheckBoxes || OptionsView.CheckBoxStyle != DefaultNodeCheckBoxStyle.Default; View.ShowRootLines = OptionsView.ShowRoot; View.ShowPlusMinus = OptionsView.ShowButtons; if (Appearance.Row.Options.UseFont) View.Font = Appearance.Row.Font; Refresh(); }
	}
}

namespace DevExpress.XtraTreeList.Columns
{
	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public bool FixedWidth { get; set; }
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool ReadOnly { get; set; }
	}

	public class TreeListColumn
	{
		bool visible; int visibleIndex = -1;
		internal TreeList Tree;
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get; set; }
		public bool Visible { get => visible; set { visible = value; if (value && visibleIndex < 0) visibleIndex = Tree?.Columns.Count(c => c.Visible) ?? 0; if (!value) visibleIndex = -1; } }
		public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; visible = value >= 0; } }
		public int Width { get; set; } = 75;
		public int MinWidth { get; set; } = 20;
		public int MaxWidth { get; set; }
		public XtraGrid.ColumnSortMode SortMode { get; set; }
		/// <summary>
		/// BestFit does nothing in this stub, whereas DevExpress sizes the column to its content.
		/// </summary>
		public void BestFit() { }
		/// <summary>The column's place in the tree's column list; setting it moves the column there.</summary>
		public int AbsoluteIndex
		{
			get => Tree?.Columns.IndexOf(this) ?? -1;
			set { TreeList tree = Tree; if (tree == null || value == AbsoluteIndex) return; tree.Columns.Remove(this); tree.Columns.Insert(Math.Min(Math.Max(value, 0), tree.Columns.Count), this); }
		}
		public RepositoryItem ColumnEdit { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public ImageOptions ImageOptions { get; } = new ImageCollectionImageOptions();
		public FormatInfo Format { get; } = new FormatInfo();
		public SortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public Type ColumnType { get; set; } = typeof(object);
		public UnboundColumnType UnboundType { get; set; }
		public TreeList TreeList => Tree;
		public override string ToString() => Caption ?? FieldName;
	}
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }

	public class TreeListColumnCollection : IEnumerable<TreeListColumn>
	{
		readonly List<TreeListColumn> columns = new List<TreeListColumn>();
		readonly TreeList tree;
		internal TreeListColumnCollection(TreeList tree) { this.tree = tree; }
		public int Count => columns.Count;
		public TreeListColumn this[int index] => columns[index];
		public TreeListColumn this[string fieldName] => ColumnByFieldName(fieldName);
		public TreeListColumn Add() { var column = new TreeListColumn { Tree = tree, Visible = true }; columns.Add(column); return column; }
		public void Add(TreeListColumn column) { column.Tree = tree; columns.Add(column); }
		public TreeListColumn AddField(string fieldName) { var column = new TreeListColumn { FieldName = fieldName }; Add(column); return column; }
		public TreeListColumn AddVisible(string fieldName) { var column = new TreeListColumn { FieldName = fieldName }; Add(column); column.Visible = true; return column; }
		public void AddRange(TreeListColumn[] range) { foreach (TreeListColumn column in range) Add(column); }
		public void Insert(int index, TreeListColumn column) { column.Tree = tree; columns.Insert(index, column); }
		public void Remove(TreeListColumn column) => columns.Remove(column);
		public void RemoveAt(int index) => columns.RemoveAt(index);
		public void Clear() => columns.Clear();
		public int IndexOf(TreeListColumn column) => columns.IndexOf(column);
		public TreeListColumn ColumnByFieldName(string fieldName) => columns.FirstOrDefault(c => c.FieldName == fieldName);
		public TreeListColumn ColumnByName(string name) => columns.FirstOrDefault(c => c.Name == name);
		public IEnumerator<TreeListColumn> GetEnumerator() => columns.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

namespace DevExpress.XtraTreeList.Nodes
{
	/// <summary>A node: its column values, tag, children and states, shown by a TreeNode.</summary>
	public class TreeListNode
	{
		CheckState checkState;
		bool visible = true;
		int imageIndex = -1, selectImageIndex = -1, stateImageIndex = -1;
		internal readonly TreeNode ViewNode = new TreeNode();
		internal object[] Values;
		internal TreeListNode(TreeList tree, object[] values)
		{
			TreeList = tree;
			Values = values;
			Id = tree.NewId();
			ViewNode.Tag = this;
			Nodes = new TreeListNodes(tree, this, ViewNode.Nodes);
			Refresh();
		}
		public TreeList TreeList { get; }
		public int Id { get; }
		public object Tag { get; set; }
		public TreeListNodes Nodes { get; }
		public TreeListNode ParentNode { get; internal set; }
		internal TreeListNodes Owner { get; set; }
		public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
		public bool HasChildren => Nodes.Count > 0;
		public bool HasAsParent(TreeListNode node) { for (TreeListNode p = ParentNode; p != null; p = p.ParentNode) if (p == node) return true; return false; }
		public int Index => Owner?.IndexOf(this) ?? -1;
		public TreeListNode FirstNode => Nodes.FirstNode;
		public TreeListNode LastNode => Nodes.LastNode;
		public TreeListNode NextNode => Owner != null && Index + 1 < Owner.Count ? Owner[Index + 1] : null;
		public TreeListNode PrevNode => Owner != null && Index > 0 ? Owner[Index - 1] : null;
		public TreeListNode RootNode => ParentNode?.RootNode ?? this;
		public bool Expanded
		{
			get => ViewNode.IsExpanded;
			set { if (value) ViewNode.Expand(); else ViewNode.Collapse(); }
		}
		public bool Checked { get => checkState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		public CheckState CheckState
		{
			get => checkState;
			// The TreeView holds only a checked flag, so an Indeterminate state is kept here but
			// drawn as unchecked, unlike DevExpress, which draws a third, grayed check state.
			set { checkState = value; TreeList.Syncing = true; ViewNode.Checked = value == CheckState.Checked; TreeList.Syncing = false; }
		}
		internal void SetCheckState(CheckState value) => checkState = value;
		public bool Selected
		{
			get => TreeList.SelectionList.Contains(this);
			set { if (value) TreeList.SelectNode(this); else TreeList.UnselectNode(this); }
		}
		public bool Focused => TreeList.FocusedNode == this;
		public bool Visible { get => visible; set { visible = value; Owner?.Reshow(); } }
		public int ImageIndex { get => imageIndex; set { imageIndex = value; ViewNode.ImageIndex = value; } }
		public int SelectImageIndex { get => selectImageIndex; set { selectImageIndex = value; ViewNode.ImageIndex = value; ViewNode.SelectedImageIndex = value; } }
		public int StateImageIndex { get => stateImageIndex; set { stateImageIndex = value; ViewNode.StateImageIndex = value; } }
		public object this[object columnOrFieldName]
		{
			get => columnOrFieldName is TreeListColumn column ? GetValue(column) : columnOrFieldName is int index ? GetValue(index) : GetValue(columnOrFieldName?.ToString());
			set => SetValue(columnOrFieldName, value);
		}
		public object GetValue(TreeListColumn column) => GetValue(TreeList.Columns.IndexOf(column));
		public object GetValue(string fieldName) => GetValue(TreeList.Columns.IndexOf(TreeList.Columns.ColumnByFieldName(fieldName)));
		public object GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < Values.Length ? Values[columnIndex] : null;
		public string GetDisplayText(TreeListColumn column) => column.Format.GetDisplayText(GetValue(column));
		public string GetDisplayText(object columnOrFieldName) => Convert.ToString(this[columnOrFieldName is int index ? TreeList.Columns[index] : columnOrFieldName]);
		public void SetValue(object columnOrFieldName, object value)
		{
			TreeListColumn column = columnOrFieldName as TreeListColumn ?? (columnOrFieldName is int index ? TreeList.Columns[index] : TreeList.Columns.ColumnByFieldName(columnOrFieldName?.ToString()));
			int at = TreeList.Columns.IndexOf(column);
			if (at < 0) return;
			if (at >= Values.Length) Array.Resize(ref Values, at + 1);
			Values[at] = value;
			Refresh();
			TreeList.RaiseCellValueChanged(this, column, value);
		}
		public void ExpandAll() { TreeList.Syncing = true; ViewNode.ExpandAll(); TreeList.Syncing = false; }
		public void Collapse() => Expanded = false;
		public void Expand() => Expanded = true;
		public void Remove() => Owner?.Remove(this);
		public void Refresh() => ViewNode.Text = TreeList.DisplayText(this);
		internal IEnumerable<TreeListNode> SelfAndDescendants() => new[] { this }.Concat(Nodes.SelectMany(n => n.SelfAndDescendants()));
	}

	/// <summary>The child nodes of a node or of the tree.</summary>
	public class TreeListNodes : IEnumerable<TreeListNode>
	{
		readonly List<TreeListNode> nodes = new List<TreeListNode>();
		readonly TreeList tree;
		readonly TreeListNode parent;
		readonly TreeNodeCollection view;
		internal TreeListNodes(TreeList tree, TreeListNode parent, TreeNodeCollection view) { this.tree = tree; this.parent = parent; this.view = view; }
		public int Count => nodes.Count;
		public TreeListNode this[int index] => nodes[index];
		public TreeListNode FirstNode => nodes.FirstOrDefault();
		public TreeListNode LastNode => nodes.LastOrDefault();
		public TreeListNode ParentNode => parent;
		public TreeList TreeList => tree;
		public TreeListNode Add(object[] values) => tree.AppendNode(values, parent);
		internal void AddNode(TreeListNode node)
		{
			node.ParentNode = parent;
			node.Owner = this;
			nodes.Add(node);
			if (node.Visible) view.Add(node.ViewNode);
		}
		public void Remove(TreeListNode node) => Remove(node, true);
		internal void Remove(TreeListNode node, bool dropSelection)
		{
			if (!nodes.Remove(node)) return;
			node.ViewNode.Remove();
			if (dropSelection)
			{
				bool wasSelected = false;
				foreach (TreeListNode gone in node.SelfAndDescendants()) wasSelected |= tree.SelectionList.Remove(gone);
				if (tree.FocusedNode != null && (tree.FocusedNode == node || tree.FocusedNode.HasAsParent(node))) tree.FocusedNode = null;
				else if (wasSelected) tree.SelectionEdited();
			}
		}
		public void RemoveAt(int index) => Remove(nodes[index]);
		public void Clear()
		{
			List<TreeListNode> gone = nodes.SelectMany(n => n.SelfAndDescendants()).ToList();
			nodes.Clear();
			view.Clear();
			// The removed nodes leave the focus and the selection, as with Remove.
			if (gone.Contains(tree.FocusedNode)) tree.FocusedNode = null;
			else if (tree.SelectionList.RemoveAll(gone.Contains) > 0) tree.SelectionEdited();
		}
		public int IndexOf(TreeListNode node) => nodes.IndexOf(node);
		public bool Contains(TreeListNode node) => nodes.Contains(node);
		internal void Move(TreeListNode node, int index)
		{
			nodes.Remove(node);
			nodes.Insert(Math.Max(0, Math.Min(index, nodes.Count)), node);
			Reshow();
		}
		internal void SortBy(Comparison<TreeListNode> comparison) { nodes.Sort(comparison); Reshow(); }
		internal void Reshow()
		{
			TreeListNode focused = tree.FocusedNode;
			view.Clear();
			foreach (TreeListNode node in nodes) if (node.Visible) view.Add(node.ViewNode);
			if (focused != null && focused.Owner == this) tree.View.SelectedNode = focused.ViewNode;
		}
		public IEnumerator<TreeListNode> GetEnumerator() => nodes.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class TreeListMultiSelection : IEnumerable<TreeListNode>
	{
		readonly TreeList tree;
		internal TreeListMultiSelection(TreeList tree) { this.tree = tree; }
		public int Count => tree.SelectionList.Count;
		public TreeListNode this[int index] => tree.SelectionList[index];
		public TreeListNode FirstNode => tree.SelectionList.FirstOrDefault();
		public TreeListNode LastNode => tree.SelectionList.LastOrDefault();
		public void Add(TreeListNode node) => tree.SelectNode(node);
		public void Add(IEnumerable<TreeListNode> nodes) { foreach (TreeListNode node in nodes) if (!tree.SelectionList.Contains(node)) tree.SelectionList.Add(node); tree.SelectionEdited(); }
		public void Remove(TreeListNode node) => tree.UnselectNode(node);
		public void AddRemove(TreeListNode node) { if (Contains(node)) Remove(node); else Add(node); }
		public void Set(TreeListNode node) { tree.SelectionList.Clear(); tree.SelectNode(node); }
		public void Set(IEnumerable<TreeListNode> nodes) { tree.SelectionList.Clear(); Add(nodes); }
		public void Clear() { tree.SelectionList.Clear(); tree.SelectionEdited(); }
		public bool Contains(TreeListNode node) => tree.SelectionList.Contains(node);
		public void SelectAll() => Set(tree.AllNodes());
		public IEnumerator<TreeListNode> GetEnumerator() => tree.SelectionList.ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
	public abstract class TreeListOperation
	{
		public abstract void Execute(TreeListNode node);
		public virtual bool NeedsVisitChildren(TreeListNode node) => true;
		public virtual bool CanContinueIteration(TreeListNode node) => true;
	}

	/// <summary>Visits every node of the tree, depth first.</summary>
	public class TreeListNodesIterator
	{
		readonly TreeList tree;
		internal TreeListNodesIterator(TreeList tree) { this.tree = tree; }
		public void DoOperation(TreeListOperation operation) => Visit(tree.Nodes, operation);
		public void DoOperation(Action<TreeListNode> operation) { foreach (TreeListNode node in tree.AllNodes().ToList()) operation(node); }
		public void DoLocalOperation(TreeListOperation operation, TreeListNodes nodes) => Visit(nodes, operation);
		public void DoLocalOperation(Action<TreeListNode> operation, TreeListNodes nodes) { foreach (TreeListNode node in nodes.SelectMany(n => n.SelfAndDescendants()).ToList()) operation(node); }
		static bool Visit(TreeListNodes nodes, TreeListOperation operation)
		{
			foreach (TreeListNode node in nodes.ToList())
			{
				if (!operation.CanContinueIteration(node)) return false;
				operation.Execute(node);
				if (operation.NeedsVisitChildren(node) && !Visit(node.Nodes, operation)) return false;
			}
			return true;
		}
	}
}

namespace DevExpress.XtraTreeList.ViewInfo
{
	public class RowInfo
	{
		public TreeListNode Node { get; internal set; }
		public Rectangle Bounds { get; internal set; }
	}

	public class ResourceCache
	{
		public Size SelectImageSize { get; internal set; }
		public Size StateImageSize { get; internal set; }
	}

	/// <summary>Sizes of the tree's parts; image bounds are worked out per row.</summary>
	public class TreeListViewInfo
	{
		public TreeListViewInfo(TreeList treeList) { TreeList = treeList; }
		public TreeList TreeList { get; }
		public ResourceCache RC => new ResourceCache
		{
			SelectImageSize = TreeList.View.ImageList?.ImageSize ?? Size.Empty,
			StateImageSize = TreeList.View.StateImageList?.ImageSize ?? Size.Empty,
		};
		public int HierarchyColumnIndent => TreeList.View.Indent;
		/// <summary>
		/// This stub draws no column header panel at all; ShowColumns and the font only change the
		/// height reported here.
		/// </summary>
		public int ColumnPanelHeight => TreeList.OptionsView.ShowColumns ? TreeList.Font.Height + 8 : 0;
		public int GetTotalNodeHeight() => TreeList.View.ItemHeight * TreeList.View.GetNodeCount(true);
		public int GetTotalNodeHeight(TreeListNode node) => TreeList.View.ItemHeight;
		protected virtual void CalcSelectImageBounds(RowInfo rInfo, Rectangle indentBounds) { }
		protected virtual void CalcStateImageBounds(RowInfo rInfo, Rectangle indentBounds) { }
	}
}
