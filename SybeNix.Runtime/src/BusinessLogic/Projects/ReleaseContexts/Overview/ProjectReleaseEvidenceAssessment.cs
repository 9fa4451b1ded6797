/*
 * Immutable records describing a release evidence assessment: its policy, level, counted reason
 * codes, execution timestamps, and defect evidence with its sources and fingerprints, plus an
 * exception that carries a code.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

public sealed record ProjectReleaseEvidenceSource(string ObjectType, int ObjectId);

/// <summary>
/// Observation defaults to null, so callers may omit it.
/// </summary>
public sealed record ProjectReleaseDefectEvidence(
    string Identity,
    int ReferenceId,
    string IssueReference,
    string LocalState,
    bool IdentityKnown,
    string SourceFingerprint,
    IReadOnlyList<ProjectReleaseEvidenceSource> Sources,
    ProjectReleaseDefectObservation Observation = null);

public sealed record ProjectReleaseExecutionTime(
    int TestRunId,
    int VariantId,
    int ResultItemId,
    int QuickDetailId,
    DateTime? FinishedUtc,
    bool InvalidTime)
{
    /// <summary>
    /// Both titles default to an empty string rather than null when an initializer leaves them
    /// unset.
    /// </summary>
    public string TestCaseTitle { get; init; } = "";
    public string VariantTitle { get; init; } = "";
}

public sealed record ProjectReleaseEvidenceReason(string Code, int Count);

public sealed record ProjectReleaseEvidenceAssessment(
    DateTime EvaluatedUtc,
    ProjectReleaseEvidencePolicy Policy,
    ProjectReleaseEvidenceLevel Level,
    IReadOnlyList<ProjectReleaseEvidenceReason> Reasons,
    IReadOnlyList<ProjectReleaseExecutionTime> Executions,
    IReadOnlyList<ProjectReleaseDefectEvidence> Defects,
    string Fingerprint,
    string ExecutionTimeZoneId)
{
    /// <summary>
    /// A constant, so it belongs to the type and is not part of each record's stored values or
    /// equality.
    /// </summary>
    public const int RuleVersion = 1;
}

/// <summary>
/// The code doubles as the exception message and stays readable through Code.
/// </summary>
public sealed class ProjectReleaseEvidenceException(string code) : InvalidOperationException(code)
{
    public string Code { get; } = code;
}
