/*
 * Turns backend codes, such as field paths and diagnostics, into text for the current UI culture
 * from the TestDataSetRes resources; each part is resolved through Get.
 */
using System.Globalization;
using System.Resources;

namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// Converts stable backend diagnostic codes to resources for the selected UI culture.
/// </summary>
public static class TestDataSetLocalization
{
    private static readonly ResourceManager Manager = new(
        "SybeNix.WebMvcApplication.Localization.TestDataSetRes",
        typeof(TestDataSetLocalization).Assembly);

    public static string Get(string key)
    {
        // An unknown key falls back to the Invalid entry.
        return Manager.GetString(key, CultureInfo.CurrentUICulture)
            ?? Manager.GetString("Invalid", CultureInfo.CurrentUICulture);
    }

    public static string Field(string field, string? displayName)
    {
        var parts = field.Split(':');
        var fieldName = Get("Field_" + parts[0]);

        if (parts.Length > 1
            && int.TryParse(parts[1], out var index))
        {
            // Zero-based index shown one-based: "Steps:2" yields the Field_Steps text plus " 3".
            fieldName = fieldName + " " + (index + 1);
        }

        return string.IsNullOrWhiteSpace(displayName)
            ? fieldName
            : fieldName + " · " + displayName;
    }

    public static string Diagnostic(string diagnostic)
    {
        // The limit of 2 keeps later colons in the detail: "UnknownColumn:a:b" gives the text plus
        // ": a:b".
        var parts = diagnostic.Split(':', 2);
        var text = Get("Diagnostic_" + parts[0]);

        return parts.Length == 2
            ? text + ": " + parts[1]
            : text;
    }
}
