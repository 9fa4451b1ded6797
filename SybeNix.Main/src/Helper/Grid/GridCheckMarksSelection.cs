using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace SybeNix.Main.Helper.Grid;

/// <summary>Raised when rows were checked or unchecked.</summary>
public class CheckMarkSelectionChangedEventArgs : EventArgs
{
    /// <summary>The row objects this change unchecked.</summary>
    public List<object> RemovedRows { get; } = new();
}

/// <summary>
/// A check-mark column at a grid view: the checked rows are the selection, kept by their row objects,
/// so that they stay checked when the grid is sorted or filtered anew. Clicking a check mark toggles
/// its row; with <see cref="WantClearSelectionOnClick"/> a click elsewhere in a row checks that row only.
/// </summary>
public class GridCheckMarksSelection
{
    private readonly List<object> _selection = new();
    private GridView _view;

    public event EventHandler<CheckMarkSelectionChangedEventArgs> SelectionChanged;

    public GridColumn CheckMarkColumn { get; private set; }

    public bool WantClearSelectionOnClick { get; set; }

    public int SelectedCount => _selection.Count;

    /// <summary>The grid view that carries the check marks; setting it attaches to it.</summary>
    public GridView View
    {
        get => _view;
        set { if (value == null) Detach(); else Attach(value); }
    }

    public void Attach(GridView view)
    {
        Detach();
        _view = view;
        CheckMarkColumn = view.Columns.AddVisible("CheckMarkSelection", " ");
        CheckMarkColumn.UnboundType = UnboundColumnType.Boolean;
        view.CustomUnboundColumnData += view_CustomUnboundColumnData;
        view.RowClick += view_RowClick;
    }

    public void Detach()
    {
        if (_view == null) return;
        _view.CustomUnboundColumnData -= view_CustomUnboundColumnData;
        _view.RowClick -= view_RowClick;
        _view.Columns.Remove(CheckMarkColumn);
        CheckMarkColumn = null;
        _view = null;
    }

    public object[] GetSelectedRows() => _selection.ToArray();

    public object GetSelectedRow(int index) => _selection[index];

    public bool IsRowSelected(int rowHandle, GridView view) => view.GetRow(rowHandle) is { } row && _selection.Contains(row);

    public void SelectRow(int rowHandle, bool select, GridView view)
    {
        if (view.GetRow(rowHandle) is { } row && SetSelected(row, select)) Changed(view);
    }

    /// <summary>Checks the given row objects besides the checked ones.</summary>
    public void AddRange(GridView view, object[] rows)
    {
        if (rows.Aggregate(false, (changed, row) => SetSelected(row, true) | changed)) Changed(view);
    }

    public void SelectAll(GridView view)
    {
        _removed.AddRange(_selection);
        _selection.Clear();
        for (var rowHandle = 0; rowHandle < view.DataRowCount; rowHandle++) _selection.Add(view.GetRow(rowHandle));
        Changed(view);
    }

    public void ClearSelection(GridView view)
    {
        _removed.AddRange(_selection);
        _selection.Clear();
        Changed(view);
    }

    private bool SetSelected(object row, bool select)
    {
        if (row == null || _selection.Contains(row) == select) return false;
        if (select) _selection.Add(row);
        else
        {
            _selection.Remove(row);
            _removed.Add(row);
        }
        return true;
    }

    // The rows unchecked since the last event, less those checked again since.
    private readonly List<object> _removed = new();

    private CheckMarkSelectionChangedEventArgs TakeChange()
    {
        var args = new CheckMarkSelectionChangedEventArgs();
        args.RemovedRows.AddRange(_removed.Where(row => !_selection.Contains(row)).Distinct());
        _removed.Clear();
        return args;
    }

    private void Changed(GridView view)
    {
        view?.RefreshData();
        SelectionChanged?.Invoke(this, TakeChange());
    }

    private void view_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
    {
        if (e.Column != CheckMarkColumn) return;
        if (e.IsGetData) e.Value = _selection.Contains(e.Row);
        else if (SetSelected(e.Row, e.Value is true)) SelectionChanged?.Invoke(this, TakeChange());
    }

    private void view_RowClick(object sender, RowClickEventArgs e)
    {
        if (e.RowHandle < 0) return;
        if (_view.CalcHitInfo(e.Location).Column == CheckMarkColumn)
        {
            SelectRow(e.RowHandle, !IsRowSelected(e.RowHandle, _view), _view);
        }
        else if (WantClearSelectionOnClick)
        {
            _removed.AddRange(_selection);
            _selection.Clear();
            SelectRow(e.RowHandle, true, _view);
        }
    }
}
