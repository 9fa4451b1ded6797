using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SybeNix.LocalBridge.Execution;

public sealed class ConfiguredProcessRequest
{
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

    public bool CollectCompletionManifest { get; set; }

    public ConfiguredProcessArtifactUpload? ArtifactUpload { get; set; }
}

public sealed class ConfiguredProcessArtifactUpload
{
    public string Url { get; set; } = string.Empty;

    public string Token { get; set; } = string.Empty;

    public string CallerOrigin { get; set; } = string.Empty;
}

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
    public int ArtifactCount { get; init; }

    public bool HasCompletionManifest { get; init; }

    public bool CompletionManifestHasResult { get; init; }

    /// <summary>
    /// Kept out of the serialized result by JsonIgnore; the caller sees only ArtifactCount, while
    /// this list keeps local paths for upload.
    /// </summary>
    [JsonIgnore]
    public IReadOnlyList<ConfiguredProcessArtifactResult> LocalArtifacts { get; init; } =
        [];

    [JsonIgnore]
    public ConfiguredProcessCompletionResult? LocalCompletionManifest { get; init; }
}

public sealed record ConfiguredProcessArtifactResult(
    [property: JsonIgnore] string FullPath,
    string FileName,
    long Length);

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

public sealed record ConfiguredProcessCompletionLinkedAttachment(
    string FilePath,
    string FileName,
    [property: JsonIgnore] long Length);

public sealed record ConfiguredProcessStartResult(
    string ActionId,
    int ProcessId,
    long DurationMilliseconds);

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
