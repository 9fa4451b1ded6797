/*
 * Checks access to, and produces, a requirements export in Word-family and related formats for a
 * whole document or a single chapter. Resolve checks that requirements are enabled, the id, the
 * kind and the user's rights, then walks every chapter to be exported and fails if any is not
 * visible. It returns a target carrying a SHA-256 fingerprint of ids and modification times.
 * Generate normalizes the format, runs Resolve again, exports through
 * RequirementsWordExportController into a uniquely named temp file, reads the bytes back and
 * packages them with a file name, content type and hash. Expected failures come back as a code
 * with a null Target or Artifact.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Microsoft.Extensions.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Path;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements
{
    public sealed record RequirementWordExportAccess(
        RequirementWordExportCode Code,
        RequirementWordExportTarget Target);

    public sealed record RequirementWordExportGeneration(
        RequirementWordExportCode Code,
        RequirementWordExportArtifact Artifact);

    public sealed class RequirementWordExportService
    {
        /// <summary>
        /// Kind values that Resolve accepts after trimming and lower-casing; one of them is stored
        /// in the target, where Generate and CreateDownloadFileName compare it.
        /// </summary>
        public const string DocumentKind = "document";
        public const string ChapterKind = "chapter";

        /// <summary>
        /// Formats TryNormalizeFormat accepts, matched case-insensitively; the normalized value
        /// also becomes the temp file and download extension.
        /// </summary>
        private static readonly HashSet<string> SupportedFormats = new(StringComparer.OrdinalIgnoreCase)
        {
            "doc", "docx", "docm", "dot", "dotx", "dotm", "rtf", "odt",
            "html", "htm", "mht", "txt", "pdf"
        };

        private readonly ILogger<RequirementWordExportService> _logger;

        public RequirementWordExportService(ILogger<RequirementWordExportService> logger) => _logger = logger;

        /// <summary>
        /// Cheap checks run before any lookup, so disabled requirements or an id of 0 or less fail
        /// without touching the manager; a kind such as " Chapter " matches ChapterKind.
        /// </summary>
        public RequirementWordExportAccess Resolve(Runtime.Code.BusinessLogic.Projects.Project project, User user, string kind, int id)
        {
            if (!project.Settings.RequirementsEnabled)
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.RequirementsDisabled, null);
            }

            if (id <= 0)
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.NotFound, null);
            }

            // A null kind stays null through the null-conditional calls and falls to the NotFound
            // arm.
            var access = kind?.Trim().ToLowerInvariant() switch
            {
                DocumentKind => ResolveDocument(project, user, id),
                ChapterKind => ResolveChapter(project, user, id),
                _ => new RequirementWordExportAccess(RequirementWordExportCode.NotFound, null)
            };
            return access;
        }

        /// <summary>
        /// The format is checked before Resolve, so an unsupported format reports UnsupportedFormat
        /// even when the target would not be found.
        /// </summary>
        public RequirementWordExportGeneration Generate(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            string kind,
            int id,
            string format)
        {
            if (!TryNormalizeFormat(format, out var normalizedFormat))
            {
                return new RequirementWordExportGeneration(RequirementWordExportCode.UnsupportedFormat, null);
            }

            var access = Resolve(project, user, kind, id);
            // Any code from Resolve other than success comes with a null Target and is passed
            // through unchanged.
            if (access.Target is null)
            {
                return new RequirementWordExportGeneration(access.Code, null);
            }

            // Declared outside the try so the finally block can delete it; it stays null if
            // creating the path throws.
            string temporaryFilePath = null;
            try
            {
                temporaryFilePath = CreateTempFilePath(normalizedFormat);
                // The Cancelable's callback returns CancelMode.None for every input, so nothing
                // here asks the export to stop.
                var controller = new RequirementsWordExportController(project.Context.Host, project, new Cancelable(_ => CancelMode.None));
                // ChapterID stays 0 for a document export; for a chapter, Target.Id is the chapter
                // id and DocumentId is its owning document.
                var information = new WordExportInformation
                {
                    DocumentID = access.Target.DocumentId,
                    ChapterID = access.Target.Kind == ChapterKind ? access.Target.Id : 0,
                    WordDocumentFilePath = temporaryFilePath
                };

                // The check uses the path the controller reports; a missing or zero-length file
                // means GenerationFailed.
                var result = controller.Export(information);
                if (!result.ExportedToFilePath.Exists || result.ExportedToFilePath.Length <= 0)
                {
                    return new RequirementWordExportGeneration(RequirementWordExportCode.GenerationFailed, null);
                }

                var content = File.ReadAllBytes(result.ExportedToFilePath.FullName);
                // The bytes read are checked again, so an empty artifact is never returned.
                if (content.Length == 0)
                {
                    return new RequirementWordExportGeneration(RequirementWordExportCode.GenerationFailed, null);
                }

                var fileName = CreateDownloadFileName(access.Target, normalizedFormat);
                // The last field is the lowercase hex SHA-256 of the content, 64 characters long.
                var artifact = new RequirementWordExportArtifact(
                    access.Target,
                    normalizedFormat,
                    fileName,
                    ResolveContentType(fileName, normalizedFormat),
                    content,
                    Convert.ToHexString(SHA256.HashData(content)).ToLowerInvariant());
                return new RequirementWordExportGeneration(RequirementWordExportCode.Succeeded, artifact);
            }
            finally
            {
                // Runs on success, on failure codes and on exceptions; a failed delete is only
                // logged, so it never replaces the result or an exception already thrown.
                if (!string.IsNullOrWhiteSpace(temporaryFilePath))
                {
                    try
                    {
                        if (File.Exists(temporaryFilePath))
                        {
                            File.Delete(temporaryFilePath);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogWarning(ex, "Could not remove a temporary requirements Word-export file.");
                    }
                }
            }
        }

        /// <summary>
        /// Null or blank input becomes "docx". For example, " .PDF " becomes "pdf" and returns
        /// true, and "..." becomes "docx". "xlsx" returns false, but the out value still holds
        /// "xlsx".
        /// </summary>
        public static bool TryNormalizeFormat(string format, out string normalizedFormat)
        {
            normalizedFormat = (format ?? "docx").Trim().TrimStart('.').ToLowerInvariant();
            if (normalizedFormat.Length == 0)
            {
                normalizedFormat = "docx";
            }

            return SupportedFormats.Contains(normalizedFormat);
        }

        private static RequirementWordExportAccess ResolveDocument(Runtime.Code.BusinessLogic.Projects.Project project, User user, int id)
        {
            // NotFound is decided before any rights check; Forbidden needs either missing view
            // rights or missing import/export rights.
            var document = project.RequirementsManager.GetDocumentByID(id);
            if (document is null)
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.NotFound, null);
            }

            var view = new ReqDocumentTreeController(project, user);
            var actions = new ReqDocumentUserActionsController(project, user);
            if (!view.CanViewDocument(document) || !actions.CanImportExport(document))
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.Forbidden, null);
            }

            return CreateTarget(project, user, document, null);
        }

        private static RequirementWordExportAccess ResolveChapter(Runtime.Code.BusinessLogic.Projects.Project project, User user, int id)
        {
            // A chapter whose Document is null is treated as not found.
            var chapter = project.RequirementsManager.GetChapterByID(id);
            if (chapter?.Document is null)
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.NotFound, null);
            }

            var view = new ReqChapterTreeController(project, user);
            var actions = new ReqChapterUserActionsController(project, user);
            if (!view.CanViewChapter(chapter) || !actions.CanImportExport(chapter))
            {
                return new RequirementWordExportAccess(RequirementWordExportCode.Forbidden, null);
            }

            // The chapter's own document is passed, so the subtree walk checks chapters against
            // that document's id.
            return CreateTarget(project, user, chapter.Document, chapter);
        }

        private static RequirementWordExportAccess CreateTarget(
            Runtime.Code.BusinessLogic.Projects.Project project,
            User user,
            ReqDocument document,
            ReqChapter chapter)
        {
            // A document export walks every chapter in document.Chapters; a chapter export walks
            // only that chapter and its descendants.
            var roots = chapter is null ? document.Chapters : new ReqChapterCollection { chapter };
            var visibility = new ReqChapterTreeController(project, user);
            var exportedChapters = new List<ReqChapter>();
            var seen = new HashSet<int>();
            foreach (var root in roots)
            {
                // One bad chapter anywhere fails the whole export as RestrictedSubtree, and no
                // partial target is returned.
                if (!CollectVisibleSubtree(root, document.ID, visibility, exportedChapters, seen))
                {
                    return new RequirementWordExportAccess(RequirementWordExportCode.RestrictedSubtree, null);
                }
            }

            // The title object is the chapter for a chapter export, otherwise the document; the
            // visual path falls back to the title text when FullVisualPath is missing or blank.
            DBObjectBase title = chapter is null ? document : chapter;
            var titleText = ((Runtime.Code.BusinessLogic.ITitle)title).TitleIntelligent;
            var visualProvider = title as IVisualPathProvider;
            var visualPath = visualProvider is not null && !string.IsNullOrWhiteSpace(visualProvider.FullVisualPath)
                ? visualProvider.FullVisualPath
                : titleText;
            // The fingerprint covers only the chapters collected, in walk order, and the target
            // records their count.
            var fingerprint = CreateFingerprint(document, exportedChapters);
            return new RequirementWordExportAccess(
                RequirementWordExportCode.Succeeded,
                new RequirementWordExportTarget(
                    chapter is null ? DocumentKind : ChapterKind,
                    title.ID,
                    document.ID,
                    titleText ?? string.Empty,
                    visualPath ?? string.Empty,
                    exportedChapters.Count,
                    fingerprint));
        }

        /// <summary>
        /// Walks depth-first, adding each chapter before its children, so root 5 with children 6
        /// and 7 yields 5, 6 and 6's subtree, then 7. It fails on an id of 0 or less, a chapter of
        /// another document, an id already seen (a repeat or cycle), or a chapter the user cannot
        /// view. The seen set is updated before the visibility check.
        /// </summary>
        private static bool CollectVisibleSubtree(
            ReqChapter chapter,
            int documentId,
            ReqChapterTreeController visibility,
            ICollection<ReqChapter> result,
            ISet<int> seen)
        {
            if (chapter.ID <= 0 || chapter.DocumentID != documentId || !seen.Add(chapter.ID) || !visibility.CanViewChapter(chapter))
            {
                return false;
            }

            result.Add(chapter);
            foreach (var child in chapter.ChildChapters)
            {
                if (!CollectVisibleSubtree(child, documentId, visibility, result, seen))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The document adds a line "id:ticks", and each chapter adds
        /// "id:documentId:parentId:ticks", with 0 for a chapter without a parent. For example,
        /// chapter 12 of document 3 under chapter 9 adds "12:3:9:&lt;ticks&gt;". Changing any
        /// modification time, any parent or the set of chapters changes the hash.
        /// </summary>
        private static string CreateFingerprint(ReqDocument document, IEnumerable<ReqChapter> chapters)
        {
            var builder = new StringBuilder();
            builder.Append(document.ID).Append(':').Append(document.DateModified.Ticks).AppendLine();
            foreach (var chapter in chapters)
            {
                builder.Append(chapter.ID).Append(':')
                    .Append(chapter.DocumentID).Append(':')
                    .Append(chapter.ParentChapter?.ID ?? 0).Append(':')
                    .Append(chapter.DateModified.Ticks).AppendLine();
            }

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(builder.ToString()))).ToLowerInvariant();
        }

        /// <summary>
        /// All exports share one subfolder of the system temp path, created if missing. The "N"
        /// GUID format gives 32 hex digits without hyphens, so parallel exports get distinct names.
        /// </summary>
        private static string CreateTempFilePath(string format)
        {
            var directory = Path.Combine(Path.GetTempPath(), "SybeNixWebRequirementWordExports");
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, $"{Guid.NewGuid():N}.{format}");
        }

        /// <summary>
        /// The kind word is a localized resource, lower-cased in the current UI culture. A blank
        /// title becomes "download", so a chapter titled "Spec" exported as pdf gives "Spec -
        /// &lt;chapter word&gt;.pdf".
        /// </summary>
        private static string CreateDownloadFileName(RequirementWordExportTarget target, string format)
        {
            var kind = target.Kind == DocumentKind
                ? WebUiRes.UiRequirements_E1BB1EEC.ToLower(CultureInfo.CurrentUICulture)
                : WebUiRes.UiRequirementChapter_78341250.ToLower(CultureInfo.CurrentUICulture);
            var title = string.IsNullOrWhiteSpace(target.Title) ? "download" : target.Title.Trim();
            return MakeSafeFileName($"{title} - {kind}.{format}");
        }

        /// <summary>
        /// Characters that are invalid in file names or are control characters become '-'. Runs of
        /// dashes are collapsed and spaces, dashes and dots are trimmed from both ends. For
        /// example, "Q1 / Q2" becomes "Q1 - Q2". If nothing is left, the result is "download." plus
        /// the original extension.
        /// </summary>
        private static string MakeSafeFileName(string fileName)
        {
            var invalidCharacters = Path.GetInvalidFileNameChars().ToHashSet();
            var builder = new StringBuilder(fileName.Trim());
            for (var index = 0; index < builder.Length; index++)
            {
                if (invalidCharacters.Contains(builder[index]) || char.IsControl(builder[index]))
                {
                    builder[index] = '-';
                }
            }

            var safeFileName = builder.ToString();
            // A single Replace pass can leave doubles, such as "----" becoming "--", so it repeats
            // until none remain.
            while (safeFileName.Contains("--", StringComparison.Ordinal))
            {
                safeFileName = safeFileName.Replace("--", "-", StringComparison.Ordinal);
            }

            safeFileName = safeFileName.Trim(' ', '-', '.');
            return string.IsNullOrWhiteSpace(safeFileName)
                ? "download." + Path.GetExtension(fileName).TrimStart('.')
                : safeFileName;
        }

        /// <summary>
        /// docx gets its Open XML type directly; every other format is looked up by the file name's
        /// extension.
        /// </summary>
        private static string ResolveContentType(string fileName, string format)
        {
            if (string.Equals(format, "docx", StringComparison.OrdinalIgnoreCase))
            {
                return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
            }

            return MimeMapping.MimeUtility.GetMimeMapping(fileName);
        }
    }
}
