/*
 * Builds previews and commits for AI-driven requirement changes: attachment upload, update and
 * delete, requirement attribute edits, chapter review-settings updates, and copying or moving
 * requirement folders and documents. Each Prepare method checks and reads the JSON arguments,
 * resolves the target through the project's business services, checks permission, and stores an
 * AiActionPreviewDraft in _previewStore for PreviewLifetime. The draft holds the normalized
 * arguments, a fingerprint of the target and a display payload. The commit paths shown re-read the
 * target, re-check permission and compare against the stored fingerprint or unique ID, turning
 * lock and concurrency failures into Conflict. Folder and document copy and move share one
 * parent-change routine selected by a copy flag.
 */
using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
	/// <summary>
	/// Requirement attachment, attribute, review-settings and document/folder mutation preview and commit.
	/// </summary>
	public sealed partial class AiProjectActionService
	{
		/// <summary>
		/// Previews uploading a staged file to a requirement item; the actual upload is done from
		/// the stored draft. Validation runs against the staged bytes, so size, type and permission
		/// problems fail here through ThrowForRequirementAttachmentCode. The preview stores the raw
		/// displayName, possibly null, while the summary, title and change list use the name
		/// resolved against the file name.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementAttachmentUpload(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			EnsureProperties(arguments, "parentKind", "parentId", "attachmentReferenceId", "displayName", "remarks");
			var owner = ReadRequirementAttachmentOwner(arguments);
			var reference = ReadAttachmentReference(arguments);
			var displayName = ReadAttachmentText(arguments, "displayName", 500, required: true);
			// A null remarks value is stored as an empty string, so the draft never carries null
			// remarks.
			var remarks = ReadAttachmentText(arguments, "remarks", 10000, required: true) ?? string.Empty;
			// The consumption id is derived from the actor, capability id, idempotency key and
			// staged reference, then passed to InspectStagedAttachment and saved as a "D"-format
			// GUID string in the draft.
			var consumptionId = AiActionAttachmentStagingService.CreateConsumptionId(actor, "project.requirement.attachment.upload", key, reference);
			var attachment = InspectStagedAttachment(actor, reference, consumptionId);
			var validation = RequirementAttachmentService.ValidateUpload(project, user, owner.Kind, owner.ParentId, attachment.FileName, attachment.Content);
			ThrowForRequirementAttachmentCode(validation.Code);
			// When no display name is given, the staged file's own name is shown, e.g. null plus
			// "spec.pdf" gives "spec.pdf".
			var resolvedDisplayName = displayName ?? attachment.FileName;
			// The aggregate fingerprint covers both the owner and the staged attachment. The
			// payload also exposes the byte length and SHA-256 so the file being confirmed can be
			// identified.
			return _previewStore.Prepare(new AiActionPreviewDraft(
				actor,
				"project.requirement.attachment.upload",
				key,
				new JObject
				{
					["parentKind"] = owner.Kind,
					["parentId"] = owner.ParentId,
					["attachmentReferenceId"] = reference,
					["consumptionId"] = consumptionId.ToString("D"),
					["displayName"] = displayName == null ? JValue.CreateNull() : displayName,
					["remarks"] = remarks
				},
				RequirementAttachmentAggregateFingerprint(validation.Owner, attachment),
				new JObject
				{
					["summary"] = AiActionLocalization.PreviewUploadRequirementAttachment(resolvedDisplayName, validation.Owner.Title, attachment.Content.Length),
					["operation"] = "upload-requirement-attachment",
					["entityType"] = "requirement-attachment",
					["itemId"] = owner.ParentId,
					["parentKind"] = owner.Kind,
					["title"] = resolvedDisplayName,
					["changes"] = new JArray(AttachmentChange("attachment", AiActionLocalization.AttachmentAbsent, resolvedDisplayName)),
					["affectedObjectCount"] = 1,
					["riskClass"] = AiActionRiskClass.ProjectModification.ToString(),
					["requiresExplicitCommit"] = true,
					["byteLength"] = attachment.Content.Length,
					["sha256"] = attachment.Sha256
				},
				PreviewLifetime));
		}

		/// <summary>
		/// Previews renaming an attachment or changing its remarks. The change list is built by
		/// ordinal comparison with the stored attachment. An identical request still yields a
		/// preview, marked unchanged with zero affected objects.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementAttachmentUpdate(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			EnsureProperties(arguments, "parentKind", "parentId", "attachmentId", "displayName", "remarks");
			var owner = ReadRequirementAttachmentOwner(arguments);
			var attachmentId = ReadPositiveId(arguments, "attachmentId");
			// Unlike upload, the display name is read with required: false, so it may be null. A
			// null name differs from any non-null stored name and is listed as a change to null.
			var displayName = ReadAttachmentText(arguments, "displayName", 500, required: false);
			var remarks = ReadAttachmentText(arguments, "remarks", 10000, required: true) ?? string.Empty;
			var validation = RequirementAttachmentService.ValidateAttachment(project, user, owner.Kind, owner.ParentId, attachmentId);
			ThrowForRequirementAttachmentCode(validation.Code);
			var changes = new JArray();
			if (!string.Equals(validation.Attachment.UserReadableName, displayName, StringComparison.Ordinal))
				changes.Add(AttachmentChange("attachment-display-name", validation.Attachment.UserReadableName, displayName));
			// Stored null remarks count as empty. Only the lengths are reported, so "abc" to
			// "abcdef" appears as "3" to "6" and the remark text stays out of the preview.
			if (!string.Equals(validation.Attachment.Remarks ?? string.Empty, remarks, StringComparison.Ordinal))
				changes.Add(AttachmentChange("attachment-remarks", (validation.Attachment.Remarks ?? string.Empty).Length.ToString(), remarks.Length.ToString()));
			return _previewStore.Prepare(new AiActionPreviewDraft(
				actor,
				"project.requirement.attachment.update",
				key,
				new JObject
				{
					["parentKind"] = owner.Kind,
					["parentId"] = owner.ParentId,
					["attachmentId"] = attachmentId,
					["displayName"] = displayName,
					["remarks"] = remarks
				},
				RequirementAttachmentFingerprint(validation.Owner, validation.Attachment),
				new JObject
				{
					["summary"] = AiActionLocalization.PreviewUpdateRequirementAttachment(validation.Attachment.UserReadableName, validation.Owner.Title),
					["operation"] = "update-requirement-attachment",
					["entityType"] = "requirement-attachment",
					["itemId"] = attachmentId,
					["parentKind"] = owner.Kind,
					["title"] = validation.Attachment.UserReadableName,
					["changes"] = changes,
					["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
					["riskClass"] = AiActionRiskClass.ProjectModification.ToString(),
					["requiresExplicitCommit"] = true,
					["unchanged"] = changes.Count == 0
				},
				PreviewLifetime));
		}

		/// <summary>
		/// Previews removing an existing attachment after the same owner and attachment validation
		/// as update. It is classed ApprovalOrWorkflowRelevant, while upload and update use
		/// ProjectModification.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementAttachmentDelete(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			EnsureProperties(arguments, "parentKind", "parentId", "attachmentId");
			var owner = ReadRequirementAttachmentOwner(arguments);
			var attachmentId = ReadPositiveId(arguments, "attachmentId");
			var validation = RequirementAttachmentService.ValidateAttachment(project, user, owner.Kind, owner.ParentId, attachmentId);
			ThrowForRequirementAttachmentCode(validation.Code);
			return _previewStore.Prepare(new AiActionPreviewDraft(
				actor,
				"project.requirement.attachment.delete",
				key,
				new JObject { ["parentKind"] = owner.Kind, ["parentId"] = owner.ParentId, ["attachmentId"] = attachmentId },
				RequirementAttachmentFingerprint(validation.Owner, validation.Attachment),
				new JObject
				{
					["summary"] = AiActionLocalization.PreviewDeleteRequirementAttachment(validation.Attachment.UserReadableName, validation.Owner.Title),
					["operation"] = "delete-requirement-attachment",
					["entityType"] = "requirement-attachment",
					["itemId"] = attachmentId,
					["parentKind"] = owner.Kind,
					["title"] = validation.Attachment.UserReadableName,
					["changes"] = new JArray(AttachmentChange(
						"attachment",
						validation.Attachment.UserReadableName,
						AiActionLocalization.AttachmentRemoved)),
					["affectedObjectCount"] = 1,
					["riskClass"] = AiActionRiskClass.ApprovalOrWorkflowRelevant.ToString(),
					["requiresExplicitCommit"] = true
				},
				PreviewLifetime));
		}

		/// <summary>
		/// Commits an attribute edit whose target was resolved at preview time. Permission is
		/// checked once before locking, then again on the freshly resolved target inside the lock
		/// and edit transaction. The stored fingerprint must still match before apply runs. Its
		/// result is returned only after transaction.Commit. If apply or a check throws, Commit is
		/// skipped.
		/// </summary>
		private static JObject CommitRequirementAttributeEdit(
			Project project,
			User user,
			AiActionPreviewDraft draft,
			TestLibraryAttributeTarget target,
			Func<TestLibraryAttributeTarget> resolve,
			Func<TestLibraryAttributeTarget, JObject> apply)
		{
			EnsureRequirementAttributeEditAllowed(project, user, draft.CapabilityId, target);
			try
			{
				// The lock is taken on the preview-time item cast to ILockable. A LockException
				// from locking or from inside the block becomes Conflict.
				using (project.LockManager.LockForStatelessOperation((SybeNix.Runtime.Code.BusinessLogic.Locking.ILockable)target.Item))
				using (var transaction = new TestLibraryEditTransaction(project))
				{
					// Cached data is dropped under the lock so resolve reads the state as it is
					// now, not a copy from before the lock was taken.
					project.DataQuerier.CacheManager.InvalidateData();
					var current = resolve();
					EnsureRequirementAttributeEditAllowed(project, user, draft.CapabilityId, current);
					EnsureStructureUnchanged(AttributeEditFingerprint(current), draft.TargetFingerprint);
					var result = apply(current);
					transaction.Commit();
					return result;
				}
			}
			catch (LockException exception)
			{
				throw new AiActionException(AiActionErrorCode.Conflict, exception);
			}
		}

		/// <summary>
		/// Re-checks a requirement attribute edit when a draft is replayed. Drafts for
		/// non-requirement attribute kinds pass through untouched. A target that no longer resolves
		/// gives NotFound.
		/// </summary>
		private static void RevalidateRequirementAttributeReplay(Project project, User user, AiActionPreviewDraft draft)
		{
			var (kind, id) = ReadAttributeTarget(draft.Arguments, draft.CapabilityId);
			if (!TestLibraryAttributeKinds.IsRequirement(kind))
				return;
			project.DataQuerier.CacheManager.InvalidateData();
			var target = AttributeMutationService.ResolveTarget(project, kind, id)
				?? throw new AiActionException(AiActionErrorCode.NotFound);
			EnsureRequirementAttributeEditAllowed(project, user, draft.CapabilityId, target);
			// Only the leading "UniqueID:" part of the fingerprint is compared here, so this
			// confirms the id still names the same object, not that its attributes are unchanged.
			if (!draft.TargetFingerprint.StartsWith($"{((SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase)target.Item).UniqueID:D}:", StringComparison.Ordinal))
				throw new AiActionException(AiActionErrorCode.Conflict);
		}

		private static void EnsureRequirementAttributeEditAllowed(
			Project project,
			User user,
			string capabilityId,
			TestLibraryAttributeTarget target)
		{
			// Exactly the object-attributes capability id selects the object-attribute check.
			// Every other capability id is checked against promoted attributes.
			var allowed = capabilityId == "project.requirements.object-attributes.apply"
				? AttributeMutationService.CanUseObjectAttributes(project, user, target)
				: AttributeMutationService.CanUsePromotedAttributes(project, user, target);
			if (!allowed)
				throw new AiActionException(AiActionErrorCode.PermissionDenied);
		}

		/// <summary>
		/// Previews changing which user group reviews a requirement chapter. RequireExactProperties
		/// is used here instead of EnsureProperties. A group id of 0 is allowed and means the
		/// project's default review group.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementReviewSettings(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			RequireExactProperties(arguments, "itemId", "reviewUserGroupId");
			var chapter = ReadRequirementReviewSettings(project, user, ReadPositiveId(arguments, "itemId"));
			var reviewUserGroupId = ReadPositiveId(arguments, "reviewUserGroupId", allowZero: true);
			var expectedGroup = RequirementReviewSettingsService.GroupFingerprint(project, reviewUserGroupId);
			// GroupFingerprint returning null means the group id is not usable in this project.
			// The fingerprint is stored as expectedGroup for the save to compare against.
			if (expectedGroup == null)
				throw new AiActionException(AiActionErrorCode.UnsupportedParameter);
			var previousReviewUserGroupId = ((IReviewable)chapter).ReviewUserGroupID;
			// The raw ids are compared, not the effective ones. With previous 3, requested 0 and a
			// recent comment present, clearsComment is true even if the default group is also 3.
			var clearsComment = previousReviewUserGroupId != reviewUserGroupId
				&& !string.IsNullOrEmpty(((IReviewable)chapter).ReviewMostRecentComment);
			// For display only, 0 is resolved to the default group id so the preview can name the
			// group that will actually apply.
			var effectiveGroupId = reviewUserGroupId != 0
				? reviewUserGroupId
				: ReviewWorkflowService.GetDefaultReviewUserGroupId(project);
			return _previewStore.Prepare(new AiActionPreviewDraft(
				actor,
				"project.requirement-chapter.review-settings.update",
				key,
				new JObject
				{
					["itemId"] = chapter.ID,
					["reviewUserGroupId"] = reviewUserGroupId,
					["expectedGroup"] = expectedGroup,
					["expectedItemUniqueId"] = chapter.UniqueID.ToString("D")
				},
				RequirementStructureService.ReadReviewSettingsEditFingerprint(chapter),
				new JObject
				{
					["summary"] = AiActionLocalization.PreviewRequirementReviewSettings(DisplayPlainTitle(chapter)),
					["operation"] = "update",
					["entityType"] = "requirement-chapter-review-settings",
					["itemId"] = chapter.ID,
					["previousReviewUserGroupId"] = previousReviewUserGroupId,
					["reviewUserGroupId"] = reviewUserGroupId,
					["effectiveReviewUserGroupId"] = effectiveGroupId,
					["effectiveReviewUserGroupName"] = ReviewWorkflowService.GetReviewUserGroupName(project, effectiveGroupId),
					["clearsMostRecentComment"] = clearsComment,
					["affectedObjectCount"] = previousReviewUserGroupId == reviewUserGroupId ? 0 : 1,
					["riskClass"] = AiActionRiskClass.ProjectModification.ToString(),
					["requiresExplicitCommit"] = true
				},
				PreviewLifetime));
		}

		/// <summary>
		/// Commits the review-settings change. It confirms the chapter identity, then passes the
		/// stored edit fingerprint and expected group to Save. Any result other than Updated with a
		/// saved chapter is mapped with committing set. Concurrency and lock exceptions become
		/// Conflict.
		/// </summary>
		private static JObject CommitRequirementReviewSettings(Project project, User user, AiActionPreviewDraft draft)
		{
			var chapter = RevalidateRequirementReviewSettingsTarget(project, user, draft);
			var reviewUserGroupId = draft.Arguments.Value<int>("reviewUserGroupId");
			try
			{
				var (code, savedChapter, _, changed) = RequirementReviewSettingsService.Save(
					project,
					user,
					chapter,
					reviewUserGroupId,
					draft.TargetFingerprint,
					draft.Arguments.Value<string>("expectedGroup"));
				if (savedChapter == null || code != RequirementReviewSettingsCode.Updated)
					throw new AiActionException(RequirementReviewSettingsActionError(code, committing: true));
				return new JObject
				{
					["message"] = AiActionLocalization.UpdatedRequirementReviewSettings(DisplayPlainTitle(savedChapter)),
					["entityType"] = "requirement-chapter-review-settings",
					["itemId"] = savedChapter.ID,
					["reviewUserGroupId"] = ((IReviewable)savedChapter).ReviewUserGroupID,
					["changed"] = changed,
					["url"] = RequirementUrl(RequirementChapterParentKind, savedChapter.ID)
				};
			}
			catch (Exception exception) when (exception is System.Data.DBConcurrencyException or LockException)
			{
				throw new AiActionException(AiActionErrorCode.Conflict, exception);
			}
		}

		private static ReqChapter RevalidateRequirementReviewSettingsTarget(
			Project project,
			User user,
			AiActionPreviewDraft draft)
		{
			// committing: true makes a chapter that has gone missing or been disabled since the
			// preview report Conflict rather than NotFound or Unavailable.
			var chapter = ReadRequirementReviewSettings(project, user, draft.Arguments.Value<int>("itemId"), committing: true);
			// The item id must still name the chapter whose UniqueID was recorded at preview time,
			// or the commit fails.
			EnsureStructureUnchanged(chapter.UniqueID.ToString("D"), draft.Arguments.Value<string>("expectedItemUniqueId"));
			return chapter;
		}

		internal static ReqChapter ReadRequirementReviewSettings(
			Project project,
			User user,
			int itemId,
			bool committing = false)
		{
			var (code, chapter) = RequirementReviewSettingsService.Read(project, user, itemId);
			return chapter ?? throw new AiActionException(RequirementReviewSettingsActionError(code, committing));
		}

		private static AiActionErrorCode RequirementReviewSettingsActionError(
			RequirementReviewSettingsCode code,
			bool committing)
		{
			// Arm order matters. Denied always maps to PermissionDenied. During commit every other
			// code becomes Conflict, and the NotFound and Disabled mappings apply only while
			// previewing.
			return code switch
			{
				RequirementReviewSettingsCode.Denied => AiActionErrorCode.PermissionDenied,
				_ when committing => AiActionErrorCode.Conflict,
				RequirementReviewSettingsCode.NotFound => AiActionErrorCode.NotFound,
				RequirementReviewSettingsCode.Disabled => AiActionErrorCode.Unavailable,
				_ => AiActionErrorCode.UnsupportedParameter
			};
		}

		/// <summary>
		/// Copy and move for folders differ only in the copy flag passed to the shared routine.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementFolderCopy(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			return PrepareRequirementFolderParentChange(project, user, actor, key, arguments, copy: true);
		}

		private AiActionPreviewHandle PrepareRequirementFolderMove(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			return PrepareRequirementFolderParentChange(project, user, actor, key, arguments, copy: false);
		}

		/// <summary>
		/// Previews placing a requirement folder under another folder or, when parentFolderId is
		/// absent, wherever ResolveRequirementFolderParent resolves that to. It rejects cycles,
		/// checks copy or move permission and then delegates to the generic parent-change preview.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementFolderParentChange(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments,
			bool copy)
		{
			EnsureProperties(arguments, "itemId", "parentFolderId");
			var folder = ResolveRequirementFolder(project, ReadItemId(arguments));
			var parentFolderId = ReadOptionalPositiveId(arguments, "parentFolderId");
			var parentFolder = ResolveRequirementFolderParent(project, parentFolderId);
			// The cycle test runs only when a real parent folder was resolved. Placing folder A
			// under A itself or under its child B fails with UnsupportedParameter.
			if (!SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(parentFolder)
				&& RequirementStructureService.IsSameOrDescendant(parentFolder, folder))
			{
				throw new AiActionException(AiActionErrorCode.UnsupportedParameter);
			}
			var allowed = copy
				? RequirementService.CanCopy(project, user, folder, parentFolder)
				: RequirementService.CanMove(project, user, folder, parentFolder);
			if (!allowed)
				throw new AiActionException(AiActionErrorCode.PermissionDenied);
			var capabilityId = copy ? "project.requirement-folder.copy" : "project.requirement-folder.move";
			var targetKind = "requirement-folder";
			var parentKind = "folder";
			// The folder's current parent is passed as the source location and the requested
			// parent as the destination. The summary text is chosen by the copy flag.
			return PrepareRequirementParentChange(
				actor,
				key,
				capabilityId,
				targetKind,
				parentKind,
				folder,
				folder.ParentFolder,
				parentFolder,
				parentFolderId,
				copy,
				copy
					? AiActionLocalization.PreviewCopyRequirementFolder(DisplayTitle(folder), RequirementParentTitle(parentFolder))
					: AiActionLocalization.PreviewMoveRequirementFolder(DisplayTitle(folder), RequirementParentTitle(parentFolder)));
		}

		/// <summary>
		/// Copy and move for documents differ only in the copy flag passed to the shared routine.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementDocumentCopy(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			return PrepareRequirementDocumentParentChange(project, user, actor, key, arguments, copy: true);
		}

		private AiActionPreviewHandle PrepareRequirementDocumentMove(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			return PrepareRequirementDocumentParentChange(project, user, actor, key, arguments, copy: false);
		}

		/// <summary>
		/// Follows the folder variant but resolves a document, takes the source location from
		/// document.Folder and reports RequirementDocumentParentKind as the parent kind. No
		/// same-or-descendant check is made here.
		/// </summary>
		private AiActionPreviewHandle PrepareRequirementDocumentParentChange(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments,
			bool copy)
		{
			EnsureProperties(arguments, "itemId", "parentFolderId");
			var document = ResolveRequirementDocument(project, ReadItemId(arguments));
			var parentFolderId = ReadOptionalPositiveId(arguments, "parentFolderId");
			var parentFolder = ResolveRequirementFolderParent(project, parentFolderId);
			var allowed = copy
				? RequirementService.CanCopy(project, user, document, parentFolder)
				: RequirementService.CanMove(project, user, document, parentFolder);
			if (!allowed)
				throw new AiActionException(AiActionErrorCode.PermissionDenied);
			var capabilityId = copy ? "project.requirement-document.copy" : "project.requirement-document.move";
			var targetKind = "requirement-document";
			var parentKind = RequirementDocumentParentKind;
			return PrepareRequirementParentChange(
				actor,
				key,
				capabilityId,
				targetKind,
				parentKind,
				document,
				document.Folder,
				parentFolder,
				parentFolderId,
				copy,
				copy
					? AiActionLocalization.PreviewCopyRequirementDocument(DisplayTitle(document), RequirementParentTitle(parentFolder))
					: AiActionLocalization.PreviewMoveRequirementDocument(DisplayTitle(document), RequirementParentTitle(parentFolder)));
		}
	}
}
