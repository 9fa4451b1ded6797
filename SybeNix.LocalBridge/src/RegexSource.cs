/*
 * Source-generated, culture-invariant patterns for validating tokens, targets and extensions and
 * for finding placeholders.
 */
using System.Text.RegularExpressions;

namespace SybeNix.LocalBridge;

internal static partial class RegexSource
{
    [GeneratedRegex(@"^[A-Za-z0-9_-]{43}$", RegexOptions.CultureInvariant)]
    internal static partial Regex SessionToken();

    [GeneratedRegex(@"^[A-Za-z][A-Za-z0-9._-]{0,63}$", RegexOptions.CultureInvariant)]
    internal static partial Regex Target();

    /// <summary>
    /// Unanchored, so it finds each {{name}} inside a string.
    /// </summary>
    [GeneratedRegex(@"\{\{(?<name>[A-Za-z][A-Za-z0-9._-]{0,63})\}\}", RegexOptions.CultureInvariant)]
    internal static partial Regex Placeholder();

    /// <summary>
    /// Lowercase only, dot included, 2 to 17 characters; ".pdf" matches, ".PDF" does not.
    /// </summary>
    [GeneratedRegex(@"^\.[a-z0-9][a-z0-9._-]{0,15}$", RegexOptions.CultureInvariant)]
    internal static partial Regex Extension();
}
