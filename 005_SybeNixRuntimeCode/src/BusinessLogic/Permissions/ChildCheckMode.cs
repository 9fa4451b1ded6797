namespace SybeNix.Runtime.Code.BusinessLogic.Permissions
{
    public enum ChildCheckMode
    {
        Deep,
        Shallow,

        // Shallow also checks the child objects; Deep grants nothing through them.
        IncludeChildren = Shallow,
        RestrictionsCauseNoAccess = Deep,
        ChildSameOrHigher = Shallow,
        Check = Shallow,
        CheckChildObjectsIfChildPermissionIsSet = Shallow,
        CheckChildren = Deep,
        DontCheckChildObjects = Shallow,
        OwningChildren = Shallow,
        SelfOnly = Deep,
        Current = Deep,
        CheckOnlyDisallowedPermissions = Deep
    }
}
