/*
 * Routes the AI requirement write capabilities (folders, documents, chapters and attachments) to
 * their prepare and commit handlers, and implements the reorder and delete ones. Reorder and
 * delete run in two phases. The prepare step validates the arguments, checks the user's permission
 * and stores a preview draft in _previewStore with normalized arguments and a structure
 * fingerprint. The commit step later gets that draft, resolves the item again from its stored
 * itemId, recomputes the fingerprint and passes both to EnsureStructureUnchanged before calling
 * RequirementService. Folder, document and chapter variants differ only in entity type, parent
 * kind and parent object, so each operation shares one prepare helper and one completion helper.
 */
using System;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Builds the JSON reply for a created requirement item. It holds the message, entity type,
        /// id and plain title, a URL built from routeKind and the id, and an objectVersion taken
        /// from ObjectFingerprint of the item when this is called.
        /// </summary>
        private static JObject RequirementCreateResult(
            string entityType,
            string routeKind,
            DBObjectBase item,
            string message)
        {
            return new JObject
            {
                ["message"] = message,
                ["entityType"] = entityType,
                ["itemId"] = item.ID,
                ["title"] = DisplayPlainTitle(item),
                ["url"] = RequirementUrl(routeKind, item.ID),
                ["objectVersion"] = ObjectFingerprint(item)
            };
        }

        /// <summary>
        /// Lists the 21 capability ids that belong to the requirement write path. Eighteen are
        /// folder, document and chapter operations matched by name in PrepareRequirementWrite and
        /// CommitRequirementWrite. The three attachment ids have no case there and fall to the
        /// default branches. An id added here but not to both switches therefore ends up in the
        /// attachment handlers.
        /// </summary>
        private static bool IsRequirementWrite(string capabilityId)
        {
            switch (capabilityId)
            {
                case "project.requirement-folder.create":
                case "project.requirement-folder.update":
                case "project.requirement-folder.delete":
                case "project.requirement-document.copy":
                case "project.requirement-document.move":
                case "project.requirement-folder.copy":
                case "project.requirement-folder.move":
                case "project.requirement-folder.reorder":
                case "project.requirement-chapter.create":
                case "project.requirement-chapter.update":
                case "project.requirement-chapter.delete":
                case "project.requirement-document.create":
                case "project.requirement-document.update":
                case "project.requirement-document.delete":
                case "project.requirement-chapter.reorder":
                case "project.requirement-document.reorder":
                case "project.requirement-chapter.copy":
                case "project.requirement-chapter.move":
                case "project.requirement.attachment.upload":
                case "project.requirement.attachment.update":
                case "project.requirement.attachment.delete":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Dispatches the prepare phase by capability id. Every handler gets the same project,
        /// user, actor binding, idempotency key and raw JSON arguments, and returns the handle of
        /// the preview draft it stored.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementWrite(
            string capabilityId,
            Project project,
            User user,
            AiActionActorBinding actor,
            string idempotencyKey,
            JObject arguments)
        {
            switch (capabilityId)
            {
                case "project.requirement-folder.create":
                    return PrepareRequirementFolderCreate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-folder.update":
                    return PrepareRequirementFolderUpdate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-folder.copy":
                    return PrepareRequirementFolderCopy(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-folder.move":
                    return PrepareRequirementFolderMove(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-folder.reorder":
                    return PrepareRequirementFolderReorder(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-folder.delete":
                    return PrepareRequirementFolderDelete(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.create":
                    return PrepareRequirementDocumentCreate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.update":
                    return PrepareRequirementDocumentUpdate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.copy":
                    return PrepareRequirementDocumentCopy(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.move":
                    return PrepareRequirementDocumentMove(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.reorder":
                    return PrepareRequirementDocumentReorder(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-document.delete":
                    return PrepareRequirementDocumentDelete(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.create":
                    return PrepareRequirementChapterCreate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.update":
                    return PrepareRequirementChapterUpdate(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.copy":
                    return PrepareRequirementChapterCopy(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.move":
                    return PrepareRequirementChapterMove(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.reorder":
                    return PrepareRequirementChapterReorder(project, user, actor, idempotencyKey, arguments);
                case "project.requirement-chapter.delete":
                    return PrepareRequirementChapterDelete(project, user, actor, idempotencyKey, arguments);
                // Any id not matched above, including the three attachment ids, goes to
                // PrepareRequirementAttachment, which also receives the capability id.
                default:
                    return PrepareRequirementAttachment(
                        capabilityId,
                        project,
                        user,
                        actor,
                        idempotencyKey,
                        arguments);
            }
        }

        /// <summary>
        /// Dispatches the commit phase. Commit handlers get only the project, the user and the
        /// draft saved at prepare time. Whatever a commit needs must therefore have been written
        /// into draft.Arguments and draft.TargetFingerprint by the matching prepare handler.
        /// </summary>
        private JObject CommitRequirementWrite(
            string capabilityId,
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            switch (capabilityId)
            {
                case "project.requirement-folder.create":
                    return CommitRequirementFolderCreate(project, user, draft);
                case "project.requirement-folder.update":
                    return CommitRequirementFolderUpdate(project, user, draft);
                case "project.requirement-folder.copy":
                    return CommitRequirementFolderCopy(project, user, draft);
                case "project.requirement-folder.move":
                    return CommitRequirementFolderMove(project, user, draft);
                case "project.requirement-folder.reorder":
                    return CommitRequirementFolderReorder(project, user, draft);
                case "project.requirement-folder.delete":
                    return CommitRequirementFolderDelete(project, user, draft);
                case "project.requirement-document.create":
                    return CommitRequirementDocumentCreate(project, user, draft);
                case "project.requirement-document.update":
                    return CommitRequirementDocumentUpdate(project, user, draft);
                case "project.requirement-document.copy":
                    return CommitRequirementDocumentCopy(project, user, draft);
                case "project.requirement-document.move":
                    return CommitRequirementDocumentMove(project, user, draft);
                case "project.requirement-document.reorder":
                    return CommitRequirementDocumentReorder(project, user, draft);
                case "project.requirement-document.delete":
                    return CommitRequirementDocumentDelete(project, user, draft);
                case "project.requirement-chapter.create":
                    return CommitRequirementChapterCreate(project, user, draft);
                case "project.requirement-chapter.update":
                    return CommitRequirementChapterUpdate(project, user, draft);
                case "project.requirement-chapter.copy":
                    return CommitRequirementChapterCopy(project, user, draft);
                case "project.requirement-chapter.move":
                    return CommitRequirementChapterMove(project, user, draft);
                case "project.requirement-chapter.reorder":
                    return CommitRequirementChapterReorder(project, user, draft);
                case "project.requirement-chapter.delete":
                    return CommitRequirementChapterDelete(project, user, draft);
                // This is the same fallback as in PrepareRequirementWrite, so the attachment
                // capabilities land here.
                default:
                    return CommitRequirementAttachment(capabilityId, project, user, draft);
            }
        }

        /// <summary>
        /// Prepares moving a folder one step among the folders under the same parent. Both itemId
        /// and direction must be present. The folder is resolved within the project, and the
        /// direction is parsed before the permission check runs.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementFolderReorder(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "direction");
            var item = ResolveRequirementFolder(project, ReadItemId(arguments));
            var direction = ReadRequirementDirection(arguments);
            // A denied reorder is reported as OperationFailed, not as a distinct permission code.
            if (!RequirementService.CanReorder(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            // The current index and the number of folders under item.ParentFolder feed
            // GetTargetPosition together with the direction. The target is used only for the
            // preview text; the commit moves by direction again.
            var current = RequirementStructureService.GetPosition(project, item);
            var siblings = RequirementStructureService.FolderSiblings(
                project,
                item.ParentFolder).Count;
            var target = RequirementStructureService.GetTargetPosition(
                current,
                siblings,
                direction);
            return PrepareRequirementReorder(
                project,
                actor,
                key,
                "project.requirement-folder.reorder",
                "requirement-folder",
                "folder",
                item,
                item.ParentFolder,
                current,
                target,
                direction,
                AiActionLocalization.PreviewReorderRequirementFolder(
                    DisplayTitle(item),
                    current + 1,
                    target + 1));
        }

        /// <summary>
        /// Follows the same flow as the folder reorder. Here the siblings are the documents in
        /// item.Folder, and the fingerprint uses RequirementDocumentParentKind with that folder as
        /// the parent.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementDocumentReorder(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "direction");
            var item = ResolveRequirementDocument(project, ReadItemId(arguments));
            var direction = ReadRequirementDirection(arguments);
            if (!RequirementService.CanReorder(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            // Documents take their position through the project overload of GetPosition, like
            // folders.
            var current = RequirementStructureService.GetPosition(project, item);
            var siblings = RequirementStructureService.DocumentSiblings(
                project,
                item.Folder).Count;
            var target = RequirementStructureService.GetTargetPosition(
                current,
                siblings,
                direction);
            return PrepareRequirementReorder(
                project,
                actor,
                key,
                "project.requirement-document.reorder",
                "requirement-document",
                RequirementDocumentParentKind,
                item,
                item.Folder,
                current,
                target,
                direction,
                AiActionLocalization.PreviewReorderRequirementDocument(
                    DisplayTitle(item),
                    current + 1,
                    target + 1));
        }

        /// <summary>
        /// Chapters are ordered inside their document, under their parent chapter if they have one.
        /// GetPosition takes only the chapter, and the siblings come from the document together
        /// with ParentChapter.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementChapterReorder(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "direction");
            var item = ResolveRequirementChapter(project, ReadItemId(arguments));
            var direction = ReadRequirementDirection(arguments);
            if (!RequirementService.CanReorder(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            var current = RequirementStructureService.GetPosition(item);
            var siblings = RequirementStructureService.ChapterSiblings(
                item.Document,
                item.ParentChapter).Count;
            var target = RequirementStructureService.GetTargetPosition(
                current,
                siblings,
                direction);
            // The cast gives both operands of ?? a common type. When ParentChapter is null, the
            // document becomes the parent passed to the fingerprint.
            var parent = (DBObjectBase)item.ParentChapter ?? item.Document;
            return PrepareRequirementReorder(
                project,
                actor,
                key,
                "project.requirement-chapter.reorder",
                "requirement",
                RequirementChapterParentKind,
                item,
                parent,
                current,
                target,
                direction,
                AiActionLocalization.PreviewReorderRequirementChapter(
                    DisplayTitle(item),
                    current + 1,
                    target + 1));
        }

        /// <summary>
        /// Shared tail of the three reorder prepares. The draft stores freshly built arguments
        /// (itemId and a canonical direction) rather than the caller's JSON, so no extra input
        /// survives into the commit. The fingerprint is computed from the project, the item, the
        /// parent kind and the parent. current and target only shape the preview.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementReorder(
            Project project,
            AiActionActorBinding actor,
            string key,
            string capabilityId,
            string entityType,
            string entityKind,
            DBObjectBase item,
            DBObjectBase parent,
            int current,
            int target,
            RequirementReorderDirection direction,
            string summary)
        {
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                capabilityId,
                key,
                RequirementReorderArguments(item.ID, direction),
                RequirementReorderFingerprint(project, item, entityKind, parent),
                CreateReorderPreview(
                    entityType,
                    item.ID,
                    DisplayTitle(item),
                    current,
                    target,
                    summary),
                PreviewLifetime));
        }

        /// <summary>
        /// Prepares deleting a folder, for which only itemId is required. The permission check
        /// comes before the preview is built, and the count from RequirementCount for the folder
        /// goes into the summary text.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementFolderDelete(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId");
            var item = ResolveRequirementFolder(project, ReadItemId(arguments));
            if (!RequirementService.CanDelete(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            return PrepareRequirementDelete(
                project,
                actor,
                key,
                "project.requirement-folder.delete",
                "requirement-folder",
                "folder",
                item,
                item.ParentFolder,
                AiActionLocalization.PreviewDeleteRequirementFolder(
                    DisplayTitle(item),
                    RequirementCount(item)));
        }

        /// <summary>
        /// Document delete works the same way, with item.Folder as the parent and
        /// RequirementDocumentParentKind as the kind.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementDocumentDelete(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId");
            var item = ResolveRequirementDocument(project, ReadItemId(arguments));
            if (!RequirementService.CanDelete(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            return PrepareRequirementDelete(
                project,
                actor,
                key,
                "project.requirement-document.delete",
                "requirement-document",
                RequirementDocumentParentKind,
                item,
                item.Folder,
                AiActionLocalization.PreviewDeleteRequirementDocument(
                    DisplayTitle(item),
                    RequirementCount(item)));
        }

        /// <summary>
        /// For chapter deletes the parent is picked the same way as for reorder: the parent
        /// chapter, or else the document.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementChapterDelete(
            Project project,
            User user,
            AiActionActorBinding actor,
            string key,
            JObject arguments)
        {
            EnsureProperties(arguments, "itemId");
            var item = ResolveRequirementChapter(project, ReadItemId(arguments));
            if (!RequirementService.CanDelete(project, user, item))
            {
                throw new AiActionException(AiActionErrorCode.OperationFailed);
            }

            var parent = (DBObjectBase)item.ParentChapter ?? item.Document;
            return PrepareRequirementDelete(
                project,
                actor,
                key,
                "project.requirement-chapter.delete",
                "requirement",
                RequirementChapterParentKind,
                item,
                parent,
                AiActionLocalization.PreviewDeleteRequirementChapter(
                    DisplayTitle(item),
                    RequirementCount(item)));
        }

        /// <summary>
        /// Shared tail of the delete prepares. The arguments keep only itemId. RequirementCount is
        /// evaluated again here for the structured preview, separately from the count already
        /// written into summary.
        /// </summary>
        private AiActionPreviewHandle PrepareRequirementDelete(
            Project project,
            AiActionActorBinding actor,
            string key,
            string capabilityId,
            string entityType,
            string entityKind,
            DBObjectBase item,
            DBObjectBase parent,
            string summary)
        {
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                capabilityId,
                key,
                CreateItemArguments(item.ID),
                RequirementDeleteFingerprint(project, item, entityKind, parent),
                CreateDeletePreview(
                    entityType,
                    item.ID,
                    DisplayTitle(item),
                    RequirementCount(item),
                    summary),
                PreviewLifetime));
        }

        /// <summary>
        /// Commits a folder reorder. The folder is resolved again from the stored id, and its
        /// reorder fingerprint is recomputed with the same kind ("folder") and parent as at prepare
        /// time. That value and draft.TargetFingerprint go to EnsureStructureUnchanged before
        /// anything is moved.
        /// </summary>
        private static JObject CommitRequirementFolderReorder(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementFolder(
                project,
                draft.Arguments["itemId"].Value<int>());
            EnsureStructureUnchanged(
                RequirementReorderFingerprint(
                    project,
                    item,
                    "folder",
                    item.ParentFolder),
                draft.TargetFingerprint);
            // The direction is read from the stored draft arguments, which hold the value written
            // by RequirementReorderArguments. The position handed on below is read after this
            // call, so it is the folder's position after the reorder, plus one.
            var result = RequirementService.Reorder(
                project,
                user,
                item,
                ReadRequirementDirection(draft.Arguments));
            return CompleteRequirementReorder(
                result,
                "requirement-folder",
                "folder",
                RequirementStructureService.GetPosition(project, item) + 1,
                AiActionLocalization.ReorderedRequirementFolder);
        }

        /// <summary>
        /// Commits a document reorder. It mirrors the folder commit, with item.Folder as the parent
        /// and RequirementDocumentParentKind as the kind in both the fingerprint and the route.
        /// </summary>
        private static JObject CommitRequirementDocumentReorder(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementDocument(
                project,
                draft.Arguments["itemId"].Value<int>());
            EnsureStructureUnchanged(
                RequirementReorderFingerprint(
                    project,
                    item,
                    RequirementDocumentParentKind,
                    item.Folder),
                draft.TargetFingerprint);
            var result = RequirementService.Reorder(
                project,
                user,
                item,
                ReadRequirementDirection(draft.Arguments));
            return CompleteRequirementReorder(
                result,
                "requirement-document",
                RequirementDocumentParentKind,
                RequirementStructureService.GetPosition(project, item) + 1,
                AiActionLocalization.ReorderedRequirementDocument);
        }

        /// <summary>
        /// Commits a chapter reorder. The parent is re-derived at commit time exactly as in the
        /// prepare step, so the recomputed fingerprint uses the same inputs.
        /// </summary>
        private static JObject CommitRequirementChapterReorder(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementChapter(
                project,
                draft.Arguments["itemId"].Value<int>());
            var parent = (DBObjectBase)item.ParentChapter ?? item.Document;
            EnsureStructureUnchanged(
                RequirementReorderFingerprint(
                    project,
                    item,
                    RequirementChapterParentKind,
                    parent),
                draft.TargetFingerprint);
            var result = RequirementService.Reorder(
                project,
                user,
                item,
                ReadRequirementDirection(draft.Arguments));
            return CompleteRequirementReorder(
                result,
                "requirement",
                RequirementChapterParentKind,
                RequirementStructureService.GetPosition(item) + 1,
                AiActionLocalization.ReorderedRequirementChapter);
        }

        /// <summary>
        /// Turns a reorder result into the reply. &amp;&amp; binds tighter than ||, so the guard
        /// reads: the code is neither Moved nor Unchanged, or no item came back. Such results are
        /// handed to ThrowForRequirementCode. An Unchanged result still produces a reply, with its
        /// flag set to true.
        /// </summary>
        private static JObject CompleteRequirementReorder<T>(
            RequirementStructureResult<T> result,
            string entityType,
            string routeKind,
            int position,
            Func<string, int, string> message)
            where T : DBObjectBase
        {
            if (result.Code != RequirementStructureCode.Moved &&
                result.Code != RequirementStructureCode.Unchanged ||
                result.Item == null)
            {
                ThrowForRequirementCode(result.Code);
            }

            // The message receives the plain title and the one-based position. For example, an
            // item now at index 2 is reported as position 3. The URL is built from routeKind and
            // the returned item's id.
            return CreateReorderResult(
                entityType,
                result.Item,
                position,
                message(DisplayPlainTitle(result.Item), position),
                RequirementUrl(routeKind, result.Item.ID),
                result.Code == RequirementStructureCode.Unchanged,
                null);
        }

        /// <summary>
        /// Commits a folder delete. The delete fingerprint is recomputed with kind "folder" and the
        /// current parent folder, and is compared through EnsureStructureUnchanged with the one
        /// stored at prepare time.
        /// </summary>
        private static JObject CommitRequirementFolderDelete(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementFolder(
                project,
                draft.Arguments["itemId"].Value<int>());
            EnsureStructureUnchanged(
                RequirementDeleteFingerprint(
                    project,
                    item,
                    "folder",
                    item.ParentFolder),
                draft.TargetFingerprint);
            // The id and plain title are read before Delete, so the reply carries the values the
            // folder had before it was removed.
            var itemId = item.ID;
            var title = DisplayPlainTitle(item);
            var result = RequirementService.Delete(project, user, item);
            return CompleteRequirementDelete(
                result.Code,
                "requirement-folder",
                itemId,
                title,
                AiActionLocalization.DeletedRequirementFolder);
        }

        /// <summary>
        /// Commits a document delete. It mirrors the folder delete, with item.Folder as the parent.
        /// </summary>
        private static JObject CommitRequirementDocumentDelete(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementDocument(
                project,
                draft.Arguments["itemId"].Value<int>());
            EnsureStructureUnchanged(
                RequirementDeleteFingerprint(
                    project,
                    item,
                    RequirementDocumentParentKind,
                    item.Folder),
                draft.TargetFingerprint);
            // The id and title are captured before the delete for the same reason as for folders.
            var itemId = item.ID;
            var title = DisplayPlainTitle(item);
            var result = RequirementService.Delete(project, user, item);
            return CompleteRequirementDelete(
                result.Code,
                "requirement-document",
                itemId,
                title,
                AiActionLocalization.DeletedRequirementDocument);
        }

        /// <summary>
        /// Commits a chapter delete. The parent is derived as ParentChapter, or else the document,
        /// to match the prepare step.
        /// </summary>
        private static JObject CommitRequirementChapterDelete(
            Project project,
            User user,
            AiActionPreviewDraft draft)
        {
            var item = ResolveRequirementChapter(
                project,
                draft.Arguments["itemId"].Value<int>());
            var parent = (DBObjectBase)item.ParentChapter ?? item.Document;
            EnsureStructureUnchanged(
                RequirementDeleteFingerprint(
                    project,
                    item,
                    RequirementChapterParentKind,
                    parent),
                draft.TargetFingerprint);
            // The id and title are captured before the delete, as in the other delete commits.
            var itemId = item.ID;
            var title = DisplayPlainTitle(item);
            var result = RequirementService.Delete(project, user, item);
            return CompleteRequirementDelete(
                result.Code,
                "requirement",
                itemId,
                title,
                AiActionLocalization.DeletedRequirementChapter);
        }

        /// <summary>
        /// Only the Deleted code counts as success; every other code goes to
        /// ThrowForRequirementCode. The reply uses the id and title captured before the delete, and
        /// the message function gets that title.
        /// </summary>
        private static JObject CompleteRequirementDelete(
            RequirementStructureCode code,
            string entityType,
            int itemId,
            string title,
            Func<string, string> message)
        {
            if (code != RequirementStructureCode.Deleted)
            {
                ThrowForRequirementCode(code);
            }

            return CreateDeleteResult(
                entityType,
                itemId,
                title,
                message(title));
        }

        /// <summary>
        /// Builds {itemId, parentFolderId}. The parentFolderId key is present even when there is no
        /// folder, holding an explicit JSON null. For example, (7, null) gives parentFolderId null,
        /// and (7, 12) gives parentFolderId 12 stored as a long value.
        /// </summary>
        private static JObject RequirementParentArguments(
            int itemId,
            int? parentFolderId)
        {
            return new JObject
            {
                ["itemId"] = itemId,
                ["parentFolderId"] = parentFolderId == null
                    ? JValue.CreateNull()
                    : new JValue((long)parentFolderId.Value)
            };
        }

        /// <summary>
        /// Chapter counterpart of the above. The parent is named by a kind string and an id, so a
        /// chapter can point at either a document or a chapter parent.
        /// </summary>
        private static JObject RequirementChapterParentArguments(
            int itemId,
            string parentKind,
            int parentId)
        {
            return new JObject
            {
                ["itemId"] = itemId,
                ["parentKind"] = parentKind,
                ["parentId"] = parentId
            };
        }

        /// <summary>
        /// The direction is read only when it is a JSON string. A missing key, a JSON null or a
        /// number such as 1 all become null before parsing. Anything TryParseDirection rejects is
        /// reported as InvalidArguments, which is distinct from the OperationFailed used for
        /// permission denials.
        /// </summary>
        private static RequirementReorderDirection ReadRequirementDirection(
            JObject arguments)
        {
            var value = arguments["direction"] == null ||
                        arguments["direction"].Type != JTokenType.String
                ? null
                : arguments["direction"].Value<string>();
            RequirementReorderDirection direction;
            if (!RequirementStructureService.TryParseDirection(value, out direction))
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }

            return direction;
        }

        /// <summary>
        /// Writes the parsed direction back through DirectionValue, so the draft holds the
        /// service's own spelling rather than the caller's. At commit time ReadRequirementDirection
        /// parses this stored string again.
        /// </summary>
        private static JObject RequirementReorderArguments(
            int itemId,
            RequirementReorderDirection direction)
        {
            return new JObject
            {
                ["itemId"] = itemId,
                ["direction"] = RequirementStructureService.DirectionValue(direction)
            };
        }

        /// <summary>
        /// Hashes four parts into one value: the source item's logical fingerprint, the state of
        /// the target parent for the entity kind, the sibling order under the source parent, and
        /// the sibling order under the target parent. When the source and target parents are the
        /// same object, the order part is included twice.
        /// </summary>
        private static string RequirementStructureFingerprint(
            Project project,
            DBObjectBase source,
            string entityKind,
            DBObjectBase sourceParent,
            DBObjectBase targetParent)
        {
            return HashFingerprint(
                RequirementLogicalFingerprint(source),
                RequirementParentState(targetParent, entityKind),
                RequirementOrderFingerprint(project, entityKind, sourceParent),
                RequirementOrderFingerprint(project, entityKind, targetParent));
        }
    }
}
