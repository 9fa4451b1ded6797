/*
 * Builds the prepare and commit steps for AI actions that delete project user groups, change group
 * membership, and create, update or delete project users. A prepare method reads and checks the
 * JSON arguments, runs the domain validation, then stores a draft in _previewStore. The draft
 * holds normalized arguments, a fingerprint of the target and a preview object. A commit method
 * later reads the stored arguments back and recomputes the fingerprint. EnsureStructureUnchanged
 * compares it with the draft's, so a change in between stops the write. Domain result codes are
 * turned into AiActionErrorCode values, and whether the call is at prepare or at commit can change
 * which code is reported.
 */
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Prepares deleting a group. Only a group with no members can be deleted, so the group is
    /// rejected here and the user never reaches a commit that would fail. The preview reports one
    /// affected object and no field changes.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserGroupDelete(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        // Throws before any lookup if groupId is absent.
        EnsureProperties(arguments, "groupId");
        ProjectUserGroupValidation validation = ProjectUserGroups.ResolveGroup(
            project, user, ReadProjectUserGroupId(arguments));
        EnsureProjectUserGroupValidation(validation);
        UserGroup group = validation.Group;
        // A group that still has members fails as a validation error at prepare time.
        if(group.HasUsers)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);

        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.user-group.delete",
            key,
            new JObject { ["groupId"] = group.ID },
            ProjectUserGroupFingerprint(group),
            ProjectUserGroupPreview(
                "delete",
                group.Name ?? string.Empty,
                AiActionLocalization.PreviewDeleteProjectUserGroup(group.Name ?? string.Empty),
                1,
                new JArray()),
            PreviewLifetime));
    }

    /// <summary>
    /// Prepares adding members to a group or, when remove is true, removing them. The domain
    /// validation reports which users would really change. The preview counts only those users, not
    /// every ID that was sent.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserGroupMembers(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments,
        bool remove)
    {
        EnsureProperties(arguments, "groupId", "userIds");
        int groupId = ReadProjectUserGroupId(arguments);
        // The IDs come back sorted and free of duplicates, so the stored arguments are the same
        // for the same set of users in any order.
        int[] userIds = ReadProjectUserIds(arguments);
        ProjectUserGroupValidation validation = ProjectUserGroups.ValidateMembers(
            project, user, groupId, userIds, remove);
        EnsureProjectUserGroupValidation(validation);
        UserGroup group = validation.Group;
        int beforeCount = group.Users.Count;
        // Projects the member count after the change. For example, 5 current members and 2 users
        // that would change give 3 when removing and 7 when adding.
        int afterCount = beforeCount + validation.ChangedUsers.Count * (remove ? -1 : 1);
        string capabilityId = remove
            ? "project.user-group.members.remove"
            : "project.user-group.members.add";
        string summary = remove
            ? AiActionLocalization.PreviewRemoveProjectUserGroupMembers(
                group.Name ?? string.Empty, validation.ChangedUsers.Count)
            : AiActionLocalization.PreviewAddProjectUserGroupMembers(
                group.Name ?? string.Empty, validation.ChangedUsers.Count);

        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            capabilityId,
            key,
            new JObject
            {
                ["groupId"] = groupId,
                ["userIds"] = new JArray(userIds)
            },
            ProjectUserGroupMembershipFingerprint(group, validation.Users),
            ProjectUserGroupPreview(
                remove ? "unlink" : "link",
                group.Name ?? string.Empty,
                summary,
                validation.ChangedUsers.Count,
                new JArray(Change(
                    "members",
                    beforeCount.ToString(CultureInfo.CurrentCulture),
                    afterCount.ToString(CultureInfo.CurrentCulture)))),
            PreviewLifetime));
    }

    /// <summary>
    /// Builds the preview shape shared by the group actions. Every group action is marked Critical
    /// and needs an explicit commit.
    /// </summary>
    private static JObject ProjectUserGroupPreview(
        string operation, string title, string summary, int affected, JArray changes) =>
        new()
        {
            ["summary"] = summary,
            ["operation"] = operation,
            ["entityType"] = "project-user-group",
            ["title"] = title,
            ["affectedObjectCount"] = affected,
            ["riskClass"] = AiActionRiskClass.Critical.ToString(),
            ["requiresExplicitCommit"] = true,
            ["changes"] = changes
        };

    private static JObject ProjectUserGroupArguments(
        int groupId, ProjectUserGroupValidation validation) => new()
    {
        ["groupId"] = groupId,
        ["name"] = validation.Name,
        ["category"] = validation.Category,
        ["role"] = validation.Role.ToString(),
        ["isActive"] = validation.IsActive
    };

    /// <summary>
    /// Reads the editable group fields. A missing name, category or role takes the fallback group's
    /// value, or an empty string when fallback is null. isActive has no fallback and must be a JSON
    /// boolean.
    /// </summary>
    private static ProjectUserGroupInput ReadProjectUserGroupValues(
        JObject arguments, UserGroup fallback)
    {
        string name = ReadProjectUserGroupString(arguments, "name", fallback?.Name);
        string category = ReadProjectUserGroupString(
            arguments, "category", fallback?.UICategoryName);
        string role = ReadProjectUserGroupString(
            arguments, "role", fallback?.Role.ToString());
        JToken isActiveValue = arguments["isActive"];
        // Rejects an absent isActive and also a string such as "true".
        if(isActiveValue is not JValue { Type: JTokenType.Boolean })
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        return new ProjectUserGroupInput(name, category, role, isActiveValue.Value<bool>());
    }

    /// <summary>
    /// Only a property that is absent falls back. An explicit JSON null is a token of type Null,
    /// not a C# null, so it fails the string type check and throws.
    /// </summary>
    private static string ReadProjectUserGroupString(
        JObject arguments, string name, string fallback)
    {
        JToken v = arguments[name];
        if(v == null)
            return fallback ?? string.Empty;
        if(v.Type != JTokenType.String)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        return v.Value<string>() ?? string.Empty;
    }

    private static int ReadProjectUserGroupId(JObject arguments)
    {
        JToken v = arguments["groupId"];
        // Needs a JSON integer in 1..int.MaxValue. Parsing to long first rejects values that would
        // overflow int, such as 3000000000, as well as 0 and negative IDs, before Value<int>
        // converts the token.
        if(v is not JValue { Type: JTokenType.Integer } || !long.TryParse(v.ToString(), out var id) || id is <= 0 or > int.MaxValue)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        return v.Value<int>();
    }

    private static int[] ReadProjectUserIds(JObject arguments)
    {
        // Needs an array of 1 to AiVariantLimit entries.
        if(arguments["userIds"] is not JArray ids ||
           ids.Count is < 1 or > AiVariantLimit)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        // Any entry that is not an integer, or that does not fit a long, becomes 0. The range
        // check below then rejects it, so ["3"] fails just as 0 does.
        long[] values = ids.Select(value =>
            value.Type == JTokenType.Integer && long.TryParse(value.ToString(), out var id) ? id : 0L).ToArray();
        // Duplicates are rejected rather than merged. For example, [3, 3] throws, while [7, 3]
        // passes and comes back as [3, 7].
        if(values.Any(id => id is <= 0 or > int.MaxValue) || values.Distinct().Count() != values.Length)
            throw new AiActionException(AiActionErrorCode.ValidationFailed);
        return values.Select(id => (int)id).OrderBy(id => id).ToArray();
    }

    /// <summary>
    /// Hashes every group in ID order, so adding, removing or editing any group changes this value.
    /// </summary>
    private static string ProjectUserGroupSetFingerprint(Project project) =>
        HashFingerprint(project.UserManager.GetAllUserGroups()
            .OrderBy(group => group.ID)
            .Select(ProjectUserGroupFingerprint)
            .ToArray());

    /// <summary>
    /// Covers the group's settings and, through the nested hash, its member IDs sorted ascending. A
    /// membership change alone is enough to make a stored preview stale.
    /// </summary>
    private static string ProjectUserGroupFingerprint(UserGroup group) => HashFingerprint(
        group.ID.ToString(CultureInfo.InvariantCulture),
        group.Name ?? string.Empty,
        group.UICategoryName ?? string.Empty,
        group.Role.ToString(),
        group.IsActive.ToString(CultureInfo.InvariantCulture),
        group.IsLdapGroup.ToString(CultureInfo.InvariantCulture),
        group.ImportConfigurationID.ToString("N"),
        HashFingerprint(
            group.Users.OrderBy(member => member.ID)
                .Select(member => member.ID.ToString(CultureInfo.InvariantCulture))
                .ToArray()));

    private static string ProjectUserGroupMembershipFingerprint(
        UserGroup group, IReadOnlyList<User> users) => HashFingerprint(
        ProjectUserGroupFingerprint(group),
        HashFingerprint(users.OrderBy(candidate => candidate.ID)
            .Select(candidate => string.Join(
                ':',
                candidate.ID.ToString(CultureInfo.InvariantCulture),
                candidate.NameIntelli,
                candidate.IsActive.ToString(CultureInfo.InvariantCulture)))
            .ToArray()));

    private static string ProjectUserGroupActiveText(bool active) =>
        active ? AiActionLocalization.Active : AiActionLocalization.Inactive;

    /// <summary>
    /// The committing flag only changes the code for not-found and state-dependent failures. Denied
    /// and read-only failures map the same way in both phases.
    /// </summary>
    private static void EnsureProjectUserGroupValidation(
        ProjectUserGroupValidation validation, bool committing = false)
    {
        if(validation.IsSuccess)
            return;
        throw new AiActionException(ProjectUserGroupError(validation.Code, committing));
    }

    /// <summary>
    /// Mutation results are only produced at commit, so they always use the commit mapping.
    /// </summary>
    private static void EnsureProjectUserGroupMutation(ProjectUserGroupMutationResult result)
    {
        if(result.IsSuccess)
            return;
        throw new AiActionException(ProjectUserGroupError(result.Code, committing: true));
    }

    /// <summary>
    /// The same domain condition is reported differently by phase. A missing group or user is
    /// NotFound at prepare but StaleTarget at commit. A group that still has members, or a
    /// protected current user, is ValidationFailed at prepare but StaleTarget at commit. Unlisted
    /// codes fall to ValidationFailed.
    /// </summary>
    private static AiActionErrorCode ProjectUserGroupError(
        ProjectUserGroupCode code, bool committing) => code switch
        {
            ProjectUserGroupCode.Denied => AiActionErrorCode.PermissionDenied,
            ProjectUserGroupCode.GroupNotFound or ProjectUserGroupCode.UserNotFound => committing
                ? AiActionErrorCode.StaleTarget
                : AiActionErrorCode.NotFound,
            ProjectUserGroupCode.ExternalGroupReadOnly => AiActionErrorCode.PermissionDenied,
            ProjectUserGroupCode.GroupHasUsers or ProjectUserGroupCode.CurrentUserProtected => committing
                ? AiActionErrorCode.StaleTarget
                : AiActionErrorCode.ValidationFailed,
            _ => AiActionErrorCode.ValidationFailed
        };

    /// <summary>
    /// Commits a stored create or update using only the draft's stored arguments, which came from
    /// validated values at prepare time.
    /// </summary>
    private JObject CommitProjectUserSave(
        Project project, User user, AiActionPreviewDraft draft, bool create)
    {
        // For a create the stored userId is 0, as written by PrepareProjectUserCreate.
        int userId = draft.Arguments["userId"].Value<int>();
        if(create)
            EnsureStructureUnchanged(ProjectUserSetFingerprint(project), draft.TargetFingerprint);
        else
        {
            // An update first re-resolves the local user. A user removed since the preview
            // surfaces as StaleTarget.
            ProjectUserAccountValidation validation = ProjectUsers.ResolveLocalUser(project, user, userId);
            EnsureProjectUserValidation(validation, committing: true);
            EnsureStructureUnchanged(ProjectUserFingerprint(validation.User), draft.TargetFingerprint);
        }
        // SaveSafe receives userId 0 for a create and the real ID for an update.
        ProjectUserAccountMutationResult result = ProjectUsers.SaveSafe(
            project,
            user,
            userId,
            draft.Arguments["samName"].Value<string>(),
            draft.Arguments["name"].Value<string>(),
            draft.Arguments["email"].Value<string>(),
            draft.Arguments["category"].Value<string>(),
            draft.Arguments["isActive"].Value<bool>(),
            draft.Arguments["allowImplicitWindowsUserLogin"]
                .Value<bool>());
        EnsureProjectUserMutation(result);
        User resultUser = result.User;
        string title = ProjectUserTitle(resultUser.Name, resultUser.SamName);
        return ProjectUserResult(
            resultUser,
            create
                ? AiActionLocalization.CreatedProjectUser(title)
                : AiActionLocalization.UpdatedProjectUser(title),
            result.Changed ? 1 : 0);
    }

    /// <summary>
    /// Commits a stored delete. The user must still resolve and must still match the previewed
    /// fingerprint before DeleteMany runs for that single ID.
    /// </summary>
    private JObject CommitProjectUserDelete(
        Project project, User user, AiActionPreviewDraft draft)
    {
        int userId = draft.Arguments["userId"].Value<int>();
        ProjectUserAccountValidation validation = ProjectUsers.ResolveLocalUser(project, user, userId);
        EnsureProjectUserValidation(validation, committing: true);
        User current = validation.User;
        EnsureStructureUnchanged(ProjectUserFingerprint(current), draft.TargetFingerprint);
        // The title is taken from the user record checked above, before DeleteMany is called.
        string title = ProjectUserTitle(current.Name, current.SamName);
        ProjectUserAccountMutationResult result = ProjectUsers.DeleteMany(project, user, new[] { userId });
        EnsureProjectUserMutation(result);
        return new JObject
        {
            ["message"] = AiActionLocalization.DeletedProjectUser(title),
            ["entityType"] = "project-user",
            ["itemId"] = userId,
            ["title"] = title,
            ["url"] = "/project/users",
            ["affectedObjectCount"] = 1
        };
    }

    /// <summary>
    /// objectVersion is the same per-user fingerprint that update and delete commits compare
    /// against.
    /// </summary>
    private static JObject ProjectUserResult(User user, string message, int affected) => new()
    {
        ["message"] = message,
        ["entityType"] = "project-user",
        ["itemId"] = user.ID,
        ["title"] = ProjectUserTitle(user.Name, user.SamName),
        ["url"] = "/project/users",
        ["objectVersion"] = ProjectUserFingerprint(user),
        ["affectedObjectCount"] = affected
    };

    /// <summary>
    /// Lists the three capability IDs that PrepareProjectUserAction and CommitProjectUserAction
    /// dispatch. Any other ID sent to those two throws InvalidCapability.
    /// </summary>
    private static bool IsProjectUserWrite(string capabilityId) =>
        capabilityId is "project.user.create" or "project.user.update" or
            "project.user.delete";

    private AiActionPreviewHandle PrepareProjectUserAction(
        string capabilityId,
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments) => capabilityId switch
    {
        "project.user.create" => PrepareProjectUserCreate(project, user, actor, key, arguments),
        "project.user.update" => PrepareProjectUserUpdate(project, user, actor, key, arguments),
        "project.user.delete" => PrepareProjectUserDelete(project, user, actor, key, arguments),
        _ => throw new AiActionException(AiActionErrorCode.InvalidCapability)
    };

    private JObject CommitProjectUserAction(
        string capabilityId, Project project, User user, AiActionPreviewDraft draft) =>
        capabilityId switch
        {
            "project.user.create" => CommitProjectUserSave(project, user, draft, create: true),
            "project.user.update" => CommitProjectUserSave(project, user, draft, create: false),
            "project.user.delete" => CommitProjectUserDelete(project, user, draft),
            _ => throw new AiActionException(AiActionErrorCode.InvalidCapability)
        };

    /// <summary>
    /// Prepares creating a user. All six properties must be present, and ID 0 marks the user as new
    /// for both validation and the stored arguments.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserCreate(
        Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        EnsureProperties(
            arguments, "samName", "name", "email", "category", "isActive",
            "allowImplicitWindowsUserLogin");
        // With a null fallback no existing values are merged in. The validated values, not the raw
        // input, become the stored arguments and the preview.
        ProjectUserInput values = ReadProjectUserValues(arguments, fallback: null);
        ProjectUserAccountValidation validation = ProjectUsers.ValidateSafeSave(
            project, user, 0, values.SamName, values.Name, values.Email,
            values.Category, values.IsActive, values.AllowImplicitWindowsUserLogin);
        EnsureProjectUserValidation(validation);
        string title = ProjectUserTitle(validation.Name, validation.SamName);
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.user.create",
            key,
            ProjectUserArguments(0, validation),
            ProjectUserSetFingerprint(project),
            ProjectUserPreview(
                "create",
                title,
                AiActionLocalization.PreviewCreateProjectUser(title),
                1,
                new JArray(
                    Change("userName", string.Empty, validation.SamName),
                    Change("userDisplayName", string.Empty, validation.Name),
                    Change("userEmail", string.Empty, validation.Email),
                    Change("userCategory", string.Empty, validation.Category),
                    Change("userActive", string.Empty, ProjectUserActiveText(validation.IsActive)),
                    Change(
                        "userImplicitWindowsLogin",
                        string.Empty,
                        ProjectUserActiveText(validation.AllowImplicitWindowsUserLogin)))),
            PreviewLifetime));
    }
}
