/*
 * Defines the font highlight color command as a color command mapped to ChangeFontBackColor. It is
 * shown without text, uses the image "Highlight" and the subgroup name "Color". Its automatic
 * color item takes the highlight-specific automatic caption and a value built from
 * Color.Transparent.
 */
using System.Drawing;

namespace DevExpress.Web.ASPxRichEdit {
    public class RERFontBackColorCommand : RERColorCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ChangeFontBackColor; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_FontBackColor); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_FontBackColor); } }
        protected override string DefaultAccessKey { get { return "I"; } }
        protected override string ImageName { get { return "Highlight"; } }
        protected override string GetSubGroupName() { return "Color"; }
        protected override string DefaultAutomaticColorItemCaption { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.Caption_Automatic_Highlight); } }
        /// <summary>
        /// ColorTranslator.ToOle converts Color.Transparent to an OLE color integer, and ToString
        /// turns that into a decimal string. The paragraph back color command builds the value the
        /// same way.
        /// </summary>
        protected override string DefaultAutomaticColorItemValue { get { return ColorTranslator.ToOle(Color.Transparent).ToString(); } }

        /// <summary>
        /// This is the only constructor here, so unlike the font color command, this class has no
        /// RibbonItemSize overload.
        /// </summary>
        public RERFontBackColorCommand() { }
    }
}
