/*
 * Callback that receives the source test plan and the new copy made from it.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
	public delegate void TestPlanCopiedDelegate(TestPlan copiedFromTestPlan,
		TestPlan newlyCopiedTestPlan);
}
