// Stand-in for the vendor's table layout panel, built on WinForms' TableLayoutPanel.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Layout
{
	public enum TablePanelEntityStyle { AutoSize, Relative, Absolute, Auto = AutoSize }

	// Setting a row's or column's style, size or visibility to the value it has changes nothing and lays nothing out.
	public abstract class TablePanelEntity
	{
		internal TablePanel Owner;
		TablePanelEntityStyle style; float size; bool visible = true;
		protected TablePanelEntity(TablePanelEntityStyle style, float size) { this.style = style; this.size = size; }
		public TablePanelEntityStyle Style { get => style; set { if (style == value) return; style = value; Owner?.SyncStyles(); } }
		public bool Visible { get => visible; set { if (visible == value) return; visible = value; Owner?.SyncStyles(); } }
		protected float Size { get => size; set { if (size == value) return; size = value; Owner?.SyncStyles(); } }
		internal float SizeValue => size;

		internal SizeType SizeType => !visible ? SizeType.Absolute : style switch
		{
			// The callers size the rows and columns that fit their controls as Absolute 1 (one pixel holds no control), and an
			// auto-sized panel fits its absolute rows to their controls.
			TablePanelEntityStyle.Absolute => size <= 1 || this is TablePanelRow && Owner?.AutoSize == true ? SizeType.AutoSize : SizeType.Absolute,
			TablePanelEntityStyle.Relative => SizeType.Percent,
			_ => SizeType.AutoSize,
		};
		internal float StyleSize => visible ? size : 0;
	}

	public class TablePanelColumn : TablePanelEntity
	{
		public TablePanelColumn() : base(TablePanelEntityStyle.Relative, 1) { }
		public TablePanelColumn(TablePanelEntityStyle style, float width) : base(style, width) { }
		public float Width { get => Size; set => Size = value; }
	}

	public class TablePanelRow : TablePanelEntity
	{
		public TablePanelRow() : base(TablePanelEntityStyle.AutoSize, 1) { }
		public TablePanelRow(TablePanelEntityStyle style, float height) : base(style, height) { }
		public float Height { get => Size; set => Size = value; }
	}

	public class TablePanelEntityCollection<T> : IEnumerable<T> where T : TablePanelEntity
	{
		readonly List<T> items = new List<T>();
		readonly TablePanel owner;
		internal TablePanelEntityCollection(TablePanel owner) { this.owner = owner; }
		public int Count => items.Count;
		public T this[int index] => items[index];
		public void Add(T item) { item.Owner = owner; items.Add(item); owner.SyncStyles(); }
		public void AddRange(T[] range) { foreach (T item in range) { item.Owner = owner; items.Add(item); } owner.SyncStyles(); }
		public void Insert(int index, T item) { item.Owner = owner; items.Insert(index, item); owner.SyncStyles(); }
		public void Remove(T item) { items.Remove(item); owner.SyncStyles(); }
		public void RemoveAt(int index) { items.RemoveAt(index); owner.SyncStyles(); }
		public void Clear() { items.Clear(); owner.SyncStyles(); }
		public int IndexOf(T item) => items.IndexOf(item);
		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>Base of the layout panels: a TableLayoutPanel with the vendor's DPI members.</summary>
	public class XtraLayoutPanelBase : TableLayoutPanel, ISupportInitialize
	{
		public XtraLayoutPanelBase() { Appearance.Changed += (_, _) => { Appearance.ApplyTo(this); Invalidate(); }; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public bool UseSkinIndents { get; set; }
		public virtual void BeginInit() => SuspendLayout();
		public virtual void EndInit() => ResumeLayout(true);
		public int DeviceDpi => DpiInfo.ScreenDpi;
		public int LogicalToDeviceUnits(int value) => DpiInfo.Scale(value);
		public Size LogicalToDeviceUnits(Size value) => DpiInfo.Scale(value);
		public event EventHandler DpiChangedAfterParent;
		protected virtual void OnDpiChangedAfterParent(EventArgs e) => DpiChangedAfterParent?.Invoke(this, e);
	}

	/// <summary>A grid of rows and columns; absolute, auto-size and relative (percent) sizes as in TableLayoutPanel.</summary>
	public class TablePanel : XtraLayoutPanelBase
	{
		public TablePanel()
		{
			Columns = new TablePanelEntityCollection<TablePanelColumn>(this);
			Rows = new TablePanelEntityCollection<TablePanelRow>(this);
		}
		public TablePanelEntityCollection<TablePanelColumn> Columns { get; }
		public TablePanelEntityCollection<TablePanelRow> Rows { get; }

		internal void SyncStyles()
		{
			if (Columns == null || Rows == null) return;
			ColumnStyles.Clear();
			foreach (TablePanelColumn column in Columns) ColumnStyles.Add(new ColumnStyle(column.SizeType, column.StyleSize));
			RowStyles.Clear();
			foreach (TablePanelRow row in Rows) RowStyles.Add(new RowStyle(row.SizeType, row.StyleSize));
			ColumnCount = Math.Max(1, Columns.Count);
			RowCount = Math.Max(1, Rows.Count);
			// A hidden row or column shows none of its controls.
			foreach (Control control in Controls)
			{
				int row = GetRow(control), column = GetColumn(control);
				bool hidden = (row >= 0 && row < Rows.Count && !Rows[row].Visible) || (column >= 0 && column < Columns.Count && !Columns[column].Visible);
				if (hidden) control.Visible = false;
				else if (hiddenByTable.Contains(control)) control.Visible = true;
				if (hidden) hiddenByTable.Add(control); else hiddenByTable.Remove(control);
			}
			PerformLayout();
		}
		readonly HashSet<Control> hiddenByTable = new HashSet<Control>();

		public void SetCell(Control control, int row, int column) { SetRow(control, row); SetColumn(control, column); }
		public bool AutoTabOrder { get; set; }
		public int AutoSizeDefaultTableElementLength { get; set; }
		protected override void OnAutoSizeChanged(EventArgs e) { base.OnAutoSizeChanged(e); SyncStyles(); }
		public void BeginUpdate() => SuspendLayout();
		public void EndUpdate() => ResumeLayout(true);
	}
}
