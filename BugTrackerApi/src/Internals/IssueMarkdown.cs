/*
 * Turns issue text that contains any of a fixed set of HTML tags into Markdown-style text, and
 * returns text without such tags unchanged. The steps run in order: links become Markdown links,
 * formatting tags become line breaks or emphasis markers, and the remaining listed tags are
 * stripped before entities are decoded once.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace BugTrackerApi.Internals;

internal static partial class IssueMarkdown
{
    internal static string Convert(string value)
    {
        return HtmlTags().IsMatch(value) ? ConvertHtml(value) : value;
    }

    private static string ConvertHtml(string value)
    {
        value = HtmlLinks().Replace(
            value,
            match =>
            {
                // The label is decoded to escape brackets and then encoded again so that the final
                // decode restores it only once: "a &amp;lt; b" ends as "a &lt; b", and a decoded
                // "<" cannot be taken for a tag.
                string label = WebUtility.HtmlEncode(EscapeLinkLabel(WebUtility.HtmlDecode(HtmlTags().Replace(match.Groups["label"].Value, ""))));
                // Only absolute http or https targets become links. Any other target leaves just
                // the label.
                return Uri.TryCreate(WebUtility.HtmlDecode(match.Groups["target"].Value), UriKind.Absolute, out Uri target) &&
                    (target.Scheme == "https" || target.Scheme == "http") ?
                        $"[{label}](<{target.AbsoluteUri}>)" :
                        label;
            });
        // This runs before the final stripping, which would otherwise remove these tags. An
        // opening li starts a "- " bullet and a closing li ends the line.
        value = HtmlFormatting().Replace(
            value,
            match => match.Groups["tag"].Value.ToLowerInvariant() switch
            {
                "br" or "tr" or "ul" or "ol" or "div" => "\n",
                "p" => "\n\n",
                "li" => match.Groups["close"].Success ? "\n" : "\n- ",
                "strong" or "b" => "**",
                "em" or "i" => "*",
                "code" => "`",
                "td" or "th" => " ",
                _ => "",
            });
        return WebUtility.HtmlDecode(HtmlTags().Replace(value, "")).Trim();
    }

    /// <summary>
    /// Backslashes are doubled first. Otherwise the backslashes added before brackets would be
    /// doubled too: "]" would become "\\\]" instead of "\]".
    /// </summary>
    internal static string EscapeLinkLabel(string label)
    {
        return label
            .Replace("\\", "\\\\", StringComparison.Ordinal)
            .Replace("[", "\\[", StringComparison.Ordinal)
            .Replace("]", "\\]", StringComparison.Ordinal);
    }

    /// <summary>
    /// The href must be quoted, and the label ends at the first closing a tag.
    /// </summary>
    [GeneratedRegex(
        "<a\\b[^>]*?href\\s*=\\s*[\"'](?<target>[^\"']+)[\"'][^>]*>(?<label>.*?)</a\\s*>",
        RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.NonBacktracking)]
    private static partial Regex HtmlLinks();

    [GeneratedRegex(
        "<(?<close>/)?(?<tag>br|div|tr|ul|ol|p|li|strong|b|em|i|code|td|th)\\b[^>]*>",
        RegexOptions.IgnoreCase | RegexOptions.NonBacktracking)]
    private static partial Regex HtmlFormatting();

    /// <summary>
    /// Only the listed tag names match, so other angle-bracket text such as "&lt;T&gt;" stays.
    /// </summary>
    [GeneratedRegex(
        "</?(?:a|b|br|blockquote|body|code|div|em|font|h[1-6]|head|html|i|img|li|ol|p|pre|s|small|span|strong|sub|sup|table|tbody|td|th|thead|tr|u|ul)\\b[^>]*>",
        RegexOptions.IgnoreCase | RegexOptions.NonBacktracking)]
    private static partial Regex HtmlTags();
}
