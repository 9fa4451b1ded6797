namespace SybeNix.RuntimeBase.Code.Sys;

/// <summary>
/// The languages the product's texts and AI outputs are written in.
/// </summary>
public static class ProductLanguageTags
{
    public static IReadOnlyList<string> SupportedLanguageTags { get; } = ["de", "en"];

    /// <summary>
    /// The supported tag of a language or culture name, ignoring case and region ("de-AT" gives
    /// "de"); null when the language is not supported.
    /// </summary>
    public static string? Match(string? language)
    {
        var neutral = (language ?? string.Empty).Split('-', '_')[0];
        return SupportedLanguageTags.FirstOrDefault(tag => tag.Equals(neutral, StringComparison.OrdinalIgnoreCase));
    }
}
