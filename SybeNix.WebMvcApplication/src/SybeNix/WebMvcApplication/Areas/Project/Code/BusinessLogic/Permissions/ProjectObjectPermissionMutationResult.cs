/*
 * Immutable outcome of a permission change on a project object, giving the target, the resulting
 * permission and flags for what changed.
 */
using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

public sealed record ProjectObjectPermissionMutationResult(
  ProjectObjectPermissionCode Code,
  string Kind,
  IPermittableObject Target,
  ObjectPermission Permission,
  bool Changed,
  bool CreatedOverride)
{
  /// <summary>
  /// Only the Succeeded code counts as success, whatever Changed says.
  /// </summary>
  public bool IsSuccess => Code == ProjectObjectPermissionCode.Succeeded;
}
