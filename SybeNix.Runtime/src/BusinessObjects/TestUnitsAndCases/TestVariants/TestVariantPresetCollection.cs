/*
 * Holds a set of presets. The constructor that takes items sorts them once; the empty constructor
 * starts with no items.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessObjects.Base;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetCollection : DBObjectCollectionBase<TestVariantPreset>
	{
		public TestVariantPresetCollection()
		{
		}

		public TestVariantPresetCollection(IEnumerable<TestVariantPreset> collection) : base(collection)
		{
			Sort();
		}
	}
}
