/*
 * Turns AI action arguments into planned-test operations: adding library content to a test plan or
 * planned unit, updating a planned variant's texts, and replacing a planned variant's quick rows.
 * The prepare methods validate input through the planned content services and store a preview
 * draft holding normalized arguments and a fingerprint of the target. Both commit methods here
 * recompute that fingerprint and pass it to EnsurePlannedContentUnchanged along with the stored
 * one before writing anything, so content that changed after the preview stops the commit. Service
 * failure codes are mapped to AiActionException codes. Results go back as JObject payloads
 * carrying a URL and a fresh objectVersion fingerprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Rebuilds the preparation from the arguments stored in the draft instead of keeping state
        /// from the preview, then checks the fingerprint, executes, and reports counts of added
        /// units, cases and variants.
        /// </summary>
        private static JObject CommitPlannedTestContentAddFromLibrary(Project project, User user, AiActionPreviewDraft draft)
        {
            PlannedTestLibraryAddPreparation preparation = PlannedLibraryAddService.Prepare(
                project,
                user,
                ReadPlannedLibraryAddRequest(draft.Arguments));
            // ThrowForPlannedLibraryAddCode always throws. A Success code with a null Target or
            // Impact falls to the switch default and becomes InvalidInput, so past this line both
            // are non-null.
            if (preparation.Code != PlannedTestLibraryAddCode.Success || preparation.Target == null || preparation.Impact == null)
                ThrowForPlannedLibraryAddCode(preparation.Code);
            // The fingerprint comes from the fresh preparation, so any change to the target, the
            // sources or the selected variants since the preview makes it differ from
            // draft.TargetFingerprint, and Execute is never reached.
            EnsurePlannedContentUnchanged(PlannedLibraryFingerprint(preparation), draft.TargetFingerprint);

            PlannedTestLibraryAddResult result = PlannedLibraryAddService.Execute(preparation);
            if (result.Code != PlannedTestLibraryAddCode.Success || result.Target == null || result.Impact == null)
                ThrowForPlannedLibraryAddCode(result.Code);
            PlannedTestLibraryTarget target = result.Target;
            PlannedTestLibraryAddImpact impact = result.Impact;
            // A target without a parent is the plan itself, so the link uses the plan item kind;
            // otherwise it points at the parent planned unit.
            string entityType = target.Parent == null ? TestPlanItemKind : PlannedTestUnitEntityType;
            return new JObject
            {
                ["message"] = RuntimeWebMain.AI.Actions.AiActionLocalization.AddedPlannedTestContentFromLibrary(target.Title, result.AddedUnitCount, result.AddedCaseCount),
                ["entityType"] = "planned-test-content",
                ["itemId"] = target.Id,
                ["itemKind"] = target.Kind,
                ["title"] = target.Title,
                ["contextKind"] = target.ContextKind,
                ["unitCount"] = result.AddedUnitCount,
                ["caseCount"] = result.AddedCaseCount,
                ["variantCount"] = result.AddedVariantCount,
                ["someEmptyWereDeleted"] = result.SomeEmptyWereDeleted,
                ["url"] = TestPlanningUrl(entityType, target.Id),
                ["objectVersion"] = PlannedLibraryTargetFingerprint(target)
            };
        }

        /// <summary>
        /// Only targetKind, selectionMode and keepTreeStructure are type-checked here; the id
        /// fields go through their own readers, which throw InvalidInput on bad values.
        /// </summary>
        private static PlannedTestLibraryAddRequest ReadPlannedLibraryAddRequest(JObject arguments)
        {
            EnsureProperties(arguments, ["targetKind", "targetId", "selectionMode", "keepTreeStructure", "testUnitIds", "testCaseIds", "testCaseVariantIds"]);
            // The `is not { Type: ... }` pattern also matches a missing key (null token), so
            // absent values are rejected here. This is what makes the later `!` on Value<string>()
            // hold.
            if (arguments["targetKind"] is not { Type: JTokenType.String }
                || arguments["selectionMode"] is not { Type: JTokenType.String }
                || arguments["keepTreeStructure"] is not { Type: JTokenType.Boolean })
            {
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            }

            return new PlannedTestLibraryAddRequest(
                arguments["targetKind"]!.Value<string>()!,
                ReadPositiveId(arguments, "targetId"),
                arguments["selectionMode"]!.Value<string>()!,
                arguments["keepTreeStructure"]!.Value<bool>(),
                ReadPositiveIdArray(arguments, "testUnitIds"),
                ReadPositiveIdArray(arguments, "testCaseIds"),
                ReadPositiveIdArray(arguments, "testCaseVariantIds"));
        }

        /// <summary>
        /// The array must exist and may hold at most AiQuickRowLimit entries, counted before
        /// duplicates are removed. An empty array is accepted and yields an empty result. The
        /// output is distinct and ascending, e.g. [5, 2, 5] becomes [2, 5].
        /// </summary>
        private static int[] ReadPositiveIdArray(JObject arguments, string name)
        {
            if (arguments[name] is not JArray values || values.Count > AiQuickRowLimit)
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            // Each token must be a JSON integer. Parsing its text as a long lets out-of-range
            // values be rejected instead of overflowing Value<int>: 3000000000 parses but exceeds
            // int.MaxValue, and a number too large for a long fails TryParse. Zero and negatives
            // fail the `<= 0` test.
            if (values.Any(value => value.Type != JTokenType.Integer || !long.TryParse(value.ToString(), out var id) || id is <= 0 or > int.MaxValue))
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            return values.Select(value => value.Value<int>()).Distinct().Order().ToArray();
        }

        /// <summary>
        /// Produces a canonical argument object: all three id arrays are sorted and null variant
        /// ids become an empty array. Two requests that differ only in id order therefore serialize
        /// identically.
        /// </summary>
        private static JObject PlannedLibraryArguments(PlannedTestLibraryAddRequest request)
        {
            return new JObject
            {
                ["targetKind"] = request.TargetKind,
                ["targetId"] = request.TargetId,
                ["selectionMode"] = request.SelectionMode,
                ["keepTreeStructure"] = request.KeepTreeStructure,
                ["testUnitIds"] = new JArray(request.TestUnitIds.Order()),
                ["testCaseIds"] = new JArray(request.TestCaseIds.Order()),
                ["testCaseVariantIds"] = new JArray((request.TestCaseVariantIds ?? []).Order())
            };
        }

        /// <summary>
        /// The fingerprint combines the target state with every source object and selected variant.
        /// For a source that is a TestCase, it also covers the case's variant aggregate and its
        /// attachments. Everything is sorted before hashing, so collection order does not change
        /// the result.
        /// </summary>
        private static string PlannedLibraryFingerprint(PlannedTestLibraryAddPreparation preparation)
        {
            PlannedTestLibraryTarget target = preparation.Target!;
            // Sources are sorted by table name with an ordinal comparer, then by ID. This keeps
            // the order independent of culture and separates objects from different tables that
            // share an ID.
            string[] sources = [.. preparation.SourceObjects
                .OrderBy(item => item.TableName, StringComparer.Ordinal)
                .ThenBy(item => item.ID)
                .Select(item => item is TestCase testCase
                    ? HashFingerprint(
                        StructuralObjectFingerprint(testCase),
                        VariantAggregateFingerprint(testCase),
                        HashFingerprint([.. testCase.Attachments
                            .OrderBy(attachment => attachment.ID)
                            .Select(StructuralObjectFingerprint)]))
                    : StructuralObjectFingerprint(item))];
            // The selected variants are hashed apart from the sources, so selecting a different
            // variant set changes the fingerprint even when the source objects are the same.
            string[] variants = [.. preparation.SelectedVariants
                .OrderBy(variant => variant.ID)
                .Select(StructuralObjectFingerprint)];
            return HashFingerprint(
                PlannedLibraryTargetFingerprint(target),
                HashFingerprint(sources),
                HashFingerprint(variants));
        }

        /// <summary>
        /// Covers only what an add would touch. For a plan target, that is the plan and the order
        /// of its root template units. For a unit target, it is the plan, the parent's logical
        /// state, and the order of its direct child units and cases. The commit result reuses this
        /// as objectVersion.
        /// </summary>
        private static string PlannedLibraryTargetFingerprint(PlannedTestLibraryTarget target)
        {
            if (target.Parent == null)
            {
                return HashFingerprint(
                    ObjectFingerprint(target.Plan),
                    PlannedUnitOrderFingerprint(target.Plan.TemplateRootPlannedTestUnits));
            }
            PlannedTestUnitCollection childUnits = target.Parent.GetChildPlannedTestUnits(false);
            PlannedTestCaseCollection childCases = target.Parent.GetChildPlannedTestCases(false);
            return HashFingerprint(
                ObjectFingerprint(target.Plan),
                PlannedLogicalFingerprint(target.Parent),
                PlannedUnitOrderFingerprint(childUnits),
                PlannedCaseOrderFingerprint(childCases));
        }

        /// <summary>
        /// Target, source and variant lookup failures each get their own error code. NothingCopied
        /// is reported as an invalid state; every other code, including Success, becomes
        /// InvalidInput.
        /// </summary>
        private static void ThrowForPlannedLibraryAddCode(PlannedTestLibraryAddCode code)
        {
            AiActionErrorCode errorCode = code switch
            {
                PlannedTestLibraryAddCode.TargetNotFoundOrDenied => AiActionErrorCode.TargetNotFound,
                PlannedTestLibraryAddCode.SourceNotFoundOrDenied or PlannedTestLibraryAddCode.VariantNotFoundOrDenied => AiActionErrorCode.SelectionNotFound,
                PlannedTestLibraryAddCode.NothingCopied => AiActionErrorCode.InvalidState,
                _ => AiActionErrorCode.InvalidInput
            };
            throw new AiActionException(errorCode);
        }

        /// <summary>
        /// Validates the texts twice. The first pass resolves the variant so FilterManagedTexts can
        /// adjust the steps and expected results using the variant's managed flags and effective
        /// test case texts. The second pass validates the filtered values, so the plan holds the
        /// normalized texts that are previewed and stored.
        /// </summary>
        private AiActionPreviewHandle PreparePlannedVariantTextsUpdate(
            Project project,
            User user,
            AiActionActorBinding actor,
            string idempotencyKey,
            JObject arguments)
        {
            EnsureProperties(arguments, ["plannedTestCaseId", "variantId", "prerequisitesHtml", "testStepsHtml", "expectedResultsHtml"]);
            PlannedTestCase plannedTestCase = ResolvePlannedCase(project, ReadPositiveId(arguments, "plannedTestCaseId"));
            string? prerequisitesHtml = ReadOptionalText(arguments, "prerequisitesHtml");
            string? testStepsHtml = ReadOptionalText(arguments, "testStepsHtml");
            string? expectedResultsHtml = ReadOptionalText(arguments, "expectedResultsHtml");
            PlannedTestVariantTextPlan plan = PlannedVariantContentService.ValidateTexts(
                project,
                user,
                plannedTestCase.ID,
                ReadPositiveId(arguments, "variantId"),
                prerequisitesHtml,
                testStepsHtml,
                expectedResultsHtml);
            if (!plan.IsSuccess || plan.Variant == null)
                ThrowForPlannedVariantContentCode(plan.Code);
            (testStepsHtml, expectedResultsHtml) = FilterManagedTexts(
                plan.Variant.HasManagedTestSteps,
                plan.Variant.HasManagedExpectedResults,
                plan.Variant.EffectiveTestCaseTestStepsDescriptionRaw,
                plan.Variant.EffectiveTestCaseExpectedResultsDescriptionRaw,
                testStepsHtml,
                expectedResultsHtml);
            // Uses plan.Variant.ID from the first pass so the second validation targets the same
            // variant that supplied the managed flags.
            plan = PlannedVariantContentService.ValidateTexts(
                project,
                user,
                plannedTestCase.ID,
                plan.Variant.ID,
                prerequisitesHtml,
                testStepsHtml,
                expectedResultsHtml);
            JArray changes = CreatePlannedTextChanges(
                plan.Variant,
                plan.PrerequisitesHtml,
                plan.TestStepsHtml,
                plan.ExpectedResultsHtml);
            // A request that changes nothing gets no preview and fails as InvalidInput.
            if (changes.Count == 0)
                throw new AiActionException(AiActionErrorCode.InvalidInput);
            string title = PlannedTestVariantContentService.VariantTitle(plan.Variant);
            // The draft stores the normalized texts, not the raw input, together with a
            // fingerprint of the planned test case taken now. The commit compares against this
            // fingerprint.
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                "project.planned-test-case-variant.texts.update",
                idempotencyKey,
                CreatePlannedVariantTextArguments(plannedTestCase.ID, plan.Variant.ID, plan.PrerequisitesHtml, plan.TestStepsHtml, plan.ExpectedResultsHtml),
                PlannedVariantContentFingerprint(plannedTestCase),
                new JObject
                {
                    ["summary"] = RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewUpdateTestCaseVariantTexts(title, changes.Count),
                    ["operation"] = "update-texts",
                    ["entityType"] = "planned-test-case-variant",
                    ["itemId"] = plan.Variant.ID,
                    ["plannedTestCaseId"] = plannedTestCase.ID,
                    ["title"] = title,
                    ["changes"] = changes,
                    ["affectedObjectCount"] = 1,
                    ["riskClass"] = AiActionRiskClass.RunTransitionAndDependentChanges.ToString(),
                    ["requiresExplicitCommit"] = true
                },
                PreviewLifetime));
        }

        /// <summary>
        /// The service validates the rows and returns the normalized rows plus added, updated and
        /// removed counts. The rows go into the draft arguments, and the counts drive the summary,
        /// the change list and the removal flag.
        /// </summary>
        private AiActionPreviewHandle PreparePlannedVariantQuickRowsReplace(
            Project project,
            User user,
            AiActionActorBinding actor,
            string idempotencyKey,
            JObject arguments)
        {
            EnsureProperties(arguments, ["plannedTestCaseId", "variantId", "rows"]);
            PlannedTestCase plannedTestCase = ResolvePlannedCase(project, ReadPositiveId(arguments, "plannedTestCaseId"));
            IReadOnlyList<TestLibraryQuickRowInput> inputRows = ReadQuickRows(arguments);
            PlannedTestVariantQuickRowsPlan plan = PlannedVariantContentService.ValidateQuickRows(
                project,
                user,
                plannedTestCase.ID,
                ReadPositiveId(arguments, "variantId"),
                inputRows);
            if (!plan.IsSuccess || plan.Variant == null)
                ThrowForPlannedVariantContentCode(plan.Code);
            string title = PlannedTestVariantContentService.VariantTitle(plan.Variant);
            return _previewStore.Prepare(new AiActionPreviewDraft(
                actor,
                "project.planned-test-case-variant.quick-rows.replace",
                idempotencyKey,
                CreatePlannedQuickRowsArguments(plannedTestCase.ID, plan.Variant.ID, plan.Rows),
                PlannedVariantContentFingerprint(plannedTestCase),
                new JObject
                {
                    ["summary"] = RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewReplaceQuickRows(title, plan.AddedCount, plan.UpdatedCount, plan.RemovedCount),
                    ["operation"] = "replace",
                    ["entityType"] = "planned-quick-row",
                    ["itemId"] = plan.Variant.ID,
                    ["plannedTestCaseId"] = plannedTestCase.ID,
                    ["title"] = title,
                    ["changes"] = new JArray
                    {
                        CountChange("quick-rows-added", plan.AddedCount),
                        CountChange("quick-rows-updated", plan.UpdatedCount),
                        CountChange("quick-rows-removed", plan.RemovedCount)
                    },
                    ["affectedObjectCount"] = plan.AddedCount + plan.UpdatedCount + plan.RemovedCount,
                    ["containsRemovals"] = plan.RemovedCount > 0,
                    ["riskClass"] = AiActionRiskClass.StatefulAdministrative.ToString(),
                    ["requiresExplicitCommit"] = true
                },
                PreviewLifetime));
        }

        /// <summary>
        /// Reads the ids and texts back from the draft arguments written at preview time. A missing
        /// or null text token becomes a null string through `?.`. The fingerprint is checked before
        /// UpdateTexts runs.
        /// </summary>
        private static JObject CommitPlannedVariantTextsUpdate(Project project, User user, AiActionPreviewDraft draft)
        {
            PlannedTestCase plannedTestCase = ResolvePlannedCase(project, draft.Arguments["plannedTestCaseId"]!.Value<int>());
            EnsurePlannedContentUnchanged(PlannedVariantContentFingerprint(plannedTestCase), draft.TargetFingerprint);
            PlannedTestVariantTextResult result = PlannedVariantContentService.UpdateTexts(
                project,
                user,
                plannedTestCase.ID,
                draft.Arguments["variantId"]!.Value<int>(),
                draft.Arguments["prerequisitesHtml"]?.Value<string>(),
                draft.Arguments["testStepsHtml"]?.Value<string>(),
                draft.Arguments["expectedResultsHtml"]?.Value<string>());
            if (!result.IsSuccess || result.Variant == null)
                ThrowForPlannedVariantContentCode(result.Code);
            string title = PlannedTestVariantContentService.VariantTitle(result.Variant);
            // objectVersion is recomputed after the update, so it reflects the stored texts rather
            // than the preview-time fingerprint.
            return new JObject
            {
                ["message"] = RuntimeWebMain.AI.Actions.AiActionLocalization.UpdatedTestCaseVariantTexts(title),
                ["entityType"] = "planned-test-case-variant",
                ["itemId"] = result.Variant.ID,
                ["plannedTestCaseId"] = plannedTestCase.ID,
                ["title"] = title,
                ["url"] = $"/project/performed-tests?focusKind=planned-variant&focusId={result.Variant.ID}",
                ["objectVersion"] = PlannedVariantContentFingerprint(plannedTestCase)
            };
        }
    }
}
