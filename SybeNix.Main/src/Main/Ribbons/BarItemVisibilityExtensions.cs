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

    public static bool IsVisible(this BarItem item)
    {
        return item.Visibility is BarItemVisibility.Always or BarItemVisibility.OnlyInRuntime;
    }

    /// <summary>Items that a menu did not create (left null) are skipped.</summary>
    public static void SetEnable(this BarItem item, bool enable)
    {
        if (item != null)
        {
            item.Enabled = enable;
        }
    }

    public static void SetVisibleIfAlreadyVisible(this BarItem item, bool visible)
    {
        if (!visible)
        {
            item.Visibility = BarItemVisibility.Never;
        }
    }
}
