/*
 * Sorted list of TestResult. The collection constructor treats null as empty and sorts by
 * TestResult.CompareTo.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

public class TestResultCollection : DBObjectCollectionBase<TestResult>
{
    public TestResultCollection()
    {
    }

    public TestResultCollection(IEnumerable<TestResult> collection) : base(collection ?? [], true) => Sort();
}
