/*
 * Holds the two content switches for creating a backup, and both default to true when the request
 * leaves them out.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupCreateRequest
{
	public bool IncludeAttachments { get; set; } = true;

	public bool IncludeProjectResources { get; set; } = true;
}
