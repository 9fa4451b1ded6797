using SybeNix.Runtime.Code.Localization;
using SybeNix.Main.Main;
using SybeNix.Main.Properties;

namespace SybeNix.Main.App.Theme
{
    /// <summary>
    /// Define which Window Theme the main form shall use.
    /// </summary>
    public enum WindowsThemePreference
    {
        /// <summary>
        /// Use the current Windows Theme setting.
        /// </summary>
        [LocalizableDescription("ThemeSystem", typeof(Resources))]
        System,
        /// <summary>
        /// Always use the light theme.
        /// </summary>
        [LocalizableDescription("ThemeLight", typeof(Resources))]
        Light,
        /// <summary>
        /// Always use the dark theme.
        /// </summary>
        [LocalizableDescription("ThemeDark", typeof(Resources))]
        Dark,
    }
}
