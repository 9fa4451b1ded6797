/*
 * Implements a fake AI provider that never calls a model and computes every answer from the
 * request alone, so identical requests always yield identical results. ExecuteAsync builds a
 * response text, which may be a fixed query plan for project chat, a fact digest or an echo of the
 * input. CreateOutputParts then wraps that text in a text part or swaps it for a scenario-specific
 * JSON fixture, and adds one artifact part per binary input. EmbedAsync turns each input text into
 * a 32-value vector taken from its SHA-256 hash. Each public entry point checks for cancellation
 * and then rejects profiles that are not of the deterministic kind.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RuntimeWebMain.AI;

/// <summary>
/// Serves both chat-style execution and embeddings. It holds no instance state, so one instance can
/// be shared across concurrent calls.
/// </summary>
public sealed class DeterministicAiProviderAdapter : IAiProviderAdapter, IAiEmbeddingProviderAdapter
{
    /// <summary>
    /// Generic JSON envelope used for any non-text scenario that has no dedicated fixture. It
    /// carries the scenario id and the same text a plain-text contract would have received.
    /// </summary>
    private sealed record DeterministicJsonResponse(string ScenarioId, string Text);
    /// <summary>
    /// Settings for the test-generation fixture, read from the user payload or filled in with
    /// defaults by ReadGenerationPayload.
    /// </summary>
    private sealed record GenerationPayload(int CandidateCount, bool English, string PrimarySourceId);
    /// <summary>
    /// Settings for the test-design fixture: the output language and the source id that every
    /// generated item cites.
    /// </summary>
    private sealed record TestDesignPayload(bool English, string PrimarySourceId);

    /// <summary>
    /// The JSON must come from exactly one user message with exactly one content part, because
    /// Single throws otherwise. A missing or blank text is parsed as an empty string, which makes
    /// JsonDocument.Parse throw a JsonException. The result has two properties: stepIntents and the
    /// fields a later step must fill in. For example, steps ["Open start page", "fill name"] give
    /// stepIntents ["openPage","fill"] and fields
    /// ["baseAddress","selector","testData","expectedResult"].
    /// </summary>
    private static string CreateAutomationDraftJson(AiProviderRequest request)
    {
        using var document = JsonDocument.Parse(request.Messages.Single(message => message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User).ContentParts.Single().Text ?? string.Empty);
        try
        {
            var steps = document.RootElement.GetProperty("steps");
            // A missing "steps" property throws KeyNotFoundException, and a value that is not an
            // array throws from GetArrayLength. Arrays of 0 or more than 100 entries are rejected
            // here.
            if (steps.GetArrayLength() is < 1 or > 100) throw new JsonException("Invalid automation draft step count.");
            // Only the first space-delimited word of each step is compared, case-insensitively.
            // "Verify total" becomes assertVisible, while an empty string or an unknown verb such
            // as "scroll" becomes manual. A step that is not a JSON string makes GetString throw.
            var stepIntents = steps.EnumerateArray().Select(step =>
                (step.GetString() ?? string.Empty).Split(' ', 2)[0].ToLowerInvariant() is "open" ? "openPage"
                : (step.GetString() ?? string.Empty).Split(' ', 2)[0].ToLowerInvariant() is "click" ? "click"
                : (step.GetString() ?? string.Empty).Split(' ', 2)[0].ToLowerInvariant() is "fill" ? "fill"
                : (step.GetString() ?? string.Empty).Split(' ', 2)[0].ToLowerInvariant() is "verify" ? "assertVisible"
                : "manual").ToArray();
            // Flattens the required field names per intent and always appends expectedResult.
            // Distinct keeps the first occurrence, so the order follows the first step that needs
            // each field.
            var fields = stepIntents.SelectMany(intent => intent switch
            {
                "openPage" => new[] { "baseAddress" },
                "click" or "assertVisible" => new[] { "selector" },
                "fill" => new[] { "selector", "testData" },
                _ => new[] { "manualStep" }
            }).Append("expectedResult").Distinct();
            // Uses default serializer options, so the property names come out exactly as the local
            // names stepIntents and fields.
            return JsonSerializer.Serialize(new { stepIntents, fields });
        }
        finally
        {
            document.Dispose();
        }
    }

    /// <summary>
    /// Reported as ProviderKind on every result. EnsureProfile compares profiles against the same
    /// enum value.
    /// </summary>
    public SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderKind Kind => SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderKind.Deterministic;

    /// <summary>
    /// Performs no I/O. Once the profile is accepted it always reports success, along with a
    /// freshly built capability set.
    /// </summary>
    public Task<AiProviderProbeResult> ProbeAsync(AiResolvedProfile profile, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        EnsureProfile(profile);
        return Task.FromResult(new AiProviderProbeResult { IsSuccess = true, Message = AiRuntimeLocalization.DeterministicProviderReady, Capabilities = CreateCapabilities() });
    }

    /// <summary>
    /// Fixed single-step plan that groups test runs by isFinished. It is returned when the chat
    /// question mentions test runs together with a status word.
    /// </summary>
    private static readonly string TestRunDistributionPlanJson = "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"runs\",\"operation\":\"group\",\"entity\":\"test_run\",\"fields\":[\"isFinished\"],\"filters\":[],\"groupBy\":\"isFinished\",\"limit\":50}]}}";
    /// <summary>
    /// Groups test results by outcomeMode and counts only results whose run is finished.
    /// </summary>
    private static readonly string TestResultDistributionPlanJson = "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"results\",\"operation\":\"group\",\"entity\":\"test_result\",\"fields\":[\"outcomeMode\"],\"filters\":[{\"field\":\"testRunIsFinished\",\"operator\":\"equals\",\"value\":\"true\"}],\"groupBy\":\"outcomeMode\",\"limit\":50}]}}";
    /// <summary>
    /// Combines the two previous steps in one plan, runs first and then results, for questions that
    /// mention both.
    /// </summary>
    private static readonly string TestRunAndResultDistributionPlanJson = "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"runs\",\"operation\":\"group\",\"entity\":\"test_run\",\"fields\":[\"isFinished\"],\"filters\":[],\"groupBy\":\"isFinished\",\"limit\":50},{\"stepId\":\"results\",\"operation\":\"group\",\"entity\":\"test_result\",\"fields\":[\"outcomeMode\"],\"filters\":[{\"field\":\"testRunIsFinished\",\"operator\":\"equals\",\"value\":\"true\"}],\"groupBy\":\"outcomeMode\",\"limit\":50}]}}";
    /// <summary>
    /// Lists up to 50 recurring failures, filtered on isRecurring = true and newest first by
    /// lastOccurrenceUtc.
    /// </summary>
    private static readonly string FailureRecurrencePlanJson = "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"test-failure-recurrences\",\"operation\":\"list\",\"entity\":\"test_failure_recurrence\",\"fields\":[\"id\",\"recurrenceId\",\"recurrenceBasisCode\",\"recurrenceBasis\",\"indicatorStrengthCode\",\"indicatorStrength\",\"rootCauseStatusCode\",\"rootCauseStatus\",\"isRecurring\",\"occurrenceCount\",\"distinctRunCount\",\"distinctTestCaseCount\",\"distinctEnvironmentCount\",\"firstOccurrenceUtc\",\"lastOccurrenceUtc\",\"evidenceSummary\",\"sharedDefectReferences\",\"affectedRuns\",\"affectedEnvironments\",\"affectedBuilds\",\"changeReferences\",\"hypothesis\",\"nextCheck\",\"testRunId\",\"testRunTitle\",\"testRunCompletedUtc\",\"testEnvironmentId\",\"testEnvironmentTitle\",\"testCaseId\",\"testCaseTitle\",\"tester\",\"defectReferences\",\"memberEvidenceSummary\",\"memberChangeReferences\",\"sourceUrl\"],\"filters\":[{\"field\":\"isRecurring\",\"operator\":\"equals\",\"value\":\"true\"}],\"sortBy\":\"lastOccurrenceUtc\",\"sortDescending\":true,\"limit\":50}]}}";
    /// <summary>
    /// Template whose ASSUMPTION_CODE placeholder sits inside a JSON string value.
    /// TryCreateProjectKnowledgePlanResponse replaces it with an identifier, so no extra quoting is
    /// needed. Rows come in ascending signalOrder, up to 200.
    /// </summary>
    private const string CounterfactualPlanJsonTemplate =
        "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"release-risk-counterfactual\",\"operation\":\"list\",\"entity\":\"release_risk_counterfactual\",\"fields\":[\"id\",\"contextId\",\"contextTitle\",\"assumptionCode\",\"assumption\",\"statusCode\",\"status\",\"reasonCode\",\"reason\",\"targetCount\",\"signalId\",\"signalOrder\",\"title\",\"beforeLevelCode\",\"beforeLevel\",\"beforeCanAssess\",\"beforeAffectedCount\",\"beforeTotalCount\",\"beforeObservedValue\",\"beforeDataQualityCode\",\"beforeDataQuality\",\"beforeLimitation\",\"afterLevelCode\",\"afterLevel\",\"afterCanAssess\",\"afterAffectedCount\",\"afterTotalCount\",\"afterObservedValue\",\"afterDataQualityCode\",\"afterDataQuality\",\"afterLimitation\",\"changeCode\",\"change\",\"dataAsOfUtc\",\"focusRunId\",\"focusRunTitle\",\"baselineRunId\",\"baselineRunTitle\",\"simulationNotice\",\"sourceUrl\"],\"filters\":[{\"field\":\"assumptionCode\",\"operator\":\"equals\",\"value\":\"ASSUMPTION_CODE\"}],\"sortBy\":\"signalOrder\",\"sortDescending\":false,\"limit\":200}]}}";
    /// <summary>
    /// FILTERS_JSON stands unquoted in the position of the filters array. The replacement must
    /// therefore be a complete JSON array literal, such as "[]" or a one-element filter array.
    /// </summary>
    private const string BlindSpotPlanJsonTemplate =
        "{\"plan\":{\"version\":\"project-knowledge-query/v1\",\"steps\":[{\"stepId\":\"blind-spot-radar\",\"operation\":\"list\",\"entity\":\"blind_spot_signal\",\"fields\":[\"id\",\"contextId\",\"contextTitle\",\"hasExplicitContext\",\"definitionVersion\",\"signalId\",\"signalOrder\",\"title\",\"statusCode\",\"status\",\"priorityCode\",\"priority\",\"canAssess\",\"affectedCount\",\"totalCount\",\"observedValue\",\"observedPercent\",\"thresholdCode\",\"thresholdValue\",\"threshold\",\"dataQualityCode\",\"dataQuality\",\"limitationCode\",\"limitation\",\"nextCheckCode\",\"nextCheck\",\"dataAsOfUtc\",\"driverType\",\"driverId\",\"driverTitle\",\"driverDetailCode\",\"driverDetail\",\"driverUrl\",\"displayedDriverCount\",\"driversTruncated\",\"sourceUrl\"],\"filters\":FILTERS_JSON,\"sortBy\":\"signalOrder\",\"sortDescending\":false,\"limit\":200}]}}";

    /// <summary>
    /// Produces one execution result whose text, parts, citations and usage are all computed from
    /// the request. Validation order matters: cancellation is checked first, then a null request,
    /// then the profile kind, and only then is any content read.
    /// </summary>
    public Task<SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiExecutionResultModel> ExecuteAsync(
        AiProviderRequest request,
        AiResolvedProfile profile,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(request);
        EnsureProfile(profile);

        // Gathers every non-empty text part of every message, in message order, separated by
        // newlines. This string feeds both the echo response and the input token estimate.
        var inputText = string.Join(Environment.NewLine, request.Messages.SelectMany(message => message.ContentParts)
            .Where(part => !string.IsNullOrEmpty(part.Text))
            .Select(part => part.Text));
        var responseText = CreateResponseText(request, inputText);
        var outputParts = CreateOutputParts(request, responseText);
        // The token counts are a rough estimate of one token per four characters, never less than
        // 1. For example, 10 characters give 10/4 = 2 tokens, and 3 characters give 0, which is
        // raised to 1.
        var inputTokens = Math.Max(1, inputText.Length / 4);
        var outputTokens = Math.Max(1, responseText.Length / 4);
        return Task.FromResult(new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiExecutionResultModel
        {
            OutputParts = outputParts,
            Citations = request.Request.GroundingSources.Select(source => new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiCitationModel
            {
                SourceId = source.SourceId,
                ObjectReference = source.ObjectReference
            }).ToList(),
            ProviderProfileId = profile.Profile.ProfileId,
            ProviderKind = Kind,
            RequestedModelId = request.Request.ModelParameters.ModelId,
            EffectiveModelId = request.Request.ModelParameters.ModelId ?? profile.Profile.ModelId ?? "deterministic-v1",
            FinishReason = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiFinishReason.Completed,
            NativeFinishReason = "deterministic-stop",
            Usage = new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderUsageModel
            {
                InputTokens = inputTokens,
                OutputTokens = outputTokens,
                TotalTokens = inputTokens + outputTokens
            },
            Safety = new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSafetyModel
            {
                Status = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiSafetyStatus.Passed,
                PolicyId = "deterministic-test/v1"
            },
            Diagnostics = new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiDiagnosticsModel
            {
                CorrelationId = request.Request.CorrelationId,
                AttemptCount = 1
            }
        });
    }

    /// <summary>
    /// Returns one vector per input, in input order. Each vector has 32 values taken from
    /// CreateEmbedding.
    /// </summary>
    public Task<SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiEmbeddingResultModel> EmbedAsync(
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiEmbeddingRequestModel request,
        AiResolvedProfile profile,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        ArgumentNullException.ThrowIfNull(request);
        EnsureProfile(profile);
        // Each vector keeps the input's SourceId so callers can match vectors back to their
        // inputs.
        var vectors = request.Inputs.Select(input => new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiEmbeddingVectorModel
        {
            SourceId = input.SourceId,
            Values = CreateEmbedding(input.Text)
        }).ToList();
        // Each input is estimated separately at length/4 with a floor of 1, and the results are
        // summed. Three inputs of 2, 8 and 40 characters give 1 + 2 + 10 = 13.
        var inputTokens = request.Inputs.Sum(input => Math.Max(1, input.Text.Length / 4));
        return Task.FromResult(new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiEmbeddingResultModel
        {
            ProviderProfileId = profile.Profile.ProfileId,
            ProviderKind = Kind,
            EffectiveModelId = request.ModelId ?? profile.Profile.ModelId ?? "deterministic-embedding-v1",
            VectorDimensions = 32,
            Vectors = vectors,
            Usage = new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderUsageModel
            {
                InputTokens = inputTokens,
                TotalTokens = inputTokens
            }
        });
    }

    /// <summary>
    /// The first part always carries the main answer. It is followed by one artifact part for each
    /// content part that has binary data.
    /// </summary>
    private static List<SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartModel> CreateOutputParts(
        AiProviderRequest request,
        string responseText)
    {
        var parts = new List<SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartModel>();
        // Only plain-text contracts (PlainText, Text, FreeText) get a text part. Every other response kind gets exactly one
        // JSON part, which is picked by scenario id.
        if (request.Request.ResponseContract.Kind is SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiResponseKind.PlainText
            or SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiResponseKind.Text
            or SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiResponseKind.FreeText)
        {
            parts.Add(new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartModel
            {
                Kind = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Text,
                Text = responseText
            });
        }
        else
        {
            // Scenario ids are compared ordinally, so they are case-sensitive. For these five ids,
            // the computed responseText is discarded and replaced by a dedicated fixture. Any
            // other id is wrapped in the DeterministicJsonResponse envelope through
            // AiContractJson.
            parts.Add(new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartModel
            {
                Kind = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Json,
                Json = string.Equals(request.Request.ScenarioId, "review/requirements-v1", StringComparison.Ordinal)
                    ? CreateRequirementReviewJson(request)
                    : string.Equals(request.Request.ScenarioId, "review/tests-v1", StringComparison.Ordinal)
                        ? CreateTestCaseReviewJson(request)
                        : string.Equals(request.Request.ScenarioId, "generate/tests-from-requirement-v1", StringComparison.Ordinal)
                            ? CreateRequirementTestGenerationJson(request)
                        : string.Equals(request.Request.ScenarioId, "design/test-data-v1", StringComparison.Ordinal)
                            ? CreateTestDesignJson(request)
                            : request.Request.ScenarioId == "automation-draft"
                            ? CreateAutomationDraftJson(request)
                            : SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContractJson.Serialize(new DeterministicJsonResponse(request.Request.ScenarioId, responseText))
            });
        }

        // Binary data is never interpreted, only hashed. The same bytes therefore always produce
        // the same artifact reference, while the file name, MIME type and length are copied from
        // the input part.
        foreach (var part in request.Messages.SelectMany(message => message.ContentParts)
            .Where(part => !part.Data.IsEmpty))
        {
            parts.Add(new SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartModel
            {
                Kind = SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Artifact,
                ArtifactReference = "deterministic://" + Convert.ToHexString(SHA256.HashData(part.Data.Span)).ToLowerInvariant(),
                FileName = part.FileName,
                MimeType = part.MimeType,
                ByteLength = part.Data.Length
            });
        }

        return parts;
    }

    /// <summary>
    /// The planner check runs first because it also uses the project-ai-chat-v1 scenario id. Only
    /// chat requests without a planner instruction reach the fact-digest branch.
    /// </summary>
    private static string CreateResponseText(AiProviderRequest request, string inputText)
    {
        if (TryCreateProjectKnowledgePlanResponse(request, out var plannerResponse)) return plannerResponse;

        if (!string.Equals(request.Request.ScenarioId, "project-ai-chat-v1", StringComparison.Ordinal))
            return ("Deterministic response for " + request.Request.ScenarioId + ": " + inputText).TrimEnd();

        // Only the first non-blank text part of the last user message is searched for facts.
        // Earlier messages are ignored.
        var question = request.Messages.LastOrDefault(message =>
            message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User)
            ?.ContentParts.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part.Text))?.Text ?? string.Empty;
        // Fact lines are recognized by the exact prefix "- [F" at the start of a line, splitting
        // on both CRLF and LF. At most the first three facts are kept.
        var facts = question.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
            .Where(line => line.StartsWith("- [F", StringComparison.Ordinal))
            .Select(RemoveFactEnvelope)
            .Take(3)
            .ToList();
        // When no fact line is found, the reply is a fixed German notice stating that the data
        // contains no matching facts.
        if (facts.Count == 0)
        {
            return "Deterministischer Testmodus: Die geprüfte Datenbasis enthält keine passenden Fakten.\r\n\r\nEinschränkung: Der Development-Testprovider formuliert keine fachliche KI-Bewertung.";
        }

        // Reply layout: a header with the fact count, a blank line, one bullet per fact, a blank
        // line and a fixed limitation notice. The collection spread inserts the bullets in place.
        return string.Join(Environment.NewLine, [
            $"Deterministischer Testmodus: {facts.Count} Fakt(en) aus der berechtigungsgeprüften Datenbasis.",
            string.Empty,
            ..facts.Select(fact => "• " + fact),
            string.Empty,
            "Einschränkung: Der Development-Testprovider formuliert keine fachliche KI-Bewertung."]);
    }

    /// <summary>
    /// Takes the text between the first "] " and " Quellen:". For "- [F2] Login fails Quellen: S7",
    /// textStart is 5, so start is 7, and the result is "Login fails". Without "] " the line is
    /// taken from its start. Without " Quellen:" after the start, the line is taken to its end.
    /// </summary>
    private static string RemoveFactEnvelope(string line)
    {
        var textStart = line.IndexOf("] ", StringComparison.Ordinal);
        var sourceStart = line.IndexOf(" Quellen:", StringComparison.Ordinal);
        var start = textStart < 0 ? 0 : textStart + 2;
        var length = sourceStart > start ? sourceStart - start : line.Length - start;
        return line.Substring(start, length).Trim();
    }

    /// <summary>
    /// Shared guard used by all three public methods. A null profile throws ArgumentNullException,
    /// and a profile of any other provider kind throws InvalidOperationException.
    /// </summary>
    private static void EnsureProfile(AiResolvedProfile profile)
    {
        ArgumentNullException.ThrowIfNull(profile);
        if (profile.Profile.ProviderKind != SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderKind.Deterministic)
            throw new InvalidOperationException("Das Profil gehört nicht zum deterministischen Provider.");
    }

    /// <summary>
    /// Each hash byte from 0 to 255 is mapped linearly onto -1 to 1: 0 becomes -1, 255 becomes 1,
    /// and 128 becomes about 0.0039. Equal texts give equal vectors, but the values carry no
    /// meaning, so similar texts are not close to each other.
    /// </summary>
    private static float[] CreateEmbedding(string text)
    {
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(text));
        return hash.Select(value => (value - 127.5f) / 127.5f).ToArray();
    }

    /// <summary>
    /// Builds a new capability model on each call, so callers may modify the returned lists without
    /// affecting later probes.
    /// </summary>
    private static SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiProviderCapabilitiesModel CreateCapabilities()
        => new()
        {
            InputKinds =
            [
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.Text,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.Pdf,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.Image,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.TextFile,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.Spreadsheet,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiContentPartKind.PowerPoint
            ],
            OutputKinds =
            [
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Text,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Json,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Structured,
                SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiOutputPartKind.Artifact
            ],
            SupportsStructuredOutput = true,
            SupportsJsonSchema = true,
            SupportsEmbeddings = true,
            ReportsTokenUsage = true,
            SupportsReasoningEffort = true,
            SupportsSeed = true,
            MaximumOutputTokens = 32768,
            MaximumAttachmentBytes = 20971520L
        };

    /// <summary>
    /// Used by the review, generation and test-design fixtures. The automation draft and the
    /// generic envelope do not use it.
    /// </summary>
    private static readonly JsonSerializerOptions StructuredOutputOptions = CreateStructuredOutputOptions();

    /// <summary>
    /// Writes property names and enum values in camelCase. Passing false to the enum converter
    /// means integer enum values are not accepted when reading with these options.
    /// </summary>
    private static JsonSerializerOptions CreateStructuredOutputOptions() => new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, false) }
    };

    /// <summary>
    /// Acts only when the scenario is project chat and some system message carries the planner
    /// instruction, and returns false otherwise. Past that gate it always returns true, with either
    /// a plan or {"plan":null}. The user text must be valid JSON, because a parse failure here is
    /// not caught and propagates out of ExecuteAsync.
    /// </summary>
    private static bool TryCreateProjectKnowledgePlanResponse(
        AiProviderRequest request,
        out string response)
    {
        response = string.Empty;
        if (!string.Equals(request.Request.ScenarioId, "project-ai-chat-v1", StringComparison.Ordinal)
            || !request.Messages.Any(IsProjectKnowledgePlannerInstruction))
            return false;

        var input = request.Messages.LastOrDefault(message =>
            message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User)
            ?.ContentParts.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part.Text))?.Text;
        // No usable user text means no plan. The reply is still a well-formed planner response.
        if (string.IsNullOrWhiteSpace(input))
        {
            response = "{\"plan\":null}";
            return true;
        }

        using var document = JsonDocument.Parse(input);
        // A missing or non-string currentQuestion becomes an empty string. No keyword can match an
        // empty string, so the result falls through to {"plan":null}.
        var currentQuestion = document.RootElement.TryGetProperty("currentQuestion", out var questionElement)
            && questionElement.ValueKind == JsonValueKind.String
                ? questionElement.GetString() ?? string.Empty
                : string.Empty;
        // Matching uses case-insensitive substrings, so "testläuf" also covers "Testläufe". A
        // test-run question needs both a run word and a status word. "Testlauf" alone does not
        // count.
        var asksTestRuns = ContainsAny(currentQuestion, "testlauf", "testläuf")
            && ContainsAny(currentQuestion, "status", "abgeschlossen", "fertig", "offen");
        var asksResults = ContainsAny(currentQuestion, "testergebnis", "testergebnisse", "erfolg", "erfolgreich", "fehlschlag", "fehlgeschlagen");
        var asksRecurrences = ContainsAny(currentQuestion, "laufübergreifend", "laufuebergreifend", "wiederkehrende fehler", "wiederkehrende fehlsch", "recurring failure", "across test runs");
        var asksCounterfactual = ContainsAny(currentQuestion, "was wäre wenn", "was waere wenn", "what if", "unter der annahme", "assuming that", "was müsste sich ändern", "what would need to change");
        // Among all the flags, this one takes precedence: a question that mentions both blind
        // spots and "what if" gets the blind-spot plan.
        var asksBlindSpots = ContainsAny(currentQuestion, "blinde flecken", "blinder fleck", "blind spot", "datenqualitätslücken", "datenqualitaetsluecken", "data quality gaps", "nicht bewertbar", "not assessable", "stale tests", "lange nicht ausgeführt");

        if (asksBlindSpots)
        {
            // Only the phrases "nicht bewertbar" or "not assessable" narrow the radar to
            // statusCode NotAssessable. Every other blind-spot question gets an empty filter
            // array.
            var filters = ContainsAny(currentQuestion, "nicht bewertbar", "not assessable") ? "[{\"field\":\"statusCode\",\"operator\":\"equals\",\"value\":\"NotAssessable\"}]" : "[]";
            response = BlindSpotPlanJsonTemplate.Replace("FILTERS_JSON", filters, StringComparison.Ordinal);
            return true;
        }

        // Checked in a fixed order, so "what if untested and failed tests pass" yields
        // AllNotTestedResultsSucceed. A what-if question that matches no assumption gives null and
        // falls through to the recurrence and distribution checks.
        var assumptionCode = !asksCounterfactual ? null
            : ContainsAny(currentQuestion, "nicht getestet", "ungetestet", "not tested", "untested") ? "AllNotTestedResultsSucceed"
            : ContainsAny(currentQuestion, "fehlgeschlagen", "fehlschläge", "failed result", "failed test", "failures") ? "AllFailedResultsSucceed"
            : ContainsAny(currentQuestion, "anforderungsabdeckung", "anforderungen abgedeckt", "requirement coverage", "requirements covered", "coverage gap") ? "AllVisibleRequirementsCovered"
            : ContainsAny(currentQuestion, "änderungspfade zugeordnet", "aenderungspfade zugeordnet", "change paths mapped") ? "AllChangedPathsMapped" : null;
        if (assumptionCode is not null)
        {
            response = CounterfactualPlanJsonTemplate.Replace("ASSUMPTION_CODE", assumptionCode, StringComparison.Ordinal);
            return true;
        }

        // Recurrence questions come after the counterfactual check, so a recognized assumption
        // wins over them.
        if (asksRecurrences)
        {
            response = FailureRecurrencePlanJson;
            return true;
        }

        // Last fallback: runs and results together, runs only, results only, and otherwise a null
        // plan.
        response = asksTestRuns && asksResults
            ? TestRunAndResultDistributionPlanJson
            : asksTestRuns
                ? TestRunDistributionPlanJson
                : asksResults
                    ? TestResultDistributionPlanJson
                    : "{\"plan\":null}";
        return true;
    }

    /// <summary>
    /// Recognizes the planner by two markers that must both appear in the same text part of a
    /// system message. A part with a null text counts as no match.
    /// </summary>
    private static bool IsProjectKnowledgePlannerInstruction(AiProviderMessage message)
        => message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.System
            && message.ContentParts.Any(part =>
                (part.Text?.Contains("semantischer Abfrageplaner", StringComparison.Ordinal) ?? false)
                && part.Text.Contains("<allowed-catalog>", StringComparison.Ordinal));

    /// <summary>
    /// Returns true as soon as any candidate occurs anywhere in the value, ignoring case. Because
    /// matching is by substring, "status" also matches inside longer words.
    /// </summary>
    private static bool ContainsAny(string value, params string[] candidates)
        => candidates.Any(candidate => value.Contains(candidate, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Uses the first grounding source, and First throws if the request has none. The output is
    /// always one Info-level traceability finding with confidence 1 that requires a human decision,
    /// in English or German depending on RequestsEnglishOutput.
    /// </summary>
    private static string CreateRequirementReviewJson(AiProviderRequest request)
    {
        var source = request.Request.GroundingSources.First();
        var english = RequestsEnglishOutput(request);
        return JsonSerializer.Serialize(new RequirementReview.RequirementReviewModelResult
        {
            ContractVersion = "requirement-review/v1",
            Summary = english
                ? "Deterministic test mode: the permission-checked requirement source was processed successfully."
                : "Deterministischer Testmodus: Die berechtigungsgeprüfte Anforderungsquelle wurde erfolgreich verarbeitet.",
            Findings =
            [
                new RequirementReview.RequirementReviewFinding
                {
                    FindingId = "deterministic-review-1",
                    Category = RequirementReview.RequirementReviewCategory.Traceability,
                    Severity = RequirementReview.RequirementReviewSeverity.Info,
                    Location = source.DisplayName,
                    Fact = english
                        ? "The source was supplied to the deterministic development provider."
                        : "Die Quelle wurde dem deterministischen Development-Provider übergeben.",
                    Interpretation = english
                        ? "This proves the technical workflow, not a subject-matter review."
                        : "Dies belegt den technischen Ablauf, nicht eine fachliche Prüfung.",
                    Recommendation = english
                        ? "Use an approved AI profile for a subject-matter review."
                        : "Für eine fachliche Prüfung ist ein freigegebenes KI-Profil zu verwenden.",
                    SuggestedChange = english
                        ? "No automatic change is proposed in deterministic test mode."
                        : "Im deterministischen Testmodus wird keine automatische Änderung vorgeschlagen.",
                    Confidence = 1,
                    SourceIds = [source.SourceId],
                    RequiresHumanDecision = true
                }
            ]
        }, StructuredOutputOptions);
    }

    /// <summary>
    /// Same shape as the requirement review, but for the test-case review contract. It has its own
    /// contract version and finding id, and the same single-source requirement applies.
    /// </summary>
    private static string CreateTestCaseReviewJson(AiProviderRequest request)
    {
        var source = request.Request.GroundingSources.First();
        var english = RequestsEnglishOutput(request);
        return JsonSerializer.Serialize(new RuntimeWebMain.AI.TestCaseReview.TestCaseReviewModelResult
        {
            ContractVersion = "test-case-review/v1",
            Summary = english
                ? "Deterministic test mode: the permission-checked test-case source was processed successfully."
                : "Deterministischer Testmodus: Die berechtigungsgeprüfte Testfallquelle wurde erfolgreich verarbeitet.",
            Findings =
            [
                new RuntimeWebMain.AI.TestCaseReview.TestCaseReviewFinding
                {
                    FindingId = "deterministic-test-case-review-1",
                    Category = RuntimeWebMain.AI.TestCaseReview.TestCaseReviewCategory.Traceability,
                    Severity = RuntimeWebMain.AI.TestCaseReview.TestCaseReviewSeverity.Info,
                    Location = source.DisplayName,
                    Fact = english
                        ? "The source was supplied to the deterministic development provider."
                        : "Die Quelle wurde dem deterministischen Development-Provider übergeben.",
                    Interpretation = english
                        ? "This proves the technical workflow, not a subject-matter review."
                        : "Dies belegt den technischen Ablauf, nicht eine fachliche Prüfung.",
                    Recommendation = english
                        ? "Use an approved AI profile for a subject-matter review."
                        : "Für eine fachliche Prüfung ist ein freigegebenes KI-Profil zu verwenden.",
                    SuggestedChange = english
                        ? "No automatic change is proposed in deterministic test mode."
                        : "Im deterministischen Testmodus wird keine automatische Änderung vorgeschlagen.",
                    Confidence = 1,
                    SourceIds = [source.SourceId],
                    RequiresHumanDecision = true
                }
            ]
        }, StructuredOutputOptions);
    }

    /// <summary>
    /// Checks the raw text for the exact compact substring "outputLanguage":"en". A payload written
    /// with a space after the colon does not match and therefore falls back to German.
    /// </summary>
    private static bool RequestsEnglishOutput(AiProviderRequest request)
        => (request.Messages.LastOrDefault(message =>
            message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User)
            ?.ContentParts.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part.Text))?.Text ?? string.Empty)
            .Contains("\"outputLanguage\":\"en\"", StringComparison.Ordinal);

    /// <summary>
    /// Prefers the grounding source whose id equals the payload's primary source id, and otherwise
    /// uses the first one. Candidate types cycle through the enum in declaration order. With three
    /// enum values and five candidates, the type indices are 0, 1, 2, 0, 1.
    /// </summary>
    private static string CreateRequirementTestGenerationJson(AiProviderRequest request)
    {
        var payload = ReadGenerationPayload(request);
        var source = request.Request.GroundingSources.FirstOrDefault(item => string.Equals(item.SourceId, payload.PrimarySourceId, StringComparison.Ordinal))
            ?? request.Request.GroundingSources.First();
        var types = Enum.GetValues<TestCaseGeneration.RequirementTestGenerationCandidateType>();
        var candidates = Enumerable.Range(1, payload.CandidateCount).Select(index => CreateGenerationCandidate(index, types[(index - 1) % types.Length], source, payload.English)).ToArray();
        return JsonSerializer.Serialize(new TestCaseGeneration.RequirementTestGenerationModelResult
        {
            ContractVersion = "requirement-test-generation/v1",
            Summary = payload.English ? $"Deterministic test mode: {candidates.Length} editable, source-bound drafts were generated." : $"Deterministischer Testmodus: {candidates.Length} bearbeitbare, quellengebundene Entwürfe wurden erzeugt.",
            Candidates = candidates
        }, StructuredOutputOptions);
    }

    /// <summary>
    /// Each candidate gets an id and title numbered by its 1-based index, one precondition and
    /// exactly one step. All of them cite only the chosen source.
    /// </summary>
    private static TestCaseGeneration.RequirementTestGenerationCandidate CreateGenerationCandidate(
        int index, TestCaseGeneration.RequirementTestGenerationCandidateType type,
        SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiGroundingSourceModel source, bool english)
        => new()
        {
            CandidateId = $"deterministic-generation-{index}",
            Type = type,
            Title = english ? $"Deterministic test draft {index}" : $"Deterministischer Testentwurf {index}",
            Rationale = english ? $"This draft proves the technical generation path for source “{source.DisplayName}”." : $"Dieser Entwurf belegt den technischen Generierungsablauf für die Quelle „{source.DisplayName}“.",
            Description = english ? "Editable development-provider draft; a subject-matter review is still required." : "Bearbeitbarer Entwurf des Development-Providers; eine fachliche Prüfung bleibt erforderlich.",
            Preconditions = [english ? "The permission-checked requirement is available." : "Die berechtigungsgeprüfte Anforderung ist verfügbar."],
            Steps = [new TestCaseGeneration.RequirementTestGenerationStep { Action = english ? $"Perform deterministic test action {index}." : $"Deterministische Testaktion {index} ausführen.", ExpectedResult = english ? "The observable requirement behavior occurs." : "Das beobachtbare Anforderungsverhalten tritt ein." }],
            Confidence = 1, SourceIds = [source.SourceId], RequiresHumanDecision = true
        };

    /// <summary>
    /// Requires requestedCandidateCount, outputLanguage and primarySource.sourceId in the last user
    /// message's first non-blank text. A missing property throws KeyNotFoundException, and a
    /// wrongly typed value throws InvalidOperationException or FormatException. Only the exception
    /// is logged, never the input.
    /// </summary>
    private static GenerationPayload ReadGenerationPayload(AiProviderRequest request)
    {
        var input = request.Messages.LastOrDefault(message => message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User)?.ContentParts.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part.Text))?.Text;
        try
        {
            using var document = JsonDocument.Parse(input ?? string.Empty);
            var root = document.RootElement;
            var count = root.GetProperty("requestedCandidateCount").GetInt32();
            var english = string.Equals(root.GetProperty("outputLanguage").GetString(), "en", StringComparison.Ordinal);
            var sourceId = root.GetProperty("primarySource").GetProperty("sourceId").GetString();
            // Counts outside 2 to 10, or a blank source id, are not accepted. Those cases fall
            // back to the defaults without logging.
            if (count is >= 2 and <= 10 && !string.IsNullOrWhiteSpace(sourceId)) return new(count, english, sourceId);
        }
        catch (Exception exception) when (exception is JsonException or KeyNotFoundException or InvalidOperationException or FormatException)
        {
            AiHandledExceptionLogger.Log(null, exception, "Deterministic AI test-generation fixture input was invalid; no input content was logged.");
        }

        // Defaults: five candidates, a language taken from the raw-text check, and the first
        // grounding source, which throws if none exists.
        return new(5, RequestsEnglishOutput(request), request.Request.GroundingSources.First().SourceId);
    }

    /// <summary>
    /// Always returns the same synthetic design: one integer variable, one valid and one invalid
    /// class, and one data set per class. Every item cites payload.PrimarySourceId.
    /// </summary>
    private static string CreateTestDesignJson(AiProviderRequest request)
    {
        var payload = ReadTestDesignPayload(request);
        var summary = payload.English
            ? "Deterministic test mode: two source-bound boundary and equivalence-class data sets were derived."
            : "Deterministischer Testmodus: Zwei quellengebundene Datensätze für Grenzwerte und Äquivalenzklassen wurden abgeleitet.";
        return JsonSerializer.Serialize(new RuntimeWebMain.AI.TestDesign.TestDesignModelResult
        {
            ContractVersion = "test-design-data/v1",
            Summary = summary,
            Techniques = [
                RuntimeWebMain.AI.TestDesign.TestDesignTechnique.BoundaryValue,
                RuntimeWebMain.AI.TestDesign.TestDesignTechnique.EquivalencePartition
            ],
            Variables = [CreateDeterministicVariable(payload)],
            EquivalenceClasses = CreateDeterministicClasses(payload),
            DataSets = CreateDeterministicDataSets(payload),
            RequiresHumanDecision = true
        }, StructuredOutputOptions);
    }

    /// <summary>
    /// Integer variable limited to 1 through 100 with both ends inclusive. The equivalence classes
    /// and data sets below derive their values from these bounds.
    /// </summary>
    private static RuntimeWebMain.AI.TestDesign.TestDesignVariable CreateDeterministicVariable(TestDesignPayload payload)
        => new()
        {
            VariableId = "deterministic-amount",
            Name = payload.English ? "Amount" : "Betrag",
            Description = payload.English ? "Synthetic amount for proving the technical test-design workflow." : "Synthetischer Betrag zum Nachweis des technischen Testentwurfsablaufs.",
            DataType = RuntimeWebMain.AI.TestDesign.TestDesignDataType.Integer,
            Constraints = new()
            {
                Minimum = "1",
                Maximum = "100",
                MinimumInclusive = true,
                MaximumInclusive = true,
                AllowedValues = []
            },
            SourceIds = [payload.PrimarySourceId]
        };

    /// <summary>
    /// The valid class is represented by both inclusive bounds, 1 and 100. The invalid class is
    /// represented by 0, one below the minimum.
    /// </summary>
    private static IReadOnlyList<RuntimeWebMain.AI.TestDesign.TestDesignEquivalenceClass> CreateDeterministicClasses(TestDesignPayload payload)
        => [
            new()
            {
                ClassId = "deterministic-amount-valid",
                VariableId = "deterministic-amount",
                Kind = RuntimeWebMain.AI.TestDesign.TestDesignClassKind.Valid,
                Label = payload.English ? "Valid amount" : "Gültiger Betrag",
                Rationale = payload.English ? "The value is within the synthetic limits." : "Der Wert liegt innerhalb der synthetischen Grenzen.",
                RepresentativeValues = ["1", "100"],
                SourceIds = [payload.PrimarySourceId]
            },
            new()
            {
                ClassId = "deterministic-amount-invalid",
                VariableId = "deterministic-amount",
                Kind = RuntimeWebMain.AI.TestDesign.TestDesignClassKind.Invalid,
                Label = payload.English ? "Amount below minimum" : "Betrag unter Minimum",
                Rationale = payload.English ? "The value violates the synthetic minimum." : "Der Wert verletzt das synthetische Minimum.",
                RepresentativeValues = ["0"],
                SourceIds = [payload.PrimarySourceId]
            }
        ];

    /// <summary>
    /// Only the lower boundary is turned into data sets: 1 as valid and 0 as invalid. Both refer
    /// back to the class ids defined above.
    /// </summary>
    private static IReadOnlyList<RuntimeWebMain.AI.TestDesign.TestDesignDataSet> CreateDeterministicDataSets(TestDesignPayload payload)
        => [
            DataSet("deterministic-valid-minimum", RuntimeWebMain.AI.TestDesign.TestDesignExpectedValidity.Valid, "deterministic-amount-valid", "1", payload),
            DataSet("deterministic-invalid-below-minimum", RuntimeWebMain.AI.TestDesign.TestDesignExpectedValidity.Invalid, "deterministic-amount-invalid", "0", payload)
        ];

    /// <summary>
    /// Wraps one value for deterministic-amount into a data set. The rationale text is chosen by
    /// validity, so Valid gets the inclusive-minimum wording and every other validity gets the
    /// below-minimum wording.
    /// </summary>
    private static RuntimeWebMain.AI.TestDesign.TestDesignDataSet DataSet(
        string dataSetId,
        RuntimeWebMain.AI.TestDesign.TestDesignExpectedValidity validity,
        string classId,
        string value,
        TestDesignPayload payload)
        => new()
        {
            DataSetId = dataSetId,
            ExpectedValidity = validity,
            Techniques = [
                RuntimeWebMain.AI.TestDesign.TestDesignTechnique.BoundaryValue,
                RuntimeWebMain.AI.TestDesign.TestDesignTechnique.EquivalencePartition
            ],
            Rationale = payload.English
                ? validity == RuntimeWebMain.AI.TestDesign.TestDesignExpectedValidity.Valid ? "Covers the inclusive minimum." : "Covers the value directly below the minimum."
                : validity == RuntimeWebMain.AI.TestDesign.TestDesignExpectedValidity.Valid ? "Deckt das inklusive Minimum ab." : "Deckt den Wert unmittelbar unterhalb des Minimums ab.",
            Values = [new() { VariableId = "deterministic-amount", ClassId = classId, Value = value }],
            SourceIds = [payload.PrimarySourceId]
        };

    /// <summary>
    /// Takes the source id from testCase.primarySourceId, which must sit inside an object.
    /// outputLanguage is optional and counts as English only when it equals "en". A non-string
    /// value in either place throws InvalidOperationException, which is logged and leads to the
    /// defaults.
    /// </summary>
    private static TestDesignPayload ReadTestDesignPayload(AiProviderRequest request)
    {
        var input = request.Messages.LastOrDefault(message => message.Role == SybeNix.RuntimeClientServerShared.CommunicationModels.AI.AiMessageRole.User)?.ContentParts.FirstOrDefault(part => !string.IsNullOrWhiteSpace(part.Text))?.Text;
        try
        {
            using var document = JsonDocument.Parse(input ?? string.Empty);
            var root = document.RootElement;
            var sourceId = root.TryGetProperty("testCase", out var testCase) && testCase.ValueKind == JsonValueKind.Object && testCase.TryGetProperty("primarySourceId", out var source)
                ? source.GetString()
                : null;
            if (!string.IsNullOrWhiteSpace(sourceId))
                return new(
                    root.TryGetProperty("outputLanguage", out var outputLanguage) && string.Equals(outputLanguage.GetString(), "en", StringComparison.Ordinal),
                    sourceId);
        }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException)
        {
            AiHandledExceptionLogger.Log(null, exception, "Deterministic AI test-design fixture input was invalid; no input content was logged.");
        }

        // Defaults: language from the raw-text check and the first grounding source's id. First
        // throws if the request has no grounding sources.
        return new(RequestsEnglishOutput(request), request.Request.GroundingSources.First().SourceId);
    }
}
