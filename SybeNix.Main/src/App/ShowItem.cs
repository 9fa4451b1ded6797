using SybeNix.Runtime.Code.Localization;
using SybeNix.Main.Properties;

namespace SybeNix.Main.App
{
    /// <summary>
    /// An item that must be shown (only some then)
    /// </summary>
    enum ShowItem
    {
        /// <summary>
        /// Quicks
        /// </summary>
        [LocalizableDescription("SR_ShowItem_Quicks_Description", typeof(Resources))]
        Quicks,
    }
}
