namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

using UserManagementRecords = SybeNix.Runtime.Code.BusinessLogic.UserManagement;

/// <summary>
/// 4つの列のスナップショット。
/// </summary>
internal sealed record ProjectUserGroupSnapshot(
    string Name,
    string Category,
    UserManagementRecords.UserRole Role,
    bool IsActive);
