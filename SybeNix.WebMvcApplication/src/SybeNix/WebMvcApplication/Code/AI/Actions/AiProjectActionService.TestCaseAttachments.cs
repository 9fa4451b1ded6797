/*
 * Runs the AI two-phase flow for test case attachments and promoted attributes: a prepare step
 * validates the arguments and the current state, then stores a draft with a target fingerprint and
 * a preview JSON in _previewStore, and a later commit step acts on that draft. Each commit
 * re-validates through AttachmentService and recomputes the fingerprint. EnsureStructureUnchanged
 * compares it with the draft's TargetFingerprint, so a change made between preview and commit
 * stops the action. Attachment service codes become AiActionException codes through
 * ThrowForAttachmentCode. For uploads, staged content is inspected first and consumed only after
 * the checks pass.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Builds a preview for changing an attachment's display name and remarks. For example,
        /// renaming "log.txt" to "run log.txt" with the same remarks gives one change entry,
        /// affectedObjectCount 1 and unchanged false. Identical values give an empty changes array,
        /// but a draft is still stored.
        /// </summary>
        private AiActionPreviewHandle PrepareTestCaseAttachmentUpdate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
        {
            EnsureProperties(arguments, "testCaseId", "attachmentId", "displayName", "remarks");
            int testCaseId = ReadPositiveId(arguments, "testCaseId");
            int attachmentId = ReadPositiveId(arguments, "attachmentId");
            // The display name is required, trimmed and at most 500 characters, and it is rejected
            // if empty after trimming. Remarks are optional, and a missing or null value becomes
            // an empty string, so the stored draft always holds a string.
            string displayName = ReadAttachmentText(arguments, "displayName", 500, false);
            string remarks = ReadAttachmentText(arguments, "remarks", 10000, true) ?? string.Empty;
            TestLibraryAttachmentValidation validation = AttachmentService.ValidateAttachment(project, user, testCaseId, attachmentId);
            // Any non-Success code throws here. The null-forgiving reads of Attachment and
            // TestCase below rely on a Success result carrying both.
            ThrowForAttachmentCode(validation.Code);
            var attachment = validation.Attachment!;
            JArray changes = new JArray();
            if (!string.Equals(attachment.UserReadableName, displayName, StringComparison.Ordinal))
                changes.Add(AttachmentChange("attachment-display-name", attachment.UserReadableName, displayName));
            // A stored null remark is folded to an empty string, so null versus "" does not count
            // as a change.
            if (!string.Equals(attachment.Remarks ?? string.Empty, remarks, StringComparison.Ordinal))
                changes.Add(AttachmentChange("attachment-remarks", attachment.Remarks, remarks));
            string caseTitle = validation.TestCase!.Title ?? string.Empty;
            // The draft keeps the normalized (trimmed) values. The fingerprint covers the test
            // case, its whole attachment set and this attachment, and commit compares against it.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor, "project.test-case.attachment.update", idempotencyKey, new JObject { ["testCaseId"] = testCaseId, ["attachmentId"] = attachmentId, ["displayName"] = displayName, ["remarks"] = remarks }, AttachmentFingerprint(validation.TestCase, attachment), new JObject
            {
                ["summary"] = AiActionLocalization.PreviewUpdateAttachment(attachment.UserReadableName, caseTitle),
                ["operation"] = "update-attachment",
                ["entityType"] = "attachment",
                ["itemId"] = attachmentId,
                ["title"] = attachment.UserReadableName,
                ["changes"] = changes,
                ["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
                ["riskClass"] = AiActionRiskClass.ReviewSafeUpdate.ToString(),
                ["requiresExplicitCommit"] = true,
                ["unchanged"] = changes.Count == 0,
            }, PreviewLifetime));
        }

        /// <summary>
        /// A delete preview always reports one affected object and the Destructive risk class.
        /// Unlike the update preview, it has no unchanged flag.
        /// </summary>
        private AiActionPreviewHandle PrepareTestCaseAttachmentDelete(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments)
        {
            EnsureProperties(arguments, "testCaseId", "attachmentId");
            int testCaseId = ReadPositiveId(arguments, "testCaseId");
            int attachmentId = ReadPositiveId(arguments, "attachmentId");
            TestLibraryAttachmentValidation validation = AttachmentService.ValidateAttachment(project, user, testCaseId, attachmentId);
            ThrowForAttachmentCode(validation.Code);
            var attachment = validation.Attachment!;
            string caseTitle = validation.TestCase!.Title ?? string.Empty;
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor, "project.test-case.attachment.delete", idempotencyKey, new JObject { ["testCaseId"] = testCaseId, ["attachmentId"] = attachmentId }, AttachmentFingerprint(validation.TestCase, attachment), new JObject
                {
                    ["summary"] = AiActionLocalization.PreviewDeleteAttachment(attachment.UserReadableName, caseTitle),
                    ["operation"] = "delete-attachment",
                    ["entityType"] = "attachment",
                    ["itemId"] = attachmentId,
                    ["title"] = attachment.UserReadableName,
                    ["changes"] = new JArray(AttachmentChange("attachment", attachment.UserReadableName, AiActionLocalization.AttachmentRemoved)),
                    ["affectedObjectCount"] = 1,
                    ["riskClass"] = AiActionRiskClass.Destructive.ToString(),
                    ["requiresExplicitCommit"] = true,
                }, PreviewLifetime));
        }

        /// <summary>
        /// Commits an upload by checking the staged file and the test case again before consuming
        /// the staged content and calling Upload. The result is always reported as changed.
        /// </summary>
        private JObject CommitTestCaseAttachmentUpload(Project project, User user, AiActionPreviewDraft draft)
        {
            int testCaseId = draft.Arguments["testCaseId"]!.Value<int>();
            string attachmentReferenceId = draft.Arguments["attachmentReferenceId"]!.Value<string>()!;
            Guid consumptionId = Guid.Parse(draft.Arguments["consumptionId"]!.Value<string>()!);
            // OriginalStateChanged replaces the default InvalidInput, so a staged file that can no
            // longer be inspected at commit is reported as a state change.
            AiActionAttachmentContent staged = InspectStagedAttachment(
                draft.Actor,
                attachmentReferenceId,
                consumptionId,
                AiActionErrorCode.OriginalStateChanged);
            // ValidateUpload is a dry check with the staged name and bytes. It runs before
            // anything is consumed.
            TestLibraryAttachmentValidation uploadValidation = AttachmentService.ValidateUpload(
                project,
                user,
                testCaseId,
                staged.FileName,
                staged.Content);
            ThrowForAttachmentCode(uploadValidation.Code);
            // The aggregate fingerprint includes the staged SHA-256, length and file name, so
            // different content behind the same reference also fails this check.
            EnsureStructureUnchanged(AttachmentAggregateFingerprint(uploadValidation.TestCase!, staged), draft.TargetFingerprint);

            // Consumption happens only after every check has passed. The content it returns, not
            // the inspected copy, is what gets uploaded.
            staged = ConsumeStagedAttachment(draft.Actor, attachmentReferenceId, consumptionId);
            TestLibraryAttachmentValidation validation = AttachmentService.Upload(
                project,
                user,
                testCaseId,
                staged.FileName,
                staged.Content,
                draft.Arguments["displayName"]?.Type == JTokenType.Null ? null : draft.Arguments["displayName"]?.Value<string>(),
                draft.Arguments["remarks"]?.Value<string>());
            ThrowForAttachmentCode(validation.Code);
            return AttachmentResult(
                validation.Attachment!,
                validation.TestCase!,
                AiActionLocalization.UploadedAttachment(validation.Attachment!.UserReadableName, validation.TestCase!.Title ?? string.Empty),
                changed: true);
        }

        /// <summary>
        /// Commits an update after re-validating the attachment and matching the preview
        /// fingerprint.
        /// </summary>
        private static JObject CommitTestCaseAttachmentUpdate(Project project, User user, AiActionPreviewDraft draft)
        {
            TestLibraryAttachmentValidation precheck = AttachmentService.ValidateAttachment(
                project,
                user,
                draft.Arguments["testCaseId"]!.Value<int>(),
                draft.Arguments["attachmentId"]!.Value<int>());
            ThrowForAttachmentCode(precheck.Code);
            EnsureStructureUnchanged(AttachmentFingerprint(precheck.TestCase!, precheck.Attachment!), draft.TargetFingerprint);
            string displayName = draft.Arguments["displayName"]!.Value<string>()!;
            string? remarks = draft.Arguments["remarks"]!.Value<string>();
            // The changed flag is computed against the state before Update runs. Prepare stores
            // remarks as a string, so the comparison sees "" rather than null for empty remarks.
            bool changed = !string.Equals(precheck.Attachment!.UserReadableName, displayName, StringComparison.Ordinal)
                           || !string.Equals(precheck.Attachment.Remarks ?? string.Empty, remarks, StringComparison.Ordinal);
            TestLibraryAttachmentValidation validation = AttachmentService.Update(project, user, precheck.TestCase!.ID, precheck.Attachment.ID, displayName, remarks);
            ThrowForAttachmentCode(validation.Code);
            return AttachmentResult(
                validation.Attachment!,
                validation.TestCase!,
                AiActionLocalization.UpdatedAttachment(validation.Attachment!.UserReadableName, validation.TestCase!.Title ?? string.Empty),
                changed);
        }

        /// <summary>
        /// Commits a delete after the same re-validation and fingerprint match as an update. The
        /// result always reports changedCount 1.
        /// </summary>
        private static JObject CommitTestCaseAttachmentDelete(Project project, User user, AiActionPreviewDraft draft)
        {
            TestLibraryAttachmentValidation precheck = AttachmentService.ValidateAttachment(
                project,
                user,
                draft.Arguments["testCaseId"]!.Value<int>(),
                draft.Arguments["attachmentId"]!.Value<int>());
            ThrowForAttachmentCode(precheck.Code);
            EnsureStructureUnchanged(AttachmentFingerprint(precheck.TestCase!, precheck.Attachment!), draft.TargetFingerprint);
            // The name and parent are captured before deletion so that the message and the result
            // can still use them afterwards.
            string fileName = precheck.Attachment!.UserReadableName;
            TestCase parent = precheck.TestCase!;
            TestLibraryAttachmentValidation validation = AttachmentService.Delete(project, user, parent.ID, precheck.Attachment.ID);
            ThrowForAttachmentCode(validation.Code);
            return new JObject
            {
                ["message"] = AiActionLocalization.DeletedAttachment(fileName, parent.Title ?? string.Empty),
                ["entityType"] = "attachment",
                ["itemId"] = precheck.Attachment.ID,
                ["parentTestCaseId"] = parent.ID,
                ["title"] = fileName,
                ["url"] = $"/project/test-library/case/{parent.ID}",
                ["changedCount"] = 1,
                ["objectVersion"] = AttachmentSetFingerprint(parent),
            };
        }

        /// <summary>
        /// Maps an InvalidOperationException from the staging service to an AiActionException with
        /// the caller's code, which is InvalidInput when none is given.
        /// </summary>
        private AiActionAttachmentContent InspectStagedAttachment(
            AiActionActorBinding actor,
            string referenceId,
            Guid consumptionId,
            AiActionErrorCode errorCode = AiActionErrorCode.InvalidInput)
        {
            try
            {
                return _attachmentStagingService.Inspect(actor, referenceId, consumptionId);
            }
            catch (InvalidOperationException exception)
            {
                throw new AiActionException(errorCode, exception);
            }
        }

        /// <summary>
        /// A consume failure is always reported as OriginalStateChanged, because it happens at
        /// commit after a successful inspection.
        /// </summary>
        private AiActionAttachmentContent ConsumeStagedAttachment(AiActionActorBinding actor, string referenceId, Guid consumptionId)
        {
            try
            {
                return _attachmentStagingService.Consume(actor, referenceId, consumptionId);
            }
            catch (InvalidOperationException exception)
            {
                throw new AiActionException(AiActionErrorCode.OriginalStateChanged, exception);
            }
        }

        /// <summary>
        /// The fingerprint for uploads joins the test case, its attachment set and the staged
        /// file's hash, length and name. The length uses the invariant culture so that the hash
        /// does not depend on server culture.
        /// </summary>
        private static string AttachmentAggregateFingerprint(TestCase testCase, AiActionAttachmentContent staged)
            => HashFingerprint(new string[]
            {
                ObjectFingerprint(testCase),
                AttachmentSetFingerprint(testCase),
                staged.Sha256,
                staged.Content.Length.ToString(System.Globalization.CultureInfo.InvariantCulture),
                staged.FileName,
            });

        /// <summary>
        /// It includes the whole attachment set, so adding, removing or editing a sibling
        /// attachment also invalidates a pending preview of this one.
        /// </summary>
        private static string AttachmentFingerprint(TestCase testCase, Attachment attachment)
            => HashFingerprint(new string[]
            {
                ObjectFingerprint(testCase),
                AttachmentSetFingerprint(testCase),
                ObjectFingerprint(attachment),
            });

        /// <summary>
        /// Attachments are ordered by ID before hashing, so collection order does not change the
        /// result. Each entry joins its object fingerprint, size, existence flag, name and remarks
        /// with ':'. An empty set hashes an empty array.
        /// </summary>
        private static string AttachmentSetFingerprint(TestCase testCase)
            => HashFingerprint(testCase.Attachments.OrderBy(attachment => attachment.ID).Select(attachment =>
                string.Join(
                    ':',
                    ObjectFingerprint(attachment),
                    attachment.FileSize,
                    attachment.FileExists,
                    attachment.UserReadableName,
                    attachment.Remarks)).ToArray());

        /// <summary>
        /// A null before or after value is written as an empty string, so the preview never
        /// contains JSON nulls for these fields.
        /// </summary>
        private static JObject AttachmentChange(string field, string? before, string? after)
            => new JObject
            {
                ["field"] = field,
                ["before"] = before ?? string.Empty,
                ["after"] = after ?? string.Empty,
            };

        /// <summary>
        /// The result's objectVersion is recomputed from the attachment and test case the service
        /// returned.
        /// </summary>
        private static JObject AttachmentResult(Attachment attachment, TestCase testCase, string message, bool changed)
            => new JObject
            {
                ["message"] = message,
                ["entityType"] = "attachment",
                ["itemId"] = attachment.ID,
                ["parentTestCaseId"] = testCase.ID,
                ["title"] = attachment.UserReadableName,
                ["url"] = $"/project/test-library/case/{testCase.ID}",
                ["changedCount"] = changed ? 1 : 0,
                ["unchanged"] = !changed,
                ["objectVersion"] = AttachmentFingerprint(testCase, attachment),
            };

        /// <summary>
        /// A non-string token yields null, which fails TryParse and throws, as do unparsable text
        /// and Guid.Empty. The value is returned in the "D" form, 36 characters with hyphens, so
        /// despite the nullable return type it never returns null.
        /// </summary>
        private static string? ReadAttachmentReference(JObject arguments)
        {
            string? value = arguments["attachmentReferenceId"]?.Type == JTokenType.String
                ? arguments["attachmentReferenceId"]!.Value<string>()?.Trim()
                : null;
            if (!Guid.TryParse(value, out Guid guid) || guid == Guid.Empty)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            return guid.ToString("D");
        }

        /// <summary>
        /// Returns the trimmed text or throws InvalidArguments. A missing or null token returns
        /// null only when optional. Wrong token types and texts over maximumLength always throw.
        /// </summary>
        private static string? ReadAttachmentText(JObject arguments, string name, int maximumLength, bool optional = false,
            bool? required = null, bool nullable = false, bool allowNull = false)
        {
            // A text that is not required, may be null or may be left out is an optional one.
            optional |= required == false || nullable || allowNull;
            var token = arguments[name];
            if (token == null || token.Type == JTokenType.Null)
            {
                if (optional)
                    return null;
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }
            if (token.Type != JTokenType.String)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            string value = token.Value<string>()?.Trim() ?? string.Empty;
            // For example, "   " trims to "". With optional false this throws, and with optional
            // true it returns "".
            if ((!optional && value.Length == 0) || value.Length > maximumLength)
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            return value;
        }

        /// <summary>
        /// Not-found codes map to RequestedObjectNotFound and Denied maps to PolicyDenied. Every
        /// other non-Success code becomes InvalidArguments.
        /// </summary>
        private static void ThrowForAttachmentCode(TestLibraryAttachmentCode code)
        {
            if (code == TestLibraryAttachmentCode.Success)
                return;
            throw new AiActionException(code switch
            {
                TestLibraryAttachmentCode.TestCaseNotFound or TestLibraryAttachmentCode.AttachmentNotFound => AiActionErrorCode.RequestedObjectNotFound,
                TestLibraryAttachmentCode.Denied => AiActionErrorCode.PolicyDenied,
                _ => AiActionErrorCode.InvalidArguments,
            });
        }

        /// <summary>
        /// Prepares a promoted-attribute update for a resolved test library item, with validation
        /// in AI access mode.
        /// </summary>
        private AiActionPreviewHandle PreparePromotedAttributesUpdate(
            Project project,
            User user,
            AiActionActorBinding actor,
            string capabilityId,
            string idempotencyKey,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemKind", "itemId", "values");
            (string itemKind, int itemId) = ReadAttributeTarget(arguments, capabilityId);
            TestLibraryAttributeTarget? target = AttributeMutationService.ResolveTarget(project, itemKind, itemId);
            if (target == null)
                throw new AiActionException(AiActionErrorCode.RequestedObjectNotFound);
            var plan = AttributeMutationService.ValidatePromoted(
                project,
                user,
                target,
                ReadPromotedAttributeInputs(arguments),
                TestLibraryAttributeAccessMode.Ai);
            if (!plan.IsSuccess)
                ThrowForAttributeCode(plan.Code);
            // For the planned test case variant capability, a request that changes nothing is
            // rejected instead of producing an empty preview.
            if (capabilityId == "project.planned-test-case-variant.promoted-attributes.update"
                && plan.ChangedCount == 0)
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }

            // The draft arguments are rebuilt from the validated plan changes, and the fingerprint
            // covers the target's editable state for the commit check.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                capabilityId,
                idempotencyKey,
                CreatePromotedArguments(target, plan.Changes),
                AttributeEditFingerprint(target),
                new JObject
                {
                    ["summary"] = AiActionLocalization.PreviewUpdatePromotedAttributes(target.Title, plan.ChangedCount),
                    ["operation"] = "update-promoted-attributes",
                    ["entityType"] = PromotedAttributeEntityType(capabilityId),
                    ["itemId"] = target.Item.ID,
                    ["itemKind"] = target.Kind,
                    ["title"] = target.Title,
                    ["changes"] = new JArray(plan.Changes
                        .Where(change => change.IsChanged)
                        .Select(change => new JObject
                        {
                            ["field"] = change.Field.Name ?? string.Empty,
                            ["before"] = PreviewPromotedAttributeValue(capabilityId, change.PreviousValue),
                            ["after"] = PreviewPromotedAttributeValue(capabilityId, change.Value),
                        })),
                    ["affectedObjectCount"] = plan.ChangedCount,
                    ["riskClass"] = AiActionRiskClass.ReviewSafeUpdate.ToString(),
                    ["requiresExplicitCommit"] = true,
                },
                PreviewLifetime));
        }
    }
}
