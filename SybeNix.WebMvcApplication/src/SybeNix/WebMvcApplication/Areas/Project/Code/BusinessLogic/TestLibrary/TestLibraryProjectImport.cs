/*
 * Immutable records describe a test library import from another project: a request with selected
 * items, name prefixes and suffixes and a conflict mode, and a preview that reports item counts
 * and name conflicts.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryProjectImportRequest(
    string SourceProjectId,
    int TargetTestUnitId,
    IReadOnlyList<TestLibraryProjectImportSelectionItem> SelectedItems,
    string? TestUnitNamePrefix,
    string? TestUnitNameSuffix,
    string? TestCaseNamePrefix,
    string? TestCaseNameSuffix,
    string? ConflictHandling);

/// <summary>
/// ItemKind is a free-form string, so no kind value is rejected when the item is created.
/// </summary>
public sealed record TestLibraryProjectImportSelectionItem(
    string ItemKind,
    int ItemId);

public sealed record TestLibraryProjectImportPreview(
    int TestUnitCount,
    int TestCaseCount,
    int TestVariantCount,
    int TestVariantValueCount,
    int NameConflictCount,
    IReadOnlyList<TestLibraryProjectImportConflict> NameConflicts);

/// <summary>
/// ExistingTitle is nullable, so a conflict can carry a resolved title without an existing one.
/// </summary>
public sealed record TestLibraryProjectImportConflict(
    string ItemKind,
    string Title,
    string? ExistingTitle,
    string ResolvedTitle);
