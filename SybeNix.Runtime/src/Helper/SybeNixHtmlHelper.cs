/*
 * Turns HTML fragments into plain text, excerpts, emptiness checks and comparisons. Tag removal is
 * a per-character loop. It counts '<' and '>' nesting and asks getHtmlTag whether the current tag
 * is on an allow-list. The public StripHtmlTags then passes what remains to StripIllegalCode,
 * which deletes style and class attributes. GetHtmlExcerpt has two modes: that loop with the text
 * flattened to one line, or ConvertHtmlToPlainText, which maps block tags to line breaks and tabs.
 * Either way it then decodes entities and shortens the result with an ellipsis. The only shared
 * data are two read-only constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using ZetaShortPaths;
using SybeNix.Runtime.Code.Sys;


namespace SybeNix.Runtime.Code.Helper
{
    public static class SybeNixHtmlHelper
    {
        #region Methoden

        /// <summary>
        /// The lazy group returns the content of the first body element only. Input without a
        /// matching body pair is returned unchanged, so plain fragments pass through. Null input
        /// makes Regex.Match throw.
        /// </summary>
        public static string ExtractBody(string fileContent)
        {
            Regex regex = new Regex(".*?<body[^>]*>(.*?)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            Match m     = regex.Match(fileContent);

            if(!m.Success)
            {
                return fileContent;
            }

            string body = m.Groups[1].Value;

            return body;
        }

        public static bool EqualsHtml(string html1, string html2)
        {
            // Both sides are normalized first, so "a\n\nb" and "a\nb" compare equal. After that
            // the comparison is exact and case-sensitive.
            string h1 = SybeNixHtmlHelper.TrimAndRemoveEmptyLines(html1);
            string h2 = SybeNixHtmlHelper.TrimAndRemoveEmptyLines(html2);

            // This check makes null and "" count as equal, which CompareOrdinal alone would not
            // do.
            if(string.IsNullOrEmpty(h1) && string.IsNullOrEmpty(h2)) // beide leer -> passt
            {
                return true;
            }

            return String.CompareOrdinal(h1, h2) == 0;
        }

        public static bool IsHtmlEmpty(string html)
        {
            if(string.IsNullOrEmpty(html))
            {
                return true;
            }

            html = html.Trim();
            if(string.IsNullOrEmpty(html))
            {
                return true;
            }

            // Tags that getHtmlTag matches against SelfContentTagNames are kept. Markup such as a
            // lone image tag therefore leaves text behind and is not reported empty, while
            // "<p></p>" strips to nothing.
            html = stripHtmlTags(html, SelfContentTagNames);
            // Entities become spaces before trimming, so "&nbsp;" alone counts as empty.
            html = stripHtmlEntities(html);
            html = html.Trim();

            return string.IsNullOrEmpty(html);
        }

        /// <summary>
        /// A maxChars of -1 fails the maxChars &gt; 0 test in the overload, so the excerpt is never
        /// shortened.
        /// </summary>
        public static string GetHtmlExcerpt(string html, HtmlExcerptOptions options)
            => GetHtmlExcerpt(html, maxChars: -1, options);

        /// <summary>
        /// Example: with maxChars 10 and a 15-character result, the first 9 characters plus the
        /// one-character ELLIPSIS are returned, 10 characters in total. A maxChars of 1 or less
        /// never truncates, because it must be larger than ELLIPSIS.Length.
        /// </summary>
        public static string GetHtmlExcerpt(string html, int maxChars, HtmlExcerptOptions options)
        {
            if(string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            html = html.Trim();
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Any other HtmlExcerptOptions value takes the else branch, which keeps the paragraph
            // and list structure as line breaks.
            if(options == HtmlExcerptOptions.RemoveCompleteTags)
            {
                // "\r" first becomes "\n" and then every "\n" becomes a space, so "\r\n" turns
                // into two spaces. The whitespace regex below collapses them.
                html = html.Replace('\r', '\n');
                html = html.Replace('\n', ' ');

                html = Regex.Replace(html, @"\s{2,}", " ",               RegexOptions.Singleline);
                // No allow-list is passed here, so every tag is dropped along with its attributes.
                html = stripHtmlTags(html);
                html = stripHtmlEntities(html);

                // Removes anything that again looks like a tag after stripHtmlEntities turned &lt;
                // and &gt; back into angle brackets.
                html = Regex.Replace(html, "<.*?>", " ",               RegexOptions.Singleline);
                // Collapses the spaces left behind where entities and tags were replaced by single
                // spaces.
                html = Regex.Replace(html, @"[ \t]{2,}", " ",               RegexOptions.Singleline);
                html = html.Trim();
            }
            else
            {
                html = ConvertHtmlToPlainText(html);
                html = html.Trim();
            }

            // Both modes end here, so any entity still present is decoded or dropped before
            // truncation measures the length.
            html = replaceHtmlEntities(html);

            if(maxChars > 0 && maxChars > ELLIPSIS.Length && html.Length > maxChars)
            {
                html = html.Substring(0, maxChars - ELLIPSIS.Length) + ELLIPSIS;
            }
            return html;
        }

        /// <summary>
        /// Does a few explicit replacements, then WebUtility.HtmlDecode for all other named and
        /// numeric entities. Anything still shaped like "&amp;word;" afterwards is deleted.
        /// Example: "&amp;amp;lt;" decodes to "&amp;lt;", which the final regex then removes, so
        /// nothing remains of it.
        /// </summary>
        private static string replaceHtmlEntities(string html)
        {
            // Text without '&' cannot hold an entity and is returned at once.
            if(string.IsNullOrEmpty(html) || !html.Contains("&"))
            {
                return html;
            }

            html = html.Replace("&nbsp;", " ");
            html = html.Replace("&auml;", "ä");
            html = html.Replace("&Auml;", "Ä");
            html = html.Replace("&ouml;", "ö");
            html = html.Replace("&Ouml;", "Ö");
            html = html.Replace("&uuml;", "ü");
            html = html.Replace("&Uuml;", "Ü");
            html = html.Replace("&szlig;", "ß");
            html = html.Replace("&lt;", "<");
            html = html.Replace("&gt;", ">");
            html = WebUtility.HtmlDecode(html);

            html = Regex.Replace(html, "&\\w+;", string.Empty, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// Unlike replaceHtmlEntities, this does not decode. Every other "&amp;word;" becomes a
        /// space, so "Tom&amp;amp;Jerry" yields "Tom Jerry".
        /// </summary>
        private static string stripHtmlEntities(string html)
        {
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            html = html.Replace("&nbsp;", " ");
            html = html.Replace("&lt;", "<");
            html = html.Replace("&gt;", ">");

            html = Regex.Replace(html, "&\\w+;", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            return html;
        }

        /// <summary>
        /// pos is the index of the '&lt;'. The method skips whitespace after it and reads the tag
        /// name up to whitespace or '&gt;'. It drops a leading '/' so closing tags match the same
        /// list as opening ones. Example: "&lt;/br&gt;" reads "/BR", which becomes "BR". A null
        /// list always gives false. The whole input is upper-cased on every call.
        /// </summary>
        private static bool getHtmlTag(string html, int pos, ICollection<string> tags)
        {
            pos++;

            if(pos >= html.Length)
            {
                return false;
            }

            html = html.ToUpper();
            for (; pos < html.Length; pos++)
            {
                if(html[pos] == ' ' || html[pos] == '\n' || html[pos] == '\r' || html[pos] == '\t')
                {
                }
                else
                {
                    break;
                }
            }

            string tag = string.Empty;
            while(pos < html.Length && html[pos] != ' ' && html[pos] != '\n' && html[pos] != '\r' && html[pos] != '\t' && html[pos] != '>')
            {
                tag += html[pos++];
            }

            if(tag.IndexOf('/') == 0)
            {
                tag = tag.Substring(1);
            }
            return tags != null && tags.Any(t => t.EqualsNoCase(tag));
        }

        /// <summary>
        /// Passes no allow-list, so getHtmlTag returns false for every tag and all of them are
        /// removed.
        /// </summary>
        private static string stripHtmlTags(string html)
            => stripHtmlTags(html, validTags: null);

        private static string stripHtmlTags(string html, params string[] validTags)
        {
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            // In long input, each inline base64 image value is replaced by "dummy". The
            // per-character loop below, which appends to a string and upper-cases the whole input
            // at each '<', then has a shorter input to walk.
            if(html.Length > 500 && html.Contains("src=\"data:image"))
            {
                html = Regex.Replace(html, "src=\"data:image[^\"]*?\"", "src=\"dummy\"", RegexOptions.Singleline);
            }

            string newHtml = string.Empty;
            int    depth   = 0;
            bool   validTagContentStarting = false;
            for (int i = 0; i < html.Length; i++)
            {
                // Each '<' raises depth and decides whether this tag is kept. Characters are
                // copied only at depth 0 or inside an allowed tag, so text inside removed tags is
                // skipped.
                if(html[i] == '<')
                {
                    depth++;
                    validTagContentStarting = getHtmlTag(html, i, validTags);
                }
                else if(html[i] == '>')
                {
                    depth--;
                    // The closing '>' of a removed tag is not copied. The '>' of an allowed tag
                    // falls through and is copied, so the allowed tag is kept whole.
                    if(!validTagContentStarting)
                    {
                        continue;
                    }
                }

                if(depth == 0 || validTagContentStarting)
                {
                    newHtml += html[i];
                }
            }

            return newHtml;
        }

        /// <summary>
        /// Each Replace runs twice, so a run of up to four newlines or spaces shrinks to one. For
        /// example, "\n\n\n\n" becomes "\n\n" and then "\n". Five in a row leave two behind.
        /// </summary>
        public static string TrimAndRemoveEmptyLines(string s)
        {
            if(string.IsNullOrEmpty(s))
            {
                return s;
            }

            s = s.Replace("\n\n", "\n");
            s = s.Replace("\n\n", "\n");
            s = s.Replace("\r\r", "\r");
            s = s.Replace("\r\r", "\r");
            s = s.Replace("\r\n\r\n", "\r\n");
            s = s.Replace("\r\n\r\n", "\r\n");
            s = s.Replace("  ", " ");
            s = s.Replace("  ", " ");
            s = s.Trim();

            return s;
        }

        /// <summary>
        /// Only "&amp;nbsp;" is handled. All other entities stay as they are.
        /// </summary>
        public static string CleanupHtmlEntities(string text)
        {
            if(string.IsNullOrEmpty(text))
            {
                return text;
            }

            text = text.Replace("&nbsp;", " ");
            return text;
        }

        /// <summary>
        /// Removes all HTML tags from the given string.
        /// </summary>
        /// <param name="html">The HTML string</param>
        public static string StripHtmlTags(string html)
        {
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            // Opening br and p tags become marker digit strings so they outlive tag removal and
            // the flattening of line breaks, and are turned back into line breaks at the end.
            // Because the patterns only need the name right after '<', "<p.*?>" also catches tags
            // such as <pre>.
            html = Regex.Replace(html, "<br.*?>", "273274523745237452", RegexOptions.IgnoreCase);
            html = Regex.Replace(html, "<p.*?>",  "487598437589437589", RegexOptions.IgnoreCase);
            // This calls the public overload with no allow-list, which removes every tag and then
            // runs StripIllegalCode. After that, each br becomes one newline and each p becomes
            // two.
            html = StripHtmlTags(html, validTags: null).Replace("\r\n", " ")
                                      .Replace("\r", " ")
                                      .Replace("\n", " ")
                                      .Replace("  ", " ")
                                      .Replace("  ", " ")
                                      .Replace("273274523745237452", Environment.NewLine)
                                      .Replace("487598437589437589", Environment.NewLine + Environment.NewLine);
            html = html.Trim();

            return html;
        }

        /// <summary>
        /// Removes all HTML tags from the given string.
        /// </summary>
        /// <param name="html">The HTML string</param>
        /// <param name="validTags">Valid HTML tags</param>
        public static string StripHtmlTags(string html, params string[] validTags)
        {
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            string newHtml = string.Empty;
            int    depth   = 0;
            bool   validTagContentStarting = false;
            for (int i = 0; i < html.Length; i++)
            {
                if(html[i] == '<')
                {
                    depth++;
                    validTagContentStarting = getHtmlTag(html, i, validTags);
                }
                else if(html[i] == '>')
                {
                    depth--;
                    if(!validTagContentStarting)
                    {
                        continue;
                    }
                }

                if(depth == 0 || validTagContentStarting)
                {
                    newHtml += html[i];
                }
            }

            newHtml = StripIllegalCode(newHtml);

            return newHtml;
        }

        /// <summary>
        /// Searches an upper-cased copy for "STYLE=" and "CLASS=", so any casing matches. The copy
        /// is rebuilt after every cut so its positions stay aligned with html. A quoted value is
        /// cut through its closing quote. Example: '&lt;p style="x" id=a&gt;' becomes '&lt;p
        /// id=a&gt;'. An unquoted value is cut up to, but not including, the next '&gt;'. Example:
        /// '&lt;p class=x&gt;' becomes '&lt;p &gt;'. Each cut searches again from the start of the
        /// string.
        /// </summary>
        public static string StripIllegalCode(string html)
        {
            if(string.IsNullOrEmpty(html))
            {
                return html;
            }

            string[] illegalParts = { "STYLE=", "CLASS=" };
            string   htmlHelper   = html.ToUpper();
            for (int i = 0; i < illegalParts.Length; i++)
            {
                int pos = htmlHelper.IndexOf(illegalParts[i], StringComparison.Ordinal);
                while(pos >= 0)
                {
                    // Reads the character right after '='; a match at the very end of the string
                    // ends the search.
                    if(pos + illegalParts[i].Length >= htmlHelper.Length)
                    {
                        break;
                    }

                    // movement is 1 for a quoted value, so the search starts after the opening
                    // quote and the closing quote is removed too. It is 0 otherwise, so the '>'
                    // stays.
                    char stripChar = htmlHelper[pos + illegalParts[i].Length];
                    int  movement  = 1;
                    switch (stripChar)
                    {
                        case '"':  break;
                        case '\'': break;
                        default:
                            stripChar = '>';
                            movement  = 0;
                            break;
                    }

                    int nextQuote = htmlHelper.IndexOf(stripChar, pos + illegalParts[i].Length + movement);

                    if(pos < 0 || nextQuote < 0)
                    {
                        break;
                    }

                    html       = html.Substring(0, pos) + html.Substring(nextQuote + movement);
                    htmlHelper = html.ToUpper();
                    pos        = htmlHelper.IndexOf(illegalParts[i], StringComparison.Ordinal);
                }
            }

            return html;
        }

        /// <summary>
        /// Entities are decoded first, so text written as "&amp;lt;b&amp;gt;" turns into a real tag
        /// and is removed with the other tags. The steps that follow run in a fixed order.
        /// Whitespace is flattened. Head, script and style blocks are deleted. Layout tags are
        /// mapped to "\r" and "\t" markers. Leftover tags and entities are removed. Marker runs are
        /// tightened. Finally each "\r" becomes Environment.NewLine.
        /// </summary>
        public static string ConvertHtmlToPlainText(this string html)
        {
            if(string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            html = WebUtility.HtmlDecode(html);
            string htmlHelper = html.Replace("\r", " ");
            htmlHelper = htmlHelper.Replace("\n", " ");
            htmlHelper = htmlHelper.Replace("\t", string.Empty);
            htmlHelper = Regex.Replace(htmlHelper, @"(\s)+", " ",                         RegexOptions.Singleline);
            // Rewrites head tags in any spacing or casing, with or without attributes, to bare
            // "<head>" and "</head>", so the removal pattern can match them.
            htmlHelper = Regex.Replace(htmlHelper, @"<( )*head([^>])*>",      "<head>",   RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, @"(<( )*(/)( )*head( )*>)", "</head>", RegexOptions.IgnoreCase);
            // Greedy match removes everything from the first opening to the last closing head tag;
            // script and style blocks are removed one at a time.
            htmlHelper = Regex.Replace(htmlHelper, "(<head>).*(</head>)", string.Empty,   RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*script([^>])*>", "<script>",     RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, @"(<( )*(/)( )*script( )*>)", "</script>", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, @"(<script>).*?(</script>)", string.Empty, RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*style([^>])*>", "<style>",       RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, @"(<( )*(/)( )*style( )*>)", "</style>", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(<style>).*?(</style>)", string.Empty, RegexOptions.IgnoreCase);
            // Table cells become tabs and br becomes one line marker. List items become a line
            // marker followed by "- ". Block elements become two line markers, so paragraphs end
            // up separated by a blank line.
            htmlHelper = Regex.Replace(htmlHelper, "<( )*td([^>])*>", "\t",               RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*br( )*>",    "\r",               RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*li( )*>",    "\r- ",             RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*div([^>])*>", "\r\r",            RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*tr([^>])*>", "\r\r",             RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*p([^>])*>", "\r\r",              RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*ol([^>])*>", "\r\r",              RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "<( )*ul([^>])*>", "\r\r",              RegexOptions.IgnoreCase);

            // Runs only after the layout tags have been mapped, so those tags leave their markers
            // behind while every other tag simply vanishes.
            htmlHelper = Regex.Replace(htmlHelper, "<[^>]*>", string.Empty, RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, " ", " ", RegexOptions.IgnoreCase);

            htmlHelper = Regex.Replace(htmlHelper, "&bull;", " * ", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&lsaquo;", "<", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&rsaquo;", ">", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&trade;", "(tm)", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&frasl;", "/", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&lt;", "<", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&gt;", ">", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&copy;", "(c)", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "&reg;", "(r)", RegexOptions.IgnoreCase);
            // Drops any remaining "&...;" sequence with 2 to 6 characters between '&' and ';' that
            // the mappings above did not cover.
            htmlHelper = Regex.Replace(htmlHelper, "&(.{2,6});", string.Empty, RegexOptions.IgnoreCase);
            htmlHelper = htmlHelper.Replace("\n", "\r");
            // Removes spaces and stray tabs caught between line and tab markers, so indentation
            // left by the source markup does not reach the output.
            htmlHelper = Regex.Replace(htmlHelper, "(\r)( )+(\r)", "\r\r", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(\t)( )+(\t)", "\t\t", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(\t)( )+(\r)", "\t\r", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(\r)( )+(\t)", "\r\t", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(\r)(\t)+(\r)", "\r\r", RegexOptions.IgnoreCase);
            htmlHelper = Regex.Replace(htmlHelper, "(\r)(\t)+", "\r\t", RegexOptions.IgnoreCase);
            string replacing = "\r\r\r";
            string tabbing   = "\t\t\t\t\t";
            // On each pass, the current run of line markers is replaced by two and the current run
            // of tabs by four. The searched run then grows by one character. The number of passes
            // follows the shrinking string length.
            for (int i = 0; i < htmlHelper.Length; i++)
            {
                htmlHelper = htmlHelper.Replace(replacing, "\r\r");
                htmlHelper = htmlHelper.Replace(tabbing, "\t\t\t\t");
                replacing  += "\r";
                tabbing    += "\t";
            }

            htmlHelper = htmlHelper.Replace("\r ", "\r");
            htmlHelper = htmlHelper.Replace("\r", Environment.NewLine);
            return htmlHelper.Trim();
        }

        /// <summary>
        /// Returns true when the first '&gt;' anywhere in the text comes after the first '&lt;'.
        /// For example, "a &gt; b &lt; c &gt;" gives false, because the first '&gt;' comes before
        /// the first '&lt;'.
        /// </summary>
        public static bool DoesContainHtml(string text)
        {
            if(string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            int startOfTag = text.IndexOf("<", StringComparison.Ordinal);
            if(startOfTag < 0)
            {
                return false;
            }

            int endOfTag = text.IndexOf(">", StringComparison.Ordinal);
            return endOfTag > startOfTag;
        }

        #endregion

        /// <summary>
        /// A single character, so truncation keeps maxChars - 1 characters of text.
        /// </summary>
        private const string ELLIPSIS = "…";

        /// <summary>
        /// Used only by IsHtmlEmpty. These are tags that show something without needing text
        /// content.
        /// </summary>
        private static readonly string[] SelfContentTagNames = {
            "br", "hr", "img", "video", "iframe", "object", "embed", "area", "param", "input"
        };
    }
}
