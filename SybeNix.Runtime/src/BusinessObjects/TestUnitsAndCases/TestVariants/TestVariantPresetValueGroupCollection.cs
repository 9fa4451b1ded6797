/*
 * Lists a preset's value groups, optionally recording the preset as Parent. The constructors that
 * take items accept a null sequence. When given more than one item, they sort them by the groups'
 * own comparison: order position, then preset ID, then ID.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestVariants
{
	public class TestVariantPresetValueGroupCollection : List<TestVariantPresetValueGroup>
	{
		private readonly TestVariantPreset _parent;


		public TestVariantPresetValueGroupCollection()
		{
		}

		public TestVariantPresetValueGroupCollection(IEnumerable<TestVariantPresetValueGroup> collection)
		{
			if (collection != null)
			{
				AddRange(collection);
				if (Count > 1)
					Sort();
			}
		}

		public TestVariantPresetValueGroupCollection(TestVariantPreset parent)
		{
			_parent = parent;
		}

		public TestVariantPresetValueGroupCollection(TestVariantPreset parent, IEnumerable<TestVariantPresetValueGroup> collection)
		{
			_parent = parent;
			if (collection != null)
			{
				AddRange(collection);
				if (Count > 1)
					Sort();
			}
		}

		public TestVariantPreset Parent
		{
			get { return _parent; }
		}
	}
}
