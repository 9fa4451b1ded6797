/*
 * Data carriers for a project's AI knowledge guidelines page: the index model pairs guideline rows
 * with an optional editor, conflict titles and a revision, while the editor model holds one
 * guideline's fields and selectable scenarios. Properties are init-only, so each model is filled
 * once when built.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAiKnowledgeGuidelinesIndexViewModel {
    public bool CanManage { get; init; }
    public bool StoredDocumentIsValid { get; init; }
    public IReadOnlyList<ProjectAiKnowledgeGuidelineListItemViewModel> Guidelines { get; init; } =
        Array.Empty<ProjectAiKnowledgeGuidelineListItemViewModel>();
    public IReadOnlyList<string> ConflictTitles { get; init; } = Array.Empty<string>();
    public bool RequestedEditorNotFound { get; init; }
    /// <summary>
    /// May be null, so views must check it before reading editor fields.
    /// </summary>
    public ProjectAiKnowledgeGuidelineEditViewModel? Editor { get; init; }
    public long Revision { get; init; }
}

public sealed record ProjectAiKnowledgeGuidelineListItemViewModel(
    Guid Id,
    string Title,
    int ContentVersion,
    int Priority,
    bool IsActive,
    bool HasConflict,
    DateTime UpdatedUtc
);

public sealed class ProjectAiKnowledgeGuidelineEditViewModel {
    public bool IsNew { get; init; }
    public Guid Id { get; init; }
    public long Revision { get; init; }
    public int ContentVersion { get; init; }
    public string Title { get; init; } = string.Empty;
    public string Content { get; init; } = string.Empty;
    /// <summary>
    /// A new editor model starts active and scoped to all providers unless the builder sets
    /// otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public AiKnowledgeGuidelineProviderScope ProviderScope { get; init; } =
        AiKnowledgeGuidelineProviderScope.AllProviders;
    public int Priority { get; init; }
    /// <summary>
    /// Both bounds are optional, and nothing here checks that the start precedes the end.
    /// </summary>
    public DateTime? ValidFromUtc { get; init; }
    public DateTime? ValidUntilUtc { get; init; }
    public bool HasConflict { get; init; }
    public IReadOnlyList<ProjectAiKnowledgeGuidelineScenarioViewModel> Scenarios { get; init; } =
        Array.Empty<ProjectAiKnowledgeGuidelineScenarioViewModel>();
}

public sealed record ProjectAiKnowledgeGuidelineScenarioViewModel(
    string Id,
    string Title,
    bool IsSelected
);
