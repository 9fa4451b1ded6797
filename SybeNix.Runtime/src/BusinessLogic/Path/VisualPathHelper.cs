using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Path;

/// <summary>
/// Helper for building paths.
/// </summary>
public static class VisualPathHelper
{
    /// <summary>
    /// Default path separator for arrows. Used inside richtext and normal text.
    /// </summary>
    public static string VisualPathSeparator =>
        "»";

    /// <summary>
    /// Path separator char for arrows.
    /// </summary>
    public static char VisualPathSeparatorChar =>
        '»';

    /// <summary>
    /// Appends a title to a path.
    /// </summary>
    /// <param name="parent">Parent path.</param>
    /// <param name="title">Title to append.</param>
    /// <returns>Appended title.</returns>
    public static string Append(string parent, string title) =>
        $"{parent} {(string.IsNullOrEmpty(parent) ? string.Empty : VisualPathSeparator)} {title}".Trim();

    /// <summary>
    /// Returns the path unchanged when prefix is null or does not match; otherwise strips the
    /// prefix and any leading or trailing separators and spaces, so "A » B" relative to "A" gives
    /// "B".
    /// </summary>
    internal static string RelativeTo(string path, string prefix)
    {
        if (prefix == null || !path.StartsWith(prefix))
        {
            return path;
        }

        return path.Substring(prefix.Length).Trim(VisualPathSeparatorChar, ' ');
    }

    /// <summary>
    /// Trims the path from the end.
    /// </summary>
    /// <param name="text">Text that might contain path separator chars.</param>
    /// <returns>Trimmed text.</returns>
    public static string TrimEnd(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        // Trims twice because a trailing separator may be followed or preceded by spaces, e.g. "A
        // » B » " first loses the space, then the separator, then the space before it.
        return text.TrimEnd().TrimEnd(VisualPathSeparator.ToArray()).TrimEnd().TrimEnd(VisualPathSeparator.ToArray());
    }
}
