/*
 * Turns AI-requested changes to a project's requirement tree into a two-step flow: copying or
 * moving folders, documents and chapters to a new parent, and creating each of them. The Prepare
 * methods check the input and the user's permissions, then build a JSON preview for display and a
 * compact set of draft arguments. They also compute a fingerprint of the affected structure and
 * hand all of it to _previewStore, which returns a preview handle. The static Commit methods later
 * work only from that stored draft: they re-resolve the objects, recompute the fingerprint and
 * compare it with draft.TargetFingerprint before RequirementService changes anything, then shape
 * the service result into a JSON reply. Copy and move share one implementation per entity kind,
 * selected by a bool flag.
 */
using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

namespace SybeNix.WebMvcApplication.Code.AI.Actions {

    public sealed partial class AiProjectActionService {

        /// <summary>
        /// Builds the preview for a copy or move of an already resolved source under target, where
        /// a null targetId means the root level and is written as a JSON null. For a copy, the
        /// "before" column shows the NewCopy label, because the original keeps its parent and only
        /// a new object appears under target. The fingerprint covers the source, its entityKind,
        /// its current parent and the target, so a commit can detect that any of them changed after
        /// the preview.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementParentChange(AiActionActorBinding actor, string key, string capabilityId, string entityType, string entityKind, DBObjectBase source, DBObjectBase sourceParent, DBObjectBase target, int? targetId, bool copy, string summary) {

            // The project is taken from the source object rather than passed in, so the
            // fingerprint is computed against the project the item belongs to.
            Project project = source.Project;

            JObject jobject = new JObject {
                ["summary"] = summary,
                ["operation"] = copy ? "copy" : "move",
                ["entityType"] = entityType,
                ["itemId"] = source.ID,
                ["sourceTitle"] = DisplayTitle(source),
                ["parentFolderId"] = targetId.HasValue ? new JValue(targetId.Value) : JValue.CreateNull(),
                ["changes"] = new JArray {
                    new JObject {
                        // The preview lists exactly one field change, the parent, with its titles
                        // before and after.
                        ["field"] = "parent",
                        ["before"] = copy ? AiActionLocalization.NewCopy : RequirementParentTitle(sourceParent),
                        ["after"] = RequirementParentTitle(target)
                    }
                },
                ["affectedObjectCount"] = RequirementCount(source),
                ["riskClass"] = AiActionRiskClass.High.ToString(),
                ["requiresExplicitCommit"] = true
            };

            // The draft stores arguments rebuilt by RequirementParentArguments from the resolved
            // ids, not the caller's JObject, so the commit reads only normalized values.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, key, RequirementParentArguments(source.ID, targetId), RequirementStructureFingerprint(project, source, entityKind, sourceParent, target), jobject, PreviewLifetime));

        }

        /// <summary>
        /// Thin wrapper that fixes the copy flag to true; the move variant below passes false.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementChapterCopy(Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {

            return PrepareRequirementChapterParentChange(project, user, actor, key, arguments, true);

        }

        private AiActionPreviewHandle PrepareRequirementChapterMove(Project project, User user, AiActionActorBinding actor, string key, JObject arguments) {

            return PrepareRequirementChapterParentChange(project, user, actor, key, arguments, false);

        }

        /// <summary>
        /// The order matters: required properties are checked, the chapter and its new parent are
        /// resolved, cycles are rejected and permission is tested before any preview is stored, so
        /// a failed check leaves nothing in _previewStore.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementChapterParentChange(Project project, User user, AiActionActorBinding actor, string key, JObject arguments, bool copy) {
            EnsureProperties(arguments, "itemId", "parentKind", "parentId");
            ReqChapter chapter = ResolveRequirementChapter(project, ReadItemId(arguments));
            (ReqDocument document, ReqChapter parentChapter, string parentKind) = ResolveChapterParent(project, arguments);
            // A chapter's new parent is the named parent chapter when one is resolved, otherwise
            // the document itself, making it a top-level chapter.
            DBObjectBase target = parentChapter ?? (DBObjectBase)document;
            // A chapter cannot be placed under itself or one of its own descendants. This is only
            // checked for a chapter target, since a document cannot sit inside a chapter. Such a
            // request is reported as TargetUnchanged, not as Forbidden.
            if (parentChapter != null && RequirementStructureService.IsSameOrDescendant(parentChapter, chapter)) {
                throw new AiActionException(AiActionErrorCode.TargetUnchanged);
            }
            // The permission check picks the RequirementService overload by operation and by
            // target type, so copy and move, and document and chapter targets, can each have their
            // own rules.
            bool permission = parentChapter == null
                ? (copy ? RequirementService.CanCopy(project, user, chapter, document) : RequirementService.CanMove(project, user, chapter, document))
                : (copy ? RequirementService.CanCopy(project, user, chapter, parentChapter) : RequirementService.CanMove(project, user, chapter, parentChapter));
            if (!permission) {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }
            // The current parent follows the same rule as the target: the enclosing chapter if the
            // chapter is nested, otherwise its document.
            DBObjectBase sourceParent = chapter.ParentChapter ?? (DBObjectBase)chapter.Document;
            JObject preview = new JObject {
                ["summary"] = copy
                    ? AiActionLocalization.PreviewCopyRequirementChapter(DisplayTitle(chapter), DisplayTitle(target))
                    : AiActionLocalization.PreviewMoveRequirementChapter(DisplayTitle(chapter), DisplayTitle(target)),
                ["operation"] = copy ? "copy" : "move",
                ["entityType"] = "requirement",
                ["itemId"] = chapter.ID,
                ["sourceTitle"] = DisplayTitle(chapter),
                ["parentKind"] = parentKind,
                ["parentId"] = target.ID,
                ["changes"] = new JArray {
                    new JObject {
                        // Unlike the generic preparer above, "after" uses DisplayTitle(target)
                        // directly, because a chapter's target is always an object and never the
                        // root level.
                        ["field"] = "parent",
                        ["before"] = copy ? AiActionLocalization.NewCopy : RequirementParentTitle(sourceParent),
                        ["after"] = DisplayTitle(target)
                    }
                },
                ["affectedObjectCount"] = RequirementCount(chapter),
                ["riskClass"] = AiActionRiskClass.High.ToString(),
                ["requiresExplicitCommit"] = true
            };
            // The capability id is chosen by the copy flag, and the fingerprint uses
            // RequirementChapterParentKind. The chapter commit below recomputes it with the same
            // inputs, so both sides must keep passing the same kind and parents.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                copy ? "project.requirement-chapter.copy" : "project.requirement-chapter.move",
                key,
                RequirementChapterParentArguments(chapter.ID, parentKind, target.ID),
                RequirementStructureFingerprint(project, chapter, RequirementChapterParentKind, sourceParent, target),
                preview,
                PreviewLifetime));
        }

        /// <summary>
        /// Thin wrapper that fixes the copy flag to true; CommitRequirementFolderMove passes false.
        /// </summary>
        private static JObject CommitRequirementFolderCopy(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementFolderParentChange(project, user, draft, true);
        }

        private static JObject CommitRequirementFolderMove(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementFolderParentChange(project, user, draft, false);
        }

        /// <summary>
        /// Re-resolves the folder and the target parent from the stored draft, verifies the
        /// structure fingerprint and only then calls RequirementService.Copy or Move.
        /// </summary>
        private static JObject CommitRequirementFolderParentChange(Project project, User user, AiActionPreviewDraft draft, bool copy) {
            ReqFolder folder = ResolveRequirementFolder(project, draft.Arguments["itemId"].Value<int>());
            // A missing "parentFolderId" gives null through the == null test, and a JSON null
            // gives null through Value<int?>(). Either way the target is the root level.
            int? parentId = draft.Arguments["parentFolderId"] == null ? (int?)null : draft.Arguments["parentFolderId"].Value<int?>();
            ReqFolder target = ResolveRequirementFolderParent(project, parentId);
            // The literal "folder" and folder.ParentFolder must reproduce the fingerprint stored
            // at preview time. If the folder was moved, or its parent or the target changed in
            // between, the values differ and the check runs before the service is called.
            EnsureStructureUnchanged(RequirementStructureFingerprint(project, folder, "folder", folder.ParentFolder, target), draft.TargetFingerprint);
            RequirementStructureResult<ReqFolder> result = copy ? RequirementService.Copy(project, user, folder, target) : RequirementService.Move(project, user, folder, target);
            // The Func cast gives the conditional expression a type, since two method groups alone
            // have none. The parentId echoed back is the one read from the draft, so null still
            // means root.
            return CompleteRequirementParentChange(result, "requirement-folder", "folder", parentId, copy ? (Func<string, string>)AiActionLocalization.CopiedRequirementFolder : AiActionLocalization.MovedRequirementFolder);
        }

        private static JObject CommitRequirementDocumentCopy(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementDocumentParentChange(project, user, draft, true);
        }

        private static JObject CommitRequirementDocumentMove(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementDocumentParentChange(project, user, draft, false);
        }

        /// <summary>
        /// Same flow as the folder commit, but the current parent is document.Folder and the
        /// fingerprint kind is RequirementDocumentParentKind, which must match what was used when
        /// the preview was prepared.
        /// </summary>
        private static JObject CommitRequirementDocumentParentChange(Project project, User user, AiActionPreviewDraft draft, bool copy) {
            ReqDocument document = ResolveRequirementDocument(project, draft.Arguments["itemId"].Value<int>());
            int? parentId = draft.Arguments["parentFolderId"] == null ? (int?)null : draft.Arguments["parentFolderId"].Value<int?>();
            ReqFolder target = ResolveRequirementFolderParent(project, parentId);
            EnsureStructureUnchanged(RequirementStructureFingerprint(project, document, RequirementDocumentParentKind, document.Folder, target), draft.TargetFingerprint);
            RequirementStructureResult<ReqDocument> result = copy ? RequirementService.Copy(project, user, document, target) : RequirementService.Move(project, user, document, target);
            return CompleteRequirementParentChange(result, "requirement-document", RequirementDocumentParentKind, parentId, copy ? (Func<string, string>)AiActionLocalization.CopiedRequirementDocument : AiActionLocalization.MovedRequirementDocument);
        }

        private static JObject CommitRequirementChapterCopy(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementChapterParentChange(project, user, draft, true);
        }

        private static JObject CommitRequirementChapterMove(Project project, User user, AiActionPreviewDraft draft) {
            return CommitRequirementChapterParentChange(project, user, draft, false);
        }

        /// <summary>
        /// ResolveChapterParent reads the same parentKind and parentId keys the preview stored, so
        /// the target is re-resolved the same way it was at preview time.
        /// </summary>
        private static JObject CommitRequirementChapterParentChange(Project project, User user, AiActionPreviewDraft draft, bool copy) {
            ReqChapter chapter = ResolveRequirementChapter(project, draft.Arguments["itemId"].Value<int>());
            (ReqDocument document, ReqChapter parentChapter, string parentKind) = ResolveChapterParent(project, draft.Arguments);
            DBObjectBase target = parentChapter ?? (DBObjectBase)document;
            DBObjectBase sourceParent = chapter.ParentChapter ?? (DBObjectBase)chapter.Document;
            EnsureStructureUnchanged(RequirementStructureFingerprint(project, chapter, RequirementChapterParentKind, sourceParent, target), draft.TargetFingerprint);
            // The service receives both the document and the optional parent chapter; a null
            // parentChapter places the chapter at the top level of the document.
            RequirementStructureResult<ReqChapter> result = copy ? RequirementService.Copy(project, user, chapter, document, parentChapter) : RequirementService.Move(project, user, chapter, document, parentChapter);
            // The reported parent id is target.ID, so for a top-level chapter it is the document's
            // id.
            return CompleteRequirementParentChange(result, "requirement", RequirementChapterParentKind, target.ID, copy ? (Func<string, string>)AiActionLocalization.CopiedRequirementChapter : AiActionLocalization.MovedRequirementChapter);
        }

        /// <summary>
        /// Shared result shaping for copies and moves. Because &amp;&amp; binds tighter than ||,
        /// the code is rejected when it is neither Changed nor Unchanged, or when no item came
        /// back, and that case goes to ThrowForRequirementCode. An Unchanged result is still
        /// returned as success, with "unchanged" set to true. "objectVersion" carries the
        /// fingerprint of the resulting item.
        /// </summary>
        private static JObject CompleteRequirementParentChange<T>(RequirementStructureResult<T> result, string entityType, string routeKind, int? parentId, Func<string, string> message) where T : DBObjectBase {
            if (result.Code != RequirementStructureCode.Changed && result.Code != RequirementStructureCode.Unchanged || result.Item == null) ThrowForRequirementCode(result.Code);
            return new JObject {
                ["message"] = message(DisplayPlainTitle(result.Item)),
                ["entityType"] = entityType,
                ["itemId"] = result.Item.ID,
                ["title"] = DisplayPlainTitle(result.Item),
                ["parentId"] = parentId.HasValue ? new JValue(parentId.Value) : JValue.CreateNull(),
                ["url"] = RequirementUrl(routeKind, result.Item.ID),
                ["unchanged"] = result.Code == RequirementStructureCode.Unchanged,
                ["objectVersion"] = ObjectFingerprint(result.Item)
            };
        }

        /// <summary>
        /// "parentFolderId" must be present but may be empty; ReadOptionalPositiveId yields null
        /// for the root level. Permission is checked against the resolved parent, which is null at
        /// the root.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementFolderCreate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
            EnsureProperties(arguments, "title", "descriptionHtml", "parentFolderId");
            string title = ReadTitle(arguments);
            string description = ReadDescriptionHtml(arguments);
            // When parentId is null, ResolveRequirementFolderParent receives null, and both the
            // preview title and the stored fingerprint fall back to the root level.
            int? parentId = ReadOptionalPositiveId(arguments, "parentFolderId");
            ReqFolder parent = ResolveRequirementFolderParent(project, parentId);
            if (!RequirementService.CanCreateFolder(project, user, parent)) {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }
            return PrepareRequirementCreate(
                actor,
                idempotencyKey,
                "project.requirement-folder.create",
                "requirement-folder",
                title,
                description,
                parentId,
                "folder",
                parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent),
                RequirementParentFingerprint(parent, "folder"),
                AiActionLocalization.PreviewCreateRequirementFolder(title, parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent)));
        }

        /// <summary>
        /// Mirrors folder creation. The stored parentKind is the literal "folder", while the
        /// fingerprint uses RequirementDocumentParentKind. CommitRequirementDocumentCreate
        /// recomputes the fingerprint with that same kind, so the two must stay paired.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementDocumentCreate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
            EnsureProperties(arguments, "title", "descriptionHtml", "parentFolderId");
            string title = ReadTitle(arguments);
            string description = ReadDescriptionHtml(arguments);
            int? parentId = ReadOptionalPositiveId(arguments, "parentFolderId");
            ReqFolder parent = ResolveRequirementFolderParent(project, parentId);
            if (!RequirementService.CanCreateDocument(project, user, parent)) {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }
            return PrepareRequirementCreate(
                actor,
                idempotencyKey,
                "project.requirement-document.create",
                "requirement-document",
                title,
                description,
                parentId,
                "folder",
                parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent),
                RequirementParentFingerprint(parent, RequirementDocumentParentKind),
                AiActionLocalization.PreviewCreateRequirementDocument(title, parent == null ? AiActionLocalization.RootLevel : DisplayTitle(parent)));
        }

        /// <summary>
        /// A chapter's parent may be a document or another chapter. The draft stores target.ID with
        /// parentKind so ResolveChapterParent can find it again at commit time. The fingerprint
        /// here is ObjectFingerprint of the target, which CommitRequirementChapterCreate checks
        /// with EnsureTargetUnchanged.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementChapterCreate(Project project, User user, AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
            EnsureProperties(arguments, "title", "descriptionHtml", "parentKind", "parentId");
            string title = ReadTitle(arguments);
            string description = ReadDescriptionHtml(arguments);
            (ReqDocument document, ReqChapter chapter, string parentKind) = ResolveChapterParent(project, arguments);
            DBObjectBase target = chapter ?? (DBObjectBase)document;
            bool permission = chapter == null
                ? RequirementService.CanCreateChapter(project, user, document)
                : RequirementService.CanCreateChapter(project, user, chapter);
            if (!permission) {
                throw new AiActionException(AiActionErrorCode.Forbidden);
            }
            return PrepareRequirementCreate(
                actor,
                idempotencyKey,
                "project.requirement-chapter.create",
                "requirement",
                title,
                description,
                target.ID,
                parentKind,
                DisplayTitle(target),
                ObjectFingerprint(target),
                AiActionLocalization.PreviewCreateRequirementChapter(title, DisplayTitle(target)));
        }

        /// <summary>
        /// Shared draft builder for all three create actions. The draft arguments hold the full
        /// title, description and parent, which the commit reads back. The preview shows only the
        /// description's length; for example, a 240-character HTML description appears as
        /// descriptionCharacterCount 240. Creation is marked Medium risk with exactly one affected
        /// object, while copies and moves are High.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementCreate(AiActionActorBinding actor, string idempotencyKey, string capabilityId, string entityType, string title, string description, int? parentId, string parentKind, string parentTitle, string fingerprint, string summary) {
            JObject draftArguments = new JObject {
                ["title"] = title,
                ["descriptionHtml"] = description,
                ["parentKind"] = parentKind,
                ["parentId"] = parentId.HasValue ? new JValue(parentId.Value) : JValue.CreateNull()
            };
            JObject preview = new JObject {
                ["summary"] = summary,
                ["operation"] = "create",
                ["entityType"] = entityType,
                ["title"] = title,
                ["descriptionCharacterCount"] = description.Length,
                ["parentKind"] = parentKind,
                ["parentId"] = parentId.HasValue ? new JValue(parentId.Value) : JValue.CreateNull(),
                ["parentTitle"] = parentTitle,
                ["affectedObjectCount"] = 1,
                ["riskClass"] = AiActionRiskClass.Medium.ToString(),
                ["requiresExplicitCommit"] = true
            };
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, capabilityId, idempotencyKey, draftArguments, fingerprint, preview, PreviewLifetime));
        }

        /// <summary>
        /// Create drafts store the parent under "parentId", not "parentFolderId", so this reads a
        /// different key than the folder move commit. A missing value or JSON null again means the
        /// root level.
        /// </summary>
        private static JObject CommitRequirementFolderCreate(Project project, User user, AiActionPreviewDraft draft) {
            int? parentId = draft.Arguments["parentId"] == null ? (int?)null : draft.Arguments["parentId"].Value<int?>();
            ReqFolder parent = ResolveRequirementFolderParent(project, parentId);
            // The parent's fingerprint is recomputed with the same "folder" kind that
            // PrepareRequirementFolderCreate used; a mismatch throws TargetChanged before anything
            // is created.
            EnsureRequirementParentUnchanged(parent, "folder", draft.TargetFingerprint);
            RequirementStructureResult<ReqFolder> result = RequirementService.CreateFolder(project, user, parent, draft.Arguments["title"].Value<string>(), draft.Arguments["descriptionHtml"].Value<string>());
            // Unlike copies and moves, creation accepts only Changed: an Unchanged code or a
            // missing item is passed to ThrowForRequirementCode.
            if (result.Code != RequirementStructureCode.Changed || result.Item == null) {
                ThrowForRequirementCode(result.Code);
            }
            return RequirementCreateResult("requirement-folder", "folder", result.Item, AiActionLocalization.CreatedRequirementFolder(DisplayPlainTitle(result.Item)));
        }

        private static JObject CommitRequirementDocumentCreate(Project project, User user, AiActionPreviewDraft draft) {
            int? parentId = draft.Arguments["parentId"] == null ? (int?)null : draft.Arguments["parentId"].Value<int?>();
            ReqFolder parent = ResolveRequirementFolderParent(project, parentId);
            // Uses RequirementDocumentParentKind, the kind PrepareRequirementDocumentCreate
            // fingerprinted with, even though the stored parentKind argument is "folder".
            EnsureRequirementParentUnchanged(parent, RequirementDocumentParentKind, draft.TargetFingerprint);
            RequirementStructureResult<ReqDocument> result = RequirementService.CreateDocument(project, user, parent, draft.Arguments["title"].Value<string>(), draft.Arguments["descriptionHtml"].Value<string>());
            if (result.Code != RequirementStructureCode.Changed || result.Item == null) {
                ThrowForRequirementCode(result.Code);
            }
            return RequirementCreateResult("requirement-document", RequirementDocumentParentKind, result.Item, AiActionLocalization.CreatedRequirementDocument(DisplayPlainTitle(result.Item)));
        }

        private static JObject CommitRequirementChapterCreate(Project project, User user, AiActionPreviewDraft draft) {
            (ReqDocument document, ReqChapter chapter, string parentKind) = ResolveChapterParent(project, draft.Arguments);
            DBObjectBase target = chapter ?? (DBObjectBase)document;
            // The chapter parent was fingerprinted as a plain object at preview time, so it is
            // checked with EnsureTargetUnchanged rather than the parent-specific check below.
            EnsureTargetUnchanged(target, draft.TargetFingerprint);
            // The document and the optional parent chapter both go to the service; a null chapter
            // creates a top-level chapter in the document.
            RequirementStructureResult<ReqChapter> result = RequirementService.CreateChapter(project, user, document, chapter, draft.Arguments["title"].Value<string>(), draft.Arguments["descriptionHtml"].Value<string>());
            if (result.Code != RequirementStructureCode.Changed || result.Item == null) {
                ThrowForRequirementCode(result.Code);
            }
            return RequirementCreateResult("requirement", RequirementChapterParentKind, result.Item, AiActionLocalization.CreatedRequirementChapter(DisplayPlainTitle(result.Item)));
        }

        /// <summary>
        /// Recomputes the parent fingerprint with the same rootKind used at preview time, so a null
        /// parent (the root level) is handled the same way on both sides. An ordinal comparison
        /// with the stored value decides the outcome, and any difference raises TargetChanged.
        /// </summary>
        private static void EnsureRequirementParentUnchanged(DBObjectBase parent, string rootKind, string expected) {
            if (!string.Equals(RequirementParentFingerprint(parent, rootKind), expected, StringComparison.Ordinal)) {
                throw new AiActionException(AiActionErrorCode.TargetChanged);
            }
        }
    }
}
