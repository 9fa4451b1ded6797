/*
 * Prepares and commits AI-proposed release-review and requirement-attachment actions in two
 * phases. Prepare checks arguments and permissions, computes a fingerprint of the state the action
 * targets, and stores a preview draft holding a cloned, possibly amended copy of the arguments.
 * Commit reads that draft, recomputes the fingerprint from fresh state and compares it with the
 * stored value before calling the underlying service. Comparison and conflict exceptions from the
 * release-review service become ConflictChanged. Attachment operations are dispatched by
 * capability id, their service result codes are turned into action error codes, and each returns a
 * JSON result that carries an object-version fingerprint.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>Validates snapshot inputs and the actor's current acceptance authority before preview.</summary>
    private AiActionPreviewHandle PrepareReleaseReview(
        string id,
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        // Invitation revocation goes to its own prepare path before the manager check, so this
        // method does not apply EnsureReleaseReviewManager to it.
        if (id == "project.release-review.invitation-revoke")
            return PrepareAcceptanceInvitationRevoke(project, user, actor, key, arguments);
        // Every other release-review operation requires an active user who can edit project
        // settings; otherwise Forbidden is thrown before any service call.
        EnsureReleaseReviewManager(project, user);
        try
        {
            var service = new ReleaseReviewWebService();
            // The clone becomes the stored draft arguments and is amended below with the read name
            // or a requestId, leaving the caller's arguments untouched.
            var copy = (JObject)arguments.DeepClone();
            string targetFingerprint;
            // Only snapshot-create is handled separately; any other id reaching this point is
            // treated as an acceptance decision.
            if (id == "project.release-review.snapshot-create")
            {
                EnsureProperties(arguments, "query", "name", "fingerprint");
                // The query must be a JSON object; a string or array is rejected as
                // InvalidPayload.
                if (arguments["query"] is not JObject queryValue)
                    throw new AiActionException(AiActionErrorCode.InvalidPayload);
                // The value returned by ReadAttachmentText, bounded by AiQuickRowLimit, later
                // replaces the raw name in the stored copy.
                var name = ReadAttachmentText(arguments, "name", AiQuickRowLimit, false);
                // Capture computes the comparison for this query now. The caller's fingerprint
                // must equal it, so a preview based on an outdated comparison fails as
                // ConflictChanged.
                var comparison = service.Capture(project, user, ReleaseReviewApiContract.Query(queryValue));
                if (arguments.Value<string>("fingerprint") != comparison.Fingerprint)
                    throw new AiActionException(AiActionErrorCode.ConflictChanged);
                targetFingerprint = comparison.Fingerprint;
                copy["name"] = name;
            }
            else
            {
                EnsureProperties(arguments, "snapshotId", "targetId", "revision", "outcome", "responsibleUserId", "comment", "openPoints", "humanConfirmed");
                // humanConfirmed must be a JSON boolean that is true; the string "true" or the
                // value false both throw InvalidPayload.
                if (arguments["humanConfirmed"] is not { Type: JTokenType.Boolean } || !arguments.Value<bool>("humanConfirmed"))
                    throw new AiActionException(AiActionErrorCode.InvalidPayload);
                var decision = ReadReleaseDecision(arguments);
                var viewed = service.ViewSnapshot(project, user, decision.SnapshotId, null);
                // Rejects historical copies and any drift in revision or target context. For
                // example, arguments carrying revision 3 fail when the snapshot's decision
                // revision is now 4.
                if (viewed.IsHistoricalCopy || viewed.DecisionRevision != decision.Revision
                    || viewed.ViewedSnapshot.TargetContextId != decision.TargetId)
                    throw new AiActionException(AiActionErrorCode.ConflictChanged);
                // The fingerprint joins the snapshot payload hash with the revision in invariant
                // format, so commit can rebuild the identical string and detect a decision made in
                // between.
                targetFingerprint = HashFingerprint(viewed.ViewedSnapshot.PayloadHash, viewed.DecisionRevision.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // The requestId is fixed once at prepare time and stored in the draft, so commit
                // sends the same id to Decide.
                copy["requestId"] = Guid.NewGuid().ToString("D");
            }

            // The preview gets its own clone of the copy, so the preview content and the stored
            // arguments are separate JSON trees.
            var preview = new JObject
            {
                ["summary"] = ReleaseReviewLocalization.Get("Title"),
                ["operation"] = id, ["requiresExplicitCommit"] = true,
                ["changes"] = ((JToken)copy).DeepClone(), ["affectedObjectCount"] = 1
            };
            // The draft keeps the actor, id, key, arguments and target fingerprint for
            // PreviewLifetime; the commit path later receives this same draft.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, id, key, copy, targetFingerprint, preview, PreviewLifetime));
        }
        catch (Exception exception) when (exception is ProjectReleaseComparisonException
                                           or ReleaseReviewConflictException)
        {
            // The original exception is kept as the inner exception. Exceptions of other types are
            // not caught here and propagate unchanged.
            throw new AiActionException(AiActionErrorCode.ConflictChanged, exception);
        }
    }

    /// <summary>Persists or decides through the release-review web service.</summary>
    private static JObject CommitReleaseReview(string id, Project project, User user, AiActionPreviewDraft draft)
    {
        // Uses the same routing as prepare, so a revocation preview is committed by its matching
        // handler.
        if (id == "project.release-review.invitation-revoke")
            return CommitAcceptanceInvitationRevoke(project, user, draft);
        // Permission is checked again at commit time against the user's current state, not the
        // state at preview.
        EnsureReleaseReviewManager(project, user);
        try
        {
            var service = new ReleaseReviewWebService();
            if (id == "project.release-review.snapshot-create")
            {
                // Save is given the query and name stored by prepare, together with the
                // fingerprint recorded when the comparison was captured.
                var snapshot = service.Save(project, user, new ReleaseReviewSaveRequest
                {
                    Query = ReleaseReviewApiContract.Query((JObject)draft.Arguments["query"]),
                    Name = draft.Arguments.Value<string>("name"), Fingerprint = draft.TargetFingerprint
                });
                return new JObject
                {
                    ["snapshotId"] = snapshot.Id, ["name"] = snapshot.Name,
                    ["fingerprint"] = snapshot.ContentFingerprint
                };
            }

            // The decision is re-read from the stored arguments. Guid.Parse relies on prepare
            // having written requestId into those arguments.
            var decision = ReadReleaseDecision(draft.Arguments);
            decision.RequestId = Guid.Parse(draft.Arguments.Value<string>("requestId")!);
            var viewed = service.ViewSnapshot(project, user, decision.SnapshotId, null);
            // Rebuilds the payload-hash and revision fingerprint. A changed snapshot or a decision
            // recorded since preview fails here, before Decide runs.
            EnsureStructureUnchanged(HashFingerprint(viewed.ViewedSnapshot.PayloadHash,
                viewed.DecisionRevision.ToString(System.Globalization.CultureInfo.InvariantCulture)), draft.TargetFingerprint);
            return JObject.FromObject(service.Decide(project, user, decision));
        }
        catch (Exception exception) when (exception is ProjectReleaseComparisonException
                                           or ReleaseReviewConflictException)
        {
            throw new AiActionException(AiActionErrorCode.ConflictChanged, exception);
        }
    }

    /// <summary>Reads a valid target and stable snapshot identity and version.</summary>
    private static ReleaseReviewDecisionRequest ReadReleaseDecision(JObject args)
    {
        // Each field must have the exact JSON type. snapshotId and targetId must be non-empty GUID
        // strings in "D" format, revision a non-negative integer, and outcome an integer from 1 to
        // 4. For example, outcome 5 or a revision sent as the string "3" throws InvalidPayload.
        if (args["snapshotId"] is not { Type: JTokenType.String }
            || !Guid.TryParseExact(args.Value<string>("snapshotId"), "D", out var snapshotId) || snapshotId == Guid.Empty
            || args["targetId"] is not { Type: JTokenType.String }
            || !Guid.TryParseExact(args.Value<string>("targetId"), "D", out var targetId) || targetId == Guid.Empty
            || args["revision"] is not { Type: JTokenType.Integer }
            || !long.TryParse(args["revision"].ToString(), out var revision) || revision < 0
            || args["outcome"] is not { Type: JTokenType.Integer }
            || !int.TryParse(args["outcome"].ToString(), out var outcome) || outcome is < 1 or > 4)
            throw new AiActionException(AiActionErrorCode.InvalidPayload);
        // The outcome is cast to the enum only after the 1–4 range check. Comment and openPoints
        // are each limited to 10000 through ReadAttachmentText.
        return new ReleaseReviewDecisionRequest
        {
            SnapshotId = snapshotId, TargetId = targetId, Revision = args.Value<long>("revision"),
            Outcome = (ReleaseAcceptanceOutcome)args.Value<int>("outcome"),
            ResponsibleUserId = ReadPositiveId(args, "responsibleUserId"),
            Comment = ReadAttachmentText(args, "comment", 10000, true),
            OpenPoints = ReadAttachmentText(args, "openPoints", 10000, true)
        };
    }

    /// <summary>Requires an active user who may edit the project settings.</summary>
    private static void EnsureReleaseReviewManager(Project project, User user)
    {
        // An inactive user is refused even when their settings rights would otherwise allow the
        // action.
        if (!user.IsActive || !new ProjectUserActionsController(project, user).CanEditProjectSettings())
            throw new AiActionException(AiActionErrorCode.Forbidden);
    }

    /// <summary>
    /// The order is validate the owner and staged file, check the fingerprint, then consume. A
    /// commit rejected by any check never reaches the consume call.
    /// </summary>
    private JObject CommitRequirementAttachmentUpload(Project project, User user, AiActionPreviewDraft draft)
    {
        var owner = ReadRequirementAttachmentOwner(draft.Arguments);
        var consumptionId = Guid.Parse(draft.Arguments.Value<string>("consumptionId")!);
        var attachmentReference = draft.Arguments.Value<string>("attachmentReferenceId")!;
        // The staged file is inspected with ConflictChanged as the error code to report, without
        // being consumed.
        var staged = InspectStagedAttachment(draft.Actor, attachmentReference, consumptionId, AiActionErrorCode.ConflictChanged);
        var identity = RequirementAttachmentService.ValidateUpload(project, user, owner.Kind, owner.ParentId,
            staged.FileName, staged.Content);
        // A non-success validation code throws Forbidden, NotFound or InvalidPayload before
        // anything is written.
        ThrowForRequirementAttachmentCode(identity.Code);
        // The fingerprint includes the owner's current attachment set, so changes after
        // preview reject this stale upload.
        EnsureStructureUnchanged(RequirementAttachmentAggregateFingerprint(identity.Owner, staged), draft.TargetFingerprint);
        // The upload uses the content returned by the consume call, not the earlier inspected
        // value.
        staged = ConsumeStagedAttachment(draft.Actor, attachmentReference, consumptionId);
        var displayNameToken = draft.Arguments["displayName"];
        var remarksToken = draft.Arguments["remarks"];
        // An explicit JSON null or an absent displayName both pass null as the display name.
        var result = RequirementAttachmentService.Upload(project, user, owner.Kind, owner.ParentId,
            staged.FileName, staged.Content,
            displayNameToken is { Type: JTokenType.Null } ? null : displayNameToken?.Value<string>(),
            remarksToken?.Value<string>());
        ThrowForRequirementAttachmentCode(result.Code);
        return RequirementAttachmentResult(result,
            AiActionLocalization.UploadedRequirementAttachment(result.Attachment!.UserReadableName,
                result.Owner!.Title), changed: true);
    }

    /// <summary>
    /// Update still calls the service when nothing differs, and then reports changedCount 0 with
    /// unchanged true.
    /// </summary>
    private static JObject CommitRequirementAttachmentUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        var owner = ReadRequirementAttachmentOwner(draft.Arguments);
        var attachmentId = draft.Arguments.Value<int>("attachmentId");
        var identity = RequirementAttachmentService.ValidateAttachment(project, user, owner.Kind, owner.ParentId,
            attachmentId);
        ThrowForRequirementAttachmentCode(identity.Code);
        EnsureStructureUnchanged(RequirementAttachmentFingerprint(identity.Owner!, identity.Attachment!), draft.TargetFingerprint);
        var displayName = draft.Arguments.Value<string>("displayName")!;
        var remarks = draft.Arguments.Value<string>("remarks")!;
        // A stored Remarks of null counts as empty. For example, null remarks and new remarks ""
        // with the same display name give changed = false.
        var changed = !string.Equals(identity.Attachment!.UserReadableName, displayName, StringComparison.Ordinal)
            || !string.Equals(identity.Attachment.Remarks ?? string.Empty, remarks, StringComparison.Ordinal);
        var result = RequirementAttachmentService.Update(project, user, owner.Kind, owner.ParentId, attachmentId,
            displayName, remarks);
        ThrowForRequirementAttachmentCode(result.Code);
        return RequirementAttachmentResult(result,
            AiActionLocalization.UpdatedRequirementAttachment(result.Attachment!.UserReadableName, result.Owner!.Title),
            changed);
    }

    private static JObject CommitRequirementAttachmentDelete(Project project, User user, AiActionPreviewDraft draft)
    {
        var owner = ReadRequirementAttachmentOwner(draft.Arguments);
        var attachmentId = draft.Arguments.Value<int>("attachmentId");
        var identity = RequirementAttachmentService.ValidateAttachment(project, user, owner.Kind, owner.ParentId,
            attachmentId);
        ThrowForRequirementAttachmentCode(identity.Code);
        EnsureStructureUnchanged(RequirementAttachmentFingerprint(identity.Owner!, identity.Attachment!), draft.TargetFingerprint);
        // The title and owner are read before Delete and used to build the result after the
        // attachment is removed.
        var title = identity.Attachment!.UserReadableName;
        var attachmentOwner = identity.Owner!;
        var result = RequirementAttachmentService.Delete(project, user, owner.Kind, owner.ParentId, attachmentId);
        ThrowForRequirementAttachmentCode(result.Code);
        return new JObject
        {
            ["message"] = AiActionLocalization.DeletedRequirementAttachment(title, attachmentOwner.Title),
            ["entityType"] = "requirement-attachment", ["itemId"] = attachmentId,
            ["parentKind"] = attachmentOwner.Kind, ["parentId"] = attachmentOwner.Object.ID,
            ["title"] = title, ["url"] = RequirementAttachmentUrl(attachmentOwner),
            ["changedCount"] = 1, ["objectVersion"] = RequirementAttachmentSetFingerprint(attachmentOwner)
        };
    }

    /// <summary>
    /// Any capability id other than upload or update falls through to delete.
    /// </summary>
    private AiActionPreviewHandle PrepareRequirementAttachment(string capabilityId, Project project, User user,
        AiActionActorBinding actor, string idempotencyKey, JObject arguments) => capabilityId switch
    {
        "project.requirement.attachment.upload" => PrepareRequirementAttachmentUpload(
            project, user, actor, idempotencyKey, arguments),
        "project.requirement.attachment.update" => PrepareRequirementAttachmentUpdate(
            project, user, actor, idempotencyKey, arguments),
        _ => PrepareRequirementAttachmentDelete(project, user, actor, idempotencyKey, arguments)
    };

    /// <summary>
    /// Uses the same fallback as prepare, so any id other than upload or update is committed as a
    /// delete.
    /// </summary>
    private JObject CommitRequirementAttachment(string capabilityId, Project project, User user,
        AiActionPreviewDraft draft) => capabilityId switch
        {
            "project.requirement.attachment.upload" => CommitRequirementAttachmentUpload(project, user, draft),
            "project.requirement.attachment.update" => CommitRequirementAttachmentUpdate(project, user, draft),
            _ => CommitRequirementAttachmentDelete(project, user, draft)
        };

    /// <summary>
    /// parentKind must already be in normalized form. A value that Normalize maps to a different
    /// string is rejected, not corrected, and parentId must be positive.
    /// </summary>
    private static (string Kind, int ParentId) ReadRequirementAttachmentOwner(JObject arguments)
    {
        var kind = ReadRequiredString(arguments, "parentKind", 64);
        var normalized = RequirementAttachmentOwnerKinds.Normalize(kind);
        if (normalized is null || !string.Equals(normalized, kind, StringComparison.Ordinal))
            throw new AiActionException(AiActionErrorCode.InvalidPayload);
        return (normalized, ReadPositiveId(arguments, "parentId"));
    }

    /// <summary>
    /// Combines the owner, its current attachment set and the staged file's SHA-256, byte length
    /// and name. A different file or any attachment-set change between preview and commit changes
    /// the value.
    /// </summary>
    private static string RequirementAttachmentAggregateFingerprint(RequirementAttachmentOwner owner, Code.AI.Persistence.AiActionAttachmentContent staged) =>
        HashFingerprint(ObjectFingerprint(owner.Object), RequirementAttachmentSetFingerprint(owner),
            staged.Sha256, staged.Content.Length.ToString(CultureInfo.InvariantCulture), staged.FileName);

    /// <summary>
    /// Combines the owner, its attachment set and the single attachment. Update and delete commits
    /// compare against this value, and it is also returned as objectVersion.
    /// </summary>
    private static string RequirementAttachmentFingerprint(RequirementAttachmentOwner owner,
        Attachment attachment) => HashFingerprint(ObjectFingerprint(owner.Object),
            RequirementAttachmentSetFingerprint(owner), ObjectFingerprint(attachment));
    /// <summary>
    /// Attachments are ordered by ID so the result does not depend on collection order, and a null
    /// collection counts as empty. Each entry joins the fingerprint, size, file existence, name and
    /// remarks with ':'.
    /// </summary>
    private static string RequirementAttachmentSetFingerprint(RequirementAttachmentOwner owner) =>
        HashFingerprint((owner.AttachmentAware.Attachments ?? new AttachmentCollection())
            .OrderBy(attachment => attachment.ID)
            .Select(attachment => string.Join(':', ObjectFingerprint(attachment), attachment.FileSize, attachment.FileExists,
                attachment.UserReadableName, attachment.Remarks))
            .ToArray());

    private static string RequirementAttachmentUrl(RequirementAttachmentOwner owner) =>
        RequirementUrl(RequirementAttachmentOwnerKinds.ToWebKind(owner.Kind), owner.Object.ID);

    /// <summary>
    /// RequirementsDisabled and Denied map to Forbidden, and the two not-found codes map to
    /// NotFound. Every other non-success code becomes InvalidPayload.
    /// </summary>
    private static void ThrowForRequirementAttachmentCode(RequirementAttachmentCode code)
    {
        if (code == RequirementAttachmentCode.Success)
            return;
        var errorCode = code switch
        {
            RequirementAttachmentCode.RequirementsDisabled or RequirementAttachmentCode.Denied => AiActionErrorCode.Forbidden,
            RequirementAttachmentCode.OwnerNotFound or RequirementAttachmentCode.AttachmentNotFound
                => AiActionErrorCode.NotFound,
            _ => AiActionErrorCode.InvalidPayload
        };
        throw new AiActionException(errorCode);
    }

    /// <summary>
    /// changedCount is 1 or 0 and unchanged is its inverse. objectVersion uses the same
    /// per-attachment fingerprint that update and delete commits compare against.
    /// </summary>
    private static JObject RequirementAttachmentResult(RequirementAttachmentValidation result, string message,
        bool changed) => new()
    {
        ["message"] = message, ["entityType"] = "requirement-attachment", ["itemId"] = result.Attachment!.ID,
        ["parentKind"] = result.Owner!.Kind, ["parentId"] = result.Owner.Object.ID,
        ["title"] = result.Attachment.UserReadableName, ["url"] = RequirementAttachmentUrl(result.Owner),
        ["changedCount"] = changed ? 1 : 0, ["unchanged"] = !changed,
        ["objectVersion"] = RequirementAttachmentFingerprint(result.Owner, result.Attachment)
    };
}
