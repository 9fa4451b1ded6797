/*
 * Prepares and commits AI actions that replace a planned test-case variant's quick rows and that
 * upload, update or delete attachments on planning items. Prepare methods read and check the
 * arguments, validate against the project, build a change list and store a preview draft with a
 * target fingerprint for PreviewLifetime. Commit methods read the draft's stored arguments,
 * validate again and compare a freshly computed fingerprint with the draft's before writing.
 * Result codes are turned into AiActionException codes, and successful commits return a JObject
 * with a message, ids, a URL and an objectVersion. An upload inspects its staged attachment at
 * both prepare and commit and consumes it only after the commit-time checks pass.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using DevExpress.XtraRichEdit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService {
    /// <summary>
    /// Commits a prepared quick-row replacement. The content fingerprint is checked before
    /// ReplaceQuickRows runs, so a preview made against older content fails before anything is
    /// written.
    /// </summary>
    private static JObject CommitPlannedVariantQuickRowsReplace(
        Project project,
        User user,
        AiActionPreviewDraft draft) {
        PlannedTestCase plannedCase = ResolvePlannedCase(project, draft.Arguments["plannedTestCaseId"]!.Value<int>());
        // The current fingerprint is compared with the one captured when the preview was prepared.
        EnsurePlannedContentUnchanged(PlannedVariantContentFingerprint(plannedCase), draft.TargetFingerprint);
        PlannedTestVariantQuickRowsResult result = PlannedVariantContentService.ReplaceQuickRows(
            project,
            user,
            plannedCase.ID,
            draft.Arguments["variantId"]!.Value<int>(),
            ReadQuickRows(draft.Arguments));
        // ThrowForPlannedVariantContentCode always throws, so a failed result or a missing Variant
        // never reaches the code below, and result.Variant is non-null from here on.
        if (!result.IsSuccess || result.Variant is null) {
            ThrowForPlannedVariantContentCode(result.Code);
        }
        string title = PlannedTestVariantContentService.VariantTitle(result.Variant);
        return new JObject {
            ["message"] = AiActionLocalization.ReplacedQuickRows(title, result.Variant.PlannedQuickRows.Count),
            ["entityType"] = "planned-test-case-variant",
            ["itemId"] = result.Variant.ID,
            ["plannedTestCaseId"] = plannedCase.ID,
            ["title"] = title,
            ["quickRowCount"] = result.Variant.PlannedQuickRows.Count,
            ["url"] = $"/project/performed-tests?focusKind=planned-variant&focusId={result.Variant.ID}",
            ["unchanged"] = result.AddedCount + result.UpdatedCount + result.RemovedCount == 0,
            ["objectVersion"] = PlannedVariantContentFingerprint(plannedCase)
        };
    }

    /// <summary>
    /// Hashes the logical and context fingerprints, the quick style and three project display
    /// settings, so changing any of them invalidates a prepared preview. Fields are sorted by
    /// OrderPosition and then ID, so the hash does not depend on collection order. Without a quick
    /// style the fixed text "no-quick-style" takes its place, keeping the same number of hash
    /// inputs. The settings are formatted with the invariant culture so the hash does not vary with
    /// the server's culture.
    /// </summary>
    private static string PlannedVariantContentFingerprint(PlannedTestCase plannedCase) =>
        HashFingerprint(
            PlannedLogicalFingerprint(plannedCase),
            PlannedContextFingerprint(plannedCase),
            plannedCase.QuickStyle is { } quickStyle
                ? HashFingerprint(
                    StructuralObjectFingerprint(quickStyle),
                    HashFingerprint(
                        quickStyle.Fields
                            .OrderBy(field => field.OrderPosition)
                            .ThenBy(field => field.ID)
                            .Select(StructuralObjectFingerprint)
                            .ToArray()))
                : "no-quick-style",
            plannedCase.Project.Settings.ShowTestCasePrerequisitesInputBox.ToString(CultureInfo.InvariantCulture),
            plannedCase.Project.Settings.ShowTestCaseStepsInputBox.ToString(CultureInfo.InvariantCulture),
            plannedCase.Project.Settings.ShowTestCaseExpectedResultsInputBox.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// Builds the preview's change list for the three text fields, adding an entry only for a field
    /// that was supplied and differs. Entries hold character counts rather than the texts.
    /// </summary>
    private static JArray CreatePlannedTextChanges(
        PlannedTestCaseVariant variant,
        string? prerequisites,
        string? steps,
        string? expected) {
        JArray changes = [];
        AddPlannedTextChange(changes, "prerequisites", variant.TestCasePrerequisitesDescriptionRaw, prerequisites);
        AddPlannedTextChange(changes, "test-steps", variant.TestCaseTestStepsDescriptionRaw, steps);
        AddPlannedTextChange(changes, "expected-results", variant.TestCaseExpectedResultsDescriptionRaw, expected);
        return changes;
    }

    private static void AddPlannedTextChange(JArray changes, string field, string? before, string? after) {
        // A null new value means the field is left as it is, so no entry is added.
        if (after is null) {
            return;
        }
        // The incoming text comes HTML-decoded from ValidateTexts and is stored as it is, so it
        // is compared with the stored raw text without decoding it again.
        // Null and empty are treated as equal on both sides, and the comparison is ordinal, so
        // case-only edits still show up as changes.
        if (string.Equals(before ?? string.Empty, after, StringComparison.Ordinal)) {
            return;
        }
        // Example: a stored null with new text "abc" gives before = count 0 and after = count 3.
        changes.Add(new JObject {
            ["field"] = field,
            ["before"] = AiActionLocalization.CharacterCount((before ?? string.Empty).Length),
            ["after"] = AiActionLocalization.CharacterCount(after.Length)
        });
    }

    /// <summary>
    /// A missing text is stored as an explicit JSON null rather than left out, so the draft always
    /// carries the same five keys.
    /// </summary>
    private static JObject CreatePlannedVariantTextArguments(
        int plannedTestCaseId,
        int variantId,
        string? prerequisites,
        string? steps,
        string? expected) => new() {
            ["plannedTestCaseId"] = plannedTestCaseId,
            ["variantId"] = variantId,
            ["prerequisitesHtml"] = prerequisites is null ? JValue.CreateNull() : prerequisites,
            ["testStepsHtml"] = steps is null ? JValue.CreateNull() : steps,
            ["expectedResultsHtml"] = expected is null ? JValue.CreateNull() : expected
        };

    /// <summary>
    /// Serializes quick rows into draft arguments. A row without an id and a cell without a value
    /// become JSON null, and null Cells becomes an empty array.
    /// </summary>
    private static JObject CreatePlannedQuickRowsArguments(
        int plannedTestCaseId,
        int variantId,
        IReadOnlyList<TestLibraryQuickRowInput> rows) => new() {
            ["plannedTestCaseId"] = plannedTestCaseId,
            ["variantId"] = variantId,
            ["rows"] = new JArray(rows.Select(row => new JObject {
                ["id"] = row.Id is { } id ? (JToken)id : JValue.CreateNull(),
                ["cells"] = new JArray((row.Cells ?? []).Select(cell => new JObject {
                    ["fieldId"] = cell.QuickStyleFieldId,
                    ["value"] = cell.Value is null ? JValue.CreateNull() : (JToken)cell.Value
                }))
            }))
        };

    /// <summary>
    /// Always throws. Permission failures map to AccessDenied, missing targets to TargetNotFound
    /// and input or limit failures to InvalidArguments. Any code not listed falls to
    /// InternalFailure.
    /// </summary>
    private static void ThrowForPlannedVariantContentCode(PlannedTestVariantContentCode code) =>
        throw new AiActionException(code switch {
            PlannedTestVariantContentCode.Denied => AiActionErrorCode.AccessDenied,
            PlannedTestVariantContentCode.TargetNotFound or PlannedTestVariantContentCode.VariantNotFound or PlannedTestVariantContentCode.QuickRowNotFound or PlannedTestVariantContentCode.QuickFieldNotFound => AiActionErrorCode.TargetNotFound,
            PlannedTestVariantContentCode.WrongVariantKind or PlannedTestVariantContentCode.QuickStyleMissing or PlannedTestVariantContentCode.InvalidInput or PlannedTestVariantContentCode.TooManyQuickRows or PlannedTestVariantContentCode.TooManyQuickFields or PlannedTestVariantContentCode.DuplicateQuickRowId or PlannedTestVariantContentCode.DuplicateQuickFieldId or PlannedTestVariantContentCode.InvalidQuickValue or PlannedTestVariantContentCode.RequiredQuickValueMissing or PlannedTestVariantContentCode.PayloadTooLarge => AiActionErrorCode.InvalidArguments,
            _ => AiActionErrorCode.InternalFailure
        });

    /// <summary>
    /// Both the "project.planning.attachment.*" and "project.attachment.*" ids go to the same
    /// commit method. This list must stay in step with IsPlanningAttachmentWrite and
    /// PreparePlanningAttachment.
    /// </summary>
    private JObject CommitPlanningAttachment(string id, Project project, User user, AiActionPreviewDraft draft) => id switch {
        "project.planning.attachment.upload" or "project.attachment.upload" => CommitPlanningAttachmentUpload(project, user, draft),
        "project.planning.attachment.update" or "project.attachment.update" => CommitPlanningAttachmentUpdate(project, user, draft),
        "project.planning.attachment.delete" or "project.attachment.delete" => CommitPlanningAttachmentDelete(project, user, draft),
        _ => throw new AiActionException(AiActionErrorCode.ActionNotExposed)
    };

    /// <summary>
    /// Commits a prepared upload. The staged file is inspected, validated and fingerprint-checked
    /// before it is consumed, so a failed check or stale preview leaves it unconsumed.
    /// </summary>
    private JObject CommitPlanningAttachmentUpload(
        Project project,
        User user,
        AiActionPreviewDraft draft) {
        string ownerKind = draft.Arguments["ownerKind"]!.Value<string>()!;
        int ownerId = draft.Arguments["ownerId"]!.Value<int>();
        string attachmentReferenceId = draft.Arguments["attachmentReferenceId"]!.Value<string>()!;
        // Prepare stored this id in "D" format, and it is the same id used there to inspect the
        // staged file.
        Guid consumptionId = Guid.Parse(draft.Arguments["consumptionId"]!.Value<string>()!);
        AiActionAttachmentContent content = InspectStagedAttachment(
            draft.Actor,
            attachmentReferenceId,
            consumptionId,
            AiActionErrorCode.AttachmentValidationFailed);
        PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateUpload(
            project,
            user,
            ownerKind,
            ownerId,
            content.FileName,
            content.Content);
        ThrowForPlanningAttachmentCode(validation.Code);
        EnsureStructureUnchanged(PlanningAttachmentUploadFingerprint(validation, content), draft.TargetFingerprint);
        // From here on, the consumed content is what gets uploaded, not the copy inspected above.
        content = ConsumeStagedAttachment(draft.Actor, attachmentReferenceId, consumptionId);
        PlanningAttachmentMutationResult result;
        try {
            result = PlanningAttachmentActionService.Upload(
                project,
                user,
                ownerKind,
                ownerId,
                content.FileName,
                content.Content,
                draft.Arguments["displayName"]?.Type == JTokenType.Null ? null : draft.Arguments["displayName"]?.Value<string>(),
                draft.Arguments["remarks"]?.Value<string>());
        } catch (Exception exception) {
            // By this point the staged file has already been consumed. The owner is logged and the
            // exception is rethrown unchanged.
            _logger.LogError(
                exception,
                "Planning-attachment upload commit failed. OwnerKind='{OwnerKind}', OwnerID='{OwnerId}'.",
                ownerKind,
                ownerId);
            throw;
        }
        // The mutation result is checked separately, because validation passing does not guarantee
        // that the write succeeded.
        ThrowForPlanningAttachmentCode(result.Code);
        return PlanningAttachmentResult(
            result,
            AiActionLocalization.UploadedAttachment(result.Attachment!.UserReadableName, result.Owner!.Title),
            result.Changed);
    }

    /// <summary>
    /// Commits a prepared metadata update. It validates again and checks the fingerprint before
    /// writing, and the display name and remarks it reads are always strings, because prepare
    /// stores them that way.
    /// </summary>
    private static JObject CommitPlanningAttachmentUpdate(
        Project project,
        User user,
        AiActionPreviewDraft draft) {
        string ownerKind = draft.Arguments["ownerKind"]!.Value<string>()!;
        int ownerId = draft.Arguments["ownerId"]!.Value<int>();
        int attachmentId = draft.Arguments["attachmentId"]!.Value<int>();
        PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
        ThrowForPlanningAttachmentCode(validation.Code);
        EnsureStructureUnchanged(PlanningAttachmentFingerprint(validation), draft.TargetFingerprint);
        PlanningAttachmentMutationResult result = PlanningAttachmentActionService.Update(
            project,
            user,
            ownerKind,
            ownerId,
            attachmentId,
            draft.Arguments["displayName"]!.Value<string>(),
            draft.Arguments["remarks"]!.Value<string>());
        ThrowForPlanningAttachmentCode(result.Code);
        return PlanningAttachmentResult(
            result,
            AiActionLocalization.UpdatedAttachment(result.Attachment!.UserReadableName, result.Owner!.Title),
            result.Changed);
    }

    /// <summary>
    /// Commits a prepared delete, with the same validation and fingerprint check before the write
    /// as the update.
    /// </summary>
    private static JObject CommitPlanningAttachmentDelete(
        Project project,
        User user,
        AiActionPreviewDraft draft) {
        string ownerKind = draft.Arguments["ownerKind"]!.Value<string>()!;
        int ownerId = draft.Arguments["ownerId"]!.Value<int>();
        int attachmentId = draft.Arguments["attachmentId"]!.Value<int>();
        PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
        ThrowForPlanningAttachmentCode(validation.Code);
        EnsureStructureUnchanged(PlanningAttachmentFingerprint(validation), draft.TargetFingerprint);
        // The name is taken before Delete runs, so the message and title can still show it
        // afterwards.
        string title = validation.Attachment!.UserReadableName;
        PlanningAttachmentMutationResult result = PlanningAttachmentActionService.Delete(
            project,
            user,
            ownerKind,
            ownerId,
            attachmentId);
        ThrowForPlanningAttachmentCode(result.Code);
        return new JObject {
            ["message"] = AiActionLocalization.DeletedAttachment(title, result.Owner!.Title),
            ["entityType"] = "planning-attachment",
            ["itemId"] = attachmentId,
            ["itemKind"] = "planning-attachment",
            ["title"] = title,
            ["ownerKind"] = result.Owner.Kind,
            ["ownerId"] = result.Owner.Item.ID,
            ["url"] = result.Owner.Url,
            ["changedCount"] = 1,
            ["objectVersion"] = PlanningAttachmentSetFingerprint(result.Owner)
        };
    }

    /// <summary>
    /// The six ids handled by CommitPlanningAttachment and PreparePlanningAttachment.
    /// </summary>
    private static bool IsPlanningAttachmentWrite(string id) =>
        id is "project.planning.attachment.upload" or
        "project.planning.attachment.update" or
        "project.planning.attachment.delete" or
        "project.attachment.upload" or
        "project.attachment.update" or
        "project.attachment.delete";

    private AiActionPreviewHandle PreparePlanningAttachment(
        string id,
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments) => id switch {
            "project.planning.attachment.upload" or "project.attachment.upload" => PreparePlanningAttachmentUpload(project, user, actor, key, arguments, id),
            "project.planning.attachment.update" or "project.attachment.update" => PreparePlanningAttachmentUpdate(project, user, actor, key, arguments, id),
            "project.planning.attachment.delete" or "project.attachment.delete" => PreparePlanningAttachmentDelete(project, user, actor, key, arguments, id),
            _ => throw new AiActionException(AiActionErrorCode.ActionNotExposed)
        };

    /// <summary>
    /// Prepares an upload preview. The staged file is only inspected here; consumption waits for
    /// the commit.
    /// </summary>
    private AiActionPreviewHandle PreparePlanningAttachmentUpload(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments,
        string capabilityId) {
        // The owner capability is checked before any argument is read.
        EnsureAttachmentOwnerCapability(arguments, capabilityId);
        RequireExactProperties(arguments, "ownerKind", "ownerId", "attachmentReferenceId", "displayName", "remarks");
        string ownerKind = ReadPlanningAttachmentOwnerKind(arguments);
        int ownerId = ReadAttachmentOwnerId(arguments, ownerKind);
        string attachmentId = ReadAttachmentReference(arguments);
        // The display name may be absent (up to 500 characters). Remarks may be up to 10000
        // characters, and missing remarks become an empty string.
        string? displayName = ReadAttachmentText(arguments, "displayName", 500, true);
        string remarks = ReadAttachmentText(arguments, "remarks", 10000, true) ?? string.Empty;
        // This id is stored in the draft, so the commit inspects and consumes the file with the
        // same id.
        Guid consumptionId = AiActionAttachmentStagingService.CreateConsumptionId(actor, capabilityId, key, attachmentId);
        AiActionAttachmentContent content = InspectStagedAttachment(
            actor,
            attachmentId,
            consumptionId,
            AiActionErrorCode.InvalidArguments);
        PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateUpload(
            project,
            user,
            ownerKind,
            ownerId,
            content.FileName,
            content.Content);
        ThrowForPlanningAttachmentCode(validation.Code);
        // The file name stands in for a missing display name, but only in the preview; the stored
        // arguments keep null.
        string preparedDisplayName = displayName ?? content.FileName;
        // One entry shows the attachment going from absent to present. A remarks entry is added
        // only when remarks are non-empty, e.g. 120 characters gives 0 → 120.
        JArray changes = new(AttachmentChange("attachment", AiActionLocalization.AttachmentAbsent, preparedDisplayName));
        if (remarks.Length > 0) {
            changes.Add(AttachmentLengthChange("attachment-remarks-length", 0, remarks.Length));
        }
        JObject argumentsWithConsumedHandle = new() {
            ["ownerKind"] = ownerKind,
            ["ownerId"] = ownerId,
            ["attachmentReferenceId"] = attachmentId,
            ["consumptionId"] = consumptionId.ToString("D"),
            ["displayName"] = displayName is null ? JValue.CreateNull() : displayName,
            ["remarks"] = remarks
        };
        // The fingerprint comes from the same validation and content inputs that the commit
        // recomputes and compares.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            capabilityId,
            key,
            argumentsWithConsumedHandle,
            PlanningAttachmentUploadFingerprint(validation, content),
            CreatePlanningAttachmentPreview(
                validation,
                "upload-attachment",
                preparedDisplayName,
                AiActionLocalization.PreviewUploadAttachment(
                    preparedDisplayName,
                    validation.Owner!.Title,
                    content.Content.Length),
                changes,
                AiActionRiskClass.Write,
                ownerId,
                content),
            PreviewLifetime));
    }

    /// <summary>
    /// Prepares an update preview of the display name and remarks for an existing attachment.
    /// </summary>
    private AiActionPreviewHandle PreparePlanningAttachmentUpdate(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments,
        string capabilityId) {
        EnsureAttachmentOwnerCapability(arguments, capabilityId);
        RequireExactProperties(
            arguments,
            "ownerKind",
            "ownerId",
            "attachmentId",
            "displayName",
            "remarks");
        string ownerKind = ReadPlanningAttachmentOwnerKind(arguments);
        int ownerId = ReadAttachmentOwnerId(arguments, ownerKind);
        int attachmentId = ReadPositiveId(arguments, "attachmentId");
        // Passing false makes the display name required here, which the null-forgiving operator
        // relies on.
        string displayName = ReadAttachmentText(arguments, "displayName", 500, false)!;
        string remarks = ReadAttachmentText(arguments, "remarks", 10000, true) ?? string.Empty;
        PlanningAttachmentValidation validation = PlanningAttachmentActionService.ValidateAttachment(
            project,
            user,
            ownerKind,
            ownerId,
            attachmentId);
        ThrowForPlanningAttachmentCode(validation.Code);
        Attachment attachment = validation.Attachment!;
        JArray changes = [];
        // Ordinal comparison, so an edit that changes only letter case still counts as a change.
        if (!string.Equals(attachment.UserReadableName, displayName, StringComparison.Ordinal)) {
            changes.Add(AttachmentChange(
                "attachment-display-name",
                attachment.UserReadableName,
                displayName));
        }
        // Stored null remarks count as empty, and the entry reports lengths, e.g. null → 40
        // characters gives 0 → 40. If neither value differs, the change list stays empty but a
        // preview is still stored.
        if (!string.Equals(attachment.Remarks ?? string.Empty, remarks, StringComparison.Ordinal)) {
            changes.Add(AttachmentLengthChange(
                "attachment-remarks-length",
                attachment.Remarks?.Length ?? 0,
                remarks.Length));
        }
        // Remarks are stored as a string, never null, which the commit's non-null read depends on.
        // No file content is passed to the preview.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            capabilityId,
            key,
            new JObject {
                ["ownerKind"] = ownerKind,
                ["ownerId"] = ownerId,
                ["attachmentId"] = attachmentId,
                ["displayName"] = displayName,
                ["remarks"] = remarks
            },
            PlanningAttachmentFingerprint(validation),
            CreatePlanningAttachmentPreview(
                validation,
                "update-attachment",
                attachment.UserReadableName,
                AiActionLocalization.PreviewUpdateAttachment(
                    attachment.UserReadableName,
                    validation.Owner!.Title),
                changes,
                AiActionRiskClass.Write,
                attachmentId,
                null),
            PreviewLifetime));
    }
}
