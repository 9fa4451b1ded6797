/*
 * Reports the outcome of a restore: a success flag and message, the destination folder, the new
 * unique id and login URL, and warnings, which start as an empty array.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupRestoreResponse
{
	public bool IsSuccess { get; set; }

	public string Message { get; set; } = string.Empty;

	public string DestinationFolderPath { get; set; } = string.Empty;

	public string RestoredProjectUniqueId { get; set; } = string.Empty;

	public string RestoredProjectLoginUrl { get; set; } = string.Empty;

	public string[] Warnings { get; set; } = [];
}
