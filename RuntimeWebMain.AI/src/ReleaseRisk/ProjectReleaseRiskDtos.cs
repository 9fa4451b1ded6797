/*
 * Records describing a release-risk comparison between a focus run and a baseline run: individual
 * test results, changed objects, and scored signals. The snapshot derives one overall
 * classification from its signals and the baseline's failure count.
 */
using RuntimeWebMain.AI.History;

namespace RuntimeWebMain.AI.ReleaseRisk;

public sealed record ProjectReleaseRiskResult(
    long ResultId,
    long TestRunId,
    long TestCaseId,
    string TestCaseTitle,
    ProjectHistoryOutcome Outcome);

public sealed record ProjectReleaseRiskChange(
    long ChangeId,
    string Entity,
    long ObjectId,
    string ObjectTitle,
    DateTime ChangedUtc);

/// <summary>
/// An empty signal list yields InsufficientData. A null baseline counts as newly failing. For
/// example, a baseline with 2 failures and a QualityTrend delta of +3 gives NewlyLessStable.
/// </summary>
public sealed record ProjectReleaseRiskSnapshot(
    DateTime GeneratedUtc,
    ProjectHistoryPoint FocusRun,
    ProjectHistoryPoint BaselineRun,
    IReadOnlyList<ProjectReleaseRiskSignal> Signals)
{
    /// <summary>
    /// Failed results in the focus run are new when the baseline had none, less stable when the
    /// failure rate rose, and otherwise need action; without failures any other raised signal is a
    /// coverage gap.
    /// </summary>
    public ProjectReleaseRiskClassification Classification =>
        !Signals.Any(static signal => signal.CanAssess) ? ProjectReleaseRiskClassification.InsufficientData
        : !Signals.Any(static signal => signal.CanAssess && signal.Code == ProjectReleaseRiskSignals.TestFailures && signal.AffectedCount > 0)
            ? Signals.Any(static signal => signal.CanAssess && signal.AffectedCount > 0 && signal.Code != ProjectReleaseRiskSignals.QualityTrend)
                ? ProjectReleaseRiskClassification.IncompleteCoverage
                : ProjectReleaseRiskClassification.NoMeaningfulChange
        : BaselineRun is null || BaselineRun.FailedCount == 0 ? ProjectReleaseRiskClassification.NewlyFailing
        : Signals.Any(static signal => signal.Code == ProjectReleaseRiskSignals.QualityTrend && signal.DeltaPercentagePoints > 0)
            ? ProjectReleaseRiskClassification.NewlyLessStable
            : ProjectReleaseRiskClassification.ActionRequired;
}

/// <summary>
/// AffectedCount and DeltaPercentagePoints are nullable. A null compares false against zero, so a
/// signal without a count never counts as raised in Classification.
/// </summary>
public sealed record ProjectReleaseRiskSignal(
    string Code,
    int Order,
    ProjectReleaseRiskLevel Level,
    ProjectReleaseRiskDataQuality DataQuality,
    bool CanAssess,
    long? AffectedCount,
    long? TotalCount,
    decimal? ObservedPercent,
    decimal? DeltaPercentagePoints,
    DateTime DataAsOfUtc,
    string LimitationCode,
    IReadOnlyList<ProjectReleaseRiskDriver> Drivers,
    bool DriversTruncated);
