/*
 * Gates attachment work on requirement folders, documents and chapters behind one owner check.
 * ResolveOwner turns an owner kind and id into the loaded object. It rejects disabled
 * requirements, inactive users, unknown or non-attachable owners, and users without view rights
 * (and, by default, edit rights). ValidateUpload and ValidateAttachment build on ResolveOwner, and
 * Upload, Update, Delete and DeleteMany change data only after those checks pass. Every method
 * returns one validation record carrying a result code, the resolved owner and, where relevant,
 * the attachment, rather than throwing.
 */
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;

/// <summary>Explicit ownership and authorisation boundary for Requirements attachments.</summary>
public sealed class RequirementAttachmentService
{
    /// <summary>
    /// Besides display names, this also caps uploaded file names in IsSafeFileName.
    /// </summary>
    public const int MaximumDisplayNameLength = 500;
    public const int MaximumRemarksLength = 10000;

    /// <summary>
    /// Checks run in a fixed order (project setting, user state, kind and id, object lookup,
    /// permissions), and the first failure decides the code. Because requireWrite defaults to true,
    /// a caller that only reads must pass false to skip the edit check.
    /// </summary>
    public RequirementAttachmentValidation ResolveOwner(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        bool requireWrite = true)
    {
        if (!project.Settings.RequirementsEnabled)
        {
            return Failed(RequirementAttachmentCode.RequirementsDisabled);
        }
        if (!user.IsActive)
        {
            return Failed(RequirementAttachmentCode.Denied);
        }
        string? kind = RequirementAttachmentOwnerKinds.Normalize(ownerKind);
        if (kind is null || ownerId <= 0)
        {
            return Failed(RequirementAttachmentCode.OwnerNotFound);
        }
        // Any kind other than the two literal folder and document strings falls through to the
        // chapter lookup.
        DBObjectBase? item = kind switch
        {
            "requirement-folder" => project.RequirementsManager.GetFolderByID(ownerId),
            "requirement-document" => project.RequirementsManager.GetDocumentByID(ownerId),
            _ => project.RequirementsManager.GetChapterByID(ownerId)
        };
        // A null lookup result also fails this pattern, so a missing object and one that cannot
        // hold attachments both end as OwnerNotFound.
        if (item is not IAttachmentAware attachmentAware)
        {
            return Failed(RequirementAttachmentCode.OwnerNotFound);
        }
        if (!CanUse(project, user, item, requireWrite))
        {
            return Failed(RequirementAttachmentCode.Denied);
        }
        string title = item is Runtime.Code.BusinessLogic.ITitle titled ? titled.TitleIntelligent ?? string.Empty : string.Empty;
        // The title falls back to empty. The path falls back to the title when the object exposes
        // no visual path, so such an owner shows its title in both places.
        string path = item is IVisualPathProvider path1 ? path1.FullVisualPath ?? string.Empty : title;
        return new RequirementAttachmentValidation(
            RequirementAttachmentCode.Succeeded,
            new RequirementAttachmentOwner(kind, item, attachmentAware, title, path),
            null,
            string.Empty);
    }

    /// <summary>
    /// Maps a loaded object back to a kind string that ResolveOwner accepts; any other type yields
    /// null.
    /// </summary>
    public static string? KindForObject(DBObjectBase item) => item switch
    {
        ReqFolder => "requirement-folder",
        ReqDocument => "requirement-document",
        ReqChapter => "requirement-chapter",
        _ => null
    };

    public RequirementAttachmentValidation ValidateUpload(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        string? fileName,
        ReadOnlyMemory<byte> content)
    {
        // Uses the default requireWrite, so uploading needs edit rights on the owner.
        var owner = ResolveOwner(project, user, ownerKind, ownerId);
        if (!owner.IsSuccess) return owner;
        // Empty content is rejected before the project validator sees it. The with-expression
        // keeps the resolved owner and replaces only the code.
        if (!IsSafeFileName(fileName) || content.Length <= 0)
        {
            return owner with { Code = RequirementAttachmentCode.InvalidInput };
        }
        // The validator takes an array, so the bytes are copied here; its message is passed
        // through in the record.
        if (!WebAttachmentUploadValidator.TryValidate(project, fileName!, content.ToArray(), out string message))
        {
            return owner with { Code = RequirementAttachmentCode.InvalidFile, Message = message };
        }
        return owner;
    }

    public RequirementAttachmentValidation ValidateAttachment(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        int attachmentId)
    {
        var owner = ResolveOwner(project, user, ownerKind, ownerId);
        if (!owner.IsSuccess) return owner;
        // The attachment is looked up by id across the whole project, so it still has to be
        // matched to the resolved owner.
        var attachment = project.AttachmentManager.GetAttachmentByID(attachmentId);
        if (attachment is null)
        {
            return owner with { Code = RequirementAttachmentCode.AttachmentNotFound };
        }
        // Loads the object the attachment actually hangs on and requires both the same ID and the
        // same Type string as the owner, which keeps apart two owner types that share a numeric
        // ID. A mismatch is Denied, not AttachmentNotFound, and the record still carries the
        // attachment.
        var host = project.LoadDynamicDBObject(attachment.ObjectID, attachment.ObjectType);
        if (host is not IAttachmentAware hostAware
            || host.ID != owner.Owner!.Object.ID
            || !string.Equals(hostAware.Type, owner.Owner.AttachmentAware!.Type, StringComparison.Ordinal))
        {
            return owner with
            {
                Code = RequirementAttachmentCode.Denied,
                Attachment = attachment
            };
        }
        return owner with { Attachment = attachment };
    }

    /// <summary>
    /// Reports any failure as null instead of a code. Because ResolveOwner runs with its default
    /// requireWrite, listing also needs edit rights.
    /// </summary>
    public RequirementAttachmentContext? CreateContext(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId)
    {
        var validation = ResolveOwner(project, user, ownerKind, ownerId);
        if (!validation.IsSuccess) return null;
        var owner = validation.Owner!;
        // Sorts by display name ignoring case in the current culture and breaks ties by ID, so
        // equal names keep a stable order. A null collection gives an empty array.
        var items = (owner.AttachmentAware!.Attachments ?? new AttachmentCollection())
            .OrderBy(item => item.UserReadableName, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.ID)
            .Select(ToContextItem)
            .ToArray();
        return new RequirementAttachmentContext(
            owner.Kind, owner.Object.ID, owner.Title, owner.Path, items);
    }

    public RequirementAttachmentValidation Upload(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        string fileName,
        ReadOnlyMemory<byte> content,
        string? displayName = null,
        string? remarks = null)
    {
        // File validation runs before metadata normalisation, so a bad file reports InvalidFile
        // even when the name or remarks are also too long.
        var validation = ValidateUpload(project, user, ownerKind, ownerId, fileName, content);
        if (!validation.IsSuccess) return validation;
        // allowMissingName lets an upload keep the imported file's own name when no display name
        // is given.
        if (!TryNormalizeMetadata(displayName, remarks, allowMissingName: true,
                out string? normalizedName, out string normalizedRemarks))
        {
            return validation with { Code = RequirementAttachmentCode.InvalidInput };
        }
        validation.Owner!.AttachmentAware!.StoreIfEmpty();
        var attachment = project.AttachmentManager.ImportFile(content.ToArray(), fileName, validation.Owner.AttachmentAware, user);
        // Metadata is rewritten only when a name or non-empty remarks were supplied. For example,
        // displayName "  " with remarks "note" keeps the imported UserReadableName and stores the
        // remarks "note".
        if (normalizedName is not null || normalizedRemarks.Length > 0)
        {
            WebAttachmentMetadataUpdater.Update(attachment, normalizedName ?? attachment.UserReadableName,
                normalizedRemarks);
        }
        return validation with { Attachment = attachment };
    }

    public RequirementAttachmentValidation Update(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        int attachmentId,
        string? displayName,
        string? remarks)
    {
        // Here allowMissingName is false, so a blank display name gives InvalidInput.
        var validation = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
        if (!validation.IsSuccess) return validation;
        if (!TryNormalizeMetadata(displayName, remarks, allowMissingName: false,
                out string? normalizedName, out string normalizedRemarks))
        {
            return validation with { Code = RequirementAttachmentCode.InvalidInput };
        }
        // Writes only when the trimmed name or remarks differ ordinally from the stored values.
        // Stored null remarks compare as empty, so sending empty remarks over null counts as no
        // change.
        if (!string.Equals(validation.Attachment!.UserReadableName, normalizedName, StringComparison.Ordinal)
            || !string.Equals(validation.Attachment.Remarks ?? string.Empty, normalizedRemarks, StringComparison.Ordinal))
        {
            WebAttachmentMetadataUpdater.Update(validation.Attachment, normalizedName!, normalizedRemarks);
        }
        return validation;
    }

    public RequirementAttachmentValidation Delete(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        int attachmentId)
    {
        var validation = ValidateAttachment(project, user, ownerKind, ownerId, attachmentId);
        if (!validation.IsSuccess) return validation;
        validation.Attachment!.Delete();
        return validation;
    }

    public RequirementAttachmentValidation DeleteMany(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        string? ownerKind,
        int ownerId,
        IEnumerable<int>? attachmentIds)
    {
        // Drops non-positive ids and duplicates first, so [3, 0, 3, 5] becomes [3, 5]. A null or
        // fully filtered list fails with AttachmentNotFound and no owner.
        int[] ids = attachmentIds?.Where(id => id > 0).Distinct().ToArray() ?? [];
        if (ids.Length == 0)
        {
            return Failed(RequirementAttachmentCode.AttachmentNotFound);
        }
        // Resolve the whole selection first so an unauthorised/missing entry can
        // never cause a partial deletion.
        var resolved = ids.Select(id => ValidateAttachment(project, user, ownerKind, ownerId, id)).ToArray();
        // Returns the first failing record in id order, and in that case nothing is deleted.
        var failure = resolved.FirstOrDefault(r => !r.IsSuccess);
        if (failure is not null) return failure;
        foreach (var item in resolved) item.Attachment!.Delete();
        // Only the first attachment's record is returned, even when several were deleted.
        return resolved[0];
    }

    /// <summary>
    /// View rights are checked first, and edit rights only when requireWrite is set. Because
    /// &amp;&amp; short-circuits, the edit controllers are not even created for read-only checks.
    /// Any type other than the three requirement kinds is refused.
    /// </summary>
    private static bool CanUse(
        Runtime.Code.BusinessLogic.Projects.Project project,
        Runtime.Code.BusinessLogic.UserManagement.User user,
        DBObjectBase item,
        bool requireWrite) => item switch
    {
        ReqFolder folder => new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqFolderTreeController(project, user).CanViewFolder(folder)
            && (!requireWrite
                || new Runtime.Code.BusinessLogic.Requirements.ActionControllers.ReqFolderUserActionsController(project, user)
                    .CanEditReqFolder(folder)),
        ReqDocument document => new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqDocumentTreeController(project, user).CanViewDocument(document)
            && (!requireWrite
                || new Runtime.Code.BusinessLogic.Requirements.ActionControllers.ReqDocumentUserActionsController(project, user)
                    .CanEditReqDocument(document)),
        ReqChapter chapter => new Runtime.Code.BusinessLogic.Requirements.TreeControllers.ReqChapterTreeController(project, user).CanViewChapter(chapter)
            && (!requireWrite
                || new Runtime.Code.BusinessLogic.Requirements.ActionControllers.ReqChapterUserActionsController(project, user)
                    .CanEditReqChapter(chapter)),
        _ => false
    };

    /// <summary>
    /// The display name falls back to the file name, then to empty.
    /// </summary>
    private static RequirementAttachmentContextItem ToContextItem(Attachment item) => new(
        item.ID,
        item.UserReadableName ?? item.FileName ?? string.Empty,
        item.FileName ?? string.Empty,
        item.Remarks ?? string.Empty,
        item.FileExists,
        item.FileSize,
        item.IsDynamicallyLinked);

    /// <summary>
    /// Failure records carry no owner or attachment and an empty message.
    /// </summary>
    private static RequirementAttachmentValidation Failed(RequirementAttachmentCode code) =>
        new(code, null, null, string.Empty);

    /// <summary>
    /// Accepts only a bare file name, because GetFileName must return the input unchanged.
    /// "a/b.txt" yields "b.txt" and therefore fails, as do names with control characters and names
    /// longer than 500 characters.
    /// </summary>
    private static bool IsSafeFileName(string? fileName) =>
        !string.IsNullOrWhiteSpace(fileName)
        && fileName.Length <= MaximumDisplayNameLength
        && string.Equals(System.IO.Path.GetFileName(fileName), fileName, StringComparison.Ordinal)
        && !fileName.Any(char.IsControl);

    /// <summary>
    /// Trims both values and treats a whitespace-only name as missing. Limits are checked after
    /// trimming, so surrounding spaces do not count. Both outputs are set even when the method
    /// returns false.
    /// </summary>
    private static bool TryNormalizeMetadata(
        string? displayName,
        string? remarks,
        bool allowMissingName,
        out string? normalizedName,
        out string normalizedRemarks)
    {
        normalizedName = string.IsNullOrWhiteSpace(displayName) ? null : displayName.Trim();
        normalizedRemarks = remarks?.Trim() ?? string.Empty;
        return (allowMissingName || normalizedName is not null)
            && (normalizedName?.Length ?? 0) <= MaximumDisplayNameLength
            && normalizedRemarks.Length <= MaximumRemarksLength;
    }
}
