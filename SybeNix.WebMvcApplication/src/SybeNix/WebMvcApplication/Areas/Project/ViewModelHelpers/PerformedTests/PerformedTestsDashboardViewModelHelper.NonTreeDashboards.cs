/*
 * Builds dashboards for a plan's template, a planned unit, a planned case and a planned variant
 * without filling a cumulated grid. Each method looks the item up, passes it through the matching
 * CanOpen gate and returns null on refusal, which CreateDashboard passes on. Child objects then go
 * through the visibility helpers, so counts and rows reflect only what this user may see. Summary
 * items follow a fixed order: identity and counts, then estimated duration when the testing timer
 * is on, then the modified and created lines. AddVariantRows runs last and supplies the rows and
 * distribution that a summary-only model lacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;
using SybeNix.WebMvcApplication.Localization;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.Helper;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.PerformedTests
{
	using TestRun = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns.TestRun;

	public sealed partial class PerformedTestsDashboardViewModelHelper
	{
		/// <summary>
		/// Template dashboards build no grid. Everything comes from the visible planned objects of
		/// the plan's template.
		/// </summary>
		private PerformedTestsDashboardViewModel CreateTemplateDashboard(int itemId)
		{
			// The template dashboard takes a plan ID and reaches the template through the plan's
			// Template collections.
			TestPlan? testPlan = _project.TestPlanManager.GetTestPlanByID(itemId);
			if (!CanOpenTemplateDashboard(_project, _user, testPlan))
			{
				return null;
			}

			// The null-state warnings on testPlan cannot happen at run time, because
			// CanOpenTemplateDashboard returns false for null.
			PlannedTestUnitCollection rootUnits = GetVisiblePlannedUnits(testPlan.TemplateRootPlannedTestUnits);
			PlannedTestUnitCollection allUnits = GetVisiblePlannedUnits(testPlan.TemplateAllPlannedTestUnits);
			PlannedTestCaseCollection cases = GetVisiblePlannedCases(testPlan.TemplateAllPlannedTestCases);
			// Variants come only from visible cases, and GetVisibleVariants filters them again by
			// their own case.
			PlannedTestCaseVariantCollection variants = GetVisibleVariants(cases.SelectMany(plannedCase => plannedCase.Variants));

			// The model title is the fixed localized template text. The plan's own title appears
			// only as the first summary item.
			PerformedTestsDashboardViewModel model = CreateSummaryOnlyModel(WebUiRes.UiTemplate_76D71DFF, WebUiRes.UiTemplateDashboard_3A372957);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestPlan_2AC5E22B, testPlan.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiRootTestUnits_DD037C7B, rootUnits.Count),
				CreateSummaryItem(WebUiRes.UiTestUnits_86B993F2, allUnits.Count),
				CreateSummaryItem(WebUiRes.UiTestCases_C69B7AD7, cases.Count),
				CreateSummaryItem(WebUiRes.UiVariants_19E19942, variants.Count)
			});
			if (_project.Settings.UseTestingTimer)
			{
				// The estimate comes from the filtered case collection, so hidden cases add
				// nothing to it.
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(cases.EstimatedDuration)));
			}
			// Audit dates and users are read from the plan, because the template has no object of
			// its own here.
			AddAuditSummary(model, testPlan);
			// This fills CumulatedRows, CumulatedRowCount and ResultDistribution from the visible
			// variants. No row limit applies, so 740 visible variants give 740 rows and a count of
			// 740.
			AddVariantRows(model, variants);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreatePlannedUnitDashboard(int itemId)
		{
			// Planned units are looked up through the run manager even when they belong to a
			// template.
			PlannedTestUnit? plannedUnit = _project.TestRunManager.GetPlannedTestUnitByID(itemId);
			if (!CanOpenPlannedUnitDashboard(_project, _user, plannedUnit))
			{
				return null;
			}

			// The DeepFlat collections cover the whole subtree below the unit. Each object is
			// filtered on its own, so the counts can be lower than the subtree's totals.
			PlannedTestUnitCollection units = GetVisiblePlannedUnits(plannedUnit!.AllPlannedTestUnitsDeepFlat);
			PlannedTestCaseCollection cases = GetVisiblePlannedCases(plannedUnit.AllPlannedTestCasesDeepFlat);
			PlannedTestCaseVariantCollection variants = GetVisibleVariants(plannedUnit.AllPlannedTestCaseVariantsDeepFlat);
			// A planned unit may have no run, for example in template context. An empty run shows
			// as an empty string.
			TestRun? assignedRun = plannedUnit.TestRun;

			// The unit's TitleIntelligent is passed without a null fallback, unlike the plan title
			// in the summary items below.
			PerformedTestsDashboardViewModel model = CreateSummaryOnlyModel(plannedUnit.TitleIntelligent, WebUiRes.UiPlannedTestUnitDashboard_771FCBFB);
			// The context item shows the template text when IsTemplateContext is true and the test
			// run text otherwise.
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiContext_066EBD08, plannedUnit.IsTemplateContext ? WebUiRes.UiTemplate_76D71DFF : WebUiRes.UiTestRun_C5EEBE89),
				CreateSummaryItem(WebUiRes.UiTestPlan_2AC5E22B, plannedUnit.TestPlan?.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiTestRun_C5EEBE89, DBObjectBase.IsNullOrEmpty(assignedRun) ? string.Empty : assignedRun!.TitleIntelligent),
				CreateSummaryItem(WebUiRes.UiTestUnits_86B993F2, units.Count),
				CreateSummaryItem(WebUiRes.UiTestCases_C69B7AD7, cases.Count),
				CreateSummaryItem(WebUiRes.UiVariants_19E19942, variants.Count)
			});
			if (_project.Settings.UseTestingTimer)
			{
				// As with templates, only the visible cases add to the estimated duration.
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(cases.EstimatedDuration)));
			}
			AddAuditSummary(model, plannedUnit);
			AddVariantRows(model, variants);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreatePlannedCaseDashboard(int itemId)
		{
			PlannedTestCase? plannedCase = _project.TestRunManager.GetPlannedTestCaseByID(itemId);
			if (!CanOpenPlannedCaseDashboard(_project, _user, plannedCase))
			{
				return null;
			}

			// Only this case's variants that pass GetVisibleVariants are counted and listed.
			PlannedTestCaseVariantCollection variants = GetVisibleVariants(plannedCase!.Variants);
			TestRun? assignedRun = plannedCase.TestRun;
			// A quick case gets its own type caption, and the summary repeats the flag as a yes or
			// no item.
			PerformedTestsDashboardViewModel model = CreateSummaryOnlyModel(
				plannedCase.TitleIntelligent,
				plannedCase.IsQuick ? WebUiRes.UiQuickTestCaseDashboard_7B1AFABE : WebUiRes.UiPlannedTestCaseDashboard_8CB619B7);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiContext_066EBD08, plannedCase.IsTemplateContext ? WebUiRes.UiTemplate_76D71DFF : WebUiRes.UiTestRun_C5EEBE89),
				CreateSummaryItem(WebUiRes.UiTestPlan_2AC5E22B, plannedCase.TestPlan?.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiTestRun_C5EEBE89, DBObjectBase.IsNullOrEmpty(assignedRun) ? string.Empty : assignedRun!.TitleIntelligent),
				CreateSummaryItem(WebUiRes.UiTestUnit_1F225811, plannedCase.PlannedTestUnit?.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiQuickTestCase_10C4686E, plannedCase.IsQuick ? WebUiRes.UiYes_B8DDDC66 : WebUiRes.UiNo_246F7C54),
				CreateSummaryItem(WebUiRes.UiVariants_19E19942, variants.Count)
			});
			if (_project.Settings.UseTestingTimer)
			{
				// Here the case's own estimate is used, not a sum over its variants.
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(plannedCase.EstimatedDuration)));
			}
			AddAuditSummary(model, plannedCase);
			AddVariantRows(model, variants);
			return model;
		}

		private PerformedTestsDashboardViewModel? CreatePlannedVariantDashboard(int itemId)
		{
			PlannedTestCaseVariant? variant = _project.TestRunManager.GetPlannedTestCaseVariantByID(itemId);
			if (!CanOpenPlannedVariantDashboard(_project, _user, variant))
			{
				return null;
			}

			// Non-null is guaranteed by CanOpenPlannedVariantDashboard, which rejects a missing or
			// empty planned case.
			PlannedTestCase plannedCase = variant!.PlannedTestCase!;
			// The run is read from the owning case, because the variant has no run reference of
			// its own here.
			TestRun? assignedRun = plannedCase.TestRun;
			// The title falls back to the plain Title when TitleIntelligent is null.
			PerformedTestsDashboardViewModel model = CreateSummaryOnlyModel(variant.TitleIntelligent ?? variant.Title, WebUiRes.UiVariantDashboard_AB25D06B);
			model.Summary.AddRange(new[]
			{
				CreateSummaryItem(WebUiRes.UiTestCase_926CE325, plannedCase.TitleIntelligent),
				CreateSummaryItem(WebUiRes.UiTestUnit_1F225811, plannedCase.PlannedTestUnit?.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiTestPlan_2AC5E22B, plannedCase.TestPlan?.TitleIntelligent ?? string.Empty),
				CreateSummaryItem(WebUiRes.UiTestRun_C5EEBE89, DBObjectBase.IsNullOrEmpty(assignedRun) ? string.Empty : assignedRun!.TitleIntelligent),
				CreateSummaryItem(WebUiRes.UiResult_55B76C55, GetVariantResultName(variant))
			});
			if (_project.Settings.UseTestingTimer)
			{
				// The variant's own effective estimate is shown, not the estimate of the whole
				// case.
				model.Summary.Add(CreateSummaryItem(WebUiRes.UiEstimatedDuration_328B0A57, SybeNixStringHelper.FormatTimeSpan(variant.EffectiveTestCaseEstimatedDuration)));
			}
			// The audit lines describe the variant, not its planned case.
			AddAuditSummary(model, variant);
			// A single-element array, so the rows and distribution describe only this variant, at
			// 100 %.
			AddVariantRows(model, new[] { variant });
			return model;
		}
	}
}
