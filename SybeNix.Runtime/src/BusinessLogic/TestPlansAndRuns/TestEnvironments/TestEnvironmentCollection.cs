using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments
{
    /// <summary>
    /// Typed collection of environments as loaded by the manager.
    /// </summary>
    public class TestEnvironmentCollection
        :
        DBObjectCollectionBase<TestEnvironment>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TestEnvironmentCollection"/> class.
        /// </summary>
        public TestEnvironmentCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestEnvironmentCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public TestEnvironmentCollection(IEnumerable<TestEnvironment> collection)
            :
            base(collection, true)
        {
        }
    }
}
