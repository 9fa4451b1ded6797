/*
 * Imports a Word file into a project's requirements, turning each selected heading into a
 * requirements chapter under a chosen or newly created document. Import keeps the settings and the
 * loaded document in fields that doImport and the per-item methods read, and clears them in its
 * finally block. importItem walks the parsed heading tree depth first, and doImportItem exports
 * each heading's range to cleaned HTML, then creates, reuses or skips a chapter matched by origin
 * unique. Finally the source file is attached to the document, and counts are collected in a
 * WordImportResult.
 */
using ZetaShortPaths;
using ZetaHtmlEditLibrary;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.CoreExtracting;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordProcessing;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
{
    public sealed class RequirementsWordImportController
    {
        /// <summary>
        /// Outcome of one heading: the chapter that becomes the parent of the heading's children,
        /// and whether importItem stores it; ShouldStore is false only when an existing chapter is
        /// skipped.
        /// </summary>
        private sealed record ImportItemResult(ReqChapter? Chapter, bool ShouldStore);

        private Project _project;
        private User _user;
        private Cancelable _cancelable;
        /// <summary>
        /// Invoked with each newly created document, chapter and attachment.
        /// </summary>
        private Action<DBObjectBase>? _createdItem;
        /// <summary>
        /// Holds images exported from the Word HTML; set in Import, deleted in its finally block
        /// and required by doImportItem.
        /// </summary>
        private string? _temporaryImagesFolder = null;
        private WordImportInformation? _information;
        private RichEditWordDocument? _wordDocument;

        public RequirementsWordImportController(Project project, User user, Cancelable cancelable, Action<DBObjectBase>? createdItem = null)
        {
            _project = project;
            _user = user;
            _cancelable = cancelable;
            _createdItem = createdItem;
        }

        /// <summary>
        /// The finally block deletes the image folder, clears _information and disposes the
        /// document even when doImport throws, so those fields are only valid during this call.
        /// </summary>
        public WordImportResult Import(WordImportInformation information)
        {
            _information = information;

            WordImportResult result = new WordImportResult();

            _temporaryImagesFolder = ZspPathHelper.Combine(ZspPathHelper.GetTempDirectoryPath(), Guid.NewGuid().ToString());

            try
            {
                // The document is loaded from the FilePath that TemporaryFileCloner supplies;
                // information.WordDocumentFilePath itself is still used later for titles and the
                // attachment.
                using (TemporaryFileCloner temporaryFile = new TemporaryFileCloner(information.WordDocumentFilePath))
                {
                    _wordDocument = RichEditWordDocument.LoadFromFile(temporaryFile.FilePath);

                    doImport(information, result);

                    return result;
                }
            }
            finally
            {
                ZspSafeFileOperations.SafeDeleteDirectory(_temporaryImagesFolder);
                _information = null;
                _wordDocument?.Dispose();
                _wordDocument = null;
            }
        }

        private void doImport(WordImportInformation information, WordImportResult result)
        {
            if (_wordDocument == null)
            {
                throw new InvalidOperationException("Word document is not loaded.");
            }

            CoreParsingResult importParsingResult = CoreWordParser.Parse(_wordDocument.Document, _cancelable);

            ReqFolder folder = _project.RequirementsManager.GetFolderByID(information.ReqFolderID);
            ReqChapter? parentChapter = _project.RequirementsManager.GetChapterByID(information.ReqChapterID);
            // A parent chapter found by ReqChapterID decides the document, and ReqDocumentID is
            // read only when no such chapter exists.
            ReqDocument document = parentChapter == null ? _project.RequirementsManager.GetDocumentByID(information.ReqDocumentID) : parentChapter.Document;

            // With no document, one is created in the chosen folder and stored at once; its title
            // comes from the Word title property or, if that is blank, from the file name, e.g.
            // "Spec.docx" gives "Spec".
            if (document == null)
            {
                document = _project.RequirementsManager.CreateNewReqDocument();

                _createdItem?.Invoke(document);

                document.Folder = folder;
                ((ITitle)document).Title = string.IsNullOrWhiteSpace(this.GetDocumentTitle()) ? ZspPathHelper.GetNameWithoutExtension(this._information?.WordDocumentFilePath) : this.GetDocumentTitle();
                document.Store();
            }

            result.ReqDocumentID = document.ID;

            // A file without headings becomes a single level-0 item spanning the whole document;
            // its unique is a new GUID on each run, so tryGetExistingChapter finds no chapter from
            // an earlier import of the same file.
            if (!importParsingResult.HeadingItemsTree.Any())
            {
                CoreParsingResultItem singleItem = new CoreParsingResultItem
                {
                    ContentRange = this._wordDocument.Document.Range,
                    Level = 0,
                    Name = this.GetDocumentTitle() ?? String.Empty,
                    Unique = Guid.NewGuid().ToString("N"), // Generate a unique, since none was provided.
                    XEUnique = String.Empty
                };

                importItem(singleItem, parentChapter, document, result);
            }
            else
            {
                foreach (var item in importParsingResult.HeadingItemsTree)
                {
                    importItem(item, parentChapter, document, result);
                }
            }

            var file = (new FileInfo(information.WordDocumentFilePath));
            var attachment = _project.AttachmentManager.ImportFile(file, false, document, _user, (Attachment attachment) =>
            {
                _createdItem?.Invoke(attachment);
            });

            attachment.FilePath.LastWriteTime = DateTime.Now;
        }

        /// <summary>
        /// A heading that is not selected passes its own parentChapter down, so selected
        /// sub-headings attach to the nearest processed ancestor or to the original parent chapter.
        /// </summary>
        private void importItem(CoreParsingResultItem sourceItem, ReqChapter? parentChapter, ReqDocument parentDocument, WordImportResult result)
        {
            ReqChapter? chapter = parentChapter;

            if (wantProcessItem(sourceItem))
            {
                ImportItemResult outcome = doImportItem(parentDocument, sourceItem, result);
                chapter = outcome.Chapter;

                if (outcome.ShouldStore)
                {
                    // Only a chapter reporting IsEmpty gets a parent, document and order position
                    // here; an overwritten chapter keeps its place.
                    if (chapter.IsEmpty)
                    {
                        chapter.ParentChapter = parentChapter;
                        chapter.Document = parentDocument;
                        // A new chapter follows the chapters already there.
                        chapter.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(ReqChapter));
                    }

                    if (this._information?.InitialReviewState != null)
                    {
                        ((IReviewable)chapter).ReviewState = this._information.InitialReviewState.Value;
                    }

                    chapter.Store();
                }
            }

            // Children are visited even when this heading was skipped or not selected.
            foreach (CoreParsingResultItem childItem in sourceItem.ChildItems)
            {
                importItem(childItem, chapter, parentDocument, result);
            }
        }

        /// <summary>
        /// An empty ChapterHeadlineUniquesToImport imports every item; otherwise only items whose
        /// Unique is listed are processed, and a null Unique is excluded. With _information null,
        /// the comparison is false, so the first branch runs and returns false.
        /// </summary>
        private bool wantProcessItem(CoreParsingResultItem item)
        {
            if (!(this._information?.ChapterHeadlineUniquesToImport.Count <= 0))
            {
                if (item.Unique != null)
                {
                    return this._information?.ChapterHeadlineUniquesToImport.Contains(item.Unique) ?? false;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// SkipExisting returns a match unchanged, IgnoreExisting always creates a chapter, and
        /// OverwriteExisting reuses a match; without a match a new chapter is made. The title is
        /// prefix + heading name (the file name if the name is empty) + suffix + error marker, e.g.
        /// "REQ " + "Scope" + "" gives "REQ Scope".
        /// </summary>
        private ImportItemResult doImportItem(ReqDocument parentDocument, CoreParsingResultItem sourceItem, WordImportResult result)
        {
            if (_wordDocument == null)
            {
                throw new InvalidOperationException("Word document is not loaded.");
            }

            if (_temporaryImagesFolder == null)
            {
                throw new InvalidOperationException("Temporary images folder is not set.");
            }

            ReqChapter? chapter = tryGetExistingChapter(parentDocument, sourceItem);

            if (chapter != null)
            {
                if (_information?.ExistingChapterHandling == ExistingChapterHandling.SkipExisting)
                {
                    result.SkippedCount++;

                    return new ImportItemResult(chapter, false);
                }
            }

            string cleanHtml;
            String suffix = String.Empty;

            // In the importing code don't re-export styles and rely on what RichEdit already produces. 
            // The export is generally inline. When inline color/size/weight/decoration is replaced
            // with classes, any import logic that searches for those inline styles will fail.

            try
            {
                // Export the selected range to HTML 
                DevExpress.XtraRichEdit.API.Native.DocumentRange range = sourceItem.ContentRange;    
                cleanHtml = this._wordDocument.ExportRangeToHtml(range, this._temporaryImagesFolder);

                // Clean the HTML 
                cleanHtml = WordHtmlHelper.CleanMsWordHtml(cleanHtml, removeXmlContent: true); // Aggressive cleanup!
                cleanHtml = WordHtmlHelper.ProcessStyles(cleanHtml);
                cleanHtml = WordHtmlHelper.ProcessHyperlinks(cleanHtml);

                result.ImportSuccessCount++;
            }
            catch (WordExtractException ex)
            {
                // Only WordExtractException is caught: the chapter is still written, with a
                // description built from the ChapterImportErrorHtml resource and the exception,
                // and an error marker on its title. Other exceptions end the import.
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn("Skipping import error during word import.", ex);

                cleanHtml = SybeNixHtmlHelper.ExtractBody(String.Format(Resources.ChapterImportErrorHtml, ex.Message, ex));

                result.ImportErrorCount++;
                suffix = " [" + Resources.ImportError + "]";
            }

            if (chapter == null || _information.ExistingChapterHandling == ExistingChapterHandling.IgnoreExisting)
            {
                chapter = _project.RequirementsManager.CreateNewReqChapter();
                _createdItem?.Invoke(chapter);
            }
            else if (_information.ExistingChapterHandling == ExistingChapterHandling.OverwriteExisting)
            {
                result.ReplacedCount++;

                // After one replaced chapter is found in use, the chaining lookup is skipped for
                // later replacements.
                if (!result.AreReplacedChaptersInUse && isChapterInUse(chapter))
                {
                    result.AreReplacedChaptersInUse = true;
                }
            }
            else
            {
                throw new Exception("Unexpected state for importing.");
            }

            ((ITitle)chapter).Title = _information.ChapterNamePrefix + 
                (string.IsNullOrEmpty(sourceItem.Name)
                ? ZspPathHelper.GetNameWithoutExtension(_information.WordDocumentFilePath)
                : sourceItem.Name) + 
                _information.ChapterNameSuffix + suffix;

            chapter.Description = TextAndImageHelper.GetDocumentText(
                cleanHtml, 
                chapter.HtmlEditorInlineImagesFolderPath.FullName,
                true,
                ZetaHtmlEditControl.Code.Html.ImageExpandMode.FitWidthIfLargerThanDocument
            );

            // tryGetExistingChapter matches on OriginUnique, so a later import of the same heading
            // finds this chapter again.
            chapter.OriginUnique = sourceItem.Unique;

            return new ImportItemResult(chapter, true);
        }

        /// <summary>
        /// A chapter counts as in use when the chaining manager returns any test-case item chained
        /// to it; the new TestCase only supplies the table name.
        /// </summary>
        private bool isChapterInUse(IChainElement chapter)
        {
            ChainingManager manager = new ChainingManager(_project);
            IChainElement[] result = manager.GetChainedItems(chapter.ChainUniqueIDs, ((IChainElement)new TestCase()).ChainItemTableName, true, true);

            return result.Length > 0;
        }

        /// <summary>
        /// If several chapters share the origin unique, the first one returned is used.
        /// </summary>
        private ReqChapter? tryGetExistingChapter(ReqDocument document, CoreParsingResultItem sourceItem)
        {
            ReqChapterCollection chapters = _project.RequirementsManager.GetChaptersByParentDocumentAndOriginUnique(document.ID, sourceItem.Unique);

            if (chapters.Count > 0)
            {
                return chapters[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Never returns null: a missing title or a failure while reading it, which is logged,
        /// gives an empty string.
        /// </summary>
        private string? GetDocumentTitle()
        {
            try
            {
                return _wordDocument?.Document?.DocumentProperties?.Title ?? string.Empty;
            }
            catch (Exception ex)
            {
                Ralvenor.VoyagerLibrary.Core.Logging.LogCentral.Current.LogWarn("Could not read the Word document title during requirements import.", ex);
                return string.Empty;
            }
        }
    }
}//end of namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting
