/*
 * Clears permissions across a tree of permittable objects by walking ChildPermittableObjects
 * depth-first.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions;

/// <summary>
/// Controller for handling ACLs.
/// </summary>
public class PermittableObjectController : BusinessLogicControllerBase
{
    public PermittableObjectController(Project project) : base(project)
    {
    }

    /// <summary>
    /// With onlyOnChildren true, the element keeps its own permissions. Every recursive call passes
    /// false, so all descendants at every depth are cleared. A null element or a null child array
    /// ends that branch.
    /// </summary>
    public void DeleteAllPermissionsRecursive(IPermittableObject element, bool onlyOnChildren)
    {
        if (element != null)
        {
            if (!onlyOnChildren)
            {
                element.DeleteAllPermissions();
            }

            IPermittableObject[] items = element.ChildPermittableObjects;
            if (items != null)
            {
                foreach (IPermittableObject item in items)
                {
                    DeleteAllPermissionsRecursive(item, false);
                }
            }
        }
    }
}
