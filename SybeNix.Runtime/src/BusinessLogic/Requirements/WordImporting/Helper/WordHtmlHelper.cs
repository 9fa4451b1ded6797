/*
 * String extensions that strip Word-generated markup from HTML. CleanMsWordHtml removes unwanted
 * tags and attributes with regular expressions. ProcessStyles and ProcessHyperlinks parse the HTML
 * with HtmlAgilityPack and drop style attributes or in-page anchor links. Each one returns null or
 * whitespace-only input unchanged, and none of them depends on the others having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZetaShortPaths;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper
{
   internal static class WordHtmlHelper
   {
      public static string CleanMsWordHtml(this string html, bool allowStyles = true, bool removeXmlContent = false)
      {
         if (string.IsNullOrWhiteSpace(html))
            return html;
         // When an option is disabled its entry is an empty pattern, which only matches the empty
         // string; deleting those matches leaves the text unchanged.
         string[] regexStrings =
            {
               "<!--(\\w|\\W)+?-->",
               "<title>(\\w|\\W)+?</title>",
               "\\s?class=\\w+",
               "\\s?class='[^']+'",
               "\\s?class=\"[^\"]+\"",
               allowStyles ? string.Empty : "\\s+style='[^']+'",
               allowStyles ? string.Empty : "\\s+style=\"[^\"]+\"",
               "<(meta|link|/?o:|/?style|/?div|/?st\\d|/?head|/?html|body|/?body|/?span|!\\[)[^>]*?>",
               "(<[^>]+>)+&nbsp;(</\\w+>)+",
               "\\s+v:\\w+=\"[^\"]+\"",
               "(\\n\\r){2,}",
               // Word's XML islands and <?xml ...?> namespace declarations.
               removeXmlContent ? "<xml>(\\w|\\W)+?</xml>|<\\?xml[^>]*>" : string.Empty
            };

         // Each pattern is applied in array order to the previous result, case-insensitively, and
         // every match is deleted rather than replaced.
         return
            regexStrings.Aggregate(
               html,
               (current, s) => Regex.Replace(current, s, string.Empty, RegexOptions.IgnoreCase));
      }

      public static string ProcessStyles(this string html)
      {
         if (string.IsNullOrWhiteSpace(html))
            return html;

         HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
         document.LoadHtml(html);

         if (document.DocumentNode.ChildNodes.Count > 0)
            StyleSearchAndRemove(document.DocumentNode.ChildNodes);

         // OuterHtml of the document node turns the modified tree back into a string.
         return document.DocumentNode.OuterHtml;
      }

      /// <summary>
      /// Recursive method that removes style attributes in the provided html, except on table, tr and td elements.
      /// </summary>
      private static void StyleSearchAndRemove(IEnumerable<HtmlAgilityPack.HtmlNode> childNodes)
      {
         HtmlAgilityPack.HtmlNode[] nodesArray = childNodes.ToArray();
         foreach (HtmlAgilityPack.HtmlNode node in nodesArray)
         {
            // table, tr and td elements keep their style attributes, but their descendants are
            // still visited.
            if (!(node.Name.EqualsNoCase("table") || node.Name.EqualsNoCase("tr") || node.Name.EqualsNoCase("td")))
            {
               foreach (HtmlAgilityPack.HtmlAttribute attribute in node.Attributes)
               {
                  if (attribute.Name == "style")
                  {
                     // Removing an attribute changes the collection being enumerated, so after one
                     // removal the scan restarts over the same sibling array and this pass
                     // returns. Siblings that were already cleaned are visited again but have
                     // nothing left to remove.
                     attribute.Remove();
                     StyleSearchAndRemove(nodesArray);
                     return;
                  }
               }
            }

            if (node.ChildNodes.Count > 0)
               StyleSearchAndRemove(node.ChildNodes);
         }
      }

      public static string ProcessHyperlinks(this string html)
      {
         if (string.IsNullOrWhiteSpace(html))
            return html;

         HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
         document.LoadHtml(html);

         if (document.DocumentNode.ChildNodes.Count > 0)
            HyperlinkSearchAndRemove(document.DocumentNode.ChildNodes);

         return document.DocumentNode.OuterHtml;
      }
      /// <summary>
      /// Recursive method that removes links that are starting with a Hashtag (#) because they scroll through DevExpress for an unknown reason
      /// </summary>
      private static void HyperlinkSearchAndRemove(IEnumerable<HtmlAgilityPack.HtmlNode> childNodes)
      {
         HtmlAgilityPack.HtmlNode[] nodesArray = childNodes.ToArray();
         foreach (HtmlAgilityPack.HtmlNode node in nodesArray)
         {
            if (node.Name.EqualsNoCase("a"))
            {
               foreach (HtmlAgilityPack.HtmlAttribute attribute in node.Attributes)
               {
                  // Only href values starting with '#' (in-document anchors) are removed; the a
                  // element and its text remain.
                  if (attribute.Name.EqualsNoCase("href") && attribute.Value.StartsWith("#"))
                  {
                     // This uses the same restart pattern as StyleSearchAndRemove, because the
                     // loop over Attributes cannot continue after a removal.
                     attribute.Remove();
                     HyperlinkSearchAndRemove(nodesArray);
                     return;
                  }
               }
            }

            if (node.ChildNodes.Count > 0)
               HyperlinkSearchAndRemove(node.ChildNodes);
         }
      }
   }
}
