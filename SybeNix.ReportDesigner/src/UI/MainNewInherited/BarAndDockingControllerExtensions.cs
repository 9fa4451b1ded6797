/*
 * Extension method that gives any BarAndDockingController the same font setup as
 * MyMainFormBarAndDockingController.Apply. It assigns the skin helper's standard font to the
 * ribbon item, page header and group caption appearances, to the bar, item, main menu and submenu
 * appearances, and to the backstage button. Calling it leaves the paint style untouched, so it
 * works for controllers that keep their default style.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;
using ExtendedControlsLibrary.Skinning;

namespace SybeNix.ReportDesigner.UI.MainNewInherited
{
    public static class BarAndDockingControllerExtensions
    {
        /// <summary>
        /// The font is read from the skin helper once per assignment, so calling this again after
        /// the helper's standard font changes reapplies the new value everywhere listed.
        /// </summary>
        public static void Apply(this BarAndDockingController c)
        {
            c.AppearancesRibbon.Item.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesRibbon.PageHeader.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesRibbon.PageGroupCaption.Font = GarravioSkinHelper.StandardFont;

            c.AppearancesBar.Bar.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.ItemsFont = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.MainMenu.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.SubMenu.Menu.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.SubMenu.MenuBar.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.SubMenu.MenuCaption.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.SubMenu.SideStrip.Font = GarravioSkinHelper.StandardFont;
            c.AppearancesBar.SubMenu.SideStripNonRecent.Font = GarravioSkinHelper.StandardFont;

            c.AppearancesBackstageView.Button.Font = GarravioSkinHelper.StandardFont;
        }
    }
}
