using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits
{
	/// <summary>
	/// collection of test unit (suit) objects
	/// </summary>
	public class TestUnitCollection : DBObjectCollectionBase<TestUnit>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TestUnitCollection()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="collection"></param>
		public TestUnitCollection(IEnumerable<TestUnit> collection)
			: base(collection)
		{
			// Sorting here means every collection built from a sequence follows the TestUnit
			// ordering, regardless of the order the query returned rows in.
			Sort();
		}

		/// <summary>
		/// Returns the child test cases for the complete test unit collection
		/// </summary>
		public TestCaseCollection ChildTestCasesDeepFlat
		{
			get
			{
				// Concatenates each unit's deep child cases in collection order; an empty
				// collection yields an empty result, and duplicates are not removed if units
				// overlap.
				TestCaseCollection result = new TestCaseCollection();

				foreach (TestUnit testUnit in this)
					result.AddRange(testUnit.ChildTestCasesDeepFlat);

				return result;
			}
		}
	}
}
