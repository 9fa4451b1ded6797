/*
 * Recomputes derived hierarchy data for one test plan in three fixed phases: parent hierarchy IDs,
 * then order positions, then heading numbers, and finally clears the project's persistent cache.
 * The whole run happens inside an InternalProjectRecalculationDisabler scope. Before each phase
 * the optional cancel callback is polled; a Cancel answer aborts the run with
 * OperationCanceledException, and then the cache is not cleared. Each phase walks the plan's
 * flattened planned test units, test cases and variants, always requested with
 * IgnoreTestRunCumulationSettings set to true.
 */
using VelbeLio;
using Ralvenor.VoyagerLibrary.Common.IO;
using SybeNix.Runtime.Code.AppHost;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.TestRuns;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public class ProjectContextRecalculatorTestPlan
    {
        /// <summary>
        /// Passed through unchanged to every order-position and heading-number call.
        /// </summary>
        private readonly AsynchronousMode _asynchronousMode;

        /// <summary>
        /// May be null, in which case the run cannot be cancelled.
        /// </summary>
        private readonly Cancelable _cancelable;

        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public ProjectContextRecalculatorTestPlan(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project, Cancelable cancelable, AsynchronousMode asynchronousMode)
        {
            _project = project;
            _cancelable = cancelable;
            _asynchronousMode = asynchronousMode;
        }

        /// <summary>
        /// The using block disposes the disabler both on normal completion and when a phase throws,
        /// including on cancellation.
        /// </summary>
        public void RecalculateCalculatedValues(TestPlan item)
        {
            using (new InternalProjectRecalculationDisabler(_project))
            {
                doRecalculate(item);
            }
        }

        /// <summary>
        /// Heading numbers are recomputed last, after hierarchy IDs and order positions. The cache
        /// is cleared only when all three phases finish without an exception.
        /// </summary>
        private void doRecalculate(TestPlan item)
        {
            doRecalculateHierachyIDs(item);
            doRecalculateHierachyOrderPositions(item);
            doRecalculateHeadingNumbers(item);

            _project.PersistentCacheManager.ClearAll();
        }

        /// <summary>
        /// The callback is invoked with null and only its CancelMode result matters. It is polled
        /// once per phase, so a cancel request made during a phase takes effect at the start of the
        /// next phase, or not at all after the last one.
        /// </summary>
        private void handleCancel()
        {
            if (_cancelable != null)
            {
                var m = _cancelable(null);
                if (m == CancelMode.Cancel)
                {
                    throw new System.OperationCanceledException();
                }
            }
        }

        /// <summary>
        /// Three separate passes, one per item kind: every planned test case is processed before
        /// any planned test unit, and variants come last.
        /// </summary>
        private void doRecalculateHeadingNumbers(TestPlan testPlan)
        {
            handleCancel();
            foreach (IOrderPositionExtended child in testPlan.GetAllPlannedTestCasesDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                child.RecalculateHeadingNumbers(_asynchronousMode);
            }
            foreach (IOrderPositionExtended child in testPlan.GetAllPlannedTestUnitsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                child.RecalculateHeadingNumbers(_asynchronousMode);
            }
            foreach (IOrderPositionExtended child in testPlan.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                child.RecalculateHeadingNumbers(_asynchronousMode);
            }
        }

        /// <summary>
        /// Works top down: the plan itself, then each test environment and its test runs, then
        /// every planned test unit and test case from the flat lists. Units, cases and variants
        /// also get their child order positions recalculated here, ahead of the order-position
        /// phase.
        /// </summary>
        private void doRecalculateHierachyIDs(TestPlan testPlan)
        {
            handleCancel();
            ((IHierarchy)testPlan).RecalculateParentHierarchyIDs();
            TestEnvironmentCollection testEnvironments = testPlan.TestEnvironments;
            foreach (TestEnvironment testEnvironment in testEnvironments)
            {
                ((IHierarchy)testEnvironment).RecalculateParentHierarchyIDs();
                foreach (TestRun testRun in testEnvironment.TestRuns)
                {
                    ((IHierarchy)testRun).RecalculateParentHierarchyIDs();
                }
            }
            foreach (PlannedTestUnit TestUnit in testPlan.GetAllPlannedTestUnitsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                ((IHierarchy)TestUnit).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)TestUnit).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            foreach (PlannedTestCase testCase in testPlan.GetAllPlannedTestCasesDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                ((IHierarchy)testCase).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)testCase).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                // For every variant, the parent hierarchy IDs of its ResultItem are recalculated
                // as well. Casting a null ResultItem yields null, so the null-conditional call
                // skips variants without one.
                foreach (PlannedTestCaseVariant testCaseVariant in testCase.Variants)
                {
                    ((IHierarchy)testCaseVariant).RecalculateParentHierarchyIDs();
                    ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                    ((IHierarchy)testCaseVariant.ResultItem)?.RecalculateParentHierarchyIDs();
                }
            }
        }

        /// <summary>
        /// Each item first has its children's order positions normalized, then its own parent-side
        /// and child-side positions recalculated. Test cases are processed before test units here,
        /// the reverse of the order in doRecalculateHierachyIDs.
        /// </summary>
        private void doRecalculateHierachyOrderPositions(TestPlan testPlan)
        {
            handleCancel();
            foreach (PlannedTestCase child in testPlan.GetAllPlannedTestCasesDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(child, _asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            foreach (PlannedTestUnit child in testPlan.GetAllPlannedTestUnitsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(child, _asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            foreach (PlannedTestCaseVariant child in testPlan.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation { IgnoreTestRunCumulationSettings = true }))
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(child, _asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)child).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
        }
    }

}
