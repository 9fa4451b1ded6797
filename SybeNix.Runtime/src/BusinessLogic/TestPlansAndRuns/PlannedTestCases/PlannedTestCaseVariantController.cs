/*
 * Moves between the planned test case variants of a test run, using the flat order returned by the
 * run's GetAllPlannedTestCaseVariantsDeepFlat with the caller's cache and filter. Next, previous
 * and at-index lookups rebuild that list on every call and match the current variant by ID. The
 * wrap variant falls back to the run's first variant. Sibling lookup instead walks the variants of
 * the child planned test cases of the same planned test unit. Two HTML helpers decide whether text
 * is set or replaced by a fallback.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.Helper;
using Resources = SybeNix.Runtime.Properties.Resources;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public static class PlannedTestCaseVariantController
{
   /// <summary>
   /// Returns null when the variant is last in the filtered list, is not in it, or has no test run;
   /// throws when the variant is null or empty.
   /// </summary>
   public static PlannedTestCaseVariant GetNext(PlannedTestCaseVariant plannedTestCaseVariant, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      return doGetNext(plannedTestCaseVariant, adHocCache, contentFilter);
   }

   public static PlannedTestCaseVariant GetAtIndex(PlannedTestCaseVariant plannedTestCaseVariant, int index, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      return doGetAtIndex(plannedTestCaseVariant, index, adHocCache, contentFilter);
   }

   /// <summary>
   /// Example: in a three-variant run, starting from the third, GetNext returns null, so the run's
   /// first variant is returned instead, closing the cycle.
   /// </summary>
   public static PlannedTestCaseVariant GetNextWithWrap(PlannedTestCaseVariant plannedTestCaseVariant, AdHocBusinessLogicCache adHocCache = null, TestRunContentFilter contentFilter = default)
   {
      PlannedTestCaseVariant nextPlannedTestCaseVariant = GetNext(plannedTestCaseVariant, adHocCache, contentFilter);
      if (DBObjectBase.IsNullOrEmpty(nextPlannedTestCaseVariant))
      {
         nextPlannedTestCaseVariant = TestRunManager.GetFirstPlannedTestCaseVariant(plannedTestCaseVariant.PlannedTestCase?.TestRun, adHocCache, contentFilter);
      }
      return nextPlannedTestCaseVariant;
   }

   /// <summary>
   /// Shares the error message resource named for doGetAtIndex with the other lookups.
   /// </summary>
   private static PlannedTestCaseVariant doGetNext(PlannedTestCaseVariant plannedTestCaseVariant, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      if (DBObjectBase.IsNullOrEmpty(plannedTestCaseVariant))
      {
         throw new ArgumentException(Resources.PlannedTestCaseVariantController_doGetAtIndex_Planned_test_case_variant_must_be_provided_, nameof(plannedTestCaseVariant));
      }

      var plannedTestCaseVariants = plannedTestCaseVariant.PlannedTestCase?.TestRun
         ?.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { AdHocCache = adHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native, Filter = contentFilter });
      // When the list is null, comparing with a null Count is false, so the loop is skipped and
      // null is returned.
      for (int i = 0; i < plannedTestCaseVariants?.Count; ++i)
      {
         if (plannedTestCaseVariants[i].ID == plannedTestCaseVariant.ID)
         {
            // A match on the final index means there is no next variant, so the caller gets null
            // rather than an index overrun.
            if (i >= plannedTestCaseVariants.Count - 1)
            {
               return null;
            }
            else
            {
               return plannedTestCaseVariants[i + 1];
            }
         }
      }
      return null;
   }

   private static PlannedTestCaseVariant doGetAtIndex(PlannedTestCaseVariant plannedTestCaseVariant, int index, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      // A negative index returns null before the argument check, so a null variant with a negative
      // index does not throw.
      if (index < 0) return null;

      if (DBObjectBase.IsNullOrEmpty(plannedTestCaseVariant))
      {
         throw new ArgumentException(Resources.PlannedTestCaseVariantController_doGetAtIndex_Planned_test_case_variant_must_be_provided_, nameof(plannedTestCaseVariant));
      }

      var plannedTestCaseVariants = plannedTestCaseVariant.PlannedTestCase?.TestRun
         ?.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { AdHocCache = adHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native, Filter = contentFilter });
      // Example: with 4 variants, index 3 returns the last one and index 4 returns null; a null
      // list also yields null.
      if (index < plannedTestCaseVariants?.Count)
      {
         return plannedTestCaseVariants[index];
      }
      return null;
   }

   private static PlannedTestCaseVariant doGetPrevious(PlannedTestCaseVariant plannedTestCaseVariant, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      if (DBObjectBase.IsNullOrEmpty(plannedTestCaseVariant))
      {
         throw new ArgumentException(Resources.PlannedTestCaseVariantController_doGetAtIndex_Planned_test_case_variant_must_be_provided_, nameof(plannedTestCaseVariant));
      }

      var plannedTestCaseVariants = plannedTestCaseVariant.PlannedTestCase?.TestRun
         ?.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { AdHocCache = adHocCache, IgnoreTestRunCumulationSettings = false, ItemGetMethod = ItemGetMethod.Native, Filter = contentFilter });
      for (int i = 0; i < plannedTestCaseVariants?.Count; ++i)
      {
         if (plannedTestCaseVariants[i].ID == plannedTestCaseVariant.ID)
         {
            // The first variant in the list has no predecessor, so null is returned.
            if (i > 0)
            {
               return plannedTestCaseVariants[i - 1];
            }
            else
            {
               return null;
            }
         }
      }
      return null;
   }

   /// <summary>
   /// Returns null when the two texts are equal as HTML, so a null result means the value does not
   /// differ from the comparison text.
   /// </summary>
   public static string IntelligentSetText(string textToSet, string onlySetIfDiffersFromText)
   {
      if (SybeNixHtmlHelper.EqualsHtml(textToSet, onlySetIfDiffersFromText))
      {
         return null;
      }
      else
      {
         return textToSet;
      }
   }

   /// <summary>
   /// Text that counts as empty HTML is replaced by the fallback; otherwise the text is returned
   /// unchanged.
   /// </summary>
   public static string IntelligentGetText(string textToGet, string fallBackIfIsEmpty)
   {
      if (SybeNixHtmlHelper.IsHtmlEmpty(textToGet))
      {
         return fallBackIfIsEmpty;
      }
      else
      {
         return textToGet;
      }
   }

   public static PlannedTestCaseVariant GetPrevious(PlannedTestCaseVariant plannedTestCaseVariant, AdHocBusinessLogicCache adHocCache, TestRunContentFilter contentFilter)
   {
      return doGetPrevious(plannedTestCaseVariant, adHocCache, contentFilter);
   }

   /// <summary>
   /// Scans the variants of all child planned test cases of the unit in order; the one after the
   /// matching ID is returned, even if it belongs to the next planned test case.
   /// </summary>
   public static PlannedTestCaseVariant GetNextSibling(PlannedTestCaseVariant plannedTestCaseVariant)
   {
      var sibligs = plannedTestCaseVariant.PlannedTestCase?.PlannedTestUnit?.GetChildPlannedTestCases(false) ?? new();

      // Set once the current variant is seen; the next loop pass returns the variant that follows
      // it. Null is returned if it is the very last variant or is absent.
      bool next = false;
      foreach (var item in sibligs)
      {
         foreach (var ptcv in item.Variants)
         {
            if (ptcv.ID == plannedTestCaseVariant.ID)
            {
               next = true;
               continue;
            }
            if (next)
            {
               return ptcv;
            }
         }
      }

      return null;
   }
}
