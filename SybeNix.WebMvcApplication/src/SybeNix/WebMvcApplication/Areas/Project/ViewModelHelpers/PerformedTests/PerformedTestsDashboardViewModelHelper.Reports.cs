/*
 * Produces full-report view models plus the row conversions the dashboards share.
 * CreateFullReportDashboard accepts a test run or a test plan and checks that the user may view
 * it. It fills the grid with CumulatedAndAllPlans usage and replaces the capped row list from
 * CreateBaseModel with every cumulated row. Grid rows are mapped cell by cell, and each variant ID
 * is resolved to its planned test case so the row can link to a planned-case tree item. Separate
 * helpers build rows and result distributions directly from planned test case variants instead of
 * from a grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.CumulatedGrids.Filler;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests
{
	using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		/// <summary>
		/// A run is tested before a plan. Any other object, or null, gives null.
		/// </summary>
		public PerformedTestsDashboardViewModel? CreateFullReportDashboard(object? scopeObject)
		{
			TestRun? testRun = scopeObject as TestRun;
			if (testRun != null)
			{
				return CreateFullRunReportDashboard(testRun);
			}

			TestPlan? testPlan = scopeObject as TestPlan;
			return testPlan != null ? CreateFullPlanReportDashboard(testPlan) : null;
		}

		private PerformedTestsDashboardViewModel? CreateFullRunReportDashboard(TestRun testRun)
		{
			if (DBObjectBase.IsNullOrEmpty(testRun) ||
			    !new TestRunTreeController(_project, _user).CanViewTestRun(testRun))
			{
				return null;
			}

			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			// The usage is fixed to CumulatedAndAllPlans here, so ShowDashboard and the per-kind
			// usage settings play no part in a full report.
			new CumulatedGridFillerTestRun().Fill(DashboardUsage.CumulatedAndAllPlans, null, dashboardInformation.Grid, testRun!, out duration, _user);
			return CreateFullReportModel(testRun!.TitleIntelligent ?? string.Empty, WebUiRes.UiTestRun_C5EEBE89, dashboardInformation, duration);
		}

		private PerformedTestsDashboardViewModel? CreateFullPlanReportDashboard(TestPlan testPlan)
		{
			if (DBObjectBase.IsNullOrEmpty(testPlan) ||
			    !new TestPlanTreeController(_project, _user).CanViewTestPlan(testPlan!))
			{
				return null;
			}

			var dashboardInformation = new DashboardFillInformation(_project);
			TimeSpan duration = default;
			new CumulatedGridFillerTestPlan().Fill(DashboardUsage.CumulatedAndAllPlans, null, dashboardInformation.Grid, testPlan!, out duration, _user);
			return CreateFullReportModel(testPlan!.TitleIntelligent ?? string.Empty, WebUiRes.UiTestPlan_2AC5E22B, dashboardInformation, duration);
		}

		private PerformedTestsDashboardViewModel CreateFullReportModel(
			string title,
			string typeCaption,
			DashboardFillInformation information,
			TimeSpan totalDuration)
		{
			// CreateBaseModel has already converted the first 500 rows. They are replaced by all
			// rows, while CumulatedRowCount and the exceeded flag stay as computed there.
			PerformedTestsDashboardViewModel model = CreateBaseModel(title, typeCaption, information, totalDuration);
			model.CumulatedRows = information.Grid.CumulatedTable.AsEnumerable()
				.Select(row => CreateCumulatedRow(information.Grid.CumulatedTable, row))
				.ToList();
			return model;
		}

		private static void AddVariantRows(PerformedTestsDashboardViewModel model, IReadOnlyCollection<PlannedTestCaseVariant> variants)
		{
			// Sorting uses the default comparers of the planned test case and the variant. The row
			// count and result distribution are then recomputed from the variants, not from a
			// grid.
			model.CumulatedRows = variants.OrderBy(variant => variant.PlannedTestCase)
				.ThenBy(variant => variant)
				.Select(CreateVariantRow)
				.ToList();
			model.CumulatedRowCount = model.CumulatedRows.Count;
			model.ResultDistribution = CreateVariantResultDistribution(variants);
		}

		private static PerformedTestsDashboardCumulatedRowViewModel CreateVariantRow(PlannedTestCaseVariant variant)
		{
			// A variant without a result item leaves date and duration null. A missing result
			// shows the not-tested caption, an empty text colour and the fixed fallback chart
			// colour.
			PlannedTestCaseResultItem? resultItem = variant.ResultItem;
			TestResult? testResult = resultItem?.TestResult;
			var plannedTestCaseId = variant.PlannedTestCase?.ID;
			return new PerformedTestsDashboardCumulatedRowViewModel
			{
				Date = resultItem == null ? null : ToDateString(resultItem.DateStarted),
				Result = GetVariantResultName(variant),
				ResultTextColor = testResult?.TextColorInfo.ColorHtml ?? string.Empty,
				ResultChartColor = testResult?.ChartColorInfo.ColorHtml ?? "#6c757d",
				Path = variant.PlannedTestCase?.PlannedTestUnit?.NumberedFullVisualPath,
				TestCase = variant.PlannedTestCase?.TitleIntelligent,
				Variant = variant.Title,
				Duration = resultItem == null ? null : FormatDurationOrEmpty(resultItem.Duration),
				Tester = resultItem?.TestingUserDisplayName,
				PlannedTestCaseId = plannedTestCaseId,
				PlannedTestCaseVariantId = variant.ID,
				TreeItemKind = GetDashboardTreeItemKind(plannedTestCaseId),
				TreeItemId = plannedTestCaseId
			};
		}

		private static List<PerformedTestsDashboardResultDistributionItemViewModel> CreateVariantResultDistribution(IReadOnlyCollection<PlannedTestCaseVariant> variants)
		{
			if (variants.Count <= 0)
			{
				return new List<PerformedTestsDashboardResultDistributionItemViewModel>();
			}

			// Variants are grouped by display result name, so results that share a title merge.
			// The colours come from the first variant in the group that has a result. Percent is
			// taken over all variants and rounded to two places: 1 of 3 gives 33.33. Groups sort
			// by count descending, then by name.
			return variants.GroupBy(GetVariantResultName)
				.Select(group =>
				{
					TestResult? testResult = group.Select(variant => variant.ResultItem?.TestResult).FirstOrDefault(result => result != null);
					int count = group.Count();
					return new PerformedTestsDashboardResultDistributionItemViewModel
					{
						Result = group.Key,
						ResultTextColor = testResult?.TextColorInfo.ColorHtml ?? string.Empty,
						ResultChartColor = testResult?.ChartColorInfo.ColorHtml ?? "#6c757d",
						Count = count,
						Percent = Math.Round(count * 100.0 / variants.Count, 2)
					};
				})
				.OrderByDescending(item => item.Count)
				.ThenBy(item => item.Result)
				.ToList();
		}

		private static List<PerformedTestsDashboardResultDistributionItemViewModel> CreateResultDistribution(DataTable table)
		{
			// Each row of the distinct-results table becomes one item. Missing columns give empty
			// strings or zero.
			return table.AsEnumerable()
				.Select(row => new PerformedTestsDashboardResultDistributionItemViewModel
				{
					Result = ToString(row, "Result"),
					ResultTextColor = ToString(row, "ResultTextColor"),
					ResultChartColor = ToString(row, "ResultChartColor"),
					Percent = ToDouble(row, "Percent"),
					Count = ToInt(row, "Count")
				})
				.ToList();
		}

		private List<PerformedTestsDashboardCumulatedRowViewModel> CreateCumulatedRows(DataTable table)
		{
			// Only the first CumulatedRowLimit rows are converted; CreateBaseModel keeps the full
			// count separately.
			return table.AsEnumerable()
				.Take(CumulatedRowLimit)
				.Select(row => CreateCumulatedRow(table, row))
				.ToList();
		}

		private PerformedTestsDashboardCumulatedRowViewModel CreateCumulatedRow(DataTable table, DataRow row)
		{
			// Each row with a variant ID costs one variant lookup through the run manager to find
			// its planned test case.
			int? plannedTestCaseVariantId = ToNullableInt(row, "PlannedTestCaseVariantID");
			int? plannedTestCaseId = GetPlannedTestCaseId(plannedTestCaseVariantId);
			return new PerformedTestsDashboardCumulatedRowViewModel
			{
				Date = ToDateString(row, "Date"),
				Result = ToString(row, "Result"),
				ResultTextColor = ToString(row, "ResultTextColor"),
				ResultChartColor = ToString(row, "ResultChartColor"),
				Environment = ToString(row, "Environment"),
				Path = ToString(row, "Path"),
				TestCase = ToString(row, "TestCase"),
				Variant = table.Columns.Contains("Variant") ? ToString(row, "Variant") : null,
				Description = ToString(row, "Description"),
				BugTrackerId = ToString(row, "BugTrackerId"),
				Duration = ToDurationString(row, "Duration"),
				Tester = ToString(row, "Tester"),
				ResultItemId = ToNullableInt(row, "ResultItemID"),
				PlannedTestCaseId = plannedTestCaseId,
				PlannedTestCaseVariantId = plannedTestCaseVariantId,
				TreeItemKind = GetDashboardTreeItemKind(plannedTestCaseId),
				TreeItemId = plannedTestCaseId
			};
		}

		private int? GetPlannedTestCaseId(int? plannedTestCaseVariantId)
		{
			// A missing, zero or negative variant ID skips the lookup. An unknown variant, or one
			// without a planned test case, also gives null.
			if (!plannedTestCaseVariantId.HasValue || plannedTestCaseVariantId.Value <= 0)
			{
				return null;
			}

			PlannedTestCaseVariant? plannedTestCaseVariant = _project.TestRunManager.GetPlannedTestCaseVariantByID(plannedTestCaseVariantId.Value);
			return plannedTestCaseVariant?.PlannedTestCase?.ID;
		}

		private static string? GetDashboardTreeItemKind(int? plannedTestCaseId)
		{
			// Rows link into the tree only through a positive planned-case ID, shown as a
			// planned-case item.
			return !plannedTestCaseId.HasValue || plannedTestCaseId.Value <= 0 ? null : "planned-case";
		}
	}
}
