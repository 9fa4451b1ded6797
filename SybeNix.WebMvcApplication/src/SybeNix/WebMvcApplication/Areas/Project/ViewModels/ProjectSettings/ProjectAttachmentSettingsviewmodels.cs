/*
 * Holds a project's attachment settings: an index model filled for the page, and a save request
 * that posts the same settings back without the permission flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAttachmentSettingsIndexViewModel
{
	public bool CanManageProjectSettings
	{
		get;
		set;
	}

	public bool ShellExecuteAllAttachments
	{
		get;
		set;
	}

	public bool AllowDescriptionInheritance
	{
		get;
		set;
	}

	public bool AllowAttachmentInheritance
	{
		get;
		set;
	}

	public int MaxAttachmentSizeMB
	{
		get;
		set;
	}

	public string AllowedAttachmentExtensionsText
	{
		get;
		set;
	} = string.Empty;

	public bool AllowAttachmentLinking
	{
		get;
		set;
	}
}

public sealed class ProjectAttachmentSettingsSaveRequest
{
	public bool ShellExecuteAllAttachments
	{
		get;
		set;
	}

	public bool AllowDescriptionInheritance
	{
		get;
		set;
	}

	public bool AllowAttachmentInheritance
	{
		get;
		set;
	}

	public int MaxAttachmentSizeMB
	{
		get;
		set;
	}

	/// <summary>
	/// Nullable here, unlike the index default of string.Empty, so a missing form field binds to
	/// null.
	/// </summary>
	public string? AllowedAttachmentExtensionsText
	{
		get;
		set;
	}

	public bool AllowAttachmentLinking
	{
		get;
		set;
	}
}
