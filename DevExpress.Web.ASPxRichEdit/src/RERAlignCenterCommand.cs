/*
 * Describes the center-alignment toggle button, mapped to the ToggleParagraphAlignmentCenter
 * client command. Its caption and tooltip come from the localizer, and its image is named
 * "AlignCenter". ShowText is overridden to false, and it shares a subgroup name with the other
 * three alignment toggles.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAlignCenterCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleParagraphAlignmentCenter; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_AlignCenter); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_AlignCenter); } }
        protected override string DefaultAccessKey { get { return "AC"; } }
        protected override string ImageName { get { return "AlignCenter"; } }
        /// <summary>
        /// Returns "Align", which is the same value the left, right and justify commands return, so
        /// all four alignment toggles carry one shared subgroup name.
        /// </summary>
        protected override string GetSubGroupName() { return "Align"; }

        public RERAlignCenterCommand() { }
        public RERAlignCenterCommand(RibbonItemSize size) : base(size) { }
    }
}
