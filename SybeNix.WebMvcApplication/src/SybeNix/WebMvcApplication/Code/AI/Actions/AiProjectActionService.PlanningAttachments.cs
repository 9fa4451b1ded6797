/*
 * Prepares previews for AI-requested project changes (deleting a planning attachment, and
 * creating, updating, deleting or importing glossary entries), commits a prepared glossary
 * creation, and checks an actor's write policy. Each prepare path checks the caller and arguments,
 * then looks up the target in current state. It then builds normalized arguments, a fingerprint of
 * the state it read and a preview JSON object, and passes them to _previewStore.Prepare with
 * PreviewLifetime. The fingerprints hash owner, item and ordered attachment data, so a change to
 * that state yields a different value. The commit path loads the glossary through
 * EnsureGlossaryUnchanged with the stored draft before saving.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;

#nullable enable
namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
        /// <summary>
        /// Builds a deletion preview for one attachment of a planning owner. Nothing is removed
        /// here; the returned handle stands for a change that still needs an explicit commit.
        /// </summary>
        private AiActionPreviewHandle PreparePlanningAttachmentDelete(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments,
            string capabilityId)
        {
            // Runs before any argument is parsed, so a capability and ownerKind that disagree fail
            // with CapabilityNotAllowed rather than an input error.
            EnsureAttachmentOwnerCapability(arguments, capabilityId);
            // The three names are checked before their values are read, so parsing below only
            // handles ownerKind, ownerId and attachmentId.
            RequireExactProperties(arguments, ["ownerKind", "ownerId", "attachmentId"]);
            string kind = ReadPlanningAttachmentOwnerKind(arguments);
            // The owner kind decides the id rule: a "project" owner accepts 0, while other owners
            // go through ReadPositiveId.
            int ownerId = ReadAttachmentOwnerId(arguments, kind);
            int attachmentId = ReadPositiveId(arguments, "attachmentId");
            // Resolves the owner and the attachment against the project and user; the returned
            // Code is mapped to an exception just below.
            PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateAttachment(
                project,
                user,
                kind,
                ownerId,
                attachmentId);
            // Returns normally only for PlanningAttachmentCode.Valid; every other code throws.
            ThrowForPlanningAttachmentCode(validation.Code);

            // Reached only when the code was Valid; the null-forgiving operator assumes
            // ValidateAttachment fills Attachment in that case.
            var attachment = validation.Attachment!;
            // The stored arguments are rebuilt from the parsed values instead of reusing the
            // request object, so later steps see the checked kind and ids.
            var arguments2 = new JObject
            {
                ["ownerKind"] = kind,
                ["ownerId"] = ownerId,
                ["attachmentId"] = attachmentId
            };
            // The fingerprint covers the owner's whole attachment set plus this attachment. The
            // preview carries one "attachment" change, so it reports one affected object and is
            // marked ExplicitDestructive.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                capabilityId,
                key,
                arguments2,
                PlanningAttachmentFingerprint(validation),
                CreatePlanningAttachmentPreview(
                    validation,
                    "delete-attachment",
                    attachment.UserReadableName,
                    AiActionLocalization.PreviewDeleteAttachment(
                        attachment.UserReadableName,
                        validation.Owner.Title),
                    new JArray(AttachmentChange(
                        "attachment",
                        attachment.UserReadableName,
                        AiActionLocalization.AttachmentRemoved)),
                    AiActionRiskClass.ExplicitDestructive,
                    attachmentId),
                PreviewLifetime));
        }

        /// <summary>
        /// Accepts "project" or any value in PlanningAttachmentOwnerKinds.All, compared ordinally
        /// and so case-sensitively.
        /// </summary>
        private static string ReadPlanningAttachmentOwnerKind(JObject arguments)
        {
            // A missing or non-string token becomes null, which is not "project" and therefore
            // must be found in PlanningAttachmentOwnerKinds.All to pass.
            string? kind = arguments["ownerKind"]?.Type == JTokenType.String
                ? (string?)arguments["ownerKind"]
                : null;
            if (kind is not "project"
                && !PlanningAttachmentOwnerKinds.All.Contains(kind, StringComparer.Ordinal))
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }
            // The null-forgiving operator rests on the check above having thrown for any value
            // outside the accepted set.
            return kind!;
        }

        private static void EnsureAttachmentOwnerCapability(
            JObject arguments,
            string capabilityId)
        {
            // Only the three project.attachment.* capability ids count as project capabilities.
            bool projectCapability = capabilityId is
                "project.attachment.upload"
                or "project.attachment.update"
                or "project.attachment.delete";
            // A non-string or missing ownerKind counts as a non-project
            // owner.
            bool projectArguments = arguments["ownerKind"]?.Type == JTokenType.String
                && (string?)arguments["ownerKind"] == "project";
            // Both flags must agree. A project capability with a non-project ownerKind throws, and
            // so does any other capability with ownerKind "project".
            if (projectArguments != projectCapability)
            {
                throw new AiActionException(AiActionErrorCode.CapabilityNotAllowed);
            }
        }

        /// <summary>
        /// Reads the owner id; a project owner may use 0, every other owner kind needs a positive
        /// id.
        /// </summary>
        private static int ReadAttachmentOwnerId(JObject arguments, string kind)
        {
            if (kind != "project")
            {
                return ReadPositiveId(arguments, "ownerId");
            }
            // Requires a JSON integer between 0 and int.MaxValue. For example, 0 passes, while -1,
            // 2147483648 and the string "5" all throw InvalidInput.
            if (arguments["ownerId"]?.Type != JTokenType.Integer
                || (long)arguments["ownerId"]! is < 0 or > int.MaxValue)
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }
            return (int)arguments["ownerId"]!;
        }

        private static JObject CreatePlanningAttachmentPreview(
            PlanningAttachmentValidation validation,
            string operation,
            string title,
            string summary,
            JArray changes,
            AiActionRiskClass risk,
            int itemId,
            AiActionAttachmentContent? staged = null)
        {
            // affectedObjectCount and unchanged both follow the size of changes. The delete path
            // passes one change, giving affectedObjectCount 1 and unchanged false, while an empty
            // array gives 0 and true.
            JObject preview = new()
            {
                ["summary"] = summary,
                ["operation"] = operation,
                ["entityType"] = "planning-attachment",
                ["itemId"] = itemId,
                ["itemKind"] = "planning-attachment",
                ["title"] = title,
                ["ownerKind"] = validation.Owner.Kind,
                ["ownerId"] = validation.Owner.Item.ID,
                ["ownerTitle"] = validation.Owner.Title,
                ["changes"] = changes,
                ["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
                ["riskClass"] = risk.ToString(),
                ["requiresExplicitCommit"] = true,
                ["unchanged"] = changes.Count == 0
            };
            // Only previews with staged upload content report its byte length and SHA-256; the
            // delete path leaves staged null.
            if (staged is not null)
            {
                preview["byteLength"] = staged.Content.Length;
                preview["sha256"] = staged.Sha256;
            }
            return preview;
        }

        /// <summary>
        /// Extends the owner's set fingerprint with the staged content hash, its length as an
        /// invariant-culture string and the file name, so a different file yields a different
        /// value.
        /// </summary>
        private static string PlanningAttachmentUploadFingerprint(
            PlanningAttachmentValidation validation,
            AiActionAttachmentContent staged)
        {
            return HashFingerprint(
                PlanningAttachmentSetFingerprint(validation.Owner),
                staged.Sha256,
                staged.Content.Length.ToString(CultureInfo.InvariantCulture),
                staged.FileName);
        }

        /// <summary>
        /// Combines the owner's set fingerprint with the structure of the validated attachment;
        /// Attachment must be non-null here.
        /// </summary>
        private static string PlanningAttachmentFingerprint(
            PlanningAttachmentValidation validation)
        {
            return HashFingerprint(
                PlanningAttachmentSetFingerprint(validation.Owner),
                StructuralObjectFingerprint(validation.Attachment!));
        }

        /// <summary>
        /// Produces one hash for an owner: its kind, its item structure and a hash over all of its
        /// attachments.
        /// </summary>
        private static string PlanningAttachmentSetFingerprint(
            PlanningAttachmentOwner owner)
        {
            // A null attachment collection is hashed as an empty one instead of throwing.
            var attachments = owner.AttachmentAware.Attachments ?? new AttachmentCollection();
            return HashFingerprint(
                owner.Kind,
                StructuralObjectFingerprint(owner.Item),
                HashFingerprint(attachments
                    .OrderBy(attachment => attachment.ID)
                    .Select(attachment => HashFingerprint(
                        StructuralObjectFingerprint(attachment),
                        attachment.FileSize.ToString(CultureInfo.InvariantCulture),
                        attachment.FileExists.ToString(CultureInfo.InvariantCulture),
                        attachment.IsDynamicallyLinked.ToString(CultureInfo.InvariantCulture)))
                    .ToArray()));
        }

        /// <summary>
        /// Builds the response for a finished attachment mutation. changedCount is 1 or 0 and
        /// unchanged is its opposite, and objectVersion reuses the set fingerprint of the owner's
        /// state as it is after the mutation.
        /// </summary>
        private static JObject PlanningAttachmentResult(
            PlanningAttachmentMutationResult result,
            string message,
            bool changed)
        {
            return new JObject
            {
                ["message"] = message,
                ["entityType"] = "planning-attachment",
                ["itemId"] = result.Attachment.ID,
                ["itemKind"] = "planning-attachment",
                ["title"] = result.Attachment.UserReadableName,
                ["ownerKind"] = result.Owner.Kind,
                ["ownerId"] = result.Owner.Item.ID,
                ["url"] = result.Owner.Url,
                ["changedCount"] = changed ? 1 : 0,
                ["unchanged"] = !changed,
                ["objectVersion"] = PlanningAttachmentSetFingerprint(result.Owner)
            };
        }

        /// <summary>
        /// Maps a validation code to an action error: Denied becomes PermissionDenied, either
        /// not-found code becomes TargetNotFound, and any other non-Valid code becomes
        /// InvalidInput.
        /// </summary>
        private static void ThrowForPlanningAttachmentCode(
            PlanningAttachmentCode code)
        {
            if (code == PlanningAttachmentCode.Valid)
            {
                return;
            }
            throw new AiActionException(code switch
            {
                PlanningAttachmentCode.Denied => AiActionErrorCode.PermissionDenied,
                PlanningAttachmentCode.TargetNotFound
                    or PlanningAttachmentCode.AttachmentNotFound => AiActionErrorCode.TargetNotFound,
                _ => AiActionErrorCode.InvalidInput
            });
        }

        /// <summary>
        /// Checks that the bound actor still matches the project and user, then checks the
        /// capability against the catalog, project settings and the authorization grants, in that
        /// order.
        /// </summary>
        private static AiCapabilityDefinition ValidatePolicy(
            Project project,
            User user,
            AiActionAuthorizationContext authorization,
            string capabilityId)
        {
            // The project id is compared ordinally as a string; the user must match the actor's id
            // and still be active.
            if (!string.Equals(project.UniqueIDAsString, authorization.Actor.ProjectId, StringComparison.Ordinal)
                || user.ID != authorization.Actor.UserId || !user.IsActive)
            {
                // A matching but inactive user gets PermissionDenied even if the project also
                // differs. A different user gets ContextNoLongerAvailable, whatever the state of
                // the project.
                throw new AiActionException(user.ID == authorization.Actor.UserId && !user.IsActive
                    ? AiActionErrorCode.PermissionDenied
                    : AiActionErrorCode.ContextNoLongerAvailable);
            }
            // An unknown id, a capability the project settings disallow, a non-write capability,
            // or one not offered on the actor's surface all give the same CapabilityNotAvailable
            // error.
            AiCapabilityDefinition? definition = AiCapabilityCatalog.Get(capabilityId);
            if (definition is null
                || !Areas.Project.Code.Http.ProjectFeatureAttribute.AllowsCapability(
                    project.Settings,
                    definition.Id)
                || definition.AccessMode != AiCapabilityAccessMode.Write
                || !definition.IsAvailableOn(authorization.Actor.Surface))
            {
                throw new AiActionException(AiActionErrorCode.CapabilityNotAvailable);
            }
            // Writes must be enabled for the session before the capability is checked against the
            // allowed list.
            if (!authorization.WritesEnabled)
            {
                throw new AiActionException(AiActionErrorCode.ReviewWriteDisabled);
            }
            if (!authorization.AllowedCapabilities.Contains(definition.Id))
            {
                throw new AiActionException(AiActionErrorCode.CapabilityNotAllowed);
            }
            if (definition.RequiresAdministrator && !authorization.IsAdministrator)
            {
                throw new AiActionException(AiActionErrorCode.PermissionDenied);
            }
            // Capabilities in the AgentSecret risk class also need AllowsSecretWrites, on top of
            // being in the allowed list.
            if (definition.RiskClass == AiActionRiskClass.AgentSecret && !authorization.AllowsSecretWrites)
            {
                throw new AiActionException(AiActionErrorCode.CapabilityNotAllowed);
            }
            return definition;
        }

    /// <summary>
    /// Validates the actor and prepares a glossary creation preview.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectGlossaryCreate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureCanManageGlossary(project, user);
        EnsureProperties(arguments, ["expectedRevision", "kind", "locale", "alias", "canonicalTerm", "description", "priority", "isActive"]);
        var document = LoadGlossary(project);
        long expected = ReadRevision(arguments);
        // The caller must quote the revision it saw; any other value fails with
        // ObjectVersionConflict before the entry is parsed.
        if (document.Revision != expected)
        {
            throw new AiActionException(AiActionErrorCode.ObjectVersionConflict);
        }
        // Caps the glossary at 250 entries: with 249 the new entry makes 250 and passes, with 250
        // it throws InvalidInput.
        if (document.Entries.Count >= 250)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }
        // A new entry gets a fresh Guid, no previous entry, and the current UTC time from
        // _timeProvider.
        var entry = ReadGlossaryEntry(arguments, Guid.NewGuid(), null, _timeProvider.GetUtcNow().UtcDateTime);
        var entries = document.Entries.Append(entry).ToArray();
        // Validation runs on the full list with the new entry appended, so the rules are checked
        // against the existing entries as well.
        ValidateGlossary(document with { Entries = entries });
        var persisted = Arguments(entry, expected);
        // The fingerprint is taken from the document as loaded, before the new entry is added.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.glossary.create", idempotencyKey, persisted, GlossaryFingerprint(document), Preview("create", entry, Localization.ProjectGlossaryLocalization.PreviewCreate(entry.Alias), AiActionRiskClass.DraftCreate), PreviewLifetime));
    }

    /// <summary>
    /// Validates the actor and prepares a glossary update preview.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectGlossaryUpdate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureCanManageGlossary(project, user);
        EnsureProperties(arguments, ["entryId", "expectedRevision", "kind", "locale", "alias", "canonicalTerm", "description", "priority", "isActive"]);
        var document = LoadGlossary(project);
        long expected = ReadRevision(arguments);
        if (document.Revision != expected)
        {
            throw new AiActionException(AiActionErrorCode.ObjectVersionConflict);
        }
        var id = ReadGuid(arguments, "entryId");
        // An entryId that is not in the current document fails with TargetNotFound.
        var previous = document.Entries.FirstOrDefault(item => item.Id == id) ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
        var entry = ReadGlossaryEntry(arguments, id, previous, _timeProvider.GetUtcNow().UtcDateTime);
        // Replaces the entry in place, so the order of the other entries is kept.
        var entries = document.Entries.Select(item => item.Id == id ? entry : item).ToArray();
        ValidateGlossary(document with { Entries = entries });
        var preview = Preview("update", entry, Localization.ProjectGlossaryLocalization.PreviewUpdate(entry.Alias), AiActionRiskClass.DraftCreate);
        // The preview lists only alias and canonicalTerm changes, even when the other fields of
        // the entry change too.
        preview["changes"] = new JArray(Change("alias", previous.Alias, entry.Alias), Change("canonicalTerm", previous.CanonicalTerm, entry.CanonicalTerm));
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.glossary.update", idempotencyKey, Arguments(entry, expected), GlossaryFingerprint(document), preview, PreviewLifetime));
    }

    /// <summary>
    /// Validates the actor and prepares a glossary deletion preview.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectGlossaryDelete(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureCanManageGlossary(project, user);
        EnsureProperties(arguments, ["entryId", "expectedRevision"]);
        var document = LoadGlossary(project);
        long expected = ReadRevision(arguments);
        if (document.Revision != expected)
        {
            throw new AiActionException(AiActionErrorCode.ObjectVersionConflict);
        }
        var id = ReadGuid(arguments, "entryId");
        var previous = document.Entries.FirstOrDefault(item => item.Id == id) ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
        // Stores only the entry id and the revision the caller saw; the preview shows the entry as
        // it is before deletion, at ExplicitDestructive risk.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.glossary.delete", idempotencyKey, new JObject { ["entryId"] = id, ["expectedRevision"] = expected }, GlossaryFingerprint(document), Preview("delete", previous, Localization.ProjectGlossaryLocalization.DeleteText, AiActionRiskClass.ExplicitDestructive), PreviewLifetime));
    }

    /// <summary>
    /// Validates the actor and prepares a glossary bundle-import preview.
    /// </summary>
    private AiActionPreviewHandle PrepareProjectGlossaryImport(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        EnsureCanManageGlossary(project, user);
        EnsureProperties(arguments, ["expectedRevision", "documentJson"]);
        var document = LoadGlossary(project);
        long expected = ReadRevision(arguments);
        if (document.Revision != expected)
        {
            throw new AiActionException(AiActionErrorCode.ObjectVersionConflict);
        }
        // The imported glossary arrives as one JSON string, read with a limit of 256000 passed to
        // ReadString.
        string documentJson = ReadString(arguments, "documentJson", 256000);
        var decoded = new Runtime.Code.BusinessLogic.Projects.Glossary.ProjectGlossaryDocumentCodec().Decode(documentJson);
        if (!decoded.IsValid || decoded.Document is null)
        {
            throw new AiActionException(AiActionErrorCode.InvalidInput);
        }
        // Re-encodes the decoded document with the current revision, so the stored JSON is the
        // codec's own output rather than the caller's text.
        string canonical = new Runtime.Code.BusinessLogic.Projects.Glossary.ProjectGlossaryDocumentCodec().Encode(decoded.Document with { Revision = document.Revision });
        var persistedImport = new JObject { ["expectedRevision"] = expected, ["documentJson"] = canonical };
        // This preview has no changes array; its affected count is the number of imported entries.
        var preview = new JObject
        {
            ["summary"] = Localization.ProjectGlossaryLocalization.ImportSummary(decoded.Document.Entries.Count),
            ["operation"] = "import",
            ["entityType"] = "project-glossary",
            ["title"] = Localization.ProjectGlossaryLocalization.Title,
            ["affectedObjectCount"] = decoded.Document.Entries.Count,
            ["riskClass"] = AiActionRiskClass.DraftCreate.ToString(),
            ["requiresExplicitCommit"] = true
        };
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.glossary.import", idempotencyKey, persistedImport, GlossaryFingerprint(document), preview, PreviewLifetime));
    }

    /// <summary>
    /// Commits a prepared glossary creation.
    /// </summary>
    private JObject CommitProjectGlossaryCreate(Project project, User user, AiActionPreviewDraft draft)
    {
        EnsureCanManageGlossary(project, user);
        // The commit works on the document that EnsureGlossaryUnchanged returns for this draft,
        // not on the state read at preview time.
        var document = EnsureGlossaryUnchanged(project, draft);
        // The entry is rebuilt from the arguments stored with the draft, so the saved entry
        // matches what was prepared rather than any new request data.
        var entry = EntryFromPrepared(draft.Arguments);
        SaveGlossary(project, document with { Entries = document.Entries.Append(entry).ToArray() });
        return Result(entry, Localization.ProjectGlossaryLocalization.Saved);
    }
}

#nullable disable
