/*
 * Init-only record carrying a file preview's kind, text, language, two flags and an array of
 * sheets.
 */
namespace SybeNix.WebMvcApplication.Code.Attachments;

public sealed record FilePreviewDocument
{
    /// <summary>
    /// Defaults to "unsupported" when an object initializer leaves it unset.
    /// </summary>
    public string Kind { get; init; } = "unsupported";

    public string Text { get; init; }

    public string Language { get; init; }

    public bool Truncated { get; init; }

    public bool Tail { get; init; }

    public FilePreviewSheet[] Sheets { get; init; } = [];
}
