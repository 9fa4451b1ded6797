/*
 * Builds previews for test-result attachment actions, storing drafts that the matching commit
 * methods later replay. Each prepare checks the argument object against the keys it reads and
 * parses ids and text. It validates through ResultAttachmentService and fails early on a bad code.
 * It then builds a list of changes and stores a draft with the arguments, a fingerprint and
 * preview details. Upload ties the staged file to a consumption id derived from the actor,
 * capability id, key and reference, and fingerprints both the validation and the file content.
 * Delete previews are marked Destructive, while upload and update are marked Medium.
 */
#nullable enable

using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// This dispatch mirrors CommitTestResultAttachment, so an id supported here needs a matching
    /// commit branch. Unknown ids raise ProviderConfigurationError.
    /// </summary>
    private AiActionPreviewHandle PrepareTestResultAttachment(string id, Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        return id switch
        {
            "project.test-result.attachment.upload" => PrepareTestResultAttachmentUpload(project, user, actor, key, arguments),
            "project.test-result.attachment.update" => PrepareTestResultAttachmentUpdate(project, user, actor, key, arguments),
            "project.test-result.attachment.delete" => PrepareTestResultAttachmentDelete(project, user, actor, key, arguments),
            _ => throw new AiActionException(AiActionErrorCode.ProviderConfigurationError)
        };
    }

    private AiActionPreviewHandle PrepareTestResultAttachmentUpload(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        // The four keys checked here are exactly the ones read below and written into the stored
        // arguments.
        RequireExactProperties(arguments, "plannedTestCaseVariantId", "attachmentReferenceId", "displayName", "remarks");

        Int32 variantId = ReadPositiveId(arguments, "plannedTestCaseVariantId");
        String attachmentReferenceId = ReadAttachmentReference(arguments);
        // displayName may be null, which later means falling back to the file name. Null remarks
        // collapse to an empty string, so the stored argument and the length checks always see a
        // string.
        String? displayName = ReadAttachmentText(arguments, "displayName", 500, allowNull: true);
        String remarks = ReadAttachmentText(arguments, "remarks", 10000, allowNull: true) ?? String.Empty;
        // The consumption id is built from the actor, capability id, idempotency key and
        // reference. It is stored in the draft so that the commit inspects and consumes this same
        // staged item.
        Guid consumptionId = AiActionAttachmentStagingService.CreateConsumptionId(actor,
                                                                                  "project.test-result.attachment.upload",
                                                                                  key,
                                                                                  attachmentReferenceId);
        AiActionAttachmentContent content = InspectStagedAttachment(actor, attachmentReferenceId, consumptionId);
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateUpload(project,
                                                                                           user,
                                                                                           variantId,
                                                                                           content.FileName,
                                                                                           content.Content);

        ThrowForTestResultAttachmentCode(validation.Code);
        // With no display name, the file name is used; for example, a null displayName and a file
        // named "log.txt" give "log.txt".
        String resultingName = displayName ?? content.FileName;
        // The attachment is shown going from AttachmentAbsent to its resulting name. Remarks
        // appear only as a length; for example, 42 characters of remarks show as a change from 0
        // to 42.
        var changes = new JArray(AttachmentChange("attachment", AiActionLocalization.AttachmentAbsent, resultingName));
        if (remarks.Length > 0)
            changes.Add(AttachmentLengthChange("attachment-remarks-length", 0, remarks.Length));

        // displayName is written as an explicit JSON null when absent, which is the case the
        // upload commit checks for. Because no attachment exists yet, itemId is the variant id,
        // with itemKind planned-test-case-variant. The preview also exposes the byte length and
        // SHA-256 of the staged content.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor,
                                                              "project.test-result.attachment.upload",
                                                              key,
                                                              new JObject
                                                              {
                                                                  ["plannedTestCaseVariantId"] = variantId,
                                                                  ["attachmentReferenceId"] = attachmentReferenceId,
                                                                  ["consumptionId"] = consumptionId.ToString("D"),
                                                                  ["displayName"] = displayName is null ? JValue.CreateNull() : displayName,
                                                                  ["remarks"] = remarks
                                                              },
                                                              TestResultAttachmentUploadFingerprint(validation, content),
                                                              new JObject
                                                              {
                                                                  ["summary"] = AiActionLocalization.PreviewUploadAttachment(resultingName,
                                                                                                                              validation.Variant.TitleIntelligent,
                                                                                                                              content.Content.Length),
                                                                  ["operation"] = "upload-attachment",
                                                                  ["entityType"] = "test-result-attachment",
                                                                  ["itemId"] = variantId,
                                                                  ["itemKind"] = "planned-test-case-variant",
                                                                  ["title"] = resultingName,
                                                                  ["testRunId"] = validation.TestRun.ID,
                                                                  ["plannedTestCaseVariantId"] = variantId,
                                                                  ["changes"] = changes,
                                                                  ["affectedObjectCount"] = 1,
                                                                  ["riskClass"] = AiActionRiskClass.Medium.ToString(),
                                                                  ["requiresExplicitCommit"] = true,
                                                                  ["byteLength"] = content.Content.Length,
                                                                  ["sha256"] = content.Sha256,
                                                                  ["remarksLength"] = remarks.Length
                                                              }, PreviewLifetime));
    }

    private AiActionPreviewHandle PrepareTestResultAttachmentUpdate(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        RequireExactProperties(arguments, "plannedTestCaseVariantId", "attachmentId", "displayName", "remarks");

        Int32 variantId = ReadPositiveId(arguments, "plannedTestCaseVariantId");
        Int32 attachmentId = ReadPositiveId(arguments, "attachmentId");
        // Unlike upload, update passes allowNull: false for displayName, because the name replaces
        // the existing one rather than falling back to a file name.
        String? displayName = ReadAttachmentText(arguments, "displayName", 500, allowNull: false);
        String remarks = ReadAttachmentText(arguments, "remarks", 10000, allowNull: true) ?? String.Empty;
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateAttachment(project,
                                                                                               user,
                                                                                               variantId,
                                                                                               attachmentId);

        ThrowForTestResultAttachmentCode(validation.Code);
        // The null-forgiving access relies on the code check just above having passed for an
        // existing attachment.
        Attachment attachment = validation.Attachment!;
        var changes = new JArray();

        // The name comparison is ordinal, so a change of case alone, such as "Log" to "log", is
        // listed as a change.
        if (!String.Equals(attachment.UserReadableName, displayName, StringComparison.Ordinal))
            changes.Add(AttachmentChange("attachment-display-name", attachment.UserReadableName, displayName));

        // A stored null remark is treated as empty. So null to "" lists no change, while 10 stored
        // characters replaced by empty remarks show as 10 to 0.
        if (!String.Equals(attachment.Remarks ?? String.Empty, remarks, StringComparison.Ordinal))
            changes.Add(AttachmentLengthChange("attachment-remarks-length", attachment.Remarks?.Length ?? 0, remarks.Length));

        // When nothing differs, the changes array is empty but the preview is still stored for
        // commit.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor,
                                                              "project.test-result.attachment.update",
                                                              key,
                                                              new JObject
                                                              {
                                                                  ["plannedTestCaseVariantId"] = variantId,
                                                                  ["attachmentId"] = attachmentId,
                                                                  ["displayName"] = displayName,
                                                                  ["remarks"] = remarks
                                                              },
                                                              TestResultAttachmentFingerprint(validation),
                                                              CreateTestResultAttachmentPreview(validation,
                                                                                                "update-attachment",
                                                                                                attachment.UserReadableName,
                                                                                                AiActionLocalization.PreviewUpdateAttachment(attachment.UserReadableName,
                                                                                                                                             validation.Variant.TitleIntelligent),
                                                                                                changes,
                                                                                                AiActionRiskClass.Medium), PreviewLifetime));
    }

    private AiActionPreviewHandle PrepareTestResultAttachmentDelete(Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        // Delete accepts only the two ids, with no name or remarks.
        RequireExactProperties(arguments, "plannedTestCaseVariantId", "attachmentId");

        Int32 variantId = ReadPositiveId(arguments, "plannedTestCaseVariantId");
        Int32 attachmentId = ReadPositiveId(arguments, "attachmentId");
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateAttachment(project,
                                                                                               user,
                                                                                               variantId,
                                                                                               attachmentId);

        ThrowForTestResultAttachmentCode(validation.Code);
        Attachment attachment = validation.Attachment!;

        // The preview shows the attachment's current name going to AttachmentRemoved. The risk
        // class is Destructive, unlike the Medium used for upload and update.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor,
                                                              "project.test-result.attachment.delete",
                                                              key,
                                                              new JObject
                                                              {
                                                                  ["plannedTestCaseVariantId"] = variantId,
                                                                  ["attachmentId"] = attachmentId
                                                              },
                                                              TestResultAttachmentFingerprint(validation),
                                                              CreateTestResultAttachmentPreview(validation,
                                                                                                "delete-attachment",
                                                                                                attachment.UserReadableName,
                                                                                                AiActionLocalization.PreviewDeleteAttachment(attachment.UserReadableName,
                                                                                                                                              validation.Variant.TitleIntelligent),
                                                                                                new JArray(AttachmentChange("attachment", attachment.UserReadableName, AiActionLocalization.AttachmentRemoved)),
                                                                                                AiActionRiskClass.Destructive), PreviewLifetime));
    }
}
