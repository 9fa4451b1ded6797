using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.FailureAnalysis;

/// <summary>
/// One failed test result flattened with its run and case context. TestRunCompletedUtc is nullable
/// and paired with TestRunIsFinished, so an unfinished run may carry no completion time.
/// </summary>
public sealed record ProjectFailureObservation(
    long ResultId,
    long TestRunId,
    string TestRunTitle,
    DateTime? TestRunCompletedUtc,
    bool TestRunIsFinished,
    long TestCaseId,
    string TestCaseTitle,
    string Tester,
    string ResultNotes,
    string ResultsObtained,
    IReadOnlyList<string> DefectReferences,
    int DirectAttachmentCount,
    IReadOnlyList<string> AttachmentExtensions);

/// <summary>
/// A group of failures from a single test run. Unlike an observation, the completion time is
/// non-nullable here.
/// </summary>
public sealed record ProjectFailureCluster(
    string ClusterId,
    long TestRunId,
    string TestRunTitle,
    DateTime TestRunCompletedUtc,
    ProjectFailureClusterBasis Basis,
    ProjectFailureGroupingStrength GroupingStrength,
    int MemberCount,
    int DistinctTestCaseCount,
    string EvidenceSummary,
    IReadOnlyList<string> SharedDefectReferences,
    IReadOnlyList<ProjectFailureClusterMember> Members);

/// <summary>
/// One failed result inside a cluster, keyed by ResultId like an observation.
/// </summary>
public sealed record ProjectFailureClusterMember(
    long ResultId,
    long TestCaseId,
    string TestCaseTitle,
    string Tester,
    string EvidenceSummary,
    IReadOnlyList<string> DefectReferences,
    int AttachmentCount,
    IReadOnlyList<string> AttachmentExtensions);
