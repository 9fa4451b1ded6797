/*
 * Turns AI-requested test environment writes into a two-step flow: a prepare step that previews
 * the change and a commit step that applies it. Seven action ids are routed through matching
 * prepare and commit dispatchers, and IsTestEnvironmentWrite lists the same ids. Prepare methods
 * validate the JSON arguments and the user's permission, then store a draft in _previewStore with
 * PreviewLifetime. The draft holds the normalized arguments and a fingerprint of the current
 * state. Commit methods recompute that fingerprint and hand both values to
 * EnsureStructureUnchanged before calling the environment services. Malformed input is reported by
 * throwing AiActionException with a suitable error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PredefinedTestEnvironment;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestEnvironments;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
	/// <summary>
	/// For test plans, the target is the plan plus the snapshot's expected edit fingerprint, and a
	/// missing plan or snapshot gives NotFound. Other kinds are resolved through
	/// AllowedEnvironmentService with a null edit fingerprint.
	/// </summary>
	private static (DBObjectBase Item, string EditFingerprint)
		ReadAllowedEnvironmentEditTarget(Project project, string itemKind,
			int id)
	{
		if (itemKind == TestPlanEntityType)
		{
			(TestPlan plan, PlanningEditSnapshot snapshot) =
				PlanningEditState.ReadPlan(project, id);
			if (plan == null || snapshot == null)
			{
				throw new AiActionException(AiActionErrorCode.NotFound);
			}

			return (plan, snapshot.ExpectedEditFingerprint);
		}

		return (AllowedEnvironmentService.Resolve(project, itemKind, id) ??
		        throw new AiActionException(AiActionErrorCode.NotFound),
			null);
	}

	/// <summary>
	/// With an edit fingerprint, the assignment and edit fingerprints are hashed together, so a
	/// change to either one alters the result. Without one, the assignment fingerprint is returned
	/// unchanged.
	/// </summary>
	private static string AllowedEnvironmentPreviewFingerprint(
		Project project, DBObjectBase item, string editFingerprint)
	{
		string assignment = AllowedEnvironmentAssignmentFingerprint(project,
			item);
		if (editFingerprint != null)
		{
			return HashFingerprint([assignment, editFingerprint]);
		}

		return assignment;
	}

	/// <summary>
	/// Only a real JSON boolean passes. A missing property, the string "true" or the number 1 all
	/// give BadRequest.
	/// </summary>
	private static bool ReadBoolean(JObject arguments, string name)
	{
		JToken value = arguments[name];
		if (value == null || value.Type != JTokenType.Boolean)
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		return value.Value<bool>();
	}

	/// <summary>
	/// Builds one entry of a preview change list, recording a flag's old and new value.
	/// </summary>
	private static JObject BooleanChange(string field, bool before,
		bool after)
	{
		return new JObject
		{
			["field"] = field,
			["before"] = before,
			["after"] = after
		};
	}

	/// <summary>
	/// The value must be a JSON string, and its length is checked after trimming. For example, "
	/// ab  " with a maximum of 20 returns "ab", while "   " trims to empty and is rejected.
	/// </summary>
	private static string ReadRequiredString(JObject arguments, string name,
		int maximumLength)
	{
		JToken value = arguments[name];
		if (value == null || value.Type != JTokenType.String)
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		string text = value.Value<string>()?.Trim() ?? string.Empty;
		if (text.Length < 1 || text.Length > maximumLength)
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		return text;
	}

	/// <summary>
	/// The mode is limited to 20 characters and trimmed before parsing.
	/// </summary>
	private static AllowedTestEnvironmentMode ReadAllowedEnvironmentMode(
		JObject arguments)
	{
		return ParseAllowedEnvironmentMode(
			ReadRequiredString(arguments, "mode", 20));
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so "Inherit" or "ALL" gives BadRequest.
	/// </summary>
	private static AllowedTestEnvironmentMode ParseAllowedEnvironmentMode(
		string value)
	{
		switch (value)
		{
			case "inherit":
				return AllowedTestEnvironmentMode.Inherit;
			case "all":
				return AllowedTestEnvironmentMode.All;
			case "selected":
				return AllowedTestEnvironmentMode.Selected;
			default:
				throw new AiActionException(AiActionErrorCode.BadRequest);
		}
	}

	/// <summary>
	/// Reverses ParseAllowedEnvironmentMode. Any value other than Inherit or All, including
	/// Selected, becomes "selected".
	/// </summary>
	private static string ToModeValue(AllowedTestEnvironmentMode mode)
	{
		switch (mode)
		{
			case AllowedTestEnvironmentMode.Inherit:
				return "inherit";
			case AllowedTestEnvironmentMode.All:
				return "all";
			default:
				return "selected";
		}
	}

	/// <summary>
	/// The property must be an array of at most AiVariantLimit entries, and each entry must be a
	/// string of no more than 500 characters. Entries are not trimmed or deduplicated here;
	/// NormalizeRequestedEnvironmentNames handles that step.
	/// </summary>
	private static string[] ReadAllowedEnvironmentNames(JObject arguments)
	{
		if (arguments["allowedEnvironmentNames"] is not JArray names ||
		    names.Count > AiVariantLimit ||
		    names.Any(value => value.Type != JTokenType.String ||
		                       value.Value<string>().Length > 500))
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		return names.Values<string>().ToArray();
	}

	/// <summary>
	/// Names only make sense in Selected mode. Any other mode rejects a non-empty list and yields
	/// an empty array.
	/// </summary>
	private static string[] NormalizeRequestedEnvironmentNames(
		AllowedTestEnvironmentSettingsContext context,
		IEnumerable<string> requested, AllowedTestEnvironmentMode mode)
	{
		if (mode != AllowedTestEnvironmentMode.Selected)
		{
			if (requested.Any())
			{
				throw new AiActionException(AiActionErrorCode.BadRequest);
			}

			return [];
		}

		// Checks the requested names against the environments known to the settings context. A
		// non-default code from the service means rejection; otherwise its normalized names are
		// used.
		var code = AllowedTestEnvironmentSettingsService.ValidateSelectedNames(
			context.EnvironmentNames, requested, true,
			out string[] normalized);
		if (code != default)
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		return normalized;
	}

	/// <summary>
	/// The comparison ignores case, order and duplicates, so ["A","b"] equals ["B","a","a"].
	/// SetEquals uses the set's own ignore-case comparer.
	/// </summary>
	private static bool SameNames(IEnumerable<string> left,
		IEnumerable<string> right)
	{
		return new HashSet<string>(left, StringComparer.OrdinalIgnoreCase)
			.SetEquals(right);
	}

	/// <summary>
	/// Always throws. Codes the switch does not name become InternalError.
	/// </summary>
	private static void ThrowForAllowedEnvironmentCode(
		AllowedTestEnvironmentSettingsCode code)
	{
		AiActionErrorCode errorCode;
		switch (code)
		{
			case AllowedTestEnvironmentSettingsCode.TargetNotFound:
				errorCode = AiActionErrorCode.NotFound;
				break;
			case AllowedTestEnvironmentSettingsCode.Denied:
				errorCode = AiActionErrorCode.Forbidden;
				break;
			case AllowedTestEnvironmentSettingsCode.FeatureDisabled:
			case AllowedTestEnvironmentSettingsCode.ParentRequired:
			case AllowedTestEnvironmentSettingsCode.ResetNotSupported:
			case AllowedTestEnvironmentSettingsCode.SelectionRequired:
			case AllowedTestEnvironmentSettingsCode.UnknownEnvironment:
				errorCode = AiActionErrorCode.BadRequest;
				break;
			default:
				errorCode = AiActionErrorCode.InternalError;
				break;
		}

		throw new AiActionException(errorCode);
	}

	/// <summary>
	/// Must stay in step with the cases in PrepareTestEnvironmentAction and
	/// CommitTestEnvironmentAction.
	/// </summary>
	private static bool IsTestEnvironmentWrite(string id)
	{
		switch (id)
		{
			case "project.predefined-test-environment.create":
			case "project.predefined-test-environment.update":
			case "project.predefined-test-environment.delete":
			case "project.predefined-test-environment.reorder":
			case "project.test-environment.update":
			case "project.test-environment-policy.update":
			case "project.allowed-test-environments.update":
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Routes by action id to the matching prepare method. Unknown ids give ActionUnavailable.
	/// </summary>
	private AiActionPreviewHandle PrepareTestEnvironmentAction(string id,
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		switch (id)
		{
			case "project.predefined-test-environment.create":
				return PreparePredefinedTestEnvironmentCreate(project, user,
					actor, key, arguments);
			case "project.predefined-test-environment.update":
				return PreparePredefinedTestEnvironmentUpdate(project, user,
					actor, key, arguments);
			case "project.predefined-test-environment.reorder":
				return PreparePredefinedTestEnvironmentReorder(project, user,
					actor, key, arguments);
			case "project.predefined-test-environment.delete":
				return PreparePredefinedTestEnvironmentDelete(project, user,
					actor, key, arguments);
			case "project.test-environment.update":
				return PrepareTestEnvironmentUpdate(project, user, actor, key,
					arguments);
			case "project.test-environment-policy.update":
				return PrepareTestEnvironmentPolicyUpdate(project, user, actor,
					key, arguments);
			case "project.allowed-test-environments.update":
				return PrepareAllowedTestEnvironmentsUpdate(project, user,
					actor, key, arguments);
			default:
				throw new AiActionException(
					AiActionErrorCode.ActionUnavailable);
		}
	}

	/// <summary>
	/// Commit works only from the draft's stored arguments and fingerprint, not from the caller's
	/// original JSON.
	/// </summary>
	private static JObject CommitTestEnvironmentAction(string id,
		Project project, User user, AiActionPreviewDraft draft)
	{
		switch (id)
		{
			case "project.predefined-test-environment.create":
				return CommitPredefinedTestEnvironmentCreate(project, user,
					draft);
			case "project.predefined-test-environment.update":
				return CommitPredefinedTestEnvironmentUpdate(project, user,
					draft);
			case "project.predefined-test-environment.reorder":
				return CommitPredefinedTestEnvironmentReorder(project, user,
					draft);
			case "project.predefined-test-environment.delete":
				return CommitPredefinedTestEnvironmentDelete(project, user,
					draft);
			case "project.test-environment.update":
				return CommitTestEnvironmentUpdate(project, user, draft);
			case "project.test-environment-policy.update":
				return CommitTestEnvironmentPolicyUpdate(project, user, draft);
			case "project.allowed-test-environments.update":
				return CommitAllowedTestEnvironmentsUpdate(project, user,
					draft);
			default:
				throw new AiActionException(
					AiActionErrorCode.ActionUnavailable);
		}
	}

	/// <summary>
	/// The stored arguments are the item ID and the raw direction, not the computed index. The
	/// commit step therefore re-applies the move against the list as it is then.
	/// </summary>
	private AiActionPreviewHandle PreparePredefinedTestEnvironmentReorder(
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		EnsureProperties(arguments, [
			"itemId",
			"direction"
		]);
		PredefinedTestEnvironment item =
			ResolvePredefinedTestEnvironment(project,
				ReadItemId(arguments));
		// A direction that is not a JSON string is passed on as null, and TryGetMoveTargetIndex
		// decides whether it is valid.
		string direction = arguments["direction"]
			?.Type == JTokenType.String
			? arguments["direction"]!.Value<string>()
			: null;
		if (!PredefinedEnvironmentService.CanReorder(project, user, item))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		var ordered = PredefinedTestEnvironmentService.GetOrdered(project);
		// The target index is computed from the current (ID, OrderPosition) pairs, and a false
		// result gives BadRequest.
		if (!ProjectEnvironmentBasicsHelper.TryGetMoveTargetIndex(item.ID,
			    direction,
			    ordered.Select(candidate =>
				    (candidate.ID, candidate.OrderPosition)),
			    out int targetIndex))
		{
			throw new AiActionException(AiActionErrorCode.BadRequest);
		}

		int oldPosition =
			PredefinedTestEnvironmentService.GetPosition(project, item);
		var arguments1 = new JObject
		{
			["itemId"] = item.ID,
			["direction"] = direction
		};
		// The preview text shows 1-based positions. For example, moving the item at index 2 up to
		// index 1 reads as position 3 to 2.
		return _previewStore.Prepare(new AiActionPreviewDraft(actor,
			"project.predefined-test-environment.reorder",
			key,
			arguments1,
			PredefinedEnvironmentFingerprint(project),
			CreateReorderPreview("predefined-test-environment",
				item.ID,
				item.Name,
				oldPosition,
				targetIndex,
				AiActionLocalization.PreviewReorderPredefinedTestEnvironment(
					item.Name,
					oldPosition + 1,
					targetIndex + 1)),
			PreviewLifetime));
	}

	private AiActionPreviewHandle PreparePredefinedTestEnvironmentDelete(
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		EnsureProperties(arguments, [
			"itemId"
		]);
		PredefinedTestEnvironment item =
			ResolvePredefinedTestEnvironment(project,
				ReadItemId(arguments));
		if (!PredefinedEnvironmentService.CanDelete(project, user, item))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		// The delete preview counts one affected object. It also tells the caller that plan
		// environments already created from this entry are left as they are.
		var preview = CreateDeletePreview(
			"predefined-test-environment",
			item.ID, item.Name, 1,
			AiActionLocalization.PreviewDeletePredefinedTestEnvironment(
				item.Name));
		preview["existingPlanEnvironmentsRemainUnchanged"] = true;
		return _previewStore.Prepare(new AiActionPreviewDraft(actor,
			"project.predefined-test-environment.delete",
			key,
			CreateItemArguments(item.ID),
			PredefinedEnvironmentFingerprint(project),
			preview,
			PreviewLifetime));
	}

	private static JObject CommitPredefinedTestEnvironmentReorder(
		Project project, User user, AiActionPreviewDraft draft)
	{
		// The fingerprint check runs before the item is resolved, so a list that changed after the
		// preview goes to EnsureStructureUnchanged before any reorder.
		EnsureStructureUnchanged(
			PredefinedEnvironmentFingerprint(project),
			draft.TargetFingerprint);
		var item = ResolvePredefinedTestEnvironment(project,
			draft.Arguments["itemId"]!.Value<int>());
		var result = PredefinedEnvironmentService.Reorder(project,
			user,
			item,
			draft.Arguments["direction"]!.Value<string>());
		if (result.Code != default || result.Item == null)
		{
			ThrowForPredefinedEnvironmentCode(result.Code);
		}

		// GetPosition is zero-based, so 1 is added for the result and its message.
		int position = PredefinedTestEnvironmentService.GetPosition(project,
			result.Item) + 1;
		return CreateReorderResult(
			"predefined-test-environment",
			result.Item,
			position,
			AiActionLocalization.ReorderedPredefinedTestEnvironment(
				result.Item.Name, position),
			PredefinedEnvironmentUrl(result.Item.ID),
			false,
			result.Item.Name);
	}

	private static JObject CommitPredefinedTestEnvironmentDelete(
		Project project, User user, AiActionPreviewDraft draft)
	{
		EnsureStructureUnchanged(
			PredefinedEnvironmentFingerprint(project),
			draft.TargetFingerprint);
		var item = ResolvePredefinedTestEnvironment(project,
			draft.Arguments["itemId"]!.Value<int>());
		// The ID and name are copied before Delete runs, so the result can still report them after
		// the item is removed.
		int id = item.ID;
		string name = item.Name;
		var result = PredefinedEnvironmentService.Delete(project, user, item);
		if (result.Code != default)
		{
			ThrowForPredefinedEnvironmentCode(result.Code);
		}

		return CreateDeleteResult("predefined-test-environment", id, name,
			AiActionLocalization.DeletedPredefinedTestEnvironment(name));
	}

	/// <summary>
	/// The name and description are validated before the permission check. Both checks finish
	/// before any draft is stored.
	/// </summary>
	private AiActionPreviewHandle PreparePredefinedTestEnvironmentCreate(
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		EnsureProperties(arguments, ["name", "descriptionHtml"]);
		string name = ReadEnvironmentName(arguments);
		string description = ReadDescriptionHtml(arguments);

		if (!PredefinedEnvironmentService.CanCreate(project, user))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		// The create draft has a null itemId, and its fingerprint covers the project's predefined
		// list.
		return _previewStore.Prepare(new AiActionPreviewDraft(actor,
			"project.predefined-test-environment.create",
			key,
			EnvironmentSaveArguments(null, name, description),
			PredefinedEnvironmentFingerprint(project),
			CreateEnvironmentSavePreview("create", "predefined-test-environment",
				null, name, description.Length,
				AiActionLocalization
					.PreviewCreatePredefinedTestEnvironment(name)),
			PreviewLifetime));
	}

	private AiActionPreviewHandle PreparePredefinedTestEnvironmentUpdate(
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		// ReadEnvironmentUpdateArguments produces the id, name and description shared by both
		// update actions.
		ReadEnvironmentUpdateArguments(arguments, out int id, out string name,
			out string description);
		var item = ResolvePredefinedTestEnvironment(project, id);
		if (!PredefinedEnvironmentService.CanUpdate(project, user, item))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		return _previewStore.Prepare(new AiActionPreviewDraft(actor,
			"project.predefined-test-environment.update",
			key,
			EnvironmentSaveArguments(item.ID, name, description),
			PredefinedEnvironmentFingerprint(project),
			CreateEnvironmentUpdatePreview(
				"predefined-test-environment",
				item.ID, item.Name, item.DescriptionRaw,
				name, description,
				AiActionLocalization
					.PreviewUpdatePredefinedTestEnvironment(item.Name)),
			PreviewLifetime));
	}

	/// <summary>
	/// The fingerprint here comes from the single plan environment rather than the project's
	/// predefined list. Only changes to that item count for the commit check.
	/// </summary>
	private AiActionPreviewHandle PrepareTestEnvironmentUpdate(
		Project project, User user, AiActionActorBinding actor,
		string key, JObject arguments)
	{
		ReadEnvironmentUpdateArguments(arguments, out int id, out string name,
			out string description);
		var item = ResolveTestEnvironment(project, id);
		if (!PlanEnvironmentService.CanUpdate(project, user, item))
		{
			throw new AiActionException(AiActionErrorCode.Forbidden);
		}

		return _previewStore.Prepare(new AiActionPreviewDraft(actor,
			"project.test-environment.update",
			key,
			EnvironmentSaveArguments(item.ID, name, description),
			TestEnvironmentFingerprint(item),
			CreateEnvironmentUpdatePreview("test-environment",
				item.ID, item.Name, item.DescriptionRaw,
				name, description,
				AiActionLocalization.PreviewUpdateTestEnvironment(
					item.Name)),
			PreviewLifetime));
	}

	/// <summary>
	/// A JSON null itemId marks a create, while a number names the item to update.
	/// </summary>
	private static JObject EnvironmentSaveArguments(
		int? itemId, string name, string description)
	{
		return new JObject
		{
			["itemId"] = itemId == null
				? JValue.CreateNull() : new JValue(itemId.Value),
			["name"] = name,
			["descriptionHtml"] = description
		};
	}

	/// <summary>
	/// The default affectedObjectCount of 1 suits a create. The update preview overwrites it.
	/// </summary>
	private static JObject CreateEnvironmentSavePreview(string operation,
		string entityType, int? itemId, string name,
		int descriptionLength, string summary)
	{
		return new JObject
		{
			["summary"] = summary,
			["operation"] = operation,
			["entityType"] = entityType,
			["itemId"] = itemId == null
				? JValue.CreateNull() : new JValue(itemId.Value),
			["name"] = name,
			["descriptionCharacterCount"] = descriptionLength,
			["affectedObjectCount"] = 1,
			["riskClass"] = AiActionRiskClass.ContentChange.ToString(),
			["requiresExplicitCommit"] = true
		};
	}

	/// <summary>
	/// Names are compared ordinally, with a null old name treated as empty. A description change is
	/// shown only as character counts, never as HTML.
	/// </summary>
	private static JObject CreateEnvironmentUpdatePreview(string entityType,
		int itemId, string oldName, string oldDescription, string name,
		string description, string summary)
	{
		var changes = new JArray();
		if (!string.Equals(oldName ?? string.Empty, name, StringComparison.Ordinal))
		{
			changes.Add(TestPlanningChange("name",
				oldName ?? string.Empty, name));
		}

		if (!string.Equals(oldDescription ?? string.Empty, description,
			    StringComparison.Ordinal))
		{
			changes.Add(TestPlanningChange("description",
				AiActionLocalization.CharacterCount(
					(oldDescription ?? string.Empty).Length),
				AiActionLocalization.CharacterCount(description.Length)));
		}

		var preview = CreateEnvironmentSavePreview("update", entityType,
			itemId, name, description.Length, summary);
		preview["changes"] = changes;
		// An update with no differences reports zero affected objects. For example, keeping the
		// name "QA" and growing the description from 10 to 12 characters gives one change and a
		// count of 1.
		preview["affectedObjectCount"] = changes.Count == 0 ? 0 : 1;
		return preview;
	}

	/// <summary>
	/// The name and description come from the stored draft. CompletePredefinedEnvironmentSave turns
	/// the service result into the response.
	/// </summary>
	private static JObject CommitPredefinedTestEnvironmentCreate(
		Project project, User user, AiActionPreviewDraft draft)
	{
		EnsureStructureUnchanged(PredefinedEnvironmentFingerprint(project),
			draft.TargetFingerprint);
		var result = PredefinedEnvironmentService.Create(project, user,
			draft.Arguments["name"]!.Value<string>(),
			draft.Arguments["descriptionHtml"]!.Value<string>());
		return CompletePredefinedEnvironmentSave(result,
			AiActionLocalization.CreatedPredefinedTestEnvironment);
	}
}
