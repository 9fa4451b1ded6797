using System.ComponentModel;
using DevExpress.XtraBars;

namespace SybeNix.Main.Main.Ribbons.Helper;

/// <summary>
/// The main window's bar and docking controller: it uses the "ASkin" paint style, and Apply sets
/// the given font on ribbon, bar, menu and backstage text, so they follow the window's font.
/// </summary>
public class MyMainFormBarAndDockingController : BarAndDockingController
{
    public MyMainFormBarAndDockingController(IContainer container)
        : base(container)
    {
        PaintStyleName = "ASkin";
    }

    public MyMainFormBarAndDockingController()
    {
        PaintStyleName = "ASkin";
    }

    public void Apply(Font font)
    {
        AppearancesRibbon.Item.Font = font;
        AppearancesRibbon.PageHeader.Font = font;
        AppearancesRibbon.PageGroupCaption.Font = font;

        AppearancesBar.Bar.Font = font;
        AppearancesBar.ItemsFont = font;
        AppearancesBar.MainMenu.Font = font;
        AppearancesBar.SubMenu.Menu.Font = font;
        AppearancesBar.SubMenu.MenuBar.Font = font;
        AppearancesBar.SubMenu.MenuCaption.Font = font;
        AppearancesBar.SubMenu.SideStrip.Font = font;
        AppearancesBar.SubMenu.SideStripNonRecent.Font = font;

        AppearancesBackstageView.Button.Font = font;
    }
}
