/*
 * Replaces {{data:Name}} tokens with dictionary values encoded for plain, Markdown or HTML output,
 * and reports problems as strings added to diagnostics rather than exceptions. One local function
 * substitutes a piece of text. It shares a growth budget and an exceeded flag across calls, so an
 * HTML template split into many text nodes is capped as a whole. In HTML mode only ordinary text
 * nodes are substituted. Tokens in attributes, comments, script or style are flagged and left as
 * they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData
{
    public static class TestDataTextResolver
    {
        /// <summary>
        /// A name starts with a letter and is at most 64 characters long. Anything else after
        /// "{{data:" does not match.
        /// </summary>
        private static readonly Regex Token = new Regex(
            @"\{\{data:([A-Za-z][A-Za-z0-9_]{0,63})\}\}", RegexOptions.CultureInvariant);

        public static string Resolve(
            string template,
            IReadOnlyDictionary<string,string> values,
            bool html,
            bool markdown,
            ICollection<string> diagnostics)
        {
            const int expansionLimit = 2 * 1024 * 1024;
            if (template.Length > expansionLimit)
            {
                diagnostics.Add("TooLarge");
                return "";
            }
            if (!template.Contains("{{data:", System.StringComparison.Ordinal)) return template;

            // Worked example: a 1,000-character template leaves 2,097,152 - 1,000 = 2,096,152
            // characters for growth.
            long remaining = expansionLimit - template.Length;
            bool exceeded = false;
            string erw(string text, Func<string,string> encode)
            {
                if (exceeded) return text;
                // All matches are costed before any replacement, so text that would overflow comes
                // back untouched. Unknown names cost nothing.
                foreach (Match match in Token.Matches(text))
                {
                    if (!values.TryGetValue(match.Groups[1].Value, out var encoded)) continue;
                    // For example, "{{data:A}}" is 10 characters, so a value that encodes to 30
                    // characters uses 20 of the budget.
                    remaining -= encode(encoded).Length - match.Length;
                    if (remaining < 0)
                    {
                        exceeded = true;
                        diagnostics.Add("TooLarge");
                        return text;
                    }
                }
                var result = Token.Replace(text, match =>
                {
                    var name = match.Groups[1].Value;
                    if (!values.TryGetValue(name, out var encoded)) { diagnostics.Add("UnknownColumn:" + name); return match.Value; }
                    return encode(encoded);
                });
                // A "{{data:" that remains after well-formed tokens are stripped marks a malformed
                // token.
                if (Token.Replace(text, "").Contains("{{data:", System.StringComparison.Ordinal))
                    diagnostics.Add("InvalidToken");
                return result;
            }
            if (!html)
                return erw(template, markdown ? EscapeMarkdown : value => value);
            var document = new HtmlDocument();
            document.LoadHtml(template);
            var stack = new Stack<(HtmlNode Node,int Depth)>();
            stack.Push((document.DocumentNode,0));
            while (stack.Count>0)
            {
                var item=stack.Pop();
                var node=item.Node;
                // Past depth 128, the original template is returned without any substitution.
                if(item.Depth>128)
                {
                    diagnostics.Add("HtmlDepth");
                    return template;
                }
                if (node.NodeType == HtmlNodeType.Text)
                {
                    var tag = node.ParentNode?.Name;
                    if (tag == "script" || tag == "style")
                    {
                        if (node.InnerHtml.Contains("{{data:", System.StringComparison.Ordinal)) diagnostics.Add("UnsafeTokenContext");
                        continue;
                    }
                    var text = (HtmlTextNode)node;
                    text.Text = erw(text.Text, WebUtility.HtmlEncode);
                }
                else
                {
                    if (node.Attributes.Any(a => a.Value.Contains("{{data:", System.StringComparison.Ordinal))
                        || node.NodeType == HtmlNodeType.Comment && node.InnerHtml.Contains("{{data:", System.StringComparison.Ordinal))
                        diagnostics.Add("UnsafeTokenContext");
                    foreach (var child in node.ChildNodes) stack.Push((child,item.Depth+1));
                }
            }
            // On overflow, substitutions already made in other text nodes are discarded along with
            // the parsed tree.
            return exceeded ? template : document.DocumentNode.OuterHtml;
        }

        /// <summary>
        /// Puts a backslash before each Markdown punctuation character, then turns &amp; into
        /// &amp;amp;.
        /// </summary>
        private static string EscapeMarkdown(string value) =>
            Regex.Replace(value, @"([\\`*_{}\[\]()#+\-.!|><~])", @"\$1").Replace("&", "&amp;");
    }
}
