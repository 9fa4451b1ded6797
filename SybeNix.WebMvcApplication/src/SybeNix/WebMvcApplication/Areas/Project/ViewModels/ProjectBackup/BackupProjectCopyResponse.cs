/*
 * Settable values of a project copy result with no logic; backup fields and RestoreArchive sit
 * beside destination and restored-project fields.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupProjectCopyResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public string BackupFileName { get; set; }
    public string BackupFileSizeCaption { get; set; }
    public string BackupServerPath { get; set; }
    public BackupRestoreArchiveViewModel RestoreArchive { get; set; }
    public string DestinationFolderPath { get; set; }
    public string DestinationDatabaseCaption { get; set; }
    public string RestoredProjectUniqueId { get; set; }
    public string RestoredProjectLoginUrl { get; set; }
    /// <summary>
    /// Starts as an empty array, so enumerating it needs no null check unless a caller assigns
    /// null.
    /// </summary>
    public string[] Warnings { get; set; } = [];
}
