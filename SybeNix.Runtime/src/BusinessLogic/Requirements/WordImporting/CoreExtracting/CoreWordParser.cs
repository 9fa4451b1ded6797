using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.CoreExtracting
{
   internal static class CoreWordParser
   {
      /// <summary>
      /// Parses the provided document into a tree structure based on heading paragraphs.
      /// In case of regular Word files, only headings are considered (formatted as headings)
      /// 
      /// In case of Word files with XE index entries on headings, only XE-based headings are considered
      /// 
      /// Note: Document should be a single server document, otherwise ranges are ultimately not correct.
      /// </summary>
      /// <param name="document">The server document that provides a Document object (DevExpress)</param>
      /// <param name="cancelable">The operation provides an optional cancelable object</param>
      public static CoreParsingResult Parse(Document document, Cancelable cancelable)
      {
         if (document == null)
            return new CoreParsingResult { HeadingItemsTree = [], HeadingItemsFlatList = [] };

         // In XE mode, headings without an XE entry are dropped completely, so their text becomes
         // part of the previous heading's content.
         bool requireXeHeading = document.HasHeadingIndexEntries();

         List<Paragraph> relevantParagraphs = [];
         foreach (Paragraph paragraph in document.Paragraphs)
         {
            CancelHelper.CheckThrowCancel(cancelable);
            if (paragraph.IsHeadingParagraph())
            {
               bool isXeBasedHeading = !String.IsNullOrEmpty(paragraph.GetIndexEntryValue(document));
               if (!requireXeHeading || isXeBasedHeading)
                  relevantParagraphs.Add(paragraph);
            }
         }

         List<CoreParsingResultItem> allHeadingItemsFlat = [];

         // Create result items and calculate the DocumentRange of paragraphs
         for (int relevantParagraphIdx = 0; relevantParagraphIdx < relevantParagraphs.Count; relevantParagraphIdx++)
         {
            Paragraph currentParagraph = relevantParagraphs[relevantParagraphIdx];

            // Content range from the end of the current paragraph till the document end or next relevant paragraph
            DocumentPosition contentEnd = relevantParagraphIdx < (relevantParagraphs.Count - 1)
               ? relevantParagraphs[relevantParagraphIdx + 1].Range.Start
               : document.Range.End;

            DocumentPosition contentStartPosition = currentParagraph.Range.End;

            int contentStartInt = contentStartPosition.ToInt();
            int contentEndInt = contentEnd.ToInt();
            // Clamped so that a position out of order gives an empty range instead of a negative
            // length.
            int contentLength = Math.Max(0, contentEndInt - contentStartInt);
            DocumentRange contentRange = document.CreateRange(contentStartPosition, contentLength);

            CoreParsingResultItem resultItem = new()
            {
               ContentRange = contentRange,
               Level = currentParagraph.GetHeadlineLevel(),
               Name = document.GetText(currentParagraph.Range).Trim(),
               Unique = currentParagraph.GetUniqueID(document),
               XEUnique = currentParagraph.GetUniqueID(document, onlyXE: true)
            };
            allHeadingItemsFlat.Add(resultItem);
         }

         List<CoreParsingResultItem> allHeadingItemsTree = CoreWordTreeMaker.MakeTree(allHeadingItemsFlat);

         return new CoreParsingResult
         {
            HeadingItemsTree = [.. allHeadingItemsTree],
            HeadingItemsFlatList = [.. allHeadingItemsFlat]
         };
      }
   }
}
