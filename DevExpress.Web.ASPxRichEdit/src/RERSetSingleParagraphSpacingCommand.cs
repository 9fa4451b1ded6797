/*
 * Defines the single line spacing entry as a drop-down toggle command bound to
 * SetSingleParagraphSpacing, with a localized caption and tooltip. It overrides no access key or
 * image. The line-spacing command adds it first.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERSetSingleParagraphSpacingCommand : RERDropDownToggleCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.SetSingleParagraphSpacing; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacingSingle); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacingSingle); } }

        public RERSetSingleParagraphSpacingCommand() { }
        public RERSetSingleParagraphSpacingCommand(RibbonItemSize size) : base(size) { }
    }
}
