using DevExpress.XtraBars;

namespace SybeNix.Main;

/// <summary>
/// Shows and hides ribbon and menu items by the user's rights. SetVisibleIfAlreadyVisible only
/// ever hides: an item that the GUI settings of the project hid stays hidden.
/// </summary>
public static class BarItemVisibilityExtensions
{
    public static void SetVisible(this BarItem item, bool visible)
    {
        item.Visibility = visible ? BarItemVisibility.Always : BarItemVisibility.Never;
    }

    public static void SetVisibleIfAlreadyVisible(this BarItem item, bool visible)
    {
        if (!visible)
        {
            item.Visibility = BarItemVisibility.Never;
        }
    }
}
