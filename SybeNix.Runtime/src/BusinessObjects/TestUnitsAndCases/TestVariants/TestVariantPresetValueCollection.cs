/*
 * Compares sets of preset values for equal content, either against other preset values or against
 * test variant values.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValueCollection : DBObjectCollectionBase<TestVariantPresetValue>
	{
		public TestVariantPresetValueCollection()
		{
		}

		public TestVariantPresetValueCollection(IEnumerable<TestVariantPresetValue> collection)
			: base(collection)
		{
			Sort();
		}

		/// <summary>
		/// Requires equal counts and, for each item here, some item there with both the same value
		/// ID and the same group ID. Duplicates are not counted, so {A, A} against {A, B} gives
		/// true.
		/// </summary>
		public bool HasSameContent(TestVariantPresetValueCollection otherPresetValues)
		{
			if (Count == 0 && otherPresetValues.Count == 0)
				return true;

			if (Count != otherPresetValues.Count)
				return false;

			foreach (TestVariantPresetValue pv in this)
			{
				if (otherPresetValues.Find(v => v.TestVariantValueID == pv.TestVariantValueID && v.TestVariantPresetValueGroupID == pv.TestVariantPresetValueGroupID) == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Matches only the value ID against each variant value's ID; group IDs play no part.
		/// </summary>
		public bool HasSameContent(TestVariantValueCollection otherVariantValues)
		{
			if (Count == 0 && otherVariantValues.Count == 0)
				return true;

			if (Count != otherVariantValues.Count)
				return false;

			foreach (TestVariantPresetValue pv in this)
			{
				if (otherVariantValues.Find(v => v.ID == pv.TestVariantValueID) == null)
					return false;
			}
			return true;
		}
	}
}
