/*
 * Exports a requirement document, or a single chapter subtree, to a Word-style file or PDF. Export
 * opens the configured template when that file exists, or else a blank document, and adds any
 * missing Heading 1 to Heading 9 styles. It then walks the chapters depth first, appending each
 * title as a heading with an XE index field and each description as HTML. The heading level
 * follows the chapter's depth below the exported root, and the save format comes from the target
 * file's extension.
 */
using System;
using System.IO;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.Office.Utils;
using System.Drawing;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.Helper;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordExporting
{
    public sealed class RequirementsWordExportController
    {
        #region Private members

        private RuntimeAppBaseHost host;
        private Project project;
        private Cancelable cancelable;

        #endregion

        #region Constructor

        public RequirementsWordExportController(RuntimeAppBaseHost host, Project project, Cancelable cancelable)
        {
            this.host = host;
            this.project = project;
            this.cancelable = cancelable;
        }
        #endregion

        #region Export

        public WordExportResult Export(WordExportInformation information)
        {
            WordExportResult result = new WordExportResult
            {
                ExportedToFilePath = new FileInfo(information.WordDocumentFilePath),
            };

            string templatePath = ExportTemplateLocator.LocateExportWordTemplate(host, project);

            using (RichEditDocumentServer server = new RichEditDocumentServer())
            {
                if (!string.IsNullOrEmpty(templatePath) && File.Exists(templatePath))
                {
                    // The template's own extension picks its load format, falling back to OpenXml
                    // for unknown ones.
                    server.LoadDocument(templatePath, getDocumentFormat(System.IO.Path.GetExtension(templatePath).ToLowerInvariant()));
                }
                else
                {
                    // Create a new DOCX document
                    server.CreateNewDocument();
                }

                // Styles are added before content so that every exported heading finds its style;
                // styles the template already has are kept.
                EnsureHeadingStyles(server.Document);

                doExport(server.Document, information);

                saveDocument(server, information.WordDocumentFilePath);

                return result;
            }
        }

        /// <summary>
        /// Throws ArgumentException for a null, empty or blank path. A .pdf extension, in any
        /// letter case, is exported as PDF; any other extension is saved through getDocumentFormat.
        /// </summary>
        private static void saveDocument(RichEditDocumentServer server, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("An export file path is required.", nameof(filePath));
            }

            string extension = System.IO.Path.GetExtension(filePath).ToLowerInvariant();
            if (extension == ".pdf")
            {
                server.ExportToPdf(filePath);
                return;
            }

            DocumentFormat documentFormat = getDocumentFormat(extension);
            server.SaveDocument(filePath, documentFormat);
        }

        /// <summary>
        /// Expects a lowercase extension with its dot. Anything unmapped, including an empty
        /// string, yields OpenXml, so report.xyz is written as DOCX content under that name.
        /// </summary>
        private static DocumentFormat getDocumentFormat(string extension)
        {
            return extension switch
            {
                ".doc" => DocumentFormat.Doc,
                ".docx" => DocumentFormat.OpenXml,
                ".docm" => DocumentFormat.Docm,
                ".dot" => DocumentFormat.Dot,
                ".dotx" => DocumentFormat.Dotx,
                ".dotm" => DocumentFormat.Dotm,
                ".rtf" => DocumentFormat.Rtf,
                ".odt" => DocumentFormat.Odt,
                ".htm" or ".html" => DocumentFormat.Html,
                ".mht" => DocumentFormat.Mht,
                ".txt" => DocumentFormat.PlainText,
                _ => DocumentFormat.OpenXml,
            };
        }

        private static void EnsureHeadingStyles(Document document)
        {
            document.BeginUpdate();

            try
            {
                // Sizes shrink by half a point per level: level 1 is 16 pt, level 4 is 14.5 pt and
                // level 9 is 12 pt. Levels 1 to 3 are bold, levels 1 and 2 are colored, and the
                // outline level is zero-based.
                for (int level = 1; level <= 9; level++)
                {
                    string name = $"Heading {level}";
                    if (document.ParagraphStyles[name] != null)
                    {
                        continue;
                    }

                    ParagraphStyle style = document.ParagraphStyles.CreateNew();
                    style.Name = name;
                    style.FontSize = 16 - (level - 1) * 0.5f;
                    style.Bold = level <= 3;
                    style.SpacingBefore = Units.InchesToDocumentsF(0.1f);
                    style.SpacingAfter = Units.InchesToDocumentsF(0.05f);
                    style.OutlineLevel = level - 1;
                    if (level <= 2)
                    {
                        style.ForeColor = Color.FromArgb(54, 95, 145);
                    }

                    document.ParagraphStyles.Add(style);
                }
            }
            finally
            {
                document.EndUpdate();
            }
        }

        private void doExport(Document document,
            WordExportInformation information)
        {
            // A positive ChapterID selects that chapter's subtree only, using the chapter's own
            // document when DocumentID is 0 or less. Otherwise the chapters of the document given
            // by DocumentID are exported.
            var tmpChapter = information.ChapterID > 0 ?
                project.RequirementsManager.GetChapterByID(information.ChapterID) : null;

            var tmpDocument = tmpChapter != null && information.DocumentID <= 0
                ? tmpChapter.Document
                : project.RequirementsManager.GetDocumentByID(information.DocumentID);

            ReqChapterCollection chapters = tmpChapter != null ? new ReqChapterCollection([tmpChapter])
                : tmpDocument.Chapters;

            document.BeginUpdate();

            try
            {
                // Each chapter in the collection is passed as its own root, so its title becomes
                // Heading 1 and its descendants go deeper from there.
                foreach (ReqChapter item in chapters)
                {
                    doExportOneItem(document, item, item);
                }
            }
            finally
            {
                document.EndUpdate();
            }
        }

        private void doExportOneItem(Document document, ReqChapter item, ReqChapter rootItem)
        {
            CancelHelper.CheckThrowCancel(cancelable);

            coreExportOneItem(document, item, rootItem);

            foreach (ReqChapter childItem in item.ChildChapters)
            {
                doExportOneItem(document, childItem, rootItem);
            }
        }

        /// <summary>
        /// Counts parent steps from item up to rootItem, then clamps the count to 0 through 8 so
        /// the heading level stays within 1 through 9. For example, a grandchild of the root gives
        /// 2, hence Heading 3, and ten levels down gives 8, hence Heading 9. If the parent chain
        /// ends before reaching the root, the steps taken so far are used.
        /// </summary>
        private static int getLevelDelta(ReqChapter item, ReqChapter rootItem)
        {
            int delta = 0;

            while (item != null && item.ID != rootItem.ID)
            {
                item = item.ParentChapter;

                delta++;
            }

            return Math.Max(Math.Min(8, delta), 0);
        }

        private static void coreExportOneItem(Document document, ReqChapter item, ReqChapter rootItem)
        {
            string title = ((ITitle)item).Title;
            if (!string.IsNullOrWhiteSpace(title))
            {
                // Text is always appended at the end of the document, so output order follows the
                // depth-first walk.
                DocumentRange headerRange = document.InsertText(document.Range.End, title);

                Paragraph headerParagraph = document.Paragraphs.Get(headerRange.Start);
                string styleName = getHeadingStyleName(getLevelDelta(item, rootItem) + 1);
                ParagraphStyle heading = document.ParagraphStyles[styleName];
                if (heading != null)
                {
                    headerParagraph.Style = heading;
                }

                // The index entry uses the chapter's OriginUnique when set. Otherwise it is
                // generated, for example REQ_42_ followed by the current ticks for chapter 42.
                string originUnique = string.IsNullOrEmpty(item.OriginUnique)
                    ? $"REQ_{item.ID}_{DateTime.Now.Ticks}"
                    : item.OriginUnique;

                document.Fields.Create(headerParagraph.Range.Start, $"XE \"{originUnique}\"");

                // The line break opens a new paragraph, which is reset to Normal so that text
                // after the title does not carry the heading style.
                document.InsertText(document.Range.End, Environment.NewLine);

                ParagraphStyle normal = document.ParagraphStyles["Normal"];
                if (normal != null)
                {
                    Paragraph endParagraph = document.Paragraphs.Get(document.Range.End);
                    if (endParagraph != null)
                    {
                        endParagraph.Style = normal;
                    }
                }
            }

            string html = item.Description;

            // Empty HTML adds nothing, so a chapter with neither a title nor a description leaves
            // no trace in the output.
            if (SybeNixHtmlHelper.IsHtmlEmpty(html) == false)
            {
                document.InsertHtmlText(document.Range.End, prepareHtml(html));

                document.InsertText(document.Range.End, Environment.NewLine);
            }
        }

        private static string getHeadingStyleName(int level)
        {
            int cappedLevel = Math.Max(1, Math.Min(9, level));
            return $"Heading {cappedLevel}";
        }

        /// <summary>
        /// Trims the text and wraps it in a paragraph element when it does not begin with '&lt;',
        /// so plain text such as Hello is inserted as a paragraph. Null or empty input gives an
        /// empty string.
        /// </summary>
        private static string prepareHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            html = html.Trim();

            if (html.StartsWith('<') == false)
            {
                html = "<p>" + html + "</p>";
            }

            return html;
        }

        #endregion
    }
}
