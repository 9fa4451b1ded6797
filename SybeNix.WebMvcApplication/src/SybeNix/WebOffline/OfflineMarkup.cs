/*
 * Builds the HTML that loads the offline stylesheet and script and passes the script its
 * configuration. That configuration holds the normalised path base, a resolved language, a theme
 * and the resource strings of every listed language, each falling back to its key. Render
 * JSON-serialises it and HTML-encodes the result into a data attribute.
 */
using System.Globalization;
using System.Resources;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SybeNix.WebOffline;

/// <summary>Server-side markup including an XSS-safe initial configuration.</summary>
public static class OfflineMarkup {
    static readonly ResourceManager Resources = new("SybeNix.WebOffline.Strings", typeof(OfflineMarkup).Assembly);
    static readonly string[] Keys = ["Title", "Description", "Suspected", "Unavailable", "Checking", "CheckNow",
        "Retry", "Recovered", "Automatic", "Manual", "NoReplay"];
    static readonly string[] Languages = ["en", "de", "es", "ja", "fr", "it", "pl", "pt-BR", "zh-Hans"];
    /// <summary>
    /// The string is HTML-encoded, and a missing resource falls back to the key itself.
    /// </summary>
    internal static string English(string key) => HtmlEncoder.Default.Encode(Resources.GetString(key,
        CultureInfo.GetCultureInfo("en")) ?? key);
    internal static object Configuration(string pathBase, string language, string theme) {
        // Every trailing slash is trimmed before one is added, so null or "" becomes "/" and
        // "/app//" becomes "/app/".
        var resolvedBase = (pathBase ?? string.Empty).TrimEnd('/') + "/";
        var selected = ResolveLanguage(language);
        // Any theme other than "auto" or "dark" becomes "light".
        return new {
            PathBase = resolvedBase, Language = selected,
            Theme = theme is "auto" or "dark" ? theme : "light",
            Messages = Languages.ToDictionary(lang => lang, lang => Keys.ToDictionary(key => key,
                key => Resources.GetString(key, CultureInfo.GetCultureInfo(lang)) ?? key))
        };
    }
    static string ResolveLanguage(string language) {
        // Underscores become hyphens and case is dropped, so "pt_PT" resolves to "pt-BR" while
        // "zh-TW" falls through to "en".
        var name = language.Replace('_', '-').ToLowerInvariant();
        return name.Split('-', 2)[0] switch {
            "de" => "de", "es" => "es", "ja" => "ja", "fr" => "fr", "it" => "it", "pl" => "pl",
            "pt" => "pt-BR",
            "zh" when name is "zh" or "zh-cn" or "zh-sg" || name.StartsWith("zh-hans", StringComparison.Ordinal)
                => "zh-Hans",
            _ => "en"
        };
    }
    public static string Render(string pathBase, string language, string theme) {
        var base64 = HtmlEncoder.Default.Encode((pathBase ?? string.Empty).TrimEnd('/') + "/");
        // Appended as a query value to both asset URLs, so a new value gives new URLs.
        const string version = "20261121-1";
        // HTML-encoding lets the JSON sit inside a double-quoted attribute without its quotes or
        // angle brackets ending it.
        var config = HtmlEncoder.Default.Encode(JsonSerializer.Serialize(Configuration(pathBase, language, theme)));
        return $"<link rel=\"stylesheet\" href=\"{base64}_offline/offline.css?v={version}\">" +
               $"<script defer src=\"{base64}_offline/offline.js?v={version}\" data-garravio-offline=\"{config}\"></script>";
    }
}
