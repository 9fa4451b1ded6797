/*
 * Builds the per-node action objects for the main tree. Each overload creates the matching
 * user-actions controller for the current project and its current user and copies its permission
 * checks into flags. Only for allowed actions does it fill in URLs, either page URLs built with
 * QueryString or javascript calls. Otherwise the URLs keep whatever the action's constructor set,
 * which for the test unit actions is NoClick. IDs are formatted with the invariant culture, so the
 * URL text does not depend on the request culture.
 */
using System;
using Ralvenor.VoyagerLibrary.WebForms;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.WebMain.Code.AppHost;

namespace SybeNix.WebMain.Code.UI.MainTreeUserActions.Factory
{
	public static class TreeMenuUserActionsFactory
	{
		/// <summary>
		/// Only a run that may be continued gets a URL: "~/testrun/run" with the run ID as the
		/// "run" parameter.
		/// </summary>
		public static TestRunTreeUserAction ParseFromItem(TestRun testRun)
		{
			TestRunUserActionsController testRunUserActionsController = new TestRunUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestRunTreeUserAction actions = new TestRunTreeUserAction
			{
				CanContinueTestRun = testRunUserActionsController.CanContinueTestRun(testRun)
			};
			if (actions.CanContinueTestRun)
			{
				actions.UrlContinueTestRun = new QueryString
				{
					BeforeUrl = "~/testrun/run"
				}
					.SetParameter("run", testRun.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).AllUrl;
			}

			return actions;
		}

		/// <summary>
		/// Only a plan that may get a new run receives a URL: "~/testrun/new" with the plan ID as
		/// the "plan" parameter.
		/// </summary>
		public static TestPlanTreeUserAction ParseFromItem(TestPlan testPlan)
		{
			TestPlanUserActionsController testPlanUserActionsController = new TestPlanUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestPlanTreeUserAction actions = new TestPlanTreeUserAction
			{
				CanStartNewTestRunOnTestPlan = testPlanUserActionsController.CanStartNewTestRunOnTestPlan(testPlan)
			};
			if (actions.CanStartNewTestRunOnTestPlan)
			{
				actions.UrlStartNewTestRunOnTestPlan = new QueryString()
				{
					BeforeUrl = "~/testrun/new"
				}
					.SetParameter("plan", testPlan.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).AllUrl;
			}

			return actions;
		}

		/// <summary>
		/// Only flags are set; no URLs are built for containers.
		/// </summary>
		public static TestContainerTreeUserAction ParseFromItem(TestContainer testContainer)
		{
			TestContainerUserActionsController testContainerUserActionsController = new TestContainerUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestContainerTreeUserAction actions = new TestContainerTreeUserAction
			{
				CanAddNewTestContainerToTestContainer = testContainerUserActionsController.CanAddNewTestContainerToTestContainer(testContainer),
				CanAddNewTestPlanToTestContainer = testContainerUserActionsController.CanAddNewTestPlanToTestContainer(testContainer)
			};
			return actions;
		}

		/// <summary>
		/// Sets only the edit permission flag; no URL is built.
		/// </summary>
		public static TestEnvironmentTreeUserAction ParseFromItem(TestEnvironment testEnvironment)
		{
			TestEnvironmentUserActionsController testEnvironmentUserActionsController = new TestEnvironmentUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestEnvironmentTreeUserAction actions = new TestEnvironmentTreeUserAction
			{
				CanEditTestEnvironment = testEnvironmentUserActionsController.CanEditTestEnvironment(testEnvironment)
			};
			return actions;
		}

		public static TestCaseTreeUserAction ParseFromItem(TestCase testCase)
		{
			TestCaseUserActionsController testCaseUserActionsController = new TestCaseUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestCaseTreeUserAction actions = new TestCaseTreeUserAction
			{
				CanEditTestCase = testCaseUserActionsController.CanEditTestCase(testCase), 
				CanDeleteTestCase = testCaseUserActionsController.CanDeleteTestCase(testCase)
			};
			if (actions.CanEditTestCase)
			{
				// SetFriendlyParameter fills the "{id}" placeholder of the base URL with the case
				// ID.
				actions.UrlEditTestCase = new QueryString()
				{
					BeforeUrl = "~/testcase/edit/{id}"
				}.SetFriendlyParameter("id", testCase.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).AllUrl;
			}
			if (actions.CanDeleteTestCase)
			{
				// Example: ID 42 and unique ID u give "javascript:deleteTestCase(42, '42_u')".
				actions.UrlDeleteTestCase = string.Format("javascript:deleteTestCase({0}, '{0}_{1}')", testCase.ID, testCase.UniqueID);
			}
			return actions;
		}

		/// <summary>
		/// Sets four permission flags and builds one URL per allowed action: a page URL for adding
		/// a case and javascript calls for editing, adding and deleting units.
		/// </summary>
		public static TestUnitTreeUserAction ParseFromItem(TestUnit testUnit)
		{
			TestUnitUserActionsController testUnitUserActionsController = new TestUnitUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			TestUnitTreeUserAction actions = new TestUnitTreeUserAction
			{
				CanAddTestCase = testUnitUserActionsController.CanAddTestCase(testUnit), 
				CanAddTestUnit = testUnitUserActionsController.CanAddTestUnit(testUnit),
				CanEditTestUnit = testUnitUserActionsController.CanEditTestUnit(testUnit),
				CanDeleteTestUnit = testUnitUserActionsController.CanDeleteTestUnit(testUnit)
			};
			if (actions.CanAddTestCase)
			{
				actions.UrlAddTestCase = new QueryString
				{
					BeforeUrl = "~/testcase/edit"
				}.SetParameter("unit", testUnit.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).AllUrl;
			}
			if (actions.CanEditTestUnit)
			{
				// The javascript calls pass the ID and a "<ID>_<UniqueID>" string, the same
				// pattern as the test case delete call.
				actions.UrlEditTestUnit = string.Format("javascript:editTestUnit({0}, '{0}_{1}')", testUnit.ID, testUnit.UniqueID);
			}
			if (actions.CanAddTestUnit)
			{
				actions.UrlAddTestUnit = string.Format("javascript:addTestUnit({0}, '{0}_{1}')", testUnit.ID, testUnit.UniqueID);
			}
			if (actions.CanDeleteTestUnit)
			{
				actions.UrlDeleteTestUnit = string.Format("javascript:deleteTestUnit({0}, '{0}_{1}')", testUnit.ID, testUnit.UniqueID);
			}
			return actions;
		}

		/// <summary>
		/// Root nodes have no item, so the root kind chooses the controller; any value outside the
		/// two RootType members throws ArgumentOutOfRangeException.
		/// </summary>
		public static Base.TreeUserActionBase ParseFromItem(RootType rootType)
		{
			switch (rootType)
			{
				case RootType.TestPlans:
					TestPlanRootUserActionsController testPlanRootUserActionsController = new TestPlanRootUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
					TestPlanRootTreeUserAction testPlanRootActions = new TestPlanRootTreeUserAction
					{
						CanAddTestContainerToTestPlanRoot = testPlanRootUserActionsController.CanAddTestContainerToTestPlanRoot(),
						CanAddTestPlanToTestPlanRoot = testPlanRootUserActionsController.CanAddTestPlanToTestPlanRoot()
					};
					return testPlanRootActions;

				case RootType.TestCases:
					TestUnitRootUserActionsController testUnitRootUserActionsController = new TestUnitRootUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
					TestUnitRootTreeUserAction testUnitRootTreeUserAction = new TestUnitRootTreeUserAction
					{
						CanAddTestUnit = testUnitRootUserActionsController.CanAddNewTestUnit()
					};
					if (testUnitRootTreeUserAction.CanAddTestUnit)
					{
						// The root has no unit, so ID 0 and a fixed identifier stand in its place
						// in the addTestUnit call.
						testUnitRootTreeUserAction.UrlAddTestUnit = string.Format("javascript:addTestUnit({0}, '{0}_{1}')", 0, "e6690307-0f48-4b5f-892f-37896f8b0dc6");
					}
					return testUnitRootTreeUserAction;

				default:
					throw new ArgumentOutOfRangeException("rootType");
			}
		}

		public static Base.TreeUserActionBase ParseFromItem(PlannedTestCase plannedTestCase)
		{
			PlannedTestCaseUserActionsController plannedTestCaseUserActionsController = new PlannedTestCaseUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			PlannedTestCaseTreeUserAction plannedTestCaseTreeUserAction = new PlannedTestCaseTreeUserAction
			{
				CanAddTestCase = plannedTestCaseUserActionsController.CanDeletePlannedTestCase(plannedTestCase)
			};
			return plannedTestCaseTreeUserAction;
		}

		/// <summary>
		/// Sets only the delete flag and returns the action as the base type.
		/// </summary>
		public static Base.TreeUserActionBase ParseFromItem(PlannedTestUnit plannedTestUnit)
		{
			PlannedTestUnitUserActionsController plannedTestUnitUserActionsController = new PlannedTestUnitUserActionsController(WebFormsHost.Current.CurrentProject, WebFormsHost.Current.CurrentProject.Settings.CurrentUser);
			PlannedTestUnitTreeUserAction plannedTestUnitTreeUserAction = new PlannedTestUnitTreeUserAction
			{
				CanDeletePlannedTestUnit = plannedTestUnitUserActionsController.CanDeletePlannedTestUnit(plannedTestUnit)
			};
			return plannedTestUnitTreeUserAction;
		}

		#region Nested enums

		/// <summary>
		/// Chooses which tree root's actions ParseFromItem(RootType) builds.
		/// </summary>
		public enum RootType
		{
			TestPlans,
			TestCases
		}
		#endregion
	}
}
