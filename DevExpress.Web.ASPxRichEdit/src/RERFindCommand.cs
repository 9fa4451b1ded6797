/*
 * Describes the find button, mapped to the Find client command, with a localized caption and
 * tooltip and the image "Find". Unlike most buttons in this set, it does not override ShowText.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERFindCommand : RERButtonCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.Find; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_Find); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_Find); } }
        /// <summary>
        /// The two-letter key "FD" differs from the single-letter "R" used by the replace command.
        /// </summary>
        protected override string DefaultAccessKey { get { return "FD"; } }
        protected override string ImageName { get { return "Find";} }

        public RERFindCommand() { }
        public RERFindCommand(RibbonItemSize size) : base(size) { }
    }
}
