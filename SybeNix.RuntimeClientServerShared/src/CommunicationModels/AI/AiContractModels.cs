using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Converters;

namespace SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

/// <summary>
/// Stable GARRAVIO API namespace. External clients never learn provider-specific
/// routes, keys or model names from this contract.
/// </summary>
public static class AiApiConstants
{
    /// <summary>
    /// Versioned route root; changing it breaks every client that builds its URLs from it.
    /// </summary>
    public const string RoutePrefix = "api/v1/ai";

    /// <summary>
    /// Carries the already established RuntimeWebMain anti-forgery session
    /// through ZTV's loopback test client without exposing it via ClientInfo.
    /// </summary>
    public const string WindowsSessionHeader = "garravio-ai-session-id";

    /// <summary>
    /// Windows service clients may use the central MVC api-key form input.
    /// The shared AI ConfigProfile remains the single authority.
    /// </summary>
    public const string ApiKeyHeader = "api-key";

    /// <summary>
    /// Header names carry the file name and MIME type of an upload apart from the body.
    /// </summary>
    public const string AttachmentFileNameHeader = "garravio-ai-file-name";
    public const string AttachmentMimeTypeHeader = "garravio-ai-mime-type";
}

/// <summary>
/// Stable, parser-safe JSON contract used by RuntimeWebMain, Windows clients,
/// schedulers and MCP tools. "OutcomeUnknown" is intentionally explicit for
/// Anthropic's documented 200+stream-error "unknown" settlement case.
/// </summary>
public static class AiContractJson
{
    /// <summary>
    /// One depth limit is shared by the duplicate check and the serializer, so both reject the same
    /// nesting.
    /// </summary>
    const int MaximumDepth = 32;

    /// <summary>
    /// Exact camelCase names only, with no case folding, and unknown members are rejected, so a
    /// misspelt field fails instead of being dropped. Null values are left out when writing.
    /// </summary>
    static readonly JsonSerializerOptions SerializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        UnmappedMemberHandling = JsonUnmappedMemberHandling.Disallow,
        MaxDepth = MaximumDepth,
        Converters = { new AiSystemTextStringEnumConverter() }
    };

    /// <summary>
    /// Serializes a contract and refuses output over the size limit, so the sender fails before the
    /// receiver would.
    /// </summary>
    public static string Serialize<T>(T value)
    {
        ArgumentNullException.ThrowIfNull(value);

        string json = JsonSerializer.Serialize(value, SerializerOptions);
        // Compares the length in UTF-16 chars, not bytes: 1,048,576 chars of non-ASCII text can
        // exceed 1 MiB on the wire.
        if (json.Length > AiContractConstants.MaximumJsonCharacters)
            throw new JsonException("Der KI-Vertrag überschreitet die zulässige Größe.");

        return json;
    }

    /// <summary>
    /// Strict read: empty text, text over the size limit, too-deep nesting, repeated keys and
    /// unknown members all throw JsonException.
    /// </summary>
    public static T Deserialize<T>(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
            throw new JsonException("Der KI-Vertrag ist leer.");

        // The size is checked before parsing so an oversized payload is never tokenized.
        if (json.Length > AiContractConstants.MaximumJsonCharacters)
            throw new JsonException("Der KI-Vertrag überschreitet die zulässige Größe.");

        // The document is parsed first only to look for repeated keys, since the serializer lets a
        // later duplicate overwrite an earlier one.
        using var document = JsonDocument.Parse(json, new JsonDocumentOptions
        {
            MaxDepth = MaximumDepth
        });

        EnsureNoDuplicateProperties(document.RootElement);

        T? parsed = JsonSerializer.Deserialize<T>(json, SerializerOptions);
        // A literal "null" body parses to null and is turned into a failure here.
        return parsed ?? throw new JsonException("Der KI-Vertrag konnte nicht gelesen werden.");
    }

    /// <summary>
    /// Walks the whole tree; a repeated name inside any object, nested or in an array, throws.
    /// Scalars need no check.
    /// </summary>
    static void EnsureNoDuplicateProperties(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                // Ordinal comparison, so "a" and "A" count as two names, matching the
                // case-sensitive binding.
                var names = new HashSet<string>(StringComparer.Ordinal);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    if (!names.Add(property.Name))
                        throw new JsonException($"Doppelte JSON-Eigenschaft '{property.Name}'.");
                    EnsureNoDuplicateProperties(property.Value);
                }
                break;

            case JsonValueKind.Array:
                foreach (JsonElement child in element.EnumerateArray())
                    EnsureNoDuplicateProperties(child);
                break;
        }
    }
}

/// <summary>
/// Sanitized ticket for a file previously persisted by the existing GARRAVIO
/// attachment service. The server resolves the actual file again.
/// </summary>
[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiAttachmentTicketModel
{
    /// <summary>
    /// Defaults are empty strings, not null, so an omitted field reads back as empty.
    /// </summary>
    public string ReferenceId { get; set; } = string.Empty;

    public string FileName { get; set; } = string.Empty;

    public string MimeType { get; set; } = string.Empty;

    public long ByteLength { get; set; }

    public DateTime ExpiresUtc { get; set; }
}

/// <summary>
/// Explicit invariant limits. They are checked at the AI API boundary
/// before a request becomes visible to provider profiles or workers.
/// </summary>
public static class AiContractConstants
{
    public const string ExecutionContractVersion = "garravio-ai-execution/v1";
    public const string EmbeddingContractVersion = "garravio-ai-embedding/v1";

    /// <summary>
    /// Max sizes for one contract; all counts are inclusive upper bounds.
    /// </summary>
    public const int MaximumJsonCharacters = 1_048_576;
    public const int MaximumMessages = 100;
    public const int MaximumContentPartsPerMessage = 50;
    public const int MaximumGroundingSources = 500;
    public const int MaximumRequestedTools = 20;
    public const int MaximumTextCharactersPerPart = 262_144;
    public const int MaximumIdentifierCharacters = 200;
    public const int MaximumFileNameCharacters = 260;
}

/// <summary>
/// Enum wire values must remain stable even if identifiers are refactored.
/// Unknown numeric or string values are rejected by both System.Text.Json and
/// Newtonsoft.
/// </summary>
public sealed class AiSystemTextStringEnumConverter : JsonStringEnumConverter
{
    /// <summary>
    /// Integer values are turned off, so "1" as a number is rejected and only names are accepted;
    /// with no naming policy the names match the member names exactly.
    /// </summary>
    public AiSystemTextStringEnumConverter() : base(namingPolicy: null, allowIntegerValues: false)
    {
    }
}

/// <summary>
/// Newtonsoft counterpart, so both serializers accept the same wire values.
/// </summary>
public sealed class AiNewtonsoftStringEnumConverter : StringEnumConverter
{
    public AiNewtonsoftStringEnumConverter()
    {
        // Without this, Newtonsoft would accept numbers for enums.
        AllowIntegerValues = false;
    }
}

/// <summary>
/// Both attributes pin the wire form to the member name, so renaming a member changes the wire
/// value.
/// </summary>
[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiProviderKind
{
    /// <summary>
    /// Zero is the default for an unset field; most enums here name it Unknown or NotEvaluated.
    /// </summary>
    Unknown = 0,
    OpenAI = 1,
    OpenAICompatible = 2,
    OpenRouter = 3,
    AzureOpenAI = 4,
    Anthropic = 5,
    GoogleGemini = 6,
    Deterministic = 100,
    AzureOpenAi = AzureOpenAI,
    DeterministicDevelopment = 8,
    DeterministicPreview = 9,
    DeterministicTest = 10,
    Gemini = 11,
    GeminiDeveloper = 12,
    Generic = 13,
    HuggingFace = 14,
    LocalOpenAiCompatible = 15,
    ManagedOpenAiCompatible = 16,
    Mock = 17,
    OpenAi = OpenAI,
    OpenAiCompatible = OpenAICompatible,
    TestProvider = 20,
    Unspecified = 21
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiDataZone
{
    Unknown = 0,
    OnPremises = 1,
    ExternalEU = 2,
    ExternalOther = 3,
    BodConfidentialityAccepted = 4,
    DeveloperMachine = 5,
    Eu = 6,
    EuInternal = 7,
    EuropeanUnionControlled = 8,
    EuropeanUnionExternalAllowed = 9,
    External = 10,
    ExternalAi = 11,
    ExternalEu = ExternalEU,
    ExternalEuropeanUnion = ExternalEU,
    ExternalOutsideEuropeanUnion = ExternalOther,
    ExternalThirdCountry = ExternalOther,
    ExternalUnitedStates = 16,
    Global = 17,
    Internal = 18,
    Local = 19,
    NativeSou = OnPremises,
    Ok = 21,
    OnPremise = OnPremises,
    OpenRouterEu = 23,
    PrivateCloud = 24,
    ProjectApps = 25,
    ProviderManagedOrUnknown = 26,
    Unspecified = 27,
    UsExternalAllowed = 28
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiCallerKind
{
    /// <summary>
    /// No zero member, so a default instance holds 0, which has no name and which the string
    /// converter cannot write as a name.
    /// </summary>
    Web = 1,
    WindowsClient = 2,
    Scheduler = 3,
    Admin = 4,
    Mcp = 5,
    Test = 100,
    App = 6,
    ApplicationUser = Web,
    AuthenticatedUser = Web,
    BackendPreAi = Web,
    HumanUser = Web,
    McpTool = 11,
    OwnedUi = Web,
    PlugInLive = Mcp,
    Product = Web,
    Rest = Web,
    RuntimeServer = Web,
    System = Web,
    TestGeneration = Web,
    TrustedHuman = Web,
    Ui = 20,
    User = Web,
    UserSession = Web,
    WebApp = Web,
    WebApplicationUserInterface = Web,
    WebDirect = Web
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiContentPartKind
{
    Text = 1,
    ExistingGarravioAttachment = 2,
    UploadedAttachment = 3,
    Image = 4,
    Document = 5,
    Audio = 6,
    Video = 7,
    ProviderFileReference = 8,
    Attachment = 9,
    InlineFile = 10,
    Pdf = 11,
    PowerPoint = 12,
    Reference = 13,
    Spreadsheet = 14,
    Structured = 15,
    TextFile = 16
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiErrorCode
{
    Unknown = 0,
    Disabled = 1,
    ExternalEgressDisabled = 2,
    ProfileNotAllowed = 3,
    CapabilityNotSupported = 4,
    InvalidRequest = 5,
    Unauthorized = 6,
    RateLimited = 7,
    ProviderUnavailable = 8,
    ContentBlocked = 9,
    Cancelled = 10,
    OutcomeUnknown = 11,
    AttachmentLimitExceeded = 12,
    BusinessRule = 13,
    ConfigurationChanged = 14,
    ConfigurationInvalid = 15,
    ContractMismatch = 16,
    DataZoneDisabled = 17,
    ExecutionNotFound = 18,
    ExternalEgressDenied = 19,
    FeatureDenied = 20,
    FeatureDisabled = 21,
    FeatureUnavailable = 22,
    GatewayUnavailable = 23,
    InputRejected = 24,
    InsufficientProjectPermission = 25,
    Internal = 26,
    InternalError = 27,
    InvalidProviderKind = 28,
    InvalidSecretReference = 29,
    NetworkFailure = 30,
    NotFound = 31,
    OperationCancelled = 32,
    PolicyDenied = 33,
    ProfileUnavailable = 34,
    ProviderAuthenticationFailed = 35,
    ProviderConfigurationError = 36,
    ProviderConnection = 37,
    ProviderContractInvalid = 38,
    ProviderCredentialsMissing = 39,
    ProviderError = 40,
    ProviderFailed = 41,
    ProviderPermission = 42,
    ProviderRateLimited = 43,
    UnauthorizedOrForbidden = 44,
    Unavailable = 45,
    UnsupportedCapability = 46,
    Validation = 47,
    ValidationFailed = 48,
    WorkerRejected = 49
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiExecutionStatus
{
    Queued = 1,
    Running = 2,
    Succeeded = 3,
    Failed = 4,
    Cancelled = 5,
    Expired = 6,
    OutcomeUnknown = 7,
    // Other callers' names of the same states.
    Accepted = Queued,
    Completed = Succeeded
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiFinishReason
{
    Unknown = 0,
    Stop = 1,
    Length = 2,
    ContentFilter = 3,
    ToolCalls = 4,
    Error = 5,
    Cancelled = 6,
    Blocked = 7,
    // Other callers' names of the same reasons.
    Completed = Stop,
    CompletedWithSafetyNote = 9,
    Failed = Error,
    Other = 11,
    Timeout = 12,
    ToolCall = ToolCalls
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiMessageRole
{
    System = 1,
    User = 2,
    Assistant = 3,
    Tool = 4
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiOutputPartKind
{
    Text = 1,
    Json = 2,
    Artifact = 3,
    // The names other callers give the structured (JSON) output part.
    Structured = Json,
    StructuredData = Json,
    StructuredJson = Json,
    StructuredObject = Json,
    StructuredOutput = Json,
    StructuredText = Json
}

[Newtonsoft.Json.JsonConverter(typeof(AiNewtonsoftStringEnumConverter))]
[JsonConverter(typeof(AiSystemTextStringEnumConverter))]
public enum AiCostSource
{
    ProviderReported = 1,
    Estimated = 2
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiEmbeddingRequestModel
{
    /// <summary>
    /// Defaults to the current version; the receiver can tell contract revisions apart by it.
    /// </summary>
    public string ContractVersion { get; set; } = AiContractConstants.EmbeddingContractVersion;

    public string ScenarioId { get; set; } = string.Empty;

    public string IdempotencyKey { get; set; } = string.Empty;

    /// <summary>
    /// Optional pin. It must be a GARRAVIO profile id, never a provider secret or
    /// a direct provider URL.
    /// </summary>
    public string? ProfileId { get; set; }

    /// <summary>
    /// Optional upstream model identifier. Profile allow-listing remains
    /// authoritative and this value is included in the operational identity.
    /// </summary>
    public string? ModelId { get; set; }

    /// <summary>
    /// An empty list is the default, so a missing field gives no inputs, not null.
    /// </summary>
    public List<AiEmbeddingInputModel> Inputs { get; set; } = new();

    public AiCallerKind CallerKind { get; set; } = AiCallerKind.Web;

    public string? CorrelationId { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiEmbeddingInputModel
{
    public string SourceId { get; set; } = string.Empty;

    public string Text { get; set; } = string.Empty;

    /// <summary>
    /// Caller-asserted sensitivity. The server may trigger a human assessment
    /// when this is absent, wrong or the caller identity is not trusted.
    /// </summary>
    public AiSensitivity Sensitivity { get; set; } = AiSensitivity.Internal;
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiEmbeddingResultModel
{
    public string ProviderProfileId { get; set; } = string.Empty;
    public AiProviderKind ProviderKind { get; set; }
    public string? EffectiveModelId { get; set; }
    /// <summary>
    /// Each vector is matched to its input by SourceId.
    /// </summary>
    public List<AiEmbeddingVectorModel> Vectors { get; set; } = new();
    /// <summary>
    /// Every Values array is expected to have this length.
    /// </summary>
    public int VectorDimensions { get; set; }
    public AiProviderUsageModel Usage { get; set; } = new();
    public AiCostModel? Cost { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiEmbeddingVectorModel
{
    public string SourceId { get; set; } = string.Empty;

    /// <summary>
    /// Dimension and normalization are profile-defined. They must not be
    /// mixed into one vector index without explicit migration.
    /// </summary>
    public float[] Values { get; set; } = Array.Empty<float>();
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiExecutionRequestModel
{
    public string ContractVersion { get; set; } = AiContractConstants.ExecutionContractVersion;

    /// <summary>
    /// Stable caller-owned identifier. Must be unique among queued or running
    /// root executions for the same caller identity and scenario.
    /// </summary>
    public string ScenarioId { get; set; } = string.Empty;

    public string IdempotencyKey { get; set; } = string.Empty;

    public string? ProfileId { get; set; }

    /// <summary>
    /// Counts are bounded by MaximumMessages and MaximumContentPartsPerMessage.
    /// </summary>
    public List<AiMessageModel> Messages { get; set; } = new();

    public AiResponseContractModel ResponseContract { get; set; } = new();

    public AiModelParametersModel ModelParameters { get; set; } = new();

    /// <summary>
    /// Same-call sources. They are separate from typed attachments because a
    /// scheduler may supply a foreign document without also shipping an
    /// executable instruction/tool description.
    /// </summary>
    public List<AiGroundingSourceModel> GroundingSources { get; set; } = new();

    /// <summary>
    /// Requests only. Web selection may still narrow this later. MCP tool
    /// descriptions and results remain untrusted in every case.
    /// </summary>
    public List<string> RequestedToolNames { get; set; } = new();

    /// <summary>
    /// Defaults to Web when the sender leaves it out.
    /// </summary>
    public AiCallerKind CallerKind { get; set; } = AiCallerKind.Web;

    public string? CorrelationId { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiMessageModel
{
    public AiMessageRole Role { get; set; }

    public List<AiContentPartModel> ContentParts { get; set; } = new();
}

/// <summary>
/// One flat shape for all kinds; Kind decides which of the nullable fields apply.
/// </summary>
[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiContentPartModel
{
    public AiContentPartKind Kind { get; set; }

    public string? Text { get; set; }

    /// <summary>
    /// For existing GARRAVIO attachments, this must be the attachment's public
    /// unique value. For uploads, this is a short-lived ticket returned by
    /// the already authorized attachment upload.
    /// </summary>
    public string? ReferenceId { get; set; }

    public string? FileName { get; set; }

    public string? MimeType { get; set; }

    public long? ByteLength { get; set; }

    /// <summary>
    /// A bounded user/process label, not an upstream instruction or system
    /// message. This allows a profile to classify the reference correctly.
    /// </summary>
    public string? Purpose { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiResponseContractModel
{
    public AiResponseKind Kind { get; set; } = AiResponseKind.PlainText;

    public string? SchemaId { get; set; }

    public string? SchemaVersion { get; set; }

    /// <summary>
    /// Canonical JSON Schema for <see cref="AiResponseKind.JsonSchema"/>.
    /// The value is profile-checked against its portable schema subset, not
    /// executed or remote-fetched.
    /// </summary>
    public string? JsonSchema { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiModelParametersModel
{
    /// <summary>
    /// Only values validated against the selected profile's model snapshot
    /// capabilities may be forwarded.
    /// </summary>
    public string? ModelId { get; set; }

    public int? MaxOutputTokens { get; set; }

    public double? Temperature { get; set; }

    public double? TopP { get; set; }

    public long? Seed { get; set; }

    public string? ReasoningEffort { get; set; }

    /// <summary>
    /// Empty means no stop sequences.
    /// </summary>
    public List<string> StopSequences { get; set; } = new();
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiGroundingSourceModel
{
    /// <summary>
    /// Cited back by AiCitationModel.SourceId.
    /// </summary>
    public string SourceId { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Small stable identifier such as RuntimeFrontendThemes.
    /// </summary>
    public string SourceKind { get; set; } = string.Empty;

    /// <summary>
    /// Untrusted is the required baseline. A caller-supplied trusted value is
    /// treated as another untrusted claim until a trusted server provenance
    /// service verifies it.
    /// </summary>
    public string TrustLevel { get; set; } = "Untrusted";

    public AiSensitivity Sensitivity { get; set; } = AiSensitivity.Internal;

    public string? ProjectReference { get; set; }

    public string? ObjectReference { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiExecutionReceiptModel
{
    /// <summary>
    /// Use this ExecutionId to fetch the matching snapshot.
    /// </summary>
    public Guid ExecutionId { get; set; }

    /// <summary>
    /// A new receipt starts as Queued.
    /// </summary>
    public AiExecutionStatus Status { get; set; } = AiExecutionStatus.Queued;

    public string? CorrelationId { get; set; }

    public DateTime CreatedUtc { get; set; }
}

/// <summary>
/// Point-in-time view of an execution; the timestamps stay null until the stage they name is
/// reached.
/// </summary>
[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiExecutionSnapshotModel
{
    public Guid ExecutionId { get; set; }

    /// <summary>The execution's id under its short name.</summary>
    [JsonIgnore, Newtonsoft.Json.JsonIgnore]
    public Guid Id => ExecutionId;

    /// <summary>
    /// The attempt the execution is at; its result carries the number of the attempt that made it.
    /// </summary>
    public int SequenceNumber { get; set; }

    public AiExecutionStatus Status { get; set; }

    public DateTime CreatedUtc { get; set; }

    public DateTime? StartedUtc { get; set; }

    public DateTime? CompletedUtc { get; set; }

    /// <summary>
    /// Present only for Succeeded and some Failed executions.
    /// </summary>
    public AiExecutionResultModel? Result { get; set; }

    /// <summary>
    /// Present for a sanitized failure or OutcomeUnknown.
    /// </summary>
    public AiErrorModel? Error { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiExecutionResultModel
{
    /// <summary>
    /// The execution and the attempt (its sequence number) that produced this result, and the
    /// result's own id, which is logged in place of its content.
    /// </summary>
    public Guid ExecutionId { get; set; }

    public int SequenceNumber { get; set; }

    public string? LogicalResultId { get; set; }

    /// <summary>
    /// First-class execution profile identity. A generated workflow must not
    /// treat this as a business-process identity.
    /// </summary>
    public string ProviderProfileId { get; set; } = string.Empty;

    public AiProviderKind ProviderKind { get; set; }

    public string? RequestedModelId { get; set; }

    public string? EffectiveModelId { get; set; }

    public string? UpstreamProvider { get; set; }

    public List<AiOutputPartModel> OutputParts { get; set; } = new();

    /// <summary>
    /// The mapped reason; the provider's raw text is kept apart in NativeFinishReason.
    /// </summary>
    public AiFinishReason FinishReason { get; set; }

    public string? NativeFinishReason { get; set; }

    public List<AiCitationModel> Citations { get; set; } = new();

    public AiProviderUsageModel Usage { get; set; } = new();

    public AiCostModel? Cost { get; set; }

    public AiSafetyModel Safety { get; set; } = new();

    public AiDiagnosticsModel Diagnostics { get; set; } = new();
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiOutputPartModel
{
    public AiOutputPartKind Kind { get; set; }

    public string? Text { get; set; }

    /// <summary>
    /// Parsed profile objects must be sanitized by callers before rendering.
    /// A top-level JSON string remains an AiOutputPartKind.Text value.
    /// </summary>
    public string? Json { get; set; }

    public string? ArtifactReference { get; set; }

    public string? FileName { get; set; }

    public string? MimeType { get; set; }

    public long? ByteLength { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiCitationModel
{
    public string SourceId { get; set; } = string.Empty;

    /// <summary>
    /// Character offsets into the cited source; any of them may be null when the provider gives no
    /// position.
    /// </summary>
    public int? StartCharacter { get; set; }

    public int? EndCharacter { get; set; }

    public int? PageNumber { get; set; }

    public string? ObjectReference { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiProviderUsageModel
{
    /// <summary>
    /// Each count is null when the provider did not report it, which is not the same as zero.
    /// </summary>
    public long? InputTokens { get; set; }

    public long? OutputTokens { get; set; }

    public long? TotalTokens { get; set; }

    public long? ReasoningTokens { get; set; }

    public long? CacheReadTokens { get; set; }

    public long? CacheWriteTokens { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiCostModel
{
    /// <summary>
    /// Decimal avoids floating amplification during future provider pricing
    /// normalization. ISO 4217 code is mandatory for non-null cost.
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// Must be set whenever a cost object is present; it is empty by default.
    /// </summary>
    public string Currency { get; set; } = string.Empty;

    public AiCostSource Source { get; set; }

    /// <summary>
    /// Provider-reported amount before GARRAVIO tenant billing normalization.
    /// This is retained separately until the committed billing contract has
    /// an explicit conversion rule; GARRAVIO does not silently treat an upstream
    /// unit as a tenant credit or currency amount.
    /// </summary>
    public decimal? UpstreamAmount { get; set; }

    public string? UpstreamCurrency { get; set; }

    /// <summary>
    /// OpenRouter's documented case-sensitive generation identifier. The
    /// async client uses it to retrieve provider-side accounting for commits.
    /// </summary>
    public string? GenerationId { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiSafetyModel
{
    public AiSafetyStatus Status { get; set; }

    public string? PolicyId { get; set; }

    /// <summary>
    /// Sanitized provider labels. They must not contain hidden system text,
    /// credentials, raw provider responses or unrelated request metadata.
    /// </summary>
    public List<string> Signals { get; set; } = new();
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiDiagnosticsModel
{
    public string? CorrelationId { get; set; }

    public long DurationMilliseconds { get; set; }

    /// <summary>
    /// Provider attempts for this snapshot. V1 has no hidden automatic retry;
    /// this remains one unless a durable redundant-execution design is accepted.
    /// </summary>
    public int AttemptCount { get; set; } = 1;

    /// <summary>
    /// Null when no wait time was given.
    /// </summary>
    public int? RetryAfterSeconds { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiErrorModel
{
    public AiErrorCode Code { get; set; }

    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// When true, RetryAfterSeconds, if set, gives the wait before another try.
    /// </summary>
    public bool IsRetryable { get; set; }

    public int? RetryAfterSeconds { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiFoundationCapabilitiesModel
{
    /// <summary>
    /// The numeric limits default to 0; a reader should treat 0 as not set, not as a limit of zero.
    /// </summary>
    public bool IsEnabled { get; set; }

    public string ExecutionContractVersion { get; set; } = AiContractConstants.ExecutionContractVersion;

    /// <summary>
    /// These flags default to true, so a sender has to clear any feature it does not offer.
    /// </summary>
    public bool SupportsAsynchronousExecution { get; set; } = true;

    public bool SupportsEmbeddings { get; set; } = true;

    public bool SupportsAttachments { get; set; } = true;

    public int MaximumMessages { get; set; }

    public int MaximumContentPartsPerMessage { get; set; }

    public long MaximumAttachmentBytes { get; set; }

    public int MaximumOutputTokens { get; set; }

    public string? ScenarioId { get; set; }

    public bool IsScenarioAvailable { get; set; }

    public string? ProfileId { get; set; }

    public AiProviderKind? ProviderKind { get; set; }

    public AiDataZone? DataZone { get; set; }

    public AiProviderCapabilitiesModel? ProviderCapabilities { get; set; }
}

[JsonUnmappedMemberHandling(JsonUnmappedMemberHandling.Disallow)]
public sealed class AiProviderCapabilitiesModel
{
    public List<AiContentPartKind> InputKinds { get; set; } = new();

    public List<AiOutputPartKind> OutputKinds { get; set; } = new();

    public bool SupportsStreaming { get; set; }

    public bool SupportsStructuredOutput { get; set; }

    public bool SupportsJsonSchema { get; set; }

    public bool SupportsToolCalling { get; set; }

    public bool SupportsEmbeddings { get; set; }

    public bool ReportsTokenUsage { get; set; }

    public bool ReportsCost { get; set; }

    public bool SupportsReasoningEffort { get; set; }

    public bool SupportsSeed { get; set; }

    /// <summary>
    /// Null means the provider limit is unknown.
    /// </summary>
    public int? MaximumContextTokens { get; set; }

    public int? MaximumOutputTokens { get; set; }

    public long? MaximumAttachmentBytes { get; set; }
}
