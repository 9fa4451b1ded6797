/*
 * Treats test cases as equal when their IDs match, and hashes by ID to stay consistent.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

public class TestCaseEqualityComparer : IEqualityComparer<TestCase>
{
	#region Public Methods

	public bool Equals(TestCase? one, TestCase? two)
	{
		return one!.ID.Equals(two!.ID);
	}

	public int GetHashCode(TestCase item)
	{
		return item.ID.GetHashCode();
	}
	#endregion
}
