/*
 * Defines the request and response shapes for bug tracker connection checks, project lookups and
 * advanced-setting value lookups. Requests carry either connection details or the current advanced
 * settings. Responses pair an IsSuccess flag and an optional Message with a result list. Every
 * list here starts empty rather than null, so callers can enumerate it when nothing was bound or
 * found.
 */
using System.Collections.Generic;
using BugTrackerApi.Common;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectBugTrackerAdvancedSettingsListValuesRequest
{
    public int BugTrackerProjectId { get; set; }
    public string SettingKey { get; set; }
    public List<ProjectBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = [];
}

public sealed class ProjectBugTrackerProjectsRequest
{
    public List<ProjectBugTrackerAdvancedSettingViewModel> AdvancedSettings { get; set; } = [];
}

public sealed class ProjectBugTrackerConnectionRequest
{
    public BugTrackerType BugtrackerType { get; set; }
    public string? BugTrackerWebServiceUrl { get; set; }
    public string? BugTrackerUserName { get; set; }
    public string? BugTrackerPassword { get; set; }
    /// <summary>
    /// The password and the security token each come with their own separate bool flag in this
    /// request.
    /// </summary>
    public bool ChangeBugTrackerPassword { get; set; }
    public string? BugTrackerSecurityToken { get; set; }
    public bool ChangeBugTrackerSecurityToken { get; set; }
}

public sealed class ProjectBugTrackerProjectViewModel
{
    public int ProjectId { get; set; }
    public string ProjectName { get; set; } = string.Empty;
}

public sealed class ProjectBugTrackerProjectsResponse
{
    public bool IsSuccess { get; set; }
    public string? Message { get; set; }
    public List<ProjectBugTrackerProjectViewModel> Projects { get; set; } = [];
}

public sealed class ProjectBugTrackerAdvancedSettingsListValuesResponse
{
    public bool IsSuccess { get; set; }
    public string? Message { get; set; }
    public List<ProjectBugTrackerAdvancedSettingsListValueViewModel> Values { get; set; } = [];
}
