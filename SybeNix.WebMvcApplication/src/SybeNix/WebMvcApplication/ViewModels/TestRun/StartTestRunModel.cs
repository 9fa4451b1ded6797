/*
 * Holds the input and choices for starting a test run. Title is required. The Display attributes
 * take their labels from the TestRunRes resources, so label text is changed there. Selections are
 * kept both as objects and as flags and strings: AllTestCases and AllVariants sit next to
 * TestCaseIds and VariantIds, plus TestPlanId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using Kendo.Mvc.UI;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.WebMvcApplication.Resources;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class StartTestRunModel
    {
        public List<TestPlanModel> TestPlans { get; set; }
        [Required]
        [Display(Name = "Title",  ResourceType = typeof(TestRunRes))]
        public string Title { get; set; }
        public List<TreeViewItemModel> TestSuits { get; set; }
        public string[] Environments { get; set; }
        [Display(Name = "Environment",  ResourceType = typeof(TestRunRes))]
        public string Environment { get; set; }
        public bool CreateTestRunsWithWizard { get; set; }
        public DataTable TestVariants { get; set; }
        [Display(Name = "TestPlan",  ResourceType = typeof(TestRunRes))]
        public TestPlan TestPlan { get; set; }
        [Display(Name = "TestCases",  ResourceType = typeof(TestRunRes))]
        public PlannedTestCaseCollection TestCases { get; set; }
        [Display(Name = "Variants",  ResourceType = typeof(TestRunRes))]
        public string Variants { get; set; }
        public int TestPlanId { get; set; }
        public bool AllTestCases { get; set; }
        public bool AllVariants { get; set; }
        public string TestCaseIds { get; set; }
        public string VariantIds { get; set; }
    }
}
