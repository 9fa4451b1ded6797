/*
 * Settable export result values with no logic; the upload receiver fields are set apart from
 * Uploaded.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupProjectExportResponse
{
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public string FileName { get; set; }
    public string DownloadUrl { get; set; }
    /// <summary>
    /// A long byte count, so sizes past the int range still fit.
    /// </summary>
    public long FileSizeBytes { get; set; }
    public string FileSizeCaption { get; set; }
    public string ServerPath { get; set; }
    public bool Uploaded { get; set; }
    public string UploadReceiverEMail { get; set; }
    public string UploadReceiverCaption { get; set; }
}
