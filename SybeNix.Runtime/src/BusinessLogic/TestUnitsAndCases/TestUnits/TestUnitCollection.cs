/*
 * Holds test units and sorts them when the collection is built from a sequence. It can flatten
 * every test case beneath its units into one collection by appending each unit's own deep-flat
 * list in collection order.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
    public class TestUnitCollection : DBObjectCollectionBase<TestUnit>
    {
        public TestUnitCollection()
        {
        }

        /// <summary>
        /// The collection is sorted once, after filling. The parameterless constructor does no
        /// sorting.
        /// </summary>
        public TestUnitCollection(IEnumerable<TestUnit> collection) : base(collection, true)
        {
            Sort();
        }

        public TestCaseCollection ChildTestCasesDeepFlat
        {
            get
            {
                TestCaseCollection result = new TestCaseCollection();
                foreach (TestUnit child in this)
                {
                    result.AddRange(child.ChildTestCasesDeepFlat);
                }
                return result;
            }
        }
    }
}
