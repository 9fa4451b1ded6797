/*
 * Converts an uploaded .docx, .xlsx or .pptx file into PDF bytes for a preview, within fixed size,
 * page and cost limits. Convert checks the extension and the source size, obtains a package from
 * ValidatePackage, and sends it to the Word, spreadsheet or presentation renderer, which writes
 * into a size-capped memory stream. The finished PDF is then loaded again to count its pages
 * before its bytes are returned. The helpers scan the ZIP central directory, walk part XML, read
 * image headers and check part names, and they reject anything outside the limits with
 * InvalidDataException. ValidateXml and ValidateImage add their counts to a shared XmlBudget
 * object.
 */
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using DevExpress.Office.Services;
using DevExpress.Pdf;
using DevExpress.Spreadsheet;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;

namespace SybeNix.WebMvcApplication.Code.Attachments
{
    public static partial class OfficePreviewConverter
    {
        /// <summary>
        /// Largest accepted source length. Convert checks it against the stream's Length before
        /// anything is read.
        /// </summary>
        internal const int MaxSourceBytes = 16 * 1024 * 1024;
        /// <summary>
        /// Limits used by CheckDirectory and ValidateXml. The first is the sum of all uncompressed
        /// entry sizes, the second is one entry's uncompressed size (and also the XML character
        /// cap), and the third is the entry count and the drawing-object count.
        /// </summary>
        private const int MaxExpandedBytes = 32 * 1024 * 1024;
        private const int MaxEntryBytes = 8 * 1024 * 1024;
        private const int MaxEntries = 2_000;
        /// <summary>
        /// Also used as the worksheet column cap in RenderSpreadsheet and ValidateCellReference,
        /// not only as the page and slide cap.
        /// </summary>
        private const int MaxPages = 100;
        /// <summary>
        /// Cap on the PDF bytes that LimitedStream accepts while a renderer exports.
        /// </summary>
        private const int MaxOutputBytes = 16 * 1024 * 1024;
        /// <summary>
        /// Returns the PDF bytes. Any failure is reported as InvalidDataException, except
        /// cancellation and OutOfMemoryException, which pass through. The caller's stream position
        /// is restored whatever happens.
        /// </summary>
        public static byte[] Convert(Stream source, string fileName, CancellationToken cancellationToken = default)
        {
            ArgumentNullException.ThrowIfNull(source);
            cancellationToken.ThrowIfCancellationRequested();
            // Lowercasing lets ".DOCX" and ".docx" share one branch. A name with no extension
            // yields an empty string and is rejected.
            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            if (extension is not (".docx" or ".xlsx" or ".pptx"))
                throw new InvalidDataException("Unsupported Office preview format.");
            // Seeking is required because the directory scan and the restore in the finally block
            // both move Position. An empty source is refused here as well as one that is too
            // large.
            if (!source.CanRead || !source.CanSeek || source.Length is <= 0 or > MaxSourceBytes)
                throw new InvalidDataException("Office preview source limit exceeded.");
            // Saved so the finally block can put the caller's stream back where it was. The checks
            // and renderers move the position.
            var position = source.Position;
            try
            {
                using var package = ValidatePackage(source, extension, cancellationToken);
                using var output = new LimitedStream(MaxOutputBytes, cancellationToken);
                switch (extension)
                {
                    case ".docx":
                        RenderWord(package, output, cancellationToken);
                        break;
                    case ".xlsx":
                        RenderSpreadsheet(package, output, cancellationToken);
                        break;
                    case ".pptx":
                        RenderPresentation(package, output, cancellationToken);
                        break;
                }
                // The renderers leave the output positioned at its end, so it is rewound before
                // the PDF processor reads it.
                cancellationToken.ThrowIfCancellationRequested();
                output.Position = 0;
                using var document = new PdfDocumentProcessor();
                document.LoadDocument(output);
                // Exports ask for pages "1-101", so a source longer than 100 pages yields 101
                // pages here and is rejected. The export itself stops at that point.
                var pages = document.Document.Pages.Count;
                if (pages <= 0 || pages > MaxPages) throw new InvalidDataException("Office preview page limit exceeded.");
                // ToArray copies the whole written buffer regardless of Position. The output
                // stream stays within MaxOutputBytes.
                return output.ToArray();
            }
            catch (OperationCanceledException) { throw; }
            catch (InvalidDataException) { throw; }
            catch (Exception exception) when (exception is not OutOfMemoryException)
            {
                // Any other failure from the rendering libraries is wrapped, so callers only need
                // to handle InvalidDataException. The original error is kept as the inner
                // exception.
                throw new InvalidDataException("Office preview conversion failed.", exception);
            }
            finally { source.Position = position; }
        }
        /// <summary>
        /// Reads pixel dimensions from the PNG header or the first JPEG frame header and enforces
        /// per-image and cumulative pixel caps. Bytes that match neither branch leave width at zero
        /// and are rejected.
        /// </summary>
        private static void ValidateImage(byte[] bytes, string extension, XmlBudget budget)
        {
            int width = 0, height = 0;
            // PNG width and height are big-endian 32-bit values at offsets 16 and 20, right after
            // the IHDR chunk tag. At least 24 bytes are needed before reading them.
            if (extension == ".png" && bytes.Length >= 24 && bytes.AsSpan(0, 8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }) && bytes.AsSpan(12, 4).SequenceEqual("IHDR"u8))
            {
                width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16, 4));
                height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20, 4));
            }
            else if ((extension == ".jpg" || extension == ".jpeg") && bytes.Length >= 4 && bytes[0] == 255 && bytes[1] == 216)
            {
                // Walks JPEG marker segments. Each segment is a 255 byte, optional 255 fill bytes,
                // one marker byte, then a big-endian length that counts its own two bytes.
                for (int offset = 2; offset + 4 <= bytes.Length;)
                {
                    if (bytes[offset++] != 255) break;
                    while (offset < bytes.Length && bytes[offset] == 255) offset++;
                    if (offset >= bytes.Length) break;
                    byte marker = bytes[offset++];
                    // The scan stops at markers 217 and 218 because no length-prefixed segments
                    // are walked past them. If no frame header was found by then, width and height
                    // stay zero and the image is rejected.
                    if (marker is 217 or 218 || offset + 2 > bytes.Length) break;
                    ushort segmentLength = BinaryPrimitives.ReadUInt16BigEndian(bytes.AsSpan(offset, 2));
                    // A length under 2 would not advance past its own length field, and one that
                    // runs past the buffer is unreadable. Both end the scan.
                    if (segmentLength < 2 || offset + segmentLength > bytes.Length) break;
                    // For markers 192 to 194, offset points at the length. Offset+2 holds one
                    // byte, height sits at +3 and width at +5. A length of at least 8 keeps these
                    // reads inside the segment.
                    if (marker is >= 192 and <= 194 && segmentLength >= 8)
                    {
                        height = BinaryPrimitives.ReadUInt16BigEndian(bytes.AsSpan(offset + 3, 2));
                        width = BinaryPrimitives.ReadUInt16BigEndian(bytes.AsSpan(offset + 5, 2));
                        break;
                    }
                    offset += segmentLength;
                }
            }
            // Example: a 4000×4000 image is exactly 16,000,000 pixels and passes. Two such images
            // bring the budget to 32,000,000, and any further image pushes it over. The budget is
            // only increased when the earlier tests pass.
            if (width <= 0 || width > 10000 || height <= 0 || height > 10000 || (long)width * height > 16_000_000 || (budget.ImagePixels += (long)width * height) > 32_000_000)
                throw new InvalidDataException("Unsupported or oversized Office preview image.");
        }
        /// <summary>
        /// Rejects empty or very long names, absolute paths, backslashes, colons, percent escapes
        /// and "." or ".." segments. It also rejects any name containing the listed active-content
        /// or external-link fragments, in any letter case.
        /// </summary>
        private static bool SafePartName(string name) => name.Length is > 0 and <= 512 && !name.StartsWith('/') && !name.Contains('\\') && !name.Contains(':') && !name.Contains('%') && !name.Split('/').Any(segment => segment is "." or "..") && !new[]{"vbaProject", "activex", "embeddings/", "externalLinks/", "connections.xml", "customUI/"}.Any(value => name.Contains(value, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Finds the ZIP end-of-central-directory record and checks every central directory header
        /// before any entry is extracted. It enforces entry counts, compression methods, no
        /// encryption and the expanded-size budgets.
        /// </summary>
        private static void CheckDirectory(Stream source, CancellationToken cancellationToken)
        {
            // 65,557 is the 22-byte end record plus the longest possible 65,535-byte ZIP comment.
            // The record must fall inside this window at the end of the stream.
            int window = (int)Math.Min(source.Length, 65_557);
            if (window < 22) throw new InvalidDataException("Missing Office ZIP directory.");
            source.Position = source.Length - window;
            var trailer = new byte[window];
            source.ReadExactly(trailer);
            for (int i = window - 22; i >= 0; i--)
            {
                // The search runs backwards from the last position where a 22-byte record fits.
                // The last matching signature is tried first.
                if (BitConverter.ToUInt32(trailer, i) != 0x06054b50) continue;
                // The record plus its stated comment length must end exactly at the stream end.
                // This skips signature bytes that happen to appear inside a comment.
                if (i + 22 + BitConverter.ToUInt16(trailer, i + 20) != window) continue;
                ushort count = BitConverter.ToUInt16(trailer, i + 10);
                uint size = BitConverter.ToUInt32(trailer, i + 12), start = BitConverter.ToUInt32(trailer, i + 16);
                // Both disk numbers must be zero, and the entry count on this disk must equal the
                // total. The directory must end exactly where the end record starts. Example: a
                // record found at window offset 500 in a 100,000-byte file with a 65,557-byte
                // window needs start + size = 34,943.
                if (count > MaxEntries || count == 0 || BitConverter.ToUInt16(trailer, i + 4) != 0 || BitConverter.ToUInt16(trailer, i + 6) != 0 || count != BitConverter.ToUInt16(trailer, i + 8) || size > 2_097_152 || (long)start + size != source.Length - window + i) throw new InvalidDataException("Unsupported Office ZIP directory.");
                // Entry headers are read in sequence from the directory start. Each loop advances
                // past the header's variable-length fields.
                source.Position = start;
                var header = new byte[46];
                long total = 0;
                for (int e = 0; e < count; e++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (source.Position + 46 > (long)start + size) throw new InvalidDataException("Invalid Office ZIP directory.");
                    source.ReadExactly(header);
                    uint expanded = BitConverter.ToUInt32(header, 24);
                    // The header is rejected if flag bit 0 (encryption) is set, the method is
                    // anything other than 0 (stored) or 8 (deflate), or the declared uncompressed
                    // size breaks the per-entry or running total limit.
                    if (BitConverter.ToUInt32(header, 0) != 0x02014b50 || (BitConverter.ToUInt16(header, 8) & 1) != 0 || BitConverter.ToUInt16(header, 10) is not (0 or 8) || expanded > MaxEntryBytes || (total += expanded) > MaxExpandedBytes) throw new InvalidDataException("Office ZIP processing budget exceeded.");
                    // Skips the file name, extra field and comment, whose lengths are at offsets
                    // 28, 30 and 32, to reach the next header.
                    source.Position += BitConverter.ToUInt16(header, 28) + BitConverter.ToUInt16(header, 30) + BitConverter.ToUInt16(header, 32);
                }
                // After all entries, the reads must land exactly on the directory end. Leftover or
                // overrun bytes mean the declared sizes disagree.
                if (source.Position != (long)start + size) throw new InvalidDataException("Invalid Office ZIP directory.");
                return;
            }
            throw new InvalidDataException("Missing Office ZIP directory.");
        }
        /// <summary>
        /// Loads the package as OpenXml with external streams blocked and active or linked content
        /// stripped. It then exports at most 101 pages to PDF.
        /// </summary>
        private static void RenderWord(Stream package, Stream output, CancellationToken cancellationToken)
        {
            using var server = new RichEditDocumentServer();
            // Any attempt by the document server to open a URI goes through NoExternalStreams,
            // which throws.
            server.ReplaceService<IUriStreamService>(new NoExternalStreams());
            var security = server.Options.SecurityLoadingOptions;
            security.RemoveMacros = security.RemoveOleObjects = security.RemoveActiveXContent = true;
            security.RemoveDDEFields = security.RemoveIncludePictureFields = security.RemoveExternalImages = true;
            security.RemoveRestrictedLinks = true;
            security.RestrictedHyperlinkRemovalMode = RestrictedHyperlinkRemovalMode.Remove;
            // Layout raises this once per formatted page, so cancellation and the page cap are
            // enforced while layout is still running, not only after it finishes.
            server.DocumentLayout.PageFormatted += (_, args) => { cancellationToken.ThrowIfCancellationRequested(); if (args.PageIndex >= MaxPages) throw new InvalidDataException("Office preview page limit exceeded."); };
            if (!server.LoadDocumentAsync(package, DevExpress.XtraRichEdit.DocumentFormat.OpenXml, cancellationToken).GetAwaiter().GetResult()) throw new InvalidDataException("Invalid Word preview document.");
            // The async call is blocked on synchronously. PageRange "1-101" keeps one extra page
            // so that Convert's page count can detect overflow.
            server.ExportToPdfAsync(output, new PdfExportOptions { PageRange = "1-" + (MaxPages + 1) }, cancellationToken).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Loads the workbook without recalculating formulas and strips external and active
        /// content. It fits each visible sheet's printable range to one page width and exports only
        /// those sheets.
        /// </summary>
        private static void RenderSpreadsheet(Stream package, Stream output, CancellationToken cancellationToken)
        {
            using var workbook = new Workbook();
            workbook.ReplaceService<IUriStreamService>(new NoExternalStreams());
            // Manual mode is set both on the workbook and as the import override, so the file's
            // own calculation setting cannot turn recalculation back on during load.
            workbook.Options.CalculationMode = WorkbookCalculationMode.Manual;
            workbook.Options.Import.OpenXml.OverrideCalculationMode = DevExpress.XtraSpreadsheet.Import.CalculationModeOverride.Manual;
            var security = workbook.Options.SecurityLoadingOptions;
            security.RemoveMacros = security.RemoveOleObjects = security.RemoveActiveXContent = true;
            security.RemoveExternalWorkbooks = security.RemoveExternalConnections = security.RemoveRestrictedFormulas = true;
            if (!workbook.LoadDocumentAsync(package, DevExpress.Spreadsheet.DocumentFormat.Xlsx, cancellationToken).GetAwaiter().GetResult()) throw new InvalidDataException("Invalid spreadsheet preview document.");
            // Hidden sheets also count toward this 32-sheet limit.
            if (workbook.Worksheets.Count > 32) throw new InvalidDataException("Office preview worksheet limit exceeded.");
            var sheetNames = new List<string>();
            foreach (Worksheet sheet in workbook.Worksheets)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (sheet.VisibilityType != WorksheetVisibilityType.Visible) continue;
                // Printable areas up to 10,000 rows by 100 columns are accepted. The range becomes
                // the print area, and page breaks in the file are cleared.
                var used = sheet.GetPrintableRange(false);
                if (used.RowCount > 10000 || used.ColumnCount > MaxPages) throw new InvalidDataException("Office preview printable-area limit exceeded.");
                sheet.SetPrintRange(used);
                sheet.HorizontalPageBreaks.Clear();
                sheet.VerticalPageBreaks.Clear();
                // FitToWidth 1 with FitToHeight 0 scales each sheet to one page across and lets
                // the page count grow downward.
                sheet.PrintOptions.FitToPage = true;
                sheet.PrintOptions.FitToWidth = 1;
                sheet.PrintOptions.FitToHeight = 0;
                sheet.ActiveView.PaperKind = DevExpress.Drawing.Printing.DXPaperKind.A4;
                // Example: a range 9 columns wide prints landscape, while one of 8 columns or
                // fewer keeps the default orientation.
                if (used.ColumnCount > 8) sheet.ActiveView.Orientation = DevExpress.Spreadsheet.PageOrientation.Landscape;
                sheetNames.Add(sheet.Name);
            }
            if (sheetNames.Count == 0) throw new InvalidDataException("No visible spreadsheet preview worksheets.");
            // Only the collected visible sheet names are exported, with the same 101-page range as
            // the Word path.
            workbook.ExportToPdfAsync(output, new PdfExportOptions { PageRange = "1-" + (MaxPages + 1) }, sheetNames, cancellationToken).GetAwaiter().GetResult();
        }
        /// <summary>
        /// Needs a MemoryStream because the presentation is built from a byte array. ToArray copies
        /// the full buffer regardless of Position.
        /// </summary>
        private static void RenderPresentation(MemoryStream package, Stream output, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Cancellation is checked only before loading and after export. The slide count is
            // checked before export.
            using var presentation = new DevExpress.Docs.Presentation.Presentation(package.ToArray());
            int slides = presentation.Slides.Count;
            if (slides is <= 0 or > MaxPages) throw new InvalidDataException("Office preview slide limit exceeded.");
            presentation.ExportToPdf(output);
            cancellationToken.ThrowIfCancellationRequested();
        }
        /// <summary>
        /// Streams one part's XML once, counting nodes, objects, cells, sheets and slides into the
        /// shared budget. It rejects active, external or oversized content and gathers Word field
        /// instructions for a final pattern check.
        /// </summary>
        private static void ValidateXml(byte[] bytes, string part, string extension, XmlBudget budget, CancellationToken cancellationToken)
        {
            using var stream = new MemoryStream(bytes, false);
            // Prohibiting DTDs, setting no resolver and allowing zero entity characters mean no
            // entity is expanded or fetched. The character limit matches the per-entry cap.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, MaxCharactersInDocument = MaxEntryBytes, MaxCharactersFromEntities = 0 };
            using var reader = XmlReader.Create(stream, settings);
            var fields = new StringBuilder();
            // Holds the depth of an open non-empty instrText element, or -1. Text and CDATA read
            // while it is set are added to the field instructions.
            var instructionDepth = -1;
            while (reader.Read())
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Node counts accumulate across every part checked with the same budget, so
                // 200,000 is a package-wide cap.
                if (++budget.Nodes > 200_000 || reader.Depth > 64) throw new InvalidDataException("Office XML processing budget exceeded.");
                if (reader.NodeType is XmlNodeType.Text or XmlNodeType.CDATA && instructionDepth >= 0) fields.Append(reader.Value);
                // An end element at the recorded depth closes the instrText element, and text
                // collection stops.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == instructionDepth) instructionDepth = -1;
                if (reader.NodeType != XmlNodeType.Element) continue;
                string name = reader.LocalName;
                if (name is "sp" or "pic" or "graphicFrame" or "drawing" && ++budget.Objects > MaxEntries) throw new InvalidDataException("Office preview drawing limit exceeded.");
                // Every Relationship element in a .rels part, matched by local name, is checked
                // for its target mode, target form and type.
                if (part.EndsWith(".rels", StringComparison.OrdinalIgnoreCase) && name == "Relationship") ValidateRelationship(reader);
                // In the content-types part each element's ContentType attribute is checked.
                // Missing attributes are treated as empty.
                if (part == "[Content_Types].xml")
                {
                    var type = reader.GetAttribute("ContentType") ?? "";
                    if (type.Contains("macro", StringComparison.OrdinalIgnoreCase) || type.Contains("oleObject", StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Active Office content is not previewed.");
                    // Any image content type other than PNG or JPEG is refused, matching the two
                    // formats ValidateImage can measure.
                    if (type.StartsWith("image/", StringComparison.OrdinalIgnoreCase) && type is not ("image/png" or "image/jpeg")) throw new InvalidDataException("Unsupported Office preview image content type.");
                    var expectedType = extension switch
                    {
                        ".docx" => "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml",
                        ".xlsx" => "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml",
                        _ => "application/vnd.openxmlformats-officedocument.presentationml.presentation.main+xml"
                    };
                    // Only records that the main part type for the extension was seen. The flag is
                    // not read in this method.
                    if (type == expectedType) budget.HasExpectedContentType = true;
                }
                if (name is "altChunk" or "OLEObject" or "oleObject" or "control" or "binData" or "externalData" or "externalReference" or "connection") throw new InvalidDataException("Active or externally loaded Office content is not previewed.");
                // A src or href attribute on any element in any part is rejected, whatever its
                // value.
                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    if (reader.LocalName is "src" or "href") throw new InvalidDataException("External Office image source is not previewed.");
                }
                // Moves back from the last attribute to the element so the GetAttribute calls
                // below read the element itself.
                reader.MoveToElement();
                if (extension == ".pptx")
                {
                    if (name is "chart" or "chartEx" or "relIds" or "fillOverlay") throw new InvalidDataException("Unsupported PowerPoint rendering element.");
                    if (name == "sldId" && ++budget.Slides > MaxPages) throw new InvalidDataException("Office preview slide limit exceeded.");
                    if (name == "sldSz" && (!PositiveBound(reader.GetAttribute("cx"), 36_576_000) || !PositiveBound(reader.GetAttribute("cy"), 36_576_000))) throw new InvalidDataException("Office preview slide-size limit exceeded.");
                    // Slide size is in EMU, 9,525 per pixel. Example: cx 12,192,000 and cy
                    // 6,858,000 give 1,281 × 721 = 923,601 pixels. PositiveBound on the line above
                    // has already confirmed both values parse.
                    if (name == "sldSz") budget.SlidePixels = ((long.Parse(reader.GetAttribute("cx"), CultureInfo.InvariantCulture) / 9_525) + 1) * ((long.Parse(reader.GetAttribute("cy"), CultureInfo.InvariantCulture) / 9_525) + 1);
                }
                // Each worksheet c element counts toward a 100,000-cell limit across all worksheet
                // parts that share the budget.
                if (extension == ".xlsx" && name == "c" && part.StartsWith("xl/worksheets/", StringComparison.OrdinalIgnoreCase) && ++budget.Cells > 100_000) throw new InvalidDataException("Office preview cell limit exceeded.");
                if (extension == ".xlsx" && name == "c" && part.StartsWith("xl/worksheets/", StringComparison.OrdinalIgnoreCase)) ValidateCellReference(reader.GetAttribute("r"));
                if (extension == ".xlsx" && reader.NamespaceURI == "http://schemas.openxmlformats.org/spreadsheetml/2006/main")
                {
                    // && binds tighter than ||, so these are three separate tests. There can be at
                    // most 32 sheet elements, row numbers must be 1–10,000, and column min and max
                    // must be 1–100.
                    if (name == "sheet" && ++budget.Sheets > 32 || name == "row" && !PositiveBound(reader.GetAttribute("r"), 10_000) || name == "col" && (!PositiveBound(reader.GetAttribute("min"), MaxPages) || !PositiveBound(reader.GetAttribute("max"), MaxPages))) throw new InvalidDataException("Office preview worksheet dimension limit exceeded.");
                }
                // Page width and height are read as attributes in the element's own namespace, and
                // each must be 1 to 57,600.
                if (extension == ".docx" && name == "pgSz" && (!PositiveBound(reader.GetAttribute("w", reader.NamespaceURI), 57_600) || !PositiveBound(reader.GetAttribute("h", reader.NamespaceURI), 57_600))) throw new InvalidDataException("Office preview page-size limit exceeded.");
                if (name == "fldSimple") fields.Append(reader.GetAttribute("instr", reader.NamespaceURI));
                // An empty instrText has no content and no end element, so depth tracking starts
                // only for non-empty ones.
                if (name == "instrText" && !reader.IsEmptyElement) instructionDepth = reader.Depth;
            }
            var instructions = fields.ToString();
            // Field codes are matched as plain substrings anywhere in the gathered text. "LINK "
            // keeps its space and is not matched where "HYPER" comes right before it.
            if (new[] { "INCLUDEPICTURE", "INCLUDETEXT", "DDE", "DATABASE", "LINK " }.Any(value => value == "LINK " ? Regex.IsMatch(instructions, "(?<!HYPER)LINK ", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) : instructions.Contains(value, StringComparison.OrdinalIgnoreCase))) throw new InvalidDataException("Externally loaded Word fields are not previewed.");
            // This runs at the end of every call using the running budget. Example: 923,601 pixels
            // per slide times 70 slides is about 64.7 million, which is over the 64,000,000 limit.
            if (budget.SlidePixels > 16_000_000 || budget.SlidePixels * budget.Slides > 64_000_000) throw new InvalidDataException("Office preview slide-rendering budget exceeded.");
        }
        /// <summary>
        /// NumberStyles.None rejects signs, whitespace and separators, and a null value fails to
        /// parse. The result is true only for 1 to maximum inclusive.
        /// </summary>
        private static bool PositiveBound(string value, int maximum) => int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var number) && number > 0 && number <= maximum;
        private static void ValidateCellReference(string reference)
        {
            if (string.IsNullOrEmpty(reference)) return;
            // Reads the leading uppercase letters as a base-26 column, failing as soon as it
            // passes 100. Example: "CV" is 3×26+22 = 100 and passes, while "CW" is 101 and fails.
            // A null or empty reference is accepted.
            int column = 0, index = 0;
            while (index < reference.Length && reference[index] is >= 'A' and <= 'Z') if ((column = column * 26 + reference[index++] - 'A' + 1) > MaxPages) throw new InvalidDataException("Office preview column limit exceeded.");
            // The rest must be a plain row number from 1 to 10,000. A lowercase or missing column
            // letter leaves column at zero and is rejected.
            if (column == 0 || !PositiveBound(reference[index..], 10_000)) throw new InvalidDataException("Office preview row limit exceeded.");
        }
        /// <summary>
        /// Called with the reader on a Relationship element. It only reads attributes.
        /// </summary>
        private static void ValidateRelationship(XmlReader reader)
        {
            var type = reader.GetAttribute("Type") ?? "";
            var target = reader.GetAttribute("Target") ?? "";
            var mode = reader.GetAttribute("TargetMode");
            // External targets are allowed only for hyperlink relationships, and only as absolute
            // http, https or mailto URIs.
            if (mode == "External") { if (!type.EndsWith("/hyperlink", StringComparison.Ordinal) || !Uri.TryCreate(target, UriKind.Absolute, out var uri) || uri.Scheme is not ("http" or "https" or "mailto")) throw new InvalidDataException("External Office resources are not previewed."); }
            else if (mode is not null and not "Internal" || target.Contains(':') || target.Contains('\\') || target.Contains('%') || target.StartsWith("//")) throw new InvalidDataException("Invalid Office relationship target.");
            // These type suffixes are refused whatever the target mode, so an internal target of
            // these types is rejected too.
            if (new[] { "/oleObject", "/package", "/attachedTemplate", "/externalLink", "/vbaProject", "/control", "/aFChunk" }.Any(value => type.EndsWith(value, StringComparison.OrdinalIgnoreCase))) throw new InvalidDataException("Active Office relationship is not previewed.");
            // Image relationships must point to a target whose extension is .png, .jpg or .jpeg,
            // in any letter case.
            if (type.EndsWith("/image", StringComparison.OrdinalIgnoreCase) && Path.GetExtension(target).ToLowerInvariant() is not (".png" or ".jpg" or ".jpeg")) throw new InvalidDataException("Unsupported Office preview image relationship.");
        }
        /// <summary>
        /// A MemoryStream that refuses any write or resize whose end position would pass the limit
        /// or go negative. It also checks the cancellation token given at construction on each
        /// write.
        /// </summary>
        private sealed class LimitedStream(int limit, CancellationToken cancellationToken) : MemoryStream
        {
            /// <summary>
            /// Writes are measured from the current Position, so a seek back followed by an
            /// overwrite counts only the bytes past the new end.
            /// </summary>
            private void Check(long end) { cancellationToken.ThrowIfCancellationRequested(); if (end < 0 || end > limit) throw new InvalidDataException("Office preview output limit exceeded."); }
            public override void Write(byte[] buffer, int offset, int count) { Check(Position + count); base.Write(buffer, offset, count); }
            public override void Write(ReadOnlySpan<byte> buffer) { Check(Position + buffer.Length); base.Write(buffer); }
            public override void WriteByte(byte value) { Check(Position + 1); base.WriteByte(value); }
            public override void SetLength(long value) { Check(value); base.SetLength(value); }
            /// <summary>
            /// Both async overloads check the token passed in, then route through the synchronous
            /// Write, so the limit applies to async exports as well.
            /// </summary>
            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken token) { token.ThrowIfCancellationRequested(); Write(buffer, offset, count); return Task.CompletedTask; }
            public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken token = default) { token.ThrowIfCancellationRequested(); Write(buffer.Span); return ValueTask.CompletedTask; }
        }
        /// <summary>
        /// Replaces the library's URI stream service so that any request for an external resource
        /// fails, and no provider can be added or removed.
        /// </summary>
        private sealed class NoExternalStreams : DevExpress.Office.Services.IUriStreamService
        {
            public Stream GetStream(string uri) => throw new InvalidDataException("External Office resources are not previewed.");
            public void RegisterProvider(DevExpress.Office.Services.IUriStreamProvider provider) => throw new InvalidOperationException("External Office resource providers are disabled.");
            public void UnregisterProvider(DevExpress.Office.Services.IUriStreamProvider provider) => throw new InvalidOperationException("External Office resource providers are disabled.");
        }
        /// <summary>
        /// Mutable counters shared by ValidateXml and ValidateImage calls that receive the same
        /// instance. Each call adds to the totals rather than starting over.
        /// </summary>
        private sealed class XmlBudget
        {
            public int Nodes, Cells, Slides, Sheets, Objects;
            public long SlidePixels;
            public long ImagePixels;
            public bool HasExpectedContentType;
        }
    }
}
