/*
 * Describes the justify-alignment toggle button, mapped to ToggleParagraphAlignmentJustify. Its
 * caption and tooltip come from the localizer, and its image is named "AlignJustify". ShowText is
 * false, and it uses the same "Align" subgroup name as the other alignment toggles.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERAlignJustifyCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleParagraphAlignmentJustify; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_AlignJustify); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_AlignJustify); } }
        /// <summary>
        /// The two-letter key "AJ" follows the same "A" plus letter pattern as "AL", "AC" and "AR"
        /// on the sibling alignment commands.
        /// </summary>
        protected override string DefaultAccessKey { get { return "AJ"; } }
        protected override string ImageName { get { return "AlignJustify"; } }
        protected override string GetSubGroupName() { return "Align"; }

        public RERAlignJustifyCommand() { }
        public RERAlignJustifyCommand(RibbonItemSize size) : base(size) { }
    }
}
