/*
 * Holds test cases, optionally tied to a parent test unit, and sums their estimated durations;
 * constructors given initial items call Sort once the base has them.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases
{
    public class TestCaseCollection : DBObjectCollectionBase<TestCase>
    {
        /// <summary>
        /// Stays null when a constructor without a parent is used, so callers of TestUnit must
        /// allow null.
        /// </summary>
        private readonly TestUnit _testUnit;

        public TestCaseCollection() 
        {            
        }

        public TestCaseCollection(IEnumerable<TestCase> collection)
            : base(collection)
        {
            Sort();
        }

        public TestCaseCollection(TestUnit parent)
        {
            _testUnit = parent;
        }

        public TestCaseCollection(TestUnit parent, IEnumerable<TestCase> collection)
            : base(collection)
        {
            _testUnit = parent;
            Sort();
        }

        public TestUnit TestUnit
        {
            get { return _testUnit; }
        }

        public TimeSpan SumEstimatedDuration
        {
            get
            {
                // Starting at zero means an empty collection yields TimeSpan.Zero; items of 5 and
                // 10 minutes give 15.
                TimeSpan result = TimeSpan.Zero;
                ForEach(o => result += o.EstimatedDuration);
                return result;
            }
        }
    }
}
