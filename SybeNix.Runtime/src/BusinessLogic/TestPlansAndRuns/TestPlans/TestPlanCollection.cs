using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Collection of test plans.
    /// </summary>
    public class TestPlanCollection : Base.DBObjectCollectionBase<TestPlan>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestPlanCollection"/> class.
        /// </summary>
        public TestPlanCollection()
        { }
        /// <summary>
        /// Initializes a new instance from the provided collection.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public TestPlanCollection(IEnumerable<TestPlan> collection) : base(collection, true)
        { }
    }
}
