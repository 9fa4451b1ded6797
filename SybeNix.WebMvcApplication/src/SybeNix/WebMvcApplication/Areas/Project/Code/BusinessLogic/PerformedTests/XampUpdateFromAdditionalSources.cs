/*
 * Immutable positional records bundle values without behavior: a result context carries run,
 * variant and style details, field lists, rows and three maximum limits, while cell and row inputs
 * pair values with field and row ids.
 */
using System.Collections.Generic;

using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests
{
    public sealed record QuickTestRowContext(
        int RowId,
        int OrderPosition,
        IReadOnlyList<QuickTestInputCellContext> InputCells,
        IReadOnlyList<QuickTestOutputCellContext> OutputCells,
        int DetailResultItemId,
        int? ResultDefinitionId);

    /// <summary>
    /// Record equality compares the list members by reference, not by their contents.
    /// </summary>
    public sealed record QuickTestResultContext(
        int TestRunId,
        string TestRunTitle,
        string TestRunState,
        int PlannedTestCaseVariantId,
        string VariantTitle,
        string Path,
        int ResultItemId,
        int QuickStyleId,
        string QuickStyleTitle,
        int DurationSeconds,
        IReadOnlyList<QuickTestFieldContext> OutputFields,
        IReadOnlyList<QuickTestRowContext> Rows,
        IReadOnlyList<TestLibraryPromotedFieldContext> PromotedFields,
        int MaximumDurationSeconds,
        int MaximumCellTextLength,
        int MaximumTotalCellTextLength);

    /// <summary>
    /// Value is a nullable object, so a cell may carry a value of any type or none at all.
    /// </summary>
    public sealed record QuickTestCellInput(
        int FieldId,
        object? Value);

    public sealed record QuickTestRowInput(
        int RowId,
        IReadOnlyList<QuickTestCellInput> Cells);
}
