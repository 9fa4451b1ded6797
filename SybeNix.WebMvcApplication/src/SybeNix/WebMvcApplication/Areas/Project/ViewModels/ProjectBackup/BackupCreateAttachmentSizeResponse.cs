/*
 * Carries the result of an attachment-size query as a success flag, a raw byte count and a display
 * caption.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupCreateAttachmentSizeResponse
{
	public bool IsSuccess { get; set; }

	public long FileSizeBytes { get; set; }

	public string FileSizeCaption { get; set; } = string.Empty;
}
