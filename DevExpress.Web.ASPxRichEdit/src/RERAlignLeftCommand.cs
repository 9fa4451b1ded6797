/*
 * Describes the left-alignment toggle button, mapped to ToggleParagraphAlignmentLeft. Its caption
 * and tooltip come from the localizer, and its image is named "AlignLeft". ShowText is overridden
 * to false.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAlignLeftCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleParagraphAlignmentLeft; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_AlignLeft); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_AlignLeft); } }
        protected override string DefaultAccessKey { get { return "AL"; } }
        protected override string ImageName { get { return "AlignLeft"; } }
        /// <summary>
        /// "Align" matches the subgroup name of the center, right and justify toggles, so changing
        /// it here alone would split this command from its group.
        /// </summary>
        protected override string GetSubGroupName() { return "Align"; }
        
        public RERAlignLeftCommand() { }
        public RERAlignLeftCommand(RibbonItemSize size) : base(size) { }
    }
}
