/*
 * Describes copying the project into a new folder. DestinationDatabaseKind defaults to "vistadb",
 * and the DestinationSqlServer fields describe a SQL Server target, with integrated security on
 * and database creation off by default.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectBackup;

public sealed class BackupProjectCopyRequest
{
	public string DestinationDatabaseKind { get; set; } = "vistadb";

	public string NewProjectFolderName { get; set; } = string.Empty;

	public bool IncludeAttachments { get; set; } = true;

	public bool IncludeProjectResources { get; set; } = true;

	public string DestinationSqlServerName { get; set; } = string.Empty;

	public string DestinationSqlServerDatabaseName { get; set; } = string.Empty;

	public bool DestinationSqlServerUseIntegratedSecurity { get; set; } = true;

	/// <summary>
	/// Both the user name and the password start empty, which fits the integrated-security default
	/// of true.
	/// </summary>
	public string DestinationSqlServerUserName { get; set; } = string.Empty;

	public string DestinationSqlServerPassword { get; set; } = string.Empty;

	public bool DestinationSqlServerCreateDatabase { get; set; }
}
