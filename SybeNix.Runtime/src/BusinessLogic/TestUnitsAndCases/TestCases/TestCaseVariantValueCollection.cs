/*
 * Collections of variant-value links for one test case variant, and a list of such collections,
 * with checks for whether a given set of links already exists. HasSameContent matches on both the
 * test variant value ID and the test case variant ID, and HasSameVariantContent on the test
 * variant value ID alone. The outer list asks whether any member matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
  public class TestCaseVariantValueCollection : Base.DBObjectCollectionBase<TestCaseVariantValue>
  {
    public TestCaseVariantValueCollection()
    {
    }

    /// <summary>
    /// Sorts after filling; the constructor that only sets TestCaseVariant leaves the list empty.
    /// </summary>
    public TestCaseVariantValueCollection(IEnumerable<TestCaseVariantValue> collection) : base(collection, true)
    {
      Sort();
    }

    public TestCaseVariantValueCollection(TestCaseVariant testCaseVariant)
    {
      TestCaseVariant = testCaseVariant;
    }

    public TestCaseVariantValueCollection(TestCaseVariant testCaseVariant, IEnumerable<TestCaseVariantValue> collection)
      : base(collection, true)
    {
      TestCaseVariant = testCaseVariant;
      Sort();
    }

    public TestCaseVariant TestCaseVariant { get; set; }

    public bool HasSameContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
    {
      // When the other collection is null, the result is true only if this collection contains a
      // null element.
      if (otherTestCaseVariantValues == null)
      {
        return this.Any(collection => collection == null);
      }
      else
      {
        // Two empty collections count as equal, and differing counts never do.
        if (Count == 0 && otherTestCaseVariantValues.Count == 0)
        {
          return true;
        }
        if (Count != otherTestCaseVariantValues.Count)
        {
          return false;
        }
        // Each element needs a partner with the same two IDs, but duplicates are not paired off,
        // so [A, A] matches [A, B].
        return this.All(pv => otherTestCaseVariantValues.Find(v => v.TestVariantValueID == pv.TestVariantValueID && v.TestCaseVariantID == pv.TestCaseVariantID) != null);
      }
    }

    public bool HasSameVariantContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
    {
      if (otherTestCaseVariantValues == null)
      {
        return this.Any(collection => collection == null);
      }
      else
      {
        if (Count == 0 && otherTestCaseVariantValues.Count == 0)
        {
          return true;
        }
        if (Count != otherTestCaseVariantValues.Count)
        {
          return false;
        }
        // The same check as above, except only the test variant value ID must match, so links to
        // different test case variants still count as the same.
        return this.All(pv => otherTestCaseVariantValues.Find(v => v.TestVariantValueID == pv.TestVariantValueID) != null);
      }
    }
  }

  public class TestCaseVariantValueCollectionCollection : List<TestCaseVariantValueCollection>
  {
    #region Constructors

    public TestCaseVariantValueCollectionCollection(IEnumerable<TestCaseVariantValueCollection> collection)
    {
      if (collection != null)
      {
        AddRange(collection);
        // Sorts only when there are at least two members and the first implements IComparable; a
        // null first member skips sorting.
        if (Count > 1)
        {
          if (this[0] is IComparable || this[0] is IComparable<TestCaseVariantValueCollection>)
          {
            Sort();
          }
        }
      }
    }

    #endregion

    public bool ContainsNullItem
    {
      get { return this.Any(collection => collection == null); }
    }

    public bool HasSameContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
    {
      if (otherTestCaseVariantValues != null)
      {
        // True if any non-null member has the same content; for a null argument, true only if the
        // list holds a null member.
        return this.Any(collection => collection != null && collection.HasSameContent(otherTestCaseVariantValues));
      }
      else
      {
        return this.Any(collection => collection == null);
      }
    }

    public bool HasSameVariantContent(TestCaseVariantValueCollection otherTestCaseVariantValues)
    {
      if (otherTestCaseVariantValues != null)
      {
        return this.Any(collection => collection != null && collection.HasSameVariantContent(otherTestCaseVariantValues));
      }
      else
      {
        return this.Any(collection => collection == null);
      }
    }
  }
}
