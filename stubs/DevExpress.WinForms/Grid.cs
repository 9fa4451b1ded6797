// Stand-in for the vendor's data grid: GridControl hosts a DataGridView in virtual mode; GridView keeps the
// columns, the sorted and filtered rows over the bound list, their group rows, the focus, the selection and the
// active editor (the DataGridView's cell in edit mode), and raises the events.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.Data
{
	public enum ColumnSortOrder { None, Ascending, Descending }
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }

	public class SelectionChangedEventArgs : EventArgs
	{
		public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh, -1) { }
		public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
		public CollectionChangeAction Action { get; }
		public int ControllerRow { get; }
	}
	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	public enum CustomSummaryProcess { Start, Calculate, Finalize }

	/// <summary>One step of a custom summary: Start, then Calculate for each row (its value in FieldValue), then Finalize.</summary>
	public class CustomSummaryEventArgs : EventArgs
	{
		/// <summary>
		/// Only total summaries are computed in this stub, so this stays true. DevExpress also
		/// raises the custom summary for group summaries, with IsTotalSummary false.
		/// </summary>
		public bool IsTotalSummary { get; internal set; } = true;
		public CustomSummaryProcess SummaryProcess { get; internal set; }
		public object FieldValue { get; internal set; }
		public object TotalValue { get; set; }
	}
	public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);
}

namespace DevExpress.XtraGrid
{
	public enum ColumnSortMode { Default, Value, DisplayText, Custom }

	public enum FormatConditionEnum { None, Equal, NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual, Between, NotBetween, Expression }

	/// <summary>Colours a cell (or the whole row) whose column value meets the condition.</summary>
	public class StyleFormatCondition
	{
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public FormatConditionEnum Condition { get; set; }
		public GridColumn Column { get; set; }
		public object Value1 { get; set; }
		public object Value2 { get; set; }
		public bool ApplyToRow { get; set; }
		internal bool Matches(object value)
		{
			int compare = Comparer.Default.Compare(value, Value1 != null && value != null && value.GetType() != Value1.GetType() ? Convert.ChangeType(Value1, value.GetType()) : Value1);
			// A condition of Expression never matches in this stub, which has no expression to
			// evaluate. DevExpress evaluates the condition's expression text for each row.
			return Condition switch
			{
				FormatConditionEnum.Equal => compare == 0, FormatConditionEnum.NotEqual => compare != 0,
				FormatConditionEnum.Greater => compare > 0, FormatConditionEnum.Less => compare < 0,
				FormatConditionEnum.GreaterOrEqual => compare >= 0, FormatConditionEnum.LessOrEqual => compare <= 0,
				FormatConditionEnum.Between => compare >= 0 && Comparer.Default.Compare(value, Value2) <= 0,
				FormatConditionEnum.NotBetween => compare < 0 || Comparer.Default.Compare(value, Value2) > 0,
				_ => false,
			};
		}
	}
	public class StyleFormatConditionCollection : List<StyleFormatCondition> { }

	public class GridSummaryItem
	{
		public GridSummaryItem() { SummaryType = SummaryItemType.None; }
		public GridSummaryItem(SummaryItemType type) { SummaryType = type; }
		public SummaryItemType SummaryType { get; set; }
		public string FieldName { get; set; }
		public string DisplayFormat { get; set; }
		public object Tag { get; set; }
	}
	public class GridColumnSummaryItem : GridSummaryItem
	{
		public GridColumnSummaryItem() : base() { }
		public GridColumnSummaryItem(SummaryItemType type) : base(type) { }
		public GridColumnSummaryItem(SummaryItemType type, string fieldName, string displayFormat) : base(type) { FieldName = fieldName; DisplayFormat = displayFormat; }
	}

	public class NavigatorButton { public bool Visible { get; set; } = true; }
	/// <summary>The navigator's buttons; the stand-in grid shows no navigator, so only their settings are kept.</summary>
	public class NavigatorButtons
	{
		public NavigatorButton Append { get; } = new NavigatorButton();
		public NavigatorButton CancelEdit { get; } = new NavigatorButton();
		public NavigatorButton Edit { get; } = new NavigatorButton();
		public NavigatorButton EndEdit { get; } = new NavigatorButton();
		public NavigatorButton First { get; } = new NavigatorButton();
		public NavigatorButton Last { get; } = new NavigatorButton();
		public NavigatorButton Next { get; } = new NavigatorButton();
		public NavigatorButton NextPage { get; } = new NavigatorButton();
		public NavigatorButton Prev { get; } = new NavigatorButton();
		public NavigatorButton PrevPage { get; } = new NavigatorButton();
	}

	public class EmbeddedNavigator
	{
		public NavigatorButtons Buttons { get; } = new NavigatorButtons();
		public NavigatorButtonsTextLocation TextLocation { get; set; }
		public string ToolTip { get; set; }
		public string ToolTipTitle { get; set; }
		public ToolTipIconType ToolTipIconType { get; set; }
		public Size MaximumSize { get; set; }
		public ImeMode ImeMode { get; set; }
		public ImageLayout BackgroundImageLayout { get; set; }
		public Image BackgroundImage { get; set; }
		public AnchorStyles Anchor { get; set; }
		public DefaultBoolean AllowHtmlTextInToolTip { get; set; }
		public string AccessibleName { get; set; }
		public string AccessibleDescription { get; set; }
	}

	public class ViewCollection : List<BaseView> { }

	/// <summary>The grid control: shows its main view in a DataGridView.</summary>
	public class GridControl : XtraEditors.Container.EditorContainer
	{
		/// <summary>
		/// Row handle values differ from DevExpress. There, InvalidRowHandle is int.MinValue and
		/// the new item row's handle is int.MinValue + 1. Here, int.MinValue + 1 is the invalid
		/// handle and the new item row is int.MinValue + 2. Code that compares with the constants
		/// is unaffected; stored literal numbers are not.
		/// </summary>
		public const int InvalidRowHandle = GridView.InvalidRowHandle;
		object dataSource;
		BaseView mainView;
		internal readonly DataGridView Table = new DataGridView
		{
			Dock = DockStyle.Fill, VirtualMode = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
			RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoGenerateColumns = false,
			BackgroundColor = SystemColors.Window, BorderStyle = System.Windows.Forms.BorderStyle.None, EditMode = DataGridViewEditMode.EditOnEnter,
		};
		/// <summary>The footer below the rows: each column's total summary (GridView.OptionsView.ShowFooter).</summary>
		internal readonly Panel Footer = new Panel { Dock = DockStyle.Bottom, Visible = false };
		public GridControl()
		{
			Controls.Add(Table);
			Controls.Add(Footer);
			Footer.Paint += (_, e) => (mainView as GridView)?.PaintFooter(e.Graphics);
			Table.ColumnWidthChanged += (_, _) => Footer.Invalidate();
			Table.Scroll += (_, _) => Footer.Invalidate();
			Table.DoubleClick += (_, e) => { OnDoubleClick(e); (mainView as GridView)?.RaiseDoubleClick(e); };
			Table.Click += (_, e) => { OnClick(e); (mainView as GridView)?.RaiseClick(e); };
			Table.MouseDown += (_, e) => OnMouseDown(e);
			Table.MouseUp += (_, e) => OnMouseUp(e);
			Table.MouseClick += (_, e) => OnMouseClick(e);
			Table.MouseMove += (_, e) => OnMouseMove(e);
			Table.KeyDown += (_, e) => { OnKeyDown(e); (mainView as GridView)?.RaiseKeyDown(e); };
			Table.GotFocus += (_, e) => { OnGotFocus(e); (mainView as GridView)?.RaiseGotFocus(e); };
		}
		public object DataSource
		{
			get => dataSource;
			set { dataSource = value; (mainView as GridView)?.DataSourceChangedInternal(); DataSourceChanged?.Invoke(this, EventArgs.Empty); }
		}
		public string DataMember { get; set; }
		public event EventHandler DataSourceChanged;
		public BaseView MainView
		{
			get => mainView;
			set { mainView = value; if (value != null) { value.GridControl = this; (value as GridView)?.DataSourceChangedInternal(); } }
		}
		public ViewCollection ViewCollection { get; } = new ViewCollection();
		public EmbeddedNavigator EmbeddedNavigator { get; } = new EmbeddedNavigator();
		public object MenuManager { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public void RefreshDataSource() => (mainView as GridView)?.RefreshData();
		public void ForceInitialize() => (mainView as GridView)?.RefreshData();
		public void BeginUpdate() => Table.SuspendLayout();
		public void EndUpdate() { Table.ResumeLayout(); (mainView as GridView)?.RefreshData(); }
		/// <summary>Between a designer's BeginInit and EndInit the view raises no focus events: its handlers may need controls
		/// that are made later in the same initialization.</summary>
		internal bool Initializing;
		public override void BeginInit() => Initializing = true;
		public override void EndInit() { Initializing = false; (mainView as GridView)?.DataSourceChangedInternal(); }
		/// <summary>
		/// The options argument is ignored in this stub, which writes one sheet of captions and
		/// display texts. DevExpress applies the export options to what it writes.
		/// </summary>
		public void ExportToXlsx(string path, XtraPrinting.XlsxExportOptions options) => (mainView as GridView)?.ExportToXlsx(path);
		protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Table.Font = Font; }
	}
}

namespace DevExpress.XtraGrid.Columns
{
	public class OptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AllowFocus { get; set; } = true;
		public bool FixedWidth { get; set; }
		public DefaultBoolean AllowSort { get; set; }
		public bool AllowSize { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowShowHide { get; set; } = true;
		public bool AllowGroup { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool TabStop { get; set; } = true;
		public bool ShowCaption { get; set; } = true;
	}

	public class OptionsColumnFilter
	{
		public bool AllowFilter { get; set; } = true;
		public bool AllowAutoFilter { get; set; } = true;
	}

	/// <summary>A column: the bound field, caption, width, editor and sort.</summary>
	public class GridColumn
	{
		bool visible; int visibleIndex = -1; ColumnSortOrder sortOrder; string caption; int width = 75; int groupIndex = -1;
		internal ColumnView View;
		public string Name { get; set; }
		public string FieldName { get; set; }
		public string Caption { get => caption ?? FieldName; set { caption = value; View?.ColumnsChanged(); } }
		public bool Visible { get => visible; set { visible = value; if (value && visibleIndex < 0) visibleIndex = int.MaxValue; if (!value) visibleIndex = -1; View?.ColumnsChanged(); } }
		public int VisibleIndex { get => visibleIndex; set { visibleIndex = value; visible = value >= 0; View?.ColumnsChanged(); } }
		public int Width { get => width; set { width = value; View?.ColumnsChanged(); } }
		public int MinWidth { get; set; } = 20;
		public int MaxWidth { get; set; }
		public int AbsoluteIndex => View?.Columns.IndexOf(this) ?? -1;
		/// <summary>The column's grouping level; -1 leaves it ungrouped. A grouped column leaves the column headers.</summary>
		public int GroupIndex { get => groupIndex; set { if (groupIndex == value) return; groupIndex = value; View?.GroupingChanged(); } }
		public int SortIndex { get; set; } = -1;
		public ColumnSortOrder SortOrder { get => sortOrder; set { sortOrder = value; if (value == ColumnSortOrder.None) SortIndex = -1; else if (SortIndex < 0) SortIndex = 0; View?.RefreshData(); } }
		public ColumnSortMode SortMode { get; set; }
		public RepositoryItem ColumnEdit { get; set; }
		public UnboundColumnType UnboundType { get; set; }
		public Type ColumnType { get; internal set; } = typeof(object);
		public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
		public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();
		public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public ImageOptions ImageOptions { get; } = new ImageCollectionImageOptions();
		public List<GridSummaryItem> Summary { get; } = new List<GridSummaryItem>();
		public string ToolTip { get; set; }
		public object Tag { get; set; }
		public bool ReadOnly => OptionsColumn.ReadOnly || !OptionsColumn.AllowEdit;
		public void BestFit() => (View as GridView)?.BestFitColumn(this);
		public string GetTextCaption() => Caption ?? "";
		public override string ToString() => Caption;
	}

	public class GridColumnCollection : IEnumerable<GridColumn>
	{
		readonly List<GridColumn> columns = new List<GridColumn>();
		readonly ColumnView view;
		internal GridColumnCollection(ColumnView view) { this.view = view; }
		public int Count => columns.Count;
		public GridColumn this[int index] => columns[index];
		public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
		public GridColumn Add() { var column = new GridColumn { Visible = true }; Add(column); return column; }
		public void Add(GridColumn column) { column.View = view; columns.Add(column); view.ColumnsChanged(); }
		public GridColumn AddField(string fieldName) { var column = new GridColumn { FieldName = fieldName }; Add(column); return column; }
		public GridColumn AddVisible(string fieldName, string caption = null) { var column = new GridColumn { FieldName = fieldName, Caption = caption, Visible = true }; Add(column); return column; }
		public void AddRange(GridColumn[] range) { foreach (GridColumn column in range) { column.View = view; columns.Add(column); } view.ColumnsChanged(); }
		public void Insert(int index, GridColumn column) { column.View = view; columns.Insert(index, column); view.ColumnsChanged(); }
		public void Remove(GridColumn column) { columns.Remove(column); view.ColumnsChanged(); }
		public void RemoveAt(int index) { columns.RemoveAt(index); view.ColumnsChanged(); }
		public void Clear() { columns.Clear(); view.ColumnsChanged(); }
		public int IndexOf(GridColumn column) => columns.IndexOf(column);
		public bool Contains(GridColumn column) => columns.Contains(column);
		public GridColumn ColumnByFieldName(string fieldName) => columns.FirstOrDefault(c => c.FieldName == fieldName);
		public GridColumn ColumnByName(string name) => columns.FirstOrDefault(c => c.Name == name);
		public IEnumerator<GridColumn> GetEnumerator() => columns.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class GridColumnSortInfo
	{
		public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
		public GridColumn Column { get; }
		public ColumnSortOrder SortOrder { get; }
	}

	public class GridColumnSortInfoCollection : List<GridColumnSortInfo>
	{
		readonly GridView view;
		internal GridColumnSortInfoCollection(GridView view) { this.view = view; }
		public void AddRange(GridColumnSortInfo[] infos)
		{
			foreach (GridColumnSortInfo info in infos) { Add(info); info.Column.SortIndex = Count - 1; }
			foreach (GridColumnSortInfo info in infos) info.Column.SortOrder = info.SortOrder;
			view.ApplyGroupCount();
			view.RefreshData();
		}
		public new void Clear() { foreach (GridColumnSortInfo info in this) info.Column.SortOrder = ColumnSortOrder.None; base.Clear(); }
	}
}

namespace DevExpress.XtraGrid.Views.Base
{
	public class CustomDrawEventArgs : EventArgs
	{
		public CustomDrawEventArgs(Graphics graphics, Rectangle bounds) { Graphics = graphics; Bounds = bounds; }
		public Graphics Graphics { get; }
		public Rectangle Bounds { get; }
		public bool Handled { get; set; }
	}
	public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);

	public enum ShowFilterPanelMode { Default, ShowAlways, Never }

	public abstract class BaseView : Component, ISupportInitialize
	{
		GridControl gridControl;
		public GridControl GridControl { get => gridControl; set { gridControl = value; OnGridControlChanged(); } }
		protected virtual void OnGridControlChanged() { }
		public string Name { get; set; }
		public virtual void BeginInit() { }
		public virtual void EndInit() { }
		public virtual void LayoutChanged() { }
		public virtual void RefreshData() { }
		public virtual int DataRowCount => 0;
		public virtual object GetRow(int rowHandle) => null;
	}

	public class FocusedRowChangedEventArgs : EventArgs
	{
		public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
		public int PrevFocusedRowHandle { get; }
		public int FocusedRowHandle { get; }
	}
	public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

	public class FocusedColumnChangedEventArgs : EventArgs
	{
		public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn) { PrevFocusedColumn = prevFocusedColumn; FocusedColumn = focusedColumn; }
		public GridColumn PrevFocusedColumn { get; }
		public GridColumn FocusedColumn { get; }
	}
	public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

	public class RowFilterEventArgs : EventArgs
	{
		public RowFilterEventArgs(int listSourceRow, bool visible) { ListSourceRow = listSourceRow; Visible = visible; }
		public int ListSourceRow { get; }
		public bool Visible { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void RowFilterEventHandler(object sender, RowFilterEventArgs e);

	public class CustomColumnSortEventArgs : EventArgs
	{
		public CustomColumnSortEventArgs(GridColumn column, object value1, object value2, int row1, int row2, ColumnSortOrder order)
		{ Column = column; Value1 = value1; Value2 = value2; ListSourceRowIndex1 = row1; ListSourceRowIndex2 = row2; SortOrder = order; }
		public GridColumn Column { get; }
		public object Value1 { get; }
		public object Value2 { get; }
		public int ListSourceRowIndex1 { get; }
		public int ListSourceRowIndex2 { get; }
		public object RowObject1 { get; internal set; }
		public object RowObject2 { get; internal set; }
		public ColumnSortOrder SortOrder { get; }
		public int Result { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

	public class RowObjectEventArgs : EventArgs
	{
		public RowObjectEventArgs(int rowHandle, object row) { RowHandle = rowHandle; Row = row; }
		public int RowHandle { get; }
		public object Row { get; }
	}
	public delegate void RowObjectEventHandler(object sender, RowObjectEventArgs e);

	public class RowAllowEventArgs : EventArgs
	{
		public RowAllowEventArgs(int rowHandle, bool allow) { RowHandle = rowHandle; Allow = allow; }
		public int RowHandle { get; }
		public bool Allow { get; set; }
	}
	public delegate void RowAllowEventHandler(object sender, RowAllowEventArgs e);

	public class CellValueChangedEventArgs : EventArgs
	{
		public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object Value { get; }
	}
	public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

	public class CustomColumnDisplayTextEventArgs : EventArgs
	{
		public GridColumn Column { get; internal set; }
		public object Value { get; internal set; }
		public string DisplayText { get; set; }
		public int ListSourceRowIndex { get; internal set; }
	}
	public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

	public class CustomColumnDataEventArgs : EventArgs
	{
		public GridColumn Column { get; internal set; }
		public int ListSourceRowIndex { get; internal set; }
		public object Row { get; internal set; }
		public bool IsGetData { get; internal set; }
		public object Value { get; set; }
	}
	public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

	public abstract class ColumnView : BaseView
	{
		protected ColumnView() { Columns = new GridColumnCollection(this); }
		public GridColumnCollection Columns { get; }
		internal virtual void ColumnsChanged() { }
		internal virtual void GroupingChanged() { }
	}
}

namespace DevExpress.XtraGrid.Views.Grid
{
	public enum DrawFocusRectStyle { None, CellFocus, RowFocus, RowFullFocus }
	public enum GroupFooterShowMode { Hidden, VisibleIfExpanded, VisibleAlways }
	public enum NewItemRowPosition { None, Top, Bottom }

	public class FooterCellInfoArgs
	{
		public object Value { get; internal set; }
		public string DisplayText { get; set; }
	}
	public class FooterCellCustomDrawEventArgs : EventArgs
	{
		public FooterCellCustomDrawEventArgs(FooterCellInfoArgs info) { Info = info; }
		public FooterCellInfoArgs Info { get; }
	}
	public delegate void FooterCellCustomDrawEventHandler(object sender, FooterCellCustomDrawEventArgs e);
	public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

	public class RowStyleEventArgs : EventArgs
	{
		public RowStyleEventArgs(int rowHandle, AppearanceObject appearance) { RowHandle = rowHandle; Appearance = appearance; }
		public int RowHandle { get; }
		public AppearanceObject Appearance { get; }
		public bool HighPriority { get; set; }
	}
	public delegate void RowStyleEventHandler(object sender, RowStyleEventArgs e);

	public class RowCellStyleEventArgs : EventArgs
	{
		public RowCellStyleEventArgs(int rowHandle, GridColumn column, object cellValue, AppearanceObject appearance) { RowHandle = rowHandle; Column = column; CellValue = cellValue; Appearance = appearance; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public object CellValue { get; }
		public AppearanceObject Appearance { get; }
	}
	public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

	public class PopupMenuShowingEventArgs : EventArgs
	{
		public PopupMenuShowingEventArgs(GridHitInfo hitInfo, Point point) { HitInfo = hitInfo; Point = point; }
		public GridHitInfo HitInfo { get; }
		public Point Point { get; }
		/// <summary>
		/// Menu starts null in this stub, so nothing shows unless a handler supplies one.
		/// DevExpress fills it with its built-in menu when the click is on a column header, the
		/// group panel or the footer.
		/// </summary>
		public Utils.Menu.DXPopupMenu Menu { get; set; }
		public bool Allow { get; set; } = true;
	}
	public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

	public class InitNewRowEventArgs : EventArgs
	{
		public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
		public int RowHandle { get; }
	}
	public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

	public class CustomRowCellEditEventArgs : EventArgs
	{
		public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem item) { RowHandle = rowHandle; Column = column; RepositoryItem = item; }
		public int RowHandle { get; }
		public GridColumn Column { get; }
		public RepositoryItem RepositoryItem { get; set; }
	}
	public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

	public class RowHeightEventArgs : EventArgs
	{
		public RowHeightEventArgs(int rowHandle, int rowHeight) { RowHandle = rowHandle; RowHeight = rowHeight; }
		public int RowHandle { get; }
		public int RowHeight { get; set; }
	}
	public delegate void RowHeightEventHandler(object sender, RowHeightEventArgs e);

	public class RowClickEventArgs : MouseEventArgs
	{
		public RowClickEventArgs(MouseEventArgs e, int rowHandle) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { RowHandle = rowHandle; }
		public int RowHandle { get; }
		public bool Handled { get; set; }
	}
	public delegate void RowClickEventHandler(object sender, RowClickEventArgs e);

	public class GridViewAppearances
	{
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject HeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject RowHeaderPanel { get; } = new AppearanceObject();
		public AppearanceObject GroupRow { get; } = new AppearanceObject();
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject FilterPanel { get; } = new AppearanceObject();
		public AppearanceObject ReadOnlyRow { get; } = new AppearanceObject();
		public AppearanceObject PressedRow { get; } = new AppearanceObject();
		public AppearanceObject ModifiedRow { get; } = new AppearanceObject();
		public AppearanceObject DisabledRow { get; } = new AppearanceObject();
	}

	public class HeaderObjectInfoArgs
	{
		public Utils.Drawing.ObjectState State { get; set; }
	}
	public class ColumnHeaderCustomDrawEventArgs : EventArgs
	{
		public ColumnHeaderCustomDrawEventArgs(GridColumn column, HeaderObjectInfoArgs info) { Column = column; Info = info; }
		public GridColumn Column { get; }
		public HeaderObjectInfoArgs Info { get; }
		public bool Handled { get; set; }
	}
	public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);

	public class FilterPopupListBoxEventArgs : EventArgs
	{
		public GridColumn Column { get; internal set; }
		public ComboBoxItemCollection ComboBox { get; } = new ComboBoxItemCollection();
	}
	public delegate void FilterPopupListBoxEventHandler(object sender, FilterPopupListBoxEventArgs e);

	public class GridOptionsView
	{
		public bool ShowIndicator { get; set; } = true;
		public bool ShowGroupPanel { get; set; } = true;
		public bool RowAutoHeight { get; set; }
		public GroupFooterShowMode GroupFooterShowMode { get; set; }
		public bool ColumnAutoWidth { get; set; } = true;
		public DefaultBoolean ColumnHeaderAutoHeight { get; set; }
		public DefaultBoolean ShowVerticalLines { get; set; }
		public DefaultBoolean ShowHorizontalLines { get; set; }
		public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
		public bool ShowColumnHeaders { get; set; } = true;
		public bool ShowAutoFilterRow { get; set; }
		public XtraEditors.Controls.FilterButtonShowMode HeaderFilterButtonShowMode { get; set; }
		public NewItemRowPosition NewItemRowPosition { get; set; }
		public bool ShowFooter { get; set; }
		public bool ShowDetailButtons { get; set; } = true;
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
	}

	public class GridOptionsBehavior
	{
		public bool Editable { get; set; } = true;
		public bool ReadOnly { get; set; }
		public bool AutoExpandAllGroups { get; set; }
		public bool AllowIncrementalSearch { get; set; }
		public DefaultBoolean AllowPixelScrolling { get; set; }
		public bool ResizeRowHeaders { get; set; }
		public bool ResizeHeaderPanel { get; set; }
		public bool EditorShowMode { get; set; }
	}

	public class GridOptionsSelection
	{
		public bool MultiSelect { get; set; }
		public GridMultiSelectMode MultiSelectMode { get; set; }
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool EnableAppearanceFocusedRow { get; set; } = true;
		public bool EnableAppearanceHideSelection { get; set; } = true;
		public int CheckBoxSelectorColumnWidth { get; set; }
		public DefaultBoolean ShowCheckBoxSelectorInGroupRow { get; set; }
		public DefaultBoolean ShowCheckBoxSelectorInColumnHeader { get; set; }
		public bool UseIndicatorForSelection { get; set; } = true;
	}

	public class GridOptionsCustomization
	{
		public bool AllowGroup { get; set; } = true;
		public bool AllowFilter { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool AllowColumnMoving { get; set; } = true;
		public bool AllowColumnResizing { get; set; } = true;
		public bool AllowQuickHideColumns { get; set; } = true;
	}

	public class GridOptionsDetail { public bool EnableMasterViewMode { get; set; } = true; }
	public class GridOptionsFilter { public bool AllowFilter { get; set; } = true; public bool AllowAutoFilter { get; set; } = true; }
	public class GridOptionsNavigation { public bool UseTabKey { get; set; } = true; public bool AutoFocusNewRow { get; set; } }
	public class GridOptionsMenu { public bool EnableColumnMenu { get; set; } = true; public bool EnableGroupPanelMenu { get; set; } = true; public bool EnableFooterMenu { get; set; } = true; }
	public class GridOptionsLayout { public bool StoreAllOptions { get; set; } }
	public class GridOptionsFind { public string FindNullPrompt { get; set; } public FindMode FindMode { get; set; } }

	/// <summary>The table view of a grid control.</summary>
	public class GridView : ColumnView
	{
		public const int InvalidRowHandle = int.MinValue + 1;
		/// <summary>The new item row: an empty last row (NewItemRowPosition.Bottom) whose first edited value adds an item to the bound list.</summary>
		const int NewItemRowHandle = int.MinValue + 2;
		IList list;
		PropertyDescriptorCollection properties;
		List<int> rows = new List<int>();
		int focusedRowHandle = InvalidRowHandle;
		bool filling;
		int dataUpdates;
		// Grouping: group rows have the handles -1, -2 … (groups[-handle - 1]); shownRows lists the row handles in the
		// DataGridView's order, the group rows with the rows of their expanded groups.
		readonly List<GroupRow> groups = new List<GroupRow>();
		readonly List<int> shownRows = new List<int>();
		readonly Dictionary<string, bool> expanded = new Dictionary<string, bool>();
		int declaredGroupCount;
		bool rejected, pushing, replacing;
		BaseEdit cellEditor;
		Font groupFont;

		sealed class GroupRow
		{
			public GridColumn Column;
			public int Level;
			public object Value;
			public string Key;
			public GroupRow Parent;
			public readonly List<int> Children = new List<int>();
		}

		/// <summary>The active editor: the DataGridView cell in edit mode; its edit value is the cell's edited value.</summary>
		sealed class CellEditor : BaseEdit
		{
			readonly DataGridView table;
			internal CellEditor(DataGridView table) { this.table = table; }
			public override object EditValue => table.CurrentCell?.EditedFormattedValue;
		}

		public GridView() { SortInfo = new GridColumnSortInfoCollection(this); }
		public GridView(GridControl grid) : this() { GridControl = grid; }
		public GridColumnSortInfoCollection SortInfo { get; }
		public GridViewAppearances Appearance { get; } = new GridViewAppearances();
		public GridOptionsView OptionsView { get; } = new GridOptionsView();
		public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
		public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
		public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
		public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
		public GridOptionsFilter OptionsFilter { get; } = new GridOptionsFilter();
		public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
		public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
		public GridOptionsLayout OptionsLayout { get; } = new GridOptionsLayout();
		public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
		public DrawFocusRectStyle FocusRectStyle { get; set; }
		public int RowHeight { get; set; } = -1;
		public int GroupRowHeight { get; set; } = -1;
		public int ColumnPanelRowHeight { get; set; } = -1;
		public int IndicatorWidth { get; set; } = -1;
		/// <summary>The number of grouped columns; set, it groups the first columns of <see cref="SortInfo"/>.</summary>
		public int GroupCount { get => Columns.Count(c => c.GroupIndex >= 0); set { declaredGroupCount = value; ApplyGroupCount(); } }
		public int UserCellPadding { get; set; }
		public BorderStyles BorderStyle { get; set; }
		public Rectangle CustomizationFormBounds { get; set; }
		public string GetGroupRowDisplayText(int rowHandle) => GroupOf(rowHandle) is { } group ? $"{group.Column.GetTextCaption()}: {group.Column.DisplayFormat.GetDisplayText(group.Value)}" : "";
		public object GetGroupRowValue(int rowHandle) => GroupOf(rowHandle)?.Value;
		public bool IsBusy => false;
		public object Images { get; set; }
		public StyleFormatConditionCollection FormatConditions { get; } = new StyleFormatConditionCollection();

		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event FocusedColumnChangedEventHandler FocusedColumnChanged;
		public event SelectionChangedEventHandler SelectionChanged;
		public event EventHandler DoubleClick;
		public event EventHandler Click;
		public event EventHandler GotFocus;
		public event KeyEventHandler KeyDown;
		public event RowCellStyleEventHandler RowCellStyle;
		public event RowStyleEventHandler RowStyle;
		public event RowFilterEventHandler CustomRowFilter;
		public event CustomColumnSortEventHandler CustomColumnSort;
		public event EventHandler ColumnFilterChanged;
		public event RowObjectEventHandler RowUpdated;
		public event RowClickEventHandler RowClick;
		public event PopupMenuShowingEventHandler PopupMenuShowing;
		public event RowAllowEventHandler GroupRowCollapsing;
		public event CustomColumnDataEventHandler CustomUnboundColumnData;
		public event CellValueChangedEventHandler CellValueChanged;
		public event CellValueChangedEventHandler CellValueChanging;
		public event EventHandler EndSorting;
		public event EventHandler EndGrouping;
		public event InitNewRowEventHandler InitNewRow;
		public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;
		public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
		public event RowHeightEventHandler CalcRowHeight;
		public event CancelEventHandler ShowingEditor;
		public event EventHandler DataSourceChanged;
		public event EventHandler Layout;
		public event EventHandler ColumnChanged;
		public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;
		public event FooterCellCustomDrawEventHandler CustomDrawFooterCell;
		/// <summary>Raised while the view has no rows, to draw over its empty area below the headers.</summary>
		public event CustomDrawEventHandler CustomDrawEmptyForeground;
		public event CustomSummaryEventHandler CustomSummaryCalculate;
		public event FilterPopupListBoxEventHandler ShowFilterPopupListBox;

		internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
		internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
		internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
		internal void RaiseGotFocus(EventArgs e) => GotFocus?.Invoke(this, e);
		public object DataSource => GridControl?.DataSource;
		DataGridView Table => GridControl?.Table;

		protected override void OnGridControlChanged()
		{
			DataGridView table = Table;
			if (table == null || table.Tag == this) return;
			table.Tag = this;
			table.CellValueNeeded += (_, e) => e.Value = IsDataRow(HandleAt(e.RowIndex)) ? DisplayValue(HandleAt(e.RowIndex), VisibleColumnAt(e.ColumnIndex)) : null;
			table.CellValuePushed += (_, e) =>
			{
				if (replacing) return; // a pending edit of rows that are being replaced
				// A value entered in the new item row adds a row once the DataGridView has finished pushing it (Mono: rows refilled
				// during a push break its cells); cells are edited on entering them, and Mono pushes them unedited too.
				if (HandleAt(e.RowIndex) == NewItemRowHandle)
				{
					if (e.Value is null or DBNull or "") return;
					GridColumn column = VisibleColumnAt(e.ColumnIndex);
					object value = e.Value;
					table.BeginInvoke(new Action(() => AddNewItem(column, value)));
					return;
				}
				pushing = true;
				try { SetRowCellValue(HandleAt(e.RowIndex), VisibleColumnAt(e.ColumnIndex), e.Value); }
				finally { pushing = false; }
			};
			table.CellPainting += (_, e) => PaintGroupCell(e);
			table.Paint += (_, e) =>
			{
				if (shownRows.Count > 0) return;
				int top = (table.ColumnHeadersVisible ? table.ColumnHeadersHeight : 0) + (table.RowCount > 0 ? table.Rows[0].Height : 0);
				CustomDrawEmptyForeground?.Invoke(this, new CustomDrawEventArgs(e.Graphics, new Rectangle(0, top, table.ClientSize.Width, Math.Max(0, table.ClientSize.Height - top))));
			};
			table.CellFormatting += (_, e) => FormatCell(e);
			table.CurrentCellChanged += (_, _) => { if (!filling) MoveFocus(HandleAt(table.CurrentCell?.RowIndex ?? -1)); };
			// Every selection change is reported with the action Refresh in this stub. DevExpress
			// also reports a single row's selection as Add or Remove, with that row's handle.
			table.SelectionChanged += (_, _) => { if (!filling) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, InvalidRowHandle)); };
			table.ColumnHeaderMouseClick += (_, e) => SortByHeader(VisibleColumnAt(e.ColumnIndex));
			table.CellMouseClick += (_, e) =>
			{
				int handle = HandleAt(e.RowIndex);
				if (IsGroupRow(handle) && e.Button == MouseButtons.Left) SetExpanded(handle, !IsExpanded(GroupOf(handle)));
				// A click focuses its row, also the grid's current one after FocusedRowHandle was set to no row.
				else if (e.RowIndex >= 0) { MoveFocus(handle); RowClick?.Invoke(this, new RowClickEventArgs(new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta), handle)); }
			};
			table.CellBeginEdit += (_, e) => { var args = new CancelEventArgs { Cancel = !IsDataRow(HandleAt(e.RowIndex)) && HandleAt(e.RowIndex) != NewItemRowHandle }; if (!args.Cancel) ShowingEditor?.Invoke(this, args); e.Cancel = args.Cancel; };
			table.CurrentCellDirtyStateChanged += (_, _) => { if (table.CurrentCell is DataGridViewCheckBoxCell && table.IsCurrentCellDirty) table.CommitEdit(DataGridViewDataErrorContexts.Commit); };
			table.MouseUp += (_, e) =>
			{
				if (e.Button != MouseButtons.Right) return;
				var args = new PopupMenuShowingEventArgs(CalcHitInfo(e.Location), e.Location);
				PopupMenuShowing?.Invoke(this, args);
				if (args.Allow && args.Menu != null) args.Menu.ShowPopup(table, e.Location);
			};
			DataSourceChangedInternal();
		}

		internal void DataSourceChangedInternal()
		{
			if (GridControl == null || GridControl.MainView != this) return;
			object source = GridControl.DataSource;
			list = source == null ? null : ListBindingHelper.GetList(source, GridControl.DataMember) as IList;
			if (list is IBindingList binding) { binding.ListChanged -= ListChanged; binding.ListChanged += ListChanged; }
			// A list typed by an interface gives that interface's fields, which its rows may implement explicitly (Mono's helper takes
			// the first row's type).
			Type itemType = list?.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
			properties = list == null ? null : itemType is { IsInterface: true } ? TypeDescriptor.GetProperties(itemType) : ListBindingHelper.GetListItemProperties(list);
			// A view without columns gets one per field of its source, as callers that bind a table and then adjust its columns expect.
			if (Columns.Count == 0 && list != null) { dataUpdates++; PopulateColumns(); dataUpdates--; }
			foreach (GridColumn column in Columns) column.ColumnType = ColumnTypeOf(column);
			ColumnsChanged();
			DataSourceChanged?.Invoke(this, EventArgs.Empty);
		}
		void ListChanged(object sender, ListChangedEventArgs e)
		{
			// A pushed cell value changes its row alone: refilling the rows during the push would lose the current cell.
			if (dataUpdates > 0 || pushing && e.ListChangedType == ListChangedType.ItemChanged) return;
			// A row is added to the list before its caller fills it: the rows follow at once, the focused row is announced after the caller's code has run.
			if (e.ListChangedType == ListChangedType.ItemAdded && !announcePending && GridControl is { IsHandleCreated: true } grid)
			{
				announcePending = true;
				grid.BeginInvoke(new Action(() => { announcePending = false; RefreshData(); }));
			}
			RefreshData();
		}
		bool announcePending;

		Type ColumnTypeOf(GridColumn column) => column.UnboundType switch
		{
			UnboundColumnType.Boolean => typeof(bool), UnboundColumnType.DateTime => typeof(DateTime), UnboundColumnType.String => typeof(string),
			UnboundColumnType.Integer => typeof(int), UnboundColumnType.Decimal => typeof(decimal),
			_ => properties?.Find(column.FieldName ?? "", true)?.PropertyType ?? typeof(object),
		};

		IEnumerable<GridColumn> ShownColumns => Columns.Where(c => c.Visible && c.GroupIndex < 0).OrderBy(c => c.VisibleIndex).ThenBy(c => Columns.IndexOf(c));
		public List<GridColumn> VisibleColumns => ShownColumns.ToList();
		GridColumn VisibleColumnAt(int index) => index >= 0 && index < Table.Columns.Count ? Table.Columns[index].Tag as GridColumn : null;

		/// <summary>Rebuilds the DataGridView columns from the visible grid columns.</summary>
		internal override void ColumnsChanged()
		{
			DataGridView table = Table;
			ColumnChanged?.Invoke(this, EventArgs.Empty);
			if (table == null || filling) return;
			filling = true;
			table.RowCount = 0; // Mono: clearing the columns under a current cell in a later row fails
			table.Columns.Clear();
			foreach (GridColumn column in ShownColumns)
			{
				DataGridViewColumn shown = column.ColumnEdit is RepositoryItemCheckEdit || (column.ColumnEdit == null && column.ColumnType == typeof(bool))
					? new DataGridViewCheckBoxColumn()
					: column.ColumnEdit is RepositoryItemComboBox combo ? new DataGridViewComboBoxColumn { DataSource = combo.Items.Cast<object>().ToList(), DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing, FlatStyle = FlatStyle.Flat }
					: column.ColumnEdit is RepositoryItemHyperLinkEdit ? new DataGridViewLinkColumn()
					: new DataGridViewTextBoxColumn();
				shown.Tag = column;
				shown.Name = column.Name ?? column.FieldName;
				shown.HeaderText = column.OptionsColumn.ShowCaption ? column.Caption : "";
				shown.Width = column.Width > 0 ? column.Width : 75;
				shown.MinimumWidth = Math.Max(2, column.MinWidth);
				shown.ReadOnly = column.ReadOnly || !OptionsBehavior.Editable || OptionsBehavior.ReadOnly || (properties?.Find(column.FieldName ?? "", true)?.IsReadOnly ?? column.UnboundType == UnboundColumnType.Bound);
				shown.SortMode = DataGridViewColumnSortMode.Programmatic;
				shown.Resizable = column.OptionsColumn.AllowSize ? DataGridViewTriState.True : DataGridViewTriState.False;
				if (OptionsView.ColumnAutoWidth && !column.OptionsColumn.FixedWidth) { shown.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; shown.FillWeight = Math.Max(1, column.Width); }
				if (column.AppearanceCell.Options.UseFont) shown.DefaultCellStyle.Font = column.AppearanceCell.Font;
				if (OptionsView.RowAutoHeight || column.ColumnEdit is RepositoryItemMemoEdit) shown.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
				table.Columns.Add(shown);
			}
			table.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
			table.RowHeadersVisible = false;
			table.MultiSelect = OptionsSelection.MultiSelect;
			table.AutoSizeRowsMode = OptionsView.RowAutoHeight ? DataGridViewAutoSizeRowsMode.AllCells : DataGridViewAutoSizeRowsMode.None;
			table.CellBorderStyle = OptionsView.ShowVerticalLines != DefaultBoolean.False ? DataGridViewCellBorderStyle.Single : OptionsView.ShowHorizontalLines != DefaultBoolean.False ? DataGridViewCellBorderStyle.SingleHorizontal : DataGridViewCellBorderStyle.None;
			filling = false;
			RefreshData();
		}

		/// <summary>Refilters and resorts the rows and shows them, keeping the focused data row.</summary>
		public override void RefreshData()
		{
			DataGridView table = Table;
			if (table == null || dataUpdates > 0) return;
			object focused = GetFocusedRow();
			var visible = new List<int>();
			int count = list?.Count ?? 0;
			for (int i = 0; i < count; i++)
			{
				var e = new RowFilterEventArgs(i, true);
				CustomRowFilter?.Invoke(this, e);
				if (!e.Handled || e.Visible) visible.Add(i);
			}
			List<GridColumn> grouped = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
			var sorts = grouped.Concat(Columns.Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex)).ToList();
			if (sorts.Count > 0) visible.Sort((a, b) => CompareRows(sorts, a, b));
			rows = visible;
			groups.Clear();
			if (grouped.Count > 0) AddGroups(grouped, 0, rows.Count, null);
			FillTable();
			foreach (DataGridViewColumn shown in table.Columns)
				if (shown.Tag is GridColumn column) shown.HeaderCell.SortGlyphDirection = column.SortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : column.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
			int handle = focused == null ? InvalidRowHandle : GetRowHandleOf(focused);
			if (handle == InvalidRowHandle && shownRows.Count > 0) handle = shownRows[0];
			// The focused row is announced again after a refresh (no row stays unannounced), but not from a refresh that its own handler started.
			if (announcePending) focusedRowHandle = handle;
			else
			{
				if (!refocusing && handle != InvalidRowHandle) focusedRowHandle = InvalidRowHandle - 1;
				bool outer = !refocusing;
				refocusing = true;
				try { FocusedRowHandle = handle; }
				finally { if (outer) refocusing = false; }
			}
			table.Invalidate();
			UpdateFooter();
		}

		bool refocusing;

		/// <summary>The total summary of each shown column that has one, over the filtered rows.</summary>
		readonly Dictionary<GridColumn, object> footerValues = new Dictionary<GridColumn, object>();

		void UpdateFooter()
		{
			Panel footer = GridControl?.Footer;
			if (footer == null) return;
			footerValues.Clear();
			foreach (GridColumn column in ShownColumns)
				if (column.Summary.FirstOrDefault(item => item.SummaryType != SummaryItemType.None) is { } item)
					footerValues[column] = Summarize(item.FieldName is { Length: > 0 } field ? Columns.ColumnByFieldName(field) ?? column : column, item.SummaryType);
			footer.Height = Table.RowTemplate.Height + 4;
			footer.Visible = OptionsView.ShowFooter;
			footer.Invalidate();
		}

		object Summarize(GridColumn column, SummaryItemType type)
		{
			List<object> values = rows.Select(row => Plain(GetListSourceRowCellValue(row, column))).ToList();
			if (type == SummaryItemType.Count) return values.Count;
			if (type == SummaryItemType.Custom)
			{
				var e = new CustomSummaryEventArgs { SummaryProcess = CustomSummaryProcess.Start };
				CustomSummaryCalculate?.Invoke(this, e);
				e.SummaryProcess = CustomSummaryProcess.Calculate;
				foreach (object value in values) { e.FieldValue = value; CustomSummaryCalculate?.Invoke(this, e); }
				e.SummaryProcess = CustomSummaryProcess.Finalize;
				e.FieldValue = null;
				CustomSummaryCalculate?.Invoke(this, e);
				return e.TotalValue;
			}
			List<object> present = values.Where(value => value != null).ToList();
			if (type == SummaryItemType.Min || type == SummaryItemType.Max)
			{
				present.Sort(Comparer.Default.Compare);
				return present.Count == 0 ? null : type == SummaryItemType.Min ? present[0] : present[present.Count - 1];
			}
			decimal sum = present.Sum(value => Convert.ToDecimal(value));
			return type == SummaryItemType.Sum ? sum : present.Count == 0 ? null : sum / present.Count;
		}

		internal void PaintFooter(Graphics graphics)
		{
			DataGridView table = Table;
			for (int i = 0; i < table.Columns.Count; i++)
			{
				if (VisibleColumnAt(i) is not { } column || !footerValues.TryGetValue(column, out object value)) continue;
				Rectangle bounds = table.GetColumnDisplayRectangle(i, false);
				if (bounds.Width <= 0) continue;
				var item = column.Summary.First(summary => summary.SummaryType != SummaryItemType.None);
				var info = new FooterCellInfoArgs { Value = value, DisplayText = item.DisplayFormat is { Length: > 0 } format ? string.Format(format, value) : value?.ToString() ?? "" };
				CustomDrawFooterCell?.Invoke(this, new FooterCellCustomDrawEventArgs(info));
				bounds = new Rectangle(bounds.X, 0, bounds.Width, GridControl.Footer.Height);
				TextRenderer.DrawText(graphics, info.DisplayText, table.Font, Rectangle.Inflate(bounds, -3, 0), SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.Right | TextFormatFlags.EndEllipsis);
			}
		}

		/// <summary>Makes a group row for each run of equal values of the level's column among the sorted rows.</summary>
		void AddGroups(List<GridColumn> grouped, int start, int end, GroupRow parent)
		{
			int level = parent == null ? 0 : parent.Level + 1;
			for (int first = start, last; first < end; first = last)
			{
				object value = GetListSourceRowCellValue(rows[first], grouped[level]);
				for (last = first + 1; last < end && Equals(Plain(GetListSourceRowCellValue(rows[last], grouped[level])), Plain(value)); last++) { }
				var group = new GroupRow { Column = grouped[level], Level = level, Value = value, Parent = parent, Key = parent?.Key + "\n" + value };
				groups.Add(group);
				parent?.Children.Add(-groups.Count);
				if (level + 1 < grouped.Count) AddGroups(grouped, first, last, group);
				else for (int row = first; row < last; row++) group.Children.Add(row);
			}
		}
		static object Plain(object value) => value is DBNull ? null : value;

		/// <summary>Shows the top group rows and the rows of expanded groups (or, ungrouped, the data rows) in the DataGridView.</summary>
		void FillTable()
		{
			DataGridView table = Table;
			if (table == null) return;
			// A value typed into the edited cell is kept; an unchanged one is not pushed back (its row may have moved).
			if (!filling && !pushing && table.IsCurrentCellInEditMode && table.IsCurrentCellDirty) table.EndEdit();
			shownRows.Clear();
			if (groups.Count == 0) shownRows.AddRange(Enumerable.Range(0, rows.Count));
			for (int i = 0; i < groups.Count; i++) if (groups[i].Parent == null) Show(-i - 1);
			if (table.ColumnCount == 0) shownRows.Clear(); // no row is shown without columns (Mono fails to add rows then)
			filling = replacing = true;
			table.RowCount = 0;
			replacing = false;
			table.RowCount = shownRows.Count + (ShowsNewItemRow ? 1 : 0);
			for (int i = 0; i < shownRows.Count; i++)
				if (IsGroupRow(shownRows[i]))
				{
					var e = new RowHeightEventArgs(shownRows[i], GroupRowHeight > 0 ? GroupRowHeight : table.RowTemplate.Height);
					CalcRowHeight?.Invoke(this, e);
					table.Rows[i].Height = Math.Max(2, e.RowHeight);
				}
			filling = false;
		}
		void Show(int rowHandle)
		{
			shownRows.Add(rowHandle);
			if (GroupOf(rowHandle) is { } group && IsExpanded(group)) foreach (int child in group.Children) Show(child);
		}
		bool IsExpanded(GroupRow group) => expanded.TryGetValue(group.Key, out bool value) ? value : OptionsBehavior.AutoExpandAllGroups;
		GroupRow GroupOf(int rowHandle) => rowHandle < 0 && rowHandle >= -groups.Count ? groups[-rowHandle - 1] : null;
		int HandleAt(int index) => index >= 0 && index < shownRows.Count ? shownRows[index] : ShowsNewItemRow && index == shownRows.Count ? NewItemRowHandle : InvalidRowHandle;
		bool ShowsNewItemRow => Table?.ColumnCount > 0 && OptionsView.NewItemRowPosition == NewItemRowPosition.Bottom && OptionsBehavior.Editable && groups.Count == 0 && list is IBindingList { AllowNew: true };

		int IndexOfRow(int rowHandle) => groups.Count == 0 ? (IsDataRow(rowHandle) && rowHandle < shownRows.Count ? rowHandle : -1) : shownRows.IndexOf(rowHandle);

		/// <summary>Expands or (unless GroupRowCollapsing forbids it) collapses a group row; focus moves to it when its focused row hides.</summary>
		void SetExpanded(int groupHandle, bool value)
		{
			if (!value)
			{
				var args = new RowAllowEventArgs(groupHandle, true);
				GroupRowCollapsing?.Invoke(this, args);
				if (!args.Allow) return;
			}
			expanded[GroupOf(groupHandle).Key] = value;
			Reshow(groupHandle);
		}
		public void ExpandAllGroups() { foreach (GroupRow group in groups) expanded[group.Key] = true; Reshow(focusedRowHandle); }
		void Reshow(int fallback)
		{
			int keep = focusedRowHandle;
			FillTable();
			FocusedRowHandle = IndexOfRow(keep) >= 0 ? keep : fallback;
			Table?.Invalidate();
		}
		void ExpandTo(int rowHandle)
		{
			for (GroupRow group = GroupOf(rowHandle)?.Parent ?? groups.FirstOrDefault(g => g.Children.Contains(rowHandle)); group != null; group = group.Parent) expanded[group.Key] = true;
			FillTable();
		}

		internal void ApplyGroupCount()
		{
			for (int i = 0; i < SortInfo.Count && declaredGroupCount > 0; i++) SortInfo[i].Column.GroupIndex = i < declaredGroupCount ? i : -1;
		}
		internal override void GroupingChanged() { ColumnsChanged(); EndGrouping?.Invoke(this, EventArgs.Empty); }

		/// <summary>Paints a group row across its cells: the group back colour, and the group text from the row's left edge.</summary>
		void PaintGroupCell(DataGridViewCellPaintingEventArgs e)
		{
			int handle = HandleAt(e.RowIndex);
			if (e.ColumnIndex < 0 || !IsGroupRow(handle)) return;
			DataGridView table = Table;
			AppearanceObject appearance = Appearance.GroupRow;
			using (var back = new SolidBrush(appearance.Options.UseBackColor ? appearance.BackColor : SystemColors.Control)) e.Graphics.FillRectangle(back, e.CellBounds);
			Rectangle row = table.GetRowDisplayRectangle(e.RowIndex, false);
			int left = table.RowHeadersVisible ? table.RowHeadersWidth : 0;
			string glyph = IsExpanded(GroupOf(handle)) ? "\u25BE " : "\u25B8 ";
			var text = new Rectangle(left + 4 + 16 * GroupOf(handle).Level, e.CellBounds.Top, Math.Max(1, row.Right - left), e.CellBounds.Height);
			e.Graphics.SetClip(e.CellBounds);
			TextRenderer.DrawText(e.Graphics, glyph + GetGroupRowDisplayText(handle), appearance.Options.UseFont ? appearance.Font : groupFont ??= new Font(table.Font, FontStyle.Bold), text,
				appearance.Options.UseForeColor ? appearance.ForeColor : SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
			e.Graphics.ResetClip();
			e.Handled = true;
		}

		int CompareRows(List<GridColumn> sorts, int a, int b)
		{
			foreach (GridColumn column in sorts)
			{
				object x = GetListSourceRowCellValue(a, column), y = GetListSourceRowCellValue(b, column);
				int result;
				var e = new CustomColumnSortEventArgs(column, x, y, a, b, column.SortOrder) { RowObject1 = list[a], RowObject2 = list[b] };
				if (column.SortMode == ColumnSortMode.Custom) CustomColumnSort?.Invoke(this, e);
				if (e.Handled) result = e.Result;
				else
				{
					if (column.SortMode == ColumnSortMode.DisplayText) { x = column.DisplayFormat.GetDisplayText(x); y = column.DisplayFormat.GetDisplayText(y); }
					result = Comparer.Default.Compare(x is DBNull ? null : x, y is DBNull ? null : y);
					if (column.SortOrder == ColumnSortOrder.Descending) result = -result;
				}
				if (result != 0) return result;
			}
			return a.CompareTo(b);
		}

		void SortByHeader(GridColumn column)
		{
			if (column == null || column.OptionsColumn.AllowSort == DefaultBoolean.False || !OptionsCustomization.AllowSort) return;
			ColumnSortOrder next = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
			foreach (GridColumn other in Columns) if (other != column) { other.SortIndex = -1; if (other.SortOrder != ColumnSortOrder.None) other.SortOrder = ColumnSortOrder.None; }
			column.SortIndex = 0;
			column.SortOrder = next;
			EndSorting?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>An unbound column whose field name is a field of the list shows and sets that field.</summary>
		bool IsUnbound(GridColumn column) => column.UnboundType != UnboundColumnType.Bound && properties?.Find(column.FieldName ?? "", true) == null;
		public object GetListSourceRowCellValue(int listSourceRow, GridColumn column)
		{
			if (list == null || column == null || listSourceRow < 0 || listSourceRow >= list.Count) return null;
			object row = list[listSourceRow];
			if (IsUnbound(column))
			{
				var e = new CustomColumnDataEventArgs { Column = column, ListSourceRowIndex = listSourceRow, Row = row, IsGetData = true };
				CustomUnboundColumnData?.Invoke(this, e);
				return e.Value;
			}
			return properties?.Find(column.FieldName ?? "", true)?.GetValue(row);
		}
		public object GetListSourceRowCellValue(int listSourceRow, string fieldName) => GetListSourceRowCellValue(listSourceRow, Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName });

		object DisplayValue(int rowHandle, GridColumn column)
		{
			object value = GetRowCellValue(rowHandle, column);
			if (column == null || value is bool || column.ColumnEdit is RepositoryItemCheckEdit) return value;
			var e = new CustomColumnDisplayTextEventArgs { Column = column, Value = value, ListSourceRowIndex = GetDataSourceRowIndex(rowHandle), DisplayText = column.ColumnEdit?.GetDisplayText(value) is { Length: > 0 } text && column.DisplayFormat.FormatString.Length == 0 ? text : column.DisplayFormat.GetDisplayText(value) };
			CustomColumnDisplayText?.Invoke(this, e);
			return e.DisplayText;
		}

		void FormatCell(DataGridViewCellFormattingEventArgs e)
		{
			int handle = HandleAt(e.RowIndex);
			if (!IsDataRow(handle) || (RowStyle == null && RowCellStyle == null && FormatConditions.Count == 0)) return;
			GridColumn column = VisibleColumnAt(e.ColumnIndex);
			var appearance = new AppearanceObject();
			foreach (StyleFormatCondition condition in FormatConditions)
				if ((condition.ApplyToRow || condition.Column == column) && condition.Matches(GetRowCellValue(handle, condition.Column)))
					condition.Appearance.CopyUsedTo(appearance);
			RowStyle?.Invoke(this, new RowStyleEventArgs(handle, appearance));
			RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(handle, column, GetRowCellValue(handle, column), appearance));
			if (appearance.Options.UseBackColor) e.CellStyle.BackColor = appearance.BackColor;
			if (appearance.Options.UseForeColor) e.CellStyle.ForeColor = appearance.ForeColor;
			if (appearance.Options.UseFont) e.CellStyle.Font = appearance.Font;
		}

		public int RowCount => shownRows.Count;
		public override int DataRowCount => rows.Count;
		public int SelectedRowsCount => Table?.SelectedRows.Count ?? 0;
		public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < rows.Count;
		public bool IsGroupRow(int rowHandle) => GroupOf(rowHandle) != null;
		public int GetDataSourceRowIndex(int rowHandle) => IsDataRow(rowHandle) ? rows[rowHandle] : -1;
		public int ViewRowHandleToDataSourceIndex(int rowHandle) => GetDataSourceRowIndex(rowHandle);
		public int GetRowHandle(int dataSourceIndex) => rows.IndexOf(dataSourceIndex) is var handle && handle >= 0 ? handle : InvalidRowHandle;
		public int GetVisibleRowHandle(int visibleIndex) => HandleAt(visibleIndex);
		public int GetVisibleIndex(int rowHandle) => IndexOfRow(rowHandle);
		int GetRowHandleOf(object row) { int index = list?.IndexOf(row) ?? -1; return index < 0 ? InvalidRowHandle : GetRowHandle(index); }
		public override object GetRow(int rowHandle) => IsDataRow(rowHandle) && rows[rowHandle] < (list?.Count ?? 0) ? list[rows[rowHandle]] : null;
		public void Focus() => GridControl?.Table.Focus();
		public System.Data.DataRow GetDataRow(int rowHandle) => (GetRow(rowHandle) as System.Data.DataRowView)?.Row;
		public object GetFocusedRow() => GetRow(focusedRowHandle);
		public object GetRowCellValue(int rowHandle, GridColumn column) => GetListSourceRowCellValue(GetDataSourceRowIndex(rowHandle), column);
		public object GetRowCellValue(int rowHandle, string fieldName) => GetListSourceRowCellValue(GetDataSourceRowIndex(rowHandle), fieldName);
		public string GetRowCellDisplayText(int rowHandle, GridColumn column) => DisplayValue(rowHandle, column)?.ToString() ?? "";
		public string GetRowCellDisplayText(int rowHandle, string fieldName) => GetRowCellDisplayText(rowHandle, Columns.ColumnByFieldName(fieldName));
		public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(focusedRowHandle, column);
		public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(focusedRowHandle, fieldName);

		public void SetRowCellValue(int rowHandle, GridColumn column, object value)
		{
			int index = GetDataSourceRowIndex(rowHandle);
			if (index < 0 || column == null) return;
			object row = list[index];
			CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
			if (IsUnbound(column))
				CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs { Column = column, ListSourceRowIndex = index, Row = row, IsGetData = false, Value = value });
			else
			{
				PropertyDescriptor property = properties?.Find(column.FieldName ?? "", true);
				if (property == null || property.IsReadOnly) return;
				object converted = value;
				Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
				if (value != null && !target.IsInstanceOfType(value)) try { converted = value is string text && text.Length == 0 && target != typeof(string) ? null : Convert.ChangeType(value, target); } catch (Exception) { rejected = true; return; }
				property.SetValue(row, converted);
			}
			CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
			RowUpdated?.Invoke(this, new RowObjectEventArgs(rowHandle, row));
			if (IndexOfRow(rowHandle) >= 0) Table?.InvalidateRow(IndexOfRow(rowHandle));
		}
		/// <summary>Adds an item to the list for a value entered in the new item row; it becomes the focused row.</summary>
		void AddNewItem(GridColumn column, object value)
		{
			DataGridView table = Table;
			// The cell that the user went on to in the new item row is the same one of the added row.
			int next = HandleAt(table.CurrentCell?.RowIndex ?? -1) == NewItemRowHandle ? table.CurrentCell.ColumnIndex : -1;
			object added;
			// The rows are refilled once, after the item is filled and committed (a cell in edit mode would push its old value).
			dataUpdates++;
			try
			{
				added = ((IBindingList)list).AddNew();
				rows.Add(list.Count - 1);
				InitNewRow?.Invoke(this, new InitNewRowEventArgs(rows.Count - 1));
				SetRowCellValue(rows.Count - 1, column, value);
				(added as IEditableObject)?.EndEdit();
			}
			finally { dataUpdates--; }
			RefreshData();
			FocusedRowHandle = GetRowHandleOf(added);
			if (next >= 0 && IndexOfRow(focusedRowHandle) >= 0) table.CurrentCell = table.Rows[IndexOfRow(focusedRowHandle)].Cells[next];
		}
		public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName), value);
		public void SetFocusedRowCellValue(GridColumn column, object value) => SetRowCellValue(focusedRowHandle, column, value);
		public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(focusedRowHandle, fieldName, value);

		public int FocusedRowHandle
		{
			get => focusedRowHandle;
			set
			{
				DataGridView table = Table;
				if (table != null && groups.Count > 0 && IndexOfRow(value) < 0 && (IsDataRow(value) || IsGroupRow(value))) ExpandTo(value);
				int index = IndexOfRow(value);
				if (table != null && index >= 0 && table.Columns.Count > 0 && (table.CurrentCell == null || table.CurrentCell.RowIndex != index))
				{
					filling = true;
					try { table.CurrentCell = table.Rows[index].Cells[Math.Max(0, table.CurrentCell?.ColumnIndex ?? FirstVisibleCell(table))]; }
					catch (InvalidOperationException) { }
					finally { filling = false; }
				}
				MoveFocus(value);
			}
		}
		static int FirstVisibleCell(DataGridView table) { foreach (DataGridViewColumn column in table.Columns) if (column.Visible) return column.Index; return 0; }
		void MoveFocus(int handle)
		{
			if (handle == focusedRowHandle) return;
			int previous = focusedRowHandle;
			focusedRowHandle = handle;
			if (GridControl?.Initializing == true) return;
			FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, handle));
			SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, handle));
		}
		public GridColumn FocusedColumn
		{
			get => Table?.CurrentCell == null ? null : VisibleColumnAt(Table.CurrentCell.ColumnIndex);
			set
			{
				DataGridView table = Table;
				GridColumn previous = FocusedColumn;
				if (table == null || value == null || !IsDataRow(focusedRowHandle) || IndexOfRow(focusedRowHandle) < 0) return;
				foreach (DataGridViewColumn shown in table.Columns) if (shown.Tag == value) table.CurrentCell = table.Rows[IndexOfRow(focusedRowHandle)].Cells[shown.Index];
				FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(previous, value));
			}
		}

		public int[] GetSelectedRows()
		{
			DataGridView table = Table;
			if (table == null) return new int[0];
			var handles = table.SelectedRows.Cast<DataGridViewRow>().Select(r => HandleAt(r.Index)).Where(IsDataRow).ToList();
			if (handles.Count == 0 && IsDataRow(focusedRowHandle)) handles.Add(focusedRowHandle);
			handles.Sort();
			return handles.ToArray();
		}
		public int GetSelectedDataRowCount() => GetSelectedRows().Length;
		public bool IsRowSelected(int rowHandle) => IndexOfRow(rowHandle) >= 0 && Table != null && Table.Rows[IndexOfRow(rowHandle)].Selected;
		public void SelectRow(int rowHandle) { if (IndexOfRow(rowHandle) >= 0) Table.Rows[IndexOfRow(rowHandle)].Selected = true; }
		public void UnselectRow(int rowHandle) { if (IndexOfRow(rowHandle) >= 0) Table.Rows[IndexOfRow(rowHandle)].Selected = false; }
		public void ClearSelection() => Table?.ClearSelection();
		public void SelectAll() => Table?.SelectAll();
		public void BeginSelection() => filling = true;
		public void EndSelection() { filling = false; SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); }
		public void MakeRowVisible(int rowHandle) { if (IndexOfRow(rowHandle) >= 0) try { Table.FirstDisplayedScrollingRowIndex = IndexOfRow(rowHandle); } catch (InvalidOperationException) { } }
		public int TopRowIndex { get => Table?.FirstDisplayedScrollingRowIndex ?? 0; set { if (value >= 0 && value < shownRows.Count) Table.FirstDisplayedScrollingRowIndex = value; } }
		public void BeginUpdate() => dataUpdates++;
		public void EndUpdate() { if (--dataUpdates <= 0) { dataUpdates = 0; RefreshData(); } }
		public void BeginDataUpdate() => BeginUpdate();
		public void EndDataUpdate() => EndUpdate();
		// While the designer code initialises the view, its rows are not refreshed and no focus events are raised: the
		// form's own code binds the data after it is built.
		public override void BeginInit() => dataUpdates++;
		public override void EndInit() => dataUpdates = Math.Max(0, dataUpdates - 1);
		public void BeginSort() => BeginUpdate();
		public void EndSort() => EndUpdate();
		public override void LayoutChanged() { ColumnsChanged(); Layout?.Invoke(this, EventArgs.Empty); }
		public bool UpdateCurrentRow() { if (IndexOfRow(focusedRowHandle) >= 0) Table?.InvalidateRow(IndexOfRow(focusedRowHandle)); return true; }
		/// <summary>Commits the edited cell's value to the row and leaves the editor open; false when the row refuses the value.</summary>
		public bool PostEditor()
		{
			if (ActiveEditor == null) return true;
			rejected = false;
			return Table.CommitEdit(DataGridViewDataErrorContexts.Commit) && !rejected;
		}
		public void CloseEditor() => Table?.EndEdit();
		public BaseEdit ActiveEditor => Table is { IsCurrentCellInEditMode: true } table ? cellEditor ??= new CellEditor(table) : null;
		public void BestFitColumns() => Table?.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
		internal void BestFitColumn(GridColumn column) { foreach (DataGridViewColumn shown in Table?.Columns ?? new DataGridViewColumnCollection(new DataGridView())) if (shown.Tag == column) Table.AutoResizeColumn(shown.Index); }
		/// <summary>
		/// Gives the column's current width in this stub. DevExpress measures the column's header
		/// and cell contents to find the width that shows them completely.
		/// </summary>
		public int CalcColumnBestWidth(GridColumn column) => column.Width;
		public void DeleteRow(int rowHandle) { int index = GetDataSourceRowIndex(rowHandle); if (index >= 0) { list.RemoveAt(index); RefreshData(); } }
		public int LocateByValue(string fieldName, object value) { for (int i = 0; i < rows.Count; i++) if (Equals(GetRowCellValue(i, fieldName), value)) return i; return InvalidRowHandle; }
		public void PopulateColumns()
		{
			Columns.Clear();
			if (properties == null) return;
			foreach (PropertyDescriptor property in properties) Columns.Add(new GridColumn { FieldName = property.Name, Caption = property.DisplayName, Visible = true });
		}
		public GridViewInfo GetViewInfo() => new GridViewInfo(this);

		public GridHitInfo CalcHitInfo(Point point)
		{
			var info = new GridHitInfo();
			DataGridView table = Table;
			if (table == null) return info;
			DataGridView.HitTestInfo hit = table.HitTest(point.X, point.Y);
			info.RowHandle = hit.Type == DataGridViewHitTestType.Cell ? HandleAt(hit.RowIndex) : InvalidRowHandle;
			info.Column = hit.ColumnIndex >= 0 ? VisibleColumnAt(hit.ColumnIndex) : null;
			info.HitTest = hit.Type == DataGridViewHitTestType.Cell ? GridHitTest.RowCell : hit.Type == DataGridViewHitTestType.ColumnHeader ? GridHitTest.Column : GridHitTest.EmptyRow;
			return info;
		}

		internal void ExportToXlsx(string path)
		{
			using var workbook = new DevExpress.Spreadsheet.Workbook();
			DevExpress.Spreadsheet.Worksheet sheet = workbook.Worksheets[0];
			List<GridColumn> shown = VisibleColumns;
			for (int c = 0; c < shown.Count; c++) sheet.Cells[0, c].Value = shown[c].Caption;
			for (int r = 0; r < rows.Count; r++)
				for (int c = 0; c < shown.Count; c++) sheet.Cells[r + 1, c].Value = GetRowCellDisplayText(r, shown[c]);
			using var stream = System.IO.File.Create(path);
			workbook.SaveDocument(stream, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
		}
	}
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
	public enum GridHitTest { None, RowCell, Column, ColumnPanel, EmptyRow, Row, RowIndicator }

	public class GridHitInfo
	{
		public int RowHandle { get; internal set; } = GridView.InvalidRowHandle;
		public GridColumn Column { get; internal set; }
		public GridHitTest HitTest { get; internal set; }
		/// <summary>
		/// Group rows have negative handles here, so InRow and InDataRow are both false on them. In
		/// DevExpress, InRow is true for group rows too, and only InDataRow excludes them.
		/// </summary>
		public bool InRow => RowHandle >= 0;
		public bool InRowCell => HitTest == GridHitTest.RowCell;
		public bool InDataRow => InRow;
		public bool InColumnPanel => HitTest is GridHitTest.Column or GridHitTest.ColumnPanel;
		public bool IsValid => true;
	}

	public class GridColumnInfoArgs
	{
		internal GridColumnInfoArgs(Rectangle bounds) { Bounds = bounds; }
		public Rectangle Bounds { get; }
	}

	public class GridColumnsInfo
	{
		readonly DataGridView table;
		internal GridColumnsInfo(DataGridView table) { this.table = table; }
		public GridColumnInfoArgs this[GridColumn column]
		{
			get
			{
				DataGridViewColumn shown = table?.Columns.Cast<DataGridViewColumn>().FirstOrDefault(c => c.Tag == column);
				return shown == null ? null : new GridColumnInfoArgs(table.GetColumnDisplayRectangle(shown.Index, false));
			}
		}
	}

	public class GridViewRects
	{
		public Rectangle Rows { get; internal set; }
	}

	/// <summary>The laid-out sizes of a grid view, read from its DataGridView.</summary>
	public class GridViewInfo
	{
		internal GridViewInfo(GridView view) { View = view; }
		public GridView View { get; }
		DataGridView Table => View.GridControl?.Table;
		public AppearanceObject Appearance => View.Appearance.Row;
		public int ColumnRowHeight => Table?.ColumnHeadersHeight ?? 0;
		public int MinRowHeight => Table?.RowTemplate.MinimumHeight ?? 0;
		public GridViewRects ViewRects => new GridViewRects { Rows = Table?.DisplayRectangle ?? Rectangle.Empty };
		public GridColumnsInfo ColumnsInfo => new GridColumnsInfo(Table);
		/// <summary>
		/// The graphics, visibleIndex and level arguments are ignored in this stub. The height is
		/// the shown DataGridView row's preferred height, and a row that is not shown gives 0.
		/// </summary>
		public int CalcRowHeight(Graphics graphics, int rowHandle, int visibleIndex, int level) =>
			Table != null && View.GetVisibleIndex(rowHandle) is var index && index >= 0 ? Table.Rows[index].GetPreferredHeight(index, DataGridViewAutoSizeRowMode.AllCells, true) : 0;
	}
}
