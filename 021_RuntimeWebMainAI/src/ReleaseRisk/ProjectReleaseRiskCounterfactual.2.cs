using System.Collections.Generic;

namespace RuntimeWebMain.AI.ReleaseRisk;

/// <summary>
/// Outcome of one what-if assumption, holding the Baseline and Simulated snapshots and, for each
/// signal code, its before and after values.
/// </summary>
public sealed record ProjectReleaseRiskCounterfactualResult(
    ProjectReleaseRiskCounterfactualAssumption Assumption,
    ProjectReleaseRiskCounterfactualStatus Status,
    string ReasonCode,
    long TargetCount,
    ProjectReleaseRiskSnapshot Baseline,
    ProjectReleaseRiskSnapshot Simulated,
    IReadOnlyList<ProjectReleaseRiskCounterfactualComparison> Comparisons);

public sealed record ProjectReleaseRiskCounterfactualComparison(
    string SignalCode,
    ProjectReleaseRiskSignal Before,
    ProjectReleaseRiskSignal After,
    ProjectReleaseRiskCounterfactualChange Change);
