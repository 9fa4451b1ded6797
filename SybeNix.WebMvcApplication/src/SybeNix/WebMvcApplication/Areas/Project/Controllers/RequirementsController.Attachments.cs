/*
 * Serves the attachment and attribute-edit endpoints of the requirements controller for
 * requirement folders, documents and chapters. The attachment routes follow the same steps:
 * resolve the current project, stop if requirements are disabled, resolve the user, then either
 * resolve the owning item through view/edit permission checks or hand off to
 * RequirementAttachmentMutationService. Downloads keep the selected attachments whose files exist
 * and pack them into an in-memory zip with sanitized, de-duplicated entry names. Attribute edits
 * use an optimistic-concurrency token, a digest of the item's attributes protected with a data
 * protector bound to the project and item. GuardRequirementAttributeEdit checks that token under a
 * lock and a transaction before it runs the supplied write, and then returns a new token.
 */
using System.IO.Compression;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Code.Http;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attachment;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Controllers;

public sealed partial class RequirementsController : ProjectMvcBaseController
{
    /// <summary>
    /// Missing files are dropped without error: the selector yields null when FilePath is null or
    /// does not exist, Where removes those, and Cast narrows the nullable element type.
    /// </summary>
    private static List<RequirementAttachmentDownloadItem> CreateDownloadableAttachmentItems(IEnumerable<Attachment> attachments) =>
        attachments
            .Select(x =>
            {
                var filePath = x.FilePath;
                if (filePath is null || !filePath.Exists)
                {
                    return null;
                }

                return new RequirementAttachmentDownloadItem(x, filePath);
            })
            .Where(x => x is not null)
            .Cast<RequirementAttachmentDownloadItem>()
            .ToList();

    /// <summary>
    /// The third ZipArchive argument leaves zipStream open, so disposing the archive at the end of
    /// the using block writes the zip's central directory and the stream can still be returned.
    /// </summary>
    private static async Task<MemoryStream> CreateZipStream(List<RequirementAttachmentDownloadItem> attachments)
    {
        // Case-insensitive, so "Plan.pdf" and "plan.pdf" in one download still get distinct entry
        // names.
        var usedEntryNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var zipStream = new MemoryStream();

        using (var archive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
        {
            foreach (var attachment in attachments)
            {
                // The display name takes precedence, and the stored FileName is used only when it
                // is null.
                var entryName = CreateUniqueAttachmentZipEntryName(
                    attachment.Attachment.UserReadableName
                    ?? attachment.Attachment.FileName,
                    attachment.Attachment.ID,
                    usedEntryNames);

                var entry = archive.CreateEntry(entryName, CompressionLevel.Fastest);
                // In Create mode a ZipArchive allows only one open entry at a time, so each entry
                // stream is disposed inside its iteration before the next CreateEntry.
                await using var entryStream = entry.Open();
                await using var fileStream = attachment.FilePath.OpenRead();
                await fileStream.CopyToAsync(entryStream);
            }
        }

        // Rewinds the stream after the archive has finished writing, so the response is read from
        // the first byte.
        zipStream.Position = 0;
        return zipStream;
    }

    private static string CreateUniqueAttachmentZipEntryName(
        string rawFileName,
        int attachmentId,
        HashSet<string> usedEntryNames)
    {
        // Path.GetFileName drops any directory part of the stored name before sanitizing.
        var safeFileName = MakeSafeFileName(
            Path.GetFileName(rawFileName ?? string.Empty));

        if (string.IsNullOrWhiteSpace(safeFileName))
        {
            safeFileName = $"anhang-{attachmentId}";
        }

        var extension = Path.GetExtension(safeFileName);
        // The extension includes its dot, and only the last one counts: "a.b.txt" gives extension
        // ".txt" and base "a.b".
        var baseName = string.IsNullOrWhiteSpace(extension)
            ? safeFileName
            : safeFileName[..^extension.Length];

        if (string.IsNullOrWhiteSpace(baseName))
        {
            baseName = $"anhang-{attachmentId}";
        }

        var entryName = safeFileName;
        var counter = 2;

        // Add returns false for a name already taken. The counter starts at 2, so three files
        // named "report.pdf" become "report.pdf", "report (2).pdf" and "report (3).pdf". Generated
        // names are also added to the set, so they cannot be reused.
        while (!usedEntryNames.Add(entryName))
        {
            entryName = $"{baseName} ({counter}){extension}";
            counter++;
        }

        return entryName;
    }

    internal static string MakeLocalizedDownloadFileName(
        string? title,
        string localizedSuffix,
        string extension)
    {
        // A missing or blank title falls back to "download". Leading dots are trimmed from the
        // extension, so ".zip" and "zip" give the same result. For example, title "Spec A", suffix
        // "anhänge" and extension "zip" give "Spec A - anhänge.zip".
        var baseName = string.IsNullOrWhiteSpace(title)
            ? "download"
            : title.Trim();

        var safeExtension = extension.TrimStart('.');

        return MakeSafeFileName(
            $"{baseName} - {localizedSuffix}.{safeExtension}");
    }

    /// <summary>
    /// Replaces platform-invalid file-name characters and control characters with '-', collapses
    /// runs of dashes, and trims spaces, dashes and dots from both ends. Blank input or a blank
    /// result becomes "download".
    /// </summary>
    private static string MakeSafeFileName(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return "download";
        }

        var invalid = new HashSet<char>(Path.GetInvalidFileNameChars());
        var sb = new StringBuilder(fileName.Trim());

        for (var i = 0; i < sb.Length; i++)
        {
            if (invalid.Contains(sb[i]) || char.IsControl(sb[i]))
            {
                sb[i] = '-';
            }
        }

        var result = sb.ToString();

        // A single Replace pass is not enough because "----" becomes "--", so the loop repeats
        // until no double dash is left. For example, " x//y. " becomes "x--y.", then "x-y.", then
        // "x-y" after trimming.
        while (result.Contains("--", StringComparison.Ordinal))
        {
            result = result.Replace("--", "-", StringComparison.Ordinal);
        }

        result = result.Trim(' ', '-', '.');

        if (string.IsNullOrWhiteSpace(result))
        {
            return "download";
        }

        return result;
    }

    /// <summary>
    /// Loads the attachment's owner by ObjectID and ObjectType. It returns the owner only when it
    /// is a folder, document or chapter that passes the matching permission check, and returns null
    /// for any other type or failed check.
    /// </summary>
    private static IAttachmentAware? GetRequirementAttachmentAware(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        Attachment attachment,
        bool requireWrite)
    {
        var owner = project.LoadDynamicDBObject(
            attachment.ObjectID,
            attachment.ObjectType,
            false);
        return owner switch
        {
            (ReqFolder folder) when CanUseFolderAttachment(project, user, folder, requireWrite) => folder,
            (ReqDocument document) when CanUseDocumentAttachment(project, user, document, requireWrite) => document,
            (ReqChapter chapter) when CanUseChapterAttachment(project, user, chapter, requireWrite) => chapter,
            _ => null,
        };
    }

    private static IAttachmentAware? GetRequirementAttachmentAware(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        string itemKind,
        int id,
        bool requireWrite)
    {
        // The route id must be positive. Null is returned both for items that do not exist and for
        // items the user may not use, and for any itemKind other than folder, document or chapter
        // (matched case-insensitively).
        if (id <= 0)
        {
            return null;
        }

        if (string.Equals(itemKind, "folder", StringComparison.OrdinalIgnoreCase))
        {
            var folder = project.RequirementsManager.GetFolderByID(id);
            return folder is null || !CanUseFolderAttachment(project, user, folder, requireWrite)
                ? null
                : folder;
        }

        if (string.Equals(itemKind, "document", StringComparison.OrdinalIgnoreCase))
        {
            var document = project.RequirementsManager.GetDocumentByID(id);
            return document is null || !CanUseDocumentAttachment(project, user, document, requireWrite)
                ? null
                : document;
        }

        if (string.Equals(itemKind, "chapter", StringComparison.OrdinalIgnoreCase))
        {
            var chapter = project.RequirementsManager.GetChapterByID(id);
            return chapter is null || !CanUseChapterAttachment(project, user, chapter, requireWrite)
                ? null
                : chapter;
        }

        return null;
    }

    /// <summary>
    /// View permission is always required. Because of short-circuiting, the edit-permission
    /// controller is built and asked only when requireWrite is true. The document and chapter
    /// variants below follow the same rule.
    /// </summary>
    private static bool CanUseFolderAttachment(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        ReqFolder folder,
        bool requireWrite) =>
        new ReqFolderTreeController(project, user).CanViewFolder(folder)
        && (!requireWrite
            || new ReqFolderUserActionsController(project, user)
                .CanEditReqFolder(folder));

    private static bool CanUseDocumentAttachment(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        ReqDocument document,
        bool requireWrite) =>
        new ReqDocumentTreeController(project, user).CanViewDocument(document)
        && (!requireWrite
            || new ReqDocumentUserActionsController(project, user)
                .CanEditReqDocument(document));

    private static bool CanUseChapterAttachment(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        ReqChapter chapter,
        bool requireWrite) =>
        new ReqChapterTreeController(project, user).CanViewChapter(chapter)
        && (!requireWrite
            || new ReqChapterUserActionsController(project, user)
                .CanEditReqChapter(chapter));

    /// <summary>
    /// Maps a failed validation to a response. Disabled requirements give 404, the three listed
    /// input and lookup codes give a JSON error, and every other code gives a JSON forbidden
    /// result.
    /// </summary>
    private IActionResult RequirementAttachmentError(RequirementAttachmentValidation result) =>
        result.Code switch
        {
            RequirementAttachmentCode.RequirementsDisabled =>
                NotFound(WebUiRes.UiRequirementsAreNotActive_4605549B),
            RequirementAttachmentCode.AttachmentNotFound =>
                JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02),
            RequirementAttachmentCode.InvalidFile =>
                JsonError(result.Message),
            RequirementAttachmentCode.InvalidInput =>
                JsonError(WebUiRes.UiTheAttachmentDisplayNameIsRequired_Manual),
            _ => JsonForbidden(),
        };

    [HttpPost("{itemKind}/{id:int}/attachments/delete-selected")]
    [Produces("application/json")]
    public IActionResult DeleteSelectedAttachments(
        [FromRoute] string itemKind,
        [FromRoute] int id,
        [FromBody] AttachmentIdsRequest request) =>
        DoCallExceptionWrapped(() =>
        {
            if (this.GetCurrentProject() is not { } project)
            {
                return ProjectNotFound();
            }

            if (!project.Settings.RequirementsEnabled)
            {
                return NotFound(WebUiRes.UiRequirementsAreNotActive_4605549B);
            }

            if (project.UserManager.GetUserByID(this.GetCurrentUserId()) is not { } user)
            {
                return UserNotFound();
            }

            // A null body or null list counts as empty. Ids of zero or less are removed and
            // duplicates collapse, so [3, 0, 3, -1, 7] becomes [3, 7]. If nothing is left, the
            // service is not called.
            var attachmentIds = (request?.AttachmentIds ?? Array.Empty<int>())
                .Where(attachmentId => attachmentId > 0)
                .Distinct()
                .ToList();

            if (attachmentIds.Count <= 0)
            {
                return JsonError(WebUiRes.UiTheAttachmentWasNotFound_22585B02);
            }

            var result = RequirementAttachmentMutationService.DeleteMany(project, user, itemKind, id, attachmentIds);
            if (!result.IsSuccess)
            {
                return RequirementAttachmentError(result);
            }

            // On success the response returns the owner's current attachment list, which is empty
            // when the owner has no collection, so the page can redraw it.
            return Json(new
            {
                Success = true,
                Attachments = RequirementDetailViewModelHelper.CreateAttachmentModels(
                    result.Owner!.AttachmentAware.Attachments ?? new AttachmentCollection()),
            });
        });

    [HttpGet("{itemKind}/{id:int}/attachments/download-selected")]
    public async Task<IActionResult> DownloadSelectedAttachments(
        [FromRoute] string itemKind,
        [FromRoute] int id,
        [FromQuery] int[] attachmentIds) =>
        await DoCallExceptionWrapped(async () =>
        {
            if (this.GetCurrentProject() is not { } project)
            {
                return ProjectNotFound();
            }

            if (!project.Settings.RequirementsEnabled)
            {
                return NotFound(WebUiRes.UiRequirementsAreNotActive_4605549B);
            }
            if (project.UserManager.GetUserByID(this.GetCurrentUserId()) is not { } user)
            {
                return UserNotFound();
            }

            // Downloading needs only view permission (requireWrite is false), and a missing item
            // and a denied item both give 403.
            if (GetRequirementAttachmentAware(project, user, itemKind, id, false) is not { } owner)
            {
                return HttpForbiddenResult();
            }

            var selectedAttachmentIds = CreateSelectedAttachmentIdSet(attachmentIds);
            if (selectedAttachmentIds.Count <= 0)
            {
                return BadRequest(WebResources.NoData);
            }

            // Ids are matched only against this owner's own attachments, so selected ids that
            // belong to other items are ignored.
            var selectedAttachments = (owner.Attachments ?? new AttachmentCollection())
                .Where(x => selectedAttachmentIds.Contains(x.ID));

            var downloadableAttachments =
                CreateDownloadableAttachmentItems(selectedAttachments);

            // Returns 400 when none of the selected attachments has a file on disk.
            if (downloadableAttachments.Count <= 0)
            {
                return BadRequest(
                    WebUiRes.UiThisRequirementItemHasNoDownloadableAttachments_B27F7484);
            }

            // The title is used only when the owner implements ITitle. Otherwise the zip is named
            // from the "download" fallback, and the localized suffix is lowercased with the
            // current UI culture.
            var itemTitle = (owner as Runtime.Code.BusinessLogic.ITitle)?.TitleIntelligent;

            var fileName = MakeLocalizedDownloadFileName(
                itemTitle,
                WebUiRes.UiAttachments_2C7A4201
                    .ToLower(System.Globalization.CultureInfo.CurrentUICulture),
                "zip");

            var zipStream = await CreateZipStream(downloadableAttachments);

            return File(zipStream, "application/zip", fileName);
        });

    /// <summary>
    /// A null array gives an empty set. Non-positive ids are removed and duplicates collapse in the
    /// set.
    /// </summary>
    private static HashSet<int> CreateSelectedAttachmentIdSet(int[]? attachmentIds) =>
        (attachmentIds ?? Array.Empty<int>())
            .Where(x => x > 0)
            .ToHashSet();

    private IDataProtector RequirementAttributeProtector(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IAttributeAware item)
    {
        // The purpose chain includes the project and item UniqueIDs, so a token protected for one
        // item cannot be unprotected for another item or project; Unprotect throws a
        // CryptographicException instead.
        var provider = HttpContext.RequestServices.GetRequiredService<IDataProtectionProvider>();
        return provider.CreateProtector(
            "SybeNix.RequirementAttributesEdit.v1",
            project.UniqueID.ToString("D"),
            item.UniqueID.ToString("D"));
    }

    /// <summary>
    /// The digest that edit tokens carry. The guard below recomputes it and compares it with the
    /// digest stored inside a submitted token.
    /// </summary>
    private static string RequirementAttributeDigest(IAttributeAware item) =>
        RequirementAttributeService.Fingerprint(new TestLibraryAttributeTarget(
            "requirement",
            item,
            string.Empty,
            string.Empty,
            null));

    /// <summary>
    /// Gives the client its edit token, which is the current attribute digest protected for this
    /// project and item.
    /// </summary>
    private string GetRequirementAttributeFingerprint(
        Runtime.Code.BusinessLogic.Projects.Project project,
        IAttributeAware item) =>
        RequirementAttributeProtector(project, item)
            .Protect(RequirementAttributeDigest(item));

    private IActionResult GuardRequirementAttributeEdit(
        Runtime.Code.BusinessLogic.Projects.Project project,
        User user,
        DBObjectBase item,
        string? token,
        Func<IAttributeAware, (string ErrorMessage, object? ViewModel)> write)
    {
        // Blank tokens and tokens over 1024 characters are rejected before any lock, database or
        // cryptographic work.
        if (string.IsNullOrWhiteSpace(token) || token.Length > 1024)
        {
            return BadRequest();
        }

        using var requestScope = new ProjectRequestOperationScope(HttpContext, project, user.ID);
        try
        {
            // The lock and transaction are scoped to this try block. Commit is reached only on the
            // success path, after every check and the write have passed.
            using var itemLock = project.LockManager.LockForStatelessOperation(item);
            using var transaction = new TestLibraryEditTransaction(project);
            var requirements = project.RequirementsManager;
            // Reloads the item bypassing the cache, so the permission check and digest comparison
            // use stored state rather than the instance passed in.
            DBObjectBase? currentItem = item switch
            {
                ReqFolder folder => requirements.GetFolderByID(item.ID, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.DoNotUseCache),
                ReqDocument document => requirements.GetDocumentByID(item.ID, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.DoNotUseCache),
                ReqChapter chapter => requirements.GetChapterByID(item.ID, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.DoNotUseCache),
                _ => null,
            };
            // Returns 404 when the reloaded item is missing, is a different object (its UniqueID
            // differs), or cannot carry attributes.
            if (currentItem?.UniqueID != item.UniqueID || currentItem is not IAttributeAware owner)
            {
                return NotFound();
            }
            var canUpdate = currentItem switch
            {
                ReqFolder folder => RequirementStructureService.CanUpdate(project, user, folder),
                ReqDocument document => RequirementStructureService.CanUpdate(project, user, document),
                ReqChapter chapter => RequirementStructureService.CanUpdate(project, user, chapter),
                _ => false,
            };
            if (!canUpdate)
            {
                return HttpForbiddenResult();
            }

            var protector = RequirementAttributeProtector(project, owner);
            string expectedDigest;
            try
            {
                // A tampered token, or a token issued for another project or item, fails here and
                // gives 400. This is logged only at information level.
                expectedDigest = protector.Unprotect(token);
            }
            catch (CryptographicException exception)
            {
                Logger.LogInformation(exception, "Requirement attribute edit token could not be read.");
                return BadRequest();
            }

            var currentDigest = RequirementAttributeDigest(owner);
            // A mismatch means the attributes changed after the token was issued. The 409 response
            // carries a fresh token plus the modifier and UTC time of the most recently modified
            // effective attribute, both null when there are none, so the client can reload and
            // retry.
            if (!string.Equals(expectedDigest, currentDigest, StringComparison.Ordinal))
            {
                var latest = owner.CumulatedEffectiveAttributes.Cast<Runtime.Code.BusinessLogic.Attributes.Attribute>()
                    .OrderByDescending(attribute => attribute.DateModified).FirstOrDefault();
                return Conflict(new
                {
                    IsSuccess = false,
                    Message = WebEditLocalization.Conflict,
                    Conflict = new
                    {
                        Token = protector.Protect(currentDigest),
                        lastUser = latest?.UserModified?.NameIntelli,
                        when = latest?.DateModified.ToUniversalTime(),
                    },
                });
            }

            // The callback does the actual change. A non-empty error message returns a JSON error
            // without reaching Commit.
            var (errorMessage, viewModel) = write(owner);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return JsonError(errorMessage);
            }

            // The next token is computed from the owner's state after the write, before commit, so
            // the client can immediately make another edit.
            var token2 = protector.Protect(RequirementAttributeDigest(owner));
            transaction.Commit();
            // The detail page's script reads the stored attributes and the next token as Attributes and AttributesEditFingerprint.
            return Json(new { IsSuccess = true, Attributes = viewModel, AttributesEditFingerprint = token2 });
        }
        catch (LockException exception)
        {
            // A lock held by another operation gives HTTP 423 with a localized "locked" message
            // instead of an exception.
            Logger.LogInformation(exception, "Requirement attribute edit rejected because its item is locked.");
            return StatusCode(423, new { IsSuccess = false, Message = WebEditLocalization.Locked });
        }
    }
}
