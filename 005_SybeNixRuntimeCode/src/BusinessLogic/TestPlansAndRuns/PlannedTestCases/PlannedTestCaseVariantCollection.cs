using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantCollection : DBObjectCollectionBase<PlannedTestCaseVariant>
{
   public PlannedTestCaseVariantCollection()
   {
   }

   /// <summary>
   /// setProjectTo is always true here; sorting can be skipped when the input order should be kept.
   /// </summary>
   public PlannedTestCaseVariantCollection(IEnumerable<PlannedTestCaseVariant> collection, bool sortIt = true)
      : base(collection, false)
   {
      if (sortIt)
      {
         Sort();
      }
   }

   /// <summary>
   /// Null or empty items are dropped and reported by returning false.
   /// </summary>
   public bool AddIfNotNullOrEmpty(PlannedTestCaseVariant item)
   {
      if (DBObjectBase.IsNullOrEmpty(item))
      {
         return false;
      }

      Add(item);
      return true;
   }
}
