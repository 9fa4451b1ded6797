/*
 * Holds PlannedTestCaseVariantValue objects, and the copying constructor sorts the items it is
 * given by their CompareTo order. Two order-independent equality checks are offered:
 * HasSameContent matches items on both the test variant value ID and the planned variant ID, while
 * HasSameVariantContent matches on the test variant value ID alone.
 */
using System.Collections;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases
{
    /// <summary>
    ///     Collection of <see cref="PlannedTestCaseVariantValue" />s.
    /// </summary>
    public class PlannedTestCaseVariantValueCollection : DBObjectCollectionBase<PlannedTestCaseVariantValue>
    {
        public PlannedTestCaseVariantValueCollection()
        {
        }

        public PlannedTestCaseVariantValueCollection(IEnumerable<PlannedTestCaseVariantValue> collection)
            : base(collection)
        {
            Sort();
        }

        public bool HasSameContent(PlannedTestCaseVariantValueCollection otherPlannedTestCaseVariantValues)
        {
            // Two empty collections count as equal, and a count mismatch is unequal before any
            // item is checked.
            if ((Count == 0) && (otherPlannedTestCaseVariantValues.Count == 0))
            {
                return true;
            }
            if (Count != otherPlannedTestCaseVariantValues.Count)
            {
                return false;
            }
            // Each item only needs some match in the other collection, and matching is not
            // one-to-one, so duplicates can pass: {A, A} checked against {A, B} has the same count
            // and returns true.
            foreach (var plannedTestCaseVariantValue in this)
            {
                PlannedTestCaseVariantValue pv = plannedTestCaseVariantValue;
                if (otherPlannedTestCaseVariantValues.Find(v => (v.TestVariantValueID == pv.TestVariantValueID) &&
                                   (v.PlannedTestCaseVariantID == pv.PlannedTestCaseVariantID)) == null)
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasSameVariantContent(PlannedTestCaseVariantValueCollection otherPlannedTestCaseVariantValues)
        {
            if ((Count == 0) && (otherPlannedTestCaseVariantValues.Count == 0))
            {
                return true;
            }
            if (Count != otherPlannedTestCaseVariantValues.Count)
            {
                return false;
            }
            foreach (var plannedTestCaseVariantValue in this)
            {
                PlannedTestCaseVariantValue pv = plannedTestCaseVariantValue;
                // Planned variant IDs are ignored here, so values assigned to different planned
                // variants still match when they point to the same test variant value.
                if (otherPlannedTestCaseVariantValues.Find(v => v.TestVariantValueID == pv.TestVariantValueID) == null)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
