// Stand-in for the vendor's grid view (DevExpress.Web.ASPxGridView): data columns and template columns over the bound
// rows, sorting by a header click, focused row, custom callbacks, and the layout (column order, sort) as a string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// Implements a grid control that collects rows from DataSource, or from the data source
    /// control named by DataSourceID, and turns a DataTable into its DefaultView. It sorts the rows
    /// by one column and builds a template container for each cell of a column that has a
    /// DataItemTemplate. It renders the rows as an HTML table, with hidden inputs that carry the
    /// focused row and the layout string. Callbacks, postbacks and view state read that layout back
    /// with LoadClientLayout, so sort order and column visibility persist between requests.
    /// Selection holds visible row indices posted from the check boxes of a leading command column.
    /// </summary>
    public enum ColumnSortOrder { None, Ascending, Descending }

    public enum GridViewRowType { Data, Group, Header, Footer, Filter, EmptyDataRow, Detail, Preview, InlineEdit, EditForm }

    public class GridViewColumn
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public int VisibleIndex { get; set; }
        public bool Visible { get; set; } = true;
        public Unit Width { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
        public int SortIndex { get; set; } = -1;

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }

        internal virtual string Key => Name ?? Caption;
    }

    public enum AutoFilterCondition { Default, BeginsWith, EndsWith, Contains, DoesNotContain, Equals, Less, LessOrEqual, Greater, GreaterOrEqual, NotEqual, Like }

    public class GridViewDataColumnSettings
    {
        public AutoFilterCondition AutoFilterCondition { get; set; }
        public DevExpress.Utils.DefaultBoolean AllowSort { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public GridViewDataColumnSettings Settings { get; } = new GridViewDataColumnSettings();
        public string FieldName { get; set; }
        public bool ReadOnly { get; set; }
        internal override string Key => Name ?? FieldName ?? Caption;
    }

    public class GridViewDataTextColumn : GridViewDataColumn { }
    public class GridViewDataDateColumn : GridViewDataColumn { }
    public class GridViewDataCheckColumn : GridViewDataColumn { }
    public class GridViewDataHyperLinkColumn : GridViewDataColumn { }
    public class GridViewCommandColumn : GridViewColumn { }

    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string name] => this.FirstOrDefault(c => c.Key == name || (c as GridViewDataColumn)?.FieldName == name);

        public bool Contains(string name) => this[name] != null;
    }

    public class GridViewDataItemTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        internal GridViewDataItemTemplateContainer(object dataItem, int visibleIndex, GridViewColumn column)
        {
            DataItem = dataItem;
            VisibleIndex = visibleIndex;
            Column = column;
        }

        public object DataItem { get; }
        public int VisibleIndex { get; }
        public GridViewColumn Column { get; }
        public object KeyValue { get; internal set; }
        public int ItemIndex => VisibleIndex;
        int IDataItemContainer.DataItemIndex => VisibleIndex;
        int IDataItemContainer.DisplayIndex => VisibleIndex;

        public object Eval(string field) => DataBinder.Eval(DataItem, field);
    }

    public class ASPxGridViewSettings
    {
        public bool ShowFilterRow { get; set; }
        public bool ShowFilterRowMenu { get; set; }
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowGroupPanel { get; set; }
        public bool ShowFooter { get; set; }
        public string VerticalScrollBarMode { get; set; }
    }

    public class ASPxGridViewBehaviorSettings
    {
        public bool AllowDragDrop { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowFocusedRow { get; set; }
        public bool AllowSelectByRowClick { get; set; }
    }

    public class ASPxGridViewPagerSettings
    {
        public int PageSize { get; set; } = 10;
        public string Mode { get; set; }
    }

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        private readonly ASPxGridView _grid;

        internal ASPxGridViewTableRowEventArgs(ASPxGridView grid, GridViewRowType rowType, int visibleIndex, HtmlTableRow row)
        {
            _grid = grid;
            RowType = rowType;
            VisibleIndex = visibleIndex;
            Row = row;
        }

        public GridViewRowType RowType { get; }
        public int VisibleIndex { get; }
        public HtmlTableRow Row { get; }
        public object KeyValue => _grid.GetRowKey(VisibleIndex);

        public object GetValue(string fieldName) => _grid.GetRowValues(VisibleIndex, fieldName);
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) => Parameters = parameters;
        public string Parameters { get; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public class ASPxGridViewAfterPerformCallbackEventArgs : EventArgs
    {
        public ASPxGridViewAfterPerformCallbackEventArgs(string callbackName, string[] args)
        {
            CallbackName = callbackName;
            Args = args;
        }

        public string CallbackName { get; }
        public string[] Args { get; }
    }

    public delegate void ASPxGridViewAfterPerformCallbackEventHandler(object sender, ASPxGridViewAfterPerformCallbackEventArgs e);

    /// <summary>
    /// A table of the bound rows. Callbacks from the client object: "SORT|column", "FOCUS|index",
    /// "CUSTOMCALLBACK|parameters"; each answers with the table rendered again. The layout is posted back in a hidden
    /// field that each answer renders anew, so the next callback starts from the layout of the last one.
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : ASPxCallbackControl, IPostBackDataHandler
    {
        private readonly List<object> _rows = new List<object>();
        private readonly Dictionary<(int, GridViewColumn), GridViewDataItemTemplateContainer> _cells = new Dictionary<(int, GridViewColumn), GridViewDataItemTemplateContainer>();
        private bool _rowsBuilt;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        public ASPxGridViewSettings Settings { get; } = new ASPxGridViewSettings();
        public ASPxGridViewBehaviorSettings SettingsBehavior { get; } = new ASPxGridViewBehaviorSettings();
        public ASPxGridViewPagerSettings SettingsPager { get; } = new ASPxGridViewPagerSettings();

        public object DataSource { get; set; }
        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }
        /// <summary>
        /// Defaults to false here, while DevExpress defaults it to true; this stub also generates
        /// columns only when the source is a DataTable or DataView and no columns exist.
        /// </summary>
        public bool AutoGenerateColumns { get; set; }
        public bool EnableRowsCache { get; set; }

        public int FocusedRowIndex
        {
            get => (int?)ViewState[nameof(FocusedRowIndex)] ?? -1;
            set => ViewState[nameof(FocusedRowIndex)] = value;
        }

        public int VisibleRowCount
        {
            get
            {
                ensureRows();
                return _rows.Count;
            }
        }

        /// <summary>The rows whose keys were selected (posted with the form).</summary>
        public GridViewSelection Selection => new GridViewSelection(this);

        internal HashSet<int> SelectedRows { get; private set; } = new HashSet<int>();

        /// <summary>Kept for the layout; the stand-in does not filter rows.</summary>
        public string FilterExpression { get; set; }

        /// <summary>
        /// Does nothing in this stub, while DevExpress suspends grid updates until EndUpdate; here
        /// EndUpdate only makes the next access rebuild the rows.
        /// </summary>
        public void BeginUpdate() { }

        public void EndUpdate() => _rowsBuilt = false;

        public List<object> GetSelectedFieldValues(params string[] fieldNames)
            => SelectedRows.OrderBy(i => i).Select(i => GetRowValues(i, fieldNames)).ToList();

        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event ASPxGridViewAfterPerformCallbackEventHandler AfterPerformCallback;
        public event EventHandler DataBound;
        public event EventHandler FocusedRowChanged;

        protected override string ClientType => "GridView";

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            _rowsBuilt = false;
            ensureRows();
            DataBound?.Invoke(this, EventArgs.Empty);
        }

        private void ensureRows()
        {
            if (_rowsBuilt)
                return;
            _rowsBuilt = true;
            _rows.Clear();
            _cells.Clear();
            Controls.Clear();
            object source = DataSource;
            if (source == null && !string.IsNullOrEmpty(DataSourceID) && NamingContainer?.FindControl(DataSourceID) is IDataSource dataSource)
                dataSource.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, data => source = data);
            if (source is DataTable table)
                source = table.DefaultView;
            if (source is IEnumerable rows)
                _rows.AddRange(rows.Cast<object>());
            // Only the first data column with a sort order is used, and SortIndex is ignored,
            // unlike DevExpress, which sorts by several columns in SortIndex order.
            var sort = Columns.OfType<GridViewDataColumn>().FirstOrDefault(c => c.SortOrder != ColumnSortOrder.None);
            if (sort != null)
            {
                var sorted = _rows.OrderBy(r => DataBinder.Eval(r, sort.FieldName) as IComparable, Comparer<IComparable>.Default).ToList();
                if (sort.SortOrder == ColumnSortOrder.Descending)
                    sorted.Reverse();
                _rows.Clear();
                _rows.AddRange(sorted);
            }

            if (AutoGenerateColumns && Columns.Count == 0 && source is DataView view)
            {
                foreach (DataColumn column in view.Table.Columns)
                    Columns.Add(new GridViewDataTextColumn { FieldName = column.ColumnName, Caption = column.Caption });
            }

            for (var i = 0; i < _rows.Count; i++)
            {
                foreach (var column in Columns.Where(c => c.DataItemTemplate != null))
                {
                    var container = new GridViewDataItemTemplateContainer(_rows[i], i, column) { KeyValue = GetRowKey(i) };
                    column.DataItemTemplate.InstantiateIn(container);
                    Controls.Add(container);
                    container.DataBind();
                    _cells[(i, column)] = container;
                }
            }
        }

        public object GetRowKey(int visibleIndex) => string.IsNullOrEmpty(KeyFieldName) ? null : GetRowValues(visibleIndex, KeyFieldName);

        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            ensureRows();
            if (visibleIndex < 0 || visibleIndex >= _rows.Count)
                return null;
            var values = fieldNames.Select(f => DataBinder.Eval(_rows[visibleIndex], f)).ToArray();
            return values.Length == 1 ? values[0] : values;
        }

        public object GetRow(int visibleIndex)
        {
            ensureRows();
            return visibleIndex >= 0 && visibleIndex < _rows.Count ? _rows[visibleIndex] : null;
        }

        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            ensureRows();
            return column != null && _cells.TryGetValue((visibleIndex, column), out var container) ? container.FindControl(id) : null;
        }

        /// <summary>Column order, visibility and sort as "key:visibleIndex:visible:sort;…".</summary>
        public string SaveClientLayout()
            => string.Join(";", Columns.Select(c => string.Join(":", c.Key, c.VisibleIndex.ToString(CultureInfo.InvariantCulture), c.Visible ? "1" : "0", ((int)c.SortOrder).ToString(CultureInfo.InvariantCulture))));

        public void LoadClientLayout(string layout)
        {
            foreach (var part in (layout ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = part.Split(':');
                var column = fields.Length == 4 ? Columns.FirstOrDefault(c => c.Key == fields[0]) : null;
                if (column == null)
                    continue;
                column.VisibleIndex = int.Parse(fields[1], CultureInfo.InvariantCulture);
                column.Visible = fields[2] == "1";
                column.SortOrder = (ColumnSortOrder)int.Parse(fields[3], CultureInfo.InvariantCulture);
            }
        }

        protected override object SaveViewState() => new Pair(base.SaveViewState(), SaveClientLayout());

        protected override void LoadViewState(object savedState)
        {
            var pair = (Pair)savedState;
            base.LoadViewState(pair.First);
            LoadClientLayout((string)pair.Second);
        }

        protected override object HandleCallback(string argument)
        {
            var index = argument.IndexOf('|');
            var name = index < 0 ? argument : argument.Substring(0, index);
            var value = index < 0 ? string.Empty : argument.Substring(index + 1);
            switch (name)
            {
                // Sorts whatever AllowSort says in SettingsBehavior or in a column's Settings,
                // while DevExpress does not sort by a click when those settings forbid it.
                case "SORT":
                    var column = Columns[value];
                    foreach (var other in Columns.Where(c => c != column))
                        other.SortOrder = ColumnSortOrder.None;
                    if (column != null)
                        column.SortOrder = column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                    _rowsBuilt = false;
                    break;
                case "COLUMNMOVE":
                    // A column moved between the grid and its customization window: shown or hidden.
                    var moved = Columns[value];
                    if (moved != null)
                        moved.Visible = !moved.Visible;
                    break;
                case "FOCUS":
                    FocusedRowIndex = int.Parse(value, CultureInfo.InvariantCulture);
                    FocusedRowChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case "CUSTOMCALLBACK":
                    CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs(value));
                    break;
            }

            AfterPerformCallback?.Invoke(this, new ASPxGridViewAfterPerformCallbackEventArgs(name, new[] { value }));
            return RenderToString(RenderContents);
        }

        protected override void AddClientProperties(IDictionary<string, object> properties)
        {
            properties["focusedRow"] = FocusedRowIndex;
            properties["state"] = ClientID + "_F";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page?.RegisterRequiresPostBack(this);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (int.TryParse(postCollection[postDataKey + "$F"], out var focused))
                FocusedRowIndex = focused;
            if (postCollection[postDataKey + "$L"] is string layout)
                LoadClientLayout(layout);
            var selected = postCollection.GetValues(postDataKey + "$S");
            if (selected != null)
                SelectedRows = new HashSet<int>(selected.Select(v => int.TryParse(v, out var row) ? row : -1).Where(row => row >= 0));
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            ensureRows();
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_F");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$F");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, FocusedRowIndex.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID + "$L");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SaveClientLayout());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            var columns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var table = new HtmlTable { CellPadding = 2, CellSpacing = 0 };
            table.Attributes["class"] = "dx-grid";
            if (Settings.ShowColumnHeaders)
            {
                var header = new HtmlTableRow();
                foreach (var column in columns)
                {
                    var cell = new HtmlTableCell("th") { InnerText = column.Caption ?? (column as GridViewDataColumn)?.FieldName ?? string.Empty };
                    cell.Attributes["data-sort"] = column.Key;
                    header.Cells.Add(cell);
                }

                table.Rows.Add(header);
            }

            if (_rows.Count == 0)
            {
                var empty = new HtmlTableRow();
                empty.Cells.Add(new HtmlTableCell { ColSpan = Math.Max(1, columns.Count), InnerText = "No data to display" });
                table.Rows.Add(empty);
            }

            // Every row is rendered, and SettingsPager is never read, while DevExpress shows
            // PageSize rows per page.
            for (var i = 0; i < _rows.Count; i++)
            {
                var row = new HtmlTableRow();
                row.Attributes["data-index"] = i.ToString(CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(KeyFieldName))
                    row.Attributes["data-key"] = Convert.ToString(GetRowKey(i), CultureInfo.InvariantCulture);
                if (i == FocusedRowIndex)
                    row.Attributes["class"] = "dx-focused";
                foreach (var column in columns)
                    row.Cells.Add(new HtmlTableCell());
                if (columns.FirstOrDefault() is GridViewCommandColumn)
                    row.Cells[0].InnerHtml = "<input type=\"checkbox\" name=\"" + UniqueID + "$S\" value=\"" + i + "\"" + (SelectedRows.Contains(i) ? " checked=\"checked\"" : string.Empty) + " />";
                HtmlRowPrepared?.Invoke(this, new ASPxGridViewTableRowEventArgs(this, GridViewRowType.Data, i, row));
                for (var c = 0; c < columns.Count; c++)
                {
                    if (_cells.TryGetValue((i, columns[c]), out var container))
                        row.Cells[c].InnerHtml = RenderToString(container.RenderControl);
                    else if (columns[c] is GridViewDataColumn data && !string.IsNullOrEmpty(data.FieldName))
                        row.Cells[c].InnerText = Convert.ToString(DataBinder.Eval(_rows[i], data.FieldName), CultureInfo.CurrentCulture);
                }

                table.Rows.Add(row);
            }

            table.RenderControl(writer);

            // The customization window: each column with a check box that shows or hides it.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dx-grid-customization");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            foreach (var column in Columns.Where(c => !string.IsNullOrEmpty(c.Key)))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "checkbox");
                writer.AddAttribute("data-column", column.Key);
                if (column.Visible)
                    writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.WriteEncodedText(string.IsNullOrEmpty(column.Caption) ? column.Key : column.Caption);
                writer.RenderEndTag();
            }

            writer.RenderEndTag();
        }
    }

    public class GridViewSelection
    {
        private readonly ASPxGridView _grid;

        internal GridViewSelection(ASPxGridView grid) => _grid = grid;

        public void SelectAll()
        {
            for (var i = 0; i < _grid.VisibleRowCount; i++)
                _grid.SelectedRows.Add(i);
        }

        public void UnselectAll() => _grid.SelectedRows.Clear();

        public int Count => _grid.SelectedRows.Count;
    }

    /// <summary>A combo box whose drop-down is a grid view; the value is the focused row's key.</summary>
    public class ASPxGridLookup : ASPxComboBox
    {
        public ASPxGridView GridView { get; } = new ASPxGridView();

        public string KeyFieldName { get => GridView.KeyFieldName; set => GridView.KeyFieldName = value; }
    }
}
