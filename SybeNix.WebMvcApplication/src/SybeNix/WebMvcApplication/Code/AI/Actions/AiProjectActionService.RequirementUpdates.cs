/*
 * Lets AI actions edit the requirements tree of folders, documents and chapters. It checks JSON
 * arguments, loads folders, documents and chapters, maps structure errors to AI error codes, and
 * builds fingerprint strings from an item, its contained objects and its ordered siblings. The
 * Prepare*Update methods read and check the arguments, load the item, check update rights, and
 * store a preview draft with a change list and the item's fingerprint in _previewStore. The
 * Commit*Update methods later load the item again by the draft's itemId, check rights again, and
 * pass title, description and fingerprint to RequirementService.Update through
 * CommitRequirementUpdate.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
namespace SybeNix.WebMvcApplication.Code.AI.Actions;
public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Joins the logical fingerprint of the source (its whole contents when it is a folder,
    /// document or chapter) with the fingerprint of the sibling order under the parent. Both go
    /// into HashFingerprint, so a change to any contained object or to the sibling set is part of
    /// the input.
    /// </summary>
    private static string RequirementDeleteFingerprint(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source,
        string entityKind,
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase parent)
    {
        return HashFingerprint(
            RequirementLogicalFingerprint(source),
            RequirementOrderFingerprint(project, entityKind, parent));
    }

    /// <summary>
    /// Unlike the delete variant, this uses only ObjectFingerprint of the source, so the contents
    /// of a moved container are not part of the input; only the item itself and its sibling order
    /// are.
    /// </summary>
    private static string RequirementReorderFingerprint(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source,
        string entityKind,
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase parent)
    {
        return HashFingerprint(
            ObjectFingerprint(source),
            RequirementOrderFingerprint(project, entityKind, parent));
    }

    private static string RequirementLogicalFingerprint(
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase source)
    {
        // Folders, documents and chapters expand to the logical objects that
        // RequirementStructureService reports for them. Any other object is taken alone as a
        // one-element list.
        IReadOnlyList<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase> objects = source switch
        {
            ReqFolder folder => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.GetLogicalObjects(folder),
            ReqDocument document => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.GetLogicalObjects(document),
            ReqChapter chapter => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.GetLogicalObjects(chapter),
            _ => [source],
        };
        // Sorting by table name (ordinal) and then ID makes the input order fixed, whatever order
        // the service returns the objects in. For example, objects (ReqChapter, 5) and
        // (ReqDocument, 2) always enter HashFingerprint in the same sequence.
        return HashFingerprint(objects
            .OrderBy(item => item.TableName, StringComparer.Ordinal)
            .ThenBy(item => item.ID)
            .Select(StructuralObjectFingerprint)
            .ToArray());
    }

    private static string RequirementOrderFingerprint(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        string entityKind,
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase parent)
    {
        // entityKind selects which sibling set to read; an unknown kind yields an empty set. For
        // chapters, the document is the parent itself or, when the parent is a chapter, that
        // chapter's Document. The parent chapter is passed as the second argument and is null when
        // the parent is a document.
        IEnumerable<SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase> siblings = entityKind switch
        {
            "folder" => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.FolderSiblings(project, parent as ReqFolder),
            RequirementDocumentParentKind => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.DocumentSiblings(project, parent as ReqFolder),
            RequirementChapterParentKind => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.ChapterSiblings(
                    parent is ReqDocument document ? document
                        : parent is ReqChapter chapter ? chapter.Document : null,
                    parent as ReqChapter),
            _ => [],
        };
        // Every sibling must implement IOrderPosition, or the cast throws. Siblings are ordered by
        // position, with ID breaking ties. Each becomes "table:id:position:ticks", for example
        // "T:7:2:<UTC ticks>", using invariant culture so the string does not depend on locale.
        // Because DateModified is included, an edit to any sibling changes the input even when the
        // order stays the same.
        return HashFingerprint(siblings
            .OrderBy(item => ((IOrderPosition)item).OrderPosition)
            .ThenBy(item => item.ID)
            .Select(item => string.Join(':',
                item.TableName,
                item.ID.ToString(CultureInfo.InvariantCulture),
                ((IOrderPosition)item).OrderPosition.ToString(CultureInfo.InvariantCulture),
                item.DateModified.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture)))
            .ToArray());
    }

    /// <summary>
    /// A null or empty parent becomes "requirements-root:" plus the entity kind, so root-level
    /// folders and root-level documents give different states. Otherwise the parent's own
    /// ObjectFingerprint is used.
    /// </summary>
    private static string RequirementParentState(
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase parent, string entityKind)
    {
        return SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(parent)
            ? "requirements-root:" + entityKind
            : ObjectFingerprint(parent);
    }

    /// <summary>
    /// At root level there is no parent object, so a localized root-level label is shown instead of
    /// a title.
    /// </summary>
    private static string RequirementParentTitle(
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase parent)
    {
        return SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(parent)
            ? RuntimeWebMain.AI.Actions.AiActionLocalization.RootLevel
            : DisplayTitle(parent);
    }

    /// <summary>
    /// A container counts the logical objects the structure service finds in it; any other object
    /// counts as exactly one.
    /// </summary>
    private static int RequirementCount(SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item)
    {
        return item switch
        {
            ReqFolder folder => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.CountLogicalObjects(folder),
            ReqDocument document => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.CountLogicalObjects(document),
            ReqChapter chapter => Areas.Project.Code.BusinessLogic.Requirements
                .RequirementStructureService.CountLogicalObjects(chapter),
            _ => 1,
        };
    }

    /// <summary>
    /// A missing or JSON-null descriptionHtml reads as an empty string, which gives an empty
    /// description. A non-string token, or a string longer than 100,000 UTF-16 characters, throws
    /// InvalidRequest.
    /// </summary>
    private static string ReadDescriptionHtml(JObject arguments)
    {
        JToken? token = arguments["descriptionHtml"];
        if (token is null || token.Type == JTokenType.Null) return string.Empty;
        if (token.Type != JTokenType.String || token.Value<string>()!.Length > 100_000)
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidRequest);
        }
        return token.Value<string>()!;
    }

    private static int? ReadOptionalPositiveId(JObject arguments, string name)
    {
        JToken? token = arguments[name];
        if (token is null || token.Type == JTokenType.Null) return null;
        // The token must be a JSON integer. Parsing it as long lets values beyond int range be
        // caught: 0, negatives and, for example, 3000000000 all throw InvalidRequest. Integers too
        // large even for long fail TryParse and are rejected as well.
        if (token.Type != JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id is <= 0 or > int.MaxValue)
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidRequest);
        }
        return token.Value<int>();
    }

    private static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder? ResolveRequirementFolderParent(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int? id)
    {
        // No id means the root, so null is returned. An id that finds no folder throws
        // TargetNotFound. These resolve helpers use DataCacheUsage.Default, while the update paths
        // below load with None.
        return id.HasValue
            ? project.RequirementsManager.GetFolderByID(id.Value,
                    Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default)
                ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound)
            : null;
    }

    private static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder ResolveRequirementFolder(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int id)
    {
        // The resolve helpers for folder, document and chapter each return the object or throw
        // TargetNotFound; they never return null.
        return project.RequirementsManager.GetFolderByID(id,
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
    }

    private static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument ResolveRequirementDocument(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int id)
    {
        return project.RequirementsManager.GetDocumentByID(id,
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
    }

    private static SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter ResolveRequirementChapter(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, int id)
    {
        return project.RequirementsManager.GetChapterByID(id,
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Default)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
    }

    private static (
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument? Document,
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter? Chapter,
        string Kind)
        ResolveChapterParent(
            SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, JObject arguments)
    {
        // Any parentKind that is not a JSON string reads as null, which falls to the default
        // branch below.
        string? kind = arguments["parentKind"]?.Type == JTokenType.String
            ? arguments["parentKind"]!.Value<string>() : null;
        // parentId is required here and is checked before parentKind, so a missing or bad id
        // reports InvalidRequest even when the kind is also wrong.
        int id = ReadOptionalPositiveId(arguments, "parentId") ?? throw new AiActionException(
            RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidRequest);
        // Exactly one of Document and Chapter is set in the returned tuple, together with the kind
        // that matched. Any other kind throws InvalidRequest.
        return kind switch
        {
            RequirementDocumentParentKind => (ResolveRequirementDocument(project, id), null, kind),
            RequirementChapterParentKind => (null, ResolveRequirementChapter(project, id), kind),
            _ => throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidRequest),
        };
    }

    private static string RequirementParentFingerprint(
        SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase? item, string rootKind)
    {
        // Same root rule as RequirementParentState: no parent gives "requirements-root:" plus
        // rootKind; otherwise the item's ObjectFingerprint is used.
        return SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase.IsNullOrEmpty(item)
            ? "requirements-root:" + rootKind
            : ObjectFingerprint(item);
    }

    private static void ThrowForRequirementCode(
        SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
            .RequirementStructureCode code)
    {
        // Disabled requirements or folder support and Denied map to PermissionDenied; a missing
        // parent or target maps to TargetNotFound; title, description and target validation codes
        // map to InvalidRequest. Any other code becomes ExecutionFailed. The method always throws
        // and never returns.
        RuntimeWebMain.AI.Actions.AiActionErrorCode codeValue = code switch
        {
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.RequirementsDisabled or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.FolderSupportDisabled or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.Denied => RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied,
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.ParentNotFound or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.TargetNotFound => RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound,
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.TitleRequired or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.TitleTooLong or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.DescriptionTooLong or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureCode.InvalidTarget => RuntimeWebMain.AI.Actions.AiActionErrorCode.InvalidRequest,
            _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.ExecutionFailed,
        };
        throw new AiActionException(codeValue);
    }

    /// <summary>
    /// For example, RequirementUrl("folder", 12) gives "/project/requirements/folder/12".
    /// </summary>
    private static string RequirementUrl(string kind, int id) => $"/project/requirements/{kind}/{id}";

    private AiActionPreviewHandle PrepareRequirementFolderUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        // The arguments are read and checked before the lookup runs, so argument errors are
        // reported before TargetNotFound. The title and description come back through the out
        // parameters. The folder is loaded with DataCacheUsage.None.
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder item = project.RequirementsManager
            .GetFolderByID(ReadRequirementUpdateArguments(arguments,
                out string title, out string description),
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
        // The rights check comes after loading, so a missing item reports TargetNotFound rather
        // than PermissionDenied.
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied);
        }
        return PrepareRequirementUpdate(actor, idempotencyKey,
            "project.requirement-folder.update", "requirement-folder", item, title, description,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateRequirementFolder(
                DisplayPlainTitle(item)));
    }

    private AiActionPreviewHandle PrepareRequirementDocumentUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument item = project.RequirementsManager
            .GetDocumentByID(ReadRequirementUpdateArguments(arguments,
                out string title, out string description),
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied);
        }
        return PrepareRequirementUpdate(actor, idempotencyKey,
            "project.requirement-document.update", "requirement-document", item, title, description,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateRequirementDocument(
                DisplayPlainTitle(item)));
    }

    private AiActionPreviewHandle PrepareRequirementChapterUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionActorBinding actor, string idempotencyKey, JObject arguments)
    {
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter item = project.RequirementsManager
            .GetChapterByID(ReadRequirementUpdateArguments(arguments,
                out string title, out string description),
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied);
        }
        // Chapters use the entity type "requirement" in the preview, not "requirement-chapter".
        return PrepareRequirementUpdate(actor, idempotencyKey,
            "project.requirement-chapter.update", "requirement", item, title, description,
            RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateRequirementChapter(
                DisplayPlainTitle(item)));
    }

    private static int ReadRequirementUpdateArguments(
        JObject arguments, out string title, out string description)
    {
        // The arguments are checked against the names itemId, title and descriptionHtml, then read
        // in that order. The first bad value throws its own error before the later ones are read.
        EnsureProperties(arguments, "itemId", "title", "descriptionHtml");
        int id = ReadItemId(arguments);
        title = ReadTitle(arguments);
        description = ReadDescriptionHtml(arguments);
        return id;
    }

    private AiActionPreviewHandle PrepareRequirementUpdate(
        AiActionActorBinding actor, string idempotencyKey, string capabilityId,
        string entityType, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item,
        string title, string description, string summary)
    {
        // The new title is compared, as an exact ordinal string, with the plain display title, and
        // the new description with the stored description.
        string currentTitle = DisplayPlainTitle(item);
        string currentDescription = RequirementDescription(item);
        JArray changes = [];
        if (!string.Equals(currentTitle, title, StringComparison.Ordinal))
        {
            changes.Add(RequirementChange("title", currentTitle, title));
        }
        if (!string.Equals(currentDescription, description, StringComparison.Ordinal))
        {
            // Description changes appear only as character counts, never as content. For example,
            // going from 120 to 95 characters records before CharacterCount(120) and after
            // CharacterCount(95).
            changes.Add(RequirementChange("description",
                RuntimeWebMain.AI.Actions.AiActionLocalization.CharacterCount(
                    currentDescription.Length),
                RuntimeWebMain.AI.Actions.AiActionLocalization.CharacterCount(
                    description.Length)));
        }
        // The draft stores the checked arguments, which the commit reads back from
        // draft.Arguments, together with the item's fingerprint at preview time. A preview is
        // stored even when nothing changes; then the change list is empty and affectedObjectCount
        // is 0, otherwise 1. The preview is marked as a Write-risk action that needs an explicit
        // commit.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor, capabilityId, idempotencyKey,
            new JObject { ["itemId"] = item.ID, ["title"] = title,
                ["descriptionHtml"] = description },
            RequirementUpdateFingerprint(item),
            new JObject
            {
                ["summary"] = summary, ["operation"] = "update",
                ["entityType"] = entityType, ["itemId"] = item.ID,
                ["changes"] = changes, ["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
                ["riskClass"] = RuntimeWebMain.AI.Capabilities.AiActionRiskClass.Write.ToString(),
                ["requiresExplicitCommit"] = true,
            },
            PreviewLifetime));
    }

    private static JObject RequirementChange(string field, string before, string after) =>
        new() { ["field"] = field, ["before"] = before, ["after"] = after };

    private static JObject CommitRequirementFolderUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionPreviewDraft draft)
    {
        // The folder is loaded again from the stored itemId with DataCacheUsage.None. Rights are
        // checked again because the item or the user's rights may have changed since the preview.
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder item = project.RequirementsManager
            .GetFolderByID(draft.Arguments["itemId"]!.Value<int>(),
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied);
        }
        // The lambda receives title, description and fingerprint from CommitRequirementUpdate and
        // passes them, together with the loaded folder, to RequirementService.Update.
        Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureResult<
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder> result =
            CommitRequirementUpdate(item, draft,
                (title, description, fingerprint) => RequirementService.Update(
                    project, user, item, title, description, fingerprint));
        // The entity type "requirement-folder" and the kind "folder" go to
        // CompleteRequirementUpdate with a localized message built from the folder's plain title.
        return CompleteRequirementUpdate(result, "requirement-folder", "folder",
            RuntimeWebMain.AI.Actions.AiActionLocalization.UpdatedRequirementFolder(
                DisplayPlainTitle(item)));
    }

    private static JObject CommitRequirementDocumentUpdate(
        SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
        SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user,
        AiActionPreviewDraft draft)
    {
        // Same flow as the folder commit: load the document again without cache and check update
        // rights again.
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument item = project.RequirementsManager
            .GetDocumentByID(draft.Arguments["itemId"]!.Value<int>(),
                Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.None)
            ?? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.TargetNotFound);
        if (!RequirementService.CanUpdate(project, user, item))
        {
            throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.PermissionDenied);
        }
        Areas.Project.Code.BusinessLogic.Requirements.RequirementStructureResult<
            SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument> result =
            CommitRequirementUpdate(item, draft,
                (title, description, fingerprint) => RequirementService.Update(
                    project, user, item, title, description, fingerprint));
        // The document kind uses the same constant as the parent kind in chapter resolution and
        // sibling ordering.
        return CompleteRequirementUpdate(result, "requirement-document",
            RequirementDocumentParentKind,
            RuntimeWebMain.AI.Actions.AiActionLocalization.UpdatedRequirementDocument(
                DisplayPlainTitle(item)));
    }
}
