/*
 * A collection of dependencies, sorted on construction unless autoSort is false. It is optionally
 * tied to the test case it belongs to, which is set only by the parent constructors.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

public class TestCaseDependencyCollection : DBObjectCollectionBase<TestCaseDependency>
{
	#region Constructors
	public TestCaseDependencyCollection()
	{
	}

	public TestCaseDependencyCollection(IEnumerable<TestCaseDependency> collection, bool autoSort = true)
		: base(collection)
	{
		if (autoSort)
		{
			Sort();
		}
	}

	public TestCaseDependencyCollection(TestCase parent)
	{
		this.TestCase = parent;
	}

	public TestCaseDependencyCollection(TestCase parent, IEnumerable<TestCaseDependency> collection)
		: base(collection)
	{
		this.TestCase = parent;
		Sort();
	}

	#endregion

	#region Public Members
	public TestCase TestCase { get; }
	#endregion
}
