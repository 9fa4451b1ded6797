/*
 * Holds PlannedTestCaseResultItem objects in a DBObjectCollectionBase, optionally tied to their
 * parent PlannedTestCase.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

public class PlannedTestCaseResultItemCollection
    : DBObjectCollectionBase<PlannedTestCaseResultItem>
{
    public PlannedTestCaseResultItemCollection()
    {
    }

    public PlannedTestCaseResultItemCollection(IEnumerable<PlannedTestCaseResultItem> collection)
        : base(collection, true)
    {
        // This class sorts only at construction, after the base has taken the items.
        Sort();
    }

    public PlannedTestCaseResultItemCollection(PlannedTestCase parent,
                                          IEnumerable<PlannedTestCaseResultItem> collection)
        : base(collection, true)
    {
        PlannedTestCase = parent;
        Sort();
    }

    /// <summary>
    /// Null unless the parent constructor is used; get-only, so fixed after construction.
    /// </summary>
    public PlannedTestCase PlannedTestCase { get; }
}
