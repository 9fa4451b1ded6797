/*
 * Holds the outcome of an add: its code, target and impact, a deletion flag, and counts of added
 * units, cases and variants.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// As a positional record, its seven properties are init-only and two instances are equal when all
/// seven values are equal.
/// </summary>
public sealed record PlannedTestLibraryAddResult(
    PlannedTestLibraryAddCode Code,
    PlannedTestLibraryTarget Target,
    PlannedTestLibraryAddImpact Impact,
    bool SomeEmptyWereDeleted,
    int AddedUnitCount,
    int AddedCaseCount,
    int AddedVariantCount);
