/*
 * Declares two immutable data records: one test result with its run, case, variant, environment,
 * origin, build, fingerprint and outcome, and a per-series summary of run counts and difference
 * flags that holds a list of such results as evidence.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.QualityReports;

/// <summary>
/// Positional record whose equality compares all eighteen fields by value.
/// </summary>
public sealed record TestStabilityObservation(
    int ResultId,
    int TestRunId,
    string TestRunTitle,
    DateTime CompletedUtc,
    int TestCaseId,
    int VariantId,
    string TestCaseTitle,
    int EnvironmentId,
    string EnvironmentTitle,
    TestStabilityOrigin Origin,
    string Source,
    string ExternalCaseId,
    string BuildId,
    string ContentFingerprint,
    TestStabilityOutcome Outcome,
    string Notes,
    string Obtained,
    string Url);

/// <summary>
/// Record equality compares Evidence by list reference, not by its elements, so two series with
/// equal contents in separate lists are unequal.
/// </summary>
public sealed record TestStabilitySeries(
    string Id,
    int TestCaseId,
    int VariantId,
    string Title,
    int EnvironmentId,
    string EnvironmentTitle,
    TestStabilityOrigin Origin,
    string Source,
    int ObservedRuns,
    int ConclusiveRuns,
    int FailedRuns,
    int ResultChanges,
    int RepeatedFailureRuns,
    bool BuildDifferences,
    bool ContentDifferences,
    IReadOnlyList<TestStabilityObservation> Evidence);
