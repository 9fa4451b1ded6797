/*
 * Describes the multilevel-list toggle button, mapped to the ToggleMultilevelListItem client
 * command. Its caption and tooltip come from the localizer, and its image is named
 * "ListMultilevel". ShowText is false.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERMultilevelListCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleMultilevelListItem; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ToggleMultilevelList); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ToggleMultilevelList); } }
        protected override string DefaultAccessKey { get { return "M"; } }
        /// <summary>
        /// Like the bulleted and numbered list toggles, it declares no GetSubGroupName override.
        /// </summary>
        protected override string ImageName { get { return "ListMultilevel"; } }

        public RERMultilevelListCommand() { }
        public RERMultilevelListCommand(RibbonItemSize size) : base(size) { }
    }
}
