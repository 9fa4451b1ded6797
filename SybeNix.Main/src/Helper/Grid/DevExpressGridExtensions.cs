using DevExpress.XtraGrid.Views.Grid;

namespace SybeNix.Main.Helper.Grid;

/// <summary>Grid view helpers called in their static form.</summary>
public static class DevExpressGridExtensions
{
    /// <summary>The selected rows that are data rows (no group rows).</summary>
    public static int GetSelectedDataRowCount(this GridView view) => view.GetSelectedDataRowCount();
}
