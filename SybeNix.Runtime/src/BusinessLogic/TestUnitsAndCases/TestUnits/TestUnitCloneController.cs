/*
 * Copies test units into a destination project, either as a single unit or together with its whole
 * subtree of child units and test cases. A deep copy walks the tree depth-first. It shallow-clones
 * each unit under its new parent, clones each child test case through TestCaseCloneController, and
 * records each old test case ID against the ID of its copy. If any copied case depended on other
 * cases, a second pass recreates those dependencies in the destination so they point at the
 * copies. After each top-level copy, the elapsed time and item counts are logged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.ThreadPooling;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits
{
    public class TestUnitCloneController
    {
        #region methods

        /// <summary>
        /// Each top-level unit is deep-cloned separately, so the ID map and ignore list start fresh
        /// for every unit. Dependencies between cases under two different top-level units are
        /// therefore not remapped. Only the top-level copy goes through MakeCopyOfTitle; its
        /// descendants keep their copied titles.
        /// </summary>
        public static TestUnit[] DeepClone(IAsynchronousCancel cancel,
            TestUnit[] testUnits,
            Project destinationProject,
            TestUnit newParent,
            AttributeMaterialization attributeMaterialization)
        {
            List<TestUnit> result = new List<TestUnit>();
            foreach (TestUnit tu in testUnits)
            {
                TestUnit copyOf = deepClone(cancel, tu, destinationProject, newParent, attributeMaterialization);
                DBObjectBase.MakeCopyOfTitle(copyOf);
                result.Add(copyOf);
            }
            return result.ToArray();
        }

        /// <summary>
        /// AttributeMaterialization.Leave is fixed here, whatever the caller of DeepClone chose.
        /// ResetID runs after CopyFrom, so anything CopyFrom brought over is cleared before Store.
        /// The order position is computed as for a new item rather than inherited from the source.
        /// Settings are copied only after the clone has been stored.
        /// </summary>
        public static TestUnit ShallowClone(TestUnit testUnit, Project destinationProject, TestUnit newParent)
        {
            TestUnit clone = destinationProject.TestUnitManager.CreateNewTestUnit();
            clone.CopyFrom(testUnit, AttributeMaterialization.Leave);
            clone.ResetID();
            clone.Parent = newParent;
            clone.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(testUnit.GetType());
            clone.Store(null);

            SettingsCloneController.CopySettingsFrom(clone, destinationProject, testUnit);
            return clone;
        }

        private static TestUnit deepClone(IAsynchronousCancel cancel,
            TestUnit testUnit,
            Project destinationProject,
            TestUnit newParent,
            AttributeMaterialization attributeMaterialization)
        {
            #region time

            Stopwatch sw = new Stopwatch();
            sw.Start();

            #endregion

            int testUnitCount = 0;
            int testCaseCount = 0;
            // Holds the IDs of units created in this run. doDeepClone skips any source child whose
            // ID is listed here, so a new copy that shows up among the source's children is not
            // cloned again. This happens, for example, when the new parent lies inside the copied
            // subtree.
            List<int> ignoreTestUnitIDs = new List<int>();

            // Maps each source test case ID to its copy's ID. Later it drives the dependency
            // remapping.
            Dictionary<int, int> oldNewIDMap = new Dictionary<int, int>();
            bool anyDeps = false;
            TestUnit result = doDeepClone(cancel, ref testUnitCount,
                ref testCaseCount, ref oldNewIDMap, ref anyDeps,
                testUnit, destinationProject, newParent,
                attributeMaterialization, ignoreTestUnitIDs);

            // The dependency pass runs only when at least one source case reported dependencies,
            // so the copied cases are not re-read for nothing.
            if (anyDeps)
            {
                adjustDependenciesAfterCopy(testUnit.Project, destinationProject, oldNewIDMap);
            }

            #region time
            sw.Stop();
            LogCentral.Current.LogInfo($"It took '{sw.Elapsed}' to copy {testCaseCount} test cases and {testUnitCount} test units (sum: {(testCaseCount + testUnitCount)}).");
            #endregion

            return result;
        }

        private static TestUnit doDeepClone(IAsynchronousCancel cancel,
            ref int testUnitCount, ref int testCaseCount,
            ref Dictionary<int, int> oldNewTestCaseIDMap,
            ref bool anyDeps,
            TestUnit testUnit,
            Project destinationProject,
            TestUnit newParent,
            AttributeMaterialization attributeMaterialization,
            ICollection<int> ignoreTestUnitIDs)
        {
            // Cancellation is checked once per unit, before that unit is cloned. Individual test
            // case copies are not checked.
            AsynchronousCancelHelper.CheckThrowCancel(cancel);
            TestUnit result = ShallowClone(testUnit, destinationProject, newParent);
            // The ID is recorded before the children are visited, so the new unit is skipped if it
            // appears among the source children being walked.
            ignoreTestUnitIDs.Add(result.ID);
            testUnitCount++;

            // do for child test units
            foreach (TestUnit tu in testUnit.ChildTestUnits)
            {
                if (ignoreTestUnitIDs.Contains(tu.ID))
                {
                    continue;
                }
                doDeepClone(cancel, ref testUnitCount,
                    ref testCaseCount, ref oldNewTestCaseIDMap,
                    ref anyDeps,
                    tu, destinationProject, result,
                    attributeMaterialization, ignoreTestUnitIDs);
            }

            // do for child test cases
            foreach (TestCase tc in testUnit.ChildTestCases)
            {
                TestCase newTestCase = TestCaseCloneController.DeepClone(tc, destinationProject, result,
                    attributeMaterialization);
                // Dictionary.Add throws if the same source case ID is added twice in one run.
                oldNewTestCaseIDMap.Add(tc.ID, newTestCase.ID);
                // Set to true as soon as any copied source case has dependencies.
                anyDeps |= tc.DoesDependUponOtherTestCases;
                testCaseCount++;
            }
            return result;
        }

        /// <summary>
        /// For each copied case whose source depends on others, looks up every dependency target in
        /// the map. Targets copied in the same run become new dependency records from the copy to
        /// the target's copy, keeping the same rule. Targets outside the copied subtree are
        /// dropped. Example: source case 10 depends on 11 and 50, and the map is {10→110, 11→111}.
        /// Copy 110 gets one dependency on 111 and none for 50.
        /// </summary>
        private static void adjustDependenciesAfterCopy(Project sourceProject, Project destinationProject,
            IDictionary<int, int> oldNewIDMap)
        {
            if (oldNewIDMap is not { Count: > 0 })
            {
                // nothing to do
                return;
            }
            foreach ((int oldId, int newId) in oldNewIDMap)
            {
                // The source case is read back from the source project by its old ID. If it cannot
                // be found, the null-conditional check skips it.
                TestCase origNewTestCase = sourceProject.TestCaseManager.GetTestCaseByID(oldId);
                if (origNewTestCase?.DoesDependUponOtherTestCases != true)
                {
                    // no deps, we can skip
                    continue;
                }
                TestCaseDependency[] deps = origNewTestCase.DependentTestCases.ToArray();
                List<(int dependsOnId, TestCaseDependencyRule rule)> possibleNewDeps = new List<(int dependsOnId, TestCaseDependencyRule rule)>();
                bool anyDep = false;
                foreach (TestCaseDependency testCaseDependency in deps)
                {
                    if (oldNewIDMap.TryGetValue(testCaseDependency.DependsOnTestCaseID, out int newItemId))
                    {
                        anyDep = true;
                        possibleNewDeps.Add((newItemId, testCaseDependency.Rule));
                    }
                }

                if (anyDep)
                {
                    // load current dest test case again in the dest project - not using the copy we made, since we don't know if a deferred store in-between might cause troubles
                    TestCase freshDestNewTestCase = destinationProject.TestCaseManager.GetTestCaseByID(newId);
                    foreach ((int childId, TestCaseDependencyRule rule) in possibleNewDeps)
                    {
                        TestCase depTc = destinationProject.TestCaseManager.GetTestCaseByID(childId);
                        TestCaseDependency newDep = destinationProject.TestCaseManager.CreateNewTestCaseDependency(freshDestNewTestCase, depTc);
                        newDep.Rule = rule;
                        newDep.Store(null);
                    }
                }
            }
        }

        #endregion

    }
}
