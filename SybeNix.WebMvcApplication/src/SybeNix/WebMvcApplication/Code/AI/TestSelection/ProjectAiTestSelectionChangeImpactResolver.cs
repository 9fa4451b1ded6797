/*
 * Builds the change-impact context for AI test selection. It first checks the user's role, then
 * loads the project's stored change-intelligence document and lists its valid manifests, newest
 * first. When a valid manifest is selected, it runs the impact analyzer over that manifest's
 * changed paths, the stored path mappings and the test candidates merged by test case. Each early
 * exit returns an empty impact list, with flags telling the caller whether the selection was
 * invalid and whether the stored document loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RuntimeWebMain.AI.ChangeIntelligence;
using RuntimeWebMain.AI.TestSelection;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.TestSelection;

public sealed class ProjectAiTestSelectionChangeImpactResolver
{
    private readonly ProjectChangeIntelligenceSettingsStore store;
    private readonly ProjectChangeImpactAnalyzer analyzer;

    /// <summary>
    /// Passing null for either collaborator falls back to a new default instance.
    /// </summary>
    public ProjectAiTestSelectionChangeImpactResolver(
        ProjectChangeIntelligenceSettingsStore? store = null,
        ProjectChangeImpactAnalyzer? analyzer = null)
    {
        this.store = store ?? new ProjectChangeIntelligenceSettingsStore();
        this.analyzer = analyzer ?? new ProjectChangeImpactAnalyzer();
    }

    public ProjectAiTestSelectionChangeContext Resolve(
        Project project,
        User user,
        Guid? selectedId,
        IReadOnlyList<ProjectAiTestSelectionCandidate> candidates,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        ArgumentNullException.ThrowIfNull(candidates);

        // If HasRole returns false for these roles, nothing is loaded, so the document flag is
        // reported as true and only the invalid-selection flag reflects the input.
        if (!user.HasRole(
            UserRole.Administrator,
            UserRole.ProjectManager))
        {
            return new ProjectAiTestSelectionChangeContext(
                [],
                null,
                selectedId is not null,
                true,
                [],
                0);
        }

        var decoded = store.Load(project);
        // An undecodable or empty store is the only path that reports StoredDocumentIsValid as
        // false.
        if (!decoded.IsValid || decoded.Document is null)
        {
            return new ProjectAiTestSelectionChangeContext(
                [],
                null,
                selectedId is not null,
                false,
                [],
                0);
        }

        // Only Valid manifests become options, ordered newest ChangedUtc first, and each option
        // carries the count of its changed paths instead of the paths themselves.
        var manifests = decoded.Document.Manifests
            .Where(item => item.Status == ProjectChangeManifestStatus.Valid)
            .OrderByDescending(item => item.ChangedUtc)
            .Select(item => new ProjectAiTestSelectionChangeManifestOption(
                item.Id,
                item.Title,
                item.SourceSystem,
                item.ExternalId,
                item.ChangedUtc,
                item.ChangedPaths.Count))
            .ToArray();

        // The lookup applies the same Valid filter as the option list, so an id that exists but is
        // not Valid counts as an invalid selection.
        var selected = selectedId is Guid selectedManifestId
            ? decoded.Document.Manifests.FirstOrDefault(item =>
                item.Id == selectedManifestId && item.Status == ProjectChangeManifestStatus.Valid)
            : null;

        // A requested id that matched no valid manifest keeps the option list but flags the
        // selection as invalid.
        if (selectedId is not null && selected is null)
        {
            return new ProjectAiTestSelectionChangeContext(
                manifests,
                null,
                true,
                true,
                [],
                0);
        }

        // No id was requested, so only the options are returned and no analysis runs.
        if (selected is null)
        {
            return new ProjectAiTestSelectionChangeContext(
                manifests,
                null,
                false,
                true,
                [],
                0);
        }

        // Candidates are merged by TestCaseId, taking title and URL from the first occurrence and
        // uniting, de-duplicating and sorting the requirement ids. For example, two entries for
        // one test with [R2,R1] and [R1,R3] become one entry with [R1,R2,R3].
        var result = analyzer.Analyze(
            new ProjectChangeImpactInput(
                new ProjectChangeImpactManifest(
                    selected.Id,
                    selected.ChangedPaths),
                decoded.Document.Mappings
                    .Select(mapping => new ProjectChangeImpactMapping(
                        mapping.Id,
                        mapping.PathPattern,
                        mapping.Component,
                        mapping.RequirementIds,
                        mapping.TestCaseIds))
                    .ToArray(),
                candidates
                    .GroupBy(candidate => candidate.TestCaseId)
                    .Select(group => new ProjectChangeImpactCandidate(
                        group.Key,
                        group.First().Title,
                        group.First().Url,
                        group.SelectMany(candidate => candidate.RequirementIds)
                            .Distinct()
                            .Order()
                            .ToArray()))
                    .ToArray()),
            cancellationToken);

        // Single expects exactly one valid manifest with the selected id, so duplicated ids among
        // valid manifests would make it throw.
        return new ProjectAiTestSelectionChangeContext(
            manifests,
            manifests.Single(item => item.Id == selected.Id),
            false,
            true,
            result.Items
                .Select(item => new ProjectAiTestSelectionChangeImpact(
                    item.TestCaseId,
                    item.Reasons.Contains(ProjectChangeImpactReason.MappedPath),
                    item.Reasons.Contains(ProjectChangeImpactReason.LinkedRequirement)))
                .ToArray(),
            result.UnmappedPaths.Count);
    }
}

/// <summary>
/// Impacts tells, for each test case, whether it was reached through a mapped path, a linked
/// requirement or both. UnmappedChangedPathCount is the size of the analyzer's unmapped path list.
/// </summary>
public sealed record ProjectAiTestSelectionChangeContext(
    IReadOnlyList<ProjectAiTestSelectionChangeManifestOption> Manifests,
    ProjectAiTestSelectionChangeManifestOption? SelectedManifest,
    bool IsSelectionInvalid,
    bool StoredDocumentIsValid,
    IReadOnlyList<ProjectAiTestSelectionChangeImpact> Impacts,
    int UnmappedChangedPathCount);
