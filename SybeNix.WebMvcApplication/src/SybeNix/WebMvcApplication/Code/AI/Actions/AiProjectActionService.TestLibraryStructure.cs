/*
 * Prepares and commits AI-requested test library changes: creating test units and test cases, and
 * moving or copying an existing one under a parent test unit. Each Prepare method reads the raw
 * arguments strictly, resolves the source and parent inside the project and checks permission. It
 * then stores a draft through _previewStore, holding a JSON preview, normalized arguments and a
 * fingerprint of the objects involved. The matching Commit method re-resolves everything from the
 * draft's stored arguments and recomputes the fingerprint, failing with Conflict on any
 * difference. Only after that check does it call the structure or create service and build the
 * JSON result, so a commit never acts on state that changed since its preview.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI;
namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Prepares and commits project creation/movement actions. Model output is data only; every
/// target is resolved from the validated project and user context before an action handle is
/// exposed.
/// </summary>
public sealed partial class AiProjectActionService
{
	/// <summary>
	/// Shared by test unit move and copy; a null parentTestUnitId resolves to no parent, so the
	/// unit goes to the root of the test library.
	/// </summary>
	private AiActionPreviewHandle PrepareTestUnitParentChange(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments,
		bool isCopy = false,
		bool allowDuplicate = false)
	{
		// Only a copy may leave a duplicate under the parent, so allowing one asks for a copy.
		isCopy |= allowDuplicate;
		EnsureProperties(arguments, "itemId", "parentTestUnitId");
		var source = ResolveTestUnit(project, ReadItemId(arguments));
		int? parentId = ReadParentTestUnitId(arguments, required: false);
		var target = ResolveParent(project, parentId);
		// A move onto the parent the unit already has is rejected as Validation, while a copy
		// skips this check and may target the current parent.
		if (!isCopy && TestLibraryStructureService.HaveSameIdentity(source.Parent, target))
		{
			throw new AiActionException(AiActionErrorCode.Validation);
		}

		// Permission is checked by the operation actually requested, so being allowed to copy does
		// not grant a move.
		bool allowed = isCopy
				   ? StructureService.CanCopy(project, user, source, target)
				   : StructureService.CanMove(project, user, source, target);
		if (!allowed) throw new AiActionException(AiActionErrorCode.Forbidden);

		string sourceTitle = DisplayTitle(source);
		string targetTitle = ParentDisplayTitle(target);
		// The current parent title is shown as the "before" value only for a move; a copy shows
		// the localized new-copy text instead.
		string beforeParent = ParentDisplayTitle(source.Parent);
		var preview = new JObject
		{
			["summary"] = isCopy
				? AiActionLocalization.PreviewCopyTestUnit(sourceTitle, targetTitle)
				: AiActionLocalization.PreviewMoveTestUnit(sourceTitle, targetTitle),
			["operation"] = isCopy ? "copy" : "move",
			["entityType"] = "test-unit",
			["itemId"] = source.ID,
			["sourceTitle"] = sourceTitle,
			["parentTestUnitId"] = parentId,
			["changes"] = new JArray
			{
				new JObject
				{
					["field"] = "parent",
					["before"] = isCopy
								 ? AiActionLocalization.NewCopy
								 : beforeParent,
					["after"] = targetTitle
				}
			},
			["affectedObjectCount"] = TestLibraryStructureService.CountLogicalObjects(source),
			["riskClass"] = AiActionRiskClass.Destructive.ToString(),
			["requiresExplicitCommit"] = true
		};
		// The draft keeps arguments rebuilt from the resolved source ID and parent ID, not the
		// model's raw JSON. The fingerprint covers the source, its parent at preview time and the
		// target, which lets the commit detect any change in between.
		return _previewStore.Prepare(new AiActionPreviewDraft(
										 actor,
										 isCopy ? "project.test-unit.copy" : "project.test-unit.move",
										 idempotencyKey,
										 CreateStructureArguments(source.ID, parentId),
										 StructureFingerprint(project, source, source.Parent, target),
										 preview,
										 PreviewLifetime));
	}

	/// <summary>
	/// Thin wrapper that fixes isCopy to true and leaves allowDuplicate false.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseCopy(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments)
	{
		return PrepareTestCaseParentChange(
			project,
			user,
			actor,
			idempotencyKey,
			arguments,
			isCopy: true);
	}

	/// <summary>
	/// Thin wrapper that fixes isCopy to false; with allowDuplicate false a move stays a move.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseMove(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments)
	{
		return PrepareTestCaseParentChange(
			project,
			user,
			actor,
			idempotencyKey,
			arguments,
			isCopy: false);
	}

	/// <summary>
	/// Same flow as the test unit version, except the parent is required because a test case always
	/// lives under a test unit.
	/// </summary>
	private AiActionPreviewHandle PrepareTestCaseParentChange(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments,
		bool isCopy = false,
		bool allowDuplicate = false)
	{
		// Only a copy may leave a duplicate under the parent, so allowing one asks for a copy.
		isCopy |= allowDuplicate;
		EnsureProperties(arguments, "itemId", "parentTestUnitId");
		var source = ResolveTestCase(project, ReadItemId(arguments));
		// With required set to true, a missing or null ID has already thrown Validation, so Value
		// is present here and ResolveParent either returns a unit or throws NotFound.
		int targetId = ReadParentTestUnitId(arguments, required: true)!.Value;
		var target = ResolveParent(project, targetId);
		// The test case's current parent is its TestUnit, which is compared with the target to
		// reject a move that would change nothing.
		if (!isCopy && TestLibraryStructureService.HaveSameIdentity(source.TestUnit, target))
		{
			throw new AiActionException(AiActionErrorCode.Validation);
		}

		bool allowed = isCopy
				   ? StructureService.CanCopy(project, user, source, target)
				   : StructureService.CanMove(project, user, source, target);
		if (!allowed) throw new AiActionException(AiActionErrorCode.Forbidden);

		string sourceTitle = DisplayTitle(source);
		string targetTitle = ParentDisplayTitle(target);
		var preview = new JObject
		{
			["summary"] = isCopy
				? AiActionLocalization.PreviewCopyTestCase(sourceTitle, targetTitle)
				: AiActionLocalization.PreviewMoveTestCase(sourceTitle, targetTitle),
			["operation"] = isCopy ? "copy" : "move",
			["entityType"] = "test-case",
			["itemId"] = source.ID,
			["sourceTitle"] = sourceTitle,
			["parentTestUnitId"] = targetId,
			["changes"] = new JArray
			{
				new JObject
				{
					["field"] = "parent",
					["before"] = isCopy
								 ? AiActionLocalization.NewCopy
								 : ParentDisplayTitle(source.TestUnit),
					["after"] = targetTitle
				}
			},
			["affectedObjectCount"] = TestLibraryStructureService.CountLogicalObjects(source),
			["riskClass"] = AiActionRiskClass.Destructive.ToString(),
			["requiresExplicitCommit"] = true
		};
		return _previewStore.Prepare(new AiActionPreviewDraft(
										 actor,
										 isCopy ? "project.test-case.copy" : "project.test-case.move",
										 idempotencyKey,
										 CreateStructureArguments(source.ID, targetId),
										 StructureFingerprint(project, source, source.TestUnit, target),
										 preview,
										 PreviewLifetime));
	}

	private static JObject CommitTestUnitCopy(
		Project project, User user, AiActionPreviewDraft draft)
	{
		return CommitTestUnitParentChange(project, user, draft, isCopy: true);
	}

	private static JObject CommitTestUnitMove(
		Project project, User user, AiActionPreviewDraft draft)
	{
		return CommitTestUnitParentChange(project, user, draft, isCopy: false);
	}

	private static JObject CommitTestUnitParentChange(
		Project project, User user, AiActionPreviewDraft draft, bool isCopy)
	{
		// Works only from the draft's stored arguments, which were validated and normalized during
		// preview.
		var source = ResolveTestUnit(project, draft.Arguments["itemId"]!.Value<int>());
		var parentToken = draft.Arguments["parentTestUnitId"];
		// Both an absent key and a JSON null give null here, which ResolveParent turns into the
		// root target.
		int? parentId = parentToken == null
							? (int?)null
							: parentToken.Value<int?>();
		var target = ResolveParent(project, parentId);
		// Recomputes the fingerprint from the current source parent and target; anything that
		// changed since the preview gives a different string and a Conflict.
		EnsureStructureUnchanged(
			StructureFingerprint(project, source, source.Parent, target),
			draft.TargetFingerprint);

		var result = isCopy
						 ? StructureService.CopyTestUnit(project, user, source, target)
						 : StructureService.MoveTestUnit(project, user, source, target);
		// Success and Unchanged are both accepted; any other code, or a missing item, is turned
		// into an exception by ThrowForStructureCode.
		if (result.Code is not TestLibraryStructureCode.Success
						and not TestLibraryStructureCode.Unchanged ||
			result.Item == null)
		{
			ThrowForStructureCode(result.Code);
		}

		var item = result.Item!;
		string title = DisplayPlainTitle(item);
		// The parent ID echoed in the result comes from the draft, and the unchanged flag tells
		// the caller when the service reported nothing to do.
		return CreateStructureResult(
			"test-unit",
			item,
			parentId,
			isCopy
				? AiActionLocalization.CopiedTestUnit(title)
				: AiActionLocalization.MovedTestUnit(title),
			$"/project/test-library/unit/{item.ID}",
			result.Code == TestLibraryStructureCode.Unchanged);
	}

	private static JObject CommitTestCaseCopy(
		Project project, User user, AiActionPreviewDraft draft)
	{
		return CommitTestCaseParentChange(project, user, draft, isCopy: true);
	}

	private static JObject CommitTestCaseMove(
		Project project, User user, AiActionPreviewDraft draft)
	{
		return CommitTestCaseParentChange(project, user, draft, isCopy: false);
	}

	private static JObject CommitTestCaseParentChange(
		Project project, User user, AiActionPreviewDraft draft, bool isCopy)
	{
		var source = ResolveTestCase(project, draft.Arguments["itemId"]!.Value<int>());
		// The test case draft always stores a numeric parent, so a non-nullable read is used here.
		int parentId = draft.Arguments["parentTestUnitId"]!.Value<int>();
		var target = ResolveParent(project, parentId);
		EnsureStructureUnchanged(
			StructureFingerprint(project, source, source.TestUnit, target),
			draft.TargetFingerprint);

		var result = isCopy
						 ? StructureService.CopyTestCase(project, user, source, target)
						 : StructureService.MoveTestCase(project, user, source, target);
		if (result.Code is not TestLibraryStructureCode.Success
						and not TestLibraryStructureCode.Unchanged || result.Item == null)
		{
			ThrowForStructureCode(result.Code);
		}

		var item = result.Item!;
		string title = DisplayPlainTitle(item);
		return CreateStructureResult(
			"test-case",
			item,
			parentId,
			isCopy
				? AiActionLocalization.CopiedTestCase(title)
				: AiActionLocalization.MovedTestCase(title),
			$"/project/test-library/case/{item.ID}",
			result.Code == TestLibraryStructureCode.Unchanged);
	}

	private static void EnsureStructureUnchanged(string current, string expected)
	{
		// Ordinal comparison, so the fingerprints must match character for character.
		if (!string.Equals(current, expected, StringComparison.Ordinal))
		{
			throw new AiActionException(AiActionErrorCode.Conflict);
		}
	}

	/// <summary>
	/// Builds the commit result shared by moves and copies; objectVersion is the item's fingerprint
	/// after the change.
	/// </summary>
	private static JObject CreateStructureResult(
		string entityType,
		DBObjectBase item,
		int? parentId,
		string message,
		string url,
		bool unchanged)
	{
		return new JObject
		{
			["message"] = message,
			["entityType"] = entityType,
			["itemId"] = item.ID,
			["title"] = DisplayPlainTitle(item),
			["parentTestUnitId"] = parentId == null
									   ? JValue.CreateNull()
									   : parentId.Value,
			["url"] = url,
			["unchanged"] = unchanged,
			["objectVersion"] = ObjectFingerprint(item)
		};
	}

	/// <summary>
	/// A null parent creates a root test unit; the draft fingerprint is then the fixed root marker
	/// instead of an object version.
	/// </summary>
	private AiActionPreviewHandle PrepareTestUnitCreate(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments)
	{
		EnsureProperties(arguments, "title", "parentTestUnitId");
		string title = ReadTitle(arguments);
		int? parentId = ReadParentTestUnitId(arguments, required: false);
		var parent = ResolveParent(project, parentId);
		if (!CreateService.CanCreateTestUnit(project, user, parent))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		// The draft stores the normalized title, so the commit creates exactly the title shown in
		// the preview.
		var normalized = CreateNormalizedArguments(title, parentId);
		var preview = new JObject
		{
			["summary"] = parent == null
							  ? AiActionLocalization.PreviewCreateRootTestUnit(title)
							  : AiActionLocalization.PreviewCreateChildTestUnit(title, ParentTitle(parent)),
			["operation"] = "create",
			["entityType"] = "test-unit",
			["title"] = title,
			["parentTestUnitId"] = parentId,
			["parentTitle"] = parent?.Title,
			["affectedObjectCount"] = 1,
			["riskClass"] = AiActionRiskClass.Mutating.ToString(),
			["requiresExplicitCommit"] = true
		};
		return _previewStore.Prepare(
			new AiActionPreviewDraft(
				actor,
				"project.test-unit.create",
				idempotencyKey,
				normalized,
				TargetFingerprint(parent),
				preview,
				PreviewLifetime));
	}

	private AiActionPreviewHandle PrepareTestCaseCreate(
		Project project,
		User user,
		AiActionActorBinding actor,
		string idempotencyKey,
		JObject arguments)
	{
		EnsureProperties(arguments, "title", "parentTestUnitId");
		string title = ReadTitle(arguments);
		// Test cases are children; a null parent is never represented in this action.
		int parentId = ReadParentTestUnitId(arguments, required: true)!.Value;
		var parent = ResolveParent(project, parentId);
		// Only non-regression test cases are checked and created by this action, with regression
		// set to false here and again at commit.
		bool canDesign = CreateService.CanCreateTestCase(
			project,
			user,
			parent,
			regression: false);
		if (!canDesign)
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		var normalized = CreateNormalizedArguments(title, parentId);
		var preview = new JObject
		{
			["summary"] = AiActionLocalization.PreviewCreateTestCase(title, ParentTitle(parent!)),
			["operation"] = "create",
			["entityType"] = "test-case",
			["title"] = title,
			["parentTestUnitId"] = parentId,
			["parentTitle"] = parent!.Title,
			["affectedObjectCount"] = 1,
			["riskClass"] = AiActionRiskClass.Mutating.ToString(),
			["requiresExplicitCommit"] = true
		};
		return _previewStore.Prepare(
			new AiActionPreviewDraft(
				actor,
				"project.test-case.create",
				idempotencyKey,
				normalized,
				TargetFingerprint(parent),
				preview,
				PreviewLifetime));
	}

	private static JObject CommitTestUnitCreate(
		Project project,
		User user,
		AiActionPreviewDraft draft)
	{
		// The title is taken from the draft as already normalized and is not read again from model
		// output.
		string title = draft.Arguments["title"]!.Value<string>()!;
		var parentToken = draft.Arguments["parentTestUnitId"];
		var parentId = parentToken == null
						   ? (int?)null
						   : parentToken.Value<int?>();
		var parent = ResolveParent(project, parentId);
		// For a root unit both sides are the root marker; for a child, any change to the parent's
		// modification time since the preview raises Conflict.
		EnsureTargetUnchanged(parent, draft.TargetFingerprint);
		var result = CreateService.CreateTestUnit(project, user, parent, title);
		// Any result other than Success, or a missing item, is reported as Forbidden.
		if (result.Code != TestLibraryCreateCode.Success || result.Item == null)
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		var output = new JObject
		{
			["message"] = AiActionLocalization.CreatedTestUnit(title),
			["entityType"] = "test-unit",
			["itemId"] = result.Item.ID,
			["title"] = result.Item.Title,
			["parentTestUnitId"] = parentId,
			["url"] = $"/project/test-library/unit/{result.Item.ID}",
			["objectVersion"] = ObjectFingerprint(result.Item)
		};
		return output;
	}

	private static JObject CommitTestCaseCreate(
		Project project,
		User user,
		AiActionPreviewDraft draft)
	{
		string title = draft.Arguments["title"]!.Value<string>()!;
		// The test case create draft always holds a numeric parent ID, because the preview
		// required one.
		int parentId = draft.Arguments["parentTestUnitId"]!.Value<int>();
		var parent = ResolveParent(project, parentId);
		EnsureTargetUnchanged(parent, draft.TargetFingerprint);
		var result = CreateService.CreateTestCase(
			project,
			user,
			parent,
			title,
			regression: false);
		if (result.Code != TestLibraryCreateCode.Success || result.Item == null)
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}
		var output = new JObject
		{
			["message"] = AiActionLocalization.CreatedTestCase(title),
			["entityType"] = "test-case",
			["itemId"] = result.Item.ID,
			["title"] = result.Item.Title,
			["parentTestUnitId"] = parentId,
			["url"] = $"/project/test-library/case/{result.Item.ID}",
			["objectVersion"] = ObjectFingerprint(result.Item)
		};
		return output;
	}

	/// <summary>
	/// A null ID means the root and returns null; an ID with no matching unit in this project
	/// throws NotFound rather than returning null.
	/// </summary>
	private static TestUnit? ResolveParent(Project project, int? parentId)
	{
		if (parentId == null) return null;
		return project.TestUnitManager.GetTestUnitByID(parentId.Value)
			   ?? throw new AiActionException(AiActionErrorCode.NotFound);
	}

	private static void EnsureTargetUnchanged(DBObjectBase? item, string expectedFingerprint)
	{
		if (!string.Equals(
				TargetFingerprint(item),
				expectedFingerprint,
				StringComparison.Ordinal))
		{
			throw new AiActionException(AiActionErrorCode.Conflict);
		}
	}

	private static string TargetFingerprint(DBObjectBase? item)
	{
		// The root marker has no colons, so it can never equal an ObjectFingerprint, which always
		// has the form table:id:ticks.
		if (item == null) return "test-unit-root";
		return ObjectFingerprint(item);
	}

	private static string ObjectFingerprint(DBObjectBase item)
	{
		// Example: ID 42 gives the table name, then "42", then the UTC tick count of DateModified,
		// joined by colons. Any save that changes DateModified changes the result.
		return string.Join(
			':',
			item.TableName,
			item.ID.ToString(CultureInfo.InvariantCulture),
			item.DateModified.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Always writes the parentTestUnitId key, with an explicit JSON null for the root, so
	/// commit-side readers find the same shape.
	/// </summary>
	private static JObject CreateNormalizedArguments(string title, int? parentId)
	{
		return new JObject
		{
			["title"] = title,
			["parentTestUnitId"] = parentId == null
									   ? JValue.CreateNull()
									   : parentId.Value
		};
	}

	private static string ReadTitle(JObject arguments)
	{
		// Only a JSON string is accepted; numbers, objects or a missing key become null and fail
		// with Validation.
		string? title = arguments["title"]?.Type == JTokenType.String
							? arguments["title"]!.Value<string>()
							: null;
		// Raw input is capped at 2000 characters before the regex runs, which bounds the work on
		// oversized input.
		if (string.IsNullOrWhiteSpace(title) || title.Length > 2000)
			throw new AiActionException(AiActionErrorCode.Validation);
		// Trims the title and collapses every whitespace run to one space, so "  Login \n  flow "
		// becomes "Login flow".
		string normalized = Regex.Replace(title.Trim(), @"\s+", " ");
		// The normalized title must be 1 to 500 characters long.
		if (normalized.Length is < 1 or > 500)
			throw new AiActionException(AiActionErrorCode.Validation);
		return normalized;
	}

	/// <summary>
	/// An absent key or JSON null gives null, or Validation when required is true.
	/// </summary>
	private static int? ReadParentTestUnitId(JObject arguments, bool required)
	{
		var token = arguments["parentTestUnitId"];
		if (token == null || token.Type == JTokenType.Null)
		{
			if (required) throw new AiActionException(AiActionErrorCode.Validation);
			return null;
		}
		// The token must be a JSON integer within 1 to int.MaxValue and is parsed as long first so
		// large values fail cleanly. For example 3000000000, 0, -5 and the string "5" all give
		// Validation.
		if (token.Type != JTokenType.Integer ||
			!long.TryParse(token.ToString(), out var id) || id <= 0 ||
			id > int.MaxValue)
		{
			throw new AiActionException(AiActionErrorCode.Validation);
		}
		return token.Value<int>();
	}
}
