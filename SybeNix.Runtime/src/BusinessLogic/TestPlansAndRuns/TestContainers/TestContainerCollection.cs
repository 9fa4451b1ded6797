/*
 * Typed collection of test containers built on DBObjectCollectionBase, either empty or filled from
 * any sequence, as the access-control filters do.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    public class TestContainerCollection : DBObjectCollectionBase<TestContainer>
    {
        public TestContainerCollection()
            : base()
        {
        }

        public TestContainerCollection(IEnumerable<TestContainer> collection)
            : base(collection, true)
        {
        }
    }
}
