/*
 * Turns free text into sets of lowercased word tokens, strips suffixes and drops stop words, then
 * scores two such sets with the Dice coefficient. Tokenize hands each token to AddToken, which
 * calls NormalizeToken, and Compare works on the sets this produces.
 */
using System.Text;

namespace SybeNix.WebMvcApplication.Code.Text;

internal static class TestCaseWordSimilarity
{
    /// <summary>
    /// German and English stop words, checked after suffix stripping.
    /// </summary>
    static readonly HashSet<string> StopWords = new(StringComparer.Ordinal)
    {
        "a", "an", "and", "auf", "aus", "bei", "das", "dem", "den", "der", "des",
        "die", "ein", "eine", "einer", "für", "im", "in", "is", "ist", "mit", "of",
        "oder", "the", "to", "und", "von", "wird", "zu"
    };

    /// <summary>
    /// Order matters because the first matching suffix wins, so "ern" is tried before "er" and
    /// "en".
    /// </summary>
    static readonly string[] TokenSuffixes = ["ern", "em", "en", "er", "es", "e", "s"];

    /// <summary>
    /// Returns -1 if either set is empty and 1 for equal sets; otherwise 2·common/(left+right),
    /// rounded to four places, e.g. sets of 3 and 4 tokens sharing 2 give 4/7 = 0.5714.
    /// </summary>
    internal static double Compare(HashSet<string> left, HashSet<string> right)
    {
        if (left.Count == 0 || right.Count == 0)
            return -1;
        if (left.SetEquals(right))
            return 1;
        var common = left.Count(right.Contains);
        return Math.Round((2.0 * common) / (left.Count + right.Count), 4, MidpointRounding.AwayFromZero);
    }

    internal static HashSet<string> Tokenize(string? value, bool includeSingleDigits = false)
    {
        var result = new HashSet<string>(StringComparer.Ordinal);
        var token = new StringBuilder();
        // FormKC folds compatibility forms such as full-width letters before the characters are
        // classified.
        var normalized = (value ?? string.Empty).Normalize(NormalizationForm.FormKC);
        foreach (var character in normalized)
        {
            if (char.IsLetterOrDigit(character))
            {
                token.Append(char.ToLowerInvariant(character));
                continue;
            }
            AddToken(result, token, includeSingleDigits);
        }
        AddToken(result, token, includeSingleDigits);
        return result;
    }

    static void AddToken(ISet<string> destination, StringBuilder token, bool includeSingleDigits)
    {
        // A single character is dropped unless includeSingleDigits is set and that character is a
        // digit.
        if (token.Length >= 2 || (includeSingleDigits && token.Length == 1 && char.IsDigit(token[0])))
        {
            var normalized = NormalizeToken(token.ToString());
            if (!StopWords.Contains(normalized))
                destination.Add(normalized);
        }
        token.Clear();
    }

    static string NormalizeToken(string value)
    {
        foreach (var suffix in TokenSuffixes)
            if (value.Length - suffix.Length >= 4 && value.EndsWith(suffix, StringComparison.Ordinal))
                return value[..^suffix.Length];
        return value;
    }
}
