/*
 * Turns AI action arguments into canonical JSON and fingerprints for quick test results, and
 * prepares and commits AI actions that create regression-suite test runs and release contexts.
 * Preview methods check the arguments, ask the business service to prepare the change, and store a
 * draft in the preview store. Each draft holds normalized arguments, a target fingerprint and a
 * summary. Commit reads those normalized arguments back from the draft and creates the run,
 * handing the service a callback that compares a fresh fingerprint with the stored one. Service
 * exceptions and failure codes are mapped to AiActionException error codes.
 */
using System.Globalization;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ProjectSettings;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Rebuilds the request as a fixed-shape JObject. Null Rows, Cells or PromotedFields become
    /// empty arrays, and null values become explicit JSON nulls, so equal requests give equal JSON.
    /// Cell values go through JToken.FromObject and can be any serializable shape. Promoted field
    /// values are wrapped directly in a JValue.
    /// </summary>
    private static JObject NormalizedQuickTestResultArguments(QuickTestResultRequest request)
    {
        return new JObject
        {
            ["plannedTestCaseVariantId"] = request.PlannedTestCaseVariantId,
            ["rows"] = new JArray((request.Rows ?? []).Select(row => new JObject
            {
                ["rowId"] = row.RowId,
                ["cells"] = new JArray((row.Cells ?? []).Select(cell => new JObject
                {
                    ["fieldId"] = cell.FieldId,
                    ["value"] = cell.Value == null ? JValue.CreateNull() : JToken.FromObject(cell.Value),
                }))
            })),
            ["durationSeconds"] = request.DurationSeconds,
            ["promotedFields"] = new JArray((request.PromotedFields ?? []).Select(field => new JObject
            {
                ["fieldId"] = field.FieldId,
                ["value"] = field.Value == null ? JValue.CreateNull() : new JValue(field.Value),
            })),
        };
    }

    /// <summary>
    /// Folds everything that can affect applying a quick result into one hash: the run, variant,
    /// existing result item, style and its fields, planned rows with their cells and detail items,
    /// previous values of promoted fields, every project test result, the run state and the
    /// store-only-when-changed setting.
    /// </summary>
    private static string QuickTestResultFingerprint(QuickTestResultPreparation preparation)
    {
        var project = preparation.TestRun.Project;
        var style = preparation.Variant.PlannedTestCase.QuickStyle;
        var item = preparation.ExistingResultItem;
        // Each collection is sorted by ID before hashing, so the order in which items are
        // enumerated never changes the fingerprint.
        var fieldFingerprints = style.Fields.OrderBy(field => field.ID).Select(QuickFieldFingerprint).ToArray();
        // Each row hashes its own structure, its ordered cells and, if present, its detail item
        // with ordered cells. A missing detail item contributes the literal "no-detail" so that
        // position is never empty.
        var rowFingerprints = preparation.Variant.PlannedQuickRows.OrderBy(row => row.ID).Select(row =>
            HashFingerprint(
                StructuralObjectFingerprint(row),
                HashFingerprint(row.PlannedCells.OrderBy(cell => cell.ID).Select(StructuralObjectFingerprint).ToArray()),
                row.DetailResultItem == null
                    ? "no-detail"
                    : HashFingerprint(
                        StructuralObjectFingerprint(row.DetailResultItem),
                        HashFingerprint(row.DetailResultItem.Cells.OrderBy(cell => cell.ID).Select(StructuralObjectFingerprint).ToArray()))))
            .ToArray();
        // When there is no attribute plan or it has no changes, this is the hash of an empty
        // array. It still fills its position in the final hash.
        var promotedFingerprint = HashFingerprint((preparation.AttributePlan?.Changes ?? [])
            .OrderBy(change => change.Field.ID)
            .Select(change => HashFingerprint(StructuralObjectFingerprint(change.Field), change.PreviousValue))
            .ToArray());
        // Null results are dropped. Because every remaining project test result is included, a
        // change to any of them changes the fingerprint.
        var resultFingerprints = project.TestResultManager.GetAllTestResults().Where(result => result != null).OrderBy(result => result.ID).Select(result => StructuralObjectFingerprint(result)).ToArray();
        // Absent parts use fixed placeholders such as "no-result-item", and the setting is
        // formatted with the invariant culture, so the same state always produces the same string.
        return HashFingerprint(
            StructuralObjectFingerprint(preparation.TestRun),
            StructuralObjectFingerprint(preparation.Variant),
            item == null ? "no-result-item" : StructuralObjectFingerprint(item),
            StructuralObjectFingerprint(style),
            HashFingerprint(fieldFingerprints),
            HashFingerprint(rowFingerprints),
            HashFingerprint(resultFingerprints),
            promotedFingerprint,
            preparation.TestRun.State.ToString(),
            project.Settings.TestRunStoreOnlyWhenTestResultChanged.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Adds provider-specific configuration to the field's structural hash. Numeric providers add
    /// min and max, so 0 and 10 give "0|10". Drop-down providers add the enterable flag and the
    /// items joined by a separator character. Checkbox providers add their three mapped results.
    /// Any other provider adds an empty string.
    /// </summary>
    private static string QuickFieldFingerprint(SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.QuickStyleField field)
    {
        string configuration = field.FieldInfo switch
        {
            SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders.QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown numeric
                => $"{numeric.MinValue}|{numeric.MaxValue}",
            SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders.QuickStyleFieldPropertyGridProviderGenericDropDownList dropDown
                => $"{dropDown.TextEnterable}|{string.Join('\u001F', dropDown.DropDownItems)}",
            SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders.QuickStyleFieldPropertyGridProviderResultAsCheckBox check
                => $"{check.CheckedTestResult}|{check.UncheckedTestResult}|{check.IndeterminateTestResult}",
            _ => string.Empty,
        };
        return HashFingerprint(
            StructuralObjectFingerprint(field),
            field.FieldMainType.ToString(),
            field.FieldType.ToString(),
            field.FieldInfo.IsRequired.ToString(CultureInfo.InvariantCulture),
            field.FieldInfo.AllowMarkdown.ToString(CultureInfo.InvariantCulture),
            field.FieldInfo.DefaultValue,
            configuration);
    }

    /// <summary>
    /// Always throws. Only TargetNotFoundOrDenied keeps its meaning, and every other code is
    /// reported as InvalidArguments.
    /// </summary>
    private static void ThrowForQuickTestResultCode(QuickTestResultCode code)
    {
        throw new AiActionException(code == QuickTestResultCode.TargetNotFoundOrDenied
            ? AiActionErrorCode.TargetNotFoundOrDenied
            : AiActionErrorCode.InvalidArguments);
    }

    private AiActionPreviewHandle PrepareRegressionSuiteRun(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        EnsureProperties(arguments, "testPlanId", "revision", "previewFingerprint", "title", "environment");
        var testPlanId = ReadPositiveId(arguments, "testPlanId");
        var revisionToken = arguments["revision"];
        // Revision must be a JSON integer token that parses to a positive long. The string "5",
        // the float 5.0 and the value 0 are all rejected before the typed read below.
        if (revisionToken == null || revisionToken.Type != JTokenType.Integer || !long.TryParse(revisionToken.ToString(), out var revisionValue) || revisionValue <= 0L)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        var revision = arguments.Value<long>("revision");
        var clientPreviewFingerprint = ReadBoundedString(arguments, "previewFingerprint", 64);
        var title = ReadBoundedString(arguments, "title", 500);
        // If the key is absent, environment is null.
        var environment = arguments.ContainsKey("environment") ? ReadNullableBoundedString(arguments, "environment", 500) : null;
        try
        {
            var preparation = new RegressionSuiteService().PrepareRun(project, user, testPlanId, revision, clientPreviewFingerprint, title, environment);
            var request = preparation.Request;
            var impact = preparation.Impact;
            // Any code other than Success, or a missing request, impact or test plan, becomes a
            // creation failure for that code.
            if (preparation.Code != TestRunCreationCode.Success || request == null || impact == null || preparation.TestPlan == null)
                throw RegressionSuiteActionErrors.CreationFailure(preparation.Code);
            // affectedObjectCount adds one to the impact counts. For example, 2 units, 5 cases and
            // 8 variants give 1 + 2 + 5 + 8 = 16.
            var summary = new JObject
            {
                ["summary"] = AiActionLocalization.PreviewCreateTestRun(request.Title, preparation.TestPlan.TitleIntelligent, request.Environment, impact.EffectiveCaseCount, impact.EffectiveVariantCount),
                ["operation"] = "create",
                ["entityType"] = "test-run",
                ["testPlanId"] = testPlanId,
                ["revision"] = revision,
                ["title"] = request.Title,
                ["environment"] = request.Environment,
                ["plannedTestCaseIds"] = new JArray(request.PlannedTestCaseIds),
                ["impact"] = TestRunCreationImpactJson(impact),
                ["affectedObjectCount"] = 1 + impact.UnitCount + impact.EffectiveCaseCount + impact.EffectiveVariantCount,
                ["requiresExplicitCommit"] = true,
            };
            // Title and environment come from the service's prepared request, not the raw input,
            // so commit replays exactly what the preview showed.
            var normalizedArguments = new JObject
            {
                ["testPlanId"] = testPlanId,
                ["revision"] = revision,
                ["previewFingerprint"] = clientPreviewFingerprint,
                ["title"] = request.Title,
                ["environment"] = request.Environment,
            };
            // The target fingerprint is computed from the preparation at preview time. Commit
            // later compares it with a fresh one.
            return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.regression-suite.run-create", key, normalizedArguments, TestRunCreationFingerprint(project, preparation), summary, PreviewLifetime));
        }
        catch (RegressionSuiteException exception)
        {
            throw RegressionSuiteActionErrors.Map(exception);
        }
    }

    /// <summary>
    /// Uses only the draft's normalized arguments. The callback recomputes the creation fingerprint
    /// from the service's current preparation and passes it, with the stored fingerprint, to
    /// EnsureStructureUnchanged.
    /// </summary>
    private static JObject CommitRegressionSuiteRun(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft)
    {
        var normalized = draft.Arguments;
        try
        {
            var result = new RegressionSuiteService().Create(
                project,
                user,
                normalized.Value<int>("testPlanId"),
                normalized.Value<long>("revision"),
                normalized.Value<string>("previewFingerprint"),
                normalized.Value<string>("title"),
                normalized.Value<string>("environment"),
                current => EnsureStructureUnchanged(TestRunCreationFingerprint(project, current), draft.TargetFingerprint));
            // A non-success code or a missing test run is reported the same way as a failed
            // preparation.
            if (result.Code != TestRunCreationCode.Success || result.TestRun == null)
                throw RegressionSuiteActionErrors.CreationFailure(result.Code);
            // The revision is echoed from the draft, and the URL is built from the new run's ID.
            return new JObject
            {
                ["message"] = AiActionLocalization.CreatedTestRun(result.TestRun.TitleIntelligent),
                ["entityType"] = "test-run",
                ["itemId"] = result.TestRun.ID,
                ["title"] = result.TestRun.TitleIntelligent,
                ["state"] = result.TestRun.State.DeclaredName(),
                ["revision"] = normalized.Value<long>("revision"),
                ["createdCaseCount"] = result.CreatedCaseCount,
                ["createdVariantCount"] = result.CreatedVariantCount,
                ["url"] = $"/project/TestRun/details/{result.TestRun.ID}",
            };
        }
        catch (RegressionSuiteException exception)
        {
            throw RegressionSuiteActionErrors.Map(exception);
        }
    }

    private static void ValidateRegressionSuiteRunReplay(Runtime.Code.BusinessLogic.Projects.Project project, User user, JObject result)
    {
        try
        {
            // The receipt is looked up by the itemId recorded in the earlier result for this user.
            var receipt = new RegressionSuiteService().ReadReceipt(project, user, result.Value<int>("itemId"));
            // Replay validation must not hide an actor-specific idempotency conflict,
            // even when the visible result object has since been deleted.
            if (receipt == null)
                throw new AiActionException(AiActionErrorCode.ClientPreviewExpired);
        }
        catch (RegressionSuiteException exception)
        {
            throw RegressionSuiteActionErrors.Map(exception);
        }
    }

    private AiActionPreviewHandle PrepareReleaseContextCreate(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        // The permission check runs before the arguments are read or the document is loaded.
        EnsureCanManageReleaseContexts(project, user);
        EnsureReleaseContextProperties(arguments, false);
        var document = LoadReleaseContexts(project);
        // The request is bound to the revision of the document as loaded here, with no existing
        // context, which marks it as a create.
        var request = ReadReleaseContextRequest(arguments, document.Revision, null);
        var preparation = ReleaseContextEditor.PrepareSave(project, user, request);
        EnsureReleaseContextPrepared(preparation);
        return StoreReleaseContextPreview(actor, key, "project.release-context.create", request, preparation.Context, document, AiActionLocalization.PreviewCreateReleaseContext(preparation.Context.Title), null);
    }

    /// <summary>
    /// Same flow as create, except that the target context must already exist in the loaded
    /// document.
    /// </summary>
    private AiActionPreviewHandle PrepareReleaseContextUpdate(Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionActorBinding actor, string key, JObject arguments)
    {
        EnsureCanManageReleaseContexts(project, user);
        EnsureReleaseContextProperties(arguments, true);
        var document = LoadReleaseContexts(project);
        var id = ReadGuid(arguments, "contextId");
        // An unknown contextId is reported as an expired preview rather than a missing target.
        var current = document.Contexts.FirstOrDefault(item => item.Id == id) ?? throw new AiActionException(AiActionErrorCode.ClientPreviewExpired);
        // The existing context is passed in so the request can be built against it.
        var request = ReadReleaseContextRequest(arguments, document.Revision, current);
        var preparation = ReleaseContextEditor.PrepareSave(project, user, request);
        EnsureReleaseContextPrepared(preparation);
        return StoreReleaseContextPreview(actor, key, "project.release-context.update", request, preparation.Context, document, AiActionLocalization.PreviewUpdateReleaseContext(preparation.Context.Title), current);
    }
}
