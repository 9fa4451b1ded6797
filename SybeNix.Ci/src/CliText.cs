/*
 * Fetches user-facing messages by key from the embedded message resources. It picks German or the
 * invariant culture once, when the type is first used, from the locale environment variables.
 */
namespace SybeNix.Ci;

using System.Globalization;
using System.Resources;

internal static class CliText
{
    private static readonly ResourceManager Text = new("SybeNix.Ci.CliMessages", typeof(CliText).Assembly);
    private static readonly CultureInfo Culture = SelectCulture();
    internal static string Get(string key) => Text.GetString(key, Culture)!;

    /// <summary>
    /// The usage text, printed for --help.
    /// </summary>
    internal static string Help() => Get("Help");

    /// <summary>
    /// The first set variable wins: LC_ALL, then LC_MESSAGES, then LANG, then the UI culture, so
    /// LANG=de_DE.UTF-8 gives German unless LC_ALL=C is also set.
    /// </summary>
    private static CultureInfo SelectCulture()
    {
        var value = Environment.GetEnvironmentVariable("LC_ALL") ?? Environment.GetEnvironmentVariable("LC_MESSAGES")
            ?? Environment.GetEnvironmentVariable("LANG") ?? CultureInfo.CurrentUICulture.Name;
        return value.Equals("de", StringComparison.OrdinalIgnoreCase) ||
            value.StartsWith("de-", StringComparison.OrdinalIgnoreCase) ||
            value.StartsWith("de_", StringComparison.OrdinalIgnoreCase) ?
            CultureInfo.GetCultureInfo("de") : CultureInfo.InvariantCulture;
    }
}
