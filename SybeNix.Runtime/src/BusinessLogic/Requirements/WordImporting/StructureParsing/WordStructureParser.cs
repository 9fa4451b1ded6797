/*
 * Reads a Word file into one WordStructureItem per paragraph and builds a heading tree from them.
 * Parse loads a temporary copy into a DevExpress document server, decides once whether headings
 * use XE index entries, and classifies every paragraph in that mode. The flat list keeps all
 * paragraphs, while the tree uses only those marked as headings.
 */
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.Helper;
using SybeNix.Runtime.Code.BusinessLogic.Reporting;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing
{
   public static class WordStructureParser
   {
      public static WordStructureParserResult Parse(Cancelable cancelable, string wordDocumentFilePath)
      {
         List<WordStructureItem> allHeadingItemsFlat = new();

         using TemporaryFileCloner clonedDocumentFile = new(wordDocumentFilePath);
         using RichEditDocumentServer server = new();
         // The document is loaded from clonedDocumentFile.FilePath, and both the clone and the
         // server are disposed when Parse returns or throws.
         server.LoadDocument(clonedDocumentFile.FilePath);

         DevExpress.XtraRichEdit.API.Native.Document document = server.Document;
         bool requireXeHeading = document.HasHeadingIndexEntries();

         foreach (Paragraph paragraph in document.Paragraphs)
         {
            CancelHelper.CheckThrowCancel(cancelable);
            WordStructureItem item = coreProcessParagraph(document, paragraph, requireXeHeading);
            if (item != null)
               allHeadingItemsFlat.Add(item);
         }

         List<WordStructureItem> allHeadingItemsTree = WordStructureTreeMaker.MakeTree(allHeadingItemsFlat);

         return new WordStructureParserResult
         {
            ItemsTree = allHeadingItemsTree.ToArray(),
            ItemsFlatList = [.. allHeadingItemsFlat]
         };
      }

      private static WordStructureItem coreProcessParagraph(Document document, Paragraph paragraph, bool requireXeHeading)
      {
         string xeUniqueID = paragraph.GetUniqueID(document, onlyXE: true);
         // In XE mode a paragraph counts as a heading only if it carries an XE entry, whatever its
         // style; otherwise the style and outline-level heuristics decide.
         bool isHeadingParagraph = requireXeHeading ? !string.IsNullOrWhiteSpace(xeUniqueID) : paragraph.IsHeadingParagraph();

         string name = document.GetText(paragraph.Range).Trim();

         // Level comes from GetHeadlineLevel, so paragraphs that are not headings get -1, and in
         // XE mode an XE paragraph without a heading style or outline level also gets -1.
         return new WordStructureItem
         {
            Name = name,
            Level = paragraph.GetHeadlineLevel(),
            Unique = paragraph.GetUniqueID(document),
            XEUnique = xeUniqueID,
            IsHeading = isHeadingParagraph
         };
      }
   }

   /// <summary>
   /// Returned by WordStructureParser.Parse - contains both a child-item-based tree of all acceptable headings and chapters,
   /// and a flat list containing all content item candidates
   /// </summary>
   public sealed class WordStructureParserResult
   {
      public WordStructureItem[] ItemsTree
      {
         get; internal init;
      } = [];
      public WordStructureItem[] ItemsFlatList
      {
         get; internal init;
      } = [];
   }
}
