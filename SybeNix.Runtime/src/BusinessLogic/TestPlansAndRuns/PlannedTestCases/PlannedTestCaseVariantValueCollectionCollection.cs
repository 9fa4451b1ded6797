/*
 * Finds the index of the first collection whose variant content matches the argument, or -1 if
 * there is none. A null argument matches the first null entry, and null entries are skipped for
 * non-null arguments.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseVariantValueCollectionCollection : List<PlannedTestCaseVariantValueCollection>
{
   public int GetSameVariantContentIndex(PlannedTestCaseVariantValueCollection otherPlannedTestCaseVariantValues)
   {
      if (otherPlannedTestCaseVariantValues == null)
      {
         for (int i = 0; i < this.Count; i++)
         {
            if (this[i] == null)
            {
               return i;
            }
         }
      }
      else
      {
         for (int i = 0; i < this.Count; i++)
         {
            if (this[i] != null && this[i].HasSameVariantContent(otherPlannedTestCaseVariantValues))
            {
               return i;
            }
         }
      }

      return -1;
   }
}
