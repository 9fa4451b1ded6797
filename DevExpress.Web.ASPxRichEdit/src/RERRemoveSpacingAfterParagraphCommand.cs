/*
 * Defines the "remove spacing after paragraph" entry as a drop-down command bound to
 * RemoveSpacingAfterParagraph. Its caption and tooltip come from the localizer. The line-spacing
 * command adds it as its seventh and last item.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERRemoveSpacingAfterParagraphCommand : RERDropDownCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.RemoveSpacingAfterParagraph; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacingRemoveAfter); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacingRemoveAfter); } }
        /// <summary>
        /// The key "A" is also used by the add-spacing-after command in the same line-spacing list.
        /// </summary>
        protected override string DefaultAccessKey { get { return "A"; } }

        public RERRemoveSpacingAfterParagraphCommand() { }
        public RERRemoveSpacingAfterParagraphCommand(RibbonItemSize size) : base(size) { }
    }
}
