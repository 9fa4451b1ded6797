/*
 * Immutable records for change data: manifests that list changed paths, mappings that tie a path
 * pattern and component to requirement and test case IDs, and a document that holds both lists
 * with a version and revision.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;


public sealed record ProjectChangeManifest(
    Guid Id,
    string Title,
    string SourceSystem,
    string ExternalId,
    string BuildReference,
    string Branch,
    string CommitSha,
    DateTime ChangedUtc,
    ProjectChangeManifestStatus Status,
    IReadOnlyList<string> ChangedPaths);

public sealed record ProjectChangeMapping(
    Guid Id,
    string Title,
    string PathPattern,
    string Component,
    IReadOnlyList<int> RequirementIds,
    IReadOnlyList<int> TestCaseIds);

public sealed record ProjectChangeIntelligenceDocument(
    int Version,
    long Revision,
    IReadOnlyList<ProjectChangeManifest> Manifests,
    IReadOnlyList<ProjectChangeMapping> Mappings)
{
    /// <summary>
    /// Each read builds a new instance with version 1, revision 0 and two empty lists.
    /// </summary>
    public static ProjectChangeIntelligenceDocument Empty =>
        new(1, 0, Array.Empty<ProjectChangeManifest>(), Array.Empty<ProjectChangeMapping>());
}

public sealed record ProjectChangeIntelligenceValidationIssue(string Code, string Path);
