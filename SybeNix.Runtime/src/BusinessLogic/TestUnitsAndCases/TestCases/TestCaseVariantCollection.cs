/*
 * Holds a test case's variants and builds a text key from their IDs in enumeration order. The
 * constructor that takes items sorts them first; the empty one does not.
 */
using System.Collections.Generic;
using System.Text;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
  public class TestCaseVariantCollection : Base.DBObjectCollectionBase<TestCaseVariant>
  {
    public TestCaseVariantCollection()
    {
    }

    public TestCaseVariantCollection(IEnumerable<TestCaseVariant> collection) : base(collection, true)
    {
      Sort();
    }

    public string CalculateHash()
    {
      StringBuilder builder = new StringBuilder();

      foreach (TestCaseVariant tcv in this)
      {
        // IDs 3 and 7 in that order give "3-7-", since every ID carries a trailing dash.
        builder.Append(tcv.ID);
        builder.Append("-");
      }

      return builder.ToString();
    }
  }
}
