/*
 * Page model for the package list of one project: project name and unique id, UI preferences, and
 * permission flags for the root level, two of which are computed rather than stored.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackagesIndexViewModel
{
	public string ProjectName { get; set; } = string.Empty;

	public string ProjectUniqueId { get; set; } = string.Empty;

	public bool CanViewPackages { get; set; }

	public bool CanManageUiSettings { get; set; }

	public bool CanCopyPackages { get; set; }

	public bool UseIntelligentDoubleClickOnNodes { get; set; }

	public bool CanCreateRootPackage { get; set; }

	public bool CanCreateRootTestPlan { get; set; }

	public bool CanPasteIntoRoot { get; set; }

	public bool CanSortRootChildren { get; set; }

	public bool CanOpenRootDashboard { get; set; }

	public bool CanExportRootProgress { get; set; }

	public bool CanExportRootReportData { get; set; }

	/// <summary>
	/// True when any of the three root report flags is true; with only CanExportRootProgress set it
	/// is true, and with all three false it is false.
	/// </summary>
	public bool CanOpenRootReports => this.CanOpenRootDashboard || this.CanExportRootProgress || this.CanExportRootReportData;

	public bool CanImportRootBugTrackerComments { get; set; }

	public bool CanShowLastRootBugTrackerCommentImportResult { get; set; }

	/// <summary>
	/// Computed like CanOpenRootReports: true if either bug tracker comment flag is true, and false
	/// only when both are false.
	/// </summary>
	public bool CanOpenRootBugTrackerCommentActions => this.CanImportRootBugTrackerComments || this.CanShowLastRootBugTrackerCommentImportResult;
}
