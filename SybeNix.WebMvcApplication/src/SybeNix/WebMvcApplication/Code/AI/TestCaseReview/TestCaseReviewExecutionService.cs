/*
 * Submits AI review runs for a test case through the gateway and stores a binding that ties each
 * execution to its project, user, test case, object version and sources. Every later call
 * (polling, cancelling, reading the latest run, appending feedback) first re-checks the caller and
 * current input against that stored binding before it reaches the gateway. GetLatestAsync and
 * AppendFeedbackAsync both go through GetAsync. GetAsync checks the gateway snapshot against the
 * binding, parses a succeeded result using only the bound source ids, and attaches the caller's
 * feedback. Saving the binding has to follow the gateway submission, because the binding needs the
 * execution id and creation time from the receipt.
 */
using System.Globalization;
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.TestCaseReview;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Execution;
using SybeNix.WebMvcApplication.Code.AI.TestCaseReview.Persistence;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.TestCaseReview;

/// <summary>
/// Exposes the submission and polling boundary for asynchronous test-case review runs.
/// </summary>
public sealed class TestCaseReviewExecutionService
{
    private readonly TestCaseReviewRequestFactory _requestFactory;
    private readonly TestCaseReviewResponseParser _responseParser;
    private readonly ITestCaseReviewRunStore _runStore;
    private readonly ITestCaseReviewFeedbackStore _feedbackStore;
    private readonly IAiGateway _gateway;
    /// <summary>
    /// Used only to timestamp appended feedback entries.
    /// </summary>
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// Optional; used only to log a failed cancellation during submit cleanup.
    /// </summary>
    private readonly ILogger<TestCaseReviewExecutionService>? _logger;

    public TestCaseReviewExecutionService(
        TestCaseReviewRequestFactory requestFactory,
        TestCaseReviewResponseParser responseParser,
        ITestCaseReviewRunStore runStore,
        ITestCaseReviewFeedbackStore feedbackStore,
        IAiGateway gateway,
        TimeProvider timeProvider,
        ILogger<TestCaseReviewExecutionService>? logger = null)
    {
        _requestFactory = requestFactory;
        _responseParser = responseParser;
        _runStore = runStore;
        _feedbackStore = feedbackStore;
        _gateway = gateway;
        _logger = logger;
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// Submits an idempotent review request and stores its server-owned binding.
    /// </summary>
    public async Task<TestCaseReviewSubmission> SubmitAsync(
        int testCaseId,
        TestCaseReviewInput input,
        AiRequestContext context,
        Guid clientRequestId,
        CancellationToken cancellationToken)
    {
        // An empty id would give unrelated submissions the same idempotency key, so it is rejected
        // before any other validation.
        if (clientRequestId == Guid.Empty)
        {
            throw new ArgumentException("Eine Client-Request-ID ist erforderlich.", nameof(clientRequestId));
        }

        ValidateContextAndInput(testCaseId, input, context);

        // The "N" format yields 32 hex digits with no hyphens. The same key serves as object
        // reference and idempotency key, so resubmitting with one clientRequestId maps to the same
        // gateway request.
        var key = clientRequestId.ToString("N", CultureInfo.InvariantCulture);
        var request = _requestFactory.Create(
            input,
            objectReference: "test-case-review-" + key,
            idempotencyKey: "test-case-review-" + key);
        var receipt = await _gateway
            .SubmitAsync(request, context, cancellationToken)
            .ConfigureAwait(false);
        // The binding takes its execution id and CreatedUtc from the receipt; GetAsync later
        // requires the gateway snapshot to report that same CreatedUtc.
        var binding = CreateBinding(receipt, testCaseId, input, context);

        // If the binding cannot be saved, the gateway execution exists but no later call could
        // authorize it. It is therefore cancelled here and the original save exception is
        // rethrown.
        try
        {
            await _runStore
                .SaveAsync(binding, cancellationToken)
                .ConfigureAwait(false);
        }
        catch
        {
            try
            {
                // CancellationToken.None lets cleanup run even when the caller's token is what
                // made the save fail.
                await _gateway
                    .CancelAsync(receipt.ExecutionId, context, CancellationToken.None)
                    .ConfigureAwait(false);
            }
            catch (AiGatewayException cleanupException)
            {
                // Only gateway failures during cleanup are logged and swallowed; any other
                // exception thrown here replaces the save exception.
                AiHandledExceptionLogger.Log(
                    _logger,
                    cleanupException,
                    "Test-case-review cleanup could not cancel the orphaned AI execution.");
            }

            throw;
        }

        return new TestCaseReviewSubmission(receipt, binding);
    }

    /// <summary>
    /// Polls an execution after checking the persisted authorization binding.
    /// </summary>
    public async Task<TestCaseReviewExecutionSnapshot> GetAsync(
        Guid executionId,
        TestCaseReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // Authorization against the stored binding happens before the gateway is queried, so a
        // caller cannot poll an execution they do not own.
        var binding = await GetAuthorizedBindingAsync(
            executionId,
            currentInput,
            context,
            cancellationToken).ConfigureAwait(false);
        var snapshot = await _gateway
            .GetAsync(executionId, context, cancellationToken)
            .ConfigureAwait(false);

        // A snapshot whose id or creation time differs from the binding, or that reports success
        // while carrying an error, is treated as a contract violation rather than returned.
        if (snapshot.ExecutionId != executionId
            || snapshot.CreatedUtc != binding.CreatedUtc
            || (snapshot.Status == AiExecutionStatus.Succeeded && snapshot.Error is not null))
        {
            throw InvalidResponse();
        }

        // Only succeeded runs are parsed. Every other status gets a null review and empty
        // feedback, and the feedback store is not read.
        var review = snapshot.Status == AiExecutionStatus.Succeeded
            ? ParseSucceededResult(snapshot.Result, binding)
            : null;
        var feedback = review is null
            ? Array.Empty<TestCaseReviewFeedbackEntry>()
            : await _feedbackStore.ListAsync(
                executionId,
                context.ProjectReference,
                context.UserReference,
                cancellationToken).ConfigureAwait(false);
        // The boolean passed here is true when the test case's current ObjectVersion differs
        // ordinally from the version recorded at submission.
        return new TestCaseReviewExecutionSnapshot(
            snapshot.ExecutionId,
            snapshot.Status,
            snapshot.CreatedUtc,
            snapshot.StartedUtc,
            snapshot.CompletedUtc,
            binding,
            review,
            !string.Equals(binding.ObjectVersion, currentInput.ObjectVersion, StringComparison.Ordinal),
            feedback,
            ToError(snapshot.Error),
            ToProviderMetadata(snapshot.Result));
    }

    /// <summary>
    /// Cancels an execution after checking ownership of its persisted review binding.
    /// </summary>
    public async Task CancelAsync(
        Guid executionId,
        TestCaseReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // The binding itself is discarded; the call exists only to throw Unauthorized before the
        // gateway cancel.
        await GetAuthorizedBindingAsync(
            executionId,
            currentInput,
            context,
            cancellationToken).ConfigureAwait(false);
        await _gateway
            .CancelAsync(executionId, context, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Checks run in order: context, non-empty id, binding lookup scoped to project and user, exact
    /// test-case and primary-source match, then source coverage. Every failure, including a missing
    /// binding, throws the same Unauthorized error.
    /// </summary>
    private async Task<TestCaseReviewRunBinding> GetAuthorizedBindingAsync(
        Guid executionId,
        TestCaseReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContext(currentInput, context);

        if (executionId == Guid.Empty)
        {
            throw Unauthorized();
        }

        var binding = await _runStore
            .GetAsync(
                executionId,
                context.ProjectReference,
                context.UserReference,
                cancellationToken)
            .ConfigureAwait(false)
            ?? throw Unauthorized();

        if (!string.Equals(
                binding.TestCaseReference,
                currentInput.TestCaseReference,
                StringComparison.Ordinal)
            || !string.Equals(
                binding.PrimarySourceId,
                currentInput.PrimarySourceId,
                StringComparison.Ordinal))
        {
            throw Unauthorized();
        }

        var currentSourceIds = currentInput.Sources
            .Select(static source => source.SourceId)
            .ToHashSet(StringComparer.Ordinal);
        // Every bound source except knowledge_guideline ones must still appear in the current
        // input; extra current sources are allowed. Example: bound {A, B, guideline G} with
        // current {A, C} fails because B is gone, while current {A, B, C} passes.
        if (binding.Sources.Any(source =>
                !string.Equals(source.SourceKind, "knowledge_guideline", StringComparison.Ordinal)
                && !currentSourceIds.Contains(source.SourceId)))
        {
            throw Unauthorized();
        }

        return binding;
    }

    /// <summary>
    /// Sources are copied into an array at submission, and the contract label is fixed to
    /// "test-case-review/v1".
    /// </summary>
    private static TestCaseReviewRunBinding CreateBinding(
        AiExecutionReceiptModel receipt,
        int testCaseId,
        TestCaseReviewInput input,
        AiRequestContext context)
    {
        return new TestCaseReviewRunBinding(
            receipt.ExecutionId,
            context.ProjectReference,
            context.UserReference,
            testCaseId,
            input.TestCaseReference,
            input.Title,
            input.ObjectVersion,
            "test-case-review/v1",
            input.PrimarySourceId,
            input.OutputLanguage,
            input.IsContextTruncated,
            input.Sources.Select(source => new TestCaseReviewRunSourceBinding(
                source.SourceId,
                source.DisplayName,
                source.SourceKind,
                source.ObjectReference,
                source.IsTruncated)).ToArray(),
            receipt.CreatedUtc);
    }

    /// <summary>
    /// A result qualifies only if it is not safety-blocked, finished with Unknown or Stop, and has
    /// exactly one output part of kind Text or Json. A null result fails the pattern and is
    /// rejected.
    /// </summary>
    private TestCaseReviewModelResult ParseSucceededResult(
        AiExecutionResultModel? result,
        TestCaseReviewRunBinding binding)
    {
        var hasSingleText = result is
        {
            Safety.Status: not AiSafetyStatus.Blocked,
            FinishReason: AiFinishReason.Unknown
            or AiFinishReason.Stop,
            OutputParts.Count: 1,
        } && result.OutputParts[0].Kind
            is AiOutputPartKind.Text
            or AiOutputPartKind.Json;
        if (!hasSingleText)
        {
            throw InvalidResponse();
        }

        // A Json part is read from its Json property, anything else from Text; a null value is
        // passed to the parser as an empty string.
        var outputText = result!.OutputParts[0].Kind == AiOutputPartKind.Json
            ? result.OutputParts[0].Json
            : result.OutputParts[0].Text;
        // Allowed source ids come from the binding, not the current input, so findings may cite
        // only sources bound at submission.
        return _responseParser.Parse(
            outputText ?? string.Empty,
            binding.Sources.Select(static source => source.SourceId).ToHashSet(StringComparer.Ordinal));
    }

    private static void ValidateContextAndInput(
        int testCaseId,
        TestCaseReviewInput input,
        AiRequestContext context)
    {
        ValidateContext(input, context);

        // The reference must be exactly "test-case:" plus the id; for example, id 42 requires
        // "test-case:42". Ids of zero or below are rejected outright.
        if (testCaseId <= 0
            || !string.Equals(input.TestCaseReference, $"test-case:{testCaseId}", StringComparison.Ordinal))
        {
            throw new ArgumentException(
                "Der Testfall stimmt nicht mit dem Reviewkontext überein.",
                nameof(input));
        }
    }

    private static void ValidateContext(TestCaseReviewInput input, AiRequestContext context)
    {
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(context);

        // Only authenticated-user callers pass, and both references must be non-blank. The project
        // match ignores case here, while store lookups use the context's values as given.
        if (context.CallerKind != AiCallerKind.AuthenticatedUser
            || string.IsNullOrWhiteSpace(context.ProjectReference)
            || string.IsNullOrWhiteSpace(context.UserReference)
            || !string.Equals(
                context.ProjectReference,
                input.ProjectReference,
                StringComparison.OrdinalIgnoreCase))
        {
            throw Unauthorized();
        }
    }

    /// <summary>
    /// Keeps only code, retry flag and retry delay from the gateway error.
    /// </summary>
    private static TestCaseReviewExecutionError? ToError(AiErrorModel? error)
    {
        return error is null
            ? null
            : new TestCaseReviewExecutionError(
                error.Code,
                error.IsRetryable,
                error.RetryAfterSeconds);
    }

    /// <summary>
    /// Built whenever a result exists, whatever the execution status.
    /// </summary>
    private static TestCaseReviewProviderMetadata? ToProviderMetadata(AiExecutionResultModel? result)
    {
        return result is null
            ? null
            : new TestCaseReviewProviderMetadata(
                result.ProviderProfileId,
                result.ProviderKind,
                result.EffectiveModelId,
                result.UpstreamProvider,
                result.Usage,
                result.Cost);
    }

    /// <summary>
    /// Raised when gateway output breaks the review contract: snapshot mismatches and unusable
    /// succeeded results.
    /// </summary>
    private static TestCaseReviewResponseException InvalidResponse()
    {
        return new TestCaseReviewResponseException(
            "Die KI-Antwort entspricht nicht dem Testfall-Review-Vertrag.");
    }

    /// <summary>
    /// Wraps an Unauthorized error code in a gateway exception, so authorization failures surface
    /// the same way as gateway errors.
    /// </summary>
    private static AiGatewayException Unauthorized()
    {
        return new AiGatewayException(new AiErrorModel
        {
            Code = AiErrorCode.Unauthorized,
            Message = AiWebLocalization.TestCaseReviewWrongProject,
        });
    }

    /// <summary>Reads the latest persisted run and its project- and user-scoped feedback.</summary>
    public async Task<TestCaseReviewExecutionSnapshot?> GetLatestAsync(
        int testCaseId,
        TestCaseReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // Returns null when no run is stored for this test case and user. Otherwise the full
        // GetAsync path runs, so the latest run is re-authorized against the current input too.
        ValidateContextAndInput(testCaseId, currentInput, context);
        var binding = await _runStore
            .GetLatestAsync(
                testCaseId,
                context.ProjectReference,
                context.UserReference,
                cancellationToken)
            .ConfigureAwait(false);
        return binding is null
            ? null
            : await GetAsync(binding.ExecutionId, currentInput, context, cancellationToken)
                .ConfigureAwait(false);
    }

    /// <summary>Stores append only feedback for a current finding of a succeeded run.</summary>
    public async Task<TestCaseReviewExecutionSnapshot> AppendFeedbackAsync(
        Guid executionId,
        int testCaseId,
        string findingId,
        TestCaseReviewFeedbackDecision decision,
        string? comment,
        Guid feedbackId,
        TestCaseReviewInput currentInput,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        ValidateContextAndInput(testCaseId, currentInput, context);
        // A finding id must be non-blank and at most 160 characters, and the decision must be a
        // defined enum value.
        if (feedbackId == Guid.Empty
            || string.IsNullOrWhiteSpace(findingId)
            || findingId.Length > 160
            || !Enum.IsDefined(decision))
        {
            throw new ArgumentException("Das Testfall-Reviewerfeedback ist ungültig.");
        }

        // A whitespace-only comment becomes null and other comments are trimmed. The
        // 2,000-character limit applies after trimming, and a Commented decision requires a
        // comment.
        var normalizedComment = string.IsNullOrWhiteSpace(comment) ? null : comment.Trim();
        if (normalizedComment?.Length > 2_000
            || (decision == TestCaseReviewFeedbackDecision.Commented
                && normalizedComment is null))
        {
            throw new ArgumentException("Der Reviewerkommentar fehlt oder ist zu groß.");
        }

        // Fetching a fresh snapshot re-authorizes the caller and re-parses the review. The
        // feedback can then be checked against findings that exist right now.
        var snapshot = await GetAsync(
            executionId,
            currentInput,
            context,
            cancellationToken).ConfigureAwait(false);
        // A run that has not succeeded, or has no finding with this exact id, rejects the feedback
        // as an argument error.
        if (snapshot.Status != AiExecutionStatus.Succeeded
            || snapshot.Review?.Findings.Any(finding => string.Equals(
                finding.FindingId,
                findingId,
                StringComparison.Ordinal)) != true)
        {
            throw new ArgumentException("Das Feedback verweist nicht auf einen verfügbaren Reviewhinweis.");
        }

        await _feedbackStore.AppendAsync(
            new TestCaseReviewFeedbackEntry(
                feedbackId,
                executionId,
                context.ProjectReference,
                context.UserReference,
                findingId,
                decision,
                normalizedComment,
                _timeProvider.GetUtcNow().UtcDateTime),
            cancellationToken).ConfigureAwait(false);
        // The list is read again after the append so the returned snapshot includes the new entry;
        // `with` replaces only the Feedback member.
        var feedback = await _feedbackStore.ListAsync(
            executionId,
            context.ProjectReference,
            context.UserReference,
            cancellationToken).ConfigureAwait(false);
        return snapshot with { Feedback = feedback };
    }
}
