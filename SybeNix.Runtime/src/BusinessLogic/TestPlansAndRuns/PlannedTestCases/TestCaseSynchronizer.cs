/*
 * Brings the planned test cases in a list up to date from their library test cases. The kind
 * chooses the targets: the template case itself, the run copies reached through its list of
 * associated test run cases, or both. A cancel request is checked between cases, so work already
 * done stays in place. For each case the template step runs before its run copies.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases
{
    public class TestCaseSynchronizer : BusinessLogicControllerBase
    {
        public TestCaseSynchronizer(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project)
            : base(project)
        {
        }
        
        /// <summary>
        /// Cancellation is checked before each planned test case and before each associated test
        /// run case, so a cancel may leave the list only partly synchronized.
        /// </summary>
        public void Synchronize(TestPlan testPlan, PlannedTestCaseCollection rtcs, TestCaseSynchronizeKind kind, IAsynchronousCancel asynchronousCancel)
        {
            foreach (PlannedTestCase item in rtcs)
            {
                if (asynchronousCancel.WantCancel)
                {
                    return;
                }

                // can be done simultaneously:
                if (kind == TestCaseSynchronizeKind.All || kind == TestCaseSynchronizeKind.OnlyTemplate)
                {
                    item.SynchronizeFromOriginalTestCase();
                }

                // OnlyTestRuns leaves the template untouched and reaches run cases only through
                // the template's association list. A run case that is not associated with any case
                // in rtcs is therefore not synchronized.
                if (kind == TestCaseSynchronizeKind.All || kind == TestCaseSynchronizeKind.OnlyTestRuns)
                {
                    foreach (PlannedTestCase item2 in item.TemplateAllAssociatedTestRunPlannedTestCases)
                    {
                        if (asynchronousCancel.WantCancel)
                        {
                            return;
                        }

                        item2.SynchronizeFromOriginalTestCase();
                    }
                }
            }
        }        
    }
}
