/*
 * Validates and applies edits to one planned test case variant, either its three HTML text boxes
 * or its Quick rows. Each write path first runs the matching validation to build a plan that holds
 * a result code, the resolved case and variant, the normalized input and change counts, and
 * nothing is written while building it. It then locks the variant and validates again, and writes
 * only from that second plan, so the write reflects the state after the lock. Quick row writes
 * reuse the same row comparison as the plan's update count. A separate read path builds an ordered
 * snapshot of the case's variants for the page.
 */
using System.Globalization;
using System.Net;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.Helper;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

using Project = SybeNix.Runtime.Code.BusinessLogic.Projects.Project;

/// <summary>
/// Application service for the planned-variant Test-Library pages: validates and applies
/// text and Quick-row edits of a single planned Variant.
/// </summary>
public sealed class PlannedTestVariantContentService
{
    /// <summary>
    /// Checked against the raw posted HTML length of each text box, before HTML decoding.
    /// </summary>
    public const int MaximumHtmlLength = 1_000_000;
    /// <summary>
    /// Posted row lists longer than this fail validation, and the same value is handed to the page
    /// context.
    /// </summary>
    public const int MaximumQuickRowCount = 200;
    /// <summary>
    /// The page context silently keeps only the first this-many fields, while validation rejects a
    /// style with more fields outright.
    /// </summary>
    public const int MaximumQuickFieldCount = 100;
    /// <summary>
    /// Limit for a single cell, applied to the value after normalization.
    /// </summary>
    public const int MaximumQuickCellTextLength = 100_000;
    /// <summary>
    /// Running total of normalized cell lengths across all rows of one request.
    /// </summary>
    public const int MaximumQuickPayloadTextLength = 1_000_000;

    /// <summary>
    /// Non-positive IDs return null without a lookup; otherwise the result is whatever the
    /// project's test run manager returns for that ID.
    /// </summary>
    public PlannedTestCase? ResolveCase(Project project, int plannedTestCaseId)
    {
        return plannedTestCaseId <= 0
            ? null
            : project.TestRunManager.GetPlannedTestCaseByID(plannedTestCaseId);
    }

    /// <summary>
    /// Searches only the given case's own variants, so a variant ID that belongs to another case
    /// yields null.
    /// </summary>
    public PlannedTestCaseVariant? ResolveVariant(PlannedTestCase plannedTestCase, int variantId)
    {
        return variantId <= 0
            ? null
            : plannedTestCase.Variants.FirstOrDefault(variant => variant.ID == variantId);
    }

    /// <summary>
    /// Short-circuits, so the two permission controllers are only built for a non-empty case; view
    /// permission is checked before edit permission.
    /// </summary>
    public bool CanEdit(Project project, User? user, PlannedTestCase? plannedTestCase)
    {
        return !DBObjectBase.IsNullOrEmpty(plannedTestCase) &&
               new PlannedTestCaseTreeController(project, user).CanViewPlannedTestCase(plannedTestCase) &&
               new PlannedTestCaseUserActionsController(project, user).CanEditPlannedTestCase(plannedTestCase);
    }

    /// <summary>
    /// Text editing needs a non-Quick case with at least one variant and at least one of the three
    /// text boxes enabled in the project settings; the null-forgiving access is reached only after
    /// CanEdit has rejected an empty case.
    /// </summary>
    public bool CanUpdateTexts(Project project, User? user, PlannedTestCase? plannedTestCase)
    {
        return CanEdit(project, user, plannedTestCase) &&
               !plannedTestCase!.IsQuick &&
               plannedTestCase.Variants.Count > 0 &&
               (project.Settings.ShowTestCasePrerequisitesInputBox
                   || project.Settings.ShowTestCaseStepsInputBox
                   || project.Settings.ShowTestCaseExpectedResultsInputBox);
    }

    /// <summary>
    /// Mirror of CanUpdateTexts for Quick cases, which additionally need a Quick style.
    /// </summary>
    public bool CanReplaceQuickRows(Project project, User? user, PlannedTestCase? plannedTestCase)
    {
        return CanEdit(project, user, plannedTestCase) &&
               plannedTestCase!.IsQuick &&
               plannedTestCase.QuickStyle is not null &&
               plannedTestCase.Variants.Count > 0;
    }

    /// <summary>
    /// Returns null when the case is missing or the check for the requested mode fails; quickRows
    /// picks between the Quick row mode and the text box mode.
    /// </summary>
    public TestLibraryActionContext? CreateContext(
        Project project,
        User? user,
        int plannedTestCaseId,
        bool quickRows)
    {
        var plannedCase = ResolveCase(project, plannedTestCaseId);
        if (plannedCase is null ||
            (quickRows && !CanReplaceQuickRows(project, user, plannedCase)) ||
            (!quickRows && !CanUpdateTexts(project, user, plannedCase)))
        {
            return null;
        }

        // Variants and rows are ordered by OrderPosition and then by ID, so ties in position still
        // give a stable order. In Quick mode all three texts are empty; in text mode a text is
        // empty when its box is hidden, and rows are filled only in Quick mode, with null cell
        // values sent as empty strings.
        var variants = plannedCase.Variants
            .OrderBy(variant => variant.OrderPosition)
            .ThenBy(variant => variant.ID)
            .Select(variant => new TestLibraryActionVariant(
                variant.ID,
                VariantTitle(variant),
                variant.IsPrimary,
                variant.OrderPosition,
                variant.TestVariantValueIDs,
                quickRows || !project.Settings.ShowTestCasePrerequisitesInputBox
                    ? string.Empty
                    : variant.TestCasePrerequisitesDescriptionRaw ?? string.Empty,
                quickRows || !project.Settings.ShowTestCaseStepsInputBox
                    ? string.Empty
                    : variant.TestCaseTestStepsDescriptionRaw ?? string.Empty,
                quickRows || !project.Settings.ShowTestCaseExpectedResultsInputBox
                    ? string.Empty
                    : variant.TestCaseExpectedResultsDescriptionRaw ?? string.Empty,
                (quickRows ? variant.PlannedQuickRows : Enumerable.Empty<PlannedTestCaseQuickRow>())
                    .OrderBy(row => row.OrderPosition)
                    .ThenBy(row => row.ID)
                    .Select(row => new TestLibraryActionQuickRow(
                        row.ID,
                        row.PlannedCells.Select(cell => new TestLibraryActionQuickCell(
                            cell.QuickStyleFieldID,
                            cell.ValueRaw ?? string.Empty)).ToArray()))
                    .ToArray()))
            .ToArray();

        // Variant groups are always empty here, and field descriptions are only built in Quick
        // mode.
        return new TestLibraryActionContext(
            new TestLibraryActionTestCase(plannedCase.ID, plannedCase.Title ?? string.Empty, plannedCase.IsQuick),
            variants,
            Array.Empty<TestLibraryActionVariantGroup>(),
            quickRows ? CreateQuickFields(plannedCase) : Array.Empty<TestLibraryActionQuickField>(),
            0,
            MaximumQuickRowCount);
    }

    /// <summary>
    /// Falls back to the case title when the variant's own title is null or whitespace, and to an
    /// empty string when there is no case or the case title is null.
    /// </summary>
    public static string VariantTitle(PlannedTestCaseVariant variant)
    {
        return string.IsNullOrWhiteSpace(variant.TitleIntelligent)
            ? variant.PlannedTestCase?.Title ?? string.Empty
            : variant.TitleIntelligent;
    }

    /// <summary>
    /// Drop-down items are sent only when a field's FieldInfo is the drop-down provider; every
    /// other field gets an empty item list, and null names become empty strings.
    /// </summary>
    private static TestLibraryActionQuickField[] CreateQuickFields(PlannedTestCase plannedCase)
    {
        if (!plannedCase.IsQuick || plannedCase.QuickStyle is null)
        {
            return Array.Empty<TestLibraryActionQuickField>();
        }

        return TestLibraryQuickRowsViewModelHelper.GetInputFields(plannedCase.QuickStyle)
            .Take(MaximumQuickFieldCount)
            .Select(field => new TestLibraryActionQuickField(
                field.ID,
                field.Name ?? string.Empty,
                field.FieldType.DeclaredName(),
                field.FieldInfo.AllowMarkdown,
                field.FieldInfo.DefaultValueExpanded,
                field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericDropDownList listProvider
                    ? listProvider.DropDownItems
                    : Array.Empty<string>()))
            .ToArray();
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure wins: access, case kind, style, variant,
    /// row count, field count, per-cell normalization, then row IDs. A missing case and a case the
    /// user may not edit both report Denied and carry no case.
    /// </summary>
    public PlannedTestVariantQuickRowsPlan ValidateQuickRows(
        Project project,
        User? user,
        int plannedTestCaseId,
        int variantId,
        IReadOnlyList<TestLibraryQuickRowInput>? rows)
    {
        var plannedCase = ResolveCase(project, plannedTestCaseId);
        if (plannedCase is null || !CanEdit(project, user, plannedCase))
        {
            return FailedRows(PlannedTestVariantContentCode.Denied);
        }

        if (!plannedCase.IsQuick)
        {
            return FailedRows(PlannedTestVariantContentCode.WrongVariantKind, plannedCase);
        }

        var style = plannedCase.QuickStyle;
        if (style is null)
        {
            return FailedRows(PlannedTestVariantContentCode.QuickStyleMissing, plannedCase);
        }

        var variant = ResolveVariant(plannedCase, variantId);
        if (variant is null)
        {
            return FailedRows(PlannedTestVariantContentCode.VariantNotFound, plannedCase);
        }

        // A null row list counts as empty, which passes validation and plans the removal of every
        // existing row of the variant.
        rows ??= Array.Empty<TestLibraryQuickRowInput>();
        if (rows.Count > MaximumQuickRowCount)
        {
            return FailedRows(PlannedTestVariantContentCode.TooManyQuickRows, plannedCase, variant);
        }

        // All input fields are read here without truncation, so a style with too many fields fails
        // instead of being cut down as in the page context.
        var fields = TestLibraryQuickRowsViewModelHelper.GetInputFields(style).ToArray();
        if (fields.Length > MaximumQuickFieldCount)
        {
            return FailedRows(PlannedTestVariantContentCode.TooManyQuickFields, plannedCase, variant);
        }

        var normalizedRows = NormalizeQuickRows(rows, fields, out var rowError);
        if (rowError != PlannedTestVariantContentCode.Succeeded)
        {
            return FailedRows(rowError, plannedCase, variant);
        }

        var existing = variant.PlannedQuickRows.ToArray();
        var existingById = existing.ToDictionary(row => row.ID);
        var postedIds = new HashSet<int>();
        // Null, zero or negative row IDs mean new rows; positive IDs must be unique within the
        // request and must belong to this variant. With posted IDs [5, 0, 5] the third row gives
        // DuplicateQuickRowId; with [5, 9] where only row 5 exists, row 9 gives QuickRowNotFound.
        foreach (var row in normalizedRows)
        {
            var id = row.Id.GetValueOrDefault();
            if (id > 0 && !postedIds.Add(id))
            {
                return FailedRows(PlannedTestVariantContentCode.DuplicateQuickRowId, plannedCase, variant);
            }

            if (id > 0 && !existingById.ContainsKey(id))
            {
                return FailedRows(PlannedTestVariantContentCode.QuickRowNotFound, plannedCase, variant);
            }
        }

        // A posted row's index becomes its new OrderPosition, so a row that only moves also counts
        // as updated. Example: existing row 3 at position 0 and row 7 at position 1, posted [7,
        // new]; this gives added 1, updated 1 (row 7 moves from 1 to 0) and removed 1 (row 3).
        var added = normalizedRows.Count(row => row.Id.GetValueOrDefault() <= 0);
        var updated = normalizedRows
            .Select((row, index) => new { Row = row, Index = index })
            .Count(entry => entry.Row.Id.GetValueOrDefault() > 0 &&
                !QuickRowMatches(existingById[entry.Row.Id!.Value], entry.Row, entry.Index, fields));
        return new PlannedTestVariantQuickRowsPlan(
            PlannedTestVariantContentCode.Succeeded,
            plannedCase,
            variant,
            normalizedRows,
            fields,
            added,
            updated,
            existing.Count(row => !postedIds.Contains(row.ID)));
    }

    /// <summary>
    /// Validates once before locking, so requests that fail anyway never take the lock, then
    /// validates again under the lock with the same input.
    /// </summary>
    public PlannedTestVariantQuickRowsResult ReplaceQuickRows(
        Project project,
        User? user,
        int plannedTestCaseId,
        int variantId,
        IReadOnlyList<TestLibraryQuickRowInput>? rows)
    {
        var plan = ValidateQuickRows(project, user, plannedTestCaseId, variantId, rows);
        if (!plan.IsSuccess || plan.Variant is null)
        {
            return Result(plan);
        }

        // The lock is taken on the variant from the first plan; the second validation resolves the
        // case and variant again by ID, so a variant deleted in between yields a failure code.
        using var lockGuard = project.LockManager.Lock(plan.Variant);
        lockGuard.CheckCanEdit(true);
        lockGuard.SetDontAutoUnlockInDispose()
            .SetUserName(user!.NameIntelli);

        // Revalidate after acquiring the Variant lock, so that a concurrent delete
        // is reported as a result code instead of being saved.
        plan = ValidateQuickRows(project, user, plannedTestCaseId, variantId, rows);
        if (!plan.IsSuccess || plan.Variant is null)
        {
            return Result(plan);
        }

        // Writes from the plan built under the lock, and the returned counts come from that same
        // plan.
        ApplyQuickRows(project, plan);
        return Result(plan);
    }

    /// <summary>
    /// Reads the variant's current rows again and walks the posted rows in order, so each row's
    /// index becomes its OrderPosition. Existing rows that match are skipped. New or changed rows
    /// get all their cells written and are then stored, and rows whose IDs were not posted are
    /// deleted last.
    /// </summary>
    private static void ApplyQuickRows(Project project, PlannedTestVariantQuickRowsPlan plan)
    {
        var variant = plan.Variant!;
        var existingRows = variant.PlannedQuickRows.ToArray();
        var existingById = existingRows.ToDictionary(row => row.ID);
        var retained = plan.Rows.Where(row => row.Id.GetValueOrDefault() > 0)
            .Select(row => row.Id!.Value)
            .ToHashSet();

        for (var position = 0; position < plan.Rows.Count; position++)
        {
            var input = plan.Rows[position];
            var rowId = input.Id.GetValueOrDefault();
            var row = rowId > 0
                ? existingById[rowId]
                : project.TestRunManager.CreateNewPlannedTestCaseQuickRow();
            // Uses the same comparison as the plan's updated count, so the rows written here are
            // the rows that were counted.
            if (rowId > 0 && QuickRowMatches(row, input, position, plan.Fields))
            {
                continue;
            }

            // StoreIfEmpty runs on the row before any of its cells are created or stored.
            row.PlannedVariant = variant;
            row.StoreIfEmpty();
            foreach (var field in plan.Fields)
            {
                // An existing cell for the field is reused; a missing one is created and attached
                // to the row, taking the field's own order position.
                var cell = row.PlannedCells.GetCellForStyleField(field);
                if (cell is null)
                {
                    cell = project.TestRunManager.CreateNewPlannedTestCaseQuickCell();
                    cell.PlannedQuickRow = row;
                    cell.QuickStyleField = field;
                    cell.OrderPosition = field.OrderPosition;
                }

                // Exactly one cell matches here, because normalization required the cell count to
                // equal the field count with unique, known field IDs, so every field appears
                // exactly once.
                var raw = input.Cells.Single(item => item.QuickStyleFieldId == field.ID).Value ?? string.Empty;
                cell.ValueRaw = raw;
                // ValueRaw keeps the normalized posted text, which is what row comparisons use,
                // while Value holds the Markdown-rendered HTML for fields that allow Markdown and
                // the raw text otherwise.
                cell.Value = field.FieldInfo.AllowMarkdown
                    ? MarkdownToHtmlConverter.Convert(raw)
                    : raw;
                cell.Store();
            }

            // The position is written after the cells, and the row is stored once more.
            row.OrderPosition = position;
            row.Store();
        }

        // A re-posted identity set removes exactly the rows missing from the
        // latest snapshot.
        foreach (var row in existingRows.Where(row => !retained.Contains(row.ID)))
            row.Delete();
    }
    /// <summary>
    /// Every row must carry exactly one cell per style field. The count must equal the field count,
    /// and each field ID must be unique and known; together these rule out both missing and extra
    /// fields. Example with fields {10, 11}: [10, 10] gives DuplicateQuickFieldId, [10, 12] and
    /// [10] give QuickFieldNotFound. A null cell list counts as empty. On any error an empty list
    /// comes back; on success row IDs are kept and cell values are replaced by their normalized
    /// form.
    /// </summary>
    private static IReadOnlyList<TestLibraryQuickRowInput> NormalizeQuickRows(
        IReadOnlyList<TestLibraryQuickRowInput> rows,
        IReadOnlyList<QuickStyleField> fields,
        out PlannedTestVariantContentCode error)
    {
        var fieldIds = fields.Select(field => field.ID).ToHashSet();
        var normalized = new List<TestLibraryQuickRowInput>(rows.Count);
        var totalTextLength = 0;
        foreach (var row in rows)
        {
            var rawCells = row.Cells ?? Array.Empty<TestLibraryQuickCellInput>();
            if (rawCells.Count != fields.Count)
            {
                error = PlannedTestVariantContentCode.QuickFieldNotFound;
                return Array.Empty<TestLibraryQuickRowInput>();
            }

            var seen = new HashSet<int>();
            var cells = new List<TestLibraryQuickCellInput>(rawCells.Count);
            foreach (var cell in rawCells)
            {
                if (!seen.Add(cell.QuickStyleFieldId))
                {
                    error = PlannedTestVariantContentCode.DuplicateQuickFieldId;
                    return Array.Empty<TestLibraryQuickRowInput>();
                }

                if (!fieldIds.Contains(cell.QuickStyleFieldId))
                {
                    error = PlannedTestVariantContentCode.QuickFieldNotFound;
                    return Array.Empty<TestLibraryQuickRowInput>();
                }

                var field = fields.Single(item => item.ID == cell.QuickStyleFieldId);
                if (!TryNormalizeQuickValue(field, cell.Value, out var value, out error))
                {
                    return Array.Empty<TestLibraryQuickRowInput>();
                }

                // The total spans all rows and is checked after the per-cell cap. Example: eleven
                // cells of 100,000 characters each reach 1,100,000 and fail on the eleventh cell.
                totalTextLength += value.Length;
                if (totalTextLength > MaximumQuickPayloadTextLength)
                {
                    error = PlannedTestVariantContentCode.PayloadTooLarge;
                    return Array.Empty<TestLibraryQuickRowInput>();
                }

                cells.Add(new TestLibraryQuickCellInput(cell.QuickStyleFieldId, value));
            }

            normalized.Add(new TestLibraryQuickRowInput(row.Id, cells));
        }

        error = PlannedTestVariantContentCode.Succeeded;
        return normalized;
    }

    /// <summary>
    /// The posted value is first passed through the view model helper's normalization. The length
    /// cap and the required check come next, and a required value that is only whitespace fails. An
    /// empty optional value is accepted without type checks. Non-empty values are checked by field
    /// type, and integers and booleans are rewritten into one canonical spelling.
    /// </summary>
    private static bool TryNormalizeQuickValue(
        QuickStyleField field,
        string? input,
        out string value,
        out PlannedTestVariantContentCode error)
    {
        value = TestLibraryQuickRowsViewModelHelper.NormalizePostedValue(field, input);
        if (value.Length > MaximumQuickCellTextLength)
        {
            return FailValue(PlannedTestVariantContentCode.PayloadTooLarge, out error);
        }

        if (field.FieldInfo.IsRequired && string.IsNullOrWhiteSpace(value))
        {
            return FailValue(PlannedTestVariantContentCode.RequiredQuickValueMissing, out error);
        }

        if (string.IsNullOrEmpty(value))
        {
            error = PlannedTestVariantContentCode.Succeeded;
            return true;
        }

        // A non-empty integer is rejected when the field's FieldInfo is not the numeric up-down
        // provider, since no bounds are then available. An accepted value is rewritten in
        // invariant form, so "+007" within bounds is stored as "7".
        if (field.FieldType == QuickStyleFieldType.Integer)
        {
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var intValue) ||
                field.FieldInfo is not QuickStyleFieldPropertyGridProviderGenericNumericIntegerUpDown integerProvider ||
                intValue < integerProvider.MinValue ||
                intValue > integerProvider.MaxValue)
            {
                return FailValue(PlannedTestVariantContentCode.InvalidQuickValue, out error);
            }

            value = intValue.ToString(CultureInfo.InvariantCulture);
        }
        else if (field.FieldType == QuickStyleFieldType.Boolean)
        {
            // "1" and "0" map to "true" and "false"; other spellings accepted by bool.TryParse,
            // such as "TRUE", are rewritten in lowercase.
            if (value == "1")
                value = "true";
            else if (value == "0")
                value = "false";
            else if (bool.TryParse(value, out var boolValue))
                value = boolValue ? "true" : "false";
            else
                return FailValue(PlannedTestVariantContentCode.InvalidQuickValue, out error);
        }
        else if (field.FieldType == QuickStyleFieldType.Date &&
                 !DateTime.TryParseExact(
                     value,
                     "yyyy-MM-dd",
                     CultureInfo.InvariantCulture,
                     DateTimeStyles.None,
                     out _))
        {
            // Dates must match the exact invariant pattern and are kept exactly as posted, not
            // rewritten.
            return FailValue(PlannedTestVariantContentCode.InvalidQuickValue, out error);
        }
        else if (field.FieldType == QuickStyleFieldType.TextListView &&
                 field.FieldInfo is QuickStyleFieldPropertyGridProviderGenericDropDownList listProvider &&
                 !listProvider.TextEnterable &&
                 !listProvider.DropDownItems.Contains(value, StringComparer.Ordinal))
        {
            // Membership is tested only for drop-downs that do not allow free text, using a
            // case-sensitive ordinal comparison; all other field types pass unchanged.
            return FailValue(PlannedTestVariantContentCode.InvalidQuickValue, out error);
        }

        error = PlannedTestVariantContentCode.Succeeded;
        return true;
    }

    /// <summary>
    /// Sets the code and returns false, so each caller can fail in a single return statement.
    /// </summary>
    private static bool FailValue(PlannedTestVariantContentCode code, out PlannedTestVariantContentCode error)
    {
        error = code;
        return false;
    }


    /// <summary>
    /// Compares position first, then every field's stored ValueRaw with the posted value, both with
    /// null taken as empty, using an ordinal comparison. Posted values are already normalized, so a
    /// stored "true" matches a posted "1" on a Boolean field.
    /// </summary>
    private static bool QuickRowMatches(
        PlannedTestCaseQuickRow row,
        TestLibraryQuickRowInput input,
        int orderPosition,
        IReadOnlyList<QuickStyleField> fields)
    {
        if (row.OrderPosition != orderPosition)
        {
            return false;
        }

        return fields.All(field => string.Equals(
            row.PlannedCells.GetCellForStyleField(field)?.ValueRaw ?? string.Empty,
            input.Cells.Single(cell => cell.QuickStyleFieldId == field.ID).Value ?? string.Empty,
            StringComparison.Ordinal));
    }

    /// <summary>
    /// Failure plans carry no rows, no fields and zero counts; the case and variant are filled in
    /// when they were already resolved.
    /// </summary>
    private static PlannedTestVariantQuickRowsPlan FailedRows(
        PlannedTestVariantContentCode code,
        PlannedTestCase? plannedCase = null,
        PlannedTestCaseVariant? variant = null)
    {
        return new PlannedTestVariantQuickRowsPlan(
            code,
            plannedCase,
            variant,
            Array.Empty<TestLibraryQuickRowInput>(),
            Array.Empty<QuickStyleField>(),
            0,
            0,
            0);
    }

    /// <summary>
    /// Copies the code, the case, the variant and the three counts, and leaves out the normalized
    /// rows and fields.
    /// </summary>
    private static PlannedTestVariantQuickRowsResult Result(PlannedTestVariantQuickRowsPlan plan)
    {
        return new PlannedTestVariantQuickRowsResult(
            plan.Code,
            plan.PlannedTestCase,
            plan.Variant,
            plan.AddedCount,
            plan.UpdatedCount,
            plan.RemovedCount);
    }

    /// <summary>
    /// Validates and decodes the text boxes of a planned Variant.
    /// null means "field not displayed/submitted"; string.Empty explicitly clears it.
    /// </summary>
    public PlannedTestVariantTextPlan ValidateTexts(
        Project project,
        User? user,
        int plannedTestCaseId,
        int variantId,
        string? prerequisitesHtml,
        string? testStepsHtml,
        string? expectedResultsHtml)
    {
        // Failures come in this order: Denied, WrongVariantKind, VariantNotFound, PayloadTooLarge;
        // unlike CanUpdateTexts, this path does not require any text box to be enabled.
        var plannedCase = ResolveCase(project, plannedTestCaseId);
        if (plannedCase is null || !CanEdit(project, user, plannedCase))
        {
            return FailedText(PlannedTestVariantContentCode.Denied);
        }

        if (plannedCase.IsQuick)
        {
            return FailedText(PlannedTestVariantContentCode.WrongVariantKind, plannedCase);
        }

        var variant = ResolveVariant(plannedCase, variantId);
        if (variant is null)
        {
            return FailedText(PlannedTestVariantContentCode.VariantNotFound, plannedCase);
        }

        // Length is checked on the still-encoded text for all three values, including those whose
        // boxes are hidden and whose content is discarded later.
        if (AnyTooLong(prerequisitesHtml, testStepsHtml, expectedResultsHtml))
        {
            return FailedText(PlannedTestVariantContentCode.PayloadTooLarge, plannedCase, variant);
        }

        // A hidden box always yields null, so whatever was posted for it leaves the stored text
        // untouched.
        var prerequisites = project.Settings.ShowTestCasePrerequisitesInputBox
            ? Decode(prerequisitesHtml) : null;
        var steps = project.Settings.ShowTestCaseStepsInputBox ? Decode(testStepsHtml) : null;
        var expected = project.Settings.ShowTestCaseExpectedResultsInputBox
            ? Decode(expectedResultsHtml) : null;

        // Counts fields that differ after line ending normalization, so a stored "a\r\nb" against
        // a posted "a\nb" is not a change.
        var changed = CountChanged(variant, prerequisites, steps, expected);
        return new PlannedTestVariantTextPlan(
            PlannedTestVariantContentCode.Succeeded,
            plannedCase,
            variant,
            prerequisites,
            steps,
            expected,
            changed);
    }

    public PlannedTestVariantTextResult UpdateTexts(
        Project project,
        User? user,
        int plannedTestCaseId,
        int variantId,
        string? prerequisitesHtml,
        string? testStepsHtml,
        string? expectedResultsHtml)
    {
        // Same order as ReplaceQuickRows: validate, lock the variant, validate again, then write
        // only from the second plan.
        var plan = ValidateTexts(project, user, plannedTestCaseId, variantId, prerequisitesHtml,
            testStepsHtml, expectedResultsHtml);
        if (!plan.IsSuccess || plan.Variant is null)
        {
            return new PlannedTestVariantTextResult(plan.Code, plan.PlannedTestCase, plan.Variant, 0);
        }

        using var lockGuard = project.LockManager.Lock(plan.Variant);
        lockGuard.CheckCanEdit(true);
        lockGuard.SetDontAutoUnlockInDispose()
            .SetUserName(user!.NameIntelli);
        plan = ValidateTexts(project, user, plannedTestCaseId, variantId, prerequisitesHtml,
            testStepsHtml, expectedResultsHtml);
        if (!plan.IsSuccess || plan.Variant is null)
        {
            return new PlannedTestVariantTextResult(plan.Code, plan.PlannedTestCase, plan.Variant, 0);
        }

        // Nothing is stored when no field changed; the call still reports success with a count of
        // 0.
        if (plan.ChangedCount == 0)
        {
            return new PlannedTestVariantTextResult(plan.Code, plan.PlannedTestCase, plan.Variant, 0);
        }

        var variant = plan.Variant;
        // The snapshot is taken under the lock and before any property is set, so it holds the
        // texts to put back if storing fails.
        var snapshot = new PlannedTestVariantTextSnapshot(
            variant.TestCasePrerequisitesDescriptionRaw,
            variant.TestCaseTestStepsDescriptionRaw,
            variant.TestCaseExpectedResultsDescriptionRaw);
        // RestoreTexts always ends by throwing, either the original exception with its stack trace
        // or an AggregateException when restoring also fails.
        try
        {
            ApplyTextPlan(variant, plan);
            variant.Store();
        }
        catch (Exception exception)
        {
            RestoreTexts(variant, snapshot, exception);
            throw;
        }

        return new PlannedTestVariantTextResult(plan.Code, plan.PlannedTestCase, variant, plan.ChangedCount);
    }

    /// <summary>
    /// Null leaves a text untouched, while an empty string clears it. Once any field changed, every
    /// non-null field is written, so a text that differs only in line endings takes the posted
    /// form.
    /// </summary>
    private static void ApplyTextPlan(
        PlannedTestCaseVariant variant,
        PlannedTestVariantTextPlan plan)
    {
        if (plan.PrerequisitesHtml is not null)
        {
            variant.TestCasePrerequisitesDescriptionRaw = plan.PrerequisitesHtml;
        }

        if (plan.TestStepsHtml is not null)
        {
            variant.TestCaseTestStepsDescriptionRaw = plan.TestStepsHtml;
        }

        if (plan.ExpectedResultsHtml is not null)
        {
            variant.TestCaseExpectedResultsDescriptionRaw = plan.ExpectedResultsHtml;
        }
    }

    /// <summary>
    /// Writes the snapshot back and stores it. If that fails, the original exception and the
    /// wrapped restore failure are thrown together; otherwise the original exception is rethrown
    /// with its stack trace kept.
    /// </summary>
    private static void RestoreTexts(
        PlannedTestCaseVariant variant,
        PlannedTestVariantTextSnapshot snapshot,
        Exception primary)
    {
        try
        {
            variant.TestCasePrerequisitesDescriptionRaw = snapshot.PrerequisitesHtml;
            variant.TestCaseTestStepsDescriptionRaw = snapshot.TestStepsHtml;
            variant.TestCaseExpectedResultsDescriptionRaw = snapshot.ExpectedResultsHtml;
            variant.Store();
        }
        catch (Exception compensationFailure)
        {
            throw new AggregateException(
                "The planned-variant text update and its compensation both failed.",
                primary,
                new InvalidOperationException(
                    "Could not restore planned-variant texts after a failed update.",
                    compensationFailure));
        }

        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(primary).Throw();
    }

    /// <summary>
    /// Yields 0 to 3, one for each submitted field whose text differs from the stored one.
    /// </summary>
    private static int CountChanged(
        PlannedTestCaseVariant variant,
        string? prerequisites,
        string? steps,
        string? expected)
    {
        return (prerequisites is not null && !SameText(variant.TestCasePrerequisitesDescriptionRaw, prerequisites) ? 1 : 0) +
               (steps is not null && !SameText(variant.TestCaseTestStepsDescriptionRaw, steps) ? 1 : 0) +
               (expected is not null && !SameText(variant.TestCaseExpectedResultsDescriptionRaw, expected) ? 1 : 0);
    }

    /// <summary>
    /// Null values are never too long.
    /// </summary>
    private static bool AnyTooLong(params string?[] values)
    {
        return values.Any(value => value is not null && value.Length > MaximumHtmlLength);
    }

    /// <summary>
    /// A null stored text equals an empty posted text.
    /// </summary>
    private static bool SameText(string? left, string right)
    {
        return string.Equals(NormalizeNewLines(left), NormalizeNewLines(right), StringComparison.Ordinal);
    }

    /// <summary>
    /// CRLF is replaced before a lone CR, so "\r\n" becomes a single "\n"; for example "a\r\nb\rc"
    /// becomes "a\nb\nc".
    /// </summary>
    private static string NormalizeNewLines(string? value)
    {
        return (value ?? string.Empty)
            .Replace("\r\n", "\n", StringComparison.Ordinal)
            .Replace("\r", "\n", StringComparison.Ordinal);
    }

    /// <summary>
    /// HTML-decodes a posted value; null stays null.
    /// </summary>
    private static string? Decode(string? value) => value is null ? null : WebUtility.HtmlDecode(value) ?? string.Empty;

    /// <summary>
    /// Text failure plans carry null for all three texts and a change count of 0.
    /// </summary>
    private static PlannedTestVariantTextPlan FailedText(
        PlannedTestVariantContentCode code,
        PlannedTestCase? plannedCase = null,
        PlannedTestCaseVariant? variant = null)
    {
        return new PlannedTestVariantTextPlan(code, plannedCase, variant, null, null, null, 0);
    }
}
