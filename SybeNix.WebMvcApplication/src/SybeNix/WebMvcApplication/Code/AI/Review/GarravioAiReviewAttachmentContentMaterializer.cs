/*
 * Turns authorized review attachments into bounded text entries for an AI review. Materialize
 * removes duplicate Ids, sorts by Id, keeps at most four entries and shares an 8,000-character
 * budget across them, passing each call to MaterializeOne a cap of at most 4,000. MaterializeOne
 * builds a display name, checks that the managed file lies directly in its managed root, extracts
 * text through the injected extractor and joins a JSON metadata object with that text. Any
 * shortening, unsupported extraction or extraction note marks the entry as truncated.
 * CreateManagedFileReference is a separate static helper that builds the file reference without
 * reading the file.
 */
using Microsoft.Extensions.Logging;
using RuntimeWebMain.AI;
using RuntimeWebMain.AI.ProjectKnowledge.Content;
using System.Globalization;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Code.AI.Review;

/// <summary>
/// Materializes attachment labels and bounded contents after first-level authorization.
/// </summary>
public sealed class GarravioAiReviewAttachmentContentMaterializer
{
    public const int MaximumAttachments = 4;
    /// <summary>
    /// Each attachment's cap is also reduced to whatever remains of the total budget. For example,
    /// two entries of 4,000 characters use up all 8,000, so a third entry gets nothing.
    /// </summary>
    public const int MaximumContentCharactersPerAttachment = 4_000;
    public const int MaximumTotalContentCharacters = 8_000;
    private const int MaximumDisplayNameCharacters = 500;
    private const int MaximumMetadataCharacters = 1_000;
    private readonly ProjectContentExtractor _contentExtractor;
    private readonly ILogger<GarravioAiReviewAttachmentContentMaterializer>? _logger;

    /// <summary>
    /// Initializes attachment content materialization.
    /// </summary>
    /// <param name="contentExtractor">The optional bounded content extractor.</param>
    /// <param name="logger">The optional handled diagnostics logger.</param>
    public GarravioAiReviewAttachmentContentMaterializer(
        ProjectContentExtractor? contentExtractor = null,
        ILogger<GarravioAiReviewAttachmentContentMaterializer>? logger = null)
    {
        _logger = logger;
        // When no extractor is supplied, a default one is created, so _contentExtractor is never
        // null.
        _contentExtractor = contentExtractor ?? new ProjectContentExtractor();
    }

    /// <summary>
    /// Creates bounded content refinements in stable attachment order.
    /// </summary>
    /// <param name="values">The first-level authorized attachment metadata.</param>
    /// <param name="outputLanguage">The exact language identifier requested for generated context labels.</param>
    /// <param name="cancellationToken">The request cancellation token.</param>
    public AiReviewAttachmentContentMaterialization Materialize(IEnumerable<AiReviewAttachmentValue> values, string? outputLanguage, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(values);
        // GroupBy keeps the first value seen for each Id. Sorting by Id afterwards makes the
        // output order independent of the input order.
        var ordered = values.GroupBy(value => value.Id).Select(group => group.First()).OrderBy(value => value.Id).ToArray();
        // More than four distinct Ids means that Take below drops some of them, so the result is
        // flagged as truncated from the start.
        bool isTruncated = ordered.Length > MaximumAttachments;
        int remainingCharacters = MaximumTotalContentCharacters;
        var contents = new List<AiReviewAttachmentContent>();

        foreach (AiReviewAttachmentValue value in ordered.Take(MaximumAttachments))
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Stops once the shared budget is spent. An entry can never be longer than its cap,
            // because the final NormalizePlainText limits it, so remainingCharacters reaches zero
            // but never goes below it.
            if (remainingCharacters <= 0)
            {
                isTruncated = true;
                break;
            }

            AiReviewAttachmentContent content = MaterializeOne(
                value,
                outputLanguage,
                Math.Min(MaximumContentCharactersPerAttachment, remainingCharacters),
                cancellationToken);
            remainingCharacters -= content.Content.Length;
            isTruncated |= content.IsTruncated;
            contents.Add(content);
        }

        return new AiReviewAttachmentContentMaterialization(contents, isTruncated);
    }

    /// <summary>
    /// Builds a <see cref="FileInfo"/> from an already bounded root and file name without reading content.
    /// </summary>
    /// <param name="managedRoot">The managed attachment root.</param>
    /// <param name="fileName">The persisted managed file name.</param>
    /// <param name="isDynamicallyLinked">A value indicating whether the attachment references an external URI.</param>
    public static FileInfo? CreateManagedFileReference(DirectoryInfo managedRoot, string? fileName, bool isDynamicallyLinked)
    {
        // External links and blank names give no reference. Only a path object is built, so a file
        // that does not exist still gets a FileInfo.
        if (isDynamicallyLinked || string.IsNullOrWhiteSpace(fileName))
        {
            return null;
        }

        try
        {
            return new FileInfo(Path.Combine(managedRoot.FullName, fileName));
        }
        catch (Exception exception) when (exception is ArgumentException or NotSupportedException)
        {
            // Passes a null logger because this static helper has no injected logger.
            AiHandledExceptionLogger.Log(null, exception, "An invalid managed AI review attachment path was rejected.");
            return null;
        }
    }

    private AiReviewAttachmentContent MaterializeOne(
        AiReviewAttachmentValue attachment,
        string? outputLanguage,
        int maximumCharacters,
        CancellationToken cancellationToken)
    {
        // GetSafeFileName keeps only the last path segment, so "docs/report.pdf" becomes
        // "report.pdf".
        MaterializedReviewText fileName = GarravioAiReviewTextMaterializer.NormalizePlainText(
            GetSafeFileName(attachment.FileName),
            MaximumDisplayNameCharacters);
        MaterializedReviewText displayName = GarravioAiReviewTextMaterializer.NormalizePlainText(
            attachment.DisplayName,
            MaximumDisplayNameCharacters);
        if (string.IsNullOrEmpty(displayName.Value))
        {
            displayName = fileName;
        }

        // Falls back from the display name to the file name and then to a generated label. The
        // label is English only for an exact case-insensitive "en": "EN" gives "Attachment 7",
        // while "en-US" or null gives "Anhang 7".
        if (string.IsNullOrEmpty(displayName.Value))
        {
            displayName = new MaterializedReviewText(
                string.Equals(outputLanguage, "en", StringComparison.OrdinalIgnoreCase)
                    ? $"Attachment {attachment.Id}"
                    : $"Anhang {attachment.Id}",
                false);
        }

        MaterializedReviewText remarks = GarravioAiReviewTextMaterializer.NormalizePlainText(
            attachment.Remarks,
            MaximumMetadataCharacters);
        // Content is read only for a managed, non-linked file that lies directly under its root.
        // This flag also decides whether a file size is reported.
        bool canReadManagedFile = !attachment.IsDynamicallyLinked
                                  && attachment.ManagedFile is not null
                                  && IsWithinManagedRoot(attachment.ManagedFile, attachment.ManagedRoot);
        ProjectContentExtraction extraction = Extract(attachment, canReadManagedFile, cancellationToken);
        // The metadata is serialized whole, before any limit is applied. fileSizeBytes is 0 when
        // the file may not be read or cannot be measured.
        string metadata = JsonSerializer.Serialize(new
        {
            fileName = fileName.Value,
            remarks = remarks.Value,
            mediaKind = extraction.MediaKind,
            fileSizeBytes = canReadManagedFile ? GetSafeFileLength(attachment.ManagedFile) : 0L,
            lastModifiedUtc = attachment.DateModified.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture),
            contentExtracted = extraction.IsSupported && !string.IsNullOrWhiteSpace(extraction.Text),
            extractionNotes = extraction.Notes
        });
        // Math.Max keeps the limit positive, because NormalizePlainText throws for any value below
        // 1.
        MaterializedReviewText extractedText = GarravioAiReviewTextMaterializer.NormalizePlainText(
            extraction.Text,
            Math.Max(1, maximumCharacters));
        string raw = string.IsNullOrEmpty(extractedText.Value)
            ? metadata
            : $"{metadata}\nextractedText={extractedText.Value}";
        // NormalizePlainText collapses all whitespace, so the "\n" before extractedText becomes a
        // single space. With a cap of 4,000, 300 characters of metadata and 4,000 of text, about
        // 4,315 characters are cut to 3,999 plus "…", which drops the end of the text.
        MaterializedReviewText normalized = GarravioAiReviewTextMaterializer.NormalizePlainText(raw, maximumCharacters);
        // Unsupported media and any extraction note also count as truncation, because the model
        // then sees less than the whole file.
        bool isTruncated = fileName.IsTruncated
                           || displayName.IsTruncated
                           || remarks.IsTruncated
                           || extractedText.IsTruncated
                           || normalized.IsTruncated
                           || !extraction.IsSupported
                           || extraction.Notes.Count > 0;
        return new AiReviewAttachmentContent(attachment.Id, displayName.Value, normalized.Value, isTruncated);
    }

    private ProjectContentExtraction Extract(AiReviewAttachmentValue attachment, bool canReadManagedFile, CancellationToken cancellationToken)
    {
        // These checks run in order, so the first failing condition decides the reported reason.
        // An external link wins over a missing file.
        if (attachment.IsDynamicallyLinked)
        {
            return ProjectContentExtraction.Unsupported("external_link", AiRuntimeLocalization.ContentExternalLinkNotRead);
        }

        if (attachment.ManagedFile is null)
        {
            return ProjectContentExtraction.Unsupported("missing", AiRuntimeLocalization.ContentFileMissing);
        }

        if (!canReadManagedFile)
        {
            return ProjectContentExtraction.Unsupported("outside_managed_storage", AiRuntimeLocalization.ContentOutsideManagedStorage);
        }

        try
        {
            return _contentExtractor.Extract(attachment.ManagedFile, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so that it ends the request instead of being reported as an
            // unreadable file.
            throw;
        }
        catch (Exception exception)
        {
            AiHandledExceptionLogger.Log(_logger, exception, "An AI review attachment could not be materialized; no file content was logged.");
            // Only the exception's type name goes into the note, never its message.
            return ProjectContentExtraction.Unsupported("unreadable", AiRuntimeLocalization.ContentUnreadable(exception.GetType().Name));
        }
    }

    private static bool IsWithinManagedRoot(FileInfo file, DirectoryInfo? managedRoot)
    {
        if (managedRoot is null)
        {
            return false;
        }

        try
        {
            // GetFullPath resolves relative segments such as "..". The file's parent directory
            // must then equal the root, ignoring case, so a root of /data rejects /data/a/b.pdf
            // because its parent is /data/a.
            string rootPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(managedRoot.FullName));
            string filePath = Path.GetFullPath(file.FullName);
            string parentPath = Path.TrimEndingDirectorySeparator(Path.GetDirectoryName(filePath) ?? string.Empty);
            if (!string.Equals(parentPath, rootPath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Reparse-point checks apply only to a file or root that exists. A root that does not
            // exist still passes.
            if (file.Exists && file.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                return false;
            }

            return !managedRoot.Exists || !managedRoot.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }
        catch (Exception exception) when (exception is ArgumentException or IOException or UnauthorizedAccessException)
        {
            AiHandledExceptionLogger.Log(null, exception, "An AI review attachment failed the managed-root validation.");
            return false;
        }
    }

    private static long GetSafeFileLength(FileInfo file)
    {
        try
        {
            // Refresh discards any cached state so that Exists and Length reflect the file as it
            // is now.
            file.Refresh();
            return file.Exists ? file.Length : 0L;
        }
        catch (IOException exception)
        {
            AiHandledExceptionLogger.Log(null, exception, "An AI review attachment length could not be read.");
            return 0L;
        }
        catch (UnauthorizedAccessException exception)
        {
            AiHandledExceptionLogger.Log(null, exception, "Access to an AI review attachment length was denied.");
            return 0L;
        }
    }

    private static string? GetSafeFileName(string? fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            return null;
        }

        try
        {
            return Path.GetFileName(fileName);
        }
        catch (ArgumentException exception)
        {
            AiHandledExceptionLogger.Log(null, exception, "An invalid AI review attachment file name was rejected.");
            return null;
        }
    }
}
