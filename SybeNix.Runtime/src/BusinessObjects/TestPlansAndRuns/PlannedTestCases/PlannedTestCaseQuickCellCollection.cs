/*
 * Holds PlannedTestCaseQuickCell items for one set of quick cells. The constructor that takes
 * existing cells calls Sort once after filling the collection. CalculateHash builds an ID string
 * in the current order, and GetCellForStyleField picks a cell by its style field ID.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Text;

   using SybeNix.Runtime.Code.BusinessObjects.Base;
   using SybeNix.Runtime.Code.BusinessObjects.Quicks.Styles;

   public class PlannedTestCaseQuickCellCollection : DBObjectCollectionBase<PlannedTestCaseQuickCell>
   {
      public PlannedTestCaseQuickCellCollection() :
         base()
      {
      }

      public PlannedTestCaseQuickCellCollection(IEnumerable<PlannedTestCaseQuickCell> collection)
         : base(collection)
      {
         this.Sort();
      }

      /// <summary>
      /// Example: cells with IDs 4 and 9 give "4-9-", and an empty collection gives "". The result
      /// depends on item order.
      /// </summary>
      public string CalculateHash()
      {
         var hash = new StringBuilder();
         foreach (var item in this)
         {
            hash.Append(item.ID);
            hash.Append('-');
         }
         return hash.ToString();
      }

      /// <summary>
      /// A null or empty style field throws ArgumentNullException. Otherwise the first match in
      /// collection order is returned, or null if no cell matches.
      /// </summary>
      public PlannedTestCaseQuickCell GetCellForStyleField(QuickStyleField styleField)
      {
         if (styleField == null || styleField.IsEmpty)
            throw new ArgumentNullException();

         return this.FirstOrDefault(c => c.QuickStyleFieldID == styleField.ID);
      }
   }
}
