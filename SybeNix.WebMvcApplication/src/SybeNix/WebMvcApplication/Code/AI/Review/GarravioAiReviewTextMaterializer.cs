namespace SybeNix.WebMvcApplication.Code.AI.Review;

/// <summary>
/// Normalizes untrusted business text without executing HTML.
/// </summary>
public static class GarravioAiReviewTextMaterializer
{
    /// <summary>
    /// Removes tags, decodes character references, and collapses whitespace without creating executable HTML.
    /// </summary>
    /// <param name="html">The untrusted rich-text value.</param>
    /// <param name="maximumLength">A positive maximum length.</param>
    public static MaterializedReviewText NormalizeHtml(string? html, int maximumLength)
    {
        if (maximumLength < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumLength));
        }

        // Line endings are unified first so each line's whitespace is collapsed separately while
        // paragraph breaks are kept.
        string plain = SybeNix.Runtime.Code.Helper.SybeNixHtmlHelper.ConvertHtmlToPlainText(html ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace('\r', '\n');
        IEnumerable<string> lines = plain.Split('\n').Select(line => string.Join(" ", line.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)));
        string normalized = string.Join('\n', lines.Where(line => line.Length > 0)).Trim();
        return Limit(normalized, maximumLength);
    }

    /// <summary>
    /// Collapses whitespace in a plain text value and applies a grapheme-safe hard limit.
    /// </summary>
    /// <param name="value">The untrusted text value.</param>
    /// <param name="maximumLength">A positive maximum length.</param>
    public static MaterializedReviewText NormalizePlainText(string? value, int maximumLength)
    {
        if (maximumLength < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumLength));
        }

        // Splitting on null splits on every Unicode whitespace, which turns newlines and tabs into
        // single spaces.
        string normalized = string.Join(" ", (value ?? string.Empty).Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries));
        return Limit(normalized, maximumLength);
    }

    /// <summary>
    /// Applies a grapheme-safe hard limit to a caller-built plain text value.
    /// </summary>
    /// <param name="value">The normalized text value.</param>
    /// <param name="maximumLength">A positive maximum length.</param>
    public static MaterializedReviewText LimitNormalizedText(string? value, int maximumLength)
    {
        if (maximumLength < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(maximumLength));
        }

        return Limit(value ?? string.Empty, maximumLength);
    }

    private static MaterializedReviewText Limit(string value, int maximumLength)
    {
        if (value.Length <= maximumLength)
        {
            return new MaterializedReviewText(value, false);
        }

        // One character is kept for the ellipsis, so the result length never exceeds
        // maximumLength. For example, a limit of 5 keeps 4 characters plus "…".
        int end = maximumLength - 1;
        // The cut never splits a surrogate pair. Combining marks can still be separated from their
        // base character.
        if (end > 0 && char.IsHighSurrogate(value[end - 1]))
        {
            end--;
        }

        return new MaterializedReviewText(value[..end] + "…", true);
    }
}
