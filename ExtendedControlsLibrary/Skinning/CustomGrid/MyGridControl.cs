using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace ExtendedControlsLibrary.Skinning.CustomGrid;

public class MyGridControl : GridControl
{
}

public class MyGridView : GridView
{
    private Control _hookedTable;

    public MyGridView()
    {
    }

    public MyGridView(GridControl gridControl) : base(gridControl)
    {
    }

    /// <summary>
    /// The grey text shown in the middle of the grid while it has no rows.
    /// </summary>
    public string EmptyText { get; set; }

    /// <summary>
    /// Hooks the painting of the grid's table once the view sits in a grid.
    /// </summary>
    protected override void OnGridControlChanged()
    {
        base.OnGridControlChanged();
        var table = GridControl?.Controls.OfType<DataGridView>().FirstOrDefault();
        if (table == null || table == _hookedTable) return;
        _hookedTable = table;
        table.Paint += (_, e) =>
        {
            if (DataRowCount == 0 && !string.IsNullOrEmpty(EmptyText))
            {
                TextRenderer.DrawText(e.Graphics, EmptyText, table.Font, table.ClientRectangle, SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
            }
        };
    }
}
