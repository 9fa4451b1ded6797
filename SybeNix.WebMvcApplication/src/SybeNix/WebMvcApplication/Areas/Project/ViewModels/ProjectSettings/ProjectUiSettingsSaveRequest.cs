/*
 * Carries the UI settings as posted back from the page. Members typed bool? or int? are null when
 * the request omits them, while plain bools fall back to false. So only these members can tell an
 * absent value from an explicit one: ShowWindowsWebLinks, RequirementsEnabled,
 * ExploratoryTestingEnabled, ReferenceBaselinesEnabled, ReusableTestStepsEnabled,
 * LibraryHealthEnabled, CommentsEnabled and TrashRetentionDays. The strings have no defaults and
 * stay null when omitted.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectUiSettingsSaveRequest
{
	public bool? ShowWindowsWebLinks { get; set; }

	public string WebClientExperienceProfile { get; set; }

	public bool ShowNumbersInTree { get; set; }

	public string TestPlanRootNodeName { get; set; }

	public string TestUnitRootNodeName { get; set; }

	public string ReqRootNodeName { get; set; }

	public string WorkbookNodeName { get; set; }

	public bool PrefixCopyText { get; set; }

	public bool ShowTestCaseIDs { get; set; }

	public bool TestContainersEnabled { get; set; }

	public bool? RequirementsEnabled { get; set; }

	public bool? ExploratoryTestingEnabled { get; set; }

	public bool? ReferenceBaselinesEnabled { get; set; }

	public bool? ReusableTestStepsEnabled { get; set; }

	public bool? LibraryHealthEnabled { get; set; }

	public bool? CommentsEnabled { get; set; }

	public int? TrashRetentionDays { get; set; }

	public bool ReqFoldersEnabled { get; set; }

	public bool ShowAdditionalColumns { get; set; }

	public bool EnableTestCaseDependencies { get; set; }

	public bool ShowChainedItems { get; set; }

	public bool ShowDetailTabs { get; set; }

	public bool ShowTestCaseAdvancedFields { get; set; }

	public bool ShowTestCasePrerequisitesInputBox { get; set; }

	public bool ShowTestCaseStepsInputBox { get; set; }

	public bool ShowTestCaseExpectedResultsInputBox { get; set; }

	public int TextEditorMode { get; set; }

	public bool UseSpellcheckingInRichEditor { get; set; }

	public bool IsHtmlEditorToolbarVisible { get; set; }

	public bool AllowHtmlEditorToolbarFontChange { get; set; }
}
