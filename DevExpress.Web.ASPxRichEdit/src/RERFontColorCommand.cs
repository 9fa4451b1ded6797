/*
 * Defines the font color command as a color command mapped to ChangeFontForeColor. It is shown
 * without text, uses the image "FontColor" and the subgroup name "Color", which it shares with the
 * highlight command. Its automatic item uses the plain Caption_Automatic string and overrides the
 * automatic color itself to black.
 */
using System.Drawing;

namespace DevExpress.Web.ASPxRichEdit {
    public class RERFontColorCommand : RERColorCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ChangeFontForeColor; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_FontColor); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_FontColor); } }
        protected override string DefaultAccessKey { get { return "FC"; } }
        protected override string ImageName { get { return "FontColor"; } }
        protected override string GetSubGroupName() { return "Color"; }
        protected override string DefaultAutomaticColorItemCaption { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.Caption_Automatic); } }
        /// <summary>
        /// This is the only command in this set that overrides DefaultAutomaticColor, and it sets
        /// it to Color.Black.
        /// </summary>
        protected override Color DefaultAutomaticColor { get { return Color.Black; } }
        /// <summary>
        /// The item value comes from Color.Empty, not from the black automatic color above. It is
        /// converted through ColorTranslator.ToOle to an OLE integer and then to its string form.
        /// </summary>
        protected override string DefaultAutomaticColorItemValue { get { return ColorTranslator.ToOle(Color.Empty).ToString(); } }

        public RERFontColorCommand() { }
        public RERFontColorCommand(RibbonItemSize size) : base(size) { }
    }
}
