/*
 * Carries saved backup settings: content switches, the destination folder and the schedule. The
 * 7-day frequency and the three true flags match the defaults in BackupIndexViewModel.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupSettingsSaveRequest
{
	public bool IncludeAttachments { get; set; } = true;

	public bool IncludeProjectResources { get; set; } = true;

	public string BackupDestinationFolderPath { get; set; } = string.Empty;

	public bool ScheduledBackupEnabled { get; set; }

	public int ScheduledBackupFrequencyDays { get; set; } = 7;

	public bool ScheduledBackupDeleteOldBackups { get; set; } = true;
}
