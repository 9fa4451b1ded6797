/*
 * Describes the decrease-indent button, a plain (non-toggle) button command mapped to
 * DecreaseIndent. ShowText is false, its image is named "IndentDecrease", and its caption and
 * tooltip come from the localizer.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERDecreaseIndentCommand : RERButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.DecreaseIndent; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_DecreaseIndent); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_DecreaseIndent); } }
        protected override string DefaultAccessKey { get { return "AO"; } }
        protected override string ImageName { get { return "IndentDecrease"; } }
        /// <summary>
        /// Returns "Indent", the same subgroup name the increase-indent command returns, so the two
        /// indent buttons share one subgroup name.
        /// </summary>
        protected override string GetSubGroupName() { return "Indent"; }

        public RERDecreaseIndentCommand() { }
        public RERDecreaseIndentCommand(RibbonItemSize size) : base(size) { }
    }
}
