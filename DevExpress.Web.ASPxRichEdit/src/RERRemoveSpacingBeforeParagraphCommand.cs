/*
 * Defines the "remove spacing before paragraph" entry as a drop-down command bound to
 * RemoveSpacingBeforeParagraph. Its caption and tooltip come from the localizer. The line-spacing
 * command lists it sixth, after the two add-spacing entries.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERRemoveSpacingBeforeParagraphCommand : RERDropDownCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.RemoveSpacingBeforeParagraph; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacingRemoveBefore); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacingRemoveBefore); } }
        /// <summary>
        /// The key "B" is also used by the add-spacing-before command in the same line-spacing
        /// list.
        /// </summary>
        protected override string DefaultAccessKey { get { return "B"; } }

        public RERRemoveSpacingBeforeParagraphCommand() { }
        public RERRemoveSpacingBeforeParagraphCommand(RibbonItemSize size) : base(size) { }
    }
}
