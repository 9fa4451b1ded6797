using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;

/// <summary>
/// A strongly typed collection for <see cref="TestVariant"/> objects.
/// </summary>
public class TestVariantCollection : DBObjectCollectionBase<TestVariant>
{
	public TestVariantCollection()
	{
	}

	/// <summary>
	/// A null sequence gives an empty collection; items are sorted with TestVariant.CompareTo.
	/// </summary>
	public TestVariantCollection(IEnumerable<TestVariant> collection)
		: base(collection ?? System.Array.Empty<TestVariant>(), true)
	{
		Sort();
	}
}
