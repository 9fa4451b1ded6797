/*
 * The editor's values for one change manifest, with no logic; Status is a business-logic enum and
 * ChangedPathsText holds the paths as one string.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectChangeManifestEditorViewModel
{
    public bool IsNew { get; set; }
    public Guid Id { get; set; }
    public long Revision { get; set; }
    public string Title { get; set; }
    public string SourceSystem { get; set; }
    public string ExternalId { get; set; }
    public string BuildReference { get; set; }
    public string Branch { get; set; }
    public string CommitSha { get; set; }
    /// <summary>
    /// The DateTime Kind is not fixed here; only the setter keeps the value in UTC.
    /// </summary>
    public DateTime ChangedUtc { get; set; }
    public SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence.ProjectChangeManifestStatus Status { get; set; }
    public string ChangedPathsText { get; set; }
}
