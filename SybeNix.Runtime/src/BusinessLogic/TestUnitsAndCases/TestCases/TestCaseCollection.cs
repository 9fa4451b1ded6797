/*
 * A collection of test cases that is sorted on construction unless autoSort is false. It is
 * optionally tied to a parent test unit and can total the cases' estimated durations.
 */
using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

public class TestCaseCollection : DBObjectCollectionBase<TestCase>
{
	#region Constructors
	public TestCaseCollection()
	{
	}

	public TestCaseCollection(IEnumerable<TestCase> collection, bool autoSort = true)
		: base(collection)
	{
		if (autoSort)
		{
			Sort();
		}
	}

	/// <summary>As above; with removeDuplicates a test case listed twice is kept once.</summary>
	public TestCaseCollection(IEnumerable<TestCase> collection, bool removeDuplicates, bool autoSort = true)
		: this(removeDuplicates && collection != null ? System.Linq.Enumerable.Distinct(collection) : collection, autoSort)
	{
	}

	/// <summary>
	/// Starts empty and unsorted. TestUnit can only be set here or in the other parent constructor,
	/// and is null otherwise.
	/// </summary>
	public TestCaseCollection(TestUnit parent)
	{
		this.TestUnit = parent;
	}

	public TestCaseCollection(TestUnit parent, IEnumerable<TestCase> collection)
		: base(collection)
	{
		this.TestUnit = parent;
		Sort();
	}
	#endregion

	#region Public Members

	public TestUnit TestUnit { get; }

	/// <summary>
	/// Starts at zero and adds each case's EstimatedDuration. For example, 10 and 25 minutes give
	/// 35 minutes, and an empty collection gives TimeSpan.Zero.
	/// </summary>
	public TimeSpan SumEstimatedDuration
	{
		get
		{
			TimeSpan sum = TimeSpan.Zero;
			ForEach(o =>
			{
				sum += o.EstimatedDuration;
			});
			return sum;
		}
	}
	#endregion
}
