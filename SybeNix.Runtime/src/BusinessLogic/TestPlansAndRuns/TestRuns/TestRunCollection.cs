/*
 * Holds test runs, optionally tied to a parent test plan. The constructors that take items sort
 * them, and EnsureNoneVendorImported calls each run's own check.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;

public class TestRunCollection : DBObjectCollectionBase<TestRun>
{
	public TestRunCollection()
	{
	}

	public TestRunCollection(IEnumerable<TestRun> collection) : base(collection, true)
	{
		Sort();
	}

	public TestRunCollection(TestPlan? parent)
	{
		Parent = parent;
	}

	public TestRunCollection(TestPlan? parent,
		IEnumerable<TestRun> collection) : base(collection, true)
	{
		Parent = parent;
		Sort();
	}

	/// <summary>
	/// Parent is set only by the constructors.
	/// </summary>
	public TestPlan? Parent { get; private set; }

	internal void EnsureNoneVendorImported()
	{
		foreach (TestRun testRun in this)
		{
			testRun.EnsureNotVendorImported();
		}
	}
}
