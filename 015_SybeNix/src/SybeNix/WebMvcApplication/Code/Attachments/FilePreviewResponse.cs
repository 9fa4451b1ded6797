using System.Text;
using ClosedXML.Excel;
using Microsoft.AspNetCore.StaticFiles;

namespace SybeNix.WebMvcApplication.Code.Attachments;

/// <summary>
/// The preview of a file as the browser's preview renderer reads it ("kind" and its data): text-like
/// files as text (at most 1 MiB, flagged when cut), workbooks as tables, images, audio, video and PDF
/// by their content URL, anything else as a download.
/// </summary>
public static class FilePreviewResponse
{
    private const int MaxTextBytes = 1024 * 1024;
    private const int MaxTableRows = 500;
    private const int MaxTableColumns = 50;

    private static readonly FileExtensionContentTypeProvider ContentTypes = new();

    private static readonly Dictionary<string, string> TextLanguages = new(StringComparer.OrdinalIgnoreCase)
    {
        [".txt"] = "text", [".log"] = "text", [".csv"] = "csv", [".json"] = "json", [".xml"] = "xml",
        [".md"] = "markdown", [".html"] = "html", [".htm"] = "html", [".feature"] = "gherkin",
        [".yaml"] = "yaml", [".yml"] = "yaml", [".sql"] = "sql", [".cs"] = "csharp", [".js"] = "javascript", [".css"] = "css"
    };

    public static object Read(Stream source, string fileName, string contentUrl, ILogger logger, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        string extension = Path.GetExtension(fileName ?? string.Empty);
        try
        {
            if (TextLanguages.TryGetValue(extension, out string language))
            {
                var buffer = new byte[MaxTextBytes + 1];
                int length = 0, read;
                while (length < buffer.Length && (read = source.Read(buffer, length, buffer.Length - length)) > 0)
                    length += read;
                bool truncated = length > MaxTextBytes;
                return new { kind = "text", language, text = Encoding.UTF8.GetString(buffer, 0, Math.Min(length, MaxTextBytes)), truncated };
            }
            if (extension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                using var workbook = new XLWorkbook(source);
                return new
                {
                    kind = "table",
                    sheets = workbook.Worksheets.Select(sheet => new
                    {
                        name = sheet.Name,
                        rows = sheet.RangeUsed()?.Rows().Take(MaxTableRows)
                            .Select(row => row.Cells().Take(MaxTableColumns).Select(cell => cell.GetFormattedString()).ToArray())
                            .ToArray() ?? []
                    }).ToArray()
                };
            }
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            // An unreadable file is offered for download instead of failing the preview.
            logger.LogWarning(exception, "Preview of '{FileName}' failed.", fileName);
            return new { kind = "download", contentUrl };
        }
        string? mediaType = MediaContentType(fileName ?? string.Empty);
        return mediaType is null
            ? new { kind = "download", contentUrl }
            : new { kind = mediaType == "application/pdf" ? "pdf" : mediaType[..mediaType.IndexOf('/')], contentUrl };
    }

    /// <summary>
    /// The content type of an image, audio, video or PDF file; null for any other file.
    /// </summary>
    public static string? MediaContentType(string fileName) =>
        ContentTypes.TryGetContentType(fileName, out string? contentType)
            && (contentType.StartsWith("image/", StringComparison.Ordinal) || contentType.StartsWith("audio/", StringComparison.Ordinal)
                || contentType.StartsWith("video/", StringComparison.Ordinal) || contentType == "application/pdf")
            ? contentType
            : null;

    /// <summary>
    /// A previewed file runs nothing and is not cached: no sniffing, no scripts, no storing.
    /// </summary>
    public static void Secure(HttpResponse response)
    {
        response.Headers.XContentTypeOptions = "nosniff";
        response.Headers.ContentSecurityPolicy = "default-src 'none'; img-src 'self' data:; media-src 'self'; style-src 'unsafe-inline'; sandbox";
        response.Headers.CacheControl = "private, no-store";
    }
}
