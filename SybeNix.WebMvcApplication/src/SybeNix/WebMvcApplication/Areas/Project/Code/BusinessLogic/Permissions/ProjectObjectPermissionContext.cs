using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

/// <summary>
/// Contains data used to render and submit project permission settings.
/// </summary>
/// <param name="Target">Permission target.</param>
/// <param name="Assignments">Editable permission assignments.</param>
/// <param name="AvailableGroups">User groups available for assignment.</param>
public sealed record ProjectObjectPermissionContext(
    ProjectObjectPermissionTarget Target,
    IReadOnlyList<ProjectObjectPermissionAssignment> Assignments,
    IReadOnlyList<ProjectObjectPermissionGroup> AvailableGroups);
