/*
 * Decides which release overview findings can be replanned and maps expected variants to retest
 * templates. Eligible accepts expected findings in the Missing state that have a planned variant
 * and no ambiguous-identity gap. SetPermissions uses it to collect distinct test plan ids the user
 * can resolve and stores them on the model. ResolveTemplates maps each variant id to exactly one
 * template variant, on an all-or-nothing basis.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Comparison;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;

public static class ReleaseReplanSelection {
	public static bool Eligible(ProjectReleaseOverviewFinding finding) =>
		finding.IsExpected && finding.State == ProjectReleaseExecutionState.Missing &&
		finding.PlannedVariantId > 0 && !finding.Gaps.Any(gap => gap.Code == "AmbiguousIdentity");

	public static int[] ResolveTemplates(IEnumerable<int> expected,
		RetestAnalysis analysis) {
		// The lookup groups candidates by reference variant, and looking up an unknown id gives an
		// empty sequence rather than an error.
		var candidates = analysis.Candidates.ToLookup(candidate => candidate.ReferenceVariantID);
		var templates = new List<int>();
		// Distinct stops duplicate expected ids from producing duplicate templates.
		foreach (var variantId in expected.Distinct()) {
			var matches = candidates[variantId].ToArray();
			// One bad id discards the whole result. For example, with expected ids [5, 7], if 7
			// has two candidates the method returns an empty array even though 5 matched.
			if (variantId <= 0 || matches.Length != 1)
				return [];
			templates.Add(matches[0].TemplateVariantID);
		}
		return templates.ToArray();
	}

	public static void SetPermissions(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user, ReleaseOverviewViewModel model) {
		// With no report, or for a historical copy, ReplanPlanIds is left as it was.
		if (model.Report == null || model.HistoricalCopy)
			return;
		var runs = new TestRunCreationService();
		var ids = model.Report.Findings
			.Where(Eligible)
			.Select(f => f.TestPlanId)
			.Distinct()
			.Where(id => runs.ResolvePlan(project, user, id) != null)
			.ToArray();
		model.ReplanPlanIds = ids;
	}
}

public sealed record ReleaseCiGateResult(
	Guid SnapshotId, string Status, IReadOnlyList<RuntimeWebMain.AI.ReleaseRisk.ProjectReleaseOverviewRiskReason> Reasons, string BuildReference);
