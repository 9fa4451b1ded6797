/*
 * Carries what the test run execution page needs. The second constructor sets the run ID and an
 * optional test case ID, and setters fill the rest: the selectable results, the current case
 * variant and its position, and settings for empty results, bug tracking, markdown editors and a
 * keep-alive interval.
 */
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.WebMvcApplication.Code.AppHost;
using SybeNix.WebMvcApplication.Controllers;
using SybeNix.WebMvcApplication.ViewModels.TestCase;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class RunStartModel
    {
        public RunStartModel()
        {
        }

        public RunStartModel(int id, int? @case)
        {
            ID = id;
            Case = @case;
        }

        public int ID { get; set; }
        public int? Case { get; set; }
        public IEnumerable<TestResultModel> TestResultCollection { get; set; }
        public TestCaseModel TestCaseVariant { get; set; }
        public TestCasePosition TestCasePosition { get; set; }
        public bool AllowEmptyTestResults { get; set; }
        public bool BugTrackerEnabled { get; set; }
        public double KeepAliveInterval { get; set; }

        public bool UseMarkdownEditors
        {
            get;
            set;
        }
    }
}
