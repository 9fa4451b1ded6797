/*
 * Defines immutable records for the input and output of a change impact analysis. A manifest of
 * changed paths, path-pattern mappings and candidate test cases go in. Per-test-case items and the
 * unmapped paths come out.
 */
using System;
using System.Collections.Generic;

namespace RuntimeWebMain.AI.ChangeIntelligence;

public sealed record ProjectChangeImpactInput(
    ProjectChangeImpactManifest Manifest,
    IReadOnlyList<ProjectChangeImpactMapping> Mappings,
    IReadOnlyList<ProjectChangeImpactCandidate> Candidates);

public sealed record ProjectChangeImpactManifest(
    Guid Id,
    IReadOnlyList<string> ChangedPaths);

/// <summary>
/// Ties one path pattern to a component and to the requirement and test case ids it covers.
/// </summary>
public sealed record ProjectChangeImpactMapping(
    Guid Id,
    string PathPattern,
    string Component,
    IReadOnlyList<int> RequirementIds,
    IReadOnlyList<int> TestCaseIds);

/// <summary>
/// Carries its own requirement ids alongside the title and link.
/// </summary>
public sealed record ProjectChangeImpactCandidate(
    int TestCaseId,
    string Title,
    string Url,
    IReadOnlyList<int> RequirementIds);

public sealed record ProjectChangeImpactResult(
    string ContractVersion,
    Guid ManifestId,
    IReadOnlyList<ProjectChangeImpactItem> Items,
    IReadOnlyList<string> UnmappedPaths);

/// <summary>
/// One affected test case; ChangedPaths holds at most 20 paths and ChangedPathsTruncated says more
/// matched.
/// </summary>
public sealed record ProjectChangeImpactItem(
    int TestCaseId,
    string Title,
    string Url,
    IReadOnlyList<Guid> MappingIds,
    IReadOnlyList<string> Components,
    IReadOnlyList<string> ChangedPaths,
    IReadOnlyList<ProjectChangeImpactReason> Reasons,
    bool ChangedPathsTruncated);
