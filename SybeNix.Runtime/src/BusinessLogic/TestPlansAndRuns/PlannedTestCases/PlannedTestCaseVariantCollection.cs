using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;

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
      : base(collection, setProjectTo: true)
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

   /// <summary>
   /// Whether the variant's current content gives the retest fingerprint of a candidate
   /// (RetestCandidate.Fingerprint); a null variant or an empty fingerprint never matches.
   /// </summary>
   public static bool SameFingerprint(PlannedTestCaseVariant variant, string fingerprint)
   {
      return !DBObjectBase.IsNullOrEmpty(variant) && !string.IsNullOrEmpty(fingerprint)
         && RetestAnalysisService.Fingerprint(variant) == fingerprint;
   }
}
