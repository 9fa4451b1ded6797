/*
 * Settable values of an archive upload result with no logic; the nested RestoreArchive stays null
 * unless set.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupArchiveUploadResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public string FileName { get; set; }
    public string FileSizeCaption { get; set; }
    public string ServerPath { get; set; }
    public BackupRestoreArchiveViewModel RestoreArchive { get; set; }
}
