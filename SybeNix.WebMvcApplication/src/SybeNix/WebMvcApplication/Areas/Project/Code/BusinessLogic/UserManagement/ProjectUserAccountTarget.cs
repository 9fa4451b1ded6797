namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

/// <summary>
/// User account details for a project user-management target.
/// </summary>
public sealed record ProjectUserAccountTarget(
    int Id,
    string Name,
    string SamName,
    string Email,
    string Category,
    bool IsActive,
    bool AllowImplicitWindowsUserLogin,
    int GroupCount,
    bool IsCurrentUser);
