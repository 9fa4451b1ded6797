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
    IReadOnlyList<string> AttachmentExtensions)
{
    /// <summary>
    /// A failed result read as a described failure: its case title, failure description, category
    /// and marker signals, run, environment and execution time, with the defect references of its
    /// registry evidence and the attachments it holds. The analyzer groups these by category,
    /// description and time window.
    /// </summary>
    public ProjectFailureObservation(
        long resultId,
        string testCaseTitle,
        string description,
        string failureCategory,
        string failureMarkerSignals,
        long? runId,
        string? runName,
        long? environmentId,
        string? environmentName,
        DateTime? executedAtUtc,
        IReadOnlyList<ProjectFailureRegistryEvidence>? registryEvidence = null,
        IReadOnlyList<ProjectFailureAttachmentReference>? attachmentEvidence = null)
        : this(
            resultId,
            runId ?? 0,
            runName ?? string.Empty,
            executedAtUtc,
            executedAtUtc is not null,
            0,
            testCaseTitle,
            string.Empty,
            description,
            string.Empty,
            (registryEvidence ?? []).SelectMany(item => item.DefectReferences).Distinct(StringComparer.OrdinalIgnoreCase).Take(ProjectFailureClusterAnalyzer.MaximumDefectReferences).ToArray(),
            (attachmentEvidence ?? []).Sum(item => item.DirectAttachmentCount),
            (attachmentEvidence ?? []).SelectMany(item => item.Extensions).Distinct(StringComparer.OrdinalIgnoreCase).Take(ProjectFailureClusterAnalyzer.MaximumAttachmentExtensions).ToArray())
    {
        FailureCategory = failureCategory ?? string.Empty;
        FailureMarkerSignals = failureMarkerSignals ?? string.Empty;
        EnvironmentId = environmentId;
        EnvironmentName = environmentName;
        RegistryEvidence = registryEvidence ?? [];
        AttachmentEvidence = attachmentEvidence ?? [];
    }

    /// <summary>Null on a run-based observation; set on a described failure.</summary>
    public string? FailureCategory { get; init; }
    public string FailureMarkerSignals { get; init; } = string.Empty;
    public long? EnvironmentId { get; init; }
    public string? EnvironmentName { get; init; }
    public IReadOnlyList<ProjectFailureRegistryEvidence> RegistryEvidence { get; init; } = [];
    public IReadOnlyList<ProjectFailureAttachmentReference> AttachmentEvidence { get; init; } = [];
}

/// <summary>
/// Registry entries (e.g. bug-tracker items) linked to a failed result: the references found, the
/// references kept, and what kinds of evidence they are.
/// </summary>
public sealed record ProjectFailureRegistryEvidence(
    string RegistryType,
    long TestResultId,
    IReadOnlyList<string> References,
    IReadOnlyList<string> DefectReferences,
    IReadOnlyList<string> EvidenceKinds);

/// <summary>The attachments stored directly on a failed result.</summary>
public sealed record ProjectFailureAttachmentReference(
    long TestResultId,
    int DirectAttachmentCount,
    IReadOnlyList<string> Extensions);

/// <summary>The category codes of a described failure.</summary>
public static class ProjectFailureCategoryCodes
{
    /// <summary>The failure carries a description that groups it.</summary>
    public const string KnownDescription = "known_description";
    /// <summary>The failure carries no description; it groups by its window only.</summary>
    public const string MissingDescription = "missing_description";
}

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
    IReadOnlyList<ProjectFailureClusterMember> Members)
{
    // Set for a group of described failures (category, description and time window).
    public string FailureCategoryCode { get; init; } = string.Empty;
    public string FailureDescriptionKindCode { get; init; } = string.Empty;
    public string FailureMarkerSignals { get; init; } = string.Empty;
    public string MetricScope { get; init; } = string.Empty;
    public string WindowKind { get; init; } = string.Empty;
    public DateTime? WindowStartUtc { get; init; }
    public DateTime? WindowEndUtc { get; init; }
    public int DistinctRunCount { get; init; }
    public int DescriptionVariantCount { get; init; }
    public string RepresentativeDescriptionHash { get; init; } = string.Empty;
    public string SegmentSignature { get; init; } = string.Empty;
    public string ClusterKeyHash { get; init; } = string.Empty;
    public int LatestTestResultId { get; init; }
    public long? LatestTestPlanId { get; init; }
    public long? LatestTestCaseId { get; init; }
    public long? LatestEnvironmentId { get; init; }
    public string? LatestEnvironmentName { get; init; }
    public long? RepresentativeTestPlanId { get; init; }
    public long? RepresentativeTestCaseId { get; init; }

    /// <summary>The latest execution time: the run completion the cluster carries.</summary>
    public DateTime ExecutedTo => TestRunCompletedUtc;
    public long? LatestRunId => TestRunId == 0 ? null : TestRunId;
    public string LatestRunName => TestRunTitle;
    public int OccurrenceCount => MemberCount;
    public string RepresentativePreview => EvidenceSummary;
    /// <summary>The members, representative first.</summary>
    public IReadOnlyList<ProjectFailureClusterMember> Evidence => Members;
    public int DistinctDefectReferenceCount => SharedDefectReferences.Count;
    public int AttachmentCount => Members.Sum(member => member.AttachmentCount);
    public int DistinctAttachmentExtensionCount => Members
        .SelectMany(member => member.AttachmentExtensions)
        .Distinct(StringComparer.OrdinalIgnoreCase)
        .Count();
}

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
    IReadOnlyList<string> AttachmentExtensions)
{
    public long TestResultId => ResultId;
}
