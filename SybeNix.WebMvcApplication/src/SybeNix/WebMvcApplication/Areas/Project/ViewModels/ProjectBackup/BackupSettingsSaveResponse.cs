/*
 * Answers a backup-settings save with a success flag, a message and the destination folder path.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupSettingsSaveResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;

	public string BackupDestinationFolderPath { get; set; } = string.Empty;
}
