/*
 * Shapes the data for a page that lists AI test plans and can also show one plan in an editor. The
 * index model carries the plan rows, the release context choices, a revision number and several
 * flags, plus an optional editor model. The editor repeats the ID, revision, release context and
 * status, and adds the plan's text sections, package options, sources and data gap codes.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects.TestPlanning;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestPlanning;

public sealed class ProjectAiTestPlansIndexViewModel
{
    public bool CanManage { get; init; }

    public bool StoredDocumentIsValid { get; init; }

    public long Revision { get; init; }

    public bool RequestedEditorNotFound { get; init; }

    /// <summary>
    /// Both lists default to empty, so a view can enumerate them even when an initializer leaves
    /// them out.
    /// </summary>
    public List<ProjectAiTestPlanListItemViewModel> Plans { get; init; } = [];

    public List<ProjectAiTestPlanReleaseContextOptionViewModel> ReleaseContexts { get; init; } = [];

    /// <summary>
    /// A null value means the model carries no plan to edit.
    /// </summary>
    public ProjectAiTestPlanEditorViewModel? Editor { get; init; }
}

public sealed class ProjectAiTestPlanListItemViewModel
{
    public Guid Id { get; init; }

    public string Title { get; init; } = string.Empty;

    public string ReleaseContextTitle { get; init; } = string.Empty;

    public ProjectAiTestPlanStatus Status { get; init; }

    public int VisiblePackageCount { get; init; }

    public int SourceCount { get; init; }

    public int DataGapCount { get; init; }

    public DateTime UpdatedUtc { get; init; }
}

public sealed class ProjectAiTestPlanEditorViewModel
{
    public bool IsNew { get; init; }

    public Guid Id { get; init; }

    /// <summary>
    /// The editor keeps its own revision, separate from the index-level Revision.
    /// </summary>
    public long Revision { get; init; }

    public Guid ReleaseContextId { get; init; }

    public string ReleaseContextTitle { get; init; } = string.Empty;

    public ProjectAiTestPlanStatus Status { get; init; }

    public string Title { get; init; } = string.Empty;

    public string Goals { get; init; } = string.Empty;

    public string InScope { get; init; } = string.Empty;

    public string OutOfScope { get; init; } = string.Empty;

    public string TestTypes { get; init; } = string.Empty;

    public string Environments { get; init; } = string.Empty;

    public string Risks { get; init; } = string.Empty;

    public string Assumptions { get; init; } = string.Empty;

    public string EntryCriteria { get; init; } = string.Empty;

    public string ExitCriteria { get; init; } = string.Empty;

    public List<ProjectAiTestPlanPackageOptionViewModel> Packages { get; init; } = [];

    public List<ProjectAiTestPlanSourceViewModel> Sources { get; init; } = [];

    /// <summary>
    /// The editor carries the data gap codes themselves, while a list item keeps only DataGapCount.
    /// </summary>
    public List<string> DataGapCodes { get; init; } = [];
}

/// <summary>
/// As a positional record, two options with the same Id, Title and Meta compare equal.
/// </summary>
public sealed record ProjectAiTestPlanReleaseContextOptionViewModel(
    Guid Id,
    string Title,
    string Meta);
