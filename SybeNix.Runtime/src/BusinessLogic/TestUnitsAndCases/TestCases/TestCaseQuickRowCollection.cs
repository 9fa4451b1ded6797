/*
 * Holds quick rows and builds a string key from their IDs in the order the collection holds them.
 */
using System.Collections.Generic;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases
{
	public class TestCaseQuickRowCollection : DBObjectCollectionBase<TestCaseQuickRow>
	{
		public TestCaseQuickRowCollection()
		{
		}

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public TestCaseQuickRowCollection(IEnumerable<TestCaseQuickRow> collection) : base(collection, true)
		{
			Sort();
		}

		/// <summary>
		/// Hasht die Sammlung.
		/// </summary>
		public string CalculateHash()
		{
			// Appends each ID followed by a dash, so IDs 3 and 7 give "3-7-" and an empty
			// collection gives an empty string.
			var b = new StringBuilder();
			foreach (TestCaseQuickRow item in this)
			{
				b.Append(item.ID);
				b.Append('-');
			}

			return b.ToString();
		}
	}
}
