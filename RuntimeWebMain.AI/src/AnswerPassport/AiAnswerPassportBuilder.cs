/*
 * Summarises an evidence set in an answer passport made of counts and flags. Build takes its plan
 * facts from an optional query plan, Refresh copies them from the passport already on the
 * evidence, and CreateLegacy marks stored turns that have none. All three hand over to Create,
 * which numbers one calculation per rich result, collects limitations from the evidence, and rates
 * completeness from the derivation and those limitations.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.AnswerPassport;

/// <summary>
/// Describes an evidence set by counts only: the plan shape (steps, constraints, limit, a hash of
/// the plan), one calculation per rich result and the limitations read from the evidence.
/// </summary>
public sealed class AiAnswerPassportBuilder : IAiAnswerPassportBuilder
{
    public AiAnswerPassport Build(ProjectAiChatEvidenceSet evidence, ProjectKnowledgeQueryPlan? plan = null)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        // Without a plan the passport is EvidenceOnly, with an empty fingerprint and zero plan
        // counts; Create then adds NoStructuredQuery.
        if (plan is null)
            return Create(evidence, AiAnswerPassportDerivation.EvidenceOnly, string.Empty, string.Empty, 0, 0, 0, []);
        // The fingerprint hashes the plan's JSON, so any change to a serialized plan property
        // changes it. Constraints are filters plus relations per step: steps with 2 filters and 1
        // relation, and with 3 filters and null relations, give 6. The limit is the largest step
        // limit, or 0 with no steps.
        return Create(evidence, AiAnswerPassportDerivation.StructuredQuery,
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(plan)))).ToLowerInvariant(),
            plan.Version,
            plan.Steps.Count,
            plan.Steps.Sum(step => step.Filters.Count + (step.Relations?.Count ?? 0)),
            plan.Steps.Select(step => step.Limit).DefaultIfEmpty(0).Max(),
            []);
    }

    /// <summary>
    /// Recounts the evidence as it is now; the plan facts of a passport already on the evidence are
    /// kept, since the evidence no longer carries the plan.
    /// </summary>
    public AiAnswerPassport Refresh(ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        // A refresh of a legacy passport keeps the LegacyStoredTurn derivation but loses its
        // LegacyMetadata limitation, since no extra limitations are passed.
        var previous = evidence.AnswerPassport;
        return previous is null
            ? Build(evidence)
            : Create(evidence, previous.Derivation, previous.PlanFingerprint, previous.QueryContractVersion, previous.StepCount,
                previous.AppliedConstraintCount, previous.MaximumResultLimit, []);
    }

    public AiAnswerPassport CreateLegacy(ProjectAiChatEvidenceSet evidence)
    {
        ArgumentNullException.ThrowIfNull(evidence);
        // Legacy turns carry LegacyMetadata, and Create rates them LegacyUnknown whatever the
        // evidence holds.
        return Create(evidence, AiAnswerPassportDerivation.LegacyStoredTurn, string.Empty, string.Empty, 0, 0, 0,
            [AiAnswerPassportLimitation.LegacyMetadata]);
    }

    private static AiAnswerPassport Create(ProjectAiChatEvidenceSet evidence, AiAnswerPassportDerivation derivation,
        string planFingerprint, string queryContractVersion, int stepCount, int constraintCount, int maximumLimit,
        IReadOnlyList<AiAnswerPassportLimitation> extraLimitations)
    {
        // Calculations are numbered from 1 in evidence order, the same numbering the challenge
        // analyzer gives its result claims.
        var calculations = evidence.RichResults
            .Select((result, index) => new AiAnswerPassportCalculation(index + 1, result.Title, Kind(result.Kind),
                result.TotalCount, result.Rows.Count, result.IsTruncated))
            .ToArray();
        // Truncation anywhere, in the evidence or in any single result, marks the whole passport
        // truncated.
        var isTruncated = evidence.IsTruncated || calculations.Any(calculation => calculation.IsTruncated);
        // The List constructor copies extraLimitations, so the caller's list is never changed.
        var limitations = new List<AiAnswerPassportLimitation>(extraLimitations);
        if (isTruncated)
            limitations.Add(AiAnswerPassportLimitation.ResultTruncated);
        if (evidence.TotalMatchCount == 0)
            limitations.Add(AiAnswerPassportLimitation.NoMatchingData);
        if (evidence.Sources.Count == 0)
            limitations.Add(AiAnswerPassportLimitation.NoVisibleSources);
        // Every derivation except StructuredQuery adds this, so EvidenceOnly and legacy passports
        // can never be Complete.
        if (derivation != AiAnswerPassportDerivation.StructuredQuery)
            limitations.Add(AiAnswerPassportLimitation.NoStructuredQuery);
        // Each Metric result counts as one derived metric, whatever its row count.
        var derivedMetricCount = evidence.RichResults.Count(result => result.Kind == ProjectAiChatRichResultKind.Metric);
        // Legacy turns cannot be judged; no data or no sources is insufficient; any other limit,
        // including a missing query plan, leaves the answer limited.
        var completeness = derivation == AiAnswerPassportDerivation.LegacyStoredTurn ? AiAnswerPassportCompleteness.LegacyUnknown
            : evidence.TotalMatchCount == 0 || evidence.Sources.Count == 0 ? AiAnswerPassportCompleteness.Insufficient
            : limitations.Count == 0 ? AiAnswerPassportCompleteness.Complete
            : AiAnswerPassportCompleteness.Limited;
        // The claim classes include DerivedMetric only when at least one Metric result exists;
        // displayed rows are summed over all calculations.
        return new AiAnswerPassport(
            AiAnswerPassportContract.Version,
            AiAnswerPassportContract.CapabilityId,
            planFingerprint,
            queryContractVersion,
            derivation,
            evidence.GeneratedUtc,
            null,
            stepCount,
            constraintCount,
            maximumLimit,
            evidence.Context?.References.Count ?? 0,
            evidence.Facts.Count,
            derivedMetricCount,
            evidence.Sources.Count,
            calculations.Sum(calculation => calculation.DisplayedRowCount),
            evidence.TotalMatchCount,
            isTruncated,
            completeness,
            calculations,
            limitations.Distinct().ToArray(),
            derivedMetricCount > 0
                ? [AiAnswerClaimClass.Fact, AiAnswerClaimClass.DerivedMetric]
                : [AiAnswerClaimClass.Fact]);
    }

    /// <summary>
    /// Two result kinds each share a calculation kind where listed together; any kind not listed
    /// maps to RowSelection.
    /// </summary>
    private static AiAnswerCalculationKind Kind(ProjectAiChatRichResultKind kind) => kind switch
    {
        ProjectAiChatRichResultKind.Metric => AiAnswerCalculationKind.ExactCount,
        ProjectAiChatRichResultKind.DocumentHits => AiAnswerCalculationKind.SearchSelection,
        ProjectAiChatRichResultKind.Chart or ProjectAiChatRichResultKind.Grouping => AiAnswerCalculationKind.GroupedDistribution,
        ProjectAiChatRichResultKind.TrendChart or ProjectAiChatRichResultKind.History => AiAnswerCalculationKind.TrendAggregation,
        ProjectAiChatRichResultKind.FailureClusters or ProjectAiChatRichResultKind.FailureRecurrences => AiAnswerCalculationKind.FailureClustering,
        ProjectAiChatRichResultKind.ReleaseRisk => AiAnswerCalculationKind.ReleaseRiskRules,
        ProjectAiChatRichResultKind.ReleaseRiskCounterfactual => AiAnswerCalculationKind.CounterfactualRules,
        ProjectAiChatRichResultKind.BlindSpotRadar => AiAnswerCalculationKind.BlindSpotRules,
        ProjectAiChatRichResultKind.AnswerChallenge or ProjectAiChatRichResultKind.AiAnswerChallengeResult => AiAnswerCalculationKind.AnswerChallengeRules,
        _ => AiAnswerCalculationKind.RowSelection
    };
}
