/*
 * Builds the line-spacing drop-down. The parent item is bound to RichEditClientCommand.None, so it
 * has no client command of its own. It is shown without text, uses the image "LineSpacing", and
 * overrides DefaultDropDownMode to false. FillItems fills Items with the three spacing presets,
 * followed by the four commands that add or remove spacing before or after a paragraph.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERParagraphLineSpacingCommand : RERDropDownCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.None; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_LineSpacing); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_LineSpacing); } }
        protected override string DefaultAccessKey { get { return "K"; } }
        protected override string ImageName { get { return "LineSpacing"; } }
        /// <summary>
        /// DefaultDropDownMode is false here. The add and remove spacing child commands keep the
        /// base default.
        /// </summary>
        protected override bool DefaultDropDownMode { get { return false; } }

        public RERParagraphLineSpacingCommand() { }
        public RERParagraphLineSpacingCommand(RibbonItemSize size) : base(size) { }

        /// <summary>
        /// Appends seven new items in a fixed order: single, 1.5 and double spacing, then add
        /// before, add after, remove before and remove after. The order of the Add calls is the
        /// order they appear in Items. Each child uses its parameterless constructor, so none gets
        /// a RibbonItemSize.
        /// </summary>
        protected override void FillItems() {
            Items.Add(new RERSetSingleParagraphSpacingCommand());
            Items.Add(new RERSetSesquialteralParagraphSpacingCommand());
            Items.Add(new RERSetDoubleParagraphSpacingCommand());
            Items.Add(new RERAddSpacingBeforeParagraphCommand());
            Items.Add(new RERAddSpacingAfterParagraphCommand());
            Items.Add(new RERRemoveSpacingBeforeParagraphCommand());
            Items.Add(new RERRemoveSpacingAfterParagraphCommand());
        }
    }
}
