/*
 * Holds the TestVariantValue items of one test variant in a DBObjectCollectionBase and sorts them
 * whenever it is built from an existing sequence.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
  {
    /// <summary>
    /// TestVariantValue Collection
    /// </summary>
    public class TestVariantValueCollection : DBObjectCollectionBase<TestVariantValue>
      {
      #region Fields (1)

      /// <summary>
      /// Set only by the two-argument constructor, so it stays null for collections built by the
      /// other constructors.
      /// </summary>
      private readonly TestVariant _testVariant;

      #endregion Fields

      #region Constructors (3)

      public TestVariantValueCollection()
        {
        }

      /// <param name="collection"></param>
      public TestVariantValueCollection(IEnumerable<TestVariantValue> collection)
        : base(collection)
        {
        // Sort runs after the base constructor has taken the items, so the collection is ordered
        // from the start; the empty constructor skips this because it has nothing to order.
        Sort();
        }

      /// <param name="parent"></param>
      /// <param name="collection"></param>
      public TestVariantValueCollection(TestVariant parent, IEnumerable<TestVariantValue> collection)
        : base(collection)
        {
        _testVariant = parent;
        // The parent is stored before sorting. The TestVariant property can then read it whatever
        // the sort does.
        Sort();
        }

      #endregion Constructors

      #region Properties (1)

      // Read-Only Properties (1) 

      /// <summary>
      /// Gets the test variant.
      /// </summary>
      /// <value>The test variant.</value>
      public TestVariant TestVariant
        {
        get { return _testVariant; }
        }

      #endregion

      }
  }
