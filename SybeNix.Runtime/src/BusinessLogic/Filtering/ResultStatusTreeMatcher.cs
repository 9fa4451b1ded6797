/*
 * Decides whether each node of a test-run tree passes a result status filter, working up from the
 * leaves. A variant matches on its result, a planned case through its variants, a unit through its
 * child cases and units, and a run through its root units. Every check goes through Cached, which
 * refuses inactive users and invalid selections and remembers each answer per object. Visibility
 * is checked through the three tree controllers unless the user is an administrator.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;

namespace SybeNix.Runtime.Code.BusinessLogic.Filtering;

/// <summary>
/// Memoizes membership checks for one tree pass. Use one instance per rebuild.
/// </summary>
public sealed class ResultStatusTreeMatcher
{
	User user;
	readonly PlannedTestCaseTreeController caseController;
	readonly PlannedTestUnitTreeController unitController;
	readonly TestRunTreeController runController;
	readonly Dictionary<(Type Type, int ID), bool> matches = [];
	readonly bool administrator;
	readonly bool useTestVariants;
	public ResultStatusFilter Filter { get; }
	public ResultStatusTreeMatcher(Project project, User user, ResultStatusFilter filter)
	{
		this.user = user;
		this.caseController = new PlannedTestCaseTreeController(project, this.user);
		this.unitController = new PlannedTestUnitTreeController(project, this.user);
		this.runController = new TestRunTreeController(project, this.user);
		this.administrator = UserManager.UserHasRole(this.user, UserRole.Administrator);
		this.useTestVariants = project.Settings.UseTestVariants;
		// The with expression reassigns ResultDefinitionIds from a copy, so the matcher holds its
		// own normalized array rather than sharing the caller's.
		this.Filter = filter with { ResultDefinitionIds = filter.ResultDefinitionIds };
	}
	/// <summary>
	/// Without test variants, a variant counts only if it is its case's primary variant. A missing
	/// result gives a null ID, which Filter.Matches answers with IncludeNoResult.
	/// </summary>
	public bool Matches(PlannedTestCaseVariant variant) => this.Cached(variant, () => variant.PlannedTestCase is {IsTemplateContext: false} plannedCase && this.CanView(plannedCase) && (this.useTestVariants || plannedCase.PrimaryVariant?.ID == variant.ID) && (!this.Filter.IsActive || this.Filter.Matches(variant.ResultItem?.TestResult?.ID)));
	public bool Matches(PlannedTestCase plannedCase) => this.Cached(plannedCase, () => plannedCase.IsTemplateContext is false && this.CanView(plannedCase) && (this.useTestVariants ? plannedCase.Variants.Any(this.Matches) : plannedCase.PrimaryVariant is {} primary && this.Matches(primary)));
	public bool Matches(PlannedTestUnit unit) => this.Cached(unit, () => unit.IsTemplateContext is false && (this.administrator || this.unitController.CanViewPlannedTestUnit(unit)) && (unit.GetChildPlannedTestCases(false).Any(this.Matches) || unit.GetChildPlannedTestUnits(false).Any(this.Matches)));
	public bool Matches(TestRun run) => this.Cached(run, () => (this.administrator || this.runController.CanViewTestRun(run)) && run.GetRootPlannedTestUnits().Any(this.Matches));
	bool CanView(PlannedTestCase plannedCase) => (this.administrator || this.caseController.CanViewPlannedTestCase(plannedCase)) && plannedCase.TestRun is {} run && (this.administrator || this.runController.CanViewTestRun(run));
	bool Cached(DBObjectBase item, Func<bool> match)
	{
		if (this.user.IsActive is false || this.Filter.HasInvalidSelection || DBObjectBase.IsNullOrEmpty(item)) return false;
		// The key holds the runtime type and the ID, so a planned case and a unit with the same ID
		// get separate entries, and the early false returns above are never stored.
		var key = (item.GetType(), item.ID);
		if (!this.matches.TryGetValue(key, out var match2)) this.matches[key] = match2 = match();
		return match2;
	}
}
