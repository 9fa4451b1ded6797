/*
 * Turns JSON action arguments into typed values for quality-lens and quick-test-result actions,
 * throwing AiActionException with a Validation code on malformed input. The quick-test-result flow
 * has two steps. PrepareQuickTestResultUpdate reads the arguments through
 * QuickResultMutationService.Prepare, builds a preview and stores a draft holding the normalized
 * arguments and a fingerprint. CommitQuickTestResultUpdate later re-reads that draft, checks the
 * fingerprint, executes the mutation and prepares again to report the new version. The lens
 * helpers build preview and result objects and compare a fingerprint made from the lens id and
 * version id.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.ProjectKnowledge;
using RuntimeWebMain.AI.QualityLenses;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Requirements;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Code.AI.QualityLenses;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
  private static void EnsureCanPublish(
    QualityLensVisibility visibility,
    User user)
  {
    // Only project-wide visibility needs lens-management rights, so publishing personally never
    // throws here.
    if (visibility == QualityLensVisibility.Project &&
        !QualityLensAccessPolicy.CanManageProjectLenses(user))
      throw new AiActionException(AiActionErrorCode.Forbidden);
  }

  private static ProjectKnowledgeQueryPlan ReadPlan(JToken token)
  {
    // Anything but a JSON object, including an array or a JSON null, is rejected before
    // deserialization.
    if (token is not JObject arguments)
      throw new AiActionException(AiActionErrorCode.Validation);
    ProjectKnowledgeQueryPlan? plan;
    try
    {
      plan = arguments.ToObject<ProjectKnowledgeQueryPlan>();
    }
    catch (Exception ex) when (ex is JsonException or ArgumentException)
    {
      // Only JSON and argument errors are wrapped as Validation, with the original kept as the
      // inner exception; any other exception propagates unchanged.
      throw new AiActionException(AiActionErrorCode.Validation, ex);
    }
    // A plan that deserializes but breaks the catalog's rules is rejected the same way as
    // unreadable input; a new validator and catalog are built on every call.
    if (plan is null ||
        !new ProjectKnowledgePlanValidator(
          new ProjectKnowledgeCatalog()).Validate(plan).IsValid)
      throw new AiActionException(AiActionErrorCode.Validation);
    return plan;
  }

  private static QualityLensVisibility ReadVisibility(JObject arguments) =>
    ReadEnum<QualityLensVisibility>(arguments, "visibility");
  private static string ReadLensTitle(JObject arguments)
  {
    var title = ReadTitle(arguments);
    // The 120-character limit is inclusive: a 120-character title passes and 121 fails.
    if (title.Length > 120)
      throw new AiActionException(AiActionErrorCode.Validation);
    return title;
  }
  /// <summary>
  /// Only a missing property defaults to ObjectList; an explicit JSON null is a token, so it
  /// reaches ReadEnum and fails there because it is not a string.
  /// </summary>
  private static QualityLensDisplayMode ReadDisplayMode(JObject arguments) =>
    arguments["displayMode"] is null
      ? QualityLensDisplayMode.ObjectList
      : ReadEnum<QualityLensDisplayMode>(arguments, "displayMode");
  private static T ReadEnum<T>(JObject arguments, string name)
    where T : struct, Enum
  {
    // Non-string tokens such as the number 1 yield a null raw value, which TryParse rejects.
    var raw = arguments[name]?.Type == JTokenType.String
      ? arguments[name]!.Value<string>() : null;
    // Matching ignores case, so "project" parses; IsDefined is still needed because TryParse also
    // accepts numeric text such as "42", which yields an undefined value.
    if (!Enum.TryParse<T>(raw, ignoreCase: true, out var value) ||
        !Enum.IsDefined(value))
      throw new AiActionException(AiActionErrorCode.Validation);
    return value;
  }
  private static Guid ReadGuid(JObject arguments, string name)
  {
    var token = arguments[name];
    // A GUID is accepted either as parseable text or as a native Guid token; anything else becomes
    // Guid.Empty.
    var value = token?.Type == JTokenType.String &&
      Guid.TryParse(token.Value<string>(), out var guid) ? guid :
      token?.Type == JTokenType.Guid ? token.Value<Guid>() : Guid.Empty;
    // An empty GUID is rejected just like a missing or unparseable one.
    if (value == Guid.Empty) throw new AiActionException(AiActionErrorCode.Validation);
    return value;
  }
  /// <summary>
  /// A lens preview always reports exactly one affected object and always demands an explicit
  /// commit.
  /// </summary>
  private static JObject CreateLensPreview(
    string operation,
    string title,
    QualityLensVisibility visibility,
    string summary,
    AiActionRiskClass riskClass) => new()
    {
      ["summary"] = summary,
      ["operation"] = operation,
      ["entityType"] = "quality-lens",
      ["title"] = title,
      ["visibility"] = visibility.ToString(),
      ["affectedObjectCount"] = 1,
      ["riskClass"] = riskClass.ToString(),
      ["requiresExplicitCommit"] = true
    };
  /// <summary>
  /// Null before or after values become JSON nulls in the change entry.
  /// </summary>
  private static JObject Change(string field, string? before, string? after) => new()
  {
    ["field"] = field, ["before"] = before, ["after"] = after
  };
  private static string VisibilityText(QualityLensVisibility visibility) =>
    visibility == QualityLensVisibility.Project
      ? QualityLensLocalization.Project : QualityLensLocalization.Personal;
  /// <summary>
  /// The "N" format writes each GUID as 32 hex digits without hyphens, so saving a new version of
  /// the same lens changes the fingerprint.
  /// </summary>
  private static string LensFingerprint(QualityLensDefinition lens) =>
    $"quality-lens:{lens.LensId:N}:{lens.VersionId:N}";
  private static void EnsureTargetUnchanged(
    QualityLensDefinition lens,
    string expected)
  {
    // An ordinal mismatch means the lens id or version differs from the one the preview saw, and
    // it is reported as TargetChanged.
    if (!string.Equals(LensFingerprint(lens), expected, StringComparison.Ordinal))
      throw new AiActionException(AiActionErrorCode.TargetChanged);
  }
  private static JObject LensResult(QualityLensDefinition lens, string message) => new()
  {
    ["message"] = message,
    ["entityType"] = "quality-lens",
    ["lensId"] = lens.LensId,
    ["title"] = lens.Title,
    ["visibility"] = lens.Visibility.ToString(),
    ["url"] = $"/project/quality-lenses/{lens.LensId:N}",
    ["objectVersion"] = lens.VersionId
  };

  private JObject CommitQuickTestResultUpdate(
    Project project,
    User user,
    AiActionPreviewDraft draft)
  {
    // The preparation is rebuilt from the draft's arguments, which the preview stores in
    // normalized form, so the commit is validated against the current project state again.
    var preparation = ReadQuickTestResultPreparation(project, user, draft.Arguments);
    if (preparation.Code != QuickTestResultCode.Success ||
        preparation.TestRun is null || preparation.Variant is null ||
        preparation.Request is null)
    {
      _logger.LogWarning(
        "Prepared quick-test result update failed commit revalidation. PlannedTestCaseVariantID='{VariantId}', ResultCode='{ResultCode}'.",
        draft.Arguments["plannedTestCaseVariantId"]?.Value<int>(),
        preparation.Code);
      // Maps the failed preparation code to the matching action exception.
      ThrowForQuickTestResultCode(preparation.Code);
    }
    // Compares the recomputed fingerprint with the one captured at preview, so a commit is refused
    // if the run or variant changed in between.
    EnsureStructureUnchanged(
      QuickTestResultFingerprint(preparation), draft.TargetFingerprint);
    QuickTestResultResult result;
    try
    {
      // The mutation runs with two null trailing arguments; a failure is logged with the run and
      // variant ids and rethrown with its stack trace intact.
      result = QuickResultMutationService.Execute(
        project, user, preparation, null, null);
    }
    catch (Exception ex)
    {
      _logger.LogError(
        ex,
        "Quick-test result commit failed. TestRunID='{TestRunId}', PlannedTestCaseVariantID='{VariantId}'.",
        preparation.TestRun.ID,
        preparation.Variant.ID);
      throw;
    }
    // A result reporting success but missing its run, variant or result item is treated as a
    // failure.
    if (result.Code != QuickTestResultCode.Success ||
        result.TestRun is null || result.Variant is null ||
        result.ResultItem is null)
      ThrowForQuickTestResultCode(result.Code);
    // Preparing again after the write makes objectVersion reflect the committed state rather than
    // the state seen before it.
    var verified = QuickResultMutationService.Prepare(
      project, user, preparation.Request);
    return new()
    {
      ["message"] = AiActionLocalization.UpdatedQuickTestResult(
        result.Variant.TitleIntelligent),
      ["entityType"] = "test-result-detail",
      ["itemId"] = result.ResultItem.ID,
      ["itemKind"] = "test-result",
      ["title"] = result.Variant.TitleIntelligent,
      ["testRunId"] = result.TestRun.ID,
      ["plannedTestCaseVariantId"] = result.Variant.ID,
      ["detailResultItemIds"] = new JArray(result.DetailResultItemIds),
      ["created"] = result.CreatedResultItem,
      ["changedRowCount"] = result.ChangedRowCount,
      ["changedCellCount"] = result.ChangedCellCount,
      ["changedAttributeCount"] = result.ChangedAttributeCount,
      ["resultDefinitionId"] = result.ResultItem.TestResultID > 0
        ? result.ResultItem.TestResultID : JValue.CreateNull(),
      ["resultDefinitionName"] = result.ResultItem.TestResult?.TitleIntelligent
        ?? AiActionLocalization.NoTestResult,
      ["state"] = result.TestRun.State.DeclaredName(),
      ["url"] = $"/project/TestRun/run/{result.TestRun.ID}?testCaseId={result.Variant.ID}",
      ["objectVersion"] = QuickTestResultFingerprint(verified)
    };
  }

  private AiActionPreviewHandle PrepareQuickTestResultUpdate(
    Project project,
    User user,
    AiActionActorBinding actor,
    string key,
    JObject arguments)
  {
    var preparation = ReadQuickTestResultPreparation(project, user, arguments);
    // Unlike the commit, the preview also requires the attribute plan, because its changed count
    // feeds the change list.
    if (preparation.Code != QuickTestResultCode.Success ||
        preparation.TestRun is null || preparation.Variant is null ||
        preparation.Request is null || preparation.AttributePlan is null)
    {
      _logger.LogWarning(
        "Quick-test result update failed preview validation. PlannedTestCaseVariantID='{VariantId}', ResultCode='{ResultCode}'.",
        arguments["plannedTestCaseVariantId"]?.Value<int>(),
        preparation.Code);
      ThrowForQuickTestResultCode(preparation.Code);
    }
    // A null existing item means the commit will create one, so itemId falls back to the variant
    // id and itemKind says so.
    var existing = preparation.ExistingResultItem;
    var resultTitle = preparation.ExpectedResultDefinition?.TitleIntelligent
      ?? AiActionLocalization.NoTestResult;
    var preview = new JObject
    {
      ["summary"] = AiActionLocalization.PreviewUpdateQuickTestResult(
        preparation.Variant.TitleIntelligent, resultTitle,
        preparation.ChangedRowCount, preparation.ChangedCellCount),
      ["operation"] = "update-quick-result",
      ["entityType"] = "test-result-detail",
      ["itemId"] = existing?.ID ?? preparation.Variant.ID,
      ["itemKind"] = existing is null ? "planned-test-case-variant" : "test-result",
      ["title"] = preparation.Variant.TitleIntelligent,
      ["testRunId"] = preparation.TestRun.ID,
      ["plannedTestCaseVariantId"] = preparation.Variant.ID,
      ["createsResultItem"] = preparation.CreatesResultItem,
      ["changes"] = new JArray
      {
        Change("quick-result-status",
          existing?.TestResult?.TitleIntelligent ?? AiActionLocalization.NoTestResult,
          resultTitle),
        Change("quick-result-rows", "0", preparation.ChangedRowCount.ToString()),
        Change("quick-result-cells", "0", preparation.ChangedCellCount.ToString()),
        Change("duration-minutes",
          Math.Round(existing?.Duration.TotalMinutes ?? 0, 4).ToString(
            CultureInfo.InvariantCulture),
          Math.Round(preparation.Request.DurationSeconds / 60.0, 4).ToString(
            CultureInfo.InvariantCulture)),
        Change("promoted-attributes", "0",
          preparation.AttributePlan.ChangedCount.ToString())
      },
      ["affectedObjectCount"] = 1 + (preparation.Rows?.Count ?? 0),
      ["executionSemantics"] =
        "revalidate-before-commit; lock-test-run-and-variant; synchronous-cumulation; rollback-on-failure",
      ["riskClass"] = AiActionRiskClass.Medium.ToString(),
      ["requiresExplicitCommit"] = true
    };
    // The stored draft keeps the normalized request rather than the raw arguments, plus the
    // fingerprint that the commit will compare.
    return _previewStore.Prepare(new AiActionPreviewDraft(
      actor, "project.quick-test-result.update", key,
      NormalizedQuickTestResultArguments(preparation.Request),
      QuickTestResultFingerprint(preparation), preview, PreviewLifetime));
  }

  private static QuickTestResultPreparation ReadQuickTestResultPreparation(
    Project project,
    User user,
    JObject arguments)
  {
    RequireExactProperties(arguments,
      "plannedTestCaseVariantId", "rows", "durationSeconds", "promotedFields");
    // The size limit is measured on the compact JSON text, so whitespace in the original payload
    // does not count.
    if (arguments.ToString(Formatting.None).Length > AiStructuredPayloadLimit)
      throw new AiActionException(AiActionErrorCode.Validation);
    if (arguments["rows"] is not JArray { Count: <= AiQuickRowLimit } rowArray ||
        arguments["promotedFields"] is not JArray { Count: <= AiVariantLimit } promotedArray)
      throw new AiActionException(AiActionErrorCode.Validation);
    var durationToken = arguments["durationSeconds"];
    // Only JSON integers are accepted, so 1.5 or the string "60" fails; the range runs from 0 to
    // 31,536,000, which is 365 days in seconds.
    if (durationToken is null ||
        durationToken.Type != JTokenType.Integer ||
        !long.TryParse(durationToken.ToString(), out var duration) || duration is < 0 or > 31_536_000)
      throw new AiActionException(AiActionErrorCode.Validation);
    var rows = rowArray.Select(ReadQuickRow).ToArray();
    // Each row may hold 50 cells, but the total across all rows is capped at 5,000, so 101 rows of
    // 50 cells would fail here.
    if (rows.Sum(row => row.Cells?.Count ?? 0) > 5_000)
      throw new AiActionException(AiActionErrorCode.Validation);
    var promotedFields = promotedArray.Select(ReadTestResultPromotedField).ToArray();
    // Reading the duration as int is safe because the upper bound checked above fits in an int.
    return QuickResultMutationService.Prepare(project, user, new QuickTestResultRequest(
      ReadPositiveId(arguments, "plannedTestCaseVariantId"), rows,
      durationToken.Value<int>(), promotedFields,
      TestLibraryAttributeAccessMode.Ai, null));
  }

  private static QuickTestRowInput ReadQuickRow(JToken token)
  {
    if (token is not JObject obj)
      throw new AiActionException(AiActionErrorCode.Validation);
    // Each row must carry exactly rowId and cells, with at most 50 cells.
    RequireExactProperties(obj, "rowId", "cells");
    if (obj["cells"] is not JArray { Count: <= 50 } cells)
      throw new AiActionException(AiActionErrorCode.Validation);
    return new(ReadPositiveId(obj, "rowId"), cells.Select(ReadQuickResultCell).ToArray());
  }

  private static QuickTestCellInput ReadQuickResultCell(JToken token)
  {
    if (token is not JObject obj)
      throw new AiActionException(AiActionErrorCode.Validation);
    RequireExactProperties(obj, "fieldId", "value");
    var value = obj["value"];
    // Only null, boolean, integer and string values pass; floats, arrays and objects are rejected.
    if (value?.Type is not (JTokenType.Null or JTokenType.Boolean or JTokenType.Integer or JTokenType.String))
      throw new AiActionException(AiActionErrorCode.Validation);
    // Integers are kept as long, so a value beyond the long range is rejected, and strings are
    // passed to ReadBoundedString with a 100,000 limit.
    object? raw = value.Type switch
    {
      JTokenType.Null => null,
      JTokenType.Boolean => value.Value<bool>(),
      JTokenType.Integer => long.TryParse(value.ToString(), out var number) ? number : throw new AiActionException(AiActionErrorCode.Validation),
      _ => ReadBoundedString(obj, "value", 100_000)
    };
    return new(ReadPositiveId(obj, "fieldId"), raw);
  }
}
