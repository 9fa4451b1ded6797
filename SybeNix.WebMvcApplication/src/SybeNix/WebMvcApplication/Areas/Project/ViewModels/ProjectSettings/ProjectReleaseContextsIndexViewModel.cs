using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

/// <summary>
/// Holds the view-model for the release contexts project-settings page.
/// </summary>
public sealed class ProjectReleaseContextsIndexViewModel
{
    /// <summary>
    /// Holds the release contexts already visible to the current administrator.
    /// </summary>
    public List<ProjectReleaseContextListItemViewModel> Contexts { get; set; } = [];

    /// <summary>
    /// Holds a value that indicates whether the current administrator can change release contexts.
    /// </summary>
    public bool CanManage { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the stored document can be loaded and safely rewritten by this checkpoint's
    /// website.
    /// </summary>
    public bool StoredDocumentIsValid { get; set; }

    /// <summary>
    /// Holds the current release-context collection revision.
    /// </summary>
    public long Revision { get; set; }

    /// <summary>
    /// Holds an existing context or the unsaved blank form when the administrator can create a context.
    /// </summary>
    public ProjectReleaseContextEditorViewModel? Editor { get; set; }

    /// <summary>
    /// Holds a value that indicates whether the deep link asked for a context that is absent from the stored document.
    /// </summary>
    public bool RequestedEditorNotFound { get; set; }
}

/// <summary>
/// Holds one read-only row in the release contexts list.
/// </summary>
public sealed class ProjectReleaseContextListItemViewModel
{
    /// <summary>
    /// Holds the immutable stable identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Holds the title.
    /// </summary>
    public string Title { get; set; } = "";

    /// <summary>
    /// Holds the optional external identifier.
    /// </summary>
    public string ExternalReference { get; set; } = "";

    /// <summary>
    /// Holds the classification.
    /// </summary>
    public ProjectReleaseContextKind Kind { get; set; }

    /// <summary>
    /// Holds the lifecycle state.
    /// </summary>
    public ProjectReleaseContextStatus Status { get; set; }

    /// <summary>
    /// Holds the first visible planned activity day.
    /// </summary>
    public DateOnly? StartDate { get; set; }

    /// <summary>
    /// Holds the last visible planned activity day.
    /// </summary>
    public DateOnly? EndDate { get; set; }

    /// <summary>
    /// Holds the count of visible test-plan links.
    /// </summary>
    public int VisibleTestPlanCount { get; set; }

    /// <summary>
    /// Holds the count of visible test-run links.
    /// </summary>
    public int VisibleTestRunCount { get; set; }

    /// <summary>
    /// Holds the count of visible requirement links.
    /// </summary>
    public int VisibleRequirementCount { get; set; }

    /// <summary>
    /// Holds a value that indicates whether an administrator list can add unavailable references.
    /// </summary>
    public bool HasUnavailableLinksForAdministrator { get; set; }
}

/// <summary>
/// Holds the fields and references that the release-context form can edit and submit.
/// </summary>
public sealed class ProjectReleaseContextEditorViewModel
{
    /// <summary>
    /// Holds a value that indicates this editor creates a new context instead of replacing an existing row.
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// Holds the immutable stable identifier.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Holds the collection revision observed when the editor was prepared.
    /// </summary>
    public long Revision { get; set; }

    /// <summary>
    /// Holds the title.
    /// </summary>
    public string Title { get; set; } = "";

    /// <summary>
    /// Holds the classification.
    /// </summary>
    public ProjectReleaseContextKind Kind { get; set; } = ProjectReleaseContextKind.SPRINT;

    /// <summary>
    /// Holds the lifecycle state.
    /// </summary>
    public ProjectReleaseContextStatus Status { get; set; } = ProjectReleaseContextStatus.PLANNED;

    /// <summary>
    /// Holds the first planned activity day.
    /// </summary>
    public DateOnly? StartDate { get; set; }

    /// <summary>
    /// Holds the last planned activity day.
    /// </summary>
    public DateOnly? EndDate { get; set; }

    /// <summary>
    /// Holds the optional external identifier.
    /// </summary>
    public string ExternalReference { get; set; } = "";

    /// <summary>
    /// Holds active test plans plus any valid existing reference that is otherwise unavailable.
    /// </summary>
    public List<ProjectReleaseContextOptionViewModel> TestPlans { get; set; } = [];

    /// <summary>
    /// Holds active test runs plus any valid existing reference that is otherwise unavailable.
    /// </summary>
    public List<ProjectReleaseContextOptionViewModel> TestRuns { get; set; } = [];

    /// <summary>
    /// Holds active requirements plus any valid existing reference that is otherwise unavailable.
    /// </summary>
    public List<ProjectReleaseContextOptionViewModel> Requirements { get; set; } = [];
}
