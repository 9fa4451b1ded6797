/*
 * Validates AI-requested changes to a project's knowledge guidelines, turns them into stored
 * previews, and later commits confirmed previews back to the project. Each preview checks the
 * user's right to manage guidelines, loads the guideline document, has the editor service dry-run
 * the save or delete, and stores a draft holding the arguments and a fingerprint of the document's
 * version and revision. Commit re-checks the right, compares that fingerprint with the current
 * document, and refuses with StaleTarget if it has moved on before performing the mutation.
 * Failures from the editor and from exploratory-testing finding conversions are mapped onto AI
 * action error codes.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using NToastNotify;
using Ralvenor.VoyagerLibrary.Core.Logging;
using RuntimeWebMain.AI.Actions;
using SybeNix.PlugInConnector;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Controllers;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;
using System.Globalization;
using System.Security.Cryptography;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
	/// <summary>
	/// Owns project-scoped AI write previews and the actor/project fencing used
	/// by confirmed mutations.
	/// </summary>
	public sealed partial class AiProjectActionService
	{
		// MARK: Validation

		private static AiActionException FindingConversionError(ExploratoryTestingException exception)
		{
			// Codes meaning the target changed after the preview map to StaleTarget; every other
			// code, null included, maps to Invalid.
			var code = exception.Code == "ConversionTargetChanged" ||
				exception.Code == "RevisionConflict" ||
				exception.Code == "RequestConflict" ||
				exception.Code == "EvidenceFileConflict"
					? AiActionErrorCode.StaleTarget
					: AiActionErrorCode.Invalid;
			// The original exploratory-testing exception is passed to the new exception along with
			// the mapped code.
			return new AiActionException(code, exception);
		}
		private static ExploratoryFindingConversionRequest ReadFindingConversion(JObject args)
		{
			EnsureProperties(args, [
				"sessionId",
				"entryId",
				"requestId",
				"targetTestUnitId",
				"title",
				"description",
				"prerequisites",
				"steps",
				"expectedResults"
			]);
			// The lower bound of 1 and upper bound of int.MaxValue make the int cast lossless.
			// Title is capped at 500 characters and the four text fields at 8000 each.
			return new(
				ReadExploratoryGuid(args, "sessionId"),
				ReadExploratoryGuid(args, "entryId"),
				ReadExploratoryGuid(args, "requestId"),
				(int)ReadExploratoryNumber(args, "targetTestUnitId", 1, int.MaxValue),
				ReadExploratoryText(args, "title", 500),
				ReadExploratoryText(args, "description", 8000),
				ReadExploratoryText(args, "prerequisites", 8000),
				ReadExploratoryText(args, "steps", 8000),
				ReadExploratoryText(args, "expectedResults", 8000));
		}

		/// <summary>
		/// Writes the same nine keys that ReadFindingConversion reads, with GUIDs in "D" form
		/// (hyphenated, no braces), so the arguments can be read back through it.
		/// </summary>
		private static JObject FindingConversionArguments(ExploratoryFindingConversionRequest request) =>
			new()
			{
				["sessionId"] = request.SessionId.ToString("D"),
				["entryId"] = request.EntryId.ToString("D"),
				["requestId"] = request.RequestId.ToString("D"),
				["targetTestUnitId"] = request.TargetTestUnitId,
				["title"] = request.Title,
				["description"] = request.Description,
				["prerequisites"] = request.Prerequisites,
				["steps"] = request.Steps,
				["expectedResults"] = request.ExpectedResults
			};

		/// <summary>
		/// When no editor service is held, every access throws FeatureDisabled, so preview and
		/// commit paths stop before touching the editor.
		/// </summary>
		private ProjectAiKnowledgeGuidelineEditorService KnowledgeGuidelineEditor =>
			_knowledgeGuidelineEditor
			?? throw new AiActionException(AiActionErrorCode.FeatureDisabled);

		private static ProjectAiKnowledgeGuidelineDocument LoadKnowledgeGuidelines(Project project)
		{
			// Undecodable settings are reported as StaleTarget rather than Invalid, because the
			// stored document is at fault, not the caller's arguments.
			var decoded = new ProjectAiKnowledgeGuidelineSettingsStore().Load(project);
			if (!decoded.IsValid || decoded.Document is null)
				throw new AiActionException(AiActionErrorCode.StaleTarget);
			return decoded.Document;
		}

		private static ProjectAiKnowledgeGuidelineDocument EnsureKnowledgeGuidelinesUnchanged(
			Project project,
			AiActionPreviewDraft draft)
		{
			var document = LoadKnowledgeGuidelines(project);
			// Ordinal comparison against the fingerprint captured at preview time; a change to
			// either the version or the revision makes the strings differ and blocks the commit.
			if (!string.Equals(
				KnowledgeGuidelineFingerprint(document),
				draft.TargetFingerprint,
				StringComparison.Ordinal))
				throw new AiActionException(AiActionErrorCode.StaleTarget);
			return document;
		}

		/// <summary>
		/// Version 2, revision 7 gives "knowledge-guidelines:v2:r7". Guideline contents are not
		/// part of it, so only version or revision changes are detected.
		/// </summary>
		private static string KnowledgeGuidelineFingerprint(
			ProjectAiKnowledgeGuidelineDocument document) =>
			$"knowledge-guidelines:v{document.Version}:r{document.Revision}";

		private static void EnsureCanManageKnowledgeGuidelines(Project project, User user)
		{
			// Delegates to the settings controller's rule, so AI actions are allowed for exactly
			// the users that rule allows.
			if (!ProjectAiKnowledgeGuidelinesController.CanManage(project, user))
				throw new AiActionException(AiActionErrorCode.Unauthorized);
		}

		private void EnsureKnowledgeGuidelinePrepared(
			ProjectAiKnowledgeGuidelineMutationPreparation prepared)
		{
			if (prepared.IsSuccess)
				return;
			// Only issue codes and paths are logged, as "code:path" pairs joined by ", ", not the
			// guideline text itself.
			if (prepared.ValidationIssues.Count > 0)
			{
				_logger.LogWarning(
					"A knowledge-guideline action failed document validation: {ValidationIssues}",
					string.Join(
						", ",
						prepared.ValidationIssues.Select(issue => issue.Code + ":" + issue.Path)));
			}
			// A failed preparation with no Error passes null, which maps to StaleTarget.
			ThrowKnowledgeGuidelineError(prepared.Error?.Code);
		}

		private static void EnsureKnowledgeGuidelineMutation(
			ProjectAiKnowledgeGuidelineMutationResult result)
		{
			if (result.IsSuccess)
				return;
			ThrowKnowledgeGuidelineError(result.Code);
		}

		private static void ThrowKnowledgeGuidelineError(string? code)
		{
			// Anything other than "not_found" or "invalid", including null, is treated as
			// StaleTarget.
			var mapped = code switch
			{
				"not_found" => AiActionErrorCode.NotFound,
				"invalid" => AiActionErrorCode.Invalid,
				_ => AiActionErrorCode.StaleTarget
			};
			throw new AiActionException(mapped);
		}


		private static ProjectAiKnowledgeGuidelineSaveRequest ReadKnowledgeGuidelineRequest(
			JObject arguments,
			long revision,
			AiKnowledgeGuideline? existing)
		{
			// A create starts from Guid.Empty and requires title and content; an update keeps the
			// existing value of every field the arguments omit. Defaults for a new record are
			// priority 0, active, ApprovedProfiles and the single scenario "project-ai-chat-v1".
			var createsRecord = existing is null;
			return new ProjectAiKnowledgeGuidelineSaveRequest
			{
				Id = existing?.Id ?? Guid.Empty,
				Revision = revision,
				Title = ReadKnowledgeText(
					arguments,
					"title",
					existing?.Title,
					createsRecord,
					AiQuickRowLimit,
					trim: true),
				Content = ReadKnowledgeText(
					arguments,
					"content",
					existing?.Content,
					createsRecord,
					12000,
					trim: false),
				Priority = ReadKnowledgeInt(arguments, "priority", existing?.Priority ?? 0),
				IsActive = ReadKnowledgeBool(arguments, "isActive", existing?.IsActive ?? true),
				ValidFromUtc = ReadKnowledgeUtc(arguments, "validFromUtc", existing?.ValidFromUtc),
				ValidUntilUtc = ReadKnowledgeUtc(arguments, "validUntilUtc", existing?.ValidUntilUtc),
				ProviderScope = ReadKnowledgeProvider(
					arguments,
					existing?.ProviderScope
					?? AiKnowledgeGuidelineProviderScope.ApprovedProfiles),
				ScenarioIds = ReadKnowledgeScenarios(
					arguments,
					existing?.ScenarioIds
					?? ["project-ai-chat-v1"])
			};
		}


		private static string ReadKnowledgeText(
			JObject arguments,
			string name,
			string? fallback,
			bool required,
			int maximum,
			bool trim = true)
		{
			// An absent property yields the fallback; a present one must be a JSON string, so an
			// explicit null is Invalid rather than a reset.
			if (arguments.Property(name) is null)
				return fallback ?? string.Empty;
			if (arguments[name]?.Type != JTokenType.String)
				throw new AiActionException(AiActionErrorCode.Invalid);
			var value = arguments[name]!.Value<string>() ?? string.Empty;
			if (trim)
				value = value.Trim();
			if (value.Length > maximum || (required && string.IsNullOrWhiteSpace(value)) ||
				value.Any(character => char.IsControl(character) && character != '\r' && character != '\n' && character != '\t'))
				throw new AiActionException(AiActionErrorCode.Invalid);
			return value;
		}

		private static int ReadKnowledgeInt(JObject arguments, string name, int fallback)
		{
			if (arguments.Property(name) is null)
				return fallback;
			// Only an integer token is accepted; a float such as 1.5 or a numeric string is
			// Invalid.
			if (arguments[name]?.Type != JTokenType.Integer)
				throw new AiActionException(AiActionErrorCode.Invalid);
			var value = arguments[name]!.Value<int>();
			// Priority must lie in -100..100 inclusive.
			if (value is < -100 or > 100)
				throw new AiActionException(AiActionErrorCode.Invalid);
			return value;
		}

		private static bool ReadKnowledgeBool(JObject arguments, string name, bool fallback)
		{
			if (arguments.Property(name) is null)
				return fallback;
			if (arguments[name]?.Type != JTokenType.Boolean)
				throw new AiActionException(AiActionErrorCode.Invalid);
			return arguments[name]!.Value<bool>();
		}

		private static DateTime? ReadKnowledgeUtc(JObject arguments, string name, DateTime? fallback)
		{
			if (arguments.Property(name) is null)
				return fallback;
			var value = arguments[name];
			// An explicit JSON null clears the date, returning null instead of the fallback,
			// unlike an absent property.
			if (value?.Type == JTokenType.Null)
				return null;
			var text = value?.Type == JTokenType.String ? value.Value<string>() : null;
			// The text must end in 'Z' and parse with a zero offset; "12:00:00Z" style values
			// pass, while a "+02:00" suffix fails both checks.
			if (string.IsNullOrWhiteSpace(text) || !text.EndsWith('Z') ||
				!DateTimeOffset.TryParse(
					text,
					CultureInfo.InvariantCulture,
					DateTimeStyles.AssumeUniversal | DateTimeStyles.AllowWhiteSpaces,
					out var parsed) || parsed.Offset != TimeSpan.Zero)
				throw new AiActionException(AiActionErrorCode.Invalid);
			return parsed.UtcDateTime;
		}

		private static AiKnowledgeGuidelineProviderScope ReadKnowledgeProvider(
			JObject arguments,
			AiKnowledgeGuidelineProviderScope fallback)
		{
			if (arguments.Property("providerScope") is null)
				return fallback;
			// Only the two exact lowercase strings are recognised; any other value or a non-string
			// token is Invalid.
			return arguments["providerScope"]?.Type == JTokenType.String
				? arguments["providerScope"]!.Value<string>() switch
				{
					"approved-profiles" => AiKnowledgeGuidelineProviderScope.ApprovedProfiles,
					"on-premises-only" => AiKnowledgeGuidelineProviderScope.OnPremisesOnly,
					_ => throw new AiActionException(AiActionErrorCode.Invalid)
				}
				: throw new AiActionException(AiActionErrorCode.Invalid);
		}

		private static string[] ReadKnowledgeScenarios(
			JObject arguments,
			IReadOnlyList<string> fallback)
		{
			if (arguments.Property("scenarioIds") is null)
				return fallback.ToArray();
			// A present list must be an array of 1 to 12 entries.
			if (arguments["scenarioIds"] is not JArray values || values.Count is < 1 or > 12)
				throw new AiActionException(AiActionErrorCode.Invalid);
			// Non-string entries become empty strings so they go through the same supported-id
			// check instead of being dropped.
			var scenarios = values.Select(value => value.Type == JTokenType.String
				? value.Value<string>() ?? string.Empty
				: string.Empty).ToArray();
			// Every id must be supported, compared ordinally, and duplicates are rejected, so
			// ["a","a"] fails even if "a" is supported.
			if (scenarios.Any(id => !AiKnowledgeGuidelineContract.SupportedScenarioIds.Contains(
					id,
					StringComparer.Ordinal)) ||
				scenarios.Distinct(StringComparer.Ordinal).Count() != scenarios.Length)
				throw new AiActionException(AiActionErrorCode.Invalid);
			return scenarios;
		}

		// MARK: Previews


		private AiActionPreviewHandle PrepareKnowledgeGuidelineCreate(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			// Permission is checked before the document is read, so an unauthorised user learns
			// nothing about its state.
			EnsureCanManageKnowledgeGuidelines(project, user);
			EnsureKnowledgeGuidelineProperties(arguments, false);
			var document = LoadKnowledgeGuidelines(project);
			// The request carries the revision loaded here, tying the preview to that exact
			// document state.
			var replay = ParseKnowledgeGuidelineRequest(arguments, document.Revision, null);
			// Dry run only; the current UTC time from the time provider is passed in.
			var prepared = KnowledgeGuidelineEditor.PrepareSave(
				project,
				replay,
				_timeProvider.GetUtcNow().UtcDateTime);
			EnsureKnowledgeGuidelinePrepared(prepared);
			return StoreKnowledgeGuidelinePreview(
				actor,
				key,
				"project.knowledge-guideline.create",
				replay,
				prepared.Guideline,
				document,
				null,
				AiActionLocalization.PreviewCreateKnowledgeGuideline(prepared.Guideline.Title));
		}

		private AiActionPreviewHandle PrepareKnowledgeGuidelineUpdate(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			EnsureCanManageKnowledgeGuidelines(project, user);
			EnsureKnowledgeGuidelineProperties(arguments, true);
			var document = LoadKnowledgeGuidelines(project);
			var guidelineId = ReadGuid(arguments, "guidelineId");
			// The target guideline must exist in the document just loaded; otherwise NotFound.
			var existing = document.Guidelines.FirstOrDefault(item => item.Id == guidelineId)
				?? throw new AiActionException(AiActionErrorCode.NotFound);
			var replay = ParseKnowledgeGuidelineRequest(arguments, document.Revision, existing);
			var prepared = KnowledgeGuidelineEditor.PrepareSave(
				project,
				replay,
				_timeProvider.GetUtcNow().UtcDateTime);
			EnsureKnowledgeGuidelinePrepared(prepared);
			return StoreKnowledgeGuidelinePreview(
				actor,
				key,
				"project.knowledge-guideline.update",
				replay,
				prepared.Guideline,
				document,
				existing,
				AiActionLocalization.PreviewUpdateKnowledgeGuideline(prepared.Guideline.Title));
		}

		private AiActionPreviewHandle PrepareKnowledgeGuidelineDelete(
			Project project,
			User user,
			AiActionActorBinding actor,
			string key,
			JObject arguments)
		{
			EnsureCanManageKnowledgeGuidelines(project, user);
			EnsureProperties(arguments, ["guidelineId"]);
			var document = LoadKnowledgeGuidelines(project);
			var guidelineId = ReadGuid(arguments, "guidelineId");
			var existing = document.Guidelines.FirstOrDefault(item => item.Id == guidelineId)
				?? throw new AiActionException(AiActionErrorCode.NotFound);
			// The delete request pins the revision seen now, and PrepareDelete checks it can
			// succeed before any preview is stored.
			var request = new ProjectAiKnowledgeGuidelineDeleteRequest
			{
				Id = guidelineId,
				Revision = document.Revision
			};
			EnsureKnowledgeGuidelinePrepared(KnowledgeGuidelineEditor.PrepareDelete(project, request));
			// Stored arguments hold the id and the expected revision that commit replays; the
			// preview is marked DestructiveDataChange.
			return _previewStore.Prepare(new AiActionPreviewDraft(
				actor,
				"project.knowledge-guideline.delete",
				key,
				new JObject
				{
					["guidelineId"] = guidelineId,
					["expectedRevision"] = document.Revision
				},
				KnowledgeGuidelineFingerprint(document),
				KnowledgeGuidelinePreview(
					"delete",
					existing.Title,
					AiActionLocalization.PreviewDeleteKnowledgeGuideline(existing.Title),
					RuntimeWebMain.AI.Capabilities.AiActionRiskClass.DestructiveDataChange),
				PreviewLifetime));
		}

		// MARK: Commit

		private JObject CommitKnowledgeGuidelineSave(
			Project project,
			User user,
			AiActionPreviewDraft draft)
		{
			// Permission is checked again at commit rather than relying on the check made at
			// preview time.
			EnsureCanManageKnowledgeGuidelines(project, user);
			EnsureKnowledgeGuidelinesUnchanged(project, draft);
			var request = KnowledgeGuidelineRequestFromPrepared(draft.Arguments);
			var result = KnowledgeGuidelineEditor.Save(project, request);
			EnsureKnowledgeGuidelineMutation(result);
			// The guideline is read back from a fresh load so the reply reflects the stored title
			// and content version; Single throws if the saved id is absent.
			var saved = LoadKnowledgeGuidelines(project).Guidelines.Single(item => item.Id == result.Id);
			return new JObject
			{
				["message"] = result.WasCreated
					? AiActionLocalization.CreatedKnowledgeGuideline(saved.Title)
					: AiActionLocalization.UpdatedKnowledgeGuideline(saved.Title),
				["entityType"] = "project-knowledge-guideline",
				["itemId"] = saved.Id,
				["title"] = saved.Title,
				["url"] = $"/project/settings/ai-knowledge-guidelines?edit={saved.Id:D}",
				["objectVersion"] = request.Revision + 1,
				["contentVersion"] = saved.ContentVersion
			};
		}

		private JObject CommitKnowledgeGuidelineDelete(
			Project project,
			User user,
			AiActionPreviewDraft draft)
		{
			EnsureCanManageKnowledgeGuidelines(project, user);
			var document = EnsureKnowledgeGuidelinesUnchanged(project, draft);
			// Id and revision come from the stored draft, not from new input.
			var guidelineId = draft.Arguments["guidelineId"]!.Value<Guid>();
			var existing = document.Guidelines.FirstOrDefault(item => item.Id == guidelineId)
				?? throw new AiActionException(AiActionErrorCode.StaleTarget);
			var result = KnowledgeGuidelineEditor.Delete(project, new ProjectAiKnowledgeGuidelineDeleteRequest
			{
				Id = guidelineId,
				Revision = draft.Arguments["expectedRevision"]!.Value<long>()
			});
			EnsureKnowledgeGuidelineMutation(result);
			return new JObject
			{
				["message"] = AiActionLocalization.DeletedKnowledgeGuideline(existing.Title),
				["entityType"] = "project-knowledge-guideline",
				["itemId"] = guidelineId,
				["title"] = existing.Title,
				["url"] = "/project/settings/ai-knowledge-guidelines",
				["objectVersion"] = document.Revision + 1
			};
		}
	}
}
