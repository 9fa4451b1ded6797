/*
 * Describes the clear-formatting button, a plain button command mapped to ClearFormatting.
 * ShowText is false, its image is named "ClearFormatting", and its caption and tooltip come from
 * the localizer on each read.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERClearFormattingCommand : RERButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ClearFormatting; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ClearFormatting); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ClearFormatting); } }
        /// <summary>
        /// The access key "E" is a single letter, while several sibling commands use two-letter
        /// keys such as "AO" and "FD".
        /// </summary>
        protected override string DefaultAccessKey { get { return "E"; } }
        protected override string ImageName { get { return "ClearFormatting"; } }

        public RERClearFormattingCommand() { }
        public RERClearFormattingCommand(RibbonItemSize size) : base(size) { }
    }
}
