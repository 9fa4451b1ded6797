/*
 * Describes the select-all button, a plain button command mapped to SelectAll. It has a localized
 * caption and tooltip and the image "SelectAll". It does not override ShowText, so the base value
 * applies.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERSelectAllCommand : RERButtonCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.SelectAll; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_SelectAll); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_SelectAll); } }
        /// <summary>
        /// The two-letter access key "SA" is not used by any other command here.
        /// </summary>
        protected override string DefaultAccessKey { get { return "SA"; } }
        protected override string ImageName { get { return "SelectAll"; } }

        public RERSelectAllCommand() { }
        public RERSelectAllCommand(RibbonItemSize size) : base(size) { }
    }
}
