/*
 * Looks up version-history strings in VersionHistoryRes for the current UI culture and throws when
 * a key has no entry, so callers never get null. Format fills arguments into a looked-up pattern,
 * and Category, Component and Status prefix their key before calling Get.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization {
    /// <summary>
    /// Resolves version-history texts from the resource catalog for the current UI culture.
    /// </summary>
    public static class VersionHistoryText {
        public static string Get(string key) {
            return VersionHistoryRes.ResourceManager.GetString(key, CultureInfo.CurrentUICulture)
                ?? throw new MissingManifestResourceException($"Missing version-history resource: {key}.");
        }

        public static string Format(string key, params object[] arguments) {
            return string.Format(CultureInfo.CurrentUICulture, Get(key), arguments);
        }

        public static string Category(string key) {
            // For example, Category("Fixed") looks up the key "Category_Fixed".
            return Get("Category_" + key);
        }

        public static string Component(string key) {
            return Get("Component_" + key);
        }

        public static string Status(string key) {
            return Get("Status_" + key);
        }
    }
}
