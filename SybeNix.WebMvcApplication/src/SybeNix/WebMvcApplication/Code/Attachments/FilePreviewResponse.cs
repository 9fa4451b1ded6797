using Microsoft.AspNetCore.StaticFiles;

namespace SybeNix.WebMvcApplication.Code.Attachments;

/// <summary>
/// The preview of a file as the browser's preview renderer reads it: FilePreviewReader's document
/// with the URL of the file's content, the response headers of a previewed file, and the content
/// types of files the browser shows itself.
/// </summary>
public static class FilePreviewResponse
{
    private static readonly FileExtensionContentTypeProvider ContentTypes = new();

    /// <summary>
    /// A file that cannot be read is previewed as unsupported instead of failing the request.
    /// </summary>
    public static object Read(Stream source, string fileName, string contentUrl, ILogger logger, CancellationToken cancellationToken = default)
    {
        FilePreviewDocument document;
        try
        {
            document = FilePreviewReader.Read(source, fileName ?? string.Empty, cancellationToken);
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            logger.LogWarning(exception, "Preview of '{FileName}' failed.", fileName);
            document = new FilePreviewDocument();
        }
        return new
        {
            kind = document.Kind,
            text = document.Text,
            language = document.Language,
            truncated = document.Truncated,
            tail = document.Tail,
            sheets = document.Sheets,
            contentUrl
        };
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
