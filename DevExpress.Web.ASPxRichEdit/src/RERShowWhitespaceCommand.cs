/*
 * Describes the show-whitespace toggle button, mapped to the ToggleShowWhitespace client command.
 * Its caption and tooltip come from the localizer, and it is shown without text using the image
 * "ShowHidden".
 */
namespace DevExpress.Web.ASPxRichEdit {
    public class RERShowWhitespaceCommand : RERToggleButtonCommandBase {
        protected override bool ShowText { get { return false; } }
        protected override Internal.RichEditClientCommand Command { get { return Internal.RichEditClientCommand.ToggleShowWhitespace; } }
        protected override string DefaultText { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemCaption_ShowWhitespace); } }
        protected override string DefaultToolTip { get { return XtraRichEdit.Localization.XtraRichEditLocalizer.GetString(XtraRichEdit.Localization.XtraRichEditStringId.BarButtonItemTooltip_ShowWhitespace); } }
        /// <summary>
        /// The access key is the digit "8", not a letter, unlike every other command in this set.
        /// </summary>
        protected override string DefaultAccessKey { get { return "8"; } }
        /// <summary>
        /// The image name "ShowHidden" does not repeat the command name, unlike most siblings whose
        /// images match their names.
        /// </summary>
        protected override string ImageName { get { return "ShowHidden"; } }

        public RERShowWhitespaceCommand() { }
        public RERShowWhitespaceCommand(RibbonItemSize size) : base(size) { }
    }
}
