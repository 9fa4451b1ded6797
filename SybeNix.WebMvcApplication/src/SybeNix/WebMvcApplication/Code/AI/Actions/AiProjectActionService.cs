/*
 * Builds and commits AI-proposed project actions in two steps: a prepare step validates arguments,
 * reads the current target and stores a preview draft with a fingerprint of that target, and a
 * commit step reads the target again and refuses to act if the fingerprint no longer matches. This
 * part handles acceptance-invitation revokes and the Change-Intelligence document. Helpers parse
 * bounded argument values, map store and domain failures onto AiActionErrorCode values, and write
 * an audit event after a commit. Permission checks run again at commit time because the commit
 * step reads everything afresh for the current user.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ChangeIntelligence;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Runs invitation and review context commands only after exact preview confirmation and permission revalidation.</summary>
public sealed partial class AiProjectActionService
{
    private const string PlannedTestUnitEntityType = "planned-test-unit";
    private const string PlannedTestCaseEntityType = "planned-test-case";
    private const string ProjectConfigurationEntityType = "project-configuration";
    private const int MaximumActionDescriptionLength = 100000;
    private const string RequirementDocumentParentKind = "document";
    private const string RequirementChapterParentKind = "chapter";
    private const string ReviewEntityType = "review";
    private const string PredefinedTestEnvironmentEntityType = "predefined-test-environment";
    private const string TestEnvironmentEntityType = "test-environment";
    private const string TestEnvironmentPolicyEntityType = "test-environment-policy";
    private const string AllowedTestEnvironmentsEntityType = "allowed-test-environments";
    private const string PredefinedTestEnvironmentItemKind = "predefined-test-environment";
    private const string TestEnvironmentItemKind = "test-environment";
    private const int AiVariantLimit = 100;
    private const int AiQuickRowLimit = 200;
    private const int AiTextFieldLimit = 100000;
    private const int AiStructuredPayloadLimit = 1000000;
    private const string TestContainerEntityType = "test-container";
    private const string TestPlanEntityType = "test-plan";
    private const string TestContainerItemKind = "container";
    private const string TestPlanItemKind = "plan";
    private readonly AiActionPreviewStore _previewStore;
    private readonly IAiAuditStore _auditStore;
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<AiProjectActionService> _logger;
    private readonly AiActionAttachmentStagingService _attachmentStagingService;
    private readonly IQualityLensStore _qualityLensStore;
    private readonly ProjectAiKnowledgeGuidelineEditorService _knowledgeGuidelineEditor;
    private readonly TestLibraryProjectImportSourceResolver _projectImportSourceResolver;
    private readonly ProjectPresentationSettingsService PresentationSettings;

    /// <summary>Stores an invitation revoke preview that requires explicit commit.</summary>
    private AiActionPreviewHandle PrepareAcceptanceInvitationRevoke(
        Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        EnsureProperties(arguments, "snapshotId", "invitationId");
        var invitation = ReadAcceptanceInvitation(project, user, arguments);
        // The draft keeps a deep clone of the arguments, so later edits to the caller's JObject
        // cannot change what commit replays. The fingerprint of the invitation as read now becomes
        // the draft's TargetFingerprint, which commit checks against a fresh read.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.release-review.invitation-revoke",
            key,
            (JObject)arguments.DeepClone(),
            InvitationFingerprint(invitation),
            new JObject
            {
                ["summary"] = ReleaseReviewLocalization.Get("Title"),
                ["operation"] = "project.release-review.invitation-revoke",
                ["requiresExplicitCommit"] = true,
                ["invitation"] = JObject.FromObject(invitation),
                ["affectedObjectCount"] = 1
            },
            PreviewLifetime));
    }

    /// <summary>Revokes after rereading the invitation source under current project permissions.</summary>
    private static JObject CommitAcceptanceInvitationRevoke(Project project, User user, AiActionPreviewDraft draft)
    {
        // The invitation is read again from the stored arguments under the current user. If it was
        // deleted or access was lost since the preview, this surfaces as NotFound or
        // PermissionDenied before anything is revoked.
        var invitation = ReadAcceptanceInvitation(project, user, draft.Arguments);
        // The fresh fingerprint and the one captured at prepare time are checked against each
        // other. Any change to any field of the invitation summary between preview and commit
        // gives a different hash string here.
        EnsureStructureUnchanged(InvitationFingerprint(invitation), draft.TargetFingerprint);
        try
        {
            // Only these two store exceptions become action error codes. Any other exception type
            // propagates unchanged to the caller.
            return JObject.FromObject(new ReleaseAcceptanceInvitationStore().Revoke(project, user, invitation.Id));
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.PermissionDenied, exception);
        }
        catch (ReleaseReviewConflictException exception)
        {
            throw new AiActionException(AiActionErrorCode.Conflict, exception);
        }
    }

    /// <summary>Resolves a snapshot/invitation pair from GUID strings in the action arguments.</summary>
    private static ReleaseAcceptanceInvitationSummary ReadAcceptanceInvitation(
        Project project, User user, JObject arguments)
    {
        // Both IDs must be JSON strings in hyphenated "D" form and must not be Guid.Empty. JSON
        // numbers, braced or compact GUIDs, and the all-zero GUID all end as InvalidRequest before
        // the store is touched.
        if (arguments["snapshotId"] is not { Type: JTokenType.String }
            || arguments["invitationId"] is not { Type: JTokenType.String }
            || !Guid.TryParseExact(arguments.Value<string>("snapshotId"), "D", out var snapshotId)
            || snapshotId == Guid.Empty
            || !Guid.TryParseExact(arguments.Value<string>("invitationId"), "D", out var invitationId)
            || invitationId == Guid.Empty)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        try
        {
            // The invitation is located by listing what this user may see for the snapshot and
            // matching the ID, so an invitation that is hidden from the user reads as NotFound.
            return new ReleaseAcceptanceInvitationStore().List(project, user, snapshotId)
                .SingleOrDefault(item => item.Id == invitationId)
                ?? throw new AiActionException(AiActionErrorCode.NotFound);
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new AiActionException(AiActionErrorCode.PermissionDenied, exception);
        }
        catch (ReleaseReviewConflictException exception)
        {
            throw new AiActionException(AiActionErrorCode.Conflict, exception);
        }
    }

    /// <summary>Fingerprints the whole invitation summary so a changed invitation cannot reuse an old preview.</summary>
    private static string InvitationFingerprint(ReleaseAcceptanceInvitationSummary invitation) =>
        HashFingerprint(JObject.FromObject(invitation).ToString(Newtonsoft.Json.Formatting.None));

    /// <summary>Audits a committed project action, tolerating an audit outage without failing the action.</summary>
    private Guid? AuditBestEffort(
        Project project, User user, AiActionActorBinding actor, AiCapabilityDefinition capability,
        AiActionPreviewDraft draft, JObject result)
    {
        // One new GUID serves both as the event ID and, in "N" form (32 hex digits, no hyphens),
        // as the correlation ID.
        var eventId = Guid.NewGuid();
        try
        {
            // The asynchronous write is blocked on with no cancellation. Any exception from
            // building or writing the event is caught below, logged and turned into null, so an
            // action that has already been committed is never reported as failed because of
            // auditing.
            _auditStore.WriteAsync(new AiAuditEvent
            {
                EventId = eventId,
                TimeStampUtc = _timeProvider.GetUtcNow().UtcDateTime,
                EventKind = "project-action-committed",
                ScenarioId = "garravio.ai.project-action",
                ProjectReference = project.UniqueIDAsString,
                UserReference = user.ID.ToString(CultureInfo.InvariantCulture),
                CorrelationId = eventId.ToString("N"),
                Metadata = new Dictionary<string, string>
                {
                    ["capabilityId"] = capability.Id,
                    ["capabilityVersion"] = capability.Version.ToString(CultureInfo.InvariantCulture),
                    ["riskClass"] = capability.RiskClass.ToString(),
                    ["surface"] = actor.Surface.DeclaredName(),
                    ["confirmation"] = "explicit-preview-commit",
                    ["policy"] = "installation+project+credential-scope+domain-permission",
                    ["outcome"] = "committed",
                    ["payloadHash"] = HashForAudit(draft.Arguments.ToString(Newtonsoft.Json.Formatting.None)),
                    ["targetFingerprintHash"] = HashForAudit(draft.TargetFingerprint),
                    ["entityType"] = result["entityType"]?.Value<string>() ?? capability.EntityType,
                    ["targetReference"] = ReadTargetReference(result)
                }
            }, CancellationToken.None).GetAwaiter().GetResult();
            return eventId;
        }
        catch (Exception exception)
        {
            _logger.LogWarning(
                exception,
                "Could not write audit metadata for project action {CapabilityId} in project {ProjectId}.",
                capability.Id,
                project.UniqueIDAsString);
            return null;
        }
    }

    /// <summary>
    /// Picks the audit target reference in a fixed order. An integer itemId becomes invariant text,
    /// for example 42 gives "42". A GUID token, or a string that parses as a GUID, is normalized to
    /// lowercase "D" form. Any other itemId falls through to lensId, and an empty string is
    /// returned when neither yields a value.
    /// </summary>
    private static string ReadTargetReference(JObject result)
    {
        var itemId = result["itemId"];
        if (itemId is { Type: JTokenType.Integer })
        {
            return Convert.ToString(((JValue)itemId).Value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        if (itemId is { Type: JTokenType.Guid })
        {
            return itemId.Value<Guid>().ToString("D");
        }

        if (itemId is { Type: JTokenType.String } &&
            Guid.TryParse(itemId.Value<string>(), out var itemGuid))
        {
            return itemGuid.ToString("D");
        }

        var lensId = result["lensId"];
        return lensId?.Value<Guid?>()?.ToString("D") ?? string.Empty;
    }

    private static string HashForAudit(string value)
    {
        // Produces 64 uppercase hex characters from the UTF-8 bytes of the input.
        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(value));
        return Convert.ToHexString(bytes);
    }

    /// <summary>Reads and decodes the current persisted Change-Intelligence document.</summary>
    private static ProjectChangeIntelligenceDocument LoadChangeIntelligence(Project project)
    {
        // A load that is invalid or has no document is reported as Conflict, because no action can
        // be previewed or committed against persisted state that cannot be decoded.
        var result = new ProjectChangeIntelligenceSettingsStore(null).Load(project);
        return result is { IsValid: true, Document: not null }
            ? result.Document
            : throw new AiActionException(AiActionErrorCode.Conflict);
    }

    /// <summary>Returns the current document only when its version and revision still match the preview.</summary>
    private static ProjectChangeIntelligenceDocument EnsureChangeIntelligenceUnchanged(
        Project project, AiActionPreviewDraft draft)
    {
        var document = LoadChangeIntelligence(project);
        // Ordinal comparison of the version/revision strings. For example, a preview taken at
        // "v3:r7" fails with Conflict once the stored document has moved on to "v3:r8".
        if (!string.Equals(
                ChangeIntelligenceFingerprint(document),
                draft.TargetFingerprint,
                StringComparison.Ordinal))
        {
            throw new AiActionException(AiActionErrorCode.Conflict);
        }

        return document;
    }

    /// <summary>Version and revision together reject a structural save and a later annotation from the same snapshot.</summary>
    private static string ChangeIntelligenceFingerprint(ProjectChangeIntelligenceDocument document) =>
        $"change-intelligence:v{document.Version}:r{document.Revision}";

    private static void EnsureCanManageChangeIntelligence(Project project, User user)
    {
        // Delegates to the controller's own rule, so AI actions need the same permission as the
        // regular management screens.
        if (!ProjectChangeIntelligenceController.CanManage(project, user))
        {
            throw new AiActionException(AiActionErrorCode.PermissionDenied);
        }
    }

    /// <summary>Keeps domain conflicts distinct from input and missing-record outcomes.</summary>
    private void EnsureChangeIntelligencePrepared(ProjectChangeIntelligenceMutationPreparation prepared)
    {
        if (prepared.IsSuccess)
        {
            return;
        }

        // Only issue codes and paths are logged, which keeps document content out of the warning.
        if (prepared.ValidationIssues.Count > 0)
        {
            _logger.LogWarning(
                "A change-intelligence action failed document validation: {ValidationIssues}",
                string.Join(
                    ", ",
                    prepared.ValidationIssues.Select(issue => issue.Code + ":" + issue.Path)));
        }

        // A preparation with no error object falls through to the default branch of the mapping
        // and becomes Conflict.
        ThrowChangeIntelligenceError(prepared.Error?.Code);
    }

    private void LogChangeIntelligenceInputFailure(
        string entityKind, JObject arguments, AiActionException exception)
    {
        // Only property names and JSON token types are logged, such as "title:Integer", never the
        // values themselves.
        _logger.LogWarning(
            exception,
            "Could not parse {EntityKind} AI action arguments. Token shapes: {ArgumentShapes}",
            entityKind,
            string.Join(", ", arguments.Properties().Select(property => (string)$"{property.Name}:{property.Value.Type}")));
    }

    private static void EnsureChangeIntelligenceMutation(ProjectChangeIntelligenceMutationResult result)
    {
        if (!result.IsSuccess)
        {
            ThrowChangeIntelligenceError(result.Code);
        }
    }

    /// <summary>
    /// Only two domain codes have their own meaning. A null code or any unrecognized code becomes
    /// Conflict.
    /// </summary>
    private static void ThrowChangeIntelligenceError(string? code) =>
        throw new AiActionException(code switch
        {
            "not_found" => AiActionErrorCode.NotFound,
            "invalid_request" => AiActionErrorCode.InvalidRequest,
            _ => AiActionErrorCode.Conflict
        });

    /// <summary>Reads a bounded optional update field, using the current value when a model omits it.</summary>
    private static string ReadChangeText(
        JObject arguments, string name, string fallback, bool required, int maximum)
    {
        // An absent property means "keep the current value" (a null fallback becomes empty). A
        // property that is present but is not a string, including JSON null, is rejected.
        if (arguments.Property(name) is null)
        {
            return fallback ?? string.Empty;
        }

        if (arguments[name] is not { Type: JTokenType.String })
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        // The value is trimmed before the checks, so outer whitespace does not count toward the
        // length limit. Inner control characters are still rejected: " a\tb " trims to "a\tb",
        // which contains a tab and is refused.
        var value = arguments[name]!.Value<string>()?.Trim() ?? string.Empty;
        return value.Length > maximum || (required && value.Length == 0) || value.Any(char.IsControl)
            ? throw new AiActionException(AiActionErrorCode.InvalidRequest)
            : value;
    }

    /// <summary>Accepts a UTC timestamp and rejects text with a non-zero offset.</summary>
    private static DateTime ReadChangeUtc(JObject arguments, DateTime? fallback)
    {
        // When the property is omitted, the current timestamp is reused. With no fallback, as on
        // create, the timestamp is required.
        if (arguments.Property("changedUtc") is null)
        {
            return fallback ?? throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        var value = arguments["changedUtc"];
        // A token that Json.NET already parsed as a date is converted to UTC. Values of kind Local
        // or Unspecified are both treated as local time by ToUniversalTime.
        if (value is { Type: JTokenType.Date })
        {
            var date = value.Value<DateTime>();
            return date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime();
        }

        var text = value is { Type: JTokenType.String } ? value.Value<string>() : null;
        // Text with no offset is assumed to be UTC, and text ending in "Z" is accepted. Text
        // carrying "+02:00" is rejected even though it names a valid instant, because the offset
        // must be exactly zero.
        return DateTimeOffset.TryParse(
                text,
                CultureInfo.InvariantCulture,
                DateTimeStyles.AllowLeadingWhite |
                    DateTimeStyles.AllowTrailingWhite |
                    DateTimeStyles.AllowInnerWhite |
                    DateTimeStyles.AssumeUniversal,
                out var timestamp) &&
            timestamp.Offset == TimeSpan.Zero
                ? timestamp.UtcDateTime
                : throw new AiActionException(AiActionErrorCode.InvalidRequest);
    }

    /// <summary>Reads bounded unique project-relative paths for a new or replacement change snapshot.</summary>
    private static string[] ReadChangePaths(JObject arguments, IReadOnlyList<string>? fallback)
    {
        // An omitted list copies the fallback, or an empty array. A supplied list must hold
        // between 1 and 2000 entries.
        if (arguments.Property("changedPaths") is null)
        {
            return (fallback ?? []).ToArray();
        }

        if (arguments["changedPaths"] is not JArray values || values.Count is > 2000 or 0)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        // Non-string elements become empty strings, so they fail the whitespace check below
        // instead of being skipped.
        var paths = values.Select(value =>
            value.Type == JTokenType.String ? value.Value<string>()?.Trim() ?? string.Empty : string.Empty).ToArray();
        // Duplicates are detected after trimming and without regard to case. For example,
        // ["src/A.cs", "SRC/a.cs"] is rejected.
        return paths.Any(string.IsNullOrWhiteSpace) || paths.Distinct(StringComparer.OrdinalIgnoreCase).Count() != paths.Length
            ? throw new AiActionException(AiActionErrorCode.InvalidRequest)
            : paths;
    }

    private static int[] ReadChangeIds(JObject arguments, string name, IReadOnlyList<int>? fallback)
    {
        if (arguments.Property(name) is null)
        {
            return (fallback ?? []).ToArray();
        }

        // Unlike the path list, an empty ID array is allowed, which clears the links. The limit is
        // 500 entries.
        if (arguments[name] is not JArray values || values.Count > 500)
        {
            throw new AiActionException(AiActionErrorCode.InvalidRequest);
        }

        // Non-integer elements map to 0, so the positivity check rejects them together with real
        // zero or negative IDs. Repeated IDs are also rejected.
        var ids = values.Select(value =>
            value.Type == JTokenType.Integer ? value.Value<int>() : 0).ToArray();
        return ids.Any(id => id <= 0) || ids.Distinct().Count() != ids.Length
            ? throw new AiActionException(AiActionErrorCode.InvalidRequest)
            : ids;
    }

    /// <summary>
    /// Common preview payload for Change-Intelligence actions. Each such preview reports exactly
    /// one affected object and is marked as needing an explicit commit.
    /// </summary>
    private static JObject ChangeIntelligencePreview(
        string operation,
        string entityType,
        string title,
        string summary,
        AiActionRiskClass risk) => new()
        {
            ["summary"] = summary,
            ["operation"] = operation,
            ["entityType"] = entityType,
            ["title"] = title,
            ["affectedObjectCount"] = 1,
            ["riskClass"] = risk.ToString(),
            ["requiresExplicitCommit"] = true
        };

    /// <summary>
    /// Keeps only before/after pairs whose string values differ ordinally. A pair where both sides
    /// are missing counts as equal and is dropped.
    /// </summary>
    private static JArray ChangedFields(params JObject[] changes) =>
        new(changes.Where(change =>
            !string.Equals(change["before"]?.Value<string>(), change["after"]?.Value<string>(), StringComparison.Ordinal)));

    /// <summary>Stores a whole-document manifest command after validating this exact action's selectors.</summary>
    private AiActionPreviewHandle PrepareChangeManifestCreate(
        Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        // Permission is checked first so that a user without rights learns nothing from parsing or
        // loading. The argument properties are checked before the document is read.
        EnsureCanManageChangeIntelligence(project, user);
        EnsureChangeManifestProperties(arguments, false);
        var loaded = LoadChangeIntelligence(project);
        ProjectChangeManifestSaveRequest request;
        ProjectChangeIntelligenceMutationPreparation prepared;
        try
        {
            // The loaded revision is carried into the request, binding the save to the document
            // state this preview was built from.
            request = ReadChangeManifestRequest(arguments, loaded.Revision, null);
        }
        catch (AiActionException exception)
        {
            // A parse failure is logged with token shapes only, then rethrown unchanged so the
            // caller still gets the original error code.
            LogChangeIntelligenceInputFailure("change-manifest", arguments, exception);
            throw;
        }

        prepared = ChangeIntelligenceEditor.PrepareSaveManifest(project, request);
        // Any unsuccessful preparation throws here, so the prepared manifest is only dereferenced
        // below after a successful preparation.
        EnsureChangeIntelligencePrepared(prepared);
        // The preview title comes from the prepared manifest rather than the raw arguments, so it
        // shows the normalized values that the commit would save.
        return StoreChangeManifestPreview(
            actor, key, "project.change-manifest.create",
            request, prepared.Manifest!, loaded,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewCreateChangeManifest(
                prepared.Manifest!.Title), null);
    }
}
