/*
 * Creates test runs from AI requests in two phases: preview and commit. The preview phase strictly
 * parses the JSON arguments into a TestRunCreationRequest, has TestRunCreationService prepare it,
 * and stores a preview draft. That draft holds normalized arguments, a summary and a structural
 * fingerprint. The commit phase re-reads the stored arguments, prepares again against current
 * data, and checks the fingerprint before and, for data-row selections, during execution. Service
 * result codes become AiActionErrorCode values through the two mapping helpers, and
 * TestResultFingerprint hashes the state a test-result item change depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Builds one hash from the run, the variant, the existing result item, the end-user-selectable
    /// result definitions and the promoted attribute changes with their previous values. It also
    /// hashes the run state and the project's allow-empty-results setting, so a change in any of
    /// these gives a different value.
    /// </summary>
    private static string TestResultFingerprint(
        TestResultItemPreparation preparation)
    {
        // A fixed placeholder keeps the component count the same whether or not a result item
        // exists.
        string existingItem = preparation.ExistingResultItem is null
            ? "no-result-item"
            : StructuralObjectFingerprint(preparation.ExistingResultItem);
        // A missing attribute plan hashes as an empty change list, and sorting by field ID makes
        // the hash independent of change order.
        string promotedValues = HashFingerprint(
            (preparation.AttributePlan?.Changes ?? [])
            .OrderBy(change => change.Field.ID)
            .Select(change => HashFingerprint(
                StructuralObjectFingerprint(change.Field),
                change.PreviousValue))
            .ToArray());
        // Null entries and definitions not selectable by end users are skipped, and sorting by ID
        // keeps the hash stable however the manager orders its results.
        string[] definitions = preparation.TestRun.Project.TestResultManager
            .GetAllTestResults()
            .Where(result => result?.IsSelectableByEndUser == true)
            .OrderBy(result => result.ID)
            .Select(StructuralObjectFingerprint)
            .ToArray();
        // Invariant culture keeps the setting's text, and with it the hash, the same on any server
        // culture.
        return HashFingerprint(
            StructuralObjectFingerprint(preparation.TestRun),
            StructuralObjectFingerprint(preparation.Variant),
            existingItem,
            HashFingerprint(definitions),
            promotedValues,
            preparation.TestRun.State.ToString(),
            preparation.TestRun.Project.Settings
                .TestRunAllowEmptyResults
                .ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Only the two not-found-or-denied codes become ForeignOrNoAccess, and every other code
    /// becomes InvalidArguments.
    /// </summary>
    private static void ThrowForTestResultCode(TestResultItemCode code) =>
        throw new AiActionException(code is
            TestResultItemCode.TargetNotFoundOrDenied or
            TestResultItemCode.ResultDefinitionNotFoundOrDenied
                ? AiActionErrorCode.ForeignOrNoAccess
                : AiActionErrorCode.InvalidArguments);

    /// <summary>
    /// draft.Arguments are the normalized arguments stored at preview, and they are parsed and
    /// prepared again here because project data may have changed since then.
    /// </summary>
    private JObject CommitTestRunCreation(
        Project project,
        User user,
        AiActionPreviewDraft draft)
    {
        TestRunCreationPreparation prepared = ReadTestRunCreationPreparation(project, user, draft.Arguments);
        // ThrowForTestRunCreationCode always throws, so past this block the code is Prepared and
        // TestPlan, Request and Impact are non-null.
        if (prepared.Code != TestRunCreationCode.Prepared
            || prepared.TestPlan is null
            || prepared.Request is null
            || prepared.Impact is null)
        {
            _logger.LogWarning(
                "Prepared test-run creation failed commit revalidation. TestPlanID='{TestPlanId}', CreationCode='{CreationCode}'.",
                draft.Arguments["testPlanId"]?.Value<int>(),
                prepared.Code);
            // At commit, an invalid data-row selection is reported as StaleObject, whereas the
            // generic mapping used at preview turns it into InvalidArguments.
            if (prepared.Code == TestRunCreationCode.DataRowSelectionInvalid)
            {
                throw new AiActionException(AiActionErrorCode.StaleObject);
            }
            ThrowForTestRunCreationCode(prepared.Code);
        }
        // Compares the fingerprint computed from current state with the one stored when the
        // preview was made.
        EnsureStructureUnchanged(TestRunCreationFingerprint(project, prepared), draft.TargetFingerprint);
        // The re-check callback is passed only when data rows are selected, and it fingerprints
        // whatever preparation Execute hands it.
        var created = TestRunCreationService.Execute(
            project,
            user,
            prepared,
            isAiAssisted: false,
            assertPrepared: prepared.DataRows is null
                ? null
                : current => EnsureStructureUnchanged(TestRunCreationFingerprint(project, current), draft.TargetFingerprint));
        // Execution can still fail after a successful revalidation, so its result codes go through
        // the same checks and mappings.
        if (created.Code != TestRunCreationCode.Prepared
            || created.TestRun is null
            || created.Impact is null)
        {
            _logger.LogWarning(
                "Prepared test-run creation failed during locked execution. TestPlanID='{TestPlanId}', CreationCode='{CreationCode}'.",
                prepared.TestPlan.ID,
                created.Code);
            if (created.Code == TestRunCreationCode.DataRowSelectionInvalid)
            {
                throw new AiActionException(AiActionErrorCode.StaleObject);
            }
            ThrowForTestRunCreationCode(created.Code);
        }

        var run = created.TestRun;
        // The execution mode from the request picks the returned URL: OpenForExecution links to
        // the run page, and any other mode links to the details page.
        TestRunCreationExecutionMode mode = prepared.Request.ExecutionMode;
        // objectVersion carries the new run's fingerprint for actions that target this run later.
        return new JObject
        {
            ["message"] = AiActionLocalization.CreatedTestRun(run.TitleIntelligent),
            ["entityType"] = "test-run",
            ["itemId"] = run.ID,
            ["itemKind"] = "test-run",
            ["title"] = run.TitleIntelligent,
            ["state"] = run.State.DeclaredName(),
            ["executionMode"] = mode.DeclaredName(),
            ["impact"] = TestRunCreationImpactJson(created.Impact),
            ["createdUnitCount"] = created.CreatedUnitCount,
            ["createdCaseCount"] = created.CreatedCaseCount,
            ["createdVariantCount"] = created.CreatedVariantCount,
            ["url"] = mode == TestRunCreationExecutionMode.OpenForExecution
                ? $"/project/TestRun/run/{run.ID}"
                : $"/project/TestRun/details/{run.ID}",
            ["objectVersion"] = TestRunFingerprint(run)
        };
    }

    /// <summary>
    /// Validates the arguments and builds a summary without creating anything, then stores a draft
    /// keyed by actor and key for a later explicit commit.
    /// </summary>
    private AiActionPreviewHandle PrepareTestRunCreation(
        Project project,
        User user,
        AiActionActorBinding actor,
        string key,
        JObject arguments)
    {
        TestRunCreationPreparation prepared;
        try
        {
            prepared = ReadTestRunCreationPreparation(project, user, arguments);
        }
        catch (AiActionException ex)
        {
            // Only property names and JSON token types are logged, never argument values, before
            // the exception is rethrown unchanged.
            _logger.LogWarning(
                ex,
                "Could not read test-run creation arguments during preview. TokenShapes='{TokenShapes}'.",
                string.Join(", ", arguments.Properties().Select(property => $"{property.Name}:{property.Value.Type}")));
            throw;
        }
        // Preview has no StaleObject special case, so every failure code goes through the generic
        // mapping.
        if (prepared.Code != TestRunCreationCode.Prepared
            || prepared.TestPlan is null
            || prepared.Request is null
            || prepared.Impact is null)
        {
            _logger.LogWarning(
                "Test-run creation failed preview validation. TestPlanID='{TestPlanId}', CreationCode='{CreationCode}'.",
                arguments["testPlanId"]?.Value<int>(),
                prepared.Code);
            ThrowForTestRunCreationCode(prepared.Code);
        }

        TestRunCreationRequest request = prepared.Request;
        TestRunCreationImpact impact = prepared.Impact;
        // affectedObjectCount counts the run itself plus units, effective cases and effective
        // variants. For example, 2 units, 5 cases and 8 variants give 1 + 2 + 5 + 8 = 16.
        JObject preview = new JObject
        {
            ["summary"] = AiActionLocalization.PreviewCreateTestRun(
                request.Title,
                prepared.TestPlan.TitleIntelligent,
                request.Environment,
                impact.EffectiveCaseCount,
                impact.EffectiveVariantCount),
            ["operation"] = "create",
            ["entityType"] = "test-run",
            ["itemId"] = prepared.TestPlan.ID,
            ["itemKind"] = TestPlanEntityType,
            ["title"] = request.Title,
            ["environment"] = request.Environment,
            ["executionMode"] = request.ExecutionMode.DeclaredName(),
            ["impact"] = TestRunCreationImpactJson(impact),
            ["affectedObjectCount"] = 1 + impact.UnitCount + impact.EffectiveCaseCount + impact.EffectiveVariantCount,
            ["executionSemantics"] = "revalidate-before-commit; lock-test-plan; create-unstarted-run; copy-selection; rollback-on-failure",
            ["riskClass"] = AiActionRiskClass.WorkflowTransition.ToString(),
            ["requiresExplicitCommit"] = true
        };
        // The summary shows only the row count, while the normalized arguments keep the full row
        // IDs.
        if (request.DataRows is TestRunDataRowSelection rowSelection)
        {
            preview["dataRows"] = new JObject
            {
                ["plannedVariantId"] = rowSelection.PlannedVariantId,
                ["dataSetId"] = rowSelection.DataSetId.ToString("D"),
                ["rowCount"] = rowSelection.RowIds.Length
            };
        }

        // The normalized arguments and the fingerprint stored here are what CommitTestRunCreation
        // later re-reads and compares against.
        return _previewStore.Prepare(new AiActionPreviewDraft(
            actor,
            "project.test-run.create",
            key,
            NormalizedTestRunCreationArguments(request),
            TestRunCreationFingerprint(project, prepared),
            preview,
            PreviewLifetime));
    }

    private static TestRunCreationPreparation ReadTestRunCreationPreparation(
        Project project,
        User user,
        JObject arguments)
    {
        // All eight of these properties are required, and dataRows is the single optional one.
        string[] properties =
        [
            "testPlanId",
            "title",
            "environment",
            "caseSelectionMode",
            "plannedTestCaseIds",
            "variantSelectionMode",
            "testCaseVariantIds",
            "executionMode"
        ];
        // The allowed set includes dataRows only when the key is present, so one exact-property
        // check covers both argument shapes.
        RequireExactProperties(
            arguments,
            arguments.ContainsKey("dataRows") ? [.. properties, "dataRows"] : properties);
        // Title and environment are limited to 500 characters, and each ID list to AiQuickRowLimit
        // entries.
        return TestRunCreationService.Prepare(
            project,
            user,
            new TestRunCreationRequest(
                ReadPositiveId(arguments, "testPlanId"),
                ReadBoundedString(arguments, "title", 500),
                ReadNullableBoundedString(arguments, "environment", 500),
                ReadTestRunCreationEnum<TestRunCreationSelectionMode>(arguments, "caseSelectionMode"),
                ReadTestRunCreationIds(arguments, "plannedTestCaseIds", AiQuickRowLimit),
                ReadTestRunCreationEnum<TestRunCreationSelectionMode>(arguments, "variantSelectionMode"),
                ReadTestRunCreationIds(arguments, "testCaseVariantIds", AiQuickRowLimit),
                ReadTestRunCreationEnum<TestRunCreationExecutionMode>(arguments, "executionMode"),
                ReadTestRunDataRows(arguments["dataRows"])));
    }

    /// <summary>
    /// Returns null when dataRows is absent or JSON null. Otherwise the value must be an object
    /// with exactly the four listed properties.
    /// </summary>
    private static TestRunDataRowSelection? ReadTestRunDataRows(JToken? token)
    {
        if (token is null || token.Type == JTokenType.Null)
        {
            return null;
        }
        if (token is not JObject rows)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        RequireExactProperties(rows, "plannedVariantId", "dataSetId", "expectedRevision", "rowIds");
        // One to thirty row IDs are accepted, so an empty array is rejected rather than treated as
        // no selection.
        if (rows["rowIds"] is not JArray array || array.Count is < 1 or > 30)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        var ids = new List<Guid>(array.Count);
        foreach (JToken value in array)
        {
            // Each entry must be a JSON string holding a parsable, non-empty GUID.
            if (value.Type != JTokenType.String
                || !Guid.TryParse(value.Value<string>(), out Guid rowId)
                || rowId == Guid.Empty)
            {
                throw new AiActionException(AiActionErrorCode.InvalidArguments);
            }
            ids.Add(rowId);
        }
        // Duplicate rows are rejected rather than collapsed, and the given order is kept.
        if (ids.Distinct().Count() != ids.Count)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // expectedRevision is limited to 64 characters.
        return new TestRunDataRowSelection(
            ReadPositiveId(rows, "plannedVariantId"),
            ReadGuid(rows, "dataSetId"),
            ReadBoundedString(rows, "expectedRevision", 64),
            ids.ToArray());
    }

    /// <summary>
    /// The key must be present: a missing key gives a null token, fails the string check and
    /// throws, while an explicit JSON null returns null. An empty string passes.
    /// </summary>
    private static string? ReadNullableBoundedString(JObject arguments, string name, int maximumLength)
    {
        JToken? token = arguments[name];
        if (token?.Type == JTokenType.Null)
        {
            return null;
        }
        if (token?.Type != JTokenType.String)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        string? value = token.Value<string>();
        if (value?.Length > maximumLength)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        return value;
    }

    private static T ReadTestRunCreationEnum<T>(JObject arguments, string name)
        where T : struct, Enum
    {
        // Matching is case-sensitive. Enum.TryParse also accepts numeric strings, and IsDefined
        // rejects those without a named member, so "99" fails unless 99 is defined.
        if (arguments[name]?.Type != JTokenType.String
            || !Enum.TryParse(arguments[name]!.Value<string>(), ignoreCase: false, out T value)
            || !Enum.IsDefined(value))
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        return value;
    }

    private static int[] ReadTestRunCreationIds(JObject arguments, string name, int maximumCount)
    {
        // An empty array is allowed. Each entry must be an integer token from 1 to int.MaxValue,
        // and reading it through long rejects larger values instead of overflowing.
        if (arguments[name] is not JArray array
            || array.Count > maximumCount
            || array.Any(value => value.Type != JTokenType.Integer || !long.TryParse(value.ToString(), out var id) || id is <= 0 or > int.MaxValue))
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        // IDs are returned in ascending order, so [5, 3] becomes [3, 5].
        int[] ids = array
            .Select(value => value.Value<int>())
            .Distinct()
            .Order()
            .ToArray();
        // A shorter result means duplicates, so [3, 3] shrinks to [3] and is rejected.
        if (ids.Length != array.Count)
        {
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        }
        return ids;
    }

    /// <summary>
    /// Not-found-or-denied codes become ForeignOrNoAccess, an active-run conflict becomes
    /// IllegalTransition, and everything else becomes InvalidArguments.
    /// </summary>
    private static void ThrowForTestRunCreationCode(TestRunCreationCode code)
    {
        throw new AiActionException(code switch
        {
            TestRunCreationCode.TargetNotFoundOrDenied or
                TestRunCreationCode.CaseNotFoundOrDenied or
                TestRunCreationCode.VariantNotFoundOrDenied =>
                    AiActionErrorCode.ForeignOrNoAccess,
            TestRunCreationCode.ActiveRunConflict =>
                AiActionErrorCode.IllegalTransition,
            _ => AiActionErrorCode.InvalidArguments
        });
    }

    /// <summary>
    /// Preview and commit share this impact shape.
    /// </summary>
    private static JObject TestRunCreationImpactJson(TestRunCreationImpact impact) => new()
    {
        ["unitCount"] = impact.UnitCount,
        ["selectedCaseCount"] = impact.SelectedCaseCount,
        ["effectiveCaseCount"] = impact.EffectiveCaseCount,
        ["filteredOutCaseCount"] = impact.FilteredOutCaseCount,
        ["selectedVariantCombinationCount"] = impact.SelectedVariantCombinationCount,
        ["effectiveVariantCount"] = impact.EffectiveVariantCount
    };

    /// <summary>
    /// Rebuilds the arguments from the parsed request, so the draft holds sorted, duplicate-free
    /// IDs and canonical GUID text.
    /// </summary>
    private static JObject NormalizedTestRunCreationArguments(TestRunCreationRequest request)
    {
        var value = new JObject
        {
            ["testPlanId"] = request.TestPlanId,
            ["title"] = request.Title,
            ["environment"] = request.Environment,
            ["caseSelectionMode"] = request.CaseSelectionMode.ToString(),
            ["plannedTestCaseIds"] = new JArray(request.PlannedTestCaseIds),
            ["variantSelectionMode"] = request.VariantSelectionMode.ToString(),
            ["testCaseVariantIds"] = new JArray(request.TestCaseVariantIds),
            ["executionMode"] = request.ExecutionMode.DeclaredName()
        };
        // dataRows is written only when a selection exists, matching the optional key that
        // ReadTestRunCreationPreparation accepts.
        if (request.DataRows is TestRunDataRowSelection rows)
        {
            value["dataRows"] = new JObject
            {
                ["plannedVariantId"] = rows.PlannedVariantId,
                ["dataSetId"] = rows.DataSetId.ToString("D"),
                ["expectedRevision"] = rows.ExpectedRevision,
                ["rowIds"] = new JArray(rows.RowIds.Select(row => row.ToString("D")))
            };
        }
        return value;
    }
}
