/*
 * Sends chat-completion and embedding requests to an OpenAI-style HTTP endpoint and turns the
 * answers into the application's result models. ExecuteAsync builds the body with
 * CreateChatRequestJson, posts it through SendAsync and reads the answer with ParseChatResponse.
 * EmbedAsync follows the same path with its own body and parsing, and ProbeAsync wraps
 * ExecuteAsync around a tiny fixed request. Before each call GetBaseUri validates the profile's
 * base URL; SendAsync then adds the bearer secret, maps non-success statuses through
 * CreateStatusException and bounds the body it reads. Answers of unexpected shape are rewrapped as
 * AiProviderException with ProviderFailed, and the static members keep no state between calls.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Providers.Discovery;
using SybeNix.WebMvcApplication.Code.AI.Transport;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Providers.OpenAICompatible;

/// <summary>
/// Adapter for any endpoint that speaks the OpenAI wire format: chat requests go to the profile's
/// base URL + "/chat/completions", embeddings to "/embeddings", with the profile secret as bearer
/// token. The other OpenAI-style adapters build their requests and read their answers through the
/// shared static members.
/// </summary>
public sealed class OpenAiCompatibleProviderAdapter(
    IHttpClientFactory httpClientFactory,
    ILogger<OpenAiCompatibleProviderAdapter>? logger = null)
    : IAiProviderAdapter,
      IAiEmbeddingProviderAdapter
{
    /// <summary>
    /// Upper bound of 4 MiB (4 * 1024 * 1024 = 4,194,304 bytes) that SendAsync passes to
    /// AiHttpContentReader.ReadUtf8Async for every response body.
    /// </summary>
    private const int MaximumResponseBytes = 4 * 1024 * 1024;

    /// <summary>
    /// Compact, non-indented options used whenever a request body is turned into a string here.
    /// </summary>
    public static readonly JsonSerializerOptions WireJsonOptions = new() { WriteIndented = false };

    public AiProviderKind Kind => AiProviderKind.OpenAiCompatible;

    /// <summary>
    /// A minimal real chat call (16 output tokens, temperature 0): success proves endpoint,
    /// credentials and model together.
    /// </summary>
    public async Task<AiProviderProbeResult> ProbeAsync(AiResolvedProfile profile, CancellationToken cancellationToken)
    {
        // Only AiProviderException becomes a failed probe result; an ArgumentNullException for a
        // null profile, or a cancellation, reaches the caller.
        try
        {
            // No response contract is set, so the answer is read as plain text and its content is
            // never checked; any well-formed successful answer passes the probe.
            await ExecuteAsync(new AiProviderRequest
            {
                Request = new AiExecutionRequestModel
                {
                    ScenarioId = "provider-probe",
                    IdempotencyKey = "provider-probe",
                    ModelParameters = new AiModelParametersModel { MaxOutputTokens = 16, Temperature = 0 }
                },
                Messages = [new AiProviderMessage { Role = AiMessageRole.User, ContentParts = [new AiProviderContentPart { Kind = AiContentPartKind.Text, Text = "Reply with OK." }] }]
            }, profile, cancellationToken);
            // The capabilities are copied from the profile's configuration, not detected from the
            // answer.
            return new AiProviderProbeResult
            {
                IsSuccess = true,
                Message = AiProviderLocalization.CompatibleProbeSucceeded,
                Capabilities = CloneCapabilities(profile.Profile.ConfiguredCapabilities)
            };
        }
        catch (AiProviderException exception)
        {
            logger?.LogWarning(exception, "OpenAI-compatible provider probe was rejected for profile {ProfileId}.", profile?.Profile?.ProfileId);
            // The localized failure prefix and the exception's own message are joined by a single
            // space.
            return new AiProviderProbeResult { Message = AiProviderLocalization.CompatibleProbeFailed + " " + exception.Message };
        }
    }

    public async Task<AiExecutionResultModel> ExecuteAsync(AiProviderRequest request, AiResolvedProfile profile, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The base URL is checked before the stopwatch starts, so an invalid profile fails without
        // building a body or touching the network.
        Uri baseUri = GetBaseUri(profile);
        var stopwatch = Stopwatch.StartNew();
        string json = CreateChatRequestJson(request, profile);
        // SendAsync already throws AiProviderException for error statuses and transport faults;
        // the passed message is used only for transport faults.
        string responseJson = await SendAsync(baseUri, "chat/completions", json, profile, AiProviderLocalization.ProviderCallTransportFailed, cancellationToken);
        try
        {
            return ParseChatResponse(responseJson, request, profile, stopwatch.ElapsedMilliseconds);
        }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException or KeyNotFoundException or FormatException)
        {
            // GetProperty on a missing key raises KeyNotFoundException and a value of the wrong
            // kind raises InvalidOperationException, so a missing "choices" or a non-string
            // "model" ends here as ProviderFailed.
            throw new AiProviderException(AiErrorCode.ProviderFailed, AiProviderLocalization.ProviderInvalidOrOversizedResult, exception: exception);
        }
    }

    public async Task<AiEmbeddingResultModel> EmbedAsync(AiEmbeddingRequestModel request, AiResolvedProfile profile, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // An empty input list is rejected before the URL check or any network call.
        if (request.Inputs.Count == 0)
            throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.EmbeddingInputsEmpty);
        Uri baseUri = GetBaseUri(profile);
        // The request's model wins over the profile's; if both are blank the call is rejected.
        string model = string.IsNullOrWhiteSpace(request.ModelId) ? profile.Profile.ModelId : request.ModelId;
        if (string.IsNullOrWhiteSpace(model))
            throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.ProviderEmbeddingModelMissing);
        // Inputs are sent in list order, which matters because each answered "index" is mapped
        // back to request.Inputs by position.
        var body = new JsonObject
        {
            ["model"] = model,
            ["input"] = new JsonArray([.. request.Inputs.Select(input => (JsonNode)input.Text)])
        };
        string responseJson = await SendAsync(baseUri, "embeddings", body.ToJsonString(WireJsonOptions), profile, AiProviderLocalization.ProviderEmbeddingTransportFailed, cancellationToken);
        try
        {
            using var document = JsonDocument.Parse(responseJson);
            var root = document.RootElement;
            var result = new AiEmbeddingResultModel
            {
                ProviderProfileId = profile.Profile.ProfileId,
                ProviderKind = profile.Profile.ProviderKind,
                EffectiveModelId = root.TryGetProperty("model", out var modelElement) ? modelElement.GetString() : model,
                Usage = ReadUsage(root)
            };
            foreach (var item in root.GetProperty("data").EnumerateArray())
            {
                // A vector's input comes from its "index" when present, else from how many vectors
                // were read so far. Example: items with index 1 then 0 map to Inputs[1] and then
                // Inputs[0]; vectors keep answer order. An index outside the inputs fails in the
                // catch below.
                int index = item.TryGetProperty("index", out var indexElement) ? indexElement.GetInt32() : result.Vectors.Count;
                result.Vectors.Add(new AiEmbeddingVectorModel
                {
                    SourceId = request.Inputs[index].SourceId,
                    Values = [.. item.GetProperty("embedding").EnumerateArray().Select(value => value.GetSingle())]
                });
            }
            // Only the total is compared, so duplicate indexes go unnoticed; since inputs are
            // non-empty, a match also guarantees the first vector read next exists.
            if (result.Vectors.Count != request.Inputs.Count)
                throw new InvalidOperationException("Embedding count differs from input count.");
            // Dimensions are taken from the first vector; the lengths of the others are not
            // compared.
            result.VectorDimensions = result.Vectors[0].Values.Length;
            return result;
        }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException or KeyNotFoundException or FormatException or ArgumentOutOfRangeException)
        {
            throw new AiProviderException(AiErrorCode.ProviderFailed, AiProviderLocalization.ProviderInvalidOrOversizedEmbeddingResult, exception: exception);
        }
    }

    /// <summary>
    /// Copies a capability model into a new one, treating null as default settings; the kind lists
    /// are new collections, so changing the copy's lists leaves the source's lists unchanged.
    /// </summary>
    public static AiProviderCapabilitiesModel CloneCapabilities(AiProviderCapabilitiesModel? source)
    {
        source ??= new AiProviderCapabilitiesModel();
        return new AiProviderCapabilitiesModel
        {
            InputKinds = [.. source.InputKinds],
            OutputKinds = [.. source.OutputKinds],
            SupportsStreaming = source.SupportsStreaming,
            SupportsStructuredOutput = source.SupportsStructuredOutput,
            SupportsJsonSchema = source.SupportsJsonSchema,
            SupportsToolCalling = source.SupportsToolCalling,
            SupportsEmbeddings = source.SupportsEmbeddings,
            ReportsTokenUsage = source.ReportsTokenUsage,
            ReportsCost = source.ReportsCost,
            SupportsReasoningEffort = source.SupportsReasoningEffort,
            SupportsSeed = source.SupportsSeed,
            MaximumContextTokens = source.MaximumContextTokens,
            MaximumOutputTokens = source.MaximumOutputTokens,
            MaximumAttachmentBytes = source.MaximumAttachmentBytes
        };
    }

    /// <summary>
    /// Maps a non-success status: 401/403 to an authentication failure, 429 (retryable, with its
    /// Retry-After seconds) to a rate limit, 408 and 5xx to a retryable failure, others to a
    /// rejected request.
    /// </summary>
    public static AiProviderException CreateStatusException(HttpResponseMessage response)
    {
        // Maps the status code to a categorized exception; HttpStatusCode is taken from the
        // response and used both for the category and inside each exception.
        HttpStatusCode status = response.StatusCode;
        // Only the delta form of Retry-After is read, rounded up to whole seconds (1.2 s becomes
        // 2); a date form or no header leaves null, and only the 429 and retryable 408/5xx cases
        // pass it on.
        int? retryAfter = response.Headers.RetryAfter?.Delta is { } delta ? (int)Math.Ceiling(delta.TotalSeconds) : null;
        // Anything not matched, such as 409 or a 3xx that is not a success status, becomes a
        // non-retryable ProviderFailed whose message carries the number.
        return (int)status switch
        {
            401 or 403 => new AiProviderException(AiErrorCode.ProviderAuthenticationFailed, AiProviderLocalization.ProviderAuthenticationRejected, false, status),
            429 => new AiProviderException(AiErrorCode.ProviderRateLimited, AiProviderLocalization.ProviderLimitReached, true, status, retryAfter),
            400 or 404 or 413 or 422 => new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.ProviderRejectedInvalidRequest, false, status),
            408 or >= 500 => new AiProviderException(AiErrorCode.ProviderFailed, AiProviderLocalization.ProviderTemporarilyUnavailable, true, status, retryAfter),
            _ => new AiProviderException(AiErrorCode.ProviderFailed, AiProviderLocalization.ProviderRejectedWithHttpStatus((int)status), false, status)
        };
    }

    /// <summary>
    /// The chat-completions body: model (request override, else profile), the messages, the
    /// sampling parameters that are set, and a response_format for JSON answers.
    /// </summary>
    public static string CreateChatRequestJson(AiProviderRequest request, AiResolvedProfile profile)
    {
        // Missing parameters count as all defaults; the model choice matches what
        // ParseChatResponse reports as RequestedModelId.
        AiModelParametersModel parameters = request.Request.ModelParameters ?? new();
        string model = string.IsNullOrWhiteSpace(parameters.ModelId) ? profile.Profile.ModelId : parameters.ModelId;
        if (string.IsNullOrWhiteSpace(model))
            throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.ProviderCallModelMissing);

        var messages = new JsonArray();
        // Messages keep request order; CreateMessage may throw for an unknown role or content
        // kind.
        foreach (AiProviderMessage message in request.Messages)
            messages.Add(CreateMessage(message));
        var root = new JsonObject { ["model"] = model, ["messages"] = messages };
        // Only parameters that are set are written, leaving the endpoint's defaults for the rest;
        // a temperature of 0, as in the probe, is still written because it is a value, not null.
        if (parameters.MaxOutputTokens is { } maxTokens) root["max_tokens"] = maxTokens;
        if (parameters.Temperature is { } temperature) root["temperature"] = temperature;
        if (parameters.TopP is { } topP) root["top_p"] = topP;
        if (parameters.Seed is { } seed) root["seed"] = seed;
        if (!string.IsNullOrWhiteSpace(parameters.ReasoningEffort)) root["reasoning_effort"] = parameters.ReasoningEffort;
        // "stop" is added only when at least one stop sequence exists.
        if (parameters.StopSequences.Count > 0) root["stop"] = new JsonArray([.. parameters.StopSequences.Select(value => (JsonNode)value)]);

        // Kinds other than the three JSON ones add no response_format.
        AiResponseContractModel contract = request.Request.ResponseContract ?? new();
        switch (contract.Kind)
        {
            case AiResponseKind.JsonObject:
                root["response_format"] = new JsonObject { ["type"] = "json_object" };
                break;
            // Both kinds need a schema string; a missing one or one that is not valid JSON is
            // rejected before sending.
            case AiResponseKind.JsonSchema or AiResponseKind.StructuredJson:
                if (string.IsNullOrWhiteSpace(contract.JsonSchema))
                    throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.StructuredOutputJsonSchemaMissing);
                JsonNode schema;
                try
                {
                    schema = JsonNode.Parse(contract.JsonSchema)!;
                }
                catch (JsonException exception)
                {
                    throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.JsonSchemaInvalid, exception: exception);
                }
                // The schema is sent with strict set to true under a name cleaned by SchemaName.
                root["response_format"] = new JsonObject
                {
                    ["type"] = "json_schema",
                    ["json_schema"] = new JsonObject { ["name"] = SchemaName(contract.SchemaId), ["strict"] = true, ["schema"] = schema }
                };
                break;
        }
        return root.ToJsonString(WireJsonOptions);
    }

    /// <summary>
    /// Reads the first choice: its text (as JSON output when the request asked for JSON), the
    /// finish reason, the model that answered and the token usage.
    /// </summary>
    public static AiExecutionResultModel ParseChatResponse(string json, AiProviderRequest request, AiResolvedProfile profile, long duration)
    {
        // Nesting deeper than 64 levels throws JsonException, which ExecuteAsync rewraps.
        using var document = JsonDocument.Parse(json, new JsonDocumentOptions { MaxDepth = 64 });
        var root = document.RootElement;
        // Only the first choice is read; a missing "choices" or "message" throws and is rewrapped
        // by ExecuteAsync.
        var choice = root.GetProperty("choices")[0];
        var message = choice.GetProperty("message");
        // Content that is missing, null or not a string yields empty text instead of an error.
        string text = message.TryGetProperty("content", out var content) && content.ValueKind == JsonValueKind.String ? content.GetString() ?? string.Empty : string.Empty;
        string? nativeFinish = choice.TryGetProperty("finish_reason", out var finish) && finish.ValueKind == JsonValueKind.String ? finish.GetString() : null;
        AiResponseKind kind = request.Request.ResponseContract?.Kind ?? AiResponseKind.PlainText;
        bool isJson = kind is AiResponseKind.JsonObject or AiResponseKind.JsonSchema or AiResponseKind.StructuredJson;
        // For JSON kinds the text is parsed only to prove it is JSON and then dropped; invalid or
        // empty text throws JsonException, which ExecuteAsync turns into ProviderFailed.
        if (isJson)
            JsonDocument.Parse(text).Dispose();

        // Finish reasons: a missing or non-string value maps to Unknown, and unknown strings map
        // to Other, with the raw text kept in NativeFinishReason.
        return new AiExecutionResultModel
        {
            ProviderProfileId = profile.Profile.ProfileId,
            ProviderKind = profile.Profile.ProviderKind,
            RequestedModelId = string.IsNullOrWhiteSpace(request.Request.ModelParameters?.ModelId) ? profile.Profile.ModelId : request.Request.ModelParameters.ModelId,
            EffectiveModelId = root.TryGetProperty("model", out var model) ? model.GetString() : profile.Profile.ModelId,
            OutputParts = [isJson
                ? new AiOutputPartModel { Kind = AiOutputPartKind.Json, Json = text }
                : new AiOutputPartModel { Kind = AiOutputPartKind.Text, Text = text }],
            FinishReason = nativeFinish switch
            {
                "stop" => AiFinishReason.Stop,
                "length" => AiFinishReason.Length,
                "content_filter" => AiFinishReason.ContentFilter,
                "tool_calls" or "function_call" => AiFinishReason.ToolCalls,
                null => AiFinishReason.Unknown,
                _ => AiFinishReason.Other
            },
            NativeFinishReason = nativeFinish,
            Usage = ReadUsage(root),
            Diagnostics = new AiDiagnosticsModel { CorrelationId = request.Request.CorrelationId, DurationMilliseconds = duration }
        };
    }

    /// <summary>
    /// Roles other than system, user and assistant are rejected. All-text content is joined with
    /// blank lines, so parts "a" and "b" become "a\n\nb", and no parts at all give an empty string.
    /// </summary>
    private static JsonObject CreateMessage(AiProviderMessage message)
    {
        string role = message.Role switch
        {
            AiMessageRole.System => "system",
            AiMessageRole.User => "user",
            AiMessageRole.Assistant => "assistant",
            _ => throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.CompatibleMessageRoleInvalid)
        };
        // Plain text stays a string; images (user messages only) make the content a part array.
        if (message.ContentParts.All(part => part.Kind == AiContentPartKind.Text))
            return new JsonObject { ["role"] = role, ["content"] = string.Join("\n\n", message.ContentParts.Select(part => part.Text)) };
        // Content with any non-text part is accepted only in user messages.
        if (message.Role != AiMessageRole.User)
            throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.CompatibleMultimodalUserMessagesOnly);

        var parts = new JsonArray();
        foreach (AiProviderContentPart part in message.ContentParts)
        {
            // Null text becomes an empty string; an image with data becomes a data URL, using
            // image/png when no MIME type is given; an empty image or another kind is rejected.
            if (part.Kind == AiContentPartKind.Text)
                parts.Add(new JsonObject { ["type"] = "text", ["text"] = part.Text ?? string.Empty });
            else if (part.Kind == AiContentPartKind.Image && !part.Data.IsEmpty)
                parts.Add(new JsonObject
                {
                    ["type"] = "image_url",
                    ["image_url"] = new JsonObject { ["url"] = "data:" + (part.MimeType ?? "image/png") + ";base64," + Convert.ToBase64String(part.Data.Span) }
                });
            else
                throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.CompatibleChatContentTypeUnsupported(part.Kind));
        }
        return new JsonObject { ["role"] = role, ["content"] = parts };
    }

    private static string SchemaName(string? schemaId)
    {
        // Every character other than an ASCII letter, a digit, '_' or '-' becomes '_', so "order
        // schema.v2" turns into "order_schema_v2"; a null id uses "response".
        string name = new((schemaId ?? "response").Select(character => char.IsAsciiLetterOrDigit(character) || character is '_' or '-' ? character : '_').ToArray());
        // An empty result or one longer than 64 characters falls back to "response".
        return name.Length is > 0 and <= 64 ? name : "response";
    }

    private static AiProviderUsageModel ReadUsage(JsonElement root)
    {
        var usage = new AiProviderUsageModel();
        // A missing or non-object "usage" returns a model with every count left null.
        if (!root.TryGetProperty("usage", out var element) || element.ValueKind != JsonValueKind.Object)
            return usage;
        // Each count is read on its own, so a missing or non-integer field stays null while the
        // others are kept.
        usage.InputTokens = ReadInt64(element, "prompt_tokens");
        usage.OutputTokens = ReadInt64(element, "completion_tokens");
        usage.TotalTokens = ReadInt64(element, "total_tokens");
        // ReadInt64 checks that the details value is an object, so a null details entry leaves
        // ReasoningTokens null.
        if (element.TryGetProperty("completion_tokens_details", out var details))
            usage.ReasoningTokens = ReadInt64(details, "reasoning_tokens");
        return usage;
    }

    private static long? ReadInt64(JsonElement parent, string name) =>
        parent.ValueKind == JsonValueKind.Object && parent.TryGetProperty(name, out var value) && value.TryGetInt64(out var result) ? result : null;

    private static Uri GetBaseUri(AiResolvedProfile profile)
    {
        ArgumentNullException.ThrowIfNull(profile);
        // The discovery client decides whether the base URL and data zone form a usable base; if
        // not, the call is rejected before sending.
        if (!AiProviderDiscoveryClient.TryCreateCompatibleBase(profile.Profile.BaseUrl, profile.Profile.DataZone, out var baseUri))
            throw new AiProviderException(AiErrorCode.ProviderContractInvalid, AiProviderLocalization.CompatibleBaseUrlInvalid);
        return baseUri!;
    }

    private async Task<string> SendAsync(Uri baseUri, string path, string json, AiResolvedProfile profile, string transportMessage, CancellationToken cancellationToken)
    {
        using var message = new HttpRequestMessage(HttpMethod.Post, new Uri(baseUri, path));
        message.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        // Endpoints with no secret get no Authorization header at all.
        if (!string.IsNullOrWhiteSpace(profile.Secret))
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", profile.Secret);
        message.Content = new StringContent(json, Encoding.UTF8, "application/json");
        try
        {
            // ResponseHeadersRead lets the status be checked before the body is read, and the read
            // itself stops at MaximumResponseBytes.
            using var response = await httpClientFactory.CreateClient("AI.Provider.Execution").SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            // The AiProviderException thrown here matches neither catch filter and reaches the
            // caller unchanged.
            if (!response.IsSuccessStatusCode)
                throw CreateStatusException(response);
            return await AiHttpContentReader.ReadUtf8Async(response.Content, MaximumResponseBytes, cancellationToken);
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // A cancellation by the caller's token is rethrown as is; this filter must come first,
            // since otherwise the next one would turn it into a retryable ProviderUnavailable.
            throw;
        }
        catch (Exception exception) when (exception is HttpRequestException or TimeoutException or TaskCanceledException)
        {
            // A TaskCanceledException without the caller's token, such as an HttpClient timeout,
            // is treated as a retryable transport fault.
            throw new AiProviderException(AiErrorCode.ProviderUnavailable, transportMessage, true, exception: exception);
        }
    }
}
