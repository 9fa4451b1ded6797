/*
 * Runs the pre-execution check for a KI request. It loads the policies that apply to the profile
 * and scenario, caps the requested output tokens, and measures the request once. For each policy
 * it then checks per-request size limits, reads the recorded consumption and checks the minute and
 * month hard limits. Soft-limit warnings are collected along the way. The first violation ends the
 * check with a denial. Otherwise the request is admitted with the applied policies and warnings.
 * Note that EvaluateAsync writes the output token cap back onto the caller's request.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Governance;

/// <summary>
/// Prüft eingehende Vendor-Neutrality-Verträge gegen die wirksamen Governance-Grenzen.
/// </summary>
public sealed class AiGovernanceAdmissionService
{
    /// <summary>
    /// Supplies both the applicable policies and, per policy, the consumption recorded for the
    /// minute and month windows.
    /// </summary>
    private readonly IAiGovernanceStore _store;
    /// <summary>
    /// Both the one-minute window and the month start are derived from this clock's UTC time.
    /// </summary>
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// Initialisiert die Pre-Execution-Prüfung.
    /// </summary>
    /// <param name="store">Persistenter Regel- und Verbrauchsstore.</param>
    /// <param name="timeProvider">Zeitquelle für aktuelle Zeitfenster.</param>
    public AiGovernanceAdmissionService(IAiGovernanceStore store, TimeProvider timeProvider)
    {
        _store = store;
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// Prüft Anfrage- und Verbrauchsgrenzen vor Auswahl, Queueing und Provider-Egress.
    /// </summary>
    /// <param name="request">Laufzeitneutraler Vendor-Neutrality-Vertrag.</param>
    /// <param name="profileId">Gewähltes oder aufgelöstes Providerprofil.</param>
    /// <param name="defaultMaximumOutputTokens">Standardobergrenze der Ausgabetokens.</param>
    /// <param name="cancellationToken">Abbruchsignal des Aufrufers.</param>
    /// <returns>Zulassung mit aktiven Warnungen oder neutralem Fehlervertrag.</returns>
    public async Task<AiGovernanceAdmission> EvaluateAsync(
        AiExecutionRequestModel request,
        string? profileId,
        int defaultMaximumOutputTokens,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The default joins the Min below, so it is the cap whenever no policy sets one, and the
        // sequence is never empty.
        if (defaultMaximumOutputTokens < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(defaultMaximumOutputTokens));
        }

        // Example: policy caps of 2000 and 500 with a default of 4096 give an effective cap of
        // 500.
        IReadOnlyList<AiGovernancePolicy> policies = await _store.GetApplicableAsync(
            profileId, request.ScenarioId, cancellationToken);
        // Macht die dokumentierte Backend-Default-Obergrenze wirksam, bevor
        // Queue, Egress oder Outputprüfung aus null eine unbegrenzte Anfrage machen.
        int effectiveOutputTokens = policies
            .Where(static policy => policy.MaximumOutputTokens.HasValue)
            .Select(static policy => policy.MaximumOutputTokens!.Value)
            .Append(defaultMaximumOutputTokens)
            .Min();
        // Only fills a null value, so an explicit caller value above the cap stays and is later
        // rejected by EvaluateRequestLimits. This runs before the empty-policy shortcut, so even
        // unregulated requests receive the default.
        request.ModelParameters.MaxOutputTokens ??= effectiveOutputTokens;

        // With no policies the request is admitted without metrics or consumption lookups, and
        // AppliedPolicies and Warnings stay empty.
        if (policies.Count == 0)
        {
            return new AiGovernanceAdmission { IsAllowed = true };
        }

        // Computed after the cap is filled in, so RequestedOutputTokens, the byte count and the
        // token estimate all include it.
        AiRequestMetrics metrics = CalculateMetrics(request);
        DateTime now = _timeProvider.GetUtcNow().UtcDateTime;
        // Midnight on the first day of the current UTC month; any instant on the 17th gives the
        // 1st of the same month.
        DateTime monthStart = new(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
        List<AiGovernanceWarning> warnings = [];

        // Policies are checked in store order. A denial returns at once, and warnings gathered
        // from earlier policies are discarded.
        foreach (AiGovernancePolicy policy in policies)
        {
            AiErrorModel? exceeded = EvaluateRequestLimits(policy, metrics);
            if (exceeded is not null)
            {
                return Denied(exceeded, policies);
            }

            AiGovernanceConsumption consumption = await _store.GetConsumptionAsync(
                policy, now.AddMinutes(-1), monthStart, cancellationToken);
            AiErrorModel? consumptionExceeded = EvaluateConsumptionLimits(policy, consumption, metrics);
            if (consumptionExceeded is not null)
            {
                return Denied(consumptionExceeded, policies);
            }

            // Only policies that passed both the request and the consumption checks contribute
            // warnings.
            AddWarnings(policy, consumption, metrics, warnings);
        }

        return new AiGovernanceAdmission
        {
            IsAllowed = true,
            AppliedPolicies = policies,
            Warnings = warnings
        };
    }

    /// <summary>
    /// The checks run in this order: characters, bytes, then output tokens, and the first exceeded
    /// one wins. Comparisons are strict, so a value equal to its limit passes, and null limits are
    /// skipped.
    /// </summary>
    private static AiErrorModel? EvaluateRequestLimits(
        AiGovernancePolicy policy,
        AiRequestMetrics metrics)
    {
        if (policy.MaximumInputCharacters is { } inputLimit && metrics.InputCharacters > inputLimit)
        {
            return LimitError("Die KI-Anfrage überschreitet das zulässige Zeichenbudget.");
        }

        if (policy.MaximumRequestBytes is { } byteLimit && metrics.RequestBytes > byteLimit)
        {
            return LimitError("Die KI-Anfrage überschreitet das zulässige Bytebudget.");
        }

        if (policy.MaximumOutputTokens is { } outputLimit && metrics.RequestedOutputTokens > outputLimit)
        {
            return LimitError("Die KI-Anfrage überschreitet das zulässige Ausgabetokenbudget.");
        }

        return null;
    }

    internal static AiErrorModel? EvaluateConsumptionLimits(
        AiGovernancePolicy policy,
        AiGovernanceConsumption consumption,
        AiRequestMetrics metrics)
    {
        // Uses >=, so a limit of 10 denies as soon as 10 requests are recorded in the minute
        // window. This is the only error marked retryable, with a 60-second retry hint.
        if (policy.MaximumRequestsPerMinute is { } requestLimit
            && consumption.RequestsInCurrentMinute >= requestLimit)
        {
            return LimitError(
                "Das KI-Anfragelimit pro Minute ist erreicht.",
                isRetryable: true,
                retryAfterSeconds: 60);
        }

        // Equivalent to consumed plus estimate exceeding the limit, but the first test keeps limit
        // minus estimate non-negative, so the sum is never formed. Example: limit 1000, consumed
        // 900, estimate 150 gives 900 > 850, which is denied.
        if (policy.MonthlyTokenHardLimit is { } tokenLimit
            && (metrics.EstimatedMaximumTokens > tokenLimit
                || consumption.TokensInCurrentMonth > tokenLimit - metrics.EstimatedMaximumTokens))
        {
            return LimitError("Das monatliche KI-Tokenlimit ist erreicht.");
        }

        // Only already recorded cost is compared; this request adds no cost estimate. A missing or
        // unknown currency yields 0, so a positive cost limit then never blocks.
        decimal estimatedCost = GetCost(consumption, policy.CostCurrency);
        if (policy.MonthlyCostHardLimit is { } costLimit && estimatedCost >= costLimit)
        {
            return LimitError("Das monatliche KI-Kostenlimit ist erreicht.");
        }

        return null;
    }

    private static void AddWarnings(
        AiGovernancePolicy policy,
        AiGovernanceConsumption consumption,
        AiRequestMetrics metrics,
        ICollection<AiGovernanceWarning> warnings)
    {
        // Example: consumed 700 plus estimate 150 gives 850, which meets a warning limit of 800
        // and records CurrentValue "850".
        long projectedTokens = consumption.TokensInCurrentMonth + metrics.EstimatedMaximumTokens;
        if (policy.MonthlyTokenWarningLimit is { } tokenWarning && projectedTokens >= tokenWarning)
        {
            warnings.Add(CreateWarning(policy, "MonthlyTokens", projectedTokens, tokenWarning));
        }

        // Unlike the token warning, this is the recorded cost alone, without any share for this
        // request.
        decimal projectedCost = GetCost(consumption, policy.CostCurrency);
        if (policy.MonthlyCostWarningLimit is { } costWarning && projectedCost >= costWarning)
        {
            warnings.Add(CreateWarning(policy, "MonthlyCost", projectedCost, costWarning));
        }
    }

    /// <summary>
    /// Invariant culture keeps numeric strings such as decimals identical regardless of the server
    /// culture.
    /// </summary>
    private static AiGovernanceWarning CreateWarning(
        AiGovernancePolicy policy,
        string limitKind,
        IFormattable current,
        IFormattable limit)
    {
        return new AiGovernanceWarning
        {
            ScopeKind = policy.ScopeKind,
            ScopeReference = policy.ScopeReference,
            LimitKind = limitKind,
            CurrentValue = current.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
            LimitValue = limit.ToString(null, System.Globalization.CultureInfo.InvariantCulture)
        };
    }

    private static decimal GetCost(AiGovernanceConsumption consumption, string? currency)
    {
        return !string.IsNullOrWhiteSpace(currency)
            && consumption.CostByCurrency.TryGetValue(currency, out decimal cost)
                ? cost
                : 0m;
    }

    /// <summary>
    /// The denial carries every applicable policy, not just the one that was violated.
    /// </summary>
    private static AiGovernanceAdmission Denied(
        AiErrorModel error,
        IReadOnlyList<AiGovernancePolicy> policies)
    {
        return new AiGovernanceAdmission
        {
            IsAllowed = false,
            Error = error,
            AppliedPolicies = policies
        };
    }

    /// <summary>
    /// Every limit error uses RateLimited, whichever limit was exceeded.
    /// </summary>
    private static AiErrorModel LimitError(
        string message,
        bool isRetryable = false,
        int? retryAfterSeconds = null)
    {
        return new AiErrorModel
        {
            Code = AiErrorCode.RateLimited,
            Message = message,
            IsRetryable = isRetryable,
            RetryAfterSeconds = retryAfterSeconds
        };
    }

    /// <summary>
    /// Input characters are the text part lengths, plus the JSON schema length, plus the lengths of
    /// each grounding source's display name, object reference and kind.
    /// </summary>
    internal static AiRequestMetrics CalculateMetrics(AiExecutionRequestModel request)
    {
        long inputCharacters = request.Messages
            .SelectMany(static message => message.ContentParts)
            .Sum(static part => (long)(part.Text?.Length ?? 0));
        inputCharacters += request.ResponseContract.JsonSchema?.Length ?? 0;
        inputCharacters += request.GroundingSources.Sum(static source =>
            (long)(source.DisplayName?.Length ?? 0)
            + (long)(source.ObjectReference?.Length ?? 0)
            + (source.SourceKind?.Length ?? 0));

        // Counts the declared ByteLength of inline file parts, with a null length counted as 0.
        long inlineAttachmentBytes = request.Messages
            .SelectMany(static message => message.ContentParts)
            .Where(static part => part.Kind == AiContentPartKind.InlineFile)
            .Sum(static part => part.ByteLength ?? 0);

        // The serialized request already includes the output token cap written by EvaluateAsync.
        long normalizedRequestBytes = System.Text.Encoding.UTF8.GetByteCount(
            AiContractJson.Serialize(request)) + inlineAttachmentBytes;
        int requestedOutputTokens = request.ModelParameters.MaxOutputTokens ?? 0;
        // Verwendet die grobe Abschätzung: ein Token je vier Zeichen,
        // mindestens ein Token und das angeforderte Ausgabelimit.
        long estimatedMaximumTokens = Math.Max(
            1,
            (inputCharacters + 3) / 4) + requestedOutputTokens;

        return new AiRequestMetrics(
            inputCharacters,
            normalizedRequestBytes,
            requestedOutputTokens,
            estimatedMaximumTokens);
    }

    internal sealed record AiRequestMetrics(
        long InputCharacters,
        long RequestBytes,
        long RequestedOutputTokens,
        long EstimatedMaximumTokens);
}
