/*
 * Stores a per-project web experience profile as text in the project's dynamic settings, and
 * decides from a user's roles whether focused mode applies. Get reads the stored text and passes
 * it to Parse, which falls back to Full for anything unrecognised. Set writes only defined enum
 * values through ToString, so Get can read them back. The project-and-user overload of
 * IsFocusedFor reads the profile and hands a role-membership callback to the pure overload.
 */
using System.ComponentModel.DataAnnotations;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;

/// <summary>
/// Project-owned presentation hint for focused execution work.
/// </summary>
public static class ProjectWebExperienceProfileSettings
{
    /// <summary>
    /// Get and Set share this key.
    /// </summary>
    public const string SettingKey = "WebClientExperienceProfile";

    /// <summary>
    /// Holding any one of these roles turns focused mode off for a user.
    /// </summary>
    private static readonly UserRole[] ManagementRoles =
    [
        UserRole.Requirement_Author,
        UserRole.Project_Manager,
        UserRole.Test_Designer,
        UserRole.Requirement_Reviewer
    ];

    public static ProjectWebExperienceProfile Get(Runtime.Code.BusinessLogic.Projects.Project project)
    {
        ArgumentNullException.ThrowIfNull(project);
        return Parse(ConvertHelper.ToString(project.Settings.DynamicSettings[SettingKey]));
    }

    public static void Set(
        Runtime.Code.BusinessLogic.Projects.Project project,
        ProjectWebExperienceProfile profile)
    {
        ArgumentNullException.ThrowIfNull(project);
        // Enum.IsDefined rejects casts such as (ProjectWebExperienceProfile)99, so nothing is
        // stored that Parse would later discard.
        if (!Enum.IsDefined(profile))
        {
            throw new ArgumentOutOfRangeException(nameof(profile));
        }

        project.Settings.DynamicSettings[SettingKey] = profile.ToString();
    }

    public static ProjectWebExperienceProfile Parse(string? value)
    {
        // Enum.TryParse also accepts numeric text such as "99", so IsDefined is needed; null,
        // empty or unknown text gives Full.
        return Enum.TryParse<ProjectWebExperienceProfile>(
            value,
            ignoreCase: true,
            out ProjectWebExperienceProfile profile)
            && Enum.IsDefined(profile)
                ? profile
                : ProjectWebExperienceProfile.Full;
    }

    public static bool TryParse(string? value, out ProjectWebExperienceProfile profile)
    {
        // Unlike Parse, this reports failure instead of falling back, so callers must check the
        // result before using profile.
        return Enum.TryParse(value, ignoreCase: true, out profile)
            && Enum.IsDefined(profile);
    }

    public static bool StartsOnMyTests(IEnumerable<UserRole> roles)
    {
        // None is ignored and duplicates collapse, so [Tester, None, Tester] gives true, [Tester,
        // Project_Manager] gives false, and an empty sequence gives false.
        UserRole[] distinctRoles = roles.Where(role => role != UserRole.None).Distinct().ToArray();
        return distinctRoles.Length == 1 && distinctRoles[0] is UserRole.Tester;
    }

    /// <summary>
    /// Focused mode applies only to users without any management role
    /// when the project uses the test-execution-focused profile.
    /// </summary>
    public static bool IsFocusedFor(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user)
    {
        ArgumentNullException.ThrowIfNull(project);
        ArgumentNullException.ThrowIfNull(user);
        return IsFocusedFor(Get(project), role => user.HasRole(role));
    }

    /// <summary>
    /// Pure role rule; the caller supplies role membership.
    /// </summary>
    public static bool IsFocusedFor(
        ProjectWebExperienceProfile profile,
        Func<UserRole, bool> userHasRole)
    {
        ArgumentNullException.ThrowIfNull(userHasRole);
        return profile == ProjectWebExperienceProfile.TestExecutionFocused
            && !ManagementRoles.Any(userHasRole);
    }
}
