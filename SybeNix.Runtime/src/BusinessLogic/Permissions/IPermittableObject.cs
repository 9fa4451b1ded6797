/*
 * Object carrying permissions in a tree. It exposes its own and cumulated effective permissions,
 * its parent and children, and whether it can be stored or entailed. It can also remove all of its
 * permissions at once.
 */
using System;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
    public interface IPermittableObject
    {
        int ID { get; }
        bool IsEmpty { get; }
        string Type { get; }
        string UserReadableType { get; }
        Project Project { get; }
        ObjectPermissionCollection Permissions { get; }
        ObjectPermissionCollection CumulatedEffectivePermissions { get; }
        IPermittableObject ParentPermittableObject { get; }
        IPermittableObject[] ChildPermittableObjects { get; }
        bool CanStore { get; }
        bool AllowEntail { get; }
        void StoreIfEmpty(DBObjectStoreOptions storeOptions = null);
        void DeleteAllPermissions();
    }
}
