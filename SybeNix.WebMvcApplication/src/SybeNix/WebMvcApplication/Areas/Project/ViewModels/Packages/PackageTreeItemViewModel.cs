/*
 * Describes one node of the package tree. String node and parent ids give the tree structure, and
 * the parent id is nullable; the integer package and item ids are kept alongside them. Display
 * text and counts of test plans and test runs come next. Then there is one boolean per action,
 * each set per node and none derived here, and finally a prefilled copy name that starts empty.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Packages;

public sealed class PackageTreeItemViewModel
{
	public string Id { get; set; } = string.Empty;

	public string ItemTableName { get; set; } = string.Empty;

	public string? ParentId { get; set; }

	public int PackageId { get; set; }

	public int ItemId { get; set; }

	public string Title { get; set; } = string.Empty;

	public string ParentPath { get; set; } = string.Empty;

	public string TypeCaption { get; set; } = string.Empty;

	public int TestPlanCount { get; set; }

	public int TestRunCount { get; set; }

	public bool CanEditPackage { get; set; }

	public bool CanCopyPackage { get; set; }

	public bool CanDuplicatePackage { get; set; }

	public bool CanCopyToClipboardPackage { get; set; }

	public bool CanCutPackage { get; set; }

	public bool CanPasteIntoPackage { get; set; }

	public bool CanArchivePackage { get; set; }

	public bool CanDeletePackage { get; set; }

	public bool CanMoveUp { get; set; }

	public bool CanMoveDown { get; set; }

	public bool CanCreateChildTestContainer { get; set; }

	public bool CanCreateChildTestPlan { get; set; }

	public bool CanSortChildren { get; set; }

	public bool CanOpenDashboard { get; set; }

	public bool CanExportProgress { get; set; }

	public bool CanExportReportData { get; set; }

	public bool CanImportBugTrackerComments { get; set; }

	public bool CanShowLastBugTrackerCommentImportResult { get; set; }

	public string SuggestedCopyName { get; set; } = string.Empty;
}
