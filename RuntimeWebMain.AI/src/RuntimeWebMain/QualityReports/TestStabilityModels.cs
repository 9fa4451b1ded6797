/*
 * Holds a test stability query's result: eligible and included run and result counts, a truncation
 * flag, series, and failures grouped per environment by normalized evidence. Failure groups also
 * carry triage, assignee and exception state through init properties.
 */
using SybeNix.RuntimeClientServerShared.QualityReports;

namespace RuntimeWebMain.QualityReports;

public sealed record TestStabilityReport(
    TestStabilityQuery Query,
    int EligibleRuns,
    int IncludedRuns,
    int EligibleResults,
    int IncludedResults,
    bool Truncated,
    int InvalidEvidenceCount,
    IReadOnlyList<TestStabilitySeries> Series,
    IReadOnlyList<TestStabilityFailureGroup> FailureGroups);

public sealed record TestStabilityFailureGroup(
    string Id,
    TestStabilityOrigin Origin,
    int EnvironmentId,
    string EnvironmentTitle,
    string NormalizedEvidence,
    int DistinctRuns,
    IReadOnlyList<TestStabilityObservation> Evidence)
{
    public bool IsTriageSupported { get; init; }

    public FailureGroupTriage? Triage { get; init; }

    public string? AssigneeTitle { get; init; }

    public bool IsExceptionActive { get; init; }
}
