/*
 * Builds a snapshot of a test case for test library actions. The snapshot holds the case's
 * variants with their quick rows, the project's variant groups and values, the quick input fields,
 * and two count limits. Create reads everything from the TestCase and its Project, turns null text
 * into empty strings and sorts collections into a stable order. CreateQuickFields supplies fields
 * only for quick cases. The resulting records carry IDs and plain values rather than the domain
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RuntimeWebMain.AI.ProjectKnowledge;
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.TestLibrary;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public static class TestLibraryActionContextService
{
    public static TestLibraryActionContext Create(TestCase testCase)
    {
        // Variants are sorted by OrderPosition with ID as tie-breaker, so equal positions still
        // give a fixed order. A blank or whitespace TitleIntelligent falls back to the localized
        // primary-variant label. Quick rows inside each variant use the same two-key ordering.
        var variants = testCase
            .Variants
            .OrderBy(variant => variant.OrderPosition)
            .ThenBy(variant => variant.ID)
            .Select(variant => new TestLibraryActionVariant(
                variant.ID,
                string.IsNullOrWhiteSpace(variant.TitleIntelligent) ? ProjectKnowledgeLocalization.PrimaryVariant : variant.TitleIntelligent,
                variant.IsPrimary,
                variant.OrderPosition,
                variant.TestVariantValues.Select(value => value.ID).ToArray(),
                variant.PrerequisitesDescriptionRaw ?? string.Empty,
                variant.TestStepsDescriptionRaw ?? string.Empty,
                variant.ExpectedResultsDescriptionRaw ?? string.Empty,
                variant.QuickRows
                    .OrderBy(row => row.OrderPosition)
                    .ThenBy(row => row.ID)
                    .Select(row => new TestLibraryActionQuickRow(
                        row.ID,
                        row.Cells.Select(cell => new TestLibraryActionQuickCell(
                            cell.QuickStyleFieldID,
                            cell.ValueRaw ?? string.Empty)).ToArray()))
                    .ToArray()))
            .ToArray();

        // Groups and their values are sorted with the default comparer of their own types, so
        // those types must be comparable or the sort throws at runtime.
        var variantGroups = testCase.Project.TestVariantManager.GetAllTestVariants()
            .OrderBy(group => group)
            .Select(group => new TestLibraryActionVariantGroup(
                group.ID,
                group.Title ?? string.Empty,
                group.Values
                    .OrderBy(value => value)
                    .Select(value => new TestLibraryActionVariantValue(
                        value.ID,
                        value.Title ?? string.Empty))
                    .ToArray()))
            .ToArray();

        var quickFields = CreateQuickFields(testCase);

        return new TestLibraryActionContext(
            new TestLibraryActionTestCase(
                testCase.ID,
                testCase.Title ?? string.Empty,
                testCase.IsQuick),
            variants,
            variantGroups,
            quickFields,
            Math.Min(testCase.Project.Settings.TestVariantCombinationsAddMaximumAmount > 0
                ? testCase.Project.Settings.TestVariantCombinationsAddMaximumAmount
                : 100, 100),
            200);
    }

    private static TestLibraryActionQuickField[] CreateQuickFields(TestCase testCase)
    {
        // Non-quick cases, and quick cases without a QuickStyle, get an empty array rather than
        // null.
        if (!testCase.IsQuick || testCase.QuickStyle is null)
        {
            return [];
        }

        // Drop-down items are copied only when FieldInfo is the generic drop-down provider. Every
        // other field type gets an empty list.
        return TestLibraryQuickRowsViewModelHelper.GetInputFields(testCase.QuickStyle)
            .Select(field => new TestLibraryActionQuickField(
                field.ID,
                field.Name ?? string.Empty,
                field.FieldType.DeclaredName(),
                field.FieldInfo.AllowMarkdown,
                field.FieldInfo.DefaultValueExpanded,
                field.FieldInfo is Runtime.Code.BusinessLogic.Quicks.Styles.StyleFieldPropertyGridProviders.QuickStyleFieldPropertyGridProviderGenericDropDownList dropDownField
                    ? dropDownField.DropDownItems
                    : []))
            .ToArray();
    }
}

/// <summary>
/// Read-only lists let callers consume the snapshot without changing it through the record's
/// interface.
/// </summary>
public sealed record TestLibraryActionContext(
    TestLibraryActionTestCase TestCase,
    IReadOnlyList<TestLibraryActionVariant> Variants,
    IReadOnlyList<TestLibraryActionVariantGroup> VariantGroups,
    IReadOnlyList<TestLibraryActionQuickField> QuickFields,
    int MaxVariantCount,
    int MaxQuickRowCount);

public sealed record TestLibraryActionTestCase(
    int Id,
    string Title,
    bool IsQuick);
