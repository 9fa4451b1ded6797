using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants
{
    /// <summary>
    /// Represents a collection of test variant values.
    /// </summary>
    public class TestVariantValueCollection : DBObjectCollectionBase<TestVariantValue>
    {
        /// <summary>
        /// Initializes a new instance of theclass.
        /// </summary>
        public TestVariantValueCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of theclass.
        /// </summary>
        public TestVariantValueCollection(IEnumerable<TestVariantValue> collection)
            : base(collection ?? new TestVariantValue[0], true)
        {
            // Sorts by position, then ID, then name, as defined by TestVariantValue.CompareTo, so
            // the order does not depend on the order of the input.
            Sort();
        }

        /// <summary>
        /// Initializes a new instance of theclass.
        /// </summary>
        public TestVariantValueCollection(TestVariant parent, IEnumerable<TestVariantValue> collection)
            : base(collection ?? new TestVariantValue[0], true)
        {
            // Set only by this constructor; the other constructors leave the owner null. A null
            // collection gives an empty, owned list.
            TestVariant = parent;
            Sort();
        }

        /// <summary>
        /// Gets the <see cref="TestVariant"/> object that owns this collection of test variant values.
        /// </summary>
        public TestVariant TestVariant { get; }
    }
}
