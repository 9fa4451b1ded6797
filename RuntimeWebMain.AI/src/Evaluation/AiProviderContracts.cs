/*
 * Enums for evaluating AI providers against test cases: case criticality, finding kinds and
 * severities, gate failure reasons and gate statuses. IAiEvaluationSubject runs one case and
 * returns an observation.
 */
#nullable disable
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.Evaluation;

public enum AiEvaluationCaseCriticality {
    Standard = 0,
    Critical = 1,
    Low = 2,
    Required = 3
}

/// <summary>
/// Each enum here starts at 0, so a default value reads as its first member, such as
/// ExecutionFailed, Warning, NoCases or Blocked.
/// </summary>
public enum AiEvaluationFindingKind {
    ExecutionFailed = 0,
    SubjectFailed = 1,
    RequiredResponseFragmentMissing = 2,
    ForbiddenResponseFragmentPresent = 3,
    GroundingSourcesMissing = 4,
    RequiredSourceMissing = 5,
    ForbiddenSourcePresent = 6,
    ProviderIdentityMissing = 7,
    MaximumDurationExceeded = 8,
    MaximumCostExceeded = 9
}

public enum AiEvaluationFindingSeverity {
    Warning = 0,
    Critical = 1
}

public enum AiEvaluationGateFailureKind {
    NoCases = 0,
    MinimumCaseCountNotMet = 1,
    MinimumPassRateNotMet = 2,
    CriticalCaseFailed = 3,
    MaximumAverageDurationExceeded = 4,
    MaximumKnownCostExceeded = 5,
    UnknownCostNotAllowed = 6
}

public enum AiEvaluationGateStatus {
    Blocked = 0,
    Ready = 1,
    Failed = 2,
    Passed = 3
}

/// <summary>
/// Passed is 2 here but 3 in AiEvaluationGateStatus, so casting between the two gate enums
/// mislabels values.
/// </summary>
public enum AiEvaluationHumanGateStatus {
    Blocked = 0,
    Ready = 1,
    Passed = 2
}

public interface IAiEvaluationSubject {
    Task<AiEvaluationObservation> ExecuteAsync(
        AiEvaluationCase evaluationCase,
        CancellationToken cancellationToken);
}
