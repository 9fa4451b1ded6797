/*
 * Commits the three test-result attachment actions: upload, update and delete.
 * CommitTestResultAttachment dispatches on the capability id. Each commit reads back the arguments
 * stored at preview time, validates again through ResultAttachmentService and compares a freshly
 * computed fingerprint with draft.TargetFingerprint. Only then does it perform the mutation and
 * return a JSON reply. Upload first inspects the staged file and consumes it only after validation
 * and the fingerprint check pass. IsTestResultAttachmentWrite recognises the same three ids used
 * by both dispatchers.
 */
#nullable enable

using System;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// These ids must match the ones in PrepareTestResultAttachment and
    /// IsTestResultAttachmentWrite. Any other id is reported as ProviderConfigurationError.
    /// </summary>
    private JObject CommitTestResultAttachment(string id, Project project, User user, AiActionPreviewDraft draft)
    {
        return id switch
        {
            "project.test-result.attachment.upload" => CommitTestResultAttachmentUpload(project, user, draft),
            "project.test-result.attachment.update" => CommitTestResultAttachmentUpdate(project, user, draft),
            "project.test-result.attachment.delete" => CommitTestResultAttachmentDelete(project, user, draft),
            _ => throw new AiActionException(AiActionErrorCode.ProviderConfigurationError)
        };
    }

    private JObject CommitTestResultAttachmentUpload(Project project, User user, AiActionPreviewDraft draft)
    {
        Int32 variantId = draft.Arguments["plannedTestCaseVariantId"]!.Value<Int32>();
        String reference = draft.Arguments["attachmentReferenceId"]!.Value<String>()!;
        // Prepare stores the consumption id as a "D"-format string, which Guid.Parse turns back
        // into the same Guid.
        Guid consumptionId = Guid.Parse(draft.Arguments["consumptionId"]!.Value<String>()!);

        // This call passes PreviewConflict as the error code, so a staged file that cannot be read
        // at commit time surfaces as a conflict.
        AiActionAttachmentContent content = InspectStagedAttachment(draft.Actor, reference, consumptionId, AiActionErrorCode.PreviewConflict);
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateUpload(project,
                                                                                           user,
                                                                                           variantId,
                                                                                           content.FileName,
                                                                                           content.Content);

        ThrowForTestResultAttachmentCode(validation.Code);
        // The fingerprint is built by the same function prepare used, from the validation and the
        // staged content. A changed variant or different staged bytes therefore fails here, before
        // the staged item is consumed.
        EnsureStructureUnchanged(TestResultAttachmentUploadFingerprint(validation, content), draft.TargetFingerprint);
        // From here on, content is the consumed copy, and that copy is what gets uploaded.
        content = ConsumeStagedAttachment(draft.Actor, reference, consumptionId);

        TestResultAttachmentMutationResult result;

        try
        {
            // An explicit JSON null for displayName, which prepare writes when no name was given,
            // and a missing key both pass null. Remarks arrive as the string prepare stored, which
            // is empty when none were given.
            result = ResultAttachmentService.Upload(project,
                                                    user,
                                                    variantId,
                                                    content.FileName,
                                                    content.Content,
                                                    draft.Arguments["displayName"]?.Type == JTokenType.Null ? null : draft.Arguments["displayName"]?.Value<String>(),
                                                    draft.Arguments["remarks"]?.Value<String>());
        }
        catch (Exception exception)
        {
            // The staged item has already been consumed at this point. The log records the run and
            // variant ids from the earlier validation, and the bare throw rethrows the original
            // exception with its stack.
            _logger.LogError(exception,
                             "Result-attachment upload commit failed. TestRunID='{TestRunId}', PlannedTestCaseVariantID='{VariantId}'.",
                             validation.TestRun.ID,
                             variantId);
            throw;
        }

        // The result code is checked even when no exception occurred.
        ThrowForTestResultAttachmentCode(result.Code);
        return TestResultAttachmentResult(result, AiActionLocalization.UploadedAttachment(result.Attachment.UserReadableName,
                                                                                          result.Variant.TitleIntelligent), result.Changed);
    }

    /// <summary>
    /// Update involves no staged content: it validates, compares the fingerprint and then updates
    /// the name and remarks stored in the draft.
    /// </summary>
    private static JObject CommitTestResultAttachmentUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        Int32 variantId = draft.Arguments["plannedTestCaseVariantId"]!.Value<Int32>();
        Int32 attachmentId = draft.Arguments["attachmentId"]!.Value<Int32>();
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateAttachment(project,
                                                                                               user,
                                                                                               variantId,
                                                                                               attachmentId);

        ThrowForTestResultAttachmentCode(validation.Code);
        EnsureStructureUnchanged(TestResultAttachmentFingerprint(validation), draft.TargetFingerprint);

        TestResultAttachmentMutationResult result = ResultAttachmentService.Update(project,
                                                                                   user,
                                                                                   variantId,
                                                                                   attachmentId,
                                                                                   draft.Arguments["displayName"]!.Value<String>(),
                                                                                   draft.Arguments["remarks"]!.Value<String>());

        ThrowForTestResultAttachmentCode(result.Code);
        return TestResultAttachmentResult(result, AiActionLocalization.UpdatedAttachment(result.Attachment.UserReadableName,
                                                                                        result.Variant.TitleIntelligent), result.Changed);
    }

    private static JObject CommitTestResultAttachmentDelete(Project project, User user, AiActionPreviewDraft draft)
    {
        Int32 variantId = draft.Arguments["plannedTestCaseVariantId"]!.Value<Int32>();
        Int32 attachmentId = draft.Arguments["attachmentId"]!.Value<Int32>();
        TestResultAttachmentValidation validation = ResultAttachmentService.ValidateAttachment(project,
                                                                                               user,
                                                                                               variantId,
                                                                                               attachmentId);

        ThrowForTestResultAttachmentCode(validation.Code);
        EnsureStructureUnchanged(TestResultAttachmentFingerprint(validation), draft.TargetFingerprint);

        // The name is read from the validation before the delete, so the message and reply can
        // still name the removed attachment.
        String title = validation.Attachment.UserReadableName;
        var result = ResultAttachmentService.Delete(project, user, variantId, attachmentId);

        ThrowForTestResultAttachmentCode(result.Code);
        // changedCount is always 1 here. objectVersion fingerprints the remaining attachment set
        // of the run, variant and result item rather than the deleted attachment.
        return new JObject
        {
            ["message"] = AiActionLocalization.DeletedAttachment(title, result.Variant.TitleIntelligent),
            ["entityType"] = "test-result-attachment",
            ["itemId"] = attachmentId,
            ["itemKind"] = "test-result-attachment",
            ["title"] = title,
            ["testRunId"] = result.TestRun.ID,
            ["plannedTestCaseVariantId"] = result.Variant.ID,
            ["parentResultItemId"] = result.ResultItem.ID,
            ["url"] = RunnerUrl(result.TestRun, result.Variant),
            ["changedCount"] = 1,
            ["objectVersion"] = TestResultAttachmentSetFingerprint(result.TestRun, result.Variant, result.ResultItem)
        };
    }

    private static bool IsTestResultAttachmentWrite(string id)
    {
        return id is "project.test-result.attachment.upload"
                  or "project.test-result.attachment.update"
                  or "project.test-result.attachment.delete";
    }
}
