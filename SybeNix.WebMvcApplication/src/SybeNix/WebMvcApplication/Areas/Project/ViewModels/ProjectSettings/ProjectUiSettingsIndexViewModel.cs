/*
 * Feeds the project UI settings page. It holds permission flags for project settings, trash
 * retention, requirements and features, along with the chosen web experience profile and its
 * options. It also holds feature switches, tree and test-case display flags, and four root-node
 * names. Editor settings come with TextEditorModeOptions as the choices, and most of these fields
 * are sent back through ProjectUiSettingsSaveRequest.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectUiSettingsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }

	/// <summary>
	/// This is the only flag in this type that defaults to true, and the save request carries it as
	/// a nullable bool.
	/// </summary>
	public bool ShowWindowsWebLinks { get; set; } = true;

	public string WebClientExperienceProfile { get; set; } = string.Empty;

	/// <summary>
	/// Holds a day count, which the save request sends as int?, so a save can leave it out.
	/// </summary>
	public int TrashRetentionDays { get; set; }

	public bool CanManageTrashRetention { get; set; }

	public bool ShowNumbersInTree { get; set; }

	public List<ProjectWebExperienceProfileOptionViewModel> WebClientExperienceProfileOptions { get; set; } = [];

	public bool PrefixCopyText { get; set; }

	public bool ShowTestCaseIDs { get; set; }

	public bool TestContainersEnabled { get; set; }

	public bool CanManageRequirements { get; set; }

	public bool CanManageProjectFeatures { get; set; }

	public bool ExploratoryTestingEnabled { get; set; }

	public bool ReferenceBaselinesEnabled { get; set; }

	public bool ReusableTestStepsEnabled { get; set; }

	public bool LibraryHealthEnabled { get; set; }

	public bool CommentsEnabled { get; set; }

	public bool RequirementsEnabled { get; set; }

	public bool ReqFoldersEnabled { get; set; }

	public bool ShowAdditionalColumns { get; set; }

	public bool EnableTestCaseDependencies { get; set; }

	public bool ShowChainedItems { get; set; }

	public bool ShowDetailTabs { get; set; }

	public bool ShowTestCaseAdvancedFields { get; set; }

	public bool ShowTestCasePrerequisitesInputBox { get; set; }

	public bool ShowTestCaseStepsInputBox { get; set; }

	public bool ShowTestCaseExpectedResultsInputBox { get; set; }

	public string TestPlanRootNodeName { get; set; } = string.Empty;

	public string TestUnitRootNodeName { get; set; } = string.Empty;

	public string ReqRootNodeName { get; set; } = string.Empty;

	public string WorkbookNodeName { get; set; } = string.Empty;

	/// <summary>
	/// This is a bare int, and TextEditorModeOptions supplies the ids and texts to choose from.
	/// </summary>
	public int TextEditorMode { get; set; }

	public bool UseSpellcheckingInRichEditor { get; set; }

	public bool IsHtmlEditorToolbarVisible { get; set; }

	public bool AllowHtmlEditorToolbarFontChange { get; set; }

	public List<ProjectTextEditorModeOptionViewModel> TextEditorModeOptions { get; set; } = [];
}
