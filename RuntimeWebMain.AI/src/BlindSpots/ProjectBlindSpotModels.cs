/*
 * Immutable records for blind-spot analysis: thresholds, an input that wraps release-risk data
 * with a flag for explicit release context, and a versioned, timestamped list of signals.
 */
using System;
using System.Collections.Generic;
using RuntimeWebMain.AI.ReleaseRisk;

namespace RuntimeWebMain.AI.BlindSpots
{
    public sealed record ProjectBlindSpotConfiguration(
        string DefinitionVersion,
        int StaleExecutionDays,
        int EnvironmentRunWindow,
        int MinimumEnvironmentCount,
        int MinimumCompletedRuns)
    {
        /// <summary>
        /// Positional values: version "blind-spot-v1", 30 stale-execution days, a run window of 5,
        /// minimum 2 environments and minimum 3 completed runs.
        /// </summary>
        public static ProjectBlindSpotConfiguration Default { get; } =
            new("blind-spot-v1", 30, 5, 2, 3);
    }

    public sealed record ProjectBlindSpotInput(
        ProjectReleaseRiskInput ReleaseRisk,
        bool HasExplicitReleaseContext);

    public sealed record ProjectBlindSpotResult(
        string DefinitionVersion,
        DateTime GeneratedUtc,
        IReadOnlyList<ProjectBlindSpotSignal> Signals);

    /// <summary>
    /// Record equality compares Drivers through its own Equals, which for ordinary lists means by
    /// reference, not by contents.
    /// </summary>
    public sealed record ProjectBlindSpotSignal(
        string Code,
        int Order,
        ProjectBlindSpotStatus Status,
        ProjectBlindSpotPriority Priority,
        ProjectReleaseRiskDataQuality DataQuality,
        bool CanAssess,
        long? AffectedCount,
        long? TotalCount,
        decimal? ObservedPercent,
        DateTime DataAsOfUtc,
        string? ThresholdCode,
        decimal? ThresholdValue,
        string LimitationCode,
        string NextCheckCode,
        IReadOnlyList<ProjectBlindSpotDriver> Drivers,
        bool DriversTruncated);
}
