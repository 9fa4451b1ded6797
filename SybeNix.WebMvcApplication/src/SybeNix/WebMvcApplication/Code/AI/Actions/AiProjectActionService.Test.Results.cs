/*
 * Builds the preview and commit payloads the AI tools use to update a test result, plus DTO,
 * fingerprint and error helpers for test-result attachments. For an update,
 * ReadTestResultPreparation turns raw tool arguments into a prepared request.
 * PrepareTestResultUpdate then builds a change list from that request and stores a draft holding
 * the normalized arguments and a structural fingerprint. CommitTestResultUpdate feeds those stored
 * arguments back through the same validation and refuses to write if the fingerprint no longer
 * matches. It then executes and returns a fresh objectVersion. The attachment fingerprints hash
 * the run, variant, result item, every attachment and the run state, so any change to them
 * invalidates an earlier preview.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.Persistence;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Bounded executors for project records.
///
/// Preview validates the arguments and builds a review DTO together with a
/// structural fingerprint. Commit validates the normalized arguments again and
/// rejects the write if the structure changed in the meantime.
/// </summary>
public sealed partial class AiProjectActionService
{
	/// <summary>
	/// Builds a side-effect-free review DTO for an attachment mutation.
	/// </summary>
	static JObject CreateTestResultAttachmentPreview(
		TestResultAttachmentValidation validation,
		string operation,
		string title,
		string summary,
		JArray changes,
		AiActionRiskClass risk)
	{
		// An empty change list marks the preview as unchanged and reports zero affected objects;
		// any change reports exactly one.
		return new JObject
		{
			["summary"] = summary,
			["operation"] = operation,
			["entityType"] = "test-result-attachment",
			["itemId"] = validation.Attachment.ID,
			["itemKind"] = "test-result-attachment",
			["title"] = title,
			["testRunId"] = validation.TestRun.ID,
			["plannedTestCaseVariantId"] = validation.Variant.ID,
			["changes"] = changes,
			["affectedObjectCount"] = changes.Count == 0 ? 0 : 1,
			["riskClass"] = risk.ToString(),
			["requiresExplicitCommit"] = true,
			["unchanged"] = changes.Count == 0
		};
	}

	/// <summary>
	/// Emits a before/after length change entry for a single field.
	/// </summary>
	static JObject AttachmentLengthChange(string field, int before, int after)
	{
		return new JObject { ["field"] = field, ["before"] = before, ["after"] = after };
	}

	/// <summary>
	/// Fingerprints the staged upload hash and length, the attachment set of the
	/// result, and the file name.
	/// </summary>
	static string TestResultAttachmentUploadFingerprint(
		TestResultAttachmentValidation validation,
		AiActionAttachmentContent staged)
	{
		// Adds the staged content's hash, byte length and file name to the attachment-set
		// fingerprint, so a different upload or any change to the result's attachments changes the
		// value.
		return HashFingerprint(
			TestResultAttachmentSetFingerprint(
				validation.TestRun,
				validation.Variant,
				validation.ResultItem),
			staged.Sha256,
			staged.Content.Length.ToString(CultureInfo.InvariantCulture),
			staged.FileName);
	}

	/// <summary>
	/// Structural fingerprint covering parent result, its complete visible
	/// attachment set, sizes/existence, and test-run state. This prevents a
	/// preview from being used after another session adds/removes an attachment.
	/// </summary>
	static string TestResultAttachmentFingerprint(TestResultAttachmentValidation validation)
	{
		// Unlike the upload variant, this one adds the targeted attachment's own structural
		// fingerprint to the set fingerprint.
		return HashFingerprint(
			TestResultAttachmentSetFingerprint(
				validation.TestRun,
				validation.Variant,
				validation.ResultItem),
			StructuralObjectFingerprint(validation.Attachment));
	}

	static string TestResultAttachmentSetFingerprint(
		TestRun run,
		PlannedTestCaseVariant variant,
		PlannedTestCaseResultItem item)
	{
		// Sorting by ID makes the hash independent of collection order, and a missing result item
		// is hashed as an empty attachment list. Each attachment's size and existence flag are
		// included, so a resized or vanished file changes the fingerprint even if its record is
		// otherwise the same.
		var attachmentVersions =
			(item?.Attachments ?? new SybeNix.Runtime.Code.BusinessLogic.Attachments.AttachmentCollection())
			.OrderBy(attachment => attachment.ID)
			.Select(attachment => HashFingerprint(
				StructuralObjectFingerprint(attachment),
				attachment.FileSize.ToString(CultureInfo.InvariantCulture),
				attachment.FileExists.ToString(CultureInfo.InvariantCulture)))
			.ToArray();
		// The "no-result-item" marker keeps a variant with no result item distinct from one that
		// has an item, and the run state is appended so a state change alone invalidates the
		// fingerprint.
		return HashFingerprint(
			StructuralObjectFingerprint(run),
			StructuralObjectFingerprint(variant),
			item is null ? "no-result-item" : StructuralObjectFingerprint(item),
			HashFingerprint(attachmentVersions),
			run.State.ToString());
	}

	/// <summary>
	/// Converts the shared mutation result to the complete AI DTO. It includes
	/// the run URL and object version so tool callers can present the result and
	/// chain later operations without parsing strings.
	/// </summary>
	static JObject TestResultAttachmentResult(
		TestResultAttachmentMutationResult result,
		string message,
		bool changed)
	{
		// objectVersion is computed the same way as the set fingerprint used in previews, so a
		// caller can compare it with the version a later preview reports.
		return new JObject
		{
			["message"] = message,
			["entityType"] = "test-result-attachment",
			["itemId"] = result.Attachment.ID,
			["itemKind"] = "test-result-attachment",
			["title"] = result.Attachment.UserReadableName,
			["testRunId"] = result.TestRun.ID,
			["plannedTestCaseVariantId"] = result.Variant.ID,
			["parentResultItemId"] = result.ResultItem.ID,
			["url"] = RunnerUrl(result.TestRun, result.Variant),
			["changedCount"] = changed ? 1 : 0,
			["unchanged"] = !changed,
			["createdResultItem"] = result.CreatedResultItem,
			["objectVersion"] = TestResultAttachmentSetFingerprint(
				result.TestRun,
				result.Variant,
				result.ResultItem)
		};
	}

	static string RunnerUrl(TestRun run, PlannedTestCaseVariant variant)
	{
		// For example, run 12 and variant 34 give "/project/TestRun/run/12?testCaseId=34".
		return $"/project/TestRun/run/{run.ID}?testCaseId={variant.ID}";
	}

	/// <summary>
	/// Maps service-specific codes to the nearest AI exception code.
	/// </summary>
	static void ThrowForTestResultAttachmentCode(TestResultAttachmentCode code)
	{
		// Success returns without throwing. Missing run or variant maps to EntityNotFound, Locked
		// or Concurrent maps to Conflict, and every other code falls through to InvalidArguments.
		if (code == TestResultAttachmentCode.Success)
		{
			return;
		}
		var aiCode = code switch
		{
			TestResultAttachmentCode.TestRunNotFound or
			TestResultAttachmentCode.VariantNotFound => AiActionErrorCode.EntityNotFound,
			TestResultAttachmentCode.Locked or
			TestResultAttachmentCode.Concurrent => AiActionErrorCode.Conflict,
			_ => AiActionErrorCode.InvalidArguments
		};
		throw new AiActionException(aiCode);
	}

	JObject CommitTestResultUpdate(Project project, User user, AiActionPreviewDraft draft)
	{
		// draft.Arguments holds the normalized arguments stored by PrepareTestResultUpdate, so the
		// commit repeats the full validation against current data rather than trusting the
		// preview.
		var preparation = ReadTestResultPreparation(project, user, draft.Arguments);
		if (preparation.Code != TestResultItemCode.Success ||
			preparation.TestRun is null ||
			preparation.Variant is null ||
			preparation.Request is null)
		{
			_logger.LogWarning(
				"Prepared test-result update failed commit revalidation. PlannedTestCaseVariantID='{VariantId}', ResultCode='{ResultCode}'.",
				draft.Arguments["plannedTestCaseVariantId"]?.Value<int>(),
				preparation.Code);
			ThrowForTestResultCode(preparation.Code);
		}
		// The fingerprint is recomputed from the fresh preparation and compared with the one
		// stored at preview time, so the write is refused if the run, variant or result changed in
		// between.
		EnsureStructureUnchanged(TestResultFingerprint(preparation), draft.TargetFingerprint);
		var result = TestResultMutationService.Execute(project, user, preparation);
		if (result.Code != TestResultItemCode.Success ||
			result.TestRun is null || result.Variant is null || result.ResultItem is null)
		{
			ThrowForTestResultCode(result.Code);
		}
		// Preparing the same request again after the write yields the post-write state, so
		// objectVersion matches what a new preview would fingerprint.
		var executed = TestResultMutationService.Prepare(project, user, preparation.Request);

		return new JObject
		{
			["message"] = AiActionLocalization.UpdatedTestResult(result.Variant.TitleIntelligent),
			["entityType"] = "test-result",
			["itemId"] = result.ResultItem.ID,
			["itemKind"] = "test-result",
			["title"] = result.Variant.TitleIntelligent,
			["testRunId"] = result.TestRun.ID,
			["plannedTestCaseVariantId"] = result.Variant.ID,
			["created"] = result.CreatedResultItem,
			["changedAttributeCount"] = result.ChangedAttributeCount,
			["resultDefinitionId"] = result.ResultItem.TestResultID > 0
				? result.ResultItem.TestResultID
				: JValue.CreateNull(),
			["resultDefinitionName"] = result.ResultItem.TestResult?.TitleIntelligent ??
				AiActionLocalization.NoTestResult,
			["state"] = result.TestRun.State.DeclaredName(),
			["url"] = $"/project/TestRun/run/{result.TestRun.ID}?testCaseId={result.Variant.ID}",
			["objectVersion"] = TestResultFingerprint(executed)
		};
	}

	AiActionPreviewHandle PrepareTestResultUpdate(
		Project project,
		User user,
		AiActionActorBinding actor,
		string key,
		JObject arguments)
	{
		var preparation = ReadTestResultPreparation(project, user, arguments);
		// Unlike the commit path, the preview also requires an AttributePlan, because its
		// ChangedCount feeds the promoted-attributes change entry.
		if (preparation.Code != TestResultItemCode.Success ||
			preparation.TestRun is null ||
			preparation.Variant is null ||
			preparation.Request is null ||
			preparation.AttributePlan is null)
		{
			_logger.LogWarning(
				"Test-result update failed preview validation. PlannedTestCaseVariantID='{VariantId}', ResultCode='{ResultCode}'.",
				arguments["plannedTestCaseVariantId"]?.Value<int?>(),
				preparation.Code);
			ThrowForTestResultCode(preparation.Code);
		}
		var request = preparation.Request;
		var existing = preparation.ExistingResultItem;
		var resultName = preparation.ResultDefinition?.TitleIntelligent ??
			AiActionLocalization.NoTestResult;
		// The list always holds the same four entries, whether or not a value changes. The
		// description is compared by length only, so the preview never echoes its text.
		var changes = new JArray
		{
			new JObject
			{
				["field"] = "result-status",
				["before"] = existing?.TestResult?.TitleIntelligent ??
					AiActionLocalization.NoTestResult,
				["after"] = resultName
			},
			new JObject
			{
				["field"] = "description-length",
				["before"] = existing?.DescriptionRaw?.Length ?? 0,
				["after"] = request.Description?.Length ?? 0
			},
			new JObject
			{
				["field"] = "duration-minutes",
				["before"] = Math.Round(existing?.Duration.TotalMinutes ?? 0d, 4),
				["after"] = Math.Round(request.DurationSeconds / 60d, 4)
			},
			new JObject
			{
				["field"] = "promoted-attributes",
				["before"] = 0,
				["after"] = preparation.AttributePlan.ChangedCount
			}
		};

		var preview = new JObject
		{
			["summary"] = AiActionLocalization.PreviewUpdateTestResult(
				preparation.Variant.TitleIntelligent,
				resultName),
			["operation"] = "update-result",
			["entityType"] = "test-result",
			["itemId"] = existing?.ID ?? preparation.Variant.ID,
			["itemKind"] = existing == null ? "planned-test-case-variant" : "test-result",
			["title"] = preparation.Variant.TitleIntelligent,
			["testRunId"] = preparation.TestRun.ID,
			["plannedTestCaseVariantId"] = preparation.Variant.ID,
			["createsResultItem"] = preparation.CreatesResultItem,
			["changes"] = changes,
			["affectedObjectCount"] = 1,
			["executionSemantics"] =
				"revalidate-before-commit; lock-test-run-and-variant; rollback-on-failure",
			["riskClass"] = AiActionRiskClass.ExplicitContentMutation.ToString(),
			["requiresExplicitCommit"] = true
		};
		// The draft stores normalized arguments rather than the raw ones, together with the
		// preparation's fingerprint, which is what the commit later rereads and compares.
		return _previewStore.Prepare(new AiActionPreviewDraft(
			actor,
			"project.test-result.update",
			key,
			NormalizedTestResultArguments(request),
			TestResultFingerprint(preparation),
			preview,
			PreviewLifetime));
	}

	/// <summary>
	/// Converts tool arguments into a validated test-result request and prepares
	/// it. Properties other than the expected ones are rejected.
	/// </summary>
	static TestResultItemPreparation ReadTestResultPreparation(
		Project project,
		User user,
		JObject arguments)
	{
		// Only these five properties are accepted, and the whole serialized payload must also fit
		// within AiStructuredPayloadLimit.
		RequireExactProperties(
			arguments,
			"plannedTestCaseVariantId",
			"resultDefinitionId",
			"description",
			"durationSeconds",
			"promotedFields");
		if (arguments.ToString(Formatting.None).Length > AiStructuredPayloadLimit)
		{
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		}

		var resultToken = arguments["resultDefinitionId"];
		// An explicit JSON null clears the result definition. Any other value, including an absent
		// property, goes through ReadPositiveId.
		int? resultDefinitionId = resultToken is { Type: JTokenType.Null }
			? null
			: ReadPositiveId(arguments, "resultDefinitionId");
		var description = ReadBoundedString(arguments, "description", 100000);
		var durationToken = arguments["durationSeconds"];
		// The token must be a JSON integer between 0 and 31536000 inclusive. Parsing it as long
		// first rejects huge integers, and the accepted range fits in int for the Value<int>()
		// call below.
		if (durationToken is not { Type: JTokenType.Integer } ||
			!long.TryParse(durationToken.ToString(), out var duration) || duration is < 0 or > 31536000)
		{
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		}
		// An empty array is accepted, but a missing array or one with more than AiVariantLimit
		// entries is rejected.
		var fieldsValue = arguments["promotedFields"] as JArray;
		if (fieldsValue is null || fieldsValue.Count > AiVariantLimit)
		{
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		}
		var promotedFields = fieldsValue
			.Select(ReadTestResultPromotedField)
			.ToArray();
		var request = new TestResultItemRequest(
			ReadPositiveId(arguments, "plannedTestCaseVariantId"),
			resultDefinitionId,
			description,
			durationToken.Value<int>(),
			promotedFields,
			true,
			TestLibraryAttributeAccessMode.Ai);
		return TestResultMutationService.Prepare(project, user, request);
	}

	static TestLibraryPromotedAttributeInput ReadTestResultPromotedField(JToken token)
	{
		// Each entry must be an object with exactly fieldId and value. The value may be null or a
		// string of up to 100000 characters.
		if (token is not JObject obj)
		{
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		}
		RequireExactProperties(obj, "fieldId", "value");
		var value = ReadBoundedNullableString(obj, "value", 100000);
		return new TestLibraryPromotedAttributeInput(
			ReadPositiveId(obj, "fieldId"),
			value);
	}

	static JObject NormalizedTestResultArguments(TestResultItemRequest request)
	{
		// Produces exactly the property set that ReadTestResultPreparation requires, so the stored
		// draft can be fed back unchanged at commit. A null description becomes an empty string,
		// null promoted fields become an empty array, and a missing result definition becomes JSON
		// null.
		return new JObject
		{
			["plannedTestCaseVariantId"] = request.PlannedTestCaseVariantId,
			["resultDefinitionId"] = request.ResultDefinitionId.HasValue
				? request.ResultDefinitionId.Value
				: JValue.CreateNull(),
			["description"] = request.Description ?? string.Empty,
			["durationSeconds"] = request.DurationSeconds,
			["promotedFields"] = new JArray(
				(request.PromotedFields ?? Array.Empty<TestLibraryPromotedAttributeInput>())
				.Select(field => new JObject
				{
					["fieldId"] = field.FieldId,
					["value"] = field.Value is null
						? JValue.CreateNull()
						: new JValue(field.Value)
				}))
		};
	}
}
