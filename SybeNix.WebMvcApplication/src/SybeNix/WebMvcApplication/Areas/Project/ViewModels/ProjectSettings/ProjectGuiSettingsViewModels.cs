/*
 * Data for the per-project GUI settings page and its save post. For each element, the index model
 * lists the assigned role beside the default role, both with display names, plus the role choices
 * as Value/Text pairs. The save request sends only an Element and a Role string per item.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectGuiSettingsIndexViewModel
{
	public bool CanManageProjectSettings { get; set; }
	public List<ProjectGuiSettingInListViewModel> Items { get; set; } = new();
	public List<ProjectGuiSettingRoleOptionViewModel> RoleOptions { get; set; } = new();
}

public sealed class ProjectGuiSettingInListViewModel
{
	public string Element { get; set; } = string.Empty;
	public string ElementDisplayName { get; set; } = string.Empty;
	public string Role { get; set; } = string.Empty;
	public string RoleDisplayName { get; set; } = string.Empty;
	public string DefaultRole { get; set; } = string.Empty;
	public string DefaultRoleDisplayName { get; set; } = string.Empty;
	public bool IsDefault { get; set; }
}

public sealed class ProjectGuiSettingRoleOptionViewModel
{
	public string Value { get; set; } = string.Empty;
	public string Text { get; set; } = string.Empty;
}

public sealed class ProjectGuiSettingsSaveRequest
{
	/// <summary>
	/// Starts as an empty list, so it is not null when a post binds no items.
	/// </summary>
	public List<ProjectGuiSettingSaveItem> Items { get; set; } = new();
}

public sealed class ProjectGuiSettingSaveItem
{
	public string Element { get; set; } = string.Empty;
	public string Role { get; set; } = string.Empty;
}
