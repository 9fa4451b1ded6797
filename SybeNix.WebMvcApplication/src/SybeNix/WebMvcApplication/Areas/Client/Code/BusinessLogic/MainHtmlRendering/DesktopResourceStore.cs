/*
 * Checks uploaded main-window HTML and image files, sanitizes the HTML, and stores the result in a
 * size-limited in-memory cache under a random 64-character hex token that Get later looks up. Put
 * first checks identity fields, counts and lengths. It then passes each file through IsSafeName
 * and IsBoundedImage, and the running byte total it builds becomes the cache entry's charged size.
 * IsBoundedImage relies on ImageContentType and reads only image headers. Shared gives one
 * process-wide instance whose cache is released by Dispose.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System.Security.Cryptography;
using System.Text;
using SybeNix.RuntimeClientServerShared.CommunicationModels.MainHtmlRendering;
using SybeNix.RuntimeClientServerShared.Helpers;
using SybeNix.WebMvcApplication.Code.AI.Api;

namespace SybeNix.WebMvcApplication.Areas.Client.Code.BusinessLogic.MainHtmlRendering;

/// <summary>
/// Bounded transient storage for packaged main-window HTML and its revalidated resources.
/// Stored resource names are attacker-influenced; never use them as filesystem paths.
/// </summary>
public sealed class DesktopResourceStore : IDisposable
{
    /// <summary>
    /// One instance serves the whole process, so every caller shares the same cache and size
    /// budget.
    /// </summary>
    public static DesktopResourceStore Shared { get; } = new();

    /// <summary>
    /// With SizeLimit set, every Set must carry a Size. Put charges entries by its byte totals, and
    /// once about 128 MiB is charged the cache may not keep a new entry.
    /// </summary>
    private readonly MemoryCache _cache = new(new MemoryCacheOptions { SizeLimit = 128L * 1024 * 1024 });
    /// <summary>
    /// These are the per-file and per-upload byte caps. MaxHtmlChars counts UTF-16 characters,
    /// which Put charges at two bytes each.
    /// </summary>
    public const int MaxFileBytes = 8 * 1024 * 1024;
    public const int MaxTotalBytes = 24 * 1024 * 1024;
    public const int MaxHtmlChars = 2 * 1024 * 1024;

    public sealed record Entry(
      string ProjectUnique,
      int UserId,
      string SessionId,
      string Html,
      IReadOnlyDictionary<string, DesktopResourceFileModel> Files,
      string ReportImageRoot = null,
      DesktopReportImageManifest ReportImages = null);

    public string Put(DesktopResourceUploadModel request, DesktopReportImageManifest reportImages = null)
    {
        if (string.IsNullOrEmpty(request.SessionID) || !Guid.TryParse(request.ProjectUnique, out _)
          || request.ProjectUserID <= 0)
        {
            throw new UnauthorizedAccessException(DesktopPreviewText.Get("LoginRequired"));
        }
        if (request.Files == null || request.Files.Length > 256 || request.Html?.Length > MaxHtmlChars)
        {
            throw new ArgumentException(DesktopPreviewText.Get("Limit"));
        }
        // A report image root is accepted only on its own: a fully qualified path of at most 1024
        // characters, with no HTML and an empty file list.
        if (request.ReportImageRoot != null && (request.ReportImageRoot.Length > 1024
          || !Path.IsPathFullyQualified(request.ReportImageRoot) || request.Html != null || request.Files.Length != 0))
        {
            throw new ArgumentException(DesktopPreviewText.Get("InvalidPath"));
        }
        if (request.ReportImageRoot != null && reportImages == null)
        {
            throw new UnauthorizedAccessException(DesktopPreviewText.Get("LoginRequired"));
        }
        // Keys ignore case, so names that differ only by case count as duplicates, and TryAdd then
        // fails the upload.
        var files = new Dictionary<string, DesktopResourceFileModel>(StringComparer.OrdinalIgnoreCase);
        // The total starts with the HTML at two bytes per char plus the manifest's StorageSize.
        // For example, 1,000 chars and no manifest start at 2,000, so the 24 MiB cap covers HTML,
        // images and manifest together.
        long total = (request.Html?.Length ?? 0) * 2L + (reportImages?.StorageSize ?? 0);
        foreach (DesktopResourceFileModel file in request.Files)
        {
            if (!IsSafeName(file.Name) || file.Content == null || file.Content.Length > MaxFileBytes
                || file.OriginalPath?.Length > 1024 || !IsBoundedImage(file.Content) || !files.TryAdd(file.Name, file))
            {
                throw new ArgumentException(DesktopPreviewText.Get("InvalidImage"));
            }
            total += file.Content.Length;
            if (total > MaxTotalBytes) throw new ArgumentException(DesktopPreviewText.Get("Limit"));
        }
        // The 32 random bytes become 64 uppercase hex characters, the length that Get requires.
        string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
        var entry = new Entry(request.ProjectUnique, request.ProjectUserID, request.SessionID,
          DesktopHtmlSanitizer.Sanitize(request.Html), files, request.ReportImageRoot, reportImages);
        // Entries expire two hours after insertion whether or not they are read. Size is at least
        // 1024, so even an empty upload takes cache room.
        _cache.Set(token, entry, new MemoryCacheEntryOptions
        {
            AbsoluteExpirationRelativeToNow = TimeSpan.FromHours(2),
            Size = Math.Max(1024, total)
        });
        // At the size limit the cache can drop the entry instead of storing it, so reading it back
        // is how Put learns whether it was kept. A miss is reported as a limit error.
        if (!_cache.TryGetValue(token, out _)) throw new ArgumentException(DesktopPreviewText.Get("Limit"));
        return token;
    }

    public Entry Get(string token)
    {
        // A token of any length other than 64 returns null without a lookup. A null token throws
        // on Length.
        return token.Length == 64 && _cache.TryGetValue(token, out Entry entry) ? entry : null;
    }

    public static bool IsSafeName(string name)
    {
        // Accepts 1–160 characters drawn from ASCII letters, digits, '-', '.' and '_', apart from
        // "." and "..". Such names contain no path separators.
        return !string.IsNullOrWhiteSpace(name) && name.Length <= 160 && name is not ("." or "..")
          && name.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '.' or '_');
    }

    public static string ImageContentType(ReadOnlySpan<byte> data)
    {
        // Compares the leading bytes against fixed signatures and returns the matching MIME
        // string, or null if none match. Each test first checks a minimum length so the slices
        // stay in range.
        return data.Length >= 8 && data[..8].SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 })
          ? "image/png" : data.Length >= 3 && data[0] == 255 && data[1] == 216 && data[2] == 255 ? "image/jpeg"
          : data.Length >= 6 && (data[..6].SequenceEqual("GIF87a"u8) || data[..6].SequenceEqual("GIF89a"u8)) ? "image/gif"
          : data.Length >= 14 && data[..2].SequenceEqual("BM"u8) ? "image/bmp"
          : data.Length >= 12 && data[..4].SequenceEqual("RIFF"u8) && data[8..12].SequenceEqual("WEBP"u8) ? "image/webp" : null;
    }

    // A compressed PNG can decode to gigabytes (decompression bomb). Verify the header type and the resulting
    // bitmap dimensions before anything decodes the pixels.
    internal static bool IsBoundedImage(byte[] data)
    {
        // Data with no recognized signature fails here, before any codec is created.
        if (ImageContentType(data) == null) return false;
        using var stream = new MemoryStream(data, false);
        // SKCodec.Create returns null for data it cannot parse, and the property pattern below
        // treats null as failure.
        using var codec = SkiaSharp.SKCodec.Create(stream);
        // Each side must be 1–10000 and the pixel count at most 16,000,000. So 4000×4000
        // (16,000,000) passes, while 5000×4000 (20,000,000) fails.
        return codec is { Info.Width: > 0 and <= 10000, Info.Height: > 0 and <= 10000 }
          && (long)codec.Info.Width * codec.Info.Height <= 16_000_000L;
    }

    public void Dispose() { _cache.Dispose(); }
}
