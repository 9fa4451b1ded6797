/*
 * Holds planned test cases, optionally for one planned test unit, and sums their estimated
 * durations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
	public class PlannedTestCaseCollection : DBObjectCollectionBase<PlannedTestCase>
    {
        #region ctors

        public PlannedTestCaseCollection()
        {}

        /// <summary>
        /// Sorts the given items; the parameterless constructor does not sort.
        /// </summary>
        public PlannedTestCaseCollection(IEnumerable<PlannedTestCase> collection)
            : base(collection,true)
        {
            Sort();
        }

        /// <summary>
        /// Works like the collection constructor but also records the parent unit; the other
        /// constructors leave it null.
        /// </summary>
        public PlannedTestCaseCollection(PlannedTestUnit parent,IEnumerable<PlannedTestCase> collection) : base(collection, true)
        {
            PlannedTestUnit = parent;
            Sort();
        }

        #endregion

        #region PlannedTestUnit

        public PlannedTestUnit PlannedTestUnit { get; }

        #endregion

        /// <summary>
        /// Sums TestCaseEstimatedDuration over all items, and an empty collection gives
        /// TimeSpan.Zero.
        /// </summary>
        public TimeSpan EstimatedDuration => this.Aggregate(TimeSpan.Zero, (current, plannedTestCase) => current + plannedTestCase.TestCaseEstimatedDuration);
    }
}
