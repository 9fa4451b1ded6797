/*
 * Prepares and commits AI-proposed changes to project users and quality lenses. Each Prepare
 * method checks the JSON arguments, resolves the target and builds a preview object. It then
 * registers a draft in _previewStore holding the resolved execution arguments, a target
 * fingerprint and the preview. The quality-lens Commit methods re-read those draft arguments and
 * re-check permission, fingerprint or version before writing to the lens store. Failures surface
 * as AiActionException, and state that changed between preview and commit is reported as
 * PreviewStale.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.QualityLenses;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService {
    /// <summary>
    /// Both boolean properties are required here, while missing string properties fall back to the
    /// user's current values. The preview and stored arguments are built from the values returned
    /// by ValidateSafeSave, not from the raw input.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments) {
        EnsureProperties(arguments, "userId", "samName", "name", "email",
            "category", "isActive", "allowImplicitWindowsUserLogin");
        var userId = ReadProjectUserId(arguments);
        var current = ProjectUsers.ResolveLocalUser(project, user, userId);
        // Resolving the user is validated first, so an unknown or inaccessible user fails before
        // any value is read.
        EnsureProjectUserValidation(current);
        var localUser = current.User;
        // Passing the current user as fallback means an omitted "email" keeps the existing address
        // instead of clearing it.
        var values = ReadProjectUserValues(arguments, localUser);
        var validation = ProjectUsers.ValidateSafeSave(project, user, userId,
            values.SamName, values.Name, values.Email, values.Category,
            values.IsActive, values.AllowImplicitWindowsUserLogin);
        EnsureProjectUserValidation(validation);
        // Each entry compares before and after as display text, so the booleans are rendered
        // through the localized active or inactive wording.
        var fields = new JArray(
            Change("userName",
                localUser.SamName ?? "",
                validation.SamName),
            Change("userDisplayName",
                localUser.Name ?? "",
                validation.Name),
            Change("userEmail",
                localUser.EMail ?? "",
                validation.Email),
            Change("userCategory",
                localUser.UICategoryName ?? "",
                validation.Category),
            Change("userActive",
                ProjectUserActiveText(localUser.IsActive),
                ProjectUserActiveText(validation.IsActive)),
            Change("userImplicitWindowsLogin",
                ProjectUserActiveText(localUser.AllowImplicitWindowsUserLogin),
                ProjectUserActiveText(
                    validation.AllowImplicitWindowsUserLogin)));
        // Keeps only entries whose before and after strings differ ordinally, so a case-only
        // change such as "jdoe" to "JDoe" still counts. Each kept entry is deep-cloned so the new
        // array holds its own tokens.
        var changes = new JArray(fields
            .Children<JObject>()
            .Where(change => !string.Equals(
                change["before"]?.Value<string>(),
                change["after"]?.Value<string>(),
                StringComparison.Ordinal))
            .Select(change => change.DeepClone()));
        var title = ProjectUserTitle(validation.Name, validation.SamName);
        // The affected count is 0 when no field differs and otherwise 1, since a single user is
        // targeted; for example, only an email change gives one entry and a count of 1.
        var preview = ProjectUserPreview("update", title,
            AiActionLocalization.PreviewUpdateProjectUser(title),
            changes.Count == 0 ? 0 : 1, changes);
        // The fingerprint captures the user as it was when previewed and is stored as the draft's
        // target fingerprint.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor, "project.user.update", key,
            ProjectUserArguments(userId, validation),
            ProjectUserFingerprint(localUser), preview, PreviewLifetime));
    }

    /// <summary>
    /// Only the user id is read; no field values are involved, so the preview carries an empty
    /// change list and an affected count of 1.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectUserDelete(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments) {
        EnsureProperties(arguments, "userId");
        var validation = ProjectUsers.ResolveLocalUser(project, user,
            ReadProjectUserId(arguments));
        EnsureProjectUserValidation(validation);
        var target = validation.User;
        // The acting user cannot delete their own account; this is rejected as invalid arguments
        // before any draft is stored.
        if (target.ID == user.ID)
            throw new AiActionException(
                AiActionErrorCode.InvalidArguments,
                AiActionLocalization.InvalidProjectUser);
        var title = ProjectUserTitle(target.Name, target.SamName);
        var preview = ProjectUserPreview("delete", title,
            AiActionLocalization.PreviewDeleteProjectUser(title),
            1, new JArray());
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor, "project.user.delete", key,
            new JObject { ["userId"] = target.ID },
            ProjectUserFingerprint(target), preview, PreviewLifetime));
    }

    /// <summary>
    /// All project-user previews carry the Administrative risk class and require an explicit
    /// commit.
    /// </summary>
    private static JObject ProjectUserPreview(string operation, string title,
        string summary, int affected, JArray changes) =>
        new() {
            ["summary"] = summary,
            ["operation"] = operation,
            ["entityType"] = "project-user",
            ["title"] = title,
            ["affectedObjectCount"] = affected,
            ["riskClass"] = AiActionRiskClass.Administrative.ToString(),
            ["requiresExplicitCommit"] = true,
            ["changes"] = changes
        };

    /// <summary>
    /// Execution arguments hold the validated values, so what is later executed matches what the
    /// preview showed.
    /// </summary>
    private static JObject ProjectUserArguments(int userId,
        ProjectUserAccountValidation validation) =>
        new() {
            ["userId"] = userId,
            ["samName"] = validation.SamName,
            ["name"] = validation.Name,
            ["email"] = validation.Email,
            ["category"] = validation.Category,
            ["isActive"] = validation.IsActive,
            ["allowImplicitWindowsUserLogin"] =
                validation.AllowImplicitWindowsUserLogin
        };

    /// <summary>
    /// Both flags must be present and be JSON booleans; a missing flag or the string "true" is
    /// rejected. With a null fallback, omitted strings become "".
    /// </summary>
    private static ProjectUserInput ReadProjectUserValues(JObject arguments,
        User? fallback) {
        var activeToken = arguments["isActive"];
        var implicitToken = arguments["allowImplicitWindowsUserLogin"];
        if (activeToken is not { Type: JTokenType.Boolean }
            || implicitToken is not { Type: JTokenType.Boolean })
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return new ProjectUserInput(
            ReadProjectUserString(arguments, "samName", fallback?.SamName),
            ReadProjectUserString(arguments, "name", fallback?.Name),
            ReadProjectUserString(arguments, "email", fallback?.EMail),
            ReadProjectUserString(arguments, "category",
                fallback?.UICategoryName),
            activeToken.Value<bool>(),
            implicitToken.Value<bool>());
    }

    /// <summary>
    /// An absent property yields the fallback or "", while a present one must be a JSON string; an
    /// explicit JSON null has type Null and is rejected.
    /// </summary>
    private static string ReadProjectUserString(JObject arguments, string name,
        string? fallback) {
        var token = arguments[name];
        if (token is null) return fallback ?? "";
        if (token.Type != JTokenType.String)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return token.Value<string>() ?? "";
    }

    /// <summary>
    /// The id must be a JSON integer in 1..int.MaxValue. Parsing its text as long catches
    /// out-of-range values before Value&lt;int&gt;() runs: 0 and -5 fail the range check,
    /// 3000000000 exceeds int.MaxValue, and a value beyond long fails TryParse.
    /// </summary>
    private static int ReadProjectUserId(JObject arguments) {
        var token = arguments["userId"];
        if (token is not { Type: JTokenType.Integer }
            || !long.TryParse(token.ToString(), out var id) || id is <= 0 or > int.MaxValue)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return token.Value<int>();
    }

    /// <summary>
    /// Users are ordered by ID first, so the hash depends on the set of users and their states, not
    /// on the order GetAllUsers returns them.
    /// </summary>
    private static string ProjectUserSetFingerprint(Project project) =>
        HashFingerprint(project.UserManager.GetAllUsers()
            .OrderBy(candidate => candidate.ID)
            .Select(ProjectUserFingerprint)
            .ToArray());

    /// <summary>
    /// Includes fields this action cannot edit, such as the LDAP flag, import configuration and
    /// group membership, so any of them changing alters the fingerprint. Invariant culture keeps
    /// the text independent of the thread culture. Group IDs are sorted and hashed into one nested
    /// value.
    /// </summary>
    private static string ProjectUserFingerprint(User user) =>
        HashFingerprint(
            user.ID.ToString(CultureInfo.InvariantCulture),
            user.SamName ?? "",
            user.Name ?? "",
            user.EMail ?? "",
            user.UICategoryName ?? "",
            user.IsActive.ToString(CultureInfo.InvariantCulture),
            user.AllowImplicitWindowsUserLogin
                .ToString(CultureInfo.InvariantCulture),
            user.IsLdapUser.ToString(CultureInfo.InvariantCulture),
            user.ImportConfigurationID.ToString("N"),
            HashFingerprint(user.Groups.OrderBy(group => group.ID)
                .Select(group => group.ID.ToString(
                    CultureInfo.InvariantCulture))
                .ToArray()));

    /// <summary>
    /// Uses the display name unless it is null or whitespace, then the SAM name, then ""; a name of
    /// "  " with SAM name "jdoe" gives "jdoe".
    /// </summary>
    private static string ProjectUserTitle(string? name, string? samName) =>
        string.IsNullOrWhiteSpace(name) ? samName ?? "" : name;

    private static string ProjectUserActiveText(bool active) =>
        active ? AiActionLocalization.Active : AiActionLocalization.Inactive;

    /// <summary>
    /// The committing flag only changes how UserNotFound and LicenseLimit are mapped. A missing
    /// message is replaced by a localized one chosen by the code.
    /// </summary>
    private static void EnsureProjectUserValidation(
        ProjectUserAccountValidation validation,
        bool committing = false) {
        if (validation.IsSuccess)
            return;
        throw new AiActionException(
            ProjectUserError(validation.Code, committing),
            validation.Message ?? ProjectUserErrorMessage(validation.Code));
    }

    /// <summary>
    /// Mutation results are always mapped as committing.
    /// </summary>
    private static void EnsureProjectUserMutation(
        ProjectUserAccountMutationResult result) {
        if (result.IsSuccess)
            return;
        throw new AiActionException(
            ProjectUserError(result.Code, committing: true),
            result.Message ?? ProjectUserErrorMessage(result.Code));
    }

    /// <summary>
    /// At commit time a vanished user or a reached license limit means the preview no longer holds,
    /// so both map to PreviewStale. Before commit, UserNotFound is CapabilityNotFound and
    /// LicenseLimit falls through to InvalidArguments.
    /// </summary>
    private static AiActionErrorCode ProjectUserError(
        ProjectUserAccountCode code, bool committing) =>
        code switch {
            ProjectUserAccountCode.Denied or
            ProjectUserAccountCode.ExternalUserReadOnly =>
                AiActionErrorCode.Authorization,
            ProjectUserAccountCode.UserNotFound =>
                committing
                    ? AiActionErrorCode.PreviewStale
                    : AiActionErrorCode.CapabilityNotFound,
            ProjectUserAccountCode.LicenseLimit when committing =>
                AiActionErrorCode.PreviewStale,
            ProjectUserAccountCode.CurrentUserProtected =>
                AiActionErrorCode.InvalidArguments,
            _ => AiActionErrorCode.InvalidArguments
        };

    /// <summary>
    /// Only two codes have dedicated texts; every other code uses the generic invalid-user message.
    /// </summary>
    private static string ProjectUserErrorMessage(
        ProjectUserAccountCode code) =>
        code switch {
            ProjectUserAccountCode.UserNotFound =>
                AiActionLocalization.ProjectUserNotFound,
            ProjectUserAccountCode.ExternalUserReadOnly =>
                AiActionLocalization.ExternalProjectUserReadOnly,
            _ => AiActionLocalization.InvalidProjectUser
        };

    /// <summary>
    /// The lens id is generated here and carried in the execution arguments, so the commit creates
    /// the lens under the id the preview was built for. With no existing entity to hash, the
    /// fingerprint is the constant "quality-lens-collection".
    /// </summary>
    private AiActionPreviewHandle PrepareQualityLensCreate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments) {
        EnsureProperties(arguments, "title", "visibility", "displayMode", "plan");
        var store = RequireQualityLensStore();
        // At or above AiVariantLimit lenses for the project, creation is refused; the commit
        // repeats this check because others may be created in between.
        if (store.Count(project.UniqueIDAsString) >= AiVariantLimit)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        var title = ReadLensTitle(arguments);
        var visibility = ReadVisibility(arguments);
        // Permission for the requested visibility is checked here and again at commit.
        EnsureCanPublish(visibility, user);
        var displayMode = ReadDisplayMode(arguments);
        var plan = ReadPlan(arguments["plan"]);
        var lensId = Guid.NewGuid();
        var executionPreview = CreateLensPreview("create", title, visibility,
            AiActionLocalization.PreviewCreateQualityLens(title),
            AiActionRiskClass.ProjectWrite);
        var executionArguments = new JObject {
            ["lensId"] = lensId,
            ["title"] = title,
            ["visibility"] = visibility.ToString(),
            ["displayMode"] = displayMode.ToString(),
            ["plan"] = JObject.FromObject(plan)
        };
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.quality-lens.create",
            idempotencyKey,
            executionArguments,
            "quality-lens-collection",
            executionPreview,
            PreviewLifetime));
    }

    /// <summary>
    /// Omitted title, visibility, displayMode or plan keep the lens's current value, and
    /// expectedVersionId must equal the current VersionId or PreviewStale is thrown. Only title and
    /// visibility are listed as changes, unfiltered.
    /// </summary>
    private AiActionPreviewHandle PrepareQualityLensUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments) {
        EnsureProperties(arguments, "lensId", "expectedVersionId", "title",
            "visibility", "displayMode", "plan");
        var lens = ResolveLens(project, ReadGuid(arguments, "lensId"));
        EnsureCanMutate(lens, user);
        var expectedVersion = ReadGuid(arguments, "expectedVersionId");
        if (lens.VersionId != expectedVersion)
            throw new AiActionException(AiActionErrorCode.PreviewStale);
        var title = arguments["title"] is null ? lens.Title : ReadLensTitle(arguments);
        var visibility = arguments["visibility"] is null
            ? lens.Visibility : ReadVisibility(arguments);
        // The check runs even when visibility is unchanged, so it also applies to an existing
        // visibility.
        EnsureCanPublish(visibility, user);
        var displayMode = arguments["displayMode"] is null
            ? lens.DisplayMode : ReadDisplayMode(arguments);
        var plan = arguments["plan"] is null
            ? lens.Plan : ReadPlan(arguments["plan"]);
        var changedFields = new JArray(
            Change("title", lens.Title, title),
            Change("visibility", VisibilityText(lens.Visibility),
                VisibilityText(visibility)));
        var executionPreview = CreateLensPreview("update", title, visibility,
            AiActionLocalization.PreviewUpdateQualityLens(title),
            AiActionRiskClass.ProjectWrite);
        executionPreview["changes"] = changedFields;
        // Stores the fully resolved values, so the commit replaces every field without merging
        // again.
        var executionArguments = new JObject {
            ["lensId"] = lens.LensId,
            ["expectedVersionId"] = expectedVersion,
            ["title"] = title,
            ["visibility"] = visibility.ToString(),
            ["displayMode"] = displayMode.ToString(),
            ["plan"] = JObject.FromObject(plan)
        };
        // The lens fingerprint is recorded so the commit can compare it through
        // EnsureTargetUnchanged.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.quality-lens.update",
            idempotencyKey,
            executionArguments,
            LensFingerprint(lens),
            executionPreview,
            PreviewLifetime));
    }

    /// <summary>
    /// Uses the same version check as update; the preview uses the Destructive risk class and the
    /// lens's current title and visibility.
    /// </summary>
    private AiActionPreviewHandle PrepareQualityLensDelete(
        Project project,
        User user,
        AiActionActorBinding actor,
        string idempotencyKey,
        JObject arguments) {
        EnsureProperties(arguments, "lensId", "expectedVersionId");
        var lens = ResolveLens(project, ReadGuid(arguments, "lensId"));
        EnsureCanMutate(lens, user);
        var expectedVersion = ReadGuid(arguments, "expectedVersionId");
        if (lens.VersionId != expectedVersion)
            throw new AiActionException(AiActionErrorCode.PreviewStale);
        var executionArguments = new JObject {
            ["lensId"] = lens.LensId,
            ["expectedVersionId"] = expectedVersion
        };
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.quality-lens.delete",
            idempotencyKey,
            executionArguments,
            LensFingerprint(lens),
            CreateLensPreview("delete", lens.Title, lens.Visibility,
                AiActionLocalization.PreviewDeleteQualityLens(lens.Title),
                AiActionRiskClass.Destructive),
            PreviewLifetime));
    }

    /// <summary>
    /// Relies on the argument shape written by PrepareQualityLensCreate; enum names written with
    /// ToString are parsed back with Enum.Parse. A limit reached since the preview is reported as
    /// PreviewStale instead of InvalidArguments.
    /// </summary>
    private JObject CommitQualityLensCreate(Project project, User user,
        AiActionPreviewDraft draft) {
        var store = RequireQualityLensStore();
        if (store.Count(project.UniqueIDAsString) >= AiVariantLimit)
            throw new AiActionException(AiActionErrorCode.PreviewStale);
        var title = draft.Arguments["title"]!.Value<string>()!;
        var visibility = Enum.Parse<QualityLensVisibility>(
            draft.Arguments["visibility"]!.Value<string>()!);
        EnsureCanPublish(visibility, user);
        var timestamp = _timeProvider.GetUtcNow().UtcDateTime;
        // The owner is the committing user's ID as invariant text. A fresh VersionId is issued,
        // and the created and modified times share one timestamp.
        var lens = new QualityLensDefinition(
            draft.Arguments["lensId"]!.Value<Guid>(), "quality-lens/v1", project.UniqueIDAsString, user.ID.ToString(CultureInfo.InvariantCulture), visibility, title,
            ReadPlan(draft.Arguments["plan"]),
            Enum.Parse<QualityLensDisplayMode>(
                draft.Arguments["displayMode"]!.Value<string>()!), Guid.NewGuid(), timestamp, timestamp);
        store.Create(lens);
        return LensResult(lens,
            AiActionLocalization.CreatedQualityLens(title));
    }

    private JObject CommitQualityLensUpdate(Project project, User user,
        AiActionPreviewDraft draft) {
        // The lens is looked up again because it may have been deleted or changed since the
        // preview.
        var lens = ResolveLens(project,
            draft.Arguments["lensId"]!.Value<Guid>());
        EnsureCanMutate(lens, user);
        EnsureTargetUnchanged(lens, draft.TargetFingerprint);
        var visibility = Enum.Parse<QualityLensVisibility>(
            draft.Arguments["visibility"]!.Value<string>()!);
        EnsureCanPublish(visibility, user);
        // The with-expression copies the lens and replaces the editable fields, a new VersionId
        // and the modification time, leaving the other fields as they were.
        var updated = lens with {
            Title = draft.Arguments["title"]!.Value<string>()!,
            Visibility = visibility,
            DisplayMode = Enum.Parse<QualityLensDisplayMode>(
                draft.Arguments["displayMode"]!.Value<string>()!),
            Plan = ReadPlan(draft.Arguments["plan"]),
            VersionId = Guid.NewGuid(),
            ModifiedUtc = _timeProvider.GetUtcNow().UtcDateTime
        };
        // The previous VersionId is passed as the expected version; a false result means another
        // write won, reported as PreviewStale.
        if (!RequireQualityLensStore().Update(updated, lens.VersionId))
            throw new AiActionException(AiActionErrorCode.PreviewStale);
        return LensResult(updated,
            AiActionLocalization.UpdatedQualityLens(updated.Title));
    }

    /// <summary>
    /// Checks permission and the fingerprint first, then deletes only if the stored VersionId still
    /// matches.
    /// </summary>
    private JObject CommitQualityLensDelete(Project project, User user,
        AiActionPreviewDraft draft) {
        var lens = ResolveLens(project,
            draft.Arguments["lensId"]!.Value<Guid>());
        EnsureCanMutate(lens, user);
        EnsureTargetUnchanged(lens, draft.TargetFingerprint);
        if (!RequireQualityLensStore().Delete(lens.LensId, project.UniqueIDAsString,
                lens.VersionId))
            throw new AiActionException(AiActionErrorCode.PreviewStale);
        // The result points the client at the quality-lens list, since the deleted lens has no
        // page of its own.
        return new JObject {
            ["message"] = AiActionLocalization.DeletedQualityLens(lens.Title),
            ["entityType"] = "quality-lens",
            ["lensId"] = lens.LensId,
            ["url"] = "/project/quality-lenses"
        };
    }

    /// <summary>
    /// A null lens store is reported as DependencyUnavailable instead of a null reference.
    /// </summary>
    private IQualityLensStore RequireQualityLensStore() =>
        _qualityLensStore
        ?? throw new AiActionException(
            AiActionErrorCode.DependencyUnavailable);

    /// <summary>
    /// The lookup is scoped to the project's unique id, so a lens id from another project yields
    /// CapabilityNotFound.
    /// </summary>
    private QualityLensDefinition ResolveLens(Project project, Guid lensId) =>
        RequireQualityLensStore().GetProjectScoped(lensId,
            project.UniqueIDAsString) ?? throw new AiActionException(AiActionErrorCode.CapabilityNotFound);

    /// <summary>
    /// Permission to change a lens is decided by QualityLensAccessPolicy.CanMutate; a refusal is
    /// reported as an Authorization error.
    /// </summary>
    private static void EnsureCanMutate(
        QualityLensDefinition lens, User user) {
        if (!QualityLensAccessPolicy.CanMutate(lens, user))
            throw new AiActionException(AiActionErrorCode.Authorization);
    }
}
