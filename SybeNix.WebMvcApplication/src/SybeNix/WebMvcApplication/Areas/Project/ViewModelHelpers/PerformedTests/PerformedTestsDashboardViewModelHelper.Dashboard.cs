/*
 * Builds the dashboard view model for one selected tree item. CreateDashboard dispatches on the
 * item kind string to a per-kind builder. For the kinds shown, the builder returns null when the
 * item is missing, the user may not view it, or its dashboard usage is NoDashboard; otherwise a
 * cumulated grid filler populates a DashboardFillInformation. CreateBaseModel turns that grid into
 * the title, duration, result distribution and capped cumulated rows. The builder then appends
 * kind-specific summary items, audit dates, promoted attributes and finally the filler's extended
 * summary. The static helpers at the end convert DataRow cells, dates and durations into display
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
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

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		/// <summary>
		/// The kind is trimmed and then compared case-sensitively, so " run " matches but "Run"
		/// does not. A null or unknown kind returns null instead of throwing. itemId is passed
		/// through as given, and each builder decides how to treat it.
		/// </summary>
		public PerformedTestsDashboardViewModel? CreateDashboard(string itemKind, int itemId)
		{
			string kind = itemKind?.Trim() ?? string.Empty;

			if (kind == "root")
			{
				return CreateRootDashboard();
			}

			if (kind == "container")
			{
				return CreateContainerDashboard(itemId);
			}

			if (kind == "plan")
			{
				return CreatePlanDashboard(itemId);
			}

			if (kind == "template")
			{
				return CreateTemplateDashboard(itemId);
			}

			if (kind == "environment")
			{
				return CreateEnvironmentDashboard(itemId);
			}

			if (kind == "run")
			{
				return CreateRunDashboard(itemId);
			}

			if (kind == "planned-unit")
			{
				return CreatePlannedUnitDashboard(itemId);
			}

			if (kind == "planned-case")
			{
				return CreatePlannedCaseDashboard(itemId);
			}

			return kind == "planned-variant" ? CreatePlannedVariantDashboard(itemId) : null;
		}

		private PerformedTestsDashboardViewModel? CreateRootDashboard()
		{
			DashboardUsage dashboardUsage = GetRootDashboardUsage(_project);
			// Usage is tested first and the check short-circuits, so when the dashboard is off no
			// tree controller is built.
			if (dashboardUsage == DashboardUsage.NoDashboard ||
			    !new TestPlanRootTreeController(_project, _user).CanViewDashboard(new TestPlanRoot()))
			{
				return null;
			}

			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			// The out duration feeds CreateBaseModel, which formats it as the total duration and,
			// with the testing timer on, lists it as the actual duration.
			new CumulatedGridFillerTestPlanRoot().Fill(dashboardUsage, null, dashboardInformation.Grid, _project, out duration, _user);

			PerformedTestsDashboardViewModel model = CreateBaseModel(
				PerformedTestsTreeViewModelHelper.GetAreaTitle(_project),
				WebUiRes.UiProjectDashboard_2F2110C7,
				dashboardInformation,
				duration);

			// Root counts come from the tree items the tree helper produces for this user, tallied
			// by item kind.
			List<PerformedTestsTreeItemViewModel> visibleItems = CreateVisibleTreeItems();
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestPlans_8675F299, CountVisibleItems(visibleItems, "plan")),
				CreateSummaryItem(WebUiRes.UiTestFolders_255D9B6E, CountVisibleItems(visibleItems, "container")),
				CreateSummaryItem(WebUiRes.UiTestRuns_A44BDBD8, CountVisibleItems(visibleItems, "run"))
			});

			return model;
		}

		private PerformedTestsDashboardViewModel? CreateContainerDashboard(int itemId)
		{
			TestContainer? testContainer = _project.TestContainerManager.GetTestContainerByID(itemId);
			// Unlike the root, existence and permission are checked before the usage setting is
			// read.
			if (DBObjectBase.IsNullOrEmpty(testContainer) ||
			    !new TestContainerTreeController(_project, _user).CanViewDashboard(testContainer!))
			{
				return null;
			}

			DashboardUsage dashboardUsage = GetContainerDashboardUsage(_project);
			if (dashboardUsage == DashboardUsage.NoDashboard)
			{
				return null;
			}

			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			new CumulatedGridFillerTestContainer().Fill(dashboardUsage, null, dashboardInformation.Grid, testContainer!, out duration, _user);

			PerformedTestsDashboardViewModel model = CreateBaseModel(
				testContainer!.TitleIntelligent ?? string.Empty,
				WebUiRes.UiTestFolderDashboard_9E985D9E,
				dashboardInformation,
				duration);

			// Tree item IDs have the form kind:id, so container 42 gives container:42. That is the
			// value GetVisibleDescendantItems matches against ParentId, so the counts cover every
			// visible descendant and not just direct children.
			string parentId = CreateTreeItemId("container", testContainer!.ID);
			List<PerformedTestsTreeItemViewModel> visibleItems = GetVisibleDescendantItems(CreateVisibleTreeItems(), parentId);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestPlans_8675F299, CountVisibleItems(visibleItems, "plan")),
				CreateSummaryItem(WebUiRes.UiTestFolders_255D9B6E, CountVisibleItems(visibleItems, "container")),
				CreateSummaryItem(WebUiRes.UiTestRuns_A44BDBD8, CountVisibleItems(visibleItems, "run"))
			});
			AddAuditSummary(model, testContainer);
			// Promoted attributes go into the fill information's summary, which AddExtendedSummary
			// then copies onto the model, so this call has to come before it.
			DashboardFillHelper.CheckAddPromotedAttributes(dashboardInformation.Summary, testContainer);
			AddExtendedSummary(model, dashboardInformation);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreatePlanDashboard(int itemId)
		{
			TestPlan? testPlan = _project.TestPlanManager.GetTestPlanByID(itemId);
			if (DBObjectBase.IsNullOrEmpty(testPlan) ||
			    !new TestPlanTreeController(_project, _user).CanViewTestPlan(testPlan!))
			{
				return null;
			}

			DashboardUsage dashboardUsage = GetPlanDashboardUsage(_project);
			if (dashboardUsage == DashboardUsage.NoDashboard)
			{
				return null;
			}

			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			new CumulatedGridFillerTestPlan().Fill(dashboardUsage, null, dashboardInformation.Grid, testPlan!, out duration, _user);

			// Runs, template planned units and template planned cases are each filtered to what
			// the user may view, so the counts and the estimated duration leave hidden items out.
			List<TestRun> visibleTestRuns = GetVisibleTestRuns(testPlan!.TestRuns);
			PlannedTestUnitCollection visiblePlannedUnits = GetVisiblePlannedUnits(testPlan.TemplateAllPlannedTestUnits);
			PlannedTestCaseCollection visiblePlannedCases = GetVisiblePlannedCases(testPlan.TemplateAllPlannedTestCases);

			PerformedTestsDashboardViewModel model = CreateBaseModel(
				testPlan.TitleIntelligent ?? string.Empty,
				WebUiRes.UiTestPlanDashboard_D34AA6D4,
				dashboardInformation,
				duration);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestPlan_2AC5E22B, testPlan.Title ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiTestRuns_A44BDBD8, visibleTestRuns.Count),
				CreateSummaryItem(WebUiRes.UiTestUnits_86B993F2, visiblePlannedUnits.Count),
				CreateSummaryItem(WebUiRes.UiTestCases_C69B7AD7, visiblePlannedCases.Count)
			});
			// The estimate is read from the filtered case collection and is only shown when the
			// project uses the testing timer.
			if (_project.Settings.UseTestingTimer)
			{
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(visiblePlannedCases.EstimatedDuration)));
			}
			AddAuditSummary(model, testPlan);
			DashboardFillHelper.CheckAddPromotedAttributes(dashboardInformation.Summary, testPlan);
			AddExtendedSummary(model, dashboardInformation);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreateEnvironmentDashboard(int itemId)
		{
			// IDs of zero or less are rejected before any lookup.
			if (itemId <= 0)
			{
				return null;
			}

			TestEnvironment? testEnvironment = _project.TestEnvironmentManager.GetTestEnvironmentByID(itemId);
			if (!CanOpenEnvironmentDashboard(_project, _user, testEnvironment))
			{
				return null;
			}

			// CanOpenEnvironmentDashboard has already refused NoDashboard usage, so the usage read
			// here needs no second check.
			DashboardUsage dashboardUsage = GetEnvironmentDashboardUsage(_project);
			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			new CumulatedGridFillerTestEnvironment().Fill(dashboardUsage, null, dashboardInformation.Grid, testEnvironment!, out duration, _user);

			PerformedTestsDashboardViewModel model = CreateBaseModel(
				testEnvironment!.TitleIntelligent ?? string.Empty,
				WebUiRes.UiEnvironmentDashboard_9080A40A,
				dashboardInformation,
				duration);
			model.Summary.Add(CreateSummaryItem(WebUiRes.UiTestRuns_A44BDBD8, GetVisibleTestRuns(testEnvironment.TestRuns).Count));
			AddAuditSummary(model, testEnvironment);
			DashboardFillHelper.CheckAddPromotedAttributes(dashboardInformation.Summary, testEnvironment);
			AddExtendedSummary(model, dashboardInformation);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreateRunDashboard(int itemId)
		{
			TestRun? testRun = _project.TestRunManager.GetTestRunByID(itemId);
			// CanOpenRunDashboard rejects a null or empty run and a NoDashboard usage, so the
			// run's ID is not range-checked here.
			if (!CanOpenRunDashboard(_project, _user, testRun))
			{
				return null;
			}

			DashboardUsage dashboardUsage = GetRunDashboardUsage(_project);
			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			new CumulatedGridFillerTestRun().Fill(dashboardUsage, null, dashboardInformation.Grid, testRun!, out duration, _user);

			// Cases are filtered before AddAssignmentCases runs, so assignment rows only cover
			// cases the user may view.
			PlannedTestCaseCollection visiblePlannedCases = GetVisiblePlannedCases(testRun!.GetAllPlannedTestCases());
			PlannedTestUnitCollection visiblePlannedUnits = GetVisiblePlannedUnits(testRun.GetAllPlannedTestUnits());

			PerformedTestsDashboardViewModel model = CreateBaseModel(
				testRun.TitleIntelligent ?? string.Empty,
				WebUiRes.UiTestRunDashboard_F9C8BD7B,
				dashboardInformation,
				duration);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestRun_C5EEBE89, testRun.Title ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiState_96366425, GetStateCaption(testRun.State)),
				CreateSummaryItem(WebUiRes.UiStarted_99DAA933, FormatDateOrEmpty(testRun.DateStarted)),
				CreateSummaryItem(WebUiRes.UiFinished_D2F1F78A, FormatDateOrEmpty(testRun.DateFinished)),
				CreateSummaryItem(WebUiRes.UiTestUnits_86B993F2, visiblePlannedUnits.Count),
				CreateSummaryItem(WebUiRes.UiTestCases_C69B7AD7, visiblePlannedCases.Count)
			});
			if (_project.Settings.UseTestingTimer)
			{
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(visiblePlannedCases.EstimatedDuration)));
			}
			AddAssignmentCases(model, testRun, visiblePlannedCases);
			AddAuditSummary(model, testRun);
			DashboardFillHelper.CheckAddPromotedAttributes(dashboardInformation.Summary, testRun);
			AddExtendedSummary(model, dashboardInformation);
			return model;
		}

		/// <summary>
		/// Joins the date and user name as "date, name". A null user or a blank name leaves just
		/// the date text, and an unset date shows the not-set caption.
		/// </summary>
		private static string FormatDateUser(DateTime date, User user)
		{
			string dateText = FormatDateOrEmpty(date);
			string? userName = user?.NameIntelli;
			return string.IsNullOrWhiteSpace(userName) ? dateText : dateText + ", " + userName;
		}

		internal static string FormatDateOrEmpty(DateTime date)
		{
			// DateTime.MinValue marks an unset date. Any other date uses the general short pattern
			// of the current UI culture.
			return date == DateTime.MinValue ? WebUiRes.UiNotSet_7500ABC4 : date.ToString("g", CultureInfo.CurrentUICulture);
		}

		internal static string GetStateCaption(TestRunState state)
		{
			if (state == TestRunState.Running)
			{
				return WebUiRes.UiRunning_2ADD9EAE;
			}

			// Any state other than Running or Finished falls back to the not-started caption.
			return state == TestRunState.Finished ? WebUiRes.UiFinished_D2F1F78A : WebUiRes.UiNotStarted_10F7DE91;
		}

		private static string ToString(DataRow row, string columnName)
		{
			// A missing column yields an empty string instead of throwing, and a DBNull cell also
			// becomes empty through its ToString.
			return row.Table.Columns.Contains(columnName) ? row[columnName]?.ToString() ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Returns null for a missing column, for a value that is not a DateTime (such as DBNull),
		/// or for MinValue, so the view can leave the date blank.
		/// </summary>
		private static string? ToDateString(DataRow row, string columnName)
		{
			if (!row.Table.Columns.Contains(columnName))
			{
				return null;
			}

			object value = row[columnName];
			DateTime date;
			return value is DateTime dateValue && (date = dateValue) != DateTime.MinValue ? date.ToString("g", CultureInfo.CurrentUICulture) : null;
		}

		private static string? ToDateString(DateTime date)
		{
			return date == DateTime.MinValue ? null : date.ToString("g", CultureInfo.CurrentUICulture);
		}

		/// <summary>
		/// Follows the same rules as ToDateString: a missing column, a value that is not a
		/// TimeSpan, or a zero duration all give null.
		/// </summary>
		private static string? ToDurationString(DataRow row, string columnName)
		{
			if (!row.Table.Columns.Contains(columnName))
			{
				return null;
			}

			object value = row[columnName];
			TimeSpan duration;
			return value is TimeSpan timeSpan && (duration = timeSpan) != TimeSpan.Zero ? SybeNixStringHelper.FormatTimeSpan(duration) : null;
		}

		private static string? FormatDurationOrEmpty(TimeSpan duration)
		{
			return duration == TimeSpan.Zero ? null : SybeNixStringHelper.FormatTimeSpan(duration);
		}

		/// <summary>
		/// A missing column or DBNull counts as 0. Other values convert with the invariant culture,
		/// so the string "12.5" parses the same under any UI culture.
		/// </summary>
		private static double ToDouble(DataRow row, string columnName)
		{
			return !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value
				? 0.0
				: Convert.ToDouble(row[columnName], CultureInfo.InvariantCulture);
		}

		private static int ToInt(DataRow row, string columnName)
		{
			return ToNullableInt(row, columnName) ?? 0;
		}

		/// <summary>
		/// Returns null for a missing column or DBNull; ToInt maps that null to 0.
		/// </summary>
		private static int? ToNullableInt(DataRow row, string columnName)
		{
			return !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value
				? null
				: Convert.ToInt32(row[columnName], CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Prefers the result's display title, then its name. A variant with no result item or no
		/// result shows as not tested. This string is also the grouping key for variant result
		/// distributions.
		/// </summary>
		private static string GetVariantResultName(PlannedTestCaseVariant variant)
		{
			return variant.ResultItem?.TestResult?.TitleIntelligent ?? variant.ResultItem?.TestResult?.Name ?? WebUiRes.UiNotTested_E1C88E8E;
		}

		/// <summary>
		/// Stores the grid's full row count next to the 500-row limit so the view can flag
		/// truncation, while CreateCumulatedRows caps the row list itself. For example, 730 grid
		/// rows give a count of 730, the exceeded flag set, and 500 converted rows. The
		/// actual-duration item is added here, so it comes before every kind-specific summary item.
		/// </summary>
		private PerformedTestsDashboardViewModel CreateBaseModel(
			string title,
			string typeCaption,
			DashboardFillInformation information,
			TimeSpan totalDuration)
		{
			var model = new PerformedTestsDashboardViewModel
			{
				Title = title,
				TypeCaption = typeCaption,
				TotalDuration = SybeNixStringHelper.FormatTimeSpan(totalDuration),
				CumulatedRowCount = information.Grid.CumulatedTable.Rows.Count,
				CumulatedRowLimit = CumulatedRowLimit,
				IsCumulatedRowLimitExceeded = information.Grid.CumulatedTable.Rows.Count > CumulatedRowLimit,
				ResultDistribution = CreateResultDistribution(information.Grid.DistinctTestResultsTable),
				CumulatedRows = CreateCumulatedRows(information.Grid.CumulatedTable)
			};

			if (_project.Settings.UseTestingTimer)
			{
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiActualDuration_A24676F1, model.TotalDuration));
			}

			return model;
		}

		private static PerformedTestsDashboardViewModel CreateSummaryOnlyModel(string title, string typeCaption)
		{
			return new PerformedTestsDashboardViewModel
			{
				Title = title,
				TypeCaption = typeCaption
			};
		}

		private void AddAuditSummary(PerformedTestsDashboardViewModel model, DBObjectBase item)
		{
			// Modified is listed before Created. Each entry shows the date and, when known, the
			// user's name.
			model.Summary.Add(CreateSummaryItem(WebUiRes.UiModified_6D7F287B, FormatDateUser(item.DateModified, item.UserModified)));
			model.Summary.Add(CreateSummaryItem(WebUiRes.UiCreated_35123654, FormatDateUser(item.DateCreated, item.UserCreated)));
		}

		/// <summary>
		/// Rows with a blank name or value are skipped. A name already on the model, compared
		/// ignoring case, is not repeated, so the kind-specific items added earlier take
		/// precedence.
		/// </summary>
		private static void AddExtendedSummary(PerformedTestsDashboardViewModel model, DashboardFillInformation information)
		{
			foreach (DataRow row in information.GetSummaryAsTable().AsEnumerable())
			{
				string name = row.Field<string>("Name") ?? string.Empty;
				string value = row.Field<string>("Value") ?? string.Empty;
				if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value) && !model.Summary.Any(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
				{
					model.Summary.Add(CreateSummaryItem(name, value));
				}
			}
		}

		/// <summary>
		/// A null value becomes an empty string. Other values use their own ToString, which for
		/// numbers follows the current culture.
		/// </summary>
		private static PerformedTestsDashboardSummaryItemViewModel CreateSummaryItem(string name, object value)
		{
			return new PerformedTestsDashboardSummaryItemViewModel
			{
				Name = name,
				Value = value?.ToString() ?? string.Empty
			};
		}
	}
}
