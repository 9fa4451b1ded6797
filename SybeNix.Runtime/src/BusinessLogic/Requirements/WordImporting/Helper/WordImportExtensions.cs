using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Text.RegularExpressions;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper
{
   internal static class WordImportExtensions
   {
      /// <summary>
      /// Captures the quoted entry text of an XE field code, for example { XE "Req-12" } gives
      /// Req-12.
      /// </summary>
      private static readonly Regex XeRegex = new("\\bXE\\s+\"([^\"]+)\"", RegexOptions.IgnoreCase);

      /// <summary>
      /// Outline level 9 is body text, so only levels 0 to 8 count as explicit heading levels.
      /// </summary>
      private const int BodyOutlineLevelValue = 9; // Body text

      /// <summary>
      /// In a Word document the outline level is a numbering for paragraph level definition.
      /// DevExpress returns -1 if the level has not been explicitly set.
      /// A value greater than 8 is invalid (9 is special for body text and means no heading).
      /// 
      /// Goal: Determine whether a paragraph is a heading.
      /// Heuristics:
      /// - If the style name contains "Heading"/"Überschrift", it is a heading.
      /// - If the outline level is explicitly 0..8 and the style is not a body style, it is a heading.
      /// </summary>
      /// <param name="paragraph">Paragraph from DevExpress Range</param>
      public static bool IsHeadingParagraph(this Paragraph paragraph)
      {
         if (paragraph == null)
            return false;

         string styleName = paragraph.Style?.Name ?? string.Empty;
         if (isHeadingStyleName(styleName))
            return true;

         // An explicit outline level marks a heading unless the style is one of the known body
         // styles, so custom styles with a level count as headings.
         if (hasExplicitOutlineLevel(paragraph) && (string.IsNullOrWhiteSpace(styleName) || !isBodyStyleName(styleName)))
            return true;

         return false;
      }

      /// <summary>
      /// Outline level of the Word document file. -1, if the paragraph is not a heading
      /// </summary>
      /// <param name="paragraph">Paragraph from DevExpress Range</param>
      public static int GetHeadlineLevel(this Paragraph paragraph)
      {
         if (!paragraph.IsHeadingParagraph())
            return -1;

         if (hasExplicitOutlineLevel(paragraph))
            return Math.Max(0, Math.Min(8, paragraph.OutlineLevel));

         // Parse levels from style names such as "Heading 1" or "Überschrift 2" as a fallback
         string? styleName = paragraph.Style?.Name;
         if (!string.IsNullOrEmpty(styleName))
         {
            if (styleName.StartsWith("Heading", StringComparison.OrdinalIgnoreCase))
            {
               if (int.TryParse(styleName["Heading".Length..].Trim(), out int number))
                  return Math.Max(0, Math.Min(8, number - 1));
            }
            else if (styleName.StartsWith("Überschrift", StringComparison.OrdinalIgnoreCase))
            {
               if (int.TryParse(styleName["Überschrift".Length..].Trim(), out int number))
                  return Math.Max(0, Math.Min(8, number - 1));
            }
         }

         // Heading detected but level unknown -> default to top-level heading
         return 0;
      }

      /// <summary>
      /// If an XE information is found, the value is returned - or else null
      /// </summary>
      /// <param name="paragraph">Paragraph from DevExpress Range</param>
      /// <param name="document">Document object</param>
      public static string? GetIndexEntryValue(this Paragraph paragraph, Document document)
      {
         if (paragraph == null)
            return null;

         int paragraphStart = paragraph.Range.Start.ToInt();
         int paragraphEnd = paragraph.Range.End.ToInt();

         foreach (Field field in document.Fields)
         {
            int fieldStart = field.Range.Start.ToInt();
            // Only fields whose start lies inside the paragraph count, the paragraph end being
            // excluded, and the first field that matches wins.
            if (fieldStart < paragraphStart || fieldStart >= paragraphEnd)
               continue;

            Match fieldMatch = XeRegex.Match(document.GetText(field.CodeRange));
            if (fieldMatch.Success)
               return fieldMatch.Groups[1].Value;
         }

         // If no field matches, the XE pattern is also sought in the plain paragraph text.
         string paragraphText = document.GetText(paragraph.Range);
         Match directMatch = XeRegex.Match(paragraphText);
         if (!directMatch.Success)
            return null;

         return directMatch.Groups[1].Value;
      }

      /// <summary>
      /// Uses either the index entry value, a hash based on the paragraph text (if an XE entry is not given).
      /// </summary>
      /// <param name="paragraph">Paragraph from DevExpress Range</param>
      /// <param name="document">Document object</param>
      /// <param name="onlyXE">Defines if only XE entries are returned. If not, null is a valid result</param>
      public static string? GetUniqueID(this Paragraph paragraph, Document document, bool onlyXE = false)
      {
         string? entryValue = paragraph.GetIndexEntryValue(document);
         // With onlyXE the result may be null or empty; otherwise an empty XE entry falls back to
         // a hash of the paragraph text.
         if (!string.IsNullOrEmpty(entryValue) || onlyXE)
            return entryValue;

         // IDs based on a hash change whenever the heading text changes, while XE-based IDs do
         // not.
         return WordHashingHelper.GetHash(document.GetText(paragraph?.Range));
      }

      private static bool hasExplicitOutlineLevel(Paragraph paragraph)
      {
         // In Word, level 9 typically represents body text (no heading). Values 0..8 are heading levels.
         return paragraph.OutlineLevel >= 0 && paragraph.OutlineLevel < BodyOutlineLevelValue;
      }

      /// <summary>
      /// Returns true, if the document contains at least on paragraph with a XE index entry that is a heading paragraph (IsHeadingParagraph)
      /// </summary>
      public static bool HasHeadingIndexEntries(this Document? document)
      {
         if (document is null)
            return false;

         // At least one paragraph is an XE heading?
         foreach (Paragraph paragraph in document.Paragraphs)
         {
            if (paragraph.IsHeadingParagraph() && !string.IsNullOrEmpty(paragraph.GetIndexEntryValue(document)))
               return true;
         }

         return false;
      }

      /// <summary>
      /// Returns true if the paragraph's style name indicates a heading style in English or German Word locales.
      /// </summary>
      /// <param name="styleName">Word style name (may be null or empty)</param>
      private static bool isHeadingStyleName(string? styleName)
      {
         // The Contains checks already cover the StartsWith cases, so any style name holding
         // either word counts as a heading.
         return !string.IsNullOrWhiteSpace(styleName) &&
                (styleName!.StartsWith("Heading", StringComparison.OrdinalIgnoreCase) ||
                 styleName.StartsWith("Überschrift", StringComparison.OrdinalIgnoreCase) ||
                 styleName.Contains("Heading", StringComparison.OrdinalIgnoreCase) ||
                 styleName.Contains("Überschrift", StringComparison.OrdinalIgnoreCase));
      }

      /// <summary>
      /// Returns true if the style name indicates regular body text in English or German locales.
      /// </summary>
      private static bool isBodyStyleName(string? styleName)
      {
         if (string.IsNullOrWhiteSpace(styleName))
            return false;

         // Exact names only, so variants such as "Body Text 2" are not treated as body styles.
         return string.Equals(styleName, "Normal", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(styleName, "Standard", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(styleName, "Textkörper", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(styleName, "Body Text", StringComparison.OrdinalIgnoreCase);
      }
   }
}
