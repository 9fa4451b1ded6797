/*
 * Builds a bounded, read-only preview of an uploaded file, choosing a path from the file name's
 * extension: media kinds return only a kind label, log and source-like files become text, CSV and
 * TSV become one table, and ZIP, XLSX, DOCX and PPTX packages become an entry listing, sheet
 * tables or paragraph text. Text paths decode a byte window of the stream and cap lines, while
 * package paths first validate the ZIP central directory, then load XML parts through one
 * PackageBudget that caps per-part and total expanded size and total output characters. Every path
 * except media needs a readable, seekable stream, and limits surface as Truncated rather than
 * errors where possible.
 */
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Microsoft.VisualBasic.FileIO;

namespace SybeNix.WebMvcApplication.Code.Attachments;

public static class FilePreviewReader
{
    /// <summary>
    /// Maps a lower-cased extension to the language label put on a text preview; any extension
    /// found here is read as text from the start, and the comparer also accepts mixed-case keys.
    /// </summary>
    static readonly Dictionary<string, string> TextLanguages = new(StringComparer.OrdinalIgnoreCase)
    {
        [".txt"] = "text",
        [".json"] = "json",
        [".xml"] = "xml",
        [".html"] = "html",
        [".htm"] = "html",
        [".svg"] = "xml",
        [".md"] = "markdown",
        [".markdown"] = "markdown",
        [".cs"] = "csharp",
        [".csx"] = "csharp",
        [".java"] = "java",
        [".sql"] = "sql",
        [".js"] = "javascript",
        [".mjs"] = "javascript",
        [".ts"] = "typescript",
        [".tsx"] = "typescript",
        [".jsx"] = "javascript",
        [".css"] = "css",
        [".scss"] = "css",
        [".py"] = "python",
        [".ps1"] = "powershell",
        [".sh"] = "bash",
        [".bat"] = "text",
        [".cmd"] = "text",
        [".ini"] = "text",
        [".cfg"] = "text",
        [".conf"] = "text",
        [".config"] = "xml",
        [".yaml"] = "yaml",
        [".yml"] = "yaml",
        [".toml"] = "text",
        [".c"] = "c",
        [".h"] = "c",
        [".cpp"] = "cpp",
        [".hpp"] = "cpp",
        [".resx"] = "xml"
    };

    /// <summary>
    /// Serves as both the byte window ReadText decodes (524288 bytes) and the total character
    /// allowance PackageBudget.Display gives out across one package.
    /// </summary>
    const int MaxTextBytes = 0x80000;
    const int MaxLines = 3000;
    /// <summary>
    /// Packages larger than this are not opened at all; Read returns an empty document flagged as
    /// truncated.
    /// </summary>
    const long MaxPackageBytes = 16777216;
    const int MaxEntries = 2000;
    /// <summary>
    /// Per-part and whole-package caps on declared uncompressed sizes, checked once against the
    /// central directory and again as each XML part is loaded.
    /// </summary>
    const int MaxEntryBytes = 8388608;
    const long MaxExpandedBytes = 33554432;
    static readonly XNamespace SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    static readonly XNamespace RelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    static readonly XNamespace PackageRelationshipNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";

    /// <summary>
    /// Holds limits shared by every part read from one package, so all sheets, slides and cells
    /// draw on the same size and character allowances; create one per package and pass it along.
    /// </summary>
    sealed class PackageBudget(CancellationToken cancellationToken)
    {
        /// <summary>
        /// Running sum of the declared uncompressed lengths of the parts loaded so far.
        /// </summary>
        long _expanded;

        public int OutputCharacters { get; set; }
        public bool Truncated { get; set; }

        /// <summary>
        /// Returns the single entry whose full name matches exactly, parsed as XML; an optional
        /// part that is missing yields an empty document with no root, so callers see no
        /// descendants.
        /// </summary>
        public XDocument Load(System.IO.Compression.ZipArchive archive, string name, bool required = true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Taking two is enough to tell one match from a duplicate name, which is rejected as
            // ambiguous.
            var entries = archive.Entries.Where(entry => entry.FullName == name).Take(2).ToArray();
            if (entries.Length == 0 && !required) return new XDocument();
            if (entries.Length != 1) throw new InvalidDataException("Missing or ambiguous spreadsheet part.");
            var entry = entries[0];
            // The size is checked before anything is decompressed; for example, with 30 MiB
            // already loaded, a 4 MiB part breaks the 32 MiB total even though it is under the 8
            // MiB part limit.
            if (entry.Length > MaxEntryBytes || entry.Length < 0 || _expanded + entry.Length > MaxExpandedBytes) throw new InvalidDataException("Spreadsheet expanded-size limit exceeded.");
            _expanded += entry.Length;
            using var source = entry.Open();
            // The checked cast raises OverflowException for a length too big for int, which
            // ReadPackage wraps as invalid data.
            using var buffer = new MemoryStream(checked((int)entry.Length));
            var chunk = new byte[8192];
            int read;
            // Each read asks for at most one byte more than the declared length still allows, so a
            // part that inflates past its header size is caught: with 100 declared bytes already
            // buffered, the next request is for 1 byte, and any byte returned throws below.
            while ((read = source.Read(chunk, 0, (int)Math.Min(chunk.Length, entry.Length - buffer.Length + 1))) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (buffer.Length + read > entry.Length) throw new InvalidDataException("Invalid spreadsheet part size.");
                buffer.Write(chunk, 0, read);
            }
            buffer.Position = 0;
            // DTDs are prohibited and no resolver is set, so nothing outside this part is fetched
            // during parsing.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, MaxCharactersInDocument = MaxEntryBytes, MaxCharactersFromEntities = 0 };
            using var reader = XmlReader.Create(buffer, settings);
            return XDocument.Load(reader);
        }

        /// <summary>
        /// Cuts a value to at most 4096 characters and to what is left of the package-wide
        /// allowance, marking the preview as truncated when anything is dropped; with 523000
        /// characters used, a 5000-character value keeps 1288.
        /// </summary>
        public string Display(string value)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var available = Math.Max(0, MaxTextBytes - OutputCharacters);
            var count = Math.Min(value.Length, Math.Min(4096, available));
            if (count < value.Length) Truncated = true;
            OutputCharacters += count;
            return value[..count];
        }
    }

    public static FilePreviewDocument Read(Stream source, string fileName) => Read(source, fileName, CancellationToken.None);

    /// <summary>
    /// Dispatches on the extension; media files are labeled without reading the stream, and an
    /// unknown extension or a stream that cannot be read and seeked gives an empty document.
    /// </summary>
    public static FilePreviewDocument Read(Stream source, string fileName, CancellationToken cancellationToken)
    {
        var extension = Path.GetExtension(fileName).ToLowerInvariant();
        var log = IsLogFile(fileName, extension);
        // A log-like name wins over a media extension, so such files never get a binary kind.
        var binaryKind = log ? null : extension switch
        {
            ".pdf" => "pdf",
            ".png" or ".jpg" or ".gif" or ".bmp" or ".jpeg" or ".webp" or ".avif" => "image",
            ".mp4" or ".ogv" or ".mov" or ".webm" => "video",
            ".mp3" or ".ogg" or ".wav" or ".m4a" or ".flac" => "audio",
            _ => null
        };
        if (binaryKind != null) return new FilePreviewDocument { Kind = binaryKind };
        if (!source.CanRead || !source.CanSeek) return new();
        cancellationToken.ThrowIfCancellationRequested();
        // Log files are read from their end so the newest lines are shown.
        if (log) return ReadText(source, "log", true, cancellationToken);
        if (extension is ".csv" or ".tsv") return ReadDelimited(source, extension, cancellationToken);
        if (TextLanguages.TryGetValue(extension, out var language)) return ReadText(source, language, false, cancellationToken);
        if (extension is ".xlsx" or ".zip" or ".docx" or ".pptx")
        {
            // The stream length is compared before any ZIP parsing, so oversized packages cost
            // nothing to reject.
            if (source.Length > MaxPackageBytes) return new FilePreviewDocument { Truncated = true };
            return ReadPackage(source, extension, cancellationToken);
        }
        return new();
    }

    /// <summary>
    /// Treats .log and .err as logs, and also names with ".log." inside, such as "app.log.1",
    /// unless the extension is a compressed or archive format like "app.log.gz".
    /// </summary>
    static bool IsLogFile(string fileName, string extension)
    {
        if (extension is ".log" or ".err") return true;
        if (extension is ".gz" or ".xz" or ".7z" or ".br" or ".gzip" or ".zstd" or ".bz2" or ".zst" or ".zip" or ".rar" or ".tgz") return false;
        return Path.GetFileName(fileName).Contains(".log.", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Decodes at most MaxTextBytes of the stream, from the start or, when tail is set, from the
    /// end, and returns empty when the decoded text holds a NUL character, which marks the content
    /// as binary.
    /// </summary>
    static FilePreviewDocument ReadText(Stream source, string language, bool tail, CancellationToken cancellationToken)
    {
        source.Position = 0;
        Span<byte> prefix = stackalloc byte[3];
        var read = source.ReadAtLeast(prefix, 3, false);
        // A UTF-16 byte-order mark picks little- or big-endian UTF-16; any other content, with or
        // without a UTF-8 mark, is decoded as UTF-8.
        var encoding = read >= 2 && prefix[0] == 0xff && prefix[1] == 0xfe ? Encoding.Unicode
            : read >= 2 && prefix[0] == 0xfe && prefix[1] == 0xff ? Encoding.BigEndianUnicode : Encoding.UTF8;
        var wide = encoding != Encoding.UTF8;
        // Bytes to skip at the start: two for a UTF-16 mark, three for the UTF-8 mark EF BB BF,
        // otherwise none.
        var signature = wide ? 2 : read == 3 && prefix[0] == 0xef && prefix[1] == 0xbb && prefix[2] == 0xbf ? 3 : 0;
        // In tail mode the window begins MaxTextBytes before the end but never inside the
        // signature.
        var start = tail ? Math.Max(signature, source.Length - MaxTextBytes) : signature;
        // UTF-16 needs the window to start on a code-unit boundary; for a 600001-byte UTF-16 file
        // the tail start 75713 lies an odd 75711 bytes past the mark, so it moves to 75714.
        if (wide && (start - signature) % 2 != 0) start++;
        source.Position = start;
        var bytes = new byte[Math.Min(MaxTextBytes, source.Length - start)];
        source.ReadExactly(bytes);
        cancellationToken.ThrowIfCancellationRequested();
        var offset = 0;
        // Starting mid-file in UTF-8 can land inside a character, so leading continuation bytes
        // (10xxxxxx) are skipped up to the next character start.
        if (!wide && start > signature) while (offset < bytes.Length && (bytes[offset] & 0xc0) == 0x80) offset++;
        var count = bytes.Length - offset;
        // An odd trailing byte cannot form a UTF-16 code unit and is left out.
        if (wide) count -= count % 2;
        var value = encoding.GetString(bytes, offset, count);
        if (value.Contains('\0')) return new();
        // True when the content after the signature is longer than the bytes actually read.
        var truncated = source.Length - signature > bytes.Length;
        var lines = value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        // A tail window almost always begins partway through a line, so that first partial line is
        // dropped.
        if (tail && start > signature && lines.Length > 1) lines = lines.Skip(1).ToArray();
        // Over 3000 lines, a tail preview keeps the last lines and a head preview the first.
        if (lines.Length > MaxLines) { truncated = true; lines = tail ? lines.TakeLast(MaxLines).ToArray() : lines.Take(MaxLines).ToArray(); }
        return new FilePreviewDocument { Kind = "text", Text = string.Join("\n", lines), Language = language, Truncated = truncated, Tail = tail };
    }

    /// <summary>
    /// Parses the decoded text as records into a single table of at most 200 rows and 50 columns,
    /// named "CSV" or "TSV".
    /// </summary>
    static FilePreviewDocument ReadDelimited(Stream source, string extension, CancellationToken cancellationToken)
    {
        var text = ReadText(source, "text", false, cancellationToken);
        // An empty result from ReadText, such as binary content, is passed back unchanged.
        if (text.Text is not { } value) return text;
        // TSV always splits on tabs; CSV guesses from the text.
        var delimiter = extension == ".tsv" ? '\t' : DetectCsvDelimiter(value);
        using var parser = new TextFieldParser(new StringReader(value)) { TrimWhiteSpace = false };
        parser.SetDelimiters(delimiter.ToString());
        var rows = new List<string[]>();
        var truncated = text.Truncated;
        try
        {
            while (rows.Count < 200 && !parser.EndOfData)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var row = parser.ReadFields();
                // When the text was cut short, the record that reaches its end may be incomplete,
                // so it is dropped rather than shown.
                if (text.Truncated && parser.EndOfData) break;
                truncated |= row.Length > 50;
                rows.Add(row.Length > 50 ? row[..50] : row);
            }
        }
        catch (MalformedLineException exception)
        {
            // A malformed record is tolerated only as the last one of cut-off text, where the cut
            // may have split a quoted field; anywhere else it is invalid data.
            if (!text.Truncated || !parser.EndOfData) throw new InvalidDataException("Invalid delimited record.", exception);
        }
        // Reading stopped before the end of the text, as after 200 rows, also counts as
        // truncation.
        return new FilePreviewDocument { Kind = "table", Sheets = [new FilePreviewSheet(extension[1..].ToUpperInvariant(), rows.ToArray())], Truncated = truncated || !parser.EndOfData };
    }

    /// <summary>
    /// Returns the first comma, semicolon or tab found outside double quotes, or a comma if there
    /// is none; for "a,b";c it returns the semicolon.
    /// </summary>
    static char DetectCsvDelimiter(string text)
    {
        var quoted = false;
        foreach (var character in text)
        {
            // Each quote toggles the state, so a doubled quote inside a quoted field leaves it
            // unchanged.
            if (character == '"') quoted = !quoted;
            else if (!quoted && character is ',' or ';' or '\t') return character;
        }
        return ',';
    }

    /// <summary>
    /// Extracts paragraph text, one line per paragraph, from a DOCX body or from PPTX slides in the
    /// order the presentation lists them, all drawn through the shared budget.
    /// </summary>
    static FilePreviewDocument ReadOfficeText(System.IO.Compression.ZipArchive archive, string extension, PackageBudget budget)
    {
        var lines = new List<string>();

        // Each paragraph's text runs are joined without separators; once 3000 lines or the
        // character allowance are reached, the rest is skipped and the budget is flagged as
        // truncated.
        void AppendParagraphs(XDocument document, XNamespace ns)
        {
            foreach (var paragraph in document.Descendants(ns + "p"))
            {
                if (lines.Count >= MaxLines || budget.OutputCharacters >= MaxTextBytes) { budget.Truncated = true; return; }
                lines.Add(budget.Display(string.Concat(paragraph.Descendants(ns + "t").Select(text => text.Value))));
            }
        }

        if (extension == ".docx")
        {
            XNamespace wordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            var document = budget.Load(archive, "word/document.xml", required: true);
            if (document.Root?.Name != wordNamespace + "document") throw new InvalidDataException("Invalid word-processing document.");
            AppendParagraphs(document, wordNamespace);
        }
        else
        {
            XNamespace presentationNamespace = "http://schemas.openxmlformats.org/presentationml/2006/main";
            XNamespace drawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
            var presentation = budget.Load(archive, "ppt/presentation.xml", required: true);
            if (presentation.Root?.Name != presentationNamespace + "presentation") throw new InvalidDataException("Invalid presentation document.");
            var relationships = budget.Load(archive, "ppt/_rels/presentation.xml.rels", required: true);
            // Each slide id is resolved through the presentation's relationship part to a slide
            // file.
            foreach (var slide in presentation.Descendants(presentationNamespace + "sldId"))
            {
                if (lines.Count >= MaxLines || budget.OutputCharacters >= MaxTextBytes) { budget.Truncated = true; break; }
                var id = (string?)slide.Attribute(RelationshipNamespace + "id");
                // The id must match exactly one relationship, and the id attribute must exist, or
                // the document is rejected.
                var candidates = relationships.Descendants(PackageRelationshipNamespace + "Relationship").Where(item => (string?)item.Attribute("Id") == id).Take(2).ToArray();
                if (id == null || candidates.Length != 1) throw new InvalidDataException("Invalid presentation relationship.");
                var relationship = candidates[0]; var target = (string?)relationship.Attribute("Target") ?? "";
                // Only internal slide relationships whose target is a plain path under "slides/"
                // are followed; parent segments, backslashes, colons, percent signs, queries and
                // fragments are refused.
                if ((string?)relationship.Attribute("TargetMode") == "External" || !((string?)relationship.Attribute("Type") ?? "").EndsWith("/slide", StringComparison.Ordinal) ||
                    !target.StartsWith("slides/", StringComparison.Ordinal) || target.Contains("..") || target.Contains('\\') || target.Contains(':') ||
                    target.Contains('%') || target.Contains('?') || target.Contains('#')) throw new InvalidDataException("Unsafe presentation relationship.");
                // Slide text lives in DrawingML paragraphs, hence the drawing namespace rather
                // than the presentation one.
                AppendParagraphs(budget.Load(archive, "ppt/" + target, required: true), drawingNamespace);
            }
        }
        return new FilePreviewDocument { Kind = "text", Text = string.Join("\n", lines), Language = "text", Truncated = budget.Truncated };
    }

    /// <summary>
    /// Validates the ZIP directory, then opens the archive, leaving the caller's stream open, and
    /// routes by extension.
    /// </summary>
    static FilePreviewDocument ReadPackage(Stream source, string extension, CancellationToken cancellationToken)
    {
        // Office packages also get the total declared uncompressed size checked here; plain ZIPs
        // are only listed, so their sizes are not capped.
        CheckDirectoryBounds(source, extension != ".zip", cancellationToken);
        source.Position = 0;
        using var archive = new System.IO.Compression.ZipArchive(source, System.IO.Compression.ZipArchiveMode.Read, true);
        // The opened archive's entry count is checked again against the same 2000 limit.
        if (archive.Entries.Count > MaxEntries) throw new InvalidDataException("Preview archive entry limit exceeded.");
        if (extension == ".zip")
        {
            // Lists the first 500 entries as name, uncompressed size and compressed size, with
            // sizes formatted in the invariant culture and names cut to 1024 characters.
            var rows = archive.Entries.Take(500).Select(entry => new[]
            {
                entry.FullName.Length <= 1024 ? entry.FullName : entry.FullName[..1024],
                entry.Length.ToString(System.Globalization.CultureInfo.InvariantCulture),
                entry.CompressedLength.ToString(System.Globalization.CultureInfo.InvariantCulture)
            }).ToArray();
            // Truncated when entries beyond 500 exist or any listed name was shortened.
            return new FilePreviewDocument { Kind = "archive", Sheets = [new FilePreviewSheet("", rows)],
                Truncated = archive.Entries.Count > 500 || archive.Entries.Take(500).Any(entry => entry.FullName.Length > 1024) };
        }
        try
        {
            var budget = new PackageBudget(cancellationToken);
            return extension == ".xlsx" ? ReadSpreadsheet(archive, budget) : ReadOfficeText(archive, extension, budget);
        }
        catch (Exception exception) when (exception is XmlException or ArgumentException or OverflowException)
        {
            // XML, argument and overflow failures from malformed parts are reported uniformly as
            // invalid data.
            throw new InvalidDataException("Invalid preview package.", exception);
        }
    }

    /// <summary>
    /// Finds the end-of-central-directory record and walks every central-directory header to
    /// confirm the directory is single-disk, in bounds, and sized exactly as declared, before the
    /// archive is opened.
    /// </summary>
    static void CheckDirectoryBounds(Stream source, bool spreadsheet, CancellationToken cancellationToken)
    {
        // The record is 22 bytes plus a comment of up to 65535 bytes, so it must lie within this
        // many bytes of the end.
        var tailLength = (int)Math.Min(source.Length, 0xffff + 22L);
        if (tailLength < 22) throw new InvalidDataException("Missing ZIP directory.");
        source.Position = source.Length - tailLength;
        var tail = new byte[tailLength];
        source.ReadExactly(tail);
        for (var offset = tailLength - 22; offset >= 0; offset--)
        {
            // Scanning backward, a candidate counts only when its comment length makes it end
            // exactly at the end of the file.
            if (BitConverter.ToUInt32(tail, offset) != 0x06054b50 || offset + 22 + BitConverter.ToUInt16(tail, offset + 20) != tailLength) continue;
            var disk = BitConverter.ToUInt16(tail, offset + 4);
            var startDisk = BitConverter.ToUInt16(tail, offset + 6);
            var records = BitConverter.ToUInt16(tail, offset + 10);
            var entriesOnDisk = BitConverter.ToUInt16(tail, offset + 8);
            var size = BitConverter.ToUInt32(tail, offset + 12);
            var position = BitConverter.ToUInt32(tail, offset + 16);
            // The directory must fit before the record; for a 1000-byte file whose record sits at
            // 978, a directory at 900 may be at most 78 bytes.
            if (disk != 0 || startDisk != 0 || records != entriesOnDisk || records > MaxEntries || size > 0x400000 || position + (long)size > source.Length - tailLength + offset)
                throw new InvalidDataException("Unsupported ZIP directory bounds.");
            source.Position = position;
            var header = new byte[46];
            long uncompressed = 0;
            var directoryEnd = position + (long)size;
            // Each header has a 46-byte fixed part followed by a name, extra field and comment
            // whose lengths are read from the header and skipped.
            for (var index = 0; index < records; index++)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (source.Position + header.Length > directoryEnd) throw new InvalidDataException("Invalid ZIP directory size.");
                source.ReadExactly(header);
                if (BitConverter.ToUInt32(header, 0) != 0x02014b50) throw new InvalidDataException("Invalid ZIP directory entry.");
                // The declared uncompressed sizes are summed from the fixed headers.
                uncompressed += BitConverter.ToUInt32(header, 24);
                if (spreadsheet && uncompressed > MaxExpandedBytes) throw new InvalidDataException("Spreadsheet expanded-size limit exceeded.");
                var entrySize = BitConverter.ToUInt16(header, 28) + BitConverter.ToUInt16(header, 30) + BitConverter.ToUInt16(header, 32);
                if (source.Position + entrySize > directoryEnd) throw new InvalidDataException("Invalid ZIP directory bounds.");
                source.Position += entrySize;
            }
            // After the declared number of headers, the walk must land exactly on the directory's
            // declared end.
            if (source.Position != directoryEnd) throw new InvalidDataException("Invalid ZIP directory count.");
            return;
        }
        throw new InvalidDataException("Missing ZIP directory.");
    }

    /// <summary>
    /// Turns up to 10 worksheets into tables of up to 200 rows and 50 columns, resolving shared
    /// strings and inline strings, with each cell text and sheet name passing through the budget.
    /// </summary>
    static FilePreviewDocument ReadSpreadsheet(System.IO.Compression.ZipArchive archive, PackageBudget budget)
    {
        var workbook = budget.Load(archive, "xl/workbook.xml", required: true);
        var relationships = budget.Load(archive, "xl/_rels/workbook.xml.rels", required: true);
        // Shared strings are optional; without them the list is empty, so any shared-string cell
        // fails the index check.
        var strings = budget.Load(archive, "xl/sharedStrings.xml", required: false);
        var shared = strings.Descendants(SpreadsheetNamespace + "si")
            .Select(item => string.Concat(item.Descendants(SpreadsheetNamespace + "t").Select(text => text.Value))).ToArray();
        var sheets = workbook.Descendants(SpreadsheetNamespace + "sheet").ToArray();
        if (sheets.Length == 0) throw new InvalidDataException("Spreadsheet has no sheets.");
        var result = new List<FilePreviewSheet>();
        // Set before the loop, so sheets beyond the first ten mark the preview as truncated.
        budget.Truncated = sheets.Length > 10;
        foreach (var sheet in sheets.Take(10))
        {
            var id = (string?)sheet.Attribute(RelationshipNamespace + "id");
            // As for slides, the sheet's id must match exactly one workbook relationship.
            var candidates = relationships.Descendants(PackageRelationshipNamespace + "Relationship").Where(item => (string?)item.Attribute("Id") == id).Take(2).ToArray();
            if (id == null || candidates.Length != 1) throw new InvalidDataException("Invalid spreadsheet relationship.");
            var relationship = candidates[0]; var target = (string?)relationship.Attribute("Target") ?? "";
            // External targets, non-worksheet types and targets with backslashes, colons, queries
            // or fragments are refused before the path is resolved.
            if ((string?)relationship.Attribute("TargetMode") == "External" || !((string?)relationship.Attribute("Type") ?? "").EndsWith("/worksheet", StringComparison.Ordinal) ||
                target.Contains('\\') || target.Contains(':') || target.Contains('?') || target.Contains('#')) throw new InvalidDataException("Unsafe spreadsheet relationship.");
            var worksheet = budget.Load(archive, ResolveSheetPath(target), required: true);
            var rows = new List<string[]>();
            foreach (var row in worksheet.Descendants(SpreadsheetNamespace + "row"))
            {
                // The 201st row stops the sheet and marks the preview truncated.
                if (rows.Count == 200) { budget.Truncated = true; break; }
                var cells = new SortedDictionary<int, string>(); var sequential = 0;
                foreach (var cell in row.Elements(SpreadsheetNamespace + "c"))
                {
                    // Cells without a reference take the column after the previous cell, and
                    // referenced cells move that counter forward.
                    var columnIndex = ColumnIndex((string?)cell.Attribute("r"), sequential);
                    sequential = columnIndex + 1;
                    // Columns past the 50th are dropped but still advance the counter.
                    if (columnIndex >= 50) { budget.Truncated = true; continue; }
                    var value = (string?)cell.Element(SpreadsheetNamespace + "v") ?? "";
                    if ((string?)cell.Attribute("t") == "s")
                    {
                        // The index must be plain digits within the shared list.
                        if (!int.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var shareIndex) || shareIndex < 0 || shareIndex >= shared.Length)
                            throw new InvalidDataException("Invalid shared-string index.");
                        value = shared[shareIndex];
                    }
                    else if ((string?)cell.Attribute("t") == "inlineStr")
                    {
                        value = string.Concat(cell.Elements(SpreadsheetNamespace + "is").Descendants(SpreadsheetNamespace + "t").Select(text => text.Value));
                    }
                    cells[columnIndex] = budget.Display(value);
                }
                // Cells are spread into a dense row sized by the highest column, with gaps filled
                // by empty strings; cells at A and C give a three-element row with an empty
                // middle, and a repeated column keeps its later value.
                var cellsArray = new string[cells.Count == 0 ? 0 : cells.Keys.Max() + 1];
                Array.Fill(cellsArray, "");
                    foreach (var (index, value) in cells) cellsArray[index] = value;
                    rows.Add(cellsArray);
            }
            result.Add(new FilePreviewSheet(budget.Display((string?)sheet.Attribute("name") ?? ""), rows.ToArray()));
        }
        return new FilePreviewDocument { Kind = "table", Sheets = result.ToArray(), Truncated = budget.Truncated };
    }

    /// <summary>
    /// Resolves a workbook relationship target to a package path; relative targets start from
    /// "xl/", a leading slash starts from the package root, and "." and empty segments are ignored.
    /// </summary>
    static string ResolveSheetPath(string target)
    {
        var parts = new List<string>();
        foreach (var part in (target.StartsWith('/') ? target[1..] : "xl/" + target).Split('/'))
        {
            if (part is "" or ".") continue;
            if (part == "..")
            {
                // A ".." that would climb above the package root is rejected.
                if (parts.Count == 0) throw new InvalidDataException("Invalid spreadsheet part path.");
                parts.RemoveAt(parts.Count - 1);
            }
            else parts.Add(part);
        }
        var path = string.Join("/", parts);
        // The resolved path must lie under "xl/worksheets/"; for example, "worksheets/sheet1.xml"
        // becomes "xl/worksheets/sheet1.xml", while "../x.xml" resolves to "x.xml" and is refused.
        if (!path.StartsWith("xl/worksheets/", StringComparison.Ordinal)) throw new InvalidDataException("Spreadsheet part is outside the worksheet folder.");
        return path;
    }

    /// <summary>
    /// Converts a reference such as "AB12" into a zero-based column, or returns the fallback when
    /// no reference is given.
    /// </summary>
    static int ColumnIndex(string? reference, int fallback)
    {
        if (string.IsNullOrEmpty(reference)) return fallback;
        var value = 0;
        var index = 0;
        while (index < reference.Length && reference[index] is >= 'A' and <= 'Z')
        {
            // Uppercase letters are read in bijective base 26: "AB" gives 1, then 1 × 26 + 2 = 28,
            // and a column above 16384 is refused.
            value = checked(value * 26 + reference[index++] - 'A' + 1);
            if (value > 16384) throw new InvalidDataException("Invalid spreadsheet column.");
        }
        // At least one letter must be followed by a positive row number written only in digits, so
        // a lowercase reference or one without a row is rejected.
        if (index == 0 || !int.TryParse(reference[index..], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var row) || row <= 0)
            throw new InvalidDataException("Invalid spreadsheet cell reference.");
        // Column 28 becomes index 27.
        return value - 1;
    }
}
