/*
 * Decides whether a user may attach bug tracker issues to a test case, requirement chapter,
 * planned test case or test result, then lists, adds and removes the issue links stored for that
 * owner. Every public call first resolves the owner again, with view and edit checks, through
 * ResolveOwner. Link and Unlink first build a plan without writing anything. They then rebuild
 * that plan inside WithOwnerLock before LinkCore stores the link or the link is deleted.
 * TryCreateProviderContext decides whether the external tracker is configured for the owner;
 * context building, target search and linking all reuse it. Linking stores a local item, chains it
 * to the owner and posts a note to the external tracker, and it deletes the local item if a later
 * step throws.
 */
using BugTrackerApi.Common;
using BugTrackerApi.Common.Objects;
using BugTrackerApi.Common.Params;
using System.Security.Cryptography;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.ActionControllers;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Modules;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.BugTracker;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Owns authorization-sensitive defect-link mutations. The service is deliberately independent of ASP.NET/MVC types.
/// </summary>
public sealed class DefectLinkService
{
	/// <summary>
	/// These helpers are static, so every service instance shares them; the resolvers use them only
	/// for permission checks and for looking up a result's run and variant.
	/// </summary>
	private static readonly TestLibraryBasicsService TestCaseBasics = new();
	private static readonly PlannedTestContentStructureService PlannedContent = new();
	private static readonly TestResultItemService Results = new();

	/// <summary>
	/// Limits trimmed issue references, which NormalizeIssueReference rejects when longer, and
	/// search queries, which NormalizeQuery cuts to this length instead.
	/// </summary>
	public const int MaximumIssueReferenceLength = 200;
	/// <summary>
	/// Upper bound for the clamp in FindTargets; a request for 500 targets yields at most 200.
	/// </summary>
	public const int MaximumTargetCount = 200;

	/// <summary>
	/// Returns null for an inactive user, a non-positive id, an unknown kind after normalization, a
	/// missing object or missing view or edit rights, so callers only need a single null check.
	/// </summary>
	public DefectLinkOwner? ResolveOwner(Project project, User user, string parentKind, int parentId)
	{
		if (!user.IsActive || parentId <= 0) return null;

		return DefectLinkOwnerKinds.Normalize(parentKind) switch
		{
			DefectLinkOwnerKinds.TestCase => ResolveTestCase(project, user, parentId),
			DefectLinkOwnerKinds.RequirementChapter => ResolveRequirement(project, user, parentId),
			DefectLinkOwnerKinds.PlannedTestCase => ResolvePlannedTestCase(project, user, parentId),
			DefectLinkOwnerKinds.TestResult => ResolveTestResult(project, user, parentId),
			_ => null
		};
	}
	/// <summary>
	/// Returns null when the owner does not resolve; canCreateIssue reflects only whether a
	/// provider context could be built, not whether any links exist.
	/// </summary>
	public DefectLinkContext? CreateContext(Project project, User user, string parentKind, int parentId)
	{
		var owner = ResolveOwner(project, user, parentKind, parentId);
		if (owner is null) return null;

		var module = CreateModule(project, user);
		// Only the code matters here; the context and project id are discarded.
		var canCreateIssue = TryCreateProviderContext(owner, module, out _, out _) == DefectLinkCode.Succeeded;
		// Links are ordered by their displayed id, ignoring case, then by ID, so two links showing
		// the same id still appear in a stable order.
		return new(owner.Kind, owner.Object.ID, owner.Title, owner.Path, canCreateIssue, GetLinks(module, owner)
			.OrderBy(static item => item.AlternativeIssueIDIntelligent, StringComparer.CurrentCultureIgnoreCase).ThenBy(static item => item.ID)
			.Select(item => ToContextItem(module, owner, item)).ToArray());
	}
	/// <summary>
	/// Unlink keeps owners that already have at least one link; every other operation keeps owners
	/// whose provider context can be created. maximumCount is clamped to 1..200: 0 becomes 1, and
	/// the default 51 stays 51.
	/// </summary>
	public IReadOnlyList<DefectLinkTarget> FindTargets(Project project, User user, DefectLinkOperation operation, string? query, int maximumCount = 51)
	{
		query = NormalizeQuery(query);
		var module = CreateModule(project, user);
		// OrderBy has to see every element before it can sort, so every candidate owner in the
		// project is resolved and checked before Take trims the list; cost grows with project
		// size.
		return EnumerateCandidateOwners(project)
			.Select(candidate => ResolveOwner(project, user, candidate.Kind, candidate.Id))
			.Where(owner => owner is not null && Matches(owner, query))
			.Select(owner => new { Owner = owner!, Links = GetLinks(module, owner!) })
			.Where(item => operation == DefectLinkOperation.Unlink ? item.Links.Count > 0 : TryCreateProviderContext(item.Owner, module, out _, out _) == DefectLinkCode.Succeeded)
			.OrderBy(item => item.Owner.Path, StringComparer.CurrentCultureIgnoreCase).ThenBy(item => item.Owner.Kind, StringComparer.Ordinal).ThenBy(item => item.Owner.Object.ID)
			.Take(Math.Clamp(maximumCount, 1, MaximumTargetCount))
			.Select(item => new DefectLinkTarget(item.Owner.Kind, item.Owner.Object.ID, item.Owner.Title, item.Owner.Path, item.Links.Count)).ToArray();
	}

	private static DefectLinkOwner? ResolveTestCase(Project project, User user, int id)
	{
		var item = project.TestCaseManager.GetTestCaseByID(id);
		// The user needs both view rights from the tree controller and update rights from
		// TestCaseBasics; either one alone is not enough.
		return !DBObjectBase.IsNullOrEmpty(item) && new TestCaseTreeController(project, user).CanViewTestCase(item) && TestCaseBasics.CanUpdate(project, user, item)
			? CreateOwner(DefectLinkOwnerKinds.TestCase, item) : null;
	}
	private static DefectLinkOwner? ResolveRequirement(Project project, User user, int id)
	{
		// When requirements are disabled, chapters never resolve, even if the id exists.
		if (!project.Settings.RequirementsEnabled) return null;
		var item = project.RequirementsManager.GetChapterByID(id, Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheUsage.Use);
		return !DBObjectBase.IsNullOrEmpty(item) && new ReqChapterTreeController(project, user).CanViewChapter(item) && new ReqChapterUserActionsController(project, user).CanEditReqChapter(item)
			? CreateOwner(DefectLinkOwnerKinds.RequirementChapter, item) : null;
	}
	private static DefectLinkOwner? ResolvePlannedTestCase(Project project, User user, int id)
	{
		var item = project.TestRunManager.GetPlannedTestCaseByID(id);
		return !DBObjectBase.IsNullOrEmpty(item) && PlannedContent.CanUpdate(project, user, item) ? CreateOwner(DefectLinkOwnerKinds.PlannedTestCase, item) : null;
	}
	private static DefectLinkOwner? ResolveTestResult(Project project, User user, int id)
	{
		var result = project.TestRunManager.GetPlannedTestCaseResultItemByID(id);
		// A result that is not tied to a planned variant cannot be an owner.
		if (DBObjectBase.IsNullOrEmpty(result) || result.PlannedTestCaseVariantID <= 0) return null;
		var resolved = Results.Resolve(project, user, result.PlannedTestCaseVariantID);
		// The variant's current result must be this very result. An older result id for the same
		// variant resolves to null. The run and variant are kept on the owner so WithOwnerLock can
		// lock them.
		return resolved?.Variant.ResultItem?.ID == result.ID ? CreateOwner(DefectLinkOwnerKinds.TestResult, result, resolved.Run, resolved.Variant) : null;
	}
	/// <summary>
	/// The title comes from ITitle, or from the readable type name when the item does not implement
	/// it; the path falls back to the title. The item must implement IBugTrackerAware, or the cast
	/// throws InvalidCastException.
	/// </summary>
	internal static DefectLinkOwner CreateOwner(string kind, DBObjectBase item, TestRun? run = null, PlannedTestCaseVariant? variant = null)
	{
		var title = item is Runtime.Code.BusinessLogic.ITitle value ? value.TitleIntelligent ?? string.Empty : item.UserReadableObjectType;
		var path = item is Runtime.Code.BusinessLogic.Path.IVisualPathProvider provider ? provider.FullVisualPath ?? title : title;
		return new(kind, item, (Runtime.Code.BusinessLogic.BugTracker.IBugTrackerAware)item, title, path, run, variant);
	}

	/// <summary>
	/// Returns an empty string when the owner does not resolve. Otherwise it returns a 64-character
	/// uppercase hex SHA-256 of the owner's kind, id, unique id, title and links. Any change to a
	/// link's id, issue or state, or to the owner's title, changes the token.
	/// </summary>
	public string Fingerprint(Project project, User user, string parentKind, int parentId, DefectLinkIssue? issue = null)
	{
		var owner = ResolveOwner(project, user, parentKind, parentId);
		if (owner is null) return string.Empty;
		// Each link becomes "ID:IssueID:AlternativeIssueID:State", for example "9:57::Open".
		// Ordinal sorting makes the hash independent of the order the store returns the links in.
		var links = GetLinks(CreateModule(project, user), owner)
			.Select(link => $"{link.ID}:{link.IssueID}:{link.AlternativeIssueID}:{link.State}")
			.OrderBy(value => value, StringComparer.Ordinal);
		var values = new List<string> { owner.Kind, owner.Object.ID.ToString(System.Globalization.CultureInfo.InvariantCulture),
			owner.Object.UniqueID.ToString("D"), owner.Title, string.Join('\u001E', links) };
		// Passing an issue also binds the token to that issue's id, alternative id and state.
		if (issue is not null)
		{
			values.Add(issue.IssueId.ToString(System.Globalization.CultureInfo.InvariantCulture));
			values.Add(issue.AlternativeIssueId);
			values.Add(issue.State);
		}
		// Unit separators join the fields and record separators join the links, which keeps
		// neighbouring values from running together.
		return Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(string.Join('\u001F', values))));
	}
	/// <summary>
	/// Links the issues one after the other and stops at the first that fails; links made before it
	/// stay. An empty list links nothing and counts as an invalid reference.
	/// </summary>
	public DefectLinkBatchResult LinkIssues(Project project, User user, string parentKind, int parentId, IReadOnlyList<int> issueIds)
	{
		if (issueIds.Count == 0) return new DefectLinkBatchResult { Code = DefectLinkCode.InvalidReference };
		foreach (var issueId in issueIds)
		{
			// Each id is turned into invariant text, for example 42 becomes "42", so it goes
			// through the same reference lookup as typed input.
			var result = Link(project, user, parentKind, parentId, issueId.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// An issue that is already linked comes back as Succeeded without a change, so
			// duplicates in the list do not stop the batch.
			if (result.Code != DefectLinkCode.Succeeded) return new DefectLinkBatchResult { Code = result.Code };
		}
		return new DefectLinkBatchResult { IsSuccess = true, Code = DefectLinkCode.Succeeded };
	}
	public DefectLinkResult Link(Project project, User user, string parentKind, int parentId, string? issueReference)
	{
		// The first plan is built without a lock so that invalid or unchanged requests return
		// without taking any lock.
		var plan = PrepareLink(project, user, parentKind, parentId, issueReference);
		if (!plan.IsSuccess || !plan.IsChanged) return Result(plan, changed: false);
		return WithOwnerLock(project, user, plan.Owner!, () =>
		{
			// Planning again under the lock catches a link that another request stored, or rights
			// that changed, in the meantime; without it the same issue could be stored twice. The
			// external tracker is queried once for each plan.
			var current = PrepareLink(project, user, parentKind, parentId, issueReference);
			return current.IsSuccess && current.IsChanged ? LinkCore(project, user, current) : Result(current, changed: false);
		});
	}
	public DefectLinkResult Unlink(Project project, User user, string parentKind, int parentId, int linkId)
	{
		// As with Link, the plan is checked first outside the lock and then again inside it before
		// the delete.
		var plan = PrepareUnlink(project, user, parentKind, parentId, linkId);
		if (!plan.IsSuccess) return Result(plan, false);
		return WithOwnerLock(project, user, plan.Owner!, () =>
		{
			var current = PrepareUnlink(project, user, parentKind, parentId, linkId);
			if (!current.IsSuccess) return Result(current, false);
			current.Link!.Delete();
			return Result(current, true);
		});
	}

	/// <summary>
	/// A new provider context is created here because a plan carries no provider.
	/// </summary>
	private static DefectLinkResult LinkCore(Project project, User user, DefectLinkPlan plan)
	{
		var owner = plan.Owner!;
		var issue = plan.Issue!;
		var module = CreateModule(project, user);
		var context = TryCreateProviderContext(owner, module, out var provider, out _);
		if (context != DefectLinkCode.Succeeded) return new(context, owner, null, issue, false);
		BugTrackerItem? link = null;
		try
		{
			// The order matters: Store gives the link an ID, the chain link needs the stored item,
			// and the external note comes last, so a tracker failure can still be undone by
			// deleting the local link.
			link = module.BugTrackerItemManager.CreateNewBugTrackerItem();
			link.IssueID = issue.IssueId;
			link.AlternativeIssueID = issue.AlternativeIssueId;
			link.OwnerObject = owner.BugTrackerAware;
			link.State = issue.State;
			link.Store();
			// The owner must also implement IChainElement, or this cast throws.
			new ChainingManager(project).LinkChainElementToOtherChainElement(link, (IChainElement)owner.BugTrackerAware);
			provider!.ProjectProvider.BugTrackerApi.AddNote(new()
			{
				ProjectID = provider.ProjectId,
				BugID = link.IssueID,
				Note = BugTrackerModuleBase.MakeNote(owner.BugTrackerAware, project.Context.Host.LinkToDBObjectGenerator),
				AdvancedSettings = provider.AdvancedSettings
			});
			return new(DefectLinkCode.Succeeded, owner, link, issue, true);
		}
		catch (Exception exception)
		{
			// CompensateLink always throws, either the original exception or an
			// AggregateException.
			CompensateLink(link, exception);
			throw;
		}
	}
	/// <summary>
	/// A link that was never stored (null, or ID not above zero) has nothing to remove, so the
	/// original exception is rethrown with its stack trace kept. If deleting the link also fails,
	/// both exceptions are wrapped together.
	/// </summary>
	private static void CompensateLink(BugTrackerItem? link, Exception primary)
	{
		if (link is null || link.ID <= 0) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw(); return; }
		try { link.Delete(); }
		catch (Exception cleanup) { throw new AggregateException("The defect link and its compensation both failed.", primary, new InvalidOperationException("Could not remove the local defect link after a failed external backlink.", cleanup)); }
		System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw();
	}
	internal static T WithOwnerLock<T>(Project project, User user, DefectLinkOwner owner, Func<T> action, bool keepVariantLock = true)
	{
		// Only owners that carry both a test run and a variant are locked; ResolveTestResult is
		// the one resolver that sets them. Every other owner runs the action without a lock.
		if (owner.TestRun is null || owner.Variant is null) return action();
		// The run is locked before the variant, and the using declarations release them in reverse
		// order. With keepVariantLock false, stateless locks are used instead.
		using var runLock = keepVariantLock ? project.LockManager.Lock(owner.TestRun) : project.LockManager.LockForStatelessOperation(owner.TestRun);
		using var variantLock = keepVariantLock ? project.LockManager.Lock(owner.Variant, false)
			: project.LockManager.LockForStatelessOperation(owner.Variant);
		// The variant lock's edit check runs before the action.
		variantLock.CheckCanEdit(true);
		// With keepVariantLock true, the variant lock is not released automatically when the using
		// scope disposes it.
		if (keepVariantLock) variantLock.SetDontAutoUnlockInDispose();
		variantLock.SetUserName(user.NameIntelli);
		return action();
	}

	private static DefectLinkResult Result(DefectLinkPlan plan, bool changed) => new(plan.Code, plan.Owner, plan.Link, plan.Issue, changed);

	/// <summary>
	/// The checks run in a fixed order: owner, then reference format, then provider, then the
	/// external lookup, then existing links, then the multiple-link rule. The external tracker is
	/// only queried once the provider is configured.
	/// </summary>
	public DefectLinkPlan PrepareLink(Project project, User user, string parentKind, int parentId, string? issueReference)
	{
		var owner = ResolveOwner(project, user, parentKind, parentId);
		if (owner is null) return Failed(DefectLinkCode.OwnerNotFound);
		// For example, "  #57 " becomes "#57".
		var reference = NormalizeIssueReference(issueReference);
		if (reference is null) return Failed(DefectLinkCode.InvalidReference, owner);

		var module = CreateModule(project, user);
		var context = TryCreateProviderContext(owner, module, out var provider, out _);
		if (context != DefectLinkCode.Succeeded) return Failed(context, owner);
		var issueResult = ResolveIssue(provider!, reference);
		if (issueResult.Code != DefectLinkCode.Succeeded) return Failed(issueResult.Code, owner);
		var issue = issueResult.Issue!;

		var existing = FindExisting(GetLinks(module, owner), issue);
		// A link that already exists is reported as success with IsChanged false, so Link writes
		// nothing.
		if (existing is not null) return new(DefectLinkCode.Succeeded, owner, existing, issue, false);

		// The single-link rule applies only to test cases; other owner kinds may hold any number
		// of links.
		if (owner.Kind == DefectLinkOwnerKinds.TestCase && !module.AllowMultipleBugsPerTestCase && GetLinks(module, owner).Count > 0)
			return Failed(DefectLinkCode.MultipleLinksDenied, owner);

		return new(DefectLinkCode.Succeeded, owner, null, issue, true);
	}
	/// <summary>
	/// Creates a new module on every call; the user is captured by the lambda.
	/// </summary>
	internal static BugTrackerModule CreateModule(Project project, User user) => new(project, () => user);
	/// <summary>
	/// The outcome of TryCreateProviderContext when a usable provider context was created.
	/// </summary>
	internal static class ProviderContextOutcome
	{
		public const DefectLinkCode Created = DefectLinkCode.Succeeded;
	}
	internal static DefectLinkCode TryCreateProviderContext(DefectLinkOwner owner, BugTrackerModule module, out DefectLinkProviderContext? context, out int projectId)
	{
		// The out values are reset first, so on every failure code callers see a null context and
		// project id 0.
		context = null; projectId = 0;
		if (!module.IsEnabled) return DefectLinkCode.ProviderDisabled;
		// && binds tighter than ||, so during scheduled maintenance a provider that is not usable
		// still passes. A non-project property grid provider, or an object the module cannot
		// configure, gives ProviderNotConfigured.
		if (!module.IsConfigurable(owner.Object) || module.GetPropertyGridProvider(module.Project) is not ProjectPropertyGridProvider project
			|| !project.IsUsable && !module.Project.Context.IsScheduledMaintenance) return DefectLinkCode.ProviderNotConfigured;

		var provider = owner.BugTrackerAware.CreatePropertyGridProvider(module);
		projectId = provider.LookupBugTrackerProjectID();
		// TFS owners need an AzureDevOpsProjectId. Every other tracker type needs a looked-up
		// numeric project id above zero.
		if (project.BugtrackerType != BugTrackerApi.Common.BugTrackerType.TFS ? projectId <= 0 : project.AzureDevOpsProjectId is null)
			return DefectLinkCode.ProviderProjectNotConfigured;
		// The advanced settings are copied into a case-insensitive dictionary; keys that differ
		// only by case make ToDictionary throw ArgumentException.
		context = new(module, project, provider, projectId, project.BugtrackerType != BugTrackerApi.Common.BugTrackerType.TFS
			? null : project.AzureDevOpsProjectId, provider.LookupBugTrackerAdvancedSettings()
			.ToDictionary(item => item.Key, item => item.Value, StringComparer.OrdinalIgnoreCase));
		return DefectLinkCode.Succeeded;
	}
	private static (DefectLinkCode Code, DefectLinkIssue? Issue) ResolveIssue(DefectLinkProviderContext provider, string reference)
	{
		var api = provider.ProjectProvider.BugTrackerApi;
		var result = api.GetIssuesForProject(new() { AdvancedSettings = provider.AdvancedSettings, ProjectID = provider.ProjectId, IssueIDs = [reference], IncludeAttachments = false });
		// The provider may return issues beyond the one asked for, so only exact matches count:
		// none gives IssueNotFound and more than one gives IssueAmbiguous.
		var exact = (result.Issues ?? []).Where(issue => IsExactIssue(issue, reference)).ToArray();
		if (exact.Length == 0) return (DefectLinkCode.IssueNotFound, null);
		if (exact.Length > 1) return (DefectLinkCode.IssueAmbiguous, null);
		var found = exact[0];
		// The tracker's IssueID must parse as a positive invariant integer, because links store a
		// numeric id.
		if (!int.TryParse(found.IssueID, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var issueId) || issueId <= 0)
			return (DefectLinkCode.IssueIdUnsupported, null);
		var alternativeId = found.AlternativeIssueID?.Trim() ?? string.Empty;
		// The display id is the trimmed alternative id, or the numeric id when that is blank. For
		// example, IssueID "57" with alternative "" displays "57", and with alternative "ABC-7" it
		// displays "ABC-7".
		return (DefectLinkCode.Succeeded, new(issueId, alternativeId, string.IsNullOrWhiteSpace(alternativeId) ? issueId.ToString(System.Globalization.CultureInfo.InvariantCulture) : alternativeId, found.State?.Trim() ?? string.Empty, found));
	}
	/// <summary>
	/// A reference matches on the numeric id or the alternative id, ignoring case. A "#57" form
	/// also matches issue 57, but only when that issue's alternative id is a qualified reference.
	/// </summary>
	private static bool IsExactIssue(DorbevanIssue issue, string reference) =>
		string.Equals(issue.IssueID?.Trim(), reference, StringComparison.OrdinalIgnoreCase)
		|| string.Equals(issue.AlternativeIssueID?.Trim(), reference, StringComparison.OrdinalIgnoreCase)
		|| reference.StartsWith('#') && IsQualifiedIssue(issue.AlternativeIssueID) && string.Equals(issue.IssueID, reference[1..], StringComparison.Ordinal);
	private static string? NormalizeIssueReference(string? value)
	{
		value = value?.Trim();
		// Returns null for null, blank text, text longer than 200 characters after trimming, or
		// text containing any control character.
		return !string.IsNullOrWhiteSpace(value) && value.Length <= MaximumIssueReferenceLength && !value.Any(char.IsControl) ? value : null;
	}
	/// <summary>
	/// Matches a stored issue by MatchesStoredIssue. For unqualified issues, it also matches on the
	/// stored display id compared with the new display id, ignoring case.
	/// </summary>
	private static BugTrackerItem? FindExisting(IEnumerable<BugTrackerItem> links, DefectLinkIssue issue) =>	links.FirstOrDefault(link => MatchesStoredIssue(link, issue.IssueId, issue.AlternativeIssueId) ||
		!IsQualifiedIssue(issue.AlternativeIssueId) && string.Equals(link.AlternativeIssueIDIntelligent, issue.DisplayId, StringComparison.OrdinalIgnoreCase));
	internal static bool MatchesStoredIssue(BugTrackerItem link, int issueId, string alternativeId)
	{
		// Qualified provider IDs may share the same numeric pair across repositories and instances.
		if (IsQualifiedIssue(alternativeId) || IsQualifiedIssue(link.AlternativeIssueID))
			return string.Equals(link.AlternativeIssueID, alternativeId, StringComparison.Ordinal);
		// For unqualified ids, the same numeric id is enough. So does an equal non-blank
		// alternative id, ignoring case. For example, stored IssueID 57 matches a new issue 57
		// whatever the alternative ids are.
		return link.IssueID == issueId || !string.IsNullOrWhiteSpace(alternativeId) && string.Equals(link.AlternativeIssueID, alternativeId, StringComparison.OrdinalIgnoreCase);
	}
	/// <summary>
	/// A reference counts as qualified when either the GitLab or the GitHub settings parser accepts
	/// it.
	/// </summary>
	private static bool IsQualifiedIssue(string? reference) =>
		GitLabSettings.TryParseQualifiedIssueReference(reference, out _, out _) || GitHubSettings.TryParseQualifiedIssueReference(reference, out _, out _);
	private static DefectLinkPlan Failed(DefectLinkCode code, DefectLinkOwner? owner = null) => new(code, owner, null, null, false);

	/// <summary>
	/// Yields only kinds and ids, lazily, in a fixed order: test cases, chapters (only when
	/// requirements are enabled), planned test cases, then results. Permission checks happen later,
	/// in ResolveOwner.
	/// </summary>
	private static IEnumerable<(string Kind, int Id)> EnumerateCandidateOwners(Project project)
	{
		foreach (var item in project.TestCaseManager.GetAllTestCasesDeepFlat(false))
			yield return (DefectLinkOwnerKinds.TestCase, item.ID);
		if (project.Settings.RequirementsEnabled)
			foreach (var item in project.RequirementsManager.GetAllReqChaptersDeepFlat())
				yield return (DefectLinkOwnerKinds.RequirementChapter, item.ID);
		foreach (var item in project.TestRunManager.GetAllPlannedTestCasesDeepFlat())
			yield return (DefectLinkOwnerKinds.PlannedTestCase, item.ID);
		foreach (var item in project.TestRunManager.GetAllPlannedTestCaseResultItemsDeepFlat())
			yield return (DefectLinkOwnerKinds.TestResult, item.ID);
	}
	/// <summary>
	/// Null becomes empty, which matches every owner; a query over 200 characters is cut to its
	/// first 200 instead of being rejected.
	/// </summary>
	private static string NormalizeQuery(string? value) { value = value?.Trim() ?? string.Empty; return value.Length <= MaximumIssueReferenceLength ? value : value[..MaximumIssueReferenceLength]; }
	private static bool Matches(DefectLinkOwner owner, string query) => string.IsNullOrWhiteSpace(query) ||
		owner.Title.Contains(query, StringComparison.CurrentCultureIgnoreCase) || owner.Path.Contains(query, StringComparison.CurrentCultureIgnoreCase) ||
		owner.Object.ID.ToString().Equals(query, StringComparison.Ordinal);
	public DefectLinkPlan PrepareUnlink(Project project, User user, string parentKind, int parentId, int linkId)
	{
		var owner = ResolveOwner(project, user, parentKind, parentId);
		if (owner is null) return Failed(DefectLinkCode.OwnerNotFound);
		if (linkId <= 0) return Failed(DefectLinkCode.LinkNotFound, owner);
		var module = CreateModule(project, user);
		var link = module.BugTrackerItemManager.GetBugTrackerItemByID(linkId);
		if (link is null) return Failed(DefectLinkCode.LinkNotFound, owner);
		// The link must belong to this exact owner by object id and type, so a link id taken from
		// another object is denied even when the user may edit this owner.
		if (link.ObjectID != owner.Object.ID || !string.Equals(link.ObjectType, owner.BugTrackerAware.Type, StringComparison.Ordinal))
			return Failed(DefectLinkCode.Denied, owner);
		// Unlinking cannot create an external resource. It therefore does not require provider secrets to be configured.
		return new(DefectLinkCode.Succeeded, owner, link,
			new(link.IssueID, link.AlternativeIssueID ?? string.Empty, link.AlternativeIssueIDIntelligent ?? link.IssueID.ToString(), link.State ?? string.Empty, new DorbevanIssue()), true);
	}
	/// <summary>
	/// Links are fetched fresh on each call, so PrepareLink's two calls can see different results.
	/// </summary>
	internal static BugTrackerItemCollection GetLinks(BugTrackerModule module, DefectLinkOwner owner) => module.BugTrackerItemManager.GetBugTrackerItemsForObject(owner.BugTrackerAware);
	/// <summary>
	/// Returns an empty URL when the module gives none, and shows the numeric id when the stored
	/// alternative display id is null.
	/// </summary>
	private static DefectLinkContextItem ToContextItem(BugTrackerModule module, DefectLinkOwner owner, BugTrackerItem item) =>
		new(item.ID, item.IssueID, item.AlternativeIssueIDIntelligent ?? item.IssueID.ToString(), item.State ?? string.Empty,
			module.GetBugTicketUrl(item.IssueID, item.AlternativeIssueID, owner.BugTrackerAware) ?? string.Empty);
}
