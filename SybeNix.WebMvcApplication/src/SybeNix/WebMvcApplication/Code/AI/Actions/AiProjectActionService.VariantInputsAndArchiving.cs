/*
 * Parses AI-supplied JSON arguments for test case variants and quick rows, and turns any
 * malformed, oversized or out-of-range input into a Conflict action error. ThrowForVariantCode
 * maps business-layer variant result codes to action error codes. VariantAggregateFingerprint and
 * QuickRowsFingerprint reduce a test case, its variants and their quick rows to one hash string,
 * sorting every collection first. The four Prepare methods handle archiving and restoring of test
 * containers and test plans. Each checks the argument shape, resolves the source and target in the
 * project, checks permission through TestPlanningStructureService, computes the impact and passes
 * everything to PrepareTestPlanningLifecycle.
 */
using System.Linq;
using Newtonsoft.Json.Linq;

namespace SybeNix.WebMvcApplication.Code.AI.Actions
{
    /// <summary>
    /// Prepares and executes confirmable project-owned mutations for AI action cards.
    /// </summary>
    public sealed partial class AiProjectActionService
    {
        /// <summary>
        /// Builds one TestLibraryVariantInput per element of the "variants" array, in array order.
        /// The first invalid element throws, so no partial list is returned. Duplicate value ids
        /// and duplicate variant ids are passed through unchanged.
        /// </summary>
        private static System.Collections.Generic.IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantInput> ReadVariantInputs(Newtonsoft.Json.Linq.JObject arguments)
        {
            // The size limit applies to the compact JSON of the whole argument object, including
            // properties other than "variants", and is checked before any element is read. A
            // missing or non-array "variants" property, or more than AiVariantLimit elements, also
            // throws. The short-circuit order is what leaves array assigned on the path that
            // continues.
            if (arguments.ToString(Newtonsoft.Json.Formatting.None).Length > AiStructuredPayloadLimit || (!(arguments["variants"] is Newtonsoft.Json.Linq.JArray array) || array.Count > AiVariantLimit)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            System.Collections.Generic.List<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantInput> variants = new System.Collections.Generic.List<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantInput>(array.Count);
            foreach (Newtonsoft.Json.Linq.JToken token in array)
            {
                if (!(token is Newtonsoft.Json.Linq.JObject variantArguments)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                EnsureProperties(variantArguments, "id", "isPrimary", "valueIds");
                Newtonsoft.Json.Linq.JToken? idToken = variantArguments["id"];
                int? variantId = null;
                // An absent id or an explicit JSON null both leave variantId null; only a present
                // non-null token is validated.
                if (idToken != null && idToken.Type != Newtonsoft.Json.Linq.JTokenType.Null)
                {
#pragma warning disable CS8629 // Explicitly null-checked before reading the optional identifier.
                    // The token must be a JSON integer, so "7" as a string or 7.0 as a float is
                    // rejected. Parsing its text as long also rejects integers too large for
                    // Int64. The range is 1 to int.MaxValue: for example 0 and 2147483648 throw,
                    // while 42 becomes 42.
                    if (idToken.Type != Newtonsoft.Json.Linq.JTokenType.Integer || !long.TryParse(idToken.ToString(), out var id) || id <= 0L || id > int.MaxValue) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                    variantId = idToken.Value<int>();
                }
#pragma warning restore CS8629
                // isPrimary must be a real JSON boolean, so the string "true" throws. valueIds
                // must be an array, but its length is bounded only by the overall payload limit.
                if (variantArguments["isPrimary"]?.Type != Newtonsoft.Json.Linq.JTokenType.Boolean || !(variantArguments["valueIds"] is Newtonsoft.Json.Linq.JArray valueArray)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                // Each value id goes through ReadArrayId, so a single bad element rejects the
                // whole request. Order is kept as given.
                int[] valueIds = valueArray.Select(ReadArrayId).ToArray();
                variants.Add(new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantInput(variantId, variantArguments["isPrimary"]!.Value<bool>(), valueIds));
            }
            return variants;
        }

        /// <summary>
        /// Mirrors ReadVariantInputs for quick rows. The row count is capped by AiQuickRowLimit,
        /// and each row's id follows the same optional positive-integer rule. Cells are converted
        /// by ReadQuickCell in array order.
        /// </summary>
        private static System.Collections.Generic.IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickRowInput> ReadQuickRows(Newtonsoft.Json.Linq.JObject arguments)
        {
            if (arguments.ToString(Newtonsoft.Json.Formatting.None).Length > AiStructuredPayloadLimit || (!(arguments["rows"] is Newtonsoft.Json.Linq.JArray array) || array.Count > AiQuickRowLimit)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            System.Collections.Generic.List<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickRowInput> rows = new System.Collections.Generic.List<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickRowInput>(array.Count);
            foreach (Newtonsoft.Json.Linq.JToken token in array)
            {
                if (!(token is Newtonsoft.Json.Linq.JObject rowArguments)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                EnsureProperties(rowArguments, "id", "cells");
                Newtonsoft.Json.Linq.JToken? idToken = rowArguments["id"];
                int? rowId = null;
                if (idToken != null && idToken.Type != Newtonsoft.Json.Linq.JTokenType.Null)
                {
#pragma warning disable CS8629 // Explicitly null-checked before reading the optional identifier.
                    if (idToken.Type != Newtonsoft.Json.Linq.JTokenType.Integer || !long.TryParse(idToken.ToString(), out var id) || id <= 0L || id > int.MaxValue) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                    rowId = idToken.Value<int>();
                }
#pragma warning restore CS8629
                // The number of cells per row is capped by AiVariantLimit, the same constant that
                // caps the variant count.
                if (!(rowArguments["cells"] is Newtonsoft.Json.Linq.JArray cellArray) || cellArray.Count > AiVariantLimit)
                {
                    throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
                }
                rows.Add(new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickRowInput(rowId, cellArray.Select(ReadQuickCell).ToArray()));
            }
            return rows;
        }

        /// <summary>
        /// Converts one cell object. fieldId is required and read with ReadPositiveId, while value
        /// may be a string, JSON null or absent.
        /// </summary>
        private static SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickCellInput ReadQuickCell(Newtonsoft.Json.Linq.JToken token)
        {
            if (!(token is Newtonsoft.Json.Linq.JObject cellArguments)) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            EnsureProperties(cellArguments, "fieldId", "value");
            int fieldId = ReadPositiveId(cellArguments, "fieldId");
            // The nullable pattern lets three cases through: a string, a JSON null, or a missing
            // property, where the ?. operator yields null. Numbers, booleans, objects and arrays
            // throw.
            if (cellArguments["value"]?.Type is not Newtonsoft.Json.Linq.JTokenType.String and not Newtonsoft.Json.Linq.JTokenType.Null and not null) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            // A missing property and a JSON null both produce a null value here.
            string? value = cellArguments["value"]?.Value<string>();
            // Null counts as length 0, so only strings longer than 100000 characters throw; a
            // string of exactly 100000 is accepted.
            if ((value?.Length ?? 0) > 100000) throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            return new SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryQuickCellInput(fieldId, value);
        }

        /// <summary>
        /// Applies the same id rule as the variant and row ids: a JSON integer token within 1 to
        /// int.MaxValue. The final Value&lt;int&gt; conversion is reached only after the range
        /// check has passed.
        /// </summary>
        private static int ReadArrayId(Newtonsoft.Json.Linq.JToken token) => token.Type != Newtonsoft.Json.Linq.JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id <= 0L || id > int.MaxValue ? throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict) : token.Value<int>();

        /// <summary>
        /// Always throws, so callers can treat a call as the end of their path. Denied maps to
        /// Forbidden and Referenced maps to Referenced. The four not-found codes map to NotFound,
        /// and every other code, including any added later, falls back to Conflict.
        /// </summary>
        private static void ThrowForVariantCode(SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode code)
        {
            RuntimeWebMain.AI.Actions.AiActionErrorCode actionCode = code switch
            {
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.Denied => RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.Referenced => RuntimeWebMain.AI.Actions.AiActionErrorCode.Referenced,
                SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.VariantNotFound or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.ValueNotFound or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.QuickRowNotFound or SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryVariantCode.QuickFieldNotFound => RuntimeWebMain.AI.Actions.AiActionErrorCode.NotFound,
                _ => RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict
            };
            throw new AiActionException(actionCode);
        }

        /// <summary>
        /// Starts from the test case's own object fingerprint and adds one combined hash per
        /// variant. Variants are sorted by OrderPosition and then ID, so the enumeration order of
        /// the collection does not affect the result, but reordering variants does.
        /// </summary>
        private static string VariantAggregateFingerprint(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCase testCase)
        {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string> { ObjectFingerprint(testCase) };
            foreach (SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant variant in testCase.Variants.OrderBy(item => item.OrderPosition).ThenBy(item => item.ID))
            {
                // Each variant contributes its object fingerprint, its primary flag and position,
                // a hash of its value ids sorted by ID, its three raw descriptions and its quick
                // rows. Null descriptions are hashed as empty strings, so null and "" give the
                // same part. Invariant culture keeps the number and boolean text independent of
                // the thread culture.
                parts.Add(HashFingerprint(ObjectFingerprint(variant), variant.IsPrimary.ToString(System.Globalization.CultureInfo.InvariantCulture), variant.OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture), HashFingerprint(variant.TestVariantValues.OrderBy(value => value.ID).Select(value => value.ID.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray()), HashFingerprint(variant.PrerequisitesDescriptionRaw ?? string.Empty), HashFingerprint(variant.TestStepsDescriptionRaw ?? string.Empty), HashFingerprint(variant.ExpectedResultsDescriptionRaw ?? string.Empty), QuickRowsFingerprint(variant)));
            }
            return HashFingerprint(parts.ToArray());
        }

        /// <summary>
        /// Rows are sorted by OrderPosition and then ID. Cells are sorted by QuickStyleFieldID, and
        /// each cell hashes its field id with its raw value, with null treated as empty. Each row
        /// adds its object fingerprint and position on top of its cell hash.
        /// </summary>
        private static string QuickRowsFingerprint(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant variant) => HashFingerprint(variant.QuickRows.OrderBy(row => row.OrderPosition).ThenBy(row => row.ID).Select(row => HashFingerprint(ObjectFingerprint(row), row.OrderPosition.ToString(System.Globalization.CultureInfo.InvariantCulture), HashFingerprint(row.Cells.OrderBy(cell => cell.QuickStyleFieldID).Select(cell => HashFingerprint(cell.QuickStyleFieldID.ToString(System.Globalization.CultureInfo.InvariantCulture), cell.ValueRaw ?? string.Empty)).ToArray()))).ToArray());

        /// <summary>
        /// Falls back to the localized primary-variant label when TitleIntelligent is null, empty
        /// or whitespace.
        /// </summary>
        private static string VariantTitle(SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases.TestCaseVariant variant) => string.IsNullOrWhiteSpace(variant.TitleIntelligent) ? RuntimeWebMain.AI.ProjectKnowledge.ProjectKnowledgeLocalization.PrimaryVariant : variant.TitleIntelligent;

        /// <summary>
        /// Archiving needs an explicit target container. A missing parentContainerId is reported as
        /// Conflict rather than Forbidden, and it is detected before the permission check runs.
        /// </summary>
        private AiActionPreviewHandle PrepareTestContainerArchive(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor, string key, Newtonsoft.Json.Linq.JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "parentContainerId");
            EnsureTestPlanningParentArgument(arguments);
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer source = ResolveTestContainer(project, ReadItemId(arguments));
            int? parentId = ReadOptionalPositiveId(arguments, "parentContainerId");
            if (!parentId.HasValue)
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            }

            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer target = ResolveTestContainer(project, parentId.Value);
            // Both permission checks must pass, and the target must appear, by ID, among the
            // archive targets computed for this particular source container.
            if (!TestPlanningStructureService.CanArchive(project, user, source) ||
                !TestPlanningStructureService.GetArchiveTargets(project, user, source).Any(candidate => candidate.ID == target.ID))
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
            }

            // Impact is computed only after every check has passed. Its PermissionCount is shown
            // in the preview, and the true argument marks the lifecycle as an archive, with
            // source.Parent as the current parent.
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureImpact impact = TestPlanningImpact(source);
            return PrepareTestPlanningLifecycle(project, actor, key, "project.test-container.archive", TestContainerEntityType, TestContainerItemKind, source, source.Parent, target, impact, true, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewArchiveTestContainer(DisplayTitle(source), DisplayTitle(target), impact.PermissionCount));
        }

        /// <summary>
        /// Follows the same steps as container archiving. The difference is that the allowed
        /// targets are requested with null instead of the plan, and the plan's current parent is
        /// taken from source.TestContainer.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanArchive(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor, string key, Newtonsoft.Json.Linq.JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "parentContainerId");
            EnsureTestPlanningParentArgument(arguments);
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan source = ResolveTestPlan(project, ReadItemId(arguments));
            int? parentId = ReadOptionalPositiveId(arguments, "parentContainerId");
            if (!parentId.HasValue)
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Conflict);
            }

            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer target = ResolveTestContainer(project, parentId.Value);
            if (!TestPlanningStructureService.CanArchive(project, user, source) ||
                !TestPlanningStructureService.GetArchiveTargets(project, user, null).Any(candidate => candidate.ID == target.ID))
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
            }

            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureImpact impact = TestPlanningImpact(source);
            return PrepareTestPlanningLifecycle(project, actor, key, "project.test-plan.archive", TestPlanEntityType, TestPlanItemKind, source, source.TestContainer, target, impact, true, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewArchiveTestPlan(DisplayTitle(source), DisplayTitle(target), impact.PermissionCount));
        }

        /// <summary>
        /// For restore, parentContainerId is optional. ResolveTestContainerParent may return a null
        /// target, and CanRestore receives that null to decide on it.
        /// </summary>
        private AiActionPreviewHandle PrepareTestContainerRestore(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor, string key, Newtonsoft.Json.Linq.JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "parentContainerId");
            EnsureTestPlanningParentArgument(arguments);
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer source = ResolveTestContainer(project, ReadItemId(arguments));
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer? target = ResolveTestContainerParent(project, ReadOptionalPositiveId(arguments, "parentContainerId"));
            if (!TestPlanningStructureService.CanRestore(project, user, source, target))
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
            }

            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureImpact impact = TestPlanningImpact(source);
            // The false argument marks a restore. The preview uses TestPlanningParentTitle because
            // the target may be null, and it omits the permission count that archive previews
            // show.
            return PrepareTestPlanningLifecycle(project, actor, key, "project.test-container.restore", TestContainerEntityType, TestContainerItemKind, source, source.Parent, target, impact, false, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewRestoreTestContainer(DisplayTitle(source), TestPlanningParentTitle(target)));
        }

        /// <summary>
        /// Follows the same steps as container restore for a test plan, with source.TestContainer
        /// as the current parent and a plan-specific action key and preview text.
        /// </summary>
        private AiActionPreviewHandle PrepareTestPlanRestore(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, SybeNix.Runtime.Code.BusinessLogic.UserManagement.User user, AiActionActorBinding actor, string key, Newtonsoft.Json.Linq.JObject arguments)
        {
            EnsureProperties(arguments, "itemId", "parentContainerId");
            EnsureTestPlanningParentArgument(arguments);
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans.TestPlan source = ResolveTestPlan(project, ReadItemId(arguments));
            SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers.TestContainer? target = ResolveTestContainerParent(project, ReadOptionalPositiveId(arguments, "parentContainerId"));
            if (!TestPlanningStructureService.CanRestore(project, user, source, target))
            {
                throw new AiActionException(RuntimeWebMain.AI.Actions.AiActionErrorCode.Forbidden);
            }

            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestPlanningStructureImpact impact = TestPlanningImpact(source);
            return PrepareTestPlanningLifecycle(project, actor, key, "project.test-plan.restore", TestPlanEntityType, TestPlanItemKind, source, source.TestContainer, target, impact, false, RuntimeWebMain.AI.Actions.AiActionLocalization.PreviewRestoreTestPlan(DisplayTitle(source), TestPlanningParentTitle(target)));
        }
    }
}
