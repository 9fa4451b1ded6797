using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Data;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper.Grid;

/// <summary>
/// Stores and restores the layout of a grid view (the columns' order, visibility and width; with data
/// settings also their sorting and grouping) under a name in the user's settings, or in a file.
/// One line per column: field name, visible index, width, sort index, sort order, group index.
/// </summary>
public class XtraGridState
{
    private const string KeyPrefix = "XtraGridState.";
    private readonly GridView _view;
    private bool _storeDataSettings;

    public XtraGridState(GridView view)
    {
        _view = view;
    }

    public XtraGridState SetStoreDataSettings(bool storeDataSettings)
    {
        _storeDataSettings = storeDataSettings;
        return this;
    }

    public void PersistsState(string name) => PersistanceHelper.SaveValue(KeyPrefix + name, saveToString());

    public void RestoreState(string name) => restoreFromString(PersistanceHelper.RestoreValue(KeyPrefix + name) as string);

    /// <summary>Forgets the stored layout, so that the grid shows its own again when next filled.</summary>
    public void ResetState(string name) => PersistanceHelper.SaveValue(KeyPrefix + name, null);

    public void PersistsStateToFile(string filePath) => File.WriteAllText(filePath, saveToString(), Encoding.UTF8);

    public void RestoreStateFromFile(string filePath) => restoreFromString(File.ReadAllText(filePath, Encoding.UTF8));

    private string saveToString()
    {
        var sb = new StringBuilder();
        foreach (GridColumn column in _view.Columns)
        {
            sb.Append(string.Join("\t",
                column.FieldName,
                column.VisibleIndex.ToString(CultureInfo.InvariantCulture),
                column.Width.ToString(CultureInfo.InvariantCulture),
                column.SortIndex.ToString(CultureInfo.InvariantCulture),
                ((int)column.SortOrder).ToString(CultureInfo.InvariantCulture),
                column.GroupIndex.ToString(CultureInfo.InvariantCulture))).Append('\n');
        }
        return sb.ToString();
    }

    private void restoreFromString(string state)
    {
        if (string.IsNullOrEmpty(state))
        {
            return;
        }

        var entries = new List<(GridColumn column, int[] values)>();
        foreach (string line in state.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = line.TrimEnd('\r').Split('\t');
            GridColumn column = parts.Length == 6 ? _view.Columns.ColumnByFieldName(parts[0]) : null;
            if (column != null)
            {
                entries.Add((column, parts.Skip(1).Select(p => int.Parse(p, CultureInfo.InvariantCulture)).ToArray()));
            }
        }

        _view.BeginUpdate();
        try
        {
            // Visible columns are placed in their stored order; hidden ones get -1.
            foreach (var (column, values) in entries.OrderBy(e => e.values[0] < 0 ? int.MaxValue : e.values[0]))
            {
                column.VisibleIndex = values[0];
                column.Width = values[1];
                if (_storeDataSettings)
                {
                    column.SortOrder = (ColumnSortOrder)values[3];
                    column.SortIndex = values[2];
                    column.GroupIndex = values[4];
                }
            }
        }
        finally
        {
            _view.EndUpdate();
        }
    }
}
