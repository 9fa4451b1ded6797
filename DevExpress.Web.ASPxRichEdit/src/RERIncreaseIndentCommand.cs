/*
 * Describes the increase-indent button, a plain button command mapped to IncreaseIndent. ShowText
 * is false, its image is named "IndentIncrease", and its caption and tooltip come from the
 * localizer on each property read.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERIncreaseIndentCommand : RERButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.IncreaseIndent; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_IncreaseIndent); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_IncreaseIndent); } }
        protected override string DefaultAccessKey { get { return "AI"; } }
        protected override string ImageName { get { return "IndentIncrease"; } }
        /// <summary>
        /// Returns "Indent", matching the decrease-indent command, so both indent buttons share the
        /// same subgroup name.
        /// </summary>
        protected override string GetSubGroupName() { return "Indent"; }

        public RERIncreaseIndentCommand() { }
        public RERIncreaseIndentCommand(RibbonItemSize size) : base(size) { }
    }
}
