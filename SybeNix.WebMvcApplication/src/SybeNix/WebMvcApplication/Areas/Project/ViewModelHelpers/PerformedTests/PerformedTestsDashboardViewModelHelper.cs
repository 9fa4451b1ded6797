/*
 * Holds the helper's shared state and the static rules that decide whether each kind of dashboard
 * can be opened. An instance keeps the project and user that every builder uses, plus the 500-row
 * cap on cumulated rows. The Get...DashboardUsage methods map project settings to a
 * DashboardUsage. ShowDashboard off always means NoDashboard, and a NotSet default falls back to a
 * per-kind value. The CanOpen... methods combine that setting with an existence check and the tree
 * controller's view permission. The root builder repeats these rules, and the environment and run
 * builders call them.
 */
using System.Runtime.Versioning;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests
{
	using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;
	using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		private readonly Project _project;
		private readonly User _user;
		/// <summary>
		/// Maximum number of cumulated rows converted for a normal dashboard. The full report
		/// converts all rows regardless.
		/// </summary>
		private const int CumulatedRowLimit = 500;

		public PerformedTestsDashboardViewModelHelper(Project project, User user)
		{
			_project = project;
			_user = user;
		}

		public static bool CanOpenRootDashboard(Project project, User user)
		{
			DashboardUsage dashboardUsage = GetRootDashboardUsage(project);
			return dashboardUsage != DashboardUsage.NoDashboard &&
			       new TestPlanRootTreeController(project, user).CanViewDashboard(new TestPlanRoot());
		}

		public static bool CanOpenTemplateDashboard(Project project, User user, TestPlan plan)
		{
			// The template, planned-unit, planned-case and variant checks use only the
			// ShowDashboard switch, not a per-kind usage setting.
			return project.Settings.ShowDashboard &&
			       !DBObjectBase.IsNullOrEmpty(plan) &&
			       new TestPlanTreeController(project, user).CanViewTestTemplate(plan);
		}

		public static bool CanOpenPlannedUnitDashboard(Project project, User user, PlannedTestUnit plannedUnit)
		{
			return project.Settings.ShowDashboard &&
			       !DBObjectBase.IsNullOrEmpty(plannedUnit) &&
			       new PlannedTestUnitTreeController(project, user).CanViewPlannedTestUnit(plannedUnit);
		}

		public static bool CanOpenPlannedCaseDashboard(Project project, User user, PlannedTestCase plannedCase)
		{
			return project.Settings.ShowDashboard &&
			       !DBObjectBase.IsNullOrEmpty(plannedCase) &&
			       new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedCase);
		}

		public static bool CanOpenPlannedVariantDashboard(Project project, User user, PlannedTestCaseVariant? variant)
		{
			// A variant is judged by the view permission on its planned test case, which must
			// itself be non-empty.
			PlannedTestCase? plannedCase = variant?.PlannedTestCase;
			return project.Settings.ShowDashboard &&
			       !DBObjectBase.IsNullOrEmpty(variant) &&
			       !DBObjectBase.IsNullOrEmpty(plannedCase) &&
			       new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedCase);
		}

		public static bool CanOpenEnvironmentDashboard(Project project, User user, TestEnvironment? environment)
		{
			// Environment access follows the environment's test plan: a missing plan refuses
			// access, and administrators bypass the plan check.
			TestPlan? testPlan = environment?.TestPlan;
			return GetEnvironmentDashboardUsage(project) != DashboardUsage.NoDashboard &&
			       !DBObjectBase.IsNullOrEmpty(environment) &&
			       !DBObjectBase.IsNullOrEmpty(testPlan) &&
			       (UserManager.UserHasRole(user, UserRole.Administrator) ||
			        new TestPlanTreeController(project, user).CanViewTestPlan(testPlan));
		}

		public static bool CanOpenRunDashboard(Project project, User user, TestRun? run)
		{
			// Administrators bypass the run's view check, but the usage and existence checks still
			// apply to them.
			return GetRunDashboardUsage(project) != DashboardUsage.NoDashboard &&
			       !DBObjectBase.IsNullOrEmpty(run) &&
			       (UserManager.UserHasRole(user, UserRole.Administrator) ||
			        new TestRunTreeController(project, user).CanViewTestRun(run));
		}

		public static DashboardUsage GetRootDashboardUsage(Project project)
		{
			if (!project.Settings.ShowDashboard)
			{
				return DashboardUsage.NoDashboard;
			}

			DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForProject;
			// At the project root a NotSet default means no dashboard. The other kinds fall back
			// to a cumulated usage instead.
			return dashboardUsage == DashboardUsage.NotSet ? DashboardUsage.NoDashboard : dashboardUsage;
		}

		public static DashboardUsage GetContainerDashboardUsage(Project project)
		{
			if (!project.Settings.ShowDashboard)
			{
				return DashboardUsage.NoDashboard;
			}

			DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForTestContainers;
			// Containers fall back to CumulatedAndAllPlans, whereas plans, environments and runs
			// fall back to CumulatedAndPerformedPlans.
			return dashboardUsage == DashboardUsage.NotSet ? DashboardUsage.CumulatedAndAllPlans : dashboardUsage;
		}

		public static DashboardUsage GetPlanDashboardUsage(Project project)
		{
			if (!project.Settings.ShowDashboard)
			{
				return DashboardUsage.NoDashboard;
			}

			DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForTestPlans;
			return dashboardUsage == DashboardUsage.NotSet ? DashboardUsage.CumulatedAndPerformedPlans : dashboardUsage;
		}

		public static DashboardUsage GetEnvironmentDashboardUsage(Project project)
		{
			if (!project.Settings.ShowDashboard)
			{
				return DashboardUsage.NoDashboard;
			}

			DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForTestEnvironments;
			return dashboardUsage == DashboardUsage.NotSet ? DashboardUsage.CumulatedAndPerformedPlans : dashboardUsage;
		}

		public static DashboardUsage GetRunDashboardUsage(Project project)
		{
			if (!project.Settings.ShowDashboard)
			{
				return DashboardUsage.NoDashboard;
			}

			DashboardUsage dashboardUsage = project.Settings.DefaultDashboardUsageForTestRuns;
			return dashboardUsage == DashboardUsage.NotSet ? DashboardUsage.CumulatedAndPerformedPlans : dashboardUsage;
		}
	}
}
