/*
 * Converts a restricted subset of HTML into plain text and turns plain text back into that markup.
 * TryRead parses the markup with HtmlAgilityPack and walks it recursively through ReadChildren,
 * which accepts only text nodes and attribute-free div, p and br elements. Encode splits text into
 * lines, HTML-encodes each line and joins the lines with `<br>`, so "a\nb" encodes to "a<br>b" and
 * reads back as "a\nb".
 */
using System;
using System.Linq;

using HtmlAgilityPack;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>Converts simple div/p/br markup to plain text and plain text back to markup.</summary>
    internal static class LibraryTableText
    {
        internal static bool TryRead(string raw, out string text)
        {
            // The out value is set before any early return, so callers see an empty string on both
            // success and failure.
            text = "";
            // Null, empty or whitespace-only input counts as valid and yields empty text.
            if (string.IsNullOrWhiteSpace(raw)) return true;
            if (raw.Length > 700_000) return false;
            var doc = new HtmlDocument();
            doc.LoadHtml(raw);
            // Any markup that HtmlAgilityPack reports as malformed is rejected, not repaired.
            if (doc.ParseErrors.Any()) return false;
            var output = new System.Text.StringBuilder();
            if (!ReadChildren(doc.DocumentNode, output, 0)) return false;
            text = output.ToString();
            return true;
        }
        private static bool ReadChildren(HtmlNode parent, System.Text.StringBuilder output, int depth)
        {
            // Nesting deeper than 32 levels fails the whole read, which bounds the recursion.
            if (depth > 32) return false;
            // Set after a div or p has been read. It makes the next non-blank text start on a new
            // line, and whitespace-only text right after a block is dropped.
            var emittedText = false;
            foreach (var node in parent.ChildNodes)
            {
                if (node.NodeType == HtmlNodeType.Text)
                {
                    var decoded = System.Net.WebUtility.HtmlDecode(node.InnerText);
                    if (!emittedText || !string.IsNullOrWhiteSpace(decoded))
                    {
                        if (emittedText) output.Append('\n');
                        output.Append(decoded.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\u00A0', ' '));
                        emittedText = false;
                    }
                }
                else if (node.NodeType != HtmlNodeType.Element || node.HasAttributes || node.Name is not ("div" or "p" or "br"))
                    return false;
                else
                {
                    // Begins a new line before a div, a p, or a br that follows a block, unless
                    // the output already ends with one. Example: "<div>a</div><div>b</div>" reads
                    // as "a\nb".
                    if ((emittedText || node.Name != "br") && output.Length > 0 && output[^1] != '\n') output.Append('\n');
                    if (node.Name == "br")
                    {
                        if (!emittedText) output.Append('\n');
                        emittedText = false;
                    }
                    else
                    {
                        if (!ReadChildren(node, output, depth + 1)) return false;
                        emittedText = true;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// `value` must not be null. Empty input gives an empty string, and "a\r\nb" gives
        /// "a&lt;br&gt;b".
        /// </summary>
        internal static string Encode(string value, bool markdown = false)
        {
            var lines = value.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            return string.Join("<br>", lines.Select(line =>
            {
                var encoded = System.Net.WebUtility.HtmlEncode(line);
                if (!markdown) return encoded;
                // In markdown mode these characters become numeric character references, so "a*b"
                // turns into "a&#42;b" and is not read as markdown syntax.
                const string dangerous = @"*#_[]()!`~+-=|:.";
                encoded = string.Concat(encoded.Select((ch, i) =>
                    dangerous.IndexOf(ch) >= 0 && !(ch == '#' && i > 0 && encoded[i - 1] == '&') ? $"&#{(int)ch};" : ch.ToString()));
                return encoded;
            }));
        }
    }
}
