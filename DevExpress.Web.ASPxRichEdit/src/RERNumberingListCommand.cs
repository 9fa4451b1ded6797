/*
 * Describes the numbered-list toggle button, mapped to the ToggleNumberingListItem client command.
 * Its caption and tooltip come from the localizer, and its image is named "ListNumbers". ShowText
 * is false.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERNumberingListCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleNumberingListItem; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ToggleNumberingList); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ToggleNumberingList); } }
        /// <summary>
        /// The key "N" is unique among the list toggles here, which use "U", "N" and "M".
        /// </summary>
        protected override string DefaultAccessKey { get { return "N"; } }
        protected override string ImageName { get { return "ListNumbers"; } }

        public RERNumberingListCommand() { }
        public RERNumberingListCommand(RibbonItemSize size) : base(size) { }
    }
}
