/*
 * A collection of result item details that, when built from a sequence, sorts its contents
 * straight after the base constructor has filled it.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseResultItemDetailCollection : DBObjectCollectionBase<PlannedTestCaseResultItemDetail>
	{
		public PlannedTestCaseResultItemDetailCollection()
		{
			/* nothing in here */
		}

		public PlannedTestCaseResultItemDetailCollection(System.Collections.Generic.IEnumerable<PlannedTestCaseResultItemDetail> collection)
			: base(collection, true)
		{
			Sort();
		}
	}
}
