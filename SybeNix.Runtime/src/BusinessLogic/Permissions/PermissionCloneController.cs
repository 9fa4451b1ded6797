/*
 * Copies the permissions of one permittable object onto a database object, possibly in another
 * project.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions;

/// <summary>
/// Controls permission cloning.
/// </summary>
public class PermissionCloneController
{
    public static void CopyPermissionsFrom(DBObjectBase dbObjectBase, Project destinationProject, IPermittableObject source)
    {
        // Save first if no ID!
        dbObjectBase.StoreIfEmpty(asynchronousMode: null);

        // The copy runs through the source project's ObjectPermissionManager, targeting the
        // destination project and the stored object.
        source.Project.ObjectPermissionManager.CopyPermissionsFromTo(destinationProject, source, dbObjectBase);
    }
}
