/*
 * Describes the right-alignment toggle button, mapped to ToggleParagraphAlignmentRight. Its
 * caption and tooltip come from the localizer, and its image is named "AlignRight". ShowText is
 * overridden to false.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAlignRightCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleParagraphAlignmentRight; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_AlignRight); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_AlignRight); } }
        protected override string DefaultAccessKey { get { return "AR"; } }
        protected override string ImageName { get { return "AlignRight"; } }
        /// <summary>
        /// Returns the same "Align" subgroup name as the other three alignment toggles, so any
        /// rename has to be made in all four classes.
        /// </summary>
        protected override string GetSubGroupName() { return "Align"; }

        public RERAlignRightCommand() { }
        public RERAlignRightCommand(RibbonItemSize size) : base(size) { }
    }
}
