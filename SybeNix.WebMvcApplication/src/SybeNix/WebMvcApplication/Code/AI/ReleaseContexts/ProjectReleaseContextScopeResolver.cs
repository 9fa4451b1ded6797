using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.WebMvcApplication.Code.AI.ReleaseContexts;

/// <summary>Result of scoping stored release contexts to a Web user's current permissions.</summary>
/// <param name="StoredDocumentIsValid">Whether the project contained a readable and validated release-context document.</param>
/// <param name="Contexts">Only contexts whose project ID still exists and is readable by the user.</param>
public sealed record ProjectReleaseContextScopeResult(
	bool StoredDocumentIsValid,
	IReadOnlyList<ProjectReleaseContextScope> Contexts);

/// <summary>
/// Applies the same server-side read-permission filters used by normal test-plan, test-run, and
/// requirement trees to stored release-context references.
/// </summary>
public sealed class ProjectReleaseContextScopeResolver
{
	private readonly ProjectReleaseContextSettingsStore store;

	/// <summary>Initializes the resolver.</summary>
	public ProjectReleaseContextScopeResolver(ProjectReleaseContextSettingsStore? store = null)
	{
		this.store = store ?? new ProjectReleaseContextSettingsStore(null);
	}

	/// <summary>
	/// Loads the project's release contexts and filters them to the user's read permissions.
	/// A missing or malformed project document returns <c>StoredDocumentIsValid = false</c>.
	/// </summary>
	public ProjectReleaseContextScopeResult Resolve(Project project, User user)
	{
		ArgumentNullException.ThrowIfNull(project);
		ArgumentNullException.ThrowIfNull(user);

		var decodeResult = store.Load(project);
		// A missing or undecodable document yields no contexts at all, rather than contexts with
		// empty ID lists.
		if (!decodeResult.IsValid || decodeResult.Document is null)
		{
			return new(false, []);
		}

		var visibleIds = VisibleIds(project, user);
		var scopes = decodeResult.Document.Contexts.Select(
			context => new ProjectReleaseContextScope(
				context,
				Visible(context.TestPlanIds, visibleIds.TestPlanIds),
				Visible(context.TestRunIds, visibleIds.TestRunIds),
				Visible(context.RequirementIds, visibleIds.RequirementIds))).ToArray();
		return new(true, scopes);
	}

	/// <summary>
	/// Visibility is computed once per call so that every context is checked against the same sets.
	/// </summary>
	private static VisibleProjectIds VisibleIds(Project project, User user)
	{
		// Administrators see every test plan and test run without the per-item checks. This bypass
		// does not apply to requirement chapters, which still need CanViewChapter.
		bool administrator = UserManager.UserHasRole(user, UserRole.Administrator);
		var planController = new TestPlanTreeController(project, user);
		var runController = new TestRunTreeController(project, user);
		var chapterController = new ReqChapterTreeController(project, user);
		var planIds = project.TestPlanManager.GetAllTestPlansDeepFlat()
			.Where(plan => administrator || planController.CanViewTestPlan(plan))
			.Select(plan => plan.ID)
			.ToHashSet();
		var runIds = project.TestRunManager.GetAllTestRunsDeepFlat()
			.Where(run => administrator || runController.CanViewTestRun(run))
			.Select(run => run.ID)
			.ToHashSet();
		// When requirements are disabled for the project, every stored requirement ID is filtered
		// out.
		HashSet<int> requirementIds = project.Settings.RequirementsEnabled
			? [.. project.RequirementsManager.GetAllReqChaptersDeepFlat()
				.Where(chapterController.CanViewChapter)
				.Select(chapter => chapter.ID)]
			: [];
		return new(planIds, runIds, requirementIds);
	}

	/// <summary>
	/// Stored IDs that no longer exist or are not readable by the user are dropped. Order and
	/// duplicates are kept; for example, stored [5, 9, 5] with visible {5} gives [5, 5].
	/// </summary>
	private static IReadOnlyList<int> Visible(IReadOnlyList<int> storedIds, IReadOnlySet<int> visibleIds)
	{
		return storedIds.Where(visibleIds.Contains).ToArray();
	}

	private sealed record VisibleProjectIds(
		IReadOnlySet<int> TestPlanIds,
		IReadOnlySet<int> TestRunIds,
		IReadOnlySet<int> RequirementIds);
}
