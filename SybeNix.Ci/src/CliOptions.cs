/*
 * Turns command-line arguments into one validated options record for the "results upload", "runs
 * list" and "release status" commands. Parse first spots help and the command from the first two
 * words, then gathers option/value pairs, then checks each value in turn. The server URL and
 * project fall back to environment variables when their options are absent. Bad input throws
 * InputException with a message from CliText, and help yields null. The two other exception types
 * are declared beside it for transfer failures and for results that should fail the run.
 */
namespace SybeNix.Ci;

internal sealed record CliOptions(string Command, Uri BaseUrl, Guid Project, int Run, string[] Files, string Format,
    string Source, string Build, string Mappings, TimeSpan Timeout, bool ProjectMappings, bool Preview,
    bool FailOnUnmapped, bool Json, Guid Snapshot)
{
    /// <summary>
    /// These are accepted only after "results upload", though "--build-id" is separately allowed
    /// for "release status".
    /// </summary>
    private static readonly string[] UploadOptions =
        ["--run", "--file", "--format", "--source", "--build-id", "--mappings", "--project-mappings", "--dry-run", "--fail-on-unmapped"];

    /// <summary>
    /// The environment variable that holds the project API key; the key is never taken from the command line.
    /// </summary>
    internal string KeyEnvironmentName => "GARRAVIO_API_KEY";

    /// <summary>
    /// Null when help is asked for: no arguments, or "--help" or "-h" anywhere.
    /// </summary>
    internal static CliOptions? Parse(string[] args)
    {
        // Help is checked before the command, so "foo --help" returns null instead of raising an
        // unknown-command error.
        if (args.Length == 0 || args.Any(arg => arg is "--help" or "-h")) return null;
        var upload = args.Length >= 2 && args[0] == "results" && args[1] == "upload";
        var list = args.Length >= 2 && args[0] == "runs" && args[1] == "list";
        var release = args.Length >= 2 && args[0] == "release" && args[1] == "status";
        if (!upload && !list && !release) throw new InputException(CliText.Get("UnknownCommand"));
        var values = new Dictionary<string, string>(StringComparer.Ordinal);
        var files = new List<string>();
        for (var i = 2; i < args.Length; i++)
        {
            var name = args[i];
            // A name must be one of the shared options or belong to the chosen command, so
            // "--snapshot" after "runs list" throws.
            if (name is not "--url" and not "--project" and not "--timeout" and not "--json" &&
                (!upload || !UploadOptions.Contains(name)) &&
                (!release || name is not "--snapshot" and not "--build-id"))
                throw new InputException(CliText.Get("UnknownOption"));
            var boolean = name is "--json" or "--dry-run" or "--fail-on-unmapped" or "--project-mappings";
            // A next argument starting with "--" counts as a missing value, so "--source
            // --dry-run" throws, and no value can itself begin with "--".
            if (!boolean && (i + 1 == args.Length || args[i + 1].StartsWith("--", StringComparison.Ordinal))) throw new InputException(CliText.Get("MissingValue"));
            // Flags store an empty string, because later code only checks whether the key is
            // present.
            var value = boolean ? "" : args[++i];
            // "--file" may repeat and each value is kept in order, while any other repeated option
            // throws.
            if (name == "--file") files.Add(value);
            else if (!values.TryAdd(name, value)) throw new InputException(CliText.Get("DuplicateOption"));
        }
        var projectMappings = values.ContainsKey("--project-mappings");
        if (projectMappings && values.ContainsKey("--mappings")) throw new InputException(CliText.Get("ConflictingMappingOptions"));
        var configuredBaseUrl = (values.GetValueOrDefault("--url") ?? Environment.GetEnvironmentVariable("GARRAVIO_BASE_URL"))?.TrimEnd('/');
        // Plain http passes only for a loopback host, and a URL with user info, a query or a
        // fragment is rejected.
        if (!Uri.TryCreate(configuredBaseUrl + "/", UriKind.Absolute, out var baseUrl) ||
            (baseUrl.Scheme != "https" && (baseUrl.Scheme != "http" || !baseUrl.IsLoopback)) ||
            !string.IsNullOrEmpty(baseUrl.UserInfo) || baseUrl.Query != "" || baseUrl.Fragment != "")
            throw new InputException(CliText.Get("ServerUrl"));
        if (!Guid.TryParse(values.GetValueOrDefault("--project") ?? Environment.GetEnvironmentVariable("GARRAVIO_PROJECT_UNIQUE_ID"), out var project) ||
            project == Guid.Empty)
            throw new InputException(CliText.Get("ProjectGuid"));
        // With no option the default is 30, and accepted values run from 1 to 3600 seconds.
        if (!int.TryParse(values.GetValueOrDefault("--timeout", "30"), out var seconds) || seconds is < 1 or > 3600)
            throw new InputException(CliText.Get("Timeout"));
        var run = 0;
        // Run stays 0 for the other commands, and upload also needs at least one file.
        if (upload && (!int.TryParse(values.GetValueOrDefault("--run"), out run) || run <= 0 || files.Count == 0))
            throw new InputException(CliText.Get("RunAndFile"));
        // The format is lowercased, so "JUnit" is accepted as "junit".
        var format = values.GetValueOrDefault("--format", "auto").ToLowerInvariant();
        if (format is not ("auto" or "junit" or "nunit" or "trx" or "playwright"))
            throw new InputException(CliText.Get("Format"));
        var source = values.GetValueOrDefault("--source", "CI").Trim();
        var build = values.GetValueOrDefault("--build-id", "");
        var snapshot = Guid.Empty;
        // For release status the build id is kept untrimmed and may be up to 500 characters
        // without control characters; otherwise it is trimmed, and upload limits it to 200.
        if (release)
        {
            if (!Guid.TryParse(values.GetValueOrDefault("--snapshot"), out snapshot) || snapshot == Guid.Empty) throw new InputException(CliText.Get("ReleaseSnapshot"));
            if (string.IsNullOrWhiteSpace(build) || build.Length > 500 || build.Any(char.IsControl)) throw new InputException(CliText.Get("ReleaseBuild"));
        }
        else build = build.Trim();
        if (upload && (source.Length == 0 || source.Length > 200 || build.Length > 200))
            throw new InputException(CliText.Get("Source"));
        return new(upload ? "upload" : list ? "list-runs" : "release-status", baseUrl, project, run, [.. files],
            format, source, build, values.GetValueOrDefault("--mappings"),
            TimeSpan.FromSeconds(seconds), projectMappings, values.ContainsKey("--dry-run"),
            values.ContainsKey("--fail-on-unmapped"), values.ContainsKey("--json"), snapshot);
    }
}

internal sealed class InputException(string message, Exception? cause = null) : Exception(message, cause);
internal sealed class TransferException(string message, Exception? cause = null) : Exception(message, cause);
/// <summary>The work was done as asked, but its result fails the run (e.g. unmapped cases with --fail-on-unmapped).</summary>
internal sealed class WorkloadException(string message, Exception? cause = null) : Exception(message, cause);
