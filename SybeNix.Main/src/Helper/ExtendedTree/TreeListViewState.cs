using System;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Ralvenor.VoyagerLibrary.Core.Tools.Storage;

namespace SybeNix.Main.Helper.ExtendedTree;

/// <summary>
/// Stores and restores the column layout of a tree list (each column's order, visibility and width)
/// under a name in the user's settings. One line per column: field name, visible index, width.
/// </summary>
public class TreeListViewState
{
    private const string KeyPrefix = "TreeListViewState.";
    private readonly TreeList _treeList;

    public TreeListViewState(TreeList treeList)
    {
        _treeList = treeList;
    }

    public void PersistsState(string name)
    {
        var sb = new StringBuilder();
        foreach (TreeListColumn column in _treeList.Columns)
        {
            sb.Append(string.Join("\t", column.FieldName,
                column.VisibleIndex.ToString(CultureInfo.InvariantCulture),
                column.Width.ToString(CultureInfo.InvariantCulture))).Append('\n');
        }
        PersistanceHelper.SaveValue(KeyPrefix + name, sb.ToString());
    }

    /// <summary>Leaves the layout as it is when nothing was stored under the name.</summary>
    public void RestoreState(string name)
    {
        if (PersistanceHelper.RestoreValue(KeyPrefix + name) is not string state) return;
        var entries = state.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(line => line.TrimEnd('\r').Split('\t'))
            .Where(parts => parts.Length == 3 && _treeList.Columns.ColumnByFieldName(parts[0]) != null)
            .Select(parts => (column: _treeList.Columns.ColumnByFieldName(parts[0]), visibleIndex: int.Parse(parts[1], CultureInfo.InvariantCulture), width: int.Parse(parts[2], CultureInfo.InvariantCulture)));
        // Visible columns are placed in their stored order; hidden ones get -1.
        foreach (var (column, visibleIndex, width) in entries.OrderBy(e => e.visibleIndex < 0 ? int.MaxValue : e.visibleIndex))
        {
            column.VisibleIndex = visibleIndex;
            column.Width = width;
        }
    }
}
