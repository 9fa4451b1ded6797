/*
 * Builds previews and commits for three kinds of AI-driven project writes: knowledge guidelines,
 * library baselines and object permissions. Each prepare path validates JSON arguments, builds a
 * preview JObject and a target fingerprint, and passes an AiActionPreviewDraft with
 * PreviewLifetime to _previewStore.Prepare. The commit paths later read the draft's stored
 * arguments back. Object-permission commits also compare a fresh fingerprint with the stored one
 * before they write. Object-permission capability ids are routed through two matching switches,
 * one for prepare and one for commit.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;

using DevExpress.Spreadsheet;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Context;

using SybeNix.Runtime;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Search;

using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using SybeNix.WebMvcApplication.Code.Api;
using SybeNix.WebMvcApplication.Code.Services;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
	/// <summary>
	/// Builds the before/after rows for a guideline save. When existing is null, every "before"
	/// value uses the empty or default formatter output. For example, priority shows "0" and the
	/// active flag shows an empty string. The draft stores the normalized request rather than the
	/// raw arguments. It also stores a fingerprint of the loaded document.
	/// </summary>
	private AiActionPreviewHandle StoreKnowledgeGuidelinePreview(
		AiActionActorBinding actor,
		string key,
		string capabilityId,
		ProjectAiKnowledgeGuidelineSaveRequest request,
		AiKnowledgeGuideline candidate,
		ProjectAiKnowledgeGuidelineDocument loaded,
		AiKnowledgeGuideline? existing,
		string summary)
	{
		var preview = KnowledgeGuidelinePreview(
			"save",
			candidate.Title,
			summary,
			AiActionRiskClass.WriteMutable);
		preview["contentVersion"] = candidate.ContentVersion;
		// Each pair is rendered through the same formatter on both sides, so equal values produce
		// equal text. Content is compared only by character count: an edit that keeps the length
		// shows as the same value on both sides.
		preview["changes"] = ChangedFields(
			Change("title", existing?.Title ?? string.Empty, candidate.Title),
			Change(
				"knowledgeContentLength",
				CharacterCount(existing?.Content),
				CharacterCount(candidate.Content)),
			Change(
				"knowledgePriority",
				(existing?.Priority ?? 0).ToString(CultureInfo.CurrentCulture),
				candidate.Priority.ToString(CultureInfo.CurrentCulture)),
			Change(
				"knowledgeActive",
				ActiveText(existing?.IsActive),
				ActiveText(candidate.IsActive)),
			Change(
				"knowledgeProviderScope",
				ProviderText(existing?.ProviderScope),
				ProviderText(candidate.ProviderScope)),
			Change(
				"knowledgeValidFrom",
				FormatKnowledgeUtc(existing?.ValidFromUtc),
				FormatKnowledgeUtc(candidate.ValidFromUtc)),
			Change(
				"knowledgeValidUntil",
				FormatKnowledgeUtc(existing?.ValidUntilUtc),
				FormatKnowledgeUtc(candidate.ValidUntilUtc)),
			Change(
				"knowledgeScenarios",
				ScenarioText(existing?.ScenarioIds),
				ScenarioText(candidate.ScenarioIds)));
		return _previewStore.Prepare(new AiActionPreviewDraft(
			actor,
			capabilityId,
			key,
			KnowledgeGuidelineArguments(request),
			KnowledgeGuidelineFingerprint(loaded),
			preview,
			PreviewLifetime));
	}

	/// <summary>
	/// Wraps ReadKnowledgeGuidelineRequest so that parse failures are logged before they propagate.
	/// </summary>
	private ProjectAiKnowledgeGuidelineSaveRequest ParseKnowledgeGuidelineRequest(
		JObject arguments,
		long revision,
		AiKnowledgeGuideline? existing)
	{
		try
		{
			return ReadKnowledgeGuidelineRequest(arguments, revision, existing);
		}
		catch (AiActionException exception)
		{
			// Only property names and their JSON token types are logged, for example
			// "priority:String". Argument values never reach the log.
			_logger.LogWarning(
				exception,
				"Could not parse knowledge-guideline AI action arguments. Token shapes: {ArgumentShapes}",
				string.Join(
					", ",
					arguments.Properties().Select(
						property => $"{property.Name}:{property.Value.Type}")));
			// A bare throw rethrows the original AiActionException with its stack trace intact.
			throw;
		}
	}

	/// <summary>
	/// Reverses KnowledgeGuidelineArguments, so property names and formats must match that method
	/// exactly. The null-forgiving reads assume every key is present, as that method always writes
	/// them. Parsing providerScope relies on DeclaredName producing text that Enum.Parse accepts.
	/// </summary>
	private static ProjectAiKnowledgeGuidelineSaveRequest
		KnowledgeGuidelineRequestFromPrepared(JObject value) =>
		new()
		{
			Id = value["guidelineId"]!.Value<Guid>(),
			Revision = value["expectedRevision"]!.Value<long>(),
			Title = value["title"]!.Value<string>()!,
			Content = value["content"]!.Value<string>()!,
			Priority = value["priority"]!.Value<int>(),
			IsActive = value["isActive"]!.Value<bool>(),
			ValidFromUtc = ParsePreparedKnowledgeUtc(value["validFromUtc"]),
			ValidUntilUtc = ParsePreparedKnowledgeUtc(value["validUntilUtc"]),
			ProviderScope = Enum.Parse<AiKnowledgeGuidelineProviderScope>(
				value["providerScope"]!.Value<string>()!),
			ScenarioIds = value["scenarioIds"]!.Values<string>()!.Select(item => item!).ToArray(),
		};

	private static JObject KnowledgeGuidelineArguments(
		ProjectAiKnowledgeGuidelineSaveRequest request) =>
		new()
		{
			["guidelineId"] = request.Id,
			["expectedRevision"] = request.Revision,
			["title"] = request.Title,
			["content"] = request.Content,
			["priority"] = request.Priority,
			["isActive"] = request.IsActive,
			["validFromUtc"] = PreparedKnowledgeUtc(request.ValidFromUtc),
			["validUntilUtc"] = PreparedKnowledgeUtc(request.ValidUntilUtc),
			["providerScope"] = request.ProviderScope.DeclaredName(),
			["scenarioIds"] = new JArray(request.ScenarioIds),
		};

	/// <summary>
	/// The round-trip "O" format keeps DateTimeKind in the text, so ParsePreparedKnowledgeUtc with
	/// RoundtripKind restores a UTC value as UTC. A missing date becomes an explicit JSON null
	/// rather than an absent key.
	/// </summary>
	private static JToken PreparedKnowledgeUtc(DateTime? value) =>
		value.HasValue
			? JToken.FromObject(value.Value.ToString(
				"O",
				CultureInfo.InvariantCulture))!
			: JValue.CreateNull();

	/// <summary>
	/// A JSON null token maps back to null. Any other token is read as a string and parsed with the
	/// invariant culture, mirroring PreparedKnowledgeUtc.
	/// </summary>
	private static DateTime? ParsePreparedKnowledgeUtc(JToken? value) =>
		value?.Type != JTokenType.Null
			? DateTime.Parse(
				value!.Value<string>()!,
				CultureInfo.InvariantCulture,
				DateTimeStyles.RoundtripKind)
			: null;

	/// <summary>
	/// Lists the properties a guideline request must carry. guidelineId is required only when
	/// includeId is true.
	/// </summary>
	private static void EnsureKnowledgeGuidelineProperties(
		JObject arguments,
		bool includeId)
	{
		var properties = new List<string>
		{
			"title",
			"content",
			"priority",
			"isActive",
			"validFromUtc",
			"validUntilUtc",
			"providerScope",
			"scenarioIds",
		};
		if (includeId)
		{
			properties.Add("guidelineId");
		}

		EnsureProperties(arguments, [.. properties]);
	}

	/// <summary>
	/// The shared preview header for guideline actions. It always reports exactly one affected
	/// object and demands an explicit commit.
	/// </summary>
	private static JObject KnowledgeGuidelinePreview(
		string operation,
		string title,
		string summary,
		AiActionRiskClass risk) =>
		new()
		{
			["summary"] = summary,
			["operation"] = operation,
			["entityType"] = "project-knowledge-guideline",
			["title"] = title,
			["affectedObjectCount"] = 1,
			["riskClass"] = risk.ToString(),
			["requiresExplicitCommit"] = true,
		};

	private static string CharacterCount(string? content) =>
		AiActionLocalization.CharacterCount(content?.Length ?? 0);

	/// <summary>
	/// A null flag means there is no existing guideline, so the "before" column is left blank
	/// instead of showing Inactive.
	/// </summary>
	private static string ActiveText(bool? active) => active switch
	{
		null => string.Empty,
		false => ProjectAiKnowledgeGuidelineLocalization.Inactive,
		_ => ProjectAiKnowledgeGuidelineLocalization.Active,
	};

	/// <summary>
	/// A null scope, or any scope other than the two named ones, renders as an empty string.
	/// </summary>
	private static string ProviderText(AiKnowledgeGuidelineProviderScope? scope) =>
		scope switch
		{
			AiKnowledgeGuidelineProviderScope.ApprovedProfiles =>
				ProjectAiKnowledgeGuidelineLocalization.ApprovedProfiles,
			AiKnowledgeGuidelineProviderScope.OnPremisesOnly =>
				ProjectAiKnowledgeGuidelineLocalization.OnPremisesOnly,
			_ => string.Empty,
		};

	/// <summary>
	/// A null list is treated as empty and yields an empty string. Otherwise the localized scenario
	/// names are joined with ", ".
	/// </summary>
	private static string ScenarioText(IReadOnlyList<string>? scenarios) =>
		string.Join(
			", ",
			(scenarios ?? Array.Empty<string>()).Select(
				ProjectAiKnowledgeGuidelineLocalization.Scenario));

	/// <summary>
	/// Formatted with the current culture for display only; 'UTC' is a literal suffix. A null date
	/// gives an empty string.
	/// </summary>
	private static string FormatKnowledgeUtc(DateTime? value) =>
		value?.ToString(
			"yyyy-MM-dd HH:mm 'UTC'",
			CultureInfo.CurrentCulture) ?? string.Empty;

	/// <summary>
	/// Validation runs inside LibraryBaselineApiContract.Execute before anything is stored. The
	/// draft keeps a deep clone of the raw arguments, so later changes to the caller's JObject
	/// cannot alter what commit replays.
	/// </summary>
	private AiActionPreviewHandle PrepareLibraryBaseline(
		Project project,
		User user,
		AiActionActorBinding actor,
		string key,
		JObject arguments)
	{
		var prepared = LibraryBaselineApiContract.Execute(() =>
			LibraryBaselineService.ValidateCreate(
				project,
				user,
				ReadLibraryBaselineAction(arguments)));
		// The validated operation id, in "D" format, serves as the draft's target fingerprint.
		return _previewStore.Prepare(new AiActionPreviewDraft(
			actor,
			"project.library-baseline.create",
			key,
			(JObject)arguments.DeepClone(),
			prepared.OperationID.ToString("D"),
			new JObject
			{
				["name"] = prepared.Name,
				["reason"] = prepared.Reason,
				["scope"] = JObject.FromObject(prepared.Scope),
				["operationId"] = prepared.OperationID.ToString("D"),
				["createdByUserId"] = user.ID,
				["requiresExplicitCommit"] = true,
				["immutable"] = true,
				["riskClass"] = AiActionRiskClass.WriteMutable.ToString(),
			},
			PreviewLifetime));
	}

	/// <summary>
	/// Re-parses the stored arguments and creates the baseline. The returned itemId is the key
	/// ValidateLibraryBaselineReplay later reads.
	/// </summary>
	private static JObject CommitLibraryBaseline(
		Project project,
		User user,
		AiActionPreviewDraft draft) =>
		LibraryBaselineApiContract.Execute(() =>
		{
			var baseline = LibraryBaselineService.Create(
				project,
				user,
				ReadLibraryBaselineAction(draft.Arguments));
			return new JObject
			{
				["entityType"] = "library-baseline",
				["itemId"] = baseline.Summary.ID.ToString("D"),
				["summary"] = JObject.FromObject(baseline.Summary),
			};
		});

	/// <summary>
	/// Acts only through exceptions, since the value returned by Execute is discarded. It throws
	/// PermissionDenied when the user can no longer create baselines, and otherwise asks the
	/// service for the baseline named by the earlier result's itemId.
	/// </summary>
	private static void ValidateLibraryBaselineReplay(
		Project project,
		User user,
		JObject result) =>
		LibraryBaselineApiContract.Execute(() =>
		{
			if (!LibraryBaselineService.CanCreate(project, user))
			{
				throw new AiActionException(AiActionErrorCode.PermissionDenied);
			}
			return LibraryBaselineService.Get(
				project,
				user,
				result["itemId"]!.ToObject<Guid>());
		});

	/// <summary>
	/// Converts AI arguments into a create request, rejecting anything malformed with
	/// InvalidRequest.
	/// </summary>
	private static LibraryBaselineCreateRequest ReadLibraryBaselineAction(JObject arguments)
	{
		EnsureProperties(
			arguments,
			[
				"name",
				"reason",
				"scope",
				"operationId",
				"scopeConfirmed",
			]);
		JObject? scope = null;
		Guid operationId = Guid.Empty;
		// Short-circuit order matters here. scope is assigned inside the condition before any
		// scope[...] access, and operationId is only compared after TryParseExact fills it.
		// scopeConfirmed must be a real boolean true, and operationId must be a non-empty GUID in
		// "D" format.
		if (arguments["scopeConfirmed"] is not { Type: JTokenType.Boolean } ||
			!(arguments["scopeConfirmed"]?.Value<bool>() ?? false) ||
			(scope = arguments["scope"] as JObject) is null ||
			arguments["name"] is not { Type: JTokenType.String } ||
			arguments["reason"] is not { Type: JTokenType.String } ||
			arguments["operationId"] is not { Type: JTokenType.String } ||
			!Guid.TryParseExact(
				arguments.Value<string>("operationId"),
				"D",
				out operationId) ||
			operationId == Guid.Empty ||
			scope["requirementType"] is not { Type: JTokenType.String } ||
			scope["requirementId"] is not { Type: JTokenType.Integer } ||
			scope["testUnitId"] is not { Type: JTokenType.Integer } ||
			!long.TryParse(scope["requirementId"]!.ToString(), out var requirementId) || requirementId is < 0 or > int.MaxValue ||
			!long.TryParse(scope["testUnitId"]!.ToString(), out var testUnitId) || testUnitId is < 0 or > int.MaxValue)
		{
			throw new AiActionException(AiActionErrorCode.InvalidRequest);
		}
		// Scope property checks run only after the type checks above have confirmed that scope is
		// a JObject.
		EnsureProperties(scope,
			[
				"requirementType",
				"requirementId",
				"testUnitId",
			]);
		return new LibraryBaselineCreateRequest(
			arguments.Value<string>("name")!,
			arguments.Value<string>("reason")!,
			new LibraryBaselineScope(
				scope.Value<string>("requirementType")!,
				scope.Value<int>("requirementId"),
				scope.Value<int>("testUnitId")),
			operationId);
	}

	/// <summary>
	/// Commits a create or update from the stored draft. It first rebuilds the context and requires
	/// its fingerprint to still match the draft's, refusing the commit if the target changed after
	/// the preview. It then runs ValidateSave followed by Save.
	/// </summary>
	private JObject CommitObjectPermissionSave(
		Project project,
		User user,
		AiActionPreviewDraft draft,
		bool create)
	{
		var input = ReadStoredObjectPermissionInput(draft.Arguments);
		var context = RequireObjectPermissionContext(project, user, input.Kind, input.TargetId, true);
		EnsureStructureUnchanged(ObjectPermissionFingerprint(context), draft.TargetFingerprint);
		var groupId = input.UserGroupId;
		var inherited = false;
		// groupName stays null if the group is not among the available groups; the messages below
		// substitute an empty string.
		var groupName = context.AvailableGroups
			.FirstOrDefault(group => group.Id == groupId)?.Name;
		// For updates, the group and inheritance flag come from the existing assignment, not from
		// the stored userGroupId.
		if (!create)
		{
			var assignment = RequireObjectPermissionAssignment(context, input.PermissionId, true);
			groupId = assignment.GroupId;
			groupName = assignment.GroupName;
			inherited = assignment.IsInherited;
		}
		var validation = ObjectPermissions.ValidateSave(
			project,
			user,
			input.Kind,
			input.TargetId,
			input.PermissionId,
			groupId,
			input.AllowedPermissions,
			input.Entail);
		EnsureObjectPermissionValidation(validation, true);
		var result = ObjectPermissions.Save(
			project,
			user,
			input.Kind,
			input.TargetId,
			input.PermissionId,
			groupId,
			input.AllowedPermissions,
			input.Entail);
		EnsureObjectPermissionMutation(result);
		var target = context.Target;
		// An update reports "overrode" when the assignment was inherited or Save created an
		// override, and "updated" otherwise.
		var message = create
			? AiActionLocalization.CreatedObjectPermission(
				groupName ?? string.Empty,
				target.Title)
			: inherited || result.CreatedOverride
				? AiActionLocalization.OverrodeObjectPermission(
					groupName ?? string.Empty,
					target.Title)
				: AiActionLocalization.UpdatedObjectPermission(
					groupName ?? string.Empty,
					target.Title);
		// The affected count is 1 only when Save reports an actual change; otherwise it is 0.
		return ObjectPermissionResult(
			result.Permission.ID,
			target.Kind,
			target.Id,
			target.Title,
			message,
			result.Changed ? 1 : 0);
	}

	/// <summary>
	/// Commits a deletion after the same fingerprint check as saves. The assignment is looked up
	/// before Delete runs, so its group name is available for the message. The affected count is
	/// always 1.
	/// </summary>
	private JObject CommitObjectPermissionDelete(
		Project project,
		User user,
		AiActionPreviewDraft draft)
	{
		var input = ReadStoredObjectPermissionInput(draft.Arguments);
		var context = RequireObjectPermissionContext(project, user, input.Kind, input.TargetId, true);
		EnsureStructureUnchanged(ObjectPermissionFingerprint(context), draft.TargetFingerprint);
		var assignment = RequireObjectPermissionAssignment(context, input.PermissionId, true);
		var validation = ObjectPermissions.ValidateDelete(
			project,
			user,
			input.Kind,
			input.TargetId,
			input.PermissionId);
		EnsureObjectPermissionValidation(validation, true);
		var result = ObjectPermissions.Delete(
			project,
			user,
			input.Kind,
			input.TargetId,
			input.PermissionId);
		EnsureObjectPermissionMutation(result);
		var target = context.Target;
		return ObjectPermissionResult(
			input.PermissionId,
			target.Kind,
			target.Id,
			target.Title,
			AiActionLocalization.DeletedObjectPermission(
				assignment.GroupName,
				target.Title),
			1);
	}

	/// <summary>
	/// The result shape shared by object-permission commits. It includes a link built by
	/// ObjectPermissionTargetUrl from the target kind and id.
	/// </summary>
	private static JObject ObjectPermissionResult(
		int permissionId,
		string targetKind,
		int targetId,
		string title,
		string message,
		int affected) =>
		new()
		{
			["message"] = message,
			["entityType"] = "project-object-permission",
			["itemId"] = permissionId,
			["targetKind"] = targetKind,
			["targetId"] = targetId,
			["title"] = title,
			["url"] = ObjectPermissionTargetUrl(targetKind, targetId),
			["affectedObjectCount"] = affected,
		};

	/// <summary>
	/// Routes a prepare request by capability id. Any id other than the three object-permission ids
	/// throws UnknownCapability.
	/// </summary>
	private AiActionPreviewHandle PrepareObjectPermissionAction(
		string capabilityId,
		Project project,
		User user,
		AiActionActorBinding actor,
		string key,
		JObject arguments) =>
		capabilityId switch
		{
			"project.object-permission.create" =>
				PrepareObjectPermissionCreate(project, user, actor, key, arguments),
			"project.object-permission.update" =>
				PrepareObjectPermissionUpdate(project, user, actor, key, arguments),
			"project.object-permission.delete" =>
				PrepareObjectPermissionDelete(project, user, actor, key, arguments),
			_ => throw new AiActionException(AiActionErrorCode.UnknownCapability),
		};

	/// <summary>
	/// Must list the same three ids as the prepare and commit switches.
	/// </summary>
	private static bool IsObjectPermissionWrite(string capabilityId) =>
		capabilityId == "project.object-permission.create" ||
			capabilityId == "project.object-permission.update" ||
			capabilityId == "project.object-permission.delete";

	/// <summary>
	/// Mirrors the prepare switch. Create and update share CommitObjectPermissionSave, told apart
	/// by the create flag.
	/// </summary>
	private JObject CommitObjectPermissionAction(
		string capabilityId,
		Project project,
		User user,
		AiActionPreviewDraft draft) =>
		capabilityId switch
		{
			"project.object-permission.create" =>
				CommitObjectPermissionSave(project, user, draft, true),
			"project.object-permission.update" =>
				CommitObjectPermissionSave(project, user, draft, false),
			"project.object-permission.delete" =>
				CommitObjectPermissionDelete(project, user, draft),
			_ => throw new AiActionException(AiActionErrorCode.UnknownCapability),
		};

	/// <summary>
	/// Validates a new assignment with permission id 0, which stands for a not-yet-existing
	/// permission. Validation runs before the context is loaded. The stored arguments take the
	/// group id from validation.Group rather than from the raw input.
	/// </summary>
	private AiActionPreviewHandle PrepareObjectPermissionCreate(
		Project project,
		User user,
		AiActionActorBinding actor,
		string key,
		JObject arguments)
	{
		EnsureProperties(
			arguments,
			[
				"itemKind",
				"itemId",
				"userGroupId",
				"read",
				"fullAccess",
				"entail",
			]);
		var input = ReadObjectPermissionInput(arguments, false, true);
		var validation = ObjectPermissions.ValidateSave(
			project,
			user,
			input.Kind,
			input.TargetId,
			0,
			input.UserGroupId,
			input.AllowedPermissions,
			input.Entail);
		EnsureObjectPermissionValidation(validation, false);
		var context = RequireObjectPermissionContext(project, user, input.Kind, input.TargetId, false);
		var group = validation.Group;
		var message = AiActionLocalization.PreviewCreateObjectPermission(
			group.Name ?? string.Empty,
			context.Target.Title);
		return _previewStore.Prepare(new AiActionPreviewDraft(
			actor,
			"project.object-permission.create",
			key,
			ObjectPermissionArguments(
				input.Kind,
				input.TargetId,
				0,
				group.ID,
				input.AllowedPermissions,
				input.Entail),
			ObjectPermissionFingerprint(context),
			ObjectPermissionPreview(
				"create",
				context.Target.Title,
				message,
				1,
				CreateObjectPermissionChanges(
					0,
					false,
					input.AllowedPermissions,
					input.Entail,
					false)),
			PreviewLifetime));
	}
}
