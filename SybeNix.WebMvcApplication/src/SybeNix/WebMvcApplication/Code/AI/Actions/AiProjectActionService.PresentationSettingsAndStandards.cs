/*
 * Turns AI action JSON into project presentation settings and back, and runs the prepare and
 * commit steps for project standards and project user group actions. The settings readers reject
 * any token of the wrong JSON type or out of range with InvalidRequest. Each prepare method
 * validates the request, builds a preview and stores a draft in `_previewStore` with
 * `PreviewLifetime` and a fingerprint of the targeted state. The matching commit method rebuilds
 * its input from the stored draft and compares a fresh fingerprint with the draft's
 * `TargetFingerprint` before it mutates anything. A commit therefore needs the draft from an
 * earlier prepare.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.WebExperience;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Reads a full presentation settings object into the state record; `showWindowsWebLinks` is
    /// the value used when that property is absent, and it defaults to true.
    /// </summary>
    private static ProjectPresentationSettingsState ReadPresentationSettings(
        JObject value,
        bool showWindowsWebLinks = true)
    {
        // The required property set is checked before any single value is read.
        EnsureProperties(value, PresentationSettingProperties);
        // Arguments are positional, so their order must match the record constructors. The five
        // optional flags and the trash retention days become null when absent, which keeps "not
        // given" apart from false or a number.
        return new ProjectPresentationSettingsState(
            new ProjectPresentationUiSettings(
                ReadPresentationEnum<ProjectWebExperienceProfile>(value, "webClientExperienceProfile"),
                ReadBoolean(value, "showNumbersInTree"),
                ReadSettingString(value, "testPlanRootNodeName"),
                ReadSettingString(value, "testUnitRootNodeName"),
                ReadSettingString(value, "requirementRootNodeName"),
                ReadSettingString(value, "workbookNodeName"),
                ReadBoolean(value, "prefixCopyText"),
                ReadBoolean(value, "showTestCaseIds"),
                ReadBoolean(value, "testContainersEnabled"),
                ReadBoolean(value, "requirementsEnabled"),
                ReadBoolean(value, "requirementFoldersEnabled"),
                ReadBoolean(value, "showAdditionalColumns"),
                ReadBoolean(value, "enableTestCaseDependencies"),
                ReadBoolean(value, "showChainedItems"),
                ReadBoolean(value, "showDetailTabs"),
                ReadBoolean(value, "showTestCaseAdvancedFields"),
                ReadBoolean(value, "showTestCasePrerequisites"),
                ReadBoolean(value, "showTestCaseSteps"),
                ReadBoolean(value, "showTestCaseExpectedResults"),
                ReadPresentationEnum<TextEditorMode>(value, "textEditorMode"),
                ReadBoolean(value, "useSpellchecking"),
                ReadBoolean(value, "isHtmlEditorToolbarVisible"),
                ReadBoolean(value, "allowHtmlEditorToolbarFontChange"),
                value.Property("showWindowsWebLinks") == null
                    ? showWindowsWebLinks
                    : ReadBoolean(value, "showWindowsWebLinks"),
                ReadOptionalBoolean(value, "exploratoryTestingEnabled"),
                ReadOptionalBoolean(value, "referenceBaselinesEnabled"),
                ReadOptionalBoolean(value, "reusableTestStepsEnabled"),
                ReadOptionalBoolean(value, "libraryHealthEnabled"),
                ReadOptionalBoolean(value, "commentsEnabled"),
                ReadTrashRetentionDays(value)),
            new ProjectPresentationDashboardSettings(
                ReadBoolean(value, "showDashboard"),
                ReadPresentationEnum<DashboardUsage>(value, "defaultDashboardForProject"),
                ReadPresentationEnum<DashboardUsage>(value, "defaultDashboardForTestContainers"),
                ReadPresentationEnum<DashboardUsage>(value, "defaultDashboardForTestEnvironments"),
                ReadPresentationEnum<DashboardUsage>(value, "defaultDashboardForTestPlans"),
                ReadPresentationEnum<DashboardUsage>(value, "defaultDashboardForTestRuns")));
    }

    /// <summary>
    /// An absent property gives null. A present property goes through the same `ReadBoolean` checks
    /// as a required one.
    /// </summary>
    private static bool? ReadOptionalBoolean(JObject value, string name)
    {
        return value.Property(name) == null ? null : ReadBoolean(value, name);
    }

    /// <summary>
    /// Absent gives null. A present value must be a JSON integer that fits in `int` and passes
    /// `ProjectSettings.IsValidTrashRetentionDays`, otherwise InvalidRequest.
    /// </summary>
    private static int? ReadTrashRetentionDays(JObject settings)
    {
        // `Property` is used rather than the indexer, so an explicit `"trashRetentionDays": null`
        // counts as present. Its token then has type Null and is rejected below instead of being
        // treated as absent.
        if (settings.Property("trashRetentionDays") == null)
        {
            return null;
        }
        var token = settings["trashRetentionDays"];
        // Only integer tokens pass: the string "30" and the float 30.0 both fail the type check,
        // and 3000000000 fails `int.TryParse`.
        if (token == null
            || token.Type != JTokenType.Integer
            || !int.TryParse(token.ToString(), out var days)
            || !ProjectSettings.IsValidTrashRetentionDays(days))
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }
        return days;
    }

    /// <summary>
    /// Writes the state in the shape that `ReadPresentationSettings` reads. `showWindowsWebLinks`
    /// is always written, so a round trip never falls back to that method's default.
    /// </summary>
    internal static JObject PresentationSettingsJson(ProjectPresentationSettingsState state)
    {
        var ui = state.Ui;
        var dashboard = state.Dashboard;
        // The profile enum is written with `ToString()`, while the other enums use
        // `DeclaredName()`. All are read back by the case-insensitive name parse in
        // `ReadPresentationEnum`.
        var value = new JObject
        {
            ["webClientExperienceProfile"] = ui.WebClientExperienceProfile.ToString(),
            ["showWindowsWebLinks"] = ui.ShowWindowsWebLinks,
            ["showNumbersInTree"] = ui.ShowNumbersInTree,
            ["testPlanRootNodeName"] = ui.TestPlanRootNodeName,
            ["testUnitRootNodeName"] = ui.TestUnitRootNodeName,
            ["requirementRootNodeName"] = ui.RequirementRootNodeName,
            ["workbookNodeName"] = ui.WorkbookNodeName,
            ["prefixCopyText"] = ui.PrefixCopyText,
            ["showTestCaseIds"] = ui.ShowTestCaseIds,
            ["testContainersEnabled"] = ui.TestContainersEnabled,
            ["requirementsEnabled"] = ui.RequirementsEnabled,
            ["requirementFoldersEnabled"] = ui.RequirementFoldersEnabled,
            ["showAdditionalColumns"] = ui.ShowAdditionalColumns,
            ["enableTestCaseDependencies"] = ui.EnableTestCaseDependencies,
            ["showChainedItems"] = ui.ShowChainedItems,
            ["showDetailTabs"] = ui.ShowDetailTabs,
            ["showTestCaseAdvancedFields"] = ui.ShowTestCaseAdvancedFields,
            ["showTestCasePrerequisites"] = ui.ShowTestCasePrerequisites,
            ["showTestCaseSteps"] = ui.ShowTestCaseSteps,
            ["showTestCaseExpectedResults"] = ui.ShowTestCaseExpectedResults,
            ["textEditorMode"] = ui.TextEditorMode.DeclaredName(),
            ["useSpellchecking"] = ui.UseSpellchecking,
            ["isHtmlEditorToolbarVisible"] = ui.IsHtmlEditorToolbarVisible,
            ["allowHtmlEditorToolbarFontChange"] = ui.AllowHtmlEditorToolbarFontChange,
            ["showDashboard"] = dashboard.ShowDashboard,
            ["defaultDashboardForProject"] = dashboard.DefaultForProject.DeclaredName(),
            ["defaultDashboardForTestContainers"] = dashboard.DefaultForTestContainers.DeclaredName(),
            ["defaultDashboardForTestEnvironments"] = dashboard.DefaultForTestEnvironments.DeclaredName(),
            ["defaultDashboardForTestPlans"] = dashboard.DefaultForTestPlans.DeclaredName(),
            ["defaultDashboardForTestRuns"] = dashboard.DefaultForTestRuns.DeclaredName()
        };
        // Optional values are added only when set, so a null stays absent in the JSON and reads
        // back as null.
        if (ui.ExploratoryTestingEnabled.HasValue)
        {
            value["exploratoryTestingEnabled"] = ui.ExploratoryTestingEnabled.Value;
        }
        if (ui.ReferenceBaselinesEnabled.HasValue)
        {
            value["referenceBaselinesEnabled"] = ui.ReferenceBaselinesEnabled.Value;
        }
        if (ui.ReusableTestStepsEnabled.HasValue)
        {
            value["reusableTestStepsEnabled"] = ui.ReusableTestStepsEnabled.Value;
        }
        if (ui.LibraryHealthEnabled.HasValue)
        {
            value["libraryHealthEnabled"] = ui.LibraryHealthEnabled.Value;
        }
        if (ui.TrashRetentionDays.HasValue)
        {
            value["trashRetentionDays"] = ui.TrashRetentionDays.Value;
        }
        if (ui.CommentsEnabled.HasValue)
        {
            value["commentsEnabled"] = ui.CommentsEnabled.Value;
        }
        return value;
    }

    /// <summary>
    /// Requires a JSON string of at most 500 characters. An empty string is accepted, while a JSON
    /// null, a number or a 501-character string gives InvalidRequest.
    /// </summary>
    private static string ReadSettingString(JObject value, string name)
    {
        var token = value[name];
        if (token == null || token.Type != JTokenType.String)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }
        // The `?? string.Empty` keeps the result non-null after the type check.
        var result = token.Value<string>() ?? string.Empty;
        if (result.Length > 500)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }
        return result;
    }

    /// <summary>
    /// Parses an enum by name, ignoring case. A missing property or a non-string token is rejected.
    /// </summary>
    private static TEnum ReadPresentationEnum<TEnum>(JObject value, string name)
        where TEnum : struct, Enum
    {
        var token = value[name];
        // `Enum.TryParse` also accepts numeric text such as "7" and comma lists such as "A,B".
        // `IsDefined` rejects any result that is not a single declared member, so "7" with no
        // member of that value fails.
        if (token == null || token.Type != JTokenType.String
            || !Enum.TryParse(token.Value<string>(), true, out TEnum result)
            || !Enum.IsDefined(result))
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }
        return result;
    }

    /// <summary>
    /// A new adapter is built on every call, using the resolver returned by
    /// `RequireProjectImportResolver`.
    /// </summary>
    private ProjectStandardsAdapter StandardsAdapter()
    {
        return new ProjectStandardsAdapter(RequireProjectImportResolver(), null);
    }

    /// <summary>
    /// Prepares a standards apply. The adapter's preview supplies both the stored fingerprint and
    /// the change summary shown to the caller.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectStandards(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        return ProjectStandardsApiContract.Execute(() =>
        {
            // The standard id and request are parsed from the raw arguments here and parsed again
            // from the stored copy at commit.
            var (standardId, request) = ProjectStandardsApiContract.Read(arguments);
            var preview = StandardsAdapter().Preview(project, user, standardId, request);
            // The arguments are deep-cloned, so later changes to the caller's JObject cannot alter
            // what the commit replays.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                "project.standards.apply",
                key,
                (JObject)arguments.DeepClone(),
                preview.Fingerprint,
                new JObject
                {
                    ["operation"] = "project.standards.apply",
                    ["entityType"] = "project-standard",
                    ["requiresExplicitCommit"] = true,
                    ["changes"] = JObject.FromObject(preview),
                    ["affectedObjectCount"] = preview.Items.Length + preview.Containers.Length
                },
                PreviewLifetime));
        });
    }

    /// <summary>
    /// Commits a standards apply from the draft alone and passes `Apply` the fingerprint captured
    /// at preview.
    /// </summary>
    private JObject CommitProjectStandards(Project project, User user, AiActionPreviewDraft draft)
    {
        return ProjectStandardsApiContract.Execute(() =>
        {
            var (standardId, request) = ProjectStandardsApiContract.Read(draft.Arguments);
            var receipt = StandardsAdapter().Apply(
                project,
                user,
                standardId,
                request,
                draft.TargetFingerprint);
            return new JObject
            {
                ["entityType"] = "project-standard",
                ["receipt"] = JObject.FromObject(receipt)
            };
        });
    }

    /// <summary>
    /// Looks up the recorded replay for the draft's standard and request and writes its receipt
    /// into `result`, replacing any earlier "receipt". A missing replay gives Conflict. It calls
    /// `ProjectStandardImportService` directly rather than the adapter.
    /// </summary>
    private static void ValidateProjectStandardsReplay(
        Project project,
        User user,
        AiActionPreviewDraft draft,
        JObject result)
    {
        ProjectStandardsApiContract.Execute(() =>
        {
            var (standardId, request) = ProjectStandardsApiContract.Read(draft.Arguments);
            var replay = ProjectStandardImportService.GetReplay(project, user, standardId, request)
                ?? throw new AiActionException(AiActionErrorCode.Conflict);
            result["receipt"] = JObject.FromObject(replay.Receipt);
            return true;
        });
    }

    /// <summary>
    /// Commits a user group create or update from the values the prepare step normalized into the
    /// draft arguments.
    /// </summary>
    private JObject CommitProjectUserGroupSave(
        Project project,
        User user,
        AiActionPreviewDraft draft,
        bool create)
    {
        // Create drafts are stored with group id 0, so this is 0 on the create path.
        var groupId = draft.Arguments["groupId"].Value<int>();
        if (create)
        {
            // For a create, the draft holds a fingerprint of the project's whole group set, so any
            // group change since the preview blocks the create.
            EnsureStructureUnchanged(
                ProjectUserGroupSetFingerprint(project),
                draft.TargetFingerprint);
        }
        else
        {
            // For an update, the group is resolved and validated again, and only its own
            // fingerprint is compared, so edits to other groups do not block it.
            var target = ProjectUserGroups.ResolveGroup(project, user, groupId);
            EnsureProjectUserGroupValidation(target, true);
            EnsureStructureUnchanged(
                ProjectUserGroupFingerprint(target.Group),
                draft.TargetFingerprint);
        }
        var result = ProjectUserGroups.Save(
            project,
            user,
            groupId,
            draft.Arguments["name"].Value<string>(),
            draft.Arguments["category"].Value<string>(),
            draft.Arguments["role"].Value<string>(),
            draft.Arguments["isActive"].Value<bool>());
        EnsureProjectUserGroupMutation(result);
        var group = result.Group;
        // The affected count is 1 only when `Save` reports a change, so an update that changes
        // nothing reports 0.
        return ProjectUserGroupResult(
            group,
            create
                ? AiActionLocalization.CreatedProjectUserGroup(group.Name ?? string.Empty)
                : AiActionLocalization.UpdatedProjectUserGroup(group.Name ?? string.Empty),
            result.Changed ? 1 : 0);
    }

    /// <summary>
    /// Deletes one group after the same resolve, validate and fingerprint checks as an update.
    /// </summary>
    private JObject CommitProjectUserGroupDelete(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        var groupId = draft.Arguments["groupId"].Value<int>();
        var target = ProjectUserGroups.ResolveGroup(project, user, groupId);
        EnsureProjectUserGroupValidation(target, true);
        var group = target.Group;
        EnsureStructureUnchanged(
            ProjectUserGroupFingerprint(group),
            draft.TargetFingerprint);
        // The title is captured before `DeleteMany`, so the message and result can still name the
        // group after it is removed.
        var title = group.Name ?? string.Empty;
        var result = ProjectUserGroups.DeleteMany(project, user, [groupId]);
        EnsureProjectUserGroupMutation(result);
        // Unlike `ProjectUserGroupResult`, this result has no "objectVersion", since no group is
        // left to fingerprint.
        return new JObject
        {
            ["message"] = AiActionLocalization.DeletedProjectUserGroup(title),
            ["entityType"] = "project-user-group",
            ["itemId"] = groupId,
            ["title"] = title,
            ["url"] = "/project/users",
            ["affectedObjectCount"] = 1
        };
    }

    /// <summary>
    /// Adds or removes group members; `remove` picks the direction for validation, the mutation and
    /// the message.
    /// </summary>
    private JObject CommitProjectUserGroupMembers(
        Project project,
        User user,
        AiActionPreviewDraft draft,
        bool remove)
    {
        var groupId = draft.Arguments["groupId"].Value<int>();
        var userIds = draft.Arguments["userIds"].Values<int>().ToArray();
        var validation = ProjectUserGroups.ValidateMembers(
            project, user, groupId, userIds, remove);
        EnsureProjectUserGroupValidation(validation, true);
        // The fingerprint covers the group and the users that validation returned. A change to
        // either since the preview stops the commit.
        EnsureStructureUnchanged(
            ProjectUserGroupMembershipFingerprint(validation.Group, validation.Users),
            draft.TargetFingerprint);
        var result = remove
            ? ProjectUserGroups.RemoveMembers(project, user, groupId, userIds)
            : ProjectUserGroups.AddMembers(project, user, groupId, userIds);
        EnsureProjectUserGroupMutation(result);
        var group = result.Group;
        // Counts come from `result.ChangedUsers`, not from the length of `userIds`.
        var message = remove
            ? AiActionLocalization.RemovedProjectUserGroupMembers(
                group.Name ?? string.Empty,
                result.ChangedUsers.Count)
            : AiActionLocalization.AddedProjectUserGroupMembers(
                group.Name ?? string.Empty,
                result.ChangedUsers.Count);
        return ProjectUserGroupResult(group, message, result.ChangedUsers.Count);
    }

    /// <summary>
    /// Builds the common success result for saves and member changes. "objectVersion" uses the same
    /// fingerprint that update prepare stores, so it reflects the group after the mutation.
    /// </summary>
    private static JObject ProjectUserGroupResult(UserGroup group, string message, int affected)
    {
        return new JObject
        {
            ["message"] = message,
            ["entityType"] = "project-user-group",
            ["itemId"] = group.ID,
            ["title"] = group.Name ?? string.Empty,
            ["url"] = "/project/users",
            ["objectVersion"] = ProjectUserGroupFingerprint(group),
            ["affectedObjectCount"] = affected
        };
    }

    /// <summary>
    /// Matches exactly the five capability ids handled by the two dispatch methods below, using
    /// ordinal string equality.
    /// </summary>
    private static bool IsProjectUserGroupWrite(string capabilityId)
    {
        return capabilityId == "project.user-group.create"
            || capabilityId == "project.user-group.update"
            || capabilityId == "project.user-group.delete"
            || capabilityId == "project.user-group.members.add"
            || capabilityId == "project.user-group.members.remove";
    }

    private AiActionPreviewHandle PrepareProjectUserGroupAction(
        string capabilityId,
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        // Member add and remove share one prepare method that takes the remove flag. Any other id
        // gives UnsupportedCapability.
        return capabilityId switch
        {
            "project.user-group.create" => PrepareProjectUserGroupCreate(project, user, actor, key, arguments),
            "project.user-group.update" => PrepareProjectUserGroupUpdate(project, user, actor, key, arguments),
            "project.user-group.delete" => PrepareProjectUserGroupDelete(project, user, actor, key, arguments),
            "project.user-group.members.add" => PrepareProjectUserGroupMembers(project, user, actor, key, arguments, false),
            "project.user-group.members.remove" => PrepareProjectUserGroupMembers(project, user, actor, key, arguments, true),
            _ => throw new AiActionException(AiActionErrorCode.UnsupportedCapability)
        };
    }

    private JObject CommitProjectUserGroupAction(
        string capabilityId,
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        // The same five ids map to their commit methods; add passes false and remove passes true.
        return capabilityId switch
        {
            "project.user-group.create" => CommitProjectUserGroupSave(project, user, draft, true),
            "project.user-group.update" => CommitProjectUserGroupSave(project, user, draft, false),
            "project.user-group.delete" => CommitProjectUserGroupDelete(project, user, draft),
            "project.user-group.members.add" => CommitProjectUserGroupMembers(project, user, draft, false),
            "project.user-group.members.remove" => CommitProjectUserGroupMembers(project, user, draft, true),
            _ => throw new AiActionException(AiActionErrorCode.UnsupportedCapability)
        };
    }

    /// <summary>
    /// Prepares a group create. No group id is taken, and validation runs with id 0.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserGroupCreate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        EnsureProperties(arguments, "name", "category", "role", "isActive");
        // No existing group is passed, since none exists yet.
        var values = ReadProjectUserGroupValues(arguments, null);
        var validation = ProjectUserGroups.ValidateSave(
            project,
            user,
            0,
            values.Name,
            values.Category,
            values.Role,
            values.IsActive);
        EnsureProjectUserGroupValidation(validation, false);
        // Every "before" value is empty because the group does not yet exist.
        var changes = new JArray
        {
            Change("name", string.Empty, validation.Name),
            Change("category", string.Empty, validation.Category),
            Change("role", string.Empty, validation.Role.ToString()),
            Change("isActive", string.Empty, ProjectUserGroupActiveText(validation.IsActive))
        };
        var preview = ProjectUserGroupPreview(
            "create",
            validation.Name,
            AiActionLocalization.PreviewCreateProjectUserGroup(validation.Name),
            1,
            changes);
        // Stores the validated values rather than the raw arguments, and a fingerprint of the full
        // group set for the commit to compare against.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.user-group.create",
            key,
            ProjectUserGroupArguments(0, validation),
            ProjectUserGroupSetFingerprint(project),
            preview,
            PreviewLifetime));
    }

    /// <summary>
    /// Prepares an update of one existing group. The group is resolved before values are read
    /// because `ReadProjectUserGroupValues` receives it.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserGroupUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        EnsureProperties(arguments, "groupId", "name", "category", "role", "isActive");
        var groupId = ReadProjectUserGroupId(arguments);
        var target = ProjectUserGroups.ResolveGroup(project, user, groupId);
        EnsureProjectUserGroupValidation(target, false);
        var group = target.Group;
        var values = ReadProjectUserGroupValues(arguments, group);
        var validation = ProjectUserGroups.ValidateSave(
            project,
            user,
            groupId,
            values.Name,
            values.Category,
            values.Role,
            values.IsActive);
        EnsureProjectUserGroupValidation(validation, false);
        // Each change pairs the group's current text with the validated text. The role uses
        // `ToString()` on both sides, so the compare below sees like with like.
        var changes = new JArray
        {
            Change("name", group.Name ?? string.Empty, validation.Name),
            Change("category", group.UICategoryName ?? string.Empty, validation.Category),
            Change("role", group.Role.ToString(), validation.Role.ToString()),
            Change("isActive", ProjectUserGroupActiveText(group.IsActive), ProjectUserGroupActiveText(validation.IsActive))
        };
        // Counts the entries whose "before" and "after" differ by ordinal compare. With only the
        // category changed this is 1, and with no edits it is 0.
        var changedCount = changes.Children<JObject>().Count(change =>
            !string.Equals(
                (string?)change["before"],
                (string?)change["after"],
                StringComparison.Ordinal));
        // The preview reports 1 affected object whenever any field differs, not the number of
        // changed fields. The stored fingerprint is for this group alone.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.user-group.update",
            key,
            ProjectUserGroupArguments(groupId, validation),
            ProjectUserGroupFingerprint(group),
            ProjectUserGroupPreview(
                "update",
                validation.Name,
                AiActionLocalization.PreviewUpdateProjectUserGroup(validation.Name),
                changedCount == 0 ? 0 : 1,
                changes),
            PreviewLifetime));
    }
}
