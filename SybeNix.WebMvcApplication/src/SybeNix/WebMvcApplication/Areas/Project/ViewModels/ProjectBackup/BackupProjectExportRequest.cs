/*
 * Options for exporting the project. Every flag except AlsoUpload defaults to true, and
 * DiscreteReceiverEMail starts empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupProjectExportRequest
{
	public bool AlsoUpload { get; set; }

	public bool IncludeAttachments { get; set; } = true;

	public bool CreateZetaAdminUser { get; set; } = true;

	public bool UploadToZetaSupport { get; set; } = true;

	public string DiscreteReceiverEMail { get; set; } = string.Empty;
}
