/*
 * Shapes the project bug tracker settings page: an index model filled for display, with tracker
 * type and field type pick lists, and a save request posted back. The two share most settings
 * fields, with a few differences. Secrets appear in the index only as Has flags, while the save
 * request carries new values with Change flags. Several save fields are nullable. The row types
 * for bug entering fields and custom settings differ between the two.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectBugTrackerSettingsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }

	public bool BugTrackerIsActive { get; set; }

	/// <summary>
	/// Plain int; the options list below pairs such ints with display text.
	/// </summary>
	public int BugtrackerType { get; set; }

	public bool UseUserLoginNameAsAuthorName { get; set; }

	public bool UseUserLoginNameAsUserName { get; set; }

	public bool AllowMultipleBugsPerTestCase { get; set; }

	public bool UseTitleFromTestCase { get; set; }

	public bool TestResultTrackerNotesEnabled { get; set; }

	public bool UseDescriptionFromTestCase { get; set; }

	public bool BugTrackerUseFormToEnterBug { get; set; }

	public bool BugTrackerUploadAttachmentsWithoutBugEnterForm { get; set; }

	public bool EnableImportTestRunCommentsFromBugTracker { get; set; }

	public bool EnableTestCaseImportFromBugTracker { get; set; }

	public int BugTrackerProjectId { get; set; }

	/// <summary>
	/// Only presence is exposed: the page gets true or false, not the password or token itself.
	/// </summary>
	public bool HasBugTrackerPassword { get; set; }

	public bool HasBugTrackerSecurityToken { get; set; }

	public string DescriptionTemplate { get; set; } = "";

	public string[] TrackerResolvedStatuses { get; set; } = Array.Empty<string>();

	public string BugTrackerSummaryText { get; set; } = string.Empty;

	public string BugTrackerRootUrl { get; set; } = string.Empty;

	public string BugTrackerWebServiceUrl { get; set; } = string.Empty;

	public string BugTrackerRawTicketUrl { get; set; } = string.Empty;

	public string BugTrackerRawProjectUrl { get; set; } = string.Empty;

	public string BugTrackerUserName { get; set; } = string.Empty;

	public List<ProjectBugTrackerTypeOptionViewModel> BugTrackerTypeOptions { get; set; } = new();

	public List<ProjectBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = new();

	public List<string> SupportedAdvancedSettingNames { get; set; } = new();

	public string AdvancedSettingsHelpText { get; set; } = string.Empty;

	public List<ProjectBugEnteringFieldViewModel> BugEnteringFields { get; set; } = new();

	public List<ProjectBugTrackerFieldTypeOptionViewModel> FieldTypeOptions { get; set; } = new();

	public List<ProjectBugTrackerCustomSettingViewModel> CustomSettings { get; set; } = new();
}

public sealed class ProjectBugTrackerTypeOptionViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}

public sealed class ProjectBugTrackerSettingsSaveRequest
{
	public bool BugTrackerIsActive { get; set; }

	public int BugtrackerType { get; set; }

	public bool UseUserLoginNameAsAuthorName { get; set; }

	public bool UseUserLoginNameAsUserName { get; set; }

	public bool AllowMultipleBugsPerTestCase { get; set; }

	public bool UseTitleFromTestCase { get; set; }

	public string? DescriptionTemplate { get; set; }

	/// <summary>
	/// Nullable, unlike the index bool, so an absent value binds to null and can be told apart from
	/// an explicit false.
	/// </summary>
	public bool? TestResultTrackerNotesEnabled { get; set; }

	/// <summary>
	/// Nullable where the index uses an empty array, so a post without statuses gives null, not an
	/// empty list.
	/// </summary>
	public string[]? TrackerResolvedStatuses { get; set; }

	public bool UseDescriptionFromTestCase { get; set; }

	public bool BugTrackerUseFormToEnterBug { get; set; }

	public bool BugTrackerUploadAttachmentsWithoutBugEnterForm { get; set; }

	public bool EnableImportTestRunCommentsFromBugTracker { get; set; }

	public bool EnableTestCaseImportFromBugTracker { get; set; }

	public string? BugTrackerRootUrl { get; set; }

	public string? BugTrackerWebServiceUrl { get; set; }

	public string? BugTrackerRawTicketUrl { get; set; }

	public string? BugTrackerRawProjectUrl { get; set; }

	public int BugTrackerProjectId { get; set; }

	public string? BugTrackerUserName { get; set; }

	/// <summary>
	/// Each secret is paired with a Change flag, so the post states whether to change it separately
	/// from the value, which may be null.
	/// </summary>
	public string? BugTrackerPassword { get; set; }

	public bool ChangeBugTrackerPassword { get; set; }

	public string? BugTrackerSecurityToken { get; set; }

	public bool ChangeBugTrackerSecurityToken { get; set; }

	/// <summary>
	/// AdvancedSettings uses the same row type as the index model, while bug entering fields and
	/// custom settings use separate save row types.
	/// </summary>
	public List<ProjectBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = new();

	public List<ProjectBugEnteringFieldSaveViewModel> BugEnteringFields { get; set; } = new();

	public List<ProjectBugTrackerCustomSettingSaveViewModel> CustomSettings { get; set; } = new();
}

public sealed class ProjectBugEnteringFieldViewModel
{
	public string Name { get; set; } = string.Empty;

	public string SymbolicName { get; set; } = string.Empty;

	public int FieldType { get; set; }

	/// <summary>
	/// Display text for FieldType; the save row drops it and keeps only the int.
	/// </summary>
	public string FieldTypeName { get; set; } = string.Empty;

	public int HeightInLines { get; set; }

	public bool IsVisible { get; set; }

	public bool IsReadOnly { get; set; }

	public bool InputRequired { get; set; }

	public string DefaultValue { get; set; } = string.Empty;

	public string ListValuesText { get; set; } = string.Empty;
}

/// <summary>
/// Save row for a bug entering field: it matches the display row minus FieldTypeName and has
/// nullable strings, so omitted text binds to null.
/// </summary>
public sealed class ProjectBugEnteringFieldSaveViewModel
{
	public string? Name { get; set; }

	public string? SymbolicName { get; set; }

	public int FieldType { get; set; }

	public int HeightInLines { get; set; }

	public bool IsVisible { get; set; }

	public bool IsReadOnly { get; set; }

	public bool InputRequired { get; set; }

	public string? DefaultValue { get; set; }

	public string? ListValuesText { get; set; }
}

public sealed class ProjectBugTrackerFieldTypeOptionViewModel
{
	public int Id { get; set; }

	public string Text { get; set; } = string.Empty;
}

/// <summary>
/// Name and value pair posted for one custom setting; both are nullable, so a blank row can bind
/// with either one missing.
/// </summary>
public sealed class ProjectBugTrackerCustomSettingSaveViewModel
{
	public string? Name { get; set; }

	public string? Value { get; set; }
}
