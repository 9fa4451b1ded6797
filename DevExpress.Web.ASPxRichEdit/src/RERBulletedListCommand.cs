/*
 * Describes the bulleted-list toggle button, mapped to the ToggleBulletedListItem client command.
 * Its caption and tooltip come from the localizer, and its image is named "ListBullets". ShowText
 * is overridden to false.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERBulletedListCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleBulletedListItem; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ToggleBulletedList); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ToggleBulletedList); } }
        protected override string DefaultAccessKey { get { return "U"; } }
        /// <summary>
        /// No GetSubGroupName override follows here, unlike the alignment, indent and font color
        /// commands, so the subgroup is whatever the base class gives.
        /// </summary>
        protected override string ImageName { get { return "ListBullets"; } }
        public RERBulletedListCommand() { }
        public RERBulletedListCommand(RibbonItemSize size) : base(size) { }
    }
}
