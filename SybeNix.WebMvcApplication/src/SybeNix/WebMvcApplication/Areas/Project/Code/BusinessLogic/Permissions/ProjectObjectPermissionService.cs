/*
 * Lets an active user list, inspect and change the group permissions on project objects: test
 * units, test cases, requirement folders, documents and chapters, test containers and test plans.
 * Every public entry point first turns a kind string and an ID into an object the user can both
 * view and edit. When that fails, it returns a status code instead of throwing. Listing and
 * context building only read. Save and Delete validate once, lock the objects involved, validate
 * again under those locks, write, then release the locks in reverse order. A failed write is
 * undone by restoring a snapshot or deleting a half-created permission, and the original exception
 * is rethrown.
 */
using System.Runtime.ExceptionServices;
using System.Text.Json.Serialization;

using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Permissions.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class ProjectObjectPermissionService
{
    /// <summary>
    /// Kind strings accepted from callers. ResolveTarget rejects anything outside this set with
    /// InvalidInput before any lookup, and the ordinal comparer makes "Unit" differ from "unit".
    /// </summary>
    public static readonly IReadOnlySet<string> SupportedKinds = new HashSet<string>(new[]
    {
        "unit", "case", "folder", "document", "chapter", "container", "plan"
    }, StringComparer.Ordinal);
    /// <summary>
    /// Each constant is one member of SupportedKinds and is the key used by every kind switch
    /// below.
    /// </summary>
    public const string TestUnitKind = "unit";
    public const string TestCaseKind = "case";
    public const string RequirementFolderKind = "folder";
    public const string RequirementDocumentKind = "document";
    public const string RequirementChapterKind = "chapter";
    public const string TestContainerKind = "container";
    public const string TestPlanKind = "plan";
    /// <summary>
    /// ValidateSave rejects any bit outside this mask: 3 passes, while 4 gives 4 &amp; ~3 = 4 and
    /// is refused.
    /// </summary>
    private const int AllowedPermissionMask = 0b11; // Read | Modify.

    /// <summary>
    /// An inactive actor is refused before the controller is built; otherwise the answer comes
    /// entirely from PermissionUserActionsController.
    /// </summary>
    public bool CanEdit(Project project, User actor, IPermittableObject target)
    {
        return actor.IsActive && new PermissionUserActionsController(project, actor).CanEditPermissions(target);
    }

    public IReadOnlyList<ProjectObjectPermissionTarget> FindTargets(Project project, User actor, string? query)
    {
        // Returns an empty list when the actor is inactive or user management is off for the
        // project.
        if (!actor.IsActive || project.Settings.IsUserManagementDisabled) return Array.Empty<ProjectObjectPermissionTarget>();
        // A null or blank query becomes empty, which matches every target. Otherwise the trimmed
        // text is matched, ignoring case, against the title, path or type caption.
        var normalized = query?.Trim() ?? string.Empty;
        // EnumerateTargets yields only objects the actor can view and edit. Results are ordered by
        // type caption, then path, then ID, and at most 101 are returned.
        return EnumerateTargets(project, actor)
            .Where(resolution => resolution.IsSuccess && resolution.Target is not null)
            .Select(resolution => ToTarget(resolution.Kind, resolution.Target!))
            .Where(target => normalized.Length == 0 || target.Title.Contains(normalized, StringComparison.CurrentCultureIgnoreCase)
                || target.Path.Contains(normalized, StringComparison.CurrentCultureIgnoreCase)
                || target.TypeCaption.Contains(normalized, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(target => target.TypeCaption, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(target => target.Path, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(target => target.Id)
            .Take(101)
            .ToArray();
    }

    public ProjectObjectPermissionResolution ResolveTarget(Project project, User actor, string kind, int id)
    {
        // Checks run in a fixed order. An inactive actor gets Denied even with a malformed kind or
        // ID, and an object the actor cannot see is reported as TargetNotFound rather than Denied.
        if (!actor.IsActive || project.Settings.IsUserManagementDisabled) return Failed(ProjectObjectPermissionCode.Denied, kind);
        // kind is tested for null before the set lookup; an ID of zero or below is invalid.
        if (id <= 0 || kind is null || !SupportedKinds.Contains(kind)) return Failed(ProjectObjectPermissionCode.InvalidInput, kind);
        var target = ResolveVisibleTarget(project, actor, kind, id);
        if (target is null) return Failed(ProjectObjectPermissionCode.TargetNotFound, kind);
        if (!CanEdit(project, actor, target)) return Failed(ProjectObjectPermissionCode.Denied, kind);
        return new ProjectObjectPermissionResolution(ProjectObjectPermissionCode.Succeeded, kind, target);
    }

    public ProjectObjectPermissionContext? CreateContext(Project project, User actor, string kind, int id)
    {
        // Every failure code collapses to null here, so a caller that needs the reason has to call
        // ResolveTarget itself.
        var resolved = ResolveTarget(project, actor, kind, id);
        if (!resolved.IsSuccess) return null;
        var target = resolved.Target!;
        // Lists both direct and inherited permissions in effect on the target, sorted by group
        // category, group name, then permission ID. A null collection yields no assignments.
        var assignments = (target.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
            .OrderBy(permission => permission.UserGroupUICategoryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(permission => permission.UserGroupName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(permission => permission.ID)
            .Select(permission => ToAssignment(project, resolved.Kind, target, permission))
            .ToArray();
        // Groups that already hold a permission here, directly or inherited, are left out of the
        // selectable list. This matches the DuplicateGroup rule in ValidateSave.
        var assignedGroupIds = assignments.Select(assignment => assignment.GroupId).ToHashSet();
        // Null group names and categories become empty strings.
        var groups = project.UserManager.GetAllUserGroups()
            .Where(group => !DBObjectBase.IsNullOrEmpty(group) && !assignedGroupIds.Contains(group.ID))
            .OrderBy(group => group.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(group => group.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(group => group.ID)
            .Select(group => new ProjectObjectPermissionGroup(group.ID, group.Name ?? string.Empty, group.UICategoryName ?? string.Empty, group.IsActive))
            .ToArray();
        return new ProjectObjectPermissionContext(ToTarget(resolved.Kind, target), assignments, groups);
    }

    /// <summary>
    /// Lazy iterator: each manager is queried only as the caller enumerates. An object is yielded
    /// only when the actor can both view it and edit its permissions. Requirement folders,
    /// documents and chapters are skipped when requirements are disabled.
    /// </summary>
    private IEnumerable<ProjectObjectPermissionResolution> EnumerateTargets(Project project, User actor)
    {
        // Each loop passes the kind that matches the manager's object type, which the casts in
        // CanView depend on.
        foreach (var target in project.TestUnitManager.GetAllTestUnits())
            if (CanView(project, actor, TestUnitKind, target) && CanEdit(project, actor, target))
                yield return new(ProjectObjectPermissionCode.Succeeded, TestUnitKind, target);
        foreach (var target in project.TestCaseManager.GetAllTestCasesDeepFlat())
            if (CanView(project, actor, TestCaseKind, target) && CanEdit(project, actor, target))
                yield return new(ProjectObjectPermissionCode.Succeeded, TestCaseKind, target);
        if (project.Settings.RequirementsEnabled)
        {
            foreach (var target in project.RequirementsManager.GetAllReqFolders())
                if (CanView(project, actor, RequirementFolderKind, target) && CanEdit(project, actor, target))
                    yield return new(ProjectObjectPermissionCode.Succeeded, RequirementFolderKind, target);
            foreach (var target in project.RequirementsManager.GetAllReqDocuments())
                if (CanView(project, actor, RequirementDocumentKind, target) && CanEdit(project, actor, target))
                    yield return new(ProjectObjectPermissionCode.Succeeded, RequirementDocumentKind, target);
            foreach (var target in project.RequirementsManager.GetAllReqChaptersDeepFlat())
                if (CanView(project, actor, RequirementChapterKind, target) && CanEdit(project, actor, target))
                    yield return new(ProjectObjectPermissionCode.Succeeded, RequirementChapterKind, target);
        }
        foreach (var target in project.TestContainerManager.GetAllTestContainersDeepFlat())
            if (CanView(project, actor, TestContainerKind, target) && CanEdit(project, actor, target))
                yield return new(ProjectObjectPermissionCode.Succeeded, TestContainerKind, target);
        foreach (var target in project.TestPlanManager.GetAllTestPlansDeepFlat())
            if (CanView(project, actor, TestPlanKind, target) && CanEdit(project, actor, target))
                yield return new(ProjectObjectPermissionCode.Succeeded, TestPlanKind, target);
    }

    /// <summary>
    /// Looks the object up by kind and returns it only when it exists and the actor can view it.
    /// </summary>
    private static IPermittableObject? ResolveVisibleTarget(Project project, User actor, string kind, int id)
    {
        // The when guards send requirement kinds to the default arm when requirements are
        // disabled. Such IDs then resolve to null and surface as TargetNotFound.
        IPermittableObject? target = kind switch
        {
            TestUnitKind => project.TestUnitManager.GetTestUnitByID(id),
            TestCaseKind => project.TestCaseManager.GetTestCaseByID(id),
            RequirementFolderKind when project.Settings.RequirementsEnabled => project.RequirementsManager.GetFolderByID(id),
            RequirementDocumentKind when project.Settings.RequirementsEnabled => project.RequirementsManager.GetDocumentByID(id),
            RequirementChapterKind when project.Settings.RequirementsEnabled => project.RequirementsManager.GetChapterByID(id),
            TestContainerKind => project.TestContainerManager.GetTestContainerByID(id),
            TestPlanKind => project.TestPlanManager.GetTestPlanByID(id),
            _ => null
        };
        return target is not null && CanView(project, actor, kind, target) ? target : null;
    }

    /// <summary>
    /// Precondition: target must be the concrete type for kind, otherwise the cast throws
    /// InvalidCastException. Unknown kinds are never viewable.
    /// </summary>
    private static bool CanView(Project project, User actor, string kind, IPermittableObject target) => kind switch
    {
        TestUnitKind => new TestUnitTreeController(project, actor).CanViewTestUnit((TestUnit)target),
        TestCaseKind => new TestCaseTreeController(project, actor).CanViewTestCase((TestCase)target),
        RequirementFolderKind => new ReqFolderTreeController(project, actor).CanViewFolder((ReqFolder)target),
        RequirementDocumentKind => new ReqDocumentTreeController(project, actor).CanViewDocument((ReqDocument)target),
        RequirementChapterKind => new ReqChapterTreeController(project, actor).CanViewChapter((ReqChapter)target),
        TestContainerKind => new TestContainerTreeController(project, actor).CanViewTestContainer((TestContainer)target),
        TestPlanKind => new TestPlanTreeController(project, actor).CanViewTestPlan((TestPlan)target),
        _ => false
    };

    /// <summary>
    /// The type caption falls back from the readable type to the raw type, and finally to the kind
    /// string.
    /// </summary>
    private static ProjectObjectPermissionTarget ToTarget(string kind, IPermittableObject target) => new(kind, target.ID, Title(target), Path(target),
        target.UserReadableType ?? target.Type ?? kind, target.AllowEntail);

    private static ProjectObjectPermissionAssignment ToAssignment(Project project, string targetKind, IPermittableObject target, ObjectPermission permission)
    {
        // A direct permission reuses the target and its kind. An inherited one is mapped from its
        // ObjectType to a kind and looked up by ID, so the owning object's title can be shown.
        var direct = IsDirect(target, permission);
        // An unrecognised ObjectType gives an empty kind. ResolveByReference then returns null,
        // and the source title is left empty.
        var kind = direct ? targetKind : KindFromObjectType(permission.ObjectType);
        var referenced = direct ? target : ResolveByReference(project, kind, permission.ObjectID);
        // Modify and Read are read from separate bits: Read | Modify gives both flags true, and
        // the raw value is passed on as well. The inherited flag is the negation of direct.
        return new ProjectObjectPermissionAssignment(permission.ID, permission.UserGroupID, permission.UserGroupName ?? string.Empty,
            permission.UserGroupUICategoryName ?? string.Empty, (int)permission.AllowedPermissions, (permission.AllowedPermissions & AllowedObjectPermissions.Modify) != 0,
            (permission.AllowedPermissions & AllowedObjectPermissions.Read) != 0, permission.Entail, !direct, kind, permission.ObjectID, referenced is null ? string.Empty : Title(referenced));
    }

    /// <summary>
    /// Unlike ResolveVisibleTarget, this lookup ignores the requirements setting and the actor's
    /// view rights. It is used only to label permissions the target already inherits.
    /// </summary>
    private static IPermittableObject? ResolveByReference(Project project, string kind, int id) => kind switch
    {
        TestUnitKind => project.TestUnitManager.GetTestUnitByID(id),
        TestCaseKind => project.TestCaseManager.GetTestCaseByID(id),
        RequirementFolderKind => project.RequirementsManager.GetFolderByID(id),
        RequirementDocumentKind => project.RequirementsManager.GetDocumentByID(id),
        RequirementChapterKind => project.RequirementsManager.GetChapterByID(id),
        TestContainerKind => project.TestContainerManager.GetTestContainerByID(id),
        TestPlanKind => project.TestPlanManager.GetTestPlanByID(id),
        _ => null
    };

    /// <summary>
    /// Maps a stored object type, compared in lowercase, back to a kind. Null or unknown types give
    /// an empty string.
    /// </summary>
    private static string KindFromObjectType(string? objectType) => objectType?.ToLowerInvariant() switch
    {
        "testsuits" => TestUnitKind,
        "testcases" => TestCaseKind,
        "reqfolders" => RequirementFolderKind,
        "reqdocuments" => RequirementDocumentKind,
        "reqchapters" => RequirementChapterKind,
        "testcontainers" => TestContainerKind,
        "testplans" => TestPlanKind,
        _ => string.Empty
    };

    /// <summary>
    /// Prefers TitleIntelligent, then Title, then "#" plus the ID. Objects without a title get
    /// "Type #ID"; when both type names are null, Trim removes the leading space and leaves e.g.
    /// "#7".
    /// </summary>
    private static string Title(IPermittableObject target) => target is ITitle titled
        ? titled.TitleIntelligent ?? titled.Title ?? $"#{target.ID}"
        : $"{target.UserReadableType ?? target.Type} #{target.ID}".Trim();

    /// <summary>
    /// Falls back to the title when the object has no visual path or the path is blank, so every
    /// target has a non-empty, searchable Path.
    /// </summary>
    private static string Path(IPermittableObject target) => target is IVisualPathProvider provider && !string.IsNullOrWhiteSpace(provider.FullVisualPath)
        ? provider.FullVisualPath
        : Title(target);

    /// <summary>
    /// Direct means stored against this exact object: same ID and same type, with the type compared
    /// ignoring case. A matching ID on another type does not count.
    /// </summary>
    private static bool IsDirect(IPermittableObject target, ObjectPermission permission) => permission.ObjectID == target.ID
        && string.Equals(permission.ObjectType, target.Type, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A null kind is stored as an empty string, so results never carry a null kind.
    /// </summary>
    private static ProjectObjectPermissionResolution Failed(ProjectObjectPermissionCode code, string kind) => new(code, kind ?? string.Empty, null);

    /// <summary>
    /// Locks the target, then the permission being edited if any, then the group. On any failure,
    /// the locks taken so far are released before the exception leaves.
    /// </summary>
    private static IReadOnlyList<IDisposable> LockForSave(Project project, User actor, ProjectObjectPermissionValidation validation)
    {
        var locks = new List<IDisposable>();
        try
        {
            // Target is non-null here because Save calls this only after ValidateSave succeeded.
            AddLock(project, actor, (DBObjectBase)validation.Target!, locks);
            if (validation.Permission is not null) AddLock(project, actor, validation.Permission, locks);
            if (validation.Group is not null) AddLock(project, actor, validation.Group, locks);
            return locks;
        }
        catch (Exception exception)
        {
            throw PreserveLockFailure(locks, exception);
        }
    }

    /// <summary>
    /// Same pattern as LockForSave, for the target and the permission. ValidateDelete only succeeds
    /// with both set.
    /// </summary>
    private static IReadOnlyList<IDisposable> LockForDelete(Project project, User actor, ProjectObjectPermissionValidation validation)
    {
        var locks = new List<IDisposable>();
        try
        {
            AddLock(project, actor, (DBObjectBase)validation.Target!, locks);
            AddLock(project, actor, validation.Permission!, locks);
            return locks;
        }
        catch (Exception exception)
        {
            throw PreserveLockFailure(locks, exception);
        }
    }

    private static void AddLock(Project project, User actor, DBObjectBase value, ICollection<IDisposable> locks)
    {
        // The guard is added to the list before CheckCanEdit runs. If that check or the later
        // calls throw, PreserveLockFailure still releases this guard.
        var guard = project.LockManager.Lock(value);
        locks.Add(guard);
        guard.CheckCanEdit(true);
        // Auto-unlock is turned off and the actor's name is recorded on the lock, so release
        // happens only through DisposeLocks.
        guard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);
    }

    /// <summary>
    /// Releases the partial lock set and rethrows the primary exception with its original stack
    /// trace. If the release itself fails, both errors are wrapped in one AggregateException.
    /// </summary>
    private static Exception PreserveLockFailure(IReadOnlyList<IDisposable> locks, Exception primary)
    {
        try { DisposeLocks(locks); }
        catch (Exception cleanup)
        {
            throw new AggregateException("Object-permission locking and its cleanup both failed.", primary, new InvalidOperationException("Could not release the partial lock set.", cleanup));
        }
        ExceptionDispatchInfo.Capture(primary).Throw();
        // Throw does not return, so this line is not reached. The Exception return type lets
        // callers write throw PreserveLockFailure(...).
        return new InvalidOperationException("Unreachable object-permission lock failure path.");
    }

    private static void DisposeLocks(IReadOnlyList<IDisposable> locks)
    {
        // Locks are released in reverse order of acquisition: group and permission before the
        // target.
        foreach (var guard in locks.Reverse())
        {
            // Auto-unlock on dispose is off for these guards, so each lock is released explicitly.
            (guard as LockGuard)?.Unlock();
            guard.Dispose();
        }
    }

    public ProjectObjectPermissionValidation ValidateSave(Project project, User actor, string kind, int targetId, int permissionId,
        int userGroupId, int allowedPermissions, bool entail)
    {
        // Failures in target resolution keep their own code. Later failures carry whatever objects
        // were found up to that point.
        var resolved = ResolveTarget(project, actor, kind, targetId);
        if (!resolved.IsSuccess) return Validation(resolved.Code, resolved.Kind);
        // Rejects negative IDs, a zero group, bits outside Read|Modify, and entail on a target
        // whose AllowEntail is false. permissionId 0 means create a new permission.
        if (permissionId < 0 || userGroupId <= 0 || allowedPermissions < 0 || (allowedPermissions & ~AllowedPermissionMask) != 0
            || (entail && !resolved.Target!.AllowEntail))
            return Validation(ProjectObjectPermissionCode.InvalidInput, resolved.Kind, resolved.Target);
        ObjectPermission? permission = null;
        UserGroup group;
        bool inherited = false;
        // An existing permission must apply to the target, directly or through an ancestor, and
        // its group must equal userGroupId. Its group cannot be changed through this path.
        if (permissionId > 0)
        {
            permission = project.ObjectPermissionManager.GetObjectPermissionByID(permissionId);
            if (DBObjectBase.IsNullOrEmpty(permission)) return Validation(ProjectObjectPermissionCode.PermissionNotFound, resolved.Kind, resolved.Target);
            if (!CanUsePermissionForTarget(resolved.Target!, permission)) return Validation(ProjectObjectPermissionCode.PermissionTargetMismatch, resolved.Kind, resolved.Target);
            group = permission.UserGroup;
            if (DBObjectBase.IsNullOrEmpty(group)) return Validation(ProjectObjectPermissionCode.GroupNotFound, resolved.Kind, resolved.Target, permission);
            if (group.ID != userGroupId) return Validation(ProjectObjectPermissionCode.InvalidInput, resolved.Kind, resolved.Target, permission, group);
            // Editing a permission that belongs to an ancestor sets the inherited flag. Save then
            // creates a direct one on the target and leaves the ancestor's permission untouched.
            inherited = !IsDirect(resolved.Target!, permission);
        }
        else
        {
            group = project.UserManager.GetUserGroupByID(userGroupId);
            if (DBObjectBase.IsNullOrEmpty(group)) return Validation(ProjectObjectPermissionCode.GroupNotFound, resolved.Kind, resolved.Target);
        }
        // A group may hold only one effective permission on a target. The permission being edited
        // is excluded by ID. For a new permission, permission?.ID is null, so any entry for the
        // group counts as a duplicate.
        var duplicate = (resolved.Target!.CumulatedEffectivePermissions ?? new ObjectPermissionCollection())
            .Any(candidate => candidate.ID != permission?.ID && candidate.UserGroupID == group.ID);
        if (duplicate) return Validation(ProjectObjectPermissionCode.DuplicateGroup, resolved.Kind, resolved.Target, permission, group);
        return new ProjectObjectPermissionValidation(ProjectObjectPermissionCode.Succeeded, resolved.Kind, resolved.Target, permission, group,
            (AllowedObjectPermissions)allowedPermissions, entail, inherited);
    }

    /// <summary>
    /// Only permissions stored directly on the target can be deleted. Inherited ones are reported
    /// with their data and the inherited flag set.
    /// </summary>
    public ProjectObjectPermissionValidation ValidateDelete(Project project, User actor, string kind, int targetId, int permissionId)
    {
        var resolved = ResolveTarget(project, actor, kind, targetId);
        if (!resolved.IsSuccess) return Validation(resolved.Code, resolved.Kind);
        if (permissionId <= 0) return Validation(ProjectObjectPermissionCode.InvalidInput, resolved.Kind, resolved.Target);
        var permission = project.ObjectPermissionManager.GetObjectPermissionByID(permissionId);
        if (DBObjectBase.IsNullOrEmpty(permission)) return Validation(ProjectObjectPermissionCode.PermissionNotFound, resolved.Kind, resolved.Target);
        if (!CanUsePermissionForTarget(resolved.Target!, permission)) return Validation(ProjectObjectPermissionCode.PermissionTargetMismatch, resolved.Kind, resolved.Target);
        if (!IsDirect(resolved.Target!, permission)) return Validation(ProjectObjectPermissionCode.InheritedDeleteNotAllowed, resolved.Kind, resolved.Target, permission,
            permission.UserGroup, permission.AllowedPermissions, permission.Entail, true);
        // This check comes after the inheritance check, so an inherited permission with a missing
        // group still reports InheritedDeleteNotAllowed.
        if (DBObjectBase.IsNullOrEmpty(permission.UserGroup)) return Validation(ProjectObjectPermissionCode.GroupNotFound, resolved.Kind, resolved.Target, permission);
        return new ProjectObjectPermissionValidation(ProjectObjectPermissionCode.Succeeded, resolved.Kind, resolved.Target, permission, permission.UserGroup,
            permission.AllowedPermissions, permission.Entail, false);
    }

    public ProjectObjectPermissionMutationResult Save(Project project, User actor, string kind, int targetId, int permissionId,
        int userGroupId, int allowedPermissions, bool entail)
    {
        // The first pass returns early on bad input without taking any lock. The second pass runs
        // under the locks, so its decision rests on the locked state. The finally block releases
        // the locks on every path.
        var first = ValidateSave(project, actor, kind, targetId, permissionId, userGroupId, allowedPermissions, entail);
        if (!first.IsSuccess) return Result(first);
        var locks = LockForSave(project, actor, first);
        try
        {
            var validation = ValidateSave(project, actor, kind, targetId, permissionId, userGroupId, allowedPermissions, entail);
            if (!validation.IsSuccess) return Result(validation);
            // A new permission, or an edit of an inherited one, becomes a fresh direct permission
            // on the target.
            if (validation.Permission is null || validation.IsInherited) return CreateDirectPermission(project, validation);
            var permission = validation.Permission;
            // A non-None DeniedPermissions counts as a change, because Apply always clears it.
            // Identical values return success with the changed flag false and nothing stored.
            var changed = permission.AllowedPermissions != validation.AllowedPermissions || permission.DeniedPermissions != AllowedObjectPermissions.None
                || permission.Entail != validation.Entail;
            if (!changed) return new ProjectObjectPermissionMutationResult(ProjectObjectPermissionCode.Succeeded, validation.Kind, validation.Target, permission, false, false);
            // The captured values let Restore write the old state back if Apply or Store fails.
            var snapshot = Snapshot(permission);
            try
            {
                Apply(permission, validation, false);
                permission.Store();
                return new ProjectObjectPermissionMutationResult(ProjectObjectPermissionCode.Succeeded, validation.Kind, validation.Target, permission, true, false);
            }
            catch (Exception exception)
            {
                // Restore always ends by throwing, either the original exception or an
                // AggregateException.
                Restore(permission, snapshot, exception);
                throw;
            }
        }
        finally
        {
            DisposeLocks(locks);
        }
    }

    public ProjectObjectPermissionMutationResult Delete(Project project, User actor, string kind, int targetId, int permissionId)
    {
        // Mirrors Save: validate, lock the target and permission, revalidate, delete, then release
        // the locks in finally.
        var first = ValidateDelete(project, actor, kind, targetId, permissionId);
        if (!first.IsSuccess) return Result(first);
        var locks = LockForDelete(project, actor, first);
        try
        {
            var validation = ValidateDelete(project, actor, kind, targetId, permissionId);
            if (!validation.IsSuccess) return Result(validation);
            validation.Permission!.Delete();
            return new ProjectObjectPermissionMutationResult(ProjectObjectPermissionCode.Succeeded, validation.Kind, validation.Target, validation.Permission, true, false);
        }
        finally
        {
            DisposeLocks(locks);
        }
    }

    private static ProjectObjectPermissionMutationResult CreateDirectPermission(Project project, ProjectObjectPermissionValidation validation)
    {
        // Apply sets the object and group on the new permission, and validation.IsInherited is
        // passed on in the result.
        var permission = project.ObjectPermissionManager.CreateNewObjectPermission();
        try
        {
            Apply(permission, validation, true);
            permission.Store();
            return new ProjectObjectPermissionMutationResult(ProjectObjectPermissionCode.Succeeded, validation.Kind, validation.Target, permission, true, validation.IsInherited);
        }
        catch (Exception exception)
        {
            // Deletes the partly stored permission if it received an ID, after which the original
            // exception is rethrown.
            CleanupFailedCreate(permission, exception);
            throw;
        }
    }

    public static bool CanUsePermissionForTarget(IPermittableObject target, ObjectPermission permission)
    {
        var scopeMatches = false;
        // Walks the ParentPermittableObject chain upward from the target, so a permission stored
        // on the target or on any ancestor is in scope.
        for (IPermittableObject? current = target; current is not null; current = current.ParentPermittableObject)
        {
            if (permission.ObjectID == current.ID && string.Equals(permission.ObjectType, current.Type, StringComparison.OrdinalIgnoreCase))
            { scopeMatches = true; break; }
        }
        if (!scopeMatches) return false;
        if (IsDirect(target, permission)) return true;
        // An in-scope permission that is not direct must also appear among the target's effective
        // permissions, matched by ID, object ID and type. A null collection means no match, so an
        // ancestor permission that does not reach this target is rejected.
        return (target.CumulatedEffectivePermissions ?? new ObjectPermissionCollection()).Any(candidate =>
            candidate.ID == permission.ID && candidate.ObjectID == permission.ObjectID
            && string.Equals(candidate.ObjectType, permission.ObjectType, StringComparison.OrdinalIgnoreCase));
    }

    private static void Apply(ObjectPermission permission, ProjectObjectPermissionValidation validation, bool setTargetAndGroup)
    {
        // Only new permissions get their object and group set; edits keep both. Denied bits are
        // always cleared, so a saved permission only grants.
        if (setTargetAndGroup)
        {
            permission.Object = validation.Target;
            permission.UserGroup = validation.Group;
        }
        permission.AllowedPermissions = validation.AllowedPermissions;
        permission.DeniedPermissions = AllowedObjectPermissions.None;
        permission.Entail = validation.Entail;
    }

    /// <summary>
    /// Captures every field that Restore writes back; a null ObjectType is kept as an empty string.
    /// </summary>
    private static ProjectObjectPermissionSnapshot Snapshot(ObjectPermission permission) => new(permission.ObjectID, permission.ObjectType ?? string.Empty,
        permission.UserGroupID, permission.AllowedPermissions, permission.DeniedPermissions, permission.Entail);

    private static void Restore(ObjectPermission permission, ProjectObjectPermissionSnapshot snapshot, Exception primary)
    {
        // Writes all captured fields back and stores again. On success, the primary exception is
        // rethrown with its original trace.
        try
        {
            permission.ObjectID = snapshot.ObjectId;
            permission.ObjectType = snapshot.ObjectType;
            permission.UserGroupID = snapshot.GroupId;
            permission.AllowedPermissions = snapshot.AllowedPermissions;
            permission.DeniedPermissions = snapshot.DeniedPermissions;
            permission.Entail = snapshot.Entail;
            permission.Store();
        }
        catch (Exception restore)
        {
            throw new AggregateException("The object-permission update and its compensation both failed.", primary, new InvalidOperationException("Could not restore the object permission.", restore));
        }
        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    private static void CleanupFailedCreate(ObjectPermission permission, Exception primary)
    {
        // A permission without a positive ID, or one marked empty, was not stored. There is
        // nothing to delete, and the caller rethrows the primary exception.
        if (permission.ID <= 0 || permission.IsEmpty) return;
        try { permission.Delete(); }
        catch (Exception cleanup)
        {
            throw new AggregateException("The object-permission create and its compensation both failed.", primary, new InvalidOperationException("Could not remove the partial object permission.", cleanup));
        }
    }

    /// <summary>
    /// Builds a validation result; omitted values default to no objects, None permissions and false
    /// flags.
    /// </summary>
    private static ProjectObjectPermissionValidation Validation(ProjectObjectPermissionCode code, string kind, IPermittableObject? target = null,
        ObjectPermission? permission = null, UserGroup? group = null, AllowedObjectPermissions allowedPermissions = AllowedObjectPermissions.None,
        bool entail = false, bool inherited = false) => new(code, kind, target, permission, group, allowedPermissions, entail, inherited);

    /// <summary>
    /// Carries over the code and objects of a failed validation, with both mutation flags false
    /// since nothing was written.
    /// </summary>
    private static ProjectObjectPermissionMutationResult Result(ProjectObjectPermissionValidation validation) => new(validation.Code, validation.Kind, validation.Target, validation.Permission, false, false);
}
