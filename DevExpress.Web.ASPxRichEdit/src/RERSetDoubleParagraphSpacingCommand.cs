/*
 * Defines the double line spacing entry as a drop-down toggle command bound to
 * SetDoubleParagraphSpacing, with a localized caption and tooltip. It overrides no access key or
 * image, so the base class supplies those. The line-spacing command lists it third.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERSetDoubleParagraphSpacingCommand : RERDropDownToggleCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.SetDoubleParagraphSpacing; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacing_2); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacing_2); } }

        public RERSetDoubleParagraphSpacingCommand() { }
        public RERSetDoubleParagraphSpacingCommand(RibbonItemSize size) : base(size) { }
    }
}
