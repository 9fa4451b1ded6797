/*
 * Coordinates requirement-review AI runs: it checks the caller and the requirement input, submits
 * a request through the AI gateway, and stores a run binding that ties the gateway execution to
 * the project, user, requirement, object version and sources. Reads, cancels and feedback calls
 * each reload that binding from the run store, scoped to the caller's project and user, and
 * compare it with the current input before touching the gateway. A successful result is parsed
 * against the source IDs stored in the binding, then combined with stored feedback and an outdated
 * flag into a snapshot. A binding exists only after SubmitAsync has saved it, and if that save
 * fails the new gateway execution is cancelled.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.RequirementReview;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.RequirementReview.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.RequirementReview;

/// <summary>Isolates requirement-review gateway orchestration from ASP.NET presentation concerns.</summary>
public sealed class RequirementReviewExecutionService
{
    private readonly RequirementReviewRequestFactory requestFactory;
    private readonly RequirementReviewResponseParser responseParser;
    /// <summary>
    /// Every lookup passes the caller's project and user references along with the execution or
    /// requirement ID, and a null result is treated as unauthorized.
    /// </summary>
    private readonly IRequirementReviewRunStore _runStore;
    private readonly IRequirementReviewFeedbackStore _feedbackStore;
    private readonly IAiGateway gateway;
    /// <summary>
    /// Used only to timestamp feedback entries; a run's creation time comes from the gateway
    /// receipt instead.
    /// </summary>
    private readonly System.TimeProvider _timeProvider;
    private readonly ILogger<RequirementReviewExecutionService>? logger;

    public RequirementReviewExecutionService(
        RequirementReviewRequestFactory requestFactory,
        RequirementReviewResponseParser responseParser,
        IRequirementReviewRunStore runStore,
        IRequirementReviewFeedbackStore feedbackStore,
        IAiGateway gateway,
        System.TimeProvider timeProvider,
        ILogger<RequirementReviewExecutionService>? logger = null)
    {
        this.requestFactory = requestFactory;
        this.responseParser = responseParser;
        this.gateway = gateway;
        this.logger = logger;
        _runStore = runStore;
        _feedbackStore = feedbackStore;
        _timeProvider = timeProvider;
    }

    /// <summary>Submits an authorized review job and durably associates its persistent reference.</summary>
    public async Task<RequirementReviewSubmission> SubmitAsync(
        int requirementId,
        RequirementReviewInput input,
        AiRequestContext context,
        System.Guid clientRequestId,
        CancellationToken cancellationToken)
    {
        // The client request ID is the only per-submission value in the gateway identifiers built
        // below, so an empty GUID is refused before any work is done.
        if (clientRequestId == System.Guid.Empty)
        {
            throw new System.ArgumentException("Eine Client-Request-ID ist erforderlich.", nameof(clientRequestId));
        }

        ValidateContextAndInput(requirementId, input, context);
        // The "N" format gives 32 hex digits without hyphens, and the same string goes into both
        // factory arguments, so resubmitting with the same client request ID reproduces identical
        // identifiers.
        var key = clientRequestId.ToString("N", CultureInfo.InvariantCulture);
        var request = requestFactory.Create(input, $"requirement-review-{key}", $"requirement-review-{key}");
        // The gateway execution is created before anything is persisted, so a failed save below
        // would leave it without a binding unless it is cancelled.
        var receipt = await gateway.SubmitAsync(request, context, cancellationToken);
        // The binding keeps the receipt's ExecutionId and CreatedUtc; GetAsync later requires the
        // gateway snapshot to match both.
        var binding = CreateBinding(receipt, requirementId, input, context);
        try
        {
            await _runStore.SaveAsync(binding, cancellationToken);
        }
        catch
        {
            try
            {
                // CancellationToken.None lets the cleanup run even when the caller's token is what
                // made the save fail.
                await gateway.CancelAsync(receipt.ExecutionId, context, System.Threading.CancellationToken.None);
            }
            catch (AiGatewayException cleanupException)
            {
                // Only AiGatewayException is caught here; any other exception from the cleanup
                // propagates and replaces the original save failure.
                AiHandledExceptionLogger.Log(
                    logger,
                    cleanupException,
                    "Requirement-review cleanup could not cancel the orphaned AI execution.");
            }
            // Rethrows the original save exception after cleanup has been attempted.
            throw;
        }

        return new RequirementReviewSubmission(receipt, binding);
    }

    /// <summary>Resolves the authorized persistent reference and returns its current AI execution state.</summary>
    public async Task<RequirementReviewExecutionSnapshot> GetAsync(
        System.Guid executionId,
        RequirementReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // Authorization comes first, so the gateway is never queried for an execution the caller
        // has no binding for.
        var binding = await GetAuthorizedBindingAsync(executionId, currentInput, context, cancellationToken);
        var snapshot = await gateway.GetAsync(executionId, context, cancellationToken);
        // A different ID or creation time means the gateway returned an execution other than the
        // one bound at submission, and it is rejected as a contract violation.
        if (snapshot.ExecutionId != executionId || snapshot.CreatedUtc != binding.CreatedUtc)
        {
            throw InvalidResponse();
        }

        // A succeeded status that also carries an error is treated as a broken response, not as a
        // partial success.
        if (snapshot.Status == AiExecutionStatus.Succeeded && snapshot.Error is not null)
        {
            throw InvalidResponse();
        }

        // Only succeeded runs are parsed; every other status leaves Review null, and parsing can
        // itself throw InvalidResponse.
        var review = snapshot.Status == AiExecutionStatus.Succeeded
            ? ParseSucceededResult(snapshot.Result, binding)
            : null;
        // Feedback is loaded only when a parsed review exists, since entries refer to its
        // findings; otherwise an empty array is used.
        var feedback = review is null
            ? System.Array.Empty<RequirementReviewFeedbackEntry>()
            : await _feedbackStore.ListAsync(
                executionId,
                context.ProjectReference,
                context.UserReference,
                cancellationToken);
        // Uses the secondary constructor, so error and provider come last here. IsOutdated is true
        // when the bound ObjectVersion differs ordinally from the current one, for example "3"
        // stored and "4" current.
        return new RequirementReviewExecutionSnapshot(
            snapshot.ExecutionId,
            snapshot.Status,
            snapshot.CreatedUtc,
            snapshot.StartedUtc,
            snapshot.CompletedUtc,
            binding,
            review,
            !string.Equals(binding.ObjectVersion, currentInput.ObjectVersion, System.StringComparison.Ordinal),
            feedback,
            ToError(snapshot.Error),
            ToProviderMetadata(snapshot.Result));
    }

    /// <summary>Cancels an execution only through its persisted project and user ownership reference.</summary>
    public async Task CancelAsync(
        System.Guid executionId,
        RequirementReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // The binding is discarded; the call only serves to throw when the caller is not bound to
        // this execution.
        await GetAuthorizedBindingAsync(executionId, currentInput, context, cancellationToken);
        await gateway.CancelAsync(executionId, context, cancellationToken);
    }

    /// <summary>Provides refresh recovery without exposing another user's execution for the requirement.</summary>
    public async Task<RequirementReviewExecutionSnapshot?> GetLatestAsync(
        int requirementId,
        RequirementReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContextAndInput(requirementId, currentInput, context);
        var latest = await _runStore.GetLatestAsync(
            requirementId,
            context.ProjectReference,
            context.UserReference,
            cancellationToken);
        // Runs the full GetAsync, including the binding checks, so a latest run whose sources no
        // longer match the current input throws Unauthorized rather than returning null.
        return latest is null ? null : await GetAsync(latest.ExecutionId, currentInput, context, cancellationToken);
    }

    /// <summary>Appends a reviewer decision to an authorized completed review.</summary>
    public async Task<RequirementReviewExecutionSnapshot> AppendFeedbackAsync(
        System.Guid executionId,
        int requirementId,
        string findingId,
        RequirementReviewFeedbackDecision decision,
        string? comment,
        System.Guid feedbackId,
        RequirementReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContextAndInput(requirementId, currentInput, context);
        // The finding ID is capped at 160 characters, and Enum.IsDefined rejects cast values
        // outside the enum, such as (RequirementReviewFeedbackDecision)99.
        if (feedbackId == System.Guid.Empty || string.IsNullOrWhiteSpace(findingId) ||
            findingId.Length > 160 ||
            !System.Enum.IsDefined(decision))
        {
            throw new System.ArgumentException("Das Requirement-Reviewerfeedback ist ungültig.");
        }

        // Whitespace-only comments become null, and the trimmed text is what gets measured and
        // stored; for example, "  ok  " becomes "ok".
        var normalizedComment = string.IsNullOrWhiteSpace(comment) ? null : comment.Trim();
        // A Commented decision needs text; other decisions may have no comment, and any comment
        // longer than 2000 characters is refused.
        if (normalizedComment?.Length > 2000 ||
            (decision == RequirementReviewFeedbackDecision.Commented && normalizedComment is null))
        {
            throw new System.ArgumentException("Der Reviewerkommentar fehlt oder ist zu groß.");
        }

        // GetAsync performs authorization and parsing, so the finding check below runs against the
        // review exactly as the caller would see it.
        var snapshot = await GetAsync(executionId, currentInput, context, cancellationToken);
        if (snapshot.Status != AiExecutionStatus.Succeeded || snapshot.Review is null ||
            !snapshot.Review.Findings.Any(finding => string.Equals(
                finding.FindingId,
                findingId,
                System.StringComparison.Ordinal)))
        {
            throw new System.ArgumentException("Das Feedback verweist nicht auf einen verfügbaren Reviewhinweis.");
        }

        await _feedbackStore.AppendAsync(new RequirementReviewFeedbackEntry(
            feedbackId,
            executionId,
            context.ProjectReference,
            context.UserReference,
            findingId,
            decision,
            normalizedComment,
            _timeProvider.GetUtcNow().UtcDateTime), cancellationToken);
        // The list is read again after the append so the returned snapshot includes the new entry;
        // the snapshot from GetAsync carries the feedback from before the append.
        var feedback = await _feedbackStore.ListAsync(
            executionId,
            context.ProjectReference,
            context.UserReference,
            cancellationToken);
        // The with expression copies the snapshot and replaces only Feedback.
        return snapshot with { Feedback = feedback };
    }

    /// <summary>
    /// Returns the stored binding only when it belongs to the caller's project and user and still
    /// matches the current requirement, primary source and sources; every failure raises the same
    /// Unauthorized error.
    /// </summary>
    private async Task<RequirementReviewRunBinding> GetAuthorizedBindingAsync(
        System.Guid executionId,
        RequirementReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContext(currentInput, context);
        if (executionId == System.Guid.Empty)
        {
            throw Unauthorized();
        }

        // A missing binding gives the same error as a mismatched one, so callers cannot tell the
        // two cases apart.
        var binding = await _runStore.GetAsync(executionId, context.ProjectReference, context.UserReference, cancellationToken)
            ?? throw Unauthorized();
        if (!string.Equals(binding.RequirementReference, currentInput.RequirementReference, System.StringComparison.Ordinal)
            || !string.Equals(binding.PrimarySourceId, currentInput.PrimarySourceId, System.StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        // Each bound source except those of kind "knowledge_guideline" must still be in the
        // current input, while extra current sources are allowed. For example, bound {a, g} with g
        // a guideline passes against current {a, b}, but bound {a, c} fails against current {a}.
        var currentSourceIds = currentInput.Sources.Select(source => source.SourceId).ToHashSet(System.StringComparer.Ordinal);
        if (binding.Sources.Any(source =>
            !string.Equals(source.SourceKind, "knowledge_guideline", System.StringComparison.Ordinal)
            && !currentSourceIds.Contains(source.SourceId)))
        {
            throw Unauthorized();
        }
        return binding;
    }

    /// <summary>
    /// The null-forgiving operators rely on ValidateContext having already rejected blank project
    /// and user references.
    /// </summary>
    private static RequirementReviewRunBinding CreateBinding(
        AiExecutionReceiptModel receipt,
        int requirementId,
        RequirementReviewInput input,
        AiRequestContext context)
    {
        var sources = input.Sources.Select(source => new RequirementReviewRunSourceBinding(
            source.SourceId,
            source.DisplayName,
            source.SourceKind,
            source.ObjectReference,
            source.IsTruncated)).ToArray();
        // The "requirement-review/v1" value is a fixed string stored with every run binding.
        return new RequirementReviewRunBinding(
            receipt.ExecutionId,
            context.ProjectReference!,
            context.UserReference!,
            requirementId,
            input.RequirementReference,
            input.Title,
            input.ObjectVersion,
            "requirement-review/v1",
            input.PrimarySourceId,
            input.OutputLanguage,
            input.IsContextTruncated,
            sources,
            receipt.CreatedUtc);
    }

    private RequirementReviewModelResult ParseSucceededResult(
        AiExecutionResultModel? result,
        RequirementReviewRunBinding binding)
    {
        // Rejects a missing result, blocked safety, any of the listed finish reasons, any count of
        // output parts other than one, and any part kind other than text or JSON.
        if (result is null || result.Safety.Status == AiSafetyStatus.Blocked ||
            result.FinishReason is AiFinishReason.Length or AiFinishReason.ContentFilter or AiFinishReason.Failed
                or AiFinishReason.Cancelled or AiFinishReason.Blocked ||
            result.OutputParts.Count != 1 ||
            result.OutputParts[0].Kind is not (AiOutputPartKind.Text or AiOutputPartKind.Json))
        {
            throw InvalidResponse();
        }

        // A JSON part supplies its Json property and a text part its Text; null content reaches
        // the parser as an empty string.
        var json = result.OutputParts[0].Kind == AiOutputPartKind.Json
            ? result.OutputParts[0].Json
            : result.OutputParts[0].Text;
        // The source ID set comes from the binding, that is, the sources at submission time, not
        // from the current input.
        return responseParser.Parse(
            json ?? string.Empty,
            new System.Collections.Generic.HashSet<string>(
                binding.Sources.Select(source => source.SourceId),
                System.StringComparer.Ordinal));
    }

    private static void ValidateContextAndInput(
        int requirementId,
        RequirementReviewInput input,
        AiRequestContext context)
    {
        ValidateContext(input, context);
        // The ID must be positive and the reference must be exactly "requirement:" plus the ID;
        // for 42 that is "requirement:42", so "requirement:042" fails.
        if (requirementId <= 0 || !string.Equals(
            input.RequirementReference,
            $"requirement:{requirementId}",
            System.StringComparison.Ordinal))
        {
            throw new System.ArgumentException("Die Anforderung stimmt nicht mit dem Reviewkontext überein.", nameof(input));
        }
    }

    private static void ValidateContext(RequirementReviewInput input, AiRequestContext context)
    {
        System.ArgumentNullException.ThrowIfNull(input);
        System.ArgumentNullException.ThrowIfNull(context);
        // Only user callers with non-blank project and user references pass; the project
        // comparison ignores case, unlike the ordinal comparisons used elsewhere.
        if (context.CallerKind != AiCallerKind.User || string.IsNullOrWhiteSpace(context.ProjectReference) ||
            string.IsNullOrWhiteSpace(context.UserReference) || !string.Equals(
                context.ProjectReference,
                input.ProjectReference,
                System.StringComparison.OrdinalIgnoreCase))
        {
            throw Unauthorized();
        }
    }

    /// <summary>
    /// Keeps only the code, the retryable flag and the retry delay from the gateway error; its
    /// message is not carried over.
    /// </summary>
    private static RequirementReviewExecutionError? ToError(AiErrorModel? error) => error is null
        ? null
        : new RequirementReviewExecutionError(error.Code, error.IsRetryable, error.RetryAfterSeconds);

    /// <summary>
    /// Metadata is mapped whenever a result is present, whatever the execution status.
    /// </summary>
    private static RequirementReviewProviderMetadata? ToProviderMetadata(AiExecutionResultModel? result) => result is null
        ? null
        : new RequirementReviewProviderMetadata(
            result.ProviderProfileId,
            result.ProviderKind,
            result.EffectiveModelId,
            result.UpstreamProvider,
            result.Usage,
            result.Cost);

    private static RequirementReviewResponseException InvalidResponse() =>
        new("Die KI-Antwort entspricht nicht dem Requirement-Review-Vertrag.");

    /// <summary>
    /// Every authorization failure here uses this error, with the Unauthorized code and the
    /// localized wrong-project message.
    /// </summary>
    private static AiGatewayException Unauthorized() => new(new AiErrorModel
    {
        Code = AiErrorCode.Unauthorized,
        Message = AiWebLocalization.RequirementReviewWrongProject
    });
}

/// <summary>A replay-safe accepted gateway submission and its durable application binding.</summary>
public sealed record RequirementReviewSubmission(
    AiExecutionReceiptModel Receipt,
    RequirementReviewRunBinding Binding);

/// <summary>Authorized execution status combined with the parsed result and review context state.</summary>
public sealed record RequirementReviewExecutionSnapshot(
    System.Guid ExecutionId,
    AiExecutionStatus Status,
    System.DateTime CreatedUtc,
    System.DateTime? StartedUtc,
    System.DateTime? CompletedUtc,
    RequirementReviewExecutionError? Error,
    RequirementReviewProviderMetadata? Provider,
    RequirementReviewRunBinding Binding,
    RequirementReviewModelResult? Review,
    bool IsOutdated,
    IReadOnlyList<RequirementReviewFeedbackEntry> Feedback)
{
    /// <summary>Constructor taking error and provider metadata as optional trailing values.</summary>
    public RequirementReviewExecutionSnapshot(
        System.Guid ExecutionId,
        AiExecutionStatus Status,
        System.DateTime CreatedUtc,
        System.DateTime? StartedUtc,
        System.DateTime? CompletedUtc,
        RequirementReviewRunBinding Binding,
        RequirementReviewModelResult? Review,
        bool IsOutdated,
        IReadOnlyList<RequirementReviewFeedbackEntry> Feedback,
        RequirementReviewExecutionError? Error = null,
        RequirementReviewProviderMetadata? Provider = null)
        : this(ExecutionId, Status, CreatedUtc, StartedUtc, CompletedUtc, Error, Provider, Binding, Review,
            IsOutdated, Feedback)
    {
    }
}

/// <summary>Small UI-oriented error projection without leaking gateway vendor diagnostics.</summary>
public sealed record RequirementReviewExecutionError(
    AiErrorCode Code,
    bool IsRetryable,
    int? RetryAfterSeconds);

/// <summary>Advisory provider metadata from an authorized gateway result, free of prompts, links or vendor diagnostics.</summary>
public sealed record RequirementReviewProviderMetadata(
    string ProviderProfileId,
    AiProviderKind ProviderKind,
    string EffectiveModelId,
    string? UpstreamProvider,
    AiProviderUsageModel? Usage,
    AiCostModel? Cost);

/// <summary>Review sources prepared for a requirement, with a flag for truncated context.</summary>
public sealed record RequirementReviewSourceMaterialization(
    IReadOnlyList<RequirementReviewSource> Sources,
    bool IsContextTruncated);
