using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using SybeNix.Main.Properties;

namespace SybeNix.Main.Helper.Layout;

/// <summary>
/// A grey hint in the empty area of a grid view while it has no rows.
/// </summary>
internal static class EmptyGridText
{
    public static void Attach(GridView view)
    {
        view.CustomDrawEmptyForeground -= draw;
        view.CustomDrawEmptyForeground += draw;
    }

    private static void draw(object sender, CustomDrawEventArgs e)
    {
        var view = (GridView)sender;
        TextRenderer.DrawText(e.Graphics, Resources.EmptyGridText, view.GridControl.Font, e.Bounds, SystemColors.GrayText,
            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
    }
}
