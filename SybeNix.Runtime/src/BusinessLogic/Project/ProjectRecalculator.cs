/*
 * Recomputes derived values across a whole project: parent hierarchy IDs, order positions and
 * heading numbers, and then clears the persistent cache. RecalculateCalculatedValues runs these
 * four steps in that fixed order inside an InternalProjectRecalculationDisabler scope, which is
 * disposed even if a step throws. Each step walks every item of the relevant kinds through the
 * project's managers. It calls each item's own recalculation methods through the IHierarchy and
 * IOrderPositionExtended interfaces. The asynchronous mode given to the constructor is passed
 * unchanged to every order-position and heading call, and this class never inspects it.
 */
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Hierarchy;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public sealed class ProjectRecalculator
    {
        private readonly AsynchronousMode _asynchronousMode;
        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public ProjectRecalculator(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project, AsynchronousMode asynchronousMode)
        {
            _project = project;
            _asynchronousMode = asynchronousMode;
        }

        public void RecalculateCalculatedValues()
        {
            using (new InternalProjectRecalculationDisabler(_project))
            { 
                doRecalculate();
            }
        }

        /// <summary>
        /// Heading numbers are recomputed only after IDs and order positions, and the cache is
        /// cleared last, after every other step has run.
        /// </summary>
        private void doRecalculate()
        {
            doRecalculateHierachyIDs();
            doRecalculateHierachyOrderPositions();
            doRecalculateHeadingNumbers();
            doClearCachedCumulatedTestResult();
        }

        /// <summary>
        /// Covers planned test cases, planned test units, planned test case variants, test units,
        /// test cases and test case variants. Test plans, containers, environments, runs and result
        /// items get no heading numbers here.
        /// </summary>
        private void doRecalculateHeadingNumbers()
        {
            // recalculate headings:
            foreach (IOrderPositionExtended item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }

            foreach (IOrderPositionExtended item in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }
        
            foreach (IOrderPositionExtended item in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }

            foreach (IOrderPositionExtended item in _project.TestUnitManager.GetAllTestUnits())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }
        
            foreach (IOrderPositionExtended item in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }
        
            foreach (IOrderPositionExtended item in _project.TestCaseManager.GetAllTestCaseVariants())
            {
                item.RecalculateHeadingNumbers(_asynchronousMode);
            }
        }

        /// <summary>
        /// ClearAll empties the whole persistent cache, not only cumulated test results.
        /// </summary>
        private void doClearCachedCumulatedTestResult()
        {
            _project.PersistentCacheManager.ClearAll();
        }

        /// <summary>
        /// Every kind gets its parent hierarchy IDs refreshed. Kinds that also carry order
        /// positions get their child order positions recalculated here as well, and again in the
        /// order-position step that follows.
        /// </summary>
        private void doRecalculateHierachyIDs()
        {
            foreach (IHierarchy item in _project.TestPlanManager.GetAllTestPlansDeepFlat())
            {
                item.RecalculateParentHierarchyIDs();
            }

            foreach (IHierarchy item in _project.TestContainerManager.GetAllTestContainersDeepFlat())
            {
                item.RecalculateParentHierarchyIDs();
            }

            foreach (IHierarchy item in _project.TestEnvironmentManager.GetAllTestEnvironmentsDeepFlat())
            {
                item.RecalculateParentHierarchyIDs();
            }
            
            foreach (var item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            foreach (var item in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            // Test runs, like plans, containers, environments and result items, only get parent
            // IDs; no order positions are touched for them.
            foreach (var item in _project.TestRunManager.GetAllTestRunsDeepFlat())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
            }

            foreach (var item in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (IHierarchy item in _project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
            {
                item.RecalculateParentHierarchyIDs();
            }

            foreach (var item in _project.TestUnitManager.GetAllTestUnits())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            
            foreach (var item in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (var item in _project.TestCaseManager.GetAllTestCaseVariants())
            {
                ((IHierarchy)item).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
        }

        /// <summary>
        /// For each ordered kind, handles one item at a time: child order positions are normalized
        /// first, then parent and then child hierarchy order positions are recalculated. The kinds
        /// match those handled by doRecalculateHeadingNumbers.
        /// </summary>
        private void doRecalculateHierachyOrderPositions()
        {
            foreach (var item in _project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
            foreach (var item in _project.TestRunManager.GetAllPlannedTestUnitsDeepFlat())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (var item in _project.TestCaseManager.GetAllPlannedTestCaseVariantsDeepFlat())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (var item in _project.TestUnitManager.GetAllTestUnits())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (var item in _project.TestCaseManager.GetAllTestCasesDeepFlat())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }

            foreach (var item in _project.TestCaseManager.GetAllTestCaseVariants())
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
        }
    }
}
