/*
 * Holds TestResult objects in a database-object collection; only the constructor that takes
 * existing results calls Sort, after the base receives them.
 */
#region using

using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestResults
{
  public class TestResultCollection : DBObjectCollectionBase<TestResult>
  {
    public TestResultCollection() { }

    public TestResultCollection(IEnumerable<TestResult> collection)
      : base(collection)
    {
    	// Runs after the base constructor has taken the items, so Sort sees the full starting set.
    	Sort();
    }
  }
}
