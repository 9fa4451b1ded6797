using System;
using System.Collections.Generic;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Core.Common;
using System.Linq;


using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.OrderPositions;
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns
{
    /// <summary>
    /// A controller that allows performing operations on <see cref="TestRun"/>s
    /// </summary>
    public class TestRunController : BusinessLogicControllerBase
    {
        /// <summary>
        /// Creates an instance of <see cref="TestRunController"/>
        /// </summary>
        /// <param name="project">The project that holds the <see cref="TestRun"/>s</param>
        public TestRunController(Project project)
            : base(project)
        { }


        /// <summary>
        /// Returns the current value indicating whether the user wants to see the page for selecting variants when creating a new test run
        /// </summary>
        /// <param name="testPlan"></param>
        /// <returns></returns>
        public bool MustShowVariantsSelectionForCreatingNewTestRun(TestPlan testPlan)
        {
             // Variant selection is offered only when the project uses test variants and the plan
             // actually has at least one distinct planned variant; with the setting off, the plan
             // is not queried at all.
             bool result = this.Project.Settings.UseTestVariants;
            if (result)
            {
                result = Project.TestRunManager.GetAllDistinctPlannedTestCaseVariants(testPlan).Count > 0;
            }

            return result;
        }

        /// <summary>
        /// Returns all <see cref="TestRun"/>s for the provided <see cref="User"/>
        /// </summary>
        /// <param name="user">The <see cref="User"/> for whom to get the <see cref="TestRun"/>s</param>
        /// <returns>all <see cref="TestRun"/>s for the provided <see cref="User"/></returns>
        public TestRunCollection GetAllTestRunsForUser(User user)
        {
            // Runs are gathered plan by plan from the plans this user may see, so a run of a plan
            // outside that set is never returned even if the per-run check would allow it.
            var result = new TestRunCollection();
            var controller = new TestPlanController(Project);
            foreach (var testPlan in controller.GetAllTestPlansForUser(user))
            {
                result.AddRange(testPlan.TestRuns.Where(delegate(TestRun testRun)
                    {
                        return canUserSeeTestRun(user, testRun);
                    }));
            }
            return result;
        }

        /// <summary>
        /// Returns the current value indicating whether the input user can finish the test run
        /// </summary>
        /// <param name="user"></param>
        /// <param name="testRun"></param>
        /// <returns></returns>
        public bool CanUserFinishTestRun(User user, TestRun testRun)
        {
            // Finishing requires a running run and a non-empty user who is an administrator, has
            // shallow full access on the run's test plan, or shares a group with the user who last
            // edited the run.
            return
                   testRun.State == TestRunState.Running
                && (!user.IsNullOrEmpty() &&
                   (UserManager.UserHasRole(user, UserRole.Administrator) || 
                    this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testRun.TestPlan, 
                    AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow) ||
                   this.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, user)));    
        }

        /// <summary>
        /// Returns the current value indicating whether the input user can continue the test run
        /// </summary>
        /// <param name="user"></param>
        /// <param name="testRun"></param>
        /// <returns></returns>
        public bool CanUserContinueTestRun(User user, TestRun testRun)
        {
            // Same permission rule as finishing, but a run that has not been started yet may also
            // be continued.
            return         (testRun.State == TestRunState.NotYetStarted || testRun.State == TestRunState.Running)
                && (!user.IsNullOrEmpty() &&
                   (UserManager.UserHasRole(user, UserRole.Administrator) ||
                    this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testRun.TestPlan,
                    AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow) ||
                     this.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, user)));
        }

        /// <summary>
        /// Checks whether the input user can see the test run
        /// </summary>
        /// <param name="user"></param>
        /// <param name="testRun"></param>
        /// <returns></returns>
        private bool canUserSeeTestRun(User user, TestRun testRun)
        {
            // Every run of a visible plan is currently accepted here, so visibility rests entirely
            // on the plan filter in the caller.
            return true;
        }


        /// <summary>
        /// Checks whether the input user can view the details of the test run
        /// </summary>
        /// <param name="user"></param>
        /// <param name="testRun"></param>
        /// <returns></returns>
        public bool CanUserViewDetails(User user, TestRun testRun)
        {
             // Unlike finish and continue, viewing details does not depend on the run's state.
             return !user.IsNullOrEmpty() &&
                   (UserManager.UserHasRole(user, UserRole.Administrator) || 
                    this.Project.ObjectPermissionManager.HasUserPermissionOnObject(user, testRun.TestPlan, 
                    AllowedObjectPermissions.FullAccess, ChildCheckMode.Shallow) ||
                    this.Project.UserManager.AreUsersInSameGroup(testRun.UserLastEdited, user));
        }

        /// <summary>
        /// Returns the current value indicating whether the input test plan has a test run with the input environment
        /// </summary>
        /// <param name="testPlan"></param>
        /// <param name="environmentName"></param>
        /// <returns></returns>
        public static bool HasTestPlanTestRunWithEnvironment(TestPlan testPlan, string environmentName)
        {
            // The environment is looked up by name within this plan only, so equally named
            // environments of other plans are not counted; no match for the name yields a count of
            // 0 and therefore false.
            return ConvertHelper.ToInt32(testPlan.Project.DataQuerier.ExecuteValue(@"SELECT COUNT(*)
                        FROM [TestRuns]
                        WHERE [TestEnvironmentID] = 
                        (
                            SELECT [TestEnvironments].[ID] 
                            FROM [TestEnvironments] 
                            WHERE [TestEnvironments].[Name] = @Name
                            AND [TestEnvironments].[TestPlanID]= @ID
                        )",
                testPlan.Project.DataQuerier.CreateParameterCollection(
                testPlan.Project.DataQuerier.CreateParameter("@ID", testPlan.ID),
                testPlan.Project.DataQuerier.CreateParameter("@Name", environmentName)),
                new DataCacheInformation("TestEnvironments", "TestRuns"))) > 0;
        }

        /// <summary>
        /// Fills (populates) a test run from a test plan based on all test case variants
        /// </summary>
        public static void FillTestRunFromTemplate(TestRun testRun, PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues, User user)
        {
            TestPlan testPlan = testRun.TestPlan;
            // A run without a persisted identity or without a plan has no template to copy from
            // and no owner for the copies.
            if (testRun.IsEmpty || testPlan.IsNullOrEmpty())
            {
                throw new InvalidOperationException();
            }

            // All root units are deep-cloned inside one transaction so a failure part way leaves
            // no half-filled run behind.
            FillTemplateAtomically(testRun, () =>
            {
                DBObjectStoreOptions storeOptions = TemplateStoreOptions(testRun);
                foreach (PlannedTestUnit pu in testPlan.TemplateRootPlannedTestUnits)
                {
                    // Result items of the template are never carried over; a new run starts
                    // without results.
                    PlannedTestUnitCloneController.DeepClone(pu, testRun.Project, testPlan, testRun,
                        new PlannedTestUnitCopyOptions() { CopyTestCaseResultItems = false },
                        matchingPlannedTestCaseVariantValues, user, storeOptions);
                }

                // Populate the heading numbers of the run's items, then calculate the result of the run
                CompleteTemplateOrderMetadata(testRun);
                // Results are recalculated once after all items exist, because the store options
                // skip the per-item parent result precalculation.
                CompleteTemplateResultCalculation(testRun);
            });
        }

        /// <summary>
        /// Fills (populates) a test run from a test plan based on the selected items (data driven variants)
        /// </summary>
        public static void FillTestRunFromTemplate(TestRun testRun, SybeNix.RuntimeBase.Code.Collections.ITree<PlannedTestUnitOrCaseOrVariantHolder> items, PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues, User user,
            int dataRowSourceVariantId = 0, IReadOnlyList<TestDataBindingSnapshot> dataRows = null)
        {
            // The data rows are all instantiated from one template variant.
            // No data source at all means a fully manual fill.
            if (dataRowSourceVariantId < 0 || ((dataRowSourceVariantId > 0) != (dataRows != null && dataRows.Count > 0))
                || (dataRows != null && dataRows.Count > 30))
            {
                // Accepted combinations: id 0 with no rows (manual fill), or a positive id with 1
                // to 30 rows; a negative id, an id without rows, rows without an id, or 31 rows or
                // more are rejected before anything is written.
                throw TestDataSetService.Error("Invalid");
            }

            TestPlan testPlan = testRun.TestPlan;
            // Validated after the data-row arguments so malformed input is rejected before the run
            // itself is inspected.
            if (testRun.IsEmpty || testPlan.IsNullOrEmpty())
            {
                throw new InvalidOperationException();
            }

            FillTemplateAtomically(testRun, () =>
            {
                DBObjectStoreOptions storeOptions = TemplateStoreOptions(testRun);
                // Only the selected tree is instantiated; top-level nodes start with no parent
                // unit.
                foreach (SybeNix.RuntimeBase.Code.Collections.INode<PlannedTestUnitOrCaseOrVariantHolder> n in items.DirectChildren.Nodes)
                {
                    doFillFromTemplate(testPlan, testRun, null, n, matchingPlannedTestCaseVariantValues, user, storeOptions, dataRowSourceVariantId, dataRows);
                }

                if (dataRows != null && dataRows.Count > 0)
                {
                    // Safety net: the source variant must have been instantiated exactly once per row,
                    // each copy carrying its execution data row
                    var instantiatedPerCase = testRun.GetAllPlannedTestCaseVariantsDeepFlat(
                        new Common.ItemGetInformation()).Where(v => v.OriginTemplateVariantID == dataRowSourceVariantId).ToArray();
                    // With 3 rows, exactly 3 variants must originate from the source variant and
                    // each must carry its execution data row; any mismatch throws inside the
                    // transaction so the fill is rolled back.
                    if (instantiatedPerCase.Length != dataRows.Count || instantiatedPerCase.Any(v => !v.HasExecutionDataRow))
                    {
                        throw TestDataSetService.Error("Invalid");
                    }
                }

                // Same heading numbers and result calculation as filling
                // a test run based on all variants - see the overload above
                CompleteTemplateOrderMetadata(testRun);
                CompleteTemplateResultCalculation(testRun);
            });
        }

        /// <summary>
        /// Recursively copies one selected node: a unit node recurses into its selected children, a
        /// case node copies the case and its variants; a node carrying neither is skipped.
        /// </summary>
        private static void doFillFromTemplate(TestPlan testPlan, TestRun testRun, PlannedTestUnit parent, SybeNix.RuntimeBase.Code.Collections.INode<PlannedTestUnitOrCaseOrVariantHolder> node,
            PlannedTestCaseVariantValueCollectionCollection matchingPlannedTestCaseVariantValues, User user, DBObjectStoreOptions storeOptions,
            int dataRowSourceVariantId, IReadOnlyList<TestDataBindingSnapshot> dataRows)
        {
            Project project = testPlan.OwningManager.Project;
            if (node.Data.PlannedTestUnit != null)
            {
                PlannedTestUnit pu = node.Data.PlannedTestUnit;
                var newPu = project.TestRunManager.CreateNewPlannedTestUnit();
                // The copy starts as the template item but must get fresh identities so it is
                // stored as a new row instead of overwriting the template.
                newPu.CopyFrom(pu, AttributeMaterialization.Leave);
                newPu.ResetID();
                newPu.ResetUniqueID();
                // This default is overwritten below in every branch; the final position places the
                // new unit after its existing siblings.
                newPu.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(PlannedTestUnit));
                newPu.TestRun = testRun;
                newPu.TestPlan = testPlan;
                newPu.Parent = parent;
                if (parent.IsNullOrEmpty())
                {
                    if (testRun.IsNullOrEmpty())
                    {
                        // Top-level units are appended after the highest existing root position,
                        // e.g. highest 4 gives 5.
                        newPu.OrderPosition = testPlan.TemplateHighestRootPlannedTestSuitOrderPosition + 1;
                    }
                    else
                    {
                        newPu.OrderPosition = testRun.GetHighestRootPlannedTestSuitOrderPosition() + 1;
                    }
                }
                else
                {
                    newPu.OrderPosition = parent.HighestChildPlannedTestSuitOrderPosition + 1;
                }

                // Stored before the children are processed because children reference this unit as
                // their parent.
                newPu.Store(storeOptions);

                foreach (var child in node.DirectChildren.Nodes)
                {
                    doFillFromTemplate(testPlan, testRun, newPu, child, matchingPlannedTestCaseVariantValues, user, storeOptions, dataRowSourceVariantId, dataRows);
                }
            }
            else if (node.Data.PlannedTestCase != null)
            {
                PlannedTestCase ptc = node.Data.PlannedTestCase;
                var newPtc = project.TestRunManager.CreateNewPlannedTestCase();
                newPtc.CopyFrom(ptc);
                newPtc.ResetID();
                newPtc.ResetUniqueID();
                newPtc.OrderPosition = DBObjectBase.GetOrderPositionForNewItem(typeof(PlannedTestCase));
                newPtc.TestRun = testRun;
                newPtc.TestPlan = testPlan;
                newPtc.PlannedTestUnit = parent;
                // Cases are always reached through a unit node, so a parent unit is expected here;
                // a case at the top level would have no parent to read the position from.
                newPtc.OrderPosition = parent.HighestChildPlannedTestCaseOrderPosition + 1;
                newPtc.Store(storeOptions);

                // Copy attachments, permissions, attributes & linked elements
                AttachmentCloneController.CopyAttachmentsFrom(newPtc, project, ptc);
                // Attachments, permissions and attributes are copied after storing, since they
                // need the new case's identity.
                PermissionCloneController.CopyPermissionsFrom(newPtc, project, ptc);
                AttributeCloneController.CopyAttributesFrom(newPtc, project, ptc);
                ChainingManager chainingManager = new ChainingManager(project);
                // Links the copy to its template case so the chain between plan and run items is
                // kept.
                chainingManager.LinkChainElementToOtherChainElement(newPtc, ptc, storeOptions, null);

                // The case is instantiated from the data drive (or as a standard case)
                PlannedTestCaseCloneController.CopyVariantsFrom(newPtc, project, ptc, matchingPlannedTestCaseVariantValues, new PlannedTestCaseVariantCopyOptions()
                {
                    CopyTestCaseResultItems = false
                }, user, storeOptions, dataRowSourceVariantId, dataRows);
            }
        }

        /// <summary>
        /// Recalculates the heading numbers and parent hierarchy order positions of the filled test run's items
        /// </summary>
        private static void CompleteTemplateOrderMetadata(TestRun run)
        {
            PlannedTestUnitCollection roots = run.GetRootPlannedTestUnits();
            // Root heading numbers are 1-based, e.g. three roots get "1", "2" and "3".
            for (int i = 0; i < roots.Count; i++)
            {
                StoreTemplateOrderMetadata(roots[i], (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), "");
            }
        }

        /// <summary>
        /// Walks the tree depth-first, giving children headings like "2.1", "2.2" under "2".
        /// </summary>
        private static void StoreTemplateOrderMetadata(IOrderPositionExtended item, string heading, string parentPositions)
        {
            item.HeadingNumber = heading;
            item.ParentHierarchyOrderPositions = parentPositions;
            item.StoreParentHierarchyOrderPositionsAndHeadingNumbers(VelbeLio.AsynchronousMode.Synchronous);
            // Each ancestor's order position is zero-padded to ten digits and joined with dots,
            // e.g. positions 3 then 12 give "0000000003.0000000012", so paths sort correctly as
            // text.
            string parentPathForChilds = (parentPositions.Length == 0 ? "" : (parentPositions + "."))
                + item.OrderPosition.ToString("0000000000", System.Globalization.CultureInfo.InvariantCulture);
            IOrderPositionExtended[] children = item.ChildOrderPositionItems;
            for (int i = 0; i < children.Length; i++)
            {
                StoreTemplateOrderMetadata(children[i], heading + "." + (i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), parentPathForChilds);
            }
        }

        /// <summary>
        /// Store options for instantiating a test run copy from the test plan template: order positions
        /// and the precalculation of parent test results are skipped while filling up.
        /// </summary>
        private static DBObjectStoreOptions TemplateStoreOptions(TestRun run)
        {
            // Order positions are already set explicitly during the fill, and results are
            // recalculated at the end, so both are skipped per stored item.
            var mode = AdditionalDependencyOperationMode.NoOrderPosition | AdditionalDependencyOperationMode.NoPrecalculateParentTestResults;
            // Since the result of the items is calculated afterwards anyway
            // (CompleteTemplateResultCalculation), there is no need to additionally invalidate parent test results while filling up
            if (run.Project.Settings.EnableExperimentalPerformanceOptimizationFeatures)
            {
                mode |= AdditionalDependencyOperationMode.NoInvalidateParentTestResults;
            }
            return new DBObjectStoreOptions() { DependencyCheckAdditionalOperationMode = mode };
        }

        /// <summary>
        /// Clears and recalculates the cumulated test results of the filled test run and its relevant parents
        /// and enqueues a GUI update of their state images.
        /// </summary>
        private static void CompleteTemplateResultCalculation(TestRun run)
        {
            var completed = new List<ITestResultAware>();
            // Collects the run and then each parent for as long as the current item's result
            // counts for its parent; the walk stops at the first item that is not relevant or has
            // no parent.
            for (ITestResultAware resultAware = run; resultAware != null;
                resultAware = resultAware.IsRelevantForParent == IsResultToAddRelevantForParent.Yes ? resultAware.ParentTestResultAware : null)
            {
                completed.Add(resultAware);
            }

            foreach (ITestResultAware resultAware in completed)
            {
                // Cached results are cleared for the whole chain first so none of them keeps a
                // value computed before the fill.
                TestResultController.ClearCachedCumulatedTestResult(resultAware);
            }

            if (!run.Project.Settings.EnableStateImageBackgroundQueuing)
            {
                // Without background queuing, results are left to be recalculated lazily and no
                // GUI update is enqueued.
                return;
            }

            foreach (ITestResultAware resultAware in completed)
            {
                // Recalculated eagerly so the queued state-image updates show the new results.
                resultAware.GetCumulatedTestResult(null);
            }

            void notify()
            {
                foreach (ITestResultAware resultAware in completed)
                {
                    run.Project.InMemoryQueueManager.Enqueue(SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueType.UpdateGui,
                        new SybeNix.Runtime.Code.BusinessLogic.InMemoryQueueing.InMemoryQueueItem((DBObjectBase)resultAware, "StateImage"));
                }
            }

            // Inside a transaction the GUI would otherwise show state that may still be rolled
            // back.
            ReleaseReviewTransaction releaseReviewTransaction = Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction.Current(run.Project);
            if (releaseReviewTransaction == null)
            {
                notify();
            }
            else
            {
                // The GUI update is deferred until the transaction has been committed
                releaseReviewTransaction.OnCommittedAfterClose(notify);
            }
        }

        private static void FillTemplateAtomically(TestRun run, Action fill)
        {
            // If we are running within an acceptance / release review transaction we don't open a second, nested one.
            if (Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction.Current(run.Project) != null)
            {
                // The caller's transaction owns commit and rollback; failures simply propagate to
                // it.
                fill();
                return;
            }

            // Open the release review transaction BEFORE doing the work, so the fill is done atomically within it.
            var transaction = new Projects.ReleaseContexts.Acceptance.ReleaseReviewTransaction(run.Project);
            try
            {
                fill();
                // Commit is only reached when the whole fill succeeded.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // If the fill or transaction.Commit() fails, the transaction hasn't been committed and is disposed here;
                // a failing disposal is reported together with the original exception.
                try
                {
                    transaction.Dispose();
                }
                catch (Exception disposalException)
                {
                    // Both the fill failure and the disposal failure are kept so neither is lost.
                    throw new AggregateException(ex, disposalException);
                }

                // Rethrows the original exception with its stack trace after a successful
                // disposal.
                throw;
            }

            // Disposed after a successful commit as well, outside the catch.
            transaction.Dispose();
        }
    }



}
