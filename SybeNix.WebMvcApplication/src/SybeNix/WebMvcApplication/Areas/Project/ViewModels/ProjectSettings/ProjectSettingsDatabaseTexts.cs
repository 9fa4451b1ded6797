/*
 * Lists project database strings, each with an English and a German value, and carries the edited
 * values back in a save request.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectDbStringsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public List<ProjectDbStringInListViewModel> Items { get; set; } = [];
}

public sealed class ProjectDbStringInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string ValueEN { get; set; } = string.Empty;
    public string ValueDE { get; set; } = string.Empty;
}

public sealed class ProjectDbStringsSaveRequest
{
    public List<ProjectDbStringSaveItem> Items { get; set; } = [];
}

/// <summary>
/// Save items are identified by Name, not by the Id that the list rows carry.
/// </summary>
public sealed class ProjectDbStringSaveItem
{
    public string Name { get; set; } = string.Empty;
    public string ValueEN { get; set; } = string.Empty;
    public string ValueDE { get; set; } = string.Empty;
}
