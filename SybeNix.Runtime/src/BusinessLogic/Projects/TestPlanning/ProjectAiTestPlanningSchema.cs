/*
 * Immutable records describe a versioned, revisioned set of AI-drafted test plans and the outcome
 * of decoding one. The Valid factory pairs a document with no issues, and the Invalid factory
 * pairs issues with no document.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

/// <summary>
/// Each draft keeps its scope, risk and criteria sections as separate strings and links to one
/// release context, numbered test plans, sources and data-gap codes.
/// </summary>
public sealed record ProjectAiTestPlanDraft(
    Guid Id,
    string Title,
    ProjectAiTestPlanStatus Status,
    Guid ReleaseContextId,
    IReadOnlyList<int> TestPlanIds,
    string Goals,
    string InScope,
    string OutOfScope,
    string TestTypes,
    string Environments,
    string Risks,
    string Assumptions,
    string EntryCriteria,
    string ExitCriteria,
    IReadOnlyList<ProjectAiTestPlanSource> Sources,
    IReadOnlyList<string> DataGapCodes,
    DateTime CreatedUtc,
    DateTime UpdatedUtc);

public sealed record ProjectAiTestPlanningDocument(
    int Version,
    long Revision,
    IReadOnlyList<ProjectAiTestPlanDraft> Plans)
{
    /// <summary>
    /// Version 1, revision 0, no plans; a new instance is built on each read.
    /// </summary>
    public static ProjectAiTestPlanningDocument Empty =>
        new(1, 0, Array.Empty<ProjectAiTestPlanDraft>());
}

/// <summary>
/// An issue code paired with the path it refers to.
/// </summary>
public sealed record ProjectAiTestPlanningValidationIssue(string Code, string Path);

public sealed record ProjectAiTestPlanningDecodeResult(
    bool IsValid,
    ProjectAiTestPlanningDocument? Document,
    IReadOnlyList<ProjectAiTestPlanningValidationIssue> Issues)
{
    public static ProjectAiTestPlanningDecodeResult Valid(ProjectAiTestPlanningDocument document) =>
        new(true, document, Array.Empty<ProjectAiTestPlanningValidationIssue>());

    /// <summary>
    /// Document is null here, so callers check IsValid before reading it.
    /// </summary>
    public static ProjectAiTestPlanningDecodeResult Invalid(
        IReadOnlyList<ProjectAiTestPlanningValidationIssue> issues) =>
        new(false, null, issues);
}
