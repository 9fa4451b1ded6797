/*
 * Copies a test container subtree into a destination project, and offers two checks on a planned
 * test case's latest results. DeepClone creates and stores a new container from the source, then
 * copies settings, attachments, attributes and, if requested, permissions. It then recurses into
 * child containers and clones each child test plan, checking for cancellation before each child. A
 * shared list of the IDs created during the copy keeps the recursion from re-entering containers
 * it has just produced. CopyNew wraps DeepClone and applies the requested name again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers
{
    public static class TestContainerCloneController
    {
        public static TestContainer DeepClone(TestContainer testContainer, Project destinationProject, TestContainer newParent, TestContainerCopyOptions copyOptions, User user)
        {
            // Starts empty, and doDeepClone appends the ID of each container it stores, so an
            // empty list marks the top-level call.
            var ignoreTestContainerIDs = new List<int>();
            return doDeepClone(testContainer, destinationProject, newParent, copyOptions, ignoreTestContainerIDs, user);
        }

        private static TestContainer doDeepClone(TestContainer testContainer, Project destinationProject, TestContainer newParent, TestContainerCopyOptions copyOptions, ICollection<int> ignoreTestContainerIDs, User user)
        {
            // The new container is created through the destination project's manager.
            TestContainer result = destinationProject.TestContainerManager.CreateNewTestContainer();
            result.CopyFrom(testContainer, AttributeMaterialization.Leave);
            // The ID is reset after CopyFrom and before Store, so the ID recorded after storing
            // belongs to the new container.
            result.ResetID();
            result.Parent = newParent;

            // Only the top-level call renames, because the list stays empty until the first
            // container is stored; nested copies keep their source names.
            if (ignoreTestContainerIDs.Count <= 0 && !String.IsNullOrEmpty(copyOptions.NewElementName))
            {
                result.Name = copyOptions.NewElementName;
            }

            // The order position is computed for a new item rather than taken from the source.
            result.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(null);
            result.Store();

            // Recording the new ID before recursing lets the child loop skip this copy if it
            // appears among the source's children, for example when newParent is the source itself
            // or one of its descendants.
            ignoreTestContainerIDs.Add(result.ID);

            // Settings, attachments, permissions and attributes are copied only after the new
            // container has been stored.
            SettingsCloneController.CopySettingsFrom(result, destinationProject, testContainer);
            AttachmentCloneController.CopyAttachmentsFrom(result, destinationProject, testContainer);
            if (copyOptions.CopyPermissions)
            {
                PermissionCloneController.CopyPermissionsFrom(result, destinationProject, testContainer);
            }

            AttributeCloneController.CopyAttributesFrom(result, destinationProject, testContainer);

            foreach (TestContainer item in testContainer.ChildTestContainers)
            {
                // Cancellation is checked before each child, so a long copy can stop between
                // children.
                AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);

                if (!ignoreTestContainerIDs.Contains(item.ID))
                {
                    doDeepClone(item, destinationProject, result, copyOptions, ignoreTestContainerIDs, user);    
                }
            }

            foreach (TestPlan item in testContainer.ChildTestPlans)
            {
                AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);

                // Test plans are cloned after all child containers, and each one gets plan options
                // built from this container's options.
                TestPlanCloneController.DeepClone(item, destinationProject, result, new TestPlanCopyOptions(copyOptions), user);
            }

            // The callback fires after this container's whole subtree has been copied, so in a
            // nested copy the children report before their parent.
            if (copyOptions.TestContainerCopied != null)
            {
                copyOptions.TestContainerCopied(testContainer, result);
            }

            return result;
        }

        public static TestContainer CopyNew(Project destinationProject, TestContainer elementToCopy, TestContainer newParent, TestContainerCopyOptions copyOptions, User user)
        {
            TestContainer clonedTestContainer = DeepClone(elementToCopy, destinationProject, newParent, copyOptions, user);

            // DeepClone already names the root when NewElementName is set; here the name is set
            // again and the root is stored a second time after the whole subtree exists.
            if (!String.IsNullOrEmpty(copyOptions.NewElementName))
            {
                clonedTestContainer.Name = copyOptions.NewElementName;
                clonedTestContainer.Store();
            }

            return clonedTestContainer;
        }

        /// <summary>
        /// Returns true as soon as any result is not Success. In template context, it takes the
        /// first of the latest test runs for each of the plan's environments and checks every
        /// result item for this test case. Otherwise it checks the one result item of each variant.
        /// Missing runs, null variants and null result items count as no failure, giving false.
        /// </summary>
        internal static bool DidPlannedTestCaseRecentlyFail(PlannedTestCase plannedTestCase)
        {
            Project project = plannedTestCase.Project;

            if (plannedTestCase.IsTemplateContext)
            {
                foreach (TestEnvironment testEnvironment in plannedTestCase.TestPlan.TestEnvironments)
                {
                    Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunCollection latestTestRuns = project.TestRunManager.GetLatestTestRunsIntelligent(testEnvironment);

                    if (latestTestRuns != null && latestTestRuns.Count > 0)
                    {
                        if (project.TestRunManager.GetAllPlannedTestCaseResultItemsForTestCase(latestTestRuns[0], plannedTestCase.TestCaseID).Any(item => item.TestResult.Mode != TestResults.TestResultMode.Success))
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                PlannedTestCaseVariantCollection variants = plannedTestCase.Variants;

                if (variants != null)
                {
                    foreach (PlannedTestCaseVariant plannedTestCaseVariant in variants)
                    {
                        PlannedTestCaseResultItem resultItem = project.TestRunManager.GetPlannedTestCaseResultItem(plannedTestCaseVariant);

                        if (resultItem != null)
                        {
                            if (resultItem.TestResult.Mode != TestResults.TestResultMode.Success)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the "imported-from-bugtracker" dynamic setting as a boolean. In template context
        /// it returns on the first result item of the first environment whose latest runs are
        /// non-empty, and later items and environments are not looked at. A null PlannedTestCase on
        /// that item passes null to ToBoolean. The method returns false for a null argument or when
        /// no item is found.
        /// </summary>
        internal static bool HasBugTrackerFeedback(Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.PlannedTestCase plannedTestCase)
        {
            if (plannedTestCase == null)
            {
                return false;
            }

            Project project = plannedTestCase.Project;

            if (plannedTestCase.IsTemplateContext)
            {
                foreach (Code.BusinessLogic.TestPlansAndRuns.TestEnvironments.TestEnvironment testEnvironment in plannedTestCase.TestPlan.TestEnvironments)
                {
                    Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRunCollection latestTestRuns = project.TestRunManager.GetLatestTestRunsIntelligent(testEnvironment);

                    if (latestTestRuns != null && latestTestRuns.Count > 0)
                    {
                        foreach (PlannedTestCaseResultItem plannedTestCaseResultItem in project.TestRunManager.GetAllPlannedTestCaseResultItemsForTestCase(latestTestRuns[0], plannedTestCase.TestCaseID))
                        {
                            return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(plannedTestCaseResultItem.PlannedTestCase?.DynamicSettings["imported-from-bugtracker"]);
                        }
                    }
                }
            }
            else
            {
                return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(plannedTestCase.DynamicSettings["imported-from-bugtracker"]);
            }

            return false;
        }
    }
}
