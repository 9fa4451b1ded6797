/*
 * Admin operations for three areas: evaluation candidates derived from negative feedback trends,
 * AI governance limit policies, and AI provider profiles. Creating a candidate rebuilds the
 * feedback trends (prune, load the last 180 days, aggregate) and requires the submitted source to
 * still match one of them before the draft is validated and stored. Governance and profile methods
 * translate between stored records and edit or list view models. Each method that changes data
 * here calls its store first and only then WriteAuditAsync, so a store call that throws leaves no
 * audit entry.
 */
using System.Globalization;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.Evaluation;
using RuntimeWebMain.AI.Feedback;
using SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;
using SybeNix.WebMvcApplication.Code.AI.Evaluation;
using SybeNix.WebMvcApplication.Code.AI.Feedback;
using SybeNix.WebMvcApplication.Code.AI.Governance;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.Secrets;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiAdminService
{
    /// <summary>
    /// Source fields arrive from a form that may have been rendered earlier, so the trend list is
    /// rebuilt here and must still contain the exact trend; if the trend has dropped out in the
    /// meantime, an InvalidOperationException is thrown before any other validation.
    /// </summary>
    public async Task CreateEvaluationCandidateAsync(
        AdminAiEvaluationCandidateCreateModel model,
        string? actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        var trends = await GetFeedbackTrendsAsync(cancellationToken);
        // Feature and capability IDs from the model are trimmed and compared ordinally against the
        // untrimmed trend values. Sentiment is fixed to NotHelpful regardless of input. If several
        // trends match, the first one is used.
        var source = trends.FirstOrDefault(item =>
                string.Equals(item.FeatureId, model.SourceFeatureId?.Trim(), StringComparison.Ordinal)
                && string.Equals(item.CapabilityId, model.SourceCapabilityId?.Trim(), StringComparison.Ordinal)
                && item.ResultKind == model.SourceResultKind
                && item.Sentiment == AiFeedbackSentiment.NotHelpful
                && item.Reason == model.SourceReason
                && item.OutcomeClass == model.SourceOutcomeClass)
            ?? throw new InvalidOperationException("Der Feedbacktrend erfüllt die Anonymitätsschwelle nicht mehr.");
        // A null base case ID becomes an empty string so the ordinal lookup below needs no null
        // handling.
        var baseCaseId = model.BaseCaseId?.Trim() ?? string.Empty;
        // All five checks share one ArgumentException. Enum.IsDefined rejects numeric values cast
        // into the enums that are not declared members. The evaluation suite's cases are built
        // anew on every call.
        if (!ProjectKnowledgeEvaluationSuite.CreateCases().Any(item =>
                string.Equals(item.CaseId, baseCaseId, StringComparison.Ordinal))
            || !model.ConfirmSafeContent
            || !Enum.IsDefined(model.CheckKind)
            || !Enum.IsDefined(model.DataClassification)
            || model.SourceReason == AiFeedbackReason.None)
        {
            throw new ArgumentException("Der Evaluationskandidat ist unvollständig.", nameof(model));
        }
        // The limit applies after trimming. For example, "   " trims to length 0 and is rejected,
        // and 2001 characters are rejected.
        var checkValue = model.CheckValue?.Trim() ?? string.Empty;
        if (checkValue.Length < 1 || checkValue.Length > 2000)
        {
            throw new ArgumentException("Der Evaluationscheck fehlt oder ist zu groß.", nameof(model));
        }
        // One timestamp is used for both CreatedUtc and ModifiedUtc, so a fresh draft has equal
        // values.
        var utcNow = DateTime.UtcNow;
        // Source values are copied from the matched trend, not from the model.
        // FeedbackCountSnapshot freezes the count as it was at creation. The creator is stored
        // only as a hashed pseudonym of the normalized actor, while the raw actor still goes to
        // the audit call. The audit below reads the candidate the store returns.
        var candidate = await evaluationCandidateStore.CreateDraftAsync(new AiEvaluationCandidate
        {
            CandidateId = Guid.NewGuid(),
            Revision = 1,
            Status = AiEvaluationCandidateStatus.Draft,
            SourceFeatureId = source.FeatureId,
            SourceCapabilityId = source.CapabilityId,
            SourceResultKind = source.ResultKind,
            SourceReason = source.Reason,
            FeedbackCountSnapshot = source.FeedbackCount,
            BaseCaseId = baseCaseId,
            CheckKind = model.CheckKind,
            DataClassification = model.DataClassification,
            CheckValue = checkValue,
            CreatedByPseudonym = AiFeedbackScopeHasher.Actor(NormalizeActor(actor)),
            CreatedUtc = utcNow,
            ModifiedUtc = utcNow
        }, cancellationToken);
        await WriteAuditAsync("evaluation-candidate-created", null, actor, new Dictionary<string, string>
        {
            ["candidateId"] = candidate.CandidateId.ToString("D"),
            ["revision"] = candidate.Revision.ToString(CultureInfo.InvariantCulture),
            ["classification"] = candidate.DataClassification.ToString(),
            ["status"] = candidate.Status.ToString()
        }, cancellationToken);
    }

    /// <summary>
    /// Only Approved or Rejected are accepted as decisions. The caller's revision is passed to the
    /// store together with the decision, the reviewer pseudonym and the current time. The audit
    /// records the revision and status from the candidate the store returns.
    /// </summary>
    public async Task ReviewEvaluationCandidateAsync(
        AdminAiEvaluationCandidateReviewModel model,
        string? actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        if (model.Status is not (AiEvaluationCandidateStatus.Approved
            or AiEvaluationCandidateStatus.Rejected))
        {
            throw new ArgumentException("Die Kandidatenentscheidung ist ungültig.", nameof(model));
        }
        var candidate = await evaluationCandidateStore.ReviewAsync(
            model.CandidateId,
            model.Revision,
            model.Status,
            AiFeedbackScopeHasher.Actor(NormalizeActor(actor)),
            DateTime.UtcNow,
            cancellationToken);
        await WriteAuditAsync("evaluation-candidate-reviewed", null, actor, new Dictionary<string, string>
        {
            ["candidateId"] = candidate.CandidateId.ToString("D"),
            ["revision"] = candidate.Revision.ToString(CultureInfo.InvariantCulture),
            ["status"] = candidate.Status.ToString()
        }, cancellationToken);
    }

    /// <summary>
    /// Expired feedback is pruned first so it cannot be counted. The load window starts 180 days
    /// before the same utcNow and is capped at 20000 records. Each aggregate maps one-to-one to a
    /// view model, and the spread materializes the result into a list.
    /// </summary>
    private async Task<IReadOnlyList<AdminAiFeedbackTrendViewModel>> GetFeedbackTrendsAsync(
        CancellationToken cancellationToken)
    {
        var utcNow = DateTime.UtcNow;
        await feedbackStore.PruneExpiredAsync(utcNow, cancellationToken);
        var records = await feedbackStore.ListRecentAsync(
            utcNow.AddDays(-180d),
            20000,
            cancellationToken);
        return [.. new AiFeedbackAggregator()
            .Create(records)
            .Select(item => new AdminAiFeedbackTrendViewModel(
                item.FeatureId,
                item.CapabilityId,
                item.ResultKind,
                item.Sentiment,
                item.Reason,
                item.OutcomeClass,
                item.FeedbackCount,
                item.DistinctActorCount,
                item.LastFeedbackUtc))];
    }

    /// <summary>
    /// Scores are keyed ordinally by DimensionId. ToDictionary throws an ArgumentException if a
    /// rating holds the same dimension twice.
    /// </summary>
    private static AdminAiEvaluationRatingViewModel ToEvaluationRatingViewModel(
        AiEvaluationStoredRating rating) =>
        new()
        {
            RatingId = rating.RatingId,
            ReviewerReference = rating.ReviewerReference,
            RatedUtc = rating.RatedUtc,
            GateStatus = rating.Result.GateStatus,
            WeightedAverageScore = rating.Result.WeightedAverageScore,
            Scores = rating.Result.Scores.ToDictionary(
                item => item.DimensionId, item => item.Score, StringComparer.Ordinal)
        };

    /// <summary>
    /// The arguments are positional, so they must follow the constructor's parameter order.
    /// Swapping two values of the same type, such as the two source ID strings, would still
    /// compile.
    /// </summary>
    private static AdminAiEvaluationCandidateViewModel ToEvaluationCandidateViewModel(
        AiEvaluationCandidate item) =>
        new(
            item.CandidateId,
            item.Revision,
            item.Status,
            item.SourceFeatureId,
            item.SourceCapabilityId,
            item.SourceResultKind,
            item.SourceReason,
            item.FeedbackCountSnapshot,
            item.BaseCaseId,
            item.CheckKind,
            item.DataClassification,
            item.CheckValue,
            item.CreatedUtc,
            item.ModifiedUtc,
            item.ReviewedUtc);

    /// <summary>
    /// A null or empty ID yields a blank model for creating a new policy. Otherwise every policy is
    /// loaded and filtered in memory. SingleOrDefault throws an InvalidOperationException if two
    /// policies share the ID, and a missing policy throws a KeyNotFoundException.
    /// </summary>
    public async Task<AdminAiGovernancePolicyEditViewModel> GetGovernanceEditModelAsync(
        Guid? policyId,
        CancellationToken cancellationToken)
    {
        if (policyId is null || policyId == Guid.Empty)
        {
            return new AdminAiGovernancePolicyEditViewModel();
        }
        var policies = await governanceStore.ListAsync(cancellationToken);
        var policy = policies.SingleOrDefault(item => item.PolicyId == policyId)
            ?? throw new KeyNotFoundException("Das KI-Governance-Limit wurde nicht gefunden.");
        return ToGovernanceEditModel(policy);
    }

    /// <summary>
    /// The edit model is copied field for field into a policy and upserted without any checks in
    /// this method. The audit records scope kind and reference but not the policy ID.
    /// </summary>
    public async Task SaveGovernanceAsync(
        AdminAiGovernancePolicyEditViewModel model,
        string? actor,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(model);
        var policy = new AiGovernancePolicy
        {
            PolicyId = model.PolicyId,
            ScopeKind = model.ScopeKind,
            ScopeReference = model.ScopeReference,
            IsEnabled = model.IsEnabled,
            MaximumRequestsPerMinute = model.MaximumRequestsPerMinute,
            MaximumConcurrentExecutions = model.MaximumConcurrentExecutions,
            MaximumInputCharacters = model.MaximumInputCharacters,
            MaximumRequestBytes = model.MaximumRequestBytes,
            MaximumOutputTokens = model.MaximumOutputTokens,
            MonthlyTokenWarningLimit = model.MonthlyTokenWarningLimit,
            MonthlyTokenHardLimit = model.MonthlyTokenHardLimit,
            MonthlyCostWarningLimit = model.MonthlyCostWarningLimit,
            MonthlyCostHardLimit = model.MonthlyCostHardLimit,
            CostCurrency = model.CostCurrency
        };
        await governanceStore.UpsertAsync(policy, cancellationToken);
        await WriteAuditAsync("governance-policy-saved", null, actor, new Dictionary<string, string>
        {
            ["scopeKind"] = policy.ScopeKind.ToString(),
            ["scopeReference"] = policy.ScopeReference
        }, cancellationToken);
    }

    /// <summary>
    /// The audit stores the ID in "N" format (32 hex digits without hyphens), unlike the "D" format
    /// used for candidate IDs.
    /// </summary>
    public async Task DeleteGovernanceAsync(
        Guid policyId,
        string? actor,
        CancellationToken cancellationToken)
    {
        await governanceStore.DeleteAsync(policyId, cancellationToken);
        await WriteAuditAsync("governance-policy-deleted", null, actor, new Dictionary<string, string>
        {
            ["policyId"] = policyId.ToString("N")
        }, cancellationToken);
    }

    /// <summary>
    /// List summary strings are built from the limits. For example, 60 requests per minute and 4096
    /// output tokens with the other request limits null give "60 /min, 4096 Output-Tokens". If all
    /// request limits are null, the result is "Keine".
    /// </summary>
    private static AdminAiGovernancePolicyViewModel ToGovernanceViewModel(AiGovernancePolicy policy) =>
        new()
        {
            PolicyId = policy.PolicyId,
            ScopeKind = policy.ScopeKind,
            ScopeReference = policy.ScopeReference,
            IsEnabled = policy.IsEnabled,
            RequestLimits = JoinLimits(
                FormatLimit("/min", policy.MaximumRequestsPerMinute),
                FormatLimit("parallel", policy.MaximumConcurrentExecutions),
                FormatLimit("Zeichen", policy.MaximumInputCharacters),
                FormatLimit("Bytes", policy.MaximumRequestBytes),
                FormatLimit("Output-Tokens", policy.MaximumOutputTokens)),
            MonthlyLimits = JoinLimits(
                FormatRange("Tokens", policy.MonthlyTokenWarningLimit, policy.MonthlyTokenHardLimit),
                FormatRange("Kosten", policy.MonthlyCostWarningLimit, policy.MonthlyCostHardLimit, policy.CostCurrency))
        };

    /// <summary>
    /// This mapping is the inverse of the one in SaveGovernanceAsync, so a new policy field has to
    /// be added in both places to survive an edit round trip.
    /// </summary>
    private static AdminAiGovernancePolicyEditViewModel ToGovernanceEditModel(AiGovernancePolicy policy) =>
        new()
        {
            PolicyId = policy.PolicyId,
            ScopeKind = policy.ScopeKind,
            ScopeReference = policy.ScopeReference,
            IsEnabled = policy.IsEnabled,
            MaximumRequestsPerMinute = policy.MaximumRequestsPerMinute,
            MaximumConcurrentExecutions = policy.MaximumConcurrentExecutions,
            MaximumInputCharacters = policy.MaximumInputCharacters,
            MaximumRequestBytes = policy.MaximumRequestBytes,
            MaximumOutputTokens = policy.MaximumOutputTokens,
            MonthlyTokenWarningLimit = policy.MonthlyTokenWarningLimit,
            MonthlyTokenHardLimit = policy.MonthlyTokenHardLimit,
            MonthlyCostWarningLimit = policy.MonthlyCostWarningLimit,
            MonthlyCostHardLimit = policy.MonthlyCostHardLimit,
            CostCurrency = policy.CostCurrency
        };

    /// <summary>
    /// A null limit becomes an empty string, which JoinLimits then drops. Invariant culture keeps
    /// decimal limits formatted with '.'.
    /// </summary>
    private static string FormatLimit(string label, IFormattable? value) =>
        value is null ? string.Empty : $"{value.ToString(null, CultureInfo.InvariantCulture)} {label}";

    /// <summary>
    /// The range is omitted only when both values are null; a single missing side prints "-". For
    /// example, warning 1000 and hard null give "Tokens: Warnung 1000, Hard -", with the trailing
    /// space removed by Trim. Warning 50, hard 100 and suffix "EUR" give "Kosten: Warnung 50, Hard
    /// 100 EUR".
    /// </summary>
    private static string FormatRange(
        string label,
        IFormattable? warning,
        IFormattable? hard,
        string? suffix = null) =>
        warning is null && hard is null
            ? string.Empty
            : $"{label}: Warnung {warning?.ToString(null, CultureInfo.InvariantCulture) ?? "-"}, Hard {hard?.ToString(null, CultureInfo.InvariantCulture) ?? "-"} {suffix}".Trim();

    /// <summary>
    /// Blank entries are filtered out. DefaultIfEmpty then supplies the single value "Keine" when
    /// nothing remains, so the result is never empty.
    /// </summary>
    private static string JoinLimits(params string[] values) =>
        string.Join(", ", values.Where(value => !string.IsNullOrWhiteSpace(value)).DefaultIfEmpty("Keine"));

    /// <summary>
    /// A blank profile ID leads to the new-profile path, which uses the optional provider kind. For
    /// stored profiles, list values are joined with newlines for text areas, and SplitLines splits
    /// such text back into lines. Only the existence of a protected secret is exposed, never its
    /// value. The &amp;&amp; operator short-circuits, so ExistsAsync runs only for the
    /// ProtectedProfileSecret source kind. A null secret reference is shown as source kind None.
    /// </summary>
    public async Task<AdminAiProfileEditViewModel> GetProfileEditModelAsync(
        string? profileId,
        AiProviderKind? providerKind,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(profileId))
        {
            return CreateNewProfileModel(providerKind);
        }
        var stored = await profileAdministrationStore.GetStoredAsync(profileId, cancellationToken)
            ?? throw new KeyNotFoundException("Das KI-Providerprofil wurde nicht gefunden.");
        var profile = stored.Profile;
        var model = new AdminAiProfileEditViewModel
        {
            ProfileId = profile.ProfileId,
            DisplayName = profile.DisplayName,
            ProviderKind = profile.ProviderKind,
            DataZone = profile.DataZone,
            IsEnabled = profile.IsEnabled,
            BaseUrl = profile.BaseUrl,
            ModelId = profile.ModelId,
            OpenAiApiMode = profile.OpenAiApiMode,
            OpenRouterRequireZeroDataRetention =
                profile.OpenRouterOptions.RequireZeroDataRetention,
            OpenRouterDataCollectionMode =
                profile.OpenRouterOptions.DataCollectionMode,
            OpenRouterAllowProviderFallbacks =
                profile.OpenRouterOptions.AllowProviderFallbacks,
            OpenRouterRequireParameters =
                profile.OpenRouterOptions.RequireParameters,
            OpenRouterProviderOrderText = string.Join(
                Environment.NewLine,
                profile.OpenRouterOptions.ProviderOrder),
            OpenRouterAllowedProvidersText = string.Join(
                Environment.NewLine,
                profile.OpenRouterOptions.AllowedProviders),
            FallbackModelIdsText = string.Join(
                Environment.NewLine,
                profile.FallbackModelIds),
            DataDestination = profile.DataGovernance.DataDestination,
            DataResidency = profile.DataGovernance.DataResidency,
            RetentionPolicy = profile.DataGovernance.RetentionPolicy,
            ResponsibleParty = profile.DataGovernance.ResponsibleParty,
            SecretSourceKind = profile.SecretReference?.SourceKind
                ?? AiSecretSourceKind.None,
            SecretReference = profile.SecretReference?.Reference,
            HasProtectedSecret = profile.SecretReference?.SourceKind ==
                    AiSecretSourceKind.ProtectedProfileSecret
                && await protectedSecretStore.ExistsAsync(
                    profile.SecretReference.Reference,
                    cancellationToken),
            SupportsStructuredOutput = profile.ConfiguredCapabilities
                .SupportsStructuredOutput,
            SupportsJsonSchema = profile.ConfiguredCapabilities
                .SupportsJsonSchema,
            MaximumOutputTokens = profile.ConfiguredCapabilities
                .MaximumOutputTokens,
            CapabilitySummary = CreateCapabilitySummary(profile.ConfiguredCapabilities)
        };
        return model;
    }

    /// <summary>
    /// This overload passes no provider kind, so a blank ID yields the bare new model with only
    /// IsNew set.
    /// </summary>
    public Task<AdminAiProfileEditViewModel> GetProfileEditModelAsync(
        string? profileId,
        CancellationToken cancellationToken) =>
        GetProfileEditModelAsync(profileId, null, cancellationToken);

    /// <summary>
    /// A known provider kind pre-fills the new model from the catalog. The catalog key becomes the
    /// proposed profile ID, and the data zone is the first supported zone, or EuInternal when the
    /// provider lists none. LocalOpenAiCompatible defaults to NotConfigured; every other provider
    /// defaults to a protected profile secret.
    /// </summary>
    private AdminAiProfileEditViewModel CreateNewProfileModel(AiProviderKind? providerKind)
    {
        if (providerKind is null)
        {
            return new AdminAiProfileEditViewModel { IsNew = true };
        }
        var provider = providerCatalog.GetProvider(providerKind.Value);
        return new AdminAiProfileEditViewModel
        {
            IsNew = true,
            ProfileId = provider.CatalogKey,
            DisplayName = provider.DisplayName,
            ProviderKind = provider.ProviderKind,
            DataZone = provider.SupportedDataZones.FirstOrDefault(AiDataZone.EuInternal),
            BaseUrl = provider.DefaultBaseUrl,
            SecretSourceKind = provider.ProviderKind == AiProviderKind.LocalOpenAiCompatible
                ? AiSecretSourceKind.NotConfigured
                : AiSecretSourceKind.ProtectedProfileSecret
        };
    }

    public async Task DeleteProfileAsync(
        string profileId,
        string? actor,
        CancellationToken cancellationToken)
    {
        // Existence is checked through profileStore, while the deletion itself goes through
        // profileAdministrationStore.
        _ = await profileStore.GetAsync(profileId, cancellationToken)
            ?? throw new KeyNotFoundException("Das KI-Providerprofil wurde nicht gefunden.");

        var assignments = await assignmentStore.ListAsync(cancellationToken);

        // Only enabled assignments block deletion, and profile IDs are compared case-insensitively
        // here. A disabled assignment that still names the profile does not prevent the soft
        // delete.
        var referencingScenarios = assignments.Count(assignment =>
            assignment.IsEnabled
            && string.Equals(
                assignment.ProfileId,
                profileId,
                StringComparison.OrdinalIgnoreCase));

        if (referencingScenarios > 0)
        {
            // The count of blocking assignments is passed into the localized message.
            throw new AiProfileInUseException(
                AiProviderSetupLocalization.ProfileInUse(referencingScenarios));
        }

        await profileAdministrationStore.SoftDeleteAsync(profileId, cancellationToken);
        // Unlike the other audits in this class, the profile ID goes in the second argument and no
        // detail dictionary is sent.
        await WriteAuditAsync(
            "profile-deleted",
            profileId,
            actor,
            null,
            cancellationToken);
    }

    /// <summary>
    /// A protected secret is keyed by the given store key, ignoring the passed reference. An
    /// environment variable reference is trimmed, and a blank one is stored as an empty string
    /// instead of null. Unknown source kinds throw.
    /// </summary>
    private static AiSecretReference? CreateSecretReference(
        AiSecretSourceKind sourceKind,
        string? reference,
        string profileId) =>
        sourceKind switch
        {
            AiSecretSourceKind.None => null,
            AiSecretSourceKind.ProtectedProfileSecret => new AiSecretReference
            {
                SourceKind = sourceKind,
                Reference = profileId
            },
            AiSecretSourceKind.EnvironmentVariable => new AiSecretReference
            {
                SourceKind = sourceKind,
                Reference = NormalizeOptional(reference) ?? string.Empty
            },
            AiSecretSourceKind.NotConfigured => new AiSecretReference { SourceKind = sourceKind },
            _ => throw new ArgumentOutOfRangeException(nameof(sourceKind))
        };

    /// <summary>
    /// Handles CRLF, LF and CR line endings. CRLF is listed first so it counts as a single break.
    /// Entries are trimmed, and empty or whitespace-only lines are dropped. For example, "a\r\n\r\n
    /// b " gives ["a", "b"].
    /// </summary>
    private static string[] SplitLines(string? text) =>
        (text ?? string.Empty).Split(
            ["\r\n", "\n", "\r"],
            StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// Whitespace-only input becomes null, and any other value is returned trimmed.
    /// </summary>
    private static string? NormalizeOptional(string? value) =>
        string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
