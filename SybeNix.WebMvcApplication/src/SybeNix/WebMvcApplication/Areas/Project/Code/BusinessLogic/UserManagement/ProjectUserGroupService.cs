/*
 * Lets a user who may manage a project's users search its user groups, view members and
 * non-members, and create, edit, delete or change the membership of groups. Each operation first
 * builds a ProjectUserGroupValidation through ResolveGroup, ValidateSave or ValidateMembers, which
 * report failures as a code rather than by throwing. Mutating methods validate once, lock the
 * group through the project's LockManager, validate again under the lock and only then write.
 * Failed writes are undone by Restore or CompensateMembers. Groups that come from LDAP or an
 * import configuration can be listed but are rejected as read-only.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

/// <summary>
/// Holds no instance state, so one instance can serve any number of projects and callers.
/// </summary>
public sealed class ProjectUserGroupService
{
    /// <summary>
    /// Applies to the name after NormalizeText, not to the raw input.
    /// </summary>
    public const int MaximumNameLength = 250;
    public const int MaximumCategoryLength = 250;

    /// <summary>
    /// An inactive user is refused before ProjectUserActionsController is consulted, even if their
    /// rights would otherwise allow editing.
    /// </summary>
    public bool CanManage(Project project, User user)
    {
        return user.IsActive && new ProjectUserActionsController(project, user).CanEditUserManagement();
    }

    /// <summary>
    /// Returns an empty list rather than an error when the user may not manage the project. A null
    /// or blank query matches every non-external group. Otherwise the trimmed query must appear,
    /// ignoring case, in the name, the category or the role name, so " adm " matches a group named
    /// "Admins".
    /// </summary>
    public IReadOnlyList<ProjectUserGroupTarget> FindTargets(Project project, User user, string query)
    {
        if (!CanManage(project, user))
        {
            return [];
        }

        var normalizedQuery = query?.Trim() ?? string.Empty;
        // The final ThenBy on ID keeps the order stable when two groups share a category and name.
        // Take(100) caps the result after sorting, so the cap keeps the first 100 in that order.
        return project.UserManager.GetAllUserGroups().Where(group => !DBObjectBase.IsNullOrEmpty(group) && !IsExternallyManaged(group))
            .Where(group => normalizedQuery.Length == 0
                || (group.Name ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || (group.UICategoryName ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase)
                || group.RoleName.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(group => group.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(group => group.Name, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(group => group.ID).Take(100).Select(ToTarget).ToArray();
    }

    /// <summary>
    /// Returns null whenever ResolveGroup fails, whether the user is denied, the group is missing
    /// or it is externally managed. Every non-empty project user is listed, flagged as a member by
    /// looking up its ID in the group's user set, and marked when it is the acting user.
    /// </summary>
    public ProjectUserGroupContext CreateContext(Project project, User user, int groupId)
    {
        var validation = ResolveGroup(project, user, groupId);
        if (!validation.IsSuccess)
        {
            return null;
        }

        var group = validation.Group;
        var memberIds = group.Users.Select(member => member.ID).ToHashSet();
        var members = project.UserManager.GetAllUsers().Where(candidate => !DBObjectBase.IsNullOrEmpty(candidate))
            .OrderBy(candidate => candidate.NameIntelli, StringComparer.CurrentCultureIgnoreCase).ThenBy(candidate => candidate.ID)
            .Select(candidate => new ProjectUserGroupMember(candidate.ID, candidate.NameIntelli, candidate.IsActive, memberIds.Contains(candidate.ID), candidate.ID == user.ID)).ToArray();
        // Both lists are filtered from the same sorted array, so each keeps the name-then-ID
        // order.
        return new ProjectUserGroupContext(
            ToTarget(group),
            [.. members.Where(candidate => candidate.IsMember)],
            [.. members.Where(candidate => !candidate.IsMember)]);
    }

    /// <summary>
    /// Checks run in this order: permission, then existence, then external management. Only the
    /// external-group failure carries the group, so callers can still show it.
    /// </summary>
    public ProjectUserGroupValidation ResolveGroup(Project project, User user, int groupId)
    {
        if (!CanManage(project, user))
        {
            return Failed(ProjectUserGroupCode.Denied);
        }

        var group = project.UserManager.GetUserGroupByID(groupId);
        if (DBObjectBase.IsNullOrEmpty(group))
        {
            return Failed(ProjectUserGroupCode.GroupNotFound);
        }

        return IsExternallyManaged(group) ? Failed(ProjectUserGroupCode.ExternalGroupReadOnly, group) : Succeeded(group);
    }

    /// <summary>
    /// A groupId of 0 means a new group is being created. A positive ID must resolve to an editable
    /// group. A negative ID is invalid input.
    /// </summary>
    public ProjectUserGroupValidation ValidateSave(Project project, User user, int groupId, string name, string category, string role, bool isActive)
    {
        if (!CanManage(project, user))
        {
            return Failed(ProjectUserGroupCode.Denied);
        }

        if (groupId < 0)
        {
            return Failed(ProjectUserGroupCode.InvalidInput);
        }

        var normalizedName = ProjectUserBasicsHelper.NormalizeText(name);
        var normalizedCategory = ProjectUserBasicsHelper.NormalizeText(category);
        // The name is required and limited to 1 to 250 characters after normalization, while the
        // category may be empty. The role must match an enum name with exact case. IsDefined also
        // rejects numeric strings such as "999", which TryParse accepts but which name no defined
        // role.
        if (normalizedName.Length == 0 || normalizedName.Length > MaximumNameLength || normalizedCategory.Length > MaximumCategoryLength
            || !Enum.TryParse(role, false, out UserRole parsedRole) || !Enum.IsDefined(parsedRole))
        {
            return Failed(ProjectUserGroupCode.InvalidInput);
        }

        UserGroup group = null;
        if (groupId > 0)
        {
            var validation = ResolveGroup(project, user, groupId);
            if (!validation.IsSuccess)
            {
                return validation;
            }

            group = validation.Group;
        }

        // A null Group here tells Save to create a new group. The normalized name, category,
        // parsed role and active flag are carried forward for Apply.
        return new ProjectUserGroupValidation(ProjectUserGroupCode.Succeeded, group, [], [], normalizedName, normalizedCategory, parsedRole, isActive);
    }

    /// <summary>
    /// Needs a non-empty list of distinct positive IDs. A duplicate such as [4, 4] fails as invalid
    /// input instead of being collapsed.
    /// </summary>
    public ProjectUserGroupValidation ValidateMembers(Project project, User actor, int groupId, IEnumerable<int> userIds, bool remove)
    {
        var group = ResolveGroup(project, actor, groupId);
        if (!group.IsSuccess)
        {
            return group;
        }

        var requestedIds = userIds?.ToArray() ?? [];
        if (requestedIds.Length == 0 || requestedIds.Any(id => id <= 0) || requestedIds.Distinct().Count() != requestedIds.Length)
        {
            return Failed(ProjectUserGroupCode.InvalidInput, group.Group);
        }

        // Sorting by ID makes the order of the user lookups, and so of ChangedUsers, deterministic
        // whatever order the caller sent.
        var identifiers = requestedIds.OrderBy(id => id).ToArray();
        var users = identifiers.Select(project.UserManager.GetUserByID).ToArray();
        if (users.Any(DBObjectBase.IsNullOrEmpty))
        {
            return Failed(ProjectUserGroupCode.UserNotFound, group.Group);
        }

        // The acting user may add themselves but cannot remove themselves from a group.
        if (remove && users.Any(candidate => candidate.ID == actor.ID))
        {
            return Failed(ProjectUserGroupCode.CurrentUserProtected, group.Group);
        }

        var memberIds = group.Group.Users.Select(member => member.ID).ToHashSet();
        // When removing, only current members count as changed; when adding, only non-members do.
        // For example, with members {3, 5}, adding [2, 3] gives changed [2], and removing [2, 3]
        // gives changed [3].
        var changed = users.Where(candidate => remove == memberIds.Contains(candidate.ID)).ToArray();
        return new ProjectUserGroupValidation(ProjectUserGroupCode.Succeeded, group.Group, users, changed, string.Empty, string.Empty, (UserRole)0, true);
    }

    private static ProjectUserGroupTarget ToTarget(UserGroup group)
        => new(group.ID, group.Name ?? string.Empty, group.UICategoryName ?? string.Empty, group.Role.ToString(), group.RoleName, group.IsActive, group.Users.Count);

    /// <summary>
    /// A group counts as external when it is an LDAP group or when any import configuration ID
    /// other than Guid.Empty is set.
    /// </summary>
    private static bool IsExternallyManaged(UserGroup group)
        => group.IsLdapGroup || group.ImportConfigurationID != Guid.Empty;

    private static ProjectUserGroupValidation Succeeded(UserGroup group)
        => new(ProjectUserGroupCode.Succeeded, group, [], [], group.Name ?? string.Empty, group.UICategoryName ?? string.Empty, group.Role, group.IsActive);

    /// <summary>
    /// Failures carry empty text, role value 0 and isActive false, so only Code and Group mean
    /// anything on a failure.
    /// </summary>
    private static ProjectUserGroupValidation Failed(ProjectUserGroupCode code, UserGroup group = null)
        => new(code, group, [], [], string.Empty, string.Empty, (UserRole)0, false);

    /// <summary>
    /// A new group is filled and stored without a lock. An existing group is locked, revalidated
    /// and written only when a field actually differs.
    /// </summary>
    public ProjectUserGroupMutationResult Save(Project project, User actor, int groupId, string name, string category, string role, bool isActive)
    {
        var validation = ValidateSave(project, actor, groupId, name, category, role, isActive);
        if (!validation.IsSuccess)
        {
            return Result(validation);
        }

        if (validation.Group is null)
        {
            var created = project.UserManager.CreateNewUserGroup();
            Apply(created, validation);
            created.Store(null);
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, created, [], true);
        }

        // The lock is taken on the group from the first validation. The second validation then
        // runs under it, so a group that was deleted, made external or had its rights changed in
        // the meantime is rejected before any write.
        using var guard = project.LockManager.Lock(validation.Group);
        guard.CheckCanEdit(true);
        guard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);
        var current = ValidateSave(project, actor, groupId, name, category, role, isActive);
        if (!current.IsSuccess)
        {
            return Result(current);
        }

        var group = current.Group;
        // If nothing differs, the result reports success with the changed flag false and Store is
        // not called.
        var changed = group.Name != current.Name || group.UICategoryName != current.Category || group.Role != current.Role || group.IsActive != current.IsActive;
        if (!changed)
        {
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, group, [], false);
        }

        // The snapshot is taken before Apply so Restore can write back the exact prior values if
        // storing fails.
        var snapshot = new ProjectUserGroupSnapshot(group.Name ?? string.Empty, group.UICategoryName ?? string.Empty, group.Role, group.IsActive);
        try
        {
            Apply(group, current);
            group.Store(null);
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, group, [], true);
        }
        catch (Exception exception)
        {
            // Restore always ends by throwing, so this throw is reached only as a formality.
            Restore(group, snapshot, exception);
            throw;
        }
    }

    /// <summary>
    /// Either deletes every requested group or none of them when validation fails. Any group that
    /// still has users blocks the whole request.
    /// </summary>
    public ProjectUserGroupMutationResult DeleteMany(Project project, User actor, IEnumerable<int> groupIds)
    {
        var ids = groupIds?.ToArray() ?? [];
        if (ids.Length == 0 || ids.Any(id => id <= 0) || ids.Distinct().Count() != ids.Length)
        {
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.InvalidInput, null, [], false);
        }

        // Groups are resolved, and later locked, in ascending ID order, so overlapping requests
        // lock shared groups in the same order.
        var identifiers = ids.OrderBy(id => id).ToArray();
        var initial = identifiers.Select(id => ResolveGroup(project, actor, id)).ToArray();
        var failed = initial.FirstOrDefault(validation => !validation.IsSuccess);
        if (failed is not null)
        {
            return Result(failed);
        }

        if (initial.Any(validation => validation.Group.HasUsers))
        {
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.GroupHasUsers, null, [], false);
        }

        // Each lock is recorded as soon as it is taken, so the finally block releases every lock
        // acquired so far even if a later Lock or CheckCanEdit throws.
        var guards = new List<IDisposable>();
        try
        {
            foreach (var validation in initial)
            {
                var guard = project.LockManager.Lock(validation.Group);
                guards.Add(guard);
                guard.CheckCanEdit(true);
                guard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);
            }

            // Revalidates every group and its user count under the locks, because either may have
            // changed since the first pass.
            var current = identifiers.Select(id => ResolveGroup(project, actor, id)).ToArray();
            failed = current.FirstOrDefault(validation => !validation.IsSuccess);
            if (failed is not null)
            {
                return Result(failed);
            }

            if (current.Any(validation => validation.Group.HasUsers))
            {
                return new ProjectUserGroupMutationResult(ProjectUserGroupCode.GroupHasUsers, null, [], false);
            }

            foreach (var validation in current)
            {
                validation.Group.Delete();
            }

            // The result carries the group with the lowest ID as its representative.
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, current[0].Group, [], true);
        }
        finally
        {
            // Locks are released in the reverse order of acquisition.
            foreach (var guard in guards.AsEnumerable().Reverse())
            {
                guard.Dispose();
            }
        }
    }

    public ProjectUserGroupMutationResult AddMembers(Project project, User actor, int groupId, IEnumerable<int> userIds)
        => MutateMembers(project, actor, groupId, userIds, false);

    public ProjectUserGroupMutationResult RemoveMembers(Project project, User actor, int groupId, IEnumerable<int> userIds)
        => MutateMembers(project, actor, groupId, userIds, true);

    /// <summary>
    /// The requested IDs are turned into an array once, so both validations and the lock see the
    /// same sequence even if the caller's enumerable yields differently on each pass.
    /// </summary>
    private ProjectUserGroupMutationResult MutateMembers(Project project, User actor, int groupId, IEnumerable<int> userIds, bool remove)
    {
        var requestedIds = userIds?.ToArray() ?? [];
        var initial = ValidateMembers(project, actor, groupId, requestedIds, remove);
        if (!initial.IsSuccess)
        {
            return Result(initial);
        }

        using var guard = project.LockManager.Lock(initial.Group);
        guard.CheckCanEdit(true);
        guard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);
        var current = ValidateMembers(project, actor, groupId, requestedIds, remove);
        if (!current.IsSuccess)
        {
            return Result(current);
        }

        // When every requested user is already in the desired state, the call succeeds with the
        // changed flag false and nothing is written.
        if (current.ChangedUsers.Count == 0)
        {
            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, current.Group, [], false);
        }

        // Records each membership change as it succeeds, so a failure partway through undoes only
        // the changes that were actually applied.
        var completed = new List<User>();
        try
        {
            foreach (var user in current.ChangedUsers)
            {
                if (remove)
                {
                    UserManager.RemoveUserFromGroup(user, current.Group);
                }
                else
                {
                    UserManager.AddUserToGroup(user, current.Group);
                }

                completed.Add(user);
            }

            return new ProjectUserGroupMutationResult(ProjectUserGroupCode.Succeeded, current.Group, current.ChangedUsers, true);
        }
        catch (Exception exception)
        {
            CompensateMembers(current.Group, completed, remove, exception);
            throw;
        }
    }

    /// <summary>
    /// Copies the validated, normalized values onto the group without storing it; callers call
    /// Store afterwards.
    /// </summary>
    private static void Apply(UserGroup group, ProjectUserGroupValidation validation)
    {
        group.Name = validation.Name;
        group.UICategoryName = validation.Category;
        group.Role = validation.Role;
        group.IsActive = validation.IsActive;
    }

    /// <summary>
    /// Writes the snapshot back and stores it. If that succeeds, the original exception is rethrown
    /// with its stack trace intact. If it fails, both exceptions are thrown together in an
    /// AggregateException.
    /// </summary>
    private static void Restore(UserGroup group, ProjectUserGroupSnapshot snapshot, Exception primary)
    {
        try
        {
            group.Name = snapshot.Name;
            group.UICategoryName = snapshot.Category;
            group.Role = snapshot.Role;
            group.IsActive = snapshot.IsActive;
            group.Store(null);
        }
        catch (Exception compensation)
        {
            throw new AggregateException("The user-group update and its compensation both failed.", primary, new InvalidOperationException("Could not restore the user group after a failed update.", compensation));
        }

        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Reverses each completed change, last one first: removed users are added back and added users
    /// are removed again. It then rethrows the original exception, or wraps both exceptions if the
    /// undo itself fails.
    /// </summary>
    private static void CompensateMembers(UserGroup group, IReadOnlyList<User> completed, bool originalRemove, Exception primary)
    {
        try
        {
            foreach (var user in completed.Reverse())
            {
                if (originalRemove)
                {
                    UserManager.AddUserToGroup(user, group);
                }
                else
                {
                    UserManager.RemoveUserFromGroup(user, group);
                }
            }
        }
        catch (Exception compensation)
        {
            throw new AggregateException("The user-group membership change and its compensation both failed.", primary, new InvalidOperationException("Could not restore user-group memberships.", compensation));
        }

        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Turns a validation into a mutation result that has no affected users and the changed flag
    /// false.
    /// </summary>
    private static ProjectUserGroupMutationResult Result(ProjectUserGroupValidation validation)
        => new(validation.Code, validation.Group, [], false);
}
