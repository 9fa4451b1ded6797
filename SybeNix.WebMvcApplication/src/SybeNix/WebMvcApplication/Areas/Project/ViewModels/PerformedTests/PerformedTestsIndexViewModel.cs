/*
 * Page model for the performed tests area of one project. It carries the tree filters, the result
 * status options with the chosen ids, the text modules and editor heights for the HTML editors,
 * the UI preferences, and permission flags for the root node and the main tree. Collections start
 * empty rather than null. The last three flags are init-only, so they can be set only while the
 * object is created.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRun;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsIndexViewModel
{
	public string ProjectUniqueId { get; set; } = string.Empty;

	public string ProjectName { get; set; } = string.Empty;

	public string AreaTitle { get; set; } = string.Empty;

	public string CurrentTreeFilterObjectId { get; set; } = string.Empty;

	public List<PerformedTestsTreeFilterViewModel> TreeFilters { get; set; } = new();

	public List<PerformedTestsResultStatusOption> ResultStatusOptions { get; set; } = new();

	/// <summary>
	/// These are ids picked from ResultStatusOptions and are empty by default. Nothing in this
	/// class checks them against the options; HasInvalidResultStatusSelection is a separate flag
	/// set by whatever builds the model.
	/// </summary>
	public int[] SelectedResultStatusIds { get; set; } = Array.Empty<int>();

	public bool HasInvalidResultStatusSelection { get; set; }

	public IReadOnlyList<HtmlEditorTextModuleViewModel> GeneralTextModules { get; set; } = Array.Empty<HtmlEditorTextModuleViewModel>();

	public IReadOnlyList<HtmlEditorTextModuleViewModel> DynamicAttributeTextModules { get; set; } = Array.Empty<HtmlEditorTextModuleViewModel>();

	/// <summary>
	/// Heights for the description editors; each stays zero unless it is assigned.
	/// </summary>
	public int BasicsDescriptionEditorHeight { get; set; }

	public int PlannedUnitDescriptionEditorHeight { get; set; }

	public int PlannedCaseDescriptionEditorHeight { get; set; }

	public int PlannedCasePrerequisitesEditorHeight { get; set; }

	public int PlannedCaseTestStepsEditorHeight { get; set; }

	public int PlannedCaseExpectedResultsEditorHeight { get; set; }

	public bool UseIntelligentDoubleClickOnNodes { get; set; }

	public bool UseSimpleDialogsWhereApplicable { get; set; }

	public bool ShowColumnFilterOnTestCaseGrids { get; set; }

	public bool AllowAttachmentLinking { get; set; }

	public bool CanRefreshBugTrackerStatus { get; set; }

	public bool CanImportBugTrackerComments { get; set; }

	public bool CanShowLastBugTrackerCommentImportResult { get; set; }

	public bool CanViewRoot { get; set; }

	public bool CanOpenRootDashboard { get; set; }

	public bool CanExportRootReportData { get; set; }

	public bool CanCreateRootTestContainer { get; set; }

	public bool CanCreateRootTestPlan { get; set; }

	public bool CanUseTreeFilters { get; set; }

	public bool CanPasteToRoot { get; set; }

	public bool CanSortRootChildren { get; set; }

	public bool CanMultiSelectInMainTree { get; set; }

	public bool CanDragDropInMainTree { get; set; }

	/// <summary>
	/// Init-only, unlike the flags above: assignable in an object initializer but not afterwards.
	/// </summary>
	public bool CanOpenLibraryMaintenanceResults { get; init; }

	public bool ExploratoryTestingEnabled { get; init; }

	public bool ReusableTestStepsEnabled { get; init; }
}
