/*
 * Defines the 1.5 line spacing entry as a drop-down toggle command bound to
 * SetSesquialteralParagraphSpacing. Its caption and tooltip use the ParaSpacing_1_5 strings. It
 * sets no access key or image of its own, and the line-spacing drop-down lists it second.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERSetSesquialteralParagraphSpacingCommand : RERDropDownToggleCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.SetSesquialteralParagraphSpacing; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacing_1_5); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacing_1_5); } }

        public RERSetSesquialteralParagraphSpacingCommand() { }
        public RERSetSesquialteralParagraphSpacingCommand(RibbonItemSize size) : base(size) { }
    }
}
