using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.Requirements.WordImporting.CoreExtracting
{
   /// <summary>
   /// Makes a tree of CoreParsingResultItem based on allHeadingItemsFlat, where each item has a ChildItems list.
   /// ParentItem references point to the parent item in the tree.
   /// All items in the tree are unique references and keep identity (not copied).
   /// </summary>
   internal static class CoreWordTreeMaker
   {
      /// <summary>
      /// An empty input gives an empty list, unlike WordStructureTreeMaker, which returns a
      /// placeholder root.
      /// </summary>
      public static List<CoreParsingResultItem> MakeTree(List<CoreParsingResultItem> allHeadingItemsFlat)
      {
         if (!allHeadingItemsFlat.Any())
            return [];

         // Links are reset so that items parsed earlier and passed in again do not keep stale
         // children.
         resetRelations(allHeadingItemsFlat);

         return HeadingTreeBuilder.Build(
            allHeadingItemsFlat,
            getLevel: item => item.Level,
            getChildItems: item => item.ChildItems,
            setParent: (item, parent) => item.ParentItem = parent);
      }

      private static void resetRelations(IEnumerable<CoreParsingResultItem> items)
      {
         foreach (CoreParsingResultItem item in items)
         {
            item.ChildItems.Clear();
            item.ParentItem = null;
         }
      }
   }
}
