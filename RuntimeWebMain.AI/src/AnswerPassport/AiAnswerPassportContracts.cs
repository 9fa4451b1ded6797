/*
 * Contracts for an answer passport, which records how a project chat answer was derived. It holds
 * calculation kinds, claim classes, completeness, derivation and limitation codes, and a builder
 * that creates, refreshes or makes a legacy passport from a chat evidence set.
 */
#nullable disable
using RuntimeWebMain.AI.ProjectChat;
using RuntimeWebMain.AI.ProjectKnowledge;

namespace RuntimeWebMain.AI.AnswerPassport;

/// <summary>
/// Members 11 to 16 are shorter names with their own numbers, not aliases of 1 to 5, so ExactCount
/// and Exact compare unequal.
/// </summary>
public enum AiAnswerCalculationKind {
    ExactCount = 1,
    RowSelection = 2,
    SearchSelection = 3,
    GroupedDistribution = 4,
    TrendAggregation = 5,
    FailureClustering = 6,
    ReleaseRiskRules = 7,
    CounterfactualRules = 8,
    BlindSpotRules = 9,
    AnswerChallengeRules = 10,
    Clusters = 11,
    Exact = 12,
    Groups = 13,
    Risk = 14,
    Search = 15,
    Trend = 16
}

public enum AiAnswerClaimClass {
    Fact = 1,
    DerivedMetric = 2,
    ModelInterpretation = 3,
    Hypothesis = 4
}

public enum AiAnswerPassportCompleteness {
    CompleteForAuthorizedScope = 1,
    Limited = 2,
    LegacyUnknown = 3,
    Complete = 4,
    Insufficient = 5
}

public static class AiAnswerPassportContract {
    public const string Version = "ai-answer-passport/v1";
    public const string CapabilityId = "project.knowledge.query";
}

public enum AiAnswerPassportDerivation {
    StructuredQuery = 1,
    EvidenceOnly = 2,
    LegacyStoredTurn = 3
}

public enum AiAnswerPassportLimitation {
    ResultTruncated = 1,
    DataQualityLimited = 2,
    DataQualityUnavailable = 3,
    SourceDetailsTruncated = 4,
    NoMatchingData = 5,
    NoVisibleSources = 6,
    LegacyMetadata = 7,
    NoStructuredQuery = 8
}

public interface IAiAnswerPassportBuilder {
    /// <summary>
    /// The plan is optional and defaults to null, while Refresh and CreateLegacy take only the
    /// evidence.
    /// </summary>
    AiAnswerPassport Build(ProjectAiChatEvidenceSet evidence, ProjectKnowledgeQueryPlan plan = null);
    AiAnswerPassport Refresh(ProjectAiChatEvidenceSet evidence);
    AiAnswerPassport CreateLegacy(ProjectAiChatEvidenceSet evidence);
}
