/*
 * Turns a user question into a project-knowledge query plan by sending one planning request
 * through the AI gateway, waiting for that execution to finish, and reducing the outcome to
 * Planned, NotMapped or Unavailable. CreatePlanAsync checks the options, admits explicit
 * modifiers, and builds the request. It then either takes the returned snapshot as final or polls
 * the gateway until the execution leaves Accepted/Running or the deadline passes, cancelling it on
 * timeout. A succeeded snapshot must carry a result tied to the same execution and sequence number
 * before its single text or JSON output is parsed and normalized.
 */
namespace SybeNix.WebMvcApplication.Code.AI.ProjectKnowledge;

using System.Linq;
using Code.AI.Execution;
using Code.AI.ProjectChat;
using Localization;
using Microsoft.Extensions.Logging;
using RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;
using ProjectKnowledgeParseException = RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeQueryException;

/// <summary>
/// Options for semantic project-knowledge planning completion.
/// </summary>
public sealed class ProjectKnowledgeSemanticPlannerOptions
{
    /// <summary>
    /// The maximum time spent waiting for the single model completion.
    /// </summary>
    public TimeSpan CompletionTimeout { get; init; } = TimeSpan.FromSeconds(45);

    /// <summary>
    /// The interval between execution status reads while waiting.
    /// </summary>
    public TimeSpan PollInterval { get; init; } = TimeSpan.FromMilliseconds(100);
}

/// <summary>
/// Web layer adapter that waits for the authoritative unstructured AI
/// accepted-work result and returns only the bootstrap-owned closed payload.
/// </summary>
public sealed class ProjectKnowledgeSemanticPlanner : IProjectKnowledgeSemanticPlanner
{
    private readonly IAiGateway _gateway;
    private readonly ProjectKnowledgeSemanticPlanRequestFactory _requestFactory;
    private readonly ProjectKnowledgeSemanticPlanJsonParser _parser;
    private readonly ProjectKnowledgeSemanticPlanNormalizer _normalizer;
    private readonly ProjectKnowledgeSemanticPlannerOptions _options;
    /// <summary>
    /// The deadline check and Task.Delay both read this clock, so an injected provider decides when
    /// polling stops.
    /// </summary>
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<ProjectKnowledgeSemanticPlanner> _logger;

    /// <summary>
    /// Initializes the semantic planner.
    /// </summary>
    /// <param name="gateway">Authoritative AI gateway.</param>
    /// <param name="requestFactory">Bootstrap-owned request factory.</param>
    /// <param name="parser">Closed-schema parser.</param>
    /// <param name="normalizer">Title normalizer and planner-confidence encoder.</param>
    /// <param name="options">Timeout and polling options.</param>
    /// <param name="timeProvider">Clock used for deterministic timeout handling.</param>
    /// <param name="logger">Safe-diagnostics logger.</param>
    public ProjectKnowledgeSemanticPlanner(
        IAiGateway gateway,
        ProjectKnowledgeSemanticPlanRequestFactory requestFactory,
        ProjectKnowledgeSemanticPlanJsonParser parser,
        ProjectKnowledgeSemanticPlanNormalizer normalizer,
        ProjectKnowledgeSemanticPlannerOptions options,
        TimeProvider timeProvider,
        ILogger<ProjectKnowledgeSemanticPlanner> logger)
    {
        _gateway = gateway;
        _requestFactory = requestFactory;
        _parser = parser;
        _normalizer = normalizer;
        _options = options;
        _timeProvider = timeProvider;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<ProjectKnowledgeSemanticPlanningResult> CreatePlanAsync(
        string question,
        IReadOnlyList<ProjectAiChatConversationContextTurn> previousTurns,
        AiRequestContext context,
        CancellationToken cancellationToken,
        bool includeClarification = false)
    {
        // Options are checked on every call, not in the constructor, so invalid settings throw
        // here before any request is sent.
        ValidateOptions();
        // The modifiers admitted from the question, which depend on includeClarification, are
        // passed to the request factory together with the history and the planning capability.
        var admittedModifiers = ProjectKnowledgeExplicitModifierAllowlist
            .Admit(question, includeClarification);
        var request = _requestFactory.Create(
            question,
            previousTurns,
            AiCapabilities.ProjectKnowledgePlanning,
            admittedModifiers);
        var receipt = await _gateway.CreateAsync(request, context, cancellationToken);
        // When the receipt has no Invocation, its Execution snapshot is used as the final state.
        // Otherwise the execution is polled by its Id until it reaches a final state.
        var snapshot = receipt.Invocation is null
            ? receipt.Execution
            : await WaitForCompletionAsync(receipt.Execution.Id, context, cancellationToken);

        // Any final status other than Succeeded becomes Unavailable. Cancelled maps to a
        // non-retryable cancellation error, while OutcomeUnknown and every other status map to
        // retryable errors.
        if (snapshot.Status != AiExecutionStatus.Succeeded)
        {
            return ProjectKnowledgeSemanticPlanningResult.Unavailable(
                CreateExecutionError(snapshot.Status));
        }

        // The result must belong to this execution, match its exact sequence number, and have a
        // logical result id. For example, a result with SequenceNumber 3 on a snapshot at 4 is
        // logged and reported as retryable Unavailable, and is never parsed.
        if (snapshot.Result is null
            || snapshot.Result.ExecutionId != snapshot.Id
            || snapshot.Result.SequenceNumber != snapshot.SequenceNumber
            || string.IsNullOrWhiteSpace(snapshot.Result.LogicalResultId))
        {
            _logger.LogWarning(
                "Die semantische KI-Ausführung {ExecutionId} hatte kein passendes Ergebnis.",
                snapshot.Id);
            return ProjectKnowledgeSemanticPlanningResult.Unavailable(
                new AiErrorModel
                {
                    Code = AiErrorCode.Internal,
                    Message = AiWebLocalization.SemanticPlanningIncomplete,
                    IsRetryable = true,
                });
        }

        // Zero text/JSON parts, or more than one, yield null. That case is reported as NotMapped,
        // not as an error.
        var rawPayload = ReadSinglePayload(snapshot.Result);
        if (rawPayload is null)
        {
            return ProjectKnowledgeSemanticPlanningResult.NotMapped();
        }

        SemanticPlanWire? wire;
        try
        {
            // Only the parser's query exception is caught and turned into a retryable Unavailable
            // result; any other exception type propagates to the caller.
            wire = _parser.Parse(rawPayload);
        }
        catch (ProjectKnowledgeParseException exception)
        {
            _logger.LogInformation(
                exception,
                "Das semantische Abfrageplan-Ergebnis {LogicalResultId} enthielt kein gültiges Schema.",
                snapshot.Result.LogicalResultId);
            return ProjectKnowledgeSemanticPlanningResult.Unavailable(
                new AiErrorModel
                {
                    Code = AiErrorCode.Internal,
                    Message = AiWebLocalization.SemanticPlanningIncomplete,
                    IsRetryable = true,
                });
        }

        // A null wire is a valid "no plan" answer, unlike a parse failure, so it becomes NotMapped
        // without a phrase.
        if (wire is null)
        {
            return ProjectKnowledgeSemanticPlanningResult.NotMapped();
        }

        // If normalization yields no plan, the wire's UnmappedPhrase is carried into the NotMapped
        // result.
        var plan = _normalizer.Normalize(wire);
        return plan is null
            ? ProjectKnowledgeSemanticPlanningResult.NotMapped(wire.UnmappedPhrase)
            : ProjectKnowledgeSemanticPlanningResult.Planned(plan);
    }

    private async Task<AiExecutionSnapshotModel> WaitForCompletionAsync(
        Guid executionId,
        AiRequestContext context,
        CancellationToken cancellationToken)
    {
        // The deadline is fixed once at the start. With the defaults of 45 s and 100 ms, the loop
        // makes at most about 450 reads, and fewer if each GetAsync call takes noticeable time.
        var deadline = _timeProvider.GetUtcNow() + _options.CompletionTimeout;
        while (_timeProvider.GetUtcNow() < deadline)
        {
            var snapshot = await _gateway.GetAsync(executionId, context, cancellationToken);
            // Any status other than Accepted or Running counts as final, including failure states.
            // Such snapshots are returned so CreatePlanAsync can classify them.
            if (snapshot.Status is not (
                AiExecutionStatus.Accepted or AiExecutionStatus.Running))
            {
                return snapshot;
            }

            // If the caller's token is cancelled during this delay or during GetAsync, the
            // resulting exception propagates and the remote execution is not cancelled here.
            await Task.Delay(_options.PollInterval, _timeProvider, cancellationToken);
        }

        // After the deadline passes, cancellation of the remote execution is attempted first, and
        // only then is the timeout raised.
        await CancelExecutionAsync(executionId, context);
        _logger.LogInformation("Der semantische Projektabfrageplan wurde wegen einer Zeitüberschreitung abgebrochen.");
        // A timeout surfaces as a thrown AiGatewayException carrying a retryable error, not as an
        // Unavailable result.
        throw new AiGatewayException(
            new AiErrorModel
            {
                Code = AiErrorCode.Internal,
                Message = AiWebLocalization.SemanticPlanningTimedOut,
                IsRetryable = true,
            },
            null);
    }

    private async Task CancelExecutionAsync(Guid executionId, AiRequestContext context)
    {
        try
        {
            // The cancel request uses CancellationToken.None, so it does not depend on any caller
            // token.
            await _gateway.CancelAsync(executionId, context, CancellationToken.None);
        }
        catch (Exception exception)
        {
            // A failed cancel is only logged, so the caller still receives the timeout exception
            // thrown after this call.
            _logger.LogWarning(
                exception,
                "Die semantische KI-Ausführung {ExecutionId} konnte nicht abgebrochen werden.",
                executionId);
        }
    }

    private static AiErrorModel CreateExecutionError(AiExecutionStatus status)
        => status switch
        {
            AiExecutionStatus.Cancelled => new AiErrorModel
            {
                Code = AiErrorCode.OperationCancelled,
                Message = AiWebLocalization.SemanticPlanningCancelled,
            },
            AiExecutionStatus.OutcomeUnknown => new AiErrorModel
            {
                Code = AiErrorCode.OutcomeUnknown,
                Message = AiWebLocalization.SemanticPlanningOutcomeUnknown,
                IsRetryable = true,
            },
            _ => new AiErrorModel
            {
                Code = AiErrorCode.Internal,
                Message = AiWebLocalization.SemanticPlanningIncomplete,
                IsRetryable = true,
            },
        };

    private static string? ReadSinglePayload(AiExecutionResultModel result)
    {
        // Only Text and Json parts count. Parts of any other kind are ignored, so one Text part
        // alongside parts of other kinds still qualifies as a single payload.
        var outputs = result.OutputParts
            .Where(part => part.Kind is AiOutputPartKind.Text or AiOutputPartKind.Json)
            .ToArray();
        if (outputs.Length != 1)
        {
            return null;
        }

        // A Json part contributes its Json value, and a Text part contributes its Text value.
        return outputs[0].Kind == AiOutputPartKind.Json ? outputs[0].Json : outputs[0].Text;
    }

    private void ValidateOptions()
    {
        if (_options.CompletionTimeout <= TimeSpan.Zero)
        {
            throw new InvalidOperationException(
                "Das Zeitlimit des semantischen Projektabfrageplaners muss positiv sein.");
        }

        // The interval must be positive and strictly shorter than the timeout. For example, 100 ms
        // under 45 s passes, while a 45 s interval with a 45 s timeout throws.
        if (_options.PollInterval <= TimeSpan.Zero
            || _options.PollInterval >= _options.CompletionTimeout)
        {
            throw new InvalidOperationException(
                "Das Abfrageintervall des semantischen Projektabfrageplaners ist ungültig.");
        }
    }
}

/// <summary>
/// Closed semantic planning outcome.
/// </summary>
public sealed class ProjectKnowledgeSemanticPlanningResult
{
    /// <summary>
    /// The constructor is private, so only the three factories below create results: Plan is set
    /// only by Planned, and Error only by Unavailable.
    /// </summary>
    private ProjectKnowledgeSemanticPlanningResult(
        ProjectKnowledgeSemanticPlanningStatus status,
        ProjectKnowledgeQueryPlan? plan,
        AiErrorModel? error,
        string? unmappedPhrase = null)
    {
        Status = status;
        Plan = plan;
        Error = error;
        UnmappedPhrase = unmappedPhrase;
    }

    /// <summary>
    /// Gets the semantic outcome state.
    /// </summary>
    public ProjectKnowledgeSemanticPlanningStatus Status { get; }

    /// <summary>
    /// Gets the normalized plan on success.
    /// </summary>
    public ProjectKnowledgeQueryPlan? Plan { get; }

    /// <summary>
    /// Gets the safe structured error when planning was unavailable.
    /// </summary>
    public AiErrorModel? Error { get; }

    /// <summary>
    /// Gets the trimmed unmapped user phrase when
    /// <see cref="Status"/> is
    /// <see cref="ProjectKnowledgeSemanticPlanningStatus.NotMapped"/>.
    /// </summary>
    public string? UnmappedPhrase { get; }

    /// <summary>
    /// Creates a planned result.
    /// </summary>
    /// <param name="plan">Normalized closed-schema plan.</param>
    /// <returns>Planned outcome.</returns>
    public static ProjectKnowledgeSemanticPlanningResult Planned(
        ProjectKnowledgeQueryPlan plan)
    {
        // A Planned result must always carry a plan.
        ArgumentNullException.ThrowIfNull(plan);
        return new(
            ProjectKnowledgeSemanticPlanningStatus.Planned,
            plan,
            null);
    }

    /// <summary>
    /// Creates a deterministic not-applicable result.
    /// </summary>
    /// <param name="unmappedPhrase">Trimmed unmapped response phrase, when supplied.</param>
    /// <returns>Not-mapped outcome.</returns>
    public static ProjectKnowledgeSemanticPlanningResult NotMapped(
        string? unmappedPhrase = null)
        => new(
            ProjectKnowledgeSemanticPlanningStatus.NotMapped,
            null,
            null,
            unmappedPhrase);

    /// <summary>
    /// Creates a safe unavailable result.
    /// </summary>
    /// <param name="error">Safe structured error.</param>
    /// <returns>Unavailable outcome.</returns>
    public static ProjectKnowledgeSemanticPlanningResult Unavailable(AiErrorModel error)
    {
        // An Unavailable result must always carry an error.
        ArgumentNullException.ThrowIfNull(error);
        return new(
            ProjectKnowledgeSemanticPlanningStatus.Unavailable,
            null,
            error);
    }
}
