/*
 * Describes the attribute default styles page. The index model carries permission and enabled
 * flags, rows pairing a StyleFor key with a StyleId, and Id/Text options for a pick list. The save
 * request returns the flags and the rows.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectAttributeDefaultStylesIndexViewModel
{
	public bool CanManageAttributeSettings { get; set; }

	public bool CanManageAttributeDefaultStyles { get; set; }

	public bool AttributesEnabled { get; set; }

	public bool AttributeTabsEnabled { get; set; }

	public List<ProjectAttributeDefaultStyleInListViewModel> Items { get; set; } = new();

	public List<ProjectAttributeDefaultStyleOptionViewModel> StyleOptions { get; set; } = new();
}

public sealed class ProjectAttributeDefaultStyleInListViewModel
{
	public string StyleFor { get; set; } = string.Empty;
	public string ElementDisplayName { get; set; } = string.Empty;
	public int StyleId { get; set; }
}

public sealed class ProjectAttributeDefaultStyleOptionViewModel
{
	public int Id { get; set; }
	public string Text { get; set; } = string.Empty;
}

public sealed class ProjectAttributeDefaultStylesSaveRequest
{
	public bool AttributesEnabled { get; set; }

	public bool AttributeTabsEnabled { get; set; }

	public List<ProjectAttributeDefaultStyleSaveItem> Items { get; set; } = new();
}

/// <summary>
/// Posted row shape: it drops ElementDisplayName, so only the StyleFor key and the StyleId come
/// back.
/// </summary>
public sealed class ProjectAttributeDefaultStyleSaveItem
{
	public string StyleFor { get; set; } = string.Empty;
	public int StyleId { get; set; }
}
