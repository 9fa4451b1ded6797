/*
 * Builds the web API status of one test run. Every planned test case result is grouped by result
 * name into a counted item, and the run's state, name, environment and times are copied alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.WebMvcApplication.Code.WebApiModels;

namespace SybeNix.WebMvcApplication.Code.WebApiBusinessLogic
{
    public static class WebApiStatusHelper
    {
        public static WebApiTestRunStatusResultModel CalcResult(Project project, TestRun testRun)
        {
            PlannedTestCaseResultItemCollection res2 = testRun.GetAllPlannedTestCaseResultItems();
            WebApiTestRunStatusResultModel ret = new WebApiTestRunStatusResultModel();

            List<WebApiOneItemStatusResultModel> res = new List<WebApiOneItemStatusResultModel>();

            foreach (PlannedTestCaseResultItem plannedTestCaseResultItem in res2)
            {
                TestResult testResult = plannedTestCaseResultItem.TestResult;
                // Items match by Name only, so an item keeps the Mode of the first result seen
                // with that name.
                var testResultItem = res.FirstOrDefault(i => i.Name == testResult.Name);
                if (testResultItem == null)
                {
                    res.Add(new WebApiOneItemStatusResultModel { Name = testResult.Name, Count = 1, Mode = testResult.Mode.DeclaredName() });
                }
                else
                {
                    // Example: results Passed, Failed, Passed give Passed with Count 2 and Failed
                    // with Count 1, in first-seen order.
                    testResultItem.Count++;
                }
            }

            ret.State = testRun.State.DeclaredName();
            ret.Name = testRun.Name;
            // A run without an environment yields a null Environment.
            ret.Environment = testRun.TestEnvironment?.Name;
            ret.StartedAt = testRun.DateStarted;
            ret.FinishedAt = testRun.DateFinished;
            ret.StatusItems = res.ToArray();

            return ret;
        }
    }
}
