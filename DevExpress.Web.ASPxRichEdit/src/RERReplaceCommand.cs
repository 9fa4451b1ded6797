/*
 * Describes the replace button, a plain button command mapped to the Replace client command. It
 * has a localized caption and tooltip and the image "Replace", and it keeps the base ShowText
 * value, as the find button does.
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERReplaceCommand : RERButtonCommandBase {
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.Replace; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_Replace); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_Replace); } }
        /// <summary>
        /// Uses the single-letter key "R", while the find command uses "FD".
        /// </summary>
        protected override string DefaultAccessKey { get { return "R"; } }
        protected override string ImageName { get { return "Replace"; } }

        public RERReplaceCommand() { }
        public RERReplaceCommand(RibbonItemSize size) : base(size) { }
    }
}
