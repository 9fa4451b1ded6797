/*
 * Recomputes derived hierarchy data for a single test case, a single test unit, or every root test
 * unit of the project. It uses the same three phases as the test plan recalculator: parent
 * hierarchy IDs, order positions, heading numbers. Unlike that version, it walks the tree
 * recursively through ChildTestUnits and handles test cases and their variants inline at each
 * unit. The cancel callback is polled at the start of every recursive call, so cancellation can
 * stop the run between test units. The persistent cache is cleared once, after all roots complete,
 * and both public entry points run inside an InternalProjectRecalculationDisabler scope.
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
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessObjects.TestUnitsAndCases.TestUnits;

namespace SybeNix.Runtime.Code.BusinessLogic.Project
{
    public class ProjectContextRecalculatorTestUnit
    {
        private readonly AsynchronousMode _asynchronousMode;

        /// <summary>
        /// May be null, in which case handleCancel never throws.
        /// </summary>
        private readonly Cancelable _cancelable;

        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.Project _project;

        public ProjectContextRecalculatorTestUnit(SybeNix.Runtime.Code.BusinessObjects.Projects.Project project, Cancelable cancelable, AsynchronousMode asynchronousMode)
        {
            _project = project;
            _cancelable = cancelable;
            _asynchronousMode = asynchronousMode;
        }

        /// <summary>
        /// Recalculates only the given test case and its variants. Both overloads take reference
        /// types, so a null literal argument has to be cast to TestUnit to select the overload that
        /// recalculates all roots.
        /// </summary>
        public void RecalculateCalculatedValues(TestCase item)
        {
            using (new InternalProjectRecalculationDisabler(_project))
            {
                doRecalculate(item);
            }
        }

        /// <summary>
        /// Passing null recalculates every root test unit and, through recursion, the whole test
        /// unit tree.
        /// </summary>
        public void RecalculateCalculatedValues(TestUnit item)
        {
            using (new InternalProjectRecalculationDisabler(_project))
            {
                doRecalculate(item);
            }
        }

        private void doRecalculate(TestUnit item)
        {
            // With item null the roots come from the test unit manager; otherwise the single item
            // is wrapped in a collection so both cases share the loop below.
            TestUnitCollection testUnits = (item == null) ? _project.TestUnitManager.GetRootTestUnits() : new TestUnitCollection { item };
            // Each root goes through all three phases before the next root starts. For roots A and
            // B the order is IDs, order positions and headings of A's subtree, then the same three
            // for B.
            foreach (TestUnit testUnit in testUnits)
            {
                doRecalculateHierachyIDs(testUnit);
                doRecalculateHierachyOrderPositions(testUnit);
                doRecalculateHeadingNumbers(testUnit);
            }
            // Reached only if no phase throws, so a cancelled run does not clear the cache.
            _project.PersistentCacheManager.ClearAll();
        }

        private void doRecalculate(TestCase item)
        {
            doRecalculateHierachyIDs(item);
            doRecalculateHierachyOrderPositions(item);
            doRecalculateHeadingNumbers(item);
            _project.PersistentCacheManager.ClearAll();
        }

        /// <summary>
        /// Invokes the callback with null; a Cancel answer throws OperationCanceledException. The
        /// exception propagates out of the using scope in the public methods, so the disabler is
        /// still disposed.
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
        /// Depth-first: the unit itself, then all its child units recursively, then its own test
        /// cases and their variants. A nested unit's cases are therefore processed before the
        /// parent unit's direct cases.
        /// </summary>
        private void doRecalculateHeadingNumbers(TestUnit item)
        {
            handleCancel();
            ((IOrderPositionExtended)item).RecalculateHeadingNumbers(_asynchronousMode);
            foreach (TestUnit testUnit in item.ChildTestUnits)
            {
                doRecalculateHeadingNumbers(testUnit);
            }
            foreach (TestCase testCase in item.ChildTestCases)
            {
                ((IOrderPositionExtended)testCase).RecalculateHeadingNumbers(_asynchronousMode);
                foreach (TestCaseVariant testCaseVariant in testCase.Variants)
                {
                    ((IOrderPositionExtended)testCaseVariant).RecalculateHeadingNumbers(_asynchronousMode);
                }
            }
        }

        /// <summary>
        /// Besides the parent hierarchy IDs, each unit, case and variant also gets its child order
        /// positions recalculated here, before the order-position phase runs over the same subtree.
        /// </summary>
        private void doRecalculateHierachyIDs(TestUnit item)
        {
            handleCancel();
            ((IHierarchy)item).RecalculateParentHierarchyIDs();
            ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            foreach (TestUnit testUnit in item.ChildTestUnits)
            {
                doRecalculateHierachyIDs(testUnit);
            }
            foreach (TestCase testCase in item.ChildTestCases)
            {
                ((IHierarchy)testCase).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)testCase).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                foreach (TestCaseVariant testCaseVariant in testCase.Variants)
                {
                    ((IHierarchy)testCaseVariant).RecalculateParentHierarchyIDs();
                    ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                }
            }
        }

        /// <summary>
        /// Per item: first normalize the children's order positions, then recalculate the item's
        /// parent-side and child-side positions. The same three steps repeat for child units
        /// recursively, then for each case and each of its variants.
        /// </summary>
        private void doRecalculateHierachyOrderPositions(TestUnit item)
        {
            handleCancel();
            OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
            ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
            ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            foreach (TestUnit testUnit in item.ChildTestUnits)
            {
                doRecalculateHierachyOrderPositions(testUnit);
            }
            foreach (TestCase testCase in item.ChildTestCases)
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(testCase, _asynchronousMode);
                ((IOrderPositionExtended)testCase).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)testCase).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                foreach (TestCaseVariant testCaseVariant in testCase.Variants)
                {
                    OrderPositionHelper.NormalizeChildHierarchyOrderPositions(testCaseVariant, _asynchronousMode);
                    ((IOrderPositionExtended)testCaseVariant).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                    ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
                }
            }
        }

        /// <summary>
        /// Case-level counterparts of the unit methods, used only by the TestCase entry point. They
        /// cover the case and its direct variants and nothing above it.
        /// </summary>
        private void doRecalculateHeadingNumbers(TestCase item)
        {
            handleCancel();
            ((IOrderPositionExtended)item).RecalculateHeadingNumbers(_asynchronousMode);
            foreach (TestCaseVariant testCaseVariant in item.Variants)
            {
                ((IOrderPositionExtended)testCaseVariant).RecalculateHeadingNumbers(_asynchronousMode);
            }
        }

        /// <summary>
        /// Like the unit version, this also recalculates child order positions alongside the parent
        /// hierarchy IDs.
        /// </summary>
        private void doRecalculateHierachyIDs(TestCase item)
        {
            handleCancel();
            ((IHierarchy)item).RecalculateParentHierarchyIDs();
            ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            foreach (TestCaseVariant testCaseVariant in item.Variants)
            {
                ((IHierarchy)testCaseVariant).RecalculateParentHierarchyIDs();
                ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
        }

        /// <summary>
        /// Same three-step order as for units (normalize children, then parent-side, then
        /// child-side positions), applied first to the case and then to each variant.
        /// </summary>
        private void doRecalculateHierachyOrderPositions(TestCase item)
        {
            handleCancel();
            OrderPositionHelper.NormalizeChildHierarchyOrderPositions(item, _asynchronousMode);
            ((IOrderPositionExtended)item).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
            ((IOrderPositionExtended)item).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            foreach (TestCaseVariant testCaseVariant in item.Variants)
            {
                OrderPositionHelper.NormalizeChildHierarchyOrderPositions(testCaseVariant, _asynchronousMode);
                ((IOrderPositionExtended)testCaseVariant).RecalculateParentHierarchyOrderPositions(_asynchronousMode);
                ((IOrderPositionExtended)testCaseVariant).RecalculateChildHierarchyOrderPositions(_asynchronousMode);
            }
        }

    }
}
