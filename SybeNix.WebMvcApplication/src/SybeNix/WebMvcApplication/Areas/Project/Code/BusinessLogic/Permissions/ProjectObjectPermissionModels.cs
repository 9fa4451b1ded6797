/*
 * Two positional records that only carry data: a project object that permissions apply to, and a
 * group with its status.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

public sealed record ProjectObjectPermissionTarget(
    string Kind,
    int Id,
    string Title,
    string Path,
    string TypeCaption,
    bool AllowEntail);

public sealed record ProjectObjectPermissionGroup(
    int Id,
    string Name,
    string Category,
    bool IsActive);
