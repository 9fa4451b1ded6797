using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMain.Code.RepeaterItems.Base;

namespace SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns
{
	/// <summary>
	/// Data-binding row over a test plan. Every getter reads Item without a null check, so Item
	/// must be set before binding.
	/// </summary>
	public class TestPlanRepeaterItem
		: RepeaterItemBase<TestPlanRepeaterItem, TestPlan>
	{
		public string Result
		{
			get
			{
				return Item.CumulatedResultName;
			}
		}
		public string Name
		{
			get
			{
				return Item.Name;
			}
		}
		
		public string Path 
		{
			get
			{
				return Item.FullVisualParentPath;
			}
		}
	}
}
