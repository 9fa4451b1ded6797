/*
 * Defines the style gallery command, bound to the ChangeStyle client command, with a localized
 * caption and tooltip. Its image height and width are not fixed values here. They are taken from
 * the RichEditPresetStylesHelper preset-style item sizes, so gallery item dimensions change only
 * through that helper.
 */
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxRichEdit.Internal;

namespace DevExpress.Web.ASPxRichEdit {
    public class RERChangeStyleCommand : RERGalleryBarCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ChangeStyle; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ChangeStyle); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ChangeStyle); } }
        protected override string DefaultAccessKey { get { return "L"; } }
        protected override Unit DefaultImageHeight { get { return RichEditPresetStylesHelper.PresetStyleItemHeight; } }
        protected override Unit DefaultImageWidth { get { return RichEditPresetStylesHelper.PresetStyleItemWidth; } }

        /// <summary>
        /// This is the only constructor, so unlike most commands in this set, it cannot be created
        /// with a RibbonItemSize.
        /// </summary>
        public RERChangeStyleCommand() { }
    }
}
