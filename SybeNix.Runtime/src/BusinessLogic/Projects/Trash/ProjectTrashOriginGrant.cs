/*
 * One group's allowed object permissions, as captured into a trash origin.
 */
using SybeNix.Runtime.Code.BusinessLogic.Permissions;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;

internal sealed record ProjectTrashOriginGrant(
    int GroupId,
    AllowedObjectPermissions Permission);
