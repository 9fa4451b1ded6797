/*
 * Authorizes and performs structural changes on the requirement tree of folders, documents and
 * chapters: create, update, copy, move, drag-and-drop placement, stepwise reordering and delete.
 * Each public mutator first checks project settings and input, then asks the Can* methods, which
 * combine tree-view controllers with per-action user-actions controllers, and only then changes
 * and stores objects. After a change that alters a sibling list, the Normalize* helpers rewrite
 * order positions 0..n-1 over the siblings in their sorted order, and for documents and chapters
 * they also recalculate heading numbers. Outcomes return as RequirementStructureResult values
 * carrying a code, the item and a changed flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
{
using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Trash;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.CloneControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.Projects.Full;

/// <summary>
/// Server-side authorization and mutation point for the web requirement structure.
/// Source/target permissions are ANDed deliberately: copies require source copy and
/// target create; moves require source cut and target create.
/// </summary>
public sealed class RequirementStructureService
{
    /// <summary>
    /// Compared against the trimmed title in ValidateAndNormalize: a title of exactly 10000
    /// characters passes, while 10001 fails with TitleTooLong.
    /// </summary>
    public const int MaximumTitleLength = 10000;
    /// <summary>
    /// Counts the characters of the description HTML as received, untrimmed; UpdateCore applies
    /// this limit before inline image URLs are mapped to placeholders.
    /// </summary>
    public const int MaximumDescriptionLength = 1000000;

    /// <summary>
    /// Deep-clones a folder subtree into target, where an empty target means the root level, as
    /// CanCreateFolder treats it. The cycle test runs before the permission test so that copying a
    /// folder into itself or a descendant reports InvalidTarget rather than Denied.
    /// </summary>
    public RequirementStructureResult<ReqFolder> Copy(
        Project project,
        User user,
        ReqFolder source,
        ReqFolder target)
    {
        // An empty target is the root level, which cannot lie inside the source, so the ancestor
        // walk runs only for a real folder.
        if (DBObjectBase.IsNullOrEmpty(target) is false
            && IsSameOrDescendant(target, source))
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.InvalidTarget);
        }

        if (CanCopy(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.Denied);
        }

        // Cancel() supplies a wrapper whose callback never asks to stop, so the clone runs to
        // completion; a null result is reported as ExecutionFailed.
        var clone = ReqFolderCloneController.DeepClone(
            cancel: Cancel(),
            original: source,
            project: project,
            target: target,
            itemsToLoadDeeper: AttributeMaterialization.Definitions);

        if (clone is null)
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.ExecutionFailed);
        }

        // The copy title is set before the first Store, so the stored clone already carries it.
        DBObjectBase.MakeCopyOfTitle(clone);
        clone.Store();
        // Renumbers the target's child folders so the new clone gets a contiguous position among
        // its siblings.
        NormalizeFolders(project, target);

        return RequirementStructureResult<ReqFolder>.Success(clone);
    }

    /// <summary>
    /// Documents hold no folders, so unlike the folder overload there is no cycle test; only copy
    /// permission on the source and create permission in the target folder matter.
    /// </summary>
    public RequirementStructureResult<ReqDocument> Copy(
        Project project,
        User user,
        ReqDocument source,
        ReqFolder target)
    {
        if (CanCopy(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied);
        }

        // The same never-cancelling wrapper is used here; a null clone becomes ExecutionFailed.
        var clone = ReqDocumentCloneController.DeepClone(
            cancel: Cancel(),
            original: source,
            project: project,
            target: target,
            itemsToLoadDeeper: AttributeMaterialization.Definitions);

        if (clone is null)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.ExecutionFailed);
        }

        DBObjectBase.MakeCopyOfTitle(clone);
        clone.Store();
        // Renumbers the target folder's documents and recalculates heading numbers after the clone
        // is stored.
        NormalizeDocuments(project, target);

        return RequirementStructureResult<ReqDocument>.Success(clone);
    }

    /// <summary>
    /// Copies a chapter subtree under targetChapter, or to the top level of targetDocument when no
    /// chapter is given.
    /// </summary>
    public RequirementStructureResult<ReqChapter> Copy(
        Project project,
        User user,
        ReqChapter source,
        ReqDocument targetDocument,
        ReqChapter targetChapter)
    {
        // A non-empty targetChapter wins and its own document is used, so targetDocument is
        // ignored; with neither resolvable the copy fails as InvalidTarget.
        var document = DBObjectBase.IsNullOrEmpty(targetChapter) ? targetDocument : targetChapter.Document;
        if (DBObjectBase.IsNullOrEmpty(document))
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.InvalidTarget);
        }

        if (DBObjectBase.IsNullOrEmpty(targetChapter) is false
            && IsSameOrDescendant(targetChapter, source))
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.InvalidTarget);
        }

        // Picks the permission overload for the actual parent: the document for a top-level copy,
        // or the chapter, whose overload also rejects cycles.
        var permitted = DBObjectBase.IsNullOrEmpty(targetChapter)
            ? CanCopy(project, user, source, document)
            : CanCopy(project, user, source, targetChapter);

        if (permitted is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.Denied);
        }

        // The tuple passes the destination document together with the parent chapter, which may be
        // empty for a top-level chapter.
        var clone = ReqChapterCloneController.DeepClone(
            cancel: Cancel(),
            original: source,
            project: project,
            parameters: new SybeNix.RuntimeBase.Code.Collections.MyTuple<ReqDocument, ReqChapter>(document, targetChapter),
            itemsToLoadDeeper: AttributeMaterialization.Definitions);

        if (clone is null)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.ExecutionFailed);
        }

        // Chaining unique IDs on the clone are reset before the first Store, so the stored copy
        // carries the reset IDs rather than the source's.
        ChainingManager.ResetUniqueIDs(clone);
        DBObjectBase.MakeCopyOfTitle(clone);
        clone.Store();
        // Renumbers the destination sibling list, which is the document's top-level chapters when
        // targetChapter is empty.
        NormalizeChapters(document, targetChapter);

        return RequirementStructureResult<ReqChapter>.Success(clone);
    }

    /// <summary>
    /// Moves a folder under target, or to the root when target is empty. On refusal the cycle test
    /// is rerun only to choose between InvalidTarget and Denied.
    /// </summary>
    public RequirementStructureResult<ReqFolder> Move(
        Project project,
        User user,
        ReqFolder source,
        ReqFolder target)
    {
        if (CanMove(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(
                DBObjectBase.IsNullOrEmpty(target) is false && IsSameOrDescendant(target, source)
                    ? RequirementStructureCode.InvalidTarget
                    : RequirementStructureCode.Denied);
        }

        // The old parent is captured before reassignment because its child list must be renumbered
        // after the folder leaves it.
        var oldParent = source.ParentFolder;
        // Same treats two empty parents as equal, so moving a root folder to the root returns
        // Unchanged without storing anything.
        if (Same(oldParent, target))
        {
            return new RequirementStructureResult<ReqFolder>(
                RequirementStructureCode.Unchanged,
                source,
                Changed: false);
        }

        // The parent is assigned and stored before either sibling list is renumbered, so both
        // renumberings work on the moved state.
        source.ParentFolder = target;
        source.Store();
        NormalizeFolders(project, oldParent);
        if (Same(oldParent, target) is false)
        {
            NormalizeFolders(project, target);
        }

        return RequirementStructureResult<ReqFolder>.Success(source);
    }

    /// <summary>
    /// Moves a document into another folder, or to the root when target is empty; documents hold no
    /// folders, so no cycle test applies.
    /// </summary>
    public RequirementStructureResult<ReqDocument> Move(
        Project project,
        User user,
        ReqDocument source,
        ReqFolder target)
    {
        if (CanMove(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied);
        }

        // The old folder is kept so its remaining documents can be renumbered after the move.
        var oldParent = source.Folder;
        if (Same(oldParent, target))
        {
            return new RequirementStructureResult<ReqDocument>(
                RequirementStructureCode.Unchanged,
                source,
                Changed: false);
        }

        source.Folder = target;
        source.Store();
        NormalizeDocuments(project, oldParent);
        if (Same(oldParent, target) is false)
        {
            NormalizeDocuments(project, target);
        }

        return RequirementStructureResult<ReqDocument>.Success(source);
    }

    /// <summary>
    /// Moves a chapter under targetChapter, or to the top level of targetDocument; the destination
    /// document comes from targetChapter when one is given.
    /// </summary>
    public RequirementStructureResult<ReqChapter> Move(
        Project project,
        User user,
        ReqChapter source,
        ReqDocument targetDocument,
        ReqChapter targetChapter)
    {
        var document = DBObjectBase.IsNullOrEmpty(targetChapter) ? targetDocument : targetChapter.Document;
        if (DBObjectBase.IsNullOrEmpty(document))
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.InvalidTarget);
        }

        // Chooses the permission check for the actual parent; the chapter overload also rejects
        // moving a chapter into its own subtree.
        var permitted = DBObjectBase.IsNullOrEmpty(targetChapter)
            ? CanMove(project, user, source, document)
            : CanMove(project, user, source, targetChapter);

        if (permitted is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(
                DBObjectBase.IsNullOrEmpty(targetChapter) is false && IsSameOrDescendant(targetChapter, source)
                    ? RequirementStructureCode.InvalidTarget
                    : RequirementStructureCode.Denied);
        }

        // Both the old parent chapter and the old document are kept, because a top-level chapter
        // moved to the top level of another document still changes place.
        var oldParent = source.ParentChapter;
        var oldDocument = source.Document;
        if (Same(oldParent, targetChapter) && Same(oldDocument, document))
        {
            return new RequirementStructureResult<ReqChapter>(
                RequirementStructureCode.Unchanged,
                source,
                Changed: false);
        }

        // Only ParentChapter is set here; UpdateDocumentForSubtree then stores the source together
        // with all its descendants under the new document.
        source.ParentChapter = targetChapter;
        UpdateDocumentForSubtree(source, document);
        // Closes the gap in the old sibling list before renumbering the new one.
        NormalizeChapters(oldDocument, oldParent);
        if (Same(oldParent, targetChapter) is false || Same(oldDocument, document) is false)
        {
            NormalizeChapters(document, targetChapter);
        }

        return RequirementStructureResult<ReqChapter>.Success(source);
    }

    /// <summary>
    /// GetLogicalObjects on a chapter yields the chapter followed by all its descendant chapters,
    /// depth first, so the cast holds and the source itself is stored first. A chapter with two
    /// children leads to three stores, each followed by storing its parent hierarchy positions and
    /// heading numbers.
    /// </summary>
    private static void UpdateDocumentForSubtree(ReqChapter source, ReqDocument document)
    {
        foreach (ReqChapter child in GetLogicalObjects(source).Cast<ReqChapter>())
        {
            child.Document = document;
            child.Store();
            child.StoreParentHierarchyOrderPositionsAndHeadingNumbers();
        }
    }

    /// <summary>
    /// Builds a fresh cancel wrapper per call whose callback returns false, so clone controllers
    /// are never asked to stop.
    /// </summary>
    private static SybeNix.Runtime.Code.ThreadPooling.AsynchronousCancelWrapper Cancel()
    {
        return new SybeNix.Runtime.Code.ThreadPooling.AsynchronousCancelWrapper(
            new SybeNix.Runtime.Code.ThreadPooling.WantCancelDelegate(() => false));
    }

    /// <summary>
    /// Checks run in a fixed order: project availability, then title and description validation,
    /// then permission, so a disabled project reports its setting code even for bad input, and bad
    /// input is reported before Denied. An empty parent creates a root folder.
    /// </summary>
    public RequirementStructureResult<ReqFolder> CreateFolder(
        Project project,
        User user,
        ReqFolder parent,
        string title,
        string descriptionHtml)
    {
        var availability = ProjectAvailability(project, needsFolders: true);
        if (availability is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqFolder>.Failure(availability);
        }
        var validation = ValidateAndNormalize(title, descriptionHtml, out var normalizedTitle, out var normalizedDescription);
        if (validation is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqFolder>.Failure(validation);
        }

        if (CanCreateFolder(project, user, parent) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.Denied);
        }

        // All fields are assigned before the single Store, so the folder is stored once with its
        // final title, description and position.
        var folder = project.RequirementsManager.CreateNewReqFolder();
        folder.ParentFolder = parent;
        folder.Title = normalizedTitle;
        folder.DescriptionRaw = normalizedDescription;
        // The position comes from GetOrderPositionForNewItem for the type; the sibling list is not
        // renumbered afterwards here.
        folder.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(ReqFolder));
        folder.Store();
        return RequirementStructureResult<ReqFolder>.Success(folder);
    }

    /// <summary>
    /// Passes needsFolders false, so documents can be created while folder support is off; a null
    /// description is stored as an empty string through ValidateAndNormalize.
    /// </summary>
    public RequirementStructureResult<ReqDocument> CreateDocument(
        Project project,
        User user,
        ReqFolder parent,
        string title,
        string descriptionHtml = null)
    {
        var availability = ProjectAvailability(project, needsFolders: false);
        if (availability is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqDocument>.Failure(availability);
        }
        var validation = ValidateAndNormalize(title, descriptionHtml, out var normalizedTitle, out var normalizedDescription);
        if (validation is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqDocument>.Failure(validation);
        }

        if (CanCreateDocument(project, user, parent) is false)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied);
        }

        var document = project.RequirementsManager.CreateNewReqDocument();
        document.Folder = parent;
        document.Title = normalizedTitle;
        document.DescriptionRaw = normalizedDescription;
        document.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(ReqDocument));
        document.Store();
        // After the document itself is stored, its parent hierarchy order positions and heading
        // numbers are stored as well.
        document.StoreParentHierarchyOrderPositionsAndHeadingNumbers();
        return RequirementStructureResult<ReqDocument>.Success(document);
    }

    /// <summary>
    /// Creates a chapter under parentChapter, or at the top level of parentDocument. The optional
    /// initialize callback runs after the standard fields are set and before Store, so anything it
    /// assigns, including title or position, is stored in the same call.
    /// </summary>
    public RequirementStructureResult<ReqChapter> CreateChapter(
        Project project,
        User user,
        ReqDocument parentDocument,
        ReqChapter parentChapter,
        string title,
        string descriptionHtml,
        System.Action<ReqChapter>? initialize = null)
    {
        var availability = ProjectAvailability(project, needsFolders: false);
        if (availability is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqChapter>.Failure(availability);
        }
        var validation = ValidateAndNormalize(title, descriptionHtml, out var normalizedTitle, out var normalizedDescription);
        if (validation is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<ReqChapter>.Failure(validation);
        }

        // A non-empty parentChapter decides the document; when neither argument resolves to a
        // document the result is ParentNotFound.
        var document = DBObjectBase.IsNullOrEmpty(parentChapter) ? parentDocument : parentChapter.Document;
        if (DBObjectBase.IsNullOrEmpty(document))
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.ParentNotFound);
        }

        var permitted = DBObjectBase.IsNullOrEmpty(parentChapter)
            ? CanCreateChapter(project, user, document)
            : CanCreateChapter(project, user, parentChapter);

        if (permitted is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.Denied);
        }

        // A null chapter from the manager is reported as TargetNotFound.
        var chapter = project.RequirementsManager.CreateNewReqChapter();
        if (chapter is null)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.TargetNotFound);
        }

        chapter.Document = document;
        // An empty parentChapter leaves the new chapter at the top level of the document.
        chapter.ParentChapter = parentChapter;
        chapter.Title = normalizedTitle;
        chapter.DescriptionRaw = normalizedDescription;
        chapter.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(ReqChapter));
        initialize?.Invoke(chapter);
        chapter.Store();
        chapter.StoreParentHierarchyOrderPositionsAndHeadingNumbers();
        return RequirementStructureResult<ReqChapter>.Success(chapter);
    }

    /// <summary>
    /// Requires both requirements and folder support. At the root, the root controller must both
    /// show the add-folder command and permit it; inside a folder, the user must see the parent and
    /// be allowed to add folders there.
    /// </summary>
    public bool CanCreateFolder(Project project, User user, ReqFolder parent)
    {
        if (project.Settings.RequirementsEnabled is false || project.Settings.ReqFoldersEnabled is false)
        {
            return false;
        }

        if (DBObjectBase.IsNullOrEmpty(parent))
        {
            var rootController = new ReqRootUserActionsController(project, user);
            return rootController.IsVisibleAddReqFolderToReqRoot() && rootController.CanAddNewReqFolder();
        }

        return new ReqFolderTreeController(project, user).CanViewFolder(parent)
               && new ReqFolderUserActionsController(project, user).CanAddNewReqFolder(parent);
    }

    /// <summary>
    /// Checks only that requirements are enabled, not folder support, so a root-level document can
    /// be allowed while folders are off. An empty parent asks the root controller.
    /// </summary>
    public bool CanCreateDocument(Project project, User user, ReqFolder parent)
    {
        if (project.Settings.RequirementsEnabled is false)
        {
            return false;
        }

        if (DBObjectBase.IsNullOrEmpty(parent))
        {
            return new ReqRootUserActionsController(project, user).CanAddNewReqDocument();
        }

        return new ReqFolderTreeController(project, user).CanViewFolder(parent)
               && new ReqFolderUserActionsController(project, user).CanAddNewReqDocument(parent);
    }

    /// <summary>
    /// A chapter needs a real parent: an empty document yields false, and the user must see the
    /// document and be allowed to add chapters to it.
    /// </summary>
    public bool CanCreateChapter(Project project, User user, ReqDocument parent)
    {
        return project.Settings.RequirementsEnabled
               && DBObjectBase.IsNullOrEmpty(parent) is false
               && new ReqDocumentTreeController(project, user).CanViewDocument(parent)
               && new ReqDocumentUserActionsController(project, user).CanAddNewReqChapter(parent);
    }

    /// <summary>
    /// Same rule for nesting under a chapter: the user must see the parent chapter and be allowed
    /// to add chapters under it.
    /// </summary>
    public bool CanCreateChapter(Project project, User user, ReqChapter parent)
    {
        return project.Settings.RequirementsEnabled
               && DBObjectBase.IsNullOrEmpty(parent) is false
               && new ReqChapterTreeController(project, user).CanViewChapter(parent)
               && new ReqChapterUserActionsController(project, user).CanAddNewReqChapter(parent);
    }

    /// <summary>
    /// Update permission is visibility plus edit permission; the Update overloads pass these checks
    /// into UpdateCore as callbacks.
    /// </summary>
    public bool CanUpdate(Project project, User user, ReqFolder item)
    {
        return project.Settings.RequirementsEnabled
               && DBObjectBase.IsNullOrEmpty(item) is false
               && new ReqFolderTreeController(project, user).CanViewFolder(item)
               && new ReqFolderUserActionsController(project, user).CanEditReqFolder(item);
    }

    public bool CanUpdate(Project project, User user, ReqDocument item)
    {
        return project.Settings.RequirementsEnabled
               && DBObjectBase.IsNullOrEmpty(item) is false
               && new ReqDocumentTreeController(project, user).CanViewDocument(item)
               && new ReqDocumentUserActionsController(project, user).CanEditReqDocument(item);
    }

    public bool CanUpdate(Project project, User user, ReqChapter item)
    {
        return project.Settings.RequirementsEnabled
               && DBObjectBase.IsNullOrEmpty(item) is false
               && new ReqChapterTreeController(project, user).CanViewChapter(item)
               && new ReqChapterUserActionsController(project, user).CanEditReqChapter(item);
    }

    /// <summary>
    /// Trims the title, treats a null title or description as empty, then checks in order: empty
    /// title, title length, description length. The out values are set even on failure. Example: "
    /// Spec  " becomes "Spec" with 4 characters and succeeds, while "   " trims to empty and yields
    /// TitleRequired.
    /// </summary>
    public static RequirementStructureCode ValidateAndNormalize(
        string? title,
        string? descriptionHtml,
        out string normalizedTitle,
        out string normalizedDescription)
    {
        normalizedTitle = title?.Trim() ?? string.Empty;
        normalizedDescription = descriptionHtml ?? string.Empty;
        if (normalizedTitle.Length == 0)
        {
            return RequirementStructureCode.TitleRequired;
        }

        if (normalizedTitle.Length > MaximumTitleLength)
        {
            return RequirementStructureCode.TitleTooLong;
        }

        // The description limit is inclusive: exactly 1000000 characters still succeeds.
        return normalizedDescription.Length <= MaximumDescriptionLength
            ? RequirementStructureCode.Succeeded
            : RequirementStructureCode.DescriptionTooLong;
    }

    /// <summary>
    /// RequirementsDisabled takes precedence; FolderSupportDisabled is reported only when the
    /// caller needs folders and requirements are on.
    /// </summary>
    private static RequirementStructureCode ProjectAvailability(Project project, bool needsFolders)
    {
        if (project.Settings.RequirementsEnabled is false)
        {
            return RequirementStructureCode.RequirementsDisabled;
        }

        return needsFolders && project.Settings.ReqFoldersEnabled is false
            ? RequirementStructureCode.FolderSupportDisabled
            : RequirementStructureCode.Succeeded;
    }

    /// <summary>
    /// Places source directly before or after target among target's siblings, moving it into
    /// target's parent first when needed. Dropping an item onto itself returns Unchanged before any
    /// permission check.
    /// </summary>
    public RequirementStructureResult<ReqFolder> DropAround(
        Project project,
        User user,
        ReqFolder source,
        ReqFolder target,
        bool insertAfter)
    {
        if (source.ID == target.ID)
        {
            return new RequirementStructureResult<ReqFolder>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        // The destination parent is the target's parent; it may be empty for a root-level target.
        var parent = target.ParentFolder;
        // On refusal the cycle test is rerun only to choose between InvalidTarget and Denied.
        if (CanDropAround(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(
                DBObjectBase.IsNullOrEmpty(parent) is false && IsSameOrDescendant(parent, source)
                    ? RequirementStructureCode.InvalidTarget
                    : RequirementStructureCode.Denied);
        }

        var oldParent = source.ParentFolder;
        // The old index is read from the old sibling list before any change; it is compared only
        // when the parent stays the same.
        var oldPosition = GetPosition(project, source);
        var parentChanged = Same(oldParent, parent) is false;
        // The new parent is stored before the sibling list is read, so the list is built from the
        // moved state.
        if (parentChanged)
        {
            source.ParentFolder = parent;
            source.Store();
        }

        // The source is filtered out so that it appears exactly once after insertion, whether or
        // not it was already a sibling.
        var siblings = FolderSiblings(project, parent).Where(item => item.ID != source.ID).ToList();
        // Fails as InvalidTarget when the target is not found in its own parent's sibling list.
        if (TryInsertAround(siblings, source, target, insertAfter, out var ordered) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.InvalidTarget);
        }

        // Example: siblings [A,B,C], dropping A after C filters to [B,C] and inserts at 2, giving
        // [B,C,A], so the index moves from 0 to 2. Dropping B before C gives [A,B,C] with index 1
        // both times, which is Unchanged.
        var newPosition = ordered.FindIndex(item => item.ID == source.ID);
        if (parentChanged is false && oldPosition == newPosition)
        {
            return new RequirementStructureResult<ReqFolder>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        // Writes positions 0..n-1 in the new order and stores only the items whose position
        // actually differs.
        StoreReordered(ordered.Cast<VelbeLio.IOrderPosition>());
        if (parentChanged)
        {
            // When the folder left another parent, that parent's remaining children are renumbered
            // to close the gap.
            NormalizeFolders(project, oldParent);
        }

        return RequirementStructureResult<ReqFolder>.Success(source);
    }

    /// <summary>
    /// Document counterpart of folder drop: no cycle test is possible, and reordering also
    /// recalculates heading numbers.
    /// </summary>
    public RequirementStructureResult<ReqDocument> DropAround(
        Project project,
        User user,
        ReqDocument source,
        ReqDocument target,
        bool insertAfter)
    {
        if (source.ID == target.ID)
        {
            return new RequirementStructureResult<ReqDocument>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        var parent = target.Folder;
        if (CanDropAround(project, user, source, target) is false)
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied);

        var oldParent = source.Folder;
        var oldPosition = GetPosition(project, source);
        var parentChanged = Same(oldParent, parent) is false;
        if (parentChanged)
        {
            source.Folder = parent;
            source.Store();
        }

        var siblings = DocumentSiblings(project, parent).Where(item => item.ID != source.ID).ToList();
        if (TryInsertAround(siblings, source, target, insertAfter, out var ordered) is false)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.InvalidTarget);
        }

        var newPosition = ordered.FindIndex(item => item.ID == source.ID);
        if (parentChanged is false && oldPosition == newPosition)
        {
            return new RequirementStructureResult<ReqDocument>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        // The extended store writes positions and then recalculates heading numbers from the
        // common parent or, at the root, per item.
        StoreReorderedExtended(ordered.Cast<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended>());
        if (parentChanged)
        {
            NormalizeDocuments(project, oldParent);
        }

        return RequirementStructureResult<ReqDocument>.Success(source);
    }

    /// <summary>
    /// Chapter drop: the destination is the target's document and parent chapter, and a change of
    /// document counts as a parent change.
    /// </summary>
    public RequirementStructureResult<ReqChapter> DropAround(
        Project project,
        User user,
        ReqChapter source,
        ReqChapter target,
        bool insertAfter)
    {
        if (source.ID == target.ID)
        {
            return new RequirementStructureResult<ReqChapter>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        var document = target.Document;
        // A target without a document cannot host a drop and yields InvalidTarget.
        if (document is null)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.InvalidTarget);
        }

        var parent = target.ParentChapter;
        if (CanDropAround(project, user, source, target) is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(
                DBObjectBase.IsNullOrEmpty(parent) is false && IsSameOrDescendant(parent, source)
                    ? RequirementStructureCode.InvalidTarget
                    : RequirementStructureCode.Denied);
        }

        var oldDocument = source.Document;
        var oldParent = source.ParentChapter;
        // The chapter overload needs no project, because siblings are read from the chapter's own
        // document and parent.
        var oldPosition = GetPosition(source);
        var parentChanged = Same(oldDocument, document) is false || Same(oldParent, parent) is false;
        if (parentChanged)
        {
            source.ParentChapter = parent;
            // UpdateDocumentForSubtree stores the source and its descendants, which also persists
            // the new ParentChapter assigned just before.
            UpdateDocumentForSubtree(source, document);
        }

        var siblings = ChapterSiblings(document, parent).Where(item => item.ID != source.ID).ToList();
        if (TryInsertAround(siblings, source, target, insertAfter, out var ordered) is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.InvalidTarget);
        }

        var newPosition = ordered.FindIndex(item => item.ID == source.ID);
        if (parentChanged is false && oldPosition == newPosition)
        {
            return new RequirementStructureResult<ReqChapter>(RequirementStructureCode.Unchanged, source, Changed: false);
        }

        StoreReorderedExtended(ordered.Cast<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended>());
        if (parentChanged)
        {
            // Renumbers the sibling list the chapter left, in its old document.
            NormalizeChapters(oldDocument, oldParent);
        }

        return RequirementStructureResult<ReqChapter>.Success(source);
    }

    /// <summary>
    /// Works on a copy so the caller's list is left as it is. Example: [B,C] with target C at index
    /// 1 inserts at 2 when insertAfter is true, appending, or at 1 when false. A target not in the
    /// list returns false.
    /// </summary>
    private static bool TryInsertAround<T>(
        List<T> siblings,
        T source,
        T target,
        bool insertAfter,
        out List<T> ordered)
        where T : DBObjectBase
    {
        ordered = siblings.ToList();
        var index = ordered.FindIndex(item => item.ID == target.ID);
        if (index < 0)
        {
            return false;
        }

        ordered.Insert(insertAfter ? index + 1 : index, source);
        return true;
    }

    /// <summary>
    /// Moves a folder one step or to an end among its siblings; permission is the same as for
    /// cutting the folder. When TryReorder makes no change, the result is Unchanged with changed
    /// false.
    /// </summary>
    public RequirementStructureResult<ReqFolder> Reorder(Project project, User user, ReqFolder item, RequirementReorderDirection direction)
    {
        if (CanReorder(project, user, item) is false)
        {
            return RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.Denied);
        }
        return TryReorder(FolderSiblings(project, item.ParentFolder), item, direction, out var ordered)
            ? Validate(item, ordered)
            : new RequirementStructureResult<ReqFolder>(RequirementStructureCode.Unchanged, item, false);

        // Runs only when TryReorder moved the item; it persists positions 0..n-1 and reports
        // success.
        RequirementStructureResult<ReqFolder> Validate(ReqFolder value, List<ReqFolder> reordered)
        {
            StoreReordered(reordered.Cast<VelbeLio.IOrderPosition>()); return RequirementStructureResult<ReqFolder>.Success(value);
        }
    }
    /// <summary>
    /// Document counterpart; the stored order also refreshes heading numbers.
    /// </summary>
    public RequirementStructureResult<ReqDocument> Reorder(Project project, User user, ReqDocument item, RequirementReorderDirection direction)
    {
        if (CanReorder(project, user, item) is false)
        {
            return RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied);
        }
        return TryReorder(DocumentSiblings(project, item.Folder), item, direction, out var ordered)
            ? Validate(item, ordered)
            : new RequirementStructureResult<ReqDocument>(RequirementStructureCode.Unchanged, item, false);

        // Stores the new document order and recalculates heading numbers before reporting success.
        RequirementStructureResult<ReqDocument> Validate(ReqDocument value, List<ReqDocument> reordered)
        {
            StoreReorderedExtended(reordered.Cast<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended>()); return RequirementStructureResult<ReqDocument>.Success(value);
        }
    }
    /// <summary>
    /// Chapter counterpart; siblings come from the chapter's document and parent chapter.
    /// </summary>
    public RequirementStructureResult<ReqChapter> Reorder(Project project, User user, ReqChapter item, RequirementReorderDirection direction)
    {
        if (CanReorder(project, user, item) is false)
        {
            return RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.Denied);
        }
        return TryReorder(ChapterSiblings(item.Document, item.ParentChapter), item, direction, out var ordered)
            ? Validate(item, ordered)
            : new RequirementStructureResult<ReqChapter>(RequirementStructureCode.Unchanged, item, false);

        // Stores the new chapter order and recalculates heading numbers before reporting success.
        RequirementStructureResult<ReqChapter> Validate(ReqChapter value, List<ReqChapter> reordered)
        {
            StoreReorderedExtended(reordered.Cast<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended>()); return RequirementStructureResult<ReqChapter>.Success(value);
        }
    }
    /// <summary>
    /// Hands the folder subtree to ProjectTrashSubtree.Archive with two callbacks. The first
    /// returns false when CanDelete refuses and otherwise records the parent in the captured local;
    /// the second renumbers that parent's folders and relies on the value recorded by the first. A
    /// null trash id is reported as Denied.
    /// </summary>
    public RequirementStructureResult<ReqFolder> Delete(Project project, User user, ReqFolder item)
    {
        ReqFolder? parent = null;
        var trashId = ProjectTrashSubtree.Archive(project, user, item,
            () => { if (CanDelete(project, user, item) is false) return false; parent = item.ParentFolder; return true; },
            () => NormalizeFolders(project, parent));

        // On success the trash entry id is copied onto the result with a with-expression.
        return trashId is null
            ? RequirementStructureResult<ReqFolder>.Failure(RequirementStructureCode.Denied)
            : RequirementStructureResult<ReqFolder>.Success(item) with { TrashEntryId = trashId };
    }
    /// <summary>
    /// Document counterpart; the captured parent is the document's folder, empty for a root
    /// document.
    /// </summary>
    public RequirementStructureResult<ReqDocument> Delete(Project project, User user, ReqDocument item)
    {
        ReqFolder? parent = null;
        var trashId = ProjectTrashSubtree.Archive(project, user, item,
            () => { if (CanDelete(project, user, item) is false) return false; parent = item.Folder; return true; },
            () => NormalizeDocuments(project, parent));

        return trashId is null
            ? RequirementStructureResult<ReqDocument>.Failure(RequirementStructureCode.Denied)
            : RequirementStructureResult<ReqDocument>.Success(item) with { TrashEntryId = trashId };
    }
    /// <summary>
    /// Chapter counterpart; both parent chapter and document are captured because NormalizeChapters
    /// needs both to find the remaining siblings.
    /// </summary>
    public RequirementStructureResult<ReqChapter> Delete(Project project, User user, ReqChapter item)
    {
        ReqChapter? parent = null; ReqDocument? document = null;
        var trashId = ProjectTrashSubtree.Archive(project, user, item,
            () => { if (CanDelete(project, user, item) is false) return false; parent = item.ParentChapter; document = item.Document; return true; },
            () => NormalizeChapters(document, parent));

        return trashId is null
            ? RequirementStructureResult<ReqChapter>.Failure(RequirementStructureCode.Denied)
            : RequirementStructureResult<ReqChapter>.Success(item) with { TrashEntryId = trashId };
    }
    /// <summary>
    /// Assigns each item its list index as position and stores synchronously only those that
    /// differ. Example: positions [0,5,2] become [0,1,2], and only the middle item is stored.
    /// </summary>
    private static void StoreReordered(IEnumerable<VelbeLio.IOrderPosition> items)
    {
        var list = items.ToList(); for (var index = 0; index < list.Count; index++) { if (list[index].OrderPosition != index) { list[index].OrderPosition = index; list[index].StoreOrderPosition(new VelbeLio.OrderPositionStoreInformation { AsynchronousMode = VelbeLio.AsynchronousMode.Synchronously }); } }
    }
    /// <summary>
    /// After positions are stored, heading numbers are recalculated once on the parent of the first
    /// item; with no parent, each item recalculates its own. An empty list stores and recalculates
    /// nothing.
    /// </summary>
    private static void StoreReorderedExtended(IEnumerable<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended> items)
    {
        var list = items.ToList();
        StoreReordered(list.Cast<VelbeLio.IOrderPosition>());
        var parent = list.FirstOrDefault()?.ParentOrderPositionItem;
        if (parent is not null)
        {
            parent.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously, null);
            return;
        }
        foreach (var item in list)
        {
            item.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously, null);
        }
    }
    /// <summary>
    /// Copying a folder needs copy permission on the source, create-folder permission at the
    /// target, and a target outside the source's subtree.
    /// </summary>
    public bool CanCopy(Project project, User user, ReqFolder source, ReqFolder target)
        => CanCopySource(project, user, source) && CanCreateFolder(project, user, target)
           && (DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source));

    /// <summary>
    /// Moving a folder uses the same rule with cut permission instead of copy permission.
    /// </summary>
    public bool CanMove(Project project, User user, ReqFolder source, ReqFolder target)
        => CanMoveSource(project, user, source) && CanCreateFolder(project, user, target)
           && (DBObjectBase.IsNullOrEmpty(target) || !IsSameOrDescendant(target, source));

    /// <summary>
    /// Document copy and move pair source permission with create-document permission in the target
    /// folder.
    /// </summary>
    public bool CanCopy(Project project, User user, ReqDocument source, ReqFolder target)
        => CanCopySource(project, user, source) && CanCreateDocument(project, user, target);

    public bool CanMove(Project project, User user, ReqDocument source, ReqFolder target)
        => CanMoveSource(project, user, source) && CanCreateDocument(project, user, target);

    /// <summary>
    /// A top-level chapter copy needs copy permission and create permission in the document; the
    /// chapter overload below adds the cycle test.
    /// </summary>
    public bool CanCopy(Project project, User user, ReqChapter source, ReqDocument target)
        => CanCopySource(project, user, source) && CanCreateChapter(project, user, target);

    /// <summary>
    /// The subtree test is needed because copying a chapter under itself or a descendant would nest
    /// the copy inside its own source.
    /// </summary>
    public bool CanCopy(Project project, User user, ReqChapter source, ReqChapter target)
        => CanCopySource(project, user, source) && CanCreateChapter(project, user, target)
           && IsSameOrDescendant(target, source) is false;

    public bool CanMove(Project project, User user, ReqChapter source, ReqDocument target)
        => CanMoveSource(project, user, source) && CanCreateChapter(project, user, target);

    public bool CanMove(Project project, User user, ReqChapter source, ReqChapter target)
        => CanMoveSource(project, user, source) && CanCreateChapter(project, user, target)
           && IsSameOrDescendant(target, source) is false;

    /// <summary>
    /// Create permission in the target's parent is required even for a same-parent reorder; cut
    /// permission on the source is required only when the parent changes. A drop whose destination
    /// parent lies inside the source is refused.
    /// </summary>
    public bool CanDropAround(Project project, User user, ReqFolder source, ReqFolder target)
        => project.Settings.RequirementsEnabled && project.Settings.ReqFoldersEnabled
           && CanView(project, user, source) && CanView(project, user, target)
           && CanCreateFolder(project, user, target.ParentFolder)
           && (Same(source.ParentFolder, target.ParentFolder) || CanMoveSource(project, user, source))
           && (DBObjectBase.IsNullOrEmpty(target.ParentFolder)
               || !IsSameOrDescendant(target.ParentFolder, source));

    /// <summary>
    /// Document drop has the same structure without a cycle term, since documents cannot contain
    /// folders.
    /// </summary>
    public bool CanDropAround(Project project, User user, ReqDocument source, ReqDocument target)
        => project.Settings.RequirementsEnabled
           && CanView(project, user, source) && CanView(project, user, target)
           && CanCreateDocument(project, user, target.Folder)
           && (Same(source.Folder, target.Folder) || CanMoveSource(project, user, source));

    /// <summary>
    /// Chapter drop needs drag permission on the source instead of cut permission. Create
    /// permission is checked at the target's parent chapter or, for a top-level target, at its
    /// document, and the parent chapter must lie outside the source's subtree.
    /// </summary>
    public bool CanDropAround(Project project, User user, ReqChapter source, ReqChapter target)
        => project.Settings.RequirementsEnabled && CanView(project, user, source)
           && CanView(project, user, target)
           && new ReqChapterUserActionsController(project, user).CanDragReqChapter(source)
           && DBObjectBase.IsNullOrEmpty(target.Document) is false
           && (DBObjectBase.IsNullOrEmpty(target.ParentChapter)
               ? CanCreateChapter(project, user, target.Document)
               : CanCreateChapter(project, user, target.ParentChapter)
                 && IsSameOrDescendant(target.ParentChapter, source) is false);

    /// <summary>
    /// Source-side checks for copying: the matching settings, visibility of the source and the copy
    /// action on its controller.
    /// </summary>
    public bool CanCopySource(Project project, User user, ReqFolder source)
        => project.Settings.RequirementsEnabled && project.Settings.ReqFoldersEnabled
           && CanView(project, user, source)
           && new ReqFolderUserActionsController(project, user).CanCopyReqFolder(source);

    /// <summary>
    /// Source-side check for moving a folder; the cut action decides, and reordering reuses this
    /// check.
    /// </summary>
    public bool CanMoveSource(Project project, User user, ReqFolder source)
        => project.Settings.RequirementsEnabled && project.Settings.ReqFoldersEnabled
           && CanView(project, user, source)
           && new ReqFolderUserActionsController(project, user).CanCutReqFolder(source);

    /// <summary>
    /// Document source checks mirror the folder ones but do not require folder support.
    /// </summary>
    public bool CanCopySource(Project project, User user, ReqDocument source)
        => project.Settings.RequirementsEnabled && CanView(project, user, source)
           && new ReqDocumentUserActionsController(project, user).CanCopyReqDocument(source);

    public bool CanMoveSource(Project project, User user, ReqDocument source)
        => project.Settings.RequirementsEnabled && CanView(project, user, source)
           && new ReqDocumentUserActionsController(project, user).CanCutReqDocument(source);

    /// <summary>
    /// Chapter source checks: visibility plus the copy or cut action on the chapter controller.
    /// </summary>
    public bool CanCopySource(Project project, User user, ReqChapter source)
        => project.Settings.RequirementsEnabled && CanView(project, user, source)
           && new ReqChapterUserActionsController(project, user).CanCopyReqChapter(source);

    public bool CanMoveSource(Project project, User user, ReqChapter source)
        => project.Settings.RequirementsEnabled && CanView(project, user, source)
           && new ReqChapterUserActionsController(project, user).CanCutReqChapter(source);

    /// <summary>
    /// Delete needs the settings, visibility and the delete action; the Delete methods call these
    /// inside the archive callback.
    /// </summary>
    public bool CanDelete(Project project, User user, ReqFolder item)
        => project.Settings.RequirementsEnabled && project.Settings.ReqFoldersEnabled
           && CanView(project, user, item)
           && new ReqFolderUserActionsController(project, user).CanDeleteReqFolder(item);

    public bool CanDelete(Project project, User user, ReqDocument item)
        => project.Settings.RequirementsEnabled && CanView(project, user, item)
           && new ReqDocumentUserActionsController(project, user).CanDeleteReqDocument(item);

    public bool CanDelete(Project project, User user, ReqChapter item)
        => project.Settings.RequirementsEnabled && CanView(project, user, item)
           && new ReqChapterUserActionsController(project, user).CanDeleteReqChapter(item);

    /// <summary>
    /// Reordering counts as a move within the same parent, so it requires cut permission on the
    /// item.
    /// </summary>
    public bool CanReorder(Project project, User user, ReqFolder item) => CanMoveSource(project, user, item);

    public bool CanReorder(Project project, User user, ReqDocument item) => CanMoveSource(project, user, item);

    public bool CanReorder(Project project, User user, ReqChapter item) => CanMoveSource(project, user, item);

    /// <summary>
    /// Walks up the candidate's parent chain until an empty folder; true when the source is met,
    /// including the candidate itself. Example: with source F and candidate H under G under F, the
    /// walk visits H, G, F and returns true.
    /// </summary>
    public static bool IsSameOrDescendant(ReqFolder candidate, ReqFolder source)
    {
        for (var folder = candidate; DBObjectBase.IsNullOrEmpty(folder) is false; folder = folder.ParentFolder)
        {
            if (folder.ID == source.ID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same walk over parent chapters; an empty candidate returns false at once.
    /// </summary>
    public static bool IsSameOrDescendant(ReqChapter candidate, ReqChapter source)
    {
        for (var chapter = candidate; DBObjectBase.IsNullOrEmpty(chapter) is false; chapter = chapter.ParentChapter)
        {
            if (chapter.ID == source.ID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Two empty references count as the same parent, one empty and one real do not, and two real
    /// objects are compared by ID.
    /// </summary>
    internal static bool Same(ReqFolder? first, ReqFolder? second)
        => DBObjectBase.IsNullOrEmpty(first)
            ? DBObjectBase.IsNullOrEmpty(second)
            : DBObjectBase.IsNullOrEmpty(second) is false && first.ID == second.ID;

    internal static bool Same(ReqDocument? first, ReqDocument? second)
        => DBObjectBase.IsNullOrEmpty(first)
            ? DBObjectBase.IsNullOrEmpty(second)
            : DBObjectBase.IsNullOrEmpty(second) is false && first.ID == second.ID;

    internal static bool Same(ReqChapter? first, ReqChapter? second)
        => DBObjectBase.IsNullOrEmpty(first)
            ? DBObjectBase.IsNullOrEmpty(second)
            : DBObjectBase.IsNullOrEmpty(second) is false && first.ID == second.ID;

    /// <summary>
    /// Visibility checks delegate to the tree controller for the item's type.
    /// </summary>
    private static bool CanView(Project project, User user, ReqFolder item)
        => new ReqFolderTreeController(project, user).CanViewFolder(item);

    private static bool CanView(Project project, User user, ReqDocument item)
        => new ReqDocumentTreeController(project, user).CanViewDocument(item);

    private static bool CanView(Project project, User user, ReqChapter item)
        => new ReqChapterTreeController(project, user).CanViewChapter(item);

    /// <summary>
    /// Counts the logical requirement tree: folders, documents, and chapter descendants.
    /// </summary>
    public static int CountLogicalObjects(ReqFolder item) => GetLogicalObjects(item).Count;

    /// <summary>
    /// The count includes the item itself: a document with two chapters that each have one child
    /// counts 5.
    /// </summary>
    public static int CountLogicalObjects(ReqDocument item) => GetLogicalObjects(item).Count;

    public static int CountLogicalObjects(ReqChapter item) => GetLogicalObjects(item).Count;

    /// <summary>
    /// Pre-order: the folder first, then each subfolder's subtree, then each document with its
    /// chapters.
    /// </summary>
    internal static IReadOnlyList<DBObjectBase> GetLogicalObjects(ReqFolder item)
    {
        var objects = new List<DBObjectBase> { item };
        foreach (var folder in item.ChildFolders)
            objects.AddRange(GetLogicalObjects(folder));
        foreach (var document in item.ChildDocuments)
            objects.AddRange(GetLogicalObjects(document));
        return objects;
    }

    internal static IReadOnlyList<DBObjectBase> GetLogicalObjects(ReqDocument item)
    {
        var objects = new List<DBObjectBase> { item };
        foreach (var chapter in item.Chapters)
            objects.AddRange(GetLogicalObjects(chapter));
        return objects;
    }

    internal static IReadOnlyList<DBObjectBase> GetLogicalObjects(ReqChapter item)
    {
        var objects = new List<DBObjectBase> { item };
        foreach (var child in item.ChildChapters)
            objects.AddRange(GetLogicalObjects(child));
        return objects;
    }

    /// <summary>
    /// Parsing ignores case, so "first" and "FIRST" both succeed; the IsDefined check rejects
    /// numeric strings that Enum.TryParse accepts but that name no member.
    /// </summary>
    public static bool TryParseDirection(string? value, out RequirementReorderDirection direction)
    {
        return System.Enum.TryParse(value, ignoreCase: true, out direction)
               && System.Enum.IsDefined(direction);
    }

    /// <summary>
    /// Produces the lower-case member name, which TryParseDirection accepts back.
    /// </summary>
    public static string DirectionValue(RequirementReorderDirection direction) => direction.ToString().ToLowerInvariant();

    /// <summary>
    /// Clamps to the list. Example with count 4: Up from 0 stays 0, Down from 3 stays 3, Down from
    /// 1 gives 2, Last gives 3; an unknown value returns current, which TryReorder treats as no
    /// change.
    /// </summary>
    public static int GetTargetPosition(int current, int count, RequirementReorderDirection direction)
    {
        return direction switch
        {
            RequirementReorderDirection.First => 0,
            RequirementReorderDirection.Up => System.Math.Max(0, current - 1),
            RequirementReorderDirection.Down => System.Math.Min(count - 1, current + 1),
            RequirementReorderDirection.Last => count - 1,
            _ => current,
        };
    }

    /// <summary>
    /// Returns -1 when the item is not among its parent's folders.
    /// </summary>
    public static int GetPosition(Project project, ReqFolder item)
    {
        return FolderSiblings(project, item.ParentFolder).FindIndex(candidate => candidate.ID == item.ID);
    }

    public static int GetPosition(Project project, ReqDocument item)
    {
        return DocumentSiblings(project, item.Folder).FindIndex(candidate => candidate.ID == item.ID);
    }

    public static int GetPosition(ReqChapter item)
    {
        return ChapterSiblings(item.Document, item.ParentChapter).FindIndex(candidate => candidate.ID == item.ID);
    }

    /// <summary>
    /// An empty parent means the root folders; siblings are sorted with OrderBy on the items
    /// themselves, so their default comparison decides the order.
    /// </summary>
    internal static List<ReqFolder> FolderSiblings(Project project, ReqFolder parent)
        => (DBObjectBase.IsNullOrEmpty(parent) ? project.RequirementsManager.GetRootFolders() : parent.ChildFolders)
            .OrderBy(item => item).ToList();

    internal static List<ReqDocument> DocumentSiblings(Project project, ReqFolder parent)
        => (DBObjectBase.IsNullOrEmpty(parent) ? project.RequirementsManager.GetRootDocuments()
            : parent.ChildDocuments)
            .OrderBy(item => item).ToList();

    /// <summary>
    /// With an empty parent chapter the document's top-level chapters are used; a null document
    /// then yields an empty collection, so renumbering does nothing.
    /// </summary>
    internal static List<ReqChapter> ChapterSiblings(ReqDocument document, ReqChapter parent)
    {
        var collection = DBObjectBase.IsNullOrEmpty(parent)
            ? document?.Chapters ?? new ReqChapterCollection()
            : parent.ChildChapters;
        return collection.OrderBy(item => item).ToList();
    }

    /// <summary>
    /// Renumbers a parent's folders from their current sorted order, closing gaps left by moves or
    /// deletes.
    /// </summary>
    internal static void NormalizeFolders(Project project, ReqFolder parent) => StoreOrderPositions(FolderSiblings(project, parent));

    /// <summary>
    /// Document and chapter renumbering also recalculate heading numbers through the extended
    /// store.
    /// </summary>
    internal static void NormalizeDocuments(Project project, ReqFolder parent) => StoreExtendedOrderPositions(DocumentSiblings(project, parent));

    internal static void NormalizeChapters(ReqDocument document, ReqChapter parent) => StoreExtendedOrderPositions(ChapterSiblings(document, parent));

    /// <summary>
    /// Writes list indices as positions and stores synchronously only the changed items.
    /// </summary>
    private static void StoreOrderPositions(IEnumerable<VelbeLio.IOrderPosition> items)
    {
        var list = items.ToList();
        for (var index = 0; index < list.Count; index++)
        {
            if (list[index].OrderPosition != index)
            {
                list[index].OrderPosition = index;
                list[index].StoreOrderPosition(new VelbeLio.OrderPositionStoreInformation
                {
                    AsynchronousMode = VelbeLio.AsynchronousMode.Synchronously,
                });
            }
        }
    }

    /// <summary>
    /// Heading numbers are recalculated from the first item's parent once or, when there is none,
    /// on each item.
    /// </summary>
    private static void StoreExtendedOrderPositions(IEnumerable<SybeNix.Runtime.Code.BusinessLogic.OrderPositions.IOrderPositionExtended> items)
    {
        var list = items.ToList();
        StoreOrderPositions(list.Cast<VelbeLio.IOrderPosition>());
        var parent = list.FirstOrDefault()?.ParentOrderPositionItem;
        if (parent is not null)
        {
            parent.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously, null);
            return;
        }
        foreach (var item in list)
        {
            item.RecalculateHeadingNumbers(VelbeLio.AsynchronousMode.Synchronously, null);
        }
    }

    /// <summary>
    /// Returns false when the item is missing, the list has one entry or fewer, or the clamped
    /// target equals the current index. Example: [A,B,C,D] with D and First gives index 3 and
    /// target 0; removing then inserting yields [D,A,B,C].
    /// </summary>
    internal static bool TryReorder<T>(
        IEnumerable<T> items,
        T item,
        RequirementReorderDirection direction,
        out List<T> reordered)
        where T : DBObjectBase
    {
        reordered = items.ToList();
        var index = reordered.FindIndex(candidate => candidate.ID == item.ID);
        if (index < 0 || reordered.Count <= 1)
        {
            return false;
        }

        var targetPosition = GetTargetPosition(index, reordered.Count, direction);
        if (targetPosition == index)
        {
            return false;
        }

        reordered.RemoveAt(index);
        reordered.Insert(targetPosition, item);

        return true;
    }

    /// <summary>
    /// Each overload supplies its type's CanUpdate check and description accessors, so UpdateCore
    /// stays generic.
    /// </summary>
    public RequirementStructureResult<ReqFolder> Update(Project project, User user, ReqFolder item, string title, string descriptionHtml, string? expectedEditFingerprint = null)
    {
        return UpdateCore(project, item, title, descriptionHtml, expectedEditFingerprint, current => CanUpdate(project, user, current), current => current.DescriptionRaw, (current, description) => current.DescriptionRaw = description);
    }

    public RequirementStructureResult<ReqDocument> Update(Project project, User user, ReqDocument item, string title, string descriptionHtml, string? expectedEditFingerprint = null)
    {
        return UpdateCore(project, item, title, descriptionHtml, expectedEditFingerprint, current => CanUpdate(project, user, current), current => current.DescriptionRaw, (current, description) => current.DescriptionRaw = description);
    }

    public RequirementStructureResult<ReqChapter> Update(Project project, User user, ReqChapter item, string title, string descriptionHtml, string? expectedEditFingerprint = null)
    {
        return UpdateCore(project, item, title, descriptionHtml, expectedEditFingerprint, current => CanUpdate(project, user, current), current => current.DescriptionRaw, (current, description) => current.DescriptionRaw = description);
    }

    /// <summary>
    /// Checks run in order: requirements enabled, item present, input valid, permission granted,
    /// then the optional fingerprint comparison before any write.
    /// </summary>
    private static RequirementStructureResult<T> UpdateCore<T>(
        Project project,
        T item,
        string title,
        string descriptionHtml,
        string? expectedEditFingerprint,
        System.Func<T, bool> canUpdate,
        System.Func<T, string> getDescription,
        System.Action<T, string> setDescription)
        where T : DBObjectBase, SybeNix.Runtime.Code.BusinessLogic.ITitle
    {
        if (project.Settings.RequirementsEnabled is false)
        {
            return RequirementStructureResult<T>.Failure(RequirementStructureCode.RequirementsDisabled);
        }

        if (DBObjectBase.IsNullOrEmpty(item))
        {
            return RequirementStructureResult<T>.Failure(RequirementStructureCode.TargetNotFound);
        }

        var validation = ValidateAndNormalize(
            title,
            descriptionHtml,
            out var normalizedTitle,
            out var normalizedDescription);
        if (validation is not RequirementStructureCode.Succeeded)
        {
            return RequirementStructureResult<T>.Failure(validation);
        }

        if (canUpdate(item) is false)
        {
            return RequirementStructureResult<T>.Failure(RequirementStructureCode.Denied);
        }

        // A lock is taken only when a fingerprint is supplied; the using declaration releases it
        // at method end, after the comparison and the store.
        using var stateGuard = expectedEditFingerprint is null
            ? null
            : project.LockManager.LockForStatelessOperation(item);
        // A mismatched fingerprint throws DBConcurrencyException instead of returning a result
        // code, so callers must catch it.
        if (expectedEditFingerprint is not null
            && ReadBasicsEditFingerprint(item) != expectedEditFingerprint)
        {
            throw new System.Data.DBConcurrencyException(
                "The edited requirement has changed since it was opened.");
        }

        // Image URLs are mapped to placeholders before comparing, so the comparison uses the same
        // form that would be stored.
        normalizedDescription = FastWebApiHostInlineImageUrlConverter.MapImageUrlsToPlaceHolder(item, normalizedDescription);
        // Ordinal comparison with null stored values read as empty; when neither title nor
        // description differs, nothing is stored and the result reports changed false.
        var changed = string.Equals(item.Title ?? string.Empty, normalizedTitle, System.StringComparison.Ordinal) is false
                      || string.Equals(getDescription(item) ?? string.Empty, normalizedDescription, System.StringComparison.Ordinal) is false;

        if (changed)
        {
            item.Title = normalizedTitle;
            setDescription(item, normalizedDescription);
            // Store options carry the expected fingerprint only when one was supplied.
            item.Store(expectedEditFingerprint is null
                ? null : new SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectStoreOptions {
                ExpectedEditFingerprint = expectedEditFingerprint });
        }

        return RequirementStructureResult<T>.Success(item, changed);
    }



    /// <summary>
    /// Picks BasicsEditFingerprint by the runtime type of a folder, document or chapter and throws
    /// ArgumentException for any other object. The same line begins
    /// ReadReviewSettingsEditFingerprint, which hashes the chapter's review settings.
    /// </summary>
    public static string ReadBasicsEditFingerprint(DBObjectBase item) => item switch {
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqFolder folder => folder.BasicsEditFingerprint,
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqDocument document => document.BasicsEditFingerprint,
        SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter => chapter.BasicsEditFingerprint,
        _ => throw new System.ArgumentException("The object is not a requirement.", nameof(item)) }; public static string ReadReviewSettingsEditFingerprint(SybeNix.Runtime.Code.BusinessLogic.Requirements.Models.ReqChapter chapter) {
        // The chapter's unique ID and three review values, read through IReviewable, are
        // serialized to JSON in fixed property order and hashed with SHA-256; the 32-byte hash
        // becomes a 64-character upper-case hex string that changes whenever any of these values
        // changes.
        SybeNix.Runtime.Code.BusinessLogic.Reviews.IReviewable reviewable = chapter;
        return System.Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(
            System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(new { chapter.UniqueID, reviewable.ReviewUserGroupID, reviewable.ReviewMostRecentComment, reviewable.ReviewState })));
}
}
}
