/*
 * Rebuilds the derived values of a test plan and the items under it: hierarchy IDs, order
 * positions and heading numbers. These phases run in a fixed order inside a scope that disables
 * project recalculation, and the project's persistent cache is cleared at the end. The project,
 * the cancel callback and the asynchronous mode are fixed at construction and shared by every
 * phase. Cancellation is polled once at the start of each phase, so a cancel request takes effect
 * only between phases.
 */
#nullable enable

using System;

using Ralvenor.VoyagerLibrary.Core.Common.IO;

using VelbeLio;

using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects
{
    /// <summary>
    /// One instance can recalculate several test plans in turn, since it keeps no per-plan state.
    /// </summary>
    public class ProjectContextRecalculatorTestPlan
    {
        AsynchronousMode _AsynchronousMode;

        Project _Project;

        /// <summary>
        /// May be null; handleCancel then never cancels.
        /// </summary>
        Cancelable _Cancelable;

        public ProjectContextRecalculatorTestPlan(
            Project project,
            Cancelable cancelable,
            AsynchronousMode asynchronousMode
        )
        {
            _Project = project;
            _Cancelable = cancelable;
            _AsynchronousMode = asynchronousMode;
        }

        public void RecalculateCalculatedValues(TestPlan item)
        {
            // The using block disposes the disabler even when a phase throws, including on
            // cancellation.
            using (new InternalProjectRecalculationDisabler(_Project))
            {
                this.doRecalculate(item);
            }
        }

        /// <summary>
        /// Hierarchy IDs come first, then order positions, and heading numbers last. Every item
        /// walk passes IgnoreTestRunCumulationSettings = true.
        /// </summary>
        void doRecalculate(TestPlan item)
        {
            this.doRecalculateHierachyIDs(item);

            this.doRecalculateHierachyOrderPositions(item);
            this.doRecalculateHeadingNumbers(item);

            // Runs only if all three phases finish; a cancel or any other exception skips it, so
            // cached values stay as they were.
            _Project.PersistentCacheManager.ClearAll();
        }

        /// <summary>
        /// The callback gets null as its argument. Only CancelMode.Cancel aborts; any other result,
        /// or a missing callback, lets work go on.
        /// </summary>
        void handleCancel()
        {
            if (_Cancelable?.Invoke(null) == CancelMode.Cancel)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Planned test cases are handled first, then test units, then test case variants, each
        /// list taken deep and flat from the plan.
        /// </summary>
        void doRecalculateHeadingNumbers(TestPlan testPlan)
        {
            handleCancel();

            foreach (PlannedTestCase plannedTestCase
                in testPlan.GetAllPlannedTestCasesDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                plannedTestCase.RecalculateHeadingNumbers(_AsynchronousMode);
            }

            foreach (PlannedTestUnit plannedTestUnit
                in testPlan.GetAllPlannedTestUnitsDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                plannedTestUnit.RecalculateHeadingNumbers(_AsynchronousMode);
            }

            foreach (PlannedTestCaseVariant plannedTestCaseVariant
                in testPlan.GetAllPlannedTestCaseVariantsDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                plannedTestCaseVariant.RecalculateHeadingNumbers(_AsynchronousMode);
            }
        }

        /// <summary>
        /// Covers two trees: the plan with its environments and their runs, and the planned units
        /// and cases with their variants. Units, cases and variants also get their child order
        /// positions recalculated here, not just their IDs.
        /// </summary>
        void doRecalculateHierachyIDs(TestPlan testPlan)
        {
            handleCancel();

            // --------------------------------------------------------------------
            // TestPlan -> TestEnvironments -> Testruns

            testPlan.RecalculateParentHierarchyIDs();

            // Each environment is updated before its runs, so the parent IDs are rebuilt from the
            // top of the tree down.
            foreach (TestPlansAndRuns.TestEnvironments.TestEnvironment testEnvironment in testPlan.TestEnvironments)
            {
                testEnvironment.RecalculateParentHierarchyIDs();

                foreach (TestPlansAndRuns.TestRuns.TestRun testRun in testEnvironment.TestRuns)
                {
                    testRun.RecalculateParentHierarchyIDs();
                }
            }

            // --------------------------------------------------------------------
            // TestPlan -> TestUnits -> TestCaseVariants
            // TestPlan -> TestCases -> TestCaseVariants

            foreach (PlannedTestUnit plannedTestUnit
                in testPlan.GetAllPlannedTestUnitsDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                plannedTestUnit.RecalculateParentHierarchyIDs();
                plannedTestUnit.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);
            }

            foreach (PlannedTestCase plannedTestCase
                in testPlan.GetAllPlannedTestCasesDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                plannedTestCase.RecalculateParentHierarchyIDs();
                plannedTestCase.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);

                // Variants are reached through their owning case, not through a flat list, and
                // each variant's result item is updated only when one exists.
                foreach (PlannedTestCaseVariant plannedTestCaseVariant in plannedTestCase.Variants)
                {
                    plannedTestCaseVariant.RecalculateParentHierarchyIDs();
                    plannedTestCaseVariant.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);

                    // --------------------------------------------------------------------
                    // prüfen (wenn eingebunden)

                    plannedTestCaseVariant.ResultItem?.RecalculateParentHierarchyIDs();
                }
            }
        }

        /// <summary>
        /// Runs after the hierarchy IDs phase. Cases, then units, then variants are each handled in
        /// turn.
        /// </summary>
        void doRecalculateHierachyOrderPositions(TestPlan testPlan)
        {
            handleCancel();

            // --------------------------------------------------------------------
            // PlannedTestCases

            foreach (PlannedTestCase plannedTestCase
                in testPlan.GetAllPlannedTestCasesDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                // Child order positions are normalized before the parent and child positions are
                // recalculated from them. The same order is used for units and variants below.
                OrderPositionHelper
                    .NormalizeChildHierarchyOrderPositions(plannedTestCase, _AsynchronousMode);

                plannedTestCase.RecalculateParentHierarchyOrderPositions(_AsynchronousMode);
                plannedTestCase.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);
            }

            // --------------------------------------------------------------------
            // PlannedTestUnits

            foreach (PlannedTestUnit plannedTestUnit
                in testPlan.GetAllPlannedTestUnitsDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                OrderPositionHelper
                    .NormalizeChildHierarchyOrderPositions(plannedTestUnit, _AsynchronousMode);

                plannedTestUnit.RecalculateParentHierarchyOrderPositions(_AsynchronousMode);
                plannedTestUnit.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);
            }

            // --------------------------------------------------------------------
            // PlannedTestCaseVariants

            foreach (PlannedTestCaseVariant plannedTestCaseVariant
                in testPlan.GetAllPlannedTestCaseVariantsDeepFlat(
                    new ItemGetInformation()
                    {
                        IgnoreTestRunCumulationSettings = true,
                    }
                )
            )
            {
                OrderPositionHelper
                    .NormalizeChildHierarchyOrderPositions(plannedTestCaseVariant, _AsynchronousMode);

                plannedTestCaseVariant.RecalculateParentHierarchyOrderPositions(_AsynchronousMode);
                plannedTestCaseVariant.RecalculateChildHierarchyOrderPositions(_AsynchronousMode);
            }
        }
    }
}
