/*
 * Defines the "add spacing before paragraph" entry as a drop-down command bound to the
 * AddSpacingBeforeParagraph client command. Its caption and tooltip come from
 * XtraRichEditLocalizer on every property read. The line-spacing command lists it fourth, right
 * before the add-after entry.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAddSpacingBeforeParagraphCommand : RERDropDownCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.AddSpacingBeforeParagraph; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ParaSpacingAddBefore); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ParaSpacingAddBefore); } }
        /// <summary>
        /// The remove-spacing-before command uses the same key "B" in the same list.
        /// </summary>
        protected override string DefaultAccessKey { get { return "B"; } }

        public RERAddSpacingBeforeParagraphCommand() { }
        public RERAddSpacingBeforeParagraphCommand(RibbonItemSize size) : base(size) { }
    }
}
