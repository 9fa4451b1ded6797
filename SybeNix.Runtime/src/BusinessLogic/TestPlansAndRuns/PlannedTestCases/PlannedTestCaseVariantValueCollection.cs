/*
 * Keeps planned test case variant values sorted on construction by their CompareTo order. It
 * compares two sets by their test variant value IDs.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantValueCollection : DBObjectCollectionBase<PlannedTestCaseVariantValue>
{
   public PlannedTestCaseVariantValueCollection(IEnumerable<PlannedTestCaseVariantValue> collection)
      : base(collection, true)
   {
      Sort();
   }

   /// <summary>
   /// Compares sets by test variant value ID, ignoring order: two empty sets match, differing
   /// counts never match, and otherwise each ID here must occur somewhere in the other.
   /// </summary>
   public bool HasSameVariantContent(PlannedTestCaseVariantValueCollection otherPlannedTestCaseVariantValues)
   {
      if (Count == 0 && otherPlannedTestCaseVariantValues.Count == 0)
      {
         return true;
      }

      if (Count != otherPlannedTestCaseVariantValues.Count)
      {
         return false;
      }

      foreach (var plannedTestCaseVariantValue in this)
      {
         if (otherPlannedTestCaseVariantValues.Find(v => v.TestVariantValueID == plannedTestCaseVariantValue.TestVariantValueID) == null)
         {
            return false;
         }
      }
      return true;
   }
}
