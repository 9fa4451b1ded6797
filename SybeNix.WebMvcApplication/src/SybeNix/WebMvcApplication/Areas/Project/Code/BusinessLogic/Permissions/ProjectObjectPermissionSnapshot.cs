/*
 * Immutable, value-compared record of one group's allowed and denied permissions on one object,
 * with an Entail flag.
 */
using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

internal sealed record ProjectObjectPermissionSnapshot(
  int ObjectId,
  string ObjectType,
  int GroupId,
  AllowedObjectPermissions AllowedPermissions,
  AllowedObjectPermissions DeniedPermissions,
  bool Entail);
