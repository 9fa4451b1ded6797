/*
 * Holds the dashboard settings page data and the two requests that change it. The index model and
 * the save request share the same ShowDashboard flag and the same five per-area default usage
 * values. The index also carries the selectable usage options as id and text pairs.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectDashboardSettingsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public bool ShowDashboard { get; set; }
    public int DefaultDashboardUsageForProject { get; set; }
    public int DefaultDashboardUsageForTestContainers { get; set; }
    public int DefaultDashboardUsageForTestEnvironments { get; set; }
    public int DefaultDashboardUsageForTestPlans { get; set; }
    public int DefaultDashboardUsageForTestRuns { get; set; }
    public List<ProjectDashboardUsageOptionViewModel> DashboardUsageOptions { get; set; } = [];
}

public sealed class ProjectDashboardUsageOptionViewModel
{
    public int Id { get; set; }
    public string Text { get; set; } = string.Empty;
}

public sealed class ProjectDashboardSettingsSaveRequest
{
    public bool ShowDashboard { get; set; }
    public int DefaultDashboardUsageForProject { get; set; }
    public int DefaultDashboardUsageForTestContainers { get; set; }
    public int DefaultDashboardUsageForTestEnvironments { get; set; }
    public int DefaultDashboardUsageForTestPlans { get; set; }
    public int DefaultDashboardUsageForTestRuns { get; set; }
}

/// <summary>
/// A reset request carries only ShowDashboard and none of the five per-area usage values.
/// </summary>
public sealed class ProjectDashboardSettingsResetRequest
{
    public bool ShowDashboard { get; set; }
}
