/*
 * Manages regression suite rules for test plans. Each plan holds an append-only JSON list of tag
 * expressions, numbered from 1, in its settings. Preview picks a revision, keeps the plan's
 * available cases whose test cases carry the rule's tags and can still be read, and hashes that
 * selection with SHA-256. Create and PrepareRun require the caller to pass back that fingerprint,
 * and Create checks it again inside the locked preparation. Create then writes a receipt into the
 * new run's settings, which ReadReceipt returns only when its ids match the run.
 */
using System.Security.Cryptography;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Search;
using SybeNix.Runtime.Code.BusinessLogic.Tags;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Caching;
using System.Linq;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class RegressionSuiteService
{
	private const int MaximumTagLength = 100;
	private const int MaximumTags = 8;
	public const int MaximumRuleLength = 807;
	public const int MaximumRevisions = 100;
	private const string ReceiptKey = "RegressionSuiteReceipt.v1";

	private readonly TestRunCreationService creation = new();

	public IReadOnlyList<RegressionSuiteRevision> List(Project project, User user, int testPlanId)
		=> [.. ReadRevisions(ResolvePlan(project, user, testPlanId)).AsEnumerable().Reverse()];
	/// <summary>
	/// Returns false for a plan the user cannot see, but DemandActiveActor still throws Forbidden
	/// for an inactive or foreign user.
	/// </summary>
	public bool CanEdit(Project project, User user, int testPlanId) => VisiblePlan(project, user, testPlanId) is { } plan && new TestPlanUserActionsController(project, user).CanEditTestPlan(plan);
	/// <summary>
	/// expectedRevision must equal the latest revision number, or 0 when none exist. With revisions
	/// 1 and 2 stored and expectedRevision 2, a new tag is saved as revision 3. Saving the latest
	/// tag again, ignoring case, returns that revision without writing.
	/// </summary>
	public RegressionSuiteRevision Save(Project project, User user, int testPlanId, long expectedRevision, string tag)
	{
		// Parsing comes before any lookup, so bad input fails as InvalidTag, and the stored tag is
		// the sorted canonical form.
		var normalizedTag = ParseRule(tag, "InvalidTag").Normalized;
		var plan = ResolvePlan(project, user, testPlanId);
		using var scope = project.LockManager.Lock(plan);
		// After taking the lock, caches are cleared and visibility and edit rights are checked
		// again, so access revoked before the lock is still seen.
		RefreshAccess(project);
		var current = VisiblePlan(project, user, testPlanId);
		if (current is null || !new TestPlanUserActionsController(project, user).CanEditTestPlan(current)) throw new RegressionSuiteException("Forbidden");
		RegressionSuiteRevision? saved = null;
		RegressionSuiteSettings.Update(current, raw =>
		{
			var items = Decode<RegressionSuiteRevision[]>(raw) ?? [];
			ValidateRevisions(items);
			var latest = items.LastOrDefault();
			if ((latest?.Revision ?? 0) != expectedRevision) throw new RegressionSuiteException("RevisionConflict");
			if (latest is not null && string.Equals(latest.Tag, normalizedTag, StringComparison.OrdinalIgnoreCase))
			{
				saved = latest;
				// Returning the raw text unchanged leaves the stored list as it was.
				return raw;
			}
			if (items.Length >= MaximumRevisions) throw new RegressionSuiteException("RevisionLimit");
			saved = new RegressionSuiteRevision(expectedRevision + 1, normalizedTag, DateTime.UtcNow, user.ID);
			return JsonSerializer.Serialize(items.Append(saved).ToArray());
		});
		return saved!;
	}

	public RegressionSuitePreview Preview(Project project, User user, int testPlanId, long? revision = null)
	{
		var plan = ResolvePlan(project, user, testPlanId);
		// The run-creation service must also resolve the plan; if it returns null, the call fails
		// as Forbidden even when the plan is visible.
		if (creation.ResolvePlan(project, user, testPlanId) is null) throw new RegressionSuiteException("Forbidden");
		return PreviewPlan(project, user, plan, revision);
	}

	public TestRunCreationResult Create(
		Project project,
		User user,
		int testPlanId,
		long revision,
		string previewFingerprint,
		string title,
		string environment,
		Action<TestRunCreationPreparation>? validateLockedPreparation = null)
	{
		// The preview and its ids are computed before the run-creation lock, and the callbacks
		// below compare them with fresh state.
		var (before, ids, preparation) = PrepareChecked(project, user, testPlanId, revision, previewFingerprint, title, environment);
		return creation.Execute(project, user, preparation, run =>
		{
			// The receipt records the revision and tag of the preview checked before locking,
			// keyed by the project, run and plan ids.
			ReceiptSettings(project, run)[ReceiptKey] = JsonSerializer.Serialize(new RegressionSuiteReceipt(
				project.UniqueID,
				run.ID,
				testPlanId,
				before.Rule.Revision,
				before.Rule.Tag,
				DateTime.UtcNow));
		}, validateLockedPreparation: current =>
		{
			DemandActiveActor(project, user);
			// Recomputes the preview for the same revision against the locked plan. A changed
			// fingerprint or a different set of selected case ids, compared sorted, aborts with
			// PreviewChanged before the caller's own check runs.
			var after = PreviewPlan(project, user, current.TestPlan, revision);
			Verify(after, previewFingerprint);
			if (!ids.Order().SequenceEqual(current.SelectedCases.Select(item => item.ID).Order())) throw new RegressionSuiteException("PreviewChanged");
			validateLockedPreparation?.Invoke(current);
		});
	}
	public TestRunCreationPreparation PrepareRun(Project project, User user, int testPlanId, long revision,
		string previewFingerprint, string title, string environment) =>
		PrepareChecked(project, user, testPlanId, revision, previewFingerprint, title, environment)
			.Preparation;
	private (RegressionSuitePreview Preview, int[] Ids, TestRunCreationPreparation Preparation) PrepareChecked(
		Project project, User user, int testPlanId, long revision, string? fingerprint, string title,
		string environment)
	{
		RefreshAccess(project);
		var before = Preview(project, user, testPlanId, revision);
		Verify(before, fingerprint);
		// These are candidate ids from the plan's available cases, not test case ids.
		var ids = before.Cases.Select(item => item.Id).ToArray();
		// Requests a create-only run limited to exactly the previewed candidates.
		var preparation = creation.Prepare(project, user,
			new TestRunCreationRequest(testPlanId, title, environment,
				TestRunCreationSelectionMode.Selected, ids,
				TestRunCreationSelectionMode.All, [],
				TestRunCreationExecutionMode.CreateOnly, null));
		return (before, ids, preparation);
	}
	private static void Verify(RegressionSuitePreview preview, string? fingerprint)
	{
		// Empty and TooMany previews carry a null fingerprint, so only a Ready preview can pass.
		if (preview.Code != "Ready" || !string.Equals(preview.Fingerprint, fingerprint, StringComparison.Ordinal)) throw new RegressionSuiteException("PreviewChanged");
	}
	public RegressionSuiteReceipt? ReadReceipt(Project project, User user, int testRunId)
	{
		DemandActiveActor(project, user);
		var run = project.TestRunManager.GetTestRunByID(testRunId);
		// A missing run, an unsaved run or one the user cannot view all report NotFound.
		if (run is null || run.ID <= 0 || !new TestRunTreeController(project, user).CanViewTestRun(run)) throw new RegressionSuiteException("NotFound");
		var receipt = Decode<RegressionSuiteReceipt>(ReceiptSettings(project, run)[ReceiptKey] as string);
		// Returns null when the stored receipt names another project, run or plan, or when no
		// receipt exists.
		return receipt?.ProjectId == project.UniqueID && receipt.TestRunId == run.ID && receipt.TestPlanId == run.TestPlanID ? receipt : null;
	}

	private RegressionSuitePreview PreviewPlan(Project project, User user, TestPlan plan, long? revision)
	{
		var revisions = ReadRevisions(plan);
		// A null revision means the latest one; a number that is not stored gives NotFound.
		var rule = revision is null
			? revisions.LastOrDefault()
			: revisions.FirstOrDefault(item => item.Revision == revision);
		if (rule is null) throw new RegressionSuiteException("NotFound");
		var cases = creation.GetAvailableCases(project, user, plan);
		// Non-positive and duplicate test case ids are dropped before the tag lookup.
		var scopedIds = cases.Select(item => item.TestCaseID).Where(id => id > 0).Distinct().ToArray();
		var (canonical, tags, whole) = ParseRule(rule.Tag, "InvalidStoredRule");
		// whole is true when the rule was written with semicolons and false for commas or a single
		// tag.
		var tagged = TagHelper.FindTestCaseIdsWithTags(project, scopedIds, tags, whole);
		// Re-evaluate current case access; a revision may have been created before a permission change.
		var canRead = new TestCaseTreeController(project, user).CaptureVisibilityCheck();
		// Test cases are loaded in batches of 500 ids, and each one is checked with the reader
		// captured above.
		var visibleTags = tagged.Chunk(500).SelectMany(project.TestCaseManager.GetTestCasesByIDs)
			.Where(item => !DBObjectBase.IsNullOrEmpty(item) && canRead(item)).Select(item => item.ID).ToHashSet();
		// Sorting by candidate id keeps the fingerprint payload in a stable order.
		var selected = cases.Where(item => visibleTags.Contains(item.TestCaseID)).OrderBy(item => item.ID).ToArray();
		if (selected.Length == 0) return new(rule, [], 0, null, "Empty");
		// More than 200 matches returns only the count, with no items and no fingerprint.
		if (selected.Length > 200) return new(rule, [], selected.Length, null, "TooMany");
		var selectedItems = selected.Select(item => new TestRunCreationCaseItem(
			item.ID, item.TitleIntelligent, item.FullVisualPath)).ToArray();
		// The hash covers the user id, the rule, the candidate and test case pairs, and the
		// variant settings, so a change in any of these alters the fingerprint.
		var payload = JsonSerializer.SerializeToUtf8Bytes(new
		{
			project = project.UniqueID,
			user = user.ID,
			plan = plan.ID,
			rule,
			selected = selected.Select(item => new { candidate = item.ID, testCase = item.TestCaseID }),
			useTestVariants = project.Settings.UseTestVariants,
			variants = TestRunCreationService.GetRegressionSuitePlannedVariants(project, selected)
		});
		return new(rule, selectedItems, selectedItems.Length, Convert.ToHexString(SHA256.HashData(payload)), "Ready");
	}
	private static TestPlan ResolvePlan(Project project, User user, int id)
		=> VisiblePlan(project, user, id) ?? throw new RegressionSuiteException("NotFound");
	private static TestPlan? VisiblePlan(Project project, User user, int id)
	{
		DemandActiveActor(project, user);
		// The plan must exist with a positive id, and the user must be able to view both the test
		// plan root and this plan.
		return id > 0 && project.TestPlanManager.GetTestPlanByID(id) is { ID: > 0 } plan
			&& new RootNodeTreeController(project, user).CanViewTestPlanRoot()
			&& new TestPlanTreeController(project, user).CanViewTestPlan(plan) ? plan : null;
	}

	private static void DemandActiveActor(Project project, User user)
	{
		// The user must belong to this very project instance and must also be active when reloaded
		// from the user manager.
		if (user is null || user.ID <= 0 || !user.IsActive || user.Project != project
			|| project.UserManager.GetUserByID(user.ID) is not { IsActive: true }) throw new RegressionSuiteException("Forbidden");
	}
	private static void RefreshAccess(Project project)
	{
		// Clears cached users, permissions, memberships, groups and test cases so the checks that
		// follow read current data; nothing is invalidated when no cache manager exists.
		project.DataQuerier.CacheManager?.InvalidateData(["Users", "ObjectPermissions", "UserMemberships",
		"UserGroups", "TestCases"]);
		((IActivatableCache)project.ObjectPermissionManager).ClearCache();
	}

	/// <summary>
	/// Semicolons or commas separate tags, and mixing them is rejected. The result allows at most 8
	/// unique tags, compared ignoring case, each 1 to 100 characters with no whitespace. For
	/// example, "b, A" becomes ["A","b"] and normalizes to "A,b".
	/// </summary>
	private static (string Normalized, string[] Tags, bool Whole) ParseRule(string? expression, string error)
	{
		if (string.IsNullOrWhiteSpace(expression) || expression.Length > MaximumRuleLength || expression.Any(char.IsControl)
			|| (expression.Contains(';') && expression.Contains(','))) throw new RegressionSuiteException(error);
		var whole = expression.Contains(';');
		var separator = whole ? ';' : ',';
		var tags = expression.Split(separator, StringSplitOptions.TrimEntries);
		if (tags.Length > MaximumTags || tags.Any(tag => { var size = tag.Length; return size is > MaximumTagLength or 0 || tag.Any(char.IsWhiteSpace); })
			|| tags.Distinct(StringComparer.OrdinalIgnoreCase).Count() != tags.Length) throw new RegressionSuiteException(error);
		Array.Sort(tags, StringComparer.OrdinalIgnoreCase);
		return (string.Join(separator, tags), tags, whole);
	}

	private static RegressionSuiteRevision[] ReadRevisions(TestPlan plan)
	{
		var items = Decode<RegressionSuiteRevision[]>(RegressionSuiteSettings.Read(plan)) ?? [];
		ValidateRevisions(items);
		return items;
	}
	private static void ValidateRevisions(RegressionSuiteRevision[] revisions)
	{
		// Stored revisions must be non-null and numbered 1, 2, 3 and so on in order, with no more
		// than MaximumRevisions of them.
		if (revisions.Length > MaximumRevisions || revisions.Where((item, index) => item is null || item.Revision != index + 1).Any()) throw new RegressionSuiteException("InvalidStoredRule");
		foreach (var item in revisions)
		{
			ParseRule(item.Tag, "InvalidStoredRule");
		}
	}
	private static PersistentDynamicSettings ReceiptSettings(Project project, TestRun run) => new(project, run);

	private static T? Decode<T>(string? raw) where T : class
	{
		// Missing text decodes to null, but a JSON null or malformed JSON fails as
		// InvalidStoredRule.
		try { return raw is null ? null : JsonSerializer.Deserialize<T>(raw) ?? throw new RegressionSuiteException("InvalidStoredRule"); }
		catch (JsonException ex) { throw new RegressionSuiteException("InvalidStoredRule", ex); }
	}
}
