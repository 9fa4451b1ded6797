/*
 * Typed collection of TestPlanRepeaterItem rows. It can be created empty or from a sequence of
 * items passed on to the base collection.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.RepeaterItems.Base;

namespace SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns
{
	public class TestPlanRepeaterItemCollection
		: RepeaterItemCollectionBase<TestPlanRepeaterItem, TestPlan>
	{
		#region Constructor / Destructor

		public TestPlanRepeaterItemCollection()
		{
		}

		public TestPlanRepeaterItemCollection( IEnumerable<TestPlanRepeaterItem> items )
			: base( items )
		{
		}

		#endregion // Constructor / Destructor
	}
}
