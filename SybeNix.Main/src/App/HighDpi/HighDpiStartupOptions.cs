/*
 * Turns command-line arguments into the high-DPI pilot settings: a preference, an optional reader
 * path and a reader timeout. Parse looks up each named option and maps its text through a fixed
 * vocabulary or a numeric range. Any problems are gathered into one warning string instead of
 * throwing, so a bad argument falls back to a default.
 */
namespace SybeNix.Main.App.HighDpi;

internal sealed record HighDpiStartupOptions(
    HighDpiPilotPreference Preference,
    string? ReaderPath,
    int ReaderTimeoutMilliseconds,
    string? ParseWarning)
{
    private const int DefaultReaderTimeoutMilliseconds = 10000;

    public static HighDpiStartupOptions Parse(string[] arguments)
    {
        var rawPreference = GetValue(arguments, "highdpi");
        string? warning = null;
        // ParsePreference sets the warning first. ParseTimeout receives it by ref, so a timeout
        // complaint is appended after it rather than replacing it.
        var preference = ParsePreference(rawPreference, out warning);
        var readerPath = GetValue(arguments, "highdpi-reader");
        var timeout = ParseTimeout(GetValue(arguments, "highdpi-reader-timeout-ms"), ref warning);

        return new HighDpiStartupOptions(preference, readerPath, timeout, warning);
    }

    private static HighDpiPilotPreference ParsePreference(string? value, out string? warning)
    {
        warning = null;
        if (string.IsNullOrWhiteSpace(value))
            return HighDpiPilotPreference.Automatic;

        // Matching ignores case and surrounding spaces, so " V2 " selects PerMonitorV2. An absent
        // or blank value means Automatic, but unrecognised text turns the pilot Off.
        return value.Trim().ToLowerInvariant() switch
        {
            "off" or "false" or "disable" or "disabled" or "0" => HighDpiPilotPreference.Off,
            "allow" or "auto" or "true" or "on" or "1" => HighDpiPilotPreference.Automatic,
            "v1" or "system" or "global" or "systemaware" => HighDpiPilotPreference.SystemAware,
            "v2" or "permonitor" or "permonitorv2" => HighDpiPilotPreference.PerMonitorV2,
            _ => WarnAndDisable(value, out warning)
        };
    }

    private static HighDpiPilotPreference WarnAndDisable(string value, out string? warning)
    {
        warning = $"Unknown -highdpi value '{value}'. The pilot remains disabled.";
        return HighDpiPilotPreference.Off;
    }

    private static int ParseTimeout(string? value, ref string? warning)
    {
        if (string.IsNullOrWhiteSpace(value))
            return DefaultReaderTimeoutMilliseconds;
        // The accepted range is 100 to 60000 ms inclusive. "50", "abc" or "70000" all give 10000
        // and add a warning.
        if (int.TryParse(value, out int timeout) && timeout is >= 100 and <= 60000)
            return timeout;

        warning = AppendWarning(
            warning,
            $"Invalid -highdpi-reader-timeout-ms value '{value}'. Using {DefaultReaderTimeoutMilliseconds} ms.");
        return DefaultReaderTimeoutMilliseconds;
    }

    private static string? GetValue(IEnumerable<string> arguments, string name)
    {
        // Each prefix ends in '=', so "-highdpi-reader=x" never matches the name "highdpi".
        // Comparison ignores case, and the first matching argument wins.
        string[] prefixes = [$"-{name}=", $"--{name}=", $"/{name}="];
        foreach (var argument in arguments)
        {
            foreach (var prefix in prefixes)
            {
                if (!argument.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    continue;

                // Whitespace is trimmed before quotes, so "--HighDpi= 'v2'" yields v2.
                return argument[prefix.Length..].Trim().Trim('"', '\'');
            }
        }

        return null;
    }

    private static string AppendWarning(string? existing, string value) =>
        string.IsNullOrWhiteSpace(existing) ? value : existing + " " + value;
}
