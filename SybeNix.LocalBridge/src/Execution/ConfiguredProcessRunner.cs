/*
 * Runs programs that the local bridge policy lists as process actions, for callers that send JSON
 * parameters naming an action and supplying placeholder values. Each public entry point first goes
 * through Prepare, which parses and checks the request and looks the action up in a policy
 * snapshot taken from the provider on that call. CreateStartInfo then turns the action's
 * executable, working directory and argument templates into a ProcessStartInfo. ValidateRun stops
 * after that step, Start launches and returns only the process id, and Run polls until exit, may
 * kill the program on cancellation or timeout, and captures bounded output. After a natural exit,
 * Run can gather artifact files and a completion manifest from absolute paths and post them in one
 * multipart request to the caller's origin. Every refusal is thrown as a
 * ConfiguredProcessException carrying a short code.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using SybeNix.LocalBridge.Policy;
using SybeNix.LocalBridge.Protocol;

namespace SybeNix.LocalBridge.Execution;

/// <summary>
/// Shape of the caller's JSON parameters. ParseRequest rejects it unless ActionId is non-blank and
/// every value passes its checks.
/// </summary>
public sealed class ConfiguredProcessRequest
{
    /// <summary>
    /// Looked up in the policy's ProcessActions. An empty or unknown id ends in
    /// process_action_not_allowed.
    /// </summary>
    public string ActionId { get; set; } = string.Empty;

    /// <summary>
    /// Keys match ignoring case, so "Port" and "port" are one entry; a second assignment replaces
    /// the first.
    /// </summary>
    public Dictionary<string, string> Values { get; set; } =
        new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Nullable so an absent value can be told apart from an explicit false.
    /// </summary>
    public bool? CollectArtifacts { get; set; }

    /// <summary>
    /// Run reads the manifest only when this is true, the action defines a CompletionManifest and
    /// the program exited on its own.
    /// </summary>
    public bool CollectCompletionManifest { get; set; }

    /// <summary>
    /// When present, Run posts the collected files and manifest to it. With CollectArtifacts left
    /// null, its presence also turns artifact collection on.
    /// </summary>
    public ConfiguredProcessArtifactUpload? ArtifactUpload { get; set; }
}

/// <summary>
/// Upload rejects this ticket unless Token matches the SessionToken pattern, Url is an absolute
/// http or https address, and Url shares scheme, host and port with CallerOrigin.
/// </summary>
public sealed class ConfiguredProcessArtifactUpload
{
    public string Url { get; set; } = string.Empty;

    public string Token { get; set; } = string.Empty;

    public string CallerOrigin { get; set; } = string.Empty;
}

/// <summary>
/// Reply for Run. WasSuccessful is true only for a program that exited on its own with code 0.
/// ExitCode is -1 when the program had still not ended after a cancellation or timeout.
/// </summary>
public sealed record ConfiguredProcessRunResult(
    string ActionId,
    int ExitCode,
    bool WasSuccessful,
    bool TimedOut,
    bool Canceled,
    string Output,
    string Error,
    long DurationMilliseconds)
{
    /// <summary>
    /// Zero unless the program ended on its own and artifact collection was in effect.
    /// </summary>
    public int ArtifactCount { get; init; }

    public bool HasCompletionManifest { get; init; }

    /// <summary>
    /// True when the manifest's Result is neither null nor whitespace.
    /// </summary>
    public bool CompletionManifestHasResult { get; init; }

    /// <summary>
    /// Kept out of the serialized result by JsonIgnore; the caller sees only ArtifactCount, while
    /// this list keeps local paths for upload.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<ConfiguredProcessArtifactResult> LocalArtifacts { get; init; } =
        [];

    /// <summary>
    /// The checked manifest, with attachment lengths filled in. Like LocalArtifacts, it is held
    /// back from the reply.
    /// </summary>
    [JsonIgnore]
    public ConfiguredProcessCompletionResult? LocalCompletionManifest { get; init; }
}

/// <summary>
/// One file found at a policy artifact path. FullPath stays local, FileName is the name it is
/// uploaded under, and Length is its size in bytes when it was collected.
/// </summary>
public sealed record ConfiguredProcessArtifactResult(
    [property: JsonIgnore] string FullPath,
    string FileName,
    long Length);

/// <summary>
/// ReadCompletionManifest accepts a manifest only when Schema equals CurrentSchema exactly,
/// compared ordinally.
/// </summary>
public sealed class ConfiguredProcessCompletionResult
{
    public const string CurrentSchema = "garravio-local-bridge-completion/v1";

    /// <summary>
    /// Written to JSON under the "$schema" key and defaults to CurrentSchema, so a manifest built
    /// in code always names its schema.
    /// </summary>
    [JsonPropertyName("$schema")]
    public string Schema { get; init; } = CurrentSchema;

    public string? Result { get; init; }

    public string? Remarks { get; init; }

    public IReadOnlyList<ConfiguredProcessCompletionAttribute> Attributes { get; init; } =
        [];

    public IReadOnlyList<ConfiguredProcessCompletionLinkedAttachment>
        LinkedAttachments { get; init; } = [];

    [JsonIgnore]
    public IReadOnlyList<ConfiguredProcessArtifactResult> UploadArtifacts { get; init; } =
        [];
}

public sealed record ConfiguredProcessCompletionAttribute(
    string Name,
    string Value);

/// <summary>
/// Length is never read from or written to JSON. It is filled from the file on disk after the file
/// is checked to exist.
/// </summary>
public sealed record ConfiguredProcessCompletionLinkedAttachment(
    string FilePath,
    string FileName,
    [property: JsonIgnore] long Length);

/// <summary>
/// Reply for Start, which does not wait, so the duration covers only launching the program.
/// </summary>
public sealed record ConfiguredProcessStartResult(
    string ActionId,
    int ProcessId,
    long DurationMilliseconds);

/// <summary>
/// Reply for ValidateRun. SupportsCancellation is true only when the action both waits for exit and
/// allows termination.
/// </summary>
public sealed record ConfiguredProcessRunCapabilities(
    string ActionId,
    bool SupportsCancellation);

public sealed class ConfiguredProcessException(
    string code,
    string message) : Exception(message)
{
    /// <summary>
    /// Carries a short code next to the message so callers can branch on it without parsing text.
    /// </summary>
    public string Code { get; } = code;
}

/// <summary>
/// Starts only a program that the local policy names, with the caller's values put into its
/// argument templates, and collects what the policy lets it hand back.
/// </summary>
public sealed class ConfiguredProcessRunner
{
    /// <summary>
    /// Cap on captured characters per stream: 131072.
    /// </summary>
    private const int MaximumOutputCharacters = 128 * 1024;
    /// <summary>
    /// Longest value accepted per key. A single 4097-character value makes the whole request
    /// invalid.
    /// </summary>
    private const int MaximumValueLength = 4096;
    /// <summary>
    /// One client shared by every runner that is built without its own HttpClient.
    /// </summary>
    private static readonly HttpClient SharedHttpClient = new();
    private readonly BridgePolicyProvider _policyProvider;
    private readonly HttpClient _httpClient;

    public ConfiguredProcessRunner(BridgePolicyProvider policyProvider, HttpClient? httpClient = null)
    {
        _policyProvider = policyProvider;
        _httpClient = httpClient ?? SharedHttpClient;
    }

    /// <summary>
    /// The action is resolved from the policy first, so an unknown id throws rather than returning
    /// false.
    /// </summary>
    public bool SupportsCancellation(string actionId) =>
        SupportsCancellation(GetAction(_policyProvider.Load(), actionId));

    public ConfiguredProcessRunCapabilities ValidateRun(JsonElement? parameters)
    {
        var (action, request) = Prepare(parameters, requireWait: true);
        // Building the start info resolves every placeholder, so a missing value fails here
        // without starting anything.
        CreateStartInfo(action, request.Values);
        return new ConfiguredProcessRunCapabilities(action.Id, SupportsCancellation(action));
    }

    /// <summary>Starts the action without waiting for it, as a user tool.</summary>
    public ConfiguredProcessStartResult Start(JsonElement? parameters)
    {
        // requireWait is false, so actions that do not wait for exit can be started here.
        var (action, request) = Prepare(parameters, requireWait: false);
        var stopwatch = Stopwatch.StartNew();
        // Disposing the Process object after reading its Id only releases the handle; the program
        // keeps running.
        using var process = StartProcess(CreateStartInfo(action, request.Values));
        return new ConfiguredProcessStartResult(action.Id, process.Id, stopwatch.ElapsedMilliseconds);
    }

    /// <summary>
    /// Runs the action to its end, its timeout or a granted cancellation, then collects artifacts
    /// and the completion manifest and uploads them when the caller gave an upload ticket.
    /// </summary>
    public ConfiguredProcessRunResult Run(JsonElement? parameters, Func<bool>? isCancellationRequested = null)
    {
        var (action, request) = Prepare(parameters, requireWait: true);
        var startInfo = CreateStartInfo(action, request.Values);
        // Both streams are redirected, which makes StartProcess begin asynchronous line reading
        // into the two builders.
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        var output = new StringBuilder();
        var error = new StringBuilder();
        var stopwatch = Stopwatch.StartNew();
        using var process = StartProcess(startInfo, output, error);
        // Cancellation is honored only when the policy allows both waiting and termination and the
        // caller passed a callback.
        var canCancel = SupportsCancellation(action) && isCancellationRequested is not null;
        // Example: TimeoutSeconds 30 gives a 30-second limit. A value of 0 or less gives
        // TimeSpan.MaxValue, which Elapsed never exceeds, so the wait has no limit.
        var timeout = action.TimeoutSeconds > 0 ? TimeSpan.FromSeconds(action.TimeoutSeconds) : TimeSpan.MaxValue;
        var timedOut = false;
        var canceled = false;
        // Polls every 100 ms so the callback and the clock are checked while the program runs.
        while (!process.WaitForExit(100))
        {
            canceled = canCancel && isCancellationRequested!();
            // Cancellation is checked first, so when both conditions hold in the same tick the run
            // is reported as canceled, not timed out.
            timedOut = !canceled && stopwatch.Elapsed > timeout;
            if (canceled || timedOut)
            {
                // A timed-out program is stopped only where the policy allows termination;
                // otherwise it is left running and the bridge stops waiting.
                if (action.AllowProcessTermination)
                {
                    TryKill(process);
                }
                break;
            }
        }

        // Only a program that ended by itself is waited for until its output is read to the end.
        var exited = canceled || timedOut ? process.WaitForExit(5000) : true;
        if (!canceled && !timedOut)
        {
            // The parameterless WaitForExit also waits for the asynchronous readers to reach end
            // of stream, so the builders are complete before Snapshot reads them.
            process.WaitForExit();
        }

        // If the program had not ended within the extra 5 seconds, ExitCode cannot be read and -1
        // is reported.
        var exitCode = exited ? process.ExitCode : -1;
        // Artifacts and the manifest are gathered only after a natural end. A killed or abandoned
        // program yields neither.
        var collect = exited && !canceled && !timedOut;
        // A null CollectArtifacts follows whether an upload ticket was given. An explicit false
        // turns collection off even when a ticket is present.
        var artifacts = collect && (request.CollectArtifacts ?? request.ArtifactUpload is not null)
            ? CollectArtifacts(action, request.Values)
            : [];
        var manifest = collect && request.CollectCompletionManifest && action.CompletionManifest is not null
            ? ReadCompletionManifest(action.CompletionManifest, request.Values)
            : null;
        // Nothing is posted when there is neither a file nor a manifest. An upload failure throws,
        // so no run result is returned in that case.
        if (request.ArtifactUpload is not null && (artifacts.Count > 0 || manifest is not null))
        {
            Upload(request.ArtifactUpload, artifacts, manifest);
        }

        return new ConfiguredProcessRunResult(
            action.Id,
            exitCode,
            exited && !canceled && !timedOut && exitCode == 0,
            timedOut,
            canceled,
            Snapshot(output),
            Snapshot(error),
            stopwatch.ElapsedMilliseconds)
        {
            ArtifactCount = artifacts.Count,
            HasCompletionManifest = manifest is not null,
            CompletionManifestHasResult = !string.IsNullOrWhiteSpace(manifest?.Result),
            LocalArtifacts = artifacts,
            LocalCompletionManifest = manifest
        };
    }

    /// <summary>
    /// Cancellation is carried out by terminating the program, so both flags are required.
    /// </summary>
    private static bool SupportsCancellation(ConfiguredProcessAction action) =>
        action.WaitForExit && action.AllowProcessTermination;

    /// <summary>
    /// Shared first step of Run, Start and ValidateRun. Calls that wait for exit also refuse
    /// actions whose policy does not wait.
    /// </summary>
    private (ConfiguredProcessAction Action, ConfiguredProcessRequest Request) Prepare(
        JsonElement? parameters,
        bool requireWait)
    {
        var request = ParseRequest(parameters);
        var action = GetAction(_policyProvider.Load(), request.ActionId);
        if (requireWait && !action.WaitForExit)
        {
            throw new ConfiguredProcessException(
                "process_action_not_waitable",
                "The configured process action does not wait for its program to end.");
        }

        return (action, request);
    }

    private static ConfiguredProcessRequest ParseRequest(JsonElement? parameters)
    {
        ConfiguredProcessRequest? request = null;
        try
        {
            // Anything other than a JSON object, including null, leaves request null and fails the
            // check below. A swallowed JsonException ends the same way.
            if (parameters is { ValueKind: JsonValueKind.Object })
            {
                request = parameters.Value.Deserialize<ConfiguredProcessRequest>(NativeMessageJson.Options);
            }
        }
        catch (JsonException)
        {
        }

        // A null Values counts as empty. Each key must match the Target pattern, and each value
        // must be non-null, at most 4096 characters and free of NUL characters; one bad pair
        // rejects the whole request.
        if (request is null ||
            string.IsNullOrWhiteSpace(request.ActionId) ||
            (request.Values ?? []).Any(pair =>
                !RegexSource.Target().IsMatch(pair.Key) ||
                pair.Value is null ||
                pair.Value.Length > MaximumValueLength ||
                pair.Value.Contains('\0')))
        {
            throw new ConfiguredProcessException(
                "invalid_parameters",
                "Configured process parameters are invalid.");
        }

        // Deserializing replaces the case-insensitive dictionary, so the values are copied back
        // into one; a later key that differs only by case replaces the earlier one.
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in request.Values ?? [])
        {
            values[pair.Key] = pair.Value;
        }

        request.Values = values;
        return request;
    }

    private static ConfiguredProcessAction GetAction(BridgePolicySnapshot snapshot, string actionId)
    {
        if (string.IsNullOrEmpty(actionId) || !snapshot.ProcessActions.TryGetValue(actionId, out var action))
        {
            throw new ConfiguredProcessException(
                "process_action_not_allowed",
                "The configured process action is not allowed by local policy.");
        }

        return action;
    }

    private static ProcessStartInfo CreateStartInfo(
        ConfiguredProcessAction action,
        IReadOnlyDictionary<string, string> values)
    {
        // UseShellExecute must be false for ArgumentList and stream redirection to take effect.
        var startInfo = new ProcessStartInfo
        {
            FileName = Environment.ExpandEnvironmentVariables(action.ExecutablePath),
            UseShellExecute = false,
            CreateNoWindow = true
        };
        if (!string.IsNullOrWhiteSpace(action.WorkingDirectory))
        {
            // Environment variables are expanded in the executable path and the working directory,
            // but not in argument templates.
            startInfo.WorkingDirectory = Environment.ExpandEnvironmentVariables(action.WorkingDirectory!);
        }

        // Each template becomes exactly one argument, so a value can never add arguments.
        foreach (var argument in action.Arguments)
        {
            startInfo.ArgumentList.Add(ReplacePlaceholders(argument, values));
        }

        return startInfo;
    }

    /// <summary>
    /// Each match of the Placeholder pattern is replaced by the value found under its name group,
    /// looked up without regard to case. An unknown name throws missing_value before anything
    /// starts.
    /// </summary>
    private static string ReplacePlaceholders(string template, IReadOnlyDictionary<string, string> values) =>
        RegexSource.Placeholder().Replace(template, match =>
            values.TryGetValue(match.Groups["name"].Value, out var value)
                ? value
                : throw new ConfiguredProcessException(
                    "missing_value",
                    "A value required by the configured process action is missing."));

    private static Process StartProcess(
        ProcessStartInfo startInfo,
        StringBuilder? output = null,
        StringBuilder? error = null)
    {
        var process = new Process { StartInfo = startInfo };
        if (output is not null && error is not null)
        {
            // Handlers are attached before Start so no line is lost. They run on other threads,
            // which is why Append and Snapshot lock the builder.
            process.OutputDataReceived += (_, e) => Append(output, e.Data);
            process.ErrorDataReceived += (_, e) => Append(error, e.Data);
        }

        try
        {
            process.Start();
        }
        catch (Exception exception) when (exception is InvalidOperationException or Win32Exception)
        {
            // A failed start disposes the process and reports only process_start_failed, not the
            // underlying system error.
            process.Dispose();
            throw new ConfiguredProcessException(
                "process_start_failed",
                "The configured process could not be started.");
        }

        // Reading starts only after Start, and only when Run redirected the streams; Start leaves
        // them unredirected.
        if (startInfo.RedirectStandardOutput)
        {
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        return process;
    }

    /// <summary>Keeps at most MaximumOutputCharacters, so a reply stays within the browser's frame limit.</summary>
    private static void Append(StringBuilder target, string? line)
    {
        if (line is null)
        {
            return;
        }

        lock (target)
        {
            // Example: with 131000 characters held and a 100-character line arriving, only 72
            // characters are appended plus a line break. From then on the length is at the cap, so
            // later lines are dropped.
            if (target.Length < MaximumOutputCharacters)
            {
                target.AppendLine(line.Length > MaximumOutputCharacters - target.Length
                    ? line.Substring(0, MaximumOutputCharacters - target.Length)
                    : line);
            }
        }
    }

    private static string Snapshot(StringBuilder target)
    {
        // Takes the same lock as Append, so the copy never sees a half-appended line.
        lock (target)
        {
            return target.ToString();
        }
    }

    private static void TryKill(Process process)
    {
        try
        {
            // Kills the whole process tree, so child processes started by the program are stopped
            // too.
            process.Kill(entireProcessTree: true);
        }
        catch (Exception exception) when (exception is InvalidOperationException or Win32Exception)
        {
            // The program ended by itself in the meantime.
        }
    }

    private static List<ConfiguredProcessArtifactResult> CollectArtifacts(
        ConfiguredProcessAction action,
        IReadOnlyDictionary<string, string> values)
    {
        var artifacts = new List<ConfiguredProcessArtifactResult>();
        // Artifacts follow the policy's order. Each path gets placeholder and environment
        // expansion and must be absolute.
        foreach (var artifact in action.Artifacts)
        {
            var file = new FileInfo(ResolveLocalPath(artifact.Path, values));
            if (!file.Exists)
            {
                // A missing required file aborts Run with artifact_missing before any upload. A
                // missing optional file is skipped.
                if (artifact.Required)
                {
                    throw new ConfiguredProcessException(
                        "artifact_missing",
                        "A required artifact of the configured process was not produced.");
                }
                continue;
            }

            // A non-blank FileName in the policy renames the file for upload; otherwise the name
            // on disk is used.
            artifacts.Add(new ConfiguredProcessArtifactResult(
                file.FullName,
                string.IsNullOrWhiteSpace(artifact.FileName) ? file.Name : artifact.FileName,
                file.Length));
        }

        return artifacts;
    }

    /// <summary>
    /// A missing manifest file means the program wrote none. Linked attachments must name
    /// existing files and are accepted only where the policy allows dynamic attachments.
    /// </summary>
    private static ConfiguredProcessCompletionResult? ReadCompletionManifest(
        ConfiguredProcessCompletionManifest policy,
        IReadOnlyDictionary<string, string> values)
    {
        var path = ResolveLocalPath(policy.Path, values);
        if (!File.Exists(path))
        {
            return null;
        }

        ConfiguredProcessCompletionResult? manifest;
        try
        {
            manifest = JsonSerializer.Deserialize<ConfiguredProcessCompletionResult>(
                File.ReadAllText(path),
                NativeMessageJson.Options);
        }
        catch (Exception exception) when (
            exception is IOException or UnauthorizedAccessException or JsonException)
        {
            // An unreadable or malformed file is treated as a null manifest and ends in
            // completion_manifest_invalid below, unlike a file that does not exist.
            manifest = null;
        }

        // Rejects a wrong schema, any linked attachments when the policy forbids them, and any
        // null entry or attachment path that does not exist.
        if (manifest is null ||
            !string.Equals(manifest.Schema, ConfiguredProcessCompletionResult.CurrentSchema, StringComparison.Ordinal) ||
            (manifest.LinkedAttachments.Count > 0 && !policy.AllowDynamicAttachments) ||
            manifest.LinkedAttachments.Any(file => file is null || !File.Exists(file.FilePath)))
        {
            throw new ConfiguredProcessException(
                "completion_manifest_invalid",
                "The completion manifest of the configured process is invalid.");
        }

        // Builds a fresh object, so UploadArtifacts keeps its empty default and each attachment's
        // Length is read from disk.
        return new ConfiguredProcessCompletionResult
        {
            Schema = manifest.Schema,
            Result = manifest.Result,
            Remarks = manifest.Remarks,
            Attributes = manifest.Attributes,
            LinkedAttachments = manifest.LinkedAttachments
                .Select(file => file with { Length = new FileInfo(file.FilePath).Length })
                .ToArray()
        };
    }

    private static string ResolveLocalPath(string template, IReadOnlyDictionary<string, string> values)
    {
        // Placeholders are filled first and environment variables are expanded afterwards. The
        // result must be fully qualified, and GetFullPath then normalizes segments such as "..".
        var path = Environment.ExpandEnvironmentVariables(ReplacePlaceholders(template, values));
        if (!Path.IsPathFullyQualified(path))
        {
            throw new ConfiguredProcessException(
                "invalid_policy_path",
                "A path of the configured process action is not absolute.");
        }

        return Path.GetFullPath(path);
    }

    /// <summary>
    /// Sends the files and the manifest to the server in one multipart request, authorized by the
    /// one-use ticket; the upload URL must lie on the calling page's origin.
    /// </summary>
    private void Upload(
        ConfiguredProcessArtifactUpload upload,
        IReadOnlyList<ConfiguredProcessArtifactResult> artifacts,
        ConfiguredProcessCompletionResult? manifest)
    {
        if (!RegexSource.SessionToken().IsMatch(upload.Token ?? string.Empty) ||
            !Uri.TryCreate(upload.Url, UriKind.Absolute, out var url) ||
            url.Scheme is not ("http" or "https") ||
            !Uri.TryCreate(upload.CallerOrigin, UriKind.Absolute, out var origin) ||
            !string.Equals(
                url.GetLeftPart(UriPartial.Authority),
                origin.GetLeftPart(UriPartial.Authority),
                StringComparison.OrdinalIgnoreCase))
        {
            throw new ConfiguredProcessException(
                "artifact_upload_invalid",
                "The artifact upload target is invalid.");
        }

        // Each artifact is read whole into memory and added as a part named files, under its
        // upload name.
        using var content = new MultipartFormDataContent();
        foreach (var artifact in artifacts)
        {
            content.Add(new ByteArrayContent(File.ReadAllBytes(artifact.FullPath)), "files", artifact.FileName);
        }

        if (manifest is not null)
        {
            // The manifest is serialized with the same JSON options and sent as a text part named
            // completionManifest.
            content.Add(
                new StringContent(JsonSerializer.Serialize(manifest, NativeMessageJson.Options)),
                "completionManifest");
        }

        using var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
        // The ticket travels in a Bearer authorization header.
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", upload.Token);
        try
        {
            // Waits synchronously for the response. A non-success status becomes
            // artifact_upload_failed.
            using var response = _httpClient.SendAsync(message).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                throw new ConfiguredProcessException(
                    "artifact_upload_failed",
                    "The server refused the artifacts of the configured process.");
            }
        }
        catch (HttpRequestException)
        {
            // A network failure is reported with the same code as a refusal, but with a different
            // message.
            throw new ConfiguredProcessException(
                "artifact_upload_failed",
                "The artifacts of the configured process could not be uploaded.");
        }
    }
}
