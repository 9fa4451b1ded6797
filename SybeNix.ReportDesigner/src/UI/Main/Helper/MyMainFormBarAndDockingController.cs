/*
 * Adds a bar-and-docking controller that installs and selects a custom skin paint style, plus two
 * link painters that draw menu shortcut text in silver. The controller's constructors add the
 * paint style to the controller's own collection. The style then hands its button and check-item
 * painters to the bar system. Apply is separate from construction: it pushes one standard font
 * onto ribbon, bar, menu and backstage appearances, and it has effect only when a caller invokes
 * it.
 */
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.ViewInfo;
using ExtendedControlsLibrary.Skinning;

namespace SybeNix.ReportDesigner.UI.Main.Helper
{
    public class MyMainFormBarAndDockingController : BarAndDockingController
    {
        public MyMainFormBarAndDockingController(IContainer container)
            : base(container)
        {
            addPainter();
        }

        public MyMainFormBarAndDockingController()
        {
            addPainter();
        }

        /// <summary>
        /// Both constructors run this, so every instance starts on the custom style; the assigned
        /// name must equal the Name returned by MyMainFormSkinBarManagerPaintStyle, because the
        /// controller selects a style by that string.
        /// </summary>
        private void addPainter()
        {
            this.PaintStyles.Add(new MyMainFormSkinBarManagerPaintStyle(PaintStyles));
            PaintStyleName = "ASkin";
        }

        /// <summary>
        /// Each listed appearance gets the same font object; appearances not named here keep
        /// whatever font they had.
        /// </summary>
        public void Apply()
        {
            AppearancesRibbon.Item.Font = GarravioSkinHelper.StandardFont;
            AppearancesRibbon.PageHeader.Font = GarravioSkinHelper.StandardFont;
            AppearancesRibbon.PageGroupCaption.Font = GarravioSkinHelper.StandardFont;

            AppearancesBar.Bar.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.ItemsFont = GarravioSkinHelper.StandardFont;
            AppearancesBar.MainMenu.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.SubMenu.Menu.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.SubMenu.MenuBar.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.SubMenu.MenuCaption.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.SubMenu.SideStrip.Font = GarravioSkinHelper.StandardFont;
            AppearancesBar.SubMenu.SideStripNonRecent.Font = GarravioSkinHelper.StandardFont;

            AppearancesBackstageView.Button.Font = GarravioSkinHelper.StandardFont;
        }
    }

    public class MyMainFormBarBaseButtonOffice2003LinkPainter : BarBaseButtonOffice2003LinkPainter
    {
        public MyMainFormBarBaseButtonOffice2003LinkPainter(BarManagerPaintStyle paintStyle)
            : base(paintStyle)
        {
        }

        /// <summary>
        /// Replaces the default shortcut drawing for check-item links registered by the custom
        /// paint style, drawing the shortcut text with a silver brush from the current skin.
        /// </summary>
        protected override void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state)
        {
            if (!e.LinkInfo.IsDrawPart(BarLinkParts.Shortcut))
            {
                return;
            }

            // Draws nothing when the glyph rectangle reaches into the shortcut rectangle, e.g.
            // glyph right edge 40 and shortcut left edge 32, so the text never overlaps the icon.
            if (e.LinkInfo.Rects[BarLinkParts.Glyph].Right > e.LinkInfo.Rects[BarLinkParts.Shortcut].Left)
            {
                return;
            }

            var brush = GarravioSkinHelper.GetCurrentSkin().GetUntranslatedBrush(System.Drawing.Color.Silver);

            PaintHelper.DrawString(e.Cache, e.LinkInfo.ShortCutDisplayText, e.LinkInfo.Font, brush,
                e.LinkInfo.Rects[BarLinkParts.Shortcut], DrawParameters.ShortCutStringFormat, false);
        }
    }

    public class MyMainFormBarButtonLinkPainter : BarButtonOffice2003LinkPainter
    {
        public MyMainFormBarButtonLinkPainter(BarManagerPaintStyle paintStyle)
            : base(paintStyle)
        {
        }

        /// <summary>
        /// Same shortcut drawing as the check-item painter above, applied to ordinary button links
        /// through CreateButtonItemLinkPainter.
        /// </summary>
        protected override void DrawLinkShortcut(BarLinkPaintArgs e, BarLinkState state)
        {
            if (!e.LinkInfo.IsDrawPart(BarLinkParts.Shortcut)) return;

            if (e.LinkInfo.Rects[BarLinkParts.Glyph].Right > e.LinkInfo.Rects[BarLinkParts.Shortcut].Left) return;

            var brush = GarravioSkinHelper.GetCurrentSkin().GetUntranslatedBrush(System.Drawing.Color.Silver);

            PaintHelper.DrawString(e.Cache, e.LinkInfo.ShortCutDisplayText, e.LinkInfo.Font, brush,
                e.LinkInfo.Rects[BarLinkParts.Shortcut], DrawParameters.ShortCutStringFormat, false);
        }
    }

    public class MyMainFormSkinBarManagerPaintStyle : SkinBarManagerPaintStyle
    {
        public MyMainFormSkinBarManagerPaintStyle(DevExpress.XtraBars.Styles.BarManagerPaintStyleCollection collection) : base(collection)
        {
        }

        public override string Name
        {
            get { return "ASkin"; }
        }

        public override BarButtonLinkPainter CreateButtonItemLinkPainter()
        {
            return new MyMainFormBarButtonLinkPainter(this);
        }

        /// <summary>
        /// Lets the base class register all item kinds first, then swaps only the BarCheckItem
        /// entry for one that uses the custom shortcut painter.
        /// </summary>
        protected override void RegisterItemInfo()
        {
            base.RegisterItemInfo();
            // Removing before adding leaves the collection with just the replacement entry under
            // the "BarCheckItem" key.
            ItemInfoCollection.Remove(ItemInfoCollection["BarCheckItem"]);
            ItemInfoCollection.Add(new BarItemInfo("BarCheckItem", "Check", 9, typeof(BarCheckItem), typeof(BarCheckItemLink), typeof(BarBaseButtonLinkViewInfo),
                new MyMainFormBarBaseButtonOffice2003LinkPainter(this), true, true));
        }
    }
}
