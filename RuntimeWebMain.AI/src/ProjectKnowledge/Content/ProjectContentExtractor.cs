using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

namespace RuntimeWebMain.AI.ProjectKnowledge.Content;

/// <summary>
/// Pulls plain text out of one project file within ProjectContentLimits: text formats are read as
/// they are, Office Open XML packages (docx, xlsx, pptx) by the text runs of their parts. Other
/// formats are reported as unsupported.
/// </summary>
public sealed class ProjectContentExtractor
{
    private static readonly string[] TextExtensions = [".txt", ".md", ".csv", ".tsv", ".log", ".json", ".xml", ".html", ".htm", ".yaml", ".yml", ".feature", ".sql", ".ini"];

    public ProjectContentExtraction Extract(FileInfo file, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(file);
        string extension = file.Extension.ToLowerInvariant();
        if (!file.Exists)
            return ProjectContentExtraction.Unsupported("missing", "Die Datei ist nicht vorhanden.");
        if (file.Length > ProjectContentLimits.MaximumFileBytes)
            return ProjectContentExtraction.Unsupported("too_large", "Die Datei ist für die Textauswertung zu groß.");

        if (TextExtensions.Contains(extension))
            return Bounded(File.ReadAllText(file.FullName), "text");
        return extension switch
        {
            ".docx" => ExtractPackage(file, "word/", "w:t", "document", cancellationToken),
            ".xlsx" => ExtractPackage(file, "xl/", "t", "spreadsheet", cancellationToken),
            ".pptx" => ExtractPackage(file, "ppt/slides/", "a:t", "presentation", cancellationToken),
            _ => ProjectContentExtraction.Unsupported(extension.TrimStart('.'), "Dieses Dateiformat wird nicht als Text ausgewertet.")
        };
    }

    private static ProjectContentExtraction ExtractPackage(FileInfo file, string partPrefix, string textElement, string mediaKind, CancellationToken cancellationToken)
    {
        using ZipArchive archive = ZipFile.OpenRead(file.FullName);
        if (archive.Entries.Count > ProjectContentLimits.MaximumArchiveEntries)
            return ProjectContentExtraction.Unsupported(mediaKind, "Das Dokument enthält zu viele Teile.");

        var text = new StringBuilder();
        long expanded = 0;
        foreach (ZipArchiveEntry entry in archive.Entries
            .Where(entry => entry.FullName.StartsWith(partPrefix, StringComparison.Ordinal) && entry.FullName.EndsWith(".xml", StringComparison.Ordinal))
            .OrderBy(entry => entry.FullName, StringComparer.Ordinal))
        {
            cancellationToken.ThrowIfCancellationRequested();
            expanded += entry.Length;
            if (expanded > ProjectContentLimits.MaximumExpandedBytes)
                return ProjectContentExtraction.Unsupported(mediaKind, "Das Dokument ist entpackt zu groß.");
            using Stream stream = entry.Open();
            using XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == textElement)
                {
                    // Reading the content moves on to the next node already.
                    text.Append(reader.ReadElementContentAsString()).Append(' ');
                    continue;
                }
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName is "p" or "row" or "si")
                    text.AppendLine();
                reader.Read();
            }
            if (text.Length > ProjectContentLimits.MaximumExtractedCharacters)
                break;
        }
        return Bounded(text.ToString(), mediaKind);
    }

    private static ProjectContentExtraction Bounded(string text, string mediaKind)
    {
        text = text.Trim();
        return text.Length <= ProjectContentLimits.MaximumExtractedCharacters
            ? new ProjectContentExtraction(true, text, mediaKind, [])
            : new ProjectContentExtraction(true, text[..ProjectContentLimits.MaximumExtractedCharacters], mediaKind, ["Der Text wurde gekürzt."]);
    }
}
