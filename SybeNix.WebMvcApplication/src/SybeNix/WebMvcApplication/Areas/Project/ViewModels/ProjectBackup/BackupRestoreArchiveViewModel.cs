/*
 * Seven settable strings describing one archive, with no logic; size and modification time come
 * only as captions, not raw values.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupRestoreArchiveViewModel
{
    public string RelativePath { get; set; }
    public string DisplayName { get; set; }
    public string FileName { get; set; }
    public string SuggestedProjectFolderName { get; set; }
    public string FileSizeCaption { get; set; }
    public string ModifiedAtCaption { get; set; }
    public string ServerPath { get; set; }
}
