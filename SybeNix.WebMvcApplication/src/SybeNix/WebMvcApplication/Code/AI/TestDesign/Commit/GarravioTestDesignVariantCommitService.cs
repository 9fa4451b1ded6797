/*
 * Commits an AI-generated test design into a single test case as new test case variants, running
 * at most one commit per project at a time in this process. CommitAsync checks the command and the
 * user's access, then either replays a stored receipt for the same client commit id or loads the
 * completed execution, revalidates the selection, maps it onto the project's variant catalog and
 * writes the variants. Progress is recorded in the test case's DynamicSettings. Per-data-set
 * markers let an interrupted commit reuse variants it already created, and a JSON receipt keyed by
 * the client commit id makes repeated requests return the first result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Permissions;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit
{
    /// <summary>
    ///     Writes accepted data sets into one concrete project and test case.
    /// </summary>
    public sealed class GarravioTestDesignVariantCommitService
    {
        private readonly GarravioTestDesignOrchestrator orchestrator;
        private readonly TestDesignReviewValidator reviewValidator;
        private readonly TestDesignVariantMapper mapper;

        /// <summary>
        ///     Creates the committer with its orchestrator, review validator and mapper.
        /// </summary>
        public GarravioTestDesignVariantCommitService(GarravioTestDesignOrchestrator orchestrator, TestDesignReviewValidator reviewValidator, TestDesignVariantMapper mapper)
        {
            this.orchestrator = orchestrator;
            this.reviewValidator = reviewValidator;
            this.mapper = mapper;
        }

        /// <summary>
        ///     Commits a completed execution after validating it against current project data.
        /// </summary>
        public async Task<TestDesignVariantCommitResult> CommitAsync(Guid executionId, TestDesignVariantCommitCommand command, string outputLanguage, Project project, User user, HttpContext httpContext, CancellationToken cancellationToken)
        {
            // Rejects malformed commands before the project lock is taken, so bad requests never
            // wait behind another commit.
            ValidateCommand(executionId, command);
            // WaitAsync sits outside the try block: if cancellation fires while waiting, the
            // semaphore was never acquired and must not be released in finally.
            var gate = ProjectLocks.GetOrAdd(project.UniqueIDAsString, _ => new SemaphoreSlim(1, 1));
            await gate.WaitAsync(cancellationToken);

            try
            {
                var testCase = ResolveTestCase(project, user, command.TestCaseId);
                // The hash is computed before the receipt lookup so a replayed request can be
                // compared with the selection that was committed first.
                var selectionHash = TestDesignSelectionHasher.Create(command.Selection);
                var existingReceipt = ReadReceipt(testCase, command.ClientCommitId);
                if (existingReceipt != null)
                {
                    // A receipt is replayed only if it matches this execution, user and selection
                    // and still agrees with the test case's current variants; otherwise
                    // InvalidRequest is thrown and nothing is written. The final true marks the
                    // result as a replay.
                    ValidateReceipt(existingReceipt, executionId, command, user, testCase, selectionHash);
                    return new TestDesignVariantCommitResult(existingReceipt.AddedCount, existingReceipt.ExistingCount, existingReceipt.VariantCount, true);
                }

                var snapshot = await orchestrator.GetAsync(executionId, command.TestCaseId, outputLanguage, project, user, httpContext, cancellationToken);
                // Only a completed execution that produced a design can be committed; a running or
                // failed one gives NotAvailable.
                if (snapshot.Status != AiExecutionStatus.Completed || snapshot.Design == null)
                {
                    throw NotAvailable();
                }

                // IsOutdated is cleared so the flag does not affect review validation. The
                // outdated state is enforced later through allowNewVariants, which still allows
                // reusing existing or recovered variants.
                var reviewed = reviewValidator.Validate(snapshot with { IsOutdated = false }, command.Selection);
                var catalog = ResolveCatalog(project, cancellationToken);
                var mapped = mapper.Map(reviewed.Design, catalog);

                var counts = CommitMappedDataSets(project, testCase, executionId, mapped, !snapshot.IsOutdated);
                // VariantCount is read after the commit and stored in the receipt. ValidateReceipt
                // compares it with the live count, so a later add or delete of variants makes the
                // receipt unusable for replay.
                var result = new TestDesignVariantCommitResult(counts.AddedCount, counts.ExistingCount, testCase.Variants.Count, false);
                // The receipt is saved only after every variant and marker is written. If the
                // process stops before this point, the next call finds no receipt, runs the commit
                // again and recovers through the markers.
                SaveReceipt(testCase, command.ClientCommitId, new TestDesignCommitReceipt(
                    executionId,
                    user.ID.ToString(CultureInfo.InvariantCulture),
                    selectionHash,
                    mapped.Select(item => TestDesignSelectionHasher.CreateCombination(item.CombinationKey)).ToArray(),
                    result.AddedCount,
                    result.ExistingCount,
                    result.VariantCount));
                return result;
            }
            finally
            {
                gate.Release();
            }
        }

        private static TestCase ResolveTestCase(Project project, User user, int testCaseId)
        {
            var testCase = project.TestCaseManager.GetTestCaseByID(testCaseId);
            // Missing test case, variants disabled for the project, no view right or no edit right
            // all produce the same NotAvailable error.
            if (testCase == null || !project.Settings.UseTestVariants || !new TestCaseTreeController(project, user).CanViewTestCase(testCase) || !CanEdit(project, user, testCase))
            {
                throw NotAvailable();
            }

            return testCase;
        }

        private static bool CanEdit(Project project, User user, TestCase testCase)
        {
            // Editing is allowed if any one of three conditions holds: user management is off, the
            // user is a system or super administrator, or the user has full access on the test
            // case itself without checking child objects.
            return project.Settings.IsUserManagementDisabled || user.HasRole(UserRole.SystemAdministrator, UserRole.SuperAdministrator) || project.ObjectPermissionManager.HasUserPermissionOnObject(user, testCase, AllowedObjectPermissions.FullAccess, ChildCheckMode.DontCheckChildObjects);
        }

        private static IReadOnlyList<TestDesignVariantCatalogGroup> ResolveCatalog(Project project, CancellationToken cancellationToken)
        {
            // A null catalog from the resolver means the project cannot be mapped and gives
            // NotMappable.
            var catalog = GarravioTestDesignVariantCatalogResolver.Resolve(project, 12, 24, cancellationToken)
                ?? throw new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.NotMappable);
            // Copies each group and value into the mapper's own catalog types, keeping ids and
            // names.
            return catalog.Groups.Select(group => new TestDesignVariantCatalogGroup(group.GroupId, group.Name, group.Values.Select(value => new TestDesignVariantCatalogValue(value.ValueId, value.Name)).ToArray())).ToArray();
        }

        private static void ValidateCommand(Guid executionId, TestDesignVariantCommitCommand command)
        {
            ArgumentNullException.ThrowIfNull(command);
            // Requires a non-empty execution id and client commit id, explicit confirmation, a
            // positive test case id and between 1 and 24 data sets; anything else is
            // InvalidRequest.
            if (executionId == Guid.Empty || command.ClientCommitId == Guid.Empty || !command.Confirmed || command.TestCaseId <= 0 || command.Selection.DataSets == null || command.Selection.DataSets.Count < 1 || command.Selection.DataSets.Count > 24)
            {
                throw new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.InvalidRequest);
            }
        }

        private static TestDesignCommitReceipt? ReadReceipt(TestCase testCase, Guid commitId)
        {
            // An empty or whitespace setting means this client commit id has never finished a
            // commit.
            var receiptJson = ConvertHelper.ToString(testCase.DynamicSettings[ReceiptKey(commitId)]);
            if (string.IsNullOrWhiteSpace(receiptJson))
            {
                return null;
            }

            try
            {
                // Malformed JSON or a literal null stored under the key is treated as an invalid
                // receipt, not as a missing one.
                return JsonSerializer.Deserialize<TestDesignCommitReceipt>(receiptJson, JsonOptions) ?? throw InvalidReceipt();
            }
            catch (JsonException exception)
            {
                throw InvalidReceipt(exception);
            }
        }

        private static void SaveReceipt(TestCase testCase, Guid commitId, TestDesignCommitReceipt receipt)
        {
            var settings = testCase.DynamicSettings;
            settings[ReceiptKey(commitId)] = JsonSerializer.Serialize(receipt, JsonOptions);
            settings.Flush();
        }

        private static void ValidateReceipt(TestDesignCommitReceipt receipt, Guid executionId, TestDesignVariantCommitCommand command, User user, TestCase testCase, string selectionHash)
        {
            var currentCombinations = testCase.Variants.Select(CombinationKey).Select(TestDesignSelectionHasher.CreateCombination).ToHashSet(StringComparer.Ordinal);
            // Every condition must hold: same execution, user id string and selection hash; one
            // combination hash per requested data set, each still present among the current
            // variants; non-negative counts whose sum equals the data set count; and a variant
            // count equal to the current one.
            if (receipt.ExecutionId != executionId || !string.Equals(receipt.UserReference, user.ID.ToString(CultureInfo.InvariantCulture), StringComparison.Ordinal) || !string.Equals(receipt.SelectionHash, selectionHash, StringComparison.Ordinal) || receipt.CombinationHashes == null || receipt.CombinationHashes.Count != command.Selection.DataSets.Count || receipt.CombinationHashes.Any(hash => !currentCombinations.Contains(hash)) || receipt.AddedCount < 0 || receipt.ExistingCount < 0 || receipt.VariantCount < 1 || receipt.VariantCount != testCase.Variants.Count || receipt.AddedCount + receipt.ExistingCount != command.Selection.DataSets.Count)
            {
                throw InvalidReceipt();
            }
        }

        private static string ReceiptKey(Guid commitId)
        {
            // The "N" format gives 32 hex digits without hyphens, so each client commit id maps to
            // exactly one settings key.
            return ReceiptSettingsPrefix + commitId.ToString("N", CultureInfo.InvariantCulture);
        }

        private static TestDesignVariantCommitException InvalidReceipt(Exception? innerException = null)
        {
            // A bad receipt is reported as InvalidRequest, the same code as a malformed command.
            return new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.InvalidRequest, innerException);
        }

        private static TestDesignVariantCommitException NotAvailable()
        {
            return new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.NotAvailable);
        }

        private static TestDesignVariantCommitException NotMappable()
        {
            return new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.NotMappable);
        }

        /// <summary>
        /// Returns how many data sets produced a variant and how many were already present. With 5
        /// mapped data sets of which 2 match existing combinations and 3 are written, the result is
        /// (3, 2).
        /// </summary>
        private static (int AddedCount, int ExistingCount) CommitMappedDataSets(Project project, TestCase testCase, Guid executionId, IReadOnlyList<TestDesignMappedDataSet> mapped, bool allowNewVariants)
        {
            // Builds a lookup of every variant value in the project by ID so each mapped value id
            // can be checked and later attached.
            var values = project.TestVariantManager.GetAllTestVariants().SelectMany(group => group.Values).ToDictionary(value => value.ID);
            // Any value id missing from the project makes the whole commit NotMappable before
            // anything is written.
            if (mapped.Any(dataSet => dataSet.ValueIds.Any(valueId => !values.ContainsKey(valueId))))
            {
                throw NotMappable();
            }

            var existingVariants = testCase.Variants.ToList();
            var existingKeys = existingVariants.Select(CombinationKey).ToHashSet(StringComparer.Ordinal);
            // A data set counts as new only if its sorted value id combination matches none of the
            // current variants.
            var newDataSets = mapped.Where(dataSet => !existingKeys.Contains(dataSet.CombinationKey)).ToArray();
            // For each new data set, looks for a variant created by an earlier interrupted attempt
            // of the same execution. Null means a fresh variant is needed.
            var recoveredVariants = newDataSets.ToDictionary(dataSet => dataSet.DataSetId, dataSet => FindMarkedVariant(testCase, executionId, dataSet), StringComparer.Ordinal);
            var newVariantCount = recoveredVariants.Values.Count(item => item == null);
            // An outdated snapshot may still finish recovered variants but may not create new
            // ones.
            if (!allowNewVariants && newVariantCount > 0)
            {
                throw new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.Outdated);
            }

            var maximumNewVariants = project.Settings.TestVariantCombinationsAddMaximumAmount;
            // The setting is compared with the total variant count after creation, and a value of
            // 0 or less disables the check. Example: limit 10, 8 existing, 3 to create gives 11 >
            // 10, so LimitExceeded.
            if (maximumNewVariants > 0 && existingVariants.Count + newVariantCount > maximumNewVariants)
            {
                throw new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.LimitExceeded);
            }

            var addedCount = 0;
            var newPosition = 0;
            foreach (var dataSet in newDataSets)
            {
                var recoveredVariant = recoveredVariants[dataSet.DataSetId];
                // A recovered variant is repopulated in place, because its value rows may be
                // incomplete, and keeps its earlier order position.
                if (recoveredVariant != null)
                {
                    PopulateVariant(project, testCase, recoveredVariant, dataSet, values);
                    SetVariantCompleted(testCase, executionId, dataSet.DataSetId, true);
                    addedCount++;
                    continue;
                }

                var variant = project.TestCaseManager.CreateNewTestCaseVariant();
                try
                {
                    variant.TestCase = testCase;
                    // New variants are appended after the existing ones. newPosition advances only
                    // for created variants, so recovered ones leave no gaps.
                    variant.OrderPosition = existingVariants.Count + newPosition;
                    variant.Store();
                    // The marker is written right after Store and before populating, so a crash
                    // during population leaves a reference the next attempt can find and reuse.
                    SetVariantMarker(testCase, executionId, dataSet.DataSetId, variant.ID);
                    PopulateVariant(project, testCase, variant, dataSet, values);
                    SetVariantCompleted(testCase, executionId, dataSet.DataSetId, true);
                    addedCount++;
                    newPosition++;
                }
                catch
                {
                    // Store may have failed, so the variant is deleted only if it has an identity.
                    if (!DBObjectBase.IsNullOrEmpty(variant))
                    {
                        variant.Delete();
                    }

                    // Clearing the reference to 0 makes FindMarkedVariant return null for this
                    // data set, so a retry creates a fresh variant.
                    SetVariantMarker(testCase, executionId, dataSet.DataSetId, 0);
                    throw;
                }
            }

            // Data sets that were not written, because their combination already existed, count as
            // existing.
            return (addedCount, mapped.Count - addedCount);
        }

        private static void PopulateVariant(Project project, TestCase testCase, TestCaseVariant variant, TestDesignMappedDataSet dataSet, IReadOnlyDictionary<int, TestVariantValue> values)
        {
            // Guards against a variant from another test case or the primary variant being
            // overwritten.
            if (variant.TestCase?.ID != testCase.ID || variant.IsPrimary)
            {
                throw InvalidMarker();
            }

            // All current value rows are removed first, so the variant ends with exactly the data
            // set's values even after a partial earlier attempt.
            foreach (var value in variant.TestCaseVariantValues.ToArray())
            {
                value.Delete();
            }

            foreach (var valueId in dataSet.ValueIds)
            {
                var row = project.TestCaseManager.CreateNewTestCaseVariantValue();
                row.TestCaseVariant = variant;
                row.TestVariantValue = values[valueId];
                row.Store();
            }

            // When the project setting is on, quick rows are copied from the primary variant if
            // the test case has one.
            if (project.Settings.CopyQuickTestCaseVariantsFromPrimaryVariant)
            {
                var primaryVariant = testCase.PrimaryVariant;
                if (!DBObjectBase.IsNullOrEmpty(primaryVariant))
                {
                    CopyQuickRows(primaryVariant, variant);
                }
            }
        }

        private static TestCaseVariant? FindMarkedVariant(TestCase testCase, Guid executionId, TestDesignMappedDataSet dataSet)
        {
            var settings = testCase.DynamicSettings;
            // A missing or non-positive reference means no earlier attempt stored a variant for
            // this data set.
            var variantId = ConvertHelper.ToInt32(settings[VariantReferenceKey(executionId, dataSet.DataSetId)]);
            if (variantId <= 0)
            {
                return null;
            }

            var variant = testCase.Project.TestCaseManager.GetTestCaseVariantByID(variantId);
            // A marker that points at a deleted, foreign or primary variant gives NotAvailable
            // rather than a recovery.
            if (variant?.TestCase?.ID != testCase.ID || variant.IsPrimary)
            {
                throw InvalidMarker();
            }

            var completed = ConvertHelper.ToBoolean(settings[VariantCompletedKey(executionId, dataSet.DataSetId)]);
            // A variant marked completed must still carry the data set's combination. An
            // incomplete one may hold any values, since PopulateVariant rewrites them.
            if (completed && !string.Equals(CombinationKey(variant), dataSet.CombinationKey, StringComparison.Ordinal))
            {
                throw InvalidMarker();
            }

            return variant;
        }

        private static void SetVariantMarker(TestCase testCase, Guid executionId, string dataSetId, int variantId)
        {
            var settings = testCase.DynamicSettings;
            settings[VariantReferenceKey(executionId, dataSetId)] = variantId;
            // Every reference change also clears the completed flag, so a freshly created or
            // cleared variant is never treated as finished.
            settings[VariantCompletedKey(executionId, dataSetId)] = false;
            settings.Flush();
        }

        private static void SetVariantCompleted(TestCase testCase, Guid executionId, string dataSetId, bool completed)
        {
            var settings = testCase.DynamicSettings;
            settings[VariantCompletedKey(executionId, dataSetId)] = completed;
            settings.Flush();
        }

        private static string CombinationKey(TestCaseVariant variant)
        {
            // Sorting the ids makes the key independent of value order, e.g. values 7, 3, 12 give
            // "3,7,12".
            return string.Join(",", variant.TestVariantValueIDs.Order());
        }

        private static string VariantReferenceKey(Guid executionId, string dataSetId)
        {
            return VariantReferenceSettingsPrefix + MarkerSuffix(executionId, dataSetId);
        }

        private static string VariantCompletedKey(Guid executionId, string dataSetId)
        {
            return VariantCompletedSettingsPrefix + MarkerSuffix(executionId, dataSetId);
        }

        private static string MarkerSuffix(Guid executionId, string dataSetId)
        {
            // Hashes the data set id through a one-entry selection and keeps 16 characters, so the
            // settings key has a fixed length whatever the data set id contains.
            return executionId.ToString("N", CultureInfo.InvariantCulture) + "." + TestDesignSelectionHasher.Create(new TestDesignSelection([new TestDesignSelectedDataSet(dataSetId, "marker", [])])).Substring(0, 16);
        }

        private static TestDesignVariantCommitException InvalidMarker()
        {
            return new TestDesignVariantCommitException(TestDesignVariantCommitErrorCode.NotAvailable);
        }

        private static void CopyQuickRows(TestCaseVariant primary, TestCaseVariant destination)
        {
            // Skips copying onto the primary itself and when the test case is not a quick test
            // case.
            if (primary.ID == destination.ID || primary.TestCase?.IsQuick != true)
            {
                return;
            }

            var manager = primary.Project.TestCaseManager;
            // The destination's own quick rows are deleted first, so repeated population does not
            // duplicate them.
            foreach (var row in destination.QuickRows.ToArray())
            {
                row.Delete();
            }

            foreach (var sourceRow in primary.QuickRows)
            {
                var row = manager.CreateNewTestCaseQuickRow();
                row.TestCaseVariant = destination;
                // Both variant references on the new row point at the destination.
                row.Variant = destination;
                row.Store();
                foreach (var cell in sourceRow.Cells)
                {
                    var copiedCell = manager.CreateNewTestCaseQuickCell();
                    // The cell is linked by the row ID, which exists only after the row's Store
                    // call.
                    copiedCell.TestCaseQuickRowID = row.ID;
                    copiedCell.QuickStyleFieldID = cell.QuickStyleFieldID;
                    copiedCell.Value = cell.Value;
                    copiedCell.ValueRaw = cell.ValueRaw;
                    copiedCell.Store();
                }
            }
        }

        /// <summary>
        /// Web defaults use camelCase property names and case-insensitive reading for receipts.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);
        /// <summary>
        /// One semaphore per project unique id, compared case-insensitively. Commits to one project
        /// run one at a time within this process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> ProjectLocks = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Prefixes for keys in the test case's DynamicSettings: commit receipts, variant
        /// references per data set, and their completed flags.
        /// </summary>
        internal const string ReceiptSettingsPrefix = "SybeNix.AI.TestDesign.Commit.";
        internal const string VariantReferenceSettingsPrefix = "SybeNix.AI.TestDesign.Variant.";
        internal const string VariantCompletedSettingsPrefix = "SybeNix.AI.TestDesign.VariantCompleted.";

        /// <summary>
        /// Stores the commit's identity, its selection and combination hashes and its counts, so a
        /// repeated request can be checked and answered without writing again.
        /// </summary>
        private sealed record TestDesignCommitReceipt(Guid ExecutionId, string UserReference, string SelectionHash, IReadOnlyList<string> CombinationHashes, int AddedCount, int ExistingCount, int VariantCount);
    }
}
