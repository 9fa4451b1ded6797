/*
 * Immutable positional records describe test library action variants, their HTML sections and
 * quick-entry rows, along with variant groups and quick field definitions. Variants hold their
 * rows, rows their cells and groups their values, while ValueIds and FieldId carry plain integer
 * ids rather than embedded records.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary
{
    /// <summary>
    /// Record equality compares the list members by reference, so two variants with equal contents
    /// but separate list instances are unequal.
    /// </summary>
    public sealed record TestLibraryActionVariant(
        int Id,
        string Title,
        bool IsPrimary,
        int OrderPosition,
        IReadOnlyList<int> ValueIds,
        string PrerequisitesHtml,
        string TestStepsHtml,
        string ExpectedResultsHtml,
        IReadOnlyList<TestLibraryActionQuickRow> QuickRows);

    public sealed record TestLibraryActionQuickRow(
        int Id,
        IReadOnlyList<TestLibraryActionQuickCell> Cells);

    public sealed record TestLibraryActionQuickCell(
        int FieldId,
        string Value);

    public sealed record TestLibraryActionVariantGroup(
        int Id,
        string Title,
        IReadOnlyList<TestLibraryActionVariantValue> Values);

    public sealed record TestLibraryActionVariantValue(
        int Id,
        string Title);

    public sealed record TestLibraryActionQuickField(
        int Id,
        string Title,
        string FieldType,
        bool AllowMarkdown,
        string DefaultValue,
        IReadOnlyList<string> Options);
}
