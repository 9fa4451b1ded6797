/*
 * Handles a project's user accounts: searching them, resolving one by id, validating edits,
 * saving, switching users active or inactive, and deleting several at once. Every entry point
 * first requires the acting user to be active and allowed to edit user management. Users imported
 * from LDAP or an import configuration are read-only on the local paths and are reachable only
 * through the web variants of activation and deletion. Each write validates, takes project locks,
 * validates again while the locks are held, and only then changes and stores users. If storing
 * fails, the old values are written back, or a half-created user is deleted, and the original
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using WebUiRes = SybeNix.WebMvcApplication.Localization.WebUiRes;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Holds no state of its own. Every call reads users, locks and license counts from the project and
/// the licensing processor passed to or named by the call.
/// </summary>
public sealed class ProjectUserAccountService
{
    /// <summary>
    /// Upper bound in characters for the user name, display name, email and category, checked after
    /// normalization.
    /// </summary>
    public const int MaximumTextLength = 250;

    /// <summary>
    /// The active check comes first, so an inactive actor is refused without a permission
    /// controller ever being built.
    /// </summary>
    public bool CanManage(Project project, User user) =>
        user.IsActive && new ProjectUserActionsController(project, user).CanEditUserManagement();

    public IReadOnlyList<ProjectUserAccountTarget> FindTargets(Project project, User actor, string? query)
    {
        // An actor without permission gets an empty list rather than an error code, so the caller
        // can't tell refusal from no matches.
        if (!CanManage(project, actor))
        {
            return Array.Empty<ProjectUserAccountTarget>();
        }

        // A null or blank query becomes empty, and an empty query matches every local user.
        string normalizedQuery = query?.Trim() ?? string.Empty;
        // Each user is kept if the trimmed query appears, case-insensitively, in the display name,
        // user name, email or category. For example " ann " matches a user named "Joanna". Results
        // are sorted by category, then name, then id so ties keep a fixed order. Only the first
        // 100 in that order are returned.
        return project.UserManager.GetAllUsers()
            .Where(user => !user.IsNullOrEmpty() && !IsExternallyManaged(user))
            .Where(user => normalizedQuery.Length == 0 ||
                           user.NameIntelli.Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase) ||
                           (user.SamName ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase) ||
                           (user.EMail ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase) ||
                           (user.UICategoryName ?? string.Empty).Contains(normalizedQuery, StringComparison.CurrentCultureIgnoreCase))
            .OrderBy(user => user.UICategoryName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(user => user.NameIntelli, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(user => user.ID)
            .Take(100)
            .Select(user => ToTarget(user, actor.ID))
            .ToArray();
    }

    /// <summary>
    /// Any failure gives null, so the caller loses the reason (denied, not found, externally
    /// managed).
    /// </summary>
    public ProjectUserAccountContext? CreateContext(Project project, User actor, int userId)
    {
        ProjectUserAccountValidation validation = ResolveLocalUser(project, actor, userId);
        return validation.IsSuccess ? new ProjectUserAccountContext(ToTarget(validation.User!, actor.ID)) : null;
    }

    /// <summary>
    /// Local resolution refuses externally managed users with ExternalUserReadOnly.
    /// </summary>
    public ProjectUserAccountValidation ResolveLocalUser(Project project, User actor, int userId) =>
        ResolveUser(project, actor, userId, allowExternallyManaged: false);

    private ProjectUserAccountValidation ResolveUser(
        Project project,
        User actor,
        int userId,
        bool allowExternallyManaged)
    {
        if (!CanManage(project, actor))
        {
            return Failed(ProjectUserAccountCode.Denied);
        }

        User? user = project.UserManager.GetUserByID(userId);
        if (user.IsNullOrEmpty())
        {
            return Failed(ProjectUserAccountCode.UserNotFound);
        }

        // The external-user failure still carries the user, so callers can show who was refused.
        return !allowExternallyManaged && IsExternallyManaged(user)
            ? Failed(ProjectUserAccountCode.ExternalUserReadOnly, user)
            : Succeeded(user);
    }

    /// <summary>
    /// Validation for the safe administrative mode, exposed so callers can check input before
    /// calling SaveSafe.
    /// </summary>
    public ProjectUserAccountValidation ValidateSafeSave(
        Project project,
        User actor,
        int userId,
        string? samName,
        string? name,
        string? email,
        string? category,
        bool isActive,
        bool allowImplicitWindowsUserLogin) =>
        ValidateSave(project, actor, userId, samName, name, email, category, isActive, allowImplicitWindowsUserLogin,
            ProjectUserAccountSaveMode.SafeAdministrativeAction);

    /// <summary>
    /// Checks run in a fixed order and the first failure is returned: permission, id, safe-mode
    /// create rules, target lookup, text rules, email, duplicate name, self-protection, then
    /// license. userId 0 means create, and a positive id means edit.
    /// </summary>
    private ProjectUserAccountValidation ValidateSave(
        Project project,
        User actor,
        int userId,
        string? samName,
        string? name,
        string? email,
        string? category,
        bool isActive,
        bool allowImplicitWindowsUserLogin,
        ProjectUserAccountSaveMode mode)
    {
        if (!CanManage(project, actor))
        {
            return Failed(ProjectUserAccountCode.Denied);
        }

        if (userId < 0)
        {
            return Failed(ProjectUserAccountCode.InvalidInput);
        }

        bool creating = userId == 0;
        // In safe mode a new account must start inactive and without implicit Windows login. For
        // example userId 0 with isActive true fails with InvalidInput and no message.
        if (creating && mode == ProjectUserAccountSaveMode.SafeAdministrativeAction &&
            (isActive || allowImplicitWindowsUserLogin))
        {
            return Failed(ProjectUserAccountCode.InvalidInput);
        }
        User? target = null;
        if (!creating)
        {
            // Edits go through local resolution, so externally managed users can't be saved here,
            // and the failure is passed back unchanged.
            ProjectUserAccountValidation resolved = ResolveLocalUser(project, actor, userId);
            if (!resolved.IsSuccess)
            {
                return resolved;
            }

            target = resolved.User;
        }

        string normalizedSamName = ProjectUserBasicsHelper.NormalizeText(samName);
        string normalizedName = ProjectUserBasicsHelper.NormalizeText(name);
        string normalizedEmail = ProjectUserBasicsHelper.NormalizeText(email);
        string normalizedCategory = ProjectUserBasicsHelper.NormalizeText(category);

        // The user name is required, must pass the user-name rule and fit the length limit. An
        // overlong name, email or category also yields the user-name message.
        if (normalizedSamName.Length > MaximumTextLength || normalizedSamName.Length == 0 ||
            !UserController.IsValidUserName(normalizedSamName) ||
            normalizedName.Length > MaximumTextLength ||
            normalizedEmail.Length > MaximumTextLength ||
            normalizedCategory.Length > MaximumTextLength)
        {
            return Failed(
                ProjectUserAccountCode.InvalidInput,
                target,
                WebUiRes.UiTheUserNameIsInvalid_Manual);
        }

        // An empty email passes; only a non-empty invalid address fails.
        if (!ProjectUserBasicsHelper.IsValidEmailOrEmpty(normalizedEmail))
        {
            return Failed(
                ProjectUserAccountCode.InvalidInput,
                target,
                WebUiRes.UiTheEMailAddressIsInvalid_13E42224);
        }

        // While creating, target is null, so every existing user counts in the name check. While
        // editing, the edited user is skipped. The comparison ignores case, so "Admin" clashes
        // with "admin". All users are searched, including externally managed ones.
        if (project.UserManager.GetAllUsers()
            .Any(user => user.ID != target?.ID &&
                         string.Equals(user.SamName, normalizedSamName, StringComparison.OrdinalIgnoreCase)))
        {
            return Failed(
                ProjectUserAccountCode.DuplicateUserName,
                target,
                WebUiRes.UiTheUserNameIsAlreadyInUse_Manual);
        }

        // Actors may not rename or deactivate their own account. The rename check ignores case, so
        // changing only the letter case of one's own name is allowed. When both apply, the
        // deactivation message wins.
        if (target?.ID == actor.ID &&
            (!string.Equals(target.SamName, normalizedSamName, StringComparison.OrdinalIgnoreCase) ||
             (!isActive)))
        {
            return Failed(
                ProjectUserAccountCode.CurrentUserProtected,
                target,
                !isActive
                    ? WebUiRes.UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF
                    : WebUiRes.UiTheCurrentUserCannotChangeTheirOwnUserName_Manual);
        }

        // A license is needed to create a user in web-editor mode or to turn an inactive user
        // active. Safe-mode creation is already forced inactive, so it never reaches the license
        // check.
        if (((creating && mode == ProjectUserAccountSaveMode.LocalWebEditor) ||
             (target is not null && !target.IsActive && isActive)) && !HasAvailableLicense())
        {
            return Failed(ProjectUserAccountCode.LicenseLimit, target, LicenseLimitMessage());
        }

        // Success carries the normalized values to be written. User is null when creating.
        return new ProjectUserAccountValidation(
            ProjectUserAccountCode.Succeeded,
            target,
            normalizedSamName,
            normalizedName,
            normalizedEmail,
            normalizedCategory,
            isActive,
            allowImplicitWindowsUserLogin);
    }

    /// <summary>
    /// The last flag marks whether the row is the acting user. The group count is taken at the time
    /// of the call.
    /// </summary>
    private static ProjectUserAccountTarget ToTarget(User user, int actorId) =>
        new(
            user.ID,
            user.NameIntelli,
            user.SamName ?? string.Empty,
            user.EMail ?? string.Empty,
            user.UICategoryName ?? string.Empty,
            user.IsActive,
            user.AllowImplicitWindowsUserLogin,
            user.Groups.Count,
            user.ID == actorId);

    /// <summary>
    /// A user counts as externally managed if it comes from LDAP or carries a non-empty import
    /// configuration id.
    /// </summary>
    private static bool IsExternallyManaged(User user) =>
        user.IsLdapUser || user.ImportConfigurationID != Guid.Empty;

    /// <summary>
    /// A seat is free only while the in-use count is strictly below the maximum. For example, 10 in
    /// use of 10 gives false.
    /// </summary>
    private static bool HasAvailableLicense() =>
        WindowsClientLicensingProcessor.ReadCurrentlyInUseLicenseCount() <
        WindowsClientLicensingProcessor.ReadMaxUsableLicenseCount();

    /// <summary>
    /// The localized license message is filled with the current maximum seat count.
    /// </summary>
    private static string LicenseLimitMessage()
    {
        int maximum = WindowsClientLicensingProcessor.ReadMaxUsableLicenseCount();

        return string.Format(
            System.Globalization.CultureInfo.CurrentCulture,
            SybeNix.WebMvcApplication.Localization.AdminRes.LicensesExceeded,
            maximum);
    }

    /// <summary>
    /// Copies the user's stored values, using the plain Name rather than the display name used by
    /// ToTarget.
    /// </summary>
    private static ProjectUserAccountValidation Succeeded(User user) =>
        new(
            ProjectUserAccountCode.Succeeded,
            user,
            user.SamName ?? string.Empty,
            user.Name ?? string.Empty,
            user.EMail ?? string.Empty,
            user.UICategoryName ?? string.Empty,
            user.IsActive,
            user.AllowImplicitWindowsUserLogin);

    /// <summary>
    /// Failures carry empty strings and false flags, so callers must read only Code, User and
    /// Message from them.
    /// </summary>
    private static ProjectUserAccountValidation Failed(
        ProjectUserAccountCode code,
        User? user = null,
        string? message = null) =>
        new(code, user, string.Empty, string.Empty, string.Empty, string.Empty, false, false, message);

    /// <summary>
    /// Saves without touching the password, in the safe administrative mode.
    /// </summary>
    public ProjectUserAccountMutationResult SaveSafe(
        Project project,
        User actor,
        int userId,
        string? samName,
        string? name,
        string? email,
        string? category,
        bool isActive,
        bool allowImplicitWindowsUserLogin)
    {
        ProjectUserAccountValidation validation = ValidateSafeSave(project, actor, userId, samName, name, email,
            category, isActive, allowImplicitWindowsUserLogin);
        return validation.IsSuccess
            ? SaveValidated(project, actor, validation, newPassword: null,
                ProjectUserAccountSaveMode.SafeAdministrativeAction)
            : Result(validation);
    }

    /// <summary>
    /// The web editor path, which can also set a password and applies the license rule on creation.
    /// </summary>
    public ProjectUserAccountMutationResult SaveLocalFromWeb(
        Project project,
        User actor,
        int userId,
        string? samName,
        string? name,
        string? email,
        string? category,
        bool isActive,
        bool allowImplicitWindowsUserLogin,
        string? newPassword)
    {
        ProjectUserAccountValidation validation = ValidateSave(project, actor, userId, samName, name, email, category,
            isActive, allowImplicitWindowsUserLogin, ProjectUserAccountSaveMode.LocalWebEditor);
        if (!validation.IsSuccess)
        {
            return Result(validation);
        }

        string normalizedPassword = ProjectUserPasswordHelper.NormalizePassword(newPassword);
        // When creating, the password checks run even if none was given. When editing, a blank
        // password means keep the existing one.
        bool passwordWasSubmitted = userId == 0 || normalizedPassword.Length > 0;
        if (passwordWasSubmitted)
        {
            // Length is checked before complexity, and either failure returns PasswordInvalid
            // without storing anything.
            string? passwordLengthMessage = ProjectUserPasswordHelper.CheckLength(project, normalizedPassword);
            if (passwordLengthMessage is not null)
            {
                return new ProjectUserAccountMutationResult(
                    ProjectUserAccountCode.PasswordInvalid, validation.User, false, passwordLengthMessage);
            }

            var passwordComplexityController = new UserManagementPasswordComplexityController(project);
            // If the complexity check gives no message, a generic password message is used.
            if (!passwordComplexityController.DoesFulfillPasswordComplexity(normalizedPassword, out string? passwordComplexityMessage))
            {
                return new ProjectUserAccountMutationResult(
                    ProjectUserAccountCode.PasswordInvalid,
                    validation.User,
                    false,
                    passwordComplexityMessage ?? Resources.AccountRes.PasswordTooShort);
            }
        }

        // Only a non-blank password is passed on, so Apply leaves the stored password alone
        // otherwise.
        return SaveValidated(project, actor, validation,
            normalizedPassword.Length > 0 ? normalizedPassword : null,
            ProjectUserAccountSaveMode.LocalWebEditor);
    }

    /// <summary>
    /// Re-saves the user's own current fields with only isActive changed. Full safe-mode
    /// validation, locking and rollback therefore apply, including the self-deactivation and
    /// license checks.
    /// </summary>
    public ProjectUserAccountMutationResult SetActive(Project project, User actor, int userId, bool isActive)
    {
        ProjectUserAccountValidation resolved = ResolveLocalUser(project, actor, userId);
        if (!resolved.IsSuccess)
        {
            return Result(resolved);
        }

        User user = resolved.User!;
        return SaveSafe(project, actor, user.ID, user.SamName, user.Name, user.EMail, user.UICategoryName,
            isActive, user.AllowImplicitWindowsUserLogin);
    }

    /// <summary>
    /// Unlike SetActive, this also accepts externally managed users and changes only the active
    /// flag. Checks run once before locking so cheap refusals need no lock, and again after.
    /// </summary>
    public ProjectUserAccountMutationResult SetActiveFromWeb(Project project, User actor, int userId, bool isActive)
    {
        ProjectUserAccountValidation resolved = ResolveUser(project, actor, userId, allowExternallyManaged: true);
        if (!resolved.IsSuccess)
        {
            return Result(resolved);
        }

        User user = resolved.User!;
        if (user.ID == actor.ID && !isActive)
        {
            return new ProjectUserAccountMutationResult(
                ProjectUserAccountCode.CurrentUserProtected,
                user,
                false,
                SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF);
        }

        if (!user.IsActive && isActive && !HasAvailableLicense())
        {
            return new ProjectUserAccountMutationResult(
                ProjectUserAccountCode.LicenseLimit, user, false, LicenseLimitMessage());
        }

        // An unchanged state returns success with changed false and takes no lock.
        if (user.IsActive == isActive)
        {
            return new ProjectUserAccountMutationResult(ProjectUserAccountCode.Succeeded, user, false);
        }

        using LockGuard lockGuard = project.LockManager.Lock(user);
        // The lock is acquired before re-resolving, so the checks below are repeated against state
        // read while the lock is held.
        lockGuard.CheckCanEdit(true);
        lockGuard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);

        // The user may have been deleted or changed between the first checks and taking the lock,
        // so all of them repeat here.
        ProjectUserAccountValidation current = ResolveUser(project, actor, userId, allowExternallyManaged: true);
        if (!current.IsSuccess) return Result(current);
        if (current.User!.ID == actor.ID && !isActive)
        {
            return new ProjectUserAccountMutationResult(
                ProjectUserAccountCode.CurrentUserProtected,
                current.User,
                false,
                SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheCurrentUserCannotDeactivateTheirOwnAccount_342400EF);
        }

        if (!current.User.IsActive && isActive && !HasAvailableLicense())
        {
            return new ProjectUserAccountMutationResult(
                ProjectUserAccountCode.LicenseLimit, current.User, false, LicenseLimitMessage());
        }

        // Only the active flag is written; other fields stay as stored.
        current.User.IsActive = isActive;
        current.User.Store();
        return new ProjectUserAccountMutationResult(ProjectUserAccountCode.Succeeded, current.User, true);
    }

    /// <summary>
    /// Strict variant: local users only, and including the actor's own id fails the whole request.
    /// </summary>
    public ProjectUserAccountMutationResult DeleteMany(Project project, User actor, IEnumerable<int> userIds) =>
        DeleteMany(project, actor, userIds, allowExternallyManaged: false, skipCurrentUser: false);

    /// <summary>
    /// Web variant: externally managed users allowed, and the actor's own id is silently dropped.
    /// </summary>
    public ProjectUserAccountMutationResult DeleteManyFromWeb(Project project, User actor, IEnumerable<int> userIds) =>
        DeleteMany(project, actor, userIds, allowExternallyManaged: true, skipCurrentUser: true);

    private ProjectUserAccountMutationResult DeleteMany(
        Project project,
        User actor,
        IEnumerable<int> userIds,
        bool allowExternallyManaged,
        bool skipCurrentUser)
    {
        // A null list is treated as empty. Empty lists, non-positive ids and repeated ids are
        // rejected before any lookup. For example [3, 3] gives InvalidInput.
        int[] ids = userIds?.ToArray() ?? Array.Empty<int>();
        if (ids.Length == 0 || ids.Any(id => id <= 0) || ids.Distinct().Count() != ids.Length)
        {
            return new ProjectUserAccountMutationResult(ProjectUserAccountCode.InvalidInput, null, false);
        }

        // For example, actor 7 asking for [7, 9]: the strict variant refuses, and the web variant
        // deletes only 9. Asking for [7] alone is refused by both.
        if (ids.Contains(actor.ID))
        {
            if (!skipCurrentUser)
            {
                return new ProjectUserAccountMutationResult(
                    ProjectUserAccountCode.CurrentUserProtected,
                    null,
                    false,
                    SybeNix.WebMvcApplication.Localization.WebResources.CannotDeleteOwnUser);
            }

            ids = ids.Where(id => id != actor.ID).ToArray();
            if (ids.Length == 0)
            {
                return new ProjectUserAccountMutationResult(
                    ProjectUserAccountCode.CurrentUserProtected,
                    null,
                    false,
                    SybeNix.WebMvcApplication.Localization.WebResources.CannotDeleteOwnUser);
            }
        }

        // Sorting by id gives every batch the same lock acquisition order.
        int[] ordered = ids.OrderBy(id => id).ToArray();
        ProjectUserAccountValidation[] validations = ordered
            .Select(id => ResolveUser(project, actor, id, allowExternallyManaged))
            .ToArray();

        // All ids must resolve before anything is locked. One bad id aborts the whole batch.
        ProjectUserAccountValidation? failed = validations.FirstOrDefault(item => !item.IsSuccess);
        if (failed is not null)
        {
            return Result(failed);
        }

        var locks = new List<IDisposable>();
        try
        {
            foreach (ProjectUserAccountValidation validation in validations)
            {
                LockGuard lockGuard = project.LockManager.Lock(validation.User!);
                // Each guard is recorded before CheckCanEdit, so a guard whose check throws is
                // still released in finally.
                locks.Add(lockGuard);
                lockGuard.CheckCanEdit(true);
                lockGuard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);
            }

            // Re-resolved under the locks, so a user removed or changed meanwhile stops the batch
            // before any deletion.
            ProjectUserAccountValidation[] currentValidations = ordered
                .Select(id => ResolveUser(project, actor, id, allowExternallyManaged))
                .ToArray();
            failed = currentValidations.FirstOrDefault(item => !item.IsSuccess);
            if (failed is not null)
            {
                return Result(failed);
            }

            foreach (ProjectUserAccountValidation validation in currentValidations)
            {
                validation.User!.Delete();
            }

            // The result reports the user with the lowest remaining id.
            return new ProjectUserAccountMutationResult(
                ProjectUserAccountCode.Succeeded, currentValidations[0].User, true);
        }
        finally
        {
            // Locks are released in the reverse of their acquisition order.
            foreach (IDisposable lockGuard in locks.AsEnumerable().Reverse())
            {
                lockGuard.Dispose();
            }
        }
    }

    /// <summary>
    /// Receives input that has already passed validation, takes a lock, validates again and writes.
    /// The creation path and the edit path lock different objects.
    /// </summary>
    private ProjectUserAccountMutationResult SaveValidated(
        Project project,
        User actor,
        ProjectUserAccountValidation validation,
        string? newPassword,
        ProjectUserAccountSaveMode mode)
    {
        // Creation locks the user manager itself, so the duplicate-name and license checks below
        // run while that lock is held.
        if (validation.User is null)
        {
            using LockGuard userCreationLock = project.LockManager.Lock(project.UserManager);
            userCreationLock.CheckCanEdit(true);
            userCreationLock.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);

            // Revalidates the stored, already normalized values with id 0, so duplicates or
            // license changes since the first check are caught.
            ProjectUserAccountValidation current = ValidateSave(
                project, actor, 0, validation.SamName, validation.Name, validation.Email, validation.Category,
                validation.IsActive, validation.AllowImplicitWindowsUserLogin, mode);
            if (!current.IsSuccess)
            {
                return Result(current);
            }

            // Once the new user exists, any failure while applying or storing triggers cleanup
            // before the exception is rethrown.
            User created = project.UserManager.CreateNewUser();
            try
            {
                Apply(created, current, newPassword);
                created.Store();
                return new ProjectUserAccountMutationResult(ProjectUserAccountCode.Succeeded, created, true);
            }
            catch (Exception primary)
            {
                CleanupFailedCreate(created, primary);
                throw;
            }
        }
        using LockGuard lockGuard = project.LockManager.Lock(validation.User);
        // The edit path locks the individual user before revalidating it.
        lockGuard.CheckCanEdit(true);
        lockGuard.SetDontAutoUnlockInDispose().SetUserName(actor.NameIntelli);

        // Uses the mode of the original call, so web-editor and safe-mode rules stay consistent
        // across both checks.
        ProjectUserAccountValidation locked = ValidateSave(project, actor, validation.User.ID,
            validation.SamName, validation.Name, validation.Email, validation.Category, validation.IsActive,
            validation.AllowImplicitWindowsUserLogin, mode);
        if (!locked.IsSuccess)
        {
            return Result(locked);
        }

        User target = locked.User!;
        // A given password counts as a change even if every field matches, so a password-only edit
        // is stored.
        bool changed = HasChanged(target, locked) || newPassword is not null;
        if (!changed)
        {
            // Nothing differs, so success is reported with changed false and nothing is stored.
            return new ProjectUserAccountMutationResult(ProjectUserAccountCode.Succeeded, target, false);
        }

        // The old password goes into the snapshot only when a new one is being set and the project
        // doesn't use password verifiers.
        bool restorePassword = newPassword is not null && !project.UsesPasswordVerifiers;
        ProjectUserAccountSnapshot snapshot = Snapshot(target, restorePassword);
        try
        {
            Apply(target, locked, newPassword);
            target.Store();
            return new ProjectUserAccountMutationResult(ProjectUserAccountCode.Succeeded, target, true);
        }
        catch (Exception primary)
        {
            // Any pending password change is dropped before the old values are written back.
            target.DiscardPendingPasswordChange();
            Restore(target, snapshot, restorePassword, primary);
            throw;
        }
    }

    /// <summary>
    /// Compares ordinally, so a change in letter case alone counts as a change.
    /// </summary>
    private static bool HasChanged(User user, ProjectUserAccountValidation validation) =>
        !string.Equals(user.SamName, validation.SamName, StringComparison.Ordinal) ||
        !string.Equals(user.Name, validation.Name, StringComparison.Ordinal) ||
        !string.Equals(user.EMail, validation.Email, StringComparison.Ordinal) ||
        !string.Equals(user.UICategoryName, validation.Category, StringComparison.Ordinal) ||
        user.IsActive != validation.IsActive ||
        user.AllowImplicitWindowsUserLogin != validation.AllowImplicitWindowsUserLogin;

    /// <summary>
    /// Writes every validated field. The password is set only when one is given.
    /// </summary>
    private static void Apply(User user, ProjectUserAccountValidation validation, string? newPassword)
    {
        user.SamName = validation.SamName;
        user.Name = validation.Name;
        user.EMail = validation.Email;
        user.UICategoryName = validation.Category;
        user.IsActive = validation.IsActive;
        user.AllowImplicitWindowsUserLogin = validation.AllowImplicitWindowsUserLogin;

        if (newPassword is not null)
        {
            user.Password = newPassword;
        }
    }

    /// <summary>
    /// The password is captured only on request and is null otherwise.
    /// </summary>
    private static ProjectUserAccountSnapshot Snapshot(User user, bool includePassword) =>
        new(user.SamName, user.Name, user.EMail, user.UICategoryName,
            user.IsActive, user.AllowImplicitWindowsUserLogin, includePassword ? user.Password : null);

    /// <summary>
    /// Both paths end in an exception: the primary one is rethrown with its original stack if the
    /// rollback stores, and an AggregateException holding both is thrown if it doesn't.
    /// </summary>
    private static void Restore(User user, ProjectUserAccountSnapshot snapshot, bool restorePassword, Exception primary)
    {
        try
        {
            user.SamName = snapshot.SamName;
            user.Name = snapshot.Name;
            user.EMail = snapshot.Email;
            user.UICategoryName = snapshot.Category;
            user.IsActive = snapshot.IsActive;
            user.AllowImplicitWindowsUserLogin = snapshot.AllowImplicitWindowsUserLogin;
            if (restorePassword)
            {
                user.Password = snapshot.Password;
            }

            user.Store();
        }
        catch (Exception rollback)
        {
            throw new AggregateException(
                "The project-user update and its compensation both failed.", primary,
                new InvalidOperationException("Could not restore the project user.", rollback));
        }

        ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Deletes the new user only if it got a positive id and isn't empty. Otherwise it returns, and
    /// the caller rethrows the primary exception.
    /// </summary>
    private static void CleanupFailedCreate(User user, Exception primary)
    {
        if (user.ID > 0 && !user.IsEmpty)
        {
            try
            {
                user.Delete();
            }
            catch (Exception cleanup)
            {
                throw new AggregateException(
                    "The project-user create and its compensation both failed.", primary,
                    new InvalidOperationException("Could not remove the partially created project user.", cleanup));
            }
        }
    }

    /// <summary>
    /// Turns a validation into a result with changed false, keeping its code, user and message.
    /// </summary>
    private static ProjectUserAccountMutationResult Result(ProjectUserAccountValidation validation) =>
        new(validation.Code, validation.User, false, validation.Message);
}
