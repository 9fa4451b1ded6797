/*
 * Shapes the change-intelligence settings page: an index model holding the manifest and mapping
 * lists plus at most one manifest editor and one mapping editor, list-item rows, a select-box
 * record, and save and delete requests. Each save and delete request carries an Id alongside a
 * Revision, matching the Revision kept on the index model. Display models start with empty lists
 * and empty strings. The request strings are nullable.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectChangeIntelligenceIndexViewModel
{
    public bool CanManage { get; set; }
    public bool StoredDocumentIsValid { get; set; }
    public long Revision { get; set; }
    public ProjectChangeManifestEditorViewModel? ManifestEditor { get; set; }
    public ProjectChangeMappingEditorViewModel? MappingEditor { get; set; }
    public bool RequestedEditorNotFound { get; set; }
    public List<ProjectChangeManifestListItemViewModel> Manifests { get; set; } = [];
    public List<ProjectChangeMappingListItemViewModel> Mappings { get; set; } = [];
}

public sealed class ProjectChangeManifestListItemViewModel
{
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string SourceSystem { get; set; } = string.Empty;
    public string ExternalId { get; set; } = string.Empty;
    public DateTime ChangedUtc { get; set; }
    public ProjectChangeManifestStatus Status { get; set; }
    public int ChangedPathCount { get; set; }
    public int MappedPathCount { get; set; }
    /// <summary>
    /// Computed on each read, not stored: ChangedPathCount 12 and MappedPathCount 9 give 3. If
    /// MappedPathCount is larger than ChangedPathCount, the result is negative.
    /// </summary>
    public int UnmappedPathCount => this.ChangedPathCount - this.MappedPathCount;
}

public sealed class ProjectChangeMappingListItemViewModel
{
    public Guid Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string PathPattern { get; set; } = string.Empty;
    public string Component { get; set; } = string.Empty;
    public int VisibleRequirementCount { get; set; }
    public int VisibleTestCaseCount { get; set; }
    public bool HasUnavailableLinksForAdministrator { get; set; }
}

public sealed class ProjectChangeMappingEditorViewModel
{
    public bool IsNew { get; set; }
    public Guid Id { get; set; }
    public long Revision { get; set; }
    public string Title { get; set; } = string.Empty;
    public string PathPattern { get; set; } = string.Empty;
    public string Component { get; set; } = string.Empty;
    public List<ProjectChangeObjectOptionViewModel> Requirements { get; set; } = [];
    public List<ProjectChangeObjectOptionViewModel> TestCases { get; set; } = [];
}

/// <summary>
/// Immutable positional record that bundles a label, an id, a name, the option list and a CanManage
/// flag for one object select box.
/// </summary>
public sealed record ProjectChangeObjectSelectViewModel(
    string Label,
    string Id,
    string Name,
    IReadOnlyList<ProjectChangeObjectOptionViewModel> Options,
    bool CanManage);

public sealed class ProjectChangeManifestSaveRequest
{
    public Guid Id { get; set; }
    public long Revision { get; set; }
    public string? Title { get; set; }
    public string? SourceSystem { get; set; }
    public string? ExternalId { get; set; }
    public string? BuildReference { get; set; }
    public string? Branch { get; set; }
    public string? CommitSha { get; set; }
    public DateTime ChangedUtc { get; set; }
    /// <summary>
    /// Status is bound as a plain int here, whereas the list item uses the
    /// ProjectChangeManifestStatus enum type.
    /// </summary>
    public int Status { get; set; }
    /// <summary>
    /// The changed paths arrive as one free-text string rather than as a list.
    /// </summary>
    public string? ChangedPathsText { get; set; }
}

public sealed class ProjectChangeMappingSaveRequest
{
    public Guid Id { get; set; }
    public long Revision { get; set; }
    public string? Title { get; set; }
    public string? PathPattern { get; set; }
    public string? Component { get; set; }
    /// <summary>
    /// These are the selected requirement and test case ids. When none are bound, they stay as
    /// empty arrays rather than null.
    /// </summary>
    public int[] RequirementIds { get; set; } = [];
    public int[] TestCaseIds { get; set; } = [];
}

public sealed class ProjectChangeEntityDeleteRequest
{
    public Guid Id { get; set; }
    public long Revision { get; set; }
}
