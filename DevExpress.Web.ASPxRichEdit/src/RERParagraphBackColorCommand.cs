/*
 * Defines the paragraph shading command as a color command mapped to ChangeParagraphBackColor. It
 * is shown without text and uses the image "Shading". Its automatic color item reuses the
 * highlight automatic caption and a value built from Color.Transparent, the same as the font back
 * color command.
 */
using System.Drawing;

namespace DevExpress.Web.ASPxRichEdit {
    public class RERParagraphBackColorCommand : RERColorCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ChangeParagraphBackColor; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaBackColor); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaBackColor); } }
        protected override string DefaultAccessKey { get { return "H"; } }
        protected override string ImageName { get { return "Shading"; } }
        /// <summary>
        /// Caption_Automatic_Highlight is the same string the font back color command uses, rather
        /// than the plain Caption_Automatic used by the font color command.
        /// </summary>
        protected override string DefaultAutomaticColorItemCaption { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.Caption_Automatic_Highlight); } }
        /// <summary>
        /// Unlike both font color commands, this class does not override GetSubGroupName. The value
        /// is the Transparent color passed through ColorTranslator.ToOle and then converted to a
        /// string.
        /// </summary>
        protected override string DefaultAutomaticColorItemValue { get { return ColorTranslator.ToOle(Color.Transparent).ToString(); } }

        public RERParagraphBackColorCommand() { }
        public RERParagraphBackColorCommand(RibbonItemSize size) : base(size) { }
    }
}
