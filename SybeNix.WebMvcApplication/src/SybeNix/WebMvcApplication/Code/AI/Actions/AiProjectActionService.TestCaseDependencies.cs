/*
 * Turns AI-proposed review actions and test-case dependency changes into previews and commits. The
 * review helpers check and read arguments, resolve them through ReviewWorkflowActionService,
 * rebuild canonical arguments, fingerprint the review state and map workflow codes to action
 * errors. Dependency changes run in two phases. A Prepare method validates through
 * TestCaseDependencyMutationService, stores a draft with canonical arguments and a source/target
 * fingerprint in _previewStore, and returns a handle. The matching Commit method later validates
 * again from the draft's arguments, compares a fresh fingerprint with the stored one, and only
 * then mutates; every failure surfaces as an AiActionException.
 */
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using Ralvenor.VoyagerLibrary.Core.Tools;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Microsoft.Extensions.Caching.Memory;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Reviews;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Requirements;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService {
	/// <summary>
	/// For "project.review.start" the arguments must be exactly itemKind, itemId and
	/// reviewUserGroupId; any other capability id is handled as a perform request needing
	/// targetState and comment. Validation is done by ReviewWorkflowActionService, and failures
	/// pass committing false, so a missing target is reported as ObjectNotFound rather than a
	/// version conflict.
	/// </summary>
	private static ReviewActionPreparation ReadReviewPreparation(string capabilityId, Project project, User user, JObject arguments) {
		if (capabilityId == "project.review.start") {
			RequireExactProperties(arguments, ["itemKind", "itemId", "reviewUserGroupId"]);
			var kind = ReadReviewKind(arguments);
			var itemId = ReadPositiveId(arguments, "itemId");
			var groupId = ReadPositiveId(arguments, "reviewUserGroupId");
			var code = ReviewWorkflowActionService.ValidateStart(project, user, kind, itemId, groupId, out var target, out var resolvedGroup);
			// ThrowForReviewCode always throws, so past this line the code is Ok and target is
			// non-null, which is what the null-forgiving Value access below relies on.
			if (code != ReviewWorkflowCode.Ok || target is null) ThrowForReviewCode(code, false);
			// A started review always carries the Reviewing state and an empty comment; the group
			// is the one ValidateStart resolved.
			return new ReviewActionPreparation(target!.Value, resolvedGroup, ReviewItemState.Reviewing, string.Empty);
		}

		RequireExactProperties(arguments, ["itemKind", "itemId", "targetState", "comment"]);
		var outcomeKind = ReadReviewKind(arguments);
		var outcomeId = ReadPositiveId(arguments, "itemId");
		// The numbers are the length limits given to ReadBoundedString: 50 for the state name and
		// 10000 for the comment. ValidatePerform then turns the text into a state and a normalized
		// comment.
		var targetState = ReadBoundedString(arguments, "targetState", 50);
		var comment = ReadBoundedString(arguments, "comment", 10000);
		var outcomeCode = ReviewWorkflowActionService.ValidatePerform(project, user, outcomeKind, outcomeId,
			targetState, comment, out var outcomeTarget, out var state, out var normalizedComment);
		if (outcomeCode != ReviewWorkflowCode.Ok || outcomeTarget is null) ThrowForReviewCode(outcomeCode, false);
		// A perform keeps the group already assigned to the reviewable; the arguments carry no
		// group for this path.
		return new ReviewActionPreparation(outcomeTarget!.Value, outcomeTarget.Value.Reviewable.ReviewUserGroupID, state, normalizedComment);
	}

	/// <summary>
	/// Checks the token type first, so a missing or non-string itemKind fails before
	/// Value&lt;string&gt; is called. Only the two exact literals pass; other spellings or casing
	/// give InvalidArguments.
	/// </summary>
	private static string ReadReviewKind(JObject arguments) {
		if (arguments["itemKind"]?.Type != JTokenType.String) throw new AiActionException(AiActionErrorCode.InvalidArguments);
		var value = arguments["itemKind"]!.Value<string>();
		if (value is not "requirement-chapter" and not "test-case")
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		return value!;
	}

	/// <summary>
	/// Rebuilds the arguments from the resolved preparation rather than echoing the input. Both
	/// shapes include the reviewable's revision fingerprint under expectedRevisionFingerprint.
	/// Perform adds the target state's declared name and the normalized comment; start adds the
	/// group id.
	/// </summary>
	private static JObject ReviewArguments(ReviewActionPreparation preparation, bool perform)
		=> perform
			? new JObject {
				["expectedRevisionFingerprint"] = ReviewRevisionGuard.Fingerprint(preparation.Target.Reviewable),
				["itemKind"] = preparation.Target.Kind,
				["itemId"] = preparation.Target.Reviewable.ReviewItemID,
				["targetState"] = preparation.TargetState.DeclaredName(),
				["comment"] = preparation.Comment
			}
			: new JObject {
				["expectedRevisionFingerprint"] = ReviewRevisionGuard.Fingerprint(preparation.Target.Reviewable),
				["itemKind"] = preparation.Target.Kind,
				["itemId"] = preparation.Target.Reviewable.ReviewItemID,
				["reviewUserGroupId"] = preparation.ReviewUserGroupId
			};

	/// <summary>
	/// Builds one hash over the item, the workflow's revision fingerprint, the acting user, the
	/// workflow's state, starter, reviewer and group, its latest comment, the project's review
	/// settings and the requirements flag, plus nested hashes of the review items and user groups.
	/// A change to any of these gives a different value.
	/// </summary>
	private static string ReviewFingerprint(Project project, User user, ReviewWorkflowResolvedTarget target) {
		var workflow = target.Reviewable;
		// Items are ordered by ID so the same set always hashes the same regardless of enumeration
		// order; comments are hashed before being combined, and null comments count as empty.
		var items = project.ReviewManager.GetReviewItems(workflow)
			.OrderBy(item => item.ID)
			.Select(item => HashFingerprint(ObjectFingerprint(item), item.PreviousReviewState.ToString(),
				item.ReviewState.ToString(), item.ReviewUserID.ToString(CultureInfo.InvariantCulture),
				HashFingerprint(item.ReviewComment ?? string.Empty)))
			.ToArray();
		// Every user group in the project is included, not only the assigned one, with member IDs
		// sorted and written in invariant culture. A membership or role change in any group
		// therefore alters the fingerprint.
		var groupMembers = project.UserManager.GetAllUserGroups().OrderBy(group => group.ID).Select(group =>
			HashFingerprint(ObjectFingerprint(group), group.IsActive.ToString(), group.Role.ToString(),
				HashFingerprint(group.Users.OrderBy(member => member.ID).Select(member => member.ID.ToString(CultureInfo.InvariantCulture)).ToArray())))
			.ToArray();
		return HashFingerprint(ObjectFingerprint(target.Item), ReviewRevisionGuard.Fingerprint(workflow) ?? string.Empty, ObjectFingerprint(user),
			workflow.ReviewState.ToString(), workflow.ReviewStarterUserID.ToString(CultureInfo.InvariantCulture),
			workflow.ReviewUserID.ToString(CultureInfo.InvariantCulture), workflow.ReviewUserGroupID.ToString(CultureInfo.InvariantCulture),
			HashFingerprint(workflow.ReviewMostRecentComment ?? string.Empty), project.Settings.ReviewSettings.EnableReview.ToString(),
			project.Settings.ReviewSettings.ReviewCommentMinCharacters.ToString(CultureInfo.InvariantCulture),
			project.Settings.ReviewSettings.DefaultReviewUserGroup ?? string.Empty, project.Settings.RequirementsEnabled.ToString(),
			HashFingerprint(items), HashFingerprint(groupMembers));
	}

	/// <summary>
	/// Always throws. Denied maps to PermissionDenied in both phases. TargetNotFound maps to
	/// ObjectNotFound only before commit; while committing, it and every other non-denied code
	/// become ObjectVersionConflict. Otherwise the result is InvalidArguments, which also covers Ok
	/// with a null target before commit.
	/// </summary>
	private static void ThrowForReviewCode(ReviewWorkflowCode code, bool committing)
		=> throw new AiActionException(code switch {
			ReviewWorkflowCode.TargetNotFound when !committing => AiActionErrorCode.ObjectNotFound,
			ReviewWorkflowCode.Denied => AiActionErrorCode.PermissionDenied,
			_ when committing => AiActionErrorCode.ObjectVersionConflict,
			_ => AiActionErrorCode.InvalidArguments
		});

	/// <summary>
	/// Uses EnsureProperties rather than the exact-property check used for reviews. When the
	/// dependency already exists (IsChanged false), the preview is still stored but reports zero
	/// affected objects, unchanged true, and the target title both before and after.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseDependencyCreate(Project project, User user,
		AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
		EnsureProperties(arguments, ["testCaseId", "targetTestCaseId"]);
		var testId = ReadPositiveId(arguments, "testCaseId");
		var targetId = ReadPositiveId(arguments, "targetTestCaseId");
		var result = TestCaseDependencyMutationService.ValidateCreate(project, user, testId, targetId);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		var title = result.Source.TitleIntelligent ?? string.Empty;
		var target = result.Target.TitleIntelligent ?? string.Empty;
		// The stored arguments are rebuilt from the parsed ids, so the commit reads only these two
		// integers. The fingerprint taken here is later compared by
		// CommitTestCaseDependencyCreate.
		return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-case.dependency.create",
			idempotencyKey, new JObject { ["testCaseId"] = testId, ["targetTestCaseId"] = targetId },
			TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target),
			new JObject {
				["summary"] = AiActionLocalization.PreviewCreateTestCaseDependency(title, target, result.IsChanged),
				["operation"] = "link-dependency", ["entityType"] = "test-case-dependency", ["itemId"] = testId,
				["targetTestCaseId"] = targetId, ["title"] = title,
				["changes"] = new JArray(new JObject {
					["field"] = "dependency", ["before"] = result.IsChanged ? AiActionLocalization.DependencyAbsent : target, ["after"] = target
				}),
				["affectedObjectCount"] = result.IsChanged ? 1 : 0,
				["riskClass"] = AiActionRiskClass.ExternalWriteOrLongRunning.ToString(),
				["requiresExplicitCommit"] = true, ["unchanged"] = !result.IsChanged
			}, PreviewLifetime));
	}

	/// <summary>
	/// Unlike create, a delete preview always counts one affected object, is never marked
	/// unchanged, and is classed DestructiveDelete. itemId is the dependency id, and title is the
	/// target's title.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseDependencyDelete(Project project, User user,
		AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
		var (testId, dependencyId) = ReadDependencyIdentity(arguments);
		var result = TestCaseDependencyMutationService.ValidateDelete(project, user, testId, dependencyId);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		var title = result.Source.TitleIntelligent ?? string.Empty;
		var target = result.Target.TitleIntelligent ?? string.Empty;
		return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-case.dependency.delete",
			idempotencyKey, new JObject { ["testCaseId"] = testId, ["dependencyId"] = dependencyId },
			TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target),
			new JObject {
				["summary"] = AiActionLocalization.PreviewDeleteTestCaseDependency(title, target),
				["operation"] = "unlink-dependency", ["entityType"] = "test-case-dependency", ["itemId"] = dependencyId,
				["testCaseId"] = testId, ["targetTestCaseId"] = result.Target.ID, ["title"] = target,
				["changes"] = new JArray(new JObject {
					["field"] = "dependency", ["before"] = target, ["after"] = AiActionLocalization.DependencyRemoved
				}),
				["affectedObjectCount"] = 1, ["riskClass"] = AiActionRiskClass.DestructiveDelete.ToString(),
				["requiresExplicitCommit"] = true, ["unchanged"] = false
			}, PreviewLifetime));
	}

	/// <summary>
	/// The direction is limited to 16 characters and lowercased before validation, and the
	/// lowercased form is what gets stored, so the commit validates and reorders with the same
	/// value.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseDependencyReorder(Project project, User user,
		AiActionActorBinding actor, string idempotencyKey, JObject arguments) {
		EnsureProperties(arguments, ["testCaseId", "dependencyId", "direction"]);
		var testId = ReadPositiveId(arguments, "testCaseId");
		var dependencyId = ReadPositiveId(arguments, "dependencyId");
		var direction = ReadRequiredString(arguments, "direction", 16).ToLowerInvariant();
		var result = TestCaseDependencyMutationService.ValidateReorder(project, user, testId, dependencyId, direction);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		var sourceTitle = result.Source.TitleIntelligent ?? string.Empty;
		var target = result.Target.TitleIntelligent ?? string.Empty;
		return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-case.dependency.reorder",
			idempotencyKey, new JObject { ["testCaseId"] = testId, ["dependencyId"] = dependencyId, ["direction"] = direction },
			TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target),
			new JObject {
				["summary"] = AiActionLocalization.PreviewReorderTestCaseDependency(target, result.BeforeIndex + 1, result.AfterIndex + 1),
				["operation"] = "reorder-dependency", ["entityType"] = "test-case-dependency", ["itemId"] = dependencyId,
				["testCaseId"] = testId, ["targetTestCaseId"] = result.Target.ID, ["title"] = target,
				["changes"] = new JArray(new JObject {
					["field"] = "orderPosition", ["before"] = result.BeforeIndex + 1, ["after"] = result.AfterIndex + 1
				}),
				["affectedObjectCount"] = result.IsChanged ? 1 : 0,
				["riskClass"] = AiActionRiskClass.ExternalWriteOrLongRunning.ToString(),
				["requiresExplicitCommit"] = true, ["unchanged"] = !result.IsChanged, ["sourceTitle"] = sourceTitle
			}, PreviewLifetime));
	}

	/// <summary>
	/// Reads the ids from the draft and validates again before anything changes.
	/// EnsureStructureUnchanged compares the current fingerprint with the one captured at preview,
	/// so edits made since then stop the commit. Create can still fail afterwards, and that is
	/// mapped the same way.
	/// </summary>
	private static JObject CommitTestCaseDependencyCreate(Project project, User user, AiActionPreviewDraft draft) {
		var coverageTestId = draft.Arguments["testCaseId"]!.Value<int>();
		var targetTestId = draft.Arguments["targetTestCaseId"]!.Value<int>();
		var before = TestCaseDependencyMutationService.ValidateCreate(project, user, coverageTestId, targetTestId);
		if (!before.IsSuccess) ThrowForTestCaseDependencyCode(before.Code);
		EnsureStructureUnchanged(TestCaseDependencyMutationService.Fingerprint(project, before.Source, before.Target), draft.TargetFingerprint);
		var result = TestCaseDependencyMutationService.Create(project, user, coverageTestId, targetTestId);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		// Dependency is dereferenced with the null-forgiving operator, so a successful Create is
		// expected to return the new dependency.
		return DependencyCommitResult(project, result, result.Dependency!.ID,
			AiActionLocalization.CreatedTestCaseDependency(result.Source.TitleIntelligent ?? string.Empty,
				result.Target.TitleIntelligent ?? string.Empty));
	}

	/// <summary>
	/// Follows the same validate, fingerprint-compare, mutate order as create. The reported itemId
	/// is the dependencyId from the draft.
	/// </summary>
	private static JObject CommitTestCaseDependencyDelete(Project project, User user, AiActionPreviewDraft draft) {
		var coverageTestId = draft.Arguments["testCaseId"]!.Value<int>();
		var dependencyId = draft.Arguments["dependencyId"]!.Value<int>();
		var before = TestCaseDependencyMutationService.ValidateDelete(project, user, coverageTestId, dependencyId);
		if (!before.IsSuccess) ThrowForTestCaseDependencyCode(before.Code);
		EnsureStructureUnchanged(TestCaseDependencyMutationService.Fingerprint(project, before.Source, before.Target), draft.TargetFingerprint);
		var result = TestCaseDependencyMutationService.Delete(project, user, coverageTestId, dependencyId);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		return DependencyCommitResult(project, result, dependencyId,
			AiActionLocalization.DeletedTestCaseDependency(result.Source.TitleIntelligent ?? string.Empty,
				result.Target.TitleIntelligent ?? string.Empty));
	}

	/// <summary>
	/// Builds its result inline rather than through DependencyCommitResult, so the message can give
	/// the new one-based position (AfterIndex + 1). The url uses the draft's test case id.
	/// </summary>
	private static JObject CommitTestCaseDependencyReorder(Project project, User user, AiActionPreviewDraft draft) {
		var coverageTestId = draft.Arguments["testCaseId"]!.Value<int>();
		var dependencyId = draft.Arguments["dependencyId"]!.Value<int>();
		var direction = draft.Arguments["direction"]!.Value<string>();
		var before = TestCaseDependencyMutationService.ValidateReorder(project, user, coverageTestId, dependencyId, direction!);
		if (!before.IsSuccess) ThrowForTestCaseDependencyCode(before.Code);
		EnsureStructureUnchanged(TestCaseDependencyMutationService.Fingerprint(project, before.Source, before.Target), draft.TargetFingerprint);
		var result = TestCaseDependencyMutationService.Reorder(project, user, coverageTestId, dependencyId, direction!);
		if (!result.IsSuccess) ThrowForTestCaseDependencyCode(result.Code);
		return new JObject {
			["message"] = AiActionLocalization.ReorderedTestCaseDependency(result.Target.TitleIntelligent ?? string.Empty,
				result.AfterIndex + 1),
			["entityType"] = "test-case-dependency", ["itemId"] = dependencyId, ["testCaseId"] = coverageTestId,
			["targetTestCaseId"] = result.Target.ID, ["title"] = result.Target.TitleIntelligent ?? string.Empty,
			["url"] = $"/project/test-library/case/{coverageTestId}", ["changedCount"] = result.IsChanged ? 1 : 0,
			["unchanged"] = !result.IsChanged, ["objectVersion"] = TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target)
		};
	}

	/// <summary>
	/// Shared result shape for create and delete. objectVersion is computed from the result's
	/// source and target after the mutation, so it describes the new state.
	/// </summary>
	private static JObject DependencyCommitResult(Project project, TestCaseDependencyResult result, int dependencyId, string message) => new() {
		["message"] = message, ["entityType"] = "test-case-dependency", ["itemId"] = dependencyId,
		["testCaseId"] = result.Source.ID, ["targetTestCaseId"] = result.Target.ID,
		["title"] = result.Target.TitleIntelligent ?? string.Empty,
		["url"] = $"/project/test-library/case/{result.Source.ID}", ["changedCount"] = result.IsChanged ? 1 : 0,
		["unchanged"] = !result.IsChanged,
		["objectVersion"] = TestCaseDependencyMutationService.Fingerprint(project, result.Source, result.Target)
	};

	/// <summary>
	/// Both fields must be present, and each must pass ReadPositiveId; the tuple is returned in
	/// test case, dependency order.
	/// </summary>
	private static (int TestCaseId, int DependencyId) ReadDependencyIdentity(JObject arguments) {
		EnsureProperties(arguments, ["testCaseId", "dependencyId"]);
		return (ReadPositiveId(arguments, "testCaseId"), ReadPositiveId(arguments, "dependencyId"));
	}

	/// <summary>
	/// Always throws. Denied maps to PermissionDenied; the four not-found codes map to
	/// ObjectNotFound; FeatureDisabled maps to UnsupportedProjectSurface; every other code becomes
	/// InvalidArguments.
	/// </summary>
	private static void ThrowForTestCaseDependencyCode(TestCaseDependencyCode code)
		=> throw new AiActionException(code switch {
			TestCaseDependencyCode.Denied => AiActionErrorCode.PermissionDenied,
			TestCaseDependencyCode.SourceNotFound or TestCaseDependencyCode.TargetNotFound
				or TestCaseDependencyCode.DependencyNotFound or TestCaseDependencyCode.TestUnitNotFound => AiActionErrorCode.ObjectNotFound,
			TestCaseDependencyCode.FeatureDisabled => AiActionErrorCode.UnsupportedProjectSurface,
			_ => AiActionErrorCode.InvalidArguments
		});
}
