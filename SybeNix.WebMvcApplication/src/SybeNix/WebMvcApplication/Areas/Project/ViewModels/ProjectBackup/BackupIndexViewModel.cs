/*
 * Feeds the backup page with three permission flags for the create, configure and restore actions,
 * and default content options for the create form. It also holds the configured and default
 * destination folders, the scheduled-backup state, and the project folder data used for copies.
 * RestoreArchives lists the archives that can be restored and starts as an empty array.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupIndexViewModel
{
	public string ProjectName { get; set; } = string.Empty;

	public bool CanCreateBackup { get; set; }

	public bool CanConfigureBackup { get; set; }

	public bool CanRestoreBackup { get; set; }

	public bool IncludeAttachmentsDefault { get; set; } = true;

	public bool IncludeProjectResourcesDefault { get; set; } = true;

	public string BackupDestinationFolderPath { get; set; } = string.Empty;

	/// <summary>
	/// This is kept separate from BackupDestinationFolderPath, and both start empty.
	/// </summary>
	public string BackupDefaultDestinationFolderPath { get; set; } = string.Empty;

	public bool ScheduledBackupEnabled { get; set; }

	public bool ScheduledBackupDue { get; set; }

	/// <summary>
	/// The 7-day default matches ScheduledBackupFrequencyDays in BackupSettingsSaveRequest.
	/// </summary>
	public int ScheduledBackupFrequencyDays { get; set; } = 7;

	public bool ScheduledBackupDeleteOldBackups { get; set; } = true;

	public string ProjectsFolderPath { get; set; } = string.Empty;

	public string SuggestedCopyProjectFolderName { get; set; } = string.Empty;

	public BackupRestoreArchiveViewModel[] RestoreArchives { get; set; } = [];
}
