/*
 * Wraps a RichEdit document server around one loaded Word file and offers what the importer needs:
 * paragraph enumeration with heading detection, export of a range to HTML with images saved as
 * files, PDF export and ranges spanning paragraphs. LoadFromFile creates a loaded instance, and
 * the owner must Dispose it to release the server. ParagraphInfo takes a snapshot of one
 * paragraph, and FolderUriProvider receives each image during HTML export and writes it to a
 * folder.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordProcessing
{
    internal sealed class RichEditWordDocument : IDisposable
    {
        /// <summary>
        /// Owns the loaded document; Document and every export read from it, and Dispose releases
        /// it.
        /// </summary>
        private readonly DevExpress.XtraRichEdit.RichEditDocumentServer _server = new();

        /// <summary>
        /// Text, style name and outline level are read once when the object is built, with Text
        /// trimmed and StyleName empty for a paragraph without a style; IsHeading and Range are
        /// evaluated on each access.
        /// </summary>
        internal sealed class ParagraphInfo
        {
            public ParagraphInfo(DevExpress.XtraRichEdit.API.Native.Document document, DevExpress.XtraRichEdit.API.Native.Paragraph paragraph)
            {
                this.Document = document ?? throw new ArgumentNullException(nameof(document));
                this.Paragraph = paragraph ?? throw new ArgumentNullException(nameof(paragraph));
                this.StyleName = this.Paragraph.Style?.Name ?? string.Empty;
                this.OutlineLevel = paragraph.OutlineLevel;
                this.Text = this.Document.GetText(paragraph.Range).Trim();
            }

            public DevExpress.XtraRichEdit.API.Native.Document Document { get; }
            public DevExpress.XtraRichEdit.API.Native.Paragraph Paragraph { get; }
            public string Text { get; }
            public string StyleName { get; }
            public int OutlineLevel { get; }
            public bool IsHeading => IsHeadingParagraph(this.Paragraph);
            public DevExpress.XtraRichEdit.API.Native.DocumentRange Range => this.Paragraph.Range;

            /// <summary>
            /// The style name is checked first, and the outline level counts only when the style is
            /// not a known body style. For example, "Heading 2" is a heading; "Normal" with outline
            /// level 1 is not; a custom "Quote" style with level 1 is; "Quote" with level 9 is not.
            /// </summary>
            public static bool IsHeadingParagraph(DevExpress.XtraRichEdit.API.Native.Paragraph? paragraph)
            {
                if (paragraph == null)
                {
                    return false;
                }

                string styleName = paragraph.Style?.Name ?? string.Empty;
                if (isHeadingStyleName(styleName))
                {
                    return true;
                }

                // Paragraph style names are the primary source of truth here.
                // OutlineLevel can also be inherited through list numbering/style inheritance,
                // which would make plain body paragraphs look like headings.
                // We only count explicit outline metadata as heading evidence when the style
                // itself is not a known body style.
                if (hasExplicitOutlineLevel(paragraph))
                {
                    if (string.IsNullOrWhiteSpace(styleName) || !isBodyStyleName(styleName))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Levels 0 through 8 count as explicit; 9 and any value outside that range do not.
            /// </summary>
            private static bool hasExplicitOutlineLevel(DevExpress.XtraRichEdit.API.Native.Paragraph paragraph)
            {
                return paragraph.OutlineLevel >= 0 && paragraph.OutlineLevel < BodyOutlineLevelValue;
            }

            /// <summary>
            /// Matches a name containing "Heading" or "Überschrift" anywhere, ignoring case, so
            /// "Heading 1", "Überschrift 3" and a custom "Chapter Heading" all qualify.
            /// </summary>
            private static bool isHeadingStyleName(string? styleName)
            {
                return !string.IsNullOrWhiteSpace(styleName)
                       && (styleName.StartsWith("Heading", StringComparison.OrdinalIgnoreCase)
                           || styleName.StartsWith("Überschrift", StringComparison.OrdinalIgnoreCase)
                           || styleName.Contains("Heading", StringComparison.OrdinalIgnoreCase)
                           || styleName.Contains("Überschrift", StringComparison.OrdinalIgnoreCase));
            }

            /// <summary>
            /// Only exact, case-insensitive matches on these four names count; a blank name is not
            /// treated as a body style.
            /// </summary>
            private static bool isBodyStyleName(string? styleName)
            {
                if (string.IsNullOrWhiteSpace(styleName))
                {
                    return false;
                }

                return string.Equals(styleName, "Normal", StringComparison.OrdinalIgnoreCase)
                       || string.Equals(styleName, "Standard", StringComparison.OrdinalIgnoreCase)
                       || string.Equals(styleName, "Textkörper", StringComparison.OrdinalIgnoreCase)
                       || string.Equals(styleName, "Body Text", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// During HTML export, each image is written to its own GUID-named file in the folder, and
        /// the HTML refers to it by that bare file name, so the HTML and the folder belong
        /// together.
        /// </summary>
        private sealed class FolderUriProvider : DevExpress.Office.Services.IUriProvider
        {
            private readonly string _imagesFolder;

            public FolderUriProvider(string imagesFolder)
            {
                _imagesFolder = imagesFolder ?? throw new ArgumentNullException(nameof(imagesFolder));
            }

            /// <summary>
            /// No stylesheet file is produced; the export options ask for inline CSS.
            /// </summary>
            public string CreateCssUri(string rootUri, string styleText, string relativeUri)
            {
                return string.Empty;
            }

            public string CreateImageUri(string rootUri, DevExpress.Office.Utils.OfficeImage image, string relativeUri)
            {
                string extension = GetExtension(image);
                string fileName = $"{Guid.NewGuid():N}.{extension}";
                string target = System.IO.Path.Combine(_imagesFolder, fileName);
                using (FileStream stream = new(target, FileMode.Create, FileAccess.Write))
                {
                    using MemoryStream? imageStream = new MemoryStream(image.GetImageBytes(image.RawFormat));
                    imageStream.CopyTo(stream);
                }

                return fileName;
            }

            /// <summary>
            /// Any raw format not listed gets the extension "bin".
            /// </summary>
            private static string GetExtension(DevExpress.Office.Utils.OfficeImage image)
            {
                switch (image.RawFormat)
                {
                    case DevExpress.Office.Utils.OfficeImageFormat.Bmp: return "bmp";
                    case DevExpress.Office.Utils.OfficeImageFormat.Emf: return "emf";
                    case DevExpress.Office.Utils.OfficeImageFormat.Gif: return "gif";
                    case DevExpress.Office.Utils.OfficeImageFormat.Jpeg: return "jpg";
                    case DevExpress.Office.Utils.OfficeImageFormat.Png: return "png";
                    case DevExpress.Office.Utils.OfficeImageFormat.Tiff: return "tiff";
                    case DevExpress.Office.Utils.OfficeImageFormat.Wmf: return "wmf";
                    default: return "bin";
                }
            }
        }

        /// <summary>
        /// Outline level taken as body text; values from 0 up to but not including this one count
        /// as heading levels.
        /// </summary>
        private const int BodyOutlineLevelValue = 9;
        public DevExpress.XtraRichEdit.API.Native.Document Document => this._server.Document;

        /// <summary>
        /// If loading throws, the half-built instance is disposed before the exception is rethrown,
        /// so its server is released.
        /// </summary>
        public static RichEditWordDocument LoadFromFile(string filePath)
        {
            RichEditWordDocument result = new RichEditWordDocument();
            try
            {
                result.Load(filePath);
            }
            catch
            {
                result.Dispose();
                throw;
            }
            return result;
        }

        /// <summary>
        /// A null, empty or whitespace path is rejected before it reaches the server.
        /// </summary>
        public void Load(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("File path must be provided.", nameof(filePath));
            }

            this._server.LoadDocument(filePath);
        }

        /// <summary>
        /// Lazy: paragraphs are read as the caller iterates, and with headingsOnly set they are
        /// filtered through IsHeadingParagraph.
        /// </summary>
        public IEnumerable<ParagraphInfo> EnumerateParagraphs(bool headingsOnly = false)
        {
            DevExpress.XtraRichEdit.API.Native.ParagraphCollection paragraphs = this.Document.Paragraphs;
            for (int i = 0; i < paragraphs.Count; i++)
            {
                DevExpress.XtraRichEdit.API.Native.Paragraph paragraph = paragraphs[i];
                if (!headingsOnly || ParagraphInfo.IsHeadingParagraph(paragraph))
                {
                    yield return new ParagraphInfo(this.Document, paragraph);
                }
            }
        }

        /// <summary>
        /// A null or empty range returns an empty string without creating the folder. Otherwise
        /// only the range is exported, as a UTF-8 body fragment with inline CSS, and images go to
        /// files through FolderUriProvider rather than being embedded.
        /// </summary>
        public string ExportRangeToHtml(DevExpress.XtraRichEdit.API.Native.DocumentRange range, string imagesFolder)
        {
            if (range == null || range.Length <= 0)
            {
                return string.Empty;
            }

            Directory.CreateDirectory(imagesFolder);
            FolderUriProvider provider = new(imagesFolder);
            DevExpress.XtraRichEdit.Export.HtmlDocumentExporterOptions options = new()
            {
                Encoding = System.Text.Encoding.UTF8,
                EmbedImages = false,
                ExportRootTag = DevExpress.XtraRichEdit.Export.Html.ExportRootTag.Body,
                CssPropertiesExportType = DevExpress.XtraRichEdit.Export.Html.CssPropertiesExportType.Inline,
                DefaultCharacterPropertiesExportToCss = false
            };

            return this.Document.GetHtmlText(range, provider, options);
        }

        /// <summary>
        /// Exports the whole document, not a range, creating the target directory and overwriting
        /// an existing file.
        /// </summary>
        public void SaveAsPdf(FileInfo destination)
        {
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            destination.Directory?.Create();
            using (FileStream fs = new(destination.FullName, FileMode.Create, FileAccess.Write))
            {
                this._server.ExportToPdf(fs);
            }
        }

        /// <summary>
        /// The range runs from the start of start to the end of end; a null side falls back to the
        /// document start or end, and both null give a zero-length range at the document start. An
        /// end before the start is clamped, e.g. start 120 and end 80 give a zero-length range at
        /// 120.
        /// </summary>
        public DevExpress.XtraRichEdit.API.Native.DocumentRange CreateRangeFromParagraphs(
            DevExpress.XtraRichEdit.API.Native.Paragraph? start,
            DevExpress.XtraRichEdit.API.Native.Paragraph? end)
        {
            if (start == null && end == null)
            {
                return this.Document.CreateRange(this.Document.Range.Start, 0);
            }

            DevExpress.XtraRichEdit.API.Native.DocumentPosition startPosition = (start?.Range.Start) ?? this.Document.Range.Start;
            DevExpress.XtraRichEdit.API.Native.DocumentPosition endPosition = (end?.Range.End) ?? this.Document.Range.End;

            int startIndex = startPosition.ToInt();
            int endIndex = endPosition.ToInt();
            int length = Math.Max(0, endIndex - startIndex);
            return this.Document.CreateRange(startPosition, length);
        }

        public void Dispose()
        {
            this._server.Dispose();
        }
    }
}
