/*
 * Carries the result of preparing a change-intelligence mutation. On success it holds the loaded
 * document plus the manifest, the mapping or both. On failure it holds an error result and any
 * validation issues. The static factories set IsSuccess, the null fields and ValidationIssues
 * consistently for each case.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public sealed record ProjectChangeIntelligenceMutationPreparation(
    bool IsSuccess,
    ProjectChangeIntelligenceDocument? Document,
    ProjectChangeManifest? Manifest,
    ProjectChangeMapping? Mapping,
    bool WasCreated,
    ProjectChangeIntelligenceMutationResult? Error,
    IReadOnlyList<ProjectChangeIntelligenceValidationIssue> ValidationIssues)
{
    /// <summary>
    /// Manifest and mapping successes each leave the other entity null and pass wasCreated through
    /// unchanged.
    /// </summary>
    public static ProjectChangeIntelligenceMutationPreparation ManifestSuccess(
        ProjectChangeIntelligenceDocument document,
        ProjectChangeManifest manifest,
        bool wasCreated) =>
        new(true, document, manifest, null, wasCreated, null,
            System.Array.Empty<ProjectChangeIntelligenceValidationIssue>());

    public static ProjectChangeIntelligenceMutationPreparation MappingSuccess(
        ProjectChangeIntelligenceDocument document,
        ProjectChangeMapping mapping,
        bool wasCreated) =>
        new(true, document, null, mapping, wasCreated, null,
            System.Array.Empty<ProjectChangeIntelligenceValidationIssue>());

    /// <summary>
    /// A deletion carries both the manifest and the mapping, and WasCreated is always false.
    /// </summary>
    public static ProjectChangeIntelligenceMutationPreparation DeleteSuccess(
        ProjectChangeIntelligenceDocument document,
        ProjectChangeManifest manifest,
        ProjectChangeMapping mapping) =>
        new(true, document, manifest, mapping, false, null,
            System.Array.Empty<ProjectChangeIntelligenceValidationIssue>());

    /// <summary>
    /// A null validationIssues becomes an empty array, so every factory yields a non-null
    /// ValidationIssues.
    /// </summary>
    public static ProjectChangeIntelligenceMutationPreparation Failure(
        ProjectChangeIntelligenceMutationResult error,
        IReadOnlyList<ProjectChangeIntelligenceValidationIssue>? validationIssues = null) =>
        new(false, null, null, null, false, error,
            validationIssues ?? System.Array.Empty<ProjectChangeIntelligenceValidationIssue>());
}
