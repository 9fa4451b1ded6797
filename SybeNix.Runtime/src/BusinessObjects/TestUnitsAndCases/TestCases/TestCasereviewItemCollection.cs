/*
 * Typed collection of test case review items. The constructor taking items sorts them after
 * copying, while the parameterless one starts empty.
 */
#region Using directives

using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

#endregion

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
	public class TestCaseReviewItemCollection : DBObjectCollectionBase<TestCaseReviewItem>
	{
		
		#region Constructors

		public TestCaseReviewItemCollection()
		{
		}

		public TestCaseReviewItemCollection(IEnumerable<TestCaseReviewItem> collection)
			: base(collection)
		{
			Sort();
		}

		#endregion

	}
}
