/*
 * Data carriers for a project's access settings: the index model holds what the page shows, with
 * auto-login user choices as value/text pairs, and the save request carries the edited flags and
 * user name back.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed record LocalFactorPolicyViewModel(
    bool RequiresFactor,
    ProjectLocalPasswordRules PasswordRules );

public sealed class ProjectAccessSettingsIndexViewModel {
    public bool CanManageProjectSettings { get; set; }
    public bool IsUserManagementDisabled { get; set; }
    public bool IsSingleUserMode { get; set; }
    public string AutoLoginUserName { get; set; } = string.Empty;
    public List<ProjectAccessAutoLoginUserOptionViewModel> AutoLoginUserOptions { get; set; } = new();
}

public sealed class ProjectAccessAutoLoginUserOptionViewModel {
    public string Value { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
}

public sealed class ProjectAccessSettingsSaveRequest {
    public bool IsUserManagementDisabled { get; set; }
    /// <summary>
    /// Nullable, unlike the index model's empty-string default, so the save path can receive no
    /// user name at all.
    /// </summary>
    public string? AutoLoginUserName { get; set; }
    public bool IsSingleUserMode { get; set; }
}
