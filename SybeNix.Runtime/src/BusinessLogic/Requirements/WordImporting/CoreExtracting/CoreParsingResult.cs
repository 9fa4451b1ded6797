using DevExpress.XtraRichEdit.API.Native;
using System.Collections.Generic;
using System.Diagnostics;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.CoreExtracting
{
   /// <summary>
   /// Returned by CoreWordParser.Parse - contains both a child-item-based tree of all acceptable headings and chapters,
   /// and a flat list containing all heading items
   /// </summary>
   internal sealed class CoreParsingResult
   {
      public CoreParsingResultItem[] HeadingItemsTree
      {
         get; internal set;
      }
      public CoreParsingResultItem[] HeadingItemsFlatList
      {
         get; internal set;
      }
   }

   /// <summary>
   /// Mirrors WordStructureItem but adds the content range between one heading and the next.
   /// </summary>
   [DebuggerDisplay("{Name}, Level {Level}, Children {ChildItems.Count}, Unique {Unique}")]
   internal sealed class CoreParsingResultItem
   {
      public string Name
      {
         get; init;
      }
      public int Level
      {
         get; init;
      }
      /// <summary>
      /// Starts after the heading paragraph, so the heading text is never part of its own content.
      /// </summary>
      public DocumentRange ContentRange
      {
         get; init;
      }
      public string Unique
      {
         get; init;
      }
      public string XEUnique
      {
         get; init;
      }
      public CoreParsingResultItem ParentItem
      {
         get; set;
      }
      /// <summary>
      /// Filled only by CoreWordTreeMaker, which clears it first.
      /// </summary>
      public List<CoreParsingResultItem> ChildItems
      {
         get;
      } = new List<CoreParsingResultItem>();
   }
}
