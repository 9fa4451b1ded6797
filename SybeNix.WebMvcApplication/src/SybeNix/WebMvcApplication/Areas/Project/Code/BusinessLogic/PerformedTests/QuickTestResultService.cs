/*
 * Prepares, validates and commits quick-test results, which are per-row cell values for a
 * quick-styled planned test case variant inside a test run. FindTargets lists the variants a user
 * may edit, CreateContext builds the grid model of label input cells, output cells and promoted
 * attributes, and CreateTrustedWebRequest turns posted grid rows into a request. Prepare checks a
 * request against the variant's ordered rows and output fields without storing anything, and
 * yields change counts and a preview result. Execute takes the run gate and locks, runs Prepare
 * again, and ExecuteLocked commits from that fresh preparation. If the commit throws,
 * RestoreQuickMutation rolls the changes back from snapshots taken before any write.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.Json;
using VelbeLio;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Chaining;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestResults.Cumulation;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestRuns;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Code.Scheduling;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

public sealed class QuickTestResultService
{
    /// <summary>
    /// Caps the planned rows a variant may have in Prepare, and is also the upper clamp for how
    /// many targets FindTargets returns.
    /// </summary>
    public const int MaximumRowCount = 200;
    public const int MaximumOutputFieldCount = 50;
    /// <summary>
    /// Limit on rows times output fields: 200 rows × 25 fields = 5000 passes, but 200 × 26 = 5200
    /// is rejected as TooManyRowsOrFields.
    /// </summary>
    public const int MaximumCellCount = 5000;
    public const int MaximumCellTextLength = 100_000;
    /// <summary>
    /// Applies to the raw text of all normalized cells summed over every row of one request,
    /// counted in PrepareRow through its ref total.
    /// </summary>
    public const int MaximumTotalCellTextLength = 500_000;
    /// <summary>
    /// Shared instance used by Prepare to validate the promoted attribute values.
    /// </summary>
    private static readonly SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeService AttributeService = new();
    /// <summary>
    /// Shared instance used by ResolveQuick to resolve the variant for the user.
    /// </summary>
    private static readonly TestResultItemService ResultItemService = new();

    /// <summary>
    /// Falls back from the planned cell's value to the field's expanded default, then to an empty
    /// string, so input cells never carry null.
    /// </summary>
    private static string ReadPlannedValue(PlannedTestCaseQuickRow row, QuickStyleField field)
    {
        return row.PlannedCells.GetCellForStyleField(field)?.Value ?? field.FieldInfo.DefaultValueExpanded ?? string.Empty;
    }

    /// <summary>
    /// Finds the field by the context id, takes the raw value from the row's detail result item or
    /// else the field default, and converts it according to the value kind that ValueKind assigned;
    /// an unknown field yields null.
    /// </summary>
    private static object? ReadCurrentValue(PlannedTestCaseQuickRow row, QuickTestFieldContext context)
    {
        QuickStyleField? field = ((DBObjectBase)row).Project.QuickManager.GetQuickStyleFieldByID(context.Id);
        string? value = row.DetailResultItem?.Cells.GetCellForStyleField(field)?.ValueRaw ?? field?.FieldInfo.DefaultValueExpanded;
        if (field == null) return null;
        // Only "boolean", "result" and "integer" are converted; "date", "choice" and "text" return
        // the raw string, with empty string standing in for null.
        return context.ValueKind switch
        {
            "boolean" => !string.IsNullOrEmpty(value) && bool.TryParse(value, out bool booleanValue) ? booleanValue : null,
            "result" => SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.QuickResultRowValues.ResolveResult(field.Project, value)?.ID,
            "integer" => int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int integerValue) ? integerValue : null,
            _ => value ?? string.Empty,
        };
    }

    /// <summary>
    /// Walks every run the user can edit, expands it to its quick variants that match the
    /// normalized query, sorts them by run path, then variant path (culture, case-insensitive),
    /// then variant ID as a final tie-break, and takes clamp(maximumCount, 1, 200) of them: a
    /// maximumCount of 0 gives 1 and 500 gives 200. A variant without a result item reports result
    /// item ID 0.
    /// </summary>
    public IReadOnlyList<QuickTestResultTarget> FindTargets(Project project, User user, string? query, int maximumCount = 51)
    {
        return project.TestRunManager.GetAllTestRunsDeepFlat()
            .Where(run => TestResultItemService.CanEditRun(project, user, run))
            .SelectMany(run => run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation()).Select(variant => new { Run = run, Variant = variant }))
            .Where(item => TestResultItemService.IsQuick(item.Variant))
            .Where(item => TestResultItemService.Matches(item.Run, item.Variant, TestResultItemService.NormalizeQuery(query)))
            .OrderBy(item => item.Run.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.Variant.FullVisualPath, StringComparer.CurrentCultureIgnoreCase)
            .ThenBy(item => item.Variant.ID)
            .Take(Math.Clamp(maximumCount, 1, MaximumRowCount))
            .Select(item => new QuickTestResultTarget(item.Variant.ID, item.Variant.TitleIntelligent, item.Run.FullVisualPath + " / " + item.Variant.FullVisualPath, item.Run.ID, item.Variant.ResultItem?.ID ?? 0))
            .ToArray();
    }

    /// <summary>
    /// Returns null when the variant cannot be resolved for the user, is not quick, or has no quick
    /// style. Each row carries input cells from the label fields' planned values and output cells
    /// from the current detail values, both in the same field order that Prepare expects.
    /// </summary>
    public QuickTestResultContext? CreateContext(Project project, User user, int variantId)
    {
        QuickTestResolved? resolved = ResolveQuick(project, user, variantId);
        if (resolved == null) return null;
        QuickStyle? style = resolved.Variant.PlannedTestCase?.QuickStyle;
        if (style == null) return null;
        PlannedTestCaseResultItem? item = resolved.Variant.ResultItem;
        QuickTestFieldContext[] fields = OutputFields(style).Select(CreateFieldContext).ToArray();
        QuickStyleField[] inputFields = InputFields(style).ToArray();
        QuickTestRowContext[] rows = OrderedRows(resolved.Variant).Select(row =>
        {
            int rowId = ((DBObjectBase)row).ID; int order = ((IOrderPosition)row).OrderPosition;
            QuickTestInputCellContext[] inputCells = inputFields.Select(field => new QuickTestInputCellContext(((DBObjectBase)field).ID, field.Name ?? string.Empty, ReadPlannedValue(row, field))).ToArray();
            QuickTestOutputCellContext[] outputCells = fields.Select(field => new QuickTestOutputCellContext(field.Id, ReadCurrentValue(row, field))).ToArray();
            // Detail result item ID is 0 when the row has no detail, and the test result ID is
            // null unless the detail has one above 0.
            return new QuickTestRowContext(rowId, order, inputCells, outputCells, row.DetailResultItem?.ID ?? 0, row.DetailResultItem?.TestResultID > 0 ? row.DetailResultItem.TestResultID : null);
        }).ToArray();
        AttributeStyle? attributeStyle = TestResultItemService.GetResultStyle(project, item);
        // 31,536,000 seconds is 365 × 86,400; the stored duration is clamped into 0..31,536,000
        // and cast to whole seconds, and the same bound is sent as the duration maximum that
        // Prepare enforces.
        return new QuickTestResultContext(((DBObjectBase)resolved.Run).ID, resolved.Run.TitleIntelligent, resolved.Run.State.DeclaredName(), ((DBObjectBase)resolved.Variant).ID, resolved.Variant.TitleIntelligent, resolved.Run.FullVisualPath + " / " + resolved.Variant.FullVisualPath, item?.ID ?? 0, ((DBObjectBase)style).ID, style.Name ?? string.Empty, (int)Math.Clamp(item?.Duration.TotalSeconds ?? 0, 0, 31_536_000), fields, rows, SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeService.CreatePromotedFieldContexts(project, item, attributeStyle),
            31_536_000, MaximumCellTextLength, MaximumTotalCellTextLength);
    }

    /// <summary>
    /// Min and max are filled only for integer up-down fields, and text entry is flagged only for
    /// generic drop-down lists that allow typed text; all other fields leave them null or false.
    /// </summary>
    private static QuickTestFieldContext CreateFieldContext(QuickStyleField field)
    {
        IReadOnlyList<QuickTestOptionContext> options = CreateOptions(field);
        int? min = null, max = null;
        if (field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown numberField) { min = numberField.MinValue; max = numberField.MaxValue; }
        return new QuickTestFieldContext(((DBObjectBase)field).ID, field.Name ?? string.Empty, field.FieldMainType.DeclaredName(), field.FieldType.DeclaredName(), ValueKind(field), field.FieldInfo.IsRequired, field.FieldInfo.AllowMarkdown,
            field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericDropDownList genericChoice && genericChoice.TextEnterable, min, max, options);
    }

    /// <summary>
    /// Result fields offer the project's selectable results with the ID as text value; drop-down
    /// list fields offer their non-null items with the item as both value and label; every other
    /// field gets no options.
    /// </summary>
    private static IReadOnlyList<QuickTestOptionContext> CreateOptions(QuickStyleField field)
    {
        if (field.FieldMainType == QuickStyleFieldMainType.Result)
        {
            return TestResultItemService.GetSelectableResults(field.Project)
                .Select(result => new QuickTestOptionContext(((DBObjectBase)result).ID.ToString(), result.TitleIntelligent))
                .ToArray();
        }
        if (field.FieldType == QuickStyleFieldType.DropDownList && field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericDropDownList choice)
            return choice.DropDownItems.Where(value => value != null).Select(value => new QuickTestOptionContext(value!, value!)).ToArray();
        return Array.Empty<QuickTestOptionContext>();
    }

    /// <summary>
    /// The main type wins over the field type: a field with main type Bool and field type Integer
    /// is "boolean". Only when the main type is neither Bool nor Result does the field type pick
    /// integer, date, boolean, choice or text.
    /// </summary>
    private static string ValueKind(QuickStyleField field) => field.FieldMainType switch
    {
        QuickStyleFieldMainType.Bool => "boolean",
        QuickStyleFieldMainType.Result => "result",
        _ => field.FieldType switch
        {
            QuickStyleFieldType.Integer => "integer",
            QuickStyleFieldType.Date => "date",
            QuickStyleFieldType.Bool => "boolean",
            QuickStyleFieldType.DropDownList => "choice",
            _ => "text"
        },
    };

    /// <summary>
    /// Every non-Label field, ordered by OrderPosition and then ID. This order is the contract for
    /// cells: PrepareRow demands each row's cell field IDs in exactly this sequence, and
    /// CreateTrustedWebRequest and CreateContext build cells from it.
    /// </summary>
    internal static QuickStyleField[] OutputFields(QuickStyle style) =>
        style.Fields.Where(field => field.FieldMainType != QuickStyleFieldMainType.Label)
            .OrderBy(field => field.OrderPosition).ThenBy(field => ((DBObjectBase)field).ID).ToArray();

    /// <summary>
    /// Label fields only, in the same OrderPosition-then-ID order, used for the planned input cells
    /// of the context.
    /// </summary>
    private static QuickStyleField[] InputFields(QuickStyle style) =>
        style.Fields.Where(field => field.FieldMainType == QuickStyleFieldMainType.Label)
            .OrderBy(field => field.OrderPosition).ThenBy(field => ((DBObjectBase)field).ID).ToArray();

    /// <summary>
    /// Row order by OrderPosition and then ID; Prepare requires the request's row IDs to follow
    /// this exact sequence.
    /// </summary>
    private static PlannedTestCaseQuickRow[] OrderedRows(PlannedTestCaseVariant variant) =>
        variant.PlannedQuickRows.OrderBy(row => ((IOrderPosition)row).OrderPosition).ThenBy(row => ((DBObjectBase)row).ID).ToArray();

    /// <summary>
    /// A preparation that did not succeed or lacks run, variant or request is returned as a result
    /// without touching anything. Otherwise the in-process gate for the run is taken first, then
    /// the lock-manager locks on the run and then on the variant, always in that order.
    /// </summary>
    public QuickTestResultResult Execute(Project project, User user, QuickTestResultPreparation preparation, SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestExecutionEvidence? executionEvidence = null,
        TestRunDraftCondition? draft = null)
    {
        if (preparation.Code != QuickTestResultCode.Succeeded || preparation.TestRun == null
            || preparation.Variant == null || preparation.Request == null)
            return Result(preparation);
        lock (TestResultItemService.MutationGate(project, ((DBObjectBase)preparation.TestRun).ID))
        using (project.LockManager.Lock(preparation.TestRun))
        using (LockGuard guard = project.LockManager.Lock(preparation.Variant))
        {
            // Throws when the variant lock does not allow editing, before any draft check or data
            // is read.
            guard.CheckCanEdit(throwException: true);
            draft?.Check(preparation.Variant);
            // Configures the variant guard not to auto-unlock on dispose and records the acting
            // user's name on it.
            guard.SetDontAutoUnlockInDispose().SetUserName(user.NameIntelli);
            // The request is prepared again under the locks, so what is committed reflects the
            // data as it is now, not as it was when the caller's preparation was made; a changed
            // row set or a blocked prerequisite surfaces here.
            QuickTestResultPreparation current = Prepare(project, user, preparation.Request);
            if (current.Code != QuickTestResultCode.Succeeded || current.TestRun == null
                || current.Variant == null || current.Request == null || current.Rows == null || current.AttributePlan == null)
                return Result(current);
            QuickTestResultResult result = ExecuteLocked(project, user, current, executionEvidence);
            // Only reached when ExecuteLocked returned; an exception from the commit skips the
            // draft acceptance.
            draft?.Accept(current.Variant);
            return result;
        }
    }

    /// <summary>
    /// Takes every snapshot before the first write: the run, the existing result item with its
    /// attribute plan, each of its details, and the planned cells of each row. Any exception
    /// afterwards discards prepared tracker notes, restores from these snapshots and rethrows the
    /// exception RestoreQuickMutation returns.
    /// </summary>
    private static QuickTestResultResult ExecuteLocked(Project project, User user, QuickTestResultPreparation preparation,
        SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestExecutionEvidence? executionEvidence)
    {
        TestRun run = preparation.TestRun!;
        PlannedTestCaseVariant variant = preparation.Variant!;
        QuickTestResultRequest request = preparation.Request!;
        PlannedTestCaseResultItem? previousDetail = preparation.ExistingResultItem;
        // Tells the rollback whether to delete the item made in this commit instead of restoring
        // it.
        bool createdResultItem = previousDetail == null;
        TestResultItemSnapshot? previousSnapshot = previousDetail == null ? null : TestResultItemSnapshot.Create(previousDetail, preparation.AttributePlan!);
        QuickTestDetailSnapshot[] previousDetails = previousDetail == null
            ? Array.Empty<QuickTestDetailSnapshot>()
            : previousDetail.Details.Select(QuickTestDetailSnapshot.Create).ToArray();
        // Kept so RestoreQuickMutation can put back the planned cells of every row if the commit
        // fails.
        QuickTestPlannedCellSnapshot[] previousPlanByRow = preparation.Rows!.Select(row => QuickTestPlannedCellSnapshot.Create(row.Row)).ToArray();
        TestResultItemRunSnapshot runSnapshot = TestResultItemRunSnapshot.Create(run);
        RetestTrackerNoteBatch? notes = null;
        try
        {
            // Shortcut path. If a guest execution is active and none of the rows, the attributes
            // or the duration changed, only the run progress is stored. The existing details are
            // reported and zero changes are counted.
            if (previousDetail?.ActiveGuestExecution != null && preparation.ChangedRowCount == 0
                && preparation.AttributePlan!.ChangedCount == 0 && !preparation.ChangesDuration)
            {
                StoreRunProgress(run, variant, request);
                return new QuickTestResultResult(QuickTestResultCode.Succeeded, run, variant, previousDetail, preparation.Rows!
                    .Where(row => row.ExistingDetail != null).Select(row => ((DBObjectBase)row.ExistingDetail!).ID).ToArray(), 0, 0, 0, false);
            }
            // With no existing item, a new one is created, bound to the variant and user, stored
            // and chained to the variant's planned test case; the createdResultItem flag makes the
            // rollback delete it again.
            if (previousDetail == null) { previousDetail = project.TestRunManager.CreateNewPlannedTestCaseResultItem(user); previousDetail.PlannedTestCaseVariant = variant; previousDetail.TestingUser = user; ((DBObjectBase)previousDetail).Store(new DBObjectStoreOptions { SetModifyUserAndDate = true }); new ChainingManager(project).LinkChainElementToOtherChainElement(previousDetail, variant.PlannedTestCase, null, null); }
            // Collects detail IDs in the same order as the prepared rows.
            List<int> resultDetailIds = new(preparation.Rows!.Count);
            foreach (QuickTestRowPlan row in preparation.Rows!)
            {
                // While a guest execution exists, an unchanged row that already has a detail keeps
                // it as is; every other row is written through StoreQuickResultRow with its
                // normalized raw cell values.
                if (previousDetail.GuestExecution != null && !row.ChangesResultDefinition && row.ChangedCellCount == 0)
                {
                    PlannedTestCaseResultItemDetail? exact = row.ExistingDetail;
                    if (exact != null) { resultDetailIds.Add(((DBObjectBase)exact).ID); continue; }
                }
                PlannedTestCaseResultItemDetail detail = previousDetail.StoreQuickResultRow(variant, row.Row, row.ExistingDetail, user, row.ResultDefinition, row.Cells.Select(cell => (cell.Field, cell.ValueRaw)).ToArray(), executionEvidence);
                resultDetailIds.Add(((DBObjectBase)detail).ID);
            }
            // Cumulates over all details of the item, not only the rows of this request, to get
            // the item's overall result.
            TestResultCumulationInfo cumulation = TestResultCumulationController.Cumulate(previousDetail.Details, project, $"Quick-test commit for run {((DBObjectBase)run).ID} '{run.Name}'.");
            previousDetail.Duration = TimeSpan.FromSeconds(request.DurationSeconds);
            // Falls back to the project's empty result when cumulation yields none.
            previousDetail.TestResult = cumulation.TestResult ?? TestResult.GetEmpty(project);
            previousDetail.TestingUser = user;
            if (executionEvidence != null) SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Retesting.RetestAnalysisService.BindExecution(previousDetail, executionEvidence);
            // 0 stands for no earlier result, which is the case for an item created in this
            // commit.
            int oldEffectiveResult = previousSnapshot?.TestResultId ?? 0;
            // When notes are prepared, the item store is deferred until the notes are bound below,
            // so the item is stored once with them; without notes it is stored right away.
            notes = RetestTrackerNoteCapture.Prepare(project, user, run, previousDetail, oldEffectiveResult);
            if (notes == null) ((DBObjectBase)previousDetail).Store(new DBObjectStoreOptions { SetModifyUserAndDate = true });
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributeResult attributeResult = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeService.ApplyPromotedValues(previousDetail, preparation.AttributePlan!);
            // A failed attribute apply throws so the whole commit, including the stored item, is
            // rolled back.
            if (!attributeResult.IsSuccess) throw new InvalidOperationException(attributeResult.Message);
            StoreRunProgress(run, variant, request);
            if (notes != null) { previousDetail.BindRetestTrackerNotes(notes.Revision, JsonSerializer.Serialize(notes)); ((DBObjectBase)previousDetail).Store(new DBObjectStoreOptions { SetModifyUserAndDate = true }); }
            RetestTrackerNoteCapture.OnResultStored(project, user, run, previousDetail, oldEffectiveResult);
            // Notifies only when the result ID differs from the snapshot and the new result is in
            // Failed mode, so a result that stays the same failed result is not reported again; a
            // new item has no snapshot and counts as changed.
            if (previousDetail.TestResultID != previousSnapshot?.TestResultId && previousDetail.TestResult?.Mode == TestResultMode.Failed)
                SybeNix.WebMvcApplication.Code.NotificationChannels.NotificationChannelPublisher.Run("test_failed",
                    run, $"failed:{((DBObjectBase)run).ID}");

            // Row and cell counts come from the preparation, the attribute count from the apply
            // step.
            return new QuickTestResultResult(QuickTestResultCode.Succeeded, run, variant, previousDetail, resultDetailIds,
                preparation.ChangedRowCount, preparation.ChangedCellCount, attributeResult.ChangedCount, createdResultItem);
        }
        catch (Exception original)
        {
            // The notes revision is discarded before the rollback so it cannot stay bound to the
            // restored item.
            if (notes != null) previousDetail?.DiscardRetestTrackerNotes(notes.Revision);
            throw RestoreQuickMutation(run, runSnapshot, previousDetail, previousSnapshot, previousDetails, previousPlanByRow, createdResultItem, original);
        }
    }

    /// <summary>
    /// Released runs are left as they are. Otherwise the last performed variant is set, the run
    /// start is recorded with local time, and the run is stored.
    /// </summary>
    private static void StoreRunProgress(TestRun run, PlannedTestCaseVariant variant, QuickTestResultRequest request)
    {
        if (run.State == TestRunState.Released)
            return;
        run.LastPerformedPlannedTestCaseVariant = ResolveLastPerformedVariant(run, variant, request);
        SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns.WebTestRunStart.Record(run, DateTime.Now);
        ((DBObjectBase)run).Store();
    }

    /// <summary>
    /// A missing or non-positive requested ID, or one that matches none of the run's variants,
    /// falls back to the current variant; for example ID 42 in a run without variant 42 yields the
    /// current one.
    /// </summary>
    private static PlannedTestCaseVariant ResolveLastPerformedVariant(TestRun run, PlannedTestCaseVariant current, QuickTestResultRequest request)
    {
        if (!request.LastPerformedPlannedTestCaseVariantId.HasValue || request.LastPerformedPlannedTestCaseVariantId.Value <= 0)
            return current;
        return run.GetAllPlannedTestCaseVariantsDeepFlat(new ItemGetInformation())
            .FirstOrDefault(item => ((DBObjectBase)item).ID == request.LastPerformedPlannedTestCaseVariantId.Value) ?? current;
    }

    /// <summary>
    /// Maps a preparation without commit to a result with no detail IDs, zero counts and no created
    /// item.
    /// </summary>
    private static QuickTestResultResult Result(QuickTestResultPreparation preparation)
    {
        return new QuickTestResultResult(preparation.Code, preparation.TestRun, preparation.Variant,
            preparation.ExistingResultItem, Array.Empty<int>(), 0, 0, 0, false);
    }

    /// <summary>
    /// Each of the three restore steps has its own try, so a failure restoring the run still lets
    /// the item and planned cells be restored. The caller throws what is returned: the primary
    /// exception alone when every step worked, otherwise an AggregateException with the primary
    /// first and each cleanup failure after it.
    /// </summary>
    private static Exception RestoreQuickMutation(TestRun run, TestResultItemRunSnapshot runSnapshot,
        PlannedTestCaseResultItem? item, TestResultItemSnapshot? itemSnapshot, IReadOnlyList<QuickTestDetailSnapshot> detailSnapshots,
        IReadOnlyList<QuickTestPlannedCellSnapshot> plannedCellSnapshots, bool created, Exception primary)
    {
        List<Exception> cleanupFailures = new();
        try { runSnapshot.Restore(run); } catch (Exception cleanup) { RecordCleanupFailure(cleanupFailures, "Could not restore the test run after a failed quick-result mutation.", cleanup); }
        try
        {
            if (item != null)
            {
                // An item created by the failed commit is deleted; an existing one gets its
                // details and then its own snapshot restored inside RestoreResultEvidence.
                if (created)
                    ((DBObjectBase)item).Delete();
                else
                    SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.TestPrerequisiteEvaluator.RestoreResultEvidence(() =>
                    {
                        RestoreDetails(item, detailSnapshots);
                        itemSnapshot?.Restore(item);
                    });
            }
        }
        catch (Exception cleanup) { RecordCleanupFailure(cleanupFailures, "Could not restore quick-result details after a failed mutation.", cleanup); }
        try { foreach (QuickTestPlannedCellSnapshot snapshot in plannedCellSnapshots) snapshot.Restore(); } catch (Exception cleanup) { RecordCleanupFailure(cleanupFailures, "Could not restore planned quick cells after a failed mutation.", cleanup); }
        if (cleanupFailures.Count == 0)
            return primary;

        cleanupFailures.Insert(0, primary);
        return new AggregateException("The quick-result mutation and its compensation both failed.", cleanupFailures);
    }

    /// <summary>
    /// Deletes details whose IDs are not in the snapshots, which are the ones added by the failed
    /// commit, then restores each snapshotted detail. The details to delete are materialized first
    /// so deleting does not change the sequence being enumerated.
    /// </summary>
    private static void RestoreDetails(PlannedTestCaseResultItem item, IReadOnlyList<QuickTestDetailSnapshot> snapshots)
    {
        HashSet<int> expectedIds = snapshots.Select(snapshot => ((DBObjectBase)snapshot.Detail).ID).ToHashSet();
        foreach (PlannedTestCaseResultItemDetail detail in item.Details.Where(detail => !expectedIds.Contains(((DBObjectBase)detail).ID)).ToArray())
            ((DBObjectBase)detail).Delete();
        foreach (QuickTestDetailSnapshot snapshot in snapshots)
            snapshot.Restore();
    }

    private static void RecordCleanupFailure(ICollection<Exception> failures, string message, Exception cleanupException)
    {
        failures.Add(new InvalidOperationException(message, cleanupException));
    }

    /// <summary>
    /// Builds a request from posted grid rows using the variant's output fields, with the
    /// TrustedWeb attribute access mode. Null posted rows give no rows, and a variant without quick
    /// style gives rows without cells, which Prepare then rejects.
    /// </summary>
    public static QuickTestResultRequest CreateTrustedWebRequest(PlannedTestCaseVariant variant,
        IReadOnlyList<Dictionary<string, object>> postedRows, IReadOnlyDictionary<string, string> captionOrigins,
        int durationSeconds, IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributeInput> promotedFields, int lastPerformedVariantId)
    {
        QuickStyle? style = variant.PlannedTestCase?.QuickStyle;
        QuickStyleField[] fields = style == null ? Array.Empty<QuickStyleField>() : OutputFields(style);
        QuickTestRowInput[] rows = (postedRows ?? Array.Empty<Dictionary<string, object>>())
            .Select(row => new QuickTestRowInput(ReadPostedRowId(row), ReadPostedCells(variant, row, captionOrigins, fields))).ToArray();
        return new QuickTestResultRequest(((DBObjectBase)variant).ID, rows, durationSeconds, promotedFields,
            SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeAccessMode.TrustedWeb, lastPerformedVariantId);
    }

    /// <summary>
    /// The hidden row-ID column is skipped and keys that yield no positive field ID are dropped. A
    /// field gets a cell only when exactly one posted key maps to it; a missing or duplicated field
    /// leaves the cell out, which makes PrepareRow fail with InvalidCells.
    /// </summary>
    private static IReadOnlyList<QuickTestCellInput> ReadPostedCells(PlannedTestCaseVariant variant,
        IReadOnlyDictionary<string, object> row, IReadOnlyDictionary<string, string> captionOrigins,
        IReadOnlyList<QuickStyleField> fields)
    {
        var postedCells = row.Where(item => item.Key != "_ZT_HIDDEN_COLUMN")
            .Select(item => new { FieldId = ParsePostedFieldId(item.Key, captionOrigins), item.Value }).Where(item => item.FieldId > 0).ToArray();
        List<QuickTestCellInput> cells = new(fields.Count);
        foreach (QuickStyleField field in fields)
        {
            var matches = postedCells.Where(item => item.FieldId == ((DBObjectBase)field).ID).ToArray();
            if (matches.Length == 1) cells.Add(new QuickTestCellInput(((DBObjectBase)field).ID, ConvertTrustedValue(variant, field, matches[0].Value)));
        }
        return cells;
    }

    /// <summary>
    /// 0 when the hidden column is absent.
    /// </summary>
    private static int ReadPostedRowId(IReadOnlyDictionary<string, object> row) => row.TryGetValue("_ZT_HIDDEN_COLUMN", out object? value) ? Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToInt32(value) : 0;

    /// <summary>
    /// A key is first mapped back through captionOrigins to the origin whose caption equals it,
    /// else used as is; the digits before the first underscore are the ID. "17_Status" gives 17,
    /// while "_x", "abc" and "-3_x" give 0 because NumberStyles.None allows no sign.
    /// </summary>
    private static int ParsePostedFieldId(string key, IReadOnlyDictionary<string, string> captionOrigins)
    {
        string? origin = captionOrigins?.FirstOrDefault(item => item.Value == key).Key;
        string text = string.IsNullOrEmpty(origin) ? key : origin;
        int underscore = text.IndexOf('_');
        return underscore > 0 && int.TryParse(text[..underscore], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out int id) ? id : 0;
    }

    /// <summary>
    /// Null, DBNull and empty text become null. Bool fields convert to a boolean; result fields
    /// turn "0" into null and otherwise into the resolved result ID or 0. Integer and date text is
    /// parsed with the current culture, dates are written as yyyy-MM-dd, and unparsable values pass
    /// through unchanged; every other field becomes text.
    /// </summary>
    private static object? ConvertTrustedValue(PlannedTestCaseVariant variant, QuickStyleField field, object? value)
    {
        if (value == null || value == DBNull.Value || string.IsNullOrEmpty(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value)))
            return null;
        if (field.FieldMainType == QuickStyleFieldMainType.Bool || field.FieldType == QuickStyleFieldType.Bool)
            return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToBoolean(value);
        if (field.FieldMainType == QuickStyleFieldMainType.Result)
        {
            string text = Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value); return text == "0" ? null : SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.QuickResultRowValues.ResolveResult(variant.Project, text)?.ID ?? 0;
        }
        if (field.FieldType == QuickStyleFieldType.Integer) return int.TryParse(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out int integer) ? integer : value;
        if (field.FieldType == QuickStyleFieldType.Date) { if (value is DateTime date) return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture); return DateTime.TryParse(Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value), System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime parsed) ? parsed.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) : value; }
        return Ralvenor.VoyagerLibrary.Core.Common.ConvertHelper.ToString(value);
    }

    /// <summary>
    /// Validates in a fixed order and returns a failed preparation at the first problem: target,
    /// quick style, duration, size limits, row sequence, cells per row, total text, then promoted
    /// attributes. Nothing is stored; the success result carries the row plans, a preview result
    /// and the change counts Execute uses.
    /// </summary>
    public QuickTestResultPreparation Prepare(Project project, User user, QuickTestResultRequest request)
    {
        QuickTestResolved? resolved = ResolveQuick(project, user, request.PlannedTestCaseVariantId);
        if (resolved == null)
            return Failed(QuickTestResultCode.TargetNotFoundOrDenied);

        TestPrerequisiteAssessment prerequisite = TestPrerequisiteEvaluator.Evaluate(resolved.Variant);
        // A blocked prerequisite throws instead of returning a code, and Execute lets it
        // propagate.
        if (prerequisite.IsBlocked) throw new TestPrerequisiteException(prerequisite.Message);

        QuickStyle? style = resolved.Variant.PlannedTestCase?.QuickStyle;
        if (style == null)
            return Failed(QuickTestResultCode.QuickStyleNotFound, resolved);

        if (request.DurationSeconds < 0 || request.DurationSeconds > 31_536_000)
            return Failed(QuickTestResultCode.DurationOutOfRange, resolved);

        PlannedTestCaseQuickRow[] plannedRows = OrderedRows(resolved.Variant);
        QuickStyleField[] fields = OutputFields(style);
        // Combined limit: 150 rows × 40 fields = 6000 cells is rejected although each count is
        // within its own limit.
        if (plannedRows.Length > MaximumRowCount || fields.Length > MaximumOutputFieldCount
            || (long)plannedRows.Length * fields.Length > MaximumCellCount)
            return Failed(QuickTestResultCode.TooManyRowsOrFields, resolved);

        IReadOnlyList<QuickTestRowInput> inputRows = request.Rows ?? Array.Empty<QuickTestRowInput>();
        // The request must list exactly the planned row IDs in the planned order; a missing, extra
        // or reordered row gives InvalidRows. This also keeps inputRows[rowIndex] in range in the
        // loop below.
        if (!inputRows.Select(row => row.RowId).SequenceEqual(plannedRows.Select(row => row.ID)))
            return Failed(QuickTestResultCode.InvalidRows, resolved);

        List<QuickTestRowPlan> rowPlans = new(plannedRows.Length);
        int totalTextLength = 0;
        for (int rowIndex = 0; rowIndex < plannedRows.Length; rowIndex++)
        {
            QuickTestRowPreparation rowPreparation = PrepareRow(project, plannedRows[rowIndex],
                inputRows[rowIndex], fields, ref totalTextLength);
            if (rowPreparation.Code != QuickTestResultCode.Succeeded)
                return Failed(rowPreparation.Code, resolved);
            rowPlans.Add(rowPreparation.Plan!);
        }
        if (totalTextLength > MaximumTotalCellTextLength) return Failed(QuickTestResultCode.PayloadTooLarge, resolved);

        PlannedTestCaseResultItem? existingItem = resolved.Variant.ResultItem;
        AttributeStyle? attributeStyle = TestResultItemService.GetResultStyle(project, existingItem);
        // Both ID lists are sorted before comparing, so order does not matter but a missing, extra
        // or repeated field does: expected [3, 7] accepts [7, 3] and rejects [3, 3, 7].
        int[] expectedFieldIds = SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryAttributeService
            .GetPromotedFields(attributeStyle, request.AttributeAccessMode)
            .Select(field => ((DBObjectBase)field).ID).Order().ToArray();
        IReadOnlyList<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributeInput> promotedInputs =
            request.PromotedFields ?? Array.Empty<SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributeInput>();
        if (!promotedInputs.Select(field => field.FieldId).OrderBy(fieldId => fieldId).SequenceEqual(expectedFieldIds))
            return Failed(QuickTestResultCode.InvalidAttributes, resolved);
        SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributePlan attributeResult = AttributeService
            .ValidatePromotedValues(project, existingItem, attributeStyle, promotedInputs, request.AttributeAccessMode);

        if (!attributeResult.IsSuccess)
            return Failed(QuickTestResultCode.InvalidAttributes, resolved, attributeResult);

        // The preview cumulates only the row result definitions from this request.
        TestResult cumulated = TestResultCumulationController.CumulateTestResults(rowPlans.Select(row => row.ResultDefinition),
            project, $"Quick-test preview for run {((DBObjectBase)resolved.Run).ID}.").TestResult;
        // A row counts as changed when its result definition or any of its cells changed.
        int changedRows = rowPlans.Count(row => row.ChangesResultDefinition || row.ChangedCellCount > 0);
        int changedCells = rowPlans.Sum(row => row.ChangedCellCount);
        // Duration change compares whole seconds: a stored 90.6 seconds truncates to 90, so a
        // request of 90 is not a change.
        return new QuickTestResultPreparation(QuickTestResultCode.Succeeded, resolved.Run, resolved.Variant,
            existingItem, request, rowPlans, cumulated, attributeResult, changedRows, changedCells,
            existingItem == null,
            (int)Math.Clamp(existingItem?.Duration.TotalSeconds ?? 0, 0, 31_536_000) != request.DurationSeconds);
    }

    /// <summary>
    /// Cells must match the output fields by ID and order. Each value is normalized and its raw
    /// length added to the running total shared across rows, failing early once it passes 500,000;
    /// the row plan records per-cell changes and the row's result definition.
    /// </summary>
    private static QuickTestRowPreparation PrepareRow(Project project, PlannedTestCaseQuickRow row,
        QuickTestRowInput input, IReadOnlyList<QuickStyleField> fields, ref int totalTextLength)
    {
        IReadOnlyList<QuickTestCellInput> inputCells = input.Cells ?? Array.Empty<QuickTestCellInput>();
        if (!inputCells.Select(cell => cell.FieldId).SequenceEqual(fields.Select(field => ((DBObjectBase)field).ID)))
            return new QuickTestRowPreparation(QuickTestResultCode.InvalidCells, null);

        PlannedTestCaseResultItemDetail? existingDetail = row.DetailResultItem;
        List<QuickTestCellPlan> cells = new(fields.Count);
        TestResult? detailResult = existingDetail?.TestResult;
        bool resultDefinitionChanged = false;
        for (int index = 0; index < fields.Count; index++)
        {
            QuickResultCell normalized = SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases.QuickResultRowValues.Normalize(project,
                fields[index], inputCells[index].Value);
            // Normalization failures map to RequiredCellMissing or CellTextTooLong, and any other
            // failure code to InvalidCellValue.
            if (normalized.Code != QuickResultCellCode.Succeeded)
                return new QuickTestRowPreparation(normalized.Code switch
                {
                    QuickResultCellCode.RequiredCellMissing => QuickTestResultCode.RequiredCellMissing,
                    QuickResultCellCode.CellTextTooLong => QuickTestResultCode.CellTextTooLong,
                    _ => QuickTestResultCode.InvalidCellValue
                }, null);
            totalTextLength += normalized.ValueRaw?.Length ?? 0;
            if (totalTextLength > MaximumTotalCellTextLength) return new QuickTestRowPreparation(QuickTestResultCode.PayloadTooLarge, null);
            if (fields[index].FieldMainType is QuickStyleFieldMainType.Bool or QuickStyleFieldMainType.Result)
            {
                // Non-positive and missing IDs both count as 0: a detail result 5 replaced by none
                // is a change, while none versus none is not. With several Bool or Result fields
                // each is compared to the one before it, and the last one becomes the row's result
                // definition.
                resultDefinitionChanged |= Math.Max(0, detailResult?.ID ?? 0) != Math.Max(0, normalized.ResultDefinition?.ID ?? 0);
                detailResult = normalized.ResultDefinition;
            }
            // Ordinal comparison against the stored raw text; null against null is unchanged, but
            // null against an empty string counts as changed.
            string? existingText = existingDetail?.Cells.GetCellForStyleField(fields[index])?.ValueRaw;
            cells.Add(new QuickTestCellPlan(fields[index], normalized.ValueRaw, normalized.ResultDefinition,
                !string.Equals(existingText, normalized.ValueRaw, StringComparison.Ordinal)));
        }

        return new QuickTestRowPreparation(QuickTestResultCode.Succeeded, new QuickTestRowPlan(row, existingDetail, cells,
            detailResult, cells.Count(plan => plan.IsChanged), resultDefinitionChanged));
    }

    /// <summary>
    /// Null when the variant does not resolve for the user or is not a quick variant.
    /// </summary>
    private static QuickTestResolved? ResolveQuick(Project project, User user, int variantId)
    {
        TestResultItemResolved? resolved = ResultItemService.Resolve(project, user, variantId);
        return resolved != null && TestResultItemService.IsQuick(resolved.Variant)
            ? new QuickTestResolved(resolved.Run, resolved.Variant)
            : null;
    }

    /// <summary>
    /// Carries run, variant and existing item when resolved and the attribute plan when attribute
    /// validation failed. Request and rows stay null, so Execute returns this without committing.
    /// </summary>
    private static QuickTestResultPreparation Failed(QuickTestResultCode code, QuickTestResolved? resolved = null,
        SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary.TestLibraryPromotedAttributePlan? attributes = null)
    {
        return new QuickTestResultPreparation(code, resolved?.Run, resolved?.Variant,
            resolved?.Variant.ResultItem, null, null, null, attributes, 0, 0, false, false);
    }
}
