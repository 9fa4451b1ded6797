/*
 * Turns a project's requirement hierarchy into a flat list of tree item view models. Each item
 * carries a string Id such as "chapter-12", its parent's Id (null at the root) and the actions the
 * user may perform. CreateTreeItems walks root folders, then root documents, and AddFolder,
 * AddDocument and AddChapter recurse depth-first, so every parent precedes its children in the
 * list. The tree and action controllers built once in the constructor answer the visibility and
 * permission questions. An item the user cannot view is skipped together with its whole subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Requirements;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;

public sealed class RequirementTreeViewModelHelper
{
    private readonly SybeNix.Runtime.Code.BusinessLogic.Projects.Project _project;
    private readonly ReqFolderTreeController _folderTreeController;
    private readonly ReqDocumentTreeController _documentTreeController;
    private readonly ReqChapterTreeController _chapterTreeController;
    private readonly ReqFolderUserActionsController _folderActionsController;
    private readonly ReqDocumentUserActionsController _documentActionsController;
    private readonly ReqChapterUserActionsController _chapterActionsController;

    /// <summary>
    /// Every controller gets the same project and user, so all checks in one helper concern the
    /// same user; another user needs a new helper.
    /// </summary>
    public RequirementTreeViewModelHelper(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user)
    {
        this._project = project;
        this._folderTreeController = new ReqFolderTreeController(this._project, user);
        this._documentTreeController = new ReqDocumentTreeController(this._project, user);
        this._chapterTreeController = new ReqChapterTreeController(this._project, user);
        this._folderActionsController = new ReqFolderUserActionsController(this._project, user);
        this._documentActionsController = new ReqDocumentUserActionsController(this._project, user);
        this._chapterActionsController = new ReqChapterUserActionsController(this._project, user);
    }

    public List<RequirementTreeItemViewModel> CreateTreeItems(bool forTestCaseCreation = false)
    {
        // With requirements disabled the result is empty and no controller is consulted.
        if (!this._project.Settings.RequirementsEnabled)
            return new List<RequirementTreeItemViewModel>();
        List<RequirementTreeItemViewModel> result = new List<RequirementTreeItemViewModel>();
        // OrderBy(x => x) sorts by the entities' own comparison. CreateMoveCapabilities sorts
        // siblings the same way, so the up/down flags match the listed order.
        foreach (ReqFolder folder in ((IEnumerable<ReqFolder>) this._project.RequirementsManager.GetRootFolders()).OrderBy<ReqFolder, ReqFolder>((Func<ReqFolder, ReqFolder>) (x => x)))
            this.AddFolder(result, folder, (string) null, forTestCaseCreation);
        foreach (ReqDocument document in ((IEnumerable<ReqDocument>) this._project.RequirementsManager.GetRootDocuments()).OrderBy<ReqDocument, ReqDocument>((Func<ReqDocument, ReqDocument>) (x => x)))
            this.AddDocument(result, document, (string) null, forTestCaseCreation);
        return result;
    }

    private void AddFolder(
        List<RequirementTreeItemViewModel> result,
        ReqFolder folder,
        string parentId,
        bool forTestCaseCreation)
    {
        // Returning here also drops every child folder, document and chapter of a hidden folder.
        if (!this._folderTreeController.CanViewFolder(folder))
            return;
        string folderId = RequirementTreeViewModelHelper.CreateFolderId(folder.ID);
        bool canCut = this._folderActionsController.CanCutReqFolder(folder);
        // Siblings are the root folders when the folder has no parent, otherwise the parent's
        // child folders.
        RequirementTreeViewModelHelper.MoveCapabilities moveCapabilities = RequirementTreeViewModelHelper.CreateMoveCapabilities<ReqFolder>(DBObjectBase.IsNullOrEmpty(folder.ParentFolder) ? this._project.RequirementsManager.GetRootFolders().Cast<ReqFolder>() : folder.ParentFolder.ChildFolders.Cast<ReqFolder>(), folder, canCut);
        // Folders are always draggable. Adding or pasting a folder also requires the project's
        // ReqFoldersEnabled setting, and the paste flags reuse the add checks. Word import, Word
        // preparation and report export share one CanImportExport check.
        result.Add(new RequirementTreeItemViewModel()
        {
            Id = folderId,
            ItemId = folder.ID,
            ItemKind = "folder",
            ItemTableName = folder.TableName ?? string.Empty,
            ParentId = parentId,
            Title = ((ITitle) folder).TitleIntelligent ?? string.Empty,
            TypeCaption = RequirementTreeViewModelHelper.GetFolderCaption(),
            IconCssClass = "bi-folder2",
            HasDynamicAttributes = RequirementTreeViewModelHelper.HasPromotedAttributes((IAttributeAware) folder),
            CanEdit = this._folderActionsController.CanEditReqFolder(folder),
            CanAddFolder = this._project.Settings.ReqFoldersEnabled && this._folderActionsController.CanAddNewReqFolder(folder),
            CanAddDocument = this._folderActionsController.CanAddNewReqDocument(folder),
            CanCopy = this._folderActionsController.CanCopyReqFolder(folder),
            CanCut = canCut,
            CanDrag = true,
            CanDelete = this._folderActionsController.CanDeleteReqFolder(folder),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanPasteFolderInto = this._project.Settings.ReqFoldersEnabled && this._folderActionsController.CanAddNewReqFolder(folder),
            CanPasteDocumentInto = this._folderActionsController.CanAddNewReqDocument(folder),
            CanImportWord = this._folderActionsController.CanImportExport(folder),
            CanPrepareWord = this._folderActionsController.CanImportExport(folder),
            CanExportReport = this._folderActionsController.CanImportExport(folder)
        });
        // Child folders are listed before child documents, each group sorted, and all of them
        // point at this folder's Id.
        foreach (ReqFolder childFolder in ((IEnumerable<ReqFolder>) folder.ChildFolders).OrderBy<ReqFolder, ReqFolder>((Func<ReqFolder, ReqFolder>) (x => x)))
            this.AddFolder(result, childFolder, folderId, forTestCaseCreation);
        foreach (ReqDocument childDocument in ((IEnumerable<ReqDocument>) folder.ChildDocuments).OrderBy<ReqDocument, ReqDocument>((Func<ReqDocument, ReqDocument>) (x => x)))
            this.AddDocument(result, childDocument, folderId, forTestCaseCreation);
    }

    private void AddDocument(
        List<RequirementTreeItemViewModel> result,
        ReqDocument document,
        string parentId,
        bool forTestCaseCreation)
    {
        // A hidden document hides all of its chapters too.
        if (!this._documentTreeController.CanViewDocument(document))
            return;
        string documentId = RequirementTreeViewModelHelper.CreateDocumentId(document.ID);
        bool canCut = this._documentActionsController.CanCutReqDocument(document);
        // A document without a folder is ordered among the project's root documents.
        RequirementTreeViewModelHelper.MoveCapabilities moveCapabilities = RequirementTreeViewModelHelper.CreateMoveCapabilities<ReqDocument>(DBObjectBase.IsNullOrEmpty(document.Folder) ? this._project.RequirementsManager.GetRootDocuments().Cast<ReqDocument>() : document.Folder.ChildDocuments.Cast<ReqDocument>(), document, canCut);
        // Unlike folders, documents offer Word export and test case creation; CanDrag is still
        // fixed to true.
        result.Add(new RequirementTreeItemViewModel()
        {
            Id = documentId,
            ItemId = document.ID,
            ItemKind = "document",
            ItemTableName = document.TableName ?? string.Empty,
            ParentId = parentId,
            Title = ((ITitle) document).TitleIntelligent ?? string.Empty,
            TypeCaption = RequirementTreeViewModelHelper.GetDocumentCaption(),
            IconCssClass = "bi-file-earmark-text",
            HasDynamicAttributes = RequirementTreeViewModelHelper.HasPromotedAttributes((IAttributeAware) document),
            CanEdit = this._documentActionsController.CanEditReqDocument(document),
            CanAddChapter = this._documentActionsController.CanAddNewReqChapter(document),
            CanCopy = this._documentActionsController.CanCopyReqDocument(document),
            CanCut = canCut,
            CanDrag = true,
            CanDelete = this._documentActionsController.CanDeleteReqDocument(document),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanPasteChapterInto = this._documentActionsController.CanAddNewReqChapter(document),
            CanCreateTestCases = this._documentActionsController.CanCreateTestCases(document),
            CanImportWord = this._documentActionsController.CanImportExport(document),
            CanPrepareWord = this._documentActionsController.CanImportExport(document),
            CanExportWord = this._documentActionsController.CanImportExport(document),
            CanExportReport = this._documentActionsController.CanImportExport(document)
        });
        // forTestCaseCreation passes through folders and documents unchanged; only chapters are
        // filtered by it.
        foreach (ReqChapter chapter in ((IEnumerable<ReqChapter>) document.Chapters).OrderBy<ReqChapter, ReqChapter>((Func<ReqChapter, ReqChapter>) (x => x)))
            this.AddChapter(result, chapter, documentId, forTestCaseCreation);
    }

    private void AddChapter(
        List<RequirementTreeItemViewModel> result,
        ReqChapter chapter,
        string parentId,
        bool forTestCaseCreation)
    {
        // In test case creation mode, a chapter that fails the review check is skipped with all of
        // its child chapters, even reviewed ones.
        if (!this._chapterTreeController.CanViewChapter(chapter) || forTestCaseCreation && !this.CanUseForTestCaseCreation(chapter))
            return;
        SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable = (SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable) chapter;
        string chapterId = RequirementTreeViewModelHelper.CreateChapterId(chapter.ID);
        bool canCut = this._chapterActionsController.CanCutReqChapter(chapter);
        bool canDrag = this._chapterActionsController.CanDragReqChapter(chapter);
        // Top-level chapters use the document's chapter list as siblings. With no document there
        // are no siblings, so every move flag stays false.
        RequirementTreeViewModelHelper.MoveCapabilities moveCapabilities = RequirementTreeViewModelHelper.CreateMoveCapabilities<ReqChapter>(DBObjectBase.IsNullOrEmpty(chapter.ParentChapter) ? (chapter.Document == null ? Enumerable.Empty<ReqChapter>() : chapter.Document.Chapters.Cast<ReqChapter>()) : chapter.ParentChapter.ChildChapters.Cast<ReqChapter>(), chapter, canCut);
        // The review state text is filled only when reviews are enabled, and FromIssueTracker is
        // true when ExternalTicketId holds non-blank text. Copy-link reuses the show-linked-items
        // permission. Unlike folders and documents, chapters ask the controller whether dragging
        // is allowed.
        result.Add(new RequirementTreeItemViewModel()
        {
            Id = chapterId,
            ItemId = chapter.ID,
            ItemKind = "chapter",
            ItemTableName = chapter.TableName ?? string.Empty,
            ParentId = parentId,
            Title = ((ITitle) chapter).TitleIntelligent ?? string.Empty,
            TypeCaption = RequirementTreeViewModelHelper.GetChapterCaption(),
            IconCssClass = "bi-text-paragraph",
            FromIssueTracker = !string.IsNullOrWhiteSpace(chapter.ExternalTicketId),
            ReviewState = this._project.Settings.ReviewSettings.EnableReview ? reviewable.UserReadableReviewItemEditState : string.Empty,
            HasDynamicAttributes = RequirementTreeViewModelHelper.HasPromotedAttributes((IAttributeAware) chapter),
            CanEdit = this._chapterActionsController.CanEditReqChapter(chapter),
            CanAddChapter = this._chapterActionsController.CanAddNewReqChapter(chapter),
            CanCopy = this._chapterActionsController.CanCopyReqChapter(chapter),
            CanCut = canCut,
            CanDrag = canDrag,
            CanDelete = this._chapterActionsController.CanDeleteReqChapter(chapter),
            CanMove = moveCapabilities.CanMove,
            CanMoveUp = moveCapabilities.CanMoveUp,
            CanMoveDown = moveCapabilities.CanMoveDown,
            CanMoveFirst = moveCapabilities.CanMoveFirst,
            CanMoveLast = moveCapabilities.CanMoveLast,
            CanPasteChapterInto = this._chapterActionsController.CanAddNewReqChapter(chapter),
            CanCreateTestCases = this._chapterActionsController.CanCreateTestCases(chapter),
            CanImportWord = this._chapterActionsController.CanImportExport(chapter),
            CanPrepareWord = this._chapterActionsController.CanImportExport(chapter),
            CanExportWord = this._chapterActionsController.CanImportExport(chapter),
            CanExportReport = this._chapterActionsController.CanImportExport(chapter),
            CanShowLinkedItems = this._chapterActionsController.CanShowLinkedItems(chapter),
            CanLinkToTestCase = this._chapterActionsController.CanLinkToTestCase(chapter),
            CanCopyLink = this._chapterActionsController.CanShowLinkedItems(chapter)
        });
        foreach (ReqChapter childChapter in ((IEnumerable<ReqChapter>) chapter.ChildChapters).OrderBy<ReqChapter, ReqChapter>((Func<ReqChapter, ReqChapter>) (x => x)))
            this.AddChapter(result, childChapter, chapterId, forTestCaseCreation);
    }

    /// <summary>
    /// Ids are prefixed by kind, so folder 5, document 5 and chapter 5 stay distinct in one list;
    /// ParentId uses the same format.
    /// </summary>
    public static string CreateFolderId(int id) => $"folder-{id}";

    public static string CreateDocumentId(int id) => $"document-{id}";

    public static string CreateChapterId(int id) => $"chapter-{id}";

    public static string GetFolderCaption() => WebUiRes.UiFolder_A6922C2C;

    public static string GetDocumentCaption() => WebUiRes.UiDocument_EB43E6A2;

    public static string GetChapterCaption() => WebUiRes.UiChapter_B776106E;

    private static bool HasPromotedAttributes(IAttributeAware attributeAware)
    {
        // An element with no effective default attribute style counts as having no promoted
        // attributes.
        AttributeStyleFieldCollection promotedFields = attributeAware.EffectiveDefaultAttributeStyleForThisElement?.PromotedFields;
        return promotedFields != null && promotedFields.Count > 0;
    }

    private bool CanUseForTestCaseCreation(ReqChapter chapter)
    {
        // A chapter qualifies when reviews are off, when unreviewed items may be used, or when its
        // own state is Reviewed; any other state excludes it.
        return !this._project.Settings.ReviewSettings.EnableReview || this._project.Settings.ReviewSettings.AllowUsageOfUnreviewedItems || ((SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable) chapter).ReviewState == SybeNix.Runtime.Code.BusinessLogic.Reviews.ReviewItemState.Reviewed;
    }

    private static RequirementTreeViewModelHelper.MoveCapabilities CreateMoveCapabilities<T>(
        IEnumerable<T> siblings,
        T item,
        bool canMove)
        where T : DBObjectBase
    {
        // Moving is tied to cut permission: without it every move flag is false.
        if (!canMove)
            return new RequirementTreeViewModelHelper.MoveCapabilities();
        List<T> list = siblings.OrderBy<T, T>((Func<T, T>) (x => x)).ToList<T>();
        int index = list.FindIndex((Predicate<T>) (x => ((DBObjectBase) x).ID == ((DBObjectBase) item).ID));
        // An item not found among its siblings, or an only child, cannot move.
        if (index < 0 || list.Count <= 1)
            return new RequirementTreeViewModelHelper.MoveCapabilities();
        // With three siblings, index 0 gives up/first false and down/last true; index 1 gives all
        // true; index 2 gives up/first true and down/last false.
        bool flag1 = index > 0;
        bool flag2 = index < list.Count - 1;
        return new RequirementTreeViewModelHelper.MoveCapabilities()
        {
            CanMove = flag1 || flag2,
            CanMoveUp = flag1,
            CanMoveDown = flag2,
            CanMoveFirst = flag1,
            CanMoveLast = flag2
        };
    }

    /// <summary>
    /// Holds the five move flags; a default instance means no move of any kind is allowed.
    /// </summary>
    private sealed class MoveCapabilities
    {
        public bool CanMove { get; init; }

        public bool CanMoveUp { get; init; }

        public bool CanMoveDown { get; init; }

        public bool CanMoveFirst { get; init; }

        public bool CanMoveLast { get; init; }
    }
}
