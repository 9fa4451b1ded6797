/*
 * Defines the "add spacing after paragraph" entry as a drop-down command bound to the
 * AddSpacingAfterParagraph client command. Its caption and tooltip are read from
 * XtraRichEditLocalizer each time the property is read. The line-spacing command adds it as the
 * fifth of its seven items.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAddSpacingAfterParagraphCommand : RERDropDownCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.AddSpacingAfterParagraph; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacingAddAfter); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacingAddAfter); } }
        /// <summary>
        /// The remove-spacing-after command also uses "A", and both entries sit in the same
        /// line-spacing list.
        /// </summary>
        protected override string DefaultAccessKey { get { return "A"; } }

        public RERAddSpacingAfterParagraphCommand() { }
        public RERAddSpacingAfterParagraphCommand(RibbonItemSize size) : base(size) { }
    }
}
