/*
 * Holds planned test case dependencies, optionally together with the planned test case they belong
 * to.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseDependencyCollection : DBObjectCollectionBase<PlannedTestCaseDependency>
    {
        # region ctors

        public PlannedTestCaseDependencyCollection()
        {}

        /// <summary>
        /// Sorts the given items unless autoSort is false; the parent stays null.
        /// </summary>
        public PlannedTestCaseDependencyCollection(IEnumerable<PlannedTestCaseDependency> collection, bool autoSort = true)
            : base(collection, true)
        {
            if (autoSort)
            {
                Sort();
            }
        }

        /// <summary>
        /// Starts empty but records the parent.
        /// </summary>
        public PlannedTestCaseDependencyCollection(PlannedTestCase parent)
        {
            PlannedTestCase = parent;
        }

        /// <summary>
        /// Always sorts the given items and records the parent.
        /// </summary>
        public PlannedTestCaseDependencyCollection(PlannedTestCase parent, IEnumerable<PlannedTestCaseDependency> collection)
            : base(collection, true)
        {
            PlannedTestCase = parent;
            Sort();
        }

        #endregion

        #region PlannedTestCase

        /// <summary>
        /// Null unless a constructor that takes a parent set it; there is no setter.
        /// </summary>
        public PlannedTestCase PlannedTestCase { get; }

        #endregion
    }
}
