/*
 * Names the backup archive to restore by its relative path, and the folder name the restored
 * project gets.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupRestoreRequest
{
	public string BackupArchiveRelativePath { get; set; } = string.Empty;

	public string NewProjectFolderName { get; set; } = string.Empty;
}
