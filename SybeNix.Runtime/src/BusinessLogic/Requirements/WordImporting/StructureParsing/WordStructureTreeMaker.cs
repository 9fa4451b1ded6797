using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Tools;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.StructureParsing
{
   /// <summary>
   /// Makes a tree of WordStructureItem based on the heading items of allItemsFlat, where each item has a ChildItems list.
   /// ParentItem references point to the parent item in the tree.
   /// All items in the tree are unique references and keep identity (not copied).
   /// </summary>
   internal static class WordStructureTreeMaker
   {
      /// <summary>
      /// Only items with IsHeading take part, and an empty heading list yields a single placeholder
      /// root instead of an empty list.
      /// </summary>
      public static List<WordStructureItem> MakeTree(List<WordStructureItem> allItemsFlat)
      {
         List<WordStructureItem> allHeadingItems =
             allItemsFlat.Where(item => item.IsHeading)
                         .ToList();

         if (!allHeadingItems.Any())
            return createPlaceholderRoot();

         // If the first item is empty (no chapter yet), ignore it
         if (string.IsNullOrWhiteSpace(allHeadingItems.First().Name))
         {
            // Only the first heading is checked, so empty-named headings later on stay in the
            // tree.
            allHeadingItems = allHeadingItems.Skip(1).ToList();
            if (!allHeadingItems.Any())
               return createPlaceholderRoot();
         }

         // Clearing the links first keeps a second call on the same items from doubling their
         // ChildItems.
         resetRelations(allHeadingItems);

         return HeadingTreeBuilder.Build(
            allHeadingItems,
            getLevel: item => item.Level,
            getChildItems: item => item.ChildItems,
            setParent: (item, parent) => item.ParentItem = parent);
      }

      private static void resetRelations(IEnumerable<WordStructureItem> items)
      {
         foreach (WordStructureItem item in items)
         {
            item.ChildItems.Clear();
            item.ParentItem = null;
         }
      }

      /// <summary>
      /// The placeholder has no Unique or Level set, so callers get one root with the default level
      /// of zero.
      /// </summary>
      private static List<WordStructureItem> createPlaceholderRoot()
      {
         return [new WordStructureItem
         {
            Name = Resources.RequirementsImport_NoChapterFillerText,
            IsHeading = true
         }];
      }
   }
}
