/*
 * Holds the planned test cases of a planned test unit, sorting them when built from an existing
 * sequence and adding up their estimated durations on request.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;

namespace SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases {
    public class PlannedTestCaseCollection : DBObjectCollectionBase<PlannedTestCase> {

        /// <summary>
        /// Stays null when either of the first two constructors is used, so PlannedTestUnit then
        /// returns null.
        /// </summary>
        private readonly PlannedTestUnit _plannedTestUnit;

        public PlannedTestCaseCollection() : base() {
        }

        public PlannedTestCaseCollection(IEnumerable<PlannedTestCase> collection)
            : base(collection) {
            Sort();
        }

        public PlannedTestCaseCollection(PlannedTestUnit parent, IEnumerable<PlannedTestCase> collection) : base(collection) {
            _plannedTestUnit = parent;
            Sort();
        }

        public PlannedTestUnit PlannedTestUnit {
            get { return _plannedTestUnit; }
        }

        public TimeSpan EstimatedDuration {
            get {
                // Starting from zero makes an empty collection report TimeSpan.Zero; cases of 5
                // and 10 minutes give 15 minutes.
                TimeSpan result = TimeSpan.Zero;
                foreach (PlannedTestCase item in this) {
                    result += item.TestCaseEstimatedDuration;
                }
                return result;
            }
        }

    }
}
