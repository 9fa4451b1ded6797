/*
 * Copies a package container by running a deep clone with fixed options: permissions and planned
 * test units and cases are copied, and test runs are not. Two callbacks shape the copy.
 * PlannedTestCaseCopying decides for each case whether it is copied, and TestPlanCopied either
 * deletes a new plan or gives it fresh runs.
 */
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers {
	public class TestContainerPackageController : BusinessLogicControllerBase {

		public TestContainerPackageController(Project project) : base(project) { }

		public TestContainer CopyPackage(TestContainer elementToCopy, Project destinationProject, TestContainer newParent, TestContainerPackageCopyOptions copyOptions, User user) {
			// Outside CloneOnlyFailedTestCases mode every planned test case is copied. In that
			// mode only cases that DidPlannedTestCaseRecentlyFail accepts are copied.
			TestContainer newContainer = TestContainerCloneController.DeepClone(elementToCopy, destinationProject, newParent,
				new TestContainerCopyOptions {
					CloneMode = copyOptions.CloneMode,
					CopyPermissions = true,
					CopyPlannedTestUnitsAndTestCases = true,
					CopyTestRuns = false,
					NewElementName = copyOptions.NewElementName,
					PlannedTestCaseCopying = plannedTestCaseAboutToCopy =>
						copyOptions.CloneMode != TestRuns.TestRunCloneMode.CloneOnlyFailedTestCases || 
						TestContainerCloneController.DidPlannedTestCaseRecentlyFail(plannedTestCaseAboutToCopy),
					TestPlanCopied = (copiedFromTestPlan, newlyCopiedTestPlan) => {

						bool shouldProceed = true;
						// In failed-only mode, a copied plan left with no template runnable test
						// cases is deleted and gets no runs.
						if (copyOptions.CloneMode == TestRuns.TestRunCloneMode.CloneOnlyFailedTestCases && 
							TestPlanController.HasAnyTemplateRunnableTestCases(newlyCopiedTestPlan) == false) {
							shouldProceed = false;
							newlyCopiedTestPlan.Delete();
						}

						if (shouldProceed) {
							// A new run is created for an allowed environment only if the source
							// plan had a run there. For example, allowed environments A and B with
							// a source run only in A give one run.
							foreach (string environmentName in ((TestEnvironments.IAllowedEnvironmentsProvider)newlyCopiedTestPlan).AllowedEnvironmentNames) {
								if (TestRuns.TestRunController.HasTestPlanTestRunWithEnvironment(copiedFromTestPlan, environmentName)) {
									TestRuns.TestRun newlyCreatedRun = destinationProject.TestRunManager.CreateNewTestRun();
									// ValidFrom and ValidTo take the options' nullable dates as
									// they are.
									newlyCreatedRun.ValidFrom = copyOptions.StartDate;
									newlyCreatedRun.ValidTo = copyOptions.EndDate;
									newlyCreatedRun.Title = destinationProject.Settings.GetNewTestRunDefaultName(newlyCopiedTestPlan, user);
									newlyCreatedRun.TestPlan = newlyCopiedTestPlan;
									newlyCreatedRun.CheckSetEnvironment(environmentName);
									newlyCreatedRun.Store();

									newlyCreatedRun.Clear();

									TestRuns.TestRunController.FillTestRunFromTemplate(newlyCreatedRun, null, user);
								}
							}
						}
					}
				}, user);
			return newContainer;
		}

	}

}
