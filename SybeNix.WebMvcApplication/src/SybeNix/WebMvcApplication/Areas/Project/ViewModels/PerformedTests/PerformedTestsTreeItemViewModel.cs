/*
 * Describes one node of the performed tests tree. The kind constants name the node types, while
 * ItemKind itself is a free string. Together with the integer ItemId and the optional run, planned
 * case, variant and plan hash ids, it ties the node to its data; Id and ParentId are string node
 * ids. Icon and result signal fields start with placeholder classes, two captions can be joined
 * into one, and report lists start empty. The long run of Can flags says which actions the node
 * offers.
 */
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Reports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsTreeItemViewModel
{
	/// <summary>
	/// Node kind strings; since ItemKind is a plain string, nothing here checks that it holds one
	/// of these values.
	/// </summary>
	public const string RootKind = "root";
	public const string ContainerKind = "container";
	public const string PlanKind = "plan";
	public const string TemplateKind = "template";
	public const string EnvironmentKind = "environment";
	public const string RunKind = "run";
	public const string PlannedUnitKind = "planned-unit";
	public const string PlannedCaseKind = "planned-case";
	public const string PlannedVariantKind = "planned-variant";

	public string Id { get; set; } = string.Empty;

	public string ItemKind { get; set; } = string.Empty;

	public string ItemTableName { get; set; } = string.Empty;

	public string? ParentId { get; set; }

	public int ItemId { get; set; }

	public string Title { get; set; } = string.Empty;

	public string TypeCaption { get; set; } = string.Empty;

	/// <summary>
	/// Fallback icon class used until an icon is assigned; IconDataUrl starts empty.
	/// </summary>
	public string IconCssClass { get; set; } = "bi-dot";

	public string IconDataUrl { get; set; } = string.Empty;

	/// <summary>
	/// Starts with a loading-state class until a result signal is assigned.
	/// </summary>
	public string ResultSignalCssClass { get; set; } = "performed-tests-tree-status-dot-loading";

	public string ResultSignalColor { get; set; } = string.Empty;

	public string ResultSignalCaption { get; set; } = string.Empty;

	public bool IsBold { get; set; }

	public string? StatusCaption { get; set; }

	public string? ProgressCaption { get; set; }

	/// <summary>
	/// Joins the two captions with a middle dot and skips a null or whitespace part. StatusCaption
	/// "Open" with ProgressCaption "3/5" gives "Open · 3/5". A blank status gives just the progress
	/// caption, which may itself be null.
	/// </summary>
	public string? StatusProgressCaption
	{
		get
		{
			if (string.IsNullOrWhiteSpace(StatusCaption))
				return ProgressCaption;

			if (string.IsNullOrWhiteSpace(ProgressCaption))
				return StatusCaption;

			return StatusCaption + " · " + ProgressCaption;
		}
	}

	public string? DetailCaption { get; set; }

	public int? TestRunId { get; set; }

	public int? PlannedTestCaseId { get; set; }

	public int? PlannedTestCaseVariantId { get; set; }

	public int? TestPlanHash { get; set; }

	public bool HasDynamicAttributes { get; set; }

	public bool HasAllowedEnvironmentSettings { get; set; }

	public bool HasAttributeStyleDefaults { get; set; }

	/// <summary>
	/// Report lists default to empty arrays, so the Has properties below are false until a
	/// non-empty list is assigned.
	/// </summary>
	public IReadOnlyList<PerformedTestsHtmlTemplateReportViewModel> HtmlTemplateReports { get; set; } = Array.Empty<PerformedTestsHtmlTemplateReportViewModel>();

	public IReadOnlyList<MailMergeReportViewModel> MailMergeReports { get; set; } = Array.Empty<MailMergeReportViewModel>();

	public IReadOnlyList<PerformedTestsRuntimeReportViewModel> RuntimeReports { get; set; } = Array.Empty<PerformedTestsRuntimeReportViewModel>();

	/// <summary>
	/// The built-in and plug-in web reports of the row's category; Token is the report's key.
	/// </summary>
	public IReadOnlyList<PerformedTestsRuntimeReportViewModel> WebReports { get; set; } = Array.Empty<PerformedTestsRuntimeReportViewModel>();

	public IReadOnlyList<LocalBridgeReportActionViewModel> LocalBridgeReportActions { get; set; } = Array.Empty<LocalBridgeReportActionViewModel>();

	/// <summary>
	/// Derived from list length, so there is no stored flag to keep in sync.
	/// </summary>
	public bool HasHtmlTemplateReports => HtmlTemplateReports.Count > 0;

	public bool HasMailMergeReports => MailMergeReports.Count > 0;

	public bool HasRuntimeReports => RuntimeReports.Count > 0;

	public bool HasLocalBridgeReportActions => LocalBridgeReportActions.Count > 0;

	/// <summary>
	/// The Can flags that follow are plain settable booleans; this class derives none of them, so
	/// whatever builds the node must set each one.
	/// </summary>
	public bool CanOpenInformation { get; set; }

	public bool CanOpenPlannedCasePrerequisites { get; set; }

	public bool CanOpenPlannedCaseTestSteps { get; set; }

	public bool CanOpenPlannedCaseExpectedResults { get; set; }

	public bool CanOpenPlannedCaseQuickRows { get; set; }

	public bool CanOpenPlannedCaseResult { get; set; }

	public bool CanOpenDashboard { get; set; }

	public bool CanOpenTestRunDetails { get; set; }

	public bool CanConfigureTestRunBugTracker { get; set; }

	public bool CanOpenPlannedDetailDialog { get; set; }

	public bool CanContinueTestRun { get; set; }

	public bool CanEditTestRun { get; set; }

	public bool CanCloneTestRun { get; set; }

	public bool CanStartNewTestRun { get; set; }

	public bool CanFinishTestRun { get; set; }

	public bool CanReopenTestRun { get; set; }

	public bool CanDeleteTestRun { get; set; }

	public bool CanExportAttachments { get; set; }

	/// <summary>
	/// Separate from CanExportAttachments; nothing in this class combines the two.
	/// </summary>
	public bool HasExportableAttachments { get; set; }

	public bool CanExportProgress { get; set; }

	public bool CanExportReportData { get; set; }

	public bool CanExportTestUnitProgress { get; set; }

	public bool CanOpenAttachments { get; set; }

	public bool CanOpenPlannedTestCaseDetails { get; set; }

	public bool CanShowLinkedItems { get; set; }

	public bool CanRefreshBugTrackerStatus { get; set; }

	public bool CanImportBugTrackerComments { get; set; }

	public bool CanShowLastBugTrackerCommentImportResult { get; set; }

	public bool CanAddLibraryItems { get; set; }

	public bool CanSynchronizeTestCases { get; set; }

	public bool CanRecalculateValues { get; set; }

	public bool CanEdit { get; set; }

	public bool CanDelete { get; set; }

	public bool CanMoveUp { get; set; }

	public bool CanMoveDown { get; set; }

	public bool CanCopy { get; set; }

	public bool CanCut { get; set; }

	public bool CanDrag { get; set; }

	public bool CanDuplicate { get; set; }

	public bool CanArchive { get; set; }

	public bool CanCopyPackage { get; set; }

	public bool CanPaste { get; set; }

	public bool CanSortChildren { get; set; }

	public bool CanCreateChildTestContainer { get; set; }

	public bool CanCreateChildTestPlan { get; set; }

	/// <summary>
	/// A prefilled name for a package copy; empty unless set.
	/// </summary>
	public string SuggestedPackageCopyName { get; set; } = string.Empty;

	public string PreferredLinkUrl { get; set; } = string.Empty;
}
