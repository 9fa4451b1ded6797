/*
 * Reduces a test result to its ID and name. A null result gives ID -1 and an empty name.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;

namespace SybeNix.WebMvcApplication.ViewModels.TestRun
{
    public class TestResultModel
    {
        public TestResultModel(TestResult testResult)
        {
            ID = testResult?.ID ?? -1;
            Name = testResult?.Name ?? string.Empty;
        }

        public string Name { get; set; }
        public int ID { get; set; }
    }
}
