/*
 * Minimal name and ID pair describing a test plan.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class TestPlanModel
    {
        public TestPlanModel()
        {
        }

        public string Name { get; set; }
        public int Id { get; set; }
    }
}
