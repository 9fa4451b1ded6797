using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans
{
    /// <summary>
    /// Controller for cloning/copying test plans.
    /// </summary>
    public static class TestPlanCloneController
    {
        /// <summary>
        /// Copies a test plan into a new test container.
        /// </summary>
        /// <param name="destinationProject">The destination project.</param>
        /// <param name="elementToCopy">The test plan to copy.</param>
        /// <param name="newParent">The new parent container.</param>
        /// <param name="copyOptions">The copy options.</param>
        /// <param name="user">The user performing the copy.</param>
        /// <returns>The copied test plan.</returns>
        public static TestPlan CopyNew(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject, TestPlan elementToCopy, BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer newParent, TestPlanCopyOptions copyOptions, User user)
        {
            // DeepClone stores the copy before the rename, so a rename means a second Store call
            // on the same object.
            var result = DeepClone(elementToCopy, destinationProject, newParent, copyOptions, user);
            // A null or empty NewElementName keeps the name taken over by CopyFrom.
            if (!string.IsNullOrEmpty(copyOptions.NewElementName))
            {
                result.Name = copyOptions.NewElementName;
                result.Store();
            }

            return result;
        }
        /// <summary>
        /// Performs a deep clone of a test plan.
        /// </summary>
        /// <param name="testPlan">The test plan to clone.</param>
        /// <param name="destinationProject">The destination project.</param>
        /// <param name="newParent">The new parent container.</param>
        /// <param name="copyOptions">The copy options.</param>
        /// <param name="user">The user performing the clone.</param>
        /// <returns>The cloned test plan.</returns>
        public static TestPlan DeepClone(TestPlan testPlan, SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject, BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer newParent, TestPlanCopyOptions copyOptions, User user)
        {
            // Checked before anything is created, so a cancel at this point leaves no partial copy
            // behind.
            ThreadPooling.AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);

            // The new plan is created through the destination project's manager.
            var result = destinationProject.TestPlanManager.CreateNewTestPlan();
            // CopyFrom also brings over the source ID, so ResetID must follow it, or Store would
            // write onto the source row.
            result.CopyFrom(testPlan, Attributes.AttributeMaterialization.Leave);
            result.ResetID();
            result.TestContainer = newParent;
            result.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(testPlan.GetType());
            // The plan must be stored before settings, attachments, permissions and child units
            // are copied, because those are attached to the stored result.
            result.Store();

            //Common copying logic
            SybeNix.Runtime.Code.BusinessLogic.Projects.SettingsCloneController.CopySettingsFrom(result, destinationProject, testPlan);
            Attachments.AttachmentCloneController.CopyAttachmentsFrom(result, destinationProject, testPlan);

            if (copyOptions.CopyPermissions)
            {
                Permissions.PermissionCloneController.CopyPermissionsFrom(result, destinationProject, testPlan);
                // Cancel checks sit between steps, so a cancel partway through leaves a stored
                // plan that is only partly filled.
                ThreadPooling.AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);
            }

            if (copyOptions.CopyTemplatePlannedTestUnitsAndTestCases)
            {
                foreach (var plannedTestUnit in testPlan.TemplateRootPlannedTestUnits)
                {
                    ThreadPooling.AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);
                    // Template units never carry result items, while bug tracker links and
                    // modified dates are kept, and every test case is cloned whatever CloneMode
                    // the caller set.
                    TestPlansAndRuns.PlannedTestUnits.PlannedTestUnitCloneController.DeepClone(plannedTestUnit,
                        destinationProject, result,
                        null,
                        new TestPlansAndRuns.PlannedTestUnits.PlannedTestUnitCopyOptions(copyOptions)
                        {
                            CopyTestCaseResultItems = false,
                            CopyBugTrackerItems = true,
                            KeepModifiedDates = true,
                            CloneMode = TestRuns.TestRunCloneMode.CloneAllTestCases
                        }, null, user, null);
                }
            }

            // Test runs are copied per test environment; a run is copied only through its
            // environment.
            if (copyOptions.CopyTestRuns)
            {
                foreach (var testEnvironment in testPlan.TestEnvironments)
                {
                    ThreadPooling.AsynchronousCancelHelper.CheckThrowCancel(copyOptions.AsynchronousCancel);
                    // Unlike template units, runs keep their result items and use the caller's
                    // CloneMode.
                    TestPlansAndRuns.TestEnvironments.TestEnvironmentCloneController.DeepClone(testEnvironment,
                        destinationProject, result,
                        new TestPlansAndRuns.TestEnvironments.TestEnvironmentCopyOptions(copyOptions)
                        {
                            CopyTestCaseResultItems = true,
                            CopyBugTrackerItems = true,
                            KeepModifiedDates = true,
                            CloneMode = copyOptions.CloneMode
                        }, user);
                }
            }

            // Synchronizing runs after all copies, so library updates also reach the template test
            // cases copied above.
            if (copyOptions.RefreshTestCasesFromLibrary)
            {
                new BusinessLogic.TestPlansAndRuns.PlannedTestCases.Synchronizing.TestCaseSynchronizer(destinationProject).Synchronize(result,
                    result.GetTemplateAllSynchronizablePlannedTestCasesDeepFlat(ThreadPooling.AsynchronousCancelHelper.ToCancelable(copyOptions.AsynchronousCancel)),
                    TestPlansAndRuns.PlannedTestCases.Synchronizing.TestCaseSynchronizeKind.All,
                    copyOptions.AsynchronousCancel);
            }

            // The callback fires only after a copy that was not cancelled, with the source first
            // and the copy second.
            copyOptions.TestPlanCopied?.Invoke(testPlan, result);

            return result;
        }

        /// <summary>
        /// Fills a test plan with test units and test cases.
        /// </summary>
        /// <param name="testPlan">The test plan to fill.</param>
        /// <param name="items">The test unit/case/variant items.</param>
        /// <param name="testCaseVariantValues">The test case variant values per test case.</param>
        /// <returns>The fill result containing the root item and flags.</returns>
        public static Code.BusinessLogic.TestPlansAndRuns.TestRuns.FillTestRunWithTestUnitsAndTestCasesResult FillTestPlanWithTestUnitsAndTestCases(TestPlan testPlan, SybeNix.RuntimeBase.Code.Collections.ITree<Code.BusinessLogic.TestUnitsAndCases.TestUnitOrCaseOrVariantHolder> items, Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariantValueCollectionCollection testCaseVariantValues)
        {           
            var result = new TestPlansAndRuns.TestRuns.FillTestRunWithTestUnitsAndTestCasesResult();

            var someEmptyWereDeleted = false;
            var someWereCopied = false;
            var counter = 0;
            // Only the direct children of the tree root are walked; deeper nodes are left to
            // DoFillWithTestUnitsAndTestCases.
            foreach (var node in items.DirectChildren.Nodes)
            {
                // The two flags are shared by reference across all children, so each ends up true
                // if any child set it.
                var resultItem = TestRuns.TestRunCloneController.DoFillWithTestUnitsAndTestCases(testPlan, null, null, node, testCaseVariantValues, ref someEmptyWereDeleted, ref someWereCopied, null);
                // Only the first child's item is returned as RootItem; with no children, RootItem
                // stays unset.
                if (counter == 0)
                    result.RootItem = resultItem;
                counter++;
            }

            result.SomeEmptyWereDeleted = someEmptyWereDeleted;
            result.SomeWereCopied = someWereCopied;
            return result;
        }
    }
}
