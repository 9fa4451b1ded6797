using System.Resources;

namespace SybeNix.WebMvcApplication.Localization
{
    /// <summary>
    /// Lightweight server-side access to text resources used before Razor starts rendering.
    /// </summary>
    public static class StatusReportUiText
    {
        /// <summary>
        /// The base name must match the embedded StatusReportUi resources in this assembly, or
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Texts = new(
            "SybeNix.WebMvcApplication.Localization.StatusReportUi",
            typeof(StatusReportUiText).Assembly);

        /// <summary>
        /// Returns one status/report UI string for the current UI culture.
        /// </summary>
        public static string Get(string key)
        {
            // Uses the current UI culture with fallback to neutral resources; an unknown key
            // returns null.
            return Texts.GetString(key);
        }
    }
}
